/*
 * Holds a model's general pattern settings in a single KBObject and gives typed access to them.
 * Every static property reads and writes through Instance. GetK2BGeneralSettings returns Instance
 * only when the requested model is Context.Model, and otherwise asks the nested settings cache for
 * that model's object. The settings cache finds the stored object by a fixed GUID and returns a
 * fresh, unsaved object when none exists. When a found object's Guid differs, it re-stamps the
 * object and force-saves it unless the model's version is frozen. ExtendObjectPropertyDefinition
 * registers the keys, types, category paths, defaults and resolvers that the accessors and
 * GetSmoothUXValue read, so each key string used anywhere must match its registration.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Fixed GUID that settings.Get uses to look up the stored settings object in a model. It
        /// is also the value Get writes back onto a found object whose Guid does not match. It is a
        /// separate value from the Guid attribute on the class.
        /// </summary>
        private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// Single cache object shared by every static accessor in this class. It is created once
        /// with the type, and its Get override below does the per-model lookup.
        /// </summary>
        private static readonly settings instance = new settings();

        /// <summary>
        /// Exposes the same cache typed as its SingleInstanceObject base. Code outside this class
        /// can then reach Instance or Get(model), even though the nested settings class is private.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instance; }
        }

        /// <summary>
        /// Returns the settings object for a given model. For the context model it goes through
        /// Instance. For any other model it calls settings.Get directly, which repeats the GUID
        /// lookup on each call and, when nothing is stored, returns a new object that is not kept
        /// between calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            // Only a model that compares equal to Context.Model with == takes the Instance path.
            // Every other model falls through to Get, so the static accessors below, which all use
            // Instance, do not describe that model's settings.
            if(model == Context.Model)
                return Instance;

            // Dispatches to the settings override below; nothing inside that Get caches its
            // result.
            return instance.Get(model);
        }

        /// <summary>
        /// Settings object behind all the static accessors in this class. It comes from the cache's
        /// Instance member, which GetK2BGeneralSettings treats as the object for Context.Model.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instance.Instance; }
        }


        #region TypedProperties

        /// <summary>
        /// Reads and writes through the DefaultUxConfigurationProperty helper rather than a string
        /// key. The same helper supplies the definition registered in
        /// ExtendObjectPropertyDefinition, so the key and type are declared in one place.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }

        /// <summary>
        /// TransactionDescriptionsLayout is registered as a string offering "Left" and "Top". The
        /// setter therefore stores the enum value's text, and the getter turns that text back into
        /// a value through Property&lt;DescriptionLayoutValue&gt;.ConvertTo. The key is spelled
        /// "TransactionDescriptionsLayout" while the accessor name is singular; readers and writers
        /// must use the registered spelling.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));}
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Same string round trip as TransactionDescriptionLayout, but against the
        /// FiltersDescriptionsLayout key. That key is registered under the filters category with
        /// the same two choices and the same resolver values.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Backed by a bool property registered with default true. Unlike the layout accessors, the
        /// setter hands the bool over unconverted, while the getter still passes the stored value
        /// through ConvertTo.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// Registered with the GridActionsVisibility type itself and a null default. The setter
        /// therefore stores the enum value directly instead of its text, and ConvertTo turns
        /// whatever is stored back into the enum.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Bool flag registered with default false, read and written the same way as
        /// IncludeGenericFilter.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }


        /// <summary>
        /// Goes through the GeneratePanelTitlesProperty helper. That helper's PropertyDefinition is
        /// the first entry added in ExtendObjectPropertyDefinition, where its description is filled
        /// in from Messages.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }

        /// <summary>
        /// Returns the stored image reference as a typed KBObjectReference. The registration
        /// restricts it to Image objects and attaches an ImageResolver given the name
        /// "LanviRaComponentOpen".
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
        }

        /// <summary>
        /// Read-only. Loads the object that CollapsibleOpenImage points to, by its EntityKey in the
        /// Instance model, and returns that object's Name. It needs the reference to be set and to
        /// resolve to an object in that model.
        /// </summary>
        public static string CollapsibleOpenImageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name;}
        }

        /// <summary>
        /// Theme class for a collapsed component container, registered with a plain string default
        /// under General\Appearance and no resolver.
        /// </summary>
        public static string ComponentContainerCollapsedClass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }

        /// <summary>
        /// Theme class for an expanded component container, registered beside the collapsed one
        /// with its own plain default.
        /// </summary>
        public static string ComponentContainerClass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
        }

        /// <summary>
        /// Theme class for the component icon, the third of the plain-default appearance classes.
        /// </summary>
        public static string ComponentIconClass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
        }

        /// <summary>
        /// Counterpart of CollapsibleOpenImage for the collapse-state image. It has the same Image
        /// restriction and an ImageResolver given "LanviRaComponentCollapse".
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
        }

        /// <summary>
        /// Resolves CollapsibleCollapseImage to its object in the Instance model and returns its
        /// Name, under the same conditions as CollapsibleOpenImageName.
        /// </summary>
        public static string CollapsibleCollapseImageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
        }

        #endregion

        /// <summary>
        /// Builds a Version from the informational-version text of the assembly that contains this
        /// class. It takes element [0] of the attribute array, so that attribute must be present on
        /// the assembly. System.Version accepts only two to four dot-separated numbers: a plain
        /// "1.2.3" parses, but text carrying a suffix such as "-beta" makes the constructor throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            return new Version(((AssemblyInformationalVersionAttribute)typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0]).InformationalVersion);
        }
        
        /// <summary>
        /// Declares the settings this object shows in the property grid and hands to
        /// GetPropertyValue callers. Each block builds a PropDefinition from a key, a type, a
        /// path-like category, a description and usually a default. It then optionally sets a
        /// display name, converter, resolvers or reference-settings attributes before adding the
        /// definition. The static accessors and GetSmoothUXValue read these key strings, so
        /// renaming a key means changing both places.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // propDef is reassigned for every new definition. Reassigning the local does not touch
            // any definition already added, so each block stands on its own.
            PropDefinition propDef;
            // Holds the category path shared by the multiple-filters groups further down. It is
            // set once per group instead of repeating the literal.
            string category;
            // Reused by the inline image blocks that build their own reference settings instead of
            // calling ImageRestriction. Each block assigns a fresh attribute object, so no
            // attribute is shared between two definitions.
            KBObjectReferenceSettingsAttribute imageSettings;

            // Base definitions are added first. Name and Description, which are hidden at the end,
            // are not added in this method, so they must already be present when they are looked
            // up there.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // Takes the definition from the same helper the static GeneratePanelTitles accessor
            // uses, so key and type stay shared; only the description is filled in before adding.
            propDef = GeneratePanelTitlesProperty.PropertyDefinition;
            propDef.Description = Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(propDef);

            // Backs the static GenerateRecordCountTextblock accessor. It is registered with
            // default false and no category path.
            propDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            propDef.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(propDef);

            // Passes null as the default and attaches a GridActionsVisibilityResolver. The static
            // GridActionsVisibility accessor stores enum values under this key.
            propDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            propDef.Resolvers.Add(new GridActionsVisibilityResolver());
            propDef.Description = Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(propDef);

            // Registered without a display name, unlike the other transaction entries that follow.
            propDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(propDef);

            // The key and the display name differ ("Autolinks", plural "Transactions"), so code
            // must read this setting by its key.
            propDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            propDef.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(propDef);

            // String property presented as a fixed choice list: StandardValuesConverter together
            // with BasicValuesResolver offers only "Left" and "Top". The
            // UXConfigurationDefaultResolver gets the triple ("Top", "Left", "Left").
            // FiltersDescriptionsLayout uses the same triple, so transaction and filter layouts
            // are configured alike.
            propDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            propDef.DisplayName = "Descriptions Layout";
            propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(propDef);

            // Image reference with a null default. ImageRestriction limits it to Image objects,
            // and the ImageResolver receives the name "LanviRaComponentOpen".
            propDef = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            propDef.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(propDef);
            propDef.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(propDef);

            // Mirror of CollapsibleOpenImage for the collapse state, with
            // "LanviRaComponentCollapse" passed to its resolver.
            propDef = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            propDef.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(propDef);
            propDef.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(propDef);

            // The three component class entries here have plain string defaults and no resolvers
            // attached.
            propDef = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            propDef.DisplayName = "Component Icon Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            propDef.DisplayName = "Component Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            propDef.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(propDef);

            // Both date filter flags default to true and have display names equal to their
            // descriptions.
            propDef = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            propDef.DisplayName = "Generate Date Filters";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            propDef.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(propDef);

            // Has no default argument. The LanguageStringResolver receives three strings in the
            // same order as the Spanish, English and Portuguese resources passed to the
            // DefaultSemanticDateRanges resolver further down.
            propDef = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            propDef.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            propDef.DisplayName = "Label Date From";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            propDef.DisplayName = "Label Date To";
            propDef.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(propDef);

            // The default is expression text ("ServerDate() - 30"). This class stores it as a
            // string and never evaluates it.
            propDef = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            propDef.DisplayName = "Default Date From";
            propDefinition.Add(propDef);

            // Pairs with DefaultDateFrom; both defaults are expression text kept as strings.
            propDef = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            propDef.DisplayName = "Default Date To";
            propDefinition.Add(propDef);

            // Choice list limited to "Right" and "Bottom", built the same way as the description
            // layouts, with "Right" as the default.
            propDef = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            propDef.DisplayName = "Search Button Layout";
            propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(propDef);

            // Default condition template containing the <attName> and &<varName> placeholders;
            // nothing in this class substitutes them. GenericFilterStringSearchTemplate near the
            // end holds a separate template that uses the same placeholders.
            propDef = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            propDef.DisplayName = "String Search";
            propDefinition.Add(propDef);

            // Filter counterpart of TransactionDescriptionsLayout, read by the static
            // FilterDescriptionLayout accessor. Its display name is the same "Descriptions
            // Layout", so only the category path tells the two apart in the grid.
            propDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            propDef.DisplayName = "Descriptions Layout";
            propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(propDef);

            // Reference limited to Procedure objects and declared as a hard reference. AllowNone
            // is true, so an empty choice is permitted, unlike Theme. AllowMissingObject is false.
            // A DefaultSummaryGeneratorResolver is attached.
            propDef = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            propDef.DisplayName = "Default Summary Generator";
            propDef.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            KBObjectReferenceSettingsAttribute procedureSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            procedureSettings.DeclareReferences = ReferenceType.Hard;
            procedureSettings.AllowNone = true;
            procedureSettings.AllowMissingObject = false;
            // Attributes receives a new one-element array, replacing any attributes the definition
            // held before.
            propDef.Attributes = new System.Attribute[] { procedureSettings };
            propDefinition.Add(propDef);

            // Enum property defaulting to FilterSummaryRender_Enum.Tags, registered without a
            // display name.
            propDef = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            propDef.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(propDef);

            // Backs the static IncludeGenericFilter accessor, with default true.
            propDef = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            propDef.DisplayName = "Include Generic Filter";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            propDef.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            propDef.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(propDef);

            // Theme defaults to an empty KBObjectReference object rather than null, and a
            // DefaultThemeResolver is attached. The display name "WebTheme" differs from the key
            // "Theme", so code reads it as "Theme".
            KBObjectReference themeDefault = new KBObjectReference();
            propDef = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", themeDefault);
            propDef.Resolvers.Add(new DefaultThemeResolver());
            propDef.DisplayName = "WebTheme";
            // Theme must name a Theme object: it is a hard reference with AllowNone false and
            // AllowMissingObject false, the strictest of the reference settings here.
            KBObjectReferenceSettingsAttribute themeSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
            themeSettings.DeclareReferences = ReferenceType.Hard;
            themeSettings.AllowNone = false;
            themeSettings.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { themeSettings };
            propDefinition.Add(propDef);

            // The responsive web theme definition comes whole from its helper; nothing on it is
            // changed here.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            propDef = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            propDef.DisplayName = "Set Object Theme";
            propDefinition.Add(propDef);

            // Same for the default UX configuration, which the static DefaultUXConfiguration
            // accessor reads through the same helper.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // Has no default and attaches a DefaultWebUserExperienceResolver. GetSmoothUXValue
            // reads this key and compares the value with WebUserExperience_Enum.Smooth.
            propDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            propDef.DisplayName = "Web User Experience";
            propDef.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(propDef);

            // Contextual title flag, default true, filed under the Labels category together with
            // OrderedBy.
            propDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            propDef.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            propDef.DisplayName = "OrderedBy";
            propDefinition.Add(propDef);

            // Both level-header tooltips pass null as the default and take their text from a
            // LanguageStringResolver given the same three strings.
            propDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            propDef.DisplayName = "GridLevelHeaderTitle";
            propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            propDef.DisplayName = "FreeStyleLevelHeaderTitle";
            propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(propDef);

            // Image reference configured like ImageRestriction but inline: Image objects only,
            // weak reference, SelfExclude on, no empty choice, no missing object. A
            // DefaultSelectActionInComboImageResolver is also attached.
            propDef = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            propDef.DisplayName = "SelectActionInComboImage";
            imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.DeclareReferences = ReferenceType.Weak;
            imageSettings.SelfExclude = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { imageSettings };
            propDef.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(propDef);

            propDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            propDef.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(propDef);

            // Default false. Its resolver triple (false, false, true) is the only bool triple here
            // whose last value is true; HideSearchButton and similar flags use (true, true,
            // false).
            propDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            propDef.DisplayName = "Add Start/End Captions In Combo Actions";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(propDef);

            // Choice list of "OnlyVisibleRows" or "AllSelectedRows", with the latter as default.
            propDef = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            propDef.DisplayName = "RowSelectionScope";
            propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(propDef);

            // Both row-selection error messages default to K2BT_ keys rather than literal text.
            propDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            propDef.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            propDef.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(propDef);

            // Bool with default true; its key and display name differ.
            propDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            propDef.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(propDef);

            // The default carries its own double quotes around the key, unlike ConfirmOK and
            // ConfirmCancel, so the stored text already includes them.
            propDef = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            propDef.DisplayName = "ConfirmMessage";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            propDef.DisplayName = "ConfirmOK";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            // Passes null as the default, so the class comes from the UX resolver triple, whose
            // first two values match and whose third is "Button_Confirm".
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            propDef.DisplayName = "ConfirmOKClass";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            propDef.DisplayName = "ConfirmCancel";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            // All three resolver values differ here, and the third is the same "Button_Confirm" as
            // in ConfirmOKClass.
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            propDef.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(propDef);

            // Pop-up settings: autoresize defaults to on (no display name set), with int defaults
            // of 430 for height and 650 for width.
            propDef = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            propDef.DisplayName = "PopUpHeight";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            propDef.DisplayName = "PopUpWidth";
            propDefinition.Add(propDef);

            // HideSearchButton and ExecuteComboActionOnClick both use the triple (true, true,
            // false). Their defaults differ: false for the first and true for the second.
            propDef = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            propDef.DisplayName = "Hide Search Button";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            propDef.DisplayName = "Execute Combo Action On Click";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // Int column width with default 20.
            propDef = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            propDef.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(propDef);

            // Each report font default is a new System.Drawing.Font on the generic monospace
            // family, created every time this method runs. FontEditor and FontConverter are passed
            // as the editor and converter types. Sizes: title 26 bold, not-authorized 20 bold,
            // filter description and columns 8 bold, filter field and row field 8 regular.
            propDef = new PropDefinition("FontTitle", typeof(System.Drawing.Font),
                "\\General\\Report", "Title Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 26f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Title Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontNotAuthorized", typeof(System.Drawing.Font),
                "\\General\\Report", "NotAuthorized Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 20f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "NotAuthorized Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontFilterDesc", typeof(System.Drawing.Font),
                "\\General\\Report", "Filter Desc Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Filter Desc Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontFilterField", typeof(System.Drawing.Font),
                "\\General\\Report", "Filter Field Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Filter Field Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontColumns", typeof(System.Drawing.Font),
                "\\General\\Report", "Columns Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Columns Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontRowField", typeof(System.Drawing.Font),
                "\\General\\Report", "Row Field Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Row Field Font";
            propDefinition.Add(propDef);

            // Label key under its own Report\Label sub-path, with a K2BT_ key as default.
            propDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            propDef.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(propDef);

            // Int default of 8 for the gap between report columns.
            propDef = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            propDef.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(propDef);

            // Both security flags default to true.
            propDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            propDef.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            propDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(propDef);

            // Grid entries follow. UseBaseTrn defaults to true, and its description text contains
            // a doubled space.
            propDef = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            propDef.DisplayName = "UseBaseTrn";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            propDef.DisplayName = "NoResultsLabel";
            propDefinition.Add(propDef);

            // The description text comes from Messages.RecordCountCaptionHelper rather than a
            // literal.
            propDef = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            propDef.DisplayName = "RecordCountCaption";
            propDefinition.Add(propDef);

            // The default is one comma-separated string of ten class names, not a list; anything
            // reading it receives the whole string.
            propDef = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            propDef.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(propDef);

            // Default true with the (true, true, false) UX resolver triple.
            propDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            propDef.DisplayName = "ShowActionsOnlyIfAvailable";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // GeneXus paging is off by default.
            propDef = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            propDef.DisplayName = "UseGenexusPaging";
            propDefinition.Add(propDef);

            // Data selector reference: DataSelector objects only, weak reference, SelfExclude on,
            // no empty choice, no missing object. It has no default and no resolver.
            propDef = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            propDef.DisplayName = "UniversalDefaultDataSelector";
            KBObjectReferenceSettingsAttribute dataSelectorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            dataSelectorSettings.DeclareReferences = ReferenceType.Weak;
            dataSelectorSettings.SelfExclude = true;
            dataSelectorSettings.AllowNone = false;
            dataSelectorSettings.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { dataSelectorSettings };
            propDefinition.Add(propDef);

            // Enum default ResetFilters. Whether the action is generated at all is the separate
            // IncludeCleanFiltersAction flag, which defaults to false.
            propDef = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            propDef.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            propDef.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(propDef);

            // Default true with the (true, true, false) triple.
            propDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            propDef.DisplayName = "GenerateMessageQueueDisplayCode";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // The key UseNewPagination is shown as "UsePaginationBar"; readers use the key.
            propDef = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDef.DisplayName = "UsePaginationBar";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // The key PageLastCaption carries the display name "Page Previous Caption". Both
            // caption entries use a PaginationBarVisibleResolver and HTML entity text as defaults.
            propDef = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            propDef.Resolvers.Add(new PaginationBarVisibleResolver());
            propDef.DisplayName = "Page Previous Caption";
            propDefinition.Add(propDef);

            // Next-page caption, built like PageLastCaption with the same resolver.
            propDef = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            propDef.DisplayName = "Page Next Caption";
            propDef.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(propDef);

            // Default true; no display name is set.
            propDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            propDef.DisplayName = "RowsPerPage";
            propDefinition.Add(propDef);

            // Uses a six-argument overload in which the same text is passed twice before the true
            // default.
            propDef = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            propDef.DisplayName = "PersistSelectedRows";
            propDefinition.Add(propDef);

            // The three grid check-all class entries have plain string defaults and no resolvers.
            propDef = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            propDef.DisplayName = "CheckBox Column Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            propDef.DisplayName = "Check All Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            propDef.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(propDef);

            // Grid settings switch, default true with the (true, true, false) triple. The entries
            // after it hold the labels and classes for those grid settings.
            propDef = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            propDef.DisplayName = "GenerateGridSettings";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // No default; a GridSettingsLabelresolver is attached.
            propDef = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            propDef.DisplayName = "GridSettingsLabel";
            propDef.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(propDef);

            // Save caption, defaulting to a K2BT_ key.
            propDef = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            propDef.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            propDef.DisplayName = "GridSettingsExpandSymbol";
            // No default argument, so the symbol comes only from the UX resolver triple, in which
            // only the middle value is non-empty.
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(propDef);

            // The grid settings class entries from here are plain string defaults without
            // resolvers, until the save button class.
            propDef = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            propDef.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            propDef.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            propDef.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            propDef.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(propDef);

            // The default is LanviRaButton_MainAction, while the resolver triple is
            // ("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", "").
            propDef = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            propDef.DisplayName = "GridSettingsSaveButtonClass";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(propDef);

            // The default is assigned through DefaultValue after construction instead of as a
            // constructor argument. Several advanced filter class entries below do the same.
            propDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            propDef.DisplayName = "No Skip Responsive Sizes Default";
            propDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(propDef);

            // Collapsible advanced filters are off by default. The start-state entry defaults to
            // OpenIfInUse and carries a CollapsibleAdvancedFiltersStartStateVisibleResolver.
            propDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            propDef.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            propDef.DisplayName = "Collapsible Advanced Filters Start State";
            propDef.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(propDef);

            // Title and empty-state text pass null as the description and take K2BT_ keys as
            // defaults.
            propDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            propDef.DisplayName = "Advanced Filters Title";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            propDef.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(propDef);

            // The group, empty-state, row and combo class names are all set through DefaultValue.
            propDef = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            propDef.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            propDef.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            propDef.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            propDef.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(propDef);

            // The add action's caption and tooltip both default to K2BT_AdvancedFiltersAdd.
            propDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(propDef);

            // Add-filter image with the same inline Image settings as SelectActionInComboImage,
            // but with no resolver and no default.
            propDef = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.DeclareReferences = ReferenceType.Weak;
            imageSettings.SelfExclude = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { imageSettings };
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            propDef.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            // Has no default; an AddFilterActionAlternateTextResolver is attached.
            propDef.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(propDef);

            // Remove-filter image built like AddFilterActionImage, plus a
            // RemoveFilterActionImageDefaultResolver.
            propDef = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.DeclareReferences = ReferenceType.Weak;
            imageSettings.SelfExclude = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { imageSettings };
            propDef.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(propDef);

            // Class set through DefaultValue, like the add action's class.
            propDef = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            propDef.DefaultValue = "Image_Action";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(propDef);

            // Has no default; a RemoveFilterActionAlternateTextResolver is attached.
            propDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            propDef.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(propDef);

            // Every definition from here to the next assignment of category is filed under the
            // MultipleCombo group.
            category = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // Int default of 3 visible summary items.
            propDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
            propDef.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(propDef);

            // Search in list is on by default. Its invite message below has only empty language
            // strings.
            propDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
            propDef.DisplayName = "Allow Search In List";
            propDefinition.Add(propDef);

            // The LanguageStringResolver is given three empty strings.
            propDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
            propDef.DisplayName = "Search In List Invite Message";
            propDef.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(propDef);

            // Clear-selection action flag, default true. It is followed by the action's caption,
            // image, class, tooltip and alternate text entries.
            propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
            propDef.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            propDef.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(propDef);

            // Image reference with a null default, restricted by ImageRestriction. The alternate
            // text's visibility resolver below names this key.
            propDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", null);
            propDef.DisplayName = "Clear Selection Action Image";
            ImageRestriction(propDef);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            propDef.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            propDef.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(propDef);

            // ObjectReferenceNotNullVisibleResolver receives the key
            // "MultipleFiltersGenerateClearSelectionActionImage" as a string. That matches the
            // image entry spelled with "Filters", while this entry's own key uses "Filter", so
            // renaming either key breaks the link.
            propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            propDef.DisplayName = "Clear Selection Action Alternate Text";
            propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
            propDef.DisplayName = "Expand Label Caption";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
            propDef.DisplayName = "Main Table Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
            propDef.DisplayName = "Table Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer");
            propDef.DisplayName = "Table Filter Title Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
            propDef.DisplayName = "Combo Title Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
            propDef.DisplayName = "List Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
            propDef.DisplayName = "List Filter Variable Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
            propDef.DisplayName = "Grid Class";
            propDefinition.Add(propDef);

            // Null default, unlike the neighbouring class entries.
            propDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null);
            propDef.DisplayName = "Table Items To Select Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
            propDef.DisplayName = "Label Item To Select Class";
            propDefinition.Add(propDef);

            // Switches the shared category to the TagsCollection group. The entries that follow
            // use it up to the date range filters, which pass their category literally.
            category = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            propDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
            propDef.DisplayName = "Filter Invite Message";
            propDefinition.Add(propDef);

            // Int default of 2 tag columns.
            propDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
            propDef.DisplayName = "Tags Columns";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
            propDef.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(propDef);

            // Restricted by ImageRestriction with a null default. The AlternateText entry below
            // refers to this key by string.
            propDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", null);
            propDef.DisplayName = "Add Tag Action Image";
            ImageRestriction(propDef);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            propDef.DisplayName = "Add Tag Action Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd");
            propDef.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
            propDef.DisplayName = "Add Tag Action AlternateText";
            // The visibility resolver names "AddMultipleFilterTagsActionImage", which must stay
            // identical to the image key above.
            propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(propDef);

            // The remove-tag caption defaults to an empty string.
            propDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
            propDef.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(propDef);

            // Remove-tag image restricted with ImageRestriction and given a DefaultImageResolver
            // with the name "K2BActionTagRemove". RemoveMultipleFilterTagsActionAlternateText
            // refers to this key by string.
            propDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", "");
            propDef.DisplayName = "Remove Tag Action Image";
            ImageRestriction(propDef);
            propDef.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
            propDef.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            propDef.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            propDef.DisplayName = "Remove Tag Action AlternateText";
            propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(propDef);

            // The default holds two class names separated by a space.
            propDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            propDef.DisplayName = "Table Container Class";
            propDefinition.Add(propDef);

            // Null default.
            propDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null);
            propDef.DisplayName = "Table Grid Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
            propDef.DisplayName = "Grid Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
            propDef.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(propDef);

            // Null default, like the grid container class.
            propDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null);
            propDef.DisplayName = "Table All Items Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
            propDef.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
            propDef.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
            propDef.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer");
            propDef.DisplayName = "Items To Select Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
            propDef.DisplayName = "Tags Variable Class";
            propDefinition.Add(propDef);

            // Date range filter entries spell out their category literally instead of using
            // category.
            propDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            propDef.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(propDef);

            // Collection-typed property whose editor is named by its full type name as a string,
            // so that text must match the editor type exactly. Its default values come from three
            // resource strings through a LanguageStringResolver.
            propDef = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            propDef.DisplayName = "Default Semantic Date Ranges";
            propDef.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            propDef.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            propDef.DisplayName = "Main Table Class";
            propDefinition.Add(propDef);

            // Empty string default.
            propDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            propDef.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            propDef.DisplayName = "Separator Class";
            propDefinition.Add(propDef);

            // The separator text default is a single hyphen.
            propDef = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            propDef.DisplayName = "Separator Text";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            propDef.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(propDef);

            // The manual-range defaults are expression text, written in lower case here
            // ("serverdate() - 30", "servernow()"), unlike DefaultDateFrom and DefaultDateTo.
            propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            propDef.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            propDef.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(propDef);

            // Server-side sorting for column headers is on by default, while showing the Order by
            // combobox for simple orders is off.
            propDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            propDef.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            propDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(propDef);

            // The key is spelled "ActivateSortablePropery" and must be read with that exact
            // spelling. Its display name reads differently, and an
            // ActivateSortablePropertyVisibleResolver is attached.
            propDef = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            propDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
            propDef.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(propDef);

            // Each order caption defaults to a K2BT_ key, and each description documents the
            // <AttDescription> placeholder. None of these entries sets a display name.
            propDef = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(propDef);

            // Registered with an empty category and description and no default; a
            // GenerateListProgramsResolver is attached.
            propDef = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            propDef.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(propDef);

            // Template under the plain "Filters" category that wraps the variable in "%" on both
            // sides, using the same placeholders as StringSearch.
            propDef = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(propDef);

            // Hides the inherited Name and Description rows with an InvisibleResolver.
            // GetPropDefinition looks them up by name, so both must already be in propDefinition
            // at this point.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        /// <summary>
        /// Reads WebUserExperience from this object, not from Instance, so it reflects this
        /// object's model. Smooth maps to "SMOOTH"; any other value, including whatever the getter
        /// yields when the setting is unset, maps to "COMPATIBLE".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            if(GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
                return "SMOOTH";

            return "COMPATIBLE";
        }

        /// <summary>
        /// Compares the text from GetSmoothUXValue, so it is true only for the Smooth experience.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Replaces the definition's Attributes with a single Image-only setting: weak reference,
        /// SelfExclude on, no empty choice, no missing object. Any attribute set earlier is
        /// discarded, so extra attributes must be added after this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute attri = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            attri.DeclareReferences = ReferenceType.Weak;
            attri.SelfExclude = true;
            attri.AllowNone = false;
            attri.AllowMissingObject = false;

            definition.Attributes = new System.Attribute[] { attri };
        }

        /// <summary>
        /// Cache type behind Instance and InstanceCache; only Get is overridden here.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override K2BGeneralSettings Get(KBModel model)
            {
                // GetKey runs twice, once as a check and once to fetch. If no key exists, gs stays
                // null, and the as cast also leaves it null when the stored object is not a
                // K2BGeneralSettings.
                K2BGeneralSettings gs = null;

                if (KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID) != null)
                    gs = KBObject.Get(model, KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID)) as K2BGeneralSettings;

                // A model with no KBVersion is treated as not frozen.
                bool isFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;

                // When nothing is stored, a new object for the model is returned. This method
                // neither saves it nor keeps it, so the next call to Get for the same model builds
                // another one.
                if (gs == null)
                    return new K2BGeneralSettings(model);

                // A found object whose Guid differs from the fixed GUID is re-stamped in memory in
                // every case. It is saved with ForceSave only when the version is not frozen; in a
                // frozen version the caller receives the changed object unsaved.
                if (!gs.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
                {
                    gs.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
                    KBObjectSavePreferences sp = new KBObjectSavePreferences();
                    if (!isFrozen)
                    {
                        sp.ForceSave = true;
                        gs.Save(sp);
                    }
                }

                // Returns the stored object, re-stamped if its Guid did not match.
                return gs;
            }
        }
    }
}

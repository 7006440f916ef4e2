/*
 * Defines one settings object per model, stored as a model object, together with the catalogue of
 * properties it carries: defaults for transactions, filters, actions, grids, reports, themes and
 * security. A private nested loader looks the object up by a fixed GUID. If none is found it
 * builds a new one; if the loaded one's GUID differs it reassigns the GUID and re-saves it. A
 * single-instance cache wraps that loader. Static accessors read and write a few settings through
 * the cached instance of the current context model, while GetK2BGeneralSettings serves any other
 * model. ExtendObjectPropertyDefinition declares every property with its category, default value,
 * allowed values and resolvers, and ImageRestriction limits reference properties to image objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects.Attributes;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Common.Properties.Attributes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System.Drawing;
using System.Drawing.Design;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Entities
{
    /// <summary>
    /// The interop Guid attribute fixes the type's identity. The descriptor registers the class as
    /// an object type whose flags combine persistent, system, memory and theme-model with a bitwise
    /// OR.
    /// </summary>
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.Persistent | ObjectTypeFlags.System | ObjectTypeFlags.Memory | ObjectTypeFlags.ThemeModel)]
    public class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// GUID handed to KBObject.GetKey in the loader, so which stored object is found depends
        /// entirely on this value. The loader also writes it onto a loaded object whose own GUID
        /// differs.
        /// </summary>
        static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// Shared cache built from the nested loader, so the loader's Get override decides how the
        /// settings object of a model is obtained.
        /// </summary>
        static readonly SingleInstanceObject<K2BGeneralSettings> instance = new settings();

        /// <summary>
        /// Private loader used by the cache; callers reach it only through InstanceCache, Instance
        /// and GetK2BGeneralSettings.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Returns the model's settings. A stored object of this type is returned when the GUID
            /// lookup finds one. Otherwise a new object is built for the model and is not saved
            /// here. The 'as' cast yields null when the stored object has another type, and that
            /// case also falls into the new-object branch.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings settings = null;
                // A null key means nothing is registered under the fixed GUID; the check keeps
                // KBObject.Get from being called without a key.
                EntityKey key = KBObject.GetKey(model, _GeneralSettingsObjectGUID);
                if (key != null)
                {
                    settings = KBObject.Get(model, key) as K2BGeneralSettings;
                }

                // The frozen state of the model's version decides whether a corrected object may
                // be written back.
                bool isFrozen;
                // A model with no KBVersion is treated as not frozen, so a GUID correction is
                // still saved for it.
                if (null != model.KBVersion)
                {
                    isFrozen = model.KBVersion.IsFrozen;
                }
                else
                {
                    isFrozen = false;
                }

                // Three outcomes. When nothing is found, a new instance is created. When the
                // object is found with a GUID other than the fixed one, the GUID is corrected and,
                // unless the version is frozen, the object is force-saved. When it is found with
                // the fixed GUID, it is returned unchanged.
                if (settings == null)
                {
                    settings = new K2BGeneralSettings(model);
                }
                else if (!settings.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    // The GUID is reassigned before the frozen check. On a frozen version the
                    // returned object therefore carries the fixed GUID in memory, while Save is
                    // never called, so nothing is written back.
                    settings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
                    KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
                    if (!isFrozen)
                    {
                        // ForceSave is set on the preferences passed to Save. This branch runs
                        // only when the version is not frozen.
                        savePreferences.ForceSave = true;
                        settings.Save(savePreferences);
                    }
                }
                return settings;
            }
        }        


        /// <summary>
        /// Exposes the cache object itself, for callers that need its own members rather than just
        /// the current instance.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            get { return instance; }
        }

        /// <summary>
        /// Settings of the current context model as held by the cache. Every static setting
        /// accessor below reads and writes through this object, so none of them touches the
        /// settings of any other model.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            get { return instance.Instance;}
        }

        /// <summary>
        /// For the context model this returns the cached instance. For any other model it calls the
        /// loader directly, so each call repeats the key lookup. It may also build a new object, or
        /// force-save a GUID correction, every time it is asked for that model.
        /// </summary>
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            if (Context.Model == model)
            {
                return (K2BGeneralSettings)Instance;
            }
            return instance.Get(model);
        }

        private Version GetLanviRaVersion()
        {
            // Reads the informational-version attribute of the assembly that contains this class
            // and parses it as a System.Version. With no such attribute, the [0] index throws. A
            // text Version cannot parse, such as one with a '-beta' suffix, makes the constructor
            // throw. A plain '3.2.1' parses to major 3, minor 2, build 1.
            return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
        }

        /// <summary>
        /// Typed access through a helper object whose PropertyDefinition is the one added in
        /// ExtendObjectPropertyDefinition. Reads and writes always target the context model's
        /// settings.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            get { return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
            set { DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }

        /// <summary>
        /// The underlying property is declared as a string limited to Left or Top. The setter
        /// therefore stores the enum value's name via ToString, and the getter converts that text
        /// back with Property&lt;T&gt;.ConvertTo. The stored property name is
        /// TransactionDescriptionsLayout, not the name of this accessor.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Same string round trip as the transaction layout, against the FiltersDescriptionsLayout
        /// property in the filters category, which has the same Left/Top values and UX resolver.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Unlike the layout accessors, the setter stores the bool as is and only the read goes
        /// through ConvertTo. The declared default is true.
        /// </summary>
        public static Boolean IncludeGenericFilter
        {
            get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// The enum is stored directly. The declared default is null, and the definition has a
        /// GridActionsVisibilityResolver attached, so a read before any value is set depends on
        /// that resolver and on ConvertTo.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get { return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Declared with a false default and no category argument, with its description taken from
        /// the Messages resources.
        /// </summary>
        public static Boolean GenerateRecordCountTextblock
        {
            get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        /// <summary>
        /// Goes through a helper object, as DefaultUXConfiguration does. The helper's definition
        /// gets its Description from Messages when the properties are extended.
        /// </summary>
        public static Boolean GeneratePanelTitles
        {
            get { return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
            set { GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }

        /// <summary>
        /// Reference to the image used for the open state. The definition limits it to images
        /// through ImageRestriction and attaches an ImageResolver given a fixed image name.
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            get { return (K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
        }

        public static String CollapsibleOpenImageName
        {
            // Resolves the stored reference against the context model and returns that object's
            // Name. When no reference is stored, reading EntityKey on null throws a
            // NullReferenceException.
            get { return (String)KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
        }

        /// <summary>
        /// Class-name settings are plain strings whose defaults are set in the Appearance
        /// definitions. The setters store whatever text is given, without checking it.
        /// </summary>
        public static String ComponentContainerCollapsedClass
        {
            get { return (K2BGeneralSettings.Instance.GetPropertyValue<String>("ComponentContainerCollapsedClass")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }

        public static String ComponentContainerClass
        {
            get { return (K2BGeneralSettings.Instance.GetPropertyValue<String>("ComponentContainerClass")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
        }

        public static String ComponentIconClass
        {
            get { return (K2BGeneralSettings.Instance.GetPropertyValue<String>("ComponentIconClass")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
        }
		
        /// <summary>
        /// Reference to the image used for the collapse state, restricted to images and given its
        /// own ImageResolver, like the open image.
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            get { return (K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
        }

        public static String CollapsibleCollapseImageName
        {
            // Same lookup as CollapsibleOpenImageName: it throws when no collapse image reference
            // is stored.
            get { return (String)KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
        }


        /// <summary>
        /// Builds the property catalogue by adding one PropDefinition per setting on top of the
        /// base definitions. Judging by the defaults and descriptions passed, the constructor
        /// arguments are name, type, a backslash-separated category path, a description and a
        /// default value. Further statements on each definition then set its display name, value
        /// converter, resolvers or reference attributes before Add.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            PropDefinition propDef;

            // The base call comes first because the last two statements look up the Name and
            // Description definitions, which must already be present.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // The helper supplies this definition; only its Description is set here, from the
            // Messages resources.
            propDef = GeneratePanelTitlesProperty.PropertyDefinition;
            propDef.Description = Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(propDef);

            // No category is passed for this entry or the next one, unlike the categorised entries
            // that follow.
            propDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            propDef.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(propDef);

            // Null default. The attached resolver is the only other source of a value for this
            // setting in this class.
            propDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            propDef.Resolvers.Add(new GridActionsVisibilityResolver());
            propDef.Description = Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(propDef);

            // Transaction switches under General\Transaction both default to true. This one has no
            // DisplayName, so none is set for it here.
            propDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            propDef.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(propDef);

            // Layout stored as text. The standard-values converter together with
            // BasicValuesResolver offers just Left and Top. UXConfigurationDefaultResolver
            // receives three alternative defaults, Top, Left and Left, and chooses among them
            // inside the resolver.
            propDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            propDef.DisplayName = "Descriptions Layout";
            propDef.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver(new string[]{"Left", "Top"}));
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(propDef);

            // Image reference with a null default. ImageRestriction replaces the definition's
            // attribute array with an image-only reference setting, and then ImageResolver is
            // attached with a fixed image name.
            propDef = new PropDefinition("CollapsibleOpenImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "General\\Appearance", "", null);
            propDef.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(propDef);
            propDef.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(propDef);

            // Same arrangement as the open image, with a different image name passed to its
            // resolver.
            propDef = new PropDefinition("CollapsibleCollapseImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "General\\Appearance", "", null);
            propDef.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(propDef);
            propDef.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(propDef);

            // Three class-name entries for components, each with a plain string default and no
            // resolver.
            propDef = new PropDefinition("ComponentIconClass", typeof(String), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            propDef.DisplayName = "Component Icon Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ComponentContainerClass", typeof(String), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            propDef.DisplayName = "Component Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(String), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            propDef.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(propDef);

            // Date and date-time filter generation both default to true.
            propDef = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            propDef.DisplayName = "Generate Date Filters";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            propDef.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(propDef);

            // LanguageStringResolver takes one text per language in the order Spanish, English,
            // Portuguese, as the resource names passed for DefaultSemanticDateRanges show. Here
            // the From label gets 'Desde', 'From' and 'Desde'.
            propDef = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            propDef.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            propDef.DisplayName = "Label Date From";
            propDefinition.Add(propDef);
            
            // The To label follows the same order: 'Hasta' for Spanish, 'To' for English and 'Até'
            // for Portuguese.
            propDef = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            propDef.DisplayName = "Label Date To";
            propDef.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(propDef);

            // Default dates are stored as expression text, not as date values. The from-date
            // default subtracts 30 from the server date.
            propDef = new PropDefinition("DefaultDateFrom", typeof(String), "\\General\\Filters", "", "ServerDate() - 30");
            propDef.DisplayName = "Default Date From";
            propDefinition.Add(propDef);

            // The to-date default is the server date expression itself, so the two defaults span
            // the last 30 days up to the server date.
            propDef = new PropDefinition("DefaultDateTo", typeof(String), "\\General\\Filters", "", "ServerDate()");
            propDef.DisplayName = "Default Date To";
            propDefinition.Add(propDef);

            // Search button placement is limited to Right or Bottom through the converter and
            // BasicValuesResolver, with Right as default.
            propDef = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            propDef.DisplayName = "Search Button Layout";
            propDef.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver(new string[]{"Right", "Bottom"}));
            propDefinition.Add(propDef);

            // Search condition template with the placeholders <attName> and <varName>. For an
            // attribute CustName and a variable Search, the default reads 'CustName like &Search'
            // once both placeholders are filled in.
            propDef = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            propDef.DisplayName = "String Search";
            propDefinition.Add(propDef);

            // Same Left/Top limits and UX resolver triple as the transaction layout, under the
            // filters category.
            propDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            propDef.DisplayName = "Descriptions Layout";
            propDef.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver(new string[]{"Left", "Top"}));
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(propDef);

            // Optional reference to a procedure. AllowNone lets the setting stay empty, and
            // AllowMissingObject false rejects a reference to an object that does not exist. The
            // reference is declared Hard, unlike the Weak image references elsewhere.
            // DefaultSummaryGeneratorResolver is attached to supply its value.
            propDef = new PropDefinition("DefaultSummaryGenerator", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            propDef.DisplayName = "Default Summary Generator";
            propDef.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            KBObjectReferenceSettingsAttribute summaryGenSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            summaryGenSettings.DeclareReferences = ReferenceType.Hard;
            summaryGenSettings.AllowNone = true;
            summaryGenSettings.AllowMissingObject = false;
            propDef.Attributes = new Attribute[] { summaryGenSettings };
            propDefinition.Add(propDef);

            // Enum setting with Tags as its default member and no display name.
            propDef = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            propDef.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(propDef);

            // The escaped quotes in the description are part of the text shown for the property.
            // The default is true.
            propDef = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            propDef.DisplayName = "Include Generic Filter";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            propDef.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            propDef.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(propDef);

            // Theme reference defaulting to an empty KBObjectReference rather than null. Unlike
            // the summary generator it does not allow None. A DefaultThemeResolver is attached
            // alongside, and the reference is declared Hard.
            propDef = new PropDefinition("Theme", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
            propDef.Resolvers.Add(new DefaultThemeResolver());
            propDef.DisplayName = "WebTheme";
            KBObjectReferenceSettingsAttribute themeSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
            themeSettings.DeclareReferences = ReferenceType.Hard;
            themeSettings.AllowNone = false;
            themeSettings.AllowMissingObject = false;
            propDef.Attributes = new Attribute[] { themeSettings };
            propDefinition.Add(propDef);

            // Definitions owned by helper classes are added as they come, without changes here.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            // Whether to set the theme on objects, defaulting to true.
            propDef = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            propDef.DisplayName = "Set Object Theme";
            propDefinition.Add(propDef);

            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // No default value is passed; DefaultWebUserExperienceResolver supplies one.
            // GetSmoothUXValue at the end of the class reads this same property name.
            propDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            propDef.DisplayName = "Web User Experience";
            propDef.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(propDef);

            // Label settings: contextual titles are on by default, and the ordered-by caption is a
            // plain string.
            propDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            propDef.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(propDef);            

            propDef = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            propDef.DisplayName = "OrderedBy";
            propDefinition.Add(propDef);

            // The two level-header tooltips get language defaults through the resolver: Spanish,
            // English and Portuguese variants of the maximize/minimize text.
            propDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            propDef.DisplayName = "GridLevelHeaderTitle";
            propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            propDef.DisplayName = "FreeStyleLevelHeaderTitle";
            propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(propDef);            

            // Image reference built inline with the same settings ImageRestriction applies (image
            // class, weak reference, self excluded, no None, no missing object), plus a resolver
            // for its default. The local named settings is reused for the advanced-filter images
            // further down, each time with a new attribute object.
            propDef = new PropDefinition("SelectActionInComboImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Actions");
            propDef.DisplayName = "SelectActionInComboImage";
            KBObjectReferenceSettingsAttribute settings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            settings.DeclareReferences = ReferenceType.Weak;
            settings.SelfExclude = true;
            settings.AllowNone = false;
            settings.AllowMissingObject = false;
            propDef.Attributes = new Attribute[] { settings };
            propDef.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(propDef);

            // Tooltip text for the combo action selector, with a plain string default.
            propDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            propDef.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(propDef);

            // Declared default is false, but UXConfigurationDefaultResolver receives false, false
            // and true, so the resolver can yield true in one of its cases.
            propDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            propDef.DisplayName = "Add Start/End Captions In Combo Actions";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(propDef);

            // Row selection scope is text limited to OnlyVisibleRows or AllSelectedRows, with
            // AllSelectedRows as default.
            propDef = new PropDefinition("RowSelectionScope", typeof(String), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            propDef.DisplayName = "RowSelectionScope";
            propDef.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver(new string[]{"OnlyVisibleRows", "AllSelectedRows"}));
            propDefinition.Add(propDef);

            // Error texts for row selection, one for more than one selected row and one for none,
            // each with a string default.
            propDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            propDef.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            propDef.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(propDef);

            // Whether actions refresh the grid by default; the declared default is true.
            propDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            propDef.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(propDef);

            // Unlike ConfirmOK and ConfirmCancel, this default includes the surrounding
            // double-quote characters as part of the stored text.
            propDef = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            propDef.DisplayName = "ConfirmMessage";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            propDef.DisplayName = "ConfirmOK";
            propDefinition.Add(propDef);

            // Both confirm button class entries have a null default. Their value comes from the
            // three alternatives given to UXConfigurationDefaultResolver.
            propDef = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            propDef.DisplayName = "ConfirmOKClass";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            propDef.DisplayName = "ConfirmCancel";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            propDef.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(propDef);

            // Popup settings. Autoresize is on by default and has no display name. The integer
            // defaults are 430 for height and 650 for width.
            propDef = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            propDef.DisplayName = "PopUpHeight";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            propDef.DisplayName = "PopUpWidth";
            propDefinition.Add(propDef);

            // These two bools have different declared defaults, false and true, but both resolvers
            // receive the same true, true, false triple.
            propDef = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            propDef.DisplayName = "Hide Search Button";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            propDef.DisplayName = "Execute Combo Action On Click";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // Width of image action columns as an integer, defaulting to 20.
            propDef = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            propDef.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(propDef);

            // Report fonts default to the generic monospace family. Title and not-authorized texts
            // are 26 and 20 point bold. Filter descriptions, filter fields, columns and row fields
            // are 8 point: bold for descriptions and columns, regular for field values. FontEditor
            // and FontConverter give each entry an editor and a string conversion.
            propDef = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            propDef.DisplayName = "Title Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            propDef.DisplayName = "NotAuthorized Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            propDef.DisplayName = "Filter Desc Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            propDef.DisplayName = "Filter Field Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            propDef.DisplayName = "Columns Font";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            propDef.DisplayName = "Row Field Font";
            propDefinition.Add(propDef);

            // Label for reports the user may not view, placed under Report\Label.
            propDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            propDef.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(propDef);

            // Spacing between report columns as an integer, defaulting to 8.
            propDef = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            propDef.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(propDef);

            // Both security switches default to true.
            propDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            propDef.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            propDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(propDef);

            // Grid generation settings follow, starting with the base transaction switch, which
            // defaults to true.
            propDef = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            propDef.DisplayName = "UseBaseTrn";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            propDef.DisplayName = "NoResultsLabel";
            propDefinition.Add(propDef);

            // The description comes from Messages.RecordCountCaptionHelper rather than a literal.
            propDef = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            propDef.DisplayName = "RecordCountCaption";
            propDefinition.Add(propDef);

            // All allowed conditional classes sit in one comma-separated string of ten class
            // names, stored and read as a single text.
            propDef = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            propDef.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(propDef);

            // Shown-only-if-available defaults to true and has the true, true, false resolver
            // triple.
            propDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            propDef.DisplayName = "ShowActionsOnlyIfAvailable";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // GX paging is off by default.
            propDef = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            propDef.DisplayName = "UseGenexusPaging";
            propDefinition.Add(propDef);

            // Reference to a data selector, declared weak and self-excluded, with no None, no
            // missing object and no default value.
            propDef = new PropDefinition("UniversalDefaultDataSelector", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Filters");
            propDef.DisplayName = "UniversalDefaultDataSelector";
            KBObjectReferenceSettingsAttribute dataSelectorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            dataSelectorSettings.DeclareReferences = ReferenceType.Weak;
            dataSelectorSettings.SelfExclude = true;
            dataSelectorSettings.AllowNone = false;
            dataSelectorSettings.AllowMissingObject = false;
            propDef.Attributes = new Attribute[] { dataSelectorSettings };
            propDefinition.Add(propDef);

            // The clean-filters action resets filters by default, and generating the action is off
            // by default.
            propDef = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            propDef.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            propDef.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(propDef);

            // Message queue display code defaults to true and has the true, true, false resolver
            // triple.
            propDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            propDef.DisplayName = "GenerateMessageQueueDisplayCode";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // The property is stored as UseNewPagination but displayed as UsePaginationBar. It
            // defaults to true with the usual resolver triple.
            propDef = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDef.DisplayName = "UsePaginationBar";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // Paging captions default to HTML named entities stored as text, and each has
            // PaginationBarVisibleResolver attached.
            propDef = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            propDef.Resolvers.Add(new PaginationBarVisibleResolver());
            propDef.DisplayName = "Page Previous Caption";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            propDef.DisplayName = "Page Next Caption";
            propDef.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(propDef);

            // Hiding the paging bar when there is only one page defaults to true.
            propDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            propDef.DisplayName = "RowsPerPage";
            propDefinition.Add(propDef);

            // This constructor call passes six arguments, with a second text before the true
            // default.
            propDef = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            propDef.DisplayName = "PersistSelectedRows";
            propDefinition.Add(propDef);

            // Check-box and container class names for grids with selectable rows.
            propDef = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            propDef.DisplayName = "CheckBox Column Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            propDef.DisplayName = "Check All Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            propDef.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(propDef);

            // Grid settings generation defaults to true and also has the true, true, false
            // resolver triple.
            propDef = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            propDef.DisplayName = "GenerateGridSettings";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(propDef);

            // No literal default; GridSettingsLabelresolver provides the title.
            propDef = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            propDef.DisplayName = "GridSettingsLabel";
            propDef.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(propDef);

            propDef = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            propDef.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(propDef);

            // No literal default. The symbol comes only from the three alternatives given to the
            // resolver.
            propDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            propDef.DisplayName = "GridSettingsExpandSymbol";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(propDef);

            // Class names for the parts of the grid settings menu: container, title, section and
            // content.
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

            // The save button class has a literal default and also a UX resolver with three
            // alternatives.
            propDef = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            propDef.DisplayName = "GridSettingsSaveButtonClass";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(propDef);

            // The default is assigned through DefaultValue after construction rather than in the
            // constructor. The category path starts at Responsive Web Design instead of under
            // General.
            propDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            propDef.DisplayName = "No Skip Responsive Sizes Default";
            propDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(propDef);

            // Collapsible advanced filters are off by default. Their start state defaults to
            // OpenIfInUse and has CollapsibleAdvancedFiltersStartStateVisibleResolver attached.
            propDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            propDef.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            propDef.DisplayName = "Collapsible Advanced Filters Start State";
            propDef.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(propDef);

            // Title and empty-state text pass a null description with string defaults.
            propDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            propDef.DisplayName = "Advanced Filters Title";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            propDef.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(propDef);

            // Several class entries in this group set DefaultValue after construction instead of
            // passing it to the constructor.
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

            // Empty combo item text and add-action caption, each with a string default and no
            // display name.
            propDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(propDef);

            // Add and remove images are restricted inline, each with a fresh attribute object that
            // has the same settings ImageRestriction uses. Only the remove image gets a default
            // resolver.
            propDef = new PropDefinition("AddFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Advanced Filters");
            settings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            settings.DeclareReferences = ReferenceType.Weak;
            settings.SelfExclude = true;
            settings.AllowNone = false;
            settings.AllowMissingObject = false;
            propDef.Attributes = new Attribute[] { settings };
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            propDef.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(propDef);

            // The alternate texts have no literal default and rely on their resolvers.
            propDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            propDef.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Advanced Filters");
            settings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            settings.DeclareReferences = ReferenceType.Weak;
            settings.SelfExclude = true;
            settings.AllowNone = false;
            settings.AllowMissingObject = false;
            propDef.Attributes = new Attribute[] { settings };
            propDef.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            propDef.DefaultValue = "Image_Action";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            propDef.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(propDef);

            // Multiple-combo filter settings. At most 3 summary items are shown by default, and
            // search in list and clear selection are enabled.
            propDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(Int32), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", 3);
            propDef.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(Boolean), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
            propDef.DisplayName = "Allow Search In List";
            propDefinition.Add(propDef);

            // The resolver gets the same empty text for all three languages.
            propDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "");
            propDef.DisplayName = "Search In List Invite Message";
            propDef.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(propDef);
            
            propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(Boolean), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
            propDef.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            propDef.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(propDef);

            // The clear-selection image uses ImageRestriction instead of repeating the inline
            // attribute code, and has a null default.
            propDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
            propDef.DisplayName = "Clear Selection Action Image";
            ImageRestriction(propDef);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaButton_FlatAction");
            propDef.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            propDef.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(propDef);

            // The alternate text is linked to the image property by name through
            // ObjectReferenceNotNullVisibleResolver. The same pairing repeats for the tag add and
            // remove actions.
            propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            propDef.DisplayName = "Clear Selection Action Alternate Text";
            propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(propDef);

            // The expand caption default is an HTML character reference stored as text.
            propDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "&#x25BC");
            propDef.DisplayName = "Expand Label Caption";
            propDefinition.Add(propDef);

            // Class names for the parts of the multiple combo, each a plain string default. The
            // items-to-select container has a null default.
            propDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboMainTable");
            propDef.DisplayName = "Main Table Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboContainer");
            propDef.DisplayName = "Table Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "K2BT_MultipleComboFilterContainer");
            propDef.DisplayName = "Table Filter Title Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle");
            propDef.DisplayName = "Combo Title Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaMultipleFilterListContainer");
            propDef.DisplayName = "List Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRa_FilterAttributeInCombo");
            propDef.DisplayName = "List Filter Variable Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "FreeStyleGrid_WPB");
            propDef.DisplayName = "Grid Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
            propDef.DisplayName = "Table Items To Select Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
            propDef.DisplayName = "Label Item To Select Class";
            propDefinition.Add(propDef);

            // Tags-collection filter settings start here, with the invite message.
            propDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterSelect");
            propDef.DisplayName = "Filter Invite Message";
            propDefinition.Add(propDef);

            // Tags are laid out in 2 columns by default.
            propDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", 2);
            propDef.DisplayName = "Tags Columns";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterAdd");
            propDef.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(propDef);

            // The add-tag image has a null default and only the image restriction, with no
            // resolver.
            propDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
            propDef.DisplayName = "Add Tag Action Image";
            ImageRestriction(propDef);
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaButton_FlatAction");
            propDef.DisplayName = "Add Tag Action Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "K2BT_MultipleFilterAdd");
            propDef.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "");
            propDef.DisplayName = "Add Tag Action AlternateText";
            propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            propDef.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(propDef);

            // The remove-tag image gets ImageRestriction first, then DefaultImageResolver with a
            // fixed image name.
            propDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            propDef.DisplayName = "Remove Tag Action Image";
            ImageRestriction(propDef);
            propDef.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagAction_Remove");
            propDef.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            propDef.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            propDef.DisplayName = "Remove Tag Action AlternateText";
            propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(propDef);

            // This default holds two class names separated by a space in one string.
            propDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            propDef.DisplayName = "Table Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
            propDef.DisplayName = "Table Grid Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "FreeStyleGrid");
            propDef.DisplayName = "Grid Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagsCollectionContainer");
            propDef.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(propDef);

            // The all-items table class has a null default; the remaining tag class names have
            // string defaults.
            propDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection","", null);
            propDef.DisplayName = "Table All Items Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_FilterTag");
            propDef.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_TagDescription");
            propDef.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_Invisible");
            propDef.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "K2BT_TagsCollectionFilter_SelectContainer");
            propDef.DisplayName = "Items To Select Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_BorderlessFilter");
            propDef.DisplayName = "Tags Variable Class";
            propDefinition.Add(propDef);

            // Date range filters are used in grid generation by default.
            propDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            propDef.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(propDef);

            // Collection-typed setting edited through an editor named by its full type string. Its
            // default comes from LanguageStringResolver with three resource texts in Spanish,
            // English, Portuguese order.
            propDef = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            propDef.DisplayName = "Default Semantic Date Ranges";
            propDef.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            propDef.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(propDef);

            // Class names and separator for date range filters. The separator text defaults to a
            // hyphen.
            propDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            propDef.DisplayName = "Main Table Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            propDef.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            propDef.DisplayName = "Separator Class";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            propDef.DisplayName = "Separator Text";
            propDefinition.Add(propDef);

            // Caption for the manual-definition option of date ranges.
            propDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            propDef.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(propDef);

            // Manual range defaults are expression texts: the server date minus 30 for the start,
            // and the server's current date-time for the end.
            propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(String), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            propDef.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(String), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            propDef.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(propDef);

            // Server-side header sorting is on by default, and the order-by combo for simple
            // orders is off by default.
            propDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            propDef.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(propDef);

            propDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            propDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(propDef);

            // Client sorting is off by default and has ActivateSortablePropertyVisibleResolver
            // attached.
            propDef = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            propDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
            propDef.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(propDef);

            // Caption defaults for orders, one ascending and descending pair per attribute kind.
            // Per their descriptions, <AttDescription> is replaced with the order attribute's
            // description, so a caption 'By <AttDescription>' for an attribute described as Date
            // becomes 'By Date'.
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

            // No category, description or default is given; the value comes only from
            // GenerateListProgramsResolver.
            propDef = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            propDef.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(propDef);

            // This template wraps the variable in percent signs on both sides. With attribute Name
            // and variable Search filled in, it reads Name like "%" + &Search + "%", whereas
            // StringSearch's default compares with like directly.
            propDef = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(propDef);

            // Hides the base Name and Description entries, which relies on the base call at the
            // start of the method having added them.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        /// <summary>
        /// Reads WebUserExperience from this object, not from the static Instance. It returns
        /// SMOOTH for Smooth and COMPATIBLE for every other value.
        /// </summary>
        public string GetSmoothUXValue()
        {
            return (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE");
        }

        /// <summary>
        /// True only when GetSmoothUXValue yields SMOOTH. The test is a plain string equality
        /// against that literal.
        /// </summary>
        public bool HasSmoothUX()
        {
            return (GetSmoothUXValue() == "SMOOTH");
        }

        /// <summary>
        /// Replaces the definition's whole Attributes array with one image-only reference setting:
        /// weak reference, the object itself excluded, None not allowed and a missing object
        /// rejected. Attributes set earlier on the definition are lost, so call this before setting
        /// any other attributes. Resolvers are kept because they live in the separate Resolvers
        /// list.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute settings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });

            settings.DeclareReferences = ReferenceType.Weak;
            settings.SelfExclude = true;
            settings.AllowNone = false;
            settings.AllowMissingObject = false;

            definition.Attributes = new Attribute[] { settings };
        }
    }
}

/*
 * Defines the persisted settings object that holds general, filter, grid, report, security and UX
 * defaults for a model. A model keeps one such object, found by a fixed GUID. The private settings
 * helper finds that object or creates it, and corrects its Guid when it differs.
 * ExtendObjectPropertyDefinition registers every named property with its category, default,
 * resolvers and reference restrictions. The static accessors then read and write those properties
 * by name on the Instance object, while OverflowMenuPosition reads from the object it is called
 * on. An accessor's key string must match a name registered in ExtendObjectPropertyDefinition, or
 * it reads nothing that was defined.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Takes the first AssemblyInformationalVersionAttribute on this assembly and parses its
        /// text as a System.Version. Indexing [0] throws when the assembly has no such attribute.
        /// Version's constructor accepts only two to four numeric parts, so "1.2.3" gives Major 1,
        /// Minor 2, Build 3, while text with a suffix such as "1.2.3-beta" throws FormatException.
        /// </summary>
        private System.Version GetLanviRaVersion()
        {
            System.Reflection.AssemblyInformationalVersionAttribute attr = ((object[])typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false))[0] as System.Reflection.AssemblyInformationalVersionAttribute;
            Version version = new Version(attr.InformationalVersion);
            return version;
        }

        /// <summary>
        /// Fixed identifier of the settings object in every model. Get looks the object up by this
        /// Guid and writes it back onto any loaded object whose Guid differs.
        /// </summary>
        private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// One helper instance shared by the whole process. InstanceCache and Instance both reach
        /// the settings object through it.
        /// </summary>
        private static settings instance = new settings();

        /// <summary>
        /// Specialises SingleInstanceObject so that lookup by model goes through the Guid-based
        /// search and repair in Get.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {

            /// <summary>
            /// Resolves the settings object for one model in three cases: stored and matching,
            /// stored but carrying a different Guid, or absent. It never returns null.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {

                K2BGeneralSettings kbO = null;

                // GetKey yields null when the model has no object under the fixed Guid. The key is
                // requested a second time for the actual load.
                if (KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID) != null)
                {
                    // The as-cast leaves kbO null if the stored object is not a
                    // K2BGeneralSettings, which then falls through to the creation branch below.
                    kbO = KBObject.Get(model, KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID)) as K2BGeneralSettings;
                }

                if (kbO == null)
                {
                    // A fresh object is built for the model but not saved here. Each call for a
                    // model with no stored settings therefore creates another unsaved instance.
                    kbO = new K2BGeneralSettings(model);
                }
                else if (!kbO.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
                {
                    // Writing the constant onto the object makes its Guid equal the identifier
                    // that lookups use.
                    kbO.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;

                    // A model whose KB has no version object is treated as not frozen, so the
                    // correction below is saved.
                    bool isFrozen = false;
                    if (model.KB.DesignModel.KBVersion != null)
                    {
                        isFrozen = model.KB.DesignModel.KBVersion.IsFrozen;
                    }

                    // Saving is skipped for frozen versions. The corrected Guid then lives only on
                    // the in-memory object returned to the caller.
                    if (!isFrozen)
                    {
                        KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
                        // ForceSave is set on the preferences passed to Save, so this save goes
                        // through even though the only change is the Guid.
                        savePreferences.ForceSave = true;
                        kbO.Save(savePreferences);
                    }
                }

                // Returns the loaded object, the loaded object with its Guid corrected, or the new
                // unsaved object.
                return kbO;

            }

        }

        /// <summary>
        /// Exposes the shared helper under its base type, so callers can ask for the settings of a
        /// model other than the current context model.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache { get { return instance; } }

        /// <summary>
        /// Every static accessor below goes through this property. They act on the object the
        /// helper yields for its own notion of the current model, never on a model passed in by the
        /// caller.
        /// </summary>
        public static K2BGeneralSettings Instance { get { return instance.Instance; } }

        /// <summary>
        /// Returns Instance when the model is the same reference as Context.Model, and otherwise
        /// runs the Guid lookup in Get for that model. An equal but distinct model object takes the
        /// second path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {

            if (model == Context.Model)
            {
                return Instance;
            }
            return instance.Get(model);
        }

        /// <summary>
        /// Stores and reads through the DefaultUxConfigurationProperty helper, whose definition is
        /// added in ExtendObjectPropertyDefinition.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            get
            {
                return DefaultUxConfigurationProperty.Instance.GetValue(Instance);
            }
            set
            {
                DefaultUxConfigurationProperty.Instance.SetValue(Instance, value);
            }
        }


        /// <summary>
        /// The key is "TransactionDescriptionsLayout", plural, unlike this property's name. The
        /// definition is string-typed, so the setter writes value.ToString() and the getter
        /// converts that text back to a DescriptionLayoutValue through Property.ConvertTo.
        /// </summary>
        public static Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue TransactionDescriptionLayout
        {
            get
            {
                return Property<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
            }
            set
            {
                Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Same string round trip as TransactionDescriptionLayout, under the key
        /// "FiltersDescriptionsLayout". That definition lists "Left" and "Top" as its allowed
        /// values.
        /// </summary>
        public static Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue FilterDescriptionLayout
        {
            get
            {
                return Property<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
            }
            set
            {
                Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Stores the bool directly. The registered default is true and can be overridden by the
        /// user.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            get
            {
                return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
            }
            set
            {
                Instance.SetPropertyValue("IncludeGenericFilter", value);
            }
        }

        /// <summary>
        /// Stores the enum value as is, not as a string. Its definition has a null default and
        /// relies on GridActionsVisibilityResolver.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get
            {
                return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
            }
            set
            {
                Instance.SetPropertyValue("GridActionsVisibility", value);
            }
        }


        /// <summary>
        /// Unlike the static accessors, this one acts on this object, so an object returned by
        /// GetK2BGeneralSettings for another model reports its own value.
        /// </summary>
        public OverflowMenuPositionEnum OverflowMenuPosition
        {
            get
            {
                return Jalnora.SELDAZO.Common.PropertyDefinitions.OverflowMenuPositionProperty.Instance.GetValue(this);

            }
            set
            {
                Jalnora.SELDAZO.Common.PropertyDefinitions.OverflowMenuPositionProperty.Instance.SetValue(this, value);
            }
        }

        /// <summary>
        /// The registered default is false, so templates that read this get false until the user
        /// changes it.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            get
            {
                return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock"));
            }
            set
            {
                Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
            }
        }

        /// <summary>
        /// Goes through GeneratePanelTitlesProperty, the same helper whose definition is registered
        /// first in ExtendObjectPropertyDefinition.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get
            {
                return GeneratePanelTitlesProperty.Instance.GetValue(Instance);
            }
            set
            {
                GeneratePanelTitlesProperty.Instance.SetValue(Instance, value);
            }
        }


        /// <summary>
        /// The definition is restricted to image objects, has a null stored default and gets its
        /// default image through an ImageResolver.
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            get
            {
                return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
            }
            set
            {
                Instance.SetPropertyValue("CollapsibleOpenImage", value);
            }
        }

        /// <summary>
        /// Loads the referenced object from Instance.Model by its EntityKey and returns that
        /// object's Name. This needs CollapsibleOpenImage to return a reference whose object
        /// exists; otherwise the chained member access throws. The property has no setter.
        /// </summary>
        public static string CollapsibleOpenImageName
        {
            get
            {
                return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name;
            }

        }

        /// <summary>
        /// Default "LanviRaTable_CollapsedComponentContainer" comes from the property definition.
        /// </summary>
        public static string ComponentContainerCollapsedClass
        {
            get
            {
                // The string key matches the property name and the name registered in
                // ExtendObjectPropertyDefinition. Renaming either side separates this accessor
                // from its definition and default.
                return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
            }
            set
            {
                Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
            }
        }

        /// <summary>
        /// Default "LanviRaTable_ComponentContainer" comes from the property definition.
        /// </summary>
        public static string ComponentContainerClass
        {
            get
            {
                // Reads the registered string, whose default comes from the fifth constructor
                // argument of its PropDefinition.
                return Instance.GetPropertyValue<string>("ComponentContainerClass");
            }
            set
            {
                Instance.SetPropertyValue("ComponentContainerClass", value);
            }
        }

        /// <summary>
        /// Default "LanviRaImage_ComponentIcon" comes from the property definition.
        /// </summary>
        public static string ComponentIconClass
        {
            get
            {
                // Same string-by-name pattern as the two container class accessors above.
                return Instance.GetPropertyValue<string>("ComponentIconClass");
            }
            set
            {
                Instance.SetPropertyValue("ComponentIconClass", value);
            }
        }

        /// <summary>
        /// Like CollapsibleOpenImage, but its default image comes from the
        /// "LanviRaComponentCollapse" resolver.
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            get
            {
                // Registered with the same image restriction as CollapsibleOpenImage and a null
                // stored default.
                return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
            }
            set
            {
                Instance.SetPropertyValue("CollapsibleCollapseImage", value);
            }
        }

        public static string CollapsibleCollapseImageName
        {
            get
            {
                // Resolves the image name the same way as CollapsibleOpenImageName and has the
                // same requirement that the reference resolve to an existing object.
                return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
            }
        }

        /// <summary>
        /// Adds this type's property definitions to those from the base class. The base call must
        /// come first: the last two statements fetch the Name and Description definitions from
        /// props, and GetPropDefinition can only find them once the base has added them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition props)
        {
            base.ExtendObjectPropertyDefinition(props);

            // Takes the definition from the GeneratePanelTitlesProperty helper and sets a
            // localized Description on it before adding it, so the helper-based accessor and this
            // registration use the same definition.
            PropDefinition definition = GeneratePanelTitlesProperty.PropertyDefinition;
            definition.Description = Messages.GeneratePanelTitlesPropertyDescription;
            props.Add(definition);

            // Constructor arguments here are name, type, category path, description and default. A
            // null category leaves the property without a group, and the default here is false.
            definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            definition.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            props.Add(definition);

            // Default null, so the value shown comes from GridActionsVisibilityResolver unless the
            // user sets one.
            definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridActionsVisibilityResolver());
            definition.Description = Messages.GridActionsVisibilityPropertyDescription;
            props.Add(definition);

            // Defaults to true under the Transaction category. No accessor exists here, so code
            // reads it by the name "GenerateGridRowSettingsSlot".
            definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            props.Add(definition);

            definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            definition.DisplayName = "Generate Autolinks In Transactions";
            props.Add(definition);

            // Has no default argument. The StandardValuesConverter with BasicValuesResolver limits
            // the choice to "Left" or "Top", and UXConfigurationDefaultResolver picks one of its
            // three defaults according to the UX configuration.
            definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            definition.DisplayName = "Descriptions Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(definition);

            // ImageRestriction must run before any other attribute is set, because it replaces the
            // whole Attributes array. The ImageResolver then supplies the default image for the
            // null stored value.
            definition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            definition.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentOpen"));
            props.Add(definition);

            definition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            definition.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentCollapse"));
            props.Add(definition);

            // The fifth argument sets the CSS class default that the summary on ComponentIconClass
            // repeats. Changing it here changes what the accessor returns for unset objects.
            definition = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            definition.DisplayName = "Component Icon Class";
            props.Add(definition);

            definition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            definition.DisplayName = "Component Container Class";
            props.Add(definition);

            definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            definition.DisplayName = "Component Container Collapsed Class";
            props.Add(definition);

            // Category paths are written both with and without a leading backslash; each string is
            // passed unchanged.
            definition = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            definition.DisplayName = "Generate Date Filters";
            props.Add(definition);

            definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            definition.DisplayName = "Generate DateTime Filters";
            props.Add(definition);

            // No default value: the label comes from LanguageStringResolver, which takes three
            // strings, one per supported language.
            definition = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Desde", "From", "Desde"));
            definition.DisplayName = "Label Date From";
            props.Add(definition);

            definition = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            definition.DisplayName = "Label Date To";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Hasta", "To", "Até"));
            props.Add(definition);

            // The default is stored as expression text, not as a date. "ServerDate() - 30" is
            // passed through as written, so the value is evaluated only where generated code uses
            // it.
            definition = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            definition.DisplayName = "Default Date From";
            props.Add(definition);

            definition = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            definition.DisplayName = "Default Date To";
            props.Add(definition);

            // Defaults to "Right". The converter and BasicValuesResolver offer only "Right" and
            // "Bottom".
            definition = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            definition.DisplayName = "Search Button Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            props.Add(definition);

            // The default template keeps its placeholders literally. With attribute name
            // CustomerName and variable name Search it would read "CustomerName like &Search" once
            // the placeholders are filled.
            definition = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            definition.DisplayName = "String Search";
            props.Add(definition);

            // Registered the same way as TransactionDescriptionsLayout, and read back by the
            // FilterDescriptionLayout accessor.
            definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            definition.DisplayName = "Descriptions Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(definition);

            // Restricted to Procedure objects with hard references. AllowNone true permits leaving
            // it empty, while AllowMissingObject false refuses a reference to an object that does
            // not exist.
            definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            definition.DisplayName = "Default Summary Generator";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSummaryGeneratorResolver());

            KBObjectReferenceSettingsAttribute procedure_settings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            procedure_settings.DeclareReferences = ReferenceType.Hard;
            procedure_settings.AllowNone = true;
            procedure_settings.AllowMissingObject = false;
            // Assigning a new one-element array replaces any attributes already on the definition.
            definition.Attributes = new System.Attribute[] { procedure_settings };
            props.Add(definition);

            // Enum-typed with Tags as the default. No DisplayName is set, so the name is shown as
            // registered.
            definition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            props.Add(definition);

            definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            definition.DisplayName = "Filter Summary Empty State Message";
            props.Add(definition);

            // This is the default that the static IncludeGenericFilter accessor reads. Its
            // description says Filter nodes take their initial value from it.
            definition = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            definition.DisplayName = "Include Generic Filter";
            props.Add(definition);

            definition = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            definition.DisplayName = "Generic Filter Invite Message";
            props.Add(definition);

            definition = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            definition.DisplayName = "Generic Filter Report Label";
            props.Add(definition);

            // The default is an empty KBObjectReference instance rather than null, paired with
            // DefaultThemeResolver. AllowNone false means an empty choice is not offered for this
            // property.
            KBObjectReference new_theme = new KBObjectReference();
            definition = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new_theme);
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultThemeResolver());
            definition.DisplayName = "WebTheme";

            // StyleObject.Types limits the selectable objects to the style object types it lists.
            KBObjectReferenceSettingsAttribute new_theme_settings = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
            new_theme_settings.DeclareReferences = ReferenceType.Hard;
            new_theme_settings.AllowNone = false;
            new_theme_settings.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { new_theme_settings };
            props.Add(definition);

            // Added from its helper, like DefaultUXConfiguration below, instead of being built
            // inline.
            props.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            definition = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            definition.DisplayName = "Set Object Theme";
            props.Add(definition);

            props.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // No default argument: the value comes from DefaultWebUserExperienceResolver.
            // GetSmoothUXValue reads this property back by the same name.
            definition = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            definition.DisplayName = "Web User Experience";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultWebUserExperienceResolver());
            props.Add(definition);

            // Gets InvisibleResolver, the same resolver later attached to Name and Description,
            // while keeping a true default.
            definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            definition.Resolvers.Add(new InvisibleResolver());
            definition.DisplayName = "Use contextual title for descriptions";
            props.Add(definition);

            definition = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            definition.DisplayName = "OrderedBy";
            props.Add(definition);

            definition = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            definition.DisplayName = "GridLevelHeaderTitle";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(definition);

            definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            definition.DisplayName = "FreeStyleLevelHeaderTitle";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(definition);

            // Uses the same four reference settings that ImageRestriction applies, written inline,
            // plus DefaultSelectActionInComboImageResolver for its default.
            definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            definition.DisplayName = "SelectActionInComboImage";

            KBObjectReferenceSettingsAttribute Image_settings_no_none = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            Image_settings_no_none.DeclareReferences = ReferenceType.WeakExternal;
            Image_settings_no_none.SelfExclude = true;
            Image_settings_no_none.AllowNone = false;
            Image_settings_no_none.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { Image_settings_no_none };
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSelectActionInComboImageResolver());
            props.Add(definition);

            definition = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            definition.DisplayName = "SelectActionInComboTooltip";
            props.Add(definition);

            definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            definition.DisplayName = "Add Start/End Captions In Combo Actions";
            // The (object) casts pass the three booleans as objects to
            // UXConfigurationDefaultResolver's three per-configuration defaults, alongside the
            // false constructor default.
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver((object)false, (object)false, (object)true));
            props.Add(definition);

            // Defaults to "AllSelectedRows", one of the two values BasicValuesResolver allows.
            definition = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            definition.DisplayName = "RowSelectionScope";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            props.Add(definition);

            definition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            definition.DisplayName = "ErrorMoreThanOneRowSelected";
            props.Add(definition);

            definition = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            definition.DisplayName = "ErrorNoneRowsSelected";
            props.Add(definition);

            definition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            definition.DisplayName = "Default Action Refresh Grid Value";
            props.Add(definition);

            // Unlike the neighbouring defaults, this one includes literal double quotes around its
            // text, so the stored string begins and ends with a quote character.
            definition = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            definition.DisplayName = "ConfirmMessage";
            props.Add(definition);

            definition = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            definition.DisplayName = "ConfirmOK";
            props.Add(definition);

            // The null default leaves the class to UXConfigurationDefaultResolver, as for
            // ConfirmCancelClass below.
            definition = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            definition.DisplayName = "ConfirmOKClass";
            props.Add(definition);

            definition = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            definition.DisplayName = "ConfirmCancel";
            props.Add(definition);

            definition = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            definition.DisplayName = "ConfirmCancelClass";
            props.Add(definition);

            definition = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            props.Add(definition);

            // Integer defaults: 430 for height here and 650 for width below. No range is enforced
            // by these definitions.
            definition = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            definition.DisplayName = "PopUpHeight";
            props.Add(definition);

            definition = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            definition.DisplayName = "PopUpWidth";
            props.Add(definition);

            definition = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            definition.DisplayName = "Hide Search Button";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
            props.Add(definition);

            definition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            definition.DisplayName = "Execute Combo Action On Click";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
            props.Add(definition);

            definition = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            definition.DisplayName = "ImageActionColumnWidth";
            props.Add(definition);

            // Each report font builds a new System.Drawing.Font at registration, from the generic
            // monospace family with the given size and style. The last two arguments give the
            // editor and converter types for the property grid.
            definition = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font",
                    new System.Drawing.Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Title Font";
            props.Add(definition);

            definition = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font",
                    new System.Drawing.Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "NotAuthorized Font";
            props.Add(definition);

            definition = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font",
                    new System.Drawing.Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Filter Desc Font";
            props.Add(definition);

            // Size 8 without a style argument gives the regular style, in contrast to the bold
            // filter description font above.
            definition = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font",
                    new System.Drawing.Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Filter Field Font";
            props.Add(definition);

            definition = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font",
                    new System.Drawing.Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Columns Font";
            props.Add(definition);

            definition = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font",
                    new System.Drawing.Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Row Field Font";
            props.Add(definition);

            definition = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            definition.DisplayName = "NotAuthorizedToViewReport";
            props.Add(definition);

            // Integer default of 8 for the spacing between report columns.
            definition = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            definition.DisplayName = "SpaceBetweenColumns";
            props.Add(definition);

            definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            definition.DisplayName = "SetPermissionPrefixInAllObjects";
            props.Add(definition);

            definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            props.Add(definition);

            // Taken from the AllowRuntimeColumnReorderSettingsProperty helper's shared definition
            // instance.
            props.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

            definition = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            definition.DisplayName = "UseBaseTrn";
            props.Add(definition);

            definition = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            definition.DisplayName = "NoResultsLabel";
            props.Add(definition);

            definition = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            definition.DisplayName = "RecordCountCaption";
            props.Add(definition);

            // A single comma-separated string holding ten class names. Any split into separate
            // classes happens wherever the value is read.
            definition = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            definition.DisplayName = "AvailableConditionalClasses";
            props.Add(definition);

            definition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            definition.DisplayName = "ShowActionsOnlyIfAvailable";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
            props.Add(definition);

            definition = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            definition.DisplayName = "UseGenexusPaging";
            props.Add(definition);

            // Restricted to DataSelector objects and has neither a default nor a resolver, so it
            // stays unset until chosen.
            definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            definition.DisplayName = "UniversalDefaultDataSelector";

            KBObjectReferenceSettingsAttribute dataSelector_settings_no_none = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            dataSelector_settings_no_none.DeclareReferences = ReferenceType.WeakExternal;
            dataSelector_settings_no_none.SelfExclude = true;
            dataSelector_settings_no_none.AllowNone = false;
            dataSelector_settings_no_none.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { dataSelector_settings_no_none };
            props.Add(definition);

            definition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            definition.DisplayName = "CleanFiltersActionBehavior";
            props.Add(definition);

            definition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            definition.DisplayName = "IncludeCleanFiltersAction";
            props.Add(definition);

            definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            definition.DisplayName = "GenerateMessageQueueDisplayCode";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
            props.Add(definition);

            definition = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            definition.DisplayName = "UsePaginationBar";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
            props.Add(definition);

            // The visibility of this caption depends on PaginationBarVisibleResolver. The default
            // is the HTML entity "&laquo;".
            definition = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
            definition.DisplayName = "Page Previous Caption";
            props.Add(definition);

            // Its visibility follows the same resolver as PageLastCaption. The default is the HTML
            // entity "&raquo;".
            definition = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            definition.DisplayName = "Page Next Caption";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
            props.Add(definition);

            definition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            props.Add(definition);

            definition = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            definition.DisplayName = "RowsPerPage";
            props.Add(definition);

            // Defaults to Runtime. The description states the fallback to Never when grid settings
            // are not generated.
            definition = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            definition.DisplayName = "Freeze Column Titles";
            props.Add(definition);

            definition = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            definition.DisplayName = "Horizontal Scroll";
            props.Add(definition);

            // Uses a six-argument constructor overload, with two text arguments before the true
            // default.
            definition = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            definition.DisplayName = "PersistSelectedRows";
            props.Add(definition);

            definition = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            definition.DisplayName = "CheckBox Column Class";
            props.Add(definition);

            definition = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            definition.DisplayName = "Check All Class";
            props.Add(definition);

            definition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            definition.DisplayName = "Check All And Grid Container Class";
            props.Add(definition);

            // Defaults to true, with UXConfigurationDefaultResolver supplying per-configuration
            // values as for other grid flags.
            definition = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            definition.DisplayName = "GenerateGridSettings";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
            props.Add(definition);

            definition = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            definition.DisplayName = "GridSettingsLabel";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridSettingsLabelresolver());
            props.Add(definition);

            definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            definition.DisplayName = "GridSettingsExpandSymbol";
            // Depending on the UX configuration, the default is an empty string or the "&#x25BC;"
            // entity.
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            props.Add(definition);

            // The default is assigned through DefaultValue after construction, not passed to the
            // constructor.
            definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            definition.DisplayName = "No Skip Responsive Sizes Default";
            definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            props.Add(definition);

            definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            definition.DisplayName = "Generate Collapsible Advanced Filters";
            props.Add(definition);

            // OpenIfInUse is the default. CollapsibleAdvancedFiltersStartStateVisibleResolver is
            // attached so the property's visibility can be tied to other settings.
            definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            definition.DisplayName = "Collapsible Advanced Filters Start State";
            definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            props.Add(definition);

            definition = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            definition.DisplayName = "Advanced Filters Title";
            props.Add(definition);

            definition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            definition.DisplayName = "Advanced Filters Empty State Text";
            props.Add(definition);

            definition = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            definition.DefaultValue = "Group_AdvancedFilters";
            props.Add(definition);

            definition = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            definition.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            props.Add(definition);

            definition = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            definition.DefaultValue = "LanviRa_AdvancedFilterRow";
            props.Add(definition);

            definition = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            definition.DefaultValue = "LanviRa_FilterOptionCombo";
            props.Add(definition);

            definition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            props.Add(definition);

            definition = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(definition);

            definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            // A new attribute object is created for this definition rather than reusing the
            // earlier instance, so each image property gets its own settings object.
            Image_settings_no_none = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            Image_settings_no_none.DeclareReferences = ReferenceType.WeakExternal;
            Image_settings_no_none.SelfExclude = true;
            Image_settings_no_none.AllowNone = false;
            Image_settings_no_none.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { Image_settings_no_none };
            props.Add(definition);

            definition = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            definition.DefaultValue = "LanviRaButton_FlatAction";
            props.Add(definition);

            definition = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(definition);

            definition = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            props.Add(definition);

            definition = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(definition);

            // Same fresh attribute and image settings as AddFilterActionImage, plus
            // RemoveFilterActionImageDefaultResolver for the default image.
            definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            Image_settings_no_none = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            Image_settings_no_none.DeclareReferences = ReferenceType.WeakExternal;
            Image_settings_no_none.SelfExclude = true;
            Image_settings_no_none.AllowNone = false;
            Image_settings_no_none.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { Image_settings_no_none };
            definition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            props.Add(definition);

            definition = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            definition.DefaultValue = "Image_Action";
            props.Add(definition);

            definition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(definition);

            definition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            definition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            props.Add(definition);

            // Shared category path for the multiple-combo properties. It is reassigned below for
            // the tags-collection group, so definitions after that point use the new path.
            string multipleFiltersPath = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // Integer default of 3 for how many selected items the summary shows.
            definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersPath, "", 3);
            definition.DisplayName = "Summary Max Visible Items";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersPath, "", true);
            definition.DisplayName = "Allow Search In List";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersPath, "");
            definition.DisplayName = "Search In List Invite Message";
            // LanguageStringResolver receives three empty strings, so every language resolves to
            // an empty invite message.
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("", "", ""));
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersPath, "", true);
            definition.DisplayName = "Generate Clear Selection Action";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersPath, null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Caption";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersPath, "", null);
            definition.DisplayName = "Clear Selection Action Image";
            ImageRestriction(definition);
            props.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersPath, "", "LanviRaButton_FlatAction");
            definition.DisplayName = "Clear Selection Action Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersPath, null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Tooltip";
            props.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersPath, null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Alternate Text";
            // ObjectReferenceNotNullVisibleResolver names
            // MultipleFiltersGenerateClearSelectionActionImage by string. It must match the name
            // registered above exactly, or the resolver looks at a property that does not exist.
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            props.Add(definition);

            // This default has no trailing semicolon, unlike the "&#x25BC;" used for
            // GridSettingsExpandSymbol.
            definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersPath, "", "&#x25BC");
            definition.DisplayName = "Expand Label Caption";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_MultipleComboMainTable");
            definition.DisplayName = "Main Table Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_MultipleComboContainer");
            definition.DisplayName = "Table Container Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersPath, "", "K2BT_MultipleComboFilterContainer");
            definition.DisplayName = "Table Filter Title Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersPath, "", "LanviRaTextBlock_MultipleComboTitle");
            definition.DisplayName = "Combo Title Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaMultipleFilterListContainer");
            definition.DisplayName = "List Container Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersPath, "", "LanviRa_FilterAttributeInCombo");
            definition.DisplayName = "List Filter Variable Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersPath, "", "FreeStyleGrid_WPB");
            definition.DisplayName = "Grid Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersPath, "", null);
            definition.DisplayName = "Table Items To Select Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersPath, "", "AttributeInMultipleCombo_Filter");
            definition.DisplayName = "Label Item To Select Class";
            props.Add(definition);

            // Reassigning the path moves every following definition into the TagsCollection
            // category.
            multipleFiltersPath = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterSelect");
            definition.DisplayName = "Filter Invite Message";
            props.Add(definition);

            // Integer default of 2 for the number of tag columns.
            definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersPath, "", 2);
            definition.DisplayName = "Tags Columns";
            props.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterAdd");
            definition.DisplayName = "Add Tag Action Caption";
            props.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersPath, "", null);
            definition.DisplayName = "Add Tag Action Image";
            ImageRestriction(definition);
            props.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersPath, "", "LanviRaButton_FlatAction");
            definition.DisplayName = "Add Tag Action Class";
            props.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterAdd");
            definition.DisplayName = "Add Tag Action Tooltip";
            props.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersPath, "");
            definition.DisplayName = "Add Tag Action AlternateText";
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            props.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersPath, "", "");
            definition.DisplayName = "Remove Tag Action Caption";
            props.Add(definition);

            // Registered with an empty-string default although typed as KBObjectReference.
            // DefaultImageResolver supplies the image, and ImageRestriction applies the image-only
            // settings.
            definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersPath, "", "");
            definition.DisplayName = "Remove Tag Action Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultImageResolver("K2BActionTagRemove"));
            props.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersPath, "", "LanviRaTagAction_Remove");
            definition.DisplayName = "Remove Tag Action Class";
            props.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterRemove");
            definition.DisplayName = "Remove Tag Action Tooltip";
            props.Add(definition);

            // Its visibility resolver keys on RemoveMultipleFilterTagsActionImage, registered just
            // above.
            definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterRemove");
            definition.DisplayName = "Remove Tag Action AlternateText";
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            props.Add(definition);

            // The default holds two space-separated class names in one string.
            definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            definition.DisplayName = "Table Container Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersPath, "", null);
            definition.DisplayName = "Table Grid Container Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersPath, "", "FreeStyleGrid");
            definition.DisplayName = "Grid Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersPath, "", "LanviRaTagsCollectionContainer");
            definition.DisplayName = "Responsive Table Inside Grid Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersPath, "", null);
            definition.DisplayName = "Table All Items Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_FilterTag");
            definition.DisplayName = "Table Selected Items Container Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersPath, "", "LanviRaAttribute_TagDescription");
            definition.DisplayName = "Selected Description Variable Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersPath, "", "LanviRaAttribute_Invisible");
            definition.DisplayName = "Invisible Selected Value Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersPath, "", "K2BT_TagsCollectionFilter_SelectContainer");
            definition.DisplayName = "Items To Select Class";
            props.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersPath, "", "LanviRaAttribute_BorderlessFilter");
            definition.DisplayName = "Tags Variable Class";
            props.Add(definition);

            definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            definition.DisplayName = "Use Date Range Filters In Grid Generation";
            props.Add(definition);

            // Typed as DefaultSemanticDateRangeSetCollection and edited through the editor named
            // by a type-name string. Its per-language defaults come from three resource strings
            // through LanguageStringResolver.
            definition = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            definition.DisplayName = "Default Semantic Date Ranges";
            definition.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            definition.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            props.Add(definition);

            definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            definition.DisplayName = "Main Table Class";
            props.Add(definition);

            definition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            definition.DisplayName = "Manual Definition Table Class";
            props.Add(definition);

            definition = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            definition.DisplayName = "Separator Class";
            props.Add(definition);

            definition = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            definition.DisplayName = "Separator Text";
            props.Add(definition);

            definition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            definition.DisplayName = "Manual Definition Option Text";
            props.Add(definition);

            // Date expressions are stored as text, here in lowercase function names, and are not
            // evaluated by this definition.
            definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            definition.DisplayName = "Manual Definition Default Date From";
            props.Add(definition);

            definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            definition.DisplayName = "Manual Definition Default Date To";
            props.Add(definition);

            // OneField is the default. The description lists cases where this default is ignored.
            definition = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            definition.DisplayName = "Manual Input Type";
            definition.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            props.Add(definition);

            definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            definition.DisplayName = "GenerateColumnHeaderSortingInServer";
            props.Add(definition);

            definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            props.Add(definition);

            // The name is spelled "ActivateSortablePropery" and any reader must use that exact
            // spelling. ActivateSortablePropertyVisibleResolver is attached to it.
            definition = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
            definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            props.Add(definition);

            // Defaults are text keys for the yes and no descriptions. The unchecked property's
            // name is spelled "CheckBoxUnchedkedDescription".
            definition = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            props.Add(definition);

            definition = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            props.Add(definition);

            definition = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
                "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.",
                "K2BT_NumericOrderAsc");
            props.Add(definition);

            definition = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
                "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.",
                "K2BT_NumericOrderDesc");
            props.Add(definition);

            definition = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
                "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.",
                "K2BT_CharacterOrderAsc");
            props.Add(definition);

            definition = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
                "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.",
                "K2BT_CharacterOrderDesc");
            props.Add(definition);

            definition = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
                "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.",
                "K2BT_DateOrderAsc");
            props.Add(definition);

            definition = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
                "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.",
                "K2BT_DateOrderDesc");
            props.Add(definition);

            // The other-type captions reuse existing keys: ascending takes the numeric ascending
            // key, and descending, set next, takes the character descending key.
            definition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
                "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.",
                "K2BT_NumericOrderAsc");
            props.Add(definition);

            definition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
                "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.",
                "K2BT_CharacterOrderDesc");
            props.Add(definition);

            // Empty category path and description and no default, so its value comes only from
            // GenerateListProgramsResolver.
            definition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            definition.Resolvers.Add(new GenerateListProgramsResolver());
            props.Add(definition);

            // With attribute name Title and variable name Text, filling the placeholders gives
            // Title like "%" + &Text + "%", a contains-style match, whereas StringSearch has no
            // wildcards.
            definition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters",
                "", "<attName> like \"%\" + &<varName> + \"%\"");
            props.Add(definition);

            // Registers the definition that the instance OverflowMenuPosition accessor reads and
            // writes.
            props.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.OverflowMenuPositionProperty.Instance.Definition);

            // Both definitions come from the base call at the top. GetPropDefinition must find
            // them before Resolvers can be reached.
            props.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            props.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        /// <summary>
        /// Reads WebUserExperience from this object, not from Instance. Smooth maps to "SMOOTH",
        /// and every other value, including one supplied only by the resolver, maps to
        /// "COMPATIBLE".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            if (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
            {
                return "SMOOTH";
            }
            else
            {
                return "COMPATIBLE";
            }
        }



        /// <summary>
        /// Compares the string from GetSmoothUXValue, so it returns true only when that method
        /// returns "SMOOTH".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImageRestriction(Jalnora.Common.Properties.PropDefinition definition)
        {
            //Restriction to type Image
            KBObjectReferenceSettingsAttribute attrImg = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });

            // These four settings match the inline image settings on SelectActionInComboImage,
            // AddFilterActionImage and RemoveFilterActionImage. Changing one set without the
            // others makes those image properties behave differently.
            attrImg.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.WeakExternal;

            attrImg.SelfExclude = true;

            // AllowNone false and AllowMissingObject false apply to every property routed through
            // here, including those with null or empty defaults.
            attrImg.AllowNone = false;

            attrImg.AllowMissingObject = false;

            //set the restriction as an Attribute of the property definition
            definition.Attributes = new System.Attribute[] { attrImg };
        }
    }
}

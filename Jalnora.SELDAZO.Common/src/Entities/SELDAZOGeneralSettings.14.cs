/*
 * Defines a KB object that holds pattern-wide general settings for a model and declares every
 * editable property it carries. The static accessors read and write those properties on the object
 * returned by Instance. GetSELDAZOGeneralSettings reaches the object of another model through the
 * nested settings class, which finds that object by a fixed GUID or builds a new one.
 * ExtendObjectPropertyDefinition, an override of the KBObject hook, first calls the base and then
 * adds each definition with its category, default, resolvers and reference restrictions, and
 * finally hides the inherited Name and Description. The property name strings that the accessors
 * use must match those definitions exactly.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Drawing;
using System.Drawing.Design;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.IO;
using Artech.Architecture.Common.Collections;

using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties.WBP;

using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.WorkWithDevices.Models;
using Artech.Packages.Patterns.WorkWithDevices.Artifacts;

using Artech.Common;
using Artech.Common.Properties;

using Artech.FrameworkDE.Attributes;
using Artech.FrameworkDE;

using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;


namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", (ObjectTypeFlags)31)]
    public partial class SELDAZOGeneralSettings : KBObject
    {
        /// <summary>
        /// Exposes the private nested settings helper, typed as its SingleInstanceObject base, so
        /// other code can call Get on it or read its Instance without seeing the private class.
        /// </summary>
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
        {
            get { return instance; }
        }

        /// <summary>
        /// Every static accessor below goes through this value. They all act on the object that the
        /// shared helper yields, not on one chosen per model, so code working with another model
        /// must call GetSELDAZOGeneralSettings and use the returned object instead.
        /// </summary>
        public static SELDAZOGeneralSettings Instance
        {
            get { return instance.Instance; }
        }

        /// <summary>
        /// Returns the settings object for a given model. When the model equals the one held by
        /// LanviRa.Utils.Context, it reuses Instance. For any other model it calls settings.Get,
        /// which repeats the key lookup on each call and may create a new object or save a loaded
        /// one.
        /// </summary>
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
        {
            if (model == LanviRa.Utils.Context.Model)
            {
                return SELDAZOGeneralSettings.Instance;
            }
            return instance.Get(model);
        }

        /// <summary>
        /// Private class that handles only one SELDAZOGeneralSettings instance in the IDE
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
        {
            /// <summary>
            /// Finds a model's settings object by the fixed GUID or builds a new one. If GetKey
            /// yields a key, the object is loaded and cast with as. A missing key and an object of
            /// another type both leave _instance null. In that case a new
            /// SELDAZOGeneralSettings(model) is returned at once, which skips the Guid check and
            /// the save below.
            /// </summary>
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                SELDAZOGeneralSettings _instance = null;

                // The key is looked up a second time inside the branch in order to load the
                // object, so the lookup runs twice when the object exists.
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                {
                    _instance = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
                }

                // A model without a KBVersion is treated as not frozen, so the forced save further
                // down can still happen for it.
                bool isFrozen = false;
                if (model.KBVersion != null)
                {
                    isFrozen = model.KBVersion.IsFrozen;
                }

                if (_instance == null)
                {
                    _instance = new SELDAZOGeneralSettings(model);
                    return _instance;
                }

                // A loaded object whose Guid differs from the fixed one gets the fixed Guid
                // assigned on the returned instance. The save preferences are built in both cases,
                // but Save is only called when the version is not frozen. In a frozen version the
                // new Guid is assigned but not saved here.
                if (!_instance.Guid.Equals(SELDAZOGeneralSettings._GeneralSettingsObjectGUID))
                {
                    _instance.Guid = SELDAZOGeneralSettings._GeneralSettingsObjectGUID;
                    KBObjectSavePreferences preferences = new KBObjectSavePreferences();
                    // ForceSave is set to true before Save, and this is the only place in the
                    // method where the preferences object is used.
                    if (!isFrozen)
                    {
                        preferences.ForceSave = true;
                        _instance.Save(preferences);
                    }
                }

                return _instance;

            }
        }

        #region default UX properties

        /// <summary>
        /// Fixed GUID that settings.Get uses both to look up the object's key and to overwrite a
        /// loaded object's Guid. Changing it changes which stored object that lookup finds.
        /// </summary>
        static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        /// <summary>
        /// Single shared helper behind InstanceCache, Instance and GetSELDAZOGeneralSettings.
        /// settings.Get keeps no state of its own between calls.
        /// </summary>
        static settings instance = new settings();

        /// <summary>
        /// Gets the default UX configuration.
        /// </summary>
        /// <value>The default UX configuration.</value>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            // Reads and writes through the typed DefaultUxConfigurationProperty helper. Its
            // PropertyDefinition is the one registered in ExtendObjectPropertyDefinition, so the
            // helper and the definition share one name and value type.
            get { return DefaultUxConfigurationProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance); }
            set { DefaultUxConfigurationProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value); }
        }

        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            // The value is stored under the key TransactionDescriptionsLayout, spelled with an s,
            // as a string. The getter converts that string back to DescriptionLayoutValue, and the
            // setter writes value.ToString(). This matches the string type and the Left and Top
            // values listed for that key below.
            get { return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            // Same string round trip as TransactionDescriptionLayout, but under the
            // FiltersDescriptionsLayout key, which is defined in the Filters group with the same
            // Left and Top values.
            get { return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        public static bool IncludeGenericFilter
        {
            // The setter stores the bool itself, matching the bool definition whose constructor
            // default is true.
            get { return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        public static GridActionsVisibility GridActionsVisibility
        {
            // Unlike the layout properties, the setter stores the enum value itself rather than
            // its name, matching the GridActionsVisibility-typed definition. That definition has a
            // null constructor default and a GridActionsVisibilityResolver attached.
            get { return Property<GridActionsVisibility>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        public static bool GenerateRecordCountTextblock
        {
            // Bool round trip against a definition whose constructor default is false.
            get { return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }


        /// <summary>
        /// Gets the Generate Form Panel Titles flag (property).
        /// </summary>
        /// <value><c>true</c> if should generate Form Panel Titles; otherwise, <c>false</c>.</value>
        public static bool GeneratePanelTitles
        {
            // Like DefaultUXConfiguration, this goes through a typed property helper. Its
            // PropertyDefinition is the first one added in ExtendObjectPropertyDefinition, where
            // only its description is replaced from the message resources.
            get { return GeneratePanelTitlesProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance); }
            set { GeneratePanelTitlesProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value); }
        }

        public static KBObjectReference CollapsibleOpenImage
        {
            // Holds a reference to an object. The definition limits it to images through
            // ImageRestriction and attaches an ImageResolver that is given "LanviRaComponentOpen".
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
        }

        public static String CollapsibleOpenImageName
        {
            // Resolves the stored reference's EntityKey in the Instance's model and returns that
            // object's name. Precondition: CollapsibleOpenImage must be set and must point at an
            // object that exists in that model, because both the reference and the fetched object
            // are dereferenced directly.
            get { return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleOpenImage.EntityKey).Name; }
        }

        public static string ComponentContainerCollapsedClass
        {
            // This accessor and the next two handle class-name strings from the General\Appearance
            // group. Each setter writes the given string unchanged, and each getter reads it back
            // as a string.
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }

        public static string ComponentContainerClass
        {
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
        }

        public static string ComponentIconClass
        {
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
        }

        /// <summary>
        /// Counterpart of CollapsibleOpenImage. Its definition carries the same image restriction
        /// and an ImageResolver that is given "LanviRaComponentCollapse".
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
        }

        public static String CollapsibleCollapseImageName
        {
            // Same lookup and same precondition as CollapsibleOpenImageName, applied to
            // CollapsibleCollapseImage.
            get { return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleCollapseImage.EntityKey).Name; }
        }


        #endregion

        #region SELDAZO Tools Version
        private Version GetLanviRaVersion()
        {
            // Builds a Version from the InformationalVersion of the first
            // AssemblyInformationalVersionAttribute on this class's assembly. It throws if the
            // assembly has no such attribute, because index 0 is read from an empty array. It also
            // throws if the text is not in the numeric form that the Version constructor accepts:
            // "2.5.1" parses, but "2.5.1-beta" does not.
            return new Version((((System.Reflection.AssemblyInformationalVersionAttribute[])(typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute),false)))[0].InformationalVersion));
        }
        #endregion

        #region ExtendObjectPropertyDefinition
        /// <summary>
        /// Each block builds one PropDefinition and adds it. As used here, the constructor
        /// arguments are name, value type, category path, description and default. Some calls omit
        /// the default or pass null or an empty string for the category or description. Display
        /// names, converters, resolvers and attributes are then set on p before it is added, and p
        /// is then reassigned for the next property.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // The base call comes first so that its definitions, including Name and Description,
            // already exist when the last two statements fetch and hide them.
            base.ExtendObjectPropertyDefinition(propDefinition);

            PropDefinition p;
            string category;

            // Reuses the prebuilt definition of the typed GeneratePanelTitlesProperty, so the
            // static GeneratePanelTitles accessor works on exactly this definition. Only its
            // description is replaced, with text from the message resources.
            p = GeneratePanelTitlesProperty.PropertyDefinition;
            p.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(p);

            p = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            p.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(p);

            // No constructor default is given. GridActionsVisibilityResolver is attached, and the
            // description comes from the message resources.
            p = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            p.Resolvers.Add(new Resolvers.GridActionsVisibilityResolver());
            p.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(p);

            // Backslashes in the category string nest the groups, here Transaction inside General.
            // The verbatim @ strings keep a single backslash, and the plain strings used further
            // on write the same separator as a double backslash.
            p = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(p);

            p = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
            p.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(p);

            // The value type is string, not an enum. StandardValuesConverter is paired with a
            // BasicValuesResolver that lists Left and Top, and the static
            // TransactionDescriptionLayout accessor converts these strings to
            // DescriptionLayoutValue.
            p = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
            p.DisplayName = "Descriptions Layout";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            // No constructor default is passed. A UXConfigurationDefaultResolver is attached with
            // the three candidate values Top, Left and Left, the same triple that
            // FiltersDescriptionsLayout receives.
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(p);

            p = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            p.DisplayName = "Collapsible Component Open Image";
            // ImageRestriction overwrites p.Attributes with a single image-only restriction, so
            // any attribute set on p before this call would be lost.
            ImageRestriction(p);
            p.Resolvers.Add(new Resolvers.ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(p);

            p = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            p.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(p);
            p.Resolvers.Add(new Resolvers.ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(p);

            // These three class-name defaults are plain text. The static ComponentIconClass,
            // ComponentContainerClass and ComponentContainerCollapsedClass accessors read them
            // back unchanged.
            p = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            p.DisplayName = "Component Icon Class";
            propDefinition.Add(p);

            p = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            p.DisplayName = "Component Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            p.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(p);

            // Both Generate flags for date and DateTime filters default to true. The two labels
            // that follow have no usable constructor default and take their text from language
            // resolvers instead.
            p = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
            p.DisplayName = "Generate Date Filters";
            propDefinition.Add(p);

            p = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            p.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(p);

            p = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
            // LanguageStringResolver takes one string per language, in the order of the Spanish,
            // English and Portuguese resources passed for DefaultSemanticDateRanges. Here the
            // three strings are "Desde", "From" and "Desde".
            p.Resolvers.Add(new Resolvers.LanguageStringResolver("Desde", "From", "Desde"));
            p.DisplayName = "Label Date From";
            propDefinition.Add(p);

            p = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
            p.DisplayName = "Label Date To";
            p.Resolvers.Add(new Resolvers.LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(p);

            // The date defaults are expression text, not dates. "ServerDate() - 30" and
            // "ServerDate()" are stored as strings.
            p = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            p.DisplayName = "Default Date From";
            propDefinition.Add(p);

            p = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            p.DisplayName = "Default Date To";
            propDefinition.Add(p);

            // Same standard-values pattern as the layout properties, limited to Right and Bottom,
            // with Right as the constructor default.
            p = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            p.DisplayName = "Search Button Layout";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(p);

            // The default keeps the <attName> and &<varName> placeholders literally.
            // GenericFilterStringSearchTemplate at the end of the method uses the same two
            // placeholders with "%" concatenated on both sides of the variable.
            p = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            p.DisplayName = "String Search";
            propDefinition.Add(p);

            p = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
            p.DisplayName = "Descriptions Layout";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(p);

            // A procedure reference with a null default. DefaultSummaryGeneratorResolver is
            // attached.
            p = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator",null);
            p.DisplayName = "Default Summary Generator";
            p.Resolvers.Add(new Resolvers.DefaultSummaryGeneratorResolver());
            // The restriction accepts only objects of the Procedure class. AllowNone is true, so
            // an empty value is allowed, unlike the Theme, image and data selector references that
            // set AllowNone to false.
            KBObjectReferenceSettingsAttribute procReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
            // DeclareReferences is left at the enum's default value, while the image and data
            // selector restrictions set ReferenceType.Dependency explicitly.
            procReferenceSettings.DeclareReferences = default(ReferenceType);
            procReferenceSettings.AllowNone = true;
            procReferenceSettings.AllowMissingObject = false;
            // Assigning p.Attributes replaces the whole array, so this restriction is the only
            // attribute on the definition.
            p.Attributes = new Attribute[] { procReferenceSettings };
            propDefinition.Add(p);

            // Enum-typed value with FilterSummaryRender_Enum.Tags as its constructor default. The
            // next property's default is a single identifier string.
            p = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render",FilterSummaryRender_Enum.Tags);
            propDefinition.Add(p);

            p = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty","K2BT_FilterSummaryEmptyState");
            p.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(p);

            p = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            p.DisplayName = "Include Generic Filter";
            propDefinition.Add(p);

            p = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            p.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(p);

            p = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            p.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(p);

            // The default is a newly constructed KBObjectReference, and DefaultThemeResolver is
            // attached. The restriction below admits only Theme objects, with AllowNone and
            // AllowMissingObject both false.
            KBObjectReference defaultTheme = new KBObjectReference();
            p = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", defaultTheme);
            p.Resolvers.Add(new Resolvers.DefaultThemeResolver());
            p.DisplayName = "WebTheme";
            KBObjectReferenceSettingsAttribute themeRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Theme });
            themeRestriction.DeclareReferences = default(ReferenceType);
            themeRestriction.AllowNone = false;
            themeRestriction.AllowMissingObject = false;
            p.Attributes = new Attribute[] { themeRestriction };
            propDefinition.Add(p);

            // Adds the typed ResponsiveWebThemeProperty definition unchanged, with no display name
            // or resolver set here.
            p = ResponsiveWebThemeProperty.PropertyDefinition;
            propDefinition.Add(p);

            p = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
            p.DisplayName = "Set Object Theme";
            propDefinition.Add(p);

            // Registers the definition that the static DefaultUXConfiguration accessor reads and
            // writes through DefaultUxConfigurationProperty.
            p = DefaultUxConfigurationProperty.PropertyDefinition;
            propDefinition.Add(p);

            // No constructor default is given, and DefaultWebUserExperienceResolver is attached.
            // GetSmoothUXValue reads this property and turns only SmoothUX into "SMOOTH".
            p = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            p.DisplayName = "Web User Experience";
            p.Resolvers.Add(new Resolvers.DefaultWebUserExperienceResolver());
            propDefinition.Add(p);

            // Defaults to true and carries an InvisibleResolver, the same resolver used at the end
            // of the method to hide Name and Description.
            p = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            p.Resolvers.Add(new InvisibleResolver());
            p.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(p);

            p = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            p.DisplayName = "OrderedBy";
            propDefinition.Add(p);

            // Both tooltip labels have null defaults and take their text from
            // LanguageStringResolver triples; here the English entry is "Maximize/Minimize".
            p = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            p.DisplayName = "GridLevelHeaderTitle";
            p.Resolvers.Add(new Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(p);

            p = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            p.DisplayName = "FreeStyleLevelHeaderTitle";
            p.Resolvers.Add(new Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(p);

            // The image restriction here is built inline with the same five settings that
            // ImageRestriction applies. DefaultSelectActionInComboImageResolver is attached after
            // the attributes are set.
            p = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
            p.DisplayName = "SelectActionInComboImage";
            // The imageRestriction variable is later reassigned to new instances for
            // AddFilterActionImage and RemoveFilterActionImage. Each definition therefore keeps
            // its own attribute object, and the later reassignments leave this one untouched.
            KBObjectReferenceSettingsAttribute imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageRestriction.DeclareReferences = ReferenceType.Dependency;
            imageRestriction.SelfExclude = true;
            imageRestriction.AllowNone = false;
            imageRestriction.AllowMissingObject = false;
            p.Attributes = new Attribute[] { imageRestriction };
            p.Resolvers.Add(new Resolvers.DefaultSelectActionInComboImageResolver());
            propDefinition.Add(p);

            p = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            p.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(p);

            // The constructor default is false, and a UXConfigurationDefaultResolver is given
            // false, false and true.
            p = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            p.DisplayName = "Add Start/End Captions In Combo Actions";
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(p);

            // Only OnlyVisibleRows and AllSelectedRows are listed as values, and AllSelectedRows
            // is the constructor default.
            p = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            p.DisplayName = "RowSelectionScope";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(p);

            p = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            p.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(p);

            p = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
            p.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(p);

            p = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
            p.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(p);

            // The ConfirmMessage default includes literal double quotes, so the stored text is the
            // identifier wrapped in quotes, unlike the ConfirmOK and ConfirmCancel defaults.
            p = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
            p.DisplayName = "ConfirmMessage";
            propDefinition.Add(p);

            p = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
            p.DisplayName = "ConfirmOK";
            propDefinition.Add(p);

            // ConfirmOKClass and ConfirmCancelClass both have null constructor defaults and take
            // their class names from UXConfigurationDefaultResolver triples.
            p = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            p.DisplayName = "ConfirmOKClass";
            propDefinition.Add(p);

            p = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
            p.DisplayName = "ConfirmCancel";
            propDefinition.Add(p);

            p = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            p.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(p);

            p = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            propDefinition.Add(p);

            // Pop-up size defaults are plain ints, 430 for height and 650 for width, next to
            // PopUpAutoresize, which defaults to true.
            p = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
            p.DisplayName = "PopUpHeight";
            propDefinition.Add(p);

            p = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
            p.DisplayName = "PopUpWidth";
            propDefinition.Add(p);

            // The constructor default is false, while the resolver is given true, true and false.
            // ExecuteComboActionOnClick below has the same triple but a constructor default of
            // true.
            p = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
            p.DisplayName = "Hide Search Button";
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            p = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            p.DisplayName = "Execute Combo Action On Click";
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            p = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
            p.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(p);

            // Report fonts are Font instances built from the generic monospace family. The sizes
            // are title 26 bold, not-authorized 20 bold, filter description 8 bold, filter field 8
            // regular, columns 8 bold and row field 8 regular. FontEditor and FontConverter are
            // passed as the editor and converter types.
            p = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Title Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "NotAuthorized Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Filter Desc Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Filter Field Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Columns Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Row Field Font";
            propDefinition.Add(p);

            p = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            p.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(p);

            // Integer spacing with a default of 8, placed in the General\Report group next to the
            // fonts.
            p = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
            p.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(p);

            // Both security flags default to true.
            p = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            p.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(p);

            p = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            p.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(p);

            p = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
            p.DisplayName = "UseBaseTrn";
            propDefinition.Add(p);

            p = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            p.DisplayName = "NoResultsLabel";
            propDefinition.Add(p);

            // The description is taken from the message resources rather than from a literal
            // string.
            p = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            p.DisplayName = "RecordCountCaption";
            propDefinition.Add(p);

            // The default is a single comma-separated string holding ten class names, from
            // Column_OK to Column_Yellow. It is stored as one string, not as a collection.
            p = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            p.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(p);

            p = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            p.DisplayName = "ShowActionsOnlyIfAvailable";
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            p = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            p.DisplayName = "UseGenexusPaging";
            propDefinition.Add(p);

            // Data selector reference with no constructor default. Its restriction admits only the
            // DataSelector class, declares Dependency references, sets SelfExclude and sets
            // AllowNone false.
            p = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
            p.DisplayName = "UniversalDefaultDataSelector";
            KBObjectReferenceSettingsAttribute queryRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
            queryRestriction.DeclareReferences = ReferenceType.Dependency;
            queryRestriction.SelfExclude = true;
            queryRestriction.AllowNone = false;
            queryRestriction.AllowMissingObject = false;
            p.Attributes = new Attribute[] { queryRestriction };
            propDefinition.Add(p);

            // Enum default ResetFilters. The related IncludeCleanFiltersAction flag below defaults
            // to false.
            p = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            p.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(p);

            p = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            p.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(p);

            // Defaults to true, with the true, true, false resolver triple used by several flags
            // in this method.
            p = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
            p.DisplayName = "GenerateMessageQueueDisplayCode";
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            // The property named UseNewPagination is displayed as UsePaginationBar.
            // PaginationBarVisibleResolver is attached to the two caption properties that follow.
            p = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            p.DisplayName = "UsePaginationBar";
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            // The caption defaults are HTML entity text, &laquo; and &raquo;, stored as plain
            // strings.
            p = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            p.Resolvers.Add(new Resolvers.PaginationBarVisibleResolver());
            p.DisplayName = "Page Previous Caption";
            propDefinition.Add(p);

            p = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            p.DisplayName = "Page Next Caption";
            p.Resolvers.Add(new Resolvers.PaginationBarVisibleResolver());
            propDefinition.Add(p);

            p = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            propDefinition.Add(p);

            p = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            p.DisplayName = "RowsPerPage";
            propDefinition.Add(p);

            p = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            p.DisplayName = "PersistSelectedRows";
            propDefinition.Add(p);

            p = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            p.DisplayName = "CheckBox Column Class";
            propDefinition.Add(p);

            p = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            p.DisplayName = "Check All Class";
            propDefinition.Add(p);

            p = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            p.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(p);

            // The grid settings flag uses the true, true, false triple. GridSettingsLabel has no
            // default and a GridSettingsLabelresolver attached. The expand symbol takes its
            // candidates "", "&#x25BC;" and "" from a UXConfigurationDefaultResolver.
            p = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            p.DisplayName = "GenerateGridSettings";
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            p.DisplayName = "GridSettingsLabel";
            p.Resolvers.Add(new Resolvers.GridSettingsLabelresolver());
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            p.DisplayName = "GridSettingsExpandSymbol";
            p.Resolvers.Add(new Resolvers.UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(p);

            // The default is assigned through DefaultValue after construction instead of as a
            // constructor argument. Several advanced filter class properties below set their
            // defaults the same way.
            p = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
            p.DisplayName = "No Skip Responsive Sizes Default";
            p.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(p);

            // The collapsible advanced filters flag defaults to false. The start-state enum after
            // it defaults to OpenIfInUse and has
            // CollapsibleAdvancedFiltersStartStateVisibleResolver attached.
            p = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters",false);
            p.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(p);

            p = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            p.DisplayName = "Collapsible Advanced Filters Start State";
            p.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(p);

            // A null description is passed so that the fifth argument can still supply the default
            // text.
            p = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters",null,"K2BT_AdvancedFiltersTitle");
            p.DisplayName = "Advanced Filters Title";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            p.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(p);

            // A fresh restriction object is assigned to imageRestriction with the same settings as
            // before. The earlier definition keeps the object it already holds.
            p = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageRestriction.DeclareReferences = ReferenceType.Dependency;
            imageRestriction.SelfExclude = true;
            imageRestriction.AllowNone = false;
            imageRestriction.AllowMissingObject = false;
            p.Attributes = new Attribute[] { imageRestriction };
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(p);

            // Has no constructor default and gets its value through
            // AddFilterActionAlternateTextResolver. RemoveFilterActionAlternateText below follows
            // the same pattern with its own resolver.
            p = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters","");
            p.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(p);

            // Gets its own new restriction object and a RemoveFilterActionImageDefaultResolver,
            // unlike AddFilterActionImage, which has none.
            p = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageRestriction.DeclareReferences = ReferenceType.Dependency;
            imageRestriction.SelfExclude = true;
            imageRestriction.AllowNone = false;
            imageRestriction.AllowMissingObject = false;
            p.Attributes = new Attribute[] { imageRestriction };
            p.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "Image_Action";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            p.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(p);

            // Each following definition receives this string at construction. Reassigning category
            // later for TagsCollection therefore only affects the definitions created after that
            // point.
            category = @"Grid\Filters\MultipleFilters\MultipleCombo";

            // Integer default 3 for the number of items shown in the summary.
            p = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
            p.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
            p.DisplayName = "Allow Search In List";
            propDefinition.Add(p);

            // The invite message resolver is given three empty strings, one per language.
            p = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
            p.DisplayName = "Search In List Invite Message";
            p.Resolvers.Add(new Resolvers.LanguageStringResolver("", "", ""));
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
            p.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            p.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(p);

            // Null default, with the image-only restriction applied through ImageRestriction.
            p = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", null);
            p.DisplayName = "Clear Selection Action Image";
            ImageRestriction(p);
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            p.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            p.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            p.DisplayName = "Clear Selection Action Alternate Text";
            // The argument names MultipleFiltersGenerateClearSelectionActionImage exactly as
            // defined above, spelled with Filters rather than Filter. Renaming either property
            // means changing the other to match.
            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
            p.DisplayName = "Expand Label Caption";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
            p.DisplayName = "Main Table Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
            p.DisplayName = "Table Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer");
            p.DisplayName = "Table Filter Title Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
            p.DisplayName = "Combo Title Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
            p.DisplayName = "List Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
            p.DisplayName = "List Filter Variable Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
            p.DisplayName = "Grid Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null);
            p.DisplayName = "Table Items To Select Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
            p.DisplayName = "Label Item To Select Class";
            propDefinition.Add(p);

            category = @"Grid\Filters\MultipleFilters\TagsCollection";

            p = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
            p.DisplayName = "Filter Invite Message";
            propDefinition.Add(p);

            // Integer default of 2 columns for the tags layout.
            p = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
            p.DisplayName = "Tags Columns";
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
            p.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", null);
            p.DisplayName = "Add Tag Action Image";
            ImageRestriction(p);
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            p.DisplayName = "Add Tag Action Class";
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category,"K2BT_MultipleFilterAdd");
            p.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
            p.DisplayName = "Add Tag Action AlternateText";
            // Linked by name to AddMultipleFilterTagsActionImage, so both strings have to stay in
            // step.
            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
            p.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", "");
            p.DisplayName = "Remove Tag Action Image";
            ImageRestriction(p);
            // DefaultImageResolver is given "SELDAZOActionTagRemove". ImageRestriction was applied
            // just before, so the reference is limited to images.
            p.Resolvers.Add(new Resolvers.DefaultImageResolver("SELDAZOActionTagRemove"));
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
            p.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            p.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            p.DisplayName = "Remove Tag Action AlternateText";
            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(p);

            // The default holds two class names separated by a space within one string.
            p = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            p.DisplayName = "Table Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null);
            p.DisplayName = "Table Grid Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
            p.DisplayName = "Grid Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
            p.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null);
            p.DisplayName = "Table All Items Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
            p.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
            p.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
            p.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer");
            p.DisplayName = "Items To Select Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
            p.DisplayName = "Tags Variable Class";
            propDefinition.Add(p);

            p = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
            p.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(p);

            // The value type is DefaultSemanticDateRangeSetCollection. EditorTypeName names its
            // editor only as a string, so that type is not checked at compile time. The three
            // default sets come from language resources.
            p = new PropDefinition("DefaultSemanticDateRanges", typeof(Types.DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
            p.DisplayName = "Default Semantic Date Ranges";
            p.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            p.Resolvers.Add(new Resolvers.LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            p.DisplayName = "Main Table Class";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
            p.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
            p.DisplayName = "Separator Class";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
            p.DisplayName = "Separator Text";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
            p.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(p);

            // Manual range defaults are expression text, "serverdate() - 30" and "servernow()",
            // stored as strings like the earlier date defaults.
            p = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            p.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            p.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(p);

            // Enum default OneField. The description states that this value is ignored for
            // DateTime filters and list filters.
            p = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            p.DisplayName = "Manual Input Type";
            p.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            propDefinition.Add(p);

            // Server-side header sorting defaults to true, and ShowOrderByWhenOnlySimpleOrders
            // defaults to false.
            p = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            p.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(p);

            p = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            p.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(p);

            // The property name ActivateSortablePropery is kept as written.
            // ActivateSortablePropertyVisibleResolver is attached, and the default is false.
            p = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            p.DisplayName = "Activate Sortable Grids (Client Sorting)";
            p.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(p);

            // The checkbox descriptions default to GXM_Yes and GXM_No and are grouped under
            // Labels.
            p = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            propDefinition.Add(p);

            p = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            propDefinition.Add(p);

            // Each caption default is an identifier. The OtherType captions reuse the numeric
            // ascending and character descending identifiers.
            p = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(p);

            p = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(p);

            p = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(p);

            p = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(p);

            p = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(p);

            p = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(p);

            p = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(p);

            p = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(p);

            // Empty category and description with no default. The value comes from
            // GenerateListProgramsResolver.
            p = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            p.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(p);

            // The template concatenates "%" before and after the variable placeholder around the
            // like condition, unlike the plain StringSearch template.
            p = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), @"Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(p);

            // GetPropDefinition fetches the definitions added by the base call, so hiding them
            // with InvisibleResolver works only because the base ran first.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        #endregion


        #region SmoothUX

        /// <summary>
        /// Maps the WebUserExperience property to one of two strings. SmoothUX yields "SMOOTH", and
        /// every other enum value yields "COMPATIBLE".
        /// </summary>
        public string GetSmoothUXValue()
        {
            if (GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.SmoothUX)
            {
                return "SMOOTH";
            }
            else
            {
                return "COMPATIBLE";
            }
        }

        /// <summary>
        /// Compares strings, so the result is true exactly when WebUserExperience holds SmoothUX.
        /// </summary>
        public bool HasSmoothUX()
        {
            return (GetSmoothUXValue() == "SMOOTH");
        }

        /// <summary>
        /// Sets definition.Attributes to a new single-element array holding a fresh restriction.
        /// The restriction allows only the Image class, declares Dependency references, sets
        /// SelfExclude, and disallows both an empty value and a missing object. It replaces any
        /// attributes already on the definition, and each call builds a new attribute, so
        /// definitions never share one.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute imagesRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imagesRestriction.DeclareReferences = ReferenceType.Dependency;
            imagesRestriction.SelfExclude = true;
            imagesRestriction.AllowNone = false;
            imagesRestriction.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { imagesRestriction };
        }

        #endregion


    }

}

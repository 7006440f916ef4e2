/*
 * Defines a singleton, non-transactional KB object that holds one model's general settings and
 * declares the catalog of properties those settings expose. The nested settings class looks the
 * stored object up under a fixed key Guid. It repairs a mismatched Guid, saving only when the KB
 * version is not frozen, or it builds a fresh unsaved object when none is found. The static
 * accessors all go through Instance, so they read and write the settings of the current context
 * model, while GetSELDAZOGeneralSettings reaches other models. ExtendObjectPropertyDefinition
 * registers each property with its category path, default value and resolvers, and the string keys
 * used by the accessors must match those registrations exactly.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Drawing;
    using System.Drawing.Design;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Genexus.Common;
    using Artech.Architecture.Common;
    using Artech.Common.Properties;
    using System.Runtime.InteropServices;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.Common.Resolvers;
    using Artech.Common;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.Common.Properties;
    using LanviRa.Utils.PropertiesDefinition;
    using LanviRa.Utils;
    using UXConfigurationDefaultResolver = Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver;

    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.NonTransactional | ObjectTypeFlags.Singleton)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class SELDAZOGeneralSettings : KBObject
    {
        #region Static members

        /// <summary>
        /// Key Guid for the settings object. Get searches by this value only and stamps it onto any
        /// object it finds whose Guid differs, so every model's settings end up under this same
        /// Guid.
        /// </summary>
        private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        /// <summary>
        /// One shared lookup object for the whole process. InstanceCache exposes it directly and
        /// Instance reads through it, while the per-model lookup lives in the Get override of the
        /// nested class below.
        /// </summary>
        private static SingleInstanceObject<SELDAZOGeneralSettings> instance = new settings();

        /// <summary>
        /// Supplies the per-model lookup to SingleInstanceObject. Only Get is overridden here; the
        /// Instance property used by the static accessors comes from the base class.
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
        {
            /// <summary>
            /// Resolves the settings object for a model in three cases. If nothing is stored under
            /// the key, or the stored object is not this type, a new unsaved object is returned. If
            /// one is found with the expected Guid, it is returned as is. If one is found with a
            /// different Guid, the Guid is overwritten and, when the version is not frozen,
            /// force-saved before returning. Each call runs this lookup again; this method keeps no
            /// result between calls.
            /// </summary>
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                SELDAZOGeneralSettings output = null;
                // A null key means no object is registered under the fixed Guid, so output stays
                // null and the create branch below runs.
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                {
                    // The as cast yields null when the stored object is not a
                    // SELDAZOGeneralSettings, and that also sends control into the create branch
                    // instead of throwing.
                    output = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
                }
                // Computed before the null check but read only inside the Guid repair branch. A
                // null KBVersion counts as not frozen, so the save is then allowed.
                bool isFrozen = (model.KBVersion != null && model.KBVersion.IsFrozen);
                if (output == null)
                {
                    // The fresh object is handed back without being saved here, and the Guid
                    // repair below is skipped for it.
                    output = new SELDAZOGeneralSettings(model);
                    return output;
                }
                // Example: the stored object is found but carries some other Guid. Its Guid is set
                // to the key Guid in memory. When the version is not frozen it is saved with
                // ForceSave. When the version is frozen, nothing is written, so the stored copy
                // keeps its old Guid.
                if (!output.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    output.Guid = _GeneralSettingsObjectGUID;
                    // The preferences object is built in both cases but only used by the save call
                    // inside the not-frozen branch.
                    KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
                    if (!isFrozen)
                    {
                        savePreferences.ForceSave = true;
                        output.Save(savePreferences);
                    }
                }
                // Returns the found object, whose Guid now equals the key Guid whether or not it
                // was saved.
                return output;
            }

        }
        /// <summary>
        /// Gets the SingleInstance object for this object (see SingleInstanceObject)
        /// </summary>
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
        {
            // Gives callers the shared lookup object itself, for example to call Get with a model
            // other than the context one.
            get { return instance; }
        }

        /// <summary>
        /// Gets the SELDAZOGeneralSettings for the current open model
        /// Usage: SELDAZOGeneralSettings.Instance; 
        /// </summary>
        public static SELDAZOGeneralSettings Instance
        {
            // Reads through the base-class Instance of the shared lookup object. Every static
            // property in this class reads and writes this object, never another model's settings.
            get { return instance.Instance; }
        }

        /// <summary>
        /// Gets the SELDAZOGeneralSettings for the given model
        /// Usage: SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(myModel); 
        /// </summary>
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
        {
            // Callers passing the context model get the same object as Instance. Any other model
            // goes straight to the Get override, which repeats the key lookup, and possibly the
            // Guid repair and save, on every call.
            if (model == LanviRa.Utils.Context.Model)
                return SELDAZOGeneralSettings.Instance;
            return instance.Get(model);
        }
        #endregion

        #region Static properties


        /// <summary>
        /// Typed access through DefaultUxConfigurationProperty. The definition for this setting is
        /// the one added from DefaultUxConfigurationProperty.PropertyDefinition in
        /// ExtendObjectPropertyDefinition, so both sides share one helper.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            get
            {
                return DefaultUxConfigurationProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance);
            }
            set
            {
                DefaultUxConfigurationProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value);
            }
        }

        /// <summary>
        /// The key is TransactionDescriptionsLayout, with a plural Descriptions, unlike this
        /// property's name. The getter and setter must use that exact key, because it is the name
        /// registered in ExtendObjectPropertyDefinition.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            get
            {
                // The stored value is converted to the enum by Property.ConvertTo, so the text
                // held in the settings has to be something that converter can map to a
                // DescriptionLayoutValue.
                return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
            }
            set
            {
                // Written as text with ToString because the property is registered as a string
                // whose choices come from BasicValuesResolver. The enum is not stored directly.
                SELDAZOGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Same string-backed pattern as TransactionDescriptionLayout, keyed by
        /// FiltersDescriptionsLayout, which has its own registration under the Filters category.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            get
            {
                return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
            }
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Determines the default value for the "Include Generic Filter" property in Filter nodes.
        /// </summary>
        public static Boolean IncludeGenericFilter
        {
            // The registration for IncludeGenericFilter gives true as its default. ConvertTo turns
            // the stored object into a bool for callers.
            get { return Property<Boolean>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
            // Stores the bool as is. This matches the Boolean type of its registration, unlike the
            // layout setters above, which store text.
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// Determines how grid actions should be displayed.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            // Its registration gives null as the default and attaches
            // GridActionsVisibilityResolver. ConvertTo turns whatever value the settings return
            // into the enum.
            get { return Property<GridActionsVisibility>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Determines if the record count textblock should be included by default in new grids.
        /// </summary>
        public static Boolean GenerateRecordCountTextblock
        {
            // Backed by a bool registration whose default is false, and whose description text
            // comes from Messages.
            get { return Property<Boolean>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        /// <summary>
        /// Gets or sets false if the patterns should not generate title panels when using "GeneratePanel"
        /// </summary>
        public static Boolean GeneratePanelTitles
        {
            // Uses the typed GeneratePanelTitlesProperty helper, whose PropertyDefinition is the
            // object registered first in ExtendObjectPropertyDefinition.
            get { return GeneratePanelTitlesProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance); }
            set { GeneratePanelTitlesProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value); }
        }

        /// <summary>
        /// Gets or sets the default collapsible ON image
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            // Registered with a null default and an ImageResolver keyed by LanviRaComponentOpen.
            // The image restriction limits the value to image objects.
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
        }

        /// <summary>
        /// Gets the collapsible ON image name
        /// </summary>
        public static String CollapsibleOpenImageName
        {
            // Loads the referenced object from the context model by its EntityKey and returns its
            // Name. This requires CollapsibleOpenImage to hold a reference; a null reference makes
            // the EntityKey access throw NullReferenceException.
            get { return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
        }

        /// <summary>
        /// Gets or sets the default collapsible component collapsed class
        /// </summary>
        public static String ComponentContainerCollapsedClass
        {
            // Plain string setting; its registration gives
            // LanviRaTable_CollapsedComponentContainer as the default.
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<String>("ComponentContainerCollapsedClass"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }

        /// <summary>
        /// Gets or sets the default collapsible component container class
        /// </summary>
        public static String ComponentContainerClass
        {
            // Plain string setting; its registration gives LanviRaTable_ComponentContainer as the
            // default.
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<String>("ComponentContainerClass"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
        }

        /// <summary>
        /// Gets or sets the default collapsible component icon class
        /// </summary>
        public static String ComponentIconClass
        {
            // Plain string setting; its registration gives LanviRaImage_ComponentIcon as the
            // default.
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<String>("ComponentIconClass"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
        }

        /// <summary>
        /// Gets or sets the default collapsible collapse image
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            // Registered with a null default and an ImageResolver keyed by
            // LanviRaComponentCollapse, under the same image restriction as the open image.
            get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
        }

        /// <summary>
        /// Gets the collapsible collapse image name
        /// </summary>
        public static String CollapsibleCollapseImageName
        {
            // Same lookup as CollapsibleOpenImageName, and it likewise needs
            // CollapsibleCollapseImage to hold a reference before EntityKey is read.
            get { return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
        }           

        #endregion


        /// <summary>
        /// Builds a Version from the AssemblyInformationalVersionAttribute of the assembly holding
        /// this class. Example: an informational version of 3.2.1 gives Version 3.2.1. The
        /// attribute must be present, or indexing the empty array throws. Its text must also be in
        /// the numeric major.minor form, with optional build and revision, or the Version
        /// constructor throws.
        /// </summary>
        private Version GetLanviRaVersion()
        {
            return new Version((typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
        }

        /// <summary>
        /// Adds this object's property catalog to the definitions from the base class. Each entry
        /// is a new PropDefinition held in p. Judging by the calls here, the constructor takes the
        /// name, the value type, the category path, a description and the default value. An entry
        /// may then get a display name, a converter, reference restrictions or resolvers before it
        /// is added. The string names used here are the keys the static accessors and
        /// GetSmoothUXValue read, so renaming one here without renaming it there breaks the lookup.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            PropDefinition p;
            string multipleFiltersPath;

            // The base definitions must be in place first, because the last step of this method
            // fetches the Name and Description definitions and dereferences them.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // This entry reuses the definition object from GeneratePanelTitlesProperty instead of
            // building one, and gets its description from Messages before it is added.
            p = (PropDefinition)GeneratePanelTitlesProperty.PropertyDefinition;
            p.Description = Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(p);

            // A null category is passed here, unlike most later entries, which give a path such as
            // General\Transaction.
            p = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            p.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(p);

            // No default value is given; the attached GridActionsVisibilityResolver is the only
            // other source shown for this setting.
            p = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            p.Resolvers.Add(new GridActionsVisibilityResolver());
            p.Description = Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(p);

            // Transaction
            p = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
            // GenerateGridRowSettingsSlot is registered under General\Transaction with a default
            // of true and no display name of its own.
            propDefinition.Add(p);

            p = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
            // The display name differs from the key, GenerateAutoLinksInTransaction. Code reads
            // the setting by the key, not by this label.
            p.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(p);

            // This overload passes no default value. The choice list and the UX-dependent resolver
            // added just below are what supply this setting's values.
            p = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
            p.DisplayName = "Descriptions Layout";
            // StandardValuesConverter is named by its assembly-qualified type name, together with
            // BasicValuesResolver, so the value is picked from the fixed list Left and Top.
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
            // UXConfigurationDefaultResolver receives three string candidates here, matching the
            // string type of this property.
            p.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(p);

            // Appearance
            p = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            // The image properties in this section combine an image-only restriction with an
            // ImageResolver that is given a named image.
            p.DisplayName = "Collapsible Component Open Image";
            // ImageRestriction replaces p.Attributes wholesale, so any attribute set before this
            // call would be lost. Resolvers live in a separate list and are unaffected.
            ImageRestriction(p);
            p.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(p);

            p = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            p.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(p);
            p.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(p);

            // The appearance class names are plain strings, each with a literal default and no
            // resolver.
            p = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            p.DisplayName = "Component Icon Class";
            propDefinition.Add(p);

            p = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            p.DisplayName = "Component Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            p.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(p);

            // Filters
            p = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            // Both date filter flags default to true. The category paths in this section mix
            // General\Filters and \General\Filters, each exactly as written.
            p.DisplayName = "Generate Date Filters";
            propDefinition.Add(p);

            p = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            p.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(p);

            p = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            p.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            p.DisplayName = "Label Date From";
            propDefinition.Add(p);

            p = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            p.DisplayName = "Label Date To";
            p.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(p);

            // The default is kept as expression text; nothing in this class evaluates it, so it
            // reaches consumers as a raw string.
            p = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            p.DisplayName = "Default Date From";
            propDefinition.Add(p);

            p = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            p.DisplayName = "Default Date To";
            propDefinition.Add(p);

            // Default Right, picked from the two-item list Right and Bottom through the standard
            // values converter.
            p = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            p.DisplayName = "Search Button Layout";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver("Right", "Bottom"));
            propDefinition.Add(p);

            // The default is a filter template with <attName> and <varName> placeholders. Compare
            // GenericFilterStringSearchTemplate near the end of this method, which wraps the
            // variable in percent wildcards.
            p = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            p.DisplayName = "String Search";
            propDefinition.Add(p);

            p = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            p.DisplayName = "Descriptions Layout";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
            p.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(p);

            // Restricted to procedure objects with hard reference declaration. AllowNone is true,
            // so an empty choice is accepted, while a reference to a missing object is not.
            p = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            p.DisplayName = "Default Summary Generator";
            p.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            p.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard, AllowNone = true, AllowMissingObject = false } };
            propDefinition.Add(p);

            // Enum-typed setting whose default, Tags, is given as the enum value itself rather
            // than as text.
            p = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(p);

            p = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            p.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(p);

            // The description text and the default of true here back the IncludeGenericFilter
            // static accessor above.
            p = new PropDefinition("IncludeGenericFilter", typeof(Boolean), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            p.DisplayName = "Include Generic Filter";
            propDefinition.Add(p);

            // This default and the following ones in the K2BT_ form are stored as literal text.
            // This class does not resolve them any further.
            p = new PropDefinition("GenericFilterInviteMessage", typeof(String), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            p.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(p);

            p = new PropDefinition("GenericFilterReportLabel", typeof(String), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            p.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(p);

            // Theme
            p = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
            // The default is an empty KBObjectReference, not null, and DefaultThemeResolver is
            // attached. The settings below accept only theme objects and do not allow none.
            p.Resolvers.Add(new DefaultThemeResolver());
            p.DisplayName = "WebTheme";
            p.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard, AllowNone = false, AllowMissingObject = false } };
            propDefinition.Add(p);

            // Added exactly as ResponsiveWebThemeProperty supplies it, with no extra display name
            // or resolver set here.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            p = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            p.DisplayName = "Set Object Theme";
            propDefinition.Add(p);

            // The registration that backs the DefaultUXConfiguration static accessor.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // Typed with the MODEL WebUserExperience_Enum and resolved by
            // DefaultWebUserExperienceResolver when no value is set. GetSmoothUXValue reads this
            // same key.
            p = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            p.DisplayName = "Web User Experience";
            p.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(p);

            // Labels
            p = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            // Boolean label option under General\Labels, with a default of true.
            p.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(p);

            // The label defaults in this section are literal K2BT_ texts, like those in the filter
            // section.
            p = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            p.DisplayName = "OrderedBy";
            propDefinition.Add(p);

            // No default value; the tooltip text comes from the language resolver in Spanish,
            // English, Portuguese order.
            p = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            p.DisplayName = "GridLevelHeaderTitle";
            p.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(p);

            // Same resolver arguments as GridLevelHeaderTitle, for the free-style grid header.
            p = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            p.DisplayName = "FreeStyleLevelHeaderTitle";
            p.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(p);

            // Actions
            p = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            // The image reference has no default; DefaultSelectActionInComboImageResolver is
            // attached instead.
            p.DisplayName = "SelectActionInComboImage";
            // Only image objects, indirect reference declaration, self excluded, and neither none
            // nor a missing object accepted. This matches what ImageRestriction builds, written
            // out inline here.
            p.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Indirect, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
            p.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(p);

            p = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            p.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(p);

            // The registered default is false, and a UX-dependent resolver with the candidates
            // false, false, true is also attached.
            p = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            p.DisplayName = "Add Start/End Captions In Combo Actions";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(p);

            // Default AllSelectedRows, chosen from the pair OnlyVisibleRows and AllSelectedRows.
            p = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            p.DisplayName = "RowSelectionScope";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver("OnlyVisibleRows", "AllSelectedRows"));
            propDefinition.Add(p);

            p = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            p.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(p);

            p = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
            // Error message keys default to K2BT_ texts, as the other labels do.
            p.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(p);

            p = new PropDefinition("DefaultActionRefreshInGridValue", typeof(Boolean), @"\General\Actions", "", true);
            // The display name drops the word In that the key DefaultActionRefreshInGridValue
            // contains.
            p.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(p);

            // The default text includes its own surrounding double quotes, unlike ConfirmOK and
            // ConfirmCancel just below, which are bare.
            p = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
            p.DisplayName = "ConfirmMessage";
            propDefinition.Add(p);

            p = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
            p.DisplayName = "ConfirmOK";
            propDefinition.Add(p);

            // The class default is null; UXConfigurationDefaultResolver receives three class names
            // to choose from.
            p = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
            p.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            p.DisplayName = "ConfirmOKClass";
            propDefinition.Add(p);

            p = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
            p.DisplayName = "ConfirmCancel";
            propDefinition.Add(p);

            p = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
            // The three candidates here differ from the ConfirmOKClass candidates only in the
            // first two positions.
            p.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            p.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(p);

            // No display name is set, so only the key PopUpAutoresize identifies this setting.
            p = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            propDefinition.Add(p);

            // Pop-up size defaults are int values: height 430 and width 650 on the next entry.
            p = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
            p.DisplayName = "PopUpHeight";
            propDefinition.Add(p);

            p = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
            p.DisplayName = "PopUpWidth";
            propDefinition.Add(p);

            // Registered default false, with the UX resolver candidates true, true, false
            // attached.
            p = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            p.DisplayName = "Hide Search Button";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            // Same resolver candidates as HideSearchButton, but with a registered default of true.
            p = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            p.DisplayName = "Execute Combo Action On Click";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            // Integer width default of 20, with no resolver.
            p = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            p.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(p);

            // Report
            p = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            // The font entries use the longer overload that also names FontEditor and
            // FontConverter. Each run of this method builds new Font defaults from the generic
            // monospace family.
            p.DisplayName = "Title Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "NotAuthorized Font";
            propDefinition.Add(p);

            // Size 8 bold for filter descriptions; the field and row fonts below drop the bold
            // style.
            p = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Filter Desc Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Filter Field Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Columns Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Row Field Font";
            propDefinition.Add(p);

            // The report label lives one level deeper, under \General\Report\Label.
            p = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            p.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(p);

            // Integer spacing default of 8 for report columns.
            p = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            p.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(p);

            // Security
            p = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            // Both security flags default to true, with display names equal to their keys.
            p.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(p);

            p = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            p.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(p);

            // Grid
            p = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
            // UseBaseTrn defaults to true for grid object generation.
            p.DisplayName = "UseBaseTrn";
            propDefinition.Add(p);

            p = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            p.DisplayName = "NoResultsLabel";
            propDefinition.Add(p);

            // The description comes from Messages.RecordCountCaptionHelper rather than a literal.
            p = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            p.DisplayName = "RecordCountCaption";
            propDefinition.Add(p);

            // The default is one comma-separated string holding ten class names. Consumers have to
            // split it themselves; it is not stored as a list.
            p = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            p.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(p);

            // Registered default true, with the UX resolver candidates true, true, false.
            p = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            p.DisplayName = "ShowActionsOnlyIfAvailable";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            p = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            p.DisplayName = "UseGenexusPaging";
            propDefinition.Add(p);

            // Placed among the grid entries but registered under \General\Filters, and restricted
            // to data selector objects.
            p = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            p.DisplayName = "UniversalDefaultDataSelector";
            p.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Indirect, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
            propDefinition.Add(p);

            // Enum default ResetFilters. The next entry, IncludeCleanFiltersAction, defaults to
            // false.
            p = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            p.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(p);

            p = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            p.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(p);

            // Category \General\User Feedback holds only this entry in this method.
            p = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
            p.DisplayName = "GenerateMessageQueueDisplayCode";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            // Pagination
            p = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            // The display name UsePaginationBar differs from the key UseNewPagination, which is
            // the name code has to read.
            p.DisplayName = "UsePaginationBar";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            // The key PageLastCaption is shown under the label Page Previous Caption.
            // PaginationBarVisibleResolver is attached, as it is to PageNextCaption.
            p = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            p.Resolvers.Add(new PaginationBarVisibleResolver());
            p.DisplayName = "Page Previous Caption";
            propDefinition.Add(p);

            p = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            p.DisplayName = "Page Next Caption";
            p.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(p);

            // No display name, default true.
            p = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            propDefinition.Add(p);

            // Although it sits in the pagination block, this entry is categorized under
            // \General\Grid.
            p = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            p.DisplayName = "RowsPerPage";
            propDefinition.Add(p);

            // This call uses a six-argument overload, repeating the text before the default of
            // true.
            p = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            p.DisplayName = "PersistSelectedRows";
            propDefinition.Add(p);

            // The check-box and check-all class defaults are plain strings with no resolver.
            p = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            p.DisplayName = "CheckBox Column Class";
            propDefinition.Add(p);

            p = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            p.DisplayName = "Check All Class";
            propDefinition.Add(p);

            p = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            p.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(p);

            // Grid settings
            p = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            // Registered default true, with the UX resolver candidates true, true, false.
            p.DisplayName = "GenerateGridSettings";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            // No default value; GridSettingsLabelresolver supplies the title.
            p = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            p.DisplayName = "GridSettingsLabel";
            p.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(p);

            // Save caption defaults to a K2BT_ text.
            p = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            p.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            p.DisplayName = "GridSettingsExpandSymbol";
            // The UX resolver receives an empty string in the first and last positions, so only
            // the middle candidate carries a symbol.
            p.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(p);

            // The grid settings class names below are plain literal defaults.
            p = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            p.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            p.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            p.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            p.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(p);

            // The registered default equals the middle candidate given to the UX resolver, and the
            // last candidate is empty.
            p = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            p.DisplayName = "GridSettingsSaveButtonClass";
            p.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(p);

            // The default is assigned through the DefaultValue property after construction instead
            // of by a constructor argument, under the \Responsive Web Design path.
            p = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            p.DisplayName = "No Skip Responsive Sizes Default";
            p.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(p);

            // Advanced filters
            p = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            // The paths from here on begin with Grid rather than General.
            p.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(p);

            // Enum default OpenIfInUse. CollapsibleAdvancedFiltersStartStateVisibleResolver is
            // attached to it.
            p = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            p.DisplayName = "Collapsible Advanced Filters Start State";
            p.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(p);

            // A null description is passed along with a K2BT_ default.
            p = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            p.DisplayName = "Advanced Filters Title";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            p.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(p);

            // The class defaults in this block are set through DefaultValue after construction.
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

            // No display name is set for the next few entries, so they are identified only by
            // their keys.
            p = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(p);

            // Image-only restriction written inline, with no default and no resolver.
            p = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            p.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Indirect, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(p);

            // The alternate text has no default and gets its value through
            // AddFilterActionAlternateTextResolver.
            p = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            p.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(p);

            // Same inline image restriction as AddFilterActionImage, plus a default resolver.
            p = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            p.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Indirect, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
            p.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "Image_Action";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(p);

            // Paired with RemoveFilterActionAlternateTextResolver, as the add action's text is
            // paired with its own resolver.
            p = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            p.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(p);

            // Multiple filters: combo
            multipleFiltersPath = @"Grid\Filters\MultipleFilters\MultipleCombo";

            // From here on, entries use the MultipleCombo path held in multipleFiltersPath until
            // the variable is reassigned for tags.
            p = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersPath, "", 3);
            p.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(p);

            // Search-in-list is on by default, which is why an invite message follows.
            p = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersPath, "", true);
            p.DisplayName = "Allow Search In List";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersPath, "");
            p.DisplayName = "Search In List Invite Message";
            // The resolver is given three empty strings, so none of the three positions supplies a
            // text here.
            p.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersPath, "", true);
            p.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersPath, null, "K2BT_ClearMultipleFilterSelection");
            p.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(p);

            // The Clear Selection Action Alternate Text entry refers to this key by name for its
            // visibility.
            p = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersPath, "", null);
            p.DisplayName = "Clear Selection Action Image";
            ImageRestriction(p);
            propDefinition.Add(p);

            // Note the singular MultipleFilter prefix on this key and the next two, unlike the
            // MultipleFilters prefix of their neighbours.
            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersPath, "", "LanviRaButton_FlatAction");
            p.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersPath, null, "K2BT_ClearMultipleFilterSelection");
            p.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersPath, null, "K2BT_ClearMultipleFilterSelection");
            p.DisplayName = "Clear Selection Action Alternate Text";
            // The resolver is given the image key as a string. It must match the
            // MultipleFiltersGenerateClearSelectionActionImage registration exactly to find it.
            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(p);

            // The default is an HTML character reference stored as text.
            p = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersPath, "", "&#x25BC");
            p.DisplayName = "Expand Label Caption";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_MultipleComboMainTable");
            p.DisplayName = "Main Table Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_MultipleComboContainer");
            p.DisplayName = "Table Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersPath, "", "K2BT_MultipleComboFilterContainer");
            p.DisplayName = "Table Filter Title Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersPath, "", "LanviRaTextBlock_MultipleComboTitle");
            p.DisplayName = "Combo Title Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaMultipleFilterListContainer");
            p.DisplayName = "List Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersPath, "", "LanviRa_FilterAttributeInCombo");
            p.DisplayName = "List Filter Variable Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersPath, "", "FreeStyleGrid_WPB");
            p.DisplayName = "Grid Class";
            propDefinition.Add(p);

            // Null default; no class is given for this container.
            p = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersPath, "", null);
            p.DisplayName = "Table Items To Select Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersPath, "", "AttributeInMultipleCombo_Filter");
            p.DisplayName = "Label Item To Select Class";
            propDefinition.Add(p);

            // Multiple filters: tags collection
            multipleFiltersPath = @"Grid\Filters\MultipleFilters\TagsCollection";

            // multipleFiltersPath now points at the TagsCollection category, so the entries that
            // follow land there.
            p = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterSelect");
            p.DisplayName = "Filter Invite Message";
            propDefinition.Add(p);

            // Integer default of 2 tag columns.
            p = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersPath, "", 2);
            p.DisplayName = "Tags Columns";
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterAdd");
            p.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(p);

            // Image restriction only, with a null default.
            p = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersPath, "", null);
            p.DisplayName = "Add Tag Action Image";
            ImageRestriction(p);
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersPath, "", "LanviRaButton_FlatAction");
            p.DisplayName = "Add Tag Action Class";
            propDefinition.Add(p);

            // This four-argument call passes a K2BT_ text in the position other entries use for
            // the description, and it passes no default.
            p = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersPath, "K2BT_MultipleFilterAdd");
            p.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersPath, "");
            p.DisplayName = "Add Tag Action AlternateText";
            // Ties this text's visibility to the AddMultipleFilterTagsActionImage reference by key
            // name.
            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersPath, "", "");
            p.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(p);

            // An empty string is the default for a reference-typed property, and
            // DefaultImageResolver is given SELDAZOActionTagRemove.
            p = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersPath, "", "");
            p.DisplayName = "Remove Tag Action Image";
            ImageRestriction(p);
            p.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersPath, "", "LanviRaTagAction_Remove");
            p.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterRemove");
            p.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterRemove");
            p.DisplayName = "Remove Tag Action AlternateText";
            // Tied by key name to RemoveMultipleFilterTagsActionImage, two entries above.
            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(p);

            // The default holds two class names separated by a space.
            p = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            p.DisplayName = "Table Container Class";
            propDefinition.Add(p);

            // Null default for the grid container class, as for Table All Items Class below.
            p = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersPath, "", null);
            p.DisplayName = "Table Grid Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersPath, "", "FreeStyleGrid");
            p.DisplayName = "Grid Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersPath, "", "LanviRaTagsCollectionContainer");
            p.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersPath, "", null);
            p.DisplayName = "Table All Items Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_FilterTag");
            p.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersPath, "", "LanviRaAttribute_TagDescription");
            p.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersPath, "", "LanviRaAttribute_Invisible");
            p.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersPath, "", "K2BT_TagsCollectionFilter_SelectContainer");
            p.DisplayName = "Items To Select Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersPath, "", "LanviRaAttribute_BorderlessFilter");
            p.DisplayName = "Tags Variable Class";
            propDefinition.Add(p);

            // Date range filters
            p = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
            // Date range filters are on by default under Grid\Filters\DateRangeFilters.
            p.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(p);

            p = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
            p.DisplayName = "Default Semantic Date Ranges";
            // The editor is named only as a string, so nothing at compile time ties it to an
            // existing class.
            p.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            // The default range sets come from Resources in Spanish, English, Portuguese order
            // through LanguageStringResolver, even though the property type is a collection.
            p.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            p.DisplayName = "Main Table Class";
            propDefinition.Add(p);

            // An empty string is the default class here, not null.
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

            // Expression texts stored as is; these use lowercase function names, unlike
            // DefaultDateFrom and DefaultDateTo earlier.
            p = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            p.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            p.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(p);

            // Orders
            p = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            // Server-side header sorting defaults to true.
            p.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(p);

            // Defaults to false, so the combo is hidden unless compound orders exist or this is
            // switched on.
            p = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            p.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(p);

            // The key is spelled ActivateSortablePropery and must be read with exactly that
            // spelling. ActivateSortablePropertyVisibleResolver is attached.
            p = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            p.DisplayName = "Activate Sortable Grids (Client Sorting)";
            p.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(p);

            // The caption defaults contain no <AttDescription> text themselves. The placeholder
            // rule is only stated in the description.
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

            // The other-type ascending default reuses the numeric ascending text, and the
            // descending one reuses the character descending text.
            p = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(p);

            p = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(p);

            // Empty category and description, and no default; GenerateListProgramsResolver is the
            // only value source attached.
            p = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            p.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(p);

            // Unlike StringSearch, this template concatenates percent wildcards on both sides of
            // the variable, and it sits under a bare Filters category.
            p = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(p);

            // Name and Description come from the base definitions. GetPropDefinition is
            // dereferenced directly, so this step depends on the base call at the top having added
            // them.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        /// <summary>
        /// Reads WebUserExperience typed as the WBP WebUserExperience_Enum and maps Smooth to
        /// SMOOTH. Every other value, including whatever an unset setting yields, maps to
        /// COMPATIBLE.
        /// </summary>
        public string GetSmoothUXValue()
        {
            return (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth) ? "SMOOTH" : "COMPATIBLE";
        }

        public bool HasSmoothUX()
        {
            // Compares the text from GetSmoothUXValue, so it is true only when that method returns
            // SMOOTH.
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Limits a reference property to image objects: indirect reference declaration, self
        /// excluded, and neither none nor a missing object accepted. The property's Attributes
        /// array is replaced rather than extended.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {                      
            KBObjectReferenceSettingsAttribute imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Indirect;
            imageSettings.SelfExclude = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowMissingObject = false;
            // Assigning a new one-element array discards any attributes the definition already
            // had, so a caller needing more attributes must set them after this call.
            definition.Attributes = new Attribute[] { imageSettings };
        }
    }
}

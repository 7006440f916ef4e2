/*
 * Holds general settings as one model object that derives from KBObject, and gives typed access to
 * them. ExtendObjectPropertyDefinition registers every setting as a PropDefinition with a key, a
 * category path, a default, and optional resolvers, converters or reference rules. The static
 * accessors read and write those same keys on the shared Instance, so a key string must match on
 * both sides. The static cache is built from the nested settings class, whose Get loads the stored
 * object for a model by a fixed GUID, creates a new one when none exists, and saves a corrected
 * GUID when the design version is not frozen.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using System.Resources;
using Artech.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.Common.Entities
{
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.BuildGeneratesSource | ObjectTypeFlags.Searchable | ObjectTypeFlags.Visible)]
	
    public partial class K2BGeneralSettings : KBObject
	{
        /// <summary>
        /// The fixed GUID under which the one settings object of a model is looked up. settings.Get
        /// searches for it with KBObject.GetKey and stamps it onto any loaded object whose Guid
        /// differs.
        /// </summary>
        private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        /// <summary>
        /// The one static cache object, built from the nested settings class. Every lookup that
        /// reaches Get(model) therefore runs settings.Get. Instance and InstanceCache both hand out
        /// this same object.
        /// </summary>
        private static LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings> instance = new K2BGeneralSettings.settings();

		/// <summary>
		/// Exposes the cache itself, so callers can ask for the settings of a model other than the
		/// current one through Get(model).
		/// </summary>
		public static LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			get { return instance; }
		}

		/// <summary>
		/// Every static accessor below reads and writes through this value, never through a model
		/// passed in. A settings object obtained for another model must therefore be used through
		/// its own members, such as OverflowMenuPosition, and not through the static accessors.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			get { return instance.Instance; }
		}

        /// <summary>
        /// When model is the same object as LanviRa.Utils.Context.Model, this returns the shared
        /// Instance. For any other model it calls Get on the cache, which dispatches to the
        /// settings.Get override. That call loads the object by GUID or returns a new one. The
        /// comparison is by reference equality of the KBModel values.
        /// </summary>
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            if (model == LanviRa.Utils.Context.Model)
                return K2BGeneralSettings.Instance;
            return K2BGeneralSettings.instance.Get(model);
        }

        /// <summary>
        /// Typed wrapper over the property helper whose definition is registered in the Web User
        /// Experience region. Both the get and the set act on Instance, not on a given model.
        /// </summary>
        public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
        {
            get
            {
                return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance);
            }
            set
            {
                LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
            }
        }

        /// <summary>
        /// Stored under the key "TransactionDescriptionsLayout", with "Descriptions" in the plural.
        /// The setter writes value.ToString() as text, and the getter turns the stored text back
        /// with Property&lt;DescriptionLayoutValue&gt;.ConvertTo. The definition lists "Left" and
        /// "Top" as its standard values, and no default is given in its constructor.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            get
            {
                return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Same string round trip as TransactionDescriptionLayout, but under the key
        /// "FiltersDescriptionsLayout". That key is registered in the Filters region with the same
        /// two standard values and the same UX default resolver.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            get
            {
                return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Unlike the layout accessors, the setter stores the bool itself rather than a string. The
        /// getter converts whatever is stored back to bool. The definition gives true as the
        /// default.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            get
            {
                return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
            }
        }

        /// <summary>
        /// The setter stores the enum value directly. The definition gives null as its default and
        /// adds GridActionsVisibilityResolver, so the value read before any set is left to that
        /// resolver.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get
            {
                return LanviRa.Utils.Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
            }
        }

        /// <summary>
        /// This is an instance property, not a static one, so it acts on this object. It works on a
        /// settings object obtained for another model through GetK2BGeneralSettings. Its definition
        /// comes from OverflowMenuPositionProperty and is added near the end of
        /// ExtendObjectPropertyDefinition.
        /// </summary>
        public OverflowMenuPositionEnum OverflowMenuPosition
        {
            get
            {
                return OverflowMenuPositionProperty.Instance.GetValue(this);
            }
            set
            {
                OverflowMenuPositionProperty.Instance.SetValue(this, value);
            }
        }

        /// <summary>
        /// A bool under the key "GenerateRecordCountTextblock". The definition gives false as the
        /// default, so the getter yields false until something is set.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            get
            {
                return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
            }
        }

        /// <summary>
        /// Goes through GeneratePanelTitlesProperty, the same helper whose PropertyDefinition opens
        /// ExtendObjectPropertyDefinition. Reads and writes therefore use the key that helper
        /// defines.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get
            {
                return LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance);
            }
            set
            {
                LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
            }
        }

        /// <summary>
        /// The value is a reference to an image object. When it has not been set, the default comes
        /// from an ImageResolver for "LanviRaComponentOpen".
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            get
            {
                // The generic GetPropertyValue returns the stored value as a KBObjectReference.
                // The key must match the "CollapsibleOpenImage" definition in the Appearance
                // region.
                return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value);
            }
        }

        public static string CollapsibleOpenImageName
        {
            get
            {
                // Turns the reference into a name: KBObject.Get on Instance.Model with the
                // reference's EntityKey, then .Name. There is no null check on the reference or on
                // the loaded object, so this relies on both being present in that model.
                return KBObject.Get(K2BGeneralSettings.Instance.Model, K2BGeneralSettings.CollapsibleOpenImage.EntityKey).Name;
            }
        }

        public static string ComponentContainerCollapsedClass
        {
            get
            {
                // Returns the stored class name. When none is set, the definition's default
                // "LanviRaTable_CollapsedComponentContainer" applies.
                return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
            }
        }

        public static string ComponentContainerClass
        {
            get
            {
                // Default class name "LanviRaTable_ComponentContainer", from the Appearance region
                // definition.
                return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass");
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value);
            }
        }

        public static string ComponentIconClass
        {
            get
            {
                // Default class name "LanviRaImage_ComponentIcon", from the Appearance region
                // definition.
                return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass");
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value);
            }
        }

        /// <summary>
        /// This is the collapse counterpart of CollapsibleOpenImage. When unset, it is resolved
        /// from "LanviRaComponentCollapse".
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            get
            {
                // Typed read of the "CollapsibleCollapseImage" key, registered beside
                // CollapsibleOpenImage with the same image-only reference rules.
                return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
            }
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value);
            }
        }

        public static string CollapsibleCollapseImageName
        {
            get
            {
                // Same lookup as CollapsibleOpenImageName, applied to the collapse image's
                // EntityKey in Instance.Model. The reference and the object it points to must
                // exist.
                return KBObject.Get(K2BGeneralSettings.Instance.Model, K2BGeneralSettings.CollapsibleCollapseImage.EntityKey).Name;
            }
        }

        private Version GetLanviRaVersion()
        {
            // Reads the assembly's AssemblyInformationalVersionAttribute and parses its text with
            // the Version constructor. Indexing [0] throws when the attribute is absent. Text that
            // Version cannot parse, such as a version with a suffix after the numbers, throws on
            // construction.
            return new Version(
            (typeof(K2BGeneralSettings).Assembly
            .GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as
            AssemblyInformationalVersionAttribute).InformationalVersion);
        }

        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
		{
            // Runs the base registration first, so inherited definitions such as "Name" and
            // "Description" already exist when the last region of this method looks them up. Each
            // region after this builds one or more PropDefinitions, sets labels, resolvers or
            // attributes on them, and adds them to props. A key string used here is the same
            // string the accessors pass to GetPropertyValue and SetPropertyValue, so renaming one
            // side alone breaks the other.
            base.ExtendObjectPropertyDefinition(props);

            #region Generate Panel Titles

            // Takes the definition from GeneratePanelTitlesProperty, the helper the static
            // GeneratePanelTitles accessor also uses. Only its Description is set here, from the
            // Messages resources.
            PropDefinition GeneratePanelTitles = LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
            GeneratePanelTitles.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
            props.Add(GeneratePanelTitles);

            #endregion

            #region Generate Record Count Textblock

            // The category argument is null here. The description argument repeats the key, and
            // the default is false, which the GenerateRecordCountTextblock accessor returns until
            // a value is stored.
            PropDefinition GenerateRecordCountTextblock = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, @"GenerateRecordCountTextblock", false);
            GenerateRecordCountTextblock.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
            props.Add(GenerateRecordCountTextblock);

            #endregion

            #region Grid Actions Visibility

            // The default is null on purpose of the constructor call. The initial value is
            // supplied by GridActionsVisibilityResolver rather than by the constructor.
            PropDefinition GridActionsVisibilityDefinition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            GridActionsVisibilityDefinition.Resolvers.Add(new GridActionsVisibilityResolver());
            GridActionsVisibilityDefinition.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
            props.Add(GridActionsVisibilityDefinition);

            #endregion

            #region Transaction

            // Both Transaction booleans default to true. GenerateAutoLinksInTransaction also gets
            // a DisplayName, while this one is shown without one.
            PropDefinition GenerateGridRowSettingsSlot = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
            props.Add(GenerateGridRowSettingsSlot);

            PropDefinition GenerateAutoLinksInTransaction = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
            GenerateAutoLinksInTransaction.DisplayName = "Generate Autolinks In Transactions";
            props.Add(GenerateAutoLinksInTransaction);

            // No default argument is given. StandardValuesConverter together with
            // BasicValuesResolver offers the fixed list "Left", "Top".
            // UXConfigurationDefaultResolver takes one candidate value per position: "Top" in the
            // first position and "Left" in the other two, so only the configuration mapped to the
            // first position gets "Top".
            PropDefinition TransactionDescriptionLayout = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
            TransactionDescriptionLayout.DisplayName = "Descriptions Layout";
            TransactionDescriptionLayout.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            TransactionDescriptionLayout.Resolvers.Add(new BasicValuesResolver(new[] { "Left", "Top" }));
            TransactionDescriptionLayout.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(TransactionDescriptionLayout);

            #endregion

            #region Appearance

            // An image reference with a null default. ImageRestriction replaces the whole
            // Attributes array with image-only reference settings, so any attributes set before it
            // would be lost. ImageResolver("LanviRaComponentOpen") is added after it.
            PropDefinition CollapsibleOpenImage = new PropDefinition("CollapsibleOpenImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"General\Appearance", "", null);
            CollapsibleOpenImage.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(CollapsibleOpenImage);
            CollapsibleOpenImage.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            props.Add(CollapsibleOpenImage);

            // Counterpart of CollapsibleOpenImage. It follows the same steps: image restriction,
            // then ImageResolver("LanviRaComponentCollapse"). The CollapsibleCollapseImageName
            // accessor depends on this reference being set or resolved.
            PropDefinition CollapsibleCollapseImage = new PropDefinition("CollapsibleCollapseImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"General\Appearance", "", null);
            CollapsibleCollapseImage.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(CollapsibleCollapseImage);
            CollapsibleCollapseImage.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            props.Add(CollapsibleCollapseImage);

            // The three Appearance class-name settings have plain string defaults and no
            // resolvers. Their static accessors return these defaults until a value is stored.
            PropDefinition ComponentIconClass = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
            ComponentIconClass.DisplayName = "Component Icon Class";
            props.Add(ComponentIconClass);

            PropDefinition ComponentContainerClass = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
            ComponentContainerClass.DisplayName = "Component Container Class";
            props.Add(ComponentContainerClass);

            PropDefinition ComponentContainerCollapsedClass = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            ComponentContainerCollapsedClass.DisplayName = "Component Container Collapsed Class";
            props.Add(ComponentContainerCollapsedClass);

            #endregion

            #region Filters

            // Date and datetime filter generation are separate booleans, and both default to true.
            PropDefinition DateFilters = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
            DateFilters.DisplayName = "Generate Date Filters";
            props.Add(DateFilters);

            PropDefinition DateAndTimeFilters = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            DateAndTimeFilters.DisplayName = "Generate DateTime Filters";
            props.Add(DateAndTimeFilters);

            #region Date From

            // No default value. LanguageStringResolver supplies the label with one string per
            // language, in the same argument order used later with the Spanish, English and
            // Portuguese resources: "Desde", "From", "Desde".
            PropDefinition LabelDateFrom = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
            LabelDateFrom.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            LabelDateFrom.DisplayName = "Label Date From";
            props.Add(LabelDateFrom);

            #endregion

            #region Date To

            // Same pattern as LabelDateFrom, with the per-language strings "Hasta", "To", "Até".
            // Here the description argument is "Label Date To" instead of empty.
            PropDefinition LabelDateTo = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
            LabelDateTo.DisplayName = "Label Date To";
            LabelDateTo.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            props.Add(LabelDateTo);

            #endregion

            #region Default Date From

            // The defaults are expression text, "ServerDate() - 30" for the start and
            // "ServerDate()" for the end. They are stored as strings and not parsed or evaluated
            // here.
            PropDefinition DateRangeDefaultDateFrom = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            DateRangeDefaultDateFrom.DisplayName = "Default Date From";
            props.Add(DateRangeDefaultDateFrom);

            #endregion

            #region Default Date To

            PropDefinition DateRangeDefaultDateTo = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            DateRangeDefaultDateTo.DisplayName = "Default Date To";
            props.Add(DateRangeDefaultDateTo);

            #endregion

            #region Search Button Layout

            // A fixed-list string with the default "Right"; the allowed values are "Right" and
            // "Bottom". StandardValuesConverter and BasicValuesResolver are used together in the
            // same way as for the description layouts.
            PropDefinition SearchButonLayout = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            SearchButonLayout.DisplayName = "Search Button Layout";
            SearchButonLayout.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            SearchButonLayout.Resolvers.Add(new BasicValuesResolver(new[] { "Right", "Bottom" }));
            props.Add(SearchButonLayout);

            #endregion

            #region Default Filter for String

            // The default is template text containing the placeholders <attName> and &<varName>.
            // Nothing in this method substitutes them. GenericFilterStringSearchTemplate near the
            // end holds a different template under its own key.
            PropDefinition StringSearch = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            StringSearch.DisplayName = "String Search";
            props.Add(StringSearch);

            #endregion

            #region Descriptions Layout

            // This is the definition behind the FilterDescriptionLayout accessor. It has the same
            // "Left"/"Top" list and the same UX default resolver ("Top", "Left", "Left") as the
            // Transaction layout.
            PropDefinition FilterSummaryDescriptionsLayout = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
            FilterSummaryDescriptionsLayout.DisplayName = "Descriptions Layout";
            FilterSummaryDescriptionsLayout.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            FilterSummaryDescriptionsLayout.Resolvers.Add(new BasicValuesResolver(new[] { "Left", "Top" }));
            FilterSummaryDescriptionsLayout.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(FilterSummaryDescriptionsLayout);

            #endregion

            #region Default Summary Generator

            // A reference limited to Procedure objects. AllowNone is true, so it may be left
            // empty, unlike the image references. DeclareReferences is Undefined rather than
            // BackwardDependentStrong. DefaultSummaryGeneratorResolver is added for its initial
            // value, and Attributes is assigned a new one-element array.
            PropDefinition SummaryGeneratorObjectProperty = new PropDefinition("DefaultSummaryGenerator", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
            SummaryGeneratorObjectProperty.DisplayName = "Default Summary Generator";
            SummaryGeneratorObjectProperty.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            KBObjectReferenceSettingsAttribute SummaryGeneratorObjectSearchSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
            SummaryGeneratorObjectSearchSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Undefined;
            SummaryGeneratorObjectSearchSettings.AllowNone = true;
            SummaryGeneratorObjectSearchSettings.AllowMissingObject = false;
            SummaryGeneratorObjectProperty.Attributes = new Attribute[] { SummaryGeneratorObjectSearchSettings };
            props.Add(SummaryGeneratorObjectProperty);

            #endregion

            #region Filter summary

            // An enum-typed setting with the default FilterSummaryRender_Enum.Tags. It is added
            // without a DisplayName.
            PropDefinition FilterSummaryRender = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            props.Add(FilterSummaryRender);

            // The default is the string "K2BT_FilterSummaryEmptyState", stored as given. Several
            // later text settings follow this same form of default.
            PropDefinition FilterSummaryEmptyStateMessage = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", @"Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            FilterSummaryEmptyStateMessage.DisplayName = "Filter Summary Empty State Message";
            props.Add(FilterSummaryEmptyStateMessage);

            #endregion

            #region Generic Filter Management

            // This is the definition behind the IncludeGenericFilter accessor, with the default
            // true. Its description says it seeds the property of the same name in Filter nodes.
            PropDefinition IncludeGenericFilter = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            IncludeGenericFilter.DisplayName = "Include Generic Filter";
            props.Add(IncludeGenericFilter);

            PropDefinition GenericFilterInviteMessage = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            GenericFilterInviteMessage.DisplayName = "Generic Filter Invite Message";
            props.Add(GenericFilterInviteMessage);

            PropDefinition GenericFilterReportLabel = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            GenericFilterReportLabel.DisplayName = "Generic Filter Report Label";
            props.Add(GenericFilterReportLabel);

            #endregion

            #endregion

            #region Theme

            // A new, empty KBObjectReference is the default for Theme, so its default is a
            // non-null reference. Other reference settings in this method use null or no default.
            KBObjectReference defaultTheme = new KBObjectReference();

            // Allowed object types come from LanviRa.Utils.StyleObject.Types. AllowNone is false,
            // and DeclareReferences is Undefined. DefaultThemeResolver is added before the
            // attributes are set; the two do not depend on each other's order.
            PropDefinition ThemeProperty = new PropDefinition("Theme", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Theme", "Theme", defaultTheme);
            ThemeProperty.Resolvers.Add(new DefaultThemeResolver());
            ThemeProperty.DisplayName = "WebTheme";
            KBObjectReferenceSettingsAttribute ThemeSettings = new KBObjectReferenceSettingsAttribute(LanviRa.Utils.StyleObject.Types);
            ThemeSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Undefined;
            ThemeSettings.AllowNone = false;
            ThemeSettings.AllowMissingObject = false;
            ThemeProperty.Attributes = new Attribute[] { ThemeSettings };
            props.Add(ThemeProperty);

            // The responsive theme is registered from a ready-made helper definition, like
            // GeneratePanelTitles, so its key and category are set by that helper.
            props.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

            #endregion

            #region SetObjectTheme

            // A boolean with the default true, kept in the same Theme category as the two theme
            // references.
            PropDefinition SetObjectThemeProperty = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            SetObjectThemeProperty.DisplayName = "Set Object Theme";
            props.Add(SetObjectThemeProperty);

            #endregion

            #region Web User Experience

            // Registers the definition used by the DefaultUXConfiguration accessor. The
            // UXConfigurationDefaultResolver instances throughout this method choose between their
            // three candidate values per position.
            props.Add(LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

            // No default argument is given. DefaultWebUserExperienceResolver supplies the initial
            // value. GetSmoothUXValue reads this "WebUserExperience" key.
            PropDefinition webUserExperienceProperty = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            webUserExperienceProperty.DisplayName = "Web User Experience";
            webUserExperienceProperty.Resolvers.Add(new DefaultWebUserExperienceResolver());
            props.Add(webUserExperienceProperty);

            #endregion

            #region Labels

            // Gets the same InvisibleResolver that the last region adds to Name and Description.
            // Its default is true.
            PropDefinition UseContextualTitleForDescriptions = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            UseContextualTitleForDescriptions.Resolvers.Add(new InvisibleResolver());
            UseContextualTitleForDescriptions.DisplayName = "Use contextual title for descriptions";
            props.Add(UseContextualTitleForDescriptions);

            #region Ordered By

            // A plain string default "K2BT_OrderedBy", with no resolver.
            PropDefinition OrderedBy = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            OrderedBy.DisplayName = "OrderedBy";
            props.Add(OrderedBy);

            #endregion

            // The default is null. LanguageStringResolver gives the tooltip per language, and the
            // FreeStyle variant below uses the same three strings. The category adds a TooltipText
            // level under Labels.
            PropDefinition GridLevelHeaderTitle = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            GridLevelHeaderTitle.DisplayName = "GridLevelHeaderTitle";
            GridLevelHeaderTitle.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(GridLevelHeaderTitle);

            PropDefinition FreeStyleLevelHeaderTitle = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            FreeStyleLevelHeaderTitle.DisplayName = "FreeStyleLevelHeaderTitle";
            FreeStyleLevelHeaderTitle.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(FreeStyleLevelHeaderTitle);

            #endregion

            #region Actions

            // The image-only reference settings are built inline here, with the same values
            // ImageRestriction sets: Image class, BackwardDependentStrong, SelfExclude, AllowNone
            // false, AllowMissingObject false. There is no default argument;
            // DefaultSelectActionInComboImageResolver supplies one.
            PropDefinition SelectActionInComboImage = new PropDefinition("SelectActionInComboImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Actions");
            SelectActionInComboImage.DisplayName = "SelectActionInComboImage";
            KBObjectReferenceSettingsAttribute SelectActionInComboImageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            SelectActionInComboImageSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.BackwardDependentStrong;
            SelectActionInComboImageSettings.SelfExclude = true;
            SelectActionInComboImageSettings.AllowNone = false;
            SelectActionInComboImageSettings.AllowMissingObject = false;
            SelectActionInComboImage.Attributes = new Attribute[] { SelectActionInComboImageSettings };
            SelectActionInComboImage.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            props.Add(SelectActionInComboImage);

            PropDefinition SelectActionInComboTooltip = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            SelectActionInComboTooltip.DisplayName = "SelectActionInComboTooltip";
            props.Add(SelectActionInComboTooltip);

            // The default is false, while UXConfigurationDefaultResolver(false, false, true) makes
            // only the third position true.
            PropDefinition AddStartEndCaptionInComboActions = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            AddStartEndCaptionInComboActions.DisplayName = "Add Start/End Captions In Combo Actions";
            AddStartEndCaptionInComboActions.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            props.Add(AddStartEndCaptionInComboActions);

            // A fixed-list string with the default "AllSelectedRows"; the allowed values are
            // "OnlyVisibleRows" and "AllSelectedRows".
            PropDefinition RowSelectionScope = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            RowSelectionScope.DisplayName = "RowSelectionScope";
            RowSelectionScope.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            RowSelectionScope.Resolvers.Add(new BasicValuesResolver(new[] { "OnlyVisibleRows", "AllSelectedRows" }));
            props.Add(RowSelectionScope);

            PropDefinition ErrorMoreThanOneRowSelected = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            ErrorMoreThanOneRowSelected.DisplayName = "ErrorMoreThanOneRowSelected";
            props.Add(ErrorMoreThanOneRowSelected);

            PropDefinition ErrorNoneRowsSelected = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
            ErrorNoneRowsSelected.DisplayName = "ErrorNoneRowsSelected";
            props.Add(ErrorNoneRowsSelected);

            PropDefinition DefaultActionRefreshInGridValue = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
            DefaultActionRefreshInGridValue.DisplayName = "Default Action Refresh Grid Value";
            props.Add(DefaultActionRefreshInGridValue);

            // The stored default includes the surrounding double-quote characters,
            // "\"K2BT_AreYouSure\"". ConfirmOK and ConfirmCancel have defaults without quotes.
            PropDefinition ConfirmMessage = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
            ConfirmMessage.DisplayName = "ConfirmMessage";
            props.Add(ConfirmMessage);

            PropDefinition ConfirmOK = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
            ConfirmOK.DisplayName = "ConfirmOK";
            props.Add(ConfirmOK);

            // The default is null, and the class comes from the UX resolver:
            // "LanviRaButton_MainAction_Confirm" for the first two positions and "Button_Confirm"
            // for the third.
            PropDefinition ConfirmOKClass = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
            ConfirmOKClass.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            ConfirmOKClass.DisplayName = "ConfirmOKClass";
            props.Add(ConfirmOKClass);

            PropDefinition ConfirmCancel = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
            ConfirmCancel.DisplayName = "ConfirmCancel";
            props.Add(ConfirmCancel);

            // Three different candidates per position: "Button_Standard",
            // "LanviRaButton_GreyAction", "Button_Confirm".
            PropDefinition ConfirmCancelClass = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
            ConfirmCancelClass.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            ConfirmCancelClass.DisplayName = "ConfirmCancelClass";
            props.Add(ConfirmCancelClass);

            // The popup settings are a resize flag (true) and two integer sizes, 430 for height
            // and 650 for width. No unit is stated in this code.
            PropDefinition PopUpAutoresize = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            props.Add(PopUpAutoresize);

            PropDefinition PopUpHeight = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
            PopUpHeight.DisplayName = "PopUpHeight";
            props.Add(PopUpHeight);

            PropDefinition PopUpWidth = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
            PopUpWidth.DisplayName = "PopUpWidth";
            props.Add(PopUpWidth);

            // The constructor default is false, but UXConfigurationDefaultResolver(true, true,
            // false) makes the first two positions true. Which of the two applies for a given
            // model is decided by the resolver.
            PropDefinition HideSearchButton = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
            HideSearchButton.DisplayName = "Hide Search Button";
            HideSearchButton.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(HideSearchButton);

            // The constructor default is true, and the UX resolver also gives true, true, false,
            // so only the third position differs.
            PropDefinition ExecuteComboActionOnClick = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            ExecuteComboActionOnClick.DisplayName = "Execute Combo Action On Click";
            ExecuteComboActionOnClick.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(ExecuteComboActionOnClick);

            // Integer default 20 for the width of image action columns.
            PropDefinition ColumnWidthImage = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
            ColumnWidthImage.DisplayName = "ImageActionColumnWidth";
            props.Add(ColumnWidthImage);

            #endregion

            #region Report

            #region Title Font
            // The report fonts all default to new System.Drawing.Font instances in the
            // GenericMonospace family: title 26pt bold, NotAuthorized 20pt bold, and the four
            // column and field fonts 8pt, bold or regular. FontEditor and FontConverter are passed
            // as the editor and converter types for these values.
            PropDefinition Title = new PropDefinition("FontTitle", typeof(System.Drawing.Font), @"\General\Report", "Title Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 26f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            Title.DisplayName = "Title Font";
            props.Add(Title);
            #endregion

            #region NotAuthorized Font

            PropDefinition NotAuthorized = new PropDefinition("FontNotAuthorized", typeof(System.Drawing.Font), @"\General\Report", "NotAuthorized Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 20f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            NotAuthorized.DisplayName = "NotAuthorized Font";
            props.Add(NotAuthorized);

            #endregion

            #region Filter Desc Font

            PropDefinition FilterDesc = new PropDefinition("FontFilterDesc", typeof(System.Drawing.Font), @"\General\Report", "Filter Desc Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            FilterDesc.DisplayName = "Filter Desc Font";
            props.Add(FilterDesc);

            #endregion
            
            #region Filter Field Font

            PropDefinition FilterField = new PropDefinition("FontFilterField", typeof(System.Drawing.Font), @"\General\Report", "Filter Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            FilterField.DisplayName = "Filter Field Font";
            props.Add(FilterField);

            #endregion

            #region Columns Font
            PropDefinition Columns = new PropDefinition("FontColumns", typeof(System.Drawing.Font), @"\General\Report", "Columns Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8f, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            Columns.DisplayName = "Columns Font";
            props.Add(Columns);
            #endregion

            #region Row Field Font

            PropDefinition RowField = new PropDefinition("FontRowField", typeof(System.Drawing.Font), @"\General\Report", "Row Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            RowField.DisplayName = "Row Field Font";
            props.Add(RowField);

            #endregion

            #region NotAuthorizedToViewReport

            // A text setting with its own deeper category, General\Report\Label, and the default
            // "K2BT_NotAuthorizedToViewReport".
            PropDefinition NotAuthorizedToViewReport = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            NotAuthorizedToViewReport.DisplayName = "NotAuthorizedToViewReport";
            props.Add(NotAuthorizedToViewReport);

            #endregion

            #region SpaceBetweenColumns

            // Integer default 8 for the space between report columns.
            PropDefinition SpaceBetweenColumns = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
            SpaceBetweenColumns.DisplayName = "SpaceBetweenColumns";
            props.Add(SpaceBetweenColumns);

            #endregion

            #endregion

            #region Security

            // The two Security booleans both default to true.
            PropDefinition SetPermissionPrefixInAllObjects = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            SetPermissionPrefixInAllObjects.DisplayName = "SetPermissionPrefixInAllObjects";
            props.Add(SetPermissionPrefixInAllObjects);

            PropDefinition EntitySecurityNameAsPermissionPrefix = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            EntitySecurityNameAsPermissionPrefix.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            props.Add(EntitySecurityNameAsPermissionPrefix);

            #endregion

            #region Grid

            #region Allow Runtime Reordering

            // Uses the helper's Definition property, not PropertyDefinition as the other helpers
            // do, to register the column-reorder setting.
            props.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);
            #endregion

            // The key is "UseBaseTrn", not the local variable name, and the key is what readers
            // must pass.
            PropDefinition UseBaseTransaction = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
            UseBaseTransaction.DisplayName = "UseBaseTrn";
            props.Add(UseBaseTransaction);

            PropDefinition NoResultsLabel = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            NoResultsLabel.DisplayName = "NoResultsLabel";
            props.Add(NoResultsLabel);

            #region Record Count Caption

            // The description text comes from the Messages resources, not a literal, and the
            // default is "K2BT_RecordCountCaption".
            PropDefinition RecordCountCaption = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            RecordCountCaption.DisplayName = "RecordCountCaption";
            props.Add(RecordCountCaption);

            #endregion

            // The default is one comma-separated string of ten class names with no spaces. Nothing
            // here splits it into separate values.
            PropDefinition AvailableConditionalClasses = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            AvailableConditionalClasses.DisplayName = "AvailableConditionalClasses";
            props.Add(AvailableConditionalClasses);

            // The constructor default is true, and the resolver gives true, true, false.
            PropDefinition ShowActionsOnlyIfAvailable = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            ShowActionsOnlyIfAvailable.DisplayName = "ShowActionsOnlyIfAvailable";
            ShowActionsOnlyIfAvailable.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(ShowActionsOnlyIfAvailable);

            PropDefinition UsePagingBar = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            UsePagingBar.DisplayName = "UseGenexusPaging";
            props.Add(UsePagingBar);

            #endregion

            #region Universal Default Data Selector

            // A reference restricted to DataSelector objects with BackwardDependentStrong,
            // SelfExclude, and no empty value allowed. It has no default argument and no resolver.
            PropDefinition UniversalDefaultDataSelector = new PropDefinition("UniversalDefaultDataSelector", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters");
            UniversalDefaultDataSelector.DisplayName = "UniversalDefaultDataSelector";
            KBObjectReferenceSettingsAttribute DataSelectorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
            DataSelectorSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.BackwardDependentStrong;
            DataSelectorSettings.SelfExclude = true;
            DataSelectorSettings.AllowNone = false;
            DataSelectorSettings.AllowMissingObject = false;
            UniversalDefaultDataSelector.Attributes = new Attribute[] { DataSelectorSettings };
            props.Add(UniversalDefaultDataSelector);

            #endregion

            #region Clean Filters Action Behavior

            // An enum default of ResetFilters. IncludeCleanFiltersAction below defaults to false,
            // so the clean-filters action is off until set.
            PropDefinition CleanFiltersActionBehavior = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            CleanFiltersActionBehavior.DisplayName = "CleanFiltersActionBehavior";
            props.Add(CleanFiltersActionBehavior);

            #endregion

            #region Include Clean Filters action

            PropDefinition IncludeCleanFiltersAction = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            IncludeCleanFiltersAction.DisplayName = "IncludeCleanFiltersAction";
            props.Add(IncludeCleanFiltersAction);

            #endregion

            #region User Feedback

            // The key is "GenerateMessageQueueDisplayCode". The constructor default is true, and
            // the UX resolver gives true, true, false.
            PropDefinition GenerateMQDisplayCode = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
            GenerateMQDisplayCode.DisplayName = "GenerateMessageQueueDisplayCode";
            GenerateMQDisplayCode.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(GenerateMQDisplayCode);

            #endregion

            #region Responsive Web Design

            // The key is "UseNewPagination", while the display name reads "UsePaginationBar". Code
            // must use the key.
            PropDefinition UseNewPagination = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            UseNewPagination.DisplayName = "UsePaginationBar";
            UseNewPagination.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(UseNewPagination);

            // The key is "PageLastCaption", and its default is the HTML entity text "&laquo;".
            // Both caption settings get PaginationBarVisibleResolver.
            PropDefinition GridPageLast = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            GridPageLast.Resolvers.Add(new PaginationBarVisibleResolver());
            GridPageLast.DisplayName = "Page Previous Caption";
            props.Add(GridPageLast);

            PropDefinition GridPageNext = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            GridPageNext.DisplayName = "Page Next Caption";
            GridPageNext.Resolvers.Add(new PaginationBarVisibleResolver());
            props.Add(GridPageNext);

            PropDefinition HidePagingBarIfOnePage = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            props.Add(HidePagingBarIfOnePage);

            #endregion

            #region Grid User Experience

            // The rows-per-page caption defaults to "K2BT_RowsPerPage".
            PropDefinition RowsPerPage = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            RowsPerPage.DisplayName = "RowsPerPage";
            props.Add(RowsPerPage);

            #region Freeze Column Titles

            // The default is Runtime. The description states the rule for the grid-level property:
            // Runtime falls back to Never when the grid has Generate Grid Settings = False.
            PropDefinition FreezeColumnTitles = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            FreezeColumnTitles.DisplayName = "Freeze Column Titles";
            props.Add(FreezeColumnTitles);
            #endregion

            #region HorizontalScroll

            // An enum default of HorizontalScrollEnum.Unset.
            PropDefinition HorizontalScroll = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), @"\General\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            HorizontalScroll.DisplayName = "Horizontal Scroll";
            props.Add(HorizontalScroll);
            #endregion

            #region Persist Selected Rows
            PropDefinition PersistSelectedRows = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            PersistSelectedRows.DisplayName = "PersistSelectedRows";
            props.Add(PersistSelectedRows);
            #endregion

            // Three class-name settings with plain defaults; the keys differ slightly from the
            // variable names, for example "CheckAllAndGridContainerClass".
            PropDefinition CheckBoxColumnClass = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            CheckBoxColumnClass.DisplayName = "CheckBox Column Class";
            props.Add(CheckBoxColumnClass);

            PropDefinition GridCheckAllClass = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            GridCheckAllClass.DisplayName = "Check All Class";
            props.Add(GridCheckAllClass);

            PropDefinition GridCheckAllAndGridContainerClass = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            GridCheckAllAndGridContainerClass.DisplayName = "Check All And Grid Container Class";
            props.Add(GridCheckAllAndGridContainerClass);

            #endregion

            #region Grid Settings

            // The constructor default is true, and UXConfigurationDefaultResolver(true, true,
            // false) gives false only for the third position.
            PropDefinition GenerateGridSettings = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            GenerateGridSettings.DisplayName = "GenerateGridSettings";
            GenerateGridSettings.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(GenerateGridSettings);

            // No default argument is given; GridSettingsLabelresolver supplies the title.
            PropDefinition GridSettingsLabel = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            GridSettingsLabel.DisplayName = "GridSettingsLabel";
            GridSettingsLabel.Resolvers.Add(new GridSettingsLabelresolver());
            props.Add(GridSettingsLabel);

            // No default argument is given. The UX resolver gives an empty string for the first
            // and third positions and the HTML character reference "&#x25BC;" for the second.
            PropDefinition GridSettingsExpandSymbol = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            GridSettingsExpandSymbol.DisplayName = "GridSettingsExpandSymbol";
            GridSettingsExpandSymbol.Resolvers.Add(new UXConfigurationDefaultResolver(string.Empty, "&#x25BC;", string.Empty));
            props.Add(GridSettingsExpandSymbol);

            #endregion

            #region No Skip Responsive Sizes Default

            // The key is "NoSkipResponsiveSizesDefault", held in a variable with another name. The
            // default is set through the DefaultValue property after construction rather than as a
            // constructor argument.
            PropDefinition HidePagesNumbers = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
            HidePagesNumbers.DisplayName = "No Skip Responsive Sizes Default";
            HidePagesNumbers.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            props.Add(HidePagesNumbers);

            #endregion

            #region Advanced Filters

            #region Generate Collapsible Advanced Filters

            // The Advanced Filters settings use the category "Grid\Advanced Filters". Collapsible
            // generation defaults to false.
            PropDefinition GenerateCollapsibleAdvancedFilters = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            GenerateCollapsibleAdvancedFilters.DisplayName = "Generate Collapsible Advanced Filters";
            props.Add(GenerateCollapsibleAdvancedFilters);

            #endregion

            // The start state defaults to OpenIfInUse.
            // CollapsibleAdvancedFiltersStartStateVisibleResolver is attached to it.
            PropDefinition CollapsibleAdvancedFiltersStartState = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            CollapsibleAdvancedFiltersStartState.DisplayName = "Collapsible Advanced Filters Start State";
            CollapsibleAdvancedFiltersStartState.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            props.Add(CollapsibleAdvancedFiltersStartState);

            #region Title

            // The description argument is null, and the default text is
            // "K2BT_AdvancedFiltersTitle".
            PropDefinition AdvancedFiltersTitle = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            AdvancedFiltersTitle.DisplayName = "Advanced Filters Title";
            props.Add(AdvancedFiltersTitle);

            #endregion
            #region Empty State Text

            PropDefinition AdvancedFiltersEmptyStateText = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            AdvancedFiltersEmptyStateText.DisplayName = "Advanced Filters Empty State Text";
            props.Add(AdvancedFiltersEmptyStateText);

            #endregion
            #region Group Class

            // The class settings in this group set DefaultValue after construction, and the empty
            // description is passed in the constructor.
            PropDefinition AdvancedFilterGroupClass = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
            AdvancedFilterGroupClass.DefaultValue = "Group_AdvancedFilters";
            props.Add(AdvancedFilterGroupClass);

            #endregion
            #region Empty State Class

            PropDefinition AdvancedFiltersEmptyStateClass = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
            AdvancedFiltersEmptyStateClass.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            props.Add(AdvancedFiltersEmptyStateClass);

            #endregion
            #region Advanced Filter Row Class

            PropDefinition AdvancedFilterRowClass = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
            AdvancedFilterRowClass.DefaultValue = "LanviRa_AdvancedFilterRow";
            props.Add(AdvancedFilterRowClass);

            #endregion
            #region Combo Class

            PropDefinition AdvancedFilterComboClass = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
            AdvancedFilterComboClass.DefaultValue = "LanviRa_FilterOptionCombo";
            props.Add(AdvancedFilterComboClass);

            #endregion
            #region Combo Empty Item Text

            PropDefinition AdvancedFilterComboEmptyItemText = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            props.Add(AdvancedFilterComboEmptyItemText);

            #endregion

            #region Add Filter Action Caption

            PropDefinition AddFilterActionCaption = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(AddFilterActionCaption);

            #endregion

            #region Add Filter Action Image

            // An image reference with the inline image-only settings and no resolver or default.
            // RemoveFilterActionImage below has the same settings plus a default resolver.
            PropDefinition AddFilterActionImage = new PropDefinition("AddFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"Grid\Advanced Filters");
            KBObjectReferenceSettingsAttribute AddFilterActionImageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            AddFilterActionImageSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.BackwardDependentStrong;
            AddFilterActionImageSettings.SelfExclude = true;
            AddFilterActionImageSettings.AllowNone = false;
            AddFilterActionImageSettings.AllowMissingObject = false;
            AddFilterActionImage.Attributes = new Attribute[] { AddFilterActionImageSettings };
            props.Add(AddFilterActionImage);

            #endregion

            #region Add Filter Action Class

            PropDefinition AddFilterActionClass = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            AddFilterActionClass.DefaultValue = "LanviRaButton_FlatAction";
            props.Add(AddFilterActionClass);

            #endregion

            #region Add Filter Action Tooltip

            PropDefinition AddFilterActionTooltip = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(AddFilterActionTooltip);

            #endregion

            #region Add Filter Action Alternate Text

            // No default argument; AddFilterActionAlternateTextResolver supplies the value.
            PropDefinition AddFilterActionAlternateText = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            AddFilterActionAlternateText.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            props.Add(AddFilterActionAlternateText);

            #endregion

            #region Remove Filter Action Caption

            PropDefinition RemoveFilterActionCaption = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, @"K2BT_AdvancedFiltersRemove");
            props.Add(RemoveFilterActionCaption);

            #endregion

            #region Remove Filter Action Image

            PropDefinition RemoveFilterActionImage = new PropDefinition("RemoveFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"Grid\Advanced Filters");
            KBObjectReferenceSettingsAttribute RemoveFilterActionImageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            RemoveFilterActionImageSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.BackwardDependentStrong;
            RemoveFilterActionImageSettings.SelfExclude = true;
            RemoveFilterActionImageSettings.AllowNone = false;
            RemoveFilterActionImageSettings.AllowMissingObject = false;
            RemoveFilterActionImage.Attributes = new Attribute[] { RemoveFilterActionImageSettings };
            // The only difference from AddFilterActionImage is this default resolver.
            RemoveFilterActionImage.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            props.Add(RemoveFilterActionImage);

            #endregion

            #region Remove Filter Action Class

            PropDefinition RemoveFilterActionClass = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            RemoveFilterActionClass.DefaultValue = "Image_Action";
            props.Add(RemoveFilterActionClass);

            #endregion

            #region Remove Filter Action Tooltip

            PropDefinition RemoveFilterActionTooltip = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, @"K2BT_AdvancedFiltersRemove");
            props.Add(RemoveFilterActionTooltip);

            #endregion

            #region Remove Filter Action Alternate Text

            // Mirrors AddFilterActionAlternateText, with its own resolver.
            PropDefinition RemoveFilterActionAlternateText = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            RemoveFilterActionAlternateText.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            props.Add(RemoveFilterActionAlternateText);

            #endregion

            #endregion

            #region Multiple Filter Type

            #region Filter

            // The one category path shared by every multiple-combo definition below, so the whole
            // group moves with one edit.
            string multipleComboCategory = @"Grid\Filters\MultipleFilters\MultipleCombo";

            // Integer default 3 for the summary's maximum of visible items.
            PropDefinition MultipleFiltersComboSummaryMaxVisibleItems = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleComboCategory, "", 3);
            MultipleFiltersComboSummaryMaxVisibleItems.DisplayName = "Summary Max Visible Items";
            props.Add(MultipleFiltersComboSummaryMaxVisibleItems);

            PropDefinition MultipleFiltersComboAllowSearchInList = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleComboCategory, "", true);
            MultipleFiltersComboAllowSearchInList.DisplayName = "Allow Search In List";
            props.Add(MultipleFiltersComboAllowSearchInList);

            PropDefinition MultipleFiltersComboSearchInListInviteMessage = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleComboCategory, "");
            MultipleFiltersComboSearchInListInviteMessage.DisplayName = "Search In List Invite Message";
            MultipleFiltersComboSearchInListInviteMessage.Resolvers.Add(new LanguageStringResolver("", "", ""));
            props.Add(MultipleFiltersComboSearchInListInviteMessage);

            PropDefinition MultipleFiltersComboGenerateClearSelectionAction = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleComboCategory, "", true);
            MultipleFiltersComboGenerateClearSelectionAction.DisplayName = "Generate Clear Selection Action";
            props.Add(MultipleFiltersComboGenerateClearSelectionAction);

            PropDefinition MultipleFiltersComboGenerateClearSelectionActionCaption = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleComboCategory, null, "K2BT_ClearMultipleFilterSelection");
            MultipleFiltersComboGenerateClearSelectionActionCaption.DisplayName = "Clear Selection Action Caption";
            props.Add(MultipleFiltersComboGenerateClearSelectionActionCaption);

            // The key is "MultipleFiltersGenerateClearSelectionActionImage". The alternate-text
            // resolver further down names this exact key, so the two strings must change together.
            // ImageRestriction sets its reference rules.
            PropDefinition MultipleFiltersComboGenerateClearSelectionActionImage = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), multipleComboCategory, "", null);
            MultipleFiltersComboGenerateClearSelectionActionImage.DisplayName = "Clear Selection Action Image";
            ImageRestriction(MultipleFiltersComboGenerateClearSelectionActionImage);
            props.Add(MultipleFiltersComboGenerateClearSelectionActionImage);

            PropDefinition MultipleFiltersComboGenerateClearSelectionActionClass = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleComboCategory, "", @"LanviRaButton_FlatAction");
            MultipleFiltersComboGenerateClearSelectionActionClass.DisplayName = "Clear Selection Action Class";
            props.Add(MultipleFiltersComboGenerateClearSelectionActionClass);

            PropDefinition MultipleFiltersComboGenerateClearSelectionActionTooltip = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleComboCategory, null, "K2BT_ClearMultipleFilterSelection");
            MultipleFiltersComboGenerateClearSelectionActionTooltip.DisplayName = "Clear Selection Action Tooltip";
            props.Add(MultipleFiltersComboGenerateClearSelectionActionTooltip);

            PropDefinition MultipleFiltersComboGenerateClearSelectionActionAlternateText = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleComboCategory, null, "K2BT_ClearMultipleFilterSelection");
            MultipleFiltersComboGenerateClearSelectionActionAlternateText.DisplayName = "Clear Selection Action Alternate Text";
            // ObjectReferenceNotNullVisibleResolver is given the image property's key by string,
            // which links this text setting to whether that reference holds a value.
            MultipleFiltersComboGenerateClearSelectionActionAlternateText.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            props.Add(MultipleFiltersComboGenerateClearSelectionActionAlternateText);

            PropDefinition MultipleFiltersComboExpandLabelCaption = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleComboCategory, "", "&#x25BC");
            MultipleFiltersComboExpandLabelCaption.DisplayName = "Expand Label Caption";
            props.Add(MultipleFiltersComboExpandLabelCaption);

            // The multiple-combo class-name settings below each carry a plain string default and
            // no resolver.
            PropDefinition MultipleFiltersComboMainTableClass = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleComboCategory, "", "LanviRaTable_MultipleComboMainTable");
            MultipleFiltersComboMainTableClass.DisplayName = "Main Table Class";
            props.Add(MultipleFiltersComboMainTableClass);

            PropDefinition MultipleFiltersComboTableClass = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleComboCategory, "", "LanviRaTable_MultipleComboContainer");
            MultipleFiltersComboTableClass.DisplayName = "Table Container Class";
            props.Add(MultipleFiltersComboTableClass);

            PropDefinition MultipleFiltersComboTableFilterTitleClass = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleComboCategory, "", "K2BT_MultipleComboFilterContainer");
            MultipleFiltersComboTableFilterTitleClass.DisplayName = "Table Filter Title Class";
            props.Add(MultipleFiltersComboTableFilterTitleClass);

            PropDefinition MultipleFiltersComboTitleClass = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleComboCategory, "", "LanviRaTextBlock_MultipleComboTitle");
            MultipleFiltersComboTitleClass.DisplayName = "Combo Title Class";
            props.Add(MultipleFiltersComboTitleClass);

            PropDefinition MultipleFiltersComboListContainerClass = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleComboCategory, "", "LanviRaMultipleFilterListContainer");
            MultipleFiltersComboListContainerClass.DisplayName = "List Container Class";
            props.Add(MultipleFiltersComboListContainerClass);

            PropDefinition MultipleFiltersComboListFilterVariableClass = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleComboCategory, "", "LanviRa_FilterAttributeInCombo");
            MultipleFiltersComboListFilterVariableClass.DisplayName = "List Filter Variable Class";
            props.Add(MultipleFiltersComboListFilterVariableClass);

            PropDefinition MultipleFiltersComboGridClass = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleComboCategory, "", "FreeStyleGrid_WPB");
            MultipleFiltersComboGridClass.DisplayName = "Grid Class";
            props.Add(MultipleFiltersComboGridClass);

            // A class-name setting whose default is null, unlike its neighbours.
            PropDefinition MultipleFiltersComboTableSelectedItemsContainerClass = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleComboCategory, "", null);
            MultipleFiltersComboTableSelectedItemsContainerClass.DisplayName = "Table Items To Select Class";
            props.Add(MultipleFiltersComboTableSelectedItemsContainerClass);

            PropDefinition MultipleFiltersComboLabelItemToSelectClass = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleComboCategory, "", "AttributeInMultipleCombo_Filter");
            MultipleFiltersComboLabelItemToSelectClass.DisplayName = "Label Item To Select Class";
            props.Add(MultipleFiltersComboLabelItemToSelectClass);

            #endregion

            #region Tags

            // The shared category path for the tags-collection settings.
            string tagsCategory = @"Grid\Filters\MultipleFilters\TagsCollection";

            PropDefinition MultipleFiltersTagsInviteMessage = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), tagsCategory, null, "K2BT_MultipleFilterSelect");
            MultipleFiltersTagsInviteMessage.DisplayName = "Filter Invite Message";
            props.Add(MultipleFiltersTagsInviteMessage);

            // Integer default 2 for the number of tag columns.
            PropDefinition MultipleFiltersTagsColumns = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), tagsCategory, "", 2);
            MultipleFiltersTagsColumns.DisplayName = "Tags Columns";
            props.Add(MultipleFiltersTagsColumns);

            PropDefinition AddMultipleFilterTagsActionCaption = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), tagsCategory, null, "K2BT_MultipleFilterAdd");
            AddMultipleFilterTagsActionCaption.DisplayName = "Add Tag Action Caption";
            props.Add(AddMultipleFilterTagsActionCaption);

            // The key is "AddMultipleFilterTagsActionImage", held in a variable with a different
            // name. ObjectReferenceNotNullVisibleResolver for the add-tag alternate text refers to
            // this key.
            PropDefinition MultipleFiltersTagsSeparatorImage = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), tagsCategory, "", null);
            MultipleFiltersTagsSeparatorImage.DisplayName = "Add Tag Action Image";
            ImageRestriction(MultipleFiltersTagsSeparatorImage);
            props.Add(MultipleFiltersTagsSeparatorImage);

            PropDefinition MultipleFiltersTagsSeparatorClass = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), tagsCategory, "", @"LanviRaButton_FlatAction");
            MultipleFiltersTagsSeparatorClass.DisplayName = "Add Tag Action Class";
            props.Add(MultipleFiltersTagsSeparatorClass);

            PropDefinition AddMultipleFilterTagsActionTooltip = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), tagsCategory, "K2BT_MultipleFilterAdd");
            AddMultipleFilterTagsActionTooltip.DisplayName = "Add Tag Action Tooltip";
            props.Add(AddMultipleFilterTagsActionTooltip);

            PropDefinition AddMultipleFilterTagsActionAlternateText = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), tagsCategory, "");
            AddMultipleFilterTagsActionAlternateText.DisplayName = "Add Tag Action AlternateText";
            // Ties the alternate text to the add-tag image key above, by string.
            AddMultipleFilterTagsActionAlternateText.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            props.Add(AddMultipleFilterTagsActionAlternateText);

            PropDefinition RemoveMultipleFilterTagsActionCaption = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), tagsCategory, "", "");
            RemoveMultipleFilterTagsActionCaption.DisplayName = "Remove Tag Action Caption";
            props.Add(RemoveMultipleFilterTagsActionCaption);

            // Image-restricted reference. DefaultImageResolver("K2BActionTagRemove") supplies its
            // value, and the remove alternate text below refers to this key.
            PropDefinition RemoveMultipleFilterTagsActionImage = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), tagsCategory, "", "");
            RemoveMultipleFilterTagsActionImage.DisplayName = "Remove Tag Action Image";
            ImageRestriction(RemoveMultipleFilterTagsActionImage);
            RemoveMultipleFilterTagsActionImage.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            props.Add(RemoveMultipleFilterTagsActionImage);

            PropDefinition RemoveMultipleFilterTagsActionClass = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), tagsCategory, "", "LanviRaTagAction_Remove");
            RemoveMultipleFilterTagsActionClass.DisplayName = "Remove Tag Action Class";
            props.Add(RemoveMultipleFilterTagsActionClass);

            PropDefinition RemoveMultipleFilterTagsActionTooltip = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), tagsCategory, null, "K2BT_MultipleFilterRemove");
            RemoveMultipleFilterTagsActionTooltip.DisplayName = "Remove Tag Action Tooltip";
            props.Add(RemoveMultipleFilterTagsActionTooltip);

            PropDefinition RemoveMultipleFilterTagsActionAlternateText = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), tagsCategory, null, "K2BT_MultipleFilterRemove");
            RemoveMultipleFilterTagsActionAlternateText.DisplayName = "Remove Tag Action AlternateText";
            // Ties the alternate text to "RemoveMultipleFilterTagsActionImage", by string.
            RemoveMultipleFilterTagsActionAlternateText.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            props.Add(RemoveMultipleFilterTagsActionAlternateText);

            // The default holds two class names separated by a space.
            PropDefinition MultipleFiltersTagsTableContainerClass = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), tagsCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            MultipleFiltersTagsTableContainerClass.DisplayName = "Table Container Class";
            props.Add(MultipleFiltersTagsTableContainerClass);

            PropDefinition MultipleFiltersTagsGridContainerClass = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), tagsCategory, "", null);
            MultipleFiltersTagsGridContainerClass.DisplayName = "Table Grid Container Class";
            props.Add(MultipleFiltersTagsGridContainerClass);

            PropDefinition MultipleFiltersTagsGridClass = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), tagsCategory, "", "FreeStyleGrid");
            MultipleFiltersTagsGridClass.DisplayName = "Grid Class";
            props.Add(MultipleFiltersTagsGridClass);

            PropDefinition MultipleFiltersTagsResponsiveTableInsideGridClass = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), tagsCategory, "", "LanviRaTagsCollectionContainer");
            MultipleFiltersTagsResponsiveTableInsideGridClass.DisplayName = "Responsive Table Inside Grid Class";
            props.Add(MultipleFiltersTagsResponsiveTableInsideGridClass);

            PropDefinition MultipleFiltersTagsTableAllItemsClass = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), tagsCategory, "", null);
            MultipleFiltersTagsTableAllItemsClass.DisplayName = "Table All Items Class";
            props.Add(MultipleFiltersTagsTableAllItemsClass);

            PropDefinition TablePatternFiltersTitleTableSelectedItemsContainerClass = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), tagsCategory, "", "LanviRaTable_FilterTag");
            TablePatternFiltersTitleTableSelectedItemsContainerClass.DisplayName = "Table Selected Items Container Class";
            props.Add(TablePatternFiltersTitleTableSelectedItemsContainerClass);

            PropDefinition MultipleFiltersTagsSelectedDescriptionVariableClass = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), tagsCategory, "", "LanviRaAttribute_TagDescription");
            MultipleFiltersTagsSelectedDescriptionVariableClass.DisplayName = "Selected Description Variable Class";
            props.Add(MultipleFiltersTagsSelectedDescriptionVariableClass);

            PropDefinition MultipleFiltersTagsInvisibleSelectedValueClass = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), tagsCategory, "", "LanviRaAttribute_Invisible");
            MultipleFiltersTagsInvisibleSelectedValueClass.DisplayName = "Invisible Selected Value Class";
            props.Add(MultipleFiltersTagsInvisibleSelectedValueClass);

            PropDefinition MultipleFiltersTagsItemsToSelectClass = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), tagsCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
            MultipleFiltersTagsItemsToSelectClass.DisplayName = "Items To Select Class";
            props.Add(MultipleFiltersTagsItemsToSelectClass);

            PropDefinition MultipleFiltersTagsVariableClass = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), tagsCategory, "", "LanviRaAttribute_BorderlessFilter");
            MultipleFiltersTagsVariableClass.DisplayName = "Tags Variable Class";
            props.Add(MultipleFiltersTagsVariableClass);

            #endregion

            #endregion

            #region Date Range Filters

            #region Generate Date Range Filters

            // The key is "UseDateRangeFiltersInGridGeneration"; date range filters default to
            // true.
            PropDefinition GenerateDateRangeFilters = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
            GenerateDateRangeFilters.DisplayName = "Use Date Range Filters In Grid Generation";
            props.Add(GenerateDateRangeFilters);

            #endregion

            #region Default Semantic Date Ranges

            // A collection-typed setting. EditorTypeName is a type name held as a string, so
            // nothing in this code checks that it exists. The LanguageStringResolver receives the
            // Spanish, English and Portuguese resource values in that order, which is the argument
            // order every LanguageStringResolver here uses.
            PropDefinition DefaultSemanticDateRanges = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
            DefaultSemanticDateRanges.DisplayName = "Default Semantic Date Ranges";
            DefaultSemanticDateRanges.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            DefaultSemanticDateRanges.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            props.Add(DefaultSemanticDateRanges);

            #endregion

            #region CSS Classes

            #region Table Filter Title Class

            // Class-name defaults for the date range layout. The manual-definition table class
            // defaults to an empty string.
            PropDefinition DateRangeFilterMainTableClass = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            DateRangeFilterMainTableClass.DisplayName = "Main Table Class";
            props.Add(DateRangeFilterMainTableClass);

            #endregion

            #region Manual Definition Table Class

            PropDefinition DateRangeFilterManualDefinitionTableClass = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
            DateRangeFilterManualDefinitionTableClass.DisplayName = "Manual Definition Table Class";
            props.Add(DateRangeFilterManualDefinitionTableClass);

            #endregion

            #region Separator Class

            PropDefinition DateRangeSeparatorClass = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
            DateRangeSeparatorClass.DisplayName = "Separator Class";
            props.Add(DateRangeSeparatorClass);

            #endregion

            #endregion

            #region Separator Text

            // The default separator text is "-".
            PropDefinition DateRangeSeparatorText = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
            DateRangeSeparatorText.DisplayName = "Separator Text";
            props.Add(DateRangeSeparatorText);

            #endregion

            #region Manual Definition Option Text

            PropDefinition DateRangeManualDefinitionOptionText = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
            DateRangeManualDefinitionOptionText.DisplayName = "Manual Definition Option Text";
            props.Add(DateRangeManualDefinitionOptionText);

            #endregion

            #region Single table filter in manual custom date range
            // Manual date-range defaults are expression text in lower case, "serverdate() - 30"
            // and "servernow()". They are not parsed here.
            PropDefinition DateRangeManualDefinitionDefaultDateFrom = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            DateRangeManualDefinitionDefaultDateFrom.DisplayName = "Manual Definition Default Date From";
            props.Add(DateRangeManualDefinitionDefaultDateFrom);

            PropDefinition DateRangeManualDefinitionDefaultDateTo = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            DateRangeManualDefinitionDefaultDateTo.DisplayName = "Manual Definition Default Date To";
            props.Add(DateRangeManualDefinitionDefaultDateTo);
            #endregion

            #region Manual Input Type

            // The default is OneField. The Description records that this default is ignored for
            // DateTime or list filters.
            PropDefinition DateRangeFilterManualInputType = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            DateRangeFilterManualInputType.DisplayName = "Manual Input Type";
            DateRangeFilterManualInputType.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            props.Add(DateRangeFilterManualInputType);

            #endregion

            #endregion Date Range Filters

            #region Orders

            // The server-side header sorting flag defaults to true.
            PropDefinition GenerateColumnHeaderSortingInServer = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            GenerateColumnHeaderSortingInServer.DisplayName = "GenerateColumnHeaderSortingInServer";
            props.Add(GenerateColumnHeaderSortingInServer);

            #region Show Order By Combo Only If Compound Orders
            // The default is false, so the order combo is shown only when compound orders exist,
            // per the description.
            PropDefinition ShowOrderByWhenOnlySimpleOrders = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            ShowOrderByWhenOnlySimpleOrders.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            props.Add(ShowOrderByWhenOnlySimpleOrders);
            #endregion

            #region Activate Sortable Grids (Client Sorting)
            // The key is spelled "ActivateSortablePropery", and readers must use it exactly.
            // ActivateSortablePropertyVisibleResolver is attached, and the default is false.
            PropDefinition ActivateSortablePropery = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            ActivateSortablePropery.DisplayName = "Activate Sortable Grids (Client Sorting)";
            ActivateSortablePropery.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            props.Add(ActivateSortablePropery);
            #endregion

            #region Checkbox Descriptions

            // The category is "Labels" alone. The defaults are "GXM_Yes" and "GXM_No", which are
            // used for checked and unchecked checkbox values.
            PropDefinition CheckBoxCheckedDescription = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            props.Add(CheckBoxCheckedDescription);

            // The key is "CheckBoxUnchedkedDescription", spelled as written here, and any reader
            // must use this exact string.
            PropDefinition CheckBoxUncheckedDescription = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            props.Add(CheckBoxUncheckedDescription);

            #endregion

            #region Number order ascending caption

            // The order captions hold the placeholder <AttDescription> per their descriptions. The
            // six captions split by numeric, character and date types, each with an ascending and
            // a descending default.
            PropDefinition NumericAscendingOrderCaption = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(NumericAscendingOrderCaption);

            #endregion

            #region Numeric order descending caption

            PropDefinition NumericDescendingOrderCaption = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", @"K2BT_NumericOrderDesc");
            props.Add(NumericDescendingOrderCaption);
            #endregion

            #region Character order ascending caption

            PropDefinition CharacterAscendingOrderCaption = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            props.Add(CharacterAscendingOrderCaption);
            #endregion

            #region Character order descending caption

            PropDefinition CharacterDescendingOrderCaption = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(CharacterDescendingOrderCaption);
            #endregion

            #region Date order ascending caption

            PropDefinition DateAscendingOrderCaption = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            props.Add(DateAscendingOrderCaption);
            #endregion

            #region Date order descending caption

            PropDefinition DateDescendingOrderCaption = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            props.Add(DateDescendingOrderCaption);
            #endregion

            #region Other types order ascending caption

            // The captions for other types reuse the defaults "K2BT_NumericOrderAsc" for ascending
            // and "K2BT_CharacterOrderDesc" for descending.
            PropDefinition OtherTypeAscendingOrderCaption = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(OtherTypeAscendingOrderCaption);
            #endregion

            #region Other types order descending caption
            PropDefinition OtherTypeDescendingOrderCaption = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(OtherTypeDescendingOrderCaption);
            #endregion

            #endregion

            #region Generate List Programs

            // Empty category and description, with no default; GenerateListProgramsResolver
            // supplies the value.
            PropDefinition GenerateListPrograms = new PropDefinition("GenerateListPrograms", typeof(bool), @"", "");
            GenerateListPrograms.Resolvers.Add(new GenerateListProgramsResolver());
            props.Add(GenerateListPrograms);

            #endregion

            #region GenericFilterStringSearchTemplate

            // The default template wraps the variable in "%" on both sides with string
            // concatenation, unlike the plain StringSearch template in General\Filters.
            PropDefinition GenericFilterStringSearchTemplate = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), @"Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            props.Add(GenericFilterStringSearchTemplate);

            #endregion

            #region Overflow Menu Position

            // Registers the definition behind the instance property OverflowMenuPosition.
            props.Add(OverflowMenuPositionProperty.Instance.Definition);

            #endregion

            #region Hidden Object Properties

            // Looks up the inherited "Name" and "Description" definitions, which exist only
            // because base.ExtendObjectPropertyDefinition ran first. It adds InvisibleResolver to
            // each.
            props.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            props.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());

            #endregion
        }

		public string GetSmoothUXValue()
		{
			// Reads "WebUserExperience" as a WebUserExperience_Enum. It returns "SMOOTH" only for
			// Smooth and "COMPATIBLE" for any other value.
			return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE";
		}

		public bool HasSmoothUX()
		{
			// True only when GetSmoothUXValue gives "SMOOTH", that is, when the stored experience
			// is Smooth.
			return GetSmoothUXValue() == "SMOOTH";
		}

		#region Image Restriction UDP's
		/// <summary>
		/// Defines the behaviour for image objects for <see cref="Property"/>
		/// </summary>
		/// <param name="definition">Property or UDP</param>
		public void ImageRestriction(PropDefinition definition)
		{
			// Builds reference settings for Image objects: BackwardDependentStrong reference,
			// SelfExclude true, no empty value, no missing object. It then replaces the
			// definition's Attributes with just these settings. Callers such as the Appearance and
			// tag image definitions call it before adding resolvers, which it does not touch.
			KBObjectReferenceSettingsAttribute settings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
			settings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.BackwardDependentStrong;
			settings.SelfExclude = true;
			settings.AllowNone = false;
			settings.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { settings };
		}
		#endregion

        /// <summary>
        /// The cache behaviour used by the static instance field. Its Get turns a model into that
        /// model's settings object.
        /// </summary>
        private class settings : LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings>
        {
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings generalSettings = null;
                // Finds the key of the object stored under the fixed GUID. A null key means no
                // such object is stored in this model.
                EntityKey key = KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID);
                if (key != null)
                    generalSettings = KBObject.Get(model, key) as K2BGeneralSettings;

                // When nothing usable was found, a new K2BGeneralSettings for the model is
                // returned. It is not saved here, so a later call with no saved object builds
                // another new one.
                if (generalSettings == null)
                    return new K2BGeneralSettings(model);

                // A loaded object whose Guid differs from the fixed GUID gets the fixed value
                // assigned, so later GetKey lookups by that GUID find it.
                if (!generalSettings.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
                {
                    generalSettings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;

                    // Saving depends on the KB's design model version. A null version counts as
                    // not frozen, so a missing version still saves.
                    KBVersion version = model.KB.DesignModel.KBVersion;
                    bool isFrozen = version != null && version.IsFrozen;
                    if (!isFrozen)
                    {
                        KBObjectSavePreferences preferences = new KBObjectSavePreferences();
                        // ForceSave is set on the save preferences. When the version is frozen,
                        // the Guid change stays in memory only.
                        preferences.ForceSave = true;
                        generalSettings.Save(preferences);
                    }
                }

                // The returned object is either the loaded one, possibly with its Guid corrected,
                // or reached through the earlier return of a new object.
                return generalSettings;
            }
        }
	}
}

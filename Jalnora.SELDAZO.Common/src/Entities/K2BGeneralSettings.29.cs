/*
 * Defines the knowledge-base object that holds a model's general pattern settings, and the static
 * accessors the rest of the code uses to read and write them. Every static property goes through
 * Instance, the cached object of the current context model, and reads or writes by a string key,
 * so each key must match a name registered in ExtendObjectPropertyDefinition.
 * GetK2BGeneralSettings serves other models through the nested settings.Get from the other part of
 * this partial class. ExtendObjectPropertyDefinition declares each property's type, category path,
 * default and resolvers, and GetSmoothUXValue and HasSmoothUX interpret the stored web user
 * experience.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Properties.MODEL;
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using System.Drawing;
using Jalnora.SELDAZO.Common.Utils;

namespace Jalnora.SELDAZO.Common.Entities
{

	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (Jalnora.Architecture.Common.ObjectTypeFlags)31)]
	[System.Runtime.InteropServices.GuidAttribute("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Fixed identity the settings object is looked up by and normalized to. settings.Get finds
		/// the object's key from this GUID, and when a loaded object carries a different Guid it
		/// overwrites it with this one and saves. It is separate from the type GUID in the
		/// attribute on the class.
		/// </summary>
		internal static readonly System.Guid _GeneralSettingsObjectGUID = new System.Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// Single cache shared by every static accessor. The private nested settings class supplies
		/// the Get that loads, creates or repairs the object for a model.
		/// </summary>
		private static readonly SingleInstanceObject<K2BGeneralSettings> instance = new K2BGeneralSettings.settings();

		/// <summary>
		/// Hands out the cache object itself rather than a settings instance, so callers can reach
		/// the cache's own members instead of the static shortcuts below.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			get { return K2BGeneralSettings.instance; }
		}

		/// <summary>
		/// Settings object of the current context model, taken from the cache. Every static
		/// property of this class reads and writes through it, never through a model passed in by a
		/// caller.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			get { return K2BGeneralSettings.instance.Instance; }
		}

		/// <summary>
		/// Returns the cached Instance when the model is the context model. Any other model goes
		/// through settings.Get, which looks the object up again on each call and may create a new
		/// instance or save a GUID correction. Code working on another model must use this method,
		/// because the static properties always target the context model.
		/// </summary>
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			if (model == Context.Model)
				return K2BGeneralSettings.Instance;
			else
				return K2BGeneralSettings.instance.Get(model);
		}

		/// <summary>
		/// Typed accessor that goes through DefaultUxConfigurationProperty instead of a string key.
		/// The same helper's PropertyDefinition is registered in the Theme and UX section, so both
		/// sides share one definition.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration { 
			get {
				return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			} 
			set {
				DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			} 
		}

		/// <summary>
		/// Exposes the string key TransactionDescriptionsLayout, plural unlike this property's
		/// name, as an enum. The key is registered as text with the standard values Left and Top.
		/// The getter converts the stored text with
		/// Property&lt;DescriptionLayoutValue&gt;.ConvertTo, and the setter writes the enum
		/// member's name through ToString.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
			set
			{
				Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Same scheme as TransactionDescriptionLayout, on the FiltersDescriptionsLayout key. That
		/// key is registered in the Filters category with the same Left and Top values and the same
		/// UX default resolver.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			set
			{
				Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// The key is registered as a bool with default true. The setter therefore stores the value
		/// as is, and only the getter converts it back.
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
		/// Unlike the description layouts, the value is stored as the enum itself, not as text. Its
		/// definition has a null default and GridActionsVisibilityResolver.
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
		/// Backed by the GenerateRecordCountTextblock key in the General section, whose constructor
		/// default is false.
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
		/// Goes through a typed property helper, like DefaultUXConfiguration. That helper's
		/// PropertyDefinition is the first one added in ExtendObjectPropertyDefinition, where its
		/// Description is replaced from Messages.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get
			{
				return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			set
			{
				GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}

		/// <summary>
		/// Image reference read with the generic GetPropertyValue&lt;KBObjectReference&gt;. Its
		/// definition is restricted by ImageRestriction and gets ImageResolver with the name
		/// LanviRaComponentOpen.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			get { return Instance.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("CollapsibleOpenImage"); }
			set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		public static string CollapsibleOpenImageName
		{
			// Loads the referenced object in the context model to read its name. Precondition:
			// CollapsibleOpenImage must hold a reference whose EntityKey resolves, because the
			// reference and the loaded object are both dereferenced without a check.
			get { return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
		}
		
		/// <summary>
		/// Determines the class used for component's containers when they are collapsed.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			// Plain string key with default LanviRaTable_CollapsedComponentContainer in the
			// Appearance section.
			get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}
		
		/// <summary>
		/// Determines the class used for component's containers when they are expanded.
		/// </summary>
		public static string ComponentContainerClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			set { Instance.SetPropertyValue("ComponentContainerClass", value); }
		}

		/// <summary>
		/// Theme class for the component icon, default LanviRaImage_ComponentIcon. No resolver is
		/// attached to its definition.
		/// </summary>
		public static string ComponentIconClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }
			set { Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
		/// Counterpart of CollapsibleOpenImage for the collapse state, resolved with the image name
		/// LanviRaComponentCollapse.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			get { return Instance.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("CollapsibleCollapseImage"); }
			set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		public static string CollapsibleCollapseImageName
		{
			// Same precondition as CollapsibleOpenImageName: the collapse image reference must be
			// set and must resolve in the context model.
			get { return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
		}
		
		private System.Version GetLanviRaVersion()
		{
			return new System.Version((((System.Reflection.AssemblyInformationalVersionAttribute)(typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false))[0]).InformationalVersion));
		}

		/// <summary>
		/// Declares every property of this object type. It lets the base add its definitions first,
		/// then appends one PropDefinition per setting and finally hides the inherited Name and
		/// Description. Each definition carries the string key the accessors use, a value type, a
		/// category path for grouping, a description or display name, a default and any resolvers.
		/// Renaming a key here breaks every GetPropertyValue or SetPropertyValue call that still
		/// uses the old string.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Runs first. This method never adds Name or Description itself, yet it looks both up
			// at the end, so they must already be in propDefinition.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// def and referenceAttribute are reassigned for each setting, and every block builds a
			// new PropDefinition and, where needed, a new attribute, so no instance is shared
			// between definitions. category is used only by the Multiple Filters blocks.
			PropDefinition def = null;
			KBObjectReferenceSettingsAttribute referenceAttribute = null;
			string category = null;

			#region General
			// Registers the definition owned by GeneratePanelTitlesProperty instead of building
			// one, so the static GeneratePanelTitles accessor and this entry share it. Only its
			// Description is set here.
			def = GeneratePanelTitlesProperty.PropertyDefinition;
			def.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(def);

			// Arguments are key, value type, category, description and default. The category is
			// null here, as for GridActionsVisibility, and the default is false.
			def = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			def.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(def);

			// Null constructor default, with GridActionsVisibilityResolver attached. The static
			// GridActionsVisibility property reads this value back as the enum.
			def = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridActionsVisibilityResolver());
			def.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(def);
			#endregion

			#region Transaction
			// Both transaction flags default to true. GenerateAutoLinksInTransaction gets a
			// DisplayName that differs from its key, and code must use the key.
			def = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(def);

			def = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
			def.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(def);

			// Stored as text with no constructor default. The static TransactionDescriptionLayout
			// accessor converts this text to and from the enum.
			def = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
			def.DisplayName = "Descriptions Layout";
			// StandardValuesConverter, named by its assembly-qualified type name, pairs with the
			// BasicValuesResolver list of Left and Top. The same pairing recurs for
			// SearchButtonLayout, FiltersDescriptionsLayout and RowSelectionScope.
			def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			def.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			// UXConfigurationDefaultResolver takes three values in each use in this method, typed
			// like the property: strings for string keys, bools for bool keys. Here they are Top,
			// Left and Left.
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(def);
			#endregion

			#region Appearance
			// Image reference with a null default, limited to image objects by ImageRestriction.
			// ImageRestriction assigns Attributes outright, so anything set on Attributes before
			// the call would be replaced.
			def = new PropDefinition("CollapsibleOpenImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"General\Appearance", "", null);
			def.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(def);
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(def);

			def = new PropDefinition("CollapsibleCollapseImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"General\Appearance", "", null);
			def.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(def);
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(def);

			// Theme class names for collapsible components, each a plain string whose constructor
			// default the static accessors above return unless the value is changed.
			def = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
			def.DisplayName = "Component Icon Class";
			propDefinition.Add(def);

			def = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
			def.DisplayName = "Component Container Class";
			propDefinition.Add(def);

			def = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			def.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(def);
			#endregion

			#region Filters
			// Switches for generating date and datetime filters, both defaulting to true.
			def = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
			def.DisplayName = "Generate Date Filters";
			propDefinition.Add(def);

			def = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
			def.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(def);

			// No constructor default. The label comes from LanguageStringResolver, whose three
			// strings follow the order of the DefaultSemanticDateRanges registration, which passes
			// the Spanish, English and Portuguese resources.
			def = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Desde", "From", "Desde"));
			def.DisplayName = "Label Date From";
			propDefinition.Add(def);

			def = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			def.DisplayName = "Label Date To";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(def);

			// Defaults are expression text, ServerDate() - 30 and ServerDate(), kept as strings;
			// nothing in this class evaluates them.
			def = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
			def.DisplayName = "Default Date From";
			propDefinition.Add(def);

			def = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
			def.DisplayName = "Default Date To";
			propDefinition.Add(def);

			// Limited to Right or Bottom through the converter and resolver pair, defaulting to
			// Right.
			def = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
			def.DisplayName = "Search Button Layout";
			def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			def.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(def);

			// Default filter condition template. <attName> and <varName> are placeholders left in
			// the text; this class stores the template as is and does no substitution.
			def = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			def.DisplayName = "String Search";
			propDefinition.Add(def);

			// Read by the static FilterDescriptionLayout accessor. It has the same values and UX
			// resolver as TransactionDescriptionsLayout, but sits in the Filters category.
			def = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			def.DisplayName = "Descriptions Layout";
			def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			def.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(def);

			// Procedure reference whose settings attribute accepts only the Procedure class.
			// AllowNone is true here, unlike every other reference restriction in this method.
			// Like Theme it uses a different ReferenceType value from the image and data selector
			// references, and it has DefaultSummaryGeneratorResolver attached.
			def = new PropDefinition("DefaultSummaryGenerator", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			def.DisplayName = "Default Summary Generator";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSummaryGeneratorResolver());
			referenceAttribute = new KBObjectReferenceSettingsAttribute(new System.Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
			referenceAttribute.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)0;
			referenceAttribute.AllowNone = true;
			referenceAttribute.AllowMissingObject = false;
			def.Attributes = new System.Attribute[] { referenceAttribute };
			propDefinition.Add(def);

			// Enum-typed with default FilterSummaryRender_Enum.Tags and, unlike most entries
			// around it, no DisplayName.
			def = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(def);

			def = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			def.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(def);

			// Default true. This is the key behind the static IncludeGenericFilter property, and
			// its description says it seeds the same-named property of Filter nodes.
			def = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			def.DisplayName = "Include Generic Filter";
			propDefinition.Add(def);

			def = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			def.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(def);

			def = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			def.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(def);
			#endregion

			#region Theme and UX
			// Theme reference whose constructor default is a freshly created KBObjectReference
			// rather than null. DefaultThemeResolver is attached, and the restriction accepts only
			// Theme objects with AllowNone false.
			KBObjectReference defaultTheme = new KBObjectReference();
			def = new PropDefinition("Theme", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Theme", "Theme", defaultTheme);
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultThemeResolver());
			def.DisplayName = "WebTheme";
			referenceAttribute = new KBObjectReferenceSettingsAttribute(new System.Guid[] { Jalnora.Genexus.Common.ObjClass.Theme });
			referenceAttribute.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)0;
			referenceAttribute.AllowNone = false;
			referenceAttribute.AllowMissingObject = false;
			def.Attributes = new System.Attribute[] { referenceAttribute };
			propDefinition.Add(def);

			// Two definitions come from typed property helpers instead of being built here: the
			// responsive web theme and, below, the default UX configuration read by the static
			// DefaultUXConfiguration property.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			def = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
			def.DisplayName = "Set Object Theme";
			propDefinition.Add(def);

			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// No constructor default; DefaultWebUserExperienceResolver is attached.
			// GetSmoothUXValue reads this same key.
			def = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			def.DisplayName = "Web User Experience";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultWebUserExperienceResolver());
			propDefinition.Add(def);
			#endregion

			#region Labels
			// Label defaults such as K2BT_OrderedBy are stored as the given text; nothing in this
			// class looks them up.
			def = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
			def.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(def);

			def = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
			def.DisplayName = "OrderedBy";
			propDefinition.Add(def);

			// Tooltip texts have a null default and use LanguageStringResolver with the same
			// three-language order as the date labels.
			def = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			def.DisplayName = "GridLevelHeaderTitle";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(def);

			def = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			def.DisplayName = "FreeStyleLevelHeaderTitle";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(def);
			#endregion

			#region Actions
			// Image reference built inline with the same restriction ImageRestriction applies:
			// Image class, the same ReferenceType value, SelfExclude true, AllowNone and
			// AllowMissingObject false. AddFilterActionImage and RemoveFilterActionImage repeat
			// this inline, so a change to ImageRestriction does not reach these three.
			// DefaultSelectActionInComboImageResolver is added on top.
			def = new PropDefinition("SelectActionInComboImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Actions");
			def.DisplayName = "SelectActionInComboImage";
			referenceAttribute = new KBObjectReferenceSettingsAttribute(new System.Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
			referenceAttribute.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			referenceAttribute.SelfExclude = true;
			referenceAttribute.AllowNone = false;
			referenceAttribute.AllowMissingObject = false;
			def.Attributes = new System.Attribute[] { referenceAttribute };
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSelectActionInComboImageResolver());
			propDefinition.Add(def);

			def = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			def.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(def);

			// Bool default false, while UXConfigurationDefaultResolver gets false, false and true,
			// so only the third value differs from the constructor default.
			def = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
			def.DisplayName = "Add Start/End Captions In Combo Actions";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(def);

			// Restricted to OnlyVisibleRows or AllSelectedRows, defaulting to AllSelectedRows.
			def = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
			def.DisplayName = "RowSelectionScope";
			def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			def.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(def);

			def = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			def.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(def);

			def = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
			def.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(def);

			def = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
			def.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(def);

			// The default itself contains double quotes, so the stored text is "K2BT_AreYouSure"
			// with the quotes, unlike the unquoted text defaults around it.
			def = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
			def.DisplayName = "ConfirmMessage";
			propDefinition.Add(def);

			def = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
			def.DisplayName = "ConfirmOK";
			propDefinition.Add(def);

			// Null constructor default; the class name comes from UXConfigurationDefaultResolver,
			// which gets LanviRaButton_MainAction_Confirm twice and Button_Confirm last.
			// ConfirmCancelClass below follows the same pattern with Button_Standard,
			// LanviRaButton_GreyAction and Button_Confirm.
			def = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			def.DisplayName = "ConfirmOKClass";
			propDefinition.Add(def);

			def = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
			def.DisplayName = "ConfirmCancel";
			propDefinition.Add(def);

			def = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			def.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(def);

			// Popup settings: autoresize defaults to true, with integer defaults of 430 for height
			// and 650 for width.
			def = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
			propDefinition.Add(def);

			def = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
			def.DisplayName = "PopUpHeight";
			propDefinition.Add(def);

			def = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
			def.DisplayName = "PopUpWidth";
			propDefinition.Add(def);

			// Both flags pair a constructor default with UXConfigurationDefaultResolver values
			// true, true and false. HideSearchButton's constructor default false equals only the
			// third value, while ExecuteComboActionOnClick's true equals the first two.
			def = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
			def.DisplayName = "Hide Search Button";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(def);

			def = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
			def.DisplayName = "Execute Combo Action On Click";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(def);

			def = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
			def.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(def);
			#endregion

			#region Report
			// Report fonts use the overload that also names an editor type, FontEditor, and a
			// converter type, FontConverter. Each run of this method constructs new Font defaults
			// in the generic monospace family: 26 pt bold for the title, 20 pt bold for the
			// not-authorized text, and 8 pt, bold or regular, for the rest.
			def = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			def.DisplayName = "Title Font";
			propDefinition.Add(def);

			def = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			def.DisplayName = "NotAuthorized Font";
			propDefinition.Add(def);

			def = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			def.DisplayName = "Filter Desc Font";
			propDefinition.Add(def);

			def = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			def.DisplayName = "Filter Field Font";
			propDefinition.Add(def);

			def = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			def.DisplayName = "Columns Font";
			propDefinition.Add(def);

			def = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			def.DisplayName = "Row Field Font";
			propDefinition.Add(def);

			// Not-authorized label text defaults to K2BT_NotAuthorizedToViewReport, and the gap
			// between report columns is an integer with default 8.
			def = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			def.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(def);

			def = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
			def.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(def);
			#endregion

			#region Security
			// Both security flags default to true.
			def = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			def.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(def);

			def = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			def.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(def);
			#endregion

			#region Grid
			// Grid generation settings, each default given in its constructor call.
			def = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
			def.DisplayName = "UseBaseTrn";
			propDefinition.Add(def);

			def = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			def.DisplayName = "NoResultsLabel";
			propDefinition.Add(def);

			def = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			def.DisplayName = "RecordCountCaption";
			propDefinition.Add(def);

			// A single comma-separated string without spaces listing ten class names. It is not a
			// collection type, so a new class is added by extending this text.
			def = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			def.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(def);

			def = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
			def.DisplayName = "ShowActionsOnlyIfAvailable";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(def);

			def = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
			def.DisplayName = "UseGenexusPaging";
			propDefinition.Add(def);

			// Data selector reference with no default and no resolver. Its restriction matches the
			// inline image ones except that it accepts only the DataSelector class.
			def = new PropDefinition("UniversalDefaultDataSelector", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters");
			def.DisplayName = "UniversalDefaultDataSelector";
			referenceAttribute = new KBObjectReferenceSettingsAttribute(new System.Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
			referenceAttribute.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			referenceAttribute.SelfExclude = true;
			referenceAttribute.AllowNone = false;
			referenceAttribute.AllowMissingObject = false;
			def.Attributes = new System.Attribute[] { referenceAttribute };
			propDefinition.Add(def);

			// Clean-filters settings: the behavior enum defaults to ResetFilters, and generating
			// the action defaults to false.
			def = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			def.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(def);

			def = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			def.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(def);

			// Bool default true with UX resolver values true, true and false, registered under the
			// User Feedback category.
			def = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
			def.DisplayName = "GenerateMessageQueueDisplayCode";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(def);
			#endregion

			#region Responsive Web Design
			// The key is UseNewPagination, shown as UsePaginationBar. The two caption entries that
			// follow carry PaginationBarVisibleResolver and default to the HTML named entities
			// &laquo; and &raquo;.
			def = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			def.DisplayName = "UsePaginationBar";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(def);

			def = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
			def.DisplayName = "Page Previous Caption";
			propDefinition.Add(def);

			def = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
			def.DisplayName = "Page Next Caption";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
			propDefinition.Add(def);

			// No DisplayName is set; the default is true.
			def = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
			propDefinition.Add(def);
			#endregion

			#region Grid Rows
			// Rows-per-page caption, stored as text with default K2BT_RowsPerPage.
			def = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			def.DisplayName = "RowsPerPage";
			propDefinition.Add(def);

			// Uses the six-argument overload, passing the text Persist Selected Rows twice before
			// the default true.
			def = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			def.DisplayName = "PersistSelectedRows";
			propDefinition.Add(def);

			def = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			def.DisplayName = "CheckBox Column Class";
			propDefinition.Add(def);

			def = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			def.DisplayName = "Check All Class";
			propDefinition.Add(def);

			def = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			def.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(def);
			#endregion

			#region Grid Settings
			// Grid settings block: GenerateGridSettings defaults to true and has UX resolver
			// values true, true and false.
			def = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			def.DisplayName = "GenerateGridSettings";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(def);

			// No constructor default; GridSettingsLabelresolver is attached.
			def = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
			def.DisplayName = "GridSettingsLabel";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridSettingsLabelresolver());
			propDefinition.Add(def);

			def = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
			def.DisplayName = "GridSettingsSaveLabel";
			propDefinition.Add(def);

			// No constructor default. UXConfigurationDefaultResolver gives a non-empty symbol only
			// as its second value, with empty strings first and third.
			def = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			def.DisplayName = "GridSettingsExpandSymbol";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(def);

			def = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the table containing the grid settings menu", @"LanviRaTable_GridSettingsContainer");
			def.DisplayName = "GridSettingsContainerClass";
			propDefinition.Add(def);

			def = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", @"LanviRaTextBlock_GridSettingsTitle");
			def.DisplayName = "GridSettingsTitleClass";
			propDefinition.Add(def);

			def = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used in the section displayed when grid settings are shown", @"LanviRaTable_GridSettings");
			def.DisplayName = "GridSettingsSectionClass";
			propDefinition.Add(def);

			def = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", @"LanviRaTable_GridSettingsContent");
			def.DisplayName = "GridSettingsContentSectionClass";
			propDefinition.Add(def);

			// Constructor default LanviRaButton_MainAction, while the resolver lists
			// LanviRaButton_MinimalAction, LanviRaButton_MainAction and an empty string.
			def = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", @"LanviRaButton_MainAction");
			def.DisplayName = "GridSettingsSaveButtonClass";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(def);
			#endregion

			#region Skip Responsive Sizes Default
			// Enum default set through the DefaultValue property after construction rather than as
			// a constructor argument. Several advanced filter class entries below use the same
			// form.
			def = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
			def.DisplayName = "No Skip Responsive Sizes Default";
			def.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(def);
			#endregion

			#region Advanced Filters
			def = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			def.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(def);

			// Default OpenIfInUse, with CollapsibleAdvancedFiltersStartStateVisibleResolver
			// attached. The preceding switch for collapsible advanced filters defaults to false.
			def = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			def.DisplayName = "Collapsible Advanced Filters Start State";
			def.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(def);

			def = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			def.DisplayName = "Advanced Filters Title";
			propDefinition.Add(def);

			def = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			def.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(def);

			// Class defaults assigned through DefaultValue, as for NoSkipResponsiveSizesDefault.
			def = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
			def.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(def);

			def = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
			def.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(def);

			def = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
			def.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(def);

			def = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
			def.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(def);

			// No DisplayName is set here or on most of the following advanced filter entries.
			def = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(def);

			#region Add Action
			// Add and Remove actions share a layout. Caption and tooltip default to the same text,
			// the image reference is restricted inline, the class default is set through
			// DefaultValue, and the alternate text gets its own resolver.
			def = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(def);

			def = new PropDefinition("AddFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"Grid\Advanced Filters");
			referenceAttribute = new KBObjectReferenceSettingsAttribute(new System.Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
			referenceAttribute.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			referenceAttribute.SelfExclude = true;
			referenceAttribute.AllowNone = false;
			referenceAttribute.AllowMissingObject = false;
			def.Attributes = new System.Attribute[] { referenceAttribute };
			propDefinition.Add(def);

			def = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			def.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(def);

			def = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(def);

			def = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			def.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(def);
			#endregion

			#region Remove Action
			// Remove action, mirroring the Add block; unlike the add image, the remove image gets
			// a default-image resolver.
			def = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(def);

			def = new PropDefinition("RemoveFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"Grid\Advanced Filters");
			referenceAttribute = new KBObjectReferenceSettingsAttribute(new System.Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
			referenceAttribute.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			referenceAttribute.SelfExclude = true;
			referenceAttribute.AllowNone = false;
			referenceAttribute.AllowMissingObject = false;
			def.Attributes = new System.Attribute[] { referenceAttribute };
			def.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(def);

			def = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			def.DefaultValue = "Image_Action";
			propDefinition.Add(def);

			def = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(def);

			def = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			def.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(def);
			#endregion
			#endregion

			#region Multiple Filters
			#region Combo
			// category is reassigned once per subsection, and every definition until the next
			// assignment lands in that path. A definition added after the Tags Collection
			// assignment without resetting category would fall under TagsCollection.
			category = @"Grid\Filters\MultipleFilters\MultipleCombo";

			// Integer default 3 for items visible in the summary; the tags collection uses 2 for
			// its column count.
			def = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
			def.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
			def.DisplayName = "Allow Search In List";
			propDefinition.Add(def);

			// No constructor default, and LanguageStringResolver is given three empty strings.
			def = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
			def.DisplayName = "Search In List Invite Message";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("", "", ""));
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
			def.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			def.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(def);

			// Clear-selection image with a null default and ImageRestriction.
			def = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), category, "", null);
			def.DisplayName = "Clear Selection Action Image";
			ImageRestriction(def);
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
			def.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			def.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(def);

			// ObjectReferenceNotNullVisibleResolver is keyed to the exact image property name.
			// Renaming that key means updating this string too, and the tag add and remove
			// alternate texts below are linked the same way.
			def = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			def.DisplayName = "Clear Selection Action Alternate Text";
			def.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
			def.DisplayName = "Expand Label Caption";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
			def.DisplayName = "Main Table Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
			def.DisplayName = "Table Container Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer");
			def.DisplayName = "Table Filter Title Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
			def.DisplayName = "Combo Title Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
			def.DisplayName = "List Container Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
			def.DisplayName = "List Filter Variable Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
			def.DisplayName = "Grid Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null);
			def.DisplayName = "Table Items To Select Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
			def.DisplayName = "Label Item To Select Class";
			propDefinition.Add(def);
			#endregion

			#region Tags Collection
			category = @"Grid\Filters\MultipleFilters\TagsCollection";

			def = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
			def.DisplayName = "Filter Invite Message";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
			def.DisplayName = "Tags Columns";
			propDefinition.Add(def);

			def = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
			def.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(def);

			// Optional add-tag image with a null default, limited by ImageRestriction.
			def = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), category, "", null);
			def.DisplayName = "Add Tag Action Image";
			ImageRestriction(def);
			propDefinition.Add(def);

			def = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
			def.DisplayName = "Add Tag Action Class";
			propDefinition.Add(def);

			def = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterAdd");
			def.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(def);

			def = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
			def.DisplayName = "Add Tag Action AlternateText";
			def.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(def);

			def = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
			def.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(def);

			// Besides ImageRestriction, this image reference gets DefaultImageResolver with the
			// name K2BActionTagRemove.
			def = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), category, "", "");
			def.DisplayName = "Remove Tag Action Image";
			ImageRestriction(def);
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(def);

			def = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
			def.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(def);

			def = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
			def.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(def);

			def = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
			def.DisplayName = "Remove Tag Action AlternateText";
			def.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(def);

			// The default holds two class names separated by a space in one string.
			def = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			def.DisplayName = "Table Container Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null);
			def.DisplayName = "Table Grid Container Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
			def.DisplayName = "Grid Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
			def.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null);
			def.DisplayName = "Table All Items Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
			def.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
			def.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
			def.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer");
			def.DisplayName = "Items To Select Class";
			propDefinition.Add(def);

			def = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
			def.DisplayName = "Tags Variable Class";
			propDefinition.Add(def);
			#endregion
			#endregion

			#region Date Range Filters
			// Date range filter settings; UseDateRangeFiltersInGridGeneration defaults to true.
			def = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
			def.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(def);

			// Collection-typed setting whose editor is named by a type-name string, so that string
			// must match a type available at run time. LanguageStringResolver receives the
			// Spanish, English and Portuguese default range resources, in that order.
			def = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
			def.DisplayName = "Default Semantic Date Ranges";
			def.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(def);

			def = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			def.DisplayName = "Main Table Class";
			propDefinition.Add(def);

			// The manual definition table class defaults to an empty string, and the separator
			// defaults to the text - with class SideLabel.
			def = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
			def.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(def);

			def = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
			def.DisplayName = "Separator Class";
			propDefinition.Add(def);

			def = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
			def.DisplayName = "Separator Text";
			propDefinition.Add(def);

			def = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
			def.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(def);

			// Defaults are expression text, serverdate() - 30 and servernow(), kept as strings.
			def = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			def.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(def);

			def = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			def.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(def);
			#endregion

			#region Orders
			// Order settings: server-side header sorting defaults to true, and showing the Order
			// by combo for simple orders defaults to false.
			def = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
			def.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(def);

			def = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			def.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(def);

			// The key string ActivateSortablePropery is what stored values and readers must use;
			// it differs from the display name. ActivateSortablePropertyVisibleResolver is
			// attached.
			def = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
			def.DisplayName = "Activate Sortable Grids (Client Sorting)";
			def.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(def);

			#region Labels
			// Caption defaults per attribute type. The descriptions state that <AttDescription> is
			// replaced by the order attribute's description; no replacement happens in this class.
			def = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(def);

			def = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(def);

			def = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(def);

			def = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(def);

			def = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(def);

			def = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(def);

			// The other-type pair reuses the numeric ascending and character descending defaults
			// instead of keys of its own.
			def = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(def);

			def = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(def);
			#endregion
			#endregion

			#region Others
			// Empty category and description with no default; GenerateListProgramsResolver is
			// attached.
			def = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			def.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(def);

			// Registered under a top-level Filters category. Like StringSearch it keeps the
			// <attName> and <varName> placeholders, and its template concatenates percent signs
			// around the variable.
			def = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(def);

			// Hides the inherited Name and Description by adding InvisibleResolver to their
			// definitions. GetPropDefinition must find both keys.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
			#endregion
		}

		/// <summary>
		/// Maps the stored WebUserExperience value to a text flag: SMOOTH only when the value
		/// equals the enum member cast from 1, COMPATIBLE for every other value.
		/// </summary>
		public string GetSmoothUXValue()
		{
			if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == (Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum)1)
				return "SMOOTH";
			return "COMPATIBLE";
		}

		/// <summary>
		/// Compares against the same SMOOTH literal that GetSmoothUXValue returns, so the two must
		/// change together.
		/// </summary>
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Applies the image-only reference restriction: Image class only, SelfExclude true,
		/// AllowNone and AllowMissingObject false. A new attribute is created on each call, so
		/// definitions never share one.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute referenceAttribute = new KBObjectReferenceSettingsAttribute(new System.Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
			referenceAttribute.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			referenceAttribute.SelfExclude = true;
			referenceAttribute.AllowNone = false;
			referenceAttribute.AllowMissingObject = false;
			// Assigns rather than appends, so any attributes already on the definition are
			// replaced. Callers in this class invoke it before setting any attribute of their own.
			definition.Attributes = new System.Attribute[] { referenceAttribute };
		}
	}
}

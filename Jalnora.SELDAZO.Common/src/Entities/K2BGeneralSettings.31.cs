/*
 * Defines the knowledge-base object that holds one model's pattern-generation settings, and gives
 * access to it. The object is found by a fixed GUID in each model. A nested single-instance cache
 * finds that object for a model or builds an empty one when none exists. Static accessors read and
 * write named properties on the current model's cached instance. ExtendObjectPropertyDefinition
 * registers every property together with its category path, default value, value list, reference
 * restrictions and resolvers, so each key used by an accessor has to match a name registered
 * there.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Sets the lookup GUID before it creates the cache. settings.Get reads
		/// _GeneralSettingsObjectGUID on every call, so both values are ready before any accessor
		/// runs. This GUID is not the one in the class's Guid attribute, and only this one is used
		/// to find the stored object.
		/// </summary>
		static K2BGeneralSettings()
		{
			_GeneralSettingsObjectGUID = new Guid("BC393282-EDD3-4c6d-AF0B-AB8F4D28BE42");
			instance = new settings();
		}

		/// <summary>
		/// Returns the cache object itself. Callers can use its Get for any model, or its Instance
		/// for the current one.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Every static property below goes through this getter. They therefore always read and
		/// write the settings of the cache's current instance, never those of a model passed to
		/// GetK2BGeneralSettings.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			get
			{
				return instance.Instance;
			}
		}

		/// <summary>
		/// For Context.Model this returns the cached Instance. For any other model it calls Get,
		/// which as shown repeats the key lookup on every call and can hand back a new, unsaved
		/// object when that model has no stored settings.
		/// </summary>
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			if (model == Context.Model)
				return (K2BGeneralSettings)Instance;

			return instance.Get(model);
		}

		/// <summary>
		/// Uses the DefaultUxConfigurationProperty helper instead of a string key. The same
		/// helper's definition is added in the UX group of ExtendObjectPropertyDefinition, so the
		/// name and type stay the same in both places.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
			set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// The property is registered as a string limited to "Left" and "Top". The setter therefore
		/// stores value.ToString(), and the getter turns the stored text back into
		/// DescriptionLayoutValue through Property.ConvertTo. The key
		/// "TransactionDescriptionsLayout", with the plural "Descriptions", has to stay identical
		/// to the registered name.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Works like TransactionDescriptionLayout, with the string key
		/// "FiltersDescriptionsLayout", which is registered under the filters category.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// The setter stores the bool itself rather than text, and the getter converts whatever is
		/// stored back to bool. The registered default is true.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
			set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The definition for this key has no default value (null) and gets its value options from
		/// GridActionsVisibilityResolver. The setter stores the enum value directly.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
			set { Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// Registered with a default of false. Its description comes from Messages rather than from
		/// literal text.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Reads and writes through the same GeneratePanelTitlesProperty helper whose
		/// PropertyDefinition is registered first in ExtendObjectPropertyDefinition.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
			set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// A typed read of a KBObjectReference. The definition has a null default, is limited to
		/// Image objects by ImageRestriction, and attaches ImageResolver with
		/// "LanviRaComponentOpen".
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		/// <summary>
		/// Each call reads the reference again and looks the referenced object up in Instance.Model
		/// by its EntityKey, then returns that object's Name. The result depends on the reference
		/// being set and on the object existing in that model.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			get { return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
		}

		/// <summary>
		/// Plain string property. Its registered default is
		/// "LanviRaTable_CollapsedComponentContainer".
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}

		/// <summary>
		/// Plain string property. Its registered default is "LanviRaTable_ComponentContainer".
		/// </summary>
		public static string ComponentContainerClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			set { Instance.SetPropertyValue("ComponentContainerClass", value); }
		}

		/// <summary>
		/// Plain string property. Its registered default is "LanviRaImage_ComponentIcon".
		/// </summary>
		public static string ComponentIconClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }
			set { Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
		/// The counterpart of CollapsibleOpenImage. Its resolver is given
		/// "LanviRaComponentCollapse" and it has the same image-only restriction.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		/// <summary>
		/// Does the same model lookup as CollapsibleOpenImageName, but through the collapse image
		/// reference.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			get { return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
		}

		/// <summary>
		/// Reads the informational version attributes of the assembly that contains this class, and
		/// parses the first one with Version(string). For example, "3.2.1" gives Major 3, Minor 2
		/// and Build 1. A value with a text suffix such as "3.2.1-beta" makes the constructor throw
		/// FormatException, and an assembly without the attribute makes attributes[0] throw
		/// IndexOutOfRangeException.
		/// </summary>
		private Version GetLanviRaVersion()
		{
			AssemblyInformationalVersionAttribute[] attributes = (AssemblyInformationalVersionAttribute[])typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
			return new Version(attributes[0].InformationalVersion);
		}

		/// <summary>
		/// Calls the base first, because the last two statements look up the "Name" and
		/// "Description" definitions, which this method never adds itself. Every block after that
		/// builds one PropDefinition, configures it, and adds it. propDef is only a working
		/// variable, so each block has to assign a new definition before it sets anything;
		/// otherwise it would change the property added just before.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			base.ExtendObjectPropertyDefinition(propDefinition);

			PropDefinition propDef;

			#region "General"

			// This entry comes from the helper that the GeneratePanelTitles accessor also uses,
			// rather than from a new PropDefinition. Only its description is set here.
			propDef = GeneratePanelTitlesProperty.PropertyDefinition;
			propDef.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(propDef);

			// Passes null as the category, like the other two entries in this group. This keeps
			// them apart from the "General\..." category paths used below.
			propDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			propDef.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(propDef);

			// No default is given. The resolver added next is attached to this definition along
			// with its description.
			propDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			propDef.Resolvers.Add(new GridActionsVisibilityResolver());
			propDef.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(propDef);

			#endregion

			#region "General - Transaction"

			// Boolean with a default of true. No display name is set, so the grid only shows
			// whatever the constructor arguments give it.
			propDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			// The display name differs from the key. Code that reads the value has to use
			// "GenerateAutoLinksInTransaction", not the shown text.
			propDef.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(propDef);

			// The verbatim string @"General\Transaction" is the same text as
			// "General\\Transaction". No default is passed here. StandardValuesConverter together
			// with BasicValuesResolver offers only "Left" and "Top", and
			// UXConfigurationDefaultResolver gets three candidate values: "Top", "Left" and
			// "Left".
			propDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
			propDef.DisplayName = "Descriptions Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(propDef);

			#endregion

			#region "General - Appearance"

			// Image references are registered with a null default. ImageRestriction replaces only
			// the Attributes array and leaves Resolvers alone, so the ImageResolver added after it
			// is kept.
			propDef = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(propDef);

			// The three class-name settings below have literal string defaults and no resolvers.
			// They back ComponentIconClass, ComponentContainerClass and
			// ComponentContainerCollapsedClass.
			propDef = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			propDef.DisplayName = "Component Icon Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			propDef.DisplayName = "Component Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			propDef.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(propDef);

			#endregion

			#region "General - Filters"

			// The two date-filter switches default to true. Their display names repeat their
			// descriptions.
			propDef = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			propDef.DisplayName = "Generate Date Filters";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			propDef.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(propDef);

			// LanguageStringResolver takes one text per language. The order is Spanish, English,
			// Portuguese, which matches the Resources names passed to it for
			// DefaultSemanticDateRanges. Here the Spanish and Portuguese texts are the same.
			propDef = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			propDef.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			propDef.DisplayName = "Label Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			propDef.DisplayName = "Label Date To";
			// The three language texts for the "to" label. Only the Portuguese one differs from
			// the Spanish.
			propDef.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(propDef);

			// The defaults are kept as expression text, "ServerDate() - 30" and "ServerDate()".
			// This method never evaluates them; it only stores the text.
			propDef = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			propDef.DisplayName = "Default Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			propDef.DisplayName = "Default Date To";
			propDefinition.Add(propDef);

			// The value list allows "Right" and "Bottom", and the default is "Right".
			propDef = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			propDef.DisplayName = "Search Button Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(propDef);

			// The default is a template with <attName> and <varName> placeholders. Here it is only
			// stored as text; no substitution happens in this class.
			propDef = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			propDef.DisplayName = "String Search";
			propDefinition.Add(propDef);

			// Set up the same way as TransactionDescriptionsLayout: the same value list and the
			// same three UX candidates. This key is the one FilterDescriptionLayout reads.
			propDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			propDef.DisplayName = "Descriptions Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(propDef);

			// Limits the reference to Procedure objects and declares it as a weak external
			// reference. AllowNone is true, so the property may be left empty, while
			// AllowMissingObject is false. Assigning Attributes replaces the whole array with this
			// single attribute.
			propDef = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			propDef.DisplayName = "Default Summary Generator";
			propDef.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			KBObjectReferenceSettingsAttribute summaryGeneratorAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
			summaryGeneratorAttribute.DeclareReferences = ReferenceType.WeakExternal;
			summaryGeneratorAttribute.AllowNone = true;
			summaryGeneratorAttribute.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { summaryGeneratorAttribute };
			propDefinition.Add(propDef);

			// The default is the enum value Tags. The type is the enum itself, not a string with a
			// value list.
			propDef = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			propDef.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(propDef);

			// Backs the IncludeGenericFilter accessor. The default is true.
			propDef = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			propDef.DisplayName = "Include Generic Filter";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			propDef.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			propDef.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(propDef);

			#endregion

			#region "General - Theme"

			// Unlike most reference properties, the default is an empty KBObjectReference rather
			// than null. AllowNone is false here, which is the opposite of the summary generator
			// setting, and the references are declared weak external.
			propDef = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
			propDef.Resolvers.Add(new DefaultThemeResolver());
			propDef.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Theme });
			themeAttribute.DeclareReferences = ReferenceType.WeakExternal;
			themeAttribute.AllowNone = false;
			themeAttribute.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { themeAttribute };
			propDefinition.Add(propDef);

			// Added straight from the ResponsiveWebThemeProperty helper's definition, with nothing
			// changed.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			propDef = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			propDef.DisplayName = "Set Object Theme";
			propDefinition.Add(propDef);

			#endregion

			#region "General - UX"

			// The same helper definition that the static DefaultUXConfiguration accessor reads and
			// writes.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// Registered with the MODEL WebUserExperience_Enum type and given a default through
			// DefaultWebUserExperienceResolver. GetSmoothUXValue reads this key as the WBP
			// WebUserExperience_Enum type.
			propDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			propDef.DisplayName = "Web User Experience";
			propDef.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(propDef);

			#endregion

			#region "General - Labels"

			propDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			propDef.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			propDef.DisplayName = "OrderedBy";
			propDefinition.Add(propDef);

			// The default is null, and the resolver gives the per-language tooltip text. The
			// category goes one level deeper, into "TooltipText".
			propDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			propDef.DisplayName = "GridLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			propDef.DisplayName = "FreeStyleLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			#endregion

			#region "General - Actions"

			// Built with the three-argument constructor, so it has no description or default. It
			// is limited to images, and DefaultSelectActionInComboImageResolver supplies its
			// value.
			propDef = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			propDef.DisplayName = "SelectActionInComboImage";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			propDef.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(propDef);

			// The literal default is false. The UX resolver's candidates are false, false and
			// true.
			propDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			propDef.DisplayName = "Add Start/End Captions In Combo Actions";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(propDef);

			// Limited to "OnlyVisibleRows" and "AllSelectedRows", with "AllSelectedRows" as the
			// default.
			propDef = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			propDef.DisplayName = "RowSelectionScope";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			propDef.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			propDef.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			propDef.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(propDef);

			// This default keeps its own surrounding double quotes inside the string. ConfirmOK
			// and ConfirmCancel, by contrast, have bare message names as defaults.
			propDef = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			propDef.DisplayName = "ConfirmMessage";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			propDef.DisplayName = "ConfirmOK";
			propDefinition.Add(propDef);

			// No literal default. The resolver's first two candidates are the same class name and
			// the third is "Button_Confirm".
			propDef = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			propDef.DisplayName = "ConfirmOKClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			propDef.DisplayName = "ConfirmCancel";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			// The cancel class gets three different candidates, ending with the same
			// "Button_Confirm" as ConfirmOKClass.
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			propDef.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(propDef);

			// The pop-up sizes are plain integer defaults: 430 for the height and 650 for the
			// width. A separate property, PopUpAutoresize, defaults to true.
			propDef = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			propDef.DisplayName = "PopUpHeight";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			propDef.DisplayName = "PopUpWidth";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			propDef.DisplayName = "Hide Search Button";
			// The literal default is false, but the UX resolver's candidates are true, true and
			// false.
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			propDef.DisplayName = "Execute Combo Action On Click";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// Integer column width with a default of 20.
			propDef = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			propDef.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(propDef);

			#endregion

			#region "General - Report"

			// The Font(FontFamily, float, FontStyle) constructor measures size in points. Each
			// font setting builds a new Font every time definitions are extended. The defaults are
			// the generic monospace family at 26 points bold for the title, 20 points bold for
			// not-authorized, 8 points bold for the filter description and columns, and 8 points
			// regular for the filter field and row field.
			propDef = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(System.Drawing.FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Title Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(System.Drawing.FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "NotAuthorized Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(System.Drawing.FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Desc Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Field Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(System.Drawing.FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Columns Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Row Field Font";
			propDefinition.Add(propDef);

			// Placed in the deeper "Report\Label" category. Its default is a message name rather
			// than literal text.
			propDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			propDef.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(propDef);

			// Integer spacing with a default of 8.
			propDef = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			propDef.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(propDef);

			#endregion

			#region "General - Security"

			// Both security switches default to true.
			propDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			propDef.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			propDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(propDef);

			#endregion

			#region "Grid"

			// Boolean with a default of true. The description text contains a double space.
			propDef = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			propDef.DisplayName = "UseBaseTrn";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			propDef.DisplayName = "NoResultsLabel";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			propDef.DisplayName = "RecordCountCaption";
			propDefinition.Add(propDef);

			// Stores ten class names in one comma-separated string. Splitting it is left to
			// whatever reads the value.
			propDef = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			propDef.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			propDef.DisplayName = "ShowActionsOnlyIfAvailable";
			// The literal default is true, and the UX resolver's candidates are true, true and
			// false.
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// Defaults to false, unlike most boolean settings in this group.
			propDef = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			propDef.DisplayName = "UseGenexusPaging";
			propDefinition.Add(propDef);

			#endregion

			#region "General - Filters"

			// Limited to DataSelector objects with a hard reference. SelfExclude is set and
			// AllowNone is false. No default is passed.
			propDef = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			propDef.DisplayName = "UniversalDefaultDataSelector";
			KBObjectReferenceSettingsAttribute dataSelectorAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
			dataSelectorAttribute.DeclareReferences = ReferenceType.Hard;
			dataSelectorAttribute.SelfExclude = true;
			dataSelectorAttribute.AllowNone = false;
			dataSelectorAttribute.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { dataSelectorAttribute };
			propDefinition.Add(propDef);

			// The default is the enum value ResetFilters. A separate switch,
			// IncludeCleanFiltersAction, defaults to false.
			propDef = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			propDef.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			propDef.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(propDef);

			#endregion

			#region "General - User Feedback"

			// The literal default is true, with the usual true, true, false UX candidates.
			propDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			propDef.DisplayName = "GenerateMessageQueueDisplayCode";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			#endregion

			#region "General - Responsive Web Design"

			// Stored under the key "UseNewPagination" but shown as "UsePaginationBar". Readers
			// have to use the key.
			propDef = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDef.DisplayName = "UsePaginationBar";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// The key "PageLastCaption" is shown as "Page Previous Caption". Its default is the
			// HTML entity "&laquo;", while PageNextCaption defaults to "&raquo;". Both use
			// PaginationBarVisibleResolver.
			propDef = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDef.DisplayName = "Page Previous Caption";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			propDef.DisplayName = "Page Next Caption";
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(propDef);

			// Defaults to true. No display name is set.
			propDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(propDef);

			#endregion

			#region "Grid"

			propDef = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			propDef.DisplayName = "RowsPerPage";
			propDefinition.Add(propDef);

			// Uses a constructor overload with one more string argument, so "Persist Selected
			// Rows" is passed twice before the default of true.
			propDef = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			propDef.DisplayName = "PersistSelectedRows";
			propDefinition.Add(propDef);

			// The three grid class names below are literal defaults with no resolvers.
			propDef = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			propDef.DisplayName = "CheckBox Column Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			propDef.DisplayName = "Check All Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			propDef.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(propDef);

			#endregion

			#region "Grid - Grid Settings"

			// Defaults to true, with true, true and false as UX candidates. The category nests
			// "GridSettings" under "General\Grid".
			propDef = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			propDef.DisplayName = "GenerateGridSettings";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// No default; GridSettingsLabelresolver supplies the value.
			propDef = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			propDef.DisplayName = "GridSettingsLabel";
			propDef.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
			propDef.DisplayName = "GridSettingsSaveLabel";
			propDefinition.Add(propDef);

			// No default. The UX candidates are an empty string, the HTML character reference
			// "&#x25BC;" and another empty string.
			propDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			propDef.DisplayName = "GridSettingsExpandSymbol";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(propDef);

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

			propDef = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
			propDef.DisplayName = "GridSettingsSaveButtonClass";
			// The literal default is "LanviRaButton_MainAction", and the UX candidates are
			// "LanviRaButton_MinimalAction", "LanviRaButton_MainAction" and an empty string.
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(propDef);

			#endregion

			#region "Responsive Web Design"

			// The default is set through the DefaultValue property after construction instead of
			// as a constructor argument. It is the enum value AlignFields.
			propDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			propDef.DisplayName = "No Skip Responsive Sizes Default";
			propDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(propDef);

			#endregion

			#region "Advanced Filters"

			// The category path starts at "Grid" with no "General" prefix, which puts this group
			// apart from the earlier grid settings.
			propDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			propDef.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(propDef);

			// The default is OpenIfInUse, and CollapsibleAdvancedFiltersStartStateVisibleResolver
			// is attached.
			propDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			propDef.DisplayName = "Collapsible Advanced Filters Start State";
			propDef.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(propDef);

			// Passes null as the description, with the default in the fifth argument.
			propDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			propDef.DisplayName = "Advanced Filters Title";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			propDef.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(propDef);

			// The four class settings below set their defaults through DefaultValue after
			// construction, each with an empty description.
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

			propDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(propDef);

			// The add-action caption and tooltip share the same default message name.
			propDef = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// The image reference has no default and no resolver; its only restriction is the
			// image-only one.
			propDef = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// No default; AddFilterActionAlternateTextResolver supplies the value.
			propDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			propDef.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			// Limited to images, with a default reference from
			// RemoveFilterActionImageDefaultResolver.
			propDef = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "Image_Action";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			// No default; RemoveFilterActionAlternateTextResolver supplies the value.
			propDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			propDef.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			#endregion

			#region "Multiple Filters"

			// Shared category path for every multiple-combo property below, so changing it moves
			// all of them together.
			string baseMultipleFilterCategoryCombo = @"Grid\Filters\MultipleFilters\MultipleCombo";

			// Integer with a default of 3.
			propDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), baseMultipleFilterCategoryCombo, "", 3);
			propDef.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), baseMultipleFilterCategoryCombo, "", true);
			propDef.DisplayName = "Allow Search In List";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), baseMultipleFilterCategoryCombo, "");
			propDef.DisplayName = "Search In List Invite Message";
			// LanguageStringResolver is given an empty string for each of the three languages.
			propDef.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), baseMultipleFilterCategoryCombo, "", true);
			propDef.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), baseMultipleFilterCategoryCombo, null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(propDef);

			// Limited to images with a null default. The alternate-text property below names this
			// key in its visibility resolver.
			propDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), baseMultipleFilterCategoryCombo, "", null);
			propDef.DisplayName = "Clear Selection Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), baseMultipleFilterCategoryCombo, "", "LanviRaButton_FlatAction");
			propDef.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), baseMultipleFilterCategoryCombo, null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(propDef);

			// ObjectReferenceNotNullVisibleResolver takes the name of another property as a
			// string. That string has to match the image key exactly, or it will look at the wrong
			// property.
			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), baseMultipleFilterCategoryCombo, null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Alternate Text";
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), baseMultipleFilterCategoryCombo, "", "&#x25BC");
			propDef.DisplayName = "Expand Label Caption";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), baseMultipleFilterCategoryCombo, "", "LanviRaTable_MultipleComboMainTable");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), baseMultipleFilterCategoryCombo, "", "LanviRaTable_MultipleComboContainer");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), baseMultipleFilterCategoryCombo, "", "K2BT_MultipleComboFilterContainer");
			propDef.DisplayName = "Table Filter Title Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), baseMultipleFilterCategoryCombo, "", "LanviRaTextBlock_MultipleComboTitle");
			propDef.DisplayName = "Combo Title Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), baseMultipleFilterCategoryCombo, "", "LanviRaMultipleFilterListContainer");
			propDef.DisplayName = "List Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), baseMultipleFilterCategoryCombo, "", "LanviRa_FilterAttributeInCombo");
			propDef.DisplayName = "List Filter Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), baseMultipleFilterCategoryCombo, "", "FreeStyleGrid_WPB");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			// Defaults to null rather than a class name, as does the tags grid container class
			// further down.
			propDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), baseMultipleFilterCategoryCombo, "", null);
			propDef.DisplayName = "Table Items To Select Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), baseMultipleFilterCategoryCombo, "", "AttributeInMultipleCombo_Filter");
			propDef.DisplayName = "Label Item To Select Class";
			propDefinition.Add(propDef);

			// Second shared category path, used by the tag-collection properties below.
			string baseMultipleFilterCategory = @"Grid\Filters\MultipleFilters\TagsCollection";

			propDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), baseMultipleFilterCategory, null, "K2BT_MultipleFilterSelect");
			propDef.DisplayName = "Filter Invite Message";
			propDefinition.Add(propDef);

			// Integer column count with a default of 2.
			propDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), baseMultipleFilterCategory, "", 2);
			propDef.DisplayName = "Tags Columns";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), baseMultipleFilterCategory, null, "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(propDef);

			// Image reference with a null default. The alternate-text property below depends on it
			// through ObjectReferenceNotNullVisibleResolver.
			propDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), baseMultipleFilterCategory, "", null);
			propDef.DisplayName = "Add Tag Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), baseMultipleFilterCategory, "", "LanviRaButton_FlatAction");
			propDef.DisplayName = "Add Tag Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), baseMultipleFilterCategory, "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), baseMultipleFilterCategory, "");
			propDef.DisplayName = "Add Tag Action AlternateText";
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			// The caption default is an empty string.
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), baseMultipleFilterCategory, "", "");
			propDef.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(propDef);

			// The default is an empty string even though the type is KBObjectReference.
			// DefaultImageResolver is given "K2BActionTagRemove".
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), baseMultipleFilterCategory, "", "");
			propDef.DisplayName = "Remove Tag Action Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), baseMultipleFilterCategory, "", "LanviRaTagAction_Remove");
			propDef.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), baseMultipleFilterCategory, null, "K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), baseMultipleFilterCategory, null, "K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action AlternateText";
			// The visibility resolver names "RemoveMultipleFilterTagsActionImage", which must
			// match the key of the remove image.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			// The default holds two class names separated by a space.
			propDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), baseMultipleFilterCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), baseMultipleFilterCategory, "", null);
			propDef.DisplayName = "Table Grid Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), baseMultipleFilterCategory, "", "FreeStyleGrid");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), baseMultipleFilterCategory, "", "LanviRaTagsCollectionContainer");
			propDef.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), baseMultipleFilterCategory, "", null);
			propDef.DisplayName = "Table All Items Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), baseMultipleFilterCategory, "", "LanviRaTable_FilterTag");
			propDef.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), baseMultipleFilterCategory, "", "LanviRaAttribute_TagDescription");
			propDef.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), baseMultipleFilterCategory, "", "LanviRaAttribute_Invisible");
			propDef.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), baseMultipleFilterCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
			propDef.DisplayName = "Items To Select Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), baseMultipleFilterCategory, "", "LanviRaAttribute_BorderlessFilter");
			propDef.DisplayName = "Tags Variable Class";
			propDefinition.Add(propDef);

			#endregion

			#region "Date Range Filters"

			// Boolean with a default of true, under "Grid\Filters\DateRangeFilters".
			propDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			propDef.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(propDef);

			// A collection-typed property. Its editor is given only by type name, and its value
			// comes from LanguageStringResolver fed with the Spanish, English and Portuguese
			// resource texts.
			propDef = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			propDef.DisplayName = "Default Semantic Date Ranges";
			propDef.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			propDef.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);

			// The default is an empty string.
			propDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			propDef.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			propDef.DisplayName = "Separator Class";
			propDefinition.Add(propDef);

			// The default separator text is "-". The separator class defaults to "SideLabel".
			propDef = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			propDef.DisplayName = "Separator Text";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			propDef.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(propDef);

			// Stored as the expression text "serverdate() - 30" for the start and "servernow()"
			// for the end. They are not evaluated here.
			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			propDef.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			propDef.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(propDef);

			#endregion

			#region "Grid - Orders"

			// Boolean with a default of true, under "Grid\Orders".
			propDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			propDef.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			propDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(propDef);

			// The key is spelled "ActivateSortablePropery", and readers have to use that spelling
			// exactly. ActivateSortablePropertyVisibleResolver is attached.
			propDef = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			propDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
			propDef.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(propDef);

			// The eight caption defaults are message names. For the other-type captions, the
			// ascending one reuses the numeric ascending message and the descending one reuses the
			// character descending message.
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

			#endregion

			// Empty category and description, and no default; GenerateListProgramsResolver
			// supplies the value.
			propDef = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			propDef.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(propDef);

			// Placed in a top-level "Filters" category. Unlike StringSearch, the template puts "%"
			// on both sides of the variable.
			propDef = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(propDef);

			// Hides the inherited Name and Description properties by adding InvisibleResolver.
			// This only works after the base call has registered them.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		#region Privates Methods

		/// <summary>
		/// Returns "SMOOTH" only when WebUserExperience reads as Smooth; any other value gives
		/// "COMPATIBLE". It reads the property on this instance, not on the static Instance.
		/// </summary>
		public string GetSmoothUXValue()
		{
			return GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE";
		}

		/// <summary>
		/// Compares the text from GetSmoothUXValue with "SMOOTH", so it is true exactly in the
		/// Smooth case.
		/// </summary>
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Replaces definition.Attributes with a new one-element array, which drops any attributes
		/// set earlier. It allows only Image objects, declares a hard reference and excludes the
		/// object itself. AllowNone and AllowMissingObject are both false.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute propertyAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
			propertyAttribute.DeclareReferences = ReferenceType.Hard;
			propertyAttribute.SelfExclude = true;
			propertyAttribute.AllowNone = false;
			propertyAttribute.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { propertyAttribute };
		}

		#endregion

		/// <summary>
		/// The cache type behind InstanceCache. The only override shown is Get, which finds a
		/// model's settings object by the fixed GUID.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			public override K2BGeneralSettings Get(KBModel model)
			{
				// Starts as null, so a failed lookup, or a stored object of another type that the
				// as-cast turns into null, ends up creating a new object.
				K2BGeneralSettings generalSettings = null;
				// Looks the key up twice, first to test it and then to fetch the object.
				if (KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID) != null)
					generalSettings = KBObject.Get(model, KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID)) as K2BGeneralSettings;

				// Computed before the null check. A model with no KBVersion counts as not frozen.
				bool isFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;

				// The new object is neither saved nor kept here, so each call for a model without
				// stored settings returns a different new instance.
				if (generalSettings == null)
					return new K2BGeneralSettings(model);

				// Sets the object's Guid to the constant when they differ. It saves with ForceSave
				// only when the version is not frozen; when frozen, the change stays in memory
				// only.
				if (!generalSettings.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
				{
					generalSettings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
					KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
					if (!isFrozen)
					{
						savePreferences.ForceSave = true;
						generalSettings.Save(savePreferences);
					}
				}

				// Returns the stored object, with its Guid set to the constant.
				return generalSettings;
			}
		}
	}
}

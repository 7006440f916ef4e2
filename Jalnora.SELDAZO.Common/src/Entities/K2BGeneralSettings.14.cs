/*
 * Defines a knowledge-base object that stores a large set of named generator settings and offers
 * typed accessors for some of them. A single shared instance is reached through a cache object.
 * Its nested subclass finds the settings object in a model by a fixed GUID, builds a new one when
 * none is stored, and re-stamps and saves a loaded one whose GUID differs. Most static accessors
 * read and write the shared instance, either by literal property name or through property-wrapper
 * singletons, while a few instance members read the object they are called on.
 * ExtendObjectPropertyDefinition registers each added property's type, category, default and
 * resolvers after the base definitions, so accessor names must match the names registered there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
	/// <summary>
	/// K2B General Settings
	/// </summary>
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	[System.Runtime.InteropServices.GuidAttribute("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings : KBObject
	{
		#region Static members

		/// <summary>
		/// Fixed GUID that settings.Get uses in two ways: to find the settings object's key in a
		/// model, and to stamp a loaded object whose own Guid differs. Changing it changes the key
		/// every lookup below searches for.
		/// </summary>
		private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// Holds the nested settings subclass, typed as its base, so calls to Get through
		/// InstanceCache run the override at the end of this class.
		/// </summary>
		private static LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings> instance = new settings();

		/// <summary>
		/// Instance
		/// </summary>
		public static LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings> InstanceCache => instance;

		/// <summary>
		/// Shared object behind the static accessors. It is delegated to the cache object's own
		/// Instance member, so which model it belongs to is decided there, not in this class.
		/// </summary>
		public static K2BGeneralSettings Instance => instance.Instance;

		/// <summary>
		/// Get K2B General Settings Instance
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			// For the model of the current context, the shared Instance is returned. Any other
			// model goes through the overridden settings.Get, which repeats the key lookup on each
			// call and may return a newly built object that Get itself does not save.
			if (model == LanviRa.Utils.Context.Model)
				return K2BGeneralSettings.Instance;
			return InstanceCache.Get(model);
		}

		#endregion

		#region Instance Properties

		/// <summary>
		/// Reads and writes through the DefaultUxConfigurationProperty wrapper against the shared
		/// Instance. The same wrapper supplies the registered definition, so name and type are kept
		/// in one place.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			// The getter always targets the shared Instance, even when called in code that holds a
			// settings object for another model.
			get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
			set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// The stored value is the string property "TransactionDescriptionsLayout" (plural, unlike
		/// this accessor's name), registered with the values Left and Top. The setter writes the
		/// enum's name with ToString, and the getter converts that text back. For example, if the
		/// enum has a member named Left, setting it stores "Left", one of the two values the
		/// resolver offers.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			// Renaming the literal here without renaming the definition makes the getter read a
			// property that was never registered.
			get { return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Same text round trip as TransactionDescriptionLayout, but against the separate
		/// "FiltersDescriptionsLayout" string property, which has the same allowed values and the
		/// same resolver candidates.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get { return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Unlike the layout setters, this setter passes the bool itself rather than its text. The
		/// registered default is true, and ConvertTo turns the stored raw value back into a bool.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get { return LanviRa.Utils.Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
			set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The definition under this name is enum-typed, has a null default and has
		/// GridActionsVisibilityResolver attached. The setter stores the enum value directly, not
		/// its name.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			get { return LanviRa.Utils.Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
			set { Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// The only property here that is not static. It reads and writes the object it is called
		/// on through the OverflowMenuPositionProperty wrapper, so a settings object returned by
		/// GetK2BGeneralSettings for another model can be queried directly.
		/// </summary>
		public OverflowMenuPositionEnum OverflowMenuPosition
		{
			get { return OverflowMenuPositionProperty.Instance.GetValue(this); }
			set { OverflowMenuPositionProperty.Instance.SetValue(this, value); }
		}

		/// <summary>
		/// Reads the "GenerateRecordCountTextblock" bool of the shared Instance; its registered
		/// default is false and its category is null.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			get { return LanviRa.Utils.Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Goes through the GeneratePanelTitlesProperty wrapper on the shared Instance.
		/// ExtendObjectPropertyDefinition adds that wrapper's definition first, after filling in
		/// its description from Messages.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
			set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// Custom Collapsible Open Image
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			// Read through the typed GetPropertyValue overload. The registered default is null,
			// with an ImageResolver attached and the image restriction applied.
			// CollapsibleOpenImageName dereferences this value's EntityKey, so a null reference
			// here makes that member throw NullReferenceException.
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		/// <summary>
		/// Custom Collapsible Open Image
		/// </summary>
		public static string CollapsibleOpenImageName => KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name;

		/// <summary>
		/// Custom Class for the container controls in a collapsed state
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			// Plain string settings follow one pattern: get and set by a literal name that must
			// match the name registered in ExtendObjectPropertyDefinition. This one defaults to
			// "LanviRaTable_CollapsedComponentContainer".
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}

		/// <summary>
		/// Custom Class for the container controls
		/// </summary>
		public static string ComponentContainerClass
		{
			// Defaults to "LanviRaTable_ComponentContainer". The collapsed state uses the separate
			// ComponentContainerCollapsedClass setting above.
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
		}

		/// <summary>
		/// Custom Class for the Collapse/Expand symbol
		/// </summary>
		public static string ComponentIconClass
		{
			// Defaults to "LanviRaImage_ComponentIcon" and is registered under General\Appearance
			// with the other component settings.
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
		/// Custom Collapsible Close Image
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			// Counterpart of CollapsibleOpenImage, with its own ImageResolver argument.
			// CollapsibleCollapseImageName dereferences this value's EntityKey, so a null
			// reference here throws there.
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		/// <summary>
		/// Custom Collapsible Close Image
		/// </summary>
		public static string CollapsibleCollapseImageName => KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name;

		/// <summary>
		/// Builds a Version from the informational version attribute of the assembly that contains
		/// this class.
		/// </summary>
		private Version GetLanviRaVersion()
		{
			// Index [0] throws when the attribute is absent. The Version constructor accepts only
			// two to four dot-separated numbers, so "1.2.3" yields 1.2.3, while a text with a
			// suffix such as "1.2.3-beta" throws.
			return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0]
				as AssemblyInformationalVersionAttribute)
				.InformationalVersion);
		}

		/// <summary>
		/// Extends the properties definition with the general settings properties
		/// </summary>
		/// <param name="propDefinition"></param>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// The variable definition is reassigned for each property and added before the next
			// assignment, so each registered definition is a separate object.
			PropDefinition definition;
			KBObjectReferenceSettingsAttribute summaryGeneratorRefAttribute;
			KBObjectReference themeReference;
			KBObjectReferenceSettingsAttribute themeRefAttribute;
			KBObjectReferenceSettingsAttribute imageRefAtr;
			KBObjectReferenceSettingsAttribute dataSelectorRefAttribute;
			// Assigned twice below. Its value when a definition is constructed decides that
			// definition's category.
			string multipleFiltersCategory;

			// The base definitions go in first. The Name and Description definitions hidden at the
			// end of this method are not built here, so those final lookups depend on this call.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// Taken from the property wrapper instead of being built here, so the static accessor
			// and the definition share one name and type; only the description is set at this
			// point.
			definition = GeneratePanelTitlesProperty.PropertyDefinition;
			definition.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(definition);

			// As the arguments read throughout: property name, value type, category path,
			// description, then default value. Here the category is null and the default is false.
			definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			definition.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(definition);

			// Registered with the enum type and a null default. The static GridActionsVisibility
			// accessor converts the stored value back to this enum.
			definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			definition.Resolvers.Add(new GridActionsVisibilityResolver());
			definition.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(definition);

			// Category paths use backslash separators. Some below begin with a backslash
			// ("\General\Filters") and some do not, and each is passed through exactly as written.
			definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(definition);

			definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			definition.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(definition);

			// String-typed with no default argument. StandardValuesConverter together with
			// BasicValuesResolver offers the fixed values Left and Top.
			// UXConfigurationDefaultResolver receives three candidates, "Top", "Left" and "Left".
			// The static TransactionDescriptionLayout accessor depends on this exact name.
			definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);

			// Image references get their restriction from ImageRestriction, which overwrites
			// definition.Attributes. Resolvers are a separate list, so adding the ImageResolver
			// afterwards leaves the restriction in place.
			definition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			definition.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(definition);

			definition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			definition.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(definition);

			// The three component class settings carry literal class-name defaults and no
			// resolvers; the matching static accessors read them by these names.
			definition = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			definition.DisplayName = "Component Icon Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			definition.DisplayName = "Component Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			definition.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(definition);

			// Both date filter generation flags default to true. The first uses the category
			// "General\Filters" and the second "\General\Filters", each kept as written.
			definition = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			definition.DisplayName = "Generate Date Filters";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			definition.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(definition);

			// LanguageStringResolver receives one text per language, in Spanish, English,
			// Portuguese order, as the literal texts in LabelDateTo show. Here the Spanish and
			// Portuguese texts are the same word.
			definition = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			definition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			definition.DisplayName = "Label Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			definition.DisplayName = "Label Date To";
			definition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(definition);

			// The default dates are stored as expression text, not as computed dates. This method
			// never evaluates them.
			definition = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			definition.DisplayName = "Default Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			definition.DisplayName = "Default Date To";
			propDefinition.Add(definition);

			// Offers Right and Bottom as standard values, with Right as the default.
			definition = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			definition.DisplayName = "Search Button Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(definition);

			// Template text with <attName> and <varName> placeholders.
			// GenericFilterStringSearchTemplate near the end of this method holds a separate
			// template.
			definition = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			definition.DisplayName = "String Search";
			propDefinition.Add(definition);

			// Backs the static FilterDescriptionLayout accessor. It uses the same allowed values
			// and UX candidates as "TransactionDescriptionsLayout", but it is a separate value.
			definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);

			// Restricted to Procedure objects with a hard reference. Of the reference settings
			// built in this method, it is the only one with AllowNone set to true, so leaving it
			// empty is accepted.
			definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			definition.DisplayName = "Default Summary Generator";
			definition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			summaryGeneratorRefAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Procedure });
			summaryGeneratorRefAttribute.DeclareReferences = ReferenceType.Hard;
			summaryGeneratorRefAttribute.AllowNone = true;
			summaryGeneratorRefAttribute.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { summaryGeneratorRefAttribute };
			propDefinition.Add(definition);

			// Enum-typed setting whose default, FilterSummaryRender_Enum.Tags, is passed as the
			// enum value itself rather than as text.
			definition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(definition);

			definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			definition.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(definition);

			// Backs the static IncludeGenericFilter accessor. Its default of true is what
			// ConvertTo receives when nothing else is stored.
			definition = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			definition.DisplayName = "Include Generic Filter";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			definition.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			definition.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(definition);

			// The theme default is a fresh, empty KBObjectReference rather than null, with
			// DefaultThemeResolver attached. AllowNone is false, and the allowed object types are
			// those listed in StyleObject.Types.
			themeReference = new KBObjectReference();
			definition = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", themeReference);
			definition.Resolvers.Add(new DefaultThemeResolver());
			definition.DisplayName = "WebTheme";
			themeRefAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)StyleObject.Types);
			themeRefAttribute.DeclareReferences = ReferenceType.Hard;
			themeRefAttribute.AllowNone = false;
			themeRefAttribute.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { themeRefAttribute };
			propDefinition.Add(definition);

			// The responsive theme definition is supplied ready-made by its property class and
			// added unchanged.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			definition = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			definition.DisplayName = "Set Object Theme";
			propDefinition.Add(definition);

			// The definition behind the static DefaultUXConfiguration accessor, taken from the
			// same wrapper the accessor uses.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// Read back by GetSmoothUXValue. It has no default argument, and
			// DefaultWebUserExperienceResolver is attached.
			definition = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			definition.DisplayName = "Web User Experience";
			definition.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(definition);

			// Carries the same kind of InvisibleResolver that hides Name and Description at the
			// end of this method.
			definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			definition.Resolvers.Add(new InvisibleResolver());
			definition.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(definition);

			// Many string defaults, like this one, are message keys stored as plain text. This
			// method does not look them up.
			definition = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			definition.DisplayName = "OrderedBy";
			propDefinition.Add(definition);

			// Both level header tooltips get the same three language texts.
			definition = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			definition.DisplayName = "GridLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);

			definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			definition.DisplayName = "FreeStyleLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);

			// Image reference built inline with the same settings that ImageRestriction applies:
			// image objects only, weak reference, self excluded, None disallowed and missing
			// objects disallowed. DefaultSelectActionInComboImageResolver is attached as well.
			definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			definition.DisplayName = "SelectActionInComboImage";
			imageRefAtr = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Image });
			imageRefAtr.DeclareReferences = ReferenceType.Weak;
			imageRefAtr.SelfExclude = true;
			imageRefAtr.AllowNone = false;
			imageRefAtr.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageRefAtr };
			definition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			definition.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(definition);

			// The plain default is false. UXConfigurationDefaultResolver gets (false, false,
			// true), so only its third candidate differs from that default.
			definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			definition.DisplayName = "Add Start/End Captions In Combo Actions";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(definition);

			// Allowed values are OnlyVisibleRows and AllSelectedRows; the default is
			// AllSelectedRows.
			definition = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			definition.DisplayName = "RowSelectionScope";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(definition);

			definition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			definition.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(definition);

			definition = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			definition.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(definition);

			definition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			definition.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(definition);

			// This default keeps the double quotes as part of the text. ConfirmOK below stores its
			// key without them.
			definition = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			definition.DisplayName = "ConfirmMessage";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			definition.DisplayName = "ConfirmOK";
			propDefinition.Add(definition);

			// With a null default, this class setting gets its candidates only from
			// UXConfigurationDefaultResolver. ConfirmCancelClass below has the same shape with
			// different candidates.
			definition = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			definition.DisplayName = "ConfirmOKClass";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			definition.DisplayName = "ConfirmCancel";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			definition.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(definition);

			// Pop-up settings: the autoresize flag defaults to true, and the height and width
			// default to the ints 430 and 650.
			definition = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			definition.DisplayName = "PopUpHeight";
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			definition.DisplayName = "PopUpWidth";
			propDefinition.Add(definition);

			// The plain default is false, while the resolver candidates are (true, true, false).
			// ExecuteComboActionOnClick below gets the same candidates with a default of true.
			definition = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			definition.DisplayName = "Hide Search Button";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			definition.DisplayName = "Execute Combo Action On Click";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			definition.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(definition);

			// Report fonts are Font objects on the generic monospace family, each paired with
			// FontEditor and FontConverter. The title font is 26 point bold and the not-authorized
			// font 20 point bold. The filter, column and row fonts are 8 point, bold only for
			// filter descriptions and column headers. A new set of Font objects is created each
			// time this method runs.
			definition = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Title Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "NotAuthorized Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Desc Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Field Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Columns Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Row Field Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			definition.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(definition);

			definition = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			definition.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(definition);

			// Both security flags default to true.
			definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			definition.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(definition);

			definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(definition);

			// The column reorder definition comes from the property singleton's Definition member,
			// like OverflowMenuPosition at the end of this method.
			propDefinition.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

			definition = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			definition.DisplayName = "UseBaseTrn";
			propDefinition.Add(definition);

			definition = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			definition.DisplayName = "NoResultsLabel";
			propDefinition.Add(definition);

			definition = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			definition.DisplayName = "RecordCountCaption";
			propDefinition.Add(definition);

			// The default is a single comma-separated string of class names. Nothing here splits
			// or checks it.
			definition = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			definition.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(definition);

			definition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			definition.DisplayName = "ShowActionsOnlyIfAvailable";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			definition.DisplayName = "UseGenexusPaging";
			propDefinition.Add(definition);

			// Restricted to DataSelector objects with a weak reference and SelfExclude set. It has
			// no default argument and no resolver.
			definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			definition.DisplayName = "UniversalDefaultDataSelector";
			dataSelectorRefAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.DataSelector });
			dataSelectorRefAttribute.DeclareReferences = ReferenceType.Weak;
			dataSelectorRefAttribute.SelfExclude = true;
			dataSelectorRefAttribute.AllowNone = false;
			dataSelectorRefAttribute.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { dataSelectorRefAttribute };
			propDefinition.Add(definition);

			// Behavior defaults to ResetFilters, while IncludeCleanFiltersAction below defaults to
			// false. The two are stored as independent values.
			definition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			definition.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(definition);

			definition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			definition.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			definition.DisplayName = "GenerateMessageQueueDisplayCode";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Registered as "UseNewPagination" but displayed as "UsePaginationBar". Code that
			// reads it must use the registered name.
			definition = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			definition.DisplayName = "UsePaginationBar";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Both page captions default to HTML entity texts and carry
			// PaginationBarVisibleResolver.
			definition = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			definition.DisplayName = "Page Previous Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			definition.DisplayName = "Page Next Caption";
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(definition);

			definition = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			definition.DisplayName = "RowsPerPage";
			propDefinition.Add(definition);

			definition = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			definition.DisplayName = "Freeze Column Titles";
			propDefinition.Add(definition);

			// Enum default HorizontalScrollEnum.Unset; FreezeColumnTitles above defaults to
			// FreezeColumnTitlesEnum.Runtime.
			definition = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			definition.DisplayName = "Horizontal Scroll";
			propDefinition.Add(definition);

			definition = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			definition.DisplayName = "PersistSelectedRows";
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			definition.DisplayName = "CheckBox Column Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			definition.DisplayName = "Check All Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			definition.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(definition);

			// GenerateGridSettings defaults to true, with UX candidates (true, true, false). The
			// label and expand symbol that follow have no default argument and rely on their
			// resolvers.
			definition = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			definition.DisplayName = "GenerateGridSettings";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			definition.DisplayName = "GridSettingsLabel";
			definition.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			definition.DisplayName = "GridSettingsExpandSymbol";
			// The three candidates are an empty string, a character reference text and another
			// empty string.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(definition);

			// The default is set through the DefaultValue property after construction instead of
			// as a constructor argument. Several advanced filter class settings below do the same.
			definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			definition.DisplayName = "No Skip Responsive Sizes Default";
			definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(definition);

			// The advanced filter settings use category paths under Grid rather than General.
			definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			definition.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(definition);

			// The start state defaults to OpenIfInUse and has
			// CollapsibleAdvancedFiltersStartStateVisibleResolver attached.
			definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			definition.DisplayName = "Collapsible Advanced Filters Start State";
			definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(definition);

			// The description argument is null here, as in several advanced and multiple filter
			// definitions, while others pass an empty string.
			definition = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			definition.DisplayName = "Advanced Filters Title";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			definition.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);

			// Builds a new attribute object into imageRefAtr rather than reusing the earlier one,
			// so no two definitions share an attribute instance. The settings match what
			// ImageRestriction applies. This image has no default resolver.
			definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageRefAtr = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Image });
			imageRefAtr.DeclareReferences = ReferenceType.Weak;
			imageRefAtr.SelfExclude = true;
			imageRefAtr.AllowNone = false;
			imageRefAtr.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageRefAtr };
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);

			// No default argument; AddFilterActionAlternateTextResolver is attached. The remove
			// action's alternate text below has its own resolver.
			definition = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);

			// Same restriction pattern as the add image, but with
			// RemoveFilterActionImageDefaultResolver attached.
			definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageRefAtr = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Image });
			imageRefAtr.DeclareReferences = ReferenceType.Weak;
			imageRefAtr.SelfExclude = true;
			imageRefAtr.AllowNone = false;
			imageRefAtr.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageRefAtr };
			definition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "Image_Action";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			definition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(definition);

			// Category for the combo-style multiple filter settings that follow, up to the
			// reassignment to TagsCollection.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// The maximum number of visible summary items defaults to the int 3.
			definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
			definition.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
			definition.DisplayName = "Allow Search In List";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
			definition.DisplayName = "Search In List Invite Message";
			definition.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
			definition.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(definition);

			// Null default plus the image restriction. The alternate text at the end of this group
			// refers to this property by name.
			definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			definition.DisplayName = "Clear Selection Action Image";
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			definition.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Alternate Text";
			// ObjectReferenceNotNullVisibleResolver receives another property's name as a string,
			// here the clear-selection image defined above. Renaming that image property without
			// updating this literal breaks the link between them.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
			definition.DisplayName = "Expand Label Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "K2BT_MultipleComboFilterContainer");
			definition.DisplayName = "Table Filter Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
			definition.DisplayName = "Combo Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
			definition.DisplayName = "List Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
			definition.DisplayName = "List Filter Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			// A null default means no class is set here. MultipleFiltersTagsGridContainerClass and
			// MultipleFiltersTagsTableAllItemsClass below also default to null.
			definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", null);
			definition.DisplayName = "Table Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
			definition.DisplayName = "Label Item To Select Class";
			propDefinition.Add(definition);

			// From here on the tags-collection category applies. Moving a definition across this
			// line changes its category.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
			definition.DisplayName = "Filter Invite Message";
			propDefinition.Add(definition);

			// The tags column count defaults to the int 2.
			definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
			definition.DisplayName = "Tags Columns";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			definition.DisplayName = "Add Tag Action Image";
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			definition.DisplayName = "Add Tag Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
			definition.DisplayName = "Add Tag Action AlternateText";
			// Linked by literal name to AddMultipleFilterTagsActionImage, defined just above.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
			definition.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(definition);

			// Among the definitions restricted with ImageRestriction, this is the only one with an
			// empty string default rather than null. DefaultImageResolver receives an image name.
			definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", "");
			definition.DisplayName = "Remove Tag Action Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
			definition.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action AlternateText";
			// Linked by literal name to RemoveMultipleFilterTagsActionImage above.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			// The default holds two class names separated by a space.
			definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", null);
			definition.DisplayName = "Table Grid Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
			definition.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", null);
			definition.DisplayName = "Table All Items Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
			definition.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
			definition.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
			definition.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
			definition.DisplayName = "Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
			definition.DisplayName = "Tags Variable Class";
			propDefinition.Add(definition);

			// Date range filter settings share the category Grid\Filters\DateRangeFilters;
			// generation with date ranges defaults to true.
			definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			definition.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(definition);

			// The editor is named by a type-name string, so this method holds no compile-time
			// reference to it. The three localized default sets come from Resources in the same
			// language order as the other LanguageStringResolver calls.
			definition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			definition.DisplayName = "Default Semantic Date Ranges";
			definition.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			definition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			definition.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			definition.DisplayName = "Separator Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			definition.DisplayName = "Separator Text";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			definition.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(definition);

			// Both manual-definition dates default to expression texts that use server date
			// functions. They are stored, not evaluated.
			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			definition.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			definition.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(definition);

			// Defaults to OneField; the long description is assigned separately after
			// construction.
			definition = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			definition.DisplayName = "Manual Input Type";
			definition.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			definition.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(definition);

			definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(definition);

			// Defaults to false and carries ActivateSortablePropertyVisibleResolver. Any code
			// reading this setting must use the literal "ActivateSortablePropery" exactly as
			// written.
			definition = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
			definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(definition);

			// Registered under the literal name "CheckBoxUnchedkedDescription", which readers must
			// match exactly.
			definition = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(definition);

			// Order caption defaults are message keys. The other-type captions reuse the numeric
			// ascending and character descending keys.
			definition = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(definition);

			definition = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(definition);

			definition = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(definition);

			definition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(definition);

			// Empty category and description with no default; GenerateListProgramsResolver is
			// attached.
			definition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			definition.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(definition);

			// This template concatenates "%" on both sides of the variable, while the StringSearch
			// template puts the variable directly after like. Its category is the top-level
			// Filters.
			definition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(definition);

			// The definition behind the instance accessor OverflowMenuPosition.
			propDefinition.Add(OverflowMenuPositionProperty.Instance.Definition);

			// Runs after every other addition. Name and Description come from the base
			// definitions, and attaching InvisibleResolver to them reuses the mechanism applied to
			// UseContextualTitleForDescriptions.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Returns "SMOOTH" only when WebUserExperience on this object equals Smooth; any other
		/// value gives "COMPATIBLE". It reads this object, not the shared Instance.
		/// </summary>
		public string GetSmoothUXValue()
		{
			if (GetPropertyValue<Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum.Smooth)
				return "SMOOTH";
			return "COMPATIBLE";
		}

		/// <summary>
		/// Compares against GetSmoothUXValue's result, so it is true exactly when WebUserExperience
		/// is Smooth. The two literal texts must stay in step.
		/// </summary>
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Replaces the definition's whole Attributes array with a single reference-settings
		/// attribute limited to image objects: weak reference, self excluded, None disallowed and
		/// missing objects disallowed. Attributes set on the definition earlier are discarded, so
		/// other attributes must be set after this call.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute imageRefAtr = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Image });
			imageRefAtr.DeclareReferences = ReferenceType.Weak;
			imageRefAtr.SelfExclude = true;
			imageRefAtr.AllowNone = false;
			imageRefAtr.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageRefAtr };
		}
		#endregion

		/// <summary>
		/// Cache subclass whose Get finds, creates or re-stamps the settings object of a model.
		/// </summary>
		private class settings : LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings>
		{
			public override K2BGeneralSettings Get(KBModel model)
			{
				K2BGeneralSettings generalSettings = null;
				// The object is loaded only when a key for the fixed GUID exists. The as-cast
				// leaves null if the loaded object is of another type.
				if (KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID) != null)
					generalSettings = KBObject.Get(model, KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID)) as K2BGeneralSettings;

				// When no object was found, or it had another type, a new object is built for the
				// model and returned without being saved here.
				if (generalSettings == null)
					return new K2BGeneralSettings(model);

				// A found object that already carries the fixed GUID is returned as is, with no
				// save.
				if (generalSettings.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
					return generalSettings;

				// Otherwise the Guid is overwritten on the loaded object.
				generalSettings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
				// A null KBVersion counts as not frozen. When the version is frozen, this method
				// does not save the changed Guid, so the change exists only on the returned
				// object.
				bool isFrozen = model.KB.DesignModel.KBVersion != null && model.KB.DesignModel.KBVersion.IsFrozen;
				if (!isFrozen)
				{
					KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
					// ForceSave is set on the preferences passed to Save, so the re-stamped object
					// is saved with forcing requested.
					savePreferences.ForceSave = true;
					generalSettings.Save(savePreferences);
				}
				return generalSettings;
			}
		}
	}
}

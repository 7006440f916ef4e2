/*
 * Defines the knowledge-base object that holds the pattern's general options, and gives typed,
 * mostly static access to it. GetK2BGeneralSettings returns the cached Instance when asked for the
 * current context model. For any other model it calls the nested settings cache. That cache finds
 * the object by a fixed GUID, builds a new one when none is found, and force-saves a GUID
 * correction unless the KB version is frozen. ExtendObjectPropertyDefinition registers each option
 * with its category path, default, resolvers and reference rules. The accessors near the top read
 * and write those options through the same string keys or through helper property types.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Drawing;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.Common.Entities
{
	#region GeneralSettings
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Exposes the cache object itself, so a caller can ask it for the settings of a model
		/// other than the context one. GetK2BGeneralSettings does this through instance.Get for
		/// models that are not Context.Model.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache => instance;
		/// <summary>
		/// The single settings object that every static accessor in this class reads and writes. It
		/// comes from the cache's own Instance property, not from a model the caller passes, so
		/// static reads and writes always act on that one object whatever model the caller is
		/// working with.
		/// </summary>
		public static K2BGeneralSettings Instance => instance.Instance;

		/// <summary>
		/// Returns the settings for a given model. When the model equals Context.Model it returns
		/// the cached Instance and does no lookup. Otherwise it returns what settings.Get finds or
		/// builds for that model. So a foreign model can trigger a GUID lookup, the creation of a
		/// new object, or a forced save, while the context model path does none of these.
		/// </summary>
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			// The == test alone picks the path. Only a model equal to Context.Model skips the
			// GUID-based search in settings.Get.
			if (model == Context.Model)
			{
				return (K2BGeneralSettings)Instance;
			}

			return instance.Get(model);
		}

		/// <summary>
		/// Reads and writes through the DefaultUxConfigurationProperty helper, always against the
		/// shared Instance. The helper's predefined definition is added to props in
		/// ExtendObjectPropertyDefinition, so this accessor and the property grid share one stored
		/// value.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			get => DefaultUxConfigurationProperty.Instance.GetValue(Instance);
			set => DefaultUxConfigurationProperty.Instance.SetValue(Instance, value);
		}

		/// <summary>
		/// Backed by the key "TransactionDescriptionsLayout", which is not spelled like this
		/// property's name. The definition is typed string and limited to Left or Top. For that
		/// reason the getter converts the stored text with Property.ConvertTo, and the setter
		/// writes value.ToString() instead of the typed value.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get => Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			set => Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
		}

		/// <summary>
		/// Same scheme as TransactionDescriptionLayout, on the key "FiltersDescriptionsLayout".
		/// That key is registered under the filters category with the same Left/Top list and the
		/// same UX default resolver, so both accessors convert from and to text in the same way.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get => Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			set => Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
		}

		/// <summary>
		/// The setter stores the bool itself, matching the bool-typed definition whose default is
		/// true. The getter converts whatever is stored back to bool through Property.ConvertTo.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get => Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
			set => Instance.SetPropertyValue("IncludeGenericFilter", value);
		}

		/// <summary>
		/// Unlike the layout accessors, this stores the typed value directly. Its definition is
		/// typed GridActionsVisibility, has a null default, and gets its value from
		/// GridActionsVisibilityResolver when nothing has been set.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			get => Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
			set => Instance.SetPropertyValue("GridActionsVisibility", value);
		}

		/// <summary>
		/// The only instance accessor among these properties. It reads and writes this object
		/// through OverflowMenuPositionProperty, not the shared Instance. It therefore reports the
		/// value of whichever settings object it is called on, for example one that
		/// GetK2BGeneralSettings returned for another model.
		/// </summary>
		public OverflowMenuPositionEnum OverflowMenuPosition
		{
			get => OverflowMenuPositionProperty.Instance.GetValue(this);
			set => OverflowMenuPositionProperty.Instance.SetValue(this, value);
		}

		/// <summary>
		/// Bool option whose definition gives false as its default. The key string here and the one
		/// passed to PropDefinition in ExtendObjectPropertyDefinition must stay identical, or this
		/// accessor and the property grid would no longer share a value.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			get => Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			set => Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
		}

		/// <summary>
		/// Goes through GeneratePanelTitlesProperty. That type's PropertyDefinition is the first
		/// entry ExtendObjectPropertyDefinition adds, after it is given a description from the
		/// resource messages.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get => GeneratePanelTitlesProperty.Instance.GetValue(Instance);
			set => GeneratePanelTitlesProperty.Instance.SetValue(Instance, value);
		}

		/// <summary>
		/// Holds an object reference limited to images. Its definition calls ImageRestriction,
		/// which sets weak references with none and missing objects disallowed, and adds
		/// ImageResolver with the name LanviRaComponentOpen.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			get => Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			set => Instance.SetPropertyValue("CollapsibleOpenImage", value);
		}

		/// <summary>
		/// Read-only name of the open image. It looks up the object behind the stored reference's
		/// EntityKey in Instance's model and returns that object's Name. Both the reference and the
		/// fetched object are dereferenced without a check, so callers need the reference to be set
		/// and to resolve to an existing object.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			get => KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name;
		}

		/// <summary>
		/// Class-name options stored as plain strings with no resolver. The defaults are set in
		/// their definitions, for example "LanviRaTable_CollapsedComponentContainer" for this one,
		/// under the General\Appearance category.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			get => Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			set => Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
		}

		/// <summary>
		/// Default "LanviRaTable_ComponentContainer" comes from its definition. Writing through the
		/// setter changes the shared Instance for every later reader of this key.
		/// </summary>
		public static string ComponentContainerClass
		{
			get => Instance.GetPropertyValue<string>("ComponentContainerClass");
			set => Instance.SetPropertyValue("ComponentContainerClass", value);
		}

		/// <summary>
		/// Default "LanviRaImage_ComponentIcon". Like the two container class options, it is free
		/// text, and nothing here checks the value written.
		/// </summary>
		public static string ComponentIconClass
		{
			get => Instance.GetPropertyValue<string>("ComponentIconClass");
			set => Instance.SetPropertyValue("ComponentIconClass", value);
		}


		/// <summary>
		/// Counterpart of CollapsibleOpenImage for the collapsed state. It is image-only through
		/// ImageRestriction, and ImageResolver is given the name LanviRaComponentCollapse.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			get => Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			set => Instance.SetPropertyValue("CollapsibleCollapseImage", value);
		}

		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, with the same precondition: the collapse image
		/// reference must be set and must resolve to an object in Instance's model.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			get => KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
		}

		private Version GetLanviRaVersion()
		{
			return new Version(((AssemblyInformationalVersionAttribute)typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0]).InformationalVersion);
		}

		/// <summary>
		/// Fixed identity that settings.Get uses for two things: to look up the settings object in
		/// a model, and to stamp onto a found object whose Guid differs. Changing it changes which
		/// stored object every model resolves to.
		/// </summary>
		private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// Cache shared by InstanceCache, Instance and GetK2BGeneralSettings. It is created as the
		/// nested settings subclass so that per-model lookups run through the GUID-based Get below.
		/// </summary>
		private static readonly SingleInstanceObject<K2BGeneralSettings> instance = new settings();

		/// <summary>
		/// Adds this object's options to props after the base definitions. One local, definition,
		/// is reused for each entry: it is built, optionally given a display name, resolvers,
		/// converter and reference attributes, then added. Each block must therefore finish
		/// configuring its definition before the next new PropDefinition replaces it. Category
		/// paths are plain strings, for example General\Transaction or Grid\Advanced Filters.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
		{
			PropDefinition definition;
			// Reference settings attributes for the object-reference options. images is assigned a
			// new attribute for each image option that sets it inline, so no two definitions share
			// one attribute object.
			KBObjectReferenceSettingsAttribute procedures;
			KBObjectReference defaultTheme;
			KBObjectReferenceSettingsAttribute styles;
			KBObjectReferenceSettingsAttribute images;
			KBObjectReferenceSettingsAttribute dataSelectors;
			string multipleFiltersCategory;

			// The base definitions have to be in props first. The last two statements of this
			// method look up the base Name and Description definitions to hide them.
			base.ExtendObjectPropertyDefinition(props);

			// Predefined definition from GeneratePanelTitlesProperty. It is given a localized
			// description before being added. The static GeneratePanelTitles accessor reads
			// through the same helper.
			definition = GeneratePanelTitlesProperty.PropertyDefinition;
			definition.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			props.Add(definition);

			// Key read by the static GenerateRecordCountTextblock accessor. The trailing false is
			// its default value.
			definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			definition.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			props.Add(definition);

			// The default is null, so the value comes from GridActionsVisibilityResolver. The
			// static GridActionsVisibility accessor reads it back as that enum type.
			definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			definition.Resolvers.Add(new GridActionsVisibilityResolver());
			definition.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			props.Add(definition);

			// Transaction options. This one and GenerateAutoLinksInTransaction both default to
			// true.
			definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
			props.Add(definition);

			// The category is written with doubled backslashes here and as a verbatim string on
			// the previous entry. Both give the same path text, so the two options land in the
			// same category.
			definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			definition.DisplayName = "Generate Autolinks In Transactions";
			props.Add(definition);

			// Stored as a string that BasicValuesResolver limits to Left or Top, with
			// StandardValuesConverter set as the converter type. The static
			// TransactionDescriptionLayout accessor reads this key and converts the text.
			definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			// The constructor passes no default, so the default comes from the three candidates
			// given to UXConfigurationDefaultResolver: "Top", "Left", "Left". The
			// FiltersDescriptionsLayout entry repeats the same pair of resolvers.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			props.Add(definition);

			// Image reference with a null default. ImageRestriction replaces the definition's
			// Attributes with the image-only settings, and the image name given to ImageResolver
			// matches the one for the static CollapsibleOpenImage accessor's key.
			definition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			definition.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			props.Add(definition);

			definition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			definition.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			props.Add(definition);

			// The next three class options have string defaults and no resolvers. They feed the
			// ComponentIconClass, ComponentContainerClass and ComponentContainerCollapsedClass
			// accessors at the top of the class.
			definition = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
			definition.DisplayName = "Component Icon Class";
			props.Add(definition);

			definition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			definition.DisplayName = "Component Container Class";
			props.Add(definition);

			definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			definition.DisplayName = "Component Container Collapsed Class";
			props.Add(definition);

			// Date filter switches. GenerateDateFilters and GenerateDateTimeFilters both default
			// to true and sit under the filters category.
			definition = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			definition.DisplayName = "Generate Date Filters";
			props.Add(definition);

			definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			definition.DisplayName = "Generate DateTime Filters";
			props.Add(definition);

			// The label text comes only from LanguageStringResolver. It takes Spanish, English and
			// Portuguese strings in that order, the same order the named resources on
			// DefaultSemanticDateRanges use further down.
			definition = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			definition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			definition.DisplayName = "Label Date From";
			props.Add(definition);

			// The fourth argument here is description text. The label value itself comes from the
			// language resolver, as for LabelDateFrom.
			definition = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			definition.DisplayName = "Label Date To";
			definition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			props.Add(definition);

			// These defaults are expression text kept as strings, not dates. "ServerDate() - 30"
			// and "ServerDate()" are stored exactly as written.
			definition = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			definition.DisplayName = "Default Date From";
			props.Add(definition);

			definition = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
			definition.DisplayName = "Default Date To";
			props.Add(definition);

			// Limited by BasicValuesResolver to Right or Bottom, with Right as the default the
			// constructor passes.
			definition = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			definition.DisplayName = "Search Button Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			props.Add(definition);

			// A template stored as text with angle-bracket placeholders.
			// GenericFilterStringSearchTemplate near the end of this method holds a separate
			// template that wraps the variable in percent signs.
			definition = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			definition.DisplayName = "String Search";
			props.Add(definition);

			// Key read by the static FilterDescriptionLayout accessor. It uses the same Left/Top
			// list and UX default resolver as the transaction layout, and shows under filters with
			// the same display name, Descriptions Layout.
			definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			props.Add(definition);

			// Procedure reference declared as a hard reference. AllowNone is true here, unlike the
			// theme, image and data selector references in this method. The default comes from
			// DefaultSummaryGeneratorResolver, since the constructor passes null.
			definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			definition.DisplayName = "Default Summary Generator";
			definition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			procedures = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			procedures.DeclareReferences = ReferenceType.Hard;
			procedures.AllowNone = true;
			procedures.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { procedures };
			props.Add(definition);

			// Enum option defaulting to Tags. No display name is set on it.
			definition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			props.Add(definition);

			// Message defaults in this block are names beginning K2BT_. They are stored as given,
			// and nothing in this method turns them into text.
			definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			definition.DisplayName = "Filter Summary Empty State Message";
			props.Add(definition);

			// Key read by the static IncludeGenericFilter accessor. Its default is true.
			definition = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			definition.DisplayName = "Include Generic Filter";
			props.Add(definition);

			definition = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			definition.DisplayName = "Generic Filter Invite Message";
			props.Add(definition);

			definition = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			definition.DisplayName = "Generic Filter Report Label";
			props.Add(definition);

			// The theme defaults to an empty KBObjectReference rather than null, and
			// DefaultThemeResolver is added. The reference is hard, limited to StyleObject.Types,
			// and neither none nor a missing object is allowed.
			defaultTheme = new KBObjectReference();
			definition = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", defaultTheme);
			definition.Resolvers.Add(new DefaultThemeResolver());
			definition.DisplayName = "WebTheme";
			styles = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
			styles.DeclareReferences = ReferenceType.Hard;
			styles.AllowNone = false;
			styles.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { styles };
			props.Add(definition);

			// The responsive theme and the default UX configuration come as predefined definitions
			// from their helper types. The static DefaultUXConfiguration accessor reads through
			// the second one.
			props.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			definition = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
			definition.DisplayName = "Set Object Theme";
			props.Add(definition);

			props.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// The constructor passes no default, so the value comes from
			// DefaultWebUserExperienceResolver. GetSmoothUXValue reads this key to choose between
			// its two result strings.
			definition = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			definition.DisplayName = "Web User Experience";
			definition.Resolvers.Add(new DefaultWebUserExperienceResolver());
			props.Add(definition);

			// Kept with a default of true but hidden through InvisibleResolver.
			definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			definition.Resolvers.Add(new InvisibleResolver());
			definition.DisplayName = "Use contextual title for descriptions";
			props.Add(definition);

			definition = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			definition.DisplayName = "OrderedBy";
			props.Add(definition);

			// Tooltip strings with null defaults. Their text comes from the three language
			// variants given to LanguageStringResolver, and FreeStyleLevelHeaderTitle uses the
			// same three.
			definition = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			definition.DisplayName = "GridLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			props.Add(definition);

			definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			definition.DisplayName = "FreeStyleLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			props.Add(definition);

			// Image reference with its attribute built inline: weak reference, self-excluded, none
			// and missing objects disallowed. The default image comes from
			// DefaultSelectActionInComboImageResolver.
			definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
			definition.DisplayName = "SelectActionInComboImage";
			images = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			images.DeclareReferences = ReferenceType.Weak;
			images.SelfExclude = true;
			images.AllowNone = false;
			images.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { images };
			definition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			props.Add(definition);

			definition = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			definition.DisplayName = "SelectActionInComboTooltip";
			props.Add(definition);

			// The definition default is false. UXConfigurationDefaultResolver is given false,
			// false, true as its three candidates.
			definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
			definition.DisplayName = "Add Start/End Captions In Combo Actions";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			props.Add(definition);

			// Limited to OnlyVisibleRows or AllSelectedRows by BasicValuesResolver, and defaults
			// to AllSelectedRows.
			definition = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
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

			// Unlike the neighbouring confirmation texts, this default includes literal double
			// quotes around the K2BT_AreYouSure name.
			definition = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			definition.DisplayName = "ConfirmMessage";
			props.Add(definition);

			definition = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
			definition.DisplayName = "ConfirmOK";
			props.Add(definition);

			// Both confirmation class options have null defaults and take their values from
			// UXConfigurationDefaultResolver. The cancel class below is given a different set of
			// three candidates.
			definition = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			definition.DisplayName = "ConfirmOKClass";
			props.Add(definition);

			definition = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			definition.DisplayName = "ConfirmCancel";
			props.Add(definition);

			definition = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			definition.DisplayName = "ConfirmCancelClass";
			props.Add(definition);

			// Popup sizing. Autoresize defaults to true, and the integer height and width default
			// to 430 and 650.
			definition = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
			props.Add(definition);

			definition = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
			definition.DisplayName = "PopUpHeight";
			props.Add(definition);

			definition = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
			definition.DisplayName = "PopUpWidth";
			props.Add(definition);

			// The definition default is false, while the resolver candidates are true, true,
			// false. ExecuteComboActionOnClick below has the same candidates but a definition
			// default of true.
			definition = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
			definition.DisplayName = "Hide Search Button";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			props.Add(definition);

			definition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			definition.DisplayName = "Execute Combo Action On Click";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			props.Add(definition);

			definition = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
			definition.DisplayName = "ImageActionColumnWidth";
			props.Add(definition);

			// Report fonts are created here as new Font objects on the generic monospace family.
			// Their sizes are in points, the Font constructor's default unit: 26 for the title, 20
			// for not authorized, 8 for the rest. FontEditor and FontConverter are given for
			// editing.
			definition = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Title Font";
			props.Add(definition);

			definition = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "NotAuthorized Font";
			props.Add(definition);

			definition = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Desc Font";
			props.Add(definition);

			definition = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Field Font";
			props.Add(definition);

			definition = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Columns Font";
			props.Add(definition);

			definition = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Row Field Font";
			props.Add(definition);

			// The report label default is a K2BT_ name, under its own Label subcategory of Report.
			definition = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			definition.DisplayName = "NotAuthorizedToViewReport";
			props.Add(definition);

			// Integer spacing between report columns, with a default of 8.
			definition = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
			definition.DisplayName = "SpaceBetweenColumns";
			props.Add(definition);

			// Security options. Both default to true.
			definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			definition.DisplayName = "SetPermissionPrefixInAllObjects";
			props.Add(definition);

			definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			props.Add(definition);

			// Predefined definition taken from AllowRuntimeColumnReorderSettingsProperty, added
			// between the security and grid options.
			props.Add(PropertyDefinitions.AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

			// The description text contains a double space. It is kept as written.
			definition = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
			definition.DisplayName = "UseBaseTrn";
			props.Add(definition);

			definition = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			definition.DisplayName = "NoResultsLabel";
			props.Add(definition);

			definition = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			definition.DisplayName = "RecordCountCaption";
			props.Add(definition);

			// A single comma-separated string. Its default lists ten class names, from Column_OK
			// through Column_Yellow.
			definition = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			definition.DisplayName = "AvailableConditionalClasses";
			props.Add(definition);

			// The definition default is true, and UXConfigurationDefaultResolver is given true,
			// true, false, the same candidates as the search button and combo action options
			// above.
			definition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			definition.DisplayName = "ShowActionsOnlyIfAvailable";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			props.Add(definition);

			// Grid paging switch with a default of false and no resolver.
			definition = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
			definition.DisplayName = "UseGenexusPaging";
			props.Add(definition);

			// Data selector reference with the same weak, self-excluding, no-none, no-missing
			// settings as the image references. It has no default and no resolver.
			definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			definition.DisplayName = "UniversalDefaultDataSelector";
			dataSelectors = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectors.DeclareReferences = ReferenceType.Weak;
			dataSelectors.SelfExclude = true;
			dataSelectors.AllowNone = false;
			dataSelectors.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { dataSelectors };
			props.Add(definition);

			// Enum option defaulting to ResetFilters. IncludeCleanFiltersAction below defaults to
			// false.
			definition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			definition.DisplayName = "CleanFiltersActionBehavior";
			props.Add(definition);

			definition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			definition.DisplayName = "IncludeCleanFiltersAction";
			props.Add(definition);

			// A user feedback switch with definition default true and resolver candidates true,
			// true, false.
			definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			definition.DisplayName = "GenerateMessageQueueDisplayCode";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			props.Add(definition);

			// The key stays UseNewPagination even though the display name is UsePaginationBar, so
			// code reading the value must use the key.
			definition = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			definition.DisplayName = "UsePaginationBar";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			props.Add(definition);

			// The key PageLastCaption is shown as Page Previous Caption.
			// PaginationBarVisibleResolver is added to this caption and to PageNextCaption.
			definition = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			definition.DisplayName = "Page Previous Caption";
			props.Add(definition);

			definition = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
			definition.DisplayName = "Page Next Caption";
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			props.Add(definition);

			// Paging bar switch with a default of true, no display name, and no resolver.
			definition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
			props.Add(definition);

			// Placed under the Grid category although it follows the responsive design block. Its
			// default is a K2BT_ name.
			definition = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			definition.DisplayName = "RowsPerPage";
			props.Add(definition);

			// Enum default Runtime. The description states that Never is used instead when
			// Generate Grid Settings is false. This method only stores the default and the text.
			definition = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			definition.DisplayName = "Freeze Column Titles";
			props.Add(definition);

			definition = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			definition.DisplayName = "Horizontal Scroll";
			props.Add(definition);

			// Uses a constructor overload with two text arguments before the default value true.
			definition = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			definition.DisplayName = "PersistSelectedRows";
			props.Add(definition);

			// Grid checkbox and container class names with plain string defaults.
			definition = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			definition.DisplayName = "CheckBox Column Class";
			props.Add(definition);

			definition = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			definition.DisplayName = "Check All Class";
			props.Add(definition);

			definition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			definition.DisplayName = "Check All And Grid Container Class";
			props.Add(definition);

			// Grid settings subcategory. The definition default is true, with resolver candidates
			// true, true, false.
			definition = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			definition.DisplayName = "GenerateGridSettings";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			props.Add(definition);

			// No default is passed. The label comes from GridSettingsLabelresolver.
			definition = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
			definition.DisplayName = "GridSettingsLabel";
			definition.Resolvers.Add(new GridSettingsLabelresolver());
			props.Add(definition);

			// The symbol comes from UXConfigurationDefaultResolver. Two of its three candidates
			// are empty strings, and the middle one is an HTML entity.
			definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			definition.DisplayName = "GridSettingsExpandSymbol";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			props.Add(definition);

			// The default is set through DefaultValue after construction instead of as a
			// constructor argument. Several advanced filter class options below follow the same
			// pattern.
			definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
			definition.DisplayName = "No Skip Responsive Sizes Default";
			definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			props.Add(definition);

			// The advanced filter options sit under a category path that starts with Grid, not
			// General. Collapsible filters default to false.
			definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			definition.DisplayName = "Generate Collapsible Advanced Filters";
			props.Add(definition);

			// The start state defaults to OpenIfInUse, and
			// CollapsibleAdvancedFiltersStartStateVisibleResolver is attached.
			definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			definition.DisplayName = "Collapsible Advanced Filters Start State";
			definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			props.Add(definition);

			// The description is null, and the default is a K2BT_ name. The empty state text below
			// follows the same pattern.
			definition = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			definition.DisplayName = "Advanced Filters Title";
			props.Add(definition);

			definition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			definition.DisplayName = "Advanced Filters Empty State Text";
			props.Add(definition);

			// Four class options in a row, each given its default through DefaultValue.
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

			definition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			props.Add(definition);

			definition = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			props.Add(definition);

			// The attribute is built inline with the same settings ImageRestriction applies, using
			// a fresh attribute object. No default and no resolver are given.
			definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			images = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			images.DeclareReferences = ReferenceType.Weak;
			images.SelfExclude = true;
			images.AllowNone = false;
			images.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { images };
			props.Add(definition);

			definition = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRaButton_FlatAction";
			props.Add(definition);

			definition = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			props.Add(definition);

			// The empty description string takes the place of a default, and the value comes from
			// AddFilterActionAlternateTextResolver.
			definition = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			props.Add(definition);

			definition = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			props.Add(definition);

			// Image reference with the inline image attribute and
			// RemoveFilterActionImageDefaultResolver for its default.
			definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			images = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			images.DeclareReferences = ReferenceType.Weak;
			images.SelfExclude = true;
			images.AllowNone = false;
			images.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { images };
			definition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			props.Add(definition);

			// The remove action class defaults to Image_Action through DefaultValue.
			definition = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			definition.DefaultValue = "Image_Action";
			props.Add(definition);

			definition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			props.Add(definition);

			definition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			definition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			props.Add(definition);

			// One category variable serves two blocks. Every definition until its reassignment
			// lands under MultipleCombo, so moving an entry across the reassignment changes its
			// category.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// Integer limit with a default of 3, and a display name shortened because the category
			// already names the combo.
			definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
			definition.DisplayName = "Summary Max Visible Items";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
			definition.DisplayName = "Allow Search In List";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
			definition.DisplayName = "Search In List Invite Message";
			// All three language strings given to the resolver are empty.
			definition.Resolvers.Add(new LanguageStringResolver("", "", ""));
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
			definition.DisplayName = "Generate Clear Selection Action";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Caption";
			props.Add(definition);

			// This key starts with MultipleFilters, while the class, tooltip and alternate text
			// keys after it start with MultipleFilter. Image-only through ImageRestriction, with a
			// null default.
			definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			definition.DisplayName = "Clear Selection Action Image";
			ImageRestriction(definition);
			props.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			definition.DisplayName = "Clear Selection Action Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Tooltip";
			props.Add(definition);

			// ObjectReferenceNotNullVisibleResolver is given the exact image key above. Renaming
			// either string breaks the link between them.
			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Alternate Text";
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			props.Add(definition);

			// The caption default is an HTML entity string, and it is stored as written.
			definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
			definition.DisplayName = "Expand Label Caption";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
			definition.DisplayName = "Main Table Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
			definition.DisplayName = "Table Container Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "K2BT_MultipleComboFilterContainer");
			definition.DisplayName = "Table Filter Title Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
			definition.DisplayName = "Combo Title Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
			definition.DisplayName = "List Container Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
			definition.DisplayName = "List Filter Variable Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
			definition.DisplayName = "Grid Class";
			props.Add(definition);

			// Null default with no resolver.
			definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", null);
			definition.DisplayName = "Table Items To Select Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
			definition.DisplayName = "Label Item To Select Class";
			props.Add(definition);

			// From here on, the same variable places definitions under TagsCollection.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
			definition.DisplayName = "Filter Invite Message";
			props.Add(definition);

			// Integer column count with a default of 2.
			definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
			definition.DisplayName = "Tags Columns";
			props.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Caption";
			props.Add(definition);

			// Image-only reference with a null default and no resolver.
			definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			definition.DisplayName = "Add Tag Action Image";
			ImageRestriction(definition);
			props.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			definition.DisplayName = "Add Tag Action Class";
			props.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Tooltip";
			props.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
			definition.DisplayName = "Add Tag Action AlternateText";
			// The alternate text's visibility resolver is tied to AddMultipleFilterTagsActionImage
			// by its exact key.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			props.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
			definition.DisplayName = "Remove Tag Action Caption";
			props.Add(definition);

			// Image-only reference whose default image comes from DefaultImageResolver with the
			// name K2BActionTagRemove.
			definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", "");
			definition.DisplayName = "Remove Tag Action Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			props.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
			definition.DisplayName = "Remove Tag Action Class";
			props.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action Tooltip";
			props.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action AlternateText";
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			props.Add(definition);

			// The default holds two class names separated by a space.
			definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			definition.DisplayName = "Table Container Class";
			props.Add(definition);

			// Container and items class options with null defaults.
			definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", null);
			definition.DisplayName = "Table Grid Container Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
			definition.DisplayName = "Grid Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
			definition.DisplayName = "Responsive Table Inside Grid Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", null);
			definition.DisplayName = "Table All Items Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
			definition.DisplayName = "Table Selected Items Container Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
			definition.DisplayName = "Selected Description Variable Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
			definition.DisplayName = "Invisible Selected Value Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
			definition.DisplayName = "Items To Select Class";
			props.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
			definition.DisplayName = "Tags Variable Class";
			props.Add(definition);

			// Date range options start here. Their use in grid generation defaults to true.
			definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			definition.DisplayName = "Use Date Range Filters In Grid Generation";
			props.Add(definition);

			// The editor is named by a type-name string, so renaming that editor class is not
			// caught when this code compiles. The language defaults come from the Spanish, English
			// and Portuguese date range set resources.
			definition = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			definition.DisplayName = "Default Semantic Date Ranges";
			definition.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			definition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			props.Add(definition);

			definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			definition.DisplayName = "Main Table Class";
			props.Add(definition);

			// Three string options with plain defaults.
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

			// Default expressions are stored as text, "serverdate() - 30" and "servernow()", in
			// lower case as written.
			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			definition.DisplayName = "Manual Definition Default Date From";
			props.Add(definition);

			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			definition.DisplayName = "Manual Definition Default Date To";
			props.Add(definition);

			// Enum default OneField. The description says the value is ignored for DateTime and
			// list filters. This method only records the default and that text.
			definition = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			definition.DisplayName = "Manual Input Type";
			definition.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			props.Add(definition);

			// Order options. Server sorting defaults to true, and the order-by combo for simple
			// orders defaults to false.
			definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
			definition.DisplayName = "GenerateColumnHeaderSortingInServer";
			props.Add(definition);

			definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			props.Add(definition);

			// The key is ActivateSortablePropery exactly as written, and readers must match it
			// character for character. ActivateSortablePropertyVisibleResolver is attached.
			definition = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
			definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			props.Add(definition);

			// Labels category. The key below is spelled CheckBoxUnchedkedDescription, and readers
			// must use that exact string.
			definition = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			props.Add(definition);

			definition = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			props.Add(definition);

			// The caption defaults are K2BT_ names. The descriptions state that <AttDescription>
			// is replaced with the order attribute's description.
			definition = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			props.Add(definition);

			definition = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			props.Add(definition);

			definition = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			props.Add(definition);

			definition = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			props.Add(definition);

			definition = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			props.Add(definition);

			definition = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			props.Add(definition);

			// The other-type captions reuse the numeric ascending name and the character
			// descending name as defaults.
			definition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			props.Add(definition);

			definition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			props.Add(definition);

			// No category, description or default is given. The value comes only from
			// GenerateListProgramsResolver.
			definition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			definition.Resolvers.Add(new GenerateListProgramsResolver());
			props.Add(definition);

			// The template default places a percent sign on each side of the variable, inside a
			// like condition.
			definition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			props.Add(definition);

			// Predefined definition for the instance OverflowMenuPosition accessor.
			props.Add(OverflowMenuPositionProperty.Instance.Definition);

			// These two lines run last and rely on the base having defined Name and Description.
			// They hide both in the property grid.
			props.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			props.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Turns WebUserExperience into a tag string for this object, not the shared Instance. For
		/// example, a value of SmoothUX returns "SMOOTH", and any other value, including one the
		/// default resolver supplies, returns "COMPATIBLE".
		/// </summary>
		public string GetSmoothUXValue()
		{
			// The stored value is read as the WBP WebUserExperience_Enum and compared with its
			// SmoothUX member.
			if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.SmoothUX)
			{
				return "SMOOTH";
			}
			else
			{
				return "COMPATIBLE";
			}
		}

		/// <summary>
		/// True only when GetSmoothUXValue returns "SMOOTH". For example, WebUserExperience set to
		/// SmoothUX gives "SMOOTH", which gives true.
		/// </summary>
		public bool HasSmoothUX()
		{
			return (this.GetSmoothUXValue() == "SMOOTH");
		}

		/// <summary>
		/// Limits a reference definition to image objects. The reference is weak, the object
		/// excludes itself, and none or a missing object is disallowed. It assigns a new
		/// one-element Attributes array, so it replaces any attributes set earlier, and any later
		/// assignment to Attributes replaces it.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute images = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });


			images.DeclareReferences = ReferenceType.Weak;
			images.SelfExclude = true;
			images.AllowNone = false;
			images.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { images };
		}

		/// <summary>
		/// Cache subclass whose Get finds or builds the settings object of a given model through
		/// the fixed object GUID.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			/// <summary>
			/// Result rules: an existing K2BGeneralSettings under the GUID is returned. If its Guid
			/// differs, it is corrected first. If nothing suitable is found, a new object for the
			/// model is returned. The result is never null.
			/// </summary>
			public override K2BGeneralSettings Get(KBModel model)
			{
				K2BGeneralSettings generalSettings = null;

				// A non-null key means an object is stored under the fixed GUID. The key is
				// fetched again in the next statement for the actual load.
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
				{
					// The as cast gives null when the stored object is not a K2BGeneralSettings,
					// and the next test then treats that case like a missing one.
					generalSettings = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
				}

				// Nothing usable was found, so a new object is built for the model. Get itself
				// does not call Save on it.
				if (generalSettings == null)
				{
					generalSettings = new K2BGeneralSettings(model);
				}
				else if (!generalSettings.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					// The found object's Guid does not equal the fixed one, so it is overwritten
					// in memory before the save decision below.
					generalSettings.Guid = _GeneralSettingsObjectGUID;

					bool isFrozen;
					// A missing KBVersion counts as not frozen, so the save goes ahead. With a
					// frozen version, the Guid change stays in memory only.
					if (model.KB.DesignModel.KBVersion != null)
					{
						isFrozen = model.KB.DesignModel.KBVersion.IsFrozen;
					}
					else
					{
						isFrozen = false;
					}

					// The object is saved only when the version is not frozen, with ForceSave set
					// on the preferences passed to Save.
					if (!isFrozen)
					{
						// The preferences are created for this one save and request ForceSave.
						KBObjectSavePreferences preferences = new KBObjectSavePreferences();
						preferences.ForceSave = true;
						generalSettings.Save(preferences);
					}
				}

				// Returns the found object, the corrected one, or the newly built one.
				return generalSettings;
			}
		}
	}
	#endregion
}

/*
 * Defines the single settings object that each model keeps for the pattern's general defaults. It
 * declares the properties that object exposes and offers static shortcuts to read or write some of
 * them. ExtendObjectPropertyDefinition builds the property list, giving each entry a key, a type,
 * a category path, a text and a default, and attaches resolvers and reference restrictions. The
 * static accessors and GetPropertyValue calls then read those same keys as plain strings, so a key
 * must be spelled the same in both places. The static members always work on the object cached for
 * the current context model. GetK2BGeneralSettings and the nested settings class look the object
 * up by a fixed GUID for any other model, creating an instance when none is found and saving it
 * again when its Guid differs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Properties.WBP;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Helpers;
using Artech.Udm.Framework;

using LanviRa.Resources;
using Artech.Architecture.Language.Services;
using System.Drawing.Design;
using Artech.Common;
using Artech.Architecture.Common.Helpers.ApplicationData;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Events;
using Artech.Common.Properties.PropertyGridInfo;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.Entities
{
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Fixed GUID that keys the settings object in every model. settings.Get both searches by
		/// this value and writes it back onto a found object whose Guid differs, so every model's
		/// settings are tied to this one constant.
		/// </summary>
		private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
		/// <summary>
		/// Created once when the type is initialised. Because it is the private settings subclass,
		/// the instance.Get(model) call in GetK2BGeneralSettings runs the GUID lookup defined at
		/// the bottom of this class.
		/// </summary>
		private static SingleInstanceObject<K2BGeneralSettings> instance = new settings();

		/// <summary>
		/// Exposes the cache object itself. It is the same object that Instance and every static
		/// property below read through.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			get { return instance; }
		}

		/// <summary>
		/// Object for the current model as held by the cache. Every static property below reads and
		/// writes through it, so those properties never see another model's settings.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			get => instance.Instance;
		}

		/// <summary>
		/// Returns the settings for a given model. For the context model it reuses the cached
		/// Instance. For any other model it calls settings.Get directly, which looks the object up
		/// by GUID, or creates one. As a result, a model other than the context one gets its own
		/// object, not the one the static properties use.
		/// </summary>
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			if (model == Context.Model)
				return (K2BGeneralSettings)Instance;
			else
				return instance.Get(model);
		}

		#region DefaultUXConfiguration

		/// <summary>
		/// Unlike most accessors here, this reads through a typed property helper rather than a
		/// string key. The key and type therefore live in
		/// DefaultUxConfigurationProperty.PropertyDefinition, the same definition registered in the
		/// UX group.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			get => DefaultUxConfigurationProperty.Instance.GetValue(Instance);
			set => DefaultUxConfigurationProperty.Instance.SetValue(Instance, value);
		}

		#endregion
		#region TransactionDescriptionLayout
		/// <summary>
		/// The key is the plural "TransactionDescriptionsLayout", matching the string-typed
		/// definition in the Transaction group. The setter stores value.ToString() so the property
		/// holds text. The getter turns that text back into DescriptionLayoutValue through
		/// Property.ConvertTo.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get => Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			set => Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
		}
		#endregion
		#region FilterDescriptionLayout
		/// <summary>
		/// Same text round trip as TransactionDescriptionLayout, but keyed to
		/// "FiltersDescriptionsLayout", whose definition is also declared as string with "Left" and
		/// "Top" as its standard values.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get => Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			set => Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
		}
		#endregion
		#region IncludeGenericFilter
		/// <summary>
		/// Stores the bool directly, with no ToString, because the definition is typed bool with a
		/// default of true. ConvertTo turns the stored object back into bool on read.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get => Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
			set => Instance.SetPropertyValue("IncludeGenericFilter", value);
		}
		#endregion
		#region GridActionsVisibility
		/// <summary>
		/// Writes the enum value itself, matching a definition typed GridActionsVisibility whose
		/// constructor default is null and which carries GridActionsVisibilityResolver.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			get => Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
			set => Instance.SetPropertyValue("GridActionsVisibility", value);
		}
		#endregion
		#region GenerateRecordCountTextblock
		/// <summary>
		/// Keyed to the bool definition in the Panels group, which defaults to false.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			get => Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			set => Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
		}
		#endregion
		#region GeneratePanelTitles
		/// <summary>
		/// Goes through GeneratePanelTitlesProperty, whose PropertyDefinition is the first one
		/// registered in the Panels group. Key, type and accessor stay together in that helper.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get => GeneratePanelTitlesProperty.Instance.GetValue(Instance);
			set => GeneratePanelTitlesProperty.Instance.SetValue(Instance, value);
		}
		#endregion
		#region CollapsibleOpenImage
		/// <summary>
		/// Image reference with a null constructor default. Its default image comes from
		/// ImageResolver("LanviRaComponentOpen"), and ImageRestriction narrows the choices to image
		/// objects.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }

			set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}
		#endregion
		/// <summary>
		/// Resolves the stored reference against the current instance's model and returns that
		/// object's name. It expects the reference to name an object present in Instance.Model,
		/// because Name is read straight from the KBObject.Get result.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			get { return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
		}

		#region ComponentContainerCollapsedClass
		/// <summary>
		/// CSS class name stored as a plain string. Its default,
		/// "LanviRaTable_CollapsedComponentContainer", is set in the Components group.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }

			set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}
		#endregion
		#region ComponentContainerClass
		/// <summary>
		/// Reads and writes the "ComponentContainerClass" key, whose default is
		/// "LanviRaTable_ComponentContainer".
		/// </summary>
		public static string ComponentContainerClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }

			set { Instance.SetPropertyValue("ComponentContainerClass", value); }
		}
		#endregion
		#region ComponentIconClass
		/// <summary>
		/// Reads and writes the "ComponentIconClass" key, whose default is
		/// "LanviRaImage_ComponentIcon".
		/// </summary>
		public static string ComponentIconClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }

			set { Instance.SetPropertyValue("ComponentIconClass", value); }
		}
		#endregion
		#region CollapsibleCollapseImage
		/// <summary>
		/// Counterpart of CollapsibleOpenImage for the collapse state. Its default image comes from
		/// ImageResolver("LanviRaComponentCollapse").
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }

			set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}
		#endregion
		/// <summary>
		/// Same lookup as CollapsibleOpenImageName. It expects the collapse image reference to name
		/// an object in Instance.Model.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			get { return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
		}

		/// <summary>
		/// Reads this assembly's informational version and parses it with System.Version. Taking
		/// index [0] needs the attribute to be present. Version accepts only two to four
		/// dot-separated numbers, so text such as "2.5.1" gives major 2, minor 5, build 1 and
		/// revision -1, while a suffix like "2.5.1-beta" makes the constructor throw
		/// FormatException.
		/// </summary>
		private Version GetLanviRaVersion()
		{
			Assembly assembly = typeof(K2BGeneralSettings).Assembly;
			AssemblyInformationalVersionAttribute attribute = assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute;
			return new Version(attribute.InformationalVersion);
		}

		/// <summary>
		/// Registers this object's properties on top of the base ones. A single local definition
		/// variable is reassigned for each entry. Every DisplayName, Description, resolver or
		/// attribute shown is applied to the object just built, before it is passed to
		/// propDefinition.Add, and the next assignment starts from a fresh object, so nothing
		/// carries over between entries. The first constructor argument is the key that
		/// GetPropertyValue, SetPropertyValue and the static accessors use.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Runs first so that base definitions exist. The hidden-properties step at the end
			// fetches "Name" and "Description" with GetPropDefinition, and this method never adds
			// those itself.
			base.ExtendObjectPropertyDefinition(propDefinition);

			#region Panels

			// Reuses the helper's shared definition instead of building one, and only attaches the
			// resource description before adding it.
			PropDefinition definition = GeneratePanelTitlesProperty.PropertyDefinition;
			definition.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(definition);

			// Default false. The fourth argument repeats the key, and the readable text comes from
			// the resource message set next.
			definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			definition.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(definition);

			// No fixed default (null). GridActionsVisibilityResolver is attached, and the text
			// comes from resources.
			definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			definition.Resolvers.Add(new GridActionsVisibilityResolver());
			definition.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(definition);

			#endregion

			#region Transaction

			// Both Transaction flags default to true. Only the second one gets a friendlier
			// DisplayName.
			definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(definition);

			definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
			definition.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(definition);

			// Declared as string even though the static accessor works with
			// DescriptionLayoutValue. StandardValuesConverter together with
			// BasicValuesResolver("Left", "Top") offers those two texts, and
			// UXConfigurationDefaultResolver adds three values, "Top", "Left", "Left".
			definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);

			#endregion

			#region Collapsible
			// Image reference with a null default. ImageRestriction is applied before the
			// resolver, and it only touches Attributes, not Resolvers.
			definition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", string.Empty, null);
			definition.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(definition);

			definition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", string.Empty, null);
			definition.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(definition);
			#endregion

			#region Components

			// The three component CSS classes use string.Empty as description and a fixed default
			// class name. The static properties at the top read them back by the same keys.
			definition = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", string.Empty, "LanviRaImage_ComponentIcon");
			definition.DisplayName = "Component Icon Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", string.Empty, "LanviRaTable_ComponentContainer");
			definition.DisplayName = "Component Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", string.Empty, "LanviRaTable_CollapsedComponentContainer");
			definition.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(definition);

			#endregion

			#region Filters

			#region Generate Date Filters
			// Both date filter flags default to true. The DateTime variant is keyed separately, so
			// either can be switched off alone.
			definition = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
			definition.DisplayName = "Generate Date Filters";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
			definition.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(definition);
			#endregion

			#region Date Labels
			// No constructor default. The label comes from LanguageStringResolver, whose three
			// strings follow the Spanish, English, Portuguese order that the resource names in the
			// semantic date range entry show.
			definition = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", string.Empty);
			definition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			definition.DisplayName = "Label Date From";
			propDefinition.Add(definition);

			// Same resolver pattern as LabelDateFrom, with the description slot holding "Label
			// Date To" instead of an empty string.
			definition = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			definition.DisplayName = "Label Date To";
			definition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(definition);
			#endregion

			#region Default Date From
			// The default is expression text, "ServerDate() - 30", stored as a string. Nothing in
			// this class evaluates it.
			definition = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", string.Empty, "ServerDate() - 30");
			definition.DisplayName = "Default Date From";
			propDefinition.Add(definition);
			#endregion
			#region Default Date To
			// Pairs with DefaultDateFrom. Its default is the expression text "ServerDate()".
			definition = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", string.Empty, "ServerDate()");
			definition.DisplayName = "Default Date To";
			propDefinition.Add(definition);
			#endregion

			#region Search Button Layout
			// Default "Right", which is one of the two standard values "Right" and "Bottom"
			// offered through StandardValuesConverter.
			definition = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
			definition.DisplayName = "Search Button Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver("Right", "Bottom"));
			propDefinition.Add(definition);
			#endregion

			#region StringSearch
			// The default is a template holding the placeholders <attName> and <varName>. This
			// class stores it as text and never substitutes them.
			definition = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			definition.DisplayName = "String Search";
			propDefinition.Add(definition);
			#endregion

			#region Descriptions Layout
			// Mirrors the Transaction descriptions layout: string type, "Left"/"Top" standard
			// values and the same three UX-based values. The FilterDescriptionLayout accessor
			// reads it.
			definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);
			#endregion

			#region Default Summary Generator
			// Reference limited to procedures through the attribute's Guid list. AllowNone is true
			// here, unlike the theme and image references, so an empty choice is accepted. The
			// default comes from DefaultSummaryGeneratorResolver.
			definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			definition.DisplayName = "Default Summary Generator";
			definition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			// The attribute is built and configured fully before it is placed in a one-element
			// Attributes array. Assigning Attributes replaces any earlier array rather than
			// appending to it.
			KBObjectReferenceSettingsAttribute procedureReference = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			procedureReference.DeclareReferences = (ReferenceType)0;
			procedureReference.AllowNone = true;
			procedureReference.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { procedureReference };
			propDefinition.Add(definition);
			#endregion

			#region Filter Summary
			// Enum-typed property whose default is FilterSummaryRender_Enum.Tags. It has no
			// DisplayName, unlike its neighbours.
			definition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(definition);

			// The default is a message key string, not the message text itself. The same holds for
			// the other "K2BT_" defaults below.
			definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			definition.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(definition);
			#endregion

			#region Generic Filter
			// The default true backs the IncludeGenericFilter static accessor. The description
			// text states this is the default for Filter nodes.
			definition = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			definition.DisplayName = "Include Generic Filter";
			propDefinition.Add(definition);

			// Both generic filter texts default to message keys and carry no resolvers.
			definition = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			definition.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			definition.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(definition);
			#endregion

			#endregion

			#region Themes

			// The default is an empty KBObjectReference created here. AllowNone is false, so the
			// actual theme is expected to come from DefaultThemeResolver. The reference is limited
			// to StyleObject.Types.
			KBObjectReference defaultTheme = new KBObjectReference();
			definition = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", defaultTheme);
			definition.Resolvers.Add(new DefaultThemeResolver());
			definition.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeReference = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
			themeReference.DeclareReferences = (ReferenceType)0;
			themeReference.AllowNone = false;
			themeReference.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { themeReference };
			propDefinition.Add(definition);

			// Added as the helper defines it, with no local changes.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			// Default true. It sits in the same Theme group as the two theme references.
			definition = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", string.Empty, true);
			definition.DisplayName = "Set Object Theme";
			propDefinition.Add(definition);

			#endregion

			#region UX

			// Same helper definition that the DefaultUXConfiguration static property reads
			// through.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// Typed with the fully qualified WebUserExperience_Enum and given no constructor
			// default, so its value comes from DefaultWebUserExperienceResolver. GetSmoothUXValue
			// reads it by the key "WebUserExperience".
			definition = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", string.Empty);
			definition.DisplayName = "Web User Experience";
			definition.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(definition);

			#endregion

			#region Labels

			// Default true, with InvisibleResolver attached.
			definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
			definition.Resolvers.Add(new InvisibleResolver());
			definition.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(definition);

			// OrderedBy holds a message key, "K2BT_OrderedBy".
			definition = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", string.Empty, "K2BT_OrderedBy");
			definition.DisplayName = "OrderedBy";
			propDefinition.Add(definition);

			#region GridLevelHeaderTitle

			// Tooltip with a null default. The text comes from LanguageStringResolver in the same
			// three-language order.
			definition = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			definition.DisplayName = "GridLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);

			#endregion

			#region FreeStyleLevelHeaderTitle

			// Same tooltip values as GridLevelHeaderTitle, but stored under a separate key for
			// free-style grids.
			definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			definition.DisplayName = "FreeStyleLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);

			#endregion

			#endregion

			#region Actions

			#region Select Action In Combo Image
			// Uses the short constructor with no description or default. The image comes from
			// DefaultSelectActionInComboImageResolver, and ImageRestriction limits the choices to
			// images.
			definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
			definition.DisplayName = "SelectActionInComboImage";
			ImageRestriction(definition);
			definition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(definition);
			#endregion
			#region Select Action In Combo Tooltip
			// Tooltip message key stored under the Actions\TooltipText category.
			definition = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", string.Empty, "K2BT_ComboActionSelectorTooltip");
			definition.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(definition);
			#endregion
			#region Add Start/End Captions In Combo Actions
			// Default false. UXConfigurationDefaultResolver(false, false, true) yields true only
			// in its third position.
			definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", string.Empty, false);
			definition.DisplayName = "Add Start/End Captions In Combo Actions";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(definition);
			#endregion

			#region RowSelectionScope
			// Default "AllSelectedRows", which is one of the two standard values,
			// "OnlyVisibleRows" and "AllSelectedRows".
			definition = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
			definition.DisplayName = "RowSelectionScope";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver("OnlyVisibleRows", "AllSelectedRows"));
			propDefinition.Add(definition);
			#endregion

			// The two selection error properties default to message keys and differ only in key
			// and DisplayName.
			definition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", string.Empty, "K2BT_MoreThanOneRowSelectedError");
			definition.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(definition);

			definition = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", string.Empty, "K2BT_NoRowsSelectedError");
			definition.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(definition);

			// Default true, shown as "Default Action Refresh Grid Value".
			definition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", string.Empty, true);
			definition.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(definition);

			#region Confirmation
			// The default keeps its surrounding double quotes as part of the stored text, unlike
			// the ConfirmOK and ConfirmCancel defaults.
			definition = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", string.Empty, "\"K2BT_AreYouSure\"");
			definition.DisplayName = "ConfirmMessage";
			propDefinition.Add(definition);

			// The confirmation button captions default to message keys. Their CSS classes are
			// separate properties whose defaults come from UX-based resolvers.
			definition = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", string.Empty, "K2BT_ConfirmOk");
			definition.DisplayName = "ConfirmOK";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", string.Empty, null);
			// Picks the CSS class per UX configuration: the first two share the LanviRa confirm
			// class and the third uses "Button_Confirm".
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			definition.DisplayName = "ConfirmOKClass";
			propDefinition.Add(definition);

			// Cancel caption message key. It pairs with ConfirmCancelClass below.
			definition = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", string.Empty, "K2BT_ConfirmCancel");
			definition.DisplayName = "ConfirmCancel";
			propDefinition.Add(definition);

			// Null default, with three UX-based values. The first is "Button_Standard", the second
			// a LanviRa grey action class, and the third the same "Button_Confirm" used for the OK
			// button.
			definition = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", string.Empty, null);
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			definition.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(definition);
			#endregion

			#region PopUp
			// PopUpAutoresize defaults to true and gets no DisplayName. Height and width below are
			// plain int defaults, 430 and 650.
			definition = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", string.Empty, true);
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", string.Empty, 430);
			definition.DisplayName = "PopUpHeight";
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", string.Empty, 650);
			definition.DisplayName = "PopUpWidth";
			propDefinition.Add(definition);
			#endregion

			// The constructor default is false, but UXConfigurationDefaultResolver(true, true,
			// false) gives true in the first two positions.
			definition = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
			definition.DisplayName = "Hide Search Button";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Same resolver values as HideSearchButton, with a constructor default of true.
			definition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
			definition.DisplayName = "Execute Combo Action On Click";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			#region Image Action
			// int default of 20.
			definition = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", string.Empty, 20);
			definition.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(definition);
			#endregion

			#endregion

			#region Report

			#region Title Font
			// Each report font defaults to the generic monospace family, with sizes in points (the
			// Font constructor's default unit). The title is 26 bold, NotAuthorized 20 bold, the
			// filter description and columns 8 bold, and the filter field and row field 8 regular.
			// FontEditor and FontConverter are passed for editing, and new Font objects are
			// created on each call to this method.
			definition = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Title Font";
			propDefinition.Add(definition);
			#endregion
			#region NotAuthorized Font
			definition = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "NotAuthorized Font";
			propDefinition.Add(definition);
			#endregion
			#region Filter Desc Font
			definition = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Desc Font";
			propDefinition.Add(definition);
			#endregion
			#region Filter Field Font
			definition = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Field Font";
			propDefinition.Add(definition);
			#endregion
			#region Columns Font
			definition = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Columns Font";
			propDefinition.Add(definition);
			#endregion
			#region Row Field Font
			definition = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Row Field Font";
			propDefinition.Add(definition);
			#endregion
			#region NotAuthorizedToViewReport
			// Label message key placed under its own Report\Label category.
			definition = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			definition.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(definition);
			#endregion
			#region SpaceBetweenColumns
			// int default of 8, stored next to the report fonts.
			definition = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			definition.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(definition);
			#endregion

			#endregion

			#region Security

			// Both security flags default to true.
			definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			definition.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(definition);

			definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(definition);

			#endregion

			#region Grid

			#region Use Base Trn
			// Default true. The description text contains a double space, kept as written.
			definition = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
			definition.DisplayName = "UseBaseTrn";
			propDefinition.Add(definition);
			#endregion

			#region NoResultsLabel
			// Label message key used when a grid has no rows.
			definition = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			definition.DisplayName = "NoResultsLabel";
			propDefinition.Add(definition);
			#endregion

			#region RecordCountCaption
			// Its description comes from a resource message, while the default is the message key
			// "K2BT_RecordCountCaption".
			definition = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			definition.DisplayName = "RecordCountCaption";
			propDefinition.Add(definition);
			#endregion

			#region AvailableConditionalClasses
			// One comma-separated string with no spaces, listing ten class names. It is stored
			// whole, and nothing here splits it.
			definition = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			definition.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(definition);
			#endregion

			#region ShowActionsOnlyIfAvailable
			// Default true, with UX-based values true, true, false.
			definition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
			definition.DisplayName = "ShowActionsOnlyIfAvailable";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);
			#endregion

			#region Use GX Paging
			// Default false. It is one of the few grid flags that starts off.
			definition = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
			definition.DisplayName = "UseGenexusPaging";
			propDefinition.Add(definition);
			#endregion

			#endregion

			#region Universal Default Data Selector
			// Data selector reference with no default. It uses the same DeclareReferences value
			// and SelfExclude setting as ImageRestriction, and AllowNone is false.
			definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			definition.DisplayName = "UniversalDefaultDataSelector";
			KBObjectReferenceSettingsAttribute dataSelectorReference = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorReference.DeclareReferences = (ReferenceType)1;
			dataSelectorReference.SelfExclude = true;
			dataSelectorReference.AllowNone = false;
			dataSelectorReference.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { dataSelectorReference };
			propDefinition.Add(definition);
			#endregion

			#region Clean Filters
			// Enum default CleanFiltersActionBehavior_Enum.ResetFilters. Whether the action is
			// generated at all is the separate bool below, which defaults to false.
			definition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			definition.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(definition);

			definition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			definition.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(definition);
			#endregion

			#region User Feedback
			// Default true, with UX-based values true, true, false.
			definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", string.Empty, true);
			definition.DisplayName = "GenerateMessageQueueDisplayCode";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);
			#endregion

			#region Responsive
			// Stored under the key "UseNewPagination" but shown as "UsePaginationBar". The two
			// caption properties below attach PaginationBarVisibleResolver.
			definition = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			definition.DisplayName = "UsePaginationBar";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Defaults are the HTML entities &laquo; and &raquo; kept as literal text. The key
			// "PageLastCaption" is displayed as "Page Previous Caption".
			definition = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			definition.DisplayName = "Page Previous Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
			definition.DisplayName = "Page Next Caption";
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(definition);

			// Default true, with no DisplayName.
			definition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
			propDefinition.Add(definition);
			#endregion

			#region Grid
			// Shared category path for the next group of grid properties. It is reassigned later
			// for the multiple-filter groups, so each use reads whatever value it holds at that
			// point.
			string parentTag = @"\General\Grid";

			#region Rows Per Page Variable Caption

			// Message key used as the caption of the rows-per-page variable.
			definition = new PropDefinition("RowsPerPage", typeof(string), parentTag, "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			definition.DisplayName = "RowsPerPage";
			propDefinition.Add(definition);

			#endregion
			#region Freeze Column Titles
			// Enum default FreezeColumnTitlesEnum.Runtime. The description explains the fallback
			// this value depends on.
			definition = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), parentTag, "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			definition.DisplayName = "Freeze Column Titles";
			propDefinition.Add(definition);
			#endregion

			#region Horizontal Scroll
			// Enum default HorizontalScrollEnum.Unset.
			definition = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), parentTag, "Horizontal Scroll", HorizontalScrollEnum.Unset);
			definition.DisplayName = "Horizontal Scroll";
			propDefinition.Add(definition);
			#endregion

			#region PersistSelectedRows

			// Uses a six-argument constructor: the text appears twice and true comes last.
			definition = new PropDefinition("PersistSelectedRows", typeof(bool), parentTag, "Persist Selected Rows", "Persist Selected Rows", true);
			definition.DisplayName = "PersistSelectedRows";
			propDefinition.Add(definition);
			#endregion

			#region CheckBox Column Class
			// The checkbox column, check-all and container classes use the literal
			// @"\General\Grid", the same text parentTag holds at this point.
			definition = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			definition.DisplayName = "CheckBox Column Class";
			propDefinition.Add(definition);
			#endregion

			#region Check All Class
			definition = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			definition.DisplayName = "Check All Class";
			propDefinition.Add(definition);
			#endregion

			#region Check All And Grid Container Class
			definition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			definition.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(definition);
			#endregion

			#region Grid Settings
			// Default true, with UX-based values true, true, false.
			definition = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			definition.DisplayName = "GenerateGridSettings";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// No default. The label comes from GridSettingsLabelresolver.
			definition = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
			definition.DisplayName = "GridSettingsLabel";
			definition.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(definition);

			// No constructor default. Only the second of the three UX-based values is non-empty:
			// an HTML character reference.
			definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			definition.DisplayName = "GridSettingsExpandSymbol";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(definition);
			#endregion

			#endregion

			#region Responsive Web Design

			// The default is assigned through DefaultValue after construction instead of as a
			// constructor argument, AlignFields.
			definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", string.Empty);
			definition.DisplayName = "No Skip Responsive Sizes Default";
			definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(definition);

			#endregion

			#region Advanced Filters

			#region Generate Collapsible Advanced Filters
			// Default false. The start state below carries a visible resolver, whose logic is
			// defined in its own class.
			definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			definition.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(definition);
			#endregion
			#region Collapsible Advanced Filters Start State
			// Enum default CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse.
			definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			definition.DisplayName = "Collapsible Advanced Filters Start State";
			definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(definition);
			#endregion
			#region Advanced Filter Title Label
			// The advanced filters title and empty state text pass null as the description and a
			// message key as the default.
			definition = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			definition.DisplayName = "Advanced Filters Title";
			propDefinition.Add(definition);
			#endregion
			#region Advanced Filters Empty State Text
			definition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			definition.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(definition);
			#endregion
			#region Advanced Filter Group Class
			// The four advanced filter class names get their defaults through DefaultValue rather
			// than the constructor.
			definition = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", string.Empty);
			definition.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(definition);
			#endregion
			#region Advanced Filters Empty State Class
			definition = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", string.Empty);
			definition.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(definition);
			#endregion
			#region Advanced Filter Row Class
			definition = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", string.Empty);
			definition.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(definition);
			#endregion
			#region Filter Option Combo Class
			definition = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", string.Empty);
			definition.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(definition);
			#endregion
			#region Empty Item Text
			// The combo empty item text and the add caption default to message keys, and neither
			// sets a DisplayName.
			definition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(definition);
			#endregion
			#region Add Filter Action Caption
			definition = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);
			#endregion
			#region Add Filter Action Image
			// Image reference with no default and no resolver. Only ImageRestriction is applied.
			definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			ImageRestriction(definition);
			propDefinition.Add(definition);
			#endregion
			#region Add Filter Action Class
			// Class default set through DefaultValue: "LanviRaButton_FlatAction".
			definition = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", string.Empty);
			definition.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(definition);
			#endregion
			#region Add Filter Action Tooltip
			definition = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);
			#endregion
			#region Add Filter Action Alternate Text
			// No default. The text comes from AddFilterActionAlternateTextResolver.
			definition = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", string.Empty);
			definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(definition);
			#endregion
			#region Remove Filter Action Caption
			definition = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);
			#endregion
			#region Remove Filter Action Image
			// Unlike the add image, this one gets a default from
			// RemoveFilterActionImageDefaultResolver.
			definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			ImageRestriction(definition);
			definition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(definition);
			#endregion
			#region Remove Filter Action Class
			// Class default set through DefaultValue: "Image_Action".
			definition = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", string.Empty);
			definition.DefaultValue = "Image_Action";
			propDefinition.Add(definition);
			#endregion
			#region Remove Filter Action Tooltip
			definition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);
			#endregion
			#region Remove Filter Action Alternate Text
			// The remove alternate text has its own resolver, mirroring the add action.
			definition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", string.Empty);
			definition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(definition);
			#endregion

			#endregion

			#region Multi Filters

			#region Combo Filters
			// From here on parentTag points at the multiple-combo category, so every definition up
			// to the tags group lands there.
			parentTag = @"Grid\Filters\MultipleFilters\MultipleCombo";

			// int default: at most 3 items in the summary.
			definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), parentTag, string.Empty, 3);
			definition.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), parentTag, string.Empty, true);
			definition.DisplayName = "Allow Search In List";
			propDefinition.Add(definition);

			// LanguageStringResolver is given three empty strings, one per language.
			definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), parentTag, string.Empty);
			definition.DisplayName = "Search In List Invite Message";
			definition.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), parentTag, string.Empty, true);
			definition.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), parentTag, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(definition);

			// The key is "MultipleFiltersGenerateClearSelectionActionImage", without "Combo". The
			// alternate text definition below refers to it by this exact string.
			definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), parentTag, string.Empty, null);
			definition.DisplayName = "Clear Selection Action Image";
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), parentTag, string.Empty, "LanviRaButton_FlatAction");
			definition.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), parentTag, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), parentTag, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Alternate Text";
			// The string argument must match the image property's key exactly, otherwise the
			// resolver points at a property that does not exist. Renaming the image key means
			// updating this string.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(definition);

			// Default caption text for the expand label, stored as written.
			definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), parentTag, string.Empty, "&#x25BC");
			definition.DisplayName = "Expand Label Caption";
			propDefinition.Add(definition);

			// The combo table, title, list and grid classes are plain strings with fixed defaults.
			definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), parentTag, string.Empty, "LanviRaTable_MultipleComboMainTable");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), parentTag, string.Empty, "LanviRaTable_MultipleComboContainer");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), parentTag, string.Empty, "K2BT_MultipleComboFilterContainer");
			definition.DisplayName = "Table Filter Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), parentTag, string.Empty, "LanviRaTextBlock_MultipleComboTitle");
			definition.DisplayName = "Combo Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), parentTag, string.Empty, "LanviRaMultipleFilterListContainer");
			definition.DisplayName = "List Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), parentTag, string.Empty, "LanviRa_FilterAttributeInCombo");
			definition.DisplayName = "List Filter Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), parentTag, string.Empty, "FreeStyleGrid_WPB");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			// Null default, so no class is preset for the items-to-select table.
			definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), parentTag, string.Empty, null);
			definition.DisplayName = "Table Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), parentTag, string.Empty, "AttributeInMultipleCombo_Filter");
			definition.DisplayName = "Label Item To Select Class";
			propDefinition.Add(definition);
			#endregion

			#region Tags Collection Filters
			// parentTag is reassigned to the tags collection category for every definition in this
			// group.
			parentTag = @"Grid\Filters\MultipleFilters\TagsCollection";

			definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), parentTag, null, "K2BT_MultipleFilterSelect");
			definition.DisplayName = "Filter Invite Message";
			propDefinition.Add(definition);

			// int default: tags laid out in 2 columns.
			definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), parentTag, string.Empty, 2);
			definition.DisplayName = "Tags Columns";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), parentTag, null, "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(definition);

			// Image reference with a null default and no resolver. Its alternate text is tied to
			// it by name below.
			definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), parentTag, string.Empty, null);
			definition.DisplayName = "Add Tag Action Image";
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), parentTag, string.Empty, "LanviRaButton_FlatAction");
			definition.DisplayName = "Add Tag Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), parentTag, "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), parentTag, string.Empty);
			definition.DisplayName = "Add Tag Action AlternateText";
			// Refers to "AddMultipleFilterTagsActionImage" by exact key.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), parentTag, string.Empty, string.Empty);
			definition.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(definition);

			// ImageRestriction applies, and the default image comes from
			// DefaultImageResolver("K2BActionTagRemove").
			definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), parentTag, string.Empty, string.Empty);
			definition.DisplayName = "Remove Tag Action Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), parentTag, string.Empty, "LanviRaTagAction_Remove");
			definition.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), parentTag, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), parentTag, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action AlternateText";
			// Refers to "RemoveMultipleFilterTagsActionImage" by exact key.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			// The default holds two class names separated by a space, stored as one string.
			definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), parentTag, string.Empty, "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			// Null default, so no grid container class is preset.
			definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), parentTag, string.Empty, null);
			definition.DisplayName = "Table Grid Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), parentTag, string.Empty, "FreeStyleGrid");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), parentTag, string.Empty, "LanviRaTagsCollectionContainer");
			definition.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), parentTag, string.Empty, null);
			definition.DisplayName = "Table All Items Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), parentTag, string.Empty, "LanviRaTable_FilterTag");
			definition.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), parentTag, string.Empty, "LanviRaAttribute_TagDescription");
			definition.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), parentTag, string.Empty, "LanviRaAttribute_Invisible");
			definition.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), parentTag, string.Empty, "K2BT_TagsCollectionFilter_SelectContainer");
			definition.DisplayName = "Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), parentTag, string.Empty, "LanviRaAttribute_BorderlessFilter");
			definition.DisplayName = "Tags Variable Class";
			propDefinition.Add(definition);

			#endregion

			#endregion

			#region Date Range Filters
			// Default true for date range filters in generated grids. All entries in this group
			// use the literal "Grid\\Filters\\DateRangeFilters" path.
			definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", string.Empty, true);
			definition.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(definition);

			#region Semantic Date Range Default Value
			// Collection-typed property whose editor is named by a string. That type name is only
			// resolved by name, so a typo is not caught by the compiler. The language-specific
			// defaults come from three resources.
			definition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", string.Empty);
			definition.DisplayName = "Default Semantic Date Ranges";
			definition.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			definition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(definition);
			#endregion

			// The main table class default is "LanviRaTable_SideTextContainer". The manual
			// definition class below defaults to an empty string.
			definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", string.Empty, "LanviRaTable_SideTextContainer");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", string.Empty, string.Empty);
			definition.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(definition);

			// Separator class "SideLabel" and separator text "-" are two separate properties.
			definition = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", string.Empty, "SideLabel");
			definition.DisplayName = "Separator Class";
			propDefinition.Add(definition);
			definition = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", string.Empty, "-");
			definition.DisplayName = "Separator Text";
			propDefinition.Add(definition);

			// Message key for the option that switches to manual date entry.
			definition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			definition.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(definition);

			// Defaults are expression text in lower case, "serverdate() - 30" and "servernow()".
			// They are stored, not evaluated.
			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			definition.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			definition.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(definition);

			// Enum default DateRangeManualInputType_Enum.OneField. The Description states where
			// this default is ignored.
			definition = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			definition.DisplayName = "Manual Input Type";
			definition.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(definition);
			#endregion

			#region Orders

			#region Server sorting

			// Default true for sorting from column headers on the server.
			definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			definition.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(definition);

			#endregion

			// Default false, so the Order by combo is not shown when only simple orders exist.
			definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(definition);

			#region Ordering by column header
			// The key is spelled "ActivateSortablePropery", and lookups must use that exact
			// spelling. Default false, with ActivateSortablePropertyVisibleResolver attached.
			definition = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
			definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(definition);
			#endregion

			#endregion

			#region CheckBox Descriptions

			// The defaults are "GXM_Yes" and "GXM_No". The unchecked key is spelled
			// "CheckBoxUnchedkedDescription" and must be read with that spelling.
			definition = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(definition);

			#endregion

			#region Order Label Captions

			// Each caption default is a message key. The OtherType pair reuses the numeric
			// ascending and character descending keys rather than having keys of its own.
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
			#endregion

			#region Generate List Programs
			// Empty category and description and no default, so the value comes from
			// GenerateListProgramsResolver.
			definition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			definition.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(definition);
			#endregion

			#region GenericFilterStringSearchTemplate
			// Similar to StringSearch, but the template concatenates "%" before and after
			// &<varName>, so the variable is wrapped in wildcards instead of compared as typed. It
			// is stored under the plain "Filters" category.
			definition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", string.Empty, "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(definition);
			#endregion

			#region Hidden properties
			// Works only because the base call at the start has already registered "Name" and
			// "Description". An InvisibleResolver is attached to each.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
			#endregion
		}

		/// <summary>
		/// Maps the stored WebUserExperience value to text. Only WebUserExperience_Enum.Smooth
		/// yields "SMOOTH", and every other value yields "COMPATIBLE".
		/// </summary>
		public string GetSmoothUXValue()
		{
			if (this.GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.Smooth)
				return "SMOOTH";
			else
				return "COMPATIBLE";
		}

		/// <summary>
		/// True only when GetSmoothUXValue returns "SMOOTH", that is, when WebUserExperience is
		/// Smooth.
		/// </summary>
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Restricts a reference property to image objects and sets DeclareReferences, SelfExclude
		/// true, AllowNone false and AllowMissingObject false. It replaces definition.Attributes
		/// with a one-element array, so calling it would drop any attributes set earlier on that
		/// definition.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute imageReference = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageReference.DeclareReferences = (ReferenceType)1;
			imageReference.SelfExclude = true;
			imageReference.AllowNone = false;
			imageReference.AllowMissingObject = false;
			definition.Attributes = new System.Attribute[] { imageReference };
		}

		/// <summary>
		/// Lookup used by GetK2BGeneralSettings for models other than the context one. It finds the
		/// settings object through the fixed GUID.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			/// <summary>
			/// Returns the settings object stored under the fixed GUID. A key lookup that finds
			/// nothing, or finds an object that is not K2BGeneralSettings, gives a new
			/// K2BGeneralSettings(model). A found object whose Guid differs from the constant is
			/// given the constant and saved, unless the KB version is frozen.
			/// </summary>
			public override K2BGeneralSettings Get(KBModel model)
			{
				K2BGeneralSettings generalSettings = null;
				// GetKey runs once as a guard and again for the actual fetch. The "as" cast leaves
				// generalSettings null when the stored object has a different type.
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
					generalSettings = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;

				// Falls back to a fresh object for this model. This branch returns it without
				// saving.
				if (generalSettings == null)
					return new K2BGeneralSettings(model);

				// Only a found object whose Guid does not already equal the fixed GUID is updated
				// here. Otherwise it is returned unchanged.
				if (!generalSettings.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					generalSettings.Guid = _GeneralSettingsObjectGUID;

					// A missing KBVersion counts as not frozen, so the save still happens in that
					// case.
					bool frozen = false;
					if (model.KB.DesignModel.KBVersion != null)
						frozen = model.KB.DesignModel.KBVersion.IsFrozen;

					if (!frozen)
					{
						// ForceSave is set before Save is called. On a frozen version the Guid is
						// still changed in memory, but nothing is saved.
						KBObjectSavePreferences preferences = new KBObjectSavePreferences();
						preferences.ForceSave = true;
						generalSettings.Save(preferences);
					}
				}
				return generalSettings;
			}
		}
	}
}

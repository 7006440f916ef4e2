/*
 * Keeps one settings object per knowledge-base model that holds the general generation options,
 * and declares the full catalogue of those options with categories, defaults, value lists,
 * resolvers and object-reference rules. The static constructor fixes the GUID used to find the
 * stored object and creates a single-instance cache. The nested settings class does the per-model
 * loading: it finds the object by that GUID, or builds a new one. The typed static accessors all
 * read and write through Instance, so they act on the cache's current object.
 * ExtendObjectPropertyDefinition appends each definition after the base class's own.
 * ImageRestriction attaches the shared image-reference constraint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.Public | ObjectTypeFlags.Visible | ObjectTypeFlags.GenerateWebComponent | ObjectTypeFlags.GenerateClass)]
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class SELDAZOGeneralSettings : KBObject
	{
		/// <summary>
		/// Runs once, before any static member of the class is used. It sets the lookup GUID before
		/// creating the cache. Every later settings.Get call reads that GUID, so the field has to
		/// be assigned before anything can ask the cache for an object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static SELDAZOGeneralSettings()
		{
			// Every model's settings object is found under this one fixed GUID. If the value
			// changed, KBObject.GetKey would not find objects stored under the old value, and
			// settings.Get would fall through to building a new object.
			_GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
			// The cache's per-model loading is done by the nested settings class, which overrides
			// Get.
			instance = new settings();
		}

		/// <summary>
		/// Gets the cache of the one instance of <code>SELDAZOGeneralSettings</code>.
		/// </summary>
		/// <value>
		/// The cache of the one <code>SELDAZOGeneralSettings</code> instance.
		/// </value>
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
		{
			// Hands out the cache itself, so callers can ask it for the object of a model other
			// than the current context's.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return instance; }
		}

		/// <summary>
		/// Gets the one instance of <code>SELDAZOGeneralSettings</code> per model.
		/// </summary>
		/// <value>
		/// The one <code>SELDAZOGeneralSettings</code> instance of the model.
		/// </value>
		public static SELDAZOGeneralSettings Instance
		{
			// This is the object GetSELDAZOGeneralSettings uses for Context.Model. Every typed
			// static accessor in this class reads and writes through this property, so they all
			// act on this same cached object and never on another model's.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return instance.Instance; }
		}

		/// <summary>
		/// Gets the one <code>SELDAZOGeneralSettings</code> for the specified model.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			// For the context model this reuses the cached Instance. For any other model it calls
			// settings.Get directly. That repeats the key lookup on every call and may also
			// reassign and save the object's GUID, as shown in Get.
			return (model == Context.Model) ? Instance : instance.Get(model);
		}

		/// <summary>
		/// Works through a dedicated property object rather than a string key. The same object's
		/// PropertyDefinition is registered in ExtendObjectPropertyDefinition, so the name and type
		/// used here match the declared definition.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// The key is declared as a string with Left and Top as listed values. Reads therefore
		/// convert the stored text to the enum, and writes store value.ToString(), the enum
		/// member's name. For example, writing the member named Left stores the text "Left".
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Same string-backed pattern as TransactionDescriptionLayout, read and written under the
		/// filters layout key. That key is declared separately and has its own value list and
		/// default resolver.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Declared as bool with a default of true. The value passes through unchanged on write,
		/// unlike the layout accessors, which convert the enum to text before storing it.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The definition has the enum type and a null default, plus GridActionsVisibilityResolver.
		/// What a read returns before any write therefore depends on that resolver and on how
		/// Property.ConvertTo treats an unset value.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// Declared as bool with a default of false, so a new settings object reports false until
		/// something sets it.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Uses a property object like DefaultUXConfiguration. Its PropertyDefinition is reused in
		/// ExtendObjectPropertyDefinition, and only the description is replaced there.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// Parses the assembly's informational version attribute into a Version. Indexing [0]
		/// throws when the attribute is absent. The Version constructor throws on text that is not
		/// plain dotted numbers: "1.2.3" parses, while "1.2.3-beta" raises a FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return
				new Version(
					(typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(
						typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
		}

		/// <summary>
		/// Builds the full property catalogue for this object type. Each definition is fully
		/// configured before it is added, so nothing is changed after registration. The constructor
		/// pattern used throughout is name, value type, category path, description text and default
		/// value. Some entries leave the default out, or set DefaultValue afterwards instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Runs first so the base definitions, among them Name and Description, already exist
			// when the last two statements look them up with GetPropDefinition.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// This one variable is reused for every definition. Each assignment starts a fresh
			// PropDefinition, or takes the one supplied by a property helper.
			PropDefinition propDef;

			// Takes the definition from the helper so that the typed GeneratePanelTitles accessor
			// and the declared key and type stay identical. Only the description text is set here.
			propDef = GeneratePanelTitlesProperty.PropertyDefinition;
			propDef.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(propDef);

			// A null category places this entry outside the category paths used elsewhere. The
			// boxed false is the default the typed accessor sees on a new object.
			propDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", (object)false);
			propDef.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(propDef);

			// No default is given, so the initial value is left to GridActionsVisibilityResolver.
			propDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			propDef.Resolvers.Add(new GridActionsVisibilityResolver());
			propDef.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(propDef);

			// Default true. This key has no typed accessor in this class, so it is reached only
			// through its string name.
			propDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction",
				"GenerateGridRowSettingsSlot", true);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction",
				"GenerateAutoLinksInTransaction", true);
			propDef.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(propDef);

			// Typed as string rather than the enum so the standard-values converter can present
			// the two strings from BasicValuesResolver as a drop-down.
			// UXConfigurationDefaultResolver takes three candidate values, and which one applies
			// is decided inside that resolver.
			propDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
			propDef.DisplayName = "Descriptions Layout";
			// The converter is named by assembly-qualified type name, which is resolved from that
			// text rather than through a direct type reference.
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(propDef);

			// A null default means no image is chosen until ImageResolver supplies one under the
			// given name. ImageRestriction replaces the whole Attributes array, so it is called
			// before anything else could add attributes.
			propDef = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(propDef);

			// Style class names are stored as plain strings. The default here is the text given,
			// and nothing checks that the class exists.
			propDef = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", (object)"LanviRaImage_ComponentIcon");
			propDef.DisplayName = "Component Icon Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", (object)"LanviRaTable_ComponentContainer");
			propDef.DisplayName = "Component Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", (object)"LanviRaTable_CollapsedComponentContainer");
			propDef.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(propDef);

			// The date and date-time filter flags both default to true.
			propDef = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", (object)true);
			propDef.DisplayName = "Generate Date Filters";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", (object)true);
			propDef.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(propDef);

			// LanguageStringResolver receives three language variants of the label. Which one
			// applies is decided inside that resolver, not here.
			propDef = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			propDef.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			propDef.DisplayName = "Label Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			propDef.DisplayName = "Label Date To";
			propDef.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(propDef);

			// The default is the literal expression text "ServerDate() - 30", stored as a string.
			// It is never evaluated here.
			propDef = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", (object)"ServerDate() - 30");
			propDef.DisplayName = "Default Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", (object)"ServerDate()");
			propDef.DisplayName = "Default Date To";
			propDefinition.Add(propDef);

			// The default "Right" is one of the two values offered by BasicValuesResolver.
			// Changing the default to a value outside that list would leave it off the drop-down.
			propDef = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", (object)"Right");
			propDef.DisplayName = "Search Button Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(propDef);

			// The default condition text carries the <attName> and <varName> placeholders as
			// written. No substitution happens in this class.
			propDef = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", (object)"<attName> like &<varName>");
			propDef.DisplayName = "String Search";
			propDefinition.Add(propDef);

			// Mirrors the transaction layout definition, under the key read by the
			// FilterDescriptionLayout accessor. The converter, value list and three-way default
			// resolver are all the same.
			propDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			propDef.DisplayName = "Descriptions Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(propDef);

			// Limited to procedure objects and declared as a hard reference. AllowNone is true, so
			// the setting may stay empty, while AllowMissingObject false rejects a reference to an
			// object that does not exist. The default comes from DefaultSummaryGeneratorResolver.
			propDef = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			propDef.DisplayName = "Default Summary Generator";
			propDef.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			KBObjectReferenceSettingsAttribute summaryGeneratorAttribute;
			summaryGeneratorAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Procedure });
			summaryGeneratorAttribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard;
			summaryGeneratorAttribute.AllowNone = true;
			summaryGeneratorAttribute.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { summaryGeneratorAttribute };
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", (object)"K2BT_FilterSummaryEmptyState");
			propDef.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(propDef);

			// The description states this value is the default for the matching property on Filter
			// nodes. The typed IncludeGenericFilter accessor reads it.
			propDef = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			propDef.DisplayName = "Include Generic Filter";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			propDef.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			propDef.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(propDef);

			// The default is an empty KBObjectReference rather than null. Because AllowNone is
			// false, a theme must be chosen, and DefaultThemeResolver can supply one.
			propDef = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", new KBObjectReference());
			propDef.Resolvers.Add(new DefaultThemeResolver());
			propDef.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeAttribute;
			// Limited to theme objects with a hard reference, unlike the weak image references set
			// up later.
			themeAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Theme });
			themeAttribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard;
			themeAttribute.AllowNone = false;
			themeAttribute.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { themeAttribute };
			propDefinition.Add(propDef);

			// Added exactly as the helper defines it. Unlike GeneratePanelTitles, its description
			// is not overridden.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			propDef = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", (object)true);
			propDef.DisplayName = "Set Object Theme";
			propDefinition.Add(propDef);

			// This is the definition the typed DefaultUXConfiguration accessor reads through its
			// property object.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// The type is the MODEL WebUserExperience enum, and the default comes from
			// DefaultWebUserExperienceResolver. GetSmoothUXValue reads this same key.
			propDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			propDef.DisplayName = "Web User Experience";
			propDef.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", (object)true);
			propDef.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", (object)"K2BT_OrderedBy");
			propDef.DisplayName = "OrderedBy";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			propDef.DisplayName = "GridLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			propDef.DisplayName = "FreeStyleLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			// One variable is reused for several image constraints. Each use creates a new
			// attribute instance, so no two definitions share one attribute object.
			KBObjectReferenceSettingsAttribute imageAttribute;

			// Sets up the same image constraint that ImageRestriction builds, written inline. It
			// has no default value and relies on DefaultSelectActionInComboImageResolver.
			propDef = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
			propDef.DisplayName = "SelectActionInComboImage";
			imageAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Image });
			imageAttribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak;
			imageAttribute.SelfExclude = true;
			imageAttribute.AllowNone = false;
			imageAttribute.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { imageAttribute };
			propDef.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", (object)"K2BT_ComboActionSelectorTooltip");
			propDef.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(propDef);

			// The boxed false is the declared default. UXConfigurationDefaultResolver is given
			// three bool candidates here instead of strings.
			propDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", (object)false);
			propDef.DisplayName = "Add Start/End Captions In Combo Actions";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(propDef);

			// The default "AllSelectedRows" is one of the two values the resolver offers, so the
			// initial value shows up in the drop-down list.
			propDef = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", (object)"AllSelectedRows");
			propDef.DisplayName = "RowSelectionScope";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", (object)"K2BT_MoreThanOneRowSelectedError");
			propDef.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", (object)"K2BT_NoRowsSelectedError");
			propDef.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", (object)true);
			propDef.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(propDef);

			// The default string keeps its surrounding double quotes as part of the value. Other
			// message defaults in this method are bare names without quotes.
			propDef = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
			propDef.DisplayName = "ConfirmMessage";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
			propDef.DisplayName = "ConfirmOK";
			propDefinition.Add(propDef);

			// A null default, so the class name comes entirely from
			// UXConfigurationDefaultResolver's three candidates.
			propDef = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			propDef.DisplayName = "ConfirmOKClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
			propDef.DisplayName = "ConfirmCancel";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			propDef.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", (object)true);
			propDefinition.Add(propDef);

			// Pop-up sizes are plain ints: a default height of 430 and, next, a width of 650.
			propDef = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", (object)430);
			propDef.DisplayName = "PopUpHeight";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", (object)650);
			propDef.DisplayName = "PopUpWidth";
			propDefinition.Add(propDef);

			// The declared default is false, but the resolver's candidates are true, true and
			// false, so the effective default depends on that resolver.
			propDef = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", (object)false);
			propDef.DisplayName = "Hide Search Button";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", (object)true);
			propDef.DisplayName = "Execute Combo Action On Click";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// Integer column width with a default of 20.
			propDef = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", (object)20);
			propDef.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(propDef);

			// Each font default is a new Font created on every call of this method. FontEditor and
			// FontConverter supply the designer's picker and text conversion for the value.
			propDef = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold),
					typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Title Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold),
					typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "NotAuthorized Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold),
					typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Desc Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8),
					typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Field Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold),
					typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Columns Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8),
					typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Row Field Font";
			propDefinition.Add(propDef);

			// The category path adds a Label level under Report, so this label appears apart from
			// the font settings.
			propDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", (object)"K2BT_NotAuthorizedToViewReport");
			propDef.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", (object)2);
			propDef.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(propDef);

			// Both security flags default to true.
			propDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security",
				"Set the security prefix for all objects generated by SELDAZO Tools", true);
			propDef.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security",
				"Use Entity Security Name as Permission Prefix", true);
			propDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", (object)true);
			propDef.DisplayName = "UseBaseTrn";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", (object)"K2BT_NoResultsFound");
			propDef.DisplayName = "NoResultsLabel";
			propDefinition.Add(propDef);

			// The description text comes from the Messages resource instead of a literal string.
			propDef = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, (object)"K2BT_RecordCountCaption");
			propDef.DisplayName = "RecordCountCaption";
			propDefinition.Add(propDef);

			// The default is one comma-separated string holding ten class names. Any splitting
			// into single names happens wherever the value is used.
			propDef = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids",
					(object)"Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			propDef.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", (object)true);
			propDef.DisplayName = "ShowActionsOnlyIfAvailable";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", (object)false);
			propDef.DisplayName = "UseGenexusPaging";
			propDefinition.Add(propDef);

			// Limited to data-selector objects through a weak reference that excludes this object
			// itself. There is no default and no resolver, and AllowNone false means a value is
			// expected.
			propDef = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			propDef.DisplayName = "UniversalDefaultDataSelector";
			KBObjectReferenceSettingsAttribute referenceAttribute;
			referenceAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.DataSelector });
			referenceAttribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak;
			referenceAttribute.SelfExclude = true;
			referenceAttribute.AllowNone = false;
			referenceAttribute.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { referenceAttribute };
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", (object)true);
			propDef.DisplayName = "GenerateMessageQueueDisplayCode";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// The key stays UseNewPagination while the display name differs. Code must read it by
			// the key, not by the shown label.
			propDef = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", (object)true);
			propDef.DisplayName = "UsePaginationBar";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// The default is the HTML entity text "&laquo;", stored as entered.
			// PaginationBarVisibleResolver is attached to both caption settings.
			propDef = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", (object)"&laquo;");
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDef.DisplayName = "Page Previous Caption";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", (object)"&raquo;");
			propDef.DisplayName = "Page Next Caption";
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", (object)true);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", (object)"K2BT_RowsPerPage");
			propDef.DisplayName = "RowsPerPage";
			propDefinition.Add(propDef);

			// This call passes a sixth argument, giving the descriptive text twice before the
			// default value.
			propDef = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", (object)true);
			propDef.DisplayName = "PersistSelectedRows";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", (object)"LanviRaCheckBoxColumn");
			propDef.DisplayName = "CheckBox Column Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", (object)"LanviRa_CheckAllGrid");
			propDef.DisplayName = "Check All Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", (object)"LanviRaTable_GridContainer");
			propDef.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(propDef);

			// Begins the grid-settings group. The declared default of true is paired with a
			// UX-dependent resolver, as in the other flags that use the (true, true, false)
			// candidates.
			propDef = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings",
				"Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", (object) true);
			propDef.DisplayName = "GenerateGridSettings";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// No default is given, so the label comes from GridSettingsLabelresolver alone.
			propDef = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings",
				"Title used in grid settings generation");
			propDef.DisplayName = "GridSettingsLabel";
			propDef.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings",
				"Caption used in save button generation", (object) "K2BT_GridSettingsSaveLabel");
			propDef.DisplayName = "GridSettingsSaveLabel";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings",
				"Symbol representing Grid Settings expanding");
			propDef.DisplayName = "GridSettingsExpandSymbol";
			// The expand symbol is HTML entity text. Two of the resolver's three candidates are
			// empty strings.
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings",
				"Theme class for the table containing the grid settings menu", (object) "LanviRaTable_GridSettingsContainer");
			propDef.DisplayName = "GridSettingsContainerClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings",
				"Theme class for the grid settings' title control (used to toggle the menu)",
				(object) "LanviRaTextBlock_GridSettingsTitle");
			propDef.DisplayName = "GridSettingsTitleClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings",
				"Theme class used in the section displayed when grid settings are shown",
				(object) "LanviRaTable_GridSettings");
			propDef.DisplayName = "GridSettingsSectionClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings",
				"Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button",
				(object) "LanviRaTable_GridSettingsContent");
			propDef.DisplayName = "GridSettingsContentSectionClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings",
				"Theme class used when generating the grid settings' control \"Save\" action.",
				(object) "LanviRaButton_MainAction");
			propDef.DisplayName = "GridSettingsSaveButtonClass";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(propDef);

			// The enum default is assigned through DefaultValue after construction, rather than
			// through the constructor argument.
			propDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum),	@"\Responsive Web Design", "");
			propDef.DisplayName = "No Skip Responsive Sizes Default";
			propDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(propDef);

			// The definitions from here on use category paths rooted at Grid instead of \General.
			propDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			propDef.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(propDef);

			// The enum default is OpenIfInUse. CollapsibleAdvancedFiltersStartStateVisibleResolver
			// is attached as well.
			propDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			propDef.DisplayName = "Collapsible Advanced Filters Start State";
			propDef.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, (object)"K2BT_AdvancedFiltersTitle");
			propDef.DisplayName = "Advanced Filters Title";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, (object)"K2BT_AdvancedFiltersEmptyState");
			propDef.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(propDef);

			// These style-class entries pass an empty description and then set DefaultValue
			// separately.
			propDef = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, (object)"K2BT_AdvancedFiltersSelect");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, (object)"K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// Same image constraint as ImageRestriction, written inline. No default and no
			// resolver.
			propDef = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			imageAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Image });
			imageAttribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak;
			imageAttribute.SelfExclude = true;
			imageAttribute.AllowNone = false;
			imageAttribute.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { imageAttribute };
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, (object)"K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// There is no default text. AddFilterActionAlternateTextResolver supplies whatever
			// this setting shows.
			propDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			propDef.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, (object)"K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			// Same inline image constraint, with RemoveFilterActionImageDefaultResolver providing
			// the default image.
			propDef = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			imageAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Image });
			imageAttribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak;
			imageAttribute.SelfExclude = true;
			imageAttribute.AllowNone = false;
			imageAttribute.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { imageAttribute };
			propDef.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "Image_Action";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, (object)"K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			propDef.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			// The combo summary shows at most 3 items by default. The value is a plain int, and no
			// range is enforced here.
			propDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)3);
			propDef.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)true);
			propDef.DisplayName = "Allow Search In List";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "");
			propDef.DisplayName = "Search In List Invite Message";
			propDef.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)true);
			propDef.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", null, (object)"K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(propDef);

			// A null default with the image constraint applied. The alternate-text entry below
			// refers to this key by name.
			propDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), @"Grid\Filters\MultipleFilters\MultipleCombo", "", null);
			propDef.DisplayName = "Clear Selection Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"LanviRaButton_FlatAction");
			propDef.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", null, (object)"K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", null, (object)"K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Alternate Text";
			// The resolver is given the image setting's key as a string. It has to match that
			// definition's name exactly or the resolver looks up a different property.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"&#x25BC");
			propDef.DisplayName = "Expand Label Caption";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"LanviRaTable_MultipleComboMainTable");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"LanviRaTable_MultipleComboContainer");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"Table");
			propDef.DisplayName = "Table Filter Title Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"LanviRaTextBlock_MultipleComboTitle");
			propDef.DisplayName = "Combo Title Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"LanviRaMultipleFilterListContainer");
			propDef.DisplayName = "List Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"LanviRa_FilterAttributeInCombo");
			propDef.DisplayName = "List Filter Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"FreeStyleGrid_WPB");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"Table");
			propDef.DisplayName = "Table Items To Select Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", (object)"AttributeInMultipleCombo_Filter");
			propDef.DisplayName = "Label Item To Select Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, (object)"K2BT_MultipleFilterSelect");
			propDef.DisplayName = "Filter Invite Message";
			propDefinition.Add(propDef);

			// Tag collections default to 2 columns. Like the other int settings, no range is
			// enforced here.
			propDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)2);
			propDef.DisplayName = "Tags Columns";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, (object)"K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), @"Grid\Filters\MultipleFilters\TagsCollection", "", null);
			propDef.DisplayName = "Add Tag Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"LanviRaButton_FlatAction");
			propDef.DisplayName = "Add Tag Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "");
			propDef.DisplayName = "Add Tag Action AlternateText";
			// Linked by key string to the add-tag image definition above, in the same way as the
			// clear-selection alternate text.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"");
			propDef.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(propDef);

			// An empty string is given as the default for a reference-typed setting.
			// DefaultImageResolver supplies the image under the given name.
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"");
			propDef.DisplayName = "Remove Tag Action Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"LanviRaTagAction_Remove");
			propDef.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, (object)"K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, (object)"K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action AlternateText";
			// Linked by key string to the remove-tag image definition just above.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			// The default holds two class names separated by a space, stored as one string.
			propDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"Table");
			propDef.DisplayName = "Table Grid Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"FreeStyleGrid");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"LanviRaTagsCollectionContainer");
			propDef.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"Table");
			propDef.DisplayName = "Table All Items Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"LanviRaTable_FilterTag");
			propDef.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"LanviRaAttribute_TagDescription");
			propDef.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"LanviRaAttribute_Invisible");
			propDef.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"Table");
			propDef.DisplayName = "Items To Select Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", (object)"LanviRaAttribute_BorderlessFilter");
			propDef.DisplayName = "Tags Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", (object)true);
			propDef.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(propDef);

			// The value is a collection type edited by an editor named only by its type-name
			// string, which is resolved from that text. Its per-language defaults come from three
			// resource strings through LanguageStringResolver.
			propDef = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
			propDef.DisplayName = "Default Semantic Date Ranges";
			propDef.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			propDef.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", (object)"LanviRaTable_SideTextContainer");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", (object)"");
			propDef.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", (object)"SideLabel");
			propDef.DisplayName = "Separator Class";
			propDefinition.Add(propDef);

			// The separator placed between the two date fields defaults to a single hyphen.
			propDef = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", (object)"-");
			propDef.DisplayName = "Separator Text";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, (object)"K2BT_DateFilterOther");
			propDef.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(propDef);

			// The default expression text is stored as written, here in lower case. It is never
			// evaluated in this class.
			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", (object)"serverdate() - 30");
			propDef.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", (object)"servernow()");
			propDef.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
			propDef.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", (object)false);
			propDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(propDef);

			// Callers must use this key exactly as written here. The display name shown in the
			// editor is different text.
			propDef = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
			propDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
			propDef.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(propDef);

			// In these caption descriptions, <AttDescription> stands for the order attribute's
			// description. The defaults themselves are bare message names.
			propDef = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_NumericOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_NumericOrderDesc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_CharacterOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_CharacterOrderDesc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_DateOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_DateOrderDesc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_NumericOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_CharacterOrderDesc");
			propDefinition.Add(propDef);

			// Empty category and description, with no default. The value comes entirely from
			// GenerateListProgramsResolver.
			propDef = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			propDef.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(propDef);

			// These look up definitions added by the base call at the top of this method and
			// append an InvisibleResolver to each. If that base call were moved below this point,
			// the lookups would run before those definitions exist.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Reads WebUserExperience as the WBP enum and maps it to a text flag. Only the Smooth
		/// value gives "SMOOTH", and any other value, including whatever an unset setting converts
		/// to, gives "COMPATIBLE".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
			{
				return "SMOOTH";
			}
			return "COMPATIBLE";
		}

		/// <summary>
		/// Compares the string from GetSmoothUXValue, so it is true exactly when that method took
		/// its Smooth branch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Replaces the definition's whole Attributes array with a single image-reference
		/// constraint. Call it before setting any other attribute on the same definition, or that
		/// attribute is lost. Resolvers are unaffected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			// Limited to image objects through a weak reference that excludes this object.
			// AllowNone false and AllowMissingObject false mean a value is required and must point
			// to an existing object.
			KBObjectReferenceSettingsAttribute imageAttribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { ObjClass.Image });
			imageAttribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak;
			imageAttribute.SelfExclude = true;
			imageAttribute.AllowNone = false;
			imageAttribute.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageAttribute };
		}

		/// <summary>
		/// Loads the settings object for a given model. Both the static Instance path and
		/// GetSELDAZOGeneralSettings end up here, and each call does a fresh lookup.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				SELDAZOGeneralSettings generalSettings = null;
				// GetKey returns null when nothing is stored under the fixed GUID. Checking it
				// first avoids calling KBObject.Get with a null key.
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
				{
					// The as-cast gives null if the stored object is of another type, and that
					// case is then handled exactly like finding nothing.
					generalSettings = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
				}
				// Read here and used only when the object's GUID has to be realigned.
				bool isFrozen = model.KBVersion.IsFrozen;
				if (generalSettings == null)
				{
					// With no usable stored object, a new one is built for the model and returned
					// straight away. The GUID check below is skipped.
					return new SELDAZOGeneralSettings(model);
				}
				// A stored object found under the key whose own Guid differs is given the fixed
				// GUID. Later lookups and comparisons then agree.
				if (!generalSettings.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					generalSettings.Guid = _GeneralSettingsObjectGUID;
					// The save is forced only when the knowledge-base version is not frozen. On a
					// frozen version the new GUID stays in memory and is not saved.
					KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
					if (!isFrozen)
					{
						savePreferences.ForceSave = true;
						generalSettings.Save(savePreferences);
					}
				}
				// Returns the stored object, with its GUID realigned when needed.
				return generalSettings;
			}
		}
	}
}

/*
 * Holds one settings object per KBModel and declares every editable setting on it, with its
 * category, default value and resolvers. The static constructor installs a `settings` locator;
 * `GetK2BGeneralSettings` returns `Instance` for the context model and otherwise asks that
 * locator, which loads the object by a fixed GUID or creates it. `ExtendObjectPropertyDefinition`
 * registers the property definitions. The static accessors read and write values on `Instance` by
 * the same string keys, so a key renamed in one place must be renamed in the other.
 * `GetSmoothUXValue` and `HasSmoothUX` turn the `WebUserExperience` setting into a two-way mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.Model;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Packages;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.WBP;
using Artech.Architecture.Common.Objects.Enumerations;
using Artech.Common.Resolvers;
using Artech.Common.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.FoldersCategorized |
		ObjectTypeFlags.ReadOnly | ObjectTypeFlags.SingleInstance | ObjectTypeFlags.IncludesParts)]
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Fixed GUID that identifies the settings object inside a model. `settings.Get` uses it
        /// both to look the object up and to re-stamp a loaded object whose `Guid` differs from it.
        /// </summary>
        static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// Locator shared by every static member; it is assigned once by the static constructor and
        /// read by `InstanceCache`, `Instance` and `GetK2BGeneralSettings`.
        /// </summary>
        static SingleInstanceObject<K2BGeneralSettings> instance;

        /// <summary>
        /// Exposes the locator itself, so callers can call `Get(model)` for a model other than the
        /// context one without going through `GetK2BGeneralSettings`.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Every static setting accessor below reads and writes through this object. They therefore
        /// act on whatever object the locator's `Instance` returns, never on a model passed in by a
        /// caller.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            get { return instance.Instance; }
        }

        /// <summary>
        /// Uses the locator's `Instance` when the model is `Context.Model`. For any other model it
        /// runs `settings.Get`, which can create and, on a non-frozen model, save an object.
        /// </summary>
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            if (model == Context.Model)
                return (K2BGeneralSettings)Instance;
            else
                return instance.Get(model);
        }

        /// <summary>
        /// Goes through the `DefaultUxConfigurationProperty` helper rather than a string key; that
        /// helper's definition is the one registered under the Theme region of
        /// `ExtendObjectPropertyDefinition`.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
            set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
        }
        /// <summary>
        /// The definition for this key is declared as a string with values "Left" or "Top". The
        /// setter therefore stores `value.ToString()`, and the getter converts the stored text
        /// back, for example "Top" becomes the matching `DescriptionLayoutValue`.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }
        /// <summary>
        /// Same string round trip as the transaction layout, but under the separate key
        /// "FiltersDescriptionsLayout". The property name here is singular while the key is plural.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }
        /// <summary>
        /// Stored as a bool, not as text; when nothing has been set, the value comes from the
        /// definition default of true.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }
        /// <summary>
        /// Unlike the layout properties, the enum value is stored directly, because its definition
        /// is registered with the `GridActionsVisibility` type itself.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Plain bool key whose definition default is false.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }
        /// <summary>
        /// Reads and writes through `GeneratePanelTitlesProperty`, the same helper whose
        /// `PropertyDefinition` is the first one registered in the General region.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
            set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
        }
        /// <summary>
        /// Holds a reference to an image object; `ImageResolver` supplies the default, and
        /// `ImageRestriction` limits the choice to images.
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
            set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
        }
        /// <summary>
        /// Loads the referenced object from the settings' own model and returns its name. The
        /// getter dereferences the reference and the loaded object without a check, so it needs the
        /// image property to hold a reference to an existing object.
        /// </summary>
        public static string CollapsibleOpenImageName { get { return ((Jalnora.Udm.Framework.Entity)KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey)).Name; } }
        /// <summary>
        /// Theme class names are plain strings whose defaults are set in the Appearance region of
        /// `ExtendObjectPropertyDefinition`.
        /// </summary>
        public static string ComponentContainerCollapsedClass
        {
            get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
            set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }
		/// <summary>
		/// Its default is "LanviRaTable_ComponentContainer", as set in the Appearance region.
		/// </summary>
		public static string ComponentContainerClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			set { Instance.SetPropertyValue("ComponentContainerClass", value); }
		}
		/// <summary>
		/// Its default is "LanviRaImage_ComponentIcon"; the setter writes the string as given.
		/// </summary>
		public static string ComponentIconClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }
			set { Instance.SetPropertyValue("ComponentIconClass", value); }
		}
        /// <summary>
        /// Counterpart of the open image, with `ImageResolver` supplying its own default image
        /// name.
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
            set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
        }
        /// <summary>
        /// Resolves the collapse image the same way as the open image name, with the same need for
        /// a reference to be set.
        /// </summary>
        public static string CollapsibleCollapseImageName { get { return ((Jalnora.Udm.Framework.Entity)KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey)).Name; } }

        /// <summary>
        /// Parses this assembly's informational version attribute into a `Version`. Indexing `[0]`
        /// throws when the attribute is absent, and the `Version` constructor throws on text that
        /// is not in dotted numeric form, such as a version with a suffix.
        /// </summary>
        private Version GetLanviRaVersion()
        {
			return new Version(((AssemblyInformationalVersionAttribute)typeof(K2BGeneralSettings).Assembly
				.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0])
				.InformationalVersion);
        }

        /// <summary>
        /// `NoInlining` keeps the JIT from inlining this method, so it always runs as its own call
        /// frame.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // The base definitions are added first. "Name" and "Description", hidden at the end of
            // this method, are never added here and must already exist from this call.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // One variable is reused for every definition. Each block assigns a new object before
            // setting its fields, so a block that skips the assignment would change the definition
            // added just before it.
            PropDefinition pd;

			#region General

			// Reuses the helper's shared definition object and sets its description before adding
			// it, so the description also shows on that shared object.
			pd = GeneratePanelTitlesProperty.PropertyDefinition;
			pd.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(pd);

			// The constructor arguments here are name, type, category path, description and
			// default; a null category puts the property outside any category path.
			pd = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			pd.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(pd);

			// No default is given; the default comes from `GridActionsVisibilityResolver`, and the
			// value is stored as the enum type that the static accessor reads.
			pd = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			pd.Resolvers.Add(new GridActionsVisibilityResolver());
			pd.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(pd);

			#endregion
			#region Transaction

            // Category paths use backslashes to nest groups, so "General\\Transaction" places the
            // property under Transaction inside General.
            pd = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(pd);
			pd = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			pd.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(pd);
			// No default argument is passed, so the value starts from the resolvers. The listed
			// values must convert to `DescriptionLayoutValue`, because the static
			// `TransactionDescriptionLayout` accessor parses the stored text.
			pd = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			pd.DisplayName = "Descriptions Layout";
			// This converter, together with the values resolver that follows, limits the choices
			// to the listed strings, here "Left" and "Top".
			pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			// Supplies three alternative defaults, "Top", "Left" and "Left"; the resolver picks
			// one of them.
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(pd);

			#endregion
			#region Appearance

			// Empty description and null default; the default image comes from
			// `ImageResolver("LanviRaComponentOpen")`.
			pd = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			pd.DisplayName = "Collapsible Component Open Image";
			// `ImageRestriction` replaces the whole `Attributes` array. It therefore has to run
			// before any other attribute is attached to this definition, or that attribute is
			// lost.
			ImageRestriction(pd);
			pd.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(pd);
			pd = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			pd.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(pd);
			pd.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(pd);
			// Plain string defaults here are theme class names, and the static accessors return
			// them as stored.
			pd = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			pd.DisplayName = "Component Icon Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			pd.DisplayName = "Component Container Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			pd.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(pd);

			#endregion
			#region Filters

			// The category is written without a leading backslash here, while the next entries use
			// "\\General\\Filters".
			pd = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			pd.DisplayName = "Generate Date Filters";
            propDefinition.Add(pd);
            pd = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			pd.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(pd);
            // `LanguageStringResolver` takes its three strings in Spanish, English, Portuguese
            // order, the same order as the resource arguments passed for
            // `DefaultSemanticDateRanges` below. Here that gives "Desde", "From" and "Desde".
            pd = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            pd.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			pd.DisplayName = "Label Date From";
            propDefinition.Add(pd);
            pd = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			pd.DisplayName = "Label Date To";
            pd.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(pd);
            // The default is stored as expression text, "ServerDate() - 30", not as a date, and is
            // kept literally.
            pd = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			pd.DisplayName = "Default Date From";
            propDefinition.Add(pd);
            pd = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			pd.DisplayName = "Default Date To";
            propDefinition.Add(pd);
            // Default "Right"; the values resolver offers only "Right" and "Bottom".
            pd = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			pd.DisplayName = "Search Button Layout";
			pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(pd);
            // The default keeps `<attName>` and `<varName>` as literal placeholders inside the
            // stored condition text.
            pd = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			pd.DisplayName = "String Search";
            propDefinition.Add(pd);
			// Built exactly like the transaction layout, with the same two values and the same
			// three resolver defaults. Its key must stay "FiltersDescriptionsLayout" to match the
			// static `FilterDescriptionLayout` accessor.
			pd = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			pd.DisplayName = "Descriptions Layout";
			pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(pd);

			// Null default; `DefaultSummaryGeneratorResolver` supplies the value when none is set.
			pd = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			pd.DisplayName = "Default Summary Generator";
			pd.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			// Limits the selectable objects to procedures. Hard references are declared, "none" is
			// allowed, and a reference to an object that no longer exists is not.
			KBObjectReferenceSettingsAttribute summaryGeneratorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			summaryGeneratorSettings.DeclareReferences = ReferenceType.Hard;
			summaryGeneratorSettings.AllowNone = true;
			summaryGeneratorSettings.AllowMissingObject = false;
			// Assigning a new array makes this attribute the only one on the definition.
			pd.Attributes = new System.Attribute[] { summaryGeneratorSettings };
			propDefinition.Add(pd);

			pd = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			pd.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(pd);
			// Default true, which is what the static `IncludeGenericFilter` getter returns until a
			// value is set.
			pd = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			pd.DisplayName = "Include Generic Filter";
            propDefinition.Add(pd);
            pd = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			pd.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(pd);
            pd = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			pd.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(pd);

			#endregion
			#region Theme

			// Starts from an empty `KBObjectReference`, with `DefaultThemeResolver` filling it in.
			// `AllowNone` false means the user cannot clear the theme back to none.
			pd = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
            pd.Resolvers.Add(new DefaultThemeResolver());
			pd.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
			themeSettings.DeclareReferences = ReferenceType.Hard;
			themeSettings.AllowNone = false;
			themeSettings.AllowMissingObject = false;
			pd.Attributes = new System.Attribute[] { themeSettings };
            propDefinition.Add(pd);
			// The responsive theme definition is added as the helper provides it, without changes
			// here.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);
			// Default true; a bool under the same Theme category as the two theme references
			// above.
			pd = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			pd.DisplayName = "Set Object Theme";
            propDefinition.Add(pd);
			// This is the definition behind the static `DefaultUXConfiguration` accessor.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);
            // Typed with the fully qualified `WebUserExperience_Enum` and defaulted through
            // `DefaultWebUserExperienceResolver`; `GetSmoothUXValue` reads this key.
            pd = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			pd.DisplayName = "Web User Experience";
			pd.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(pd);

			#endregion
			#region Labels

			// Default true, grouped under "\\General\\Labels".
			pd = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			pd.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(pd);
			// The default "K2BT_OrderedBy" is stored as plain text.
			pd = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			pd.DisplayName = "OrderedBy";
			propDefinition.Add(pd);
			// The tooltip text comes per language from the resolver, in Spanish, English,
			// Portuguese order, since the default argument is null.
			pd = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			pd.DisplayName = "GridLevelHeaderTitle";
			pd.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(pd);
			// Uses the same three tooltip strings as the grid level header, under the same
			// TooltipText category.
			pd = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			pd.DisplayName = "FreeStyleLevelHeaderTitle";
			pd.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(pd);

			#endregion
            #region Actions

			// Only name, type and category are given; the image default comes from
			// `DefaultSelectActionInComboImageResolver`.
			pd = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			pd.DisplayName = "SelectActionInComboImage";
			ImageRestriction(pd);
			pd.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(pd);
			pd = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			pd.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(pd);
			// The constructor default is false, but the resolver's three values, false, false and
			// true, mean the third configuration defaults to true.
			pd = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			pd.DisplayName = "Add Start/End Captions In Combo Actions";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(pd);
            // Default "AllSelectedRows"; the only other offered value is "OnlyVisibleRows".
            pd = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			pd.DisplayName = "RowSelectionScope";
			pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			pd.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(pd);
            // Default "K2BT_MoreThanOneRowSelectedError", stored as plain text.
            pd = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			pd.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(pd);
            pd = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			pd.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(pd);
            // A bool setting with default true.
            pd = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			pd.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(pd);
			// Unlike the neighbouring text defaults, this one includes surrounding double quote
			// characters in the stored value.
			pd = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			pd.DisplayName = "ConfirmMessage";
            propDefinition.Add(pd);
			pd = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			pd.DisplayName = "ConfirmOK";
			propDefinition.Add(pd);
			// Null default; the button class comes from the resolver's three values, the first two
			// being "LanviRaButton_MainAction_Confirm" and the third "Button_Confirm".
			pd = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			pd.DisplayName = "ConfirmOKClass";
			propDefinition.Add(pd);
			pd = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			pd.DisplayName = "ConfirmCancel";
			propDefinition.Add(pd);
			// Null default; the resolver gives "Button_Standard", "LanviRaButton_GreyAction" or
			// "Button_Confirm".
			pd = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			pd.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(pd);
			// No display name is set, so the property is shown by its name.
			pd = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(pd);
            // Integer defaults are 430 for height and 650 for width.
            pd = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			pd.DisplayName = "PopUpHeight";
			propDefinition.Add(pd);
            pd = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			pd.DisplayName = "PopUpWidth";
            propDefinition.Add(pd);
			// The constructor default is false, while the resolver yields true, true and false
			// across the three configurations.
			pd = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			pd.DisplayName = "Hide Search Button";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);
			// Same resolver values as `HideSearchButton`, with a constructor default of true.
			pd = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			pd.DisplayName = "Execute Combo Action On Click";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);
			// Integer default of 20.
			pd = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			pd.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(pd);

			#endregion
			#region Report

			// Each font definition also names `FontEditor` and `FontConverter` for editing and
			// text conversion. A new `Font` is built every time this method runs; with no unit
			// given, `GenericMonospace` 26f is 26 points bold.
			pd = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			pd.DisplayName = "Title Font";
			propDefinition.Add(pd);
			// 20-point bold monospace default.
			pd = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			pd.DisplayName = "NotAuthorized Font";
			propDefinition.Add(pd);
			// The filter description, columns and row field fonts are 8 points; description and
			// columns are bold, and field text is regular.
			pd = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			pd.DisplayName = "Filter Desc Font";
			propDefinition.Add(pd);
			pd = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			pd.DisplayName = "Filter Field Font";
			propDefinition.Add(pd);
			pd = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			pd.DisplayName = "Columns Font";
			propDefinition.Add(pd);
			pd = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			pd.DisplayName = "Row Field Font";
			propDefinition.Add(pd);
			// The category nests one level deeper, under "Report\\Label".
			pd = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			pd.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(pd);
            // Integer default of 8.
            pd = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			pd.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(pd);

			#endregion
			#region Security

			// Both security bools default to true.
			pd = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			pd.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(pd);
            pd = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			pd.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(pd);

			#endregion
			#region Grid

			// The default is true; the description text contains a doubled space.
			pd = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			pd.DisplayName = "UseBaseTrn";
			propDefinition.Add(pd);
            // Default "K2BT_NoResultsFound", shown as the label when there are no results.
            pd = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			pd.DisplayName = "NoResultsLabel";
            propDefinition.Add(pd);
			// The description text comes from `Messages.RecordCountCaptionHelper` instead of a
			// literal.
			pd = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			pd.DisplayName = "RecordCountCaption";
			propDefinition.Add(pd);
            // The default is one comma-separated string with ten class names, from "Column_OK" to
            // "Column_Yellow", stored as one value.
            pd = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			pd.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(pd);
			// Resolver values of true, true and false apply on top of the constructor default of
			// true.
			pd = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			pd.DisplayName = "ShowActionsOnlyIfAvailable";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);
			// Default false.
			pd = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			pd.DisplayName = "UseGenexusPaging";
			propDefinition.Add(pd);

            // Registered under "\\General\\Filters". It allows data selectors only, with weak
            // references, `SelfExclude` set, and no "none" choice.
            pd = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			pd.DisplayName = "UniversalDefaultDataSelector";
			KBObjectReferenceSettingsAttribute dataSelectorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorSettings.DeclareReferences = ReferenceType.Weak;
			dataSelectorSettings.SelfExclude = true;
			dataSelectorSettings.AllowNone = false;
			dataSelectorSettings.AllowMissingObject = false;
			pd.Attributes = new System.Attribute[] { dataSelectorSettings };
			propDefinition.Add(pd);

			// Default `CleanFiltersActionBehavior_Enum.ResetFilters`.
			pd = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			pd.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(pd);
            // Default false, so the action is not generated unless this is turned on.
            pd = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			pd.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(pd);
            // Sits in its own "User Feedback" category; the resolver gives true, true and false.
            pd = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			pd.DisplayName = "GenerateMessageQueueDisplayCode";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);

			#endregion
			#region Responsive Web Design

            // The key "UseNewPagination" differs from the display name "UsePaginationBar". Code
            // that reads the value must use the key.
            pd = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			pd.DisplayName = "UsePaginationBar";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);
            // The &laquo; and &raquo; values are HTML entities emitted as-is into the pagination
            // captions.
            pd = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            // Both captions carry `PaginationBarVisibleResolver`. The key is "PageLastCaption"
            // while the display name reads "Page Previous Caption"; code must read it by the key.
            pd.Resolvers.Add(new PaginationBarVisibleResolver());
			pd.DisplayName = "Page Previous Caption";
            propDefinition.Add(pd);
            pd = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			pd.DisplayName = "Page Next Caption";
            pd.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(pd);
            // Default true, with no display name set.
            pd = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.Add(pd);

			#endregion
			#region Grid Columns

            // Category "\\General\\Grid", default "K2BT_RowsPerPage".
            pd = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			pd.DisplayName = "RowsPerPage";
            propDefinition.Add(pd);
			// Uses a six-argument constructor, unlike the five-argument calls around it.
			pd = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			pd.DisplayName = "PersistSelectedRows";
            propDefinition.Add(pd);
            // String class defaults follow for the check-box column, the check-all control and
            // their container.
            pd = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			pd.DisplayName = "CheckBox Column Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			pd.DisplayName = "Check All Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			pd.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(pd);

			#endregion
			#region Grid Settings

			// Resolver values of true, true and false apply on top of the constructor default of
			// true.
			pd = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			pd.DisplayName = "GenerateGridSettings";
			pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(pd);
			pd = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			pd.DisplayName = "GridSettingsLabel";
			// No default argument is given; `GridSettingsLabelresolver` supplies the title.
			pd.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(pd);
			pd = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
			pd.DisplayName = "GridSettingsSaveLabel";
			propDefinition.Add(pd);
			pd = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			pd.DisplayName = "GridSettingsExpandSymbol";
			// The first and third configurations default to an empty symbol; only the second gets
			// the character reference text.
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(pd);
			// String defaults follow for the container, title, section and content theme classes.
			pd = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
			pd.DisplayName = "GridSettingsContainerClass";
			propDefinition.Add(pd);
			pd = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
			pd.DisplayName = "GridSettingsTitleClass";
			propDefinition.Add(pd);
			pd = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
			pd.DisplayName = "GridSettingsSectionClass";
			propDefinition.Add(pd);
			pd = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
			pd.DisplayName = "GridSettingsContentSectionClass";
			propDefinition.Add(pd);
			pd = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
			pd.DisplayName = "GridSettingsSaveButtonClass";
			// The resolver gives "LanviRaButton_MinimalAction", "LanviRaButton_MainAction" or ""
			// depending on configuration, over the constructor default "LanviRaButton_MainAction".
			pd.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(pd);

            // The default is set through `DefaultValue` after construction instead of as a
            // constructor argument; the category is the top-level "\\Responsive Web Design".
            pd = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			pd.DisplayName = "No Skip Responsive Sizes Default";
			pd.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(pd);

			#endregion
			#region Advanced Filters

            // From here the category paths start at "Grid" with no "General" prefix.
            pd = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			pd.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(pd);
            pd = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			pd.DisplayName = "Collapsible Advanced Filters Start State";
            // `CollapsibleAdvancedFiltersStartStateVisibleResolver` is attached to the start
            // state, whose default is `OpenIfInUse`.
            pd.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(pd);
			// A null description with a default text of "K2BT_AdvancedFiltersTitle".
			pd = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			pd.DisplayName = "Advanced Filters Title";
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			pd.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(pd);
            // Like the next class names, the default is assigned through `DefaultValue` after
            // construction.
            pd = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			pd.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			pd.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			pd.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			pd.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(pd);
            // No display name is set; the default is "K2BT_AdvancedFiltersSelect".
            pd = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(pd);

			#endregion
			#region Add Filter

            // The caption and tooltip below share the default "K2BT_AdvancedFiltersAdd".
            pd = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(pd);
			// No default image and no resolver; only the image restriction is applied.
			pd = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			ImageRestriction(pd);
            propDefinition.Add(pd);
            pd = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			pd.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(pd);
            pd = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(pd);
            // The alternate text has no literal default; `AddFilterActionAlternateTextResolver`
            // provides it.
            pd = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            pd.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(pd);

			#endregion
			#region Remove Filter

            // Remove-filter caption and tooltip share the default "K2BT_AdvancedFiltersRemove".
            pd = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(pd);
			pd = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			ImageRestriction(pd);
            // The resolver is added after `ImageRestriction`; resolvers and attributes are
            // separate lists, so this order does not drop the restriction.
            pd.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			// Default class "Image_Action".
			pd.DefaultValue = "Image_Action";
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(pd);
            // As with the add action, the alternate text is left to
            // `RemoveFilterActionAlternateTextResolver`.
            pd = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            pd.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(pd);

			#endregion
			#region Multiple Filters

			// Shared category path for every multiple-filter combo setting below, so changing it
			// moves them all.
			string multipleFiltersComboPath = "Grid\\Filters\\MultipleFilters\\MultipleCombo";
			// Integer default of 3.
			pd = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersComboPath, "", 3);
			pd.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersComboPath, "", true);
			pd.DisplayName = "Allow Search In List";
			propDefinition.Add(pd);
			// `LanguageStringResolver` is given an empty string for every language, so each
			// language resolves to empty text.
			pd = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersComboPath, "");
			pd.DisplayName = "Search In List Invite Message";
			pd.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersComboPath, "", true);
			pd.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(pd);
			// Default "K2BT_ClearMultipleFilterSelection"; the tooltip and alternate text below
			// use the same default.
			pd = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersComboPath, null, "K2BT_ClearMultipleFilterSelection");
			pd.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(pd);
			// Null default, so no clear-selection image is set until a user picks one.
			pd = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersComboPath, "", null);
			pd.DisplayName = "Clear Selection Action Image";
			ImageRestriction(pd);
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersComboPath, "", "LanviRaButton_FlatAction");
			pd.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersComboPath, null, "K2BT_ClearMultipleFilterSelection");
			pd.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersComboPath, null, "K2BT_ClearMultipleFilterSelection");
			pd.DisplayName = "Clear Selection Action Alternate Text";
			// The resolver takes the image property by name.
			// "MultipleFiltersGenerateClearSelectionActionImage" must match the key registered
			// above, or the link between the two breaks.
			pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(pd);
			// A character reference string stored as the caption.
			pd = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersComboPath, "", "&#x25BC");
			pd.DisplayName = "Expand Label Caption";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersComboPath, "", "LanviRaTable_MultipleComboMainTable");
			pd.DisplayName = "Main Table Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersComboPath, "", "LanviRaTable_MultipleComboContainer");
			pd.DisplayName = "Table Container Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersComboPath, "", "K2BT_MultipleComboFilterContainer");
			pd.DisplayName = "Table Filter Title Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersComboPath, "", "LanviRaTextBlock_MultipleComboTitle");
			pd.DisplayName = "Combo Title Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersComboPath, "", "LanviRaMultipleFilterListContainer");
			pd.DisplayName = "List Container Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersComboPath, "", "LanviRa_FilterAttributeInCombo");
			pd.DisplayName = "List Filter Variable Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersComboPath, "", "FreeStyleGrid_WPB");
			pd.DisplayName = "Grid Class";
			propDefinition.Add(pd);
			// Null default class.
			pd = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersComboPath, "", null);
			pd.DisplayName = "Table Items To Select Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersComboPath, "", "AttributeInMultipleCombo_Filter");
			pd.DisplayName = "Label Item To Select Class";
			propDefinition.Add(pd);

			// Shared category path for every tags-collection filter setting below.
			string multipleFiltersTagsPath = "Grid\\Filters\\MultipleFilters\\TagsCollection";
			pd = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersTagsPath, null, "K2BT_MultipleFilterSelect");
			pd.DisplayName = "Filter Invite Message";
			propDefinition.Add(pd);
			// Integer default of 2.
			pd = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersTagsPath, "", 2);
			pd.DisplayName = "Tags Columns";
			propDefinition.Add(pd);
			pd = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersTagsPath, null, "K2BT_MultipleFilterAdd");
			pd.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(pd);
			// Null default image; only the restriction is applied.
			pd = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersTagsPath, "", null);
			pd.DisplayName = "Add Tag Action Image";
			ImageRestriction(pd);
			propDefinition.Add(pd);
			pd = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersTagsPath, "", "LanviRaButton_FlatAction");
			pd.DisplayName = "Add Tag Action Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersTagsPath, "K2BT_MultipleFilterAdd");
			pd.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(pd);
			pd = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersTagsPath, "");
			pd.DisplayName = "Add Tag Action AlternateText";
			// Linked by name to "AddMultipleFilterTagsActionImage", registered just above.
			pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(pd);
			pd = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersTagsPath, "", "");
			pd.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(pd);
			// An empty string is passed as the default for a reference-typed property, and
			// `DefaultImageResolver("K2BActionTagRemove")` is also attached.
			pd = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersTagsPath, "", "");
			pd.DisplayName = "Remove Tag Action Image";
			ImageRestriction(pd);
			pd.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(pd);
			pd = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersTagsPath, "", "LanviRaTagAction_Remove");
			pd.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersTagsPath, null, "K2BT_MultipleFilterRemove");
			pd.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(pd);
			pd = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersTagsPath, null, "K2BT_MultipleFilterRemove");
			pd.DisplayName = "Remove Tag Action AlternateText";
			// Linked by name to "RemoveMultipleFilterTagsActionImage".
			pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(pd);
			// The default holds two class names separated by a space,
			// "LanviRaTable_MultipleFilterContainer" and "LanviRaTable_FieldBorder", in one
			// string.
			pd = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersTagsPath, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			pd.DisplayName = "Table Container Class";
			propDefinition.Add(pd);
			// Null default.
			pd = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersTagsPath, "", null);
			pd.DisplayName = "Table Grid Container Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersTagsPath, "", "FreeStyleGrid");
			pd.DisplayName = "Grid Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersTagsPath, "", "LanviRaTagsCollectionContainer");
			pd.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersTagsPath, "", null);
			pd.DisplayName = "Table All Items Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersTagsPath, "", "LanviRaTable_FilterTag");
			pd.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersTagsPath, "", "LanviRaAttribute_TagDescription");
			pd.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersTagsPath, "", "LanviRaAttribute_Invisible");
			pd.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersTagsPath, "", "K2BT_TagsCollectionFilter_SelectContainer");
			pd.DisplayName = "Items To Select Class";
			propDefinition.Add(pd);
			pd = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersTagsPath, "", "LanviRaAttribute_BorderlessFilter");
			pd.DisplayName = "Tags Variable Class";
			propDefinition.Add(pd);

			#endregion
			#region Date Range Filters

			// Default true.
			pd = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			pd.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(pd);
            // Typed as `DefaultSemanticDateRangeSetCollection`, with no literal default. The
            // language resolver takes its Spanish, English and Portuguese defaults from resource
            // strings.
            pd = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			pd.DisplayName = "Default Semantic Date Ranges";
            // The editor is named by a string rather than `typeof`, so no compile-time reference
            // to that editor type is needed here.
            pd.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			pd.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			pd.DisplayName = "Main Table Class";
			propDefinition.Add(pd);
			// An empty string as the default class.
			pd = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			pd.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			pd.DisplayName = "Separator Class";
            propDefinition.Add(pd);
			// Default separator "-".
			pd = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			pd.DisplayName = "Separator Text";
            propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			pd.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(pd);
            // The defaults are expression text in lower case, "serverdate() - 30" and
            // "servernow()", unlike the "ServerDate()" texts in the Filters region.
            pd = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			pd.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			pd.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(pd);

			#endregion
			#region Orders

			// Default true.
			pd = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			pd.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(pd);
			// Default false.
			pd = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			pd.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(pd);
			// The key is spelled "ActivateSortablePropery" and must be read with that exact
			// spelling. `ActivateSortablePropertyVisibleResolver` is attached.
			pd = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			pd.DisplayName = "Activate Sortable Grids (Client Sorting)";
			pd.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(pd);
			// The caption defaults come in ascending and descending pairs for numeric, character,
			// date and other types.
			pd = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(pd);
			pd = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(pd);
			pd = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(pd);
			pd = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(pd);
			pd = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(pd);
			pd = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(pd);
			// The "other type" pair reuses the numeric ascending and character descending default
			// keys.
			pd = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(pd);
			pd = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(pd);

			#endregion
			#region Other

			// Empty category and description with no default; `GenerateListProgramsResolver`
			// supplies the value.
			pd = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			pd.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(pd);
            // Stored under the top-level "Filters" category. The template keeps the literal quotes
            // and `%` around `&<varName>`.
            pd = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(pd);

			// Hides "Name" and "Description" with `InvisibleResolver`. Both are looked up rather
			// than added, so they must come from the base definitions.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());

			#endregion
        }

        /// <summary>
        /// Returns "SMOOTH" only when `WebUserExperience` equals `Smooth`; any other value gives
        /// "COMPATIBLE".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue() 
        {
            if (GetPropertyValue<WebUserExperience_Enum>("WebUserExperience")== WebUserExperience_Enum.Smooth)
                return "SMOOTH";
            else
                return "COMPATIBLE";           
        }

        /// <summary>
        /// Compares against the same literal that `GetSmoothUXValue` returns, so the two methods
        /// must keep that text in step.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Builds a fresh restriction that allows image objects only, with weak references,
        /// self-exclusion, no "none" choice and no reference to an object that no longer exists. It
        /// replaces the definition's `Attributes` array outright.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute attr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            attr.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak;
            attr.SelfExclude = true;
            attr.AllowNone = false;
            attr.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { attr };
        }

        /// <summary>
        /// Runs before any static member is first used, so `instance` is set by the time
        /// `Instance`, `InstanceCache` or `GetK2BGeneralSettings` reads it.
        /// </summary>
        static K2BGeneralSettings()
        {
            instance = new settings();
        }

        /// <summary>
        /// Locator that finds or creates the settings object for a given model.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Looks the object up by the fixed GUID and creates a new one when none is found. A
            /// loaded object whose `Guid` differs from the fixed GUID is given that GUID; it is
            /// force-saved only when the model's `KBVersion` is not frozen.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings k2bGeneralSettings = null;
                // The key is looked up by the fixed GUID. The `as` cast yields null when the
                // stored object is some other type, which then sends control to the create branch.
                if (KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID) != null)
                {
                    k2bGeneralSettings = KBObject.Get(model, KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID)) as K2BGeneralSettings;
                }
                // A null `KBVersion` counts as not frozen, so the save below can run in that case.
                bool isFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;
                if (k2bGeneralSettings == null)
                {
                    // The new object is built for this model and returned without a save here.
                    k2bGeneralSettings = new K2BGeneralSettings(model);
                }
                else
                {
                    Guid guid = k2bGeneralSettings.Guid;
                    // Example: a loaded object carrying a different `Guid` gets the fixed GUID
                    // assigned in memory first, whether or not it is saved afterwards.
                    if (!guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
                    {
                        k2bGeneralSettings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
                        KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
                        // On a frozen version the object keeps the new GUID only in memory; with
                        // `ForceSave` set, the save runs even if nothing else changed.
                        if (!isFrozen)
                        {
                            savePreferences.ForceSave = true;
                            k2bGeneralSettings.Save(savePreferences);
                        }
                    }
                }
                return k2bGeneralSettings;  
            }
        }
    }
}

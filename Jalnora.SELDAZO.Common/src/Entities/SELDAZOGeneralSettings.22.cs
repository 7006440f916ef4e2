/*
 * Defines one knowledge-base object that holds a model's general generation settings, and
 * registers the property schema those settings are edited and stored through.
 * ExtendObjectPropertyDefinition declares each setting with its name, value type, category path,
 * description, default, resolvers and reference restrictions. The static accessors read and write
 * some of these settings by name on the shared Instance, so every string they pass must match a
 * name registered there. The nested settings class is the cache's lookup. It finds the model's
 * object by a fixed GUID, creates one when none exists, or rewrites the Guid and force-saves it
 * when the stored one differs and the KB version is not frozen.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Artech.Architecture.Common;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Common.Helpers.Encoding;
    using Artech.Common.Helpers.Reflection;
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common.Resolvers;
    using Artech.Udm.Framework.References;

    using LanviRa.Resources;

    using LanviRa.Utils;
    using LanviRa.Utils.PropertiesDefinition;

    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Exceptions;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.WBP;
    using Artech.Genexus.Common.Parts.SDT;
    using Jalnora.SELDAZO.Common.Types;
    using Artech.Genexus.Common.Properties.MODEL;
    using Artech.Udm.Framework;


    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", (ObjectTypeFlags)31)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class SELDAZOGeneralSettings : KBObject
    {
        /// <summary>
        /// Fixed GUID that identifies the single settings object in each model. The nested
        /// settings.Get uses it to find the object's key, and it assigns it to any loaded object
        /// whose Guid differs, so lookups by this GUID keep resolving to the same object.
        /// </summary>
        private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        /// <summary>
        /// The one cache shared by all static members. Its runtime type is the nested settings
        /// class, so every lookup through it, including instance.Get(model) below, goes through the
        /// overridden Get at the end of this class.
        /// </summary>
        private static readonly SingleInstanceObject<SELDAZOGeneralSettings> instance = new settings();

        /// <summary>
        /// Hands out the cache object itself rather than a settings instance, so callers can reach
        /// its other members or resolve settings for a model of their choosing. NoInlining, used on
        /// every member here, makes the runtime keep each body as its own call instead of copying
        /// it into callers.
        /// </summary>
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache { [MethodImpl(MethodImplOptions.NoInlining)]get {  return instance; } }

        /// <summary>
        /// Every static setting accessor below reads and writes through this value. They all act on
        /// whichever object the cache's Instance property yields, never on a model passed in, so a
        /// caller working on another model must use GetSELDAZOGeneralSettings instead.
        /// </summary>
        public static SELDAZOGeneralSettings Instance { [MethodImpl(MethodImplOptions.NoInlining)]get {  return instance.Instance; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
        {
            // The comparison is by reference (==) on KBModel, so only the very object held by
            // Context.Model takes the shortcut. An equal-looking model obtained some other way
            // goes through Get.
            if (model == Context.Model)
                return Instance;

            SELDAZOGeneralSettings settings = instance.Get(model);

            return settings;
        }

        /// <summary>
        /// Reads and writes through the DefaultUxConfigurationProperty helper, whose
        /// PropertyDefinition is also the one registered in ExtendObjectPropertyDefinition. That
        /// way the stored name and this accessor cannot drift apart, unlike the accessors that pass
        /// a name as a literal.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            // Both directions act on the shared Instance. A set here changes the object in memory,
            // and no save is called by this code.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
        }

        /// <summary>
        /// The setting is stored under "TransactionDescriptionsLayout", with an s after Transaction
        /// and after Description. It is registered as a string property limited to Left and Top, so
        /// the getter converts the stored text into the enum and the setter writes the enum's name
        /// back as text.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            // Property<DescriptionLayoutValue>.ConvertTo turns the raw value from GetPropertyValue
            // into the enum. Any text stored under this name has to be convertible to a
            // DescriptionLayoutValue.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            // value.ToString() writes the enum member's name. Reading it back works only while
            // that name is one the converter maps back to the same member.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Same pattern as TransactionDescriptionLayout, but keyed on "FiltersDescriptionsLayout",
        /// the filter-category property registered further down with the same Left and Top choices
        /// and the same resolver values.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Boolean setting registered under the same name with a default of true. The setter stores
        /// the bool itself rather than text, because the registered property type here is bool and
        /// not string.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// Enum-typed setting registered with a null default and a GridActionsVisibilityResolver.
        /// The setter stores the enum value directly, and the getter converts whatever is stored
        /// back to the enum.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Boolean setting registered with a default of false and keyed on the literal
        /// "GenerateRecordCountTextblock". That literal must stay identical to the name in the
        /// registration.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        /// <summary>
        /// Goes through the GeneratePanelTitlesProperty helper, like DefaultUXConfiguration. Its
        /// PropertyDefinition is registered first in ExtendObjectPropertyDefinition, with only its
        /// Description set there.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            // GetCustomAttributes with inherit false returns only the attributes declared on the
            // assembly itself. The "as" cast cannot yield null here, because the array holds only
            // attributes of the requested type.
            string version = ((typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false))[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion;
            return new Version(version);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // Runs first so that the inherited definitions exist before the last two lines of this
            // method look up "Name" and "Description". Moving this call below them would leave
            // those lookups without the base entries.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // One variable is reused for every entry. Each block assigns a new PropDefinition, or
            // a helper's definition, before configuring it, so settings never carry over from the
            // previous block.
            PropDefinition definition;
            // Category path shared by the grid-settings entries from GridSettingsLabel onward.
            // Escaped strings such as "\\General\\Grid" and verbatim strings such as
            // @"\General\Grid" produce identical text, so the two spellings used across this
            // method differ only in source form.
            string GridSettingsName = "\\General\\Grid\\GridSettings";
            KBObjectReferenceSettingsAttribute attr;
            KBObjectReferenceSettingsAttribute imageAttr;
            KBObjectReferenceSettingsAttribute themeAttr;

            // Takes the definition owned by the GeneratePanelTitlesProperty helper and sets only
            // its Description from the resource messages. Its name, type and default come from the
            // helper, which the static GeneratePanelTitles accessor also uses.
            definition = GeneratePanelTitlesProperty.PropertyDefinition;
            definition.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(definition);

            // Registered with no category (null) and a default of false. The static
            // GenerateRecordCountTextblock accessor reads this exact name.
            definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            definition.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(definition);

            // The enum-typed grid-actions setting has no default (null). The resolver added next
            // is the only behaviour attached to it here, and the static GridActionsVisibility
            // accessor reads the same name.
            definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            definition.Resolvers.Add(new GridActionsVisibilityResolver());
            definition.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(definition);

            // Boolean with a default of true under General\Transaction. No DisplayName is
            // assigned, unlike most entries.
            definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(definition);

            // Defaults to true. The DisplayName set next is the label shown for it, while the
            // stored name stays "GenerateAutoLinksInTransaction".
            definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            definition.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(definition);

            // String setting with no default argument. The converter together with
            // BasicValuesResolver offers "Left" and "Top" as the standard choices.
            // UXConfigurationDefaultResolver receives three values, "Top", "Left" and "Left", and
            // which of them applies is decided inside that resolver.
            definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            definition.DisplayName = "Descriptions Layout";
            // ConverterTypeName takes the converter's assembly-qualified name as a string, so the
            // type is named rather than referenced. This pairing with a BasicValuesResolver list
            // recurs for SearchButtonLayout, FiltersDescriptionsLayout and RowSelectionScope.
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(definition);

            // Object reference that defaults to null. ImageRestriction replaces the whole
            // Attributes array with a single image-only restriction, so any attribute assigned
            // before that call would be lost. ImageResolver is then given the name
            // "LanviRaComponentOpen".
            definition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            definition.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(definition);

            // Same construction as CollapsibleOpenImage, with the resolver given
            // "LanviRaComponentCollapse" instead.
            definition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            definition.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(definition);

            // Theme class names are stored as plain string defaults. The three Component* entries
            // differ only in name, display label and default class.
            definition = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
            definition.DisplayName = "Component Icon Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
            definition.DisplayName = "Component Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            definition.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(definition);

            // The two date filter switches default to true and sit in the same filters group. The
            // second uses the leading-backslash spelling of the path, which is still the same text
            // apart from the leading separator.
            definition = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            definition.DisplayName = "Generate Date Filters";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            definition.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(definition);

            // No default argument. LanguageStringResolver receives three candidate labels, and the
            // choice among them is made by that resolver. Setting DisplayName after adding the
            // resolver has no effect on order, because the two are separate properties.
            definition = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
            definition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            definition.DisplayName = "Label Date From";
            propDefinition.Add(definition);

            definition = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
            definition.DisplayName = "Label Date To";
            definition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(definition);

            // The default is kept as the literal text "ServerDate() - 30". Nothing here evaluates
            // it, so whatever consumes this setting receives the expression text, and
            // DefaultDateTo likewise receives "ServerDate()".
            definition = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            definition.DisplayName = "Default Date From";
            propDefinition.Add(definition);

            definition = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            definition.DisplayName = "Default Date To";
            propDefinition.Add(definition);

            // Defaults to "Right", and the standard-values list offers "Right" and "Bottom". The
            // default is one of the listed choices.
            definition = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            definition.DisplayName = "Search Button Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(definition);

            // The default is a condition template holding the placeholders <attName> and
            // <varName>. It is stored verbatim, and any substitution happens wherever the text is
            // used.
            definition = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            definition.DisplayName = "String Search";
            propDefinition.Add(definition);

            // Filters counterpart of TransactionDescriptionsLayout, with the same choices and the
            // same three resolver values. The static FilterDescriptionLayout accessor reads this
            // name.
            definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            definition.DisplayName = "Descriptions Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(definition);

            // Reference restricted to Procedure objects. AllowNone is true, so it may be left
            // empty, while AllowMissingObject is false. DefaultSummaryGeneratorResolver is
            // attached, and assigning Attributes replaces the array outright rather than
            // appending.
            definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
            definition.DisplayName = "Default Summary Generator";
            definition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            // The attr variable is assigned a new attribute here and again for
            // UniversalDefaultDataSelector, so the two definitions never share one attribute
            // object.
            attr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            attr.DeclareReferences = (ReferenceType)0;
            attr.AllowNone = true;
            attr.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { attr };
            propDefinition.Add(definition);

            // The defaults of this entry and the generic-filter entries below are text keys stored
            // as given. Their descriptions say the generic-filter ones seed the matching
            // properties on Filter nodes.
            definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            definition.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(definition);

            // Defaults to true. The static IncludeGenericFilter accessor reads and writes this
            // exact name.
            definition = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            definition.DisplayName = "Include Generic Filter";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            definition.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            definition.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(definition);

            // Unlike the image references, which default to null, the theme setting defaults to a
            // newly constructed empty KBObjectReference. That object is created each time this
            // method runs and is used only as this definition's default.
            KBObjectReference themeReference = new KBObjectReference();
            definition = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", themeReference);
            definition.Resolvers.Add(new DefaultThemeResolver());
            definition.DisplayName = "WebTheme";
            // Restricts the reference to Theme objects. AllowNone is false, so the property cannot
            // be cleared to none, and DefaultThemeResolver is attached above.
            themeAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
            themeAttr.DeclareReferences = (ReferenceType)0;
            themeAttr.AllowNone = false;
            themeAttr.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { themeAttr };
            propDefinition.Add(definition);

            // The responsive theme definition comes whole from its helper class and is added
            // without changes.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            // Boolean that defaults to true, in the theme group next to the two theme references.
            definition = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
            definition.DisplayName = "Set Object Theme";
            propDefinition.Add(definition);

            // Registers the definition whose helper backs the static DefaultUXConfiguration
            // accessor. Several UXConfigurationDefaultResolver instances in this method take three
            // values each, and the choice among those values happens inside the resolvers.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // Enum-typed with no default argument, and DefaultWebUserExperienceResolver is
            // attached. GetSmoothUXValue reads this name, so renaming it here breaks that method.
            definition = new PropDefinition("WebUserExperience", typeof(WebUserExperience_Enum), @"\General\UX", "");
            definition.DisplayName = "Web User Experience";
            definition.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(definition);

            // Boolean that defaults to true. OrderedBy below holds a text key default.
            definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            definition.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(definition);

            definition = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            definition.DisplayName = "OrderedBy";
            propDefinition.Add(definition);

            // The two header tooltips are configured the same way: no default (null), and a
            // LanguageStringResolver given three candidate texts.
            definition = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            definition.DisplayName = "GridLevelHeaderTitle";
            definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(definition);

            definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            definition.DisplayName = "FreeStyleLevelHeaderTitle";
            definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(definition);

            // Image-only reference built inline with the same settings that ImageRestriction
            // applies, followed by DefaultSelectActionInComboImageResolver. AllowNone is false,
            // and no default argument is passed.
            definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
            definition.DisplayName = "SelectActionInComboImage";
            imageAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageAttr.DeclareReferences = (ReferenceType)1;
            imageAttr.SelfExclude = true;
            imageAttr.AllowNone = false;
            imageAttr.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { imageAttr };
            definition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(definition);

            // Tooltip text key stored as the default string.
            definition = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            definition.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(definition);

            // Constructor default is false, and the UX resolver is given false, false, true. Any
            // case where the true value applies is chosen by the resolver.
            definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            definition.DisplayName = "Add Start/End Captions In Combo Actions";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(definition);

            // Defaults to "AllSelectedRows", which is one of the two standard values offered:
            // "OnlyVisibleRows" and "AllSelectedRows".
            definition = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            definition.DisplayName = "RowSelectionScope";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(definition);

            // The two selection-error entries store text keys as defaults.
            definition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            definition.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(definition);

            definition = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
            definition.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(definition);

            // Boolean that defaults to true.
            definition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
            definition.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(definition);

            // The default text here includes the surrounding double-quote characters, so consumers
            // receive "K2BT_AreYouSure" with quotes. The neighbouring ConfirmOK default has no
            // quotes.
            definition = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
            definition.DisplayName = "ConfirmMessage";
            propDefinition.Add(definition);

            definition = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            definition.DisplayName = "ConfirmOK";
            propDefinition.Add(definition);

            // No constructor default (null). The resolver is given three class names, the first
            // two identical.
            definition = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            definition.DisplayName = "ConfirmOKClass";
            propDefinition.Add(definition);

            definition = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            definition.DisplayName = "ConfirmCancel";
            propDefinition.Add(definition);

            // Same shape as ConfirmOKClass, with a different set of three class names.
            definition = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            definition.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(definition);

            // PopUpAutoresize defaults to true and has no DisplayName. PopUpHeight and PopUpWidth
            // below are ints that default to 430 and 650.
            definition = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            propDefinition.Add(definition);

            definition = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            definition.DisplayName = "PopUpHeight";
            propDefinition.Add(definition);

            definition = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            definition.DisplayName = "PopUpWidth";
            propDefinition.Add(definition);

            // Constructor default is false, while the resolver receives true, true, false. The
            // constructor default and the resolver's values are separate inputs.
            definition = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
            definition.DisplayName = "Hide Search Button";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // Constructor default is true, and the resolver receives the same true, true, false as
            // HideSearchButton.
            definition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            definition.DisplayName = "Execute Combo Action On Click";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // Integer that defaults to 20.
            definition = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
            definition.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(definition);

            // Font settings hold a System.Drawing.Font default, together with FontEditor and
            // FontConverter types for editing and text conversion. Font(FontFamily, float)
            // measures size in points, so this default is 26-point bold in the generic monospace
            // family. A new Font object is created on each run of this method.
            definition = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new System.Drawing.Font(FontFamily.GenericMonospace, 26.0f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Title Font";
            propDefinition.Add(definition);

            // 20-point bold. The remaining report fonts below use 8-point, alternating bold and
            // regular.
            definition = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new System.Drawing.Font(FontFamily.GenericMonospace, 20.0f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "NotAuthorized Font";
            propDefinition.Add(definition);

            definition = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8.0f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Filter Desc Font";
            propDefinition.Add(definition);

            definition = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8.0f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Filter Field Font";
            propDefinition.Add(definition);

            definition = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8.0f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Columns Font";
            propDefinition.Add(definition);

            definition = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8.0f), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            definition.DisplayName = "Row Field Font";
            propDefinition.Add(definition);

            // Text key default under the Report\Label subcategory.
            definition = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            definition.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(definition);

            // Integer that defaults to 2.
            definition = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 2);
            definition.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(definition);

            // Both security switches default to true.
            definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            definition.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(definition);

            definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(definition);

            // Boolean that defaults to true.
            definition = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
            definition.DisplayName = "UseBaseTrn";
            propDefinition.Add(definition);

            definition = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            definition.DisplayName = "NoResultsLabel";
            propDefinition.Add(definition);

            // The description comes from the resource messages rather than a literal, and the
            // default is a text key.
            definition = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            definition.DisplayName = "RecordCountCaption";
            propDefinition.Add(definition);

            // The ten class names are held as one comma-separated string default. Splitting it
            // into a list is left to whatever reads the setting.
            definition = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            definition.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(definition);

            // Constructor default is true, and the resolver receives true, true, false.
            definition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            definition.DisplayName = "ShowActionsOnlyIfAvailable";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // Defaults to false.
            definition = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            definition.DisplayName = "UseGenexusPaging";
            propDefinition.Add(definition);

            // Reference restricted to DataSelector objects. It has no default argument and no
            // resolver, and AllowNone is false.
            definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
            definition.DisplayName = "UniversalDefaultDataSelector";
            attr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            attr.DeclareReferences = (ReferenceType)1;
            attr.SelfExclude = true;
            attr.AllowNone = false;
            attr.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { attr };
            propDefinition.Add(definition);

            // Constructor default is true, and the resolver receives true, true, false.
            definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
            definition.DisplayName = "GenerateMessageQueueDisplayCode";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // Stored as "UseNewPagination" but labelled "UsePaginationBar". Any reader must use
            // the stored name.
            definition = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            definition.DisplayName = "UsePaginationBar";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // Defaults to the HTML entity text "&laquo;", and PageNextCaption defaults to
            // "&raquo;". PaginationBarVisibleResolver is attached to both.
            definition = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            definition.Resolvers.Add(new PaginationBarVisibleResolver());
            definition.DisplayName = "Page Previous Caption";
            propDefinition.Add(definition);

            definition = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            definition.DisplayName = "Page Next Caption";
            definition.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(definition);

            // Boolean that defaults to true, with no DisplayName.
            definition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            propDefinition.Add(definition);

            // Text key default under the Grid category.
            definition = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            definition.DisplayName = "RowsPerPage";
            propDefinition.Add(definition);

            // This entry uses the six-argument constructor overload, passing "Persist Selected
            // Rows" twice before the default of true.
            definition = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            definition.DisplayName = "PersistSelectedRows";            
            propDefinition.Add(definition);

            // Class-name defaults for the checkbox column, the check-all control and their
            // container.
            definition = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            definition.DisplayName = "CheckBox Column Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            definition.DisplayName = "Check All Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            definition.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(definition);

            // Constructor default is true, and the resolver receives true, true, false. The
            // grid-settings entries that follow use the shared GridSettingsName category.
            definition = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            definition.DisplayName = "GenerateGridSettings";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // No default argument. Its value is left to GridSettingsLabelresolver, whose name is
            // spelled as written here.
            definition = new PropDefinition("GridSettingsLabel", typeof(string), GridSettingsName, "Title used in grid settings generation");
            definition.DisplayName = "GridSettingsLabel";
            definition.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(definition);

            // The save caption defaults to a text key.
            definition = new PropDefinition("GridSettingsSaveLabel", typeof(string), GridSettingsName, "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            definition.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(definition);

            // No constructor default. The resolver is given "", "&#x25BC;" and "", so only one of
            // its three cases holds non-empty text.
            definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), GridSettingsName, "Symbol representing Grid Settings expanding");
            definition.DisplayName = "GridSettingsExpandSymbol";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(definition);

            // Theme class defaults for the grid-settings container, title, section and content
            // section.
            definition = new PropDefinition("GridSettingsContainerClass", typeof(string), GridSettingsName, "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            definition.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsTitleClass", typeof(string), GridSettingsName, "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            definition.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsSectionClass", typeof(string), GridSettingsName, "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            definition.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsContentSectionClass", typeof(string), GridSettingsName, "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            definition.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(definition);

            // The constructor default and the resolver's first value differ:
            // "LanviRaButton_MainAction" versus "LanviRaButton_MinimalAction". The resolver's
            // third value is empty.
            definition = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), GridSettingsName, "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            definition.DisplayName = "GridSettingsSaveButtonClass";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(definition);

            // The enum default is assigned through the DefaultValue property after construction
            // rather than as a constructor argument. Later entries in this method use both styles.
            definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
            definition.DisplayName = "No Skip Responsive Sizes Default";
            definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(definition);

            // The entries from here on use the "Grid\\..." category paths without a leading
            // General segment.
            definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            definition.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(definition);

            // Defaults to OpenIfInUse, and CollapsibleAdvancedFiltersStartStateVisibleResolver is
            // attached.
            definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            definition.DisplayName = "Collapsible Advanced Filters Start State";
            definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(definition);

            // The title and empty-state texts pass null as the description and a text key as the
            // default.
            definition = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            definition.DisplayName = "Advanced Filters Title";
            propDefinition.Add(definition);

            definition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            definition.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(definition);

            // The advanced-filter class names take their defaults through DefaultValue after
            // construction.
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

            // No DisplayName is set for this entry or for the caption and tooltip entries that
            // follow.
            definition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(definition);

            // Image-only reference built inline, like SelectActionInComboImage but with no
            // resolver attached.
            definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            imageAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageAttr.DeclareReferences = (ReferenceType)1;
            imageAttr.SelfExclude = true;
            imageAttr.AllowNone = false;
            imageAttr.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { imageAttr };
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            definition.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(definition);

            // No default. The alternate text comes from AddFilterActionAlternateTextResolver.
            definition = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(definition);

            // Image-only reference that gets its default behaviour from
            // RemoveFilterActionImageDefaultResolver.
            definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            imageAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageAttr.DeclareReferences = (ReferenceType)1;
            imageAttr.SelfExclude = true;
            imageAttr.AllowNone = false;
            imageAttr.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { imageAttr };
            definition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(definition);

            // Defaults to "Image_Action" through DefaultValue.
            definition = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            definition.DefaultValue = "Image_Action";
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(definition);

            // No default. The alternate text comes from RemoveFilterActionAlternateTextResolver.
            definition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            definition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(definition);

            // Integer that defaults to 3, shown under the label "Summary Max Visible Items".
            definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", 3);
            definition.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), @"Grid\Filters\MultipleFilters\MultipleCombo", "", true);
            definition.DisplayName = "Allow Search In List";
            propDefinition.Add(definition);

            // LanguageStringResolver is given three empty strings.
            definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "");
            definition.DisplayName = "Search In List Invite Message";
            definition.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
            definition.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(definition);

            // The name uses "MultipleFilters" (plural), while the neighbouring class, tooltip and
            // alternate-text entries use "MultipleFilter". ImageRestriction limits the reference
            // to images, and there is no resolver.
            definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
            definition.DisplayName = "Clear Selection Action Image";
            ImageRestriction(definition);
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaButton_FlatAction");
            definition.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(definition);

            // ObjectReferenceNotNullVisibleResolver names the image property by string. The string
            // must stay identical to the image entry's registered name, or the link between the
            // two entries is lost without any error here.
            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Alternate Text";
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(definition);

            // Defaults to the text "&#x25BC", which has no trailing semicolon, unlike the
            // grid-settings expand symbol.
            definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "&#x25BC");
            definition.DisplayName = "Expand Label Caption";
            propDefinition.Add(definition);

            // The combo table, title, list, grid and item class names below are plain string
            // defaults.
            definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboMainTable");
            definition.DisplayName = "Main Table Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboContainer");
            definition.DisplayName = "Table Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "Table");
            definition.DisplayName = "Table Filter Title Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle");
            definition.DisplayName = "Combo Title Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaMultipleFilterListContainer");
            definition.DisplayName = "List Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRa_FilterAttributeInCombo");
            definition.DisplayName = "List Filter Variable Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "FreeStyleGrid_WPB");
            definition.DisplayName = "Grid Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "Table");
            definition.DisplayName = "Table Items To Select Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
            definition.DisplayName = "Label Item To Select Class";
            propDefinition.Add(definition);

            // The tags invite message passes null as the description and a text key as the
            // default.
            definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterSelect");
            definition.DisplayName = "Filter Invite Message";
            propDefinition.Add(definition);

            // Integer that defaults to 2.
            definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", 2);
            definition.DisplayName = "Tags Columns";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterAdd");
            definition.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(definition);

            // Image-only reference with no default and no resolver. The alternate-text entry below
            // names it by string.
            definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
            definition.DisplayName = "Add Tag Action Image";
            ImageRestriction(definition);
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaButton_FlatAction");
            definition.DisplayName = "Add Tag Action Class";
            propDefinition.Add(definition);

            // This call uses the four-argument form, so "K2BT_MultipleFilterAdd" is passed in the
            // description position and no default is given.
            definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "K2BT_MultipleFilterAdd");
            definition.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(definition);

            // The visibility resolver is tied to "AddMultipleFilterTagsActionImage". That string
            // must match the registered image name exactly.
            definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "");
            definition.DisplayName = "Add Tag Action AlternateText";            
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(definition);

            // The caption defaults to an empty string.
            definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            definition.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(definition);

            // Image-only reference. DefaultImageResolver is given the image name
            // "SELDAZOActionTagRemove".
            definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            definition.DisplayName = "Remove Tag Action Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new DefaultImageResolver(@"SELDAZOActionTagRemove"));
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagAction_Remove");
            definition.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            definition.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(definition);

            // Linked by name to RemoveMultipleFilterTagsActionImage through the visibility
            // resolver.
            definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            definition.DisplayName = "Remove Tag Action AlternateText";
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(definition);

            // The default holds two class names separated by a space, kept as one string.
            definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            definition.DisplayName = "Table Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "Table");
            definition.DisplayName = "Table Grid Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "FreeStyleGrid");
            definition.DisplayName = "Grid Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagsCollectionContainer");
            definition.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "Table");
            definition.DisplayName = "Table All Items Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_FilterTag");
            definition.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_TagDescription");
            definition.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_Invisible");
            definition.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "Table");
            definition.DisplayName = "Items To Select Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_BorderlessFilter");
            definition.DisplayName = "Tags Variable Class";
            propDefinition.Add(definition);

            // Boolean that defaults to true, under the date-range filters category.
            definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            definition.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(definition);

            // Typed as DefaultSemanticDateRangeSetCollection. The editor is named by its full type
            // name as a string, so that string must match the editor type exactly. The resolver
            // receives three resource texts.
            definition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            definition.DisplayName = "Default Semantic Date Ranges";
            definition.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            definition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            definition.DisplayName = "Main Table Class";
            propDefinition.Add(definition);

            // The manual-definition table class defaults to an empty string. The separator class
            // and separator text below default to "SideLabel" and "-".
            definition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            definition.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            definition.DisplayName = "Separator Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            definition.DisplayName = "Separator Text";
            propDefinition.Add(definition);

            // Text key default for the manual-definition option.
            definition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            definition.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(definition);

            // Both defaults are expression texts stored verbatim, "serverdate() - 30" and
            // "servernow()", written in lowercase unlike DefaultDateFrom and DefaultDateTo.
            definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            definition.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            definition.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(definition);

            // Boolean that defaults to true.
            definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            definition.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(definition);

            // Boolean that defaults to false.
            definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(definition);

            // The stored name is spelled "ActivateSortablePropery", and any reader must use that
            // exact spelling. It defaults to false, and ActivateSortablePropertyVisibleResolver is
            // attached.
            definition = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
            definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(definition);

            // Per the description, <AttDescription> in these caption defaults is replaced by the
            // order attribute's description. None of the caption entries sets a DisplayName.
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

            // The other-type captions reuse the numeric ascending key and the character descending
            // key as their defaults.
            definition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(definition);

            definition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(definition);

            // Registered with empty category and description and no default.
            // GenerateListProgramsResolver is its only configuration.
            definition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            definition.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(definition);

            // InvisibleResolver is attached to the base class's Name and Description entries. This
            // depends on base.ExtendObjectPropertyDefinition having added those entries at the top
            // of the method.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            // The value is read through the generic GetPropertyValue with the enum type named by
            // its fully qualified name, and compared against the Smooth member.
            return GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute imageAttr;
            imageAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            // The settings are the same as the inline image restrictions in
            // ExtendObjectPropertyDefinition: the numeric ReferenceType 1, SelfExclude true, and
            // both AllowNone and AllowMissingObject false.
            imageAttr.DeclareReferences = (ReferenceType)1;
            imageAttr.SelfExclude = true;
            imageAttr.AllowNone = false;
            imageAttr.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { imageAttr };
        }
        
        /// <summary>
        /// Cache subclass that resolves the settings object for a model. The static instance field
        /// is of this type, so Instance and Get calls on the cache go through the override below.
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                SELDAZOGeneralSettings settings = null;

                // GetKey is called here to test for presence and again inside the branch to fetch.
                // The two calls use the same arguments, so both yield the same key unless the
                // model changes between them.
                if (KBObject.GetKey(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID) != null)
                {
                    // The "as" cast turns an object of another type into null. That case then
                    // takes the creation path below, exactly like a missing key.
                    settings = KBObject.Get(model, KBObject.GetKey(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
                }

                // Read before the branches but used only when the Guid is rewritten.
                bool isFrozen = model.KBVersion.IsFrozen;

                // A missing object, or one of the wrong type, produces a new
                // SELDAZOGeneralSettings bound to the model. Nothing here saves it.
                if (settings == null)
                {
                    settings = new SELDAZOGeneralSettings(model);
                }
                else if (!settings.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    // The Guid is assigned before the frozen check. When the version is frozen,
                    // the change stays only on the in-memory object that is returned, and nothing
                    // is persisted.
                    settings.Guid = _GeneralSettingsObjectGUID;
                    KBObjectSavePreferences preferences = new KBObjectSavePreferences();
                    if (!isFrozen)
                    {
                        // ForceSave is set so that Save persists the object even though only its
                        // Guid changed.
                        preferences.ForceSave = true;
                        settings.Save(preferences);
                    }
                }
                // Returns whichever object the branches settled on: the loaded one, the loaded one
                // with a rewritten Guid, or a new one.
                return settings;
            }
        }
    }
}

/*
 * Holds one settings object per knowledge-base model, carrying the defaults that generation uses
 * for grids, filters, actions, reports, themes and UX. ExtendObjectPropertyDefinition builds the
 * full property set. The static accessors read and write a handful of those properties on the
 * shared Instance, using the same string keys. The nested settings class finds the stored object
 * through a fixed GUID and builds an unsaved in-memory object when none exists. When a found
 * object carries a different GUID, it stamps the fixed GUID onto it and force-saves it, unless the
 * KB version is frozen. GetK2BGeneralSettings is the route to another model's settings.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Reflection;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Jalnora.SELDAZO.Common.Resolvers;
    using Jalnora.SELDAZO.Common.Types;
    using Artech.Udm.Framework;
    using Artech.Udm.Framework.References;
    using LanviRa.Utils;
    using LanviRa.Utils.PropertiesDefinition;

    /// <summary>
    /// The descriptor attribute registers this class as a KB object type, with the same name passed
    /// twice and an empty first argument. The type flags are passed as a raw integer cast to
    /// ObjectTypeFlags, so any change to them means editing that number directly.
    /// </summary>
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    public class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Fixed identity of the settings object. settings.Get looks the stored object up by this
        /// GUID and writes it into any found object whose Guid differs. Changing this value would
        /// therefore stop existing stored settings from being found, and a fresh in-memory object
        /// would be returned instead.
        /// </summary>
        private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// Built once when the type initializes. The field is typed as the base
        /// SingleInstanceObject but holds the nested settings subclass, so every Get call made
        /// through it runs the lookup-or-create logic defined at the end of this class.
        /// </summary>
        private static readonly SingleInstanceObject<K2BGeneralSettings> instance = new settings();

        /// <summary>
        /// settings.Get calls this when a model has no stored settings object. The object it builds
        /// exists only in memory until something saves it.
        /// </summary>
        public K2BGeneralSettings(KBModel model) : base(model) { }

        /// <summary>
        /// Exposes the same shared lookup object that Instance and GetK2BGeneralSettings use, for
        /// callers that need its Get or Instance members directly.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            get { return instance; }
        }

        public static K2BGeneralSettings Instance
        {
            // Every static setting accessor below goes through this property. They therefore act
            // on whatever object SingleInstanceObject.Instance yields, never on a model chosen by
            // the caller; use GetK2BGeneralSettings and instance members for other models.
            get { return instance.Instance; }
        }

        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            // For the context's current model this returns the shared Instance. For any other
            // model it calls settings.Get, which repeats the key lookup on each call and, when
            // nothing is stored, builds a new unsaved object every time. Callers that need one
            // model's settings repeatedly should keep the returned object.
            if (model == Context.Model)
            {
                return Instance;
            }
            return instance.Get(model);
        }

        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            // Unlike the string-keyed accessors below, this goes through the typed property object
            // exposed by DefaultUxConfigurationProperty.Instance. That class also supplies the
            // definition added in ExtendObjectPropertyDefinition. The cast requires that object to
            // be a Property<DefaultUXConfiguration>, or an InvalidCastException follows.
            get { return ((Property<DefaultUXConfiguration>)DefaultUxConfigurationProperty.Instance).GetValue(Instance); }
            set { ((Property<DefaultUXConfiguration>)DefaultUxConfigurationProperty.Instance).SetValue(Instance, value); }
        }

        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            // The key "TransactionDescriptionsLayout" must match the registered definition name
            // exactly; note the plural "Descriptions", which the property name lacks. That
            // definition is a string limited to "Left" and "Top". The setter therefore writes the
            // enum's name through ToString, and the getter converts the stored string back. For
            // written values to fall within the allowed pair, the DescriptionLayoutValue member
            // names must be spelled "Left" and "Top".
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            // Same string round trip as TransactionDescriptionLayout, against the
            // "FiltersDescriptionsLayout" definition. That definition carries the same allowed
            // values and the same UX configuration resolver.
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        public static bool IncludeGenericFilter
        {
            // The definition is typed bool with a default of true, so the value is handed to
            // SetPropertyValue unconverted and read back through Property<bool>.ConvertTo.
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        public static GridActionsVisibility GridActionsVisibility
        {
            // The definition for this key is typed as the GridActionsVisibility enum itself. The
            // enum value is therefore stored directly, not as its name as the description layout
            // accessors do.
            get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        public static bool GenerateRecordCountTextblock
        {
            // The matching definition defaults to false. Like every static accessor here, this
            // reads and writes only the shared Instance.
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        private Version GetLanviRaVersion()
        {
            // Takes the first AssemblyInformationalVersionAttribute declared on this class's
            // assembly, without inherited attributes. This requires the assembly to carry that
            // attribute.
            object[] attributes = typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
            AssemblyInformationalVersionAttribute versionAttribute = attributes[0] as AssemblyInformationalVersionAttribute;
            return new Version(versionAttribute.InformationalVersion);
        }

        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // The base call runs first, so definitions registered there are in the set before this
            // method adds its own. The Name and Description lookups at the end depend on those
            // entries already being present.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // One variable is reused for every entry. Each block builds a new PropDefinition,
            // configures it, and must call Add before the variable is reassigned, or that
            // definition is dropped. Constructor arguments run: key name (the string
            // GetPropertyValue uses), value type, category path, description text and, where
            // present, the initial default value.
            PropDefinition definition;
            // Shared by the three inline image-reference blocks further down. Each block assigns a
            // fresh attribute object to it before use, so no settings carry over between
            // properties.
            KBObjectReferenceSettingsAttribute imageSettings;

            // This and the next two definitions pass a null category. Most later definitions name
            // a backslash-separated category path that groups them in the property grid.
            definition = new PropDefinition("GeneratePanelTitles", typeof(bool), null, "GeneratePanelTitles", true);
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            propDefinition.Add(definition);

            // Typed as the GridActionsVisibility enum with a null default, matching the static
            // GridActionsVisibility accessor, which stores enum values directly.
            // GridActionsVisibilityResolver is its only resolver.
            definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            definition.Resolvers.Add(new GridActionsVisibilityResolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            definition.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(definition);

            // Pattern for a constrained string: the value type stays string,
            // StandardValuesConverter is given as an assembly-qualified type name string instead
            // of a Type, and BasicValuesResolver lists the permitted values. The same pattern
            // recurs for SearchButtonLayout, FiltersDescriptionsLayout and RowSelectionScope. The
            // static TransactionDescriptionLayout accessor depends on this key.
            definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            definition.DisplayName = "Descriptions Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            // UXConfigurationDefaultResolver always receives three values of the property's own
            // type in this file: strings here and for the class-name settings, and bools such as
            // (true, true, false) for HideSearchButton and others.
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(definition);

            definition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            definition.DisplayName = "Collapsible Component Open Image";
            // ImageRestriction replaces the definition's entire Attributes array, so it must run
            // before any other attribute is attached or those attributes would be lost. Resolvers
            // are a separate list, so adding ImageResolver afterwards is unaffected.
            ImageRestriction(definition);
            definition.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(definition);

            definition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            definition.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(definition);

            // Class-name settings like this pass an empty description and a class name string as
            // the default. The DisplayName line supplies the readable label, since the key has no
            // spaces.
            definition = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            definition.DisplayName = "Component Icon Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            definition.DisplayName = "Component Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            definition.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            definition.DisplayName = "Generate Date Filters";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            definition.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(definition);

            definition = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            // LanguageStringResolver takes three strings in the same order as the resource
            // arguments on the DefaultSemanticDateRanges definition further down: Spanish,
            // English, Portuguese. LabelDateFrom passes no default of its own, so this resolver is
            // its only configured source of text.
            definition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            definition.DisplayName = "Label Date From";
            propDefinition.Add(definition);

            definition = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            definition.DisplayName = "Label Date To";
            definition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(definition);

            // The default is the expression text "ServerDate() - 30", stored as a plain string and
            // not evaluated here. DefaultDateTo below stores "ServerDate()" the same way.
            definition = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            definition.DisplayName = "Default Date From";
            propDefinition.Add(definition);

            definition = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            definition.DisplayName = "Default Date To";
            propDefinition.Add(definition);

            // Constrained through BasicValuesResolver to "Right" or "Bottom", using the same
            // converter pattern as the description layouts. The default "Right" is one of those
            // two values.
            definition = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            definition.DisplayName = "Search Button Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(definition);

            // The default holds the placeholders <attName> and &<varName> as literal text. Nothing
            // in this class substitutes them.
            definition = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            definition.DisplayName = "String Search";
            propDefinition.Add(definition);

            definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            definition.DisplayName = "Descriptions Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(definition);

            definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            definition.DisplayName = "Default Summary Generator";
            definition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            // This procedure reference uses a hard reference. AllowNone is true here, unlike the
            // Theme, image and data-selector references, so this setting may be left without an
            // object. AllowMissingObject is false, as everywhere else in this file.
            KBObjectReferenceSettingsAttribute procedureSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            procedureSettings.DeclareReferences = ReferenceType.Hard;
            procedureSettings.AllowNone = true;
            procedureSettings.AllowMissingObject = false;
            // Assigning Attributes replaces the array with this single settings attribute, so the
            // procedure-only restriction is the definition's only attribute.
            definition.Attributes = new Attribute[] { procedureSettings };
            propDefinition.Add(definition);

            definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            definition.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(definition);

            definition = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            definition.DisplayName = "Include Generic Filter";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            definition.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            definition.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(definition);

            // The Theme default is an empty KBObjectReference instance rather than null. AllowNone
            // is false and the reference is hard. DefaultThemeResolver is attached as well.
            KBObjectReference themeReference = new KBObjectReference();
            definition = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", themeReference);
            definition.Resolvers.Add(new DefaultThemeResolver());
            definition.DisplayName = "WebTheme";
            KBObjectReferenceSettingsAttribute themeSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
            themeSettings.DeclareReferences = ReferenceType.Hard;
            themeSettings.AllowNone = false;
            themeSettings.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { themeSettings };
            propDefinition.Add(definition);

            // ResponsiveWebThemeProperty and, two entries below, DefaultUxConfigurationProperty
            // contribute prebuilt definitions instead of ones built here. The latter is the
            // definition the static DefaultUXConfiguration accessor reads and writes through its
            // typed Property object.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            definition = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            definition.DisplayName = "Set Object Theme";
            propDefinition.Add(definition);

            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // Typed as the MODEL WebUserExperience_Enum with no default.
            // DefaultWebUserExperienceResolver is attached, and GetSmoothUXValue reads this key
            // back by name.
            definition = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            definition.DisplayName = "Web User Experience";
            definition.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            definition.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(definition);

            definition = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            definition.DisplayName = "OrderedBy";
            propDefinition.Add(definition);

            // Both level header tooltips pass null as their default, so LanguageStringResolver,
            // given the same three strings for each, is their only configured text.
            definition = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            definition.DisplayName = "GridLevelHeaderTitle";
            definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(definition);

            definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            definition.DisplayName = "FreeStyleLevelHeaderTitle";
            definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(definition);

            definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            definition.DisplayName = "SelectActionInComboImage";
            // This inline block sets the same five reference settings that ImageRestriction
            // builds. A change to either should be mirrored in the other, and in the copies for
            // AddFilterActionImage and RemoveFilterActionImage. No default value is passed for
            // this image.
            imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.DeclareReferences = ReferenceType.WeakExternal;
            imageSettings.SelfExclude = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { imageSettings };
            definition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            definition.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            definition.DisplayName = "Add Start/End Captions In Combo Actions";
            // A fixed default of false plus a UX configuration resolver given (false, false,
            // true). The other boolean UX resolvers in this method use (true, true, false).
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(definition);

            definition = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            definition.DisplayName = "RowSelectionScope";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            // Constrained to "OnlyVisibleRows" or "AllSelectedRows" through the standard-values
            // pattern. The default "AllSelectedRows" is one of them.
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

            // Unlike the neighbouring message defaults, this value includes literal double quotes
            // around the message key inside the string.
            definition = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            definition.DisplayName = "ConfirmMessage";
            propDefinition.Add(definition);

            definition = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            definition.DisplayName = "ConfirmOK";
            propDefinition.Add(definition);

            definition = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            // No fixed default. The button class comes from the three-value UX resolver, with the
            // same string repeated in the first two positions. ConfirmCancelClass below follows
            // the same form with different classes.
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

            definition = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(definition);

            // PopUpHeight and PopUpWidth are int-typed, with defaults 430 and 650 passed as plain
            // numbers.
            definition = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            definition.DisplayName = "PopUpHeight";
            propDefinition.Add(definition);

            definition = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            definition.DisplayName = "PopUpWidth";
            propDefinition.Add(definition);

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

            // Report fonts use System.Drawing's FontEditor for design-time editing and
            // FontConverter for string conversion. Defaults are GenericMonospace: bold at 26 and
            // 20 points for title and not-authorized text, bold 8 points for filter descriptions
            // and columns, and regular 8 points for the two field fonts. A new Font object is
            // built each time this method runs.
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

            // SpaceBetweenColumns is an int with a default of 2, stored in the report category
            // next to the fonts.
            definition = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 2);
            definition.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(definition);

            definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            definition.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(definition);

            definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(definition);

            definition = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            definition.DisplayName = "UseBaseTrn";
            propDefinition.Add(definition);

            definition = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            definition.DisplayName = "NoResultsLabel";
            propDefinition.Add(definition);

            // The description here comes from a resource string rather than a literal, unlike its
            // neighbours.
            definition = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            definition.DisplayName = "RecordCountCaption";
            propDefinition.Add(definition);

            // The default is a single comma-separated string holding ten class names, from
            // "Column_OK" first to "Column_Yellow" last. Adding a class means extending this one
            // string.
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

            definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            definition.DisplayName = "UniversalDefaultDataSelector";
            // Data selector reference with the same WeakExternal, SelfExclude and no-None settings
            // used for images, but limited to ObjClass.DataSelector. No default or resolver is
            // attached.
            KBObjectReferenceSettingsAttribute dataSelectorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            dataSelectorSettings.DeclareReferences = ReferenceType.WeakExternal;
            dataSelectorSettings.SelfExclude = true;
            dataSelectorSettings.AllowNone = false;
            dataSelectorSettings.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { dataSelectorSettings };
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            definition.DisplayName = "GenerateMessageQueueDisplayCode";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // The key is "UseNewPagination" while the label reads "UsePaginationBar". Code that
            // reads the value must use the key. Its UX resolver follows the (true, true, false)
            // form.
            definition = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            definition.DisplayName = "UsePaginationBar";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            definition = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            // Lookups use the key PageLastCaption; the DisplayName is separate. Like
            // PageNextCaption, the default is HTML entity text stored verbatim, and
            // PaginationBarVisibleResolver is attached.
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

            definition = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            definition.DisplayName = "GenerateGridSettings";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            definition.DisplayName = "GridSettingsLabel";
            // No default is passed, so GridSettingsLabelresolver is the only configured source for
            // this title.
            definition.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            definition.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            definition.DisplayName = "GridSettingsExpandSymbol";
            // No fixed default. The three resolver values are two empty strings and, in the middle
            // position, an HTML numeric character reference kept as literal text.
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            definition.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            definition.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            definition.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            definition.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            definition.DisplayName = "GridSettingsSaveButtonClass";
            // This definition has both a fixed default and a UX resolver. The resolver's third
            // value is an empty string.
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(definition);

            definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            definition.DisplayName = "No Skip Responsive Sizes Default";
            // DefaultValue is assigned after construction instead of through the constructor. The
            // advanced filter class names below use the same style.
            definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(definition);

            // From here on, the category paths begin with Grid instead of General.
            definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            definition.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(definition);

            definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            definition.DisplayName = "Collapsible Advanced Filters Start State";
            // The default is OpenIfInUse, passed through the constructor, with
            // CollapsibleAdvancedFiltersStartStateVisibleResolver attached.
            definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(definition);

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

            definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.DeclareReferences = ReferenceType.WeakExternal;
            imageSettings.SelfExclude = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { imageSettings };
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            definition.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            // No default is passed. AddFilterActionAlternateTextResolver is attached, and
            // RemoveFilterActionAlternateText below follows the same form with its own resolver.
            definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.DeclareReferences = ReferenceType.WeakExternal;
            imageSettings.SelfExclude = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { imageSettings };
            // The same inline image settings as AddFilterActionImage, plus
            // RemoveFilterActionImageDefaultResolver, which AddFilterActionImage lacks.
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

            // path is reused. It holds the MultipleCombo category until it is reassigned below, so
            // any definition inserted before that reassignment lands in the MultipleCombo group.
            string path = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // An int default of 3 for the summary's visible item count.
            definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), path, "", 3);
            definition.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), path, "", true);
            definition.DisplayName = "Allow Search In List";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), path, "");
            definition.DisplayName = "Search In List Invite Message";
            definition.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), path, "", true);
            definition.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), path, null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), path, "", null);
            definition.DisplayName = "Clear Selection Action Image";
            ImageRestriction(definition);
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), path, "", "LanviRaButton_FlatAction");
            definition.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), path, null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), path, null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Alternate Text";
            // The resolver's argument is the key of the clear-selection image property defined
            // just above. Renaming that key requires updating this string, and the same coupling
            // holds for the two tag alternate-text definitions below.
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), path, "", "&#x25BC");
            // The default is an HTML numeric character reference kept as literal text, like the
            // GridSettingsExpandSymbol resolver value.
            definition.DisplayName = "Expand Label Caption";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), path, "", "LanviRaTable_MultipleComboMainTable");
            definition.DisplayName = "Main Table Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), path, "", "LanviRaTable_MultipleComboContainer");
            definition.DisplayName = "Table Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), path, "", "Table");
            definition.DisplayName = "Table Filter Title Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), path, "", "LanviRaTextBlock_MultipleComboTitle");
            definition.DisplayName = "Combo Title Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), path, "", "LanviRaMultipleFilterListContainer");
            definition.DisplayName = "List Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), path, "", "LanviRa_FilterAttributeInCombo");
            definition.DisplayName = "List Filter Variable Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), path, "", "FreeStyleGrid_WPB");
            definition.DisplayName = "Grid Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), path, "", "Table");
            definition.DisplayName = "Table Items To Select Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), path, "", "AttributeInMultipleCombo_Filter");
            definition.DisplayName = "Label Item To Select Class";
            propDefinition.Add(definition);

            // Switches the category for every following definition up to the date range block,
            // which spells out its own path literally.
            path = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), path, null, "K2BT_MultipleFilterSelect");
            definition.DisplayName = "Filter Invite Message";
            propDefinition.Add(definition);

            // An int default of 2 for the tag layout columns.
            definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), path, "", 2);
            definition.DisplayName = "Tags Columns";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), path, null, "K2BT_MultipleFilterAdd");
            definition.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), path, "", null);
            definition.DisplayName = "Add Tag Action Image";
            ImageRestriction(definition);
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), path, "", "LanviRaButton_FlatAction");
            definition.DisplayName = "Add Tag Action Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), path, "K2BT_MultipleFilterAdd");
            definition.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), path, "");
            definition.DisplayName = "Add Tag Action AlternateText";
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), path, "", "");
            definition.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(definition);

            // The default is an empty string instead of the null used for
            // AddMultipleFilterTagsActionImage. ImageRestriction runs before DefaultImageResolver
            // is added, so the resolver is unaffected by the attribute replacement.
            definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), path, "", "");
            definition.DisplayName = "Remove Tag Action Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), path, "", "LanviRaTagAction_Remove");
            definition.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), path, null, "K2BT_MultipleFilterRemove");
            definition.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), path, null, "K2BT_MultipleFilterRemove");
            definition.DisplayName = "Remove Tag Action AlternateText";
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(definition);

            // The default packs two space-separated class names into one string.
            definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), path, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            definition.DisplayName = "Table Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), path, "", "Table");
            definition.DisplayName = "Table Grid Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), path, "", "FreeStyleGrid");
            definition.DisplayName = "Grid Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), path, "", "LanviRaTagsCollectionContainer");
            definition.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), path, "", "Table");
            definition.DisplayName = "Table All Items Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), path, "", "LanviRaTable_FilterTag");
            definition.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), path, "", "LanviRaAttribute_TagDescription");
            definition.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), path, "", "LanviRaAttribute_Invisible");
            definition.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), path, "", "Table");
            definition.DisplayName = "Items To Select Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), path, "", "LanviRaAttribute_BorderlessFilter");
            definition.DisplayName = "Tags Variable Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            definition.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(definition);

            definition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            definition.DisplayName = "Default Semantic Date Ranges";
            // The editor is named by a full type name string rather than a Type, so it is found by
            // name at design time and not referenced from here. The resolver's three resource
            // strings follow the Spanish, English, Portuguese order.
            definition.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            definition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            definition.DisplayName = "Main Table Class";
            propDefinition.Add(definition);

            // The default is an empty string, so no class is set unless a value is entered.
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

            // Stored as expression text, like DefaultDateFrom, but in lower case; the matching end
            // default uses servernow() instead of a date-only call.
            definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            definition.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            definition.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            definition.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(definition);

            definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(definition);

            definition = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
            // The key is spelled "ActivateSortablePropery", and code must use that exact spelling.
            // ActivateSortablePropertyVisibleResolver is attached.
            definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(definition);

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

            // The two OtherType captions reuse existing message keys: the numeric ascending key
            // here and the character descending key below.
            definition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(definition);

            definition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            // Empty category and description with no default. GenerateListProgramsResolver is the
            // only configuration.
            definition.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(definition);

            // GetPropDefinition must find entries named "Name" and "Description" in the set.
            // InvisibleResolver is appended to their existing resolvers rather than replacing
            // them.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        public string GetSmoothUXValue()
        {
            // Reads this object's own WebUserExperience value, not the static Instance's. Only
            // Smooth maps to "SMOOTH"; every other value, including whatever is returned for an
            // unset property, falls through to "COMPATIBLE".
            if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
            {
                return "SMOOTH";
            }
            return "COMPATIBLE";
        }

        public bool HasSmoothUX()
        {
            // Derived by string comparison with GetSmoothUXValue's result, so both methods must
            // keep the literal "SMOOTH" in step.
            return GetSmoothUXValue() == "SMOOTH";
        }

        public void ImageRestriction(PropDefinition definition)
        {
            // Each call builds a fresh attribute object, so properties never share a settings
            // instance and later changes to one do not leak to another.
            KBObjectReferenceSettingsAttribute imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.DeclareReferences = ReferenceType.WeakExternal;
            imageSettings.SelfExclude = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowMissingObject = false;
            // Replaces the whole Attributes array, discarding any attributes set earlier on this
            // definition.
            definition.Attributes = new Attribute[] { imageSettings };
        }

        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Looks up the stored object for one model by the fixed GUID. It returns either that
            /// object, after making sure its Guid matches, or a new unsaved object when none is
            /// found.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings generalSettings = null;

                EntityKey key = KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID);
                // A null key leaves generalSettings null, which leads to the create path below.
                if (key != null)
                {
                    // The "as" cast yields null if the object found under this key is not a
                    // K2BGeneralSettings, which also leads to the create path.
                    generalSettings = KBObject.Get(model, key) as K2BGeneralSettings;
                }

                // Read before the null check, but used only when the Guid has to be restamped.
                bool isFrozen = model.KBVersion.IsFrozen;

                if (generalSettings == null)
                {
                    // Nothing is saved here. Each call for a model with no stored settings returns
                    // a distinct new object, and changes to it persist only if a caller saves it.
                    generalSettings = new K2BGeneralSettings(model);
                    return generalSettings;
                }

                if (!generalSettings.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
                {
                    // Stamps the fixed GUID so later key lookups by that GUID can find this
                    // object. The forced save runs only when the KB version is not frozen;
                    // otherwise the new Guid exists only on this in-memory object.
                    generalSettings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
                    KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
                    if (!isFrozen)
                    {
                        savePreferences.ForceSave = true;
                        generalSettings.Save(savePreferences);
                    }
                }

                // The returned object is either the loaded one unchanged or one whose Guid was
                // just restamped, saved or not depending on the frozen state.
                return generalSettings;
            }
        }
    }
}

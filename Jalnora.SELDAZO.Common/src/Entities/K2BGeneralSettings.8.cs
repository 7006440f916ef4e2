/*
 * Registers the full set of editable settings for the K2BGeneralSettings object by overriding
 * ExtendObjectPropertyDefinition from its KBObject base. The method calls the base first. It then
 * builds one PropDefinition after another from a name, a value type, a category path, a
 * description and a default. Each is decorated with display names, value, visibility or
 * standard-values resolvers and reference attributes, then passed with the shared props collection
 * to Add. A single pd local is reused for every setting. Three reference-settings attributes and
 * one category-path string are held as locals and set up just before the definitions that use
 * them. Some defaults are fixed in code, others come from resolvers keyed on language or design
 * system family, and the method ends by hiding the Name and Description definitions found in
 * props.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using PropertiesDefinition = LanviRa.Utils.PropertiesDefinition;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", Jalnora.Architecture.Common.ObjectTypeFlags.ExtensionSettings)]
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this method into its callers, so it always runs
        /// as a call of its own. The body is one straight sequence with no branches: each run adds
        /// every definition below in the written order, and ends by changing the visibility of two
        /// existing definitions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition props)
        {
            // pd is a scratch slot. Each block assigns a fresh PropDefinition, configures it and
            // passes it to Add before the next block overwrites it. Configuration lines therefore
            // belong between a constructor and the Add of the same block; a line moved past the
            // next constructor would act on a different setting.
            PropDefinition pd = null;
            // Stays null until the SelectActionInComboImage block. Every image-reference block
            // after that assigns a new attribute rather than reusing the previous one, so changing
            // AllowNone or ReferenceType for one image property cannot alter an attribute already
            // attached to another.
            KBObjectReferenceSettingsAttribute imageReferenceSettings = null;
            // Created up front with only its allowed object class, Procedure. ReferenceType,
            // ShowExternalObjects and AllowCreate are set much later, right before it is attached
            // to DefaultSummaryGenerator, the only definition in this method that receives it.
            KBObjectReferenceSettingsAttribute procedureReferenceSettings = new KBObjectReferenceSettingsAttribute(new[] { Jalnora.Genexus.Common.ObjClass.Procedure });
            // Same pattern, restricted to DataSelector objects. It stays unconfigured until the
            // UniversalDefaultDataSelector block, where it is set to a weak reference with
            // AllowNone and then attached.
            KBObjectReferenceSettingsAttribute dataSelectorReferenceSettings = new KBObjectReferenceSettingsAttribute(new[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
            // The allowed types come from the LanviRa.Utils.StyleObject.Types collection rather
            // than a single object class. This instance is attached only to the Theme definition,
            // after its reference options are set there.
            KBObjectReferenceSettingsAttribute styleReferenceSettings = new KBObjectReferenceSettingsAttribute(LanviRa.Utils.StyleObject.Types);

            // Holds the category path shared by the multiple-filter settings. It is assigned the
            // MultipleCombo path first and the TagsCollection path later, so each definition that
            // uses it falls under whichever path was last assigned before its constructor ran.
            string multipleFiltersSubcategoryName = null;

            // The base extension runs before anything is added here. The closing lookups of Name
            // and Description rely on definitions that this method never creates itself.
            base.ExtendObjectPropertyDefinition(props);

            // The definition comes from a helper, and its Description is replaced on the next line
            // with the text from GetBaseSettingsDescription. The replacement happens before Add is
            // called, so Add sees the replaced text.
            pd = GetBaseSettingsDefinition();
            pd.Description = GetBaseSettingsDescription();
            Add(props, pd);

            // The category argument is null, unlike the grouped settings further down. The
            // description argument passed here is also followed by an explicit Description
            // assignment from GetGenerateRecordCountTextblockDescription. The default is false.
            pd = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            pd.Description = GetGenerateRecordCountTextblockDescription();
            Add(props, pd);

            // The default argument is null, so the value used when nothing is stored is left to
            // GridActionsVisibilityResolver. As with the record count setting, the description is
            // then taken from a helper method.
            pd = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            pd.SetValueResolver(new GridActionsVisibilityResolver());
            pd.Description = GetGridActionsVisibilityDescription();
            Add(props, pd);

            //----------------
            // GENERAL / TRANSACTION
            //----------------
            pd = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            Add(props, pd);

            // Defaults to true like the row settings slot flag before it. Unlike that flag, it
            // sets a DisplayName that differs from its property name.
            pd = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            pd.DisplayName = "Generate Autolinks In Transactions";
            Add(props, pd);

            // No default argument is passed, so the starting value comes from the family resolver
            // set below. LanviRa_Mobile resolves to Top and Enterprise_Trn to Left, while
            // LanviRa_Standard has no entry in this map.
            pd = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            pd.DisplayName = "Descriptions Layout";
            // The converter is named through typeof(...).AssemblyQualifiedName, so renaming
            // StandardValuesConverter is caught by the compiler. Together with the
            // BasicValuesResolver, it offers exactly the two listed strings, Left and Top, as the
            // choices.
            pd.SetTypeConverter(typeof(StandardValuesConverter).AssemblyQualifiedName);
            pd.SetStandardValuesResolver(new BasicValuesResolver(new string[] { "Left", "Top" }));
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<string>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, string>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Mobile, "Top" },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, "Left" }
                }));
            Add(props, pd);

            //----------------
            // GENERAL / APPEARANCE
            //----------------
            pd = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            pd.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(pd);
            pd.SetValueResolver(new ImageResolver("LanviRaComponentOpen"));
            Add(props, pd);

            pd = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            pd.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(pd);
            pd.SetValueResolver(new ImageResolver("LanviRaComponentCollapse"));
            Add(props, pd);

            // The three component class settings keep class names as plain string defaults with no
            // resolver, so the default stored for each does not depend on the design system
            // family.
            pd = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            pd.DisplayName = "Component Icon Class";
            Add(props, pd);

            pd = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            pd.DisplayName = "Component Container Class";
            Add(props, pd);

            pd = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            pd.DisplayName = "Component Container Collapsed Class";
            Add(props, pd);

            //----------------
            // GENERAL/FILTERS
            //----------------
            pd = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            pd.DisplayName = "Generate Date Filters";
            Add(props, pd);

            pd = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            pd.DisplayName = "Generate DateTime Filters";
            Add(props, pd);

            // Empty description and no default argument; the label text comes from the
            // LanguageStringResolver. Its three arguments follow the Spanish, English, Portuguese
            // order that the semantic date range getters further down also use.
            pd = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            pd.SetValueResolver(new LanguageStringResolver("Desde", "From", "Desde"));
            pd.DisplayName = "Label Date From";
            Add(props, pd);

            // Same language-resolved pattern as LabelDateFrom. Here the resolver is set after
            // DisplayName, and the description argument is "Label Date To" instead of an empty
            // string.
            pd = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            pd.DisplayName = "Label Date To";
            pd.SetValueResolver(new LanguageStringResolver("Hasta", "To", "Até"));
            Add(props, pd);

            // The default is stored as expression text, not as a computed date. Nothing in this
            // method evaluates ServerDate() or the subtraction. DefaultDateTo next holds only the
            // bare call text.
            pd = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            pd.DisplayName = "Default Date From";
            Add(props, pd);

            pd = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            pd.DisplayName = "Default Date To";
            Add(props, pd);

            // Right is both the default and one of the two choices, Right and Bottom, that the
            // standard-values resolver offers. It uses the converter-plus-resolver pair seen on
            // the layout settings.
            pd = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            pd.DisplayName = "Search Button Layout";
            pd.SetTypeConverter(typeof(StandardValuesConverter).AssemblyQualifiedName);
            pd.SetStandardValuesResolver(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            Add(props, pd);

            // The default is a template with <attName> and <varName> placeholders. Filled with
            // Name and Search, it would read Name like &Search. GenericFilterStringSearchTemplate
            // near the end wraps the variable in percent signs instead.
            pd = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            pd.DisplayName = "String Search";
            Add(props, pd);

            // Uses the same Left/Top choices and the same family map as
            // TransactionDescriptionsLayout, but it is a separate definition with its own resolver
            // instance. Editing one map leaves the other unchanged.
            pd = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            pd.DisplayName = "Descriptions Layout";
            pd.SetTypeConverter(typeof(StandardValuesConverter).AssemblyQualifiedName);
            pd.SetStandardValuesResolver(new BasicValuesResolver(new string[] { "Left", "Top" }));
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<string>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, string>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Mobile, "Top" },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, "Left" }
                }));
            Add(props, pd);

            // A procedure reference with a null default whose value is supplied by
            // DefaultSummaryGeneratorResolver. The shared procedure attribute is configured on the
            // following lines.
            pd = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            pd.DisplayName = "Default Summary Generator";
            pd.SetValueResolver(new DefaultSummaryGeneratorResolver());
            // The procedure attribute is configured only here: a hard reference, with external
            // objects shown and AllowCreate turned off. It is attached to this definition before
            // Add.
            procedureReferenceSettings.ReferenceType = ReferenceType.Hard;
            procedureReferenceSettings.ShowExternalObjects = true;
            procedureReferenceSettings.AllowCreate = false;
            pd.AddAttribute(procedureReferenceSettings);
            Add(props, pd);

            // Enum-typed, defaulting to FilterSummaryRender_Enum.Tags. No DisplayName is set, so
            // the constructor arguments are the only labels given to it here.
            pd = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            Add(props, pd);

            pd = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            pd.DisplayName = "Filter Summary Empty State Message";
            Add(props, pd);

            // Defaults to true. Per its own description, it is the default for the Include Generic
            // Filter property in Filter nodes. The invite message and report label that follow are
            // string defaults for the same generic filter.
            pd = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            pd.DisplayName = "Include Generic Filter";
            Add(props, pd);

            pd = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            pd.DisplayName = "Generic Filter Invite Message";
            Add(props, pd);

            pd = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            pd.DisplayName = "Generic Filter Report Label";
            Add(props, pd);

            //----------------
            // GENERAL/THEME
            //----------------
            pd = new PropDefinition("Theme", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
            pd.SetValueResolver(new DefaultThemeResolver());
            pd.DisplayName = "WebTheme";
            // Hard reference limited to the style object types, with external objects hidden and
            // AllowCreate off. This instance is attached to no other definition.
            styleReferenceSettings.ReferenceType = ReferenceType.Hard;
            styleReferenceSettings.ShowExternalObjects = false;
            styleReferenceSettings.AllowCreate = false;
            pd.AddAttribute(styleReferenceSettings);
            Add(props, pd);

            // A prebuilt theme-settings definition is added between Theme and SetObjectTheme,
            // keeping the theme-related Add calls together in sequence.
            Add(props, GetThemeSettingsDefinition());

            pd = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            pd.DisplayName = "Set Object Theme";
            Add(props, pd);

            // UX
            Add(props, GetUserExperienceSettingsDefinition());

            // Typed by WebUserExperience_Enum from the model properties namespace, with no default
            // argument. DefaultWebUserExperienceResolver provides the value.
            pd = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            pd.DisplayName = "Web User Experience";
            pd.SetValueResolver(new DefaultWebUserExperienceResolver());
            Add(props, pd);

            //----------------
            // GENERAL/LABELS
            //----------------
            pd = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            pd.SetVisibleResolver(new InvisibleResolver());
            pd.DisplayName = "Use contextual title for descriptions";
            Add(props, pd);

            // Default is the K2BT_OrderedBy name, stored as written. The string defaults of this
            // kind throughout the method are kept as plain text in the definition.
            pd = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            pd.DisplayName = "OrderedBy";
            Add(props, pd);

            // Both level-header tooltips share the same three-language text and the nested
            // Labels\TooltipText category. Each gets its own LanguageStringResolver instance and a
            // null default.
            pd = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            pd.DisplayName = "GridLevelHeaderTitle";
            pd.SetValueResolver(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            Add(props, pd);

            pd = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            pd.DisplayName = "FreeStyleLevelHeaderTitle";
            pd.SetValueResolver(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            Add(props, pd);

            //----------------
            // GENERAL / ACTIONS
            //----------------
            pd = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            pd.DisplayName = "SelectActionInComboImage";
            // A fresh attribute instance replaces the null held since the top of the method. Later
            // image blocks repeat this assignment, so each gets its own instance.
            imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageReferenceSettings.ReferenceType = ReferenceType.Weak;
            imageReferenceSettings.AllowNone = true;
            imageReferenceSettings.ShowExternalObjects = false;
            imageReferenceSettings.AllowCreate = false;
            pd.AddAttribute(imageReferenceSettings);
            pd.SetValueResolver(new DefaultSelectActionInComboImageResolver());
            Add(props, pd);

            // The tooltip and the following start/end caption flag use a TooltipText subcategory
            // beneath the actions category.
            pd = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            pd.DisplayName = "SelectActionInComboTooltip";
            Add(props, pd);

            pd = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            pd.DisplayName = "Add Start/End Captions In Combo Actions";
            // The constructor default is false, and the resolver gives Enterprise_Trn true and
            // LanviRa_Standard false. Start and end captions thus only appear by default for
            // Enterprise_Trn.
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, bool>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, false },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, true }
                }));
            Add(props, pd);

            // String default AllSelectedRows, with OnlyVisibleRows and AllSelectedRows offered
            // through the same converter and standard-values pattern used for the layout settings.
            pd = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            pd.DisplayName = "RowSelectionScope";
            pd.SetTypeConverter(typeof(StandardValuesConverter).AssemblyQualifiedName);
            pd.SetStandardValuesResolver(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            Add(props, pd);

            // Error Properties
            pd = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            pd.DisplayName = "ErrorMoreThanOneRowSelected";
            Add(props, pd);

            pd = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            pd.DisplayName = "ErrorNoneRowsSelected";
            Add(props, pd);

            // Defaults to true; it sets no resolver, so the default does not vary by design system
            // family.
            pd = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            pd.DisplayName = "Default Action Refresh Grid Value";
            Add(props, pd);

            // The default includes the double-quote characters themselves, so the stored text is
            // "K2BT_AreYouSure" with quotes. ConfirmOK and ConfirmCancel store their names without
            // quotes.
            pd = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            pd.DisplayName = "ConfirmMessage";
            Add(props, pd);

            pd = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            pd.DisplayName = "ConfirmOK";
            Add(props, pd);

            pd = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            // The constructor default is null, so the class shown comes from the resolver.
            // LanviRa_Standard and Enterprise_Trn get different button classes.
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<string>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, string>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, "LanviRaButton_MainAction_Confirm" },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, "Button_Confirm" }
                }));
            pd.DisplayName = "ConfirmOKClass";
            Add(props, pd);

            pd = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            pd.DisplayName = "ConfirmCancel";
            Add(props, pd);

            // This map has three families, including LanviRa_Mobile, which the ConfirmOKClass map
            // leaves out. Enterprise_Trn resolves to Button_Confirm for both the OK and the Cancel
            // class.
            pd = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<string>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, string>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Mobile, "Button_Standard" },
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, "LanviRaButton_GreyAction" },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, "Button_Confirm" }
                }));
            pd.DisplayName = "ConfirmCancelClass";
            Add(props, pd);

            // Pop Up
            pd = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            Add(props, pd);
            pd = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            pd.DisplayName = "PopUpHeight";
            Add(props, pd);
            pd = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            pd.DisplayName = "PopUpWidth";
            Add(props, pd);

            pd = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            pd.DisplayName = "Hide Search Button";
            // The constructor says false, and the resolver gives LanviRa_Standard true and
            // Enterprise_Trn false. The search button is thus hidden by default only for the
            // Standard family.
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, bool>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, true },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, false }
                }));
            Add(props, pd);

            // Constructor default true. The resolver keeps true for LanviRa_Standard and gives
            // false for Enterprise_Trn, the same family split used by several grid and pagination
            // flags below.
            pd = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            pd.DisplayName = "Execute Combo Action On Click";
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, bool>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, true },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, false }
                }));
            Add(props, pd);

            // Integer default of 20 with no resolver, so it does not vary by design system family.
            pd = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            pd.DisplayName = "ImageActionColumnWidth";
            Add(props, pd);

            #region Report Properties

            // Each report font default is a new System.Drawing.Font. The FontEditor type from
            // System.Drawing.Design and FontConverter are passed as the last two arguments. The
            // title uses Arial 26 bold, and NotAuthorized next uses Arial 20 bold.
            pd = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font("Arial", 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "Title Font";
            Add(props, pd);

            pd = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font("Arial", 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "NotAuthorized Font";
            Add(props, pd);

            // The filter description and column fonts are Arial 8 bold. The filter field and row
            // field fonts use the two-argument Font constructor, giving Arial 8 with the regular
            // style.
            pd = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font("Arial", 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "Filter Desc Font";
            Add(props, pd);

            pd = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font("Arial", 8), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "Filter Field Font";
            Add(props, pd);

            pd = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font("Arial", 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "Columns Font";
            Add(props, pd);

            pd = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font("Arial", 8), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "Row Field Font";
            Add(props, pd);

            // The not-authorized text is placed in a Report\Label subcategory, separate from the
            // fonts, and defaults to a K2BT_-prefixed name.
            pd = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            pd.DisplayName = "NotAuthorizedToViewReport";
            Add(props, pd);

            // Integer default of 8, the last entry of the report region.
            pd = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            pd.DisplayName = "SpaceBetweenColumns";
            Add(props, pd);
            #endregion //Report Properties

            //----------------
            // GENERAL/SECURITY
            //----------------
            pd = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            pd.DisplayName = "SetPermissionPrefixInAllObjects";
            Add(props, pd);

            pd = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            pd.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            Add(props, pd);

            //----------------
            // GENERAL/GRID
            //----------------
            Add(props, AllowRuntimeColumnReorderSettingsProperty.Instance);

            // Defaults to true; like the other grid settings here, it lives under the General\Grid
            // category.
            pd = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            pd.DisplayName = "UseBaseTrn";
            Add(props, pd);

            pd = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            pd.DisplayName = "NoResultsLabel";
            Add(props, pd);

            // The description argument is computed by GetRecordCountCaptionDescription at this
            // point rather than being literal text like the neighboring settings.
            pd = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", GetRecordCountCaptionDescription(), "K2BT_RecordCountCaption");
            pd.DisplayName = "RecordCountCaption";
            Add(props, pd);

            // One comma-separated string naming ten classes, with no spaces after the commas. This
            // method keeps the whole list as a single string value.
            pd = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            pd.DisplayName = "AvailableConditionalClasses";
            Add(props, pd);

            // Constructor default true, with LanviRa_Standard mapped to true and Enterprise_Trn to
            // false.
            pd = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            pd.DisplayName = "ShowActionsOnlyIfAvailable";
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, bool>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, true },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, false }
                }));
            Add(props, pd);

            // Defaults to false with no resolver, so paging behavior follows the fixed default
            // unless it is set.
            pd = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            pd.DisplayName = "UseGenexusPaging";
            Add(props, pd);

            // Uses the General\Filters category even though it sits among the grid settings in
            // this sequence. Its data-selector attribute is a weak reference with AllowNone,
            // external objects hidden and AllowCreate off.
            pd = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            pd.DisplayName = "UniversalDefaultDataSelector";
            dataSelectorReferenceSettings.ReferenceType = ReferenceType.Weak;
            dataSelectorReferenceSettings.AllowNone = true;
            dataSelectorReferenceSettings.ShowExternalObjects = false;
            dataSelectorReferenceSettings.AllowCreate = false;
            pd.AddAttribute(dataSelectorReferenceSettings);
            Add(props, pd);

            // Enum default ResetFilters. IncludeCleanFiltersAction, defined next, defaults to
            // false, so the behavior setting has a value even when the action is off.
            pd = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            pd.DisplayName = "CleanFiltersActionBehavior";
            Add(props, pd);

            pd = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            pd.DisplayName = "IncludeCleanFiltersAction";
            Add(props, pd);

            // Filed under a User Feedback category. The constructor says true, and the resolver
            // gives LanviRa_Standard true and Enterprise_Trn false.
            pd = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            pd.DisplayName = "GenerateMessageQueueDisplayCode";
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, bool>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, true },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, false }
                }));
            Add(props, pd);

            //----------------
            // GENERAL/RESPONSIVE WEB DESIGN
            //----------------
            pd = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            pd.DisplayName = "UsePaginationBar";
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, bool>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, true },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, false }
                }));
            Add(props, pd);

            // PageLastCaption and PageNextCaption both use PaginationBarVisibleResolver. Their
            // defaults are the HTML entity texts &laquo; and &raquo;, stored as entity text rather
            // than as the characters.
            pd = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            pd.SetVisibleResolver(new PaginationBarVisibleResolver());
            pd.DisplayName = "Page Previous Caption";
            Add(props, pd);

            pd = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            pd.DisplayName = "Page Next Caption";
            pd.SetVisibleResolver(new PaginationBarVisibleResolver());
            Add(props, pd);

            // Defaults to true and sets no DisplayName. RowsPerPage next moves back to the
            // General\Grid category.
            pd = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            Add(props, pd);

            pd = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            pd.DisplayName = "RowsPerPage";
            Add(props, pd);

            // Enum default Runtime. The description text spells out when Never is used instead,
            // which ties this setting to GenerateGridSettings.
            pd = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            pd.DisplayName = "Freeze Column Titles";
            Add(props, pd);

            // The default is HorizontalScrollEnum.Unset rather than a concrete scroll mode.
            pd = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            pd.DisplayName = "Horizontal Scroll";
            Add(props, pd);

            pd = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            pd.DisplayName = "PersistSelectedRows";
            Add(props, pd);

            // The three checkbox and container class settings keep class names as fixed string
            // defaults with no resolver.
            pd = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            pd.DisplayName = "CheckBox Column Class";
            Add(props, pd);

            pd = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            pd.DisplayName = "Check All Class";
            Add(props, pd);

            pd = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            pd.DisplayName = "Check All And Grid Container Class";
            Add(props, pd);

            // Grid Settings
            pd = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            pd.DisplayName = "GenerateGridSettings";
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, bool>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, true },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, false }
                }));
            Add(props, pd);

            // No default argument; GridSettingsLabelresolver supplies the title text.
            pd = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            pd.DisplayName = "GridSettingsLabel";
            pd.SetValueResolver(new GridSettingsLabelresolver());
            Add(props, pd);

            pd = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            // The property gets a symbol only for LanviRa_Standard; the other mapped families get
            // no symbol text.
            pd.DisplayName = "GridSettingsExpandSymbol";
            // Only LanviRa_Standard gets a symbol, given as HTML character reference text. Mobile
            // and Enterprise_Trn resolve to an empty string.
            pd.SetValueResolver(new DesignSystemFamilyBasedDefaultResolver<string>(
                new Dictionary<PropertiesDefinition.DesignSystemFamily, string>
                {
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Mobile, "" },
                    { PropertiesDefinition.DesignSystemFamily.LanviRa_Standard, "&#x25BC;" },
                    { PropertiesDefinition.DesignSystemFamily.Enterprise_Trn, "" }
                }));
            Add(props, pd);

            // The default is set through the DefaultValue property after construction instead of
            // as a constructor argument. The category is a top-level Responsive Web Design path
            // outside General.
            pd = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            pd.DisplayName = "No Skip Responsive Sizes Default";
            pd.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            Add(props, pd);

            // Advanced Filters
            pd = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            pd.DisplayName = "Generate Collapsible Advanced Filters";
            Add(props, pd);
            pd = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            pd.DisplayName = "Collapsible Advanced Filters Start State";
            pd.SetVisibleResolver(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            Add(props, pd);

            // Description argument null, default a K2BT_-prefixed name. The empty-state text next
            // follows the same form.
            pd = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            pd.DisplayName = "Advanced Filters Title";
            Add(props, pd);

            pd = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            pd.DisplayName = "Advanced Filters Empty State Text";
            Add(props, pd);

            // The four advanced-filter class settings use the same DefaultValue-after-construction
            // pattern as NoSkipResponsiveSizesDefault.
            pd = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "Group_AdvancedFilters";
            Add(props, pd);

            pd = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            Add(props, pd);

            pd = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "LanviRa_AdvancedFilterRow";
            Add(props, pd);

            pd = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "LanviRa_FilterOptionCombo";
            Add(props, pd);

            pd = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            Add(props, pd);

            // Filters - ADD FILTER ACTION
            pd = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            Add(props, pd);

            // A fresh weak image attribute with AllowNone is attached, but no value resolver is
            // set. Unlike the remove-filter image, this one has no resolver-supplied image.
            pd = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageReferenceSettings.ReferenceType = ReferenceType.Weak;
            imageReferenceSettings.AllowNone = true;
            imageReferenceSettings.ShowExternalObjects = false;
            imageReferenceSettings.AllowCreate = false;
            pd.AddAttribute(imageReferenceSettings);
            Add(props, pd);

            pd = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "LanviRaButton_FlatAction";
            Add(props, pd);

            pd = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            Add(props, pd);

            // The alternate text has no default argument; AddFilterActionAlternateTextResolver
            // supplies it.
            pd = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            pd.SetValueResolver(new AddFilterActionAlternateTextResolver());
            Add(props, pd);

            // Filters - REMOVE FILTER ACTION
            pd = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            Add(props, pd);

            // Same attribute settings as the add-filter image, plus
            // RemoveFilterActionImageDefaultResolver for the starting image.
            pd = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageReferenceSettings.ReferenceType = ReferenceType.Weak;
            imageReferenceSettings.AllowNone = true;
            imageReferenceSettings.ShowExternalObjects = false;
            imageReferenceSettings.AllowCreate = false;
            pd.AddAttribute(imageReferenceSettings);
            pd.SetValueResolver(new RemoveFilterActionImageDefaultResolver());
            Add(props, pd);

            // Class set through DefaultValue after construction, like the other advanced filter
            // classes.
            pd = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "Image_Action";
            Add(props, pd);

            pd = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            Add(props, pd);

            pd = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            pd.SetValueResolver(new RemoveFilterActionAlternateTextResolver());
            Add(props, pd);

            // Combo Properties
            multipleFiltersSubcategoryName = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // Every definition from here to the TagsCollection reassignment uses the MultipleCombo
            // path held in multipleFiltersSubcategoryName. Summary Max Visible Items defaults to
            // 3.
            pd = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersSubcategoryName, "", 3);
            pd.DisplayName = "Summary Max Visible Items";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersSubcategoryName, "", true);
            pd.DisplayName = "Allow Search In List";
            Add(props, pd);

            // The LanguageStringResolver here receives identical arguments for all three
            // languages, so the language chosen does not change the value.
            pd = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersSubcategoryName, "");
            pd.DisplayName = "Search In List Invite Message";
            pd.SetValueResolver(new LanguageStringResolver("", "", ""));
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersSubcategoryName, "", true);
            pd.DisplayName = "Generate Clear Selection Action";
            Add(props, pd);

            // The caption default is the same K2BT_ClearMultipleFilterSelection name later used
            // for the tooltip and alternate text.
            pd = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersSubcategoryName, null, "K2BT_ClearMultipleFilterSelection");
            pd.DisplayName = "Clear Selection Action Caption";
            Add(props, pd);

            // Uses ImageRestriction rather than a hand-built attribute, with a null default and no
            // value resolver.
            pd = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersSubcategoryName, "", null);
            pd.DisplayName = "Clear Selection Action Image";
            ImageRestriction(pd);
            Add(props, pd);

            pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaButton_FlatAction");
            pd.DisplayName = "Clear Selection Action Class";
            Add(props, pd);
            pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersSubcategoryName, null, "K2BT_ClearMultipleFilterSelection");
            pd.DisplayName = "Clear Selection Action Tooltip";
            Add(props, pd);
            // The visibility resolver names the image setting by the string
            // MultipleFiltersGenerateClearSelectionActionImage, which matches the name of the
            // image defined earlier. The two are tied only by that string, so renaming either
            // needs the other changed too.
            pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersSubcategoryName, null, "K2BT_ClearMultipleFilterSelection");
            pd.DisplayName = "Clear Selection Action Alternate Text";
            pd.SetVisibleResolver(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            Add(props, pd);

            // The default caption is HTML character reference text, stored as written.
            pd = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersSubcategoryName, "", "&#x25BC");
            pd.DisplayName = "Expand Label Caption";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaTable_MultipleComboMainTable");
            pd.DisplayName = "Main Table Class";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaTable_MultipleComboContainer");
            pd.DisplayName = "Table Container Class";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersSubcategoryName, "", "K2BT_MultipleComboFilterContainer");
            pd.DisplayName = "Table Filter Title Class";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaTextBlock_MultipleComboTitle");
            pd.DisplayName = "Combo Title Class";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaMultipleFilterListContainer");
            pd.DisplayName = "List Container Class";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRa_FilterAttributeInCombo");
            pd.DisplayName = "List Filter Variable Class";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersSubcategoryName, "", "FreeStyleGrid_WPB");
            pd.DisplayName = "Grid Class";
            Add(props, pd);

            // Defaults to null, unlike the other class settings in this group, which all have a
            // class name.
            pd = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersSubcategoryName, "", null);
            pd.DisplayName = "Table Items To Select Class";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersSubcategoryName, "", "AttributeInMultipleCombo_Filter");
            pd.DisplayName = "Label Item To Select Class";
            Add(props, pd);

            // Tags Collection
            multipleFiltersSubcategoryName = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            // From here on multipleFiltersSubcategoryName holds the TagsCollection path. This
            // definition and every later use of the variable fall under that path.
            pd = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersSubcategoryName, null, "K2BT_MultipleFilterSelect");
            pd.DisplayName = "Filter Invite Message";
            Add(props, pd);

            // Integer default of 2 tag columns.
            pd = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersSubcategoryName, "", 2);
            pd.DisplayName = "Tags Columns";
            Add(props, pd);

            pd = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersSubcategoryName, null, "K2BT_MultipleFilterAdd");
            pd.DisplayName = "Add Tag Action Caption";
            Add(props, pd);

            // Image reference with ImageRestriction and a null default, and no resolver.
            pd = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersSubcategoryName, "", null);
            pd.DisplayName = "Add Tag Action Image";
            ImageRestriction(pd);
            Add(props, pd);

            pd = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaButton_FlatAction");
            pd.DisplayName = "Add Tag Action Class";
            Add(props, pd);

            pd = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersSubcategoryName, "K2BT_MultipleFilterAdd");
            pd.DisplayName = "Add Tag Action Tooltip";
            Add(props, pd);

            pd = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersSubcategoryName, "");
            pd.DisplayName = "Add Tag Action AlternateText";
            // Visibility is tied by name to AddMultipleFilterTagsActionImage, defined just before.
            pd.SetVisibleResolver(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            Add(props, pd);

            pd = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersSubcategoryName, "", "");
            pd.DisplayName = "Remove Tag Action Caption";
            Add(props, pd);

            // The default argument is an empty string. ImageRestriction and a DefaultImageResolver
            // named K2BActionTagRemove are applied for the starting image.
            pd = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersSubcategoryName, "", "");
            pd.DisplayName = "Remove Tag Action Image";
            ImageRestriction(pd);
            pd.SetValueResolver(new DefaultImageResolver("K2BActionTagRemove"));
            Add(props, pd);

            pd = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaTagAction_Remove");
            pd.DisplayName = "Remove Tag Action Class";
            Add(props, pd);

            pd = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersSubcategoryName, null, "K2BT_MultipleFilterRemove");
            pd.DisplayName = "Remove Tag Action Tooltip";
            Add(props, pd);

            pd = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersSubcategoryName, null, "K2BT_MultipleFilterRemove");
            pd.DisplayName = "Remove Tag Action AlternateText";
            // Visibility is tied by name to RemoveMultipleFilterTagsActionImage, the same
            // string-keyed link used by the other alternate-text settings.
            pd.SetVisibleResolver(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            Add(props, pd);

            // Tags Collection - Table Width
            pd = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            pd.DisplayName = "Table Container Class";
            Add(props, pd);

            // Tags Collection - GXpage
            pd = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersSubcategoryName, "", null);
            pd.DisplayName = "Table Grid Container Class";
            Add(props, pd);

            // Tags Collection - Free Style Grid
            pd = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersSubcategoryName, "", "FreeStyleGrid");
            pd.DisplayName = "Grid Class";
            Add(props, pd);

            pd = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaTagsCollectionContainer");
            pd.DisplayName = "Responsive Table Inside Grid Class";
            Add(props, pd);

            // Tags Collection - List
            pd = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersSubcategoryName, "", null);
            pd.DisplayName = "Table All Items Class";
            Add(props, pd);

            // Tags Collection - Table Selected Items Container Class
            pd = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaTable_FilterTag");
            pd.DisplayName = "Table Selected Items Container Class";
            Add(props, pd);

            // Tags Collection - Variable Filters Configuration
            pd = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaAttribute_TagDescription");
            pd.DisplayName = "Selected Description Variable Class";
            Add(props, pd);
            pd = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaAttribute_Invisible");
            pd.DisplayName = "Invisible Selected Value Class";
            Add(props, pd);
            pd = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersSubcategoryName, "", "K2BT_TagsCollectionFilter_SelectContainer");
            pd.DisplayName = "Items To Select Class";
            Add(props, pd);
            pd = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersSubcategoryName, "", "LanviRaAttribute_BorderlessFilter");
            pd.DisplayName = "Tags Variable Class";
            Add(props, pd);

            //----------------
            // GENERAL / FILTERS / DATE RANGE FILTERS
            //----------------
            pd = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            pd.DisplayName = "Use Date Range Filters In Grid Generation";
            Add(props, pd);

            // The editor is named by a full type-name string rather than typeof, so the compiler
            // does not check that name. The value comes from a LanguageStringResolver fed by three
            // getters, and all three are called each time this method builds the definitions.
            pd = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            pd.DisplayName = "Default Semantic Date Ranges";
            pd.SetEditor("Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor");
            pd.SetValueResolver(new LanguageStringResolver(GetDefaultSemanticDateRangesSpanish(), GetDefaultSemanticDateRangesEnglish(), GetDefaultSemanticDateRangesPortuguese()));
            Add(props, pd);

            pd = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            pd.DisplayName = "Main Table Class";
            Add(props, pd);

            // The default is an empty string rather than a class name, unlike the main table class
            // before it.
            pd = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            pd.DisplayName = "Manual Definition Table Class";
            Add(props, pd);

            pd = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            pd.DisplayName = "Separator Class";
            Add(props, pd);

            pd = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            pd.DisplayName = "Separator Text";
            Add(props, pd);

            pd = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            pd.DisplayName = "Manual Definition Option Text";
            Add(props, pd);

            // The manual-definition dates are expression text: from is serverdate() - 30 and to is
            // servernow(). DefaultDateTo in the filters group uses ServerDate() instead.
            pd = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            pd.DisplayName = "Manual Definition Default Date From";
            Add(props, pd);

            pd = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            pd.DisplayName = "Manual Definition Default Date To";
            Add(props, pd);

            // Default OneField. The Description assigned after construction is set on the
            // definition before Add, so Add sees that longer text.
            pd = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            pd.DisplayName = "Manual Input Type";
            pd.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            Add(props, pd);

            // Grid Properties
            pd = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            // Server-side header sorting defaults to true; the Order by combobox for grids with
            // only simple orders defaults to false.
            pd.DisplayName = "GenerateColumnHeaderSortingInServer";
            Add(props, pd);
            pd = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            pd.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            Add(props, pd);
            // Defaults to false, and ActivateSortablePropertyVisibleResolver decides whether the
            // setting is shown. Its DisplayName differs from the property name.
            pd = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            pd.DisplayName = "Activate Sortable Grids (Client Sorting)";
            pd.SetVisibleResolver(new ActivateSortablePropertyVisibleResolver());
            Add(props, pd);

            // Labels
            pd = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            // Placed in a root-level Labels category. The checked and unchecked descriptions
            // default to GXM_Yes and GXM_No.
            Add(props, pd);

            pd = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            Add(props, pd);

            // Order captions
            pd = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            // Each caption description says <AttDescription> is replaced with the attribute's
            // description. Numeric, character and date types each get their own ascending and
            // descending default names.
            Add(props, pd);

            pd = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            Add(props, pd);

            pd = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            Add(props, pd);

            pd = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            Add(props, pd);

            pd = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            Add(props, pd);

            pd = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            Add(props, pd);

            pd = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            // Other attribute types take their ascending default from the numeric key and their
            // descending default from the character key.
            Add(props, pd);

            pd = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            Add(props, pd);

            pd = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            // Empty category and description with no default argument;
            // GenerateListProgramsResolver supplies the value.
            pd.SetValueResolver(new GenerateListProgramsResolver());
            Add(props, pd);

            pd = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            // Percent signs are concatenated around the variable. With attName Name and varName
            // Search, the template reads Name like "%" + &Search + "%".
            Add(props, pd);

            // Prebuilt definitions exposed as static Instance members are passed to Add the same
            // way as the PropDefinition objects, like the column reorder setting earlier.
            Add(props, OverflowMenuPositionProperty.Instance);
            Add(props, PropertiesDefinition.ObjectVersionProperty.Instance);
            Add(props, GeneralSettingsComponentUserControlProperty.Instance);

            // Name and Description are looked up in props and given InvisibleResolver. Neither is
            // defined in this method, so both lookups depend on definitions already in props, such
            // as those the base call adds.
            props.GetDefinition("Name").SetVisibleResolver(new InvisibleResolver());
            props.GetDefinition("Description").SetVisibleResolver(new InvisibleResolver());
        }
    }
}

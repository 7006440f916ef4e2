/*
 * Declares every configurable setting of a KBObject type, grouped under category paths for
 * transactions, filters, themes, actions, reports, security, grids, advanced filters, multiple
 * filters, date ranges and orders. The override first lets the base class register its own
 * definitions. It then builds each PropDefinition in turn from a name, a value type, a category
 * path, some text and often a starting value, adds aliases, resolvers and reference-restriction
 * attributes, and appends it to the shared props collection. Resolvers supply fixed value lists,
 * language-specific labels, per design-system-family defaults, default images and visibility
 * rules. The constructor only hands the knowledge base to KBObject.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework.References;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("a228972e-3a3b-4f0f-8424-3931974b1f61", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Fills props with the settings this object type exposes. The method keeps no state of its
        /// own: everything it builds goes into the props collection it receives. Each block follows
        /// the same cycle: assign a new definition, configure it, then add it. The last two
        /// statements reach back to definitions this method never creates, so they rely on the base
        /// call at the top having run first.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            // One variable is reused for every block. A statement moved below the next `new
            // PropDefinition` assignment would configure the following property instead of the
            // intended one.
            PropDefinition propDefinition;
            // Each reference-settings local is filled once per property it restricts.
            // imageSettings is the exception: it is given a new attribute object each time it is
            // used, so no two image definitions are handed the same attribute instance.
            KBObjectReferenceSettingsAttribute procedureSettings;
            // An empty reference object rather than null, passed to the Theme definition below as
            // its initial value.
            KBObjectReference themeReference;
            KBObjectReferenceSettingsAttribute styleSettings;
            KBObjectReferenceSettingsAttribute imageSettings;
            KBObjectReferenceSettingsAttribute dataSelectorSettings;
            // Shared category path for the two multiple-filter groups. It is assigned twice, so
            // the category a definition gets depends on which assignment comes before it.
            string category;
            // Base definitions are registered before any of this method's own. Name and
            // Description, which are adjusted at the very end, are not created anywhere in this
            // method.
            base.ExtendObjectPropertyDefinition(props);
            // Unlike the definitions that follow, this one passes null as its category path. It
            // starts as false.
            propDefinition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            props.Add(propDefinition);
            // No starting value is given here; the GridActionsVisibilityResolver is the only
            // behaviour attached beyond the enum type.
            propDefinition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            propDefinition.AddResolver(new GridActionsVisibilityResolver());
            props.Add(propDefinition);
            // First of the three definitions under General\Transaction. Both booleans start as
            // true.
            propDefinition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            props.Add(propDefinition);
            propDefinition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            // The alias gives the same property a second, spaced name. The property is still
            // looked up by its primary name, as GetDefinition does at the end.
            propDefinition.AddAlias("Generate Autolinks In Transactions");
            props.Add(propDefinition);
            // This definition combines three mechanisms: a converter named by string, a fixed
            // value list, and a default chosen per design-system family. No starting value is
            // passed to the constructor.
            propDefinition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            propDefinition.AddAlias("Descriptions Layout");
            // The converter is supplied as an assembly-qualified type name string, not a Type, so
            // it is resolved by name. The same string is reused for every value-list property in
            // this method.
            propDefinition.TypeConverterType = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            // Restricts the offered values to Left and Top.
            propDefinition.AddResolver(new BasicValuesResolver("Left", "Top"));
            // The default depends on the design-system family: Mercury maps to Top and FlowClassic
            // maps to Left. GXWorkflow has no entry in this map, so for that family the outcome is
            // decided inside the resolver.
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> {
                {DesignSystemFamily.Mercury, "Top"},
                {DesignSystemFamily.FlowClassic, "Left"}
            }));
            props.Add(propDefinition);
            // Open and collapse images for collapsible components. Each starts as null, goes
            // through the same ImageRestriction helper, and gets an ImageResolver seeded with its
            // own image name.
            propDefinition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            propDefinition.AddAlias("Collapsible Component Open Image");
            ImageRestriction(propDefinition);
            propDefinition.AddResolver(new ImageResolver("LanviRaComponentOpen"));
            props.Add(propDefinition);
            propDefinition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            propDefinition.AddAlias("Collapsible Component Collapse Image");
            ImageRestriction(propDefinition);
            propDefinition.AddResolver(new ImageResolver("LanviRaComponentCollapse"));
            props.Add(propDefinition);
            // Three class-name strings follow. Each has a literal default and no resolver, so its
            // value comes only from the definition or from the user.
            propDefinition = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            propDefinition.AddAlias("Component Icon Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            propDefinition.AddAlias("Component Container Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            propDefinition.AddAlias("Component Container Collapsed Class");
            props.Add(propDefinition);
            // Both date-filter switches start as true.
            propDefinition = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            propDefinition.AddAlias("Generate Date Filters");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            propDefinition.AddAlias("Generate DateTime Filters");
            props.Add(propDefinition);
            // No starting value is passed. The label text is supplied through a
            // LanguageStringResolver holding three language variants of the same word, with the
            // English form in the middle position.
            propDefinition = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            propDefinition.AddResolver(new LanguageStringResolver("Desde", "From", "Desde"));
            propDefinition.AddAlias("Label Date From");
            props.Add(propDefinition);
            // This pair follows the same pattern as LabelDateFrom. Here the alias is added before
            // the resolver rather than after, but both are attached before the definition is
            // added, so their relative order does not matter.
            propDefinition = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            propDefinition.AddAlias("Label Date To");
            propDefinition.AddResolver(new LanguageStringResolver("Hasta", "To", "Até"));
            props.Add(propDefinition);
            // The default is expression text stored as a plain string; nothing in this method
            // evaluates it. With both defaults left unchanged, From is thirty days before To:
            // ServerDate() - 30 compared with ServerDate().
            propDefinition = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            propDefinition.AddAlias("Default Date From");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            propDefinition.AddAlias("Default Date To");
            props.Add(propDefinition);
            // A value list of Right and Bottom with a fixed default of Right. No per-family
            // resolver is attached, unlike the descriptions-layout properties.
            propDefinition = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            propDefinition.AddAlias("Search Button Layout");
            propDefinition.TypeConverterType = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            propDefinition.AddResolver(new BasicValuesResolver("Right", "Bottom"));
            props.Add(propDefinition);
            // The default is a condition template with <attName> and <varName> placeholders. If
            // those were replaced by an attribute Title and a variable Search, the text would read
            // Title like &Search.
            propDefinition = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            propDefinition.AddAlias("String Search");
            props.Add(propDefinition);
            // Configured the same way as TransactionDescriptionsLayout: converter, Left/Top list
            // and the same family map. It also carries the same alias text, "Descriptions Layout",
            // so that alias alone does not single out one property.
            propDefinition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            propDefinition.AddAlias("Descriptions Layout");
            propDefinition.TypeConverterType = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            propDefinition.AddResolver(new BasicValuesResolver("Left", "Top"));
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> {
                {DesignSystemFamily.Mercury, "Top"},
                {DesignSystemFamily.FlowClassic, "Left"}
            }));
            props.Add(propDefinition);
            // Reference to a procedure, starting as null. DefaultSummaryGeneratorResolver is
            // attached before the reference restriction.
            propDefinition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            propDefinition.AddAlias("Default Summary Generator");
            propDefinition.AddResolver(new DefaultSummaryGeneratorResolver());
            // The attribute limits the reference to procedure objects and makes it a hard
            // reference. AllowNone lets it stay empty, and AllowCreateNew false stops a new
            // procedure from being created through this property.
            procedureSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            procedureSettings.ReferenceType = ReferenceType.Hard;
            procedureSettings.AllowNone = true;
            procedureSettings.AllowCreateNew = false;
            propDefinition.SetAttribute(procedureSettings);
            props.Add(propDefinition);
            // The enum default is Tags. No alias or resolver is attached.
            propDefinition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            props.Add(propDefinition);
            propDefinition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            propDefinition.AddAlias("Filter Summary Empty State Message");
            props.Add(propDefinition);
            // Both the generic-filter invite message and the report label below start from
            // key-like literal strings, with no resolver.
            propDefinition = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            propDefinition.AddAlias("Include Generic Filter");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            propDefinition.AddAlias("Generic Filter Invite Message");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            propDefinition.AddAlias("Generic Filter Report Label");
            props.Add(propDefinition);
            // A fresh, empty reference is built on every call of this method, so the Theme
            // definition never shares its initial value with another call.
            themeReference = new KBObjectReference();
            // The Theme starts from that empty reference. DefaultThemeResolver is attached, and
            // the property also answers to the name WebTheme.
            propDefinition = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", themeReference);
            propDefinition.AddResolver(new DefaultThemeResolver());
            propDefinition.AddAlias("WebTheme");
            // The allowed targets come from LanviRa.Utils.StyleObject.Types rather than from a
            // single object class. AllowNone is false, so no empty choice is offered;
            // AllowCreateNew is false as well.
            styleSettings = new KBObjectReferenceSettingsAttribute(LanviRa.Utils.StyleObject.Types);
            styleSettings.ReferenceType = ReferenceType.Hard;
            styleSettings.AllowNone = false;
            styleSettings.AllowCreateNew = false;
            propDefinition.SetAttribute(styleSettings);
            props.Add(propDefinition);
            // A boolean companion to Theme that starts as true.
            propDefinition = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            propDefinition.AddAlias("Set Object Theme");
            props.Add(propDefinition);
            // No starting value is given; DefaultWebUserExperienceResolver is the only resolver
            // attached.
            propDefinition = new PropDefinition("WebUserExperience", typeof(MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            propDefinition.AddAlias("Web User Experience");
            propDefinition.AddResolver(new DefaultWebUserExperienceResolver());
            props.Add(propDefinition);
            // Starts as true but is given the same InvisibleResolver that is applied to Name and
            // Description at the end of the method.
            propDefinition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            propDefinition.AddResolver(new InvisibleResolver());
            propDefinition.AddAlias("Use contextual title for descriptions");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            propDefinition.AddAlias("OrderedBy");
            props.Add(propDefinition);
            // The two header tooltips share identical language variants and both start as null.
            // Any change to one set of strings has to be repeated on the other if they are to stay
            // aligned.
            propDefinition = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            propDefinition.AddAlias("GridLevelHeaderTitle");
            propDefinition.AddResolver(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(propDefinition);
            propDefinition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            propDefinition.AddAlias("FreeStyleLevelHeaderTitle");
            propDefinition.AddResolver(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(propDefinition);
            // Image reference with no constructor default. Its five attribute settings (image
            // class only, WeakExternal, reference to part, no empty choice, no create) are
            // repeated for AddFilterActionImage and RemoveFilterActionImage, each time on a new
            // attribute object.
            propDefinition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            propDefinition.AddAlias("SelectActionInComboImage");
            imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.ReferenceType = ReferenceType.WeakExternal;
            imageSettings.IsReferenceToPart = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowCreateNew = false;
            propDefinition.SetAttribute(imageSettings);
            // The default image comes from DefaultSelectActionInComboImageResolver, since the
            // constructor passes none.
            propDefinition.AddResolver(new DefaultSelectActionInComboImageResolver());
            props.Add(propDefinition);
            propDefinition = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            propDefinition.AddAlias("SelectActionInComboTooltip");
            props.Add(propDefinition);
            // The constructor default is false. The family map gives false for GXWorkflow and true
            // for FlowClassic, so only FlowClassic differs from the constructor value. Mercury has
            // no entry in this map.
            propDefinition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            propDefinition.AddAlias("Add Start/End Captions In Combo Actions");
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> {
                {DesignSystemFamily.GXWorkflow, false},
                {DesignSystemFamily.FlowClassic, true}
            }));
            props.Add(propDefinition);
            // A value list with two entries. The default, AllSelectedRows, is one of them, so the
            // starting value is valid for the list.
            propDefinition = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            propDefinition.AddAlias("RowSelectionScope");
            propDefinition.TypeConverterType = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            propDefinition.AddResolver(new BasicValuesResolver(
                "OnlyVisibleRows",
                "AllSelectedRows"
                ));
            props.Add(propDefinition);
            // The two selection error messages start as key-like strings and have no resolvers.
            propDefinition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            propDefinition.AddAlias("ErrorMoreThanOneRowSelected");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            propDefinition.AddAlias("ErrorNoneRowsSelected");
            props.Add(propDefinition);
            // The constructor default is true. The alias differs from the property name by more
            // than spacing: it drops the word "In".
            propDefinition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.AddAlias("Default Action Refresh Grid Value");
            props.Add(propDefinition);
            // Unlike ConfirmOK and ConfirmCancel, this default includes literal double quotes
            // around the text, so the stored starting value is itself quoted.
            propDefinition = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            propDefinition.AddAlias("ConfirmMessage");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            propDefinition.AddAlias("ConfirmOK");
            props.Add(propDefinition);
            // The constructor gives null, and the class name comes from the family map. Only
            // GXWorkflow and FlowClassic have entries; Mercury has none.
            propDefinition = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> {
                {DesignSystemFamily.GXWorkflow, "LanviRaButton_MainAction_Confirm"},
                {DesignSystemFamily.FlowClassic, "Button_Confirm"}
            }));
            propDefinition.AddAlias("ConfirmOKClass");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            propDefinition.AddAlias("ConfirmCancel");
            props.Add(propDefinition);
            // All three families have entries here. For example, FlowClassic maps to
            // Button_Confirm, which is the same value ConfirmOKClass maps to for that family.
            propDefinition = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> {
                {DesignSystemFamily.Mercury, "Button_Standard"},
                {DesignSystemFamily.GXWorkflow, "LanviRaButton_GreyAction"},
                {DesignSystemFamily.FlowClassic, "Button_Confirm"}
            }));
            propDefinition.AddAlias("ConfirmCancelClass");
            props.Add(propDefinition);
            // Pop-up sizing: auto-resize starts as true, with an int height of 430 and width of
            // 650. Only the height and width carry aliases.
            propDefinition = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            props.Add(propDefinition);
            propDefinition = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            propDefinition.AddAlias("PopUpHeight");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            propDefinition.AddAlias("PopUpWidth");
            props.Add(propDefinition);
            // The constructor default is false, matching the FlowClassic entry, while GXWorkflow
            // maps to true.
            propDefinition = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            propDefinition.AddAlias("Hide Search Button");
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> {
                {DesignSystemFamily.GXWorkflow, true},
                {DesignSystemFamily.FlowClassic, false}
            }));
            props.Add(propDefinition);
            // The constructor default is true, but the FlowClassic entry is false. The resolver
            // and the constructor therefore disagree for that family.
            propDefinition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            propDefinition.AddAlias("Execute Combo Action On Click");
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> {
                {DesignSystemFamily.GXWorkflow, true},
                {DesignSystemFamily.FlowClassic, false}
            }));
            props.Add(propDefinition);
            // The image action column width starts as the int value 20.
            propDefinition = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            propDefinition.AddAlias("ImageActionColumnWidth");
            props.Add(propDefinition);
            // Each font definition builds a new System.Drawing Font every time this method runs.
            // Because no unit is passed, the sizes are in points. FontEditor and FontConverter let
            // the value be edited and turned to and from text. The title uses 26 bold, the
            // not-authorized text 20 bold, filter descriptions and column headers 8 bold, and
            // filter fields and row fields 8 regular.
            propDefinition = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericSansSerif, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            propDefinition.AddAlias("Title Font");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericSansSerif, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            propDefinition.AddAlias("NotAuthorized Font");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            propDefinition.AddAlias("Filter Desc Font");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericSansSerif, 8f), typeof(FontEditor), typeof(FontConverter));
            propDefinition.AddAlias("Filter Field Font");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            propDefinition.AddAlias("Columns Font");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericSansSerif, 8f), typeof(FontEditor), typeof(FontConverter));
            propDefinition.AddAlias("Row Field Font");
            props.Add(propDefinition);
            // This definition sits one level deeper than its neighbours, under
            // General\Report\Label.
            propDefinition = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            propDefinition.AddAlias("NotAuthorizedToViewReport");
            props.Add(propDefinition);
            // The column spacing starts as the int value 8.
            propDefinition = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            propDefinition.AddAlias("SpaceBetweenColumns");
            props.Add(propDefinition);
            // Both security switches start as true and have no resolvers.
            propDefinition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            propDefinition.AddAlias("SetPermissionPrefixInAllObjects");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            propDefinition.AddAlias("EntitySecurityNameAsPermissionPrefix");
            props.Add(propDefinition);
            // A ready-made definition is taken from its type's shared Instance and added
            // unchanged. Its category, default and resolvers are set in that type, not here.
            props.Add(AllowRuntimeColumnReorderSettingsProperty.Instance);
            propDefinition = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            propDefinition.AddAlias("UseBaseTrn");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            propDefinition.AddAlias("NoResultsLabel");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", "", "K2BT_RecordCountCaption");
            propDefinition.AddAlias("RecordCountCaption");
            props.Add(propDefinition);
            // All allowed class names are held in one comma-separated string. With the default,
            // the list contains ten names, from Column_OK to Column_Yellow.
            propDefinition = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            propDefinition.AddAlias("AvailableConditionalClasses");
            props.Add(propDefinition);
            // Follows the same family pattern as HideSearchButton: the constructor gives true,
            // GXWorkflow maps to true and FlowClassic maps to false.
            propDefinition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            propDefinition.AddAlias("ShowActionsOnlyIfAvailable");
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> {
                {DesignSystemFamily.GXWorkflow, true},
                {DesignSystemFamily.FlowClassic, false}
            }));
            props.Add(propDefinition);
            propDefinition = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            propDefinition.AddAlias("UseGenexusPaging");
            props.Add(propDefinition);
            // Data selector reference with no default and no resolver, filed under
            // \General\Filters even though it is defined among the grid settings.
            propDefinition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            propDefinition.AddAlias("UniversalDefaultDataSelector");
            // This uses the same restriction shape as the image references: a single object class,
            // WeakExternal, reference to part, and no empty or new choice.
            dataSelectorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            dataSelectorSettings.ReferenceType = ReferenceType.WeakExternal;
            dataSelectorSettings.IsReferenceToPart = true;
            dataSelectorSettings.AllowNone = false;
            dataSelectorSettings.AllowCreateNew = false;
            propDefinition.SetAttribute(dataSelectorSettings);
            props.Add(propDefinition);
            // The enum default is ResetFilters, while IncludeCleanFiltersAction below starts as
            // false.
            propDefinition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            propDefinition.AddAlias("CleanFiltersActionBehavior");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            propDefinition.AddAlias("IncludeCleanFiltersAction");
            props.Add(propDefinition);
            // The family map gives true for GXWorkflow and false for FlowClassic, with a
            // constructor default of true.
            propDefinition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            propDefinition.AddAlias("GenerateMessageQueueDisplayCode");
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> {
                {DesignSystemFamily.GXWorkflow, true},
                {DesignSystemFamily.FlowClassic, false}
            }));
            props.Add(propDefinition);
            // The alias UsePaginationBar differs from the property name entirely, so the property
            // can be found under either name.
            propDefinition = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.AddAlias("UsePaginationBar");
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> {
                {DesignSystemFamily.GXWorkflow, true},
                {DesignSystemFamily.FlowClassic, false}
            }));
            props.Add(propDefinition);
            // The default is an HTML character entity string. Both page-caption properties receive
            // the same PaginationBarVisibleResolver, so any change to that resolver's rule affects
            // both.
            propDefinition = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            propDefinition.AddResolver(new PaginationBarVisibleResolver());
            propDefinition.AddAlias("Page Previous Caption");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            propDefinition.AddAlias("Page Next Caption");
            propDefinition.AddResolver(new PaginationBarVisibleResolver());
            props.Add(propDefinition);
            // Starts as true and has no alias.
            propDefinition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            propDefinition.AddAlias("RowsPerPage");
            props.Add(propDefinition);
            // The enum default is Runtime. The fallback behaviour described in the text is not
            // applied here.
            propDefinition = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            propDefinition.AddAlias("Freeze Column Titles");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            propDefinition.AddAlias("Horizontal Scroll");
            props.Add(propDefinition);
            // This call passes two text arguments before the boolean default, unlike the
            // five-argument form used around it.
            propDefinition = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            propDefinition.AddAlias("PersistSelectedRows");
            props.Add(propDefinition);
            // Three grid class names with literal defaults, each with a spaced alias.
            propDefinition = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            propDefinition.AddAlias("CheckBox Column Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            propDefinition.AddAlias("Check All Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            propDefinition.AddAlias("Check All And Grid Container Class");
            props.Add(propDefinition);
            // The constructor default is true, GXWorkflow maps to true and FlowClassic maps to
            // false. GridSettingsLabel and GridSettingsExpandSymbol below are filed under the same
            // GridSettings subcategory.
            propDefinition = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            propDefinition.AddAlias("GenerateGridSettings");
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> {
                {DesignSystemFamily.GXWorkflow, true},
                {DesignSystemFamily.FlowClassic, false}
            }));
            props.Add(propDefinition);
            // No starting value is passed; the title comes only from GridSettingsLabelresolver.
            propDefinition = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            propDefinition.AddAlias("GridSettingsLabel");
            propDefinition.AddResolver(new GridSettingsLabelresolver());
            props.Add(propDefinition);
            propDefinition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            propDefinition.AddAlias("GridSettingsExpandSymbol");
            // Of the three family entries, only GXWorkflow receives a non-empty string, an HTML
            // numeric character reference.
            propDefinition.AddResolver(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> {
                {DesignSystemFamily.Mercury, ""},
                {DesignSystemFamily.GXWorkflow, "&#x25BC;"},
                {DesignSystemFamily.FlowClassic, ""}
            }));
            props.Add(propDefinition);
            // The default is assigned through the DefaultValue property after construction rather
            // than as a constructor argument. Several advanced-filter class names below use the
            // same approach.
            propDefinition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            propDefinition.AddAlias("No Skip Responsive Sizes Default");
            propDefinition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            props.Add(propDefinition);
            // The advanced-filter group uses the Grid\Advanced Filters path, which has no General
            // prefix. Collapsing starts as false.
            propDefinition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            propDefinition.AddAlias("Generate Collapsible Advanced Filters");
            props.Add(propDefinition);
            // The enum default is OpenIfInUse. CollapsibleAdvancedFiltersStartStateVisibleResolver
            // is attached to it.
            propDefinition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            propDefinition.AddAlias("Collapsible Advanced Filters Start State");
            propDefinition.AddResolver(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            props.Add(propDefinition);
            // The text argument is null here and in several later definitions, unlike the empty
            // string used elsewhere.
            propDefinition = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            propDefinition.AddAlias("Advanced Filters Title");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            propDefinition.AddAlias("Advanced Filters Empty State Text");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            propDefinition.DefaultValue = "Group_AdvancedFilters";
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            propDefinition.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            propDefinition.DefaultValue = "LanviRa_AdvancedFilterRow";
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            propDefinition.DefaultValue = "LanviRa_FilterOptionCombo";
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(propDefinition);
            // This image reference has no resolver, so no default image is attached here, unlike
            // RemoveFilterActionImage, which has RemoveFilterActionImageDefaultResolver.
            propDefinition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            // A new attribute object is used, not the one given to SelectActionInComboImage,
            // although every setting is the same.
            imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.ReferenceType = ReferenceType.WeakExternal;
            imageSettings.IsReferenceToPart = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowCreateNew = false;
            propDefinition.SetAttribute(imageSettings);
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            propDefinition.DefaultValue = "LanviRaButton_FlatAction";
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            // No starting value is given; AddFilterActionAlternateTextResolver is the only
            // resolver attached.
            propDefinition.AddResolver(new AddFilterActionAlternateTextResolver());
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            // This is the third image attribute built with identical settings; a change to one
            // restriction has to be made in all three places to keep them aligned.
            imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageSettings.ReferenceType = ReferenceType.WeakExternal;
            imageSettings.IsReferenceToPart = true;
            imageSettings.AllowNone = false;
            imageSettings.AllowCreateNew = false;
            propDefinition.SetAttribute(imageSettings);
            propDefinition.AddResolver(new RemoveFilterActionImageDefaultResolver());
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            propDefinition.DefaultValue = "Image_Action";
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            // Mirrors AddFilterActionAlternateText, with its own resolver type.
            propDefinition.AddResolver(new RemoveFilterActionAlternateTextResolver());
            props.Add(propDefinition);
            // Every definition from here until the next assignment is filed under the
            // multiple-combo path.
            category = "Grid\\Filters\\MultipleFilters\\MultipleCombo";
            // The summary shows at most three items by default.
            propDefinition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
            propDefinition.AddAlias("Summary Max Visible Items");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
            propDefinition.AddAlias("Allow Search In List");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
            propDefinition.AddAlias("Search In List Invite Message");
            // The resolver is given three empty strings, and the property itself has no
            // constructor default.
            propDefinition.AddResolver(new LanguageStringResolver("", "", ""));
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
            propDefinition.AddAlias("Generate Clear Selection Action");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            propDefinition.AddAlias("Clear Selection Action Caption");
            props.Add(propDefinition);
            // The property name lacks the "Combo" found in its neighbours. The resolver on
            // MultipleFilterGenerateClearSelectionActionAlternateText refers to it by this exact
            // string. It starts as null and has no default-image resolver.
            propDefinition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", null);
            propDefinition.AddAlias("Clear Selection Action Image");
            ImageRestriction(propDefinition);
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            propDefinition.AddAlias("Clear Selection Action Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            propDefinition.AddAlias("Clear Selection Action Tooltip");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            propDefinition.AddAlias("Clear Selection Action Alternate Text");
            // The resolver is tied to the image property by its name as a string. Renaming
            // MultipleFiltersGenerateClearSelectionActionImage without updating this string would
            // break the link.
            propDefinition.AddResolver(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
            propDefinition.AddAlias("Expand Label Caption");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
            propDefinition.AddAlias("Main Table Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
            propDefinition.AddAlias("Table Container Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer");
            propDefinition.AddAlias("Table Filter Title Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
            propDefinition.AddAlias("Combo Title Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
            propDefinition.AddAlias("List Container Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
            propDefinition.AddAlias("List Filter Variable Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
            propDefinition.AddAlias("Grid Class");
            props.Add(propDefinition);
            // The class name starts as null rather than as a literal.
            propDefinition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null);
            propDefinition.AddAlias("Table Items To Select Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
            propDefinition.AddAlias("Label Item To Select Class");
            props.Add(propDefinition);
            // From here on, the same local names the tags-collection path. Aliases such as "Table
            // Container Class" and "Grid Class" repeat those of the combo group, so the property
            // name and category are what tell them apart.
            category = "Grid\\Filters\\MultipleFilters\\TagsCollection";
            propDefinition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
            propDefinition.AddAlias("Filter Invite Message");
            props.Add(propDefinition);
            // The tag layout starts with two columns.
            propDefinition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
            propDefinition.AddAlias("Tags Columns");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
            propDefinition.AddAlias("Add Tag Action Caption");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", null);
            propDefinition.AddAlias("Add Tag Action Image");
            // Starts as null with the ImageRestriction helper applied, but no image resolver.
            ImageRestriction(propDefinition);
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            propDefinition.AddAlias("Add Tag Action Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterAdd");
            propDefinition.AddAlias("Add Tag Action Tooltip");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
            propDefinition.AddAlias("Add Tag Action AlternateText");
            // No starting value is given. This resolver refers to AddMultipleFilterTagsActionImage
            // by name, so the two names must stay in step.
            propDefinition.AddResolver(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
            propDefinition.AddAlias("Remove Tag Action Caption");
            props.Add(propDefinition);
            // Unlike the collapsible images, this one gets a DefaultImageResolver rather than an
            // ImageResolver, seeded with its own image name.
            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", "");
            propDefinition.AddAlias("Remove Tag Action Image");
            ImageRestriction(propDefinition);
            propDefinition.AddResolver(new DefaultImageResolver("K2BActionTagRemove"));
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
            propDefinition.AddAlias("Remove Tag Action Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            propDefinition.AddAlias("Remove Tag Action Tooltip");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            propDefinition.AddAlias("Remove Tag Action AlternateText");
            // Links this alternate text to RemoveMultipleFilterTagsActionImage by its name string,
            // the same pattern used for the add and clear-selection actions.
            propDefinition.AddResolver(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            props.Add(propDefinition);
            // The default holds two class names separated by a space in a single string.
            propDefinition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            propDefinition.AddAlias("Table Container Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null);
            propDefinition.AddAlias("Table Grid Container Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
            propDefinition.AddAlias("Grid Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
            propDefinition.AddAlias("Responsive Table Inside Grid Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null);
            propDefinition.AddAlias("Table All Items Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
            propDefinition.AddAlias("Table Selected Items Container Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
            propDefinition.AddAlias("Selected Description Variable Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
            propDefinition.AddAlias("Invisible Selected Value Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer");
            propDefinition.AddAlias("Items To Select Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
            propDefinition.AddAlias("Tags Variable Class");
            props.Add(propDefinition);
            // Date-range filter generation starts as true.
            propDefinition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            propDefinition.AddAlias("Use Date Range Filters In Grid Generation");
            props.Add(propDefinition);
            // The value is a collection type. It is edited through an editor named by its full
            // type name as a string, so renaming that editor class requires updating this string.
            propDefinition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            propDefinition.AddAlias("Default Semantic Date Ranges");
            propDefinition.SetPropertyEditor("Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor");
            // The resolver is given three empty strings here as well.
            propDefinition.AddResolver(new LanguageStringResolver("", "", ""));
            props.Add(propDefinition);
            propDefinition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            propDefinition.AddAlias("Main Table Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            propDefinition.AddAlias("Manual Definition Table Class");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            propDefinition.AddAlias("Separator Class");
            props.Add(propDefinition);
            // The separator text defaults to a single hyphen and uses the class given by
            // DateRangeSeparatorClass.
            propDefinition = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            propDefinition.AddAlias("Separator Text");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            propDefinition.AddAlias("Manual Definition Option Text");
            props.Add(propDefinition);
            // Both manual-definition defaults are stored expression text. With them unchanged, the
            // range runs from serverdate() - 30 to servernow(), that is, thirty days back up to
            // the current server time.
            propDefinition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            propDefinition.AddAlias("Manual Definition Default Date From");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            propDefinition.AddAlias("Manual Definition Default Date To");
            props.Add(propDefinition);
            // The default is OneField. The longer explanation is assigned to Description after
            // construction.
            propDefinition = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            propDefinition.AddAlias("Manual Input Type");
            propDefinition.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            props.Add(propDefinition);
            // Header sorting in the server starts as true, and showing Order by for simple orders
            // starts as false.
            propDefinition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            propDefinition.AddAlias("GenerateColumnHeaderSortingInServer");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            propDefinition.AddAlias("ShowOrderByWhenOnlySimpleOrders");
            props.Add(propDefinition);
            // The property name is used exactly as spelled, and the alias is the readable form.
            // ActivateSortablePropertyVisibleResolver is attached to it.
            propDefinition = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            propDefinition.AddAlias("Activate Sortable Grids (Client Sorting)");
            propDefinition.AddResolver(new ActivateSortablePropertyVisibleResolver());
            props.Add(propDefinition);
            // The two checkbox descriptions sit under a top-level Labels path and have no aliases.
            // The second property name is matched by its exact spelling.
            propDefinition = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            props.Add(propDefinition);
            // The eight order-caption defaults come in ascending/descending pairs per attribute
            // type. None of them has an alias or a resolver.
            propDefinition = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(propDefinition);
            propDefinition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(propDefinition);
            // The category, text and default are all empty or absent. Everything beyond the bool
            // type comes from GenerateListProgramsResolver.
            propDefinition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            propDefinition.AddResolver(new GenerateListProgramsResolver());
            props.Add(propDefinition);
            // This template differs from StringSearch by wrapping the variable in percent signs on
            // both sides. For attribute Title and variable Search it would read Title like "%" +
            // &Search + "%".
            propDefinition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            props.Add(propDefinition);
            // Three more shared definitions are added through their Instance members without any
            // change, the same way as AllowRuntimeColumnReorderSettingsProperty.
            props.Add(OverflowMenuPositionProperty.Instance);
            props.Add(LanviRa.Utils.PropertiesDefinition.ObjectVersionProperty.Instance);
            props.Add(GeneralSettingsComponentUserControlProperty.Instance);
            // Name and Description are not defined in this method, so these lookups rely on them
            // already being in props. Both are given the same InvisibleResolver used on
            // UseContextualTitleForDescriptions.
            props.GetDefinition("Name").AddResolver(new InvisibleResolver());
            props.GetDefinition("Description").AddResolver(new InvisibleResolver());
        }

        /// <summary>
        /// Holds no state of its own. The knowledge base goes straight to KBObject.
        /// </summary>
        public K2BGeneralSettings(KnowledgeBase knowledgeBase) : base(knowledgeBase)
        {
        }
    }
}

/*
 * Groups fixed string values under one static class, with one nested static class per element
 * kind. The nesting lets the same C# member name, such as Name, Code or Condition, appear once per
 * kind. No code runs here and no state is kept, since every field is a public const string, so
 * callers need no setup and no call order. Many kinds reuse the same text, and letter case varies
 * between kinds, so the nested class a caller picks decides the exact string it gets.
 */
using System;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// InstanceAttributes is static and holds only nested static classes, so nothing is ever
    /// instantiated; callers write InstanceAttributes.Kind.Member. Because the fields are const, C#
    /// copies their text into each compiled caller, so a changed value reaches another assembly
    /// only after that assembly is rebuilt. Const strings can also serve as switch case labels and
    /// attribute arguments, which a static readonly field could not.
    /// </summary>
    public static class InstanceAttributes
    {
        /// <summary>
        /// Action strings come in groups. The object and image fields come in pairs where the
        /// second value adds the suffix Reference, such as gxobject and gxobjectReference. The
        /// three pop-up fields cover resize, height and width. The row-selection fields sit beside
        /// error and confirm texts. The four ShowIn fields run from extra small to large.
        /// </summary>
        public static class Action
        {
            public const string Name = "name";
            /// <summary>
            /// Gxobject and GxobjectReference hold the same text as the fields of those names in
            /// UserDefined and WebComponent, so the value alone does not show which kind it was
            /// taken from.
            /// </summary>
            public const string Gxobject = "gxobject";
            public const string GxobjectReference = "gxobjectReference";
            public const string Caption = "caption";
            public const string Image = "image";
            public const string ImageReference = "imageReference";
            public const string DisabledImage = "disabledImage";
            public const string DisabledImageReference = "disabledImageReference";
            public const string Condition = "condition";
            public const string Tooltip = "tooltip";
            public const string AlternateText = "alternateText";
            public const string Target = "target";
            /// <summary>
            /// These three pop-up strings equal Modes.PopUpAutoresize, Modes.PopUpWidth and
            /// Modes.PopUpHeight. Width and height are declared in opposite order in the two
            /// classes, which has no effect on const values.
            /// </summary>
            public const string PopUpAutoresize = "popUpAutoresize";
            public const string PopUpHeight = "popUpHeight";
            public const string PopUpWidth = "popUpWidth";
            public const string ImageClass = "imageClass";
            public const string ButtonClass = "buttonClass";
            public const string ColumnWidth = "columnWidth";
            public const string RowSelection = "rowSelection";
            public const string RowSelectionScope = "rowSelectionScope";
            public const string ClearSelectionAfterActionExecution = "clearSelectionAfterActionExecution";
            public const string ErrorNotSelectedLines = "errorNotSelectedLines";
            /// <summary>
            /// ErrorMessage here is "errorMessage", the same text held by the single field of
            /// GeneXus90ErrorToFixInConversion and of GeneXus90WaringInConversion.
            /// </summary>
            public const string ErrorMessage = "errorMessage";
            public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
            public const string Confirm = "confirm";
            public const string ConfirmMessage = "confirmMessage";
            /// <summary>
            /// EventBeginCode and EventEndCode start with a capital letter and carry an Event
            /// prefix, unlike Event.BeginCode ("beginCode") and Event.EndCode ("endCode"). Under
            /// C#'s default ordinal string equality "EventBeginCode" and "beginCode" never match,
            /// so each must be used with its own kind.
            /// </summary>
            public const string EventBeginCode = "EventBeginCode";
            public const string EventEndCode = "EventEndCode";
            public const string RefreshGrid = "refreshGrid";
            /// <summary>
            /// The four ShowIn values match those in Attribute and Variable letter for letter.
            /// LayoutContent names the same four sizes with a different set, columnsExtraSmall
            /// through columnsLarge.
            /// </summary>
            public const string ShowInExtraSmall = "showInExtraSmall";
            public const string ShowInSmall = "showInSmall";
            public const string ShowInMedium = "showInMedium";
            public const string ShowInLarge = "showInLarge";
        }
        /// <summary>
        /// ActionGroup shares "name" and "caption" with Action, so only the nested class a caller
        /// picks tells a group from an action, not the strings.
        /// </summary>
        public static class ActionGroup
        {
            public const string Name = "name";
            public const string Caption = "caption";
        }
        public static class AdvancedFilters
        {
            /// <summary>
            /// Title here and Components.Title are both "title".
            /// </summary>
            public const string Title = "title";
            public const string EmptyStateText = "emptyStateText";
        }
        /// <summary>
        /// Argument, the singular class, holds a per-item value string, while the plural Arguments
        /// holds only Hidden. The same singular and plural split recurs for Event and Events,
        /// Parameter and Parameters, and Rule and Rules, and each of the four plural classes holds
        /// just "hidden".
        /// </summary>
        public static class Argument
        {
            public const string Value = "value";
        }
        public static class Arguments
        {
            public const string Hidden = "hidden";
        }
        /// <summary>
        /// Attribute holds strings for one item and Attributes for the set around it. The plural
        /// class has page, paging, scroll, height and width strings. The singular one has
        /// description, tooltip, format, alignment and display strings.
        /// </summary>
        public static class Attribute
        {
            /// <summary>
            /// A C# member cannot have the same name as its enclosing type, so the field whose
            /// value is "attribute" is named _Attribute inside Attribute. The underscore is only in
            /// the C# name and not in the value. _AttributeReference carries the same prefix,
            /// although AttributeReference would not clash.
            /// </summary>
            public const string _Attribute = "attribute";
            public const string _AttributeReference = "attributeReference";
            public const string Description = "description";
            public const string Visible = "visible";
            public const string Tooltip = "tooltip";
            public const string LeftText = "leftText";
            public const string RightText = "rightText";
            public const string ContextualHelpValue = "contextualHelpValue";
            public const string Format = "format";
            public const string AlternateText = "alternateText";
            public const string HorizontalAlignment = "horizontalAlignment";
            public const string Autolink = "autolink";
            public const string AutomaticSummaryPopOver = "automaticSummaryPopOver";
            /// <summary>
            /// AllowRuntimeColumnSelection, SelectedByDefault, the three UseIn fields and
            /// ReportWidth hold values that begin with a capital letter, unlike the camel-case
            /// values around them. Variable repeats these capitalized texts, and
            /// Attributes.AllowRuntimeColumnSelection repeats the first one.
            /// </summary>
            public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
            public const string SelectedByDefault = "SelectedByDefault";
            public const string UseInWorkWith = "UseInWorkWith";
            public const string UseInReport = "UseInReport";
            public const string UseInExport = "UseInExport";
            public const string ReportWidth = "ReportWidth";
            public const string SelectedKey = "selectedKey";
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";
            public const string Display = "display";
            public const string ShowInExtraSmall = "showInExtraSmall";
            public const string ShowInSmall = "showInSmall";
            public const string ShowInMedium = "showInMedium";
            public const string ShowInLarge = "showInLarge";
            /// <summary>
            /// DatePicker and DisplayFlat hold the same "datePicker" and "displayFlat" strings in
            /// FilterAttribute, Variable and VariableInFormSection.
            /// </summary>
            public const string DatePicker = "datePicker";
            public const string DisplayFlat = "displayFlat";
        }
        public static class Attributes
        {
            public const string Code = "code";
            public const string Page = "page";
            /// <summary>
            /// PagingMode and ScrollBar hold the same text as LayoutContent.PagingMode and
            /// LayoutContent.ScrollBar. The page size differs between the two classes: "page" here,
            /// "rowsPerPage" there.
            /// </summary>
            public const string PagingMode = "pagingMode";
            public const string ScrollBar = "scrollBar";
            public const string PageOptions = "pageOptions";
            public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
            public const string CustomRender = "customRender";
            public const string Scroll = "scroll";
            public const string Height = "height";
            public const string Width = "width";
        }
        /// <summary>
        /// DescriptionsLayout recurs as the same string in Filter and LayoutAttributes.
        /// ResponsiveSizes ("responsiveSizes") is the most widely repeated value in the file,
        /// declared in many of the nested classes.
        /// </summary>
        public static class AttributesInFormSection
        {
            public const string DescriptionsLayout = "descriptionsLayout";
            public const string ResponsiveSizes = "responsiveSizes";

        }
        /// <summary>
        /// AttributesSection and WebComponent both hold "layout" and "align". Type here has the
        /// same text as Event.Type.
        /// </summary>
        public static class AttributesSection
        {
            public const string Type = "type";
            public const string Layout = "layout";
            public const string Align = "align";
        }
        /// <summary>
        /// UpdatePolicy keeps a capital first letter while its neighbours are camel case.
        /// ObjectName matches HistoryComponent.ObjectName ("objectName").
        /// </summary>
        public static class BusinessAnalysisView
        {
            public const string ObjectName = "objectName";
            public const string UpdatePolicy = "UpdatePolicy";
            public const string ResponsiveSizes = "responsiveSizes";
        }
        /// <summary>
        /// BusinessComponentDefinition and SDTDefinition have the same shape. Each holds "name" and
        /// "isCollection" plus a target value with a Reference twin: transaction and
        /// transactionReference here, SDT and SDTReference there.
        /// </summary>
        public static class BusinessComponentDefinition
        {
            public const string Name = "name";
            /// <summary>
            /// Transaction and TransactionReference have the same text as Transaction._Transaction
            /// and Transaction._TransactionReference.
            /// </summary>
            public const string Transaction = "transaction";
            public const string TransactionReference = "transactionReference";
            public const string IsCollection = "isCollection";
        }
        public static class CalendarView
        {
            public const string Dummy = "dummy";
        }
        /// <summary>
        /// Column and ColumnFilter hold the same five fields with the same strings. So do Columns
        /// and ColumnsFilters, Group and GroupFilters, LineSeparator and LineSeparatorFilters, Tab
        /// and TabFilter, and Tabs and TabsFilters. These are separate classes, so adding or
        /// renaming a field in one class of a pair leaves the other unchanged.
        /// </summary>
        public static class Column
        {
            public const string ResponsiveSizes = "responsiveSizes";
            public const string Align = "align";
            public const string VerticalAlign = "verticalAlign";
            public const string Width = "width";
            public const string Height = "height";
        }
        public static class ColumnFilter
        {
            public const string ResponsiveSizes = "responsiveSizes";
            public const string Align = "align";
            public const string VerticalAlign = "verticalAlign";
            public const string Width = "width";
            public const string Height = "height";
        }
        public static class Columns
        {
            /// <summary>
            /// Columns.ControlName is "ControlName" with a capital C, as in ColumnsFilters, Tabs
            /// and TabsFilters. Group.ControlName and GroupFilters.ControlName are "controlName",
            /// and ordinal comparison treats the two spellings as different strings.
            /// </summary>
            public const string ControlName = "ControlName";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string ThemeClass = "themeClass";

        }
        public static class ColumnsFilters
        {
            public const string ControlName = "ControlName";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string ThemeClass = "themeClass";

        }
        /// <summary>
        /// Components uses a single "title" rather than the titleAtt, titleAttReference and
        /// titleValue trio found in General, HistoryComponent, ParalelTransaction, SubWorkWith and
        /// UserDefined. It shares code, icon, iconReference, collapsible and startCollapsed with
        /// those classes.
        /// </summary>
        public static class Components
        {
            public const string Code = "code";
            public const string Title = "title";
            public const string Icon = "icon";
            public const string IconReference = "iconReference";
            public const string ComponentDistribution = "componentDistribution";
            public const string TabCodeIncludedInURL = "tabCodeIncludedInURL";
            public const string TabClass = "tabClass";
            public const string TableGrouping = "tableGrouping";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string Collapsible = "collapsible";
            public const string StartCollapsed = "startCollapsed";
        }
        public static class DataSelector
        {
            public const string DataSelectorObject = "dataSelectorObject";
            public const string DataSelectorObjectReference = "dataSelectorObjectReference";
        }
        /// <summary>
        /// EntityManager has captionAtt, captionAttReference and captionValue where other kinds
        /// have the titleAtt trio. UseBaseTrn matches SubWorkWith and WorkWith, and
        /// ConvertedFrom90InstanceName matches WorkWith.
        /// </summary>
        public static class EntityManager
        {
            public const string Name = "name";
            public const string UseBaseTrn = "useBaseTrn";
            public const string Description = "description";
            public const string Caption = "caption";
            
            public const string CaptionAtt = "captionAtt";
            public const string CaptionAttReference = "captionAttReference";
            public const string CaptionValue = "captionValue";
            /// <summary>
            /// The LayoutObject, ResponsiveLayoutObject and ComponentDefinedResponsiveLayoutObject
            /// values and their Reference twins keep a leading capital. So do the LayoutObject
            /// families in General, ParalelTransaction, SubWorkWith and WorkWith, although most
            /// neighbouring values are camel case.
            /// </summary>
            public const string LayoutObject = "LayoutObject";
            public const string LayoutObjectReference = "LayoutObjectReference";
            public const string ResponsiveLayoutObject = "ResponsiveLayoutObject";
            public const string ResponsiveLayoutObjectReference = "ResponsiveLayoutObjectReference";
            public const string ComponentDefinedResponsiveLayoutObject = "ComponentDefinedResponsiveLayoutObject";
            public const string ComponentDefinedResponsiveLayoutObjectReference = "ComponentDefinedResponsiveLayoutObjectReference";
            public const string BackToWorkWith = "backToWorkWith";
            public const string BackToWorkWithCaption = "backToWorkWithCaption";
            public const string UseParametersToCreateComponents = "useParametersToCreateComponents";
            public const string ComponentsUIGeneration = "componentsUIGeneration";
            public const string ConvertedFrom90InstanceName = "ConvertedFrom90InstanceName";
        }

        public static class EntitySummary
        {
            public const string SummaryPanel = "summaryPanel";
            public const string SummaryPanelReference = "summaryPanelReference";
        }
        /// <summary>
        /// Event.UseInWorkWith, UseInReport and UseInExport hold lower-case-first text
        /// ("useInWorkWith"), while the fields of the same names in Attribute and Variable hold
        /// "UseInWorkWith" and so on. The C# names match but the strings do not. UseInSecondaryView
        /// appears only in this class.
        /// </summary>
        public static class Event
        {
            public const string Name = "name";
            public const string Type = "type";
            public const string BeginCode = "beginCode";
            public const string EndCode = "endCode";
            public const string UseInWorkWith = "useInWorkWith";
            public const string UseInReport = "useInReport";
            public const string UseInExport = "useInExport";
            public const string UseInSecondaryView = "useInSecondaryView";
        }
        public static class Events
        {
            public const string Hidden = "hidden";
        }
        public static class Filter
        {
            public const string DescriptionsLayout = "descriptionsLayout";
            /// <summary>
            /// SummaryGenerator and SummaryGeneratorReference form one value and Reference pair.
            /// The four GenericFilter fields share the "genericFilter" prefix in their text.
            /// </summary>
            public const string SummaryGenerator = "summaryGenerator";
            public const string SummaryGeneratorReference = "summaryGeneratorReference";
            public const string SummaryEmptyStateMessage = "summaryEmptyStateMessage";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string IncludeCleanFiltersAction = "includeCleanFiltersAction";
            public const string IncludeGenericFilter = "includeGenericFilter";
            public const string GenericFilterCondition = "genericFilterCondition";
            public const string GenericFilterInviteMessage = "genericFilterInviteMessage";
            public const string GenericFilterSaveState = "genericFilterSaveState";
        }

        /// <summary>
        /// FilterAttribute values fall into a multiple-filter group, a date-range group and a
        /// numeric-range group. The display fields after them (visible through
        /// descriptionThemeClass, except default, allValue, saveState and
        /// dateTimeFilterGranularity) also appear with identical text in VariableInFormSection.
        /// </summary>
        public static class FilterAttribute
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string Description = "description";
            public const string FilterType = "filterType";
            /// <summary>
            /// The prefixes are not uniform. multipleFilterType, multipleFilterDefaultValue and
            /// multipleFilterDefaultProvider use "multipleFilter", while the combo fields and
            /// multipleFiltersNoItemsSelectedLabel use "multipleFilters". Each string must be
            /// copied exactly.
            /// </summary>
            public const string MultipleFilterType = "multipleFilterType";
            public const string MultipleFiltersComboSummaryMaxVisibleItems = "multipleFiltersComboSummaryMaxVisibleItems";
            public const string MultipleFiltersNoItemsSelectedLabel = "multipleFiltersNoItemsSelectedLabel";
            public const string MultipleFiltersComboAllowSearchInList = "multipleFiltersComboAllowSearchInList";
            public const string MultipleFiltersComboSearchInListCondition = "multipleFiltersComboSearchInListCondition";
            public const string MultipleFiltersComboSearchInListInviteMessage = "multipleFiltersComboSearchInListInviteMessage";
            public const string MultipleFiltersComboGenerateClearSelectionAction = "multipleFiltersComboGenerateClearSelectionAction";
            public const string MultipleFilterDefaultValue = "multipleFilterDefaultValue";
            public const string MultipleFilterDefaultProvider = "multipleFilterDefaultProvider";
            public const string MultipleFilterDefaultProviderReference = "multipleFilterDefaultProviderReference";
            public const string Condition = "condition";
            public const string DateRangeType = "dateRangeType";
            /// <summary>
            /// IncludeManualOption and DateRangeEmptyItem sit among the date-range fields but are
            /// named differently from their numeric neighbours. The numeric ones are
            /// numericRangeIncludeManualOption and numericRangeIncludeEmptyItem, while these values
            /// are "includeManualOption", with no prefix, and "dateRangeEmptyItem", without
            /// "Include".
            /// </summary>
            public const string IncludeManualOption = "includeManualOption";
            public const string DateRangeEmptyItem = "dateRangeEmptyItem";
            public const string DateRangeEmptyItemText = "dateRangeEmptyItemText";
            public const string DateRangeManualInputType = "dateRangeManualInputType";
            public const string DateRangeDefaultDateFrom = "dateRangeDefaultDateFrom";
            public const string DateRangeDefaultDateTo = "dateRangeDefaultDateTo";
            public const string NumericRangeType = "numericRangeType";
            public const string NumericRangeSetProvider = "numericRangeSetProvider";
            public const string NumericRangeSetProviderReference = "numericRangeSetProviderReference";
            public const string NumericRangeIncludeManualOption = "numericRangeIncludeManualOption";
            public const string NumericRangeIncludeEmptyItem = "numericRangeIncludeEmptyItem";
            public const string NumericRangeEmptyItemText = "numericRangeEmptyItemText";
            public const string NumericRangeManualInputType = "numericRangeManualInputType";
            /// <summary>
            /// Minimum, maximum and step are three unrelated strings here. This class enforces no
            /// ordering or range between the values they name.
            /// </summary>
            public const string NumericRangeSliderMinimum = "numericRangeSliderMinimum";
            public const string NumericRangeSliderMaximum = "numericRangeSliderMaximum";
            public const string NumericRangeSliderStep = "numericRangeSliderStep";
            public const string NumericRangeDefaultFrom = "numericRangeDefaultFrom";
            public const string NumericRangeDefaultTo = "numericRangeDefaultTo";
            public const string Visible = "visible";
            public const string ReadOnly = "readOnly";
            public const string InviteMessage = "inviteMessage";
            public const string Tooltip = "tooltip";
            public const string LeftText = "leftText";
            public const string RightText = "rightText";
            public const string ContextualHelpValue = "contextualHelpValue";
            public const string MaxNumbersOfLines = "maxNumbersOfLines";
            public const string Default = "default";
            public const string AllValue = "allValue";
            public const string SaveState = "saveState";
            public const string DatePicker = "datePicker";
            public const string DisplayFlat = "displayFlat";
            public const string DateTimeFilterGranularity = "dateTimeFilterGranularity";
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";


        }

        /// <summary>
        /// GeneXus90ErrorToFixInConversion and GeneXus90WaringInConversion each hold one field,
        /// ErrorMessage, with the same "errorMessage" text as Action.ErrorMessage, so the string
        /// cannot tell the three apart.
        /// </summary>
        public static class GeneXus90ErrorToFixInConversion
        {
            public const string ErrorMessage = "errorMessage";
        }

        public static class GeneXus90WaringInConversion
        {
            public const string ErrorMessage = "errorMessage";
        }

        /// <summary>
        /// General carries the shared set of code, description, the titleAtt trio, the icon pair,
        /// condition, checkConditionInForEach, collapsible and startCollapsed. It adds the content
        /// web component pair and the two content-mode fields, which ParalelTransaction repeats
        /// with the same text.
        /// </summary>
        public static class General
        {
            public const string Name = "name";
            public const string Code = "code";
            public const string Description = "description";
            public const string TitleAtt = "titleAtt";
            public const string TitleAttReference = "titleAttReference";
            public const string TitleValue = "titleValue";
            public const string Icon = "icon";
            public const string IconReference = "iconReference";
            public const string LayoutObject = "LayoutObject";
            public const string LayoutObjectReference = "LayoutObjectReference";
            public const string ResponsiveLayoutObject = "ResponsiveLayoutObject";
            public const string ResponsiveLayoutObjectReference = "ResponsiveLayoutObjectReference";
            public const string Condition = "condition";
            public const string CheckConditionInForEach = "checkConditionInForEach";
            public const string ContentWebComponent = "contentWebComponent";
            public const string ContentWebComponentReference = "contentWebComponentReference";
            public const string ContentInDisplayMode = "contentInDisplayMode";
            public const string ContentInEditModes = "contentInEditModes";
            public const string Collapsible = "collapsible";
            public const string StartCollapsed = "startCollapsed";
        }
        public static class Group
        {
            public const string ControlName = "controlName";
            public const string Caption = "caption";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string ThemeClass = "themeClass";
        }
        public static class GroupFilters
        {
            public const string ControlName = "controlName";
            public const string Caption = "caption";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string ThemeClass = "themeClass";
        }
        /// <summary>
        /// HistoryComponent uses "objectName" where General uses "name". Its other fields repeat
        /// General's shared set with identical values.
        /// </summary>
        public static class HistoryComponent
        {
            public const string ObjectName = "objectName";
            public const string Code = "code";
            public const string Description = "description";
            public const string TitleAtt = "titleAtt";
            public const string TitleAttReference = "titleAttReference";
            public const string TitleValue = "titleValue";
            public const string Icon = "icon";
            public const string IconReference = "iconReference";
            public const string Condition = "condition";
            public const string CheckConditionInForEach = "checkConditionInForEach";
            public const string Collapsible = "collapsible";
            public const string StartCollapsed = "startCollapsed";
        }
        public static class Instance
        {
            public const string WebFormDefaults = "webFormDefaults";
            public const string EntityImage = "entityImage";
            public const string EntityImageReference = "entityImageReference";
            /// <summary>
            /// Theme and ThemeReference are capitalized, unlike the camel-case values above them in
            /// this class.
            /// </summary>
            public const string Theme = "Theme";
            public const string ThemeReference = "ThemeReference";
        }
        public static class LayoutActions
        {
            /// <summary>
            /// layoutSlotName is also declared in LayoutAttributes and LayoutVariable with the same
            /// text.
            /// </summary>
            public const string LayoutSlotName = "layoutSlotName";
            public const string IncludeAllInstanceActions = "includeAllInstanceActions";
        }
        public static class LayoutAttributes
        {
            public const string LayoutSlotName = "layoutSlotName";
            public const string DescriptionsLayout = "descriptionsLayout";
            public const string ResponsiveSizes = "responsiveSizes";
        }
        public static class LayoutContent
        {
            public const string Code = "code";
            public const string RowsPerPage = "rowsPerPage";
            public const string PagingMode = "pagingMode";
            public const string ScrollBar = "scrollBar";
            /// <summary>
            /// The four column-count values name the same sizes as the ShowIn fields elsewhere but
            /// with a "columns" prefix, so they are different strings.
            /// </summary>
            public const string ColumnsExtraSmall = "columnsExtraSmall";
            public const string ColumnsSmall = "columnsSmall";
            public const string ColumnsMedium = "columnsMedium";
            public const string ColumnsLarge = "columnsLarge";
            public const string DynamicLayout = "dynamicLayout";
            public const string DynamicLayoutReference = "dynamicLayoutReference";
            public const string DefaultSource = "defaultSource";
            public const string LastDynamicLayoutStructureVersionNumber = "lastDynamicLayoutStructureVersionNumber";
        }
        public static class LayoutVariable
        {
            public const string Name = "name";
            public const string LayoutSlotName = "layoutSlotName";
            public const string Include = "include";
            public const string Description = "description";
            public const string Source = "source";
            public const string SelectedKey = "selectedKey";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string LoadFromAttribute = "loadFromAttribute";
            /// <summary>
            /// LayoutVariable can name this field Attribute without an underscore because its
            /// enclosing class is LayoutVariable, unlike Attribute._Attribute. Both fields hold
            /// "attribute".
            /// </summary>
            public const string Attribute = "attribute";
            public const string AttributeReference = "attributeReference";
        }
        public static class LineSeparator
        {
            /// <summary>
            /// Id is "Id" with a capital I, while the other LineSeparator values are camel case.
            /// </summary>
            public const string Id = "Id";
            public const string Label = "label";
            public const string Collapsed = "collapsed";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string LabelThemeClass = "labelThemeClass";
            public const string SectionThemeClass = "sectionThemeClass";
        }
        public static class LineSeparatorFilters
        {
            public const string Id = "Id";
            public const string Label = "label";
            public const string Collapsed = "collapsed";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string LabelThemeClass = "labelThemeClass";
            public const string SectionThemeClass = "sectionThemeClass";
        }
        public static class Link
        {
            public const string Webpanel = "webpanel";
            public const string WebpanelReference = "webpanelReference";
            public const string Condition = "condition";
        }
        /// <summary>
        /// Modes follows a pattern per mode. The mode and its condition are capitalized ("Insert",
        /// "InsertCondition"), while the follow-up value is lower-case first ("afterInsert").
        /// Display has DisplayCondition and DisplayDA but no after value, and Export has
        /// ExportCondition plus the ExportLayout pair.
        /// </summary>
        public static class Modes
        {
            public const string Insert = "Insert";
            public const string InsertCondition = "InsertCondition";
            public const string AfterInsert = "afterInsert";
            public const string Update = "Update";
            public const string UpdateCondition = "UpdateCondition";
            public const string AfterUpdate = "afterUpdate";
            public const string Delete = "Delete";
            public const string DeleteCondition = "DeleteCondition";
            public const string AfterDelete = "afterDelete";
            /// <summary>
            /// MultipleDelete stands with four message strings: error, confirmation, success and
            /// rollback.
            /// </summary>
            public const string MultipleDelete = "MultipleDelete";
            public const string MultipleDeleteErrorMessage = "MultipleDeleteErrorMessage";
            public const string MultipleDeleteConfirmationMessage = "MultipleDeleteConfirmationMessage";
            public const string MultipleDeleteSuccessMessage = "MultipleDeleteSuccessMessage";
            public const string MultipleDeleteRollbackMessage = "MultipleDeleteRollbackMessage";
            public const string Display = "Display";
            public const string DisplayCondition = "DisplayCondition";
            public const string DisplayDA = "DisplayDA";
            public const string Export = "Export";
            public const string ExportCondition = "ExportCondition";
            public const string ExportLayout = "ExportLayout";
            public const string ExportLayoutReference = "ExportLayoutReference";
            public const string PopUpAutoresize = "popUpAutoresize";
            public const string PopUpWidth = "popUpWidth";
            public const string PopUpHeight = "popUpHeight";
            public const string UsePopUpInDisplayMode = "usePopUpInDisplayMode";
            public const string ShowDisplayModeInComponent = "showDisplayModeInComponent";
            public const string MasterDetailUpdate = "masterDetailUpdate";
            public const string MasterDetailDelete = "masterDetailDelete";
            public const string NoItemSelectedCaption = "noItemSelectedCaption";
            public const string IncludeMoreInformationAction = "IncludeMoreInformationAction";
        }

        public static class Order
        {
            public const string Name = "name";
        }

        /// <summary>
        /// OrderAttribute and SimpleOrder share the attribute pair. OrderAttribute has one
        /// "ascending" string, while SimpleOrder splits direction into direction, two captions and
        /// defaultDirection.
        /// </summary>
        public static class OrderAttribute
        {
            public const string Attribute = "attribute";
            public const string AttributeReference = "attributeReference";
            public const string Description = "description";
            public const string Ascending = "ascending";
        }

        /// <summary>
        /// ParalelTransaction repeats General's fields with identical strings and adds the
        /// relatedTransaction pair and patternInstance.
        /// </summary>
        public static class ParalelTransaction
        {
            public const string Name = "name";
            public const string Code = "code";
            public const string Description = "description";
            public const string TitleAtt = "titleAtt";
            public const string TitleAttReference = "titleAttReference";
            public const string TitleValue = "titleValue";
            public const string Icon = "icon";
            public const string IconReference = "iconReference";
            public const string RelatedTransaction = "relatedTransaction";
            public const string RelatedTransactionReference = "relatedTransactionReference";
            public const string LayoutObject = "LayoutObject";
            public const string LayoutObjectReference = "LayoutObjectReference";
            public const string ResponsiveLayoutObject = "ResponsiveLayoutObject";
            public const string ResponsiveLayoutObjectReference = "ResponsiveLayoutObjectReference";
            public const string Condition = "condition";
            public const string CheckConditionInForEach = "checkConditionInForEach";
            public const string PatternInstance = "patternInstance";
            public const string ContentWebComponent = "contentWebComponent";
            public const string ContentWebComponentReference = "contentWebComponentReference";
            public const string ContentInDisplayMode = "contentInDisplayMode";
            public const string ContentInEditModes = "contentInEditModes";
            public const string Collapsible = "collapsible";
            public const string StartCollapsed = "startCollapsed";
        }
        /// <summary>
        /// The name, basedOn and basedOnReference trio also appears in Variable,
        /// VariableDefinition, VariableInFormSection, FilterAttribute and LayoutVariable with the
        /// same text.
        /// </summary>
        public static class Parameter
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
        }
        public static class Parameters
        {
            public const string Hidden = "hidden";
        }
        public static class PopOver
        {
            public const string WebComponent = "webComponent";
            public const string WebComponentReference = "webComponentReference";
            public const string Condition = "condition";
        }
        public static class PromptInItem
        {
            public const string Prompt = "prompt";
            public const string PromptReference = "promptReference";
        }
        public static class Rule
        {
            public const string Code = "code";
        }
        public static class Rules
        {
            public const string Hidden = "hidden";
        }
        public static class SDTDefinition
        {
            public const string Name = "name";
            /// <summary>
            /// SDT and SDTReference are upper case, unlike SDTItemDefinition.SdtItem ("sdtItem"),
            /// which has no Reference twin.
            /// </summary>
            public const string SDT = "SDT";
            public const string SDTReference = "SDTReference";
            public const string IsCollection = "isCollection";
        }
        public static class SDTItemDefinition
        {
            public const string Name = "name";
            public const string SdtItem = "sdtItem";
            public const string IsCollection = "isCollection";
        }
        public static class SimpleOrder
        {
            public const string Attribute = "attribute";
            public const string AttributeReference = "attributeReference";
            public const string Direction = "direction";
            public const string AscendingCaption = "ascendingCaption";
            public const string DescendingCaption = "descendingCaption";
            public const string DefaultDirection = "defaultDirection";
        }

        /// <summary>
        /// SubWorkWith and WorkWith share the grid and layout block from EditMode through
        /// UseDefaultDataselectorIfAvailable, plus noResultsLabel and allowGridViewPersistence.
        /// SubWorkWith adds General's shared title, icon, condition and collapse fields and the
        /// relatedTransaction pair. WorkWith instead adds caption, includeInMenu, isMain and
        /// ConvertedFrom90InstanceName.
        /// </summary>
        public static class SubWorkWith
        {
            public const string Name = "name";
            public const string Code = "code";
            public const string Description = "description";
            public const string TitleAtt = "titleAtt";
            public const string TitleAttReference = "titleAttReference";
            public const string TitleValue = "titleValue";
            public const string Icon = "icon";
            public const string IconReference = "iconReference";
            public const string RelatedTransaction = "relatedTransaction";
            public const string RelatedTransactionReference = "relatedTransactionReference";
            public const string EditMode = "EditMode";
            public const string LayoutObject = "LayoutObject";
            public const string LayoutObjectReference = "LayoutObjectReference";
            public const string MasterDetailLayoutObject = "MasterDetailLayoutObject";
            public const string MasterDetailLayoutObjectReference = "MasterDetailLayoutObjectReference";
            public const string ResponsiveLayoutObject = "ResponsiveLayoutObject";
            public const string ResponsiveLayoutObjectReference = "ResponsiveLayoutObjectReference";
            public const string MasterDetailResponsiveLayoutObject = "MasterDetailResponsiveLayoutObject";
            public const string MasterDetailResponsiveLayoutObjectReference = "MasterDetailResponsiveLayoutObjectReference";
            public const string Condition = "condition";
            public const string CheckConditionInForEach = "checkConditionInForEach";
            public const string AutomaticRefresh = "automaticRefresh";
            /// <summary>
            /// Conditions ("conditions") differs from Condition ("condition") by one letter. Both
            /// are declared in this class, so the plural and singular forms are easy to swap by
            /// mistake.
            /// </summary>
            public const string Conditions = "conditions";
            public const string GenerateGridSettings = "generateGridSettings";
            public const string PageCount = "pageCount";
            public const string PersistSelectedRows = "persistSelectedRows";
            public const string HidePagingBarIfOnePage = "hidePagingBarIfOnePage";
            public const string UseBaseTrn = "useBaseTrn";
            public const string UseDefaultDataselectorIfAvailable = "UseDefaultDataselectorIfAvailable";
            public const string Collapsible = "collapsible";
            public const string StartCollapsed = "startCollapsed";
            public const string NoResultsLabel = "noResultsLabel";
            public const string AllowGridViewPersistence = "allowGridViewPersistence";
        }

        public static class Tab
        {
            public const string Description = "description";
            public const string ResponsiveSizes = "responsiveSizes";
        }
        public static class TabFilter
        {
            public const string Description = "description";
            public const string ResponsiveSizes = "responsiveSizes";
        }
        public static class Tabs
        {
            public const string ControlName = "ControlName";
            public const string Render = "Render";
        }
        public static class TabsFilters
        {
            public const string ControlName = "ControlName";
            public const string Render = "Render";

        }
        /// <summary>
        /// TabularModes repeats Modes' "Update", "UpdateCondition", "Delete" and "DeleteCondition"
        /// exactly. Its insert case exists only as EditModeInsert.
        /// </summary>
        public static class TabularModes
        {
            public const string Update = "Update";
            public const string UpdateCondition = "UpdateCondition";
            public const string Delete = "Delete";
            public const string DeleteCondition = "DeleteCondition";
            public const string EditModeInsert = "EditModeInsert";
            public const string EditModeUpdate = "EditModeUpdate";
            public const string EditModeDelete = "EditModeDelete";
        }
        public static class Transaction
        {
            /// <summary>
            /// _Transaction and _TransactionReference carry an underscore for the same reason as
            /// Attribute._Attribute: a member cannot share the enclosing type's name.
            /// </summary>
            public const string _Transaction = "transaction";
            public const string _TransactionReference = "transactionReference";
            public const string UpdateTransaction = "updateTransaction";
            public const string GenerateSlotsForFK = "generateSlotsForFK";
            public const string Searchable = "searchable";
            public const string SearchResultTitle = "searchResultTitle";
            public const string SearchResultTitleReference = "searchResultTitleReference";
            public const string SearchResultDisplayedImage = "searchResultDisplayedImage";
            public const string SearchResultImageAttribute = "searchResultImageAttribute";
            public const string SearchResultImageAttributeReference = "searchResultImageAttributeReference";
            public const string ShowBCHTMLPreviewAsResultDescription = "showBCHTMLPreviewAsResultDescription";
            public const string SearchResultDescription = "searchResultDescription";
            public const string SearchResultDescriptionReference = "searchResultDescriptionReference";
            /// <summary>
            /// AfterInsertMessage, AfterUpdateMessage and AfterDeleteMessage are capitalized and
            /// end in "Message", so they never equal Modes.AfterInsert ("afterInsert") and its
            /// siblings.
            /// </summary>
            public const string AfterInsertMessage = "AfterInsertMessage";
            public const string AfterUpdateMessage = "AfterUpdateMessage";
            public const string AfterDeleteMessage = "AfterDeleteMessage";
            public const string IgnoredRuleTemplates = "ignoredRuleTemplates";
            public const string GeneratePromptRules = "GeneratePromptRules";
            public const string AllowEventSubscription = "allowEventSubscription"; 
            public const string AllowUserComments = "allowUserComments";

        }


        /// <summary>
        /// UserDefined names its object with the gxobject pair instead of "name" and otherwise
        /// repeats General's shared title, icon, condition and collapse fields.
        /// </summary>
        public static class UserDefined
        {
            public const string Gxobject = "gxobject";
            public const string GxobjectReference = "gxobjectReference";
            public const string Code = "code";
            public const string Description = "description";
            public const string TitleAtt = "titleAtt";
            public const string TitleAttReference = "titleAttReference";
            public const string TitleValue = "titleValue";
            public const string Icon = "icon";
            public const string IconReference = "iconReference";
            public const string Condition = "condition";
            public const string CheckConditionInForEach = "checkConditionInForEach";
            public const string Collapsible = "collapsible";
            public const string StartCollapsed = "startCollapsed";
        }
        /// <summary>
        /// Variable overlaps heavily with Attribute. It adds value, readOnly, inviteMessage and the
        /// basedOn pair, and lacks leftText, rightText, selectedKey and display. Its capitalized
        /// UseIn, SelectedByDefault, AllowRuntimeColumnSelection and ReportWidth values match
        /// Attribute's.
        /// </summary>
        public static class Variable
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string Description = "description";
            public const string Visible = "visible";
            public const string ReadOnly = "readOnly";
            public const string InviteMessage = "inviteMessage";
            public const string Tooltip = "tooltip";
            public const string ContextualHelpValue = "contextualHelpValue";
            public const string AlternateText = "alternateText";
            public const string Format = "format";
            public const string HorizontalAlignment = "horizontalAlignment";
            public const string Value = "value";
            public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
            public const string SelectedByDefault = "SelectedByDefault";
            public const string UseInWorkWith = "UseInWorkWith";
            public const string UseInReport = "UseInReport";
            public const string UseInExport = "UseInExport";
            public const string DatePicker = "datePicker";
            public const string DisplayFlat = "displayFlat";
            public const string ReportWidth = "ReportWidth";
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";
            public const string ShowInExtraSmall = "showInExtraSmall";
            public const string ShowInSmall = "showInSmall";
            public const string ShowInMedium = "showInMedium";
            public const string ShowInLarge = "showInLarge";
        }
        public static class VariableDefinition
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            /// <summary>
            /// onStartValue, onRefreshValue and onLoadValue reappear with identical text in
            /// VariableInFormSection.
            /// </summary>
            public const string OnStartValue = "onStartValue";
            public const string OnRefreshValue = "onRefreshValue";
            public const string OnLoadValue = "onLoadValue";
        }
        /// <summary>
        /// VariableInFormSection has no value, UseIn or ShowIn fields. It holds the three On…Value
        /// strings and the leftText, rightText and maxNumbersOfLines strings that Variable does
        /// not.
        /// </summary>
        public static class VariableInFormSection
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string Description = "description";
            public const string Visible = "visible";
            public const string ReadOnly = "readOnly";
            public const string InviteMessage = "inviteMessage";
            public const string Tooltip = "tooltip";
            public const string LeftText = "leftText";
            public const string RightText = "rightText";
            public const string ContextualHelpValue = "contextualHelpValue";
            public const string AlternateText = "alternateText";
            public const string Format = "format";
            public const string MaxNumbersOfLines = "maxNumbersOfLines";
            public const string OnStartValue = "onStartValue";
            public const string OnRefreshValue = "onRefreshValue";
            public const string OnLoadValue = "onLoadValue";
            public const string DatePicker = "datePicker";
            public const string DisplayFlat = "displayFlat";
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";

        }
        public static class WebComponent
        {
            public const string Name = "name";
            public const string Gxobject = "gxobject";
            public const string GxobjectReference = "gxobjectReference";
            public const string Layout = "layout";
            public const string Align = "align";
        }
        /// <summary>
        /// WorkWith has no titleAtt, icon or condition fields, unlike SubWorkWith.
        /// ConvertedFrom90InstanceName here holds the same capitalized text as
        /// EntityManager.ConvertedFrom90InstanceName.
        /// </summary>
        public static class WorkWith
        {
            public const string Name = "name";
            public const string Description = "description";
            public const string Caption = "caption";
            public const string EditMode = "EditMode";
            public const string LayoutObject = "LayoutObject";
            public const string LayoutObjectReference = "LayoutObjectReference";
            public const string MasterDetailLayoutObject = "MasterDetailLayoutObject";
            public const string MasterDetailLayoutObjectReference = "MasterDetailLayoutObjectReference";
            public const string ResponsiveLayoutObject = "ResponsiveLayoutObject";
            public const string ResponsiveLayoutObjectReference = "ResponsiveLayoutObjectReference";
            public const string MasterDetailResponsiveLayoutObject = "MasterDetailResponsiveLayoutObject";
            public const string MasterDetailResponsiveLayoutObjectReference = "MasterDetailResponsiveLayoutObjectReference";
            public const string AutomaticRefresh = "automaticRefresh";
            public const string Conditions = "conditions";
            public const string GenerateGridSettings = "generateGridSettings";
            public const string PageCount = "pageCount";
            public const string PersistSelectedRows = "persistSelectedRows";
            public const string HidePagingBarIfOnePage = "hidePagingBarIfOnePage";
            public const string UseBaseTrn = "useBaseTrn";
            public const string UseDefaultDataselectorIfAvailable = "UseDefaultDataselectorIfAvailable";
            public const string IncludeInMenu = "includeInMenu";
            public const string IsMain = "isMain";
            public const string ConvertedFrom90InstanceName = "ConvertedFrom90InstanceName";
            public const string NoResultsLabel = "noResultsLabel";
            public const string AllowGridViewPersistence = "allowGridViewPersistence";
        }
    }

}

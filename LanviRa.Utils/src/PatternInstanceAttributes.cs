/*
 * Defines the attribute-name strings for pattern-instance elements, with one nested static class
 * per element kind. Each nested class shares its name with a constant in PatternInstanceElements.
 * Most values are camelCase, and the same string often appears in many classes: responsiveSizes
 * and themeClass, for example, belong to several element kinds, so the enclosing class is what
 * tells a reader which element a name is listed for. A name that points at another object usually
 * comes as a pair: the plain name, and the same name with Reference appended.
 */
namespace LanviRa.Utils
{
    /// <summary>
    /// These are public const fields, so their values are compiled into every assembly that
    /// references them. Changing a value takes effect there only after those assemblies are
    /// rebuilt.
    /// </summary>
    public static class PatternInstanceAttributes
    {
        /// <summary>
        /// Argument and Arguments differ by one letter. The singular carries value, and the plural
        /// carries only hidden.
        /// </summary>
        public static class Argument
        {
            public const string Value = "value";
        }

        public static class Arguments
        {
            /// <summary>
            /// Arguments, Events, InOutParameters and Rules each define a single attribute with
            /// this same lowercase value.
            /// </summary>
            public const string Hidden = "hidden";
        }

        /// <summary>
        /// Many of these values recur unchanged in Variable and VariableInFormSection, including
        /// description, tooltip, format and themeClass.
        /// </summary>
        public static class Attribute
        {
            /// <summary>
            /// C# rejects a member with the same name as its enclosing type, so the underscore
            /// prefix lets the Attribute class hold the attribute and attributeReference values.
            /// </summary>
            public const string _Attribute = "attribute";
            /// <summary>
            /// The name-plus-Reference pairing recurs throughout, for example
            /// basedOn/basedOnReference, transaction/transactionReference,
            /// gxobject/gxobjectReference and SDT/SDTReference.
            /// </summary>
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
            public const string SelectedKey = "selectedKey";
            public const string DatePicker = "datePicker";
            public const string DisplayFlat = "displayFlat";
            public const string ReturnOnClick = "returnOnClick";
            /// <summary>
            /// This value and SelectedByDefault are PascalCase, unlike their camelCase neighbours.
            /// Attributes and Variable use identical strings, so any case-sensitive match has to
            /// keep the capitals.
            /// </summary>
            public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
            public const string SelectedByDefault = "SelectedByDefault";
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";
            public const string Display = "display";
            /// <summary>
            /// The four ShowIn names, from ExtraSmall to Large, recur with the same values in
            /// Variable and Action.
            /// </summary>
            public const string ShowInExtraSmall = "showInExtraSmall";
            public const string ShowInSmall = "showInSmall";
            public const string ShowInMedium = "showInMedium";
            public const string ShowInLarge = "showInLarge";
        }

        /// <summary>
        /// The plural Attributes holds paging, scroll and size names, not the per-item names found
        /// in Attribute.
        /// </summary>
        public static class Attributes
        {
            public const string Page = "page";
            public const string PagingMode = "pagingMode";
            public const string ScrollBar = "scrollBar";
            public const string PageOptions = "pageOptions";
            public const string CustomRender = "customRender";
            public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
            public const string Scroll = "scroll";
            public const string Height = "height";
            public const string Width = "width";
        }

        /// <summary>
        /// AttributesInFormSection and AttributesSection share no values. The first names
        /// descriptionsLayout and responsiveSizes; the second names type, layout and align.
        /// </summary>
        public static class AttributesInFormSection
        {
            public const string DescriptionsLayout = "descriptionsLayout";
            public const string ResponsiveSizes = "responsiveSizes";
        }

        public static class AttributesSection
        {
            public const string Type = "type";
            public const string Layout = "layout";
            public const string Align = "align";
        }

        /// <summary>
        /// BusinessComponentDefinition and SDTDefinition both use name and isCollection. They
        /// differ only in the object pair they name: transaction in one, SDT in the other.
        /// </summary>
        public static class BusinessComponentDefinition
        {
            public const string Name = "name";
            public const string Transaction = "transaction";
            public const string TransactionReference = "transactionReference";
            public const string IsCollection = "isCollection";
        }

        /// <summary>
        /// Column and ColumnFilter hold the same five values, as do Columns and ColumnsFilters.
        /// Editing one set without its twin makes the two sides diverge.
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

        /// <summary>
        /// Columns uses ControlName with a capital C, while Group and GroupFilters use controlName.
        /// Under ordinal comparison the two strings are not equal.
        /// </summary>
        public static class Columns
        {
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

        public static class DataSelector
        {
            public const string DataSelectorObject = "dataSelectorObject";
            public const string DataSelectorObjectReference = "dataSelectorObjectReference";
        }

        /// <summary>
        /// Event uses beginCode and endCode, while Action uses the capitalised, prefixed
        /// EventBeginCode and EventEndCode. The two sets are separate strings.
        /// </summary>
        public static class Event
        {
            public const string Name = "name";
            public const string Type = "type";
            public const string BeginCode = "beginCode";
            public const string EndCode = "endCode";
        }

        public static class Events
        {
            public const string Hidden = "hidden";
        }

        /// <summary>
        /// Filter includes four names with the genericFilter prefix and a
        /// summaryGenerator/summaryGeneratorReference pair. The names for individual filter fields
        /// live in FilterAttribute.
        /// </summary>
        public static class Filter
        {
            public const string DescriptionsLayout = "descriptionsLayout";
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
        /// FilterAttribute is the largest class here. Blank lines split it into groups:
        /// multiple-filter names, multiple-filter defaults, date-range names, numeric-range names,
        /// and then general names.
        /// </summary>
        public static class FilterAttribute
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string Description = "description";

            /// <summary>
            /// filterType and multipleFilterType are separate names. The combo group that follows
            /// uses the plural prefix multipleFilters, unlike multipleFilter.
            /// </summary>
            public const string FilterType = "filterType";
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

            /// <summary>
            /// The date-range and numeric-range groups run in parallel but are not identical.
            /// includeManualOption has no dateRange prefix, while its numeric twin is
            /// numericRangeIncludeManualOption, and dateRangeEmptyItem pairs with
            /// numericRangeIncludeEmptyItem.
            /// </summary>
            public const string DateRangeType = "dateRangeType";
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
            /// Only the numeric range defines slider minimum, maximum and step names.
            /// </summary>
            public const string NumericRangeSliderMinimum = "numericRangeSliderMinimum";
            public const string NumericRangeSliderMaximum = "numericRangeSliderMaximum";
            public const string NumericRangeSliderStep = "numericRangeSliderStep";
            public const string NumericRangeDefaultFrom = "numericRangeDefaultFrom";
            public const string NumericRangeDefaultTo = "numericRangeDefaultTo";

            /// <summary>
            /// From here on, the general names repeat values found in Attribute or
            /// VariableInFormSection, such as tooltip, leftText and maxNumbersOfLines.
            /// </summary>
            public const string Condition = "condition";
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
            /// <summary>
            /// dateTimeFilterGranularity appears in no other class.
            /// </summary>
            public const string DateTimeFilterGranularity = "dateTimeFilterGranularity";
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";
        }

        /// <summary>
        /// Group and GroupFilters hold identical values. So do LineSeparator and
        /// LineSeparatorFilters, Tab and TabFilter, and Tabs and TabsFilters.
        /// </summary>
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
        /// InOutParameter shares name, basedOn and basedOnReference with Variable and
        /// VariableDefinition, and adds type.
        /// </summary>
        public static class InOutParameter
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string Type = "type";
        }

        public static class InOutParameters
        {
            public const string Hidden = "hidden";
        }

        /// <summary>
        /// Theme and ThemeReference are capitalised, unlike the themeClass names elsewhere. They
        /// are the only Instance values that are not camelCase.
        /// </summary>
        public static class Instance
        {
            public const string AssociatedContext = "associatedContext";
            public const string WebFormDefaults = "webFormDefaults";
            public const string Theme = "Theme";
            public const string ThemeReference = "ThemeReference";
        }

        public static class LineSeparator
        {
            /// <summary>
            /// Id is capitalised, while the other LineSeparator values are camelCase.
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
        /// Modes values are PascalCase. As a result, Modes.AfterInsert (AfterInsert) and
        /// Transaction.AfterInsert (afterInsert) differ only in the case of their first letter.
        /// </summary>
        public static class Modes
        {
            public const string Insert = "Insert";
            public const string InsertCondition = "InsertCondition";
            public const string AfterInsert = "AfterInsert";
        }

        /// <summary>
        /// Order holds only name. OrderAttribute adds a single ascending name, whereas SimpleOrder
        /// spells out direction, defaultDirection and separate ascending and descending captions.
        /// </summary>
        public static class Order
        {
            public const string Name = "name";
        }

        public static class OrderAttribute
        {
            public const string Attribute = "attribute";
            public const string AttributeReference = "attributeReference";
            public const string Description = "description";
            public const string Ascending = "ascending";
        }

        /// <summary>
        /// PopOver and Link each name a target object through a Reference pair, plus a condition.
        /// </summary>
        public static class PopOver
        {
            public const string WebComponent = "webComponent";
            public const string WebComponentReference = "webComponentReference";
            public const string Condition = "condition";
        }

        /// <summary>
        /// Prompt mixes casing. LayoutObject, ResponsiveLayoutObject, their Reference forms and
        /// UseDefaultDataselectorIfAvailable are PascalCase; the rest are camelCase.
        /// </summary>
        public static class Prompt
        {
            public const string Name = "name";
            public const string Description = "description";
            public const string Caption = "caption";
            public const string LayoutObject = "LayoutObject";
            public const string LayoutObjectReference = "LayoutObjectReference";
            public const string ResponsiveLayoutObject = "ResponsiveLayoutObject";
            public const string ResponsiveLayoutObjectReference = "ResponsiveLayoutObjectReference";
            public const string AutomaticRefresh = "automaticRefresh";
            public const string Conditions = "conditions";
            public const string GenerateGridSettings = "generateGridSettings";
            public const string PageCount = "pageCount";
            public const string HidePagingBarIfOnePage = "hidePagingBarIfOnePage";
            public const string UseBaseTrn = "useBaseTrn";
            public const string UseDefaultDataselectorIfAvailable = "UseDefaultDataselectorIfAvailable";
            public const string IsMain = "isMain";
            public const string EntityManagerPatternInstanceName = "entityManagerPatternInstanceName";
            public const string NoResultsLabel = "noResultsLabel";
            public const string AllowGridViewPersistence = "allowGridViewPersistence";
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
            public const string SDT = "SDT";
            public const string SDTReference = "SDTReference";
            public const string IsCollection = "isCollection";
        }

        /// <summary>
        /// sdtItem has no Reference companion, unlike SDT in SDTDefinition.
        /// </summary>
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

        public static class SubWorkWith
        {
            /// <summary>
            /// The value ends in Reference although the member name does not, so this constant
            /// gives only the reference form of relatedTransaction.
            /// </summary>
            public const string RelatedTransaction = "relatedTransactionReference";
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

        /// <summary>
        /// Tabs and TabsFilters use the PascalCase values ControlName and Render.
        /// </summary>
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

        public static class Transaction
        {
            /// <summary>
            /// The Pty suffix is needed because C# rejects a member named Transaction inside a
            /// class of that name. The value is still plain transaction.
            /// </summary>
            public const string TransactionPty = "transaction";
            public const string TransactionReference = "transactionReference";
            public const string AfterInsert = "afterInsert";
            public const string AfterUpdate = "afterUpdate";
            public const string AfterDelete = "afterDelete";
        }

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
            public const string ReturnOnClick = "returnOnClick";
            public const string DatePicker = "datePicker";
            public const string DisplayFlat = "displayFlat";
            public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
            public const string SelectedByDefault = "SelectedByDefault";
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";
            public const string ShowInExtraSmall = "showInExtraSmall";
            public const string ShowInSmall = "showInSmall";
            public const string ShowInMedium = "showInMedium";
            public const string ShowInLarge = "showInLarge";
        }

        /// <summary>
        /// VariableDefinition's three value names, onStartValue, onRefreshValue and onLoadValue,
        /// are repeated by VariableInFormSection.
        /// </summary>
        public static class VariableDefinition
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string OnStartValue = "onStartValue";
            public const string OnRefreshValue = "onRefreshValue";
            public const string OnLoadValue = "onLoadValue";
        }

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

        /// <summary>
        /// WebComponent shares layout and align with AttributesSection, and the gxobject pair with
        /// Action.
        /// </summary>
        public static class WebComponent
        {
            public const string Name = "name";
            public const string Gxobject = "gxobject";
            public const string GxobjectReference = "gxobjectReference";
            public const string Layout = "layout";
            public const string Align = "align";
        }

        /// <summary>
        /// EditMode is the only WorkWith name. PatternPropertyConstants.EditModeValue holds strings
        /// named for edit modes.
        /// </summary>
        public static class WorkWith
        {
            public const string EditMode = "EditMode";

        }

        /// <summary>
        /// Action is the second-largest class. Beyond its name and image pairs, it covers popup
        /// size, row selection, confirmation, event code and the four ShowIn names.
        /// </summary>
        public static class Action
        {
            public const string Name = "name";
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
            public const string PopUpAutoresize = "popUpAutoresize";
            public const string PopUpHeight = "popUpHeight";
            public const string PopUpWidth = "popUpWidth";
            public const string ImageClass = "imageClass";
            public const string ColumnWidth = "columnWidth";
            public const string ButtonClass = "buttonClass";
            public const string RowSelection = "rowSelection";
            public const string ClearSelectionAfterActionExecution = "clearSelectionAfterActionExecution";
            public const string ErrorNotSelectedLines = "errorNotSelectedLines";
            public const string ErrorMessage = "errorMessage";
            public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
            public const string Confirm = "confirm";
            public const string ConfirmMessage = "confirmMessage";
            public const string EventBeginCode = "EventBeginCode";
            public const string EventEndCode = "EventEndCode";
            public const string RefreshGrid = "refreshGrid";
            public const string ShowInExtraSmall = "showInExtraSmall";
            public const string ShowInSmall = "showInSmall";
            public const string ShowInMedium = "showInMedium";
            public const string ShowInLarge = "showInLarge";
        }

        /// <summary>
        /// ActionGroup shares name and caption with Action and nothing else.
        /// </summary>
        public static class ActionGroup
        {
            public const string Name = "name";
            public const string Caption = "caption";
        }

        /// <summary>
        /// title and emptyStateText are used by no other class here.
        /// </summary>
        public static class AdvancedFilters
        {
            public const string Title = "title";
            public const string EmptyStateText = "emptyStateText";
        }
    }
}

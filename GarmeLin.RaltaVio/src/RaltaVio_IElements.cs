/*
 * Declares the contracts for elements of the prompt pattern's instance and settings trees, and two
 * tables of string names for the parts of those trees. IRaltaVioInstanceElement redeclares the
 * inherited Instance, Parent and Clone members with new so that they return RaltaVio types, and
 * IRaltaVioSettingsElement offers settings access with the same parent and clone walk.
 * InstanceAttributes groups, per element kind, the names of the attributes held on that element,
 * while InstanceChildren groups, per element kind, the names of its child elements. Nothing here
 * holds state or runs logic. Every name is a const, so its value is copied into each assembly that
 * uses it at build time, and a changed value only reaches those callers once they are rebuilt.
 */
using System;
using System.Windows.Forms;

using Artech.Common.Framework.Commands;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework;
using Artech.Common.Properties;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;

using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using LanviRa.Utils.PropertiesDefinition;
using System.Drawing;
using GarmeLin.RaltaVio;
using System.ComponentModel;

namespace GarmeLin.RaltaVio
{
    /// Prompt instances and settings

    #region Prompt Instances and settings

    /// <summary>
    ///A base interface that extends the common K2B instance element interface with RaltaVio specific features
    /// </summary>
    public interface IRaltaVioInstanceElement : GarmeLin.SELDAZO.Common.IK2BInstanceElement
    {
        /// <summary>
        /// Access to the RaltaVio instance
        /// </summary>
        new RaltaVioInstance Instance { get; }

        // Tree traversal
        /// <summary>
        /// The object's parent element
        /// </summary>
        new IRaltaVioInstanceElement Parent { get; }


        // Clone
        /// <summary>
        /// A deep clone method that returns an object that is a duplicate of the original
        /// </summary>
        /// <returns>The cloned object</returns>
        new IRaltaVioInstanceElement Clone();
    }

    /// <summary>
    /// Provides a common way to generically access the element's settings from IRaltaVioInstanceElement or IK2BExportSettingsElement objects
    /// </summary>
    public interface IRaltaVioSettingsElement
    {
        /// <summary>
        /// Access to the RaltaVio pattern settings
        /// </summary>
        RaltaVioSettings Settings { get; }

        /// <summary>
        /// The object's parent element
        /// </summary>
        IRaltaVioSettingsElement Parent { get; }

        // Clone
        /// <summary>
        /// A deep clone method that returns an object that is a duplicate of the original
        /// </summary>
        /// <returns>The cloned object</returns>
        IRaltaVioSettingsElement Clone();
    }

    #region Instances logical constants

    /// <summary>
    /// Defines the various instance attributes as clr strings for the RaltaVio pattern
    /// </summary>
    public static class InstanceAttributes
    {
        /// <summary>
        /// These strings are the attribute names stored in the pattern instance, so changing one
        /// breaks instances already saved with the old name.
        /// </summary>
        public static class Action
        {
            /// <summary>
            /// The plain 'name' string recurs on ActionGroup, Event, Order, Prompt, Variable,
            /// FilterAttribute, WebComponent and the definition classes, so the key alone never
            /// says which element kind it came from; only the element it sits on does.
            /// </summary>
            public const string Name = "name";
            /// <summary>
            /// Gxobject and GxobjectReference differ only by the Reference suffix, a pairing
            /// repeated for Image, DisabledImage and several classes below; the two halves are
            /// independent strings, so renaming one leaves its partner exactly as it was.
            /// </summary>
            public const string Gxobject = "gxobject";
            public const string GxobjectReference = "gxobjectReference";
            public const string Caption = "caption";
            /// <summary>
            /// 'image', 'imageReference', 'disabledImage' and 'disabledImageReference' give Action
            /// two separate name and Reference pairs, four distinct keys in all, none of them used
            /// by any other element kind.
            /// </summary>
            public const string Image = "image";
            public const string ImageReference = "imageReference";
            public const string DisabledImage = "disabledImage";
            public const string DisabledImageReference = "disabledImageReference";
            /// <summary>
            /// 'condition' is also the key Link, PopOver and FilterAttribute use for their own
            /// conditions, while Prompt has a different, plural key, 'conditions'.
            /// </summary>
            public const string Condition = "condition";
            /// <summary>
            /// 'tooltip' and 'alternateText' are the same strings used on Attribute, Variable and
            /// VariableInFormSection, and 'tooltip' also appears on FilterAttribute.
            /// </summary>
            public const string Tooltip = "tooltip";
            public const string AlternateText = "alternateText";
            public const string Target = "target";
            /// <summary>
            /// The three PopUp names are separate keys for autoresize, height and width; none
            /// matches the plain 'height' and 'width' keys that Attributes, Column and ColumnFilter
            /// use.
            /// </summary>
            public const string PopUpAutoresize = "popUpAutoresize";
            public const string PopUpHeight = "popUpHeight";
            public const string PopUpWidth = "popUpWidth";
            public const string ImageClass = "imageClass";
            public const string ColumnWidth = "columnWidth";
            /// <summary>
            /// 'imageClass', 'columnWidth' and 'buttonClass' appear only on Action; no other
            /// element kind has a key with any of these strings.
            /// </summary>
            public const string ButtonClass = "buttonClass";
            public const string RowSelection = "rowSelection";
            public const string ClearSelectionAfterActionExecution = "clearSelectionAfterActionExecution";
            /// <summary>
            /// 'errorNotSelectedLines' and 'errorMessage' are two distinct keys, and neither is
            /// reused by any other element kind.
            /// </summary>
            public const string ErrorNotSelectedLines = "errorNotSelectedLines";
            public const string ErrorMessage = "errorMessage";
            public const string ShowActionOnlyIfAvailable = "showActionOnlyIfAvailable";
            /// <summary>
            /// 'confirm' and 'confirmMessage' are likewise distinct keys found only on Action.
            /// </summary>
            public const string Confirm = "confirm";
            public const string ConfirmMessage = "confirmMessage";
            /// <summary>
            /// Unlike the other names here, these two start with a capital letter; the stored name
            /// must match this casing exactly.
            /// </summary>
            public const string EventBeginCode = "EventBeginCode";
            public const string EventEndCode = "EventEndCode";
            public const string RefreshGrid = "refreshGrid";
            /// <summary>
            /// The four ShowIn names, one for each of the four sizes their names give, are repeated
            /// with identical strings on Attribute and Variable, so changing one copy leaves the
            /// other two classes with the old value.
            /// </summary>
            public const string ShowInExtraSmall = "showInExtraSmall";
            public const string ShowInSmall = "showInSmall";
            public const string ShowInMedium = "showInMedium";
            public const string ShowInLarge = "showInLarge";
        }

        /// <summary>
        /// ActionGroup reuses Action's exact 'name' and 'caption' strings, so these keys by
        /// themselves do not distinguish a group from an action.
        /// </summary>
        public static class ActionGroup
        {
            public const string Name = "name";
            public const string Caption = "caption";
        }

        /// <summary>
        /// 'title' and 'emptyStateText' appear on no other element kind; Filter has its own
        /// 'summaryEmptyStateMessage', a different string.
        /// </summary>
        public static class AdvancedFilters
        {
            public const string Title = "title";
            public const string EmptyStateText = "emptyStateText";
        }

        /// <summary>
        /// Argument carries one key, 'value', and Variable also uses 'value' for a key of its own.
        /// </summary>
        public static class Argument
        {
            public const string Value = "value";
        }

        /// <summary>
        /// 'hidden' is the only key of Arguments and is shared, word for word, with Events,
        /// InOutParameters and Rules.
        /// </summary>
        public static class Arguments
        {
            public const string Hidden = "hidden";
        }

        /// <summary>
        /// Inside InstanceAttributes, the simple name Attribute refers to this nested class rather
        /// than to System.Attribute, so code written in that scope has to qualify the latter.
        /// </summary>
        public static class Attribute
        {
            /// <summary>
            /// Leading underscore keeps the member name from clashing with the enclosing class
            /// name; the stored name is plain "attribute".
            /// </summary>
            public const string _Attribute = "attribute";
            /// <summary>
            /// The underscore is part of the member name only; the stored string is
            /// 'attributeReference', the same one OrderAttribute and SimpleOrder use for their
            /// AttributeReference.
            /// </summary>
            public const string _AttributeReference = "attributeReference";
            /// <summary>
            /// 'description' is shared with FilterAttribute, OrderAttribute, Prompt, Tab,
            /// TabFilter, Variable and VariableInFormSection.
            /// </summary>
            public const string Description = "description";
            /// <summary>
            /// 'visible' is the same key on FilterAttribute, Variable and VariableInFormSection.
            /// </summary>
            public const string Visible = "visible";
            public const string Tooltip = "tooltip";
            /// <summary>
            /// LeftText, RightText and ContextualHelpValue recur with the same strings on
            /// FilterAttribute and VariableInFormSection; Variable has ContextualHelpValue but no
            /// left or right text key.
            /// </summary>
            public const string LeftText = "leftText";
            public const string RightText = "rightText";
            public const string ContextualHelpValue = "contextualHelpValue";
            /// <summary>
            /// 'format' and 'horizontalAlignment' are shared with Variable; VariableInFormSection
            /// has 'format' but no alignment key.
            /// </summary>
            public const string Format = "format";
            public const string AlternateText = "alternateText";
            public const string HorizontalAlignment = "horizontalAlignment";
            public const string Autolink = "autolink";
            public const string AutomaticSummaryPopOver = "automaticSummaryPopOver";
            /// <summary>
            /// 'selectedKey', 'autolink' and 'automaticSummaryPopOver' appear only on Attribute.
            /// </summary>
            public const string SelectedKey = "selectedKey";
            public const string DatePicker = "datePicker";
            /// <summary>
            /// String and string are the same System.String type, so the mixed spelling changes
            /// nothing; 'displayFlat' and 'datePicker' are repeated on FilterAttribute, Variable
            /// and VariableInFormSection.
            /// </summary>
            public const String DisplayFlat = "displayFlat";
            /// <summary>
            /// 'returnOnClick' is shared only with Variable.
            /// </summary>
            public const string ReturnOnClick = "returnOnClick";
            /// <summary>
            /// Capitalised unlike its neighbours; the stored name must keep this exact casing.
            /// </summary>
            public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
            /// <summary>
            /// 'SelectedByDefault' is capitalised as well and appears with the same casing on
            /// Variable.
            /// </summary>
            public const string SelectedByDefault = "SelectedByDefault";
            /// <summary>
            /// 'themeClass' and 'descriptionThemeClass' are the same strings on FilterAttribute,
            /// Variable and VariableInFormSection, while Columns, Group and their filter twins use
            /// 'themeClass' alone.
            /// </summary>
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";
            /// <summary>
            /// 'display' is a separate key from 'displayFlat' and exists only on Attribute.
            /// </summary>
            public const string Display = "display";
            public const string ShowInExtraSmall = "showInExtraSmall";
            public const string ShowInSmall = "showInSmall";
            public const string ShowInMedium = "showInMedium";
            public const string ShowInLarge = "showInLarge";
        }

        /// <summary>
        /// Attributes, with an s, is a separate class from Attribute; its
        /// 'AllowRuntimeColumnSelection' is the same capitalised string Attribute and Variable use,
        /// so the block and its entries share that key.
        /// </summary>
        public static class Attributes
        {
            /// <summary>
            /// 'page', 'pagingMode', 'scrollBar', 'pageOptions', 'customRender' and 'scroll' appear
            /// on no other element kind, and Prompt's 'pageCount' is a different key.
            /// </summary>
            public const string Page = "page";
            public const string PagingMode = "pagingMode";
            public const string ScrollBar = "scrollBar";
            public const string PageOptions = "pageOptions";
            public const string CustomRender = "customRender";
            public const string AllowRuntimeColumnSelection = "AllowRuntimeColumnSelection";
            public const string Scroll = "scroll";
            /// <summary>
            /// 'height' and 'width' are the same strings Column and ColumnFilter use.
            /// </summary>
            public const string Height = "height";
            public const string Width = "width";
        }

        /// <summary>
        /// Attribute names for the attributes block within the form section.
        /// </summary>
        public static class AttributesInFormSection
        {
            /// <summary>
            /// 'descriptionsLayout' is shared with Filter, and 'responsiveSizes' recurs on Column,
            /// Columns, Filter, Group, LineSeparator, Tab and their filter twins, though not on
            /// Tabs or TabsFilters.
            /// </summary>
            public const string DescriptionsLayout = "descriptionsLayout";
            public const string ResponsiveSizes = "responsiveSizes";
        }

        public static class AttributesSection
        {
            /// <summary>
            /// 'type' is also the key on Event and InOutParameter, and 'layout' and 'align' are
            /// repeated on WebComponent; String is again the same type as string.
            /// </summary>
            public const String Type = "type";
            public const string Layout = "layout";
            public const string Align = "align";
        }

        /// <summary>
        /// 'isCollection' is shared with SDTDefinition and SDTItemDefinition, and 'transaction' and
        /// 'transactionReference' are the same strings as Transaction's underscored members.
        /// </summary>
        public static class BusinessComponentDefinition
        {
            public const string Name = "name";
            public const string Transaction = "transaction";
            public const string TransactionReference = "transactionReference";
            public const string IsCollection = "isCollection";
        }
        /// <summary>
        /// Column and ColumnFilter use the same names because the filter layout mirrors the form
        /// layout.
        /// </summary>
        public static class Column
        {
            public const string ResponsiveSizes = "responsiveSizes";
            /// <summary>
            /// 'verticalAlign' appears only on Column and ColumnFilter, while 'align' also appears
            /// on AttributesSection and WebComponent.
            /// </summary>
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
            /// Stored with a capital C here, while Group uses "controlName"; each is matched
            /// exactly.
            /// </summary>
            public const string ControlName = "ControlName";
            /// <summary>
            /// Columns has its own 'responsiveSizes' and 'themeClass', apart from the
            /// 'responsiveSizes' on Column, the name InstanceChildren gives its children.
            /// </summary>
            public const string ResponsiveSizes = "responsiveSizes";
            public const string ThemeClass = "themeClass";
        }

        public static class ColumnsFilters
        {
            /// <summary>
            /// ColumnsFilters repeats Columns key for key, including the capitalised 'ControlName'.
            /// </summary>
            public const string ControlName = "ControlName";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string ThemeClass = "themeClass";
        }

        /// <summary>
        /// The selector object name and its Reference partner follow the same pairing as Action's
        /// Gxobject, and InstanceChildren lists 'arguments' as the data selector's child.
        /// </summary>
        public static class DataSelector
        {
            public const string DataSelectorObject = "dataSelectorObject";
            public const string DataSelectorObjectReference = "dataSelectorObjectReference";
        }

        /// <summary>
        /// Event's 'beginCode' and 'endCode' are lower case and carry no Event prefix, so they are
        /// different strings from Action's 'EventBeginCode' and 'EventEndCode'.
        /// </summary>
        public static class Event
        {
            public const string Name = "name";
            public const string Type = "type";
            public const string BeginCode = "beginCode";
            public const string EndCode = "endCode";
        }

        /// <summary>
        /// Events has only the 'hidden' key; InstanceChildren lists 'eventOrSub' as its only child
        /// name.
        /// </summary>
        public static class Events
        {
            public const string Hidden = "hidden";
        }

        /// <summary>
        /// 'summaryGenerator' and 'summaryGeneratorReference' form another name and Reference pair.
        /// </summary>
        public static class Filter
        {
            public const string DescriptionsLayout = "descriptionsLayout";
            public const string SummaryGenerator = "summaryGenerator";
            public const string SummaryGeneratorReference = "summaryGeneratorReference";
            public const string SummaryEmptyStateMessage = "summaryEmptyStateMessage";
            public const string ResponsiveSizes = "responsiveSizes";
            /// <summary>
            /// The three GenericFilter names keep that prefix throughout, while
            /// 'includeCleanFiltersAction' and 'includeGenericFilter' start with 'include'; all
            /// five appear only on Filter.
            /// </summary>
            public const string IncludeCleanFiltersAction = "includeCleanFiltersAction";
            public const string IncludeGenericFilter = "includeGenericFilter";
            public const string GenericFilterCondition = "genericFilterCondition";
            public const string GenericFilterInviteMessage = "genericFilterInviteMessage";
            public const string GenericFilterSaveState = "genericFilterSaveState";
        }

        /// <summary>
        /// FilterAttribute has the most keys of any element kind here, most of them grouped by the
        /// MultipleFilter, DateRange and NumericRange prefixes.
        /// </summary>
        public static class FilterAttribute
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string Description = "description";
            public const string FilterType = "filterType";
            public const string MultipleFilterType = "multipleFilterType";
            /// <summary>
            /// The summary, no-items label and Combo names use plural 'multipleFilters', while the
            /// type and default names use singular 'multipleFilter'; each string keeps its own
            /// form.
            /// </summary>
            public const string MultipleFiltersComboSummaryMaxVisibleItems = "multipleFiltersComboSummaryMaxVisibleItems"; 
            public const string MultipleFiltersNoItemsSelectedLabel = "multipleFiltersNoItemsSelectedLabel";
            public const string MultipleFiltersComboAllowSearchInList = "multipleFiltersComboAllowSearchInList";
            public const string MultipleFiltersComboSearchInListCondition = "multipleFiltersComboSearchInListCondition";
            public const string MultipleFiltersComboSearchInListInviteMessage = "multipleFiltersComboSearchInListInviteMessage";
            public const string MultipleFiltersComboGenerateClearSelectionAction = "multipleFiltersComboGenerateClearSelectionAction";
            /// <summary>
            /// 'multipleFilterDefaultValue' and the provider pair are separate keys for a default,
            /// one holding a value and one an object name with its Reference.
            /// </summary>
            public const string MultipleFilterDefaultValue = "multipleFilterDefaultValue";
            public const string MultipleFilterDefaultProvider = "multipleFilterDefaultProvider";
            public const string MultipleFilterDefaultProviderReference = "multipleFilterDefaultProviderReference";
            public const string DateRangeType = "dateRangeType";
            /// <summary>
            /// 'includeManualOption' has no DateRange prefix, unlike its neighbours, and differs
            /// from the numeric 'numericRangeIncludeManualOption'.
            /// </summary>
            public const string IncludeManualOption = "includeManualOption";
            /// <summary>
            /// The date empty item key is 'dateRangeEmptyItem' while the numeric one is
            /// 'numericRangeIncludeEmptyItem', so the two range kinds do not share one naming
            /// pattern.
            /// </summary>
            public const string DateRangeEmptyItem = "dateRangeEmptyItem";
            public const string DateRangeEmptyItemText = "dateRangeEmptyItemText";
            public const string DateRangeManualInputType = "dateRangeManualInputType";
            /// <summary>
            /// The date defaults are 'dateRangeDefaultDateFrom' and 'dateRangeDefaultDateTo', while
            /// the numeric ones drop the second word: 'numericRangeDefaultFrom' and
            /// 'numericRangeDefaultTo'.
            /// </summary>
            public const string DateRangeDefaultDateFrom = "dateRangeDefaultDateFrom";
            public const string DateRangeDefaultDateTo = "dateRangeDefaultDateTo";
            public const string NumericRangeType = "numericRangeType";
            /// <summary>
            /// 'numericRangeSetProvider' and its Reference form a pair with no DateRange
            /// counterpart.
            /// </summary>
            public const string NumericRangeSetProvider = "numericRangeSetProvider";
            public const string NumericRangeSetProviderReference = "numericRangeSetProviderReference";
            public const string NumericRangeIncludeManualOption = "numericRangeIncludeManualOption";
            public const string NumericRangeIncludeEmptyItem = "numericRangeIncludeEmptyItem";
            public const string NumericRangeEmptyItemText = "numericRangeEmptyItemText";
            public const string NumericRangeManualInputType = "numericRangeManualInputType";
            /// <summary>
            /// The slider minimum, maximum and step keys exist only for the numeric range;
            /// DateRange has no slider names.
            /// </summary>
            public const string NumericRangeSliderMinimum = "numericRangeSliderMinimum";
            public const string NumericRangeSliderMaximum = "numericRangeSliderMaximum";
            public const string NumericRangeSliderStep = "numericRangeSliderStep";
            public const string NumericRangeDefaultFrom = "numericRangeDefaultFrom";
            public const string NumericRangeDefaultTo = "numericRangeDefaultTo";
            /// <summary>
            /// Several keys from here on, such as 'visible', 'readOnly', 'inviteMessage' and
            /// 'tooltip', are the same strings Variable and VariableInFormSection use.
            /// </summary>
            public const string Condition = "condition";
            public const string Visible = "visible";
            public const string ReadOnly = "readOnly";
            public const string InviteMessage = "inviteMessage";
            public const string Tooltip = "tooltip";
            public const string LeftText = "leftText";
            public const string RightText = "rightText";
            public const string ContextualHelpValue = "contextualHelpValue";
            /// <summary>
            /// 'maxNumbersOfLines' is shared only with VariableInFormSection.
            /// </summary>
            public const string MaxNumbersOfLines = "maxNumbersOfLines";
            /// <summary>
            /// 'default', 'allValue' and 'saveState' are plain words found only here, and Filter's
            /// 'genericFilterSaveState' is a separate key.
            /// </summary>
            public const string Default = "default";
            public const string AllValue = "allValue";
            public const string SaveState = "saveState";
            public const string DatePicker = "datePicker";
            public const String DisplayFlat = "displayFlat";
            /// <summary>
            /// 'dateTimeFilterGranularity' is declared with String, the same type as string, and
            /// appears only on FilterAttribute.
            /// </summary>
            public const String DateTimeFilterGranularity = "dateTimeFilterGranularity";
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";
        }
        public static class Group
        {
            public const string ControlName = "controlName";
            /// <summary>
            /// 'caption' is shared with Action, ActionGroup, GroupFilters and Prompt.
            /// </summary>
            public const string Caption = "caption";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string ThemeClass = "themeClass";
        }

        /// <summary>
        /// GroupFilters mirrors Group key for key, including the lower-case 'controlName'.
        /// </summary>
        public static class GroupFilters
        {
            public const string ControlName = "controlName";
            public const string Caption = "caption";
            public const string ResponsiveSizes = "responsiveSizes";
            public const string ThemeClass = "themeClass";
        }

        /// <summary>
        /// 'type' here is the same string AttributesSection and Event use, and 'basedOn' and
        /// 'basedOnReference' recur on FilterAttribute and the three variable kinds.
        /// </summary>
        public static class InOutParameter
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string Type = "type";
        }

        /// <summary>
        /// InOutParameters, the container, has only 'hidden'; InstanceChildren lists 'parameter' as
        /// its only child name.
        /// </summary>
        public static class InOutParameters
        {
            public const string Hidden = "hidden";
        }

        /// <summary>
        /// Attribute names that sit on the instance root rather than on the prompt element.
        /// </summary>
        public static class Instance
        {
            /// <summary>
            /// 'associatedContext' and 'webFormDefaults' are lower case, but 'Theme' and
            /// 'ThemeReference' begin with a capital letter; each keeps its own casing.
            /// </summary>
            public const string AssociatedContext = "associatedContext";
            /// <summary>
            /// Holds the value produced by the web form defaults resolver.
            /// </summary>
            public const string WebFormDefaults = "webFormDefaults";
            public const string Theme = "Theme";
            public const string ThemeReference = "ThemeReference";
        }

        /// <summary>
        /// 'Id' is capitalised while its neighbours are not, and LineSeparatorFilters uses the same
        /// 'Id'.
        /// </summary>
        public static class LineSeparator
        {
            public const string Id = "Id";
            public const string Label = "label";
            public const string Collapsed = "collapsed";
            public const string ResponsiveSizes = "responsiveSizes";
            /// <summary>
            /// 'labelThemeClass' and 'sectionThemeClass' exist only on the two line separator
            /// kinds.
            /// </summary>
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

        /// <summary>
        /// 'webpanel' and 'webpanelReference' form a pair, and 'condition' is the same string
        /// Action and PopOver use.
        /// </summary>
        public static class Link
        {
            public const string Webpanel = "webpanel";
            public const string WebpanelReference = "webpanelReference";
            public const string Condition = "condition";
        }

        /// <summary>
        /// All three Modes names begin with a capital letter, so 'AfterInsert' here differs from
        /// Transaction's 'afterInsert' by its first letter.
        /// </summary>
        public static class Modes
        {
            public const string Insert = "Insert";
            public const string InsertCondition = "InsertCondition";
            public const string AfterInsert = "AfterInsert";
        }

        /// <summary>
        /// Order has a single 'name' key; InstanceChildren lists 'attribute' as its child.
        /// </summary>
        public static class Order
        {
            public const string Name = "name";
        }

        /// <summary>
        /// OrderAttribute's 'attribute' and 'attributeReference' are the same strings Attribute
        /// keeps under its underscored members, and 'ascending' is distinct from SimpleOrder's
        /// 'direction'.
        /// </summary>
        public static class OrderAttribute
        {
            public const string Attribute = "attribute";
            public const string AttributeReference = "attributeReference";
            public const string Description = "description";
            public const string Ascending = "ascending";
        }

        /// <summary>
        /// 'webComponent' and 'webComponentReference' form a pair; 'webComponent' is also the child
        /// name FormSection lists in InstanceChildren.
        /// </summary>
        public static class PopOver
        {
            public const string WebComponent = "webComponent";
            public const string WebComponentReference = "webComponentReference";
            public const string Condition = "condition";
        }

        public static class Prompt
        {
            /// <summary>
            /// 'name', 'description' and 'caption' are the same strings that appear on many other
            /// element kinds.
            /// </summary>
            public const string Name = "name";
            public const string Description = "description";
            public const string Caption = "caption";
            /// <summary>
            /// The reference entries hold the resolved object link next to the plain name.
            /// </summary>
            public const string LayoutObject = "LayoutObject";
            public const string LayoutObjectReference = "LayoutObjectReference";
            /// <summary>
            /// Default comes from the responsive layout resolver, based on the design system
            /// family.
            /// </summary>
            public const string ResponsiveLayoutObject = "ResponsiveLayoutObject";
            public const string ResponsiveLayoutObjectReference = "ResponsiveLayoutObjectReference";
            /// <summary>
            /// 'automaticRefresh', 'conditions', 'generateGridSettings', 'pageCount' and
            /// 'hidePagingBarIfOnePage' appear only on Prompt.
            /// </summary>
            public const string AutomaticRefresh = "automaticRefresh";
            public const string Conditions = "conditions";
            public const string GenerateGridSettings = "generateGridSettings";
            public const string PageCount = "pageCount";
            public const string HidePagingBarIfOnePage = "hidePagingBarIfOnePage";
            public const string UseBaseTrn = "useBaseTrn";
            /// <summary>
            /// Capitalised unlike the other prompt attributes; must match as stored.
            /// </summary>
            public const string UseDefaultDataselectorIfAvailable = "UseDefaultDataselectorIfAvailable";
            /// <summary>
            /// 'isMain', 'entityManagerPatternInstanceName', 'noResultsLabel' and
            /// 'allowGridViewPersistence' appear on no other element kind.
            /// </summary>
            public const string IsMain = "isMain";
            public const string EntityManagerPatternInstanceName = "entityManagerPatternInstanceName";
            public const string NoResultsLabel = "noResultsLabel";
            public const string AllowGridViewPersistence = "allowGridViewPersistence";
        }

        /// <summary>
        /// 'prompt' and 'promptReference' form a pair; 'prompt' is also the child name
        /// InstanceChildren lists under FilterAttribute, Transaction and the variable kinds.
        /// </summary>
        public static class PromptInItem
        {
            public const string Prompt = "prompt";
            public const string PromptReference = "promptReference";
        }

        /// <summary>
        /// Rule has one key, 'code', and Rules only 'hidden'; InstanceChildren lists 'rule' as the
        /// child name under Rules.
        /// </summary>
        public static class Rule
        {
            public const string Code = "code";
        }

        public static class Rules
        {
            public const string Hidden = "hidden";
        }

        /// <summary>
        /// 'SDT' and 'SDTReference' are all capitals, unlike the lower-case 'sdt' child name in
        /// VariablesDefinition.
        /// </summary>
        public static class SDTDefinition
        {
            public const string Name = "name";
            public const string SDT = "SDT";
            public const string SDTReference = "SDTReference";
            public const string IsCollection = "isCollection";
        }

        /// <summary>
        /// SDTItemDefinition has 'sdtItem' but no Reference partner, unlike the SDT, transaction
        /// and basedOn pairs.
        /// </summary>
        public static class SDTItemDefinition
        {
            public const string Name = "name";
            public const string SdtItem = "sdtItem";
            public const string IsCollection = "isCollection";
        }

        /// <summary>
        /// SimpleOrder shares 'attribute' and 'attributeReference' with OrderAttribute, but has
        /// 'direction', 'defaultDirection' and two caption keys instead of OrderAttribute's
        /// 'ascending'.
        /// </summary>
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
        /// Tab and TabFilter share 'description' and 'responsiveSizes', while Tabs and TabsFilters
        /// use 'ControlName' and 'Render', both capitalised.
        /// </summary>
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

        public static class Transaction
        {
            /// <summary>
            /// Leading underscore avoids clashing with the enclosing class name.
            /// </summary>
            public const string _Transaction = "transaction";
            public const string _TransactionReference = "transactionReference";
            /// <summary>
            /// The three after keys are lower case; only 'afterInsert' has a counterpart in Modes,
            /// and that one is capitalised.
            /// </summary>
            public const string AfterInsert = "afterInsert";
            public const string AfterUpdate = "afterUpdate";
            public const string AfterDelete = "afterDelete";
        }

        /// <summary>
        /// Variable shares most of its keys with Attribute, including the four ShowIn names and the
        /// capitalised 'AllowRuntimeColumnSelection' and 'SelectedByDefault'.
        /// </summary>
        public static class Variable
        {
            public const string Name = "name";
            public const string BasedOn = "basedOn";
            public const string BasedOnReference = "basedOnReference";
            public const string Description = "description";
            public const string Visible = "visible";
            /// <summary>
            /// 'readOnly' and 'inviteMessage' are absent from Attribute but present on
            /// FilterAttribute and VariableInFormSection.
            /// </summary>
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
            public const String DisplayFlat = "displayFlat";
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
        /// 'onStartValue', 'onRefreshValue' and 'onLoadValue' are shared with
        /// VariableInFormSection.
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

        /// <summary>
        /// VariableInFormSection combines keys also found on Attribute, FilterAttribute and
        /// VariableDefinition, such as 'leftText', 'maxNumbersOfLines' and the three on-value keys.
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
            public const String DisplayFlat = "displayFlat";
            public const string ThemeClass = "themeClass";
            public const string DescriptionThemeClass = "descriptionThemeClass";
        }

        /// <summary>
        /// 'gxobject' and 'gxobjectReference' are the same pair Action uses, and 'layout' and
        /// 'align' match AttributesSection.
        /// </summary>
        public static class WebComponent
        {
            public const string Name = "name";
            public const string Gxobject = "gxobject";
            public const string GxobjectReference = "gxobjectReference";
            public const string Layout = "layout";
            public const string Align = "align";
        }
    }

    /// <summary>
    /// Defines the various instance children as clr strings for the RaltaVio pattern
    /// </summary>
    public static class InstanceChildren
    {
        /// <summary>
        /// These strings are the child element names in the instance tree; they must match the
        /// pattern definition exactly.
        /// </summary>
        public static class Action
        {
            /// <summary>
            /// 'arguments' is the child name on Action, DataSelector, Link, PopOver, PromptInItem
            /// and WebComponent, and Arguments lists 'argument' as the name of each entry under it.
            /// </summary>
            public const string Arguments = "arguments";
        }

        /// <summary>
        /// ActionGroup lists only 'action', while Actions lists both 'action' and 'actionGroup'; no
        /// 'actionGroup' name appears under ActionGroup.
        /// </summary>
        public static class ActionGroup
        {
            public const string Action = "action";
        }

        public static class Actions
        {
            public const string Action = "action";
            public const string ActionGroup = "actionGroup";
        }

        /// <summary>
        /// AdvancedFilters lists only 'filterAttribute' children, none of the layout containers
        /// Filter lists.
        /// </summary>
        public static class AdvancedFilters
        {
            public const string FilterAttribute = "filterAttribute";
        }

        public static class Arguments
        {
            public const string Argument = "argument";
        }

        /// <summary>
        /// Attribute lists 'link', 'popOver' and 'controlInfo', and Variable and
        /// VariableInFormSection list the same three plus 'prompt'.
        /// </summary>
        public static class Attribute
        {
            public const string Link = "link";
            public const string PopOver = "popOver";
            public const string ControlInfo = "controlInfo";
        }

        /// <summary>
        /// Attributes lists 'attribute' and 'variable'; the same 'attributes' child name appears
        /// under AttributesSection, FixedData and Prompt.
        /// </summary>
        public static class Attributes
        {
            public const string Attribute = "attribute";
            public const string Variable = "variable";
        }

        /// <summary>
        /// AttributesInFormSection, Column, Group, LineSeparator and Tab list the same six child
        /// names, so each container kind is named as a possible child of the others.
        /// </summary>
        public static class AttributesInFormSection
        {
            public const string Attribute = "attribute";
            public const string Variable = "variable";
            public const string LineSeparator = "lineSeparator";
            /// <summary>
            /// Container children are capitalised ("Group", "Columns", "Tabs") while leaf children
            /// are lower case; both forms are matched exactly.
            /// </summary>
            public const string Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
        }

        public static class AttributesSection
        {
            public const string Attributes = "attributes";
        }

        /// <summary>
        /// Group and LineSeparator reach those six names through underscored members whose values
        /// are still 'Group' and 'lineSeparator'.
        /// </summary>
        public static class Column
        {
            public const string Attribute = "attribute";
            public const string Variable = "variable";
            public const string LineSeparator = "lineSeparator";
            public const string Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
        }

        /// <summary>
        /// The filter-side containers list 'filterAttribute' in place of 'attribute' and
        /// 'variable', but keep 'lineSeparator', 'Group', 'Columns' and 'Tabs', the very strings
        /// used on the form side.
        /// </summary>
        public static class ColumnFilter
        {
            public const string FilterAttribute = "filterAttribute";
            public const string LineSeparator = "lineSeparator";
            public const string Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
        }

        /// <summary>
        /// 'Column' and 'Tab' are capitalised, matching the capitalised 'Columns' and 'Tabs' names
        /// they are listed under.
        /// </summary>
        public static class Columns
        {
            public const string Column = "Column";
        }
        
        /// <summary>
        /// ColumnsFilters also uses 'Column', so a filter column and a form column share one child
        /// name.
        /// </summary>
        public static class ColumnsFilters
        {
            public const string Column = "Column";
        }
        
        public static class DataSelector
        {
            public const string Arguments = "arguments";
        }

        /// <summary>
        /// 'eventOrSub' is the only child name listed for Events.
        /// </summary>
        public static class Events
        {
            public const string EventOrSub = "eventOrSub";
        }

        /// <summary>
        /// Filter lists the filter-side children plus 'AdvancedFilters', the one capitalised name
        /// here that is not shared with the other filter containers.
        /// </summary>
        public static class Filter
        {
            public const string FilterAttribute = "filterAttribute";
            public const string LineSeparator = "lineSeparator";
            public const string Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
            public const string AdvancedFilters = "AdvancedFilters";
        }

        /// <summary>
        /// FilterAttribute lists 'controlInfo' and 'prompt' but not 'link' or 'popOver'.
        /// </summary>
        public static class FilterAttribute
        {
            public const string ControlInfo = "controlInfo";
            public const string Prompt = "prompt";
        }

        /// <summary>
        /// FixedData has a single 'attributes' child, the same string Prompt lists directly.
        /// </summary>
        public static class FixedData
        {
            public const string Attributes = "attributes";
        }

        /// <summary>
        /// FormSection lists 'webComponent' and 'attributesSection', and AttributesSection in turn
        /// lists 'attributes'.
        /// </summary>
        public static class FormSection
        {
            public const string WebComponent = "webComponent";
            public const string AttributesSection = "attributesSection";
        }

        public static class Group
        {
            public const string Attribute = "attribute";
            public const string Variable = "variable";
            public const string LineSeparator = "lineSeparator";
            /// <summary>
            /// Underscore avoids a clash with the enclosing Group class; the stored name is
            /// "Group".
            /// </summary>
            public const string _Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
        }

        /// <summary>
        /// GroupFilters matches the other filter-side containers name for name.
        /// </summary>
        public static class GroupFilters
        {
            public const string FilterAttribute = "filterAttribute";
            public const string LineSeparator = "lineSeparator";
            public const string Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
        }

        public static class InOutParameters
        {
            public const string Parameter = "parameter";
        }

        /// <summary>
        /// 'transaction' is the instance's only listed child, and Transaction in turn lists
        /// 'prompt', so the names run instance, transaction, prompt.
        /// </summary>
        public static class Instance
        {
            public const string Transaction = "transaction";
        }

        public static class LineSeparator
        {
            public const string Attribute = "attribute";
            public const string Variable = "variable";
            /// <summary>
            /// Underscore avoids a clash with the enclosing class; a line separator may nest
            /// further separators.
            /// </summary>
            public const string _LineSeparator = "lineSeparator";
            public const string Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
        }
        public static class LineSeparatorFilters
        {
            /// <summary>
            /// LineSeparatorFilters, like Filter, uses 'lineSeparator', so separator children share
            /// one name on both sides.
            /// </summary>
            public const string FilterAttribute = "filterAttribute";
            public const string LineSeparator = "lineSeparator";
            public const string Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
        }

        public static class Link
        {
            public const string Arguments = "arguments";
        }

        /// <summary>
        /// Order lists 'attribute', the same child string Attributes and the form containers use.
        /// </summary>
        public static class Order
        {
            public const string Attribute = "attribute";
        }

        /// <summary>
        /// Orders lists both 'simpleOrder' and 'order' as child names.
        /// </summary>
        public static class Orders
        {
            public const string SimpleOrder = "simpleOrder";
            public const string Order = "order";
        }

        public static class PopOver
        {
            public const string Arguments = "arguments";
        }

        /// <summary>
        /// Direct children of the prompt element.
        /// </summary>
        public static class Prompt
        {
            /// <summary>
            /// The prompt's children are all lower case, including 'modes', though the keys of
            /// InstanceAttributes.Modes are capitalised; 'attributes' here is the same name
            /// FixedData and AttributesSection use.
            /// </summary>
            public const string Modes = "modes";
            public const string Parameters = "parameters";
            public const string FixedData = "fixedData";
            public const string Attributes = "attributes";
            public const string Filter = "filter";
            public const string Orders = "orders";
            public const string Actions = "actions";
            public const string Variables = "variables";
            public const string Rules = "rules";
            public const string Events = "events";
            public const string FormSection = "formSection";
            public const string DataSelector = "dataSelector";
        }

        public static class PromptInItem
        {
            public const string Arguments = "arguments";
        }

        public static class Rules
        {
            /// <summary>
            /// 'rule' is the only child name listed for Rules.
            /// </summary>
            public const string Rule = "rule";
        }

        /// <summary>
        /// Tab and TabFilter list the same names as Column and ColumnFilter respectively.
        /// </summary>
        public static class Tab
        {
            public const string Attribute = "attribute";
            public const string Variable = "variable";
            public const string LineSeparator = "lineSeparator";
            public const string Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
        }

        public static class TabFilter
        {
            public const string FilterAttribute = "filterAttribute";
            public const string LineSeparator = "lineSeparator";
            public const string Group = "Group";
            public const string Columns = "Columns";
            public const string Tabs = "Tabs";
        }
        public static class Tabs
        {
            public const string Tab = "Tab";
        }

        public static class TabsFilters
        {
            public const string Tab = "Tab";
        }

        public static class Transaction
        {
            public const string Prompt = "prompt";
        }

        /// <summary>
        /// 'prompt' here is the same child string FilterAttribute lists, so both variable kinds and
        /// filter attributes name a prompt child.
        /// </summary>
        public static class Variable
        {
            public const string Link = "link";
            public const string PopOver = "popOver";
            public const string ControlInfo = "controlInfo";
            public const string Prompt = "prompt";
        }

        public static class VariableInFormSection
        {
            /// <summary>
            /// VariableInFormSection lists the same four child names as Variable.
            /// </summary>
            public const string Link = "link";
            public const string PopOver = "popOver";
            public const string ControlInfo = "controlInfo";
            public const string Prompt = "prompt";
        }

        /// <summary>
        /// VariablesDefinition lists four kinds of entry, 'variable', 'sdt', 'businessComponent'
        /// and 'sdtItem', each lower case.
        /// </summary>
        public static class VariablesDefinition
        {
            public const string Variable = "variable";
            public const string Sdt = "sdt";
            public const string BusinessComponent = "businessComponent";
            public const string SdtItem = "sdtItem";
        }

        /// <summary>
        /// WebComponent lists 'arguments', the same child name as Action, Link and PopOver.
        /// </summary>
        public static class WebComponent
        {
            public const string Arguments = "arguments";
        }
    }
    #endregion
    #endregion
}

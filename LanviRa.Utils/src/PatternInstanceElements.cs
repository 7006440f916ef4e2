/*
 * Names the pattern-instance element kinds as public string constants, each value spelled exactly
 * like its member name, in PascalCase. PatternInstanceAttributes nests a class named after many of
 * these constants; for example, its Filter class holds the attribute names that sit beside the
 * Filter constant here. A change to a value here does not change those class names, so the two can
 * drift apart.
 */
namespace LanviRa.Utils
{
    public static class PatternInstanceElements
    {
        public const string Instance = "Instance";
        public const string Arguments = "Arguments";
        public const string Argument = "Argument";
        public const string Action = "Action";
        public const string ActionGroup = "ActionGroup";
        /// <summary>
        /// Several names come in plural and singular pairs, such as Actions/Action,
        /// Attributes/Attribute, Orders/Order, Parameters/Parameter, Rules/Rule and Events/Event.
        /// </summary>
        public const string Actions = "Actions";
        public const string Attribute = "Attribute";
        public const string Attributes = "Attributes";
        public const string ControlInfo = "ControlInfo";
        public const string Filter = "Filter";
        public const string FilterAttribute = "FilterAttribute";
        public const string PromptInItem = "PromptInItem";
        /// <summary>
        /// GroupFilters, TabsFilters, TabFilter, ColumnsFilters, ColumnFilter and
        /// LineSeparatorFilters mirror Group, Tabs, Tab, Columns, Column and LineSeparator.
        /// PatternInstanceAttributes gives each mirror the same attribute values as its
        /// counterpart.
        /// </summary>
        public const string GroupFilters = "GroupFilters";
        public const string TabsFilters = "TabsFilters";
        public const string TabFilter = "TabFilter";
        public const string ColumnsFilters = "ColumnsFilters";
        public const string ColumnFilter = "ColumnFilter";
        public const string FixedData = "FixedData";
        public const string Link = "Link";
        public const string PopOver = "PopOver";
        public const string Modes = "Modes";
        public const string TabularModes = "TabularModes";
        public const string Order = "Order";
        public const string SimpleOrder = "SimpleOrder";
        public const string Orders = "Orders";
        public const string OrderAttribute = "OrderAttribute";
        public const string Parameter = "Parameter";
        public const string Parameters = "Parameters";
        /// <summary>
        /// VariablesDefinition uses the plural Variables and is a distinct value from
        /// VariableDefinition below.
        /// </summary>
        public const string VariablesDefinition = "VariablesDefinition";
        public const string SDTItemDefinition = "SDTItemDefinition";
        public const string BusinessComponentDefinition = "BusinessComponentDefinition";
        public const string VariableDefinition = "VariableDefinition";
        public const string SDTDefinition = "SDTDefinition";
        public const string WorkWith = "WorkWith";
        public const string SubWorkWith = "SubWorkWith";
        public const string DataSelector = "DataSelector";
        public const string General = "General";
        public const string ParalelTransaction = "ParalelTransaction";
        public const string UserDefined = "UserDefined";
        public const string HistoryComponent = "HistoryComponent";
        public const string Components = "Components";
        public const string Transaction = "Transaction";
        public const string EntityManager = "EntityManager";
        public const string EntitySummary = "EntitySummary";
        public const string Variable = "Variable";
        public const string Rule = "Rule";
        public const string Rules = "Rules";
        public const string Event = "Event";
        public const string Events = "Events";
        public const string FormSection = "FormSection";
        public const string WebComponent = "WebComponent";
        public const string AttributesSection = "AttributesSection";
        public const string AttributesInFormSection = "AttributesInFormSection";
        public const string Group = "Group";
        public const string Columns = "Columns";
        public const string Column = "Column";
        public const string Tabs = "Tabs";
        public const string Tab = "Tab";
        public const string VariableInFormSection = "VariableInFormSection";
        public const string LineSeparator = "LineSeparator";
        public const string LineSeparatorFilters = "LineSeparatorFilters";
        public const string GeneXus90ErrorToFixInConversion = "GeneXus90ErrorToFixInConversion";
        public const string GeneXus90WaringInConversion = "GeneXus90WaringInConversion";
        public const string AdvancedFilters = "AdvancedFilters";
        public const string BusinessAnalysisView = "BusinessAnalysisView";
        public const string QueryObject = "QueryObject";
        public const string LayoutContent = "LayoutContent";
        public const string LayoutVariable = "LayoutVariable";
        public const string LayoutActions = "LayoutActions";
        public const string LayoutAttributes = "LayoutAttributes";
        public const string Menu = "Menu";
        public const string SubMenu = "SubMenu";
        public const string IncludedMenu = "IncludedMenu";
        public const string WebObject = "WebObject";
        public const string InOutParameter = "InOutParameter";
        public const string InOutParameters = "InOutParameters";
        public const string Prompt = "Prompt";
        public const string UserRegion = "UserRegion";
        /// <summary>
        /// ControlInfoValues and ControlInfoValue differ only by a trailing s, like several pairs
        /// here, so a one-letter slip selects a different element.
        /// </summary>
        public const string ControlInfoValues = "ControlInfoValues";
        public const string ControlInfoValue = "ControlInfoValue";
        public const string TrnWebComponent = "TrnWebComponent";
        public const string TrnForm = "TrnForm";
        public const string TrnFormAction = "TrnFormAction";
        public const string LevelFreeStyle = "LevelFreeStyle";
        public const string LevelGrid = "LevelGrid";
        public const string BCVariable = "BCVariable";
        public const string TextBlock = "TextBlock";
        public const string CalendarView = "CalendarView";
        public const string Calendar = "Calendar";
    }
}

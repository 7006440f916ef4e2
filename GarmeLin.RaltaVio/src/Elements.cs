/*
 * Defines two static classes of string constants, one for instance content and one for settings
 * content, and each value repeats its field name with the same case. Because every member is
 * const, its value is copied into each caller when that caller is compiled. Changing a string here
 * therefore reaches another assembly only after that assembly is rebuilt. The classes hold no
 * state and need no order of calls; they only give call sites one shared spelling for each name.
 */
namespace GarmeLin.RaltaVio
{
	/// <summary>
	/// Action and Transaction have the same values as the SettingsElements fields of the same
	/// names. A bare string such as "Action" therefore cannot show which set it came from; the
	/// caller's choice of class carries that.
	/// </summary>
	public static class InstanceElements
	{
		public const string Instance = "Instance";
		public const string Arguments = "Arguments";
		public const string Argument = "Argument";
		public const string Action = "Action";
		public const string ActionGroup = "ActionGroup";
		public const string Actions = "Actions";
		public const string Attribute = "Attribute";
		public const string Attributes = "Attributes";
		public const string ControlInfo = "ControlInfo";
		public const string Filter = "Filter";
		public const string FilterAttribute = "FilterAttribute";
		public const string PromptInItem = "PromptInItem";
		public const string GroupFilters = "GroupFilters";
		public const string ColumnsFilters = "ColumnsFilters";
		public const string ColumnFilter = "ColumnFilter";
		public const string Tabs = "Tabs";
		public const string Tab = "Tab";
		public const string TabsFilters = "TabsFilters";
		public const string TabFilter = "TabFilter";
		public const string FixedData = "FixedData";
		public const string Link = "Link";
		public const string PopOver = "PopOver";
		public const string Modes = "Modes";
		public const string Order = "Order";
		public const string SimpleOrder = "SimpleOrder";
		public const string Orders = "Orders";
		public const string OrderAttribute = "OrderAttribute";
		public const string InOutParameter = "InOutParameter";
		public const string InOutParameters = "InOutParameters";
		public const string VariablesDefinition = "VariablesDefinition";
		/// <summary>
		/// SDTItemDefinition and SDTDefinition are separate keys that differ only by the word Item,
		/// so a match on one never matches the other.
		/// </summary>
		public const string SDTItemDefinition = "SDTItemDefinition";
		public const string BusinessComponentDefinition = "BusinessComponentDefinition";
		public const string VariableDefinition = "VariableDefinition";
		public const string SDTDefinition = "SDTDefinition";
		public const string Prompt = "Prompt";
		public const string DataSelector = "DataSelector";
		public const string Transaction = "Transaction";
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
		public const string VariableInFormSection = "VariableInFormSection";
		/// <summary>
		/// LineSeparator and LineSeparatorFilters are separate keys; a check against LineSeparator
		/// matches only that exact string, not the longer one.
		/// </summary>
		public const string LineSeparator = "LineSeparator";
		public const string LineSeparatorFilters = "LineSeparatorFilters";
		public const string AdvancedFilters = "AdvancedFilters";
	}

	/// <summary>
	/// Holds 22 values, and each matches its field name exactly. Every nested class in
	/// SettingsAttributes, and every nested class in SettingsChildren, is named after one of these
	/// entries, so these names act as the index for those two files.
	/// </summary>
	public static class SettingsElements
	{
		public const string Config = "Config";
		public const string Template = "Template";
		public const string Objects = "Objects";
		public const string Theme = "Theme";
		public const string PromptTheme = "PromptTheme";
		public const string Grid = "Grid";
		public const string PromptGrid = "PromptGrid";
		public const string StandardActions = "StandardActions";
		public const string Action = "Action";
		public const string Context = "Context";
		public const string ContextVariable = "ContextVariable";
		/// <summary>
		/// Same value as InstanceElements.Transaction, so the two sets overlap on this string.
		/// </summary>
		public const string Transaction = "Transaction";
		public const string Layout = "Layout";
		public const string PromptRulesLayout = "PromptRulesLayout";
		public const string LayoutRule = "LayoutRule";
		public const string Transformations = "Transformations";
		public const string WebFormTransformation = "WebFormTransformation";
		public const string VariablesTransformation = "VariablesTransformation";
		public const string CodeTransformation = "CodeTransformation";
		public const string ConditionOp = "ConditionOp";
		public const string PatternCondition = "PatternCondition";
		public const string Labels = "Labels";
	}
}

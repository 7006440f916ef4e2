/*
 * Holds fixed string names, one public constant for each node kind. Because they are const, each
 * value is compiled into any code that reads it, so changing a value requires rebuilding those
 * callers. Code that compares strings must use the values, which do not always match the field
 * names. Some values carry a "Node" suffix and others do not.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen
{
	public static class NodeNames
	{
		/// <summary>
		/// This value has no "Node" suffix, while LayoutDefinitionActionsNode below keeps it in its
		/// value.
		/// </summary>
		public const string LayoutDefinitionActionNode = "LayoutDefinitionAction";

		public const string LayoutDefinitionTextblockNode = "LayoutDefinitionTextblock";

		public const string LayoutDefinitionAttributesNode = "LayoutDefinitionAttributes";

		public const string LayoutDefinitionActionsNode = "LayoutDefinitionActionsNode";

		public const string UserRegionNode = "UserRegion";

		public const string TextBlockNode = "TextBlock";

		public const string FreeStyleSectionNode = "FreeStyleSection";

		public const string FiltersNode = "Filters";

		public const string FilterNode = "Filter";

		public const string EmbeddedPageNode = "EmbeddedPage";

		public const string ControlInfoNode = "ControlInfo";

		public const string ActionNode = "Action";

		public const string ActionsNode = "Actions";

		public const string AttributeNode = "Attribute";

		public const string AttributesNode = "Attributes";

		public const string GridNode = "Grid";

		public const string FreeStyleGridNode = "FreeStyleGrid";

		public const string ColumnsNode = "Columns";

		public const string ColumnNode = "Column";

		public const string LayoutActionNode = "LayoutActionNode";

		public const string GroupNode = "Group";

		public const string LayoutContentNode = "LayoutContent";

		public const string LineSeparatorNode = "LineSeparator";

		public const string MultipleSelectionNode = "MultipleSelection";

		public const string PopOverNode = "PopOver";

		public const string QueryObjectNode = "QueryObject";

		public const string SelectionSummaryNode = "SelectionSummary";

		public const string TabNode = "Tab";

		public const string VariableNode = "Variable";

		public const string WebFormNode = "WebForm";

		public const string WizardMainNode = "WizardMain";

		public const string WizardStepNode = "WizardStep";

		public const string WizardStepsNode = "WizardSteps";

		public const string LayoutGridNode = "LayoutGrid";

		/// <summary>
		/// The field is named SDFormNode, but its value is "SDPanel".
		/// </summary>
		public const string SDFormNode = "SDPanel";

		public const string LayoutVariableNode = "LayoutVariableNode";

		public const string OrderAttributeNode = "OrderAttribute";

		public const string OrderNode = "OrderNode";

		/// <summary>
		/// The value is "OrdersName", not "Orders" or "OrdersNode".
		/// </summary>
		public const string OrdersNode = "OrdersName";

		public const string SDTVariableNode = "SDTVariable";

		public const string SimpleOrderNode = "SimpleOrder";

		public const string TabsNode = "Tabs";

		public const string LayoutDefinitionUIElementsNode = "LayoutDefinitionUIElementsNode";

		public const string LayoutDefinitionVariableNode = "LayoutDefinitionVariableNode";

		public const string ComponentNode = "Component";
	}
}

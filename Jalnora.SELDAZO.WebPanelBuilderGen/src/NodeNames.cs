/*
 * Collects the string names under which designer node types are registered; NodeDefinition
 * attributes, such as those on the layout definition nodes, take these constants as their first
 * argument.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public static class NodeNames
    {
        /// <summary>
        /// Most values equal the constant's name without its Node suffix, e.g. ActionNode is Action
        /// and LayoutDefinitionRootNode is LayoutDefinitionRoot.
        /// </summary>
        public const string ActionNode = "Action";
        public const string ActionsNode = "Actions";
        public const string AdvancedFiltersNode = "AdvancedFilters";
        public const string AttributeNode = "Attribute";
        public const string AttributesNode = "Attributes";
        public const string BusinessAnalysisViewNode = "BusinessAnalysisView";
        public const string CalendarNode = "Calendar";
        public const string CalendarViewNode = "CalendarView";
        public const string CollectionViewNode = "CollectionView";
        public const string ColumnNode = "Column";
        public const string ColumnsNode = "Columns";
        public const string ControlInfoNode = "ControlInfo";
        /// <summary>
        /// Holds the same string as ActionNode, so code comparing node names alone sees a dynamic
        /// layout action and a regular action as equal.
        /// </summary>
        public const string DynamicLayoutActionNode ="Action";
        public const string EmbeddedPageNode = "EmbeddedPage";
        public const string FiltersNode = "Filters";
        public const string FreeStyleGridNode = "FreeStyleGrid";
        public const string FreeStyleSectionNode = "FreeStyleSection";
        /// <summary>
        /// Holds the same string as ColumnsNode, so the two names compare as equal.
        /// </summary>
        public const string GridColumnsNode = "Columns";
        public const string GridNode = "Grid";
        public const string GroupNode = "Group";
        public const string ImageNode = "Image";
        public const string LineSeparatorNode = "LineSeparator";
        public const string MultipleSelectionNode = "MultipleSelection";
        public const string OrderNode = "Order";
        public const string OrderAttributeNode="OrderAttribute";
        public const string OrdersNode="Orders";
        public const string PopOverNode = "PopOver";
        public const string QueryObjectNode = "QueryObject";
        public const string QueryViewerNode = "QueryViewer";
        public const string SDTVariableNode = "SDTVariable";
        public const string SelectionSummaryFieldNode = "SelectionSummaryField";
        public const string SelectionSummaryNode = "SelectionSummary";
        public const string SimpleOrderNode="SimpleOrder";
        public const string TabNode = "Tab";
        public const string TabsNode = "Tabs";
        public const string TextBlockNode = "TextBlock";
        public const string UserRegionNode = "UserRegion";
        public const string VariableNode = "Variable";
        public const string WebComponentNode = "WebComponent";
        public const string WebFormNode = "WebForm";
        public const string WizardMainNode = "WizardMain";
        public const string WizardStepNode = "WizardStep";
        public const string WizardStepsNode = "WizardSteps";
        public const string ActionGroupNode = "ActionGroup";
        public const string LayoutGridNode = "LayoutGrid";
        public const string LayoutContentNode = "LayoutContent";
        /// <summary>
        /// The LayoutDefinition names are used by the layout definition node classes, e.g.
        /// LayoutDefinitionTextblock, LayoutDefinitionUIElements and LayoutDefinitionVariable.
        /// </summary>
        public const string LayoutDefinitionActionsNode = "LayoutDefinitionActions";
        public const string LayoutDefinitionAttributesNode = "LayoutDefinitionAttributes";
        public const string LayoutDefinitionImageNode = "LayoutDefinitionImage";
        public const string LayoutDefinitionTextblockNode = "LayoutDefinitionTextblock";
        public const string LayoutDefinitionUIElementsNode = "LayoutDefinitionUIElements";
        public const string LayoutDefinitionVariableNode = "LayoutDefinitionVariable";
        public const string LayoutDefinitionRootNode = "LayoutDefinitionRoot";
        /// <summary>
        /// Unlike the other values, this one keeps the Node suffix, so its value is
        /// LayoutVariableNode.
        /// </summary>
        public const string LayoutVariableNode = "LayoutVariableNode";
        public const string LayoutDefinitionEventNode = "LayoutDefinitionEvent";
        public const string LayoutDefinitionEventsNode = "LayoutDefinitionEvents";
    }
}

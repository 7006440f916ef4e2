/*
 * Builds the designer node tree of a new SDPanel from a chosen KB object. GenerateGridStructure
 * adds a free-style or dynamic-layout grid under the root node and ties it to the source object.
 * It then attaches filter and order nodes inferred from that object's structure.
 * GenerateAttributesStructure builds a detail area instead, either an attributes node or a layout
 * content node. Both methods get an IStructureInference from ObjectStructureHelper and feed its
 * candidate attributes, filters, orders and internal name into the nodes.
 * ChangeLayoutContentLayout swaps the layout of an existing layout content node and rebuilds its
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Packages.Patterns.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Services
{
    /// <summary>
    /// Contains methods to create volatile SDPanel instances.
    /// </summary>
    public static class InstanceNodeCreationService
    {
        /// <summary>
        /// Generates a grid structure with content defined by the attributes.
        /// </summary>
        /// <param name="node">The root element node</param>
        /// <param name="selectedSource">The selected datasource type</param>
        /// <param name="selectedKBObj">The selected KB object</param>
        /// <param name="generateAttributes">If True generates attributes content, else if False only the structure</param>
        /// <param name="gridRender">The grid rendering type</param>
        /// <param name="layoutDefinition">The layout definition if selected</param>
        public static void GenerateGridStructure(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj, bool generateAttributes, GridRenderEnum gridRender, DynamicLayoutDefinition layoutDefinition)
        {
            // Only a transaction source keeps attribute content. For every other source the flag
            // is cleared before GenerateGridNode sees it, so a DataProvider with
            // generateAttributes true still gets DefaultSource Variable in a dynamic layout.
            if (selectedSource != Datasource_Enum.Transaction) generateAttributes = false;

            // One inferer serves the grid, filter and order steps, so all three draw on the same
            // structure of selectedKBObj.
            IStructureInference structureInferer = ObjectStructureHelper.GetStructureInference(selectedKBObj, selectedSource);

            // The grid must exist first, because the filter and order steps attach their nodes to
            // it; its content section is added before either of them.
            BaseGridNode grid = GenerateGridNode(node, selectedSource, selectedKBObj, gridRender, generateAttributes, layoutDefinition, structureInferer);

            // Filters are attached to the grid before orders, so the filters node is added ahead
            // of the orders node.
            UpdateFilters(structureInferer, selectedSource, grid);

            UpdateOrders(structureInferer, grid);
        }

        /// <summary>
        /// Updates the orders node to the grid
        /// </summary>
        /// <param name="structureInfererer">The structure inferrer</param>
        /// <param name="grid">The grid</param>
        internal static void UpdateOrders(IStructureInference structureInfererer, BaseGridNode grid)
        {
            // A null or empty candidate list adds no orders node at all.
            List<AbstractOrder> orders = structureInfererer.GetCandidateOrders();
            if (orders != null && orders.Count > 0)
            {
                // The node is created with the grid as parent, but it is only attached at the end,
                // after it has been filled.
                OrdersNode ordersNode = new OrdersNode(grid, grid.FormDesignerPart);
                
                foreach (AbstractOrder order in orders)
                {
                    // Example: an order on two attributes becomes an OrderNode with two
                    // OrderAttributeNode children. An order on one attribute becomes a
                    // SimpleOrderNode. An order with no attributes matches neither branch and adds
                    // nothing.
                    if (order.Attributes.Count > 1)
                    {
                        OrderNode orderNode = new OrderNode(ordersNode, ordersNode.FormDesignerPart);
                        ordersNode.AddNewChild(orderNode);
                        foreach (AbstractOrderAttribute orderAttribute in order.Attributes)
                        {
                            // Every attribute of a compound order is set ascending; nothing from
                            // the candidate order attribute decides the direction here.
                            OrderAttributeNode orderAttributeNode = new OrderAttributeNode(orderNode, orderNode.FormDesignerPart)
                            {
                                Attribute = new KBObjectReference(orderAttribute.Attribute.EntityKey),
                                Description = orderAttribute.Description,
                                Ascending = true
                            };
                            orderNode.AddNewChild(orderAttributeNode);
                        }
                    } 
                    else if (order.Attributes.Count == 1)
                    {
                        // A single-attribute order keeps only the attribute reference; its
                        // description is not copied.
                        SimpleOrderNode simpleOrderNode = new SimpleOrderNode(ordersNode, ordersNode.FormDesignerPart) 
                        {
                            Attribute = new KBObjectReference(order.Attributes.First().Attribute.EntityKey)
                            };
                        ordersNode.AddNewChild(simpleOrderNode);
                    }
                }

                grid.AddNewChild(ordersNode);
            }
        }

        /// <summary>
        /// Updates the Filters node with its content 
        /// </summary>
        /// <param name="structureInfererer">The structure inferrer</param>
        /// <param name="selectedSource">The selected datasource type</param>
        /// <param name="grid">The grid</param>
        private static void UpdateFilters(IStructureInference structureInfererer, Datasource_Enum selectedSource, BaseGridNode grid)
        {
            // The settings supply the date range labels and are read even when no filters follow.
            SDPanelDesignerSettings settings = grid.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            List<AbstractFilter> filters = structureInfererer.GetCandidateFilters();
            // A null or empty filter list adds no filters node.
            if (filters != null && filters.Count > 0)
            {
                KBModel model = grid.FormDesignerPart.Model;

                FiltersNode filtersNode = new FiltersNode(grid, grid.FormDesignerPart);

                foreach (AbstractFilter filter in filters)
                {
                    Jalnora.SELDAZO.Common.Types.BasedOnReference basedOn = filter.BasedOn;
                    // Only transaction sources split date or datetime filters into a range. For a
                    // DataProvider, a date filter takes the else branch as one plain filter.
                    if (selectedSource == Datasource_Enum.Transaction && (basedOn.IsDate(model) || basedOn.IsDateTime(model)))
                    {
                        // Lower bound of the range. Example: a filter with description D and
                        // internal name X becomes LabelDateFrom + " " + D, named X_From.
                        FilterNode squareFilterNode = new FilterNode(filtersNode, filtersNode.FormDesignerPart);
                        squareFilterNode.Description = settings.LabelDateFrom + " " + filter.Description;
                        // An empty internal name is not suffixed and stays unset, for this node
                        // and for the upper bound below.
                        if (!string.IsNullOrEmpty(filter.CandidateInternalName)) squareFilterNode.CandidateInternalName = filter.CandidateInternalName + "_From";
                        squareFilterNode.BasedOn = basedOn;
                        squareFilterNode.FilterType = FilterTypeEnum.Standard;
                        filtersNode.AddNewChild(squareFilterNode);

                        // Upper bound of the same range: LabelDateTo + " " + D, named X_To, based
                        // on the same reference.
                        FilterNode lessThanFilterNode = new FilterNode(filtersNode, filtersNode.FormDesignerPart);
                        lessThanFilterNode.Description = settings.LabelDateTo + " " + filter.Description;
                        if (!string.IsNullOrEmpty(filter.CandidateInternalName)) lessThanFilterNode.CandidateInternalName = filter.CandidateInternalName + "_To";
                        lessThanFilterNode.BasedOn = basedOn;
                        lessThanFilterNode.FilterType = FilterTypeEnum.Standard;
                        // Only the upper bound of the pair gets NoSkip set.
                        lessThanFilterNode.NoSkip = true;
                        filtersNode.AddNewChild(lessThanFilterNode);
                    }
                    else
                    {
                        // Non-range filters get no explicit FilterType and keep whatever
                        // FilterNode starts with.
                        FilterNode standardOnlyFilterNode = new FilterNode(filtersNode, filtersNode.FormDesignerPart);
                        standardOnlyFilterNode.Description = filter.Description;
                        if (!string.IsNullOrEmpty(filter.CandidateInternalName)) standardOnlyFilterNode.CandidateInternalName = filter.CandidateInternalName;
                        standardOnlyFilterNode.BasedOn = filter.BasedOn;
                        filtersNode.AddNewChild(standardOnlyFilterNode);
                    }
                }

                grid.AddNewChild(filtersNode);
            }
        }

        /// <summary>
        /// Generates a grid node with content defined by the attributes.
        /// </summary>
        /// <param name="node">The root element node</param>
        /// <param name="selectedSource">The selected datasource type</param>
        /// <param name="selectedKBObj">The selected KB object</param>
        /// <param name="gridRender">The grid rendering type</param>
        /// <param name="useAttributes">If True generates attributes content, else if False only the structure</param>
        /// <param name="layoutDefinition">The layout definition if selected</param>
        private static BaseGridNode GenerateGridNode(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj, GridRenderEnum gridRender, bool useAttributes, DynamicLayoutDefinition layoutDefinition, IStructureInference structureInfererer)
        {
            // Stays null when gridRender matches neither case below.
            BaseGridNode baseGridNode = null;

            switch (gridRender)
            {
                case GridRenderEnum.FreeStyleGrid:
                {
                    baseGridNode = new FreeStyleGridNode(node, node.FormDesignerPart);
                    // The inferer suggests the grid's internal name.
                    baseGridNode.CandidateInternalName = structureInfererer.GetCandidateInternalName();
                    // The grid is attached to the parent node before its data source and children
                    // are set.
                    node.AddNewChild(baseGridNode);

                    // BusinessComponent and SDT sources both become GridSDT. Any source not listed
                    // leaves all three references unset.
                    switch (selectedSource)
                    {
                        case Datasource_Enum.Transaction:
                            baseGridNode.BaseTrn = new KBObjectReference(selectedKBObj);
                            break;
                        case Datasource_Enum.DataProvider:
                            baseGridNode.DataProvider = new KBObjectReference(selectedKBObj);
                            break;
                        case Datasource_Enum.BusinessComponent:
                        case Datasource_Enum.SDT:
                            baseGridNode.GridSDT = new KBObjectReference(selectedKBObj);
                            break;
                    }

                    // The free-style section is attached to the grid before its content is
                    // inferred.
                    FreeStyleSectionNode freeStyleSection = new FreeStyleSectionNode(baseGridNode, baseGridNode.FormDesignerPart);
                    baseGridNode.AddNewChild(freeStyleSection);
                    // The cleared-or-kept flag from GenerateGridStructure decides whether
                    // attribute content is generated.
                    freeStyleSection.InferGridContentFromAttributes(structureInfererer.GetCandidateAttributes(), useAttributes);
                    break;
                }
                case GridRenderEnum.DynamicLayout:
                {
                    // Same steps as the free-style branch, but the grid's child is a layout
                    // content node built from the chosen layout.
                    baseGridNode = new LayoutGridNode(node, node.FormDesignerPart);
                    baseGridNode.CandidateInternalName = structureInfererer.GetCandidateInternalName();
                    node.AddNewChild(baseGridNode);

                    switch (selectedSource)
                    {
                        case Datasource_Enum.Transaction:
                            baseGridNode.BaseTrn = new KBObjectReference(selectedKBObj);
                            break;
                        case Datasource_Enum.DataProvider:
                            baseGridNode.DataProvider = new KBObjectReference(selectedKBObj);
                            break;
                        case Datasource_Enum.BusinessComponent:
                        case Datasource_Enum.SDT:
                            baseGridNode.GridSDT = new KBObjectReference(selectedKBObj);
                            break;
                    }

                    LayoutContentNode layoutContentNode = new LayoutContentNode(baseGridNode, baseGridNode.FormDesignerPart);
                    // Because the caller clears the flag for non-transaction sources, only a
                    // transaction source can reach Attribute here.
                    layoutContentNode.DefaultSource = useAttributes ? DynamicLayoutVariableSourceEnum.Attribute : DynamicLayoutVariableSourceEnum.Variable;
                    // layoutDefinition is read only in this branch, so the free-style path never
                    // dereferences it.
                    layoutContentNode.DynamicLayout = layoutDefinition.DynamicLayoutObject;
                    baseGridNode.AddNewChild(layoutContentNode);
                    // This runs after the node is attached and after both DefaultSource and
                    // DynamicLayout are assigned.
                    layoutContentNode.OnDynamicLayoutChanged(); //create variable children nodes
                    break;
                }
            }

            // The caller attaches filters and orders to this grid.
            return baseGridNode;
        }

        /// <summary>
        /// Generates a attribute structure with content defined by the attributes.
        /// </summary>
        /// <param name="node">The root element node</param>
        /// <param name="selectedSource">The selected datasource type</param>
        /// <param name="selectedKBObj">The selected KB object</param>
        /// <param name="generateAttributes">If True generates attributes content, else if False only the structure</param>
        /// <param name="useStandardAttributes">If True uses the standard grid, else uses the DynamicLayout</param>
        /// <param name="layoutDefinition">The layout definition if selected</param>
        public static void GenerateAttributesStructure(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj, bool generateAttributes, bool useStandardAttributes, DynamicLayoutDefinition layoutDefinition)
        {
            // Unlike GenerateGridStructure, this method never clears generateAttributes for
            // non-transaction sources.
            IStructureInference structureInfererer = ObjectStructureHelper.GetStructureInference(selectedKBObj, selectedSource);

            // Chooses between a fixed attributes node and a layout content node; no grid wraps
            // either one.
            if (useStandardAttributes)
            {
                AttributesNode attributeNode = new AttributesNode(node, node.FormDesignerPart);
                // Only an SDT source gives the attributes node a reference; transaction and
                // DataProvider sources set none.
                if (selectedSource == Datasource_Enum.SDT)
                    attributeNode.BasedOnSDT = new KBObjectReference(selectedKBObj);

                // Content is inferred before the node is attached to its parent, the reverse of
                // the layout branch.
                attributeNode.InferAttributesContentFromAttributes(structureInfererer.GetCandidateAttributes(), generateAttributes);
                node.AddNewChild(attributeNode);
            } else {
                // The layout content node is attached to the parent first and configured
                // afterwards.
                LayoutContentNode layoutContentNode = new LayoutContentNode(node, node.FormDesignerPart);
                node.AddNewChild(layoutContentNode);

                // BusinessComponent has no case here, so for that source no object reference is
                // set on the layout content node.
                switch (selectedSource)
                {
                    case Datasource_Enum.Transaction:
                        layoutContentNode.BaseTrn = new KBObjectReference(selectedKBObj);
                        break;
                    case Datasource_Enum.DataProvider:
                        layoutContentNode.DataProvider = new KBObjectReference(selectedKBObj);
                        break;
                    case Datasource_Enum.SDT:
                        layoutContentNode.BasedOnSDT = new KBObjectReference(selectedKBObj);
                        break;
                }

                // layoutDefinition is only read when useStandardAttributes is false.
                layoutContentNode.DynamicLayout = layoutDefinition.DynamicLayoutObject;
                layoutContentNode.DefaultSource = generateAttributes ? DynamicLayoutVariableSourceEnum.Attribute : DynamicLayoutVariableSourceEnum.Variable;
                // The layout is assigned before DefaultSource, and both are set before the
                // children are generated.
                layoutContentNode.OnDynamicLayoutChanged();//create variable children nodes
            }
        }

        /// <summary>
        /// Changes the Layout Content layout
        /// </summary>
        /// <param name="node">The node</param>
        /// <param name="selectedKBObj">The selected layout</param>
        public static void ChangeLayoutContentLayout(LayoutContentNode node, KBObjectReference selectedKBObj)
        {
            // Reassigning the layout alone does not rebuild the node's children; the call below
            // does.
            node.DynamicLayout = selectedKBObj;
            // Rebuilds the children with the node's current DefaultSource, which this method
            // leaves unchanged.
            node.OnDynamicLayoutChanged();
        }
    }
}

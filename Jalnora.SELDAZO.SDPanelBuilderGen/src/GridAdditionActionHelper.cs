/*
 * Builds a grid subtree under a designer node from a chosen KB object, then attaches filter nodes
 * inferred from that object's structure. GenerateGridStructure is the entry point. It gets a
 * structure inference for the object, and GenerateGridNode creates either a free-style or a
 * dynamic-layout grid bound to that object. UpdateFilters then adds a Filters child to the grid
 * that was returned. The same inference object serves both steps: it supplies the grid's internal
 * name, its candidate attributes and its candidate filters.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.SDPanelBuilderGen
{
 	public static class GridAdditionActionHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateGridStructure(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj, bool generateAttributes, GridRenderEnum gridRender, DynamicLayoutDefinition layoutDefinition )
        {
            BaseGridNode renderedGridNode;
            IStructureInference structureInferer;

            // The generateAttributes flag is honoured only for Transaction sources. For Data
            // Provider, Procedure or any other source it is forced to false before being passed on
            // as useAttributes.
            if (selectedSource != Datasource_Enum.Transaction)
            {
                generateAttributes = false;
            }

            structureInferer = ObjectStructureHelper.GetStructureInference(selectedKBObj);
            renderedGridNode = GenerateGridNode(node, selectedSource, selectedKBObj, gridRender, generateAttributes, layoutDefinition, structureInferer);
            // Filters must come after the grid is built, because the Filters node is attached as a
            // child of the returned grid node.
            UpdateFilters(structureInferer, selectedSource, renderedGridNode);

            return;
        }

        /// <summary>
        /// The parameters are typed object and cast inside to IStructureInference and
        /// BaseDesignerNode, so any other argument type throws InvalidCastException. The designer
        /// settings supply the date range labels.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateFilters(object structureInfererer, Datasource_Enum selectedSource, object grid)
        {
            SDPanelDesignerSettings settings = ((BaseDesignerNode)grid).FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            List<AbstractFilter> candidateFilters;
            KBModel model;

            candidateFilters = ((IStructureInference)structureInfererer).GetCandidateFilters();

            // A null or empty candidate list adds nothing, so an empty Filters node is never
            // created.
            if (candidateFilters != null)
            {
                if (candidateFilters.Count > 0)
                {
                    model = ((BaseDesignerNode)grid).FormDesignerPart.Model;
                    // The filters node collects all its children first and is added to the grid
                    // only after the loop.
                    FiltersNode filtersNode = new FiltersNode((BaseDesignerNode)grid, ((BaseDesignerNode)grid).FormDesignerPart);

                    foreach (AbstractFilter filter in candidateFilters)
                    {
                        // A date or datetime filter on a Transaction source becomes a range of two
                        // filters on the same attribute. For example, a filter described "Order
                        // Date" with internal name "OrderDate" yields LabelDateFrom + " Order
                        // Date" / "OrderDate_From" and LabelDateTo + " Order Date" /
                        // "OrderDate_To". Only the "To" node gets NoSkip set.
                        if (selectedSource == Datasource_Enum.Transaction && (filter.BasedOn.IsDate(model) || filter.BasedOn.IsDateTime(model)))
                        {
                            FilterNode nodeFrom = new FilterNode(filtersNode, filtersNode.FormDesignerPart);
                            nodeFrom.Description = settings.LabelDateFrom + " " + filter.Description;
                            // When the candidate has no internal name, the node's own is left
                            // unset and no suffix is applied.
                            if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                            {
                                nodeFrom.CandidateInternalName = filter.CandidateInternalName + "_From";
                            }
                            nodeFrom.BasedOn = filter.BasedOn;
                            nodeFrom.FilterType = FilterTypeEnum.Standard;
                            filtersNode.AddNewChild(nodeFrom);

                            FilterNode nodeTo = new FilterNode(filtersNode, filtersNode.FormDesignerPart);
                            nodeTo.Description = settings.LabelDateTo + " " + filter.Description;
                            if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                            {
                                nodeTo.CandidateInternalName = filter.CandidateInternalName + "_To";
                            }
                            nodeTo.BasedOn = filter.BasedOn;
                            nodeTo.FilterType = FilterTypeEnum.Standard;
                            nodeTo.NoSkip = true;
                            filtersNode.AddNewChild(nodeTo);
                        }
                        else
                        {
                            // Every other filter is copied one to one. Its FilterType is not
                            // assigned, so it keeps whatever FilterNode defaults to.
                            FilterNode node = new FilterNode(filtersNode, filtersNode.FormDesignerPart);
                            node.Description = filter.Description;
                            if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                            {
                                node.CandidateInternalName = filter.CandidateInternalName;
                            }
                            node.BasedOn = filter.BasedOn;
                            filtersNode.AddNewChild(node);
                        }
                    }

                    ((BaseDesignerNode)grid).AddNewChild(filtersNode);
                }
            }
        }

        /// <summary>
        /// Both render branches share the same steps: create the grid, name it from the inference,
        /// add it to node, bind the source and add one content child.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BaseGridNode GenerateGridNode(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj,
            GridRenderEnum gridRender, bool useAttributes, DynamicLayoutDefinition layoutDefinition, IStructureInference structureInferer)
        {
            // Stays null when gridRender is neither FreeStyleGrid nor DynamicLayout, and in that
            // case nothing is added to node.
            BaseGridNode gridNode = null;

            if (gridRender == GridRenderEnum.FreeStyleGrid)
            {
                gridNode = new FreeStyleGridNode(node, node.FormDesignerPart);
                gridNode.CandidateInternalName = structureInferer.GetCandidateInternalName();
                node.AddNewChild(gridNode);

                // The source kind picks the binding property: DataProvider goes to DataProvider,
                // Procedure to GridSDT, and Transaction to BaseTrn. Any other value leaves the
                // grid unbound.
                switch (selectedSource)
                {
                    case Datasource_Enum.DataProvider:
                        {
                            gridNode.DataProvider = new KBObjectReference(selectedKBObj);
                            break;
                        }
                    case Datasource_Enum.Procedure:
                        {
                            gridNode.GridSDT = new KBObjectReference(selectedKBObj);
                            break;
                        }
                    case Datasource_Enum.Transaction:
                        {
                            gridNode.BaseTrn = new KBObjectReference(selectedKBObj);
                            break;
                        }
                }

                FreeStyleSectionNode section = new FreeStyleSectionNode(gridNode, gridNode.FormDesignerPart);
                gridNode.AddNewChild(section);
                // The section's content is inferred from the candidate attributes, with
                // useAttributes passed through alongside them.
                section.InferGridContentFromAttributes(structureInferer.GetCandidateAttributes(), useAttributes);
            }
            else if (gridRender == GridRenderEnum.DynamicLayout)
            {
                gridNode = new LayoutGridNode(node, node.FormDesignerPart);
                gridNode.CandidateInternalName = structureInferer.GetCandidateInternalName();
                node.AddNewChild(gridNode);

                switch (selectedSource)
                {
                    case Datasource_Enum.DataProvider:
                        {
                            gridNode.DataProvider = new KBObjectReference(selectedKBObj);
                            break;
                        }
                    case Datasource_Enum.Procedure:
                        {
                            gridNode.GridSDT = new KBObjectReference(selectedKBObj);
                            break;
                        }
                    case Datasource_Enum.Transaction:
                        {
                            gridNode.BaseTrn = new KBObjectReference(selectedKBObj);
                            break;
                        }
                }

                LayoutContentNode layoutNode = new LayoutContentNode(gridNode, gridNode.FormDesignerPart);
                // The flag maps to the default source: true gives Attribute, false gives Variable.
                layoutNode.DefaultSource = useAttributes ? DynamicLayoutVariableSourceEnum.Attribute : DynamicLayoutVariableSourceEnum.Variable;
                layoutNode.DynamicLayout = layoutDefinition.DynamicLayoutObject;
                gridNode.AddNewChild(layoutNode);

                // Called once DynamicLayout is assigned and the node is attached. This branch
                // never reads the inference's candidate attributes, so the layout content comes
                // from layoutDefinition alone.
                layoutNode.OnDynamicLayoutChanged();
            }

            return gridNode;
        }
    }
}

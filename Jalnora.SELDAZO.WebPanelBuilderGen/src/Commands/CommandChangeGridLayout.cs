/*
 * Switches a web panel grid node between a standard grid, a free-style grid and a dynamic layout
 * grid. Exec works out the current rendering from the node's runtime type, shows a selection
 * dialog, and then takes one of two paths. If the rendering is unchanged, it only reassigns the
 * dynamic layout on the existing grid. Otherwise it rebuilds the grid as a new node type: it
 * creates the target node, copies the grid-level properties, puts the target into the old grid's
 * slot in its parent, builds a content container, and then carries the content and non-content
 * children across. Query enables the command unconditionally.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	/// <summary>
	/// Holds no fields, so all state lives in the designer node tree that is passed to Exec.
	/// </summary>
	class CommandChangeGridLayout : IBaseDesignerNodeCommand
	{
        public Image Image { get { return null; } }

        public string Text { get { return "Change Grid Layout"; } }

        public string Category { get { return string.Empty; } }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            BaseGridNode grid = node as BaseGridNode;
            // The current rendering comes only from the runtime type: GridNode gives Grid,
            // FreeStyleGridNode gives FreeStyleGrid, and any other node counts as DynamicLayout.
            GridRenderEnum currentGridRender = GetCurrentGridRender(grid);

            // The generator is read from the form's root WebFormNode and is only passed on to the
            // dialog.
            WebFormGenerators_Enum generator = ((node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator);
            // True for data provider and SDT grids, and for base-table or undefined grids only
            // when a base transaction is set. For example, a WithBaseTable grid whose BaseTrn is
            // null gives false. The result is passed as the dialog's last argument.
            bool showGrid = ((grid.GridType == BaseGridNode.GridType_Enum.DataProviderGrid) || (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                || (((grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable) || (grid.GridType == BaseGridNode.GridType_Enum.Undefined)) && (grid.BaseTrn != null)));

            // The using block disposes the dialog once the choice has been read from it.
            using (SelectGridRenderDialog dialog = new SelectGridRenderDialog(node.FormDesignerPart.Model, generator, true, true, showGrid))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Re-selecting the current rendering never rebuilds the node, so the grid and
                    // its children stay in place.
                    if (currentGridRender == dialog.GridRenderEnum)
                    {
                        // Standard and free-style grids offer no further choice, so picking them
                        // again is a no-op. Only a layout grid can still change, through the
                        // layout object it uses.
                        if ((currentGridRender == GridRenderEnum.Grid) || (currentGridRender == GridRenderEnum.FreeStyleGrid))
                            return;

                        // This is the layout object picked in the dialog. When it is null, the
                        // grid is left exactly as it was.
                        KBObjectReference selectedKBObj = (KBObjectReference)(dialog.SelectedLayout as DynamicLayoutDefinition).DynamicLayoutObject;
                        if (selectedKBObj != null)
                        {
                            // The existing content container is updated in place. If the grid has
                            // no LayoutContentNode child, the selection is ignored.
                            LayoutContentNode contentContainer = grid.GetChildByType<LayoutContentNode>();
                            if (contentContainer != null)
                            {
                                contentContainer.DynamicLayout = selectedKBObj;
                                // The container is notified only after the new layout reference
                                // has been assigned.
                                contentContainer.OnDynamicLayoutChanged();
                            }
                        }
                    }
                    else
                    {
                        // A different rendering replaces the grid node entirely. The default
                        // branch covers DynamicLayout and any other value, and passes on the
                        // layout object selected in the dialog.
                        switch (dialog.GridRenderEnum)
                        {
                            case GridRenderEnum.FreeStyleGrid:
                                ConvertToFreeStyleGrid(grid);
                                break;

                            case GridRenderEnum.Grid:
                                ConvertToStandardGrid(grid);
                                break;

                            default:
                                ConvertToLayoutGrid(grid, (KBObjectReference)(dialog.SelectedLayout as DynamicLayoutDefinition).DynamicLayoutObject);
                                break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// The new GridNode keeps the old grid's content under a single GridColumnsNode child.
        /// </summary>
        private void ConvertToStandardGrid(BaseGridNode grid)
        {
            GridNode gridNode = null;
            GridColumnsNode gridColumnsNode = null;

            gridNode = new GridNode(grid.Parent, grid.FormDesignerPart);
            CopyGridProperties(grid, gridNode);

            // The parent and index are saved so the replacement lands in the old grid's position.
            // For example, a grid at index 2 is replaced by the new node at index 2.
            BaseDesignerNode parent = grid.Parent;
            int index = grid.Index;
            grid.Parent.RemoveChild(grid);
            parent.AddNewChild(gridNode, index, true);

            gridColumnsNode = new GridColumnsNode(gridNode, gridNode.FormDesignerPart);
            gridNode.AddNewChild(gridColumnsNode);

            // Content is read from the old grid after it has been removed from the parent, so the
            // old grid's own child collections are the source.
            AddContentChildren(grid, gridColumnsNode);

            // Non-content children and paging settings are added last, after the content
            // container, which fixes the child order of the new node.
            CopyNonContentChildren(grid, gridNode);
        }

        /// <summary>
        /// Builds the chain FreeStyleGridNode, then FreeStyleSectionNode, then AttributesNode, and
        /// places the old grid's content in that innermost AttributesNode.
        /// </summary>
        private void ConvertToFreeStyleGrid(BaseGridNode grid)
        {
            FreeStyleGridNode freeStyleParent = null;
            FreeStyleSectionNode fsSectionNode = null;
            AttributesNode fsSectionAttributes = null;

            freeStyleParent = new FreeStyleGridNode(grid.Parent, grid.FormDesignerPart);

            CopyGridProperties(grid, freeStyleParent);

            BaseDesignerNode parent = grid.Parent;
            int index = grid.Index;
            grid.Parent.RemoveChild(grid);
            parent.AddNewChild(freeStyleParent, index, true);

            fsSectionNode = new FreeStyleSectionNode(freeStyleParent, freeStyleParent.FormDesignerPart);
            freeStyleParent.AddNewChild(fsSectionNode);
            fsSectionAttributes = new AttributesNode(fsSectionNode, fsSectionNode.FormDesignerPart);
            fsSectionNode.AddNewChild(fsSectionAttributes);

            AddContentChildren(grid, fsSectionAttributes);
            CopyNonContentChildren(grid, freeStyleParent);

        }

        /// <summary>
        /// Unlike the other two conversions, this one does not move the old grid's variables,
        /// attributes, SDT variables or actions into the container. Only the layout reference and
        /// the non-content children are carried over.
        /// </summary>
        private void ConvertToLayoutGrid(BaseGridNode grid, KBObjectReference selectedKBObj)
        {
            LayoutGridNode layoutParent = null;
            LayoutContentNode contentContainer = null;

            layoutParent = new LayoutGridNode(grid.Parent, grid.FormDesignerPart);

            CopyGridProperties(grid, layoutParent);

            BaseDesignerNode parent = grid.Parent;
            int index = grid.Index;
            grid.Parent.RemoveChild(grid);
            parent.AddNewChild(layoutParent, index, true);

            contentContainer = new LayoutContentNode(layoutParent, layoutParent.FormDesignerPart);
            layoutParent.AddNewChild(contentContainer);
            // The default source is chosen from the old grid's type: WithBaseTable gives
            // Attribute, SDTGrid gives SDT, and every other type (data provider, undefined and so
            // on) gives Variable. It is set before the layout is assigned and the container is
            // notified.
            if(grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                contentContainer.DefaultSource = DynamicLayoutVariableSourceEnum.Attribute;
            else if(grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                contentContainer.DefaultSource = DynamicLayoutVariableSourceEnum.SDT;
            else
                contentContainer.DefaultSource = DynamicLayoutVariableSourceEnum.Variable;
            contentContainer.DynamicLayout = selectedKBObj;
            contentContainer.OnDynamicLayoutChanged();

            CopyNonContentChildren(grid, layoutParent);
        }

        /// <summary>
        /// Reattaches at most one node of each of the five child kinds, taking whichever node
        /// GetChildByType returns. The old grid's own node instances are added to the target rather
        /// than new ones.
        /// </summary>
        private void CopyNonContentChildren(BaseGridNode grid, BaseGridNode targetGrid)
        {
            FiltersNode filters = null;
            OrdersNode orders = null;
            ActionsNode actions = null;
            AttributesNode attributes = null;
            SelectionSummaryNode selSummaryNode = null;

            // These four paging settings are copied unconditionally, unlike CopyGridProperty,
            // which skips values that are still at their default.
            targetGrid.GetContentPageProperties().Page = grid.GetContentPageProperties().Page;
            targetGrid.GetContentPageProperties().PageOptions = grid.GetContentPageProperties().PageOptions;
            targetGrid.GetContentPageProperties().PagingMode = grid.GetContentPageProperties().PagingMode;
            targetGrid.GetContentPageProperties().ScrollBar = grid.GetContentPageProperties().ScrollBar;

            filters = grid.GetChildByType<FiltersNode>();
            orders = grid.GetChildByType<OrdersNode>();
            actions = grid.GetChildByType<ActionsNode>();
            attributes = grid.GetChildByType<AttributesNode>();
            selSummaryNode = grid.GetChildByType<SelectionSummaryNode>();

            if (filters != null)
                targetGrid.AddNewChild(filters);
            if (orders != null)
                targetGrid.AddNewChild(orders);
            if (actions != null)
                targetGrid.AddNewChild(actions);
            if (attributes != null)
                targetGrid.AddNewChild(attributes);
            if (selSummaryNode != null)
                targetGrid.AddNewChild(selSummaryNode);
        }

        /// <summary>
        /// Both parameters are typed object and cast on every use, so the grid must be a
        /// BaseGridNode and the container a BaseDesignerNode. Children are added in this order:
        /// variables, attributes, SDT variables, then actions.
        /// </summary>
        private static void AddContentChildren(object originalGrid, object contentContainer)
        {
            VariableNode newVariable;
            AttributeNode newAttribute;

            foreach (IGridVariableNode originalVariable in ((BaseGridNode)originalGrid).GridVariables)
            {
                // Existing VariableNode instances are reattached as they are. Any other
                // IGridVariableNode implementation is rebuilt as a new VariableNode with the
                // fields copied below.
                if (!(originalVariable is VariableNode))
                {
                    newVariable = new VariableNode((BaseDesignerNode)contentContainer, ((BaseDesignerNode)contentContainer).FormDesignerPart);
                }
                else
                {
                    ((BaseDesignerNode)contentContainer).AddNewChild((BaseDesignerNode)(originalVariable as VariableNode));
                    // Skips the field copying, which applies only to variables that were rebuilt.
                    continue;
                }

                newVariable.BasedOn = originalVariable.BasedOn;
                newVariable.Description = originalVariable.Description;
                newVariable.ShowInSelectedGrid = originalVariable.ShouldShowInSelectedGrid();
                newVariable.InternalName = originalVariable.InternalName;
                newVariable.LoadFromAttribute = originalVariable.ShouldLoadFromAttribute();
                newVariable.ShowInExtraSmall = originalVariable.ShowInExtraSmall;
                newVariable.ShowInSmall = originalVariable.ShowInSmall;
                newVariable.ShowInMedium = originalVariable.ShowInMedium; 
                newVariable.ShowInLarge = originalVariable.ShowInLarge;             
                ((BaseDesignerNode)contentContainer).AddNewChild(newVariable);
            }
            // Attributes follow the same rule. Existing AttributeNode instances are reattached,
            // and any other implementation is rebuilt with only its Attribute copied.
            foreach (IGridAttributeNode originalAttribute in ((BaseGridNode)originalGrid).GridAttributes)
            {
                if (!(originalAttribute is AttributeNode))
                {
                    newAttribute = new AttributeNode((BaseDesignerNode)contentContainer, ((BaseDesignerNode)contentContainer).FormDesignerPart);
                }
                else
                {
                    ((BaseDesignerNode)contentContainer).AddNewChild((BaseDesignerNode)(originalAttribute as AttributeNode));
                    continue;
                }

                newAttribute.Attribute = originalAttribute.Attribute;
                ((BaseDesignerNode)contentContainer).AddNewChild(newAttribute);
            }
            foreach (IGridSDTVariableNode originalSDT in ((BaseGridNode)originalGrid).GridSDTVariables)
            {
                ((BaseDesignerNode)contentContainer).AddNewChild((BaseDesignerNode)(originalSDT as SDTVariableNode));
            }
            // Only ActionNode and ActionGroupNode entries are added. Any other IInitialize item in
            // InGridActions is skipped.
            foreach (IInitialize actionNode in ((BaseGridNode)originalGrid).InGridActions)
            {
                if ((actionNode is ActionNode) || (actionNode is ActionGroupNode))
                    ((BaseDesignerNode)contentContainer).AddNewChild((BaseDesignerNode)actionNode);
            }
        }

        /// <summary>
        /// The old InternalName becomes the target's CandidateInternalName, and the generator name
        /// is copied directly. Every other property is copied by its string name, so each name must
        /// match a property of the node's Attributes collection.
        /// </summary>
        private void CopyGridProperties(BaseGridNode origin, BaseGridNode target)
        {
            // Grid properties
            target.CandidateInternalName = origin.InternalName;
            target.InternalNameUsedInGenerator = origin.InternalNameUsedInGenerator;
            CopyGridProperty("HidePagingBarIfOnePage", origin, target);
            CopyGridProperty("AddUserSubroutinesToPagingEvents", origin, target);
            CopyGridProperty("Conditions", origin, target);
            CopyGridProperty("AdvancedConditions", origin, target);
            CopyGridProperty("AllowDrop", origin, target);
            CopyGridProperty("GenerateDropEvent", origin, target);
            CopyGridProperty("AllowDrag", origin, target);
            CopyGridProperty("GenerateDragEvent", origin, target);
            CopyGridProperty("Theme", origin, target);
            CopyGridProperty("GridContainerClass", origin, target);
            CopyGridProperty("Scroll", origin, target);
            CopyGridProperty("Height", origin, target);
            CopyGridProperty("Width", origin, target);
            CopyGridProperty("ForceMultirow", origin, target);
            CopyGridProperty("DefinedBy", origin, target);
            CopyGridProperty("Distinct", origin, target);
            CopyGridProperty("SaveGridState", origin, target);
            CopyGridProperty("DataProvider", origin, target);
            CopyGridProperty("BaseTrn", origin, target);
            CopyGridProperty("GridSDT", origin, target);
            CopyGridProperty("LevelGridSDT", origin, target);
            CopyGridProperty("GetSDTOnGridPaging", origin, target);
            CopyGridProperty("GenerateSelectionSummary", origin, target);
            CopyGridProperty("Unique", origin, target);
        }

        /// <summary>
        /// Only explicitly set values are transferred, and properties still at their default keep
        /// the target's own default. For example, if Height was never set on the old grid, the new
        /// grid's Height is not touched.
        /// </summary>
        private void CopyGridProperty(string name, BaseGridNode origin, BaseGridNode target)
        {
            if (!(origin.Attributes.IsPropertyDefault(name)))
                (target.Attributes).SetPropertyValue(name, (origin.Attributes).GetPropertyValue(name));
        }


        /// <summary>
        /// Takes an object, so a null grid matches neither type check and is reported as
        /// DynamicLayout.
        /// </summary>
        private static GridRenderEnum GetCurrentGridRender(object grid)
        {
            if (grid is GridNode)
                return GridRenderEnum.Grid;
            else if (grid is FreeStyleGridNode)
                return GridRenderEnum.FreeStyleGrid;
            else
                return GridRenderEnum.DynamicLayout;
        }


        /// <summary>
        /// The command is enabled for every node, whatever its type or the command data.
        /// </summary>
        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            status.Enable(true);
        }
    }
}

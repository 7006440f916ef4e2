/*
 * Lets a user switch a designer grid between a free-style render and a dynamic-layout render, or
 * point an existing layout grid at a different layout object. Exec infers the current render from
 * the node's runtime type and shows a selection dialog. When the chosen render differs, the grid
 * is replaced at the same position in its parent by a new node of the other kind. Each conversion
 * copies a fixed set of grid properties, builds the new content subtree, and then hands the old
 * grid's filters, actions and attributes children to the new grid. Query enables the command for
 * every node.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    class CommandChangeGridLayout: IBaseDesignerNodeCommand
    {

        #region IBaseDesignerNodeCommand Members

        public System.Drawing.Image Image
        {
            get { return null; }
        }

        public string Text
        {
            get { return "Change Grid Layout"; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            BaseGridNode grid = node as BaseGridNode;
            // Only a FreeStyleGridNode counts as free-style; any other node, including a null from
            // the cast above, is treated as DynamicLayout.
            GridRenderEnum currentRenderType = GetCurrentGridRender(grid);

            SelectGridRenderDialog gridRenderDialog = new SelectGridRenderDialog(node.FormDesignerPart.Model);
            if (gridRenderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // A render change rebuilds the whole grid node; keeping the same render never
                // replaces the node.
                if (currentRenderType != gridRenderDialog.GridRender)
                {
                    if (gridRenderDialog.GridRender == GridRenderEnum.FreeStyleGrid)
                    {
                        ConvertToFreeStyleGrid(grid);
                    }
                    else
                    {
                        KBObjectReference newSelectedLayoutObj = gridRenderDialog.SelectedLayout.DynamicLayoutObject;
                        ConvertToLayoutGrid(grid, newSelectedLayoutObj);
                    }
                }
                else if (currentRenderType != GridRenderEnum.FreeStyleGrid)
                {
                    KBObjectReference newSelectedLayoutObj = gridRenderDialog.SelectedLayout.DynamicLayoutObject;
                    if (newSelectedLayoutObj != null)
                    {
                        LayoutContentNode layoutContent = grid.GetChildByType<LayoutContentNode>();
                        if (layoutContent != null)
                        {
                            layoutContent.DynamicLayout = newSelectedLayoutObj;
                            // Called after the assignment so the content node reacts to the newly
                            // selected layout object.
                            layoutContent.OnDynamicLayoutChanged();
                        }
                    }
                }
            }
            // Runs after both OK and cancel, but is skipped if a conversion throws.
            gridRenderDialog.Dispose();
        }

        void ConvertToFreeStyleGrid(BaseGridNode grid)
        {
            FreeStyleGridNode targetGrid = new FreeStyleGridNode(grid.Parent, grid.FormDesignerPart);

            // Properties are copied while the old grid is still attached to its parent.
            CopyGridProperties(grid, targetGrid);

            // Parent and index are captured before the removal so the replacement takes the old
            // slot; a grid at index 2 is replaced by a new grid inserted at index 2.
            BaseDesignerNode parent = grid.Parent;
            int index = grid.Index;
            grid.Parent.RemoveChild(grid);
            parent.AddNewChild(targetGrid, index, true);

            // The free-style grid gets one section whose AttributesNode receives the old grid's
            // variables, attributes and SDT variables.
            FreeStyleSectionNode undefinedSection = new FreeStyleSectionNode(targetGrid, targetGrid.FormDesignerPart);
            targetGrid.AddNewChild(undefinedSection);
            AttributesNode attributes = new AttributesNode(undefinedSection, undefinedSection.FormDesignerPart);
            undefinedSection.AddNewChild(attributes);

            // The detached old grid is still read here as the source of the content nodes.
            AddContentChildren(grid, attributes);
            CopyNonContentChildren(grid, targetGrid);   // actions, filters and attributes
        }

        void ConvertToLayoutGrid(BaseGridNode grid, KBObjectReference selectedKBObj)
        {
            LayoutGridNode targetGrid = new LayoutGridNode(grid.Parent, grid.FormDesignerPart);

            CopyGridProperties(grid, targetGrid);

            BaseDesignerNode parent = grid.Parent;
            int index = grid.Index;
            grid.Parent.RemoveChild(grid);
            parent.AddNewChild(targetGrid, index, true);

            LayoutContentNode content = new LayoutContentNode(targetGrid, targetGrid.FormDesignerPart);
            targetGrid.AddNewChild(content);

            // The default variable source follows the old grid type: base-table grids use
            // Attribute, SDT grids use SDT, and all others use Variable.
            if (grid.GridType == GridType_Enum.WithBaseTable)
            {
                content.DefaultSource = DynamicLayoutVariableSourceEnum.Attribute;
            }
            else if (grid.GridType == GridType_Enum.SDTGrid)
            {
                content.DefaultSource = DynamicLayoutVariableSourceEnum.SDT;
            }
            else
            {
                content.DefaultSource = DynamicLayoutVariableSourceEnum.Variable;
            }
            // The content node is attached and its default source set before the layout is
            // assigned and the change handler runs.
            content.DynamicLayout = selectedKBObj;
            content.OnDynamicLayoutChanged();

            CopyNonContentChildren(grid, targetGrid);   // actions, filters and attributes
        }


        /// <summary>
        /// Passes the old grid's own child node instances to the target, looking up each of the
        /// three types once. A type the old grid lacks is skipped.
        /// </summary>
        void CopyNonContentChildren(BaseGridNode grid, BaseGridNode targetGrid)
        {
            FiltersNode filters = grid.GetChildByType<FiltersNode>();
            if (filters != null)
            {
                targetGrid.AddNewChild(filters);
            }

            ActionsNode actions = grid.GetChildByType<ActionsNode>();
            if (actions != null)
            {
                targetGrid.AddNewChild(actions);
            }

            AttributesNode gridAttts = grid.GetChildByType<AttributesNode>();
            if (gridAttts != null)
            {
                targetGrid.AddNewChild(gridAttts);
            }
        }


        /// <summary>
        /// Fills the container in a fixed order: variables, then attributes, then SDT variables. An
        /// item that is already the concrete node type is added as is. Any other implementation is
        /// rebuilt as a new concrete node that copies only the fields listed below.
        /// </summary>
        static void AddContentChildren(object originalGrid, object contentContainer)
        {
            BaseGridNode grid = (BaseGridNode)originalGrid;
            BaseDesignerNode container = (BaseDesignerNode)contentContainer;

            foreach (IGridVariableNode gridVariable in grid.GridVariables)
            {
                if (gridVariable is VariableNode)
                {
                    container.AddNewChild(gridVariable as VariableNode);
                }
                else
                {
                    VariableNode variable = new VariableNode(container, container.FormDesignerPart);
                    variable.BasedOn = gridVariable.BasedOn;
                    variable.Description = gridVariable.Description;
                    variable.InternalName = gridVariable.InternalName;
                    variable.LoadFromAttribute = gridVariable.LoadFromAttribute;
                    container.AddNewChild(variable);
                }
            }

            foreach (IGridAttributeNode gridAttribute in grid.GridAttributes)
            {
                if (gridAttribute is AttributeNode)
                {
                    container.AddNewChild(gridAttribute as AttributeNode);
                }
                else
                {
                    AttributeNode attribute = new AttributeNode(container, container.FormDesignerPart);
                    attribute.Attribute = gridAttribute.Attribute;
                    container.AddNewChild(attribute);
                }
            }

            foreach (IGridSDTVariableNode sdtVar in grid.GridSDTVariables)
            {
                if (sdtVar is SDTVariableNode)
                {
                    container.AddNewChild(sdtVar as SDTVariableNode);
                }
                else
                {
                    SDTVariableNode sdtVariable = new SDTVariableNode(container, container.FormDesignerPart);
                    sdtVariable.Description = sdtVar.Description;
                    sdtVariable.Field = sdtVar.Field;
                    sdtVariable.SDT = sdtVar.SDT;
                    container.AddNewChild(sdtVariable);
                }
            }

        }

        void CopyGridProperties(BaseGridNode origin, BaseGridNode target)
        {
            // The old internal name becomes the target's candidate name, so the new grid tries to
            // keep the identifier it replaces.
            target.CandidateInternalName = origin.InternalName;
            target.InternalNameUsedInGenerator = origin.InternalNameUsedInGenerator;
            CopyGridProperty("DataProvider", origin, target);
            CopyGridProperty("BaseTrn", origin, target);
            CopyGridProperty("GridSDT", origin, target);
            CopyGridProperty("LevelGridSDT", origin, target);
        }

        /// <summary>
        /// Only values that differ from the default are copied, so the target keeps its own
        /// defaults for every property the origin never set.
        /// </summary>
        void CopyGridProperty(string name, BaseGridNode origin, BaseGridNode target)
        {
            if (!origin.Attributes.IsPropertyDefault(name))
            {
                target.Attributes.SetPropertyValue(name, origin.Attributes.GetPropertyValue(name));
            }
        }

        static GridRenderEnum GetCurrentGridRender(object grid)
        {
            if (grid is FreeStyleGridNode)
            {
                return GridRenderEnum.FreeStyleGrid;
            }

            return GridRenderEnum.DynamicLayout;
        }

        #endregion



        #region ICommand Members

        /// <summary>
        /// Enables the command without checking the node type or its state.
        /// </summary>
        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            status.Enable(true);
        }


        #endregion
    }
}

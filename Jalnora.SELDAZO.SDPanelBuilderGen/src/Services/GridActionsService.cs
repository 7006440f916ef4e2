/*
 * Switches a grid node between free-style and dynamic-layout rendering, or re-applies a dynamic
 * layout when the render stays the same. A conversion builds a new grid node of the target type
 * and copies the naming and the non-default grid properties onto it. It then puts the new node at
 * the old grid's index in the same parent, fills its content, and adds the old grid's filters,
 * actions and attributes children to it. The current render is inferred only from the node's type.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Services
{
    public static class GridActionsService
    {
        /// <summary>
        /// If the render does not change, only a dynamic layout render re-applies the layout.
        /// Nothing happens when the layout reference is null or the grid has no LayoutContentNode
        /// child. If the render changes, the grid is converted. For example, a FreeStyleGridNode
        /// asked for DynamicLayout is passed to ConvertToLayoutGrid together with the given
        /// reference.
        /// </summary>
        public static void ChangeGridLayout(BaseGridNode grid, GridRenderEnum gridRender, KBObjectReference dynamicLayoutObject)
        {
            var currentRender = GetCurrentGridRender(grid);

            //APPLY dynamic layout
            if (currentRender == gridRender)
            {
                // The enum's zero value is excluded here as well as FreeStyleGrid.
                if (gridRender != default(GridRenderEnum) && gridRender != GridRenderEnum.FreeStyleGrid)
                {
                    var layoutRef = dynamicLayoutObject;
                    if (layoutRef != null)
                    {
                        var contentNode = grid.GetChildByType<LayoutContentNode>();
                        if (contentNode != null)
                        {
                            contentNode.DynamicLayout = layoutRef;
                            contentNode.OnDynamicLayoutChanged();
                        }
                    }
                }
            }
            else
            {
                if (gridRender == GridRenderEnum.FreeStyleGrid)
                {
                    ConvertToFreeStyleGrid(grid);
                }
                else
                {
                    var selectedKBObj = dynamicLayoutObject;
                    ConvertToLayoutGrid(grid, selectedKBObj);
                }
            }
        }

        /// <summary>
        /// Replaces the grid with a FreeStyleGridNode that holds a FreeStyleSectionNode, which in
        /// turn holds an AttributesNode. That AttributesNode is filled from the old grid's
        /// variables, attributes and SDT variables.
        /// </summary>
        private static void ConvertToFreeStyleGrid(BaseGridNode grid)
        {
            FreeStyleGridNode clonedGrid = new FreeStyleGridNode(grid.Parent, grid.FormDesignerPart);
            CopyGridProperties(grid, clonedGrid);

            // The parent and index are read before the old grid is removed, so the replacement is
            // inserted at the old grid's position.
            var parent = grid.Parent;
            int index = grid.Index;
            grid.Parent.RemoveChild(grid);
            parent.AddNewChild(clonedGrid, index, true);

            FreeStyleSectionNode section = new FreeStyleSectionNode(clonedGrid, clonedGrid.FormDesignerPart);
            clonedGrid.AddNewChild(section);

            AttributesNode content = new AttributesNode(section, section.FormDesignerPart);
            section.AddNewChild(content);

            AddContentChildren(grid, content);
            // The content children are added before the filters, actions and attributes children
            // are added directly to the new grid.
            CopyNonContentChildren(grid, clonedGrid);

        }

        /// <summary>
        /// Replaces the grid with a LayoutGridNode that contains a single LayoutContentNode. The
        /// content node's default source follows the old grid's GridType: WithBaseTable gives
        /// Attribute, SDTGrid gives SDT, and any other type gives Variable.
        /// </summary>
        private static void ConvertToLayoutGrid(BaseGridNode grid, KBObjectReference selectedKBObj)
        {
            LayoutGridNode clonedGrid = new LayoutGridNode(grid.Parent, grid.FormDesignerPart);
            CopyGridProperties(grid, clonedGrid);

            var parent = grid.Parent;
            int index = grid.Index;
            grid.Parent.RemoveChild(grid);
            parent.AddNewChild(clonedGrid, index, true);

            LayoutContentNode layoutContentNode = new LayoutContentNode(clonedGrid, clonedGrid.FormDesignerPart);
            clonedGrid.AddNewChild(layoutContentNode);
            if (grid.GridType == GridType_Enum.WithBaseTable)
            {
                layoutContentNode.DefaultSource = DynamicLayoutVariableSourceEnum.Attribute;
            }
            else if (grid.GridType == GridType_Enum.SDTGrid)
            {
                layoutContentNode.DefaultSource = DynamicLayoutVariableSourceEnum.SDT;
            }
            else
            {
                layoutContentNode.DefaultSource = DynamicLayoutVariableSourceEnum.Variable;
            }
            // The layout is assigned and refreshed only after DefaultSource has been set.
            layoutContentNode.DynamicLayout = selectedKBObj;
            layoutContentNode.OnDynamicLayoutChanged();

            CopyNonContentChildren(grid, clonedGrid);
        }

        /// <summary>
        /// Each of the three child kinds is looked up by type and added to the new grid only if the
        /// old grid has one.
        /// </summary>
        private static void CopyNonContentChildren(BaseGridNode grid, BaseGridNode clonedGrid)
        {
            var filters = grid.GetChildByType<FiltersNode>();
            if (filters != null)
            {
                clonedGrid.AddNewChild(filters);
            }

            var actions = grid.GetChildByType<ActionsNode>();
            if (actions != null)
            {
                clonedGrid.AddNewChild(actions);
            }

            var attributes = grid.GetChildByType<AttributesNode>();
            if (attributes != null)
            {
                clonedGrid.AddNewChild(attributes);
            }
        }

        /// <summary>
        /// Nodes that already have the expected node type are added as they are. Other nodes are
        /// rebuilt as new nodes under the container, with only their basic fields copied: the base
        /// type, description, internal name and load-from-attribute for variables, the attribute
        /// for attributes, and the description, field and SDT for SDT variables.
        /// </summary>
        private static void AddContentChildren(BaseGridNode originalGrid, BaseDesignerNode contentContainer)
        {
            foreach (var variableNode in originalGrid.GridVariables)
            {
                if (variableNode is VariableNode)
                {
                    contentContainer.AddNewChild(variableNode as VariableNode);
                }
                else
                {
                    VariableNode var = new VariableNode(contentContainer, contentContainer.FormDesignerPart);
                    var.BasedOn = variableNode.BasedOn;
                    var.Description = variableNode.Description;
                    var.InternalName = variableNode.InternalName;
                    var.LoadFromAttribute = variableNode.LoadFromAttribute;
                    contentContainer.AddNewChild(var);
                }
            }

            foreach (var attributeNode in originalGrid.GridAttributes)
            {
                if (attributeNode is AttributeNode)
                {
                    contentContainer.AddNewChild(attributeNode as AttributeNode);
                }
                else
                {
                    AttributeNode attr = new AttributeNode(contentContainer, contentContainer.FormDesignerPart);
                    attr.Attribute = attributeNode.Attribute;
                    contentContainer.AddNewChild(attr);
                }
            }

            foreach (var sdtVariableNode in originalGrid.GridSDTVariables)
            {
                if (sdtVariableNode is SDTVariableNode)
                {
                    contentContainer.AddNewChild(sdtVariableNode as VariableNode);
                }
                else
                {
                    SDTVariableNode sdtvariable = new SDTVariableNode(contentContainer, contentContainer.FormDesignerPart);
                    sdtvariable.Description = sdtVariableNode.Description;
                    sdtvariable.Field = sdtVariableNode.Field;
                    sdtvariable.SDT = sdtVariableNode.SDT;
                    contentContainer.AddNewChild(sdtvariable);
                }
            }
        }

        /// <summary>
        /// The new grid takes the old InternalName as its candidate internal name and keeps the
        /// same generator internal name. Nine named grid properties are then copied one by one.
        /// </summary>
        private static void CopyGridProperties(BaseGridNode origin, BaseGridNode target)
        {
            target.CandidateInternalName = origin.InternalName;
            target.InternalNameUsedInGenerator = origin.InternalNameUsedInGenerator;
            CopyGridProperty("DataProvider", origin, target);
            CopyGridProperty("BaseTrn", origin, target);
            CopyGridProperty("GridSDT", origin, target);
            CopyGridProperty("LevelGridSDT", origin, target);
            CopyGridProperty("PullToRefresh", origin, target);
            CopyGridProperty("EmptyGridBackground", origin, target);
            CopyGridProperty("EmptyGridBackgroundClass", origin, target);
            CopyGridProperty("EmptyGridText", origin, target);
            CopyGridProperty("EmptyGridTextClass", origin, target);
        }

        /// <summary>
        /// Only values that were changed from their default on the origin are written. For example,
        /// a PullToRefresh left at its default on the old grid leaves the target's own default
        /// value in place.
        /// </summary>
        private static void CopyGridProperty(string name, BaseGridNode origin, BaseGridNode target)
        {
            if (!origin.Attributes.IsPropertyDefault(name))
            {
                target.Attributes.SetPropertyValue(name, origin.Attributes.GetPropertyValue(name));
            }
        }

        #region Private Methods

        /// <summary>
        /// Any grid other than a FreeStyleGridNode counts as DynamicLayout, whatever its actual
        /// type.
        /// </summary>
        private static GridRenderEnum GetCurrentGridRender(BaseGridNode grid)
        {
            if (grid is FreeStyleGridNode)
                return GridRenderEnum.FreeStyleGrid;
            else
                return GridRenderEnum.DynamicLayout;
        }

        #endregion Private Methods
    }
}

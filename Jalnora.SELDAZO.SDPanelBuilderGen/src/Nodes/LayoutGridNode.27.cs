/*
 * Builds a grid node whose content is defined by a single LayoutContentNode child. Layout
 * generation, the grid-navigation variables, attributes and SDT variables, and extra Load code are
 * all drawn from that child. Without the child, layout generation throws, the three member
 * properties return nothing and no Load code is appended. Each member property keeps only those of
 * the child's LayoutVariableNode children with the matching source kind whose slot definition,
 * found by name, has UseInGridNavigation set. OrdersNode is offered as a child type only when the
 * grid has a base table.
 */
#region Imported Namespaces

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SD;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

#endregion Imported Namespaces


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node as "LayoutGrid" with its icon and takes the caption from InternalName,
    /// which InternalCaption below also prefers.
    /// </summary>
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    internal class LayoutGridNode : BaseGridNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LayoutGridNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A null or empty InternalName falls back to the base caption, so an unnamed grid
                // still shows a caption.
                if ((String.IsNullOrEmpty(this.InternalName)))
                    return base.InternalCaption;

                return this.InternalName;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // With a base table the base list is returned unchanged; in every other grid type
            // OrdersNode is filtered out of the allowed child types.
            if (GridType == GridType_Enum.WithBaseTable)
                return base.GetSupportChildsTypes();

            // Yes we know, it's weird.. Inside of the function GetSupportChildsTypes()
            // we have to call GetSupportChildsTypes() again. But the thing is, that we need
            // to remove some types from the list.
            return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The layout comes entirely from the LayoutContentNode child, which receives the same
            // size and XML root.
            LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
            if (layoutContentNode != null)
                return layoutContentNode.GetGridLayout(s, layoutRoot);

            // A layout grid without a content child cannot produce a layout, so generation stops
            // here with the grid's caption in the message.
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
        }

        #region Grid Variables/Attributes

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
                if (layoutContentNode == null)
                    yield break;

                // The slot definitions are fetched once and then searched for each variable by
                // matching its LayoutSlotName against a definition's InternalName.
                LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = layoutContentNode.GetLayoutDefinitionUIElements();

                // Iterate all children of LayoutContent
                foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                {
                    // Source holds one value, so each node can pass at most one of the Variable,
                    // Attribute and SDT checks in these three properties and appears in at most
                    // one of their results.
                    if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        // The first definition with the same name is used; a variable with no
                        // matching definition, or one whose definition has UseInGridNavigation
                        // off, is left out.
                        LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => (String)n.InternalName == (String)node.LayoutSlotName);
                        if (definitionNode != null && definitionNode.UseInGridNavigation)
                            yield return node;
                    }
                }
                yield break;
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
                if (layoutContentNode == null)
                    yield break;

                LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = layoutContentNode.GetLayoutDefinitionUIElements();

                // Iterate all children of LayoutContent
                foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                {
                    // Same lookup as GridVariables, keeping only nodes whose Source is Attribute.
                    if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => (String)n.InternalName == (String)node.LayoutSlotName);
                        if (definitionNode != null && definitionNode.UseInGridNavigation)
                            yield return node;
                    }
                }
                yield break;
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Unlike the two iterators above, this getter fills a collection eagerly while the
                // property is read, and returns it empty when there is no content child.
                BaseCollection<IGridSDTVariableNode> variablesInGrid = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();

                if (layoutContentNode == null)
                    return variablesInGrid;

                LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = layoutContentNode.GetLayoutDefinitionUIElements();

                // Iterate all children of LayoutContent
                foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                {
                    // Only SDT-sourced nodes are considered here, with the same definition lookup
                    // and navigation filter as the other two properties.
                    if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => (String)n.InternalName == (String)node.LayoutSlotName);
                        if (definitionNode != null && definitionNode.UseInGridNavigation)
                            variablesInGrid.Add(node);
                    }
                }
                return variablesInGrid;
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
            if (layoutContentNode != null)
            {
                // Takes the source of the content node's "Load" standard method to append to this
                // grid's load code.
                string codeSource = layoutContentNode.GetStandardMethodSource("Load");

                // Null or whitespace-only source is skipped, so no empty marker block is written.
                if (!String.IsNullOrWhiteSpace((String)codeSource))
                {
                    sb.AppendLine();
                    // A blank line and start/end marker comments carrying the layout's name,
                    // resolved through the designer's model, bracket the inherited code in the
                    // output.
                    sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(codeSource);
                    sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ContainsSelectionVariableInLayout()
        {
            // Layout grids always report that their layout holds no selection variable.
            return false;
        }

    }
}

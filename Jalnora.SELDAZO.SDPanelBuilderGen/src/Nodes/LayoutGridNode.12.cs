/*
 * Builds a grid designer node whose row layout comes from a LayoutContentNode child rather than
 * from the grid's own columns. Layout generation, the grid navigation variable, attribute and SDT
 * lists, and the extra load code all read that content child. Navigation lists keep only content
 * variables whose slot name matches a layout definition element flagged UseInGridNavigation. If
 * the content child is absent, layout generation throws, the navigation lists come back empty and
 * no load code is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    class LayoutGridNode : BaseGridNode
    {

        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {

        }

        /// <summary>
        /// Falls back to the base caption only when InternalName is null or empty; a node named
        /// "Items" is captioned "Items".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                else 
                    return InternalName;
            }
        }
      

        /// <summary>
        /// Orders children are offered only when the grid is built on a base table; every other
        /// grid type gets the base list minus OrdersNode.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (GridType == GridType_Enum.WithBaseTable)
                return base.GetSupportChildsTypes();

            return base.GetSupportChildsTypes().Where(t => (t != typeof(OrdersNode)));
        }

        /// <summary>
        /// The content child produces the layout; without one, the designer exception carries this
        /// node's caption so the user can find the grid.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutContentNode content = GetChildByType<LayoutContentNode>();
            if (content != null)
                return content.GetGridLayout(s, layoutRoot);
            else
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
        }


        /// <summary>
        /// Lazily yields content variables whose Source is Variable, keeping each one whose slot
        /// name matches a UI element flagged UseInGridNavigation.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode ui = contentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // Names are compared as strings, and only the first UI element with a
                            // matching name is checked.
                            LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)ui.Children.FirstOrDefault(n => ((string)n.InternalName == (string)node.LayoutSlotName));
                            if (var != null && var.UseInGridNavigation)
                                yield return (IGridVariableNode)node;
                        }
                    }
                }

                // Reached with nothing yielded when the grid has no content child, so callers get
                // an empty sequence rather than null.
                yield break;
            }
        }

        /// <summary>
        /// Mirrors GridVariables but keeps content variables whose Source is Attribute.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode ui = contentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)ui.Children.FirstOrDefault(n => ((string)n.InternalName == (string)node.LayoutSlotName));
                            if (var != null && var.UseInGridNavigation)
                                yield return (IGridAttributeNode)node;
                        }
                    }
                }

                yield break;
            }
        }

        /// <summary>
        /// Applies the same slot-name and UseInGridNavigation filter to SDT-sourced variables, but
        /// fills a collection eagerly instead of yielding.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> retVal = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode ui = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)ui.Children.FirstOrDefault(n => ((string)n.InternalName == (string)node.LayoutSlotName));
                            if (var != null && var.UseInGridNavigation)
                                retVal.Add((IGridSDTVariableNode)node);
                        }
                    }
                }
                // An empty collection is returned when there is no content child.
                return retVal;
            }
        }


        /// <summary>
        /// Adds the content layout's Load method source to the generated load code, wrapped in
        /// start and end marker lines naming the dynamic layout.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode node = GetChildByType<LayoutContentNode>();
            if (node != null)
            {
                string code = (string)node.GetStandardMethodSource("Load");
                // Whitespace-only source, such as "  \n", trims to empty, so no markers or code
                // are written.
                if (!String.IsNullOrEmpty(code.Trim()))
                {
                    // The blank line separates the inherited block from whatever was already
                    // appended to the builder.
                    sb.AppendLine();
                    sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", node.DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(code);
                    sb.AppendLine(String.Format("//- Code inherited form layout {0} end", node.DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// Always reports that the layout holds no selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}

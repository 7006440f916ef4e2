/*
 * Defines a designer grid node whose cell content comes from a dynamic layout held in a
 * LayoutContentNode child. Most members first look up that child and hand work to it: the grid
 * layout markup, the load code added to the generated source, and the variables, attributes and
 * SDT variables exposed for grid navigation. The three navigation lists keep a LayoutVariableNode
 * only when its LayoutSlotName matches the InternalName of a layout definition UI element flagged
 * UseInGridNavigation. Orders children are allowed only for grids with a base table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    internal class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            :
            base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The designer caption is the user-given InternalName when one is set; a null or empty
        /// name falls back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return this.InternalName;
                }
            }
        }

        /// <summary>
        /// For any GridType other than WithBaseTable, OrdersNode is removed from the base list of
        /// allowed child types, so orders cannot be added under this grid.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (GridType == GridType_Enum.WithBaseTable)
            {
                return base.GetSupportChildsTypes();
            }
            else
            {
                return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
            }
        }

        /// <summary>
        /// A LayoutContentNode child is required here. When it is missing, generation stops with an
        /// SDPanelDesignerException whose message names this grid by its InternalCaption, rather
        /// than emitting an empty layout.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
            if (contentNode != null)
            {
                return contentNode.GetGridLayout(s, layoutRoot);
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
            }
        }

        /// <summary>
        /// This is an iterator, so the lookup runs only when the result is enumerated. It yields
        /// nothing when there is no content node, and keeps only layout variables whose Source is
        /// Variable.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = contentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // Only the first UI element whose InternalName equals the slot name is
                            // considered. A variable with no matching element is left out.
                            LayoutDefinitionVariableNode matchingVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (matchingVariableNode != null &&
                                matchingVariableNode.UseInGridNavigation)
                            {
                                yield return node;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This uses the same slot-matching filter as GridVariables, applied to layout variables
        /// whose Source is Attribute.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = contentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode matchingVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (matchingVariableNode != null &&
                                matchingVariableNode.UseInGridNavigation)
                            {
                                yield return node;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the two iterators above, this builds a new BaseCollection on every read, so
        /// callers get a filled snapshot. That collection is empty when no content node exists.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> nodes = new BaseCollection<IGridSDTVariableNode>();

                LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = contentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode matchingVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (matchingVariableNode != null &&
                                matchingVariableNode.UseInGridNavigation)
                            {
                                nodes.Add(node);
                            }
                        }
                    }
                }

                return nodes;
            }
        }

        /// <summary>
        /// Copies the layout's standard "Load" method source into the grid's load code, framed by
        /// marker comments naming the dynamic layout. For example, a layout named Foo produces "//+
        /// Code inherited form layout Foo start", then the source, then the matching "//- ... end"
        /// line. Source that is empty or whitespace-only adds nothing.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

            if (contentNode != null)
            {
                string layoutloadMethodSource = contentNode.GetStandardMethodSource("Load");
                if (!string.IsNullOrEmpty(layoutloadMethodSource.Trim()))
                {
                    // This blank line separates the inherited block from whatever code sb already
                    // holds.
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(layoutloadMethodSource);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// This grid always reports that its layout has no selection variable, whatever the content
        /// node holds.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}

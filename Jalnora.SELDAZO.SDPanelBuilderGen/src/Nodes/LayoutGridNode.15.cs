/*
 * Represents a designer grid node whose cells come from a single LayoutContentNode child, and
 * routes most grid questions to that child. The three navigation properties each walk the
 * content's LayoutVariableNode children, filter them by source, and keep a node only when the UI
 * element whose InternalName equals its LayoutSlotName has UseInGridNavigation set.
 * GetGridContentLayout throws when no content child exists. The other members yield nothing or
 * append nothing in that case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        public override string InternalCaption
        {
            get
            {
                // An unset or empty internal name falls back to the base caption, so an unnamed
                // grid still shows a caption in the designer.
                return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : (string)this.InternalName;
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Orders are only offered as a child type when the grid has a base table. For any
            // other grid type, OrdersNode is filtered out of the inherited list.
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                return base.GetSupportChildsTypes();
            }

            return from t in base.GetSupportChildsTypes()
                   where t != typeof(OrdersNode)
                   select t;
        }

        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutContentNode content = (LayoutContentNode)this.GetChildByType<LayoutContentNode>();
            // Layout generation cannot proceed without a content child. The error message names
            // the grid by InternalCaption so that unnamed grids are still identifiable.
            if (content != null)
            {
                return content.GetGridLayout(s, layoutRoot);
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
        }

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                // The getter is an iterator, so this lookup and the filtering below run again on
                // every enumeration rather than once.
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // The first UI element with a matching name wins. A slot name with no
                            // matching element gives null, and that variable is skipped.
                            var layoutDefVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            // UseInGridNavigation is what decides membership. A variable whose
                            // slot exists but is not flagged is left out.
                            if (layoutDefVariableNode != null && layoutDefVariableNode.UseInGridNavigation)
                            {
                                yield return node as IGridVariableNode;
                            }
                        }
                    }
                }
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                // Same lookup as GridVariables, but only variables sourced from attributes are
                // kept.
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            var layoutDefVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (layoutDefVariableNode != null && layoutDefVariableNode.UseInGridNavigation)
                            {
                                yield return node as IGridAttributeNode;
                            }
                        }
                    }
                }
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Unlike the two iterator properties, this builds a collection eagerly. It returns
                // an empty collection, not null, when there is no content child.
                BaseCollection<IGridSDTVariableNode> sdts = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Only SDT-sourced variables are collected here. Variable and Attribute
                        // sources are handled by the two properties above.
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                           var layoutDefVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                           if (layoutDefVariableNode != null && layoutDefVariableNode.UseInGridNavigation)
                            {
                                // The explicit cast throws if a selected node does not implement
                                // IGridSDTVariableNode.
                                sdts.Add((IGridSDTVariableNode)node);
                            }
                        }
                    }
                }
                return sdts;
            }
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode content;
            content = this.GetChildByType<LayoutContentNode>();

            if (content != null)
            {
                string specificCode;
                specificCode = (string)content.GetStandardMethodSource("Load");
                // The inherited block is only emitted when the layout's Load source contains
                // something other than whitespace.
                if (!string.IsNullOrEmpty(specificCode.Trim()))
                {
                    // The blank line keeps the inherited block apart from whatever the caller has
                    // already written to the builder.
                    sb.AppendLine();
                    // The start and end marker lines both name the layout, resolved through the
                    // designer model, so the inherited code can be traced in the generated source.
                    sb.AppendLine("//+ Code inherited form layout " + content.DynamicLayout.GetName(this.FormDesignerPart.Model) + " start");
                    sb.AppendLine(specificCode);
                    sb.AppendLine("//- Code inherited form layout " + content.DynamicLayout.GetName(this.FormDesignerPart.Model) + " end");
                }
            }
        }

        protected override bool ContainsSelectionVariableInLayout()
        {
            // This grid always reports that its layout contains no selection variable, whatever
            // its content child holds.
            return false;
        }
    }
}

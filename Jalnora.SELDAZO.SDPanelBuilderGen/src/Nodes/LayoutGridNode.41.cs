/*
 * Represents a layout grid in the panel designer, whose behaviour comes from its LayoutContentNode
 * child as returned by GetChildByType. The grid layout and the Load code are taken from that
 * child. The navigation members pair each LayoutVariableNode with the layout-definition UI element
 * whose InternalName equals its LayoutSlotName. Each member keeps only variables of one source
 * kind whose element has UseInGridNavigation set. Without a content child, the layout call throws,
 * the navigation members are empty and no Load code is appended.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System.Collections.Generic;
using Artech.Common.Collections;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, typeof(LanviRa.Resources.Icons), "LayoutGrid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    internal class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {

        }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return (string)InternalName;
            }
        }
        /// <summary>
        /// Delegates to the content child; a grid without one cannot produce a layout and raises a
        /// designer exception whose message includes the grid's caption.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutContentNode content = base.GetChildByType<LayoutContentNode>();
            if (content != null)
                return content.GetGridLayout(s, layoutRoot);
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).InternalCaption));
        }
        /// <summary>
        /// Lazy iterator, so the lookups run only on enumeration; the for loop with its closing
        /// break runs at most once and acts as a null check on the content child.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                for (LayoutContentNode node = base.GetChildByType<LayoutContentNode>(); node != null; )
                {
                    var uiElementsParentNode = node.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode variableNode in node.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (variableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // FirstOrDefault takes the first element with a matching name; null
                            // means no element exists for the slot, and a match that is not a
                            // LayoutDefinitionVariableNode makes the cast throw.
                            var uiElementNode = (LayoutDefinitionVariableNode)uiElementsParentNode.Children.FirstOrDefault(n => (string)n.InternalName == variableNode.LayoutSlotName);
                            if (uiElementNode != null && uiElementNode.UseInGridNavigation)
                                yield return variableNode;
                        }
                    }
                    // Leaves the loop after one pass; there is no step expression, so without this
                    // the loop would repeat forever.
                    break;
                }
            }
        }
        /// <summary>
        /// Same matching as GridVariables, but keeps only variables whose source is Attribute.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                for (LayoutContentNode node = base.GetChildByType<LayoutContentNode>(); node != null; )
                {
                    var uiElementsParentNode = node.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode variableNode in node.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (variableNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            var uiElementNode = (LayoutDefinitionVariableNode)uiElementsParentNode.Children.FirstOrDefault(n => (string)n.InternalName == variableNode.LayoutSlotName);
                            if (uiElementNode != null && uiElementNode.UseInGridNavigation)
                                yield return variableNode as IGridAttributeNode;
                        }
                    }
                    // Ends the single pass over the content child.
                    break;
                }
            }
        }
        /// <summary>
        /// Unlike the two members above, this builds the whole collection eagerly on each get and
        /// returns it empty when there is no content child.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> sdtVarsGrid = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
                if (layoutContentNode != null)
                {
                    var uiElementsParentNode = layoutContentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode variableNode in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (variableNode.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            var node = (LayoutDefinitionVariableNode)uiElementsParentNode.Children.FirstOrDefault(n => (string)n.InternalName == variableNode.LayoutSlotName);
                            if (node != null && node.UseInGridNavigation)
                            {
                                // Direct cast, so a matching SDT-source variable that does not
                                // implement IGridSDTVariableNode throws here.
                                sdtVarsGrid.Add((IGridSDTVariableNode)variableNode);
                            }
                        }
                    }
                }
                return sdtVarsGrid;
            }
        }
        /// <summary>
        /// Copies the content layout's Load method source into the generated load code, framed by a
        /// blank line and start and end marker lines that name the layout; whitespace-only source
        /// adds nothing.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode c = this.GetChildByType<LayoutContentNode>();
            if (c != null)
            {
                string source = c.GetStandardMethodSource("Load");
                if (!string.IsNullOrWhiteSpace(source))
                {
                    sb.AppendLine();
                    sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", c.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(source);
                    sb.AppendLine(String.Format("//- Code inherited form layout {0} end", c.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }
        /// <summary>
        /// Always reports that the layout holds no selection variable, whatever the content child
        /// contains.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}

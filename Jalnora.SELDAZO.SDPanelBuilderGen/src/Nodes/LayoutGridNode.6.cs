/*
 * Builds a grid designer node whose row layout, navigation members and extra load code all come
 * from its LayoutContentNode child. Each of the three navigation properties walks the content's
 * LayoutVariableNode children and keeps those of one source kind (variable, attribute or SDT). A
 * kept node must also match, by LayoutSlotName, a layout-definition element flagged
 * UseInGridNavigation. Layout generation fails without a content child, while the navigation
 * properties and load-code hook then yield nothing. Orders children are offered only when the grid
 * is of the with-base-table kind.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.Collections;
using Artech.Genexus.Common.Types.Web;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils.TrnAttribute;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.UDM;
using System.Xml.XPath;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        { }

        /// <summary>
        /// The caption shown for the node is its InternalName, falling back to the base caption
        /// when the name is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }

        /// <summary>
        /// Orders only make sense against a base table, so for every other grid type OrdersNode is
        /// removed from the child types the base class allows.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (GridType == GridType_Enum.WithBaseTable)
            {
                return base.GetSupportChildsTypes();
            }
            else
            {
                return base.GetSupportChildsTypes()
                     .Where(t => t != typeof(OrdersNode));
            }
        }

        /// <summary>
        /// The content child produces the grid layout for the given size. Without one the grid
        /// cannot be laid out, so an SDPanelDesignerException naming this grid's caption is thrown.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            LayoutContentNode content = GetChildByType<LayoutContentNode>();
            if (content != null)
            {
                return content.GetGridLayout(s, layoutRoot);
            }
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
            }
        }

        /// <summary>
        /// This is a lazy iterator, so the content lookup and filtering run again on each
        /// enumeration. An empty sequence results when there is no content child.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                LayoutContentNode content = GetChildByType<LayoutContentNode>();

                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementNode = content.GetLayoutDefinitionUIElements();
                    
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // The first UI element whose InternalName equals the slot name is
                            // taken. For example, a variable node with slot "Price" is yielded
                            // only if the "Price" definition exists and has UseInGridNavigation
                            // set. Otherwise it is skipped.
                            LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)uiElementNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (varNode != null && varNode.UseInGridNavigation)
                            {
                                yield return node;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same slot-matching rule as GridVariables, but only for layout variables sourced from
        /// attributes. It is also evaluated lazily.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode content = GetChildByType<LayoutContentNode>();

                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementNode = content.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode varNode = 
                                (LayoutDefinitionVariableNode) uiElementNode.Children
                                .FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

                            if (varNode != null && varNode.UseInGridNavigation)
                            {
                                yield return node;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the two sibling properties, this fills a collection eagerly and returns it. The
        /// result reflects the children at the moment of the call and is empty when there is no
        /// content child.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> sdts = new BaseCollection<IGridSDTVariableNode>();

                LayoutContentNode content = GetChildByType<LayoutContentNode>();

                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementNode = content.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)uiElementNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (varNode != null && varNode.UseInGridNavigation)
                            {
                                sdts.Add(node);
                            }
                        }
                    }
                }

                return sdts;
            }
        }

        /// <summary>
        /// The layout's Load method source is appended so the grid's generated load code includes
        /// it. A blank line comes first, then the code between start and end marker comments that
        /// name the layout.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode content = GetChildByType<LayoutContentNode>();
            string loadCode;
            if (content != null)
            {
                loadCode = (string) content.GetStandardMethodSource("Load");
                // Source that is empty or only whitespace is skipped, so no empty marker pair is
                // emitted.
                if (!string.IsNullOrEmpty(loadCode.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(loadCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }
        
        /// <summary>
        /// A layout grid reports that its layout never holds a selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}

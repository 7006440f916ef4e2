/*
 * Designer node for a grid whose content comes from a dynamic layout. Nearly all of its work goes
 * to its LayoutContentNode child: the grid layout markup, the variables, attributes and SDT
 * variables used for grid navigation, and any Load code taken from the layout. Each of the three
 * member lists pairs a LayoutVariableNode with the layout definition element whose InternalName
 * equals its LayoutSlotName, and keeps the pair only when that element has UseInGridNavigation
 * set. Without a content child, the layout request throws, the three lists come back empty, and no
 * load code is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node kind LayoutGrid with its icon from the Icons resources, and shows
    /// InternalName, labelled Name, as the caption.
    /// </summary>
    [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute(
               "LayoutGrid",
               false,
               @"LanviRa.Resources.Icons, LayoutGrid",
               typeof(LanviRa.Resources.Icons),
               InternalNameVisible = true,
               InternalNameDescription = @"Name",
               CaptionProperties = @"InternalName"
           )]
    internal class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
                :base(parent, formDesignerPart)             
        {

        }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
        /// still gets a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                
                return this.InternalName;
            }
        }

        /// <summary>
        /// An OrdersNode child is offered only for WithBaseTable grids; for any other GridType it
        /// is filtered out of the base list of allowed child types.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                return base.GetSupportChildsTypes();
            }
            else
            {
                return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
            }           
        }

        /// <summary>
        /// Requires a LayoutContentNode child. Without one it throws an SDPanelDesignerException
        /// whose message names this grid by its InternalCaption.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
            if (content != null)
            {
                return content.GetGridLayout(s,layoutRoot);
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
            }
        }

        /// <summary>
        /// Lazy iterator, so the child lookup and the matching run again on each enumeration. It
        /// yields only nodes whose Source is Variable and whose slot has a matching layout element
        /// with UseInGridNavigation true.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    var layout = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {                            
                            // When several layout elements share the slot name, only the first one
                            // decides the result.
                            var layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layout.Children.FirstOrDefault(n => node.LayoutSlotName == n.InternalName);
                            if (layoutDefinitionVariableNode != null && layoutDefinitionVariableNode.UseInGridNavigation == true)
                            {
                                yield return node;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same slot matching as GridVariables, but only for nodes whose Source is Attribute.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    var layout = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            var layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layout.Children.FirstOrDefault(n => node.LayoutSlotName == n.InternalName);
                            if (layoutDefinitionVariableNode != null && layoutDefinitionVariableNode.UseInGridNavigation == true)
                            {
                                yield return node;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the two members above, this builds the whole list when the property is read. It
        /// returns an empty collection when there is no content child.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> outList = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    var layout = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            var layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layout.Children.FirstOrDefault(n => node.LayoutSlotName == n.InternalName);
                            if (layoutDefinitionVariableNode != null && layoutDefinitionVariableNode.UseInGridNavigation == true)
                            {
                                outList.Add(node);
                            }
                        }
                    }
                }
                return outList;
            }
        }

        /// <summary>
        /// Adds the layout's Load source to the generated code, placed between a start marker
        /// comment and an end marker comment. If the source is null, empty or whitespace, or there
        /// is no content child, nothing is added.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode layoutContentNode = null;
            string layoutSource;
            layoutContentNode = this.GetChildByType<LayoutContentNode>();
            if (layoutContentNode != null)
            { 
                layoutSource = layoutContentNode.GetStandardMethodSource("Load");
                if (!string.IsNullOrWhiteSpace(layoutSource))
                {
                    sb.AppendLine();
                    // Both markers get the layout name from the form designer part's model, so the
                    // start and end lines name the same layout.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(layoutSource);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// Layout grids always report that their layout has no selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}

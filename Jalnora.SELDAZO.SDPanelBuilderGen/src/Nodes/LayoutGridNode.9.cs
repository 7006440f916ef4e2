/*
 * Models a designer grid whose content comes from a LayoutContentNode child rather than from the
 * grid itself. Layout generation is handed to that child, and an exception is thrown when the
 * child is absent. Grid variables, attributes and SDT variables are found by filtering the child's
 * LayoutVariableNode children by source and matching each one by slot name to a layout definition
 * element flagged UseInGridNavigation. The layout's Load method source is appended to the
 * generated load code, and OrdersNode children are allowed only for grids of type WithBaseTable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq;
using System.Xml;
using Jalnora.Common.Extensions;
using Jalnora.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        #region Properties
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when no name is set; this caption also appears in
                // the missing-content error message.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;

                return InternalName;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// For any GridType other than WithBaseTable, OrdersNode is removed from the child types
        /// the base allows; the other types pass through unchanged.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
               return base.GetSupportChildsTypes();
            }

            return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
        }

        /// <summary>
        /// A LayoutContentNode child is required; without one an SDPanelDesignerException naming
        /// this grid's caption is thrown instead of returning a layout.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutContentNode contentNode = this.GetChildByType<LayoutContentNode>();
            if (contentNode != null)
                return contentNode.GetGridLayout(s, layoutRoot);
            else
                throw new Exception.SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
        }

        /// <summary>
        /// Lazily yields Variable-sourced layout variables, repeating the child lookup on every
        /// enumeration; with no content node the sequence is empty.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                LayoutContentNode contentNode = this.GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefUIElements = contentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode n in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (n.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // The definition element whose InternalName equals the variable's
                            // LayoutSlotName is looked up; the cast requires any match to be a
                            // LayoutDefinitionVariableNode.
                            LayoutDefinitionVariableNode layoutDefVar = (LayoutDefinitionVariableNode)layoutDefUIElements.Children.FirstOrDefault(delegate(BaseDesignerNode n1) { return n1.InternalName == n.LayoutSlotName; });
                            // For example, slot "A" matching an element "A" with
                            // UseInGridNavigation false is skipped, and so is a slot with no
                            // matching element.
                            if (layoutDefVar != null && layoutDefVar.UseInGridNavigation)
                                yield return n;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same slot-name and UseInGridNavigation filter as GridVariables, but keeps
        /// only Attribute-sourced variables.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode contentNode = this.GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefUIElements = contentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode n in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (n.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode layoutDefVar = (LayoutDefinitionVariableNode)layoutDefUIElements.Children.FirstOrDefault(delegate(BaseDesignerNode n1) { return n1.InternalName == n.LayoutSlotName; });
                            if (layoutDefVar != null && layoutDefVar.UseInGridNavigation)
                                yield return n;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the two lazy properties above, this collects the matches eagerly into a new
        /// collection, which is empty when there is no content node.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> res = new BaseCollection<IGridSDTVariableNode>();

                LayoutContentNode contentNode = this.GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefUIElements = contentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode n in contentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (n.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode layoutDefVar = (LayoutDefinitionVariableNode)layoutDefUIElements.Children.FirstOrDefault(delegate(BaseDesignerNode n1) { return n1.InternalName == n.LayoutSlotName; });
                            if (layoutDefVar  != null && layoutDefVar.UseInGridNavigation)
                                res.Add((IGridSDTVariableNode)n);
                        }
                    }
                }

                return res;
            }
        }
        #endregion


        #region Protected Methods
        /// <summary>
        /// Emits nothing when there is no content node or when the Load source is empty or
        /// whitespace only.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode contentNode = this.GetChildByType<LayoutContentNode>();
            string sSourceCode;

            if (contentNode != null)
            {
                sSourceCode = contentNode.GetStandardMethodSource("Load");
                if (!string.IsNullOrEmpty(sSourceCode.Trim()))
                {
                    // After a blank line, the layout's Load source is wrapped in start and end
                    // marker comments that carry the layout name resolved against the model.
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(sSourceCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// Returns false in every case, so this grid reports no selection variable in its layout
        /// whatever its children hold.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
        #endregion

    }
}

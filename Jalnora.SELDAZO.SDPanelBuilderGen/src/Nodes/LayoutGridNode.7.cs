/*
 * Describes a designer grid node whose content comes from a dynamic layout held in a child
 * LayoutContentNode. Most members look up that child and derive their result from it: the grid
 * layout for a given size, the variables, attributes and SDT variables offered for grid
 * navigation, and the layout's Load source merged into generated load code. When the grid type is
 * not WithBaseTable, orders children are removed from the allowed child types. Layout generation
 * throws if the content child is missing, while the other members then yield nothing or append
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Controls;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        /// <summary>
        /// A non-empty InternalName replaces the base caption, so the error message in
        /// GetGridContentLayout names the grid by the name the user gave it.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Orders only make sense for a grid over a base table, so every other grid type offers
            // the base child types minus OrdersNode.
            if (this.GridType == GridType_Enum.WithBaseTable)
                return base.GetSupportChildsTypes();//With Base Table
            else								 
                return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
        }

        protected override string GetGridContentLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            // The first LayoutContentNode child supplies the markup for the given size and layout
            // root.
            LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();

            if (layoutContentNode != null)
                return layoutContentNode.GetGridLayout(s, layoutRoot);

            // A layout grid cannot render without a content node, so this is reported as a
            // designer error rather than returning an empty layout.
            throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
        }

        /// <summary>
        /// Lazily yielded, so each enumeration re-reads the current children. A layout variable is
        /// included only when its source is Variable and the first UI element whose InternalName
        /// equals its LayoutSlotName is flagged UseInGridNavigation; variables with no matching
        /// slot are skipped.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                LayoutContentNode layout_content = GetChildByType<LayoutContentNode>();
                if (layout_content != null)
                {
                    LayoutDefinitionUIElementsNode ui_elements = layout_content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode variable in layout_content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (variable.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)ui_elements.Children.FirstOrDefault(n => n.InternalName == variable.LayoutSlotName);
                            if (var != null && var.UseInGridNavigation)
                                yield return variable;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same selection as GridVariables, but for layout variables whose source is Attribute.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode layout_content = GetChildByType<LayoutContentNode>();
                if (layout_content != null)
                {
                    LayoutDefinitionUIElementsNode ui_elements = layout_content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode variable in layout_content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (variable.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)ui_elements.Children.FirstOrDefault(n => n.InternalName == variable.LayoutSlotName);
                            if (var != null && var.UseInGridNavigation)
                                yield return variable;
                        }
                    }
                }
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Unlike the two iterators above, this collects the matches eagerly into a new
                // collection, so callers get an empty collection when there is no content child.
                BaseCollection<IGridSDTVariableNode> sdts = new BaseCollection<IGridSDTVariableNode>();

                LayoutContentNode layout_content = GetChildByType<LayoutContentNode>();
                if (layout_content != null)
                {
                    LayoutDefinitionUIElementsNode ui_elements = layout_content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode variable in layout_content.GetChildrenByType<LayoutVariableNode>())
                    {
                        // SDT-sourced variables go through the same slot lookup and navigation
                        // flag check before being cast to the SDT interface.
                        if (variable.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)ui_elements.Children.FirstOrDefault(n => n.InternalName == variable.LayoutSlotName);
                            if (var != null && var.UseInGridNavigation)
                                sdts.Add((IGridSDTVariableNode)variable);
                        }
                    }
                }

                return sdts;
            }
        }

        /// <summary>
        /// Inlines the content layout's own Load source into the grid's load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode l = this.GetChildByType<LayoutContentNode>();
            if (l != null)
            {
                String l_load = (String)l.GetStandardMethodSource("Load");
                // Whitespace-only source is treated as empty, so nothing, not even the markers, is
                // appended.
                if (!(String.IsNullOrEmpty(l_load.Trim())))
                {
                    sb.AppendLine();
                    // The start and end marker lines carry the layout's model name, e.g. a layout
                    // named Row yields lines ending in "layout Row start" and "layout Row end"
                    // around the inlined code.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", l.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(l_load);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", l.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// This grid never reports a selection variable in its layout.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}

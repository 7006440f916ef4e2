/*
 * Represents a grid in the panel designer whose layout and behaviour come from a child
 * layout-content node. The layout markup, the inherited Load code and the three navigation lists
 * (variables, attributes and SDT variables) are all read from that child. The navigation lists
 * take the content's layout variable nodes, filtered by source and by whether the UI-element
 * definition with the same slot name is marked for grid navigation. With no content child,
 * building the layout throws, the navigation lists are empty and no load code is added.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System.Linq;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    internal class LayoutGridNode : BaseGridNode
    {

        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override string InternalCaption
        {
            get
            {
                // An empty or null InternalName falls back to the base caption, so the error
                // raised in GetGridContentLayout always names the grid somehow.
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // An Orders child is allowed only for grids with a base table. For every other grid
            // type it is removed from the base list of allowed child types.
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                return base.GetSupportChildsTypes();
            }
            else
            {
                return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
            }
        }

        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // A grid with no content child has no layout source, so this is a hard error rather
            // than an empty layout.
            LayoutContentNode content = base.GetChildByType<LayoutContentNode>();
            if (content != null)
            {
                return content.GetGridLayout(s, layoutRoot);
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
            }
        }

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                // This is a lazy iterator, so the content child and its definitions are looked up
                // again on each enumeration, not when the property is read.
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();
                    foreach (var node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // A variable is matched to the first UI element whose InternalName
                            // equals its LayoutSlotName. The matched child must be a
                            // LayoutDefinitionVariableNode, or the cast throws. Variables with no
                            // matching element are skipped, as are those whose element is not
                            // marked UseInGridNavigation.
                            LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (uiElement != null && uiElement.UseInGridNavigation)
                                yield return node;
                        }
                    }
                }
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();
                    foreach (var node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        // This follows the same matching rule as GridVariables but keeps only
                        // nodes whose source is an attribute.
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (uiElement != null && uiElement.UseInGridNavigation)
                                yield return node;
                        }
                    }
                }
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Unlike the other two lists, this one is filled eagerly. Callers get a snapshot
                // taken when the property is read, and it is empty if there is no content child.
                BaseCollection<IGridSDTVariableNode> sdts = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode content = base.GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();
                    foreach (var node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (uiElement != null)
                            {
                                if (uiElement.UseInGridNavigation)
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
            LayoutContentNode content = base.GetChildByType<LayoutContentNode>();
            if (content != null)
            {
                // The layout's own Load source is copied into the grid's load code.
                string code = (string)content.GetStandardMethodSource("Load");

                // Whitespace-only source is ignored, so no empty marker block is produced.
                if (!string.IsNullOrEmpty(code.Trim()))
                {
                    sb.AppendLine();
                    // The start and end marker lines both name the source layout, so the inherited
                    // block can be found in the generated code.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(code);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }
        
        protected override bool ContainsSelectionVariableInLayout()
        {
            // Layout grids always report that their layout has no selection variable.
            return false;
        }
    }
}

/*
 * Builds a grid whose content comes from a child LayoutContentNode rather than from its own
 * columns. Layout generation is handed to that child, and generation fails when the child is
 * absent. The grid's variables, attributes and SDT variables are taken from the layout's
 * LayoutVariableNode children whose matching slot definition is flagged for grid navigation. The
 * layout's own Load code is copied into the grid's generated load code. OrdersNode children are
 * accepted only when the grid has a base table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.IO;
using Jalnora.Genexus.Common.Parts.ObjectReference;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Helpers.Structure.VariantStructures;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Visitor;
using Jalnora.SELDAZO.Common.XmlSchema;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.Logging;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    internal class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty, so an unnamed
            // grid still shows a caption.
            get { return string.IsNullOrEmpty((string)InternalName) ? base.InternalCaption : (string)InternalName; }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Without a base table there is nothing to order, so OrdersNode is filtered out of the
            // types the base class allows.
            if (GridType == GridType_Enum.WithBaseTable)
                return base.GetSupportChildsTypes();
            else
                return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
        }

        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutContentNode layout = this.GetChildByType<LayoutContentNode>();
            if (layout != null)
            {
                return layout.GetGridLayout(s, layoutRoot);
            }
            else
            {
                // A LayoutGrid cannot produce a layout on its own, so a missing content node stops
                // generation with a message naming this grid's caption.
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
            }
        }

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                // This is an iterator, so the lookup reruns on every enumeration; with no content
                // node the sequence is simply empty.
                LayoutContentNode layout = this.GetChildByType<LayoutContentNode>();
                if (layout != null)
                {
                    LayoutDefinitionUIElementsNode uiElems = layout.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in layout.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // Each layout variable is tied to its slot definition by comparing the
                            // element's InternalName with the variable's LayoutSlotName. The first
                            // matching element must be a LayoutDefinitionVariableNode, or the cast
                            // throws. With no match the variable is skipped.
                            LayoutDefinitionVariableNode n = (LayoutDefinitionVariableNode)uiElems.Children.FirstOrDefault(c => (string)c.InternalName == node.LayoutSlotName);
                            if (n != null && n.UseInGridNavigation)
                            {
                                // Only variables whose slot has UseInGridNavigation set are
                                // yielded. For example, a slot "Code" with the flag off keeps its
                                // variable out of this list.
                                yield return (IGridVariableNode)node;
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
                LayoutContentNode layout = this.GetChildByType<LayoutContentNode>();
                if (layout != null)
                {
                    LayoutDefinitionUIElementsNode uiElems = layout.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in layout.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Uses the same slot matching as GridVariables, but keeps only
                        // attribute-sourced entries.
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode n = (LayoutDefinitionVariableNode)uiElems.Children.FirstOrDefault(c => (string)c.InternalName == node.LayoutSlotName);
                            if (n != null && n.UseInGridNavigation)
                            {
                                yield return (IGridAttributeNode)node;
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
                // Unlike the two lazy properties above, SDT variables are collected eagerly into a
                // new collection, which is returned empty when there is no content node.
                BaseCollection<IGridSDTVariableNode> sdt = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode layout = this.GetChildByType<LayoutContentNode>();
                if (layout != null)
                {
                    LayoutDefinitionUIElementsNode uiElems = layout.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in layout.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode n = (LayoutDefinitionVariableNode)uiElems.Children.FirstOrDefault(c => (string)c.InternalName == node.LayoutSlotName);
                            // The same navigation filter applies, so an SDT variable whose slot is
                            // not flagged is left out.
                            if (n != null && n.UseInGridNavigation)
                                sdt.Add((IGridSDTVariableNode)node);
                        }
                    }
                }
                return sdt;
            }
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode layout = this.GetChildByType<LayoutContentNode>();
            if (layout != null)
            {
                string source = (string)layout.GetStandardMethodSource("Load");
                // Whitespace-only Load code counts as empty and emits nothing, not even the
                // markers.
                if (!string.IsNullOrEmpty(source.Trim()))
                {
                    sb.AppendLine();
                    // Start and end marker comments, naming the dynamic layout as resolved against
                    // the form's model, surround the copied code so it can be told apart in the
                    // generated source.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(source);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        protected override bool ContainsSelectionVariableInLayout()
        {
            // Always reports that the layout holds no selection variable, whatever its children
            // are.
            return false;
        }

    }
}

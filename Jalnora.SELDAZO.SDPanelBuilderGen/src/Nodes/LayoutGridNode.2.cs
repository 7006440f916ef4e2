/*
 * Builds a grid whose content comes from a LayoutContentNode child. It limits which child types
 * are offered by grid type, hands layout generation to that child, and takes the grid's variables,
 * attributes and SDT variables from the child's LayoutVariableNode children whose slot the layout
 * definition marks for grid navigation. It also copies the layout's Load source into the generated
 * load code. Each member looks up the LayoutContentNode child again on every call; without it the
 * lists come back empty and no load code is added, but layout generation throws.
 */
using Jalnora.Architecture.Common.Diagram.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LayoutGrid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override string InternalCaption
        {
            get
            {
                // An unnamed grid (null or empty InternalName) falls back to the base caption;
                // otherwise the name is cast to string and shown.
                return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : (string)InternalName;
            }

        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // OrdersNode stays a supported child only for a grid with a base table; any other grid
            // type gets the base list with that one type removed.
            if (GridType == GridType_Enum.WithBaseTable)
            {
                return base.GetSupportChildsTypes();
            }
            else
            { // When WithoutTable the OrdersNode  Should not be offered as supported child        
                return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
            }
        }

        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();
            // Layout generation cannot proceed without a content child, so its absence raises
            // SDPanelDesignerException naming this grid's caption instead of returning an empty
            // layout.
            if (layoutContent != null)
                return layoutContent.GetGridLayout(s, layoutRoot);
            else
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
        }

        /// <summary>
        /// Lazy iterator: the content child and its variables are read afresh on each enumeration,
        /// so changes to the tree show up the next time it is iterated.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                var layoutContent = GetChildByType<LayoutContentNode>();
                if (layoutContent != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefinitionUIElements = layoutContent.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode varNode in layoutContent.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Only Variable-sourced nodes count here; Attribute and SDT sources are
                        // picked up by the two properties below.
                        if (varNode.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // The slot name is matched against the definition elements'
                            // InternalName and the first match wins. If nothing matches, lvn is
                            // null and the node is skipped by the null-conditional check below.
                            LayoutDefinitionVariableNode lvn = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => (string)n.InternalName == varNode.LayoutSlotName);
                            if (lvn?.UseInGridNavigation == true)
                            {
                                yield return varNode;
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
                var layoutContent = GetChildByType<LayoutContentNode>();
                if (layoutContent != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefinitionUIElements = layoutContent.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode varNode in layoutContent.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Same filtering as GridVariables, but for Attribute-sourced nodes.
                        if (varNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode lvn = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => (string)n.InternalName == varNode.LayoutSlotName);
                            if (lvn?.UseInGridNavigation == true)
                            {
                                yield return varNode;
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
                // Unlike the two lazy properties above, this getter fills a new collection on
                // every read and returns it whole.
                BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();

                var layoutContent = GetChildByType<LayoutContentNode>();
                if (layoutContent != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefinitionUIElements = layoutContent.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode varNode in layoutContent.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (varNode.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode lvn = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => (string)n.InternalName == varNode.LayoutSlotName);
                            if (lvn?.UseInGridNavigation == true)
                            {
                                gridSDTVariables.Add(varNode);
                            }
                        }
                    }
                }

                return gridSDTVariables;
            }
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
            if (layoutContentNode != null)
            {
                string layoutLoad = layoutContentNode.GetStandardMethodSource("Load");
                // A Load method that is empty or only whitespace adds nothing, not even the marker
                // lines.
                if (!string.IsNullOrEmpty(layoutLoad.Trim()))
                {
                    sb.AppendLine();
                    // The copied source is wrapped in start and end marker comments that carry the
                    // layout's name from the model, so it can be told apart from the grid's own
                    // load code.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(layoutLoad);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// Always false: the base class's selection-variable handling never applies to a layout
        /// grid.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}

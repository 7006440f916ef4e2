/*
 * Defines a designer grid node whose content comes from a LayoutContentNode child. Every member
 * looks that child up again on each call, and the class keeps no state of its own. Layout
 * generation is passed to that child, and generation throws if the child is missing. Grid
 * variables, attributes and SDT variables come from the child's layout variable nodes. Each is
 * kept only when the matching layout definition entry is flagged for grid navigation. The child's
 * "Load" method source is copied into the generated load code between marker comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM.NodeProperties;

using Jalnora.SELDAZO.Common;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    #region Grid node definition

    [NodeDefinition("LayoutGrid", false, @"LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    internal class LayoutGridNode : BaseGridNode
    {
        #region Constructor

        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        #endregion Constructor


        #region Overrides

        /// <summary>
        /// Removes the Orders node option if the Grid type is not WBT
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Grids with a base table keep the full list of supported child types. Any other grid
            // type gets the same list with OrdersNode filtered out.
            if (GridType == GridType_Enum.WithBaseTable)
                return base.GetSupportChildsTypes();

            return base.GetSupportChildsTypes().Where(t => 
                                    t != typeof(OrdersNode));
        }

        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption instead of showing a
                // blank name.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;

                return InternalName;
            }
        }

        protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // The content child is required here. Without it, an exception is thrown that names
            // this grid by its caption.
            LayoutContentNode c = GetChildByType<LayoutContentNode>();
            if(null != c)
            {
                return c.GetGridLayout(s, layoutRoot);
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
            }
            

        }

        #endregion Overrides

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                // Runs lazily through yield, so the lookup happens when the result is enumerated,
                // not when the property is read. With no content child, the sequence is empty.
                LayoutContentNode lcn = GetChildByType<LayoutContentNode>();
                if (null != lcn)
                {
                    LayoutDefinitionUIElementsNode luef = lcn.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in lcn.GetChildrenByType<LayoutVariableNode>())
                    {
                        // A node is yielded only if its Source is Variable and a definition entry
                        // named like its slot has UseInGridNavigation set. For example, a node
                        // with slot "X" is skipped when no definition child is named "X" or that
                        // child's flag is false.
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // The first child whose InternalName equals the slot name must be a
                            // LayoutDefinitionVariableNode, as the cast requires.
                            LayoutDefinitionVariableNode definitionVariable = 
                                (LayoutDefinitionVariableNode)luef.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (null != definitionVariable)
                            {
                                if (definitionVariable.UseInGridNavigation)
                                {
                                    yield return node;
                                }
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
                LayoutContentNode lcn = GetChildByType<LayoutContentNode>();
                if (null != lcn)
                {
                    LayoutDefinitionUIElementsNode luef = lcn.GetLayoutDefinitionUIElements();
                    foreach(LayoutVariableNode node in lcn.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Same filtering as GridVariables, but it keeps nodes whose Source is
                        // Attribute.
                        if(node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode definitionVariable = 
                                (LayoutDefinitionVariableNode)luef.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if(null != definitionVariable)
                            {
                                if(definitionVariable.UseInGridNavigation)
                                {
                                    yield return node;
                                }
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
                // Unlike the two yield-based properties, this one fills a collection eagerly and
                // returns it. With no content child, it returns an empty collection rather than
                // null.
                BaseCollection<IGridSDTVariableNode> ret = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode lcn = GetChildByType<LayoutContentNode>();
                if (null != lcn)
                {
                    LayoutDefinitionUIElementsNode luef = lcn.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in lcn.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Keeps only SDT-sourced nodes whose definition entry is flagged for grid
                        // navigation, using the same slot-name match as the other two properties.
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode definitionVariable = 
                                (LayoutDefinitionVariableNode)luef.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (null != definitionVariable)
                            {
                                if (definitionVariable.UseInGridNavigation)
                                {
                                    ret.Add(node);
                                }
                            }
                        }
                    }
                }
                return ret;
            }
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode lcn = GetChildByType<LayoutContentNode>();            
            if(null != lcn)
            {
                string loadSource = lcn.GetStandardMethodSource("Load");
                // Load source that is empty or only whitespace adds nothing, not even the marker
                // lines.
                if(!string.IsNullOrEmpty(loadSource.Trim()))
                {
                    sb.AppendLine();
                    // The start and end marker lines both carry the dynamic layout's name,
                    // resolved against the designer model. This brackets the inherited Load code
                    // inside the generated output.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", lcn.DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(loadSource);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", lcn.DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }

        protected override bool ContainsSelectionVariableInLayout()
        {
            // Always reports that the layout holds no selection variable, whatever the content
            // child contains.
            return false;
        }
    }

    #endregion Grid node definition
}

/*
 * Models a grid in the panel designer tree whose content and variables come from a single
 * LayoutContentNode child. Layout generation is handed to that child, and the grid's variable,
 * attribute and SDT lists are the child's LayoutVariableNode entries, kept only when a matching
 * slot in the layout definition has UseInGridNavigation set. The child's "Load" method source is
 * copied into the grid's generated load code between start and end marker comments. Without a
 * content child, layout generation throws, the three lists come back empty and no load code is
 * added.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.Xml;
	using System.Linq;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using Artech.Common.Collections;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using LanviRa.Resources;

    /// <summary>
    /// CaptionProperties points at InternalName, which is also what InternalCaption below returns
    /// whenever it is set.
    /// </summary>
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    internal class LayoutGridNode : BaseGridNode
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        public override string InternalCaption
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // A null or empty name falls back to the base caption; a grid named "Grid1" is
                // captioned "Grid1".
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;

                return InternalName;
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // OrdersNode children are accepted only when the grid has a base table; otherwise the
            // base list is filtered lazily to drop that one type.
            if (GridType == GridType_Enum.WithBaseTable)
            {
                return base.GetSupportChildsTypes();
            }

            return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Only the first LayoutContentNode child matters here; it builds the layout for the
            // requested size against the given XML root.
            LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
            if (contentNode != null)
                return contentNode.GetGridLayout(s, layoutRoot);

            // A layout grid with no content child cannot produce a layout, so generation stops
            // with a designer error that names the grid by its caption.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
        }

        /// <summary>
        /// Built with yield, so the filter runs again on each enumeration rather than once when the
        /// property is read.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefinition = contentNode.GetLayoutDefinitionUIElements();
                    IEnumerable<LayoutVariableNode> allVariables = contentNode.GetChildrenByType<LayoutVariableNode>();
                    foreach (LayoutVariableNode node in allVariables)
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // A variable is matched to its definition by comparing its
                            // LayoutSlotName with each definition child's InternalName, and the
                            // first match wins. That match must be a LayoutDefinitionVariableNode,
                            // or the cast throws.
                            LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => (string)n.InternalName == node.LayoutSlotName);
                            // Variables with no matching slot, or whose slot is not used in grid
                            // navigation, are left out silently.
                            if (variableDefinition != null && variableDefinition.UseInGridNavigation)
                            {
                                yield return node;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same matching rules as GridVariables, but it keeps entries whose source is Attribute,
        /// again enumerated lazily.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefinition = contentNode.GetLayoutDefinitionUIElements();
                    IEnumerable<LayoutVariableNode> allVariables = contentNode.GetChildrenByType<LayoutVariableNode>();
                    foreach (LayoutVariableNode node in allVariables)
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => (string)n.InternalName == node.LayoutSlotName);
                            if (variableDefinition != null && variableDefinition.UseInGridNavigation)
                            {
                                yield return node;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the two lazy lists above, this one is collected eagerly, so the result reflects
        /// the tree at the moment the property is read.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Created before the null check so a grid with no content child returns an empty
                // collection instead of null.
                BaseCollection<IGridSDTVariableNode> resultList = new BaseCollection<IGridSDTVariableNode>();

                LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
                if (contentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutDefinition = contentNode.GetLayoutDefinitionUIElements();
                    IEnumerable<LayoutVariableNode> allVariables = contentNode.GetChildrenByType<LayoutVariableNode>();
                    foreach (LayoutVariableNode node in allVariables)
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => (string)n.InternalName == node.LayoutSlotName);
                            if (variableDefinition != null && variableDefinition.UseInGridNavigation)
                            {
                                resultList.Add(node);
                            }
                        }
                    }
                }

                return resultList;
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
            if (contentNode != null)
            {
                // The loaded text is trimmed only for the emptiness test, so code that is only
                // whitespace is skipped, while non-blank code is appended unchanged.
                string loadCode = contentNode.GetStandardMethodSource("Load");
                if (!string.IsNullOrEmpty(loadCode.Trim()))
                {
                    sb.AppendLine();
                    // The start and end markers both carry the layout's name resolved against the
                    // current model, so inherited code can be located in the generated source.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", contentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(loadCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", contentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// This grid always reports that its layout contains no selection variable, whatever its
        /// children hold.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}

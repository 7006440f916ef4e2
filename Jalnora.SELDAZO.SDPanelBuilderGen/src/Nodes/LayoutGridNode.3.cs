/*
 * Builds a designer grid node whose layout, navigation variables and extra load code all come from
 * the LayoutContentNode child that GetChildByType returns. The three grid-variable properties walk
 * that content node's LayoutVariableNode children and match each one, by LayoutSlotName, against
 * the InternalName of the layout definition's UI elements. They keep only variables whose matched
 * definition has UseInGridNavigation set, and they split them by Source. When no content node is
 * present, GetGridContentLayout throws, the variable properties yield nothing and no load code is
 * appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// LayoutGrid node. Enables a layout Grid configuration and provides direct access to layout variables.
	/// </summary>
	[NodeDefinitionAttribute("LayoutGrid", false, "LayoutGrid",
			InternalNameVisible = true,
			InternalNameDescription = "Name",
			CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{ }

		/// <summary>
		/// Uses the user-given name when there is one; a null or empty InternalName falls back to
		/// the base caption.
		/// </summary>
		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Without a base table the grid can not have orders.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				return base.GetSupportChildsTypes();
			}
			else
			{
				// Only OrdersNode is removed, and every other type the base supports stays
				// allowed; Where is lazy, so GridType is checked when this method is called, while
				// the base list is filtered only when the result is enumerated.
				return base.GetSupportChildsTypes().Where(t => (t != typeof(OrdersNode)));
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
            LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
            if (layoutContentNode != null)
            {
                return layoutContentNode.GetGridLayout(s, layoutRoot);
            }
            else
            {
                // The caption goes into the message so the user can tell which grid lacks content;
                // a grid without content cannot produce a layout at all.
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
            }
		}

        /// <summary>
        /// Runs as an iterator, so the children are read again on each enumeration and not when the
        /// property is read; only Variable-sourced slots are returned.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = layoutContentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // FirstOrDefault makes the first element with a matching name win, and
                            // no match gives null, which skips the variable; a matching element
                            // that is not a LayoutDefinitionVariableNode makes the cast throw.
                            LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => (n.InternalName == node.LayoutSlotName));
                            if (varNode != null && varNode.UseInGridNavigation)
                            {
                                yield return node;
                            }
                        }
                    }
                }
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = layoutContentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Here the definition lookup runs before the source test, so it is done
                        // for every variable, not only for attribute ones.
                        LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => (n.InternalName == node.LayoutSlotName));
                        if (varNode != null && varNode.UseInGridNavigation)
                        {
                            // Only Attribute-sourced variables count as grid attributes; Variable
                            // and SDT sources are taken by the sibling properties.
                            switch (node.Source)
                            {
                                case DynamicLayoutVariableSourceEnum.Attribute:
                                    yield return node;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the two properties above, this one fills a collection eagerly, so the snapshot is
        /// taken when the getter is called and later changes to the children are not seen.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridSDTVariableNode> nodes = new BaseCollection<IGridSDTVariableNode>();

                LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = layoutContentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => (n.InternalName == node.LayoutSlotName));
                            if (varNode != null && varNode.UseInGridNavigation)
                            {
                                nodes.Add(node);
                            }
                        }
                    }
                }

                return nodes;
            }
        }

        /// <summary>
        /// Copies the layout's own Load method source into the grid's load code, between start and
        /// end marker comments that carry the layout's name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
			if (layoutContentNode != null)
			{
				string loadCode = (string)layoutContentNode.GetStandardMethodSource("Load");
				// Trim makes whitespace-only source count as empty, so no empty marker block is
				// written.
				if (!string.IsNullOrEmpty(loadCode.Trim()))
				{
					// The blank line keeps the inherited block apart from any code already in the
					// builder.
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(loadCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// A layout grid always reports that its layout has no selection variable, whatever its
		/// children hold.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

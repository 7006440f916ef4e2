/*
 * Models a designer grid node whose layout and variables come from its first child layout content
 * node. The grid layout is delegated to that child and fails with an error if the child is absent.
 * Navigation variables, attributes and SDT variables are each the child's layout variables of one
 * source kind, kept only when the layout definition marks their slot for grid navigation. The
 * child's Load method source is also copied into the generated load code.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Common.Collections;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// Returns InternalName when it is set, so a node named "OrdersGrid" shows "OrdersGrid"; a
		/// null or empty name falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string ourInternalname = this.InternalName;
				if (string.IsNullOrEmpty(ourInternalname))
					return base.InternalCaption;
				else
					return ourInternalname;
			}
		}

		/// <summary>
		/// Delegates to the first LayoutContentNode child. With no such child it throws, and the
		/// message names the grid by its caption.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode node = this.GetChildByType<LayoutContentNode>();
			if (node != null)
				return node.GetGridLayout(s, layoutRoot);

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		/// <summary>
		/// Lazily yields Variable-sourced layout variables. Each one's LayoutSlotName is matched
		/// against the InternalName of the layout definition elements, the first match wins, and it
		/// is kept only if that element has UseInGridNavigation set. With no content node it yields
		/// nothing.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode node = this.GetChildByType<LayoutContentNode>();
				if (node != null)
				{
					LayoutNodes.LayoutDefinitionUIElementsNode layoutDefinitionUIElements = node.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode layoutVariableNode in node.GetChildrenByType<LayoutVariableNode>())
					{
						if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							LayoutDefinitionVariableNode nodeDesc = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => n.InternalName == (string)layoutVariableNode.LayoutSlotName);
							if (nodeDesc != null && nodeDesc.UseInGridNavigation)
							{
								yield return layoutVariableNode;
							}
						}
					}
				}
				yield break;
			}
		}

		/// <summary>
		/// Same filter as GridVariables but for Attribute-sourced layout variables. Slots with no
		/// matching definition element are skipped.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode node = this.GetChildByType<LayoutContentNode>();
				if (node != null)
				{
					LayoutNodes.LayoutDefinitionUIElementsNode layoutDefinitionUIElements = node.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode layoutVariableNode in node.GetChildrenByType<LayoutVariableNode>())
					{
						if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode nodeDesc = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => n.InternalName == (string)layoutVariableNode.LayoutSlotName);
							if (nodeDesc != null && nodeDesc.UseInGridNavigation)
							{
								yield return layoutVariableNode;
							}
						}
					}
				}
				yield break;
			}
		}

		/// <summary>
		/// Unlike the two iterators above, this builds a new collection eagerly on every access,
		/// using the same slot-matching and navigation-flag filter for SDT-sourced variables. The
		/// collection is empty when there is no content node.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> ret = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode node = this.GetChildByType<LayoutContentNode>();
				if (node != null)
				{
					LayoutNodes.LayoutDefinitionUIElementsNode layoutDefinitionUIElements = node.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode layoutVariableNode in node.GetChildrenByType<LayoutVariableNode>())
					{
						if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode nodeDesc = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => n.InternalName == (string)layoutVariableNode.LayoutSlotName);
							if (nodeDesc != null && nodeDesc.UseInGridNavigation)
							{
								ret.Add(layoutVariableNode);
							}
						}
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Appends the content node's Load method source between start and end marker comments that
		/// name the layout. Output is skipped when the source is only whitespace, so empty layouts
		/// add no markers.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode node = this.GetChildByType<LayoutContentNode>();
			if (node != null)
			{
				string methodCode = (string)node.GetStandardMethodSource("Load");
				if (!string.IsNullOrEmpty(methodCode.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", node.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(methodCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", node.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// A layout grid always reports that its layout has no selection variable.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

/*
 * Describes a grid node whose layout, navigation variables and load code all come from its
 * LayoutContentNode child. The grid layout is handed to that child, and an exception is thrown
 * when the child is missing. The three variable properties walk the child's LayoutVariableNode
 * children and keep those of one source kind. Each one is matched by LayoutSlotName against the
 * layout definition's UI elements, and only slots flagged UseInGridNavigation are kept. The
 * layout's Load method source is copied into the generated load code between marker comments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}



		/// <summary>
		/// A null or empty InternalName falls back to the base caption. This caption also appears
		/// in the missing-content error message.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.InternalName;
				}
			}
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The content child is required here, unlike in the variable properties, which just
			// return nothing without it.
			LayoutContentNode childByType = base.GetChildByType<LayoutContentNode>();
			if (childByType != null)
			{
				return childByType.GetGridLayout(s, layoutRoot);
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
				LayoutContentNode layoutContent = base.GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode elements = layoutContent.GetLayoutDefinitionUIElements();
					// This iterator runs lazily, so the lookups happen on each enumeration. For
					// example, a node with Source Variable and LayoutSlotName "Amount" is yielded
					// only if a UI element named "Amount" exists and has UseInGridNavigation set;
					// otherwise it is skipped.
					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// When several elements share a name, FirstOrDefault takes the first
							// one.
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)elements.Children.FirstOrDefault(n => (n.InternalName == node.LayoutSlotName));
							if (variableNode != null && variableNode.UseInGridNavigation)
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
			get
			{
				LayoutContentNode layoutContent = base.GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode elements = layoutContent.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						// This is the same filter as GridVariables, applied to attribute-sourced
						// slots.
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)elements.Children.FirstOrDefault(n => (n.InternalName == node.LayoutSlotName));
							if (variableNode != null && variableNode.UseInGridNavigation)
							{
								yield return node;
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
				// Unlike the two iterator properties, this builds its result eagerly. With no
				// content child it returns an empty collection, not null.
				BaseCollection<IGridSDTVariableNode> sdtVariables = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContent = base.GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode elements = layoutContent.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)elements.Children.FirstOrDefault(n => (n.InternalName == node.LayoutSlotName));
							if (variableNode != null && variableNode.UseInGridNavigation)
							{
								sdtVariables.Add(node);
							}
						}
					}
				}
				return sdtVariables;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContent = base.GetChildByType<LayoutContentNode>();
			if (layoutContent != null)
			{
				string loadSource = layoutContent.GetStandardMethodSource("Load");
				// A null, empty or whitespace-only Load source adds nothing, not even the blank
				// line or the markers.
				if (!string.IsNullOrWhiteSpace(loadSource))
				{
					sb.AppendLine();
					// The start and end markers name the layout, resolved through the designer's
					// model, around the copied source.
					sb.AppendLine($"//+ Code inherited form layout {layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)} start");
					sb.AppendLine(loadSource);
					sb.AppendLine($"//- Code inherited form layout {layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)} end");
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

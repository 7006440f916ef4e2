/*
 * Describes a designer node for a grid whose content and navigation data come from a
 * LayoutContentNode child. Grid layout, navigation variables, attributes, SDT variables and extra
 * Load code are all read from that child. Variables are matched to the layout's UI element
 * definitions by slot name. The OrdersNode child type is offered only when the grid is bound to a
 * base table. Without a content child, layout generation throws, the variable lists come back
 * empty and no Load code is appended.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Xml;

	using Jalnora.Common.Collections;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
	using LanviRa.Resources;

	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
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
				// An unset or empty InternalName falls back to the base caption, so the grid still
				// shows a caption.
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// OrdersNode is removed from the allowed child types unless GridType is WithBaseTable.
			if (GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();
			return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode contentNode = this.GetChildByType<LayoutContentNode>();
			if (contentNode != null)
				return contentNode.GetGridLayout(s, layoutRoot);
			// A layout grid cannot produce its layout without a content child, so generation stops
			// with an error naming the grid by its caption.
			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode definitionNode = layoutContentNode.GetLayoutDefinitionUIElements();
					// Yields only Variable-sourced entries whose slot has a matching definition
					// with UseInGridNavigation set; unmatched slots are skipped silently.
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source != DynamicLayoutVariableSourceEnum.Variable)
							continue;

						// Takes the first definition child whose InternalName equals the slot
						// name; the cast requires that child to be a LayoutDefinitionVariableNode.
						LayoutDefinitionVariableNode definitionVariableNode = (LayoutDefinitionVariableNode)definitionNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
						if (definitionVariableNode == null || !definitionVariableNode.UseInGridNavigation)
							continue;

						yield return node;
					}
				}
			}
		}

		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode definitionNode = layoutContentNode.GetLayoutDefinitionUIElements();
					// Same filtering as GridVariables but for Attribute-sourced entries; being an
					// iterator, the lookup reruns on each enumeration.
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source != DynamicLayoutVariableSourceEnum.Attribute)
							continue;

						LayoutDefinitionVariableNode definitionVariableNode = (LayoutDefinitionVariableNode)definitionNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
						if (definitionVariableNode == null || !definitionVariableNode.UseInGridNavigation)
							continue;

						yield return node;
					}
				}
			}
		}
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Unlike the two iterators above, SDT variables are collected eagerly into a new
				// collection on every property read.
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode definitionNode = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode definitionVariableNode = (LayoutDefinitionVariableNode)definitionNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (definitionVariableNode != null && definitionVariableNode.UseInGridNavigation)
								result.Add(node);
						}
					}
				}
				return result;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
			if (content == null)
				return;
			string source = content.GetStandardMethodSource("Load");
			// Trimming means a whitespace-only Load method adds nothing to the output.
			if (!String.IsNullOrEmpty(source.Trim()))
			{
				sb.AppendLine();
				// Inherited Load code is preceded by a blank line and wrapped between start and
				// end marker comments naming the layout.
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(source);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}

		protected override bool ContainsSelectionVariableInLayout()
		{
			// Layout grids always report that their layout contains no selection variable.
			return false;
		}
	}
}

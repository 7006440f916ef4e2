/*
 * A grid node whose content comes from a child LayoutContentNode. Layout generation is handed to
 * that child, and navigation variables, attributes and SDT variables are picked from the child's
 * LayoutVariableNode children by their source and by whether the matching layout slot is marked
 * for grid navigation. The layout's "Load" method source is spliced into the generated load code.
 * When no content child exists, the collections come out empty and load code is unchanged, but
 * layout generation throws.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		#region Constructor
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }
		#endregion

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName; 
			}
		}

		/// <summary>
		/// OrdersNode is allowed as a child only when GridType is WithBaseTable; otherwise it is
		/// filtered out of the base list lazily.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();
			return (from t in base.GetSupportChildsTypes()
					where t != typeof(Nodes.OrdersNode)
					select t);
		}

		/// <summary>
		/// A LayoutGrid without a content child cannot produce a layout, so this throws an
		/// SDPanelDesignerException naming the grid's caption.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode content = GetChildByType<LayoutContentNode>();
			if (content != null)
				return content.GetGridLayout(s, layoutRoot);

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
		}

		/// <summary>
		/// Lazy iterator: each Variable-sourced node is matched to the first layout definition
		/// child whose InternalName equals its LayoutSlotName, and yielded only if that slot has
		/// UseInGridNavigation set. For example, a node with slot "Total" is skipped when the
		/// "Total" slot has the flag off or no such slot exists.
		/// </summary>
		internal override IEnumerable<Nodes.IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					foreach (LayoutVariableNode node in GetChildByType<LayoutContentNode>().GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							LayoutDefinitionUIElementsNode layoutDefinition = content.GetLayoutDefinitionUIElements();
	
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableNode != null && variableNode.UseInGridNavigation)
								yield return node as Nodes.IGridVariableNode;							
						}
					}
				}
			}
		}

		/// <summary>
		/// Same matching rule as GridVariables, applied to nodes whose source is Attribute.
		/// </summary>
		internal override IEnumerable<Nodes.IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					foreach (LayoutVariableNode node in GetChildByType<LayoutContentNode>().GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionUIElementsNode layoutDefinition = content.GetLayoutDefinitionUIElements();

							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableNode != null && variableNode.UseInGridNavigation)
								yield return node as Nodes.IGridAttributeNode;
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike the two iterators above, this builds the whole collection eagerly and looks up
		/// the layout definition once, before the loop.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{	
			get 
			{
				BaseCollection<IGridSDTVariableNode> gridSDTVariableNodes= new BaseCollection< IGridSDTVariableNode>();
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinition = content.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableNode != null && variableNode.UseInGridNavigation)
								gridSDTVariableNodes.Add(node as Nodes.IGridSDTVariableNode);
						}
					}
				}
				return gridSDTVariableNodes;
			}
		}

		/// <summary>
		/// Appends nothing unless the layout's "Load" source has non-whitespace text.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode content = GetChildByType<LayoutContentNode>();
			if (content != null)
			{
				string source = content.GetStandardMethodSource("Load");
				if (source.Trim() != String.Empty)
				{
					//LINEBR.
					sb.AppendLine();
					// The start and end marker lines name the layout, so the inherited block can
					// be found in the generated code.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(source);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// This node type never reports a selection variable in its layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

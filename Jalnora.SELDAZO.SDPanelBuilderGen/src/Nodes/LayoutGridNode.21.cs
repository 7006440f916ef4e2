/*
 * Defines a designer grid node whose contents come from its LayoutContentNode child rather than
 * from its own children. Layout generation is delegated to that child, and the grid throws a
 * designer exception when the child is absent. Navigation variables, attributes and SDT variables
 * are the child's LayoutVariableNode entries that match a layout definition slot marked
 * UseInGridNavigation. The child's Load method source is also spliced into the grid's generated
 * load code between named start and end markers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		#region Constructor
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		#endregion

		#region Properties
		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption, so the caption
				// shown in error messages is never blank.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}
		#endregion
		#region Overrides
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// OrdersNode is offered as a child only for grids with a base table; every other grid
			// type gets the base list with that type removed.
			if (GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();

			return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

			if (contentNode != null)
				return contentNode.GetGridLayout(s, layoutRoot);

			// A LayoutGrid has no layout of its own, so a missing content child stops generation
			// with an error that names this grid.
			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			// Iterator getter: the children are re-scanned on each enumeration, so results reflect
			// the current tree rather than a snapshot.
			get
			{
				LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinitionUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode n in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (n.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// The slot is matched by comparing the definition child's InternalName
							// with LayoutSlotName, and the first match wins; the hard cast throws
							// if that child is not a LayoutDefinitionVariableNode.
							LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(node => node.InternalName == n.LayoutSlotName);
							if (layoutVar != null && layoutVar.UseInGridNavigation)
								yield return (IGridVariableNode)n;
						}
					}
				}
			}
		}

		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinitionUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode n in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						// Same filtering as GridVariables, but for entries whose source is an
						// attribute.
						if (n.Source == DynamicLayoutVariableSourceEnum.Attribute) //Attributes
						{
							LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(node => node.InternalName == n.LayoutSlotName);
							if (layoutVar != null && layoutVar.UseInGridNavigation)
								yield return (IGridAttributeNode)n;
						}
					}
				}
			}
		}

		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Unlike the two iterator getters above, this one builds the whole collection when
				// called, so later tree changes are not seen by a result already returned.
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinitionUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode n in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (n.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(node => node.InternalName == n.LayoutSlotName);
							if (layoutVar != null && layoutVar.UseInGridNavigation)
							{
								result.Add((IGridSDTVariableNode)n);
							}
						}
					}
				}
				return result;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode node = GetChildByType<LayoutContentNode>();
			if (node != null)
			{
				string loadSource = node.GetStandardMethodSource("Load");
				// Whitespace-only Load source is treated as empty, so no empty marker block is
				// emitted.
				if (!string.IsNullOrEmpty(loadSource.Trim()))
				{
					sb.AppendLine();
					// The start and end markers carry the layout's name resolved against the
					// model, which shows where the inherited code came from.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", node.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(loadSource);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", node.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		protected override bool ContainsSelectionVariableInLayout()
		{
			// Reports no selection variable in the layout, whatever the child nodes hold.
			return false;
		}
		#endregion overrides
	}
}

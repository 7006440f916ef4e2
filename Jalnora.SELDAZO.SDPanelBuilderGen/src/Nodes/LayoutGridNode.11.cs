/*
 * Represents a designer grid node whose cell content comes from a LayoutContentNode child rather
 * than from its own columns. Layout generation is delegated to that child, and the grid's
 * navigation variables, attributes and SDT variables are the child's LayoutVariableNodes whose
 * matching layout definition slot is flagged for grid navigation. The layout's own Load source is
 * copied into the grid's generated load code between named start and end markers.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Artech.Common.Collections;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Managers.DesignAssistance;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
	using Artech.Udm.Framework;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Text;
	using System.Xml;
	using LanviRa.Resources;
	using Artech.Architecture.Common.Objects;

	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption { get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : (string)this.InternalName; } }

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Orders children are offered only when the grid has a base table.
			if(this.GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();
			return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode)); //Remove Orders node from the list
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// A LayoutContentNode child is required here; without one, generation stops with an
			// exception naming this grid's caption.
			LayoutContentNode layoutContent = this.GetChildByType<LayoutContentNode>();
			if(layoutContent == null)
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
			return layoutContent.GetGridLayout(s, layoutRoot);
		}

		/// <summary>
		/// Lazily yields each LayoutVariableNode of the content child whose Source is Variable and
		/// whose slot is marked UseInGridNavigation; with no content child the sequence is empty.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode layoutContent = this.GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinition = (LayoutDefinitionUIElementsNode)layoutContent.GetLayoutDefinitionUIElements();
					var layoutVariables = layoutContent.GetChildrenByType<LayoutVariableNode>();
					foreach (LayoutVariableNode node in layoutVariables)
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// Slots are matched by comparing the definition child's InternalName
							// with the node's LayoutSlotName; if several match, only the first is
							// checked, and a node with no matching slot is skipped.
							LayoutDefinitionVariableNode layoutDefVariable = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (layoutDefVariable != null && layoutDefVariable.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same filtering as GridVariables, but selects nodes whose Source is Attribute.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode layoutContent = this.GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinition = (LayoutDefinitionUIElementsNode)layoutContent.GetLayoutDefinitionUIElements();
					var layoutVariables = layoutContent.GetChildrenByType<LayoutVariableNode>();
					foreach (LayoutVariableNode node in layoutVariables)
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode layoutDefVariable = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (layoutDefVariable != null && layoutDefVariable.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike the two properties above, this one builds the whole result in a collection when
		/// the getter runs, returning an empty collection when there is no content child.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContent = this.GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinition = layoutContent.GetLayoutDefinitionUIElements();
					var layoutVariables = layoutContent.GetChildrenByType<LayoutVariableNode>();
					foreach (LayoutVariableNode node in layoutVariables)
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode layoutDefVariable = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (layoutDefVariable != null && layoutDefVariable.UseInGridNavigation)
								gridSDTVariables.Add(node);
						}
					}
				}
				return gridSDTVariables;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContent = this.GetChildByType<LayoutContentNode>();
			if (layoutContent != null)
			{
				// The layout's Load source is copied only when it contains something other than
				// whitespace.
				string layoutCode = (string)layoutContent.GetStandardMethodSource("Load");
				if (!string.IsNullOrEmpty(layoutCode.Trim()))
				{
					sb.AppendLine();
					// The layout name is resolved against the designer part's model so the start
					// and end markers identify which layout the copied code came from.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(layoutCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// A layout grid never reports a selection variable in its layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

/*
 * Builds a panel grid from its LayoutContentNode child, which supplies the layout, the navigation
 * fields and the Load code. GetGridContentLayout passes the work to that child. The three grid
 * collection properties each walk the child's LayoutVariableNode children and pick one source
 * kind. They keep a node only when the layout definition has a slot with the same name that is
 * marked for grid navigation. AppendSpecificLoadCode copies the layout's Load source between
 * marker comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Core.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false
		, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription="Name",
		CaptionProperties="InternalName")]
	class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : 	base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty internal name falls back to the base caption.
				string internalName = this.InternalName;
				if (string.IsNullOrEmpty(internalName))
					return base.InternalCaption;
				else
					return internalName;
			}	
		}

		protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// A layout grid has no layout of its own, so it has nothing to render without a
			// content node. Generation then stops with a designer exception that names the grid by
			// its caption.
			LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
			if (layoutContentNode != null)
				return layoutContentNode.GetGridLayout(s, layoutRoot);
			else
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, 
					this.InternalCaption));
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layoutContentNode.GetLayoutDefinitionUIElements();
					// Each variable is checked against the definition's UI elements. The first
					// child whose InternalName equals the variable's LayoutSlotName decides the
					// result. If no child matches, or the matching slot is not used in grid
					// navigation, the variable is left out.
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						// Only Variable-sourced nodes are yielded here. Attribute and SDT sources
						// go to the sibling properties, so each node lands in at most one of the
						// three lists.
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// The cast expects the matching child to be a
							// LayoutDefinitionVariableNode. Any other node type with that name
							// throws InvalidCastException.
							LayoutDefinitionVariableNode variableInDefinition = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableInDefinition != null && variableInDefinition.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}

		/// <summary>
		/// The filtering is the same as in GridVariables, but for Attribute sources. Because of
		/// yield, it runs again on each enumeration.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode variableInDefinition = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableInDefinition != null && variableInDefinition.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}

		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// This property fills a collection up front instead of yielding. With no content
				// node, it returns an empty collection.
				BaseCollection<IGridSDTVariableNode> options = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode variableInDefinition = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableInDefinition != null && variableInDefinition.UseInGridNavigation)
							{
								options.Add((IGridSDTVariableNode)node);
							}
						}
					}
				}
				return options;
			}
		}
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();
			if (layoutContentNode != null)
			{
				string source = layoutContentNode.GetStandardMethodSource("Load");
				// Trimming first means a whitespace-only Load source adds nothing, not even the
				// markers.
				if (!String.IsNullOrEmpty(source.Trim()))
				{ 
					sb.AppendLine();
					// The start and end markers name the layout, looked up through the form's
					// model, around the copied code.
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(source);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}
		protected override bool ContainsSelectionVariableInLayout()
		{
			// Layout grids always report that their layout has no selection variable.
			return false;
		}
	}
}

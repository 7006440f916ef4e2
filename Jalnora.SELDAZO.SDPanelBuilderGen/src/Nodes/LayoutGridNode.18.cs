/*
 * Defines a designer grid node whose layout, navigation variables and load code all come from its
 * child LayoutContentNode. The three grid-variable getters walk that content node's
 * LayoutVariableNode children and filter them by source. Each keeps a node only when the
 * layout-definition UI element whose InternalName equals the node's LayoutSlotName is flagged
 * UseInGridNavigation. GetGridContentLayout hands layout generation to the content node.
 * AppendSpecificLoadCode copies the layout's Load method source into generated code between marker
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid",
							   false,
							   "LanviRa.Resources.Icons, LayoutGrid",
							   typeof(LanviRa.Resources.Icons),
							   InternalNameVisible = true,
							   InternalNameDescription = "Name",
							   CaptionProperties = "InternalName")]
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
				// An unnamed grid falls back to the base caption, so it still shows a caption and
				// gives the missing-content error message a name to report.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Only a grid with a base table keeps OrdersNode among the allowed child types; any
			// other grid type gets the base list with OrdersNode removed.
			if (this.GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();
			return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode contentNode = base.GetChildByType<LayoutContentNode>();
			// A missing content node is an error here, while the grid-variable getters below
			// simply return no items in that case.
			if (contentNode != null)
				return contentNode.GetGridLayout(s, layoutRoot);
			else
				throw (new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption)));
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			// This is an iterator, so the content-node lookup and filtering run again each time
			// the result is enumerated, not when the property is read.
			get
			{
				LayoutContentNode contentNode = base.GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = contentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// A slot with no UI element of that name gives null, and the node is
							// skipped, so only slots backed by a navigation-enabled definition are
							// returned.
							LayoutDefinitionVariableNode uiVariable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(node2 => ((BaseDesignerNode)node2).InternalName == ((LayoutVariableNode)node).LayoutSlotName);
							if (uiVariable != null && uiVariable.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}
		
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode contentNode = base.GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = contentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						// Same matching as GridVariables, but only for attribute-sourced layout
						// variables.
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode uiVariable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(node2 => ((BaseDesignerNode)node2).InternalName == ((LayoutVariableNode)node).LayoutSlotName);
							if (uiVariable != null && uiVariable.UseInGridNavigation)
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
				// Unlike the two iterator getters, this one fills a collection eagerly, so callers
				// get a snapshot taken at the time of the get.
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();

				LayoutContentNode contentNode = base.GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = contentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode uiVariable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(node2 => ((BaseDesignerNode)node2).InternalName == ((LayoutVariableNode)node).LayoutSlotName);
							if (uiVariable != null && uiVariable.UseInGridNavigation)
							{
								variables.Add(node);
							}
						}
					}
				}

				return variables;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode contentNode = this.GetChildByType<LayoutContentNode>();

			if (contentNode != null)
			{
				string loadCode = contentNode.GetStandardMethodSource("Load");

				// Source that is only whitespace counts as empty, so no marker lines are written
				// for a layout without real Load code.
				if (!string.IsNullOrEmpty(loadCode.Trim()))
				{
					sb.AppendLine();
					// The layout name appears in both the start and end marker, so the pair can be
					// matched in the generated source.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(loadCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}


		/// <summary>
		/// Always false: this grid reports no selection variable in its layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

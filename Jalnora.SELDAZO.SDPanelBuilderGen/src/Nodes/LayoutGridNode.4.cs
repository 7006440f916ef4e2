/*
 * Makes a designer grid node that takes its layout, navigation variables and Load code from its
 * LayoutContentNode child rather than defining them itself. Each member looks up that child every
 * time it runs. GetGridContentLayout throws when the child is absent, while the three variable
 * lists come back empty and no load code is written. Variables, attributes and SDT variables are
 * filtered by source and kept only when the layout slot definition with the same name is marked
 * UseInGridNavigation. OrdersNode children are allowed only when the grid has a base table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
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
				// An unnamed grid falls back to the base caption, so it still shows a caption.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (GridType == GridType_Enum.WithBaseTable)
			{
				return base.GetSupportChildsTypes();
			}
			else
			{
				// A grid without a base table has no table to order, so OrdersNode is dropped from
				// the allowed child types.
				return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
			}
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			// The error message names the grid by InternalCaption, which is its name when one is
			// set.
			if (contentNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
			return contentNode.GetGridLayout(s, layoutRoot);
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = contentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// The slot definition is the first UI element whose InternalName
							// equals the variable's LayoutSlotName. If none matches, the variable
							// is skipped. If the match is not a LayoutDefinitionVariableNode, the
							// cast throws.
							LayoutDefinitionVariableNode nodeDef = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (nodeDef != null && nodeDef.UseInGridNavigation)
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
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = contentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							// Same slot lookup as for variables, but only for attribute-sourced
							// entries.
							LayoutDefinitionVariableNode nodeDef = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (nodeDef != null && nodeDef.UseInGridNavigation)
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
				// Unlike the two lazy iterators above, this fills a collection when the getter
				// runs, so the children are read at that moment and not during enumeration.
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode nodeDef = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (nodeDef != null && nodeDef.UseInGridNavigation)
							{
								result.Add((IGridSDTVariableNode)node);
							}
						}
					}
				}
				return result;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			string loadRule = null;
			if (contentNode != null)
			{
				loadRule = contentNode.GetStandardMethodSource("Load");
			}
			else
				return;
			// A whitespace-only Load rule writes nothing. A nonblank rule gets a blank line before
			// it and is wrapped in start and end marker lines.
			if (!string.IsNullOrEmpty(loadRule.Trim()))
			{
				sb.AppendLine();
			}
			else
				return;
			// The layout name comes from the form designer part's model and is looked up again for
			// the closing marker.
			sb.AppendLine("//+ Code inherited form layout " + contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model) + " start");
			sb.AppendLine(loadRule);
			sb.AppendLine("//- Code inherited form layout " + contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model) + " end");
		}


		/// <summary>
		/// Layout grid cannot use the variable of the layout, but of the form.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

/*
 * Represents a designer grid whose content comes from a child LayoutContentNode, not from its own
 * definition. Most members look up that child with GetChildByType and hand work to it: the grid
 * layout, the load code to inline, and the variables, attributes and SDT variables used for grid
 * navigation. The three navigation lists share one filter. A LayoutVariableNode is kept when its
 * Source matches and the UI-elements entry whose InternalName equals its LayoutSlotName has
 * UseInGridNavigation set. Without a content child the lists are empty, no load code is added, and
 * asking for the layout throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using Jalnora.Core.Packages.WorkWithDevices.Support.IntelliSense;
using Jalnora.SELDAZO.CodeGen;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.IntelliSense;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
			
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption, so the node is
				// never shown without a caption.
				if(string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// OrdersNode is a valid child only when the grid has a base table; for any other
			// GridType it is filtered out of the base list.
			if(this.GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();

			return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode content = base.GetChildByType<LayoutContentNode>();
			// The content child is required here, unlike in the other members, and the error
			// message names the grid by its caption.
			if(content != null)
				return content.GetGridLayout(s, layoutRoot);
			else
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				// Search for the content node
				LayoutContentNode content = base.GetChildByType<LayoutContentNode>();
				if(content != null)
				{
					// Get the UI elements node
					LayoutDefinitionUIElementsNode elemsNode = content.GetLayoutDefinitionUIElements();

					// Because this getter uses yield, the children are read again on every
					// enumeration, so the result reflects later edits to the content node.
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if(node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// Slots are matched by name and the first match wins. A variable with
							// no matching entry is left out.
							LayoutDefinitionVariableNode defVarNode = (LayoutDefinitionVariableNode)elemsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if(defVarNode != null && defVarNode.UseInGridNavigation)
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
				// Search for the content node
				LayoutContentNode content = base.GetChildByType<LayoutContentNode>();
				if(content != null)
				{
					// Get the UI elements node
					LayoutDefinitionUIElementsNode elemsNode = content.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if(node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode defVarNode = (LayoutDefinitionVariableNode)elemsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if(defVarNode != null && defVarNode.UseInGridNavigation)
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
				// Unlike the two iterator properties above, this getter builds the list eagerly,
				// so the result is fixed when the property is read.
				var nodes = new BaseCollection<IGridSDTVariableNode>();

				// Search for the content node
				LayoutContentNode cnode = base.GetChildByType<LayoutContentNode>();
				if(cnode != null)
				{
					// Get the UI elements node
					LayoutDefinitionUIElementsNode elemsNode = cnode.GetLayoutDefinitionUIElements();

					// Get all the variables defined in the source base grid layout
					foreach (LayoutVariableNode node in cnode.GetChildrenByType<LayoutVariableNode>())
					{
						if(node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode defVarNode = (LayoutDefinitionVariableNode)elemsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if(defVarNode != null && defVarNode.UseInGridNavigation)
								nodes.Add((IGridSDTVariableNode)node);
						}	
					}
				}

				return nodes;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode content = base.GetChildByType<LayoutContentNode>();
			if(content != null)
			{
				string loadMethod = content.GetStandardMethodSource("Load");

				// The trim is used only for the emptiness test; the appended text keeps its
				// original whitespace.
				if(!string.IsNullOrEmpty(loadMethod.Trim()))
				{
					sb.AppendLine();
					// Start and end marker comments naming the source layout wrap the inherited
					// code.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(loadMethod);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		protected override bool ContainsSelectionVariableInLayout()
		{
			// This grid always reports that its layout holds no selection variable.
			return false;
		}
	}
}

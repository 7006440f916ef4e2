/*
 * Builds a designer grid node whose content comes from its child LayoutContentNode, which supplies
 * the generated grid layout, the navigation variables, attributes and SDT variables, and the
 * inherited load code. Without that child, GetGridContentLayout throws, the three Grid* properties
 * yield nothing, and no load code is appended. Each Grid* property matches a LayoutVariableNode to
 * the layout definition's UI element whose InternalName equals the node's LayoutSlotName. It keeps
 * the node only when that element has UseInGridNavigation set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Artech.Packages.Patterns;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid",
		 typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption, so the node always
				// shows some caption.
				if (String.IsNullOrEmpty((string)this.InternalName))
				{
					return base.InternalCaption;
				}
				return (string)this.InternalName;
			}
		}

		#region protected methods

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// OrdersNode children are allowed only for grids with a base table; any other grid
			// type gets the base list without them.
			if (GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();
			else
				return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));

		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode cn = this.GetChildByType<LayoutContentNode>();
			if (cn != null)
				return (string)(cn.GetGridLayout(s, layoutRoot));

			// The message is formatted with the caption, so a grid named "Items" with no content
			// child reports "Items" in the exception.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode cn = this.GetChildByType<LayoutContentNode>();
				if (cn != null)
				{
					// The definition elements are fetched once per enumeration and searched for
					// each layout variable in the loop below.
					var layoutDefinitionUIElementsNode = cn.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in cn.GetChildrenByType<LayoutVariableNode>())
					{						
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// FirstOrDefault means the first definition element with a matching
							// name wins, and later duplicates are ignored.
							var variableNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableNode != null && variableNode.UseInGridNavigation)
							{
								// The iterator is lazy, so the child lookup and filtering run
								// again each time the sequence is enumerated.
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
				LayoutContentNode cn = this.GetChildByType<LayoutContentNode>();
				if (cn != null)
				{
					var layoutDefinitionUIElementsNode = cn.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in cn.GetChildrenByType<LayoutVariableNode>())
					{						
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							var variableNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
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
				// This getter fills a collection eagerly, so the filtering runs once when the
				// property is read rather than during enumeration.
				BaseCollection<IGridSDTVariableNode> nodes = new BaseCollection<IGridSDTVariableNode>();

				LayoutContentNode cn = this.GetChildByType<LayoutContentNode>();
				if (cn != null)
				{
					var layoutDefinitionUIElementsNode = cn.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in cn.GetChildrenByType<LayoutVariableNode>())
					{						
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							var variableNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableNode != null && variableNode.UseInGridNavigation)
							{
								nodes.Add(node);
							}
						}
					}					
				}
				return nodes;
			}
		}
		#endregion

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode lcn = this.GetChildByType<LayoutContentNode>();
			if (lcn != null)
			{
				string loadCode = lcn.GetStandardMethodSource("Load");
				// Load source that is empty or only whitespace is skipped, so no empty marker
				// block is emitted.
				if (!string.IsNullOrEmpty(loadCode.Trim()))
				{
					sb.AppendLine();
					// Start and end marker comments wrap the inherited code and name the source
					// layout, resolved through the designer part's model.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", lcn.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(loadCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", lcn.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		protected override bool ContainsSelectionVariableInLayout()
		{
			// Layout grids always report no selection variable in their layout.
			return false;
		}

	}
}

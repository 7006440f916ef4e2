/*
 * A layout grid designer node that takes its content layout, navigation variables and extra load
 * code from one LayoutContentNode child. The grid variable, grid attribute and SDT variable lists
 * each walk that child's LayoutVariableNode children, keep those of one source kind, and keep only
 * those whose matching slot in the layout definition's UI elements is marked for grid navigation.
 * Grid content layout and extra load code are also handed to the content node, and building the
 * layout throws when that node is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using Jalnora.Common.Collections;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty internal name falls back to the base caption, so the node never
				// shows a blank caption.
				if (string.IsNullOrEmpty((string)InternalName))
				{
					return base.InternalCaption;
				}
				return (string)InternalName;
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// An OrdersNode may be a child only when the grid has a base table; for any other grid
			// type it is filtered out of the allowed child types.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				return base.GetSupportChildsTypes();
			}
			return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
			if (layoutContentNode != null)
			{
				return layoutContentNode.GetGridLayout(s, layoutRoot);
			}
			// A layout grid with no content child cannot produce a layout, so generation stops
			// with a designer exception that names the grid by its base caption.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, base.InternalCaption));
		}

		/// <summary>
		/// An iterator, so the children are walked again on each enumeration rather than once when
		/// the property is read.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinitionUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (BaseDesignerNode baseDesignerNode in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						LayoutVariableNode node = (LayoutVariableNode)baseDesignerNode;
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// The variable is matched to its layout slot by comparing the slot
							// name with each UI element's internal name, and the first match wins;
							// the cast expects that match to be a LayoutDefinitionVariableNode.
							LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == node.LayoutSlotName);
							// A variable whose slot has no matching element, or whose slot is not
							// used in grid navigation, is skipped.
							if (layoutDefinitionVariableNode != null && layoutDefinitionVariableNode.UseInGridNavigation)
							{
								yield return node;
							}
						}
					}
				}
				// With no content child the sequence is simply empty.
				yield break;
			}
		}

		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinitionUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (BaseDesignerNode baseDesignerNode in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						LayoutVariableNode node = (LayoutVariableNode)baseDesignerNode;
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == node.LayoutSlotName);
							if (layoutDefinitionVariableNode != null && layoutDefinitionVariableNode.UseInGridNavigation)
							{
								yield return node;
							}
						}
					}
				}
				yield break;
			}
		}

		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Unlike the two iterators above, this list is filled eagerly when the property is
				// read, using the same slot matching and navigation filter for SDT-sourced
				// variables.
				BaseCollection<IGridSDTVariableNode> baseCollection = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinitionUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (BaseDesignerNode baseDesignerNode in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						LayoutVariableNode node = (LayoutVariableNode)baseDesignerNode;
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == node.LayoutSlotName);
							if (layoutDefinitionVariableNode != null && layoutDefinitionVariableNode.UseInGridNavigation)
							{
								baseCollection.Add(node);
							}
						}
					}
				}
				return baseCollection;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
			if (layoutContentNode != null)
			{
				string str = layoutContentNode.GetStandardMethodSource("Load");
				// Load code that is empty or only whitespace adds nothing, not even the start and
				// end marker lines.
				if (!string.IsNullOrEmpty(str.Trim()))
				{
					sb.AppendLine();
					// The inherited code is placed between start and end marker comments that
					// carry the layout's name as resolved through the model.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(base.FormDesignerPart.Model)));
					sb.AppendLine(str);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(base.FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// Always false, so a layout grid never reports a selection variable in its layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

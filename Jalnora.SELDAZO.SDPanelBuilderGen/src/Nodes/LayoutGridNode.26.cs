/*
 * Defines a designer grid node whose content comes from a child LayoutContentNode. It hands
 * content layout to that child and builds its navigation variables, attributes and SDT variables
 * from the child's layout variables. It also copies the layout's Load method source into the
 * generated load code. All three member lists use the same filter: the variable's Source must
 * match, and the layout definition element whose InternalName equals the variable's LayoutSlotName
 * must have UseInGridNavigation set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using LanviRa.Resources;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		/// <summary>
		/// An unnamed grid shows the base caption; once InternalName is set, that name is the
		/// caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.InternalName;
				}
			}
		}
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// An OrdersNode child is offered only for grids with a base table; every other grid
			// type drops it from the allowed child types.
			if (this.GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();
			else
				return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}
		protected override string GetGridContentLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize size, XmlNode layoutRoot)
		{
			// Layout generation needs a LayoutContentNode child; without one it throws an
			// exception that names the grid's caption.
			LayoutContentNode firstLayout = this.GetChildByType<LayoutContentNode>();
			if (firstLayout != null)
				return firstLayout.GetGridLayout(size, layoutRoot);

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}
		/// <summary>
		/// This is a lazy iterator, so the children are read each time it is enumerated and not
		/// when the property is accessed.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode layout = this.GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layout.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layout.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// A variable whose slot name matches no definition element is skipped;
							// a matching element is cast, so it must be a
							// LayoutDefinitionVariableNode.
							LayoutDefinitionVariableNode definitionVariable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (definitionVariable != null && definitionVariable.UseInGridNavigation)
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
				LayoutContentNode layout = this.GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layout.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layout.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode definitionVariable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (definitionVariable != null && definitionVariable.UseInGridNavigation)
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
				// Unlike the two lazy properties above, the SDT list is filled at once and
				// returned as a finished collection.
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layout = this.GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutDefinitionUIElementsNode node1 = layout.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layout.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode definitionVariable = (LayoutDefinitionVariableNode)node1.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (definitionVariable != null && definitionVariable.UseInGridNavigation)
							{
								result.Add(node);
							}
						}
					}
				}
				return result;
			}
		}
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layout = this.GetChildByType<LayoutContentNode>();

			string loadDefinition;

			if (layout != null)
			{
				loadDefinition = layout.GetStandardMethodSource("Load");

				// A Load source that is empty or only whitespace adds nothing, not even the marker
				// lines.
				if (!string.IsNullOrEmpty(loadDefinition.Trim()))
				{
					sb.AppendLine();
					// Start and end marker comments carrying the layout's name wrap the inherited
					// Load code in the output.
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));

					sb.AppendLine(loadDefinition);

					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}
		/// <summary>
		/// A layout grid always reports that its layout contains no selection variable.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

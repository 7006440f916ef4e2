/*
 * Represents a layout grid in the panel designer whose content is supplied by a LayoutContentNode
 * child. Its caption falls back to the base caption when no internal name is set, and an
 * OrdersNode child is allowed only for grids with a base table. Layout generation, grid variables,
 * attributes, SDT variables and load code all read from the LayoutContentNode child. When that
 * child is missing, layout generation throws and the other members add nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), 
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
				// An empty or null InternalName falls back to the base caption. For example, a
				// name of "Grid1" gives "Grid1".
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		protected override System.Collections.Generic.IEnumerable<Type> GetSupportChildsTypes()
		{
			// Only grids of type WithBaseTable accept an OrdersNode child. Other grid types get
			// the base list with that type filtered out.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				return base.GetSupportChildsTypes();
			}
			else
			{
				return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
			}
		}

		/// <summary>
		/// Delegates to the content child. Without one, this throws, and the error message names
		/// the grid by its InternalCaption.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

			if (contentNode != null)
			{
				return contentNode.GetGridLayout(s, layoutRoot);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
			}
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				// This is an iterator, so the children are searched again each time the sequence
				// is enumerated.
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode definitionUIElementsNode = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// A layout variable is matched to a definition whose InternalName
							// equals its LayoutSlotName. The matched child must be a
							// LayoutDefinitionVariableNode, or the cast throws.
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)definitionUIElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							// A variable is returned only when a matching definition exists and is
							// marked for grid navigation.
							if (variableNode != null && variableNode.UseInGridNavigation)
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
					LayoutDefinitionUIElementsNode definitionUIElementsNode = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						// The filter matches GridVariables, but it keeps attribute-sourced
						// variables.
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)definitionUIElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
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
				// Unlike the two iterators above, this collects its results eagerly into a new
				// collection on each get.
				var items = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode definitionUIElementsNode = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)definitionUIElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableNode != null && variableNode.UseInGridNavigation)
							{
								// An SDT-sourced layout variable must also implement
								// IGridSDTVariableNode, or this cast throws.
								items.Add((IGridSDTVariableNode)node);
							}
						}
					}
				}
				return items;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

			if (contentNode != null)
			{
				string loadMethodContent = contentNode.GetStandardMethodSource("Load");
				// Trimming means whitespace-only Load code is skipped, and no markers are written
				// for it.
				if (!string.IsNullOrEmpty(loadMethodContent.Trim()))
				{
					sb.AppendLine();
					// Start and end marker comments enclose the inherited Load code. Both markers
					// carry the layout's name as resolved against the designer model.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(loadMethodContent);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// A layout grid always reports no selection variable in its layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

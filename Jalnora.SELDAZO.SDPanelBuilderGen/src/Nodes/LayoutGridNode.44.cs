/*
 * A grid node whose content comes from a LayoutContentNode child. It hands that child the job of
 * building the grid's layout. It exposes the child's layout variables that are marked for grid
 * navigation, split by source into variables, attributes and SDT variables. It also adds the
 * layout's Load method source to the generated load code. Each member looks up the child again on
 * every call, so nothing is cached between them.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDGenerator;
using Jalnora.SELDAZO.SDGenerator.Nodes;
using Jalnora.SELDAZO.SDGenerator.UI;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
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
				// Falls back to the base caption when the name is null or empty.
				if (String.IsNullOrEmpty((string)InternalName)) return base.InternalCaption;
				return (string)InternalName;
			}
		}

		protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// The grid cannot render without a content child, so a missing one raises a designer
			// error that names this grid.
			LayoutContentNode content = GetChildByType<LayoutContentNode>();
			if (content != null)
			{
				return content.GetGridLayout(s, layoutRoot);
			}
			else
				throw new Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		/// <summary>
		/// Built with yield, so the lookup runs again each time the result is enumerated, and
		/// nothing is produced when there is no content child.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode layout = GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinitionUINode = layout.GetLayoutDefinitionUIElements();
					IEnumerable<LayoutVariableNode> varsNode = layout.GetChildrenByType<LayoutVariableNode>();

					foreach (LayoutVariableNode node in varsNode)
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// The first definition child whose InternalName equals the slot name
							// is used; a variable with no match, or whose definition has
							// UseInGridNavigation off, is left out.
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutDefinitionUINode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableNode != null && variableNode.UseInGridNavigation)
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
				LayoutContentNode layout = GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinitionUINode = layout.GetLayoutDefinitionUIElements();
					IEnumerable<LayoutVariableNode> varsNode = layout.GetChildrenByType<LayoutVariableNode>();

					foreach (LayoutVariableNode node in varsNode)
					{
						// Same filter as GridVariables, but for attribute-sourced slots, each cast
						// to IGridAttributeNode.
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutDefinitionUINode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variableNode != null && variableNode.UseInGridNavigation)
								yield return (IGridAttributeNode)node;
						}
					}
				}
			}
		}

		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Unlike the two iterator properties, this fills a collection eagerly and returns
				// it, empty when there is no content child.
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();

				LayoutContentNode layout = GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinitionUINode = layout.GetLayoutDefinitionUIElements();
					IEnumerable<LayoutVariableNode> varsNode = layout.GetChildrenByType<LayoutVariableNode>();

					foreach (LayoutVariableNode node in varsNode)
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{

							LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutDefinitionUINode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

							if (variableNode != null && variableNode.UseInGridNavigation)
								variables.Add((IGridSDTVariableNode)node);
						}
					}

				}
				return variables;
			}
		}


		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode content;

			content = GetChildByType<LayoutContentNode>();
			if (content != null)
			{
				string value = (string)content.GetStandardMethodSource("Load");
				// Whitespace-only source adds nothing; otherwise the code sits between start and
				// end marker comments that carry the layout's name from the model.
				if (!value.Trim().Equals(string.Empty))
				{
					sb.AppendLine();
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(value);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		protected override bool ContainsSelectionVariableInLayout()
		{
			// Always reports that the layout has no selection variable.
			return false;
		}
	}
}

/*
 * Builds a designer grid node whose content comes from a dynamic layout, handing content layout,
 * navigation members and load code to its LayoutContentNode child. The three grid-member
 * properties walk that child's LayoutVariableNode children, keep those of one source kind, and
 * look up the layout-definition slot with the same name. A variable is kept only when that slot
 * exists and is marked for grid navigation. Without a content node, those properties are empty and
 * load code adds nothing, but layout generation throws.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName))]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so a grid named
		/// "Products" shows "Products".
		/// </summary>
		public override string InternalCaption
		{
			get
			{				
				if(string.IsNullOrEmpty((string)this.InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return (string)this.InternalName;
				}
			}
		}

		/// <summary>
		/// OrdersNode children are allowed only for a grid with a base table; for any other
		/// GridType they are filtered out of the base's supported types.
		/// </summary>
		protected override IEnumerable<System.Type> GetSupportChildsTypes()
		{
			if (this.GridType == GridType_Enum.WithBaseTable)
			{
				return base.GetSupportChildsTypes();
			}
			else
			{
				return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
			}
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode contentNode = base.GetChildByType<LayoutContentNode>();

			if(contentNode != null)
			{
				return contentNode.GetGridLayout(s, layoutRoot);
			}
			else
			{
				// The message includes the caption so the user can tell which grid lacks a content
				// node.
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
			}
		}

		/// <summary>
		/// Values are yielded lazily, so the content node and layout definition are read again on
		/// each enumeration.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode contentNode = base.GetChildByType<LayoutContentNode>();
				if(contentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutNode = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode variableNode in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (variableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// Matching is by name between the variable's LayoutSlotName and the
							// definition child's InternalName, and the first match wins. A
							// variable with no matching slot is dropped, and the cast requires the
							// matched child to be a LayoutDefinitionVariableNode.
							LayoutDefinitionVariableNode layoutDefVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == variableNode.LayoutSlotName);
							if(layoutDefVariableNode != null && layoutDefVariableNode.UseInGridNavigation)
							{
								yield return variableNode;
							}
						}
					}
				} 
			}
		}

		/// <summary>
		/// Applies the same slot and navigation filter as GridVariables, keeping only
		/// attribute-sourced variables.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode contentNode = base.GetChildByType<LayoutContentNode>();
				if(contentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutNode = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode variableNode in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (variableNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode layoutDefVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == variableNode.LayoutSlotName);
							if (layoutDefVariableNode != null && layoutDefVariableNode.UseInGridNavigation)
							{
								yield return variableNode;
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
				// Unlike the other two properties, this one fills a collection eagerly, so callers
				// get a snapshot taken when the getter runs.
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();

				LayoutContentNode contentNode = base.GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutNode = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode variableNode in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (variableNode.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode layoutDefVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == variableNode.LayoutSlotName);
							if (layoutDefVariableNode != null && layoutDefVariableNode.UseInGridNavigation)
							{
								result.Add((IGridSDTVariableNode)variableNode);
							}
						}
					}
				}
				return result;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{			
			LayoutContentNode contentNode = base.GetChildByType<LayoutContentNode>();

			if(contentNode != null)
			{
				// The content node's Load source is copied only when it holds more than
				// whitespace.
				string source = (string)contentNode.GetStandardMethodSource("Load");

				if (!string.IsNullOrEmpty(source.Trim()))
				{
					sb.AppendLine();
					// Inherited code is wrapped in start and end marker comments that name the
					// layout object, with the name resolved through the designer's model.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", ((Jalnora.Architecture.Common.Objects.KBObjectReference)contentNode.DynamicLayout).GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(source);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", ((Jalnora.Architecture.Common.Objects.KBObjectReference)contentNode.DynamicLayout).GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// Always returns false, so this grid never reports a selection variable in its layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

/*
 * Represents a layout grid in the panel designer whose grid layout, navigation items and extra
 * Load code all come from its LayoutContentNode child, found with GetChildByType.
 * GetGridContentLayout throws when that child is missing, while the three navigation lists are
 * simply empty. Each list keeps the child's LayoutVariableNode entries of one source (Variable,
 * Attribute or SDT) whose slot name matches, by InternalName, a definition in the layout's UI
 * elements that has UseInGridNavigation set.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Docking;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Packages.Patterns.PanelBuilder;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }

		/// <summary>
		/// Shows the user-given InternalName when one is set, and falls back to the base caption
		/// when it is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}

		/// <summary>
		/// An OrdersNode child is offered only when GridType is WithBaseTable; for any other grid
		/// type it is filtered out of the base list.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();
			else
				return base.GetSupportChildsTypes().Where(t => t != (typeof(OrdersNode)));
		}
		
		/// <summary>
		/// Hands layout generation for size s to the content child.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode layoutContent = base.GetChildByType<LayoutContentNode>();
			if (layoutContent != null)
			{
				return layoutContent.GetGridLayout(s, layoutRoot);
			}
			else
			{
				// Without a content child there is no layout to produce, so generation stops with
				// an error naming this grid's caption.
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
			}
		}

		/// <summary>
		/// Uses yield, so the child lookup and filtering run only when the caller enumerates, and
		/// again on each enumeration.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode layoutContent = base.GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layoutContent.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// Takes the first UI element whose InternalName equals the slot name;
							// a slot with no such element is skipped.
							LayoutDefinitionVariableNode def = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (def != null && def.UseInGridNavigation)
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
				LayoutContentNode layoutContent = base.GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layoutContent.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode def = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (def != null && def.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Unlike the two sibling properties, this collects its matches into a collection right
		/// away and returns it.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContent = base.GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layoutContent.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode def = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (def != null && def.UseInGridNavigation)
								result.Add(node);
						}
					}

				}
				return result;
			}
		}

		/// <summary>
		/// Appends the layout's own Load method source to sb, so the grid's generated Load code
		/// includes it.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContent = base.GetChildByType<LayoutContentNode>();
			String code = null;
			if (layoutContent != null)
			{
				code = layoutContent.GetStandardMethodSource("Load");
				// Whitespace-only source is ignored, so no empty marked block is written.
				if (!string.IsNullOrEmpty(code.Trim()))
				{
					sb.AppendLine();
					// Start and end marker lines name the source layout and bracket the copied
					// code.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}


		/// <summary>
		/// Always reports that the layout has no selection variable.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

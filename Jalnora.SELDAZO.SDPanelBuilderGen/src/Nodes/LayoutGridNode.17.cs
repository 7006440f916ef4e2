/*
 * Represents a grid in the panel designer whose layout comes from a dynamic layout held in a
 * LayoutContentNode child. Layout rendering, the variables, attributes and SDT variables used for
 * grid navigation, and the inherited Load code are all read from that child. The grid type decides
 * which child node types are accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent,FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty((string)this.InternalName))
				{
					return base.InternalCaption;
				}
				return (string)this.InternalName;
			}
		}

		/// <summary>
		/// An OrdersNode child is accepted only when the grid has a base table; for any other grid
		/// type it is filtered out of the base list.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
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
		/// The grid must hold a LayoutContentNode child; without one, generation stops with an
		/// exception that names this grid by its caption.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode content = base.GetChildByType<LayoutContentNode>();
			if (content != null)
			{
				return content.GetGridLayout(s, layoutRoot);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
			}
		}

		/// <summary>
		/// Runs lazily and yields nothing when there is no content child. A layout variable with a
		/// Variable source is yielded only if the first UI element whose InternalName equals its
		/// LayoutSlotName exists and has UseInGridNavigation set.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();
					foreach (var node in
						from n in content.GetChildrenByType<LayoutVariableNode>()
						where n.Source == DynamicLayoutVariableSourceEnum.Variable
						select n
					)
					{
						// The matched child is cast to LayoutDefinitionVariableNode, so a match of
						// another node type throws here rather than being skipped.
						LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
						if (uiElement != null && uiElement.UseInGridNavigation)
						{
							yield return node;
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same slot-name match and UseInGridNavigation filter as GridVariables, but keeps
		/// only variables whose source is Attribute.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();
					foreach (var node in
						from n in content.GetChildrenByType<LayoutVariableNode>()
						where n.Source == DynamicLayoutVariableSourceEnum.Attribute
						select n
					)
					{
						LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
						if (uiElement != null && uiElement.UseInGridNavigation)
						{
							yield return node;
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps only SDT-sourced variables with the same filter, but builds the whole collection
		/// eagerly on each read instead of yielding.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> sdtVariables = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();
					foreach (var node in
						from n in content.GetChildrenByType<LayoutVariableNode>()
						where n.Source == DynamicLayoutVariableSourceEnum.SDT
						select n
					)
					{
						LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
						if (uiElement != null && uiElement.UseInGridNavigation)
						{
							sdtVariables.Add(node);
						}
					}
				}

				return sdtVariables;
			}
		}
		/// <summary>
		/// Adds nothing when there is no content child or when the layout's Load source is blank
		/// after trimming.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
			if (content != null)
			{
				string loadSource = content.GetStandardMethodSource("Load");
				if (!string.IsNullOrEmpty(loadSource.Trim()))
				{
					sb.AppendLine();
					// The start and end marker lines both name the dynamic layout, so the
					// inherited block can be located in the generated code.
					sb.AppendLine("//+ Code inherited form layout " + content.DynamicLayout.GetName(this.FormDesignerPart.Model) + " start");
					sb.AppendLine(loadSource);
					sb.AppendLine("//- Code inherited form layout " + content.DynamicLayout.GetName(this.FormDesignerPart.Model) + " end");
				}
			}
		}

		/// <summary>
		/// A layout grid never reports a selection variable in its layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

/*
 * Represents a grid in the panel designer whose cells come from a LayoutContentNode child, fetched
 * with GetChildByType. That child supplies the grid's content layout, its navigation variables,
 * attributes and SDT variables, and any extra Load code. The three member lists follow the same
 * steps: read the content's variables, keep those of the wanted source kind, look up the matching
 * layout-definition element by LayoutSlotName, and keep only those whose element has
 * UseInGridNavigation set. Layout Load code is copied into the generated load code between marker
 * comments that name the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.IO;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.ModelProperties;
using Jalnora.Genexus.Common.Objects.Panel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignerNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutCode;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutEngine;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutModelParser;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.RuntimeNodes;
using LanviRa.Utils;
using LayoutActions = Jalnora.SELDAZO.SDPanelBuilderGen.LayoutEngine.LayoutActions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{ }

		public override string InternalCaption
		{
			get
			{
				// A user-given name wins; when InternalName is null or empty the base caption is
				// shown instead.
				if (String.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Orders children are offered only for grids with a base table; for any other
			// GridType, OrdersNode is filtered out of the base list.
			if (GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();

			return base.GetSupportChildsTypes().Where((t) => t != typeof(OrdersNode));
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode content = GetChildByType<LayoutContentNode>();
			// Without a content child there is no layout to emit, so generation stops with
			// SDPanelDesignerException naming this grid by its caption.
			if (content != null)
			{
				return content.GetGridLayout(s, layoutRoot);
			}

			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(
					String.Format(LanviRa.Resources.Messages.PELRETECLayoutGridMustIncludeContentNode,
						InternalCaption));
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				// Lazy iterator: the content child is read when the result is enumerated, not when
				// the property is accessed, and no content child yields an empty sequence.
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode lduiElements = content.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// A slot name with no matching element gives null and the node is
							// skipped below; an element of another type would make this cast throw
							// InvalidCastException.
							LayoutDefinitionVariableNode layoutVarNode = (LayoutDefinitionVariableNode)lduiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

							if (layoutVarNode != null && layoutVarNode.UseInGridNavigation)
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
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode lduiElements = content.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						// Same matching as GridVariables, but for nodes whose source is Attribute.
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode layoutVarNode = (LayoutDefinitionVariableNode)lduiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

							if (layoutVarNode != null && layoutVarNode.UseInGridNavigation)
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
				// Unlike the two iterators above, this list is filled eagerly and returned, and it
				// stays empty when there is no content child.
				BaseCollection<IGridSDTVariableNode> nodes = new BaseCollection<IGridSDTVariableNode>();

				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode lduiElements = content.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode layoutVarNode = (LayoutDefinitionVariableNode)lduiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

							if (layoutVarNode != null && layoutVarNode.UseInGridNavigation)
							{
								nodes.Add((IGridSDTVariableNode)node);
							}
						}
					}
				}

				return nodes;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode contentNode = this.GetChildByType<LayoutContentNode>();

			if (contentNode != null)
			{
				String code = (String)contentNode.GetStandardMethodSource("Load");

				// Load source that is empty or only whitespace adds nothing, not even the blank
				// line or markers.
				if (code.Trim() != String.Empty)
				{
					sb.AppendLine();
					// For a layout named Card the marker reads "//+ Code inherited form layout
					// Card start", and a matching end line follows the code.
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		protected override bool ContainsSelectionVariableInLayout()
		{
			// This grid type always reports that its layout holds no selection variable.
			return false;
		}
	}
}

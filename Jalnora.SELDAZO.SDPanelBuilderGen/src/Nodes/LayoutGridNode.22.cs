/*
 * Models a grid designer node whose content comes from a layout child. The allowed child types
 * depend on the grid type. Layout text and grid navigation entries are taken from the
 * LayoutContentNode child, which several members look up again on each call rather than caching.
 * Navigation variables, attributes and SDT variables are picked from that child's layout variables
 * by source kind, and only when a matching definition entry exists and has UseInGridNavigation
 * set. The content's Load code is copied into the generated source between start and end marker
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	class LayoutGridNode : BaseGridNode
	{
		#region Constructors

		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#endregion

		#region Overrides

		public override string InternalCaption
		{
			get
			{
				// An empty or null InternalName falls back to the base caption, so the node never
				// shows a blank caption.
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
			// OrdersNode is offered as a child only when the grid has a base table; for example, a
			// base list of [X, OrdersNode] becomes [X] for any other grid type.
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
			// A layout grid cannot produce layout text without its content child; when the child
			// is missing, the error message names the grid by its caption.
			LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
			if (content != null)
			{
				return content.GetGridLayout(s, layoutRoot);
			}
			else
			{
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
			}
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();

					// Only non-collection vars
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						// The LayoutSlotName is matched against the InternalName of the definition
						// elements, and the first match is cast, so that element must be a
						// LayoutDefinitionVariableNode; variables with no match are left out.
						// Because this is an iterator, the filtering runs only when the result is
						// enumerated.
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							LayoutDefinitionVariableNode def = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (def != null && def.UseInGridNavigation)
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
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();

					// Only non-collection vars
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						// Uses the same matching as GridVariables, but keeps only
						// attribute-sourced variables and casts each one to IGridAttributeNode.
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode def = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (def != null && def.UseInGridNavigation)
							{
								yield return (IGridAttributeNode)node;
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
				// Unlike the two iterator properties above, this one builds its whole result into
				// a collection before returning it.
				BaseCollection<IGridSDTVariableNode> nodes = new BaseCollection<IGridSDTVariableNode>();

				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();

					// Only non-collection vars
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode def = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							// Not found means we don't allow empty, so only consider if we're allowing empty
							if (def != null && def.UseInGridNavigation)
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
			LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
            string contentLoad;
			if (content != null)
			{
				contentLoad = (string)content.GetStandardMethodSource("Load");
				// Load source that is only whitespace is skipped, so no empty marker block is
				// emitted.
				if (!string.IsNullOrEmpty(contentLoad.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(this.FormDesignerPart.Model))); // Using this.FormDesignerPart.Model, as is the safest way to get the right model (we are in export form, rest does not matter)
					// The start and end marker lines both carry the layout name, so the inherited
					// code can be found in the generated output.
					sb.AppendLine(contentLoad);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		protected override bool ContainsSelectionVariableInLayout()
		{
			// Layout grids always report that their layout has no selection variable.
			return false;
		}

		#endregion
	}
}

/*
 * Provides a designer node for a grid whose content comes from a layout. Its content layout,
 * navigation variables and extra load code all come from a LayoutContentNode child. The three
 * navigation properties share one rule: a LayoutVariableNode of the matching source is kept only
 * when the layout definition's UI elements hold an element whose InternalName equals its
 * LayoutSlotName and whose UseInGridNavigation flag is set. The layout's Load method source is
 * appended to generated load code between start and end marker comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid",typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
	class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// Uses InternalName as the caption, falling back to the base caption when InternalName is
		/// null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// OrdersNode is offered as a child only for WithBaseTable grids; for every other grid
			// type it is filtered out of the base list.
			if(this.GridType == GridType_Enum.WithBaseTable)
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
			LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
			// A layout grid has no content layout of its own, so a missing LayoutContentNode child
			// raises an error naming this grid by its caption.
			if (content != null)
			{
				return content.GetGridLayout(s, layoutRoot);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
			}
		}

		/// <summary>
		/// Yields lazily, so the filter runs again on each enumeration; with no content child the
		/// sequence is empty.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if(content != null)
				{
					LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// When no UI element matches the slot name, FirstOrDefault gives null
							// and the variable is skipped.
							LayoutDefinitionVariableNode lVariable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (lVariable != null && lVariable.UseInGridNavigation)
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
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode lVariable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (lVariable != null && lVariable.UseInGridNavigation)
							{
								yield return node;
							}
						}
					}
				}
			}
		}		
		/// <summary>
		/// Unlike the two lazy properties, this one fills a collection at once, so the filter runs
		/// when the property is read.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> gridVariables = new BaseCollection<IGridSDTVariableNode>();

				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uiElements = content.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode lVariable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (lVariable != null && lVariable.UseInGridNavigation)
							{
								gridVariables.Add(node);
							}
						}
					}
				}
				return gridVariables;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
			if (content != null)
			{
				string loadContent = content.GetStandardMethodSource("Load");
				// Trimming means a Load source of only whitespace adds nothing to the generated
				// code.
				if(!string.IsNullOrEmpty(loadContent.Trim()))
				{
					sb.AppendLine();
					// The layout's name appears in both marker lines so the inherited block can be
					// found in the generated source.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(loadContent);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// This grid type always reports that its layout holds no selection variable.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

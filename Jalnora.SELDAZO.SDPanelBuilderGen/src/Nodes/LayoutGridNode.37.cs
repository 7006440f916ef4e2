/*
 * Builds a grid designer node whose row layout comes from a dynamic layout held in a child
 * LayoutContentNode. Layout generation, the navigation variables, attributes and SDT variables,
 * and the Load code all read from that one content child. Without that child, the layout call
 * throws and the collections come back empty. Navigation members are picked by matching each
 * layout variable's slot name against the layout's definition elements, keeping only those flagged
 * for grid navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]   
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// Used in messages such as the missing-content error, so a named grid shows its own name
		/// and an unnamed one falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}


		/// <summary>
		/// OrdersNode is offered as a child only when the grid has a base table; for any other grid
		/// type it is filtered out of the base list.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();
			
			return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}
		
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
			if(content != null)
				return content.GetGridLayout(s, layoutRoot);

			// The content child is required to produce a layout, so its absence raises an
			// exception naming this grid by its caption.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		/// <summary>
		/// Lazy iterator, so the lookup and filtering rerun on each enumeration. A variable with
		/// Source Variable is kept only if the first definition element whose InternalName equals
		/// its LayoutSlotName exists and has UseInGridNavigation set; an unmatched slot is skipped.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();

				if (content != null)
				{
					var layoutDefinitionUIElementsNode = content.GetLayoutDefinitionUIElements();
				
					foreach(var node in content.GetChildrenByType<LayoutVariableNode>())
					{						
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							var definitionVariableNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (definitionVariableNode != null && definitionVariableNode.UseInGridNavigation)
								yield return (IGridVariableNode)node;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same filter as GridVariables, applied to layout variables whose Source is Attribute.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();

				if (content != null)
				{
					var layoutDefinitionUIElementsNode = content.GetLayoutDefinitionUIElements();
				
					foreach(var node in content.GetChildrenByType<LayoutVariableNode>())
					{						
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							var definitionVariableNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (definitionVariableNode != null && definitionVariableNode.UseInGridNavigation)
								yield return (IGridAttributeNode)node;
						}
					}
				}
			}
		}


		/// <summary>
		/// Unlike the two iterators above, this builds the whole collection when the getter runs,
		/// returning it empty when there is no content child.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> sdts = new BaseCollection<IGridSDTVariableNode>();

				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();

				if (content != null)
				{
					var layoutDefinitionUIElementsNode = content.GetLayoutDefinitionUIElements();
				
					foreach(var node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							var definitionVariableNode = (LayoutDefinitionVariableNode)layoutDefinitionUIElementsNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == node.LayoutSlotName);
							if (definitionVariableNode != null && definitionVariableNode.UseInGridNavigation)
								sdts.Add((IGridSDTVariableNode)node);
						}
					}
				}

				return sdts;
			}
		}

		/// <summary>
		/// Copies the Load method source of the content's layout into the generated code, between
		/// start and end marker comments that carry the layout's name; whitespace-only code adds
		/// nothing.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			var content = this.GetChildByType<LayoutContentNode>();            
            if(content != null)
            {
                string loadCode = content.GetStandardMethodSource("Load");
                if (!string.IsNullOrEmpty(loadCode.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(loadCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
		}

		/// <summary>
		/// Indica si el layout grid contiene una seleccin de variables.
		/// </summary>
		/// <returns>true si es que contiene las variables, false de lo contrario</returns>        
		protected override bool ContainsSelectionVariableInLayout()
		{
			// Layout grids report no selection variable regardless of their content.
			return false;
		}
	}
}

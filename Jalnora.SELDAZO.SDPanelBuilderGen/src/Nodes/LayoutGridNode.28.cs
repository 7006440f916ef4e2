/*
 * Defines a designer node for a grid whose layout and navigable fields come from a child
 * LayoutContentNode. Building the grid layout, listing the variables, attributes and SDT variables
 * used in grid navigation, and emitting load code are all handed to that content child. When the
 * content child is absent, the navigation lists are empty and no load code is added, but building
 * the layout throws.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using LanviRa.Resources;
using Jalnora.Common;
using System.Linq;
using System.Collections.Generic;
using Jalnora.Common.Collections;
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart){}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption 
		{
			get 
			{ 
				if (string.IsNullOrEmpty((string)InternalName))
					return (base.InternalCaption);
				return (string)InternalName;
			}
		}

		/// <summary>
		/// OrdersNode is offered as a child type only when GridType is WithBaseTable; for any other
		/// grid type it is filtered out of the base list.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.GridType == GridType_Enum.WithBaseTable)
				return(base.GetSupportChildsTypes());
			return(base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode)));
		}

		/// <summary>
		/// A layout grid cannot render without content, so a missing LayoutContentNode is reported
		/// as a designer error naming this grid's caption.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
			if (content!=null)
				return content.GetGridLayout(s, layoutRoot);

			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		/// <summary>
		/// Lazily yields each layout variable whose Source is Variable, matched by LayoutSlotName
		/// against the InternalName of the UI elements. The first matching element decides, and the
		/// node is kept only if that element has UseInGridNavigation set.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{ 
			get
			{
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content!=null)
				{
					LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
					foreach(LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							LayoutDefinitionVariableNode layoutDefVariable = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n=>(string)n.InternalName==node.LayoutSlotName);
							if (layoutDefVariable!=null && layoutDefVariable.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same slot lookup and navigation filter as GridVariables, applied to layout variables
		/// whose Source is Attribute.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{ 
			get
			{
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content!=null)
				{
					LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
					foreach(LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode layoutDefVariable = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n=>(string)n.InternalName==node.LayoutSlotName);
							if (layoutDefVariable!=null && layoutDefVariable.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike the two lists above, this one is built eagerly into a collection when the
		/// property is read, keeping SDT-sourced variables cast to IGridSDTVariableNode.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{ 
			get
			{
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
				if (content!=null)
				{
					LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
					foreach(LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode layoutDefVariable = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n=>(string)n.InternalName==node.LayoutSlotName);
							if (layoutDefVariable!=null && layoutDefVariable.UseInGridNavigation)
								result.Add((IGridSDTVariableNode)node);
						}
					}
				}
				return(result);
			}
		}

		/// <summary>
		/// Copies the content's Load method source into the generated load code, between start and
		/// end marker comments that name the dynamic layout. If the source is only whitespace, for
		/// example "  ", Trim yields an empty string and nothing is appended.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode content = this.GetChildByType<LayoutContentNode>();
			if (content!=null)
			{
				string contentLoadCode = content.GetStandardMethodSource("Load");
				if (!string.IsNullOrEmpty(contentLoadCode.Trim()))
				{
					// The blank line keeps the inherited block apart from code already in the
					// builder.
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(contentLoadCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// Layout grids always report no selection variable in their layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return(false);
		}
	}
}

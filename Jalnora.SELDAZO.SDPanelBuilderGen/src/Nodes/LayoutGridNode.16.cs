/*
 * Supplies a designer grid node whose content comes from a dynamic layout held in a child
 * LayoutContentNode. The layout text, the grid's variable, attribute and SDT lists, and the extra
 * load code are all read from that child on each call, so nothing is cached here. Each list keeps
 * only layout variables of one source whose named slot in the layout definition is flagged for
 * grid navigation. Without the content child, the lists come out empty and no load code is added,
 * but asking for the layout throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Architecture.BL.Framework.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{	
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), 
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]
	internal class LayoutGridNode : BaseGridNode
	{
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "NodeDefinition")]
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}		

		/// <summary>
		/// An unnamed grid falls back to the base caption; once InternalName is set, it is shown as
		/// is.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}


		/// <summary>
		/// Orders children are offered only for grids bound to a base table; for any other grid
		/// type the base list is filtered to drop OrdersNode.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();

			return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}

		/// <summary>
		/// Layout generation is handed to the content child; a grid without one is a design error
		/// reported with its caption.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			if (contentNode != null)
			{
				return contentNode.GetGridLayout(s, layoutRoot);
			}

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		/// <summary>
		/// Lazy iterator, so the content child and layout definition are looked up anew on each
		/// enumeration. A variable whose slot name matches no definition child, or whose slot has
		/// UseInGridNavigation off, is skipped; if several definition children share the name,
		/// FirstOrDefault uses the first.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinition = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if ((layoutSlot != null) && layoutSlot.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same slot filter as GridVariables, but keeps nodes whose source is Attribute.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinition = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if ((layoutSlot != null) && layoutSlot.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}
	  
		/// <summary>
		/// Unlike the two iterators above, this list is filled eagerly, so the result is a snapshot
		/// taken when the getter runs.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> sdtVariables = new BaseCollection<IGridSDTVariableNode>();
						   
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

				if (contentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutDefinition = contentNode.GetLayoutDefinitionUIElements();				
						
					foreach (LayoutVariableNode node in contentNode.GetChildrenByType<LayoutVariableNode>())											
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if ((layoutSlot != null) && layoutSlot.UseInGridNavigation)
							{
								sdtVariables.Add(node);
							}
						}
					}
				}
				return sdtVariables;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

			if (layoutContentNode != null)
			{
				string loadMethodSource = layoutContentNode.GetStandardMethodSource("Load");

				// Trimming makes whitespace-only Load source count as empty, so no empty marked
				// block is written.
				if (!String.IsNullOrEmpty(loadMethodSource.Trim()))
				{
					sb.AppendLine();
					// The start and end markers name the dynamic layout, resolved through the
					// designer part's model, around the copied Load source.
					sb.AppendLine("//+ Code inherited form layout " + layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model) + " start");
					sb.AppendLine(loadMethodSource);
					sb.AppendLine("//- Code inherited form layout " + layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model) + " end");
				}
			}
		}

		/// <summary>
		/// Layout grids always report no selection variable in their layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}

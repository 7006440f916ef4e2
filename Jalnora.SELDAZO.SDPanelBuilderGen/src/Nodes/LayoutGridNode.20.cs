/*
 * Builds a grid node whose layout, navigation members and load code all come from its
 * LayoutContentNode child, as returned by GetChildByType. Without that child, layout generation
 * throws and the navigation collections are empty. Navigation members are picked from the
 * content's LayoutVariableNode children by their source kind. A variable is kept only when the UI
 * element whose InternalName equals its LayoutSlotName has UseInGridNavigation set. Orders
 * children are allowed only when the grid has a base table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		#region Properties

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption => String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
		#endregion

		
		
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// For any GridType other than WithBaseTable, OrdersNode is removed from the base list
			// of allowed child types, so such a grid cannot take an orders child.
			return GridType == GridType_Enum.WithBaseTable ? base.GetSupportChildsTypes() : base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}
		

		#region Layout

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			// The layout cannot be built without a content node, so its absence raises an
			// SDPanelDesignerException that names this grid by its caption.
			if (contentNode != null)
				return contentNode.GetGridLayout(s, layoutRoot);
			else
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}
		#endregion

		#region Code

		/// <summary>
		/// Lazily yields Variable-sourced entries. Each entry needs a matching UI element slot with
		/// UseInGridNavigation set, so an unmatched slot name drops the entry.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get	
			{
				LayoutContentNode content = GetChildByType<LayoutContentNode>();

				if (content != null)
				{
					LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

							if (layoutVariableNode != null && layoutVariableNode.UseInGridNavigation)
								yield return (IGridVariableNode)node;
						}
					}
				}
			}
		}

        /// <summary>
        /// Applies the same slot and navigation filter as GridVariables, but keeps
        /// Attribute-sourced entries.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                LayoutContentNode content = GetChildByType<LayoutContentNode>();

                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

                            if (layoutVariableNode != null && layoutVariableNode.UseInGridNavigation)
                                yield return (IGridAttributeNode)node;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the two iterators above, this getter fills a new collection eagerly on every read
        /// and returns it whole, empty when there is no content node.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get	
			{
				BaseCollection<IGridSDTVariableNode> ret = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode content = GetChildByType<LayoutContentNode>();

				if (content != null)
				{
					LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

							if (layoutVariableNode != null && layoutVariableNode.UseInGridNavigation)
							{
								ret.Add((IGridSDTVariableNode)node);
							}
						}
					}
				}
				return ret;
			}
		}


		internal override void AppendSpecificLoadCode(System.Text.StringBuilder sb)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			if (contentNode != null)
			{
				string loadSource = contentNode.GetStandardMethodSource("Load");
				// Load source that is empty or only whitespace is skipped, so no empty marked
				// block is appended.
				if (!string.IsNullOrEmpty(loadSource.Trim()))
				{
					sb.AppendLine();
					// The inherited code sits between start and end comment markers that name the
					// dynamic layout, resolved against the designer part's model.
					sb.AppendLine($"//+ Code inherited form layout {contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)} start");
					sb.AppendLine(loadSource);
					sb.AppendLine($"//- Code inherited form layout {contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)} end");
				}
			}
		}
		
		/// <summary>
		/// Reports no selection variable for layout grids, whatever the layout holds.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout() 
		{
			return false;
		}
		#endregion

	}
}

/*
 * Builds a grid node whose content is taken from its layout content child. The rendered grid
 * layout, the navigation variables, attributes and SDT variables, and the extra load code all come
 * from that child. Only layout variables whose matching layout-definition slot is flagged for grid
 * navigation are exposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	class LayoutGridNode : BaseGridNode
	{
		#region ctor

		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption.
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}

		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var layoutContent = GetChildByType<LayoutContentNode>();

			if (layoutContent != null)
			{
				return layoutContent.GetGridLayout(s, layoutRoot);
			}

			// A layout grid without a layout content child cannot be rendered, so generation stops
			// with a designer error naming this grid.
			throw new SDPanelDesignerException(String.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			// This is a deferred iterator: the children are read again on each enumeration, and it
			// yields nothing when there is no layout content child.
			get
			{
				var layoutContent = GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode layoutDef = layoutContent.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// The variable is linked to its definition slot by comparing the
							// slot's InternalName with LayoutSlotName; variables with no matching
							// slot are skipped.
							LayoutDefinitionVariableNode lnode = (LayoutDefinitionVariableNode)layoutDef.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

							if (lnode != null && lnode.UseInGridNavigation)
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
			// This uses the same slot matching and navigation filter as GridVariables, but keeps
			// Attribute-sourced entries.
			get
			{
				var layoutContent = GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode layoutDef = layoutContent.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode lnode = (LayoutDefinitionVariableNode)layoutDef.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

							if (lnode != null && lnode.UseInGridNavigation)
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
				// Unlike the two iterators above, this fills a collection eagerly, so the result
				// is a snapshot taken when the property is read.
				BaseCollection<IGridSDTVariableNode> sdtVars = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode layoutDef = layoutContent.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode lnode = (LayoutDefinitionVariableNode)layoutDef.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

							if (lnode != null && lnode.UseInGridNavigation)
							{
								sdtVars.Add(node);
							}
						}
					}
				}

				return sdtVars;
			}
		}

		#endregion

		#region Wiring to layout

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

			if (layoutContent != null)
			{
				string loadContent = layoutContent.GetStandardMethodSource("Load");

				// A Load method that is empty or only whitespace adds nothing, not even the marker
				// lines.
				if (!String.IsNullOrWhiteSpace(loadContent.Trim()))
				{
					sb.AppendLine();
					// The start and end marker lines both name the layout, so the inherited block
					// can be found in the generated source.
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(loadContent);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// The base selection-variable check is overridden to always report false for layout grids.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}

		#endregion
	}
}

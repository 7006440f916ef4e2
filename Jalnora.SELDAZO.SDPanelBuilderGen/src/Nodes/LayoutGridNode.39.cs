/*
 * Builds the designer node for a layout-based grid, which takes its grid layout, navigation
 * members and Load code from its LayoutContentNode child. Every member looks that child up with
 * GetChildByType. The grid-member properties pick the child's LayoutVariableNode entries of one
 * source kind and keep only those whose definition in the layout's UI elements has
 * UseInGridNavigation set. Without a content child, layout generation throws, the member
 * properties return nothing and no Load code is appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.UI;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.UI.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Framework.Edition;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using GeneXusObjects = Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Concrete = Jalnora.SELDAZO.ObjectDesigner.FormDesignerModel.Concrete;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition(nodeName: "LayoutGrid", canDuplicateNode: false, 
		resourceFile: "LanviRa.Resources.Icons, LayoutGrid", resources: typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = nameof(InternalName))
	]

	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{ }

		/// <summary>
		/// Shows InternalName as the caption, falling back to the base caption when the name is
		/// null or empty.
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
		/// A layout grid cannot render without a content child, so a missing one raises
		/// SDPanelDesignerException naming the grid by its caption instead of returning an empty
		/// layout.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
			if (layoutContentNode != null)
				return layoutContentNode.GetGridLayout(s, layoutRoot);
			else
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		/// <summary>
		/// Runs as a lazy iterator, so the child lookup and filtering happen again on each
		/// enumeration rather than once per property read.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{

			get
			{
				LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// Matches a variable to its definition by comparing the definition's
							// InternalName with the variable's LayoutSlotName; with no match the
							// variable is left out rather than treated as navigable.
							LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (definitionNode != null && definitionNode.UseInGridNavigation)
							{
								yield return node;
							}
						}
					}
				}

			}
		}

		/// <summary>
		/// Uses the same filtering as GridVariables, but keeps variables whose source is Atribute.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Atribute)
						{
							LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (definitionNode != null && definitionNode.UseInGridNavigation)
							{
								yield return node;
							}
						}
					}
				}

			}
		}

		/// <summary>
		/// Unlike the two iterator properties, this fills a collection eagerly, so each read
		/// returns a complete snapshot of the SDT-sourced variables.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> res = new BaseCollection<IGridSDTVariableNode>(); 
				LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode uiElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (definitionNode != null && definitionNode.UseInGridNavigation)
							{
								res.Add(node);
							}
						}
					}
				}

				return res;
			}
		}
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContentNode = base.GetChildByType<LayoutContentNode>();
			if (layoutContentNode != null)
			{
				string layoutLoad = layoutContentNode.GetStandardMethodSource("Load");
				// A Load source made only of whitespace adds nothing, not even the marker lines.
				if (!string.IsNullOrEmpty(layoutLoad.Trim()))
				{
					sb.AppendLine();
					// Start and end marker comments, both naming the layout, frame the inherited
					// code so it can be told apart from the grid's own Load code.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(layoutLoad);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}

			}
		}

		/// <summary>
		/// Reports that no selection variable is present, whatever the layout content holds.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}


	}
}

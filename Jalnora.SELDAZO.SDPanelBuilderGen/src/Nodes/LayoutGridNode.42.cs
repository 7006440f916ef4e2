/*
 * Builds a grid node whose content comes from one LayoutContentNode child. The layout XML is
 * delegated to that child, and the variables, attributes and SDT variables offered for grid
 * navigation are filtered from its LayoutVariableNode children. The child's Load method source is
 * also appended to generated load code. Each filter keeps a node only when a UI element of the
 * layout definition has an InternalName equal to the node's LayoutSlotName and is flagged
 * UseInGridNavigation. Without a content child, the layout call throws, while the other members
 * yield nothing or append nothing.
 */
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;

using LanviRa.Resources;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	class LayoutGridNode : BaseGridNode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so error messages
			// that use InternalCaption still name the grid.
			[MethodImpl(MethodImplOptions.NoInlining)] get => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			if (contentNode != null)
				return contentNode.GetGridLayout(s, layoutRoot);
			// A layout grid cannot render without a content child, so this reports the grid by
			// caption instead of returning an empty layout.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
		}
		/// <summary>
		/// This is an iterator, so the child lookup and filtering run again each time the sequence
		/// is enumerated, not when the property is read.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uIElements = content.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// Only the first UI element whose InternalName equals the slot name is
							// checked; if none matches, the node is skipped.
							LayoutDefinitionVariableNode variable = (LayoutDefinitionVariableNode)uIElements.Children.FirstOrDefault(n => (string)n.InternalName == node.LayoutSlotName);
							if ((variable != null) && (variable.UseInGridNavigation))
							{
								yield return node;
							}
						}
					}
				}

			}
		}
		internal override IEnumerable<IGridAttributeNode> GridAttributes {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uIElements = content.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						// The filter is the same as for GridVariables, but it keeps nodes whose
						// source is Attribute.
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode variable = (LayoutDefinitionVariableNode)uIElements.Children.FirstOrDefault(n => (string)n.InternalName == node.LayoutSlotName);
							if ((variable != null) && (variable.UseInGridNavigation))
							{
								yield return node;
							}
						}
					}
				}

			}
		}
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Unlike the two iterators above, this fills a collection eagerly and returns it,
				// empty when there is no content child.
				BaseCollection<IGridSDTVariableNode> vars = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					LayoutDefinitionUIElementsNode uIElements = content.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode variable = (LayoutDefinitionVariableNode)uIElements.Children.FirstOrDefault(n => (string)n.InternalName == node.LayoutSlotName);
							if ((variable != null) && (variable.UseInGridNavigation))
							{
								vars.Add((IGridSDTVariableNode)node);
							}
						}
					}
				}
				return vars;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			if (contentNode != null)
			{
				string code = (string)contentNode.GetStandardMethodSource("Load");
				// Trimming means a Load source of only whitespace, such as "  \n", appends nothing
				// at all.
				if (!string.IsNullOrEmpty(code.Trim()))
				{
					// A blank line separates the inherited block from the code already in the
					// builder, and the marker lines around it carry the layout's name.
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", contentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", contentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ContainsSelectionVariableInLayout()
		{
			// A layout grid always reports that its layout has no selection variable.
			return false;
		}
	}


}

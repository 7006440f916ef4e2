/*
 * Chooses the class name for an attribute's description label from the form's web form generator
 * and the node's place in the designer tree. For the WWPBA generator, the name follows the
 * DescriptionsLayout of the nearest attributes or filters container. For other generators, a base
 * name is picked by context, and "_Block" is appended when FieldGenerationHelper.DescriptionLayout
 * gives "Top".
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Core.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Helpers
{
	public static class AttributeDescriptionHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ClassType GetResponsiveLabelClass(BaseDesignerNode node)
		{
			IDescriptionsLayout parent;
			AttributesNode otherAttributesNode;

			// The WWPBA branch returns in every case and never reaches the "_Block" naming below.
			if ((node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WWPBA)
			{
				// An enclosing AttributesNode is preferred; a FiltersNode is used only when no
				// AttributesNode parent exists.
				parent = node.GetParent<AttributesNode>();
				if (parent == null)
				{
					parent = node.GetParent<FiltersNode>();
				}

				if (parent == null)
				{
					return new ClassType(node.FormDesignerPart.Model, "Label");
				}

				// Only "Top" and "Left" get their own names; any other layout value falls back to
				// "Label".
				if (parent.DescriptionsLayout == "Top")
				{
					return new ClassType(node.FormDesignerPart.Model, "K2BT_LabelTop");
				}

				if (parent.DescriptionsLayout == "Left")
				{
					return new ClassType(node.FormDesignerPart.Model, "K2BT_LabelLeft");
				}

				return new ClassType(node.FormDesignerPart.Model, "Label");
			}

			// Filter context is checked before attribute containers, so a node inside filters gets
			// the filter class even if an AttributesNode also encloses it. For example, a "Top"
			// layout gives "TextBlock_FilterDesc_Block".
			if (node.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(node.FormDesignerPart.Model, String.Format("TextBlock_FilterDesc{0}", (string)Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.FieldGenerationHelper.DescriptionLayout(node) == "Top" ? "_Block": ""));
			}

			otherAttributesNode = node.GetParent<AttributesNode>();
			if (otherAttributesNode != null)
			{
				// Attributes under a grid or a multiple-selection node share the box-title class.
				if (otherAttributesNode.Parent is BaseGridNode)
				{
					return new ClassType(node.FormDesignerPart.Model, String.Format("TextBlock_BoxTitle{0}", (string)Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.FieldGenerationHelper.DescriptionLayout(node) == "Top" ? "_Block": ""));
				}

				if (otherAttributesNode.Parent is MultipleSelectionNode)
				{
					return new ClassType(node.FormDesignerPart.Model, String.Format("TextBlock_BoxTitle{0}", (string)Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.FieldGenerationHelper.DescriptionLayout(node) == "Top" ? "_Block": ""));
				}
			}

			// This is the default for every other placement, for example "TextBlock_TrnAttDesc"
			// when the layout is not "Top".
			return new ClassType(node.FormDesignerPart.Model, String.Format("TextBlock_TrnAttDesc{0}", (string)Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.FieldGenerationHelper.DescriptionLayout(node) == "Top" ? "_Block": ""));
		}
	}
}

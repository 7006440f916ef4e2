/*
 * Builds theme class names for field description labels in the web panel designer. The left and
 * right text helpers append a side label to a theme class. DescriptionLayout takes the layout from
 * the nearest ancestor implementing IDescriptionsLayout, or else from the model's designer
 * settings. GetResponsiveLabelClass chooses a label class from the form's generator type, the
 * enclosing filters or attributes node, and that layout.
 */
using Artech.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Helpers
{
	public static class FieldGenerationHelper
	{
		public static string GetLeftTextClasses(ClassType themeClass)
		{
			// A null theme class yields an empty string; otherwise the result is the class's
			// string form, a space and LeftLabel, e.g. a class that prints as Attribute gives
			// "Attribute LeftLabel".
			return themeClass == null ? string.Empty : string.Format("{0} {1}", themeClass, "LeftLabel");
		}

		public static string GetRightTextClasses(ClassType themeClass)
		{
			return themeClass == null ? string.Empty : string.Format("{0} {1}", themeClass, "RightLabel");
		}

		public static string DescriptionLayout(BaseDesignerNode node)
		{
			IDescriptionsLayout parent = BaseDesignerNode.GetParentOfType<IDescriptionsLayout>(node);
			return parent != null
					   ? parent.DescriptionsLayout
					   : WebPanelDesignerSettings.Get(node.Model).DescriptionsLayout;
		}

		public static ClassType GetResponsiveLabelClass(BaseDesignerNode node)
		{
			// For the abstract generator only the AttributesNode parent, or failing that the
			// FiltersNode parent, decides: Top and Left map to their K2BT classes, and any other
			// layout or no such parent gives Label.
			if ((node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				IDescriptionsLayout parent = node.GetParent<AttributesNode>() ?? (IDescriptionsLayout)node.GetParent<FiltersNode>();
				if (parent != null)
				{
					if (parent.DescriptionsLayout == "Top")
					{
						return new ClassType(node.FormDesignerPart.Model, "K2BT_LabelTop");
					}

					if (parent.DescriptionsLayout == "Left")
					{
						return new ClassType(node.FormDesignerPart.Model, "K2BT_LabelLeft");
					}
				}
				return new ClassType(node.FormDesignerPart.Model, "Label");
			}
			// For other generators the _Block suffix is added only when the resolved layout is
			// Top, e.g. a filter field under a Top layout gets TextBlock_FilterDesc_Block.
			if (node.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(node.FormDesignerPart.Model, "TextBlock_FilterDesc" + (DescriptionLayout(node) == "Top" ? "_Block" : ""));
			}

			var att = node.GetParent<AttributesNode>();

			if (att!= null)
			{
				// Attributes directly inside a grid or multiple-selection node use the box-title
				// class; every other field falls through to the transaction attribute class.
				if (att.Parent is BaseGridNode || att.Parent is MultipleSelectionNode)
				{
					return new ClassType(node.FormDesignerPart.Model, "TextBlock_BoxTitle" + (DescriptionLayout(node) == "Top" ? "_Block" : ""));
				}
			}

			return new ClassType(node.FormDesignerPart.Model, "TextBlock_TrnAttDesc" + (DescriptionLayout(node) == "Top" ? "_Block" : ""));
		}
	}
}

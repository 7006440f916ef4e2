/*
 * Supplies default values for the attribute node's designer properties when none are set
 * explicitly. The values come from the referenced knowledge-base attribute, the enclosing grid's
 * transaction, the node's place in the tree and the web form's style. GetDefaultValue dispatches
 * on the property name, and private helpers walk up the parent chain to find the enclosing grid
 * and its transaction. Unknown property names throw a WebPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("Label", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.WhenNecessary, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.WhenNecessary, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.WhenNecessary, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.WhenNecessary, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.WhenNecessary, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.WhenNecessary, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.WhenNecessary, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.WhenNecessary, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.WhenNecessary, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.WhenNecessary, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WhenNecessary, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.WhenNecessary, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.WhenNecessary, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WhenNecessary, "SelectionSummary_{InternalName}", true)]
	[ObjectDesigner.Interop.NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
	InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,
		ObjectDesigner.Commands.IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// The return value follows two patterns. Cases that return directly report true even when
		// value is false or an empty string. Cases that end in break (LeftTextTheme,
		// RightTextTheme, AlternateText, Theme) fall through to the final line, which reports true
		// only when value is non-null. For example, Theme on a grid column with no attribute
		// reference leaves value null, so the method returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			Jalnora.Genexus.Common.Objects.Attribute attribute;
			IEnumerable<TransactionAttribute> foundAttrs;
			switch (propertyName)
			{
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "LeftTextTheme":
					// A form style that differs from the enum's default value gets the
					// TextBlock_LeftText class; the default style falls back to SideLabel.
					if ((Element as WebFormNode).Style != default(WebFormGenerators_Enum))
						value = new ClassType(Model, "TextBlock_LeftText");
					else
						value = new ClassType(Model, "SideLabel");
					break;
				case "RightTextTheme":
					if ((Element as WebFormNode).Style != default(WebFormGenerators_Enum))
						value = new ClassType(Model, "TextBlock_RightText");
					else
						value = new ClassType(Model, "SideLabel");
					break;
				case "AutoResize":
					// With no attribute reference, AutoResize defaults to true; otherwise it is
					// copied from the referenced attribute.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						attribute = GetAttribute();
						value = attribute.GetPropertyValue<bool>("AutoResize");
					}
					else
						value = true;
					return true;
				case "Width":
				case "Height":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						attribute = GetAttribute();
						// Grid columns, and references that do not resolve to an attribute, get an
						// empty string; other nodes copy GxWidth or GxHeight from the attribute.
						if (attribute != null && !(Parent is GridColumnsNode))
							value = attribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						else
							value = "";
						return true;
					}

					value = "";
					return true;
				case "ShowInSmall":
					// The visibility defaults cascade: ShowInSmall copies ShowInMedium, and
					// ShowInMedium copies ShowInLarge. A node that only sets ShowInLarge therefore
					// gets that value at every size except extra small.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInExtraSmall":
					BaseGridNode gridNode = GetParentBaseGridNode();
					// With no enclosing grid or no grid transaction, only the parent's first child
					// is shown at extra small size. Otherwise the node is shown there only when a
					// transaction attribute with the same name is a key. For example, in a grid
					// over a transaction keyed by CustomerId, only the CustomerId column defaults
					// to true.
					if (gridNode == null || gridNode.Transaction == null)
						value = Parent.Children.First() == this;
					else
					{
						foundAttrs = (gridNode.Transaction.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(Model));
						value = foundAttrs != null && foundAttrs.Any() && foundAttrs.First().IsKey;
					}
					return true;
				case "Description":
					// Without an attribute reference, the description is the internal name passed
					// through SpecialCharsToAscii. With a reference, GetAlternateText gets the
					// related transaction, which is null outside a grid's attribute list, and a
					// flag that is true unless the parent is a GridColumnsNode.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						value = properties.GetPropertyValue<string>("InternalName").SpecialCharsToAscii();
					else
					{
						attribute = GetAttribute();
						value = GetAlternateText(GetRelatedTransaction(), attribute, Parent.GetType() != typeof(GridColumnsNode));
					}
					return true;
				case "AlternateText":
					value = null;
					// Only image attributes get alternate text, taken from the translated
					// description; for other attributes value stays null, so the method returns
					// false.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), Model))
						value = properties.GetPropertyValue<string>("description").Translate(Model);
					break;
				case "SelectedKey":
					value = false;
					Jalnora.Genexus.Common.Objects.Transaction transaction = GetRelatedTransaction();
					// True only when the attribute's name matches a primary-key attribute of the
					// root level of the related transaction's structure.
					if (transaction != null && transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
						value = true;
					return true;
				case "Theme":
					value = null;
					// In grid columns, BITMAP attributes get Attribute_Image_Grid and other
					// attributes get Attribute_Grid; without an attribute the value stays null.
					// Inside filters the class is Attribute_Filter. An AttributesNode placed
					// directly under a grid or a multiple-selection node gives Attribute_Box.
					// Everything else gets Attribute_Trn.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (GetAttribute().Type == eDBType.BITMAP)
								value = new ClassType(Model, "Attribute_Image_Grid");
							else
								value = new ClassType(Model, "Attribute_Grid");
						}
					}
					else if (IsInsideParentType<FiltersNode>())
						value = new ClassType(Model, "Attribute_Filter");
					else
					{
						AttributesNode owner = GetParent<AttributesNode>();
						if (owner != null && (owner.Parent is BaseGridNode || owner.Parent is MultipleSelectionNode))
							value = new ClassType(Model, "Attribute_Box");
						else
							value = new ClassType(Model, "Attribute_Trn");
					}
					break;
				default:
					throw new WebPanelDesignerException(string.Format("Unexpected property '{0}' in node {1}", propertyName, this.ToString()));
			}
			return value != null;
		}

		// Returns the transaction only when the nearest enclosing grid lists this node among its
		// GridAttributes and has a transaction set; otherwise it returns null.
		private Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode == null || !gridNode.GridAttributes.Contains(this) || gridNode.Transaction == null)
				return null;
			return gridNode.Transaction.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Transaction;
		}


		private ClassType GetDescriptionThemeDefaultValue()
		{
			return GetDefaultDescriptionTheme();
		}

		private BaseGridNode GetParentBaseGridNode()
		{
			// Climbs the Parent chain until it reaches a BaseGridNode, returning null if the root
			// is passed without finding one. Each parent is cast to BaseDesignerNode, so a parent
			// of any other type throws InvalidCastException.
			BaseDesignerNode designerNode = (BaseDesignerNode)Parent;
			while (designerNode != null && !(designerNode is BaseGridNode))
				designerNode = (BaseDesignerNode)designerNode.Parent;
			return (BaseGridNode)designerNode;
		}
	}
}

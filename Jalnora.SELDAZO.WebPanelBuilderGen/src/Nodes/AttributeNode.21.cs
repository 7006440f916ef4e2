/*
 * Supplies default values for an attribute node's designer properties, chosen by where the node
 * sits in the node tree. GetDefaultValue switches on the property name and, depending on the case,
 * reads the referenced attribute, the enclosing grid's transaction, the web form type or the chain
 * of parent nodes. The private helpers below find the grid and its transaction or delegate the
 * description theme. Any name not handled throws a WebPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.Create, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Create, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.Create, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.Create, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.Create, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Create, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Create, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Create, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Create, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Create, "GridKey_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Create, "Aggregation_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Create, "IsVisible_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Create, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Create, "SelectionSummary_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn
	{
		#region INodeGetDefaultValue

		// Sets value and returns whether a default exists. Only Theme and AlternateText can return
		// false, and only when they produce null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The last argument to GetAttributeDescription is false only when the direct
				// parent's exact type is GridColumnsNode, so subclasses get true. The transaction
				// is null unless the node is one of a grid's GridAttributes.
				case "Description":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute descriptionAttribute = GetAttribute();
						if (Parent.GetType() == typeof(GridColumnsNode))
						{
							value = GetAttributeDescription(GetRelatedTransaction(), descriptionAttribute, false);
						}
						else
						{
							value = GetAttributeDescription(GetRelatedTransaction(), descriptionAttribute, true);
						}
					}
					else
					{
						// With no attribute referenced, the description is built from the node's
						// InternalName.
						value = GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
					}
					return true;
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "LeftTextTheme":
					// Any web form type other than Default uses the TextBlock class. The Default
					// form falls back to SideLabel, and RightTextTheme below follows the same
					// rule.
					if (WebFormNode.GetWebFormType(Node) != WebFormGenerators_Enum.Default)
					{
						value = new ClassType(KBModel, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(KBModel, "SideLabel");
					}
					return true;
				case "RightTextTheme":
					if (WebFormNode.GetWebFormType(Node) != WebFormGenerators_Enum.Default)
					{
						value = new ClassType(KBModel, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(KBModel, "SideLabel");
					}
					return true;
				// True only when the node is a listed grid attribute whose grid has a transaction,
				// and the transaction's root level has a primary key attribute with the same name
				// as the referenced attribute.
				case "SelectedKey":
					value = false;
					Transaction relatedTransaction = GetRelatedTransaction();
					if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetKBObject(KBModel) as Attribute)?.Name) != null)
					{
						value = true;
					}
					return true;

				case "AutoResize":
					// Inherits the attribute's own AutoResize setting and defaults to true when no
					// attribute is referenced.
					if (!(properties.GetPropertyValue<KBObjectReference>("Attribute") == null))
					{
						value = GetAttribute().GetPropertyValue<bool>("AutoResize");
					}
					else
					{
						value = true;
					}
					return true;

				case "Width":
				case "Height":
					// Stays empty inside grid columns (this check uses `is`, so subclasses count)
					// or when the attribute cannot be resolved. Otherwise Width maps to GxWidth
					// and Height to GxHeight.
					value = "";
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute att = GetAttribute();
						if (att != null && !(Parent is GridColumnsNode))
						{
							value = att.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
						}
					}
					return true;

				case "Theme":
					// Checks run in this order: grid column, then any FiltersNode ancestor, then
					// an AttributesNode under a grid or multiple selection (Attribute_Box), and
					// finally Attribute_Trn. A grid column with no attribute reference leaves
					// null, so false is returned.
					value = null;
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (GetAttribute().Type == eDBType.BITMAP)
							{
								value = new ClassType(KBModel, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(KBModel, "Attribute_Grid");
							}
						}
					}
					else if (IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(KBModel, "Attribute_Filter");
					}
					else
					{
						AttributesNode attributesParentNode = GetParent<AttributesNode>();
						if (attributesParentNode != null && (attributesParentNode.GetParent() is BaseGridNode || attributesParentNode.GetParent() is MultipleSelectionNode))
						{
							value = new ClassType(KBModel, "Attribute_Box");
						}
						else
						{
							value = new ClassType(KBModel, "Attribute_Trn");
						}
					}
					return value != null;
				// Each smaller size defaults to the next larger one, so ShowInLarge flows through
				// ShowInMedium down to ShowInSmall.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// Inside a grid with a transaction, this is true when the first structure
					// attribute with the same name is a key. Otherwise only the first child of the
					// parent defaults to true, for example the first of three sibling attributes.
					BaseGridNode parentgrid = GetParentBaseGridNode();
					if (parentgrid != null && parentgrid.Transaction != null)
					{
						IEnumerable<TransactionAttribute> gridAttributes = (parentgrid.Transaction.GetKBObject(KBModel) as Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(KBModel));
						value = gridAttributes != null && gridAttributes.Any() && gridAttributes.First().IsKey;
					}
					else
					{
						value = ((IEnumerable<BaseDesignerNode>)Parent.Children).First() == this;
					}

					return true;
				case "AlternateText":
					value = null;
					// Only image attributes get alternate text, taken from the resolved
					// description.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), KBModel))
					{
						value = ResolveDescription(properties.GetPropertyValue<string>("description"), KBModel);
					}
					return value != null;
			}
			// Reached for any property name not handled above. The message carries the property
			// name and the node's fully qualified name.
			throw new WebPanelDesignerException(MessagesHelper.GetString("WebPanelDesigner_InvalidPropertyIndexCaseGetVariable", propertyName, Node.FullyQualifiedName));
		}

		// Returns a transaction only when the nearest BaseGridNode ancestor lists this node in
		// GridAttributes and has a transaction reference. Nodes under a grid that are not listed
		// get null.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode == null || !gridNode.GridAttributes.Contains(this))
			{
				return null;
			}
			if (gridNode.Transaction != null)
			{
				return gridNode.Transaction.GetKBObject(KBModel) as Transaction;
			}
			return null;
		}

		private ClassType GetDescriptionThemeDefaultValue()
		{
			// The cast assumes the layout helper returns a ClassType for this node.
			return (ClassType)BaseWebElementLayout.GetDescriptionWebThemeClassValue(this);
		}
		// Walks up from Parent until a BaseGridNode or the root is reached. Unlike
		// GetRelatedTransaction, it does not require this node to be one of the grid's
		// GridAttributes.
		private BaseGridNode GetParentBaseGridNode()
		{
			var currNode = (BaseDesignerNode)Parent;
			while (currNode != null && !(currNode is BaseGridNode)) currNode = (BaseDesignerNode)currNode.GetParent();
			return currNode as BaseGridNode;
		}
		#endregion
	}
}

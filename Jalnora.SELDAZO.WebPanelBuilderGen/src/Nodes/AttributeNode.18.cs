/*
 * Supplies the default value of each designer property of an attribute node on a web panel.
 * GetDefaultValue switches on the property name, sets the out value and returns true once a value
 * is produced; the theme cases instead return whether the value is non-null. Defaults come from
 * the referenced attribute's own properties, from the neighbouring ShowIn values, from which node
 * holds this one, and from the key structure of the transaction linked to the grid above the node.
 * The two private helpers walk up the node tree to find that grid and transaction.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.CommonResources;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "TextBlock_var_Required_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), ImageProperties = "ElementRelativePosition: Visible:Required", CaptionProperties = "Attribute", InternalNameReadonly = true, InternalNameVisible = true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Custom, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Custom, "IsVisible_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "Table_Container_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Custom, "Aggregation_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Custom, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Custom, "SelectionSummary_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "{InternalName}_var_LeftText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Every name handled below yields a value; any other name throws rather than returning
		// false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
			  // Where default sits among the labels does not affect matching, so a new property
			  // needs its own case or it lands here.
			  default:
				throw new WebPanelDesignerException(string.Format(ManagerResources.WebGenProperty_NotDefaultValue_Msg, propertyName, GetName()));
			  // Uses the referenced attribute's own AutoResize setting; with no attribute
			  // referenced, resizing defaults to on.
			  case "AutoResize":
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					value = GetAttribute().GetPropertyValue<bool>("AutoResize");
				else
					value = true;
				return true;
			  // ShowIn defaults cascade from the next larger size: with ShowInLarge false and
			  // nothing set explicitly, ShowInMedium becomes false and so ShowInSmall does too.
			  case "ShowInMedium":
				value = properties.GetPropertyValue<bool>("ShowInLarge");
				return true;
			  case "ShowInSmall":
				value = properties.GetPropertyValue<bool>("ShowInMedium");
				return true;
			  case "ShowInExtraSmall":
				// Inside a grid linked to a transaction, only key attributes stay visible on
				// extra-small screens; elsewhere only the parent's first child does.
				BaseGridNode gridNode = GetParentBaseGridNode();
				if (gridNode != null && gridNode.RelatedTransactionReference != null)
				{
					// Matches transaction attributes by name against this node's attribute, and
					// the first match decides through its IsKey flag.
					var transactionAttributes = (gridNode.RelatedTransactionReference.GetTarget(GetModel()) as Transaction).Structure.GetAttributes()
						.Where(tAtt => tAtt.Name == Attribute?.GetTarget(GetModel())?.Name);
					value = transactionAttributes != null && transactionAttributes.Any() && transactionAttributes.First().IsKey;
				}
				else
					value = GetParent().Children.First() == this;
				return true;
			  // True only when the attribute's name appears in the primary key of the root level
			  // of the grid's related transaction; outside such a grid it stays false.
			  case "SelectedKey":
				value = false;
				Transaction transaction = GetRelatedTransaction();
				if (transaction != null && transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetTarget(GetModel()) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
					value = true;
				return true;
			  // Width and Height share one path that reads GxWidth or GxHeight from the attribute;
			  // under a GridColumnsNode, or with no attribute referenced, the empty string is
			  // kept.
			  case "Width":
			  case "Height":
				value = "";
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
				{
					var attribute = GetAttribute();
					if (attribute != null && !(GetParent() is GridColumnsNode))
						value = attribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
				}
				return true;
			  // With an attribute, the helper gets a flag that is false under a GridColumnsNode;
			  // without one, the text is derived from InternalName.
			  case "Description":
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
				{
					var attribute = GetAttribute();
					value = DescriptionHelper.GetAttributeDescription(GetRelatedTransaction(), attribute, GetParent().GetType() != typeof(GridColumnsNode));
				}
				else
					value = StringHelper.ToDescription(properties.GetPropertyValue<string>("InternalName"));
				return true;
			  case "DescriptionTheme":
				value = GetDescriptionThemeDefaultValue();
				return true;
			  // These parent tests use exact type equality, so a node whose parent derives from
			  // GridColumnsNode takes the later branches.
			  case "Theme":
				value = null;
				if (GetParent().GetType() == typeof(GridColumnsNode))
				{
					// A grid column with no attribute gets no class, so this case returns false.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						value = new ClassType(GetModel(), GetAttribute().Type == eDBType.BITMAP ? "Attribute_Image_Grid" : "Attribute_Grid");
				}
				else if (IsInsideParentType<FiltersNode>())
					value = new ClassType(GetModel(), "Attribute_Filter");
				else
				{
					var attributesNode = GetParent<AttributesNode>();
					// Attributes grouped under a grid or a multiple-selection node take the box
					// class; all others take the transaction class.
					if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
						value = new ClassType(GetModel(), "Attribute_Box");
					else
						value = new ClassType(GetModel(), "Attribute_Trn");
				}
				return value != null;
			  // A Grid web form generator gives side labels one shared SideLabel class; other
			  // generators use the left-specific class.
			  case "LeftTextTheme":
				value = (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid
					? new ClassType(GetModel(), "SideLabel")
					: new ClassType(GetModel(), "TextBlock_LeftText");
				return value != null;
			  // Mirrors the left-text rule with the right-specific class.
			  case "RightTextTheme":
				value = (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid
					? new ClassType(GetModel(), "SideLabel")
					: new ClassType(GetModel(), "TextBlock_RightText");
				return value != null;
			  // Only image attributes get alternate text, taken from the node's description; for
			  // any other attribute the case returns false.
			  case "AlternateText":
				value = null;
				if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), GetModel()))
					value = properties.GetPropertyValue<string>("description").TranslateWhenPartOfAMultimodelReuse(GetModel());
				return value != null;
			}
		}

		// Returns the grid's transaction only when this node is one of that grid's GridAttributes
		// and the grid has a transaction reference; otherwise null.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.RelatedTransactionReference != null)
				return gridNode.RelatedTransactionReference.GetTarget(GetModel()) as Transaction;
			return null;
		}

		private ClassType GetDescriptionThemeDefaultValue() => GetDefaultDescriptionThemeClass();
		// Starts from this node itself, so a node that is a grid returns itself; reaching the root
		// without a grid gives null. Unlike GetRelatedTransaction, it does not require membership
		// in GridAttributes.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode node = this;
			while (node != null)
			{
				if (node is BaseGridNode baseGridNode)
					return baseGridNode;
				else
					node = node?.GetParent();
			}
			return null;
		}
	}
}

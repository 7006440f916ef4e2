/*
 * Supplies the designer's default values for an attribute node's properties. GetDefaultValue
 * dispatches on the property name. Many of the defaults depend on where the node sits in the tree:
 * under grid columns, inside filters, in an attributes container under a grid or
 * multiple-selection node, or elsewhere. Other defaults read the referenced attribute through
 * GetAttribute or the enclosing grid's transaction, found by GetRelatedTransaction or
 * GetParentBaseGridNode. The responsive visibility defaults chain, so medium follows large and
 * small follows medium. Property names that no branch handles throw a WebPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control and variable name template below contains the {InternalName} placeholder.
	[ControlDef("RightText", ControlType_Enum.Web, ControlVisibilityType_Enum.Generated, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.Generated,
		"TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.Generated,
		"{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Web, ControlVisibilityType_Enum.Generated,
		"{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Generated,
		"{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.Generated,
		"Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.Generated,
		"RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Web, ControlVisibilityType_Enum.Generated, "{InternalName}_var_LeftText", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Generated, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Generated, "Aggregation_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute",
		typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Generated, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Web, ControlVisibilityType_Enum.Generated, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Generated, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Generated, "S_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem,
		IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn,
		IStandardGridColumn
	{
		// Compares propertyName by exact, case-sensitive equality against each handled name in
		// turn. It returns true when value holds a usable default, and false when no default
		// applies.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				// Here the parent test is an exact GetType comparison, so a subclass of
				// GridColumnsNode passes true for the last argument.
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
					value = DescriptionHelper.GetAttributeDescription(GetRelatedTransaction(), attribute,
						Parent.GetType() != typeof(GridColumnsNode));
					return true;
				}

				// With no attribute reference, the description is derived from the node's
				// InternalName instead.
				value = DescriptionHelper.GetDescriptionFromInternalName(properties.GetPropertyValue<string>("InternalName"));
				return true;
			}

			if (propertyName == "Theme")
			{
				value = null;
				// Grid columns are checked first. With no attribute reference, value stays null
				// and the method returns false. An attribute that cannot be resolved yields a null
				// Type, which is not BITMAP, so it falls into Attribute_Grid.
				if (Parent.GetType() == typeof(GridColumnsNode))
				{
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						if (GetAttribute()?.Type != eDBType.BITMAP)
						{
							value = new ClassType((KBModel)Model, "Attribute_Grid");
						}
						else
						{
							value = new ClassType((KBModel)Model, "Attribute_Image_Grid");
						}
					}

					return value != null;
				}

				// The order matters: a filters ancestor wins over an attributes container, and
				// Attribute_Trn is the fallback for any other placement.
				if (IsInsideParentType<FiltersNode>())
				{
					value = new ClassType((KBModel)Model, "Attribute_Filter");
					return value != null;
				}

				AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null
				    && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
				{
					value = new ClassType((KBModel)Model, "Attribute_Box");
					return value != null;
				}

				value = new ClassType((KBModel)Model, "Attribute_Trn");
				return value != null;
			}

			if (propertyName == "DescriptionTheme")
			{
				value = GetDescriptionThemeDefaultValue();
				return true;
			}

			if (propertyName == "AlternateText")
			{
				value = null;
				// An alternate text default exists only for image attributes; for any other
				// attribute value stays null and the method returns false.
				if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), (KBModel)Model))
				{
					value = DescriptionHelper.ParseDescription(properties.GetPropertyValue<string>("description"), (KBModel)Model);
				}

				return value != null;
			}

			if (propertyName == "LeftTextTheme")
			{
				// The FormsBuilder 2.0 generator uses the shared SideLabel class, while any other
				// generator uses a side-specific text block class.
				if ((WebFormNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXusFormsBuilder20)
				{
					value = new ClassType((KBModel)Model, "TextBlock_LeftText");
					return value != null;
				}

				value = new ClassType((KBModel)Model, "SideLabel");
				return value != null;
			}

			if (propertyName == "RightTextTheme")
			{
				if ((WebFormNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXusFormsBuilder20)
				{
					value = new ClassType((KBModel)Model, "TextBlock_RightText");
					return value != null;
				}

				value = new ClassType((KBModel)Model, "SideLabel");
				return value != null;
			}

			if (propertyName == "AutoResize")
			{
				// Without an attribute reference, or when the attribute cannot be resolved,
				// auto-resize defaults to true; otherwise it is copied from the attribute.
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
				{
					value = true;
					return true;
				}

				Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
				value = attribute == null || ((PropertiesObject)attribute).GetPropertyValue<bool>("AutoResize");
				return true;
			}

			if (propertyName == "Width" || propertyName == "Height")
			{
				// Width and Height share one branch. The result is an empty string when there is
				// no reference, when the attribute cannot be resolved, or when the parent is a
				// GridColumnsNode or subclass. Otherwise the branch reads GxWidth or GxHeight from
				// the attribute.
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
				{
					value = "";
					return true;
				}

				Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
				if (attribute == null || Parent is GridColumnsNode)
				{
					value = "";
					return true;
				}

				value = ((PropertiesObject)attribute).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
				return true;
			}

			if (propertyName == "ShowInMedium")
			{
				// Reads the current ShowInLarge value, so when ShowInLarge is true and nothing
				// else overrides the chain, Medium and then Small also default to true.
				value = properties.GetPropertyValue<bool>("ShowInLarge");
				return true;
			}

			if (propertyName == "ShowInSmall")
			{
				value = properties.GetPropertyValue<bool>("ShowInMedium");
				return true;
			}

			if (propertyName == "ShowInExtraSmall")
			{
				// When there is no enclosing grid or the grid has no transaction, only the first
				// child of the parent is shown by default. Children is non-empty here because it
				// contains this node.
				BaseGridNode gridNode = GetParentBaseGridNode();
				if (gridNode == null || gridNode.Trn == null)
				{
					value = ((IEnumerable<BaseDesignerNode>)Parent.Children).First() == this;
					return true;
				}

				Transaction gridTransaction = gridNode.Trn.Resolve((KBModel)Model) as Transaction;
				// Looks up this node's attribute in the grid transaction's structure by key. If
				// the transaction does not resolve, the sequence is null and the result is false.
				// Otherwise the first match's IsKey decides, so only key attributes show at
				// extra-small size.
				IEnumerable<TransactionAttribute> transactionAttributes = gridTransaction?.Structure.GetAttributes()
					.Where(tAtt => Equals(tAtt.Attribute.Key, Attribute?.Resolve((KBModel)Model)?.Key));
				value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsKey;
				return true;
			}

			if (propertyName == "SelectedKey")
			{
				// True only when the attribute is in the primary key of the related transaction's
				// root level. When the node has no related transaction, the result is false.
				value = false;
				Transaction relatedTransaction = GetRelatedTransaction();
				if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt =>
				    {
					    Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.Resolve((KBModel)Model) as Jalnora.Genexus.Common.Objects.Attribute;
					    return Equals(trnAtt.Attribute.Key, attribute?.Key);
				    }) != null)
				{
					value = true;
				}

				return true;
			}

			// The message carries the unhandled property name and this node's ObjectId.
			throw new WebPanelDesignerException(string.Format(Resources.PropertyNotFoundError, propertyName,
				((UDMObject)this).ObjectId));
		}

		// Finds the nearest BaseGridNode ancestor. It returns that grid's transaction only when
		// this node is listed in the grid's GridAttributes and the grid has a Trn reference;
		// otherwise it returns null.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.Trn != null)
			{
				return gridNode.Trn.Resolve((KBModel)Model) as Transaction;
			}

			return null;
		}

		private ClassType GetDescriptionThemeDefaultValue()
		{
			return (ClassType)ThemeHelper.GetDescriptionThemeDefaultValue(this);
		}

		// Walks up from Parent one level at a time and stops at the first BaseGridNode, returning
		// null after passing the root. Unlike GetRelatedTransaction, it does not require this node
		// to be among the grid's GridAttributes.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode baseDesignerNode = (BaseDesignerNode)Parent;
			while (baseDesignerNode != null && !(baseDesignerNode is BaseGridNode))
			{
				baseDesignerNode = (BaseDesignerNode)baseDesignerNode.Parent;
			}

			return (BaseGridNode)baseDesignerNode;
		}
	}
}

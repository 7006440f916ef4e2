/*
 * Computes default values for the designer properties of an attribute node, picking theme classes,
 * screen-size visibility, description text and size from where the node sits in the designer tree
 * and from the knowledge-base attribute it references. GetDefaultValue switches on the property
 * name and relies on the private helpers below, which walk up the tree to find the enclosing grid
 * and resolve that grid's transaction through Model. Any property name without a case throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.SHOW, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.SHOW, "S_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.SHOW, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.SHOW, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.SHOW, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.SHOW, ControlVisibilityType_Enum.PLACEMENT, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.SHOW, ControlVisibilityType_Enum.PLACEMENT, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.SHOW, ControlVisibilityType_Enum.PLACEMENT, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.SHOW, ControlVisibilityType_Enum.PLACEMENT, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.SHOW, ControlVisibilityType_Enum.PLACEMENT, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.SHOW, ControlVisibilityType_Enum.PLACEMENT, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.SHOW, ControlVisibilityType_Enum.PLACEMENT, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.SHOW, ControlVisibilityType_Enum.PLACEMENT, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.SHOW, ControlVisibilityType_Enum.PLACEMENT, "{InternalName}_att_ContextHelpImage", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn,IStandardGridColumn
	{
		#region Node's Properties Default Value Calculation

		// Returns true when a value was produced. Theme returns false when no class was chosen,
		// and AlternateText returns false when no text was computed; every other known property
		// returns true, even when its value is null or an empty string.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "Theme":
				value = null;
				// This is an exact type comparison, so a subclass of GridColumnsNode falls through
				// to the filter and attributes branches instead.
				if (Parent.GetType() == typeof (GridColumnsNode))
				{
					// A grid column with no referenced attribute keeps value null, so Theme
					// reports no default.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						if (GetAttribute().Type == eDBType.BITMAP)
						{
							value = new ClassType(Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(Model, "Attribute_Grid");
						}
					}
				}
				else if (IsInsideParentType<FiltersNode>())
				{
					value = new ClassType(Model, "Attribute_Filter");
				}
				else
				{
					AttributesNode attribs = GetParent<AttributesNode>();
					// Attributes listed under a grid or a multiple-selection node get the box
					// style; all others, such as attributes placed directly on the form, get the
					// transaction style.
					if (attribs != null && (attribs.Parent is BaseGridNode || attribs.Parent is MultipleSelectionNode))
					{
						value = new ClassType(Model, "Attribute_Box");
					}
					else
					{
						value = new ClassType(Model, "Attribute_Trn");
					}
				}

				return value != null;

				case "DescriptionTheme":
				value = GetDescriptionThemeDefaultValue();
				return true;

				case "LeftTextTheme":
				// Only the WEB_FORM generator uses the shared SideLabel class; every other
				// generator gets a dedicated left-text class.
				if ((RootNode as WebFormNode).Generator != WebFormGenerators_Enum.WEB_FORM)
				{
					value = new ClassType(Model, "TextBlock_LeftText");
				}
				else
				{
					value = new ClassType(Model, "SideLabel");
				}
				return value != null;

				case "RightTextTheme":
				if ((RootNode as WebFormNode).Generator != WebFormGenerators_Enum.WEB_FORM)
				{
					value = new ClassType(Model, "TextBlock_RightText");
				}
				else
				{
					value = new ClassType(Model, "SideLabel");
				}
				return value != null;

				case "AutoResize":
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
				{
					// A bound node inherits the attribute's own AutoResize setting; an unbound
					// node defaults to true.
					value = GetAttribute().GetPropertyValue<bool>("AutoResize");
				}
				else
				{
					value = true;
				}
				return true;

				case "ShowInExtraSmall":
				BaseGridNode baseGridNode = GetParentBaseGridNode();
				// Inside a grid that has a transaction, only key attributes show on extra-small
				// screens, matched by name. For example, if a transaction is keyed by CustomerId,
				// the CustomerId column defaults to true and a CustomerName column defaults to
				// false. Outside such a grid, only the first child of the parent defaults to true.
				if (baseGridNode != null && baseGridNode.Transaction != null)
				{
					Jalnora.Genexus.Common.Objects.Transaction gridTransaction = baseGridNode.Transaction.Resolve(Model) as Jalnora.Genexus.Common.Objects.Transaction;
					IEnumerable<TransactionAttribute> transactionAttributes = gridTransaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(Model));
					value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsKey;
				}
				else
				{
					value = Parent.Children.First() == this;
				}
				return true;

				case "ShowInSmall":
				// ShowInSmall defaults to ShowInMedium, which in turn defaults to ShowInLarge, so
				// setting only the large value carries down to the smaller sizes.
				value = properties.GetPropertyValue<bool>("ShowInMedium");
				return true;

				case "ShowInMedium":
				value = properties.GetPropertyValue<bool>("ShowInLarge");
				return true;

				case "SelectedKey":
				value = false;
				Jalnora.Genexus.Common.Objects.Transaction relatedTransaction = GetRelatedTransaction();
				// The value is true only when the attribute's name matches a primary-key attribute
				// at the root level of the related transaction. It stays false when no transaction
				// is related.
				if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.Resolve(Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
				{
					value = true;
				}
				return true;

				case "AlternateText":
				value = null;
				// Only image attributes get alternate text, and it reuses the node's description
				// after evaluation through CalculatePropertyValue.
				if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), Model))
				{
					value = CalculatePropertyValue<string>(properties.GetPropertyValue<string>("description"), Model);
				}
				return value != null;

				case "Description":
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
				{
					Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = GetAttribute();
					// The last argument is true for every parent except an exact GridColumnsNode.
					value = DescriptionHelper.GetAttributeDescription(GetRelatedTransaction(), descriptionAttribute, Parent.GetType() != typeof (GridColumnsNode));
				}
				else
				{
					// An unbound node derives its description from its InternalName.
					value = DescriptionHelper.GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
				}
				return true;

				case "Width":
				case "Height":
				// An unbound node gets an empty Width and Height.
				if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
				{
					value = "";
					return true;
				}

				Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
				if (attribute == null || Parent is GridColumnsNode)
				{
					value = "";
				}
				else
				{
					// Width maps to the attribute's GxWidth and Height maps to GxHeight. Grid
					// columns, and nodes whose attribute cannot be obtained, get an empty string
					// instead.
					value = attribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
				}

				return true;

				default:
				// Any property name not handled above is an error rather than a missing default.
				throw new WebPanelDesignerException(string.Format(Messages.PropertyDefaultValueNotDefined, propertyName, Name));
			}
		}


		private Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			// Get the TransactionNode that this node is related to.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			// Only attributes listed in the grid's own GridAttributes count, so nodes nested
			// deeper under the grid do not count. A grid with no transaction also yields null.
			if (baseGridNode != null && baseGridNode.GridAttributes.Contains(this) && baseGridNode.Transaction != null)
			{
				return baseGridNode.Transaction.Resolve(Model) as Jalnora.Genexus.Common.Objects.Transaction;
			}

			return null;
		}


		private ClassType GetDescriptionThemeDefaultValue()
		{
			Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
			if (attribute == null)
			{
				return null;
			}

			// An automatically selected attribute hides its side label. Every other case,
			// including a node with no resolved attribute, has no description theme.
			if (attribute.IsAutomaticSelected())
			{
				return new ClassType(Model, "HiddenSideLabel");
			}

			return null;
		}


		private BaseGridNode GetParentBaseGridNode()
		{
			// The walk follows RelativeParent rather than Parent, so it can climb out of a
			// template to the grid that holds it. It returns null when no ancestor is a grid.
			BaseDesignerNode node = this;
			// Go up the tree until reaching the grid node (u could be inside a template)
			while (node != null && !(node is BaseGridNode))
			{
				node = (BaseDesignerNode)node.RelativeParent;
			}
			return node as BaseGridNode;
		}

		#endregion
	}
}

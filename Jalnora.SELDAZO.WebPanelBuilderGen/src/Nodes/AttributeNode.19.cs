/*
 * Supplies default values for the designer properties of an attribute node, chosen by property
 * name, and finds the grid and transaction the node belongs to. GetDefaultValue switches on the
 * property name. Several cases read the bound attribute or walk up the parent chain to an
 * enclosing grid, then search that grid's transaction structure to decide key-based defaults.
 * Theme defaults pick a class by where the node sits: grid columns, a filters section or an
 * attributes container. A property name with no case falls through to a designer exception instead
 * of returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the node's metadata: icons, and bindable controls and variables whose names are
	// templates containing {InternalName}.
	[NodeDefinition("Attribute", inheritsCommonProperties: false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required"
		)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.Bindable, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Label", ControlType_Enum.Div, ControlVisibilityType_Enum.Bindable, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Div, ControlVisibilityType_Enum.Bindable, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Div, ControlVisibilityType_Enum.Bindable, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Div, ControlVisibilityType_Enum.Bindable, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.Bindable, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.Bindable, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.Bindable, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Div, ControlVisibilityType_Enum.Bindable, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Bindable, "IsVisible_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Bindable, "S_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Bindable, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Bindable, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Bindable, "SelectionSummary_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns true when value holds a default. Only AlternateText and Theme can return false,
		// when no default resolves and value stays null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					// With no attribute bound, the description is derived from the node's
					// InternalName.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = NameHelper.GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
						return true;
					}

					var descriptionAttribute = GetAttribute();
					// This is an exact type comparison, so a subclass of GridColumnsNode takes the
					// else branch and passes true to the helper.
					if (GetParent().GetType() == typeof(GridColumnsNode))
						value = AttributeDescriptionHelper.GetDescription(GetRelatedTransaction(), descriptionAttribute, false);
					else
						value = AttributeDescriptionHelper.GetDescription(GetRelatedTransaction(), descriptionAttribute, true);
					return true;

				case "AlternateText":
					value = null;
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), GetModel()))
						value = AlternateTextHelper.GetAlternateText(properties.GetPropertyValue<string>("description"), GetModel());
					return value != null;

				// Width and Height share one case, and the requested name picks GxWidth or
				// GxHeight on the attribute.
				case "Width":
				case "Height":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = "";
						return true;
					}

					var sizeAttribute = GetAttribute();
					// Unlike the Theme check, `is` here also matches subclasses of
					// GridColumnsNode, which always get an empty size.
					if (sizeAttribute == null || GetParent() is GridColumnsNode)
						value = "";
					else
						value = sizeAttribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;

				// ShowInMedium defaults to the ShowInLarge value, and ShowInSmall defaults to
				// ShowInMedium.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInExtraSmall":
					// Without a grid or a grid transaction, only the parent's first child defaults
					// to visible at extra small.
					BaseGridNode gridNode = GetParentBaseGridNode();
					if (gridNode == null || gridNode.TransactionReference == null)
					{
						value = GetParent().Children.First() == this;
						return true;
					}

					// Attributes are matched by name. For example, if the grid's transaction has
					// key CustomerId, a column bound to CustomerId defaults to true and other
					// columns to false.
					IEnumerable<TransactionAttribute> transactionAttributes = (gridNode.TransactionReference.GetKBObject(GetModel()) as Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(GetModel()));
					value = transactionAttributes != null && transactionAttributes.Any() && transactionAttributes.First().IsKey;
					return true;

				// Grid columns with no bound attribute leave value null, so the method returns
				// false.
				case "Theme":
					value = null;
					if (GetParent().GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							// Bitmap attributes get the image grid class, and all other data types
							// get Attribute_Grid.
							if (GetAttribute().Type == eDBType.BITMAP)
								value = new ClassType(GetModel(), "Attribute_Image_Grid");
							else
								value = new ClassType(GetModel(), "Attribute_Grid");
						}
					}
					else if (IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(GetModel(), "Attribute_Filter");
					}
					else
					{
						// An attributes container directly under a grid or a multiple selection
						// node uses Attribute_Box. Any other placement uses Attribute_Trn.
						AttributesNode attributesNode = GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
							value = new ClassType(GetModel(), "Attribute_Box");
						else
							value = new ClassType(GetModel(), "Attribute_Trn");
					}
					return value != null;

				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;

				case "LeftTextTheme":
					// Any web form generator other than the enum's default value uses
					// TextBlock_LeftText, and the default generator uses SideLabel. A value is
					// always set, so this case returns true.
					if (WebFormNode.GetWebFormGenerator(Instance.RootNode as WebFormNode) != default(WebFormGenerators_Enum))
						value = new ClassType(GetModel(), "TextBlock_LeftText");
					else
						value = new ClassType(GetModel(), "SideLabel");
					return value != null;

				case "RightTextTheme":
					if (WebFormNode.GetWebFormGenerator(Instance.RootNode as WebFormNode) != default(WebFormGenerators_Enum))
						value = new ClassType(GetModel(), "TextBlock_RightText");
					else
						value = new ClassType(GetModel(), "SideLabel");
					return value != null;

				// True only when the bound attribute's name matches a primary key attribute on the
				// root level of the related transaction. It is false when there is no related
				// transaction.
				case "SelectedKey":
					value = false;
					Transaction transaction = GetRelatedTransaction();
					if (transaction != null && transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetKBObject(GetModel()) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
						value = true;
					return true;

				// An unbound node defaults to auto-resize, and a bound node takes the attribute's
				// own AutoResize setting.
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						value = true;
					else
						value = GetAttribute().GetPropertyValue<bool>("AutoResize");
					return true;
			}
			// The message carries the property name and the node path.
			throw new WebPanelDesignerException(string.Format(Messages.GXPEditor_PropertyDefaultValueNotImplemented, propertyName, GetPath()));
		}

		// Returns the transaction only when the enclosing grid lists this node in GridAttributes
		// and has a transaction reference. Otherwise it returns null.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.TransactionReference != null)
				return gridNode.TransactionReference.GetKBObject(GetModel()) as Transaction;
			else
				return null;
		}

		// The cast throws InvalidCastException if the helper returns a non-null object that is not
		// a ClassType.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			return (ClassType)GridThemeHelper.GetDescriptionThemeDefaultValue(this);
		}

		// Walks up from the direct parent and returns the first ancestor that is a BaseGridNode.
		// Each ancestor is cast to BaseDesignerNode, which throws if one is some other type.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode bdn = (BaseDesignerNode)this.GetParent();
			while(bdn != null)
			{
				if (bdn is BaseGridNode)
					return (BaseGridNode)bdn;
				bdn = (BaseDesignerNode)bdn.GetParent();
			}
			// The loop only ends here once bdn is null, so this returns null when no ancestor is a
			// grid.
			return (BaseGridNode)bdn;
		}
	}
}

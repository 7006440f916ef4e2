/*
 * Computes default values for this node's design properties from the property name, for a partial
 * class whose attributes declare the variables, controls and icons generated for it.
 * GetDefaultValue switches on the name. Some cases read other properties from the supplied bag,
 * some look up the node tree for a grid, filters or attributes ancestor, and some resolve the
 * referenced attribute or a grid source's transaction from the model. The private helpers find the
 * nearest grid ancestor and the transaction behind a grid that lists this node.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Linq;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
	using LanviRa.Utils;


	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.NotVisibleAtDesignTime_GeneratedInNewerVersions, "Aggregation_{InternalName}", true)] 
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisibleAtDesignTime_GeneratedInNewerVersions, "S_{InternalName}", true)] 
	[VariableDef("GridKey", VariableVisibilityType_Enum.NotVisibleAtDesignTime_GeneratedInNewerVersions, "GridKey_{InternalName}", true)] 
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.NotVisibleAtDesignTime_GeneratedInNewerVersions, "IsVisible_{InternalName}", true)] 
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotVisibleAtDesignTime_GeneratedInNewerVersions, "SelectionSummary_{InternalName}", true)] 
	
	[ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "TextBlock_var_Required_{InternalName}", true)]

	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof (global::LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof (global::LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode,
		IElementRelativePosition,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IVariablesGenerator,
		IGridAttributeNode,
		IGridItem,
		IGetAvailableConditionalColumnClasses,
		IGetCommands,
		IDataItem,
		ICustomizableColumn,
		IStandardGridDataColumn,
		IStandardGridColumn
	{
		// Returns false only from the Theme and AlternateText cases when no default applies, and
		// true otherwise. A name with no case throws WebPanelDesignerException naming the property
		// and this node's Id.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName) 
			{
				// Visibility cascades down the breakpoints: medium defaults to the large value and
				// small to the medium value, so an untouched chain carries the large setting down
				// to small.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall": 
					value = properties.GetPropertyValue<bool>("ShowInMedium"); 
					return true;
				case "ShowInExtraSmall":
					BaseGridNode parentGridNode = GetParentBaseGridNode();
					if (parentGridNode != null && parentGridNode.Source != null)
					{
						// Inside a grid with a source, only a key attribute of the source
						// transaction's structure defaults to visible on extra-small screens. A
						// source that does not resolve to a transaction defaults to hidden.
						var attributes = (parentGridNode.Source.GetKBObject(Node.Model) as Transaction)?.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(Node.Model));
						value = attributes != null && attributes.Any() && attributes.First().IsKey;
						return true;
					}

					// Outside a grid with a source, only the parent's first child defaults to
					// visible on extra-small screens; with three siblings, only the first gets
					// true.
					value = Parent.Children.First() == this;
					return true;
				case "Theme":
					value = null;
					// This is an exact type comparison, so a subclass of GridColumnsNode falls
					// through to the later branches. A grid column with no attribute reference
					// leaves value null, and the case returns false.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (GetAttribute().Type == eDBType.BITMAP)
								value = new ClassType(Node.Model, "Attribute_Image_Grid");
							else
								value = new ClassType(Node.Model, "Attribute_Grid");
						}
					}
					else if (IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(Node.Model, "Attribute_Filter");
					}
					else
					{
						// If the nearest AttributesNode sits directly under a grid or
						// multiple-selection node, the box class is used. With no such ancestor,
						// or any other parent, the transaction class is used.
						AttributesNode attributesNode = this.GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(Node.Model, "Attribute_Box");
						else
							value = new ClassType(Node.Model, "Attribute_Trn");
					}

					return value != null;
				case "Width":
				case "Height": 
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute attribute = GetAttribute();
						// Width and Height come from the attribute's GxWidth or GxHeight, except
						// under grid columns (an `is` test, so subclasses count). Every other path
						// yields an empty string.
						if (attribute != null && !(Parent is GridColumnsNode))
						{
							value = attribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
							return true;
						}
					}

					value = "";
					return true;
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						// With an attribute reference, the attribute's own AutoResize is used;
						// without one, the default is true.
						value = GetAttribute().GetPropertyValue<bool>("AutoResize");
						return true;
					}

					value = true;
					return true;
				case "AlternateText":
					value = null;
					// Only image attributes get alternate text, taken from the synchronized
					// description; for others, value stays null and no default is reported.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), Node.Model))
						value = properties.GetPropertyValue<string>("description").Synchronize(Node.Model);
					return value != null;
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "RightTextTheme":
					// A null WebPanel makes the comparison true, so it gets the TextBlock class,
					// the same as any non-default generator. Only the default generator gets
					// SideLabel.
					value = WebPanel?.GetWebFormGenerator() != WebFormGenerators_Enum.Default ? new ClassType(Node.Model, "TextBlock_RightText") : new ClassType(Node.Model, "SideLabel");
					return true;
				case "LeftTextTheme":
					value = WebPanel?.GetWebFormGenerator() != WebFormGenerators_Enum.Default ? new ClassType(Node.Model, "TextBlock_LeftText") : new ClassType(Node.Model, "SideLabel");
					return true;
				case "Description":
					// With no attribute reference, the description is derived from InternalName.
					// Otherwise it comes from the attribute and related transaction; the flag is
					// true unless the parent is exactly GridColumnsNode.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						value = properties.GetPropertyValue<string>("InternalName").GetControlName();
					else
					{ 
						Attribute relatedAttribute = this.GetAttribute();
						value = GetAttributeDescription(GetRelatedTransaction(), relatedAttribute, Parent.GetType() != typeof(GridColumnsNode));
					}

					return true;
				case "SelectedKey":
					value = false;
					var trn = GetRelatedTransaction();
					// The result is true only when a related transaction exists and its root
					// level's primary key contains an attribute with the referenced attribute's
					// name. Otherwise it stays false.
					if (trn != null && trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetKBObject(Node.Model) as Attribute)?.Name) != null)
					{
						value = true;
					}

					return true;
			}

			throw new WebPanelDesignerException(InvalidOrNullException.GetMsg("ATTRIBUTE-GetDefaultValue", propertyName, this.Id));
		}

		// Resolves a transaction only when the nearest BaseGridNode ancestor lists this node in
		// GridAttributes and its Source is a Transaction; otherwise it returns null. Unlike the
		// extra-small case, this requires membership in the grid's attribute list.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode parentBaseGridNode = this.GetParent<BaseGridNode>();
			if (parentBaseGridNode != null && parentBaseGridNode.GridAttributes.Contains(this) && parentBaseGridNode.Source != null)
			{
				return parentBaseGridNode.Source.GetKBObject(Node.Model) as Transaction;
			}
			return null;
			
		}

		private ClassType GetDescriptionThemeDefaultValue() => new ClassType(Node.Model, GetDescriptionThemeSuffix());

		// The walk starts at this node itself and moves up through parents. It returns null when
		// it reaches a parent that is not a BaseDesignerNode, or the top of the tree, before
		// finding a grid.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parentNode = this;
			while(parentNode != null && !(parentNode is BaseGridNode))
			{
				parentNode = parentNode.Parent as BaseDesignerNode;
			}

			return parentNode as BaseGridNode;
		}
	}
}

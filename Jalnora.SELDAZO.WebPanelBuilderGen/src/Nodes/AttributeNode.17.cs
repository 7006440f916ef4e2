/*
 * Supplies default values for the designer properties of an attribute node, picking each one from
 * where the node sits in the designer tree, the attribute it references, the transaction behind
 * the enclosing grid's data source, and the root web form's generator. GetDefaultValue switches on
 * the property name and leans on two helpers: one walks up to the enclosing grid node, the other
 * resolves the grid's data source to a transaction. Some responsive visibility defaults chain
 * downward, so a value set for a larger screen size flows to the smaller ones. A property name
 * with no case throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework.EventsDef;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.ResourcesConst;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Editors.CodeEditor;
using LanviRa.Services;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Html;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDTGen.Telerik;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.CommonObjects;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.FormLayout;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.GX3Changes;
using LanviRa.TransactionHelper;
using LanviRa.TransactionHelper.Events;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.ThemeHelper.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM.Rules;
using Jalnora.SELDAZO.PanelGenHelpers;
using Artech.Common.Properties;
using LanviRa.SuggestionHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM.ValidationRules;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using LanviRa.Pro.Types;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control and variable definition carries a name pattern built around the {InternalName}
	// placeholder, so every attribute node gets its own set of names.
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Property | ControlVisibilityType_Enum.Web, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Property | VariableVisibilityType_Enum.Web, "Aggregation_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Web | ControlVisibilityType_Enum.Property, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Web | ControlVisibilityType_Enum.Property, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Web | ControlVisibilityType_Enum.Property, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Web | ControlVisibilityType_Enum.Property, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Web | ControlVisibilityType_Enum.Property, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Web | ControlVisibilityType_Enum.Property, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Web | ControlVisibilityType_Enum.Property, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Web | ControlVisibilityType_Enum.Property, "Table_Container_{InternalName}", true)]
    
	[VariableDef("GridKey", VariableVisibilityType_Enum.Property | VariableVisibilityType_Enum.Web, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Property | VariableVisibilityType_Enum.Web, "IsVisible_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Web | VariableVisibilityType_Enum.Property, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Web | VariableVisibilityType_Enum.Property, "SelectionSummary_{InternalName}", true)]

	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), 
		CaptionProperties = "Attribute", 
		ImageProperties = "ElementRelativePosition: Visible:Required", 
		InternalNameReadonly = true, 
		InternalNameVisible = true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	
	public partial class AttributeNode : 
		BaseDesignerNode, 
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
        

        #region Properties Non-Generated
		
		// Returns whether a default was produced. Height, Width, Description and DescriptionTheme
		// return true even when the value is an empty string or null. Every other case returns
		// true only when value is non-null. A property name with no case throws
		// WebPanelDesignerException.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            BaseGridNode gridNode;
            Transaction relatedTransaction;
            Attribute attribute, gridAttribute;
            AttributesNode attrNode;
            Attribute gridAtt;

            switch (propertyName)
            {
                case "ShowInExtraSmall":
					gridNode = GetParentBaseGridNode();
					if (gridNode != null && gridNode.DataSource != null)
					{
						// Matches by attribute name against the data source structure; a data
						// source that is not a transaction yields no attributes.
						IEnumerable<TransactionAttribute> gridAttributes = (gridNode.DataSource.GetObject(KbModel) as Transaction)?.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(KbModel));
						// Only the first structure attribute with a matching name is checked, so
						// the column shows at extra small size only when that attribute is part of
						// a key.
						value = gridAttributes != null && gridAttributes.Any() && gridAttributes.First().IsKey;
					}
					else
					{
						// Outside a grid with a data source, only the first child of the parent
						// defaults to visible. With three sibling attributes, only the first gets
						// true.
						value = this.GetParent().Children.First() == this;
					}
					break;

                case "ShowInSmall":
					// ShowInSmall copies ShowInMedium, which in turn copies ShowInLarge. With only
					// ShowInLarge set to true, both smaller sizes default to true. A boxed bool is
					// never null, so these cases always report a value.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					break;

                case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					break;

				case "SelectedKey":
					// Starts as false, which is non-null, so the method always reports a value
					// here. It turns true when the referenced attribute's name appears in the
					// primary key of the related transaction's root level.
					value = false;
					relatedTransaction = GetRelatedTransaction();
					if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.GetKBObject(KbModel) as Attribute)?.Name) != null)
						value = true;
					break;

				case "Height":
				case "Width":
					// Width maps to the attribute's GxWidth and Height to GxHeight. A node whose
					// direct parent is a GridColumnsNode gets an empty string instead, as does a
					// node with no attribute reference.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						gridAtt = this.GetAttribute();
						if (gridAtt != null && !(this.GetParent() is GridColumnsNode))
							value = gridAtt.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						else
							value = "";
					}
					else
					{
						value = "";
					}
					return true;

                case "Theme":
                    value = null;
					// An exact type comparison, so a subclass of GridColumnsNode falls through to
					// the later branches. A grid column with no attribute leaves value null, and
					// the method then returns false.
					if (this.GetParent().GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (this.GetAttribute().Type == eDBType.BITMAP)
								value = new ClassType(KbModel, "Attribute_Image_Grid");
							else
								value = new ClassType(KbModel, "Attribute_Grid");
						}
					}
					else if (this.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(KbModel, "Attribute_Filter");
					}
					else
					{
						// An attribute inside an AttributesNode whose parent is a grid or a
						// multiple-selection node gets the box class. Any other placement gets the
						// transaction class.
						attrNode = this.GetParent<AttributesNode>();
						if (attrNode != null && (attrNode.GetParent() is BaseGridNode || attrNode.GetParent() is MultipleSelectionNode))
							value = new ClassType(KbModel, "Attribute_Box");
						else
							value = new ClassType(KbModel, "Attribute_Trn");
					}
                    break;
			
				case "AlternateText":
                    value = null;
					// Only image attributes get alternate text. For any other attribute value
					// stays null, so no default is reported.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), KbModel))
						value = AttributeDescriptionHelper.GetAlternateText(properties.GetPropertyValue<string>("description"), KbModel);
					break;

                case "Description":
                    // With an attribute reference, the description comes from the helper. Its last
                    // argument is false for direct children of a GridColumnsNode and true
                    // elsewhere. Without a reference, the description is derived from the internal
                    // name.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        gridAttribute = this.GetAttribute();
						if (this.GetParent().GetType() == typeof(GridColumnsNode))
							value = AttributeDescriptionHelper.GetDescription(GetRelatedTransaction(), gridAttribute, false);
						else
							value = AttributeDescriptionHelper.GetDescription(GetRelatedTransaction(), gridAttribute, true);
                    }
                    else
                    {
                        value = NameHelper.GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
                    }
                    return true;
				
				case "AutoResize":
					// Copies the referenced attribute's own AutoResize setting. When no attribute
					// is referenced, it falls back to true.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        attribute = this.GetAttribute();
						value = attribute.GetPropertyValue<bool>("AutoResize");
					}
					else
					{
						value = true;
					}
					break;

                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;

				case "LeftTextTheme":				
					// Every generator except Legacy gets the TextBlock_LeftText class. Legacy
					// forms keep the shared SideLabel class.
					if ((base.GetRootParent() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Legacy)
					{
						value = new ClassType(KbModel, "TextBlock_LeftText");
					}
					else
						value = new ClassType(KbModel, "SideLabel");
					break;

				case "RightTextTheme":
					// Mirrors the left-text case: TextBlock_RightText for non-Legacy generators,
					// SideLabel for Legacy.
					if ((base.GetRootParent() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Legacy)
					{
						value = new ClassType(KbModel, "TextBlock_RightText");
					}
					else
						value = new ClassType(KbModel, "SideLabel");
					break;

				default:
                    // You've checked if our rule can set a default value for this property, but you're not returning a default value here?
                    throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotImplemented, propertyName, KbVersion));
			}
			// Reached only by cases that break rather than return, so a null value here means no
			// default for that property.
			return value != null;
        }
       
		// Resolves a transaction only when this node is listed in the nearest grid's
		// GridAttributes and that grid has a data source. It returns null when any of these is
		// missing or when the data source is not a transaction.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.DataSource != null)
				return gridNode.DataSource.GetObject(KbModel) as Transaction;

			return null;
		}
               

        // Hands the decision to ThemeDefaultsHelper, passing the whole node so the helper can
        // inspect its context.
        private ClassType GetDescriptionThemeDefaultValue()
        {
			return ThemeDefaultsHelper.GetDescriptionThemeDefaultValue(this);
        }

		// Climbs one parent at a time until it reaches a BaseGridNode. It returns null when no
		// ancestor is a grid.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = this.GetParent();
			while (parent != null && !(parent is BaseGridNode))
				parent = (BaseDesignerNode)parent.GetParent();

			return (BaseGridNode)parent;
		}

        #endregion 		
    }
}

/*
 * Decides which designer properties of an SDT variable node are shown, using the node's own state,
 * its place in the node tree, the root web form's generator and values held in the property bag.
 * The class attributes declare the variables, controls, methods and icons generated for the node,
 * each named by a pattern built around the node's internal name. IsVisibleProperty sends each
 * property name through one switch, and the DisplayFlat case calls back into it for DatePicker.
 * NeedShowGridKey ties the SelectedKey property to whether an enclosing grid deletes or updates
 * rows.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Udm.Framework;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common.CustomTypes;
    using Jalnora.Genexus.Common.Properties;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
    using LanviRa.Utils;
    using Jalnora.Genexus.Common.Parts.SDT;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.ObjectDesigner.Interop.ControlExtra;
    using Jalnora.SELDAZO.ObjectDesigner.Interop.Properties;
    using Jalnora.Genexus.Common.Interop.Properties;
    using Jalnora.Genexus.Common.Nodes;
    using Jalnora.Genexus.Common.IntegratedSecurity;
    using Jalnora.Genexus.Common.Interop.Properties;
    using Jalnora.Common.Collections;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common;
    using Jalnora.Genexus.Common.Interop.Properties;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

    // In the VariableDef and ControlDef name patterns, {InternalName} is replaced by the node's
    // internal name, so a node named Customer gets the row selection variable S_Customer, the
    // iterator Customer_Iterator and the Variable control SDTVar_Customer.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]

    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VariablesDefinition, "SelectionSummary_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.VariablesDefinition,"{InternalName}_DynamicComboValue",true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.VariablesDefinition, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.VariablesDefinition, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VariablesDefinition,"S_{InternalName}",true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.VariablesDefinition,"{InternalName}_Iterator",true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.VariablesDefinition,"{InternalName}_MatchCount",true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.VariablesDefinition, "{InternalName}_SourceDPItem", true)]
    [ControlDef("Variable", ControlType_Enum.WebControl,ControlVisibilityType_Enum.WebFormDefinition,"SDTVar_{InternalName}",true)] 
    [ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebFormDefinition, "TextBlock_var_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.VariablesDefinition,"GridKey_{InternalName}",true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VariablesDefinition,"IsVisibleSDTVar_{InternalName}",true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.WebMethodsDefinition, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.WebMethodsDefinition, "&{InternalName}.CreateItem", true)]
    
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [ControlDef("ContextHelpImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebFormDefinition, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebFormDefinition, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebFormDefinition, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebFormDefinition, "RunTimeSelector_TextBlock_{InternalName}", true)]

    [ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebFormDefinition, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebFormDefinition, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebFormDefinition, "{InternalName}_var_LeftText", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebFormDefinition, "{InternalName}_ColumnsFilterSection", true)]


    public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, ICustomizableColumn, IGetAvailableConditionalColumnClasses, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn
    {

        // Returns whether the designer shows the named property. Some cases read the node's
        // current members (Readonly, Visible, Required, DatePicker) and others read the property
        // bag, so the same property can depend on both sources. A name with no case falls to the
        // default and throws, so every property the node exposes needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Height":
                case "Width":
                    {
                        // Height and Width are offered only while AutoResize is off in the bag.
                        return !propertyBag.GetPropertyValue<bool>("AutoResize");
                    }
                case "SelectedByDefault":
                    {
                      // The && chain reads Parent.Parent only after the parent is known to be a
                      // GridColumnsNode. The property then needs the grid to allow runtime column
                      // selection and this column to allow it too.
                      return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                    }
                case "AllowRuntimeColumnSelection":
                    {
                      // This is the grid-level half of the SelectedByDefault test: a grid column
                      // shows the option whenever its grid allows runtime column selection.
                      return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                    }

                case "ReturnOnClick":
                    {
                      // ReturnOnClick is offered only for read-only variables.
                      return Readonly;
                    }
                case "ConditionalCellClasses":
                    {
                        return Parent is GridColumnsNode;
                    }
                case "SelectedKey":
                    {
                        return NeedShowGridKey;
                    }
                case "MaxNumbersOfLines":
                    {
                        return false;
                    }
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    {
                        // The required symbol settings apply only to required, editable fields,
                        // and only when the root web form's generator is not Html.
                        return Required && !Readonly && (Node.Root as WebFormNode).Generator != WebFormGenerators_Enum.Html;
                    }
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                case "ShowInExtraSmall":
                    {
                        // The responsive ShowIn flags take the opposite generator test: they
                        // appear only for grid columns when the root form uses the Html generator.
                        return Parent is GridColumnsNode && (Node.Root as WebFormNode).Generator == WebFormGenerators_Enum.Html;
                    }
                case "ContextualHelpValue":
                    {
                      // Contextual help is offered only for a field that is visible and not
                      // read-only, both read from the bag.
                      return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                    }
                case "Tooltip":
                    {
                        return propertyBag.GetPropertyValue<bool>("Visible");
                    }
                case "Required":
                    {
                        // The Required option is offered only while the node is visible and the
                        // bag marks it as editable.
                        return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                    }
                case "LeftText":
                case "RightText":
                    {
                        // This compares the exact parent type, so unlike the is checks in other
                        // cases it does not match a type derived from GridColumnsNode.
                        return Visible && Parent.GetType() == typeof(GridColumnsNode);
                    }
                case "LeftTextTheme":
                    {
                        // The left text theme appears only after some left text has been entered.
                        return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                    }
                case "DisplayFlat":
                    {
                        // DisplayFlat needs the DatePicker flag set and the DatePicker property
                        // itself visible, so it also inherits the read-only and date-type checks
                        // of that case.
                        return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                    }
                case "RightTextTheme":
                    {
                        // The right text theme appears only after some right text has been
                        // entered.
                        return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                    }
                case "InviteMessage":
                    {
                        // An invite message is offered only for editable fields.
                        return !propertyBag.GetPropertyValue<bool>("Readonly");
                    }
                case "DatePicker":
                    {
                        // The bag is resolved to an SDT item. A null item hides the date picker,
                        // and otherwise the item's BasedOn type must be a date type in the model.
                        SDTItem proplineItem = PropertyToSDTITem(propertyBag);
                        return !Readonly && proplineItem != null && IsDateVariable(proplineItem.BasedOn, Model);
                    }
                case "AlternateText":
                    {
                        SDTItem propalternateTextItem = PropertyToSDTITem(propertyBag);
                        // Alternate text is offered only when the resolved item exists and is
                        // based on an image type.
                        return propalternateTextItem != null && IsImageVariable(propalternateTextItem.BasedOn, Node.Model);
                    }
                case "DescriptionTheme": //To fix bug 106321: When adding a description to an SDT var, the TypePickerNode throws an exception - The description return an empty string as value for the theme, and it's not accepted as Enum value by the TypePickerNode.
                    // Both conditions must hold: the description is non-empty and the parent's
                    // exact type is GridColumnsNode.
                    return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() == typeof(GridColumnsNode);
                default:
                    // The message is built from the missing property name and the node's
                    // DriverName.
                    throw new WebPanelDesignerException(string.Format(Resources.PropertyNotFound, propertyName, DriverName));
            }
        }

        // True only when the node sits inside a grid and that grid has a delete or update row. A
        // null grid node means the node is not in a grid, which gives false. The SelectedKey case
        // uses this value to show or hide that property.
        internal bool NeedShowGridKey
        {
            get
            {
                var gridNode = GetBaseGridNodeIfInsideGrid();
                return gridNode != null && gridNode.GridHasDeleteOrUpdateRow();
            }
        }
    }
}

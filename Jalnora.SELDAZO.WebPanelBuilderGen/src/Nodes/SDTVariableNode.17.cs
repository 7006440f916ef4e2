/*
 * Decides which properties a designer's properties grid shows for a node that represents a
 * variable of a structured data type (SDT). The class attributes declare name patterns, each built
 * on the node's InternalName, for the variables, controls, methods and icons that belong to the
 * node. IsVisibleProperty switches on the property name. Some cases read values from the passed
 * property bag, others read the node's own current values, and others depend on where the node
 * sits in the tree: under grid columns, inside a grid, or under a top module using a particular
 * web form generator. NeedShowGridKey links the SelectedKey property to whether an enclosing grid
 * allows selection.
 */
#region Usings

using System;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The caption is built from the SDT and Field properties, and the image from
    // ElementRelativePosition, Visible and Required. The name patterns below all embed
    // {InternalName}, so each node gets its own generated names.
    [NodeDefinition("SDTVariable", false, @"LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = @"SDT:Field", ImageProperties = @"ElementRelativePosition:Visible:Required")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.HideInPropertiesGrid, @"GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HideInPropertiesGrid, @"S_{InternalName}", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_MatchCount", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HideInPropertiesGrid, @"SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HideInPropertiesGrid, @"IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_SourceDPItem", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_Iterator", true)]
    [ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"SDTVar_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.HideInPropertiesGrid, @"{InternalName}_ColumnsFilterSection", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.HideInPropertiesGrid, @"&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.HideInPropertiesGrid, @"'{InternalName}_SetValues'", true)]
    [IconDef("SDT", @"LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", @"LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleSDTItem", @"LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", @"LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", @"LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Returns true when the named property should appear in the properties grid; a name with
        // no matching case throws.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "SelectedKey":
                    // Shown only when an enclosing grid allows row selection; see NeedShowGridKey.
                    return NeedShowGridKey;
                case "Height":
                    // Size is edited by hand only when AutoResize is off in the bag; with
                    // AutoResize true, both Height and Width are hidden.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "Width":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "Required":
                    // Mixes sources: Visible is read from the node itself, while Readonly comes
                    // from the property bag.
                    return this.Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case "RequiredSymbol":
                    // Requires the top module parent to be a WebFormNode. If it is not, the
                    // as-cast yields null and reading WebFormGenerator throws a
                    // NullReferenceException. The symbol is hidden under the GX20U1 generator, and
                    // the ShowIn* cases below are the reverse.
                    return this.Required && !this.Readonly && (this.GetTopModuleParentNode() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX20U1;
                case "RequiredSymbolTheme":
                    return this.Required && !this.Readonly && (this.GetTopModuleParentNode() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX20U1;
                case "LeftText":
                    // Compares the parent's exact runtime type, so a parent derived from
                    // GridColumnsNode would not hide these texts. The ShowIn* cases use `is`
                    // instead, which does match derived types.
                    return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightText":
                    return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "AlternateText":
                    {
                        // When the bag does not resolve to an SDT item, the property is hidden
                        // rather than the type check being attempted.
                        SDTItem sdtItem = PropertyToSDTITem(propertyBag);
                        if (sdtItem != null)
                            return IsImageVariable(sdtItem.Type, this.KBModel);
                        return false;
                    }
                case "ContextualHelpValue":
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                case "DisplayFlat":
                    // Recurses into the DatePicker case. DisplayFlat therefore needs both the
                    // node's DatePicker flag and a visible DatePicker property, which in turn
                    // means not read-only and a date-typed item.
                    return this.DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                case "DatePicker":
                    {
                        SDTItem sdtItem = PropertyToSDTITem(propertyBag);
                        // Checking read-only first avoids the item type lookup; a null item also
                        // hides the property.
                        if (this.Readonly || sdtItem == null)
                            return false;
                        return IsDateVariable(sdtItem.Type, this.KBModel);
                    }
                case "DescriptionTheme":
                    // Hidden when the bag's Description is null or empty, and always hidden when
                    // the node sits directly under grid columns.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "Tooltip":
                    // Reads Visible from the bag, not from the node.
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "ShowInSmall":
                    // The responsive-size flags apply only to grid columns rendered by the GX20U1
                    // generator. The four ShowIn* cases share the same condition and the same cast
                    // requirement on the top module parent.
                    return this.Parent is GridColumnsNode && (this.GetTopModuleParentNode() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX20U1;
                case "ShowInMedium":
                    return this.Parent is GridColumnsNode && (this.GetTopModuleParentNode() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX20U1;
                case "ShowInLarge":
                    return this.Parent is GridColumnsNode && (this.GetTopModuleParentNode() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX20U1;
                case "ShowInExtraSmall":
                    return this.Parent is GridColumnsNode && (this.GetTopModuleParentNode() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX20U1;
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
                case "LeftTextTheme":
                    // Each text theme follows its own text: with an empty LeftText, LeftTextTheme
                    // is hidden.
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                case "RightTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                case "ReturnOnClick":
                    // Offered only for read-only nodes.
                    return this.Readonly;
                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                case "AllowRuntimeColumnSelection":
                    // Assumes the grandparent of grid columns is a GridNode. A different
                    // grandparent makes the as-cast null, and reading the flag then throws.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    // Shown only when both the grid and this column allow runtime column
                    // selection, so it nests under the previous case.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
                case "MaxNumbersOfLines":
                    // Never shown, whatever the node's state.
                    return false;
                default:
                    // Unknown names surface as a designer exception carrying the property name and
                    // the node name.
                    throw new WebPanelDesignerException(StringUtil.Format(WebPanelDesignerMessages.NODE_UNDEFINED_PROPERTY, propertyName, this.GetName()));
            }
        }

        // True only when the node is inside a grid whose AllowSelection flag is set.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
                // When the node is not inside any grid, the lookup returns null and the result is
                // false.
                return gridNode != null && gridNode.AllowSelection;
            }
        }
    }
}

/*
 * Decides, for each property name, whether an SDT variable node shows that property in the
 * designer. The answer depends on the node's own state, the property bag being edited, the node's
 * parent and the web form generator set on the model. The class attributes list the controls,
 * variables and methods tied to each node, and each name template contains the {InternalName}
 * placeholder. IsVisibleProperty handles a fixed set of names and throws for any other name. One
 * case calls IsVisibleProperty again, and another uses NeedShowGridKey, which looks for an
 * enclosing grid that has multi-selection.
 */
using System.ComponentModel.Design;
using System.Text;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Tel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef pairs a control key such as "Label" or "TableContainer" with a name
    // template. All of them use ControlType_Enum.Label and
    // ControlVisibilityType_Enum.NotAvailable.
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "SDTVar_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.NotAvailable, "TextBlock_var_Required_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field")]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.WebPanelInternalCombo, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.WebPanelInternalCombo, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.WebPanelInternalCombo, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WebPanelInternalCombo, "S_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.WebPanelInternalCombo, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WebPanelInternalCombo, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.FunctionType, MethodVisibilityType_Enum.WebPanelInternalCombo, "&{InternalName}.CreateItem", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.WebPanelInternalCombo, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.WebPanelInternalCombo, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.CallProcedure, MethodVisibilityType_Enum.WebPanelInternalCombo, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
        INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, IGridSDTVariableNode, IGridItem, IVariablesDefinitionGenerator,
        IGetAvailableConditionalColumnClasses, ICustomizableColumn
    {
        #region INodeIsVisibleProperty Members

        // Some cases read values from propertyBag, and others read the node's own properties such
        // as Visible, Readonly, Required and DatePicker. Cases that test the parent either use
        // "is", which also accepts subclasses, or compare GetType() exactly, which does not.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Required":
                    // The Required option appears only when the node is visible and the bag's
                    // Readonly value is false.
                    return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case "ReturnOnClick": return Readonly;
                case "DatePicker":
                    // PropertyToSDTITem resolves the SDT item from the bag. A null result, like a
                    // readonly node, hides the date picker option before IsDateVariable is
                    // checked.
                    SDTItem datePickerSDT = PropertyToSDTITem(propertyBag);
                    if (Readonly || datePickerSDT == null)
                        return false;
                    return IsDateVariable(datePickerSDT.BasedOn, Model);
                case "DisplayFlat":
                    // DisplayFlat calls this method again for "DatePicker". A true DatePicker flag
                    // alone is not enough: the node must also be editable and bound to a date
                    // item.
                    return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                case "MaxNumbersOfLines":
                    return false;
                case "DescriptionTheme":
                    // The exact type comparison means a parent of any GridColumnsNode subclass
                    // still shows DescriptionTheme, as long as Description is not empty.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() != typeof(GridColumnsNode);
                case "Width":
                case "Height":
                    // Width and Height are hidden while AutoResize is on, and both names share
                    // this one check.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "AllowRuntimeColumnSelection":
                    // The option depends on the grid two levels up, the parent of the
                    // GridColumnsNode, having runtime column selection turned on.
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    // The required symbol options appear for required, editable nodes under every
                    // generator except GeneXus17.
                    return Required && !Readonly && (Model.GetModelComponent(TypeConstants.WEBPANEL_TABLE_TYPE) as WebFormNode).Generator != WebFormGenerators_Enum.GeneXus17;
                case "AlternateText":
                    SDTItem alternateSDT = PropertyToSDTITem(propertyBag);
                    if (alternateSDT == null)
                        return false;
                    // The alternate text option appears only when the bound SDT item is based on
                    // an image type.
                    return IsImageVariable(alternateSDT.BasedOn, Model);
                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // These four sizes are the reverse of the RequiredSymbol rule. They appear
                    // only for grid columns, and only when the generator is GeneXus17.
                    return (Parent is GridColumnsNode) && (Model.GetModelComponent(TypeConstants.WEBPANEL_TABLE_TYPE) as WebFormNode).Generator == WebFormGenerators_Enum.GeneXus17;
                case "LeftText":
                case "RightText":
                    // Left and right text are offered for visible nodes that are not grid columns.
                    // Their theme options below also need the matching text to be non-empty.
                    return Visible && Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                case "SelectedByDefault":
                    // SelectedByDefault needs both the grid's AllowRuntimeColumnSelection and this
                    // column's own AllowRuntimeColumnSelection flag. For example, if the grid
                    // allows selection but the column does not, the option is hidden.
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                case "ContextualHelpValue":
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                case "NoSkip":
                    return Parent.GetType() != typeof(GridColumnsNode);
                case "SelectedKey":
                    // The grid key selection appears only when NeedShowGridKey is true.
                    return NeedShowGridKey;
                default:
                    // Any name not listed above is treated as an internal error. The message
                    // includes both the property name and the node's Name.
                    throw new WebPanelDesignerException(DesignerMsg.GetString(DesignerMsg.WEBPANELDESIGNER_INTERNAL_ERROR_INVALID_PROPERTY_NAME, propertyName, Name));
            }
        }

        // This is true only when the node sits inside a grid whose HasGridMultiSelection is true.
        // Outside a grid, GetBaseGridNodeIfInsideGrid returns null and the value is false.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode parentGrid = GetBaseGridNodeIfInsideGrid();
                return parentGrid != null && parentGrid.HasGridMultiSelection;
            }
        }
        #endregion INodeIsVisibleProperty Members
    }
}

/*
 * Declares, through attributes, the variables, methods, icons and controls that go with an SDT
 * variable node, and decides which of the node's designer properties are shown. IsVisibleProperty
 * switches on the property name and combines the node's own state (Required, Readonly, Visible,
 * DatePicker) with values read from the property bag being edited and with where the node sits in
 * the tree, above all whether its parent is a grid columns node. NeedShowGridKey links the
 * SelectedKey property to whether an enclosing grid allows selection. Property names with no case
 * raise an exception instead of defaulting to hidden.
 */
using Artech.Udm.Framework.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Html;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.AttributesCommon;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Processors;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Search.Column;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, MethodDef and ControlDef pairs a key with a name template built around the
    // {InternalName} placeholder, so every SDT variable node declares its own set of names.
    [VariableDef("RowSelectionVariable",VariableVisibilityType_Enum.Declare, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Declare, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Declare, "GridKey_{InternalName}", true)]

    [VariableDef("MatchCount", VariableVisibilityType_Enum.Declare, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.Declare, "{InternalName}_Iterator", true)]

    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Declare, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Declare, "{InternalName}_SourceDPItem", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Declare, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Declare, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Declare, "IsVisibleSDTVar_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Client, MethodVisibilityType_Enum.Declare, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Declare, "&{InternalName}.CreateItem", true)]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [ControlDef("Label", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "SDTVar_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "TextBlock_var_Required_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
    InternalNameVisible = false,
    InternalNameDescription = "Name",
    CaptionProperties = "SDT:Field",
    ImageProperties = "ElementRelativePosition:Visible:Required")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Branch, ControlVisibilityType_Enum.DeclareAsBranch, "RunTimeSelector_TextBlock_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {


        // Some cases read this node's own properties (Readonly, Visible, DatePicker), while others
        // read the bag passed in, so the result can differ depending on which bag the caller
        // supplies.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {

                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    // The required symbol is offered only for an editable required field, and only
                    // when the web form's generator is not the enum's default value.
                    return Required && !Readonly && (Instance.WebForm as WebFormNode).Generator != default(WebFormGenerators_Enum);
                case "ContextualHelpValue":
                    // Contextual help is only meaningful for a field that is shown and can be
                    // edited, judged from the bag's values.
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                case "DescriptionTheme":
                    // GetType equality matches GridColumnsNode exactly, so a parent of a derived
                    // type hides the property, unlike the later cases that use "is".
                    return !(propertyBag.GetPropertyValue<string>("Description")).IsEmptyString() && GetParentNode().GetType() == typeof(GridColumnsNode);
                case "SelectedKey":
                    return NeedShowGridKey;
                case "Height":
                case "Width":
                    // An auto-resizing control sizes itself, so Height and Width are hidden while
                    // AutoResize is true.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "MaxNumbersOfLines":    
                    // MaxNumbersOfLines is never shown for this node type.
                    return false;
                case "LeftText":
                case "RightText":
                    return Visible && GetParentNode().GetType() == typeof(GridColumnsNode);
                case "ReturnOnClick":
                    // ReturnOnClick only applies to a read-only field.
                    return Readonly;
                case "Required":
                    return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                case "LeftTextTheme":
                    return Visible && !propertyBag.GetPropertyValue<string>("LeftText").IsEmptyString();
                case "RightTextTheme":
                    return Visible && !propertyBag.GetPropertyValue<string>("RightText").IsEmptyString();
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "AlternateText":
                    // If the bag does not map to an SDT item, item is null and the property stays
                    // hidden; otherwise the item's base reference must be an image variable.
                    SDTItem item = this.PropertyToSDTITem(propertyBag);
                    return (item != null) && this.IsImageVariable(item.BasedOnReference, Instance.Model);
                case "DatePicker":
                    SDTItem item2 = this.PropertyToSDTITem(propertyBag);
                    // The date picker needs an editable node whose SDT item is based on a date
                    // variable.
                    return !Readonly && item2 != null && this.IsDateVariable(item2.BasedOnReference, Model);
                case "DisplayFlat":
                    // Because the DatePicker case is reused here, DisplayFlat stays hidden for a
                    // read-only node even when DatePicker is true.
                    return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The responsive ShowIn flags use the opposite generator test to the required
                    // symbol: they appear only under grid columns and only with the default
                    // generator.
                    return GetParentNode() is GridColumnsNode && (Instance.WebForm as WebFormNode).Generator == default(WebFormGenerators_Enum);
                case "ConditionalCellClasses":
                    return GetParentNode() is GridColumnsNode;
                case "AllowRuntimeColumnSelection":
                    // The grandparent of a grid column node is taken to be the GridNode, and its
                    // AllowRuntimeColumnSelection setting decides whether columns can offer the
                    // option.
                    return GetParentNode() is GridColumnsNode && (GetParentNode().GetParentNode() as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    // SelectedByDefault needs both levels enabled: the grid must allow runtime
                    // column selection, and this column must also allow it.
                    return GetParentNode() is GridColumnsNode && (GetParentNode().GetParentNode() as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;

            }
            // Any property name without a case lands here, so each property the node exposes needs
            // its own case above.
            throw new WebPanelDesignerException(UIMessages.FormatMessage(UIMessages.PROPERTY_DOESNT_EXIST, propertyName, Name));

        }

        // Gives the SelectedKey visibility above: the grid key is shown only when the node sits
        // inside a grid that allows row selection.
        internal bool NeedShowGridKey
        {
            get
            {
                // A null result means the node is not inside a grid, which yields false.
                BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
                return gridNode != null && gridNode.AllowSelection;
            }
        }
    }
}

/*
 * Declares, through attributes, the private controls, variables and methods that an SDT variable
 * node brings into a generated web panel, each named by a pattern that contains {InternalName}.
 * The rest of this part decides which designer properties the node shows. IsVisibleProperty maps
 * each property name to a test on the node's own settings, the property bag, the type of its
 * parent node and the generator resolved on the root web form. NeedShowGridKey serves the
 * "SelectedKey" case by looking for an enclosing grid. Any name without a case throws, so each
 * property that asks for visibility needs a case in the switch.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Interop;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Artech.Genexus.Common;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every pattern embeds {InternalName}, so two SDT variable nodes in one panel get distinct
    // control, variable and method names.
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
    [ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
        INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
        IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator,
        IVariablesDefinitionGenerator
    {
        #region "INodeIsVisibleProperty"
        // Returns whether the designer should show propertyName. Some cases read values from
        // propertyBag, while others read the node's own Visible, Readonly, Required and DatePicker
        // properties.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Shown only for a visible, editable node. Readonly is read from the bag here, not
                // from the node.
                case "Required":
                    return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case "RequiredSymbol":
                    // Needs a required, editable node and a resolved generator other than the
                    // enum's default value. This is the reverse of the ShowIn* cases below.
                    return Required && !Readonly && (this.Instance.RootNode as WebFormNode).ResolvedGenerator != default(WebFormGenerators_Enum);
                case "RequiredSymbolTheme":
                    return Required && !Readonly && (this.Instance.RootNode as WebFormNode).ResolvedGenerator != default(WebFormGenerators_Enum);
                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                case "AlternateText":
                    {
                        // When the bag resolves to no SDT item, the result is null and
                        // AlternateText stays hidden. Otherwise it shows only for image-based
                        // items.
                        SDTItem sdtItem = PropertyToSDTITem(propertyBag);
                        return sdtItem != null && IsImageVariable(sdtItem.BasedOn, this.Instance.Model);
                    }
                case "LeftText":
                    // The exact type comparison treats a subclass of GridColumnsNode as outside a
                    // grid. The "is" checks further down treat such a subclass as inside one.
                    return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    // The theme is offered only once LeftText holds non-blank text. A value of
                    // only spaces counts as empty.
                    return Visible && !String.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>("LeftText"));
                case "Height":
                // Height and Width share one rule: they are hidden while AutoResize is on.
                case "Width":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "RightText":
                    return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    return Visible && !String.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>("RightText"));
                case "DescriptionTheme":
                    return !String.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "SelectedKey":
                    return NeedShowGridKey;
                #region RuntimeColumnsSelection
                case "AllowRuntimeColumnSelection":
                    // Inside a grid's columns, this follows the owning grid's setting, which is
                    // taken from the grandparent as a GridNode. Outside a grid it is always
                    // hidden.
                    if (this.Parent is GridColumnsNode)
                        return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                    else
                        return false;
                // Both the grid and this column must allow runtime column selection. For example,
                // a grid that allows it with a column that does not gives false.
                case "SelectedByDefault":
                    if (this.Parent is GridColumnsNode)
                        return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                    else
                        return false;
                case "ConditionalCellClasses":
                    return (this.Parent is GridColumnsNode);
                #endregion
                case "NoSkip":
                    // NoSkip is offered only for a node that is not a direct grid column.
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "ContextualHelpValue":
                    // Reads the "ReadOnly" key from the bag.
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                    // All four breakpoint flags apply only to grid columns, and only when the
                    // resolved generator is the enum's default value.
                    if (this.Parent is GridColumnsNode)
                        return (this.Instance.RootNode as WebFormNode).ResolvedGenerator == default(WebFormGenerators_Enum);
                    else
                        return false;
                case "MaxNumbersOfLines":
                    // Always hidden, whatever the context.
                    return false;
                case "ReturnOnClick":
                    // Shown only when the node itself is read-only.
                    return Readonly;
                case "DatePicker":
                    {
                        // As with AlternateText, the setting is hidden when the SDT item is null.
                        SDTItem sdtItem = PropertyToSDTITem(propertyBag);
                        // Needs an editable node whose SDT item is date-based.
                        return !Readonly && sdtItem != null && IsDateVariable(sdtItem.BasedOn, this.Model);
                    }
                case "DisplayFlat":
                    // Recurses into the DatePicker case, so DisplayFlat hides whenever DatePicker
                    // is hidden, even if the DatePicker value is still true.
                    return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                default:
                    // The message carries both the property name and the node's internal name.
                    throw new WebPanelDesignerException(string.Format("IsVisibleProperty property not found:{0} on {1}", propertyName, this.InternalName));
            }
        }
        #endregion

        // True only when the node sits inside a grid and that grid treats this variable as its
        // key. It drives the visibility of "SelectedKey".
        internal bool NeedShowGridKey
        {
            // NoInlining stops the JIT from inlining this getter into its callers.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseGridNode baseGridNode = GetBaseGridNodeIfInsideGrid();

                // Outside a grid the lookup yields null, so the result is false and
                // GridVariableIsGridKey is not called.
                return baseGridNode != null && GridVariableIsGridKey(baseGridNode);
            }
        }
    }
}

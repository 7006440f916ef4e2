/*
 * Decides, for the designer, which properties of an SDT variable node are shown, and reports
 * whether the enclosing grid's key must be exposed. IsVisibleProperty maps each property name to a
 * yes/no answer. Some answers depend on where the node sits, such as directly under a
 * GridColumnsNode. Others depend on the node's own Readonly, Visible, Required, DatePicker and
 * AllowRuntimeColumnSelection flags, on values read from the supplied property bag, or on the form
 * container's generator kind. NeedShowGridKey feeds the "SelectedKey" answer from the selection
 * mode of the grid that contains the node.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.UDM;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework.Conditions;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Blocks.ButtonBlock;
using Jalnora.SELDAZO.ObjectDesigner.PanelTable.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PanelTable.Nodes;
using LanviRa.Resources;
using Artech.Common.Helpers.Symbols;
using System.ComponentModel;
using Artech.Genexus.Common.Parts.UserControl;
using Jalnora.SELDAZO.ObjectDesigner.Blocks.DynamicCombo;
using Jalnora.SELDAZO.ObjectDesigner.WebPanel.Nodes;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Refactoring;
using Jalnora.SELDAZO.ObjectDesigner.ActionLocation;
using Jalnora.SELDAZO.WebPanelBuilderGen.AABase.VariablesProperties.Nodes;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.AABase.GridPreview;
using Jalnora.SELDAZO.WebPanelBuilderGen.Blocks.FilterGridBlock;
using Artech.Architecture.Common.Expressions.Functions;
using Artech.Common.Helpers;
using Artech.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Blocks.GridBlock.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Blocks.GridBlockGenerator;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Blocks.GridBlock.Nodes;
using Jalnora.SELDAZO.Common.Blocks.GridBlock.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Standard SDT variable
    /// </summary>
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Visible, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.Visible, "{InternalName}_Iterator", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Visible, "{InternalName}_SourceDPItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Language, MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Option, MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
        IWebFormGenerator, IAbstractWebFormGenerator,
         INodeIsVisibleProperty,
        INodeGetDefaultValue, IVariablesGenerator,
        IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator,
        IVariablesDefinitionGenerator
        , IStandardGridDataColumn
        , IStandardGridColumn
    {
        #region INodeIsVisibleProperty Members

        // Returns whether the named property should be shown in the designer for this node. Any
        // name not handled below raises WebPanelDesignerException, so each new property of this
        // node needs its own case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    return (GetFirstAncestor() is GridColumnsNode) && (this.GetFormContainer() as WebFormNode).GeneratorKind == default(WebFormGenerators_Enum);
                case "ReturnOnClick":
                    // ReturnOnClick is offered only when the node itself is read-only.
                    return Readonly;
                case "SelectedByDefault":
                    // Both the parent grid and this column must allow runtime column selection
                    // before a column can be selected by default.
                    return (GetFirstAncestor() is GridColumnsNode) && (GetFirstAncestor().Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                case "DatePicker":
                    {
                        // The SDT item is rebuilt from the property bag so the decision follows
                        // the field currently chosen in the editor.
                        SDTItem item = PropertyToSDTITem(propertyBag);
                        // A date picker is offered only for editable nodes whose SDT item is based
                        // on a date type.
                        return !Readonly && IsDateVariable(item.BasedOn, KBModel);
                    }
                case "ConditionalCellClasses":
                    return GetFirstAncestor() is GridColumnsNode;
                case "SelectedKey":
                    // Visible only when the node is inside a grid whose selection mode is not
                    // None; see NeedShowGridKey.
                    return NeedShowGridKey;
                case "AlternateText":
                    {
                        SDTItem item = PropertyToSDTITem(propertyBag);
                        // A null item yields false, so alternate text is hidden until an
                        // image-based field is chosen.
                        return item != null && IsImageVariable(item.BasedOn, KBModel);
                    }
                case "AllowRuntimeColumnSelection":
                    // Depends only on the parent grid allowing runtime column selection, not on
                    // this column's own flag, which avoids a cycle with SelectedByDefault.
                    return (GetFirstAncestor() is GridColumnsNode) && (GetFirstAncestor().Parent as GridNode).AllowRuntimeColumnSelection;
                case "ContextualHelpValue":
                    // Contextual help is shown only for fields that are visible and not read-only
                    // according to the property bag.
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    // The required symbol settings appear only for required, editable nodes when
                    // the generator kind is not the default.
                    return Required && !Readonly && (this.GetFormContainer() as WebFormNode).GeneratorKind != default(WebFormGenerators_Enum);
                case "LeftText":
                    // Unlike the `is` checks above, this exact type comparison excludes subclasses
                    // of GridColumnsNode.
                    return Visible && (GetFirstAncestor().GetType() == typeof(GridColumnsNode));
                case "LeftTextTheme":
                    // A theme for the left text is offered only after some left text has been
                    // entered.
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                case "RightText":
                    return Visible && (GetFirstAncestor().GetType() == typeof(GridColumnsNode));
                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                case "DescriptionTheme":
                    // The description theme requires a non-empty description and an exact
                    // GridColumnsNode ancestor.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && (GetFirstAncestor().GetType() == typeof(GridColumnsNode));
                case "Tooltip":
                    // Reads Visible from the property bag, not from the node's Visible property.
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "Required":
                    // Required is offered for visible nodes whose property bag does not mark them
                    // read-only.
                    return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                case "Width":
                    // Width and Height are fixed sizes, so they are hidden while AutoResize is on.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "Height":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "DisplayFlat":
                    // Reuses the DatePicker rule. For example, an editable date field with
                    // DatePicker set shows DisplayFlat, while a read-only one hides it because the
                    // DatePicker case returns false.
                    return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                case "MaxNumbersOfLines":
                    // This property is always hidden for this node.
                    return false;
                default:
                    // The message names both the unknown property and the node so that the failing
                    // case can be found.
                    throw new WebPanelDesignerException(string.Format("Invalid property '{0}' for WebPanel node Standard SDT Variable '{1}'", propertyName, this.Name));
            }
        }

        #endregion

        #region Private properties

        // True when this node lies inside a grid that has any row selection mode, which the
        // SelectedKey property relies on.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
                // Outside a grid the lookup gives null, so the result is false. Inside a grid, the
                // result is true only when GridSelection is not None.
                return gridNode != null && gridNode.GridSelection != WebPanelTypes.GridNodeSelectionEnum.None;
            }
        }
        #endregion
    }
}

/*
 * Declares the designer node type for an SDT variable, adding no members of its own: its behaviour
 * comes from the base node class, the listed interfaces and the attributes placed on it. The
 * NodeDefinition attribute sets the node's icon and hides its internal name behind a "Name"
 * description. The other attributes declare the controls and variables tied to the node, each
 * named by a pattern containing the {InternalName} placeholder.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Eight ControlDef and four VariableDef entries follow, interleaved with NodeDefinition. Every
    // ControlDef uses the Default type and visibility, and every entry passes true as its last
    // argument. Their order in source carries no meaning for the language.
    [ControlDef("ContextHelpImage", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "{InternalName}_var_LeftText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Default, "GridKey_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Table_Container_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Default, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Default, "S_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "SDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Default, "SelectionSummary_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
    }
}

/*
 * Describes a SDT variable node for the web panel builder. The class attributes declare the canvas
 * controls and variables the node can add, with names built from its internal name: for an
 * internal name of Customer, the Variable control is SDTVar_Customer. Variables checks the node's
 * settings and its parent grid, and returns form variables tagged with the four VariableDef keys.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;

    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;

    /// <summary>
    /// Represents a SDT variable node
    /// </summary>
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("LeftText",
        ControlType_Enum.Canvas,
        ControlVisibilityType_Enum.Extended,
        "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText",
        ControlType_Enum.Canvas,
        ControlVisibilityType_Enum.Extended,
        "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage",
        ControlType_Enum.Canvas,
        ControlVisibilityType_Enum.Extended,
        "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("Label",
        ControlType_Enum.Canvas,
        ControlVisibilityType_Enum.Extended,
        "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable",
        ControlType_Enum.Canvas,
        ControlVisibilityType_Enum.Extended,
        "SDTVar_{InternalName}", true)]
    [ControlDef("RequiredTextBlock",
        ControlType_Enum.Canvas,
        ControlVisibilityType_Enum.Extended,
        "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer",
        ControlType_Enum.Canvas,
        ControlVisibilityType_Enum.Extended,
        "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock",
    ControlType_Enum.Canvas,
    ControlVisibilityType_Enum.Extended,
    "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("GridKeySDT",
        VariableVisibilityType_Enum.Extended,
        "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable",
        VariableVisibilityType_Enum.Extended,
        "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable",
        VariableVisibilityType_Enum.Extended,
        "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable",
        VariableVisibilityType_Enum.Extended,
        "SelectionSummary_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {

        #region Methods

        /// <summary>
        /// Returns the variables that depend on this node
        /// </summary>
        /// <returns>Variables</returns>
        public IEnumerable<FormVariable> Variables(VariablesPart varParts)
        {
            // The visibility flag is always Boolean, whatever the SDT item's type, and is added
            // only when the node is visible and NeedsIsVisibleVariable agrees.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable variable = new Variable(varParts);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "IsVisibleSDTVariable");
            }

            // Both SelectedKey and NeedShowGridKey must be true. The key variable takes its type
            // from the SDT item, so it can hold that item's values.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable variableGridKey = new Variable(varParts);
                DefineVariableBasedOnSDTITem(variableGridKey);
                yield return new FormVariable(variableGridKey, "GridKeySDT");
            }

            // Row selection is typed from the SDT item in the same way, under the key
            // S_{InternalName}.
            if (GenerateRowSelectionVariable)
            {
                Variable variableRowSelection = new Variable(varParts);
                DefineVariableBasedOnSDTITem(variableRowSelection);
                yield return new FormVariable(variableRowSelection, "RowSelectionVariable");
            }

            // GetParent may return null when the node has no grid ancestor. The null check then
            // skips the summary, and the parent grid decides the summary for this specific node.
            BaseGridNode baseNode = GetParent<BaseGridNode>();
            if (baseNode != null && baseNode.GeneratesSelectionSummary(this))
            {
                Variable variable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(variable);
                yield return new FormVariable(variable, "SelectionSummaryVariable");
            }
        }

        #endregion
    }
}

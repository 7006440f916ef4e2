/*
 * Adds to the standalone action node a static helper that writes generated source lines into a
 * StringBuilder, deciding which grid selection the action's main method works on. It either copies
 * the whole selection variable or rebuilds it from the grid's current lines by key matching,
 * taking every variable name from the grid node.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.All, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Default, MethodVisibilityType_Enum.All,
        "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.IncludeInForm, MethodVisibilityType_Enum.NotDisplayed,
        "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.IncludeInForm, MethodVisibilityType_Enum.NotDisplayed,
        "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Default, MethodVisibilityType_Enum.All,
        "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.IncludeInForm, MethodVisibilityType_Enum.All,
        "'E_SetRowPosition({InternalName})'", true)]
    [ControlDef("ActionControl", ControlType_Enum.ActionButton, ControlVisibilityType_Enum.All,
        "{InternalName}", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize,
        IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb,
            BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // The comparison is exact and case-sensitive, so any other value, including null,
            // falls through to the key-matching branch.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") +
                              " = &" +
                              baseGridNode.GetVariableName("AllSelectedItems"));
                return;
            }

            // The filtering branch starts from an empty collection and emits nested loops. The
            // outer loop runs over AllSelectedItems and the inner loop over the grid lines. Lines
            // are appended in order, so the closing EndIf and two EndFor lines must mirror these
            // openers.
            sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") +
                          " = new()");
            sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") +
                          " in &" +
                          baseGridNode.GetVariableName("AllSelectedItems"));
            sb.AppendLine("For Each Line in " +
                          baseGridNode.GetVariableName("Grid"));
            // The grid node writes the If line that compares the current line's key values with
            // the SelectedItem fields.
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb,
                baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(),
                baseGridNode.GetVariableName("SelectedItem"));
            sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" +
                          baseGridNode.GetVariableName("SelectedItem") + ")");
            // Exit is emitted inside the If block, after the Add and before EndIf, so it runs only
            // on a matching line.
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }
    }
}

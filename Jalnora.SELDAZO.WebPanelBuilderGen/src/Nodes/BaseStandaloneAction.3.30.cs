/*
 * Writes generated source lines into a caller's StringBuilder that fill a grid's selected-items
 * collection before a standalone action runs. The partial class's attributes declare the named
 * methods, variables and controls the action exposes, each patterned on its InternalName. The grid
 * node supplies every emitted identifier through GetName, so the output follows that grid's
 * naming.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'")]
    [VariableDef("Action", VariableVisibilityType_Enum.Object, defaultGetterExpression: "{InternalName}_Action", isVarWithProperties: true)]
    [VariableDef("Activity")]
    [MethodDef("ClickEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", isVarWithProperties: true)]
    [MethodDef("Event", MethodType_Enum.Control, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", isVarWithProperties: true)]
    [ControlDef("ActionControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Internal, "{InternalName}", isRestore: true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Code, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", isVarWithProperties: true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction
    {
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // Only the exact string "AllSelectedRows" takes the direct path; any other value, null
            // included, falls to default and emits the filtering loops.
            switch (rowSelectionScope)
            {
                case "AllSelectedRows":
                    // Emits one assignment, so the whole AllSelectedItems collection is reused as
                    // SelectedItems without checking it against the grid's lines.
                    sb.AppendLine(string.Format("&{0} = &{1}", baseGridNode.GetName("SelectedItems"), baseGridNode.GetName("AllSelectedItems")));
                    break;
                default:
                    // Resets SelectedItems so the loops below start from an empty collection and
                    // only collect items the grid still holds.
                    sb.AppendLine(string.Format("&{0} = new()", baseGridNode.GetName("SelectedItems")));
                    sb.AppendLine(string.Format("For &{0} in &{1}", baseGridNode.GetName("SelectedItem"), baseGridNode.GetName("AllSelectedItems")));
                    sb.AppendLine("For Each Line in " + baseGridNode.GetName("Grid"));
                    // The grid's key-match expressions are compared with the current SelectedItem
                    // to form the emitted condition.
                    baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetName("SelectedItem"));
                    sb.AppendLine(string.Format("&{0}.Add(&{1})", baseGridNode.GetName("SelectedItems"), baseGridNode.GetName("SelectedItem")));
                    // The emitted Exit stops scanning grid lines after a match is added, so one
                    // grid line adds each selected item at most once.
                    sb.AppendLine("Exit");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                    sb.AppendLine("EndFor");
                    break;
            }
        }
    }
}

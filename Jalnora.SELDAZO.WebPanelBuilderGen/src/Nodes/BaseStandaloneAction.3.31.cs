/*
 * Emits generated code that fills a grid's selected-items collection for an action, based on a row
 * selection scope. The class attributes declare per-action controls, variables and events named
 * from the {InternalName} template. The static helper writes into a caller-supplied StringBuilder
 * and takes every emitted name from the grid node.
 */
using System;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.TypeDescriptorProperties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using System.Text;
using Jalnora.SELDAZO.Common.DependencyDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Forms.WorkWithActions;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper.CS;
using Jalnora.SELDAZO.Common.UApi;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.ControlNode, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("Event", MethodType_Enum.TriggerEvent, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.TriggerEvent, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.CodeLine, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserSub", MethodType_Enum.CodeLine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.CodeLine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Writes either a straight copy or a filtering loop; each For opened here is closed by the
        /// EndFor lines at the end.
        /// </summary>
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // string.Equals is ordinal and case-sensitive here, so only the exact text
            // AllSelectedRows copies; null or any other value filters.
            if (string.Equals(rowSelectionScope, "AllSelectedRows"))
            {
                sb.AppendLine($"&{baseGridNode.SelectedItems} = &{baseGridNode.AllSelectedItems}");
            }
            else
            {
                // Starting empty keeps only selected items that match a grid line.
                sb.AppendLine($"&{baseGridNode.SelectedItems} = new()");
                sb.AppendLine($"For &{baseGridNode.SelectedItem} in &{baseGridNode.AllSelectedItems}");
                sb.AppendLine($"For Each Line in {baseGridNode.Grid}");
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
                sb.AppendLine($"&{baseGridNode.SelectedItems}.Add(&{ baseGridNode.SelectedItem})");
                // Exit leaves the line loop after the first match, so each selected item is added
                // at most once.
                sb.AppendLine("Exit");
                // This EndIf relies on the helper call above having written the matching If.
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }
    }
}

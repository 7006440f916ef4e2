/*
 * Builds, as text, the generated event code that runs when this standalone action is triggered,
 * and returns it as one string. When the action sits in an actions node inside a grid, the emitted
 * code first checks the grid's row selection and shows messages when too few or too many rows are
 * chosen. Otherwise the grid checks are skipped. A conditional confirmation step and then the call
 * to the user event are added to one builder. When security is enabled, that builder's text is
 * wrapped in an authorization check, with optional activity logging in its Else branch.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.DataAccess;
using Jalnora.SELDAZO.ObjectDesigner.Tasks;
using Jalnora.SELDAZO.ObjectDesigner.Model.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BCAccess;
using Artech.Genexus.Common.CodeComposition;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using System.Runtime.CompilerServices;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CustomSubsGenerator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.PrivateStatic, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicStatic, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicStatic, "'E_{InternalName}'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.PrivateStatic, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.PublicStatic, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.PublicStatic, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Operational, ControlVisibilityType_Enum.PublicStatic, "{InternalName}", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IInitialize
    {
        /// <summary>
        /// Assembles the action's main method body by first composing the action logic and then
        /// wrapping it with the security code. The JIT is told not to inline this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder code = new StringBuilder();
            // The confirmation branches read variable names from this form, so they need the first
            // parent to be a WebFormNode; the as cast gives null otherwise.
            WebFormNode form = Parent.First() as WebFormNode;

            // Row selection checks apply only when both hold: the action is inside an actions node
            // and it has a grid ancestor. Any other placement falls through to the plain
            // confirm-or-run branches below.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode gridNode = base.GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = gridNode.GridType;

                // Each case emits a different selection check. Any value other than these three
                // cases adds nothing to code, so neither the check nor the user event call is
                // emitted.
                switch (EffectiveRowSelection())
                {
                    case RowSelectionEnum.None:
                        {
                            // The emitted code sets the confirmation message and runs the
                            // RequiredConfirm sub. When confirmation is required, it stores the
                            // UserSub name as ConfirmationSubId and shows the dialog. Otherwise it
                            // calls the user event at once. The same block is repeated in the
                            // other branches.
                            if (Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional)
                            {
                                code.AppendLine($"&{form.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                                code.AppendLine($"Do {GetMethodName("RequiredConfirm")}");
                                code.AppendLine($"If &{form.GetVariableName("ConfirmationRequired")} = True");
                                code.AppendLine($"&{form.GetVariableName("ConfirmationSubId")} = !\"{GetMethodName("UserSub")}\"");
                                // The emitted assignment of False to the grid's Reload variable is
                                // added only for the WithoutBaseTable and WithBaseTable grid
                                // types. It appears wherever the emitted code leaves without
                                // running the action.
                                if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                {
                                    code.AppendLine($"&{gridNode.GetVariableName("Reload")} = False");
                                }
                                // Row position code is emitted only when
                                // NeedSetRowPositionSubrutine is true, and it is placed before the
                                // confirmation dialog is shown.
                                if (NeedSetRowPositionSubrutine)
                                {
                                    gridNode.AppendSetRowPosition(code);
                                }
                                AppendDisplayConfirmDialogCode(code, form);
                                code.AppendLine("Else");
                                DoUserEvent(code);
                                code.AppendLine("EndIf");
                            }
                            else
                            {
                                DoUserEvent(code);
                            }
                            break;
                        }
                    // The emitted code resets the grid's multirow iterator and fetches one item.
                    // If MultiRowHasNext is False after that first fetch, it shows the
                    // no-selection message. Otherwise it goes on to confirmation and the user
                    // event.
                    case RowSelectionEnum.Multiple:
                        {
                            if (gridNode.HasSelectionCheckbox)
                            {
                                // With a selection checkbox, scope code for RowSelectionScope is
                                // emitted before the iterator is reset.
                                AppendSelectionScopeCode(code, gridNode, RowSelectionScope);
                            }
                            code.AppendLine($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
                            code.AppendLine($"Do {gridNode.GetMethodName("GetNextMultirowItem")}");
                            code.AppendLine($"If &{gridNode.GetVariableName("MultiRowHasNext")} = False");
                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                            {
                                code.AppendLine($"&{gridNode.GetVariableName("Reload")} = False");
                            }
                            code.AppendLine($"msg(\"{ErrorNoSelectLineMessage}\")");
                            code.AppendLine("Else");
                            // This confirm block is nested inside the Else of the MultiRowHasNext
                            // check. That is why an extra EndIf follows it.
                            if (Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional)
                            {
                                code.AppendLine($"&{form.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                                code.AppendLine($"Do {GetMethodName("RequiredConfirm")}");
                                code.AppendLine($"If &{form.GetVariableName("ConfirmationRequired")} = True");
                                code.AppendLine($"&{form.GetVariableName("ConfirmationSubId")} = !\"{GetMethodName("UserSub")}\"");
                                if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                {
                                    code.AppendLine($"&{gridNode.GetVariableName("Reload")} = False");
                                }
                                if (NeedSetRowPositionSubrutine)
                                {
                                    gridNode.AppendSetRowPosition(code);
                                }
                                AppendDisplayConfirmDialogCode(code, form);
                                code.AppendLine("Else");
                                DoUserEvent(code);
                                code.AppendLine("EndIf");
                            }
                            else
                            {
                                DoUserEvent(code);
                            }
                            // Closes the If on MultiRowHasNext opened above.
                            code.AppendLine("EndIf");
                            break;
                        }
                    case RowSelectionEnum.Single:
                        {
                            // With a checkbox, the emitted loop counts the grid lines whose
                            // ItemSelected is set. A count of 0 shows the no-selection message and
                            // a count above 1 shows the more-than-one message. For example, 2
                            // checked lines give SelectedRows = 2, which hits the second If. Both
                            // Ifs are left open here.
                            if (gridNode.HasSelectionCheckbox)
                            {
                                code.AppendLine($"&{gridNode.GetVariableName("SelectedRows")} = 0");
                                code.AppendLine($"For Each Line in {gridNode.GetControlName("Grid")}");
                                code.AppendLine($"If &{gridNode.GetVariableName("ItemSelected")}");
                                code.AppendLine($"&{gridNode.GetVariableName("SelectedRows")}+=1");
                                code.AppendLine("EndIf");
                                code.AppendLine("EndFor");
                                code.AppendLine($"If &{gridNode.GetVariableName("SelectedRows")} = 0");
                                code.AppendLine($"msg(\"{ErrorNoSelectLineMessage}\")");
                                code.AppendLine("Else");
                                code.AppendLine($"If &{gridNode.GetVariableName("SelectedRows")} > 1");
                                code.AppendLine($"msg(\"{ErrorSelectMoreThanOneLineMessage}\")");
                            }
                            else
                            {
                                // Without a checkbox, the emitted code fetches one item and
                                // reports no selection when MultiRowHasNext is False. Otherwise it
                                // fetches a second item and reports more than one selection when
                                // MultiRowHasNext is then True.
                                code.AppendLine($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
                                code.AppendLine($"Do {gridNode.GetMethodName("GetNextMultirowItem")}");
                                code.AppendLine($"If &{gridNode.GetVariableName("MultiRowHasNext")} = False");
                                if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                {
                                    code.AppendLine($"&{gridNode.GetVariableName("Reload")} = False");
                                }
                                code.AppendLine($"msg(\"{ErrorNoSelectLineMessage}\")");
                                code.AppendLine("Else");
                                code.AppendLine($"Do {gridNode.GetMethodName("GetNextMultirowItem")}");
                                code.AppendLine($"If &{gridNode.GetVariableName("MultiRowHasNext")} = True");
                                if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                {
                                    code.AppendLine($"&{gridNode.GetVariableName("Reload")} = False");
                                }
                                code.AppendLine($"msg(\"{ErrorSelectMoreThanOneLineMessage}\")");
                            }
                            // This Else belongs to the inner If (count above 1, or the second
                            // fetch), so the action runs only when neither error check matched.
                            code.AppendLine("Else");
                            if (Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional)
                            {
                                code.AppendLine($"&{form.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                                code.AppendLine($"Do {GetMethodName("RequiredConfirm")}");
                                code.AppendLine($"If &{form.GetVariableName("ConfirmationRequired")} = True");
                                code.AppendLine($"&{form.GetVariableName("ConfirmationSubId")} = !\"{GetMethodName("UserSub")}\"");
                                if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                {
                                    code.AppendLine($"&{gridNode.GetVariableName("Reload")} = False");
                                }
                                if (NeedSetRowPositionSubrutine)
                                {
                                    gridNode.AppendSetRowPosition(code);
                                }
                                AppendDisplayConfirmDialogCode(code, form);
                                code.AppendLine("Else");
                                // Without a checkbox, the iterator is reset again after the two
                                // fetches of the count check. The user event therefore starts
                                // iterating from the beginning.
                                if (!gridNode.HasSelectionCheckbox)
                                {
                                    code.AppendLine($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
                                }
                                DoUserEvent(code);
                                code.AppendLine("EndIf");
                            }
                            else
                            {
                                if (!gridNode.HasSelectionCheckbox)
                                {
                                    code.AppendLine($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
                                }
                                DoUserEvent(code);
                            }
                            // These two EndIfs close the pair of Ifs opened by whichever check was
                            // emitted above.
                            code.AppendLine("EndIf");
                            code.AppendLine("EndIf");
                            break;
                        }
                }
            }
            else if (Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional)
            {
                // The action is not in a grid's actions node, so no selection check is emitted,
                // only the confirmation around the user event.
                code.AppendLine($"&{form.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                code.AppendLine($"Do {GetMethodName("RequiredConfirm")}");
                code.AppendLine($"If &{form.GetVariableName("ConfirmationRequired")} = True");
                code.AppendLine($"&{form.GetVariableName("ConfirmationSubId")} = !\"{GetMethodName("UserSub")}\"");
                BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
                // The parent grid is used only when the action is initialized in the load event.
                // In that case Reload and row position code are emitted for that grid.
                if (IsInitializedInLoadEvent())
                {
                    BaseGridNode.GridType_Enum parentGridType = parentGrid.GridType;
                    if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        code.AppendLine($"&{parentGrid.GetVariableName("Reload")} = False");
                    }
                    if (NeedSetRowPositionSubrutine)
                    {
                        parentGrid.AppendSetRowPosition(code);
                    }
                }
                AppendDisplayConfirmDialogCode(code, form);
                code.AppendLine("Else");
                DoUserEvent(code);
                // Append leaves this EndIf without a line break; the AppendLine on the body text
                // below supplies it.
                code.Append("EndIf");
            }
            else
            {
                // Without conditional confirmation and outside a grid's actions node, the body is
                // only the user event call.
                DoUserEvent(code);
            }

            // A second builder is used so the security prologue can be placed before the already
            // composed body.
            StringBuilder userEventCode = new StringBuilder();
            // The emitted prologue creates the Activity variable and fills in entity, transaction,
            // activity type, program name and standard activity type. It then opens an If on
            // K2BIsAuthorizedActivity, so the body runs only when that call is true.
            if (HasSecurityEnabled)
            {
                userEventCode.AppendLine($"{GetStandardVariableName(LanviRa.Utils.StandardVariables.Activity)} = new()");
                userEventCode.AppendLine($"{GetStandardVariableName(LanviRa.Utils.StandardVariables.Activity)}.EntityName = !\"{EntityName}\"");
                userEventCode.AppendLine($"{GetStandardVariableName(LanviRa.Utils.StandardVariables.Activity)}.TransactionName = !\"{TransactionName}\"");
                userEventCode.AppendLine($"{GetStandardVariableName(LanviRa.Utils.StandardVariables.Activity)}.UserActivityType = !\"{ActivityName}\"");
                userEventCode.AppendLine($"{GetStandardVariableName(LanviRa.Utils.StandardVariables.Activity)}.PgmName = &PgmName");
                userEventCode.AppendLine($"{GetStandardVariableName(LanviRa.Utils.StandardVariables.Activity)}.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
                userEventCode.AppendLine($"If K2BIsAuthorizedActivity({GetStandardVariableName(LanviRa.Utils.StandardVariables.Activity)})");
            }

            // The whole body is inserted between the prologue and the epilogue.
            userEventCode.AppendLine(code.ToString());

            if (HasSecurityEnabled)
            {
                // Activity logging is emitted in the Else of the authorization If only when
                // ActivityLogValue is True. The logging procedure receives the Activity variable
                // as its argument.
                if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.True)
                {
                    userEventCode.AppendLine("Else");
                    AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetParentObject(this), $"{GetActivityLogProcedureName()}({GetStandardVariableName(LanviRa.Utils.StandardVariables.Activity)})", userEventCode);
                }
                // The authorization If is closed whether or not an Else branch was emitted.
                userEventCode.AppendLine("EndIf");
            }

            // Without security, this is just the body text followed by one line break.
            return userEventCode.ToString();
        }
    }
}

/*
 * Builds the text of an action's main event body in the generated web panel language, choosing its
 * shape from where the action sits and how its parent grid selects rows. Grid actions first check
 * how many rows are selected and show an error message when the count is wrong. Conditional
 * confirmation records the user subroutine and opens a dialog instead of running the action at
 * once. The finished body can be wrapped in an authorization check with optional activity logging.
 * Variable and subroutine names come from this node, its parent grid and the main web form node.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System;
using System.Text;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]

    [MethodDef("ConfirmNo", MethodType_Enum.Generator, MethodVisibilityType_Enum.Internal, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Generator, MethodVisibilityType_Enum.EventGenerator, "'E_SetRowPosition({InternalName})'", true)]

    [ControlDef("ActionControl", ControlType_Enum.ActionsAndNewGroupMembership, ControlVisibilityType_Enum.EventGenerator, "{InternalName}", true)]
    [MethodDef("UserSub", MethodType_Enum.Generator, MethodVisibilityType_Enum.Internal, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Language, MethodVisibilityType_Enum.EventGenerator, @"&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Language, MethodVisibilityType_Enum.EventGenerator, "'E_{InternalName}'", true)]

    [VariableDef("Action", VariableVisibilityType_Enum.EventGenerator, "{InternalName}_Action", true)]

    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Builds the body in two passes: the action logic goes into sb, then result places the
        /// optional security wrapper around it. It takes no arguments and reads only node
        /// properties and parent nodes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sb = new StringBuilder();

            // The web form node owns the confirm message, confirmation-required and sub-id
            // variables used by every Conditional branch below.
            WebFormNode webformNode = GetMainWebformNode();

            // The grid-aware path is taken only when the action is listed in an actions node under
            // a grid. Every other action takes the plain path at the end, which has no row checks.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = gridNode.BaseTableProperty;

                // With no row selection the action only confirms or runs. A selection value other
                // than None, Multiple or Single leaves sb empty, so only the security wrapper, if
                // any, is emitted.
                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    // This confirmation pattern repeats in each branch. It puts the message in the
                    // shared variable and calls RequiredConfirm. If confirmation is required, it
                    // stores the UserSub name as a quoted literal in ConfirmationSubId and shows
                    // the dialog; otherwise it runs the user event directly. Each If must keep its
                    // matching EndIf.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine($"&{webformNode.ConfirmMessage} = {this.ConfirmMessage}");
                        sb.AppendLine($"Do {RequiredConfirm}");
                        sb.AppendLine($"If &{webformNode.ConfirmationRequired} = True");
                        sb.AppendLine($"&{webformNode.ConfirmationSubId} = !\"{UserSub}\"");
                        // Reload is set False only for grids without a base table, before the
                        // dialog is shown.
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            sb.AppendLine($"&{gridNode.Reload} = False");
                        }
                        // The grid writes its row-position code only when this action needs that
                        // subroutine.
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPosition(sb);
                        }
                        AppendDisplayConfirmDialogCode(sb, webformNode);
                        sb.AppendLine("Else");
                        DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(sb);
                    }
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    // With checkbox selection the scope code is emitted before the iterator runs.
                    if (gridNode.SelectionByCheckbox)
                    {
                        AppendRowSelectionScope(sb, gridNode, RowSelectionScope);
                    }
                    // Resets the iterator and fetches the first selected item. If MultiRowHasNext
                    // is still False after that fetch, no row is selected and the error message is
                    // shown; one or more rows lets the action proceed.
                    sb.AppendLine($"Do {gridNode.ResetMultirowIterator}");
                    sb.AppendLine($"Do {gridNode.GetNextMultirowItem}");
                    sb.AppendLine($"If &{gridNode.MultiRowHasNext} = False");
                    if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        sb.AppendLine($"&{gridNode.Reload} = False");
                    }
                    sb.AppendLine($"msg(\"" + ErrorNoSelectLineMessage + "\")");
                    sb.AppendLine("Else");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine($"&{webformNode.ConfirmMessage} = {this.ConfirmMessage}");
                        sb.AppendLine($"Do {RequiredConfirm}");
                        sb.AppendLine($"If &{webformNode.ConfirmationRequired} = True");
                        sb.AppendLine($"&{webformNode.ConfirmationSubId} = !\"{UserSub}\"");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            sb.AppendLine($"&{gridNode.Reload} = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPosition(sb);
                        }
                        AppendDisplayConfirmDialogCode(sb, webformNode);
                        sb.AppendLine("Else");
                        DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(sb);
                    }
                    // Closes the If on MultiRowHasNext opened above.
                    sb.AppendLine("EndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    if (gridNode.SelectionByCheckbox)
                    {
                        // Counts checked lines in the grid. A count of 0 gives the no-selection
                        // message, 2 or more gives the more-than-one message, and exactly 1
                        // reaches the final Else below.
                        sb.AppendLine($"&{gridNode.SelectedRows} = 0");
                        sb.AppendLine($"For Each Line in {gridNode.Grid}");
                        sb.AppendLine($"If &{gridNode.ItemSelected}");
                        sb.AppendLine($"&{gridNode.SelectedRows}+=1");
                        sb.AppendLine("EndIf");
                        sb.AppendLine("EndFor");
                        sb.AppendLine($"If &{gridNode.SelectedRows} = 0");
                        sb.AppendLine($"msg(\"" + ErrorNoSelectLineMessage + "\")");
                        sb.AppendLine("Else");
                        sb.AppendLine($"If &{gridNode.SelectedRows} > 1");
                        sb.AppendLine($"msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Without checkboxes, single selection is tested by fetching twice. An
                        // empty first fetch means no row is selected. A second fetch that still
                        // has an item means at least two rows are selected.
                        sb.AppendLine($"Do {gridNode.ResetMultirowIterator}");
                        sb.AppendLine($"Do {gridNode.GetNextMultirowItem}");
                        sb.AppendLine($"If &{gridNode.MultiRowHasNext} = False");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            sb.AppendLine($"&{gridNode.Reload} = False");
                        }
                        sb.AppendLine($"msg(\"" + ErrorNoSelectLineMessage + "\")");
                        sb.AppendLine("Else");
                        sb.AppendLine($"Do {gridNode.GetNextMultirowItem}");
                        sb.AppendLine($"If &{gridNode.MultiRowHasNext} = True");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            sb.AppendLine($"&{gridNode.Reload} = False");
                        }
                        sb.AppendLine($"msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    // This Else pairs with the last open If of either branch (SelectedRows > 1, or
                    // the second MultiRowHasNext test), so the code after it runs only when
                    // exactly one row is selected.
                    sb.AppendLine("Else");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine($"&{webformNode.ConfirmMessage} = {this.ConfirmMessage}");
                        sb.AppendLine($"Do {RequiredConfirm}");
                        sb.AppendLine($"If &{webformNode.ConfirmationRequired} = True");
                        sb.AppendLine($"&{webformNode.ConfirmationSubId} = !\"{UserSub}\"");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            sb.AppendLine($"&{gridNode.Reload} = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPosition(sb);
                        }
                        AppendDisplayConfirmDialogCode(sb, webformNode);
                        sb.AppendLine("Else");
                        // The non-checkbox path has already advanced the iterator twice, so it is
                        // reset before the user event runs. The checkbox path never used the
                        // iterator.
                        if (!gridNode.SelectionByCheckbox)
                        {
                            sb.AppendLine($"Do {gridNode.ResetMultirowIterator}");
                        }
                        DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        if (!gridNode.SelectionByCheckbox)
                        {
                            sb.AppendLine($"Do {gridNode.ResetMultirowIterator}");
                        }
                        DoUserEvent(sb);
                    }
                    // These two EndIf lines close the outer and inner If opened in whichever
                    // selection branch was emitted.
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndIf");
                }
            }
            else
            {
                // Outside a grid's actions node, confirmation follows the same pattern. Grid
                // reload and row-position code are added only when IsInitializedInLoadEvent holds.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    sb.AppendLine($"&{webformNode.ConfirmMessage} = {this.ConfirmMessage}");
                    sb.AppendLine($"Do {RequiredConfirm}");
                    sb.AppendLine($"If &{webformNode.ConfirmationRequired} = True");
                    sb.AppendLine($"&{webformNode.ConfirmationSubId} = !\"{UserSub}\"");
                    // parentGrid is read only inside the IsInitializedInLoadEvent branch.
                    BaseGridNode parentGrid = GetParent<BaseGridNode>();
                    if (IsInitializedInLoadEvent())
                    {
                        if (parentGrid.BaseTableProperty == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            sb.AppendLine($"&{parentGrid.Reload} = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            parentGrid.AppendSetRowPosition(sb);
                        }
                    }
                    AppendDisplayConfirmDialogCode(sb, webformNode);
                    sb.AppendLine("Else");
                    DoUserEvent(sb);
                    // Append adds no newline here; the line break comes from the AppendLine that
                    // copies sb into result.
                    sb.Append("EndIf");
                }
                else
                {
                    DoUserEvent(sb);
                }
            }

            StringBuilder result = new StringBuilder();
            // The activity variable name comes from the standard variable helper, so every
            // security line below uses the same name.
            string activityVariable = StandardVariablesHelper.GetVariableName(StandardVariables.Activity);
            // When security is enabled, the code fills an activity record with this node's entity,
            // transaction and activity names, the program name and the standard activity type. It
            // then opens an If on the authorization call. The EndIf is added after the body, so
            // both HasSecurityEnabled checks must stay in step.
            if (HasSecurityEnabled)
            {
                result.AppendLine($"{activityVariable} = new()");
                result.AppendLine($"{activityVariable}.EntityName = !\"{EntityName}\"");
                result.AppendLine($"{activityVariable}.TransactionName = !\"{TransactionName}\"");
                result.AppendLine($"{activityVariable}.UserActivityType = !\"{ActivityName}\"");
                result.AppendLine($"{activityVariable}.PgmName = &PgmName");
                result.AppendLine($"{activityVariable}.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
                result.AppendLine($"If K2BIsAuthorizedActivity({activityVariable})");
            }
            result.AppendLine(sb.ToString());
            if (HasSecurityEnabled)
            {
                // Only the Unauthorized log value adds an Else branch. That branch calls the log
                // procedure with the activity variable. Any other value closes the authorization
                // If with no Else.
                if (ActivityLogValue == ActivityLogValue.Unauthorized)
                {
                    result.AppendLine("Else");
                    ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, ActivityLogHelper.GetLogProcedureName() + "(" + activityVariable + ")", result);
                }
                result.AppendLine("EndIf");
            }
            return result.ToString();
        }
    }
}

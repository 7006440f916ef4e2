/*
 * Builds, as script text, the body of the main method for a standalone action. The script depends
 * on whether the action sits in an actions node inside a grid and on its effective row selection:
 * none, multiple or single. Each row-selection case checks the selection before running the user
 * event, optionally behind a conditional confirmation. The action logic is collected in one
 * builder and then copied into a second one. When security is enabled, that second builder wraps
 * the logic in an authorization check built from the activity properties.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.UDMControlNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action")]
    [ControlDef("ActionControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, @"'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"&{InternalName}_Action.Click")]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"'E_{InternalName}'")]
    [MethodDef("UserSub", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, @"'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, @"'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction
    {

        /// <summary>
        /// Returns the whole method body as one string. Every emitted script statement is its own
        /// line; the first line of the result is the Activity setup when security is on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
        {
            // src collects only the action logic. codeMethod receives it later, so the security
            // prologue can be written ahead of it without reordering text.
            StringBuilder src = new StringBuilder();
            StringBuilder codeMethod = new StringBuilder(); ;
            // Confirmation variable names (message, required flag, sub id) are looked up on the
            // root web form, not on the grid.
            WebFormNode wf = GetDesignerObject().RootNode as WebFormNode;
            // Both conditions must hold for the grid-specific logic; an action inside a grid but
            // outside its actions node takes the else branch below.
            if (InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = grid.GetGridType();
                // With no row selection, no row check is emitted: only the optional confirmation
                // and the user event.
                if (this.EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    // Conditional confirmation calls RequiredConfirm at run time. If confirmation
                    // is required, it records UserSub as the subroutine to resume and shows the
                    // dialog; otherwise the Else runs the user event at once.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        src.AppendLine("&" + wf.GetPropertyValueString("ConfirmMessage") + " = " + ConfirmMessage);
                        src.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        src.AppendLine("If &" + wf.GetPropertyValueString("ConfirmationRequired") + " = True");
                        src.AppendLine("&" + wf.GetPropertyValueString("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                        // Reload is cleared only for these two grid types; the other grid types
                        // get no Reload assignment here.
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Classic)
                        {
                            src.AppendLine("&" + grid.GetPropertyValueString("Reload") + " = False");
                        }
                        // The row position call is placed before the dialog, so the dialog is
                        // shown with the position already set.
                        if (NeedSetRowPositionSubrutine)
                        {
                            grid.AppendSetRowPositionCall(src);
                        }
                        AppendDisplayConfirmDialogCode(src, wf);
                        src.AppendLine("Else");
                        DoUserEvent(src);
                        src.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(src);
                    }
                }
                else if (this.EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    // A selection column adds the scope code for RowSelectionScope before the
                    // iterator is read; without one, the iterator is used directly.
                    if (grid.HasSelectionColumn())
                    {
                        src.AppendRowSelectionScopeCode(grid, RowSelectionScope);
                    }
                    // Resetting and then fetching one item tests whether at least one row is
                    // selected: MultiRowHasNext = False means none, and the no-selection message
                    // is shown.
                    src.AppendLine("Do " + grid.GetSubroutineName("ResetMultirowIterator"));
                    src.AppendLine("Do " + grid.GetSubroutineName("GetNextMultirowItem"));
                    src.AppendLine("If &" + grid.GetPropertyValueString("MultiRowHasNext") + " = False");
                    if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Classic)
                    {
                        src.AppendLine("&" + grid.GetPropertyValueString("Reload") + " = False");
                    }
                    src.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                    src.AppendLine("Else");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        src.AppendLine("&" + wf.GetPropertyValueString("ConfirmMessage") + " = " + ConfirmMessage);
                        src.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        src.AppendLine("If &" + wf.GetPropertyValueString("ConfirmationRequired") + " = True");
                        src.AppendLine("&" + wf.GetPropertyValueString("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Classic)
                        {
                            src.AppendLine("&" + grid.GetPropertyValueString("Reload") + " = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            grid.AppendSetRowPositionCall(src);
                        }
                        AppendDisplayConfirmDialogCode(src, wf);
                        src.AppendLine("Else");
                        DoUserEvent(src);
                        src.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(src);
                    }
                    // Closes the If opened by the MultiRowHasNext test, which wraps both the error
                    // message and the action.
                    src.AppendLine("EndIf");
                }
                else if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    // With a selection column, selected rows are counted in a loop. For example,
                    // three checked rows give SelectedRows = 3, skip the first message and hit the
                    // "> 1" test, which shows the more-than-one message.
                    if (grid.HasSelectionColumn())
                    {
                        src.AppendLine("&" + grid.GetPropertyValueString("SelectedRows") + " = 0");
                        src.AppendLine("For Each Line in " + grid.GetControlName("Grid"));
                        src.AppendLine("If &" + grid.GetPropertyValueString("ItemSelected"));
                        src.AppendLine("&" + grid.GetPropertyValueString("SelectedRows") + "+=1");
                        src.AppendLine("EndIf");
                        src.AppendLine("EndFor");
                        src.AppendLine("If &" + grid.GetPropertyValueString("SelectedRows") + " = 0");
                        src.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        src.AppendLine("Else");
                        src.AppendLine("If &" + grid.GetPropertyValueString("SelectedRows") + " > 1");
                        src.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Without a selection column, the iterator is advanced up to twice. A
                        // first miss means no row is selected; a second hit means more than one.
                        src.AppendLine("Do " + grid.GetSubroutineName("ResetMultirowIterator"));
                        src.AppendLine("Do " + grid.GetSubroutineName("GetNextMultirowItem"));
                        src.AppendLine("If &" + grid.GetPropertyValueString("MultiRowHasNext") + " = False");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Classic)
                        {
                            src.AppendLine("&" + grid.GetPropertyValueString("Reload") + " = False");
                        }
                        src.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        src.AppendLine("Else");
                        // Example: with exactly one selected row, the first fetch succeeds and
                        // this second fetch gives MultiRowHasNext = False, so control reaches the
                        // Else below.
                        src.AppendLine("Do " + grid.GetSubroutineName("GetNextMultirowItem"));
                        src.AppendLine("If &" + grid.GetPropertyValueString("MultiRowHasNext") + " = True");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Classic)
                        {
                            src.AppendLine("&" + grid.GetPropertyValueString("Reload") + " = False");
                        }
                        src.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    // This Else answers the innermost open If ("> 1" or second MultiRowHasNext
                    // test). Both sub-branches leave two Ifs open, which the two EndIf lines at
                    // the end close.
                    src.AppendLine("Else");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        src.AppendLine("&" + wf.GetPropertyValueString("ConfirmMessage") + " = " + ConfirmMessage);
                        src.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        src.AppendLine("If &" + wf.GetPropertyValueString("ConfirmationRequired") + " = True");
                        src.AppendLine("&" + wf.GetPropertyValueString("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Classic)
                        {
                            src.AppendLine("&" + grid.GetPropertyValueString("Reload") + " = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            grid.AppendSetRowPositionCall(src);
                        }
                        AppendDisplayConfirmDialogCode(src, wf);
                        src.AppendLine("Else");
                        // The iterator was advanced twice to count rows, so it is reset before the
                        // user event, letting that event read from the first selected row. The
                        // selection-column path never moved it.
                        if (!grid.HasSelectionColumn())
                        {
                            src.AppendLine("Do " + grid.GetSubroutineName("ResetMultirowIterator"));
                        }
                        DoUserEvent(src);
                        src.AppendLine("EndIf");
                    }
                    else
                    {
                        if (!grid.HasSelectionColumn())
                        {
                            src.AppendLine("Do " + grid.GetSubroutineName("ResetMultirowIterator"));
                        }
                        DoUserEvent(src);
                    }
                    src.AppendLine("EndIf");
                    src.AppendLine("EndIf");
                }
            }
            else
            {
                // Outside a grid actions node, only the confirmation and the user event are
                // emitted, with no row check.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    src.AppendLine("&" + wf.GetPropertyValueString("ConfirmMessage") + " = " + ConfirmMessage);
                    src.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                    src.AppendLine("If &" + wf.GetPropertyValueString("ConfirmationRequired") + " = True");
                    src.AppendLine("&" + wf.GetPropertyValueString("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                    // The parent grid is used only when the action is initialized in the load
                    // event; otherwise the dialog follows directly without Reload or row-position
                    // lines.
                    BaseGridNode parentGrid = GetParent<BaseGridNode>();
                    if (IsInitializedInLoadEvent())
                    {
                        BaseGridNode.GridType_Enum parentGridType = parentGrid.GetGridType();
                        if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Classic)
                        {
                            src.AppendLine("&" + parentGrid.GetPropertyValueString("Reload") + " = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            parentGrid.AppendSetRowPositionCall(src);
                        }
                    }
                    AppendDisplayConfirmDialogCode(src, wf);
                    src.AppendLine("Else");
                    DoUserEvent(src);
                    src.Append("EndIf");
                }
                else
                {
                    DoUserEvent(src);
                }
            }

            // When security is enabled, an Activity object is filled with entity, transaction,
            // activity type, program name and standard activity type. It is then passed to the
            // authorization check.
            if (HasSecurityEnabled)
            {
                codeMethod.AppendLine(StandardVariables.Activity + " = new()");
                codeMethod.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + EntityName + "\"");
                codeMethod.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + TransactionName + "\"");
                codeMethod.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + ActivityName + "\"");
                codeMethod.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
                codeMethod.AppendLine(StandardVariables.Activity + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
                // This If wraps the entire action logic, so nothing in src runs unless the
                // activity is authorized.
                codeMethod.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity + ")");
            }
            // The action logic is inserted between the authorization If and its closing lines.
            codeMethod.AppendLine(src.ToString());
            if (HasSecurityEnabled)
            {
                // An Else with activity log code is added only for OnDenied. For other log values,
                // a denied activity produces no emitted code.
                if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.OnDenied)
                {
                    codeMethod.AppendLine("Else");
                    ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetKBObject(), GetMyObjectTypeDescriptor() + "(" + StandardVariables.Activity + ")", codeMethod);
                }
                // Closes the authorization If, whether or not an Else branch was added.
                codeMethod.AppendLine("EndIf");
            }
            // Without security, the result is just src plus the newline from the AppendLine call
            // above.
            return codeMethod.ToString();
        }
    }
}

/*
 * Builds, as text, the body of the main event generated for a standalone action, and shows that
 * confirmation dialog. That body checks grid row selection, can ask for conditional confirmation,
 * and then runs the user event. The main method writes the action logic into one builder, then
 * copies it into a second builder. When security is enabled, that second builder wraps the logic
 * in an authorization check and can add an activity-log branch. Variable, control and method names
 * come from the enclosing web form node, the nearest grid parent and this node, so the emitted
 * lines refer to members those nodes generate. Each branch must emit EndIf lines that match its
 * own If lines, because the text is joined with no later checks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Hyperlink, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Start, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Start, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("UserSub", MethodType_Enum.End, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.End, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.End, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
        /// <summary>
        /// Returns the complete generated event body. Row-selection checks are emitted only when
        /// the action sits in an actions node inside a grid; otherwise only the optional
        /// confirmation and the user event are written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder mainSb = new StringBuilder();

            // The cast result is used unchecked wherever a confirmation branch asks it for
            // variable or control names.
            WebFormNode webformNode = GetWebFormTopParent() as WebFormNode;

            if (InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode gridParent = base.GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = gridParent.GridType;
                // For these two grid types, the generated code sets the grid's Reload variable to
                // False on paths that stop with a message or hand off to the confirm dialog. Any
                // other grid type emits no Reload assignment.
                bool resetReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable;

                // With no row selection required, the output matches the non-grid case, except
                // that the Reload and row-position lines come from the grid parent found above.
                if (EffectiveRowSelection() == RowSelectionEnum.WithoutSelection)
                {
                    // Conditional confirmation emits an If on ConfirmationRequired after the
                    // RequiredConfirm call. The True path shows the dialog, and the Else path runs
                    // the user event directly.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        mainSb.AppendLine("&" + webformNode.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                        mainSb.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        mainSb.AppendLine("If &" + webformNode.GetVariableName("ConfirmationRequired") + " = True");
                        mainSb.AppendLine("&" + webformNode.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");

                        if (resetReload)
                            mainSb.AppendLine("&" + gridParent.GetVariableName("Reload") + " = False");

                        // The row-position lines go before the dialog code, so they run before the
                        // dialog is made visible.
                        if (NeedSetRowPositionSubrutine)
                            gridParent.SetRowPosition(mainSb);

                        AppendDisplayConfirmDialogCode(mainSb, webformNode);
                        mainSb.AppendLine("Else");
                        DoUserEvent(mainSb);
                        mainSb.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(mainSb);
                    }
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    // For grids that use a For Each Line loop, the selected-rows collection is
                    // built first, limited by RowSelectionScope.
                    if (gridParent.UseForEachLine)
                        AppendSelectedRowsCollectionCode(mainSb, gridParent, RowSelectionScope);

                    // Resetting and then fetching one item tells the generated code whether at
                    // least one row is selected. MultiRowHasNext = False means none is, so it
                    // shows the no-selection message.
                    mainSb.AppendLine("Do " + gridParent.GetMethodName("ResetMultirowIterator"));
                    mainSb.AppendLine("Do " + gridParent.GetMethodName("GetNextMultirowItem"));
                    mainSb.AppendLine("If &" + gridParent.GetVariableName("MultiRowHasNext") + " = False");

                    if (resetReload)
                        mainSb.AppendLine("&" + gridParent.GetVariableName("Reload") + " = False");

                    mainSb.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
                    mainSb.AppendLine("Else");

                    // This If/Else block nests inside the Else of the selection check, so the
                    // confirmation logic only runs once at least one row is selected.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        mainSb.AppendLine("&" + webformNode.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                        mainSb.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        mainSb.AppendLine("If &" + webformNode.GetVariableName("ConfirmationRequired") + " = True");
                        mainSb.AppendLine("&" + webformNode.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");

                        if (resetReload)
                            mainSb.AppendLine("&" + gridParent.GetVariableName("Reload") + " = False");

                        if (NeedSetRowPositionSubrutine)
                            gridParent.SetRowPosition(mainSb);

                        AppendDisplayConfirmDialogCode(mainSb, webformNode);
                        mainSb.AppendLine("Else");
                        DoUserEvent(mainSb);
                        mainSb.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(mainSb);
                    }

                    // Closes the selection check opened by the MultiRowHasNext test.
                    mainSb.AppendLine("EndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    // Counts checked rows by looping over the grid control. For example, 2 checked
                    // rows leave SelectedRows at 2, which fails the "= 0" test and passes "> 1",
                    // so the more-than-one message is shown. Exactly 1 checked row reaches the
                    // Else emitted after this block.
                    if (gridParent.UseForEachLine)
                    {
                        mainSb.AppendLine("&" + gridParent.GetVariableName("SelectedRows") + " = 0");
                        mainSb.AppendLine("For Each Line in " + gridParent.GetControlName("Grid"));
                        mainSb.AppendLine("If &" + gridParent.GetVariableName("ItemSelected"));
                        mainSb.AppendLine("&" + gridParent.GetVariableName("SelectedRows") + "+=1");
                        mainSb.AppendLine("EndIf");
                        mainSb.AppendLine("EndFor");
                        mainSb.AppendLine("If &" + gridParent.GetVariableName("SelectedRows") + " = 0");
                        mainSb.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
                        mainSb.AppendLine("Else");
                        // This If is left open on purpose. The shared Else and the two EndIf lines
                        // below close it and the "= 0" If.
                        mainSb.AppendLine("If &" + gridParent.GetVariableName("SelectedRows") + " > 1");
                        mainSb.AppendLine("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Without the loop, the selection is tested through the iterator. The
                        // first fetch finds out whether any row is selected, and the second fetch
                        // finds out whether a second one exists.
                        mainSb.AppendLine("Do " + gridParent.GetMethodName("ResetMultirowIterator"));
                        mainSb.AppendLine("Do " + gridParent.GetMethodName("GetNextMultirowItem"));
                        mainSb.AppendLine("If &" + gridParent.GetVariableName("MultiRowHasNext") + " = False");

                        if (resetReload)
                            mainSb.AppendLine("&" + gridParent.GetVariableName("Reload") + " = False");

                        mainSb.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
                        mainSb.AppendLine("Else");
                        mainSb.AppendLine("Do " + gridParent.GetMethodName("GetNextMultirowItem"));
                        mainSb.AppendLine("If &" + gridParent.GetVariableName("MultiRowHasNext") + " = True");

                        if (resetReload)
                            mainSb.AppendLine("&" + gridParent.GetVariableName("Reload") + " = False");

                        mainSb.AppendLine("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");
                    }

                    // Reached in the generated code only when exactly one row is selected, in
                    // either counting mode.
                    mainSb.AppendLine("Else");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        mainSb.AppendLine("&" + webformNode.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                        mainSb.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        mainSb.AppendLine("If &" + webformNode.GetVariableName("ConfirmationRequired") + " = True");
                        mainSb.AppendLine("&" + webformNode.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");

                        if (resetReload)
                            mainSb.AppendLine("&" + gridParent.GetVariableName("Reload") + " = False");

                        if (NeedSetRowPositionSubrutine)
                            gridParent.SetRowPosition(mainSb);

                        AppendDisplayConfirmDialogCode(mainSb, webformNode);
                        mainSb.AppendLine("Else");

                        // The iterator has already been moved forward by the fetches above, so it
                        // is reset before the user event runs. Loop-based grids never touched the
                        // iterator, so they skip the reset.
                        if (!gridParent.UseForEachLine)
                            mainSb.AppendLine("Do " + gridParent.GetMethodName("ResetMultirowIterator"));

                        DoUserEvent(mainSb);
                        mainSb.AppendLine("EndIf");
                    }
                    else
                    {
                        if (!gridParent.UseForEachLine)
                            mainSb.AppendLine("Do " + gridParent.GetMethodName("ResetMultirowIterator"));

                        DoUserEvent(mainSb);
                    }

                    // These two EndIf lines close the inner "more than one" test and the outer
                    // "none selected" test.
                    mainSb.AppendLine("EndIf");
                    mainSb.AppendLine("EndIf");
                }
            }
            else
            {
                // Outside a grid's actions node, only the confirmation wrapper and the user event
                // are emitted.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    mainSb.AppendLine("&" + webformNode.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                    mainSb.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                    mainSb.AppendLine("If &" + webformNode.GetVariableName("ConfirmationRequired") + " = True");
                    mainSb.AppendLine("&" + webformNode.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");

                    // The parent grid is only used inside the IsInitializedInLoadEvent branch, for
                    // the Reload and row-position lines.
                    BaseGridNode parentGrid = base.GetParent<BaseGridNode>();

                    if (IsInitializedInLoadEvent())
                    {
                        BaseGridNode.GridType_Enum parentGridType = parentGrid.GridType;

                        if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.WithBaseTable)
                            mainSb.AppendLine("&" + parentGrid.GetVariableName("Reload") + " = False");

                        if (NeedSetRowPositionSubrutine)
                            parentGrid.SetRowPosition(mainSb);
                    }

                    AppendDisplayConfirmDialogCode(mainSb, webformNode);
                    mainSb.AppendLine("Else");
                    DoUserEvent(mainSb);
                    mainSb.Append("EndIf");
                }
                else
                {
                    DoUserEvent(mainSb);
                }
            }

            // A second builder is used so that the authorization header can come before the
            // finished main logic.
            StringBuilder resultSb = new StringBuilder();

            // The Activity variable is filled with entity, transaction, activity, program name and
            // standard activity type. The If that follows checks this activity for authorization,
            // and the main logic runs only when that check passes.
            if (HasSecurityEnabled)
            {
                resultSb.AppendLine(StandardVariablesHelper.GetVariableName(StandardVariables.Activity) + " = new()");
                resultSb.AppendLine(StandardVariablesHelper.GetVariableName(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
                resultSb.AppendLine(StandardVariablesHelper.GetVariableName(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
                resultSb.AppendLine(StandardVariablesHelper.GetVariableName(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
                resultSb.AppendLine(StandardVariablesHelper.GetVariableName(StandardVariables.Activity) + ".PgmName = &PgmName");
                resultSb.AppendLine(StandardVariablesHelper.GetVariableName(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
                resultSb.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariablesHelper.GetVariableName(StandardVariables.Activity) + ")");
            }

            // AppendLine adds a line break after the main text, so the Else or EndIf that follows
            // starts on its own line.
            resultSb.AppendLine(mainSb.ToString());

            if (HasSecurityEnabled)
            {
                // The Else branch, which writes the activity to the log, exists only when
                // ActivityLogValue is Yes. For other values, an unauthorized activity simply skips
                // the main logic.
                if (this.ActivityLogValue == ActivityLogValue.Yes)
                {
                    resultSb.AppendLine("Else");
                    ActivityLogUtils.AppendActivityLogCode(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.GetActivityLogDescription(), ActivityLogUtils.GetActivityLogProcedureName() + "(" + StandardVariablesHelper.GetVariableName(StandardVariables.Activity) + ")", resultSb);
                }

                // This EndIf closes the authorization If in both cases.
                resultSb.AppendLine("EndIf");
            }

            return resultSb.ToString();
        }


        /// <summary>
        /// Emits the lines that show the conditional confirm dialog control of the web form. It is
        /// called from every conditional-confirmation branch, right before that branch's Else.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            // Only the WebPanel generation type copies the ConfirmMessage variable into the
            // dialog's ConfirmMessage property. Other generation types only make the dialog
            // visible.
            if (webformNode.GenerationType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebPanel)
                sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".ConfirmMessage = &" + webformNode.GetVariableName("ConfirmMessage"));

            sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".Visible = True");
        }
    }
}

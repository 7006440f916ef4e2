/*
 * Generates the target-language text for this action's main event body.
 * GenerateMainMethodContentForAction picks a branch from where the action sits and its effective
 * row selection. It emits grid row-selection checks and optional confirmation code through the
 * private helpers, then runs the user event through DoUserEvent. When security is enabled, it
 * wraps the result in an authorization block. AppendConfirmationRequest leaves an If open, so
 * every caller must follow it with an Else branch and an EndIf.
 */
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("Activity")]
    [MethodDef("SetRowPosition", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Builds the body in code, then copies it into activityCode so the optional authorization
        /// If can surround it, and returns that outer text.
        /// </summary>
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder code = new StringBuilder();
            // The confirmation variable names come from the root form node rather than from this
            // action, so every confirmation helper receives this node.
            WebFormNode standaloneAction = Instance.RootNode as WebFormNode;

            // Both conditions are needed for the grid-aware branches. An action under a grid but
            // outside its actions node takes the final else branch instead.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())//if this action inside grid
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();

                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    // Runs when confirmation is conditional. The If opened by
                    // AppendConfirmationRequest shows the dialog when confirmation is required,
                    // and its Else runs the user event directly.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        AppendConfirmationRequest(code, standaloneAction);
                        AppendGridPreparation(code, gridNode);
                        AppendDisplayConfirmDialogCode(code, standaloneAction);
                        code.AppendLine("Else");
                        DoUserEvent(code);
                        code.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(code);
                    }
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    // For multiple selection with a checkbox, the selected rows are loaded first,
                    // limited by RowSelectionScope. Then the iterator is reset and the first item
                    // is fetched, so MultiRowHasNext = False means nothing was selected.
                    if (gridNode.HasSelectionCheckbox)
                    {
                        AppendLoadSelectedRowsCode(code, gridNode, RowSelectionScope);
                    }
                    code.AppendLine("Do " + gridNode.GetSubrutineName("ResetMultirowIterator"));
                    code.AppendLine("Do " + gridNode.GetSubrutineName("GetNextMultirowItem"));
                    code.AppendLine("If &" + gridNode.GetVariableName("MultiRowHasNext") + " = False");
                    // Reload is turned off before the error message for the grid types that
                    // AppendDisableReload handles.
                    AppendDisableReload(code, gridNode);
                    code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                    code.AppendLine("Else");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        AppendConfirmationRequest(code, standaloneAction);
                        AppendGridPreparation(code, gridNode);
                        AppendDisplayConfirmDialogCode(code, standaloneAction);
                        code.AppendLine("Else");
                        DoUserEvent(code);
                        code.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(code);
                    }
                    // Closes the If that tested MultiRowHasNext.
                    code.AppendLine("EndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    // The checkbox path counts ticked rows. With two rows ticked, SelectedRows
                    // becomes 2, the "= 0" test fails, and the "> 1" test shows the too-many
                    // message. Both Ifs stay open until the Else below and the two EndIfs at the
                    // end.
                    if (gridNode.HasSelectionCheckbox)
                    {
                        code.AppendLine("&" + gridNode.GetVariableName("SelectedRows") + " = 0");
                        code.AppendLine("For Each Line in " + gridNode.GetControlName("Grid"));
                        code.AppendLine("If &" + gridNode.GetVariableName("ItemSelected"));
                        code.AppendLine("&" + gridNode.GetVariableName("SelectedRows") + "+=1");
                        code.AppendLine("EndIf");
                        code.AppendLine("EndFor");
                        code.AppendLine("If &" + gridNode.GetVariableName("SelectedRows") + " = 0");
                        code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        code.AppendLine("Else");
                        code.AppendLine("If &" + gridNode.GetVariableName("SelectedRows") + " > 1");
                        code.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Without a checkbox, the iterator is reset and the first item is fetched;
                        // if none exists, a no-selection message is shown. A second fetch that
                        // still finds an item means more than one row is selected.
                        code.AppendLine("Do " + gridNode.GetSubrutineName("ResetMultirowIterator"));
                        code.AppendLine("Do " + gridNode.GetSubrutineName("GetNextMultirowItem"));
                        code.AppendLine("If &" + gridNode.GetVariableName("MultiRowHasNext") + " = False");
                        AppendDisableReload(code, gridNode);
                        code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        code.AppendLine("Else");
                        code.AppendLine("Do " + gridNode.GetSubrutineName("GetNextMultirowItem"));
                        code.AppendLine("If &" + gridNode.GetVariableName("MultiRowHasNext") + " = True");
                        AppendDisableReload(code, gridNode);
                        code.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    // Shared Else of the innermost open If, reached only when exactly one row is
                    // selected.
                    code.AppendLine("Else");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        AppendConfirmationRequest(code, standaloneAction);
                        AppendGridPreparation(code, gridNode);
                        AppendDisplayConfirmDialogCode(code, standaloneAction);
                        code.AppendLine("Else");
                        // Without a checkbox, ResetMultirowIterator runs again after the check's
                        // two GetNextMultirowItem calls, before the user event.
                        if (!gridNode.HasSelectionCheckbox)
                        {
                            code.AppendLine("Do " + gridNode.GetSubrutineName("ResetMultirowIterator"));
                        }
                        DoUserEvent(code);
                        code.AppendLine("EndIf");
                    }
                    else
                    {
                        if (!gridNode.HasSelectionCheckbox)
                        {
                            code.AppendLine("Do " + gridNode.GetSubrutineName("ResetMultirowIterator"));
                        }
                        DoUserEvent(code);
                    }
                    // These two EndIfs close the outer and inner selection tests opened by either
                    // single-selection path.
                    code.AppendLine("EndIf");
                    code.AppendLine("EndIf");
                }
            }
            else
            {
                // parentGrid may be null here, because this branch also covers actions outside any
                // grid. It is only passed on when IsInitializedInLoadEvent is true.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    AppendConfirmationRequest(code, standaloneAction);
                    BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
                    if (IsInitializedInLoadEvent())
                    {
                        AppendGridPreparation(code, parentGrid);
                    }
                    AppendDisplayConfirmDialogCode(code, standaloneAction);
                    code.AppendLine("Else");
                    DoUserEvent(code);
                    // Append is used here, not AppendLine; the line break after this EndIf comes
                    // from the AppendLine that inserts the body into activityCode.
                    code.Append("EndIf");
                }
                else
                {
                    DoUserEvent(code);
                }
            }

            // Security wrapping: the Activity variable is created and filled from the action's
            // entity, transaction, activity names and program name. The generated body runs only
            // if SELDAZOIsAuthorizedActivity accepts it.
            StringBuilder activityCode = new StringBuilder();
            if (HasSecurityEnabled)
            {
                activityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + " = new()");
                activityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
                activityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
                activityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
                activityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".PgmName = &PgmName");
                activityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
                activityCode.AppendLine("If SELDAZOIsAuthorizedActivity(" + GetStandardVariableName(StandardVariables.Activity) + ")");
            }

            // The body is placed inside the authorization If when security is on, otherwise on its
            // own.
            activityCode.AppendLine(code.ToString());

            if (HasSecurityEnabled)
            {
                // An Else branch is added only for the AfterClick log setting, so a refused
                // activity is logged through the activity log function. For other settings, a
                // refused click generates nothing.
                if (ActivityLogValue == ActivityLogValue.AfterClick)
                {
                    activityCode.AppendLine("Else");
                    AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name,
                        GetActivityLogFunctionName() + "(" + GetStandardVariableName(StandardVariables.Activity) + ")", activityCode);
                }
                // Closes the authorization If opened above.
                activityCode.AppendLine("EndIf");
            }

            return activityCode.ToString();
        }

        /// <summary>
        /// Emits the shared confirmation preamble. It inserts ConfirmMessage as is, without quotes,
        /// unlike ConfirmationSubId, which receives a quoted string with the UserSub method name.
        /// It then calls RequiredConfirm and opens an If on ConfirmationRequired that the caller
        /// must close.
        /// </summary>
        private void AppendConfirmationRequest(StringBuilder code, WebFormNode standaloneAction)
        {
            code.AppendLine("&" + standaloneAction.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
            code.AppendLine("Do " + GetMethodName("RequiredConfirm"));
            code.AppendLine("If &" + standaloneAction.GetVariableName("ConfirmationRequired") + " = True");
            code.AppendLine("&" + standaloneAction.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
        }

        /// <summary>
        /// Prepares the grid before the confirm dialog: it turns off reload, and it emits
        /// SetRowPosition only when NeedSetRowPositionSubrutine is set.
        /// </summary>
        private void AppendGridPreparation(StringBuilder code, BaseGridNode gridNode)
        {
            AppendDisableReload(code, gridNode);
            if (NeedSetRowPositionSubrutine)
            {
                gridNode.AppendDoSetRowPosition(code);
            }
        }

        /// <summary>
        /// Emits "Reload = False" only for the WithoutBaseTable and WithBaseTable grid types; for
        /// any other grid type it appends nothing.
        /// </summary>
        private static void AppendDisableReload(StringBuilder code, BaseGridNode gridNode)
        {
            BaseGridNode.GridType_Enum gridType = gridNode.GridType;
            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                code.AppendLine("&" + gridNode.GetVariableName("Reload") + " = False");
            }
        }
    }
}

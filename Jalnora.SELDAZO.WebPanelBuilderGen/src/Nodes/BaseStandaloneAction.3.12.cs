/*
 * Builds, as plain text, the body of an action's main event in the generated panel's scripting
 * language. GenerateMainMethodContentForAction first writes the action logic into one buffer:
 * row-selection checks when the action sits in a grid's actions node, an optional conditional
 * confirmation, then the user event. A second buffer then wraps that logic in an authorization
 * block when security is enabled. Every variable, subroutine and control name comes from
 * GetVariableName, GetMethodName or GetControlName on the form, grid or action node. The emitted
 * text therefore follows those nodes' naming. All confirmation branches share the form node's
 * ConfirmMessage, ConfirmationRequired and ConfirmationSubId variables.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using System.ComponentModel;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.ReadOnly, "{InternalName}", true)]
    [MethodDef("UserSub",               MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected , "'U_{InternalName}'")]
    [MethodDef("ConfirmNo",             MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected , "'U_ConfirmNo({InternalName})'")]
    [MethodDef("Event",                 MethodType_Enum.Event,      MethodVisibilityType_Enum.ReadOnly  , "'E_{InternalName}'"  , isCodeProcessor: true)]
    [MethodDef("SetRowPosition",        MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ReadOnly  , "'E_SetRowPosition({InternalName})'"  , isCodeProcessor: true)]
    [MethodDef("ClickEvent",            MethodType_Enum.Event,      MethodVisibilityType_Enum.ReadOnly  , "&{InternalName}_Action.Click"    , isCodeProcessor: true)]
    [VariableDef("Action", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Returns the generated event body as one string. What it contains depends on where the
        /// action is placed, EffectiveRowSelection, Confirm and HasSecurityEnabled. Each opened If
        /// in the text is closed by a matching EndIf further down, so branches must stay balanced
        /// when edited.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            System.Text.StringBuilder actionCode = new System.Text.StringBuilder();
            // The cast yields null when the parent object's designer is not a WebFormNode. The
            // form node is read only inside the branches where Confirm is Conditional.
            WebFormNode formNodeWithMultiRowAttributes = this.ParentObject.GetDefinitionDesigner() as WebFormNode;

            // Row-selection checks are emitted only for actions both inside the actions node and
            // under a grid. Every other action takes the branch further down.
            if (InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode grid = base.GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = grid.GridType;

                // With no row selection, no selection checks are emitted and the action goes
                // straight to confirmation or the user event.
                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    // Conditional confirmation emits this shape: set the message, call
                    // RequiredConfirm, and if a confirmation is needed, store the UserSub name in
                    // ConfirmationSubId and show the dialog. Otherwise the user event runs at
                    // once. For an action named Delete, the stored id is the text 'U_Delete',
                    // taken from the UserSub MethodDef.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        actionCode.AppendLine("&" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                        actionCode.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        actionCode.AppendLine("If &" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmationRequired") + " = True");
                        actionCode.AppendLine("&" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                        // A line setting the grid's Reload variable to False is emitted only for
                        // grids of type WithoutBaseTable. The same rule repeats before every
                        // dialog and error message below.
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            actionCode.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
                        // When a row-position subroutine is needed, the grid writes its call
                        // before the dialog is displayed.
                        if (NeedSetRowPositionSubrutine)
                            grid.GenerateSetRowPositionCall(actionCode);
                        AppendDisplayConfirmDialogCode(actionCode, formNodeWithMultiRowAttributes);
                        actionCode.AppendLine("Else");
                        DoUserEvent(actionCode);
                        actionCode.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(actionCode);
                    }
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    // For multiple selection with a checkbox, the selected rows are loaded first,
                    // limited by RowSelectionScope. The iterator is then reset and its first item
                    // fetched. A false MultiRowHasNext means no row was selected and only the
                    // error message is shown.
                    if (grid.HasSelectionCheckbox)
                        AppendSelectedRowsLoadCode(actionCode, grid, RowSelectionScope);
                    actionCode.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
                    actionCode.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
                    actionCode.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
                    if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        actionCode.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
                    actionCode.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                    actionCode.AppendLine("Else");
                    // Reached in the generated code only when at least one row was found. The
                    // confirmation logic here is the same as in the no-selection case.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        actionCode.AppendLine("&" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                        actionCode.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        actionCode.AppendLine("If &" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmationRequired") + " = True");
                        actionCode.AppendLine("&" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            actionCode.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
                        if (NeedSetRowPositionSubrutine)
                            grid.GenerateSetRowPositionCall(actionCode);
                        AppendDisplayConfirmDialogCode(actionCode, formNodeWithMultiRowAttributes);
                        actionCode.AppendLine("Else");
                        DoUserEvent(actionCode);
                        actionCode.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(actionCode);
                    }
                    // Closes the If that tested MultiRowHasNext.
                    actionCode.AppendLine("EndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    // With a checkbox, SelectedRows counts the checked lines in a loop. For
                    // example, two checked rows leave it at 2, which hits the "> 1" test and shows
                    // the more-than-one message. Zero rows shows the no-selection message.
                    if (grid.HasSelectionCheckbox)
                    {
                        actionCode.AppendLine("&" + grid.GetVariableName("SelectedRows") + " = 0");
                        actionCode.AppendLine("For Each Line in " + grid.GetControlName("Grid"));
                        actionCode.AppendLine("If &" + grid.GetVariableName("ItemSelected"));
                        actionCode.AppendLine("&" + grid.GetVariableName("SelectedRows") + "+=1");
                        actionCode.AppendLine("EndIf");
                        actionCode.AppendLine("EndFor");
                        actionCode.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " = 0");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            actionCode.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
                        actionCode.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        actionCode.AppendLine("Else");
                        actionCode.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " > 1");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            actionCode.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
                        actionCode.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Without a checkbox, the iterator counts instead. A failed first fetch
                        // means zero rows. A successful second fetch means more than one row. For
                        // example, with one selected row, the first fetch succeeds and the second
                        // fails, so neither message is shown.
                        actionCode.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
                        actionCode.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
                        actionCode.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            actionCode.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
                        actionCode.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        actionCode.AppendLine("Else");
                        actionCode.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
                        actionCode.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = True");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            actionCode.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
                        actionCode.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    // This Else belongs to the "> 1" test or to the second MultiRowHasNext test,
                    // depending on the sub-branch above. Either way, it is reached only when
                    // exactly one row is selected.
                    actionCode.AppendLine("Else");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        actionCode.AppendLine("&" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                        actionCode.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        actionCode.AppendLine("If &" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmationRequired") + " = True");
                        actionCode.AppendLine("&" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            actionCode.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
                        if (NeedSetRowPositionSubrutine)
                            grid.GenerateSetRowPositionCall(actionCode);
                        AppendDisplayConfirmDialogCode(actionCode, formNodeWithMultiRowAttributes);
                        actionCode.AppendLine("Else");
                        // The counting above advanced the iterator twice, so it is reset so the
                        // user event starts from the selected row. The checkbox variant never
                        // touched the iterator.
                        if (!grid.HasSelectionCheckbox)
                            actionCode.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
                        DoUserEvent(actionCode);
                        actionCode.AppendLine("EndIf");
                    }
                    else
                    {
                        if (!grid.HasSelectionCheckbox)
                            actionCode.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
                        DoUserEvent(actionCode);
                    }
                    // These two EndIfs close the inner and outer Ifs opened by whichever
                    // single-selection sub-branch was emitted.
                    actionCode.AppendLine("EndIf");
                    actionCode.AppendLine("EndIf");
                }
            }
            else
            {
                // Actions outside a grid's actions node get no selection checks, only the optional
                // confirmation around the user event.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    actionCode.AppendLine("&" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                    actionCode.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                    actionCode.AppendLine("If &" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmationRequired") + " = True");
                    actionCode.AppendLine("&" + formNodeWithMultiRowAttributes.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                    // The parent grid is looked up here, but it is used only when the action is
                    // initialized in the load event. Only in that case are the Reload and
                    // row-position lines emitted.
                    BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
                    if (IsInitializedInLoadEvent())
                    {
                        BaseGridNode.GridType_Enum parentGridType = parentGrid.GridType;
                        if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            actionCode.AppendLine("&" + parentGrid.GetVariableName("Reload") + " = False");
                        if (NeedSetRowPositionSubrutine)
                            parentGrid.GenerateSetRowPositionCall(actionCode);
                    }
                    AppendDisplayConfirmDialogCode(actionCode, formNodeWithMultiRowAttributes);
                    actionCode.AppendLine("Else");
                    DoUserEvent(actionCode);
                    actionCode.AppendLine("EndIf");
                }
                else
                {
                    DoUserEvent(actionCode);
                }
            }

            // A separate buffer is used so the finished action logic can be nested inside the
            // authorization block.
            System.Text.StringBuilder code = new System.Text.StringBuilder();
            // With security enabled, an Activity record is filled with entity, transaction, user
            // activity type, program name and standard activity type. The action logic is then
            // guarded by K2BIsAuthorizedActivity on that record.
            if (HasSecurityEnabled)
            {
                code.AppendLine(StandardVariables.Activity + " = new()");
                code.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + EntityName + "\"");
                code.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + TransactionName + "\"");
                code.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + ActivityName + "\"");
                code.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
                code.AppendLine(StandardVariables.Activity + ".StandardActivityType = K2BStandardActivityType." + StandardActivityType);
                code.AppendLine("If K2BIsAuthorizedActivity(" + StandardVariables.Activity + ")");
            }
            // The action logic is inserted unchanged, whether or not the security wrapper
            // surrounds it.
            code.AppendLine(actionCode.ToString());
            if (HasSecurityEnabled)
            {
                // Only when activity logging is Enabled does the failed-authorization path get an
                // Else branch. That branch holds the code from GenerateActivityLogCode, which is
                // passed the logging method call with the Activity record as its argument.
                if (ActivityLogValue == ActivityLogValue.Enabled)
                {
                    code.AppendLine("Else");
                    KnowledgeBaseUtils.GenerateActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.RelativeInferiorAs<IProcedure>(), ActivityLogMethodName + "(" + StandardVariables.Activity + ")", code);
                }
                // Closes the authorization If in both cases, with or without the logging Else.
                code.AppendLine("EndIf");
            }
            return code.ToString();
        }
    }
}

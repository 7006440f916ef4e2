/*
 * Builds, as plain text, the body of the click handler that a standalone action button runs in the
 * generated web form. The class attributes declare the button, its variables, events and
 * subroutines, each named from InternalName. GenerateMainMethodContentForAction first picks the
 * inner logic: whether the action sits in a grid's actions, how many rows it needs, and whether it
 * asks for confirmation. It then wraps that logic in an optional authorization check with activity
 * logging. AppendDisplayConfirmDialogCode writes the lines that show the form's shared
 * confirmation dialog.
 */
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each attribute declares a generated element whose name comes from a pattern with
    /// {InternalName} filled in. For example, ClickEvent for an action named Delete becomes
    /// "&amp;Delete_Action.Click", and UserSub becomes 'U_Delete'.
    /// </summary>
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.ExceptHidden,
        "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.ExceptHidden,
        "{InternalName}_Action", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event,
        MethodVisibilityType_Enum.ExceptHidden,
        "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event,
        MethodVisibilityType_Enum.ExceptHidden,
        "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.ExceptHidden,
        "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.Editable,
        "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.Editable,
        "'U_{InternalName}'", false)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Works in two passes. The first pass writes the action's logic into sb, picking the
        /// branch from grid context, EffectiveRowSelection and Confirm. The second pass copies sb
        /// into activityCode, inside the authorization If when security is on. The result is
        /// returned as one string of generated source lines. Every If written here gets its EndIf
        /// inside the same pass.
        /// </summary>
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sb = new StringBuilder();
            WebFormNode webformNode = GetParent<WebFormNode>();

            // The grid branches apply only when both tests hold. An action outside a grid's
            // actions node falls to the plain confirm-or-run branch further down, even if a grid
            // is one of its ancestors.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = gridNode.GetGridType();
                // For these two grid types, every emitted path that stops before the user event
                // also sets the grid's Reload variable to False. Those paths are a missing or
                // extra selection, or the confirmation dialog being opened.
                bool reloadGrid = (gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    || (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable);

                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    // Conditional confirm pattern, repeated in every branch. It sets the message
                    // and calls RequiredConfirm. If confirmation is required, it records UserSub
                    // in ConfirmationSubId and shows the dialog. Otherwise it runs the user event
                    // at once.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        // ConfirmMessage is appended as it stands, without quotes, unlike the
                        // msg("...") error texts. It must therefore already be a valid expression
                        // in the generated language.
                        sb.AppendLine("&" + webformNode.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                        sb.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        sb.AppendLine("If &" + webformNode.GetVariableName("ConfirmationRequired") + " = True");
                        // The !" prefix writes UserSub's generated name as a string literal. Only
                        // the dialog path records it, because the Else path calls the user event
                        // directly.
                        sb.AppendLine("&" + webformNode.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.GetVariableName("Reload") + " = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            // The grid writes its own row-position lines into the same builder,
                            // after the Reload reset and before the dialog is shown.
                            gridNode.AppendSetRowPositionCode(sb);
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
                    // Multiple selection only checks that at least one row is selected. It resets
                    // the grid's multirow iterator and fetches the first item. If nothing is
                    // selected, it reports ErrorNoSelectLineMessage. Otherwise it confirms or runs
                    // the user event. One If/Else/EndIf, closed below, wraps all of this.
                    if (gridNode.UsesSelectionVariable())
                    {
                        // The selected-rows code comes first, so the iterator that follows works
                        // on the rows it prepares.
                        AppendSelectedRowsCode(sb, gridNode, RowSelectionScope);
                    }
                    sb.AppendLine("Do " + gridNode.GetMethodName("ResetMultirowIterator"));
                    sb.AppendLine("Do " + gridNode.GetMethodName("GetNextMultirowItem"));
                    sb.AppendLine("If &" + gridNode.GetVariableName("MultiRowHasNext") + " = False");
                    if (reloadGrid)
                    {
                        sb.AppendLine("&" + gridNode.GetVariableName("Reload") + " = False");
                    }
                    sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                    sb.AppendLine("Else");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine("&" + webformNode.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                        sb.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        sb.AppendLine("If &" + webformNode.GetVariableName("ConfirmationRequired") + " = True");
                        sb.AppendLine("&" + webformNode.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.GetVariableName("Reload") + " = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPositionCode(sb);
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
                    sb.AppendLine("EndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    // Single selection has to prove that exactly one row is selected. On this path
                    // it counts the rows whose ItemSelected is set. A count of 0 gives the
                    // no-selection message and a count above 1 gives the too-many message. For
                    // example, with two rows ticked the count is 2, so "If &SelectedRows > 1" is
                    // true. Two Ifs are left open here.
                    if (gridNode.UsesSelectionVariable())
                    {
                        sb.AppendLine("&" + gridNode.GetVariableName("SelectedRows") + " = 0");
                        sb.AppendLine("For Each Line in " + gridNode.GetControlName("Grid"));
                        sb.AppendLine("If &" + gridNode.GetVariableName("ItemSelected"));
                        sb.AppendLine("&" + gridNode.GetVariableName("SelectedRows") + "+=1");
                        sb.AppendLine("EndIf");
                        sb.AppendLine("EndFor");
                        sb.AppendLine("If &" + gridNode.GetVariableName("SelectedRows") + " = 0");
                        sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        sb.AppendLine("Else");
                        sb.AppendLine("If &" + gridNode.GetVariableName("SelectedRows") + " > 1");
                        sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Without a selection variable, it fetches the first item, then a second
                        // one. If the second fetch still has a next item, more than one row is
                        // selected. Like the counting path, this leaves two Ifs open.
                        sb.AppendLine("Do " + gridNode.GetMethodName("ResetMultirowIterator"));
                        sb.AppendLine("Do " + gridNode.GetMethodName("GetNextMultirowItem"));
                        sb.AppendLine("If &" + gridNode.GetVariableName("MultiRowHasNext") + " = False");
                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.GetVariableName("Reload") + " = False");
                        }
                        sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        sb.AppendLine("Else");
                        sb.AppendLine("Do " + gridNode.GetMethodName("GetNextMultirowItem"));
                        sb.AppendLine("If &" + gridNode.GetVariableName("MultiRowHasNext") + " = True");
                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.GetVariableName("Reload") + " = False");
                        }
                        sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    // This Else belongs to the inner If, the too-many-rows check. Reaching it
                    // means exactly one row was found. The two EndIfs below close both open Ifs
                    // for either counting method.
                    sb.AppendLine("Else");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine("&" + webformNode.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                        sb.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                        sb.AppendLine("If &" + webformNode.GetVariableName("ConfirmationRequired") + " = True");
                        sb.AppendLine("&" + webformNode.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.GetVariableName("Reload") + " = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPositionCode(sb);
                        }
                        AppendDisplayConfirmDialogCode(sb, webformNode);
                        sb.AppendLine("Else");
                        // The iterator path moved the iterator twice while counting. It is reset
                        // here so the user event starts again from the first selected row. The
                        // counting path never touches the iterator, so it skips this reset.
                        if (!gridNode.UsesSelectionVariable())
                        {
                            sb.AppendLine("Do " + gridNode.GetMethodName("ResetMultirowIterator"));
                        }
                        DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        if (!gridNode.UsesSelectionVariable())
                        {
                            sb.AppendLine("Do " + gridNode.GetMethodName("ResetMultirowIterator"));
                        }
                        DoUserEvent(sb);
                    }
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndIf");
                }
            }
            else
            {
                // Outside a grid's actions there is no row check, only the optional confirmation.
                // The grid's Reload and row-position lines are added only when
                // IsInitializedInLoadEvent holds. Otherwise gridNode is fetched but not used.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    sb.AppendLine("&" + webformNode.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
                    sb.AppendLine("Do " + GetMethodName("RequiredConfirm"));
                    sb.AppendLine("If &" + webformNode.GetVariableName("ConfirmationRequired") + " = True");
                    sb.AppendLine("&" + webformNode.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
                    BaseGridNode gridNode = GetParent<BaseGridNode>();
                    if (IsInitializedInLoadEvent())
                    {
                        BaseGridNode.GridType_Enum gridType = gridNode.GetGridType();
                        if ((gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                            || (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable))
                        {
                            sb.AppendLine("&" + gridNode.GetVariableName("Reload") + " = False");
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPositionCode(sb);
                        }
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

            // The second pass starts here. activityCode holds the final output and wraps the logic
            // in sb.
            StringBuilder activityCode = new StringBuilder();
            // With security on, the action code runs only when SELDAZOIsAuthorizedActivity
            // accepts the activity described by the fields set just before it.
            if (HasSecurityEnabled)
            {
                // The generated code fills in the Activity variable before the authorization call.
                // It sets the entity, transaction and activity names as literals, the running
                // program's name, and the standard activity type.
                activityCode.AppendLine(GetVariableReference(StandardVariables.Activity) + " = new()");
                activityCode.AppendLine(GetVariableReference(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
                activityCode.AppendLine(GetVariableReference(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
                activityCode.AppendLine(GetVariableReference(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
                activityCode.AppendLine(GetVariableReference(StandardVariables.Activity) + ".PgmName = &PgmName");
                activityCode.AppendLine(GetVariableReference(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
                activityCode.AppendLine("If SELDAZOIsAuthorizedActivity(" + GetVariableReference(StandardVariables.Activity) + ")");
            }
            // The inner logic sits between the authorization If and its Else or EndIf. When
            // security is off, it is the only content.
            activityCode.AppendLine(sb.ToString());
            if (HasSecurityEnabled)
            {
                // An Else branch is written only when logging is Yes. It logs the refused activity
                // through the activity-log procedure, passing the Activity variable. With any
                // other value, a refused activity does nothing.
                if (ActivityLogValue == ActivityLogValue.Yes)
                {
                    activityCode.AppendLine("Else");
                    AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetKBObject(),
                        GetActivityLogProcedureName() + "(" + GetVariableReference(StandardVariables.Activity) + ")", activityCode);
                }
                // Closes the authorization If opened above. This happens whether or not an Else
                // was written.
                activityCode.AppendLine("EndIf");
            }
            return activityCode.ToString();
        }

        /// <summary>
        /// Opens the web form's shared ConditionalConfirmDialog. Only the Web generator copies the
        /// ConfirmMessage variable into the dialog first. Every generator makes the dialog visible.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.Generator == WebFormGenerators_Enum.Web)
            {
                sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".ConfirmMessage = &" + webformNode.GetVariableName("ConfirmMessage"));
            }
            sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".Visible = True");
        }
    }
}

/*
 * Generates the source text that runs when a standalone action fires: an optional row-selection
 * check, an optional confirmation dialog, then the user routine, with optional security and
 * activity-log code around it. GenerateMainMethodContentForAction builds the body in one
 * StringBuilder, walking up to the enclosing WebFormNode and, when present, a BaseGridNode. It
 * asks those nodes for variable and routine names and for code fragments. The IMethodsGenerator
 * members only answer that generated methods keep no user parameters and get no parameter list.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Runtime.CompilerServices;
    using Jalnora.Genexus.Common;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using System.Text;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
    using LanviRa.Utils;

    /// <summary>
    /// These attributes declare the control, variables and methods this action contributes. Most
    /// names are templates built on {InternalName}, which the generated code text refers to.
    /// </summary>
    [ControlDef("ActionControl", ControlType_Enum.VisualResizableAlways, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Control, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Form, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
        #region General generation code

        /// <summary>
        /// For the Web generator, the form's ConfirmMessage variable is copied into the conditional
        /// dialog's ConfirmMessage before the dialog is made visible. For other generators only
        /// Visible is set.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.Generator == WebFormGenerators_Enum.Web)
            {
                sb.AppendLine(webformNode.ConditionalConfirmDialog + ".ConfirmMessage = &" + webformNode.ConfirmMessage);
            }
            sb.AppendLine(webformNode.ConditionalConfirmDialog + ".Visible = True");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sb = new StringBuilder();

            #region Get needed parent nodes.
            WebFormNode webformNode = GetParent<WebFormNode>();
            #endregion

            // The grid branch is taken only for an action in a grid's actions node. Actions
            // elsewhere, including those inside grid columns, use the final else branch.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = gridNode.GridType;
                // Only WithoutBaseTable and Multirow grids get "Reload = False" lines before an
                // error message or confirmation dialog. For any other grid type, reloadGrid is
                // false and those lines are omitted.
                bool reloadGrid = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Multirow;

                // EffectiveRowSelection is checked against None, Multiple and Single in turn. For
                // any other value, the grid branch appends nothing, so only the security wrapper,
                // if any, reaches the result.
                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    #region No line selection
                    // In conditional confirmation, the message is assigned and RequiredConfirm is
                    // called. If ConfirmationRequired comes back True, the quoted UserSub name is
                    // stored in ConfirmationSubId and the dialog is shown instead of running the
                    // user event. Otherwise the user event runs directly.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine("&" + webformNode.ConfirmMessage + " = " + ConfirmMessage);
                        sb.AppendLine("Do " + RequiredConfirm);
                        sb.AppendLine("If &" + webformNode.ConfirmationRequired + " = True");
                        sb.AppendLine("&" + webformNode.ConfirmationSubId + " = !\"" + UserSub + "\"");

                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.Reload + " = False");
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
                    #endregion
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    #region Multiple line selection
                    // With line selection enabled, the grid first emits code that saves the
                    // selected lines for RowSelectionScope. The iterator calls that follow then
                    // walk those saved lines.
                    if (gridNode.HasLineSelection)
                    {
                        gridNode.AppendSaveSelectedLinesCode(sb, RowSelectionScope);
                    }

                    // The iterator is reset and advanced once. If MultiRowHasNext is False,
                    // nothing was selected and ErrorNoSelectLineMessage is shown. This If is
                    // closed by the EndIf at the end of this region.
                    sb.AppendLine("Do " + gridNode.ResetMultirowIterator);
                    sb.AppendLine("Do " + gridNode.GetNextMultirowItem);
                    sb.AppendLine("If &" + gridNode.MultiRowHasNext + " = False");

                    if (reloadGrid)
                    {
                        sb.AppendLine("&" + gridNode.Reload + " = False");
                    }

                    sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                    sb.AppendLine("Else");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine("&" + webformNode.ConfirmMessage + " = " + ConfirmMessage);
                        sb.AppendLine("Do " + RequiredConfirm);
                        sb.AppendLine("If &" + webformNode.ConfirmationRequired + " = True");
                        sb.AppendLine("&" + webformNode.ConfirmationSubId + " = !\"" + UserSub + "\"");

                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.Reload + " = False");
                        }

                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPositionCode(sb);
                        }

                        AppendDisplayConfirmDialogCode(sb, webformNode);
                        sb.AppendLine("Else");
                        // The emptiness check advanced the iterator, so it is reset again here.
                        // The user event then starts from the first selected item.
                        sb.AppendLine("Do " + gridNode.ResetMultirowIterator);
                        DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        sb.AppendLine("Do " + gridNode.ResetMultirowIterator);
                        DoUserEvent(sb);
                    }

                    sb.AppendLine("EndIf");
                    #endregion
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    #region Single line selection
                    // With line selection, the generated loop counts the grid lines whose
                    // ItemSelected is true into SelectedRows. A count of 0 shows the no-selection
                    // error; a count above 1 shows the more-than-one error.
                    if (gridNode.HasLineSelection)
                    {
                        sb.AppendLine("&" + gridNode.SelectedRows + " = 0");
                        sb.AppendLine("For Each Line in " + gridNode.Grid);
                        sb.AppendLine("If &" + gridNode.ItemSelected);
                        sb.AppendLine("&" + gridNode.SelectedRows + "+=1");
                        sb.AppendLine("EndIf");
                        sb.AppendLine("EndFor");
                        sb.AppendLine("If &" + gridNode.SelectedRows + " = 0");

                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.Reload + " = False");
                        }

                        sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        sb.AppendLine("Else");
                        sb.AppendLine("If &" + gridNode.SelectedRows + " > 1");

                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.Reload + " = False");
                        }

                        sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Without line selection, the iterator is used instead. A first fetch with
                        // no item means nothing is selected. A second fetch that still finds an
                        // item means at least two are selected, which shows the more-than-one
                        // error.
                        sb.AppendLine("Do " + gridNode.ResetMultirowIterator);
                        sb.AppendLine("Do " + gridNode.GetNextMultirowItem);
                        sb.AppendLine("If &" + gridNode.MultiRowHasNext + " = False");

                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.Reload + " = False");
                        }

                        sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        sb.AppendLine("Else");
                        sb.AppendLine("Do " + gridNode.GetNextMultirowItem);
                        sb.AppendLine("If &" + gridNode.MultiRowHasNext + " = True");

                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.Reload + " = False");
                        }

                        sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }

                    // Both sub-branches leave two Ifs open. This Else belongs to the inner one, so
                    // the code after it runs only when exactly one row is selected. The two EndIfs
                    // at the end of the region close both Ifs.
                    sb.AppendLine("Else");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine("&" + webformNode.ConfirmMessage + " = " + ConfirmMessage);
                        sb.AppendLine("Do " + RequiredConfirm);
                        sb.AppendLine("If &" + webformNode.ConfirmationRequired + " = True");
                        sb.AppendLine("&" + webformNode.ConfirmationSubId + " = !\"" + UserSub + "\"");

                        if (reloadGrid)
                        {
                            sb.AppendLine("&" + gridNode.Reload + " = False");
                        }

                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPositionCode(sb);
                        }

                        AppendDisplayConfirmDialogCode(sb, webformNode);
                        sb.AppendLine("Else");

                        // The iterator is reset only when it was used for the count, that is, when
                        // the grid has no line selection.
                        if (!gridNode.HasLineSelection)
                        {
                            sb.AppendLine("Do " + gridNode.ResetMultirowIterator);
                        }

                        DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        if (!gridNode.HasLineSelection)
                        {
                            sb.AppendLine("Do " + gridNode.ResetMultirowIterator);
                        }

                        DoUserEvent(sb);
                    }

                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndIf");
                    #endregion
                }
            }
            else
            {
                #region Outside a grid's actions
                // Outside a grid's actions, the confirmation pattern matches the grid branch but
                // has no row-selection checks.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    sb.AppendLine("&" + webformNode.ConfirmMessage + " = " + ConfirmMessage);
                    sb.AppendLine("Do " + RequiredConfirm);
                    sb.AppendLine("If &" + webformNode.ConfirmationRequired + " = True");
                    sb.AppendLine("&" + webformNode.ConfirmationSubId + " = !\"" + UserSub + "\"");

                    // The parent grid is looked up here, but it is used only when the action sits
                    // in a grid's columns. There, reload suppression and row positioning apply
                    // under the same grid-type and NeedSetRowPositionSubrutine rules as in the
                    // grid branch.
                    BaseGridNode parentGridNode = GetParent<BaseGridNode>();
                    if (InsideGridColumnsNode)
                    {
                        BaseGridNode.GridType_Enum parentGridType = parentGridNode.GridType;
                        if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Multirow)
                        {
                            sb.AppendLine("&" + parentGridNode.Reload + " = False");
                        }

                        if (NeedSetRowPositionSubrutine)
                        {
                            parentGridNode.AppendSetRowPositionCode(sb);
                        }
                    }

                    AppendDisplayConfirmDialogCode(sb, webformNode);
                    sb.AppendLine("Else");
                    DoUserEvent(sb);
                    sb.Append("EndIf");
                }
                else
                {
                    DoUserEvent(sb);
                }
                #endregion
            }

            #region Security and activity log
            // A second builder is used so the security preamble can come before the action code
            // already collected in sb.
            StringBuilder activityLogSB = new StringBuilder();

            // An Activity object is filled with the entity, transaction, activity type, program
            // name and standard activity type. It is then passed to SELDAZOIsAuthorizedActivity,
            // which opens the If that guards the action.
            if (HasSecurityEnabled)
            {
                activityLogSB.AppendLine(StandardVariables.Activity + " = new()");
                activityLogSB.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + EntityName + "\"");
                activityLogSB.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + TransactionName + "\"");
                activityLogSB.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + ActivityName + "\"");
                activityLogSB.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
                activityLogSB.AppendLine(StandardVariables.Activity + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
                activityLogSB.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity + ")");
            }

            // When security is on, the action code built so far ends up inside the If SELDAZO
            // IsAuthorizedActivity block, so the user routine runs only for authorized activities.
            activityLogSB.AppendLine(sb.ToString());

            if (HasSecurityEnabled)
            {
                // Only when ActivityLogValue is Success does the authorization If get an Else
                // branch. For that branch, WriteIfSecurity is passed the log class, value, default
                // and configured items, the exception control names, a call built on Activity, and
                // activityLogSB.
                if (ActivityLogValue == ActivityLogValue.Success)
                {
                    activityLogSB.AppendLine("Else");
                    WriteIfSecurity(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetItemPropertyAsString(ExceptionControlNames), "" + ExtensionMethods.GetName() + "(" + StandardVariables.Activity + ")", activityLogSB);
                }
                // This EndIf and the If at the top of the security block are both guarded by
                // HasSecurityEnabled, so they are always emitted together.
                activityLogSB.AppendLine("EndIf");
            }
            #endregion

            // Without security, the result is the action code from sb followed by one extra line
            // break.
            return activityLogSB.ToString();
        }

        #endregion
        #region Method Generation

        /// <summary>
        /// Returns false for every method definition, whatever the argument.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Returns null for every method definition, so no parameter text is supplied.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        #endregion
    }
}

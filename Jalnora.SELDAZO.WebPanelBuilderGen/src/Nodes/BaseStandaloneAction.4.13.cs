/*
 * Generates the script text for a standalone action's main event from its design-time settings.
 * GenerateMainMethodContentForAction picks a shape by where the action sits. For an action inside
 * a grid's actions, it first checks row selection: none, exactly one, or several rows. Otherwise
 * it runs the user event straight away. On each path a conditional confirm shows the confirm
 * dialog through AppendDisplayConfirmDialogCode instead of running the event. The finished body is
 * then wrapped in an authorization check when security is enabled, with grid-specific lines asked
 * from the parent BaseGridNode and confirm names from the root WebFormNode.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Common;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares the controls, methods and variables the action contributes, each by a key and a
    /// name template built from {InternalName}; the key UserSub is the one passed to GetMethodName
    /// below when a confirmation is required.
    /// </summary>
    [ControlDef("ActionControl", ControlType_Enum.CWW, ControlVisibilityType_Enum.Public, "{InternalName}", true)]

    [MethodDef("UserSub", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]

    [MethodDef("SetRowPosition", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]

    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
        #region helper methods -------------------------

        #region Generate Main

        /// <summary>
        /// Returns the main-event body as script text, built in two passes: sb collects the
        /// selection and confirm logic, then sbActivity wraps it in the security block. Nesting
        /// depends on If, Else and EndIf lines being emitted in matching order, so any branch added
        /// here must close each If it opens, sometimes in lines emitted after the branch itself.
        /// </summary>
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sb = new StringBuilder();

            // The root WebFormNode owns the shared confirm variables (ConfirmMessage,
            // ConfirmationRequired, ConfirmationSubId) and the confirm dialog control, so every
            // confirm path names them through this node rather than through the grid.
            WebFormNode webformNode = GetInstance().RootNode as WebFormNode;

            // Row-selection checks apply only to an action placed among a grid's actions; any
            // other placement falls through to the plain path further down.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();

                // The grid type is read once; for WithoutBaseTable grids, several paths that stop
                // before the user event or hand it to the dialog emit Reload = False for the grid.
                Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode.GridType_Enum baseGridNodeGridType = gridNode.GetGridType();

                ////Generate Main
                switch (this.EffectiveRowSelection())
                {
                    // No row has to be selected, so the only gate is the optional conditional
                    // confirm. A row selection matching none of the three cases in this switch
                    // adds nothing to sb.
                    case RowSelectionEnum.None:
                        // Conditional confirm: the message is stored and RequiredConfirm is called
                        // to decide. If a confirmation is required, the user event is not run
                        // here; instead the UserSub name is stored in ConfirmationSubId and the
                        // dialog is shown. When no confirmation is required, the Else branch runs
                        // the user event directly. The same pattern repeats in the other cases
                        // below.
                        if (Confirm == ConfirmTypeEnum.Conditional)
                        {
                            sb.AppendSpaceLine($"&{webformNode.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                            sb.AppendSpaceLine($"Do {this.GetMethodName("RequiredConfirm")}");
                            sb.AppendSpaceLine($"If &{webformNode.GetVariableName("ConfirmationRequired")} = True");
                            {
                                sb.AppendSpaceLine($"&{webformNode.GetVariableName("ConfirmationSubId")} = !\"{this.GetMethodName("UserSub")}\"");
                                if (baseGridNodeGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                                {
                                    sb.AppendSpaceLine($"&{gridNode.GetVariableName("Reload")} = False");
                                }
                                if (NeedSetRowPositionSubrutine)
                                {
                                    gridNode.AppendSetRowPositionCode(sb);
                                }
                                this.AppendDisplayConfirmDialogCode(sb, webformNode);
                            }
                            sb.AppendSpaceLine("Else");
                            {
                                this.DoUserEvent(sb);
                            }
                            sb.AppendSpaceLine("EndIf");
                        }
                        else
                        {
                            this.DoUserEvent(sb);
                        }

                        break;

                    // Exactly one row must be selected. Both sub-branches below leave an If open
                    // whose Else and EndIf are emitted after them, so the shared Else further down
                    // handles the single-row case for either selection style.
                    case RowSelectionEnum.Single:
                        // Checkbox selection: the loop counts checked lines in SelectedRows. A
                        // count of 0 gives the no-selection message, and inside the Else a nested
                        // If gives the too-many message. For example, with two checked lines
                        // SelectedRows is 2 and the nested If fires; with one, control reaches the
                        // shared Else below.
                        if (gridNode.IsSelectionByCheckbox())
                        {
                            sb.AppendSpaceLine($"&{gridNode.GetVariableName("SelectedRows")} = 0");
                            sb.AppendSpaceLine($"For Each Line in {gridNode.GetControlName("Grid")}");
                            {
                                sb.AppendSpaceLine($"If &{gridNode.GetVariableName("ItemSelected")}");
                                {
                                    sb.AppendSpaceLine($"&{gridNode.GetVariableName("SelectedRows")}+=1");
                                }
                                sb.AppendSpaceLine("EndIf");
                            }
                            sb.AppendSpaceLine("EndFor");
                            sb.AppendSpaceLine($"If &{gridNode.GetVariableName("SelectedRows")} = 0");
                            {
                                sb.AppendSpaceLine($"msg(\"{ErrorNoSelectLineMessage}\")");
                            }
                            sb.AppendSpaceLine("Else");
                            {
                                sb.AppendSpaceLine($"If &{gridNode.GetVariableName("SelectedRows")} > 1");
                                {
                                    sb.AppendSpaceLine($"msg(\"{ErrorSelectMoreThanOneLineMessage}\")");
                                }
                            }
                        }
                        else
                        {
                            // Iterator selection: after a reset, the first GetNextMultirowItem
                            // shows whether any row is selected and a second shows whether there
                            // is another. With one selected row the first call leaves
                            // MultiRowHasNext True and the second leaves it False, so control
                            // reaches the shared Else. With two rows the second call also leaves
                            // it True and the too-many message is shown.
                            sb.AppendSpaceLine($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
                            sb.AppendSpaceLine($"Do {gridNode.GetMethodName("GetNextMultirowItem")}");
                            sb.AppendSpaceLine($"If &{gridNode.GetVariableName("MultiRowHasNext")} = False");
                            {
                                if (baseGridNodeGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                                {
                                    sb.AppendSpaceLine($"&{gridNode.GetVariableName("Reload")} = False");
                                }
                                sb.AppendSpaceLine($"msg(\"{ErrorNoSelectLineMessage}\")");
                            }
                            sb.AppendSpaceLine("Else");
                            {
                                sb.AppendSpaceLine($"Do {gridNode.GetMethodName("GetNextMultirowItem")}");
                                sb.AppendSpaceLine($"If &{gridNode.GetVariableName("MultiRowHasNext")} = True");
                                {
                                    if (baseGridNodeGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                                    {
                                        sb.AppendSpaceLine($"&{gridNode.GetVariableName("Reload")} = False");
                                    }
                                    sb.AppendSpaceLine($"msg(\"{ErrorSelectMoreThanOneLineMessage}\")");
                                }
                            }
                        }

                        // This Else pairs with the innermost open If (SelectedRows > 1 or the
                        // second MultiRowHasNext check), so it is reached only when exactly one
                        // row is selected.
                        sb.AppendSpaceLine($"Else");
                        {
                            if (Confirm == ConfirmTypeEnum.Conditional)
                            {
                                sb.AppendSpaceLine($"&{webformNode.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                                sb.AppendSpaceLine($"Do {this.GetMethodName("RequiredConfirm")}");
                                sb.AppendSpaceLine($"If &{webformNode.GetVariableName("ConfirmationRequired")} = True");
                                {
                                    sb.AppendSpaceLine($"&{webformNode.GetVariableName("ConfirmationSubId")} = !\"{this.GetMethodName("UserSub")}\"");
                                    if (baseGridNodeGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                                    {
                                        sb.AppendSpaceLine($"&{gridNode.GetVariableName("Reload")} = False");
                                    }
                                    if (NeedSetRowPositionSubrutine)
                                    {
                                        gridNode.AppendSetRowPositionCode(sb);
                                    }
                                    this.AppendDisplayConfirmDialogCode(sb, webformNode);
                                }
                                sb.AppendSpaceLine("Else");
                                {
                                    // For non-checkbox grids the count check advanced the iterator
                                    // twice, so it is reset again before the user event; the
                                    // checkbox path never moved it.
                                    if (!gridNode.IsSelectionByCheckbox())
                                    {
                                        sb.AppendSpaceLine($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
                                    }
                                    this.DoUserEvent(sb);
                                }
                                sb.AppendSpaceLine("EndIf");
                            }
                            else
                            {
                                if (!gridNode.IsSelectionByCheckbox())
                                {
                                    sb.AppendSpaceLine($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
                                }
                                this.DoUserEvent(sb);
                            }
                        }
                        // These two EndIf lines close, in order, the inner too-many check and the
                        // outer no-selection check opened by either sub-branch above.
                        sb.AppendSpaceLine("EndIf");
                        sb.AppendSpaceLine("EndIf");

                        break;

                    // Any number of selected rows from one up is accepted; only an empty selection
                    // is rejected.
                    case RowSelectionEnum.Multiple:
                        if (gridNode.IsSelectionByCheckbox())
                        {
                            // For checkbox grids the selected-rows code for RowSelectionScope is
                            // added first. Then the iterator is reset and probed once: if it
                            // yields nothing the no-selection message is shown, otherwise the
                            // confirm or the user event follows.
                            AppendSelectedRowsCode(sb, gridNode, RowSelectionScope);
                        }
                        sb.AppendSpaceLine($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
                        sb.AppendSpaceLine($"Do {gridNode.GetMethodName("GetNextMultirowItem")}");
                        sb.AppendSpaceLine($"If &{gridNode.GetVariableName("MultiRowHasNext")} = False");
                        {
                            if (baseGridNodeGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                sb.AppendSpaceLine($"&{gridNode.GetVariableName("Reload")} = False");
                            }
                            sb.AppendSpaceLine($"msg(\"{ErrorNoSelectLineMessage}\")");
                        }
                        sb.AppendSpaceLine($"Else");
                        {
                            if (Confirm == ConfirmTypeEnum.Conditional)
                            {
                                sb.AppendSpaceLine($"&{webformNode.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                                sb.AppendSpaceLine($"Do {this.GetMethodName("RequiredConfirm")}");
                                sb.AppendSpaceLine($"If &{webformNode.GetVariableName("ConfirmationRequired")} = True");
                                {
                                    sb.AppendSpaceLine($"&{webformNode.GetVariableName("ConfirmationSubId")} = !\"{this.GetMethodName("UserSub")}\"");
                                    if (baseGridNodeGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                                    {
                                        sb.AppendSpaceLine($"&{gridNode.GetVariableName("Reload")} = False");
                                    }
                                    if (NeedSetRowPositionSubrutine)
                                    {
                                        gridNode.AppendSetRowPositionCode(sb);
                                    }
                                    this.AppendDisplayConfirmDialogCode(sb, webformNode);
                                }
                                sb.AppendSpaceLine("Else");
                                {
                                    this.DoUserEvent(sb);
                                }
                                sb.AppendSpaceLine("EndIf");
                            }
                            else
                            {
                                this.DoUserEvent(sb);
                            }
                        }
                        sb.AppendSpaceLine($"EndIf");
                        break;
                }
            }
            else
            {
                // Outside a grid's actions there is no selection check, only the same conditional
                // confirm used in the grid cases.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    sb.AppendSpaceLine($"&{webformNode.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                    sb.AppendSpaceLine($"Do {this.GetMethodName("RequiredConfirm")}");
                    sb.AppendSpaceLine($"If &{webformNode.GetVariableName("ConfirmationRequired")} = True");
                    {
                        sb.AppendSpaceLine($"&{webformNode.GetVariableName("ConfirmationSubId")} = !\"{this.GetMethodName("UserSub")}\"");
                        // The parent grid is looked up here but used only when
                        // IsInitializedInLoadEvent holds; only then are its Reload flag and row
                        // position code added.
                        BaseGridNode parentGridNode = GetParent<BaseGridNode>();
                        if (IsInitializedInLoadEvent())
                        {
                            Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode.GridType_Enum parentGridType = parentGridNode.GetGridType();
                            if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                sb.AppendSpaceLine($"&{parentGridNode.GetVariableName("Reload")} = False");
                            }
                            if (NeedSetRowPositionSubrutine)
                            {
                                parentGridNode.AppendSetRowPositionCode(sb);
                            }
                        }
                        this.AppendDisplayConfirmDialogCode(sb, webformNode);
                    }
                    sb.AppendSpaceLine("Else");
                    {
                        this.DoUserEvent(sb);
                    }
                    sb.AppendLine("EndIf");
                }
                else
                {
                    this.DoUserEvent(sb);
                }
            }

            // sbActivity holds the final output. sb is copied into it after the optional
            // authorization opening, so the authorized branch holds the whole body.
            StringBuilder sbActivity = new StringBuilder();

            // With security on, an Activity object is filled with the entity, transaction,
            // activity type, program name and standard activity type, and the body is guarded by
            // K2BIsAuthorizedActivity on that object.
            if (HasSecurityEnabled)
            {
                sbActivity.AppendSpaceLine($"{StandardVariables.Activity.ToStringWithAmpersand()} = new()");
                sbActivity.AppendSpaceLine($"{StandardVariables.Activity.ToStringWithAmpersand()}.EntityName = !\"{EntityName}\"");
                sbActivity.AppendSpaceLine($"{StandardVariables.Activity.ToStringWithAmpersand()}.TransactionName = !\"{TransactionName}\"");
                sbActivity.AppendSpaceLine($"{StandardVariables.Activity.ToStringWithAmpersand()}.UserActivityType = !\"{ActivityName}\"");
                sbActivity.AppendSpaceLine($"{StandardVariables.Activity.ToStringWithAmpersand()}.PgmName = &PgmName");
                sbActivity.AppendSpaceLine($"{StandardVariables.Activity.ToStringWithAmpersand()}.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
                sbActivity.AppendSpaceLine($"If K2BIsAuthorizedActivity({StandardVariables.Activity.ToStringWithAmpersand()})");
            }

            sbActivity.AppendSpaceLine(sb.ToString());

            // The If opened above is closed here, and both blocks test HasSecurityEnabled, so an
            // If is emitted only when its EndIf is too. When ActivityLogValue is Yes, an Else
            // branch is added first and the log-activity helper appends its code to sbActivity for
            // the case where the activity is not authorized.
            if (HasSecurityEnabled)
            {
                if (ActivityLogValue == ActivityLogValue.Yes)
                {
                    sbActivity.AppendSpaceLine("Else");
                    DisplayConfirmDialogHelper.AppendLogActivityIfNecessary(
                        ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems,
                        GetViewByAddress(), $"{GetActivityClassName()}({StandardVariables.Activity.ToStringWithAmpersand()})", sbActivity);
                }
                sbActivity.AppendSpaceLine("EndIf");
            }

            return sbActivity.ToString();
        }

        #endregion Generate Main

        #endregion helper methods "-------------------------

        #region Required confirm -------------------------

        /// <summary>
        /// Shows the web form's confirm dialog control. Its ConfirmMessage property is filled from
        /// the ConfirmMessage variable only when the form's confirm dialog type is
        /// ConditionalConfirmDialog, while Visible = True is emitted in every case. Callers emit
        /// this after storing the sub name, so it ends the confirm-required branch.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.GetConfirmDialogType() == WebFormGenerators_Enum.ConditionalConfirmDialog)
            {
                sb.AppendSpaceLine($"{webformNode.GetControlName("ConditionalConfirmDialog")}.ConfirmMessage = &{webformNode.GetVariableName("ConfirmMessage")}");
            }
            sb.AppendSpaceLine($"{webformNode.GetControlName("ConditionalConfirmDialog")}.Visible = True");
        }

        #endregion Required confirm "-------------------------
    }
}

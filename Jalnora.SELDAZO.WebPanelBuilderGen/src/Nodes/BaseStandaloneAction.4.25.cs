/*
 * Builds, as text in the designer's target language, the event body that a standalone action runs.
 * GenerateMainMethodContentForAction picks its path from where the node sits. Inside a grid's
 * actions node it first emits row-selection checks chosen by EffectiveRowSelection; anywhere else
 * it emits only the optional confirmation and the DoUserEvent call. Conditional confirmation wraps
 * DoUserEvent using the enclosing web form's confirm variables, and AppendDisplayConfirmDialogCode
 * emits the statements that show the dialog. When security is enabled, the finished body is
 * wrapped in an authorization check, with an optional activity-log branch for the unauthorized
 * case.
 */
using System;
using System.Text;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.Commands;
using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Errors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;

using NodesModule = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Activity"), ControlDef("ActionControl", ControlType_Enum.StdActionControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
    {
        /// <summary>
        /// Builds the body in two passes: sbEvent holds the selection and confirmation logic, then
        /// sbSecurity optionally wraps that text in an authorization If. Every If, Else and EndIf
        /// is appended as a separate statement, so each branch below must close exactly the blocks
        /// it opens.
        /// </summary>
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sbEvent = new StringBuilder();
            WebFormNode webform;
            BaseGridNode GridNode;
            BaseGridNode.GridType_Enum GridType;
            BaseGridNode BT_Grid;
            BaseGridNode.GridType_Enum BT_GridType;
            // The web form ancestor supplies the shared ConfirmMessage, ConfirmationRequired,
            // ConfirmationSubId and dialog variables used by every conditional-confirm path and by
            // AppendDisplayConfirmDialogCode.
            webform = base.GetFirstAncestorOfType<WebFormNode>() as WebFormNode;
            //Acciones dentro de la grilla
            if (this.InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
            {
                // This branch runs only when InsideActionsNode is set and a BaseGridNode parent
                // exists. GridType later decides whether the grid's Reload variable is set to
                // False before a message or dialog.
                GridNode = base.GetParent<BaseGridNode>();
                GridType = GridNode.GetGridType();
                // Only None, Multiple and Single are handled; any other value appends nothing
                // here, so only the security wrapper, if enabled, would be emitted.
                switch (this.EffectiveRowSelection())
                {
                    case RowSelectionEnum.None:
                        // The conditional-confirm sequence stores ConfirmMessage in the form
                        // variable and runs the RequiredConfirm subroutine. If
                        // ConfirmationRequired then comes back True, it records the UserSub name
                        // and shows the dialog; otherwise it runs the user event at once.
                        if (this.Confirm == ConfirmTypeEnum.Conditional)
                        {
                            sbEvent.Append("&" + webform.ConfirmMessage.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = " + this.ConfirmMessage);
                            sbEvent.Append("Do " + this.RequiredConfirm.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0"));
                            sbEvent.Append("If &" + webform.ConfirmationRequired.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = True");
                            // The UserSub name is stored as a literal string in ConfirmationSubId,
                            // so the pending action can be identified after the dialog closes.
                            sbEvent.Append("&" + webform.ConfirmationSubId.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = !\"" + this.UserSub.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + "\"");
                            // Reload = False is emitted only for the two WithoutBaseTable grid
                            // types; grids with a base table never get this assignment anywhere in
                            // this method.
                            if (GridType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableWithNewAndDeleteButtons)
                            {
                                sbEvent.Append("&" + GridNode.Reload.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = False");
                            }
                            if (this.NeedSetRowPositionSubrutine)
                            {
                                GridNode.AppendSetRowPositionCode(sbEvent);
                            }
                            // The dialog is shown only in the ConfirmationRequired branch; the
                            // Else below runs the user event directly, and EndIf closes the If
                            // opened three statements earlier.
                            AppendDisplayConfirmDialogCode(sbEvent, webform);
                            sbEvent.Append("Else");
                            DoUserEvent(sbEvent);
                            sbEvent.Append("EndIf");
                        }
                        else
                        {
                            DoUserEvent(sbEvent);
                        }
                        break;
                    case RowSelectionEnum.Multiple:
                        // For Multiple, row-scope code is prepended only when the grid has a
                        // selection variable; the iterator check that follows is emitted either
                        // way.
                        if (HasSelectionVariable(GridNode))
                        {
                            AppendRowSelectionScopeCode(sbEvent, GridNode, this.RowSelectionScope);
                        }
                        // The iterator is reset and one item is fetched; if MultiRowHasNext is
                        // then False, the generated code treats it as no row selected and shows
                        // ErrorNoSelectLineMessage.
                        sbEvent.Append(string.Format("Do {0}", GridNode.ResetMultirowIterator()));
                        sbEvent.Append(string.Format("Do {0}", GridNode.GetNextMultirowItem()));
                        sbEvent.Append(string.Format("If &{0} = False", GridNode.MultiRowHasNext.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0")));
                        if (GridType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableWithNewAndDeleteButtons)
                        {
                            sbEvent.Append("&" + GridNode.Reload.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = False");
                        }
                        sbEvent.Append("msg(\"" + this.ErrorNoSelectLineMessage + "\")");//Show error not selection 
                        sbEvent.Append("Else");
                        if (this.Confirm == ConfirmTypeEnum.Conditional)
                        {
                            sbEvent.Append("&" + webform.ConfirmMessage.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = " + this.ConfirmMessage);
                            sbEvent.Append("Do " + this.RequiredConfirm.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0"));
                            sbEvent.Append("If &" + webform.ConfirmationRequired.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = True");
                            sbEvent.Append("&" + webform.ConfirmationSubId.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = !\"" + this.UserSub.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + "\"");
                            if (GridType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableWithNewAndDeleteButtons)
                            {
                                sbEvent.Append("&" + GridNode.Reload.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = False");
                            }
                            if (this.NeedSetRowPositionSubrutine)
                            {
                                GridNode.AppendSetRowPositionCode(sbEvent);
                            }
                            AppendDisplayConfirmDialogCode(sbEvent, webform);
                            sbEvent.Append("Else");
                            // The reset is issued again before the user event because the
                            // emptiness check above already fetched one item from the iterator.
                            sbEvent.Append(string.Format("Do {0}", GridNode.ResetMultirowIterator()));
                            DoUserEvent(sbEvent);
                            sbEvent.Append("EndIf");
                        }
                        else
                        {
                            sbEvent.Append(string.Format("Do {0}", GridNode.ResetMultirowIterator()));
                            DoUserEvent(sbEvent);
                        }
                        // Closes the If MultiRowHasNext = False opened before the error message,
                        // so the confirm or user-event code runs only when at least one row was
                        // found.
                        sbEvent.Append("EndIf");
                        break;
                    case RowSelectionEnum.Single:
                        // With a selection variable, the generated code counts marked lines in the
                        // grid. For example, three lines with two marked give SelectedRows = 2,
                        // which fails the > 1 check and shows ErrorSelectMoreThanOneLineMessage;
                        // exactly one marked line falls through to the Else below.
                        if (HasSelectionVariable(GridNode))
                        {
                            sbEvent.Append("&" + GridNode.SelectedRows.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = 0");
                            sbEvent.Append(string.Format("For Each Line in {0}", GridNode.Grid.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0")));
                            sbEvent.Append("If &" + GridNode.ItemSelected.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0"));
                            sbEvent.Append("&" + GridNode.SelectedRows.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + "+=1");
                            sbEvent.Append("EndIf");
                            sbEvent.Append("EndFor");
                            sbEvent.Append("If &" + GridNode.SelectedRows.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = 0");
                            sbEvent.Append("msg(\"" + this.ErrorNoSelectLineMessage + "\")");//Show error not selection 
                            sbEvent.Append("Else");
                            sbEvent.Append("If &" + GridNode.SelectedRows.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " > 1");
                            sbEvent.Append("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");//Show error more than one line
                        }
                        else
                        {
                            // Without a selection variable, two fetches decide the count. If the
                            // first fetch leaves no next item, the error is no selection; if a
                            // second fetch still finds one, the error is more than one row.
                            sbEvent.Append(string.Format("Do {0}", GridNode.ResetMultirowIterator()));
                            sbEvent.Append(string.Format("Do {0}", GridNode.GetNextMultirowItem()));
                            sbEvent.Append("If &" + GridNode.MultiRowHasNext.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = False");
                            if (GridType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableWithNewAndDeleteButtons)
                            {
                                sbEvent.Append("&" + GridNode.Reload.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = False");
                            }
                            sbEvent.Append("msg(\"" + this.ErrorNoSelectLineMessage + "\")");//Show error not selection 
                            sbEvent.Append("Else");
                            sbEvent.Append(string.Format("Do {0}", GridNode.GetNextMultirowItem()));
                            sbEvent.Append("If &" + GridNode.MultiRowHasNext.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = True");
                            if (GridType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableWithNewAndDeleteButtons)
                            {
                                sbEvent.Append("&" + GridNode.Reload.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = False");
                            }
                            sbEvent.Append("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");//Show error more than one line
                        }
                        // This Else belongs to the inner If (SelectedRows > 1 or MultiRowHasNext =
                        // True) opened in whichever branch ran, so only an exactly-one selection
                        // reaches the confirm or user-event code.
                        sbEvent.Append("Else");
                        if (this.Confirm == ConfirmTypeEnum.Conditional)
                        {
                            sbEvent.Append("&" + webform.ConfirmMessage.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = " + this.ConfirmMessage);
                            sbEvent.Append("Do " + this.RequiredConfirm.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0"));
                            sbEvent.Append("If &" + webform.ConfirmationRequired.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = True");
                            sbEvent.Append("&" + webform.ConfirmationSubId.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = !\"" + this.UserSub.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + "\"");
                            if (GridType == BaseGridNode.GridType_Enum.WithoutBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableWithNewAndDeleteButtons)
                            {
                                sbEvent.Append("&" + GridNode.Reload.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = False");
                            }
                            if (this.NeedSetRowPositionSubrutine)
                            {
                                GridNode.AppendSetRowPositionCode(sbEvent);
                            }
                            AppendDisplayConfirmDialogCode(sbEvent, webform);
                            sbEvent.Append("Else");
                            // The iterator is reset only when there is no selection variable,
                            // because only that path consumed iterator items during the checks.
                            if (!HasSelectionVariable(GridNode))
                            {
                                sbEvent.Append(string.Format("Do {0}", GridNode.ResetMultirowIterator()));
                            }
                            DoUserEvent(sbEvent);
                            sbEvent.Append("EndIf");
                        }
                        else
                        {
                            if (!HasSelectionVariable(GridNode))
                            {
                                sbEvent.Append(string.Format("Do {0}", GridNode.ResetMultirowIterator()));
                            }
                            DoUserEvent(sbEvent);
                        }
                        // The first EndIf closes the inner more-than-one check and the second
                        // closes the outer no-selection check; both branches above open exactly
                        // these two blocks.
                        sbEvent.Append("EndIf");
                        sbEvent.Append("EndIf");
                        break;
                }
            }
            else
            {
                // Outside grid actions, only conditional confirmation can surround the user event;
                // no row-selection checks are emitted.
                if (this.Confirm == ConfirmTypeEnum.Conditional)
                {
                    sbEvent.Append("&" + webform.ConfirmMessage.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = " + this.ConfirmMessage);
                    sbEvent.Append("Do " + this.RequiredConfirm.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0"));
                    sbEvent.Append("If &" + webform.ConfirmationRequired.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = True");
                    sbEvent.Append("&" + webform.ConfirmationSubId.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + " = !\"" + this.UserSub.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0") + "\"");
                    // The parent grid is read only on the conditional path and used only when the
                    // node sits inside a grid's columns node. There it adds the Reload reset and
                    // the row-position code before the dialog.
                    BT_Grid = GetParent<BaseGridNode>();
                    if (this.InsideGridColumnsNode)
                    {
                        BT_GridType = BT_Grid.GetGridType();
                        if (BT_GridType == BaseGridNode.GridType_Enum.WithoutBaseTable || BT_GridType == BaseGridNode.GridType_Enum.WithoutBaseTableWithNewAndDeleteButtons)
                        {
                            sbEvent.Append(string.Format("&{0} = False", BT_Grid.Reload.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0")));
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            BT_Grid.AppendSetRowPositionCode(sbEvent);
                        }
                    }
                    AppendDisplayConfirmDialogCode(sbEvent, webform);
                    sbEvent.Append("Else");
                    DoUserEvent(sbEvent);
                    sbEvent.Append("EndIf");
                }
                else
                {
                    DoUserEvent(sbEvent);
                }
            }

            // The security wrapper is assembled around the already finished event text, so all
            // branch logic above ends up inside the authorization If.
            StringBuilder sbSecurity = new StringBuilder();
            if (this.HasSecurityEnabled)
            {
                // The Activity object is created, and its entity, transaction, activity type,
                // program name and standard activity type are filled in before the authorization
                // check reads it.
                sbSecurity.Append(string.Format("{0} = new()", StandardVariables.Activity.ToString()));
                sbSecurity.Append(string.Format("{0}.EntityName = !\"{1}\"", StandardVariables.Activity.ToString(), this.EntityName));
                sbSecurity.Append(string.Format("{0}.TransactionName = !\"{1}\"", StandardVariables.Activity.ToString(), this.TransactionName));
                sbSecurity.Append(string.Format("{0}.UserActivityType = !\"{1}\"", StandardVariables.Activity.ToString(), this.ActivityName));
                sbSecurity.Append(string.Format("{0}.PgmName = &PgmName", StandardVariables.Activity.ToString()));
                sbSecurity.Append(string.Format("{0}.StandardActivityType = SELDAZOStandardActivityType.{1}", StandardVariables.Activity.ToString(), this.StandardActivityType));
                // This If stays open across the appended event body and is closed by the EndIf
                // emitted in the second HasSecurityEnabled block.
                sbSecurity.Append("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity.ToString() + ")");
            }
            sbSecurity.Append(sbEvent.ToString());
            if (this.HasSecurityEnabled)
            {
                // An unauthorized Else branch is emitted only for CallProcessWithDefaultChange;
                // with any other ActivityLogValue, an unauthorized call simply skips the event
                // body.
                if (this.ActivityLogValue == ActivityLogValue.CallProcessWithDefaultChange)
                {
                    sbSecurity.Append("Else");
                    // The last string argument combines ActivityName with the Activity variable
                    // name; for an ActivityName of Delete it becomes Delete(followed by that
                    // variable name in parentheses).
                    BuildActivityLogCode(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.RequiredConfirm, string.Format("{0}({1})", this.ActivityName, StandardVariables.Activity.ToString()), sbSecurity);
                }
                sbSecurity.Append("EndIf");
            }
            return sbSecurity.ToString();
        }

        /// <summary>
        /// Emits the dialog display only for Always or Conditional confirmation; any other Confirm
        /// value appends nothing. In this method it is reached only from conditional-confirm paths.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            switch (this.Confirm)
            {
                case ConfirmTypeEnum.Always:
                case ConfirmTypeEnum.Conditional:
                    // For every generator except WWBI11, the dialog's ConfirmMessage is first
                    // copied from the form's confirm message variable; the Visible = True line is
                    // emitted for all generators.
                    if (webformNode.GetWebFormGenerator() != WebFormGenerators_Enum.WWBI11)
                        sb.Append("&" + webformNode.ConditionalConfirmDialog.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC) + ".ConfirmMessage = &" + webformNode.ConfirmMessage.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC, "0"));
                    sb.Append("&" + webformNode.ConditionalConfirmDialog.UseFormat(this.ObjPrefixModel, TargetLanguage_Enum.InDesigner, ObjectDesigner.NamingFormat_Enum.SC) + ".Visible = True");
                    break;
            }
        }
        /// <summary>
        /// Returns null for every method definition passed in, whatever its name or type.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

    }
}

/*
 * Builds, as text, the body of a standalone action's main event, picking statements by where the
 * node sits: among a grid's actions, elsewhere inside a grid, or outside any grid. Lines go into
 * one StringBuilder in order, so the emitted If, Else and EndIf keywords must nest the way the
 * helper methods expect. Those helpers append dialog code, confirm warnings, the user event call
 * and row-position code into the same builder. Activity-log setup statements are gathered in a
 * second builder and handed to ActivityLogHelper.WriteActivityLog. Form-level variable names come
 * from the enclosing WebFormNode and grid variable names from the enclosing BaseGridNode.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Methods and variables generated per stand alone action
  [MethodDef("Event", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
  [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
  [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
  [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
  [ControlDef("ActionControl", ControlType_Enum.ControlLabel, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
  [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
  [VariableDef("Activity")]
  [MethodDef("ClickEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
  public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
  {
  #region Main method generation methods

    /// <summary>
    /// Returns the generated statements as one string, one statement per line. The text depends on
    /// RequiredConfirm, Confirm, Security, UserSub, the effective row selection and the node's
    /// ancestors.
    /// </summary>
    internal string GenerateMainMethodContentForAction()
    {
      StringBuilder sb = new StringBuilder();
      // Form reached through KBObject's ancestors; the null-conditional yields null when KBObject
      // is null. It supplies the confirmation variable names used throughout.
      WebFormNode formNode = KBObject?.GetParent<WebFormNode>();               
      StringBuilder methodLogContents = new StringBuilder();
      if (this.IsInsideParentType<BaseGridNode>())
      {
        BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
        BaseGridNode.GridType_Enum gridType = parentGrid.GetGridType();
        // Actions in the grid's actions node check how many rows are selected; other actions
        // inside a grid only get the dialog code, optionally behind an authorization check.
        if (InsideActionsNode)
        {
          // The required-confirm subroutine call is emitted ahead of the refresh code and dialog
          // code, in every branch.
          if (RequiredConfirm)
            sb.AppendLine("Do " + RequiredConfirmSUBName);
          if (this.IsControlRefreshAutoCodeGenerationNecessary)
          {
            sb.AppendLine($"{GetAutomaticCodeForSetControlRefresh()}");
          }
          AppendDisplayConfirmDialogCode(sb, formNode);
          // Stores the user subroutine name in the form's confirmation variable; with
          // UserSubSubName "Foo" the line reads &<ConfirmationSubId> = !"Foo".
          if (UserSub)
            sb.AppendLine("&" + formNode.ConfirmationSubId + " = !\"" + UserSubSubName + "\"");

          // Activity setup lines go into methodLogContents, not sb; each property with an empty
          // name or a None type is left unassigned.
          methodLogContents.AppendLine(StandardVariables.Activity + " = new()");
          if (StandardActivityType != StandardActivityTypeValues.None)
            methodLogContents.AppendLine(string.Format("{0}.StandardActivityType = SELDAZOStandardActivityType.{1}", StandardVariables.Activity, StandardActivityType));
          if (ActivityName.Length > 0)
            methodLogContents.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + ActivityName + "\"");
          if (TransactionName.Length > 0)
            methodLogContents.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + TransactionName + "\"");
          if (EntityName.Length > 0)
            methodLogContents.AppendLine(StandardVariables.Activity +  ".EntityName = !\"" + EntityName + "\"");

          // Nothing is logged when the value is Never; the call text pairs the KB object name with
          // the activity variable, so a name Orders gives Orders(<Activity>).
          if (ActivityLogValue != ActivityLogValue.Never)
            ActivityLogHelper.WriteActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetDistributedOperationsVariablesContext(), $"{KBObject.Name}({StandardVariables.Activity})", methodLogContents);

          // Multiple and Single have their own shapes; every other value falls to default.
          switch (EffectiveRowSelection())
          {
            case RowSelectionEnum.Multiple:
              {
                // Opens an If on zero selected rows; each sub-branch below adds its own Else and
                // EndIf lines to close it.
                sb.AppendLine("If " + GetOnSelectedFullName(parentGrid) + " = 0");
                // Conditional confirm sets ConfirmationRequired to True, then to False, and shows
                // the dialog only when it is True, otherwise running the per-row events.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                  sb.AppendLine("Else");
                  sb.AppendLine("&" + formNode.ConfirmationRequired + " = True");
                  AppendConfirmWarning(sb);
                  DoUserEvent(sb);
                  sb.AppendLine("Else");
                  sb.AppendLine("&" + formNode.ConfirmationRequired + " = False");
                  sb.AppendLine("If &" + formNode.ConfirmationRequired + " = True");
                  sb.AppendLine("&" + formNode.ConfirmMessage + " = " + ConfirmMessage);
                  AppendDisplayConfirmDialogCode(sb, formNode);
                  sb.AppendLine("Else");
                  GenerateMultipleEventsForAction(sb, parentGrid, gridType);
                  sb.AppendLine("EndIf");
                }
                else if (RequiredConfirm)
                {
                  // Required confirm puts the message in the form variable before appending the
                  // dialog code, then the per-row events follow the Else.
                  sb.AppendLine("&" + formNode.ConfirmMessage + " = " + ConfirmMessage);
                  AppendDisplayConfirmDialogCode(sb, formNode);
                  sb.AppendLine("Else");
                  GenerateMultipleEventsForAction(sb, parentGrid, gridType);
                  AppendConfirmWarning(sb);
                  DoUserEvent(sb);
                  sb.AppendLine("Else");
                  sb.AppendLine("LanviRaMsg(\" " + ErrorNoSelectLineMessage + " \", LanviRaMessageType.Info)");
                  sb.AppendLine("EndIf");
                }
                else
                {
                  GenerateMultipleEventsForAction(sb, parentGrid, gridType);
                  AppendConfirmWarning(sb);
                  DoUserEvent(sb);
                  sb.AppendLine("Else");
                  // Without confirmation, the per-row events and user event run, and the Else part
                  // shows the no-selection message.
                  sb.AppendLine("LanviRaMsg(\"" + ErrorNoSelectLineMessage + "\", LanviRaMessageType.Info)");
                  sb.AppendLine("EndIf");
                }
                break;
              }
            case RowSelectionEnum.Single:
              {
                // More than one selected row is rejected with an info message; with zero or one
                // row selected, the Else part runs and first sets the grid's Reload to False.
                sb.AppendLine("If " + GetOnSelectedFullName(parentGrid) + " > 1");
                sb.AppendLine("LanviRaMsg(\"" + ErrorSelectMoreThanOneLineMessage + "\", LanviRaMessageType.Info)");
                sb.AppendLine("Else");
                sb.AppendLine("&" + parentGrid.Reload + " = False");
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                  AppendConditionalConfirm(sb, formNode);
                  sb.AppendLine("Else");
                  AppendConfirmWarning(sb);
                  DoUserEvent(sb);
                }
                else if (RequiredConfirm)
                {
                  sb.AppendLine("&" + formNode.ConfirmMessage + " = " + ConfirmMessage);
                  AppendDisplayConfirmDialogCode(sb, formNode);
                }
                else
                {
                  AppendConfirmWarning(sb);
                  DoUserEvent(sb);
                }
                // Closes the If opened by the selection-count test, whichever confirm branch ran.
                sb.AppendLine("EndIf");
                break;
              }
            default:
              {
                // With no row selection rule, ConfirmationRequired is set to True up front when a
                // confirm is required.
                if (RequiredConfirm)
                  sb.AppendLine("&" + formNode.ConfirmationRequired + " = True");

                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                  AppendConditionalConfirm(sb, formNode);
                }
                else if (RequiredConfirm)
                {
                  sb.AppendLine("&" + formNode.ConfirmMessage + " = " + ConfirmMessage);
                  AppendDisplayConfirmDialogCode(sb, formNode);
                }
                else
                {
                  // The multi-row iterator reset is emitted before the user event and again after
                  // the row-position part.
                  parentGrid.AppendResetMultirowIterator(sb);
                  AppendConfirmWarning(sb);
                  DoUserEvent(sb);
                  sb.AppendLine("Else");
                  // Row-position code is emitted under an If on the grid's MultiRowHasNext being
                  // True, using RowSelectionScope.
                  if (NeedSetRowPositionSubrutine)
                  {
                    sb.AppendLine("If &" + parentGrid.MultiRowHasNext + " = True");
                    RowSelectionUtils.AppendSetRowPosition(sb, parentGrid, RowSelectionScope);
                  }

                  sb.AppendLine("&" + formNode.ConfirmationRequired + " = False");
                  sb.AppendLine("EndIf");
                  parentGrid.AppendResetMultirowIterator(sb);
                  sb.AppendLine("Else");
                  DoUserEvent(sb);
                }
                break;
              }
          }
        }
        else
        {
          if (RequiredConfirm)
            sb.AppendLine("Do " + RequiredConfirmSUBName);
          if (this.IsControlRefreshAutoCodeGenerationNecessary)
          {
            sb.AppendLine($"{GetAutomaticCodeForSetControlRefresh()}");
          }
          // With Security, the message and dialog are emitted under a SELDAZOIsAuthorizedActivity
          // test; the Else part sets the grid's Reload to False and resets its iterator.
          if (Security)
          {
            sb.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity + ") " );
            sb.AppendLine($"{GetAutomaticCodeForSetControlRefresh()}");
            sb.AppendLine("&" + formNode.ConfirmMessage + " = " + ConfirmMessage);
            AppendDisplayConfirmDialogCode(sb, formNode);
            sb.AppendLine("Else");
            sb.AppendLine("&" + parentGrid.Reload + " = False");
            parentGrid.AppendResetMultirowIterator(sb);
            sb.AppendLine("EndIf");
          }
          else
          {
            AppendDisplayConfirmDialogCode(sb, formNode);
          }
        }
      }
      else
      {
        // Outside a grid, NeedSetRowPositionSubrutine wraps all following output in If
        // ConfirmationRequired = True, closed by the EndIf emitted near the end.
        if (NeedSetRowPositionSubrutine)
        {
          sb.AppendLine("If &" + formNode.ConfirmationRequired + " = True");
        }

        if (RequiredConfirm)
          sb.AppendLine("Do " + RequiredConfirmSUBName);
        if (this.IsControlRefreshAutoCodeGenerationNecessary)
        {
          sb.AppendLine($"{GetAutomaticCodeForSetControlRefresh()}");
        }
        // Found through this node's own ancestors, unlike formNode, which is found through
        // KBObject; it is used only in the Security branch.
        WebFormNode parentWebForm = this.GetParent<WebFormNode>();
        // Only actions initialized in the load event can get the authorization check; all others
        // just append the dialog code.
        if (IsInitializedInLoadEvent())
        {
          if (Security)
          {
            sb.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity + ") " );
            sb.AppendLine($"{GetAutomaticCodeForSetControlRefresh()}");
            sb.AppendLine("&" + parentWebForm.ConfirmMessage + " = " + ConfirmMessage);
            AppendDisplayConfirmDialogCode(sb, parentWebForm);
            sb.AppendLine("Else");
            sb.AppendLine("&" + parentWebForm.Reload + " = False");
            sb.AppendLine("EndIf");
          }
          else
          {
            AppendDisplayConfirmDialogCode(sb, formNode);
          }
        }
        else
        {
          AppendDisplayConfirmDialogCode(sb, formNode);
        }

        // Appends the dialog code a second time before the EndIf that closes the wrapper opened
        // above.
        if (NeedSetRowPositionSubrutine)
        {
          AppendDisplayConfirmDialogCode(sb, formNode);
          sb.AppendLine("EndIf");
        }

      }
      return sb.ToString();
    }
  #endregion
  }
    #endregion
}

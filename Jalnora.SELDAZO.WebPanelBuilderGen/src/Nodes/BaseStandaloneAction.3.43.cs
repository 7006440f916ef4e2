/*
 * Builds, as text, the body of the main event that a standalone action node adds to a generated
 * web panel. GenerateMainMethodContentForAction first picks a body shape. For an action in a
 * grid's actions node, the user event is wrapped in row-selection checks, which differ for no
 * selection, multiple selection and single selection. Anywhere else, only an optional conditional
 * confirmation is added. When security is enabled, that body is then placed inside an
 * authorization check built on the Activity variable, with optional logging code in the Else
 * branch. The two interface methods below return fixed values.
 */
#region Usings

using System;
using System.Runtime.CompilerServices;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Base;
using System.Text;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Returns the generated event body as one string. It is built in two StringBuilders:
        /// subMethod holds the selection and confirmation logic, and activityCode wraps it in the
        /// security If, whose opening lines must come before the body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder subMethod = new StringBuilder();
            // The confirmation variables and the TableConditionalConfirm control are taken from
            // the form's root node, not from this action node.
            WebFormNode webForm = DesignerPart.RootNode as WebFormNode;

            // Row-selection handling applies only when both conditions hold. An action in a grid
            // column goes to the confirmation branch further down instead.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = grid.GetGridType();
                // For these two grid types, every branch that shows a message or the confirm table
                // first sets the grid's Reload variable to False. Other grid types skip that line.
                bool reloadGrid = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable;

                // EffectiveRowSelection is checked against None, Multiple and Single in turn. Any
                // other value leaves subMethod empty.
                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    // Conditional confirmation sets ConfirmMessage and calls RequiredConfirm. If
                    // confirmation is required, it stores the UserSub name and shows the confirm
                    // table; otherwise the user event runs directly in the Else branch.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        subMethod.Append($"\r\n\t&{webForm.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                        subMethod.Append($"\r\n\tDo {GetMethodName("RequiredConfirm")}");
                        subMethod.Append($"\r\n\tIf &{webForm.GetVariableName("ConfirmationRequired")} = True");
                        subMethod.Append($"\r\n\t\t&{webForm.GetVariableName("ConfirmationSubId")} = !\"{GetMethodName("UserSub")}\"");

                        if (reloadGrid)
                        {
                            subMethod.Append($"\r\n\t\t&{grid.GetVariableName("Reload")} = False");
                        }

                        // The grid writes its own row-position code into the same builder, inside
                        // the confirmation-required branch.
                        if (NeedSetRowPositionSubrutine)
                        {
                            grid.GenerateSetRowPosition(subMethod);
                        }

                        subMethod.Append($"\r\n\t\t{webForm.GetControlName("TableConditionalConfirm")}.Visible=True");
                        // AppendLine ends the Else line with a break, so the text from DoUserEvent
                        // starts on its own line.
                        subMethod.AppendLine("\r\n\tElse");
                        DoUserEvent(subMethod);
                        subMethod.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(subMethod);
                    }
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    // With line selection, the scope code is emitted before the iterator is reset,
                    // so the scope is applied before selected rows are probed.
                    if (grid.UsesLineSelection)
                    {
                        AppendSelectionScopeCode(subMethod, grid, RowSelectionScope);
                    }

                    // The iterator is reset and then advanced once to test for a selection.
                    // Example: with 0 rows selected, MultiRowHasNext is False and the no-line
                    // message appears; with 1 or more, control goes to Else.
                    subMethod.Append($"Do {grid.GetMethodName("ResetMultirowIterator")}");

                    //Check If While Rows are selected
                    subMethod.Append($"\r\nDo {grid.GetMethodName("GetNextMultirowItem")}");
                    subMethod.Append($"\r\nIf &{grid.GetVariableName("MultiRowHasNext")} = False");

                    if (reloadGrid)
                    {
                        subMethod.Append($"\r\n\t&{grid.GetVariableName("Reload")} = False");
                    }

                    subMethod.Append($"\r\n\tmsg(\"{ErrorNoSelectLineMessage}\")");
                    subMethod.AppendLine("\r\nElse");

                    // Same confirmation pattern as the None case, nested one level deeper inside
                    // the Else for a non-empty selection.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        subMethod.Append($"\r\n\t&{webForm.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                        subMethod.Append($"\r\n\tDo {GetMethodName("RequiredConfirm")}");
                        subMethod.Append($"\r\n\tIf &{webForm.GetVariableName("ConfirmationRequired")} = True");
                        subMethod.Append($"\r\n\t\t&{webForm.GetVariableName("ConfirmationSubId")} = !\"{GetMethodName("UserSub")}\"");

                        if (reloadGrid)
                        {
                            subMethod.Append($"\r\n\t\t&{grid.GetVariableName("Reload")} = False");
                        }

                        if (NeedSetRowPositionSubrutine)
                        {
                            grid.GenerateSetRowPosition(subMethod);
                        }

                        subMethod.Append($"\r\n\t\t{webForm.GetControlName("TableConditionalConfirm")}.Visible=True");
                        subMethod.AppendLine("\r\n\tElse");
                        // The iterator is reset again because the probing GetNextMultirowItem call
                        // above has already advanced it. The user event therefore starts from the
                        // iterator's initial state.
                        subMethod.AppendLine($"Do {grid.GetMethodName("ResetMultirowIterator")}");
                        DoUserEvent(subMethod);
                        subMethod.Append("\r\n\tEndIf");
                    }
                    else
                    {
                        subMethod.AppendLine($"Do {grid.GetMethodName("ResetMultirowIterator")}");
                        DoUserEvent(subMethod);
                    }

                    // Closes the If that tested for an empty selection.
                    subMethod.Append("\r\nEndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    // With line selection, selected lines are counted in a For Each Line loop.
                    // Example: 2 checked rows give SelectedRows = 2, so the more-than-one message
                    // appears; 0 rows give the no-line message.
                    if (grid.UsesLineSelection)
                    {
                        subMethod.AppendLine($"&{grid.GetVariableName("SelectedRows")} = 0");
                        subMethod.AppendLine($"For Each Line in {grid.GetControlName("Grid")}");
                        subMethod.AppendLine($"If &{grid.GetVariableName("ItemSelected")}");
                        subMethod.AppendLine($"&{grid.GetVariableName("SelectedRows")}+=1");
                        subMethod.AppendLine("EndIf");
                        subMethod.AppendLine("EndFor");
                        subMethod.AppendLine($"If &{grid.GetVariableName("SelectedRows")} = 0");
                        subMethod.AppendLine($"msg(\"{ErrorNoSelectLineMessage}\")");
                        subMethod.AppendLine("Else");
                        subMethod.AppendLine($"If &{grid.GetVariableName("SelectedRows")} > 1");
                        // Leaves two If blocks open, the count-is-zero test and the more-than-one
                        // test. The shared Else and the two EndIf lines after this if/else close
                        // them for both variants.
                        subMethod.AppendLine($"msg(\"{ErrorSelectMoreThanOneLineMessage}\")");
                    }
                    else
                    {
                        // Without line selection, two GetNextMultirowItem calls stand in for a
                        // count. The first proves at least one row is selected, the second proves
                        // a second one exists. Example: exactly one selected row gives True, then
                        // False, which reaches the shared Else.
                        subMethod.Append($"\r\nDo {grid.GetMethodName("ResetMultirowIterator")}");

                        //Check If While Rows are selected
                        subMethod.Append($"\r\nDo {grid.GetMethodName("GetNextMultirowItem")}");
                        subMethod.Append($"\r\nIf &{grid.GetVariableName("MultiRowHasNext")} = False");

                        if (reloadGrid)
                        {
                            subMethod.Append($"\r\n\t&{grid.GetVariableName("Reload")} = False");
                        }

                        subMethod.Append($"\r\n\tmsg(\"{ErrorNoSelectLineMessage}\")");
                        subMethod.Append("\r\nElse");
                        subMethod.Append($"\r\n\tDo {grid.GetMethodName("GetNextMultirowItem")}");
                        subMethod.Append($"\r\n\tIf &{grid.GetVariableName("MultiRowHasNext")} = True");

                        if (reloadGrid)
                        {
                            subMethod.Append($"\r\n\t\t&{grid.GetVariableName("Reload")} = False");
                        }

                        subMethod.Append($"\r\n\t\tmsg(\"{ErrorSelectMoreThanOneLineMessage}\")");
                    }

                    // This Else belongs to the innermost If in either variant (more than one row
                    // selected), so the code after it runs only when exactly one row is selected.
                    subMethod.AppendLine("\r\n\tElse");

                    // Same confirmation pattern, nested one more level inside the single-row
                    // branch.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        subMethod.Append($"\r\n\t\t&{webForm.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                        subMethod.Append($"\r\n\t\tDo {GetMethodName("RequiredConfirm")}");
                        subMethod.Append($"\r\n\t\tIf &{webForm.GetVariableName("ConfirmationRequired")} = True");
                        subMethod.Append($"\r\n\t\t\t&{webForm.GetVariableName("ConfirmationSubId")} = !\"{GetMethodName("UserSub")}\"");

                        if (reloadGrid)
                        {
                            subMethod.Append($"\r\n\t\t&{grid.GetVariableName("Reload")} = False");
                        }

                        if (NeedSetRowPositionSubrutine)
                        {
                            grid.GenerateSetRowPosition(subMethod);
                        }

                        subMethod.Append($"\r\n\t\t\t{webForm.GetControlName("TableConditionalConfirm")}.Visible=True");
                        subMethod.AppendLine("\r\n\t\tElse");

                        // With line selection the multirow iterator is never advanced, so no reset
                        // is emitted before the user event.
                        if (!grid.UsesLineSelection)
                        {
                            subMethod.AppendLine($"Do {grid.GetMethodName("ResetMultirowIterator")}");
                        }

                        DoUserEvent(subMethod);
                        subMethod.Append("\r\n\t\tEndIf");
                    }
                    else
                    {
                        if (!grid.UsesLineSelection)
                        {
                            subMethod.AppendLine($"Do {grid.GetMethodName("ResetMultirowIterator")}");
                        }

                        DoUserEvent(subMethod);
                    }

                    // These two EndIf lines close the more-than-one test and the no-selection
                    // test, in that order.
                    subMethod.Append("\r\n\tEndIf");
                    subMethod.Append("\r\nEndIf");
                }
            }
            else if (Confirm == ConfirmTypeEnum.Conditional)
            {
                subMethod.Append($"&{webForm.GetVariableName("ConfirmMessage")} = {ConfirmMessage}");
                subMethod.Append($"\r\nDo {GetMethodName("RequiredConfirm")}");
                subMethod.Append($"\r\nIf &{webForm.GetVariableName("ConfirmationRequired")} = True");
                subMethod.Append($"\r\n\t&{webForm.GetVariableName("ConfirmationSubId")} = !\"{GetMethodName("UserSub")}\"");

                // The parent grid is looked up here but used only when the action sits in a grid
                // column, where Reload and row-position code are needed.
                BaseGridNode parentGrid = GetParent<BaseGridNode>();

                if (InsideGridColumnsNode)
                {
                    BaseGridNode.GridType_Enum parentGridType = parentGrid.GetGridType();

                    // Uses the same grid-type rule as reloadGrid above: only these two types get
                    // the Reload = False line.
                    if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        subMethod.Append($"\r\n\t&{parentGrid.GetVariableName("Reload")} = False");
                    }

                    if (NeedSetRowPositionSubrutine)
                    {
                        parentGrid.GenerateSetRowPosition(subMethod);
                    }
                }

                subMethod.Append($"\r\n\t{webForm.GetControlName("TableConditionalConfirm")}.Visible=True");
                subMethod.AppendLine("\r\nElse");
                DoUserEvent(subMethod);
                subMethod.Append("\r\nEndIf");
            }
            else
            {
                // No grid action bar and no conditional confirmation: the body is just the user
                // event.
                DoUserEvent(subMethod);
            }

            StringBuilder activityCode = new StringBuilder();

            // With security enabled, a new Activity value is created and filled with the entity,
            // transaction, activity type, program name and standard activity type. The body is
            // then opened under an authorization If on that value.
            if (HasSecurityEnabled)
            {
                activityCode.AppendLine($"{MethodsGenerationHelper.GetExpressionFor(StandardVariables.Activity)} = new()");
                activityCode.AppendLine($"{MethodsGenerationHelper.GetExpressionFor(StandardVariables.Activity)}.EntityName = !\"{EntityName}\"");
                activityCode.AppendLine($"{MethodsGenerationHelper.GetExpressionFor(StandardVariables.Activity)}.TransactionName = !\"{TransactionName}\"");
                activityCode.AppendLine($"{MethodsGenerationHelper.GetExpressionFor(StandardVariables.Activity)}.UserActivityType = !\"{ActivityName}\"");
                activityCode.AppendLine($"{MethodsGenerationHelper.GetExpressionFor(StandardVariables.Activity)}.PgmName = &PgmName");
                activityCode.AppendLine($"{MethodsGenerationHelper.GetExpressionFor(StandardVariables.Activity)}.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
                activityCode.AppendLine($"If K2BIsAuthorizedActivity({MethodsGenerationHelper.GetExpressionFor(StandardVariables.Activity)})");
            }

            // The body is appended whole with AppendLine, so the Else or EndIf that follows always
            // starts on a new line.
            activityCode.AppendLine(subMethod.ToString());

            if (HasSecurityEnabled)
            {
                // Logging code goes in the Else of the authorization check, so it runs when the
                // activity is not authorized. It is emitted only when ActivityLogValue is Enabled.
                if (ActivityLogValue == ActivityLogValue.Enabled)
                {
                    activityCode.AppendLine("Else");
                    GenerateActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, $"K2BCommonProceduresActivityLogger.LogActivity({MethodsGenerationHelper.GetExpressionFor(StandardVariables.Activity)})", activityCode);
                }

                // Closes the authorization If opened above. When security is off, the returned
                // text is the body plus one trailing line break.
                activityCode.AppendLine("EndIf");
            }

            return activityCode.ToString();
        }

        /// <summary>
        /// Returns null for every method definition passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
    }
}

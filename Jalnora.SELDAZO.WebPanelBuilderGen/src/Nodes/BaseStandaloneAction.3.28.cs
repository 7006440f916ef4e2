/*
 * Builds the source text for an action's main event body and returns it as one string. The
 * class-level attributes declare the subroutines, events, variables and control the action
 * contributes, each with a name template built from {InternalName}.
 * GenerateMainMethodContentForAction picks a layout from where the action sits: in a grid's
 * actions node, by the effective row selection mode; elsewhere, as a plain call. It then
 * optionally wraps the call in a conditional confirmation and, when security is enabled, in an
 * authorization check. The two interface methods return null and false for every method
 * definition.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The names given here, such as "UserSub", are what the GetMethod, GetVariable and GetControl
    /// lookups below pass in. "UserSub" is the subroutine whose name is stored so that a confirmed
    /// action can run later.
    /// </summary>
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
    {
        /// <summary>
        /// Appends generated statements to sb, then copies sb into sbActivity so the optional
        /// security wrapper can surround the whole body. Every confirmation branch dereferences
        /// wfNode, so those paths need the direct parent to be a WebFormNode.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sb = new StringBuilder();
            WebFormNode wfNode = this.Parent as WebFormNode;

            // Grid-specific code is emitted only when both conditions hold. An action in a grid's
            // columns node falls to the final else branch instead.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = grid.DataSource;

                // With no row selection, the generated code runs the action without checking grid
                // rows.
                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    // Conditional confirmation sets the message and calls RequiredConfirm. If
                    // confirmation is required, it stores the UserSub name in ConfirmationSubId
                    // and shows the confirmation table instead of running the action. Otherwise
                    // the else branch calls the user event at once. ConfirmMessage is inserted
                    // unquoted, so it must already be an expression in the target language.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendFormat("\r\n\t&{0} = {1}", wfNode.GetVariable("ConfirmMessage"), ConfirmMessage);
                        sb.AppendFormat("\r\n\tDo {0}", GetMethod("RequiredConfirm"));
                        sb.AppendFormat("\r\n\tIf &{0} = True", wfNode.GetVariable("ConfirmationRequired"));
                        sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", wfNode.GetVariable("ConfirmationSubId"), GetMethod("UserSub"));

                        // Grids of type WithoutBaseTable or Collection get Reload set to False
                        // whenever the action pauses for confirmation or a selection message.
                        // Every branch below repeats this check.
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Collection)
                            sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariable("Reload"));

                        if (NeedSetRowPositionSubrutine)
                            GenerateSetRowPosition(grid, sb);

                        sb.AppendFormat("\r\n\t\t{0}.Visible=True", wfNode.GetControl("TableConditionalConfirm"));
                        sb.AppendLine("\r\n\tElse");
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
                    // Multiple selection first emits the scope handling, but only for multi-row
                    // nodes. It then resets the grid iterator and fetches one item. If none is
                    // available, it shows ErrorNoSelectLineMessage and stops.
                    if (IsInsideMultiRowNode(grid))
                        GenerateRowSelectionScope(sb, grid, RowSelectionScope);

                    sb.AppendFormat("Do {0}", grid.GetMethod("ResetMultirowIterator"));
                    sb.AppendFormat("\r\nDo {0}", grid.GetMethod("GetNextMultirowItem"));
                    sb.AppendFormat("\r\nIf &{0} = False", grid.GetVariable("MultiRowHasNext"));

                    if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Collection)
                        sb.AppendFormat("\r\n\t&{0} = False", grid.GetVariable("Reload"));

                    sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                    sb.AppendLine("\r\nElse");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendFormat("\r\n\t&{0} = {1}", wfNode.GetVariable("ConfirmMessage"), ConfirmMessage);
                        sb.AppendFormat("\r\n\tDo {0}", GetMethod("RequiredConfirm"));
                        sb.AppendFormat("\r\n\tIf &{0} = True", wfNode.GetVariable("ConfirmationRequired"));
                        sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", wfNode.GetVariable("ConfirmationSubId"), GetMethod("UserSub"));

                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Collection)
                            sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariable("Reload"));

                        if (NeedSetRowPositionSubrutine)
                            GenerateSetRowPosition(grid, sb);

                        sb.AppendFormat("\r\n\t\t{0}.Visible=True", wfNode.GetControl("TableConditionalConfirm"));
                        sb.AppendLine("\r\n\tElse");
                        // GetNextMultirowItem has already advanced the iterator, so it is reset
                        // again before the user event. This lets the user code start from the
                        // first selected row.
                        sb.AppendLine("Do " + grid.GetMethod("ResetMultirowIterator"));
                        DoUserEvent(sb);
                        sb.Append("\r\n\tEndIf");
                    }
                    else
                    {
                        sb.AppendLine("Do " + grid.GetMethod("ResetMultirowIterator"));
                        DoUserEvent(sb);
                    }

                    // Closes the "MultiRowHasNext = False" If that was opened before the
                    // confirmation block.
                    sb.Append("\r\nEndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    // In a multi-row node, selection is counted by looping over the grid lines. A
                    // count of 0 shows the no-selection message, and a count above 1 shows the
                    // more-than-one message. These two Ifs are left open and are closed by the
                    // shared Else and EndIf lines below.
                    if (IsInsideMultiRowNode(grid))
                    {
                        sb.AppendLine("&" + grid.GetVariable("SelectedRows") + " = 0");
                        sb.AppendLine("For Each Line in " + grid.GetControl("Grid"));
                        sb.AppendLine("If &" + grid.GetVariable("ItemSelected"));
                        sb.AppendLine("&" + grid.GetVariable("SelectedRows") + "+=1");
                        sb.AppendLine("EndIf");
                        sb.AppendLine("EndFor");
                        sb.AppendLine("If &" + grid.GetVariable("SelectedRows") + " = 0");
                        sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        sb.AppendLine("Else");
                        sb.AppendLine("If &" + grid.GetVariable("SelectedRows") + " > 1");
                        sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Otherwise the iterator is read up to twice. With exactly one selected
                        // row, the first fetch sets MultiRowHasNext to True and the second sets it
                        // to False. That reaches the Else emitted after this block and runs the
                        // action. With two rows, the second fetch is True and the more-than-one
                        // message is shown.
                        sb.AppendFormat("\r\nDo {0}", grid.GetMethod("ResetMultirowIterator"));
                        sb.AppendFormat("\r\nDo {0}", grid.GetMethod("GetNextMultirowItem"));
                        sb.AppendFormat("\r\nIf &{0} = False", grid.GetVariable("MultiRowHasNext"));

                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Collection)
                            sb.AppendFormat("\r\n\t&{0} = False", grid.GetVariable("Reload"));

                        sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                        sb.Append("\r\nElse");
                        sb.AppendFormat("\r\n\tDo {0}", grid.GetMethod("GetNextMultirowItem"));
                        sb.AppendFormat("\r\n\tIf &{0} = True", grid.GetVariable("MultiRowHasNext"));

                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Collection)
                            sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariable("Reload"));

                        sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
                    }

                    sb.AppendLine("\r\n\tElse");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendFormat("\r\n\t\t&{0} = {1}", wfNode.GetVariable("ConfirmMessage"), ConfirmMessage);
                        sb.AppendFormat("\r\n\t\tDo {0}", GetMethod("RequiredConfirm"));
                        sb.AppendFormat("\r\n\t\tIf &{0} = True", wfNode.GetVariable("ConfirmationRequired"));
                        sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", wfNode.GetVariable("ConfirmationSubId"), GetMethod("UserSub"));

                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Collection)
                            sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariable("Reload"));

                        if (NeedSetRowPositionSubrutine)
                            GenerateSetRowPosition(grid, sb);

                        sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", wfNode.GetControl("TableConditionalConfirm"));
                        sb.AppendLine("\r\n\t\tElse");

                        // Only the iterator path consumed items and so needs a reset. The counting
                        // path never touched the iterator.
                        if (!IsInsideMultiRowNode(grid))
                            sb.AppendLine("Do " + grid.GetMethod("ResetMultirowIterator"));

                        DoUserEvent(sb);
                        sb.Append("\r\n\t\tEndIf");
                    }
                    else
                    {
                        if (!IsInsideMultiRowNode(grid))
                            sb.AppendLine("Do " + grid.GetMethod("ResetMultirowIterator"));

                        DoUserEvent(sb);
                    }

                    // These two EndIfs close the nested "too many rows" and "no rows" Ifs,
                    // whichever detection path opened them.
                    sb.Append("\r\n\tEndIf");
                    sb.Append("\r\nEndIf");
                }
            }
            else
            {
                // Outside a grid's actions node, the confirmation uses the same steps with
                // shallower indentation. The Reload reset and the row-position subroutine are
                // added only when the action is in a grid's columns node.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    sb.AppendFormat("&{0} = {1}", wfNode.GetVariable("ConfirmMessage"), ConfirmMessage);
                    sb.AppendFormat("\r\nDo {0}", GetMethod("RequiredConfirm"));
                    sb.AppendFormat("\r\nIf &{0} = True", wfNode.GetVariable("ConfirmationRequired"));
                    sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", wfNode.GetVariable("ConfirmationSubId"), GetMethod("UserSub"));

                    // parentGrid is used only inside the InsideGridColumnsNode block, so it is
                    // fetched before that check but read only when the action has a grid parent
                    // there.
                    BaseGridNode parentGrid = GetParent<BaseGridNode>();
                    if (InsideGridColumnsNode)
                    {
                        BaseGridNode.GridType_Enum parentGridType = parentGrid.DataSource;
                        if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Collection)
                            sb.AppendFormat("\r\n\t&{0} = False", parentGrid.GetVariable("Reload"));

                        if (NeedSetRowPositionSubrutine)
                            GenerateSetRowPosition(parentGrid, sb);
                    }

                    sb.AppendFormat("\r\n\t{0}.Visible=True", wfNode.GetControl("TableConditionalConfirm"));
                    sb.AppendLine("\r\nElse");
                    DoUserEvent(sb);
                    sb.Append("\r\nEndIf");
                }
                else
                {
                    DoUserEvent(sb);
                }
            }

            StringBuilder sbActivity = new StringBuilder();

            // With security enabled, an activity object is populated with the entity, transaction,
            // activity type, program name and standard activity type. The generated body is then
            // placed inside an If that tests authorization for that activity.
            if (HasSecurityEnabled)
            {
                sbActivity.AppendLine(StandardVariables.Activity.ToVariableName() + " = new()");
                sbActivity.AppendLine(StandardVariables.Activity.ToVariableName() + ".EntityName = !\"" + EntityName + "\"");
                sbActivity.AppendLine(StandardVariables.Activity.ToVariableName() + ".TransactionName = !\"" + TransactionName + "\"");
                sbActivity.AppendLine(StandardVariables.Activity.ToVariableName() + ".UserActivityType = !\"" + ActivityName + "\"");
                sbActivity.AppendLine(StandardVariables.Activity.ToVariableName() + ".PgmName = &PgmName");
                sbActivity.AppendLine(StandardVariables.Activity.ToVariableName() + ".StandardActivityType = K2BStandardActivityType." + StandardActivityType);
                sbActivity.AppendLine("If K2BIsAuthorizedActivity(" + StandardVariables.Activity.ToVariableName() + ")");
            }

            // The body built above is inserted between the authorization If and its closing lines.
            // Without security enabled, it is the whole result.
            sbActivity.AppendLine(sb.ToString());

            if (HasSecurityEnabled)
            {
                // An Else branch with the activity-log call is added only when ActivityLogValue is
                // ExecutedAction. For any other value, the If closes without an Else.
                if (ActivityLogValue == ActivityLogValue.ExecutedAction)
                {
                    sbActivity.AppendLine("Else");
                    GenerateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetLogValueString(), GetActivityLogCall() + "(" + StandardVariables.Activity.ToVariableName() + ")", sbActivity);
                }

                // This EndIf closes the authorization If on both paths.
                sbActivity.AppendLine("EndIf");
            }

            return sbActivity.ToString();
        }

        /// <summary>
        /// Returns null for every method definition it is given.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition it is given.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
    }
}

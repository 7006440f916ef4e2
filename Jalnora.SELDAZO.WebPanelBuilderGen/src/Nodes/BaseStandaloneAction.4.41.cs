/*
 * Generates the text of an action's main event, written in the target language of the panel being
 * built, and picks its shape from where the action sits. For an action in a grid's actions node,
 * the row-selection mode decides whether the code first checks that no rows, exactly one row or at
 * least one row is selected, using either the grid's selection column or its multirow iterator.
 * Every branch can add the same conditional confirmation step, which can hold back the user event
 * behind a confirmation table. When security is enabled, the finished body is wrapped in an
 * activity authorization check. The two remaining members return fixed values.
 */
using System.Runtime.CompilerServices;
using System.Text;

using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Base;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.MethodUDM, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
    [MethodDef("SetRowPosition", MethodType_Enum.MethodUDM, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
    [VariableDef("Activity")]
    public abstract partial class BaseStandaloneAction: NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Builds the action body in one buffer, then copies it into a second buffer that may add
        /// the security wrapper around it. Every If it emits is closed by a matching EndIf in the
        /// same branch, so the returned text is balanced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            // Holds the action body without the security wrapper.
            StringBuilder result = new StringBuilder();

            // The cast yields null if the root node is not a WebFormNode, and every confirmation
            // branch then dereferences it, so those branches require a WebFormNode root.
            WebFormNode WebPanel = Document.RootNode as WebFormNode;
            // Declared without a value because it is only assigned and read inside the
            // grid-actions branch.
            BaseGridNode.GridType_Enum gridType;
            BaseGridNode gridParent = null;

            // This branch runs only when the action is in an actions node and has a grid ancestor.
            // Otherwise the code falls to the plain branch further down, which still looks for a
            // grid when the action is in a grid's columns node.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                gridParent = GetParent<BaseGridNode>();
                gridType = gridParent.TypeOfGrid;

                // The effective row selection selects one of three layouts: None runs the event
                // with no row check, Multiple needs at least one selected row, and any other value
                // needs exactly one.
                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        // The conditional confirmation sets the message and calls the
                        // RequiredConfirm sub. If confirmation is required, it stores the UserSub
                        // name in ConfirmationSubId and shows the TableConditionalConfirm control
                        // instead of running the user event.
                        result.AppendFormat("\r\n\t&{0} = {1}", WebPanel.GetVariableName("ConfirmMessage"), ConfirmMessage);
                        result.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
                        result.AppendFormat("\r\n\tIf &{0} = True", WebPanel.GetVariableName("ConfirmationRequired"));
                        result.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", WebPanel.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
                        // Only grids of type WithoutBaseTable or WithBaseTable get their Reload
                        // variable set to False before the confirmation table is shown.
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            result.AppendFormat("\r\n\t\t&{0} = False", gridParent.GetVariableName("Reload"));
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridParent.AppendSetRowPosition(result);
                        }
                        result.AppendFormat("\r\n\t\t{0}.Visible=True", WebPanel.GetControlName("TableConditionalConfirm"));
                        result.AppendLine("\r\n\tElse");
                        // When no confirmation is required, the user event runs directly in the
                        // Else part.
                        DoUserEvent(result);
                        result.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(result);
                    }
                }
                else if (EffectiveRowSelection() != RowSelectionEnum.Multiple)
                {
                    // With a selection column, the generated loop counts checked lines into
                    // SelectedRows. For example, a count of 0 gives the no-selection message, 2
                    // gives the more-than-one message, and 1 reaches the Else emitted below. This
                    // path opens two Ifs, and both are closed at the end of this branch.
                    if (gridParent.HasSelectionColumn)
                    {
                        result.AppendLine("&" + gridParent.GetVariableName("SelectedRows") + " = 0");
                        result.AppendLine("For Each Line in " + gridParent.GetControlName("Grid"));
                        result.AppendLine("If &" + gridParent.GetVariableName("ItemSelected"));
                        result.AppendLine("&" + gridParent.GetVariableName("SelectedRows") + "+=1");
                        result.AppendLine("EndIf");
                        result.AppendLine("EndFor");
                        result.AppendLine("If &" + gridParent.GetVariableName("SelectedRows") + " = 0");
                        result.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        result.AppendLine("Else");
                        result.AppendLine("If &" + gridParent.GetVariableName("SelectedRows") + " > 1");
                        result.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Without a selection column, the iterator is reset and read once. If
                        // nothing came back, no row is selected. Otherwise it is read a second
                        // time, and a hit means a second row is selected. Exactly one selected row
                        // gives True then False and reaches the Else below.
                        result.AppendFormat("\r\nDo {0}", gridParent.GetMethodName("ResetMultirowIterator"));
                        result.AppendFormat("\r\nDo {0}", gridParent.GetMethodName("GetNextMultirowItem"));
                        result.AppendFormat("\r\nIf &{0} = False", gridParent.GetVariableName("MultiRowHasNext"));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            result.AppendFormat("\r\n\t&{0} = False", gridParent.GetVariableName("Reload"));
                        }
                        result.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                        result.Append("\r\nElse");
                        result.AppendFormat("\r\n\tDo {0}", gridParent.GetMethodName("GetNextMultirowItem"));
                        result.AppendFormat("\r\n\tIf &{0} = True", gridParent.GetVariableName("MultiRowHasNext"));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            result.AppendFormat("\r\n\t\t&{0} = False", gridParent.GetVariableName("Reload"));
                        }
                        result.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
                    }

                    // This Else belongs to the innermost open If from either path above, the
                    // more-than-one check, so the code after it runs only when exactly one row is
                    // selected.
                    result.AppendLine("\r\n\tElse");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        result.AppendFormat("\r\n\t\t&{0} = {1}", WebPanel.GetVariableName("ConfirmMessage"), ConfirmMessage);
                        result.AppendFormat("\r\n\t\tDo {0}", GetMethodName("RequiredConfirm"));
                        result.AppendFormat("\r\n\t\tIf &{0} = True", WebPanel.GetVariableName("ConfirmationRequired"));
                        result.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", WebPanel.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            result.AppendFormat("\r\n\t\t&{0} = False", gridParent.GetVariableName("Reload"));
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridParent.AppendSetRowPosition(result);
                        }
                        result.AppendFormat("\r\n\t\t\t{0}.Visible=True", WebPanel.GetControlName("TableConditionalConfirm"));
                        result.AppendLine("\r\n\t\tElse");
                        // The iterator check above has already consumed items, so it is reset
                        // before the user event runs. The selection-column path never used the
                        // iterator and skips the reset.
                        if (!gridParent.HasSelectionColumn)
                        {
                            result.AppendLine("Do " + gridParent.GetMethodName("ResetMultirowIterator"));
                        }
                        DoUserEvent(result);
                        result.Append("\r\n\t\tEndIf");
                    }
                    else
                    {
                        if (!gridParent.HasSelectionColumn)
                        {
                            result.AppendLine("Do " + gridParent.GetMethodName("ResetMultirowIterator"));
                        }
                        DoUserEvent(result);
                    }

                    // The two EndIfs close the more-than-one If and the outer no-selection If, in
                    // that order.
                    result.Append("\r\n\tEndIf");
                    result.Append("\r\nEndIf");
                }
                else
                {
                    // Only grids with a selection column get the selected-rows count step, which
                    // is given the action's RowSelectionScope. The iterator check that follows is
                    // emitted for both kinds of grid.
                    if (gridParent.HasSelectionColumn)
                    {
                        AppendSelectedRowsCount(result, gridParent, RowSelectionScope);
                    }
                    // A single read of the iterator decides the case: if nothing is returned, the
                    // no-selection message is shown, and any selected row reaches the Else. No
                    // upper limit is checked.
                    result.AppendFormat("Do {0}", gridParent.GetMethodName("ResetMultirowIterator"));
                    result.AppendFormat("\r\nDo {0}", gridParent.GetMethodName("GetNextMultirowItem"));
                    result.AppendFormat("\r\nIf &{0} = False", gridParent.GetVariableName("MultiRowHasNext"));
                    if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        result.AppendFormat("\r\n\t&{0} = False", gridParent.GetVariableName("Reload"));
                    }
                    result.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                    result.AppendLine("\r\nElse");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        result.AppendFormat("\r\n\t&{0} = {1}", WebPanel.GetVariableName("ConfirmMessage"), ConfirmMessage);
                        result.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
                        result.AppendFormat("\r\n\tIf &{0} = True", WebPanel.GetVariableName("ConfirmationRequired"));
                        result.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", WebPanel.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            result.AppendFormat("\r\n\t\t&{0} = False", gridParent.GetVariableName("Reload"));
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridParent.AppendSetRowPosition(result);
                        }
                        result.AppendFormat("\r\n\t\t{0}.Visible=True", WebPanel.GetControlName("TableConditionalConfirm"));
                        result.AppendLine("\r\n\tElse");
                        // The reset comes after the confirmation decision, so the iterator read by
                        // the check is rewound before the user event walks the selected rows.
                        result.AppendLine("Do " + gridParent.GetMethodName("ResetMultirowIterator"));
                        DoUserEvent(result);
                        result.Append("\r\n\tEndIf");
                    }
                    else
                    {
                        // Without confirmation, the iterator is also reset here, so the user event
                        // starts from the item already read by the check.
                        result.AppendLine("Do " + gridParent.GetMethodName("ResetMultirowIterator"));
                        DoUserEvent(result);
                    }

                    // Closes the single no-selection If opened for the Multiple layout.
                    result.Append("\r\nEndIf");
                }
            }
            else
            {
                // Outside a grid's actions node only the optional confirmation is generated. It
                // uses no row checks and no iterator.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    result.AppendFormat("&{0} = {1}", WebPanel.GetVariableName("ConfirmMessage"), ConfirmMessage);
                    result.AppendFormat("\r\nDo {0}", GetMethodName("RequiredConfirm"));
                    result.AppendFormat("\r\nIf &{0} = True", WebPanel.GetVariableName("ConfirmationRequired"));
                    result.AppendFormat("\r\n\t&{0} = !\"{1}\"", WebPanel.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));

                    // The grid ancestor found here is used only when the action is in a grid's
                    // columns node. There it gets the same Reload reset and row-position step as
                    // in the grid branch.
                    BaseGridNode columnGridParent = GetParent<BaseGridNode>();
                    if (InsideGridColumnsNode)
                    {
                        BaseGridNode.GridType_Enum columnGridType = columnGridParent.TypeOfGrid;
                        if (columnGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || columnGridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            result.AppendFormat("\r\n\t&{0} = False", columnGridParent.GetVariableName("Reload"));
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            columnGridParent.AppendSetRowPosition(result);
                        }
                    }

                    result.AppendFormat("\r\n\t{0}.Visible=True", WebPanel.GetControlName("TableConditionalConfirm"));
                    result.AppendLine("\r\nElse");
                    DoUserEvent(result);
                    result.Append("\r\nEndIf");
                }
                else
                {
                    DoUserEvent(result);
                }
            }

            // Second buffer that receives the body and, when security is enabled, the
            // authorization wrapper around it.
            StringBuilder evActivCode = new StringBuilder();

            if (HasSecurityEnabled)
            {
                // Fills the Activity variable with the entity, transaction, activity type, program
                // name and standard activity type, then opens an If on the authorization call so
                // the body runs only for an authorized activity.
                evActivCode.AppendLine(StandardVariables.Activity.GetName() + " = new()");
                evActivCode.AppendLine(StandardVariables.Activity.GetName() + ".EntityName = !\"" + EntityName + "\"");
                evActivCode.AppendLine(StandardVariables.Activity.GetName() + ".TransactionName = !\"" + TransactionName + "\"");
                evActivCode.AppendLine(StandardVariables.Activity.GetName() + ".UserActivityType = !\"" + ActivityName + "\"");
                evActivCode.AppendLine(StandardVariables.Activity.GetName() + ".PgmName = &PgmName");
                evActivCode.AppendLine(StandardVariables.Activity.GetName() + ".StandardActivityType = K2BStandardActivityType." + StandardActivityType);
                evActivCode.AppendLine("If K2BIsAuthorizedActivity(" + StandardVariables.Activity.GetName() + ")");
            }

            // The body goes inside the authorization If when security is on, and stands alone
            // otherwise.
            evActivCode.AppendLine(result.ToString());

            if (HasSecurityEnabled)
            {
                // An Else with an activity-log entry is added only when the log value is
                // Unauthorized. For any other log value the If closes with no Else.
                if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Unauthorized)
                {
                    evActivCode.AppendLine("Else");
                    // The log text is written straight into evActivCode, using the node name and
                    // the log event name called with the Activity variable.
                    ActivityLogHelper.AppendActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Name, GetActivityLogEventName() + "(" + StandardVariables.Activity.GetName() + ")", evActivCode);
                }
                // Closes the authorization If in every security-enabled case, whether or not the
                // Else was added.
                evActivCode.AppendLine("EndIf");
            }

            return evActivCode.ToString();
        }

        /// <summary>
        /// Returns null for every method definition it is given, so no parameter text comes from
        /// this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition, so no method on this node asks to keep user
        /// parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }

    }
}

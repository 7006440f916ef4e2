/*
 * Builds, as script text, the body of the main event of a standalone action node, assembled from
 * string fragments. When the action sits in the actions node of a grid, the effective row
 * selection mode picks the selection checks that come before the user event: none, at least one
 * row, or exactly one row. An optional conditional confirmation block can run at each of these
 * points, and DoUserEvent appends the call to the user's own code. The body is then wrapped in an
 * optional condition If and an optional security check. The two interface methods at the end
 * return fixed values.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;using Jalnora.SELDAZO.ObjectDesigner.Interop;using Jalnora.SELDAZO.ObjectDesigner.UDM;using System;using System.Collections.Generic;using System.Diagnostics;using System.Linq;using System.Reflection;using System.Runtime.CompilerServices;using System.Text;using Jalnora.SELDAZO.ObjectDesigner.UDM.Interfaces;using Jalnora.SELDAZO.CommonServices.DesignPatterns;using LanviRa.Utils;namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    [MethodDef("ClickEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [ControlDef("ActionControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction: NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// The body is built in stb first and only then copied into header. This order lets the
        /// condition and security If blocks, which are known only after the body, enclose it. Every
        /// If opened in header gets a matching EndIf before the text is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder stb = new StringBuilder();
            // The form node supplies the names of the shared confirmation variables and of the
            // confirm table used by every Conditional branch below.
            WebFormNode wfm = GetParent<WebFormNode>() as WebFormNode;

            // grid is assigned only inside the branches that use it: the grid-actions path and the
            // top-level Conditional path.
            BaseGridNode grid;

            // Grid-specific selection checks are emitted only when both tests hold. An action in a
            // grid's columns node, or one outside any grid, falls through to the plain confirm or
            // direct call below.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                grid = GetParent<BaseGridNode>();
                // Only grids reported as WithoutBaseTable get a Reload = False line before each
                // message and before showing the confirm table.
                BaseGridNode.GridType_Enum gridType = grid.VariableBaseTable();

                switch (EffectiveRowSelection())
                {
                    // No selection is required, so the only choice left is between the
                    // confirmation pattern and a direct call.
                    case RowSelectionEnum.None:
                        // The confirmation pattern does four things. It sets the form's message
                        // variable and calls this node's RequiredConfirm sub. If the form's
                        // ConfirmationRequired flag is True, it stores this node's UserSub name as
                        // a quoted literal in ConfirmationSubId and makes the confirm table
                        // visible. Otherwise it runs the user event at once.
                        if (Confirm == ConfirmTypeEnum.Conditional)
                        {
                            stb.AppendFormat("\r\n\t&{0} = {1}", wfm.GetPropertyValue("ConfirmMessage"), ConfirmMessage);
                            stb.AppendFormat("\r\n\tDo {0}", GetPropertyValue("RequiredConfirm"));
                            stb.AppendFormat("\r\n\tIf &{0} = True", wfm.GetPropertyValue("ConfirmationRequired"));
                            stb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", wfm.GetPropertyValue("ConfirmationSubId"), this.GetPropertyValue("UserSub"));
                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                stb.AppendFormat("\r\n\t\t&{0} = False", grid.GetPropertyValue("Reload"));
                            }
                            // The grid's own single-argument overload emits the row-position call.
                            // It goes inside the branch that requires confirmation.
                            if (NeedSetRowPositionSubrutine)
                            {
                                grid.CallSetRowPositionSubrutine(stb);
                            }
                            stb.AppendFormat("\r\n\t\t{0}.Visible=True", wfm.GetPropertyValue("TableConditionalConfirm"));
                            stb.AppendLine("\r\n\tElse");
                            DoUserEvent(stb);
                            stb.AppendLine("EndIf");
                        }
                        else
                        {
                            DoUserEvent(stb);
                        }
                        break;
                    // Multiple selection requires at least one selected row. The emitted code
                    // resets the multirow iterator and fetches one item. If none exists, it shows
                    // ErrorNoSelectLineMessage; otherwise it continues to the action.
                    case RowSelectionEnum.Multiple:
                        // For selection by line, this node's three-argument overload emits a
                        // row-position call scoped by RowSelectionScope before any iterator code.
                        if (grid.IsSelectionByLine)
                        {
                            CallSetRowPositionSubrutine(stb, grid, RowSelectionScope);
                        }
                        stb.AppendFormat("Do {0}", grid.GetPropertyValue("ResetMultirowIterator"));
                        stb.AppendFormat("\r\nDo {0}", grid.GetPropertyValue("GetNextMultirowItem"));
                        stb.AppendFormat("\r\nIf &{0} = False", grid.GetPropertyValue("MultiRowHasNext"));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            stb.AppendFormat("\r\n\t&{0} = False", grid.GetPropertyValue("Reload"));
                        }
                        stb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                        stb.AppendLine("\r\nElse");
                        if (Confirm == ConfirmTypeEnum.Conditional)
                        {
                            stb.AppendFormat("\r\n\t&{0} = {1}", wfm.GetPropertyValue("ConfirmMessage"), ConfirmMessage);
                            stb.AppendFormat("\r\n\tDo {0}", GetPropertyValue("RequiredConfirm"));
                            stb.AppendFormat("\r\n\tIf &{0} = True", wfm.GetPropertyValue("ConfirmationRequired"));
                            stb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", wfm.GetPropertyValue("ConfirmationSubId"), this.GetPropertyValue("UserSub"));
                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                stb.AppendFormat("\r\n\t\t&{0} = False", grid.GetPropertyValue("Reload"));
                            }
                            if (NeedSetRowPositionSubrutine)
                            {
                                grid.CallSetRowPositionSubrutine(stb);
                            }
                            stb.AppendFormat("\r\n\t\t{0}.Visible=True", wfm.GetPropertyValue("TableConditionalConfirm"));
                            stb.AppendLine("\r\n\tElse");
                            // The iterator is reset again here because one item was already
                            // consumed by the check above. The user event code therefore starts
                            // again from the first selected row.
                            stb.AppendLine("Do " + grid.GetPropertyValue("ResetMultirowIterator"));
                            DoUserEvent(stb);
                            stb.Append("\r\n\tEndIf");
                        }
                        else
                        {
                            stb.AppendLine("Do " + grid.GetPropertyValue("ResetMultirowIterator"));
                            DoUserEvent(stb);
                        }
                        stb.Append("\r\nEndIf");
                        break;
                    // Single selection requires exactly one selected row. Both variants leave two
                    // If blocks open, which the shared Else below and the two EndIf lines at the
                    // end of this case close. For example, with two rows selected by line the
                    // count is 2, so the code enters the Else of the zero test and shows the "more
                    // than one" message. With exactly one row it reaches the inner Else and runs
                    // the action.
                    case RowSelectionEnum.Single:
                        if (grid.IsSelectionByLine)
                        {
                            // Selection by line counts the rows by looping over the grid with For
                            // Each Line, adding one to SelectedRows for each row whose
                            // ItemSelected flag is set.
                            stb.AppendLine("&" + grid.GetPropertyValue("SelectedRows") + " = 0");
                            stb.AppendLine("For Each Line in " + grid.GetPropertyValue("Grid"));
                            stb.AppendLine("If &" + grid.GetPropertyValue("ItemSelected"));
                            stb.AppendLine("&" + grid.GetPropertyValue("SelectedRows") + "+=1");
                            stb.AppendLine("EndIf");
                            stb.AppendLine("EndFor");
                            stb.AppendLine("If &" + grid.GetPropertyValue("SelectedRows") + " = 0");
                            stb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                            stb.AppendLine("Else");
                            stb.AppendLine("If &" + grid.GetPropertyValue("SelectedRows") + " > 1");
                            stb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                        }
                        else
                        {
                            // The iterator variant detects one selection without counting. If a
                            // first fetch yields nothing, no row is selected. If a second fetch
                            // still has an item, more than one row is selected.
                            stb.AppendFormat("\r\nDo {0}", grid.GetPropertyValue("ResetMultirowIterator"));
                            stb.AppendFormat("\r\nDo {0}", grid.GetPropertyValue("GetNextMultirowItem"));
                            stb.AppendFormat("\r\nIf &{0} = False", grid.GetPropertyValue("MultiRowHasNext"));
                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                stb.AppendFormat("\r\n\t&{0} = False", grid.GetPropertyValue("Reload"));
                            }
                            stb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                            stb.Append("\r\nElse");
                            stb.AppendFormat("\r\n\tDo {0}", grid.GetPropertyValue("GetNextMultirowItem"));
                            stb.AppendFormat("\r\n\tIf &{0} = True", grid.GetPropertyValue("MultiRowHasNext"));
                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                stb.AppendFormat("\r\n\t\t&{0} = False", grid.GetPropertyValue("Reload"));
                            }
                            stb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
                        }
                        stb.AppendLine("\r\n\tElse");
                        if (Confirm == ConfirmTypeEnum.Conditional)
                        {
                            stb.AppendFormat("\r\n\t\t&{0} = {1}", wfm.GetPropertyValue("ConfirmMessage"), ConfirmMessage);
                            stb.AppendFormat("\r\n\t\tDo {0}", GetPropertyValue("RequiredConfirm"));
                            stb.AppendFormat("\r\n\t\tIf &{0} = True", wfm.GetPropertyValue("ConfirmationRequired"));
                            stb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", wfm.GetPropertyValue("ConfirmationSubId"), this.GetPropertyValue("UserSub"));
                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                stb.AppendFormat("\r\n\t\t&{0} = False", grid.GetPropertyValue("Reload"));
                            }
                            if (NeedSetRowPositionSubrutine)
                            {
                                grid.CallSetRowPositionSubrutine(stb);
                            }
                            stb.AppendFormat("\r\n\t\t\t{0}.Visible=True", wfm.GetPropertyValue("TableConditionalConfirm"));
                            stb.AppendLine("\r\n\t\tElse");
                            // Only the iterator variant resets the iterator before the user event,
                            // since the by-line variant never advanced it.
                            if (!grid.IsSelectionByLine)
                            {
                                stb.AppendLine("Do " + grid.GetPropertyValue("ResetMultirowIterator"));
                            }
                            DoUserEvent(stb);
                            stb.Append("\r\n\t\tEndIf");
                        }
                        else
                        {
                            if (!grid.IsSelectionByLine)
                            {
                                stb.AppendLine("Do " + grid.GetPropertyValue("ResetMultirowIterator"));
                            }
                            DoUserEvent(stb);
                        }
                        stb.Append("\r\n\tEndIf");
                        stb.Append("\r\nEndIf");
                        break;
                    // Any other selection value adds nothing to stb, so only the header wrappers
                    // and an empty body line reach the output.
                    default:
                        break;
                }
            }
            else if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // This is the same confirmation pattern at top level, without indentation. The
                // grid's Reload flag and row-position call are added only when the action is in a
                // grid columns node.
                stb.AppendFormat("&{0} = {1}", wfm.GetPropertyValue("ConfirmMessage"), ConfirmMessage);
                stb.AppendFormat("\r\nDo {0}", GetPropertyValue("RequiredConfirm"));
                stb.AppendFormat("\r\nIf &{0} = True", wfm.GetPropertyValue("ConfirmationRequired"));
                stb.AppendFormat("\r\n\t&{0} = !\"{1}\"", wfm.GetPropertyValue("ConfirmationSubId"), this.GetPropertyValue("UserSub"));
                // The grid lookup runs whether or not the node is in a grid columns node, but its
                // result is used only in that case.
                grid = GetParent<BaseGridNode>();
                if (InsideGridColumnsNode)
                {
                    BaseGridNode.GridType_Enum gridType = grid.VariableBaseTable();
                    if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        stb.AppendFormat("\r\n\t&{0} = False", grid.GetPropertyValue("Reload"));
                    }
                    if (NeedSetRowPositionSubrutine)
                    {
                        grid.CallSetRowPositionSubrutine(stb);
                    }
                }
                stb.AppendFormat("\r\n\t{0}.Visible=True", wfm.GetPropertyValue("TableConditionalConfirm"));
                stb.AppendLine("\r\nElse");
                DoUserEvent(stb);
                stb.Append("\r\nEndIf");
            }
            else
            {
                // With no grid-actions context and no conditional confirmation, the body is just
                // the user event call.
                DoUserEvent(stb);
            }

            StringBuilder header = new StringBuilder();

            // A null Condition, or one whose text is empty, skips the If and EndIf pair entirely.
            bool hasCondition = !(Condition is null) && !string.IsNullOrEmpty(Condition.ToString());

            // The security header fills the Activity variable with entity, transaction and
            // activity names, the program name and the standard activity type. It then opens an If
            // on the authorization check around everything that follows.
            if (HasSecurityEnabled)
            {
                header.AppendLine($"{StandardVariables.Activity} = new()");
                header.AppendLine($"{StandardVariables.Activity}.EntityName = !\"{EntityName}\"");
                header.AppendLine($"{StandardVariables.Activity}.TransactionName = !\"{TransactionName}\"");
                header.AppendLine($"{StandardVariables.Activity}.UserActivityType = !\"{ActivityName}\"");
                header.AppendLine($"{StandardVariables.Activity}.PgmName = &PgmName");
                header.AppendLine($"{StandardVariables.Activity}.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
                header.AppendLine($"If K2BIsAuthorizedActivity({StandardVariables.Activity})");
            }
            if (hasCondition)
            {
                header.AppendLine($"If {Condition}");
            }

            // The body is placed between the opened blocks, security outermost and condition
            // inside it.
            header.AppendLine(stb.ToString());

            // The EndIf lines are closed in reverse order of opening: the condition first, then
            // security.
            if (hasCondition)
            {
                header.AppendLine("EndIf");
            }

            if (HasSecurityEnabled)
            {
                // Only when ActivityLogValue is True is an Else branch added to the authorization
                // If. LogActivity writes the logging code into header under a label formatted as
                // the runtime type name followed by the Activity variable in parentheses.
                if (ActivityLogValue == ActivityLogValue.True)
                {
                    header.AppendLine("Else");
                    LogActivity(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetInheritedCustomLog(), String.Format("{0}({1})", GetType().Name, StandardVariables.Activity), header);
                }
                header.AppendLine("EndIf");
            }
            return header.ToString();
        }

        /// <summary>
        /// Returns null for every method definition, whichever attribute is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition, so no user parameters are kept for any of
        /// them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
    }
}

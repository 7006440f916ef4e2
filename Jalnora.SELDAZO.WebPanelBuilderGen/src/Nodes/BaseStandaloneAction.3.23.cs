/*
 * Generates, as text, the statements of a web panel action's main event, built from the node's
 * settings and the grid that contains it. The main generator first builds the body in one buffer,
 * choosing a shape from whether the action sits in a grid's actions node and from the effective
 * row selection: a plain user-event call, a conditional confirm dialog, or checks that some rows,
 * or exactly one row, are selected. When security is enabled it then wraps that body in a second
 * buffer, inside an activity-authorization If. The class attributes declare the controls,
 * variables and routines whose generated names the emitted lines use through GetMethodName and
 * GetVariableName. The last two methods answer the method-generator interface with fixed values.
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using LanviRa.Utils;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.HyperLink, ControlVisibilityType_Enum.PublicAndInternal, "{InternalName}", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserSub", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.PublicAndInternal, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.PublicAndInternal, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Protected, MethodVisibilityType_Enum.PublicAndInternal, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Protected, MethodVisibilityType_Enum.PublicAndInternal, "&{InternalName}_Action.Click", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region Methods

        /// <summary>
        /// Returns one block of generated statements, one per line, in which every opened If is
        /// closed by its own EndIf. The body is built fully before any security wrapping is added
        /// around it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sbReturn = new StringBuilder();
            // The cast yields null when the root is not a WebFormNode, so every branch that uses
            // webformNode expects the root to be a form.
            WebFormNode webformNode = Instance.Root as WebFormNode;

            // Only actions in a grid's actions node get row-selection checks. Every other action,
            // including one placed in a grid column, goes to the else branch.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode grid = GetParent<BaseGridNode>();

                // The grid type decides whether the grid's Reload variable is set to False. Only
                // grids with or without a base table get that line, and other grid types leave
                // Reload alone.
                BaseGridNode.GridType_Enum gridType = grid.GetGridType();

                RowSelectionEnum effectiveRowSelection = EffectiveRowSelection();

                // A selection value not matched by any case adds nothing to the body, so only the
                // security wrapper, if any, is returned.
                switch (effectiveRowSelection)
                {
                    case RowSelectionEnum.None:
                        // The conditional confirm pattern sets the message and calls the
                        // RequiredConfirm routine. If confirmation is needed, it stores the
                        // UserSub routine name in ConfirmationSubId and shows the dialog.
                        // Otherwise it runs the user event at once.
                        if (Confirm == ConfirmTypeEnum.Conditional)
                        {
                            sbReturn.AppendLine(String.Format("&{0} = {1}", webformNode.GetVariableName("ConfirmMessage"), ConfirmMessage));
                            sbReturn.AppendLine(String.Format("Do {0}", GetMethodName("RequiredConfirm")));
                            sbReturn.AppendLine(String.Format("If &{0} = True", webformNode.GetVariableName("ConfirmationRequired")));
                            sbReturn.AppendLine(String.Format("&{0} = !\"{1}\"", webformNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub")));

                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                sbReturn.AppendLine(String.Format("&{0} = False", grid.GetVariableName("Reload")));

                            // Row-position code is added only when the action needs that
                            // subroutine, and it is placed before the dialog is shown.
                            if (NeedSetRowPositionSubrutine)
                                grid.AppendSetRowPosition(sbReturn);

                            AppendDisplayConfirmDialogCode(sbReturn, webformNode);
                            sbReturn.AppendLine("Else");
                            DoUserEvent(sbReturn);
                            sbReturn.AppendLine("EndIf");
                        }
                        else
                        {
                            DoUserEvent(sbReturn);
                        }
                        break;

                    // The generated code resets the multirow iterator and fetches one item only to
                    // test that something is selected. If nothing is, it shows the no-selection
                    // message. Before the user event runs, the iterator is reset again, so the
                    // event starts from the first selected row.
                    case RowSelectionEnum.Multiple:
                        // When automatic find is available, the row-selection scope code is
                        // emitted ahead of the iterator calls.
                        if (grid.AutomaticFindAvailable())
                            AppendRowSelectionScopeCode(sbReturn, grid, RowSelectionScope);

                        sbReturn.AppendLine(String.Format("Do {0}", grid.GetMethodName("ResetMultirowIterator")));
                        sbReturn.AppendLine(String.Format("Do {0}", grid.GetMethodName("GetNextMultirowItem")));
                        sbReturn.AppendLine(String.Format("If &{0} = False", grid.GetVariableName("MultiRowHasNext")));

                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                            sbReturn.AppendLine(String.Format("&{0} = False", grid.GetVariableName("Reload")));

                        sbReturn.AppendLine(String.Format("msg(\"{0}\")", ErrorNoSelectLineMessage));
                        sbReturn.AppendLine("Else");

                        if (Confirm == ConfirmTypeEnum.Conditional)
                        {
                            sbReturn.AppendLine(String.Format("&{0} = {1}", webformNode.GetVariableName("ConfirmMessage"), ConfirmMessage));
                            sbReturn.AppendLine(String.Format("Do {0}", GetMethodName("RequiredConfirm")));
                            sbReturn.AppendLine(String.Format("If &{0} = True", webformNode.GetVariableName("ConfirmationRequired")));
                            sbReturn.AppendLine(String.Format("&{0} = !\"{1}\"", webformNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub")));

                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                sbReturn.AppendLine(String.Format("&{0} = False", grid.GetVariableName("Reload")));

                            if (NeedSetRowPositionSubrutine)
                                grid.AppendSetRowPosition(sbReturn);

                            AppendDisplayConfirmDialogCode(sbReturn, webformNode);
                            sbReturn.AppendLine("Else");
                            sbReturn.AppendLine(String.Format("Do {0}", grid.GetMethodName("ResetMultirowIterator")));
                            DoUserEvent(sbReturn);
                            sbReturn.AppendLine("EndIf");
                        }
                        else
                        {
                            sbReturn.AppendLine(String.Format("Do {0}", grid.GetMethodName("ResetMultirowIterator")));
                            DoUserEvent(sbReturn);
                        }

                        // Closes the If on MultiRowHasNext that separates the no-selection message
                        // from the action path.
                        sbReturn.AppendLine("EndIf");
                        break;

                    // Single selection uses one of two checks. With automatic find, it counts the
                    // lines whose ItemSelected is true. For example, with two of three rows ticked
                    // the count is 2, which is not 0 but is greater than 1, so the more-than-one
                    // message is shown. Without automatic find, it fetches iterator items twice: a
                    // false first result means nothing is selected, and a true second result means
                    // more than one row is.
                    case RowSelectionEnum.Single:
                        if (grid.AutomaticFindAvailable())
                        {
                            // The counter is reset to 0 before the loop, so that an earlier run of
                            // the event does not add to the count.
                            sbReturn.AppendLine(String.Format("&{0} = 0", grid.GetVariableName("SelectedRows")));
                            sbReturn.AppendLine(String.Format("For Each Line in {0}", grid.GetControlName("Grid")));
                            sbReturn.AppendLine(String.Format("If &{0}", grid.GetVariableName("ItemSelected")));
                            sbReturn.AppendLine(String.Format("&{0}+=1", grid.GetVariableName("SelectedRows")));
                            sbReturn.AppendLine("EndIf");
                            sbReturn.AppendLine("EndFor");
                            sbReturn.AppendLine(String.Format("If &{0} = 0", grid.GetVariableName("SelectedRows")));
                            sbReturn.AppendLine(String.Format("msg(\"{0}\")", ErrorNoSelectLineMessage));
                            sbReturn.AppendLine("Else");
                            sbReturn.AppendLine(String.Format("If &{0} > 1", grid.GetVariableName("SelectedRows")));
                            sbReturn.AppendLine(String.Format("msg(\"{0}\")", ErrorSelectMoreThanOneLineMessage));
                        }
                        else
                        {
                            // The first fetch tests for at least one selection. The second fetch,
                            // in the Else, tests for a second selection.
                            sbReturn.AppendLine(String.Format("Do {0}", grid.GetMethodName("ResetMultirowIterator")));
                            sbReturn.AppendLine(String.Format("Do {0}", grid.GetMethodName("GetNextMultirowItem")));
                            sbReturn.AppendLine(String.Format("If &{0} = False", grid.GetVariableName("MultiRowHasNext")));

                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                sbReturn.AppendLine(String.Format("&{0} = False", grid.GetVariableName("Reload")));

                            sbReturn.AppendLine(String.Format("msg(\"{0}\")", ErrorNoSelectLineMessage));
                            sbReturn.AppendLine("Else");
                            sbReturn.AppendLine(String.Format("Do {0}", grid.GetMethodName("GetNextMultirowItem")));
                            sbReturn.AppendLine(String.Format("If &{0} = True", grid.GetVariableName("MultiRowHasNext")));

                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                sbReturn.AppendLine(String.Format("&{0} = False", grid.GetVariableName("Reload")));

                            sbReturn.AppendLine(String.Format("msg(\"{0}\")", ErrorSelectMoreThanOneLineMessage));
                        }

                        // This Else belongs to the inner more-than-one If, so the action path runs
                        // only when exactly one row is selected.
                        sbReturn.AppendLine("Else");

                        if (Confirm == ConfirmTypeEnum.Conditional)
                        {
                            sbReturn.AppendLine(String.Format("&{0} = {1}", webformNode.GetVariableName("ConfirmMessage"), ConfirmMessage));
                            sbReturn.AppendLine(String.Format("Do {0}", GetMethodName("RequiredConfirm")));
                            sbReturn.AppendLine(String.Format("If &{0} = True", webformNode.GetVariableName("ConfirmationRequired")));
                            sbReturn.AppendLine(String.Format("&{0} = !\"{1}\"", webformNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub")));

                            if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                sbReturn.AppendLine(String.Format("&{0} = False", grid.GetVariableName("Reload")));

                            if (NeedSetRowPositionSubrutine)
                                grid.AppendSetRowPosition(sbReturn);

                            AppendDisplayConfirmDialogCode(sbReturn, webformNode);
                            sbReturn.AppendLine("Else");

                            // The iterator reset is emitted only in iterator mode. The counting
                            // loop never moves the iterator, so there is nothing to rewind.
                            if (!grid.AutomaticFindAvailable())
                                sbReturn.AppendLine(String.Format("Do {0}", grid.GetMethodName("ResetMultirowIterator")));

                            DoUserEvent(sbReturn);
                            sbReturn.AppendLine("EndIf");
                        }
                        else
                        {
                            if (!grid.AutomaticFindAvailable())
                                sbReturn.AppendLine(String.Format("Do {0}", grid.GetMethodName("ResetMultirowIterator")));

                            DoUserEvent(sbReturn);
                        }

                        // These two EndIf lines close the inner more-than-one test and then the
                        // outer no-selection test, in that order.
                        sbReturn.AppendLine("EndIf");
                        sbReturn.AppendLine("EndIf");
                        break;
                }
            }
            else
            {
                // Actions outside a grid's actions node skip the selection checks. Only the
                // conditional confirm pattern, or a direct user-event call, is emitted here.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    sbReturn.AppendLine(String.Format("&{0} = {1}", webformNode.GetVariableName("ConfirmMessage"), ConfirmMessage));
                    sbReturn.AppendLine(String.Format("Do {0}", GetMethodName("RequiredConfirm")));
                    sbReturn.AppendLine(String.Format("If &{0} = True", webformNode.GetVariableName("ConfirmationRequired")));
                    sbReturn.AppendLine(String.Format("&{0} = !\"{1}\"", webformNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub")));

                    // The parent grid is looked up here but used only when the action sits in a
                    // grid column. Grid-specific Reload and row-position lines are emitted only in
                    // that case.
                    BaseGridNode gridControl = GetParent<BaseGridNode>();

                    if (InsideGridColumnsNode)
                    {
                        BaseGridNode.GridType_Enum controlGridType = gridControl.GetGridType();

                        if (controlGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || controlGridType == BaseGridNode.GridType_Enum.WithBaseTable)
                            sbReturn.AppendLine(String.Format("&{0} = False", gridControl.GetVariableName("Reload")));

                        if (NeedSetRowPositionSubrutine)
                            gridControl.AppendSetRowPosition(sbReturn);
                    }

                    AppendDisplayConfirmDialogCode(sbReturn, webformNode);
                    sbReturn.AppendLine("Else");
                    DoUserEvent(sbReturn);
                    // Append adds no line break here. The later AppendLine of the whole body ends
                    // this last line.
                    sbReturn.Append("EndIf");
                }
                else
                {
                    DoUserEvent(sbReturn);
                }
            }

            // The second buffer holds the final text: the optional authorization header, then the
            // body, then the optional Else and closing EndIf.
            StringBuilder sbActivity = new StringBuilder();

            // With security enabled, the code creates the activity object and fills in the entity,
            // transaction, activity type, program name and standard activity type. It then opens
            // an If on the authorization check, so the body runs only for an authorized activity.
            if (HasSecurityEnabled)
            {
                sbActivity.AppendLine(String.Format("{0} = new()", StandardVariables.Activity.GetName()));
                sbActivity.AppendLine(String.Format("{0}.EntityName = !\"{1}\"", StandardVariables.Activity.GetName(), EntityName));
                sbActivity.AppendLine(String.Format("{0}.TransactionName = !\"{1}\"", StandardVariables.Activity.GetName(), TransactionName));
                sbActivity.AppendLine(String.Format("{0}.UserActivityType = !\"{1}\"", StandardVariables.Activity.GetName(), ActivityName));
                sbActivity.AppendLine(String.Format("{0}.PgmName = &PgmName", StandardVariables.Activity.GetName()));
                sbActivity.AppendLine(String.Format("{0}.StandardActivityType = K2BStandardActivityType.{1}", StandardVariables.Activity.GetName(), StandardActivityType));
                sbActivity.AppendLine(String.Format("If K2BIsAuthorizedActivity({0})", StandardVariables.Activity.GetName()));
            }

            // AppendLine adds a line break after the body. Bodies built only with AppendLine
            // therefore end with an empty line before any Else or EndIf.
            sbActivity.AppendLine(sbReturn.ToString());

            if (HasSecurityEnabled)
            {
                // Only when the log value is UserActionExecution does the authorization If get an
                // Else. That Else holds activity-log code that calls the log procedure with the
                // activity variable. For other values, a failed check emits nothing.
                if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.UserActionExecution)
                {
                    sbActivity.AppendLine("Else");
                    AppendActualityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, SolutionName, String.Format("{0}({1})", GetLogProcedureName(), StandardVariables.Activity.GetName()), sbActivity);
                }

                // Closes the authorization If opened in the header, whether or not an Else was
                // added.
                sbActivity.AppendLine("EndIf");
            }

            return sbActivity.ToString();
        }

        /// <summary>
        /// Every generator gets the line that makes the conditional confirm dialog visible. Only
        /// the GX15U9 generator also copies the ConfirmMessage variable into the dialog's
        /// ConfirmMessage property, and that line comes first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.Generator == WebFormGenerators_Enum.GX15U9)
                sb.AppendLine(String.Format("{0}.ConfirmMessage = &{1}", webformNode.GetControlName("ConditionalConfirmDialog"), webformNode.GetVariableName("ConfirmMessage")));

            sb.AppendLine(String.Format("{0}.Visible = True", webformNode.GetControlName("ConditionalConfirmDialog")));
        }

        /// <summary>
        /// Returns null for every method definition, whatever attribute is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition, whatever attribute is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion Methods
    }
}

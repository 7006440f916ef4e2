/*
 * Builds the source text for a standalone action's main event body as lines of generated script.
 * GenerateMainMethodContentForAction picks a branch from whether the action sits inside a grid's
 * actions and from its effective row selection. It emits row-count checks with error messages,
 * then either a conditional-confirm block or the user event. Confirm blocks set web form variables
 * and show the dialog through AppendDisplayConfirmDialogCode, or call DoUserEvent when no
 * confirmation is required. When security is enabled, the finished body is wrapped in an
 * authorization If, and an optional activity-log Else is added.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Transactions.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Template;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DataForm.KBStructureControls.ActionControl;
using LanviRa.Utils;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.PrivateScopeMethod, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserSub", MethodType_Enum.Private, MethodVisibilityType_Enum.PrivateScopeMethod, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Returns null for every method definition, so no parameter text is supplied for any of
        /// the declared methods.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Uses two builders: sb collects the action body for the selected branch, and result later
        /// wraps that body in the authorization block when security is enabled.
        /// </summary>
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sb = new StringBuilder();
            // The confirm branches below dereference webformNode. They therefore need the
            // container found from the owner node to be a WebFormNode, because the as-cast gives
            // null for any other container type.
            WebFormNode webformNode = this.FindContainer<IDataDecorationContainer>(this.GetOwnerNode()) as WebFormNode;

            // The grid-specific branches apply only when the action is both inside the actions
            // node and has a BaseGridNode ancestor; every other case falls to the plain branch
            // further down.
            if (this.InsideActionsNode && this.IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode parent = GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = parent.GridType;
                // Only the WithoutBaseTable and WithBaseTable grid types get "&Reload = False"
                // lines emitted; other grid types never touch the Reload variable.
                bool resetReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable;
                RowSelectionEnum rowSelection = this.EffectiveRowSelection();

                // With no row selection there is no selection check, so the body is either the
                // confirm block or the user event alone.
                if (rowSelection == RowSelectionEnum.None)
                {
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        // ConfirmMessage is inserted without surrounding quotes, unlike the
                        // msg(...) texts, so its value is emitted as an expression rather than a
                        // literal.
                        sb.AppendLine(string.Format("&{0} = {1}", webformNode.GetVariableName("ConfirmMessage"), this.ConfirmMessage));
                        sb.AppendLine(string.Format("Do {0}", this.GetMethodName("RequiredConfirm")));
                        sb.AppendLine(string.Format("If &{0} = True", webformNode.GetVariableName("ConfirmationRequired")));
                        // Stores this action's UserSub method name as a literal in the form's
                        // ConfirmationSubId before the dialog is shown.
                        sb.AppendLine(string.Format("&{0} = !\"{1}\"", webformNode.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub")));
                        if (resetReload)
                        {
                            sb.AppendLine(string.Format("&{0} = False", parent.GetVariableName("Reload")));
                        }
                        if (this.NeedSetRowPositionSubrutine)
                        {
                            this.AppendSetRowPositionCode(parent, sb);
                        }
                        // Showing the dialog is the last step of the confirmation-required path;
                        // the Else that follows runs the user event directly when no confirmation
                        // is needed.
                        this.AppendDisplayConfirmDialogCode(sb, webformNode);
                        sb.AppendLine("Else");
                        this.DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        this.DoUserEvent(sb);
                    }
                }
                else if (rowSelection == RowSelectionEnum.Multiple)
                {
                    // When the grid uses line iteration, scope code for RowSelectionScope is
                    // emitted ahead of the iterator probe.
                    if (this.UsesLineIteration(parent))
                    {
                        this.AppendRowSelectionScopeCode(sb, parent, this.RowSelectionScope);
                    }
                    // Rewinds the multirow iterator and fetches the first item. If MultiRowHasNext
                    // is then False, no row is selected and the no-selection message is shown
                    // instead of the action.
                    sb.AppendLine(string.Format("Do {0}", parent.GetMethodName("ResetMultirowIterator")));
                    sb.AppendLine(string.Format("Do {0}", parent.GetMethodName("GetNextMultirowItem")));
                    sb.AppendLine(string.Format("If &{0} = False", parent.GetVariableName("MultiRowHasNext")));
                    if (resetReload)
                    {
                        sb.AppendLine(string.Format("&{0} = False", parent.GetVariableName("Reload")));
                    }
                    sb.AppendLine(string.Format("msg(\"{0}\")", this.ErrorNoSelectLineMessage));
                    sb.AppendLine("Else");
                    // The Else branch of the selection check holds the same confirm-or-run logic
                    // as the no-selection case.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine(string.Format("&{0} = {1}", webformNode.GetVariableName("ConfirmMessage"), this.ConfirmMessage));
                        sb.AppendLine(string.Format("Do {0}", this.GetMethodName("RequiredConfirm")));
                        sb.AppendLine(string.Format("If &{0} = True", webformNode.GetVariableName("ConfirmationRequired")));
                        sb.AppendLine(string.Format("&{0} = !\"{1}\"", webformNode.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub")));
                        if (resetReload)
                        {
                            sb.AppendLine(string.Format("&{0} = False", parent.GetVariableName("Reload")));
                        }
                        if (this.NeedSetRowPositionSubrutine)
                        {
                            this.AppendSetRowPositionCode(parent, sb);
                        }
                        this.AppendDisplayConfirmDialogCode(sb, webformNode);
                        sb.AppendLine("Else");
                        this.DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        this.DoUserEvent(sb);
                    }
                    // Closes the "MultiRowHasNext = False" If opened above.
                    sb.AppendLine("EndIf");
                }
                else if (rowSelection == RowSelectionEnum.Single)
                {
                    // Cached because it decides both how selected rows are counted and whether the
                    // iterator must be rewound before the user event.
                    bool usesLineIteration = this.UsesLineIteration(parent);
                    if (usesLineIteration)
                    {
                        // Counts checked lines into SelectedRows. For example, two checked lines
                        // give 2, which fails the "> 1" test and shows the more-than-one message;
                        // exactly one checked line passes both tests.
                        sb.AppendLine(string.Format("&{0} = 0", parent.GetVariableName("SelectedRows")));
                        sb.AppendLine(string.Format("For Each Line in {0}", parent.GetControlName("Grid")));
                        sb.AppendLine(string.Format("If &{0}", parent.GetVariableName("ItemSelected")));
                        sb.AppendLine(string.Format("&{0}+=1", parent.GetVariableName("SelectedRows")));
                        sb.AppendLine("EndIf");
                        sb.AppendLine("EndFor");
                        sb.AppendLine(string.Format("If &{0} = 0", parent.GetVariableName("SelectedRows")));
                        sb.AppendLine(string.Format("msg(\"{0}\")", this.ErrorNoSelectLineMessage));
                        sb.AppendLine("Else");
                        // This If nests inside the Else of the zero-rows test, so the generated
                        // code needs the two EndIf lines emitted at the end of this branch.
                        sb.AppendLine(string.Format("If &{0} > 1", parent.GetVariableName("SelectedRows")));
                        sb.AppendLine(string.Format("msg(\"{0}\")", this.ErrorSelectMoreThanOneLineMessage));
                    }
                    else
                    {
                        // Without line iteration, the count comes from the iterator: a first fetch
                        // finds at least one item, and a second fetch finds whether a second one
                        // exists.
                        sb.AppendLine(string.Format("Do {0}", parent.GetMethodName("ResetMultirowIterator")));
                        sb.AppendLine(string.Format("Do {0}", parent.GetMethodName("GetNextMultirowItem")));
                        sb.AppendLine(string.Format("If &{0} = False", parent.GetVariableName("MultiRowHasNext")));
                        if (resetReload)
                        {
                            sb.AppendLine(string.Format("&{0} = False", parent.GetVariableName("Reload")));
                        }
                        sb.AppendLine(string.Format("msg(\"{0}\")", this.ErrorNoSelectLineMessage));
                        sb.AppendLine("Else");
                        // Example: with one selected row, the first fetch sets MultiRowHasNext to
                        // True and this second fetch sets it to False, so execution reaches the
                        // action.
                        sb.AppendLine(string.Format("Do {0}", parent.GetMethodName("GetNextMultirowItem")));
                        sb.AppendLine(string.Format("If &{0} = True", parent.GetVariableName("MultiRowHasNext")));
                        if (resetReload)
                        {
                            sb.AppendLine(string.Format("&{0} = False", parent.GetVariableName("Reload")));
                        }
                        sb.AppendLine(string.Format("msg(\"{0}\")", this.ErrorSelectMoreThanOneLineMessage));
                    }
                    // This Else is shared by both counting styles and is reached only when exactly
                    // one row is selected.
                    sb.AppendLine("Else");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendLine(string.Format("&{0} = {1}", webformNode.GetVariableName("ConfirmMessage"), this.ConfirmMessage));
                        sb.AppendLine(string.Format("Do {0}", this.GetMethodName("RequiredConfirm")));
                        sb.AppendLine(string.Format("If &{0} = True", webformNode.GetVariableName("ConfirmationRequired")));
                        sb.AppendLine(string.Format("&{0} = !\"{1}\"", webformNode.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub")));
                        if (resetReload)
                        {
                            sb.AppendLine(string.Format("&{0} = False", parent.GetVariableName("Reload")));
                        }
                        if (this.NeedSetRowPositionSubrutine)
                        {
                            this.AppendSetRowPositionCode(parent, sb);
                        }
                        this.AppendDisplayConfirmDialogCode(sb, webformNode);
                        sb.AppendLine("Else");
                        // The two probe fetches moved the iterator forward, so it is rewound
                        // before the user event runs; the line-iteration path used no iterator and
                        // skips this.
                        if (!usesLineIteration)
                        {
                            sb.AppendLine(string.Format("Do {0}", parent.GetMethodName("ResetMultirowIterator")));
                        }
                        this.DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        if (!usesLineIteration)
                        {
                            sb.AppendLine(string.Format("Do {0}", parent.GetMethodName("ResetMultirowIterator")));
                        }
                        this.DoUserEvent(sb);
                    }
                    // The first EndIf closes the "more than one" test and the second closes the
                    // "no rows" test, for both counting styles.
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndIf");
                }
            }
            else
            {
                // Outside grid actions there is no selection check; only the confirm-or-run choice
                // is emitted.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    sb.AppendLine(string.Format("&{0} = {1}", webformNode.GetVariableName("ConfirmMessage"), this.ConfirmMessage));
                    sb.AppendLine(string.Format("Do {0}", this.GetMethodName("RequiredConfirm")));
                    sb.AppendLine(string.Format("If &{0} = True", webformNode.GetVariableName("ConfirmationRequired")));
                    sb.AppendLine(string.Format("&{0} = !\"{1}\"", webformNode.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub")));

                    BaseGridNode parent = GetParent<BaseGridNode>();
                    // The Reload reset and row-position code are emitted here only when the action
                    // is initialized in the load event; otherwise the parent grid is fetched but
                    // not used.
                    if (this.IsInitializedInLoadEvent())
                    {
                        BaseGridNode.GridType_Enum gridType = parent.GridType;
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            sb.AppendLine(string.Format("&{0} = False", parent.GetVariableName("Reload")));
                        }
                        if (this.NeedSetRowPositionSubrutine)
                        {
                            this.AppendSetRowPositionCode(parent, sb);
                        }
                    }
                    this.AppendDisplayConfirmDialogCode(sb, webformNode);
                    sb.AppendLine("Else");
                    this.DoUserEvent(sb);
                    sb.AppendLine("EndIf");
                }
                else
                {
                    this.DoUserEvent(sb);
                }
            }

            // Example: with security enabled and ActivityLogValue set to Unauthorized, the output
            // is the Activity setup lines, "If SELDAZOIsAuthorizedActivity(...)", the body,
            // "Else", the log code, and "EndIf".
            StringBuilder result = new StringBuilder();
            // Activity is filled with the entity, transaction, activity type and program before
            // SELDAZOIsAuthorizedActivity is checked. The action body goes inside the If, so it
            // runs only when authorization is granted.
            if (this.HasSecurityEnabled)
            {
                result.AppendLine(string.Format("{0} = new()", this.GetVariableReference(StandardVariables.Activity)));
                result.AppendLine(string.Format("{0}.EntityName = !\"{1}\"", this.GetVariableReference(StandardVariables.Activity), this.EntityName));
                result.AppendLine(string.Format("{0}.TransactionName = !\"{1}\"", this.GetVariableReference(StandardVariables.Activity), this.TransactionName));
                result.AppendLine(string.Format("{0}.UserActivityType = !\"{1}\"", this.GetVariableReference(StandardVariables.Activity), this.ActivityName));
                result.AppendLine(string.Format("{0}.PgmName = &PgmName", this.GetVariableReference(StandardVariables.Activity)));
                result.AppendLine(string.Format("{0}.StandardActivityType = SELDAZOStandardActivityType.{1}", this.GetVariableReference(StandardVariables.Activity), this.StandardActivityType));
                result.AppendLine(string.Format("If SELDAZOIsAuthorizedActivity({0})", this.GetVariableReference(StandardVariables.Activity)));
            }
            // sb already ends with a newline, so AppendLine leaves a blank line after the body.
            result.AppendLine(sb.ToString());
            if (this.HasSecurityEnabled)
            {
                // Only the Unauthorized log setting adds an Else branch; any other value just
                // closes the authorization If.
                if (ActivityLogValue == ActivityLogValue.Unauthorized)
                {
                    result.AppendLine("Else");
                    // The log call receives the Activity variable as its argument, so the logged
                    // entry carries the same entity, transaction and activity type that were
                    // checked.
                    this.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetActivityLogTarget(), this.GetActivityLogProcedureName() + "(" + this.GetVariableReference(StandardVariables.Activity) + ")", result);
                }
                result.AppendLine("EndIf");
            }

            // Without security, the result is just the body text followed by the extra newline.
            return result.ToString();
        }

        /// <summary>
        /// Appends the lines that reveal the form's conditional confirm dialog; callers emit this
        /// after setting ConfirmMessage and ConfirmationSubId.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            // Only the v2 generator copies the message variable into the dialog control's
            // ConfirmMessage property; other generators only make the dialog visible.
            if (webformNode.WebFormGenerator == WebFormGenerators_Enum.v2)
            {
                sb.AppendLine(string.Format("{0}.ConfirmMessage = &{1}", webformNode.GetControlName("ConditionalConfirmDialog"), webformNode.GetVariableName("ConfirmMessage")));
            }
            sb.AppendLine(string.Format("{0}.Visible = True", webformNode.GetControlName("ConditionalConfirmDialog")));
        }


    }
}

/*
 * Builds the generated source text for a standalone action's main event body and returns it as one
 * string. The shape of the body depends on three things: whether the action sits in a grid's
 * actions node, the grid's effective row selection (none, multiple or single), and whether
 * confirmation is conditional. Each branch writes into one StringBuilder. Names of variables,
 * methods and controls come from the web form, the enclosing grid and this node, and DoUserEvent
 * inserts the call to the user's own event. The finished body is then wrapped in an authorization
 * check when security is enabled, and the two interface members at the end return fixed values.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Events;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;

using WebPanelBuilderGen.Properties;

using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.DoNotGenerate, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [VariableDef("Action", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Returns the full body text in three steps: it picks a grid branch, a top-level
        /// conditional-confirm branch or a plain user-event call, and then optionally wraps the
        /// result in the security check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder mainContent = new StringBuilder();
            // The web form supplies the ConfirmMessage, ConfirmationRequired and ConfirmationSubId
            // variable names and the TableConditionalConfirm control name used by every
            // conditional-confirm branch below.
            WebFormNode webForm = GetRootNode().GetWebForm() as WebFormNode;

            // The grid branch is taken only when both conditions hold. An action in a grid's
            // columns node, or one outside any grid, falls through to the top-level confirm check.
            // If EffectiveRowSelection matches none of the three values tested below, nothing is
            // appended to the body.
            if (InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode gridNode = base.GetParent<BaseGridNode>();
                // The grid type matters only for WithoutBaseTable grids, where the generated code
                // sets the grid's Reload variable to False before it shows an error message or the
                // confirm table.
                BaseGridNode.GridType_Enum gridType = gridNode.GetGridType();

                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    // The generated code sets the confirm message and calls RequiredConfirm. If
                    // confirmation is then required, it stores the UserSub name in
                    // ConfirmationSubId and makes the confirm table visible instead of running the
                    // user event. Otherwise it runs the user event directly.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        mainContent.Append(String.Format("\r\n\t&{0} = {1}", webForm.GetVariableName("ConfirmMessage"), ConfirmMessage));
                        mainContent.Append(String.Format("\r\n\tDo {0}", GetMethodName("RequiredConfirm")));
                        mainContent.Append(String.Format("\r\n\tIf &{0} = True", webForm.GetVariableName("ConfirmationRequired")));
                        mainContent.Append(String.Format("\r\n\t\t&{0} = !\"{1}\"", webForm.GetVariableName("ConfirmationSubId"),
                            GetMethodName("UserSub")));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            mainContent.Append(String.Format("\r\n\t\t&{0} = False", gridNode.GetVariableName("Reload")));
                        }
                        // When the action needs the set-row-position subroutine, the grid appends
                        // that code before the confirm table is shown.
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPosition(mainContent);
                        }
                        mainContent.Append(String.Format("\r\n\t\t{0}.Visible=True", webForm.GetControlName("TableConditionalConfirm")));
                        // AppendLine places Else on its own line, so the text from DoUserEvent
                        // starts on a fresh line. EndIf then closes the If on
                        // ConfirmationRequired.
                        mainContent.AppendLine("\r\n\tElse");
                        DoUserEvent(mainContent);
                        mainContent.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(mainContent);
                    }
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    // In multiple-selection mode, grids that use For Each Line first get
                    // row-selection code from AppendRowSelection. After that, the multirow
                    // iterator is reset and one item is fetched to test whether any row is
                    // selected.
                    if (gridNode.UsesForEachLine())
                    {
                        AppendRowSelection(mainContent, gridNode, RowSelectionScope);
                    }
                    mainContent.Append(String.Format("Do {0}", gridNode.GetMethodName("ResetMultirowIterator")));
                    mainContent.Append(String.Format("\r\nDo {0}", gridNode.GetMethodName("GetNextMultirowItem")));
                    // If no item is returned, the generated code shows the no-selection error and
                    // skips the action entirely.
                    mainContent.Append(String.Format("\r\nIf &{0} = False", gridNode.GetVariableName("MultiRowHasNext")));
                    if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        mainContent.Append(String.Format("\r\n\t&{0} = False", gridNode.GetVariableName("Reload")));
                    }
                    mainContent.Append(String.Format("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage));
                    mainContent.AppendLine("\r\nElse");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        mainContent.Append(String.Format("\r\n\t&{0} = {1}", webForm.GetVariableName("ConfirmMessage"), ConfirmMessage));
                        mainContent.Append(String.Format("\r\n\tDo {0}", GetMethodName("RequiredConfirm")));
                        mainContent.Append(String.Format("\r\n\tIf &{0} = True", webForm.GetVariableName("ConfirmationRequired")));
                        mainContent.Append(String.Format("\r\n\t\t&{0} = !\"{1}\"", webForm.GetVariableName("ConfirmationSubId"),
                            GetMethodName("UserSub")));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            mainContent.Append(String.Format("\r\n\t\t&{0} = False", gridNode.GetVariableName("Reload")));
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPosition(mainContent);
                        }
                        mainContent.Append(String.Format("\r\n\t\t{0}.Visible=True", webForm.GetControlName("TableConditionalConfirm")));
                        mainContent.AppendLine("\r\n\tElse");
                        // The iterator is reset again because the check above already consumed the
                        // first selected item through GetNextMultirowItem. Without the reset, the
                        // user event would start from the second row.
                        mainContent.AppendLine("Do " + gridNode.GetMethodName("ResetMultirowIterator"));
                        DoUserEvent(mainContent);
                        mainContent.Append("\r\n\tEndIf");
                    }
                    else
                    {
                        mainContent.AppendLine("Do " + gridNode.GetMethodName("ResetMultirowIterator"));
                        DoUserEvent(mainContent);
                    }
                    mainContent.Append("\r\nEndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    // In single-selection mode, For Each Line grids count the checked rows. The
                    // count must be exactly 1: with 0 or 2 checked rows, for example, the
                    // no-selection or more-than-one message is shown instead of the action.
                    if (gridNode.UsesForEachLine())
                    {
                        mainContent.AppendLine("&" + gridNode.GetVariableName("SelectedRows") + " = 0");
                        mainContent.AppendLine("For Each Line in " + gridNode.GetControlName("Grid"));
                        mainContent.AppendLine("If &" + gridNode.GetVariableName("ItemSelected"));
                        mainContent.AppendLine("&" + gridNode.GetVariableName("SelectedRows") + "+=1");
                        mainContent.AppendLine("EndIf");
                        mainContent.AppendLine("EndFor");
                        mainContent.AppendLine("If &" + gridNode.GetVariableName("SelectedRows") + " = 0");
                        mainContent.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        mainContent.AppendLine("Else");
                        mainContent.AppendLine("If &" + gridNode.GetVariableName("SelectedRows") + " > 1");
                        mainContent.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // The iterator path detects a single selection with two fetches. The first
                        // fetch fails when nothing is selected. The second fetch succeeding means
                        // at least two rows are selected.
                        mainContent.Append(String.Format("\r\nDo {0}", gridNode.GetMethodName("ResetMultirowIterator")));
                        mainContent.Append(String.Format("\r\nDo {0}", gridNode.GetMethodName("GetNextMultirowItem")));
                        mainContent.Append(String.Format("\r\nIf &{0} = False", gridNode.GetVariableName("MultiRowHasNext")));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            mainContent.Append(String.Format("\r\n\t&{0} = False", gridNode.GetVariableName("Reload")));
                        }
                        mainContent.Append(String.Format("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage));
                        mainContent.Append("\r\nElse");
                        mainContent.Append(String.Format("\r\n\tDo {0}", gridNode.GetMethodName("GetNextMultirowItem")));
                        mainContent.Append(String.Format("\r\n\tIf &{0} = True", gridNode.GetVariableName("MultiRowHasNext")));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            mainContent.Append(String.Format("\r\n\t\t&{0} = False", gridNode.GetVariableName("Reload")));
                        }
                        mainContent.Append(String.Format("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage));
                    }
                    // This Else belongs to the more-than-one test of whichever path ran above. It
                    // is reached only when exactly one row is selected. The two Appends at the end
                    // of this branch close the inner If and then the outer If.
                    mainContent.AppendLine("\r\n\tElse");
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        mainContent.Append(String.Format("\r\n\t\t&{0} = {1}", webForm.GetVariableName("ConfirmMessage"), ConfirmMessage));
                        mainContent.Append(String.Format("\r\n\t\tDo {0}", GetMethodName("RequiredConfirm")));
                        mainContent.Append(String.Format("\r\n\t\tIf &{0} = True", webForm.GetVariableName("ConfirmationRequired")));
                        mainContent.Append(String.Format("\r\n\t\t\t&{0} = !\"{1}\"", webForm.GetVariableName("ConfirmationSubId"),
                            GetMethodName("UserSub")));
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            mainContent.Append(String.Format("\r\n\t\t&{0} = False", gridNode.GetVariableName("Reload")));
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            gridNode.AppendSetRowPosition(mainContent);
                        }
                        mainContent.Append(String.Format("\r\n\t\t\t{0}.Visible=True", webForm.GetControlName("TableConditionalConfirm")));
                        mainContent.AppendLine("\r\n\t\tElse");
                        // The reset is emitted only on the iterator path, since the For Each Line
                        // path never advanced the iterator.
                        if (!gridNode.UsesForEachLine())
                        {
                            mainContent.AppendLine("Do " + gridNode.GetMethodName("ResetMultirowIterator"));
                        }
                        DoUserEvent(mainContent);
                        mainContent.Append("\r\n\t\tEndIf");
                    }
                    else
                    {
                        if (!gridNode.UsesForEachLine())
                        {
                            mainContent.AppendLine("Do " + gridNode.GetMethodName("ResetMultirowIterator"));
                        }
                        DoUserEvent(mainContent);
                    }
                    mainContent.Append("\r\n\tEndIf");
                    mainContent.Append("\r\nEndIf");
                }
            }
            else if (Confirm == ConfirmTypeEnum.Conditional)
            {
                mainContent.Append(String.Format("&{0} = {1}", webForm.GetVariableName("ConfirmMessage"), ConfirmMessage));
                mainContent.Append(String.Format("\r\nDo {0}", GetMethodName("RequiredConfirm")));
                mainContent.Append(String.Format("\r\nIf &{0} = True", webForm.GetVariableName("ConfirmationRequired")));
                mainContent.Append(String.Format("\r\n\t&{0} = !\"{1}\"", webForm.GetVariableName("ConfirmationSubId"),
                    GetMethodName("UserSub")));
                // The parent grid is looked up unconditionally but is dereferenced only inside the
                // InsideGridColumnsNode branch. Its Reload reset and set-row-position code apply
                // only to actions placed in grid columns.
                BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
                if (InsideGridColumnsNode)
                {
                    BaseGridNode.GridType_Enum parentGridType = parentGrid.GetGridType();
                    if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        mainContent.Append(String.Format("\r\n\t&{0} = False", parentGrid.GetVariableName("Reload")));
                    }
                    if (NeedSetRowPositionSubrutine)
                    {
                        parentGrid.AppendSetRowPosition(mainContent);
                    }
                }
                mainContent.Append(String.Format("\r\n\t{0}.Visible=True", webForm.GetControlName("TableConditionalConfirm")));
                mainContent.AppendLine("\r\nElse");
                DoUserEvent(mainContent);
                mainContent.Append("\r\nEndIf");
            }
            else
            {
                // With no grid actions branch and no conditional confirm, the body is just the
                // user event.
                DoUserEvent(mainContent);
            }

            // The body is placed in a second builder so that, when security is enabled, it can be
            // surrounded by the Activity setup and the If on SELDAZOIsAuthorizedActivity.
            StringBuilder content = new StringBuilder();
            if (HasSecurityEnabled)
            {
                // The Activity object is filled with the entity, transaction and activity names,
                // the running program name and the standard activity type before the authorization
                // call checks it.
                content.AppendLine(StandardVariables.Activity + " = new()");
                content.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + EntityName + "\"");
                content.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + TransactionName + "\"");
                content.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + ActivityName + "\"");
                content.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
                content.AppendLine(StandardVariables.Activity + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
                content.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity + ")");
            }
            content.AppendLine(mainContent.ToString());
            if (HasSecurityEnabled)
            {
                // An Else branch is emitted only when the log value is OnUnauthorized. That branch
                // calls the private sub named in settings, passing the Activity variable. For any
                // other log value, an unauthorized call simply skips the body.
                if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.OnUnauthorized)
                {
                    content.AppendLine("Else");
                    CallToAPrivateSub(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, String.Format("{0}({1})", Settings.Default.DCGeneratorSubName, StandardVariables.Activity), content);
                }
                content.AppendLine("EndIf");
            }
            return content.ToString();
        }

        /// <summary>
        /// Returns null for any method definition passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {

            return null;
        }

        /// <summary>
        /// Returns false for any method definition passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
    }


}

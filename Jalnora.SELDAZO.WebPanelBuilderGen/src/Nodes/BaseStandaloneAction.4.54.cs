/*
 * Generates the script text of an action's main method by string concatenation. Row-selection
 * guards come first, then either a confirmation block or a direct call to the user event, then an
 * optional activity-log insert. Finally the body may be wrapped in an If built from Condition. Two
 * builders share the work: mainMethod holds the body, and startOfMethodMain holds the If header
 * and the final assembly. The two interface members at the end return fixed values for any method
 * definition.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef(name: "ClickEvent", methodType: MethodType_Enum.Event, methodVisibility: MethodVisibilityType_Enum.Private, internalNameTemplate: "&{InternalName}_Action.Click", experimental: true)]
    [MethodDef(name: "Event", methodType: MethodType_Enum.Event, methodVisibility: MethodVisibilityType_Enum.Private, internalNameTemplate: "'E_{InternalName}'", experimental: true)]
    [VariableDef(name: "Activity")]
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, internalNameTemplate: "'U_{InternalName}'", experimental: false)]
    [ControlDef("ActionControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, internalNameTemplate: "{InternalName}", experimental: true)]
    [MethodDef(name: "SetRowPosition", methodType: MethodType_Enum.UserSub, methodVisibility: MethodVisibilityType_Enum.Private, internalNameTemplate: "'E_SetRowPosition({InternalName})'", experimental: true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region Methods
        /// <summary>
        /// Builds the code of the action's main method.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            // mainMethod is built first, but it ends up inside startOfMethodMain, after any text
            // the activity-log step or the Condition header places there.
            StringBuilder mainMethod = new StringBuilder();
            StringBuilder startOfMethodMain = new StringBuilder();

            // The web form supplies the variable and control names that the confirmation blocks
            // refer to.
            WebFormNode webForm = GetParent<WebFormNode>();

            if (RowSelectionScope != null)
            {
                // Single mode emits a guard that rejects more than one selected
                // row. Its trailing "else" chains into the next generated If, so the blocks nest.
                if (EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Single)
                {
                    // Each selection-scope item is prefixed with & so that the generated text
                    // reads as a variable reference.
                    mainMethod.AppendFormatLine("\r\nif &{0}>1",
                        RowSelectionScope.FieldSelectedRows.GetCompleteItemName());
                    mainMethod.AppendFormatLine("\r\n\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
                    mainMethod.AppendLine("else");
                }

                // Every mode except Multiple gets the zero-selection guard. In Single mode it is
                // chained after the more-than-one guard: "if &X>1 … else", then "if &X=0 … else".
                // The code that follows therefore runs only when exactly one row is selected.
                if (EffectiveRowSelection() != BaseStandaloneAction.RowSelectionEnum.Multiple)
                {
                    mainMethod.AppendFormatLine("\r\nif &{0}=0",
                        RowSelectionScope.FieldSelectedRows.GetCompleteItemName());
                    mainMethod.AppendFormatLine("\r\n\t&{0} = False", RowSelectionScope.FieldReload.GetCompleteItemName());
                    mainMethod.AppendFormatLine("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                    mainMethod.AppendLine("\r\nelse");
                }
                else
                {
                    // Multiple mode calls the next-item subroutine while items remain. Once they
                    // run out, it resets the iterator, may set the row position, and clears the
                    // reload flag. Unlike the other modes, this branch closes its own If with
                    // EndIf.
                    mainMethod.AppendFormatLine("\r\nif &{0}=True", RowSelectionScope.FieldMultiRowHasNext.GetCompleteItemName());
                    mainMethod.AppendLine("\r\n\tDo " + RowSelectionScope.GetNextMultirowItem.GetCompleteItemName());
                    mainMethod.AppendLine("else");
                    mainMethod.AppendLine("\r\n\tDo " + RowSelectionScope.ResetMultirowIterator.GetCompleteItemName());

                    // The set-position subroutine is written inside the reset branch, so it comes
                    // before the reload flag is cleared.
                    if (this.NeedSetRowPositionSubrutine)
                    {
                        this.WriteSetPositionSubroutine(RowSelectionScope, mainMethod);
                    }

                    mainMethod.AppendFormatLine("\r\n\t\t&{0} = False", RowSelectionScope.FieldReload.GetCompleteItemName());
                    mainMethod.AppendLine("\r\n\tEndIf");
                }
            }

            // Any other Confirm value skips confirmation and goes to the user event directly.
            if (Confirm == ConfirmTypeEnum.Always || Confirm == ConfirmTypeEnum.Conditional)
            {
                if (Confirm == ConfirmTypeEnum.Always)
                {
                    // When confirmation is required, the message is stored and the subroutine name
                    // is saved as a quoted string in ConfirmationSubId. The If stays open until
                    // one of the three styles below closes it.
                    mainMethod.AppendLine("\r\nIf &" + webForm.ConfirmationRequired);
                    mainMethod.AppendFormatLine("\r\n\t&{0} = {1}", webForm.ConfirmMessage, this.ConfirmMessage);
                    mainMethod.AppendLine("\r\n\t&" + webForm.ConfirmationSubId + " = !\"" + this.UserSub + "\"");

                    // Format style shows the conditional confirm table, and its Else runs
                    // RequiredConfirm.
                    if (ConfirmByFormat)
                    {
                        mainMethod.AppendFormatLine("\r\n\t{0}.Visible=True", webForm.TableConditionalConfirm);
                        mainMethod.AppendFormatLine("\r\nElse");
                        mainMethod.AppendFormatLine("\r\nDo {0}", this.RequiredConfirm);
                        mainMethod.AppendFormatLine("\r\nEndIf");
                    }
                    else if(ConfirmByMessageBox)
                    {
                        // Message-box style emits a Clse call with the subroutine name and closes
                        // the If with no Else branch.
                        mainMethod.AppendLine("\r\n\tClse('" + this.UserSub + "')");
                        mainMethod.AppendFormatLine("\r\nEndIf");
                    }
                    else
                    {
                        // The default style has no prompt inside the If; its Else branch runs
                        // RequiredConfirm.
                        mainMethod.AppendFormatLine("\r\nElse");
                        mainMethod.AppendFormatLine("\r\nDo " + this.RequiredConfirm);
                        mainMethod.AppendFormatLine("\r\nEndIf");
                    }
                }
                else
                {
                    // Conditional confirmation behaves differently inside a grid column because it
                    // must deal with that grid's reload flag.
                    if (InsideGridColumnsNode)
                    {
                        BaseGridNode grid = base.GetParent<BaseGridNode>();

                        // A grid without a base table gets no If at all. The code clears the
                        // reload flag, runs the user event, and shows the confirm table
                        // unconditionally.
                        if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            mainMethod.AppendFormatLine("\r\n\t&{0} = False", grid.Reload);
                            this.DoUserEvent(mainMethod);
                            mainMethod.AppendLine("\r\n\t" + webForm.TableConditionalConfirm + ".Visible=True");
                        }
                        else
                        {
                            // Other grid types test the calculated confirmation flag rather than
                            // ConfirmationRequired.
                            mainMethod.AppendFormatLine("\r\nIf &{0} = True", webForm.CalculatedConfirmationRequired);
                            mainMethod.AppendFormatLine("\r\n\t&{0} = {1}", webForm.ConfirmMessage, this.ConfirmMessage);
                            mainMethod.AppendLine("\r\n\t&" + webForm.ConfirmationSubId + " = !\"" + this.UserSub + "\"");

                            mainMethod.AppendFormatLine("\r\n\t{0}.Visible=True", webForm.TableConditionalConfirm);
                            mainMethod.AppendFormatLine("\r\nElse");

                            if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                DoUserEvent(mainMethod);
                            }
                            else
                            {
                                // The grid's reload flag is cleared before RequiredConfirm runs in
                                // the Else branch.
                                mainMethod.AppendFormatLine("\r\n\t\t&{0} = False", grid.Reload);
                                mainMethod.AppendFormatLine("\r\n\t\tDo " + this.RequiredConfirm);
                            }

                            // The grid branch closes its own If here, so the closing step below is
                            // limited to the non-grid path.
                            mainMethod.AppendFormatLine("\r\n\t\tEndIf");
                        }
                    }
                    else
                    {
                        // Outside a grid, Conditional uses the same open If as format-style
                        // Always. It is closed by the Do/EndIf emitted further down.
                        mainMethod.AppendLine("\r\nIf &" + webForm.ConfirmationRequired);
                        mainMethod.AppendFormatLine("\r\n\t&{0} = {1}", webForm.ConfirmMessage, this.ConfirmMessage);
                        mainMethod.AppendLine("\r\n\t&" + webForm.ConfirmationSubId + " = !\"" + this.UserSub + "\"");

                        mainMethod.AppendFormatLine("\r\n\t{0}.Visible=True", webForm.TableConditionalConfirm);
                        mainMethod.AppendFormatLine("\r\nElse");
                    }

                    // Only the non-grid path still has an open If at this point; both grid
                    // branches either emitted no If or already closed theirs.
                    if (!InsideGridColumnsNode)
                    {
                        mainMethod.AppendFormatLine("\r\nDo " + this.RequiredConfirm);
                        mainMethod.AppendFormatLine("\r\nEndIf");
                    }
                }
            }
            else
            {
                DoUserEvent(mainMethod);
            }

            // The activity-log writer receives both builders, so its output may land in the body
            // or ahead of it.
            if (HasSecurityEnabled)
                WriteActivityLogInsert(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, TransactionName, mainMethod, startOfMethodMain);

            // Condition wraps the whole method. For example, a description "&A > 0" produces "If
            // &A > 0", then every body line, then "EndIf".
            if (Condition != null)
            {
                startOfMethodMain.Append("If " + Condition.GetDescription());
                startOfMethodMain.AppendLine("");
            }

            // The body is appended after whatever startOfMethodMain already holds, such as the
            // Condition header.
            startOfMethodMain.AppendLine(mainMethod.ToString());

            if (Condition != null)
            {
                startOfMethodMain.Append("EndIf");
                startOfMethodMain.AppendLine("");
            }

            return startOfMethodMain.ToString();
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Returns null for every method definition passed in.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Returns false for every method definition passed in.
            return false;
        }

    }
}

/*
 * Generates the text of an action's main event in the target scripting language as If/Else/EndIf
 * blocks, Do calls, a For Each loop and msg calls. The user event is wrapped in an authorization
 * check when security is enabled and in a confirmation check when Confirm is Conditional. Inside
 * grid columns it also gets row-selection checks and a loop over grid lines. Variable and
 * subroutine names come from GetVariableClosedReference on the enclosing web form or grid node.
 * Activity-log text is gathered in separate builders and merged in. Generation also raises the
 * shared DoIndentCodeStatements counter.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Eventing;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop.PatternEngine.Preprocessors;
using Jalnora.SELDAZO.ObjectDesigner.Interop.CachedNodes;
using Jalnora.SELDAZO.WebPanelPatternGenerator.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Composition;
using Jalnora.SELDAZO.Metadata;
using Jalnora.SELDAZO.WebPanelBuilderGen.ActivityNotifyGenerator;
using LanviRa.Utils;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.UI.Forms;
using Jalnora.Architecture.Common.UI.Attributes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.Hidden, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedFinal, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.ProtectedFinal, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedFinal, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedFinal, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Always returns null, whatever method definition is passed in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition, without looking at it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Builds the event body by opening blocks, running the user event, closing blocks, then
		/// appending the before-event log. Trace outside a grid, with no security and Confirm not
		/// Conditional: the DoUserEvent text, then "\r\nEndIf", then "\r\n\t&amp;&lt;Reload&gt; =
		/// False" only when GridType is WithBaseTable, then the before-event log text if any.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateMainMethodContentForAction()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The cast uses as, so a parent that is not a WebFormNode gives null here. The
            // IsAuthorized, ConfirmationRequired, ConfirmMessage and TableConditionalConfirm
            // references are all read from this node.
            WebFormNode webForm = FindParent(GetFirstParent()) as WebFormNode;

            // Opens the authorization If; its Else branch and closing EndIf are emitted further
            // down under the same HasSecurityEnabled test.
            if (HasSecurityEnabled)
            {
                sb.Append("\r\nIf " + webForm.GetVariableClosedReference("IsAuthorized"));
            }

            // Filled only in the security branch below, where its text becomes the items passed to
            // the after-event log.
            StringBuilder sbActivityLogDefaultItems = new StringBuilder();

            // Opens an If on the form's ConfirmationRequired flag for conditional confirmation.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                sb.AppendFormat("\r\nIf &{0} = True", webForm.GetVariableClosedReference("ConfirmationRequired"));
            }

            if (InsideGridColumnsNode)
            {

                BaseGridNode gridNode = GetParent<BaseGridNode>();

                BaseGridNode.GridType_Enum gridTypeParent = gridNode.GridType; 
                // Only WithBaseTable and AutoLoad grids get the ResetMultirowIterator calls around
                // the selection checks.
                bool genericGrid = ((gridTypeParent == BaseGridNode.GridType_Enum.WithBaseTable) || (gridTypeParent == BaseGridNode.GridType_Enum.AutoLoad));

                BaseGridNode gridParentOfParent = GetParent<BaseGridNode>();

                BaseGridNode.GridType_Enum gridTypeParentOfParent = gridParentOfParent.GridType;

                // An Else is emitted unless the action needs the SetRowPosition subroutine and the
                // grid is Inline. The same test guards the DoUserEvent call further down.
                if (!NeedSetRowPositionSubrutine || (gridTypeParentOfParent != BaseGridNode.GridType_Enum.Inline))
                {
                    sb.AppendFormat("\r\n\tElse");
                }

                if (genericGrid)
                {
                    sb.AppendFormat("\r\nDo {0}", gridNode.GetVariableClosedReference("ResetMultirowIterator"));
                }

                // The emitted check depends on the selection mode. Multiple rejects zero and more
                // than one selected row, Single rejects zero, and Whole rejects a grid whose
                // MultiRowHasNext is False.
                if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    sb.AppendFormat("\r\nIf &{0} = 0", gridNode.GetVariableClosedReference("SelectedRows"));

                    sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorNoSelectLineMessage);

                    // The nested If on more than one row is closed by the EndIf below; the outer
                    // If on zero rows stays open.
                    sb.AppendFormat("\r\nElse");
                    sb.AppendFormat("\r\nIf &{0} > 1", gridNode.GetVariableClosedReference("SelectedRows"));
                    sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);

                    sb.Append("\r\nEndIf");

                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    sb.AppendFormat("\r\nIf &{0} = 0", gridNode.GetVariableClosedReference("SelectedRows"));
                    sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorNoSelectLineMessage);

                    {
                        sb.AppendFormat("\r\nElse");
                    }
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Whole)
                {
                    sb.AppendFormat("\r\nIf &{0} = False", gridNode.GetVariableClosedReference("MultiRowHasNext"));

                    sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorNoSelectLineMessage);

                    // The decrement and increment around the Else leave the counter unchanged
                    // overall.
                    --DoIndentCodeStatements;

                    sb.AppendFormat("\r\nElse");

                    ++DoIndentCodeStatements;
                }

                if (!NeedSetRowPositionSubrutine || (gridTypeParentOfParent != BaseGridNode.GridType_Enum.Inline))
                {
                    DoUserEvent(sb);
                }

                // Together with the increment after the loop, this leaves the counter two higher
                // than on entry in the grid branch.
                ++DoIndentCodeStatements;

                if (genericGrid)
                {

                    // For Single and Multiple selection the iterator is reset again just before
                    // the loop; Whole selection relies on the earlier reset.
                    if (EffectiveRowSelection() != RowSelectionEnum.Whole)
                    {
                        sb.AppendFormat("\r\nDo {0}", gridNode.GetVariableClosedReference("ResetMultirowIterator"));
                    }

                    // The For Each opened here is closed by the EndFor emitted in the loop tail
                    // near the end of the method.
                    sb.AppendFormat("\r\nFor Each Line in {0}", gridNode.GetVariableClosedReference("Grid"));

                }

                else
                {
                    // This line has a leading CRLF, so the For Each starts its own emitted line.
                    sb.AppendFormat("\r\nFor Each Line in {0}", gridNode.GetVariableClosedReference("Grid"));
                }

                // Calls that run after a record is saved are added only for table grids, and only
                // when confirmation is not conditional.
                if (gridParentOfParent is BaseTableNode && Confirm!=ConfirmTypeEnum.Conditional)
                {
                    BaseTableNode parentTableNode = gridParentOfParent as BaseTableNode;

                    GenerateUserEventCallsAfterRecordSaved(sb, parentTableNode, RowSelectionScope);
                }
                ++DoIndentCodeStatements;

            }
            else 
            {
                // Always true in this else branch, so only the Confirm test decides whether the
                // user event is emitted here.
                if (!InsideGridColumnsNode)
                {
                    if (Confirm != ConfirmTypeEnum.Conditional)
                    {
                        DoUserEvent(sb);
                    }
                }
                // Outside a grid the counter ends one higher than on entry.
                ++DoIndentCodeStatements;
            }

            // Holds the before-event log, which is appended after all other text, once every block
            // is closed.
            StringBuilder sb1 = new StringBuilder();

            // The last text argument is the log class name followed by the Activity variable in
            // parentheses.
            if (ActivityLogValue == ActivityLogValue.BeforeExecutingExplicitEvents)
            {
                OnBeforeDoEventLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ClassName, ActivityLogClass.ToString() + "(" + StandardVariables.Activity.ToString() + ")", sb1);
            }
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // &ConfirmationRequired = True
                sb.AppendFormat("\r\n\tIf &{0} = True", webForm.GetVariableClosedReference("ConfirmationRequired"));

                // In a grid with a non-empty ItemSelected reference, the user event runs when an
                // item is selected. Otherwise the conditional-confirm table is shown, but only if
                // the SetRowPosition subroutine is needed. With an empty reference the table is
                // always shown.
                if (base.IsInsideParentType<BaseGridNode>())
                {
                    BaseGridNode parentGridNode = base.GetParent<BaseGridNode>();
                    if (!parentGridNode.GetVariableClosedReference("ItemSelected").Equals(string.Empty))
                    {
                        sb.AppendFormat("\r\nIf &{0}", parentGridNode.GetVariableClosedReference("ItemSelected"));

                        DoUserEvent(sb);

                        sb.AppendFormat("\r\n\tElse");
                        if (NeedSetRowPositionSubrutine)
                        {
                            sb.AppendFormat("\r\n\t\t{0}.Visible=True", webForm.GetVariableClosedReference("TableConditionalConfirm"));
                        }
                        sb.AppendFormat("\r\nEndIf");
                    }
                    else
                    {
                        sb.AppendFormat("\r\n{0}.Visible=True", webForm.GetVariableClosedReference("TableConditionalConfirm"));
                    }
                }

                // The Else of the confirmation If stores ConfirmMessage in the form's
                // ConfirmMessage variable and runs the user event.
                sb.AppendFormat("\r\nElse");
                sb.AppendFormat("\r\n\t&{0} = {1}", webForm.GetVariableClosedReference("ConfirmMessage"), ConfirmMessage);
                DoUserEvent(sb);

            }

            if (HasSecurityEnabled)
            {
                sb.Append("\r\nElse");

                //	Acción qué sucede si el usuario no tiene permisos suficientes.
                if (ActivityLogValue == ActivityLogValue.ExplicitEventAutomatically)
                {
                    // The new(), PgmName, EntityName and StandardActivityType lines are written
                    // only in ExplicitEventAutomatically mode. The TransactionName and
                    // UserActivityType lines depend only on their strings being non-empty.
                    sbActivityLogDefaultItems.AppendLine(StandardVariables.Activity.ToString() + " = new()");

                    sbActivityLogDefaultItems.AppendLine(StandardVariables.Activity.ToString() + ".PgmName = &PgmName");
                }

                if (ActivityLogValue == ActivityLogValue.ExplicitEventAutomatically)
                {
                    sbActivityLogDefaultItems.AppendLine(StandardVariables.Activity.ToString() + ".EntityName = !\"" + EntityName + "\"");
                }

                if (!string.IsNullOrEmpty(TransactionName))
                {
                    // For example, a TransactionName of Orders produces the line
                    // <Activity>.TransactionName = !"Orders".
                    sbActivityLogDefaultItems.AppendLine(StandardVariables.Activity.ToString() + ".TransactionName = !\"" + TransactionName + "\"");
                }

                if (!string.IsNullOrEmpty(ActivityName))
                {
                    sbActivityLogDefaultItems.AppendLine(StandardVariables.Activity.ToString() + ".UserActivityType = !\"" + ActivityName + "\"");
                }

                if (ActivityLogValue == ActivityLogValue.ExplicitEventAutomatically)
                {
                    sbActivityLogDefaultItems.AppendLine(StandardVariables.Activity.ToString() + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType.ToString());
                }

                if (NotificationUser == NotificationUserEnum.NotifyGeneration)
                {
                    // Appends the user-notification procedure code when notification generation is
                    // enabled.
                    sbActivityLogDefaultItems.AppendLine(NotificationUserServiceGenerator.GetNotifyUserUserProcedureCode(this));
                }

                // Replaces every $$Activity$$ token in the gathered text with the Activity
                // variable name.
                if (!string.IsNullOrEmpty(sbActivityLogDefaultItems.ToString()))
                {
                    string itemsToAdd = sbActivityLogDefaultItems.ToString();
                    itemsToAdd = itemsToAdd.Replace("$$Activity$$", StandardVariables.Activity.ToString());
                    sbActivityLogDefaultItems = new StringBuilder();
                    sbActivityLogDefaultItems.Append(itemsToAdd);
                }

                StringBuilder sbActivityLogItems = new StringBuilder();
                // Each {0} item in the gathered text is replaced with an empty string.
                sbActivityLogItems.AppendFormat(sbActivityLogDefaultItems.ToString(), "");

                // The after-event log is generated only in the security branch, because its item
                // text is built only here.
                OnAfterDoEventLog(ActivityLogClass, StandardVariables.Activity.ToString(), ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ClassName, ActivityLogClass.ToString() + "(" + StandardVariables.Activity.ToString() + ")", sbActivityLogItems);

                // Inside grid columns the iterator is advanced unless selection is Whole. A
                // conditional confirm also gets an Else that shows the confirmation table. The
                // no-selection message and a closing EndIf follow.
                if (InsideGridColumnsNode)
                {
                    BaseGridNode gridNode = GetParent<BaseGridNode>();
                    if (EffectiveRowSelection() != RowSelectionEnum.Whole)
                    {
                        sb.AppendFormat("\r\nDo {0}", gridNode.GetVariableClosedReference("GetNextMultirowItem"));
                    }
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendFormat("\r\nElse");
                        sb.AppendFormat("\r\n\t\t{0}.Visible=True", webForm.GetVariableClosedReference("TableConditionalConfirm"));
                        sb.AppendFormat("\r\nEndIf");
                    }
                    sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                    sb.Append("\r\nEndIf");
                }
                else
                {
                    sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                    sb.Append("\r\nEndIf");
                }
            }
            else
            {
                // Without security, only a single EndIf is emitted here.
                sb.Append("\r\nEndIf");
            }

            // Starts from the action's own grid type; inside grid columns it is replaced by the
            // parent grid's type.
            BaseGridNode.GridType_Enum gridType = GridType;

            if (InsideGridColumnsNode)
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                gridType = gridNode.GridType;

                // Grids of type AutoLoad and WithBaseTable advance to the next multirow item here.
                if ((gridType == BaseGridNode.GridType_Enum.AutoLoad) || (gridType == BaseGridNode.GridType_Enum.WithBaseTable))
                {
                    sb.AppendFormat("\r\n\tDo {0}", gridNode.GetVariableClosedReference("GetNextMultirowItem"));
                }

                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    // For conditional confirmation, the grid's Reload flag is set to False.
                    sb.AppendFormat("\r\n\t&{0} = False", gridNode.GetVariableClosedReference("Reload"));
                }

                BaseGridNode parentGridNode = base.GetParent<BaseGridNode>();
                if (parentGridNode.GridType == BaseGridNode.GridType_Enum.Inline)
                {
                    if ((gridType == BaseGridNode.GridType_Enum.AutoLoad) || (gridType == BaseGridNode.GridType_Enum.WithBaseTable))
                    {
                        gridType = BaseGridNode.GridType_Enum.WithoutBaseTable;
                    }
                }

            }
            else
            {
                // Outside a grid, the form's Reload flag is set to False only when GridType is
                // WithBaseTable.
                WebFormNode parentwfn = base.GetParent<WebFormNode>();
                if (gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    sb.AppendFormat("\r\n\t&{0} = False", parentwfn.GetVariableClosedReference("Reload"));
                }
            }

            if (InsideGridColumnsNode)
            {

                // Emits the loop tail: a MultiRowHasNext test, an increment of SelectedRows, and
                // an advance of the iterator. It ends with EndFor.
                BaseGridNode gridNode = GetParent<BaseGridNode>();

                // If &MultiRowHasNext = False
			    sb.AppendFormat("\r\nIf &{0} = False", gridNode.GetVariableClosedReference("MultiRowHasNext"));

                // &SelectedRows += 1
                sb.AppendFormat("\r\n\t&{0}+=1", gridNode.GetVariableClosedReference("SelectedRows"));

                // Do GetNextMultirowItem
                sb.AppendFormat("\r\nDo {0}", gridNode.GetVariableClosedReference("GetNextMultirowItem"));

                // EndFor
                sb.Append("\r\nEndFor");

                // If &ItemSelected = False
                if (EffectiveRowSelection()==RowSelectionEnum.Multiple)
                {
                    // After the loop, Multiple selection shows the no-selection message when no
                    // item was selected. Every other mode only emits a closing EndIf.
                    sb.AppendFormat("\r\nIf &{0} = False", gridNode.GetVariableClosedReference("ItemSelected"));

                    // &ItemSelected = False
                    sb.AppendFormat("\r\n\t&{0} = False", gridNode.GetVariableClosedReference("ItemSelected"));

                    sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);

                    // EndIf
                    sb.Append("\r\nEndIf");
                }
                else 
                {
                    sb.AppendFormat("\r\nEndIf");
                }

            }

            // The before-event log text is appended last. It is empty unless ActivityLogValue is
            // BeforeExecutingExplicitEvents.
            sb.Append(sb1);
            return sb.ToString();
        }
	}
}

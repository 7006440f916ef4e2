/*
 * Builds, as text, the body of a standalone action's main event in the generated language's
 * syntax. The static helper fills a grid's selected-items collection, either from all selected
 * rows or by matching them against the grid lines. The instance method picks a layout from the
 * action's placement and row-selection mode, and can wrap the user event in a conditional
 * confirmation. That confirmation stores the message, runs the required-confirm subroutine,
 * records which user subroutine to resume, and shows the confirm table. The finished body can then
 * be wrapped in an authorization check with an optional activity-log branch.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

using JalnoraCommon = Artech.Architecture.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]

	[VariableDef("Action", VariableVisibilityType_Enum.Instance, "{InternalName}_Action", true)]
	[VariableDef("Activity")]

	[ControlDef("ActionControl", ControlType_Enum.VCL, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		/// <summary>
		/// Any scope other than the exact string "AllSelectedRows" rebuilds the list from scratch.
		/// For each selected item it scans the grid lines, adds the item on the first line whose
		/// keys match, then exits the line loop. So each item is added at most once.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.SelectedItems + " = &" + baseGridNode.AllSelectedItems);
			}
			else
			{
				sb.AppendLine("&" + baseGridNode.SelectedItems + " = new()");
				sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendLine("For Each Line in " + baseGridNode.Grid);
				// The helper writes the key-matching condition that the EndIf appended below
				// closes, so the Add and Exit lines fall inside it.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(
					sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(),
					baseGridNode.SelectedItem);
				sb.AppendLine("&" + baseGridNode.SelectedItems + ".Add(&" + baseGridNode.SelectedItem + ")");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder sb = new StringBuilder();
			// The enclosing web form supplies the shared confirm message, confirm flag,
			// subroutine-id variable and confirm table names used by every confirmation branch.
			WebFormNode wfNode = base.GetParent(typeof(WebFormNode)) as WebFormNode;

			// Grid-level actions take the selection-aware path. Actions elsewhere, including grid
			// columns, use the simpler path in the else branch.
			if (InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode gridNode = base.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum type = gridNode.GridType;

				// If the effective selection matches none of the three handled values, nothing is
				// appended and only the security wrapping, if enabled, is emitted.
				if (this.EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// When confirmation is required, the user subroutine name is stored in
					// ConfirmationSubId instead of running the event, and the confirm table is
					// shown. Otherwise the Else branch runs the user event at once.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", wfNode.ConfirmMessage, ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", this.RequiredConfirm);
						sb.AppendFormat("\r\n\tIf &{0} = True", wfNode.ConfirmationRequired);
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", wfNode.ConfirmationSubId, UserSub);
						// Only these two grid types have their Reload flag cleared before a
						// confirmation or message is shown.
						if (type == BaseGridNode.GridType_Enum.WithoutBaseTable || type == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", gridNode.Reload);
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							// Call subroutine to set the page row position after a run.
							Confirmation_SetRowPosition(gridNode, sb);
						}
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", wfNode.TableConditionalConfirm);
						sb.AppendLine("\r\n\tElse");
						DoUserEvent(sb);
						sb.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(sb);
					}
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					if (gridNode.SupportsForEachLine)
					{
						AppendMainMethodMultipleSelectionScopeCode(sb, gridNode, this.RowSelectionScope);
					}
					// The iterator is reset and the first selected item fetched. MultiRowHasNext
					// being False then means no row is selected, which triggers the no-selection
					// message.
					sb.AppendFormat("Do {0}", gridNode.ResetMultirowIterator());
					sb.AppendFormat("\r\nDo {0}", gridNode.GetNextMultirowItem());
					sb.AppendFormat("\r\nIf &{0} = False", gridNode.MultiRowHasNext);
					if (type == BaseGridNode.GridType_Enum.WithoutBaseTable || type == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						sb.AppendFormat("\r\n\t&{0} = False", gridNode.Reload);
					}
					sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					sb.AppendLine("\r\nElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", wfNode.ConfirmMessage, ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", this.RequiredConfirm);
						sb.AppendFormat("\r\n\tIf &{0} = True", wfNode.ConfirmationRequired);
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", wfNode.ConfirmationSubId, UserSub);
						if (type == BaseGridNode.GridType_Enum.WithoutBaseTable || type == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", gridNode.Reload);
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							Confirmation_SetRowPosition(gridNode, sb);
						}
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", wfNode.TableConditionalConfirm);
						sb.AppendLine("\r\n\tElse");
						// The iterator is reset again because the selection check above already
						// advanced it, so the user event walks the selection from its first item.
						sb.AppendLine("Do " + gridNode.ResetMultirowIterator());
						DoUserEvent(sb);
						sb.Append("\r\n\tEndIf");
					}
					else
					{
						sb.AppendLine("Do " + gridNode.ResetMultirowIterator());
						DoUserEvent(sb);
					}
					sb.Append("\r\nEndIf");
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// Grids with line iteration count the selected lines instead. For example, two
					// selected lines give SelectedRows = 2, which passes the "= 0" test and hits
					// the "> 1" message. Exactly one selected line reaches the Else below.
					if (gridNode.SupportsForEachLine)
					{
						sb.AppendLine("&" + gridNode.SelectedRows + " = 0");
						sb.AppendLine("For Each Line in " + gridNode.Grid);
						sb.AppendLine("If &" + gridNode.ItemSelected);
						sb.AppendLine("&" + gridNode.SelectedRows + "+=1");
						sb.AppendLine("EndIf");
						sb.AppendLine("EndFor");
						sb.AppendLine("If &" + gridNode.SelectedRows + " = 0");
						sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						sb.AppendLine("Else");
						sb.AppendLine("If &" + gridNode.SelectedRows + " > 1");
						sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Without line iteration, the first fetch proves at least one item is
						// selected. A successful second fetch proves more than one, which triggers
						// the too-many message.
						sb.AppendFormat("\r\nDo {0}", gridNode.ResetMultirowIterator());
						sb.AppendFormat("\r\nDo {0}", gridNode.GetNextMultirowItem());
						sb.AppendFormat("\r\nIf &{0} = False", gridNode.MultiRowHasNext);
						if (type == BaseGridNode.GridType_Enum.WithoutBaseTable || type == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t&{0} = False", gridNode.Reload);
						}
						sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sb.Append("\r\nElse");
						sb.AppendFormat("\r\n\tDo {0}", gridNode.GetNextMultirowItem());
						sb.AppendFormat("\r\n\tIf &{0} = True", gridNode.MultiRowHasNext);
						if (type == BaseGridNode.GridType_Enum.WithoutBaseTable || type == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", gridNode.Reload);
						}
						sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// Both sub-branches leave two If blocks open. This Else belongs to the inner
					// one, and the two EndIf lines appended after the confirmation code close them
					// both.
					sb.AppendLine("\r\n\tElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t\t&{0} = {1}", wfNode.ConfirmMessage, ConfirmMessage);
						sb.AppendFormat("\r\n\t\tDo {0}", this.RequiredConfirm);
						sb.AppendFormat("\r\n\t\tIf &{0} = True", wfNode.ConfirmationRequired);
						sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", wfNode.ConfirmationSubId, UserSub);
						if (type == BaseGridNode.GridType_Enum.WithoutBaseTable || type == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", gridNode.Reload);
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							Confirmation_SetRowPosition(gridNode, sb);
						}
						sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", wfNode.TableConditionalConfirm);
						sb.AppendLine("\r\n\t\tElse");
						// The reset is needed only on the iterator path, whose checks above
						// consumed items. The line-counting path never touched the iterator.
						if (!gridNode.SupportsForEachLine)
						{
							sb.AppendLine("Do " + gridNode.ResetMultirowIterator());
						}
						DoUserEvent(sb);
						sb.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!gridNode.SupportsForEachLine)
						{
							sb.AppendLine("Do " + gridNode.ResetMultirowIterator());
						}
						DoUserEvent(sb);
					}
					sb.Append("\r\n\tEndIf");
					sb.Append("\r\nEndIf");
				}
			}
			else
			{
				// Outside grid actions, the confirmation still stores the message and subroutine
				// id. Reload clearing and row positioning apply only when the action sits in a
				// grid's columns node.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					sb.AppendFormat("&{0} = {1}", wfNode.ConfirmMessage, ConfirmMessage);
					sb.AppendFormat("\r\nDo {0}", this.RequiredConfirm);
					sb.AppendFormat("\r\nIf &{0} = True", wfNode.ConfirmationRequired);
					sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", wfNode.ConfirmationSubId, UserSub);
					// The parent grid is looked up unconditionally but is used only inside the
					// columns-node branch.
					BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
					if (InsideGridColumnsNode)
					{
						BaseGridNode.GridType_Enum parentGridType = parentGrid.GridType;
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t&{0} = False", parentGrid.Reload);
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							Confirmation_SetRowPosition(parentGrid, sb);
						}
					}
					sb.AppendFormat("\r\n\t{0}.Visible=True", wfNode.TableConditionalConfirm);
					sb.AppendLine("\r\nElse");
					DoUserEvent(sb);
					sb.Append("\r\nEndIf");
				}
				else
				{
					DoUserEvent(sb);
				}
			}

			StringBuilder sbResult = new StringBuilder();
			// With security enabled, an activity object is filled from the entity, transaction,
			// activity names and program name. The generated body becomes the branch that runs
			// only when SELDAZOIsAuthorizedActivity approves it.
			if (HasSecurityEnabled)
			{
				sbResult.AppendLine(StandardVariables.Activity + " = new()");
				sbResult.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + EntityName + "\"");
				sbResult.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + TransactionName + "\"");
				sbResult.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + this.ActivityName + "\"");
				sbResult.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
				sbResult.AppendLine(StandardVariables.Activity + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				sbResult.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity + ")");
			}
			sbResult.AppendLine(sb.ToString());
			if (HasSecurityEnabled)
			{
				// The Else branch with the activity-log call is emitted only when logging is set
				// to Yes. The EndIf is always written so the authorization If is closed either
				// way.
				if (ActivityLogValue == ActivityLogValue.Yes)
				{
					sbResult.AppendLine("Else");
					BaseGridNode.SELDAZOActivityLog(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.KBObject, StandardMethods.ActivityLog + "(" + StandardVariables.Activity + ")", sbResult);
				}
				sbResult.AppendLine("EndIf");
			}

			return sbResult.ToString();
		}
	}
}

/*
 * Builds the generated event-code text for a standalone action button and returns it as one
 * string. The code first picks a branch by where the node sits (in a grid's actions node or
 * elsewhere) and by the effective row selection. Each branch appends generated lines to a
 * StringBuilder. A conditional confirmation can wrap the user event, which is emitted through
 * DoUserEvent. When security is enabled, the body is then wrapped in an authorization check on an
 * Activity variable, with optional logging. The IMethodsGenerator members give the same answer for
 * every method definition.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using LanviRa.Utils;
using System.Drawing.Design;
using System.ComponentModel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Entities.Conditions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// These attributes declare the button control, subroutines, events and variables for this
	/// node. Each name template embeds {InternalName}, so the names differ per action node.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			// sb holds only the action body; the security wrapper built later in code surrounds
			// it.
			StringBuilder sb = new StringBuilder();
			// Only the Conditional-confirm paths read parent. If the root is not a WebFormNode,
			// the as-cast gives null and those paths throw NullReferenceException.
			WebFormNode parent = Designer.RootNode as WebFormNode;
			// Both conditions must hold. An action in a grid's columns node, or outside any grid,
			// falls through to the else branch below.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = grid.GridTypeEnum;
				// EffectiveRowSelection is checked against None, Multiple and Single in turn. Any
				// other value appends nothing to sb, so only the security wrapper, if any, is
				// produced.
				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Conditional confirm: set the message, run RequiredConfirm, and if
					// confirmation is required, store the UserSub name and show
					// TableConditionalConfirm. Otherwise the user event runs at once.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", parent.GetVariableName("ConfirmMessage"), this.ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True", parent.GetVariableName("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", parent.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						// Reload is set to False only for the WithoutBaseTable and WithBaseTable
						// grid types; other grid types skip the assignment.
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
							sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariableName("Reload"));
						// When NeedSetRowPositionSubrutine is set, the grid appends its
						// SetRowPosition call before the confirm table is shown.
						if (NeedSetRowPositionSubrutine)
							grid.CallSetRowPosition(sb);
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", parent.GetControlName("TableConditionalConfirm"));
						sb.AppendLine("\r\n\tElse");
						DoUserEvent(sb);
						sb.AppendLine("EndIf");
					}
					else
						DoUserEvent(sb);
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// Grids that select through For Each Line get a row-selection scope block
					// before the iterator checks.
					if (grid.UsesForEachLineSelection)
						GridHelper.AppendRowSelectionScope(sb, grid, RowSelectionScope);

					// The iterator is reset and one item fetched. If MultiRowHasNext is False, no
					// row is selected and the error message is shown instead of running the
					// action.
					sb.AppendFormat("Do {0}", grid.GetMethodName("ResetMultirowIterator"));
					sb.AppendFormat("\r\nDo {0}", grid.GetMethodName("GetNextMultirowItem"));
					sb.AppendFormat("\r\nIf &{0} = False", grid.GetVariableName("MultiRowHasNext"));
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						sb.AppendFormat("\r\n\t&{0} = False", grid.GetVariableName("Reload"));
					sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					sb.AppendLine("\r\nElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", parent.GetVariableName("ConfirmMessage"), this.ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True", parent.GetVariableName("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", parent.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
							sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariableName("Reload"));
						if (NeedSetRowPositionSubrutine)
							grid.CallSetRowPosition(sb);
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", parent.GetControlName("TableConditionalConfirm"));
						sb.AppendLine("\r\n\tElse");
						// The reset rewinds the iterator that the GetNextMultirowItem check
						// already advanced, so the user event starts from the first selected row.
						sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
						sb.Append("\r\n\tEndIf");
					}
					else
					{
						sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
					}
					sb.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// For-each-line grids count the selected rows into SelectedRows. A count of 0
					// shows the no-selection message and a count above 1 shows the more-than-one
					// message.
					if (grid.UsesForEachLineSelection)
					{
						sb.AppendLine("&" + grid.GetVariableName("SelectedRows") + " = 0");
						sb.AppendLine("For Each Line in " + grid.GetControlName("Grid"));
						sb.AppendLine("If &" + grid.GetVariableName("ItemSelected"));
						sb.AppendLine("&" + grid.GetVariableName("SelectedRows") + "+=1");
						sb.AppendLine("EndIf");
						sb.AppendLine("EndFor");
						sb.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " = 0");
						sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						sb.AppendLine("Else");
						sb.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " > 1");
						sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// The iterator variant fetches twice. If the first fetch finds nothing, no
						// row is selected. If the second fetch still has a next item, at least two
						// rows are selected. Example: with one row selected, HasNext is True and
						// then False, so control reaches the action.
						sb.AppendFormat("\r\nDo {0}", grid.GetMethodName("ResetMultirowIterator"));
						sb.AppendFormat("\r\nDo {0}", grid.GetMethodName("GetNextMultirowItem"));
						sb.AppendFormat("\r\nIf &{0} = False", grid.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
							sb.AppendFormat("\r\n\t&{0} = False", grid.GetVariableName("Reload"));
						sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sb.Append("\r\nElse");
						sb.AppendFormat("\r\n\tDo {0}", grid.GetMethodName("GetNextMultirowItem"));
						sb.AppendFormat("\r\n\tIf &{0} = True", grid.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
							sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariableName("Reload"));
						sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// Both variants share this Else, which is reached only when exactly one row is
					// selected.
					sb.AppendLine("\r\n\tElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t\t&{0} = {1}", parent.GetVariableName("ConfirmMessage"), this.ConfirmMessage);
						sb.AppendFormat("\r\n\t\tDo {0}", GetMethodName("RequiredConfirm"));
						sb.AppendFormat("\r\n\t\tIf &{0} = True", parent.GetVariableName("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", parent.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
							sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariableName("Reload"));
						if (NeedSetRowPositionSubrutine)
							grid.CallSetRowPosition(sb);
						sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", parent.GetControlName("TableConditionalConfirm"));
						sb.AppendLine("\r\n\t\tElse");
						// Only the iterator variant advanced the iterator, so only that variant
						// resets it before the user event.
						if (!grid.UsesForEachLineSelection)
							sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
						sb.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!grid.UsesForEachLineSelection)
							sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
					}
					// These two EndIfs close the inner selection If and the outer If that both
					// variants open.
					sb.Append("\r\n\tEndIf");
					sb.Append("\r\nEndIf");
				}
			}
			else
			{
				// This path covers actions outside a grid's actions node, including grid column
				// actions. It has no row-selection checks.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					sb.AppendFormat("&{0} = {1}", parent.GetVariableName("ConfirmMessage"), this.ConfirmMessage);
					sb.AppendFormat("\r\nDo {0}", GetMethodName("RequiredConfirm"));
					sb.AppendFormat("\r\nIf &{0} = True", parent.GetVariableName("ConfirmationRequired"));
					sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", parent.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
					// columnsGrid is fetched here but used only when InsideGridColumnsNode is set.
					BaseGridNode columnsGrid = GetParent<BaseGridNode>();
					if (InsideGridColumnsNode)
					{
						BaseGridNode.GridType_Enum columnsGridType = columnsGrid.GridTypeEnum;
						if (columnsGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || columnsGridType == BaseGridNode.GridType_Enum.WithBaseTable)
							sb.AppendFormat("\r\n\t&{0} = False", columnsGrid.GetVariableName("Reload"));
						if (NeedSetRowPositionSubrutine)
							columnsGrid.CallSetRowPosition(sb);
					}
					sb.AppendFormat("\r\n\t{0}.Visible=True", parent.GetControlName("TableConditionalConfirm"));
					sb.AppendLine("\r\nElse");
					DoUserEvent(sb);
					sb.Append("\r\nEndIf");
				}
				else
					DoUserEvent(sb);
			}

			// code is the final output: an optional authorization header, the body from sb, then
			// an optional Else and EndIf.
			StringBuilder code = new StringBuilder();
			// With security enabled, the Activity variable is filled with entity, transaction,
			// activity type and program name, and the body runs only if
			// SELDAZOIsAuthorizedActivity accepts it.
			if (HasSecurityEnabled)
			{
				string activity = StandardVariablesHelper.GetVariableName(StandardVariables.Activity);
				code.AppendLine(activity + " = new()");
				code.AppendLine(activity + ".EntityName = !\"" + EntityName + "\"");
				code.AppendLine(activity + ".TransactionName = !\"" + TransactionName + "\"");
				code.AppendLine(activity + ".UserActivityType = !\"" + ActivityName + "\"");
				code.AppendLine(activity + ".PgmName = &PgmName");
				code.AppendLine(activity + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				code.AppendLine("If SELDAZOIsAuthorizedActivity(" + activity + ")");
			}
			code.AppendLine(sb.ToString());
			if (HasSecurityEnabled)
			{
				// An Else branch that logs the refused activity through the log procedure is
				// emitted only when ActivityLogValue equals the enum value 1. Any other value
				// emits no Else.
				if (ActivityLogValue == (LanviRa.Utils.ActivityLogValue)1)
				{
					string activity = StandardVariablesHelper.GetVariableName(StandardVariables.Activity);
					code.AppendLine("Else");
					ActivityLogHelper.AppendActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetActivityObjectName(),
						ActivityLogHelper.GetLogProcedureName() + "(" + activity + ")", code);
				}
				// This EndIf closes the authorization If whether or not the logging Else was
				// added.
				code.AppendLine("EndIf");
			}

			return code.ToString();
		}

		#region IMethodsGenerator Members

		/// <summary>
		/// Returns null for every method definition passed in.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition passed in.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion
	}
}

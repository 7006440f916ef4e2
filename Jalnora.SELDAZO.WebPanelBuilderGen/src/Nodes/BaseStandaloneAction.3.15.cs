/*
 * Builds the script text for the body of a standalone action's main event and returns it as a
 * string. It first fills one builder with the event logic, and then wraps that text in a second
 * builder. The event logic depends on whether the action sits in a grid's actions node and, if so,
 * on the effective row selection mode (none, single or multiple). Each path may add a conditional
 * confirmation step before the user event runs. When security is enabled, the wrapper adds an
 * authorization check around the logic and can add activity-log code for the unauthorized branch.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Normal, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Private, MethodVisibilityType_Enum.Normal, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns the generated lines, one statement per line, and has no side effects on the
		/// node. The confirmation lines, the user-event call and the row-position lines come from
		/// the helper methods in the same class and from the grid.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			// Holds only the event logic; it is added to the security wrapper only after every
			// branch has been emitted.
			StringBuilder eventSensitiveContent = new StringBuilder();
			// The form is only used on the Conditional confirm paths, where it supplies the names
			// of the ConfirmMessage, ConfirmationRequired and ConfirmationSubId variables.
			WebFormNode webForm = this.Designer.RootNode as WebFormNode;

			// The grid-aware branch needs both conditions; an action with a grid ancestor but
			// outside the actions node takes the generic path below.
			if (this.InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode grid = base.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = grid.GetBaseTableType();
				// Grids of type WithoutBaseTable or SDT get a Reload = False line before each
				// message or confirm dialog; other grid types never get it.
				bool reloadGrid = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.SDT;

				// If the effective selection matches none of the three modes tested here, the grid
				// branch adds nothing and the wrapper holds empty logic.
				if (this.EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Confirm pattern: set the message, call RequiredConfirm, and if confirmation
					// is needed store the UserSub name in ConfirmationSubId and show the dialog;
					// otherwise run the user event at once.
					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						eventSensitiveContent.AppendLine("&" + webForm.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
						eventSensitiveContent.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
						eventSensitiveContent.AppendLine("If &" + webForm.GetVariableName("ConfirmationRequired") + " = True");
						eventSensitiveContent.AppendLine("&" + webForm.GetVariableName("ConfirmationSubId") + " = !\"" + this.GetMethodName("UserSub") + "\"");
						if (reloadGrid)
						{
							eventSensitiveContent.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							grid.AppendSetRowPositionCode(eventSensitiveContent);
						}
						AppendDisplayConfirmDialogCode(eventSensitiveContent, webForm);
						eventSensitiveContent.AppendLine("Else");
						DoUserEvent(eventSensitiveContent);
						eventSensitiveContent.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(eventSensitiveContent);
					}
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// The selection-scope code is emitted before the iterator reset, so it runs
					// before the first item is fetched.
					if (grid.HasSelectionColumn())
					{
						AppendMultipleSelectionScopeCode(eventSensitiveContent, grid, this.RowSelectionScope);
					}
					// Fetching the first item decides the branch: if MultiRowHasNext is False, no
					// row is selected and the no-selection message is shown. This opens one If,
					// which is closed at the end of this block.
					eventSensitiveContent.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
					eventSensitiveContent.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
					eventSensitiveContent.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
					if (reloadGrid)
					{
						eventSensitiveContent.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
					}
					eventSensitiveContent.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
					eventSensitiveContent.AppendLine("Else");
					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						eventSensitiveContent.AppendLine("&" + webForm.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
						eventSensitiveContent.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
						eventSensitiveContent.AppendLine("If &" + webForm.GetVariableName("ConfirmationRequired") + " = True");
						eventSensitiveContent.AppendLine("&" + webForm.GetVariableName("ConfirmationSubId") + " = !\"" + this.GetMethodName("UserSub") + "\"");
						if (reloadGrid)
						{
							eventSensitiveContent.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							grid.AppendSetRowPositionCode(eventSensitiveContent);
						}
						AppendDisplayConfirmDialogCode(eventSensitiveContent, webForm);
						eventSensitiveContent.AppendLine("Else");
						DoUserEvent(eventSensitiveContent);
						eventSensitiveContent.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(eventSensitiveContent);
					}
					eventSensitiveContent.AppendLine("EndIf");
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					if (grid.HasSelectionColumn())
					{
						// The loop counts the ticked rows. For example, two ticked rows give
						// SelectedRows = 2, so the first test fails and the "> 1" test shows the
						// more-than-one message. Two Ifs are left open here.
						eventSensitiveContent.AppendLine("&" + grid.GetVariableName("SelectedRows") + " = 0");
						eventSensitiveContent.AppendLine("For Each Line in " + grid.GetControlName("Grid"));
						eventSensitiveContent.AppendLine("If &" + grid.GetVariableName("ItemSelected"));
						eventSensitiveContent.AppendLine("&" + grid.GetVariableName("SelectedRows") + "+=1");
						eventSensitiveContent.AppendLine("EndIf");
						eventSensitiveContent.AppendLine("EndFor");
						eventSensitiveContent.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " = 0");
						eventSensitiveContent.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						eventSensitiveContent.AppendLine("Else");
						eventSensitiveContent.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " > 1");
						eventSensitiveContent.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// A lookahead check: the first fetch must find an item and the second
						// fetch must not. One row passes; two rows fail at the second
						// MultiRowHasNext test. This also leaves two Ifs open.
						eventSensitiveContent.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						eventSensitiveContent.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
						eventSensitiveContent.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
						if (reloadGrid)
						{
							eventSensitiveContent.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
						eventSensitiveContent.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						eventSensitiveContent.AppendLine("Else");
						eventSensitiveContent.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
						eventSensitiveContent.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = True");
						if (reloadGrid)
						{
							eventSensitiveContent.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
						eventSensitiveContent.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					// This Else belongs to the innermost open If, so what follows runs only when
					// exactly one row is selected.
					eventSensitiveContent.AppendLine("Else");
					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						eventSensitiveContent.AppendLine("&" + webForm.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
						eventSensitiveContent.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
						eventSensitiveContent.AppendLine("If &" + webForm.GetVariableName("ConfirmationRequired") + " = True");
						eventSensitiveContent.AppendLine("&" + webForm.GetVariableName("ConfirmationSubId") + " = !\"" + this.GetMethodName("UserSub") + "\"");
						if (reloadGrid)
						{
							eventSensitiveContent.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							grid.AppendSetRowPositionCode(eventSensitiveContent);
						}
						AppendDisplayConfirmDialogCode(eventSensitiveContent, webForm);
						eventSensitiveContent.AppendLine("Else");
						// With no selection column, the iterator is reset before the user event,
						// because the two lookahead fetches above already moved it forward.
						if (!grid.HasSelectionColumn())
						{
							eventSensitiveContent.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(eventSensitiveContent);
						eventSensitiveContent.AppendLine("EndIf");
					}
					else
					{
						if (!grid.HasSelectionColumn())
						{
							eventSensitiveContent.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(eventSensitiveContent);
					}
					// These two EndIfs close the pair of Ifs opened by either single-selection
					// variant.
					eventSensitiveContent.AppendLine("EndIf");
					eventSensitiveContent.AppendLine("EndIf");
				}
			}
			else
			{
				if (this.Confirm == ConfirmTypeEnum.Conditional)
				{
					eventSensitiveContent.AppendLine("&" + webForm.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
					eventSensitiveContent.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
					eventSensitiveContent.AppendLine("If &" + webForm.GetVariableName("ConfirmationRequired") + " = True");
					eventSensitiveContent.AppendLine("&" + webForm.GetVariableName("ConfirmationSubId") + " = !\"" + this.GetMethodName("UserSub") + "\"");
					// The grid found here is only used when IsInitializedInLoadEvent() is true; on
					// other calls, no grid lines are emitted.
					BaseGridNode gridInSameLevel = base.GetParent<BaseGridNode>();
					if (this.IsInitializedInLoadEvent())
					{
						BaseGridNode.GridType_Enum gridInSameLevelType = gridInSameLevel.GetBaseTableType();
						if (gridInSameLevelType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridInSameLevelType == BaseGridNode.GridType_Enum.SDT)
						{
							eventSensitiveContent.AppendLine("&" + gridInSameLevel.GetVariableName("Reload") + " = False");
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							gridInSameLevel.AppendSetRowPositionCode(eventSensitiveContent);
						}
					}
					AppendDisplayConfirmDialogCode(eventSensitiveContent, webForm);
					eventSensitiveContent.AppendLine("Else");
					DoUserEvent(eventSensitiveContent);
					eventSensitiveContent.AppendLine("EndIf");
				}
				else
				{
					DoUserEvent(eventSensitiveContent);
				}
			}

			// The outer builder; without security it holds just the event logic plus the extra
			// newline added by AppendLine.
			StringBuilder activityContent = new StringBuilder();
			if (this.HasSecurityEnabled)
			{
				// The activity object is filled with the entity, transaction, activity name,
				// program name and standard type. It is then passed to the authorization check,
				// whose If wraps the event logic.
				activityContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + " = new()");
				activityContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".EntityName = !\"" + this.EntityName + "\"");
				activityContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".TransactionName = !\"" + this.TransactionName + "\"");
				activityContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".UserActivityType = !\"" + this.ActivityName + "\"");
				activityContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".PgmName = &PgmName");
				activityContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".StandardActivityType = K2BStandardActivityType." + this.StandardActivityType);
				activityContent.AppendLine("If K2BIsAuthorizedActivity(" + GetStandardVariableName(StandardVariables.Activity) + ")");
			}
			// The inner text already ends with a newline, so AppendLine leaves one blank line
			// after it.
			activityContent.AppendLine(eventSensitiveContent.ToString());
			if (this.HasSecurityEnabled)
			{
				// Only an ActivityLogValue equal to 1 adds an Else branch with log code for the
				// unauthorized case; any other value leaves the If without an Else.
				if (this.ActivityLogValue == (LanviRa.Utils.ActivityLogValue)1)
				{
					activityContent.AppendLine("Else");
					AppendActivityLogCode(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.InternalName, GetActivityLogProcedureName() + "(" + GetStandardVariableName(StandardVariables.Activity) + ")", activityContent);
				}
				// This EndIf is emitted whenever security is enabled, with or without the log
				// branch, so the authorization If is always closed.
				activityContent.AppendLine("EndIf");
			}
			// The caller gets the complete text, including the security wrapper when there is one.
			return activityContent.ToString();
		}
	}
}

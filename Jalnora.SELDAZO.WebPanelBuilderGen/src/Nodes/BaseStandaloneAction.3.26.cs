/*
 * Builds, as text in the generated language, the body of the main event for a standalone action
 * button. Placement decides the shape: under a grid's actions node, the effective row selection
 * (none, multiple or single) adds checks with error messages ahead of the user event, and
 * everywhere else only an optional conditional confirmation wraps it. Variable, subroutine and
 * constant names come from the root web form, the parent grid and this node's own method names.
 * When security is enabled, the finished body is wrapped in an authorization check built on the
 * Activity variable, with an optional activity log in its Else branch. GetMethodParameters returns
 * null for every method definition.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Default, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Default, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Default, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Works in two stages: selection and confirmation logic goes into one builder, then a
		/// second builder wraps that text, unchanged, inside the security check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal String GenerateMainMethodContentForAction()
		{
			// This builder holds the selection and confirmation logic, not the security wrapper,
			// which is added later in storedCode.
			StringBuilder security = new StringBuilder();

			// webForm is not null-checked; every conditional confirmation branch reads its
			// properties, so a root that is not a WebFormNode fails there.
			WebFormNode webForm = Instance.RootNode as WebFormNode;
			// Both conditions must hold; otherwise control falls through to the confirmation-only
			// branches further down.
			if (InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode baseGrid = base.GetParent<BaseGridNode>();
				// In each branch below, a grid typed WithoutBaseTable or WithBaseTable gets its
				// Reload variable set to False before a message or a confirmation is shown.
				BaseGridNode.GridType_Enum gridType = baseGrid.TypeOfGrid;
				// With no row selection, no iterator or count check is emitted; only the optional
				// confirmation wraps the user event.
				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Confirmation pattern used in every branch: set the message, call the
					// RequiredConfirm subroutine, and if confirmation is required store the
					// UserSub name in ConfirmationSubId and show the confirm table; otherwise run
					// the user event at once.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						security.AppendFormat("\r\n\t&{0} = {1}", webForm.GetPropertyValue("ConfirmMessage"), ConfirmMessage);
						security.AppendFormat("\r\n\tDo {0}", MethodName(this, "RequiredConfirm"));
						security.AppendFormat("\r\n\tIf &{0} = True", webForm.GetPropertyValue("ConfirmationRequired"));
						security.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webForm.GetPropertyValue("ConfirmationSubId"), MethodName(this, "UserSub"));
						// Grid without Base Table
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							security.AppendFormat("\r\n\t\t&{0} = False", baseGrid.GetPropertyValue("Reload"));
						}
						// The grid appends its own row-positioning code inside the confirmation
						// branch only when NeedSetRowPositionSubrutine is set.
						if (NeedSetRowPositionSubrutine)
						{
							baseGrid.AppendSetRowPosition(security);
						}
						security.AppendFormat("\r\n\t\t{0}.Visible=True", webForm.GetRawConstant("TableConditionalConfirm"));
						security.AppendLine("\r\n\tElse");
						DoUserEvent(security);
						security.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(security);
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					if (baseGrid.UsesSelectedRowsCount)
					{
						// When the grid counts selected rows, the selection-scope code is emitted
						// before the iterator check.
						AppendRowSelectionScope(security, baseGrid, RowSelectionScope);
					}
					security.AppendFormat("Do {0}", baseGrid.GetMethodFormattedName("ResetMultirowIterator"));
					security.AppendFormat("\r\nDo {0}", baseGrid.GetMethodFormattedName("GetNextMultirowItem"));
					security.AppendFormat("\r\nIf &{0} = False", baseGrid.GetPropertyValue("MultiRowHasNext"));
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						security.AppendFormat("\r\n\t&{0} = False", baseGrid.GetPropertyValue("Reload"));
					}
					security.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					security.AppendLine("\r\nElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						security.AppendFormat("\r\n\t&{0} = {1}", webForm.GetPropertyValue("ConfirmMessage"), ConfirmMessage);
						security.AppendFormat("\r\n\tDo {0}", MethodName(this, "RequiredConfirm"));
						security.AppendFormat("\r\n\tIf &{0} = True", webForm.GetPropertyValue("ConfirmationRequired"));
						security.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webForm.GetPropertyValue("ConfirmationSubId"), MethodName(this, "UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							security.AppendFormat("\r\n\t\t&{0} = False", baseGrid.GetPropertyValue("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							baseGrid.AppendSetRowPosition(security);
						}
						security.AppendFormat("\r\n\t\t{0}.Visible=True", webForm.GetRawConstant("TableConditionalConfirm"));
						security.AppendLine("\r\n\tElse");
						// GetNextMultirowItem was already called once for the check, so the
						// iterator is reset again before the user event runs.
						security.AppendLine("Do " + baseGrid.GetMethodFormattedName("ResetMultirowIterator"));
						DoUserEvent(security);
						security.Append("\r\n\tEndIf");
					}
					else
					{
						security.AppendLine("Do " + baseGrid.GetMethodFormattedName("ResetMultirowIterator"));
						DoUserEvent(security);
					}
					security.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					if (baseGrid.UsesSelectedRowsCount)
					{
						// Counting path: loops every grid line and adds one for each selected
						// line. For example, with three lines and two selected the count ends at
						// 2, the first test fails and the "more than one" message is shown.
						security.AppendLine("&" + baseGrid.GetPropertyValue("SelectedRows") + " = 0");
						security.AppendLine("For Each Line in " + baseGrid.GetRawConstant("Grid"));
						security.AppendLine("If &" + baseGrid.GetPropertyValue("ItemSelected"));
						security.AppendLine("&" + baseGrid.GetPropertyValue("SelectedRows") + "+=1");
						security.AppendLine("EndIf");
						security.AppendLine("EndFor");
						security.AppendLine("If &" + baseGrid.GetPropertyValue("SelectedRows") + " = 0");
						security.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						security.AppendLine("Else");
						security.AppendLine("If &" + baseGrid.GetPropertyValue("SelectedRows") + " > 1");
						security.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Iterator path: no first item means nothing is selected, and a second
						// item after the first means more than one row is selected.
						security.AppendFormat("\r\nDo {0}", baseGrid.GetMethodFormattedName("ResetMultirowIterator"));
						security.AppendFormat("\r\nDo {0}", baseGrid.GetMethodFormattedName("GetNextMultirowItem"));
						security.AppendFormat("\r\nIf &{0} = False", baseGrid.GetPropertyValue("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							security.AppendFormat("\r\n\t&{0} = False", baseGrid.GetPropertyValue("Reload"));
						}
						security.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						security.Append("\r\nElse");
						security.AppendFormat("\r\n\tDo {0}", baseGrid.GetMethodFormattedName("GetNextMultirowItem"));
						security.AppendFormat("\r\n\tIf &{0} = True", baseGrid.GetPropertyValue("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							security.AppendFormat("\r\n\t\t&{0} = False", baseGrid.GetPropertyValue("Reload"));
						}
						security.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// This Else belongs to the inner "more than one" test, so the user event runs
					// only when exactly one row is selected.
					security.AppendLine("\r\n\tElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						security.AppendFormat("\r\n\t\t&{0} = {1}", webForm.GetPropertyValue("ConfirmMessage"), ConfirmMessage);
						security.AppendFormat("\r\n\t\tDo {0}", MethodName(this, "RequiredConfirm"));
						security.AppendFormat("\r\n\t\tIf &{0} = True", webForm.GetPropertyValue("ConfirmationRequired"));
						security.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webForm.GetPropertyValue("ConfirmationSubId"), MethodName(this, "UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							security.AppendFormat("\r\n\t\t&{0} = False", baseGrid.GetPropertyValue("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							baseGrid.AppendSetRowPosition(security);
						}
						security.AppendFormat("\r\n\t\t\t{0}.Visible=True", webForm.GetRawConstant("TableConditionalConfirm"));
						security.AppendLine("\r\n\t\tElse");
						// Only the iterator path advanced the iterator, so only that path resets
						// it before the user event.
						if (!baseGrid.UsesSelectedRowsCount)
						{
							security.AppendLine("Do " + baseGrid.GetMethodFormattedName("ResetMultirowIterator"));
						}
						DoUserEvent(security);
						security.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!baseGrid.UsesSelectedRowsCount)
						{
							security.AppendLine("Do " + baseGrid.GetMethodFormattedName("ResetMultirowIterator"));
						}
						DoUserEvent(security);
					}
					security.Append("\r\n\tEndIf");
					security.Append("\r\nEndIf");
				}
			}
			else if (Confirm == ConfirmTypeEnum.Conditional)
			{
				security.AppendFormat("&{0} = {1}", webForm.GetPropertyValue("ConfirmMessage"), ConfirmMessage);
				security.AppendFormat("\r\nDo {0}", MethodName(this, "RequiredConfirm"));
				security.AppendFormat("\r\nIf &{0} = True", webForm.GetPropertyValue("ConfirmationRequired"));
				security.AppendFormat("\r\n\t&{0} = !\"{1}\"", webForm.GetPropertyValue("ConfirmationSubId"), MethodName(this, "UserSub"));
				// baseGridAux may be null here; it is only dereferenced inside the
				// InsideGridColumnsNode block.
				BaseGridNode baseGridAux = base.GetParent<BaseGridNode>();
				if (InsideGridColumnsNode)
				{
					BaseGridNode.GridType_Enum gridTypeAux = baseGridAux.TypeOfGrid;
					if (gridTypeAux == BaseGridNode.GridType_Enum.WithoutBaseTable || gridTypeAux == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						security.AppendFormat("\r\n\t&{0} = False", baseGridAux.GetPropertyValue("Reload"));
					}
					if (NeedSetRowPositionSubrutine)
					{
						baseGridAux.AppendSetRowPosition(security);
					}
				}
				security.AppendFormat("\r\n\t{0}.Visible=True", webForm.GetRawConstant("TableConditionalConfirm"));
				security.AppendLine("\r\nElse");
				DoUserEvent(security);
				security.Append("\r\nEndIf");
			}
			else
			{
				// Neither grid selection nor confirmation applies, so the body is just the user
				// event.
				DoUserEvent(security);
			}

			StringBuilder storedCode = new StringBuilder();
			// Fills a new Activity object with entity, transaction, activity type, program name
			// and standard activity type, then guards the whole body with
			// SELDAZOIsAuthorizedActivity.
			if (HasSecurityEnabled)
			{
				storedCode.AppendLine(GetVariableName(StandardVariables.Activity) + " = new()");
				storedCode.AppendLine(GetVariableName(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
				storedCode.AppendLine(GetVariableName(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
				storedCode.AppendLine(GetVariableName(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
				storedCode.AppendLine(GetVariableName(StandardVariables.Activity) + ".PgmName = &PgmName");
				storedCode.AppendLine(GetVariableName(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				storedCode.AppendLine("If SELDAZOIsAuthorizedActivity(" + GetVariableName(StandardVariables.Activity) + ")");
			}
			// The body sits inside the authorization If when security is on, or stands alone when
			// it is off.
			storedCode.AppendLine(security.ToString());
			if (HasSecurityEnabled)
			{
				// Only with logging set to True does the Else branch get an activity log, built
				// from the activity function name applied to the Activity variable and appended
				// into storedCode.
				if (ActivityLogValue == ActivityLogValue.True)
				{
					storedCode.AppendLine("Else");
					GenerateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, GetActivityFunctionName() + "(" + GetVariableName(StandardVariables.Activity) + ")", storedCode);
				}
				// Closes the authorization If whether or not the log branch was added.
				storedCode.AppendLine("EndIf");
			}

			return storedCode.ToString();
		}

		/// <summary>
		/// Returns null for every method definition passed in, so no parameter list comes from this
		/// class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
	}
}

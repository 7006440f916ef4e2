/*
 * Generates the script text for a standalone action's main method. It chooses between a direct
 * call to the user event, a conditional-confirmation wrapper and, for actions in a grid's actions
 * node, row-selection checks that must pass before the event runs. When security is enabled, the
 * result is nested inside an authorization test on a filled Activity record, with optional
 * activity logging when authorization fails. Two hooks support code generation: one for method
 * parameters and one for per-control security, which hides the action control when its entry in
 * the activity list is not authorized.
 */
using System;
using System.Text;

using Jalnora.Architecture.Common.BasicTypes;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;

using LanviRa.Utils;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Family, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.LocalControl, Generator.ControlVisibilityType_Enum.Family, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Family, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Family, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Family, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Builds the text in two layers. mainMethodContent holds the selection and confirmation
		/// logic, and stackModeContent wraps it in the security block. Every path ends by emitting
		/// DoUserEvent, either unconditionally or in the Else arm of the confirmation or selection
		/// tests.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder mainMethodContent = new StringBuilder();
			// formNode supplies form-level names: the ConfirmMessage, ConfirmationRequired and
			// ConfirmationSubId variables and the TableConditionalConfirm control. It is
			// dereferenced only on the Conditional confirmation paths.
			WebFormNode formNode = Instance.RootNode as WebFormNode;
			// Row-selection handling applies only when the action sits in an actions node and has
			// a grid ancestor; every other placement falls through to the plain or
			// conditional-confirm branches at the end.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode gridParentNode = GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum parentGridType = gridParentNode.GridType;
				// Default selection emits no row checks, so the action behaves like an ungridded
				// one except that Reload and SetRowPosition refer to the grid parent.
				if (EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Default)
				{
					if (Confirm != BaseStandaloneAction.ConfirmTypeEnum.Conditional)
					{
						DoUserEvent(mainMethodContent);
					}
					else
					{
						// The conditional-confirm pattern works as follows. It sets the message,
						// then calls RequiredConfirm. If confirmation is needed, it stores the
						// UserSub name in ConfirmationSubId so the sub can be run after the user
						// confirms, and it makes the confirmation table visible. Otherwise it runs
						// the user event at once.
						mainMethodContent.AppendFormat("\r\n\t&{0} = {1}", formNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						mainMethodContent.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						mainMethodContent.AppendFormat("\r\n\tIf &{0} = True", formNode.GetVariableName("ConfirmationRequired"));
						mainMethodContent.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", formNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						// Grid reload is suppressed only for WithoutBaseTable and Default grid
						// types, so the grid is not refreshed while the confirmation dialog is
						// pending.
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Default)
						{
							mainMethodContent.AppendFormat("\r\n\t\t&{0} = False", gridParentNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							gridParentNode.AppendSetRowPosition(mainMethodContent);
						}
						mainMethodContent.AppendFormat("\r\n\t\t{0}.Visible=True", formNode.GetControlName("TableConditionalConfirm"));
						mainMethodContent.AppendLine("\r\n\tElse");
						DoUserEvent(mainMethodContent);
						mainMethodContent.AppendLine("EndIf");
					}
				}
				else if (EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Multiple)
				{
					// For Multiple selection, the optional selection-column code runs first. The
					// generated script then asks the iterator for one item; if none exists, it
					// shows ErrorNoSelectLineMessage instead of running the action.
					if (gridParentNode.HasSelectionColumn)
					{
						GenerateMultipleRowSelectionCode(mainMethodContent, gridParentNode, RowSelectionScope);
					}
					mainMethodContent.AppendFormat("Do {0}", gridParentNode.GetMethodName("ResetMultirowIterator"));
					mainMethodContent.AppendFormat("\r\nDo {0}", gridParentNode.GetMethodName("GetNextMultirowItem"));
					mainMethodContent.AppendFormat("\r\nIf &{0} = False", gridParentNode.GetVariableName("MultiRowHasNext"));
					if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Default)
					{
						mainMethodContent.AppendFormat("\r\n\t&{0} = False", gridParentNode.GetVariableName("Reload"));
					}
					mainMethodContent.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					mainMethodContent.AppendLine("\r\nElse");
					if (Confirm != BaseStandaloneAction.ConfirmTypeEnum.Conditional)
					{
						// The iterator is reset again after the probe, so the user event starts
						// iterating from the first selected row rather than the second.
						mainMethodContent.AppendLine("Do " + gridParentNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(mainMethodContent);
					}
					else
					{
						mainMethodContent.AppendFormat("\r\n\t&{0} = {1}", formNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						mainMethodContent.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						mainMethodContent.AppendFormat("\r\n\tIf &{0} = True", formNode.GetVariableName("ConfirmationRequired"));
						mainMethodContent.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", formNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Default)
						{
							mainMethodContent.AppendFormat("\r\n\t\t&{0} = False", gridParentNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							gridParentNode.AppendSetRowPosition(mainMethodContent);
						}
						mainMethodContent.AppendFormat("\r\n\t\t{0}.Visible=True", formNode.GetControlName("TableConditionalConfirm"));
						mainMethodContent.AppendLine("\r\n\tElse");
						mainMethodContent.AppendLine("Do " + gridParentNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(mainMethodContent);
						// This EndIf closes the confirmation test, and the one at 105 closes the
						// MultiRowHasNext test opened at 73.
						mainMethodContent.Append("\r\n\tEndIf");
					}
					mainMethodContent.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Single)
				{
					// With a selection column, the generated script counts the checked lines
					// itself. For example, if two rows are checked, SelectedRows becomes 2: the =
					// 0 test fails, the > 1 test holds, and ErrorSelectMoreThanOneLineMessage is
					// shown.
					if (gridParentNode.HasSelectionColumn)
					{
						mainMethodContent.AppendLine("&" + gridParentNode.GetVariableName("SelectedRows") + " = 0");
						mainMethodContent.AppendLine("For Each Line in " + gridParentNode.GetControlName("Grid"));
						mainMethodContent.AppendLine("If &" + gridParentNode.GetVariableName("ItemSelected"));
						mainMethodContent.AppendLine("&" + gridParentNode.GetVariableName("SelectedRows") + "+=1");
						mainMethodContent.AppendLine("EndIf");
						mainMethodContent.AppendLine("EndFor");
						mainMethodContent.AppendLine("If &" + gridParentNode.GetVariableName("SelectedRows") + " = 0");
						mainMethodContent.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						mainMethodContent.AppendLine("Else");
						mainMethodContent.AppendLine("If &" + gridParentNode.GetVariableName("SelectedRows") + " > 1");
						mainMethodContent.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Without a selection column, the iterator detects the count instead. A
						// first GetNextMultirowItem with no result means no row is selected; a
						// second call that still finds an item means more than one is selected.
						mainMethodContent.AppendFormat("\r\nDo {0}", gridParentNode.GetMethodName("ResetMultirowIterator"));
						mainMethodContent.AppendFormat("\r\nDo {0}", gridParentNode.GetMethodName("GetNextMultirowItem"));
						mainMethodContent.AppendFormat("\r\nIf &{0} = False", gridParentNode.GetVariableName("MultiRowHasNext"));
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Default)
						{
							mainMethodContent.AppendFormat("\r\n\t&{0} = False", gridParentNode.GetVariableName("Reload"));
						}
						mainMethodContent.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						mainMethodContent.Append("\r\nElse");
						mainMethodContent.AppendFormat("\r\n\tDo {0}", gridParentNode.GetMethodName("GetNextMultirowItem"));
						mainMethodContent.AppendFormat("\r\n\tIf &{0} = True", gridParentNode.GetVariableName("MultiRowHasNext"));
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Default)
						{
							mainMethodContent.AppendFormat("\r\n\t\t&{0} = False", gridParentNode.GetVariableName("Reload"));
						}
						mainMethodContent.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// This Else belongs to the inner "more than one" test in both variants, so the
					// user event runs only when exactly one row is selected.
					mainMethodContent.AppendLine("\r\n\tElse");
					if (Confirm != BaseStandaloneAction.ConfirmTypeEnum.Conditional)
					{
						// The iterator reset is emitted only in the iterator-based variant,
						// because the selection-column variant never advanced an iterator.
						if (!gridParentNode.HasSelectionColumn)
						{
							mainMethodContent.AppendLine("Do " + gridParentNode.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(mainMethodContent);
					}
					else
					{
						mainMethodContent.AppendFormat("\r\n\t\t&{0} = {1}", formNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						mainMethodContent.AppendFormat("\r\n\t\tDo {0}", GetMethodName("RequiredConfirm"));
						mainMethodContent.AppendFormat("\r\n\t\tIf &{0} = True", formNode.GetVariableName("ConfirmationRequired"));
						mainMethodContent.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", formNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Default)
						{
							mainMethodContent.AppendFormat("\r\n\t\t&{0} = False", gridParentNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							gridParentNode.AppendSetRowPosition(mainMethodContent);
						}
						mainMethodContent.AppendFormat("\r\n\t\t\t{0}.Visible=True", formNode.GetControlName("TableConditionalConfirm"));
						mainMethodContent.AppendLine("\r\n\t\tElse");
						if (!gridParentNode.HasSelectionColumn)
						{
							mainMethodContent.AppendLine("Do " + gridParentNode.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(mainMethodContent);
						mainMethodContent.Append("\r\n\t\tEndIf");
					}
					// These two EndIfs close the inner "more than one" test and the outer "none
					// selected" test, in that order.
					mainMethodContent.Append("\r\n\tEndIf");
					mainMethodContent.Append("\r\nEndIf");
				}
			}
			else if (Confirm != BaseStandaloneAction.ConfirmTypeEnum.Conditional)
			{
				DoUserEvent(mainMethodContent);
			}
			else
			{
				mainMethodContent.AppendFormat("&{0} = {1}", formNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
				mainMethodContent.AppendFormat("\r\nDo {0}", GetMethodName("RequiredConfirm"));
				mainMethodContent.AppendFormat("\r\nIf &{0} = True", formNode.GetVariableName("ConfirmationRequired"));
				mainMethodContent.AppendFormat("\r\n\t&{0} = !\"{1}\"", formNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
				// columnParentNode is read only when InsideGridColumnsNode is set. The confirm
				// block then adds the column grid's Reload suppression and, if needed, its
				// SetRowPosition call.
				BaseGridNode columnParentNode = GetParent<BaseGridNode>();
				if (InsideGridColumnsNode)
				{
					BaseGridNode.GridType_Enum parentColumnGridType = columnParentNode.GridType;
					if (parentColumnGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentColumnGridType == BaseGridNode.GridType_Enum.Default)
					{
						mainMethodContent.AppendFormat("\r\n\t&{0} = False", columnParentNode.GetVariableName("Reload"));
					}
					if (NeedSetRowPositionSubrutine)
					{
						columnParentNode.AppendSetRowPosition(mainMethodContent);
					}
				}
				mainMethodContent.AppendFormat("\r\n\t{0}.Visible=True", formNode.GetControlName("TableConditionalConfirm"));
				mainMethodContent.AppendLine("\r\nElse");
				DoUserEvent(mainMethodContent);
				mainMethodContent.Append("\r\nEndIf");
			}

			StringBuilder stackModeContent = new StringBuilder();
			// When security is enabled, a new Activity record is filled with the entity,
			// transaction, activity type, program name and standard activity type.
			// SELDAZOIsAuthorizedActivity then decides whether the action body runs.
			if (HasSecurityEnabled)
			{
				// A new Activity record is filled with entity, transaction, activity type, program
				// name and standard activity type. It is then passed to
				// SELDAZOIsAuthorizedActivity, which decides whether the action body runs.
				stackModeContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + " = new()");
				stackModeContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
				stackModeContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
				stackModeContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
				stackModeContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".PgmName = &PgmName");
				stackModeContent.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				stackModeContent.AppendLine("If SELDAZOIsAuthorizedActivity(" + GetStandardVariableName(StandardVariables.Activity) + ")");
			}
			// The main content is appended after the If line in both cases, so without security it
			// is returned unwrapped.
			stackModeContent.AppendLine(mainMethodContent.ToString());
			if (!HasSecurityEnabled)
			{
				return stackModeContent.ToString();
			}
			// The Else arm runs when authorization fails. Only when ActivityLogValue is Yes does
			// it emit logging code that calls the activity procedure with the same Activity
			// record.
			if (ActivityLogValue == ActivityLogValue.Yes)
			{
				stackModeContent.AppendLine("Else");
				GenerateActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, GetActivityProcedureName() + "(" + GetStandardVariableName(StandardVariables.Activity) + ")", stackModeContent);
			}
			// This EndIf closes the SELDAZOIsAuthorizedActivity test and is emitted whether or not
			// the logging Else was added.
			stackModeContent.AppendLine("EndIf");
			return stackModeContent.ToString();
		}
		
		/// <summary>
		/// Forwards to the base overload with null as its second argument.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return base.GetMethodParameters(method, null);
		}
		
		/// <summary>
		/// The method name is compared ordinal and case-insensitive. For ClickEvent, user
		/// parameters are kept only when Enabled is No; every other method keeps them.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			if (string.Compare(method.Name, "ClickEvent", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return (Enabled == ConditionalThreeState_Enum.No);
			}
			return true;
		}
		
		/// <summary>
		/// Without security, the base implementation decides the outputs. With security, loadSDT
		/// receives the SDT load code, and checkPermission tests
		/// ActivityList.Item(beforeIndex).IsAuthorized and hides ActionControlName when the test
		/// fails.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (!HasSecurityEnabled)
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
			StringBuilder loadCode = new StringBuilder();
			loadCode.Append(GenerateSecuritySDTLoadCode(tabs));
			loadSDT = loadCode.ToString();
			StringBuilder permissionCode = new StringBuilder();
			permissionCode.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", Instance.RootNode.GetVariableName("ActivityList"), beforeIndex, tabs);
			permissionCode.AppendFormat("\r\n{1}\t{0}.Visible = False", ActionControlName, tabs);
			permissionCode.AppendFormat("\r\n{0}EndIf", tabs);
			checkPermission = permissionCode.ToString();
			// Each action uses exactly one slot of the activity list. For example, a beforeIndex
			// of 3 checks Item(3) and returns an afterIndex of 4 for the next control.
			afterIndex = beforeIndex + 1;
			return true;
		}
	}
}

/*
 * Builds, as GeneXus-style source text, the click-handler body for a standalone action node. The
 * body depends on whether the action sits in a grid's actions node, on the grid's row-selection
 * mode, and on whether a conditional confirmation is set. In every path, the final step calls
 * DoUserEvent: either directly, or in the Else branch of a confirmation check. When security is
 * enabled, the whole body is wrapped in an authorization check on the Activity variable. That
 * wrapper can also gain an Else branch that writes an activity log. Variable and subroutine names
 * in the emitted code are not hard-coded; they are looked up with GetValueProp on the form, grid
 * or action node.
 */
using System;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.SDK;
using Artech.Core.Properties;
using Artech.Core.Properties.Types;
using Artech.Genexus.Common;
using UI = Jalnora.SELDAZO.ObjectDesigner.SDK.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeGenerator;
using Jalnora.SELDAZO.Common.Nodes;
using Artech.GeneXus.PatternUtilities;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Design;
using Artech.Udm.Framework;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.PUBLIC, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.SUB, MethodVisibilityType_Enum.PUBLIC, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.PUBLIC, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction :  NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		#region Generate Main method methods

		/// <summary>
		/// Returns the generated code as one string. onClickMethod collects the action logic, and
		/// initialCode then wraps it with the optional security preamble and closing lines, so the
		/// order of appends decides the nesting of the emitted If blocks.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder onClickMethod = null;
			WebFormNode formNode;
			StringBuilder initialCode = new StringBuilder();
			
			
			onClickMethod = new StringBuilder();
			// The form node supplies the form-level confirmation variable names (ConfirmMessage,
			// ConfirmationRequired, ConfirmationSubId) that every confirm branch below writes
			// into.
			formNode = this.Designer.RootNode as WebFormNode;

			// Row-selection handling applies only when both conditions hold; an action under a
			// grid but outside its actions node falls through to the plain confirm or direct-call
			// branches further down.
			if (this.InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode gridNode = base.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = gridNode.GetGridType();
				// Only these two grid types get the emitted "Reload = False" assignment; for any
				// other grid type those lines are left out of every branch below.
				bool resetReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.BaseTable;

				// With no row selection, no selection checks are emitted, only the optional
				// confirmation around the user event.
				if (this.EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Confirmation pattern: set the message, run the RequiredConfirm subroutine,
					// and if it reports that confirmation is needed, store the UserSub name as the
					// pending sub id and show the dialog; otherwise run the user event at once.
					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						onClickMethod.AppendLine("&" + formNode.GetValueProp<string>("ConfirmMessage") + " = " + this.ConfirmMessage);
						onClickMethod.AppendLine("Do " + this.GetValueProp<string>("RequiredConfirm"));
						onClickMethod.AppendLine("If &" + formNode.GetValueProp<string>("ConfirmationRequired") + " = True");
						onClickMethod.AppendLine("&" + formNode.GetValueProp<string>("ConfirmationSubId") + " = !\"" + this.GetValueProp<string>("UserSub") + "\"");
						if (resetReload)
							onClickMethod.AppendLine("&" + gridNode.GetValueProp<string>("Reload") + " = False");
						if (this.NeedSetRowPositionSubrutine)
							gridNode.AppendSetRowPositionCall(onClickMethod);
						this.AppendDisplayConfirmDialogCode(onClickMethod, formNode);
						onClickMethod.AppendLine("Else");
						this.DoUserEvent(onClickMethod);
						onClickMethod.AppendLine("EndIf");
					}
					else
					{
						this.DoUserEvent(onClickMethod);
					}
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// Multiple selection: the selection-scope code is only added when the grid has
					// an item-selected variable; the iterator steps below are emitted in either
					// case.
					if (gridNode.HasItemSelectedVariable())
						AppendRowSelectionScopeCode(onClickMethod, gridNode, this.RowSelectionScope);

					// Resetting and then fetching the first item means MultiRowHasNext = False
					// here signals that no row is selected, so the no-selection message is shown
					// instead of running the action.
					onClickMethod.AppendLine("Do " + gridNode.GetValueProp<string>("ResetMultirowIterator"));
					onClickMethod.AppendLine("Do " + gridNode.GetValueProp<string>("GetNextMultirowItem"));
					onClickMethod.AppendLine("If &" + gridNode.GetValueProp<string>("MultiRowHasNext") + " = False");
					if (resetReload)
						onClickMethod.AppendLine("&" + gridNode.GetValueProp<string>("Reload") + " = False");
					onClickMethod.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
					onClickMethod.AppendLine("Else");

					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						onClickMethod.AppendLine("&" + formNode.GetValueProp<string>("ConfirmMessage") + " = " + this.ConfirmMessage);
						onClickMethod.AppendLine("Do " + this.GetValueProp<string>("RequiredConfirm"));
						onClickMethod.AppendLine("If &" + formNode.GetValueProp<string>("ConfirmationRequired") + " = True");
						onClickMethod.AppendLine("&" + formNode.GetValueProp<string>("ConfirmationSubId") + " = !\"" + this.GetValueProp<string>("UserSub") + "\"");
						if (resetReload)
							onClickMethod.AppendLine("&" + gridNode.GetValueProp<string>("Reload") + " = False");
						if (this.NeedSetRowPositionSubrutine)
							gridNode.AppendSetRowPositionCall(onClickMethod);
						this.AppendDisplayConfirmDialogCode(onClickMethod, formNode);
						onClickMethod.AppendLine("Else");
						this.DoUserEvent(onClickMethod);
						onClickMethod.AppendLine("EndIf");
					}
					else
					{
						this.DoUserEvent(onClickMethod);
					}

					// Closes the "If MultiRowHasNext = False" opened above, whose Else holds the
					// confirm or user-event code.
					onClickMethod.AppendLine("EndIf");
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// With an item-selected variable, the emitted loop counts checked lines. For
					// example, two checked rows leave SelectedRows = 2, which skips the zero check
					// and hits the "more than one line" message.
					if (gridNode.HasItemSelectedVariable())
					{
						onClickMethod.AppendLine("&" + gridNode.GetValueProp<string>("SelectedRows") + " = 0");
						onClickMethod.AppendLine("For Each Line in " + gridNode.GetValueProp<string>("Grid"));
						onClickMethod.AppendLine("If &" + gridNode.GetValueProp<string>("ItemSelected"));
						onClickMethod.AppendLine("&" + gridNode.GetValueProp<string>("SelectedRows") + "+=1");
						onClickMethod.AppendLine("EndIf");
						onClickMethod.AppendLine("EndFor");
						onClickMethod.AppendLine("If &" + gridNode.GetValueProp<string>("SelectedRows") + " = 0");
						onClickMethod.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
						onClickMethod.AppendLine("Else");
						onClickMethod.AppendLine("If &" + gridNode.GetValueProp<string>("SelectedRows") + " > 1");
						onClickMethod.AppendLine("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Without that variable, the iterator is advanced twice: no first item
						// means nothing was selected, and a second item after the first means more
						// than one row was selected.
						onClickMethod.AppendLine("Do " + gridNode.GetValueProp<string>("ResetMultirowIterator"));
						onClickMethod.AppendLine("Do " + gridNode.GetValueProp<string>("GetNextMultirowItem"));
						onClickMethod.AppendLine("If &" + gridNode.GetValueProp<string>("MultiRowHasNext") + " = False");
						if (resetReload)
							onClickMethod.AppendLine("&" + gridNode.GetValueProp<string>("Reload") + " = False");
						onClickMethod.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
						onClickMethod.AppendLine("Else");
						onClickMethod.AppendLine("Do " + gridNode.GetValueProp<string>("GetNextMultirowItem"));
						onClickMethod.AppendLine("If &" + gridNode.GetValueProp<string>("MultiRowHasNext") + " = True");
						if (resetReload)
							onClickMethod.AppendLine("&" + gridNode.GetValueProp<string>("Reload") + " = False");
						onClickMethod.AppendLine("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");
					}

					// This Else pairs with the inner "more than one" If of either shape above, so
					// the action code that follows runs only when exactly one row is selected.
					onClickMethod.AppendLine("Else");

					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						onClickMethod.AppendLine("&" + formNode.GetValueProp<string>("ConfirmMessage") + " = " + this.ConfirmMessage);
						onClickMethod.AppendLine("Do " + this.GetValueProp<string>("RequiredConfirm"));
						onClickMethod.AppendLine("If &" + formNode.GetValueProp<string>("ConfirmationRequired") + " = True");
						onClickMethod.AppendLine("&" + formNode.GetValueProp<string>("ConfirmationSubId") + " = !\"" + this.GetValueProp<string>("UserSub") + "\"");
						if (resetReload)
							onClickMethod.AppendLine("&" + gridNode.GetValueProp<string>("Reload") + " = False");
						if (this.NeedSetRowPositionSubrutine)
							gridNode.AppendSetRowPositionCall(onClickMethod);
						this.AppendDisplayConfirmDialogCode(onClickMethod, formNode);
						onClickMethod.AppendLine("Else");
						// The single-row check advanced the multirow iterator, so it is reset
						// before the user event when no item-selected variable exists.
						if (!gridNode.HasItemSelectedVariable())
							onClickMethod.AppendLine("Do " + gridNode.GetValueProp<string>("ResetMultirowIterator"));
						this.DoUserEvent(onClickMethod);
						onClickMethod.AppendLine("EndIf");
					}
					else
					{
						if (!gridNode.HasItemSelectedVariable())
							onClickMethod.AppendLine("Do " + gridNode.GetValueProp<string>("ResetMultirowIterator"));
						this.DoUserEvent(onClickMethod);
					}

					// Both single-selection shapes leave exactly two Ifs open (none selected, then
					// more than one), and these two EndIf lines close them.
					onClickMethod.AppendLine("EndIf");
					onClickMethod.AppendLine("EndIf");
				}
			}
			else if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				onClickMethod.AppendLine("&" + formNode.GetValueProp<string>("ConfirmMessage") + " = " + this.ConfirmMessage);
				onClickMethod.AppendLine("Do " + this.GetValueProp<string>("RequiredConfirm"));
				onClickMethod.AppendLine("If &" + formNode.GetValueProp<string>("ConfirmationRequired") + " = True");
				onClickMethod.AppendLine("&" + formNode.GetValueProp<string>("ConfirmationSubId") + " = !\"" + this.GetValueProp<string>("UserSub") + "\"");

				// parentGrid is only used inside the IsInitializedInLoadEvent branch, to add the
				// Reload reset and the row-position call before the dialog.
				BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
				if (this.IsInitializedInLoadEvent())
				{
					BaseGridNode.GridType_Enum parentGridType = parentGrid.GetGridType();
					if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.BaseTable)
						onClickMethod.AppendLine("&" + parentGrid.GetValueProp<string>("Reload") + " = False");
					if (this.NeedSetRowPositionSubrutine)
						parentGrid.AppendSetRowPositionCall(onClickMethod);
				}

				this.AppendDisplayConfirmDialogCode(onClickMethod, formNode);
				onClickMethod.AppendLine("Else");
				this.DoUserEvent(onClickMethod);
				onClickMethod.AppendLine("EndIf");
			}
			else
			{
				this.DoUserEvent(onClickMethod);
			}

			// Security preamble: fills the Activity variable with entity, transaction, activity
			// type, program name and standard activity type, then opens an If on the authorization
			// call, so the action code only runs for authorized activity.
			if (this.HasSecurityEnabled)
			{
				initialCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + " = new()");
				initialCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".EntityName = !\"" + this.EntityName + "\"");
				initialCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".TransactionName = !\"" + this.TransactionName + "\"");
				initialCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".UserActivityType = !\"" + this.ActivityName + "\"");
				//Agregamos el código del nombre del programa
				initialCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".PgmName = &PgmName");
				initialCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".StandardActivityType = K2BStandardActivityType." + this.StandardActivityType);
				initialCode.AppendLine("If K2BIsAuthorizedActivity(" + GetStandardVariableName(StandardVariables.Activity) + ")");
			}

			// The action logic is placed inside the authorization If when security is on, or it
			// stands alone when security is off.
			initialCode.AppendLine(onClickMethod.ToString());

			if (this.HasSecurityEnabled)
			{
				// Only the Unauthorized log value adds an Else branch, which logs the denied
				// activity through the activity-log procedure; for any other value the
				// authorization If has no Else.
				if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Unauthorized)
				{
					initialCode.AppendLine("Else");
					WriteActivityLog(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.Instance, GetActivityLogProcedureName() + "(" + GetStandardVariableName(StandardVariables.Activity) + ")", initialCode);
				}
				// Closes the authorization If opened in the preamble; it is emitted whenever
				// security is enabled, whether or not the Else was added.
				initialCode.AppendLine("EndIf");
			}
			
			return initialCode.ToString();
		}
	}
	#endregion
}

/*
 * Builds, as text, the statements of an action's main event in the generated scripting language,
 * and declares through attributes the named methods, variables and control the node contributes.
 * GenerateMainMethodContentForAction picks one of several emission paths from the action's
 * placement (a grid's actions node, a grid's columns node, or elsewhere), its effective row
 * selection and its confirmation type. It assembles statements from name lookups in the web form's
 * and grid's variable, subroutine and control tables plus helpers such as DoUserEvent and
 * AppendSetRowPosition. It then optionally wraps the body in an authorization test. The two
 * IMethodsGenerator members return fixed answers.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	///<summary>
	/// Represents the base class of an action.
	///</summary>
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Input, ControlVisibilityType_Enum.Local, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Private Methods
		/// <summary>
		/// Works in two stages: the first builder collects the action body for the chosen path, and
		/// the second adds the security wrapper around that text. Every path ends in DoUserEvent,
		/// either directly or in the Else arm of a conditional confirmation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder output = new StringBuilder();
			WebFormNode webForm = GetParent<WebFormNode>();
			// Row-selection checks apply only when the action sits in a grid's actions node and
			// has a BaseGridNode ancestor. Otherwise control falls to the confirmation-only paths
			// further down.
			if (InsideActionsNode && this.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode baseGrid = this.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = baseGrid.GridType;
				// For WithoutBaseTable and Sdt grids, each error or confirmation arm below also
				// emits "&Reload = False". For any other grid type that statement is never
				// written.
				bool resetReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Sdt;
				// With no row selection, nothing checks rows; only the optional confirmation wraps
				// the user event.
				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Conditional confirmation emits: set the message, call the RequiredConfirm
					// subroutine, and if confirmation is required store the quoted UserSub name in
					// ConfirmationSubId and show the confirm table. The Else arm runs the user
					// event at once.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t&{0} = {1}", webForm.GetVariables().GetValue("ConfirmMessage"), ConfirmMessage);
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\tDo {0}", GetSubroutines().GetValue("RequiredConfirm"));
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\tIf &{0} = True", webForm.GetVariables().GetValue("ConfirmationRequired"));
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t&{0} = !\"{1}\"", webForm.GetVariables().GetValue("ConfirmationSubId"), GetSubroutines().GetValue("UserSub"));
						if (resetReload)
						{
							output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t&{0} = False", baseGrid.GetVariables().GetValue("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							baseGrid.AppendSetRowPosition(output);
						}
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t{0}.Visible=True", webForm.GetControls().GetValue("TableConditionalConfirm"));
						output.AppendLine("\r\n\tElse");
						DoUserEvent(output);
						output.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(output);
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// The selection scope is appended only when the grid shows a selection column.
					if (baseGrid.ShowSelectionColumn)
					{
						output.AppendRowSelectionScope(baseGrid, RowSelectionScope);
					}
					output.AppendFormat(CultureInfo.CurrentCulture, "Do {0}", baseGrid.GetSubroutines().GetValue("ResetMultirowIterator"));
					output.AppendFormat(CultureInfo.CurrentCulture, "\r\nDo {0}", baseGrid.GetSubroutines().GetValue("GetNextMultirowItem"));
					output.AppendFormat(CultureInfo.CurrentCulture, "\r\nIf &{0} = False", baseGrid.GetVariables().GetValue("MultiRowHasNext"));
					if (resetReload)
					{
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t&{0} = False", baseGrid.GetVariables().GetValue("Reload"));
					}
					output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					output.AppendLine("\r\nElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t&{0} = {1}", webForm.GetVariables().GetValue("ConfirmMessage"), ConfirmMessage);
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\tDo {0}", GetSubroutines().GetValue("RequiredConfirm"));
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\tIf &{0} = True", webForm.GetVariables().GetValue("ConfirmationRequired"));
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t&{0} = !\"{1}\"", webForm.GetVariables().GetValue("ConfirmationSubId"), GetSubroutines().GetValue("UserSub"));
						if (resetReload)
						{
							output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t&{0} = False", baseGrid.GetVariables().GetValue("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							baseGrid.AppendSetRowPosition(output);
						}
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t{0}.Visible=True", webForm.GetControls().GetValue("TableConditionalConfirm"));
						output.AppendLine("\r\n\tElse");
						// The probe fetch advanced the iterator, so it is reset again before the
						// user event runs.
						output.AppendLine("Do " + baseGrid.GetSubroutines().GetValue("ResetMultirowIterator"));
						DoUserEvent(output);
						output.Append("\r\n\tEndIf");
					}
					else
					{
						output.AppendLine("Do " + baseGrid.GetSubroutines().GetValue("ResetMultirowIterator"));
						DoUserEvent(output);
					}
					output.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// With a selection column, rows are counted directly. For example, two ticked
					// lines give SelectedRows = 2, which fails the "= 0" test and hits the "> 1"
					// test, so ErrorSelectMoreThanOneLineMessage is shown.
					if (baseGrid.ShowSelectionColumn)
					{
						output.AppendLine("&" + baseGrid.GetVariables().GetValue("SelectedRows") + " = 0");
						output.AppendLine("For Each Line in " + baseGrid.GetControls().GetValue("Grid"));
						output.AppendLine("If &" + baseGrid.GetVariables().GetValue("ItemSelected"));
						output.AppendLine("&" + baseGrid.GetVariables().GetValue("SelectedRows") + "+=1");
						output.AppendLine("EndIf");
						output.AppendLine("EndFor");
						output.AppendLine("If &" + baseGrid.GetVariables().GetValue("SelectedRows") + " = 0");
						if (resetReload)
						{
							output.AppendLine("&" + baseGrid.GetVariables().GetValue("Reload") + " = False");
						}
						output.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						output.AppendLine("Else");
						output.AppendLine("If &" + baseGrid.GetVariables().GetValue("SelectedRows") + " > 1");
						if (resetReload)
						{
							output.AppendLine("&" + baseGrid.GetVariables().GetValue("Reload") + " = False");
						}
						output.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Without a selection column the iterator is probed twice. The first fetch
						// finding nothing means no row is selected. A second fetch that still
						// finds an item means more than one is selected. With exactly one selected
						// row the first fetch succeeds and the second fails, reaching the Else
						// below.
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\nDo {0}", baseGrid.GetSubroutines().GetValue("ResetMultirowIterator"));
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\nDo {0}", baseGrid.GetSubroutines().GetValue("GetNextMultirowItem"));
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\nIf &{0} = False", baseGrid.GetVariables().GetValue("MultiRowHasNext"));
						if (resetReload)
						{
							output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t&{0} = False", baseGrid.GetVariables().GetValue("Reload"));
						}
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						output.Append("\r\nElse");
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\tDo {0}", baseGrid.GetSubroutines().GetValue("GetNextMultirowItem"));
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\tIf &{0} = True", baseGrid.GetVariables().GetValue("MultiRowHasNext"));
						if (resetReload)
						{
							output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t&{0} = False", baseGrid.GetVariables().GetValue("Reload"));
						}
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// Reached only when exactly one row is selected; this is the Else of the "more
					// than one" test in either sub-branch.
					output.AppendLine("\r\n\tElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t&{0} = {1}", webForm.GetVariables().GetValue("ConfirmMessage"), ConfirmMessage);
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\tDo {0}", GetSubroutines().GetValue("RequiredConfirm"));
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\tIf &{0} = True", webForm.GetVariables().GetValue("ConfirmationRequired"));
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t\t&{0} = !\"{1}\"", webForm.GetVariables().GetValue("ConfirmationSubId"), GetSubroutines().GetValue("UserSub"));
						if (resetReload)
						{
							output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t&{0} = False", baseGrid.GetVariables().GetValue("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							baseGrid.AppendSetRowPosition(output);
						}
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t\t\t{0}.Visible=True", webForm.GetControls().GetValue("TableConditionalConfirm"));
						output.AppendLine("\r\n\t\tElse");
						// The reset is needed only on the iterator-probing path; the counting path
						// never moved the iterator.
						if (!baseGrid.ShowSelectionColumn)
						{
							output.AppendLine("Do " + baseGrid.GetSubroutines().GetValue("ResetMultirowIterator"));
						}
						DoUserEvent(output);
						output.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!baseGrid.ShowSelectionColumn)
						{
							output.AppendLine("Do " + baseGrid.GetSubroutines().GetValue("ResetMultirowIterator"));
						}
						DoUserEvent(output);
					}
					output.Append("\r\n\tEndIf");
					output.Append("\r\nEndIf");
				}
			}
			else if (Confirm == ConfirmTypeEnum.Conditional)
			{
				output.AppendFormat(CultureInfo.CurrentCulture, "&{0} = {1}", webForm.GetVariables().GetValue("ConfirmMessage"), ConfirmMessage);
				output.AppendFormat(CultureInfo.CurrentCulture, "\r\nDo {0}", GetSubroutines().GetValue("RequiredConfirm"));
				output.AppendFormat(CultureInfo.CurrentCulture, "\r\nIf &{0} = True", webForm.GetVariables().GetValue("ConfirmationRequired"));
				output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t&{0} = !\"{1}\"", webForm.GetVariables().GetValue("ConfirmationSubId"), GetSubroutines().GetValue("UserSub"));
				// The grid parent is read here but used only inside a grid's columns node, where
				// the same Reload and row-position steps as the grid branch are emitted.
				BaseGridNode gridParent = this.GetParent<BaseGridNode>();
				if (InsideGridColumnsNode)
				{
					BaseGridNode.GridType_Enum parentGridType = gridParent.GridType;
					if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Sdt)
					{
						output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t&{0} = False", gridParent.GetVariables().GetValue("Reload"));
					}
					if (NeedSetRowPositionSubrutine)
					{
						gridParent.AppendSetRowPosition(output);
					}
				}
				output.AppendFormat(CultureInfo.CurrentCulture, "\r\n\t{0}.Visible=True", webForm.GetControls().GetValue("TableConditionalConfirm"));
				output.AppendLine("\r\nElse");
				DoUserEvent(output);
				output.Append("\r\nEndIf");
			}
			else
			{
				DoUserEvent(output);
			}

			StringBuilder result = new StringBuilder();
			// When security is enabled the generated body is wrapped like this: fill the activity,
			// test SELDAZOIsAuthorizedActivity, and run the body only when it passes. Without
			// security the body is emitted unwrapped.
			string activity = StandardVariables.Activity.ToString();
			if (HasSecurityEnabled)
			{
				// The record is filled from the node's EntityName, TransactionName, ActivityName
				// and StandardActivityType, and PgmName is copied from the &PgmName variable. Each
				// string value is written as a quoted literal prefixed by "!".
				result.AppendLine(activity + " = new()");
				result.AppendLine(activity + ".EntityName = !\"" + EntityName + "\"");
				result.AppendLine(activity + ".TransactionName = !\"" + TransactionName + "\"");
				result.AppendLine(activity + ".UserActivityType = !\"" + ActivityName + "\"");
				result.AppendLine(activity + ".PgmName = &PgmName");
				result.AppendLine(activity + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				result.AppendLine("If SELDAZOIsAuthorizedActivity(" + activity + ")");
			}
			// The body is emitted once, inside the authorization If when security is on and bare
			// otherwise.
			result.AppendLine(output.ToString());
			if (HasSecurityEnabled)
			{
				// An Else arm appears only when ActivityLogValue is Always. It then logs the
				// unauthorized attempt by passing the activity variable to the log procedure named
				// by ActivityLogHelper.
				if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Always)
				{
					result.AppendLine("Else");
					ActivityLogHelper.AppendActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, ActivityLogHelper.LogProcedureName() + "(" + activity + ")", result);
				}
				// Closes the authorization If opened above, so both security checks must stay in
				// step.
				result.AppendLine("EndIf");
			}
			return result.ToString();
		}

		#endregion
		#region IMethodsGenerator Methods

		/// <summary>
		/// Returns the subrutine parameters.
		/// </summary>
		/// <param name="method">The method defintion attribute.</param>
		/// <returns>The parameters.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameter list is produced for any method definition; null is returned for every
			// attribute passed in.
			return null;
		}

		/// <summary>
		/// Indicates if we must keep the user paremeters.
		/// </summary>
		/// <param name="method">The method defintion attribute.</param>
		/// <returns>True if we must keep the user parameters, False otherwise.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// User parameters are never kept; false is returned for every method definition.
			return false;
		}
		#endregion
	}
}

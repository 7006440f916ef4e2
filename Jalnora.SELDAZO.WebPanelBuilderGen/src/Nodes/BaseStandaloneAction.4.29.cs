/*
 * Generates the body of an action's main event as source text, built up in StringBuilders.
 * GenerateMainMethodContentForAction picks a branch from whether the action sits in a grid's
 * actions node and from its effective row selection. Each branch emits row-selection checks and
 * optional conditional-confirmation code, and each reaches DoUserEvent for the actual user code.
 * When security is enabled, the finished body is wrapped in an activity authorization check, with
 * an optional activity log on denial. GetMethodParameters and KeepUserParameters answer per-method
 * queries with null and false for every method.
 */
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using System;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Authorization;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.GXplorer.Common.Model.Base;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Data;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Editor;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Model;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Convert = System.Convert;
using String = System.String;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Nodes;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Nodes.Editor;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Nodes.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wrappers;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Nodes.Forms;
using Artech.Genexus.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal String GenerateMainMethodContentForAction()
		{
			// sb holds only the action body; the security wrapper is added around it afterwards in
			// result, so the authorization If encloses everything emitted here.
			StringBuilder sb = new StringBuilder();
			// The web form node owns the shared confirmation variables and the
			// TableConditionalConfirm control that every conditional-confirm branch refers to.
			WebFormNode webForm = TypesHelper.GetNodeFrom(Parent) as WebFormNode;

			// This path is taken only when the action is in an actions node and also has a grid
			// ancestor; every other placement falls to the plain branch further down.
			if (InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode grid = base.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = grid.GridType;

				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Conditional confirmation sets the message and calls RequiredConfirm. If
					// confirmation is required, it stores the UserSub name as the confirmation sub
					// id and shows the confirm table instead of running the event. Otherwise the
					// user event runs at once.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", webForm.GetVariableName("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True", webForm.GetVariableName("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webForm.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						// Only grids without a base table get their Reload flag cleared here;
						// other grid types emit nothing for it.
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariableName("Reload"));
						}
						// Row-position code is added only when the action needs the SetRowPosition
						// subroutine, and it is placed inside the confirmation-required block.
						if (NeedSetRowPositionSubrutine)
						{
							grid.AppendRowPositionCode(sb);
						}
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", webForm.GetControlName("TableConditionalConfirm"));
						sb.AppendLine("\r\n\tElse");
						DoUserEvent(sb);
						sb.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(sb);
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// With multiple selection, line-iterating grids first get scope code from
					// AppendRowSelectionScopeCode. Then the iterator is reset and one item is
					// fetched, so MultiRowHasNext being False means no row was selected.
					if (grid.IteratesGridLines)
					{
						AppendRowSelectionScopeCode(sb, grid, RowSelectionScope);
					}
					sb.AppendFormat("Do {0}", grid.GetMethodName("ResetMultirowIterator"));
					sb.AppendFormat("\r\nDo {0}", grid.GetMethodName("GetNextMultirowItem"));
					sb.AppendFormat("\r\nIf &{0} = False", grid.GetVariableName("MultiRowHasNext"));
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						sb.AppendFormat("\r\n\t&{0} = False", grid.GetVariableName("Reload"));
					}
					sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					sb.AppendLine("\r\nElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", webForm.GetVariableName("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True", webForm.GetVariableName("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webForm.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							grid.AppendRowPositionCode(sb);
						}
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", webForm.GetControlName("TableConditionalConfirm"));
						sb.AppendLine("\r\n\tElse");
						// GetNextMultirowItem has already advanced the iterator, so it is reset
						// again before the user event, letting the event walk all selected items
						// from the first.
						sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
						sb.Append("\r\n\tEndIf");
					}
					else
					{
						sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(sb);
					}
					// Closes the If opened by the no-selection check; the confirmation If above is
					// closed separately with its own EndIf.
					sb.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// Single selection on a line-iterating grid counts the selected lines in a For
					// Each Line loop. For example, two selected lines give SelectedRows = 2, the >
					// 1 test fires, the more-than-one message is shown, and the user event does
					// not run.
					if (grid.IteratesGridLines)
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
						// Without line iteration, the iterator stands in for counting. A first
						// fetch that finds nothing gives the no-selection message, and a second
						// fetch that still finds an item means more than one row is selected.
						sb.AppendFormat("\r\nDo {0}", grid.GetMethodName("ResetMultirowIterator"));
						sb.AppendFormat("\r\nDo {0}", grid.GetMethodName("GetNextMultirowItem"));
						sb.AppendFormat("\r\nIf &{0} = False", grid.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sb.AppendFormat("\r\n\t&{0} = False", grid.GetVariableName("Reload"));
						}
						sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sb.Append("\r\nElse");
						sb.AppendFormat("\r\n\tDo {0}", grid.GetMethodName("GetNextMultirowItem"));
						sb.AppendFormat("\r\n\tIf &{0} = True", grid.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariableName("Reload"));
						}
						sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// Both variants above leave two Ifs open, a none-selected test and a too-many
					// test. This shared Else and the two EndIfs below close them in either case.
					sb.AppendLine("\r\n\tElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t\t&{0} = {1}", webForm.GetVariableName("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\t\tDo {0}", GetMethodName("RequiredConfirm"));
						sb.AppendFormat("\r\n\t\tIf &{0} = True", webForm.GetVariableName("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webForm.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							grid.AppendRowPositionCode(sb);
						}
						sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", webForm.GetControlName("TableConditionalConfirm"));
						sb.AppendLine("\r\n\t\tElse");
						// Only the iterator variant moved the iterator, by two fetches, so only it
						// needs the reset before the user event; the counting variant never
						// touched it.
						if (!grid.IteratesGridLines)
						{
							sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(sb);
						sb.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!grid.IteratesGridLines)
						{
							sb.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(sb);
					}
					// Closes the inner more-than-one If; the next EndIf closes the outer
					// none-selected If.
					sb.Append("\r\n\tEndIf");
					sb.Append("\r\nEndIf");
				}
			}
			else
			{
				// Outside a grid's actions node there are no selection checks, only optional
				// confirmation. Grid reload and row-position code is emitted only when the action
				// is in a grid's columns node, using the nearest grid ancestor.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					sb.AppendFormat("&{0} = {1}", webForm.GetVariableName("ConfirmMessage"), ConfirmMessage);
					sb.AppendFormat("\r\nDo {0}", GetMethodName("RequiredConfirm"));
					sb.AppendFormat("\r\nIf &{0} = True", webForm.GetVariableName("ConfirmationRequired"));
					sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", webForm.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
					BaseGridNode firstGrid = base.GetParent<BaseGridNode>();
					if (InsideGridColumnsNode)
					{
						BaseGridNode.GridType_Enum firstGridType = firstGrid.GridType;
						if (firstGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sb.AppendFormat("\r\n\t&{0} = False", firstGrid.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							firstGrid.AppendRowPositionCode(sb);
						}
					}
					sb.AppendFormat("\r\n\t{0}.Visible=True", webForm.GetControlName("TableConditionalConfirm"));
					sb.AppendLine("\r\nElse");
					DoUserEvent(sb);
					sb.Append("\r\nEndIf");
				}
				else
				{
					DoUserEvent(sb);
				}
			}

			// result is assembled as the optional authorization prologue, then the body from sb,
			// then the optional denial branch and EndIf, in that order.
			StringBuilder result = new StringBuilder();
			// The activity variable is created and filled with entity, transaction, activity type,
			// program name and standard activity type before the authorization test. The body
			// therefore runs only when that test passes.
			if (HasSecurityEnabled)
			{
				result.AppendLine(GetStandardVariableName(StandardVariables.Activity) + " = new()");
				result.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
				result.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
				result.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
				result.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".PgmName = &PgmName");
				result.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".StandardActivityType = K2BStandardActivityType." + StandardActivityType);
				result.AppendLine("If K2BIsAuthorizedActivity(" + GetStandardVariableName(StandardVariables.Activity) + ")");
			}
			result.AppendLine(sb.ToString());
			if (HasSecurityEnabled)
			{
				// A denial branch is written only when activity logging is set to Include; it
				// passes the activity variable to the log procedure. Otherwise the authorization
				// If has no Else.
				if (ActivityLogValue == ActivityLogValue.Include)
				{
					result.AppendLine("Else");
					AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityLogProgramName, GetActivityLogProcedureName() + "(" + GetStandardVariableName(StandardVariables.Activity) + ")", result);
				}
				// This EndIf is always emitted with security on, matching the If written in the
				// prologue above.
				result.AppendLine("EndIf");
			}
			return result.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// The switch has only a default case, so every method gets null parameters.
			switch (method.Name)
			{
				default:
					return null;
			}
		}

		/// <summary>
		/// Every method returns false, since the switch has only the discard case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method) =>
			method.Name switch
			{
				_ => false,
			};
	}
}

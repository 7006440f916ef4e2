/*
 * Builds the text of an action's main event body in the generated panel language, shaping it by
 * where the action sits and how it is configured. GenerateMainMethodContentForAction builds the
 * user-event part in one StringBuilder. When the action is in a grid's actions node, it branches
 * on the grid's row selection (none, multiple or single); otherwise it branches on conditional
 * confirmation alone. The result is then wrapped in an authorization check when security is
 * enabled. AppendSelectedRowsConfirmation finishes the single-selection confirm branch, and the
 * last two methods return fixed answers to method-generation queries.
 */
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ToolWindowGenerator;
using Jalnora.SELDAZO.ObjectDesigner.ToolWindowGenerator.DocPropertiesControl;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Text;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Services;
using Artech.Core.UI;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns the full event body as text. Each If or Else opened in the generated code must
		/// be closed by the branch that opened it. For single selection with conditional confirm,
		/// that closing happens inside AppendSelectedRowsConfirmation.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder userEventBuilder = new StringBuilder();

			// The root form must be a WebFormNode. The `as` cast yields null otherwise, and any
			// branch that uses formNode would then throw.
			WebFormNode formNode = RootNode.FormNode as WebFormNode;

			// Grid-specific handling applies only to actions in an actions node under a
			// BaseGridNode. Actions in grid columns fall through to the general confirm branch
			// below.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = gridNode.GridType;

				// The selection mode picks one of three code shapes. A value matching none of them
				// leaves userEventBuilder empty, so no user event is emitted.
				RowSelectionEnum effectiveRowSelection = EffectiveRowSelection();
				if (effectiveRowSelection == RowSelectionEnum.None)
				{
					// In conditional confirm, the generated code sets the message and calls
					// RequiredConfirm. If confirmation is required, it stores the user sub's name
					// and shows the confirm table. Otherwise it runs the event directly.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						userEventBuilder.AppendFormat("\r\n\t&{0} = {1}", formNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						userEventBuilder.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						userEventBuilder.AppendFormat("\r\n\tIf &{0} = True", formNode.GetVariableName("ConfirmationRequired"));
						userEventBuilder.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", formNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Sdt)
						{
							userEventBuilder.AppendFormat("\r\n\t\t&{0} = False", gridNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							gridNode.GenerateSetRowPositionCall(userEventBuilder);
						}
						userEventBuilder.AppendFormat("\r\n\t\t{0}.Visible=True", formNode.GetControlName("TableConditionalConfirm"));
						userEventBuilder.Append("\r\n\tElse");
						DoUserEvent(userEventBuilder);
						userEventBuilder.Append("EndIf");
					}
					else
					{
						DoUserEvent(userEventBuilder);
					}
				}
				else if (effectiveRowSelection == RowSelectionEnum.Multiple)
				{
					/*To iterate on the multiple selected lines on the grid*/
					if (gridNode.HasSelectionCheckbox)
					{
						// With a checkbox column, the selection scope code is emitted ahead of the
						// iterator calls.
						AppendSelectionScopeCode(userEventBuilder, gridNode, RowSelectionScope);
					}
					// The iterator is reset, then advanced once only to test for emptiness.
					// MultiRowHasNext being False means no row is selected, so the no-selection
					// message is shown.
					userEventBuilder.AppendFormat("Do {0}", gridNode.GetMethodName("ResetMultirowIterator"));
					userEventBuilder.AppendFormat("\r\nDo {0}", gridNode.GetMethodName("GetNextMultirowItem"));
					userEventBuilder.AppendFormat("\r\nIf &{0} = False", gridNode.GetVariableName("MultiRowHasNext"));
					// The two grid types without a base table, or backed by an SDT, get Reload
					// cleared on every path that stops short of the user event. Here that path is
					// the empty selection.
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Sdt)
					{
						userEventBuilder.AppendFormat("\r\n\t&{0} = False", gridNode.GetVariableName("Reload"));
					}
					userEventBuilder.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					userEventBuilder.Append("\r\nElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						userEventBuilder.AppendFormat("\r\n\t&{0} = {1}", formNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						userEventBuilder.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
						userEventBuilder.AppendFormat("\r\n\tIf &{0} = True", formNode.GetVariableName("ConfirmationRequired"));
						userEventBuilder.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", formNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Sdt)
						{
							userEventBuilder.AppendFormat("\r\n\t\t&{0} = False", gridNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							gridNode.GenerateSetRowPositionCall(userEventBuilder);
						}
						userEventBuilder.AppendFormat("\r\n\t\t{0}.Visible=True", formNode.GetControlName("TableConditionalConfirm"));
						userEventBuilder.Append("\r\n\tElse");
					}
					// The emptiness check advanced the iterator, so it is reset before the user
					// event when there is no selection checkbox.
					if (!gridNode.HasSelectionCheckbox)
					{
						userEventBuilder.AppendFormat("\r\n\tDo {0}", gridNode.GetMethodName("ResetMultirowIterator"));
					}
					DoUserEvent(userEventBuilder);
					// Nesting for a conditional confirm is: If empty / Else / If confirmation
					// required / Else event / EndIf / EndIf. Without confirm, only the outer EndIf
					// is written.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						userEventBuilder.Append("\r\n\tEndIf");
					}
					userEventBuilder.Append("\r\nEndIf");
				}
				else if (effectiveRowSelection == RowSelectionEnum.Single)
				{
					if (gridNode.HasSelectionCheckbox)
					{
						// Counts the checked lines by looping over the grid. Zero gives the
						// no-selection message, and more than one gives the too-many message.
						userEventBuilder.Append($"&{gridNode.GetVariableName("SelectedRows")} = 0");
						userEventBuilder.Append($"For Each Line in {gridNode.GetControlName("Grid")}");
						userEventBuilder.Append($"If &{gridNode.GetVariableName("ItemSelected")}");
						userEventBuilder.Append($"&{gridNode.GetVariableName("SelectedRows")}+=1");
						userEventBuilder.Append("EndIf");
						userEventBuilder.Append("EndFor");
						userEventBuilder.Append($"If &{gridNode.GetVariableName("SelectedRows")} = 0");
						userEventBuilder.Append($"msg(\"{ErrorNoSelectLineMessage}\")");
						userEventBuilder.Append("Else");
						userEventBuilder.Append($"If &{gridNode.GetVariableName("SelectedRows")} > 1");
						userEventBuilder.Append($"msg(\"{ErrorSelectMoreThanOneLineMessage}\")");
					}
					else
					{
						// The iterator is advanced twice. The first step proves at least one row
						// exists and the second looks for another. Example: with one selected row,
						// the first step sets MultiRowHasNext True and the second sets it False,
						// so control reaches the Else below and the event runs.
						userEventBuilder.AppendFormat("\r\nDo {0}", gridNode.GetMethodName("ResetMultirowIterator"));
						userEventBuilder.AppendFormat("\r\nDo {0}", gridNode.GetMethodName("GetNextMultirowItem"));
						userEventBuilder.AppendFormat("\r\nIf &{0} = False", gridNode.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Sdt)
						{
							userEventBuilder.AppendFormat("\r\n\t&{0} = False", gridNode.GetVariableName("Reload"));
						}
						userEventBuilder.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						userEventBuilder.Append("\r\nElse");
						userEventBuilder.AppendFormat("\r\n\tDo {0}", gridNode.GetMethodName("GetNextMultirowItem"));
						userEventBuilder.AppendFormat("\r\n\tIf &{0} = True", gridNode.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Sdt)
						{
							userEventBuilder.AppendFormat("\r\n\t\t&{0} = False", gridNode.GetVariableName("Reload"));
						}
						userEventBuilder.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// Both variants share this Else, which is reached only when exactly one row is
					// selected.
					userEventBuilder.Append("\r\n\tElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						userEventBuilder.AppendFormat("\r\n\t\t&{0} = {1}", formNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						userEventBuilder.AppendFormat("\r\n\t\tDo {0}", GetMethodName("RequiredConfirm"));
						userEventBuilder.AppendFormat("\r\n\t\tIf &{0} = True", formNode.GetVariableName("ConfirmationRequired"));
						userEventBuilder.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", formNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
						AppendSelectedRowsConfirmation(userEventBuilder, formNode, gridNode, gridType);
					}
					else
					{
						// Without a checkbox, the iterator was advanced past the selected row by
						// the two checks. It is reset here so the user event sees that row from
						// the start.
						if (!gridNode.HasSelectionCheckbox)
						{
							userEventBuilder.Append($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
						}
						DoUserEvent(userEventBuilder);
						// Closes the "more than one" test and then the "none selected" test, in
						// that order.
						userEventBuilder.Append("\r\n\tEndIf");
						userEventBuilder.Append("\r\nEndIf");
					}
				}
			}
			else if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// The confirm text here starts one indentation level shallower, because no grid
				// selection check surrounds it.
				userEventBuilder.AppendFormat("&{0} = {1}", formNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
				userEventBuilder.AppendFormat("\r\nDo {0}", GetMethodName("RequiredConfirm"));
				userEventBuilder.AppendFormat("\r\nIf &{0} = True", formNode.GetVariableName("ConfirmationRequired"));
				userEventBuilder.AppendFormat("\r\n\t&{0} = !\"{1}\"", formNode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
				// The parent grid is looked up on every path but used only for actions inside grid
				// columns. There it clears Reload and positions the row before the confirm table
				// is shown.
				BaseGridNode parentGridNode = GetParent<BaseGridNode>();
				if (InsideGridColumnsNode)
				{
					BaseGridNode.GridType_Enum parentGridType = parentGridNode.GridType;
					if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.Sdt)
					{
						userEventBuilder.AppendFormat("\r\n\t&{0} = False", parentGridNode.GetVariableName("Reload"));
					}
					if (NeedSetRowPositionSubrutine)
					{
						parentGridNode.GenerateSetRowPositionCall(userEventBuilder);
					}
				}
				userEventBuilder.AppendFormat("\r\n\t{0}.Visible=True", formNode.GetControlName("TableConditionalConfirm"));
				userEventBuilder.Append("\r\nElse");
				DoUserEvent(userEventBuilder);
				userEventBuilder.Append("\r\nEndIf");
			}
			else
			{
				DoUserEvent(userEventBuilder);
			}

			// A second builder is used so the activity setup and authorization If come before the
			// user event text, instead of being inserted into it.
			StringBuilder activityBuilder = new StringBuilder();
			if (HasSecurityEnabled)
			{
				activityBuilder.Append($"{StandardVariables.Activity} = new()");
				activityBuilder.Append($"{StandardVariables.Activity}.EntityName = !\"{EntityName}\"");
				activityBuilder.Append($"{StandardVariables.Activity}.TransactionName = !\"{TransactionName}\"");
				activityBuilder.Append($"{StandardVariables.Activity}.UserActivityType = !\"{ActivityName}\"");
				activityBuilder.Append($"{StandardVariables.Activity}.PgmName = &PgmName");
				activityBuilder.Append($"{StandardVariables.Activity}.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
				// This If is closed by the EndIf appended after the user event, so the event runs
				// only for an authorized activity.
				activityBuilder.Append($"If K2BIsAuthorizedActivity({StandardVariables.Activity})");
			}
			activityBuilder.Append(userEventBuilder.ToString());
			if (HasSecurityEnabled)
			{
				// Only the ServiceBehavior log setting adds an Else branch. That branch logs the
				// activity through the node's activity log method when authorization fails.
				if (ActivityLogValue == ActivityLogValue.ServiceBehavior)
				{
					activityBuilder.Append("Else");
					GenerateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, $"{GetActivityLogMethodName()}({StandardVariables.Activity})", activityBuilder);
				}
				activityBuilder.Append("EndIf");
			}

			return activityBuilder.ToString();
		}

		/// <summary>
		/// Completes the single-selection conditional confirm branch started by the caller. It
		/// clears Reload for grids without a base table or backed by an SDT, sets the row position
		/// when needed, and shows the confirm table. In its Else it runs the event. It then closes
		/// three Ifs: confirmation required, more than one selected, and none selected.
		/// </summary>
		private void AppendSelectedRowsConfirmation(StringBuilder userEventBuilder, WebFormNode formNode, BaseGridNode gridNode, BaseGridNode.GridType_Enum gridType)
		{
			if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Sdt)
			{
				userEventBuilder.AppendFormat("\r\n\t\t&{0} = False", gridNode.GetVariableName("Reload"));
			}
			if (NeedSetRowPositionSubrutine)
			{
				gridNode.GenerateSetRowPositionCall(userEventBuilder);
			}
			userEventBuilder.AppendFormat("\r\n\t\t\t{0}.Visible=True", formNode.GetControlName("TableConditionalConfirm"));
			userEventBuilder.Append("\r\n\t\tElse");
			// Without a checkbox, the selection checks advanced the iterator, so it is reset
			// before the event reads it.
			if (!gridNode.HasSelectionCheckbox)
			{
				userEventBuilder.Append($"Do {gridNode.GetMethodName("ResetMultirowIterator")}");
			}
			DoUserEvent(userEventBuilder);
			userEventBuilder.Append("\r\n\t\tEndIf");
			userEventBuilder.Append("\r\n\tEndIf");
			userEventBuilder.Append("\r\nEndIf");
		}

		/// <summary>
		/// Returns null for every method definition, so no parameter list is supplied for any
		/// method of this node.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition, so no user-edited parameters are kept for any
		/// of them.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
	}
}

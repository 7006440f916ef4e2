/*
 * Builds the generated source text for a standalone action's main handler. The text depends on
 * whether the action sits in a grid's actions node and on its effective row selection (none,
 * multiple or single). GenerateMainMethodContentForAction collects the body in one StringBuilder:
 * optional conditional confirmation, grid row checks, then the user event call. When security is
 * enabled it wraps that body in an activity authorization check and an optional activity log. The
 * class attributes declare the methods, variables and control whose names are templated on
 * {InternalName}, and both interface members return fixed values.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Draw2D;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using System.Text;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.Defined, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Defined, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns the full handler text. The body is built first in content, then copied into
		/// activityProperties, which wraps it in the security If when HasSecurityEnabled is set.
		/// Grid-specific parts are emitted only when the action is in an actions node inside a
		/// BaseGridNode.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder content = null;
			WebFormNode parentWebForm = null;
			StringBuilder activityProperties = null;
			BaseGridNode grid = null;
			BaseGridNode.GridType_Enum gridType = BaseGridNode.GridType_Enum.WithoutBaseTable;
			BaseGridNode parentGrid = null;
			BaseGridNode.GridType_Enum parentGridType = BaseGridNode.GridType_Enum.WithoutBaseTable;
			content = new StringBuilder();
			// The web form is read from the grandparent node, and every confirmation branch below
			// takes property names from it.
			parentWebForm = Parent.Parent as WebFormNode;
			// Grid actions branch: row selection checks are emitted here; every other placement
			// goes to the final else.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				grid = GetParent<BaseGridNode>();
				gridType = grid.GetGridType();
				// With no row selection there is no row check, only the optional confirmation
				// around the user event.
				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Conditional confirmation: set the message and call RequiredConfirm. If
					// confirmation is required, store the UserSub name as ConfirmationSubId and
					// show TableConditionalConfirm instead of running the event; otherwise the
					// user event runs directly.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						content.AppendFormat("\r\n\t&{0} = {1}", parentWebForm.AssignProperty("ConfirmMessage"), ConfirmMessage);
						content.AppendFormat("\r\n\tDo {0}", GenerateInvokeToMethod("RequiredConfirm"));
						content.AppendFormat("\r\n\tIf &{0} = True", parentWebForm.AssignProperty("ConfirmationRequired"));
						content.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", parentWebForm.AssignProperty("ConfirmationSubId"), GenerateInvokeToMethod("UserSub"));
						// Only WithoutBaseTable and SDT grids get the Reload = False line; other
						// grid types emit nothing here.
						switch (gridType)
						{
							case BaseGridNode.GridType_Enum.WithoutBaseTable:
							case BaseGridNode.GridType_Enum.SDT:
								content.AppendFormat("\r\n\t\t&{0} = False", grid.AssignProperty("Reload"));
								break;
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPosition(grid, content);
						}
						content.AppendFormat("\r\n\t\t{0}.Visible=True", parentWebForm.RenderProperty("TableConditionalConfirm"));
						content.AppendLine("\r\n\tElse");
						DoUserEvent(content);
						content.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(content);
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// Multiple selection: the iterator is reset and advanced once, and
					// MultiRowHasNext = False means no row was selected, so the message is shown
					// instead of running the action.
					if (ParentKnowsItsPosition(grid))
					{
						// A selection scope is emitted only when the parent knows its position;
						// the iterator code follows in both cases.
						AppendRowSelectionScope(content, grid, RowSelectionScope);
					}
					content.AppendFormat("Do {0}", grid.Disp("ResetMultirowIterator"));
					content.AppendFormat("\r\nDo {0}", grid.Disp("GetNextMultirowItem"));
					content.AppendFormat("\r\nIf &{0} = False", grid.AssignProperty("MultiRowHasNext"));
					switch (gridType)
					{
						case BaseGridNode.GridType_Enum.WithoutBaseTable:
						case BaseGridNode.GridType_Enum.SDT:
							content.AppendFormat("\r\n\t&{0} = False", grid.AssignProperty("Reload"));
							break;
					}
					content.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					content.AppendLine("\r\nElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						content.AppendFormat("\r\n\t&{0} = {1}", parentWebForm.AssignProperty("ConfirmMessage"), ConfirmMessage);
						content.AppendFormat("\r\n\tDo {0}", GenerateInvokeToMethod("RequiredConfirm"));
						content.AppendFormat("\r\n\tIf &{0} = True", parentWebForm.AssignProperty("ConfirmationRequired"));
						content.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", parentWebForm.AssignProperty("ConfirmationSubId"), GenerateInvokeToMethod("UserSub"));
						switch (gridType)
						{
							case BaseGridNode.GridType_Enum.WithoutBaseTable:
							case BaseGridNode.GridType_Enum.SDT:
								content.AppendFormat("\r\n\t\t&{0} = False", grid.AssignProperty("Reload"));
								break;
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPosition(grid, content);
						}
						content.AppendFormat("\r\n\t\t{0}.Visible=True", parentWebForm.RenderProperty("TableConditionalConfirm"));
						content.AppendLine("\r\n\tElse");
						// The earlier GetNextMultirowItem call has already advanced the iterator,
						// so it is reset again before the user event so the event starts from the
						// first selected row.
						content.AppendLine("Do " + grid.Disp("ResetMultirowIterator"));
						DoUserEvent(content);
						content.Append("\r\n\tEndIf");
					}
					else
					{
						content.AppendLine("Do " + grid.Disp("ResetMultirowIterator"));
						DoUserEvent(content);
					}
					content.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// Single selection has two strategies. When the parent knows its position,
					// selected lines are counted into SelectedRows with a For Each Line loop. Zero
					// gives the no-selection message, more than one gives the too-many message.
					if (ParentKnowsItsPosition(grid))
					{
						content.AppendLine("&" + grid.AssignProperty("SelectedRows") + " = 0");
						content.AppendLine("For Each Line in " + grid.RenderProperty("Grid"));
						content.AppendLine("If &" + grid.AssignProperty("ItemSelected"));
						content.AppendLine("&" + grid.AssignProperty("SelectedRows") + "+=1");
						content.AppendLine("EndIf");
						content.AppendLine("EndFor");
						content.AppendLine("If &" + grid.AssignProperty("SelectedRows") + " = 0");
						content.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						content.AppendLine("Else");
						content.AppendLine("If &" + grid.AssignProperty("SelectedRows") + " > 1");
						content.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Iterator strategy: fetch one item (none means nothing selected), then
						// fetch a second. For example, with two selected rows both fetches set
						// MultiRowHasNext to True, giving the too-many message. With exactly one,
						// the second fetch gives False and control reaches the Else below.
						content.AppendFormat("\r\nDo {0}", grid.Disp("ResetMultirowIterator"));
						content.AppendFormat("\r\nDo {0}", grid.Disp("GetNextMultirowItem"));
						content.AppendFormat("\r\nIf &{0} = False", grid.AssignProperty("MultiRowHasNext"));
						switch (gridType)
						{
							case BaseGridNode.GridType_Enum.WithoutBaseTable:
							case BaseGridNode.GridType_Enum.SDT:
								content.AppendFormat("\r\n\t&{0} = False", grid.AssignProperty("Reload"));
								break;
						}
						content.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						content.Append("\r\nElse");
						content.AppendFormat("\r\n\tDo {0}", grid.Disp("GetNextMultirowItem"));
						content.AppendFormat("\r\n\tIf &{0} = True", grid.AssignProperty("MultiRowHasNext"));
						switch (gridType)
						{
							case BaseGridNode.GridType_Enum.WithoutBaseTable:
							case BaseGridNode.GridType_Enum.SDT:
								content.AppendFormat("\r\n\t\t&{0} = False", grid.AssignProperty("Reload"));
								break;
						}
						content.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// This Else completes whichever inner test was emitted, SelectedRows > 1 or
					// MultiRowHasNext = True, so the action runs only for exactly one selected
					// row.
					content.AppendLine("\r\n\tElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						content.AppendFormat("\r\n\t\t&{0} = {1}", parentWebForm.AssignProperty("ConfirmMessage"), ConfirmMessage);
						content.AppendFormat("\r\n\t\tDo {0}", GenerateInvokeToMethod("RequiredConfirm"));
						content.AppendFormat("\r\n\t\tIf &{0} = True", parentWebForm.AssignProperty("ConfirmationRequired"));
						content.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", parentWebForm.AssignProperty("ConfirmationSubId"), GenerateInvokeToMethod("UserSub"));
						switch (gridType)
						{
							case BaseGridNode.GridType_Enum.WithoutBaseTable:
							case BaseGridNode.GridType_Enum.SDT:
								content.AppendFormat("\r\n\t\t&{0} = False", grid.AssignProperty("Reload"));
								break;
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPosition(grid, content);
						}
						content.AppendFormat("\r\n\t\t\t{0}.Visible=True", parentWebForm.RenderProperty("TableConditionalConfirm"));
						content.AppendLine("\r\n\t\tElse");
						// Only the iterator strategy has advanced the iterator, so only it needs
						// the reset before the user event; the counting loop leaves it untouched.
						if (!ParentKnowsItsPosition(grid))
						{
							content.AppendLine("Do " + grid.Disp("ResetMultirowIterator"));
						}
						DoUserEvent(content);
						content.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!ParentKnowsItsPosition(grid))
						{
							content.AppendLine("Do " + grid.Disp("ResetMultirowIterator"));
						}
						DoUserEvent(content);
					}
					// Closes the inner more-than-one test and then the outer no-selection test;
					// both variants open the same two If levels.
					content.Append("\r\n\tEndIf");
					content.Append("\r\nEndIf");
				}
			}
			else
			{
				// Outside a grid actions node no row checks are emitted. The confirmation still
				// touches the enclosing grid when the action is in a grid columns node.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					content.AppendFormat("&{0} = {1}", parentWebForm.AssignProperty("ConfirmMessage"), ConfirmMessage);
					content.AppendFormat("\r\nDo {0}", GenerateInvokeToMethod("RequiredConfirm"));
					content.AppendFormat("\r\nIf &{0} = True", parentWebForm.AssignProperty("ConfirmationRequired"));
					content.AppendFormat("\r\n\t&{0} = !\"{1}\"", parentWebForm.AssignProperty("ConfirmationSubId"), GenerateInvokeToMethod("UserSub"));
					// The parent grid is looked up here but is used only inside the
					// InsideGridColumnsNode block.
					parentGrid = GetParent<BaseGridNode>();
					if (InsideGridColumnsNode)
					{
						parentGridType = parentGrid.GetGridType();
						switch (parentGridType)
						{
							case BaseGridNode.GridType_Enum.WithoutBaseTable:
							case BaseGridNode.GridType_Enum.SDT:
								content.AppendFormat("\r\n\t&{0} = False", parentGrid.AssignProperty("Reload"));
								break;
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPosition(parentGrid, content);
						}
					}
					content.AppendFormat("\r\n\t{0}.Visible=True", parentWebForm.RenderProperty("TableConditionalConfirm"));
					content.AppendLine("\r\nElse");
					DoUserEvent(content);
					content.Append("\r\nEndIf");
				}
				else
				{
					DoUserEvent(content);
				}
			}
			// The final text is built here. With security on, the Activity variable is filled and
			// the body is placed inside If SELDAZOIsAuthorizedActivity. With security off, the
			// body is returned alone.
			activityProperties = new StringBuilder();
			if (HasSecurityEnabled)
			{
				// The activity record is built from entity, transaction, activity type and program
				// name and then checked by SELDAZOIsAuthorizedActivity; all generated content
				// above goes inside that If.
				activityProperties.AppendLine(GetStandardVariableName(StandardVariables.Activity) + " = new()");
				activityProperties.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
				activityProperties.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
				activityProperties.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
				activityProperties.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".PgmName = &PgmName");
				activityProperties.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				activityProperties.AppendLine("If SELDAZOIsAuthorizedActivity(" + GetStandardVariableName(StandardVariables.Activity) + ")");
			}
			// The body is inserted as one block between the authorization If and its closing
			// lines.
			activityProperties.AppendLine(content.ToString());
			if (HasSecurityEnabled)
			{
				// The Else, and the activity log call it holds, is emitted only when
				// ActivityLogValue is ON. Logging therefore runs only on the path where the
				// authorization check fails; otherwise the If closes with no Else.
				if (ActivityLogValue == ActivityLogValue.ON)
				{
					activityProperties.AppendLine("Else");
					AppendActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetAttributeValue(), GetActivityLogFunctionName() + "(" + GetStandardVariableName(StandardVariables.Activity) + ")", activityProperties);
				}
				activityProperties.AppendLine("EndIf");
			}
			return activityProperties.ToString();
		}

		/// <summary>
		/// Returns null for every method definition, whatever attribute is passed.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition, so user parameters are not kept for any of
		/// them.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
	}
}

/*
 * Builds the generated source text for the main method of a standalone action as one string. The
 * template depends on whether the action sits in a grid's actions node and on its effective row
 * selection (none, multiple or single). Each template can add a conditional confirmation step
 * before the user event. The pieces are appended to one shared StringBuilder, which is also handed
 * to SetRowPosition, DoUserEvent and AddRowSelectionScopeCode to fill in. When security is
 * enabled, the result is then wrapped in an activity authorization check, with optional logging
 * when authorization fails. The two interface members at the end return fixed values.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Designer;
using Jalnora.WebPanelBuilder.Common;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Basic, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Basic, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]

	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]

	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[VariableDef("Activity")]

	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns the finished method body; generated lines are joined with CRLF and indented with
		/// tabs, and nested If/Else/EndIf text must stay balanced across every branch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder methodContent = new StringBuilder();
			// The cast yields null when Parent is not a WebFormNode; parent is read only in the
			// conditional-confirm branches.
			WebFormNode parent = this.Parent as WebFormNode;
			BaseGridNode parentGridNode;
			BaseGridNode.GridType_Enum parentConatinerType;
			StringBuilder confirmation;
			BaseGridNode parentGridNodeOfGrid;
			BaseGridNode.GridType_Enum parentConatinerTypeOfGrid;

			// The row-selection templates apply only when the action is in an actions node and
			// also has a BaseGridNode ancestor; any other placement takes the plain branch further
			// down.
			if (this.InsideActionsNode && this.IsInsideParentType<BaseGridNode>())
			{
				parentGridNode = this.GetParent<BaseGridNode>();
				parentConatinerType = parentGridNode.GridType;

				// If EffectiveRowSelection returns a value other than None, Multiple or Single,
				// nothing is appended here and only the security wrapper, if any, is emitted.
				if (this.EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Conditional confirm puts the message in ConfirmMessage and calls
					// RequiredConfirm. If confirmation is required, it stores this action's
					// UserSub name in ConfirmationSubId and shows TableConditionalConfirm instead
					// of running the event. Otherwise it runs the event directly.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						// ConfirmMessage is inserted as-is, without the quotes that the msg calls
						// put around their texts.
						methodContent.AppendFormat("\r\n\t&{0} = {1}", parent.GetVariableName("ConfirmMessage"), this.ConfirmMessage);
						methodContent.AppendFormat("\r\n\tDo {0}", this.GetMethodName("RequiredConfirm"));
						methodContent.AppendFormat("\r\n\tIf &{0} = True", parent.GetVariableName("ConfirmationRequired"));
						methodContent.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", parent.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub"));

						// Reload is set to False only for the WithoutBaseTable and RegularTable
						// grid types; other grid types get no Reload line.
						if (parentConatinerType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentConatinerType == BaseGridNode.GridType_Enum.RegularTable)
						{
							methodContent.AppendFormat("\r\n\t\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}

						// SetRowPosition appends to the same builder, so its output lands between
						// the Reload line and the Visible line.
						if (NeedSetRowPositionSubrutine)
						{
							SetRowPosition(parentGridNode, methodContent);
						}

						methodContent.AppendFormat("\r\n\t\t{0}.Visible=True", parent.GetControlName("TableConditionalConfirm"));
						methodContent.AppendLine("\r\n\tElse");
						DoUserEvent(methodContent);
						methodContent.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(methodContent);
					}
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					if (parentGridNode.HasMultiRowSelection)
					{
						// The row selection scope code is emitted before the iterator is reset,
						// and only for grids with multi-row selection.
						AddRowSelectionScopeCode(methodContent, parentGridNode, RowSelectionScope);
					}

					// This first append has no leading newline, so the generated body starts
					// directly with the Do statement. Fetching one item and testing
					// MultiRowHasNext detects an empty selection, which is reported with
					// ErrorNoSelectLineMessage.
					methodContent.AppendFormat("Do {0}", parentGridNode.GetMethodName("ResetMultirowIterator"));
					methodContent.AppendFormat("\r\nDo {0}", parentGridNode.GetMethodName("GetNextMultirowItem"));
					methodContent.AppendFormat("\r\nIf &{0} = False", parentGridNode.GetVariableName("MultiRowHasNext"));

					if (parentConatinerType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentConatinerType == BaseGridNode.GridType_Enum.RegularTable)
					{
						methodContent.AppendFormat("\r\n\t&{0} = False", parentGridNode.GetVariableName("Reload"));
					}

					methodContent.AppendFormat("\r\n\tmsg(\"{0}\")", this.ErrorNoSelectLineMessage);
					methodContent.AppendLine("\r\nElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						methodContent.AppendFormat("\r\n\t&{0} = {1}", parent.GetVariableName("ConfirmMessage"), this.ConfirmMessage);
						methodContent.AppendFormat("\r\n\tDo {0}", this.GetMethodName("RequiredConfirm"));
						methodContent.AppendFormat("\r\n\tIf &{0} = True", parent.GetVariableName("ConfirmationRequired"));
						methodContent.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", parent.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub"));

						if (parentConatinerType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentConatinerType == BaseGridNode.GridType_Enum.RegularTable)
						{
							methodContent.AppendFormat("\r\n\t\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}

						if (NeedSetRowPositionSubrutine)
						{
							SetRowPosition(parentGridNode, methodContent);
						}

						methodContent.AppendFormat("\r\n\t\t{0}.Visible=True", parent.GetControlName("TableConditionalConfirm"));
						methodContent.AppendLine("\r\n\tElse");
						// The emptiness probe above has already fetched one item, so the iterator
						// is reset again before the user event is emitted.
						methodContent.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(methodContent);
						methodContent.Append("\r\n\tEndIf");
					}
					else
					{
						methodContent.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(methodContent);
					}

					// Closes the If that tests whether any row was selected.
					methodContent.Append("\r\nEndIf");
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// With multi-row selection, the generated code counts the grid lines whose
					// ItemSelected is set. For example, two checked lines give SelectedRows = 2,
					// which passes the zero test, fails the greater-than-one test and shows
					// ErrorSelectMoreThanOneLineMessage. Exactly one checked line falls through to
					// the shared Else below.
					if (parentGridNode.HasMultiRowSelection)
					{
						methodContent.AppendLine("&" + parentGridNode.GetVariableName("SelectedRows") + " = 0");
						methodContent.AppendLine("For Each Line in " + parentGridNode.GetControlName("Grid"));
						methodContent.AppendLine("If &" + parentGridNode.GetVariableName("ItemSelected"));
						methodContent.AppendLine("&" + parentGridNode.GetVariableName("SelectedRows") + "+=1");
						methodContent.AppendLine("EndIf");
						methodContent.AppendLine("EndFor");
						methodContent.AppendLine("If &" + parentGridNode.GetVariableName("SelectedRows") + " = 0");
						methodContent.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
						methodContent.AppendLine("Else");
						methodContent.AppendLine("If &" + parentGridNode.GetVariableName("SelectedRows") + " > 1");
						methodContent.AppendLine("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Without multi-row selection, the iterator is used instead. If the first
						// fetch has no next item, nothing is selected. If a second fetch still has
						// one, more than one row is selected.
						methodContent.AppendFormat("\r\nDo {0}", parentGridNode.GetMethodName("ResetMultirowIterator"));
						methodContent.AppendFormat("\r\nDo {0}", parentGridNode.GetMethodName("GetNextMultirowItem"));
						methodContent.AppendFormat("\r\nIf &{0} = False", parentGridNode.GetVariableName("MultiRowHasNext"));

						if (parentConatinerType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentConatinerType == BaseGridNode.GridType_Enum.RegularTable)
						{
							methodContent.AppendFormat("\r\n\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}

						methodContent.AppendFormat("\r\n\tmsg(\"{0}\")", this.ErrorNoSelectLineMessage);
						methodContent.Append("\r\nElse");
						methodContent.AppendFormat("\r\n\tDo {0}", parentGridNode.GetMethodName("GetNextMultirowItem"));
						methodContent.AppendFormat("\r\n\tIf &{0} = True", parentGridNode.GetVariableName("MultiRowHasNext"));

						if (parentConatinerType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentConatinerType == BaseGridNode.GridType_Enum.RegularTable)
						{
							methodContent.AppendFormat("\r\n\t\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}

						methodContent.AppendFormat("\r\n\t\tmsg(\"{0}\")", this.ErrorSelectMoreThanOneLineMessage);
					}

					// Both sub-branches above leave two If blocks open. This shared Else and the
					// two EndIf appends at the end of this branch close them.
					methodContent.AppendLine("\r\n\tElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						methodContent.AppendFormat("\r\n\t\t&{0} = {1}", parent.GetVariableName("ConfirmMessage"), this.ConfirmMessage);
						methodContent.AppendFormat("\r\n\t\tDo {0}", this.GetMethodName("RequiredConfirm"));
						methodContent.AppendFormat("\r\n\t\tIf &{0} = True", parent.GetVariableName("ConfirmationRequired"));
						methodContent.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", parent.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub"));

						if (parentConatinerType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentConatinerType == BaseGridNode.GridType_Enum.RegularTable)
						{
							// This Reload line uses two tabs, while the surrounding confirmation
							// lines in this branch use three.
							methodContent.AppendFormat("\r\n\t\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}

						if (NeedSetRowPositionSubrutine)
						{
							SetRowPosition(parentGridNode, methodContent);
						}

						methodContent.AppendFormat("\r\n\t\t\t{0}.Visible=True", parent.GetControlName("TableConditionalConfirm"));
						methodContent.AppendLine("\r\n\t\tElse");

						// The iterator reset is emitted only on the iterator path; the counting
						// loop does not use the iterator.
						if (!parentGridNode.HasMultiRowSelection)
						{
							methodContent.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						}

						DoUserEvent(methodContent);
						methodContent.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!parentGridNode.HasMultiRowSelection)
						{
							methodContent.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						}

						DoUserEvent(methodContent);
					}

					methodContent.Append("\r\n\tEndIf");
					methodContent.Append("\r\nEndIf");
				}
			}
			else
			{
				// Outside a grid's actions node there is no row-selection check. Reload and
				// SetRowPosition are added only when the action is inside a grid columns node.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					methodContent.AppendFormat("&{0} = {1}", parent.GetVariableName("ConfirmMessage"), this.ConfirmMessage);
					methodContent.AppendFormat("\r\nDo {0}", this.GetMethodName("RequiredConfirm"));
					methodContent.AppendFormat("\r\nIf &{0} = True", parent.GetVariableName("ConfirmationRequired"));
					methodContent.AppendFormat("\r\n\t&{0} = !\"{1}\"", parent.GetVariableName("ConfirmationSubId"), this.GetMethodName("UserSub"));

					// The grid ancestor is fetched even outside a columns node, but it is read
					// only inside the InsideGridColumnsNode block.
					parentGridNodeOfGrid = this.GetParent<BaseGridNode>();
					if (this.InsideGridColumnsNode)
					{
						parentConatinerTypeOfGrid = parentGridNodeOfGrid.GridType;

						if (parentConatinerTypeOfGrid == BaseGridNode.GridType_Enum.WithoutBaseTable || parentConatinerTypeOfGrid == BaseGridNode.GridType_Enum.RegularTable)
						{
							methodContent.AppendFormat("\r\n\t&{0} = False", parentGridNodeOfGrid.GetVariableName("Reload"));
						}

						if (NeedSetRowPositionSubrutine)
						{
							SetRowPosition(parentGridNodeOfGrid, methodContent);
						}
					}

					methodContent.AppendFormat("\r\n\t{0}.Visible=True", parent.GetControlName("TableConditionalConfirm"));
					methodContent.AppendLine("\r\nElse");
					DoUserEvent(methodContent);
					methodContent.Append("\r\nEndIf");
				}
				else
				{
					DoUserEvent(methodContent);
				}
			}

			// Despite its name, this builder holds the final output: the optional security wrapper
			// with methodContent inside it.
			confirmation = new StringBuilder();
			// Creates the Activity object from this node's entity, transaction, activity name,
			// program name and standard activity type, then opens an If on
			// SELDAZOIsAuthorizedActivity.
			if (this.HasSecurityEnabled)
			{
				confirmation.AppendLine(StandardVariables.Activity + " = new()");
				confirmation.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + this.EntityName + "\"");
				confirmation.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + this.TransactionName + "\"");
				confirmation.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + this.ActivityName + "\"");
				confirmation.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
				confirmation.AppendLine(StandardVariables.Activity + ".StandardActivityType = SELDAZOStandardActivityType." + this.StandardActivityType);
				confirmation.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity + ")");
			}

			confirmation.AppendLine(methodContent.ToString());

			if (this.HasSecurityEnabled)
			{
				// An Else branch with a logging sentence is added only when ActivityLogValue is
				// Control. Otherwise an unauthorized activity falls straight to EndIf and emits
				// nothing.
				if (this.ActivityLogValue == ActivityLogValue.Control)
				{
					confirmation.AppendLine("Else");
					// AddSentence appends to confirmation, using the ExecutionLogName call with
					// Activity as its argument.
					AddSentence(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetActivityText(), ExecutionLogName + "(" + StandardVariables.Activity + ")", confirmation);
				}

				confirmation.AppendLine("EndIf");
			}

			return confirmation.ToString();
		}

		/// <summary>
		/// Returns null for every method definition attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
	}
}

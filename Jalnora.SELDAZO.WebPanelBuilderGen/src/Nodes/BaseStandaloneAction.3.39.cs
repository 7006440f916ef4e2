/*
 * Generates the script text for a standalone action's main method and supplies fixed answers for
 * two method-definition hooks. GenerateMainMethodContentForAction builds the action body in one
 * StringBuilder. The body is one of three things: grid row-selection checks, a conditional
 * confirmation step, or a plain user-event call. The body is then copied into a second builder,
 * which may wrap it in an activity authorization check. Variable, subroutine and control names
 * come from the indexers, GetMethodName and GetControlName of this node, its web form root and its
 * parent grid, so the emitted script refers to the identifiers declared for those nodes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Instance;
using Jalnora.Core.UI.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UI.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UI.Nodes.Actions;
using Jalnora.SELDAZO.ObjectDesigner.UI.Nodes.NodeType;
using Jalnora.SELDAZO.ObjectDesigner.UI.Properties;
using Jalnora.SELDAZO.WebPanelBuilder.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.UdmFramework;
using Jalnora.UdmFramework.Types;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	[VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", true)]


    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{		   
		#region Code Generation

		/// <summary>
		/// Returns the main method's script; the branch is chosen by grid placement,
		/// EffectiveRowSelection and Confirm. If the action sits in a grid's actions node but
		/// EffectiveRowSelection matches none of the three handled values, the body stays empty and
		/// DoUserEvent is not emitted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			// ActionCode collects the body first. MainMethodCode receives the authorization
			// header, then the body, then the closing lines, so the header can precede a body that
			// was built earlier.
			System.Text.StringBuilder ActionCode = new System.Text.StringBuilder();
			WebFormNode webFormNode = this.GetRootFolder().InnerObject as WebFormNode;
			System.Text.StringBuilder MainMethodCode = new System.Text.StringBuilder();
			BaseGridNode parentGridNode, containerGridNode;
			BaseGridNode.GridType_Enum gridType, containerGridType;

			// Applies only to actions placed in the actions node of an enclosing grid; everything
			// else falls through to the plain or conditional-confirm forms below.
			if (InsideActionsNode && this.IsInsideParentType<BaseGridNode>())
			{
				parentGridNode = this.GetParent<BaseGridNode>();
				gridType = parentGridNode.GetGridType();

				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// The conditional-confirm pattern sets the confirmation message and runs
					// RequiredConfirm. When ConfirmationRequired comes back true, it stores this
					// action's user subroutine name as a literal in ConfirmationSubId and shows
					// the TableConditionalConfirm control. Otherwise it runs the user event at
					// once.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						ActionCode.AppendFormat("\r\n\t&{0} = {1}", webFormNode["ConfirmMessage"], ConfirmMessage);
						ActionCode.AppendFormat("\r\n\tDo {0}", this["RequiredConfirm"]);
						ActionCode.AppendFormat("\r\n\tIf &{0} = True", webFormNode["ConfirmationRequired"]);
						ActionCode.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode["ConfirmationSubId"], this["UserSub"]);
						// Reload is set to False only for WithoutBaseTable and BaseTable grids;
						// other grid types get no such line.
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.BaseTable)
							ActionCode.AppendFormat("\r\n\t\t&{0} = False", parentGridNode["Reload"]);
						if (NeedSetRowPositionSubrutine)
							parentGridNode.AppendSetRowPositionCall(ActionCode);
						ActionCode.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
						ActionCode.AppendLine("\r\n\tElse");
						DoUserEvent(ActionCode);
						ActionCode.AppendLine("EndIf");
					}
					else
						DoUserEvent(ActionCode);
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// A row-selection scope is appended only for selectable grids, before the
					// iterator calls.
					if (parentGridNode.IsSelectable)
						GeneratorUtilities.AppendRowSelectionScope(ActionCode, parentGridNode, RowSelectionScope);
					// Resets the multirow iterator and fetches one item as a probe. If
					// MultiRowHasNext is then False, no row was selected and
					// ErrorNoSelectLineMessage is shown instead of running the action.
					ActionCode.AppendFormat("Do {0}", parentGridNode.GetMethodName("ResetMultirowIterator"));
					ActionCode.AppendFormat("\r\nDo {0}", parentGridNode.GetMethodName("GetNextMultirowItem"));
					ActionCode.AppendFormat("\r\nIf &{0} = False", parentGridNode["MultiRowHasNext"]);
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.BaseTable)
						ActionCode.AppendFormat("\r\n\t&{0} = False", parentGridNode["Reload"]);
					ActionCode.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					ActionCode.AppendLine("\r\nElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						ActionCode.AppendFormat("\r\n\t&{0} = {1}", webFormNode["ConfirmMessage"], ConfirmMessage);
						ActionCode.AppendFormat("\r\n\tDo {0}", this["RequiredConfirm"]);
						ActionCode.AppendFormat("\r\n\tIf &{0} = True", webFormNode["ConfirmationRequired"]);
						ActionCode.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode["ConfirmationSubId"], this["UserSub"]);
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.BaseTable)
							ActionCode.AppendFormat("\r\n\t\t&{0} = False", parentGridNode["Reload"]);
						if (NeedSetRowPositionSubrutine)
							parentGridNode.AppendSetRowPositionCall(ActionCode);
						ActionCode.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
						ActionCode.AppendLine("\r\n\tElse");
						// A second reset is emitted after the probe advanced the iterator, ahead
						// of the user event.
						ActionCode.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(ActionCode);
						ActionCode.Append("\r\n\tEndIf");
					}
					else
					{
						ActionCode.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(ActionCode);
					}

					// Closes the "MultiRowHasNext = False" If opened by the probe.
					ActionCode.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// Selectable grids count ticked rows with a For Each over the grid control.
					// For example, two rows with ItemSelected true give SelectedRows = 2, which
					// passes the zero check and triggers ErrorSelectMoreThanOneLineMessage.
					if (parentGridNode.IsSelectable)
					{
						ActionCode.AppendLine("&" + parentGridNode["SelectedRows"] + " = 0");
						ActionCode.AppendLine("For Each Line in " + parentGridNode.GetControlName("Grid"));
						ActionCode.AppendLine("If &" + parentGridNode["ItemSelected"]);
						ActionCode.AppendLine("&" + parentGridNode["SelectedRows"] + "+=1");
						ActionCode.AppendLine("EndIf");
						ActionCode.AppendLine("EndFor");
						ActionCode.AppendLine("If &" + parentGridNode["SelectedRows"] + " = 0");
						ActionCode.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						ActionCode.AppendLine("Else");
						ActionCode.AppendLine("If &" + parentGridNode["SelectedRows"] + " > 1");
						ActionCode.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Non-selectable grids use two iterator probes. The first
						// GetNextMultirowItem finding nothing means no selection. A second one
						// still finding an item means more than one, so exactly one selected item
						// reaches the action.
						ActionCode.AppendFormat("\r\nDo {0}", parentGridNode.GetMethodName("ResetMultirowIterator"));
						ActionCode.AppendFormat("\r\nDo {0}", parentGridNode.GetMethodName("GetNextMultirowItem"));
						ActionCode.AppendFormat("\r\nIf &{0} = False", parentGridNode["MultiRowHasNext"]);
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.BaseTable)
							ActionCode.AppendFormat("\r\n\t&{0} = False", parentGridNode["Reload"]);
						ActionCode.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						ActionCode.Append("\r\nElse");
						ActionCode.AppendFormat("\r\n\tDo {0}", parentGridNode.GetMethodName("GetNextMultirowItem"));
						ActionCode.AppendFormat("\r\n\tIf &{0} = True", parentGridNode["MultiRowHasNext"]);
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.BaseTable)
							ActionCode.AppendFormat("\r\n\t\t&{0} = False", parentGridNode["Reload"]);
						ActionCode.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// This Else belongs to the "more than one" If emitted by either sub-branch
					// above, so both paths share the closing below.
					ActionCode.AppendLine("\r\n\tElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						ActionCode.AppendFormat("\r\n\t\t&{0} = {1}", webFormNode["ConfirmMessage"], ConfirmMessage);
						ActionCode.AppendFormat("\r\n\t\tDo {0}", this["RequiredConfirm"]);
						ActionCode.AppendFormat("\r\n\t\tIf &{0} = True", webFormNode["ConfirmationRequired"]);
						ActionCode.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webFormNode["ConfirmationSubId"], this["UserSub"]);
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.BaseTable)
							ActionCode.AppendFormat("\r\n\t\t&{0} = False", parentGridNode["Reload"]);
						if (NeedSetRowPositionSubrutine)
							parentGridNode.AppendSetRowPositionCall(ActionCode);
						ActionCode.AppendFormat("\r\n\t\t\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
						ActionCode.AppendLine("\r\n\t\tElse");
						// The iterator reset is emitted only for non-selectable grids, because
						// only that path advanced the iterator with its probes.
						if (!parentGridNode.IsSelectable)
							ActionCode.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(ActionCode);
						ActionCode.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!parentGridNode.IsSelectable)
							ActionCode.AppendLine("Do " + parentGridNode.GetMethodName("ResetMultirowIterator"));
						DoUserEvent(ActionCode);
					}

					// Closes the inner "more than one" If and then the outer "none selected" If,
					// in that order.
					ActionCode.Append("\r\n\tEndIf");
					ActionCode.Append("\r\nEndIf");
				}
			}
			else if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// Outside a grid's actions node, the confirmation is generated without the row
				// checks, using unindented lines.
				ActionCode.AppendFormat("&{0} = {1}", webFormNode["ConfirmMessage"], ConfirmMessage);
				ActionCode.AppendFormat("\r\nDo {0}", this["RequiredConfirm"]);
				ActionCode.AppendFormat("\r\nIf &{0} = True", webFormNode["ConfirmationRequired"]);
				ActionCode.AppendFormat("\r\n\t&{0} = !\"{1}\"", webFormNode["ConfirmationSubId"], this["UserSub"]);

				// The parent grid is read here but used only when the action sits in a grid's
				// columns node, for the Reload and SetRowPosition lines.
				containerGridNode = this.GetParent<BaseGridNode>();
				if (InsideGridColumnsNode)
				{
					containerGridType = containerGridNode.GetGridType();
					if (containerGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || containerGridType == BaseGridNode.GridType_Enum.BaseTable)
						ActionCode.AppendFormat("\r\n\t&{0} = False", containerGridNode["Reload"]);
					if (NeedSetRowPositionSubrutine)
						containerGridNode.AppendSetRowPositionCall(ActionCode);
				}

				ActionCode.AppendFormat("\r\n\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
				ActionCode.AppendLine("\r\nElse");
				DoUserEvent(ActionCode);
				ActionCode.Append("\r\nEndIf");
			}
			else
				DoUserEvent(ActionCode);

			// Access check
			if (HasSecurityEnabled)
			{
				// With security enabled, an Activity object is filled with entity, transaction,
				// activity type, program name and standard activity type, and the whole body is
				// wrapped in an If on SELDAZOIsAuthorizedActivity.
				MainMethodCode.AppendLine(GeneratorUtilities.GetVariableReference(StandardVariables.Activity) + " = new()");
				MainMethodCode.AppendLine(GeneratorUtilities.GetVariableReference(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
				MainMethodCode.AppendLine(GeneratorUtilities.GetVariableReference(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
				MainMethodCode.AppendLine(GeneratorUtilities.GetVariableReference(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
				MainMethodCode.AppendLine(GeneratorUtilities.GetVariableReference(StandardVariables.Activity) + ".PgmName = &PgmName");
				MainMethodCode.AppendLine(GeneratorUtilities.GetVariableReference(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				MainMethodCode.AppendLine("If SELDAZOIsAuthorizedActivity(" + GeneratorUtilities.GetVariableReference(StandardVariables.Activity) + ")");
			}

			// The body goes between the authorization If and its EndIf when security is on;
			// otherwise it is the entire result.
			MainMethodCode.AppendLine(ActionCode.ToString());

			if (HasSecurityEnabled)
			{
				// An Else branch that writes an activity log is emitted only when ActivityLogValue
				// is Unauthorized. For any other value, the If closes with no Else, so
				// unauthorized calls do nothing.
				if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Unauthorized)
				{
					MainMethodCode.AppendLine("Else");
					MethodCallGenerator.AddActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetKeyFullyQualified(), MethodCallGenerator.ActivityLogProcedure + "(" + GeneratorUtilities.GetVariableReference(StandardVariables.Activity) + ")", MainMethodCode);
				}
				// Closes the authorization If opened before the body.
				MainMethodCode.AppendLine("EndIf");
			}

			return MainMethodCode.ToString();
		}
		#endregion

		/// <summary>
		/// Returns null for every MethodDefAttribute, regardless of which method is asked about.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every MethodDefAttribute passed in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
	}
}

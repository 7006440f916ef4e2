/*
 * Generates, as text, the script body of a standalone action's main method. The body's shape
 * depends on whether the action sits in a grid's actions and on the effective row selection mode.
 * Optional conditional confirmation is added, and the whole body is wrapped in an authorization
 * check with activity logging when security is enabled. AppendRequiredConfirmCheck opens an If
 * block that every caller closes itself, with an Else that runs the user event and a matching
 * EndIf.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicProtected, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.PublicProtected, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicProtected, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.PublicProtected, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Builds the body first and then wraps it, so the security If/Else/EndIf always encloses
		/// the complete body text.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The root web form owns the confirmation variables, so they are shared by all actions
			// on the form rather than held per action.
			WebFormNode webFormNode = Instance.RootNode as WebFormNode;
			// The grid-aware branches apply only when both conditions hold; an action outside a
			// grid's actions falls through to the plain or confirm-only code below.
			if (this.InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode parent = base.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType_Enum = parent.GridType;
				// For these two grid types, each early exit (error message or confirm dialog)
				// first emits Reload = False.
				bool resetReload = gridType_Enum == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType_Enum == BaseGridNode.GridType_Enum.WithBaseTable;
				switch (EffectiveRowSelection())
				{
				case RowSelectionEnum.None:
					// With a conditional confirm, the confirm check opens an If. The dialog is
					// shown when confirmation is required, and the Else branch runs the user event
					// directly.
					if (Confirm == Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ConfirmTypeEnum.Conditional)
					{
						AppendRequiredConfirmCheck(stringBuilder, webFormNode);
						if (resetReload)
						{
							stringBuilder.AppendLine("&" + parent.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPositionCall(parent, stringBuilder);
						}
						AppendDisplayConfirmDialogCode(stringBuilder, webFormNode);
						stringBuilder.AppendLine("Else");
						DoUserEvent(stringBuilder);
						stringBuilder.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(stringBuilder);
					}
					break;
				// Rewinds the iterator and fetches once; if that first fetch leaves
				// MultiRowHasNext False, nothing is selected and only the error message is
				// emitted.
				case RowSelectionEnum.Multiple:
					if (parent.UsesLineSelection)
					{
						// Line-selection grids get scope-specific code emitted before the iterator
						// is used.
						AppendRowSelectionScopeCode(stringBuilder, parent, RowSelectionScope);
					}
					stringBuilder.AppendLine("Do " + parent.GetMethodName("ResetMultirowIterator"));
					stringBuilder.AppendLine("Do " + parent.GetMethodName("GetNextMultirowItem"));
					stringBuilder.AppendLine("If &" + parent.GetVariableName("MultiRowHasNext") + " = False");
					if (resetReload)
					{
						stringBuilder.AppendLine("&" + parent.GetVariableName("Reload") + " = False");
					}
					stringBuilder.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
					stringBuilder.AppendLine("Else");
					if (Confirm == Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ConfirmTypeEnum.Conditional)
					{
						AppendRequiredConfirmCheck(stringBuilder, webFormNode);
						if (resetReload)
						{
							stringBuilder.AppendLine("&" + parent.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPositionCall(parent, stringBuilder);
						}
						AppendDisplayConfirmDialogCode(stringBuilder, webFormNode);
						stringBuilder.AppendLine("Else");
						DoUserEvent(stringBuilder);
						stringBuilder.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(stringBuilder);
					}
					// Closes the If opened by the MultiRowHasNext check.
					stringBuilder.AppendLine("EndIf");
					break;
				case RowSelectionEnum.Single:
					// Counts checked lines with a For Each and then opens two nested Ifs: zero
					// rows shows the no-selection message, more than one shows the too-many
					// message, and the inner Else continues. Both Ifs are closed at the end of
					// this case.
					if (parent.UsesLineSelection)
					{
						stringBuilder.AppendLine("&" + parent.GetVariableName("SelectedRows") + " = 0");
						stringBuilder.AppendLine("For Each Line in " + parent.GetControlName("Grid"));
						stringBuilder.AppendLine("If &" + parent.GetVariableName("ItemSelected"));
						stringBuilder.AppendLine("&" + parent.GetVariableName("SelectedRows") + "+=1");
						stringBuilder.AppendLine("EndIf");
						stringBuilder.AppendLine("EndFor");
						stringBuilder.AppendLine("If &" + parent.GetVariableName("SelectedRows") + " = 0");
						stringBuilder.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						stringBuilder.AppendLine("Else");
						stringBuilder.AppendLine("If &" + parent.GetVariableName("SelectedRows") + " > 1");
						stringBuilder.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
						stringBuilder.AppendLine("Else");
					}
					else
					{
						// Without line selection, the iterator detects the count instead. Example:
						// with two selected rows, the first fetch succeeds, so the Else branch
						// runs. The second fetch also reports an item, so MultiRowHasNext = True
						// and the too-many message is emitted. With exactly one row, the second
						// fetch reports False and execution reaches the final Else.
						stringBuilder.AppendLine("Do " + parent.GetMethodName("ResetMultirowIterator"));
						stringBuilder.AppendLine("Do " + parent.GetMethodName("GetNextMultirowItem"));
						stringBuilder.AppendLine("If &" + parent.GetVariableName("MultiRowHasNext") + " = False");
						if (resetReload)
						{
							stringBuilder.AppendLine("&" + parent.GetVariableName("Reload") + " = False");
						}
						stringBuilder.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						stringBuilder.AppendLine("Else");
						stringBuilder.AppendLine("Do " + parent.GetMethodName("GetNextMultirowItem"));
						stringBuilder.AppendLine("If &" + parent.GetVariableName("MultiRowHasNext") + " = True");
						if (resetReload)
						{
							stringBuilder.AppendLine("&" + parent.GetVariableName("Reload") + " = False");
						}
						stringBuilder.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
						stringBuilder.AppendLine("Else");
					}
					if (Confirm == Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ConfirmTypeEnum.Conditional)
					{
						AppendRequiredConfirmCheck(stringBuilder, webFormNode);
						if (resetReload)
						{
							stringBuilder.AppendLine("&" + parent.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPositionCall(parent, stringBuilder);
						}
						AppendDisplayConfirmDialogCode(stringBuilder, webFormNode);
						stringBuilder.AppendLine("Else");
						// The counting fetches advanced the iterator, so it is rewound before the
						// user event runs.
						if (!parent.UsesLineSelection)
						{
							stringBuilder.AppendLine("Do " + parent.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(stringBuilder);
						stringBuilder.AppendLine("EndIf");
					}
					else
					{
						if (!parent.UsesLineSelection)
						{
							stringBuilder.AppendLine("Do " + parent.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(stringBuilder);
					}
					// These two EndIfs close the pair of Ifs opened by whichever selection check
					// was emitted above.
					stringBuilder.AppendLine("EndIf");
					stringBuilder.AppendLine("EndIf");
					break;
				}
			}
			else if (Confirm == Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ConfirmTypeEnum.Conditional)
			{
				AppendRequiredConfirmCheck(stringBuilder, webFormNode);
				BaseGridNode parent2 = base.GetParent<BaseGridNode>();
				if (IsInitializedInLoadEvent())
				{
					BaseGridNode.GridType_Enum gridType_Enum2 = parent2.GridType;
					if (gridType_Enum2 == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType_Enum2 == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						stringBuilder.AppendLine("&" + parent2.GetVariableName("Reload") + " = False");
					}
					if (NeedSetRowPositionSubrutine)
					{
						AppendSetRowPositionCall(parent2, stringBuilder);
					}
				}
				AppendDisplayConfirmDialogCode(stringBuilder, webFormNode);
				stringBuilder.AppendLine("Else");
				DoUserEvent(stringBuilder);
				stringBuilder.AppendLine("EndIf");
			}
			else
			{
				DoUserEvent(stringBuilder);
			}
			// Second builder holds the final output, with the body from stringBuilder nested
			// inside the optional authorization block.
			StringBuilder stringBuilder2 = new StringBuilder();
			string activity = GetVariableReference(StandardVariables.Activity);
			// Fills an activity object from this node's entity, transaction, activity and standard
			// activity type, then opens an If on the authorization result.
			if (HasSecurityEnabled)
			{
				stringBuilder2.AppendLine(activity + " = new()");
				stringBuilder2.AppendLine(activity + ".EntityName = !\"" + EntityName + "\"");
				stringBuilder2.AppendLine(activity + ".TransactionName = !\"" + TransactionName + "\"");
				stringBuilder2.AppendLine(activity + ".UserActivityType = !\"" + ActivityName + "\"");
				stringBuilder2.AppendLine(activity + ".PgmName = &PgmName");
				stringBuilder2.AppendLine(activity + ".StandardActivityType = K2BStandardActivityType." + StandardActivityType);
				stringBuilder2.AppendLine("If K2BIsAuthorizedActivity(" + activity + ")");
			}
			stringBuilder2.AppendLine(stringBuilder.ToString());
			if (HasSecurityEnabled)
			{
				// The Else with activity logging is emitted only when logging is set to True;
				// otherwise the authorization If has no Else and unauthorized calls do nothing.
				if (ActivityLogValue == ActivityLogValue.True)
				{
					stringBuilder2.AppendLine("Else");
					AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, GetActivityLogProcedureName() + "(" + activity + ")", stringBuilder2);
				}
				// Closes the authorization If whenever one was opened above.
				stringBuilder2.AppendLine("EndIf");
			}
			return stringBuilder2.ToString();
		}

		/// <summary>
		/// Stores the confirm message and calls RequiredConfirm. It then opens an If on
		/// ConfirmationRequired and records this node's UserSub method name in ConfirmationSubId.
		/// ConfirmMessage is inserted as it stands, without the quoting applied to the method name
		/// below. The If is left open for the caller.
		/// </summary>
		private void AppendRequiredConfirmCheck(StringBuilder stringBuilder, WebFormNode webFormNode)
		{
			stringBuilder.AppendLine("&" + webFormNode.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
			stringBuilder.AppendLine("Do " + GetMethodName("RequiredConfirm"));
			stringBuilder.AppendLine("If &" + webFormNode.GetVariableName("ConfirmationRequired") + " = True");
			stringBuilder.AppendLine("&" + webFormNode.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
		}
	}
}

/*
 * Builds, as text, the generated event body that runs when a standalone action is triggered. The
 * class attributes declare the variables, controls and methods the node owns, with name templates
 * built from its internal name. The body's shape depends on three things: whether the action sits
 * in a grid's actions area, the effective row selection mode, and whether confirmation is
 * conditional. It ends in the user event or, when confirmation is required, in a confirm dialog
 * that stores the user sub's name. When Security is on, the whole body is wrapped in an
 * authorization check on an activity object, with an optional activity-log Else branch.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Condition;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.ReferencesClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.WorkWithEvents;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", addIfUdm: true)]
	[ControlDef("ActionControl", ControlType_Enum.Link, ControlVisibilityType_Enum.Private, "{InternalName}", addIfUdm: true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", addIfUdm: true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", addIfUdm: true)]
	[MethodDef("SetRowPosition", MethodType_Enum.WithParameters, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", addIfUdm: true)]
	[MethodDef("ConfirmNo", MethodType_Enum.WithParameters, MethodVisibilityType_Enum.Internal, "'U_ConfirmNo({InternalName})'", addIfUdm: false)]
	[MethodDef("UserSub", MethodType_Enum.WithParameters, MethodVisibilityType_Enum.Internal, "'U_{InternalName}'", addIfUdm: false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns the generated source text: sb collects the action body, then sb2 wraps it in the
		/// optional security check, so the body must be complete before wrapping starts.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder sb = new StringBuilder();
			// The confirm branches dereference this cast result without a check, so they rely on
			// Instance.WebForm being a WebFormNode.
			WebFormNode webFormNode = Instance.WebForm as WebFormNode;

			// Grid-specific row checks are emitted only when both conditions hold; every other
			// action falls through to the plain confirm-or-run branch at the bottom.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode baseGridNode = GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;

				// The enum's default (zero) value is treated as the case that checks no rows
				// before running the action.
				if (EffectiveRowSelection() == default(RowSelectionEnum))
				{
					// Conditional confirm pattern, repeated in each branch: set the message, run
					// RequiredConfirm, and if confirmation is required store the UserSub name in
					// ConfirmationSubId and show the dialog; otherwise run the user event
					// directly.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendLine(string.Concat("&", webFormNode.GetVariableName("ConfirmMessage"), " = ", ConfirmMessage));
						sb.AppendLine(string.Concat("Do ", GetMethodName("RequiredConfirm")));
						sb.AppendLine(string.Concat("If &", webFormNode.GetVariableName("ConfirmationRequired"), " = True"));
						sb.AppendLine(string.Concat("&", webFormNode.GetVariableName("ConfirmationSubId"), " = !\"", GetMethodName("UserSub"), "\""));
						// Reload is cleared only for grids of type WithoutBaseTable or the grid
						// type's default value; other grid types emit no Reload line.
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == default(BaseGridNode.GridType_Enum))
						{
							sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("Reload"), " = False"));
						}

						// Row-position code is emitted only when the node reports it needs the
						// SetRowPosition subroutine.
						if (NeedSetRowPositionSubrutine)
						{
							baseGridNode.AppendSetRowPositionCode(sb);
						}

						AppendDisplayConfirmDialogCode(sb, webFormNode);
						sb.AppendLine("Else");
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
					// With a selection column, the selected-rows update code is emitted before the
					// iterator is reset and read.
					if (baseGridNode.HasSelectionColumn)
					{
						AppendSelectedRowsUpdate(sb, baseGridNode, RowSelectionScope);
					}

					// The iterator is reset and advanced once. If MultiRowHasNext is still False,
					// no row is selected, so the info message is emitted; otherwise the Else
					// branch runs the action.
					sb.AppendLine(string.Concat("Do ", baseGridNode.GetMethodName("ResetMultirowIterator")));
					sb.AppendLine(string.Concat("Do ", baseGridNode.GetMethodName("GetNextMultirowItem")));
					sb.AppendLine(string.Concat("If &", baseGridNode.GetVariableName("MultiRowHasNext"), " = False"));
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == default(BaseGridNode.GridType_Enum))
					{
						sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("Reload"), " = False"));
					}

					sb.AppendLine(string.Concat("LanviRaMsg(\"", ErrorNoSelectLineMessage, "\", LanviRaMessageType.Info)"));
					sb.AppendLine("Else");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendLine(string.Concat("&", webFormNode.GetVariableName("ConfirmMessage"), " = ", ConfirmMessage));
						sb.AppendLine(string.Concat("Do ", GetMethodName("RequiredConfirm")));
						sb.AppendLine(string.Concat("If &", webFormNode.GetVariableName("ConfirmationRequired"), " = True"));
						sb.AppendLine(string.Concat("&", webFormNode.GetVariableName("ConfirmationSubId"), " = !\"", GetMethodName("UserSub"), "\""));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == default(BaseGridNode.GridType_Enum))
						{
							sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("Reload"), " = False"));
						}

						if (NeedSetRowPositionSubrutine)
						{
							baseGridNode.AppendSetRowPositionCode(sb);
						}

						AppendDisplayConfirmDialogCode(sb, webFormNode);
						sb.AppendLine("Else");
						DoUserEvent(sb);
						sb.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(sb);
					}

					// Closes the If that tests MultiRowHasNext.
					sb.AppendLine("EndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// Counts ticked rows into SelectedRows. For example, two ticked rows give
					// SelectedRows = 2, which skips the zero test and hits the greater-than-1
					// test, emitting the too-many-rows message.
					if (baseGridNode.HasSelectionColumn)
					{
						sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("SelectedRows"), " = 0"));
						sb.AppendLine(string.Concat("For Each Line in ", baseGridNode.GetControlName("Grid")));
						sb.AppendLine(string.Concat("If &", baseGridNode.GetVariableName("ItemSelected")));
						sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("SelectedRows"), "+=1"));
						sb.AppendLine("EndIf");
						sb.AppendLine("EndFor");
						sb.AppendLine(string.Concat("If &", baseGridNode.GetVariableName("SelectedRows"), " = 0"));
						sb.AppendLine(string.Concat("LanviRaMsg(\"", ErrorNoSelectLineMessage, "\", LanviRaMessageType.Info)"));
						sb.AppendLine("Else");
						// This If stays open: the shared Else emitted below and the first EndIf
						// after the confirm logic close it, and the second EndIf closes the If on
						// SelectedRows = 0.
						sb.AppendLine(string.Concat("If &", baseGridNode.GetVariableName("SelectedRows"), " > 1"));
						sb.AppendLine(string.Concat("LanviRaMsg(\"", ErrorSelectMoreThanOneLineMessage, "\", LanviRaMessageType.Info)"));
					}
					else
					{
						// Without a selection column, the iterator is advanced up to twice. One
						// selected row gives HasNext True on the first fetch and False on the
						// second, so only that case reaches the shared Else.
						sb.AppendLine(string.Concat("Do ", baseGridNode.GetMethodName("ResetMultirowIterator")));
						sb.AppendLine(string.Concat("Do ", baseGridNode.GetMethodName("GetNextMultirowItem")));
						sb.AppendLine(string.Concat("If &", baseGridNode.GetVariableName("MultiRowHasNext"), " = False"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == default(BaseGridNode.GridType_Enum))
						{
							sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("Reload"), " = False"));
						}

						sb.AppendLine(string.Concat("LanviRaMsg(\" ", ErrorNoSelectLineMessage, " \", LanviRaMessageType.Info)"));
						sb.AppendLine("Else");
						// Second fetch: if another item exists, more than one row is selected.
						sb.AppendLine(string.Concat("Do ", baseGridNode.GetMethodName("GetNextMultirowItem")));
						sb.AppendLine(string.Concat("If &", baseGridNode.GetVariableName("MultiRowHasNext"), " = True"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == default(BaseGridNode.GridType_Enum))
						{
							sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("Reload"), " = False"));
						}

						sb.AppendLine(string.Concat("LanviRaMsg(\"", ErrorSelectMoreThanOneLineMessage, "\", LanviRaMessageType.Info)"));
					}

					// This Else pairs with whichever too-many-rows If was opened above, so both
					// variants share the confirm and user-event code.
					sb.AppendLine("Else");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendLine(string.Concat("&", webFormNode.GetVariableName("ConfirmMessage"), " = ", ConfirmMessage));
						sb.AppendLine(string.Concat("Do ", GetMethodName("RequiredConfirm")));
						sb.AppendLine(string.Concat("If &", webFormNode.GetVariableName("ConfirmationRequired"), " = True"));
						sb.AppendLine(string.Concat("&", webFormNode.GetVariableName("ConfirmationSubId"), " = !\"", GetMethodName("UserSub"), "\""));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == default(BaseGridNode.GridType_Enum))
						{
							sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("Reload"), " = False"));
						}

						if (NeedSetRowPositionSubrutine)
						{
							baseGridNode.AppendSetRowPositionCode(sb);
						}

						AppendDisplayConfirmDialogCode(sb, webFormNode);
						sb.AppendLine("Else");
						// The checks above advanced the iterator, so without a selection column it
						// is reset before the user event is emitted.
						if (!baseGridNode.HasSelectionColumn)
						{
							sb.AppendLine(string.Concat("Do ", baseGridNode.GetMethodName("ResetMultirowIterator")));
						}

						DoUserEvent(sb);
						sb.AppendLine("EndIf");
					}
					else
					{
						if (!baseGridNode.HasSelectionColumn)
						{
							sb.AppendLine(string.Concat("Do ", baseGridNode.GetMethodName("ResetMultirowIterator")));
						}

						DoUserEvent(sb);
					}

					// First EndIf closes the too-many-rows If; the second closes the no-rows If.
					sb.AppendLine("EndIf");
					sb.AppendLine("EndIf");
				}
			}
			else if (Confirm == ConfirmTypeEnum.Conditional)
			{
				sb.AppendLine(string.Concat("&", webFormNode.GetVariableName("ConfirmMessage"), " = ", ConfirmMessage));
				sb.AppendLine(string.Concat("Do ", GetMethodName("RequiredConfirm")));
				sb.AppendLine(string.Concat("If &", webFormNode.GetVariableName("ConfirmationRequired"), " = True"));
				sb.AppendLine(string.Concat("&", webFormNode.GetVariableName("ConfirmationSubId"), " = !\"", GetMethodName("UserSub"), "\""));
				// The parent grid is looked up here but used only when IsInitializedInLoadEvent
				// returns true.
				BaseGridNode parentGridNode = GetParent<BaseGridNode>();
				if (IsInitializedInLoadEvent())
				{
					BaseGridNode.GridType_Enum parentGridType = parentGridNode.GridType;
					if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == default(BaseGridNode.GridType_Enum))
					{
						sb.AppendLine(string.Concat("&", parentGridNode.GetVariableName("Reload"), " = False"));
					}

					if (NeedSetRowPositionSubrutine)
					{
						parentGridNode.AppendSetRowPositionCode(sb);
					}
				}

				AppendDisplayConfirmDialogCode(sb, webFormNode);
				sb.AppendLine("Else");
				DoUserEvent(sb);
				sb.AppendLine("EndIf");
			}
			else
			{
				DoUserEvent(sb);
			}

			// sb2 holds the final text: optional authorization header, then the body, then
			// optional log branch and closing EndIf.
			StringBuilder sb2 = new StringBuilder();
			// Fills the activity object's entity, transaction, activity type, program name and
			// standard activity type, then opens an If on the authorization call.
			if (Security)
			{
				sb2.AppendLine(string.Concat(StandardVariables.Activity.ToVariableName(), " = new()"));
				sb2.AppendLine(string.Concat(StandardVariables.Activity.ToVariableName(), ".EntityName = !\"", EntityName, "\""));
				sb2.AppendLine(string.Concat(StandardVariables.Activity.ToVariableName(), ".TransactionName = !\"", TransactionName, "\""));
				sb2.AppendLine(string.Concat(StandardVariables.Activity.ToVariableName(), ".UserActivityType = !\"", ActivityName, "\""));
				sb2.AppendLine(string.Concat(StandardVariables.Activity.ToVariableName(), ".PgmName = &PgmName"));
				sb2.AppendLine(string.Format("{0}.StandardActivityType = K2BStandardActivityType.{1}", StandardVariables.Activity.ToVariableName(), StandardActivityType));
				sb2.AppendLine(string.Concat("If K2BIsAuthorizedActivity(", StandardVariables.Activity.ToVariableName(), ")"));
			}

			// sb already ends with a newline, so this adds one blank line after the body.
			sb2.AppendLine(sb.ToString());
			// Without Security no If was opened, so the text is returned without an EndIf.
			if (!Security)
			{
				return sb2.ToString();
			}

			// Only the True log value adds an Else branch, which writes activity-log code that
			// calls the log procedure with the activity variable.
			if (ActivityLogValue == ActivityLogValue.True)
			{
				sb2.AppendLine("Else");
				ActivityLogGenerator.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, string.Concat(ActivityLogGenerator.GetActivityLogProcedureName(), "(", StandardVariables.Activity.ToVariableName(), ")"), sb2);
			}

			// Closes the authorization If opened in the security header.
			sb2.AppendLine("EndIf");
			return sb2.ToString();
		}

		/// <summary>
		/// Sets the dialog's ConfirmMessage from the variable only when the form generator is the
		/// enum's default value; the Visible = True line is always emitted. Callers set
		/// ConfirmationSubId before calling this.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			if (webformNode.Generator == default(WebFormGenerators_Enum))
			{
				sb.AppendLine(string.Concat(webformNode.GetControlName("ConditionalConfirmDialog"), ".ConfirmMessage = &", webformNode.GetVariableName("ConfirmMessage")));
			}

			sb.AppendLine(string.Concat(webformNode.GetControlName("ConditionalConfirmDialog"), ".Visible = True"));
		}
	}
}

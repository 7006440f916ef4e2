/*
 * Builds, as text, the body of the main generated routine for a standalone action node: statements
 * that check grid row selection, optionally ask for confirmation, and then run the user event.
 * GenerateMainMethodContentForAction first fills one builder with the selection and confirmation
 * logic. That logic depends on whether the node sits in a grid's actions node and on its effective
 * row selection mode. The text is then copied into a second builder that, when security is
 * enabled, wraps it in an authorization check and an optional activity-log branch. Names of
 * generated variables, subs and controls come from the form, the grid and the node itself.
 */
#region

using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

#endregion


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Link, ControlVisibilityType_Enum.Visible, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.OnLoad, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.OnLoad, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Visible, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "&{InternalName}_Action.Click", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Built-in code

		/// <summary>
		/// Returns generated code rather than running anything. Each If this method itself emits is
		/// closed by an EndIf on the same path, so the string can be inserted as one unit.
		/// NoInlining keeps the method as its own JIT frame.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder output = new StringBuilder();
			// The form supplies the shared confirmation variables ConfirmMessage,
			// ConfirmationRequired and ConfirmationSubId, which every confirm block below uses.
			WebFormNode form = this.GetRootNode().GetForm() as WebFormNode;

			// Row selection checks apply only when the action sits inside a grid's actions node;
			// any other placement goes to the plain confirm path in the else branch.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = grid.GetGridType();
				// For grids without a base table, or with no grid, every early exit also emits
				// Reload = False. For example, a WithoutBaseTable grid that shows the no-selection
				// message gets that line just before msg.
				bool resetReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.NoGrid;

				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						// This confirm pattern repeats below. It sets the message and runs
						// RequiredConfirm. If confirmation is required, it records the UserSub
						// name in ConfirmationSubId and shows the dialog; otherwise it runs the
						// user event at once.
						if (Confirm == ConfirmTypeEnum.Conditional)
						{
							output.AppendLine("&" + form.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
							output.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
							output.AppendLine("If &" + form.GetVariableName("ConfirmationRequired") + " = True");
							output.AppendLine("&" + form.GetVariableName("ConfirmationSubId") + " = !\"" + this.GetMethodName("UserSub") + "\"");
							if (resetReload)
								output.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
							if (NeedSetRowPositionSubrutine)
								grid.AppendRowPositionCode(output);
							AppendDisplayConfirmDialogCode(output, form);
							output.AppendLine("Else");
							DoUserEvent(output);
							output.AppendLine("EndIf");
						}
						else
							DoUserEvent(output);
						break;
					// Multiple selection resets the iterator and advances it once. If there is no
					// first item, the no-selection message is shown; otherwise the confirm pattern
					// runs inside the Else.
					case RowSelectionEnum.Multiple:
						// With persistent selection, the row position is saved first, scoped by
						// RowSelectionScope, before the iterator is touched.
						if (grid.HasPersistentSelection())
							this.AppendSaveRowPositionCode(output, grid, this.RowSelectionScope);
						output.AppendLine("Do " + grid.GetSubName("ResetMultirowIterator"));
						output.AppendLine("Do " + grid.GetSubName("GetNextMultirowItem"));
						output.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
						if (resetReload)
							output.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						output.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
						output.AppendLine("Else");
						if (Confirm == ConfirmTypeEnum.Conditional)
						{
							output.AppendLine("&" + form.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
							output.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
							output.AppendLine("If &" + form.GetVariableName("ConfirmationRequired") + " = True");
							output.AppendLine("&" + form.GetVariableName("ConfirmationSubId") + " = !\"" + this.GetMethodName("UserSub") + "\"");
							if (resetReload)
								output.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
							if (NeedSetRowPositionSubrutine)
								grid.AppendRowPositionCode(output);
							AppendDisplayConfirmDialogCode(output, form);
							output.AppendLine("Else");
							DoUserEvent(output);
							output.AppendLine("EndIf");
						}
						else
							DoUserEvent(output);
						output.AppendLine("EndIf");
						break;
					case RowSelectionEnum.Single:
						// Single selection with persistent selection reads up to two items from
						// the iterator. Finding none gives the no-selection message, and finding a
						// second one gives the more-than-one message.
						if (grid.HasPersistentSelection())
						{
							output.AppendLine("Do " + grid.GetSubName("ResetMultirowIterator"));
							output.AppendLine("Do " + grid.GetSubName("GetNextMultirowItem"));
							output.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
							if (resetReload)
								output.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
							output.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
							output.AppendLine("Else");
							// This inner If stays open here, as does the SelectedRows > 1 check in
							// the other branch. The shared Else and the two EndIf lines after the
							// confirm code close both levels.
							output.AppendLine("Do " + grid.GetSubName("GetNextMultirowItem"));
							output.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = True");
							if (resetReload)
								output.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
							output.AppendLine("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");
						}
						else
						{
							// Without persistent selection, rows are counted by looping over the
							// grid control. For example, 3 selected rows give SelectedRows = 3 and
							// the more-than-one message, 0 gives the no-selection message, and
							// only exactly 1 reaches the Else below.
							output.AppendLine("&" + grid.GetVariableName("SelectedRows") + " = 0");
							output.AppendLine("For Each Line in " + grid.GetControlName("Grid"));
							output.AppendLine("If &" + grid.GetVariableName("ItemSelected"));
							output.AppendLine("&" + grid.GetVariableName("SelectedRows") + "+=1");
							output.AppendLine("EndIf");
							output.AppendLine("EndFor");
							output.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " = 0");
							if (resetReload)
								output.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
							output.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
							output.AppendLine("Else");
							output.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " > 1");
							if (resetReload)
								output.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
							output.AppendLine("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");
						}
						output.AppendLine("Else");
						if (Confirm == ConfirmTypeEnum.Conditional)
						{
							output.AppendLine("&" + form.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
							output.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
							output.AppendLine("If &" + form.GetVariableName("ConfirmationRequired") + " = True");
							output.AppendLine("&" + form.GetVariableName("ConfirmationSubId") + " = !\"" + this.GetMethodName("UserSub") + "\"");
							if (resetReload)
								output.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
							if (NeedSetRowPositionSubrutine)
								grid.AppendRowPositionCode(output);
							AppendDisplayConfirmDialogCode(output, form);
							output.AppendLine("Else");
							// Only the counting path resets the iterator before the user event; on
							// the persistent path the checks have already called
							// GetNextMultirowItem twice.
							if (!grid.HasPersistentSelection())
								output.AppendLine("Do " + grid.GetSubName("ResetMultirowIterator"));
							DoUserEvent(output);
							output.AppendLine("EndIf");
						}
						else
						{
							if (!grid.HasPersistentSelection())
								output.AppendLine("Do " + grid.GetSubName("ResetMultirowIterator"));
							DoUserEvent(output);
						}
						output.AppendLine("EndIf");
						output.AppendLine("EndIf");
						break;
					// Any other selection value emits nothing, so the result holds only the
					// security wrapper when security is enabled.
					default:
						break;
				}
			}
			else
			{
				// Outside a grid's actions node the confirm pattern still applies. The parent grid
				// is used for Reload and row-position handling only when IsInitializedInLoadEvent
				// is true.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					output.AppendLine("&" + form.GetVariableName("ConfirmMessage") + " = " + this.ConfirmMessage);
					output.AppendLine("Do " + this.GetMethodName("RequiredConfirm"));
					output.AppendLine("If &" + form.GetVariableName("ConfirmationRequired") + " = True");
					output.AppendLine("&" + form.GetVariableName("ConfirmationSubId") + " = !\"" + this.GetMethodName("UserSub") + "\"");
					BaseGridNode parentGrid = GetParent<BaseGridNode>();
					if (IsInitializedInLoadEvent())
					{
						BaseGridNode.GridType_Enum parentGridType = parentGrid.GetGridType();
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.NoGrid)
							output.AppendLine("&" + parentGrid.GetVariableName("Reload") + " = False");
						if (NeedSetRowPositionSubrutine)
							parentGrid.AppendRowPositionCode(output);
					}
					AppendDisplayConfirmDialogCode(output, form);
					output.AppendLine("Else");
					DoUserEvent(output);
					output.AppendLine("EndIf");
				}
				else
					DoUserEvent(output);
			}

			// The action code is placed inside "If SELDAZOIsAuthorizedActivity(...)". When
			// security is disabled it is emitted bare.
			StringBuilder builderActivityContent = new StringBuilder();
			if (HasSecurityEnabled)
			{
				builderActivityContent.AppendLine(StandardVariables.Activity.ToVariable() + " = new()");
				builderActivityContent.AppendLine(StandardVariables.Activity.ToVariable() + ".EntityName = !\"" + this.EntityName + "\"");
				builderActivityContent.AppendLine(StandardVariables.Activity.ToVariable() + ".TransactionName = !\"" + this.TransactionName + "\"");
				builderActivityContent.AppendLine(StandardVariables.Activity.ToVariable() + ".UserActivityType = !\"" + this.ActivityName + "\"");
				builderActivityContent.AppendLine(StandardVariables.Activity.ToVariable() + ".PgmName = &PgmName");
				builderActivityContent.AppendLine(StandardVariables.Activity.ToVariable() + ".StandardActivityType = SELDAZOStandardActivityType." + this.StandardActivityType);
				builderActivityContent.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity.ToVariable() + ")");
			}
			// A non-empty output already ends with a line break, so AppendLine adds one empty line
			// after the action body.
			builderActivityContent.AppendLine(output.ToString());
			if (HasSecurityEnabled)
			{
				// With AfterConfirmed logging, the unauthorized Else branch calls
				// GenerateActivityLog, which appends the log code into this same builder. The log
				// procedure receives the Activity variable as its argument.
				if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.AfterConfirmed)
				{
					builderActivityContent.AppendLine("Else");
					this.GenerateActivityLog(
						this.ActivityLogClass,
						this.ActivityLogValue,
						this.ActivityLogDefaultItems,
						this.ActivityLogItems,
						this.GetActivityLogObjectName(),
						this.GetActivityLogProcedureName() + "(" + StandardVariables.Activity.ToVariable() + ")",
						builderActivityContent);
				}
				// Closes the authorization If, whether or not the logging Else was emitted.
				builderActivityContent.AppendLine("EndIf");
			}
			return builderActivityContent.ToString();
		}
	    #endregion
	}
}

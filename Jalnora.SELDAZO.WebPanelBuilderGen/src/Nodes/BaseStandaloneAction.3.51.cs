/*
 * Builds the generated event code for a standalone action on a web panel as plain text. It emits
 * target-language lines into a StringBuilder, choosing them from the enclosing grid's type, the
 * action's row-selection and select-lines modes, its confirmation setting and its activity
 * logging. It then wraps those lines in an optional authorization check and an optional condition.
 * The class attributes declare the methods, control and variables whose names the generated lines
 * refer to. The IMethodsGenerator members report that the generated methods take no parameters and
 * that user parameters are not kept.
 */
using System;
using System.Text;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Core;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Expans;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Checkers;
using Jalnora.Architecture.UI.Framework.Editors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Categories;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Packages.Genexus.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Components;
using Jalnora.SELDAZO.Common.Mappings;
using Jalnora.GeneXus.Utilities;
using Jalnora.SELDAZO.Common.CSharpHelperFunctions;
using LanviRa.Utils;
using System.Windows.Forms;
using Jalnora.Common.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef(method: "Event", type: MethodType_Enum.Trigger, visibility: MethodVisibilityType_Enum.Private, name: "'E_{InternalName}'", editable: true)]
	[MethodDef(method: "SetRowPosition", type: MethodType_Enum.Subrutine, visibility: MethodVisibilityType_Enum.Private, name: "'E_SetRowPosition({InternalName})'", editable: true)]
	[MethodDef(method: "UserSub", type: MethodType_Enum.Subrutine, visibility: MethodVisibilityType_Enum.Public, name: "'U_{InternalName}'", editable: false)]
	[ControlDef(control: "ActionControl", type: ControlType_Enum.Action, visibility: ControlVisibilityType_Enum.Private, name: "{InternalName}", editable: true)]
	[VariableDef(variable: "Activity")]
	[MethodDef(method: "ClickEvent", type: MethodType_Enum.Trigger, visibility: MethodVisibilityType_Enum.Private, name: "&{InternalName}_Action.Click", editable: true)]
	[VariableDef(variable: "Action", visibility: VariableVisibilityType_Enum.Private, name: "{InternalName}_Action", editable:true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns the action's event body in three parts: optional opening "If" lines for
		/// authorization and then condition, next the grid- and selection-driven lines collected in
		/// sbOuter, and finally one "Else" when either opening "If" was written. This method
		/// appends no EndIf for those opening Ifs.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder sbOuter = new StringBuilder();
			WebFormNode topLevelForm = this.WebPanel as WebFormNode;
			StringBuilder sbActivityData = new StringBuilder();
			BaseGridNode grid = GetParent<BaseGridNode>();
			// With no enclosing grid the type falls back to Normal, so the WithoutBaseTable
			// branches below apply only inside a grid of that type.
			BaseGridNode.GridType_Enum gridType = grid != null ? grid.GetGridType() : BaseGridNode.GridType_Enum.Normal;
			BaseGridNode parentGrid = GetParent<BaseGridNode>();

			BaseGridNode.GridType_Enum parentGridType = BaseGridNode.GridType_Enum.Normal;
			//aca genera Do "[Gridname]_Trn"; Do "[Gridname]_UIEvents.Ev_Enter" 
			if (parentGrid != null)
			{
				parentGridType = parentGrid.GetGridType();
				// Normal and Freestyle parent grids get a Do of the grid's next-multirow
				// subroutine at the very start of the output. Other grid types skip it.
				if (parentGridType == BaseGridNode.GridType_Enum.Normal || parentGridType == BaseGridNode.GridType_Enum.Freestyle)
				{
					sbOuter.AppendFormat("\r\n\tDo {0}", grid.GetNextMultirowItem());
				}
			}

			// Deferred activity logging is written before the user event and the selection
			// handling, so in the generated code it runs ahead of them.
			if (ActivityLogValue == ActivityLogValue.Deferred)
			{
				DoActivityLog(sbOuter, grid, RowSelectionScope);
			}

			//NO ENTRA CUANDO EL CONFIRM EXIT ES CONDITIONAL
			if (Confirm != ConfirmTypeEnum.Conditional)
			{
				//aca genera el control del Do "'E_[Nombre del Item]'" cuando existe el trigger
				DoUserEvent(sbOuter);
			}

			// The empty-grid handling is appended here, between the user event and the selection
			// lines. Its position in the output follows from this call order.
			IfGridIsEmpty(grid, sbOuter);

			// Multiple always iterates rows through the next-multirow subroutine. Single checks
			// for one chosen row. Any other value falls to the block driven by SelectLinesMode.
			switch (EffectiveRowSelection())
			{
				case RowSelectionEnum.Multiple:
					//Generates do grid.GetNextMultirowItem
					sbOuter.AppendFormat("\r\n\tDo {0}", grid.GetNextMultirowItem());
					break;
				case RowSelectionEnum.Single:
					if (NeedSetRowPositionSubrutine)
					{
						// In a grid without a base table, this path writes only a message line, an
						// Else and a reset of the grid's Reload flag. It opens no If of its own.
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sbOuter.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
							sbOuter.Append("\r\nElse");

							sbOuter.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariable("Reload"));
						}
						else
						{
							// The outer If splits on ConfirmationRequired. When confirmation is
							// required and a row is found, ConfirmationSubId is set to the
							// action's user subroutine name before the selected-lines flow runs;
							// with no row, the conditional-confirm table is made visible. Without
							// confirmation, the selected-lines flow runs directly, or a
							// no-selection message is shown.
							sbOuter.AppendFormat("\r\n\tIf &{0} = True", topLevelForm.GetVariable("ConfirmationRequired"));
							sbOuter.Append("\r\n\t\tIf " + grid.HasNextRow());
							sbOuter.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", topLevelForm.GetVariable("ConfirmationSubId"), this.GetVariable("UserSub"));
							sbOuter.Append("\r\n\t\t\t" + grid.BuildSelectedLinesControlFlow());
							sbOuter.Append("\r\n\t\tElse");
							if (gridType != BaseGridNode.GridType_Enum.WithoutBaseTable)
							{
								sbOuter.AppendFormat("\r\n\t\t\t{0}.Visible=True", topLevelForm.GetControl("TableConditionalConfirm"));
							}
							else
							{
								sbOuter.AppendFormat("\r\n\t\t\t&{0} = True", grid.GetVariable("Reload"));

							}
							sbOuter.Append("\r\n\t\tEndIf");

							sbOuter.Append("\r\n\tElse");
							sbOuter.Append("\r\n\t\tIf " + grid.HasNextRow());
							sbOuter.Append("\r\n\t\t\t" + grid.BuildSelectedLinesControlFlow());
							sbOuter.Append("\r\n\t\tElse");
							sbOuter.AppendFormat("\r\n\t\t\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
							sbOuter.Append("\r\n\t\tEndIf");
							sbOuter.Append("\r\n\tEndIf");
						}
					}
					else if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						// Grids without a base table test MultiRowHasNext to decide whether a row
						// exists. Other grids test ItemSelected (below) instead.
						sbOuter.AppendFormat("\r\n\tIf &{0} = False", grid.GetVariable("MultiRowHasNext"));
						sbOuter.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sbOuter.Append("\r\n\tElse");
						sbOuter.AppendFormat("\r\n\t\tDo {0}", grid.GetNextMultirowItem());
						sbOuter.Append("\r\n\tEndIf");
					}
					else {
						//Si RowSelection es ItemSelected
						sbOuter.AppendFormat("\r\nIf &{0} = True", grid.GetVariable("ItemSelected"));
						sbOuter.AppendFormat("\r\n\tDo {0}", grid.GetNextMultirowItem());
						sbOuter.Append("\r\nElse");
						sbOuter.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sbOuter.Append("\r\nEndIf");
					}
					break;
				default:
					// Auto opens "If SelectedRows = 0". Manual first shows an error when
					// MultiRowHasNext is False, then opens "Else" followed by "If SelectedRows >
					// 1". Both modes then share the confirmation block that follows.
					if (SelectLinesMode == SelectLinesModeEnum.Auto)
					{
						sbOuter.AppendLine();
						sbOuter.Append("If &" + grid.GetVariable("SelectedRows") + " = 0");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sbOuter.AppendFormat("\r\n\t&{0} = False", grid.GetVariable("Reload"));
						}
						else
						{
							sbOuter.AppendLine();
							sbOuter.Append("\r\n\tDo " + grid.GetNextMultirowItem());
							sbOuter.Append("\r\nEndIf");
						}
					}
					else if (SelectLinesMode == SelectLinesModeEnum.Manual)
					{
						sbOuter.AppendFormat("\r\nIf &{0} = False", grid.GetVariable("MultiRowHasNext"));
						sbOuter.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sbOuter.AppendLine();
						sbOuter.Append("Else");
						sbOuter.AppendLine();
						sbOuter.Append("If &" + grid.GetVariable("SelectedRows") + " > 1");
					}

					// When confirmation is required, the shared block shows the more-than-one-line
					// message and returns. Otherwise it resets Reload for grids without a base
					// table, or runs the selected-lines flow for other grids. In both cases it
					// then records the user subroutine in ConfirmationSubId.
					sbOuter.AppendFormat("\r\n\tIf &{0} = True", topLevelForm.GetVariable("ConfirmationRequired"));
					sbOuter.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					sbOuter.Append("\r\n\t\tReturn");
					sbOuter.Append("\r\n\tElse");
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						sbOuter.AppendFormat("\r\n\t\t&{0} = False", grid.GetVariable("Reload"));
					}
					else
					{
						sbOuter.Append("\r\n\t\t" + grid.BuildSelectedLinesControlFlow());
					}
					sbOuter.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", topLevelForm.GetVariable("ConfirmationSubId"), this.GetVariable("UserSub"));
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						// Only Conditional confirmation also stores the action's confirm message
						// text in the form's ConfirmMessage variable.
						sbOuter.AppendFormat("\r\n\t\t&{0} = {1}", topLevelForm.GetVariable("ConfirmMessage"), this.ConfirmMessage);
					}
					sbOuter.Append("\r\n\tEndIf");
					// Manual opened an additional If/Else pair above, so it writes one more EndIf
					// here.
					if (SelectLinesMode == SelectLinesModeEnum.Manual)
					{
						sbOuter.Append("\r\nEndIf");
					}

					// Outside Auto mode, the user event is emitted again after the block. This
					// comes on top of the earlier call, which ran when Confirm is not Conditional.
					if (SelectLinesMode != SelectLinesModeEnum.Auto)
					{
						DoUserEvent(sbOuter);
					}

					break;
			}

			// start generating the sbActivityData
			StringBuilder sbActivityDataFinal = new StringBuilder();
			// A condition counts only when it is non-null and its text is non-empty. Otherwise no
			// If line or Else is produced for it.
			bool haveCondition = (Condition != null && !String.IsNullOrEmpty(Condition.ToString()));

			// Authorize
			if (HasSecurityEnabled)
			{
				// With security enabled, the Activity variable is filled with the entity,
				// transaction, activity name, program name and standard activity type. The rest of
				// the body is then placed under an "If" on an authorization-check call made with
				// it.
				sbActivityDataFinal.AppendLine(StandardVariables.Activity + " = new()");
				sbActivityDataFinal.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + this.EntityName + "\"");
				sbActivityDataFinal.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + this.TransactionName + "\"");
				sbActivityDataFinal.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + this.ActivityName + "\"");
				sbActivityDataFinal.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
				sbActivityDataFinal.AppendLine(StandardVariables.Activity + ".StandardActivityType = K2BStandardActivityType." + this.StandardActivityType);
				sbActivityDataFinal.AppendLine("If K2BIsAuthorizedActivity(" + StandardVariables.Activity + ")");
			}

			// Conditional
			if (haveCondition)
			{
				// The condition's If is written after the authorization If, so in the generated
				// code it sits nested inside it.
				sbActivityDataFinal.AppendLine("If " + Condition.ToString());
			}
			sbActivityDataFinal.AppendLine(sbOuter.ToString());
			sbActivityDataFinal.AppendLine(sbActivityData.ToString());

			// Even when both the authorization and the condition Ifs are open, only one Else is
			// appended.
			if (haveCondition || HasSecurityEnabled)
			{
				sbActivityDataFinal.AppendLine("Else");
			}

			return sbActivityDataFinal.ToString();
		}

		#region IMethodsGenerator Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Null signals that no parameter list is supplied for any of the declared methods.
			return null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// False means user-edited parameters are not kept for any declared method.
			return false;
		}

		#endregion
	}
}

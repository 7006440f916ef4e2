/*
 * Generates event-language source text for a standalone action control on a web panel, appending
 * it to StringBuilders supplied by callers. Initialize decides from the event type, smooth UX,
 * combo membership and the parent node whether initialization code belongs in the current event,
 * then dispatches by ActionType to a button, image or text generator. Each generator sets the
 * caption or image, toggles Enabled or Visible and sets the tooltip, either unconditionally or
 * inside an If/Else on the action's Condition. Separate methods emit a security check against an
 * activity list, show/hide statements and the user event body with row selection and activity
 * logging.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Parser;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Validation;
using LanviRa.Utils;
using Jalnora.Genexus.Common;
using PPI.Type;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDefAttribute("Activity")]
	[MethodDefAttribute("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[ControlDefAttribute("ActionControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDefAttribute("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDefAttribute("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// With security enabled, loadSDT receives the SDT load code and checkPermission an If
		/// block hiding the control when the list item at beforeIndex is not authorized. Each
		/// secured action uses exactly one position: beforeIndex 3 checks Item(3) and reports
		/// afterIndex 4. Otherwise the base implementation fills the out values.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sdtBuilder = new StringBuilder();
				sdtBuilder.Append(GenerateSecuritySDTLoadCode(tabs));
				loadSDT = sdtBuilder.ToString();
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", WebPanelBuilderHelper.GetVariableName(FormDesignerPart.RootElement, "ActivityList"), beforeIndex, tabs);
				stringBuilder.AppendFormat("\r\n{1}\t{0}.Visible = False", WebPanelBuilderHelper.GenerateControlReference(this), tabs);
				stringBuilder.AppendFormat("\r\n{0}EndIf", tabs);
				checkPermission = stringBuilder.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// Returns an empty string when the current event is not the one that owns this action's
		/// initialization. With smooth UX the code goes out in Refresh rather than Start, and
		/// without it in Start rather than Refresh. Combo actions, load-only actions outside Load
		/// and actions whose parent ActionsNode handles initialization also yield nothing. partId
		/// and index are not used.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder generatedCode = new StringBuilder();
			if (event_type == Event_Type.Refresh && !hasSmoothUX)
			{
				return string.Empty;
			}
			if (event_type == Event_Type.Start && hasSmoothUX)
			{
				return string.Empty;
			}
			if (IsComboAction)
			{
				return string.Empty;
			}
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return string.Empty;
			}
			// The parent reports that it handles initialization, so emitting it here as well would
			// produce it twice.
			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
			{
				return string.Empty;
			}
			GenerateActionInitializationCode(tabs, generatedCode);
			return generatedCode.ToString();
		}

		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// An ActionType outside these three cases appends nothing.
			switch (ActionType)
			{
			case ActionTypeEnum.Button:
				GenerateButtonActionInitializationCode(tabs, sb);
				break;
			case ActionTypeEnum.Image:
				GenerateImageActionInitializationCode(tabs, sb);
				break;
			case ActionTypeEnum.Text:
				GenerateTextActionInitializationCode(tabs, sb);
				break;
			}
		}

		/// <summary>
		/// The emitted statement is indented one tab deeper than tabs.
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.Append($"\r\n\t{tabs}{WebPanelBuilderHelper.GenerateControlReference(this)}.Visible = True");
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo action has no control of its own, so hiding it removes its item, keyed by
			// UCGridReference, from the parent combo's variable.
			if (!IsComboAction)
			{
				sb.Append($"\r\n{tabs}{WebPanelBuilderHelper.GenerateControlReference(this)}.Visible = False");
				return;
			}
			ComboNode comboNode = Parent as ComboNode;
			sb.Append("\r\n" + tabs + "&" + WebPanelBuilderHelper.GetVariableName(comboNode, "Combo") + ".RemoveItem(\"" + UCGridReference + "\")");
		}

		/// <summary>
		/// With a non-empty Condition, emits an If/Else that enables or shows the control and sets
		/// the tooltip when true, and disables or hides it and clears the tooltip otherwise.
		/// Without a condition only the tooltip is set, and nothing is emitted when Tooltip is
		/// empty.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !string.IsNullOrEmpty(Condition.GenerateCode()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.GenerateCode(), tabs);
				// DisableType Disable toggles Enabled; any other value toggles Visible.
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", WebPanelBuilderHelper.GenerateControlReference(this), tabs, (DisableType == DisableTypeEnum.Disable) ? "Enabled" : "Visible");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", WebPanelBuilderHelper.GenerateControlReference(this), Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", WebPanelBuilderHelper.GenerateControlReference(this), tabs, (DisableType == DisableTypeEnum.Disable) ? "Enabled" : "Visible");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", WebPanelBuilderHelper.GenerateControlReference(this), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (!string.IsNullOrEmpty(Tooltip))
			{
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", WebPanelBuilderHelper.GenerateControlReference(this), Tooltip, tabs);
			}
		}

		/// <summary>
		/// Text actions address the ControlPart variable (hence the &amp; prefix) and write Caption
		/// into it. In the conditional form the Else branch overwrites the caption with an empty
		/// literal as well as toggling the state and clearing the tooltip.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !string.IsNullOrEmpty(Condition.GenerateCode()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.GenerateCode(), tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", WebPanelBuilderHelper.GenerateControlReference(this, ControlPart), Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", WebPanelBuilderHelper.GenerateControlReference(this, ControlPart), tabs, (DisableType == DisableTypeEnum.Disable) ? "Enabled" : "Visible");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", WebPanelBuilderHelper.GenerateControlReference(this, ControlPart), Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", WebPanelBuilderHelper.GenerateControlReference(this, ControlPart), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", WebPanelBuilderHelper.GenerateControlReference(this, ControlPart), tabs, (DisableType == DisableTypeEnum.Disable) ? "Enabled" : "Visible");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", WebPanelBuilderHelper.GenerateControlReference(this, ControlPart), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", WebPanelBuilderHelper.GenerateControlReference(this, ControlPart), Caption, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", WebPanelBuilderHelper.GenerateControlReference(this, ControlPart), Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// The image expression is built once from the root element's variables and reused in both
		/// the conditional and unconditional forms.
		/// </summary>
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			string imageCode = Image.GenerateControlCode(((ISupportsBaseVariables)FormDesignerPart.RootElement).Variables);
			if (Condition != null && !string.IsNullOrEmpty(Condition.GenerateCode()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.GenerateCode(), tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", WebPanelBuilderHelper.GenerateControlReference(this), imageCode, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", WebPanelBuilderHelper.GenerateControlReference(this), tabs, (DisableType == DisableTypeEnum.Disable) ? "Enabled" : "Visible");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", WebPanelBuilderHelper.GenerateControlReference(this), Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				// Only when DisableImage is set does the Else branch swap the picture; otherwise
				// the enabled image stays while the control is disabled or hidden.
				if (DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", WebPanelBuilderHelper.GenerateControlReference(this), DisableImage.GenerateControlCode(((ISupportsBaseVariables)FormDesignerPart.RootElement).Variables), tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", WebPanelBuilderHelper.GenerateControlReference(this), tabs, (DisableType == DisableTypeEnum.Disable) ? "Enabled" : "Visible");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", WebPanelBuilderHelper.GenerateControlReference(this), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", WebPanelBuilderHelper.GenerateControlReference(this), imageCode, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", WebPanelBuilderHelper.GenerateControlReference(this), Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// Builds the user event body, always ending with a Do of the UserSub subroutine. With no
		/// effective row selection the execution is logged with an empty grid key. Otherwise the
		/// container grid is looked up, and if none exists only the Do call is emitted.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			if (EffectiveRowSelection() == RowSelectionEnum.None)
			{
				LogKeyRowSelection(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, UCGridReference, EmptyGridKey(), sb);
			}
			else
			{
				BaseGridNode containerGrid = GetContainerGrid(this);
				if (containerGrid != null)
				{
					switch (EffectiveRowSelection())
					{
					case RowSelectionEnum.Single:
						RowSelectionSingle(containerGrid, sb);
						// Logging happens between RowSelectionSingle and EndRowSelectionSingle so
						// it sits inside the block those calls open and close.
						if (ActivityLogValue == ActivityLogValue.Row)
						{
							ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
							// Every grid item that yields log data contributes its value, property
							// and parameter expression to the logged row key; items returning
							// false are left out.
							foreach (IGridItem gridItem in containerGrid.GridItems)
							{
								if (GetGridKeyItemLogData(gridItem, out string itemValue, out string itemProperty))
								{
									gridKey.SetItemProps(itemValue, itemProperty, gridItem.GetParmExpression());
								}
							}
							LogKeyRowSelection(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, UCGridReference, gridKey, sb);
						}
						EndRowSelectionSingle(containerGrid, sb);
						break;
					case RowSelectionEnum.Multiple:
						// Order matters here: the execution header is logged before the selection
						// block opens, per-item parameters and default items go inside it, and the
						// activity list is logged after EndRowSelectionMultiple closes it.
						if (ActivityLogValue == ActivityLogValue.Row)
						{
							LogExecution(ActivityLogDefaultItems, UCGridReference, MultipleRowSelectionLogName(), null, sb);
						}
						RowSelectionMultiple(containerGrid, sb);
						if (ActivityLogValue == ActivityLogValue.Row)
						{
							foreach (IGridItem gridItem in containerGrid.GridItems)
							{
								(string, string) expressionToLog = default((string, string));
								// An item is logged only when it yields log data and
								// GetExpressionToLog produces an expression pair for it.
								if (GetGridKeyItemLogData(gridItem, out string parmValue, out string parmProp) && ActivityLog.GetExpressionToLog(gridItem.GetParmExpression(), parmValue, parmProp, ref expressionToLog))
								{
									LogParameter(expressionToLog.Item1, expressionToLog.Item2, sb);
								}
							}
							LogDefaultItems(ActivityLogItems, sb);
						}
						EndRowSelectionMultiple(containerGrid, sb);
						if (ActivityLogValue == ActivityLogValue.Row)
						{
							LogActivityList(ActivityLogListName(), ActivityLogItemName(), sb);
						}
						break;
					default:
						// Unknown modes emit no selection code, only a warning; the Do call below
						// is still appended.
						MessageLog.AddWarning("Unhandled Row Selection mode in grid " + containerGrid.InternalName + ".");
						break;
					}
				}
			}
			sb.Append("Do " + WebPanelBuilderHelper.GetMethodName(this, "UserSub"));
		}
	}
}

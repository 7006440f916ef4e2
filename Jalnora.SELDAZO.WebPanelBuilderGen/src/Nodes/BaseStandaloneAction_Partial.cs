/*
 * Generates the source text for a standalone action in a web form: its security check, its
 * initialization statements, its show and hide statements, and the body of its user event with
 * activity logging. Initialize first decides from the event type, the form's smooth UX flag, the
 * combo and responsive settings, the load-event flag and the parent ActionsNode whether to emit
 * anything. If it does, GenerateActionInitializationCode picks the button, text or image writer by
 * the effective action type. Those writers share the condition text, DisableType and Tooltip to
 * build If/Else blocks that set Visible or Enabled. The class attributes declare the variables,
 * methods and control whose names are built from InternalName.
 */
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Utils;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", FailsafeOnly = true)]
	[VariableDef("Activity")]

	[MethodDef("UserSub", MethodType_Enum.OnlyParam, MethodVisibilityType_Enum.Extended, "'U_{InternalName}'", FailsafeOnly = false)]
	[MethodDef("Event", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", FailsafeOnly = true)]
	[MethodDef("ConfirmNo", MethodType_Enum.OnlyParam, MethodVisibilityType_Enum.Extended, "'U_ConfirmNo({InternalName})'", FailsafeOnly = false)]
	[MethodDef("SetRowPosition", MethodType_Enum.OnlyParam, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", FailsafeOnly = true)]
	[ControlDef("ActionControl", ControlType_Enum.Publisher, ControlVisibilityType_Enum.Private, "{InternalName}", FailsafeOnly = true)]
	[MethodDef("ClickEvent", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", FailsafeOnly = true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{


		/// <summary>
		/// Returns null for every method definition, so no declared method gets extra parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition, so user parameters are not kept for any
		/// method.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// When Security is set, this emits the SDT load code plus a check that hides the control
		/// if it is not authorized. It uses one ActivityList slot, so afterIndex is beforeIndex + 1
		/// (3 becomes 4) and the next node checks the next item. Otherwise the base class decides.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.Security)
			{
				StringBuilder fsb_SDTCode = new StringBuilder();
				fsb_SDTCode.AppendLine(GenerateSecuritySDTLoadCode());

				StringBuilder validationSB = new StringBuilder();
				// The check reads item beforeIndex of the root form's ActivityList variable, so
				// the loaded list must follow the same order in which indexes are handed out.
				validationSB.AppendLine($"If not &{(this.FormDesignerPart.RootElement as WebFormNode).GetVariableName("ActivityList")}.Item({beforeIndex}).IsAuthorized");
				validationSB.AppendLine($"{this.PrivateName}.Visible = False");
				validationSB.AppendLine("EndIf");

				loadSDT = fsb_SDTCode.ToString();
				checkPermission = validationSB.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool isAuxiliarySDUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder fsb_mainCode = new StringBuilder();

			// With smooth UX, code goes only into Refresh; without it, only into Start. Other
			// early exits apply to combo actions on responsive forms and to actions initialized in
			// the Load event when the event is not Load.
			if (event_type == Event_Type.Refresh && !isAuxiliarySDUX)
				return string.Empty;
			else if (event_type == Event_Type.Start && isAuxiliarySDUX)
				return string.Empty;
			else if (IsComboAction && ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive))
				return string.Empty;
			else if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			// When the parent ActionsNode initializes its actions itself, nothing is written here,
			// so the same code is not emitted twice.
			var actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.HandlesActionInitialization)
				return string.Empty;

			GenerateActionInitializationCode(fsb_mainCode);

			return fsb_mainCode.ToString();
		}

		/// <summary>
		/// Action types other than Button, Text and Image append nothing.
		/// </summary>
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			ActionTypeEnum type = GetEffectiveActionType();
			switch (type)
			{
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Image:
					GenerateImageActionInitializationCode(sb);
					break;
				default:
					break;
			}
		}

		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine($"{this.PrivateName}.Visible = True");
		}

		public void HideAction(StringBuilder sb)
		{
			// An action inside a grid column on a responsive form is removed by InternalName from
			// the parent ActionGroupNode's Combo variable. In that case no Visible line is
			// written. This path requires the parent to be an ActionGroupNode.
			if (this.IsInsideGridColumn())
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					sb.AppendLine("&" + (this.Parent as ActionGroupNode).GetVariableName("Combo") + ".RemoveItem(!\"" + this.InternalName + "\")");
					return;
				}
			}
			
			sb.AppendLine($"{this.PrivateName}.Visible = False");
		}

		/// <summary>
		/// With a condition, Hide toggles Visible and any other DisableType toggles Enabled. The
		/// tooltip is set only in the true branch and cleared in Else. Without a condition, only a
		/// non-empty tooltip is written, and an empty one leaves sb untouched.
		/// </summary>
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				string attrib;
				if (DisableType == DisableTypeEnum.Hide)
					attrib = "Visible";
				else
					attrib = "Enabled";

				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendLine($"{this.PrivateName}.{attrib} = True");

				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine($"{this.PrivateName}.TooltipText = \"{Tooltip}\"");

				sb.AppendLine("Else");
				sb.AppendLine($"{this.PrivateName}.{attrib} = False");
				sb.AppendLine($"{this.PrivateName}.TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else if (!string.IsNullOrEmpty(Tooltip))
			{
				sb.AppendLine($"{this.PrivateName}.TooltipText = \"{Tooltip}\"");
			}
		}

		/// <summary>
		/// Text actions write the Caption into the action variable rather than setting a control
		/// property. With Hide, the Else branch blanks the value and hides it. With Disable, the
		/// caption and tooltip are always set and only Enabled depends on the condition.
		/// </summary>
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(GetConditionText()))
			{
				sb.AppendLine("&" + GetVariableName(ActionVariableName) + " = \"" + Caption + "\"");
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine("&" + GetVariableName(ActionVariableName) + ".Tooltiptext = \"" + Tooltip + "\"");
			}
			else if (DisableType == DisableTypeEnum.Hide)
			{
				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendLine("&" + GetVariableName(ActionVariableName) + " = \"" + Caption + "\"");
				sb.AppendLine("&" + GetVariableName(ActionVariableName) + ".Visible = True");
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine("&" + GetVariableName(ActionVariableName) + ".Tooltiptext = \"" + Tooltip + "\"");
				sb.AppendLine("Else");
				sb.AppendLine("&" + GetVariableName(ActionVariableName) + " = !\"\"");
				sb.AppendLine("&" + GetVariableName(ActionVariableName) + ".Visible = False");
				sb.AppendLine("&" + GetVariableName(ActionVariableName) + ".Tooltiptext = \"\"");
				sb.AppendLine("EndIf");
			}
			else if (DisableType == DisableTypeEnum.Disable)
			{
				sb.AppendLine("&" + GetVariableName(ActionVariableName) + " = \"" + Caption + "\"");
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine("&" + GetVariableName(ActionVariableName) + ".Tooltiptext = \"" + Tooltip + "\"");
				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendLine("&" + GetVariableName(ActionVariableName) + ".Enabled = True");
				sb.AppendLine("Else");
				sb.AppendLine("&" + GetVariableName(ActionVariableName) + ".Enabled = False");
				sb.AppendLine("EndIf");
			}
			else
			{
				// Any other DisableType puts this comment line into the generated code instead of
				// a condition block.
				sb.AppendLine("// Disable type not supported for Text actions");
			}
		}

		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			// The image URL is resolved against the KBObject before branching, because both
			// branches load it into the control.
			string contextImage = Image.GetAbsoluteUrl(this.FormDesignerPart.KBObject);

			string attrib;
			if (DisableType == DisableTypeEnum.Hide)
				attrib = "Visible";
			else
				attrib = "Enabled";

			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendLine($"{this.PrivateName}.FromImage({contextImage})");
				sb.AppendLine($"{this.PrivateName}.{attrib} = True");

				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine($"{this.PrivateName}.TooltipText = \"{Tooltip}\"");

				sb.AppendLine("Else");

				// When DisableImage is null, the Else branch keeps whatever image was last loaded.
				if (DisableImage != null)
				{
					string contextDisableImage = DisableImage.GetAbsoluteUrl(this.FormDesignerPart.KBObject);
					sb.AppendLine($"{this.PrivateName}.FromImage({contextDisableImage})");
				}

				sb.AppendLine($"{this.PrivateName}.{attrib} = False");
				sb.AppendLine($"{this.PrivateName}.TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine($"{this.PrivateName}.FromImage({contextImage})");

				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine($"{this.PrivateName}.TooltipText = \"{Tooltip}\"");
			}
		}

		protected ActionTypeEnum GetEffectiveActionType()
		{
			// Inside an ActionGroupNode, the configured ActionType is ignored. The action is Text
			// when it sits anywhere under a GridColumnsNode and Button otherwise.
			if (this.Parent is ActionGroupNode)
			{
				if (IsInsideParentType<GridColumnsNode>())
					return ActionTypeEnum.Text;
				return ActionTypeEnum.Button;
			}

			return ActionType;
		}

		public void DoUserEvent(StringBuilder sb)
		{
			// Logging depends on whether a grid contains the action. Outside a grid, the general
			// log call is made with default parameters.
			BaseGridNode gridNode = GetContainerGrid(this);
			if (gridNode != null)
			{
				// A fresh, empty GridKey is passed to LogActionAccess for the None and Single
				// modes.
				ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
				RowSelectionEnum rowSelection = EffectiveRowSelection();
				switch (rowSelection)
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, gridNode, gridKey);
						break;
					case RowSelectionEnum.Single:
						// Single selection wraps the log call in the grid's selected-row code, so
						// the log is written for the selected row.
						gridNode.BeginSelectedRowCode(sb);
						LogActionAccess(sb, gridNode, gridKey);
						gridNode.EndSelectedRowCode(sb);
						break;
					case RowSelectionEnum.Multiple:
						// Multiple selection logs only when ActivityLogValue is True. Any other
						// value emits no logging, but the Do line below is still written.
						if (ActivityLogValue == ActivityLogValue.True)
						{
							ActivityLog.BeginSelectedRowsLog(ActivityLogDefaultItems, this.InternalName, ActivityLog.GetSelectedRowsVariableName(), null, sb);
							gridNode.BeginSelectedRowsLoop(sb);
							foreach (IGridItem item in gridNode.GridItems)
							{
								// Each grid item that yields key data and a loggable expression
								// adds one key to the log. Items that fail either step are
								// skipped.
								if (GetGridKeyItemLogData(item, out string keyName, out string keyValue))
								{
									if (ActivityLog.GetExpressionToLog(item.GetTypedObject(), keyName, keyValue, out (string, string) expression))
										ActivityLog.AddKeyToLog(expression.Item1, expression.Item2, sb);
								}
							}
							ActivityLog.AddItemsToLog(ActivityLogItems, sb);
							gridNode.EndSelectedRowsLoop(sb);
							ActivityLog.EndSelectedRowsLog(ActivityLog.GetSelectedRowsLogName(), ActivityLogClass, sb);
						}
						break;
					default:
						// An unknown selection mode reports an error and emits no logging, but the
						// user sub is still called.
						LogError("Unhandled Row Selection mode in grid " + gridNode.Name + ".");
						break;
				}
			}
			else
			{
				ActivityLog.GenerateLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.InternalName, ActivityLog.GetDefaultLogParameters(), sb);
			}
			// This line is written on every path, so the user sub runs after any logging.
			sb.AppendLine("Do " + GetMethodName("UserSub"));
		}
	}
}

/*
 * Builds lines of generated event-language script into StringBuilders for one action control that
 * stands on its own, covering its initialization, showing, hiding, a confirm dialog and a security
 * check. The class attributes declare the variables, events and control the action contributes,
 * with names built from templates around {InternalName}. The explicit Initialize decides from the
 * event type and the form's settings whether anything is emitted at that point. When it is,
 * GenerateActionInitializationCode picks a button, image or text generator from
 * GetEffectiveActionType, and each generator writes the caption, tooltip, image and enabled or
 * visible state, guarded by the condition text when there is one.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.ExtensionMethods.UDM.Activities;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.CommonActions.INodes;
using Jalnora.SELDAZO.CommonActions.Nodes.ActionGroupTypes;
using Jalnora.SELDAZO.CommonActions.ExtensionMethods.ActionGroupNode;
using Artech.Udm.Framework.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("SetRowPosition", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// For the Html generator the dialog's ConfirmMessage is bound to the form's ConfirmMessage
		/// variable first; for any generator the dialog is then made visible.
		/// </summary>
		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			if (webformNode.WebFormGenerator == WebFormGenerators_Enum.Html)
			{
				sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".ConfirmMessage = &" + webformNode.GetVariableName("ConfirmMessage"));
			}
			sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".Visible = True");
		}

		/// <summary>
		/// Returns null whatever method definition is passed.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false whatever method definition is passed.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// With security enabled, loadSDT receives the activity-list load code and checkPermission
		/// an If block that hides the control when the ActivityList entry at beforeIndex is not
		/// authorized. For example, beforeIndex 3 checks Item(3) and sets afterIndex to 4, so the
		/// next secured action checks the next entry. Without security the base class decides all
		/// three outputs.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(GenerateSecuritySDTLoadCode());
				loadSDT = sb.ToString();
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", base.FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex));
				stringBuilder.AppendLine(ActionControlName + ".Visible = False");
				stringBuilder.AppendLine("EndIf");
				checkPermission = stringBuilder.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// Emits nothing at Refresh on forms without smooth UX and nothing at Start on forms with
		/// it, so each kind of form gets the code at only one of those two events. It also stays
		/// empty for Angular combo actions, for actions initialized in the Load event when the
		/// event is not Load, and when the parent ActionsNode handles initialization itself.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool isSmoothUX = ((WebFormNode)base.FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder strBuilder = new StringBuilder();
			if (event_type == Event_Type.Refresh && !isSmoothUX)
			{
				return string.Empty;
			}
			if (event_type == Event_Type.Start && isSmoothUX)
			{
				return string.Empty;
			}
			if (IsComboAction && ((WebFormNode)base.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Angular)
			{
				return string.Empty;
			}
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return string.Empty;
			}
			if (base.Parent is ActionsNode actionsNode && actionsNode.HandlesActionInitialization)
			{
				return string.Empty;
			}
			GenerateActionInitializationCode(strBuilder);
			return strBuilder.ToString();
		}

		/// <summary>
		/// Action types other than Button, Image and Text append nothing.
		/// </summary>
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			ActionTypeEnum effectiveActionType = GetEffectiveActionType();
			switch (effectiveActionType)
			{
			case ActionTypeEnum.Button:
				GenerateButtonActionInitializationCode(sb);
				break;
			case ActionTypeEnum.Image:
				GenerateImageActionInitializationCode(sb);
				break;
			case ActionTypeEnum.Text:
				GenerateTextActionInitializationCode(sb);
				break;
			}
		}

		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine(ActionControlName + ".Visible = True");
		}

		/// <summary>
		/// On Angular a combo action is an item of the parent group's Combo variable, so hiding it
		/// means removing the item named by InternalName; every other case sets the control's
		/// Visible to False.
		/// </summary>
		public void HideAction(StringBuilder sb)
		{
			if (IsComboAction && (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular)
			{
				sb.AppendLine("&" + (base.Parent as ActionGroupNode).GetVariableName("Combo") + ".RemoveItem(!\"" + InternalName + "\")");
			}
			else
			{
				sb.AppendLine(ActionControlName + ".Visible = False");
			}
		}

		/// <summary>
		/// With a condition, the If branch turns Visible on when DisableType is Hide and Enabled on
		/// for any other disable type, then sets the tooltip. The Else branch turns the same
		/// property off and clears the tooltip. Without a condition only the tooltip is written,
		/// and only if one is set.
		/// </summary>
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				string value = ((DisableType != DisableTypeEnum.Hide) ? "Enabled" : "Visible");
				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendLine(ActionControlName + "." + value + " = True");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(ActionControlName + ".TooltipText = \"" + Tooltip + "\"");
				}
				sb.AppendLine("Else");
				sb.AppendLine(ActionControlName + "." + value + " = False");
				sb.AppendLine(ActionControlName + ".TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(ActionControlName + ".TooltipText = \"" + Tooltip + "\"");
				}
			}
		}

		/// <summary>
		/// Text actions act through their text variable. Hide sets the caption and shows it when
		/// the condition holds, and blanks and hides it otherwise. Disable always sets the caption
		/// and toggles only Enabled. Any other disable type emits a comment line in the generated
		/// script instead of code.
		/// </summary>
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				if (DisableType == DisableTypeEnum.Hide)
				{
					sb.AppendLine("If (" + GetConditionText() + ")");
					sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + " = \"" + Caption + "\"");
					sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + ".Visible = True");
					if (!string.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + ".Tooltiptext = \"" + Tooltip + "\"");
					}
					sb.AppendLine("Else");
					sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + " = !\"\"");
					sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + ".Visible = False");
					sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + ".Tooltiptext = \"\"");
					sb.AppendLine("EndIf");
				}
				else if (DisableType == DisableTypeEnum.Disable)
				{
					sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + " = \"" + Caption + "\"");
					if (!string.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + ".Tooltiptext = \"" + Tooltip + "\"");
					}
					sb.AppendLine("If (" + GetConditionText() + ")");
					sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + ".Enabled = True");
					sb.AppendLine("Else");
					sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + ".Enabled = False");
					sb.AppendLine("EndIf");
				}
				else
				{
					sb.AppendLine("// Disable type not supported for Text actions");
				}
			}
			else
			{
				// Without a condition the caption is always assigned and the tooltip only if it is
				// set.
				sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + " = \"" + Caption + "\"");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine("&" + GetActionVariableName(TextVariableKey) + ".Tooltiptext = \"" + Tooltip + "\"");
				}
			}
		}

		/// <summary>
		/// Works like the button generator but also sets the control's picture. The If branch loads
		/// Image, and the Else branch switches to DisableImage only when one is configured;
		/// otherwise the picture is left as it was.
		/// </summary>
		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				string value = ((DisableType != DisableTypeEnum.Hide) ? "Enabled" : "Visible");
				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendLine(ActionControlName + ".FromImage(" + GetImageReference(Image, base.FormDesignerPart.Model) + ")");
				sb.AppendLine(ActionControlName + "." + value + " = True");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(ActionControlName + ".TooltipText = \"" + Tooltip + "\"");
				}
				sb.AppendLine("Else");
				if (DisableImage != null)
				{
					sb.AppendLine(ActionControlName + ".FromImage(" + GetImageReference(DisableImage, base.FormDesignerPart.Model) + ")");
				}
				sb.AppendLine(ActionControlName + "." + value + " = False");
				sb.AppendLine(ActionControlName + ".TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine(ActionControlName + ".FromImage(" + GetImageReference(Image, base.FormDesignerPart.Model) + ")");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(ActionControlName + ".TooltipText = \"" + Tooltip + "\"");
				}
			}
		}

		/// <summary>
		/// Inside an ActionGroupNode the configured ActionType is ignored: an action within grid
		/// columns becomes Text and any other becomes Button. For example, an Image action in a
		/// group outside a grid is generated as a Button.
		/// </summary>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (base.Parent is ActionGroupNode)
			{
				if (base.IsInsideParentType<GridColumnsNode>())
				{
					return ActionTypeEnum.Text;
				}
				return ActionTypeEnum.Button;
			}
			return ActionType;
		}
	}
}

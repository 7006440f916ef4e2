/*
 * Generates script text for a standalone action control on a generated web form. It covers the
 * control's initialization (caption or image, tooltip, and visibility or enabled state driven by a
 * condition), show and hide statements, confirm-dialog display, and a per-action permission check.
 * Initialize first decides, from the event type and form settings, whether to emit anything.
 * GenerateActionInitializationCode then picks one of three builders by the effective action type.
 * Every builder appends script lines to a StringBuilder owned by the caller, so output order
 * follows call order.
 */
using System.Drawing;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Block, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Block, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			// The confirm message assignment is skipped for the Astro_45 generator, but the dialog
			// is made visible for every generator.
			if (webformNode.WebFormGenerator != WebFormGenerators_Enum.Astro_45)
			{
				sb.AppendLine(webformNode.VariableAppendingConditionalDialog + (".ConfirmMessage = &" + this.ConfirmMessage));
			}
			sb.AppendLine(webformNode.VariableAppendingConditionalDialog + ".Visible = True");
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// With security enabled, the check reads the activity list at slot beforeIndex and hides
		/// the control when that entry is not authorized. For example, beforeIndex 3 emits a check
		/// on Item(3) and returns afterIndex 4, so the next node uses the next slot. Without
		/// security, the base class supplies all three outputs.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.HasSecurityEnabled)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine(this.GenerateSecuritySDTLoadCode());
				loadSDT = stringBuilder.ToString();
				StringBuilder stringBuilder2 = new StringBuilder();
				stringBuilder2.AppendLine("If not &" + this.GetWebForm().VariableAppendingActivityList + ".Item(" + beforeIndex + ").IsAuthorized");
				stringBuilder2.AppendLine(this.CtrlIdentifier + ".Visible = False");
				stringBuilder2.AppendLine("EndIf");
				checkPermission = stringBuilder2.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Calling .Value on the nullable result requires the root element to be a WebFormNode;
			// otherwise it throws InvalidOperationException.
			bool result = ((base.FormDesignerPart.RootElement as WebFormNode)?.HasSmoothUX()).Value;
			StringBuilder stringBuilder = new StringBuilder();
			// Nothing is emitted for Refresh without smooth UX or for Start with smooth UX.
			// Nothing is emitted for combo actions under Astro_45, or for actions initialized in
			// the load event when the event is not Load. It is also empty when a parent
			// ActionsNode initializes its actions itself.
			if ((event_type == Event_Type.Refresh && !result) || (event_type == Event_Type.Start && result) || (this.IsComboAction && (base.FormDesignerPart.RootElement as WebFormNode)?.WebFormGenerator == WebFormGenerators_Enum.Astro_45) || (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load) || (base.Parent is ActionsNode && ((ActionsNode)(object)base.Parent).HandlesActionInitialization))
			{
				return string.Empty;
			}
			this.GenerateActionInitializationCode(stringBuilder);
			return stringBuilder.ToString();
		}

		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// Action types other than the three handled here append nothing.
			switch (this.GetEffectiveActionType())
			{
			case ActionTypeEnum.Button:
				this.GenerateButtonActionInitializationCode(sb);
				break;
			case ActionTypeEnum.Image:
				this.GenerateImageActionInitializationCode(sb);
				break;
			case ActionTypeEnum.Text:
				this.GenerateTextActionInitializationCode(sb);
				break;
			}
		}

		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine(this.CtrlIdentifier + ".Visible = True");
		}

		public void HideAction(StringBuilder sb)
		{
			// Under Astro_45, a combo action is removed from the parent group's combo by its
			// StyleClass instead of being hidden. The parent must be an ActionGroupNode, or the
			// cast gives null and the call throws.
			if (this.IsComboAction && this.GetWebForm().WebFormGenerator == WebFormGenerators_Enum.Astro_45)
			{
				sb.AppendLine("&" + ((base.Parent as ActionGroupNode).Combo + ".RemoveItem(!\"" + this.StyleClass + "\")"));
			}
			else
			{
				sb.AppendLine(this.CtrlIdentifier + ".Visible = False");
			}
		}

		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrWhiteSpace(this.GetConditionText()))
			{
				// DisableType Visible toggles visibility; every other disable type toggles Enabled
				// instead.
				string value = (this.DisableType != DisableTypeEnum.Visible) ? "Enabled" : "Visible";
				sb.AppendLine("If (" + this.GetConditionText() + ")");
				sb.AppendLine(this.CtrlIdentifier + "." + value + " = True");
				if (!string.IsNullOrWhiteSpace(this.Tooltip))
				{
					sb.AppendLine(this.CtrlIdentifier + ".TooltipText = \"" + this.Tooltip + "\"");
				}
				// The false branch also clears the tooltip, so a disabled or hidden button shows
				// no hint.
				sb.AppendLine("Else");
				sb.AppendLine(this.CtrlIdentifier + "." + value + " = False");
				sb.AppendLine(this.CtrlIdentifier + ".TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				// Without a condition, only the tooltip is set and the visible or enabled state is
				// left as it is.
				if (!string.IsNullOrWhiteSpace(this.Tooltip))
				{
					sb.AppendLine(this.CtrlIdentifier + ".TooltipText = \"" + this.Tooltip + "\"");
				}
			}
		}

		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrWhiteSpace(this.GetConditionText()))
			{
				// With Visible, the caption is written only when the condition holds, and is
				// otherwise replaced by an empty string and hidden. With Disable, the caption and
				// tooltip are always written and only Enabled follows the condition.
				switch (this.DisableType)
				{
				case DisableTypeEnum.Visible:
					sb.AppendLine("If (" + this.GetConditionText() + ")");
					sb.AppendLine("&" + this.GetMasterControlName() + " = \"" + this.Caption + "\"");
					sb.AppendLine("&" + this.GetMasterControlName() + ".Visible = True");
					if (!string.IsNullOrWhiteSpace(this.Tooltip))
					{
						sb.AppendLine("&" + this.GetMasterControlName() + ".Tooltiptext = \"" + this.Tooltip + "\"");
					}
					sb.AppendLine("Else");
					sb.AppendLine("&" + this.GetMasterControlName() + " = !\"\"");
					sb.AppendLine("&" + this.GetMasterControlName() + ".Visible = False");
					sb.AppendLine("&" + this.GetMasterControlName() + ".Tooltiptext = \"\"");
					sb.AppendLine("EndIf");
					break;
				case DisableTypeEnum.Disable:
					sb.AppendLine("&" + this.GetMasterControlName() + " = \"" + this.Caption + "\"");
					if (!string.IsNullOrWhiteSpace(this.Tooltip))
					{
						sb.AppendLine("&" + this.GetMasterControlName() + ".Tooltiptext = \"" + this.Tooltip + "\"");
					}
					sb.AppendLine("If (" + this.GetConditionText() + ")");
					sb.AppendLine("&" + this.GetMasterControlName() + ".Enabled = True");
					sb.AppendLine("Else");
					sb.AppendLine("&" + this.GetMasterControlName() + ".Enabled = False");
					sb.AppendLine("EndIf");
					break;
				default:
					// Unsupported disable types put a comment line into the generated script
					// rather than failing.
					sb.AppendLine("// Disable type not supported for Text actions");
					break;
				}
			}
			else
			{
				// Without a condition, the caption is assigned unconditionally and visibility is
				// not touched.
				sb.AppendLine("&" + this.GetMasterControlName() + " = \"" + this.Caption + "\"");
				if (!string.IsNullOrWhiteSpace(this.Tooltip))
				{
					sb.AppendLine("&" + this.GetMasterControlName() + ".Tooltiptext = \"" + this.Tooltip + "\"");
				}
			}
		}

		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			// The main image text is normalized once and reused by both branches.
			string text = this.Image.GetNormalizedText(this.WebForm);
			string text2 = (this.DisableType != DisableTypeEnum.Visible) ? "Enabled" : "Visible";
			if (!string.IsNullOrWhiteSpace(this.GetConditionText()))
			{
				sb.AppendLine("If (" + this.GetConditionText() + ")");
				sb.AppendLine(this.CtrlIdentifier + ".FromImage(" + text + ")");
				sb.AppendLine(this.CtrlIdentifier + "." + text2 + " = True");
				if (!string.IsNullOrWhiteSpace(this.Tooltip))
				{
					sb.AppendLine(this.CtrlIdentifier + ".TooltipText = \"" + this.Tooltip + "\"");
				}
				sb.AppendLine("Else");
				// When no DisableImage is set, the false branch keeps the main image and only
				// changes state and tooltip.
				if (this.DisableImage != null)
				{
					string text3 = this.DisableImage.GetNormalizedText(this.WebForm);
					sb.AppendLine(this.CtrlIdentifier + ".FromImage(" + text3 + ")");
				}
				sb.AppendLine(this.CtrlIdentifier + "." + text2 + " = False");
				sb.AppendLine(this.CtrlIdentifier + ".TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine(this.CtrlIdentifier + ".FromImage(" + text + ")");
				if (!string.IsNullOrWhiteSpace(this.Tooltip))
				{
					sb.AppendLine(this.CtrlIdentifier + ".TooltipText = \"" + this.Tooltip + "\"");
				}
			}
		}

		/// <summary>
		/// An action outside an ActionGroupNode keeps its configured ActionType. Inside a group it
		/// becomes Text when nested within a GridColumnsNode and Button otherwise, whatever
		/// ActionType says. For example, a grouped Image action outside a grid is generated as a
		/// Button.
		/// </summary>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (!(base.Parent is ActionGroupNode))
			{
				return this.ActionType;
			}
			if (!base.IsInsideParentType<GridColumnsNode>())
			{
				return ActionTypeEnum.Button;
			}
			return ActionTypeEnum.Text;
		}
	}
}

/*
 * Generates source text for a standalone action node: a permission check, per-event initialization
 * code, and statements that show or hide the action. IInitialize.Initialize first filters by event
 * type, form generator and parent, then GenerateActionInitializationCode picks a button, text or
 * image writer based on the effective action type. Each writer appends lines to the caller's
 * StringBuilder. With no Condition it emits unconditional setup; otherwise it emits an
 * If/Else/EndIf block that toggles Enabled or Visible according to DisableType.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ConfirmNo", MethodType_Enum.CustomSub, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.CustomSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.CustomSub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// When security is enabled, emits a check against the activity list entry at beforeIndex
		/// and hides the control if that entry is not authorized, then reports beforeIndex + 1 so
		/// the next node uses the next slot. For example, beforeIndex 3 checks Item(3) and returns
		/// afterIndex 4. Otherwise the base class supplies all three outputs.
		/// </summary>
		override public bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder loadSDTSource;
			StringBuilder checkPermissionSource;

			if (HasSecurityEnabled)
			{
				checkPermissionSource = new StringBuilder();
				loadSDTSource = new StringBuilder();

				checkPermissionSource.AppendLine(StringUtil.t("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.Parameters["ActivityList"], beforeIndex));

				loadSDTSource.AppendLine(GenerateSecuritySDTLoadCode());
				checkPermissionSource.AppendLine(StringUtil.t("{0}.Visible = False", PropertyName));

				checkPermissionSource.AppendLine("EndIf");

				loadSDT = loadSDTSource.ToString();
				checkPermission = checkPermissionSource.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			else
			{
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		/// <summary>
		/// Returns an empty string whenever an earlier test matches, so test order decides
		/// precedence. Smooth-UX forms skip Start and other forms skip Refresh. Angular combo
		/// actions are skipped. Actions initialized in Load skip every other event. A parent
		/// ActionsNode that handles initialization suppresses this node's own code.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool isWebPanel = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !isWebPanel)
			{
				return String.Empty;
			}
			else if (event_type == Event_Type.Start && isWebPanel) 
			{
				return String.Empty;
			}
			else if (IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular)
			{
				return String.Empty;
			}
			else if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return String.Empty;
			}
			else if (Parent is ActionsNode && (Parent as ActionsNode).HandlesActionInitialization)
			{
				return String.Empty;
			}
			GenerateActionInitializationCode(sb);

			return sb.ToString(); ;
		}

		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// Action types other than Image, Button and Text append nothing.
			switch(GetEffectiveActionType())
			{
				case ActionTypeEnum.Image:
					GenerateImageActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(sb);
					break;
				default:
					break;
			}
		}
		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine(StringUtil.t("{0}.Visible = True", PropertyName));
		}
		/// <summary>
		/// On Angular forms, a combo action is removed from the parent group's combo variable by
		/// its Name instead of being hidden; any other action sets Visible to False on its control.
		/// </summary>
		public void HideAction(StringBuilder sb)
		{
			if (FormDesignerPart.RootElement as WebFormNode != null && ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular && IsComboAction))
				sb.AppendLine(StringUtil.t("&{0}.RemoveItem(!\"{1}\")", (Parent as ActionGroupNode).Parameters["Combo"], this.Name));
			else
				sb.AppendLine(StringUtil.t("{0}.Visible = False", PropertyName));
		}

		#region Code Generation - Private Methods

		/// <summary>
		/// Without a Condition, only the tooltip is written, and only when one is set. With a
		/// Condition, DisableType Hide toggles Visible and any other value toggles Enabled.
		/// </summary>
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(Condition?.ToString()))
			{
				// Tooltip.
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(StringUtil.t("{0}.TooltipText = \"{1}\"", PropertyName, Tooltip));
				}
				return;
			}

			String enablePropertyName = "Enabled";
			if (DisableType == DisableTypeEnum.Hide)
			{
				enablePropertyName = "Visible";
			}
			sb.AppendLine(StringUtil.t("If ({0})", StringUtil.gx(Condition)));
			sb.AppendLine(StringUtil.t("{0}.{1} = True", PropertyName, enablePropertyName));

			// Tooltip.
			if (!string.IsNullOrEmpty(Tooltip))
			{
				sb.AppendLine(StringUtil.t("{0}.TooltipText = \"{1}\"", PropertyName, Tooltip));
			}
			sb.AppendLine("Else");
			sb.AppendLine(StringUtil.t("{0}.{1} = False", PropertyName, enablePropertyName));
			// Clears the tooltip in the false branch, so a hidden or disabled button shows no
			// tooltip.
			sb.AppendLine(StringUtil.t("{0}.TooltipText = \"\"", PropertyName));
			sb.AppendLine("EndIf");
		}

		/// <summary>
		/// Text actions work on a variable rather than the control, so the caption is assigned as
		/// the variable's value.
		/// </summary>
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(Condition?.ToString()))
			{
				sb.AppendLine(StringUtil.t("&{0} = \"{1}\"", GetVariableName(VariableName), Caption));
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(StringUtil.t("&{0}.Tooltiptext = \"{1}\"", GetVariableName(VariableName), Tooltip));
				}
				return;
			}

			// Hide assigns the caption and tooltip only inside the true branch and blanks them
			// otherwise. Disable assigns them before the If, so they remain while the action is
			// disabled. Any other DisableType writes only a comment line into the generated code.
			switch (DisableType)
			{
				case DisableTypeEnum.Hide:
					sb.AppendLine(StringUtil.t("If ({0})", StringUtil.gx(Condition)));
					sb.AppendLine(StringUtil.t("&{0} = \"{1}\"", GetVariableName(VariableName), Caption));
					sb.AppendLine(StringUtil.t("&{0}.Visible = True", GetVariableName(VariableName)));
					if (!string.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine(StringUtil.t("&{0}.Tooltiptext = \"{1}\"", GetVariableName(VariableName), Tooltip));
					}
					sb.AppendLine("Else");
					sb.AppendLine(StringUtil.t("&{0} = !\"\"", GetVariableName(VariableName)));
					sb.AppendLine(StringUtil.t("&{0}.Visible = False", GetVariableName(VariableName)));
					sb.AppendLine(StringUtil.t("&{0}.Tooltiptext = \"\"", GetVariableName(VariableName)));
					sb.AppendLine("EndIf");
					break;
				case DisableTypeEnum.Disable:
					sb.AppendLine(StringUtil.t("&{0} = \"{1}\"", GetVariableName(VariableName), Caption));
					//if the action is disabled , but the tooltip is set, set the tooltip still
					if (!string.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine(StringUtil.t("&{0}.Tooltiptext = \"{1}\"", GetVariableName(VariableName), Tooltip));
					}
					sb.AppendLine(StringUtil.t("If ({0})", StringUtil.gx(Condition)));
					sb.AppendLine(StringUtil.t("&{0}.Enabled = True", GetVariableName(VariableName)));
					sb.AppendLine("Else");
					sb.AppendLine(StringUtil.t("&{0}.Enabled = False", GetVariableName(VariableName)));
					sb.AppendLine("EndIf");
					break;
				default:
					sb.AppendLine("// Disable type not supported for Text actions");
					break;
			}
		}

		/// <summary>
		/// The image value is resolved through the form's Qualifier before being written into
		/// FromImage.
		/// </summary>
		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			string img = (string)StringUtil.getValue(Image, FormDesignerPart.Qualifier);
			String enablePropertyName = "Enabled";
			if (DisableType == DisableTypeEnum.Hide)
			{
				enablePropertyName = "Visible";
			}

			// With no Condition, the image and tooltip are set unconditionally, and the
			// Enabled/Visible choice computed above goes unused.
			if (string.IsNullOrEmpty(Condition?.ToString()))
			{
				sb.AppendLine(StringUtil.t("{0}.FromImage({1})", PropertyName, img));
				// Tooltip.
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(StringUtil.t("{0}.TooltipText = \"{1}\"", PropertyName, Tooltip));
				}
				return;
			}

			sb.AppendLine(StringUtil.t("If ({0})", StringUtil.gx(Condition)));
			sb.AppendLine(StringUtil.t("{0}.FromImage({1})", PropertyName, img));
			sb.AppendLine(StringUtil.t("{0}.{1} = True", PropertyName, enablePropertyName));
			// Tooltip.
			if (!string.IsNullOrEmpty(Tooltip))
			{
				sb.AppendLine(StringUtil.t("{0}.TooltipText = \"{1}\"", PropertyName, Tooltip));
			}

			sb.AppendLine("Else");
			// The false branch switches to DisableImage only when one is set; otherwise the image
			// assigned in the true branch is left unchanged.
			if (DisableImage != null)
			{
				sb.AppendLine(StringUtil.t("{0}.FromImage({1})", PropertyName, StringUtil.getValue(DisableImage, FormDesignerPart.Qualifier)));
			}
			sb.AppendLine(StringUtil.t("{0}.{1} = False", PropertyName, enablePropertyName));
			sb.AppendLine(StringUtil.t("{0}.TooltipText = \"\"", PropertyName));
			sb.AppendLine("EndIf");
		}

		/// <summary>
		/// Outside an action group, the node's own Type is used. Inside a group, the node's
		/// position decides: under grid columns it is treated as Text, and anywhere else as Button.
		/// </summary>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (!(Parent is ActionGroupNode))
			{
				return Type; // Button,Image,Text
			}
			else
			{
				// Standalone action within actionGroup
				if (IsInsideParentType<GridColumnsNode>())
				{
					// Columns in Grid only are rendered as text
					return ActionTypeEnum.Text;
				}
				else
				{
					// In Toolbar or forms are rendered as buttons
					return ActionTypeEnum.Button;
				}
			}
		}
		#endregion  // Code Generation - Private Methods
	}
}

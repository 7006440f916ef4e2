/*
 * Emits generated script text into StringBuilders for a standalone action control: start-up code
 * that sets its caption, image, tooltip and visible or enabled state, plus show, hide,
 * confirm-dialog and permission-check snippets. Initialize first decides, from the event type, the
 * smooth-UX flag, the web form generator and the parent node, whether to emit anything at all. If
 * it does, GenerateActionInitializationCode picks the button, image or text generator from
 * GetEffectiveActionType. Each generator keys its output on GetConditionText and DisableType, and
 * all of them write through gxCondition or the text-block variable.
 */
using System;
using System.Text;
using System.Xml.Serialization;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the control, events, subroutines and variables this node contributes to the
	/// generated form; most templates embed {InternalName}, so the generated names follow the
	/// node's internal name.
	/// </summary>
	[
	ControlDef("ActionControl", ControlType_Enum.Defined, ControlVisibilityType_Enum.External, "{InternalName}"),
	MethodDef("ClickEvent", MethodType_Enum.Base, MethodVisibilityType_Enum.External, "&{InternalName}_Action.Click"),
	VariableDef("Action", VariableVisibilityType_Enum.External, "{InternalName}_Action")
	]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'E_SetRowPosition({InternalName})'")]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Base, MethodVisibilityType_Enum.External, "'E_{InternalName}'")]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Private methods

		/// <summary>
		/// Writes code that shows the conditional confirm dialog; the message variable is copied
		/// into the dialog only under the Default generator, while the Visible = True line is
		/// written for every generator.
		/// </summary>
		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			if (webformNode.WebFormGenerator == WebFormGenerators_Enum.Default)
			{
				sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".ConfirmMessage = &" + webformNode.GetVariableName("ConfirmMessage"));
			}
			sb.AppendLine(webformNode.GetControlName("ConditionalConfirmDialog") + ".Visible = True");
		}

		#endregion

		#region IMethodsGenerator Members
		
		/// <summary>
		/// Generated methods for this node take no parameters, and any user parameters are dropped.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

        /// <summary>
        /// With security enabled, emits the SDT load code and a check of the ActivityList item at
        /// beforeIndex that hides the control when unauthorized, then consumes one index:
        /// beforeIndex 3 checks Item(3) and returns afterIndex 4; otherwise the base class decides.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (HasSecurityEnabled)
            {
                StringBuilder loadSDTBuilder = new StringBuilder();
                loadSDTBuilder.AppendLine(GenerateSecuritySDTLoadCode());
                loadSDT = loadSDTBuilder.ToString();
                StringBuilder checkPermCodeBuilder = new StringBuilder();
                checkPermCodeBuilder.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex));
                checkPermCodeBuilder.AppendLine(this.gxCondition + ".Visible = False");
                checkPermCodeBuilder.AppendLine("EndIf");
                checkPermission = checkPermCodeBuilder.ToString();
                afterIndex = beforeIndex + 1;
                return true;
            }
            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

		#region IInitialize Members
		
		/// <summary>
		/// Runs a series of guards in order and returns an empty string as soon as one matches, so
		/// initialization code is emitted at most once per suitable event.
		/// </summary>
		string IInitialize.Initialize(System.String tabs, Event_Type event_type, System.String partId, System.Int32? index)
		{
			bool hassmoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			// With smooth UX, initialization belongs to Refresh rather than Start; without it,
			// Refresh is skipped.
			if (event_type == Event_Type.Refresh && !hassmoothUX)
				return String.Empty;

			if (event_type == Event_Type.Start && hassmoothUX)
				return String.Empty;

			// Native-generator combo actions live as combo items and get no control
			// initialization.
			if (this.IsComboAction && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Native)
				return string.Empty;

			if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

            // A parent ActionsNode that handles initialization itself emits this code, so
            // repeating it here would duplicate the lines.
            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                return string.Empty;

			GenerateActionInitializationCode(sb);

			return sb.ToString();
		}
		#endregion
		
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// Action types other than Button, Image and Text emit nothing.
			switch (GetEffectiveActionType())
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
			sb.AppendLine(this.gxCondition + ".Visible = True");
		}

		/// <summary>
		/// Under the Native generator, a combo action is hidden by removing its item, keyed by
		/// InternalName, from the parent ActionGroupNode's Combo variable. This relies on the
		/// parent being that node type.
		/// </summary>
		public void HideAction(StringBuilder sb)
		{
			if (IsComboAction && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Native)
			{
				sb.AppendLine("&" + (this.Parent as ActionGroupNode).GetVariableName("Combo") + ".RemoveItem(!\"" + this.InternalName + "\")");
			}
			else
			{
				sb.AppendLine(this.gxCondition + ".Visible = False");
			}
		}

		/// <summary>
		/// With a condition, the Hide disable type toggles Visible and any other type toggles
		/// Enabled. The tooltip is set only in the true branch and cleared in the false one;
		/// without a condition only the tooltip is written.
		/// </summary>
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			string styleAttribute;
			if (!string.IsNullOrEmpty(this.GetConditionText()))
			{
				if (this.DisableType == DisableTypeEnum.Hide)
				{
					styleAttribute = "Visible";
				}
				else
				{
					styleAttribute = "Enabled";
				}

				sb.AppendLine("If (" + this.GetConditionText() + ")");
				sb.AppendLine(this.gxCondition + "." + styleAttribute + " = True");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(this.gxCondition + ".TooltipText = \"" + Tooltip + "\"");
				}
				sb.AppendLine("Else");
				sb.AppendLine(this.gxCondition + "." + styleAttribute + " = False");
				sb.AppendLine(this.gxCondition + ".TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(this.gxCondition + ".TooltipText = \"" + Tooltip + "\"");
				}
			}
		}

		/// <summary>
		/// Text actions are driven through the text-block variable rather than gxCondition.
		/// </summary>
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{

			if (!string.IsNullOrEmpty(this.GetConditionText()))
			{
				// Hide sets the caption and shows the block when the condition holds; otherwise it
				// blanks the caption, hides the block and clears the tooltip.
				if (this.DisableType == DisableTypeEnum.Hide)
				{
					sb.AppendLine("If (" + this.GetConditionText() + ")");
					sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + " = \"" + Caption + "\"");
					sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + ".Visible = True");
					if (!string.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + ".Tooltiptext = \"" + Tooltip + "\"");
					}
					sb.AppendLine("Else");
					sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + " = !\"\"");
					sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + ".Visible = False");
					sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + ".Tooltiptext = \"\"");
					sb.AppendLine("EndIf");
				}
				else if (this.DisableType == DisableTypeEnum.Disable)
				{
					sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + " = \"" + Caption + "\"");
					if (!string.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + ".Tooltiptext = \"" + Tooltip + "\"");
					}
					sb.AppendLine("If (" + this.GetConditionText() + ")");
					sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + ".Enabled = True");
					sb.AppendLine("Else");
					sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + ".Enabled = False");
					sb.AppendLine("EndIf");
				}
				else
				{
					// Any other disable type produces a generated comment line instead of code.
					sb.AppendLine("// Disable type not supported for Text actions");
				}

				// Returning here keeps the unconditional caption code below from being appended
				// after the conditional block.
				return;
			}

			sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + " = \"" + Caption + "\"");

			if (!string.IsNullOrEmpty(Tooltip))
			{
				sb.AppendLine("&" + GetTextBlockName(this.TextBlockContainer) + ".Tooltiptext = \"" + Tooltip + "\"");
			}
		}

		/// <summary>
		/// The style attribute is chosen up front from DisableType, whether or not a condition
		/// exists.
		/// </summary>
		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			var imageName = Image.GetDisplayName(FormDesignerPart.KB);

			string styleAttribute;
			if (this.DisableType == DisableTypeEnum.Hide)
			{
				styleAttribute = "Visible";
			}
			else
			{
				styleAttribute = "Enabled";
			}

			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				sb.AppendLine("If (" + this.GetConditionText() + ")");
				sb.AppendLine(this.gxCondition + ".FromImage(" + imageName + ")");
				sb.AppendLine(this.gxCondition + "." + styleAttribute + " = True");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(this.gxCondition + ".TooltipText = \"" + Tooltip + "\"");
				}
				sb.AppendLine("Else");
				// When no disabled image is configured, the false branch leaves the normal image
				// in place and only flips the attribute.
				if (DisableImage != null)
				{
					sb.AppendLine(this.gxCondition + ".FromImage(" + DisableImage.GetDisplayName(FormDesignerPart.KB) + ")");
				}
				sb.AppendLine(this.gxCondition + "." + styleAttribute + " = False");
				sb.AppendLine(this.gxCondition + ".TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine(this.gxCondition + ".FromImage(" + imageName + ")");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(this.gxCondition + ".TooltipText = \"" + Tooltip + "\"");
				}
			}
		}
		#region protected methods
		/// <summary>
		/// Inside an ActionGroupNode, the configured ActionType is ignored. A group nested in grid
		/// columns yields Text, any other group yields Button, and otherwise ActionType is used as
		/// is.
		/// </summary>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (this.Parent is ActionGroupNode)
			{
				if (this.IsInsideParentType<GridColumnsNode>())
					return ActionTypeEnum.Text;
				else
					return ActionTypeEnum.Button;
			}
			else
				return ActionType;
		}

		#endregion
	}
}

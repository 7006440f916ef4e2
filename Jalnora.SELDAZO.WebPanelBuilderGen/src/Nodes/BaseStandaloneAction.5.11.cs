/*
 * Generates text in the panel's source language for a standalone action node and appends it line
 * by line to a StringBuilder supplied by the caller, using Append_Line. Initialize decides from
 * the event type, the panel kind and the node's placement whether anything should be emitted. If
 * so, GenerateActionInitializationCode picks a button, text or image generator from the effective
 * action type, and each generator writes the caption, image, tooltip and visibility or enabled
 * state under the action's condition. Other members emit the authorization check, show and hide
 * statements, and statements that open the confirm dialog.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Linq;
	using System.Text;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using SELDAZOConstants = Jalnora.SELDAZO.ObjectDesigner.Interop.Constants;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using System.Runtime.CompilerServices;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using static Utilities;

	[ControlDef("ActionControl", ControlType_Enum.LinkButton, ControlVisibilityType_Enum.SharedNoGroup, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.SharedNoGroup, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicWithCode, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicWithCode, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.PublicWithCode, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.PrivateWithCode, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.PrivateWithCode, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Always makes the form's conditional confirm dialog visible. Only when the form's
		/// generator is the enum's default value is the ConfirmMessage variable first assigned to
		/// the dialog's ConfirmMessage.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			if (webformNode.WebFormGenerator == default(WebFormGenerators_Enum))
			{
				Append_Line(sb, webformNode.GetProperty("ConditionalConfirmDialog") + ".ConfirmMessage = &" + webformNode.GetProperty("ConfirmMessage"));
			}

			Append_Line(sb, webformNode.GetProperty("ConditionalConfirmDialog") + ".Visible = True");
		}

		#region IMethodsGenerator Members
		// Method Parameters 
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Returns null for every method definition passed in, whatever its kind.
			return null;
		}

		// Keep User parameters
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returns false for every method definition passed in.
			return false;
		}
		#endregion

		#region IHasSecurity Members

		/// <summary>
		/// When security is enabled, loadSDT receives the generated SDT load code. checkPermission
		/// receives an If block that hides this action when the ActivityList item at beforeIndex is
		/// not authorized. afterIndex is one past beforeIndex, so beforeIndex 3 checks item 3 and
		/// returns 4, and the next secured action uses the next item. Without security, the base
		/// implementation supplies all outputs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(this.GenerateSecuritySDTLoadCode());
				loadSDT = sb.ToString();

				StringBuilder sb2 = new StringBuilder();
				Append_Line(sb2, string.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetProperty("ActivityList"), beforeIndex));
				Append_Line(sb2, this.GetInternalNameReference() + ".Visible = False");
				Append_Line(sb2, @"EndIf");
				checkPermission = sb2.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}

			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
		#endregion

		#region IInitialize Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool isSmoothWebPanel = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			// Refresh is skipped on panels without smooth UX and Start is skipped on smooth ones,
			// so each panel kind initializes in only one of those events.
			if (event_type == Event_Type.Refresh && !isSmoothWebPanel)
				return string.Empty;

			if (event_type == Event_Type.Start && isSmoothWebPanel)
				return string.Empty;

			// Combo actions under the new-generation generator emit nothing here, whatever the
			// event.
			if (this.IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NewGeneration)
				return string.Empty;

			// Actions initialized in the load event emit code only when the event is Load.
			if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			// When the parent ActionsNode handles action initialization itself, nothing is
			// emitted, which avoids writing the same initialization twice.
			if (base.Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
			{
				return string.Empty;
			}

			GenerateActionInitializationCode(sb);

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// Dispatches on the effective type rather than the configured one. Any type other than
			// Button, Text or Image appends nothing.
			ActionTypeEnum effectiveActionType = this.GetEffectiveActionType();
			switch (effectiveActionType)
			{
				case ActionTypeEnum.Button:
					this.GenerateButtonActionInitializationCode(sb);
					break;

				case ActionTypeEnum.Text:
					this.GenerateTextActionInitializationCode(sb);
					break;

				case ActionTypeEnum.Image:
					this.GenerateImageActionInitializationCode(sb);
					break;

				default:
					return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowAction(StringBuilder sb)
		{
			Append_Line(sb, this.GetInternalNameReference() + ".Visible = True");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void HideAction(StringBuilder sb)
		{
			// For combo actions under new-generation forms, hiding removes the item named by this
			// action's Name from the parent group's Combo variable, as in RemoveItem(!"name"),
			// instead of setting Visible.
			bool displayParentComboAction = this.IsComboAction
				&& (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NewGeneration;
			if (displayParentComboAction)
			{
				Append_Line(sb, @"&" + (this.Parent as ActionGroupNode).GetProperty("Combo") + @".RemoveItem(!""" + this.Name() + @""")");
			}
			else
			{
				Append_Line(sb, this.GetInternalNameReference() + ".Visible = False");
			}
		}
		#endregion

		#region Generating initialization code
		/// <summary>
		/// Without a condition, only the tooltip is written, and only if one is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(this.GetConditionText()))
			{
				string visibilityProperty;
				// A Hide disable type toggles Visible, and every other disable type toggles
				// Enabled.
				if (DisableType == BaseStandaloneAction.DisableTypeEnum.Hide)
				{
					visibilityProperty = "Visible";
				}
				else
				{
					visibilityProperty = "Enabled";
				}

				Append_Line(sb, @"If (" + GetConditionText() + @")");
				Append_Line(sb, this.GetInternalNameReference() + @"." + visibilityProperty + @" = True");
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					Append_Line(sb, this.GetInternalNameReference() + @".TooltipText = """ + this.Tooltip + @"""");
				}
				Append_Line(sb, @"Else");
				Append_Line(sb, this.GetInternalNameReference() + @"." + visibilityProperty + @" = False");
				// The false branch always clears the tooltip, even when none was set for the true
				// branch.
				Append_Line(sb, this.GetInternalNameReference() + @".TooltipText = """"");
				Append_Line(sb, "EndIf");
			}
			else if (!string.IsNullOrEmpty(this.Tooltip))
			{
				Append_Line(sb, this.GetInternalNameReference() + @".TooltipText = """ + this.Tooltip + @"""");
			}
		}

		/// <summary>
		/// Text actions are driven through a variable, and the caption is assigned to the variable
		/// itself, for example &amp;name = "Caption". With no condition, the caption and any
		/// tooltip are written unconditionally.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(GetConditionText()))
			{
				Append_Line(sb, @"&" + GetVariableName(InternalName) + @" = """ + Caption + @"""");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					Append_Line(sb, @"&" + GetVariableName(InternalName) + @".Tooltiptext = """ + Tooltip + @"""");
				}
				return;
			}

			switch (DisableType)
			{
				// Under Hide, the true branch sets the caption, shows the control and adds any
				// tooltip. The false branch blanks the caption with !"", hides the control and
				// clears the tooltip.
				case DisableTypeEnum.Hide:
					Append_Line(sb, @"If (" + GetConditionText() + @")");
					Append_Line(sb, @"&" + GetVariableName(InternalName) + @" = """ + Caption + @"""");
					Append_Line(sb, @"&" + GetVariableName(InternalName) + @".Visible = True");
					if (!string.IsNullOrEmpty(Tooltip))
					{
						Append_Line(sb, @"&" + GetVariableName(InternalName) + @".Tooltiptext = """ + Tooltip + @"""");
					}
					Append_Line(sb, @"Else");
					Append_Line(sb, @"&" + GetVariableName(InternalName) + @" = !""""");
					Append_Line(sb, @"&" + GetVariableName(InternalName) + @".Visible = False");
					Append_Line(sb, @"&" + GetVariableName(InternalName) + @".Tooltiptext = """"");
					Append_Line(sb, "EndIf");
					break;
				// Under Disable, the caption and tooltip are set before the If, so only Enabled
				// depends on the condition.
				case DisableTypeEnum.Disable:
					Append_Line(sb, @"&" + GetVariableName(InternalName) + @" = """ + Caption + @"""");
					if (!string.IsNullOrEmpty(Tooltip))
					{
						Append_Line(sb, @"&" + GetVariableName(InternalName) + @".Tooltiptext = """ + Tooltip + @"""");
					}
					Append_Line(sb, @"If (" + GetConditionText() + @")");
					Append_Line(sb, @"&" + GetVariableName(InternalName) + @".Enabled = True");
					Append_Line(sb, @"Else");
					Append_Line(sb, @"&" + GetVariableName(InternalName) + @".Enabled = False");
					Append_Line(sb, "EndIf");
					break;
				default:
					// Any other disable type writes a comment line into the generated code instead
					// of logic.
					Append_Line(sb, @"// Disable type not supported for Text actions");
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			// Both the image and DisableImage references are resolved against the form's KB
			// object.
			string image = Image.ObjectToVariableReference(FormDesignerPart.KBObject);
			string visibilityProperty;
			if (DisableType == BaseStandaloneAction.DisableTypeEnum.Hide)
			{
				visibilityProperty = "Visible";
			}
			else
			{
				visibilityProperty = "Enabled";
			}

			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				Append_Line(sb, @"If (" + GetConditionText() + @")");
				Append_Line(sb, GetInternalNameReference() + @".FromImage(" + image + @")");
				Append_Line(sb, GetInternalNameReference() + @"." + visibilityProperty + @" = True");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					Append_Line(sb, GetInternalNameReference() + @".TooltipText = """ + Tooltip + @"""");
				}
				Append_Line(sb, @"Else");
				// The disabled image is swapped in only when DisableImage is set. Otherwise the
				// false branch emits no FromImage line, and the control keeps its current image.
				if (DisableImage != null)
				{
					string disabled_image = DisableImage.ObjectToVariableReference(FormDesignerPart.KBObject);
					Append_Line(sb, GetInternalNameReference() + @".FromImage(" + disabled_image + @")");
				}
				Append_Line(sb, GetInternalNameReference() + @"." + visibilityProperty + @" = False");
				Append_Line(sb, GetInternalNameReference() + @".TooltipText = """"");
				Append_Line(sb, "EndIf");
			}
			else
			{
				Append_Line(sb, GetInternalNameReference() + @".FromImage(" + image + @")");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					Append_Line(sb, GetInternalNameReference() + @".TooltipText = """ + Tooltip + @"""");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ActionTypeEnum GetEffectiveActionType()
		{
			// Outside an action group, the configured ActionType is used as is. Inside a group,
			// ActionType is ignored: the result is Text under a GridColumnsNode and Button
			// elsewhere.
			if (!(this.Parent is ActionGroupNode))
			{
				return this.ActionType;
			}
			if (!this.IsInsideParentType<GridColumnsNode>())
			{
				return ActionTypeEnum.Button;
			}
			return ActionTypeEnum.Text;
		}
		#endregion
	}
}

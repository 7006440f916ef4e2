/*
 * Produces the generated event code for a standalone action node: its initialization, its security
 * check, and the lines that show or hide it. The class attributes declare the control, events,
 * subroutines and variables, with names built from templates around {InternalName}. Initialize
 * decides from the event type, the smooth-UX setting, the form generator and the parent node
 * whether anything is emitted at all. If it is, GenerateActionInitializationCode picks the
 * action's effective type and hands the shared StringBuilder to the image, button or text writer.
 * Each writer wraps its enable or visible toggles and its tooltip in an If/Else built from
 * Condition.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.FormGenerator;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.No_Save, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize
	{
		/// <summary>
		/// Answers false whatever method definition is passed in.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// With security enabled, loadSDT receives the SDT load code and checkPermission hides the
		/// action when the ActivityList entry at beforeIndex is not authorized. afterIndex moves
		/// one slot forward, so the next action checks the next entry: with beforeIndex 3 this
		/// emits Item(3) and returns afterIndex 4. Without security the base class fills all three
		/// outputs.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sbSDTLoad = new StringBuilder();
				sbSDTLoad.AppendLine(GenerateSecuritySDTLoadCode());
				loadSDT = sbSDTLoad.ToString();
				StringBuilder sbCheckPermission = new StringBuilder();
				sbCheckPermission.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex));
				sbCheckPermission.AppendLine(String.Format("{0}.Visible = False", ComboActionNode.GetActionPath(this)));
				sbCheckPermission.AppendLine("EndIf");
				checkPermission = sbCheckPermission.ToString();
				afterIndex = beforeIndex + 1;

				return true;
			}
			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// Returning an empty string means nothing is emitted for this event. With smooth UX the
		/// code goes into Refresh and not Start; without it the reverse holds. Combo actions under
		/// the MCW generator get no initialization here. Actions initialized in the Load event emit
		/// only for Load. A parent ActionsNode that handles action initialization takes over the
		/// work.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool csr = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			if (event_type == Event_Type.Refresh && !csr)
				return string.Empty;
			if (event_type == Event_Type.Start && csr)
				return string.Empty;

			if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MCW)
				return string.Empty;

			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				return string.Empty;

			this.GenerateActionInitializationCode(sb);

			return sb.ToString();
		}

		/// <summary>
		/// An effective type other than Image, Button or Text appends nothing.
		/// </summary>
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Image: GenerateImageActionInitializationCode(sb); break;
				case ActionTypeEnum.Button: GenerateButtonActionInitializationCode(sb); break;
				case ActionTypeEnum.Text: GenerateTextActionInitializationCode(sb); break;
			}
		}

		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine(String.Format("{0}.Visible = True", ComboActionNode.GetActionPath(this)));
		}

		/// <summary>
		/// Under the MCW generator a combo action is removed by its control name from the enclosing
		/// action group's combo variable. Setting Visible is not used in that case, and ShowAction
		/// has no matching re-add.
		/// </summary>
		public void HideAction(StringBuilder sb)
		{
			if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MCW)
			{
				sb.AppendLine(String.Format("&{0}.RemoveItem(!\"{1}\")", (this.GetFirstAncestorOfType<ActionGroupNode>() as ActionGroupNode).GetVariableName("Combo"), this.ControlName));
			}
			else
				sb.AppendLine(String.Format("{0}.Visible = False", ComboActionNode.GetActionPath(this)));
		}

		#region Api

		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			// DisableType Hide toggles Visible; every other disable type toggles Enabled.
			string enableOrVisible;
			if (DisableType == DisableTypeEnum.Hide)
				enableOrVisible = "Visible";
			else
				enableOrVisible = "Enabled";

			// With a non-empty condition, the true branch sets the toggle and the tooltip, and the
			// Else branch turns the toggle off and clears the tooltip. Without a condition only
			// the tooltip is written, and the toggle is left unchanged.
			if (!string.IsNullOrEmpty(Condition?.ToString()))
			{
				sb.AppendLine("If (" + Condition.GetExpression() + ")");
				sb.AppendLine(ComboActionNode.GetActionPath(this) + "." + enableOrVisible + " = True");
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine(ComboActionNode.GetActionPath(this) + ".TooltipText = \"" + Tooltip + "\"");

				sb.AppendLine("Else");

				sb.AppendLine(ComboActionNode.GetActionPath(this) + "." + enableOrVisible + " = False");
				sb.AppendLine(ComboActionNode.GetActionPath(this) + ".TooltipText = \"\"");

				sb.AppendLine("EndIf");
			}
			else if (!string.IsNullOrEmpty(Tooltip))
				sb.AppendLine(ComboActionNode.GetActionPath(this) + ".TooltipText = \"" + Tooltip + "\"");
		}

		/// <summary>
		/// Text actions are variables, so the caption is assigned to the variable itself rather
		/// than to a control property.
		/// </summary>
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(Condition?.ToString()))
			{
				// Hide also blanks the caption in the Else branch. Disable assigns the caption and
				// tooltip unconditionally and puts only Enabled under the condition. Any other
				// disable type writes a comment line into the generated code instead of logic.
				if (DisableType == DisableTypeEnum.Hide)
				{
					sb.AppendLine("If (" + Condition.GetExpression() + ")");
					sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + " = \"" + Caption + "\"");
					sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + ".Visible = True");
					if (!string.IsNullOrEmpty(Tooltip))
						sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + ".Tooltiptext = \"" + Tooltip + "\"");

					sb.AppendLine("Else");

					sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + " = !\"\"");
					sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + ".Visible = False");
					sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + ".Tooltiptext = \"\"");

					sb.AppendLine("EndIf");
				}
				else if (DisableType == DisableTypeEnum.Disable)
				{
					sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + " = \"" + Caption + "\"");
					if (!string.IsNullOrEmpty(Tooltip))
						sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + ".Tooltiptext = \"" + Tooltip + "\"");

					sb.AppendLine("If (" + Condition.GetExpression() + ")");
					sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + ".Enabled = True");
					sb.AppendLine("Else");
					sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + ".Enabled = False");
					sb.AppendLine("EndIf");
				}
				else
					sb.AppendLine("// Disable type not supported for Text actions");
			}
			else
			{
				sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + " = \"" + Caption + "\"");
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine("&" + this.GetVariableInternalName(ActionVariableName) + ".Tooltiptext = \"" + Tooltip + "\"");
			}
		}

		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			// The image and the disable image are read as strings from the KB object and written
			// directly inside FromImage(...).
			string image = (string)this.Image.Value(FormDesignerPart.KBObject);

			string disableImage = null;
			if (DisableImage != null)
				disableImage = (string)DisableImage.Value(FormDesignerPart.KBObject);

			string enableOrVisible;
			if (DisableType == DisableTypeEnum.Hide)
				enableOrVisible = "Visible";
			else
				enableOrVisible = "Enabled";

			if (!string.IsNullOrEmpty(Condition?.ToString()))
			{
				sb.AppendLine("If (" + Condition.GetExpression() + ")");
				sb.AppendLine("" + ComboActionNode.GetActionPath(this) + ".FromImage(" + image + ")");
				sb.AppendLine(ComboActionNode.GetActionPath(this) + "." + enableOrVisible + " = True");
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine("" + ComboActionNode.GetActionPath(this) + ".TooltipText = \"" + Tooltip + "\"");

				sb.AppendLine("Else");
				// Without a disable image, the Else branch changes only the toggle and the
				// tooltip, so the enabled image stays.
				if (DisableImage != null)
					sb.AppendLine("" + ComboActionNode.GetActionPath(this) + ".FromImage(" + disableImage + ")");

				sb.AppendLine(ComboActionNode.GetActionPath(this) + "." + enableOrVisible + " = False");
				sb.AppendLine(ComboActionNode.GetActionPath(this) + ".TooltipText = \"\"");

				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("" + ComboActionNode.GetActionPath(this) + ".FromImage(" + image + ")");
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendLine("" + ComboActionNode.GetActionPath(this) + ".TooltipText = \"" + Tooltip + "\"");
			}
		}

		/// <summary>
		/// Inside an ActionGroupNode the configured ActionType is ignored. The action becomes Text
		/// when it is also inside a GridColumnsNode and Button otherwise, so an Image action in a
		/// group is generated as a button. Outside a group the configured ActionType is used
		/// unchanged.
		/// </summary>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if(!(this.GetFirstAncestorOfType<ActionGroupNode>() is ActionGroupNode)) return this.ActionType;
			else
			{
				if(this.IsInsideParentType<GridColumnsNode>()) return ActionTypeEnum.Text;
				return ActionTypeEnum.Button;
			}
		}

		#endregion
	}
}

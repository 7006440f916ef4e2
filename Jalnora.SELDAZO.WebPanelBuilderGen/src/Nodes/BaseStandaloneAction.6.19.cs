/*
 * Builds the generated source lines for an action node in a web form designer, using the control,
 * variable and method templates declared by the attributes. Initialize first decides, from the
 * event type and the form settings, whether this action emits initialization code at all. If it
 * does, GenerateActionInitializationCode picks the button, image or text generator from the
 * effective action type. Each generator appends lines to the caller's StringBuilder.
 * GetSecurityCode adds an authorization check against one indexed item of the form's activity
 * list, and ShowAction and HideAction emit the matching visibility statements.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Designer;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects.TransactionGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Every template here contains {InternalName}, so each action node gets its own control,
	/// variable, event and subroutine names.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{

		#region Private Methods

		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			// Only the GAM generator copies the confirm message into the dialog first; for every
			// generator the dialog is then made visible.
			if (webformNode.WebFormGenerator == WebFormGenerators_Enum.GAM)
				sb.AppendLine(string.Format("{0}.ConfirmMessage = &{1}", webformNode.GetCodeName("ConditionalConfirmDialog"), webformNode.GetCodeName("ConfirmMessage")));

			sb.AppendLine(string.Format("{0}.Visible = True", webformNode.GetCodeName("ConditionalConfirmDialog")));
		}

		#endregion

		#region IMethodsGeneratorImplementation

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No method declared by this class's attributes gets generated parameters.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returning false means no method here keeps parameters written by the user.
			return false;
		}

		#endregion

		#region ISecurable Interface

		/// <summary>
		/// Each secured action uses one activity list slot and passes on the next index. For
		/// example, beforeIndex 3 emits a check of Item(3), hides this control if that item is not
		/// authorized, and sets afterIndex to 4. The order of these calls across actions therefore
		/// decides which item each action checks.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.HasSecurityEnabled)
			{
				StringBuilder sb1 = new StringBuilder();
				StringBuilder sb2 = new StringBuilder();
				sb2.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", ((WebFormNode)this.FormDesignerPart.RootElement).GetCodeName("ActivityList"), beforeIndex));
				// The loading code goes into loadSDT, separate from the check code, so the caller
				// can place the two parts in different spots.
				sb1.Append(GenerateSecuritySDTLoadCode());
				sb2.AppendLine(this.GetCodeName() + ".Visible = False");
				sb2.AppendLine("EndIf");

				loadSDT = sb1.ToString();
				checkPermission = sb2.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			else
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		#endregion

		#region IInitialize Interface. Initialize() method

		/// <summary>
		/// Returns an empty string whenever another event or node handles the initialization. With
		/// smooth UX the code runs in Refresh and not in Start; without it, the reverse.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !hasSmoothUX)
			{
				return string.Empty;
			}
			if (event_type == Event_Type.Start && hasSmoothUX)
			{
				return string.Empty;
			}
			// Under the Abstract generator a combo action is an item of its group's combo rather
			// than its own control, so there is nothing to initialize.
			if (this.IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				return string.Empty;
			}
			// Actions initialized in the Load event emit code only when event_type is Load.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;
			// A parent ActionsNode that handles initialization emits this code itself, so emitting
			// it here as well would duplicate it.
			if (this.Parent is ActionsNode &&
				((ActionsNode)this.Parent).HandlesActionInitialization)
				return string.Empty;
			GenerateActionInitializationCode(sb);
			return sb.ToString();
		}

		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// Any action type other than Button, Image or Text appends nothing.
			switch (this.GetEffectiveActionType())
			{
				case ActionTypeEnum.Button:
					{
						GenerateButtonActionInitializationCode(sb);
						return;
					}
				case ActionTypeEnum.Image:
					{
						GenerateImageActionInitializationCode(sb);
						return;
					}
				case ActionTypeEnum.Text:
					{
						GenerateTextActionInitializationCode(sb);
						return;
					}
			}
		}

		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine(this.GetCodeName() + ".Visible = True");
		}

		public void HideAction(StringBuilder sb)
		{
			// For a combo action under the Abstract generator, the action is removed from the
			// parent group's combo by its internal name instead of being hidden. This branch
			// expects Parent to be an ActionGroupNode.
			if (this.IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
				sb.AppendLine("&" + (this.Parent as ActionGroupNode).GetCodeName("Combo") + @".RemoveItem(!""" + this.InternalName + @""")");
			else
				sb.AppendLine(this.GetCodeName() + ".Visible = False");
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// DisableType Hide switches the Visible property; every other disable type switches
		/// Enabled. Without a non-empty Condition, only the tooltip, if any, is emitted.
		/// </summary>
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				string propertyName = this.DisableType == BaseStandaloneAction.DisableTypeEnum.Hide ?
					"Visible" :
					"Enabled";
				sb.AppendLine("If (" + this.Condition.GetCodeConditionExpression() + ")");
				sb.AppendLine(this.GetCodeName() + string.Format(".{0} = True", propertyName));
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.AppendLine(this.GetCodeName() + ".TooltipText = \"" + this.Tooltip + "\"");
				sb.AppendLine("Else");
				sb.AppendLine(this.GetCodeName() + string.Format(".{0} = False", propertyName));
				// The else branch clears the tooltip so that a disabled or hidden action shows no
				// hint.
				sb.AppendLine(this.GetCodeName() + ".TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else if (!string.IsNullOrEmpty(this.Tooltip))
				sb.AppendLine(this.GetCodeName() + ".TooltipText = \"" + this.Tooltip + "\"");
		}

		/// <summary>
		/// Text actions work on their text variable rather than on the control. Hide sets the
		/// caption and shows the variable when the condition holds, and otherwise blanks and hides
		/// it.
		/// </summary>
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				if (this.DisableType == BaseStandaloneAction.DisableTypeEnum.Hide)
				{
					sb.AppendLine("If (" + this.Condition.GetCodeConditionExpression() + ")");
					sb.AppendLine("&" + this.GetCodeName("TextVariableName") + " = \"" + this.Caption + "\"");
					sb.AppendLine("&" + this.GetCodeName("TextVariableName") + ".Visible = True");
					if (!string.IsNullOrEmpty(this.Tooltip))
						sb.AppendLine("&" + this.GetCodeName("TextVariableName") + ".Tooltiptext = \"" + this.Tooltip + "\"");
					sb.AppendLine("Else");
					sb.AppendLine("&" + this.GetCodeName("TextVariableName") + " = !\"\"");
					sb.AppendLine("&" + this.GetCodeName("TextVariableName") + ".Visible = False");
					sb.AppendLine(string.Format("&{0}.Tooltiptext = \"\"", this.GetCodeName("TextVariableName")));
					sb.AppendLine("EndIf");
				}
				else if (this.DisableType == BaseStandaloneAction.DisableTypeEnum.Disable)
				{
					sb.AppendLine("&" + this.GetCodeName("TextVariableName") + " = \"" + this.Caption + "\"");
					if (!string.IsNullOrEmpty(this.Tooltip))
						sb.AppendLine("&" + this.GetCodeName("TextVariableName") + ".Tooltiptext = \"" + this.Tooltip + "\"");
					sb.AppendLine("If (" + this.Condition.GetCodeConditionExpression() + ")");
					sb.AppendLine("&" + this.GetCodeName("TextVariableName") + ".Enabled = True");
					sb.AppendLine("Else");
					sb.AppendLine("&" + this.GetCodeName("TextVariableName") + ".Enabled = False");
					sb.AppendLine("EndIf");
				}
				else
					sb.AppendLine("// Disable type not supported for Text actions");
			}
			else
			{
				sb.AppendLine("&" + this.GetCodeName("TextVariableName") + " = \"" + this.Caption + "\"");
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.AppendLine("&" + this.GetCodeName("TextVariableName") + ".Tooltiptext = \"" + this.Tooltip + "\"");
			}
		}

		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			// The image reference is resolved before the condition check because both branches use
			// it.
			string image = this.Image.ToKbObject((ObjectDesigner.Parts.WebForm.WebFormDesignerPart)this.FormDesignerPart).ToString();
			string prop = this.DisableType == BaseStandaloneAction.DisableTypeEnum.Hide ?
				"Visible" :
				"Enabled";
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendLine("If (" + this.Condition.GetCodeConditionExpression() + ")");
				sb.AppendLine(this.GetCodeName() + ".FromImage(" + image + ")");
				sb.AppendLine(this.GetCodeName() + string.Format(".{0} = True", prop));
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.AppendLine(this.GetCodeName() + ".TooltipText = \"" + this.Tooltip + "\"");
				sb.AppendLine("Else");
				// Without a DisableImage, the else branch leaves the control showing the normal
				// image.
				if (this.DisableImage != null)
					sb.AppendLine(this.GetCodeName() + ".FromImage(" + this.DisableImage.ToKbObject((ObjectDesigner.Parts.WebForm.WebFormDesignerPart)this.FormDesignerPart).ToString() + ")");
				sb.AppendLine(this.GetCodeName() + string.Format(".{0} = False", prop));
				sb.AppendLine(this.GetCodeName() + ".TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine(this.GetCodeName() + ".FromImage(" + image + ")");
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.AppendLine(this.GetCodeName() + ".TooltipText = \"" + this.Tooltip + "\"");
			}
		}

		/// <summary>
		/// Inside an ActionGroupNode the configured ActionType is overridden: the action becomes
		/// Text inside grid columns and Button everywhere else. Outside a group, the base
		/// ActionType applies.
		/// </summary>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (this.Parent is ActionGroupNode)
			{
				if (!this.IsInsideParentType<GridColumnsNode>())
					return ActionTypeEnum.Button;
				else
					return ActionTypeEnum.Text;
			}
			else
				return base.ActionType;
		}

		#endregion
	}
}

/*
 * Generates script text for a standalone web panel action: a security check that hides it when the
 * user is not authorized, its initialization in the panel's events, and statements that show or
 * hide it. Initialize first decides whether the current event is the right place to emit anything,
 * then GenerateActionInitializationCode dispatches on the effective action type to a text, button
 * or image generator. Each generator appends lines to a StringBuilder supplied by the caller, and
 * wraps the visibility or enabled state in an If/Else/EndIf block when a Condition is set. Actions
 * inside an action group use a type derived from their placement instead of their configured
 * ActionType.
 */
using System;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Framework.UI.Design;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.SELDAZOClassContainer;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.GXplorer.Common;
using System.Text;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Aspx, ControlVisibilityType_Enum.Both, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Webpage, MethodVisibilityType_Enum.Webpage, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Webpage, MethodVisibilityType_Enum.Webpage, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Action, MethodVisibilityType_Enum.Both, "'E_{InternalName}'", true), VariableDef("Action", VariableVisibilityType_Enum.Both, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.Both, "&{InternalName}_Action.Click", true), VariableDef("Activity")]
	[MethodDef("SetRowPosition", MethodType_Enum.Webpage, MethodVisibilityType_Enum.Both, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns the action security code.
		/// </summary>
		/// <param name="beforeIndex">Index of the insert point (to know which activity is the following to insert the code between).</param>
		/// <param name="loadSDT">Code to load the SDT.</param>
		/// <param name="checkPermission">Code to check the permission.</param>
		/// <param name="afterIndex">Index where to insert the code checking the permission. Normally is beforeIndex or beforeIndex+1.</param>
		/// <returns>True if this activity uses security, false otherwise.</returns>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sbLoad = new StringBuilder(), sbCheck = new StringBuilder();
				// The permission check is placed one activity after the insert point, so it runs
				// after the activity it guards.
				afterIndex = beforeIndex + 1;

				//there's no way to relate the navigation to the panel to hide the action, as normally there's an insert between
				//the before action and the actual navigation to validate the authorization
				sbLoad.Append(GenerateSecuritySDTLoadCode());
				// Reads the IsAuthorized flag of the activity at beforeIndex in the root form's
				// activities list variable. For example, beforeIndex 3 yields "If not
				// &List.Item(3).IsAuthorized", where List stands for that variable's name.
				sbCheck.AppendLine($"If not &{(this.FormDesignerPart.RootElement as WebFormNode)?.ActivitiesListVariable}.Item({beforeIndex}).IsAuthorized");
				sbCheck.AppendLine($"{this.GetActionNode().Name}.Visible = False");
				sbCheck.AppendLine("EndIf");

				loadSDT = sbLoad.ToString();
				checkPermission = sbCheck.ToString();
				return true;
			}
			// When security is disabled, the base class supplies the outputs and the return value.
			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// The root element must be a WebFormNode, because the result of the cast is
			// dereferenced directly.
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			// With smooth UX off, Refresh is skipped; with it on, Start is skipped. For example,
			// hasSmoothUX false and a Refresh event return an empty string.
			if ((event_type == Event_Type.Refresh && !hasSmoothUX) ||
				(event_type == Event_Type.Start && hasSmoothUX))
			{
				//Only initialize the action in the standard Refresh event or cat Load
				return string.Empty;
			}

			if (IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NetFactory)
			{
				//Combo actions are not generated in NF, we must not initialize them
				return string.Empty;
			}

			// The checks run in order, so an action flagged for load initialization emits code
			// only when the event is Load.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				//Initialize in Load event when needed
				return string.Empty;
			}

			// An enclosing ActionsNode that handles action initialization emits this code itself,
			// which stops it from being generated twice.
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
			{
				//let action group do it
				return string.Empty;
			}

			GenerateActionInitializationCode(sb);
			return sb.ToString();
		}

		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// Any other action type appends nothing.
			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Image:
					GenerateImageActionInitializationCode(sb);
					break;
			}
		}

		/// <summary>
		/// Generates the action code to show it
		/// </summary>
		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine($"{this.GetActionNode().Name}.Visible = True");
		}

		/// <summary>
		/// Generates the action code to hide it
		/// </summary>
		public void HideAction(StringBuilder sb)
		{
			// A combo action under NetFactory has no generated control to hide, so it is removed
			// from its group's component by name instead. Its parent must be an ActionGroupNode.
			if (IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NetFactory)
			{
				sb.AppendLine($"&{((this.GetParentNode() as ActionGroupNode).ComponentName)}.RemoveItem(!\"{this.Name}\")");
				return;
			}
			else
			{
				sb.AppendLine($"{this.GetActionNode().Name}.Visible = False");
			}
		}		

		#region Private

		void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			string propEnabled;

			// The Hide disable type toggles Visible; every other disable type toggles Enabled.
			if (DisableType == DisableTypeEnum.Hide)
			{
				propEnabled = "Visible";
			}
			else
			{
				propEnabled = "Enabled";
			}


			// With a Condition, the false branch also clears the tooltip. Without one, no Visible
			// or Enabled line is emitted, only the tooltip.
			if (Condition != null)
			{
				sb.AppendLine($"If ({Condition.ToCSharp()})");
				sb.AppendLine($"{this.GetActionNode().Name}.{propEnabled} = True");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"{this.GetActionNode().Name}.TooltipText = \"{Tooltip}\"");
				}
				sb.AppendLine("Else");
				sb.AppendLine($"{this.GetActionNode().Name}.{propEnabled} = False");
				sb.AppendLine($"{this.GetActionNode().Name}.TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"{this.GetActionNode().Name}.TooltipText = \"{Tooltip}\"");
				}
			}

		}

		/// <summary>
		/// Text actions are driven through a UI variable (the &amp; prefix): the caption is its
		/// value, and visibility, enabled state and tooltip are its properties.
		/// </summary>
		void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (Condition != null)
			{
				switch (DisableType)
				{
					// Under Hide, the caption is set only when the condition holds; otherwise it
					// is blanked along with visibility and tooltip.
					case DisableTypeEnum.Hide:
						sb.AppendLine($"If ({Condition.ToCSharp()})");
						sb.AppendLine($"&{GetUIControlName()} = \"{Caption}\"");
						sb.AppendLine($"&{GetUIControlName()}.Visible = True");
						if (!string.IsNullOrEmpty(Tooltip))
						{
							sb.AppendLine($"&{GetUIControlName()}.Tooltiptext = \"{Tooltip}\"");
						}
						sb.AppendLine("Else");
						sb.AppendLine($"&{GetUIControlName()} = !\"\"");
						sb.AppendLine($"&{GetUIControlName()}.Visible = False");
						sb.AppendLine($"&{GetUIControlName()}.Tooltiptext = \"\"");
						sb.AppendLine("EndIf");
						break;
					// Under Disable, the caption and tooltip are set unconditionally and only
					// Enabled depends on the condition.
					case DisableTypeEnum.Disable:
						sb.AppendLine($"&{GetUIControlName()} = \"{Caption}\"");
						if (!string.IsNullOrEmpty(Tooltip))
						{
							sb.AppendLine($"&{GetUIControlName()}.Tooltiptext = \"{Tooltip}\"");
						}
						sb.AppendLine($"If ({Condition.ToCSharp()})");
						sb.AppendLine($"&{GetUIControlName()}.Enabled = True");
						sb.AppendLine("Else");
						sb.AppendLine($"&{GetUIControlName()}.Enabled = False");
						sb.AppendLine("EndIf");
						break;
					default:
						// Other disable types write a comment line into the generated code instead
						// of failing.
						sb.AppendLine("// Disable type not supported for Text actions");
						break;
				}
			}
			else
			{
				sb.AppendLine($"&{GetUIControlName()} = \"{Caption}\"");

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"&{GetUIControlName()}.Tooltiptext = \"{Tooltip}\"");
				}
			}
		}

		void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			string str, propEnabled;

			// The Image property is turned into an assignment expression relative to the root
			// element and is used as a string in FromImage.
			str = (string)DesignerFieldDescriptor.GetAssignmentValue(Image, this.FormDesignerPart.RootElement);

			if (DisableType == DisableTypeEnum.Hide)
			{
				propEnabled = "Visible";
			}
			else
			{
				propEnabled = "Enabled";
			}

			if (Condition != null)
			{
				sb.AppendLine($"If ({Condition.ToCSharp()})");
				sb.AppendLine($"{this.GetActionNode().Name}.FromImage({str})");
				sb.AppendLine($"{this.GetActionNode().Name}.{propEnabled} = True");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"{this.GetActionNode().Name}.TooltipText = \"{Tooltip}\"");
				}
				sb.AppendLine("Else");
				// The disabled image is swapped in only when one is set; otherwise the enabled
				// image stays in place.
				if (DisableImage != null)
				{
					string strDisableImage = (string)DesignerFieldDescriptor.GetAssignmentValue(DisableImage, this.FormDesignerPart.RootElement);
					sb.AppendLine($"{this.GetActionNode().Name}.FromImage({strDisableImage})");
				}
				sb.AppendLine($"{this.GetActionNode().Name}.{propEnabled} = False");
				sb.AppendLine($"{this.GetActionNode().Name}.TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine($"{this.GetActionNode().Name}.FromImage({str})");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"{this.GetActionNode().Name}.TooltipText = \"{Tooltip}\"");
				}
			}
		}

		protected ActionTypeEnum GetEffectiveActionType()
		{
			// Inside an action group, the configured ActionType is ignored. An action outside grid
			// columns is a Button, and one inside a GridColumnsNode is Text.
			if (this.GetParentNode() is ActionGroupNode)
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					return ActionTypeEnum.Button;
				}
				return ActionTypeEnum.Text;
			}
			else
			{
				return ActionType;
			}
		}
		#endregion
	}
}

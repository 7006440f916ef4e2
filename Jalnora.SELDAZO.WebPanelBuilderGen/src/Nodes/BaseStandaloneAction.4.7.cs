/*
 * Generates source text for a standalone action node in a form designer by appending statements to
 * a StringBuilder. The class attributes declare the variables, routines, events and button control
 * the node contributes. DoUserEvent writes the action's event body: it picks activity-log code
 * from the row selection of any enclosing grid, then calls the user routine.
 * IInitialize.Initialize decides per event type whether initialization is emitted, and
 * GenerateActionInitializationCode hands off to a text, image or button variant chosen by
 * GetEffectiveActionType. GetSecurityCode and HideAction emit code that hides the control.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Support;
using Artech.Genexus.Common;
using LanviRa.FormDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Support;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FormsLayout;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region VariablesDef

	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]

	#endregion

	#region Methods Def

	[MethodDef("ClickEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.None, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'")]
	[MethodDef("Event", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.None, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
	[MethodDef("SetRowPosition", MethodType_Enum.Routine, MethodVisibilityType_Enum.None, "'E_SetRowPosition({InternalName})'", true)]

	#endregion

	#region ControlDef

	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.None, "{InternalName}", true)]

	#endregion


	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Inside an ActionGroupNode the configured ActionType is ignored: the result is Text when
		/// the node sits anywhere under a GridColumnsNode and Button otherwise, so Image only comes
		/// from ActionType outside a group.
		/// </summary>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (this.Parent is ActionGroupNode)
				return this.IsInsideParentType<GridColumnsNode>() ? ActionTypeEnum.Text : ActionTypeEnum.Button;
			else
				return this.ActionType;
		}

		/// <summary>
		/// Log code depends on whether the action lives in a grid and on its row selection, but
		/// every branch ends with the same Do call to the user routine.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode container = GetContainerGrid(this);
			// keyLog is only handed on in the None and Single branches; the other paths never read
			// it.
			LanviRa.Utils.ActivityLog.GridKey keyLog = new LanviRa.Utils.ActivityLog.GridKey();

			// GetContainerGrid returning null means no enclosing grid, so the plain DoCommand call
			// below is used.
			if (container != null)
			{
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, container, keyLog);
						break;
					// The log statements are placed between the grid's generated row-get and
					// row-set code.
					case RowSelectionEnum.Single:
						container.GenerateSingleSelectRowGetCodes(sb);
						LogActionAccess(sb, container, keyLog);
						container.GenerateSingleSelectRowSetCodes(sb);
						break;
					// Multiple selection emits log code only when the activity log is Required;
					// for any other value nothing is logged and only the Do call follows.
					case RowSelectionEnum.Multiple:
						if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Required)
						{
							ActivityLog.AddProperty(ActivityLogDefaultItems, this.InternalName, GetGenerateScopesItem().SelectedRows, null, sb);
							container.GenerateMultipleSelectionLoopStart(sb);

							// Inside the generated selection loop, each grid item that yields both
							// key log data and a log expression adds one log command, so items
							// lacking either are skipped silently.
							foreach (IGridItem gridItem in container.GridItems)
							{
								string attributeName, eventName;
								if (GetGridKeyItemLogData(gridItem, out attributeName, out eventName))
								{
									if (LanviRa.Utils.ActivityLog.GetExpressionToLog((ITypedObject)gridItem.TypedObject, attributeName, eventName, out var logData))
									{
										WriteLogActivityCommand(logData.Item1, logData.Item2, sb);
									}
								}
							}

							ActivityLog.AddItems(ActivityLogItems, sb);
							container.GenerateMultipleSelectionLoopEnd(sb);
							// DoCommand sits after the loop end, so the log command is emitted
							// once for all selected rows rather than once per row.
							ActivityLog.DoCommand(GetGenerateScopesItem().LogKey, ActivityLogClass, sb);
						}
						break;
					// An unknown selection mode warns and then falls back to the same DoCommand
					// call used when there is no grid.
					default:
						Support.Parts.Logger.PostWarning("Unhandled Row Selection mode in grid " + container.FullName + ".");
						ActivityLog.DoCommand(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.InternalName, GetGenerateScopesItem().LogMessage, sb);
						break;
				}
			}
			else
			{
				ActivityLog.DoCommand(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.InternalName, GetGenerateScopesItem().LogMessage, sb);
			}

			sb.AppendLine("Do " + MethodsDefHandler.GetMethodName(this, "UserSub"));
		}

		/// <summary>
		/// The HTML generator also copies the ConfirmMessage variable into the dialog before
		/// showing it; other generators only set Visible.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			if (webformNode.WebFormGenerator == WebFormGenerators_Enum.HTML)
			{
				sb.AppendLine(ControlsDefHandler.GetControlName(webformNode, "ConditionalConfirmDialog") + ".ConfirmMessage = &" + VariablesDefHandler.GetVariableName(webformNode, "ConfirmMessage"));
			}

			sb.AppendLine(ControlsDefHandler.GetControlName(webformNode, "ConditionalConfirmDialog") + ".Visible = True");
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
		/// beforeIndex is this action's slot in the ActivityList variable. For example, beforeIndex
		/// 3 emits a check on Item(3) that hides the control when not authorized, and afterIndex
		/// returns 4 for the next node.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.HasSecurityEnabled)
			{
				StringBuilder sbL = new StringBuilder();
				StringBuilder sbP = new StringBuilder();

				sbP.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", VariablesDefHandler.GetVariableName(this.FormDesignerPart.RootElement, "ActivityList"), beforeIndex));
				sbP.AppendLine(this.ControlAsPart.FullKey + ".Visible = False");
				sbP.AppendLine("EndIf");

				// The load code comes from GenerateSecuritySDTLoadCode and is returned apart from
				// the permission check.
				sbL.Append(GenerateSecuritySDTLoadCode());

				loadSDT = sbL.ToString();
				checkPermission = sbP.ToString();

				afterIndex = beforeIndex + 1;

				return true;
			}
			else
			{
				// Without security enabled, the base class decides what, if anything, to emit.
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		/// <summary>
		/// The checks run in order and any match returns an empty string. With SmoothUX,
		/// initialization happens on Refresh rather than Start, and without it the reverse; Windows
		/// combo actions, actions initialized in Load, and parents that initialize their own
		/// actions are also filtered out.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool isSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			// Ignore Refresh event when SmoothUX is false
			if (event_type == Event_Type.Refresh && !isSmoothUX)
			{
				return String.Empty;
			}

			// Ignore Start event when SmoothUX is true
			if (event_type == Event_Type.Start && isSmoothUX)
			{
				return String.Empty;
			}

			if (IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WINDOWS)
			{
				return String.Empty;
			}

			// An action flagged for Load initialization emits nothing for Start or Refresh, even
			// when the SmoothUX checks above let them through.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return String.Empty;
			}

			if (Parent is ActionsNode actionsNode)
				if (actionsNode.HandlesActionInitialization)
					return String.Empty;		//Initialization has already been handled.

			StringBuilder sb = new StringBuilder();

			this.GenerateActionInitializationCode(sb);
			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// No case handles other action types, so they add nothing to sb.
			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Image:
					GenerateImageActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(sb);
					break;
			}

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine(this.ControlAsPart.FullKey + ".Visible = True");
		}

		/// <summary>
		/// In a Windows combo the action is an item in the parent group's Combo variable, so it is
		/// removed by internal name; Parent is assumed to be an ActionGroupNode here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void HideAction(StringBuilder sb)
		{
			if (IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WINDOWS)
			{
				sb.AppendLine("&" + VariablesDefHandler.GetVariableName(Parent as ActionGroupNode, "Combo") + ".RemoveItem(!\"" + this.InternalName + "\")");
			}
			else
			{
				sb.AppendLine(this.ControlAsPart.FullKey + ".Visible = False");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			// DisableType Hide toggles Visible and any other value toggles Enabled. With condition
			// C and Hide, the output is If (C), control.Visible = True, an optional tooltip, Else,
			// control.Visible = False, the tooltip cleared, EndIf.
			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				string property;
				switch (DisableType)
				{
					case DisableTypeEnum.Hide:
						property = "Visible";
						break;
					default:
						property = "Enabled";
						break;

				}

				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendFormat("{0}.{1} = True", this.ControlAsPart.FullKey, property);
				sb.AppendLine();
				if (!string.IsNullOrEmpty(Tooltip))
				{
					// Tooltip and Caption are placed between quotes as they stand, without
					// escaping.
					sb.AppendFormat("{0}.TooltipText = \"{1}\"", this.ControlAsPart.FullKey, Tooltip);
					sb.AppendLine();
				}

				sb.AppendLine("Else");

				sb.AppendFormat("{0}.{1} = False", this.ControlAsPart.FullKey, property);
				sb.AppendLine();
				sb.AppendFormat("{0}.TooltipText = \"\"", this.ControlAsPart.FullKey);
				sb.AppendLine();
				sb.AppendLine("EndIf");
			}
			else if (!string.IsNullOrEmpty(Tooltip))
			{
				sb.AppendFormat("{0}.TooltipText = \"{1}\"", this.ControlAsPart.FullKey, Tooltip);
				sb.AppendLine();
			}
		}

		/// <summary>
		/// Text actions are variables, hence the &amp; prefix, and the caption is assigned as the
		/// variable's value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				switch (DisableType)
				{
					case DisableTypeEnum.Hide:
						// With Hide, the caption is set only when the condition holds; the Else
						// branch blanks the value, hides it and clears the tooltip.
						sb.AppendLine("If (" + GetConditionText() + ")");

						sb.AppendFormat("&{0} = \"{1}\"", this.ControlAsPart.FullKey, this.Caption);
						sb.AppendLine();

						sb.AppendFormat("&{0}.Visible = True", this.ControlAsPart.FullKey);
						sb.AppendLine();

						if (!string.IsNullOrEmpty(Tooltip))
						{
							sb.AppendFormat("&{0}.Tooltiptext = \"{1}\"", this.ControlAsPart.FullKey, Tooltip);
							sb.AppendLine();
						}

						sb.AppendLine("Else");
						sb.AppendLine("&" + this.ControlAsPart.FullKey + " = !\"\"");
						sb.AppendFormat("&{0}.Visible = False", this.ControlAsPart.FullKey);
						sb.AppendLine();
						sb.AppendFormat("&{0}.Tooltiptext = \"\"", this.ControlAsPart.FullKey);
						sb.AppendLine();
						sb.AppendLine("EndIf");

						break;

					// With Disable, caption and tooltip are set unconditionally and only Enabled
					// follows the condition.
					case DisableTypeEnum.Disable:
						sb.AppendFormat("&{0} = \"{1}\"", this.ControlAsPart.FullKey, this.Caption);
						sb.AppendLine();

						if (!string.IsNullOrEmpty(Tooltip))
						{
							sb.AppendFormat("&{0}.Tooltiptext = \"{1}\"", this.ControlAsPart.FullKey, Tooltip);
							sb.AppendLine();
						}

						sb.AppendLine("If (" + GetConditionText() + ")");
						sb.AppendFormat("&{0}.Enabled = True", this.ControlAsPart.FullKey);
						sb.AppendLine();
						sb.AppendLine("Else");
						sb.AppendFormat("&{0}.Enabled = False", this.ControlAsPart.FullKey);
						sb.AppendLine();
						sb.AppendLine("EndIf");

						break;

					default:
						// Any other disable type writes only this comment into the generated code,
						// so no caption is assigned.
						sb.AppendLine("// Disable type not supported for Text actions");
						break;
				}
			}
			else
			{
				sb.AppendFormat("&{0} = \"{1}\"", this.ControlAsPart.FullKey, this.Caption);
				sb.AppendLine();

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("&{0}.Tooltiptext = \"{1}\"", this.ControlAsPart.FullKey, Tooltip);
					sb.AppendLine();
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			// The image is localized against the designer part's KB object before its name is
			// written into FromImage.
			string image = (string)Image.ApplyLocalization(this.FormDesignerPart.KBObject);

			string property;
			switch (DisableType)
			{
				case DisableTypeEnum.Hide:
					property = "Visible";
					break;
				default:
					property = "Enabled";
					break;
			}


			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendFormat("{0}.FromImage({1})", this.ControlAsPart.FullKey, image);
				sb.AppendLine();

				sb.AppendFormat("{0}.{1} = True", this.ControlAsPart.FullKey, property);
				sb.AppendLine();

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("{0}.TooltipText = \"{1}\"", this.ControlAsPart.FullKey, Tooltip);
					sb.AppendLine();
				}

				sb.AppendLine("Else");

				// When a DisableImage exists, the false branch swaps it in before disabling or
				// hiding; otherwise the enabled image stays.
				if (DisableImage != null)
				{
					sb.AppendFormat("{0}.FromImage({1})", this.ControlAsPart.FullKey, (string)DisableImage.ApplyLocalization(this.FormDesignerPart.KBObject));
					sb.AppendLine();
				}

				sb.AppendFormat("{0}.{1} = False", this.ControlAsPart.FullKey, property);
				sb.AppendLine();

				sb.AppendFormat("{0}.TooltipText = \"\"", this.ControlAsPart.FullKey);
				sb.AppendLine();

				sb.AppendLine("EndIf");

			}
			else
			{
				// Without a condition, the chosen property is never written, so visibility and
				// enabled state are left as they were.
				sb.AppendFormat("{0}.FromImage({1})", this.ControlAsPart.FullKey, image);
				sb.AppendLine();

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("{0}.TooltipText = \"{1}\"", this.ControlAsPart.FullKey, Tooltip);
					sb.AppendLine();
				}
			}
		}

	}
}

/*
 * Emits lines of generated event code for one standalone action node: an authorization check that
 * hides the action, initialization statements, show and hide statements, and the body of the
 * action's user event. IInitialize.Initialize first decides, from the event type, the form's
 * generator and the parent node, whether this node writes initialization at all. Only then does it
 * call GenerateActionInitializationCode, which picks the text, image or button writer from the
 * effective action type. Every writer appends to a StringBuilder owned by the caller, so the
 * output follows the order of the calls.
 */
using System;
using System.Text;
using System.Linq;
using System.Diagnostics;

using System.ComponentModel.Design;

using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.UI;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.DataList;
using Jalnora.Common.Properties.Parameters;
using Jalnora.Udm.Framework;

using Jalnora.Genexus.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Properties;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common.BuildGenerationSecurity;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Helpers;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The templates fill in {InternalName}. For an internal name of Save, the action variable
	/// becomes Save_Action, the click method becomes &amp;Save_Action.Click and the event becomes
	/// 'E_Save'.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "{InternalName}", true)
	, VariableDef("Activity")
	, VariableDef("Action", VariableVisibilityType_Enum.Visible, "{InternalName}_Action", true)
	, MethodDef("ClickEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Visible, "&{InternalName}_Action.Click", true)
	, MethodDef("ConfirmNo", MethodType_Enum.OtherCommand, MethodVisibilityType_Enum.Hidden, "'U_ConfirmNo({InternalName})'", false)
	, MethodDef("Event", MethodType_Enum.Sub, MethodVisibilityType_Enum.Visible, "'E_{InternalName}'", true)
	, MethodDef("SetRowPosition", MethodType_Enum.OtherCommand, MethodVisibilityType_Enum.Visible, "'E_SetRowPosition({InternalName})'", true)
	, MethodDef("UserSub", MethodType_Enum.OtherCommand, MethodVisibilityType_Enum.Hidden, "'U_{InternalName}'", false)
	]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// With security on, loadSDT receives the SDT loading code. checkPermission receives a
		/// block that hides the action when its ActivityList entry is not authorized. For
		/// beforeIndex 3 the block tests Item(3) and afterIndex comes back as 4, so the next
		/// secured node checks the next entry.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (!HasSecurityEnabled)
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);

			StringBuilder sdtBuilder = new StringBuilder();
			sdtBuilder.Append(GenerateSecuritySDTLoadCode());
			loadSDT = sdtBuilder.ToString();

			StringBuilder sb = new StringBuilder();

			sb.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex));
			sb.AppendLine(this.QualifiedMethodName + ".Visible = False");
			sb.AppendLine("EndIf");

			checkPermission = sb.ToString();

			// Each secured action uses exactly one ActivityList slot, so the index moves forward
			// by one.
			afterIndex = beforeIndex + 1;

			return true;
		}

		/// <summary>
		/// The action is inserted in the Load event then in this node it is not necessary to initilize again.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// The cast to WebFormNode assumes the root element of the form designer part is a web
			// form.
			bool hasSmoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			// With SmoothUX, initialization is written in Refresh and skipped in Start. Without
			// it, Refresh writes nothing, so for these two events at most one of them carries the
			// code.
			if (event_type == Event_Type.Refresh)
			{
				if (!hasSmoothUX)
					return string.Empty;
			}

			// Since actions are no longer needed to be initializated in the start if the Refresh is generate
			if (event_type == Event_Type.Start)
			{
				if (hasSmoothUX)
					return string.Empty;
			}

			// Under the SmoothUX generator a combo action is an item of its group's combo and has
			// no control of its own to initialize.
			if (IsComboAction && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.SmoothUX)
				return string.Empty;

			// When the action is initialized in Load, every other event returns empty so the code
			// is not emitted twice.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			// `as` yields null for any parent that is not an ActionsNode, and then this node
			// writes its own initialization.
			ActionsNode actionsNode = Parent as ActionsNode;
			if (actionsNode != null && actionsNode.HandlesActionInitialization)
				return string.Empty;

			GenerateActionInitializationCode(sb);

			return sb.ToString();
		}

		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// The switch has no default, so any other action type appends nothing.
			ActionTypeEnum actionType = GetEffectiveActionType();

			switch (actionType)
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

		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine(QualifiedMethodName + ".Visible = True");
		}

		public void HideAction(StringBuilder sb)
		{
			// For a combo action under SmoothUX, hiding removes the item keyed by Name from the
			// parent group's combo instead of changing Visible.
			if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothUX)
			{
				sb.AppendLine("&" + (Parent as ActionGroupNode).GetVariableName("Combo") + ".RemoveItem(!\"" + Name + "\")");
				return;
			}

			sb.AppendLine(QualifiedMethodName + ".Visible = False");
		}

		#region Button

		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			// With no condition, only the tooltip is written and the button keeps its default
			// state.
			if (string.IsNullOrEmpty(GetConditionText()))
			{
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(QualifiedMethodName + ".TooltipText = \"" + Tooltip + "\"");
				}
				return;
			}

			// DisableTypeEnum.Visible toggles Visible; every other disable type toggles Enabled.
			string property;
			// Button has no image in the mosaic, so activate/deactivate action by visible/enabled
			if (DisableType == DisableTypeEnum.Visible)
				property = "Visible";
			else
				property = "Enabled";

			sb.AppendLine("If (" + GetConditionText() + ")");
			{
				sb.AppendLine(QualifiedMethodName + "." + property + " = True");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(QualifiedMethodName + ".TooltipText = \"" + Tooltip + "\"");
				}
			}
			// The false branch also clears the tooltip, so a hidden or disabled button shows none.
			sb.AppendLine("Else");
			{
				sb.AppendLine(QualifiedMethodName + "." + property + " = False");
				sb.AppendLine(QualifiedMethodName + ".TooltipText = \"\"");
			}
			sb.AppendLine("EndIf");
		}

		#endregion

		#region Text

		/// <summary>
		/// A text action shows its caption through the value of its action variable, not through a
		/// control property.
		/// </summary>
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(GetConditionText()))
			{
				sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + " = \"" + Caption + "\"");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + ".Tooltiptext = \"" + Tooltip + "\"");
				}
				return;
			}

			// In Visible mode the caption is set only when the condition holds, and the false
			// branch blanks it and hides the variable. In Disable mode the caption and tooltip are
			// always written and only Enabled follows the condition.
			switch (DisableType)
			{
				case DisableTypeEnum.Visible:
					sb.AppendLine("If (" + GetConditionText() + ")");
					{
						sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + " = \"" + Caption + "\"");
						sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + ".Visible = True");
						if (!string.IsNullOrEmpty(Tooltip))
						{
							sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + ".Tooltiptext = \"" + Tooltip + "\"");
						}
					}
					sb.AppendLine("Else");
					{
						sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + " = !\"\"");
						sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + ".Visible = False");
						sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + ".Tooltiptext = \"\"");
					}
					sb.AppendLine("EndIf");
					break;

				case DisableTypeEnum.Disable:
					sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + " = \"" + Caption + "\"");
					if (!string.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + ".Tooltiptext = \"" + Tooltip + "\"");
					}
					sb.AppendLine("If (" + GetConditionText() + ")");
					{
						sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + ".Enabled = True");
					}
					sb.AppendLine("Else");
					{
						sb.AppendLine("&" + GetQualifiedVariableName(ActionVariableName) + ".Enabled = False");
					}
					sb.AppendLine("EndIf");
					break;

				default:
					// Any other disable type writes a comment line into the generated code and no
					// statements.
					sb.AppendLine("// Disable type not supported for Text actions");
					return;
			}
		}
		#endregion

		#region Image

		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			// The image name gets the external resources extension, so an Image of edit becomes
			// edit followed by that extension.
			string image = Image + FormDesignerPart.ExternalResourcesExtension;
			string property;
			if (DisableType == DisableTypeEnum.Visible)
				property = "Visible";
			else
				property = "Enabled";

			if (!string.IsNullOrEmpty(GetConditionText()))
			{
				sb.AppendLine("If (" + GetConditionText() + ")");
				{
					sb.AppendLine(QualifiedMethodName + ".FromImage(" + image + ")");
					sb.AppendLine(QualifiedMethodName + "." + property + " = True");
					if (!string.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine(QualifiedMethodName + ".TooltipText = \"" + Tooltip + "\"");
					}
				}
				sb.AppendLine("Else");
				{
					// The disabled image is swapped in only when one is set; otherwise the enabled
					// image stays in place.
					if (DisableImage != null)
					{
						sb.AppendLine(QualifiedMethodName + ".FromImage(" + (DisableImage + FormDesignerPart.ExternalResourcesExtension) + ")");
					}

					sb.AppendLine(QualifiedMethodName + "." + property + " = False");
					sb.AppendLine(QualifiedMethodName + ".TooltipText = \"\"");
				}
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine(QualifiedMethodName + ".FromImage(" + image + ")");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine(QualifiedMethodName + ".TooltipText = \"" + Tooltip + "\"");
				}
			}
		}

		#endregion

		/// <summary>
		/// Inside an ActionGroupNode the group decides the type: Text when it sits inside grid
		/// columns, Button anywhere else. Only actions outside a group use their own ActionType.
		/// </summary>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (Parent is ActionGroupNode)
			{
				if (IsInsideParentType<GridColumnsNode>())
					return ActionTypeEnum.Text;
				else
					return ActionTypeEnum.Button;
			}
			else
			{
				return ((IAction)this).ActionType;
			}
		}

		public void DoUserEvent(StringBuilder sb)
		{
			// The containing grid, if there is one, decides how the activity log is written.
			// Actions outside a grid log through a single LogAction call.
			BaseGridNode parentGrid = GetContainerGrid(this);

			if (parentGrid != null)
			{
				ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
				RowSelectionEnum gridSelectionMode = EffectiveRowSelection();

				// None logs access without row data. Single wraps the same log call between the
				// single selection open and close code. Multiple logs only when the log value is
				// SelectedRow.
				switch (gridSelectionMode)
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, parentGrid, gridKey);
						break;
					case RowSelectionEnum.Single:
						AddSingleSelectionLogData(parentGrid, sb);
						LogActionAccess(sb, parentGrid, gridKey);
						CloseSingleSelectionLogData(parentGrid, sb);
						break;
					case RowSelectionEnum.Multiple:
						if (ActivityLogValue == ActivityLogValue.SelectedRow)
						{
							// The multiple selection log must be initialized before row data is
							// added, and it is saved only after the selection block is closed.
							ActivityLog.InitializeLog(ActivityLogDefaultItems, Name, ActivityLog.SelectedRowsEventType, null, sb);
							AddMultipleSelectionLogData(parentGrid, sb);

							foreach (IGridItem item in parentGrid.GridItems)
							{
								string attributeName;
								string selectedRowName;
								// Grid items that return no key data are skipped. For the others,
								// a key expression is logged only when one can be built for the
								// item's object.
								if (GetGridKeyItemLogData(item, out attributeName, out selectedRowName))
								{
									(string, string) data;
									if (ActivityLog.GetExpressionToLog(item.Object, attributeName, selectedRowName, out data))
									{
										ActivityLog.LogActionAccess(data.Item1, data.Item2, sb);
									}
								}
							}

							ActivityLog.LogActionAccess(ActivityLogItems, sb);
							CloseMultipleSelectionLogData(parentGrid, sb);
							ActivityLog.SaveLog(ActivityLog.LogVariableName, ActivityLogClass, sb);
						}
						break;
					default:
						// Debug.Fail acts only in debug builds; in release builds an unknown mode
						// appends no log code.
						Debug.Fail("Unhandled Row Selection mode in grid " + parentGrid.Name + ".");
						break;
				}
			}
			else
			{
				ActivityLog.LogAction(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, ActivityLog.ActionEventType, sb);
			}

			// The call to the user sub is written whether or not any log code was emitted.
			sb.AppendLine("Do " + GetMethodName("UserSub"));
		}
	}
}

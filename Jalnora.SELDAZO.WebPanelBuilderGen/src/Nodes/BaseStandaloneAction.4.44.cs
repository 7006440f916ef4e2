/*
 * Generates source text for a standalone action control on a web form: the security check that
 * hides it, its initialization per action type, show and hide statements, and the body of its user
 * event with activity logging. Each method appends lines to a caller's StringBuilder or returns a
 * string, writing If/Else/EndIf blocks, Do calls and &-prefixed variable references. Initialize
 * decides from the event type, smooth UX and the parent whether to emit anything, then
 * GenerateActionInitializationCode picks the button, text or image generator. DoUserEvent wraps
 * logging in the selection loop written by the containing grid and ends every path with a Do of
 * the user sub.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Core.ModuleWorkspaces;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Extensions;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Provider;
using Jalnora.LanviRa.Utils;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using static LanviRa.Utils.ActivityLog;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "'U_{InternalName}'")]
	[MethodDef("ClickEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "&{InternalName}_Action.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.PUBLIC, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.HTML_ACTION, ControlVisibilityType_Enum.PUBLIC, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.SUB, MethodVisibilityType_Enum.PUBLIC, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'E_{InternalName}'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize
	{
		/// <summary>
		/// When security is enabled, loadSDT receives the SDT load code and checkPermission
		/// receives an If that hides the control when the ActivityList entry at beforeIndex is not
		/// authorized; for example, beforeIndex 3 checks Item(3) and returns afterIndex 4, so the
		/// next caller reads the next entry. Otherwise the base class decides all three outputs and
		/// the return value.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(GenerateSecuritySDTLoadCode(tabs));

				loadSDT = sb.ToString();

				// A new builder keeps the load code out of checkPermission, since the two strings
				// are returned separately.
				sb = new StringBuilder();
				sb.Append(FormattableString.Invariant($"\r\n{tabs}If not &{this.FormDesignerPart.RootElement.GetVariableName("ActivityList")}.Item({beforeIndex}).IsAuthorized"));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}\t{Name}.Visible = False"));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}EndIf"));
				checkPermission = sb.ToString();

				// Each secured action uses exactly one ActivityList entry.
				afterIndex = beforeIndex + 1;
				return true;
			}

			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// With smooth UX, initialization runs on Refresh and not on Start; without it, the
		/// reverse. Actions initialized in the Load event emit only on Load. Combo actions, and
		/// actions whose parent ActionsNode reports HandlesActionInitialization, get an empty
		/// string, so no code is written for them here.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !hasSmoothUX)
				return string.Empty;
			if (event_type == Event_Type.Start && hasSmoothUX)
				return string.Empty;
			if (IsComboAction)
				return string.Empty;
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;
			if (Parent is ActionsNode actionsNode && actionsNode.HandlesActionInitialization == true)
				return string.Empty;

			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Action types other than Button, Text and Image append nothing.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (ActionType == ActionTypeEnum.Button)
			{
				GenerateButtonActionInitializationCode(tabs, sb);
				return;
			}
			else if (ActionType == ActionTypeEnum.Text)
			{
				GenerateTextActionInitializationCode(tabs, sb);
				return;
			}
			else if (ActionType == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(tabs, sb);
				return;
			}
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The statement is indented one tab deeper than tabs, unlike HideAction.
			sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.Visible = True"));
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// For a combo action the item named InternalName is removed from the combo variable,
			// with no leading newline or indentation, instead of hiding a control.
			ComboNode combo = this.Parent as ComboNode;
			if (this.IsComboAction)
			{
				sb.Append("&" + combo.GetVariableName("Combo") + ".RemoveItem(\"" + this.InternalName + "\")");
				return;
			}

			sb.Append(FormattableString.Invariant($"\r\n{tabs}{Name}.Visible = False"));
		}

		/// <summary>
		/// With a non-empty Condition, an If/Else toggles Visible when DisableType is Invisible and
		/// Enabled otherwise, and the Else branch clears the tooltip. For example, Name BtnA and
		/// Condition "&amp;n &gt; 0" give "If (&amp;n &gt; 0)", "\tBtnA.Enabled = True", "Else",
		/// "\tBtnA.Enabled = False". Without a condition, only a non-empty tooltip is set, followed
		/// by a trailing newline.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Value))
			{
				sb.Append(FormattableString.Invariant($"\r\n{tabs}If ({this.Condition.Value})"));
				sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.{(this.DisableType == ActionDisableTypeEnum.Invisible ? "Visible" : "Enabled")} = True"));
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.TooltipText = \"{this.Tooltip}\""));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}Else"));
				sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.{(this.DisableType == ActionDisableTypeEnum.Invisible ? "Visible" : "Enabled")} = False"));
				sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.TooltipText = \"\""));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}EndIf"));
			}
			else
			{
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.Append(FormattableString.Invariant($"\r\n{tabs}{Name}.TooltipText = \"{this.Tooltip}\"\r\n"));
			}
		}

		/// <summary>
		/// Text actions write to the action variable through GetVariableReference, not to the
		/// control Name: Caption is assigned when the condition holds, and !"" with a cleared
		/// tooltip in the Else branch. Without a condition, the caption and any non-empty tooltip
		/// are assigned unconditionally.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Value))
			{
				sb.Append(FormattableString.Invariant($"\r\n{tabs}If ({this.Condition.Value})"));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}\t&{this.GetVariableReference(this.ActionVariableName)} = \"{this.Caption}\""));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}\t&{this.GetVariableReference(this.ActionVariableName)}.{(this.DisableType == ActionDisableTypeEnum.Invisible ? "Visible" : "Enabled")} = True"));
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.Append(FormattableString.Invariant($"\r\n{tabs}\t&{this.GetVariableReference(this.ActionVariableName)}.Tooltiptext = \"{this.Tooltip}\""));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}Else"));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}\t&{this.GetVariableReference(this.ActionVariableName)} = !\"\""));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}\t&{this.GetVariableReference(this.ActionVariableName)}.{(this.DisableType == ActionDisableTypeEnum.Invisible ? "Visible" : "Enabled")} = False"));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}\t&{this.GetVariableReference(this.ActionVariableName)}.Tooltiptext = \"\""));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}EndIf"));
				return;
			}

			sb.Append(FormattableString.Invariant($"\r\n{tabs}&{this.GetVariableReference(this.ActionVariableName)} = \"{this.Caption}\""));
			if (!string.IsNullOrEmpty(this.Tooltip))
				sb.Append(FormattableString.Invariant($"\r\n{tabs}&{this.GetVariableReference(this.ActionVariableName)}.Tooltiptext = \"{this.Tooltip}\""));
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The enabled image reference is resolved once and used by both branches.
			string imageValue = this.Image.GetImageReference(this.FormDesignerPart.KBObject);
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Value))
			{
				sb.Append(FormattableString.Invariant($"\r\n{tabs}If ({this.Condition.Value})"));
				sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.FromImage({imageValue})"));
				sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.{(this.DisableType == ActionDisableTypeEnum.Invisible ? "Visible" : "Enabled")} = True"));
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.TooltipText = \"{this.Tooltip}\""));

				sb.Append(FormattableString.Invariant($"\r\n{tabs}Else"));
				// The image is swapped in the Else branch only when a DisableImage is set;
				// otherwise the enabled image stays.
				if (this.DisableImage != null)
					sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.FromImage({this.DisableImage.GetImageReference(this.FormDesignerPart.KBObject)})"));
				sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.{(this.DisableType == ActionDisableTypeEnum.Invisible ? "Visible" : "Enabled")} = False"));
				sb.Append(FormattableString.Invariant($"\r\n\t{tabs}{Name}.TooltipText = \"\""));
				sb.Append(FormattableString.Invariant($"\r\n{tabs}EndIf"));
			}
			else
			{
				sb.Append(FormattableString.Invariant($"\r\n{tabs}{Name}.FromImage({imageValue})"));
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.Append(FormattableString.Invariant($"\r\n{tabs}{Name}.TooltipText = \"{this.Tooltip}\"\r\n"));
			}
		}

		/// <summary>
		/// With no row selection, the log entry is written with an empty GridKey before the Do.
		/// Inside a grid, the code follows the grid's selection mode. When no containing grid is
		/// found, no logging is emitted and only the Do is written.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				TypicalActivityBuilder.WriteActionLogToEvent(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, GridKey.Empty, sb);
				sb.Append("Do " + LogNameComparer.GetNameForLogging(this, "UserSub"));
				return;
			}

			BaseGridNode grid = GetContainerGrid(this);
			if (grid != null)
			{
				//If we are in a grid, we do different things according to the selection mode.
				RowSelectionEnum selectionType = this.EffectiveRowSelection();
				if (selectionType == RowSelectionEnum.Single)
				{
					grid.WriteSingleSelectionBegin(sb);
					// Row key data is logged only when ActivityLogValue is OnEvent.
					if (ActivityLogValue == ActivityLogValue.OnEvent)
					{
						GridKey gridKey = new GridKey();
						foreach (IGridItem item in grid.GridItems)
						{
							string itemName, itemLink;
							// Grid items for which GetGridKeyItemLogData yields no name and link
							// are left out of the key.
							if (!GetGridKeyItemLogData(item, out itemName, out itemLink))
								continue;

							gridKey.AddItem(itemName, itemLink, item.GetDefinitionObject());
						}
						TypicalActivityBuilder.WriteActionLogToEvent(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, gridKey, sb);
					}
					grid.WriteSingleSelectionEnd(sb);
				}
				else if (selectionType == RowSelectionEnum.Multiple)
				{
					// The activity list is initialized before the selection loop opens, items are
					// appended inside it for each selected row, and the list is saved after the
					// loop closes. This order yields one list for the whole event rather than one
					// per row.
					if (ActivityLogValue == ActivityLogValue.OnEvent)
						TypicalActivityBuilder.WriteActivityListInitialization(ActivityLogDefaultItems, InternalName, TypicalActivityBuilder.ActivityListVariableName(), null, sb);
					grid.WriteMultipleSelectionBegin(sb);
					if (ActivityLogValue == ActivityLogValue.OnEvent)
					{
						foreach (IGridItem item in grid.GridItems)
						{
							string itemName, itemLink;
							if (!GetGridKeyItemLogData(item, out itemName, out itemLink))
								continue;

							Jalnora.Genexus.Common.ITypedObject definitionObject = (Jalnora.Genexus.Common.ITypedObject)item.GetDefinitionObject();
							(string, string) expressionToLog = default((string, string));
							// Items whose expression cannot be produced are skipped rather than
							// logged empty.
							if (!LanviRa.Utils.ActivityLog.GetExpressionToLog(definitionObject, itemName, itemLink, ref expressionToLog))
								continue;

							TypicalActivityBuilder.WriteActivityListItem(expressionToLog.Item1, expressionToLog.Item2, sb);
						}
						// The configured ActivityLogItems follow the per-row grid items inside the
						// same loop.
						TypicalActivityBuilder.WriteActivityListItems(ActivityLogItems, sb);
					}
					grid.WriteMultipleSelectionEnd(sb);
					if (ActivityLogValue == ActivityLogValue.OnEvent)
						TypicalActivityBuilder.WriteActivityListSave(TypicalActivityBuilder.ActivityVariableName(), ActivityLogClass, sb);
				}
				else
				{
					// An unknown mode records a validation error but still falls through to emit
					// the Do.
					AddValidationError("Unhandled Row Selection mode in grid " + grid.Name + ".");
				}
			}

			// Reached on both the grid and the no-grid paths, so the user sub is called after any
			// selection loop has closed.
			sb.Append("Do " + LogNameComparer.GetNameForLogging(this, "UserSub"));
		}
	}
}

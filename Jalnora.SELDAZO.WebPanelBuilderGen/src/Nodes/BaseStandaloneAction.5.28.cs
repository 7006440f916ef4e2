/*
 * Builds the generated event-code text for a standalone action node in a web panel and appends it
 * to StringBuilders supplied by the caller. GetSecurityCode produces an authorization check that
 * hides the control. Initialize decides from the event type and the form's smooth-UX setting
 * whether to emit anything. When it does, it calls GenerateActionInitializationCode, which picks
 * the image, text or button writer by ActionType. ShowAction and HideAction emit single visibility
 * statements, and DoUserEvent wraps the call to the action's user subroutine with activity-log
 * commands that depend on how grid rows are selected.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Refactoring;
using Artech.Core.UI.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.CommandHandlers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.All, "{InternalName}", true)]
[MethodDef("SetRowPosition", MethodType_Enum.Server, MethodVisibilityType_Enum.All, "'E_SetRowPosition({InternalName})'", true)]
[VariableDef("Activity")]
[VariableDef("Action", VariableVisibilityType_Enum.CodeSecurityOnly, "{InternalName}_Action", true)]
[MethodDef("Event", MethodType_Enum.Client, MethodVisibilityType_Enum.All, "'E_{InternalName}'", true)]
[MethodDef("UserSub", MethodType_Enum.Server, MethodVisibilityType_Enum.DefinitionOnly, "'U_{InternalName}'", false)]
[MethodDef("ConfirmNo", MethodType_Enum.Server, MethodVisibilityType_Enum.DefinitionOnly, "'U_ConfirmNo({InternalName})'", false)]
[MethodDef("ClickEvent", MethodType_Enum.Client, MethodVisibilityType_Enum.All, "&{InternalName}_Action.Click", true)]
public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
{
	/// <summary>
	/// When security is enabled, it returns the SDT load code plus an If-not-authorized block that
	/// hides the control, checking slot beforeIndex of the action list. It then advances the slot
	/// by one, so beforeIndex 3 checks Item(3) and returns afterIndex 4. Otherwise the base class
	/// decides all three outputs.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
	{
		StringBuilder stringBuilder = null;
		StringBuilder stringBuilder2 = null;
		if (HasSecurityEnabled)
		{
			stringBuilder = new StringBuilder();
			stringBuilder.Append(GenerateSecuritySDTLoadCode(tabs));
			stringBuilder2 = new StringBuilder();
			// Format slots are {0} the action list name, {1} the slot index and {2} the
			// indentation, so the index ends up inside Item(...).
			stringBuilder2.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", base.WebFormNode.ActionList.Name, beforeIndex, tabs);
			stringBuilder2.AppendFormat("\r\n{1}\t{0}.Visible = False", GetVariableName(), tabs);
			stringBuilder2.AppendFormat("\r\n{0}EndIf", tabs);
			loadSDT = stringBuilder.ToString();
			checkPermission = stringBuilder2.ToString();
			afterIndex = beforeIndex + 1;
			return true;
		}
		return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
	}

	/// <summary>
	/// Each guard returns an empty string instead of code. Refresh emits only with smooth UX, Start
	/// emits only without it, and combo actions never emit. Load-initialized actions emit only on
	/// Load, and nothing is emitted when the parent ActionsNode initializes its actions itself.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
	{
		bool flag = (base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
		StringBuilder stringBuilder = new StringBuilder();
		if (event_type == Event_Type.Refresh && !flag)
		{
			return string.Empty;
		}
		// Both operands are plain bools, so the non-short-circuit & gives the same result as &&.
		if (event_type == Event_Type.Start & flag)
		{
			return string.Empty;
		}
		if (IsComboAction)
		{
			return string.Empty;
		}
		if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
		{
			return string.Empty;
		}
		if (base.Parent is ActionsNode && (base.Parent as ActionsNode).HandlesActionInitialization)
		{
			return string.Empty;
		}
		// Only the first block that passes every guard reaches this point; the chosen writer
		// appends straight into the local builder.
		GenerateActionInitializationCode(tabs, stringBuilder);
		return stringBuilder.ToString();
	}

	/// <summary>
	/// ActionType values other than Image, Text and Button append nothing to sb.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
	{
		if (ActionType == ActionTypeEnum.Image)
		{
			GenerateImageActionInitializationCode(tabs, sb);
		}
		else if (ActionType == ActionTypeEnum.Text)
		{
			GenerateTextActionInitializationCode(tabs, sb);
		}
		else if (ActionType == ActionTypeEnum.Button)
		{
			GenerateButtonActionInitializationCode(tabs, sb);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ShowAction(string tabs, StringBuilder sb)
	{
		// The statement gets one more tab than the tabs passed in, unlike HideAction.
		sb.Append($"\r\n\t{tabs}{GetVariableName()}.Visible = True");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void HideAction(string tabs, StringBuilder sb)
	{
		// Combo actions are hidden by removing the item named after this node from the containing
		// combo's variable, and that line gets no leading line break. Other actions set Visible to
		// False on the control.
		if (IsComboAction)
		{
			// The result of GetContainerCombo is used as a ComboNode without a null check.
			ComboNode comboNode = GetContainerCombo(this) as ComboNode;
			string arg = comboNode.Name;
			sb.Append("&" + arg + ".RemoveItem(\"" + base.Name + "\")");
		}
		else
		{
			sb.Append($"\r\n{tabs}{GetVariableName()}.Visible = False");
		}
	}

	/// <summary>
	/// With a non-blank condition it writes an If/Else. The true branch sets Visible when
	/// DisableType is Show and Enabled otherwise, then sets the tooltip if one exists. The Else
	/// branch sets the same property to False and clears the tooltip. With no condition, only the
	/// tooltip line is written and the visibility state is left alone.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
	{
		if (Condition != null && !string.IsNullOrWhiteSpace(Condition.ToExpressionString()))
		{
			sb.AppendFormat("\r\n{1}If ({0})", Condition.ToExpressionString(), tabs);
			// The tooltip assignment below it is emitted only when Tooltip is not blank, while the
			// Else branch always clears it.
			sb.AppendFormat("\r\n\t{1}{0}.{2} = True", GetVariableName(), tabs, (DisableType == DisableActionType_Enum.Show) ? "Visible" : "Enabled");
			if (!string.IsNullOrWhiteSpace(Tooltip))
			{
				sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", GetVariableName(), Tooltip, tabs);
			}
			sb.AppendFormat("\r\n{0}Else", tabs);
			sb.AppendFormat("\r\n\t{1}{0}.{2} = False", GetVariableName(), tabs, (DisableType == DisableActionType_Enum.Show) ? "Visible" : "Enabled");
			sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", GetVariableName(), tabs);
			sb.AppendFormat("\r\n{0}EndIf", tabs);
		}
		else
		{
			if (!string.IsNullOrWhiteSpace(Tooltip))
			{
				// This tooltip line alone ends with an extra line break.
				sb.AppendFormat("\r\n{1}{0}.TooltipText = \"{2}\"\r\n", GetVariableName(), tabs, Tooltip);
			}
		}
	}

	/// <summary>
	/// Works on the Control-kind variable, addressed with a leading &amp;, and assigns Caption as
	/// its value. Under a condition, the Else branch writes the literal !"" into it, and the
	/// disabled state and the cleared tooltip mirror the button writer.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
	{
		if (Condition != null && !string.IsNullOrWhiteSpace(Condition.ToExpressionString()))
		{
			sb.AppendFormat("\r\n{1}If ({0})", Condition.ToExpressionString(), tabs);
			sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", GetVariableName(VarListItemType.Control), Caption, tabs);
			sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", GetVariableName(VarListItemType.Control), tabs, (DisableType == DisableActionType_Enum.Show) ? "Visible" : "Enabled");
			if (!string.IsNullOrWhiteSpace(Tooltip))
			{
				// The property is emitted as Tooltiptext here, while the button and image writers
				// emit TooltipText.
				sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", GetVariableName(VarListItemType.Control), Tooltip, tabs);
			}
			sb.AppendFormat("\r\n{0}Else", tabs);
			sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", GetVariableName(VarListItemType.Control), tabs);
			sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", GetVariableName(VarListItemType.Control), tabs, (DisableType == DisableActionType_Enum.Show) ? "Visible" : "Enabled");
			sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", GetVariableName(VarListItemType.Control), tabs);
			sb.AppendFormat("\r\n{0}EndIf", tabs);
		}
		else
		{
			sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", GetVariableName(VarListItemType.Control), Caption, tabs);
			if (!string.IsNullOrWhiteSpace(Tooltip))
			{
				sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", GetVariableName(VarListItemType.Control), Tooltip, tabs);
			}
		}
	}

	/// <summary>
	/// Image.Path is read before any check, so Image must be set even when the condition is blank.
	/// The path is written without quotes as the FromImage argument.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
	{
		string text = Image.Path;
		if (Condition != null && !string.IsNullOrWhiteSpace(Condition.ToExpressionString()))
		{
			sb.AppendFormat("\r\n{1}If ({0})", Condition.ToExpressionString(), tabs);
			sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", GetVariableName(), text, tabs);
			sb.AppendFormat("\r\n\t{1}{0}.{2} = True", GetVariableName(), tabs, (DisableType == DisableActionType_Enum.Show) ? "Visible" : "Enabled");
			if (!string.IsNullOrWhiteSpace(Tooltip))
			{
				sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", GetVariableName(), Tooltip, tabs);
			}
			sb.AppendFormat("\r\n{0}Else", tabs);
			// The image is swapped only when a DisableImage is configured; otherwise the enabled
			// image stays while the property is set to False.
			if (DisableImage != null)
			{
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", GetVariableName(), DisableImage.Path, tabs);
			}
			sb.AppendFormat("\r\n\t{1}{0}.{2} = False", GetVariableName(), tabs, (DisableType == DisableActionType_Enum.Show) ? "Visible" : "Enabled");
			sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", GetVariableName(), tabs);
			sb.AppendFormat("\r\n{0}EndIf", tabs);
		}
		else
		{
			sb.AppendFormat("\r\n{2}{0}.FromImage({1})", GetVariableName(), text, tabs);
			if (!string.IsNullOrWhiteSpace(Tooltip))
			{
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", GetVariableName(), Tooltip, tabs);
			}
		}
	}

	/// <summary>
	/// Row selection decides where the log commands go. With None, one activity command is written
	/// with an empty grid key. Single places one activity command keyed by the grid items inside
	/// the per-row code. Multiple writes default items before the row loop, one expression per key
	/// item inside it, and the save after the loop closes.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void DoUserEvent(StringBuilder sb)
	{
		string component = null;
		string action = null;
		if (EffectiveRowSelection() == RowSelectionEnum.None)
		{
			ActivityLog.AddActivityCommand(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, base.Name, ActivityLog.GridKey.Empty, sb);
		}
		else
		{
			BaseGridNode gridDescendant = GetContainerGrid(this);
			// If no containing grid is found, no log commands are written, but the Do call at the
			// end is still appended.
			if (gridDescendant != null)
			{
				RowSelectionEnum actionRowSelection = EffectiveRowSelection();
				switch (actionRowSelection)
				{
				case RowSelectionEnum.Single:
					AppendGridRowEventCode(gridDescendant, sb);
					if (ActivityLogValue == ActivityLogValue.PredefinedAndSelectedRows)
					{
						ActivityLog.GridKey key = new ActivityLog.GridKey();
						// Only grid items for which GetGridKeyItemLogData succeeds add a key, so a
						// grid with no such items logs with an empty GridKey.
						foreach (IGridItem gridItem in gridDescendant.GridItems)
						{
							if (GetGridKeyItemLogData(gridItem, out component, out action))
							{
								key.AddKey(component, action, gridItem.KBObject);
							}
						}
						ActivityLog.AddActivityCommand(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, base.Name, key, sb);
					}
					AppendGridRowEventEndCode(gridDescendant, sb);
					break;
				case RowSelectionEnum.Multiple:
					if (ActivityLogValue == ActivityLogValue.PredefinedAndSelectedRows)
					{
						ActivityLog.AddDefaultItemsCommand(ActivityLogDefaultItems, base.Name, ActivityLog.DefaultActivityType, null, sb);
					}
					AppendGridRowsEventCode(gridDescendant, sb);
					if (ActivityLogValue == ActivityLogValue.PredefinedAndSelectedRows)
					{
						(string, string) expression = default;
						foreach (IGridItem gridItem in gridDescendant.GridItems)
						{
							if (GetGridKeyItemLogData(gridItem, out component, out action) && ActivityLog.GetExpressionToLog((ITypedObject)gridItem.KBObject, component, action, ref expression))
							{
								ActivityLog.AddExpressionCommand(expression.Item1, expression.Item2, sb);
							}
						}
						ActivityLog.AddActivityItems(ActivityLogItems, sb);
					}
					AppendGridRowsEventEndCode(gridDescendant, sb);
					if (ActivityLogValue == ActivityLogValue.PredefinedAndSelectedRows)
					{
						ActivityLog.AddSaveCommand(ActivityLog.ActivityVariableName, ActivityLogClass, sb);
					}
					break;
				// Selection modes other than Single and Multiple write no grid code here.
				default:
					Debugger.Break($"Unhandled Row Selection mode in grid {gridDescendant.Name}.");
					break;
				}
			}
		}
		// The call to the UserSub method is always appended last, with no leading line break.
		sb.Append("Do " + PropertiesCode.GetMethodName(this, "UserSub"));
	}
}

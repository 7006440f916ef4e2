/*
 * Generates event-code text for a standalone action on a web form: security checks, the action
 * control's initialization, statements that show or hide it, and the body of its user event.
 * Initialization enters through IInitialize.Initialize, which filters by event type and context
 * before GenerateActionInitializationCode dispatches on ActionType to a text, image or button
 * writer. All writers append to one caller-supplied StringBuilder and wrap their output in
 * If/Else/EndIf on Condition when one is set. DoUserEvent adds activity-log and grid row-selection
 * code around the call to the user subroutine.
 */
using System;
using System.Linq;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Text;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.BuildController;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Compilation;
	using Jalnora.SELDAZO.WebPanelBuilderGen.CompilationInterfaces;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
	using LanviRa.Utils;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.BaseTypes;
	using Artech.Udm.Framework.Expressions;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Objects.Grids;

	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]

	public abstract partial class BaseStandaloneAction : NoSkipAction, IVariablesGenerator, IInitialize, IMethodsGenerator, IBaseDesignerNode, INodeValidProperty
	{
		/// <summary>
		/// With security enabled, loadSDT gets the base class's SDT load code, and checkPermission
		/// hides the control when the Events item at beforeIndex is not authorized; otherwise the
		/// base class fills every out value and decides the result.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder auxLoadSDT = new StringBuilder();
				auxLoadSDT.Append(base.GenerateSecuritySDTLoadCode(tabs));
				loadSDT = auxLoadSDT.ToString();

				StringBuilder auxCheckPermission = new StringBuilder();
				// Format slots are {0} the Events variable name, {1} the index and {2} the
				// indentation, so beforeIndex 3 emits a check on Item(3).
				auxCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", Events.Name, beforeIndex, tabs);
				auxCheckPermission.AppendFormat("\r\n{1}\t{0}.Visible = False", this.FormControlName, tabs);
				auxCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);
				checkPermission = auxCheckPermission.ToString();

				// Each action with security consumes one item, so the next action checks the next
				// index: beforeIndex 3 returns afterIndex 4.
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Smooth UX decides whether initialization belongs in the Refresh event or the Start
			// event, as the next two checks show.
			bool IsSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			// Refresh yields code only with smooth UX, and Start only without it; other event
			// types pass both checks.
			if (event_type == Event_Type.Refresh && !IsSmoothUX)
				return String.Empty;
			if (event_type == Event_Type.Start && IsSmoothUX)
				return String.Empty;
			// Combo actions get no initialization code here.
			if (IsComboAction)
				return string.Empty;
			// An action initialized in the Load event emits code only when called for Load, so it
			// is not initialized twice.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;
			// A parent ActionsNode that handles initialization itself takes over, and the action
			// emits nothing.
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				return string.Empty;

			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// An ActionType other than these three appends nothing.
			if (this.ActionType == ActionTypeEnum.Text)
				GenerateTextActionInitializationCode(tabs, sb);
			else if (this.ActionType == ActionTypeEnum.Image)
				GenerateImageActionInitializationCode(tabs, sb);
			else if (this.ActionType == ActionTypeEnum.Button)
				GenerateButtonActionInitializationCode(tabs, sb);
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The Visible line is indented one tab deeper than tabs, unlike the one HideAction
			// writes.
			sb.Append(String.Format("\r\n\t{1}{0}.Visible = True", FormControlName, tabs));
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// Under a combo the action is an item rather than a control, so it is removed from the
			// combo variable by its internal name; this line has no leading line break and ignores
			// tabs.
			if (IsUnderCombo(this))
			{
				ComboNode combo = this.Parent as ComboNode;
				sb.Append(String.Concat("&", combo.Combo, ".RemoveItem(\"", this.ActionInternalName, "\")"));
				return;
			}
			sb.Append(String.Format("\r\n{1}{0}.Visible = False", FormControlName, tabs));
		}

		/// <summary>
		/// With a non-empty Condition, the true branch sets Visible or Enabled to True (Visible
		/// when DisableType is Invisible) plus any tooltip, and the Else branch sets it False and
		/// clears the tooltip. Without a condition only a non-empty tooltip is written.
		/// </summary>
		void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", FormControlName, tabs, DisableType == DisableType.Invisible ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", FormControlName, Tooltip, tabs);
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", FormControlName, tabs, DisableType == DisableType.Invisible ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", FormControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (!string.IsNullOrEmpty(Tooltip))
			{
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", FormControlName, Tooltip, tabs);
			}
		}

		/// <summary>
		/// Works like the button writer, but targets the Activity variable and first assigns
		/// Caption as its text; the Else branch overwrites that text as well.
		/// </summary>
		void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", Variables.Activity, Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", Variables.Activity, tabs, (DisableType == DisableType.Invisible ? "Visible" : "Enabled"));
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", Variables.Activity, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", Variables.Activity, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", Variables.Activity, tabs, (DisableType == DisableType.Invisible ? "Visible" : "Enabled"));
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", Variables.Activity, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", Variables.Activity, Caption, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", Variables.Activity, Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// The image expression is resolved once and reused in either branch.
		/// </summary>
		void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			string serverImage = Image.ToExpressionString(this);
			if (this.Condition != null && !string.IsNullOrEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", FormControlName, serverImage, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", FormControlName, tabs, (DisableType == DisableType.Invisible ? "Visible" : "Enabled"));
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", FormControlName, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				// Without a DisableImage, the disabled branch keeps whatever image the control
				// already shows.
				if (DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", FormControlName, DisableImage.ToExpressionString(this), tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", FormControlName, tabs, (DisableType == DisableType.Invisible ? "Visible" : "Enabled"));
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", FormControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", FormControlName, serverImage, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", FormControlName, Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// With no effective row selection, one end-log call with the empty grid key is emitted.
		/// Otherwise the containing grid frames the code per selection mode; when no grid is found,
		/// only the final Do statement is appended.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				DoUserEndEvent(this.ActivityLogClass, ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.ActionInternalName, ActivityLog.EmptyGridKey, sb);
			}
			else
			{
				BaseGridNode gridNode = GetContainerGrid(this);
				if (gridNode != null)
				{
					RowSelectionEnum rowSelection = this.EffectiveRowSelection();
					switch (rowSelection)
					{
						case RowSelectionEnum.Single:
							// In single mode the log call sits between the grid's selected-item
							// start and end code, so it can refer to the selected row.
							gridNode.DoUserSingleSelectedItemEvent(sb);
							if (ActivityLogValue == ActivityLogValue.Yes)
							{
								var gridKey = new ActivityLog.GridKey();
								// The key holds one entry per grid item that GetGridKeyItemLogData
								// accepts; items it rejects are skipped.
								foreach (IGridItem gridItem in gridNode.GridItems)
								{
									string attName;
									string value;
									if (!GetGridKeyItemLogData(gridItem, out attName, out value))
									{
										continue;
									}
									gridKey.Set(attName, value, ((Expression)gridItem));
								}
								DoUserEndEvent(this.ActivityLogClass, ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.ActionInternalName, gridKey, sb);
							}
							gridNode.DoUserSingleSelectedItemEndEvent(sb);
							break;
						case RowSelectionEnum.Multiple:
							// In multiple mode the start-log call, keyed by SelectedRowsKey, comes
							// before the grid's multi-selection code, and the end-log call comes
							// after its end code.
							if (ActivityLogValue == ActivityLogValue.Yes)
							{
								DoUserStartEvent(this.ActivityLogDefaultItems, this.ActionInternalName, ActivityLog.SelectedRowsKey, null, sb);
							}
							gridNode.DoUserMultipleSelectedItemEvent(sb);
							if (ActivityLogValue == ActivityLogValue.Yes)
							{
								(string, string) expressionToLog = default((string, string));
								// expressionToLog is passed by ref on every pass, so each accepted
								// item may change it before its eval statement is added.
								foreach (IGridItem gridItem in gridNode.GridItems)
								{
									string attName;
									string value;
									if (!GetGridKeyItemLogData(gridItem, out attName, out value))
									{
										continue;
									}
									if (!ActivityLog.GetExpressionToLog((ITypedObject)gridItem, attName, value, ref expressionToLog))
									{
										continue;
									}
									FormFormulaHelper.AddEvalStatement(expressionToLog.Item1, expressionToLog.Item2, sb);
								}
								// The log statement follows the per-item eval statements of the
								// same iteration.
								FormFormulaHelper.AddEvalLogStatement(this.ActivityLogItems, sb);
							}
							gridNode.DoUserMultipleSelectedItemEndEvent(sb);
							if (ActivityLogValue == ActivityLogValue.Yes)
							{
								DoUserEndEvent(ActivityLog.CurrentLog, this.ActivityLogClass, sb);
							}
							break;
						default:
							// Only Single and Multiple are handled; any other mode produces a
							// warning and no grid code.
							Warning.DoNotLocalize("Unhandled Row Selection mode in grid " + gridNode.Name + ".");
							break;
					}
				}
			}
			// Every path ends here, so the user subroutine runs after any logging and selection
			// code; no line break is added before it.
			sb.Append($"Do {this.FormMethodName("UserSub")}");
		}
	}
}

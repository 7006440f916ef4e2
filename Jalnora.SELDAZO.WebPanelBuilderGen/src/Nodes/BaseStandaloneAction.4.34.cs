/*
 * Emits generated event-code text for an action node that stands alone rather than inside a combo
 * list. GetSecurityCode adds a per-action authorization check. IInitialize.Initialize decides
 * whether the current event should initialize the action, then branches on ActionType to produce
 * text, image or button setup code. ShowAction and HideAction write visibility statements.
 * DoUserEvent wraps activity logging around the grid's row-selection loop and then calls the
 * action's user subroutine. Every method appends to a caller-supplied StringBuilder or returns
 * strings, and the tabs argument sets the indentation of the generated lines.
 */
using System;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Core.BaseNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Generation;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Extensibility.Methodology;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.WebNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelDesigner.WebNodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Udm.Framework.Models.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Web;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using static Jalnora.SELDAZO.Common.Nodes.Action;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	[MethodDef("UserSub", MethodType_Enum.Range, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Range, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'")]
	[VariableDef("Action", VariableVisibilityType_Enum.Form, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Range, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction: NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty {

		/// <summary>
		/// With security off, the base implementation decides the output. With security on, the
		/// loaded ActivityList is checked at position beforeIndex, and the control is hidden when
		/// that entry is not authorized. For example, with beforeIndex 3 the code tests Item(3) and
		/// returns afterIndex 4, so the next secured node checks the following entry.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex) {
			if (!HasSecurityEnabled) {
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
			StringBuilder loadSDTSB = new StringBuilder();
			StringBuilder permissionSB = new StringBuilder();
			loadSDTSB.Append(GenerateSecuritySDTLoadCode(tabs));
			permissionSB.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex, tabs);
			permissionSB.AppendFormat("\r\n{1}\t{0}.Visible = False", Name, tabs);
			permissionSB.AppendFormat("\r\n{0}EndIf", tabs);
			// This action uses exactly one slot of the activity list, so the caller's index moves
			// forward by one.
			afterIndex = beforeIndex + 1;
			loadSDT = loadSDTSB.ToString();
			checkPermission = permissionSB.ToString();
			return true;
		}

		/// <summary>
		/// Smooth UX panels initialize actions on Refresh and skip Start, while other panels do the
		/// reverse. Event types other than these two pass both checks. Combo actions, actions whose
		/// parent ActionsNode initializes them itself, and Load-initialized actions outside Load
		/// produce an empty string, which keeps the code from being emitted twice.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index) {
			bool isSmoothUXPanel = ((WebFormNode)base.FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !isSmoothUXPanel)
				return string.Empty;
			if (event_type == Event_Type.Start && isSmoothUXPanel)
				return string.Empty;
			if (IsComboAction)
				return string.Empty;
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;
			ActionsNode parentActionsNode = Parent as ActionsNode;
			if (parentActionsNode != null && parentActionsNode.HandlesActionInitialization)
				return string.Empty;
			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Any ActionType other than Text, Image or Button appends nothing.
		/// </summary>
		public void GenerateActionInitializationCode( string tabs,  StringBuilder sb) {
			switch(this.ActionType) {
			case ActionTypeEnum.Text:
				GenerateTextActionInitializationCode(tabs, sb);
				break;
			case ActionTypeEnum.Image:
				GenerateImageActionInitializationCode(tabs, sb);
				break;
			case ActionTypeEnum.Button:
				GenerateButtonActionInitializationCode(tabs, sb);
				break;
			}
		}
		/// <summary>
		/// The statement is indented one tab deeper than tabs, so it fits inside a block the caller
		/// has already opened.
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb){
			sb.AppendFormat("\r\n\t{1}{0}.Visible = True", Name, tabs);
		}

		/// <summary>
		/// A combo action is an item of its combo's variable, so it is removed from that list by
		/// Name instead of having its visibility changed.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb){
			if (IsComboAction) {
				ComboNode combo = GetContainerCombo(this) as ComboNode;
				sb.AppendFormat(@"&{0}.RemoveItem(""{1}"")", combo.GetVariableName("Combo"), Name);
			} else {
				sb.AppendFormat("\r\n{1}{0}.Visible = False", Name, tabs);
			}
		}

		/// <summary>
		/// A null Condition and a Condition that renders as an empty string are treated the same:
		/// only the tooltip is set. With a condition, DisableType decides whether the Visible or
		/// the Enabled property is toggled, and the Else branch also clears the tooltip.
		/// </summary>
		void GenerateButtonActionInitializationCode( string tabs,  StringBuilder sb) {
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString())) {
				sb.AppendFormat(string.Concat("\r\n", tabs,  "If ({0})"), this.Condition.ToString());
				sb.AppendFormat(string.Concat("\r\n\t", tabs,  "{0}.{2} = True"), this.Name, tabs, this.DisableType == DisableType_Enum.Visible ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip)) {
					sb.AppendFormat(string.Concat("\r\n\t", tabs,  "{0}.TooltipText = \"{1}\""), this.Name, this.Tooltip);
				}
				sb.AppendFormat(string.Concat("\r\n", tabs,  "Else"));
				sb.AppendFormat(string.Concat("\r\n\t", tabs,  "{0}.{2} = False"), this.Name, tabs, this.DisableType == DisableType_Enum.Visible ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.Name, tabs);
				sb.AppendFormat(string.Concat("\r\n", tabs,  "EndIf"));
			} else {
				if (!string.IsNullOrEmpty(this.Tooltip)) {
					// The trailing line break is written only on this path.
					sb.AppendFormat(string.Concat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n"), this.Name, this.Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// A text action is shown through its form variable: the caption is assigned to the
		/// variable, and its tooltip and toggle properties are set on the variable rather than on
		/// the control Name.
		/// </summary>
		void GenerateTextActionInitializationCode( string tabs,  StringBuilder sb) {
			if (this.Condition == null || string.IsNullOrEmpty(this.Condition.ToString())) {
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", this.GetVariableName(this.ActionVariable), this.Caption, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", this.GetVariableName(this.ActionVariable), Tooltip, tabs);
				return;
			} else {
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ToString(), tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", this.GetVariableName(this.ActionVariable), Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", this.GetVariableName(this.ActionVariable), tabs, this.DisableType == DisableType_Enum.Visible ? "Visible" : "Enabled");
				
				if (!string.IsNullOrEmpty(Tooltip)) {
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", this.GetVariableName(this.ActionVariable), Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{1}Else", this.GetVariableName(this.ActionVariable), tabs);
				// The failing branch assigns an empty caption, so no stale text is left showing.
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", this.GetVariableName(this.ActionVariable), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", this.GetVariableName(this.ActionVariable), tabs, this.DisableType == DisableType_Enum.Visible ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", this.GetVariableName(this.ActionVariable), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
		}

		/// <summary>
		/// The image name is resolved once against the model and reused in both branches.
		/// </summary>
		void GenerateImageActionInitializationCode( string tabs,  StringBuilder sb) {
			string image = (string)this.Image.GetImageName(FormDesignerPart.Model);
			if (this.Condition == null || string.IsNullOrEmpty(this.Condition.ToString())) {
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", Name, image, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", Name, Tooltip, tabs);
			} else {
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ToString(), tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", Name, image, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", Name, tabs, this.DisableType == DisableType_Enum.Visible ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", Name, Tooltip, tabs);

				sb.AppendFormat("\r\n{2}Else", this.Name, this.Tooltip, tabs);
				// A disabled image is loaded only when one is configured. Otherwise the enabled
				// image stays and only the property picked by DisableType changes.
				if (this.DisableImage != null) {
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", Name, this.DisableImage.GetImageName(FormDesignerPart.Model), tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", Name, tabs, this.DisableType == DisableType_Enum.Visible ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", Name, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
		}

		/// <summary>
		/// The generated user event first emits any activity logging, then always ends with a Do of
		/// the UserSub method. Logging depends on the row selection in effect: with none, one entry
		/// is logged with an empty grid key. Inside a grid, logging is placed inside the grid's
		/// row-selection code. If no container grid is found, only the Do line is emitted.
		/// </summary>
		public void DoUserEvent( StringBuilder sb) {
			if (EffectiveRowSelection() == RowSelectionEnum.None) {
				LogActivity(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, ActivityLog.GridKey.Empty, sb);
			} else {
				BaseGridNode container = GetContainerGrid(this);
				if (container != null) {
					RowSelectionEnum rowSelection = EffectiveRowSelection();
					switch(rowSelection) {
					case RowSelectionEnum.Single: {
						container.GenerateSingleRowSelectionStart(sb);
						// In single selection, a grid key is built from each grid item that yields
						// a reference table and column. It is logged once, inside the selected-row
						// block.
						if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Always) {
							ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
							foreach (IGridItem gridItem in container.GridItems) {
								if (!GetGridKeyItemLogData(gridItem, out string refTable, out string refColumn))
									continue;
								gridKey.Add(refTable, refColumn, gridItem.TypedObject);
							}
							LogActivity(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, gridKey, sb);
						}
						container.GenerateSingleRowSelectionEnd(sb);
					}
					break;
					case RowSelectionEnum.Multiple: {
						// In multiple selection, the log header is written before the row loop
						// opens. One expression per key item is added inside the loop, and the log
						// is saved only after the loop closes, so every selected row goes into a
						// single entry.
						if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Always) {
							LogActivity(ActivityLogDefaultItems, Name, PatternModule.ActivityLog, null, sb);
						}
						container.GenerateMultipleRowSelectionStart(sb);
						if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Always) {
							(string, string) expression = default;
							foreach (IGridItem gridItem in container.GridItems) {
								if (!GetGridKeyItemLogData(gridItem, out string refTable, out string refColumn))
									continue;
								if (!ActivityLog.GetExpressionToLog((ITypedObject)gridItem.TypedObject, refTable, refColumn, ref expression))
									continue;
								AppendActivityLogExpression(expression.Item1, expression.Item2, sb);
							}
							LogActivityItems(ActivityLogItems, sb);
						}
						container.GenerateMultipleRowSelectionEnd(sb);
						if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Always) {
							SaveActivityLog(ActivityLog.CurrentSettings, ActivityLogClass, sb);
						}
					}
					break;
					default:
						// The error is reported, but the Do line below is still appended.
						ReportError($"Unhandled Row Selection mode in grid {container}.");
						break;
					}
				}
			}

			sb.Append("Do " + GetMethodName("UserSub"));
		}
	}
}

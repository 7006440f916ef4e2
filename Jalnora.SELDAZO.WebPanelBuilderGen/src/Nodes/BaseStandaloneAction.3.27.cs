/*
 * Emits source-code text for a standalone action node of a web panel, appending statements to
 * caller-supplied StringBuilders. IInitialize.Initialize first checks the event type, Smooth UX
 * mode, combo membership, Load-event initialization and the parent's HandlesActionInitialization
 * flag. It then hands off to GenerateActionInitializationCode, which picks one of three builders
 * by ActionType; each builder wraps its statements in the same If/Else/EndIf shape when a
 * Condition is present. GetSecurityCode adds a permission check tied to a position in the parent
 * group and returns the next position. DoUserEvent wraps the call to the user subroutine with
 * activity-log and row-selection code that depends on the enclosing grid.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Architecture.Common.Collections.Generic;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Expressions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Types;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.IO;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Framework.AttachedCode;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Objects.Metadata;

using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using ActivityLogValue = LanviRa.Utils.ActivityLogValue;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.NodeProcedureCall, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.NodeProcedureCall, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("Event", MethodType_Enum.NodeEvent, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.NodeEvent, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.NodeProcedureCall, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Member, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Name, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    abstract public partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Returns null whatever method definition is passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

        /// <summary>
        /// Answers false for every method definition passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

        /// <summary>
        /// With security enabled, loadSDT receives the base class's SDT load code and
        /// checkPermission receives an If block that hides the control when item beforeIndex of the
        /// parent group's variable is not authorized. afterIndex is beforeIndex + 1, so beforeIndex
        /// 3 checks Item(3) and returns 4 for the next caller. Without security, the base
        /// implementation fills all three outputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder securityLoadCode;
			if (this.HasSecurityEnabled)
			{
				securityLoadCode = new StringBuilder();
				securityLoadCode.Append(base.GenerateSecuritySDTLoadCode(tabs));
				var checkPermissionStatement = new StringBuilder();
				// Argument order matters here: {0} is the parent's Group name, {1} the item index
				// and {2} the indentation.
				checkPermissionStatement.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", (Parent as ActionsNode).Group, beforeIndex, tabs);
				checkPermissionStatement.AppendFormat("\r\n{1}\t{0}.Visible = False", InternalName, tabs);
				checkPermissionStatement.AppendFormat("\r\n{0}EndIf", tabs);
				checkPermission = checkPermissionStatement.ToString();
				afterIndex = beforeIndex + 1;
				loadSDT = securityLoadCode.ToString();
				return true;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

        /// <summary>
        /// The two Smooth UX checks pair up: without Smooth UX, Refresh yields nothing and Start is
        /// used; with Smooth UX, Start yields nothing and Refresh is used. The remaining guards
        /// then drop combo actions and defer to the parent ActionsNode when it handles
        /// initialization.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool isSmoothUx = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !isSmoothUx)
			{
				return string.Empty;
			}
			if(event_type == Event_Type.Start && isSmoothUx)
			{
				return string.Empty;
			}
			if (this.IsComboAction) {
				return string.Empty;
			}
			// An action initialized in the Load event produces code only for Load, so other event
			// types return empty and the statements are not emitted twice.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load) {
				return string.Empty;
			}
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
			{
				return String.Empty;
			}
			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Action types other than Button, Text and Image append nothing to sb.
			switch (ActionType)
			{
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(tabs, sb);
					break;
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(tabs, sb);
					break;
				case ActionTypeEnum.Image:
					GenerateImageActionInitializationCode(tabs, sb);
					break;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowAction(string tabs, StringBuilder sb)
		{
			// Indents one tab deeper than tabs and starts on a new line.
			sb.AppendFormat("\r\n\t{1}{0}.Visible = True", InternalName, tabs);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo element is removed from the combo found two levels up, by its ItemName,
			// rather than hidden. This line gets no leading newline or indentation.
			if (this.IsComboElement) {
				ComboNode combo = ((Parent as BaseIterator<Node>).Parent as ComboNode);
				sb.AppendFormat("&{0}.RemoveItem(\"{1}\")", combo.Combo, ItemName);
				return;
			}
			sb.AppendFormat("\r\n{1}{0}.Visible = False", InternalName, tabs);
		}

        /// <summary>
        /// When the Condition renders to non-empty text, emits an If/Else/EndIf. The True branch
        /// sets Visible or Enabled (Visible when DisableType is Show) and the tooltip; the Else
        /// branch sets the same property to False and clears the tooltip. With condition "&amp;x
        /// &gt; 0", InternalName "Save" and DisableType Show, the first two lines are "If (&amp;x
        /// &gt; 0)" and "\tSave.Visible = True". Without a condition, only a tooltip line is
        /// emitted, followed by a trailing newline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Skips the conditional form both for a null Condition and for one whose expression
			// text is empty.
			if (Condition != null && !String.IsNullOrEmpty((Condition as IExpressionNode).ToExpressionString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", (Condition as IExpressionNode).ToExpressionString(), tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", InternalName, tabs, DisableType == DisableTypeEnum.Show ? "Visible" : "Enabled");
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", InternalName, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", InternalName, tabs, DisableType == DisableTypeEnum.Show ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", InternalName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", InternalName, Tooltip, tabs);
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !String.IsNullOrEmpty((Condition as IExpressionNode).ToExpressionString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", (Condition as IExpressionNode).ToExpressionString(), tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", GetOutputVariableName(GetControl()), Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", GetOutputVariableName(GetControl()), tabs, DisableType == DisableTypeEnum.Show ? "Visible" : "Enabled");
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", GetOutputVariableName(GetControl()), Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", GetOutputVariableName(GetControl()), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", GetOutputVariableName(GetControl()), tabs, DisableType == DisableTypeEnum.Show ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", GetOutputVariableName(GetControl()), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				// With no condition, the caption is always assigned, even when Tooltip is empty.
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", GetOutputVariableName(GetControl()), Caption, tabs);
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", GetOutputVariableName(GetControl()), Tooltip, tabs);
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			var sImage = Image.GetPropertyValue<string>(Properties.WBGenerator.WebControlImageURL.Name) ?? Image.GetPropertyValue<string>(Properties.WBGenerator.ImageExternalURL.Name);
			if (Condition != null && !String.IsNullOrEmpty((Condition as IExpressionNode).ToExpressionString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", (Condition as IExpressionNode).ToExpressionString(), tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", InternalName, sImage, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", InternalName, tabs, DisableType == DisableTypeEnum.Show ? "Visible" : "Enabled");
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", InternalName, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				// The disabled branch swaps the picture only when DisableImage is set, using the
				// same property fallback; otherwise the enabled image stays in place.
				if (DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", InternalName, DisableImage.GetPropertyValue<string>(Properties.WBGenerator.WebControlImageURL.Name) ?? DisableImage.GetPropertyValue<string>(Properties.WBGenerator.ImageExternalURL.Name), tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", InternalName, tabs, DisableType == DisableTypeEnum.Show ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", InternalName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", InternalName, sImage, tabs);
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", InternalName, Tooltip, tabs);
				}
			}
		}

        /// <summary>
        /// Builds the call to the user subroutine and precedes it with code chosen by the effective
        /// row selection. None logs the activity directly. Single builds a grid key from the grid
        /// items and selects the row. Multiple surrounds per-row key logging with the grid's start
        /// and end code. A missing grid or any other mode emits only the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoUserEvent(StringBuilder sb)
		{
			// The subroutine name comes from the UserSub method definition, whose pattern is
			// 'U_{InternalName}'.
			string userSub = "Do " + GetCompleteMethodName("UserSub");
			if (this.EffectiveRowSelection() == RowSelectionEnum.None) {
				// ActivityLogValue is passed through here rather than tested, and the new-modes
				// placeholder stands in for a grid key.
				ActivityLogHelper.GenerateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.ItemName, ActivityLogHelper.NEW_MODES_PARM_PLACE_HOLDER, sb);
				sb.Append(userSub);
				return;
			}
			BaseGridNode grid = this.GetContainerGrid();
			// Without a containing grid no row context exists, so no activity log is written even
			// though row selection is set.
			if (grid == null)
			{
				sb.Append(userSub);
				return;
			}
			RowSelectionEnum rowSelection = this.EffectiveRowSelection();
			if (rowSelection == RowSelectionEnum.Single) {
				grid.GenerateBeforeRowUserDefinedCode(sb);
				// Only grid items for which GetGridKeyItemLogData returns true contribute to the
				// key, each with its name, type and element.
				if (ActivityLogValue == ActivityLogValue.Yes) {
					var gridKey = new ActivityLog.GridKey();
					foreach (IGridItem gridItem in grid.GridItems) {
						string keyName;
						string keyType;
						if (GetGridKeyItemLogData(gridItem, out keyName, out keyType)) {
							gridKey.Add(keyName, keyType, gridItem.Element);
						}
					}
					ActivityLogHelper.GenerateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.ItemName, gridKey, sb);
				}
				grid.GenerateSelectedRowCode(sb);
				sb.Append(userSub);
				return;
			}
			// Any mode other than None, Single or Multiple falls through to a debug message and
			// the bare call.
			if (rowSelection != RowSelectionEnum.Multiple) {
				Log.DebugFormat("Unhandled Row Selection mode in grid {0}.", grid.GetName());
				sb.Append(userSub);
				return;
			}
			// The default-items entry is written before the grid's start code and the save after
			// its end code. The key and item entries sit between them.
			if (ActivityLogValue == ActivityLogValue.Yes) {
				ActivityLogHelper.GenerateDefaultItemsActivityLog(ActivityLogDefaultItems, this.ItemName, ActivityLogHelper.MULTI_ROW_PARM_PLACE_HOLDER, null, sb);
			}
			grid.GenerateMultipleRowSelectionStartCode(sb);
			if (ActivityLogValue == ActivityLogValue.Yes) {
				// The tuple is reused by ref for every grid item; a key is logged only when both
				// GetGridKeyItemLogData and GetExpressionToLog return true.
				var keyExpression = default((string, string));
				foreach (IGridItem gridItem in grid.GridItems) {
					string keyName;
					string keyType;
					if (GetGridKeyItemLogData(gridItem, out keyName, out keyType)
						&& ActivityLog.GetExpressionToLog((ITypedObject)gridItem.Element, keyName, keyType, ref keyExpression)) {
						ActivityLogHelper.GenerateGridKeyItemLog(keyExpression.Item1, keyExpression.Item2, sb);
					}
				}
				ActivityLogHelper.GenerateActivityLogItems(ActivityLogItems, sb);
			}
			grid.GenerateMultipleRowSelectionEndCode(sb);
			if (ActivityLogValue == ActivityLogValue.Yes) {
				// Saves under the fixed multi-row activity id, immediately before the subroutine
				// call.
				ActivityLogHelper.GenerateActivityLogSave(ActivityLogHelper.MULTI_ROW_ACTIVITY_ID, ActivityLogClass, sb);
			}
			sb.Append(userSub);
		}
    }
}

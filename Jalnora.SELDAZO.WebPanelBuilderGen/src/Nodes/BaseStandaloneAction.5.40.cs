/*
 * Generates source text for a standalone web-panel action: a security check, initialization code
 * for one event, statements that show or hide it, and the body of its user event with activity
 * logging. Initialize picks which event receives initialization from the event type, the smooth UX
 * flag, combo membership and the parent node, then dispatches on ActionType to the button, text or
 * image writer. All writers append to a caller-supplied StringBuilder. DoUserEvent emits log setup
 * first, then the Do call to the user subroutine, then the log-value assignments and the final log
 * write.
 */
using System;
using System.Text;
using Jalnora.Genexus.Common;

using LanviRa.Utils;
using Jalnora.SELDAZO.Writer;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Local, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Global, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Global, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "{InternalName}", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region IMethodsGenerator

		/// <summary>
		/// When security is enabled, one ActivityList slot is used: the code checks
		/// Item(beforeIndex) and returns afterIndex one higher. For example, beforeIndex 3 checks
		/// Item(3) and hands 4 to the next action. Without security, the base implementation fills
		/// the out values.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder secInit = null;
			StringBuilder secCheck = null;

			if (HasSecurityEnabled)
			{
				secInit = new StringBuilder();
				secInit.AppendFormat(GenerateSecuritySDTLoadCode(tabs));
				loadSDT = secInit.ToString();

				secCheck = new StringBuilder();
				// {0} is the prefixed ActivityList variable, {1} the slot index and {2} the
				// indentation; an unauthorized slot hides the control.
				secCheck.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", KBNode.GetVariablePrefix(this) + "ActivityList", beforeIndex, tabs);
				secCheck.AppendFormat("\r\n{1}	{0}.Visible = False", this.GetInternalName(), tabs);
				secCheck.AppendFormat("\r\n{0}EndIf", tabs);
				checkPermission = secCheck.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		#endregion

		#region IInitialize

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// A root that is not a WebFormNode counts as having no smooth UX.
			bool pageHasSmoothUX = base.FormDesignerPart.RootElement is WebFormNode && (base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			if (event_type == Event_Type.Refresh && !pageHasSmoothUX) //Initialization for Refresh is done for Smooth UX only.
				return string.Empty;

			if (event_type == Event_Type.Start && pageHasSmoothUX) //... and initialization for Start event is done for regular forms only.
				return string.Empty;

			if (IsComboAction) //ComboNode generates its own initialization code
				return string.Empty;

			// Actions initialized in the Load event emit nothing for any other event type.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			// When the parent ActionsNode handles action initialization, this node emits nothing
			// itself.
			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
				return string.Empty;

			StringBuilder sb = new StringBuilder();

			GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}

		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// ActionType values other than Button, Text and Image append nothing.
			switch (this.ActionType)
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

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The emitted line carries an extra tab ahead of tabs, unlike HideAction.
			sb.AppendLine(Invariant("\r\n	{1}{0}.Visible = True", this.GetInternalName(), tabs));
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo action is hidden by removing its item from the parent combo; if the parent
			// is not a ComboNode, nothing is written and tabs is ignored.
			if (IsComboAction)
			{
				ComboNode parentNode = this.Parent as ComboNode;
				if (parentNode != null)
					sb.AppendLine("&" + parentNode.GetInternalName("Combo") + ".RemoveItem(\"" + this.GetInternalName() + "\")");
			}
			else
				sb.AppendLine(Invariant("\r\n{1}{0}.Visible = False", this.GetInternalName(), tabs));
		}

		void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// A null Condition, or one that normalizes to an empty string, counts as no condition.
			if (this.Condition != null && !string.IsNullOrEmpty(ExpressionHelper.Normalize(this.Condition)))
			{
				sb.AppendFormat("\r\n{1}If ({0})", ExpressionHelper.Normalize(this.Condition), tabs);

				// DisableType Visible toggles the Visible property; any other value toggles
				// Enabled.
				sb.AppendFormat("\r\n	{1}{0}.{2} = True", this.GetInternalName(), tabs, this.DisableType == EnumDisableType.Visible ? "Visible" : "Enabled");

				if (Tooltip != null && Tooltip.Length > 0)
					sb.AppendFormat("\r\n	{2}{0}.TooltipText = \"{1}\"", this.GetInternalName(), Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n	{1}{0}.{2} = False", this.GetInternalName(), tabs, this.DisableType == EnumDisableType.Visible ? "Visible" : "Enabled");
				// The Else branch always clears the tooltip, even when no tooltip is configured.
				sb.AppendFormat("\r\n	{1}{0}.TooltipText = \"\"", this.GetInternalName(), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (Tooltip != null && Tooltip.Length > 0)
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.GetInternalName(), Tooltip, tabs);
		}

		void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(ExpressionHelper.Normalize(this.Condition)))
			{
				sb.AppendFormat("\r\n{1}If ({0})", ExpressionHelper.Normalize(this.Condition), tabs);
				// Text actions work through the variable named after the caption attribute, which
				// receives the Caption text.
				sb.AppendFormat("\r\n{2}	&{0} = \"{1}\"", this.GetAttributeName(GetCaptionAttribute()), this.Caption, tabs);
				sb.AppendFormat("\r\n{1}	&{0}.{2} = True", this.GetAttributeName(GetCaptionAttribute()), tabs, this.DisableType == EnumDisableType.Visible ? "Visible" : "Enabled");

				if (Tooltip != null && Tooltip.Length > 0)
					sb.AppendFormat("\r\n{2}	&{0}.Tooltiptext = \"{1}\"", this.GetAttributeName(GetCaptionAttribute()), Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);
				// The Else branch blanks the caption variable before disabling or hiding it.
				sb.AppendFormat("\r\n{1}	&{0} = !\"\"", this.GetAttributeName(GetCaptionAttribute()), tabs);
				sb.AppendFormat("\r\n{1}	&{0}.{2} = False", this.GetAttributeName(GetCaptionAttribute()), tabs, this.DisableType == EnumDisableType.Visible ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}	&{0}.Tooltiptext = \"\"", this.GetAttributeName(GetCaptionAttribute()), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", this.GetAttributeName(GetCaptionAttribute()), this.Caption, tabs);

				if (Tooltip != null && Tooltip.Length > 0)
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", this.GetAttributeName(GetCaptionAttribute()), Tooltip, tabs);
			}
		}
	
		void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image path is resolved once, before branching, and used in both the conditional
			// and unconditional forms.
			string imagePath = this.Image.GetPathInformation(this.Root as DataProviderBaseNode);

			if (this.Condition != null && !string.IsNullOrEmpty(ExpressionHelper.Normalize(this.Condition)))
			{
				sb.AppendFormat("\r\n{1}If ({0})", ExpressionHelper.Normalize(this.Condition), tabs);
				sb.AppendFormat("\r\n	{2}{0}.FromImage({1})", this.GetInternalName(), imagePath, tabs);
				sb.AppendFormat("\r\n	{1}{0}.{2} = True", this.GetInternalName(), tabs, this.DisableType == EnumDisableType.Visible ? "Visible" : "Enabled");

				if (this.Tooltip != null && this.Tooltip.Length > 0)
					sb.AppendFormat("\r\n	{2}{0}.TooltipText = \"{1}\"", this.GetInternalName(), Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);

				// The control switches to a disabled image only when DisableImage is set;
				// otherwise it keeps the normal image.
				if (this.DisableImage != null)
					sb.AppendFormat("\r\n	{2}{0}.FromImage({1})", this.GetInternalName(), 
					this.DisableImage.GetPathInformation(this.Root as DataProviderBaseNode), tabs);

				sb.AppendFormat("\r\n	{1}{0}.{2} = False", this.GetInternalName(), tabs, this.DisableType == EnumDisableType.Visible ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n	{1}{0}.TooltipText = \"\"", this.GetInternalName(), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.GetInternalName(), imagePath, tabs);

				if (this.Tooltip != null && this.Tooltip.Length > 0)
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.GetInternalName(), Tooltip, tabs);
			}
		}
		
		#endregion

		public void DoUserEvent(StringBuilder sb)
		{
			// Activity logging takes a grid-aware form when the action sits inside a container
			// grid, and uses this node's own row otherwise.
			BaseGridNode parentNode = GetContainerGrid(this);

			if (parentNode != null)
			{
				// With single row selection, the grid generates the log entry from its own
				// settings.
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{

					parentNode.GenerateActivityLog(sb);
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// Multiple selection does not allow the OneRecord level, so it is raised to
					// Detailed; this changes the node's property and does not affect only this
					// call.
					if (ActivityLogValue == ActivityLogValue.OneRecord)
						ActivityLogValue = ActivityLogValue.Detailed;

					// Collects the key name, value and grid row of each grid item. Items for which
					// GetGridKeyItemLogData returns false are skipped.
					ActivityLog.GridKey insertAfterDictionary = new LanviRa.Utils.ActivityLog.GridKey();
					foreach (IGridItem item in parentNode.GridItems)
					{
						string actName, actValue;
						if (!GetGridKeyItemLogData(item, out actName, out actValue))
							continue;
						insertAfterDictionary.Add(actName, actValue, item.GridRow);
					}
					parentNode.GenerateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetInternalName(),
						insertAfterDictionary, sb);
				}
				else
				{
					// Any row selection mode other than Single or Multiple stops generation.
					throw new InvalidOperationException("Unhandled Row Selection mode in grid " + parentNode.Description + ".");
				}
			}
			else
			{
				ActivityLog.GenerateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetInternalName(), this.GetRow(), sb);
			}

			// The user subroutine runs after log setup and before the logged values are assigned.
			sb.AppendLine("Do " + GetInternalName(Invariant("UserSub")));

			// In each tuple, Item1 and Item2 resolve the expression and Item3 is the LogMessage
			// slot. For example, a tuple with Item3 = 2 that resolves to &X produces
			// SetAttribute(&LogMessage.Item(2), "Value", &X). Tuples that cannot be resolved are
			// skipped.
			foreach (Tuple<string, string, int> logNode in ActivityLogItems)
			{
				ValueTuple<string, string> expressionToLog = default(ValueTuple<string, string>);
				if (!LanviRa.Utils.ActivityLog.GetExpressionToLog(this.GetKBObject(), logNode.Item1, logNode.Item2, ref expressionToLog))
					continue;

				sb.AppendFormat("SetAttribute(&LogMessage.Item({0}), \"Value\", {1})", logNode.Item3, expressionToLog.Item1);
				sb.AppendLine();
			}
			// The log message is written once, after every resolvable item has been assigned.
			ActivityLog.GenerateWriteLogMessage(ActivityLogDefaultItems, this.GetInternalName(), this.ActivityLogName, null, sb);
		}
	}
}

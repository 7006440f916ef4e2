/*
 * Builds the event-language source text for a standalone action (button, text or image) in a
 * generated web panel, always appending to a StringBuilder the caller supplies. Initialize filters
 * by event type, smooth UX, combo membership, load-event initialization and the parent ActionsNode
 * before dispatching on ActionType to one of three generators. Each generator emits either a
 * conditional If/Else/EndIf block or, with no condition, only the unconditional statements.
 * GetSecurityCode consumes one slot of the form's activity list per secured action. DoUserEvent
 * wraps activity-log code in row-selection event code and always finishes with a call to the user
 * sub.
 */
using System;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Core.UI.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Interfaces;
using Jalnora.Udm.Framework.Navigation;
using LanviRa.Utils;
using Jalnora.Udm.Framework.Dependencies;
using Jalnora.SELDAZO.Common;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.UserControl;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[Generator.VariableDef("Activity")]
	[Generator.ControlDef("ActionControl", Generator.ControlType_Enum.Private, Generator.ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[Generator.VariableDef("Action", Generator.VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IInitialize
	{
		/// <summary>
		/// With security enabled, loadSDT comes from GenerateSecuritySDTLoadCode and
		/// checkPermission hides the control when activity-list item beforeIndex is not authorized;
		/// afterIndex is beforeIndex plus one, so beforeIndex 3 checks Item(3) and hands 4 to the
		/// next caller. Otherwise the base implementation decides all three outputs.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission,
			out int afterIndex)
		{
			if (this.HasSecurityEnabled)
			{
				StringBuilder sbLoad = new StringBuilder();
				sbLoad.Append(GenerateSecuritySDTLoadCode(tabs));
				StringBuilder sb = new StringBuilder();
				// The activity list is taken from the nearest WebFormNode ancestor, and
				// FirstOrDefault is dereferenced directly, so the action is expected to sit under
				// a WebFormNode.
				sb.Append($"\r\n{tabs}If not &{Node.RecurseParents(this).OfType<WebFormNode>().FirstOrDefault().ActivityList}.Item({beforeIndex}).IsAuthorized");
				sb.Append($"\r\n{tabs}\t{this.InternalName}.Visible = False");
				sb.Append($"\r\n{tabs}EndIf");
				checkPermission = sb.ToString();
				loadSDT = sbLoad.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// Returns an empty string in each skip case, so only one of Start (without smooth UX) or
		/// Refresh (with smooth UX) ever produces initialization code for this action.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// The root element of the form designer part is cast directly to WebFormNode, so any
			// other root type throws here.
			bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			if (event_type == Event_Type.Refresh && !hasSmoothUX) return string.Empty;

			if (event_type == Event_Type.Start && hasSmoothUX) return string.Empty;


			// Combo actions never emit initialization code; they appear only as items that
			// HideAction can remove from the combo.
			if (IsComboAction) {
				return string.Empty;
			}

			// Actions initialized in the Load event produce code only when event_type is Load, and
			// an empty string for every other event.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			// When the parent ActionsNode handles initialization itself, emitting code here would
			// initialize the action twice.
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
			{
				return string.Empty;
			}

			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// ActionType values other than Button, Text and Image append nothing to sb.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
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

		/// <summary>
		/// The verbatim format begins with a line break and a tab before tabs, so with tabs "\t"
		/// and InternalName "Btn" the appended line is "\t\tBtn.Visible = True".
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			const string format = @"
	{1}{0}.Visible = True";

			sb.Append(string.Format(format, this.InternalName, tabs));
		}

		/// <summary>
		/// For a combo action the parent is cast with as to ComboNode and dereferenced, and the
		/// RemoveItem statement has no leading line break, unlike the Visible = False branch.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb)
		{
			if (this.IsComboAction)
			{
				const string format_Combo = "&{0}.RemoveItem(\"{1}\")";
				var combo = this.Parent as ComboNode;
				sb.Append(string.Format(format_Combo, combo.CombosVariableInternalID, this.InternalName));
			}
			else
			{
				const string format = @"
{1}{0}.Visible = False";

				sb.Append(string.Format(format, this.InternalName, tabs));
			}
		}

		/// <summary>
		/// Uses the control name without an ampersand. DisableType Disabled toggles Enabled and any
		/// other value toggles Visible; the Else branch also clears the tooltip.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			const string formatTooltipWithIF = @"
	{2}{0}.TooltipText = ""{1}""";
			const string formatTooltipIF = @"
{2}{0}.TooltipText = ""{1}""
";
			const string formatIf = @"
{1}If ({0})";
			const string setProperty = @"
	{1}{0}.{2} = True";

			const string phrase01 = @"
	{2}{0}.{1} = False";

			const string phrase02 = @"
	{1}{0}.TooltipText = """"";

			// A null condition or an empty condition string both fall to the unconditional branch.
			if (Condition != null && !string.IsNullOrEmpty(Condition.ToGxConditionString())) {
				sb.Append(string.Format(formatIf, Condition.ToGxConditionString(), tabs));
				sb.Append(string.Format(setProperty, this.InternalName, tabs, (this.DisableType == DisableOptionsType.Disabled) ? "Enabled" : "Visible"));
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.Append(string.Format(formatTooltipWithIF, this.InternalName, this.Tooltip, tabs));
				}
				const string format = @"
{0}Else";
				sb.Append(string.Format(format, tabs));
				sb.Append(string.Format(phrase01, this.InternalName, (this.DisableType == DisableOptionsType.Disabled) ? "Enabled" : "Visible", tabs));
				sb.Append(string.Format(phrase02, this.InternalName, tabs));
				const string endIf = @"
{0}EndIf";

				sb.Append(string.Format(endIf, tabs));
			}
			else
			{
				// Without a condition, a button sets no Enabled or Visible property at all; it
				// only gets the tooltip, and only when Tooltip is non-empty.
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.Append(string.Format(formatTooltipIF, this.InternalName, this.Tooltip, tabs));
				}
			}
		}

		/// <summary>
		/// Unlike the button and image variants, every statement targets the ampersand-prefixed
		/// variable rather than the control, and the caption is assigned as the variable's value.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			const string formatTooltip = @"
{2}	&{0}.Tooltiptext = ""{1}""";
			const string formatTooltipIF = @"
{2}&{0}.Tooltiptext = ""{1}""";
			const string formatIf = @"
{1}If ({0})";

			const string formatCaption = @"
{2}	&{0} = ""{1}""";
			const string formatCaptionWithIF = @"
{2}&{0} = ""{1}""";
			const string formatEmptyCaption = @"
{1}	&{0} = !""""";

			const string setProperty = @"
{1}	&{0}.{2} = True";

			const string phrase01 = @"
{2}	&{0}.{1} = False";

			const string phrase02 = @"
{1}	&{0}.Tooltiptext = """"";

			// The value from GetVariableInternalID is the target for every caption, property and
			// tooltip statement below.
			var gridName = this.GetVariableInternalID();
			if (Condition != null && !string.IsNullOrEmpty(Condition.ToGxConditionString())) {
				sb.Append(string.Format(formatIf, Condition.ToGxConditionString(), tabs));
				sb.Append(string.Format(formatCaption, gridName, this.Caption, tabs));
				sb.Append(string.Format(setProperty, gridName, tabs, (this.DisableType == DisableOptionsType.Disabled) ? "Enabled" : "Visible"));
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.Append(string.Format(formatTooltip, gridName, this.Tooltip, tabs));
				}
				const string format = @"
{0}Else";
				sb.Append(string.Format(format, tabs));
				// In the Else branch the caption is set to an empty string before the property is
				// set to False, so a hidden or disabled text action shows no text.
				sb.Append(string.Format(formatEmptyCaption, gridName, tabs));
				sb.Append(string.Format(phrase01, gridName, (this.DisableType == DisableOptionsType.Disabled) ? "Enabled" : "Visible", tabs));
				sb.Append(string.Format(phrase02, gridName, tabs));
				const string endIf = @"
{0}EndIf";

				sb.Append(string.Format(endIf, tabs));
			}
			else
			{
				// Without a condition, the caption is always written, while the tooltip is written
				// only when Tooltip is non-empty.
				sb.Append(string.Format(formatCaptionWithIF, gridName, this.Caption, tabs));
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.Append(string.Format(formatTooltipIF, gridName, this.Tooltip, tabs));
				}
			}
		}

		/// <summary>
		/// Loads the picture with FromImage; when the condition fails, the control switches to
		/// DisableImage if one is set and otherwise keeps the image loaded in the If branch.
		/// </summary>
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			const string formatTooltip = @"
	{2}{0}.TooltipText = ""{1}""";
			const string formatTooltipIF = @"
{2}{0}.TooltipText = ""{1}""
";
			const string formatFromImageWithIF = @"
	{2}{0}.FromImage({1})";
			const string formatFromImage = @"
{2}{0}.FromImage({1})";
			const string formatIf = @"
{1}If ({0})";
			const string setProperty = @"
	{1}{0}.{2} = True";

			const string phrase01 = @"
	{2}{0}.{1} = False";

			const string phrase02 = @"
	{1}{0}.TooltipText = """"";

			// Image.ToString() supplies the FromImage argument in both branches; Image is not
			// checked for null here.
			var imageFormat = this.Image.ToString();

			if (Condition != null && !string.IsNullOrEmpty(Condition.ToGxConditionString())) {
				sb.Append(string.Format(formatIf, Condition.ToGxConditionString(), tabs));
				sb.Append(string.Format(formatFromImageWithIF, this.InternalName, imageFormat, tabs));
				sb.Append(string.Format(setProperty, this.InternalName, tabs, (this.DisableType == DisableOptionsType.Disabled) ? "Enabled" : "Visible"));
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.Append(string.Format(formatTooltip, this.InternalName, this.Tooltip, tabs));
				}
				const string format = @"
{0}Else";
				sb.Append(string.Format(format, tabs));
				if (this.DisableImage != null)
				{
					sb.Append(string.Format(formatFromImageWithIF, this.InternalName, DisableImage.ToString(), tabs));
				}
				sb.Append(string.Format(phrase01, this.InternalName, (this.DisableType == DisableOptionsType.Disabled) ? "Enabled" : "Visible", tabs));
				sb.Append(string.Format(phrase02, this.InternalName, tabs));
				const string endIf = @"
{0}EndIf";
				sb.Append(string.Format(endIf, tabs));
			}
			else
			{
				sb.Append(string.Format(formatFromImage, this.InternalName, imageFormat, tabs));
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.Append(string.Format(formatTooltipIF, this.InternalName, this.Tooltip, tabs));
				}
			}

		}

		public void DoUserEvent(StringBuilder sb)
		{
			// Without row selection there is no grid key, so ActivityLog.GridKey.Empty is passed
			// for the log.
			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				GenerateActivityLogCodeForGridItemProperties(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, ActivityLog.GridKey.Empty, sb);
			}
			else
			{
				// When no container grid is found, no selection or log code is emitted and only
				// the Do statement at the end is appended.
				BaseGridNode gridNode = GetContainerGrid(this);

				if (gridNode != null)
				{
					RowSelectionEnum rowSelection = this.EffectiveRowSelection();

					switch (rowSelection)
					{
						case RowSelectionEnum.Single:
							SingleSelectionEvent.GenerateEventCode(gridNode, sb);
							// Logging happens only for ActivityLogValue.RESULT, and it is placed
							// between GenerateEventCode and GenerateEndEventCode so it falls
							// inside the single-selection block.
							if (ActivityLogValue == ActivityLogValue.RESULT)
							{
								ActivityLog.GridKey key = new ActivityLog.GridKey();

								// Grid items for which GetGridKeyItemLogData returns false are
								// left out of the key; the others add their variable name, member
								// name and Variable.
								foreach (IGridItem gridChildItem in gridNode.GridItems)
								{
									String variableName, memberName;
									if (!GetGridKeyItemLogData(gridChildItem, out variableName, out memberName))
										continue;

									key.Add(variableName, memberName, gridChildItem.Variable);
								}

								GenerateActivityLogCodeForGridItemProperties(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, key, sb);
							}
							SingleSelectionEvent.GenerateEndEventCode(gridNode, sb);
							break;

						case RowSelectionEnum.Multiple:
							// The multiple-selection log is split into three parts: event items
							// before the selection block, per-item expressions and property items
							// inside it, and the class entry after it closes. Moving these calls
							// changes where each part lands in the generated code.
							if (ActivityLogValue == ActivityLogValue.RESULT)
							{
								GenerateActivityLogCodeForEventItems(ActivityLogDefaultItems, InternalName, utils.Sanitize(UserEventShortName), null, sb);
							}
							MultipleSelectionEvent.GenerateEventCode(gridNode, sb);
							if (ActivityLogValue == ActivityLogValue.RESULT)
							{
								(string, string) expression = default;

								foreach (IGridItem gridChildItem in gridNode.GridItems)
								{
									String variableName, memberName;
									if (!GetGridKeyItemLogData(gridChildItem, out variableName, out memberName))
										continue;

									// The same expression tuple is passed by ref on every
									// iteration; an item is logged only when GetExpressionToLog
									// returns true.
									if (!ActivityLog.GetExpressionToLog(gridChildItem.Variable, variableName, memberName, ref expression))
										continue;

									GenerateActivityLogCodeForExpression(expression.Item1, expression.Item2, sb);
								}

								GenerateActivityLogCodeForPropertyItems(ActivityLogItems, sb);
							}
							MultipleSelectionEvent.GenerateEndEventCode(gridNode, sb);
							if (ActivityLogValue == ActivityLogValue.RESULT)
							{
								GenerateActivityLogCodeForClass(utils.Sanitize(UserEventShortName), ActivityLogClass, sb);
							}
							break;

						default:
							// Any row selection other than Single or Multiple reaches this throw
							// and stops generation, naming the grid in the message.
							throw new SELDAZOException("Unhandled Row Selection mode in grid " + gridNode.InternalName + ".");
					}
				}
			}

			// Every path that does not throw ends here, invoking the method declared as UserSub in
			// the class attributes.
			sb.Append("Do " + GenerateEvent("UserSub"));
		}
	}
}

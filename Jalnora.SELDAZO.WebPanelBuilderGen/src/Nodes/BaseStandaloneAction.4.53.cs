/*
 * Builds source-text fragments for a standalone action node of a generated web panel and appends
 * them to StringBuilders passed in by the caller. GetSecurityCode produces a permission check that
 * hides the action when its activity-list entry is not authorized. IInitialize.Initialize first
 * decides whether the current event should receive initialization code at all. If it should, it
 * dispatches on ActionType to a text, image or button routine that sets caption or image, visible
 * or enabled state and tooltip, optionally inside the node's Condition. DoUserEvent wraps
 * activity-log code around the container grid's selected-row handling before calling the action's
 * user subroutine.
 */
using System;
using System.Linq;
using System.Text;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Core.BL;
using Artech.Core.BL.Wbd;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.UI.Framework;
using Artech.Common.Framework.UI;
using Artech.Common.Framework.Commands;
using LanviRa.GXplorer.UI;
using Artech.Core.UI;
using Artech.Common.Framework.Actions;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Udm.Framework.Structures;
using Artech.Udm.Framework.Helpers;
using Artech.Common.Messages;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using System.Windows.Forms;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework.Services;
using Artech.Packages.Misc;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Common.Utils;
using Artech.Common.Resources;
using Artech.Packages.Patterns.RADMetadata;
using Artech.Packages.Patterns.RADMetadata.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize
	{
		/// <summary>
		/// With security enabled, loadSDT receives the SDT load code and checkPermission an If
		/// block on the top container's ActivityList variable. afterIndex is one past beforeIndex
		/// so the next action tests the next item: beforeIndex 3 tests Item(3) and returns 4.
		/// Without security, the base class fills all three out values.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder securityDisabled = new StringBuilder();
				securityDisabled.Append(GenerateSecuritySDTLoadCode(tabs));
				loadSDT = securityDisabled.ToString();

				StringBuilder sb = new StringBuilder();
				// Placeholders are {0} the ActivityList variable, {1} the index and {2} the
				// indentation, so the argument order must match.
				sb.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized",
					GetTopContainerForVariables(this.RootNode).GetVariableDeclaration("ActivityList"),
					beforeIndex,
					tabs);
				// The hide statement sits one tab deeper than the If so it nests inside the block.
				sb.AppendFormat("\r\n{1}	{0}.Visible = False", this.VariableName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
				checkPermission = sb.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// Returns an empty string, meaning nothing is generated, in several cases checked in
		/// order: Refresh without smooth UX, Start with smooth UX, combo items, and actions
		/// initialized in Load when the event is not Load. It also returns empty when the parent
		/// ActionsNode reports HandlesActionInitialization.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{	
			bool HasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
            
			// These two checks route initialization to Start without smooth UX and to Refresh with
			// it, so those two events never both receive it.
			if (event_type == Event_Type.Refresh && !HasSmoothUX)
				return string.Empty;
			else if (event_type == Event_Type.Start && HasSmoothUX)
				return string.Empty;
			else if(IsComboAction)//Combobox button event MUST not be treated at initialization
				return string.Empty;
			else if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			// Only an ActionsNode parent can suppress output here; any other parent type falls
			// through to generation.
			if (this.Parent is ActionsNode)
			{
				var parent = (ActionsNode)this.Parent;
				if (parent.HandlesActionInitialization)
					return string.Empty;
			}

			GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
            // Any ActionType other than Text, Image or Button appends nothing to sb.
            switch (ActionType)
            {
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

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The fragment starts with a line break and one tab beyond tabs, and AppendLine adds a
			// further line end after it.
			sb.AppendLine(string.Format("\r\n	{1}{0}.Visible = True", this.VariableName, tabs));
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// Ordinary actions are hidden by setting Visible to False, while combo items are
			// removed from the parent ComboNode's Combo variable by InternalName.
			if (!IsComboAction)
			{
				sb.AppendLine(string.Format("\r\n{1}{0}.Visible = False", this.VariableName, tabs));
			}
			else
			{// if this action is a combobox item we need to hide it with RemoveItem method
				ComboNode comboNode = this.Parent as ComboNode;
				sb.AppendLine("&" + comboNode.GetVariableDeclaration("Combo") + ".RemoveItem(\"" + this.InternalName + "\")");
			}
		}

		/// <summary>
		/// With a non-empty Condition, emits If/Else/EndIf. DisableType Invisible toggles Visible
		/// and any other value toggles Enabled. For example, Condition "&amp;A&gt;0", VariableName
		/// Btn and empty tabs give If (&amp;A&gt;0), then Btn.Enabled = True, then in Else
		/// Btn.Enabled = False with the tooltip cleared.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !String.IsNullOrEmpty(this.Condition.Get()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Get(), tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True",
					this.VariableName, tabs, this.DisableType == DisableTypeEnum.Invisible ? "Visible" : "Enabled");
			
				// The tooltip is set only in the true branch, and the Else branch always blanks it
				// so a disabled action shows no tooltip.
				if (!String.IsNullOrEmpty(this.Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"",
						this.VariableName, this.Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False",
					this.VariableName, tabs, this.DisableType == DisableTypeEnum.Invisible ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.VariableName, tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				// Without a condition, the visible or enabled state is left untouched and only a
				// non-empty tooltip is written, followed by a trailing line break.
				if (!String.IsNullOrEmpty(this.Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n",
						this.VariableName, this.Tooltip, tabs);
			}
		}

		/// <summary>
		/// Text actions work on the Activity variable, prefixed with &amp;, instead of
		/// VariableName: its value receives Caption, and its Visible or Enabled and Tooltiptext
		/// properties are set.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
            if (this.Condition != null && !String.IsNullOrEmpty(this.Condition.Get()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Get(), tabs);
				sb.AppendFormat("\r\n{2}	&{0} = \"{1}\"",
					GetVariableDeclaration("Activity"), this.Caption, tabs);

				sb.AppendFormat("\r\n{1}	&{0}.{2} = True",
					GetVariableDeclaration("Activity"), tabs, this.DisableType == DisableTypeEnum.Invisible ? "Visible" : "Enabled");

				if (!String.IsNullOrEmpty(this.Tooltip))
					sb.AppendFormat("\r\n{2}	&{0}.Tooltiptext = \"{1}\"",
						GetVariableDeclaration("Activity"), this.Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);

				// The Else branch replaces the caption value before disabling the variable and
				// clearing its tooltip.
				sb.AppendFormat("\r\n{1}	&{0} = !\"\"",
					GetVariableDeclaration("Activity"), tabs);

				sb.AppendFormat("\r\n{1}	&{0}.{2} = False",
					GetVariableDeclaration("Activity"), tabs, this.DisableType == DisableTypeEnum.Invisible ? "Visible" : "Enabled");

				sb.AppendFormat("\r\n{1}	&{0}.Tooltiptext = \"\"",
					GetVariableDeclaration("Activity"), tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				// Without a condition, the caption is always assigned, but visibility and enabled
				// state are not touched.
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"",
					GetVariableDeclaration("Activity"), this.Caption, tabs);

				if (!String.IsNullOrEmpty(this.Tooltip))
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"",
						GetVariableDeclaration("Activity"), this.Tooltip, tabs);
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image is serialized once to XML with the knowledge-base context and reused in
			// whichever branch runs.
			string image = this.Image.ToXml(WbdXmlContext.Create(KnowledgeBase));
            if (this.Condition != null && !String.IsNullOrEmpty(this.Condition.Get()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Get(), tabs);

				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})",
					this.VariableName, image, tabs);

				sb.AppendFormat("\r\n\t{1}{0}.{2} = True",
					this.VariableName, tabs, this.DisableType == DisableTypeEnum.Invisible ? "Visible" : "Enabled");

				if (!String.IsNullOrEmpty(this.Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"",
						this.VariableName, this.Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);
				// If DisableImage is null, no FromImage call is emitted in the Else branch, so the
				// enabled image stays while the control is disabled or hidden.
				if (this.DisableImage != null)
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})",
						this.VariableName, this.DisableImage.ToXml(WbdXmlContext.Create(KnowledgeBase)), tabs);

				sb.AppendFormat("\r\n\t{1}{0}.{2} = False",
					this.VariableName, tabs, this.DisableType == DisableTypeEnum.Invisible ? "Visible" : "Enabled");

				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.VariableName, tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})",
					this.VariableName, image, tabs);

				if (!String.IsNullOrEmpty(this.Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n",
						this.VariableName, this.Tooltip, tabs);
			}

		}

		public void DoUserEvent(StringBuilder sb)
		{
			// Without row selection, activity logging uses an empty GridKey, then the user
			// subroutine is called, and the method returns before any grid lookup.
			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				GenerateActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.InternalName, new ActivityLog.GridKey(), sb);
				sb.AppendLine(String.Concat("Do ", this.GetMethodName("UserSub")));
				return;
			}

			BaseGridNode grid = GetContainerGrid(this);

			// If no container grid is found, no logging is emitted and only the Do call at the end
			// is written.
			if (grid != null)
			{
				RowSelectionEnum rowSelectionMode = this.EffectiveRowSelection();

				// Single selection: the selected-row block collects a GridKey from every grid item
				// whose key-log data is available, then logs once inside that block.
				if (rowSelectionMode == RowSelectionEnum.Single)
				{
					grid.GenerateSelectedRowStart(sb);

					if (ActivityLogValue == ActivityLogValue.Simple)
					{
						// Collect grid keys
						ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
						foreach (IGridItem gridItem in grid.GridItems)
						{
							string gridTableName;
							string gridKeyItemName;
							if (GetGridKeyItemLogData(gridItem, out gridTableName, out gridKeyItemName))
								gridKey.Add(gridTableName, gridKeyItemName, gridItem.GetControllingTypedObject());
						}

						GenerateActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.InternalName, gridKey, sb);
					}

					grid.GenerateSelectedRowEnd(sb);
				}
				else if (rowSelectionMode == RowSelectionEnum.Multiple)
				{
					// Multiple selection: the activity start is emitted before the row loop and
					// its end after it. The loop body holds only per-row custom logs and the log
					// items, so the user subroutine still runs once after the loop.
					if (ActivityLogValue == ActivityLogValue.Simple)
						GenerateActivityStartCode(ActivityLogDefaultItems, this.InternalName, GetParentActivityId(), null, sb);

					grid.GenerateSelectedRowsLoopStart(sb);

					if (ActivityLogValue == ActivityLogValue.Simple)
					{
						// Generate custom logs
						string gridTableName;
						string gridKeyItemName;
						(string, string) logItem = default((string, string));
						foreach (IGridItem gridItem in grid.GridItems)
						{
							// A grid item is logged only if both its key-log data and its
							// expression can be resolved. logItem is reused across iterations and
							// overwritten by GetExpressionToLog.
							if (GetGridKeyItemLogData(gridItem, out gridTableName, out gridKeyItemName)
								&& ActivityLog.GetExpressionToLog((ITypedObject)gridItem.GetControllingTypedObject(), gridTableName, gridKeyItemName, ref logItem))
								GenerateGridItemCustomLog(logItem.Item1, logItem.Item2, sb);
						}

						GenerateActivityLogItemsCode(ActivityLogItems, sb);
					}

					grid.GenerateSelectedRowsLoopEnd(sb);

					if (ActivityLogValue == ActivityLogValue.Simple)
						GenerateActivityEndCode(GetActivityManagerName(), GetActivityName(), sb);
				}
				else
				{
					// Any other selection mode emits no grid code and only records a message, but
					// still falls through to the Do call.
					PackagePatternsBase.LogMessage("Unhandled Row Selection mode in grid " + grid.Name + ".");
				}
			}

			// Every path except the no-selection early return reaches this single call to the user
			// subroutine.
			sb.AppendLine(String.Concat("Do ", this.GetMethodName("UserSub")));
		}
	}
}

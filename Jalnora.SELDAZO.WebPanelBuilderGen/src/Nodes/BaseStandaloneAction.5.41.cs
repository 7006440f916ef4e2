/*
 * Produces GeneXus-style event code as text for a standalone action (button, text or image) on a
 * web panel, appending it to StringBuilders the caller supplies. IInitialize.Initialize chooses
 * whether an action is initialized in the current event and hands off to
 * GenerateActionInitializationCode, which dispatches on Type to one of three writers.
 * GetSecurityCode emits an authorization check against one slot of the parent's activity list and
 * returns the next slot in afterIndex, so callers handling several actions feed each afterIndex
 * into the next call. DoUserEvent writes activity-log code that depends on the containing grid's
 * row selection mode, then appends the call to the user subroutine.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region node generator
	// The name templates below use {InternalName}; DoUserEvent passes the key "UserSub" to
	// Substitution, which matches the first MethodDef's name, so renaming that entry changes what
	// the final Do statement can resolve.
	[SELDAZO.ObjectDesigner.Generator.ControlDef("ActionControl", ControlType_Enum.Input, ControlVisibilityType_Enum.Private, "{InternalName}", true)]

    [SELDAZO.ObjectDesigner.Generator.VariableDef("Activity")]
    [SELDAZO.ObjectDesigner.Generator.VariableDef("Action", SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[SELDAZO.Common.CodeParseHelper.MethodDef("UserSub", SELDAZO.Common.CodeParseHelper.MethodType_Enum.None, SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
	[CodeParseHelper.MethodDef("ClickEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[CodeParseHelper.MethodDef("Event", SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("SetRowPosition", CodeParseHelper.MethodType_Enum.None, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    #region method definitions
	public abstract class BaseStandaloneAction : NoSkipAction, ObjectDesigner.Interop.IMethodsGenerator, IInitialize, ObjectDesigner.UDM.IBaseDesignerNode, ObjectDesigner.Interop.IVariablesGenerator, ObjectDesigner.Interop.INodeValidProperty
    #endregion method definitions
	{
        #region actions UX conversion methods
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        #endregion actions UX conversion methods
		{
			// Parent must be an ActionsNode when security is enabled, because the cast on the
			// authorization line throws otherwise.
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(GenerateSecuritySDTLoadCode(tabs));
				loadSDT = sb.ToString();

				StringBuilder authSb = new StringBuilder();
				// Each secured action uses one slot of the activity list: with beforeIndex 3 this
				// writes "If not &<list>.Item(3).IsAuthorized", hides the control inside it, and
				// sets afterIndex to 4 for the next action.
				authSb.AppendFormat("\r\n{1}If not &{0}.Item({2}).IsAuthorized", ((ActionsNode)Parent).ActivityListVariable.InternalName, tabs, beforeIndex);
				authSb.AppendFormat("\r\n{1}\t{0}.Visible = False", NameAsTarget, tabs);
				authSb.AppendFormat("\r\n{0}EndIf", tabs);
				checkPermission = authSb.ToString();
                afterIndex = beforeIndex + 1;
			}
			else
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
            // True is returned only on the secured path; otherwise the base result is passed
            // through unchanged.
            return true;
		}

		#region IInitialize Members

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// The root element must be a WebFormNode; if it is not, the as-cast gives null and the
			// HasSmoothUX call throws.
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			// The first two checks split the work between events: without smooth UX only Start
			// initializes, with smooth UX only Refresh does, so the same action is not initialized
			// twice.
			if (event_type == Event_Type.Refresh && !hasSmoothUX)
				return String.Empty;
			if (event_type == Event_Type.Start && hasSmoothUX)
				return String.Empty;
			// Combo actions are skipped, and an action initialized in Load produces code only for
			// the Load event.
			if (this.IsComboAction)
				return String.Empty;
			if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return String.Empty;
			// A parent ActionsNode that handles initialization itself takes over, and this node
			// writes nothing.
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				return String.Empty;
			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		#endregion IInitialize Members

		/// <summary>
		/// Generate the initialization code for the given action.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// An action Type other than Button, Text or Image appends nothing.
			switch (Type)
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
		/// Generate the code for showing the action.
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The line is indented one tab deeper than tabs, unlike HideAction.
			sb.AppendFormat("\r\n\t{1}{0}.Visible = True", this.NameAsTarget, tabs);
		}

		/// <summary>
		/// Generate the code for hiding the action.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb)
		{
			// Actions inside a combo are removed from the combo by Name instead of being hidden;
			// Parent must then be a ComboNode.
			if (this.IsComboAction)
			{
				ComboNode comboNode = Parent as ComboNode;
				sb.Append("\r\n" + tabs + "&" + comboNode.Combo + ".RemoveItem(\"" + this.Name + "\")");
			}
			else
			{
				sb.AppendFormat("\r\n{1}{0}.Visible = False", this.NameAsTarget, tabs);
			}
		}

		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Trimming means a condition made only of whitespace counts as no condition, and the
			// unconditional branch is used.
			string condition = (Condition == null) ? null : Condition.Trim();

			if (!String.IsNullOrEmpty(condition))
			{
				sb.AppendFormat("\r\n{1}If ({0})", condition, tabs);
				// DisableType Hide toggles Visible; any other disabling type toggles Enabled.
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.NameAsTarget, tabs, this.DisableType == EventDisabling_Enum.Hide ? "Visible" : "Enabled");

				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.NameAsTarget, Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.NameAsTarget, tabs, this.DisableType == EventDisabling_Enum.Hide ? "Visible" : "Enabled");
				// The Else branch always clears the tooltip, even when no Tooltip was set.
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.NameAsTarget, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (!String.IsNullOrEmpty(Tooltip))
			{
				// With no condition and no tooltip, a button action produces no initialization
				// code at all.
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.NameAsTarget, Tooltip, tabs);
			}
		}

		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			string condition = (Condition == null) ? null : Condition.Trim();

			if (!String.IsNullOrEmpty(condition))
			{
				sb.AppendFormat("\r\n{1}If ({0})", condition, tabs);
				// Text actions work on the variable named by GetTarget (hence the & prefix) and
				// assign Caption to it, whereas buttons and images use NameAsTarget.
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", this.GetTarget(), Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = {3}", this.GetTarget(), tabs, this.DisableType == EventDisabling_Enum.Hide ? "Visible" : "Enabled", "True");

				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", this.GetTarget(), Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);
				// In the Else branch the variable's caption is set to !"" before it is disabled or
				// hidden.
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", this.GetTarget(), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = {3}", this.GetTarget(), tabs, this.DisableType == EventDisabling_Enum.Hide ? "Visible" : "Enabled", "False");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", this.GetTarget(), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", this.GetTarget(), Caption, tabs);

				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", this.GetTarget(), Tooltip, tabs);
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			string condition = (Condition == null) ? null : Condition.Trim();

			if (!String.IsNullOrEmpty(condition))
			{
				sb.AppendFormat("\r\n{1}If ({0})", condition, tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.NameAsTarget, Image, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.NameAsTarget, tabs, this.DisableType == EventDisabling_Enum.Hide ? "Visible" : "Enabled");

				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.NameAsTarget, Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);

				// Without a DisableImage the Else branch leaves the enabled image in place and
				// only toggles Visible or Enabled.
				if (this.DisableImage != null)
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.NameAsTarget, this.DisableImage, tabs);

				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.NameAsTarget, tabs, this.DisableType == EventDisabling_Enum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.NameAsTarget, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				// With no condition the image is always assigned, so an image action always
				// produces at least one line.
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.NameAsTarget, Image, tabs);

				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.NameAsTarget, Tooltip, tabs);
			}
		}

		#region IMethodsGenerator Members

		public void DoUserEvent(StringBuilder sb)
		{
			// Without a containing grid, only the form-level log call is written before the Do
			// statement.
			BaseGridNode gridNode = GetContainerGrid();
			if (gridNode != null)
			{
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.Single:
						// Single selection writes one log entry that carries every grid item for
						// which GetGridKeyItemLogData returns key data.
						if (ActivityLog.ShouldLog(ActivityLogClass, ActivityLogValue))
						{
							ActivityLog.GridKey ActivityLogGridItems = new ActivityLog.GridKey();
							ActivityLogGridItems.GridName = this.Name;
							ActivityLogGridItems.GridContainerName = gridNode.GetFullName();
							foreach (var child in gridNode.GridItems)
							{
								string keyItemName, keyItemType;
								if (GetGridKeyItemLogData(child, out keyItemName, out keyItemType))
								{
									ActivityLogGridItems.Add(Tuple.Create(Constant.RemoveUnder(keyItemName), keyItemType));
								}
							}
							ActivityLog.Code(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Name, ActivityLogGridItems, sb);
						}
						break;
					case RowSelectionEnum.Multiple:
						// Multiple selection writes one log entry per key grid item, each naming
						// that item as GridCurrentGridItem.
						if (ActivityLog.ShouldLog(ActivityLogClass, ActivityLogValue))
						{
							foreach (var child in gridNode.GridItems)
							{
								string keyItemName, keyItemType;
								if (GetGridKeyItemLogData(child, out keyItemName, out keyItemType))
								{
									ActivityLog.GridKey ActivityLogGridItems = new ActivityLog.GridKey();
									ActivityLogGridItems.GridName = this.Name;
									ActivityLogGridItems.GridContainerName = gridNode.GetFullName();
									ActivityLogGridItems.GridCurrentGridItem = Tuple.Create(Constant.RemoveUnder(keyItemName), keyItemType);

									(string, string) expression = default;
									// A key item is logged only when GetExpressionToLog fills in
									// its expression; other items are skipped quietly.
									if (ActivityLog.GetExpressionToLog(child, keyItemName, keyItemType, ref expression))
										ActivityLog.Code(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Name, ActivityLogGridItems, expression.Item1, expression.Item2, sb);
								}
							}
							// After the per-item entries the log is closed, and the grid's own
							// DoUserEvent is emitted whether or not logging is on.
							ActivityLog.End(ActivityLogClass, ActivityLogItems, sb);
							gridNode.DoUserEvent(sb);
						}
						else
							gridNode.DoUserEvent(sb);
						break;
					default:
						// Any row selection mode other than Single or Multiple stops generation
						// with this exception.
						throw new Exception("Unhandled Row Selection mode in grid " + gridNode.Name + ".");
				}
			}
			else
			{
					ActivityLog.Code(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, FormDesignerNode.Name, sb);
			}

			// The Do statement is appended with no leading line break, so it follows straight
			// after whatever the logging or grid code wrote.
			sb.AppendFormat("Do {0}", this.Substitution("UserSub"));
		}

		#endregion
	}
	#endregion

}

/*
 * Generates the procedural source text for a standalone action node. The text is appended to
 * StringBuilders or returned as strings. GetSecurityCode emits an authorization check that hides
 * the control. Initialize decides whether, and for which event, the action's initialization is
 * emitted, then dispatches by action type to the text, image or button generator. DoUserEvent
 * wraps the call to the action's user subroutine with grid row selection and activity-log code.
 * The class-level attributes declare the events, subroutine, variables and button control that
 * these members reference through InternalName-based patterns.
 */
using System;
using System.CodeDom;
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'",true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click",true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	
	public abstract partial class BaseStandaloneAction : NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		/// <summary>
		/// When security is enabled, loadSDT receives the list-loading code and checkPermission
		/// receives the check at beforeIndex. Each action consumes exactly one list slot, so
		/// afterIndex is beforeIndex plus one. For example, beforeIndex 3 checks Item(3) and
		/// returns afterIndex 4 for the next node.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (!HasSecurityEnabled)
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);

			StringBuilder sb = new StringBuilder();
			StringBuilder sb2 = new StringBuilder();
			// The format arguments are out of order on purpose: {2} is the indentation, {0} the
			// list variable (with connection prefix if required) and {1} the slot index.
			sb2.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", AddConnectionIfRequired("ActivityList", CONN_NAME), beforeIndex, tabs);
			sb2.AppendFormat("\r\n{1}\t{0}.Visible = False", ControlName, tabs);
			sb2.AppendFormat("\r\n{0}EndIf", tabs);

			sb.Append(GenerateSecuritySDTLoadCode(tabs));

			loadSDT = sb.ToString();
			checkPermission = sb2.ToString();
			afterIndex = beforeIndex + 1;
			return true;
		}

		#region IInializable Members
		/// <summary>
		/// Returns an empty string whenever this action must not be initialized in the given event.
		/// Otherwise it returns the type-specific initialization code.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool refreshEventHandled = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			// With smooth UX, initialization moves from Start to Refresh. Refresh without smooth
			// UX and Start with it are therefore both skipped.
			if ((event_type == Event_Type.Refresh) && !refreshEventHandled)
				return String.Empty;

			if ((event_type == Event_Type.Start) && refreshEventHandled)
				return String.Empty;

			// Combo actions emit no initialization here.
			if (IsComboAction)
				return String.Empty;

			// Actions initialized in Load produce code only for the Load event, even if the Start
			// or Refresh check above passed.
			if (IsInitializedInLoadEvent() && (event_type != Event_Type.Load))
				return String.Empty;

			// A parent ActionsNode that handles initialization itself takes over, which avoids
			// emitting the code twice.
			if(this.Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
				return String.Empty;

			GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}

		/// <summary>
		/// Only the Text, Image and Button types produce output; any other type leaves sb
		/// unchanged.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Type == ActionTypeEnum.Text)
			{
				GenerateTextActionInitializationCode(tabs, sb);
			}
			else if (Type == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(tabs, sb);
			}
			else if (Type == ActionTypeEnum.Button)
			{
				GenerateButtonActionInitializationCode(tabs, sb);
			}
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The visibility line is indented one tab deeper than the given tabs, unlike
			// HideAction.
			sb.Append(String.Format("\r\n\t{1}{0}.Visible = True", ControlName, tabs));
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			if (IsUsedInCombo)
			{
				// Inside a combo, the action is removed from the combo by InternalName instead of
				// being hidden, and no newline or indentation is written.
				sb.Append("&" + AddConnectionIfRequired((this.Parent as ComboNode).Combo) + ".RemoveItem(\"" + InternalName + "\")");
			}
			else
			{
				sb.Append(String.Format("\r\n{1}{0}.Visible = False", ControlName, tabs));
			}
		}

		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// A null or whitespace-only condition means the button is always active, so only the
			// tooltip, if any, is set.
			if (Condition == null || String.IsNullOrWhiteSpace(Condition.Trim()))
			{
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.Append(String.Format("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", ControlName, Tooltip, tabs));
			}
			else
			{
				sb.Append(String.Format("\r\n{1}If ({0})", Condition.Trim(), tabs));
				// GrayEffect toggles Visible; every other DisableType toggles Enabled. For
				// example, with GrayEffect the true branch sets Visible = True and the else branch
				// sets Visible = False.
				sb.Append(String.Format("\r\n\t{1}{0}.{2} = True", ControlName, tabs, DisableType==DisableTypeEnum.GrayEffect?"Visible":"Enabled"));
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.Append(String.Format("\r\n\t{2}{0}.TooltipText = \"{1}\"", ControlName,Tooltip, tabs));
				sb.Append(String.Format("\r\n{0}Else", tabs));
				sb.Append(String.Format("\r\n\t{1}{0}.{2} = False", ControlName, tabs, DisableType == DisableTypeEnum.GrayEffect ? "Visible" : "Enabled"));
				// The false branch always clears the tooltip, so a disabled action shows none.
				sb.Append(String.Format("\r\n\t{1}{0}.TooltipText = \"\"", ControlName, tabs));
				sb.Append(String.Format("\r\n{0}EndIf", tabs));
			}
		}


		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition == null || String.IsNullOrWhiteSpace(Condition.Trim()))
			{
				// Text actions act on a variable named by Getvarname(Caption), not on ControlName,
				// and that variable is assigned the caption text.
				sb.Append(String.Format("\r\n{2}&{0} = \"{1}\"", Getvarname(Caption), Caption, tabs));
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.Append(String.Format("\r\n{2}&{0}.Tooltiptext = \"{1}\"", Getvarname(Caption), Tooltip, tabs));
			}
			else
			{
				// The condition text is inserted verbatim inside parentheses, after trimming.
				sb.Append(String.Format("\r\n{1}If ({0})", Condition.Trim(), tabs));
				sb.Append(String.Format("\r\n{2}\t&{0} = \"{1}\"", Getvarname(Caption), Caption, tabs));
				sb.Append(String.Format("\r\n{1}\t&{0}.{2} = True", Getvarname(Caption), tabs, DisableType == DisableTypeEnum.GrayEffect ? "Visible" : "Enabled"));
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.Append(String.Format("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", Getvarname(Caption), Tooltip, tabs));
				sb.Append(String.Format("\r\n{0}Else", tabs));
				sb.Append(String.Format("\r\n{1}\t&{0} = !\"\"", Getvarname(Caption), tabs));
				sb.Append(String.Format("\r\n{1}\t&{0}.{2} = False", Getvarname(Caption), tabs, DisableType == DisableTypeEnum.GrayEffect ? "Visible" : "Enabled"));
				sb.Append(String.Format("\r\n{1}\t&{0}.Tooltiptext = \"\"", Getvarname(Caption), tabs));
				sb.Append(String.Format("\r\n{0}EndIf", tabs));
			}
		}


		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image reference is read once through the NOI_CONN property and reused in both
			// branches.
			String image = (String)Image.GetPropertyValue(NOI_CONN);
			if (Condition == null || String.IsNullOrWhiteSpace(Condition.Trim()))
			{
				sb.Append(String.Format("\r\n{2}{0}.FromImage({1})", ControlName, image, tabs));
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.Append(String.Format("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", ControlName, Tooltip, tabs));
			}
			else
			{
				sb.Append(String.Format("\r\n{1}If ({0})", Condition.Trim(), tabs));
				sb.Append(String.Format("\r\n\t{2}{0}.FromImage({1})", ControlName, image, tabs));
				sb.Append(String.Format("\r\n\t{1}{0}.{2} = True", ControlName, tabs, DisableType == DisableTypeEnum.GrayEffect ? "Visible" : "Enabled"));
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.Append(String.Format("\r\n\t{2}{0}.TooltipText = \"{1}\"", ControlName, Tooltip, tabs));
				sb.Append(String.Format("\r\n{0}Else", tabs));
				// Without a DisableImage, the enabled image stays on the control when the
				// condition is false.
				if (DisableImage != null)
					sb.Append(String.Format("\r\n\t{2}{0}.FromImage({1})", ControlName, DisableImage.GetPropertyValue(NOI_CONN), tabs));
				sb.Append(String.Format("\r\n\t{1}{0}.{2} = False", ControlName, tabs, DisableType == DisableTypeEnum.GrayEffect ? "Visible" : "Enabled"));
				sb.Append(String.Format("\r\n\t{1}{0}.TooltipText = \"\"", ControlName, tabs));
				sb.Append(String.Format("\r\n{0}EndIf", tabs));
			}
		}

		#endregion

		#region IStructurable implementation

		/// <summary>
		/// Appends the code that runs when the action fires. It ends in every path with a Do call
		/// to the UserSub property.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			// With no row selection, only the activity log is written, using an empty grid key.
			if (EffectiveRowSelection() == RowSelectionEnum.NoChange)
			{
				AddActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, ActivityLog.GridKey.Empty, sb);
			}
			else
			{
				// If no containing grid is found, no selection or log code is emitted.
				BaseGridNode containingGrid = GetContainerGrid(this);
				if (containingGrid != null)
				{
					RowSelectionEnum rowSelection = EffectiveRowSelection();
					switch (rowSelection)
					{
						case RowSelectionEnum.Single:
							containingGrid.AddGridSelectEventCall(sb);
							// For a single selection, the custom log key is built from the grid
							// items; items for which GetGridKeyItemLogData returns false are left
							// out.
							if (ActivityLogValue == ActivityLogValue.Custom)
							{
								ActivityLog.GridKey logKey = new ActivityLog.GridKey();
								foreach (IGridItem gi in containingGrid.GridItems)
								{
									String description, value;
									if (!this.GetGridKeyItemLogData(gi, out description, out value))
										continue;
									logKey.AddPair(description, value, gi.SourceNode);
								}
								AddActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, logKey, sb);
							}
							containingGrid.AddServedEventLogging(sb);
							break;
						case RowSelectionEnum.Multiple:
							// For multiple selections, the custom log is split into three parts: a
							// start entry before the loop, per-row items inside it, and an end
							// entry after it.
							if (ActivityLogValue == ActivityLogValue.Custom)
								AddActivityLogCode(ActivityLogDefaultItems, InternalName, ActivityLog.GetMultipleRowsLogItem(), null, sb);
							containingGrid.AddSelectedRowsLoopStart(sb);
							if (ActivityLogValue == ActivityLogValue.Custom)
							{
								(String, String) expression = default((String, String));
								foreach (IGridItem gi in containingGrid.GridItems)
								{
									String description, value;
									if (!this.GetGridKeyItemLogData(gi, out description, out value))
										continue;
									if (!ActivityLog.GetExpressionToLog((ITypedObject)gi.SourceNode, description, value, ref expression))
										continue;
									ActivityLog.AddItem(expression.Item1, expression.Item2, sb);
								}
								ActivityLog.AddItems(ActivityLogItems, sb);
							}
							containingGrid.AddSelectedRowsLoopEnd(sb);
							if (ActivityLogValue == ActivityLogValue.Custom)
								AddActivityLogCode(ActivityLog.GetMultipleRowsEndLogItem(), ActivityLog.GetMultipleRowsEndLogValue(), sb);
							break;
						default:
							// Any other selection mode shows a dialog at generation time and emits
							// no selection code, but the Do line below is still appended.
							System.Windows.Forms.MessageBox.Show("Unhandled Row Selection mode in grid " + containingGrid.Name + ".");
							break;
					}
				}
			}
			sb.Append("Do " + GetProperty("UserSub"));
		}
		#endregion 
	}
}

/*
 * Builds generated-code text for a standalone action: its initialization statements, show and hide
 * statements, and the body of its user event. Initialize decides whether this event type should
 * carry the initialization, then GenerateActionInitializationCode picks a generator by ActionType.
 * Each generator writes either an If/Else/EndIf block driven by Condition or unconditional
 * assignments. DoUserEvent wraps the activity log in grid row-selection start and end code and
 * always ends with a Do call to the user sub.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using System.Windows.Forms;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class BaseStandaloneAction
	{
		/// <summary>
		/// Smooth-UX panels skip Start and non-smooth panels skip Refresh, so each initializes on
		/// only one of those two. Load passes unless another check applies. Combo actions and
		/// actions initialized in the load event (for other events) return empty. So do actions
		/// whose parent ActionsNode reports HandlesActionInitialization.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool isSmoothUXWebPanel = (base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !isSmoothUXWebPanel)
				return string.Empty;
			if (event_type == Event_Type.Start && isSmoothUXWebPanel)
				return string.Empty;
			if (IsComboAction)
				return string.Empty;
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				return string.Empty;

			this.GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// An ActionType of 0 is treated as a button. Any value other than Image, Text or 0 appends
		/// nothing.
		/// </summary>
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
			else if (ActionType == 0)
			{
				GenerateButtonActionInitializationCode(tabs, sb);
			}
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// Always sets Visible, even when DisableType would make the initialization code toggle
			// Enabled.
			sb.Append(string.Format("\r\n\t{1}{0}.Visible = True", this.InternalName, tabs));
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo action is an item of the parent ComboNode's combo variable, so hiding it
			// removes the item named by ActionName. This branch adds no newline or tabs.
			if (IsComboAction)
			{
				ComboNode combo = this.Parent as ComboNode;
				sb.Append("&" + combo.Combo + ".RemoveItem(\"" + this.ActionName + "\")");
			}
			else
			{
				sb.Append(string.Format("\r\n{1}{0}.Visible = False", this.InternalName, tabs));
			}
		}

		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// DisableControl toggles Enabled; any other DisableType toggles Visible.
			string sufix = this.DisableType == BaseStandaloneAction_DisableType.DisableControl ? "Enabled" : "Visible";

			// For example, Condition "&x > 0", InternalName "Btn", Visible and empty tabs produce
			// "If (&x > 0)". This is followed by "\tBtn.Visible = True", "Else", "\tBtn.Visible =
			// False", "\tBtn.TooltipText = \"\"" and "EndIf". Without a condition, only the
			// tooltip is set and the state is left untouched.
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ToString(), tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.InternalName, tabs, sufix);

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.InternalName, this.Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.InternalName, tabs, sufix);
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.InternalName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (!string.IsNullOrEmpty(this.Tooltip))
			{
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.InternalName, this.Tooltip, tabs);
			}
		}

		/// <summary>
		/// Text actions work on the variable named by InternalName.AsActionControl(). Its value is
		/// the Caption when shown and the !"" literal in the Else branch.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			string sufix = this.DisableType == BaseStandaloneAction_DisableType.DisableControl ? "Enabled" : "Visible";

			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ToString(), tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", this.InternalName.AsActionControl(), this.Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", this.InternalName.AsActionControl(), tabs, sufix);

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", this.InternalName.AsActionControl(), this.Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", this.InternalName.AsActionControl(), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", this.InternalName.AsActionControl(), tabs, sufix);
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", this.InternalName.AsActionControl(), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", this.InternalName.AsActionControl(), this.Caption, tabs);

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", this.InternalName.AsActionControl(), this.Tooltip, tabs);
				}
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image expression is parsed once and reused in both branches.
			string imgStr = (string)GetParsedExpression(this.Image);
			string sufix = this.DisableType == BaseStandaloneAction_DisableType.DisableControl ? "Enabled" : "Visible";

			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ToString(), tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.InternalName, imgStr, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.InternalName, tabs, sufix);

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.InternalName, this.Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);

				// DisableImage is parsed only here. Without it, the image stays the same while
				// disabled or hidden.
				if (this.DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.InternalName, GetParsedExpression(DisableImage), tabs);
				}

				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.InternalName, tabs, sufix);
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.InternalName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.InternalName, imgStr, tabs);

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.InternalName, this.Tooltip, tabs);
				}
			}
		}

		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode grid = null;

			// Without row selection, the log is written with no grid key and nothing wraps the Do
			// call.
			if (EffectiveRowSelection() == RowSelectionEnum.None)
			{
				ActivityLog.GenerateActionLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.ActionName, ActivityLog.NoGridKey(), sb);
			}
			else
			{
				// If no container grid is found, neither selection code nor log code is written;
				// only the Do call remains.
				grid = GetContainerGrid(this);
				if (grid != null)
				{
					RowSelectionEnum rowSelection = EffectiveRowSelection();
					if (rowSelection == RowSelectionEnum.Single)
					{
						// The log code sits between the single-row start and end code. Its key is
						// built from each grid item for which GetGridKeyItemLogData returns true.
						GenerateSingleRowSelectionCode(grid, sb);

						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
							foreach (IGridItem item in grid.GridItems)
							{
								string keyName;
								string keyValue;
								if (GetGridKeyItemLogData(item, out keyName, out keyValue))
								{
									gridKey.Add(keyName, keyValue, item.Object);
								}
							}
							ActivityLog.GenerateActionLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.ActionName, gridKey, sb);
						}

						GenerateSingleRowSelectionEndCode(grid, sb);
					}
					else if (rowSelection == RowSelectionEnum.Multiple)
					{
						// The order is: log start, selection start, row-key and row-item log,
						// selection end, log end. That keeps each row's log inside the code that
						// visits the selected rows.
						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							ActivityLog.GenerateMultipleRowsLogStartCode(ActivityLogDefaultItems, this.ActionName, ActivityLog.SelectedRowsVariable(), null, sb);
						}

						GenerateMultipleRowSelectionCode(grid, sb);

						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							// The tuple is passed by ref to each GetExpressionToLog call and read
							// after it only when that call returns true.
							ValueTuple<string, string> expression = default(ValueTuple<string, string>);
							foreach (IGridItem item in grid.GridItems)
							{
								string keyName;
								string keyValue;
								if (GetGridKeyItemLogData(item, out keyName, out keyValue)
									&& ActivityLog.GetExpressionToLog((ITypedObject)item.Object, keyName, keyValue, ref expression))
								{
									ActivityLog.GenerateRowKeyLogCode(expression.Item1, expression.Item2, sb);
								}
							}
							ActivityLog.GenerateRowItemsLogCode(ActivityLogItems, sb);
						}

						GenerateMultipleRowSelectionEndCode(grid, sb);

						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							ActivityLog.GenerateMultipleRowsLogEndCode(ActivityLog.RowsLogVariable(), ActivityLog.RowLogVariable(), sb);
						}
					}
					else
					{
						// Other row-selection modes are reported as errors, but the Do call is
						// still appended.
						ReportError("Unhandled Row Selection mode in grid " + grid.FullName + ".");
					}
				}
			}

			// The Do call is appended with no leading newline or tabs.
			sb.Append("Do " + GetMethodName("UserSub"));
		}
	}
}

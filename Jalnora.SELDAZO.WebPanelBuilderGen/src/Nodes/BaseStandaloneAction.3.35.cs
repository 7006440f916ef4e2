/*
 * Builds the event-language source text for a standalone action control on a web form: the
 * security check, the initialization for each event, show and hide statements, and the body of the
 * user event. The class attributes declare the control, variables and events the generator
 * creates, with names built from templates on the node's internal name. Each method appends text
 * to a StringBuilder that the caller supplies. Initialize first decides whether the given event
 * should carry this action's setup and only then dispatches on the action type, while DoUserEvent
 * writes activity-log code and finishes with a call to the user sub.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.AddIns.Events;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Parts.Conditions;
using Jalnora.Genexus.Common.Parts.Variables;
using LanviRa.Utils;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Control and Variable Definitions

	// The templates are filled per node; with an internal name of Save, for example, the Action
	// variable template reads Save_Action and the Event template reads 'E_Save'.
	[ControlDef("ActionControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Action, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	#endregion

	abstract public class BaseStandaloneAction : NoSkipAction, IInitialize
	{
		#region Security
		/// <summary>
		/// When security is enabled, loadSDT receives the SDT load code and checkPermission
		/// receives an If block that hides the control unless the ActivityList item at beforeIndex
		/// is authorized. afterIndex is one past beforeIndex, so beforeIndex 3 checks Item(3) and
		/// returns 4. Otherwise the base class produces all three outputs.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.HasSecurityEnabled)
			{
				StringBuilder sdtLoadCode = new StringBuilder();
				sdtLoadCode.Append(GenerateSecuritySDTLoadCode(tabs));
				loadSDT = sdtLoadCode.ToString();

				StringBuilder permissionCode = new StringBuilder();
				// The index ties this action to one position in the activity list, so the order in
				// which nodes are asked fixes which item each of them checks.
				permissionCode.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", Helper.GetVariableName(base.FormDesignerPart.RootElement, "ActivityList"), beforeIndex, tabs);
				permissionCode.AppendFormat("\r\n{1}\t{0}.Visible = False", Helper.GetControlName(this, this), tabs);
				permissionCode.AppendFormat("\r\n{0}EndIf", tabs);

				checkPermission = permissionCode.ToString();

				afterIndex = beforeIndex + 1;

				return true;
			}

			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
		#endregion

		#region IInitialize Members

		/// <summary>
		/// The guards decide which event receives the setup code. With smooth UX it goes to Refresh
		/// and not Start; without smooth UX it goes to Start and not Refresh. Combo actions,
		/// actions that an ActionsNode parent initializes, and load-initialized actions outside the
		/// Load event all get an empty string.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool hasSmoothUx = (base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !hasSmoothUx)
				return string.Empty;

			if (event_type == Event_Type.Start && hasSmoothUx)
				return string.Empty;

			// Combo actions are items of the parent combo rather than their own controls, as
			// HideAction shows, so they have no control properties to set.
			if (IsComboAction)
				return string.Empty;

			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
				return string.Empty;

			GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}

		/// <summary>
		/// Only the Text, Image and Button types produce code, and any other type leaves sb
		/// unchanged.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			switch (Type)
			{
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(tabs, sb);
					break;
				case ActionTypeEnum.Image:
					{
						GenerateImageActionInitializationCode(tabs, sb);
						break;
					}
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(tabs, sb);
					break;
			}
		}

		/// <summary>
		/// The statement is indented one level deeper than tabs.
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.AppendFormat("\r\n\t{1}{0}.Visible = True", Helper.GetControlName(this, this), tabs);
		}
		/// <summary>
		/// For a combo action, this removes the item keyed by StandaloneInternalName from the
		/// parent combo variable and returns early, with no newline or tab prefix. Every other
		/// action gets a plain Visible = False at the tabs level.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb)
		{
			if (IsComboAction)
			{
				ComboNode comboParentNode = Parent as ComboNode;
				sb.Append("&" + Helper.GetVariableName(comboParentNode, "Combo") + ".RemoveItem(\"" + this.StandaloneInternalName + "\")");
				return;
			}
			sb.AppendFormat("\r\n{1}{0}.Visible = False", Helper.GetControlName(this, this), tabs);
		}

		/// <summary>
		/// A non-empty condition after FixWebConditions produces If/Else/EndIf. The If branch sets
		/// Visible when DisableType is Show and Enabled otherwise, and applies any tooltip. The
		/// Else branch sets the same property to False and clears the tooltip. With no condition,
		/// only the tooltip is written.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !string.IsNullOrEmpty(Helper.FixWebConditions(Condition)))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Helper.FixWebConditions(Condition), tabs);
				string disablePropertyToSet = (DisableType == DisableTypeEnum.Show) ? "Visible" : "Enabled";
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", Helper.GetControlName(this, this), tabs, disablePropertyToSet);

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", Helper.GetControlName(this, this), Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);

				disablePropertyToSet = (DisableType == DisableTypeEnum.Show) ? "Visible" : "Enabled";
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", Helper.GetControlName(this, this), tabs, disablePropertyToSet);

				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", Helper.GetControlName(this, this), tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", Helper.GetControlName(this, this), Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// A text action is addressed through the variable given by GetRefreshableControlName
		/// within its container grid or table. The caption is assigned as that variable's value,
		/// and the Else branch assigns !"" in place of the caption.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !string.IsNullOrEmpty(Helper.FixWebConditions(Condition)))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Helper.FixWebConditions(Condition), tabs);

				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", Helper.GetRefreshableControlName(this, Helper.GetContainerGridOrTable(this)), Caption, tabs);

				string disablePropertyToSet = (DisableType == DisableTypeEnum.Show) ? "Visible" : "Enabled";
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", Helper.GetRefreshableControlName(this, Helper.GetContainerGridOrTable(this)), tabs, disablePropertyToSet);

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", Helper.GetRefreshableControlName(this, Helper.GetContainerGridOrTable(this)), Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);

				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", Helper.GetRefreshableControlName(this, Helper.GetContainerGridOrTable(this)), tabs);

				disablePropertyToSet = (DisableType == DisableTypeEnum.Show) ? "Visible" : "Enabled";
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", Helper.GetRefreshableControlName(this, Helper.GetContainerGridOrTable(this)), tabs, disablePropertyToSet);

				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", Helper.GetRefreshableControlName(this, Helper.GetContainerGridOrTable(this)), tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", Helper.GetRefreshableControlName(this, Helper.GetContainerGridOrTable(this)), Caption, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", Helper.GetRefreshableControlName(this, Helper.GetContainerGridOrTable(this)), Tooltip, tabs);
				}
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image name is the lower-cased base name of the Image property, and it is read
			// before the condition is checked.
			string imageName = Image.GetPropertyValueOrDefault(DataViewPart.PROP_IMAGE_NAME).BaseName.ToLower();

			if (Condition != null && !string.IsNullOrEmpty(Helper.FixWebConditions(Condition)))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Helper.FixWebConditions(Condition), tabs);

				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", Helper.GetControlName(this, this), imageName, tabs);

				string disablePropertyToSet = (DisableType == DisableTypeEnum.Show) ? "Visible" : "Enabled";
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", Helper.GetControlName(this, this), tabs, disablePropertyToSet);

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", Helper.GetControlName(this, this), Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);

				// Without a DisableImage, the Else branch keeps the enabled image and only
				// switches the property and the tooltip.
				if (DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", Helper.GetControlName(this, this), this.DisableImage.GetPropertyValueOrDefault(DataViewPart.PROP_IMAGE_NAME).BaseName.ToLower(), tabs);
				}

				disablePropertyToSet = (DisableType == DisableTypeEnum.Show) ? "Visible" : "Enabled";
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", Helper.GetControlName(this, this), tabs, disablePropertyToSet);

				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", Helper.GetControlName(this, this), tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", Helper.GetControlName(this, this), imageName, tabs);

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", Helper.GetControlName(this, this), Tooltip, tabs);
				}
			}
		}
		#endregion

		/// <summary>
		/// With row selection Never, this commits one log entry with an empty GridKey. Single
		/// selection wraps the work in selection start and end code and commits a key built from
		/// all grid items. Multiple selection adds the default items before the selection loop,
		/// adds per-row items inside it and commits after it ends. When no container grid is found,
		/// nothing is logged. In every path the Do call to the user sub is appended last.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			if (EffectiveRowSelection() == RowSelectionEnum.Never)
			{
				ActivityLog.Commit(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.StandaloneInternalName, new ActivityLog.GridKey(), sb);
			}
			else
			{
				BaseGridNode grid = GetContainerGrid(this);
				if (grid != null)
				{
					RowSelectionEnum rowSelectionEffectiveMode = EffectiveRowSelection();
					switch (rowSelectionEffectiveMode)
					{
						case RowSelectionEnum.Single:
							Helper.GenerateSingleSelectionStart(grid, sb);
							if (ActivityLogValue == ActivityLogValue.AllTableData)
							{
								ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
								foreach (IGridItem gridItem in grid.GridItems)
								{
									string key, item;
									// Grid items that yield no key or item data are left out of
									// the log.
									if (!GetGridKeyItemLogData(gridItem, out key, out item))
									{
										continue;
									}

									gridKey.Items.Add(key, item, Helper.GetGridItemSDT(gridItem));
								}

								ActivityLog.Commit(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.StandaloneInternalName, gridKey, sb);
							}
							Helper.GenerateSingleSelectionEnd(grid, sb);
							break;
						case RowSelectionEnum.Multiple:
							if (ActivityLogValue == ActivityLogValue.AllTableData)
							{
								ActivityLog.AddDefaultItems(ActivityLogDefaultItems, this.StandaloneInternalName, new ActivityLog.GridKey(), null, sb);
							}

							Helper.GenerateMultipleSelectionStart(grid, sb);

							if (ActivityLogValue == ActivityLogValue.AllTableData)
							{
								(string, string) expressionToLog = default((string, string));
								foreach (IGridItem gridItem in grid.GridItems)
								{
									string key, item;
									if (!GetGridKeyItemLogData(gridItem, out key, out item))
									{
										continue;
									}

									if (!ActivityLog.GetExpressionToLog((ITypedObject)Helper.GetGridItemSDT(gridItem), key, item, ref expressionToLog))
									{
										continue;
									}

									ActivityLog.AddItem(expressionToLog.Item1, expressionToLog.Item2, sb);
								}

								ActivityLog.AddItems(ActivityLogItems, sb);
							}

							Helper.GenerateMultipleSelectionEnd(grid, sb);

							if (ActivityLogValue == ActivityLogValue.AllTableData)
							{
								ActivityLog.Current.GenerateCommit(ActivityLogClass, sb);
							}
							break;
						default:
							// An unknown mode is reported and logs nothing, but the user sub call
							// is still appended.
							Logger.ShowError("Unhandled Row Selection mode in grid " + Helper.GetInternalName(grid) + ".");
							break;
					}
				}
			}

			// The call is appended with no leading newline or indentation, so the caller controls
			// its placement.
			sb.Append("Do " + Helper.GetMethodName(this, "UserSub"));
		}
	}
}

/*
 * Builds text fragments of generated event code for a standalone action node and appends them to
 * StringBuilders that the callers own. Initialize checks the event type, the smooth UX setting,
 * combo membership and the parent node to decide whether to emit anything. It then hands off to
 * GenerateActionInitializationCode, which picks the button, text or image writer from the action
 * type. GetSecurityCode emits an authorization check against the activity list and advances the
 * caller's index. DoUserEvent places activity-log code inside the containing grid's single- or
 * multiple-row selection blocks and finishes with a call to the user subroutine, whose name comes
 * from the UserSub template declared in the class attributes.
 */
using System;
using System.Text;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Node Generators

	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction: Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NoSkipAction, IInitialize, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// When security is enabled, this returns the SDT load code and an If block that hides the
		/// action when the activity list item at beforeIndex is not authorized. afterIndex is
		/// beforeIndex plus one, so with beforeIndex 3 this action checks item 3 and the next
		/// caller gets 4. Otherwise the base class sets all three outputs and the return value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder securityCode = new StringBuilder();
				StringBuilder securityCheck = new StringBuilder();
				securityCode.Append(GenerateSecuritySDTLoadCode(tabs));
				// The format arguments are out of order: {2} is the indentation, {0} the activity
				// list variable name and {1} the item index.
				securityCheck.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex, tabs);
				securityCheck.AppendFormat("\r\n{1}\t{0}.Visible = False", Action, tabs);
				securityCheck.AppendFormat("\r\n{0}EndIf", tabs);
				loadSDT = securityCode.ToString();
				checkPermission = securityCheck.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
		/// <summary>
		/// Returns an empty string in each case where the code is emitted elsewhere. The checks are
		/// ordered but independent, and only when every one passes does the type-specific writer
		/// fill the builder.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool uxEnabled = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			
			// Without smooth UX the Refresh event emits nothing, and with it the Start event emits
			// nothing, so each action is initialized in only one of those two events.
			if (event_type == Event_Type.Refresh && !uxEnabled)
			{
				return string.Empty;
			}

			if (event_type == Event_Type.Start && uxEnabled)
			{
				return string.Empty;
			}

			// If this is an action of type Combo it will be handled in the combo code.
			if (this.IsComboAction)
			{
				return string.Empty;
			}
			
			// Actions initialized in the Load event are skipped for every other event type, which
			// keeps them from being set up twice.
			if(this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
            {
				return string.Empty;
            }

			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
			{
				return string.Empty;
			}

			this.GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Action types other than Button, Text and Image append nothing, and the builder is
			// left unchanged.
			if (Type == ActionTypeEnum.Button)
			{
				GenerateButtonActionInitializationCode(tabs, sb);
			}
			else if (Type == ActionTypeEnum.Text)
			{
				GenerateTextActionInitializationCode(tabs, sb);
			}
			else if (Type == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(tabs, sb);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.AppendFormat("\r\n\t{1}{0}.Visible = True", Action, tabs);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo action is hidden by removing its item, keyed by Name, from the parent
			// combo's variable. Unlike the other branch, no newline or indentation is added in
			// front.
			if (IsComboAction)
			{
				ComboNode comboNode = this.Parent as ComboNode;
				sb.AppendFormat("&{0}.RemoveItem(\"{1}\")", comboNode.GetVariableName("Combo"), Name);
			}
			else
			{
				sb.AppendFormat("\r\n{1}{0}.Visible = False", Action, tabs);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// A null, empty or whitespace-only Condition counts as no condition. With a condition,
			// the true branch sets Visible when DisableType is Hide and Enabled otherwise. The
			// false branch sets that property to False and always clears the tooltip, even when no
			// tooltip was set.
			if (Condition != null && !string.IsNullOrEmpty(Condition.Trim()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.Trim(), tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", Action, tabs, DisableType == ButtonDisableEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", Action, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", Action, tabs, DisableType == ButtonDisableEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", Action, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				// With no condition, the control keeps its default state, and only a non-empty
				// tooltip is written, followed by a trailing newline.
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", Action, Tooltip, tabs);
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Text actions are written through the prefixed variable name with an & sign, and the
			// caption is assigned as the variable's value. The false branch blanks the caption
			// before it disables or hides the variable.
			if (Condition != null && !string.IsNullOrEmpty(Condition.Trim()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.Trim(), tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", this.GetPrefixedActionOwnerName(Action), Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", this.GetPrefixedActionOwnerName(Action), tabs, DisableType == ButtonDisableEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", this.GetPrefixedActionOwnerName(Action), Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", this.GetPrefixedActionOwnerName(Action), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", this.GetPrefixedActionOwnerName(Action), tabs, DisableType == ButtonDisableEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", this.GetPrefixedActionOwnerName(Action), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				// With no condition, the caption is always assigned, even when it is empty, while
				// the tooltip stays optional.
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", this.GetPrefixedActionOwnerName(Action), Caption, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", this.GetPrefixedActionOwnerName(Action), Tooltip, tabs);
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The enabled image is resolved once and used by both paths. In the false branch,
			// DisableImage replaces it only when set; otherwise the enabled image stays on the
			// disabled or hidden control.
			string image = Image.GetPrefixedObjectName(this.KBService);
			if (Condition != null && !string.IsNullOrEmpty(Condition.Trim()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.Trim(), tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", Action, image, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", Action, tabs, DisableType == ButtonDisableEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", Action, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				if(DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", Action, DisableImage.GetPrefixedObjectName(this.KBService), tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", Action, tabs, DisableType == ButtonDisableEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", Action, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", Action, image, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", Action, Tooltip, tabs);
				}
			}
		}
		/// <summary>
		/// With no effective row selection, log code is written with an empty grid key. Otherwise,
		/// when a container grid is found, the log code is placed between that grid's selection
		/// start and end code. The final Do statement runs on every path, including when no grid is
		/// found, and is appended without a leading newline.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{
			if (EffectiveRowSelection() == RowSelectionEnum.None)
			{
				ActivityLog.GenerateLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, ActivityLog.GridKey.Empty, sb);
			}
			else
			{
				BaseGridNode grid = GetContainerGrid(this);
				if (grid != null)
				{
					RowSelectionEnum selection = this.EffectiveRowSelection();
					switch (selection)
					{
						case RowSelectionEnum.Single:
							GenerateSingleRowSelectionStart(grid, sb);
							// Logging inside a single-row selection happens only for the Write log
							// value. Each grid item that returns key log data adds its name, value
							// and element to the GridKey, so the log entry can identify the row.
							if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Write)
							{
								ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
								foreach (IGridItem item in grid.GridItems)
								{
									if (GetGridKeyItemLogData(item, out string keyName, out string keyValue))
									{
										gridKey.Add(keyName, keyValue, item.Element);
									}
								}
								ActivityLog.GenerateLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, gridKey, sb);
							}
							GenerateSingleRowSelectionEnd(grid, sb);
							break;
						case RowSelectionEnum.Multiple:
							// For multiple rows, the log list start goes before the selection
							// block and the list end after it. The per-row log lines and the items
							// log are written inside the block, so they repeat with the row
							// iteration.
							if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Write)
							{
								ActivityLog.GenerateMultipleRowsLogStartCode(ActivityLogDefaultItems, Name, ActivityLog.GetMultipleRowsKeyName(), null, sb);
							}
							GenerateMultipleRowSelectionStart(grid, sb);
							if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Write)
							{
								(string, string) logExpression = default;
								foreach (IGridItem item in grid.GridItems)
								{
									if (GetGridKeyItemLogData(item, out string keyName, out string keyValue))
									{
										if (ActivityLog.GetExpressionToLog((ITypedObject)item.Element, keyName, keyValue, ref logExpression))
										{
											ActivityLog.GenerateRowLogCode(logExpression.Item1, logExpression.Item2, sb);
										}
									}
								}
								ActivityLog.GenerateItemsLogCode(ActivityLogItems, sb);
							}
							GenerateMultipleRowSelectionEnd(grid, sb);
							if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Write)
							{
								ActivityLog.GenerateMultipleRowsLogEndCode(ActivityLog.GetLogListName(), ActivityLogClass, sb);
							}
							break;
						default:
							// Trace.Fail reports the unexpected mode through the trace listeners.
							// Generation then continues with no selection or log code for this
							// grid.
							System.Diagnostics.Trace.Fail($"Unhandled Row Selection mode in grid {grid}.");
							break;
					}
				}
			}
			sb.AppendFormat("Do {0}", GetLocalReferenceName("UserSub"));
		}
	}

	#endregion Node Generators
}

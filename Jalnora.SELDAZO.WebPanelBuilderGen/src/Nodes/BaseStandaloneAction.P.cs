/*
 * Generates procedural code fragments for a standalone action node of a web panel. GetSecurityCode
 * emits a permission check that hides the control, and Initialize decides whether the current
 * event should initialize the action before GenerateActionInitializationCode dispatches on the
 * action type. ShowAction and HideAction emit visibility statements, and DoUserEvent positions on
 * grid rows and logs activity before calling the user subroutine. Every generator appends to a
 * StringBuilder supplied by the caller, and `tabs` sets the indentation prefix of each emitted
 * line.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Descriptors;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.Event,		MethodVisibilityType_Enum.Public,	"&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event,		MethodVisibilityType_Enum.Public,	"'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Button,		ControlVisibilityType_Enum.Public,	"{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine,		MethodVisibilityType_Enum.Protected,	"'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine,		MethodVisibilityType_Enum.Protected,	"'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine,		MethodVisibilityType_Enum.Public,	"'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action",  VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns null whatever method definition is passed in.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			/* Protected region user code starts here */
			return null;
			/* Protected region user code ends here */
		}
		/// <summary>
		/// Returns false whatever method definition is passed in.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			/* Protected region user code starts here */
			return false;
			/* Protected region user code ends here */
		}

		/// <summary>
		/// When security is enabled, beforeIndex picks which item of the activity list variable
		/// this action checks. afterIndex is always beforeIndex + 1, so the next action checks the
		/// next item: beforeIndex 3 emits a test on Item(3) and returns afterIndex 4. Otherwise the
		/// base class fills all three outputs and supplies the result.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder loadSDTAux = new StringBuilder();
				loadSDTAux.Append(GenerateSecuritySDTLoadCode(tabs));
				loadSDT = loadSDTAux.ToString();
				// The If body is indented one tab deeper than `tabs`, and EndIf is aligned with
				// the If.
				StringBuilder checkPermissionAux = new StringBuilder();

				// Check permition
				checkPermissionAux.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", AsWebPanelNode.ActivityListVariable, beforeIndex, tabs);
				// Make invisible
				checkPermissionAux.AppendFormat("\r\n{1}\t{0}.Visible = False", GetUIControlNode(), tabs);

				// End if not authorized
				checkPermissionAux.AppendFormat("\r\n{0}EndIf", tabs);
				checkPermission = checkPermissionAux.ToString();
				// We need an internal if clause per security-enabled action
				afterIndex = beforeIndex + 1;
				return true;
			}
			else
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Smooth UX decides which event is skipped: without it, Refresh emits nothing; with
			// it, Start emits nothing.
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			// Don't initialize actions if they are in the refresh event for non-SUX
			if (event_type == Event_Type.Refresh && !hasSmoothUX)
			{
				return String.Empty;
			}

			// Don't initialize actions if they are in the start event for SUX
			if (event_type == Event_Type.Start && hasSmoothUX)
			{
				return String.Empty;
			}

			// Combo actions will initialize themselves
			if (this.IsComboAction)
			{
				// Combo actions return empty for every event type.
				return String.Empty;
			}

			// Actions initialized in the Load event emit nothing for any other event, even one
			// that passed the checks above.
			if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return String.Empty;
			}

			// A parent ActionsNode that handles action initialization takes over the work, so this
			// node emits nothing.
			if (this.Parent is ActionsNode && (this.Parent as ActionsNode).HandlesActionInitialization)
			{
				return String.Empty;
			}

			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Only Image, Text and Button types append anything; any other type leaves sb unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Type == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(tabs, sb);
			}
			else if (this.Type == ActionTypeEnum.Text)
			{
				GenerateTextActionInitializationCode(tabs, sb);
			}
			else if (this.Type == ActionTypeEnum.Button)
			{
				GenerateButtonActionInitializationCode(tabs, sb);
			}
		}

		/// <summary>
		/// The format holds a literal tab after the line break, so the statement lands one level
		/// deeper than `tabs`.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.AppendFormat(
				"\r\n	{1}{0}.Visible = True",
				this.GetUIControlNode(), tabs);
		}

		/// <summary>
		/// A combo action is removed from its parent combo's variable by Name, with no leading line
		/// break or indentation. Any other action gets a new line that sets the control's Visible
		/// to False.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void HideAction(string tabs, StringBuilder sb)
		{
			ComboNode comboNode;
			if (this.IsComboAction)
			{
				comboNode = this.Parent as ComboNode;
				sb.Append("&" + comboNode.ComboVariable + ".RemoveItem(\"" + this.Name + "\")");
			}
			else
			{
				sb.AppendFormat(
					"\r\n{1}{0}.Visible = False",
					this.GetUIControlNode(), tabs);
			}
		}

		/// <summary>
		/// With a non-empty Condition this emits an If/Else/EndIf that sets Visible when
		/// DisableType is NoneType and Enabled otherwise, to True in the If branch and False in the
		/// Else branch. The Else branch also clears the tooltip. For example, with DisableType
		/// other than NoneType, the If branch sets Enabled = True and the Else branch sets Enabled
		/// = False. Without a condition, only the tooltip is set, followed by a trailing line
		/// break.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// A Condition whose ToString is empty counts as no condition.
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ToString(), tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.GetUIControlNode(), tabs, DisableType == ActionDisableTypeEnum.NoneType ? "Visible" : "Enabled");

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.GetUIControlNode(), this.Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.GetUIControlNode(), tabs, DisableType == ActionDisableTypeEnum.NoneType ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.GetUIControlNode(), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (!string.IsNullOrEmpty(this.Tooltip))
			{
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.GetUIControlNode(), this.Tooltip, tabs);
			}
		}

		/// <summary>
		/// Text actions work on the SDT control variable, prefixed with &amp;, rather than on the
		/// UI control. The caption is written between quotes exactly as stored. Under a condition,
		/// the Else branch assigns !"" and clears the tooltip. Without a condition, the caption is
		/// assigned and Visible or Enabled is left untouched.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ToString(), tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", GetActionSDTControl(), this.Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", GetActionSDTControl(), tabs, DisableType == ActionDisableTypeEnum.NoneType ? "Visible" : "Enabled");

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", GetActionSDTControl(), this.Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", GetActionSDTControl(), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", GetActionSDTControl(), tabs, DisableType == ActionDisableTypeEnum.NoneType ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", GetActionSDTControl(), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", GetActionSDTControl(), this.Caption, tabs);
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", GetActionSDTControl(), this.Tooltip, tabs);
			}
		}

		/// <summary>
		/// The enabled image is converted with As for the web panel's SourceType once, before
		/// branching, and is reused in both the conditional and the unconditional form.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			string image = (string)this.Image.As(this.AsWebPanelNode.SourceType);
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ToString(), tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.GetUIControlNode(), image, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.GetUIControlNode(), tabs, DisableType == ActionDisableTypeEnum.NoneType ? "Visible" : "Enabled");

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.GetUIControlNode(), this.Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);
				// The disabled image is loaded in the Else branch only when DisableImage is set;
				// otherwise the control keeps whatever image it already shows.
				if (this.DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.GetUIControlNode(), (string)this.DisableImage.As(this.AsWebPanelNode.SourceType), tabs);
				}

				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.GetUIControlNode(), tabs, DisableType == ActionDisableTypeEnum.NoneType ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.GetUIControlNode(), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.GetUIControlNode(), image, tabs);
				if (!string.IsNullOrEmpty(this.Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.GetUIControlNode(), this.Tooltip, tabs);
			}
		}

		/// <summary>
		/// How the activity log is written depends on EffectiveRowSelection. With None, one entry
		/// is logged with an empty grid key. With Single or Multiple, logging happens only when a
		/// container grid is found, and with Multiple it happens inside a loop over the selected
		/// rows. Every path ends by appending the call to the user subroutine.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{
			if (EffectiveRowSelection() == RowSelectionEnum.None)
			{
				LogWithContainerGrid(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Name, ActivityLog.GridKey.Empty(), sb);
			}
			else
			{
				// With no container grid, nothing is logged and only the user subroutine call is
				// appended.
				BaseGridNode grid = GetContainerGrid(this);
				if (grid != null)
				{
					RowSelectionEnum rowSelection = EffectiveRowSelection();
					if (rowSelection == RowSelectionEnum.Single)
					{
						// The row position is set before the grid key is logged and restored
						// afterwards, so the logging code reads the selected row.
						SetRowPositionEx(grid, sb);
						if (ActivityLogValue == ActivityLogValue.Auto)
						{
							ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
							// Only grid items for which GetGridKeyItemLogData succeeds become key
							// attributes; the rest are skipped.
							foreach (IGridItem gridItem in grid.GridItems)
							{
								string attKey;
								string attDesc;
								if (!GetGridKeyItemLogData(gridItem, out attKey, out attDesc))
									continue;

								gridKey.AddAttribute(attKey, attDesc, gridItem.AsWebGridItemNode());
							}

							LogWithContainerGrid(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Name, gridKey, sb);
						}
						RestoreRowPositionEx(grid, sb);
					}
					else if (rowSelection == RowSelectionEnum.Multiple)
					{
						// In automatic mode, Multiple rows open a shared log item set before the
						// loop, log one expression per key item on each selected row, and close
						// the set inside the loop.
						if (ActivityLogValue == ActivityLogValue.Auto)
							StartLogItemsUse(ActivityLogDefaultItems, this.Name, ActivityLog.GridMapping.GetDefaultRowIdentification(), null, sb);

						BeginSelectedRowsLoop(grid, sb);
						if (ActivityLogValue == ActivityLogValue.Auto)
						{
							ValueTuple<string, string> attEval = default(ValueTuple<string, string>);
							foreach (IGridItem gridItem in grid.GridItems)
							{
								string attKey;
								string attDesc;
								if (!GetGridKeyItemLogData(gridItem, out attKey, out attDesc))
									continue;

								// Items whose value can't be turned into a loggable expression are
								// skipped; attEval carries the expression pair returned by
								// GetExpressionToLog.
								if (!ActivityLog.GetExpressionToLog((ITypedObject)gridItem.AsWebGridItemNode(), attKey, attDesc, ref attEval))
									continue;

								TryLogExpressionResult(attEval.Item1, attEval.Item2, sb);
							}

							FinishLogItemsUse(ActivityLogItems, sb);
						}
						EndSelectedRowsLoop(grid, sb);

						// After the loop ends, the collected rows are logged once under the
						// multi-row identification.
						if (ActivityLogValue == ActivityLogValue.Auto)
							LogGridMultiItems(ActivityLog.GridMapping.GetMultiRowIdentification(), ActivityLogClass, sb);
					}
					else
						SELDAZOErrorHandler.TrySELDAZOThrow("Unhandled Row Selection mode in grid " + grid.FullyQualifiedName + '.');
				}
			}

			// The Do statement is appended with no leading line break or indentation, directly
			// after whatever logging code precedes it.
			sb.AppendFormat("Do {0}", this.GetMethodCall("UserSub"));
		}

	}
}

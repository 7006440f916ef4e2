/*
 * Produces script text for a standalone action control (image, text or button) on a web panel.
 * GetSecurityCode builds an authorization check that hides the control. Initialize decides from
 * the event type and the form's settings whether to emit setup code, then
 * GenerateActionInitializationCode picks a generator by ActionType. ShowAction and HideAction emit
 * visibility toggles. DoUserEvent wraps activity logging in the container grid's row-selection
 * loop and ends with a call to the user subroutine.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System;
using System.Diagnostics;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Runtime.Helper;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helper;
using Jalnora.SELDAZO.ObjectDesigner.Factory;
using Jalnora.SELDAZO.Common.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Runtime;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helper;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UDMProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.DataReferenceControls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Composite, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// When security is enabled, loadSDT gets the security load code and checkPermission gets
		/// an If block that hides the control when the activity list item at beforeIndex is not
		/// authorized. afterIndex moves one past it so the next action checks the next item:
		/// beforeIndex 3 checks Item(3) and returns 4. Otherwise the base class decides all three
		/// outputs.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder loadSdt = new StringBuilder();
				loadSdt.Append(GenerateSecuritySDTLoadCode(tabs));
				loadSDT = loadSdt.ToString();
				StringBuilder permSdt = new StringBuilder();
				// Placeholders: {0} is the activity list variable from the designer part, {1} the
				// item index, {2} the indentation.
				permSdt.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", KBObject.To<WebPanelDesignerPart>(this.PartOfType(WebPanelDesignerPart.PartType)).ActivityList, beforeIndex, tabs);
				permSdt.AppendFormat("\r\n{1}\t{0}.Visible = False", this.ActionImage_StandAlone, tabs);
				permSdt.AppendFormat("\r\n{0}EndIf", tabs);
				checkPermission = permSdt.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			else
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}
		/// <summary>
		/// Setup runs in only one event. With smooth UX it runs in Refresh and not in Start;
		/// without it, Start runs it and Refresh returns empty. Combo actions, actions initialized
		/// in Load (for any other event) and actions whose ActionsNode parent handles
		/// initialization get an empty string.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool HasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !HasSmoothUX)
				return String.Empty;
			if (event_type == Event_Type.Start && HasSmoothUX)
				return String.Empty;
			if (IsComboAction)
				return String.Empty;
			if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return String.Empty;

			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				return String.Empty;

			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Action types other than Image, Text and Button append nothing.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (ActionType == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(tabs, sb);
				return;
			}

			if (ActionType == ActionTypeEnum.Text)
			{
				GenerateTextActionInitializationCode(tabs, sb);
				return;
			}

			if (ActionType == ActionTypeEnum.Button)
			{
				GenerateButtonActionInitializationCode(tabs, sb);
				return;
			}
		}

		/// <summary>
		/// The extra tab after the line break indents this one level deeper than tabs, unlike
		/// HideAction.
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.Append(string.Format("\r\n\t{1}{0}.Visible = True", ActionImage_StandAlone, tabs));
		}

		/// <summary>
		/// A standalone action is hidden by clearing Visible. Any other action relies on its Parent
		/// being a ComboNode and is removed from that combo by its Name, with no leading line
		/// break.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb)
		{
			if (this.IsStandaloneAction)
			{
				sb.Append(string.Format("\r\n{1}{0}.Visible = False", ActionImage_StandAlone, tabs));
			}
			else
			{
				ComboNode combo = this.Parent as ComboNode;
				sb.Append(string.Format("&{0}.RemoveItem(\"{1}\")", combo.Combo, this.Name));
			}
		}

		/// <summary>
		/// A non-empty condition yields an If/Else/EndIf that sets Visible or Enabled (per
		/// DisableType) to True with the tooltip, or to False with an empty tooltip. With
		/// DisableType Visible and condition "&amp;x &gt; 0" the first lines are "If (&amp;x &gt;
		/// 0)" and "\tCtl.Visible = True". Without a condition only the tooltip is set.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ExpressionValue))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ExpressionValue, tabs);
				// The same DisableType choice must appear in the Else branch so both branches
				// toggle the same property.
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.ActionImage_StandAlone, tabs, DisableType == DisableTypeEnum.Visible ? //if Visible, visible is used , if not, it is enabled
						"Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ActionImage_StandAlone, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.ActionImage_StandAlone, tabs, DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.ActionImage_StandAlone, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ActionImage_StandAlone, Tooltip, tabs);
				}
			}
		}
		/// <summary>
		/// The text action is a variable, referenced with a leading ampersand, whose name comes
		/// from ActionImage_StandAlone_Text for this generator. Its value is the Caption when
		/// enabled, and the Else branch sets it to the !"" literal.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ExpressionValue))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ExpressionValue, tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", this.ActionImage_StandAlone_Text(this.GeneratorName), this.Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", this.ActionImage_StandAlone_Text(this.GeneratorName), tabs, DisableType == DisableTypeEnum.Visible ? //if Visible, visible is used , if not, it is enabled
								"Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", this.ActionImage_StandAlone_Text(this.GeneratorName), Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", this.ActionImage_StandAlone_Text(this.GeneratorName), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", this.ActionImage_StandAlone_Text(this.GeneratorName), tabs, DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", this.ActionImage_StandAlone_Text(this.GeneratorName), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				// With no condition the caption is always assigned and nothing is disabled.
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", this.ActionImage_StandAlone_Text(this.GeneratorName), Caption, tabs);
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", this.ActionImage_StandAlone_Text(this.GeneratorName), Tooltip, tabs);
				}
			}
		}
		/// <summary>
		/// The image expression is resolved once, with IsActivity, and reused in both branches.
		/// </summary>
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			string Image = this.Image.ExpressionValue(this.IsActivity);

			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ExpressionValue))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ExpressionValue, tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ActionImage_StandAlone, Image, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.ActionImage_StandAlone, tabs, DisableType == DisableTypeEnum.Visible ? //if Visible, visible is used , if not, it is enabled
								"Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ActionImage_StandAlone, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				// A disabled image is loaded only when one is configured; otherwise the enabled
				// image stays while Visible or Enabled turns False.
				if (DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ActionImage_StandAlone, DisableImage.ExpressionValue(this.IsActivity), tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.ActionImage_StandAlone, tabs, DisableType == DisableTypeEnum.Visible ? //if Visible, visible is used , if not, it is enabled
								"Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.ActionImage_StandAlone, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);

			}
			else
			{

				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.ActionImage_StandAlone, Image, tabs);
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ActionImage_StandAlone, Tooltip, tabs);
				}
			}
		}
		/// <summary>
		/// With no row selection a single log entry with an empty grid key is emitted. Single
		/// selection emits the log inside the grid's selection start and end, keyed by the grid
		/// items that yield key data. Multiple selection opens a multi-row log before the loop,
		/// logs each row's key expressions inside it and closes the log after. If there is no
		/// container grid, no logging is emitted. In every case the user subroutine call comes
		/// last.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			if (EffectiveRowSelection() == RowSelectionEnum.None)
			{
				ActivityLog.GenerateLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Name, ActivityLog.GridKey.Empty, sb);
			}
			else
			{
				BaseGridNode grid = GetContainerGrid(this);
				if (grid != null)
				{
					RowSelectionEnum rowSelection = EffectiveRowSelection();
					if (rowSelection == RowSelectionEnum.Single)
					{
						grid.GenerateSingleRowSelectionStart(sb);
						// Row keys are collected and logged only when ActivityLogValue is All;
						// otherwise the selection wrapper is emitted empty.
						if (this.ActivityLogValue == ActivityLogValue.All)
						{
							ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
							foreach (IGridItem item in grid.GridItems)
							{
								string keyName;
								string keyValue;
								if (GetGridKeyItemLogData(item, out keyName, out keyValue))
								{
									gridKey.Add(keyName, keyValue, item.Item);
								}
							}
							ActivityLog.GenerateLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Name, gridKey, sb);
						}
						grid.GenerateSingleRowSelectionEnd(sb);
					}
					else if (rowSelection == RowSelectionEnum.Multiple)
					{
						if (this.ActivityLogValue == ActivityLogValue.All)
						{
							ActivityLog.GenerateMultipleRowsLogStart(ActivityLogDefaultItems, this.Name, ActivityLog.MultipleRowsKey, null, sb);
						}
						grid.GenerateMultipleRowSelectionStart(sb);
						if (this.ActivityLogValue == ActivityLogValue.All)
						{
							// One tuple is passed by ref to each GetExpressionToLog call. A key is
							// emitted only when that call returns true.
							ValueTuple<string, string> expression = default(ValueTuple<string, string>);
							foreach (IGridItem item in grid.GridItems)
							{
								string keyName;
								string keyValue;
								if (GetGridKeyItemLogData(item, out keyName, out keyValue) && ActivityLog.GetExpressionToLog((ITypedObject)item.Item, keyName, keyValue, ref expression))
								{
									ActivityLog.GenerateKeyLogCode(expression.Item1, expression.Item2, sb);
								}
							}
							ActivityLog.GenerateLogItemsCode(ActivityLogItems, sb);
						}
						grid.GenerateMultipleRowSelectionEnd(sb);
						if (this.ActivityLogValue == ActivityLogValue.All)
						{
							ActivityLog.GenerateMultipleRowsLogEnd(ActivityLog.MultipleRowsLogName, ActivityLog.MultipleRowsLogKey, sb);
						}
					}
					else
					{
						// Debug.Fail only stops debug builds; in release no selection loop or log
						// is emitted for this mode.
						Debug.Fail("Unhandled Row Selection mode in grid " + grid.Name + ".");
					}
				}
			}

			// Appended with no leading line break, so the caller controls the separation from the
			// preceding code.
			sb.Append("Do " + this.GetPropertyValue("UserSub"));
		}
	}
}

/*
 * Generates event-language source text for a standalone action node and appends it to
 * StringBuilders supplied by the caller. Its generators cover the authorization check, per-event
 * initialization, show/hide lines and the body of the user event. The class attributes declare the
 * variables, controls and methods the generator creates, with names templated on {InternalName}.
 * Initialize filters by event type and then calls GenerateActionInitializationCode, which picks
 * one of three private generators by ActionType. DoUserEvent wraps grid-context and activity-log
 * code around the final call to the user sub, choosing the wrapping by row selection mode.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Common;
using Artech.Core;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.General.Navigation;

using Artech.Architecture.Common;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

using Artech.Architecture.UI.Framework;

using Artech.Udm.Framework;
using Artech.Udm.Analysis;

using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Packaging;

using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;

using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.WinformsPanelBuilderComponents;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner.Core;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{ 
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Action, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Variables

		#endregion

		#region Protected Methods

		/// <summary>
		/// When security is enabled, builds an If block that hides the control unless entry
		/// beforeIndex of the ActivityList variable is authorized. It also returns the load code
		/// for the security SDT and sets afterIndex to the next entry, so consecutive nodes check
		/// consecutive items, for example beforeIndex 3 checks Item(3) and returns 4.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder securitySdTLoadCode = new StringBuilder();
				StringBuilder checkCode = new StringBuilder();
				// Format arguments are {0} list variable name, {1} list index, {2} indentation.
				checkCode.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex, tabs);
				{
					checkCode.AppendFormat("\r\n{1}\t{0}.Visible = False", this.GetRuntimeControlId(), tabs);
				}


				checkCode.AppendFormat("\r\n{0}EndIf", tabs);

				securitySdTLoadCode.Append(this.GenerateSecuritySDTLoadCode(tabs));


				checkPermission = checkCode.ToString();
				loadSDT = securitySdTLoadCode.ToString();

				afterIndex = beforeIndex + 1;
				return true;
			}
			// With security disabled, the base implementation decides the returned flag and all
			// three out values.
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		#endregion

		#region IInitialize Members

		/// <summary>
		/// Returns an empty string whenever this event should not initialize the action. With
		/// smooth UX, initialization happens on Refresh instead of Start; without it, on Start but
		/// never Refresh. Combo actions, actions whose parent ActionsNode initializes them, and
		/// actions initialized only in Load (for other events) also produce nothing.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool isSmoothUX = ((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX());
			StringBuilder sb = new StringBuilder();

			if (event_type == Event_Type.Refresh && !isSmoothUX)
				return string.Empty;

			if (event_type == Event_Type.Start && isSmoothUX)
				return string.Empty;

			if (this.IsComboAction)
				return string.Empty;

			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			if (this.Parent is ActionsNode &&
				(this.Parent as ActionsNode).HandlesActionInitialization)
				return string.Empty;

			this.GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Any ActionType other than Image, Button or Text appends nothing.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (ActionType == ActionTypeEnum.Image)
			{
				this.GenerateImageActionInitializationCode(tabs, sb);
			}
			else if (ActionType == ActionTypeEnum.Button)
			{
				this.GenerateButtonActionInitializationCode(tabs, sb);
			}
			else if (ActionType == ActionTypeEnum.Text)
			{
				this.GenerateTextActionInitializationCode(tabs, sb);
			}
		}

		/// <summary>
		/// Emits the line one tab deeper than tabs, so it can sit inside a block the caller opened.
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.Append(string.Format("\r\n\t{1}{0}.Visible = True", this.GetRuntimeControlId(), tabs));
		}

		/// <summary>
		/// A combo action has no control of its own, so hiding it means removing its item, keyed by
		/// InternalName, from the parent combo's variable. That branch appends without a leading
		/// line break.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb)
		{
			if (!this.IsComboAction)
			{
				sb.Append(string.Format("\r\n{1}{0}.Visible = False", this.GetRuntimeControlId(), tabs));
			}
			else
			{
				ComboNode combo = this.Parent as ComboNode;
				sb.Append("&" + combo.GetVariableName("Combo") + ".RemoveItem(\"" + this.InternalName + "\")");
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// With a non-empty Condition, emits If/Else/EndIf that turns the button on or off.
		/// DisableType.Hidden toggles Visible; any other value toggles Enabled. The Else branch
		/// also clears the tooltip. Without a condition, only a non-empty tooltip is emitted,
		/// followed by a trailing line break.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !Utils.StrIsEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.GetRuntimeControlId(), tabs,
								DisableType == DisableType.Hidden ? "Visible" : "Enabled");
				if (!Utils.StrIsEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.GetRuntimeControlId(), Tooltip, tabs);
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.GetRuntimeControlId(), tabs,
								DisableType == DisableType.Hidden ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.GetRuntimeControlId(), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				if (!Utils.StrIsEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.GetRuntimeControlId(), Tooltip, tabs);

			}
		}

		/// <summary>
		/// Text actions are driven through the variable bound to ActionControl, not the runtime
		/// control id. The caption is assigned as the variable's value, and the Else branch assigns
		/// !"" in its place.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !Utils.StrIsEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition, tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", GetControlBindAtt(this.ActionControl), Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", GetControlBindAtt(this.ActionControl), tabs, DisableType == DisableType.Hidden ? "Visible" : "Enabled");
				if (!(Utils.StrIsEmpty(Tooltip)))
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", GetControlBindAtt(this.ActionControl), Tooltip, tabs);
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", GetControlBindAtt(this.ActionControl), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", GetControlBindAtt(this.ActionControl), tabs, DisableType == DisableType.Hidden ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", GetControlBindAtt(this.ActionControl), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", GetControlBindAtt(this.ActionControl), Caption, tabs);
				if (!Utils.StrIsEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", GetControlBindAtt(this.ActionControl), Tooltip, tabs);
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image reference is resolved against the KB object that owns the form designer
			// part.
			string image = Image.ToString(this.FormDesignerPart.KBObject);

			if (Condition != null && !Utils.StrIsEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition, tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.GetRuntimeControlId(), image, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.GetRuntimeControlId(), tabs,
								DisableType == DisableType.Hidden ? "Visible" : "Enabled");
				if (!Utils.StrIsEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.GetRuntimeControlId(), Tooltip, tabs);
				sb.AppendFormat("\r\n{0}Else", tabs);
				// Without a DisableImage, the disabled state keeps the enabled image and relies
				// only on the Visible/Enabled toggle.
				if (DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.GetRuntimeControlId(), DisableImage.ToString(this.FormDesignerPart.KBObject), tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.GetRuntimeControlId(), tabs, DisableType == DisableType.Hidden ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.GetRuntimeControlId(), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.GetRuntimeControlId(), image, tabs);
				if (!Utils.StrIsEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.GetRuntimeControlId(), Tooltip, tabs);
			}


		}

		/// <summary>
		/// Builds the body of the user event by row selection mode. With None, it logs with an
		/// empty grid key. With Single, it brackets optional logging between the grid's
		/// current-context and refresh-context fills; the key holds only the grid items for which
		/// GetGridKeyItemLogData succeeds. With Multiple, it emits grid-selection import, per-item
		/// key expressions and items, then export and the selected-rows log. Any other mode shows a
		/// design-time message box and emits no grid code.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				LanviRa.Utils.ActivityLog.GenerateLogSDTCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.InternalName, new LanviRa.Utils.ActivityLog.GridKey(), sb);
			}
			else
			{
				// If no containing grid is found, no context or log code is emitted, but the user
				// sub is still called.
				var grid = GetContainerGrid(this);

				if (grid != null)
				{
					var selectionMode = this.EffectiveRowSelection();

					if (selectionMode == RowSelectionEnum.Single)
					{
						grid.FillContext_Current(sb);

						if (ActivityLogValue == ActivityLogValue.InstanceState)
						{
							LanviRa.Utils.ActivityLog.GridKey key = new LanviRa.Utils.ActivityLog.GridKey();

							foreach (var item in grid.GridItems)
							{
								string class_ = null, val = null;
								if (GetGridKeyItemLogData(item, out class_, out val))
								{
									key.Add(class_, val, item.Att);
								}
							}

							LanviRa.Utils.ActivityLog.GenerateLogSDTCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.InternalName, key, sb);
						}

						grid.FillContext_Refresh(sb);
					}
					else if (selectionMode == RowSelectionEnum.Multiple)
					{
						if (ActivityLogValue == ActivityLogValue.InstanceState)
							LanviRa.Utils.ActivityLogItem.GenerateCode(ActivityLogDefaultItems, this.InternalName, LanviRa.Utils.ActivityLog.GetSelectedRowsKey(), null, sb);

						grid.GenerateImportGridSelectionRecordsCode(sb);

						if (ActivityLogValue == ActivityLogValue.InstanceState)
						{
							// Reused across items; GetExpressionToLog fills it by ref before each
							// GenerateAddKeyCode call.
							ValueTuple<string, string> expr = default;
							foreach (var i in grid.GridItems)
							{
								string class_ = null, val = null;
								if (GetGridKeyItemLogData(i, out class_, out val) &&
									LanviRa.Utils.ActivityLog.GetExpressionToLog((Jalnora.Genexus.Common.ITypedObject)i.Att, class_, val, ref expr))
									LanviRa.Utils.ActivityLog.GenerateAddKeyCode(expr.Item1, expr.Item2, sb);
							}

							LanviRa.Utils.ActivityLog.GenerateItemsCode(ActivityLogItems, sb);
						}

						grid.GenerateExportGridSelectionRecordsCode(sb);

						if (ActivityLogValue == ActivityLogValue.InstanceState)
							LanviRa.Utils.ActivityLog.GenerateLogSDTCode(LanviRa.Utils.ActivityLog.GetSelectedRowsName(), ActivityLogClass, sb);
					}
					else
						System.Windows.Forms.MessageBox.Show("Unhandled Row Selection mode in grid " + grid.GetJsName() + ".");
				}
			}

			// Appended on every path, so the generated event always ends by running the sub named
			// by the UserSub method definition.
			sb.Append("Do " + this.GetForEachSubName("UserSub"));
		}
		#endregion


	}
}

/*
 * Emits generated script text for a standalone action node into StringBuilders: a permission check
 * that hides the control, initialization code, show and hide snippets, and the user-event body
 * with activity logging. IInitialize.Initialize first decides from the event type and the node's
 * context whether to emit anything, then hands off to GenerateActionInitializationCode, which
 * picks one of three private generators by ActionType. Each generator wraps its output in an
 * If/Else when a Condition is set. DoUserEvent picks a logging layout from the effective row
 * selection and the containing grid, then ends with a Do call to the UserSub method. The tabs
 * argument is prefixed to emitted lines so the output nests at the caller's indentation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Delegates;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using Jalnora.Architecture.UI.Framework.Helpers;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.AstHelper;
using LanviRa.Utils;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Private, MethodVisibilityType_Enum.NotVisible, "'U_{InternalName}'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.NotVisible, "'U_ConfirmNo({InternalName})'")]
	[VariableDef("Action", VariableVisibilityType_Enum.Generated, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Generated, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Public, MethodVisibilityType_Enum.Generated, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.Generated, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// With security enabled, returns a load snippet and an If block that hides the control
		/// when slot beforeIndex of the activity-list collection is not authorized. afterIndex is
		/// one past it, so the next node checks the next slot: beforeIndex 3 checks Item(3) and
		/// returns 4. Otherwise the base class decides.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sbLoadSDT = new StringBuilder();

				afterIndex = beforeIndex + 1;
				sbLoadSDT.Append(GenerateSecuritySDTLoadCode(tabs));
				StringBuilder sbCheckPerm = new StringBuilder();
				// Format slots: {0} is the collection variable name, {1} the slot index, {2} the
				// indentation; RootElement must be a WebFormNode or the cast throws.
				sbCheckPerm.AppendFormat(
@"
{2}If not &{0}.Item({1}).IsAuthorized",
					((WebFormNode)RootElement).ActivityList.SDT.SDTCollection.InternalName, beforeIndex, tabs);
				sbCheckPerm.AppendFormat(
@"
{1}	{0}.Visible = False", InternalName, tabs);
				sbCheckPerm.AppendFormat(
@"
{0}EndIf", tabs);
				loadSDT = sbLoadSDT.ToString();
				checkPermission = sbCheckPerm.ToString();
				return true;
			}
			else
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool isSmoothUx = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			// Smooth-UX forms initialize on Refresh and skip Start, other forms do the reverse, so
			// one form never gets both.
			if (event_type == Event_Type.Refresh && !isSmoothUx)
				return string.Empty;
			else if (event_type == Event_Type.Start && isSmoothUx)
				return string.Empty;
			// These checks run only after the event check and return empty for combo actions, for
			// actions initialized in Load on any other event, and when a parent ActionsNode emits
			// initialization itself.
			if (IsComboAction)
				return string.Empty;
			else if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;
			else if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
				return string.Empty;
			else
			{
				GenerateActionInitializationCode(tabs, sb);
				return sb.ToString();
			}
		}

		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Any ActionType other than these three appends nothing.
			if (ActionType == ActionTypeEnum.Button)
				GenerateButtonActionInitializationCode(tabs, sb);
			else if (ActionType == ActionTypeEnum.Image)
				GenerateImageActionInitializationCode(tabs, sb);
			else if (ActionType == ActionTypeEnum.Text)
				GenerateTextActionInitializationCode(tabs, sb);
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The literal tab puts this line one level deeper than tabs; it sets Visible whatever
			// DisableType is.
			sb.AppendFormat(@"
	{1}{0}.Visible = True", InternalName, tabs);
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo action has no control of its own to hide, so its item, keyed by this node's
			// InternalName, is removed from the parent combo variable.
			if (IsComboAction)
			{
				ComboNode comboParent = Parent as ComboNode;
				sb.AppendFormat(@"
{2}&{0}.RemoveItem(""{1}"")",
					comboParent.InternalName, this.InternalName, tabs);
			}
			else
				sb.AppendFormat(@"
{1}{0}.Visible = False", InternalName, tabs);
		}

		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// A Condition counts as set only when it is non-null and its text is non-empty; the
			// Then branch enables the button and the Else branch disables it and clears the
			// tooltip.
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendFormat(
@"
{1}If ({0})", Condition, tabs);
				// DisableType Hide toggles Visible; any other value toggles Enabled.
				sb.AppendFormat(
@"
	{2}{0}.{1} = True", InternalName, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled", tabs);
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat(
@"
	{2}{0}.TooltipText = ""{1}"""
					, InternalName, this.Tooltip, tabs);
				}
				sb.AppendFormat(
@"
{1}Else", InternalName, tabs);
				sb.AppendFormat(
@"
	{2}{0}.{1} = False", InternalName, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled", tabs);
				sb.AppendFormat(
@"
	{1}{0}.TooltipText = """"", InternalName, tabs);
			// EndIf sits at the tabs level, matching the If above.
			sb.AppendFormat(
@"
{0}EndIf", tabs);
			}
			else if (!string.IsNullOrEmpty(this.Tooltip))
			{
				sb.AppendFormat(
@"
{2}{0}.TooltipText = ""{1}""
"
				, InternalName, this.Tooltip, tabs);
			}
		}

		/// <summary>
		/// Text actions act on the caption variable (the &amp; prefix) taken from CaptionControl,
		/// not on the action control.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendFormat(
@"
{1}If ({0})", Condition, tabs);

				// The caption is written only in the Then branch and replaced by an empty value in
				// Else.
				sb.AppendFormat(
@"
{2}	&{0} = ""{1}""", CaptionControl.Control.InternalName, Caption, tabs);
				sb.AppendFormat(
@"
{1}	&{0}.{2} = True", CaptionControl.Control.InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled" );
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat(
@"
{2}	&{0}.Tooltiptext = ""{1}""", CaptionControl.Control.InternalName, this.Tooltip, tabs);
				}
				sb.AppendFormat(
@"
{0}Else", tabs);
				sb.AppendFormat(
@"
{1}	&{0} = !""""", CaptionControl.Control.InternalName, tabs);
				sb.AppendFormat(
@"
{1}	&{0}.{2} = False", CaptionControl.Control.InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat(
@"
{1}	&{0}.Tooltiptext = """"", CaptionControl.Control.InternalName, tabs);
			sb.AppendFormat(
@"
{0}EndIf", tabs);
			}
			else
			{
				// With no condition the caption is always assigned and visibility stays untouched.
				sb.AppendFormat(
@"
{1}&{0} = ""{2}""", CaptionControl.Control.InternalName, tabs, Caption);
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat(
@"
{2}&{0}.Tooltiptext = ""{1}""", CaptionControl.Control.InternalName, this.Tooltip, tabs);
				}

			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image value is read through the first designer part's EnvironmentInfo, which
			// throws if there are no parts, and goes unquoted into FromImage.
			string actionImage = (string)Image.ToValue(this.RootElement.AddInPartDesignerParts.First().EnvironmentInfo);
			string disabledImage;

			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.ToString()))
			{
				sb.AppendFormat(
@"
{1}If ({0})", Condition, tabs);
				sb.AppendFormat(
@"
	{2}{0}.FromImage({1})", InternalName, actionImage, tabs);
				sb.AppendFormat(
@"
	{1}{0}.{2} = True", InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat(
@"
	{1}{0}.TooltipText = ""{2}""", InternalName, tabs, Tooltip);
				}
				sb.AppendFormat(
@"
{0}Else", tabs);
				// Without a DisableImage the Else branch keeps the enabled image and only toggles
				// state.
				if (DisableImage != null)
				{
					disabledImage = (string)DisableImage.ToValue(this.RootElement.AddInPartDesignerParts.First().EnvironmentInfo);
					sb.AppendFormat(
@"
	{1}{0}.FromImage({2})", InternalName, tabs, disabledImage);
				}
				sb.AppendFormat(
@"
	{1}{0}.{2} = False", InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat(
@"
	{1}{0}.TooltipText = """"", InternalName, tabs);
				sb.AppendFormat(
@"
{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat(
@"
{1}{0}.FromImage({2})", InternalName, tabs, actionImage);
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat(
@"
{2}{0}.TooltipText = ""{1}""
"
					, InternalName, this.Tooltip, tabs);
				}
			
			}
		}

		public void DoUserEvent(StringBuilder sb)
		{
			RowSelectionEnum rowSelection;
			ActivityLog.GridKey gridKeyDef;

			// When row selection applies but no container grid is found, no log code is written
			// and only the Do line is appended.
			if (EffectiveRowSelection() != RowSelectionEnum.None)
			{
				BaseGridNode parentGrid = GetContainerGrid(this);
				if (null != parentGrid)
				{
					rowSelection = EffectiveRowSelection();
					switch (rowSelection)
					{
						case RowSelectionEnum.Single:
						{
							// Single selection wraps the log class definition in the grid's
							// gridlet block; its key is built from each grid item for which
							// GetGridKeyItemLogData returns true.
							ActivityLog.LogKeyGridletDef(parentGrid, sb);
							if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes)
							{
								gridKeyDef = new ActivityLog.GridKey();
								foreach (IGridItem gridItem in parentGrid.GridItems)
								{
									string name;
									string desc;

									if (GetGridKeyItemLogData(gridItem, out name, out desc))
										gridKeyDef.Add(name, desc, gridItem.ItemDisplayable);
								}
								ActivityLog.LogClassDef(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.InternalName, gridKeyDef, sb);
							}
							ActivityLog.LogKeyGridletEndDef(parentGrid, sb);
							break;
						}
						// Multiple selection logs default items before the gridlines block,
						// per-item expressions and listed items inside it, and the class
						// definition after it, using the grid-lines key.
						case RowSelectionEnum.Multiple:
						{
							if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes)
							{
								ActivityLog.LogDefaultDef(this.ActivityLogDefaultItems, this.InternalName, Model.GetName(), null, sb);
							}
							ActivityLog.LogKeyGridlinesDef(parentGrid, sb);
							if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes)
							{
								(string, string) logExpr = default;
								foreach (IGridItem gridItem in parentGrid.GridItems)
								{
									string name;
									string desc;

									if (GetGridKeyItemLogData(gridItem, out name, out desc))
									{
										// logExpr is passed by ref and reused across items, so
										// each successful call overwrites the previous pair before
										// it is logged.
										if (ActivityLog.GetExpressionToLog(gridItem.ItemDisplayable as ITypedObject, name, desc, ref logExpr))
										{
											ActivityLog.LogExpression(logExpr.Item1, logExpr.Item2, sb);
										}
									}
								}
								ActivityLog.LogItems(this.ActivityLogItems, sb);
							}
							ActivityLog.LogKeyGridlinesEndDef(parentGrid, sb);
							if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes)
							{
								ActivityLog.LogClassDef(ActivityLog.GetGridLinesKeyDef(), this.ActivityLogClass, sb);
							}
							break;
						}
						default:
						{
							// An unknown mode is reported through the error service instead of
							// thrown, and execution still reaches the Do line.
							ErrorHandlingService.Handle(new Exception("Unhandled Row Selection mode in grid " + parentGrid.Name + "."));
							break;
						}
					}
				}
			}
			else
			{
				// Without row selection the class definition always goes through LogClassDef with
				// the generic grid key, whatever ActivityLogValue holds.
				IActivityLogNode activityLog = this.ActivityLogClass;
				LanviRa.Utils.ActivityLogValue logValue = this.ActivityLogValue;
				IList<string> defaultItems = this.ActivityLogDefaultItems;
				IList<string> items = this.ActivityLogItems;
				string activityActionName = this.InternalName;
				ActivityLog.GridKey gridKey = ActivityLog.GetGridKeyGenericDef();
				ActivityLog.LogClassDef(activityLog, logValue, defaultItems, items, activityActionName, gridKey, sb);
			}
			// The sub name comes from the UserSub MethodDef attribute, whose pattern is
			// 'U_{InternalName}'. This line adds no leading newline or indentation.
			sb.Append(string.Concat("Do ", Definition(this, "UserSub")));
		}
	}
}

/*
 * Builds script text for a standalone action control. The text covers a permission check,
 * initialization for image, text or button actions, show and hide statements, and the user event
 * with optional grid row selection and activity logging. Initialize decides from the event type,
 * the smooth-UX flag and the node's context whether to emit anything. It then passes to
 * GenerateActionInitializationCode, which picks one of three private builders. Every builder
 * appends to the StringBuilder the caller supplies rather than returning its own text.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Controls.UDM;
using System;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Common.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.UDM.Actions;
using Jalnora.Architecture.Common.Collections;
using LanviRa.WebPanelModel;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Framework;
using Jalnora.SELDAZO.UDM;
using Jalnora.SELDAZO.Support;
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.UDM.Variables;
using Jalnora.Architecture.UI.Framework.Composition;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.Interop;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.UI.Framework.Refactoring;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using VarDef = Jalnora.SELDAZO.UDM.Variables.VarDef;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Framework;
using LanviRa.Languages;
using Activity = Jalnora.SELDAZO.WebPanelModel.PageInteraction.Activity;
using Jalnora.SELDAZO.UDM.Actions.Wiki;
using Jalnora.SELDAZO.ObjectDesigner.Controls.Wiki;
using Action = Jalnora.SELDAZO.WebPanelModel.PageInteraction.Action;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using LanviRa.WebPanelModel.PageInteraction;
using Jalnora.SELDAZO.UDM.Controls;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("ClickEvent",MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event",MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub",MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	abstract public partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// When security is enabled, loadSDT gets the security SDT load code and checkPermission
		/// gets an If block that hides the control when its activity-list entry is not authorized.
		/// Each secured action uses one list slot: for example, beforeIndex 3 checks Item(3) and
		/// returns afterIndex 4, so the next action checks Item(4).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (!HasSecurityEnabled)
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}

			StringBuilder loadSDTStringBuilder = new StringBuilder();
			loadSDTStringBuilder.Append(GenerateSecuritySDTLoadCode(tabs));
			loadSDT = loadSDTStringBuilder.ToString();

			StringBuilder checkPermissionStringBuilder = new StringBuilder();
			// Format slots: {0} is the resolved ActivityList variable name, {1} the list index and
			// {2} the indentation.
			checkPermissionStringBuilder.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", NameResolver.ResolveName(FormDesignerPart.RootElement, "ActivityList"), beforeIndex, tabs);
			checkPermissionStringBuilder.AppendFormat("\r\n{1}	{0}.Visible = False", Name, tabs);
			checkPermissionStringBuilder.AppendFormat("\r\n{0}EndIf", tabs);
			checkPermission = checkPermissionStringBuilder.ToString();

			afterIndex = beforeIndex + 1;

			return true;
		}

		/// <summary>
		/// Returns an empty string for any context that must not initialize the action here, and
		/// the checks run in order. Without smooth UX only Refresh is skipped. With smooth UX only
		/// Start is skipped. Combo actions, actions initialized in the Load event (for any other
		/// event), and children of an ActionsNode that handles initialization also emit nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// The root element is cast directly, so a root that is not a WebFormNode throws
			// InvalidCastException.
			bool smoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !smoothUX)
			{
				return string.Empty;
			}
			if (event_type == Event_Type.Start && smoothUX)
			{
				return string.Empty;
			}

			if (IsComboAction)
			{
				return string.Empty;
			}

			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return string.Empty;
			}

			if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInitialization)
			{
				return string.Empty;
			}

			GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Any ActionType other than Image, Text or Button appends nothing.
			switch (this.ActionType)
			{
				case ActionTypeEnum.Image:
					GenerateImageActionInitializationCode(tabs, sb);
					break;
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(tabs, sb);
					break;
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(tabs, sb);
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The output starts with a line break and one tab more than the given indentation.
			sb.Append(string.Format("\r\n	{1}{0}.Visible = True", Name, tabs));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo action has no control of its own to hide, so its entry, keyed by Name, is
			// removed from the parent combo's resolved variable. That output carries no line break
			// or indentation.
			if (IsComboAction)
			{
				var comboNode = this.Parent as ComboNode;
				sb.Append("&" + NameResolver.ResolveName(comboNode, "Combo") + ".RemoveItem(\"" + Name + "\")");
			}
			else
				sb.Append(string.Format("\r\n{1}{0}.Visible = False", Name, tabs));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// DisableType 0 toggles visibility. Any other value keeps the control visible and
			// toggles Enabled instead.
			string stateProperty = (int)DisableType == 0 ? "Visible" : "Enabled";

			// With a non-empty condition the generated If branch turns the state on and sets the
			// tooltip, and the Else branch turns it off and clears the tooltip. With no condition
			// only the tooltip is set, and only if one is given.
			if (Condition != null && !string.IsNullOrEmpty(Condition.ExpressionString))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ExpressionString, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", Name, tabs, stateProperty);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n	{2}{0}.TooltipText = \"{1}\"", Name, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", Name, tabs, stateProperty);
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", Name, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (!string.IsNullOrEmpty(Tooltip))
			{
				// Unlike the conditional branch, this line ends with a trailing line break.
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", Name, Tooltip, tabs);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			string stateProperty = (int)DisableType == 0 ? "Visible" : "Enabled";

			if (Condition != null && !string.IsNullOrEmpty(Condition.ExpressionString))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ExpressionString, tabs);
				// A text action is addressed as a variable (with the & prefix), and the caption is
				// assigned as its value.
				sb.AppendFormat("\r\n{2}	&{0} = \"{1}\"", NameResolver.ResolveName(this), Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", NameResolver.ResolveName(this), tabs, stateProperty);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}	&{0}.Tooltiptext = \"{1}\"", NameResolver.ResolveName(this), Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				// The Else branch empties the caption so a disabled text action shows no text.
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", NameResolver.ResolveName(this), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", NameResolver.ResolveName(this), tabs, stateProperty);
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", NameResolver.ResolveName(this), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", NameResolver.ResolveName(this), Caption, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", NameResolver.ResolveName(this), Tooltip, tabs);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image reference is resolved against the form's KB object before the branch,
			// because both paths use it.
			string imageRef = Image.GetImageRef(FormDesignerPart.KBObject);
			string stateProperty = (int)DisableType == 0 ? "Visible" : "Enabled";

			if (Condition != null && !string.IsNullOrEmpty(Condition.ExpressionString))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ExpressionString, tabs);
				sb.AppendFormat("\r\n	{2}{0}.FromImage({1})", Name, imageRef, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", Name, tabs, stateProperty);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n	{2}{0}.TooltipText = \"{1}\"", Name, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				// The disabled image is swapped in only when one is configured. Otherwise the
				// enabled image stays while the state is set to False.
				if (DisableImage != null)
				{
					sb.AppendFormat("\r\n	{2}{0}.FromImage({1})", Name, DisableImage.GetImageRef(FormDesignerPart.KBObject), tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", Name, tabs, stateProperty);
				sb.AppendFormat("\r\n	{1}{0}.TooltipText = \"\"", Name, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", Name, imageRef, tabs);
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", Name, Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// Emits activity-log code, wrapped in row selection when the action applies to grid rows,
		/// and ends by calling the user sub. With no row selection the log gets an empty GridKey.
		/// If no container grid is found, neither selection nor logging code is written.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{
			if ((int)EffectiveRowSelection() == 0)
			{
				ActivityLog.InsertCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, new ActivityLog.GridKey(), sb);
			}
			else
			{
				var parentGrid = GetContainerGrid(this);
				if (parentGrid != null)
				{
					var selectionMode = EffectiveRowSelection();
					switch (selectionMode)
					{
						case RowSelectionEnum.Single:
							SelectRow(parentGrid, sb);
							// Key logging is written between SelectRow and EndSelectRow so that
							// the generated code reads the selected row's key values.
							if (ActivityLogValue == ActivityLogValue.OnlyRowNumber)
							{
								ActivityLog.GridKey keys = new ActivityLog.GridKey();
								// Keys come from every grid item for which GetGridKeyItemLogData
								// succeeds. Items it rejects are skipped.
								foreach (IGridItem gridItem in parentGrid.GridItems)
								{
									string keyItemName;
									string keyItemDefaultValue;

									if (!GetGridKeyItemLogData(gridItem, out keyItemName, out keyItemDefaultValue))
										continue;

									keys.Add(keyItemName, keyItemDefaultValue, gridItem.MainEntity);
								}
								ActivityLog.InsertCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, keys, sb);
							}
							EndSelectRow(parentGrid, sb);
							break;
						case RowSelectionEnum.Multiple:
							// The multiple-row log is opened before the selection loop and closed
							// after EndSelectRows. Together with the per-row key code inside the
							// loop, this keeps the generated blocks properly nested.
							if (ActivityLogValue == ActivityLogValue.OnlyRowNumber)
							{
								ActivityLog.BeginMultipleRowsCode(ActivityLogDefaultItems, Name, WebPanelPageGrids.ActivityLogParameterPrefix, null, sb);
							}
							SelectRows(parentGrid, sb);
							if (ActivityLogValue == ActivityLogValue.OnlyRowNumber)
							{
								(string, string) keyItemData = default((string, string));
								foreach (IGridItem gridItem in parentGrid.GridItems)
								{
									string keyItemName;
									string keyItemDefaultValue;

									if (!GetGridKeyItemLogData(gridItem, out keyItemName, out keyItemDefaultValue))
										continue;

									if (!ActivityLog.GetExpressionToLog((ITypedObject)gridItem.MainEntity, keyItemName, keyItemDefaultValue, ref keyItemData))
										continue;

									ActivityLog.AppendKeyCode(keyItemData.Item1, keyItemData.Item2, sb);
								}
								ActivityLog.AppendRowItemsCode(ActivityLogItems, sb);
							}
							EndSelectRows(parentGrid, sb);
							if (ActivityLogValue == ActivityLogValue.OnlyRowNumber)
							{
								ActivityLog.EndMultipleRowsCode(ActivityLog.RowsVariableName, ActivityLog.ItemsVariableName, sb);
							}
							break;
						default:
							// An unknown selection mode shows a dialog at generation time and
							// writes no selection code for this action.
							MessageBox.Show("Unhandled Row Selection mode in grid " + parentGrid.Name + ".");
							break;
					}
				}
			}

			// Appended in every path, with no preceding line break, so the user sub always runs
			// after any selection and logging code.
			sb.Append("Do " + ResolveName("UserSub"));
		}
	}
}

/*
 * Generates source text for a web form designer node's confirmation-dialog handlers and page
 * lifecycle subroutines, and its attributes declare the controls, variables and methods the node
 * contributes. Each method tagged with BaseDesignerNodeMethodImplementer supplies the body for the
 * MethodDef of the same name. The two cancel handlers are chosen by the node's WebFormGenerator
 * value and share one body builder. Generated bodies select descendant Action nodes by path
 * queries and emit a Do Case block keyed on the ConfirmationSubId variable, with one Case per
 * action's UserSub. Builders return null when there is nothing to emit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The names used by the generators below (ConfirmNo, ConfirmDialogCancel, RefreshPage,
	// StartPage, OpenPage, ConditionalConfirmDialog, ConfirmationSubId) match entries in this
	// list. For example, ConditionalConfirmDialog is declared as a K2BT_ConfirmDialog user
	// control, and ConfirmDialogCancel is bound to that control's OnCancelClicked event.
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.SubroutineOnly, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Override, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Override, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Override, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Override, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Override, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Override, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Override, "Start", false)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Session")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("OutFile")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[MethodDef("StartPage", MethodType_Enum.SubroutineOnly, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.SubroutineOnly, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.SubroutineOnly, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		// Supplies the hidden ConfirmNo event body only when the node uses WebPanelGenerator and
		// returns null for any other generator. Because the dialog-cancel method below accepts
		// only WebFormGenerator, at most one of the two cancel handlers gets a body for a given
		// node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			if (this.WebFormGenerator != WebFormGenerators_Enum.WebPanelGenerator) return null;
			return GenerateConfirmCancelEventContents();
		}
		
		// Counterpart for the K2BT_ConfirmDialog OnCancelClicked handler, active only with
		// WebFormGenerator. It emits exactly the same body as the ConfirmNo path above.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmDialogCancel")]
		public string GenerateConfirmDialogCancelEvent()
		{
			if (this.WebFormGenerator != WebFormGenerators_Enum.WebFormGenerator) return null;
			return GenerateConfirmCancelEventContents();
		}
		
		// Builds the cancel body in two parts: an optional case block that runs each action's
		// ConfirmNo subroutine, then reset lines that are always emitted. The whole body is null
		// when HasConditionalConfirm returns false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConfirmCancelEventContents()
		{
			if (!HasConditionalConfirm())
			{
				return null;
			}
			
			StringBuilder builder = new StringBuilder();
			// Only actions with conditional confirmation that also have
			// GenerateConfirmNoSubroutine set to True get a Case. Other conditional actions match
			// no case, so cancelling them only runs the reset lines.
			IEnumerable<BaseDesignerNode> actions = SelectElements(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
			// With no qualifying actions the Do Case block is left out entirely, and the body
			// holds just the two reset lines.
			if(actions.Any())
			{
				builder.AppendLine("Do Case");
				foreach (ActionNode actionNode in actions)
				{
					// Example: if ConfirmationSubId reads "SubId" and an action has UserSub
					// "DeleteRow" and ConfirmNo "DeleteNo", this writes Case &SubId = !"DeleteRow"
					// followed by Do DeleteNo.
					builder.AppendLine("Case &" + this.GetPropertyValueString("ConfirmationSubId") + " = !\"" + actionNode.GetPropertyValueString("UserSub") + "\"");
					builder.AppendLine("Do " + actionNode.GetPropertyValueString("ConfirmNo"));
				}
				builder.AppendLine("EndCase");
			}
			
			// Placed after EndCase, so it runs whichever case matched. It clears the pending sub
			// id and hides the dialog.
			builder.AppendLine("&" + this.GetPropertyValueString("ConfirmationSubId") + " = \"\"");
			builder.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible = False");
			return builder.ToString();
		}
		
		// Builds the OK body. Unlike the cancel body, it takes every conditional action regardless
		// of GenerateConfirmNoSubroutine. It returns null when there are none, rather than
		// checking HasConditionalConfirm. The dialog is hidden before dispatching, so it is
		// already hidden when the action's code runs.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConfirmOKEventContents()
		{
			IEnumerable<BaseDesignerNode> actions = SelectElements(".//Action[@Confirm = \"Conditional\"]");
			if(!actions.Any())
			{
				return null;
			}
			
			StringBuilder builder = new StringBuilder();
			builder.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible = False");
			builder.AppendLine("Do Case");
			// Each Case compares the same ConfirmationSubId variable with the action's UserSub,
			// using the same form as the cancel body. Both handlers therefore route a given
			// pending id to the same action.
			foreach (ActionNode actionNode in actions)
			{
				builder.AppendLine("Case &" + this.GetPropertyValueString("ConfirmationSubId") + " = !\"" + actionNode.GetPropertyValueString("UserSub") + "\"");
				// For actions where UDM_IsSelectedSubroutine is true, the case only calls that
				// action's SetRowPosition subroutine. No confirmed-action code or UserSub call is
				// emitted for them.
				if (actionNode.UDM_IsSelectedSubroutine())
				{
					builder.AppendLine("Do " + actionNode.GetPropertyValueString("SetRowPosition"));
				}
				else
				{
					// GenerateConfirmedActionCode appends into this same builder. Its output lands
					// between this blank line and the Do UserSub line, so the generated action
					// code runs before the user subroutine. It receives the action's Confirm,
					// Action, ConfirmClose, Navigation and NavProgram values plus the current
					// model.
					builder.AppendLine();
					GenerateConfirmedActionCode(actionNode.GetPropertyValueString("Confirm"), actionNode.GetPropertyValueString("Action"), actionNode.GetPropertyValueBoolean("ConfirmClose"), actionNode.GetPropertyValueString("Navigation"), actionNode.GetPropertyValueString("NavProgram"), UIServices.KB.CurrentModel, builder);
					builder.AppendLine("Do " + actionNode.GetPropertyValueString("UserSub"));
				}
			}
			// A single EndCase closes the block opened before the loop. The early null return
			// guarantees at least one Case sits between them.
			builder.AppendLine("EndCase");
			return builder.ToString();
		}
		
		// The three lifecycle generators return a fixed comment line as the whole subroutine body.
		// They read no node state, which lets them be static. This one backs the public
		// RefreshPage MethodDef ('U_RefreshPage').
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}
		
		// Backs the public StartPage MethodDef ('U_StartPage'), with the same fixed-text body
		// pattern.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}
		
		// Backs the public OpenPage MethodDef ('U_OpenPage'). Its text describes it as running
		// once on page load, whereas StartPage's text says every load.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}
	}
}

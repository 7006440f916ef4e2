/*
 * Builds the script text for the form's confirmation dialog events and for three placeholder page
 * subroutines. Actions marked for conditional confirmation are found by an XPath query. The OK
 * body hides the dialog and branches on the ConfirmationSubId variable to run each matching
 * action's steps. The cancel body branches the same way to each action's ConfirmNo subroutine,
 * then clears the id and hides the dialog. WebFormGenerator decides which cancel entry point
 * returns text: ConfirmNo for PopOverWebComponent, ConfirmDialogCancel for WebPanel, and null for
 * any other value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The names passed to GetControlName and GetVariableName below, ConditionalConfirmDialog and
	// ConfirmationSubId, match entries declared in these attributes. The MethodImplementer names
	// RefreshPage, StartPage, OpenPage, ConfirmNo and ConfirmDialogCancel match MethodDef entries
	// here as well.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns null rather than an empty string when no action asks for conditional
		// confirmation. Otherwise it returns one line that hides the dialog, followed by a single
		// Do Case block with one Case per matching action.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConfirmOKEventContents()
		{
			// The leading ".//" searches descendants at any depth under this node. Only Action
			// elements whose Confirm attribute is exactly "Conditional" are matched.
			IEnumerable<ActionNode> enumerable = base.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]");
			if (!enumerable.Any())
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// This line is emitted before the Do Case. The dialog is therefore hidden even when
			// ConfirmationSubId matches none of the cases.
			stringBuilder.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible = False");
			stringBuilder.AppendLine("Do Case");
			// OfType drops any null elements while it iterates. The query is enumerated once by
			// Any and again here.
			foreach (ActionNode current in Enumerable.OfType<ActionNode>((IEnumerable)enumerable))
			{
				// Each case compares the id variable with the action's UserSub method name. For
				// example, a variable named ConfirmationSubId and a method named U_Delete give the
				// line Case &ConfirmationSubId = !"U_Delete".
				stringBuilder.AppendLine("Case &" + GetVariableName("ConfirmationSubId") + " = !\"" + current.GetMethodName("UserSub") + "\"");
				// For a grid action, the case emitted here contains only a call to that action's
				// SetRowPosition subroutine. This branch generates neither a context restore nor a
				// UserSub call.
				if (current.IsGridAction)
				{
					stringBuilder.AppendLine("Do " + current.GetMethodName("SetRowPosition"));
				}
				else
				{
					// GenerateContextRestore writes into the same builder. Its lines therefore
					// fall between the blank line and the Do of UserSub, so the saved confirmation
					// context is restored before the user subroutine runs.
					stringBuilder.AppendLine();
					ConfirmationContextHelper.GenerateContextRestore(current.ConfirmationContextVariable, current.ConfirmationContextItems, current.ConfirmationContextKey, current.ParentGrid, current.ParentForm, ConfirmationContextHelper.Default, stringBuilder);
					stringBuilder.AppendLine("Do " + current.GetMethodName("UserSub"));
				}
			}
			// Closes the Do Case block opened above. Every Case emitted in the loop sits inside
			// this one block.
			stringBuilder.AppendLine("EndCase");
			return stringBuilder.ToString();
		}

		// Tied to the ConfirmNo event declared on the class. It returns the shared cancel body
		// only when the generator is PopOverWebComponent, and null for every other generator.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			if (WebFormGenerator != WebFormGenerators_Enum.PopOverWebComponent)
			{
				return null;
			}
			return GenerateConfirmCancelEventContents();
		}

		// Tied to the ConfirmDialogCancel event declared on the class. It returns the shared
		// cancel body only for WebPanel. With GenerateConfirmNoEvent, at most one of the two
		// events gets a body for any single WebFormGenerator value.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmDialogCancel")]
		public string GenerateConfirmDialogCancelEvent()
		{
			if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
			{
				return null;
			}
			return GenerateConfirmCancelEventContents();
		}

		// Both cancel entry points delegate here, so they emit identical text.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConfirmCancelEventContents()
		{
			// Returns null when HasConditionalConfirm reports false. In that case neither cancel
			// event gets a body.
			if (!HasConditionalConfirm())
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			// This query is narrower than the one in the OK body. An action also needs
			// GenerateConfirmNoSubroutine set to "True" to receive a cancel case.
			IEnumerable<ActionNode> enumerable = base.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
			// The Do Case block is skipped when no action is flagged. For example, conditional
			// actions without the flag produce only the two closing lines that reset the id and
			// hide the dialog.
			if (enumerable.Any())
			{
				sb.AppendLine("Do Case");
				foreach (ActionNode current in Enumerable.OfType<ActionNode>((IEnumerable)enumerable))
				{
					// The case test has the same form as in the OK body. Both handlers therefore
					// select the same action by its UserSub method name, and this one calls the
					// action's ConfirmNo subroutine instead.
					sb.AppendLine("Case &" + GetVariableName("ConfirmationSubId") + " = !\"" + current.GetMethodName("UserSub") + "\"");
					sb.AppendLine("Do " + current.GetMethodName("ConfirmNo"));
				}
				sb.AppendLine("EndCase");
			}
			// Emitted after the case block, so the generated dispatch reads the id before it is
			// reset to an empty string.
			sb.AppendLine("&" + GetVariableName("ConfirmationSubId") + " = \"\"");
			sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible = False");
			return sb.ToString();
		}

		// Returns a fixed one-line comment as the body of the local U_RefreshPage subroutine. The
		// generated subroutine therefore contains no statements.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}

		// Returns a fixed one-line comment as the body of the U_StartPage subroutine. Like the
		// other two placeholder methods it is static, because it reads no node state.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}

		// Returns a fixed one-line comment as the body of the U_OpenPage subroutine. The text says
		// the subroutine runs once per page load, in contrast to StartPage, which runs on every
		// load.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}
	}
}

/*
 * Builds source text for the web form's generated event bodies and subroutines.
 * GenerateConfirmCancelEventContents emits a Do Case block that sends the pending
 * ConfirmationSubId value to each matching action's ConfirmNo subroutine. It then clears that id
 * and hides the conditional confirm dialog. The three static methods are linked by
 * BaseDesignerNodeMethodImplementer to the RefreshPage, StartPage and OpenPage MethodDef entries,
 * and each supplies a single comment line as the default subroutine body. The class attributes
 * declare the controls, variables and methods the node contributes, each under a logical name and
 * a generated name.
 */
using System;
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
	// In each ControlDef, VariableDef and MethodDef, the first argument is the logical name the
	// generator code passes to GetVariableName, GetControlName or the method implementer
	// attribute. The later string is the name written into the form, such as "ConfirmationSubId"
	// or "K2BT_ConfirmDialog". Some generated names carry an {InternalName} placeholder, and
	// several MethodDef names are quoted user events such as "'ConfirmNo'". Renaming a logical
	// name here breaks every lookup that uses the old string.
	[ControlDef("PopOverSection", ControlType_Enum.LocalControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.LocalControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.LocalControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]

	[VariableDef("TrnContext", VariableVisibilityType_Enum.HandleVar, "TrnContext", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.InternalOverride, "PopOver_UC.ActivateComponent")]
	[MethodDef("ConfirmYes", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("ConfirmNo", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.LocalControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]

	[ControlDef("LineSeparatorUserControl", ControlType_Enum.LocalControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.InternalOverride, "K2BT_ModalWindow.OnClose")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.InternalOverride, "PopOver_UC.ClearComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.InternalOverride, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.InternalOverride, "GlobalEvents.K2BT_ModalCancelled")]

	[VariableDef("Message", VariableVisibilityType_Enum.HandleVar, "Message", false)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HandleVar, "ControlsListItem")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]

	[NodeDefinition("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = nameof(Title))]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.HandleVar, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HandleVar, "LineSeparatorControlsListItem")]
	[ControlDef("ModalWebComponent", ControlType_Enum.LocalControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.LocalControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]

	[VariableDef("Window", VariableVisibilityType_Enum.HandleVar, "Window", false)]
	[ControlDef("ModalWindow", ControlType_Enum.LocalControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.LocalControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HandleVar, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HandleVar, "ConfirmationRequired")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.HandleVar, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.HandleVar, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HandleVar, "MultipleFilterItem_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.HandleVar, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HandleVar, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.HandleVar, "GridColumn")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.HandleVar, "ModalWindowOrigin")]
	[MethodDef("Refresh", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.InternalOverride, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.HandleVar, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.HandleVar, "ModalEventProgramName")]
	[MethodDef("Start", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.InternalOverride, "Start", false)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HandleVar, "PopOverControls")]


	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HandleVar, "PopOverControlsItem")]

	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.HandleVar, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.HandleVar, "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.HandleVar, "AttributeName")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HandleVar, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.HandleVar, "FoundColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.HandleVar, "GridColumns")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HandleVar, "WizardItemInCollection")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HandleVar, "WizardMainSDT")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.HandleVar, "WizardStepCompleted")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.HandleVar, "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HandleVar, "WizardItemIndex")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HandleVar, "GridStateFilterValue")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]

	[VariableDef("GridStateKey", VariableVisibilityType_Enum.HandleVar, "GridStateKey")]

	[VariableDef("WizardData", VariableVisibilityType_Enum.HandleVar, "WizardData")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HandleVar, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HandleVar, "ServerDateVariable")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HandleVar, "ServerNowVariable")]

	public partial class WebFormNode : BaseDesignerRootNode,
							   IVariablesGenerator,
							   IMethodsGenerator,
							   IWebFormGenerator,
							   IRulesGenerator,
							   IVariablesDefinitionGenerator,
							   IGetCommands,
							   INodeGetDefaultValue,
							   IAbstractWebFormGenerator,
							   ISelectWebFormGenerator,
							   INodeIsVisibleProperty,
							   ILanviRaPreview,
							   IHTMLFormProcessor,
							   IDynamicVariablesGenerator,
							   IPopOverGenerator,
							   IForm
	{
		// Returns null, not an empty string, when the form has no conditional confirm, so a caller
		// can tell "nothing to generate" apart from an empty body. Otherwise it returns
		// newline-separated lines of generated code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GenerateConfirmCancelEventContents()
		{
			// HasConditionalConfirm gates the whole method, so none of the reset lines below are
			// emitted for forms without a conditional confirm.
			if (!HasConditionalConfirm())
				return null;

			StringBuilder returnValue = new StringBuilder();

			// Selects every descendant Action node whose Confirm property is "Conditional" and
			// whose GenerateConfirmNoSubroutine is "True". Conditional actions with the flag off
			// get no case branch, so answering No on them only runs the reset lines below.
			IEnumerable<BaseDesignerNode> matches = SelectElements(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
			// With no matches the whole Do Case block is skipped, but the id reset and dialog hide
			// lines are still appended, so the body is never empty once the gate above passes.
			if (matches.Any())
			{
				returnValue.AppendLine("Do Case");

				// The foreach casts each selected element to ActionNode. A matched node of any
				// other type would throw InvalidCastException while the text is being built.
				foreach (ActionNode match in matches)
				{
					// Each action gets one branch keyed on its UserSub value. For example, if the
					// variable resolves to ConfirmationSubId and UserSub is X, this appends: Case
					// &ConfirmationSubId = !"X". The value is wrapped in literal double quotes
					// with a leading "!", and nothing in it is escaped.
					returnValue.AppendLine(String.Concat("Case &", GetVariableName("ConfirmationSubId"), " = !\"", match.GetPropertyValue("UserSub"), "\""));
					// The branch body calls the subroutine named by the action's ConfirmNo
					// property. Two actions with the same UserSub produce two Case lines with the
					// same test.
					returnValue.AppendLine(String.Concat("Do ", match.GetPropertyValue("ConfirmNo")));
				}

				returnValue.AppendLine("EndCase");
			}

			// The id is set to an empty string after the dispatch whether or not any case matched,
			// so the next confirmation starts with no pending subroutine id.
			returnValue.AppendLine(String.Concat("&", GetVariableName("ConfirmationSubId"), " = \"\""));
			// The dialog control name comes from the ConditionalConfirmDialog ControlDef, and the
			// emitted statement sets its Visible property to False after the answer is handled.
			returnValue.AppendLine(String.Concat(GetControlName("ConditionalConfirmDialog"), ".Visible = False"));

			// The result ends with a newline because every line, the last included, is written
			// with AppendLine.
			return returnValue.ToString();
		}

		// Links this static method to the RefreshPage MethodDef ('U_RefreshPage'). The returned
		// text becomes that subroutine's default body, which is a single comment line in the
		// generated language and holds no statements.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}

		// Linked to the StartPage MethodDef ('U_StartPage'). It returns fixed text and reads no
		// node state, so every form gets the same default body.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}

		// Linked to the OpenPage MethodDef ('U_OpenPage'). Like the two methods above it is static
		// and takes no arguments, so the body cannot vary with the form's content.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}

	}
}

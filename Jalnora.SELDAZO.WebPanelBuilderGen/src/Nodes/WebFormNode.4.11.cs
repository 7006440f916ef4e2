/*
 * Generates the script text for a web form's conditional-confirmation events and the default
 * bodies of its page subroutines. Each public generator is tied by an attribute to a method
 * definition declared on the class and returns its code as a string, or null when there is nothing
 * to emit for this form. The OK and cancel outcomes each come as a pair of generators: one answers
 * only for the web component generator and the other only for the web panel, and both call one
 * shared private builder. The builders find descendant actions whose Confirm attribute is
 * "Conditional" and emit a Do Case that dispatches on the ConfirmationSubId variable.
 * InitializeConditionalConfirm appends the matching initial state to a builder the caller
 * supplies.
 */
using System.Collections.Generic;
using System.Linq;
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
	/// <summary>This class contains all the specific info about a Web Form Node, which is the Root Node for a WEB Form.</summary>
	[MethodDefAttribute("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Dynamic, "ContextHelpUserControl", true)]
	[ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Dynamic, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Dynamic, "K2BT_ConfirmDialog", true)]
	[MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Both, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Both, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Dynamic, "PopOver_WC", true)]
	[ControlDefAttribute("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Dynamic, "K2BT_ModalWindow", true)]
	[ControlDefAttribute("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Dynamic, "K2BT_ModalWindowComponent", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Dynamic, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Dynamic, "PopOver_Section", true)]
	[ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Dynamic, "PopOver_UC", true)]
	[MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Both, "'U_StartPage'", false)]
	[VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Both, "GridState", true)]
	[VariableDefAttribute("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Both, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Both, "ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Both, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Both, "ActivityListItem", true)]
	[VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Both, "InCollection", true)]
	[VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Both, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Both, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDefAttribute("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
	[MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Both, "'U_OpenPage'", false)]
	[MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDefAttribute("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[VariableDefAttribute("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDefAttribute("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Appends start-up lines for the conditional confirmation to the caller's builder and adds
		// nothing when the form has no conditional confirm. The actual variable names come from
		// GetVariableName, so the emitted text follows whatever internal names that lookup
		// resolves.
		protected void InitializeConditionalConfirm(StringBuilder sb)
		{
			if (HasConditionalConfirm())
			{
				// Resets the flag to False each time this code runs, so a confirmation request
				// left from an earlier round is not carried forward.
				sb.AppendLine("&" + GetVariableName("ConfirmationRequired") + " = False");
				// Only generators other than the web panel get the line that hides the
				// ConfirmationSubId variable. For a web panel the sub-id is still reset by the
				// cancel handler but is never hidden here.
				if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
					sb.AppendLine("&" + GetVariableName("ConfirmationSubId") + ".Visible = False");
			}
		}

		// Bound to the ConfirmYes definition, whose event target is the 'ConfirmYes' user event.
		// It emits a body only for web components; a web panel handles the same outcome through
		// GenerateConfirmDialogOKEvent instead.
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			// For any other generator value the method returns null, so no event body is produced
			// for this definition.
			if (WebFormGenerator == WebFormGenerators_Enum.WebComponent)
				return GenerateConfirmOKEventContents();
			return null;
		}

		// Bound to the ConfirmDialogOK definition, which targets the confirm dialog control's
		// OnOKClicked event. It mirrors GenerateConfirmYesEvent but answers only for the web panel
		// generator, so each form gets exactly one OK handler from the pair.
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmDialogOK")]
		public string GenerateConfirmDialogOKEvent()
		{
			if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
				return GenerateConfirmOKEventContents();
			return null;
		}

		// Builds the OK-path dispatch shared by both OK generators. It returns null when no
		// conditional action exists, and in that case the event gets no body at all, not even the
		// line that hides the dialog.
		private string GenerateConfirmOKEventContents()
		{
			// The XPath searches every descendant Action element, not only direct children, so
			// conditional actions nested anywhere under this form take part in the dispatch.
			IEnumerable<ActionNode> dialogActions = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]");
			if (dialogActions.Any())
			{
				StringBuilder sb = new StringBuilder();
				// The confirm dialog is hidden before the dispatch, so it is already closed when
				// the chosen action's code runs.
				sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible = False");
				sb.AppendLine("Do Case");
				foreach (ActionNode action in dialogActions.OfType<ActionNode>())
				{
					// Each Case compares ConfirmationSubId with the literal name of the action's
					// UserSub subroutine, written with a leading ! before the quoted text.
					// Whatever code stores ConfirmationSubId must store exactly that name, or no
					// Case will match. For example, with one single-row action A and one multi-row
					// action B, the output is: the hide line, Do Case, A's Case followed by its
					// parameter code and Do of A's UserSub, then B's Case followed by Do of B's
					// SetRowPosition, then EndCase.
					sb.AppendLine("Case &" + GetVariableName("ConfirmationSubId") + " = !\"" + action.GetSubroutineName("UserSub") + "\"");
					// A multi-row action only calls its SetRowPosition subroutine here. Parameter
					// code and the UserSub call are emitted only for the other actions.
					if (action.IsMultiRowAction)
					{
						sb.AppendLine("Do " + action.GetSubroutineName("SetRowPosition"));
					}
					else
					{
						// The blank line separates the Case line from the parameter code, which
						// GenerateActionParametersCode writes into the same builder. It uses the
						// action's target, parameters, condition, grid, action type and the
						// current model, so it must run before the Do line that uses those
						// parameters.
						sb.AppendLine();
						GenerateActionParametersCode(action.TargetObject, action.Parameters, action.Condition, action.GridName, action.ActionType, GetCurrentModel(), sb);
						sb.AppendLine("Do " + action.GetSubroutineName("UserSub"));
					}
				}
				sb.AppendLine("EndCase");

				return sb.ToString();
			}
			return null;
		}

		// Bound to the 'ConfirmNo' user event definition and, like the Yes generator, active only
		// for web components. The dialog's cancel event for web panels is handled by the generator
		// that follows.
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			if (WebFormGenerator == WebFormGenerators_Enum.WebComponent)
				return GenerateConfirmCancelEventContents();
			return null;
		}

		// Web panel counterpart of GenerateConfirmNoEvent, bound to the dialog control's
		// OnCancelClicked event definition.
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmDialogCancel")]
		public string GenerateConfirmDialogCancelEvent()
		{
			if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
				return GenerateConfirmCancelEventContents();
			return null;
		}

		// Builds the cancel-path body. Unlike the OK builder, it is gated on HasConditionalConfirm
		// and not on finding actions, so a form with a conditional confirm still gets the reset
		// and hide lines even when no action asks for a ConfirmNo subroutine.
		private string GenerateConfirmCancelEventContents()
		{
			if (HasConditionalConfirm())
			{
				StringBuilder sb = new StringBuilder();
				// Only conditional actions that also have GenerateConfirmNoSubroutine set to the
				// string "True" take part. Each of them gets a Case that runs its ConfirmNo
				// subroutine.
				IEnumerable<ActionNode> dialogActions = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
				// Do Case and EndCase are emitted only when at least one such action exists, which
				// avoids an empty case block.
				if (dialogActions.Any())
				{
					sb.AppendLine("Do Case");
					foreach (ActionNode action in dialogActions.OfType<ActionNode>())
					{
						sb.AppendLine("Case &" + GetVariableName("ConfirmationSubId") + " = !\"" + action.GetSubroutineName("UserSub") + "\"");
						sb.AppendLine("Do " + action.GetSubroutineName("ConfirmNo"));
					}
					sb.AppendLine("EndCase");
				}
				// The sub-id is cleared after the Do Case. Clearing it before would make every
				// Case comparison fail, because they all read ConfirmationSubId.
				sb.AppendLine("&" + GetVariableName("ConfirmationSubId") + " = \"\"");
				// The dialog is hidden as the last step, after the optional dispatch and the
				// reset.
				sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible = False");

				return sb.ToString();
			}
			return null;
		}

		// The three page-subroutine generators are static and return a fixed one-line comment as
		// the default body of their definition. Their result does not depend on the node's state.
		[BaseDesignerNodeMethodImplementerAttribute("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}

		// Default body for the StartPage definition, whose subroutine target is 'U_StartPage'.
		[BaseDesignerNodeMethodImplementerAttribute("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}

		// Default body for the OpenPage definition, whose subroutine target is 'U_OpenPage'.
		[BaseDesignerNodeMethodImplementerAttribute("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}
	}
}

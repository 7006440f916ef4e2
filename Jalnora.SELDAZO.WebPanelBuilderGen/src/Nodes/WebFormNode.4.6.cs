/*
 * Builds source text for routines of the generated web form. GenerateConfirmCancelEventContents
 * writes the body run when the conditional confirm dialog is cancelled. That body branches on the
 * stored confirmation sub id to the ConfirmNo routine of the action or wizard that opened the
 * dialog. It then clears the id and hides the dialog. Three static generators return the default
 * one-line bodies of the RefreshPage, StartPage and OpenPage subroutines, and each is linked by
 * attribute to the matching MethodDef on the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys named in these attribute definitions, such as ConfirmationSubId,
	// ConditionalConfirmDialog, RefreshPage, StartPage and OpenPage, match members and implementer
	// attributes used below to build generated code.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("Guid")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("OutFile")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Takes no input but the node tree under this form. It returns either null or a block of
		// generated lines ending with the reset of the confirmation state.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string GenerateConfirmCancelEventContents()
		{
			// Returns null rather than an empty string, so with no conditional confirm on the form
			// there is no body text at all, not even the reset lines.
			if (!HasConditionalConfirm())
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// The XPath matches descendant Action elements by exact string values: Confirm must be
			// "Conditional" and GenerateConfirmNoSubroutine must be "True". An action with any
			// other value, even "true" in lower case, gets no Case branch.
			IEnumerable<ActionNode> actionNodes = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
			// The Do Case block is written only when at least one branch exists. With no matching
			// action and no wizard ConfirmNo, the output holds just the two reset lines written
			// below.
			if (actionNodes.Any() || HasWizardWithConfirmNo())
			{
				stringBuilder.AppendLine("Do Case");
				// Each matching action adds one Case/Do pair, in the order SelectElements returns
				// them, so the branch order follows that sequence.
				foreach (ActionNode current in actionNodes.OfType<ActionNode>())
				{
					// Worked example: with ConfirmationSubId resolving to ConfirmationSubId and an
					// action whose UserSub is DeleteItem, this writes Case &ConfirmationSubId =
					// !"DeleteItem" and then Do followed by that action's ConfirmNo text.
					stringBuilder.AppendLine("Case &" + ConfirmationSubId + " = !\"" + current.UserSub + "\"");
					stringBuilder.AppendLine("Do " + current.ConfirmNo);
				}
				// The wizard branch is appended after all action branches. It compares the same id
				// against the wizard's FinishSub rather than an action's UserSub.
				if (HasWizardWithConfirmNo())
				{
					// This line relies on GetWizardMainNode returning a node whenever
					// HasWizardWithConfirmNo is true. A null here would throw when FinishSub is
					// read.
					WizardMainNode wizardMainNode = GetWizardMainNode();
					stringBuilder.AppendLine("Case &" + ConfirmationSubId + " = !\"" + wizardMainNode.FinishSub + "\"");
					stringBuilder.AppendLine("Do " + wizardMainNode.ConfirmNo);
				}
				stringBuilder.AppendLine("EndCase");
			}
			// Clearing the id after dispatch means a later dialog result cannot match the branch
			// of an earlier confirmation. It is written even when no Case block was produced.
			stringBuilder.AppendLine("&" + ConfirmationSubId + " = \"\"");
			// The dialog is hidden as the last step of the cancel path, after any ConfirmNo
			// routine has been called.
			stringBuilder.AppendLine(ConditionalConfirmDialog + ".Visible = False");
			return stringBuilder.ToString();
		}

		// The implementer attribute ties this generator to the RefreshPage MethodDef, whose target
		// is the 'U_RefreshPage' subroutine. The returned text becomes that subroutine's default
		// body.
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateRefreshPageSubroutine()
		{
			// The returned string is a comment line written into the generated code, so the
			// subroutine starts out with no executable statements.
			return "// This Method Will Be Invoked on Page PostBack";
		}

		// Bound through the attribute to the StartPage MethodDef, which maps to 'U_StartPage'.
		// Like the other two generators, it is static and does not depend on the node's state.
		[BaseDesignerNodeMethodImplementer("StartPage")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateStartPageSubroutine()
		{
			// The default body is only a comment line in the generated code, so running the
			// subroutine does nothing until content is added to it.
			return "// This Method Will Be Invoked every Page Load";
		}

		// Bound to the OpenPage MethodDef, which targets 'U_OpenPage'. The attribute order here
		// differs from the two methods above but has the same effect.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			// As with RefreshPage and StartPage, the emitted body is a single comment line and
			// holds no statements.
			return "// This Method Will Be Invoked on Page Load only once";
		}
	}
}

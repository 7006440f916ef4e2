/*
 * Produces generated-code text for a web form node. The class attributes register, under short
 * keys, the variables, controls and methods the form contributes to the generated object, each
 * with a visibility and a generated name. The methods in this part turn node data into source
 * text. GenerateConfirmCancelEventContents builds the body that runs when a conditional
 * confirmation is cancelled: it dispatches on the confirmation-sub variable, clears it and hides
 * the confirm dialog. Three static generators, bound by attribute to the OpenPage, StartPage and
 * RefreshPage definitions, return fixed one-line comment strings as default subroutine bodies.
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
using Jalnora.SELDAZO.WebPanelBuilderGen.WebGrid;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Extensions;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Types;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Code looks definitions up by their first argument, the key, not by the generated name. The
    // two can differ: key SelectedByDefault maps to GridColumnSelectedByDefault, and
    // ContextualHelpControlsList maps to ControlsList. GetControlName("ConditionalConfirmDialog")
    // below depends on the ControlDef key of that name. Names holding {InternalName} carry that
    // placeholder in their pattern. Names given in quotes, such as 'U_OpenPage', are user events,
    // while unquoted ones such as Start or K2BT_ModalWindow.OnClose are built-in or control
    // events.
    [NodeDefinition("WebForm", false, typeof(Icons), "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType.Private, "SavedGridView", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDefAttribute("Message", VariableVisibilityType.Private, "Message", false)]
	[VariableDefAttribute("Window", VariableVisibilityType.Private, "Window", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType.Private, "WizardData", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("OutFile")]
    [ControlDef("ModalWebComponent", ControlType.User_Control, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType.User_Control, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.User_Control, ControlVisibilityType.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.User_Control, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType.User_Control, ControlVisibilityType.Public, "PopOver_WC", true)]
	[ControlDef("ContextHelpUserControl", ControlType.User_Control, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.User_Control, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType.User_Control, ControlVisibilityType.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType.User_Control, ControlVisibilityType.Public, "PopOver_Section", true)]
	[MethodDef("OpenPage", MethodType.User, MethodVisibilityType.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType.User, MethodVisibilityType.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType.User, MethodVisibilityType.Private, "'U_RefreshPage'", false)]
	[MethodDef("Start", MethodType.Event, MethodVisibilityType.Internal, "Start", false)]
	[MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Internal, "Refresh", false)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType.User, MethodVisibilityType.Private, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		// Builds the cancel-branch body for the conditional confirm dialog. It returns null when
		// the form has no conditional confirm, so callers must treat null as "emit nothing".
		// Otherwise it returns newline-terminated lines: an optional Do Case dispatch, then a
		// reset of the sub-id variable and a hide of the dialog.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConfirmCancelEventContents()
		{
			// Without any conditional confirm there is no dialog to cancel, so no body is produced
			// at all, not even the reset lines.
			if (!HasConditionalConfirm())
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// The XPath keeps only Action descendants whose Confirm is Conditional and whose
			// GenerateConfirmNoSubroutine is True. An action with Confirm set to another value, or
			// with no "no" subroutine, gets no case.
			IEnumerable<ActionNode> enumerable = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
			// The Do Case block is written only when there is at least one case, either from an
			// action or from the wizard. This avoids an empty Do Case/EndCase pair; the reset
			// lines after it are still written.
			if (enumerable.Any() || HasWizardWithConfirmNo())
			{
				stringBuilder.AppendLine("Do Case");
				foreach (ActionNode enumerateValue in enumerable.OfType<ActionNode>())
				{
					// The variable name comes from this node's ConfirmationSubId property. For
					// example, with property value ConfirmationSubId, UserSub Delete and ConfirmNo
					// DeleteNo, this writes Case &ConfirmationSubId = !"Delete" and then Do
					// DeleteNo. The stored UserSub therefore has to match the value the confirm
					// flow puts in the variable.
					stringBuilder.AppendLine("Case &" + GetPropertyValueAsString("ConfirmationSubId") + " = !\"" + enumerateValue.GetPropertyValueAsString("UserSub") + "\"");
					stringBuilder.AppendLine("Do " + enumerateValue.GetPropertyValueAsString("ConfirmNo"));
				}
				// The wizard case is added after all action cases, so it is checked last in the
				// generated dispatch.
				if (HasWizardWithConfirmNo())
				{
					// Relies on HasWizardWithConfirmNo returning true only when GetWizardMainNode
					// yields a node. The wizard is matched by its FinishSub value, not by a
					// UserSub.
					WizardMainNode wizardMainNode = GetWizardMainNode();
					stringBuilder.AppendLine("Case &" + GetPropertyValueAsString("ConfirmationSubId") + " = !\"" + wizardMainNode.GetPropertyValueAsString("FinishSub") + "\"");
					stringBuilder.AppendLine("Do " + wizardMainNode.GetPropertyValueAsString("ConfirmNo"));
				}
				stringBuilder.AppendLine("EndCase");
			}
			// Clearing the sub-id after the dispatch means a later confirmation cannot reuse a
			// stale value. These lines are written whether or not any case matched.
			stringBuilder.AppendLine("&" + GetPropertyValueAsString("ConfirmationSubId") + " = \"\"");
			// Hides the dialog through the control's generated name, which is looked up from its
			// key.
			stringBuilder.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible = False");
			return stringBuilder.ToString();
		}

		// Supplies the default body for the RefreshPage method definition, which maps to the
		// 'U_RefreshPage' user event. The implementer attribute ties it to that key.
		[MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static string GenerateRefreshPageSubroutine()
		{
			// The returned text is a comment line in the generated language, so the subroutine
			// exists but does nothing until it is edited.
			return "// This Method Will Be Invoked on Page PostBack";
		}

		// Default body for the StartPage definition, which maps to 'U_StartPage', linked through
		// the implementer attribute.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("StartPage")]
        public static string GenerateStartPageSubroutine()
		{
			// Another comment-only body, so the generated subroutine has no effect until it is
			// filled in.
			return "// This Method Will Be Invoked every Page Load";
		}
		
		// Default body for the OpenPage definition, which maps to 'U_OpenPage', linked through the
		// implementer attribute.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OpenPage")]
        public static string GenerateOpenPageSubroutine()
		{
			// A comment-only body, like the other two generators, which keeps the emitted
			// subroutine valid while it is empty.
			return "// This Method Will Be Invoked on Page Load only once";
		}
	}
}

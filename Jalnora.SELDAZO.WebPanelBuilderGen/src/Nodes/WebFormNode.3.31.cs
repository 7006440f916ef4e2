/*
 * Builds the source text of the generated panel's Refresh event as one string. Layout-defined
 * Refresh code comes first, followed by one of two branches. Wizard-generated forms get a full
 * initialization sequence wrapped in object-security code. Other forms get per-grid refresh and
 * paging code. Both branches end with a call to the RefreshPage subroutine, and dynamic-layout
 * code is appended last.
 */
using System.Text;
using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.WebComponents;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NodeHelpers;
using LanviRa;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.UI.Framework.Packaging;
using Jalnora.SELDAZO.Common.Converter;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, controls and methods the generated panel owns, each
	// with its generated name. The "Refresh" event declared here shares its key with the
	// implementer attribute on GenerateRefreshEvent below.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "PopOver_UC", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.EventDefined, ControlVisibilityType_Enum.Web, "TableConditionalConfirm", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmNo'", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[MethodDef("OpenPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[MethodDef("StartPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmYes'", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Primary, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Primary, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Primary, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Primary, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Custom, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the whole Refresh event body as text. Each helper appends to the same
		// StringBuilder, so the order of calls is the order of statements in the generated event.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sbCode;

			// A form counts as a wizard form only when GeneratedWithWizardComponent is positive,
			// so zero and negative values both take the plain branch.
			bool isWizardForm = GeneratedWithWizardComponent > 0;
			sbCode = new StringBuilder();
			// Layout code is appended before anything generated here, so it always runs first in
			// the event.
			AppendEventCodeFromLayout(sbCode, "Refresh");
			if (isWizardForm)
			{
				// The start-security code opened here is paired with AppendEndObjectSecurityCode
				// at the end of this branch. Everything appended in between ends up enclosed by
				// it, so both calls must stay together.
				AppendStartObjectSecurityCode(sbCode);
				// The wizard SDT load is emitted only when a wizard main node exists; otherwise
				// the generated event has no load step.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sbCode);
				}
				// The leading "\r\n" puts the "Do" call on its own line even when the previous
				// helper left no line break. StartPage therefore runs before the initialization
				// code that follows.
				sbCode.AppendFormat("\r\nDo {0}", this.GetMethodName("StartPage"));
				// In this branch the conditional-confirm state is initialized; the plain branch
				// instead emits an update of its variables.
				InitializeConditionalConfirm(sbCode);
				CodeGridsInitialization(sbCode);
				AppendMultipleSelectionInitializationCode(sbCode);
				CodeAttributesInitialization(sbCode);
				CodeVariablesInitialization(sbCode);
				CodeInitializeStandAloneActionsRefresh(sbCode);
				// Each grid gets its multiple-selection, run-time selection and SDT routine
				// updates, followed by a blank line that separates one grid's code from the next.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sbCode, grid);
					CodeUpdateRunTimeSelection(sbCode, grid);
					CodeUpdateSDTRoutines(sbCode, grid);
					sbCode.AppendLine();
					// Grids without multiple selection stop after the shared updates and get no
					// request-method block.
					if (!grid.HasMultipleSelection())
					{
						continue;
					}
					StringBuilder multipleSelectionData = new StringBuilder();
					grid.AppendMultipleSelectionData(multipleSelectionData);
					// When the grid appends nothing, the If/EndIf block is skipped so the
					// generated code never contains an empty conditional.
					if (string.IsNullOrEmpty(multipleSelectionData.ToString()))
					{
						continue;
					}
					// The selection data is wrapped so that the generated panel runs it only when
					// the HTTP request method is GET. For example, a POST back to the page skips
					// it.
					sbCode.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
					sbCode.Append(multipleSelectionData);
					sbCode.AppendLine("EndIf");
				}
				// Combo actions, security checks and attribute SDT updates come after every grid
				// has been processed. In this branch the security check precedes the attribute SDT
				// update.
				CodeInitializeComboActions(sbCode);
				CodeCheckAllSecurity(sbCode);
				CodeUpdateAttributesSDTRoutines(sbCode);
				// RefreshPage is the last generated call before the security block closes. The
				// AppendLine ensures the end-security code starts on a fresh line.
				sbCode.AppendFormat("\r\nDo {0}", this.GetMethodName("RefreshPage"));
				sbCode.AppendLine();
				AppendEndObjectSecurityCode(sbCode);
			}
			else
			{
				// Plain forms emit each grid's own refresh code and its paging-control update,
				// followed by the same selection and SDT updates used in the wizard branch.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					grid.AppendRefreshCode(sbCode);
					CodeUpdatePagingControls(sbCode, grid);
					CodeUpdateMultipleSelectionVariables(sbCode, grid);
					CodeUpdateRunTimeSelection(sbCode, grid);
					CodeUpdateSDTRoutines(sbCode, grid);
				}
				// Conditional-confirm variables are updated after all grids, as opposed to
				// initialized as in the wizard branch.
				CodeUpdateConditionalConfirmVariables(sbCode);
				CodeInitializeComboActions(sbCode);
				// Here the attribute SDT routines are emitted before the security check, the
				// reverse of the wizard branch.
				CodeUpdateAttributesSDTRoutines(sbCode);
				CodeCheckAllSecurity(sbCode);
				// This branch has no object-security wrapper, so RefreshPage is simply the final
				// generated statement before the dynamic-layout code.
				sbCode.AppendFormat("\r\nDo {0}", this.GetMethodName("RefreshPage"));
			}

			// This runs after either branch, so dynamic-layout code always comes last in the
			// Refresh event.
			AppendDynamicLayoutStandardCode(sbCode, "Refresh");//Se puede utilizar dynamic layout venga de legacy o no

			// The returned string holds the complete event body.
			return sbCode.ToString();
		}
	}
}

/*
 * Builds the source text of a form's Refresh event by passing one StringBuilder through a fixed
 * sequence of generator helpers and returning its contents. The class attributes declare the
 * controls, methods and variables that the node contributes to the form. The method picks one of
 * two code paths depending on whether the root node is the main form. The main-form path sets up
 * security, the wizard, grids, attributes and variables around calls to the user StartPage and
 * RefreshPage events. The other path only refreshes grids and state before calling RefreshPage.
 */
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using NodeDesignerBaseGen;
using NodeDesignerBaseGen.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Linq;
using Jalnora.SELDAZO.Common.OutputGenerator;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts.Controls;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Transformers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridNodes;
using Jalnora.SELDAZO.ObjectDesigner.Preview;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef attribute pairs a key used by the generator with
	// the name that appears in the generated source. The MethodDef for Refresh is the entry that
	// GenerateRefreshEvent implements.
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Fixed, MethodVisibilityType_Enum.OnlyPrivate, "PopOver_UC.ClearComponent")]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Fixed, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Unique, MethodVisibilityType_Enum.All, "'U_WizardConfirm'")]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Fixed, MethodVisibilityType_Enum.OnlyPrivate, "PopOver_UC.ActivateComponent")]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Fixed, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDefAttribute("StartPage", MethodType_Enum.Unique, MethodVisibilityType_Enum.All, "'U_StartPage'", isOverridable: false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Unique, MethodVisibilityType_Enum.All, "'U_RefreshPage'", isOverridable: false)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Fixed, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Both, "GridState", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Both, "ControlsList", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Both, "ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Both, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Both, "ActivityListItem", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Both, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Both, "InCollection", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Both, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Fixed, MethodVisibilityType_Enum.OnlyPrivate, "Refresh", isOverridable: false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Unique, MethodVisibilityType_Enum.All, "'U_OpenPage'", isOverridable: false)]
	[MethodDefAttribute("Start", MethodType_Enum.Fixed, MethodVisibilityType_Enum.OnlyPrivate, "Start", isOverridable: false)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// NoInlining keeps this method out of JIT inlining, so it always runs as a separate call
		// with its own stack frame.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// The root node is cast with "as", so a root that is not a WebFormNode reaches
			// IsMainForm as null. The result decides which of the two branches below generates the
			// body.
			bool isMainForm = WebPanelBuilderGen.IsMainForm(Instance.RootNode as WebFormNode);
			StringBuilder code = new StringBuilder();
			// Layout-supplied Refresh code is appended before either branch, so it always comes
			// first in the generated event.
			AppendEventCodeFromLayout(code, "Refresh");

			if (isMainForm)
			{
				// Only the main-form branch is wrapped in object security code.
				// AppendEndObjectSecurityCode at the bottom of this branch closes it, so both
				// calls must stay in the same branch.
				AppendStartObjectSecurityCode(code);
				// Wizard SDT loading is emitted only when a wizard main node exists. It is placed
				// ahead of the StartPage call.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(code);
				}
				// Every appended statement starts with "\r\n", so each fragment lands on a new
				// line. The class attribute declares StartPage under the name 'U_StartPage', which
				// GetEventName resolves for the Do statement.
				code.AppendFormat("\r\nDo {0}", Common.GetEventName(this, "StartPage"));
				// The main form initializes the conditional-confirm state here. The other branch
				// only updates those variables, through CodeUpdateConditionalConfirmVariables.
				InitializeConditionalConfirm(code);
				CodeGridsInitialization(code);
				AppendMultipleSelectionInitializationCode(code);
				CodeAttributesInitialization(code);
				CodeVariablesInitialization(code);
				CodeInitializeStandAloneActionsRefresh(code);

				// In this loop CodeUpdateMultipleSelectionSDTs takes no grid argument. Its code is
				// therefore emitted once per grid and then once more after the RefreshPage call.
				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(code, grid);
					CodeUpdateRunTimeSelection(code, grid);
					CodeUpdateSDTRoutines(code, grid);
					CodeUpdateMultipleSelectionSDTs(code);
					// A grid can request code that runs only on GET requests. That code is first
					// collected in a separate builder so it can be checked before it is wrapped.
					if (grid.HasUpdateSDTRoutinesIfCode())
					{
						StringBuilder ifCode = new StringBuilder();
						grid.UpdateSDTRoutinesIfCode(ifCode);
						// An empty result skips the wrapper, so no empty If/EndIf pair is emitted.
						// Because this is the last step in the loop body, continue just moves on
						// to the next grid.
						if (string.IsNullOrEmpty(ifCode.ToString()))
						{
							continue;
						}
						// A line break is added before the If and before EndIf; ifCode supplies
						// any other line breaks the generated source needs.
						code.AppendFormat("\r\nIf &HttpRequest.Method = HttpMethod.Get");
						code.Append(ifCode);
						code.AppendFormat("\r\nEndIf");
					}
				}

				// In this branch the combo actions and the security check are emitted before the
				// attribute SDT routines. The non-main branch places the attribute routines before
				// the security check.
				CodeInitializeComboActions(code);
				CodeCheckAllSecurity(code);
				CodeUpdateAttributesSDTRoutines(code);
				// The user RefreshPage event runs after all generated grid, attribute and security
				// code, so user code can rely on that state. The class attribute declares it as
				// 'U_RefreshPage'.
				code.AppendFormat("\r\nDo {0}", Common.GetEventName(this, "RefreshPage"));
				CodeUpdateMultipleSelectionSDTs(code);
				// This closes the security block opened at the start of the main branch. It must
				// remain the last main-branch statement, after the final multiple-selection SDT
				// update.
				AppendEndObjectSecurityCode(code);
			}
			else
			{
				// A form that is not the main form skips StartPage, security bracketing and
				// initialization. It emits refresh and paging code for each grid before the shared
				// selection and SDT updates.
				foreach (BaseGridNode grid in SelectGrids())
				{
					// Grid refresh code comes first for each grid, so paging controls and
					// selection variables are updated against the refreshed grid.
					grid.AppendRefreshCode(code);
					CodeUpdatePagingControls(code, grid);
					CodeUpdateMultipleSelectionVariables(code, grid);
					CodeUpdateRunTimeSelection(code, grid);
					CodeUpdateSDTRoutines(code, grid);
				}

				// This updates the conditional-confirm variables, where the main form would
				// instead initialize them.
				CodeUpdateConditionalConfirmVariables(code);
				CodeInitializeComboActions(code);
				CodeUpdateAttributesSDTRoutines(code);
				CodeCheckAllSecurity(code);
				// As in the main branch, RefreshPage is the last statement of the branch.
				code.AppendFormat("\r\nDo {0}", Common.GetEventName(this, "RefreshPage"));
			}

			// Dynamic layout code is appended after either branch, so it closes the event,
			// mirroring the layout code added at the start.
			AppendDynamicLayoutStandardCode(code, "Refresh");
			// Both branches always append at least one Do line, so the returned text is never
			// empty unless a helper throws.
			return code.ToString();
		}
	}
}

/*
 * Builds the source text of the web form's Refresh event handler, inside a partial WebFormNode
 * class whose attributes declare the controls, event handlers, subroutines and variables the
 * generated form uses. GenerateRefreshEvent collects everything in one StringBuilder. Code
 * supplied by the layout for Refresh comes first, then a branch chosen by whether the node is a
 * DynamicSectionNode, then standard dynamic-layout code. Every helper appends to that shared
 * builder, so the order of the calls is the order of the emitted statements.
 */
using System.Text;

using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Section;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef pairs a designer-side name with the name used in
	// generated code. Names such as "SELDAZOFilterValuesSDT_{InternalName}" keep an {InternalName}
	// placeholder in the text, so that variable's generated name depends on the node it is built
	// for.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal_WorkVariable, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal_WorkVariable, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal_WorkVariable, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal_WorkVariable, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal_WorkVariable, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal_WorkVariable, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal_WorkVariable, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal_WorkVariable, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal_WorkVariable, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal_WorkVariable, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal_WorkVariable, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal_WorkVariable, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal_WorkVariable, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal_WorkVariable, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal_WorkVariable, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal_WorkVariable, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal_WorkVariable, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal_WorkVariable, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal_WorkVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal_WorkVariable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal_WorkVariable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal_WorkVariable, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal_WorkVariable, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal_WorkVariable, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal_WorkVariable, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal_WorkVariable, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal_WorkVariable, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal_WorkVariable, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal_WorkVariable, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal_WorkVariable, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal_WorkVariable, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region Event generator methods

		// Returns the generated Refresh event body as one string, built in three stages. Layout
		// code comes first, then the dynamic-section or full-form branch, then the standard
		// dynamic-layout code, which is appended after either branch.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// A type check on the current instance chooses the branch. Any DynamicSectionNode gets
			// only grid refresh and state updates, with no StartPage call and no object-security
			// wrapping.
			bool dynamicWebSection = this is DynamicSectionNode;
			StringBuilder sb = new StringBuilder();

			// The layout's Refresh code is emitted before anything else, so it runs ahead of every
			// grid and page statement generated below.
			AppendEventCodeFromLayout(sb, "Refresh");

			if (dynamicWebSection)
			{
				// For each grid, its own refresh code comes first, followed by the paging,
				// multiple-selection, run-time selection and SDT updates for that same grid. With
				// three grids, three such groups are emitted in the order SelectGrids returns
				// them.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					grid.AppendRefreshCode(sb);
					CodeUpdatePagingControls(sb, grid);
					CodeUpdateMultipleSelectionVariables(sb, grid);
					CodeUpdateRunTimeSelection(sb, grid);
					CodeUpdateSDTRoutines(sb, grid);
				}

				// The form-level updates run once, after every grid's block, so they see grid
				// state that has already been refreshed.
				CodeUpdateConditionalConfirmVariables(sb);
				CodeInitializeComboActions(sb);
				CodeUpdateAttributesSDTRoutines(sb);
				CodeCheckAllSecurity(sb);

				// The call starts on a new line because the preceding helpers may leave the text
				// without a trailing line break.
				sb.AppendFormat("\r\nDo {0}", GetMethodCallingText("RefreshPage"));
			}
			else
			{
				// The full-form branch opens with object-security code and closes with the
				// matching end code. Everything emitted between the two sits inside that pair.
				AppendStartObjectSecurityCode(sb);

				// The wizard SDT is loaded only when a main wizard node exists, and always before
				// StartPage is called.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sb);
				}

				// StartPage is called before any of the initialization below, so the
				// initialization code follows whatever the user's start code sets up.
				sb.AppendFormat("\r\nDo {0}", GetMethodCallingText("StartPage")); // Start page method.

				// Conditional-confirm setup comes first, followed by grids, multiple selection,
				// attributes, variables and stand-alone actions. The per-grid updates in the loop
				// below come after all of these.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeAttributesInitialization(sb);
				CodeVariablesInitialization(sb);
				CodeInitializeStandAloneActionsRefresh(sb);

				// The builder is recreated for each grid that passes the first check, so one
				// grid's initialization text never carries into the next grid.
				StringBuilder sbText = null;
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sb, grid);
					CodeUpdateRunTimeSelection(sb, grid);
					CodeUpdateSDTRoutines(sb, grid);
					sb.AppendLine();

					// Grids with no actions and no variable filters get only the updates above. No
					// guarded initialization block is emitted for them.
					if (!grid.HasActionsOrVariableFilters())
							continue;

					// The grid's variable initialization is first written to a scratch builder, so
					// it can be tested for emptiness before any If line is emitted.
					sbText = new StringBuilder();
					grid.AppendVariablesInitializationCode(sbText);
					// An empty result skips the grid. Without this check, an If/EndIf pair with
					// nothing between its two lines would be emitted.
					if (string.IsNullOrEmpty(sbText.ToString()))
							continue;

					// If the Grid contains grid actions or variable filters, the variables must not be Initialized in case of form Post(HttpMethod.Post) and must be initialized in case of form Get(HttpMethod.Get). 
					sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
					// The scratch text is placed between the If and EndIf lines exactly as the
					// grid produced it, with no line break added. Correct layout depends on the
					// grid's code ending its own lines.
					sb.Append(sbText);
					sb.AppendLine("EndIf");
				}

				// In this branch the security check comes before the attribute SDT routines, which
				// is the reverse of their order in the dynamic-section branch.
				CodeInitializeComboActions(sb);
				CodeCheckAllSecurity(sb);
				CodeUpdateAttributesSDTRoutines(sb);

				// RefreshPage is called last, after all initialization, and is followed by a line
				// break so the security end code starts on its own line.
				sb.AppendFormat("\r\nDo {0}", GetMethodCallingText("RefreshPage"));
				sb.AppendLine();

				// This closes the security code opened at the start of the branch. It must stay
				// the final step of the branch so that it encloses all the code above.
				AppendEndObjectSecurityCode(sb);
			}

			// The standard dynamic-layout code for Refresh is appended in both branches, after the
			// RefreshPage call.
			AppendDynamicLayoutStandardCode(sb, "Refresh");

			return sb.ToString();
		}
		#endregion
	}
}

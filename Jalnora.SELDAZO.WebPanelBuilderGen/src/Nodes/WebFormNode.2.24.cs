/*
 * Builds the generated source of a web form's Refresh event by appending code fragments to a
 * single StringBuilder in a fixed order and returning it as a string. GenerateRefreshEvent first
 * writes form-level pieces: layout event code, a call to the start-page routine, and security
 * checks. It also writes per-grid refresh, selection and paging updates. It then forks on whether
 * the form sits inside a wizard. Both branches end with AppendActionGroupVisibilityUpdates, which
 * adds visibility calls only under the reactive generator.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Linq;
    using System.Text;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.CommandImplementations;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers.DataManipulation;
    using Jalnora.SELDAZO.Common.Helpers.UDM;
    using Jalnora.SELDAZO.Common.Helpers.FunctionLibrary;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.Model;
    using Jalnora.SELDAZO.Common.Helpers.InternalNameNormalization;
    using AssemblyInfo = Jalnora.SELDAZO.WebPanelBuilderGen.AssemblyInfo;
    using Files=LanviRa.Utils.Files;

    // Each ControlDef, VariableDef and MethodDef pairs an identifier used by the generator with
    // the name written into the form. Names containing {InternalName}, such as the filter SDT
    // variables, carry that placeholder in the emitted name. NodeDefinition registers the node as
    // WebForm, takes its caption from the Title property and sets InternalNameVisible to false.
    [ControlDef("PopOverSection", ControlType_Enum.Composite, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Composite, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Composite, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Visible, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserEventPrivate, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Composite, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Composite, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserEventPrivate, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Parameter, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Parameter, "LineSeparatorControlsList", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Parameter, "InCollection", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Parameter, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Composite, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Composite, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
    [ControlDef("ModalWindow", ControlType_Enum.Composite, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Composite, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Parameter, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
    [MethodDef("Refresh", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserEventPrivate, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UserEventPrivate, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
    [MethodDef("Start", MethodType_Enum.UserPrivate, MethodVisibilityType_Enum.Hidden, "Start", false)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Parameter, "ActivityListItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Parameter, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Parameter, "ActivityList", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	public partial class WebFormNode : BaseDesignerRootNode, 
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IVariablesDefinitionGenerator,
		IGetCommands, ILanviRaPreview,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
        INodeIsVisibleProperty, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm 
	{
		// The "Refresh" key matches the MethodDef of the same identifier declared on the class.
		// Fragments are appended strictly in call order, so moving a call moves its code within
		// the generated event and can change what runs before what.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sbRefresh;
			// The as-cast binds tighter than !=, so this is true only when the wizard main node is
			// a WebFormNode. A null result or any other node type counts as not inside a wizard.
			bool isInsideAnyWizard = this.GetWizardMainNode() as WebFormNode != null;
			sbRefresh = new StringBuilder();

			// Refresh code contributed by layout elements is written first, ahead of all standard
			// generated code.
			this.AppendEventCodeFromLayout(sbRefresh, WebFormGeneratorConstants.EventNameRefresh);

			if (!isInsideAnyWizard)
			{
				// Outside a wizard the event begins by calling the StartPage routine. Its name
				// comes from GetMethodName for the StartPage generator key; inside a wizard this
				// call is omitted.
				sbRefresh.AppendLine(WebFormGeneratorConstants.CodeDo + this.GetMethodName(WebFormGeneratorConstants.GeneratorStartPage));
			}

			this.CodeCheckAllSecurity(sbRefresh);

			// First pass over the grids writes four fragments per grid in order: SDT-based
			// refresh, runtime selection, multiple-selection variables and paging controls.
			foreach (BaseGridNode grid in this.SelectGrids())
			{
				this.AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);				
				this.CodeUpdateRunTimeSelection(sbRefresh, grid);
				this.CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
				this.CodeUpdatePagingControls(sbRefresh, grid);
			}
		
			// The confirm-variable and attribute-SDT updates follow the grid pass and are written
			// once for the whole form, not per grid.
			this.CodeUpdateConditionalConfirmVariables(sbRefresh);							
			
			this.CodeUpdateAttributesSDTRoutines(sbRefresh);

            this.AppendWizardSDTLoad(sbRefresh);

            this.AppendStartObjectSecurityCode(sbRefresh);
			// Dynamic layout code is generated for the same Refresh event name used at the top, so
			// it pairs with the layout code appended there.
			this.AppendDynamicLayoutStandardCode(sbRefresh, WebFormGeneratorConstants.EventNameRefresh);

			if (!isInsideAnyWizard)
			{
				// Second pass, outside a wizard only. The initialization calls below receive only
				// the builder, not the grid; the grid's type decides which before-refresh code
				// follows them.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					this.CodeVariablesInitialization(sbRefresh);
					this.CodeGridsInitialization(sbRefresh);
					this.CodeAttributesInitialization(sbRefresh);
					this.AppendMultipleSelectionInitializationCode(sbRefresh); 
					// For an SDT grid, the runtime selection and multiple-selection updates are
					// written again here, after the initialization code just emitted.
					if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						this.CodeUpdateRunTimeSelection(sbRefresh, grid);						
						// This scratch builder is used only to inspect the grid's before-refresh
						// output and is never copied into sbRefresh.
						StringBuilder sbBeforeRefresh = new StringBuilder();
						this.CodeUpdateMultipleSelectionVariables(sbRefresh, grid);						
						grid.CodeEventBeforeRefresh(sb: sbBeforeRefresh);
						// If the before-refresh output does not mention the grid's code variable,
						// it is regenerated into sbRefresh. It is then wrapped in If !<grid
						// variable>.<GridListPropertiesRefreshingData> … EndIf together with combo
						// actions, SDT refresh and security checks. If the variable does appear,
						// nothing more is written for this grid in this branch.
						if (!sbBeforeRefresh.ContainsString(grid.CodeVariable))
						{
							sbRefresh.AppendLine(WebFormGeneratorConstants.CodeIf + " !" + grid.CodeVariable + SymbolsRunTimeConstants.Period + GridListConstants.GridListPropertiesRefreshingData);
							grid.CodeEventBeforeRefresh(sb: sbRefresh);
							this.CodeInitializeComboActions(sbRefresh);
							this.AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
							this.CodeCheckAllSecurity(sbRefresh);
							// Closes the If opened above; the generated block depends on this pair
							// staying matched.
							sbRefresh.AppendLine("EndIf");
						}

					}else
					{
						// Grids of any other type get their before-refresh code directly, with no
						// guard, followed by a security check.
						grid.CodeEventBeforeRefresh(sb: sbRefresh);
						this.CodeCheckAllSecurity(sbRefresh);
					}
					// Standalone-action refresh code is written once per grid, whatever its type.
					CodeInitializeStandAloneActionsRefresh(sbRefresh);
				}
			}else
			{
				// Inside a wizard there is no per-grid loop. Session, security,
				// attribute-initialization and combo-action code are each written exactly once.
				this.AppendCodeAddToSession(sbRefresh);																
				this.CodeCheckAllSecurity(sbRefresh);
				this.CodeAttributesInitialization(sbRefresh);
				this.CodeInitializeComboActions(sbRefresh);
			}
			// Runs after either branch, so action-group visibility updates are always the last
			// lines of the event.
			this.AppendActionGroupVisibilityUpdates(sbRefresh);
			return sbRefresh.ToString();
		}

		// Writes one Do call to each action group's visibility-update method, and only when the
		// form uses the Reactive generator; otherwise nothing is appended. The .//ActionGroup
		// query finds groups at any depth. The filter drops any group that has a BaseGridNode
		// ancestor, so only groups outside grids are handled here. With no qualifying groups,
		// sbRefresh is left unchanged.
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{			
			if (WebFormGenerator == WebFormGenerators_Enum.Reactive)
			{
				foreach (ActionGroupNode actionGroupNode in this.SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
				{
					sbRefresh.AppendLine(WebFormGeneratorConstants.CodeDo + actionGroupNode.GetMethodName(WebFormGeneratorConstants.Action_UpdateVisibility_Method));
				}
			}
		}
	}
}

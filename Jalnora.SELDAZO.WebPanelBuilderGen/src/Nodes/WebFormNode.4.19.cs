/*
 * Builds the text of the form's Refresh event as lines of generated event code, all written in
 * order into one StringBuilder, so the order of the Append calls is the order of the emitted
 * statements. It always begins with layout-defined Refresh code and ends with dynamic layout code.
 * In between it chooses one of two sequences, depending on a flag read from the document's root
 * node. The full sequence is wrapped in object security code and covers start-time setup, a
 * per-grid refresh and security checks. The short sequence only updates grid, confirmation and
 * security state before calling the page refresh routine.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common.Constants;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Definitions;
using Jalnora.SELDAZO.Common.DataTypes;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Forms.ConditionalConfirmDialog.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.Helpers;
using Jalnora.SELDAZO.Common.Utils;

using Jalnora.SELDAZO.ObjectDesigner.Common.Helpers.Cascading;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.Options;
using Artech.Common.Helpers.Navigation;
using Jalnora.SELDAZO.ObjectDesigner.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Common.UIReflection;
using Jalnora.SELDAZO.ObjectDesigner.Common.Helpers.GXplorer;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ImplicitGridPersonalization;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Common.UIReflection.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Modules.SDK.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.Helpers.EventOrdering;
using Jalnora.SELDAZO.Common.Helpers.CSS;
using Jalnora.SELDAZO.WebPanelBuilderGen.BaseNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Common.Helpers.Identifiers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef, ControlDef and MethodDef attributes give keys that the generator methods
	// pass to lookups. For example, "StartPage" and "RefreshPage" given to GetMethodName below
	// match MethodDef keys declared here, and the "HttpRequest" VariableDef matches the
	// &HttpRequest variable written into the GET-request condition.
	[NodeDefinition("WebForm", InternalNameVisible = false, ImageResourcesType = typeof(LanviRa.Resources.Icons), ImageResourcesName = "WebPanel", CaptionProperties = new string[] { "Title" })]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.MethodLocal, "ConfirmMessage", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.MethodLocal, "ModalEventProgramName", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.MethodLocal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.MethodLocal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.MethodLocal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.MethodLocal, "ColumnTitle", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.WPGlobal, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.MethodLocal, "GridStateFilterValue", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.MethodLocal, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.MethodLocal, "WizardData", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.MethodLocal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.MethodLocal, "PopOverControlsItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.MethodLocal, "WizardStepCompleted", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.MethodLocal, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.MethodLocal, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.MethodLocal, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.MethodLocal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.MethodLocal, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.MethodLocal, "GridStateKey", true)]
	[VariableDef("OutFile")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.MethodLocal, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.MethodLocal, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.WPGlobal, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.WPGlobal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.MethodLocal, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.WPGlobal, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.MethodLocal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.MethodLocal, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.MethodLocal, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.WPGlobal, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.MethodLocal, "Window", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.MethodLocal, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.WPGlobal, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.WPGlobal, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.MethodLocal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.MethodLocal, "GridColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.MethodLocal, "GridConfiguration", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.WPGlobal, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.MethodLocal, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.MethodLocal, "ModalEventReturnValues", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.MethodLocal, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.MethodLocal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.MethodLocal, "AttributeName", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.MethodLocal, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.MethodLocal, "GridColumns", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WPGlobal, "ContextHelpUserControl", true )]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WPGlobal, "Table_LineSeparator_ContextHelp_Container", true )]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WPGlobal, "LineSeparatorUserControl", true )]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.External , MethodVisibilityType_Enum.Public,"GlobalEvents.SELDAZO_WizardConfirm",true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WorkWithPlus , MethodVisibilityType_Enum.Private,"'U_WizardConfirm'",true)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WPGlobal, "PopOver_Section", true )]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WPGlobal, "PopOver_UC", true )]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WPGlobal, "PopOver_WC", true )]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.External , MethodVisibilityType_Enum.Protected,"PopOver_UC.ActivateComponent",true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.External , MethodVisibilityType_Enum.Protected,"PopOver_UC.ClearComponent",true)]
    [MethodDef("RefreshPage", MethodType_Enum.WorkWithPlus , MethodVisibilityType_Enum.Private,"'U_RefreshPage'",false)]
    [MethodDef("StartPage", MethodType_Enum.WorkWithPlus , MethodVisibilityType_Enum.Private,"'U_StartPage'",false)]
	[MethodDef("OpenPage", MethodType_Enum.WorkWithPlus , MethodVisibilityType_Enum.Private,"'U_OpenPage'",false)]
	[MethodDef("Refresh", MethodType_Enum.External , MethodVisibilityType_Enum.Protected,"Refresh",false)]
	[MethodDef("Start", MethodType_Enum.External , MethodVisibilityType_Enum.Protected,"Start",false)]
	[MethodDef("ConfirmYes", MethodType_Enum.External , MethodVisibilityType_Enum.Public,"'ConfirmYes'",true)]
	[MethodDef("ConfirmNo", MethodType_Enum.External , MethodVisibilityType_Enum.Public,"'ConfirmNo'",true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WPGlobal, "K2BT_ConfirmDialog", true )]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.External , MethodVisibilityType_Enum.Public,"K2BT_ConfirmDialog.OnOKClicked",true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.External , MethodVisibilityType_Enum.Public,"K2BT_ConfirmDialog.OnCancelClicked",true)]
    [ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WPGlobal, "K2BT_ModalWindow", true )]
    [ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WPGlobal, "K2BT_ModalWindowComponent", true )]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.External , MethodVisibilityType_Enum.Protected,"K2BT_ModalWindow.OnClose",true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.External , MethodVisibilityType_Enum.Protected,"GlobalEvents.K2BT_ModalCancelled",true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.External , MethodVisibilityType_Enum.Protected,"GlobalEvents.K2BT_ModalConfirmed",true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
        /// <summary>
        /// Gets the refresh event code 
        /// </summary>
        /// <returns>refresh event code </returns>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // The flag is read from the designer document's root node rather than from this
            // instance, so the root must be a WebFormNode. Otherwise the "as" cast yields null and
            // the call throws a NullReferenceException.
            bool includesStartCode = (this.GetDesignerDocument().RootNode as WebFormNode).GeneratesStartInRefresh();
            // Every helper below writes into this single builder, so a helper moved up or down
            // changes where its statements land in the emitted event.
            StringBuilder sbRefresh = new StringBuilder();
            // Layout-defined Refresh code is appended before either branch, so it always opens the
            // generated event.
            AppendEventCodeFromLayout(sbRefresh, "Refresh");
            if (includesStartCode)
            {
                // This opens the security wrapper that AppendEndObjectSecurityCode closes at the
                // end of this branch. Everything emitted between the two calls falls inside it, so
                // the pair must stay matched.
                AppendStartObjectSecurityCode(sbRefresh);
                // The wizard SDT load is emitted only when a wizard main node exists. It comes
                // before the "Do" line for StartPage, so in the generated code it runs before that
                // routine.
                if (this.GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sbRefresh);
                }
                // The routine name comes from GetMethodName with the "StartPage" key declared in a
                // MethodDef on the class, not from a literal.
                sbRefresh.AppendLine("Do " + this.GetMethodName("StartPage"));
                // Initialization for the conditional confirmation, the grids, multiple selection,
                // attributes, variables and stand-alone actions is emitted once, after StartPage
                // and before any per-grid code.
                InitializeConditionalConfirm(sbRefresh);
                CodeGridsInitialization(sbRefresh);
                AppendMultipleSelectionInitializationCode(sbRefresh);
                CodeAttributesInitialization(sbRefresh);
                CodeVariablesInitialization(sbRefresh);
                CodeInitializeStandAloneActionsRefresh(sbRefresh);

                // One block is emitted per grid returned by SelectGrids. With no grids, nothing is
                // emitted here and the sequence goes straight to the combo actions.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                    AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                    sbRefresh.AppendLine();
                    // The GET-only code is built in a separate builder so it can be dropped when
                    // it comes out empty. This happens even when HasGetRequestCode returned true.
                    if (grid.HasGetRequestCode())
                    {
                        StringBuilder sbCondition = new StringBuilder();
                        grid.AppendGetRequestCode(sbCondition);
                        // The empty-string check keeps an If block with no body from being
                        // emitted.
                        if (sbCondition.ToString() != "")
                        {
                            // The grid's request code is wrapped in an If on &HttpRequest.Method,
                            // so in the generated event it runs only for GET requests and not for
                            // postbacks.
                            sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sbRefresh.Append(sbCondition);
                            sbRefresh.AppendLine("EndIf");
                        }
                    }
                    // In this branch the grid's general refresh code always follows the GET-only
                    // block, and the SDT refresh code is added only for grids whose GridType is
                    // SDTGrid.
                    grid.AppendRefreshCode(sbRefresh);
                    if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        grid.AppendSDTRefreshCode(sbRefresh);
                    }
                }
                // After all grids come the combo actions, the security checks, the attribute SDT
                // routines and the action group visibility updates, in that order. The call to the
                // RefreshPage routine and a blank line follow them.
                CodeInitializeComboActions(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                this.CodeUpdateAttributesSDTRoutines(sbRefresh);
                AppendActionGroupVisibilityUpdates(sbRefresh);
                sbRefresh.AppendLine("Do " + this.GetMethodName("RefreshPage"));
                sbRefresh.AppendLine();
                // This closes the security wrapper opened at the start of the branch, after the
                // RefreshPage call.
                AppendEndObjectSecurityCode(sbRefresh);
            }
            else
            {
                // The short sequence also loops over SelectGrids. Here the SDT refresh code is
                // emitted for every grid, whatever its GridType, and comes first, followed by
                // paging controls, multiple selection, grid configuration and SDT-based refresh
                // code.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendSDTRefreshCode(sbRefresh);
                    CodeUpdatePagingControls(sbRefresh, grid);
                    CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                    AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                }

                // This branch emits an update of the conditional confirmation variables instead of
                // their initialization. The attribute SDT routines come before the security checks
                // here, the reverse of the full sequence.
                CodeUpdateConditionalConfirmVariables(sbRefresh);
                CodeInitializeComboActions(sbRefresh);
                CodeUpdateAttributesSDTRoutines(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                // No security wrapper and no action group visibility updates are emitted in this
                // branch. The event ends with the RefreshPage call, apart from the dynamic layout
                // code that follows.
                sbRefresh.AppendLine("Do " + this.GetMethodName("RefreshPage"));
            }
            // Dynamic layout code is appended after both branches, so it always follows the
            // RefreshPage call in the emitted text.
            AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");
            return sbRefresh.ToString();
        }

        // Emits one "Do" call per action group's UpdateVisibility routine. It adds nothing unless
        // the form is generated as a web panel.
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			// For any WebFormGenerator value other than WebPanel, no lines are appended at all.
			if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
			{
				// The ".//ActionGroup" path selects descendant action groups. Groups with any
				// BaseGridNode ancestor are filtered out, so only groups outside grids get a call
				// here.
				foreach (ActionGroupNode actionGroup in (from g in SelectElements<ActionGroupNode>(".//ActionGroup")
					where !g.IsInsideParentType<BaseGridNode>()
					select g))
				{
					// Each routine name is resolved on the action group itself through its
					// "UpdateVisibility" key. If no group passes the filter, nothing is emitted.
					sbRefresh.AppendLine("Do " + actionGroup.GetMethodName("UpdateVisibility"));
				}
			}
		}
	}
}

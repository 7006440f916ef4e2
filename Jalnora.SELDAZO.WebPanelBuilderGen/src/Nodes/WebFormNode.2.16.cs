/*
 * Builds the text of a generated Refresh event for a web form node, and declares through class
 * attributes the variables, controls and methods that the node provides. GenerateRefreshEvent
 * creates one StringBuilder and passes it in a fixed order to many Append and Code helpers, each
 * of which writes lines of the target language into it. The order of those calls is the order of
 * the emitted statements, so moving a call changes when that generated code runs.
 * AppendActionGroupVisibilityUpdates is called only from the top-level branch, near the end, just
 * before the RefreshPage call.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Provider;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Udm.Framework;
using Jalnora.Common;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Initialization

	#region Variables

	// All of these attributes, including those under the later region, attach to the WebFormNode
	// declaration below, because regions and blank lines do not separate attributes from the type
	// they precede.
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]

	#endregion
	#region Methods

	[MethodDef("Start", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Closed, "Start", false)]

	#endregion
	#region Controls

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Container, ControlVisibilityType_Enum.Closed, "Table_LineSeparator_ContextHelp_Container", true)]

	#endregion

    #endregion

	#region Designer Variables & Controls Definition

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Closed, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Closed, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Closed, "ActivityListItem", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Closed, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Closed, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Closed, "MultiRowCurrentIndex", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Closed, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Closed, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Container, ControlVisibilityType_Enum.Closed, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Closed, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Closed, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Container, ControlVisibilityType_Enum.Closed, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Closed, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Closed, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Container, ControlVisibilityType_Enum.Closed, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Closed, "PopOver_WC", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Closed, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Projection, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Closed, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Closed, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Closed, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Closed, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("Refresh", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Closed, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Projection, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Projection, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Projection, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]

	#endregion
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
        IPopOverGenerator, IForm
	{

        // Links this method to the MethodDef named "Refresh" declared on the class. The string it
        // returns is the whole generated event body.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sbRefresh = null;

            // A node whose parent is not another WebFormNode takes the full branch below, with
            // security, wizard, initialization and per-grid first-load code. A sub web form takes
            // the shorter branch that only reloads grids and refreshes state.
            bool isSubWebForm = this.Parent as WebFormNode != null;

            sbRefresh = new StringBuilder();
            // Code that the layout defines for the Refresh event comes first in both branches,
            // before any security or grid code.
            AppendEventCodeFromLayout(sbRefresh, "Refresh");
            if (!isSubWebForm)
            {
                // Opens the object security code. The matching AppendEndObjectSecurityCode call is
                // the last step of this branch, after the RefreshPage call, so every line emitted
                // in between lies inside that pair.
                AppendStartObjectSecurityCode(sbRefresh);

                // The wizard SDT load is emitted only when the form has a wizard main node;
                // otherwise no wizard code appears in this event.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sbRefresh);
                }

                // The StartPage call is emitted before the conditional confirm, grid, attribute
                // and variable initialization lines. In the generated event, the user's StartPage
                // code therefore runs before that initialization.
                sbRefresh.AppendLine("Do " + NameSpace.DefineEvent("StartPage"));
                InitializeConditionalConfirm(sbRefresh);
                CodeGridsInitialization(sbRefresh);
                AppendMultipleSelectionInitializationCode(sbRefresh);
                CodeAttributesInitialization(sbRefresh);
                CodeVariablesInitialization(sbRefresh);
                CodeInitializeStandAloneActionsRefresh(sbRefresh);

                // For each grid, the emitted order is: multiple selection variables, grid
                // configuration, SDT-based refresh, a blank line, optional first-load code,
                // refresh code, and for SDT grids only, the grid load code.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                    AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                    sbRefresh.AppendLine();

                    // HasFirstLoadCode is only a first check. The code is then built in a separate
                    // buffer so that it can be tested for emptiness.
                    if (grid.HasFirstLoadCode())
                    {
                        StringBuilder firstLoadCode = new StringBuilder();
                        grid.AppendFirstLoadCode(firstLoadCode);
                        // If AppendFirstLoadCode writes nothing, no If/EndIf pair is emitted, so
                        // the output never holds an empty conditional block.
                        if (!string.IsNullOrEmpty(firstLoadCode.ToString()))
                        {
                            // The first-load code runs only when the request method is GET. Append
                            // copies the buffered text as it stands, so its line endings come from
                            // AppendFirstLoadCode.
                            sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sbRefresh.Append(firstLoadCode);
                            sbRefresh.AppendLine("EndIf");
                        }
                    }

                    grid.AppendRefreshCode(sbRefresh);
                    // In this branch, only SDT grids get grid load code here. The sub-form branch
                    // emits grid load code for every grid.
                    if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        grid.AppendGridLoadCode(sbRefresh);
                    }
                }

                // After all grids, the branch emits combo action initialization, security checks,
                // attribute SDT routines and action group visibility updates. The user's
                // RefreshPage event and a blank line follow them.
                CodeInitializeComboActions(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                CodeUpdateAttributesSDTRoutines(sbRefresh);
                AppendActionGroupVisibilityUpdates(sbRefresh);
                sbRefresh.AppendLine("Do " + NameSpace.DefineEvent("RefreshPage"));
                sbRefresh.AppendLine();
                AppendEndObjectSecurityCode(sbRefresh);
            }
            else
            {
                // A sub web form emits, for each grid: grid load code first, then paging controls,
                // which are emitted only in this branch, and then the same multiple selection,
                // configuration and SDT refresh steps as the top-level branch.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendGridLoadCode(sbRefresh);
                    CodeUpdatePagingControls(sbRefresh, grid);
                    CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                    AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                }

                // This branch updates the conditional confirm variables instead of initializing
                // them. It emits security checks after the attribute SDT routines, which is the
                // reverse of the top-level order. It has no start or end object security code.
                CodeUpdateConditionalConfirmVariables(sbRefresh);
                CodeInitializeComboActions(sbRefresh);
                CodeUpdateAttributesSDTRoutines(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                sbRefresh.AppendLine("Do " + NameSpace.DefineEvent("RefreshPage"));
            }

            // Dynamic layout code for Refresh is appended last in both branches, after the
            // RefreshPage call.
            AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");
            return sbRefresh.ToString();
        }

        // Appends one UpdateVisibility call for each action group below this form that is not
        // inside a grid. Nothing is appended unless the generator is LanviRa.
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
        {
            // For any generator other than LanviRa, this method appends nothing.
            if (WebFormGenerator == WebFormGenerators_Enum.LanviRa)
            {
                // ".//ActionGroup" selects action groups at any depth below this node, and the
                // Where filter drops those that have a BaseGridNode ancestor. For example, if a
                // form has two action groups and one of them sits inside a grid, exactly one
                // UpdateVisibility line is emitted. Each line uses the group's own namespace to
                // name its event.
                foreach (ActionGroupNode group in this.SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
                {
                    sbRefresh.AppendLine("Do " + group.NameSpace.DefineEvent("UpdateVisibility"));
                }
            }
        }
    }
}

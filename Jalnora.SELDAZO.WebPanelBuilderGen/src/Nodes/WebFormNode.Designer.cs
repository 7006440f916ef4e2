using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Descriptors;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Definition

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Extensible, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]

    [MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "Refresh", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Extensible, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Extensible, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Extensible, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NoSpecial, "ConfirmMessage", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.NoSpecial, "ModalEventProgramName", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.None, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NoSpecial, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NoSpecial, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NoSpecial, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NoSpecial, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NoSpecial, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.NoSpecial, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NoSpecial, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NoSpecial, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NoSpecial, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NoSpecial, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NoSpecial, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NoSpecial, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NoSpecial, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NoSpecial, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NoSpecial, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.NoSpecial, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.NoSpecial, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NoSpecial, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NoSpecial, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NoSpecial, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NoSpecial, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.NoSpecial, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NoSpecial, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NoSpecial, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NoSpecial, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NoSpecial, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NoSpecial, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NoSpecial, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NoSpecial, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NoSpecial, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NoSpecial, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.NoSpecial, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NoSpecial, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NoSpecial, "GridColumns", true)]
    public partial class WebFormNode :    BaseDesignerRootNode, 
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
    #endregion
        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sbRefresh = null;
            StringBuilder FilterValueComponent =null ;
            bool hasHTMLSupport = GeneratorHasHTMLSupport();
            sbRefresh = new StringBuilder();
            AppendEventCodeFromLayout(sbRefresh, "Refresh");

            if (hasHTMLSupport)
            {
                AppendStartObjectSecurityCode(sbRefresh);
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sbRefresh);
                }
                sbRefresh.AppendLine("Do " + GetWebFormMethodNameByType("StartPage"));
                InitializeConditionalConfirm(sbRefresh);
                CodeGridsInitialization(sbRefresh);
                AppendMultipleSelectionInitializationCode(sbRefresh);
                CodeAttributesInitialization(sbRefresh);
                CodeVariablesInitialization(sbRefresh);
                CodeInitializeStandAloneActionsRefresh(sbRefresh);

                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                    AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                    sbRefresh.AppendLine();

                    if (grid.HasFilterValuesComponent())
                    {
                        FilterValueComponent = new StringBuilder();
                        grid.AppendFilterValuesComponentCode(FilterValueComponent);

                        if (!string.IsNullOrEmpty(FilterValueComponent.ToString()))
                        {
                            sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sbRefresh.Append(FilterValueComponent);
                            sbRefresh.AppendLine("EndIf");
                        }
                    }

                    grid.AppendGridRefreshCode(sbRefresh);
                    if (grid.GridType != BaseGridNode.GridType_Enum.SDTGrid)
                        continue;
                    grid.AppendRefreshEventCode(sbRefresh);
                }
                CodeInitializeComboActions(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                CodeUpdateAttributesSDTRoutines(sbRefresh);
                AppendActionGroupVisibilityUpdates(sbRefresh);
                sbRefresh.AppendLine("Do " + GetWebFormMethodNameByType("RefreshPage"));
                sbRefresh.AppendLine();

                AppendEndObjectSecurityCode(sbRefresh);

            }
            else
            {
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendRefreshEventCode(sbRefresh);
                    CodeUpdatePagingControls(sbRefresh, grid);
                    CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
                    AppendApplyGridConfigurationInvokation(sbRefresh, grid);
                    AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
                }
                CodeUpdateConditionalConfirmVariables(sbRefresh);
                CodeInitializeComboActions(sbRefresh);
                CodeUpdateAttributesSDTRoutines(sbRefresh);
                CodeCheckAllSecurity(sbRefresh);
                sbRefresh.AppendLine("Do " + GetWebFormMethodNameByType("RefreshPage"));
            }

            AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");
            return sbRefresh.ToString();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
        {
            if (WebFormGenerator != WebFormGenerators_Enum.Default)
                return;

            foreach (ActionGroupNode actionGroupNode in SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
                sbRefresh.AppendLine("Do " + actionGroupNode.GetMethodName("UpdateVisibility"));
        }

        #endregion
    }
}

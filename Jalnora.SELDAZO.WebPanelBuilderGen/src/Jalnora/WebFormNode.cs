#region

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
#endregion

namespace Jalnora
    . SELDAZO
    . WebPanelBuilderGen
    . Nodes
{
    #region

    /// <summary>
    /// Defines the <see cref="WebFormNode" />
    /// </summary>
    #endregion
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
                  CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef(Name = "GridColumns", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "GridColumns")]
    [VariableDef(Name = "WizardMainSDT", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "WizardMainSDT")]
    [MethodDef(Name = "GlobalWizardConfirm", Type = MethodType_Enum.KBEvent,
        VisibilityType = MethodVisibilityType_Enum.Private, ObjectToCallName = "GlobalEvents.SELDAZO_WizardConfirm",
        RecreateLocalEvents = true)]
    [VariableDef(Name = "GridConfiguration", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "GridConfiguration")]
    [VariableDef(Name = "SavedGridView", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "SavedGridView")]
    [VariableDef(Name = "MultipleFilterItem", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "MultipleFilterItem_{InternalName}")]
    [VariableDef(Name = "FoundColumn", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "FoundColumn")]
    [VariableDef(Name = "SELDAZOFilterValuesSDTItem", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef(Name = "GridColumn", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "GridColumn")]
    [MethodDef(Name = "ConfirmNo", Type = MethodType_Enum.KBEvent, VisibilityType = MethodVisibilityType_Enum.Private,
        ObjectToCallName = "'ConfirmNo'", RecreateLocalEvents = true)]
    [VariableDef(Name = "ConfirmationRequired", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "ConfirmationRequired")]
    [MethodDef(Name = "UserWizardConfirm", Type = MethodType_Enum.Call, VisibilityType = MethodVisibilityType_Enum.Protected,
        ObjectToCallName = "'U_WizardConfirm'", RecreateLocalEvents = true)]
    [VariableDef(Name = "WizardItemIndex", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "WizardItemIndex")]
    [MethodDef(Name = "ConfirmYes", Type = MethodType_Enum.KBEvent, VisibilityType = MethodVisibilityType_Enum.Private,
        ObjectToCallName = "'ConfirmYes'", RecreateLocalEvents = true)]
    [VariableDef(Name = "WizardItemInCollection", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "WizardItemInCollection")]
    [VariableDef(Name = "CurrentColumn", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "CurrentColumn")]
    [MethodDef(Name = "ConfirmDialogCancel", Type = MethodType_Enum.KBEvent,
        VisibilityType = MethodVisibilityType_Enum.Private, ObjectToCallName = "K2BT_ConfirmDialog.OnCancelClicked",
        RecreateLocalEvents = true)]
    [VariableDef(Name = "WizardData", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "WizardData")]
    [VariableDef(Name = "StepCompleted", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "WizardStepCompleted")]
    [VariableDef(Name = "SelectedByDefault", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "GridColumnSelectedByDefault")]
    [VariableDef(Name = "ActivityList", VisibilityType = VariableVisibilityType_Enum.Public,
        RecreateFormVariable = true, Description = "ActivityList")]
    [ControlDef(Name = "ModalWebComponent", Type = ControlType_Enum.Public,
        VisibilityType = ControlVisibilityType_Enum.Default,
        BaseControlTypeName = "K2BT_ModalWindowComponent", ForceVisible = true)]
    [MethodDef("RefreshPage", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [VariableDef(Name = "AttributeName", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "AttributeName")]
    [MethodDef(Name = "ConfirmDialogOK", Type = MethodType_Enum.KBEvent,
        VisibilityType = MethodVisibilityType_Enum.Private, ObjectToCallName = "K2BT_ConfirmDialog.OnOKClicked",
        RecreateLocalEvents = true)]
    [ControlDef(Name = "ModalWindow", Type = ControlType_Enum.Public, VisibilityType = ControlVisibilityType_Enum.Default,
        BaseControlTypeName = "K2BT_ModalWindow", ForceVisible = true)]
    [VariableDef(Name = "GridStateKey", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "GridStateKey")]
    [VariableDef(Name = "ActivityListItem", VisibilityType = VariableVisibilityType_Enum.Public,
        RecreateFormVariable = true, Description = "ActivityListItem")]
    [VariableDef(Name = "ConfirmMessage", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "ConfirmMessage")]
    [MethodDef("OpenPage", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.KBEvent, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [VariableDef(Name = "InCollection", VisibilityType = VariableVisibilityType_Enum.Public, RecreateFormVariable = true,
        Description = "InCollection")]
    [VariableDef(Name = "MultiRowCurrentIndex", VisibilityType = VariableVisibilityType_Enum.Public,
        RecreateFormVariable = true, Description = "MultiRowCurrentIndex")]
    [VariableDef(Name = "ColumnTitle", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "ColumnTitle")]
    [VariableDef(Name = "Guid")]
    [VariableDef(Name = "ModalEventReturnValues", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "ModalEventReturnValues")]
    [VariableDef(Name = "ModalEventProgramName", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "ModalEventProgramName")]
    [VariableDef(Name = "ModalWindowOrigin", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "ModalWindowOrigin")]
    [MethodDef(Name = "ModalCancelledGlobalEvent", Type = MethodType_Enum.KBEvent,
        VisibilityType = MethodVisibilityType_Enum.Public, ObjectToCallName = "GlobalEvents.K2BT_ModalCancelled",
        RecreateLocalEvents = true)]
    [VariableDef(Name = "ContextualHelpControlsList", VisibilityType = VariableVisibilityType_Enum.Public,
        Description = "ControlsList", RecreateFormVariable = true)]
    [VariableDef(Name = "ContextualHelpControlsListItem", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "ControlsListItem")]
    [MethodDef(Name = "TransactionConfirmedGlobalEvent", Type = MethodType_Enum.KBEvent,
        VisibilityType = MethodVisibilityType_Enum.Public, ObjectToCallName = "GlobalEvents.K2BT_ModalConfirmed",
        RecreateLocalEvents = true)]
    [ControlDef(Name = "ConditionalConfirmDialog", Type = ControlType_Enum.Public,
        VisibilityType = ControlVisibilityType_Enum.Default,
        BaseControlTypeName = "K2BT_ConfirmDialog", ForceVisible = true)]
    [VariableDef(Name = "GridState", VisibilityType = VariableVisibilityType_Enum.Public,
        RecreateFormVariable = true, Description = "GridState")]
    [VariableDef("Message", VariableVisibilityType_Enum.Parameter, "Message", false)]
    [VariableDef(Name = "GridStateFilterValue", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "GridStateFilterValue")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Parameter, "HttpRequest", false)]
    [VariableDef(Name = "ActivityLogProperty")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Parameter, "TrnContext", false)]
    [VariableDef(Name = "ServerNowVariable", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "ServerNowVariable")]
    [VariableDef(Name = "ServerDateVariable", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "ServerDateVariable")]
    [VariableDef(Name = "Session")]
    [VariableDef(Name = "ConfirmationSubId", VisibilityType = VariableVisibilityType_Enum.Public,
        RecreateFormVariable = true, Description = "ConfirmationSubId")]
    [MethodDef("Start", MethodType_Enum.KBEvent, MethodVisibilityType_Enum.Public, "Start", false)]
    [ControlDef(Name = "Table_LineSeparator_ContextHelp_Container", Type = ControlType_Enum.Public,
        VisibilityType = ControlVisibilityType_Enum.Default,
        BaseControlTypeName = "Table_LineSeparator_ContextHelp_Container", ForceVisible = true)]
    [ControlDef(Name = "ContextHelpUserControl", Type = ControlType_Enum.Public,
        VisibilityType = ControlVisibilityType_Enum.Default,
        BaseControlTypeName = "ContextHelpUserControl", ForceVisible = true)]
    [ControlDef(Name = "LineSeparatorUserControl", Type = ControlType_Enum.Public,
        VisibilityType = ControlVisibilityType_Enum.Default,
        BaseControlTypeName = "LineSeparatorUserControl", ForceVisible = true)]
    [ControlDef(Name = "PopOverSection", Type = ControlType_Enum.Public,
        VisibilityType = ControlVisibilityType_Enum.Default,
        BaseControlTypeName = "PopOver_Section", ForceVisible = true)]
    [ControlDef(Name = "PopOverWebComponent", Type = ControlType_Enum.Public,
        VisibilityType = ControlVisibilityType_Enum.Default,
        BaseControlTypeName = "PopOver_WC", ForceVisible = true)]
    [ControlDef(Name = "PopOverUserControlName", Type = ControlType_Enum.Public,
        VisibilityType = ControlVisibilityType_Enum.Default,
        BaseControlTypeName = "PopOver_UC", ForceVisible = true)]
    [MethodDef(Name = "ModalWindowCloseEvent", ObjectToCallName = "K2BT_ModalWindow.OnClose",
        Type = MethodType_Enum.KBEvent, VisibilityType = MethodVisibilityType_Enum.Public, RecreateLocalEvents = true)]
    [MethodDef(Name = "PopOverActivateComponent", ObjectToCallName = "PopOver_UC.ActivateComponent",
        Type = MethodType_Enum.KBEvent, VisibilityType = MethodVisibilityType_Enum.Public, RecreateLocalEvents = true)]
    [MethodDef(Name = "PopOverClearComponent", ObjectToCallName = "PopOver_UC.ClearComponent",
        Type = MethodType_Enum.KBEvent, VisibilityType = MethodVisibilityType_Enum.Public, RecreateLocalEvents = true)]
    [VariableDef(Name = "PopOverSelectedUrl", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "PopOverSelectedUrl")]
    [VariableDef(Name = "PopOverControlsSDTItem", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "PopOverControlsItem")]
    [VariableDef(Name = "PopOverControlsSDT", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "PopOverControls")]
    [VariableDef(Name = "ActivityLogProperties")]
    [VariableDef(Name = "OutFile")]
    [VariableDef(Name = "SELDAZOFilterValuesSDT", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef(Name = "LineSeparatorControlsList", VisibilityType = VariableVisibilityType_Enum.Public,
        RecreateFormVariable = true, Description = "LineSeparatorControlsList")]
    [VariableDef(Name = "LineSeparatorControlsListItem", VisibilityType = VariableVisibilityType_Enum.Parameter,
        RecreateFormVariable = true, Description = "LineSeparatorControlsListItem")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Parameter, "TrnContextAtt", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Parameter, "Window", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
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
                                     IPopOverGenerator, IForm
    {
    }
}

#pragma warning disable
using System;

using System.Windows.Forms;

using Artech.Core.UI;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using KB = Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;

using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.HTML;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Resources;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Projections.Nodes;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Plugins;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Behaviors;
using Jalnora.SELDAZO.Clipboard;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Model.ResourceOptimizedLayout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node kind under the key WebForm, with its icon taken from the WebPanel entry
    // of the Icons resource type and its caption bound to the Title property. In the entries
    // below, UserEvent methods emit quoted names such as 'U_WizardConfirm', while Normal methods
    // emit control events like K2BT_ConfirmDialog.OnOKClicked or plain Start and Refresh. The
    // logical name and the emitted name can differ, so search by both: StepCompleted emits
    // WizardStepCompleted and ContextualHelpControlsList emits ControlsList. Names holding
    // {InternalName} keep that token in the emitted name instead of a fixed name, and entries
    // given only a name, such as Session, Guid and OutFile, fall back on the attribute's defaults.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties = "Title")]
    [MethodDef("GlobalWizardConfirm", MethodType.Normal, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Normal, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Normal, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("UserWizardConfirm", MethodType.UserEvent, MethodVisibilityType.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType.Normal, MethodVisibilityType.Public, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType.UserEvent, MethodVisibilityType.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType.Normal, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType.UserEvent, MethodVisibilityType.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType.UserEvent, MethodVisibilityType.Protected, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType.Normal, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Form, "ModalEventProgramName", true)]
    [MethodDef("Refresh", MethodType.Normal, MethodVisibilityType.Private, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType.Normal, MethodVisibilityType.Public, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType.Normal, MethodVisibilityType.Private, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Normal, MethodVisibilityType.Private, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Form, "ConfirmMessage", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.SingleControl, ControlVisibilityType.Page, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.SingleControl, ControlVisibilityType.Page, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.SingleControl, ControlVisibilityType.Page, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType.SingleControl, ControlVisibilityType.Page, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType.SingleControl, ControlVisibilityType.Page, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType.SingleControl, ControlVisibilityType.Page, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Form, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType.Form, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Form, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType.Global, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Form, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Form, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Form, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Form, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Form, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Form, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Form, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Form, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Form, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Global, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Global, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Form, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Global, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType.Form, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Form, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType.Form, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType.Global, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType.Form, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Form, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Global, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Global, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Form, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Form, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType.Global, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Form, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Form, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Form, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Form, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Form, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    
    #region Grid
    [VariableDef("ColumnTitle", VariableVisibilityType.Form, "ColumnTitle", true)]
    #endregion

    #region Popover
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Form, "PopOverControls", true)]
    [ControlDef("PopOverSection", ControlType.SingleControl, ControlVisibilityType.Page, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType.SingleControl, ControlVisibilityType.Page, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType.SingleControl, ControlVisibilityType.Page, "PopOver_WC", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Normal, MethodVisibilityType.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType.Normal, MethodVisibilityType.Private, "PopOver_UC.ClearComponent", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Form, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Form, "PopOverSelectedUrl", true)]
    #endregion

    [VariableDef("CurrentColumn", VariableVisibilityType.Form, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Form, "AttributeName", true)]

    #region Grid
    [VariableDef("GridConfiguration", VariableVisibilityType.Form, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Form, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Form, "GridColumns", true)]
    #endregion

    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, 
                                                    IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}

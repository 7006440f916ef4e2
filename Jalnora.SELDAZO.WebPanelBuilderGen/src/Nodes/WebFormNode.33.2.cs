/*
 * Describes the WebForm designer node mostly through class-level attributes rather than members. A
 * NodeDefinition entry names "WebForm" and "WebPanel" and takes the caption from the "Title"
 * property. ControlDef, VariableDef and MethodDef entries then declare controls, variables and
 * methods by string key. Behaviour comes from BaseDesignerRootNode and from the many generator,
 * form and preview interfaces the class takes on. The only field is a fixed list of three layout
 * table constants.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security;
using Jalnora.Architecture.Common.Objects;
using System.Linq;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Infrastructure;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebControls;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tables;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebVarsNodes;
using Jalnora.Common.Helpers.Structure.IO;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ModalWebComponent", ControlType_Enum.Single, ControlVisibilityType_Enum.Invisible_NoShow, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Single, ControlVisibilityType_Enum.Invisible_NoShow, "K2BT_ModalWindow", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Single, ControlVisibilityType_Enum.Invisible_NoShow, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Single, ControlVisibilityType_Enum.Invisible_NoShow, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Single, ControlVisibilityType_Enum.Invisible_NoShow, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Single, ControlVisibilityType_Enum.Invisible_NoShow, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Single, ControlVisibilityType_Enum.Invisible_NoShow, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Single, ControlVisibilityType_Enum.Invisible_NoShow, "PopOver_Section", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
    [MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
    [MethodDef("StartPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Local, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Local, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Single, ControlVisibilityType_Enum.Invisible_NoShow, "K2BT_ConfirmDialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Local, MethodVisibilityType_Enum.Local, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Local, "'U_RefreshPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Static, "GridState", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Static, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Static, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Static, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Static, "LineSeparatorControlsList", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Static, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Static, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Static, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
    public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Holds LAYOUT_TABLE_CONFIRM_DIALOG, LAYOUT_TABLE_POPOVER_WC and
        // LAYOUT_TABLE_POPOVER_SECTION, the layout table constants this node keeps in a fixed set.
        // Their names line up with the ConditionalConfirmDialog, PopOverWebComponent and
        // PopOverSection controls declared above. static readonly fixes only the array reference,
        // not its slots, so an element could still be overwritten at run time. Adding or removing
        // a constant here changes the set for every WebFormNode at once, since the array is shared
        // by the whole type.
        private static readonly string[] nonDeletableTables = new[] { Constants.LAYOUT_TABLE_CONFIRM_DIALOG, Constants.LAYOUT_TABLE_POPOVER_WC, Constants.LAYOUT_TABLE_POPOVER_SECTION };
    }
}

/*
 * Declares the root designer node for a web form. The class derives from BaseDesignerRootNode and
 * lists many generator, preview and form interfaces, but declares no members of its own, so those
 * interfaces are met only by inherited members or interface defaults. What it adds is metadata: a
 * NodeDefinition keyed "WebForm" that takes its caption from the Title property and hides the
 * internal name. It also carries VariableDef, MethodDef and ControlDef attributes, each pairing a
 * key with a visibility kind and a target name. Several entries refer to one another through those
 * target names, so they must be edited together.
 */
using System;
using System.Drawing.Design;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.DB.DBMetadataLoader;
using Jalnora.Genexus.Common.Objects;
using System.IO.Compression;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.LanviRa.Preview;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Orphaned;
using Jalnora.Common.Framework.Jobs;
using Jalnora.SELDAZO.Common.GenExternalObjects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // A key and its target name are not always the same string: StepCompleted maps to
    // WizardStepCompleted, and ConditionalConfirmDialog maps to K2BT_ConfirmDialog. Event targets
    // written as Control.Event reuse control targets declared here. ConfirmDialogOK and
    // ConfirmDialogCancel use K2BT_ConfirmDialog, ModalWindowCloseEvent uses K2BT_ModalWindow, and
    // the PopOver events use PopOver_UC. Renaming a control target therefore means renaming those
    // prefixes too. Sub targets are quoted names, such as 'U_OpenPage'. The three filter variables
    // carry an {InternalName} token in their targets. Five VariableDef entries give only a key.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Program, ControlVisibilityType_Enum.Manual, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Program, ControlVisibilityType_Enum.Manual, "PopOver_UC", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Program, ControlVisibilityType_Enum.Manual, "PopOver_WC", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Program, ControlVisibilityType_Enum.Manual, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "'ConfirmYes'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Program, ControlVisibilityType_Enum.Manual, "K2BT_ConfirmDialog", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Program, ControlVisibilityType_Enum.Manual, "LineSeparatorUserControl", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Program, ControlVisibilityType_Enum.Manual, "ContextHelpUserControl", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Program, ControlVisibilityType_Enum.Manual, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Program, ControlVisibilityType_Enum.Manual, "K2BT_ModalWindowComponent", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
    [MethodDef("OpenPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Manual, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Manual, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Manual, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Manual, "MultiRowCurrentIndex", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "'ConfirmNo'", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Manual, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Manual, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Manual, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Manual, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}

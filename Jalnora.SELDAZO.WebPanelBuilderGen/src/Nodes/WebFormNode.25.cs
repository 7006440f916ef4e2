/*
 * Declares the WebForm designer node entirely through attributes, with an empty class body. A node
 * definition named WebForm is followed by method, variable and control declarations, and the class
 * derives from BaseDesignerRootNode and lists many generator and form interfaces. Each declaration
 * pairs a short identifier with a target name string, and these two often differ. Attributes are
 * read through reflection, so changing an argument here changes only the metadata handed to
 * whatever reads them. Nothing in this class body runs or checks that metadata.
 */
using System;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Helpers;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Templates;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.Reference;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Description;
using Jalnora.Common.Properties;
using Jalnora.Genexus;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Theme;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommandsHelper;
using Jalnora.SELDAZO.GenerationModel;
using Jalnora.SELDAZO.GenerationModel.Themes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.API;
using Jalnora.SELDAZO.WebPanelBuilderGen.HTMLEngine.Elements;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.TableControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Definitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Structures;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Argument patterns differ across the lists and should be kept. MethodDef entries give a name,
    // Event or UserMethod, a visibility and a target, and most also add a true flag that Refresh,
    // OpenPage, RefreshPage, StartPage and Start lack. VariableDef entries either give a name
    // alone, as Guid, HttpRequest, Session and OutFile do, or add visibility, a target and a flag.
    // Targets may be renamed, so StepCompleted becomes WizardStepCompleted, or may carry an
    // {InternalName} placeholder. Every ControlDef uses WebComponent with GeneratedOnly.
    [NodeDefinition("WebForm", false, "WebPanel", 
        InternalNameVisible = false, 
        CaptionProperties = "Title"
    )]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.UserAndGenerated, "Refresh")]
    [MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserOnly, "'U_OpenPage'")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserAndGenerated, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedOnly, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedOnly, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedOnly, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserOnly, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserAndGenerated, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserAndGenerated, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserAndGenerated, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserAndGenerated, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedOnly, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedOnly, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserOnly, "'U_RefreshPage'")]
    [MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserOnly, "'U_StartPage'")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.UserAndGenerated, "Start")]

    [VariableDef("Guid")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.UserOnly, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.UserOnly, "ActivityListItem", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.GeneratedOnly, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.GeneratedOnly, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.UserOnly, "InCollection", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GeneratedOnly, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.UserOnly, "ConfirmationSubId", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.UserOnly, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.GeneratedOnly, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GeneratedOnly, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GeneratedOnly, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GeneratedOnly, "ServerNowVariable", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.GeneratedOnly, "AttributeName", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.GeneratedOnly, "WizardData", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GeneratedOnly, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GeneratedOnly, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.GeneratedOnly, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GeneratedOnly, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.GeneratedOnly, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GeneratedOnly, "TrnContextAtt", false)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.GeneratedOnly, "GridColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.GeneratedOnly, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GeneratedOnly, "GridColumnSelectedByDefault", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GeneratedOnly, "ConfirmationRequired", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.GeneratedOnly, "GridColumns", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.UserOnly, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GeneratedOnly, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.UserOnly, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GeneratedOnly, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.GeneratedOnly, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.GeneratedOnly, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.GeneratedOnly, "FoundColumn", true)]

    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GeneratedOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GeneratedOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GeneratedOnly, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.GeneratedOnly, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.GeneratedOnly, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.GeneratedOnly, "PopOverControlsItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.GeneratedOnly, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.GeneratedOnly, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.GeneratedOnly, "ModalEventProgramName", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.UserOnly, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.GeneratedOnly, "SavedGridView", true)]

    [ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.GeneratedOnly, "K2BT_ModalWindowComponent")]
    [ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.GeneratedOnly, "K2BT_ModalWindow")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.GeneratedOnly, "PopOver_WC")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.GeneratedOnly, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.GeneratedOnly, "PopOver_Section")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.GeneratedOnly, "K2BT_ConfirmDialog")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.GeneratedOnly, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.GeneratedOnly, "ContextHelpUserControl")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.GeneratedOnly, "Table_LineSeparator_ContextHelp_Container")]
    public partial class WebFormNode:BaseDesignerRootNode, IMethodsGenerator,IWebFormGenerator, IRulesGenerator, IVariablesGenerator, IVariablesDefinitionGenerator, 
        INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}

/*
 * Declares the designer node for a web form by attaching metadata attributes to an empty class
 * body. The attributes pass the strings "WebForm" and "WebPanel" to the node definition, take the
 * caption from the "Title" property and set InternalNameVisible to false. They then list the
 * methods, ancestor controls and variables tied to the node. The class derives from
 * BaseDesignerRootNode and implements a long list of generator, preview and form interfaces, so
 * everything this file itself adds is carried by the attributes.
 */
using System;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Generator = Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // MethodDef entries come in three forms. NoReturnValue entries target dotted names such as
    // "PopOver_UC.ActivateComponent" or "GlobalEvents.K2BT_ModalConfirmed". Web entries target
    // quoted names such as "'U_RefreshPage'". Start and Refresh use their bare names. The trailing
    // flag is false only for RefreshPage, StartPage, OpenPage, Start and Refresh. Every ControlDef
    // is Ancestor and Protected with the flag true. For VariableDef, the first string does not
    // always match the target name: SelectedByDefault maps to "GridColumnSelectedByDefault",
    // ContextualHelpControlsListItem to "ControlsListItem" and StepCompleted to
    // "WizardStepCompleted", so a search by one name will not find the other. Three targets embed
    // an {InternalName} placeholder, and entries such as HttpRequest, Session, OutFile and Guid
    // give only a name.
    [NodeDefinition("WebForm", false, "WebPanel",
        CaptionProperties = "Title",
        InternalNameVisible = false
    )]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'",false)]
    [MethodDef("StartPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Web, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Protected, "'U_OpenPage'",false)]
    [MethodDef("Start", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Private, "Start",false)]
    [MethodDef("Refresh", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Private, "Refresh",false)]
    [MethodDef("ConfirmYes", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.NoReturnValue, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	
	[ControlDef("ModalWindow", ControlType_Enum.Ancestor, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Ancestor, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Ancestor, ControlVisibilityType_Enum.Protected, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Ancestor, ControlVisibilityType_Enum.Protected, "PopOver_UC", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Ancestor, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Ancestor, ControlVisibilityType_Enum.Protected, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Ancestor, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Ancestor, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Ancestor, ControlVisibilityType_Enum.Protected, "K2BT_ConfirmDialog", true)]
	
    [VariableDef("PopOverSelectedUrl", Generator.VariableVisibilityType_Enum.Friend, "PopOverSelectedUrl", true)]
    [VariableDef("ModalWindowOrigin", Generator.VariableVisibilityType_Enum.Friend, "ModalWindowOrigin", true)]

    [VariableDef("PopOverControlsSDT", Generator.VariableVisibilityType_Enum.Friend, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", Generator.VariableVisibilityType_Enum.Friend, "PopOverControlsItem", true)]

    [VariableDef("ModalEventReturnValues", Generator.VariableVisibilityType_Enum.Friend, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", Generator.VariableVisibilityType_Enum.Friend, "ModalEventProgramName", true)]
    [VariableDef("TrnContext", Generator.VariableVisibilityType_Enum.Friend, "TrnContext", false)]
    [VariableDef("ConfirmMessage", Generator.VariableVisibilityType_Enum.Friend, "ConfirmMessage", true)]
    [VariableDef("Message", Generator.VariableVisibilityType_Enum.Friend, "Message", false)]
    [VariableDef("TrnContextAtt", Generator.VariableVisibilityType_Enum.Friend, "TrnContextAtt", false)]
    [VariableDef("AttributeName", Generator.VariableVisibilityType_Enum.Friend, "AttributeName", true)]
    [VariableDef("ConfirmationRequired", Generator.VariableVisibilityType_Enum.Friend, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]

    [VariableDef("GridState", Generator.VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", Generator.VariableVisibilityType_Enum.Friend, "GridStateKey", true)]

    [VariableDef("GridConfiguration", Generator.VariableVisibilityType_Enum.Friend, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", Generator.VariableVisibilityType_Enum.Friend, "CurrentColumn", true)]
    [VariableDef("GridColumn", Generator.VariableVisibilityType_Enum.Friend, "GridColumn", true)]
    [VariableDef("ColumnTitle", Generator.VariableVisibilityType_Enum.Friend, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", Generator.VariableVisibilityType_Enum.Friend, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumns", Generator.VariableVisibilityType_Enum.Friend, "GridColumns", true)]
    [VariableDef("SavedGridView", Generator.VariableVisibilityType_Enum.Friend, "SavedGridView", true)]
	
	[VariableDef("LineSeparatorControlsListItem", Generator.VariableVisibilityType_Enum.Friend, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", Generator.VariableVisibilityType_Enum.Friend, "ControlsListItem", true)]
	
    [VariableDef("ActivityList", Generator.VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", Generator.VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    [VariableDef("ServerNowVariable", Generator.VariableVisibilityType_Enum.Friend, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", Generator.VariableVisibilityType_Enum.Friend, "ServerDateVariable", true)]
    [VariableDef("ContextualHelpControlsList", Generator.VariableVisibilityType_Enum.Public, "ControlsList", true)]
	
    [VariableDef("LineSeparatorControlsList", Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	
    [VariableDef("InCollection", Generator.VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("GridStateFilterValue", Generator.VariableVisibilityType_Enum.Friend, "GridStateFilterValue", true)]

    [VariableDef("Window", Generator.VariableVisibilityType_Enum.Friend, "Window", false)]
    [VariableDef("HttpRequest")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("MultiRowCurrentIndex", Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("Guid")]
    [VariableDef("K2BFilterValuesSDT", Generator.VariableVisibilityType_Enum.Friend, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", Generator.VariableVisibilityType_Enum.Friend, "K2BFilterValuesSDTItem_{InternalName}", true)]

    [VariableDef("WizardItemIndex", Generator.VariableVisibilityType_Enum.Friend, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", Generator.VariableVisibilityType_Enum.Friend, "WizardItemInCollection", true)]
    [VariableDef("WizardData", Generator.VariableVisibilityType_Enum.Friend, "WizardData", true)]
    [VariableDef("WizardMainSDT", Generator.VariableVisibilityType_Enum.Friend, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", Generator.VariableVisibilityType_Enum.Friend, "WizardStepCompleted", true)]
    [VariableDef("MultipleFilterItem", Generator.VariableVisibilityType_Enum.Friend, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("FoundColumn", Generator.VariableVisibilityType_Enum.Friend, "FoundColumn", true)]

    public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator,
        INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
        IHTMLFormProcessor, IDynamicVariablesGenerator,
        IPopOverGenerator, IForm
    {
    }
}

/*
 * Declares the designer's root node for a web form, shown under the caption property Title. Its
 * content is attribute metadata that lists the controls, variables and methods a generated web
 * panel can use, each with a key, in most cases a visibility, and the name it takes in the
 * generated object. The class body is empty and adds no members. The interfaces it lists put the
 * node in the generators for variables, methods, rules, web forms and pop-overs.
 */
using System;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForms;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework.References;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.WebShared;
using LanviRa.Utils.Extensibility;
using LanviRa.Utils;
using LanviRa.Utils.WebPanels;
using LanviRa.Utils.WebPanels.Controls;
using LanviRa.Utils.WebPanels.Events;
using Jalnora.SELDAZO.Common.Types;
using K2BT_Messages = Jalnora.SELDAZO.WebPanelBuilderGen.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Generated names often differ from their keys: SelectedByDefault becomes
	// GridColumnSelectedByDefault, StepCompleted becomes WizardStepCompleted, and
	// ContextualHelpControlsList becomes ControlsList. Three variable names contain
	// {InternalName}. Five variable entries give only a key: ActivityLogProperties,
	// ActivityLogProperty, Guid, OutFile and Session. Method entries point to one of three kinds
	// of event: a control event such as K2BT_ConfirmDialog.OnOKClicked, a GlobalEvents event, or a
	// quoted user event such as 'U_OpenPage'. The four StaticMethod entries all use StaticPublic
	// visibility, so renaming a key or its generated name changes what generated code refers to.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.None, ControlVisibilityType_Enum.GeneratedPublic, "K2BT_ConfirmDialog", true)]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.GeneratedPublic, "ContextHelpUserControl", true)]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.GeneratedPublic, "LineSeparatorUserControl", true)]
    [ControlDefAttribute("ModalWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.GeneratedPublic, "K2BT_ModalWindowComponent", true)]
    [ControlDefAttribute("ModalWindow", ControlType_Enum.None, ControlVisibilityType_Enum.GeneratedPublic, "K2BT_ModalWindow", true)]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.GeneratedPublic, "PopOver_Section", true)]
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.GeneratedPublic, "PopOver_UC", true)]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.GeneratedPublic, "PopOver_WC", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.GeneratedPublic, "Table_LineSeparator_ContextHelp_Container", true)]

    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.None , "ActivityList", true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.None , "ActivityListItem", true)]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.GeneratedPublic , "AttributeName", true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.GeneratedPublic , "ColumnTitle", true)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.GeneratedPublic , "ConfirmMessage", true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.GeneratedPublic , "ConfirmationRequired", true)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.None , "ConfirmationSubId", true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.None , "ControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GeneratedPublic , "ControlsListItem", true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.GeneratedPublic , "CurrentColumn", true)]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.GeneratedPublic , "FoundColumn", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.GeneratedPublic , "GridColumn", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.GeneratedPublic , "GridColumns", true)]
    [VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.GeneratedPublic , "GridConfiguration", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.None , "GridState", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.GeneratedPublic , "GridStateFilterValue", true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.GeneratedPublic , "GridStateKey", true)]
    [VariableDefAttribute("Guid")]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.GeneratedPublic , "HttpRequest")]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.None , "InCollection", true)]
    [VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.GeneratedPublic , "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.GeneratedPublic , "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GeneratedPublic , "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.GeneratedPublic , "Message")]
    [VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.GeneratedPublic , "ModalEventProgramName", true)]
    [VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.GeneratedPublic , "ModalEventReturnValues", true)]
    [VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.GeneratedPublic , "ModalWindowOrigin", true)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.None , "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.GeneratedPublic , "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("OutFile")]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.GeneratedPublic, "PopOverControls", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.GeneratedPublic, "PopOverControlsItem", true)]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.GeneratedPublic , "PopOverSelectedUrl", true)]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.GeneratedPublic , "SavedGridView", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.GeneratedPublic , "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.GeneratedPublic , "ServerDateVariable", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.GeneratedPublic , "ServerNowVariable", true)]
    [VariableDefAttribute("Session")]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.GeneratedPublic , "WizardStepCompleted", true)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.GeneratedPublic , "TrnContext")]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.GeneratedPublic , "TrnContextAtt")]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.GeneratedPublic , "Window")]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.GeneratedPublic , "WizardData", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.GeneratedPublic , "WizardItemInCollection", true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.GeneratedPublic , "WizardItemIndex", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.GeneratedPublic , "WizardMainSDT", true)]

    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.None, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.None, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.None, MethodVisibilityType_Enum.None, "'ConfirmNo'")]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.None, MethodVisibilityType_Enum.None, "'ConfirmYes'")]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.None, MethodVisibilityType_Enum.None, "GlobalEvents.K2B_WizardConfirm")]
    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose")]
    [MethodDefAttribute("OpenPage", MethodType_Enum.StaticMethod, MethodVisibilityType_Enum.StaticPublic, "'U_OpenPage'", false)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Private , "PopOver_UC.ActivateComponent")]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Private , "PopOver_UC.ClearComponent")]
    [MethodDefAttribute("Refresh", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.StaticMethod, MethodVisibilityType_Enum.StaticPublic, "'U_RefreshPage'", false)]
    [MethodDefAttribute("Start", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDefAttribute("StartPage", MethodType_Enum.StaticMethod, MethodVisibilityType_Enum.StaticPublic, "'U_StartPage'", false)]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Private , "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.StaticMethod, MethodVisibilityType_Enum.StaticPublic, "'U_WizardConfirm'")]

    public partial class WebFormNode  : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
    }
}

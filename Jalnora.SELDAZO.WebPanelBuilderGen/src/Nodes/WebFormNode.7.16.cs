/*
 * Declares the WebForm designer root node entirely through attributes: one NodeDefinition, then 49
 * VariableDef, 16 MethodDef and 9 ControlDef entries on a partial class whose body is empty. The
 * class derives from BaseDesignerRootNode and implements fifteen interfaces, so one node object
 * fills many roles at once. The attribute strings are linked by name. The events
 * "K2BT_ConfirmDialog.OnOKClicked", "K2BT_ModalWindow.OnClose" and "PopOver_UC.ClearComponent" use
 * the same names that the ConditionalConfirmDialog, ModalWindow and PopOverUserControlName
 * ControlDef entries declare. Renaming one of those control strings therefore means changing every
 * event string that starts with it.
 */
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// NodeDefinition sets InternalNameVisible to false and CaptionProperties to Title. In each
	// VariableDef with four arguments, the first and third strings usually match, but six differ:
	// StepCompleted becomes WizardStepCompleted, ContextualHelpControlsList becomes ControlsList,
	// and SelectedByDefault becomes GridColumnSelectedByDefault. Five entries pass only a name:
	// Session, Guid, ActivityLogProperties, ActivityLogProperty and OutFile. Three third strings
	// embed an {InternalName} token, for example MultipleFilterItem_{InternalName}. The final flag
	// is false for the HttpRequest, TrnContext, TrnContextAtt, Message and Window variables and
	// for the RefreshPage, OpenPage, StartPage, Start and Refresh methods. Every ControlDef uses
	// Form, External and true.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.External, "ModalEventProgramName", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.External, "ServerNowVariable", true)]
	[VariableDef("Session")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.External, "WizardData", true)]
	[VariableDef("Guid")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.External, "ConfirmMessage", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.External, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Optional, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.External, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.External, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.External, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.External, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.External, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.External, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.External, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.External, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.External, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Optional, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Optional, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.External, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Optional, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.External, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.External, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.External, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Optional, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.External, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.External, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Optional, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Optional, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.External, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.External, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Optional, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.External, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.External, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.External, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.External, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.External, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.External, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.External, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.External, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.External, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.External, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.External, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.External, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.External, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.External, "GridColumns", true)]
	[VariableDef("OutFile")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.External, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.External, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.External, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.External, "'U_StartPage'", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]

	[ControlDef("PopOverSection", ControlType_Enum.Form, ControlVisibilityType_Enum.External, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Form, ControlVisibilityType_Enum.External, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Form, ControlVisibilityType_Enum.External, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Form, ControlVisibilityType_Enum.External, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Form, ControlVisibilityType_Enum.External, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Form, ControlVisibilityType_Enum.External, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Form, ControlVisibilityType_Enum.External, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Form, ControlVisibilityType_Enum.External, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Form, ControlVisibilityType_Enum.External, "K2BT_ModalWindowComponent", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}

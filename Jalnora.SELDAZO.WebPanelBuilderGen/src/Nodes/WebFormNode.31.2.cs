/*
 * Declares the WebForm designer node as a root node. NodeDefinition gives it "WebPanel" as its
 * third argument, hides its internal name, and takes its caption from the Title property. The
 * class body is empty, so this declaration adds only attributes, the BaseDesignerRootNode base
 * class and the list of generator, preview and form interfaces. The ControlDef, VariableDef and
 * MethodDef attributes list the controls, variables and methods the node declares. Each one pairs
 * a designer-facing name with a target name, such as StartPage with 'U_StartPage'. A few variable
 * targets contain an {InternalName} token.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// ControlDef, VariableDef and MethodDef each appear many times on this class, so their
	// attribute types must allow multiple use or the code would not compile. The grouping and
	// blank lines are only visual: NodeDefinition and ConditionalConfirmDialog sit among the
	// method entries but apply to the class like every other attribute. Most entries end with
	// true. TrnContextAtt, TrnContext, Message and Window pass false. Start, StartPage, OpenPage,
	// Refresh and RefreshPage omit the final flag, and OutFile, Session, Guid, HttpRequest and
	// both ActivityLog entries give only a name. These rely on whatever defaults the attribute
	// constructors supply.
	[ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.None, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.None, "PopOver_Section", true)]

	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.RulesRefresh, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.RulesRefresh, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.RulesRefresh, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.RulesRefresh, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.RulesRefresh, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.RulesRefresh, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.RulesRefresh, "ModalWindowOrigin", true)]

	[MethodDef("Start", MethodType_Enum.Generic, MethodVisibilityType_Enum.IgnoreName, "Start")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.RulesRefresh, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.RulesRefresh, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.IgnoreSystemPrefix, "'U_StartPage'")]
	[MethodDef("OpenPage", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.IgnoreSystemPrefix, "'U_OpenPage'")]
	[MethodDef("Refresh", MethodType_Enum.Generic, MethodVisibilityType_Enum.IgnoreName, "Refresh")]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Generic, MethodVisibilityType_Enum.IgnoreName, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Generic, MethodVisibilityType_Enum.IgnoreName, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Generic, MethodVisibilityType_Enum.IgnoreName, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Generic, MethodVisibilityType_Enum.IgnoreName, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Generic, MethodVisibilityType_Enum.IgnoreName, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.IgnoreSystemPrefix, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Generic, MethodVisibilityType_Enum.DataProvider, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Generic, MethodVisibilityType_Enum.DataProvider, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.IgnoreSystemPrefix, "'U_RefreshPage'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Generic, MethodVisibilityType_Enum.DataProvider, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Generic, MethodVisibilityType_Enum.DataProvider, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Generic, MethodVisibilityType_Enum.DataProvider, "'ConfirmNo'", true)]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.RulesRefresh, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.RulesRefresh, "TrnContext", false)]

	[VariableDef("GridStateKey", VariableVisibilityType_Enum.RulesRefresh, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.RulesRefresh, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]

	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.RulesRefresh, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.RulesRefresh, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.RulesRefresh, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.RulesRefresh, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.RulesRefresh, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.RulesRefresh, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.RulesRefresh, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.RulesRefresh, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.RulesRefresh, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.RulesRefresh, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.RulesRefresh, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.RulesRefresh, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.RulesRefresh, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.RulesRefresh, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.RulesRefresh, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.RulesRefresh, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.RulesRefresh, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.RulesRefresh, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.RulesRefresh, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.RulesRefresh, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.RulesRefresh, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.RulesRefresh, "GridConfiguration", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
	IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}

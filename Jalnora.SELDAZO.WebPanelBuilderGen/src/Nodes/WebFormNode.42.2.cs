/*
 * Declares the WebForm designer node. Class-level attributes register the node definition and the
 * variables, methods and controls attached to it, and GetCommands supplies the eight commands
 * offered on this node. The attributes are metadata and hold no runtime state. GetCommands holds
 * no state either: it builds new command objects each time its result is enumerated, so repeated
 * enumerations never share instances and callers need no particular call order.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef pairs a key (first argument) with a second name
	// string, and these often differ: StepCompleted maps to WizardStepCompleted and
	// ContextualHelpControlsList to ControlsList, so search usages by both. Three variables
	// (MultipleFilterItem, SELDAZOFilterValuesSDT and its Item) embed an {InternalName} token; the
	// other names are fixed strings. Method names take three shapes: single-quoted
	// ('U_StartPage'), bare (Refresh), or dotted with a prefix (PopOver_UC.ActivateComponent,
	// GlobalEvents.…). ActivityLogProperty and ActivityLogProperties use the one-argument form.
	// The final boolean is false only for the first five MethodDefs and the variables
	// TrnContextAtt, TrnContext, Message, HttpRequest and Window.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType_Enum.USERTIONALPROCEDURE, MethodVisibilityType_Enum.ONLY_ON_USERTIONALSUB, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.USERTIONALPROCEDURE, MethodVisibilityType_Enum.ONLY_ON_USERTIONALSUB, "'U_StartPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.WEBFORM_METHOD, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.WEBFORM_METHOD, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.USERTIONALPROCEDURE, MethodVisibilityType_Enum.ONLY_ON_USERTIONALSUB, "'U_OpenPage'", false)]
	//ModalWebComponent
	[ControlDef("ModalWebComponent", default(ControlType_Enum), default(ControlVisibilityType_Enum), "K2BT_ModalWindowComponent", true)]

	//ModalWindow
	[ControlDef("ModalWindow", default(ControlType_Enum), default(ControlVisibilityType_Enum), "K2BT_ModalWindow", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.WEBFORM_METHOD, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.WEBFORM_METHOD, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EVENT, default(MethodVisibilityType_Enum), "'ConfirmYes'", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmYes", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EVENT, default(MethodVisibilityType_Enum), "'ConfirmNo'", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), default(ControlVisibilityType_Enum), "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog_Inner", true)]

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Class_Variable, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]

	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Class_Variable, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Class_Variable, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Class_Variable, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Class_Variable, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Class_Variable, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Class_Variable, "InCollection", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Class_Variable, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]

	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]

	[ControlDef("PopOverWebComponent", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_WC", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.USERTIONALPROCEDURE, MethodVisibilityType_Enum.ONLY_ON_USERTIONALSUB, "'U_WizardConfirm'", true)]

	[ControlDef("PopOverUserControlName", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_UC", true)]

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, default(MethodVisibilityType_Enum), "GlobalEvents.SELDAZO_WizardConfirm", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.WEBFORM_METHOD, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.WEBFORM_METHOD, "PopOver_UC.ClearComponent", true)]

	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.WEBFORM_METHOD, "GlobalEvents.K2BT_ModalConfirmed", true)]

	[ControlDef("PopOverSection", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "LineSeparatorUserControl", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, Common.IForm
	{
		// An iterator method, so nothing runs until the caller enumerates the result. Each
		// enumeration replays the body from the top and creates eight new command objects, so a
		// command's state never carries over between enumerations. A caller that stops early, such
		// as one using First(), constructs only the commands up to that point. Callers receive the
		// commands in the order of the yields below.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The three grid commands come first, one per data source in the fixed order
			// transaction, data provider, SDT. Any consumer that relies on position will see a
			// different command if this order changes.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			// The attribute commands repeat the grid commands' source order, so the two groups
			// line up position for position. For example, the second item of each group targets a
			// data provider.
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			// The last two commands have no per-source variants, so they come after both groups of
			// three. Adding a command at the end leaves the positions of the existing eight
			// unchanged.
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}
	}
}

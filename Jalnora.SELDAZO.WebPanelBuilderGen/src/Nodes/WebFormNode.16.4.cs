/*
 * Defines the WebForm designer node as metadata plus a command list. The attributes on the class
 * declare the variables, controls, events and subroutines that belong to a web form, each with a
 * key, a visibility setting, a name string and a flag. Attribute arguments are constant data that
 * does nothing until something reads the attributes through reflection, so these argument lists
 * are the complete definition of those members. The one method shown, GetCommands, hands out eight
 * add commands. They cover grids and attribute groups built from a transaction, an SDT or a data
 * provider, plus a plain SDT and a multiple selection.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node under the name WebForm with the Icons type and resource string,
	// InternalNameVisible off and the caption read from the Title property. In the VariableDef,
	// ControlDef and MethodDef entries below, the third string can differ from the first key, as
	// with SelectedByDefault against GridColumnSelectedByDefault, or ConfirmDialogOK against
	// K2BT_ConfirmDialog.OnOKClicked, so a lookup by key must not assume the two match. Subroutine
	// names keep their single quotes inside the string, and three variable names carry an
	// {InternalName} token that has to stay intact when they are edited.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PreserveUserChanges, "AttributeName", true)]
	[VariableDef("OutFile")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PreserveUserChanges, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PreserveUserChanges, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PreserveUserChanges, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PreserveUserChanges, "SavedGridView", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PreserveUserChanges, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PreserveUserChanges, "GridColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PreserveUserChanges, "FoundColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PreserveUserChanges, "CurrentColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PreserveUserChanges, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PreserveUserChanges, "GridConfiguration", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.CanBeDeleted, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PreserveUserChanges, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PreserveUserChanges, "GridStateFilterValue", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PreserveUserChanges, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PreserveUserChanges, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PreserveUserChanges, "WizardItemInCollection", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PreserveUserChanges, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PreserveUserChanges, "ModalEventReturnValues", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PreserveUserChanges, "ModalWindowOrigin", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PreserveUserChanges, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PreserveUserChanges, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.CanBeDeleted, "ConfirmationSubId", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PreserveUserChanges, "PopOverSelectedUrl", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PreserveUserChanges, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PreserveUserChanges, "PopOverControlsItem", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PreserveUserChanges, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PreserveUserChanges, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PreserveUserChanges, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.CanBeDeleted, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PreserveUserChanges, "ControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PreserveUserChanges, "WizardStepCompleted", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.CanBeDeleted, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.CanBeDeleted, "ActivityListItem", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PreserveUserChanges, "ColumnTitle", true)]

	[ControlDef("ModalWindow", ControlType_Enum.Namespace, ControlVisibilityType_Enum.CanBeDeleted, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Namespace, ControlVisibilityType_Enum.CanBeDeleted, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Namespace, ControlVisibilityType_Enum.CanBeDeleted, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Namespace, ControlVisibilityType_Enum.CanBeDeleted, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Namespace, ControlVisibilityType_Enum.CanBeDeleted, "PopOver_Section", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Namespace, ControlVisibilityType_Enum.CanBeDeleted, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Namespace, ControlVisibilityType_Enum.CanBeDeleted, "ContextHelpUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Namespace, ControlVisibilityType_Enum.CanBeDeleted, "K2BT_ConfirmDialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Namespace, ControlVisibilityType_Enum.CanBeDeleted, "Table_LineSeparator_ContextHelp_Container", true)]

	[VariableDef("InCollection", VariableVisibilityType_Enum.CanBeDeleted, "InCollection", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.CanBeDeleted, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.CanBeDeleted, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PreserveUserChanges, "LineSeparatorControlsListItem", true)]

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PreserveUserChanges, "HttpRequest", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PreserveUserChanges, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PreserveUserChanges, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PreserveUserChanges, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.PreserveUserChanges, "Window", false)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.CanBeDeleted, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.CanBeDeleted, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DeleteIfExists, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DeleteIfExists, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DeleteIfExists, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.PreserveUserChanges, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.PreserveUserChanges, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.PreserveUserChanges, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.PreserveUserChanges, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.CanBeDeleted, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.CanBeDeleted, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.CanBeDeleted, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.CanBeDeleted, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.CanBeDeleted, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DeleteIfExists, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.PreserveUserChanges, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns a lazy iterator, so no command object exists until a caller enumerates the
		// result. Every new enumeration runs the body again and builds fresh instances, so a
		// command kept from one pass is a different object from the one a later pass returns. The
		// yields run unconditionally and in a fixed order, giving eight commands whatever the
		// node's state; callers receive them in exactly the order written here. Because the body
		// has no branches and no failure path, enumeration cannot end early except when the caller
		// stops.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The three grid commands come first, one per data source, in the order transaction,
			// SDT, data provider.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddGridFromDataProvider();
			// The attribute commands repeat the same three sources in the same order as the grid
			// commands, which keeps the two groups parallel.
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
			// The last two commands add a standalone SDT and a multiple selection and, unlike the
			// groups above, have no per-source variants.
			yield return new CommandAddSDT();
			// A new command is added by appending a yield; its position sets where it falls
			// relative to the others for any caller that keeps the enumeration order.
			yield return new CommandAddMultipleSelection();
		}
	}
}

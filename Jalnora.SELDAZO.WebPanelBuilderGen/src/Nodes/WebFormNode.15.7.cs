/*
 * Turns designer settings into generated event code for a web form node. The attributes on the
 * class register the controls, variables and events the node contributes, and each method marked
 * with BaseDesignerNodeMethodImplementer produces the body for the MethodDef whose first argument
 * matches its key. The modal-window close, modal-cancelled and transaction-confirmed generators
 * all depend on ContainsK2BDynamiccomboControlWithAddItem: they build text in a StringBuilder only
 * when it is true and return null otherwise. The two global-event generators each walk the form's
 * ControlInfoNode elements twice, once for combos bound to SDT variables and once for combos bound
 * to plain variables.
 */
using System;
using System.Text;
using System.Linq;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.SDV;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Helpers.Structure;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Wizards.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;

using LanviRa.Resources;
using KBManagerApplication;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.PageGeneratorHelpers;
using Artech.Common;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys given as the first argument of ControlDef, VariableDef and MethodDef are the names
	// the implementer methods below bind to, for example "ModalWindowCloseEvent" and
	// "PopOverClearComponent". The fourth MethodDef argument is the event source the generated
	// code handles, such as a quoted user event ('ConfirmYes'), a GlobalEvents entry or a control
	// event (K2BT_ConfirmDialog.OnOKClicked). Names containing {InternalName}, as in
	// K2BFilterValuesSDT_{InternalName}, carry a placeholder that varies per node.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.PublicExternal, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "K2BT_ModalWindowComponent", true)]

	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]

	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Session")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("OutFile")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[MethodDef("OpenPage", MethodType_Enum.PublicExternal, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.PublicExternal, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.PublicExternal, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		#region Popover


		// Produces the body of the PopOver_UC.ClearComponent event registered as
		// PopOverClearComponent.
		[BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
		public string GeneratePopOverClearComponent()
		{
			// All popover clearing logic lives in the shared helper, which reads what it needs
			// from this node; nothing is generated here directly.
			return PopOverGenerationHelper.GeneratePopOverClearComponent(this);
		}

		#endregion

		#region Transaction confirmation

		// Produces the K2BT_ModalWindow.OnClose handler. The handler is only needed when a dynamic
		// combo can open a modal to add an item.
		[BaseDesignerNodeMethodImplementer("ModalWindowCloseEvent")]
		public string GenerateModalOnCloseEvent()
		{
			// Returning null instead of an empty string here, and in the two generators below,
			// lets a form with no such combo get no output from this method at all, so callers
			// must treat null separately from empty text.
			if (ContainsK2BDynamiccomboControlWithAddItem())
			{
				StringBuilder s = new StringBuilder();
				// The window and web component names come from the node's ModalWindow and
				// ModalWebComponent property values, which the ControlDef attributes map to
				// K2BT_ModalWindow and K2BT_ModalWindowComponent.
				GeneratorUtils.K2BWindowOnClose(s, this.GetPropertyValue("ModalWindow"), this.GetPropertyValue("ModalWebComponent"));
				return s.ToString();
			}
			else
			{
				// No dynamic combo with an add-item option exists, so there is no modal to close.
				return null;
			}
		}

		// Builds the handler for GlobalEvents.K2BT_ModalCancelled. It starts from a common
		// cancelled-event prefix and then lets every qualifying dynamic combo variable append its
		// own ModalCancelledEvent code.
		[BaseDesignerNodeMethodImplementer("ModalCancelledGlobalEvent")]
		public string GenerateTransactionCancelledGlobalEvent()
		{
			// Same gate as the other modal generators, so all three either emit code together or
			// return null together.
			if (ContainsK2BDynamiccomboControlWithAddItem())
			{
				StringBuilder s = new StringBuilder();

				// The shared cancellation code is written first, before any per-variable calls.
				GeneratorUtils.DC_Event_AddItem_Cancelled(s);

				// A control qualifies only if it is a DynamicsCombo, IsWebInDynamicCondition is
				// true, and it references an SDT variable. SDT-bound combos use
				// CS_MethodCallForChildren, so the call is generated for the SDT's children rather
				// than for the variable itself.
				foreach (VariableNode variableNode in SelectElements<ControlInfoNode>("//" + ControlInfoNode.TagName).Where(c => c.Control == ControlType_Enum.DynamicsCombo && c.IsWebInDynamicCondition && c.VariableReference is SDTVariableNode).Select(c => c.VariableReference as SDTVariableNode))
				{
					// Each matching combo appends its own fragment. Two combos bound to SDT
					// variables therefore add two ModalCancelledEvent fragments, in the order
					// SelectElements yields them.
					s.Append(variableNode.CS_MethodCallForChildren("ModalCancelledEvent"));
				}

				// This second pass takes the remaining combos whose reference is a VariableNode
				// but not an SDTVariableNode, so no control is handled by both loops. Because
				// SDT-bound combos were handled first, the output groups them ahead of plain ones
				// regardless of their order on the form.
				foreach (VariableNode variableNode in SelectElements<ControlInfoNode>("//" + ControlInfoNode.TagName).Where(c => c.Control == ControlType_Enum.DynamicsCombo && c.IsWebInDynamicCondition && c.VariableReference is VariableNode && !(c.VariableReference is SDTVariableNode)).Select(c => c.VariableReference as VariableNode))
				{
					// Plain variables get a direct CS_MethodCall for the same ModalCancelledEvent
					// member.
					s.Append(variableNode.CS_MethodCall("ModalCancelledEvent"));
				}

				return s.ToString();
			}
			else
			{
				// Without an add-item dynamic combo no modal can be cancelled, so nothing is
				// generated.
				return null;
			}
		}

		// Builds the handler for GlobalEvents.K2BT_ModalConfirmed. It mirrors the cancelled
		// generator but calls the ModalEventTransactionConfirmed member on each qualifying combo
		// variable.
		[BaseDesignerNodeMethodImplementer("TransactionConfirmedGlobalEvent")]
		public string GenerateTransactionConfirmedGlobalEvent()
		{
			if (ContainsK2BDynamiccomboControlWithAddItem())
			{
				StringBuilder s = new StringBuilder();

				// For example, a form with one SDT-bound combo A and one plain combo B, both
				// dynamic and in a web dynamic condition, yields: this prefix, then A's
				// children-call for ModalEventTransactionConfirmed, then B's direct call. If the
				// gate is true but no control passes the filters, only this prefix is returned.
				GeneratorUtils.DC_Event_AddItem_Confirmed(s);

				// The filter is identical to the cancelled generator's, so both events cover the
				// same set of SDT-bound combos.
				foreach (VariableNode variableNode in SelectElements<ControlInfoNode>("//" + ControlInfoNode.TagName).Where(c => c.Control == ControlType_Enum.DynamicsCombo && c.IsWebInDynamicCondition && c.VariableReference is SDTVariableNode).Select(c => c.VariableReference as SDTVariableNode))
				{
					s.Append(variableNode.CS_MethodCallForChildren("ModalEventTransactionConfirmed"));
				}

				// Plain, non-SDT variable references are handled after all SDT ones, again keeping
				// SDT fragments first in the output.
				foreach (VariableNode variableNode in SelectElements<ControlInfoNode>("//" + ControlInfoNode.TagName).Where(c => c.Control == ControlType_Enum.DynamicsCombo && c.IsWebInDynamicCondition && c.VariableReference is VariableNode && !(c.VariableReference is SDTVariableNode)).Select(c => c.VariableReference as VariableNode))
				{
					s.Append(variableNode.CS_MethodCall("ModalEventTransactionConfirmed"));
				}

				
				// Returns the prefix plus every per-variable fragment as one string.
				return s.ToString();
			}
			else
			{
				// Returning null keeps the confirmed handler out of forms without add-item dynamic
				// combos, matching the close and cancelled generators.
				return null;
			}
		}

		#endregion

	}
}

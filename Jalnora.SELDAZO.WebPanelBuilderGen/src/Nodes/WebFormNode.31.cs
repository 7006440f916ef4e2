/*
 * Declares the WebForm root node of the web panel designer and, in the code here, collects every
 * action node beneath it. GetActionNodes walks the node tree from this node downward with an
 * explicit stack and lazily yields each ActionNode it meets, without building a list first. The
 * walk reads each node's Children at the moment that node is popped, so it depends only on the
 * Children links between nodes and keeps no state across calls. Every enumeration of the returned
 * sequence starts a fresh walk from this node.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes below declare to the designer framework the variables, controls and events
	// that generated panels need. Names containing {InternalName} are expanded per node, so each
	// node gets its own copy of MultipleFilterItem and the SELDAZO filter-value variables, while
	// the other names are shared across the panel. Quoted event names such as 'U_RefreshPage' are
	// user events exposed to callers. Dotted names such as K2BT_ModalWindow.OnClose bind to an
	// event of a declared control or to a global event, so renaming a ControlDef means updating
	// every MethodDef that refers to it.
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.GridRows, "InCollection", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Global, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Global, "Window", false)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Global, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Global, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Global, "TrnContextAtt", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.GridRows, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.GridRows, "ActivityListItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("GridState", VariableVisibilityType_Enum.GridRows, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Global, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Global, "GridStateFilterValue", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.GridRows, "MultiRowCurrentIndex", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Global, "GridConfiguration", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Global, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Global, "WizardItemInCollection", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Global, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Global, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Global, "ConfirmMessage", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Global, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Global, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Global, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Global, "AttributeName", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Global, "ConfirmationRequired", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Global, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Global, "GridColumns", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Global, "SavedGridView", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Global, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Global, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Global, "PopOverSelectedUrl", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Global, "ModalWindowOrigin", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Global, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Global, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Global, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Global, "ModalEventReturnValues", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Global, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Global, "ServerDateVariable", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Global, "FoundColumn", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Global, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Global, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Global, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.GridRows, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.GridRows, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.GridRows, "ConfirmationSubId", true)]

	[ControlDef("ModalWindow", ControlType_Enum.Collection, ControlVisibilityType_Enum.Global, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Collection, ControlVisibilityType_Enum.Global, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Collection, ControlVisibilityType_Enum.Global, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Collection, ControlVisibilityType_Enum.Global, "PopOver_UC", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Collection, ControlVisibilityType_Enum.Global, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Collection, ControlVisibilityType_Enum.Global, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Collection, ControlVisibilityType_Enum.Global, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Collection, ControlVisibilityType_Enum.Global, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Collection, ControlVisibilityType_Enum.Global, "Table_LineSeparator_ContextHelp_Container", true)]

	[MethodDef("Start", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]

	[MethodDef("OpenPage", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Global, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Global, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Global, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Global, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Global, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.LifeCycle, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
	public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Lazy iterator: none of the body runs until the caller starts enumerating, and each new
		// enumeration restarts from this node. Order is depth first, but siblings come out last to
		// first. For children A, B, C, the pushes go A, B, C, so C is popped first and its whole
		// subtree is yielded before B is reached. Callers that need document order must reorder
		// the results themselves.
		private IEnumerable<ActionNode> GetActionNodes()
		{
			// An explicit stack of nodes still to visit, used instead of recursion. A recursive
			// iterator would build one nested enumerator per tree level. Here a single loop does
			// the work, and deep trees only make this stack larger.
			Stack<BaseDesignerNode> pending = new Stack<BaseDesignerNode>();
			// The root itself is the first node tested, so if this node were an ActionNode it
			// would be yielded before any descendant.
			pending.Push(this);
			// The loop ends only when no nodes are left to visit. No visited set is kept, so the
			// Children links must form a tree. A node reachable from itself would be pushed again
			// on every pass and the loop would never end.
			while (pending.Count > 0)
			{
				// The node is only tested and expanded after it is popped. Its Children are
				// therefore read now, not when it was pushed, so changes the caller makes to this
				// subtree between yields still affect what is visited.
				BaseDesignerNode node = pending.Pop();
				// The as cast gives null for any node that is not an ActionNode, so nodes of other
				// types are passed over without an exception. Only their descendants are still
				// searched.
				ActionNode action = node as ActionNode;
				// Layout and other nodes that are not actions are not yielded, but the Children
				// check below runs for every node. Actions nested inside containers are still
				// found.
				if (action != null)
				{
					// Execution pauses here until the caller asks for the next item. When it
					// resumes, this action's own children are expanded too, so an ActionNode
					// nested under another ActionNode is also returned.
					yield return action;
				}
				// A node whose Children is null is treated as a leaf. Without this check, the
				// foreach below would throw for leaf nodes that expose no collection.
				if (node.Children != null)
				{
					// The whole child collection is enumerated here, between two yields, so the
					// caller never holds a paused enumeration over a node's Children. Each entry
					// must be non-null, because a null entry is pushed and its Children is read
					// when it is popped.
					foreach (BaseDesignerNode child in node.Children)
					{
						// Children are pushed in collection order, so the last child is on top and
						// is visited first. This is why siblings are yielded in reverse.
						pending.Push(child);
					}
				}
			}
		}
	}
}

/*
 * Attaches to WebFormNode a long list of attributes that declare named variables, methods and
 * controls, and gives the node a private helper that finds action nodes in its own designer tree.
 * MethodDefAttribute entries mark Server or Automatic methods whose target strings are either
 * quoted, as 'U_StartPage', or dotted, as PopOver_UC.ActivateComponent. Every ControlDefAttribute
 * uses ControlType_Enum.Main with Internal visibility. GetActionNodes walks the tree with an
 * explicit stack and yields ActionNode instances lazily, so nothing is traversed until a caller
 * enumerates the result, and each new enumeration starts again from this node.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each full VariableDefAttribute passes a declared name, a VariableVisibilityType_Enum value
	// (Hidden or Private here), a second name string and a boolean. ActivityLogProperty and
	// ActivityLogProperties use the one-argument form instead. The two names can differ, as with
	// SelectedByDefault and GridColumnSelectedByDefault, StepCompleted and WizardStepCompleted, or
	// ContextualHelpControlsList and ControlsList, so renaming one string leaves the other as it
	// was. The boolean is false only for Window, HttpRequest, TrnContextAtt, TrnContext and
	// Message. Second names such as K2BFilterValuesSDT_{InternalName} and
	// MultipleFilterItem_{InternalName} keep a literal {InternalName} placeholder inside the
	// string.
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridConfiguration", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SavedGridView", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerSide, "Refresh", false)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerSide, "Start", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventProgramName", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Automatic, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Automatic, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Automatic, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventReturnValues", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDTItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDT", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDT_{InternalName}", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalWindowOrigin", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "Window", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "InCollection", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "Message", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridState", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWebComponent", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalWindowCloseEvent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerSide, "K2BT_ModalWindow.OnClose", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalCancelledGlobalEvent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerSide, "GlobalEvents.K2BT_ModalCancelled", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableConditionalConfirm", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Automatic, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerSide, "PopOver_UC.ActivateComponent", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("TransactionConfirmedGlobalEvent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerSide, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Server, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerSide, "PopOver_UC.ClearComponent", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWindow", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmNo", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmYes", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_Dialog", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Confirm_Hidden_ActionsTable", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_DialogInner", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Main, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, global::Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, global::Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, global::Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, global::Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, global::Jalnora.SELDAZO.Common.IForm
	{
		// Walks the designer tree rooted at this node depth first and yields each node that is an
		// ActionNode. This includes the root itself if it is one, and also action nodes nested
		// under other action nodes, because a node's children are pushed whether or not the node
		// matched. The walk is lazy: work happens only as the caller advances the enumerator, and
		// a caller that stops early leaves the rest of the tree unvisited. Order is pre-order but
		// right to left among siblings, as traced at the child loop below.
		private global::System.Collections.Generic.IEnumerable<global::Jalnora.SELDAZO.ObjectDesigner.UDM.ActionNode> GetActionNodes()
		{
			// An explicit Stack takes the place of recursion, so tree depth costs entries in the
			// stack rather than nested call frames. A recursive iterator would also create one
			// nested enumerator per level; here all iterator state stays in this single loop,
			// which yield return can suspend and resume.
			global::System.Collections.Generic.Stack<global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode> pending = new global::System.Collections.Generic.Stack<global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>();
			// Seeding the stack with this node makes the root the first node examined. If the root
			// has no children, the loop runs once and the method yields at most one item.
			pending.Push(this);
			// The stack empties only after every node reachable through Children has been popped.
			// Nothing records visited nodes, so a node reachable along two paths is pushed,
			// examined and yielded once per path.
			while (pending.Count > 0)
			{
				// Pop returns the most recently pushed node, which makes the traversal depth
				// first: a node's whole subtree is finished before any older sibling still waiting
				// on the stack comes off.
				global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node = pending.Pop();
				// The is test matches ActionNode and any subclass of it. Nodes of other kinds are
				// not yielded, but their children are still explored below.
				if (node is global::Jalnora.SELDAZO.ObjectDesigner.UDM.ActionNode)
				{
					// yield return suspends the loop here until the caller asks for the next item,
					// and the cast cannot fail because the is test just above passed. This action
					// node's children are pushed only after the caller resumes, so a caller that
					// stops at this item never causes them to be visited.
					yield return (global::Jalnora.SELDAZO.ObjectDesigner.UDM.ActionNode)node;
				}
				// A node whose Children is null is treated as a leaf, and nothing is pushed for
				// it.
				if (node.Children != null)
				{
					// Example: root R has Children [A, B], and A has Children [C]. Pop R, push A
					// then B; pop B; pop A, push C; pop C. Nodes are examined in the order R, B,
					// A, C, so among siblings the last child is visited first. Changing the push
					// order would change the order in which actions are yielded.
					foreach (global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode child in node.Children)
					{
						// Children are pushed without any type test; the ActionNode check runs
						// once per node when it is popped, never here. A node that appears twice
						// in one Children list is therefore pushed, examined and yielded twice.
						pending.Push(child);
					}
				}
			}
		}
	}
}

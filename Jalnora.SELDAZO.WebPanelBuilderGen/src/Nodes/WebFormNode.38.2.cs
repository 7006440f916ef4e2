/*
 * Declares, through class attributes, the private and global variables, controls and methods that
 * a generated web form needs, and adds a member that finds the form's action nodes. GetActionNodes
 * walks the designer node tree from this form downward with an explicit stack and lazily yields
 * each node that is an ActionNode. The walk reads the shared Children collections as it goes, so
 * the result reflects the tree at the moment each node is popped. No state is kept between calls;
 * each enumeration starts a fresh walk from this node.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef names an element and, where given, its visibility
	// and the identifier it maps to; a few names embed an {InternalName} placeholder in braces
	// while the rest are fixed strings, and some entries pass only a name or an extra false flag.
	[VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}")]
	[VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns")]
	[NodeDefinition("WebForm",
		false,
		"LanviRa.Resources.Icons, WebPanel",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection")]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex")]
	[VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView")]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT")]
	[ControlDef("ModalWebComponent", ControlType.WebComponent, ControlVisibilityType.Private, "K2BT_ModalWindowComponent")]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault")]
	[VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn")]
	[ControlDef("ModalWindow", ControlType.WebComponent, ControlVisibilityType.Private, "K2BT_ModalWindow")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Global, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Global, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("PopOverClearComponent", MethodType.Global, MethodVisibilityType.Public, "PopOver_UC.ClearComponent")]
	[MethodDef("UserWizardConfirm", MethodType.Object, MethodVisibilityType.Protected, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType.Global, MethodVisibilityType.Public, "PopOver_UC.ActivateComponent")]
	[MethodDef("ModalWindowCloseEvent", MethodType.Global, MethodVisibilityType.Public, "K2BT_ModalWindow.OnClose")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Global, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem")]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage")]
	[ControlDef("ConditionalConfirmDialog", ControlType.WebComponent, ControlVisibilityType.Private, "K2BT_ConfirmDialog")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Global, "ConfirmationSubId")]
	[MethodDef("GlobalWizardConfirm", MethodType.Global, MethodVisibilityType.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired")]
	[MethodDef("OpenPage", MethodType.Object, MethodVisibilityType.Protected, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Global, "ActivityListItem")]
	[MethodDef("Refresh", MethodType.Global, MethodVisibilityType.Public, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType.Global, "ActivityList")]
	[MethodDef("StartPage", MethodType.Object, MethodVisibilityType.Protected, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType.Global, MethodVisibilityType.Private, "'ConfirmNo'")]
	[MethodDef("ConfirmYes", MethodType.Global, MethodVisibilityType.Private, "'ConfirmYes'")]
	[MethodDef("ConfirmDialogCancel", MethodType.Global, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("RefreshPage", MethodType.Object, MethodVisibilityType.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType.Global, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnOKClicked")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Global, "LineSeparatorControlsList")]
	[ControlDef("PopOverWebComponent", ControlType.WebComponent, ControlVisibilityType.Private, "PopOver_WC")]
	[MethodDef("Start", MethodType.Global, MethodVisibilityType.Public, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType.WebComponent, ControlVisibilityType.Private, "PopOver_UC")]
	[VariableDef("GridState", VariableVisibilityType.Global, "GridState")]
	[ControlDef("PopOverSection", ControlType.WebComponent, ControlVisibilityType.Private, "PopOver_Section")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName")]
	[VariableDef("WizardData", VariableVisibilityType.Private, "WizardData")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues")]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable")]
	[VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey")]
	[ControlDef("ContextHelpUserControl", ControlType.WebComponent, ControlVisibilityType.Private, "ContextHelpUserControl")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.WebComponent, ControlVisibilityType.Private, "Table_LineSeparator_ContextHelp_Container")]
	[VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType.WebComponent, ControlVisibilityType.Private, "LineSeparatorUserControl")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Global, "MultiRowCurrentIndex")]
	[VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType.Global, "InCollection")]
	[VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls")]
	public partial class WebFormNode : BaseDesignerRootNode , IVariablesGenerator ,
		IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
		IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region SelectiveGeneration
		// Lazy iterator: nothing runs until the caller enumerates, and each MoveNext resumes the
		// depth-first walk only until the next ActionNode is found, so a caller that stops early
		// never visits the rest of the tree.
		public IEnumerable<ActionNode> GetActionNodes()
		{
			// Pending nodes are held on an explicit stack rather than walked recursively, so a
			// deep tree does not deepen the call stack or create a nested iterator per level.
			Stack<BaseDesignerNode> nodes = new Stack<BaseDesignerNode>();

			// The walk starts at this form node itself, so the root goes through the same
			// ActionNode test as its descendants.
			nodes.Push(this);

			// There is no visited set: a node listed as a child of two parents is pushed and
			// yielded twice, and a cycle among Children would keep the stack from ever emptying.
			while (nodes.Count > 0)
			{
				// Popping takes the most recently pushed node, which makes the order depth-first:
				// a node's whole subtree is finished before its earlier-pushed siblings are
				// reached.
				BaseDesignerNode node = nodes.Pop();

				// The as-cast gives null for nodes of any other type, so those nodes are not
				// returned but their children are still explored below.
				ActionNode actionNode = node as ActionNode;

				// Yield hands the node to the caller before its children are pushed, so a node
				// comes out ahead of everything beneath it.
				if (actionNode != null)
					yield return actionNode;

				// A null Children collection is treated as a leaf. Children are pushed in
				// collection order, so they come off in reverse: for children A, B, C the walk
				// visits C and all of C's subtree, then B's, then A's.
				if (node.Children != null)
					foreach (BaseDesignerNode child in node.Children)
						nodes.Push(child);
			}
		}
		#endregion
	}
}

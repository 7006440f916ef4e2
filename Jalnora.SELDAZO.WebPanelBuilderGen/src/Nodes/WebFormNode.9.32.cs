/*
 * Declares the designer's root node for a web form. The attribute stack on the class registers, by
 * name, the events, commands, controls and variables tied to the node, each paired with a target
 * string, and some targets embed an {InternalName} placeholder. The class body adds two pieces of
 * behaviour. One is a lazy depth-first walk of the node tree that hands back every ActionNode
 * found. The other is a fixed, ordered list of commands that add grids, attributes, SDTs and
 * multiple selection to the form.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM.RDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Collections;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region DEFINITION
	// Each MethodDef, ControlDef and VariableDef below pairs a logical name with a target string
	// and a visibility. Entries carrying isUserDefined: true are set apart from the rest, such as
	// Start, Refresh, Window or HttpRequest, which leave it out. The two ActivityLog property
	// entries pass only a name.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]

	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", isUserDefined: true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'")]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'")]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Command, MethodVisibilityType_Enum.FormMethod, "PopOver_UC.ActivateComponent", isUserDefined: true)]

	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_WC", isUserDefined: true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC", isUserDefined: true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_Section", isUserDefined: true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", isUserDefined: true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Command, MethodVisibilityType_Enum.FormMethod, "PopOver_UC.ClearComponent", isUserDefined: true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Command, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", isUserDefined: true)]

	#region Modal Dialog Test

	[ControlDef("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", isUserDefined: true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", isUserDefined: true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", isUserDefined: true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", isUserDefined: true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Command, MethodVisibilityType_Enum.Public, "'ConfirmNo'", isUserDefined: true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Command, MethodVisibilityType_Enum.Public, "'ConfirmYes'", isUserDefined: true)]

	#endregion

	[MethodDef("Start", MethodType_Enum.Command, MethodVisibilityType_Enum.FormMethod, "Start")]

	[MethodDef("Refresh", MethodType_Enum.Command, MethodVisibilityType_Enum.FormMethod, "Refresh")]

	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext")]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Shared, "MultiRowCurrentIndex", isUserDefined: true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Shared, "InCollection", isUserDefined: true)]

	#region Pop-up System Control Dialog Test
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", isUserDefined: true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", isUserDefined: true)]
	#endregion

	#region LineSeparator custom control
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", isUserDefined: true)]
	#endregion

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", isUserDefined: true)]

	#region Grid State

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", isUserDefined: true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Shared, "GridState", isUserDefined: true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", isUserDefined: true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", isUserDefined: true)]
	#endregion

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest")]

	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", isUserDefined: true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", isUserDefined: true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Shared, "ConfirmationSubId", isUserDefined: true)]

	#region Activity Log
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Shared, "ActivityListItem", isUserDefined: true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Shared, "ActivityList", isUserDefined: true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	#endregion

	#region Contextual help

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Shared, "LineSeparatorControlsList", isUserDefined: true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", isUserDefined: true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", isUserDefined: true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Shared, "ControlsList", isUserDefined: true)]

	#endregion

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", isUserDefined: true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", isUserDefined: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", isUserDefined: true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", isUserDefined: true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", isUserDefined: true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", isUserDefined: true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", isUserDefined: true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", isUserDefined: true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", isUserDefined: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", isUserDefined: true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", isUserDefined: true)]

	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", isUserDefined: true)]

	#region WebPanel Wizard

	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", isUserDefined: true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", isUserDefined: true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", isUserDefined: true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", isUserDefined: true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", isUserDefined: true)]

	#endregion

	#region Pop-up Main Control Variables

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", isUserDefined: true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", isUserDefined: true)]

	#endregion

	#endregion

	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IGetCommands, IWebFormGenerator, IRulesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Yields every ActionNode in the tree rooted at this node, at any depth. The walk is
		// rebuilt from scratch on each enumeration, so callers that enumerate twice traverse the
		// tree twice and see its current shape each time.
		public IEnumerable<ActionNode> EventsActionsRecursive
		{
			// Because the getter is an iterator, nothing runs until a caller starts enumerating.
			// Children are read only when their parent is popped, so tree changes made between
			// yields can affect the part not yet visited.
			get
			{
				// An explicit stack replaces recursion, so deep node trees do not grow the call
				// stack. Each node still sits on the heap stack until it is popped.
				var stack = new Stack<BaseDesignerNode>();
				// The root is tested like every other node, so it would be yielded too if it were
				// itself an ActionNode.
				stack.Push(this);
				while (stack.Count > 0)
				{
					// The stack pops the most recently pushed node first. For children A, B and C
					// pushed in that order, C and its whole subtree come out before B, and B's
					// subtree before A. The resulting order is depth-first but reversed relative
					// to the Children sequence.
					var curNode = stack.Pop();
					// A matching node is yielded and its children are still pushed afterwards, so
					// action nodes nested under other action nodes are also returned.
					if (curNode is ActionNode)
						yield return curNode as ActionNode;
					// Leaf nodes may report null Children, and this guard skips them. An empty
					// collection simply pushes nothing, so both cases end that branch of the walk.
					if (curNode.Children != null)
						foreach (BaseDesignerNode childNode in curNode.Children)
							stack.Push(childNode);
				}
			}
		}
		// Builds a fresh instance of each command on every enumeration, so callers never share
		// command objects between calls. The order is fixed: three grid sources, then three
		// attribute sources, then the SDT and multiple selection commands.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Grid commands come in three source kinds (transaction, data provider, SDT), and the
			// attribute commands below follow the same three sources in the same order.
			yield return new Commands.CommandAddGridFromTransaction();
			yield return new Commands.CommandAddGridFromDataProvider();
			yield return new Commands.CommandAddGridFromSDT();
			yield return new Commands.CommandAddAttributesFromTransaction();
			yield return new Commands.CommandAddAttributesFromDataProvider();
			yield return new Commands.CommandAddAttributesFromSDT();
			// Adding a new command means inserting one more yield here, since no other code in
			// this class lists them.
			yield return new Commands.CommandAddSDT();
			yield return new Commands.CommandAddMultipleSelection();
		}
	}
}

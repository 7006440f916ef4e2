/*
 * Defines a web form node for the designer, which serves as the root of a tree of designer nodes.
 * The class attributes declare the methods, variables and controls linked to the node, grouped by
 * the feature they serve, and the implemented interfaces list the generators and services the node
 * takes part in. This part of the partial class adds two lazy iterators. GetActionNodes walks the
 * node tree below this form and yields every ActionNode it meets. GetCommands yields the eight add
 * commands offered on this node.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declaration pairs a logical name, such as "PopOverSection", with a generated name, such
	// as "PopOver_Section", so the two can differ. Some generated names quote event names, such as
	// "'U_StartPage'", and others use a dotted path, such as "PopOver_UC.ActivateComponent", so
	// the text is kept exactly as written. Three filter variables carry an "{InternalName}"
	// placeholder in their generated names. NodeDefinition sets CaptionProperties to "Title" and
	// InternalNameVisible to false.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.CallOb, MethodVisibilityType_Enum.Runtime, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.CallOb, MethodVisibilityType_Enum.Runtime, "Refresh", false)]
	//CUSTOM METHODS
	[MethodDef("StartPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.EventAndRuntime, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.EventAndRuntime, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.EventAndRuntime, "'U_OpenPage'", false)]
	//COMMON VARIABLES
	[VariableDef("Window", VariableVisibilityType_Enum.PublicTransformed, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PublicTransformed, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PublicTransformed, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicTransformed, "TrnContextAtt", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicTransformed, "HttpRequest", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicTransformed, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicTransformed, "ServerNowVariable", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	//ACTIVITY LOG
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	//PANEL PARTS
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.CallOb, MethodVisibilityType_Enum.Runtime, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.CallOb, MethodVisibilityType_Enum.Runtime, "PopOver_UC.ClearComponent", true)]
	//CONDITIONAL CONFIRM PARTS
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicTransformed, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicTransformed, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.CallOb, MethodVisibilityType_Enum.Event, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.CallOb, MethodVisibilityType_Enum.Event, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.CallOb, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Sub, MethodVisibilityType_Enum.EventAndRuntime, "'U_WizardConfirm'", true)]

	//FOR EACH PANEL GRID [I] (in LineSeparator UC)
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicTransformed, "LineSeparatorControlsListItem", true)]

	//FOR EACH GRID [I] (in ContextHelp UC)
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicTransformed, "ControlsListItem", true)]

	//ABSTRACTED OBJECTS
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PublicTransformed, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PublicTransformed, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicTransformed, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicTransformed, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicTransformed, "GridStateFilterValue", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PublicTransformed, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PublicTransformed, "GridColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicTransformed, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PublicTransformed, "AttributeName", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicTransformed, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicTransformed, "ColumnTitle", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicTransformed, "CurrentColumn", true)]

	// WIZARD
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicTransformed, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicTransformed, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PublicTransformed, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicTransformed, "WizardStepCompleted", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicTransformed, "WizardItemIndex", true)]

	// POPOVER
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PublicTransformed, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PublicTransformed, "PopOverControls", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PublicTransformed, "PopOverSelectedUrl", true)]

	//COMMON VARIABLES
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
		IHTMLFormProcessor,
		IDynamicVariablesGenerator,
		IPopOverGenerator
	{
		// Iterator method, so no node is visited until the caller enumerates the result. Each new
		// enumeration starts again from this node and reflects the tree as it is then. The walk is
		// depth-first and pre-order, driven by an explicit stack rather than recursion, so deep
		// trees cannot overflow the call stack. The root itself is tested like any other node, and
		// the order of the results is reversed relative to the order of the children lists.
		public IEnumerable<ActionNode> GetActionNodes()
		{
			// Holds nodes found but not yet visited. Seeding it with this node makes the form the
			// starting point of the walk.
			Stack<BaseDesignerNode> sspPending = new Stack<BaseDesignerNode>();
			sspPending.Push(this);
			// The loop ends once every node pushed has been popped. For a tree of n nodes it runs
			// exactly n times.
			while (sspPending.Count > 0)
			{
				BaseDesignerNode objNode = sspPending.Pop();
				// The type test does not stop the walk. The children of an ActionNode are still
				// pushed below, so ActionNodes nested inside other ActionNodes are also yielded.
				if (objNode is ActionNode)
				{
					// Execution pauses here until the caller asks for the next item. The children
					// of this node are pushed only after the caller resumes.
					yield return (ActionNode)objNode;
				}
				// A node whose Children is null is treated as a leaf, and so is a node with an
				// empty collection, so neither adds anything to the stack.
				if (objNode.Children != null)
				{
					// Children are pushed in list order, so they are popped in reverse. For
					// example, if the form has children A and B, and A has child A1, the stack
					// holds A then B. B is popped first, then A, which pushes A1, then A1. The
					// visit order is therefore form, B, A, A1.
					foreach (BaseDesignerNode childNode in objNode.Children)
					{
						sspPending.Push(childNode);
					}
				}
			}
		}

		// Yields a new instance of each command on every enumeration, so callers never share
		// command objects between calls. The sequence is fixed at eight items, always in this
		// order. Three commands add a grid, from a transaction, a data provider or an SDT. Three
		// add attributes from those same three sources. One adds an SDT, and one adds a multiple
		// selection.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}
	}
}

/*
 * Defines the designer root node for a web form and the generator declarations attached to it.
 * Class attributes register named variables, controls and methods, each with a visibility kind and
 * a target name, plus a node definition that hides the internal name and captions the node from
 * its Title property. The class implements a set of generator, command and preview interfaces. The
 * members here cover two of those roles: the context commands offered on the node, and a lazy
 * depth-first search for every ActionNode beneath it. Obsolete-member warnings (CS0612, CS0618)
 * are switched off around the namespace and restored after it.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Export;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;


#pragma warning disable 612, 618
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The declarations are grouped only by kind. C# attaches no meaning to the order of attributes
	// and reflection does not promise to return them in source order, so any code reading them
	// must not rely on their sequence. Most VariableDef and ControlDef entries give a visibility
	// and a target name. Some target names carry an {InternalName} placeholder, so those names
	// differ per node. MethodDef targets are either quoted strings or bare references such as
	// Start or GlobalEvents.SELDAZO_WizardConfirm.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", VariableVisibilityType_Enum.Database, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", VariableVisibilityType_Enum.Database, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Database, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", VariableVisibilityType_Enum.Database, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Database, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Database, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", VariableVisibilityType_Enum.Database, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Database, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "PopOver_UC.ActivateComponent", true)]
	public partial class WebFormNode : BaseDesignerRootNode
		, IVariablesGenerator
		, IMethodsGenerator
		, IWebFormGenerator
		, IRulesGenerator
		, IGetCommands
		, INodeGetDefaultValue
		, Common.IForm
		, IAbstractWebFormGenerator
		, ISelectWebFormGenerator
		, INodeIsVisibleProperty
		, ILanviRaPreview
		, IHTMLFormProcessor
		, IDynamicVariablesGenerator
		, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator
	{
		// Implemented explicitly, so the list is reachable only through an IGetCommands reference,
		// not through a WebFormNode variable. Because this is an iterator, each enumeration runs
		// the body again and builds fresh command objects. No instance is shared between two
		// callers or two passes.
		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
		{
			// The yield order sets the order in which callers receive the commands. The three grid
			// commands come first, one per source: transaction, data provider and SDT.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			// The attribute commands follow the same source order as the grid commands:
			// transaction, data provider, SDT.
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			// These last two commands are not tied to a source kind and are yielded after the
			// source-based ones.
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}
		// Returns every ActionNode in the subtree rooted at this node, including this node if it
		// is one. The search is lazy. Nothing is read until the caller starts iterating, and the
		// tree is read step by step as the caller advances. Children added to a node that has not
		// yet been popped are still seen, but nodes already expanded are not revisited.
		public IEnumerable<ActionNode> GetAllActions()
		{
			// An explicit stack does the depth-first walk inside one iterator. A recursive
			// iterator would instead stack one nested enumerator per tree level, and each yielded
			// value would have to pass through all of them.
			Stack<BaseDesignerNode> nodes = new Stack<BaseDesignerNode>();
			// The walk starts from this node itself, so a WebFormNode that is also an ActionNode
			// would be yielded first.
			nodes.Push(this);

			// The loop ends only when every pushed node has been popped, so the whole subtree is
			// covered. An empty Children collection just adds nothing to the stack.
			while (nodes.Count > 0)
			{
				// Pop takes the most recently pushed node, which makes the walk depth-first.
				// Example: root has children A and B, and B has a child C. The steps are: pop root
				// and push A, then B; pop B and push C; pop C; pop A. Nodes are visited in the
				// order B, C, A, which is the reverse of sibling order.
				BaseDesignerNode node = nodes.Pop();
				// Nodes that are not actions give null here. They are not yielded, but they are
				// still expanded below.
				ActionNode action = node as ActionNode;
				if (action != null)
				{
					// Execution pauses here until the caller asks for the next item. Stopping the
					// enumeration early leaves the rest of the tree unread.
					yield return action;
				}
				// A node whose Children is null is treated as a leaf. An ActionNode is not a leaf
				// because it is an action, so actions nested inside other actions are found too.
				if (node.Children != null)
				{
					// The children are pushed in their collection order. Since the stack pops the
					// last one first, siblings are yielded from last to first, as in the trace
					// above.
					foreach (BaseDesignerNode child in node.Children)
					{
						// A child is pushed whatever its type. Containers such as layout nodes are
						// therefore searched even though they are never yielded.
						nodes.Push(child);
					}
				}
			}
		}
	}
}
#pragma warning restore 612, 618

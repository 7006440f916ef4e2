/*
 * Declares part of WebFormNode, a designer root node for a web form. The attributes on the class
 * register the controls, methods and variables it works with, pairing each identifier with a kind,
 * a visibility and a target name; some target names carry an {InternalName} placeholder. The
 * private Actions property walks the node tree below this node and streams out every ActionNode it
 * finds. GetCommands streams a fixed list of eight command objects. Both are iterators, so their
 * work runs only as a caller enumerates them, and it runs again on each new enumeration.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// ControlDef entries name controls, MethodDef entries name methods and VariableDef entries
	// name variables. The first string is the identifier and the last string is the target name,
	// which may differ from it: PopOverUserControlName maps to PopOver_UC. Some entries pass an
	// extra false argument. Two VariableDef entries give only the identifier, with no kind,
	// visibility or target name.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "Section_CondConf_Dialog_Inner")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "TableConditionalConfirm")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "ContextHelpUserControl")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.GENEXUS_CODE, MethodVisibilityType_Enum.ORIGINAL, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.GENEXUS_CODE, MethodVisibilityType_Enum.GENEXUSBLOCK, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.USER_CODE, MethodVisibilityType_Enum.USER, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.GENEXUS_CODE, MethodVisibilityType_Enum.ORIGINAL, "PopOver_UC.ActivateComponent")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "PopOver_Section")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "PopOver_WC")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "I_ButtonConfirmNo")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "Section_CondConf_Dialog")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WEBPANELCONTROL, ControlVisibilityType_Enum.SHARED, "PopOver_UC")]
	[MethodDef("ConfirmYes", MethodType_Enum.GENEXUS_CODE, MethodVisibilityType_Enum.GENEXUSBLOCK, "'ConfirmYes'")]
	[MethodDef("StartPage", MethodType_Enum.USER_CODE, MethodVisibilityType_Enum.USER, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.USER_CODE, MethodVisibilityType_Enum.USER, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.GENEXUS_CODE, MethodVisibilityType_Enum.GENEXUSBLOCK, "'ConfirmNo'")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GENEXUS, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.GENEXUS, "GridStateKey")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.GENEXUS, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.GENEXUS, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.GENEXUS, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.USER, "GridState")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.GENEXUS, "WizardData")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.GENEXUS, "WizardStepCompleted")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GENEXUS, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GENEXUS, "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GENEXUS, "ServerDateVariable")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GENEXUS, "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.USER, "ControlsList")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.USER, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.USER, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.USER, "ActivityListItem")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GENEXUS, "ControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.USER, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.USER, "InCollection")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.GENEXUS, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.USER, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GENEXUS, "LineSeparatorControlsListItem")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.GENEXUS, "GridColumn")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GENEXUS, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GENEXUS, "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.GENEXUS, "AttributeName")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.GENEXUS, "ColumnTitle")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GENEXUS, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[MethodDef("Refresh", MethodType_Enum.GENEXUS_CODE, MethodVisibilityType_Enum.ORIGINAL, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.USER_CODE, MethodVisibilityType_Enum.USER, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.GENEXUS_CODE, MethodVisibilityType_Enum.ORIGINAL, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GENEXUS, "MultipleFilterItem_{InternalName}")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GENEXUS, "ConfirmationRequired")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GENEXUS, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GENEXUS, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GENEXUS, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.GENEXUS, "PopOverControls")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.GENEXUS, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.GENEXUS, "CurrentColumn")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.GENEXUS, "FoundColumn")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.GENEXUS, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.GENEXUS, "PopOverSelectedUrl")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		// Lazily yields every ActionNode in the subtree rooted at this node, at any depth. This
		// includes ActionNodes nested inside other ActionNodes, because matching a node does not
		// stop its children from being walked.
		private IEnumerable<ActionNode> Actions
		{
			get
			{
				// An explicit stack gives a depth-first walk without recursion, so deep trees do
				// not grow the call stack. Seeding the stack with this node makes the root itself
				// a candidate too.
				Stack<BaseDesignerNode> stack = new Stack<BaseDesignerNode>();
				stack.Push(this);

				// The loop ends once every pushed node has been popped and checked.
				while (stack.Count > 0)
				{
					BaseDesignerNode node = stack.Pop();

					// The type test runs before the children are pushed, so a node is yielded
					// before any of its descendants.
					if (node is ActionNode)
						yield return (ActionNode)node;

					// A node whose Children is null is treated as a leaf and is not dereferenced.
					if (node.Children != null)
					{
						foreach (BaseDesignerNode child in node.Children)
						{
							// Children are pushed in list order and popped last-first, so siblings
							// come out reversed. For a root with children A (holding A1) and B,
							// the nodes are examined as root, B, A, A1, and the whole of B's
							// subtree comes before A.
							stack.Push(child);
						}
					}
				}
			}
		}

		#region IGetCommands Members

		// Yields a new instance of each command class on every enumeration, so separate
		// enumerations never hand out the same command object. The order of the commands is the
		// order of these statements.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Grid commands come first, one per source: transaction, then data provider, then SDT.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			// The attribute commands follow, in the same source order as the grid commands.
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			// Multiple selection comes last, making eight commands in all.
			yield return new CommandAddMultipleSelection();
		}

		#endregion
	}
}

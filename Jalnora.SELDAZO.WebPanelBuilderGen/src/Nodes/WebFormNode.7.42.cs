/*
 * Describes the WebForm root node of the designer tree and lets callers list the action nodes
 * beneath it. Attributes on the class give the node its definition and the tables of control,
 * method and variable roles, each role paired with the name in its Value. The class also declares
 * the generator and command interfaces it takes part in. The one method shown walks the node tree
 * depth first with an explicit stack, starting from the form itself, and yields each ActionNode as
 * it reaches it. Because the walk is an iterator, no work happens until a caller enumerates the
 * result, and each node's Children is read at that moment.
 */
using System;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Refactoring;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.WebPanel;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Proxies;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.UI.Framework.Composite;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using SELDAZO.Packages.Editors.UI.Managers;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Toolbox;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Prompt;
using Artech.Architecture.Common.Services;
using Artech.Common.Localization;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Prompt.Containers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Body;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Body.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Body.Grids;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes set the node definition (an icon from the Icons resource type, the internal
	// name hidden, CaptionProperties set to Title) and the role tables that follow. A role's Value
	// is not always the same as its RoleName: ContextualHelpControlsList maps to ControlsList and
	// SelectedByDefault to GridColumnSelectedByDefault, so renaming one string does not rename the
	// other. Three variable values contain an {InternalName} token. ActivityLogProperty and
	// ActivityLogProperties carry no Value at all. Several methods are marked CodingTimeOnly. Keep
	// these markers in mind when adding or renaming roles.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
					InternalNameVisible = false,
					CaptionProperties = "Title")]
	//Controls:
	[ControlDef(RoleName = "ButtonConfirmYes", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "I_ButtonConfirmYes")]
	[ControlDef(RoleName = "ButtonConfirmNo", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "I_ButtonConfirmNo")]
	[ControlDef(RoleName = "Section_CondConf_Dialog", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "Section_CondConf_Dialog")]
	[ControlDef(RoleName = "Section_CondConf_DialogInner", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "Section_CondConf_Dialog_Inner")]
	[ControlDef(RoleName = "TableConditionalConfirm", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "TableConditionalConfirm")]
	[ControlDef(RoleName = "ContextHelpUserControl", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "ContextHelpUserControl")]
	[ControlDef(RoleName = "LineSeparatorUserControl", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "LineSeparatorUserControl")]
	[ControlDef(RoleName = "PopOverUserControlName", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "PopOver_UC")]
	[ControlDef(RoleName = "PopOverSection", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "PopOver_Section")]
	[ControlDef(RoleName = "PopOverWebComponent", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "PopOver_WC")]
	[ControlDef(RoleName = "Table_LineSeparator_ContextHelp_Container", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef(RoleName = "Confirm_Hidden_ActionsTable", Type = ControlType_Enum.VariableName, VisibilityType = ControlVisibilityType_Enum.Local, Value = "Confirm_Hidden_ActionsTable")]

	//Methods:
	[MethodDef(RoleName = "Start", Type = MethodType_Enum.NodeNameMethod, VisibilityType = MethodVisibilityType_Enum.External, Value = "Start")]
	[MethodDef(RoleName = "PopOverClearComponent", Type = MethodType_Enum.NodeNameMethod, VisibilityType = MethodVisibilityType_Enum.External, Value = "PopOver_UC.ClearComponent",CodingTimeOnly = true)]
	[MethodDef(RoleName = "Refresh", Type = MethodType_Enum.NodeNameMethod, VisibilityType = MethodVisibilityType_Enum.External, Value = "Refresh")]
	[MethodDef(RoleName = "StartPage", Type = MethodType_Enum.Event, VisibilityType = MethodVisibilityType_Enum.Local, Value = "'U_StartPage'")]
	[MethodDef(RoleName = "RefreshPage", Type = MethodType_Enum.Event, VisibilityType = MethodVisibilityType_Enum.Local, Value = "'U_RefreshPage'")]
	[MethodDef(RoleName = "OpenPage", Type = MethodType_Enum.Event, VisibilityType = MethodVisibilityType_Enum.Local, Value = "'U_OpenPage'")]
	[MethodDef(RoleName = "UserWizardConfirm", Type = MethodType_Enum.Event, VisibilityType = MethodVisibilityType_Enum.Local, Value = "'U_WizardConfirm'",CodingTimeOnly = true)]
	[MethodDef(RoleName = "GlobalWizardConfirm", Type = MethodType_Enum.NodeNameMethod, Value = "GlobalEvents.SELDAZO_WizardConfirm",CodingTimeOnly = true)]
	[MethodDef(RoleName = "PopOverActivateComponent", Type = MethodType_Enum.NodeNameMethod, VisibilityType = MethodVisibilityType_Enum.External, Value = "PopOver_UC.ActivateComponent",CodingTimeOnly = true)]
	[MethodDef(RoleName = "ConfirmNo", Type = MethodType_Enum.NodeNameMethod, Value = "'ConfirmNo'",CodingTimeOnly = true)]
	[MethodDef(RoleName = "ConfirmYes", Type = MethodType_Enum.NodeNameMethod, Value = "'ConfirmYes'",CodingTimeOnly = true)]
	//Variable:
	[VariableDef(RoleName = "TrnContext", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "TrnContext")]
	[VariableDef(RoleName = "Message", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "Message")]
	[VariableDef(RoleName = "Window", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "Window")]
	[VariableDef(RoleName = "MultiRowCurrentIndex", Value = "MultiRowCurrentIndex")]
	[VariableDef(RoleName = "InCollection", Value = "InCollection")]
	[VariableDef(RoleName = "GridStateFilterValue", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "GridStateFilterValue")]
	[VariableDef(RoleName = "GridState", Value = "GridState")]
	[VariableDef(RoleName = "ServerDateVariable", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "ServerDateVariable")]
	[VariableDef(RoleName = "TrnContextAtt", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "TrnContextAtt")]
	[VariableDef(RoleName = "GridStateKey", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "GridStateKey")]
	[VariableDef(RoleName = "HttpRequest", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "HttpRequest")]
	[VariableDef(RoleName = "ConfirmationSubId", Value = "ConfirmationSubId")]
	[VariableDef(RoleName = "ConfirmationRequired", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "ConfirmationRequired")]
	[VariableDef(RoleName = "ActivityListItem", Value = "ActivityListItem")]
	[VariableDef(RoleName = "ActivityList", Value = "ActivityList")]
	[VariableDef(RoleName = "LineSeparatorControlsList", Value = "LineSeparatorControlsList")]
	[VariableDef(RoleName = "LineSeparatorControlsListItem", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "LineSeparatorControlsListItem")]
	[VariableDef(RoleName = "ContextualHelpControlsListItem", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "ControlsListItem")]
	[VariableDef(RoleName = "ConfirmMessage", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "ConfirmMessage")]
	[VariableDef(RoleName = "ContextualHelpControlsList", Value = "ControlsList")]
	[VariableDef(RoleName = "CurrentColumn", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "CurrentColumn")]
	[VariableDef(RoleName = "AttributeName", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "AttributeName")]
	[VariableDef(RoleName = "GridColumns", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "GridColumns")]
	[VariableDef(RoleName = "PopOverSelectedUrl", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "PopOverSelectedUrl")]
	[VariableDef(RoleName = "ColumnTitle", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "ColumnTitle")]
	[VariableDef(RoleName = "FoundColumn", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "FoundColumn")]
	[VariableDef(RoleName = "SELDAZOFilterValuesSDTItem", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef(RoleName = "MultipleFilterItem", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "MultipleFilterItem_{InternalName}")]
	[VariableDef(RoleName = "SELDAZOFilterValuesSDT", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef(RoleName = "SelectedByDefault", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "GridColumnSelectedByDefault")]
	[VariableDef(RoleName = "GridColumn", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "GridColumn")]
	[VariableDef(RoleName = "ServerNowVariable", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "ServerNowVariable")]
	[VariableDef(RoleName = "WizardItemInCollection", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "WizardItemInCollection")]
	[VariableDef(RoleName = "WizardMainSDT", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "WizardMainSDT")]
	[VariableDef(RoleName = "WizardData", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "WizardData")]
	[VariableDef(RoleName = "StepCompleted", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "WizardStepCompleted")]
	[VariableDef(RoleName = "PopOverControlsSDT", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "PopOverControls")]
	[VariableDef(RoleName = "PopOverControlsSDTItem", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "PopOverControlsItem")]
	[VariableDef(RoleName = "ActivityLogProperty")]
	[VariableDef(RoleName = "ActivityLogProperties")]
	[VariableDef(RoleName = "WizardItemIndex", VisibilityType = VariableVisibilityType_Enum.NoVariable, Value = "WizardItemIndex")]
	public partial class WebFormNode : BaseDesignerRootNode, IWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
		IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region IActionsCollection Members
		// Returns every ActionNode in the subtree rooted at this form as a lazy sequence, and the
		// form itself is included if it is one. Nested actions are found too, because an action's
		// own children are still pushed. Sibling order comes out reversed: for a form with
		// children A (holding action A1) and action B, in that order, the sequence is B then A1.
		// Each foreach over the result starts a fresh walk from this node.
		public IEnumerable<ActionNode> GetEnumerator()
		{
			// An explicit stack instead of recursion, so a deep tree uses heap space rather than
			// call stack and no nested iterators are built.
			Stack<BaseDesignerNode> aStack = new Stack<BaseDesignerNode>();
			// Seeding the stack with the form itself means the root is tested like any other node.
			aStack.Push(this);
			// The loop ends once every reached node has been popped; a tree with no actions yields
			// nothing.
			while (aStack.Count > 0)
			{
				// Popping takes the most recently pushed node, which is what makes the walk depth
				// first.
				BaseDesignerNode aLastNode = aStack.Pop();
				// This is only a type test. A matching node is yielded, and the walk still goes on
				// into that node's children below.
				if (aLastNode is ActionNode)
					yield return (ActionNode)aLastNode;
				// A node whose Children is null is treated as a leaf instead of throwing.
				if (aLastNode.Children != null)
				{
					// Children are pushed in collection order, so the last child is popped first,
					// which reverses sibling order in the output. Children are read only when
					// their parent is popped, so changes made to a subtree between MoveNext calls
					// are seen if that parent has not yet been reached.
					foreach (BaseDesignerNode aNode in aLastNode.Children)
						aStack.Push(aNode);
				}
			}
		}

		#endregion
	}
}

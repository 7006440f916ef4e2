/*
 * Declares part of the root designer node for a web form and gives it two members. The attributes
 * stacked on the class pair each control, method and variable name with a kind or visibility and a
 * second name string. GetEnumerator walks the node tree from this node with an explicit stack and
 * lazily yields every ActionNode it finds at any depth. GetCommands lazily yields a fixed list of
 * eight command objects, creating new instances each time it is enumerated.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Language.Definition.Properties;
using Artech.Architecture.UI.Framework.Actions;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.UDNForm;
using Artech.Architecture.UI.Framework.UDNGrid;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizards;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizards.Manager;
using Jalnora.SELDAZO.WebPanelBuilderGen.WrapperNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WrapperNodes.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.WrapperNodes.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.WrapperNodes.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list is declarative metadata only, and nothing in the shown bodies reads it.
	// Several variable names contain a braced InternalName token, and some entries pass an extra
	// false argument. The class's own members do not depend on either.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "TableConditionalConfirm")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Programming, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Programming, "PopOver_UC.ActivateComponent")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "PopOver_Section")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "PopOver_WC")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "PopOver_UC")]
	[MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Normal, "GridState")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Normal, "ControlsList")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Normal, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Normal, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Normal, "ActivityListItem")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Normal, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Normal, "InCollection")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Normal, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}")]
	[MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Programming, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Programming, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
	public partial class WebFormNode : BaseDesignerRootNode, 
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, 
        IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		

    }

	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, 
        IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {

        /// <summary>
        /// Returns a lazy pre-order depth-first walk that starts at this node and continues through
        /// all descendants, yielding only those that are ActionNode instances. Because this is an
        /// iterator, the tree is read only as the caller advances, and each node's Children is read
        /// when that node is reached. For a root with children A and B, where B has child C, the
        /// visit order is root, B, C, A.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ActionNode> GetEnumerator()
        {
            // Holds nodes that have been discovered but not yet visited. Using an explicit stack
            // instead of recursion keeps deep trees from growing the call stack.
            System.Collections.Generic.Stack<BaseDesignerNode> stack = new System.Collections.Generic.Stack<BaseDesignerNode>();
            BaseDesignerNode next = null;
            // The walk begins at this node itself, so the root is tested as an ActionNode as well.
            next = this;
            do
            {
                // Only ActionNode instances are yielded, but any node type still has its children
                // explored below. An ActionNode's own descendants are therefore reached too.
                if (next is ActionNode)
                {
                    // Execution pauses here until the caller asks for the next element, and the
                    // walk resumes from this point.
                    yield return (ActionNode)next;
                }
                // A node with null Children is treated as a leaf and adds nothing to the stack.
                if (next.Children != null)
                {
                    // Children are pushed in collection order, so the last child is popped first.
                    // As a result, siblings are visited in reverse order, each with its whole
                    // subtree finished before the next sibling is taken.
                    foreach (BaseDesignerNode node in next.Children)
                    {
                        stack.Push(node);
                    }
                }
                // Chooses the next node to visit. The most recently pushed node comes next, which
                // is what makes the walk depth-first.
                if (stack.Count > 0)
                {
                    next = stack.Pop();
                }
                else
                {
                    // With the stack empty, every reachable node has been visited. The null value
                    // ends the do-while loop, and with it the enumeration.
                    next = null;
                }
            } while (next != null);
        }

        #region IGetCommands Members

        /// <summary>
        /// Supplies the commands offered for this node, in the fixed order below. Each enumeration
        /// creates new command objects, so a caller that enumerates twice gets distinct instances
        /// and no state carries over between calls.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The first three commands are grid commands, one each for transaction, data provider
            // and SDT sources, in that order.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            // The next three are attribute commands over the same three sources, in the same
            // order.
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            // The last two commands take no source kind.
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        #endregion

    }
}

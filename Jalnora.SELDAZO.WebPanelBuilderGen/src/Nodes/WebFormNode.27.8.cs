/*
 * Describes a web form as the root node of a designer tree. The class attributes declare the
 * controls, variables and methods (events) tied to the node. The class body lets callers find
 * every action node anywhere beneath the form and lists the commands offered on it. Both members
 * are lazy iterators, so nothing is built or walked until a caller enumerates them, and each
 * enumeration starts again from scratch.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Definitions;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.Definitions;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.CoreObject;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Forms.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.System;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZOControls;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every one of the twelve ControlDef attributes uses ControlType_Enum.None, private visibility
    // and true as the last argument, and several map a key to a different control name
    // (PopOverUserControlName to PopOver_UC, ButtonConfirmYes to I_ButtonConfirmYes). The
    // PopOverActivateComponent and PopOverClearComponent MethodDefs below refer to PopOver_UC by
    // that literal text, so renaming the control here means changing those strings too. Some
    // VariableDef names contain {InternalName}, and the last two VariableDefs give only a key.
    [ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Message", VariableVisibilityType_Enum.Controlled, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Controlled, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Controlled, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Controlled, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Controlled, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Controlled, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Controlled, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Controlled, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Controlled, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Controlled, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Controlled, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Controlled, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Controlled, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Controlled, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Controlled, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Controlled, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Controlled, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Controlled, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Controlled, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Controlled, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Controlled, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Controlled, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Controlled, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Controlled, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Controlled, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Controlled, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Controlled, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Controlled, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Controlled, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Controlled, "PopOverControlsItem", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Controlled, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicIfWebPanel, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicIfWebPanel, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicIfWebPanel, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Common, MethodVisibilityType_Enum.PrivateIfWebPanel, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Common, MethodVisibilityType_Enum.PrivateIfWebPanel, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicIfWebPanel, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Common, MethodVisibilityType_Enum.PrivateIfWebPanel, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Common, MethodVisibilityType_Enum.PrivateIfWebPanel, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Common, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Common, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Common, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        /// <summary>
        /// Get all actions (depth search, not only immediate children).
        /// </summary>
        public IEnumerable<ActionNode> Actions
        {
            // Walks the tree depth first with an explicit stack rather than recursion, so a deep
            // tree cannot overflow the call stack. Because the getter uses yield, nodes are read
            // only as the caller advances, and changes made to Children during enumeration can
            // change what is returned.
            get
            {
                // Holds the nodes found but not yet visited. The walk ends when the stack is
                // empty.
                Stack<BaseDesignerNode> parsedNodes = new Stack<BaseDesignerNode>();
                BaseDesignerNode actualNode, tmp;

                // Starts the walk at this form node, so the root is also tested as a possible
                // action.
                tmp = this;
                parsedNodes.Push(tmp);

                // The loop has no other exit: it stops only through the break taken when no node
                // is left to visit.
                while (true)
                {
                    if (parsedNodes.Count > 0)
                        actualNode = parsedNodes.Pop();
                    else
                        break;

                    // Stays on the same path after a match, and the node's children are still
                    // pushed below, so an action nested under another action is also returned.
                    if (actualNode is ActionNode)
                    {
                        // The as cast cannot give null here because the type test on the line
                        // above has already passed.
                        yield return actualNode as ActionNode;
                    }

                    // A node whose Children is null is treated as a leaf, and the walk moves on
                    // without an error.
                    if (actualNode.Children != null)
                    {
                        // The walk assumes a tree: a node reachable through two parents would be
                        // visited once for each path, and nothing here tracks visited nodes.
                        foreach (BaseDesignerNode node in actualNode.Children)
                        {
                            // Children are pushed in order and popped in reverse, so the last
                            // child is explored first. Example: the root has children A then B,
                            // and A holds action A1. The stack becomes [A, B], B pops first, then
                            // A, then A1, so any actions under B come before A1.
                            parsedNodes.Push(node);
                        }
                    }
                }
            }
        }
        // Explicit interface implementation, so it can be called only through an IGetCommands
        // reference. It is an iterator: each enumeration creates new command instances, and the
        // yield order below is the order the caller receives them.
        IEnumerator<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
        {
            // One variable is reused for every step, but each step assigns a newly created
            // command, so no two yields return the same object.
            IBaseDesignerNodeCommand newCommand;

            //Tables.
            newCommand = new CommandAddGridFromTransaction();

            // First of three grid commands, which differ only in the source: a transaction, then a
            // data provider, then an SDT.
            yield return newCommand;

            // Second grid source, the data provider.
            newCommand = new CommandAddGridFromDataProvider();

            yield return newCommand;

            // Third grid source, the SDT, which ends the grid group.
            newCommand = new CommandAddGridFromSDT();

            yield return newCommand;

            //Attributes.
            newCommand = new CommandAddAttributesFromTransaction();

            // The attribute group repeats the grid group's source order: transaction, data
            // provider, SDT.
            yield return newCommand;

            // Attribute command from a data provider, in the same position as its grid
            // counterpart.
            newCommand = new CommandAddAttributesFromDataProvider();

            yield return newCommand;

            // Attribute command from an SDT, which closes the attribute group.
            newCommand = new CommandAddAttributesFromSDT();

            yield return newCommand;
            
            //SDT
            newCommand = new CommandAddSDT();

            // Seventh command. It stands alone and has no transaction or data provider
            // counterpart.
            yield return newCommand;

            //Multiple selection
            newCommand = new CommandAddMultipleSelection();

            // Eighth and last command. Enumeration ends after it, so a caller always receives
            // exactly eight commands in this fixed order.
            yield return newCommand;
        }
    }
}

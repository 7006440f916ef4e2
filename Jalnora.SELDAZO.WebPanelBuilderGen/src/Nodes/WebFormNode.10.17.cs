/*
 * Declares through attributes the controls, variables and methods that a web form node contributes
 * to generation, and gives the partial WebFormNode class two more members. The first member walks
 * the node tree and collects its action nodes. The second lists the designer commands offered on
 * the form. The two members share no state: the walk reads only the live Children collections, and
 * the command list builds new command objects on each enumeration.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Represents the web form
    /// </summary>
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [ControlDef("ButtonConfirmYes", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]

    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.RecursiveInternal, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.RecursiveInternal, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.RecursiveInternal, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.RecursiveInternal, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.RecursiveInternal, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.RecursiveInternal, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.RecursiveInternal, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.RecursiveInternal, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]


    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.System, MethodVisibilityType_Enum.RecursiveExternal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.System, MethodVisibilityType_Enum.RecursiveExternal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
    [MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.RecursiveExternal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.RecursiveExternal, "Refresh", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
                                                      IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns every ActionNode reachable from this form through Children, including the form
        // itself if it is one. It uses a depth-first walk with an explicit stack instead of
        // recursion, so deep nesting does not add call frames. Being an iterator, it does no work
        // until enumerated and runs again on each enumeration, so it reflects the tree as it is at
        // that moment.
        private IEnumerable<ActionNode> GetAllActionNodes()
        {
            // The stack holds the nodes still to visit. A node is pushed when its parent is
            // visited and popped before its own children are pushed, which makes this a pre-order
            // walk.
            Stack<BaseDesignerNode> pending = new Stack<BaseDesignerNode>();
            // Seeding with the form itself means the root is checked and its children are queued
            // on the first pass, just like any other node.
            pending.Push(this);
            // The loop ends once the stack is empty, which happens after the last leaf has been
            // popped and has pushed no children.
            while (pending.Count > 0)
            {
                // Pop takes the most recently pushed node, so the walk goes deep into one branch
                // before returning to its siblings.
                BaseDesignerNode current = pending.Pop();
                // A type test keeps only action nodes. Nodes of other types are still expanded
                // below, so actions nested inside non-action containers are found too.
                if (current is ActionNode)
                {
                    // The node is yielded before its children are pushed, so the caller gets a
                    // parent action before any actions nested under it.
                    yield return (ActionNode)current;
                }
                // Children may be null for leaf nodes. Such nodes are skipped rather than
                // enumerated, which avoids a null reference during the walk.
                if (current.Children != null)
                {
                    // Children are pushed in list order. Because the stack pops them in reverse,
                    // siblings are visited last-to-first. For children A, B and C, C and its
                    // subtree come out before B, and B before A.
                    foreach (BaseDesignerNode child in current.Children)
                    {
                        // Only the reference is pushed. The child is inspected when it is popped,
                        // so a large tree is expanded one node at a time as the caller enumerates.
                        pending.Push(child);
                    }
                }
            }
        }

        #region IGetCommands Members

        // Explicit implementation of IGetCommands, so these commands are reachable only through an
        // IGetCommands reference and not as a public method of WebFormNode. Each enumeration
        // creates eight new command instances in a fixed order.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands(int mode)
        {
            // The grid commands come first, one for each data source: a transaction, then a data
            // provider (next line), then an SDT.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            // The attribute commands follow the same three-source order as the grid commands
            // above: transaction, then data provider, then SDT.
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            // After the source-based commands, the list offers adding an SDT directly.
            yield return new CommandAddSDT();
            // Multiple selection is the last command yielded, so it appears after every grid,
            // attribute and SDT command.
            yield return new CommandAddMultipleSelection();
        }
        #endregion
    }
}

/*
 * Declares, through attributes on WebFormNode, the named controls, methods and variables tied to
 * the WebForm designer node, and adds two lazy helpers. One walks the node's subtree depth-first
 * and yields every ActionNode it finds. The other yields a fixed sequence of eight add-commands
 * for grids, attributes, SDTs and multiple selection. Both helpers are iterators: no work happens
 * and no objects are built until a caller enumerates them, and each new enumeration starts over.
 */
#region Usings

using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Controls.StyleGuide;
using LanviRa.Resources;
using Jalnora.Architecture.UI.Framework.Evt;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.Common.Advisor;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Windows.Forms;
using Jalnora.Common.Controls.Menu;
using Jalnora.Common.Controls.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Confirmations.ObjectDesigner;
using LanviRa.WinFormsUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Handlers.ObjectDesigner.Nodes.RuleNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Upgrades;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

#endregion
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region ControlDef and VariableDef Attributes

    // Each ControlDef pairs a logical name with a ControlType_Enum kind, a visibility and a second
    // name string, and the logical name and that string can differ. For example, "PopOverSection"
    // maps to "PopOver_Section" and "PopOverUserControlName" maps to "PopOver_UC". MethodDef and
    // VariableDef follow the same pattern with their own enums. A few VariableDef entries below
    // carry an "{InternalName}" token in their name string, and the two ActivityLog entries pass
    // only a name. The final boolean differs between entries, so it must be checked per entry and
    // not assumed.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "I_ButtonConfirmNo", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "TableConditionalConfirm", true)]

    // methods
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]


    [MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]

    // popover methods
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]

    // Global Wizard
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "PopOver_UC", true)]
    [NodeDefinition("WebForm", demo: false, imageContainerType: typeof(LanviRa.Resources.Icons), imageContainerFullTypeName: "LanviRa.Resources.Icons, WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Group, ControlVisibilityType_Enum.InternalUse, "PopOver_WC", true)]


    // rest
    [VariableDef("Message", VariableVisibilityType_Enum.InternalUse, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.InternalUse, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.InternalUse, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InternalUse, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InternalUse, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InternalUse, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InternalUse, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.InternalUse, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InternalUse, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InternalUse, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InternalUse, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.InternalUse, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InternalUse, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.InternalUse, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.InternalUse, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InternalUse, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.InternalUse, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.InternalUse, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.InternalUse, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.InternalUse, "GridColumn", true)]

    [MethodDef("Start", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "Refresh", false)]

    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InternalUse, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InternalUse, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InternalUse, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.InternalUse, "FoundColumn", true)]

    [VariableDef("StepCompleted", VariableVisibilityType_Enum.InternalUse, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.InternalUse, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InternalUse, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InternalUse, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InternalUse, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InternalUse, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InternalUse, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InternalUse, "PopOverSelectedUrl", true)]
    // variable for activity log
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    #endregion
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Internal Methods

        // Yields every ActionNode in this node's subtree, in depth-first pre-order, without
        // recursion, so deep trees cannot overflow the call stack. Because it is an iterator, the
        // tree is read as the caller advances. Changing children during enumeration affects only
        // the nodes not yet popped. Descendants of an ActionNode are also visited, so nested
        // actions are returned too.
        internal IEnumerable<ActionNode> AllActions()
        {
            // An explicit stack of nodes still to visit; it starts holding only this node and
            // empties once the whole subtree has been visited.
            Stack<BaseDesignerNode> remainingNodes = new Stack<BaseDesignerNode>();
            // The root itself is pushed first, so it is tested like any other node and would be
            // yielded if it were an ActionNode.
            remainingNodes.Push(this);
            // No visited set is kept. A node reachable through two parents is yielded once for
            // each path, and the loop ends only because each pop removes one node and the children
            // pushed are finite in an acyclic tree.
            while (remainingNodes.Count > 0)
            {
                // Popping takes the most recently pushed node, which gives depth-first order. For
                // a root with children [A, B] where A has child A1, the order is: pop root and
                // push A then B, then pop B, then pop A and push A1, then pop A1. The visit order
                // is therefore root, B, A, A1.
                BaseDesignerNode currentNode = remainingNodes.Pop();
                // Type test only; nodes of other types are not yielded but are still expanded
                // below.
                if (currentNode is ActionNode)
                    yield return (ActionNode)currentNode;
                // A null Children collection is treated as a leaf and skipped rather than
                // enumerated.
                if (currentNode.Children != null)
                {
                    // Children are pushed in collection order, so they are popped in reverse.
                    // Siblings therefore come out last-to-first, as B before A in the example
                    // above.
                    foreach (BaseDesignerNode node in currentNode.Children)
                        remainingNodes.Push(node);
                }
            }
        }

        #endregion

        #region NodeCommands

        // Lazily yields the commands this node contributes, in a fixed order. Each enumeration
        // constructs new command instances, so two enumerations never share command objects.
        private IEnumerable<IBaseDesignerNodeCommand> NodeCommands()
        {
            // The three grid-adding commands come first, one each for a transaction, a data
            // provider and an SDT source.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            // The attribute-adding commands follow the same transaction, data provider, SDT order
            // as the grid commands above.
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            // Adding an SDT and adding multiple selection close the sequence. Any new command
            // inserted here shifts the position of everything after it for callers that depend on
            // order.
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        #endregion
    }
}

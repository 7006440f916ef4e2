/*
 * Defines the designer root node for a web form. Its class attributes declare the node's type
 * registration and the variables, methods and controls it contributes. The `Children` property
 * flattens the node tree into the action nodes it contains. It walks the tree depth-first with an
 * explicit stack and does not descend below any action node it finds. `GetCommands` returns a
 * fixed set of commands for adding grids, attributes, SDTs and multiple selection. Both members
 * are lazy iterators, so nothing runs until a caller enumerates them, and each enumeration starts
 * over from the beginning.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using System.Collections.Generic;
    using LanviRa.Resources;

    // The caption comes from the Title property, and the internal name is marked not visible.
    // Several declarations map a key to a different generated name, for example
    // ContextualHelpControlsList to ControlsList and SelectedByDefault to
    // GridColumnSelectedByDefault. Three variable names carry an {InternalName} placeholder, while
    // the rest are fixed strings. The last two VariableDef entries pass only a name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
    // Global variables
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Class, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Class, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
    // Methods
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Class, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Class, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Class, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Class, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Class, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    // Controls
    [ControlDef("PopOverUserControlName", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Hides the base Children with a view limited to ActionNode descendants. Code holding a
        // WebFormNode-typed reference gets this sequence, while code going through a
        // BaseDesignerNode reference still gets the base collection. An action node nested under
        // another action node is never returned, because descent stops at the first action node on
        // each path.
        public new IEnumerable<ActionNode> Children
        {
            get
            {
                // An explicit stack keeps the traversal depth from consuming call-stack frames,
                // however deeply nodes are nested.
                Stack<BaseDesignerNode> stackNodes = new Stack<BaseDesignerNode>();

                // The root itself is the first node examined. If it were an ActionNode, it would
                // be the only result, since its children would never be pushed.
                stackNodes.Push(this);

                while (stackNodes.Count > 0)
                {
                    // Pops in LIFO order, and children are pushed in list order, so the last child
                    // is visited first. For children A, B, C the walk handles C and its whole
                    // subtree, then B, then A. Results at each level therefore come out in reverse
                    // of list order.
                    BaseDesignerNode node = stackNodes.Pop();

                    if (node is ActionNode)
                    {
                        ActionNode actionNode = (ActionNode)node;

                        // The iterator suspends here, keeping the pending stack for the next
                        // MoveNext, so results are produced one at a time. Children of a node are
                        // read only when that node is popped. The action node's own children are
                        // deliberately left unpushed.
                        yield return actionNode;
                    }
                    else
                    {
                        // Here node is typed BaseDesignerNode, so node.Children binds to the base
                        // property, not to this hiding property. That is why reading it on the
                        // root does not re-enter this iterator. A null collection is treated as a
                        // leaf.
                        if (node.Children != null)
                        {
                            foreach (BaseDesignerNode child in node.Children)
                            {
                                // Each non-action child joins the stack, and an action child is
                                // pushed too. It is yielded when popped rather than being checked
                                // here.
                                stackNodes.Push(child);
                            }
                        }
                    }
                }
            }
        }

        // The order of the yields is the order callers receive the commands. Each enumeration
        // constructs new command instances, so two enumerations return distinct objects.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The first three commands add a grid sourced from a transaction, a data provider or
            // an SDT. The next three add attributes from the same three sources, in the same
            // order.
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

/*
 * Declares the designer root node for a web form and lists what it adds to the generated object.
 * The attributes register it as a "WebForm" node and declare the variables, methods and controls
 * it contributes. The class implements a set of generator and designer interfaces from the
 * ObjectDesigner, PopOver and LanviRa namespaces. The Actions property walks this node's subtree
 * with an explicit stack. It lazily yields each ActionNode it reaches and does not look below an
 * action.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers.Structure;
using LanviRa;
using Jalnora.SELDAZO.Common.Model;
using SELDAZO.Packages.Editors.UI.ControlHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The node has the caption "Title", its internal name is hidden, and it uses an icon from
    // LanviRa.Resources.Icons. Each VariableDef, MethodDef and ControlDef pairs a key with a
    // generated name and a visibility scope. A few variable names embed the {InternalName} token
    // rather than a fixed name. Method names in quotes, such as 'U_OpenPage', are user events,
    // while unquoted ones, such as Start and Refresh, are built-in events.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), 
        InternalNameVisible = false, 
        CaptionProperties = "Title")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Global, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Global, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Global, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Global, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Global, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Global, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Global, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Global, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Local, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
    [MethodDef("Refresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "Start", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardConfirm", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "I_ButtonConfirmNo", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "TableConditionalConfirm", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Panel, ControlVisibilityType_Enum.Local, "PopOver_WC", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Event, "PopOver_UC.ClearComponent", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
        IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        // Enumerates every ActionNode under this form at the moment it is enumerated. Because it
        // is an iterator, nothing is walked until a caller enumerates it, and each new enumeration
        // starts a fresh walk from this node. Actions nested inside another ActionNode are never
        // returned, because the walk stops descending at the first action on each path.
        public IEnumerable<ActionNode> Actions
        {
            get
            {
                // An explicit stack replaces recursion, so a deep designer tree does not consume
                // call-stack frames. It starts holding only this root node.
                Stack<BaseDesignerNode> stackTree = new Stack<BaseDesignerNode>();
                stackTree.Push(this);
                // The loop runs until the stack is empty and then breaks. This ends the iterator,
                // so an empty subtree yields nothing.
                while (true)
                {
                    if (stackTree.Count > 0)
                    {
                        BaseDesignerNode objNode = stackTree.Pop();
                        // An action node is yielded and its children are not pushed. This is what
                        // keeps nested actions out of the result.
                        if (objNode is ActionNode)
                        {
                            ActionNode objActionNode = (ActionNode)objNode;
                            // Execution pauses here until the caller requests the next element. If
                            // the caller stops early, the rest of the tree is never visited.
                            yield return objActionNode;
                        }
                        else
                        {
                            // Any node that is not an ActionNode is expanded. Containers are
                            // searched, and other leaf controls simply contribute nothing.
                            BaseDesignerCollection<BaseDesignerNode> children = objNode.Children;
                            // A node whose Children is null is treated as a leaf and skipped
                            // without error.
                            if (children != null)
                            {
                                // Children are pushed in collection order, so they pop in reverse,
                                // and results come out last-sibling-first. For example, suppose
                                // the root holds [A, P], where A is an action and P holds actions
                                // [B, C]. The root pushes A and then P. Popping P pushes B and
                                // then C. The yields are then C, B, A.
                                foreach (BaseDesignerNode ChildNode in children)
                                {
                                    stackTree.Push(ChildNode);
                                }
                            }
                        }
                    }
                    else
                        break;
                }
            }
        }
    }
}

/*
 * Defines the designer root node for a web form. The class carries attribute metadata that lists
 * variables, methods and controls by key and name, and it implements a set of generator and
 * command interfaces. The members here supply two fixed popover CSS class names and hand out a
 * fixed sequence of eight add-content commands. They also walk the node tree depth first to
 * collect every ActionNode under the form. None of these members keep state of their own; each
 * reads only constants or the current Children of the tree.
 */
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Controls.DockedManager;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Data;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Collections;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, MethodDef and ControlDef attribute pairs a key (first argument) with a
    // name string (third argument) and a type or visibility enum, and ends with a boolean flag
    // that differs between entries. Two VariableDef entries pass only the key. Some names embed an
    // {InternalName} token instead of a fixed name, and some keys differ from their names, for
    // example ContextualHelpControlsList maps to ControlsList. The NodeDefinition attribute names
    // the node WebForm, points at the WebPanel entry of the Icons resource type, hides the
    // internal name and uses Title as the caption property.
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.OnlyClassDefinition,
                 "TrnContextAtt", false)]							  //@TRNCONTEXT@

    [VariableDef("GridStateKey", VariableVisibilityType_Enum.OnlyClassDefinition, "GridStateKey", true)]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.OnlyClassDefinition,
                 "TrnContext", false)]

    [VariableDef("Window", VariableVisibilityType_Enum.OnlyClassDefinition,
                 "Window", false)]

    [VariableDef("Message", VariableVisibilityType_Enum.OnlyClassDefinition,
                 "Message", false)]
    
    [VariableDef("GridState", VariableVisibilityType_Enum.Full,
                 "GridState", true)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.OnlyClassDefinition,
        "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.OnlyClassDefinition,
                     "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.OnlyClassDefinition,
                        "ServerNowVariable", true)]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.OnlyClassDefinition,	//@VAR_GRIDSTATEFILTERVALUE@
                 "GridStateFilterValue", true)]

    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.OnlyClassDefinition,
                        "ServerDateVariable", true)]
    
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.OnlyClassDefinition,	"ConfirmMessage", true)]    //@VAR_CONFIRMMSG@    
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Full, "ControlsList", true)]    
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Full, "ConfirmationSubId", true)] //@VAR_CONFIRMSUBID@
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Full,				"ActivityList", true)]   //@VAR_ACTIVITYLIST@
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Full,			"ActivityListItem", true)]    //@VAR_ACTIVITYLISTITEM@
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.OnlyClassDefinition, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Full,		"MultiRowCurrentIndex", true)]   //@VAR_MULTIROWCURIDX@
    [VariableDef("InCollection", VariableVisibilityType_Enum.Full,				"InCollection", true)]   //@VAR_INCOLLECTION@
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.OnlyClassDefinition, "HttpRequest", false)]  //@VAR_HTTPREQUEST@
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Full, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.OnlyClassDefinition, "LineSeparatorControlsListItem", true)]

    //Filtering and SDTs
    [VariableDef("GridColumn", VariableVisibilityType_Enum.OnlyClassDefinition, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.OnlyClassDefinition, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.OnlyClassDefinition,	"GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.OnlyClassDefinition,	"AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.OnlyClassDefinition, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.OnlyClassDefinition, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.DoNotGenerateEvent, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.OpenForm, MethodVisibilityType_Enum.AlwaysUserEvent, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.DoNotGenerateEvent, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.OnlyClassDefinition,		"MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.OnlyClassDefinition,		"ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")] //@VAR_ACTIVITYLOGPROPERTIES@
    [VariableDef("ActivityLogProperty")] //@VAR_ACTIVITYLOGPROPERTY@   
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.OnlyClassDefinition, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.OnlyClassDefinition, "WizardMainSDT", true)]   
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.OnlyClassDefinition,  "WizardItemInCollection", true)]   

    #region Popover variables

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.OnlyClassDefinition,	"PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.OnlyClassDefinition,	"GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.OnlyClassDefinition,	"CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.OnlyClassDefinition,	"FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.OnlyClassDefinition, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.OnlyClassDefinition, "PopOverSelectedUrl", true)]

    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.DoNotGenerateEvent, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyEventDefinition, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.OpenForm, MethodVisibilityType_Enum.AlwaysUserEvent, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.DoNotGenerateEvent, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "Confirm_Hidden_ActionsTable", true)]

    #endregion


    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "Section_CondConf_Dialog_Inner", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false,
                    CaptionProperties = "Title")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Full , ControlVisibilityType_Enum.Full, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Full, ControlVisibilityType_Enum.Full, "PopOver_UC", true)]

    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyEventDefinition, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.OpenForm, MethodVisibilityType_Enum.AlwaysUserEvent, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.OpenForm, MethodVisibilityType_Enum.AlwaysUserEvent, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyEventDefinition, "'ConfirmNo'", true)]

    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
				               IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
				               INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region IPopOverGenerator
        // Part of IPopOverGenerator. The popover CSS class is a constant, so every call returns
        // the same string and no per-node setting affects it.
        public string PopOverCSS
        {
            get
            {
                return "SELDAZOPopOver";
            }
        }

        // Companion constant for the popover table class. Like PopOverCSS it ignores node state,
        // so changing it changes the class for every web form node.
        public string PopOverTableCSS
        {
            get
            {
                return "SELDAZOTable";
            }
        }
        #endregion

        #region IGetCommands Members
        // Explicit interface implementation, so callers reach it only through an IGetCommands
        // reference. The iterator creates fresh command objects each time it is enumerated, in the
        // order listed: three grid commands (transaction, data provider, SDT), then three
        // attribute commands from the same three sources, then SDT and multiple selection. A
        // caller that enumerates twice gets two sets of distinct instances.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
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
        #endregion

        #region Actions

        // Collects ActionNode instances from the whole subtree rooted at this form. It uses an
        // explicit stack instead of recursion, so a deep tree cannot overflow the call stack.
        // Being an iterator, it does no work until enumerated and then walks the tree lazily, so
        // each step sees Children as they stand at that moment.
        private IEnumerable<ActionNode> GetActionsInEventsChildren()
        {
            Stack<BaseDesignerNode> stack = new Stack<BaseDesignerNode>();
            WebFormNode root = this;

            // Seeding the stack with the form itself makes it the first node examined; its direct
            // children form the next layer.
            stack.Push(root);

            // Each pass pops one node and pushes all its children, so the loop ends once every
            // node reachable through Children has been visited. The walk assumes Children form a
            // tree: a node listed under two parents is yielded twice, and a cycle would keep the
            // stack from ever emptying.
            while (stack.Count > 0)
            {
                BaseDesignerNode current = stack.Pop();

                // The as cast gives null for any node that is not an ActionNode. Such nodes are
                // passed over without an exception, but their children are still explored.
                ActionNode actionNode = current as ActionNode;
                if (actionNode != null)
                {
                    yield return actionNode;
                }

                // Children may be null on leaf nodes; without this check the foreach would throw a
                // NullReferenceException.
                if (current.Children != null)
                {
                    foreach (BaseDesignerNode child in current.Children)
                    {
                        // Children are pushed in list order and popped last first, so siblings
                        // come out in reverse. For children A, B and C, the walk visits C and all
                        // of C's descendants, then B's, then A's. A caller that needs list order
                        // must reorder the result.
                        stack.Push(child);
                    }
                }
            }
        }

        #endregion
    }
}

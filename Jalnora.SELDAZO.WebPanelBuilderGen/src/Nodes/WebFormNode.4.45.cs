/*
 * Describes the root node of a web panel design. The stacked class attributes list the controls,
 * methods and variables this node adds to the generated panel. The Actions property walks the
 * whole node tree and returns every ActionNode found beneath the form. GetCommands hands the
 * designer a fixed list of eight commands for adding grids, attributes, SDTs and multiple
 * selection. Both members are iterators, so no work happens until a caller enumerates them, and
 * each new enumeration starts over.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.Genexus.Common;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.WebPanelBuilderGen.ControlFactories;
    using Jalnora.SELDAZO.WebPanelBuilderGen.ControlParsers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using System.Collections.Generic;
    using LanviRa.Resources;
    using LanviRa.Utils;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.Component;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common.Properties;
    using System;
    using Jalnora.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.Common.Helpers.HtmlWidget;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Context;

    // Each ControlDef, MethodDef and VariableDef gives an internal key, a kind or visibility, and
    // the name used in the generated object. Some method names are written in single quotes, as
    // GeneXus writes user-defined event names. A few variable names contain an {InternalName}
    // token, unlike the rest. The two VariableDef entries for ActivityLogProperties and
    // ActivityLogProperty pass only the key, so they take the attribute's defaults for everything
    // else. Order among the attributes carries no meaning here, since the ControlDef entries are
    // interleaved with NodeDefinition and the others.
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), 
        InternalNameVisible = false, CaptionProperties = new string[] { "Title" })]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PopOver, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PopOver, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PopOver, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PopOver, "Start", false)]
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
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
        ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Does not cache its result. Each foreach over this property walks the current tree again,
        // so nodes added or removed between enumerations show up in the next one. Because the walk
        // advances only as the caller pulls items, changing the tree during a single enumeration
        // can change what the rest of that enumeration returns.
        public IEnumerable<ActionNode> Actions
        {
            get
            {
                // Uses an explicit stack instead of recursion, so a deeply nested form cannot
                // overflow the call stack. The walk starts from the form node itself.
                Stack<BaseDesignerNode> toExplore = new Stack<BaseDesignerNode>();
                toExplore.Push(this);

                // Ends once every reachable node has been popped. Each node is visited once for
                // each time it appears as a child.
                while (toExplore.Count > 0)
                {
                    BaseDesignerNode node = toExplore.Pop();
                    // Matching nodes are yielded, but the walk still continues into their
                    // children. An ActionNode nested inside another ActionNode is therefore
                    // returned as well.
                    if (node is ActionNode)
                        yield return (ActionNode)node;

                    // A node whose Children is null is treated as a leaf and simply skipped. No
                    // exception is raised for it.
                    if (node.Children != null)
                    {
                        foreach (BaseDesignerNode child in node.Children)
                        {
                            // Children are pushed in list order, so they are popped in reverse.
                            // For a form with children A then B, the whole subtree of B is yielded
                            // before A. This makes the result a depth-first, pre-order sequence
                            // that runs right to left, not document order.
                            toExplore.Push(child);
                        }
                    }
                }
            }
        }

        // Offers the context commands for this node. Each call builds new command instances, so
        // callers never share command state between two requests.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The yield order is the order the commands are offered: grid commands first, then
            // attribute commands (transaction, data provider, SDT), then SDT and
            // multiple-selection.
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

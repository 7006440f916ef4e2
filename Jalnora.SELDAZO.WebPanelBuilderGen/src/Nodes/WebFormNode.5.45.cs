/*
 * Declares through attributes the controls, events, user methods and variables of the generated
 * web panel form, and registers the class as the "WebForm" root designer node whose caption comes
 * from its Title property. Two lazy iterators follow, and neither touches the other's data.
 * GetActionNodes walks the designer node tree under this root and yields each action node it
 * meets. GetCommands yields the fixed set of designer commands the node offers. Because both use
 * yield return, no work is done until a caller enumerates them, and each enumeration starts over.
 */
using System.Collections;
using System.Collections.Generic;

using Artech.Core.FileHandling;
using Artech.Core.FileSystem;
using Artech.Common.Helpers.Structures;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.XmlDeserializer;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.CodeElements;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Core.Common.Interaction.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Windows.Forms;
using LanviRa.Resources;
using Artech.Common.Helpers.Conditions;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using LanviRa.Utils.BrowserCompatibilityService;
using Jalnora.SELDAZO.WebPanelBuilderGen.Items;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutStructure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Menu;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Code Parsing Attributes
    #region Controls
    // Each ControlDef pairs a designer-side name with a control type, a visibility and a second
    // string; all twelve here use GENEXUS_PROPERTY and PROTECTED. The second string often differs
    // from the first, as "PopOverUserControlName" maps to "PopOver_UC", and the MethodDef entries
    // below refer to that second form ("PopOver_UC.ClearComponent"). Renaming a second string
    // therefore means updating every MethodDef string that embeds it.
    [ControlDef("PopOverUserControlName", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "PopOver_Section")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "PopOver_WC")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "LineSeparatorUserControl")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "Confirm_Hidden_ActionsTable")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "TableConditionalConfirm")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "Section_CondConf_Dialog")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "Section_CondConf_Dialog_Inner")]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "I_ButtonConfirmYes")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.GENEXUS_PROPERTY, ControlVisibilityType_Enum.PROTECTED, "I_ButtonConfirmNo")]
    #endregion
    #region Methods
    [MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'")]
    [MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'")]
    [MethodDef("StartPage", MethodType_Enum.USER, MethodVisibilityType_Enum.PUBLIC, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.USER, MethodVisibilityType_Enum.PUBLIC, "'U_RefreshPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.USER, MethodVisibilityType_Enum.PUBLIC, "'U_WizardConfirm'")]
    [MethodDef("OpenPage", MethodType_Enum.USER, MethodVisibilityType_Enum.PUBLIC, "'U_OpenPage'", false)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED, "PopOver_UC.ClearComponent")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED, "PopOver_UC.ActivateComponent")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2B_WizardConfirm")]
    [MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED, "Start", false)]
    #endregion
    #region Variables

    #region Common Variables
    [VariableDef("TrnContext", VariableVisibilityType_Enum.PRIVATE, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PRIVATE, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.PRIVATE, "GridStateKey", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PRIVATE, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PRIVATE, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.PUBLIC, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PRIVATE, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PRIVATE, "WizardStepCompleted", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PRIVATE, "Window", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PRIVATE, "GridStateFilterValue", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.PRIVATE, "Message", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PRIVATE, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PRIVATE, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PUBLIC, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PRIVATE, "ControlsListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PRIVATE, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PUBLIC, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PUBLIC, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PUBLIC, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PUBLIC, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PUBLIC, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.PRIVATE, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsListItem", true)]
    #endregion

    #region Multiple Selection
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PRIVATE, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PRIVATE, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PRIVATE, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.PRIVATE, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.PRIVATE, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PRIVATE, "K2BFilterValuesSDTItem_{InternalName}", true)]
    #endregion

    #region Wizard
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PRIVATE, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PRIVATE, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PRIVATE, "WizardItemInCollection", true)]
    #endregion

    #region PopOverControl
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PRIVATE, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PRIVATE, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.PRIVATE, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.PRIVATE, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PRIVATE, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PRIVATE, "PopOverSelectedUrl", true)]
    #endregion

    #endregion
    #endregion
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IRulesGenerator,
        IGetCommands, IWebFormGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, Common.IForm
    {
        // Walks depth-first with an explicit stack instead of recursion, so deep trees cannot
        // overflow the call stack. The traversal is lazy: nodes added or removed while a caller is
        // still enumerating can change what is yielded. Output is not in document order, because
        // children are popped in the reverse of the order they were pushed.
        public IEnumerable<ActionNode> GetActionNodes()
        {
            // There is no visited set, so the walk relies on Children forming a tree. A node
            // reachable through two parents would be yielded twice, and a cycle would never let
            // the stack empty.
            Stack<BaseDesignerNode> pending = new Stack<BaseDesignerNode>();
            // Seeding the stack with the root means the root itself goes through the ActionNode
            // test. The loop below then handles the root no differently from any descendant.
            pending.Push(this);
            // Each pass pops one node and pushes all of its children, so the loop ends once every
            // reachable node has been popped. With a single root that has no children, the loop
            // runs once and ends.
            while (pending.Count > 0)
            {
                // Pop takes the most recently pushed node, which gives a depth-first order. For
                // children A, B, C pushed in that order, C and all its descendants are visited
                // before B.
                BaseDesignerNode node = pending.Pop();
                // A match does not stop the descent: the children of an ActionNode are still
                // pushed below. Actions nested inside another action are therefore yielded as
                // well.
                if (node is ActionNode)
                    yield return (ActionNode)node;
                // A null Children collection is treated the same as an empty one, so such a node
                // is a leaf. Without this check, the foreach would throw when it reached it.
                if (node.Children != null)
                {
                    // Children are pushed in collection order and so come out last-first. For
                    // children [A, B], B is yielded or expanded before A.
                    foreach (BaseDesignerNode child in node.Children)
                        pending.Push(child);
                }
            }
        }

        // Yields eight command objects in a fixed sequence. First come the grid commands, then the
        // attribute commands, each sourced from a transaction, a data provider and an SDT, then
        // the SDT command and the multiple-selection command. The list does not depend on the
        // node's state.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Every enumeration constructs new command instances, so two calls to GetCommands
            // never hand out the same object. State held by a command is therefore not carried
            // over between enumerations.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            // Unlike the grid and attribute commands above, this SDT command has no transaction or
            // data-provider variant.
            yield return new CommandAddSDT();
            // Last in the sequence, so any caller that keeps the yield order sees multiple
            // selection after all the add commands.
            yield return new CommandAddMultipleSelection();
        }
	}
}

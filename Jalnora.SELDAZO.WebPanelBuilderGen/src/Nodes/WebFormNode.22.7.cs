/*
 * Declares WebFormNode, the root designer node for a web form, and supplies the set of commands
 * the node offers. The class carries its declarations as attributes: controls, variables and
 * methods, each registered under a key name with a target string. Through its interfaces it also
 * acts as a generator for variables, methods, rules and the web form. The only member shown is an
 * iterator that builds the node's commands fresh each time it is enumerated.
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
    // Most attributes follow one shape: a key name, a type enum, a visibility enum, a target
    // string and a closing flag. Five VariableDef entries (OutFile, Session,
    // ActivityLogProperties, ActivityLogProperty, Guid) give only the key. Method targets take
    // three forms: a quoted name such as 'U_StartPage', a dotted Control.Event such as
    // K2BT_ModalWindow.OnClose, or a bare Start or Refresh. Three variable targets keep a literal
    // {InternalName} token. In C# the order of attributes on a declaration has no meaning, so
    // NodeDefinition may sit in the middle of the list.
    [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Definition, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Definition, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Definition, "ContextHelpUserControl", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Base, "TrnContext", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Base, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EventBodyInit, MethodVisibilityType_Enum.Rule, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Base, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Base, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Base, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Base, "'ConfirmNo'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Definition, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Definition, "LineSeparatorUserControl", true)]
    [MethodDef("RefreshPage", MethodType_Enum.EventBodyInit, MethodVisibilityType_Enum.Rule, "'U_RefreshPage'", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Base, "Message", false)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Base, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Definition, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Definition, "LineSeparatorControlsList", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Definition, "InCollection", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Definition, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Base, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Base, "LineSeparatorControlsListItem", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Definition, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Definition, "PopOver_UC", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Base, "Window", false)]
    [ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Definition, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Definition, "PopOver_WC", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Base, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Definition, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Base, "ConfirmationRequired", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Base, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Base, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Base, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Base, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Base, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Base, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Base, "ModalWindowOrigin", true)]
    [MethodDef("Refresh", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.EventBodyInit, MethodVisibilityType_Enum.Rule, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.EventBodyInit, MethodVisibilityType_Enum.Rule, "'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Base, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Base, "ModalEventProgramName", true)]
    [MethodDef("Start", MethodType_Enum.KnowledgeBase, MethodVisibilityType_Enum.Internal, "Start", false)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Base, "PopOverControls", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Base, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Base, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Base, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Base, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Base, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Base, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Base, "GridColumns", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Base, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Base, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Base, "WizardStepCompleted", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Definition, "ActivityListItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Base, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Base, "WizardItemIndex", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Base, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Definition, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Base, "GridStateKey", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Base, "WizardData", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Base, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Base, "ServerDateVariable", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Definition, "ActivityList", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Base, "ServerNowVariable", true)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // This is an explicit interface implementation, so it can only be reached through an
        // IGetCommands reference, not through a WebFormNode variable. Because the body is an
        // iterator, no command is created until a caller enumerates the result. Each new
        // enumeration builds new command instances, so callers never share objects between passes.
        // Callers see the commands in the order of the yields below. To remove a command from this
        // node, delete its yield. A caller that needs to reuse the instances must buffer the
        // sequence itself, for example with ToList.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.CreateCommands()
        {
            // The first three commands each add a grid, drawing on a different source: a
            // transaction, a data provider or an SDT. This is the same trio of sources the
            // attribute commands use just below.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            // These commands add attributes rather than a grid, from the same three sources and in
            // the same order as the grid commands above. Keep the two groups aligned if a source
            // is added.
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            // This command takes no source argument, unlike the six above, and is created with its
            // default constructor like all the others.
            yield return new CommandAddSDT();
            // This is the last command yielded, so it comes last in any ordering that follows the
            // enumeration.
            yield return new CommandAddMultipleSelection();
        }
    }
}

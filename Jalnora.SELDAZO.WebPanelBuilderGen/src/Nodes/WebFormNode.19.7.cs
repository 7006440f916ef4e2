/*
 * Describes a web form root node for the designer almost entirely through attributes. These give a
 * node definition with its icon resource and caption property, then the controls, variables and
 * methods the node declares, each tagged with a name, a code or default value and, for variables
 * and methods, a visibility. The class also lists the generator, command, preview and pop-over
 * interfaces it takes on. Its only executable member is a private iterator that searches a given
 * form's layout tree for layout content nodes and yields just those that report a grid, so callers
 * can walk grid tables without building a list.
 */
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // NodeDefinition marks the node type as "WebForm", hides its internal name and takes its
    // caption from the Title property. Among the variables, only the defaults for
    // SELDAZOFilterValuesSDT, SELDAZOFilterValuesSDTItem and MultipleFilterItem contain an
    // {InternalName} token; the other defaults are literal names. TrnContext, Window and
    // WizardData give a Code instead of a DefaultValue, while Guid, Session, OutFile,
    // ActivityLogProperties and ActivityLogProperty set only a Name. Among the methods, Start,
    // Refresh, OpenPage, StartPage and RefreshPage are the only entries with IsDefault = false;
    // UserWizardConfirm is also a protected user event but is marked default.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef(Name = "ConditionalConfirmDialog", Code = "K2BT_ConfirmDialog", IsDefault = true)]
    [ControlDef(Name = "ContextHelpUserControl", Code = "ContextHelpUserControl", IsDefault = true)]
    [ControlDef(Name = "LineSeparatorUserControl", Code = "LineSeparatorUserControl", IsDefault = true)]
    [ControlDef(Name = "ModalWindow", Code = "K2BT_ModalWindow", IsDefault = true)]
    [ControlDef(Name = "ModalWebComponent", Code = "K2BT_ModalWindowComponent", IsDefault = true)]
    [ControlDef(Name = "PopOverSection", Code = "PopOver_Section", IsDefault = true)]
    [ControlDef(Name = "PopOverUserControlName", Code = "PopOver_UC", IsDefault = true)]
    [ControlDef(Name = "PopOverWebComponent", Code = "PopOver_WC", IsDefault = true)]
    [ControlDef(Name = "Table_LineSeparator_ContextHelp_Container", Code = "Table_LineSeparator_ContextHelp_Container", IsDefault = true)]

    [VariableDef(Name = "AttributeName", DefaultValue = "AttributeName", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ColumnTitle", DefaultValue = "ColumnTitle", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ConfirmationRequired", DefaultValue = "ConfirmationRequired", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ConfirmationSubId", DefaultValue = "ConfirmationSubId", IsDefault = true, Visibility = VariableVisibilityType_Enum.Private)]
    [VariableDef(Name = "ConfirmMessage", DefaultValue = "ConfirmMessage", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ContextualHelpControlsList", DefaultValue = "ControlsList", IsDefault = true, Visibility = VariableVisibilityType_Enum.Private)]
    [VariableDef(Name = "ContextualHelpControlsListItem", DefaultValue = "ControlsListItem", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "CurrentColumn", DefaultValue = "CurrentColumn", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "GridColumn", DefaultValue = "GridColumn", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ActivityListItem", DefaultValue = "ActivityListItem", IsDefault = true, Visibility = VariableVisibilityType_Enum.Private)]
    [VariableDef(Name = "FoundColumn", DefaultValue = "FoundColumn", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "GridColumns", DefaultValue = "GridColumns", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "GridConfiguration", DefaultValue = "GridConfiguration", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "GridState", DefaultValue = "GridState", IsDefault = true, Visibility = VariableVisibilityType_Enum.Private)]
    [VariableDef(Name = "GridStateFilterValue", DefaultValue = "GridStateFilterValue", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "GridStateKey", DefaultValue = "GridStateKey", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "Guid")]
    [VariableDef(Name = "HttpRequest", DefaultValue = "HttpRequest", IsDefault = false, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "InCollection", DefaultValue = "InCollection", IsDefault = true, Visibility = VariableVisibilityType_Enum.Private)]
    [VariableDef(Name = "SELDAZOFilterValuesSDT", DefaultValue = "SELDAZOFilterValuesSDT_{InternalName}", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "SELDAZOFilterValuesSDTItem", DefaultValue = "SELDAZOFilterValuesSDTItem_{InternalName}", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "LineSeparatorControlsList", DefaultValue = "LineSeparatorControlsList", IsDefault = true, Visibility = VariableVisibilityType_Enum.Private)]
    [VariableDef(Name = "LineSeparatorControlsListItem", DefaultValue = "LineSeparatorControlsListItem", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "Message", DefaultValue = "Message", IsDefault = false, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ModalEventProgramName", DefaultValue = "ModalEventProgramName", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ModalEventReturnValues", DefaultValue = "ModalEventReturnValues", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ModalWindowOrigin", DefaultValue = "ModalWindowOrigin", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "MultiRowCurrentIndex", DefaultValue = "MultiRowCurrentIndex", IsDefault = true, Visibility = VariableVisibilityType_Enum.Private)]
    [VariableDef(Name = "MultipleFilterItem", DefaultValue = "MultipleFilterItem_{InternalName}", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "PopOverControlsSDT", DefaultValue = "PopOverControls", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "PopOverControlsSDTItem", DefaultValue = "PopOverControlsItem", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "PopOverSelectedUrl", DefaultValue = "PopOverSelectedUrl", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "SavedGridView", DefaultValue = "SavedGridView", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "SelectedByDefault", DefaultValue = "GridColumnSelectedByDefault", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ServerDateVariable", DefaultValue = "ServerDateVariable", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ServerNowVariable", DefaultValue = "ServerNowVariable", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "TrnContext", Code = "TrnContext", IsDefault = false, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "TrnContextAtt", IsDefault = false, DefaultValue = "TrnContextAtt", Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "Window", Code = "Window", IsDefault = false, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "WizardItemInCollection", DefaultValue = "WizardItemInCollection", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "WizardMainSDT", DefaultValue = "WizardMainSDT", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "WizardItemIndex", DefaultValue = "WizardItemIndex", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "StepCompleted", DefaultValue = "WizardStepCompleted", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "WizardData", Code = "WizardData", IsDefault = true, Visibility = VariableVisibilityType_Enum.Hidden)]
    [VariableDef(Name = "ActivityLogProperties")]
    [VariableDef(Name = "ActivityLogProperty")]
    [VariableDef(Name = "ActivityList", DefaultValue = "ActivityList", IsDefault = true, Visibility = VariableVisibilityType_Enum.Private)]
    [VariableDef(Name = "OutFile")]
    [VariableDef(Name = "Session")]

    [MethodDef(Name = "Start", Visibility = MethodVisibilityType_Enum.Public, Signature = "Start", IsDefault = false)]
    [MethodDef(Name = "Refresh", Visibility = MethodVisibilityType_Enum.Public, Signature = "Refresh", IsDefault = false)]
    [MethodDef(Name = "OpenPage", Type = MethodType_Enum.UserEvent, Visibility = MethodVisibilityType_Enum.Protected, Signature = "'U_OpenPage'", IsDefault = false)]
    [MethodDef(Name = "StartPage", Type = MethodType_Enum.UserEvent, Visibility = MethodVisibilityType_Enum.Protected, Signature = "'U_StartPage'", IsDefault = false)]
    [MethodDef(Name = "RefreshPage", Type = MethodType_Enum.UserEvent, Visibility = MethodVisibilityType_Enum.Protected, Signature = "'U_RefreshPage'", IsDefault = false)]
    [MethodDef(Name = "GlobalWizardConfirm", Signature = "GlobalEvents.SELDAZO_WizardConfirm", IsDefault = true)]
    [MethodDef(Name = "ConfirmYes", Signature = "'ConfirmYes'", IsDefault = true)]
    [MethodDef(Name = "UserWizardConfirm", Type = MethodType_Enum.UserEvent, Visibility = MethodVisibilityType_Enum.Protected, Signature = "'U_WizardConfirm'", IsDefault = true)]
    [MethodDef(Name = "ConfirmDialogCancel", Signature = "K2BT_ConfirmDialog.OnCancelClicked", IsDefault = true)]
    [MethodDef(Name = "TransactionConfirmedGlobalEvent", Visibility = MethodVisibilityType_Enum.Public, Signature = "GlobalEvents.K2BT_ModalConfirmed", IsDefault = true)]
    [MethodDef(Name = "ConfirmNo", Signature = "'ConfirmNo'", IsDefault = true)]
    [MethodDef(Name = "ModalWindowCloseEvent", Visibility = MethodVisibilityType_Enum.Public, Signature = "K2BT_ModalWindow.OnClose", IsDefault = true)]
    [MethodDef(Name = "ConfirmDialogOK", Signature = "K2BT_ConfirmDialog.OnOKClicked", IsDefault = true)]
    [MethodDef(Name = "ModalCancelledGlobalEvent", Visibility = MethodVisibilityType_Enum.Public, Signature = "GlobalEvents.K2BT_ModalCancelled", IsDefault = true)]
    [MethodDef(Name = "PopOverActivateComponent", Visibility = MethodVisibilityType_Enum.Public, Signature = "PopOver_UC.ActivateComponent", IsDefault = true)]
    [MethodDef(Name = "PopOverClearComponent", Visibility = MethodVisibilityType_Enum.Public, Signature = "PopOver_UC.ClearComponent", IsDefault = true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
        IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns a lazy sequence. Nothing is searched until the caller enumerates it, and each
        // new enumeration runs the search again, so tables added to the form between two loops
        // appear in the second one. The node to search is passed in rather than taken from this
        // instance, so the helper can walk any WebFormNode. A null node does not fail at the call
        // itself: its NullReferenceException surfaces on the first MoveNext. A form without grid
        // tables yields an empty sequence, never null.
        private IEnumerable<LayoutContentNode> EnumerateTables(WebFormNode node)
        {
            // In XPath notation, ".//LayoutContent" matches LayoutContent elements at any depth
            // below the node, not just its direct children. Tables nested inside other layout
            // containers are therefore found too, in the order SelectElements returns them.
            // Declaring the loop variable as LayoutContentNode makes foreach cast each match
            // explicitly, so a match of another type would throw an InvalidCastException instead
            // of being skipped.
            foreach (LayoutContentNode table in node.SelectElements(".//LayoutContent"))
            {
                // Only content that reports ImplementsGrid is passed on, and plain layout tables
                // are skipped silently, so callers see grid tables alone and need no check of
                // their own. Each match is handed out as soon as it is found. A caller that stops
                // early, for example with First(), ends the search without visiting the rest of
                // the tree.
                if (table.ImplementsGrid())
                    yield return table;
            }
        }
    }
}

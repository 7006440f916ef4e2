/*
 * Declares the designer node keyed "WebForm" together with a fixed catalog of controls, events,
 * form methods and variables, written as attributes on the class. Each catalog entry gives a key
 * and, in most cases, a second name string, a visibility enum and a boolean flag. The only member
 * with a body is GetCommands, which returns eight node commands for adding grids, attributes, an
 * SDT and multiple selection. The attribute data is fixed at compile time, and each command is
 * created only when that sequence is enumerated.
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // NodeDefinition sets the key "WebForm", an icon resource string with its type,
    // InternalNameVisible = false and "Title" as CaptionProperties; the ControlDef, MethodDef and
    // VariableDef attributes that follow hold data only and run no code in this file. Among the
    // MethodDef entries, FORM type always pairs with REFRESH visibility and EVENT never does, and
    // the final flag is false only for RefreshPage, StartPage, OpenPage, Refresh and Start. Among
    // the VariableDef entries, five take the key alone, and three name strings embed the literal
    // token {InternalName}, so check a new entry against these groups.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.IN_LAYOUT, ControlVisibilityType_Enum.PARTIAL, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.IN_LAYOUT, ControlVisibilityType_Enum.PARTIAL, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.IN_LAYOUT, ControlVisibilityType_Enum.PARTIAL, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.IN_LAYOUT, ControlVisibilityType_Enum.PARTIAL, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.IN_LAYOUT, ControlVisibilityType_Enum.PARTIAL, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.IN_LAYOUT, ControlVisibilityType_Enum.PARTIAL, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.IN_LAYOUT, ControlVisibilityType_Enum.PARTIAL, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.IN_LAYOUT, ControlVisibilityType_Enum.PARTIAL, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.IN_LAYOUT, ControlVisibilityType_Enum.PARTIAL, "PopOver_UC", true)]

    // Events
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PARTIAL, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PARTIAL, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PARTIAL, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PARTIAL, "PopOver_UC.ClearComponent", true)]

    [MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.FORM, MethodVisibilityType_Enum.REFRESH, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.FORM, MethodVisibilityType_Enum.REFRESH, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.FORM, MethodVisibilityType_Enum.REFRESH, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PARTIAL, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("OpenPage", MethodType_Enum.FORM, MethodVisibilityType_Enum.REFRESH, "'U_OpenPage'", false)]

    [MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PARTIAL, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PARTIAL, "Start", false)]

    // Componentes genexus
    [VariableDef("Session")]


    //Other
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PRIVATE, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.UNEDITABLE, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.UNEDITABLE, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.UNEDITABLE, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PRIVATE, "GridState", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.UNEDITABLE, "PopOverSelectedUrl", true)]
    [VariableDef("Guid")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.UNEDITABLE, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.UNEDITABLE, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.UNEDITABLE, "ModalEventProgramName", true)]

    #region Newly Variables
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.UNEDITABLE, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.UNEDITABLE, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.UNEDITABLE, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.UNEDITABLE, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.UNEDITABLE, "TrnContextAtt", false)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.UNEDITABLE, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.UNEDITABLE, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.UNEDITABLE, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.UNEDITABLE, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.UNEDITABLE, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.UNEDITABLE, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.UNEDITABLE, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PRIVATE, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PRIVATE, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PRIVATE, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.UNEDITABLE, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PRIVATE, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.UNEDITABLE, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PRIVATE, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.UNEDITABLE, "HttpRequest", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.UNEDITABLE, "Message", false)]
    [VariableDef("OutFile")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.UNEDITABLE, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.UNEDITABLE, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.UNEDITABLE, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.UNEDITABLE, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.UNEDITABLE, "GridConfiguration", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.UNEDITABLE, "GridColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.UNEDITABLE, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.UNEDITABLE, "GridColumns", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.UNEDITABLE, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.UNEDITABLE, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.UNEDITABLE, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.UNEDITABLE, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.UNEDITABLE, "PopOverControlsItem", true)]
    #endregion Newly Variables
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Iterator method: because it uses yield return, no command is built until a caller
        // enumerates the result. Every pass creates eight new command objects in the fixed order
        // below, so two enumerations never share an instance. A caller that needs stable
        // instances, or wants to avoid repeated construction, must materialize the sequence once,
        // for example with ToList. The sequence is never empty and holds no null entries, since
        // each element comes straight from a constructor call.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Grid commands come first, one per source kind: transaction, data provider, then SDT;
            // a caller that indexes into the sequence finds them at positions 0, 1 and 2.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            // Attribute commands repeat the same three source kinds in the same order, at
            // positions 3 to 5, so the grid group and the attribute group line up pairwise by
            // source.
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            // Position 6 adds an SDT on its own, without the per-source pairing used by the two
            // groups above.
            yield return new CommandAddSDT();
            // Last, at position 7, comes the multiple-selection command; appending a new command
            // after this line keeps every existing position unchanged, while inserting one earlier
            // shifts all later positions by one.
            yield return new CommandAddMultipleSelection();
        }
    }
}

/*
 * Describes the root WebForm node of the web panel designer. Class-level attributes declare the
 * variables, event methods and reference controls tied to this node. The class takes part in
 * variable, method, rule, form, preview and pop-over generation through the interfaces it
 * implements. Its only member with a body yields the grid-bearing layout content beneath the node.
 * The using aliases bind MethodType and MethodVisibilityType to the CodeParseHelper types, so the
 * short and the fully qualified forms in the method attributes name the same enums.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using MethodType = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType;
using MethodVisibilityType = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{   
    #region WebFormNode Attributes
    #region Variables
    // Variable declarations take two shapes. A few, such as OutFile, Guid and Session, pass only a
    // name. The rest also pass a visibility, a second string and a flag. The second string does
    // not always match the first. For example, StepCompleted pairs with WizardStepCompleted and
    // ContextualHelpControlsList pairs with ControlsList, so the two strings cannot be swapped.
    // The three filter-related entries put an {InternalName} token inside the second string, while
    // the first string stays fixed. Visibility also varies, with ActivityList, GridState and
    // MultiRowCurrentIndex public and most others private.
    [VariableDef("OutFile")]
    [VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", true)]
    [VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
    [VariableDef("Guid")]
    [VariableDef("Session")]
    [VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
    [VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
    [VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]
    #endregion
    #region Methods
    [MethodDef("GlobalWizardConfirm", MethodType.Regular, MethodVisibilityType.Public,
        "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType.Event, MethodVisibilityType.Private,
        "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Regular, MethodVisibilityType.Event,
        "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType.Regular, MethodVisibilityType.Event,
        "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmDialogOK", MethodType.Regular, MethodVisibilityType.Public,
        "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType.Regular, MethodVisibilityType.Public,
        "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmYes", MethodType.Regular, MethodVisibilityType.Public,
        "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType.Regular, MethodVisibilityType.Public,
        "'ConfirmNo'", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Regular, MethodVisibilityType.Event,
        "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Regular, MethodVisibilityType.Event,
        "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Regular, MethodVisibilityType.Event,
        "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("Refresh", MethodType.Regular, MethodVisibilityType.Event,
        "Refresh", false)]
    [MethodDef("OpenPage", MethodType.Event, MethodVisibilityType.Private,
        "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType.Regular, MethodVisibilityType.Event,
        "Start", false)]
    [MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "'U_RefreshPage'", 
        false)]    
    [MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "'U_StartPage'",
        false)]        
    #endregion

    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = new string[] { "Title" })]

    #region Controls
    [ControlDefAttribute("ModalWindow",
        ControlType.Reference, ControlVisibilityType.None,
        "K2BT_ModalWindow", true)]
    [ControlDefAttribute("ModalWebComponent",
        ControlType.Reference, ControlVisibilityType.None,
        "K2BT_ModalWindowComponent", true)]
    [ControlDefAttribute("ConditionalConfirmDialog",
        ControlType.Reference, ControlVisibilityType.None,
        "K2BT_ConfirmDialog", true)]
    [ControlDefAttribute("PopOverWebComponent",
        ControlType.Reference, ControlVisibilityType.None,
        "PopOver_WC", true)]
    [ControlDefAttribute("PopOverUserControlName",
        ControlType.Reference, ControlVisibilityType.None,
        "PopOver_UC", true)]
    [ControlDefAttribute("PopOverSection",
        ControlType.Reference, ControlVisibilityType.None,
        "PopOver_Section", true)]
    [ControlDefAttribute("LineSeparatorUserControl",
        ControlType.Reference, ControlVisibilityType.None,
        "LineSeparatorUserControl", true)]
    [ControlDefAttribute("ContextHelpUserControl",
        ControlType.Reference, ControlVisibilityType.None,
        "ContextHelpUserControl", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container",
            ControlType.Reference, ControlVisibilityType.None,
            "Table_LineSeparator_ContextHelp_Container", true)]
    #endregion
    #endregion
    /// <summary>
    /// Represents the WebForm Node of the Web Component designer.
    /// </summary>    
    public class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm
    {
        // Despite its name, this returns an IEnumerable sequence, not an enumerator, so callers
        // iterate the result of the call, as in foreach over node.GetEnumerator(). The body is an
        // iterator block, so nothing runs until the sequence is enumerated. Each fresh enumeration
        // repeats the search, so it reflects the node tree as it stands at that moment. An empty
        // result means no nested layout content reports a grid.
        public IEnumerable<LayoutContentNode> GetEnumerator()
        {
            // The ".//LayoutContent" path selects LayoutContent elements at any depth below this
            // node, not only direct children. Matches come in the order SelectElements returns
            // them. The typed foreach variable means each match is treated as a LayoutContentNode.
            // If SelectElements yields a broader element type, an item that is not a
            // LayoutContentNode would throw an InvalidCastException during iteration.
            foreach (LayoutContentNode layoutContentNode in SelectElements(".//LayoutContent"))
            {
                // Only layout content whose ImplementsGrid check passes is yielded, and all other
                // matches are skipped silently. Suppose three LayoutContent elements exist and
                // only the second reports a grid. The caller then receives exactly one node. That
                // node is produced lazily, when the iterator reaches the second element.
                if (layoutContentNode.ImplementsGrid())
                    yield return layoutContentNode;
            }
        }
    }
}

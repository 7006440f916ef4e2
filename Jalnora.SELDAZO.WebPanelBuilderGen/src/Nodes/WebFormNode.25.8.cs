/*
 * Declares the designer root node for web forms almost entirely through attribute metadata: a
 * NodeDefinition registers the node as "WebForm" with its icon resource and caption, and
 * ControlDef, MethodDef and VariableDef entries each pair a logical key with the name used in the
 * generated form. The class body adds no members here, so its behaviour comes from
 * BaseDesignerRootNode and the generator, preview, command and pop-over interfaces it implements,
 * while the attributes list the controls, events and variables the form carries.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In the ControlDef, MethodDef and VariableDef entries below, the first argument is a key and
    // the later string is the emitted name, and the two often differ (ContextualHelpControlsList
    // becomes ControlsList, StepCompleted becomes WizardStepCompleted,
    // Section_CondConf_DialogInner becomes Section_CondConf_Dialog_Inner), so a rename must go to
    // the right argument. PopOverClearComponent and PopOverActivateComponent call methods on
    // PopOver_UC, the name given to the PopOverUserControlName control, so changing one means
    // changing the other. Variable names that contain {InternalName} carry a placeholder rather
    // than a fixed name, and two VariableDef entries give only a key.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.NoParameters, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog", true)]
    [MethodDef("StartPage", MethodType_Enum.MethodWithParameters, MethodVisibilityType_Enum.Hidden, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.MethodWithParameters, MethodVisibilityType_Enum.Hidden, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.MethodWithParameters, MethodVisibilityType_Enum.Hidden, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.NoParameters, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.NoParameters, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.MethodWithParameters, MethodVisibilityType_Enum.Hidden, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.NoParameters, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.NoParameters, MethodVisibilityType_Enum.None, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.NoParameters, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.NoParameters, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Text, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]

    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]    
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]

    //Controles y variables para generar el wizard
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
    }
}

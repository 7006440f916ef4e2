/*
 * Declares WebFormNode as a BaseDesignerRootNode registered under the node name "WebForm", and
 * attaches a long list of VariableDef, MethodDef and ControlDef attributes to it. These attributes
 * name the variables, methods and embedded controls tied to the node, with entries named for grid
 * state, wizards, confirmation dialogs, pop-overs, contextual help, line separators and activity
 * logging. The class also implements a set of generator and designer interfaces, from
 * IVariablesGenerator and IMethodsGenerator to IPopOverGenerator and IForm. Its body declares no
 * members of its own. Anything that reads this metadata gets the attribute arguments exactly as
 * written, so editing a name string changes what every reader sees.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using CGF2 = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeGenerationFramework2;
using Jalnora.SELDAZO.IDE;
using Jalnora.SELDAZO.Common;
using static Jalnora.SELDAZO.Common.CodeParseHelper;
using static Jalnora.SELDAZO.Common.Helpers.RestPathHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// NodeDefinition sets InternalNameVisible to false and CaptionProperties to "Title" as named
	// properties. In the attributes below, the first argument and the name string often differ,
	// for example StepCompleted with WizardStepCompleted, ContextualHelpControlsList with
	// ControlsList, and ButtonConfirmYes with I_ButtonConfirmYes, so the two must not be mixed up.
	// Three variable names embed the {InternalName} token. ActivityLogProperties and
	// ActivityLogProperty use the one-argument VariableDef form. Some method names are quoted
	// ('U_OpenPage') while others are dotted, such as PopOver_UC.ClearComponent. Reflection does
	// not promise to return attributes in declaration order, so their interleaving carries no
	// meaning.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotVisible, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NotVisible, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NotVisible, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.NotVisible, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.NotVisible, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NotVisible, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NotVisible, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotVisible, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotVisible, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotVisible, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotVisible, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotVisible, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NotVisible, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotVisible, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NotVisible, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotVisible, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NotVisible, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotVisible, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotVisible, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotVisible, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotVisible, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotVisible, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NotVisible, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NotVisible, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotVisible, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NotVisible, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotVisible, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NotVisible, "PopOverSelectedUrl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "TableConditionalConfirm", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "PopOver_UC", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Embedded, ControlVisibilityType_Enum.NotVisible, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)] // Must have a public method because WebPanel requires a public method with the same name as the button in single page mode
    [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)] // Must have a public method because WebPanel requires a public method with the same name as the button in single page mode
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
        IHTMLFormProcessor, IDynamicVariablesGenerator,
        IPopOverGenerator, IForm
    {
    }
}

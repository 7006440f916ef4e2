/*
 * Declares the WebForm designer root node as a partial class. Its attributes list, by id, the
 * controls, variables and methods its generation code can look up, and its base list names the
 * generator, command, preview and pop-over interfaces the node implements. The class body here is
 * empty, so its behavior comes from the other partial declarations, such as the wizard-confirm
 * generation methods, which resolve names through these ids.
 */
using Artech.Udm.Framework;
using Artech.Udm.Framework.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Artech.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Common.Framework.Text;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop.DynamicVariables;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Code looks entries up by the first argument: the wizard-confirm code calls
	// GetVariableNameFromId("StepCompleted"), GetVariableNameFromId("WizardMainSDT") and
	// GetEventNameFromId("UserWizardConfirm"). In several entries that id differs from the fourth
	// argument, as StepCompleted and WizardStepCompleted or ContextualHelpControlsList and
	// ControlsList, so lookups must use the first. Three VariableDef entries put {InternalName} in
	// the fourth argument. The MethodDef entries quote some fourth arguments ('U_StartPage') and
	// leave others bare (Start, PopOver_UC.ActivateComponent). ActivityLogProperty and
	// ActivityLogProperties give only an id.
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "I_ButtonConfirmYes", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "LineSeparatorUserControl", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ReadWrite, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ReadWrite, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ReadWrite, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ReadWrite, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ReadWrite, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ReadWrite, "ActivityList", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ReadWrite, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ReadWrite, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "Section_CondConf_Dialog_Inner", true)]
	[MethodDef("StartPage", MethodType_Enum.External, MethodVisibilityType_Enum.External, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.External, MethodVisibilityType_Enum.External, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.External, MethodVisibilityType_Enum.External, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.External, MethodVisibilityType_Enum.External, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "PopOver_WC", true)]

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ConfirmNo", MethodType_Enum.Internal, default(MethodVisibilityType_Enum), "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Internal, default(MethodVisibilityType_Enum), "'ConfirmYes'", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "Section_CondConf_Dialog", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Generate, "I_ButtonConfirmNo", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Internal, default(MethodVisibilityType_Enum), "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
		LayoutNodes.IHTMLFormProcessor,
		IDynamicVariablesGenerator,
        IPopOverGenerator
    {

    }
}

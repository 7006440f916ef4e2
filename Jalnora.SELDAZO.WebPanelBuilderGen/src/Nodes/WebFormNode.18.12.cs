/*
 * Declares the WebForm root designer node, WebFormNode, almost entirely through attributes, since
 * its class body adds no members. The attributes on the class list the variables, HTML controls
 * and methods bound to the node. Its NodeDefinition uses Title as the caption property and keeps
 * the internal name hidden. The class derives from BaseDesignerRootNode and lists generator,
 * processor and preview interfaces, among them IVariablesGenerator, IMethodsGenerator,
 * IDynamicVariablesGenerator and IPopOverGenerator.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef gives a key, a visibility kind, the generated name and a boolean flag. The
	// key and the generated name can differ: SelectedByDefault maps to
	// GridColumnSelectedByDefault. Some names, such as K2BFilterValuesSDT_{InternalName}, contain
	// an {InternalName} token. The MethodDef targets PopOver_UC.ActivateComponent and
	// PopOver_UC.ClearComponent name the control whose generated name is PopOver_UC, so renaming
	// that control breaks both strings unless they change with it. Logical methods use quoted
	// names such as 'U_StartPage'.
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.NoGenerate, "HttpRequest", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NoGenerate, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NoGenerate, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.NoGenerate, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.NoGenerate, "Message", false)]

	[VariableDef("InCollection", VariableVisibilityType_Enum.Direct, "InCollection", true)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Direct, "MultiRowCurrentIndex", true)]

	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NoGenerate, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Direct, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NoGenerate, "GridStateFilterValue", true)]

	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NoGenerate, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Direct, "ConfirmationSubId", true)]

	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Direct, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Direct, "ActivityList", true)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Direct, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NoGenerate, "LineSeparatorControlsListItem", true)]

	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NoGenerate, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NoGenerate, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Direct, "ControlsList", true)]

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.NoGenerate, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.NoGenerate, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NoGenerate, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NoGenerate, "PopOverSelectedUrl", true)]

	[VariableDef("FoundColumn", VariableVisibilityType_Enum.NoGenerate, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.NoGenerate, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NoGenerate, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NoGenerate, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.NoGenerate, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NoGenerate, "GridColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NoGenerate, "GridColumnSelectedByDefault", true)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NoGenerate, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NoGenerate, "ServerNowVariable", true)]

	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NoGenerate, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NoGenerate, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NoGenerate, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NoGenerate, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NoGenerate, "WizardStepCompleted", true)]
	
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NoGenerate, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NoGenerate, "PopOverControlsItem", true)]
	
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "I_ButtonConfirmNo", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "ContextHelpUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.HTML, ControlVisibilityType_Enum.Direct, "PopOver_WC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Direct, MethodVisibilityType_Enum.PrivateMethod, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Direct, MethodVisibilityType_Enum.PrivateMethod, "PopOver_UC.ClearComponent", true)]

	[MethodDef("UserWizardConfirm", MethodType_Enum.Logical, MethodVisibilityType_Enum.ClientOnly, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Direct, MethodVisibilityType_Enum.Direct, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("Start", MethodType_Enum.Direct, MethodVisibilityType_Enum.PrivateMethod, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Direct, MethodVisibilityType_Enum.PrivateMethod, "Refresh", false)]

	[MethodDef("StartPage", MethodType_Enum.Logical, MethodVisibilityType_Enum.ClientOnly, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Logical, MethodVisibilityType_Enum.ClientOnly, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Logical, MethodVisibilityType_Enum.ClientOnly, "'U_OpenPage'", false)]

	[MethodDef("ConfirmNo", MethodType_Enum.Direct, MethodVisibilityType_Enum.Direct, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Direct, MethodVisibilityType_Enum.Direct, "'ConfirmYes'", true)]

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	public partial class WebFormNode : BaseDesignerRootNode,
				IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
				IDynamicVariablesGenerator, IPopOverGenerator
	{

	}
}

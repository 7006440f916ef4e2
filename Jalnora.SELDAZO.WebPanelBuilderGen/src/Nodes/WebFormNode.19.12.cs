/*
 * Declares the WebForm designer node as a partial class that derives from BaseDesignerRootNode and
 * lists the generator, command, default-value, visibility, preview, form-processing and pop-over
 * interfaces it implements. Its description here is all metadata: a node definition, then lists of
 * variables, methods and controls attached as attributes and grouped by regions that only organize
 * the source. The class body is empty. Several entries refer to one another by name. The
 * PopOverActivateComponent and PopOverClearComponent events name PopOver_UC, which is the name
 * given to the PopOverUserControlName control. The ConfirmYes and ConfirmNo events are declared
 * beside the I_ButtonConfirmYes and I_ButtonConfirmNo buttons.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every attribute from here down to the class declaration attaches to WebFormNode, because
	// region directives do not separate an attribute from its target. The node is defined as
	// WebForm, with an icon from the Icons resource type, InternalNameVisible set to false and
	// CaptionProperties set to Title. In the entries below, the first argument is a key and a
	// later string is the item's name, and the two can differ: SelectedByDefault gives
	// GridColumnSelectedByDefault. Three variable names carry an {InternalName} token.
	// ActivityLogProperty and ActivityLogProperties give only a key.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	#region Variables

	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]

	#endregion

	#region Methods

	[MethodDef("StartPage", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]

	#endregion

	#region Controls

	[ControlDef("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner",
		true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container",
		true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]

	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
	}
}

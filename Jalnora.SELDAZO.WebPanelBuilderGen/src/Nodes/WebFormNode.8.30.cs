/*
 * Declares the WebForm designer node, a root node whose behavior in this class body comes from the
 * attributes stacked on it and the interfaces it implements, since the body itself declares no
 * members. A node definition attribute registers the node kind, and VariableDef, ControlDef and
 * CodeParseHelper.MethodDef attributes list the variables, controls and events tied to the form.
 * The interfaces mark it as a generator of variables, methods, rules, web forms and pop-overs, and
 * also as a command source, preview and HTML form processor.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Utils;
using Collection = Artech.Common.Collections.BaseCollection<string>;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The NodeDefinition attribute hides the internal name and takes the caption from the Title
	// property, with the icon looked up in the Icons resource type. Each VariableDef pairs a key
	// with a visibility and a variable name, and each ControlDef pairs a key with a control name.
	// Each MethodDef pairs a key with an event name, such as a dotted global event, a quoted user
	// event like 'U_RefreshPage', or the plain Start and Refresh events. Three variable names
	// contain an {InternalName} token, so those names are not fixed strings. The
	// ActivityLogProperties and ActivityLogProperty entries pass only the key and rely on the
	// attribute's defaults for everything else. Any change to a key or name here changes what the
	// interfaces below declare for the form.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Visible, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType_Enum.Public, CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType_Enum.Private, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType_Enum.Public, CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Public, CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.Private, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.Private, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType_Enum.Private, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType_Enum.Public, CodeParseHelper.MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType_Enum.Public, CodeParseHelper.MethodVisibilityType_Enum.Hidden, "Start", false)]
	[CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType_Enum.Public, CodeParseHelper.MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
	[CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType_Enum.Public, CodeParseHelper.MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
	
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, 
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, 
		IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}

/*
 * Declares WebFormNode as a designer root node under the NodeDefinition name WebForm, with a
 * catalog of VariableDef, MethodDef and ControlDef attributes that each pair a key with the name
 * of a variable, event or control. The class derives from BaseDesignerRootNode and implements a
 * long list of generator and form interfaces, among them IMethodsGenerator, IVariablesGenerator,
 * IRulesGenerator, IWebFormGenerator and IPopOverGenerator, so it can be passed to any code that
 * works through one of them. The class body is empty, so everything this declaration adds is
 * carried by its base type, its interfaces and its attributes, which are metadata and not executed
 * code.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Resources;
using System.Security.Cryptography;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Definitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.Web.UI;
using Jalnora.SELDAZO.Common.Helpers.Web;
using Jalnora.SELDAZO.Common.Helpers.Web.ReflectionHelpers;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Common.Helpers.Web.Application;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.JavaScript;
using Jalnora.SELDAZO.Common.Helpers.Theme;
using Jalnora.Common.Helpers.Application;
using Jalnora.Common.Helpers.String;
using LanviRa.Utils;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Objects.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Server;
using Jalnora.Common.Helpers.NetServerUtility;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Common.Helpers.Debug;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The NodeDefinition passes Title as CaptionProperties and sets InternalNameVisible to false.
	// Event MethodDefs name either a bare event such as Start or Refresh, or a dotted pair such as
	// K2BT_ModalWindow.OnClose or GlobalEvents.K2BT_ModalConfirmed, while User MethodDefs give a
	// quoted name such as 'U_StartPage'. Six VariableDefs give only a key. Three names embed
	// {InternalName}, so keep that token intact when editing them. Some keys differ from their
	// names: StepCompleted maps to WizardStepCompleted, and ContextualHelpControlsList maps to
	// ControlsList. A text search for one therefore misses the other.
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.SemiExplicit, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.SemiExplicit, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Explicit, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.SemiExplicit, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Explicit, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.SemiExplicit, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Explicit, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Explicit, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Explicit, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.SemiExplicit, "ModalEventReturnValues", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "'U_OpenPage'", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.SemiExplicit, "ModalEventProgramName", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Standard, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Standard, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Standard, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Standard, "K2BT_ModalWindowComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Standard, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Standard, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Standard, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Standard, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Standard, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Explicit, "ActivityList", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.SemiExplicit, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.SemiExplicit, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.SemiExplicit, "TrnContextAtt", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Explicit, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.SemiExplicit, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.SemiExplicit, "LineSeparatorControlsListItem", true)]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Explicit, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.SemiExplicit, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Explicit, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.SemiExplicit, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.SemiExplicit, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.SemiExplicit, "WizardItemInCollection", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.SemiExplicit, "SavedGridView", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.SemiExplicit, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.SemiExplicit, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.SemiExplicit, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.SemiExplicit, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.SemiExplicit, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Explicit, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.SemiExplicit, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.SemiExplicit, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.SemiExplicit, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.SemiExplicit, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.SemiExplicit, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Explicit, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Explicit, "ConfirmationSubId", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Explicit, "ControlsList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.SemiExplicit, "ConfirmMessage", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.SemiExplicit, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.SemiExplicit, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.SemiExplicit, "PopOverControlsItem", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.SemiExplicit, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.SemiExplicit, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.SemiExplicit, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.SemiExplicit, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.SemiExplicit, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}

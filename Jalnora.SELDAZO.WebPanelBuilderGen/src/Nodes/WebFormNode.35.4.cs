/*
 * Declares the WebForm root node of the designer tree, whose declarations are carried entirely by
 * attributes because the class body declares no members. A NodeDefinition attribute names the node
 * kind and its icon resource, and takes the node caption from the Title property. A long run of
 * VariableDef, MethodDef and ControlDef attributes then lists the variables, events and user
 * controls that belong to the generated web form. The class derives from BaseDesignerRootNode and
 * implements many generator and designer interfaces, covering variables, methods, rules, web
 * forms, previews and pop-overs, so one node type fills all of those roles.
 */
using System;
using System.Windows.Forms;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Threading;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Conditions;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.ActivityLog;
using Jalnora.SELDAZO.Common.Helpers.Exceptions;
using Jalnora.SELDAZO.Common.Helpers.Reflection;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI.Forms;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.LinkedList;
using LanviRa.Utils.Structure;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.Helpers.Design;
using Artech.Genexus.Common.Helpers;
using LanviRa.Utils.PropertyDefinition_Validations;
using LanviRa.Utils.PropertyDefinition_Accessors;
using LanviRa.Utils.PropertyDefinition_DefaultValues;
using LanviRa.Utils.PropertyDefinition_Visibilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each entry pairs a key with the name used in the generated object. These usually match, but
	// several differ, such as StepCompleted to WizardStepCompleted, ContextualHelpControlsList to
	// ControlsList and ConditionalConfirmDialog to K2BT_ConfirmDialog, so a key cannot be renamed
	// on the assumption that the name follows it. The three filter variables embed the
	// {InternalName} token in their names. Entries such as Guid, Session and OutFile give only a
	// key. MethodDef entries that set referenceToNativeEvent name events of other objects, for
	// example GlobalEvents.K2BT_ModalConfirmed, while Native ones give quoted user event names.
	[NodeDefinition("WebForm", false,"LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PublicAndPrivate, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicAndPrivate, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicAndPrivate, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicAndPrivate, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.PrivateInWeb, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PublicAndPrivate, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicAndPrivate,"WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicAndPrivate, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicAndPrivate, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicAndPrivate, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PublicAndPrivate, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicAndPrivate,"ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PrivateInWeb,"ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicAndPrivate,"ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PrivateInWeb,"ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PrivateInWeb,"ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PrivateInWeb,"ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicAndPrivate,"ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PrivateInWeb,"InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PublicAndPrivate, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PublicAndPrivate, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PrivateInWeb,"MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PrivateInWeb,"LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicAndPrivate,"LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicAndPrivate, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PublicAndPrivate, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicAndPrivate, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PublicAndPrivate, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicAndPrivate,"GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PublicAndPrivate,"GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PublicAndPrivate,"ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Native, MethodVisibilityType_Enum.Native, "'U_OpenPage'", false)]
	[MethodDef("Start",  MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PublicAndPrivate,"ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PublicAndPrivate,"ModalEventProgramName", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PublicAndPrivate, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PublicAndPrivate, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PublicAndPrivate, "K2BT_ConfirmDialog", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PublicAndPrivate,"GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicAndPrivate,"CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PublicAndPrivate,"GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PublicAndPrivate, "PopOverSelectedUrl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PublicAndPrivate, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PublicAndPrivate, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PublicAndPrivate, "K2BT_ModalWindowComponent", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicAndPrivate,"FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PublicAndPrivate,"AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicAndPrivate, "ColumnTitle", true)]
	[MethodDef("StartPage",  MethodType_Enum.Native, MethodVisibilityType_Enum.Native, "'U_StartPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", referenceToNativeEvent: true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Native, MethodVisibilityType_Enum.Native, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", referenceToNativeEvent: true)]
	[MethodDef("ConfirmYes",  MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo",  MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", referenceToNativeEvent: true)]
	[MethodDef("RefreshPage", MethodType_Enum.Native, MethodVisibilityType_Enum.Native, "'U_RefreshPage'", false)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", referenceToNativeEvent: true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", referenceToNativeEvent: true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", referenceToNativeEvent: true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", referenceToNativeEvent: true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PublicAndPrivate, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PublicAndPrivate, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PublicAndPrivate, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", referenceToNativeEvent: true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicAndPrivate, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicAndPrivate, "ServerDateVariable", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PublicAndPrivate, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PublicAndPrivate, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}

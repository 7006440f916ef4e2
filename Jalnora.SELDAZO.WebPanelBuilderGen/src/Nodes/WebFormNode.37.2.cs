/*
 * Defines the designer root node for a web form as a partial class with an empty body, whose shape
 * comes from its attributes and its interface list. The attributes register, each under a key, the
 * variables, controls and methods the node contributes. The interface list commits the class to
 * generating variables, variable definitions, dynamic variables, methods, rules, web forms and
 * pop-overs. It also commits it to supplying commands and default values, answering property
 * visibility, previewing and processing HTML forms.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.WorkCenter.Patterns;
using Jalnora.SELDAZO.Common.AddinPreview;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ParmRules;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.StaticData;

using Jalnora.SELDAZO.Common.Properties;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Forms;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Views;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.BusinessComponentEntities;
using Artech.Architecture.Common.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers;
using LanviRa.Resources;
using Artech.Common.Localization;
using Artech.Udm.Framework;
using LanviRa.Utils.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using System.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Caption comes from the Title property, and the internal name is hidden. Each definition
	// pairs a key with a visibility and a target name. Event names are quoted (such as
	// 'U_StartPage'), while system names follow Control.Event form (such as
	// K2BT_ModalWindow.OnClose). The closing flag is false only for HttpRequest, TrnContext,
	// TrnContextAtt, Message, Window, OpenPage, Refresh, StartPage, RefreshPage and Start. Names
	// such as MultipleFilterItem_{InternalName} carry an {InternalName} token, so the key
	// MultipleFilterItem is written with that token still unresolved.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]

	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]

	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	[VariableDef("Session")]

	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Published, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Published, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Published, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Published, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]

	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]

	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]

	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]

	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]

	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}

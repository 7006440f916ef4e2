/*
 * Registers a root designer node under the name WebForm, derived from BaseDesignerRootNode, and
 * attaches to it a catalogue of named variables, controls and methods as attributes. The node's
 * caption is taken from its Title property, its internal name is hidden, and its icon comes from
 * the Icons resource type. The class implements a long set of interfaces covering variables,
 * dynamic variables, methods, rules, the web form, pop-overs, commands, default values, property
 * visibility, preview and HTML form processing, so a single node instance answers each of those
 * roles. It also nests one public resolver type for activity log default items.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Logic.Interactive.Web;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ContextHelp;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LineSeparator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Grid;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using LanviRa.Resources;
using SELDAZO.Packages.Editors.Entity.UI;
using SELDAZO.Packages.Editors.Grid.Entity;
using SELDAZO.Packages.Editors.Grid.UI;
using LanviRa.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using LocalizationTools;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using SELDAZO.Packages.Editors.SDT.UI;
using Jalnora.SELDAZO.Common.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Structure;
using SELDAZO.Packages.Editors.Theme.Entity;
using SELDAZO.Packages.Editors.Theme.Definition;
using SELDAZO.Packages.Editors.Layout.Entity;
using SELDAZO.Packages.Editors.Table.Entity;
using SELDAZO.Packages.Editors.Group.Entity;
using SELDAZO.Packages.Editors.Skill.Entity;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Attributes read back through reflection come in no guaranteed order, so their sequence here
	// carries no meaning. In each entry the first argument is the key and the last string is the
	// target name. Three variable targets end in an {InternalName} token, while every other target
	// is a fixed string. Single-quoted targets, used by every UserDefined method and by ConfirmNo
	// and ConfirmYes, differ in form from dotted event targets such as K2BT_ModalWindow.OnClose.
	// Five VariableDefs give only a key. The trailing flag is true for every ControlDef, but false
	// for HttpRequest, TrnContext, TrnContextAtt, Message, Window, OpenPage, Refresh, StartPage,
	// RefreshPage and Start.
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Reference, ControlVisibilityType_Enum.Default, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Reference, ControlVisibilityType_Enum.Default, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.External, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Reference, ControlVisibilityType_Enum.Default, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.External, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.External, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.External, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.External, "ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.External, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.External, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.External, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.External, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.External, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Reference, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Reference, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.External, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Reference, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Reference, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Reference, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Reference, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.External, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.External, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Public nested type, so outside code names it as
		// WebFormNode.ActivityLogDefaultItemsResolver. It implements both IValuesResolver and
		// IResolver, and its body as written declares no members of its own.
		public class ActivityLogDefaultItemsResolver : IValuesResolver, IResolver
		{
		}
	}
}

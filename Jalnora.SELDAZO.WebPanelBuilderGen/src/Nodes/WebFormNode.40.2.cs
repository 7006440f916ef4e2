/*
 * Declares WebFormNode as a subclass of BaseDesignerRootNode that implements a long list of
 * generator, command, preview and form interfaces, and attaches declarative metadata to it through
 * attributes. The class body is empty, so this declaration adds only the base type, the interface
 * list and the attributes. C# merges these with any other declaration of the same partial class.
 * The using directives apply to this file alone, and the Direction alias binds that name to the
 * Generator type ahead of any same-named type imported by the namespace usings.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Common.Forms;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.DynamicSDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Entities.Abstractions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.License;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.HTMLControls;
using Jalnora.SELDAZO.Common.Languages;
using Jalnora.SELDAZO.Common.Nodes.Keys;
using Jalnora.SELDAZO.Common.Services.KBServices;
using Jalnora.SELDAZO.Common.Services.KBServices.Abstractions;
using Jalnora.SELDAZO.Common.Session.Abstractions;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.Web;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.DataProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Direction = Jalnora.SELDAZO.ObjectDesigner.Generator.Direction;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Properties;
using LanviRa.Resources;
using LanviRa.Resources.Commands;
using LanviRa.Resources.Common;
using Jalnora.SELDAZO.Common.ModalWindow;
using Jalnora.SELDAZO.Common.Helpers.Grid;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Entities.Abstractions.DynamicForm;
using Jalnora.SELDAZO.Common.Helpers.DynamicForms;
using Jalnora.SELDAZO.Common.ApplicationEvents;
using Artech.Common.Helpers.REST;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper.Abstractions;
using Artech.Udm.Framework.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The later MethodDef entries, from ModalWindowCloseEvent on, pass a trailing true that the
	// first five omit. Each VariableDef passes true except HttpRequest, Window, Message,
	// TrnContextAtt and TrnContext, which pass false, and ActivityLogProperty and
	// ActivityLogProperties, which give only the identifier. Several variable names contain a
	// literal {InternalName} token. Every ControlDef is a Control with Protected visibility and a
	// trailing true. NodeDefinition uses Title as the caption property and sets
	// InternalNameVisible to false.
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start")]
	[MethodDef("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PublicAsPrefix, "'U_RefreshPage'")]
	[MethodDef("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PublicAsPrefix, "'U_StartPage'")]
	[MethodDef("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PublicAsPrefix, "'U_OpenPage'")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PublicAsPrefix, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.AllPublic, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.AllPublic, "AttributeName", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.AllPublic, "CurrentColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.AllPublic, "GridConfiguration", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.AllPublic, "GridColumnSelectedByDefault", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.AllPublic, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.AllPublic, "SavedGridView", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.AllPublic, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.AllPublic, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.AllPublic, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.AllPublic, "PopOverControlsItem", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.AllPublic, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.AllPublic, "ModalEventReturnValues", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.AllPublic, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.AllPublic, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.AllPublic, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.AllPublic, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.AllPublic, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.AllPublic, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.AllPublic, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.AllPublic, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.AllPublic, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.AllPublic, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.AllPublic, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.AllPublic, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.AllPublic, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.AllPublic, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.AllPublic, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.AllPublic, "ServerDateVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.AllPublic, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.AllPublic, "GridStateKey", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmYes", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "PopOver_WC", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Confirm_Hidden_ActionsTable", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.AllPublic, "HttpRequest", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.AllPublic, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.AllPublic, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.AllPublic, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.AllPublic, "TrnContext", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	}
}

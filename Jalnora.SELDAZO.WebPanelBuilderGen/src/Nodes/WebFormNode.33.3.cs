/*
 * Declares the web form root node of the panel designer, together with the variables, controls and
 * events that code generated from it may receive, named for wizards, modal windows, grid filters
 * and state, activity logs, confirmation dialogs, pop-overs and contextual help. That metadata is
 * carried by the attributes on the class, which inherits from BaseDesignerRootNode and implements
 * generator interfaces for variables, methods, rules, web forms, previews, commands and pop-overs.
 * The one member written here reads the automatic refresh setting from a property bag.
 */
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// NodeDefinition registers the node as WebForm, with its caption taken from the Title property
	// and its internal name hidden. Each VariableDef gives a logical name, a visibility mode and
	// the generated variable name; the MultipleFilter entries embed an {InternalName} placeholder
	// in that name, and some logical names differ from the generated ones, as SelectedByDefault
	// becomes GridColumnSelectedByDefault. ControlDefs map logical names to class-typed controls
	// such as K2BT_ConfirmDialog. MethodDefs mark the quoted U_ events, such as 'U_StartPage', as
	// PrivateUserMethod, while control, global and standard events such as Start, Refresh and
	// 'ConfirmYes' are OnlyPublic.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Session")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hide, "HttpRequest", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hide, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hide, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hide, "TrnContextAtt", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.OnlyExactlyMatch, "InCollection")]
	[VariableDef("Window", VariableVisibilityType_Enum.Hide, "Window", false)]

	///Wizard
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hide, "WizardStepCompleted")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hide, "WizardMainSDT")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hide, "WizardData")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hide, "WizardItemIndex")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hide, "WizardItemInCollection")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hide, "ModalWindowOrigin")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hide, "ConfirmationRequired")]

	///Modal
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hide, "ServerNowVariable")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hide, "ServerDateVariable")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hide, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hide, "ModalEventProgramName")]

	///Grid filters
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hide, "GridStateKey")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hide, "GridStateFilterValue")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hide, "PopOverSelectedUrl")]

	///MultipleFilter
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hide, "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Hide, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Hide, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hide, "FoundColumn")]

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hide, "CurrentColumn")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hide, "ColumnTitle")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hide, "AttributeName")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hide, "GridColumnSelectedByDefault")]


	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hide, "GridConfiguration")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hide, "GridColumns")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hide, "GridColumn")]
	[VariableDef("GridState", VariableVisibilityType_Enum.OnlyExactlyMatch, "GridState")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hide, "SavedGridView")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hide, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.OnlyExactlyMatch, "ConfirmationSubId")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hide, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hide, "PopOverControlsItem")]

	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.OnlyExactlyMatch, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hide, "ControlsListItem")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.OnlyExactlyMatch, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.OnlyExactlyMatch, "ActivityListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.OnlyExactlyMatch, "MultiRowCurrentIndex")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.OnlyExactlyMatch, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hide, "LineSeparatorControlsListItem")]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Class, ControlVisibilityType_Enum.NotHide, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Class, ControlVisibilityType_Enum.NotHide, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Class, ControlVisibilityType_Enum.NotHide, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Class, ControlVisibilityType_Enum.NotHide, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Class, ControlVisibilityType_Enum.NotHide, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Class, ControlVisibilityType_Enum.NotHide, "PopOver_Section", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Class, ControlVisibilityType_Enum.NotHide, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Class, ControlVisibilityType_Enum.NotHide, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Class, ControlVisibilityType_Enum.NotHide, "ContextHelpUserControl", true)]

	[MethodDef("ConfirmDialogOK", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.OnlyExactlyMatch, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.OnlyExactlyMatch, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("ConfirmYes", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.OnlyExactlyMatch, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.OnlyExactlyMatch, "'ConfirmNo'")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.GenerateAlways, "PopOver_UC.ClearComponent")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.GenerateAlways, "PopOver_UC.ActivateComponent")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.GenerateAlways, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.GenerateAlways, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("StartPage", MethodType_Enum.PrivateUserMethod, MethodVisibilityType_Enum.NotHide, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.PrivateUserMethod, MethodVisibilityType_Enum.NotHide, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.PrivateUserMethod, MethodVisibilityType_Enum.NotHide, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.GenerateAlways, "Refresh", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.GenerateAlways, "K2BT_ModalWindow.OnClose")]
	[MethodDef("Start", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.GenerateAlways, "Start", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.OnlyPublic, MethodVisibilityType_Enum.OnlyExactlyMatch, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.PrivateUserMethod, MethodVisibilityType_Enum.NotHide, "'U_WizardConfirm'")]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IVariablesDefinitionGenerator,
		IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
		IHTMLFormProcessor,
		IDynamicVariablesGenerator,
		IPopOverGenerator,
        IForm
	{
        // Reads the automatic refresh property through WBP.GetAutomaticRefresh and returns the
        // result as object, so a caller has to cast it back to the type that getter yields.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AutomaticRefresh(object a)
        {
            // An argument that is not an IPropertyBag throws InvalidCastException here, before WBP
            // is consulted; a null reaches GetAutomaticRefresh unchanged.
            return Jalnora.Genexus.Common.Properties.WBP.GetAutomaticRefresh((IPropertyBag)a);
        }
    }
}

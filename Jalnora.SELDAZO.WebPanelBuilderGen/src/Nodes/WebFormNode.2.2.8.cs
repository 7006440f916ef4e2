using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the controls, methods and variables the designer knows on a web
	// form. The last argument of each attribute is a boolean flag. Attribute order has no meaning
	// in C#, so entries can be regrouped freely.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Declare, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Declare, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Declare, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Declare, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Declare, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]//El array de controles para la ayuda contextual
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
        [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]// Key para serializar el GridState
        [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]//El item de array de controles para la ayuda contextual
        [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
        [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
		[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
		[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
		[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]//objeto contexto para la configuracion de la grilla
		[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
		[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
		[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
		[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]//si es wizard tiene esta variable se usa como el indice del item de array
		[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
		[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
		[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]//La lista actividades a mostrar
		[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]//El item de la lista actividades a mostrar
		[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
		[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
		[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
		[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
		[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]//El item de columnas de la grilla.
		[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
		[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true)]//SDT de valores de los filtros seleccionados.
		[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]//Flag de seleccionada por defecto.
		[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]//Columna de la grilla: nombre de atributo correpondiente.
		[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]//Columna de la grilla: titulo.
		[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true)]//Item de la SDT de valores de los filtros seleccionados.
		[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]//Item de la SDT de filtros de tipo select multiple.
		[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]//Si el web form online requiere confirmacion
		[VariableDef("ActivityLogProperties")]//Lista de propiedades de log de actividad.
		[VariableDef("ActivityLogProperty")]//Item de la de propiedades de log de actividad.
		[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]//SDT que contiene los datos a cargar en los filtros de popover
		[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]//SDT que contiene los datos de las columnas de la grilla
		[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]//Puntero a la columna actual del sdt de columnas
		[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]//Columna encontrada en el sdt de columnas
		[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]//Item de SDT que contiene los datos a cargar en los filtros de popover
		[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
		[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
		[MethodDef("Refresh", MethodType_Enum.Declare, MethodVisibilityType_Enum.Public, "Refresh", false)]
		[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
		[MethodDef("Start", MethodType_Enum.Declare, MethodVisibilityType_Enum.Public, "Start", false)]
		[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]//El array de controles para los separator
		[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]//El item de array de controles para el separator
		public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
	}
}

/*
 * Declares, through attributes, the controls, variables and events that the web form node
 * registers, and adds two accessors and one code-generation method to the class. HttpOutCollection
 * reads the HTTPOut member of HelperCollection each time it is accessed. WizardMainNode wraps
 * GetWizardMainNode and turns a null result into an exception, so a caller either gets a node or
 * an error and never null. GenerateActivityLogCode adds nothing of its own: it forwards its three
 * arguments, together with the node's _SecurityItems, KBObject, a formatted permission part and
 * _RulesCodeContainer, to ActivityLog.LogUnauthorizedObjectAccess. The attribute list sits on the
 * class itself, so the names it registers apply to every WebFormNode.
 */
using System;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.Common;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Helpers.Templates;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Runtime.CompilerServices;


	// NodeDefinition registers the node under "WebForm" with an icon resource and "Title" as its
	// caption property, and hides the internal name. Each ControlDef, VariableDef and MethodDef
	// that follows pairs a logical key, the first argument, with the name written into the
	// generated object, passed as the later string argument; code that looks an item up by key
	// depends on both strings, so renaming either one changes what is found or emitted. MethodDef
	// entries come in two kinds: events bound to control or global event names such as
	// "K2BT_ModalWindow.OnClose", and subroutines named in quotes such as "'U_StartPage'". Their
	// visibility is HardCoded, Private or Subroutine. Several VariableDef entries give only a key,
	// with no generated name or visibility. The closing boolean is true on most entries and false
	// on the Start, Refresh, StartPage, RefreshPage, OpenPage, Window, TrnContext, TrnContextAtt,
	// Message and HttpRequest entries.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("ModalWebComponent", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.HardCoded, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.HardCoded, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.HardCoded, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.HardCoded, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.HardCoded, "PopOver_UC.ClearComponent", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.HardCoded, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.HardCoded, "Start", false)]
    [VariableDef("Guid")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Session")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("OutFile")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, 
		IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // This is an expression-bodied property, so it holds no state of its own. Each read
        // returns whatever HelperCollection.HTTPOut holds at that moment, and a later change to
        // HelperCollection shows up on the next access.
        public HTTPOutHelperCollection HttpOutCollection => HelperCollection.HTTPOut;

        // GetWizardMainNode is called again on every read, and nothing is cached here. When it
        // returns null, a plain Exception with Messages.WizardStep_MainHasNotReference is thrown.
        // Code that must cope with a form that has no wizard main node should therefore call
        // GetWizardMainNode and test for null, instead of catching the exception from this
        // property.
        public WizardMainNode WizardMainNode => GetWizardMainNode() ?? throw new Exception(Messages.WizardStep_MainHasNotReference);

        /// <summary>
        /// Generates log statements in case of unauthorized access through the panel usage.
        /// </summary>
        /// <param name="activityLogClass"> Info about the object accessed </param>
		/// <param name="activityLogValue"></param>
		/// <param name="additionalValues"></param>
        public void GenerateActivityLogCode(string activityLogClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems additionalValues = ActivityLogDefaultItems.None)
		{
			// The call passes activityLogClass, activityLogValue and additionalValues through
			// unchanged. additionalValues defaults to ActivityLogDefaultItems.None, so callers
			// with no extra items can leave it out. The node's own context is added after them:
			// _SecurityItems and KBObject describe the secured object, and the permission argument
			// is ActivityLog.GetPermissionFromActivityElementsName after formatting by
			// FormatRulePart on the shared GenerationHelperFunctions instance. _RulesCodeContainer
			// comes last. This method returns nothing and keeps no state, so whatever it produces
			// comes only from what LogUnauthorizedObjectAccess does with these arguments. Calling
			// it twice repeats that call with the same container.
			ActivityLog.LogUnauthorizedObjectAccess(activityLogClass, activityLogValue, additionalValues, _SecurityItems, KBObject, GenerationHelperFunctions.Instance.FormatRulePart(ActivityLog.GetPermissionFromActivityElementsName), _RulesCodeContainer);
		}
    }
}

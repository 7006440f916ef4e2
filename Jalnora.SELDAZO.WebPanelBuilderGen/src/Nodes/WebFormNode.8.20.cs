/*
 * Builds fragments of event source code as text for a web form node and appends each fragment to a
 * StringBuilder supplied by the caller, rather than returning strings. One helper emits an
 * authorization block around an activity list, but only when security code is available. Two
 * helpers walk every Action and Actions descendant and collect each one's own initialization text,
 * one for the Start event and one for Refresh. One helper resets the conditional-confirmation
 * state. The emitted text names variables through GetVarWithPrefix and the names declared in the
 * class attributes, and since no helper clears the builder, the caller decides where each fragment
 * lands and in what order.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.UIElements.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using k2bGenerator = Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;
using Artech.Genexus.Common.UIElements;
using Artech.Genexus.Common.Parts.WorkWithPlusColumns;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Helpers.Dependency;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Packages.LayoutEngine.Nodes.NodesDef;
using Jalnora.SELDAZO.Packages.LayoutEngine.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef names a member the generated form gets, and
	// variables also map to a generation property name. Window, HttpRequest, TrnContextAtt,
	// TrnContext and Message set GenerationPropertySerialize to false, while the other variables
	// set it to true or leave it unset. ActivityList, ConfirmationRequired and ConfirmationSubId
	// are declared here and are also named in the emitted text below, so renaming one side alone
	// would leave the generated code referring to a name not declared here.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, GenerationPropertyName = "ColumnTitle", GenerationPropertySerialize = true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, GenerationPropertyName = "AttributeName", GenerationPropertySerialize = true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, GenerationPropertyName = "GridColumnSelectedByDefault", GenerationPropertySerialize = true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, GenerationPropertyName = "GridConfiguration", GenerationPropertySerialize = true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, GenerationPropertyName = "CurrentColumn", GenerationPropertySerialize = true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, GenerationPropertyName = "PopOverControls", GenerationPropertySerialize = true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, GenerationPropertyName = "SavedGridView", GenerationPropertySerialize = true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, GenerationPropertyName = "FoundColumn", GenerationPropertySerialize = true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, GenerationPropertyName = "GridColumns", GenerationPropertySerialize = true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, GenerationPropertyName = "PopOverControlsItem", GenerationPropertySerialize = true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, GenerationPropertyName = "PopOverSelectedUrl", GenerationPropertySerialize = true)]
	[MethodDef("Refresh", MethodType_Enum.Void, MethodVisibilityType_Enum.PrivateUsr, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Void, MethodVisibilityType_Enum.PrivateUsr, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, GenerationPropertyName = "ModalEventProgramName", GenerationPropertySerialize = true)]
	[MethodDef("RefreshPage", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, GenerationPropertyName = "ModalEventReturnValues", GenerationPropertySerialize = true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, GenerationPropertyName = "K2BFilterValuesSDTItem_{InternalName}", GenerationPropertySerialize = true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, GenerationPropertyName = "K2BFilterValuesSDT_{InternalName}", GenerationPropertySerialize = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, GenerationPropertyName = "GridColumn", GenerationPropertySerialize = true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, GenerationPropertyName = "ModalWindowOrigin", GenerationPropertySerialize = true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, GenerationPropertyName = "MultipleFilterItem_{InternalName}", GenerationPropertySerialize = true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PrivateUsr, GenerationPropertyName = "ActivityListItem", GenerationPropertySerialize = true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, GenerationPropertyName = "ConfirmationRequired", GenerationPropertySerialize = true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, GenerationPropertyName = "ConfirmMessage", GenerationPropertySerialize = true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, GenerationPropertyName = "Window", GenerationPropertySerialize = false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PrivateUsr, GenerationPropertyName = "ConfirmationSubId", GenerationPropertySerialize = true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PrivateUsr, GenerationPropertyName = "ActivityList", GenerationPropertySerialize = true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PrivateUsr, GenerationPropertyName = "ControlsList", GenerationPropertySerialize = true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, GenerationPropertyName = "HttpRequest", GenerationPropertySerialize = false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PrivateUsr, GenerationPropertyName = "MultiRowCurrentIndex", GenerationPropertySerialize = true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PrivateUsr, GenerationPropertyName = "InCollection", GenerationPropertySerialize = true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, GenerationPropertyName = "ControlsListItem", GenerationPropertySerialize = true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PrivateUsr, GenerationPropertyName = "LineSeparatorControlsList", GenerationPropertySerialize = true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, GenerationPropertyName = "LineSeparatorControlsListItem", GenerationPropertySerialize = true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, GenerationPropertyName = "WizardStepCompleted", GenerationPropertySerialize = true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, GenerationPropertyName = "WizardData", GenerationPropertySerialize = true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, GenerationPropertyName = "ServerNowVariable", GenerationPropertySerialize = true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, GenerationPropertyName = "WizardItemIndex", GenerationPropertySerialize = true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, GenerationPropertyName = "WizardItemInCollection", GenerationPropertySerialize = true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, GenerationPropertyName = "WizardMainSDT", GenerationPropertySerialize = true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, GenerationPropertyName = "ServerDateVariable", GenerationPropertySerialize = true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, GenerationPropertyName = "TrnContextAtt", GenerationPropertySerialize = false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, GenerationPropertyName = "TrnContext", GenerationPropertySerialize = false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Public, GenerationPropertyName = "Message", GenerationPropertySerialize = false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, GenerationPropertyName = "GridStateFilterValue", GenerationPropertySerialize = true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.PrivateUsr, GenerationPropertyName = "GridState", GenerationPropertySerialize = true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, GenerationPropertyName = "GridStateKey", GenerationPropertySerialize = true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Void, MethodVisibilityType_Enum.PrivateUsr, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Void, MethodVisibilityType_Enum.PrivateUsr, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Void, MethodVisibilityType_Enum.PrivateUsr, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Void, MethodVisibilityType_Enum.PrivateUsr, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Void, MethodVisibilityType_Enum.PrivateUsr, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// -------------------------------------------------------------------------
		// -------------------------------------------------------------------------
		#region Methods_Code
		// -------------------------------------------------------------------------
		// -------------------------------------------------------------------------

		#region Events initialize code

		// -------------------------------------------------------------------------

		protected void CodeCheckAllSecurity(StringBuilder sb)
		{
			// securityCode and securityCodeDecl are out values from GetSecurityCode, and they are
			// only read when it returns true, so their content after a false return does not
			// matter.
			string securityCode;
			string securityCodeDecl;
			int codeCount;

			// GetSecurityCode is called with an empty string and 1. When it returns false nothing
			// at all is appended, so the form gets no activity list creation and no authorization
			// call.
			if (GetSecurityCode("", 1, out securityCode, out securityCodeDecl, out codeCount))
			{
				// Each format string starts with a line break inside the verbatim literal, so
				// every fragment begins on its own line after whatever the builder already holds.
				// The list is created first so that the security statements and the authorization
				// call that follow start from a new list.
				sb.AppendFormat(@"
&{0} = new K2BActivityList()", this.GetVarWithPrefix("ActivityList"));

				// The security statements sit between the list's creation and the call that checks
				// it, so whatever they do with the list is in place before the check runs.
				sb.AppendFormat(@"
{0}", securityCode);

				// The same prefixed variable name is used here as at creation, so both emitted
				// lines refer to one variable.
				sb.AppendFormat(@"
K2BIsAuthorizedActivityList.Call(&{0})", this.GetVarWithPrefix("ActivityList"));

				// securityCodeDecl is emitted last, after the authorization call, keeping the
				// order: create, security statements, authorization call, then this block.
				sb.AppendFormat(@"
{0}", securityCodeDecl);
			}
		}

		// -------------------------------------------------------------------------

		protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
		{
			// The foreach casts each selected element to IInitialize, so a matching element that
			// does not implement it throws InvalidCastException here. The path selects Action
			// elements at any depth below this node, not just direct children.
			foreach (IInitialize action in base.SelectElements(".//Action"))
			{
				// The empty string and two nulls are fixed arguments, and Event_Type.Start is the
				// only thing that sets this call apart from the Refresh variant. Each element's
				// returned text is appended as is, with no separator added here.
				sb.Append(action.Initialize("", Event_Type.Start, null, null));
			}

			// Actions elements get a second pass, so all Action output comes before all Actions
			// output, however they are nested. For example, Actions A1 holding Action B1, plus a
			// standalone Action B2, yields the text for B1 and B2 (in the order SelectElements
			// returns them) and then the text for A1.
			foreach (IInitialize actions in base.SelectElements(".//Actions"))
			{
				sb.Append(actions.Initialize("", Event_Type.Start, null, null));
			}
		}

		// -------------------------------------------------------------------------

		protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
		{
			// This runs the same two passes as the Start variant but with Event_Type.Refresh. A
			// change to the selection paths or their order should be made in both methods so Start
			// and Refresh output stay consistent.
			foreach (IInitialize action in base.SelectElements(".//Action"))
			{
				// The fixed arguments are the same as for Start, and only the event type differs.
				sb.Append(action.Initialize("", Event_Type.Refresh, null, null));
			}

			// As in the Start variant, Actions elements are handled after every Action element has
			// been appended.
			foreach (IInitialize actions in base.SelectElements(".//Actions"))
			{
				sb.Append(actions.Initialize("", Event_Type.Refresh, null, null));
			}
		}

		// ------------------------------------------------------------------------

		protected void InitializeConditionalConfirm(StringBuilder sb)
		{
			// When HasConditionalConfirm returns false, nothing is appended and neither
			// confirmation variable is touched in the generated code.
			if (HasConditionalConfirm())
			{
				// ConfirmationRequired is set to False in the generated event, so it starts from
				// false whenever this fragment runs.
				sb.AppendFormat(@"
&{0} = False", this.GetVarWithPrefix("ConfirmationRequired"));

				// The visibility line is skipped only for the Html generator and is emitted for
				// every other WebFormGenerators_Enum value.
				if (WebFormGenerator != WebFormGenerators_Enum.Html)
				{
					// Hides the item named by the prefixed ConfirmationSubId, built with the same
					// prefix helper as the ConfirmationRequired line above.
					sb.AppendFormat(@"
&{0}.Visible = False", this.GetVarWithPrefix("ConfirmationSubId"));
				}
			}
		}
        #endregion

		#endregion
		
	}
}

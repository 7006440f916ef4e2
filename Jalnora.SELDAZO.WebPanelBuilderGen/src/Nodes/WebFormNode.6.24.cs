/*
 * Builds pieces of generated source text for a web form designer node. It covers three jobs: the
 * refresh-time initialization of its actions, the reset of the conditional-confirmation state, and
 * the bodies of the confirm and cancel events. Some builders append to a StringBuilder the caller
 * passes in, and others return a string, or null when there is nothing to produce. Object names
 * come from GetObjectReferenceInCurrentContext, using keys declared in the class attributes such
 * as ConfirmationSubId and ConditionalConfirmDialog. The WebFormGenerator mode decides which event
 * pair carries the confirmation logic: WebPanelOnly fills ConfirmYes and ConfirmNo, Desktop fills
 * the dialog OK and Cancel handlers, and the other pair returns null.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Artech.Common.Framework.Options;
	using Artech.Common.Framework.Library.Serialization;
	using System.Xml.Serialization;
	using Artech.Common.Helpers.XPath;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Common.Framework;
	using Artech.Common.Helpers.Code;
	using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelTemplates;
	using Artech.Genexus.Common.Collections;
	using Artech.Architecture.Common.Entities;
	using Artech.Common.Util;
	using Artech.Common.Helpers.Errors;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.StructureGenerators;

	// The class attributes register the node kind and declare, by key, the controls, variables and
	// events that the generated object may contain. Keys such as ConditionalConfirmDialog,
	// ConfirmationRequired and ConfirmationSubId are the ones the methods below resolve through
	// GetObjectReferenceInCurrentContext. Each MethodDef pairs a key with the event it names, for
	// example ConfirmYes with 'ConfirmYes' and ConfirmDialogOK with
	// K2BT_ConfirmDialog.OnOKClicked. BaseDesignerNodeMethodImplementer on a method refers back to
	// one of those keys.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm",false,"LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false,CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ConditionalConfirmDialog",Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Specific,Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public,"K2BT_ConfirmDialog",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl",Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Specific,Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public,"LineSeparatorUserControl",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWebComponent",Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Specific,Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public,"K2BT_ModalWindowComponent",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container",Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Specific,Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public,"Table_LineSeparator_ContextHelp_Container",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWindow",Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Specific,Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public,"K2BT_ModalWindow",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName",Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Specific,Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public,"PopOver_UC",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl",Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Specific,Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public,"ContextHelpUserControl",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection",Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Specific,Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public,"PopOver_Section",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent",Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Specific,Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public,"PopOver_WC",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"WizardStepCompleted",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"WizardData",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"Window",false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public,"InCollection",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"Message",false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public,"GridState",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"TrnContext",false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"GridStateKey",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"TrnContextAtt",false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"ServerNowVariable",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"GridStateFilterValue",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"ServerDateVariable",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public,"MultiRowCurrentIndex",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"HttpRequest",false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"LineSeparatorControlsListItem",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"ConfirmationRequired",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public,"ConfirmationSubId",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"ConfirmMessage",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"ModalWindowOrigin",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public,"ActivityList",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public,"ActivityListItem",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public,"ControlsList",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ProtectedOverride,"Refresh",false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private,"GlobalEvents.K2B_WizardConfirm",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected,"'U_OpenPage'",false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected,"'U_WizardConfirm'",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected,"'U_StartPage'",false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ProtectedOverride,"PopOver_UC.ActivateComponent",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"ModalEventReturnValues",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"ModalEventProgramName",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ProtectedOverride,"Start",false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"GridColumns",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"GridConfiguration",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"CurrentColumn",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private,"'ConfirmYes'",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private,"'ConfirmNo'",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"PopOverControlsItem",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"PopOverControls",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"PopOverSelectedUrl",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"FoundColumn",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"AttributeName",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDT",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"K2BFilterValuesSDT_{InternalName}",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDTItem",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"K2BFilterValuesSDTItem_{InternalName}",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"MultipleFilterItem_{InternalName}",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"ColumnTitle",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"GridColumnSelectedByDefault",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"GridColumn",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public,"LineSeparatorControlsList",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected,"'U_RefreshPage'",false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private,"K2BT_ConfirmDialog.OnOKClicked",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private,"K2BT_ConfirmDialog.OnCancelClicked",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"SavedGridView",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"WizardItemIndex",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ProtectedOverride,"GlobalEvents.K2BT_ModalConfirmed",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ProtectedOverride,"GlobalEvents.K2BT_ModalCancelled",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ProtectedOverride,"PopOver_UC.ClearComponent",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent",Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Public,Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ProtectedOverride,"K2BT_ModalWindow.OnClose",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"WizardMainSDT",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"WizardItemInCollection",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem",Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,"ControlsListItem",true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,Jalnora.SELDAZO.Common.IForm
	{
		// Appends the Refresh-event initialization text of descendant action nodes in two passes:
		// first every single Action node, then every Actions group. Within the output, the
		// individual actions therefore always precede the groups. The texts are concatenated
		// exactly as returned, with nothing added between them. NoInlining keeps the JIT from
		// inlining the method, so it stays a distinct method at run time.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeInitializeStandAloneActionsRefresh(System.Text.StringBuilder sb)
		{
			// The XPath .//Action matches descendants at any depth, not only direct children. The
			// foreach casts each match to IInitialize, so a matched node that does not implement
			// it throws InvalidCastException at run time.
			foreach (IInitialize child in this.SelectElements(".//Action"))
			{
				// Every node receives the same arguments: an empty string, Event_Type.Refresh and
				// two nulls. Nodes therefore differ in output only through their own state.
				sb.Append(((IInitialize)child).Initialize("", Event_Type.Refresh, null, null));
			}
			// Actions group nodes get the second pass with the same call. An Actions element
			// nested inside another one is matched as well, since .//Actions also searches at any
			// depth.
			foreach (IInitialize child in this.SelectElements(".//Actions"))
			{
				sb.Append(((IInitialize)child).Initialize("", Event_Type.Refresh, null, null));
			}

		}

		// Emits the reset of the conditional-confirmation state, and appends nothing at all when
		// HasConditionalConfirm is false. For example, if the references resolve to
		// ConfirmationRequired and ConfirmationSubId, a web panel form gets two lines:
		// &ConfirmationRequired = False and &ConfirmationSubId.Visible = False.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void InitializeConditionalConfirm(System.Text.StringBuilder sb)
		{
			{
				if ((this.HasConditionalConfirm()))
				{
					// The & prefix is written here, so GetObjectReferenceInCurrentContext is
					// expected to return the bare name. Each line ends with a line break from
					// AppendLine.
					sb.AppendLine("&" + this.GetObjectReferenceInCurrentContext("ConfirmationRequired") + " = False");
					// The visibility line is skipped only for the Desktop generator. A Desktop
					// form gets just the flag reset, while WebPanelOnly and any other mode get
					// both lines.
					if ((this.WebFormGenerator != WebFormGenerators_Enum.Desktop))
					{
						sb.AppendLine("&" + this.GetObjectReferenceInCurrentContext("ConfirmationSubId") + ".Visible = False");
					}
				}
			}
		}

		// Supplies the body of the ConfirmYes event declared in the class attributes. Only the
		// WebPanelOnly generator gets content here. For Desktop, the same body goes to
		// GenerateConfirmDialogOKEvent instead, so the two never both return text for one form.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			if (this.WebFormGenerator == WebFormGenerators_Enum.WebPanelOnly)
			{
				return GenerateConfirmOKEventContents();
			}
			// Any mode other than WebPanelOnly, Desktop included, yields null here.
			return null;
		}

		// Desktop counterpart of GenerateConfirmYesEvent. It fills the
		// K2BT_ConfirmDialog.OnOKClicked handler with the same dispatch body, and returns null in
		// every other mode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ConfirmDialogOK")]
		public string GenerateConfirmDialogOKEvent()
		{
			if (this.WebFormGenerator == WebFormGenerators_Enum.Desktop)
			{
				return GenerateConfirmOKEventContents();
			}
			return null;
		}

		// Builds the body that runs when a conditional confirmation is accepted. It hides the
		// confirm dialog, then a Do Case picks the action whose UserSub equals the stored
		// ConfirmationSubId and runs it. Returns null when no descendant Action has Confirm set to
		// Conditional, so forms without such actions get no body.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateConfirmOKEventContents()
		{
			// The attribute test is an exact string match on Conditional. Actions with any other
			// Confirm value, or none, are left out of the dispatch.
			IEnumerable<BaseDesignerNode> Actions = this.SelectElements(".//Action[@Confirm = \"Conditional\"]");
			// The StringBuilder is created only after this check, so the empty case allocates
			// nothing and returns null rather than an empty string.
			if (Actions.Any())
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				// The dialog is hidden before the Do Case, so that line runs whichever branch is
				// taken, including when no Case matches.
				sb.AppendLine(this.GetObjectReferenceInCurrentContext("ConditionalConfirmDialog") + ".Visible = False");
				sb.AppendLine("Do Case");
				// Each match is cast to ActionNode, so a node found by the query that is not an
				// ActionNode throws InvalidCastException. Two actions with the same UserSub
				// produce two Case lines with the same test.
				foreach (ActionNode action in Actions)
				{
					// Example: for an action whose UserSub is U_Delete, and a reference that
					// resolves to ConfirmationSubId, the emitted line reads Case
					// &ConfirmationSubId = !"U_Delete", with the ! written before the quoted
					// literal as part of the text.
					sb.AppendLine("Case &" + this.GetObjectReferenceInCurrentContext("ConfirmationSubId") + " = !\"" + action.UserSub + "\"");
					// When UseActionSub is set, the branch is a single Do of the action's
					// SetRowPosition value, and no action call is generated for it.
					if ((action.UseActionSub))
					{
						sb.AppendLine("Do " + action.SetRowPosition);
					}
					else
					{
						// Otherwise the action call is built from the action's command,
						// parameters, context, target, transaction mode and tId, using this form's
						// RuleGenerator. The same sb is passed along to receive the generated
						// text.
						ActionExecution.GenerateActionCall(action.Command.Action, action.Parameters, action.Ctx, action.Target, action.TrnMode, action.tId, this.RuleGenerator, sb);
						// The order is fixed: the generated call text comes first, followed by the
						// Do of the action's UserSub.
						sb.AppendLine("Do " + action.UserSub);
					}
				}
				// EndCase closes the block opened above. Since every line is written with
				// AppendLine, the returned text ends with a line break.
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}
	

		// Supplies the ConfirmNo event body for WebPanelOnly forms through
		// GenerateConfirmCancelEventContents, mirroring the ConfirmYes split. It returns null in
		// every other mode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			if (this.WebFormGenerator == WebFormGenerators_Enum.WebPanelOnly)
			{
				return GenerateConfirmCancelEventContents();
			}
			return null;
		}

		// Desktop counterpart of GenerateConfirmNoEvent, bound through its key to the
		// K2BT_ConfirmDialog.OnCancelClicked event declared on the class. It shares the cancel
		// body and returns null outside Desktop.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ConfirmDialogCancel")]
		public string GenerateConfirmDialogCancelEvent()
		{
			if (this.WebFormGenerator == WebFormGenerators_Enum.Desktop)
			{
				return GenerateConfirmCancelEventContents();
			}
			return null;
		}
}

}

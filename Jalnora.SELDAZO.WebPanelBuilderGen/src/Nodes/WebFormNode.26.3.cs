/*
 * Answers the questions a web form's generators ask about its root design node. It reports which
 * form variables, variable definitions and wizard-only variables the form contributes. It also
 * checks the node tree for features such as conditional confirmation, date range filters, runtime
 * column selection and grid configuration. Most checks run path searches over descendant nodes
 * through SelectElements and SelectSingleElement, or read properties of the owning KBObject.
 * Wizard membership is found by loading the panel named in WizardMainPanel, taking the root of its
 * designer part and asking that root's wizard main node for its related panels.
 * GetDynamicVariables adds anything only when that membership check passes.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes below declare the fixed members this node can emit: events and user
	// subroutines through MethodDef, controls through ControlDef, and variables through
	// VariableDef. Each one pairs an internal name with a kind or visibility and a target name.
	// Some variable target names carry an {InternalName} placeholder in braces, while a few
	// VariableDef entries give only a name.
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.External, @"GlobalEvents.K2BT_ModalConfirmed", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.External, @"GlobalEvents.K2BT_ModalCancelled", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.External, @"PopOver_UC.ClearComponent", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserThing, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, @"'U_WizardConfirm'", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.External, @"PopOver_UC.ActivateComponent", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.External, @"K2BT_ModalWindow.OnClose", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserThing, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, @"'U_OpenPage'", false)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.External, @"Refresh", false)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserThing, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, @"'U_StartPage'", false)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, @"'ConfirmNo'", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, @"'ConfirmYes'", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, @"K2BT_ConfirmDialog.OnCancelClicked", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserThing, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, @"'U_RefreshPage'", false)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, @"K2BT_ConfirmDialog.OnOKClicked", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, @"GlobalEvents.K2B_WizardConfirm", true)]
	[global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, global::Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.External, @"Start", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Common, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Common, "PopOver_Section", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Common, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Common, "PopOver_WC", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Common, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Common, "PopOver_UC", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWebComponent", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Common, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Common, "K2BT_ModalWindowComponent", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Common, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Common, "ContextHelpUserControl", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWindow", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Common, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Common, "K2BT_ModalWindow", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ConditionalConfirmDialog", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Common, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Common, "K2BT_ConfirmDialog", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Common, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Common, "LineSeparatorUserControl", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Common, global::Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Common, "Table_LineSeparator_ContextHelp_Container", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "WizardStepCompleted", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "PopOverSelectedUrl", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "FoundColumn", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "PopOverControlsItem", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "ModalWindowOrigin", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "MultipleFilterItem_{InternalName}", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "GridColumns", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "CurrentColumn", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "AttributeName", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "WizardItemInCollection", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "WizardItemIndex", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "SavedGridView", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "GridColumnSelectedByDefault", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "GridConfiguration", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "ColumnTitle", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDTItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "ModalEventProgramName", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "WizardData", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "ModalEventReturnValues", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Standard, "ActivityListItem", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "ServerNowVariable", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "GridStateFilterValue", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "ServerDateVariable", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "GridStateKey", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "ConfirmMessage", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "ConfirmationRequired", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Standard, "LineSeparatorControlsList", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Standard, "GridState", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "ControlsListItem", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Standard, "ControlsList", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "WizardMainSDT", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Standard, "ConfirmationSubId", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "LineSeparatorControlsListItem", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Standard, "MultiRowCurrentIndex", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "HttpRequest", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "TrnContext", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "TrnContextAtt", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "Message", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Standard, "InCollection", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "Window", false)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "PopOverControls", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Standard, "ActivityList", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "GridColumn", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDT", global::Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ExternalUseInWizard, "K2BFilterValuesSDT_{InternalName}", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	public partial class WebFormNode : global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, global::Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, global::Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, global::Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, global::Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator
		, global::Jalnora.SELDAZO.Common.IForm
	{
		
		// Walks every entry registered in VariablesServer.Collection, resolves each entry's value
		// through VariablesServer.Resolver, and yields only the results that are FormVariable
		// instances. Any other Variable kind is skipped without error. Because this is an
		// iterator, nothing is resolved until the caller enumerates the sequence.
		public System.Collections.Generic.IEnumerable<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(global::Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// Only the value of each pair is used; the string key plays no part in the result.
			foreach (System.Collections.Generic.KeyValuePair<string, global::Jalnora.Architecture.Common.Services.CollectionElementNEvent> kvp in this.VariablesServer.Collection)
			{
				// If the resolver returns null, the type test below fails and the entry is
				// skipped, so nulls never reach the caller.
				Jalnora.SELDAZO.ObjectDesigner.Generator.Variable var = this.VariablesServer.Resolver.Resolve(kvp.Value);
				if (var is Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable)
				{
					yield return ((Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable)var);
				}
			}
		}
		
		
		// Builds the set of extra variable definitions the form needs, starting from an empty
		// sequence. It returns that empty sequence when neither condition holds. Union drops
		// duplicates by the element type's equality. A definition supplied by both helpers
		// therefore appears once, and the union itself is evaluated lazily when the result is
		// enumerated.
		public System.Collections.Generic.IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
		{
			var result = Enumerable.Empty<LanviRa.Utils.VariableDefinition>();
			// Modal window variable definitions are added only when ContainsK2BControlWithAddItem
			// reports such a control on this form.
			if (ContainsK2BControlWithAddItem())
			{
				result = result.Union(K2B.Common.Helpers.ModalWindowHelper.GetVariableDefinitions(this.Model));
			}
			// Activity log variables are needed when the form-level setting is Yes or any single
			// action has it set to Yes. The || short-circuits: with the form set to Yes, the
			// action tree is never walked. With the form set to No and one action inside a group
			// set to Yes, GetActionNodes reaches that action through the group and the variables
			// are still added.
			if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes
				|| GetActionNodes().Any(x => x.ActivityLog == LanviRa.Utils.ActivityLogValue.Yes))
			{
				result = result.Union(LanviRa.Utils.ActivityLog.Variables());
			}
			return result;
		}
		
		
		// Flattens every Action and ActionGroup below this node into ActionNode instances,
		// expanding each group into its DestActions. Any match that is not an ActionNode is cast
		// to ActionGroupNode, and every group member is cast to ActionNode. An element of another
		// type makes the cast throw InvalidCastException during enumeration.
		private IEnumerable<ActionNode> GetActionNodes()
		{
			foreach (var action in SelectElements<BaseActionNode>(".//Action | .//ActionGroup"))
			{
				if (action is ActionNode)
				{
					yield return (ActionNode)action;
				}
				else
				{
					ActionGroupNode actionGroupNode = (ActionGroupNode)action;
					foreach (var groupAction in actionGroupNode.DestActions)
					{
						yield return (ActionNode)groupAction;
					}
				}
			}
		}
		
		
		// Delegates entirely to PopOverHelper, passing this node and the model of its KBObject,
		// and returns the helper's string unchanged.
		private string GetAbstractPopOverControls()
		{
			return global::Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.GetAbstractPopOverControls(this, this.KBObject.Model);
		}
		
		// Returns an empty collection for panels outside a wizard. Inside one, it gathers the
		// wizard SDT field names and checks every grid at any depth with
		// ShouldGenerateSelectionInitialization. For each grid that passes, it adds one
		// ExternalUseInWizard variable. For a grid with internal name Grid1, the variable's
		// internal and pattern names are both WizardSDT_Grid1.
		public System.Collections.Generic.ICollection<Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute> GetDynamicVariables()
		{
			System.Collections.ObjectModel.Collection<VariableDefAttribute> result = new System.Collections.ObjectModel.Collection<VariableDefAttribute>();
			if (this.IsInsideWizard())
			{
				// These two collections start empty and are filled by GetWizardSDTFields; both
				// must exist before that call.
				Jalnora.Common.Collections.BaseCollection<string> wizardSDTFields = new Jalnora.Common.Collections.BaseCollection<string>();
				Jalnora.Common.Collections.BaseCollection<string> wizardSDTItemFields = new Jalnora.Common.Collections.BaseCollection<string>();
				// After this call, only the item field list is consulted, as the second argument
				// of the per-grid check.
				this.GetWizardSDTFields(wizardSDTFields, wizardSDTItemFields);
				// SelectGrids includes nested grids, so a grid inside another grid can also
				// receive its own wizard item variable.
				foreach (BaseGridNode selectedGridNode in this.SelectGrids())
				{
					if (this.ShouldGenerateSelectionInitialization(selectedGridNode, wizardSDTItemFields))
					{
						string sdtItemInternalName = this.GetWizardSDTItemInternalName(selectedGridNode.InternalName);
						string sdtItemName = this.GetWizardSDTItemPatternName(selectedGridNode.InternalName);
						VariableDefAttribute wizardItemVarDef = new VariableDefAttribute(sdtItemInternalName, VariableVisibilityType_Enum.ExternalUseInWizard, sdtItemName, true);
						result.Add(wizardItemVarDef);
					}
				}
			}
			return result;
		}

		// Prefixes the given name with WizardSDT_; GetDynamicVariables passes a grid's internal
		// name here. It yields the same string as GetWizardSDTItemPatternName for the same input.
		public string GetWizardSDTItemInternalName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

		// Builds the pattern-side name with the same WizardSDT_ prefix, so the generated internal
		// name and pattern name of a wizard item variable always match.
		public string GetWizardSDTItemPatternName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

		
		// True when any Action has Confirm set to Conditional, or when the wizard main node asks
		// for conditional confirmation. The leading // searches from the document root, not from
		// this node as the .// queries elsewhere do.
		internal bool HasConditionalConfirm()
		{
			return this.SelectSingleElement("//Action[@Confirm = \"Conditional\"]") != null || this.HasWizardWithConfirm();
		}
		
		// Returns false when there is no wizard main node, so callers never have to check for null
		// themselves.
		private bool HasWizardWithConfirm()
		{
			WizardMainNode wizardMainNode = this.GetWizardMainNode();
			return wizardMainNode != null && (wizardMainNode.Confirm == K2B.WebPanelBuilderGen.PropertyDefinitions.ConfirmTypeEnum.Conditional);
		}
		
		// The && short-circuit ensures GetWizardMainNode has already returned a non-null node
		// before ShowNoButton is read on the second call. A wizard without conditional
		// confirmation therefore yields false even if ShowNoButton is set.
		private bool HasWizardWithConfirmNo()
		{
			return this.HasWizardWithConfirm() && this.GetWizardMainNode().ShowNoButton;
		}
		
		// True if any plain, free-style or layout grid at any depth has UseDateRangeFilter set;
		// with no grids, Any returns false.
		private bool IncludesSemanticDateRangeFilter()
		{
			return this.SelectGrids().Any((BaseGridNode g) => g.UseDateRangeFilter);
		}
		
		// Checks only Grid elements, never free-style or layout grids. The version test runs
		// first, so ShouldGenerateRuntimeColumnSelection is called only for grids at KB16 or
		// later. Its three out values are thrown away because only the boolean matters here.
		private bool FoundGridWithRuntimeSelection()
		{
			return this.SelectElements<GridNode>(".//Grid")
				.Any(grid => grid.KBVersion >= KBVersion.KB16 && grid.ShouldGenerateRuntimeColumnSelection(out _, out _, out _));
		}
		
		// Like the runtime selection check, this considers only Grid elements, and it returns true
		// on the first grid whose HasGridConfiguration is true.
		private bool FoundGridWithGridConfiguration()
		{
			return this.SelectElements<GridNode>(".//Grid")
				.Any(grid => grid.HasGridConfiguration());
		}
		
		// Compares the WebUX property of the KBObject with an exact, case-sensitive string
		// equality. A null or differently cased value counts as not smooth.
		internal bool HasSmoothUX()
		{
			return ((Jalnora.Common.Properties.PropertiesObject)this.KBObject).GetPropertyValue<string>("WebUX") == "SMOOTH";
		}
		
		// True only when the UI property of the KBObject is exactly VARS_CHANGE; any other value,
		// including null, gives false.
		internal bool HasAutomaticRefresh()
		{
			return ((Jalnora.Common.Properties.PropertiesObject)this.KBObject).GetPropertyValue<string>("UI") == "VARS_CHANGE";
		}
		
		// Returns all Grid, FreeStyleGrid and LayoutGrid elements at any depth below this node as
		// BaseGridNode, in the order the selection yields them.
		internal IEnumerable<BaseGridNode> SelectGrids()
		{
			return this.SelectElements<BaseGridNode>(".//Grid | .//FreeStyleGrid | .//LayoutGrid");
		}

		// Keeps only grids that are not nested inside another grid. For an outer Grid holding a
		// FreeStyleGrid, only the outer Grid is returned.
		private IEnumerable<BaseGridNode> SelectFirstLevelGrids()
		{
			return SelectGrids().Where(selectedGridNode => !selectedGridNode.IsInsideParentType<BaseGridNode>());
		}

		
		
		// Picks ResponsiveLayoutObject when the generator is ResponsiveDesign, and LayoutObject
		// for every other generator. It then loads the chosen object from the model and casts it
		// to LayoutObject.
		internal Jalnora.SELDAZO.Common.LayoutObject GetLayoutObject()
		{
			var layoutObject = WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign ?
				ResponsiveLayoutObject : LayoutObject;

			// The null-conditional operator returns null when the chosen reference is not set;
			// GetObject is not called in that case.
			return (Jalnora.SELDAZO.Common.LayoutObject)layoutObject?.GetObject(this.KBObject.Model);
		}
		
		// Decides whether this panel takes part in a wizard by asking the wizard's main panel, not
		// by anything stored on this node.
		internal bool IsInsideWizard()
		{
			if(WizardMainPanel != null)
			{
				// The main panel's object is loaded from this KBObject's model each time this
				// method runs. Its designer part may be absent, which leads to false below.
				FormDesignerPart wizardDesignerPart = WizardMainPanel.GetObject(this.KBObject.Model).Parts.Get<FormDesignerPart>();
				if (wizardDesignerPart != null && wizardDesignerPart.RootNode is WebFormNode)
				{
					// Membership means this panel's KBObject, cast to WebPanel with as, is in the
					// related panel list of the main panel's wizard node.
					WizardMainNode wizardMainNode = ((WebFormNode)wizardDesignerPart.RootNode).GetWizardMainNode();
					if (wizardMainNode.GetWizardRelatedPanels().Contains(this.KBObject as Jalnora.Genexus.Common.Objects.WebPanel))
					{
						return true;
					}
				}
			}
			
			// Reached when WizardMainPanel is unset, the main panel has no designer part, its root
			// is not a WebFormNode, or this panel is not among its related panels.
			return false;
		}
	}
}

/*
 * Part of the web form node that feeds generated web panel code. The class attributes declare the
 * variables, events, user-callable methods and controls the form contributes. The methods append
 * generated statements to a StringBuilder: the refresh steps for an SDT-backed grid, and the
 * wizard start code. GetMethodParameters supplies the argument lists for two global modal events.
 * The wizard helpers share a single lookup of the first element matched by "//WizardMain". Each of
 * them either emits nothing or returns null when no such element exists and the form is not inside
 * a wizard.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef declares one member the form contributes. The
	// first argument is the key that lookups such as GetVariableName, GetControlName and
	// GetMethodParameters use in this file. For example, ModalEventProgramName,
	// ModalEventReturnValues, WizardMainSDT, WizardData, TransactionConfirmedGlobalEvent and
	// ModalCancelledGlobalEvent are all declared here. Renaming a key here without updating those
	// lookups breaks them.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.WritableHidden, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.WritableHidden, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WritableHidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.WritableHidden, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.WritableHidden, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.WritableHidden, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.WritableHidden, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.WritableHidden, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.WritableHidden, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.WritableHidden, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WritableHidden, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ModifyHidden, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ModifyHidden, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.WritableHidden, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserCallable, MethodVisibilityType_Enum.UserPublic, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.UserCallable, MethodVisibilityType_Enum.UserPublic, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserCallable, MethodVisibilityType_Enum.UserPublic, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.WritableHidden, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.WritableHidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.WritableHidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.WritableHidden, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.WritableHidden, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WritableHidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ReadOnly, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WritableHidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WritableHidden, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.WritableHidden, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ReadOnly, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ReadOnly, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ReadOnly, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.WritableHidden, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ReadOnly, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ReadOnly, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WritableHidden, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ReadOnly, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WritableHidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.WritableHidden, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.WritableHidden, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WritableHidden, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WritableHidden, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WritableHidden, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WritableHidden, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WritableHidden, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WritableHidden, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.WritableHidden, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.WritableHidden, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WritableHidden, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ReadOnly, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.WritableHidden, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ModifyHidden, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ModifyHidden, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserCallable, MethodVisibilityType_Enum.UserPublic, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ModifyHidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ModifyHidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ModifyHidden, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.A_Table, ControlVisibilityType_Enum.UserOnly, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Appends a grid's SDT refresh code to sbRefresh in a fixed order: initialization, filter
		// summary, user load, default sort, paging, no-results visibility, then paging controls.
		// The order matters because each later step works on the collection the load subroutine
		// has just filled.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// Only SDT grids that do not load their own collection get code. Any other grid
			// returns before anything is written, not even the separating blank line.
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid || baseGridNode.HasCustomSDTLoad)
			{
				return;
			}
			// Separates this grid's block from whatever was already appended for earlier grids.
			sbRefresh.AppendLine();
			if (baseGridNode.HasSDTInitialization)
			{
				baseGridNode.AppendSDTInitializationCode(sbRefresh);
			}
			// The filter summary subroutine is called before the load, so the summary reflects the
			// current filters whatever the load does.
			if (baseGridNode.HasFilterSummary)
			{
				sbRefresh.AppendLine(string.Concat("Do ", baseGridNode.GetSubroutineName("UpdateFilterSummary")));
			}
			// The user load subroutine is called unconditionally once the early return is passed.
			// The sorting, paging and empty checks below all assume it has filled the SDT.
			sbRefresh.AppendLine(string.Concat("Do ", baseGridNode.GetSubroutineName("UserSDTLoad")));
			// The default sort is emitted only for a sortable grid that the user has not sorted.
			// If the user has chosen a column, that choice is not overwritten by the default
			// ordering.
			if (baseGridNode.IsSortable && !baseGridNode.IsSortedByUser)
			{
				baseGridNode.AppendSDTSortCode(sbRefresh);
			}
			// Paging runs after sorting, so a page is cut from the already ordered collection.
			if (baseGridNode.HasSDTPaging)
			{
				sbRefresh.AppendLine();
				baseGridNode.AppendSDTPagingCode(sbRefresh);
			}
			// The generated If shows the no-results table only on page 1 with an empty collection.
			// For example, CurrentPage = 1 with Count = 0 makes it visible. CurrentPage = 2 with
			// Count = 0, or page 1 with 5 items, hides it.
			if (baseGridNode.HasNoResultsFoundTable)
			{
				sbRefresh.AppendLine(string.Concat("If &", baseGridNode.GetVariableName("CurrentPage"), " = 1 and &", baseGridNode.GetVariableName("SDTVariable"), ".Count = 0"));
				sbRefresh.AppendLine(string.Concat(baseGridNode.GetControlName("NoResultsFoundTableName"), ".Visible = True"));
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine(string.Concat(baseGridNode.GetControlName("NoResultsFoundTableName"), ".Visible = False"));
				sbRefresh.AppendLine("EndIf");
			}
			// Paging controls are refreshed last, after the count and page checks above.
			if (baseGridNode.ShowPagingControls)
			{
				sbRefresh.AppendLine(string.Concat("Do ", baseGridNode.GetSubroutineName("UpdatePagingControls")));
			}
		}

		// Supplies the generated argument list for a declared method by matching its Name.
		// TransactionConfirmedGlobalEvent gets two arguments: the program-name variable and the
		// return-values variable, each prefixed with "&" and separated by ", ".
		// ModalCancelledGlobalEvent gets only the program-name variable. Every other name yields
		// null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			string result = method.Name;
			if (result == "TransactionConfirmedGlobalEvent")
			{
				return string.Concat("&", GetVariableName("ModalEventProgramName"), ", &", GetVariableName("ModalEventReturnValues"));
			}
			if (result == "ModalCancelledGlobalEvent")
			{
				return string.Concat("&", GetVariableName("ModalEventProgramName"));
			}
			return null;
		}

		// Returns false for every method, whatever is passed in.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Delegates the wizard start code to the first WizardMain node. If the selection finds no
		// such node, or finds one that is not a WizardMainNode, nothing is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				wizardMainNode.AppendStartCode(sb);
			}
		}

		// Counts every element matched by "//WizardMain". GetWizardMainNode, by contrast, uses
		// only the first match, so a count above 1 means the other wizard nodes are ignored there.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			return base.SelectElements("//WizardMain").Count();
		}

		// The "as" cast yields null both when nothing matches and when the match is not a
		// WizardMainNode. Callers therefore treat null as "no wizard".
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal WizardMainNode GetWizardMainNode()
		{
			return SelectSingleElement("//WizardMain") as WizardMainNode;
		}

		// Resolves which SDT variable holds wizard data. A form inside a wizard uses its own
		// WizardMainSDT variable. Otherwise it uses the WizardSDT variable of the WizardMain node
		// it contains. With neither, the result is null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetWizardSDTVariableName()
		{
			if (IsInsideWizard())
			{
				return GetVariableName("WizardMainSDT");
			}
			// GetWizardMainNode runs the selection again on the next line, so the check and the
			// use each perform their own lookup.
			if (GetWizardMainNode() != null)
			{
				return GetWizardMainNode().GetVariableName("WizardSDT");
			}
			return null;
		}

		// Only a form inside a wizard gets this line. It emits a FromJSon call that fills the
		// WizardMainSDT variable from the serialized WizardData variable. Forms outside a wizard
		// append nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardStepStartCode(StringBuilder sb)
		{
			if (IsInsideWizard())
			{
				sb.AppendLine(string.Concat("&", GetVariableName("WizardMainSDT"), ".FromJSon(&", GetVariableName("WizardData"), ")"));
			}
		}
	}
}

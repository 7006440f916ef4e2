/*
 * Declares the controls, methods and variables that the generated web form may use, and builds the
 * list of variables for a web panel's Variables part. GetVariables is an iterator, so no code runs
 * until a caller enumerates it, and each step runs only up to the next yield. Some variables are
 * always produced: Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList and
 * ActivityListItem. Others are added only when the node tree contains matching features, such as
 * contextual help, grid options, conditional confirm, multiple selection, semantic date filters, a
 * wizard, pop-overs or activity logging. Every yielded name is the first argument of one of the
 * VariableDef attributes on the class, and for some of them the attribute's third argument differs
 * (ContextualHelpControlsList carries "ControlsList").
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;

// All ControlDef entries declare type TABLE and visibility VISIBLE, including the confirm buttons
// and the user-control entries, and their fourth argument is sometimes a different string from the
// key, for example ButtonConfirmYes paired with "I_ButtonConfirmYes".
[ControlDef("TableConditionalConfirm", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "TableConditionalConfirm", true)]
[ControlDef("Section_CondConf_Dialog", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "Section_CondConf_Dialog", true)]
[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "Section_CondConf_Dialog_Inner", true)]
[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "Confirm_Hidden_ActionsTable", true)]
[ControlDef("ButtonConfirmYes", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "I_ButtonConfirmYes", true)]
[ControlDef("ButtonConfirmNo", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "I_ButtonConfirmNo", true)]
[ControlDef("LineSeparatorUserControl", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "LineSeparatorUserControl", true)]
[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "Table_LineSeparator_ContextHelp_Container", true)]
[ControlDef("ContextHelpUserControl", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "ContextHelpUserControl", true)]

[ControlDef("PopOverUserControlName", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "PopOver_UC", true)]
[ControlDef("PopOverWebComponent", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "PopOver_WC", true)]
[ControlDef("PopOverSection", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "PopOver_Section", true)]

[MethodDef("OpenPage", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.HIDDEN, "'U_OpenPage'", false)]
[MethodDef("StartPage", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.HIDDEN, "'U_StartPage'", false)]
[MethodDef("RefreshPage", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.HIDDEN, "'U_RefreshPage'", false)]

[MethodDef("ConfirmYes", MethodType_Enum.RULE, MethodVisibilityType_Enum.RULE, "'ConfirmYes'", true)]
[MethodDef("ConfirmNo", MethodType_Enum.RULE, MethodVisibilityType_Enum.RULE, "'ConfirmNo'", true)]

[MethodDef("PopOverActivateComponent", MethodType_Enum.RULE, MethodVisibilityType_Enum.USER, "PopOver_UC.ActivateComponent", true)]
[MethodDef("PopOverClearComponent", MethodType_Enum.RULE, MethodVisibilityType_Enum.USER, "PopOver_UC.ClearComponent", true)]
[MethodDef("GlobalWizardConfirm", MethodType_Enum.RULE, MethodVisibilityType_Enum.RULE, "GlobalEvents.K2B_WizardConfirm", true)]
[MethodDef("UserWizardConfirm", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.HIDDEN, "'U_WizardConfirm'", true)]

[VariableDef("TrnContext", VariableVisibilityType_Enum.HIDDEN, "TrnContext", false)]
[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HIDDEN, "TrnContextAtt", false)]
[VariableDef("Window", VariableVisibilityType_Enum.HIDDEN, "Window", false)]
[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HIDDEN, "ConfirmationRequired", true)]
[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HIDDEN, "ConfirmMessage", true)]
[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.USER, "ConfirmationSubId", true)]
[VariableDef("Message", VariableVisibilityType_Enum.HIDDEN, "Message", false)]
[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HIDDEN, "ServerNowVariable", true)]
[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HIDDEN, "ServerDateVariable", true)]

[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HIDDEN, "LineSeparatorControlsListItem", true)]
[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.USER, "LineSeparatorControlsList", true)]
[VariableDef("HttpRequest", VariableVisibilityType_Enum.HIDDEN, "HttpRequest", false)]
[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.USER, "ControlsList", true)]
[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HIDDEN, "ControlsListItem", true)]

[VariableDef("WizardData", VariableVisibilityType_Enum.HIDDEN, "WizardData", true)]
[VariableDef("ColumnTitle", VariableVisibilityType_Enum.HIDDEN, "ColumnTitle", true)]
[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HIDDEN, "GridColumnSelectedByDefault", true)]
[VariableDef("AttributeName", VariableVisibilityType_Enum.HIDDEN, "AttributeName", true)]
[VariableDef("GridColumns", VariableVisibilityType_Enum.HIDDEN, "GridColumns", true)]
[VariableDef("CurrentColumn", VariableVisibilityType_Enum.HIDDEN, "CurrentColumn", true)]
[VariableDef("GridColumn", VariableVisibilityType_Enum.HIDDEN, "GridColumn", true)]
[MethodDef("Start", MethodType_Enum.RULE, MethodVisibilityType_Enum.USER, "Start", false)]
[MethodDef("Refresh", MethodType_Enum.RULE, MethodVisibilityType_Enum.USER, "Refresh", false)]
[VariableDef("GridStateKey", VariableVisibilityType_Enum.HIDDEN, "GridStateKey", true)]
[VariableDef("GridState", VariableVisibilityType_Enum.USER, "GridState", true)]
[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HIDDEN, "GridStateFilterValue", true)]

[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HIDDEN, "MultipleFilterItem_{InternalName}", true)]
[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.USER, "MultiRowCurrentIndex", true)]
[VariableDef("InCollection", VariableVisibilityType_Enum.USER, "InCollection", true)]
[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.HIDDEN, "K2BFilterValuesSDT_{InternalName}", true)]
[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.HIDDEN, "K2BFilterValuesSDTItem_{InternalName}", true)]
[VariableDef("FoundColumn", VariableVisibilityType_Enum.HIDDEN, "FoundColumn", true)]

[VariableDef("ActivityList", VariableVisibilityType_Enum.USER, "ActivityList", true)]
[VariableDef("ActivityListItem", VariableVisibilityType_Enum.USER, "ActivityListItem", true)]

[VariableDef("StepCompleted", VariableVisibilityType_Enum.HIDDEN, "WizardStepCompleted", true)]
[VariableDef("SavedGridView", VariableVisibilityType_Enum.HIDDEN, "SavedGridView", true)]
[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HIDDEN, "WizardItemIndex", true)]
[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HIDDEN, "WizardMainSDT", true)]
[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HIDDEN, "WizardItemInCollection", true)]

[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HIDDEN, "PopOverControls", true)]
[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HIDDEN, "PopOverControlsItem", true)]
[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HIDDEN, "PopOverSelectedUrl", true)]
[VariableDef("ActivityLogProperties")]
[VariableDef("ActivityLogProperty")]

[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties = "Title")]
public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
{
	// The part's KBObject must be a WebPanel: the as-cast gives null otherwise, and the first
	// webPanel.Model access then throws during enumeration, not when the method is called. Order
	// of yields matters only to callers that depend on it; conditions are evaluated lazily, so
	// changes to the node tree between MoveNext calls can affect later results.
	public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
	{
		WebPanel webPanel = varsPart.KBObject as WebPanel;

		// A fresh Variable is created before every yield, so each FormVariable already handed out
		// keeps its own object; reassigning the local does not touch earlier results.
		Variable variable = new Variable(varsPart);
		SetSDTType(webPanel.Model, "Window", variable);
		yield return new FormVariable(variable, "Window");

		variable = new Variable(varsPart);
		// Message is typed with SetSDTItemType against KBObject.Model, naming the qualified
		// "GeneXus.Common.Messages" and its "Message" item, while the SDT variables around it use
		// the web panel's model and a dotted type name.
		SetSDTItemType(variable, KBObject.Model, "GeneXus.Common.Messages", "Message");
		yield return new FormVariable(variable, "Message");

		variable = new Variable(varsPart);
		SetSDTType(webPanel.Model, "K2BTrnContext", variable);
		yield return new FormVariable(variable, "TrnContext");

		variable = new Variable(varsPart);
		SetSDTType(webPanel.Model, "K2BTrnContext.Attribute", variable);
		yield return new FormVariable(variable, "TrnContextAtt");

		// Contextual help variables are produced only when the form is generated as a web panel;
		// other generator kinds skip both entries even if help values exist.
		if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
		{
			// The format builds the query //Variable[@ContextualHelpValue!=""], which selects
			// Variable elements at any depth that have a non-empty ContextualHelpValue; the next
			// line does the same for SDTVariable elements.
			IBaseCollection<BaseDesignerNode> helpVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
			IBaseCollection<BaseDesignerNode> helpSDTVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
			// The list and its item are emitted once for the whole form, not once per help-bearing
			// variable, so three help variables still give just these two entries.
			if (helpVariables.Count + helpSDTVariables.Count > 0)
			{
				variable = new Variable(varsPart);
				SetSDTType(webPanel.Model, "K2BControlsList", variable);
				yield return new FormVariable(variable, "ContextualHelpControlsList");

				variable = new Variable(varsPart);
				SetSDTType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
				yield return new FormVariable(variable, "ContextualHelpControlsListItem");
			}
		}

		variable = new Variable(varsPart);
		SetSDTType(webPanel.Model, "HttpRequest", variable);
		yield return new FormVariable(variable, "HttpRequest");

		// SelectGrids is called again for each feature test below; Any stops at the first grid
		// that qualifies, and a form with no grids skips every grid-based block.
		if (SelectGrids().Any(g => g.SavesGridState()))
		{
			variable = new Variable(varsPart);
			// The grid state key is a plain VARCHAR, while the state and its filter value are
			// typed from K2BGridState and its FilterValue level.
			variable.Type = eDBType.VARCHAR;
			yield return new FormVariable(variable, "GridStateKey");

			variable = new Variable(varsPart);
			SetSDTType(webPanel.Model, "K2BGridState", variable);
			yield return new FormVariable(variable, "GridState");

			variable = new Variable(varsPart);
			SetSDTType(webPanel.Model, "K2BGridState.FilterValue", variable);
			yield return new FormVariable(variable, "GridStateFilterValue");
		}

		// One shared numeric index serves every grid with multi-row selection, however many such
		// grids exist.
		if (SelectGrids().Any(g => g.IncludesMultiRowSelection()))
		{
			variable = new Variable(varsPart);
			variable.Type = eDBType.NUMERIC;
			yield return new FormVariable(variable, "MultiRowCurrentIndex");
		}

		if (SelectGrids().Any(g => g.IncludesFilterSummary()))
		{
			variable = new Variable(varsPart);
			SetSDTType(webPanel.Model, "K2BFilterValuesSDT", variable);
			yield return new FormVariable(variable, "K2BFilterValuesSDT");

			variable = new Variable(varsPart);
			SetSDTType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
			yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

			// This test runs over all grids, not just the one that had a filter summary. For
			// example, if grid A shows a filter summary and grid B has a multiple-values filter,
			// MultipleFilterItem is still emitted; if no grid has a summary, it is never emitted.
			if (SelectGrids().Any(g => g.IncludesMultipleValuesFilter()))
			{
				variable = new Variable(varsPart);
				SetSDTType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
				yield return new FormVariable(variable, "MultipleFilterItem");
			}
		}

		if (SelectGrids().Any(g => g.AllowsSavedGridViews()))
		{
			variable = new Variable(varsPart);
			SetSDTType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
			yield return new FormVariable(variable, "SavedGridView");
		}

		// The activity list and its item are yielded on every form, regardless of grids or logging
		// settings.
		variable = new Variable(varsPart);
		SetSDTType(webPanel.Model, "K2BActivityList", variable);
		yield return new FormVariable(variable, "ActivityList");

		variable = new Variable(varsPart);
		SetSDTType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
		yield return new FormVariable(variable, "ActivityListItem");

		// The confirm message, flag and sub-id are emitted together as a set whenever
		// HasConditionalConfirm reports true.
		if (HasConditionalConfirm())
		{
			variable = new Variable(varsPart);
			variable.Type = eDBType.CHARACTER;
			yield return new FormVariable(variable, "ConfirmMessage");

			variable = new Variable(varsPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "ConfirmationRequired");

			variable = new Variable(varsPart);
			variable.Type = eDBType.CHARACTER;
			yield return new FormVariable(variable, "ConfirmationSubId");
		}

		// The leading // searches the whole node tree; a single MultipleSelection element anywhere
		// is enough to add InCollection.
		if (SelectSingleElement("//MultipleSelection") != null)
		{
			variable = new Variable(varsPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "InCollection");
		}

		if (FoundGridWithRuntimeSelection())
		{
			variable = new Variable(varsPart);
			SetSDTType(webPanel.Model, "K2BGridColumns", variable);
			yield return new FormVariable(variable, "GridColumns");

			variable = new Variable(varsPart);
			SetSDTType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
			yield return new FormVariable(variable, "GridColumn");
		}

		// A semantic date range filter needs both the server's current date (DATE) and current
		// moment (DATETIME) as separate variables.
		if (IncludesSemanticDateRangeFilter())
		{
			variable = new Variable(varsPart);
			variable.Type = eDBType.DATE;
			yield return new FormVariable(variable, "ServerDateVariable");

			variable = new Variable(varsPart);
			variable.Type = eDBType.DATETIME;
			yield return new FormVariable(variable, "ServerNowVariable");
		}

		if (IsInsideWizard())
		{
			variable = new Variable(varsPart);
			variable.Type = eDBType.CHARACTER;
			yield return new FormVariable(variable, "WizardData");

			variable = new Variable(varsPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "StepCompleted");

			variable = new Variable(varsPart);
			var wizardSdt = GetMainWizardSDT();
			// WizardMainSDT is emitted only when a main wizard SDT is found.
			if (wizardSdt != null)
			{
				variable = new Variable(varsPart);
				SetSDTType(variable, wizardSdt);
				yield return new FormVariable(variable, "WizardMainSDT");
			}

			// GetWizardSDTFields fills both collections, but only wizardFields is used below, to
			// decide which grids need selection initialization.
			BaseCollection<string> fieldNames = new BaseCollection<string>();
			BaseCollection<string> wizardFields = new BaseCollection<string>();
			GetWizardSDTFields(fieldNames, wizardFields);
			bool selectionFound = false;
			foreach (BaseGridNode grid in SelectGrids())
			{
				// For each grid that qualifies, a variable is typed as the level of the wizard SDT
				// named by the grid's WizardSDTItem property. Its name comes from
				// GetWizardSDTItemInternalName. Names are not de-duplicated here, so two grids
				// with the same WizardSDTItem yield two entries with the same name.
				if (ShouldGenerateSelectionInitialization(grid, wizardFields))
				{
					selectionFound = true;
					string itemName = GetWizardSDTItemInternalName((string)grid.GetPropertyValue("WizardSDTItem"));
					variable = new Variable(varsPart);
					SetSDTType(variable, wizardSdt, GetSDTLevelDefinition(wizardSdt, (string)grid.GetPropertyValue("WizardSDTItem")));
					yield return new FormVariable(variable, itemName);
				}
			}

			// The membership flag and the numeric index are shared by all qualifying grids, so
			// they are emitted once, after the loop, and only if at least one grid matched.
			if (selectionFound)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "WizardItemInCollection");

				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "WizardItemIndex");
			}
		}

		if (UsesPopOver())
		{
			variable = new Variable(varsPart);
			SetSDTType(webPanel.Model, "K2BPopOver", variable);
			yield return new FormVariable(variable, "PopOverControlsSDT");

			variable = new Variable(varsPart);
			SetSDTType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
			yield return new FormVariable(variable, "PopOverControlsSDTItem");

			variable = new Variable(varsPart);
			// The selected URL gets its type from the GeneXus.Url domain, found through the node's
			// model, instead of a direct eDBType or an SDT.
			variable.DomainBasedOn = Domain.Get(KBObject.Model, new QualifiedName("GeneXus", "Url"));
			yield return new FormVariable(variable, "PopOverSelectedUrl");
		}

		// Logging variables are added when the form itself or any one action node has activity
		// logging enabled. Each definition from ActivityLog.Variables() becomes one variable,
		// named and typed from that definition, so the count follows whatever that list holds.
		if (ActivityLogValue == ActivityLogValue.Enabled || GetActionNodes().Any(a => a.ActivityLogValue == ActivityLogValue.Enabled))
		{
			foreach (VariableDefinition definition in ActivityLog.Variables())
			{
				variable = new Variable(varsPart);
				SetSDTType(webPanel.Model, definition.Type, variable);
				yield return new FormVariable(variable, definition.Name);
			}
		}
	}
}
}

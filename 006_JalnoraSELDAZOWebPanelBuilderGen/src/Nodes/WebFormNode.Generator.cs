using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using Variable = Jalnora.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Root designer node for a web form. Each VariableDef here maps a logical key to a variable
    // name, and GetVariables yields FormVariables under those same keys, so renaming a key on one
    // side only leaves the variable unmatched.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, 
                    CaptionProperties="Title"), 
     ControlDef("Section_CondConf_DialogInner", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "Section_CondConf_Dialog_Inner", true), 
     ControlDef("TableConditionalConfirm", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "TableConditionalConfirm", true), 
     ControlDef("LineSeparatorUserControl", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "LineSeparatorUserControl", true), 
     ControlDef("ContextHelpUserControl", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "ContextHelpUserControl", true), 
     MethodDef("PopOverClearComponent", MethodType_Enum.ControlEventEnd, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true), 
     MethodDef("GlobalWizardConfirm", MethodType_Enum.ControlEventEnd, MethodVisibilityType_Enum.ControlExternalCall, "GlobalEvents.SELDAZO_WizardConfirm", true), 
     MethodDef("UserWizardConfirm", MethodType_Enum.ControlEventStart, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true), 
     MethodDef("PopOverActivateComponent", MethodType_Enum.ControlEventEnd, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true), 
     ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "Confirm_Hidden_ActionsTable", true), 
     ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "Table_LineSeparator_ContextHelp_Container", true), 
     ControlDef("PopOverSection", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "PopOver_Section", true), 
     ControlDef("PopOverWebComponent", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "PopOver_WC", true), 
     ControlDef("ButtonConfirmYes", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "I_ButtonConfirmYes", true), 
     ControlDef("ButtonConfirmNo", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "I_ButtonConfirmNo", true), 
     ControlDef("Section_CondConf_Dialog", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "Section_CondConf_Dialog", true), 
     ControlDef("PopOverUserControlName", ControlType_Enum.ControlAlwaysCreate, ControlVisibilityType_Enum.ControlAlwaysVisible, "PopOver_UC", true), 
     MethodDef("ConfirmYes", MethodType_Enum.ControlEventEnd, MethodVisibilityType_Enum.ControlExternalCall, "'ConfirmYes'", true), 
     MethodDef("StartPage", MethodType_Enum.ControlEventStart, MethodVisibilityType_Enum.Private, "'U_StartPage'", false), 
     MethodDef("RefreshPage", MethodType_Enum.ControlEventStart, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false), 
     MethodDef("ConfirmNo", MethodType_Enum.ControlEventEnd, MethodVisibilityType_Enum.ControlExternalCall, "'ConfirmNo'", true), 
     VariableDef("TrnContextAtt", VariableVisibilityType_Enum.RuleParameter, "TrnContextAtt", false), 
     VariableDef("GridStateKey", VariableVisibilityType_Enum.RuleParameter, "GridStateKey", true), 
     VariableDef("TrnContext", VariableVisibilityType_Enum.RuleParameter, "TrnContext", false), 
     VariableDef("Window", VariableVisibilityType_Enum.RuleParameter, "Window", false), 
     VariableDef("Message", VariableVisibilityType_Enum.RuleParameter, "Message", false), 
     VariableDef("GridState", VariableVisibilityType_Enum.RuleDefault, "GridState", true), 
     VariableDef("WizardData", VariableVisibilityType_Enum.RuleParameter, "WizardData", true), 
     VariableDef("StepCompleted", VariableVisibilityType_Enum.RuleParameter, "WizardStepCompleted", true), 
     VariableDef("ServerNowVariable", VariableVisibilityType_Enum.RuleParameter, "ServerNowVariable", true), 
     VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.RuleParameter, "GridStateFilterValue", true), 
     VariableDef("ServerDateVariable", VariableVisibilityType_Enum.RuleParameter, "ServerDateVariable", true), 
     VariableDef("ConfirmMessage", VariableVisibilityType_Enum.RuleParameter, "ConfirmMessage", true), 
     VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.RuleDefault, "ControlsList", true), 
     VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.RuleDefault, "ConfirmationSubId", true), 
     VariableDef("ActivityList", VariableVisibilityType_Enum.RuleDefault, "ActivityList", true),
     VariableDef("ActivityListItem", VariableVisibilityType_Enum.RuleDefault, "ActivityListItem", true),
     VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.RuleParameter, "ControlsListItem", true), 
     VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.RuleDefault, "MultiRowCurrentIndex", true),
     VariableDef("InCollection", VariableVisibilityType_Enum.RuleDefault, "InCollection", true),
     VariableDef("HttpRequest", VariableVisibilityType_Enum.RuleParameter, "HttpRequest", false),
     VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.RuleDefault, "LineSeparatorControlsList", true),
     VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.RuleParameter, "LineSeparatorControlsListItem", true),
     VariableDef("GridColumn", VariableVisibilityType_Enum.RuleParameter, "GridColumn", true),
     VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.RuleParameter, "SELDAZOFilterValuesSDT_{InternalName}", true),
     VariableDef("SelectedByDefault", VariableVisibilityType_Enum.RuleParameter, "GridColumnSelectedByDefault", true),
     VariableDef("AttributeName", VariableVisibilityType_Enum.RuleParameter, "AttributeName", true),
     VariableDef("ColumnTitle", VariableVisibilityType_Enum.RuleParameter, "ColumnTitle", true),
     VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.RuleParameter, "SELDAZOFilterValuesSDTItem_{InternalName}", true),
    MethodDef("Refresh", MethodType_Enum.ControlEventEnd, MethodVisibilityType_Enum.Public, "Refresh", false),
    MethodDef("OpenPage", MethodType_Enum.ControlEventStart, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false),
    MethodDef("Start", MethodType_Enum.ControlEventEnd, MethodVisibilityType_Enum.Public, "Start", false),
     VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.RuleParameter, "MultipleFilterItem_{InternalName}", true),
     VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.RuleParameter, "ConfirmationRequired", true),
     VariableDef("ActivityLogProperties"),
     VariableDef("ActivityLogProperty"),
     VariableDef("WizardItemIndex", VariableVisibilityType_Enum.RuleParameter, "WizardItemIndex", true),
     VariableDef("WizardMainSDT", VariableVisibilityType_Enum.RuleParameter, "WizardMainSDT", true),
     VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.RuleParameter, "WizardItemInCollection", true),
     VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.RuleParameter, "PopOverControls", true),
     VariableDef("GridColumns", VariableVisibilityType_Enum.RuleParameter, "GridColumns", true),
     VariableDef("CurrentColumn", VariableVisibilityType_Enum.RuleParameter, "CurrentColumn", true),
     VariableDef("FoundColumn", VariableVisibilityType_Enum.RuleParameter, "FoundColumn", true),
     VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.RuleParameter, "PopOverControlsItem", true),
     VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.RuleParameter, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator ,IForm
    {
		// Yields helper variables lazily, one per feature the form uses. Window, Message,
		// TrnContext, TrnContextAtt, HttpRequest, ActivityList and ActivityListItem are always
		// produced; the rest only when their feature is found. Because it is an iterator, nothing
		// runs until the caller enumerates, and the feature checks are evaluated again on each
		// enumeration.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// The "as" cast yields null when the parts object is not a WebPanel, and the first
			// webPanel.Model access would then throw. Callers must pass the variables part of a
			// web panel.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			Variable variable = new Variable(varsPart);
			VariablesHelper.SetSDTType(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message uses an external object type rather than an SDT, so it resolves through this
			// node's own KBObject model instead of webPanel.Model.
			VariablesHelper.SetExternalObjectType(variable, this.KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// Contextual help controls lists are only generated for the Abstract web form
			// generator, even if elements carry help values under another generator.
			if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// Counts Variable and SDTVariable elements whose ContextualHelpValue attribute is
				// non-empty. An element lacking the attribute does not match the != "" predicate,
				// so only explicitly filled values count. For example, 2 variables plus 1 SDT
				// variable with help gives 3, and the lists are added.
				int contextualHelpCount = base.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue")).Count
					+ base.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue")).Count;
				if (contextualHelpCount > 0)
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			VariablesHelper.SetSDTType(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// One grid with SaveGridState is enough to add the shared key, state and filter-value
			// variables. They are emitted once, never once per grid.
			if (this.SelectGrids().Any(grid => grid.SaveGridState))
			{
				variable = new Variable(varsPart);
				// The key is a plain VARCHAR with no length set here, so it keeps whatever the
				// Variable constructor defaults to.
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			if (this.SelectGrids().Any(grid => grid.HasMultiRowActions))
			{
				variable = new Variable(varsPart);
				// Numeric index used while iterating selected rows for multi-row actions. It is
				// shared by all grids on the form.
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			if (this.SelectGrids().Any(grid => grid.HasFilterSummary))
			{
				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOFilterValuesSDT", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDT");

				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDTItem");

				// Nested inside the filter-summary check, so MultipleFilterItem is only generated
				// when some grid has a filter summary. A grid with multiple-value filters but no
				// summary on any grid gets nothing.
				if (this.SelectGrids().Any(grid => grid.HasMultipleValueFilters))
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			variable = new Variable(varsPart);
			VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// The three confirmation variables come as a set, and the conditional confirm code
			// expects all of them together.
			if (this.HasConditionalConfirm())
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

			// Any MultipleSelection element anywhere in the form's tree triggers the flag,
			// whatever grid it belongs to.
			if (this.SelectElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			if (this.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// Semantic date ranges are computed from the server's date and datetime, so both are
			// needed even if a filter uses only one.
			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			if (this.IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				// This instance is replaced before use on every path, so nothing is yielded from
				// it.
				variable = new Variable(varsPart);
				var wizardSDT = this.GetMainWizardSDT();
				// With no main wizard SDT, WizardMainSDT is skipped, but the selection loop below
				// still runs and passes that null SDT into SetSDTLevelType.
				if (wizardSDT != null)
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetSDTType(variable, wizardSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				BaseCollection<string> fieldList = new BaseCollection<string>();
				BaseCollection<string> selectionFieldList = new BaseCollection<string>();
				// Fills both lists as out-style results. Only selectionFieldList is read
				// afterwards here.
				this.GetWizardSDTFields(fieldList, selectionFieldList);

				bool includesSelection = false;
				foreach (BaseGridNode baseGridNode in this.SelectGrids())
				{
					// One item variable per grid that needs selection initialization, named after
					// the grid through GetWizardSDTItemInternalName. Two grids resolving to the
					// same internal name would yield duplicate names.
					if (this.ShouldGenerateSelectionInitialization(baseGridNode, selectionFieldList))
					{
						includesSelection = true;
						string itemName = this.GetWizardSDTItemInternalName(baseGridNode.Name);
						variable = new Variable(varsPart);
						VariablesHelper.SetSDTLevelType(variable, wizardSDT, this.GetSDTLevelDefinition(wizardSDT, baseGridNode.Name));
						yield return new FormVariable(variable, itemName);
					}
				}

				// The index and membership flag support the item variables above, so they are
				// emitted only when at least one item variable was.
				if (includesSelection)
				{
					variable = new Variable(varsPart);
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			if (this.HasPopOvers())
			{
				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOPopOver.SELDAZOPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// The selected URL is based on the GeneXus Url domain instead of a raw type, so it
				// follows that domain's length and validation.
				variable.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// The activity log variables are added when logging is on for the whole form, or when
			// any single action asks for it. Duplicates cannot occur, because the loop runs once
			// either way.
			if (this.ActivityLogValue == ActivityLogValue.ActivityLogOn || this.GetActionNodes().Any(action => action.GenerateActivityLog))
			{
				// The names and SDT types come from ActivityLog.Variables(), so they must match
				// the ActivityLogProperties/ActivityLogProperty definitions declared on the class.
				foreach (VariableDefinition variableDefinition in ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetSDTType(webPanel.Model, variableDefinition.SDTName, variable);
					yield return new FormVariable(variable, variableDefinition.Name);
				}
			}
		}
    }
}

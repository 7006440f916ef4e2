/*
 * Lazily yields the extra variables a generated web panel needs, each as a FormVariable pairing a
 * fresh Variable on the given VariablesPart with its name. Seven variables (window, message, two
 * transaction-context ones, HTTP request and two activity-list ones) are yielded every time. The
 * rest depend on what the form's layout holds, found through SelectElements, SelectGrids and the
 * node's own flags. Each variable gets its type in one of these ways: a structured data type
 * looked up by name in the model, an external object, a domain, or a basic eDBType. Because this
 * is an iterator, nothing runs until the caller enumerates, and each enumeration reruns the layout
 * queries and builds new Variable objects.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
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
using Variable = Artech.Genexus.Common.Variable;
using static Jalnora.SELDAZO.Common.Helpers.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// varsPart must belong to a WebPanel: with the as-cast, any other object gives null,
			// and the first webPanel.Model access then fails during enumeration rather than at the
			// call.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			// The Variable constructor binds each variable to varsPart, and the name is attached
			// only through the FormVariable wrapper.
			Variable variable = new Variable(varsPart);
			VariablesHelper.SetSDTType(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			VariablesHelper.SetExternalObjectType(variable, this.KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// Counts Variable and SDTVariable elements anywhere in the form with a non-empty
				// ContextualHelpValue, e.g. the XPath //Variable[@ContextualHelpValue!=""]; one
				// such Variable and no SDTVariable gives 1, so both list variables are yielded.
				int contextualHelpCount = base.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue")).Count()
					+ base.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue")).Count();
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

			// The key, state and filter-value variables are yielded once for the whole form if any
			// single grid saves its state, not once per grid.
			if (this.SelectGrids().Any(grid => grid.SaveGridState))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// One shared numeric index serves every grid that has multi-row actions.
			if (this.SelectGrids().Any(grid => grid.HasMultiRowActions))
			{
				variable = new Variable(varsPart);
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

				// This test sits inside the filter-summary branch, so the multiple-values item is
				// yielded only when some grid also has a filter summary.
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

			// The XPath starts with //, so a MultipleSelection element anywhere in the form
			// triggers the flag variable.
			if (this.SelectSingleElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// The collection and item variables for runtime column selection are yielded as a
			// pair.
			if (this.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// The grids' configuration subroutines load, apply and save it.
			if (SelectElements(".//Grid").Any(grid => (grid as GridNode)?.ShouldGenerateGridConfiguration() == true))
			{
				// The query is relative to this node. Elements that are not GridNode give null
				// through ?. and so never count as true.
				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOGridConfiguration", variable);
				yield return new FormVariable(variable, "GridConfiguration");
			}

			// Date and datetime variables for the semantic date range filter, yielded together.
			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// Wizard steps get character data and a completion flag. The main wizard SDT variable
			// is added only when GetMainWizardSDT finds one.
			if (this.IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				variable = new Variable(varsPart);
				var wizardSDT = this.GetMainWizardSDT();
				if (wizardSDT != null)
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetSDTType(variable, wizardSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections. Only selectionFieldList is read
				// below, to decide per grid whether a selection item variable is needed.
				BaseCollection<string> fieldList = new BaseCollection<string>();
				BaseCollection<string> selectionFieldList = new BaseCollection<string>();
				this.GetWizardSDTFields(fieldList, selectionFieldList);

				bool includesSelection = false;
				// A grid that passes ShouldGenerateSelectionInitialization gets its own variable,
				// typed as the wizard SDT level for that grid's name and named by
				// GetWizardSDTItemInternalName, so two such grids give two item variables.
				foreach (BaseGridNode baseGridNode in this.SelectGrids())
				{
					if (this.ShouldGenerateSelectionInitialization(baseGridNode, selectionFieldList))
					{
						includesSelection = true;
						string itemName = this.GetWizardSDTItemInternalName(baseGridNode.Name);
						variable = new Variable(varsPart);
						VariablesHelper.SetSDTLevelType(variable, wizardSDT, this.GetSDTLevelDefinition(wizardSDT, baseGridNode.Name));
						yield return new FormVariable(variable, itemName);
					}
				}

				// includesSelection makes the in-collection flag and index be yielded once after
				// the loop, however many grids matched.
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

			// PopOverHelper decides for the whole form. The third variable takes its type from the
			// GeneXus Url domain rather than from an SDT.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				VariablesHelper.SetSDTType(webPanel.Model, "SELDAZOPopOver.SELDAZOPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				variable.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// Activity logging is on when the form's setting is on or when any action asks for it.
			// The names and SDT types then come from ActivityLog.Variables(), one variable per
			// definition.
			if (this.ActivityLogValue == ActivityLogValue.ActivityLogOn || this.GetActionNodes().Any(action => action.GenerateActivityLog))
			{
				foreach (VariableDefinition variableDefinition in ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetSDTType(webPanel.Model, variableDefinition.SdtType, variable);
					yield return new FormVariable(variable, variableDefinition.Name);
				}
			}
		}
    }
}

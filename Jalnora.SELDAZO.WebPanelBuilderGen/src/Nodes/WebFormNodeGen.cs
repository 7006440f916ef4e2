/*
 * Lazily builds the list of variables a generated web panel needs, for a designer root node whose
 * class attributes declare its variable, method and control definitions. PopuplateVariables takes
 * the WebPanel that owns the variables part and creates each variable in turn. It types each one
 * by basing it on a named type from the panel's model, by an external type, by a plain DB type, or
 * by a wizard SDT or SDT level. It then yields the variable with a key; every key except the
 * per-grid wizard item names matches the first argument of a VariableDef attribute. Some variables
 * are always yielded, while others depend on queries over the node tree (grids, contextual help,
 * line separators, conditional confirm, multiple selection, date filters, wizard membership).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef pairs a key used by PopuplateVariables with a name string, and several
	// names embed an {InternalName} placeholder. The contextual-help keys map to the names
	// "ControlsList" and "ControlsListItem", which differ from the keys themselves.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Procedure, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Procedure, ControlVisibilityType_Enum.Procedure, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Procedure, ControlVisibilityType_Enum.Procedure, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Procedure, ControlVisibilityType_Enum.Procedure, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Procedure, ControlVisibilityType_Enum.Procedure, "I_ButtonConfirmNo", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Procedure, ControlVisibilityType_Enum.Procedure, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Procedure, ControlVisibilityType_Enum.Procedure, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Procedure, ControlVisibilityType_Enum.Procedure, "ContextHelpUserControl", true)]
	[MethodDef("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Procedure, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Procedure, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Procedure, ControlVisibilityType_Enum.Procedure, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Procedure, ControlVisibilityType_Enum.Procedure, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Procedure, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// This is an iterator, so nothing is created until the caller enumerates it, and each
		// enumeration builds fresh Variable objects. It expects the part's KBObject to be a
		// WebPanel; otherwise the `as` cast leaves webPanel null and the first access to
		// webPanel.Variables throws on the first MoveNext.
		public IEnumerable<FormVariable> PopuplateVariables(VariablesPart varsPart)
		{
			WebPanel webPanel;
			webPanel = varsPart.KBObject as WebPanel;
			// One local is reused for every block, but each block assigns a new instance before
			// yielding, so no two yielded FormVariables share a Variable.
			Artech.Genexus.Common.Variable variable;

			variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
			SetVariableBasedOn(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
			// Unlike the neighbouring variables, Message takes an external type resolved in
			// KB.DesignModel rather than a type named in webPanel.Model.
			SetVariableExternalType(variable, KB.DesignModel, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
			SetVariableBasedOn(webPanel.Model, "SELDAZOTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
			// The item type comes from the Attribute level of SELDAZOTrnContext, so it follows
			// that SDT's definition.
			SetVariableBasedOn(webPanel.Model, "SELDAZOTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// Contextual-help variables are considered only for the Abstract web form generator,
			// and only when some descendant carries a non-empty ContextualHelpValue.
			if (WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				IBaseCollection<BaseDesignerNode> helpVariables;
				// The format call produces the XPath //Variable[@ContextualHelpValue!=""], which
				// selects every Variable descendant whose help value is not empty. The next query
				// does the same for SDTVariable.
				helpVariables = ((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> helpSDTVariables;
				helpSDTVariables = ((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// The two counts are summed, so one match in either kind is enough. For example, 0
				// plain variables and 2 SDT variables give 2 > 0, and the list and item pair is
				// yielded once.
				if (helpVariables.Count + helpSDTVariables.Count > 0)
				{
					variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
					SetVariableBasedOn(webPanel.Model, "SELDAZOControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
					SetVariableBasedOn(webPanel.Model, "SELDAZOControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			// The line-separator list and its item type are always emitted together, gated by the
			// same check.
			if (ShouldGenerateLineSeparatorUserControl())
			{
				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				SetVariableBasedOn(webPanel.Model, "SELDAZOLineSeparatorControlList", variable);
				yield return new FormVariable(variable, "LineSeparatorControlsList");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				SetVariableBasedOn(webPanel.Model, "SELDAZOLineSeparatorControlList.SELDAZOLineSeparatorControlListItem", variable);
				yield return new FormVariable(variable, "LineSeparatorControlsListItem");
			}

			// HttpRequest is emitted unconditionally, like Window, Message and the two TrnContext
			// variables above.
			variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
			SetVariableBasedOn(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// SelectGrids() is called afresh for each of these checks, and Any stops at the first
			// grid that matches. GridStateKey is a plain LONGVARCHAR, while the other two take
			// their types from the SELDAZOGridState SDT and its FilterValue level.
			if (SelectGrids().Any(UsesGridState))
			{
				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				variable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				SetVariableBasedOn(webPanel.Model, "SELDAZOGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				SetVariableBasedOn(webPanel.Model, "SELDAZOGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// A single numeric index is shared by the whole panel, however many grids need it.
			if (SelectGrids().Any(UsesMultiRowCurrentIndex))
			{
				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// The filter-values SDT and its item level come as a pair whenever any grid uses
			// filter values.
			if (SelectGrids().Any(UsesFilterValues))
			{
				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				SetVariableBasedOn(webPanel.Model, "SELDAZOFilterValuesSDT", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDT");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				SetVariableBasedOn(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDTItem");

				// MultipleFilterItem needs both checks to pass, possibly on different grids. If a
				// grid uses multiple-value filters but no grid uses filter values, this variable
				// is never reached.
				if (SelectGrids().Any(UsesMultipleValueFilters))
				{
					variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
					SetVariableBasedOn(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			// The activity list and its item are emitted for every panel, with no condition.
			variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
			SetVariableBasedOn(webPanel.Model, "SELDAZOActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
			SetVariableBasedOn(webPanel.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// All three confirmation variables appear together. The message and sub-id are VARCHAR
			// and the required flag is Boolean.
			if (HasConditionalConfirm())
			{
				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "ConfirmMessage");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "ConfirmationRequired");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "ConfirmationSubId");
			}

			// The XPath //MultipleSelection matches a MultipleSelection node anywhere below this
			// node, and a single one is enough to add InCollection.
			if (SelectSingleNode("//MultipleSelection") != null)
			{
				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// The runtime column-selection pair is typed from the SELDAZOGridColumns SDT and its
			// item level.
			if (FoundGridWithRuntimeSelection())
			{
				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				SetVariableBasedOn(webPanel.Model, "SELDAZOGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				SetVariableBasedOn(webPanel.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// A date filter gets both a DATE and a DATETIME variable, so the date-only and
			// timestamp values are held separately.
			if (IncludesSemanticDateRangeFilter())
			{
				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			if (IsInsideWizard())
			{
				// WizardData is constructed from varsPart directly rather than from
				// webPanel.Variables, as are the SDT-typed wizard variables below.
				variable = new Artech.Genexus.Common.Variable(varsPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "WizardData");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
				String strGaWizardSDTName;
				strGaWizardSDTName = GetMainWizardSDT();
				// WizardMainSDT is yielded only when GetMainWizardSDT returns a name. With null,
				// it is skipped, but the per-grid loop below still runs with that same name.
				if (strGaWizardSDTName != null)
				{
					variable = new Artech.Genexus.Common.Variable(varsPart);
					SetVariableSDTType(variable, strGaWizardSDTName);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections, but only wizardItems is consulted
				// here, to decide which grids need a selection variable.
				BaseCollection<string> wizardSDTFields;
				wizardSDTFields = new BaseCollection<string>();
				BaseCollection<string> wizardItems;
				wizardItems = new BaseCollection<string>();
				GetWizardSDTFields(wizardSDTFields, wizardItems);

				bool foundSelection;
				foundSelection = false;
				// Each grid that passes ShouldGenerateSelectionInitialization yields its own
				// variable, named from the grid's internal name and typed as the wizard SDT level
				// that GetSDTLevelDefinition finds for that grid. For example, two qualifying
				// grids yield two item variables.
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (ShouldGenerateSelectionInitialization(grid, wizardItems))
					{
						foundSelection = true;
						string itemInternalName;
						itemInternalName = GetWizardSDTItemInternalName(grid.InternalName);
						variable = new Artech.Genexus.Common.Variable(varsPart);
						SetVariableSDTLevelType(variable, strGaWizardSDTName, GetSDTLevelDefinition(strGaWizardSDTName, grid.InternalName));
						yield return new FormVariable(variable, itemInternalName);
					}
				}

				// The shared Boolean flag and numeric index are yielded once, however many grids
				// qualified, and only if at least one did.
				if (foundSelection)
				{
					variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Artech.Genexus.Common.Variable(webPanel.Variables);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}
		}
	}
}

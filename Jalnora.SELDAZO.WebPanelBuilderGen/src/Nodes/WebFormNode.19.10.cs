/*
 * Declares, through attributes on the WebForm designer node, the variables, events and controls
 * the node can contribute to a generated web panel, and builds the variables themselves.
 * GetVariables is a lazy iterator: it yields a small fixed set of variables every time, then adds
 * groups of variables only when the node tree contains the feature that needs them. Those features
 * include contextual help, grid filtering, multi-row actions, saved views, conditional
 * confirmation, multiple selection, runtime column selection, date range filters, wizards,
 * pop-overs and activity logging. Each group is decided by a query on the node or its grids, so
 * the result depends on the state of the tree at the moment it is enumerated.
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Most keys passed to FormVariable in GetVariables match the first argument of a VariableDef
	// attribute here, which pairs that key with a visibility kind and a generated name. For
	// example, the key "ContextualHelpControlsList" is declared with the name "ControlsList", and
	// "SelectedByDefault" with "GridColumnSelectedByDefault". Names such as
	// "MultipleFilterItem_{InternalName}" carry an "{InternalName}" placeholder inside the name
	// string. MethodDef and ControlDef entries follow the same key-first pattern for events and
	// controls.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.Generated, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Generated, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Generated, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.FunctionalityLookup, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.FunctionalityLookup, "InCollection")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Generated, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Generated, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Generated, "ServerNowVariable")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Generated, "GridStateFilterValue")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Generated, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType_Enum.FunctionalityLookup, "GridState")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.FunctionalityLookup, "ActivityListItem")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.FunctionalityLookup, "ActivityList")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Generated, "ConfirmationRequired")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Generated, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.FunctionalityLookup, "ConfirmationSubId")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Generated, "LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Generated, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.FunctionalityLookup, "LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.FunctionalityLookup, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Generated, "ControlsListItem")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Generated, "WizardData")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Generated, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Generated, "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Generated, "AttributeName")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Generated, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Generated, "CurrentColumn")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Generated, "GridColumn")]
	[MethodDef("Start", MethodType_Enum.EventExecutable, MethodVisibilityType_Enum.Generated, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.EventExecutable, MethodVisibilityType_Enum.Generated, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Generated, "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Generated, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Generated, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Generated, "FoundColumn")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Generated, "WizardStepCompleted")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Generated, "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Generated, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Generated, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Generated, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Generated, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Generated, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Generated, "PopOverSelectedUrl")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "I_ButtonConfirmNo")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "ContextHelpUserControl")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "Section_CondConf_Dialog")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "PopOver_Section")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "Section_CondConf_Dialog_Inner")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "Confirm_Hidden_ActionsTable")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "TableConditionalConfirm")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Unchanged, "PopOver_WC")]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventExecutable, MethodVisibilityType_Enum.FunctionalityLookup, "'ConfirmNo'")]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventExecutable, MethodVisibilityType_Enum.FunctionalityLookup, "'ConfirmYes'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventExecutable, MethodVisibilityType_Enum.Generated, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventExecutable, MethodVisibilityType_Enum.Generated, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventExecutable, MethodVisibilityType_Enum.FunctionalityLookup, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		#region IVariablesGenerator Members

		// Builds each variable on demand as the caller enumerates, so nothing runs until iteration
		// starts, and the node queries reflect the tree at that time. Every yielded FormVariable
		// gets a fresh Variable created on varsPart, so no two results share an instance. An empty
		// tree still yields Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList
		// and ActivityListItem, because only those are added without a condition.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// The result of the cast is used without a null check, so the variables part must
			// belong to a WebPanel for the webPanel.Model lookups below to work.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			Variable variable = new Variable(varsPart);
			VariableHelper.SetTypeFromName(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message gets its type by SDT lookup in the KB design model, using the namespace
			// "GeneXus.Common.Messages" and the name "Message", rather than by a type name
			// resolved in the web panel's model.
			VariableHelper.SetSDTType(variable, this.ParentKB.DesignModel, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			VariableHelper.SetTypeFromName(webPanel.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			VariableHelper.SetTypeFromName(webPanel.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// Contextual help variables are only generated when LanviRa generates the form.
			// Another generator gets none of them, even if variables carry help text.
			if (this.WebFormGenerator == WebFormGenerators_Enum.LanviRa)
			{
				// With the format arguments filled in, the query is
				// //Variable[@ContextualHelpValue!=""]. In XPath this matches only elements that
				// have the attribute with a non-empty value, so a variable without the attribute
				// does not count.
				var helpVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				var helpSDTVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// A single list variable and a single item variable serve every help entry. Three
				// variables with help text still produce only these two declarations.
				if (helpVariables.Count + helpSDTVariables.Count > 0)
				{
					variable = new Variable(varsPart);
					VariableHelper.SetTypeFromName(webPanel.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					VariableHelper.SetTypeFromName(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			VariableHelper.SetTypeFromName(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// Each feature check below calls SelectGrids again and walks the grids with Any. A
			// form with no grids therefore skips every grid-driven group.
			if (this.SelectGrids().Any(x => x.HasFilterAbility()))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.VARCHAR;
				// The key is typed only as VARCHAR, and no length is set on it here.
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				VariableHelper.SetTypeFromName(webPanel.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				VariableHelper.SetTypeFromName(webPanel.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// The numeric index is declared once for the whole form when at least one grid has
			// multi-row actions, no matter how many grids qualify.
			if (this.SelectGrids().Any(x => x.HasMultiRowActions()))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// The filter values collection and its item type are added when any grid has filters.
			if (this.SelectGrids().Any(x => x.HasFilters()))
			{
				variable = new Variable(varsPart);
				VariableHelper.SetTypeFromName(webPanel.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = new Variable(varsPart);
				VariableHelper.SetTypeFromName(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				// This check is nested inside the filter check, so MultipleFilterItem is produced
				// only when some grid has filters and some grid has multiple-value filters.
				if (this.SelectGrids().Any(x => x.HasMultipleValueFilters()))
				{
					variable = new Variable(varsPart);
					VariableHelper.SetTypeFromName(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			if (this.SelectGrids().Any(x => x.HasSavedGridViews()))
			{
				variable = new Variable(varsPart);
				// The type name string, comma included, is passed unchanged to SetTypeFromName for
				// the model to resolve.
				VariableHelper.SetTypeFromName(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			// The activity list pair is yielded in every case, separately from the activity log
			// variables at the end, which depend on the log settings.
			variable = new Variable(varsPart);
			VariableHelper.SetTypeFromName(webPanel.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			VariableHelper.SetTypeFromName(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// All three variables are added together. The message and sub-id are CHARACTER, and
			// the flag is BOOLEAN.
			if (this.HasConditionalConfirm())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "ConfirmMessage");

				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "ConfirmationRequired");

				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "ConfirmationSubId");
			}

			// A single MultipleSelection element found by the query is enough to declare the
			// InCollection flag.
			if (this.SelectSingleElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "InCollection");
			}

			// Only the column collection and its item variable are declared here, both typed from
			// K2BGridColumns.
			if (this.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariableHelper.SetTypeFromName(webPanel.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				VariableHelper.SetTypeFromName(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// A date and a datetime variable are added together whenever the form includes a
			// semantic date range filter.
			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// Wizard steps always get WizardData (CHARACTER) and StepCompleted (BOOLEAN). The
			// other wizard variables depend on the main SDT and on the fields it exposes.
			if (this.IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "StepCompleted");

				variable = new Variable(varsPart);
				// WizardMainSDT is declared only when a main wizard SDT is found. Otherwise the
				// step still gets WizardData and StepCompleted.
				var mainSDT = this.GetMainWizardSDT();
				if (mainSDT != null)
				{
					variable = new Variable(varsPart);
					VariableHelper.SetSDTType(variable, mainSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				BaseCollection<string> wizardFields = new BaseCollection<string>();
				BaseCollection<string> selectionFields = new BaseCollection<string>();
				// GetWizardSDTFields fills both collections passed in. Only selectionFields is
				// read afterwards, to decide which grids get a selection variable.
				this.GetWizardSDTFields(wizardFields, selectionFields);

				bool selectionInitialized = false;
				// Each grid that passes ShouldGenerateSelectionInitialization gets its own
				// variable. The variable is named by GetWizardSDTItemInternalName from the grid's
				// internal name and typed as the level of the main SDT that belongs to that grid.
				// With two qualifying grids, two such variables are yielded.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					if (this.ShouldGenerateSelectionInitialization(grid, selectionFields))
					{
						selectionInitialized = true;
						string internalName = this.GetWizardSDTItemInternalName(grid.InternalName);
						variable = new Variable(varsPart);
						VariableHelper.SetSDTLevelType(variable, mainSDT, this.GetSDTLevelDefinition(mainSDT, grid.InternalName));
						yield return new FormVariable(variable, internalName);
					}
				}

				// The flag makes the in-collection and index helpers appear once for the whole
				// form, even when several grids qualify. They appear not at all when no grid does.
				if (selectionInitialized)
				{
					variable = new Variable(varsPart);
					variable.Type = eDBType.BOOLEAN;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			// Pop-over support adds the controls collection, its item type and a URL variable.
			if (PopOverHelper.HasPopOver(this))
			{
				variable = new Variable(varsPart);
				VariableHelper.SetTypeFromName(webPanel.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				VariableHelper.SetTypeFromName(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// The URL variable is not given a base type. It is based on the GeneXus Url
				// domain, looked up in the KB design model.
				variable.DomainBasedOn = Domain.Get(this.ParentKB.DesignModel, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// K2BActivityList
			if (this.ActivityLogValue == ActivityLogValue.Yes || this.GetActionNodes().Any(x => x.IsActivityLogEnabled()))
			{
				// Every definition returned by ActivityLog.Variables() becomes a variable, with
				// its Name used as the key and its Type resolved by name in the web panel's model.
				foreach (VariableDefinition item in ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					VariableHelper.SetTypeFromName(webPanel.Model, item.Type, variable);
					yield return new FormVariable(variable, item.Name);
				}
			}
		}

		#endregion
    }
}

/*
 * Builds, lazily, the list of variables a web panel form needs, and declares through attributes
 * the variables, events, subroutines and controls the node can generate. Each variable is a new
 * Variable bound to the given VariablesPart. It is typed by name from the web panel's model, as an
 * SDT item or level, or as a plain eDBType, and is then paired with a key that matches a
 * VariableDef entry. Some variables are yielded whatever the node holds. Others depend on its
 * grids, conditional confirm, multiple selection, runtime column selection, semantic date range
 * filters, wizard context, pop-overs and activity log setting. Because GetVariables is an
 * iterator, none of these checks runs until the caller enumerates it, and every new enumeration
 * runs them again.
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
	// Each VariableDef pairs the key that GetVariables hands to FormVariable with a generated
	// name, and the two can differ: ContextualHelpControlsList becomes ControlsList and
	// StepCompleted becomes WizardStepCompleted. Three names carry an {InternalName} placeholder.
	// MethodDef and ControlDef pair a key with a generated event, subroutine or control name in
	// the same way, for example RefreshPage with 'U_RefreshPage' and PopOverUserControlName with
	// PopOver_UC. Renaming a key here without changing the matching yield in GetVariables breaks
	// the pairing.
	[NodeDefinition(
        "WebForm",
        false,
        "LanviRa.Resources.Icons, WebPanel",
        typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]
    [VariableDef("Message", VariableVisibilityType_Enum.Disabled, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Disabled, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Disabled, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Standard, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Standard, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Disabled, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Disabled, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Disabled, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Disabled, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Disabled, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Standard, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Standard, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Standard, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Disabled, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Disabled, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Standard, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Disabled, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Disabled, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Standard, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Standard, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Disabled, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Disabled, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Disabled, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Disabled, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Disabled, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Disabled, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Disabled, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Disabled, "GridColumn", true)]
    [MethodDef("Start", Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.CallableFromApi, "Start", false)]
    [MethodDef("Refresh", Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.CallableFromApi, "Refresh", false)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "TableConditionalConfirm", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "PopOver_WC", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Disabled, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Disabled, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Disabled, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Disabled, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Disabled, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Disabled, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Disabled, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Disabled, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Disabled, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Disabled, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Disabled, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Disabled, "PopOverSelectedUrl", true)]
    [MethodDef("RefreshPage", Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserVisibleAndCallableFromApi, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserVisibleAndCallableFromApi, "'U_OpenPage'", false)]
    [MethodDef("StartPage", Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserVisibleAndCallableFromApi, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedForReturnSimple, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedForReturnSimple, "'ConfirmYes'", true)]
    [MethodDef("UserWizardConfirm", Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserVisibleAndCallableFromApi, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedForReturnSimple, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.CallableFromApi, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.CallableFromApi, "PopOver_UC.ClearComponent", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode,
	IVariablesGenerator, IMethodsGenerator, 
	Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, IRulesGenerator, IGetCommands,
	Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
	Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
	Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator,
	Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
	Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
    IHTMLFormProcessor,
    IDynamicVariablesGenerator,
    IPopOverGenerator,
    IForm
	{
		// Yields one FormVariable per variable the form needs, in a fixed order. Unconditional
		// variables (Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList,
		// ActivityListItem) are interleaved with feature-gated groups. Every feature check is
		// evaluated only when enumeration reaches that point, so the result reflects the node tree
		// as it is during enumeration.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// The as-cast yields null when the part's object is not a WebPanel. In that case the
			// first webPanel.Model access throws once enumeration starts, so callers must pass a
			// WebPanel's variables part.
			Jalnora.Genexus.Common.Objects.WebPanel webPanel = varsPart.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
			Jalnora.Genexus.Common.Variable objvar;

			// A fresh Variable is created before every yield; objvar is only a reused local. A
			// FormVariable the consumer already received is therefore never changed by later
			// steps.
			objvar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetTypeByName(webPanel.Model, "Window", objvar);
			yield return new FormVariable(objvar, "Window");

			objvar = new Jalnora.Genexus.Common.Variable(varsPart);
			// Message is typed as an item of the Messages SDT looked up in the knowledge base
			// design model, not in the web panel's own model as the name-based lookups are.
			VariableHelper.SetSDTItemType(objvar, this.KnowledgeBase.DesignModel, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(objvar, "Message");

			objvar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetTypeByName(webPanel.Model, "K2BTrnContext", objvar);
			yield return new FormVariable(objvar, "TrnContext");

			objvar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetTypeByName(webPanel.Model, "K2BTrnContext.Attribute", objvar);
			yield return new FormVariable(objvar, "TrnContextAtt");

			// Contextual help variables are produced only for the Abstract web form generator;
			// other generators skip the whole block even when help values exist.
			if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// The XPath matches Variable nodes anywhere under this node whose
				// ContextualHelpValue attribute is non-empty. The next query does the same for
				// SDTVariable nodes.
				IBaseCollection<BaseDesignerNode> helpVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> helpSdtVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// The two counts are summed, so help on either kind of node is enough. For
				// example, 0 plain variables and 1 SDT variable give 1 > 0, and both the list and
				// its item variable are yielded.
				if (helpVariables.Count + helpSdtVariables.Count > 0)
				{
					objvar = new Jalnora.Genexus.Common.Variable(varsPart);
					VariableHelper.SetTypeByName(webPanel.Model, "K2BControlsList", objvar);
					yield return new FormVariable(objvar, "ContextualHelpControlsList");

					objvar = new Jalnora.Genexus.Common.Variable(varsPart);
					VariableHelper.SetTypeByName(webPanel.Model, "K2BControlsList.ControlsListItem", objvar);
					yield return new FormVariable(objvar, "ContextualHelpControlsListItem");
				}
			}

			objvar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetTypeByName(webPanel.Model, "HttpRequest", objvar);
			yield return new FormVariable(objvar, "HttpRequest");

			// SelectGrids is called again for each feature test below, and Any stops at the first
			// grid that qualifies. One grid that saves its state is enough to add the key, state
			// and filter value variables once for the whole form.
			if (this.SelectGrids().Any(grid => grid.SaveGridState))
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				// GridStateKey is a plain VARCHAR, while the state and its filter value use named
				// K2BGridState types.
				objvar.Type = eDBType.VARCHAR;
				yield return new FormVariable(objvar, "GridStateKey");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetTypeByName(webPanel.Model, "K2BGridState", objvar);
				yield return new FormVariable(objvar, "GridState");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetTypeByName(webPanel.Model, "K2BGridState.FilterValue", objvar);
				yield return new FormVariable(objvar, "GridStateFilterValue");
			}

			// A single numeric index is shared by every grid that has multi-row actions.
			if (this.SelectGrids().Any(grid => grid.HasMultiRowActions))
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				objvar.Type = eDBType.NUMERIC;
				yield return new FormVariable(objvar, "MultiRowCurrentIndex");
			}

			// The filter value SDT and its item are yielded once if any grid has filters.
			if (this.SelectGrids().Any(grid => grid.HasFilters))
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetTypeByName(webPanel.Model, "K2BFilterValuesSDT", objvar);
				yield return new FormVariable(objvar, "K2BFilterValuesSDT");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetTypeByName(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", objvar);
				yield return new FormVariable(objvar, "K2BFilterValuesSDTItem");

				// The multiple-value check is nested inside the filters check. MultipleFilterItem
				// is therefore yielded only when some grid has filters and some grid also has
				// multiple-value filters.
				if (this.SelectGrids().Any(grid => grid.HasMultipleValueFilters))
				{
					objvar = new Jalnora.Genexus.Common.Variable(varsPart);
					VariableHelper.SetTypeByName(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", objvar);
					yield return new FormVariable(objvar, "MultipleFilterItem");
				}
			}

			if (this.SelectGrids().Any(grid => grid.EnableSavedGridViews))
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				// The type name given here carries a second, comma-separated qualifier after the
				// SDT name, unlike the other name-based lookups.
				VariableHelper.SetTypeByName(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", objvar);
				yield return new FormVariable(objvar, "SavedGridView");
			}

			// The activity list and its item are yielded for every form, independent of the
			// ActivityLog setting tested at the end.
			objvar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetTypeByName(webPanel.Model, "K2BActivityList", objvar);
			yield return new FormVariable(objvar, "ActivityList");

			objvar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetTypeByName(webPanel.Model, "K2BActivityList.K2BActivityListItem", objvar);
			yield return new FormVariable(objvar, "ActivityListItem");

			// The confirmation message, required flag and sub-id are produced together, as a
			// group, whenever HasConditionalConfirm reports true.
			if (this.HasConditionalConfirm())
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				objvar.Type = eDBType.CHARACTER;
				yield return new FormVariable(objvar, "ConfirmMessage");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				objvar.Type = eDBType.Boolean;
				yield return new FormVariable(objvar, "ConfirmationRequired");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				objvar.Type = eDBType.CHARACTER;
				yield return new FormVariable(objvar, "ConfirmationSubId");
			}

			// Any MultipleSelection node anywhere under this node is enough to add the
			// InCollection flag.
			if (this.SelectSingleElement("//MultipleSelection") != null)
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				objvar.Type = eDBType.Boolean;
				yield return new FormVariable(objvar, "InCollection");
			}

			// The grid columns collection and its item type are added when
			// FoundGridWithRuntimeSelection finds a grid with runtime column selection.
			if (this.FoundGridWithRuntimeSelection())
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetTypeByName(webPanel.Model, "K2BGridColumns", objvar);
				yield return new FormVariable(objvar, "GridColumns");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetTypeByName(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", objvar);
				yield return new FormVariable(objvar, "GridColumn");
			}

			// The server date and server timestamp variables are added together, typed DATE and
			// DATETIME.
			if (this.IncludesSemanticDateRangeFilter())
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				objvar.Type = eDBType.DATE;
				yield return new FormVariable(objvar, "ServerDateVariable");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				objvar.Type = eDBType.DATETIME;
				yield return new FormVariable(objvar, "ServerNowVariable");
			}

			// When the node is inside a wizard, the wizard data and step flag are always yielded.
			// The main SDT variable and the per-grid selection variables depend on what the wizard
			// SDT provides.
			if (this.IsInsideWizard())
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				objvar.Type = eDBType.CHARACTER;
				yield return new FormVariable(objvar, "WizardData");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				objvar.Type = eDBType.Boolean;
				yield return new FormVariable(objvar, "StepCompleted");

				SDT mainSdt = this.GetMainWizardSDT();
				// With no main wizard SDT, WizardMainSDT is skipped. The grid loop below still
				// runs.
				if (mainSdt != null)
				{
					objvar = new Jalnora.Genexus.Common.Variable(varsPart);
					VariableHelper.SetSDTType(objvar, mainSdt);
					yield return new FormVariable(objvar, "WizardMainSDT");
				}

				// GetWizardSDTFields fills these two collections in place, and only
				// selectionFields is consulted afterwards.
				BaseCollection<string> wizardFields = new BaseCollection<string>();
				BaseCollection<string> selectionFields = new BaseCollection<string>();
				this.GetWizardSDTFields(wizardFields, selectionFields);
				// The flag records whether any grid received a selection variable. This lets the
				// shared in-collection flag and index be yielded once after the loop, however many
				// grids matched.
				bool generateSelectionVariables = false;
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					if (this.ShouldGenerateSelectionInitialization(grid, selectionFields))
					{
						generateSelectionVariables = true;
						// Each qualifying grid gets its own variable, named from the grid name and
						// typed as the matching level of the main SDT. For example, two qualifying
						// grids give two level variables plus one WizardItemInCollection and one
						// WizardItemIndex.
						string internalName = this.GetWizardSDTItemInternalName(grid.Name);
						objvar = new Jalnora.Genexus.Common.Variable(varsPart);
						VariableHelper.SetSDTLevelType(objvar, mainSdt, this.GetSDTLevelDefinition(mainSdt, grid.Name));
						yield return new FormVariable(objvar, internalName);
					}
				}

				if (generateSelectionVariables)
				{
					objvar = new Jalnora.Genexus.Common.Variable(varsPart);
					objvar.Type = eDBType.Boolean;
					yield return new FormVariable(objvar, "WizardItemInCollection");

					objvar = new Jalnora.Genexus.Common.Variable(varsPart);
					objvar.Type = eDBType.NUMERIC;
					yield return new FormVariable(objvar, "WizardItemIndex");
				}
			}

			// The pop-over controls SDT, its item and the selected URL variable are added only
			// when PopOverHelper reports a pop-over in this node.
			if (PopOverHelper.HasPopOver(this))
			{
				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetTypeByName(webPanel.Model, "K2BPopOver", objvar);
				yield return new FormVariable(objvar, "PopOverControlsSDT");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetTypeByName(webPanel.Model, "K2BPopOver.K2BPopOverItem", objvar);
				yield return new FormVariable(objvar, "PopOverControlsSDTItem");

				objvar = new Jalnora.Genexus.Common.Variable(varsPart);
				// The selected URL variable gets no direct type; it is based on the GeneXus Url
				// domain from the design model.
				objvar.DomainBasedOn = Domain.Get(this.KnowledgeBase.DesignModel, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(objvar, "PopOverSelectedUrl");
			}

			// The condition short-circuits, so action nodes are scanned only when ActivityLogValue
			// is not AlwaysGenerate. One action with LogActivity set is enough to add the full
			// set.
			if (this.ActivityLogValue == ActivityLogValue.AlwaysGenerate || this.GetActionNodes().Any(action => action.LogActivity))
			{
				// ActivityLog.Variables supplies each name and type name. Each definition becomes
				// one variable typed by name from the web panel model.
				foreach (VariableDefinition definition in ActivityLog.Variables())
				{
					objvar = new Jalnora.Genexus.Common.Variable(varsPart);
					VariableHelper.SetTypeByName(webPanel.Model, definition.Type, objvar);
					yield return new FormVariable(objvar, definition.Name);
				}
			}
		}
	}
}

/*
 * Produces the variables a web panel form needs, and which ones depends on what the designer tree
 * under this node contains: grids and their flags, conditional confirms, multiple selection,
 * wizard context, pop-overs and activity logging. The class attributes declare controls, methods
 * and variables by key, each paired with the name of the generated element. The iterator below
 * pairs each new Variable with one of those keys, or with a name it computes. Types are set by
 * looking up type names in the web panel's model. Because the method is an iterator, no query runs
 * until the result is enumerated, and each new enumeration runs every query again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef pairs a key with the name given to the generated
	// element. The keys yielded by GenerateVariables, such as "StepCompleted", are these
	// VariableDef keys, not the generated names, so "StepCompleted" ends up as
	// "WizardStepCompleted". A name holding {InternalName} is kept exactly as written here.
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("RefreshPage",  MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("OpenPage",  MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage",  MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("UserWizardConfirm",  MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("Guid")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("OutFile")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("Session")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Yields variables in a fixed order. Window, Message, TrnContext, TrnContextAtt,
		// HttpRequest, ActivityList and ActivityListItem are always produced, and every other
		// group is added only when its condition holds for the current tree. The caller must
		// enumerate the sequence to get anything at all.
		IEnumerable<FormVariable> IVariablesGenerator.GenerateVariables(VariablesPart varsPart)
		{
			// Assumes the part belongs to a WebPanel. If it does not, webPanel is null and the
			// first read of webPanel.Model fails on the first MoveNext.
			WebPanel webPanel = varsPart.KBObject as WebPanel;
			// The one local is reused, but each step assigns a fresh Variable before yielding, so
			// objects already handed to the caller are never changed afterwards.
			Variable variable;

			variable = new Variable(varsPart);
			VariableTypeHelper.SetType(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message is typed through the SDT overload, which takes a namespace and type name and
			// the model of this node's KBObject, not the TrnContext style lookup used for the
			// other variables.
			VariableTypeHelper.SetSDTType(variable, this.KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			VariableTypeHelper.SetType(webPanel.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			VariableTypeHelper.SetType(webPanel.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// Contextual help list variables are produced only when the thin client form generator
			// is selected. Other generators never get them, even when help values are set.
			if (this.WebFormGenerator == WebFormGenerators_Enum.ThinClient)
			{
				// The query matches every Variable element anywhere in the tree whose
				// ContextualHelpValue attribute is not empty. The next query does the same for
				// SDTVariable elements.
				IEnumerable<BaseDesignerNode> controls = ((BaseDesignerNode)this).SelectElements(String.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IEnumerable<BaseDesignerNode> sdts = ((BaseDesignerNode)this).SelectElements(String.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// Only emptiness matters, so one SDTVariable with help text and no plain Variables
				// is enough to emit both list variables. The Union does not change the outcome.
				if (controls.Union(sdts).Any())
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.SetType(webPanel.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					VariableTypeHelper.SetType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			VariableTypeHelper.SetType(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// SelectGrids is called again for each condition, so every check walks the grids
			// afresh. One grid with SaveGridState adds three variables, and ten such grids still
			// add only those three.
			if (this.SelectGrids().Any(x => x.SaveGridState))
			{
				variable = new Variable(varsPart);
				// The key is typed only as VARCHAR, and no length is set here.
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetType(webPanel.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetType(webPanel.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}
			// One shared index variable serves however many multi-row grids exist.
			if (this.SelectGrids().Any(x => x.IsMultiRow))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}
			// The filter SDT and its item are emitted once if any grid has filters.
			if (this.SelectGrids().Any(x => x.HasFilters))
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.SetType(webPanel.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				// This check is independent of the one above. The multiple values item is added
				// when some grid has multiple value filters, and that grid need not be the same
				// one that passed the HasFilters check. It is reached only after some grid has
				// already passed HasFilters.
				if (this.SelectGrids().Any(x => x.HasMultipleValuesFilters))
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.SetType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}
			if (this.SelectGrids().Any(x => x.AllowSavedViews))
			{
				variable = new Variable(varsPart);
				// The type string is handed to SetType exactly as written, including its comma
				// separated second part.
				VariableTypeHelper.SetType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			variable = new Variable(varsPart);
			VariableTypeHelper.SetType(webPanel.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			VariableTypeHelper.SetType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// A conditional confirm brings three variables: two long text variables for the
			// message and the sub id, and one boolean flag.
			if (this.HasConditionalConfirm())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "ConfirmMessage");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "ConfirmationRequired");

				variable = new Variable(varsPart);
				variable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "ConfirmationSubId");
			}
			// A single MultipleSelection element anywhere in the tree is enough to add the
			// InCollection flag.
			if (this.SelectSingleElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}
			// Runtime column selection needs both the columns collection and its item type.
			if (this.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.SetType(webPanel.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}
			if (this.FoundGridWithGridConfiguration())
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.SetType(webPanel.Model, "K2BGridConfiguration", variable);
				yield return new FormVariable(variable, "GridConfiguration");
			}
			// A semantic date range filter needs both the server date and the server timestamp, so
			// they are always added as a pair.
			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}
			// Inside a wizard, WizardData and StepCompleted are always added. The main SDT
			// variable and the per-grid selection variables depend on what follows.
			if (this.IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				var main = this.GetMainWizardSDT();
				// When no main wizard SDT is found, WizardMainSDT is skipped, but the grid loop
				// below still runs.
				if (main != null)
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.SetSDTType(variable, main);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				BaseCollection<string> filteredAttributes = new BaseCollection<string>();
				BaseCollection<string> trnSelectors = new BaseCollection<string>();
				// Fills both collections. Only trnSelectors is read later in this method, where it
				// goes into ShouldGenerateSelectionInitialization for each grid.
				this.GetWizardSDTFields(filteredAttributes, trnSelectors);

				// Tracks whether any grid matched, so the two shared helper variables are emitted
				// once after the loop instead of once per grid.
				bool selectionInitializationFound = false;
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					if (this.ShouldGenerateSelectionInitialization(grid, trnSelectors))
					{
						selectionInitializationFound = true;
						// These variables are named from each grid's RecordSelectionBaseSDT rather
						// than from a declared key. With two matching grids, two item variables
						// are yielded, followed by one WizardItemInCollection and one
						// WizardItemIndex. Nothing here removes duplicates, so two grids with the
						// same base SDT yield the same name twice.
						string iterInternalName = this.GetWizardSDTItemInternalName(grid.RecordSelectionBaseSDT);
						variable = new Variable(varsPart);
						// The item variable is typed as the level of the main SDT that matches the
						// grid's RecordSelectionBaseSDT.
						VariableTypeHelper.SetSDTLevelType(variable, main, this.GetSDTLevelDefinition(main, grid.RecordSelectionBaseSDT));
						yield return new FormVariable(variable, iterInternalName);
					}
				}
				if (selectionInitializationFound)
				{
					variable = new Variable(varsPart);
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}
			// Any pop-over in the form adds the controls SDT, its item and a selected URL
			// variable.
			if (PopOverHelper.HasPopOver(this))
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.SetType(webPanel.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// The URL variable is not given a plain type. It is based on the URL domain, which
				// is looked up by its qualified name in this node's model.
				variable.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}
			// Activity log variables are needed when the form itself logs, or when at least one
			// action node logs. Either condition alone is enough.
			if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes || this.GetActionNodes().Any(x => x.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes))
			{
				// The names and type names come from ActivityLog.Variables, and each definition's
				// Type string is resolved in the web panel's model like the fixed types above.
				foreach (LanviRa.Utils.VariableDefinition definition in LanviRa.Utils.ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.SetType(webPanel.Model, definition.Type, variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}
		}
	}
}

/*
 * Builds the set of form variables a web panel needs, as a lazy iterator that is a member of the
 * WebFormNode partial class. Each variable is created on the given variables part, typed against
 * the panel's object model, the designer part's model or a plain database type, and paired with a
 * key name. Some variables are always produced. The others appear only when a query over the
 * designer node tree finds a feature that needs them, such as grid state, filters, saved views,
 * conditional confirmation, wizards, pop overs, activity logging or a design system. Nothing runs
 * until the result is enumerated, and each enumeration runs the tree queries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The string passed to FormVariable in GetVariables, such as "Window", "GridStateKey" or
	// "PopOverSelectedUrl", matches the first argument of a VariableDef attribute below. Add an
	// attribute here when adding a fixed-name variable there. Some name patterns in the third
	// argument embed {InternalName}, as in the filter SDT variables.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverSection", ControlType_Enum.UserControlDefinition, ControlVisibilityType_Enum.ShowControlsAndSourceCode, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControlDefinition, ControlVisibilityType_Enum.ShowControlsAndSourceCode, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControlDefinition, ControlVisibilityType_Enum.ShowControlsAndSourceCode, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControlDefinition, ControlVisibilityType_Enum.ShowControlsAndSourceCode, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControlDefinition, ControlVisibilityType_Enum.ShowControlsAndSourceCode, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControlDefinition, ControlVisibilityType_Enum.ShowControlsAndSourceCode, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControlDefinition, ControlVisibilityType_Enum.ShowControlsAndSourceCode, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControlDefinition, ControlVisibilityType_Enum.ShowControlsAndSourceCode, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControlDefinition, ControlVisibilityType_Enum.ShowControlsAndSourceCode, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ShowVariables, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ShowVariables, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ShowVariables, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ShowVariables, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ShowVariables, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ShowVariables, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ShowVariables, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "ConfirmMessage", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ShowVariables, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "ModalEventProgramName", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "PopOverSelectedUrl", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ShowVariablesAndSourceCode, "GridColumns", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Local, MethodVisibilityType_Enum.Global, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.GlobalPrivate, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.GlobalPrivate, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.GlobalPrivate, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Webcomponent, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.GlobalPrivate, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Local, MethodVisibilityType_Enum.Global, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Webcomponent, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Local, MethodVisibilityType_Enum.Global, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Webcomponent, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Webcomponent, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Local, MethodVisibilityType_Enum.Global, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("Refresh", MethodType_Enum.Local, MethodVisibilityType_Enum.GlobalPrivate, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Local, MethodVisibilityType_Enum.Global, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Local, MethodVisibilityType_Enum.GlobalPrivate, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.GlobalPrivate, "K2BT_ModalWindow.OnClose", true)]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode , Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Yields variables in a fixed order: the unconditional ones first, then each feature group
		// guarded by its own test on the node tree. Because this is an iterator, a caller that
		// stops early never creates the later variables. The per-grid tests call SelectGrids
		// afresh each time, so the grid list is walked once per feature check rather than cached.
		// Every block builds a new Variable on varsPart, sets its type, and yields it with its
		// key.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// Kept as a local so every feature test below reads from the same root node.
			WebFormNode nodeForm = this;
			// The as cast gives null when the KB object is not a Jalnora WebPanel. That value is
			// what every GetObjectModel call below receives when resolving SDT and external types
			// by name.
			Jalnora.Genexus.Common.Objects.WebPanel webForm = GetKBObject(varsPart) as Jalnora.Genexus.Common.Objects.WebPanel;
			{
				// Each variable lives in its own brace block, so the name variable can be reused
				// without clashing. Window, Message, TrnContext and TrnContextAtt are produced for
				// every form.
				Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
				SetBasedOnType(GetObjectModel(webForm), "Window", variable);
				yield return new FormVariable(variable, "Window");
			}
			{
				Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
				// Unlike the SDT types, Message is typed as an external object found by module and
				// name in the designer part's model, not in the panel's object model.
				SetExternalObjectType(variable, GetPartModel(GetDesignerPart(nodeForm)), "GeneXus.Common.Messages", "Message");
				yield return new FormVariable(variable, "Message");
			}
			{
				Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
				SetBasedOnType(GetObjectModel(webForm), "SELDAZOTrnContext", variable);
				yield return new FormVariable(variable, "TrnContext");
			}
			{
				Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
				SetBasedOnType(GetObjectModel(webForm), "SELDAZOTrnContext.Attribute", variable);
				yield return new FormVariable(variable, "TrnContextAtt");
			}
			// The contextual help list pair is only considered for the NetCoreProcessedGenerator
			// form generator. Other generators never get these two variables, even when help
			// values are set.
			if (nodeForm.WebFormGenerator == WebFormGenerators_Enum.NetCoreProcessedGenerator)
			{
				// The XPath expands to //Variable[@ContextualHelpValue!=""], which selects
				// Variable nodes anywhere in the tree that have a non-empty help value. The next
				// line does the same for SDTVariable nodes.
				IEnumerable<BaseDesignerNode> helpVariables = nodeForm.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IEnumerable<BaseDesignerNode> helpSDTVariables = nodeForm.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// One matching Variable or SDTVariable node is enough to add both the list and its
				// item variable. Union also removes any node that appears in both results, but Any
				// only needs the first one.
				if (helpVariables.Union(helpSDTVariables).Any())
				{
					{
						Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
						SetBasedOnType(GetObjectModel(webForm), "SELDAZOControlsList", variable);
						yield return new FormVariable(variable, "ContextualHelpControlsList");
					}
					{
						Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
						SetBasedOnType(GetObjectModel(webForm), "SELDAZOControlsList.ControlsListItem", variable);
						yield return new FormVariable(variable, "ContextualHelpControlsListItem");
					}
				}
			}
			{
				// HttpRequest is produced whatever the feature tests below decide.
				Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
				SetBasedOnType(GetObjectModel(webForm), "HttpRequest", variable);
				yield return new FormVariable(variable, "HttpRequest");
			}
			// Wrapping in PrepareVariable applies to most conditional variables here. Window,
			// Message, both TrnContext variables, HttpRequest, the contextual help pair,
			// ConfirmMessage, both GridColumns variables and the design system variables are built
			// without it.
			if (nodeForm.SelectGrids().Any(UsesGridState))
			{
				{
					// The grid state key is a plain character variable. The state itself and its
					// filter value item come from the SELDAZOGridState type.
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetType(variable, eDBType.CHARACTER);
					yield return new FormVariable(variable, "GridStateKey");
				}
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetBasedOnType(GetObjectModel(webForm), "SELDAZOGridState", variable);
					yield return new FormVariable(variable, "GridState");
				}
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetBasedOnType(GetObjectModel(webForm), "SELDAZOGridState.FilterValue", variable);
					yield return new FormVariable(variable, "GridStateFilterValue");
				}
			}
			// One integer index is shared by the whole form however many multi-row grids it has.
			// It is created only if at least one grid passes IsMultiRowGrid.
			if (nodeForm.SelectGrids().Any(IsMultiRowGrid))
			{
				Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
				SetType(variable, eDBType.INT);
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}
			// Filter value variables are created once for the form when any grid has filters. The
			// dotted names select nested levels of the same SDT, giving the collection and then
			// its item.
			if (nodeForm.SelectGrids().Any(HasFilters))
			{
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetDescription(variable, string.Empty);
					SetBasedOnType(GetObjectModel(webForm), "SELDAZOFilterValuesSDT", variable);
					yield return new FormVariable(variable, "SELDAZOFilterValuesSDT");
				}
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetDescription(variable, string.Empty);
					SetBasedOnType(GetObjectModel(webForm), "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", variable);
					yield return new FormVariable(variable, "SELDAZOFilterValuesSDTItem");
				}
				// This test is nested inside the filter block, so MultipleFilterItem is only
				// created when some grid also passes HasFilters.
				if (nodeForm.SelectGrids().Any(HasMultipleValueFilters))
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetBasedOnType(GetObjectModel(webForm), "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}
			// One SavedGridView variable serves every grid that allows saved views.
			if (nodeForm.SelectGrids().Any(AllowsSavedViews))
			{
				Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
				// This type name carries a module qualifier after the comma, unlike the plain
				// SELDAZO type names used elsewhere.
				SetBasedOnType(GetObjectModel(webForm), "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}
			{
				// ActivityList and its item are produced for every form, independent of the
				// activity log test further down.
				Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
				SetBasedOnType(GetObjectModel(webForm), "SELDAZOActivityList", variable);
				yield return new FormVariable(variable, "ActivityList");
			}
			{
				Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
				SetBasedOnType(GetObjectModel(webForm), "SELDAZOActivityList.SELDAZOActivityListItem", variable);
				yield return new FormVariable(variable, "ActivityListItem");
			}
			// The three confirmation variables come together. ConfirmMessage is a VARCHAR built
			// without PrepareVariable, while ConfirmationRequired is Boolean and ConfirmationSubId
			// is VARCHAR.
			if (nodeForm.HasConditionalConfirm())
			{
				{
					Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
					SetType(variable, eDBType.VARCHAR);
					yield return new FormVariable(variable, "ConfirmMessage");
				}
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetType(variable, eDBType.Boolean);
					yield return new FormVariable(variable, "ConfirmationRequired");
				}
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetType(variable, eDBType.VARCHAR);
					yield return new FormVariable(variable, "ConfirmationSubId");
				}
			}
			// Any MultipleSelection node at any depth, found with a descendant XPath, is enough to
			// add the Boolean InCollection variable.
			if (nodeForm.FindFirst("//MultipleSelection") != null)
			{
				Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
				SetType(variable, eDBType.Boolean);
				yield return new FormVariable(variable, "InCollection");
			}
			// Runtime column selection needs both the column collection and a single column item,
			// typed from the collection SDT and its nested level.
			if (nodeForm.FoundGridWithRuntimeSelection())
			{
				{
					Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
					SetBasedOnType(GetObjectModel(webForm), "SELDAZOGridColumns", variable);
					yield return new FormVariable(variable, "GridColumns");
				}
				{
					Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
					SetBasedOnType(GetObjectModel(webForm), "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);
					yield return new FormVariable(variable, "GridColumn");
				}
			}
			// A single GridConfiguration variable is created when any grid uses grid
			// configuration.
			if (nodeForm.FoundGridWithGridConfiguration())
			{
				Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
				SetBasedOnType(GetObjectModel(webForm), "SELDAZOGridConfiguration", variable);
				yield return new FormVariable(variable, "GridConfiguration");
			}
			// Semantic date range filters need the server's current date (DATE) and timestamp
			// (DATETIME), created as a pair.
			if (nodeForm.IncludesSemanticDateRangeFilter())
			{
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetType(variable, eDBType.DATE);
					yield return new FormVariable(variable, "ServerDateVariable");
				}
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetType(variable, eDBType.DATETIME);
					yield return new FormVariable(variable, "ServerNowVariable");
				}
			}
			// The wizard block first adds WizardData (VARCHAR) and StepCompleted (Boolean). After
			// that come the main SDT variable when one is found, and the per-grid selection
			// variables.
			if (nodeForm.IsInsideWizard())
			{
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetType(variable, eDBType.VARCHAR);
					yield return new FormVariable(variable, "WizardData");
				}
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetType(variable, eDBType.Boolean);
					yield return new FormVariable(variable, "StepCompleted");
				}
				// When GetMainWizardSDT returns null, WizardMainSDT is skipped, but the grid loop
				// below still runs and passes mainSDT on.
				var mainSDT = nodeForm.GetMainWizardSDT();
				if (mainSDT != null)
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetWizardSDTType(variable, mainSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}
				// GetWizardSDTFields fills both collections. Only wizardSDTCollections is read
				// here, to decide which grids need selection initialization.
				BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
				BaseCollection<string> wizardSDTCollections = new BaseCollection<string>();
				nodeForm.GetWizardSDTFields(wizardSDTFields, wizardSDTCollections);
				bool hasSelectionInitialization = false;
				// Each qualifying grid gets its own variable, named from the grid through
				// GetWizardSDTItemInternalName and typed as the matching level of the main SDT.
				// For example, two qualifying grids yield two item variables, followed by one
				// WizardItemInCollection and one WizardItemIndex.
				foreach (BaseGridNode grid in nodeForm.SelectGrids())
				{
					if (nodeForm.ShouldGenerateSelectionInitialization(grid, wizardSDTCollections))
					{
						// The flag records that at least one grid qualified. The shared helper
						// variables are then emitted once after the loop, not once per grid.
						hasSelectionInitialization = true;
						string itemInternalName = nodeForm.GetWizardSDTItemInternalName(grid.Name);
						Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
						SetSDTLevelType(variable, mainSDT, nodeForm.GetSDTLevelDefinition(mainSDT, grid.Name));
						yield return new FormVariable(variable, itemInternalName);
					}
				}
				// Without any qualifying grid, WizardItemInCollection and WizardItemIndex are left
				// out even though the form is inside a wizard.
				if (hasSelectionInitialization)
				{
					{
						Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
						SetType(variable, eDBType.Boolean);
						yield return new FormVariable(variable, "WizardItemInCollection");
					}
					{
						Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
						SetType(variable, eDBType.INT);
						yield return new FormVariable(variable, "WizardItemIndex");
					}
				}
			}
			// Pop overs need the control collection, its item, and a URL variable. The URL
			// variable is typed through the GeneXus.Url domain, looked up in the designer part's
			// model, not through an SDT.
			if (nodeForm.HasPopOvers())
			{
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetBasedOnType(GetObjectModel(webForm), "SELDAZOPopOver", variable);
					yield return new FormVariable(variable, "PopOverControlsSDT");
				}
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetBasedOnType(GetObjectModel(webForm), "SELDAZOPopOver.SELDAZOPopOverItem", variable);
					yield return new FormVariable(variable, "PopOverControlsSDTItem");
				}
				{
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetDomain(variable, GetDomain(GetPartModel(GetDesignerPart(nodeForm)), new QualifiedName("GeneXus", "Url")));
					yield return new FormVariable(variable, "PopOverSelectedUrl");
				}
			}
			// Activity log variables are added when logging is on for the whole form, or when any
			// action node passes LogsActivity. Names and type names come from the definitions
			// returned by ActivityLog.Variables.
			if (nodeForm.ActivityLogValue == ActivityLogValue.On || nodeForm.GetActionNodes().Any(LogsActivity))
			{
				foreach (LanviRa.Utils.VariableDefinition activityLogVar in ActivityLog.Variables())
				{
					// Each definition's TypeName is resolved against the panel's object model the
					// same way as the fixed SDT names above.
					Jalnora.Genexus.Common.Variable variable = PrepareVariable(new Variable(varsPart));
					SetBasedOnType(GetObjectModel(webForm), activityLogVar.TypeName, variable);
					yield return new FormVariable(variable, activityLogVar.Name);
				}
			}
			// UsesDesignSystem is given the designer part's model plus the values of the object
			// reference and web panel reference properties, both read from the designer part's KB
			// object.
			if (UsesDesignSystem(GetPartModel(GetDesignerPart(nodeForm)), GetObjectReferenceProperty().GetValue(GetKBObject(GetDesignerPart(nodeForm))), GetWebPanelReferenceProperty().GetValue(GetKBObject(GetDesignerPart(nodeForm)))))
			{
				foreach (LanviRa.Utils.VariableDefinition definition in DesignSystemManagement.DefineOptionsCodeVariables())
				{
					Jalnora.Genexus.Common.Variable variable = new Variable(varsPart);
					// Design system variables are configured by each definition through ApplyTo,
					// not by the SetType or SetBasedOnType helpers used elsewhere. They are
					// yielded under the definition's own name.
					definition.ApplyTo(variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}
		}
	}
}

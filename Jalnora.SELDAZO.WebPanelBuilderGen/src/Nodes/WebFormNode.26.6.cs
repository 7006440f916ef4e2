/*
 * Declares, through class attributes, the controls, events, variables and methods a generated web
 * panel form can contain, and builds the panel's form-level variables on demand.
 * GetDynamicVariables is a lazy iterator that creates a fresh Variable bound to the given
 * variables part for each yield. It gives each one a type from a named type, an SDT, a domain or a
 * plain DB type, then pairs it with an internal name matching one of the VariableDef attributes
 * above the class. Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList and
 * ActivityListItem are yielded unconditionally. The others appear only when the designer's node
 * tree holds matching elements, such as grids with configuration or filters, multi-row grids,
 * conditional confirms, multiple selection, a wizard, popovers or activity logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using VariableDefinition = LanviRa.Utils.VariableDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Control Definitions
	// Each ControlDef or MethodDef pairs an internal name with a control or method kind, a
	// visibility and a generated name. The VariableDef attributes below do the same for variables.
	// The second argument of every FormVariable built in GetDynamicVariables is one of these
	// VariableDef internal names. Some generated names carry an {InternalName} placeholder rather
	// than a fixed text.
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.eAspNetControl, ControlVisibilityType_Enum.eVisible, "K2BT_ConfirmDialog", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrivate, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrivate, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[ControlDef("ModalWindow", ControlType_Enum.eAspNetControl, ControlVisibilityType_Enum.eVisible, "K2BT_ModalWindow", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrimaryPublicAndEventControlHandled, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.eAspNetControl, ControlVisibilityType_Enum.eVisible, "K2BT_ModalWindowComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrivate, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.eUserControl, MethodVisibilityType_Enum.ePublic, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrivate, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrivate, "'ConfirmNo'", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrimaryPublicAndEventControlHandled, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrimaryPublicAndEventControlHandled, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.eAspNetControl, ControlVisibilityType_Enum.eVisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.eAspNetControl, ControlVisibilityType_Enum.eVisible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.eAspNetControl, ControlVisibilityType_Enum.eVisible, "ContextHelpUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.eAspNetControl, ControlVisibilityType_Enum.eVisible, "PopOver_UC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrimaryPublicAndEventControlHandled, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrimaryPublicAndEventControlHandled, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.eAspNetControl, ControlVisibilityType_Enum.eVisible, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.eAspNetControl, ControlVisibilityType_Enum.eVisible, "PopOver_WC", true)]
	#endregion

	#region Variable Definitions
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.eImplicitPrivate, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.eImplicitPrivate, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.eImplicitPrivate, "ModalEventProgramName", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.eImplicitPrivate, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.eImplicitPrivate, "TrnContextAtt", false)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.eImplicitPrivate, "HttpRequest", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.eImplicitPrivate, "Message", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.eImplicitPrivate, "PopOverControls", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.eImplicitPrivate, "PopOverControlsItem", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.eImplicitPrivate, "Window", false)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.eImplicitPrivate, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.eImplicitPrivate, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.eImplicitPrivate, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.eImplicitPrivate, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.eImplicitPrivate, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.eImplicitPrivate, "GridColumns", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.eImplicitPrivate, "SavedGridView", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.eImplicitPrivate, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ePublicDynamic, "ConfirmationSubId", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.eImplicitPrivate, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.eImplicitPrivate, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.eImplicitPrivate, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.eImplicitPrivate, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.eImplicitPrivate, "GridColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ePublicDynamic, "MultiRowCurrentIndex", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.eImplicitPrivate, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ePublicDynamic, "ActivityList", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ePublicDynamic, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.eImplicitPrivate, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.eImplicitPrivate, "GridStateFilterValue", true)]
	#region wizard related variables
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.eImplicitPrivate, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.eImplicitPrivate, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.eImplicitPrivate, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.eImplicitPrivate, "WizardItemInCollection", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ePublicDynamic, "ActivityListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.eImplicitPrivate, "WizardStepCompleted", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.eImplicitPrivate, "ConfirmationRequired", true)]
	#endregion
	#region Semantic date filter related variables

	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.eImplicitPrivate, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.eImplicitPrivate, "ServerDateVariable", true)]
	#endregion

	#region multiselection related
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ePublicDynamic, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.eImplicitPrivate, "ControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ePublicDynamic, "InCollection", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ePublicDynamic, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.eImplicitPrivate, "LineSeparatorControlsListItem", true)]
	#endregion
	#endregion

	#region Methods Definitions
	#region Events
	[MethodDef("Start", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrimaryPublicAndEventControlHandled, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.eEvent, MethodVisibilityType_Enum.ePrimaryPublicAndEventControlHandled, "Refresh", false)]
	#endregion

	#region Udps
	[MethodDef("StartPage", MethodType_Enum.eUserControl, MethodVisibilityType_Enum.ePublic, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.eUserControl, MethodVisibilityType_Enum.ePublic, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.eUserControl, MethodVisibilityType_Enum.ePublic, "'U_RefreshPage'", false)]
	#endregion
	#endregion
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
									IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
									ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{
		// Nothing runs until the result is enumerated, and every condition is then evaluated
		// against the node tree as it is at that moment. A caller that enumerates twice repeats
		// all the SelectGrids and XPath queries and gets new Variable instances. Variables come
		// out in the order of the code below. varsPart.KBObject must be a WebPanel: otherwise the
		// cast gives null and the first read of webPanel.Model fails.
		public IEnumerable<FormVariable> GetDynamicVariables(VariablesPart varsPart)
		{
			// Most types are resolved against webPanel.Model, but the Message SDT and the Url
			// domain further down use this node's KBObject.Model instead.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			// The local is reassigned before every yield, so each FormVariable holds its own
			// Variable created for varsPart and no yielded variable is modified later.
			Variable variable = new Variable(varsPart);
			VariableTypeHelper.SetVariableType(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// The Message type is found as an SDT by module and name instead of by the single
			// qualified-name lookup used for the other types.
			VariableTypeHelper.SetSDTType(variable, KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			VariableTypeHelper.SetVariableType(webPanel.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			// A dotted name selects an item level inside a structured type; the same pattern is
			// used for the ControlsListItem, FilterValue, K2BFilterValuesSDTItem and
			// K2BActivityListItem levels.
			VariableTypeHelper.SetVariableType(webPanel.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			#region Contextual Help Collections
			// Only the new web form generator gets these collections, and only when some Variable
			// or SDTVariable element anywhere below the root has a non-empty ContextualHelpValue.
			// The format calls build queries such as //Variable[@ContextualHelpValue!=""]. The &&
			// short-circuits, so with another generator no query runs, and Any stops at the first
			// match.
			if (WebFormGenerator == WebFormGenerators_Enum.eNew &&
				((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue")).Union(
				((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"))).Any())
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BControlsList", variable);
				yield return new FormVariable(variable, "ContextualHelpControlsList");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
				yield return new FormVariable(variable, "ContextualHelpControlsListItem");
			}
			#endregion

			variable = new Variable(varsPart);
			VariableTypeHelper.SetVariableType(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			#region Grid State
			// A grid counts as configured when its GRID_CONFIGURATION value differs from
			// string.Empty. One such grid is enough to emit all three grid-state variables once
			// for the whole panel.
			if (SelectGrids().Any(grid => grid.GetPropertyValue(Property.GRID_CONFIGURATION) != string.Empty))
			{
				variable = new Variable(varsPart);
				// The key is a plain character variable; the state and its filter value use the
				// K2BGridState type and its FilterValue level.
				variable.SetTypeDBProperties(eDBType.CHARACTER);
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}
			#endregion

			// A single numeric index is shared by the whole panel, however many multi-row grids it
			// has.
			if (SelectGrids().Any(grid => grid.IsMultiRowGrid()))
			{
				variable = new Variable(varsPart);
				variable.SetTypeDBProperties(eDBType.NUMERIC);
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			#region Grid Filters
			// The outer test looks at every column of every grid for HasGridFilters. The
			// multiple-values item is nested inside it. A panel with one grid that reports
			// IncludesMultipleValuesFilter but has no column with HasGridFilters therefore gets
			// none of the three filter variables.
			if (SelectGrids().Any(grid => grid.GetGridColumns().Any(column => column.HasGridFilters)))
			{
				variable = new Variable(varsPart);
				// Only the two filter variables have their Description set explicitly, to the
				// empty string.
				variable.Description = string.Empty;
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = new Variable(varsPart);
				variable.Description = string.Empty;
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				if (SelectGrids().Any(grid => grid.IncludesMultipleValuesFilter()))
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}
			#endregion

			// SavedGridView is emitted only when some grid names an integration procedure. Its
			// type is qualified with the LanviRa.IntegrationProcedures module.
			if (SelectGrids().Any(grid => grid.GetPropertyValue(Property.INTEGRATION_PROCEDURE) != string.Empty))
			{
				// The type name carries a module after the comma instead of a dotted level like
				// the other lookups.
				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			// The activity list pair is yielded for every panel, independent of any node in the
			// tree.
			variable = new Variable(varsPart);
			VariableTypeHelper.SetVariableType(webPanel.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			VariableTypeHelper.SetVariableType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			#region Confirmation Window Variables
			// Three variables back the conditional confirm dialog declared above: the message
			// text, a required flag and a sub-id. ConfirmationSubId is declared ePublicDynamic in
			// the attributes, unlike the other two.
			if (HasConditionalConfirm())
			{
				variable = new Variable(varsPart);
				variable.SetTypeDBProperties(eDBType.VARCHAR);
				yield return new FormVariable(variable, "ConfirmMessage");

				variable = new Variable(varsPart);
				variable.SetTypeDBProperties(eDBType.BOOLEAN);
				yield return new FormVariable(variable, "ConfirmationRequired");

				variable = new Variable(varsPart);
				variable.SetTypeDBProperties(eDBType.VARCHAR);
				yield return new FormVariable(variable, "ConfirmationSubId");
			}
			#endregion

			#region Multiselection Variables
			// The // query matches a MultipleSelection element at any depth, and a single match is
			// enough to add the boolean InCollection.
			if (SelectElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.SetTypeDBProperties(eDBType.BOOLEAN);
				yield return new FormVariable(variable, "InCollection");
			}
			#endregion

			// Runtime column selection and grid configuration are tested separately. A panel can
			// get GridColumns and GridColumn, GridConfiguration, both or neither.
			if (FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			if (FoundGridWithGridConfiguration())
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BGridConfiguration", variable);
				yield return new FormVariable(variable, "GridConfiguration");
			}

			#region semantic date filter
			// The semantic date range filter needs both the server's current date and its current
			// date-time, typed DATE and DATETIME.
			if (IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.SetTypeDBProperties(eDBType.DATE);
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.SetTypeDBProperties(eDBType.DATETIME);
				yield return new FormVariable(variable, "ServerNowVariable");
			}
			#endregion

			#region Wizard
			// WizardData and StepCompleted are emitted for every wizard step. The remaining wizard
			// variables depend on the main SDT and on the grids.
			if (IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.SetTypeDBProperties(eDBType.VARCHAR);
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.SetTypeDBProperties(eDBType.BOOLEAN);
				yield return new FormVariable(variable, "StepCompleted");

				// When no main wizard SDT is found, WizardMainSDT is simply skipped and the
				// per-grid loop below still runs.
				var mainWizardSDT = GetMainWizardSDT();
				if (mainWizardSDT != null)
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.SetSDTType(variable, mainWizardSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections. Only the structure list is read here,
				// as input to ShouldGenerateSelectionInitialization for each grid.
				BaseCollection<string> wizardSDTEventComponents = new BaseCollection<string>();
				BaseCollection<string> wizardSDTStructure = new BaseCollection<string>();
				GetWizardSDTFields(wizardSDTEventComponents, wizardSDTStructure);
				// This flag records whether any grid needed selection initialization, so the
				// navigation pair is emitted once. For example, two matching grids give two item
				// variables but only one WizardItemInCollection and one WizardItemIndex.
				bool selectionInitialization = false;
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (ShouldGenerateSelectionInitialization(grid, wizardSDTStructure))
					{
						selectionInitialization = true;
						// The item variable's name comes from the grid's internal name. Its type
						// is the level of the main wizard SDT that GetSDTLevelDefinition finds for
						// the same grid name.
						string itemInternalName = GetWizardSDTItemInternalName(grid.InternalName);
						variable = new Variable(varsPart);
						VariableTypeHelper.SetSDTLevelType(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.InternalName));
						yield return new FormVariable(variable, itemInternalName);
					}
				}

				#region Wizard Navigation
				if (selectionInitialization)
				{
					// The boolean and the numeric index are typed with plain DB types; they only
					// exist when at least one grid item variable was yielded.
					variable = new Variable(varsPart);
					variable.SetTypeDBProperties(eDBType.BOOLEAN);
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.SetTypeDBProperties(eDBType.NUMERIC);
					yield return new FormVariable(variable, "WizardItemIndex");
				}
				#endregion
			}
			#endregion

			#region Contextual Help PopOver Variables
			// The popover trio is an SDT collection, its item level and a URL variable, emitted
			// together whenever HasPopOverControls reports any popover control.
			if (HasPopOverControls())
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				VariableTypeHelper.SetVariableType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// Instead of a named type, the URL variable is based on the GeneXus Url domain,
				// looked up in KBObject.Model.
				variable.DomainBasedOn = Domain.Get(KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}
			#endregion

			#region Activity Log
			// Logging is on when the node's own value is exactly True or any action node's value
			// is True. Any other enum value on both does not count.
			if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.True || GetActionNodes().Any(action => action.ActivityLogValue == LanviRa.Utils.ActivityLogValue.True))
			{
				// The variables come from LanviRa.Utils.ActivityLog.Variables, each named by its
				// definition's Name and typed by its QualifiedName, so their number and names
				// follow that list.
				foreach (VariableDefinition definition in LanviRa.Utils.ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.SetVariableType(webPanel.Model, definition.QualifiedName, variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}
			#endregion
		}
	}
}

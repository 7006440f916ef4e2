/*
 * Builds the designer node for a web form, whose class attributes register its variables, events,
 * private methods and controls under internal names. GetInternalVariables yields the variables
 * that the generated web panel needs. It creates each one as a new Variable on the supplied
 * VariablesPart, assigns its type and pairs it with an internal name. Window, Message, the two
 * transaction-context variables, HttpRequest and the activity list pair are yielded on every call.
 * The other groups depend on what the form contains: its grids' options, conditional confirmation,
 * multiple selection, semantic date range filters, wizard membership, pop-overs, the activity log
 * and design-system options. Most of the yielded names match a VariableDef attribute on the class;
 * the wizard item, activity log and options names are computed.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Collections;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.CustomTypes;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

	using LanviRa.Resources;

	using LanviRa.Utils;
	using LanviRa.XMLHelper;

	/// <summary>
    /// Represents the web form node.
    /// </summary>
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Local, "ConfirmMessage", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Auto, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Local, "ModalEventProgramName", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Private, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("PopOverSection", ControlType.Default, ControlVisibilityType.None, "PopOver_Section", true)]
	[MethodDef("UserWizardConfirm", MethodType.Private, MethodVisibilityType.Local, "'U_WizardConfirm'", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Default, ControlVisibilityType.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType.Default, ControlVisibilityType.None, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Auto, "'ConfirmYes'", true)]
	[ControlDef("PopOverWebComponent", ControlType.Default, ControlVisibilityType.None, "PopOver_WC", true)]
	[MethodDef("RefreshPage", MethodType.Private, MethodVisibilityType.Local, "'U_RefreshPage'", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Local, "ConfirmationRequired", true)]
	[MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Auto, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType.Private, MethodVisibilityType.Local, "'U_OpenPage'", false)]
	[ControlDef("ConditionalConfirmDialog", ControlType.Default, ControlVisibilityType.None, "K2BT_ConfirmDialog", true)]
	[MethodDef("StartPage", MethodType.Private, MethodVisibilityType.Local, "'U_StartPage'", false)]
	[ControlDef("LineSeparatorUserControl", ControlType.Default, ControlVisibilityType.None, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Default, ControlVisibilityType.None, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Auto, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Local, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType.Local, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Local, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType.Global, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Local, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Local, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Local, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Local, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Local, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Local, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Local, "GridStateKey", true)]
	[ControlDef("ModalWindow", ControlType.Default, ControlVisibilityType.None, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType.Default, ControlVisibilityType.None, "K2BT_ModalWindowComponent", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Local, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Local, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Global, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Global, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Local, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Global, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Local, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Local, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType.Local, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType.Global, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType.Local, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityListItem", VariableVisibilityType.Global, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Global, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Local, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Local, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Global, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Local, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Local, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Local, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Local, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Local, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Local, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Local, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Local, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Local, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Local, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Local, "GridColumns", true)]
	[MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Private, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Auto, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType.Event, MethodVisibilityType.Private, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Private, "K2BT_ModalWindow.OnClose", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// This is an iterator, so none of its checks run until the result is enumerated, and each
		// new enumeration runs every check again. Callers therefore see the form's state at the
		// time they enumerate, not at the time they call the method.
		public IEnumerable<FormVariable> GetInternalVariables(VariablesPart varsPart)
		{
			// Named types are looked up in the model of the part's object, cast here to a web
			// panel. The Message variable, the URL domain and the design-system check use
			// GetKBObject().Model instead.
			Jalnora.Genexus.Common.Objects.WebPanel wbp = varsPart.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

			// The single local variable is assigned a new Variable before each yield. A
			// FormVariable received earlier keeps its own instance and is not changed by later
			// steps.
			Variable variable = new Variable(varsPart);
			SetVariableType(wbp.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message is typed through a module-qualified lookup that takes the module name and
			// the type name as separate arguments, unlike the plain names passed to
			// SetVariableType.
			SetModuleVariableType(variable, this.GetKBObject().Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			SetVariableType(wbp.Model, "SELDAZOTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			SetVariableType(wbp.Model, "SELDAZOTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// The contextual help list pair is produced only for the Abstract generator, and only
			// when at least one Variable or SDTVariable node has a ContextualHelpValue.
			if (this.WebFormGenerator == WebFormGenerators.Abstract)
			{
				// The format yields the XPath //Variable[@ContextualHelpValue!=""]. It matches
				// Variable elements at any depth whose ContextualHelpValue attribute is present
				// and not empty.
				IEnumerable<BaseDesignerNode> variableNodes = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IEnumerable<BaseDesignerNode> sdtVariableNodes = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// Union removes duplicate nodes, and Any stops at the first match. One matching
				// Variable node is enough to add both list variables.
				if (variableNodes.Union(sdtVariableNodes).Any())
				{
					variable = new Variable(varsPart);
					SetVariableType(wbp.Model, "SELDAZOControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					SetVariableType(wbp.Model, "SELDAZOControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			SetVariableType(wbp.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// Each grid condition below calls SelectGrids again and is satisfied by any single
			// grid. Different groups can therefore be triggered by different grids.
			if (this.SelectGrids().Any(grid => grid.SaveGridState))
			{
				variable = new Variable(varsPart);
				// The grid state key gets a primitive VARCHAR type directly instead of a named
				// type. GridState and its FilterValue level follow, typed from the
				// SELDAZOGridState structure.
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				SetVariableType(wbp.Model, "SELDAZOGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				SetVariableType(wbp.Model, "SELDAZOGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// MultiRowCurrentIndex is a single NUMERIC variable shared by the form, no matter how
			// many grids are multi-row.
			if (this.SelectGrids().Any(grid => grid.IsMultiRow))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			if (this.SelectGrids().Any(grid => grid.HasFilters))
			{
				variable = new Variable(varsPart);
				// Both filter variables have their Description cleared to an empty string before
				// their type is set.
				variable.Description = string.Empty;
				SetVariableType(wbp.Model, "SELDAZOFilterValuesSDT", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDT");

				variable = new Variable(varsPart);
				variable.Description = string.Empty;
				SetVariableType(wbp.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDTItem");

				// This check is nested inside the filter check. MultipleFilterItem appears only if
				// some grid has filters and some grid, not necessarily the same one, uses multiple
				// filter. If no grid has filters, it is never yielded.
				if (this.SelectGrids().Any(grid => grid.UseMultipleFilter))
				{
					variable = new Variable(varsPart);
					SetVariableType(wbp.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			if (this.SelectGrids().Any(grid => grid.UseSavedGridView))
			{
				variable = new Variable(varsPart);
				// The type name passed here has a comma-separated suffix, unlike the other
				// lookups. It is passed to SetVariableType exactly as written.
				SetVariableType(wbp.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			// The activity list and its item are yielded whatever the activity log setting is. The
			// separate activity log block further down adds its own variables.
			variable = new Variable(varsPart);
			SetVariableType(wbp.Model, "SELDAZOActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			SetVariableType(wbp.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// Conditional confirmation needs three variables: the message text, a Boolean flag
			// saying whether confirmation is required, and a CHARACTER sub id.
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

			// One MultipleSelection element anywhere under this node is enough to add the Boolean
			// InCollection variable.
			if (this.SelectSingleElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// Runtime column selection adds the column collection and its item type. Grid
			// configuration, checked next, adds only its single SDT variable.
			if (this.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				SetVariableType(wbp.Model, "SELDAZOGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				SetVariableType(wbp.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			if (this.FoundGridWithGridConfiguration())
			{
				variable = new Variable(varsPart);
				SetVariableType(wbp.Model, "SELDAZOGridConfiguration", variable);
				yield return new FormVariable(variable, "GridConfiguration");
			}

			// Semantic date range filters get both the server date (DATE) and the server timestamp
			// (DATETIME) as variables.
			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// Wizard steps always get the WizardData text and the StepCompleted flag. The other
			// wizard variables depend on the main wizard SDT and on each grid.
			if (this.IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				// WizardMainSDT is yielded only when GetMainWizardSDT returns a definition.
				var sdtDefinition = this.GetMainWizardSDT();
				if (sdtDefinition != null)
				{
					variable = new Variable(varsPart);
					SetSDTVariableType(variable, sdtDefinition);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections. Only collectionFields is used below,
				// to decide whether each grid needs selection initialization.
				BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
				BaseCollection<string> collectionFields = new BaseCollection<string>();
				this.GetWizardSDTFields(wizardSDTFields, collectionFields);

				// The flag records whether any grid qualified, so that the shared Boolean and
				// index variables are yielded once after the loop. For example, with two
				// qualifying grids the method yields two item variables, then one
				// WizardItemInCollection and one WizardItemIndex.
				bool selectionInitialization = false;
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					if (this.ShouldGenerateSelectionInitialization(grid, collectionFields))
					{
						selectionInitialization = true;
						// The item name is derived from the grid's name, giving one item variable
						// per qualifying grid. Its type is the SDT level found for that grid name
						// within the main wizard SDT.
						string itemName = this.GetWizardSDTItemInternalName(grid.Name);
						variable = new Variable(varsPart);
						SetSDTLevelVariableType(variable, sdtDefinition, this.GetSDTLevelDefinition(sdtDefinition, grid.Name));
						yield return new FormVariable(variable, itemName);
					}
				}

				if (selectionInitialization)
				{
					variable = new Variable(varsPart);
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			// Whether a pop-over is needed is decided by Utils.PopOverIsNeeded for this node. It
			// adds the pop-over collection, its item and a URL variable.
			if (Utils.PopOverIsNeeded(this))
			{
				variable = new Variable(varsPart);
				SetVariableType(wbp.Model, "SELDAZOPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				SetVariableType(wbp.Model, "SELDAZOPopOver.SELDAZOPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// PopOverSelectedUrl is based on the GeneXus.Url domain instead of having a type
				// set. The domain is looked up in the node's knowledge-base model.
				variable.DomainBasedOn = Jalnora.Genexus.Common.Objects.Domain.Get(this.GetKBObject().Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// The activity log variables are added when the form's setting is Base, or when at
			// least one action node uses the activity log even though the form does not.
			if (this.ActivityLogValue == ActivityLogValue.Base || this.GetActionNodes().Any(action => action.UseActivityLog))
			{
				// Each definition from ActivityLog.Variables supplies both the type name and the
				// internal name of the variable it produces.
				foreach (VariableDefinition var in ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					SetVariableType(wbp.Model, var.TypeName, variable);
					yield return new FormVariable(variable, var.Name);
				}
			}

			// The options check depends on the model, the master page property and the options web
			// panel property of the node's object.
			if (DesignSystemManagement.NeedsOptionsCode(this.GetKBObject().Model, MasterPageProperty.GetValue(this.GetKBObject()), OptionsWebPanelProperty.GetValue(this.GetKBObject())))
			{
				foreach (VariableDefinition var in DesignSystemManagement.DefineOptionsCodeVariables())
				{
					variable = new Variable(varsPart);
					// UpdateOptionsVariable configures these variables from their definitions
					// instead of SetVariableType. Their names come from
					// DefineOptionsCodeVariables.
					UpdateOptionsVariable(var, variable);
					yield return new FormVariable(variable, var.Name);
				}
			}
		}
	}
}

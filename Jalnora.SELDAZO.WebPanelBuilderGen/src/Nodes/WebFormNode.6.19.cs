/*
 * Lazily builds the extra form variables a generated web panel needs beyond those the user
 * declared, deciding which ones to emit by querying this designer node's tree: its grids, wizard
 * context, popovers, conditional confirms, contextual help, activity log and design-system
 * settings. Each variable is created on the supplied VariablesPart and typed by SDT name, external
 * type, primitive type or domain. It is then yielded paired with an internal name, and the fixed
 * names used here each appear as the first argument of a VariableDef attribute on the class. The
 * class attributes also declare the controls and methods the node contributes, alongside these
 * variables.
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
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The fixed internal names that AddExtraVariablesForGrid yields, such as "Window",
	// "GridStateKey" or "PopOverSelectedUrl", are the first arguments of these VariableDef
	// entries. Wizard item variables and activity-log or design-system definitions take their
	// names at run time instead.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
	[VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
	[VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]
	//Declaration of variables used in DataProvider
	[VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
	//Declaration of variables used in PopOver WebComponent
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]
	//Declaration of variables used in ConfirmDialog
	[ControlDef("ConditionalConfirmDialog", ControlType.Web, ControlVisibilityType.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Web, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Web, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
	//Declaration of variables used in GeneXus Activity LOG
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	//Declaration of controls used in Modal User control
	[ControlDef("ModalWindow", ControlType.Web, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
	[ControlDef("ModalWebComponent", ControlType.Web, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
	[ControlDef("PopOverUserControlName", ControlType.Web, ControlVisibilityType.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType.Web, ControlVisibilityType.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType.Web, ControlVisibilityType.Public, "PopOver_WC", true)]
	[VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Web, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	//Add Methods
	[MethodDef("PopOverActivateComponent", MethodType.Web, MethodVisibilityType.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType.Web, MethodVisibilityType.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmDialogOK", MethodType.Web, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Web, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Web, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Web, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Web, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Web, MethodVisibilityType.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmYes", MethodType.Web, MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType.Web, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType.Web, MethodVisibilityType.Private, "Start", false)]
	[MethodDef("Refresh", MethodType.Web, MethodVisibilityType.Private, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType.User, MethodVisibilityType.External, "'U_WizardConfirm'", true)]
	[MethodDef("OpenPage", MethodType.User, MethodVisibilityType.External, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType.User, MethodVisibilityType.External, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType.User, MethodVisibilityType.External, "'U_StartPage'", false)]
	//End Methods

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Iterator method, so nothing runs until the caller enumerates it, and each condition
		// below is evaluated only when enumeration reaches it. The node tree's state at
		// enumeration time therefore decides the result. Every yielded FormVariable wraps a
		// freshly constructed Variable, and variables come out in the order of the blocks below.
		// Expects varsPart to belong to a WebPanel, because webPanel.Model is read without a null
		// check.
		private IEnumerable<FormVariable> AddExtraVariablesForGrid(VariablesPart varsPart)
		{
			// The "as" cast yields null for any other object kind, and the first webPanel.Model
			// access then throws a NullReferenceException.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			// Window, Message, TrnContext, TrnContextAtt and HttpRequest are yielded
			// unconditionally on every enumeration, whatever the form contains.
			Variable variable = new Variable(varsPart);
			SetVariableSDT(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message is typed as an external type named by namespace "GeneXus.Common.Messages"
			// and type "Message", resolved against Part.Model, not through an SDT lookup.
			SetVariableExternalType(variable, Part.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			SetVariableSDT(webPanel.Model, "SELDAZOTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			// The dotted name selects the item level of the SELDAZOTrnContext SDT rather than the
			// whole SDT. The later "X.Y" type names work the same way.
			SetVariableSDT(webPanel.Model, "SELDAZOTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// Contextual-help list variables are emitted only for the Abstract web form generator.
			// Even then they need at least one Variable or SDTVariable node carrying a non-empty
			// ContextualHelpValue attribute.
			if (WebFormGenerator == WebFormGenerators.Abstract)
			{
				// The format expands to the XPath //Variable[@ContextualHelpValue!=""], which
				// matches Variable nodes at any depth whose ContextualHelpValue attribute is not
				// empty.
				IEnumerable<BaseDesignerNode> helpVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IEnumerable<BaseDesignerNode> helpSDTVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// Any() only needs one match across both queries, so the de-duplication done by
				// Union has no effect on the outcome.
				if (helpVariables.Union(helpSDTVariables).Any())
				{
					variable = new Variable(varsPart);
					SetVariableSDT(webPanel.Model, "SELDAZOControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					SetVariableSDT(webPanel.Model, "SELDAZOControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			SetVariableSDT(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// SelectGrids() is queried again for each feature check, and Any stops at the first
			// grid that matches. With three grids using grid state, the GridStateKey, GridState
			// and GridStateFilterValue trio is still emitted once and shared.
			if (SelectGrids().Any(UsesGridState))
			{
				// GridStateKey is a plain VARCHAR. The other two variables in this block take
				// their types from the SELDAZOGridState SDT and its FilterValue level.
				variable = InitializeVariable(new Variable(varsPart));
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = InitializeVariable(new Variable(varsPart));
				SetVariableSDT(webPanel.Model, "SELDAZOGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = InitializeVariable(new Variable(varsPart));
				SetVariableSDT(webPanel.Model, "SELDAZOGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// A single numeric MultiRowCurrentIndex is shared by every multi-row grid on the form.
			if (SelectGrids().Any(IsMultiRowGrid))
			{
				variable = InitializeVariable(new Variable(varsPart));
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// The filter-values SDT and its item level are emitted together, both with an empty
			// Description, when any grid has filter values.
			if (SelectGrids().Any(HasFilterValues))
			{
				variable = InitializeVariable(new Variable(varsPart));
				variable.Description = string.Empty;
				SetVariableSDT(webPanel.Model, "SELDAZOFilterValuesSDT", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDT");

				variable = InitializeVariable(new Variable(varsPart));
				variable.Description = string.Empty;
				SetVariableSDT(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDTItem");

				// Nested inside the filter-values block, so MultipleFilterItem appears only when
				// some grid has filter values as well. If grids have multiple-value filters but
				// HasFilterValues is false for every grid, this variable is not produced.
				if (SelectGrids().Any(HasMultipleValueFilters))
				{
					variable = InitializeVariable(new Variable(varsPart));
					SetVariableSDT(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			// The saved-grid-view type name is passed exactly as written, comma-qualified part
			// included, for SetVariableSDT to resolve.
			if (SelectGrids().Any(UsesSavedGridViews))
			{
				variable = InitializeVariable(new Variable(varsPart));
				SetVariableSDT(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			// ActivityList and its item are emitted on every call, independently of the
			// conditional activity-log definitions added near the end.
			variable = InitializeVariable(new Variable(varsPart));
			SetVariableSDT(webPanel.Model, "SELDAZOActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = InitializeVariable(new Variable(varsPart));
			SetVariableSDT(webPanel.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// Three conditional-confirm variables come together: the message text, a Boolean flag
			// and a character sub-identifier.
			if (HasConditionalConfirm())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "ConfirmMessage");

				variable = InitializeVariable(new Variable(varsPart));
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "ConfirmationRequired");

				variable = InitializeVariable(new Variable(varsPart));
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "ConfirmationSubId");
			}

			// The XPath "//MultipleSelection" searches the whole node tree. A single
			// MultipleSelection node anywhere is enough to add the Boolean InCollection.
			if (SelectSingleNode("//MultipleSelection") != null)
			{
				variable = InitializeVariable(new Variable(varsPart));
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// Runtime column selection needs both the SELDAZOGridColumns collection and its item
			// level, so the two are always emitted as a pair.
			if (FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "SELDAZOGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			if (FoundGridWithGridConfiguration())
			{
				variable = InitializeVariable(new Variable(varsPart));
				SetVariableSDT(webPanel.Model, "SELDAZOGridConfiguration", variable);
				yield return new FormVariable(variable, "GridConfiguration");
			}

			// Semantic date-range filters get both a DATE and a DATETIME variable. They are named
			// ServerDateVariable and ServerNowVariable.
			if (IncludesSemanticDateRangeFilter())
			{
				variable = InitializeVariable(new Variable(varsPart));
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = InitializeVariable(new Variable(varsPart));
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// The wizard block always adds WizardData and StepCompleted. Other variables depend on
			// the main wizard SDT and on which grids need selection initialization.
			if (IsInsideWizard())
			{
				variable = InitializeVariable(new Variable(varsPart));
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = InitializeVariable(new Variable(varsPart));
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				// WizardMainSDT is emitted only when GetMainWizardSDT finds a type. It is then
				// typed directly from that object through SetVariableType.
				var mainWizardSDT = GetMainWizardSDT();
				if (mainWizardSDT != null)
				{
					variable = InitializeVariable(new Variable(varsPart));
					SetVariableType(variable, mainWizardSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections. Only selectedFields is consulted
				// afterwards, as the per-grid test in the loop below.
				BaseCollection<string> wizardFields = new BaseCollection<string>();
				BaseCollection<string> selectedFields = new BaseCollection<string>();
				GetWizardSDTFields(wizardFields, selectedFields);
				bool generatesSelection = false;
				// One item variable is yielded per qualifying grid. It is named by
				// GetWizardSDTItemInternalName from the grid's internal name and typed as the main
				// SDT level found for that grid. Two qualifying grids give two item variables
				// here.
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (!ShouldGenerateSelectionInitialization(grid, selectedFields))
					{
						continue;
					}
					generatesSelection = true;
					string itemName = GetWizardSDTItemInternalName(grid.InternalName);
					variable = InitializeVariable(new Variable(varsPart));
					SetVariableSDTLevel(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.InternalName));
					yield return new FormVariable(variable, itemName);
				}

				// The WizardItemInCollection and WizardItemIndex helpers are emitted once, and
				// only if the loop produced at least one item variable. They are shared by all
				// such grids.
				if (generatesSelection)
				{
					variable = InitializeVariable(new Variable(varsPart));
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = InitializeVariable(new Variable(varsPart));
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			// PopOver support adds the SELDAZOPopOver collection and its item level, plus a URL
			// variable. The URL variable is based on the GeneXus.Url domain instead of a primitive
			// type.
			if (HasPopOver())
			{
				variable = InitializeVariable(new Variable(varsPart));
				SetVariableSDT(webPanel.Model, "SELDAZOPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = InitializeVariable(new Variable(varsPart));
				SetVariableSDT(webPanel.Model, "SELDAZOPopOver.SELDAZOPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = InitializeVariable(new Variable(varsPart));
				variable.DomainBasedOn = Domain.Get(Part.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// Activity-log variables are added when the node's ActivityLogValue is Optional, or
			// when any action node uses the activity log. One variable is yielded for each
			// definition from ActivityLog.Variables(), with the SDT type and internal name both
			// taken from that definition.
			if (ActivityLogValue == ActivityLogValue.Optional || GetActionNodes().Any(UsesActivityLog))
			{
				foreach (LanviRa.Utils.VariableDefinition definition in ActivityLog.Variables())
				{
					variable = InitializeVariable(new Variable(varsPart));
					SetVariableSDT(webPanel.Model, definition.TypeName, variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}

			// The design-system check takes the model plus the object and web panel reference
			// properties read from the part's KBObject. When it passes, each option definition is
			// applied with ApplyVariableDefinition rather than SetVariableSDT.
			if (UsesDesignSystemOptions(Part.Model, ObjectReferenceProperty.GetValue(Part.KBObject), WebPanelReferenceProperty.GetValue(Part.KBObject)))
			{
				foreach (LanviRa.Utils.VariableDefinition definition in DesignSystemManagement.DefineOptionsCodeVariables())
				{
					variable = InitializeVariable(new Variable(varsPart));
					ApplyVariableDefinition(definition, variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}
		}
	}
}

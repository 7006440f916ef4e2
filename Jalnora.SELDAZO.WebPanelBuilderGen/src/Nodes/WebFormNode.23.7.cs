/*
 * Lazily builds the generated variables a web form needs, yielding each as a FormVariable that
 * pairs a typed Variable of the given VariablesPart with a name key. Window, Message, TrnContext,
 * TrnContextAtt, HttpRequest, ActivityList and ActivityListItem are always yielded. The rest
 * depend on queries over the node tree: grid features, conditional confirms, multiple selection,
 * semantic date ranges, being inside a wizard, pop-overs and activity logging. Every fixed key it
 * yields is also declared in one of the VariableDef attributes on the class, so adding a variable
 * here usually means adding a matching attribute.
 */
using System;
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
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node as "WebForm" and declares the controls, methods and variables it works
	// with. Each is keyed by a name and maps to a target such as an event, a control or a
	// generated variable name; for example, the key "K2BFilterValuesSDT" maps to a name pattern
	// that contains {InternalName}.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

  [ControlDef("PopOverUserControlName", ControlType_Enum.PropertyBinding, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
  [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.PropertyBinding, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
  [ControlDef("ContextHelpUserControl", ControlType_Enum.PropertyBinding, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
  [ControlDef("PopOverSection", ControlType_Enum.PropertyBinding, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Visible, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserCode, MethodVisibilityType_Enum.UserCode, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateInstance, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PrivateInstance, "WizardData", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.PropertyBinding, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.PropertyBinding, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateInstance, "WizardMainSDT", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.PropertyBinding, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PrivateInstance, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Instance, "InCollection", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.PrivateInstance, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Instance, "GridState", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateInstance, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateInstance, "GridStateKey", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateInstance, "TrnContextAtt", false)]
    [ControlDef("ModalWebComponent", ControlType_Enum.PropertyBinding, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.PropertyBinding, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
  [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateInstance, "ServerNowVariable", true)]
  [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateInstance, "GridStateFilterValue", true)]
  [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateInstance, "ServerDateVariable", true)]
  [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Instance, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PrivateInstance, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateInstance, "LineSeparatorControlsListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateInstance, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Instance, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateInstance, "ConfirmMessage", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PrivateInstance, "ModalWindowOrigin", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Instance, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Instance, "ActivityListItem", true)]

	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Instance, "ControlsList", true)]
  [MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.UserCode, "'U_OpenPage'", false)]
  [MethodDef("StartPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.UserCode, "'U_StartPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PrivateInstance, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PrivateInstance, "ModalEventProgramName", true)]

	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "Start", false)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateInstance, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PrivateInstance, "GridConfiguration", true)]

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateInstance, "CurrentColumn", true)]

	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PrivateInstance, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PrivateInstance, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateInstance, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateInstance, "AttributeName", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PrivateInstance, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateInstance, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateInstance, "MultipleFilterItem_{InternalName}", true)]
  [VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateInstance, "ColumnTitle", true)]
  [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateInstance, "GridColumnSelectedByDefault", true)]
  [VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateInstance, "GridColumn", true)]
  [MethodDef("ConfirmDialogCancel", MethodType_Enum.Standard, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
  [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PrivateInstance, "PopOverControls", true)]
	[VariableDef("Session")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Instance, "LineSeparatorControlsList", true)]
  [MethodDef("RefreshPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.UserCode, "'U_RefreshPage'", false)]
  [MethodDef("ConfirmDialogOK", MethodType_Enum.Standard, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("ActivityLogProperties")]
  [VariableDef("SavedGridView", VariableVisibilityType_Enum.PrivateInstance, "SavedGridView", true)]
  [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateInstance, "WizardItemIndex", true)]
	[VariableDef("OutFile")]
	[VariableDef("Guid")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateInstance, "WizardItemInCollection", true)]

  [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateInstance, "ControlsListItem", true)]
	[VariableDef("ActivityLogProperty")]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{
		// Because this is an iterator, no condition is tested until the caller enumerates that
		// far, and the queries run again on every enumeration. SelectGrids() is called afresh for
		// each grid test instead of being cached. Variables are yielded in code order, and grouped
		// variables such as GridStateKey, GridState and GridStateFilterValue are always yielded
		// together.
		public IEnumerable<FormVariable> DynamicVariables(VariablesPart varsPart)
		{
			// The model used for type lookups comes from this cast of the part's owning object to
			// a WebPanel.
			WebPanel wp = varsPart.KBObject as WebPanel;

			// Each variable gets a new Variable on the same part before it is typed, so no yielded
			// instance is shared or retyped later.
			Variable variable = new Variable(varsPart);
			VariableHelper.SetVariableType(wp.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message is typed from the model of this node's KBObject, using the qualified SDT
			// "GeneXus.Common.Messages" and its "Message" type, rather than through a plain type
			// name as the others are.
			VariableHelper.SetSDTType(variable, KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			VariableHelper.SetVariableType(wp.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			VariableHelper.SetVariableType(wp.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// The contextual help list and its item are considered only when the HTML form
			// generator is selected; for any other generator they are never yielded.
			if (WebFormGenerator == WebFormGenerators_Enum.HTML)
			{
				// The format call produces the query //Variable[@ContextualHelpValue!=""], which
				// matches any descendant Variable node whose ContextualHelpValue is not empty. The
				// next line does the same for SDTVariable nodes.
				IEnumerable<BaseDesignerNode> helpVariables = SelectElements(String.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IEnumerable<BaseDesignerNode> helpSDTVariables = SelectElements(String.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// Union removes duplicate nodes and Any stops at the first match, so only the
				// existence of one help value matters. The list and item variables are yielded
				// once, whether one control or many have help text.
				if (helpVariables.Union(helpSDTVariables).Any())
				{
					variable = new Variable(varsPart);
					VariableHelper.SetVariableType(wp.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					VariableHelper.SetVariableType(wp.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			// HttpRequest is yielded after the optional help variables and before any
			// grid-dependent ones.
			variable = new Variable(varsPart);
			VariableHelper.SetVariableType(wp.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// SavesGridState is used as a predicate over the grids, so one grid that saves its
			// state is enough to emit all three grid state variables.
			if (SelectGrids().Any(SavesGridState))
			{
				variable = new Variable(varsPart);
				// GridStateKey gets a plain VARCHAR type and no SDT type, unlike GridState and
				// GridStateFilterValue.
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				VariableHelper.SetVariableType(wp.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				VariableHelper.SetVariableType(wp.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// MultiRowCurrentIndex is a single NUMERIC variable shared by the whole form. It is
			// emitted once when at least one grid has multi-row selection.
			if (SelectGrids().Any(HasMultiRowSelection))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// The filter values collection and its item are yielded together when any grid has
			// filter values.
			if (SelectGrids().Any(HasFilterValues))
			{
				variable = new Variable(varsPart);
				VariableHelper.SetVariableType(wp.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = new Variable(varsPart);
				VariableHelper.SetVariableType(wp.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				// This test is nested, so MultipleFilterItem appears only when some grid has
				// filter values and some grid has multiple-value filters. If a grid passed only
				// HasMultipleValueFilters while no grid passed HasFilterValues, nothing from this
				// block would be yielded.
				if (SelectGrids().Any(HasMultipleValueFilters))
				{
					variable = new Variable(varsPart);
					VariableHelper.SetVariableType(wp.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			if (SelectGrids().Any(HasSavedGridViews))
			{
				variable = new Variable(varsPart);
				// This type name carries an extra qualifier after a comma, ",
				// LanviRa.IntegrationProcedures". It is passed to SetVariableType exactly as
				// written.
				VariableHelper.SetVariableType(wp.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			// The activity list and its item are yielded unconditionally, whatever the grids or
			// actions contain.
			variable = new Variable(varsPart);
			VariableHelper.SetVariableType(wp.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			VariableHelper.SetVariableType(wp.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// The three confirmation variables are yielded together only when
			// HasConditionalConfirm reports true. ConfirmMessage and ConfirmationSubId are
			// CHARACTER, and ConfirmationRequired is Boolean.
			if (HasConditionalConfirm())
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

			// Any MultipleSelection node anywhere under this node is enough to add the Boolean
			// InCollection.
			if (SelectSingleElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// The runtime-selectable column collection and its item are yielded as a pair.
			if (FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariableHelper.SetVariableType(wp.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				VariableHelper.SetVariableType(wp.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// GridConfiguration is a single variable with no item companion.
			if (FoundGridWithGridConfiguration())
			{
				variable = new Variable(varsPart);
				VariableHelper.SetVariableType(wp.Model, "K2BGridConfiguration", variable);
				yield return new FormVariable(variable, "GridConfiguration");
			}

			// A semantic date range filter needs both the server date (DATE) and the server
			// timestamp (DATETIME), so both are yielded together.
			if (IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// Wizard-only variables: WizardData is CHARACTER and StepCompleted is Boolean. Both
			// are yielded before any SDT-based wizard variable.
			if (IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				// When no main wizard SDT is found, WizardMainSDT is skipped, and the rest of the
				// wizard block still runs.
				SDT wizardSDT = GetMainWizardSDT();
				if (wizardSDT != null)
				{
					variable = new Variable(varsPart);
					VariableHelper.SetSDTType(variable, wizardSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills these two collections, which are passed in empty. Only
				// selectionFields is consulted below.
				BaseCollection<string> wizardFields = new BaseCollection<string>();
				BaseCollection<string> selectionFields = new BaseCollection<string>();
				GetWizardSDTFields(wizardFields, selectionFields);

				// This flag records whether at least one grid produced a selection variable. It
				// lets the two shared helper variables be emitted once, after the loop, rather
				// than once per grid.
				bool hasSelection = false;
				// Each grid is tested on its own, so a wizard with three qualifying grids yields
				// three item variables here.
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (ShouldGenerateSelectionInitialization(grid, selectionFields))
					{
						hasSelection = true;
						// The variable name comes from the grid's internal name and is not a fixed
						// key. It therefore has no matching VariableDef attribute on the class.
						string gridInternalName = GetWizardSDTItemInternalName(grid.InternalName);
						variable = new Variable(varsPart);
						// Each grid's variable is typed as the level of the wizard SDT that
						// GetSDTLevelDefinition finds for that grid's internal name, not as the
						// whole SDT.
						VariableHelper.SetSDTType(variable, wizardSDT, GetSDTLevelDefinition(wizardSDT, grid.InternalName));
						yield return new FormVariable(variable, gridInternalName);
					}
				}

				// WizardItemInCollection (Boolean) and WizardItemIndex (NUMERIC) are shared by all
				// grid selection variables. They are yielded only after the loop has emitted every
				// per-grid variable.
				if (hasSelection)
				{
					variable = new Variable(varsPart);
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			// PopOverHelper decides from this node whether the pop-over collection, its item and
			// the selected URL are needed. All three are yielded together.
			if (PopOverHelper.HasPopOver(this))
			{
				variable = new Variable(varsPart);
				VariableHelper.SetVariableType(wp.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				VariableHelper.SetVariableType(wp.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// PopOverSelectedUrl gets no explicit type. It is based on the GeneXus Url domain
				// looked up in this node's model.
				variable.DomainBasedOn = Domain.Get(KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// The || short-circuits, so GetActionNodes is not queried when the node's own
			// ActivityLogValue is Yes. Otherwise one action node that logs activity is enough.
			if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes || GetActionNodes().Any(LogsActivity))
			{
				// One variable is yielded for each definition returned by ActivityLog.Variables,
				// with the definition's Type and Name used directly. The count and names therefore
				// come from that helper rather than from this method.
				foreach (VariableDefinition definition in LanviRa.Utils.ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					VariableHelper.SetVariableType(wp.Model, definition.Type, variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}
		}
  }
}

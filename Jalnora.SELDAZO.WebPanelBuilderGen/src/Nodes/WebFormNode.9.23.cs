/*
 * Supplies the variables a generated web panel needs, based on which features its designer tree
 * uses. The attributes on WebFormNode list the method, control and variable names the node can
 * produce. GetVariables is a lazy iterator: nothing runs until a caller enumerates it, and every
 * enumeration repeats the tree queries. Each result is a new Variable on the passed part, with a
 * data type, an SDT type or a domain set, wrapped in a FormVariable under a key. Four variables
 * plus HttpRequest and the two activity-list variables are always produced; each other group is
 * added only when its feature check on the node tree passes.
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
using LanviRa.Utils;
using LanviRa.Resources;
using Variable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each key given to FormVariable in GetVariables matches the first argument of one of the
	// VariableDef attributes below. The third argument can differ from the key:
	// ContextualHelpControlsList maps to "ControlsList", and StepCompleted maps to
	// "WizardStepCompleted". Names holding {InternalName} are templates, not literal variable
	// names.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateAndManual, "Start")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateAndManual, "Refresh")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateAndManual, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateAndManual, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicAndManual, "'U_RefreshPage'")]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicAndManual, "'U_OpenPage'")]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicAndManual, "'U_StartPage'")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicAndManual, "'U_WizardConfirm'", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "PopOver_WC", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.DistributedAppControl, ControlVisibilityType_Enum.IncludeAlways, "PopOver_Section", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.DoNotShowAlways, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.DoNotShowAlways, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.DoNotShowAlways, "TrnContext", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Always, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Always, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.DoNotShowAlways, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.DoNotShowAlways, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.DoNotShowAlways, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.DoNotShowAlways, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.DoNotShowAlways, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Always, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Always, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Always, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DoNotShowAlways, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DoNotShowAlways, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Always, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.DoNotShowAlways, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.DoNotShowAlways, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Always, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Always, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.DoNotShowAlways, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.DoNotShowAlways, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.DoNotShowAlways, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.DoNotShowAlways, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.DoNotShowAlways, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.DoNotShowAlways, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.DoNotShowAlways, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.DoNotShowAlways, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.DoNotShowAlways, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.DoNotShowAlways, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.DoNotShowAlways, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.DoNotShowAlways, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.DoNotShowAlways, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.DoNotShowAlways, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.DoNotShowAlways, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.DoNotShowAlways, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.DoNotShowAlways, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.DoNotShowAlways, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.DoNotShowAlways, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.DoNotShowAlways, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Yields the variables in a fixed order, starting with the ones added unconditionally. The
		// feature groups follow, each behind its own check on the node tree. Because this is an
		// iterator, a caller that stops early never runs the later checks.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// varsPart must belong to a WebPanel. Otherwise the as-cast returns null, and the
			// first webPanel.Model access throws when the sequence is first enumerated.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			// Every yield gets a freshly constructed Variable, because the caller keeps each
			// yielded object. Reusing one instance would make every FormVariable share the same
			// type settings.
			Variable variable = new Variable(varsPart);
			VariableTypeHelper.AssignLanviRaType(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message uses an external type from the GeneXus.Common.Messages module, not a LanviRa
			// type. It reads the model from this.KBObject rather than from webPanel.
			VariableTypeHelper.AssignExternalType(variable, this.KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// Contextual help variables are produced only for the Standard generator. For other
			// generator values the XPath queries below are skipped entirely.
			if (this.WebFormGenerator == WebFormGenerators_Enum.Standard)
			{
				// The format builds //Variable[@ContextualHelpValue!=""], which matches any
				// Variable element below this node whose ContextualHelpValue attribute is not
				// empty. The next line builds the same query for SDTVariable elements.
				IBaseCollection<BaseDesignerNode> contextHelpVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> contextHelpSDTVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// The two counts are added together, so one matching node of either kind is
				// enough. For example, 0 Variables plus 2 SDTVariables gives 2 > 0, and both the
				// list and list-item variables are yielded.
				if (contextHelpVariables.Count + contextHelpSDTVariables.Count > 0)
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			VariableTypeHelper.AssignLanviRaType(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// SelectGrids() is called again for each feature check, and each Any stops at the
			// first matching grid. The three grid-state variables come as a group whenever at
			// least one grid needs grid state.
			if (this.SelectGrids().Any(grid => grid.HasToCallGridState))
			{
				variable = new Variable(varsPart);
				// GridStateKey is a plain VARCHAR, unlike the other grid-state variables which
				// take LanviRa types.
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// MultiRowCurrentIndex is a bare NUMERIC variable, with no LanviRa type assigned.
			if (this.SelectGrids().Any(grid => grid.HasRuntimeSelection))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// The filter-summary SDT and its item type are added when any grid shows a filter
			// summary.
			if (this.SelectGrids().Any(grid => grid.HasFilterSummary))
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = new Variable(varsPart);
				VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				// This check scans all grids again and does not reuse the grid found by the outer
				// check. For example, if grid A has a filter summary and grid B has a
				// multiple-values filter without a summary, MultipleFilterItem is still yielded.
				// It is never yielded when no grid has a filter summary.
				if (this.SelectGrids().Any(grid => grid.HasMultipleValuesFilter))
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			// Only grids with saved grid views cause SavedGridView to be declared.
			if (this.SelectGrids().Any(grid => grid.HasSavedGridViews))
			{
				variable = new Variable(varsPart);
				// This type name includes a module qualifier after the comma, unlike the other
				// LanviRa types passed here.
				VariableTypeHelper.AssignLanviRaType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			// The activity list and its item variable are added for every form, whatever features
			// it has.
			variable = new Variable(varsPart);
			VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// The three conditional-confirm variables come together. ConfirmMessage and
			// ConfirmationSubId are CHARACTER, and ConfirmationRequired is Boolean.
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

			// The // prefix searches the whole subtree. A MultipleSelection element nested at any
			// depth adds InCollection.
			if (this.SelectSingleElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// This check calls FoundGridWithRuntimeSelection rather than the per-grid
			// HasRuntimeSelection used for MultiRowCurrentIndex. The two conditions are evaluated
			// independently.
			if (this.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// A semantic date range filter needs the server's date and date-time. They are
			// declared as plain DATE and DATETIME variables.
			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// Every step inside a wizard gets WizardData (CHARACTER) and StepCompleted (Boolean).
			// The remaining wizard variables depend on the main wizard SDT and on the grids.
			if (this.IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				variable = new Variable(varsPart);
				// GetMainWizardSDT can return null. In that case WizardMainSDT is simply not
				// yielded, and the grid loop below still runs.
				QualifiedName wizardMainSDT = this.GetMainWizardSDT();
				if (wizardMainSDT != null)
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.AssignSDTType(variable, wizardMainSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections. Only datatypesListed is read
				// afterwards, as input to ShouldGenerateSelectionInitialization for each grid.
				BaseCollection<string> wizardFields = new BaseCollection<string>();
				BaseCollection<string> datatypesListed = new BaseCollection<string>();
				this.GetWizardSDTFields(wizardFields, datatypesListed);

				// This flag records whether any grid qualified. That way WizardItemInCollection
				// and WizardItemIndex are yielded once, after all the per-grid item variables,
				// rather than once per grid.
				bool hasSelectionInitialization = false;
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					if (!this.ShouldGenerateSelectionInitialization(grid, datatypesListed))
						continue;

					hasSelectionInitialization = true;
					// Each qualifying grid gets its own item variable. Its name comes from
					// GetWizardSDTItemInternalName applied to the grid's internal name, and its
					// type is the matching level of the main wizard SDT. For example, with three
					// grids of which two qualify, this yields two item variables followed by the
					// two shared helpers.
					string wizardItemInternalName = this.GetWizardSDTItemInternalName(grid.InternalName);
					variable = new Variable(varsPart);
					VariableTypeHelper.AssignSDTLevelType(variable, wizardMainSDT, this.GetSDTLevelDefinition(wizardMainSDT, grid.InternalName));
					yield return new FormVariable(variable, wizardItemInternalName);
				}

				// If no grid qualified, neither WizardItemInCollection nor WizardItemIndex is
				// declared.
				if (hasSelectionInitialization)
				{
					variable = new Variable(varsPart);
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			// The pop-over support adds its controls SDT, that SDT's item type, and a URL holder.
			if (this.IncludesPopOver())
			{
				variable = new Variable(varsPart);
				VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				VariableTypeHelper.AssignLanviRaType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// PopOverSelectedUrl gets no data type of its own. It is based on the GeneXus Url
				// domain, looked up in the object's model by qualified name.
				variable.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// Activity logging is needed when the form enables it or any action node logs
			// activity. The || short-circuits, so the action nodes are not scanned when the
			// form-level value is already Enabled.
			if (this.ActivityLogValue == ActivityLogValue.Enabled || this.GetActionNodes().Any(action => action.LogActivity))
			{
				// Each definition from ActivityLog.Variables() becomes one variable. Its Name is
				// the key, and its DataType is passed as the LanviRa type name, the same way the
				// fixed types above are resolved.
				foreach (VariableDefinition definition in ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					VariableTypeHelper.AssignLanviRaType(webPanel.Model, definition.DataType, variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}
		}
	}
}

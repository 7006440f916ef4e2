/*
 * Builds, on demand, the variables a generated web panel needs, based on what the designer tree
 * under this root node contains. GetDynamicVariables is an iterator that yields one FormVariable
 * per needed variable: a freshly created Variable bound to the panel's VariablesPart, paired with
 * an internal name. Some variables are yielded unconditionally (window, messages, transaction
 * context, HTTP request, activity list). The rest depend on grid flags, conditional confirmation,
 * multiple selection, runtime column selection, semantic date range filters, wizard membership,
 * pop-overs and activity logging. Because the method is lazy, none of these checks run until a
 * caller enumerates the result, and they run again on every enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef below is the internal name that GetDynamicVariables
	// passes as the second argument of FormVariable, so a variable yielded there must have a
	// matching entry here. The third argument can differ from that key:
	// "ContextualHelpControlsList" pairs with "ControlsList", and some values carry an
	// "{InternalName}" placeholder such as "MultipleFilterItem_{InternalName}". MethodDef and
	// ControlDef entries follow the same key-then-name layout for events and controls.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
		CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overwrite, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overwrite, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overwrite, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overwrite, "PopOver_UC.ClearComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "PopOver_WC", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region IDynamicVariablesGenerator

		// Each variable is created with new Variable(varsPart), typed either through an SDT name,
		// a plain eDBType or a domain, and then yielded together with its internal name. Deferred
		// execution means the grid and node queries reflect the tree at the moment of enumeration,
		// not at the moment of the call.
		public IEnumerable<FormVariable> GetDynamicVariables(VariablesPart varsPart)
		{
			// The `as` cast yields null if the part's object is not a WebPanel. Its Model is then
			// used for every SDT lookup except Message, which reads this.KBObject.Model instead.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			Variable variable = new Variable(varsPart);
			SetVariableSDT(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message is typed from an external SDT, found by module "GeneXus.Common.Messages" and
			// type "Message", rather than by a single SDT name like the other variables.
			SetVariableExternalSDT(variable, this.KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			SetVariableSDT(webPanel.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			// A dotted name such as "K2BTrnContext.Attribute" targets a nested item level inside
			// the SDT, so TrnContextAtt holds one attribute entry of the context structure.
			SetVariableSDT(webPanel.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// The contextual help list variables are considered only when the Abstract web form
			// generator is selected. With any other generator they are never yielded, even if help
			// values exist.
			if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// The format call produces the selector //Variable[@ContextualHelpValue!=""],
				// which matches every Variable node in the tree that has a non-empty
				// ContextualHelpValue. The next line does the same for SDTVariable nodes.
				IBaseCollection<BaseDesignerNode> helpVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> helpSDTVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// Both kinds of node count together. For example, one help Variable and zero help
				// SDTVariables give 1 + 0 = 1, so the list and its item variable are emitted.
				if (helpVariables.Count + helpSDTVariables.Count > 0)
				{
					variable = new Variable(varsPart);
					SetVariableSDT(webPanel.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					SetVariableSDT(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			SetVariableSDT(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// Every grid condition below calls SelectGrids again and stops at the first grid that
			// satisfies it. A single grid with SaveGridState set is enough to add all three
			// grid-state variables.
			if (this.SelectGrids().Any(grid => grid.SaveGridState))
			{
				variable = new Variable(varsPart);
				// GridStateKey takes a plain VARCHAR type instead of an SDT, so SetVariableSDT is
				// not called for it.
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			if (this.SelectGrids().Any(grid => grid.HasMultiRowActions))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// Each Any evaluates independently over all grids. The nested multiple-values check
			// can therefore pass on a different grid from the one that has filters: grid A with
			// HasFilters and grid B with HasMultipleValuesFilter still produce MultipleFilterItem.
			if (this.SelectGrids().Any(grid => grid.HasFilters))
			{
				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				// This check is reached only after some grid has filters, so MultipleFilterItem
				// never appears without K2BFilterValuesSDT and its item.
				if (this.SelectGrids().Any(grid => grid.HasMultipleValuesFilter))
				{
					variable = new Variable(varsPart);
					SetVariableSDT(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			if (this.SelectGrids().Any(grid => grid.AllowSavedGridViews))
			{
				variable = new Variable(varsPart);
				// Unlike the other SDT names, this string carries a comma and a second segment
				// after the type name. It is passed to SetVariableSDT exactly as written.
				SetVariableSDT(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			variable = new Variable(varsPart);
			// ActivityList and its item are yielded unconditionally, separately from the activity
			// log variables added near the end.
			SetVariableSDT(webPanel.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			SetVariableSDT(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// Conditional confirmation needs three variables together: the message text, a Boolean
			// flag saying whether confirmation is required, and a character sub-identifier.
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

			// A single MultipleSelection node anywhere under this root is enough to add the
			// InCollection flag.
			if (this.SelectElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// Column selection at runtime adds the column collection and its item type, both taken
			// from the K2BGridColumns SDT.
			if (this.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// Semantic date range filters get both a DATE variable and a DATETIME variable, each
			// holding a server-side value.
			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// Wizard steps always get WizardData and StepCompleted. The remaining wizard variables
			// depend on the main wizard SDT and on the grids.
			if (this.IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				var mainSDT = this.GetMainWizardSDT();
				// The null check guards only the WizardMainSDT variable; the grid loop below still
				// runs when mainSDT is null.
				if (mainSDT != null)
				{
					variable = new Variable(varsPart);
					SetVariableBasedOnSDT(variable, mainSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				BaseCollection<string> wizardFields = new BaseCollection<string>();
				BaseCollection<string> sdtFields = new BaseCollection<string>();
				// GetWizardSDTFields fills both collections passed to it. Only sdtFields is read
				// afterwards, by ShouldGenerateSelectionInitialization for each grid.
				this.GetWizardSDTFields(wizardFields, sdtFields);

				// The flag records whether at least one grid produced a per-level item variable.
				// For example, two qualifying grids yield two item variables inside the loop,
				// followed by one shared pair of WizardItemInCollection and WizardItemIndex.
				bool selectionInitialization = false;
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					if (!this.ShouldGenerateSelectionInitialization(grid, sdtFields))
						continue;

					selectionInitialization = true;
					// The item variable's internal name comes from the grid's SDTLevel. Its type
					// is the matching level of the main wizard SDT, looked up through
					// GetSDTLevelDefinition.
					string itemInternalName = this.GetWizardSDTItemInternalName(grid.SDTLevel);
					variable = new Variable(varsPart);
					SetVariableSDTLevel(variable, mainSDT, this.GetSDTLevelDefinition(mainSDT, grid.SDTLevel));
					yield return new FormVariable(variable, itemInternalName);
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

			// Pop-overs need the K2BPopOver collection, its item type and a URL variable for the
			// selected entry.
			if (this.HasPopOver())
			{
				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				SetVariableSDT(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// PopOverSelectedUrl is typed by basing it on the GeneXus Url domain, not through
				// an SDT or an eDBType.
				variable.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// Activity log variables are added when the node's own ActivityLogValue is True, or
			// when at least one action node logs activity, whatever the node-level setting is.
			if (this.ActivityLogValue == ActivityLogValue.True || this.GetActionNodes().Any(action => action.LogsActivity))
			{
				// Each definition from ActivityLog.Variables() provides both the SDT type name
				// passed to SetVariableSDT and the internal name used in the yielded FormVariable.
				foreach (VariableDefinition definition in ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					SetVariableSDT(webPanel.Model, definition.Type, variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}
		}

		#endregion
	}
}

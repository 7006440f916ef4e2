/*
 * Builds the set of variables a web panel form needs, and gives each one a type from an SDT, an
 * external object or a base data type. Each variable is paired with a logical name that matches a
 * VariableDef entry on the class. Window, Message, TrnContext, TrnContextAtt, HttpRequest,
 * ActivityList and ActivityListItem are emitted on every enumeration. Every other group depends on
 * a query over the node tree, such as grids with filters or runtime column selection, conditional
 * confirm, multiple selection, semantic date filters or an enclosing wizard. The method is an
 * iterator, so these queries run and the variables are built only as the caller enumerates, and
 * again on each new enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GxClasses = Artech.Genexus.Common;

using Artech.Architecture.UI.Framework.Services;

using WebPanelT = Artech.Genexus.Common.Objects.WebPanel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region WebForm Node declaration
	// For each VariableDef, the first argument is the logical name that GetVariables passes to
	// FormVariable, and the third is a separate name. The "{InternalName}" placeholder appears
	// only in the third argument, and only on the filter entries.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[VariableDef("Window", VariableVisibilityType_Enum.FormPrivateProperty, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.FormPrivateProperty, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.FormPrivateProperty, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.FormPrivateProperty, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.FormPrivateProperty, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.FormPrivateProperty, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.FormPrivateProperty, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.FormPrivateProperty, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.FormPrivateProperty, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.FormPrivateProperty, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.FormPrivateProperty, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.FormPrivateProperty, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.FormPrivateProperty, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.FormPrivateProperty, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.FormPrivateProperty, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.FormPrivateProperty, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.FormPrivateProperty, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.StandardEvent, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.ExtendableFunction, MethodVisibilityType_Enum.ExternalMethodExtension, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.FormPrivateProperty, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.StandardEvent, "Start", false)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.FormControl, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.FormControl, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.FormControl, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.FormControl, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.FormControl, "Confirm_Hidden_ActionsTable", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.FormMethod, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.FormMethod, "'ConfirmYes'", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.FormControl, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.FormControl, "ContextHelpUserControl", true)]
	[MethodDef("StartPage", MethodType_Enum.ExtendableFunction, MethodVisibilityType_Enum.ExternalMethodExtension, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.ExtendableFunction, MethodVisibilityType_Enum.ExternalMethodExtension, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.FormControl, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.FormControl, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.FormMethod, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.ExtendableFunction, MethodVisibilityType_Enum.ExternalMethodExtension, "'U_WizardConfirm'", true)]
	
	[VariableDef("AttributeName", VariableVisibilityType_Enum.FormPrivateProperty, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.FormPrivateProperty, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.FormPrivateProperty, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.FormPrivateProperty, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.FormPrivateProperty, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.FormPrivateProperty, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.FormPrivateProperty, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.FormPrivateProperty, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.FormPrivateProperty, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.FormPrivateProperty, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Yields FormVariable pairs lazily through yield return, so nothing below runs until the
		// first MoveNext. Stopping the enumeration early leaves the later groups uncreated.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(GxClasses.Parts.VariablesPart varsPart)
		{
			// Alias of this that the wizard loop uses for SelectGrids and
			// ShouldGenerateSelectionInitialization; it refers to the same instance.
			WebFormNode node = this;
			// The "as" cast gives null when the owning KBObject is not a WebPanel, and the first
			// webPanel.Variables access then throws as enumeration starts. A WebPanel owner is
			// therefore a precondition.
			WebPanelT webPanel = varsPart.KBObject as WebPanelT;

			// One local is reused throughout, but every yield is preceded by a fresh new Variable,
			// so each FormVariable holds its own Variable instance.
			GxClasses.Variable var;
			var = new GxClasses.Variable(webPanel.Variables);
			SetVariableSDT(webPanel.Model, "Window", var);
			yield return new FormVariable(var, "Window");

			var = new GxClasses.Variable(webPanel.Variables);
			// Message is typed as an external object resolved through the node's KB model, not as
			// an SDT.
			SetVariableExternalObject(var, node.KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(var, "Message");

			var = new GxClasses.Variable(webPanel.Variables);
			// A dotted SDT path such as "SELDAZOTrnContext.Attribute" types the variable as an
			// item level of that SDT, not as the whole structure. The same convention is used for
			// every list and list item pair below.
			SetVariableSDT(webPanel.Model, "SELDAZOTrnContext", var);
			yield return new FormVariable(var, "TrnContext");

			var = new GxClasses.Variable(webPanel.Variables);
			SetVariableSDT(webPanel.Model, "SELDAZOTrnContext.Attribute", var);
			yield return new FormVariable(var, "TrnContextAtt");

			// Contextual help lists are produced only for the GeneXus20 web form generator; any
			// other generator value skips both variables, whatever help values exist.
			if (this.WebFormGenerator == WebFormGenerators_Enum.GeneXus20)
			{
				// Variable and SDTVariable nodes are queried separately for a non-empty
				// ContextualHelpValue, because a single query covers only one element name.
				IEnumerable<BaseDesignerNode> nodeWithContextualHelpAttributeValue = this.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
				IEnumerable<BaseDesignerNode> nodeWithContextualHelpSDTValue = this.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");

				// Both sequences are counted in full, and the sum only has to be positive. For
				// example, 0 Variable matches and 2 SDTVariable matches give 2 > 0, so the list
				// and its item variable are both emitted once.
				if (nodeWithContextualHelpAttributeValue.Count() + nodeWithContextualHelpSDTValue.Count() > 0)
				{
					var = new GxClasses.Variable(webPanel.Variables);
					SetVariableSDT(webPanel.Model, "SELDAZOControlsList", var);
					yield return new FormVariable(var, "ContextualHelpControlsList");
					var = new GxClasses.Variable(webPanel.Variables);
					SetVariableSDT(webPanel.Model, "SELDAZOControlsList.ControlsListItem", var);
					yield return new FormVariable(var, "ContextualHelpControlsListItem");
				}
			}

			// The line separator list and its item level are emitted together or not at all,
			// decided by ShouldGenerateLineSeparatorUserControl.
			if (this.ShouldGenerateLineSeparatorUserControl())
			{
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableSDT(webPanel.Model, "SELDAZOLineSeparatorControlList", var);
				yield return new FormVariable(var, "LineSeparatorControlsList");
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableSDT(webPanel.Model, "SELDAZOLineSeparatorControlList.SELDAZOLineSeparatorControlListItem", var);
				yield return new FormVariable(var, "LineSeparatorControlsListItem");
			}

			var = new GxClasses.Variable(webPanel.Variables);
			SetVariableSDT(webPanel.Model, "HttpRequest", var);
			yield return new FormVariable(var, "HttpRequest");

			// If any single grid reports runtime selection, three variables are emitted once for
			// the whole form: GridStateKey as a VARCHAR key, GridState, and its FilterValue item
			// level.
			if (this.SelectGrids().Any(x => x.FoundGridWithRuntimeSelection()))
			{
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.VARCHAR);
				yield return new FormVariable(var, "GridStateKey");

				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableSDT(webPanel.Model, "SELDAZOGridState", var);
				yield return new FormVariable(var, "GridState");

				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableSDT(webPanel.Model, "SELDAZOGridState.FilterValue", var);
				yield return new FormVariable(var, "GridStateFilterValue");
			}

			// Compares the exact runtime type, so a grid whose class derives from MultiRowGridNode
			// does not trigger the NUMERIC MultiRowCurrentIndex variable.
			if (this.SelectGrids().Any(x => x.GetType() == typeof(MultiRowGridNode)))
			{
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.NUMERIC);
				yield return new FormVariable(var, "MultiRowCurrentIndex");
			}

			// The filter values SDT and its item level are emitted when at least one grid has
			// filters.
			if (this.SelectGrids().Any(grid => grid.HasFilters()))
			{
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableSDT(webPanel.Model, "SELDAZOFilterValuesSDT", var);
				yield return new FormVariable(var, "SELDAZOFilterValuesSDT");

				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableSDT(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", var);
				yield return new FormVariable(var, "SELDAZOFilterValuesSDTItem");

				// Because this check is nested, MultipleFilterItem needs both some grid with
				// filters and some grid with multiple-values filters. The two grids need not be
				// the same one.
				if (this.SelectGrids().Any(grid => grid.HasMultipleValuesFilters()))
				{
					var = new GxClasses.Variable(webPanel.Variables);
					SetVariableSDT(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", var);
					yield return new FormVariable(var, "MultipleFilterItem");
				}
			}

			// The activity list pair is emitted unconditionally, after the grid and filter groups.
			var = new GxClasses.Variable(webPanel.Variables);
			SetVariableSDT(webPanel.Model, "SELDAZOActivityList", var);
			yield return new FormVariable(var, "ActivityList");

			var = new GxClasses.Variable(webPanel.Variables);
			SetVariableSDT(webPanel.Model, "SELDAZOActivityList.SELDAZOActivityListItem", var);
			yield return new FormVariable(var, "ActivityListItem");

			// The conditional confirm variables form a trio: a CHARACTER message, a BOOLEAN
			// required flag and a CHARACTER sub id. Either all three are emitted or none.
			if (this.HasConditionalConfirm())
			{
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.CHARACTER);
				yield return new FormVariable(var, "ConfirmMessage");

				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.BOOLEAN);
				yield return new FormVariable(var, "ConfirmationRequired");

				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.CHARACTER);
				yield return new FormVariable(var, "ConfirmationSubId");
			}

			// A non-null result means at least one MultipleSelection node exists anywhere under
			// the form, and that alone adds the BOOLEAN InCollection variable.
			if (this.SelectSingleElement("//MultipleSelection") != null)
			{
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.BOOLEAN);
				yield return new FormVariable(var, "InCollection");
			}

			// This check calls FoundGridWithRuntimeSelection on the form node itself, not on each
			// grid as the GridState check above does. So GridColumns and GridColumn follow that
			// method's own result for the form.
			if (this.FoundGridWithRuntimeSelection())
			{
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableSDT(webPanel.Model, "SELDAZOGridColumns", var);
				yield return new FormVariable(var, "GridColumns");

				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableSDT(webPanel.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", var);
				yield return new FormVariable(var, "GridColumn");
			}

			//Variable de Semantic date filter
			if (this.IncludesSemanticDateRangeFilter())
			{
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.DATE);
				yield return new FormVariable(var, "ServerDateVariable");

				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.DATETIME);
				yield return new FormVariable(var, "ServerNowVariable");
			}

			//Wizard sdt
			if (this.IsInsideWizard())
			{
				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.CHARACTER);
				yield return new FormVariable(var, "WizardData");

				var = new GxClasses.Variable(webPanel.Variables);
				SetVariableType(var, GxClasses.eDBType.BOOLEAN);
				yield return new FormVariable(var, "StepCompleted");

				var = new GxClasses.Variable(webPanel.Variables);
				// GetMainWizardSDT may return null, and in that case WizardMainSDT is not yielded.
				// The wizard fields and grid steps below still run.
				GxClasses.Objects.SDT mainWizardSDT = this.GetMainWizardSDT();
				if (mainWizardSDT != null)
				{
					// This Variable is constructed from varsPart rather than webPanel.Variables,
					// and is then typed directly from the resolved SDT object rather than by name.
					var = new GxClasses.Variable(varsPart);
					SetVariableBasedOnSDT(var, mainWizardSDT);
					yield return new FormVariable(var, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections. gridSDTFields is the one consulted to
				// decide which grids need selection initialization.
				BaseCollection<string> sdtFields = new BaseCollection<string>();
				BaseCollection<string> gridSDTFields = new BaseCollection<string>();
				this.GetWizardSDTFields(sdtFields, gridSDTFields);

				// Records whether at least one grid qualified, so that the shared index and
				// in-collection variables are emitted once after the loop.
				bool foundGridWithSelection = false;
				foreach (BaseGridNode grid in node.SelectGrids())
				{
					if (node.ShouldGenerateSelectionInitialization(grid, gridSDTFields))
					{
						foundGridWithSelection = true;
						// The variable name comes from the grid name through
						// GetWizardSDTItemInternalName, not from a fixed string, so each
						// qualifying grid gets its own variable.
						String wizardSDTName = this.GetWizardSDTItemInternalName(grid.Name);
						var = new GxClasses.Variable(varsPart);
						// Types the variable as the level of the main wizard SDT that
						// GetSDTLevelDefinition matches to this grid's name.
						SetVariableSDTLevel(var, mainWizardSDT, this.GetSDTLevelDefinition(mainWizardSDT, grid.Name));
						yield return new FormVariable(var, wizardSDTName);
					}
				}

				// The two helpers are shared across grids. For example, two qualifying grids yield
				// two level variables but only one WizardItemInCollection (BOOLEAN) and one
				// WizardItemIndex (NUMERIC).
				if (foundGridWithSelection)
				{
					var = new GxClasses.Variable(webPanel.Variables);
					SetVariableType(var, GxClasses.eDBType.BOOLEAN);
					yield return new FormVariable(var, "WizardItemInCollection");

					var = new GxClasses.Variable(webPanel.Variables);
					SetVariableType(var, GxClasses.eDBType.NUMERIC);
					yield return new FormVariable(var, "WizardItemIndex");
				}
			}
		}
	}
	#endregion IVariablesGenerator
}

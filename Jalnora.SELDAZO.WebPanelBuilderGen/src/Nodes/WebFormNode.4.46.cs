/*
 * Declares a web form designer node: its attributes register the variables, methods and controls
 * it can emit by logical name, and GetVariables lists the form variables a web panel needs.
 * GetVariables is an iterator, so nothing runs until a caller enumerates it, and each condition is
 * checked only when enumeration reaches it. Every branch creates a new Variable on the given part
 * and types it in one of four ways: a template type looked up by name in the panel's model, an
 * external object, a plain database type, or an SDT or domain. Each branch then wraps the Variable
 * in a FormVariable under a logical name. Most of those names match the first argument of a
 * VariableDef attribute. Other groups are added only when queries over the node tree find grids,
 * filters, confirmation, wizard, pop-over or activity-log content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics.Reporting;
using Artech.Architecture.BL.Framework.DependencyAnalysis;
using Artech.Architecture.BL.Framework.NodeStructure;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.ModelElements;
using Artech.Architecture.BL.Framework.Refactoring;
using Artech.Architecture.BL.Framework.Resolvers;
using Artech.Architecture.BL.Basic.Resolvers;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Framework.References;
using Artech.Genexus.Common.Properties;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Other;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SELDAZOProperties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.ContextHelp;
using LanviRa.Utils;
using Helpers = Jalnora.SELDAZO.WebPanelBuilderGen.Other.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Definition;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Three VariableDef entries carry an {InternalName} placeholder in their third argument:
	// SELDAZOFilterValuesSDT, SELDAZOFilterValuesSDTItem and MultipleFilterItem. GetVariables
	// still yields them under their plain logical names. The two ActivityLog entries pass only a
	// name, so they use the attribute's remaining defaults.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ProtectedByDefault, "TrnContextAtt", false)]	
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ProtectedByDefault, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ProtectedByDefault, "TrnContext", false)]	
	[VariableDef("Window", VariableVisibilityType_Enum.ProtectedByDefault, "Window", false)]	
	[VariableDef("Message", VariableVisibilityType_Enum.ProtectedByDefault, "Message", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ProtectedByDefault, "HttpRequest", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ProtectedByDefault, "ConfirmMessage", true)]

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ProtectedByDefault, "PopOverControls", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ProtectedByDefault, "PopOverSelectedUrl", true)]
	
	[VariableDef("WizardData", VariableVisibilityType_Enum.ProtectedByDefault, "WizardData", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.AlwaysAvailable, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ProtectedByDefault, "GridStateFilterValue", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ProtectedByDefault, "GridColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ProtectedByDefault, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ProtectedByDefault, "AttributeName", true)]	
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ProtectedByDefault, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ProtectedByDefault, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ProtectedByDefault, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ProtectedByDefault, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.AlwaysAvailable, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.AlwaysAvailable, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.AlwaysAvailable, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ProtectedByDefault, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.AlwaysAvailable, "ConfirmationSubId", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ProtectedByDefault, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ProtectedByDefault, "WizardStepCompleted", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ProtectedByDefault, "ConfirmationRequired", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ProtectedByDefault, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ProtectedByDefault, "ServerDateVariable", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ProtectedByDefault, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ProtectedByDefault, "WizardItemInCollection", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.AlwaysAvailable, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.AlwaysAvailable, "InCollection", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.AlwaysAvailable, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ProtectedByDefault, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ProtectedByDefault, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ProtectedByDefault, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ProtectedByDefault, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ProtectedByDefault, "PopOverControlsItem", true)]

	[MethodDef("Start", MethodType_Enum.AlwaysGenerate, MethodVisibilityType_Enum.PrivateByDefault, "Start", false)]	
	[MethodDef("Refresh", MethodType_Enum.AlwaysGenerate, MethodVisibilityType_Enum.PrivateByDefault, "Refresh", false)]	
	[MethodDef("OpenPage", MethodType_Enum.RegenerateObjectWhenAdded, MethodVisibilityType_Enum.PublicByDefault, "'U_OpenPage'", false)]	
	[MethodDef("StartPage", MethodType_Enum.RegenerateObjectWhenAdded, MethodVisibilityType_Enum.PublicByDefault, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.RegenerateObjectWhenAdded, MethodVisibilityType_Enum.PublicByDefault, "'U_RefreshPage'", false)]
	
	[MethodDef("ConfirmYes", MethodType_Enum.AlwaysGenerate, MethodVisibilityType_Enum.AlwaysPublic, "'ConfirmYes'", true)]	
	[MethodDef("ConfirmNo", MethodType_Enum.AlwaysGenerate, MethodVisibilityType_Enum.AlwaysPublic, "'ConfirmNo'", true)]	
	
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.AlwaysGenerate, MethodVisibilityType_Enum.AlwaysPublic, "GlobalEvents.SELDAZO_WizardConfirm", true)]	
	[MethodDef("UserWizardConfirm", MethodType_Enum.RegenerateObjectWhenAdded, MethodVisibilityType_Enum.PublicByDefault, "'U_WizardConfirm'", true)]	
	[MethodDef("PopOverClearComponent", MethodType_Enum.AlwaysGenerate, MethodVisibilityType_Enum.PrivateByDefault, "PopOver_UC.ClearComponent", true)]	
	[MethodDef("PopOverActivateComponent", MethodType_Enum.AlwaysGenerate, MethodVisibilityType_Enum.PrivateByDefault, "PopOver_UC.ActivateComponent", true)]

	[ControlDef("ButtonConfirmYes", ControlType_Enum.AlwaysGenerate,  ControlVisibilityType_Enum.AlwaysPublic, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.AlwaysGenerate,  ControlVisibilityType_Enum.AlwaysPublic, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.AlwaysGenerate,  ControlVisibilityType_Enum.AlwaysPublic, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.AlwaysGenerate,  ControlVisibilityType_Enum.AlwaysPublic, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.AlwaysGenerate,  ControlVisibilityType_Enum.AlwaysPublic, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.AlwaysGenerate,  ControlVisibilityType_Enum.AlwaysPublic, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.AlwaysGenerate,  ControlVisibilityType_Enum.AlwaysPublic, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.AlwaysGenerate, ControlVisibilityType_Enum.AlwaysPublic, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.AlwaysGenerate,  ControlVisibilityType_Enum.AlwaysPublic, "Table_LineSeparator_ContextHelp_Container", true)]

	[ControlDef("PopOverUserControlName", ControlType_Enum.AlwaysGenerate, ControlVisibilityType_Enum.AlwaysPublic, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.AlwaysGenerate, ControlVisibilityType_Enum.AlwaysPublic, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.AlwaysGenerate, ControlVisibilityType_Enum.AlwaysPublic, "PopOver_Section", true)]
	
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Seven variables are yielded unconditionally: Window, Message, TrnContext, TrnContextAtt,
		// HttpRequest, ActivityList and ActivityListItem. If every conditional test below fails,
		// these seven are the whole result, and each further group adds two or three variables.
		// Callers get them in the order written here, and a second enumeration repeats every tree
		// query.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// The part must belong to a WebPanel. With the as cast, any other owner gives null,
			// and webPanel.Model then fails at the first template lookup. Being inside an
			// iterator, that happens on the first MoveNext rather than when GetVariables is
			// called.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			// The local variable is reassigned before every yield. Each FormVariable therefore
			// wraps its own Variable instance, and none are shared between entries.
			Genexus.Common.Variable variable = new Genexus.Common.Variable(varsPart);
			Helpers.SetTemplateVariableType(webPanel.Model, "Window", variable);
			FormVariable window = new FormVariable(variable, "Window");
			yield return window;

			variable = new Genexus.Common.Variable(varsPart);
			// Message is typed from the external object Message in GeneXus.Common.Messages,
			// resolved through this.Part.Model. Most other entries instead use a template type
			// from webPanel.Model.
			Helpers.SetExternalObjectType(variable, this.Part.Model, "GeneXus.Common.Messages", "Message");
			FormVariable message = new FormVariable(variable, "Message");
			yield return message;

			variable = new Genexus.Common.Variable(varsPart);
			Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOTrnContext", variable);
			FormVariable trnContext = new FormVariable(variable, "TrnContext");
			yield return trnContext;

			variable = new Genexus.Common.Variable(varsPart);
			// The dotted name selects the Attribute item type inside the SELDAZOTrnContext
			// structure, so TrnContextAtt holds one element of what TrnContext holds. The same
			// dotted form is used for every Item variable below.
			Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOTrnContext.Attribute", variable);
			FormVariable trnContextAttValue = new FormVariable(variable, "TrnContextAtt");
			yield return trnContextAttValue;

			// Contextual-help list variables are considered only when the form is generated as a
			// block panel. Any other generator skips them even if help values are set.
			if (this.WebFormGenerator == WebFormGenerators_Enum.BlockPanel)
			{
				// string.Format builds the query //Variable[@ContextualHelpValue!=""]. This finds
				// Variable nodes anywhere below this node whose help value is non-empty. The next
				// line runs the same query for SDTVariable nodes.
				IBaseCollection<BaseDesignerNode> helpVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> helpSDTVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// The two counts are added, so a single help value on either kind of node is
				// enough. For example, zero plain variables and one SDT variable gives 1 > 0, and
				// both list variables are emitted.
				if (helpVariables.Count + helpSDTVariables.Count > 0)
				{
					variable = new Genexus.Common.Variable(varsPart);
					Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOControlsList", variable);
					FormVariable contextualHelpControlsList = new FormVariable(variable, "ContextualHelpControlsList");
					yield return contextualHelpControlsList;

					variable = new Genexus.Common.Variable(varsPart);
					Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOControlsList.ControlsListItem", variable);
					FormVariable contextualHelpControlsListItem = new FormVariable(variable, "ContextualHelpControlsListItem");
					yield return contextualHelpControlsListItem;
				}
			}

			variable = new Genexus.Common.Variable(varsPart);
			Helpers.SetTemplateVariableType(webPanel.Model, "HttpRequest", variable);
			FormVariable httpRequest = new FormVariable(variable, "HttpRequest");
			yield return httpRequest;

			// Grid state needs at least one grid with a non-empty InternalName. Unnamed grids
			// alone yield no state variables. GridStateKey is a plain VARCHAR, while GridState and
			// its FilterValue item use template types.
			if (SelectGrids().Any(x => x.InternalName.Length > 0))
			{
				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.VARCHAR);
				FormVariable gridStateKey = new FormVariable(variable, "GridStateKey");
				yield return gridStateKey;

				variable = new Genexus.Common.Variable(varsPart);
				Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOGridState", variable);
				FormVariable gridState = new FormVariable(variable, "GridState");
				yield return gridState;

				variable = new Genexus.Common.Variable(varsPart);
				Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOGridState.FilterValue", variable);
				FormVariable gridStateFilterValue = new FormVariable(variable, "GridStateFilterValue");
				yield return gridStateFilterValue;
			}

			// This test is per grid via IsMultipleSelection. The InCollection test further down
			// instead looks for any MultipleSelection node in the whole tree, so the two can
			// differ.
			if (SelectGrids().Any(x => x.IsMultipleSelection()))
			{
				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.NUMERIC);
				FormVariable MultiRowCurrentIndex = new FormVariable(variable, "MultiRowCurrentIndex");
				yield return MultiRowCurrentIndex;
			}

			// The filter-values collection and its item type are emitted together whenever
			// FoundGridWithColumnFilter reports a grid with a column filter.
			if (FoundGridWithColumnFilter())
			{
				variable = new Genexus.Common.Variable(varsPart);
				Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOFilterValuesSDT", variable);
				FormVariable SELDAZOFilterValuesSDT = new FormVariable(variable, "SELDAZOFilterValuesSDT");
				yield return SELDAZOFilterValuesSDT;

				variable = new Genexus.Common.Variable(varsPart);
				Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", variable);
				FormVariable SELDAZOFilterValuesSDTItem = new FormVariable(variable, "SELDAZOFilterValuesSDTItem");
				yield return SELDAZOFilterValuesSDTItem;

				// MultipleFilterItem is nested inside the column-filter branch. It is emitted only
				// when both tests pass: a column filter exists and some grid has a multiple-values
				// filter. A multiple-values filter alone adds nothing.
				if (SelectGrids().Any(x => x.HasMultipleValuesFilter()))
				{
					variable = new Genexus.Common.Variable(varsPart);
					Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", variable);
					FormVariable MultipleFilterItem = new FormVariable(variable, "MultipleFilterItem");
					yield return MultipleFilterItem;
				}
			}

			variable = new Genexus.Common.Variable(varsPart);
			Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOActivityList", variable);
			FormVariable activityList = new FormVariable(variable, "ActivityList");
			yield return activityList;

			variable = new Genexus.Common.Variable(varsPart);
			Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);
			FormVariable activityListItem = new FormVariable(variable, "ActivityListItem");
			yield return activityListItem;

			// The three confirmation variables go together: a CHARACTER message, a BOOLEAN
			// required flag and a CHARACTER sub id.
			if (HasConditionalConfirm())
			{
				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.CHARACTER);
				FormVariable confirmMessage = new FormVariable(variable, "ConfirmMessage");
				yield return confirmMessage;

				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.BOOLEAN);
				FormVariable confirmationRequired = new FormVariable(variable, "ConfirmationRequired");
				yield return confirmationRequired;

				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.CHARACTER);
				FormVariable confirmationSubId = new FormVariable(variable, "ConfirmationSubId");
				yield return confirmationSubId;
			}

			// SelectSingleElement returns the first MultipleSelection node found anywhere below
			// this node. Only its presence matters here, and null means no InCollection variable.
			if (SelectSingleElement("//MultipleSelection") != null)
			{
				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.BOOLEAN);
				FormVariable inCollection = new FormVariable(variable, "InCollection");
				yield return inCollection;
			}

			// Runtime column selection needs both the GridColumns collection and its item type, so
			// they are emitted as a pair.
			if (FoundGridWithRuntimeSelection())
			{
				variable = new Genexus.Common.Variable(varsPart);
				Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOGridColumns", variable);
				FormVariable gridColumns = new FormVariable(variable, "GridColumns");
				yield return gridColumns;

				variable = new Genexus.Common.Variable(varsPart);
				Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);
				FormVariable gridColumn = new FormVariable(variable, "GridColumn");
				yield return gridColumn;
			}

			// A semantic date-range filter gets a DATE and a DATETIME variable. These are named
			// ServerDateVariable and ServerNowVariable.
			if (IncludesSemanticDateRangeFilter())
			{
				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.DATE);
				FormVariable serverDateVariable = new FormVariable(variable, "ServerDateVariable");
				yield return serverDateVariable;

				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.DATETIME);
				FormVariable serverNowVariable = new FormVariable(variable, "ServerNowVariable");
				yield return serverNowVariable;
			}

			// Every wizard step gets a CHARACTER WizardData and a BOOLEAN StepCompleted. The
			// remaining wizard variables depend on the main wizard SDT and on the grids.
			if (IsInsideWizard())
			{
				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.CHARACTER);
				FormVariable wizardData = new FormVariable(variable, "WizardData");
				yield return wizardData;

				variable = new Genexus.Common.Variable(varsPart);
				variable.SetType(eDBType.BOOLEAN);
				FormVariable stepCompleted = new FormVariable(variable, "StepCompleted");
				yield return stepCompleted;

				var mainWizardSDT = GetMainWizardSDT();
				// When GetMainWizardSDT returns null, WizardMainSDT is simply not yielded, and the
				// per-grid loop below still runs.
				if (mainWizardSDT != null)
				{
					variable = new Genexus.Common.Variable(varsPart);
					variable.SetSDTType(mainWizardSDT);
					FormVariable wizardMainSDT = new FormVariable(variable, "WizardMainSDT");
					yield return wizardMainSDT;
				}

				// GetWizardSDTFields fills both collections passed in. Only the selection-control
				// names are read in this method, as input to
				// ShouldGenerateSelectionInitialization.
				BaseCollection<string> controlsInWizardSDT = new BaseCollection<string>();
				BaseCollection<string> selectionControlsInWizardSDT = new BaseCollection<string>();
				GetWizardSDTFields(controlsInWizardSDT, selectionControlsInWizardSDT);

				// This flag records whether any grid produced a wizard item. The two shared
				// variables below are then emitted once, after all per-grid items, rather than
				// once per grid.
				bool generateSelectionVariables = false;
				foreach (BaseGridNode grid in SelectGrids())
				{
					// Only grids that ShouldGenerateSelectionInitialization accepts for the
					// selection fields of the wizard SDT get a wizard item variable.
					if (ShouldGenerateSelectionInitialization(grid, selectionControlsInWizardSDT))
					{
						generateSelectionVariables = true;
						// One variable per qualifying grid, named by GetWizardSDTItemInternalName
						// from the grid's InternalName. Because of this, its name does not appear
						// in the VariableDef list.
						string itemName = GetWizardSDTItemInternalName(grid.InternalName);
						variable = new Genexus.Common.Variable(varsPart);
						// The variable's type is the level of the main wizard SDT that
						// GetSDTLevelDefinition finds for this grid's InternalName, not the SDT
						// root.
						variable.SetSDTType(mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.InternalName));
						FormVariable wizardItem = new FormVariable(variable, itemName);
						yield return wizardItem;
					}
				}

				// Two grids qualifying still give one WizardItemInCollection and one
				// WizardItemIndex. Zero qualifying grids give neither.
				if (generateSelectionVariables)
				{
					variable = new Genexus.Common.Variable(varsPart);
					variable.SetType(eDBType.BOOLEAN);
					FormVariable insideWizardCollection = new FormVariable(variable, "WizardItemInCollection");
					yield return insideWizardCollection;

					variable = new Genexus.Common.Variable(varsPart);
					variable.SetType(eDBType.NUMERIC);
					FormVariable wizardItemIndex = new FormVariable(variable, "WizardItemIndex");
					yield return wizardItemIndex;
				}
			}

			// A pop-over control brings three variables: the PopOver collection, its item, and a
			// selected URL.
			if (this.HasPopOverControl())
			{
				variable = new Genexus.Common.Variable(varsPart);
				Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOPopOver", variable);
				FormVariable popOverControlsSDT = new FormVariable(variable, "PopOverControlsSDT");
				yield return popOverControlsSDT;

				variable = new Genexus.Common.Variable(varsPart);
				Helpers.SetTemplateVariableType(webPanel.Model, "SELDAZOPopOver.SELDAZOPopOverItem", variable);
				FormVariable popOverControlsSDTItem = new FormVariable(variable, "PopOverControlsSDTItem");
				yield return popOverControlsSDTItem;

				variable = new Genexus.Common.Variable(varsPart);
				// PopOverSelectedUrl is based on the GeneXus Url domain, looked up by qualified
				// name in the part's model, rather than given a raw database type.
				variable.DomainBasedOn = Domain.Get(this.Part.Model, new QualifiedName("GeneXus", "Url"));
				FormVariable popOverSelectedUrl = new FormVariable(variable, "PopOverSelectedUrl");
				yield return popOverSelectedUrl;
			}

			// Activity-log variables are added when the node itself or any action node has
			// ActivityLogValue.Yes. A single action set to Yes is enough even if the node is not.
			if (this.ActivityLogValue == ActivityLogValue.Yes || GetActionNodes().Any(x => x.ActivityLogValue == ActivityLogValue.Yes))
			{
				// One variable is yielded per definition from ActivityLog.Variables(). Each takes
				// its name from the definition and its template type from the definition's Type,
				// so this group's size follows that list.
				foreach (VariableDefinition logVar in ActivityLog.Variables())
				{
					variable = new Genexus.Common.Variable(varsPart);
					Helpers.SetTemplateVariableType(webPanel.Model, logVar.Type, variable);
					FormVariable logProp = new FormVariable(variable, logVar.Name);
					yield return logProp;
				}
			}
		}
	}
}

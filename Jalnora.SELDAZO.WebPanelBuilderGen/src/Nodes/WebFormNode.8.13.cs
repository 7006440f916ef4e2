/*
 * Declares the variables, events and controls a web-form node can emit into a generated web panel,
 * and lazily produces the concrete variable definitions for a given variables part. The class
 * attributes map each logical key to a visibility and a generated name. GetVariables yields
 * FormVariable objects under those same keys. It is an iterator, so the node tree is only
 * inspected while the caller enumerates. Seven variables are yielded on every run. The rest appear
 * only when a matching feature is found in the node tree: grids with state, filters or saved
 * views, confirmations, wizards, pop-overs, activity logs or a design system.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Layout.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Layout.UCC_UCM_Utilities;
using Jalnora.Architecture.BL.Framework.Helpers;
using Jalnora.Architecture.BL.Framework.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Code definitions
	// Each VariableDef key here is the second argument a FormVariable in GetVariables is built
	// with; the generated name can differ from the key, as with StepCompleted becoming
	// WizardStepCompleted. Some names carry an {InternalName} token, and the final flag differs
	// between entries, for example false for Window and HttpRequest.
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Application, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Application, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Application, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Broadcast, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Application, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Application, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Application, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Application, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Application, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Application, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Application, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Application, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Application, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Broadcast, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Broadcast, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Application, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Broadcast, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Application, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Application, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Application, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Broadcast, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Application, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Application, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Broadcast, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Broadcast, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Application, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Application, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Broadcast, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Application, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Application, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Application, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Application, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Application, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Application, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Application, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Application, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Application, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Application, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Application, "AttributeName", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Application, "ConfirmMessage", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Application, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Application, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Application, "GridColumns", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Application, "ModalEventProgramName", true)]
	[CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Application, "PopOver_UC.ActivateComponent", true)]
	[CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Application, "PopOver_UC.ClearComponent", true)]
	[CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.UserControl, CodeParseHelper.MethodVisibilityType_Enum.UserControl, "'U_RefreshPage'", false)]
	[CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType_Enum.UserControl, CodeParseHelper.MethodVisibilityType_Enum.UserControl, "'U_OpenPage'", false)]
	[CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.UserControl, CodeParseHelper.MethodVisibilityType_Enum.UserControl, "'U_StartPage'", false)]
	[CodeParseHelper.MethodDef("ConfirmDialogOK", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Main, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[CodeParseHelper.MethodDef("ConfirmDialogCancel", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Main, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Main, "'ConfirmYes'", true)]
	[CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Main, "'ConfirmNo'", true)]
	[CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType_Enum.UserControl, CodeParseHelper.MethodVisibilityType_Enum.UserControl, "'U_WizardConfirm'", true)]
	[CodeParseHelper.MethodDef("ModalWindowCloseEvent", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Application, "K2BT_ModalWindow.OnClose", true)]
	[CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Application, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Application, "GlobalEvents.K2BT_ModalCancelled", true)]
	[CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Application, "Refresh", false)]
	[CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Application, "Start", false)]
	[CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType_Enum.Main, CodeParseHelper.MethodVisibilityType_Enum.Main, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Main, ControlVisibilityType_Enum.Application, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Main, ControlVisibilityType_Enum.Application, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Main, ControlVisibilityType_Enum.Application, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Main, ControlVisibilityType_Enum.Application, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Main, ControlVisibilityType_Enum.Application, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Main, ControlVisibilityType_Enum.Application, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Main, ControlVisibilityType_Enum.Application, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Main, ControlVisibilityType_Enum.Application, "ContextHelpUserControl", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Main, ControlVisibilityType_Enum.Application, "K2BT_ModalWindowComponent", true)]
	#endregion

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode,
							IVariablesGenerator,
							IMethodsGenerator,
							IWebFormGenerator,
							IRulesGenerator,
							IVariablesDefinitionGenerator,
							IGetCommands,
							INodeGetDefaultValue,
							IAbstractWebFormGenerator,
							ISelectWebFormGenerator,
							INodeIsVisibleProperty,
							ILanviRaPreview,
							LayoutNodes.IHTMLFormProcessor,
							IDynamicVariablesGenerator,
							IPopOverGenerator,
							IForm
	{
		// Builds each variable against varsPart, types it through VariablesHelper or a direct
		// eDBType, and wraps it in a FormVariable keyed by its logical name. Because this is an
		// iterator, nothing runs until enumeration starts, and each feature check reads the node
		// tree at that moment. A node with no grids, confirmations, selections, wizard, pop-over,
		// activity log or design system yields exactly seven variables: Window, Message,
		// TrnContext, TrnContextAtt, HttpRequest, ActivityList and ActivityListItem.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// aux and variable are reused for every yield; each yield hands out the objects just
			// created, so reassigning them afterwards does not change what the caller already
			// received.
			FormVariable aux;
			Variable variable;
			// The part's KBObject is expected to be a WebPanel; otherwise wp is null and the first
			// wp.Model access throws, which happens on the first MoveNext rather than at the call.
			WebPanel wp = varsPart.KBObject as WebPanel;
			WebFormNode webFormNode = this;

			// Window is yielded unconditionally and typed by name from the web panel's model.
			variable = new Variable(varsPart);
			VariablesHelper.SetType(wp.Model, "Window", variable);
			aux = new FormVariable(variable, "Window");
			yield return aux;

			variable = new Variable(varsPart);
			// Message is typed as an item of the GeneXus.Common.Messages SDT, not as the
			// collection itself, using the node part's model rather than wp.Model.
			VariablesHelper.SetSDTItemType(variable, webFormNode.Part.Model, "GeneXus.Common.Messages", "Message");
			aux = new FormVariable(variable, "Message");
			yield return aux;

			variable = new Variable(varsPart);
			// TrnContext and TrnContextAtt always come as a pair; the dotted type name addresses
			// the nested Attribute level of the same SDT.
			VariablesHelper.SetType(wp.Model, "SELDAZOTrnContext", variable);
			aux = new FormVariable(variable, "TrnContext");
			yield return aux;
			variable = new Variable(varsPart);
			VariablesHelper.SetType(wp.Model, "SELDAZOTrnContext.Attribute", variable);
			aux = new FormVariable(variable, "TrnContextAtt");
			yield return aux;

			// Contextual-help variables are considered only for the Advantage generator; other
			// generators never get them, even when help values are set.
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Advantage)
			{
				// Finds every Variable element anywhere below this node whose ContextualHelpValue
				// attribute is not empty; the next line does the same for SDTVariable elements.
				IEnumerable<BaseDesignerNode> variablesWithHelp = ((BaseDesignerNode)webFormNode).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IEnumerable<BaseDesignerNode> sdtVariablesWithHelp = ((BaseDesignerNode)webFormNode).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// Union merges both result sets, but only existence matters here: a single
				// Variable or SDTVariable with help is enough to emit the list and its item.
				if (variablesWithHelp.Union(sdtVariablesWithHelp).Any())
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetType(wp.Model, "SELDAZOControlsList", variable);
					aux = new FormVariable(variable, "ContextualHelpControlsList");
					yield return aux;
					variable = new Variable(varsPart);
					VariablesHelper.SetType(wp.Model, "SELDAZOControlsList.ControlsListItem", variable);
					aux = new FormVariable(variable, "ContextualHelpControlsListItem");
					yield return aux;
				}
			}

			// HttpRequest is emitted for every form, independent of any feature check.
			variable = new Variable(varsPart);
			VariablesHelper.SetType(wp.Model, "HttpRequest", variable);
			aux = new FormVariable(variable, "HttpRequest");
			yield return aux;

			// SelectGrids is called again for each feature test, so each test scans all grids on
			// its own; a grid with grid state gets a VARCHAR key, the state SDT and its
			// FilterValue level.
			if (webFormNode.SelectGrids().Any(grid => grid.HasGridState))
			{
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Type = eDBType.VARCHAR;
				aux = new FormVariable(variable, "GridStateKey");
				yield return aux;
				variable = VariablesHelper.Init(new Variable(varsPart));
				VariablesHelper.SetType(wp.Model, "SELDAZOGridState", variable);
				aux = new FormVariable(variable, "GridState");
				yield return aux;
				variable = VariablesHelper.Init(new Variable(varsPart));
				VariablesHelper.SetType(wp.Model, "SELDAZOGridState.FilterValue", variable);
				aux = new FormVariable(variable, "GridStateFilterValue");
				yield return aux;
			}

			// One NUMERIC index variable is shared by the whole form, however many grids are
			// multi-row.
			if (webFormNode.SelectGrids().Any(grid => grid.IsMultiRow))
			{
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Type = eDBType.NUMERIC;
				aux = new FormVariable(variable, "MultiRowCurrentIndex");
				yield return aux;
			}

			// Any grid with filters causes the filter-values SDT and its item level to be yielded,
			// with Name cleared before typing.
			if (webFormNode.SelectGrids().Any(grid => grid.HasFilters))
			{
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Name = string.Empty;
				VariablesHelper.SetType(wp.Model, "SELDAZOFilterValuesSDT", variable);
				aux = new FormVariable(variable, "SELDAZOFilterValuesSDT");
				yield return aux;
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Name = string.Empty;
				VariablesHelper.SetType(wp.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", variable);
				aux = new FormVariable(variable, "SELDAZOFilterValuesSDTItem");
				yield return aux;

				// This check sits inside the filters block, so MultipleFilterItem is yielded only
				// when some grid has filters at all; with one grid having both flags, three
				// variables come from this section.
				if (webFormNode.SelectGrids().Any(grid => grid.HasMultipleValuesFilters))
				{
					variable = VariablesHelper.Init(new Variable(varsPart));
					VariablesHelper.SetType(wp.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", variable);
					aux = new FormVariable(variable, "MultipleFilterItem");
					yield return aux;
				}
			}

			// The type name here carries a comma-separated qualifier, unlike the bare SDT names
			// used elsewhere in this method.
			if (webFormNode.SelectGrids().Any(grid => grid.AllowsSavedGridViews))
			{
				variable = VariablesHelper.Init(new Variable(varsPart));
				VariablesHelper.SetType(wp.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				aux = new FormVariable(variable, "SavedGridView");
				yield return aux;
			}

			// ActivityList and ActivityListItem are always yielded, separately from the
			// activity-log variables added further down.
			variable = VariablesHelper.Init(new Variable(varsPart));
			VariablesHelper.SetType(wp.Model, "SELDAZOActivityList", variable);
			aux = new FormVariable(variable, "ActivityList");
			yield return aux;
			variable = VariablesHelper.Init(new Variable(varsPart));
			VariablesHelper.SetType(wp.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);
			aux = new FormVariable(variable, "ActivityListItem");
			yield return aux;

			// A conditional confirmation needs three variables together: the CHARACTER message, a
			// Boolean flag and a CHARACTER sub-id.
			if (webFormNode.HasConditionalConfirm())
			{
				// ConfirmMessage is created without VariablesHelper.Init, as are Window and the
				// runtime-selection variables, while most neighbours go through Init.
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				aux = new FormVariable(variable, "ConfirmMessage");
				yield return aux;
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Type = eDBType.Boolean;
				aux = new FormVariable(variable, "ConfirmationRequired");
				yield return aux;
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Type = eDBType.CHARACTER;
				aux = new FormVariable(variable, "ConfirmationSubId");
				yield return aux;
			}

			// Searches the whole tree for any MultipleSelection element; one match anywhere yields
			// the single Boolean InCollection variable.
			if (webFormNode.SelectElement("//MultipleSelection") != null)
			{
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Type = eDBType.Boolean;
				aux = new FormVariable(variable, "InCollection");
				yield return aux;
			}

			// Runtime column selection needs both the columns collection and a single column item.
			if (webFormNode.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariablesHelper.SetType(wp.Model, "SELDAZOGridColumns", variable);
				aux = new FormVariable(variable, "GridColumns");
				yield return aux;
				variable = new Variable(varsPart);
				VariablesHelper.SetType(wp.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);
				aux = new FormVariable(variable, "GridColumn");
				yield return aux;
			}

			// Grid configuration contributes only the configuration SDT, with no item-level
			// variable.
			if (webFormNode.FoundGridWithGridConfiguration())
			{
				variable = VariablesHelper.Init(new Variable(varsPart));
				VariablesHelper.SetType(wp.Model, "SELDAZOGridConfiguration", variable);
				aux = new FormVariable(variable, "GridConfiguration");
				yield return aux;
			}

			// A semantic date range filter gets both a DATE and a DATETIME variable, which map to
			// ServerDateVariable and ServerNowVariable in the attributes.
			if (webFormNode.IncludesSemanticDateRangeFilter())
			{
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Type = eDBType.DATE;
				aux = new FormVariable(variable, "ServerDateVariable");
				yield return aux;
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Type = eDBType.DATETIME;
				aux = new FormVariable(variable, "ServerNowVariable");
				yield return aux;
			}

			// Wizard variables start with WizardData as CHARACTER and StepCompleted as Boolean,
			// then add SDT-based variables from the wizard's main SDT.
			if (webFormNode.IsInsideWizard())
			{
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Type = eDBType.CHARACTER;
				aux = new FormVariable(variable, "WizardData");
				yield return aux;
				variable = VariablesHelper.Init(new Variable(varsPart));
				variable.Type = eDBType.Boolean;
				aux = new FormVariable(variable, "StepCompleted");
				yield return aux;

				// WizardMainSDT is yielded only when the main SDT is found; the per-grid loop
				// below still runs either way.
				SDT wizardMainSDT = webFormNode.GetMainWizardSDT();
				if (wizardMainSDT != null)
				{
					variable = VariablesHelper.Init(new Variable(varsPart));
					VariablesHelper.SetSDTType(variable, wizardMainSDT);
					aux = new FormVariable(variable, "WizardMainSDT");
					yield return aux;
				}
				// GetWizardSDTFields fills both collections passed in; wizardSdtIds is then used
				// to decide, grid by grid, whether selection initialization is generated.
				Jalnora.Common.Collections.BaseCollection<string> sdtFields = new Jalnora.Common.Collections.BaseCollection<string>();
				Jalnora.Common.Collections.BaseCollection<string> wizardSdtIds = new Jalnora.Common.Collections.BaseCollection<string>();
				webFormNode.GetWizardSDTFields(sdtFields, wizardSdtIds);
				bool hasSelectionInitialization = false;
				// Each qualifying grid gets its own item variable, named from the grid's Id and
				// typed as the SDT level that matches that grid. Two qualifying grids give two
				// item variables here.
				foreach (BaseGridNode grid in webFormNode.SelectGrids())
				{
					if (webFormNode.ShouldGenerateSelectionInitialization(grid, wizardSdtIds))
					{
						// The flag only records that at least one grid qualified, so the shared
						// helper variables below are yielded once, not once per grid.
						hasSelectionInitialization = true;
						string itemInternalName = webFormNode.GetWizardSDTItemInternalName(grid.Id);
						variable = VariablesHelper.Init(new Variable(varsPart));
						VariablesHelper.SetSDTLevelType(variable, wizardMainSDT, webFormNode.GetSDTLevelDefinition(wizardMainSDT, grid.Id));
						aux = new FormVariable(variable, itemInternalName);
						yield return aux;
					}
				}
				// With two qualifying grids the wizard section yields WizardData, StepCompleted,
				// WizardMainSDT when present, two item variables, then WizardItemInCollection and
				// WizardItemIndex.
				if (hasSelectionInitialization)
				{
					variable = VariablesHelper.Init(new Variable(varsPart));
					variable.Type = eDBType.Boolean;
					aux = new FormVariable(variable, "WizardItemInCollection");
					yield return aux;
					variable = VariablesHelper.Init(new Variable(varsPart));
					variable.Type = eDBType.NUMERIC;
					aux = new FormVariable(variable, "WizardItemIndex");
					yield return aux;
				}
			}

			// A pop-over needs the controls SDT, its item level and a URL variable.
			if (PopOverHelper.IncludesPopOver(webFormNode))
			{
				variable = VariablesHelper.Init(new Variable(varsPart));
				VariablesHelper.SetType(wp.Model, "SELDAZOPopOver", variable);
				aux = new FormVariable(variable, "PopOverControlsSDT");
				yield return aux;
				variable = VariablesHelper.Init(new Variable(varsPart));
				VariablesHelper.SetType(wp.Model, "SELDAZOPopOver.SELDAZOPopOverItem", variable);
				aux = new FormVariable(variable, "PopOverControlsSDTItem");
				yield return aux;
				variable = VariablesHelper.Init(new Variable(varsPart));
				// PopOverSelectedUrl gets its type from the GeneXus Url domain through
				// DomainBasedOn instead of a type name.
				variable.DomainBasedOn = Domain.Get(webFormNode.Part.Model, new QualifiedName("GeneXus", "Url"));
				aux = new FormVariable(variable, "PopOverSelectedUrl");
				yield return aux;
			}

			// Activity-log variables are emitted when either the form's ActivityLogValue is List
			// or any action node has an activity log; both cases yield the same set once.
			if (webFormNode.ActivityLogValue == ActivityLogValue.List || webFormNode.GetActionNodes().Any(action => action.HasActivityLog))
			{
				// Each definition from ActivityLog.Variables() becomes one variable, typed by the
				// definition's TypeName and keyed by its Name.
				foreach (VariableDefinition item in ActivityLog.Variables())
				{
					variable = VariablesHelper.Init(new Variable(varsPart));
					VariablesHelper.SetType(wp.Model, item.TypeName, variable);
					aux = new FormVariable(variable, item.Name);
					yield return aux;
				}
			}

			// Whether a design system applies is decided from the model together with the object's
			// DesignSystem and MasterPage property values.
			KBObject kbObject = webFormNode.Part.KBObject;
			if (DesignSystemManagement.IsDesignSystemApplied(webFormNode.Part.Model, WebPanelProperties.DesignSystem.GetValue(kbObject), WebPanelProperties.MasterPage.GetValue(kbObject)))
			{
				foreach (VariableDefinition item in DesignSystemManagement.DefineOptionsCodeVariables())
				{
					// ApplyTo works on a new Variable that the loop creates for each item.
					variable = VariablesHelper.Init(new Variable(varsPart));
					item.ApplyTo(variable);
					aux = new FormVariable(variable, item.Name);
					yield return aux;
				}
			}
		}
	}
}

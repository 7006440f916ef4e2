/*
 * Declares the variables, methods and controls a generated web panel form can use, through
 * attributes on the partial WebFormNode class, and yields the concrete variable definitions
 * through Variables. Variables is an iterator: each FormVariable pairs a new Variable bound to the
 * given variables part with a name that matches the first argument of a VariableDef attribute.
 * Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList and ActivityListItem are
 * yielded unconditionally. The rest depend on the form's element tree, its grids, the wizard
 * context, the pop-over flag and the activity-log settings, all checked while the sequence is
 * being enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanviRa.Resources;

using LanviRa.Utils;

using Artech.Common.Collections;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.TransactionBuilder;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Variables Definition
	// The first argument of each VariableDef is the key that Variables passes to FormVariable. The
	// third argument can differ from it: StepCompleted maps to "WizardStepCompleted", and the
	// K2BFilterValuesSDT entries carry an {InternalName} placeholder.
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.VV_INTERNAL, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.VV_INTERNAL, "GridStateKey")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.VV_INTERNAL, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.VV_INTERNAL, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.VV_INTERNAL, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.VV_LOCAL, "GridState")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.VV_INTERNAL, "WizardData")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.VV_INTERNAL, "WizardStepCompleted")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.VV_INTERNAL, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.VV_INTERNAL, "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.VV_INTERNAL, "ServerDateVariable")]
	[VariableDef("ConfirmMessage",VariableVisibilityType_Enum.VV_INTERNAL, "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.VV_LOCAL, "ControlsList")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.VV_LOCAL, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.VV_LOCAL, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.VV_LOCAL, "ActivityListItem")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.VV_INTERNAL, "ControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.VV_LOCAL, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.VV_LOCAL, "InCollection")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.VV_INTERNAL, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.VV_LOCAL, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.VV_INTERNAL, "LineSeparatorControlsListItem")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.VV_INTERNAL, "GridColumn")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.VV_INTERNAL, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault",VariableVisibilityType_Enum.VV_INTERNAL,"GridColumnSelectedByDefault")]
	[VariableDef("AttributeName",VariableVisibilityType_Enum.VV_INTERNAL,"AttributeName")]
	[VariableDef("ColumnTitle",VariableVisibilityType_Enum.VV_INTERNAL,"ColumnTitle")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.VV_INTERNAL, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.VV_INTERNAL, "MultipleFilterItem_{InternalName}")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.VV_INTERNAL, "ConfirmationRequired")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.VV_INTERNAL, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.VV_INTERNAL, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.VV_INTERNAL, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.VV_INTERNAL, "PopOverControls")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.VV_INTERNAL, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.VV_INTERNAL, "CurrentColumn")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.VV_INTERNAL, "FoundColumn")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.VV_INTERNAL, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.VV_INTERNAL, "PopOverSelectedUrl")]
	#endregion
	#region Methods Definition
	[MethodDef("Refresh", MethodType_Enum.METHOD_LOCAL, MethodVisibilityType_Enum.MV_NO_USER_CODE, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.METHOD_SUB, MethodVisibilityType_Enum.MV_SUB_USER_CODE, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.METHOD_LOCAL, MethodVisibilityType_Enum.MV_NO_USER_CODE, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.METHOD_SUB, MethodVisibilityType_Enum.MV_SUB_USER_CODE,  "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.METHOD_SUB, MethodVisibilityType_Enum.MV_SUB_USER_CODE, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.METHOD_LOCAL, MethodVisibilityType_Enum.MV_NORMAL, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.METHOD_LOCAL, MethodVisibilityType_Enum.MV_NORMAL, "'ConfirmNo'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.METHOD_LOCAL, MethodVisibilityType_Enum.MV_NO_USER_CODE, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.METHOD_LOCAL, MethodVisibilityType_Enum.MV_NO_USER_CODE, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.METHOD_LOCAL, MethodVisibilityType_Enum.MV_NORMAL, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.METHOD_SUB, MethodVisibilityType_Enum.MV_SUB_USER_CODE, "'U_WizardConfirm'")]
	#endregion
	#region Controls Definition
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "Confirm_Hidden_ActionsTable")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "TableConditionalConfirm")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "I_ButtonConfirmNo")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "LineSeparatorUserControl")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "Section_CondConf_Dialog")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "Section_CondConf_Dialog_Inner")]
	[ControlDef("PopOverSection", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "PopOver_Section")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.CT_TABLE, ControlVisibilityType_Enum.CV_NO_VISIBLE, "PopOver_WC")]
	#endregion
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Because this method uses yield, no condition is evaluated until a caller enumerates the
		// result, and each enumeration creates fresh Variable objects. The order of yields is
		// fixed: unconditional and conditional groups interleave as written, with the wizard,
		// pop-over and activity-log groups coming last.
		public IEnumerable<FormVariable> Variables(VariablesPart varsPart)
		{
			// Every SetSDTType call below resolves its SDT name through webPanel.Model, so the
			// part's KBObject must be a WebPanel for those calls to work.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			// The same local is reassigned to a new Variable before every yield, so no two
			// returned FormVariables share an instance.
			Variable variable = new Variable(varsPart);
			VariableHelper.SetSDTType(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message is typed as the item of the collection SDT GeneXus.Common.Messages through
			// SetSDTItemType, and its model comes from this.KBObject rather than webPanel.
			VariableHelper.SetSDTItemType(variable, this.KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			VariableHelper.SetSDTType(webPanel.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			// A dotted name selects a level inside an SDT, so this variable is typed as the
			// Attribute level of K2BTrnContext and not as the whole structure.
			VariableHelper.SetSDTType(webPanel.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// The contextual help list variables are produced only when the form is generated by
			// the pattern, and only if some control actually carries help text.
			if (this.WebFormGenerator == WebFormGenerators_Enum.PATTERN)
			{
				// The format calls build XPath queries such as
				// //Variable[@ContextualHelpValue!=""], and the same query is built for
				// SDTVariable. The two counts are added together. For example, one Variable with
				// help text and zero SDTVariables gives 1 + 0 > 0, so both list variables are
				// yielded.
				if (this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue")).Count + this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue")).Count > 0)
				{
					variable = new Variable(varsPart);
					VariableHelper.SetSDTType(webPanel.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					VariableHelper.SetSDTType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			VariableHelper.SetSDTType(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// Any stops at the first grid that has grid state. However many grids qualify, this
			// one set of three variables is emitted once and shared among them.
			if (this.SelectGrids().Any((grid) => grid.HasGridState()))
			{
				variable = new Variable(varsPart);
				// GridStateKey gets a plain VARCHAR type, with no SDT, unlike the two grid-state
				// variables that follow it.
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// A single NUMERIC MultiRowCurrentIndex is emitted even when several grids are
			// multi-row editable.
			if (this.SelectGrids().Any((grid) => grid.IsMultiRowEditable()))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// The filter-values SDT and its item are needed once any grid has selection-mode
			// controls.
			if (this.SelectGrids().Any((grid) => grid.HasSelectionModeControls()))
			{
				variable = new Variable(varsPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = new Variable(varsPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				// This check is nested but tested separately over all grids. MultipleFilterItem
				// appears only when some grid has selection-mode controls and some grid, not
				// necessarily the same one, has multiple-value filters.
				if (this.SelectGrids().Any((grid) => grid.HasMultipleValueFilters()))
				{
					variable = new Variable(varsPart);
					VariableHelper.SetSDTType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			// The activity list and its item are yielded for every form, whether or not activity
			// logging applies.
			variable = new Variable(varsPart);
			VariableHelper.SetSDTType(webPanel.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			VariableHelper.SetSDTType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// The three confirmation variables come as a group. They hold the message text as
			// CHARACTER, a Boolean flag and a CHARACTER sub identifier.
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

			// The // query matches a MultipleSelection element at any depth, so one such element
			// anywhere in the form adds the Boolean InCollection.
			if (this.SelectElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// GridColumns and its item type are added only when at least one grid allows its
			// columns to be chosen at runtime.
			if (this.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// A semantic date-range filter needs both a DATE and a DATETIME variable. Both are
			// declared together here.
			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// The wizard block yields WizardData, StepCompleted and, when available, the main
			// wizard SDT. It then adds per-grid item variables and, if any were produced, a shared
			// flag and index.
			if (this.IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				// When GetMainWizardSDT returns null, WizardMainSDT is not yielded, but the loop
				// below still runs.
				var mainSDT = this.GetMainWizardSDT();
				if (mainSDT != null)
				{
					variable = new Variable(varsPart);
					VariableHelper.SetSDT(variable, mainSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections. Only collectionFields is used
				// afterwards, to decide per grid whether selection initialization is generated.
				BaseCollection<string> fields = new BaseCollection<string>();
				BaseCollection<string> collectionFields = new BaseCollection<string>();
				this.GetWizardSDTFields(fields, collectionFields);

				bool includesCollectionItems = false;
				// Each qualifying grid gets its own variable. Its name comes from
				// GetWizardSDTItemInternalName(grid.Name), so the variable names depend on the
				// grid names. Its type is the mainSDT level that GetSDTLevelDefinition picks for
				// that grid.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					if (this.ShouldGenerateSelectionInitialization(grid, collectionFields))
					{
						includesCollectionItems = true;
						string internalName = this.GetWizardSDTItemInternalName(grid.Name);
						variable = new Variable(varsPart);
						VariableHelper.SetSDTLevel(variable, mainSDT, this.GetSDTLevelDefinition(mainSDT, grid.Name));
						yield return new FormVariable(variable, internalName);
					}
				}

				// The flag and the index are emitted once, after the loop, and only if at least
				// one grid item variable was produced. For example, two qualifying grids yield two
				// item variables plus one WizardItemInCollection and one WizardItemIndex, while
				// zero qualifying grids yield neither.
				if (includesCollectionItems)
				{
					variable = new Variable(varsPart);
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			// HasPopOver gates all three pop-over variables: the controls SDT, its item, and the
			// selected URL.
			if (this.HasPopOver)
			{
				variable = new Variable(varsPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// PopOverSelectedUrl takes no SDT or primitive type here. It is based on the Url
				// domain in the GeneXus module, resolved in this node's KBObject model.
				variable.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// The || short-circuits, so when ActivityLogValue is Slow the action nodes are not
			// inspected. Otherwise, one action that logs activity is enough to add the
			// activity-log variables.
			if (this.ActivityLogValue == ActivityLogValue.Slow || this.GetActionNodes().Any((action) => action.LogsActivity()))
			{
				// The names and SDT types come from ActivityLog.Variables(), and each definition
				// yields one variable typed through SetSDTType against the web panel model.
				foreach (VariableDefinition activityVariable in ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					VariableHelper.SetSDTType(webPanel.Model, activityVariable.SDTType, variable);
					yield return new FormVariable(variable, activityVariable.Name);
				}
			}
		}
	}
}

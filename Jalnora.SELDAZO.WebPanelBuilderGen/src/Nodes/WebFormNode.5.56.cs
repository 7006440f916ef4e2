/*
 * Builds, on demand, the list of variables a generated web panel needs, based on the features
 * found in this form's node tree. The attributes on WebFormNode declare the controls, events,
 * subroutines and variables it contributes. GenerateVariables yields a typed Variable for each
 * declared variable name that applies. A few variables are always produced; the rest depend on the
 * generator kind, the grids and their settings, confirmation dialogs, multiple selection,
 * date-range filters and whether the form sits inside a wizard. Each variable is created against
 * the web panel's variable collection and paired with its declared name through FormVariable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Debug;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Services;
using Artech.Common.Text;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Artech.Architecture.Common.UI;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.VariablesGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.FormLayout.UDM;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a logical name with a visibility setting and a generated name. The
	// first argument is the key the code uses: the names passed to FormVariable below match the
	// first argument of the VariableDef entries. Generated names containing {InternalName}, such
	// as K2BFilterValuesSDT_{InternalName}, carry a placeholder rather than a fixed identifier.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.Invisible, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Invisible, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Invisible, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Invisible, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Invisible, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Invisible, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Invisible, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Invisible, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Invisible, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Invisible, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Invisible, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Invisible, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Invisible, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Invisible, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Invisible, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Invisible, "GridColumnSelectedByDefault", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Invisible, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Invisible, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Invisible, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Invisible, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Invisible, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Invisible, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Invisible, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Invisible, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Invisible, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Invisible, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Invisible, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Invisible, "FoundColumn", true)]
    public partial class WebFormNode : BaseDesignerRootNode, 
												IVariablesGenerator, 
												IMethodsGenerator,
												IWebFormGenerator, 
												IRulesGenerator,
												IGetCommands,
                                                INodeGetDefaultValue,
                                                IAbstractWebFormGenerator,
                                                ISelectWebFormGenerator,
                                                INodeIsVisibleProperty,
	                                            ILanviRaPreview,
	                                            IHTMLFormProcessor,
	                                            IDynamicVariablesGenerator
    {
		#region IVariablesGenerator Members

        // This is an iterator, so nothing runs until the caller enumerates, and each condition is
        // checked only when enumeration reaches it. The local var is rebound to a fresh Variable
        // before every yield, so setting the type of one variable never touches one already handed
        // out. Seven variables are always yielded: Window, Message, TrnContext, TrnContextAtt,
        // HttpRequest, ActivityList and ActivityListItem. The others depend on the feature checks,
        // and the wizard block at the end can stop enumeration early.
        IEnumerable<FormVariable> IVariablesGenerator.GenerateVariables(VariablesPart varsPart)
		{
			// The part must belong to a WebPanel. Otherwise wp is null and the first use of
			// wp.Variables throws as soon as enumeration starts.
			WebPanel wp = varsPart.KBObject as WebPanel;

            Variable var = new Variable(wp.Variables);
			VariablesHelper.AssignSDT(wp.Model, "Window", var);
			yield return new FormVariable(var, "Window");

			var = new Variable(wp.Variables);
			// Unlike the SDTs around it, Message is resolved as an SDT inside the named module,
			// using CurrentPart.Model rather than wp.Model.
			VariablesHelper.AssignModuleSDT(var, CurrentPart.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(var, "Message");

			var = new Variable(wp.Variables);
			VariablesHelper.AssignSDT(wp.Model, "K2BTrnContext", var);
			yield return new FormVariable(var, "TrnContext");

			var = new Variable(wp.Variables);
			// A dotted SDT name such as K2BTrnContext.Attribute types the variable as an item
			// level of the parent structure, not as the whole structure. The same pattern is used
			// for every ListItem and Item variable below.
			VariablesHelper.AssignSDT(wp.Model, "K2BTrnContext.Attribute", var);
			yield return new FormVariable(var, "TrnContextAtt");

			// Contextual help variables are considered only for the Abstract web form generator.
			// Other generators skip them even if help values are set.
			if (WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// The formatted queries expand to //Variable[@ContextualHelpValue!=""] and
				// //SDTVariable[@ContextualHelpValue!=""]. They select such nodes anywhere below
				// this form whose contextual help value is not empty.
				IBaseCollection<BaseDesignerNode> helpVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> helpSDTVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// The two counts are summed, so a single match of either kind is enough. For
				// example, 0 variables and 1 SDT variable give 1, and both help variables are
				// produced.
				if (helpVariables.Count + helpSDTVariables.Count > 0)
				{
					var = new Variable(wp.Variables);
					VariablesHelper.AssignSDT(wp.Model, "K2BControlsList", var);
					yield return new FormVariable(var, "ContextualHelpControlsList");

					var = new Variable(wp.Variables);
					VariablesHelper.AssignSDT(wp.Model, "K2BControlsList.ControlsListItem", var);
					yield return new FormVariable(var, "ContextualHelpControlsListItem");
				}
			}

			// The list and its item variable are always produced together, so generated code that
			// iterates the list has both available.
			if (ShouldGenerateLineSeparatorUserControl())
			{
				var = new Variable(wp.Variables);
				VariablesHelper.AssignSDT(wp.Model, "K2BLineSeparatorControlList", var);
				yield return new FormVariable(var, "LineSeparatorControlsList");

				var = new Variable(wp.Variables);
				VariablesHelper.AssignSDT(wp.Model, "K2BLineSeparatorControlList.K2BLineSeparatorControlListItem", var);
				yield return new FormVariable(var, "LineSeparatorControlsListItem");
			}

			var = new Variable(wp.Variables);
			VariablesHelper.AssignSDT(wp.Model, "HttpRequest", var);
			yield return new FormVariable(var, "HttpRequest");

			// SelectGrids() is evaluated again for each check. Any stops at the first grid that
			// matches, so one grid using grid state is enough to add the key, state and
			// filter-value variables once for the whole form.
			if (SelectGrids().Any(UsesGridState))
			{
				var = new Variable(wp.Variables);
				// The grid state key is a plain VARCHAR rather than an SDT.
				var.Type = eDBType.VARCHAR;
				yield return new FormVariable(var, "GridStateKey");

				var = new Variable(wp.Variables);
				VariablesHelper.AssignSDT(wp.Model, "K2BGridState", var);
				yield return new FormVariable(var, "GridState");

				var = new Variable(wp.Variables);
				VariablesHelper.AssignSDT(wp.Model, "K2BGridState.FilterValue", var);
				yield return new FormVariable(var, "GridStateFilterValue");
			}

			if (SelectGrids().Any(UsesMultiRowCurrentIndex))
			{
				var = new Variable(wp.Variables);
				var.Type = eDBType.NUMERIC;
				yield return new FormVariable(var, "MultiRowCurrentIndex");
			}

			// The filter-values SDT and its item are shared by every grid that uses filter values.
			if (SelectGrids().Any(UsesFilterValues))
			{
				var = new Variable(wp.Variables);
				VariablesHelper.AssignSDT(wp.Model, "K2BFilterValuesSDT", var);
				yield return new FormVariable(var, "K2BFilterValuesSDT");

				var = new Variable(wp.Variables);
				VariablesHelper.AssignSDT(wp.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", var);
				yield return new FormVariable(var, "K2BFilterValuesSDTItem");

				// This check sits inside the filter-values block. A grid that uses a
				// multiple-values filter therefore gets MultipleFilterItem only when some grid
				// also satisfies UsesFilterValues.
				if (SelectGrids().Any(UsesMultipleValuesFilter))
				{
					var = new Variable(wp.Variables);
					VariablesHelper.AssignSDT(wp.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", var);
					yield return new FormVariable(var, "MultipleFilterItem");
				}
			}

			// The activity list and its item are yielded unconditionally, whatever the form
			// contains.
			var = new Variable(wp.Variables);
			VariablesHelper.AssignSDT(wp.Model, "K2BActivityList", var);
			yield return new FormVariable(var, "ActivityList");

			var = new Variable(wp.Variables);
			VariablesHelper.AssignSDT(wp.Model, "K2BActivityList.K2BActivityListItem", var);
			yield return new FormVariable(var, "ActivityListItem");

			// Produces the three variables for the conditional confirmation dialog: the message
			// text, the flag that says whether confirmation is needed, and the sub-id.
			if (HasConditionalConfirm())
			{
				var = new Variable(wp.Variables);
				var.Type = eDBType.CHARACTER;
				yield return new FormVariable(var, "ConfirmMessage");

				var = new Variable(wp.Variables);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ConfirmationRequired");

				var = new Variable(wp.Variables);
				var.Type = eDBType.CHARACTER;
				yield return new FormVariable(var, "ConfirmationSubId");
			}

			// The XPath search starts at this node and looks for a MultipleSelection element at
			// any depth. One occurrence anywhere adds a single InCollection flag.
			if (XPath.SelectSingleNode(this, "//MultipleSelection") != null)
			{
				var = new Variable(wp.Variables);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "InCollection");
			}

			// Column-selection variables are added once when at least one grid allows choosing
			// columns at runtime.
			if (FoundGridWithRuntimeSelection())
			{
				var = new Variable(wp.Variables);
				VariablesHelper.AssignSDT(wp.Model, "K2BGridColumns", var);
				yield return new FormVariable(var, "GridColumns");

				var = new Variable(wp.Variables);
				VariablesHelper.AssignSDT(wp.Model, "K2BGridColumns.K2BGridColumnsItem", var);
				yield return new FormVariable(var, "GridColumn");
			}

			// Semantic date-range filters need both the server date and the server date-time, so
			// the two are generated together.
			if (IncludesSemanticDateRangeFilter())
			{
				var = new Variable(wp.Variables);
				var.Type = eDBType.DATE;
				yield return new FormVariable(var, "ServerDateVariable");

				var = new Variable(wp.Variables);
				var.Type = eDBType.DATETIME;
				yield return new FormVariable(var, "ServerNowVariable");
			}

			// Forms outside a wizard end enumeration here. Everything after this point is produced
			// only inside a wizard.
			if (!IsInsideWizard())
				yield break;

			var = new Variable(wp.Variables);
			var.Type = eDBType.CHARACTER;
			yield return new FormVariable(var, "WizardData");

			var = new Variable(wp.Variables);
			var.Type = eDBType.Boolean;
			yield return new FormVariable(var, "StepCompleted");

			// The main wizard structure may be missing. In that case WizardMainSDT is not yielded,
			// but the per-grid selection loop below still runs.
			var wizardMainStructure = GetMainWizardSDT();

			if (wizardMainStructure != null)
			{
				// Wizard SDT variables are constructed from the variables part itself rather than
				// from wp.Variables.
				var = new Variable(varsPart);
				var.AssignSDT(wizardMainStructure);
				yield return new FormVariable(var, "WizardMainSDT");
			}

			// GetWizardSDTFields fills both collections. Only selectionList is consulted below, to
			// decide which grids need a selection item variable.
			BaseCollection<string> fields = new BaseCollection<string>();
			BaseCollection<string> selectionList = new BaseCollection<string>();
			GetWizardSDTFields(fields, selectionList);

			bool hasSelection = false;
			// For each grid that qualifies, a variable is created with the grid's name resolved to
			// an item name. It is typed to the SDT level matching that grid inside the main wizard
			// structure.
			foreach (BaseGridNode grid in SelectGrids())
			{
				if (ShouldGenerateSelectionInitialization(grid, selectionList))
				{
					hasSelection = true;
					string itemName = GetWizardSDTItemInternalName(grid.Name);
					var = new Variable(varsPart);
					var.AssignSDT(wizardMainStructure, GetSDTLevelDefinition(wizardMainStructure, grid.Name));
					yield return new FormVariable(var, itemName);
				}
			}

			// hasSelection makes the shared flag and index variables appear once, after all the
			// item variables, however many grids qualify. For example, two qualifying grids yield
			// two item variables followed by one WizardItemInCollection and one WizardItemIndex.
			if (hasSelection)
			{
				var = new Variable(wp.Variables);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "WizardItemInCollection");

				var = new Variable(wp.Variables);
				var.Type = eDBType.NUMERIC;
				yield return new FormVariable(var, "WizardItemIndex");
			}
		}

        #endregion
	}

}

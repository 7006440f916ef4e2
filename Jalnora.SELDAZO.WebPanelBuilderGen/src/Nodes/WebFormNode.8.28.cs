/*
 * Builds the list of design-time variables a web form needs, each yielded as a FormVariable
 * pairing a new Variable with a key such as "GridState" or "ConfirmMessage". Most keys match the
 * first argument of a VariableDef attribute on the class, which maps the key to the generated
 * name, sometimes with an {InternalName} suffix. Window, Message, TrnContext, TrnContextAtt,
 * HttpRequest, ActivityList and ActivityListItem are yielded on every call. Every other group
 * depends on what the node tree contains, found through SelectElements, SelectElement, SelectGrids
 * and helper predicates. Because the method is an iterator, none of these queries runs until a
 * caller enumerates the result, and each enumeration runs them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Factory;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;

using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Projects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Wizards;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// 		Form Definition
	/// 	
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.GX, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.GX, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.GX, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GX, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GX, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GX, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GX, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.GX, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GX, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GX, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GX, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.GX, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GX, "ControlsListItem", true)]	
	[VariableDef("WizardData", VariableVisibilityType_Enum.GX, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.GX, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GX, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.GX, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.GX, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.GX, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.GX, "GridColumn", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GX, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.GX, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.GX, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.GX, "FoundColumn", true)]

	[VariableDef("StepCompleted", VariableVisibilityType_Enum.GX, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.GX, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GX, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GX, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GX, "WizardItemInCollection", true)]
	
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.GX, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.GX, "PopOverControlsItem", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.GX, "PopOverSelectedUrl", true)]

	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode
        , IVariablesGenerator
        , IMethodsGenerator
        , IWebFormGenerator
        , IRulesGenerator
        , IGetCommands
        , INodeGetDefaultValue
        , IAbstractWebFormGenerator
        , ISelectWebFormGenerator
        , INodeIsVisibleProperty
        , ILanviRaPreview
		, IHTMLFormProcessor
		, IDynamicVariablesGenerator
		, IPopOverGenerator
		, IForm
	{

		#region Variables

		// Precondition: varsPart must belong to a WebPanel. Each group is independent, so a form
		// with no grids, wizard or pop-overs still gets the seven unconditional variables.
		public IEnumerable<FormVariable> GetFormVariables(VariablesPart varsPart)
		{
			// If the owning object is not a WebPanel, the cast yields null and the first
			// webPanel.Model access throws when enumeration reaches it.
			WebPanel webPanel = varsPart.KBObject as WebPanel;

			// The same local is reassigned before each yield, and every yield wraps a freshly
			// constructed Variable, so objects already handed to the caller are not changed by
			// later steps.
			Variable variable;
			// Window
			variable = new Variable(varsPart);
			VariablesHelper.SetTypeByName(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			// Message
			variable = new Variable(varsPart);
			// The Message variable is typed from the external GeneXus.Common.Messages type rather
			// than through SetTypeByName, using the model of this node's KBObject.
			VariablesHelper.SetExternalType(variable, this.KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			// Transaction context
			variable = new Variable(varsPart);
			VariablesHelper.SetTypeByName(webPanel.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			// The dotted name selects the Attribute level inside K2BTrnContext, which gives a
			// variable for a single item of that structure.
			VariablesHelper.SetTypeByName(webPanel.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// Context help
			if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// The filter matches Variable nodes at any depth whose ContextualHelpValue
				// attribute is not empty; the next line repeats the query for SDTVariable nodes.
				IBaseCollection<BaseDesignerNode> helpVariables = SelectElements(String.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> helpSDTVariables = SelectElements(String.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// For example, one Variable with help text and no SDTVariable with help text gives
				// 1 + 0 = 1, so both control-list variables are added; with no help text anywhere
				// neither is added.
				if (helpVariables.Count + helpSDTVariables.Count > 0)
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetTypeByName(webPanel.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					VariablesHelper.SetTypeByName(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			VariablesHelper.SetTypeByName(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// Grid state
			if (SelectGrids().Any(UsesGridState))
			{
				variable = new Variable(varsPart);
				// GridStateKey gets a plain VARCHAR type, while the other two grid-state variables
				// take SDT types by name.
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				VariablesHelper.SetTypeByName(webPanel.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				VariablesHelper.SetTypeByName(webPanel.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// MultiRowCurrentIndex
			if (SelectGrids().Any(IsMultiRowGrid))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// Filters
			if (SelectGrids().Any(HasFilters))
			{
				variable = new Variable(varsPart);
				VariablesHelper.SetTypeByName(webPanel.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = new Variable(varsPart);
				VariablesHelper.SetTypeByName(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				// This check is nested, so MultipleFilterItem appears only when some grid also
				// satisfies HasFilters; a form where no grid satisfies HasFilters gets none of the
				// three filter variables.
				if (SelectGrids().Any(HasMultipleValuesFilters))
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetTypeByName(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			// Saved grid views
			if (SelectGrids().Any(HasSavedGridViews))
			{
				variable = new Variable(varsPart);
				// The type name includes the module qualifier "LanviRa.IntegrationProcedures"
				// after the comma.
				VariablesHelper.SetTypeByName(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			// Activity list
			variable = new Variable(varsPart);
			VariablesHelper.SetTypeByName(webPanel.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			VariablesHelper.SetTypeByName(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// Conditional confirmation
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

			// Multiple selection
			if (SelectElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// Runtime column selection
			if (FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				VariablesHelper.SetTypeByName(webPanel.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				VariablesHelper.SetTypeByName(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// Server Date / Server Now
			if (IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// Wizard Variables
			if (IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				// GetMainWizardSDT may return null, in which case WizardMainSDT is skipped; the
				// per-grid loop below still uses mainWizardSDT as the parent type for its item
				// variables.
				Variable mainWizardSDT = GetMainWizardSDT();
				if (mainWizardSDT != null)
				{
					variable = new Variable(varsPart);
					// CopyType gives WizardMainSDT the same type as the variable returned by
					// GetMainWizardSDT instead of resolving a type by name.
					VariablesHelper.CopyType(variable, mainWizardSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections; only wizardItems is read here, as
				// input to the per-grid check.
				BaseCollection<string> wizardFields = new BaseCollection<string>();
				BaseCollection<string> wizardItems = new BaseCollection<string>();
				GetWizardSDTFields(wizardFields, wizardItems);

				bool selectionInitializationRequired = false;
				// Each grid is tested separately, so one item variable is yielded for each grid
				// that ShouldGenerateSelectionInitialization accepts.
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (ShouldGenerateSelectionInitialization(grid, wizardItems))
					{
						selectionInitializationRequired = true;
						// The item variable's key comes from the grid's RefId, so unlike the fixed
						// keys above it has no matching VariableDef attribute.
						string itemName = GetWizardSDTItemInternalName((string)grid.RefId);

						variable = new Variable(varsPart);
						// SetSDTLevelType gives the variable the level of the main wizard SDT that
						// GetSDTLevelDefinition finds for the same RefId used for its name.
						VariablesHelper.SetSDTLevelType(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, (string)grid.RefId));
						yield return new FormVariable(variable, itemName);
					}
				}

				// The flag keeps the two helper variables to a single copy. For example, two
				// qualifying grids give two item variables followed by one WizardItemInCollection
				// and one WizardItemIndex, while no qualifying grid gives neither helper.
				if (selectionInitializationRequired)
				{
					variable = new Variable(varsPart);
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			// Pop over
			if (HasPopOverControls())
			{
				variable = new Variable(varsPart);
				VariablesHelper.SetTypeByName(webPanel.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				VariablesHelper.SetTypeByName(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// PopOverSelectedUrl is based on the GeneXus Url domain, taking its type from that
				// domain instead of setting eDBType or a type name.
				variable.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// Activity log
			if (this.ActivityLogValue == ActivityLogValue.Enabled || GetActionNodes().Any(LogsActivity))
			{
				// ActivityLog.Variables supplies both the type name and the key for each variable,
				// so this loop adds whatever definitions it returns, none when it returns none.
				foreach (VariableDefinition definition in ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					VariablesHelper.SetTypeByName(webPanel.Model, definition.TypeName, variable);
					// The definition's Name is cast to string because FormVariable takes the key
					// as a string.
					yield return new FormVariable(variable, (string)definition.Name);
				}
			}
		}

        #endregion Variables
    }

}

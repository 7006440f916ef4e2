/*
 * Declares the designer metadata of the web form root node and builds the list of variables that a
 * web panel's variables part needs. The class attributes name the events, sections, controls and
 * variables that the node can generate. GetVariables is an iterator that yields FormVariable
 * pairs: a new typed variable and the key it is registered under. Window, Message, TrnContext,
 * TrnContextAtt, HttpRequest, ActivityList and ActivityListItem are always produced. Other groups
 * depend on what the node tree holds, such as grids with saved state, filter summaries,
 * conditional confirmation, wizards, pop-overs or activity logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Nodes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Providers;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Controls;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;
using Artech.Core.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef below pairs the key that GetVariables passes to FormVariable with a
	// visibility and a generated name, and the two can differ. For example, the key
	// ContextualHelpControlsList is generated as ControlsList, and StepCompleted is generated as
	// WizardStepCompleted. Names that contain {InternalName}, such as
	// K2BFilterValuesSDT_{InternalName}, carry that placeholder in the attribute text.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[MethodDef("Start", MethodType_Enum.@event, MethodVisibilityType_Enum.protected_internal, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.@event, MethodVisibilityType_Enum.protected_internal, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.section, MethodVisibilityType_Enum.invisible, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.section, MethodVisibilityType_Enum.invisible, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.section, MethodVisibilityType_Enum.invisible, "'U_OpenPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.section, MethodVisibilityType_Enum.invisible, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.@event, MethodVisibilityType_Enum.protected_internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.@event, MethodVisibilityType_Enum.protected_internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.@event, MethodVisibilityType_Enum.private_public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.@event, MethodVisibilityType_Enum.private_public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.@event, MethodVisibilityType_Enum.private_public, "'ConfirmNo'", true)]

	[ControlDef("PopOverUserControlName", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "PopOver_WC", true)]

	[ControlDef("PopOverSection", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.none, ControlVisibilityType_Enum.invisible, "ContextHelpUserControl", true)]

	[VariableDef("Message", VariableVisibilityType_Enum.web, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.web, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.web, "TrnContextAtt", false)]

	[VariableDef("Window", VariableVisibilityType_Enum.web, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.system, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.system, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.web, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.web, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.system, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.web, "GridStateKey", true)]

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.web, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.web, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.system, "ConfirmationSubId", true)]

	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.system, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.system, "ActivityList", true)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.system, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.web, "LineSeparatorControlsListItem", true)]

	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.web, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.web, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.system, "ControlsList", true)]

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.web, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.web, "AttributeName", true)]

	[VariableDef("GridColumns", VariableVisibilityType_Enum.web, "GridColumns", true)]

	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.web, "PopOverSelectedUrl", true)]

	[VariableDef("FoundColumn", VariableVisibilityType_Enum.web, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.web, "ColumnTitle", true)]

	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.web, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.web, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.web, "K2BFilterValuesSDT_{InternalName}", true)]

	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.web, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.web, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.web, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.web, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.web, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.web, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.web, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.web, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.web, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.web, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region IVariablesGenerator Members

		// Because this is an iterator, its body runs only as the caller enumerates it, and each
		// condition is checked against the node tree at that moment. The order of the yields
		// follows the order of the blocks below, and a group of related variables is yielded only
		// when its feature test passes.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varsPart)
		{
			// One local is reused throughout, but a new Variable is created before each yield, so
			// a variable already handed to the caller is not changed by later steps.
			Jalnora.Genexus.Common.Variable newVar;
			// The cast uses as, so varsPart.KBObject must be a WebPanel. Its Model is read before
			// the first yield, when the Window type is resolved.
			WebPanel currentWP = varsPart.KBObject as WebPanel;

			newVar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetVariableType(currentWP.Model, "Window", newVar);
			yield return new FormVariable(newVar, "Window");

			newVar = new Jalnora.Genexus.Common.Variable(varsPart);
			// Message gets its type from a module-qualified name, GeneXus.Common.Messages with
			// Message, through SetModuleType. The other variables get a plain type name through
			// SetVariableType.
			VariableHelper.SetModuleType(newVar, this.KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(newVar, "Message");

			newVar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetVariableType(currentWP.Model, "K2BTrnContext", newVar);
			yield return new FormVariable(newVar, "TrnContext");

			newVar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetVariableType(currentWP.Model, "K2BTrnContext.Attribute", newVar);
			yield return new FormVariable(newVar, "TrnContextAtt");

			// The contextual help list variables are considered only for the AppLayer3 web form
			// generator. With any other generator this block adds nothing, even if help values are
			// set.
			if (this.WebFormGenerator == WebFormGenerators_Enum.AppLayer3)
			{
				// The selector matches every Variable element anywhere under this node whose
				// ContextualHelpValue attribute is not empty. The next line does the same for
				// SDTVariable elements.
				IBaseCollection<BaseDesignerNode> helpVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> helpSDTVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// One match of either kind is enough. For example, zero plain variables and one
				// SDT variable with help gives a sum of 1, and both list variables are yielded.
				if (helpVariables.Count + helpSDTVariables.Count > 0)
				{
					newVar = new Jalnora.Genexus.Common.Variable(varsPart);
					VariableHelper.SetVariableType(currentWP.Model, "K2BControlsList", newVar);
					yield return new FormVariable(newVar, "ContextualHelpControlsList");

					newVar = new Jalnora.Genexus.Common.Variable(varsPart);
					VariableHelper.SetVariableType(currentWP.Model, "K2BControlsList.ControlsListItem", newVar);
					yield return new FormVariable(newVar, "ContextualHelpControlsListItem");
				}
			}

			// The line separator list and its item are yielded together, and only when
			// ShouldGenerateLineSeparatorUserControl reports that the user control is needed.
			if (this.ShouldGenerateLineSeparatorUserControl())
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BLineSeparatorControlList", newVar);
				yield return new FormVariable(newVar, "LineSeparatorControlsList");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BLineSeparatorControlList.K2BLineSeparatorControlListItem", newVar);
				yield return new FormVariable(newVar, "LineSeparatorControlsListItem");
			}

			newVar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetVariableType(currentWP.Model, "HttpRequest", newVar);
			yield return new FormVariable(newVar, "HttpRequest");

			// Any stops at the first grid that saves its state, so one such grid is enough to add
			// all three grid state variables once for the whole form.
			if (this.SelectGrids().Any(grid => grid.SavesGridState))
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				// GridStateKey is typed directly as VARCHAR rather than through a named structured
				// type like its two companions.
				newVar.DBType = eDBType.VARCHAR;
				yield return new FormVariable(newVar, "GridStateKey");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BGridState", newVar);
				yield return new FormVariable(newVar, "GridState");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BGridState.FilterValue", newVar);
				yield return new FormVariable(newVar, "GridStateFilterValue");
			}

			// MultiRowCurrentIndex is a single NUMERIC variable shared by every grid that has
			// multi-row selection.
			if (this.SelectGrids().Any(grid => grid.HasMultiRowSelection))
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				newVar.DBType = eDBType.NUMERIC;
				yield return new FormVariable(newVar, "MultiRowCurrentIndex");
			}

			// The filter summary SDT and its item are yielded once when any grid has a filter
			// summary.
			if (this.SelectGrids().Any(grid => grid.HasFilterSummary))
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BFilterValuesSDT", newVar);
				yield return new FormVariable(newVar, "K2BFilterValuesSDT");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", newVar);
				yield return new FormVariable(newVar, "K2BFilterValuesSDTItem");

				// This test is nested inside the filter summary block, so MultipleFilterItem needs
				// a grid with a filter summary and a grid with multiple-value filters. The two Any
				// calls are independent, so these can be different grids.
				if (this.SelectGrids().Any(grid => grid.HasMultipleValueFilters))
				{
					newVar = new Jalnora.Genexus.Common.Variable(varsPart);
					VariableHelper.SetVariableType(currentWP.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", newVar);
					yield return new FormVariable(newVar, "MultipleFilterItem");
				}
			}

			// The activity list and its item are yielded on every call, whatever the
			// ActivityLogValue setting and whether any action logs activity.
			newVar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetVariableType(currentWP.Model, "K2BActivityList", newVar);
			yield return new FormVariable(newVar, "ActivityList");

			newVar = new Jalnora.Genexus.Common.Variable(varsPart);
			VariableHelper.SetVariableType(currentWP.Model, "K2BActivityList.K2BActivityListItem", newVar);
			yield return new FormVariable(newVar, "ActivityListItem");

			// The three conditional confirmation variables are yielded together: a CHARACTER
			// message, a Boolean flag and a CHARACTER sub id.
			if (this.HasConditionalConfirm())
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				newVar.DBType = eDBType.CHARACTER;
				yield return new FormVariable(newVar, "ConfirmMessage");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				newVar.DBType = eDBType.Boolean;
				yield return new FormVariable(newVar, "ConfirmationRequired");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				newVar.DBType = eDBType.CHARACTER;
				yield return new FormVariable(newVar, "ConfirmationSubId");
			}

			// The path //MultipleSelection searches the whole node tree, so a MultipleSelection
			// element at any depth adds the Boolean InCollection variable.
			if (this.SelectSingleElement("//MultipleSelection") != null)
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				newVar.DBType = eDBType.Boolean;
				yield return new FormVariable(newVar, "InCollection");
			}

			// GridColumns and GridColumn are yielded as a collection type and its item type when
			// FoundGridWithRuntimeSelection finds a grid whose columns can be selected at runtime.
			if (this.FoundGridWithRuntimeSelection())
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BGridColumns", newVar);
				yield return new FormVariable(newVar, "GridColumns");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BGridColumns.K2BGridColumnsItem", newVar);
				yield return new FormVariable(newVar, "GridColumn");
			}

			// A semantic date range filter adds two variables: a DATE variable and a DATETIME
			// variable, ServerDateVariable and ServerNowVariable.
			if (this.IncludesSemanticDateRangeFilter())
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				newVar.DBType = eDBType.DATE;
				yield return new FormVariable(newVar, "ServerDateVariable");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				newVar.DBType = eDBType.DATETIME;
				yield return new FormVariable(newVar, "ServerNowVariable");
			}

			// Inside a wizard, WizardData and StepCompleted are always yielded. The rest of this
			// block depends on the main wizard SDT and on the grids.
			if (this.IsInsideWizard())
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				newVar.DBType = eDBType.CHARACTER;
				yield return new FormVariable(newVar, "WizardData");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				newVar.DBType = eDBType.Boolean;
				yield return new FormVariable(newVar, "StepCompleted");

				string wizardMainSDT = this.GetMainWizardSDT();
				// When GetMainWizardSDT returns null, WizardMainSDT is not yielded, and the steps
				// after it still run.
				if (wizardMainSDT != null)
				{
					newVar = new Jalnora.Genexus.Common.Variable(varsPart);
					// This variable takes its type by assigning the SDT name to TypeName directly,
					// rather than by looking it up through VariableHelper.
					newVar.TypeName = wizardMainSDT;
					yield return new FormVariable(newVar, "WizardMainSDT");
				}

				Jalnora.Common.Collections.BaseCollection<string> attributesSent = new Jalnora.Common.Collections.BaseCollection<string>();
				Jalnora.Common.Collections.BaseCollection<string> selectionAttributes = new Jalnora.Common.Collections.BaseCollection<string>();
				// GetWizardSDTFields fills both collections that were passed in. Only
				// selectionAttributes is used in the per-grid test below.
				this.GetWizardSDTFields(attributesSent, selectionAttributes);

				// This flag lets the shared helper variables be yielded only once after the loop,
				// however many grids qualify.
				bool foundSelection = false;
				foreach (BaseGridNode bgNode in this.SelectGrids())
				{
					// Each grid that passes ShouldGenerateSelectionInitialization against the
					// selection attributes gets its own variable.
					if (this.ShouldGenerateSelectionInitialization(bgNode, selectionAttributes))
					{
						foundSelection = true;
						// The variable name comes from the grid name, and its type comes from the
						// level of the main wizard SDT that matches that grid. For example, two
						// qualifying grids give two item variables and one pair of
						// WizardItemInCollection and WizardItemIndex.
						string sdtName = this.GetWizardSDTItemInternalName(bgNode.Name);
						newVar = new Jalnora.Genexus.Common.Variable(varsPart);
						VariableHelper.SetTypeFromLevel(newVar, wizardMainSDT, this.GetSDTLevelDefinition(wizardMainSDT, bgNode.Name));
						yield return new FormVariable(newVar, sdtName);
					}
				}

				if (foundSelection)
				{
					newVar = new Jalnora.Genexus.Common.Variable(varsPart);
					newVar.DBType = eDBType.Boolean;
					yield return new FormVariable(newVar, "WizardItemInCollection");

					newVar = new Jalnora.Genexus.Common.Variable(varsPart);
					newVar.DBType = eDBType.NUMERIC;
					yield return new FormVariable(newVar, "WizardItemIndex");
				}
			}

			// When PopOverHelper.HasPopOver finds a pop-over, the K2BPopOver collection, its item
			// type and a URL variable are yielded.
			if (PopOverHelper.HasPopOver(this))
			{
				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BPopOver", newVar);
				yield return new FormVariable(newVar, "PopOverControlsSDT");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableHelper.SetVariableType(currentWP.Model, "K2BPopOver.K2BPopOverItem", newVar);
				yield return new FormVariable(newVar, "PopOverControlsSDTItem");

				newVar = new Jalnora.Genexus.Common.Variable(varsPart);
				// PopOverSelectedUrl gets no data type of its own. It is based on the Url domain
				// of the GeneXus module, which is looked up in this object's model.
				newVar.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(newVar, "PopOverSelectedUrl");
			}

			// Activity log variables are added when the panel-level setting is True or when any
			// action node logs activity. The || skips scanning the action nodes when the setting
			// is already True.
			if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.True || this.GetActionNodes().Any(action => action.LogsActivity))
			{
				// LanviRa.Utils.ActivityLog.Variables supplies each variable's name and type
				// string. Each type is resolved through SetVariableType, and each variable is
				// yielded under the name given by its definition.
				foreach (LanviRa.Utils.VariableDefinition varDefinition in LanviRa.Utils.ActivityLog.Variables())
				{
					newVar = new Jalnora.Genexus.Common.Variable(varsPart);
					VariableHelper.SetVariableType(currentWP.Model, varDefinition.Type, newVar);
					yield return new FormVariable(newVar, varDefinition.Name);
				}
			}
		}

		#endregion
	}

}

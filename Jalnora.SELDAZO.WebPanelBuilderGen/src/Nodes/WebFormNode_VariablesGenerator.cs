/*
 * Builds the variable list that a generated web panel needs, as the IVariablesGenerator side of
 * the WebFormNode partial class. The class attributes declare the logical names of variables,
 * methods and controls, and the second argument of each FormVariable yielded below reuses those
 * variable names. GetVariables first yields a fixed base set, then adds groups only when the
 * node's tree calls for them, such as grids with state, filters or column selection, conditional
 * confirms, wizards, popovers, activity logging or a design system. Each entry gets a new Variable
 * bound to the same VariablesPart. Its type is set in one of three ways: by EncodeVariable from a
 * type name, by a direct eDBType, or by an SDT helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef's first argument is the logical name that GetVariables passes to
	// FormVariable, and the third is a generated name that can differ from it, as StepCompleted
	// maps to WizardStepCompleted. Names such as SELDAZOFilterValuesSDT_{InternalName} carry a
	// placeholder, and a few entries such as Guid, Session and OutFile give only the logical name.
	// Two declared variables, ModalEventReturnValues and FoundColumn, are not yielded by
	// GetVariables, so adding a variable here alone does not make it appear in the generated
	// panel.
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Variables generator

		// An explicit interface implementation, so it can be reached only through an
		// IVariablesGenerator reference. It is an iterator: no code runs until the result is
		// enumerated, and every new enumeration evaluates all the conditions again against the
		// current node tree. varPart must belong to a WebPanel. Otherwise the as cast gives null
		// and the first webPanel.Model access throws when enumeration begins.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			var webPanel = varPart.KBObject as WebPanel;

			// A new Variable is created for every entry, because each yielded FormVariable keeps
			// the instance it was given. Reusing and changing one instance would change entries
			// that were already yielded.
			var variable = new Variable(varPart);
			// EncodeVariable resolves the type name against the web panel's model and sets the
			// variable's type from it, so the named type must exist in that model.
			EncodeVariable(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varPart);
			// Message is typed through SetSDTLevelType, which takes an SDT qualified name plus a
			// level, and it resolves against Part.Model rather than webPanel.Model.
			SetSDTLevelType(variable, Part.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varPart);
			EncodeVariable(webPanel.Model, "SELDAZOTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varPart);
			// The dotted name points at the Attribute level inside SELDAZOTrnContext, so
			// TrnContextAtt holds one item of that structure rather than the whole context.
			EncodeVariable(webPanel.Model, "SELDAZOTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// The contextual help list is produced only under the Abstract web form generator. Any
			// other generator skips these two variables even when help values are set.
			if (WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// The XPath queries match Variable and SDTVariable nodes anywhere in the tree
				// whose ContextualHelpValue attribute is not empty. Union merges the two sets, and
				// Any stops at the first match, so one help-enabled variable is enough to add both
				// list variables.
				IEnumerable<BaseDesignerNode> helpVariables = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
				IEnumerable<BaseDesignerNode> helpSDTVariables = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
				if (helpVariables.Union(helpSDTVariables).Any())
				{
					variable = new Variable(varPart);
					EncodeVariable(webPanel.Model, "SELDAZOControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varPart);
					EncodeVariable(webPanel.Model, "SELDAZOControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varPart);
			EncodeVariable(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// SelectGrids is called again for each grid feature test. Each Any stops at the first
			// grid that has the feature, so a single grid with state adds all three grid-state
			// variables once, whatever the grid count.
			if (SelectGrids().Any(grid => grid.HasGridState()))
			{
				variable = new Variable(varPart);
				// GridStateKey gets a plain character type directly instead of an encoded type
				// name, and both MultiRowCurrentIndex and the wizard index get NUMERIC the same
				// way.
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varPart);
				EncodeVariable(webPanel.Model, "SELDAZOGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varPart);
				EncodeVariable(webPanel.Model, "SELDAZOGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			if (SelectGrids().Any(grid => grid.HasMultiRowSelection()))
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// The filter group yields the filter values collection and its item type. The
			// multiple-values item is nested inside, so it is added only when some grid has
			// filters and some grid has a multiple-values filter.
			if (SelectGrids().Any(grid => grid.HasFilters()))
			{
				variable = new Variable(varPart);
				// The description is cleared before encoding, and only the two filter SDT
				// variables do this.
				variable.Description = string.Empty;
				EncodeVariable(webPanel.Model, "SELDAZOFilterValuesSDT", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDT");

				variable = new Variable(varPart);
				variable.Description = string.Empty;
				EncodeVariable(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "SELDAZOFilterValuesSDTItem");

				if (SelectGrids().Any(grid => grid.HasMultipleValuesFilter()))
				{
					variable = new Variable(varPart);
					EncodeVariable(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			if (SelectGrids().Any(grid => grid.HasSavedGridViews()))
			{
				variable = new Variable(varPart);
				// This type name has a second, comma-separated segment, unlike the other
				// EncodeVariable names in this method.
				EncodeVariable(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}

			// ActivityList and its item are yielded with no condition, so every web panel gets
			// them regardless of its content.
			variable = new Variable(varPart);
			EncodeVariable(webPanel.Model, "SELDAZOActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varPart);
			EncodeVariable(webPanel.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// The three conditional-confirm variables always come as a set. ConfirmMessage and
			// ConfirmationSubId are VARCHAR, and ConfirmationRequired is Boolean.
			if (HasConditionalConfirm())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "ConfirmMessage");

				variable = new Variable(varPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "ConfirmationRequired");

				variable = new Variable(varPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "ConfirmationSubId");
			}

			// A MultipleSelection node anywhere under this node is enough to add InCollection,
			// independent of the grid checks above.
			if (SelectSingleNode("//MultipleSelection") != null)
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			if (this.FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varPart);
				EncodeVariable(webPanel.Model, "SELDAZOGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varPart);
				EncodeVariable(webPanel.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			if (this.FoundGridWithGridConfiguration())
			{
				variable = new Variable(varPart);
				EncodeVariable(webPanel.Model, "SELDAZOGridConfiguration", variable);
				yield return new FormVariable(variable, "GridConfiguration");
			}

			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// The wizard variables are produced only when this web panel sits inside a wizard.
			// WizardData and StepCompleted are always part of that group, and the rest depend on
			// the wizard SDT.
			if (IsInsideWizard())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				// When GetMainWizardSDT returns null, WizardMainSDT is skipped, but the same
				// wizardSDTName is still passed to the per-grid item typing below.
				string wizardSDTName = GetMainWizardSDT();
				if (wizardSDTName != null)
				{
					variable = new Variable(varPart);
					SetSDTType(variable, wizardSDTName);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				// GetWizardSDTFields fills both collections. Only selectionFields is read here, to
				// decide which grids need a selection item variable.
				var wizardFields = new BaseCollection<string>();
				var selectionFields = new BaseCollection<string>();
				GetWizardSDTFields(wizardFields, selectionFields);

				// inCollection records whether at least one grid produced an item variable. The
				// two shared helpers below are emitted once after the loop, not once per grid.
				bool inCollection = false;
				foreach (BaseGridNode gridNode in SelectGrids())
				{
					if (!ShouldGenerateSelectionInitialization(gridNode, selectionFields))
						continue;

					inCollection = true;
					// Each qualifying grid gets its own item variable, named from its grid name
					// and typed from that grid's level of the wizard SDT. With two qualifying
					// grids this yields two item variables, then one WizardItemInCollection and
					// one WizardItemIndex.
					string wizardSDTItemName = GetWizardSDTItemInternalName(gridNode.GridName);
					variable = new Variable(varPart);
					SetSDTItemType(variable, wizardSDTName, GetSDTLevelDefinition(wizardSDTName, gridNode.GridName));
					yield return new FormVariable(variable, wizardSDTItemName);
				}

				if (inCollection)
				{
					variable = new Variable(varPart);
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varPart);
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			if (this.HasPopOverControls())
			{
				variable = new Variable(varPart);
				EncodeVariable(webPanel.Model, "SELDAZOPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varPart);
				EncodeVariable(webPanel.Model, "SELDAZOPopOver.SELDAZOPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varPart);
				// PopOverSelectedUrl is typed by basing it on the GeneXus Url domain rather than
				// by setting an eDBType or encoding a type name.
				variable.DomainBasedOn = Domain.Get(Part.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// Activity logging is on if the panel-level value is On or if any action node has its
			// own activity log. The || short-circuits, so the action nodes are scanned only when
			// the panel-level value is not On.
			if (ActivityLogValue == ActivityLogValue.On || GetActionNodes().Any(action => action.HasActivityLog()))
			{
				// ActivityLog.Variables supplies both the type name and the logical name for each
				// variable, so this part of the output is driven entirely by that list.
				foreach (VariableDefinition varDef in ActivityLog.Variables())
				{
					variable = new Variable(varPart);
					EncodeVariable(webPanel.Model, varDef.TypeName, variable);
					yield return new FormVariable(variable, varDef.AttributeName);
				}
			}

			KBObject partObject = Part.KBObject;
			// The design-system check takes the model together with the master page and template
			// property values of the part's object. The option variables are added only when that
			// combination uses a design system.
			if (DesignSystemManagement.UsesDesignSystem(Part.Model, WebPanelProperties.MasterPage.GetValue(partObject), WebPanelProperties.Template.GetValue(partObject)))
			{
				foreach (VariableDefinition varDef in DesignSystemManagement.DefineOptionsCodeVariables())
				{
					variable = new Variable(varPart);
					// These variables are set up by the definition's own ApplyTo rather than by
					// EncodeVariable, so whatever ApplyTo sets on the Variable is what gets
					// generated.
					varDef.ApplyTo(variable);
					yield return new FormVariable(variable, varDef.AttributeName);
				}
			}
		}

		#endregion
	}
}

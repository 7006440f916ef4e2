/*
 * Builds the set of form-level variables a generated web panel needs, as a lazy sequence of
 * FormVariable values that each pair a typed Variable with a logical name. A few variables are
 * always produced: window, messages, transaction context, activity list and HTTP request. The rest
 * appear only when the node tree holds the feature that uses them, such as grids with state or
 * saved views, filters with values, conditional confirmation, wizard steps, pop-overs, activity
 * logging or an enabled design system. Every fixed name passed to FormVariable here also appears
 * as the first argument of a VariableDef attribute on the class. Because the method is an
 * iterator, nothing runs until a caller enumerates it, and each enumeration re-queries the tree
 * and builds fresh Variable instances.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
using Variable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes pair a logical name with a generated
	// name, a visibility and a flag. Some generated names carry an {InternalName} placeholder, so
	// those names vary with the node. The logical names are the ones that GetVariables passes to
	// FormVariable.
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[MethodDef("Start", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.UserControlProcedureCall, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserControlProcedureCall, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserControlProcedureCall, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Procedure, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Procedure, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserControlProcedureCall, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.None, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Procedure, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
								       INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Yields variables in a fixed order: the unconditional context variables first, then each
		// feature group when its condition holds, and HTTP request last. Each group is emitted at
		// most once no matter how many nodes trigger it; the only exception is the wizard block,
		// which adds one item variable per qualifying grid. A single Variable local is reassigned
		// to a new instance before every yield, so a FormVariable a caller already holds is never
		// changed by later steps.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The owning KB object is taken as a WebPanel, and its Model is what most SetSDTType
			// calls below resolve type names against.
			WebPanel webPanel = varPart.KBObject as WebPanel;

			// These four variables are produced for every panel, with no condition. They are not
			// passed through SetDefaultProperties, unlike most variables further down.
			Variable variable = new Variable(varPart);
			VariableHelper.SetSDTType(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varPart);
			// Message is resolved by module, from the "GeneXus.Common.Messages" module plus the
			// "Message" type, instead of by a plain SDT name.
			VariableHelper.SetModuleSDTType(variable, Part.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varPart);
			VariableHelper.SetSDTType(webPanel.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varPart);
			VariableHelper.SetSDTType(webPanel.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			#region Contextual help
			// Contextual help applies only under the ThemeClassic generator. Under any other
			// generator these two list variables are never emitted, even when help values exist.
			if (WebFormGenerator == WebFormGenerators_Enum.ThemeClassic)
			{
				// The queries select Variable and SDTVariable nodes anywhere in the tree whose
				// ContextualHelpValue attribute is not empty.
				IEnumerable<VariableNode> variablesWithHelp = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
				IEnumerable<BaseDesignerNode> sdtVariablesWithHelp = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
				// The union lets both node kinds be checked as BaseDesignerNode, and Any stops at
				// the first match. For example, one SDTVariable with help text and zero plain
				// Variables is enough to emit both list variables.
				if (variablesWithHelp.Union<BaseDesignerNode>(sdtVariablesWithHelp).Any())
				{
					variable = new Variable(varPart);
					VariableHelper.SetSDTType(webPanel.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varPart);
					VariableHelper.SetSDTType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}
			#endregion

			#region Grids and filters
			// With three grids of which only one has state, the key, state and filter-value
			// variables are still emitted exactly once, because the group depends only on whether
			// any grid qualifies.
			if (SelectGrids().Any(GridHasState))
			{
				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				// GridStateKey is typed as a plain VARCHAR rather than an SDT, unlike the other
				// two variables in this group.
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "GridStateKey");

				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				VariableHelper.SetSDTType(webPanel.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				VariableHelper.SetSDTType(webPanel.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// A single numeric index is shared by all grids that use multi-row selection.
			if (SelectGrids().Any(GridHasMultiRowSelection))
			{
				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// Filter value variables appear once some filter has values.
			if (SelectFilters().Any(FilterHasValues))
			{
				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				// The description is cleared after SetDefaultProperties, so whatever that call set
				// is blanked before the SDT type is applied.
				variable.Description = string.Empty;
				VariableHelper.SetSDTType(webPanel.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				variable.Description = string.Empty;
				VariableHelper.SetSDTType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				// MultipleFilterItem needs both conditions: some filter with values for the outer
				// check, and some filter with multiple values here. The two may be different
				// filters.
				if (SelectFilters().Any(FilterHasMultipleValues))
				{
					variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
					VariableHelper.SetSDTType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			if (SelectGrids().Any(GridHasSavedViews))
			{
				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				// The type name passed here includes a comma-separated suffix. The string goes to
				// SetSDTType unchanged.
				VariableHelper.SetSDTType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}
			#endregion

			#region Activity list
			// The activity list pair is produced for every panel, without any condition.
			variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
			VariableHelper.SetSDTType(webPanel.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
			VariableHelper.SetSDTType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");
			#endregion

			#region Conditional confirm
			// All three confirmation variables come together. ConfirmMessage is built without
			// SetDefaultProperties, while the other two go through it.
			if (HasConditionalConfirm())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "ConfirmMessage");

				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "ConfirmationRequired");

				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				variable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "ConfirmationSubId");
			}
			#endregion

			// Any MultipleSelection node anywhere in the tree is enough to add the InCollection
			// flag.
			if (SelectSingleNode("//MultipleSelection") != null)
			{
				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "InCollection");
			}

			// GridColumns and its item type are emitted together, so code that walks the columns
			// collection always has its item variable available.
			if (FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varPart);
				VariableHelper.SetSDTType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			if (FoundGridWithGridConfiguration())
			{
				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				VariableHelper.SetSDTType(webPanel.Model, "K2BGridConfiguration", variable);
				yield return new FormVariable(variable, "GridConfiguration");
			}

			// A semantic date-range filter gets both a server date and a server date-time
			// variable, one DATE and one DATETIME.
			if (IncludesSemanticDateRangeFilter())
			{
				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			#region Wizard
			// Inside a wizard, WizardData and StepCompleted are always produced. WizardMainSDT is
			// added only when GetMainWizardSDT returns a non-null result.
			if (IsInsideWizard())
			{
				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				variable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "WizardData");

				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "StepCompleted");

				var mainWizardSDT = GetMainWizardSDT();
				if (mainWizardSDT != null)
				{
					variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
					VariableHelper.SetSDTType(variable, mainWizardSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				BaseCollection<string> wizardFields = new BaseCollection<string>();
				BaseCollection<string> selectionFields = new BaseCollection<string>();
				// GetWizardSDTFields fills the two collections passed in. selectionFields then
				// drives the per-grid check below.
				GetWizardSDTFields(wizardFields, selectionFields);

				bool hasSelectionInitialization = false;
				// One item variable is yielded per grid that passes
				// ShouldGenerateSelectionInitialization. Its name comes from
				// GetWizardSDTItemInternalName(grid.Name), and its type is the level of the main
				// wizard SDT returned by GetSDTLevelDefinition for that grid's name.
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (ShouldGenerateSelectionInitialization(grid, selectionFields))
					{
						// The flag records that at least one grid qualified. This lets the helper
						// pair below be emitted once, after all item variables, rather than once
						// per grid. For example, with grids A and B where only B qualifies, the
						// order is B's item, then WizardItemInCollection, then WizardItemIndex.
						hasSelectionInitialization = true;
						string itemName = GetWizardSDTItemInternalName(grid.Name);
						variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
						VariableHelper.SetSDTLevelType(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.Name));
						yield return new FormVariable(variable, itemName);
					}
				}

				if (hasSelectionInitialization)
				{
					variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
					variable.Type = eDBType.Boolean;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
					variable.Type = eDBType.NUMERIC;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}
			#endregion

			#region PopOver
			// The pop-over group has a collection SDT, its item type, and a URL variable.
			if (PopOverHelper.HasPopOvers(this))
			{
				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				VariableHelper.SetSDTType(webPanel.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				VariableHelper.SetSDTType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
				// PopOverSelectedUrl gets its type by basing it on the GeneXus Url domain rather
				// than on an SDT.
				variable.DomainBasedOn = Domain.Get(Part.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}
			#endregion

			#region Activity log
			// Activity log variables are added when the panel-level value is Yes, or when any
			// action node logs activity. Both name and type come from each definition that
			// ActivityLog.Variables returns.
			if (ActivityLogValue == ActivityLogValue.Yes || GetActionNodes().Any(ActionLogsActivity))
			{
				foreach (VariableDefinition definition in ActivityLog.Variables())
				{
					variable = VariableHelper.SetDefaultProperties(new Variable(varPart));
					VariableHelper.SetSDTType(webPanel.Model, definition.TypeName, variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}
			#endregion

			#region Design system
			// Whether the design system is enabled depends on the model together with the Theme
			// and MasterPage values, which are read from the KB object through its property bag.
			if (DesignSystemManagement.IsDesignSystemEnabled(Part.Model,
				WebPanelProperties.Theme.GetValue((IPropertyBag)Part.KBObject),
				WebPanelProperties.MasterPage.GetValue((IPropertyBag)Part.KBObject)))
			{
				foreach (VariableDefinition definition in DesignSystemManagement.DefineOptionsCodeVariables())
				{
					// Each option definition gets its own Variable instance, so every yielded
					// FormVariable carries only that option's settings.
					variable = new Variable(varPart);
					// Unlike the other groups, these variables get their settings from
					// definition.ApplyOptionTo rather than from SetDefaultProperties and
					// SetSDTType.
					definition.ApplyOptionTo(variable);
					yield return new FormVariable(variable, definition.Name);
				}
			}
			#endregion

			// The HTTP request variable is always yielded last. Its settings and its name both
			// come from StandardVariables.HttpRequest, so the name is not a literal written here.
			variable = new Variable(varPart);
			StandardVariables.HttpRequest.ApplyTo(variable);
			yield return new FormVariable(variable, StandardVariables.HttpRequest.Name);
		}
	}
}

/*
 * Builds the form variables a web panel needs as a lazily yielded sequence, deciding from the
 * designer node tree which to include: grids and their selection, filter and confirmation
 * settings, conditional confirmation, wizard membership, pop-overs and activity logging. The class
 * attributes map keys used in code to the names emitted in the generated object, and GetVariables
 * pairs each typed Variable with such a key in a FormVariable. Types come from helpers that
 * resolve SDTs, SDT levels, external objects or plain eDBType values against the knowledge base
 * model. Because the method uses yield, nothing is built until the caller enumerates, and each
 * enumeration queries the node tree again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Some VariableDef names, such as "K2BFilterValuesSDT_{InternalName}", carry an {InternalName}
	// placeholder, so the emitted name depends on the node instance while code keeps referring to
	// the fixed key.
	[ControlDef("Section_CondConf_DialogInner", this_html: "Section_CondConf_Dialog_Inner")]
	[ControlDef("TableConditionalConfirm", this_html: "TableConditionalConfirm")]
	[ControlDef("LineSeparatorUserControl", this_html: "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", this_html: "ContextHelpUserControl")]
	[ControlDef("Confirm_Hidden_ActionsTable", this_html: "Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", this_html: "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", this_html: "PopOver_Section")]
	[ControlDef("PopOverWebComponent", this_html: "PopOver_WC")]
	[ControlDef("ButtonConfirmYes", this_html: "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", this_html: "I_ButtonConfirmNo")]
	[ControlDef("Section_CondConf_Dialog", this_html: "Section_CondConf_Dialog")]
	[ControlDef("PopOverUserControlName", this_html: "PopOver_UC")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.GXMacro, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmYes'")]
	[MethodDef("StartPage", MethodType_Enum.GXMacro, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.GXMacro, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmNo'")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.GXMacro, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl")]
	public partial class WebFormNode : BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Each variable gets a fresh Variable bound to varsPart, is typed, and is yielded under
		// its key. The order is fixed: unconditional variables first, then each optional group in
		// the order of its checks. A caller that stops enumerating early never triggers the later
		// checks.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// The part must belong to a WebPanel; otherwise webPanel is null and the first access
			// to webPanel.Model throws once enumeration reaches the Window step.
			WebPanel webPanel = varsPart.KBObject as WebPanel;
			// Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList and
			// ActivityListItem are yielded on every enumeration, whatever the node tree holds.
			Variable variable = new Variable(varsPart);
			SetVariableType(webPanel.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");

			variable = new Variable(varsPart);
			// Message is typed as one item of the GeneXus.Common.Messages SDT, not as the whole
			// collection.
			SetVariableSDTItemType(variable, KBObject.Model, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");

			variable = new Variable(varsPart);
			SetVariableType(webPanel.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");

			variable = new Variable(varsPart);
			// A dotted name such as "K2BTrnContext.Attribute" addresses a nested level of the SDT,
			// so the variable holds a single element of that structure.
			SetVariableType(webPanel.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");

			// The contextual help list is only added with the Abstract generator. Both variables
			// appear when at least one Variable or SDTVariable node has a non-empty
			// ContextualHelpValue. For example, one such Variable and no SDTVariable gives 1 + 0 >
			// 0.
			if (WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// The format call yields the XPath //Variable[@ContextualHelpValue!=""], which
				// searches every descendant, not just direct children.
				IBaseCollection<BaseDesignerNode> helpVariables = ((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> helpSDTVariables = ((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				if (helpVariables.Count + helpSDTVariables.Count > 0)
				{
					variable = new Variable(varsPart);
					SetVariableType(webPanel.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					variable = new Variable(varsPart);
					SetVariableType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				}
			}

			variable = new Variable(varsPart);
			SetVariableType(webPanel.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");

			// The comparison ignores case, so "none" and "NONE" both count as no selection. A null
			// mode compares as unequal and therefore counts as selection. A single grid with any
			// other mode adds the three grid-state variables, which all grids share.
			if (SelectGrids().Any((BaseGridNode grid) => string.Compare(grid.GridMultipleSelectionMode, "None", StringComparison.InvariantCultureIgnoreCase) != 0))
			{
				variable = new Variable(varsPart);
				// GridStateKey is typed only as CHARACTER here; no length is set in this method.
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, "GridStateKey");

				variable = new Variable(varsPart);
				SetVariableType(webPanel.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				variable = new Variable(varsPart);
				SetVariableType(webPanel.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
			}

			// Only one MultiRowCurrentIndex is emitted, however many grids need confirmation.
			if (SelectGrids().Any((BaseGridNode grid) => grid.HasConfirmationRequired()))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}

			// The filter SDT and its item are shared across grids. Their emitted names use the
			// {InternalName} placeholder from the class attributes.
			if (SelectGrids().Any((BaseGridNode grid) => grid.HasFilters()))
			{
				variable = new Variable(varsPart);
				SetVariableType(webPanel.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				variable = new Variable(varsPart);
				SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				// Because this check is nested, MultipleFilterItem appears only when some grid has
				// filters and some grid supports multioperations. These need not be the same grid.
				if (SelectGrids().Any((BaseGridNode grid) => grid.SupportsMultioperations()))
				{
					variable = new Variable(varsPart);
					SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
			}

			variable = new Variable(varsPart);
			SetVariableType(webPanel.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varsPart);
			SetVariableType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			// The three conditional confirmation variables are added together: the message text,
			// the flag saying whether confirmation applies, and a sub-identifier string.
			if (HasConditionalConfirm())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "ConfirmMessage");

				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "ConfirmationRequired");

				variable = new Variable(varsPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "ConfirmationSubId");
			}

			// Any MultipleSelection element anywhere in the tree is enough to add the InCollection
			// flag.
			if (SelectSingleElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "InCollection");
			}

			// GridColumns and its item type hold the column list for grids whose visible columns
			// can be chosen at runtime.
			if (FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varsPart);
				SetVariableType(webPanel.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varsPart);
				SetVariableType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// A semantic date range filter needs the server's current date (DATE) and timestamp
			// (DATETIME), so both variables are added together.
			if (IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}

			// Inside a wizard, the step always gets WizardData as text and StepCompleted as a
			// boolean. The remaining wizard variables depend on the main wizard SDT and on the
			// grids.
			if (IsInsideWizard())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "WizardData");

				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "StepCompleted");

				variable = new Variable(varsPart);
				var mainWizardSDT = GetMainWizardSDT();
				// When no main wizard SDT is found, WizardMainSDT is not yielded, but the per-grid
				// loop below still runs.
				if (mainWizardSDT != null)
				{
					variable = new Variable(varsPart);
					SetVariableSDTType(variable, mainWizardSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}

				BaseCollection<string> wizardFields = new BaseCollection<string>();
				BaseCollection<string> selectionFields = new BaseCollection<string>();
				// Both collections are filled through their parameters. Only selectionFields is
				// used afterwards, to decide which grids need selection initialization.
				GetWizardSDTFields(wizardFields, selectionFields);
				bool itemInCollection = false;
				foreach (BaseGridNode grid in SelectGrids())
				{
					// Each qualifying grid yields its own variable, typed as the SDT level named
					// by the grid's wizard item name and given the internal name derived from it.
					// With two qualifying grids, two such variables come out.
					if (ShouldGenerateSelectionInitialization(grid, selectionFields))
					{
						itemInCollection = true;
						// The same wizard item name feeds both the variable name and the SDT level
						// lookup, so the name and the type stay matched.
						string wizardSDTItemInternalName = GetWizardSDTItemInternalName((string)GetWizardSDTItemName(grid));
						variable = new Variable(varsPart);
						SetVariableSDTLevelType(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, (string)GetWizardSDTItemName(grid)));
						yield return new FormVariable(variable, wizardSDTItemInternalName);
					}
				}

				// WizardItemInCollection and WizardItemIndex are shared helpers, emitted once
				// after the loop and only if at least one grid qualified.
				if (itemInCollection)
				{
					variable = new Variable(varsPart);
					variable.Type = eDBType.BOOLEAN;
					yield return new FormVariable(variable, "WizardItemInCollection");

					variable = new Variable(varsPart);
					variable.Type = eDBType.INT;
					yield return new FormVariable(variable, "WizardItemIndex");
				}
			}

			// Pop-over support adds the K2BPopOver collection, its item type, and a URL variable
			// for the selected target.
			if (GeneratesPopOver())
			{
				variable = new Variable(varsPart);
				SetVariableType(webPanel.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");

				variable = new Variable(varsPart);
				SetVariableType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");

				variable = new Variable(varsPart);
				// PopOverSelectedUrl is typed as the GeneXus.Url external object, resolved through
				// the model, rather than as an SDT or a basic type.
				SetVariableExternalObjectType(variable, GetExternalObject(KBObject.Model, new QualifiedName("GeneXus", "Url")));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
			}

			// Activity logging is on when this node's own setting is True or when any action
			// node's setting is True. One logging action is enough to add the whole set.
			if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.True || GetActionNodes().Any((ActionNode action) => action.ActivityLogValue == LanviRa.Utils.ActivityLogValue.True))
			{
				// The names and types come entirely from ActivityLog.Variables(), so the number of
				// variables added here follows that definition list.
				foreach (LanviRa.Utils.VariableDefinition varDefinition in LanviRa.Utils.ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					SetVariableType(webPanel.Model, varDefinition.Type, variable);
					yield return new FormVariable(variable, (string)varDefinition.Name);
				}
			}
		}
	}
}

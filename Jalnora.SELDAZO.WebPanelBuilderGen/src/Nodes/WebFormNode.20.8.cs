/*
 * Adds query helpers to the web form designer node that decide which wizard, grid, confirmation
 * and pop-over output the form needs. Most helpers search the node's own element tree with
 * XPath-style paths through SelectElements and SelectSingleElement, then reduce the matches to a
 * flag or a filtered sequence. Wizard membership is resolved by loading the object whose Guid is
 * stored in WizardMainPanel and reading the wizard main node on that object's form designer root
 * node. IsInsideWizard gates GetDynamicVariables, and GetMainWizardSDT falls back to the same
 * route. The LINQ filters here are deferred, so they run only when their results are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes declare the fixed controls, events, client methods and variables this
	// node can contribute to generated objects, each pairing an internal name with a pattern name.
	// Entries whose pattern name contains {InternalName} have that placeholder in their generated
	// names, so several of them can exist side by side.
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PopOver, "PopOver_UC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PopOver, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PopOver, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PopOver, "PopOver_Section", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.ClientMethodDefinition, MethodVisibilityType_Enum.ClientMethodDefinition, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.HandlePopOver, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "'ConfirmYes'", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.HiddenInList, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.HiddenInList, "WizardData", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "'ConfirmNo'", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PopOver, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PopOver, "LineSeparatorUserControl", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HiddenInList, "WizardMainSDT", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.HandlePopOver, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.HandlePopOver, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.HandlePopOver, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.HandlePopOver, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PopOver, "PopOver_WC", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.HiddenInList, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Normal, "InCollection", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.HiddenInList, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Normal, "GridState", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.HiddenInList, "TrnContext", false)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.HiddenInList, "GridStateKey", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HiddenInList, "TrnContextAtt", false)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PopOver, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HiddenInList, "ServerNowVariable", true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PopOver, "K2BT_ModalWindow", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HiddenInList, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HiddenInList, "ServerDateVariable", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Normal, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.HiddenInList, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HiddenInList, "LineSeparatorControlsListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HiddenInList, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Normal, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HiddenInList, "ConfirmMessage", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.HiddenInList, "ModalWindowOrigin", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Normal, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Normal, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Normal, "ControlsList", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.HandlePopOver, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.ClientMethodDefinition, MethodVisibilityType_Enum.ClientMethodDefinition, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.ClientMethodDefinition, MethodVisibilityType_Enum.ClientMethodDefinition, "'U_StartPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.HiddenInList, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.HiddenInList, "ModalEventProgramName", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.HandlePopOver, "Start", false)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.HiddenInList, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.HiddenInList, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.HiddenInList, "CurrentColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HiddenInList, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HiddenInList, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.HiddenInList, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.HiddenInList, "AttributeName", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.HiddenInList, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.HiddenInList, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HiddenInList, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.HiddenInList, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HiddenInList, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.HiddenInList, "GridColumn", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HiddenInList, "PopOverControls", true)]
	[VariableDef("Session")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Normal, "LineSeparatorControlsList", true)]
	[MethodDef("RefreshPage", MethodType_Enum.ClientMethodDefinition, MethodVisibilityType_Enum.ClientMethodDefinition, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.HiddenInList, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HiddenInList, "WizardItemIndex", true)]
	[VariableDef("OutFile")]
	[VariableDef("Guid")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HiddenInList, "WizardItemInCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HiddenInList, "ControlsListItem", true)]
	[VariableDef("ActivityLogProperty")]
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
		IHTMLFormProcessor,
		IDynamicVariablesGenerator,
		IPopOverGenerator,
		IForm
	{
		// Unlike the fixed VariableDef attributes on the class, these variables depend on the
		// current form contents, so they are computed on each call.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> dynamicVariables = new Collection<VariableDefAttribute>();
			// Outside a wizard the method returns an empty collection, never null, so callers can
			// enumerate the result without a check.
			if (IsInsideWizard())
			{
				BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
				BaseCollection<string> wizardSDTCollectionFields = new BaseCollection<string>();
				// Fills both collections from the wizard SDT; only the collection-field list is
				// passed on to the per-grid decision below.
				GetWizardSDTFields(wizardSDTFields, wizardSDTCollectionFields);
				// Covers Grid, FreeStyleGrid and LayoutGrid descendants, nested grids included, so
				// a grid inside another grid can also get its own item variable.
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (ShouldGenerateSelectionInitialization(grid, wizardSDTCollectionFields))
					{
						// Both names come from the grid's internal name, so a grid named Grid1
						// yields the variable WizardSDT_Grid1 under both names.
						string internalName = GetWizardSDTItemInternalName(grid.InternalName);
						string patternName = GetWizardSDTItemPatternName(grid.InternalName);
						VariableDefAttribute wizardSDTItemVariable = new VariableDefAttribute(internalName, VariableVisibilityType_Enum.HiddenInList, patternName, true);
						dynamicVariables.Add(wizardSDTItemVariable);
					}
				}
			}
			return dynamicVariables;
		}

		// The internal name and the pattern name share the same "WizardSDT_" prefix rule. A null
		// argument yields just "WizardSDT_", because string concatenation treats null as empty.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemInternalName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

		// Must stay in step with GetWizardSDTItemInternalName, since GetDynamicVariables passes
		// both results for the same grid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemPatternName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

		// True as soon as one Action element has its Confirm attribute set to Conditional. Unlike
		// the ".//" searches below, the path starts with "//" and is not relative to this node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasConditionalConfirm()
		{
			return SelectSingleElement("//Action[@Confirm = \"Conditional\"]") != null;
		}

		// Any stops at the first grid that reports a semantic date range filter, and it returns
		// false when the form has no grids.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IncludesSemanticDateRangeFilter()
		{
			return SelectGrids().Any(g => g.IncludesSemanticDateRangeFilter());
		}

		// Only Grid elements are checked here, not FreeStyleGrid or LayoutGrid. The three out
		// values of the check are discarded because only its boolean result matters.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool FoundGridWithRuntimeSelection()
		{
			return SelectElements(".//Grid").Any(grid => grid as GridNode != null && ((GridNode)grid).ShouldGenerateRuntimeColumnSelection(out _, out _, out _));
		}

		// As with runtime selection, elements that are not GridNode instances are skipped instead
		// of failing the cast.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool FoundGridWithGridConfiguration()
		{
			return SelectElements(".//Grid").Any(grid => (grid as GridNode) != null && ((GridNode)grid).IncludesGridConfigurationComponent());
		}

		// Compares the WebUX property with the literal SMOOTH. A null or any other value gives
		// false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasSmoothUX()
		{
			return this.WebForm.GetPropertyValue<string>("WebUX") == "SMOOTH";
		}

		// Reads the same WebUX property as HasSmoothUX but compares it with VARS_CHANGE, so the
		// two flags are never both true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasAutomaticRefresh()
		{
			return this.WebForm.GetPropertyValue<string>("WebUX") == "VARS_CHANGE";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<BaseGridNode> SelectGrids()
		{
			return SelectElements<BaseGridNode>(".//Grid | .//FreeStyleGrid | .//LayoutGrid");
		}

		// Keeps only grids without a grid ancestor; nested grids drop out of the result even
		// though SelectGrids includes them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<BaseGridNode> SelectFirstLevelGrids()
		{
			return SelectGrids().Where(selectedGridNode => !selectedGridNode.IsInsideParentType<BaseGridNode>());
		}

		// The responsive layout reference is used only when the generator is ResponsiveWidget.
		// Otherwise the plain layout reference is used. If the chosen reference is null, or its
		// Get returns null, the model's default layout is used instead.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal LayoutObject GetLayoutObject()
		{
			return (LayoutObject)((WebFormGenerator == WebFormGenerators_Enum.ResponsiveWidget ? ResponsiveLayoutObject : LayoutObject)?.Get()
				?? Model.DefaultLayout);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsInsideWizard()
		{
			// A page with no WizardMainPanel reference is never treated as inside a wizard.
			if (WizardMainPanel != null)
			{
				// The stored reference is parsed as a Guid, so it must be a valid Guid string, or
				// the constructor throws before any lookup.
				FormDesignerPart formDesignerPart = KBObject.Get(this.Model, new Guid(WizardMainPanel)).Parts.Get<FormDesignerPart>();
				if (formDesignerPart != null)
				{
					// The as cast gives null when the other object's root node is not a
					// WebFormNode, and that null fails the is test that follows.
					WebFormNode webFormNode = formDesignerPart.Node as WebFormNode;
					// Having a WizardMainPanel reference is not enough: the page counts as inside
					// the wizard only when that panel's wizard main node lists this page among its
					// related panels. As in GetMainWizardSDT, GetWizardMainNode is checked for null
					// before it is cast.
					if (webFormNode is WebFormNode && webFormNode.GetWizardMainNode() != null && ((WizardMainNode)webFormNode.GetWizardMainNode()).GetWizardRelatedPanels().Contains(WebForm as WebPanel))
					{
						return true;
					}
				}
			}
			return false;
		}

		// Returns the main SDT that wizard pages share. A page that is itself the wizard main uses
		// its own wizard main node. Any other page goes through the panel named by
		// WizardMainPanel.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SDT GetMainWizardSDT()
		{
			// When this page holds the wizard main node, its MainSDT Guid is resolved directly and
			// the panel lookup below is skipped.
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				return KBObject.Get(this.Model, new Guid(wizardMainNode.MainSDT)) as SDT;
			}
			// This fallback needs WizardMainPanel to hold a Guid string. Unlike IsInsideWizard, it
			// does not check for null first.
			FormDesignerPart formDesignerPart = KBObject.Get(this.Model, new Guid(WizardMainPanel)).Parts.Get<FormDesignerPart>();
			WebFormNode webFormNode = null;
			if (formDesignerPart != null)
			{
				webFormNode = formDesignerPart.Node as WebFormNode;
			}
			// The node is read twice and cast only after the null check, the same pattern
			// IsInsideWizard uses.
			if (webFormNode != null && webFormNode.GetWizardMainNode() != null)
			{
				return KBObject.Get(this.Model, new Guid(((WizardMainNode)webFormNode.GetWizardMainNode()).MainSDT)) as SDT;
			}
			// Null means neither this page nor the referenced panel has a wizard main node. The as
			// SDT casts above also give null when the Guid names a different object type.
			return null;
		}

		// Only first-level grids are returned. Cast throws InvalidCastException on enumeration if
		// a selected grid does not implement IPopOverGenerator.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			return SelectFirstLevelGrids().Cast<IPopOverGenerator>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			// Pop-overs inside any grid are excluded, so this returns only pop-overs placed
			// directly on the form. The "//" path is not relative to this node.
			return SelectElements("//PopOver").Where(popOver => !popOver.IsInsideParentType<BaseGridNode>()).Cast<IPopOverNode>();
		}
	}
}

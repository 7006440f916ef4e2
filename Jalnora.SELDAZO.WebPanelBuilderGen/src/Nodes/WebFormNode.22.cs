/*
 * Answers the generator's questions about a web panel's form. It adds per-grid wizard SDT item
 * variables when the panel is part of a wizard. It queries the node tree with path selectors to
 * find grids, filters and conditionally confirmed actions, and it reads form properties such as
 * the web UX and the automatic refresh mode. Wizard questions are answered by following the
 * WizardMainPanel reference to that panel's FormDesignerPart and asking its WebFormNode for the
 * wizard main node, its related panels and its main SDT. First-level grids are also handed out as
 * pop-over generators.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Common.Util;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.WebControls;
using Jalnora.SELDAZO.Common.WebControls.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.SemanticTypes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Tools;
using Jalnora.SELDAZO.WebPanelBuilderGen.Domains;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.LanviRa.Utils.Extensions;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils.Wizards;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.Genexus.Common.Parts.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the events, variables and controls the node can contribute to the
    // generated panel; most pair a key used by this code with a generated name and a visibility,
    // while a few, such as Guid and Session, give only the key.
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]    
    [MethodDef("ConfirmDialogCancel",MethodType_Enum.Open,MethodVisibilityType_Enum.Private,"K2BT_ConfirmDialog.OnCancelClicked", true)]    
	[MethodDef("ConfirmNo",MethodType_Enum.Open,MethodVisibilityType_Enum.Private,"'ConfirmNo'", true)]    
	[MethodDef("RefreshPage",MethodType_Enum.Method,MethodVisibilityType_Enum.Public,"'U_RefreshPage'", false)]    
	[MethodDef("ConfirmDialogOK",MethodType_Enum.Open,MethodVisibilityType_Enum.Private,"K2BT_ConfirmDialog.OnOKClicked", true)]    
	[MethodDef("GlobalWizardConfirm",MethodType_Enum.Open,MethodVisibilityType_Enum.Private,"GlobalEvents.SELDAZO_WizardConfirm", true)]    
	[MethodDef("UserWizardConfirm",MethodType_Enum.Method,MethodVisibilityType_Enum.Public,"'U_WizardConfirm'", true)]    
	[MethodDef("ConfirmYes",MethodType_Enum.Open,MethodVisibilityType_Enum.Private,"'ConfirmYes'", true)]    
	[MethodDef("PopOverClearComponent",MethodType_Enum.Open,MethodVisibilityType_Enum.Internal,"PopOver_UC.ClearComponent", true)]    
	[MethodDef("StartPage",MethodType_Enum.Method,MethodVisibilityType_Enum.Public,"'U_StartPage'", false)]    
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[MethodDef("Refresh",MethodType_Enum.Open,MethodVisibilityType_Enum.Internal,"Refresh", false)]    
	[MethodDef("OpenPage",MethodType_Enum.Method,MethodVisibilityType_Enum.Public,"'U_OpenPage'", false)]    
	[MethodDef("Start",MethodType_Enum.Open,MethodVisibilityType_Enum.Internal,"Start", false)]    
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]    
	[ControlDef("PopOverWebComponent", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]    
	[ControlDef("PopOverUserControlName", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]    
	[ControlDef("ModalWindow", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]    
	[ControlDef("ModalWebComponent", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]    
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]    
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]    
	[ControlDef("ContextHelpUserControl", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]    
	[ControlDef("PopOverSection", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]    
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]    
	[MethodDef("ModalWindowCloseEvent",MethodType_Enum.Open,MethodVisibilityType_Enum.Internal,"K2BT_ModalWindow.OnClose", true)]    
	[MethodDef("TransactionConfirmedGlobalEvent",MethodType_Enum.Open,MethodVisibilityType_Enum.Internal,"GlobalEvents.K2BT_ModalConfirmed", true)]    
	[MethodDef("ModalCancelledGlobalEvent",MethodType_Enum.Open,MethodVisibilityType_Enum.Internal,"GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Open, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("Guid")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperty")]          
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        // Reads the AbstractPopOverControls setting through the object-level property accessor
        // rather than the node's own GetPropertyValue, typed as a string.
        private string GetAbstractPopOverControls()
        {
            return GetObjectPropertyValue<string>(Jalnora.SELDAZO.ObjectDesigner.PropertyDefinitions.AbstractPopOverControls);
        }

        // Produces variables that only exist when the panel belongs to a wizard, so this always
        // returns a collection, empty outside a wizard and never null.
        public IEnumerable<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> dynamicVariables = new Collection<VariableDefAttribute>();
            if (IsInsideWizard())
            {
                // GetWizardSDTFields fills both collections, but only the item groups are needed
                // here to decide which grids get a selection-initialization variable.
                BaseCollection<string> sdtGroups = new BaseCollection<string>();
                BaseCollection<string> sdtItemGroups = new BaseCollection<string>();
                GetWizardSDTFields(sdtGroups, sdtItemGroups);
                // SelectGrids includes nested grids as well as Grid, FreeStyleGrid and LayoutGrid
                // elements, so a grid inside another grid can also get its own variable.
                foreach (BaseGridNode gridNode in SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(gridNode, sdtItemGroups))
                    {
                        // For a grid named Grid1 on a node whose InternalName is Customers, this
                        // yields the key Grid1_Customers.
                        string wizardSDTItemInternalName = GetWizardSDTItemInternalName(gridNode.InternalName);
                        string wizardSDTItemName = GetWizardSDTItemPatternName(gridNode.InternalName);
                        // Built like the static private VariableDef attributes above: private
                        // visibility and the same trailing true flag.
                        VariableDefAttribute variable = new VariableDefAttribute(wizardSDTItemInternalName, VariableVisibilityType_Enum.Private, wizardSDTItemName, true);
                        dynamicVariables.Add(variable);
                    }
                }
            }
            return dynamicVariables;
        }

        // Suffixes the given name with this node's InternalName, so two wizard panels declaring an
        // item for grids of the same name still get distinct keys.
        public string GetWizardSDTItemInternalName(string sdtItemName)
        {
            return $"{sdtItemName}_{InternalName}";
        }

        // Same shape as GetWizardSDTItemInternalName but ends in the pattern token instead of the
        // concrete InternalName, so the key and the generated-name template differ only in that
        // suffix.
        public string GetWizardSDTItemPatternName(string sdtItemName)
        {
            return $"{sdtItemName}_{PatternTokens.INTERNAL_NAME_PATTERN}";
        }
     
        // True when an Action element with Confirm set to Conditional is found at first level, or
        // when the wizard main node itself asks for a conditional confirm.
        internal bool HasConditionalConfirm() => SelectFirstLevelElement("//Action[@Confirm = \"Conditional\"]") != null || HasWizardWithConfirm() ;

        // With no wizard main node the null-conditional gives null, which does not equal
        // Conditional, so the result is false rather than an exception.
        private bool HasWizardWithConfirm() => GetWizardMainNode()?.Confirm == ConfirmTypeEnum.Conditional;
        // The short-circuit guarantees GetWizardMainNode returned a node before ConfirmNo is read
        // on the second call.
        private bool HasWizardWithConfirmNo() => HasWizardWithConfirm() && GetWizardMainNode().ConfirmNo;

        // Asks every filter node and stops at the first one reporting a semantic date range
        // filter; with no filters the result is false.
        private bool IncludesSemanticDateRangeFilter()
        {
            return SelectFilters().Any(f => f.IncludesSemanticDateRangeFilter());
        }

        // ShouldGenerateRuntimeColumnSelection is called only for grids that show the selection
        // column, because && short-circuits, and its three out lists are discarded.
        private bool FoundGridWithRuntimeSelection() => SelectElements<GridNode>(".//Grid").Any(grid => grid.ShowSelectionColumn && grid.ShouldGenerateRuntimeColumnSelection(out var attributeList, out var variablesList, out var SDTVariablesList));

        // Matches only Grid elements, unlike SelectGrids, so free-style and layout grids never
        // count here.
        private bool FoundGridWithGridConfiguration() => SelectElements<GridNode>(".//Grid").Any(grid => grid.ConfigurationDialog);

        // Exact, case-sensitive comparison: a missing property or a value such as "smooth" gives
        // false.
        internal bool HasSmoothUX()
        {
            return (GetPropertyValue<string>("WebUX") == "SMOOTH");
        }

        // Same exact-match rule as HasSmoothUX, here against the VARS_CHANGE mode.
        internal bool HasAutomaticRefresh()
        {
            return (GetPropertyValue<string>(PropertiesDefinitionNames.AutomaticRefreshMode) == "VARS_CHANGE");
        }

		// The union selector returns all three grid kinds at any depth below this node.
		internal IEnumerable<BaseGridNode> SelectGrids()
        {
            return SelectElements<BaseGridNode>(".//Grid | .//FreeStyleGrid | .//LayoutGrid");
        }

        // Drops any grid that sits anywhere inside another grid, leaving only the outermost ones.
        private IEnumerable<BaseGridNode> SelectFirstLevelGrids()
        {
            return SelectGrids().Where(selectedGridNode => !selectedGridNode.IsInsideParentType<BaseGridNode>());
        }

        // The FixedLayout generator uses LayoutObject and every other generator uses
        // ResponsiveLayoutObject. A missing reference, or a target that is not a LayoutObject,
        // gives null.
        internal LayoutObject GetLayoutObject()
        {
            KBObjectReference layoutReference = WebFormGenerator == WebFormGenerators_Enum.FixedLayout ? LayoutObject : ResponsiveLayoutObject;
            return layoutReference?.GetTarget(KBModel) as LayoutObject;
        }

        // Membership is decided by the main panel, not by this one. WizardMainPanel must be set,
        // its target must have a FormDesignerPart whose entity is a WebFormNode with a wizard main
        // node, and that node's related panels must contain this panel's entity.
        internal bool IsInsideWizard()
        {
            if (WizardMainPanel != null)
            {
                FormDesignerPart part = WizardMainPanel.GetTarget(KBModel).Parts.Get<FormDesignerPart>();
                if (part != null && part.Entity is WebFormNode wizardMainWebPanel &&
                    wizardMainWebPanel.GetWizardMainNode() != null &&
                    wizardMainWebPanel.GetWizardMainNode().GetWizardRelatedPanels().Contains(Entity as WebPanel))
                {
                    return true;
                }
            }
            return false;
        }

        // Resolves the wizard SDT from this node's own wizard main node first, so a main panel
        // answers for itself without following any reference.
        internal SDT GetMainWizardSDT()
        {
            var wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
            {
                return wizardMainNode.WizardMainSDT.GetTarget(KBModel) as SDT;
            }
            // Fallback for a step panel: the SDT is taken from the wizard main node of the panel
            // that WizardMainPanel points to.
            FormDesignerPart part = WizardMainPanel.GetTarget(KBModel).Parts.Get<FormDesignerPart>();
            if (part != null && part.Entity is WebFormNode wfn && wfn.GetWizardMainNode() != null)
            {
                return wfn.GetWizardMainNode().WizardMainSDT.GetTarget(KBModel) as SDT;
            }
            // Reached when the referenced panel has no FormDesignerPart, its entity is not a
            // WebFormNode, or it has no wizard main node.
            return null;
        }

        // Cast is deferred, so a first-level grid that does not implement IPopOverGenerator fails
        // only when the sequence is enumerated, not when this method returns.
        public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
        {
            return SelectFirstLevelGrids().Cast<IPopOverGenerator>();
        }
    }
}

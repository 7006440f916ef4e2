/*
 * Answers questions about a web panel's designer tree and supplies extra variable definitions for
 * generation. The class attributes register the controls, variables and events the generator can
 * refer to, and some variable names carry an {InternalName} placeholder. Query helpers run path
 * expressions over the node tree to find grids, filters, conditional-confirm actions and
 * pop-overs, and they read object properties for the UX and refresh modes. Wizard state comes from
 * the panel that WizardMainPanel references: IsInsideWizard checks that this panel is listed
 * there, GetDynamicVariables relies on that check, and GetMainWizardSDT reads the wizard SDT from
 * the same panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Collections.Info;
using Jalnora.Genexus.Common.Collections.Info.FormControls;
using Jalnora.Genexus.Common.Customizations.Commands.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Exits;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Web;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition pairs a key with a target name string. Several keys differ from their
    // targets, such as StepCompleted, which maps to WizardStepCompleted. Code that looks up a key
    // must use the key and not the target name.
    [ControlDef("ModalWebComponent", ControlType_Enum.Custom, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent")]
    [ControlDef("ModalWindow", ControlType_Enum.Custom, ControlVisibilityType_Enum.None, "K2BT_ModalWindow")]

    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Custom, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.None, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.None, "LineSeparatorUserControl")]

    [ControlDef("PopOverWebComponent", ControlType_Enum.Custom, ControlVisibilityType_Enum.None, "PopOver_WC")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Custom, ControlVisibilityType_Enum.None, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.Custom, ControlVisibilityType_Enum.None, "PopOver_Section")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Readable, "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Readable, "GridColumn")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Readable, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Readable, "ColumnTitle")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Readable, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Readable, "MultipleFilterItem_{InternalName}")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Readable, "ModalWindowOrigin")]

    [MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Start")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Readable, "ModalEventProgramName")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Readable, "ModalEventReturnValues")]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'")]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'")]
    [MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Refresh")]
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Custom, ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.System, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.System, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.System, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.System, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.System, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Readable, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Readable, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Readable, "GridStateKey")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Readable, "GridStateFilterValue")]
    [VariableDef("GridState", VariableVisibilityType_Enum.System, "GridState")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.Readable, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Readable, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Readable, "ServerDateVariable")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Readable, "SavedGridView")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Readable, "WizardItemIndex")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.System, "ControlsList")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Readable, "WizardData")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Readable, "ServerNowVariable")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Readable, "WizardStepCompleted")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Readable, "WizardItemInCollection")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Readable, "WizardMainSDT")]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Readable, "ConfirmationRequired")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.System, "ActivityListItem")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Readable, "AttributeName")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Readable, "ControlsListItem")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Readable, "CurrentColumn")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.System, "MultiRowCurrentIndex")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Readable, "LineSeparatorControlsListItem")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.System, "LineSeparatorControlsList")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.System, "ActivityList")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Readable, "ConfirmMessage")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Readable, "PopOverControlsItem")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.System, "InCollection")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Readable, "PopOverSelectedUrl")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Readable, "FoundColumn")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.System, "ConfirmationSubId")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Readable, "PopOverControls")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Readable, "GridColumns")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Readable, "GridConfiguration")]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
        IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
        IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Builds variable definitions that exist only when this panel belongs to a wizard, one
        // readable variable for each grid that needs selection initialization. Outside a wizard,
        // or when no grid qualifies, it returns an empty collection and not null. Example: a grid
        // whose internal name is Customers yields a definition whose name and pattern are both
        // WizardSDT_Customers. NoInlining stops the JIT from inlining the method, so it keeps its
        // own stack frame.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> varDefAttrs = new Collection<VariableDefAttribute>();

            // The wizard check loads another object through the model, so the SDT field scan below
            // runs only for wizard panels.
            if (IsInsideWizard())
            {
                // GetWizardSDTFields fills both collections as output parameters. The sub-field
                // names are the ones handed to ShouldGenerateSelectionInitialization for each
                // grid.
                BaseCollection<String> sdtFieldNames = new BaseCollection<string>();
                BaseCollection<String> sdtSubFieldNames = new BaseCollection<string>();
                GetWizardSDTFields(sdtFieldNames, sdtSubFieldNames);
                // SelectGrids returns plain, free-style and layout grids at any depth, so nested
                // grids are tested too.
                foreach (var grid in this.SelectGrids())
                {
                    if (this.ShouldGenerateSelectionInitialization(grid, sdtSubFieldNames))
                    {
                        // The name and the pattern come from two separate methods that build the
                        // same string.
                        string vname = GetWizardSDTItemInternalName(grid.InternalName);
                        string vpattern = GetWizardSDTItemPatternName(grid.InternalName);
                        VariableDefAttribute attr = new VariableDefAttribute(vname, VariableVisibilityType_Enum.Readable, vpattern, true);
                        varDefAttrs.Add(attr);
                    }
                }
            }

            return varDefAttrs;
        }

        // Prefixes the given name with WizardSDT_. A null argument yields just WizardSDT_, because
        // C# string concatenation treats null as empty.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public String GetWizardSDTItemInternalName(String sdtItemName)
        {
            return "WizardSDT_" + sdtItemName;
        }

        // Gives the same result as GetWizardSDTItemInternalName. GetDynamicVariables uses that
        // method for the variable name and this one for its pattern, so both must change together
        // if the name and the pattern are to stay equal.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public String GetWizardSDTItemPatternName(String sdtItemName)
        {
            return "WizardSDT_" + sdtItemName;
        }

        // True when any Action node has Confirm set to Conditional, or when the wizard main node
        // asks for a conditional confirm. In XPath a leading // searches from the document root,
        // not only below this node.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasConditionalConfirm()
        {
            return this.FindNode("//Action[@Confirm = \"Conditional\"]") != null || this.HasWizardWithConfirm();
        }

        // The null-conditional operator makes this false when there is no wizard main node,
        // because null never equals Conditional.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool HasWizardWithConfirm()
        {
            return GetWizardMainNode()?.Confirm == ConfirmTypeEnum.Conditional;
        }

        // Because && short-circuits, GetWizardMainNode() is called a second time only after
        // HasWizardWithConfirm has found a node, so the call to HasMoreFlavors is reached only in
        // that case.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool HasWizardWithConfirmNo()
        {
            return this.HasWizardWithConfirm() && GetWizardMainNode().HasMoreFlavors();
        }

        // True if any filter's operator pattern is a SemanticDateRangeOperatorPattern or a
        // subclass of it, as the is test allows. Any stops at the first match.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IncludesSemanticDateRangeFilter()
        {
            return this.SelectFilters().Any(g => g.OperatorPattern is SemanticDateRangeOperatorPattern);
        }

        // Only flexible grids are asked whether they generate runtime column selection, since &&
        // skips the call for the others. All three out values are discarded, and only the boolean
        // result matters. The .// path limits the search to plain Grid elements below this node.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool FoundGridWithRuntimeSelection()
        {
            return SelectElements<GridNode>(".//Grid").Any(grid => grid.IsFlexible() && grid.ShouldGenerateRuntimeColumnSelection(out _, out _, out _));
        }

        // Uses the same descendant Grid search and returns true as soon as one grid reports
        // NeedsGridConfiguration.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool FoundGridWithGridConfiguration()
        {
            return SelectElements<GridNode>(".//Grid").Any(grid => grid.NeedsGridConfiguration);
        }

        // The == operator on strings compares ordinally and is case-sensitive, so a value like
        // smooth is not treated as SMOOTH. A null property value gives false.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasSmoothUX()
        {
            return (this.KBObject.GetPropertyValue<string>("WebUX") == "SMOOTH");

        }

        // Makes the same exact, case-sensitive comparison against VARS_CHANGE, reading the refresh
        // mode from the child web panel and not from a property of this object.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasAutomaticRefresh()
        {
            return (this.KBObject.GetChildWebPanel().VarsChangesRefreshMode == "VARS_CHANGE") ;

        }

        // The XPath union returns three element kinds in one sequence, and all of them are typed
        // as BaseGridNode.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal IEnumerable<BaseGridNode> SelectGrids()
        {
            return SelectElements<BaseGridNode>(".//Grid | .//FreeStyleGrid | .//LayoutGrid");
        }

        // Keeps only the grids that IsInsideParentType does not place inside another BaseGridNode,
        // leaving the outermost grids.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IEnumerable<BaseGridNode> SelectFirstLevelGrids()
        {
            return SelectGrids().Where(selectedGridNode => !selectedGridNode.IsInsideParentType<BaseGridNode>());
        }

        // Picks ResponsiveLayoutObject when the generator is Responsive, and LayoutObject
        // otherwise. If the chosen reference is null, or resolves to null, a new LayoutObject for
        // the parent web panel is returned, so callers do not get null. The cast throws
        // InvalidCastException if the reference resolves to an object of another type.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal LayoutObject GetLayoutObject()
        {
            KBObjectReference LayoutGenProp = (this.WebFormGenerator == WebFormGenerators_Enum.Responsive) ? this.ResponsiveLayoutObject : this.LayoutObject;
            return (LayoutObject)LayoutGenProp?.GetObject() ?? new LayoutObject(this.GetParentWebPanel());
        }

        // Chains four checks, each of which short-circuits to false. A wizard main panel reference
        // must be set, that object must have a FormDesignerPart, its root node must be a
        // WebFormNode, and that node's wizard main node must list this KBObject among its related
        // panels. The == true turns a null from a missing wizard main node into false. When
        // KBObject is not a WebPanel, the as cast hands null to Contains.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsInsideWizard()
        {
            return WizardMainPanel != null && WizardMainPanel.GetObject(Model).Parts.Get<FormDesignerPart>() is FormDesignerPart wizardMainPart && wizardMainPart.RootNode is WebFormNode parentWebFormNode && parentWebFormNode.GetWizardMainNode()?.GetWizardRelatedPanels().Contains(this.KBObject as WebPanel) == true;
        }

        // A wizard main node on this form takes priority. Otherwise the method follows
        // WizardMainPanel to that panel's form and reads the wizard SDT there. The as cast yields
        // null when the referenced object is not an SDT, and null is also returned when neither
        // form has a wizard main node.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal SDT GetMainWizardSDT()
        {
            if (GetWizardMainNode() != null)
            {
                return GetWizardMainNode().WizardSDT.GetObject(Model) as SDT;
            }

            FormDesignerPart wizardMainPart = WizardMainPanel.GetObject(Model).Parts.Get<FormDesignerPart>();
            if (wizardMainPart != null && wizardMainPart.RootNode is WebFormNode parentWebFormNode && parentWebFormNode.GetWizardMainNode() != null)
            {
                return parentWebFormNode.GetWizardMainNode().WizardSDT.GetObject(Model) as SDT;
            }

            return null;
        }

        // Returns only top-level grids, so grids nested inside other grids are not returned here.
        // Cast is lazy, so if a grid does not implement IPopOverGenerator, InvalidCastException is
        // thrown during enumeration and not at this call.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
        {
            return SelectFirstLevelGrids().Cast<IPopOverGenerator>();
        }

        // The //PopOver path searches from the document root, unlike the .// paths above, and
        // pop-overs inside any grid are then excluded. The grids that can hold pop-overs come from
        // GetPopOverGenerators.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<IPopOverNode> GetPopOverDirectElements()
        {
            return SelectElements<PopOverNode>("//PopOver").Where(popOver => !popOver.IsInsideParentType<BaseGridNode>()).Cast<IPopOverNode>();
        }
    }
}

/*
 * Declares, through attributes on the web form root node, the controls, events, subroutines and
 * variables that this node can contribute to a generated web panel. GetVariables then yields the
 * concrete variable definitions for one VariablesPart. A fixed core set is always produced. Other
 * groups are produced only when queries over the designer tree find matching nodes, such as grids
 * with saved state, runtime filters, multiple selection, conditional confirmation, wizard
 * membership, pop-overs or activity logging. Apart from the per-grid wizard item names and the
 * activity log names, the name passed to each FormVariable matches the first argument of a
 * VariableDef attribute on this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition attribute pairs a key used by the generator with the name the element gets
    // in the generated object, for example key "ContextualHelpControlsList" with name
    // "ControlsList". Names containing {InternalName}, such as
    // "K2BFilterValuesSDT_{InternalName}", embed the node's internal name in the generated
    // identifier.
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "PopOver_UC.ClearComponent", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = false,
                    CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Visible, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Visible, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Visible, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Hidden, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Hidden, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Visible, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Visible, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Hidden, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Visible, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Visible, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Visible, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Visible, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Hidden, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Hidden, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Hidden, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Visible, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Visible, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Hidden, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Visible, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Visible, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Visible, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Visible, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Visible, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Visible, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Visible, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Visible, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Visible, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Visible, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Visible, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Visible, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Visible, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Visible, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Visible, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Visible, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Visible, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Visible, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Visible, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode :
        Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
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
        IDynamicVariablesGenerator,
        IPopOverGenerator 
    {

        #region IVariablesGenerator Members

        // Iterator method, so nothing runs until the result is enumerated, and each new
        // enumeration re-runs every tree query and creates fresh Variable objects. The owning
        // object of varsPart is expected to be a WebPanel, because webPanel.Model is read for most
        // type lookups and the `as` cast yields null for any other object kind. Variables come out
        // in a fixed order: the core set first, then each optional group in the order written
        // below.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            WebPanel webPanel = varsPart.KBObject as WebPanel;

            // Every definition is a new Variable bound to varsPart. The local `variable` is only a
            // holder that is reassigned, so an instance that has already been yielded is not
            // touched by later steps.
            Variable variable = new Variable(varsPart);
            VariableHelper.SetType(webPanel.Model, "Window", variable);
            yield return new FormVariable(variable, "Window");

            variable = new Variable(varsPart);
            // Types the variable as the "Message" level of the "GeneXus.Common.Messages"
            // structure. Unlike the neighbouring lookups, it resolves against the model of this
            // node's own KBObject.
            VariableHelper.SetSDTLevelType(variable, KBObject.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(variable, "Message");

            variable = new Variable(varsPart);
            VariableHelper.SetType(webPanel.Model, "K2BTrnContext", variable);
            yield return new FormVariable(variable, "TrnContext");

            variable = new Variable(varsPart);
            VariableHelper.SetType(webPanel.Model, "K2BTrnContext.Attribute", variable);
            yield return new FormVariable(variable, "TrnContextAtt");

            #region Contextual help
            // Contextual-help controls are generated only when the node uses the AbstractLayout
            // form generator; under any other generator this group is skipped even if help values
            // exist.
            if (WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
            {
                // string.Format builds the query //Variable[@ContextualHelpValue!=""], which
                // selects Variable nodes at any depth whose help value is not empty. The next line
                // runs the same query for SDTVariable nodes.
                IBaseCollection<BaseDesignerNode> helpVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                IBaseCollection<BaseDesignerNode> helpSDTVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
                // The two groups are counted together. For example, 0 plain variables plus 2 SDT
                // variables with help gives 2, so both the list and the list item variables are
                // yielded once.
                if (helpVariables.Count + helpSDTVariables.Count > 0)
                {
                    variable = new Variable(varsPart);
                    VariableHelper.SetType(webPanel.Model, "K2BControlsList", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsList");

                    variable = new Variable(varsPart);
                    VariableHelper.SetType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsListItem");
                }
            }
            #endregion

            #region Line separator
            // The list and item variables are produced together whenever
            // ShouldGenerateLineSeparatorUserControl returns true, so the generated code can fill
            // the list item by item.
            if (ShouldGenerateLineSeparatorUserControl())
            {
                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BLineSeparatorControlList", variable);
                yield return new FormVariable(variable, "LineSeparatorControlsList");

                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BLineSeparatorControlList.K2BLineSeparatorControlListItem", variable);
                yield return new FormVariable(variable, "LineSeparatorControlsListItem");
            }
            #endregion

            variable = new Variable(varsPart);
            VariableHelper.SetType(webPanel.Model, "HttpRequest", variable);
            yield return new FormVariable(variable, "HttpRequest");

            #region Grid state
            // SelectGrids is queried again for each test in this method. Any stops at the first
            // grid that saves its state, and one such grid is enough to add all three grid-state
            // variables.
            if (SelectGrids().Any(grid => grid.SaveGridState))
            {
                variable = new Variable(varsPart);
                // The key is a plain VARCHAR with no SDT type, unlike GridState and its
                // FilterValue level, which are typed from K2BGridState.
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "GridStateKey");

                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BGridState", variable);
                yield return new FormVariable(variable, "GridState");

                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BGridState.FilterValue", variable);
                yield return new FormVariable(variable, "GridStateFilterValue");
            }
            #endregion

            // A grid counts only when MultiRowIndex is neither null nor empty. However many grids
            // qualify, a single numeric MultiRowCurrentIndex is yielded.
            if (SelectGrids().Any(grid => string.IsNullOrEmpty(grid.MultiRowIndex) == false))
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            #region Runtime Filters
            // The filter collection and its item are yielded when at least one grid has runtime
            // filters.
            if (SelectGrids().Any(grid => grid.HasRuntimeFilters()))
            {
                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BFilterValuesSDT", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDT");

                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

                // MultipleFilterItem is checked only inside the runtime-filter group. If no grid
                // has runtime filters, it is not produced even when a grid reports multiple-value
                // filters.
                if (SelectGrids().Any(grid => grid.HasMultipleValueFilters()))
                {
                    variable = new Variable(varsPart);
                    VariableHelper.SetType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
            }
            #endregion

            // The activity list and its item are yielded unconditionally. They are separate from
            // the optional activity-log variables near the end.
            variable = new Variable(varsPart);
            VariableHelper.SetType(webPanel.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = new Variable(varsPart);
            VariableHelper.SetType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            #region Conditional confirmation
            // HasConditionalConfirm gates three plain variables: a CHARACTER message, a Boolean
            // flag and a CHARACTER sub-id. They match the ConfirmYes/ConfirmNo events and
            // confirm-dialog controls declared on the class.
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
            #endregion

            // Any MultipleSelection element anywhere in the tree is enough to add the Boolean
            // InCollection variable.
            if (SelectASingleElement("//MultipleSelection") != null)
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "InCollection");
            }

            // A grid whose columns can be chosen at runtime needs the column collection and a
            // single-item variable typed from K2BGridColumns.
            if (FoundGridWithRuntimeSelection())
            {
                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BGridColumns", variable);
                yield return new FormVariable(variable, "GridColumns");

                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
                yield return new FormVariable(variable, "GridColumn");
            }

            #region IF date/time filter
            // A semantic date-range filter needs both the server date (DATE) and the server
            // date-time (DATETIME).
            if (IncludesSemanticDateRangeFilter())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.DATE;
                yield return new FormVariable(variable, "ServerDateVariable");

                variable = new Variable(varsPart);
                variable.Type = eDBType.DATETIME;
                yield return new FormVariable(variable, "ServerNowVariable");
            }
            #endregion

            #region Wizard
            // Wizard variables are produced only when the node sits inside a wizard. WizardData
            // and StepCompleted are always part of this group.
            if (IsInsideWizard())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.CHARACTER;
                yield return new FormVariable(variable, "WizardData");

                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "StepCompleted");

                // GetMainWizardSDT can return null. In that case WizardMainSDT is not yielded, but
                // the per-grid loop below still runs.
                SDT mainWizardSDT = GetMainWizardSDT();
                if (mainWizardSDT != null)
                {
                    variable = new Variable(varsPart);
                    VariableHelper.SetSDTType(variable, mainWizardSDT);
                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                // Both collections start empty, and GetWizardSDTFields fills them. selectedFields
                // is then passed to the per-grid test.
                BaseCollection<string> wizardFields = new BaseCollection<string>();
                BaseCollection<string> selectedFields = new BaseCollection<string>();
                GetWizardSDTFields(wizardFields, selectedFields);

                bool foundSelection = false;
                foreach (BaseGridNode grid in SelectGrids())
                {
                    // Each qualifying grid gets its own variable. Its name comes from
                    // GetWizardSDTItemInternalName(grid.InternalName), and its type is the level
                    // of the main wizard SDT that GetSDTLevelDefinition finds for that grid.
                    if (ShouldGenerateSelectionInitialization(grid, selectedFields))
                    {
                        foundSelection = true;
                        string itemName = GetWizardSDTItemInternalName(grid.InternalName);
                        variable = new Variable(varsPart);
                        VariableHelper.SetSDTLevelType(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.InternalName));
                        yield return new FormVariable(variable, itemName);
                    }
                }

                // The flag makes the shared helper variables appear once, no matter how many grids
                // qualify. For example, two qualifying grids give two item variables, one
                // WizardItemInCollection and one WizardItemIndex. With no qualifying grid, neither
                // helper is produced.
                if (foundSelection)
                {
                    variable = new Variable(varsPart);
                    variable.Type = eDBType.Boolean;
                    yield return new FormVariable(variable, "WizardItemInCollection");

                    variable = new Variable(varsPart);
                    variable.Type = eDBType.NUMERIC;
                    yield return new FormVariable(variable, "WizardItemIndex");
                }
            }
            #endregion

            #region Popover Controls
            // PopOverHelper.HasPopOver decides for the whole node. When it is true, the pop-over
            // collection, its item and the selected-URL variable are yielded together.
            if (PopOverHelper.HasPopOver(this))
            {
                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BPopOver", variable);
                yield return new FormVariable(variable, "PopOverControlsSDT");

                variable = new Variable(varsPart);
                VariableHelper.SetType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
                yield return new FormVariable(variable, "PopOverControlsSDTItem");

                variable = new Variable(varsPart);
                // The selected URL is based on the GeneXus Url domain instead of having a type set
                // directly, so its type follows that domain.
                variable.DomainBasedOn = Domain.Get(KBObject.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(variable, "PopOverSelectedUrl");
            }
            #endregion

            #region Activity log
            // Logging applies when the node itself is On, or when any action node returned by
            // GetActionNodes is On. Because `||` and Any both stop early, action nodes are not
            // inspected when the node is On.
            if (ActivityLogValue == ActivityLogValue.On || GetActionNodes().Any(actionNode => actionNode.ActivityLogValue == ActivityLogValue.On))
            {
                // Yields one variable for each definition returned by ActivityLog.Variables(),
                // named and typed from that definition. An empty sequence adds nothing.
                foreach (VariableDefinition variableDefinition in ActivityLog.Variables())
                {
                    variable = new Variable(varsPart);
                    VariableHelper.SetType(webPanel.Model, variableDefinition.TypeName, variable);
                    yield return new FormVariable(variable, variableDefinition.Name);
                }
            }
            #endregion
        }

        #endregion
    }
}

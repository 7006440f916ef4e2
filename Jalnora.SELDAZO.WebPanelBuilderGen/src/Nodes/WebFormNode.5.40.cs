/*
 * Declares, through attributes on the WebForm root node class, the events, variables and controls
 * its generator works with, and builds the list of form variables a web panel needs.
 * GetWebFormVariables is a lazy iterator. It always yields a core set: window, messages,
 * transaction context, transaction context attribute, HTTP request and activity list. Other groups
 * are added only when the node tree or the class's own predicates show a feature that uses them,
 * such as grid state, filters, conditional confirmation, wizards, pop-overs or activity logging.
 * The checks run during enumeration, not at the call, so the result reflects the tree as it stands
 * when it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;

using Artech.Common.Collections;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef pairs a key with the event name given as its fourth argument. Quoted names
    // such as 'U_OpenPage' follow GeneXus user-event syntax, while GlobalEvents.K2B_WizardConfirm
    // and PopOver_UC.ActivateComponent name a global event and a control event. The VariableDef
    // and ControlDef lists below pair keys with names in the same way. Most keys yielded by
    // GetWebFormVariables, such as "GridStateKey" or "PopOverSelectedUrl", match a VariableDef key
    // here. The key can differ from the declared name: "ContextualHelpControlsList" is declared
    // with the name "ControlsList".
    [MethodDef("Refresh", MethodType_Enum.Default, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Default, MethodVisibilityType_Enum.Hidden, "Start", false)]

    //WEBFORM - PROCESSING
    #region WEBFORM - PROCESSING
    [MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Default, MethodVisibilityType_Enum.Processing, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Default, MethodVisibilityType_Enum.Processing, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Default, MethodVisibilityType_Enum.Processing, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Default, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Default, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
    #endregion

    //WEBFORM - VARIABLES
    #region WEBFORM - VARIABLES
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "HttpRequest", false)]
    // Window
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "Window", false)]
    //Transaction Context
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "TrnContext", false)]
    //Grid State
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridState", true)]
    //Grid State Key
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "GridStateKey", true)]
    // IN collections for prompts
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "InCollection", true)]
    // Transaction Context Attribute
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "TrnContextAtt", false)]
    //Grid State Filter Value
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "GridStateFilterValue", true)]
    //Server Date variable
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "ServerDateVariable", true)]
    //Server Now variable
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "ServerNowVariable", true)]
    //Boolean wizard step completed variable
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "WizardStepCompleted", true)]
    //Message Variable-Useful for Multi-line error messages
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "Message", false)]
    //Confirm Message Variable- Hold Agreement/Disclaimer Messages.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "WizardData", true)]
    //Control List Variable for Processing Contextual Help
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ControlsList", true)]
    //Control List Variable Item for Processing Contextual Help
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "ControlsListItem", true)]
    //Integer variables to identify the row that we should load in a MultiRow grid.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "MultiRowCurrentIndex", true)]
    //Char variables to hold the confirmation subid
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ConfirmationSubId", true)]
    //Character variables to hold the Activity List-used to implement the Activity Log Feature
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ActivityListItem", true)]
    //Boolean variable to know whether the program is inside a wizard or not.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "WizardItemInCollection", true)]
    //Integer variable to control the item index being handled when working with wizards.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "WizardItemIndex", true)]
    //Variable to hold the WizardMain SDT
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "WizardMainSDT", true)]
    //Variable to hold the LineSeparator control list
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsList", true)]
    //Variable to hold the LineSeparator current item for each iteration
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "LineSeparatorControlsListItem", true)]
    //Variable to hold the PopOver controls list collection.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "PopOverControls", true)]
    // Variables used for filtering columns.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "K2BFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "ColumnTitle", true)]
    // SDT to store the Semantic Range Value filters set by the user.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "ConfirmationRequired", true)]
    // Activity Log definition.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
    // Variables to hold SDTs to be used in the list of popovers.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "PopOverSelectedUrl", true)]
    #endregion

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
            InternalNameVisible = false,
            CaptionProperties = "Title"
            )]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "TableConditionalConfirm", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "I_ButtonConfirmNo", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "PopOver_Section", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "ContextHelpUserControl", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Any, ControlVisibilityType_Enum.Any, "Section_CondConf_Dialog_Inner", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
                                           IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
                                           ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
                                           IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region IWebFormGenerator Members

        // Yields one FormVariable per variable the form needs, each a newly built Variable of
        // varsPart paired with a key string. Because this is an iterator, a caller that stops
        // enumerating early gets only the leading groups. Enumerating twice repeats every
        // node-tree query and builds new Variable instances.
        public virtual System.Collections.Generic.IEnumerable<FormVariable> GetWebFormVariables(VariablesPart varsPart)
        {
            // The type lookups below read webPanel.Model without a null check, so the owning
            // object of varsPart is expected to be a WebPanel. Any other object type makes the
            // as-cast return null.
            Jalnora.Genexus.Common.Objects.WebPanel webPanel = varsPart.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

            // Window
            Variable var = new Variable(varsPart);
            // This overload takes the model first and then a type name. Here it types the variable
            // as the Window data type under the key "Window".
            VariablesHelper.SetVariableType(webPanel.Model, "Window", var);
            yield return new FormVariable(var, "Window");

            var = new Variable(varsPart);
            // Message uses a different overload of SetVariableType, which takes a module
            // "GeneXus.Common.Messages" and a type name "Message" separately. It also reads the
            // model from this.KBObject rather than from webPanel.
            VariablesHelper.SetVariableType(var, this.KBObject.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(var, "Message");

            //Transaction Context
            var = new Variable(varsPart);
            VariablesHelper.SetVariableType(webPanel.Model, "K2BTrnContext", var);
            yield return new FormVariable(var, "TrnContext");

            var = new Variable(varsPart);
            // A dotted name such as K2BTrnContext.Attribute selects an item level inside a
            // structured type, so TrnContextAtt holds one element of TrnContext. The same dotted
            // form is used below for the control-list, grid-state, filter, grid-column and
            // pop-over item variables.
            VariablesHelper.SetVariableType(webPanel.Model, "K2BTrnContext.Attribute", var);
            yield return new FormVariable(var, "TrnContextAtt");

            // Contextual-help variables are produced only under the New web form generator. With
            // any other generator value this block adds nothing, even when nodes carry help text.
            if (WebFormGenerator == WebFormGenerators_Enum.New)
            {
                // The format call builds the query //Variable[@ContextualHelpValue!=""], which
                // selects every Variable node anywhere in the tree with a non-empty
                // ContextualHelpValue. The next line does the same for SDTVariable nodes.
                IBaseCollection<BaseDesignerNode> helpVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                IBaseCollection<BaseDesignerNode> helpSDTVariables = this.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
                // One help value on either node kind is enough. For example, zero Variable matches
                // plus one SDTVariable match gives a count of 1, so both the list and its item
                // variable are yielded, once each.
                if (helpVariables.Count + helpSDTVariables.Count > 0)
                {
                    var = new Variable(varsPart);
                    VariablesHelper.SetVariableType(webPanel.Model, "K2BControlsList", var);
                    yield return new FormVariable(var, "ContextualHelpControlsList");

                    var = new Variable(varsPart);
                    VariablesHelper.SetVariableType(webPanel.Model, "K2BControlsList.ControlsListItem", var);
                    yield return new FormVariable(var, "ContextualHelpControlsListItem");
                }
            }

            var = new Variable(varsPart);
            VariablesHelper.SetVariableType(webPanel.Model, "HttpRequest", var);
            yield return new FormVariable(var, "HttpRequest");

            // Any stops at the first grid for which GridUsesGridState returns true. The key, the
            // state and the filter-value variables are therefore added once, as a group, however
            // many grids use grid state.
            if (this.SelectGrids().Any(GridUsesGridState))
            {
                var = new Variable(varsPart);
                // The state key is typed directly as VARCHAR rather than through a named type,
                // unlike the state itself on the following lines.
                var.VarType = eDBType.VARCHAR;
                yield return new FormVariable(var, "GridStateKey");

                var = new Variable(varsPart);
                VariablesHelper.SetVariableType(webPanel.Model, "K2BGridState", var);
                yield return new FormVariable(var, "GridState");

                var = new Variable(varsPart);
                VariablesHelper.SetVariableType(webPanel.Model, "K2BGridState.FilterValue", var);
                yield return new FormVariable(var, "GridStateFilterValue");
            }

            // A single numeric index is shared by the form. Two multi-row grids still produce only
            // one MultiRowCurrentIndex.
            if (this.SelectGrids().Any(GridIsMultiRow))
            {
                var = new Variable(varsPart);
                var.VarType = eDBType.NUMERIC;
                yield return new FormVariable(var, "MultiRowCurrentIndex");
            }

            // Both the filter-values collection and its item type are added when at least one grid
            // reports filter values.
            if (this.SelectGrids().Any(GridHasFilterValues))
            {
                var = new Variable(varsPart);
                VariablesHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT", var);
                yield return new FormVariable(var, "K2BFilterValuesSDT");

                var = new Variable(varsPart);
                VariablesHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", var);
                yield return new FormVariable(var, "K2BFilterValuesSDTItem");

                // This check sits inside the filter-values block, so MultipleFilterItem appears
                // only when both tests pass. The two tests may be met by different grids. A grid
                // with multiple-value filters contributes nothing here unless some grid passes
                // GridHasFilterValues.
                if (this.SelectGrids().Any(GridHasMultipleValueFilters))
                {
                    var = new Variable(varsPart);
                    VariablesHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", var);
                    yield return new FormVariable(var, "MultipleFilterItem");
                }
            }

            // The activity list and its item are yielded unconditionally, unlike the feature-gated
            // activity log variables at the end of the method.
            var = new Variable(varsPart);
            VariablesHelper.SetVariableType(webPanel.Model, "K2BActivityList", var);
            yield return new FormVariable(var, "ActivityList");

            var = new Variable(varsPart);
            VariablesHelper.SetVariableType(webPanel.Model, "K2BActivityList.K2BActivityListItem", var);
            yield return new FormVariable(var, "ActivityListItem");

            // Conditional confirmation needs three variables: a character message, a boolean
            // required flag and a character sub-id. All three are added together or not at all.
            if (HasConditionalConfirm())
            {
                var = new Variable(varsPart);
                var.VarType = eDBType.CHARACTER;
                yield return new FormVariable(var, "ConfirmMessage");

                var = new Variable(varsPart);
                var.VarType = eDBType.BOOLEAN;
                yield return new FormVariable(var, "ConfirmationRequired");

                var = new Variable(varsPart);
                var.VarType = eDBType.CHARACTER;
                yield return new FormVariable(var, "ConfirmationSubId");
            }

            // A MultipleSelection node anywhere in the tree adds one boolean InCollection
            // variable.
            if (this.SelectSingleElement("//MultipleSelection") != null)
            {
                var = new Variable(varsPart);
                var.VarType = eDBType.BOOLEAN;
                yield return new FormVariable(var, "InCollection");
            }

            // When a grid supports choosing columns at runtime, both the column collection and its
            // item type are added.
            if (FoundGridWithRuntimeSelection())
            {
                var = new Variable(varsPart);
                VariablesHelper.SetVariableType(webPanel.Model, "K2BGridColumns", var);
                yield return new FormVariable(var, "GridColumns");

                var = new Variable(varsPart);
                VariablesHelper.SetVariableType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", var);
                yield return new FormVariable(var, "GridColumn");
            }

            // A semantic date range filter needs the server's current date and date-time, typed
            // DATE and DATETIME.
            if (this.IncludesSemanticDateRangeFilter())
            {
                var = new Variable(varsPart);
                var.VarType = eDBType.DATE;
                yield return new FormVariable(var, "ServerDateVariable");

                var = new Variable(varsPart);
                var.VarType = eDBType.DATETIME;
                yield return new FormVariable(var, "ServerNowVariable");
            }

            // The wizard block first adds the character WizardData and the boolean StepCompleted
            // variables. It then adds structured variables derived from the main wizard SDT.
            if (IsInsideWizard())
            {
                var = new Variable(varsPart);
                var.VarType = eDBType.CHARACTER;
                yield return new FormVariable(var, "WizardData");

                var = new Variable(varsPart);
                var.VarType = eDBType.BOOLEAN;
                yield return new FormVariable(var, "StepCompleted");

                var = new Variable(varsPart);
                // When GetMainWizardSDT returns null, no WizardMainSDT variable is yielded, and
                // the block continues with the field lookup.
                SDT mainSDT = GetMainWizardSDT();
                if (mainSDT != null)
                {
                    var = new Variable(varsPart);
                    VariablesHelper.SetSDTType(var, mainSDT);
                    yield return new FormVariable(var, "WizardMainSDT");
                }

                BaseCollection<string> fields = new BaseCollection<string>();
                BaseCollection<string> values = new BaseCollection<string>();
                // GetWizardSDTFields fills the two collections passed in. Only values is read
                // afterwards, as input to ShouldGenerateSelectionInitialization.
                GetWizardSDTFields(fields, values);

                // The flag records whether any grid produced an item variable, so that the shared
                // flag and index variables below are yielded once after the loop rather than once
                // per grid.
                bool hasSelectionInitialization = false;
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    // Each grid is tested against the wizard SDT values. Every grid that passes
                    // gets its own item variable, so two qualifying grids yield two item
                    // variables.
                    if (ShouldGenerateSelectionInitialization(grid, values))
                    {
                        hasSelectionInitialization = true;
                        // The key for this variable is derived from the grid's internal name by
                        // GetWizardSDTItemInternalName, not taken from a VariableDef declared on
                        // the class.
                        string internalName = GetWizardSDTItemInternalName(grid.InternalName);
                        var = new Variable(varsPart);
                        // The item variable is typed as the level of the main wizard SDT that
                        // GetSDTLevelDefinition selects for this grid's internal name.
                        VariablesHelper.SetSDTType(var, mainSDT, GetSDTLevelDefinition(mainSDT, grid.InternalName));
                        yield return new FormVariable(var, internalName);
                    }
                }

                // WizardItemInCollection and WizardItemIndex are shared by all grids that passed.
                // For example, three qualifying grids give three item variables but only one
                // boolean and one numeric variable here.
                if (hasSelectionInitialization)
                {
                    var = new Variable(varsPart);
                    var.VarType = eDBType.BOOLEAN;
                    yield return new FormVariable(var, "WizardItemInCollection");

                    var = new Variable(varsPart);
                    var.VarType = eDBType.NUMERIC;
                    yield return new FormVariable(var, "WizardItemIndex");
                }
            }

            // Pop-overs need the controls collection, its item type and a URL variable for the
            // selected entry.
            if (HasPopOver())
            {
                var = new Variable(varsPart);
                VariablesHelper.SetVariableType(webPanel.Model, "K2BPopOver", var);
                yield return new FormVariable(var, "PopOverControlsSDT");

                var = new Variable(varsPart);
                VariablesHelper.SetVariableType(webPanel.Model, "K2BPopOver.K2BPopOverItem", var);
                yield return new FormVariable(var, "PopOverControlsSDTItem");

                var = new Variable(varsPart);
                // PopOverSelectedUrl is not given a data type directly. It is based on the domain
                // Url in the GeneXus module, looked up in this object's model.
                var.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(var, "PopOverSelectedUrl");
            }

            // Activity Log hidden variables.
            if (ActivityLogValue == ActivityLogValue.Yes || GetActionNodes().Any(ActionUsesActivityLog))
            {
                // The activity log variables are added when the node's ActivityLogValue is Yes, or
                // when any action node passes ActionUsesActivityLog. Each VariableDefinition
                // returned by ActivityLog.Variables supplies both the type name and the key, so
                // the set and names come from ActivityLog rather than from this class.
                foreach (VariableDefinition activityVariable in ActivityLog.Variables())
                {
                    var = new Variable(varsPart);
                    VariablesHelper.SetVariableType(webPanel.Model, activityVariable.TypeName, var);
                    yield return new FormVariable(var, activityVariable.Name);
                }
            }
        }
        #endregion
    }
}

/*
 * Builds the list of GeneXus variables that a generated web panel needs, working from this
 * designer node tree. GetVariables is a lazy iterator. Each step creates a new Variable on the
 * given part, sets its type, and yields it paired with an internal name. A few variables are
 * always produced. The rest depend on queries over the node tree: grid flags, XPath selections,
 * the generator mode, wizard membership, pop-over use and activity logging. Every query runs only
 * when the caller enumerates that far. So the result reflects the tree at enumeration time, not
 * when GetVariables is called.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using LanviRa.Resources;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;

    // The literal internal names passed to FormVariable in GetVariables each match the first
    // argument of a VariableDef below, for example "GridStateKey" or "PopOverControlsSDT".
    // Renaming one side without the other breaks that pairing. Two kinds of names have no
    // VariableDef of their own: wizard item names, which come from GetWizardSDTItemInternalName,
    // and activity log names, which come from ActivityLog.Variables.
    [ControlDef("TableConditionalConfirm", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "TableConditionalConfirm", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.DISABLED, "ContextHelpUserControl", true)]
    
    [VariableDef("Window", VariableVisibilityType_Enum.DISABLED, "Window", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.DISABLED, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.DISABLED, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.DISABLED, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.ENABLED, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.DISABLED, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.DISABLED, "GridStateFilterValue", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.DISABLED, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.DISABLED, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.DISABLED, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.DISABLED, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.DISABLED, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.DISABLED, "PopOverControls", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.DISABLED, "ServerNowVariable", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.DISABLED, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.DISABLED, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.DISABLED, "GridColumn", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.DISABLED, "ServerDateVariable", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.DISABLED, "FoundColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.DISABLED, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.DISABLED, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.DISABLED, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.DISABLED, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.DISABLED, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.DISABLED, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.DISABLED, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.DISABLED, "PopOverSelectedUrl", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DISABLED, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DISABLED, "ConfirmationRequired", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ENABLED, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.DISABLED, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ENABLED, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ENABLED, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ENABLED, "ActivityListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ENABLED, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ENABLED, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.DISABLED, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ENABLED, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.DISABLED, "LineSeparatorControlsListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    [MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.DISABLED, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.DISABLED, "Refresh", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.ENABLED, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.ENABLED, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.USER, MethodVisibilityType_Enum.READONLY, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.USER, MethodVisibilityType_Enum.READONLY, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.USER, MethodVisibilityType_Enum.READONLY, "'U_RefreshPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.USER, MethodVisibilityType_Enum.READONLY, "'U_WizardConfirm'", true)]
    
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.ENABLED, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.DISABLED, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.DISABLED, "PopOver_UC.ClearComponent", true)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
        IPopOverGenerator, IForm
    {
        #region IVariablesGenerator Members
        // The order of yields is fixed: standard variables first, then each feature block in turn.
        // A caller that stops enumerating early gets only a prefix of the list, and the checks for
        // later blocks are never run.
        public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varsPart)
        {
            // Precondition: varsPart.KBObject must be a WebPanel. The as-cast yields null for any
            // other object, and the first webPanel.Model access below would then throw
            // NullReferenceException.
            Genexus.Common.Objects.WebPanel webPanel = varsPart.KBObject as Genexus.Common.Objects.WebPanel;
            // One local is reused throughout, but every block assigns a freshly constructed
            // Variable before yielding. Each FormVariable therefore carries its own instance.
            Genexus.Common.Variable variable;

            #region Standard variables
            // Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList and
            // ActivityListItem are yielded unconditionally. Every other variable depends on a
            // check below.
            variable = new Genexus.Common.Variable(varsPart);
            VariableHelper.SetVariableType(webPanel.Model, "Window", variable);
            yield return new FormVariable(variable, "Window");

            variable = new Genexus.Common.Variable(varsPart);
            // Unlike its neighbours, Message is built with SetCollectionType. It becomes a
            // collection whose item type comes from the GeneXus.Common.Messages SDT, taken from
            // this node's KBObject model rather than from webPanel.Model.
            VariableHelper.SetCollectionType(variable, KBObject.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(variable, "Message");

            variable = new Genexus.Common.Variable(varsPart);
            VariableHelper.SetVariableType(webPanel.Model, "K2BTrnContext", variable);
            yield return new FormVariable(variable, "TrnContext");

            variable = new Genexus.Common.Variable(varsPart);
            VariableHelper.SetVariableType(webPanel.Model, "K2BTrnContext.Attribute", variable);
            yield return new FormVariable(variable, "TrnContextAtt");
            #endregion

            #region Contextual help variables
            // Both conditions are needed: the generator must be in ABSTRACT mode, and at least one
            // element must carry a non-empty ContextualHelpValue. The formatted XPaths become
            // //Variable[@ContextualHelpValue!=""] and //SDTVariable[@ContextualHelpValue!=""],
            // and their two counts are summed. For example, counts of 0 and 1 give 1 > 0, so the
            // two controls-list variables are produced. The && short-circuits, so neither
            // selection runs outside ABSTRACT mode.
            if (WebFormGenerator == WebFormGenerators_Enum.ABSTRACT &&
                SelectElements(String.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue")).Count +
                SelectElements(String.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue")).Count > 0)
            {
                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BControlsList", variable);
                yield return new FormVariable(variable, "ContextualHelpControlsList");

                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
                yield return new FormVariable(variable, "ContextualHelpControlsListItem");
            }
            #endregion

            variable = new Genexus.Common.Variable(varsPart);
            // HttpRequest sits outside any region but is still unconditional.
            VariableHelper.SetVariableType(webPanel.Model, "HttpRequest", variable);
            yield return new FormVariable(variable, "HttpRequest");

            #region GridState variables
            // SelectGrids is called afresh for each feature test, so each Any scans all grids
            // again. One grid with PersistState is enough to add all three grid-state variables.
            if (SelectGrids().Any((grid) => grid.PersistState))
            {
                variable = new Genexus.Common.Variable(varsPart);
                // GridStateKey gets only a VARCHAR type here. No length or domain is set in this
                // method.
                variable.Type = Genexus.Common.eDBType.VARCHAR;
                yield return new FormVariable(variable, "GridStateKey");

                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BGridState", variable);
                yield return new FormVariable(variable, "GridState");

                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BGridState.FilterValue", variable);
                yield return new FormVariable(variable, "GridStateFilterValue");
            }
            #endregion

            // One grid with multi-row selection is enough to add the numeric MultiRowCurrentIndex.
            if (SelectGrids().Any((grid) => grid.HasMultiRowSelection))
            {
                variable = new Genexus.Common.Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.NUMERIC;
                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            #region Auxiliar variables for filters
            // The two filter SDT variables are added when any grid has filters.
            if (SelectGrids().Any((grid) => grid.HasFilters))
            {
                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDT");

                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

                #region Multiple values filter
                // MultipleFilterItem is reached only inside the HasFilters block. It therefore
                // requires both tests to pass, though not necessarily on the same grid. For
                // example, grid A with filters and grid B with a multiple-values filter together
                // still produce it.
                if (SelectGrids().Any((grid) => grid.HasMultipleValuesFilter))
                {
                    variable = new Genexus.Common.Variable(varsPart);
                    VariableHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
                #endregion
            }
            #endregion

            #region Activity list variables
            // The activity list variables do not depend on the ActivityLog check further down.
            // They are always yielded.
            variable = new Genexus.Common.Variable(varsPart);
            VariableHelper.SetVariableType(webPanel.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = new Genexus.Common.Variable(varsPart);
            VariableHelper.SetVariableType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");
            #endregion

            #region Conditional confirm variables
            // All three conditional-confirm variables are added together when
            // HasConditionalConfirm is true, and none of them otherwise.
            if (HasConditionalConfirm())
            {
                variable = new Genexus.Common.Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.CHARACTER;
                yield return new FormVariable(variable, "ConfirmMessage");

                variable = new Genexus.Common.Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(variable, "ConfirmationRequired");

                variable = new Genexus.Common.Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.CHARACTER;
                yield return new FormVariable(variable, "ConfirmationSubId");
            }
            #endregion

            // The // XPath matches a MultipleSelection element at any depth in the tree. A single
            // match adds the BOOLEAN InCollection.
            if (SelectSingleElement("//MultipleSelection") != null)
            {
                variable = new Genexus.Common.Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(variable, "InCollection");
            }

            #region Grid columns variables
            // The grid-columns collection and its item variable are added only when
            // FoundGridWithRuntimeSelection reports a grid.
            if (FoundGridWithRuntimeSelection())
            {
                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BGridColumns", variable);
                yield return new FormVariable(variable, "GridColumns");

                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
                yield return new FormVariable(variable, "GridColumn");
            }
            #endregion

            #region Variables for range filters
            // A semantic date range filter needs both a DATE and a DATETIME variable. They are
            // always added as a pair.
            if (IncludesSemanticDateRangeFilter())
            {
                variable = new Genexus.Common.Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.DATE;
                yield return new FormVariable(variable, "ServerDateVariable");

                variable = new Genexus.Common.Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.DATETIME;
                yield return new FormVariable(variable, "ServerNowVariable");
            }
            #endregion

            #region Wizard variables
            // The wizard block runs only when IsInsideWizard is true. WizardData and StepCompleted
            // are always added inside it, whatever the wizard SDT lookup returns.
            if (IsInsideWizard())
            {
                variable = new Genexus.Common.Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.CHARACTER;
                yield return new FormVariable(variable, "WizardData");

                variable = new Genexus.Common.Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(variable, "StepCompleted");

                variable = new Genexus.Common.Variable(varsPart);
                Genexus.Common.Objects.SDT wizardSDT = GetMainWizardSDT();
                // WizardMainSDT is yielded only when GetMainWizardSDT finds an SDT. A null result
                // skips just this variable, and the rest of the wizard block still runs.
                if (wizardSDT != null)
                {
                    variable = new Genexus.Common.Variable(varsPart);
                    VariableHelper.SetSDTType(variable, wizardSDT);
                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                #region Wizard items variables
                // GetWizardSDTFields fills both collections. Only variableLevelList is read
                // afterwards, to decide per grid whether a level item variable is needed.
                BaseCollection<string> subTypesFields = new BaseCollection<string>();
                BaseCollection<string> variableLevelList = new BaseCollection<string>();
                GetWizardSDTFields(subTypesFields, variableLevelList);
                bool generateSelectionInitialization = false;
                // Each grid that passes ShouldGenerateSelectionInitialization yields one variable.
                // Its name comes from the grid's WizardSDTLevel, and its type is that level of the
                // wizard SDT, resolved through GetSDTLevelDefinition.
                foreach (BaseGridNode gridNode in SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(gridNode, variableLevelList))
                    {
                        generateSelectionInitialization = true;
                        string itemInternalName = GetWizardSDTItemInternalName(gridNode.WizardSDTLevel);
                        variable = new Genexus.Common.Variable(varsPart);
                        VariableHelper.SetSDTLevelType(variable, wizardSDT, GetSDTLevelDefinition(wizardSDT, gridNode.WizardSDTLevel));
                        yield return new FormVariable(variable, itemInternalName);
                    }
                }

                // The flag records that at least one grid qualified. In that case
                // WizardItemInCollection and WizardItemIndex are added exactly once after the
                // loop, however many grids matched; with no matching grid neither is added.
                if (generateSelectionInitialization)
                {
                    variable = new Genexus.Common.Variable(varsPart);
                    variable.Type = Genexus.Common.eDBType.BOOLEAN;
                    yield return new FormVariable(variable, "WizardItemInCollection");

                    variable = new Genexus.Common.Variable(varsPart);
                    variable.Type = Genexus.Common.eDBType.NUMERIC;
                    yield return new FormVariable(variable, "WizardItemIndex");
                }
                #endregion
            }
            #endregion

            #region PopOver Controls variables
            // When UsesPopOver is true, three variables are added: the pop-over SDT collection,
            // its item, and the selected URL.
            if (UsesPopOver())
            {
                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BPopOver", variable);
                yield return new FormVariable(variable, "PopOverControlsSDT");

                variable = new Genexus.Common.Variable(varsPart);
                VariableHelper.SetVariableType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
                yield return new FormVariable(variable, "PopOverControlsSDTItem");

                variable = new Genexus.Common.Variable(varsPart);
                // PopOverSelectedUrl gets no explicit type. It is based on the GeneXus Url domain,
                // looked up in this node's KBObject model by its qualified name.
                variable.DomainBasedOn = Genexus.Common.Objects.Domain.Get(KBObject.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(variable, "PopOverSelectedUrl");
            }
            #endregion

            #region ActivityLog variables
            // Activity-log variables are added in two cases: the form-level ActivityLogValue is
            // Standard, or any action node has LogActivity set. Each entry returned by
            // ActivityLog.Variables yields one variable, whose type name and internal name both
            // come from that entry.
            if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Standard || GetActionNodes().Any((action) => action.LogActivity))
            {
                foreach (LanviRa.Utils.VariableDefinition variableDefinition in LanviRa.Utils.ActivityLog.Variables())
                {
                    variable = new Genexus.Common.Variable(varsPart);
                    VariableHelper.SetVariableType(webPanel.Model, variableDefinition.TypeName, variable);
                    yield return new FormVariable(variable, variableDefinition.Name);
                }
            }
            #endregion
        }
        #endregion
    }
}

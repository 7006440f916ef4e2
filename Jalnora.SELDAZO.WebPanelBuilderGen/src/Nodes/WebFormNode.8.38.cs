/*
 * Builds the set of web-panel variables that a WebForm designer node needs, as one lazily
 * evaluated sequence of typed variables. Each variable is keyed by a name declared in the class's
 * VariableDef attributes. A small fixed group is always produced. Other groups are added only when
 * the node's element tree or its settings call for them: contextual help, line separators, grid
 * state, filters, multi-row actions, conditional confirm, multiple selection, runtime column
 * selection, semantic date ranges, wizards, pop-overs and activity logging. Because the method
 * uses yield, none of these checks runs until the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Themes;
using Artech.Common.Properties;
using Artech.Genexus;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list declares, by key, the controls, methods and variables the node can
    // contribute, mostly with a third argument naming the generated item. Each key passed to
    // FormVariable in GetVariables appears here. For example, "ContextualHelpControlsList" is
    // declared with "ControlsList". "K2BFilterValuesSDT" carries an "{InternalName}" placeholder
    // in its third argument.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "Start", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        #region IVariablesGenerator Members
        // Every step creates a fresh Variable owned by varsPart, types it, and yields it wrapped
        // with its declaration key. Conditional groups are yielded together or not at all, so
        // paired list and item variables stay consistent. The caller sees variables in the order
        // written here. Re-enumerating the result re-runs every query and creates new Variable
        // instances.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // varsPart must belong to a WebPanel. Otherwise the as-cast yields null and the first
            // webPanel.Model access throws when enumeration reaches it.
            var webPanel = varsPart.KBObject as WebPanel;

            // Window, Message, TrnContext and TrnContextAtt are yielded on every call, ahead of
            // any conditional group.
            var variable = new Variable(varsPart);
            SDTHelper.SetVariableType(webPanel.Model, "Window", variable);
            yield return new FormVariable(variable, "Window");

            variable = new Variable(varsPart);
            // Unlike the other variables, Message takes its type from the "Message" entry of the
            // "GeneXus.Common.Messages" module, resolved in the definition object's model rather
            // than webPanel.Model.
            SDTHelper.SetVariableTypeFromModule(variable, GetDefinitionObject().Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(variable, "Message");

            variable = new Variable(varsPart);
            SDTHelper.SetVariableType(webPanel.Model, "K2BTrnContext", variable);
            yield return new FormVariable(variable, "TrnContext");

            variable = new Variable(varsPart);
            // The dotted name types the variable as the Attribute level inside K2BTrnContext, not
            // as the whole structure. The same pattern recurs for every ".Item" style name below.
            SDTHelper.SetVariableType(webPanel.Model, "K2BTrnContext.Attribute", variable);
            yield return new FormVariable(variable, "TrnContextAtt");

            // Contextual-help list variables are only considered when the form generator is
            // WorkWithForGenexusForTrn. Any other generator skips this block even if help values
            // exist.
            if (WebFormGenerator == WebFormGenerators_Enum.WorkWithForGenexusForTrn)
            {
                // The format call expands to //Variable[@ContextualHelpValue!=""], matching
                // Variable elements at any depth whose help value is non-empty. The next line does
                // the same for SDTVariable elements.
                var helpVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                var helpSDTVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
                // The two counts are summed. For example, 0 plain variables plus 2 SDT variables
                // with help gives 2 > 0, so both the list and its item variable are yielded.
                if (helpVariables.Count + helpSDTVariables.Count > 0)
                {
                    variable = new Variable(varsPart);
                    SDTHelper.SetVariableType(webPanel.Model, "K2BControlsList", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsList");

                    variable = new Variable(varsPart);
                    SDTHelper.SetVariableType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsListItem");
                }
            }

            // The separator list and its item type are produced together whenever
            // ShouldGenerateLineSeparatorUserControl reports true.
            if (ShouldGenerateLineSeparatorUserControl())
            {
                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BLineSeparatorControlList", variable);
                yield return new FormVariable(variable, "LineSeparatorControlsList");

                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BLineSeparatorControlList.K2BLineSeparatorControlListItem", variable);
                yield return new FormVariable(variable, "LineSeparatorControlsListItem");
            }

            // HttpRequest does not depend on any condition and is always yielded after the
            // optional help and separator groups.
            variable = new Variable(varsPart);
            SDTHelper.SetVariableType(webPanel.Model, "HttpRequest", variable);
            yield return new FormVariable(variable, "HttpRequest");

            // SelectGrids is called afresh for each Any check, so each condition re-scans the
            // grids. Any stops at the first grid that matches.
            if (SelectGrids().Any(grid => grid.SaveGridState))
            {
                variable = new Variable(varsPart);
                // GridStateKey gets a plain LONGVARCHAR type rather than a structured type.
                // GridState and GridStateFilterValue use the K2BGridState structure and its
                // FilterValue level.
                variable.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(variable, "GridStateKey");

                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BGridState", variable);
                yield return new FormVariable(variable, "GridState");

                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BGridState.FilterValue", variable);
                yield return new FormVariable(variable, "GridStateFilterValue");
            }

            // One INT index variable is shared by all grids that have multi-row actions. It is
            // yielded once no matter how many such grids exist.
            if (SelectGrids().Any(grid => grid.HasMultiRowActions))
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.INT;
                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            // The filter-values list and item are needed if at least one grid has filters.
            if (SelectGrids().Any(grid => grid.HasFilters))
            {
                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDT");

                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

                // This check is nested inside the filter block. A grid reporting multiple-values
                // filters yields MultipleFilterItem only when some grid also reports HasFilters.
                if (SelectGrids().Any(grid => grid.HasMultipleValuesFilters))
                {
                    variable = new Variable(varsPart);
                    SDTHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
            }

            // The activity list and its item are yielded on every call, independent of the
            // activity-log condition near the end.
            variable = new Variable(varsPart);
            SDTHelper.SetVariableType(webPanel.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = new Variable(varsPart);
            SDTHelper.SetVariableType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            // The three conditional-confirm variables (message text, required flag and sub-id) are
            // produced as a unit when HasConditionalConfirm is true.
            if (HasConditionalConfirm())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "ConfirmMessage");

                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ConfirmationRequired");

                variable = new Variable(varsPart);
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "ConfirmationSubId");
            }

            // A single MultipleSelection element anywhere in the tree is enough to add the
            // InCollection flag.
            if (SelectSingleElement("//MultipleSelection") != null)
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "InCollection");
            }

            // Column-selection variables are only added when FoundGridWithRuntimeSelection finds a
            // grid whose columns can be chosen at runtime. They are the K2BGridColumns list and
            // its item.
            if (FoundGridWithRuntimeSelection())
            {
                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BGridColumns", variable);
                yield return new FormVariable(variable, "GridColumns");

                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
                yield return new FormVariable(variable, "GridColumn");
            }

            // Semantic date-range filters get both a DATE and a DATETIME variable, yielded
            // together.
            if (IncludesSemanticDateRangeFilter())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.DATE;
                yield return new FormVariable(variable, "ServerDateVariable");

                variable = new Variable(varsPart);
                variable.Type = eDBType.DATETIME;
                yield return new FormVariable(variable, "ServerNowVariable");
            }

            // The wizard block runs only when the node is inside a wizard. WizardData and
            // StepCompleted are always part of it.
            if (IsInsideWizard())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "WizardData");

                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "StepCompleted");

                // When GetMainWizardSDT returns null, WizardMainSDT is not yielded, but the rest
                // of the wizard block still runs.
                var wizardSDT = GetMainWizardSDT();
                if (wizardSDT != null)
                {
                    variable = new Variable(varsPart);
                    SDTHelper.SetVariableType(variable, wizardSDT);
                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                // GetWizardSDTFields fills both collections in place. Only wizardCollections is
                // read afterwards, when deciding per grid whether a selection item variable is
                // needed.
                var wizardFields = new BaseCollection<string>();
                var wizardCollections = new BaseCollection<string>();
                GetWizardSDTFields(wizardFields, wizardCollections);

                // The flag records whether any grid produced a selection item, so the shared
                // helpers after the loop are yielded at most once.
                var selectionGenerated = false;
                foreach (BaseGridNode grid in SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(grid, wizardCollections))
                    {
                        selectionGenerated = true;
                        // The item variable's name is derived from the grid's internal name, so
                        // each qualifying grid yields its own distinctly named variable. Its type
                        // is the wizard structure level that GetSDTLevelDefinition matches to that
                        // grid.
                        var itemName = GetWizardSDTItemInternalName(grid.InternalName);
                        variable = new Variable(varsPart);
                        SDTHelper.SetVariableLevelType(variable, wizardSDT, GetSDTLevelDefinition(wizardSDT, grid.InternalName));
                        yield return new FormVariable(variable, itemName);
                    }
                }

                // WizardItemInCollection (Boolean) and WizardItemIndex (INT) follow the loop only
                // when at least one grid met ShouldGenerateSelectionInitialization. If no grid
                // qualifies, neither is produced.
                if (selectionGenerated)
                {
                    variable = new Variable(varsPart);
                    variable.Type = eDBType.Boolean;
                    yield return new FormVariable(variable, "WizardItemInCollection");

                    variable = new Variable(varsPart);
                    variable.Type = eDBType.INT;
                    yield return new FormVariable(variable, "WizardItemIndex");
                }
            }

            // The pop-over group is produced whenever PopOverControlExists is true. It contains
            // the K2BPopOver list, its item, and a URL variable.
            if (PopOverControlExists())
            {
                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BPopOver", variable);
                yield return new FormVariable(variable, "PopOverControlsSDT");

                variable = new Variable(varsPart);
                SDTHelper.SetVariableType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
                yield return new FormVariable(variable, "PopOverControlsSDTItem");

                variable = new Variable(varsPart);
                // PopOverSelectedUrl is typed through a domain rather than a data type: the domain
                // qualified as GeneXus/Url, looked up in the definition object's model.
                variable.DomainBasedOn = Domain.Get(GetDefinitionObject().Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(variable, "PopOverSelectedUrl");
            }

            // Activity-log variables are added when the node-level setting is Tables, or when any
            // action node has its own activity log. When the setting is Tables, the ||
            // short-circuits and the action nodes are not scanned.
            if (ActivityLogValue == ActivityLogValue.Tables || GetActionNodes().Any(action => action.HasActivityLog))
            {
                // Each definition supplies both the type name, resolved against the web panel's
                // model, and the key under which the variable is yielded.
                foreach (VariableDefinition definition in ActivityLog.Variables())
                {
                    variable = new Variable(varsPart);
                    SDTHelper.SetVariableType(webPanel.Model, definition.Type, variable);
                    yield return new FormVariable(variable, definition.Name);
                }
            }
        }
        #endregion
    }
}

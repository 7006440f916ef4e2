/*
 * Builds the set of extra variables that a generated web panel needs, based on what this WebForm
 * node's design contains. GetVariables is an iterator that yields FormVariable pairs, each a new
 * Variable on the given VariablesPart plus an internal name. A few variables are always produced.
 * Others depend on the design: grids that save state, have filters or multi-row actions,
 * contextual help, conditional confirm, multiple selection, runtime column selection, date range
 * filters, wizard steps, pop-overs and activity logging. Because it is an iterator, none of the
 * checks or type lookups run until the caller enumerates the result.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, MethodDef and VariableDef attributes declare internal names and the names
	// they take in the generated object, which can differ (StepCompleted becomes
	// WizardStepCompleted, and some contain an {InternalName} placeholder). Most of the fixed
	// names yielded by GetVariables below match a VariableDef internal name here.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_WC", true)]	
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	// Multiple-row runtime selection
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	// Multiple filter
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	// Wizard process
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        #region IVariablesGenerator Members

        // Conditions are checked in a fixed sequence and each block yields independently, so
        // several groups can appear together. Each yielded Variable is a fresh instance tied to
        // varsPart, so no Variable object is shared between two yielded entries.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varsPart)
        {
            // The part's owning object is cast to WebPanel so that its Model can resolve SDT and
            // type names in the blocks below.
            WebPanel webPanel = varsPart.KBObject as WebPanel;

            {
                // Each variable sits in its own brace block so the local name variable can be
                // reused. Window is resolved by type name against the web panel's model.
                Variable variable = new Variable(varsPart);
                SetTypeFromName(webPanel.Model, "Window", variable);
                yield return new FormVariable(variable, "Window");
            }
            {
                Variable variable = new Variable(varsPart);
                // Message is resolved through the GeneXus.Common.Messages module, not by a bare
                // type name, and uses the node's KBObject model rather than the web panel's model.
                SetTypeFromModule(variable, KBObject.Model, "GeneXus.Common.Messages", "Message");
                yield return new FormVariable(variable, "Message");
            }
            {
                Variable variable = new Variable(varsPart);
                // TrnContext and the TrnContextAtt item below are always produced.
                SetTypeFromName(webPanel.Model, "K2BTrnContext", variable);
                yield return new FormVariable(variable, "TrnContext");
            }
            {
                Variable variable = new Variable(varsPart);
                // The dotted name selects the Attribute level inside K2BTrnContext, giving
                // TrnContextAtt the item type of that collection.
                SetTypeFromName(webPanel.Model, "K2BTrnContext.Attribute", variable);
                yield return new FormVariable(variable, "TrnContextAtt");
            }

            // Contextual help variables are considered only when the Modern web form generator is
            // selected. With any other generator they are never yielded, even if help values
            // exist.
            if (WebFormGenerator == WebFormGenerators_Enum.Modern)
            {
                // The format call produces the query //Variable[@ContextualHelpValue!=""], which
                // selects Variable elements anywhere under the node whose ContextualHelpValue is
                // not empty. The next line runs the same query for SDTVariable elements.
                IBaseCollection<BaseDesignerNode> variablesWithHelp = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                IBaseCollection<BaseDesignerNode> sdtVariablesWithHelp = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
                // The counts are summed, so a single match of either kind is enough. For example,
                // 0 plain variables and 1 SDT variable with help gives 1 > 0, and both the list
                // and its item variable are yielded.
                if (variablesWithHelp.Count + sdtVariablesWithHelp.Count > 0)
                {
                    {
                        Variable variable = new Variable(varsPart);
                        SetTypeFromName(webPanel.Model, "K2BControlsList", variable);
                        yield return new FormVariable(variable, "ContextualHelpControlsList");
                    }
                    {
                        Variable variable = new Variable(varsPart);
                        SetTypeFromName(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
                        yield return new FormVariable(variable, "ContextualHelpControlsListItem");
                    }
                }
            }

            {
                Variable variable = new Variable(varsPart);
                // HttpRequest is yielded unconditionally, regardless of the generator or the
                // grids.
                SetTypeFromName(webPanel.Model, "HttpRequest", variable);
                yield return new FormVariable(variable, "HttpRequest");
            }

            // All three grid-state variables are yielded together as soon as any one grid saves
            // state. The page shares one GridStateKey, typed as plain VARCHAR, and one
            // K2BGridState with its FilterValue item.
            if (SelectGrids().Any(GridSavesState))
            {
                {
                    Variable variable = new Variable(varsPart);
                    variable.Type = eDBType.VARCHAR;
                    yield return new FormVariable(variable, "GridStateKey");
                }
                {
                    Variable variable = new Variable(varsPart);
                    SetTypeFromName(webPanel.Model, "K2BGridState", variable);
                    yield return new FormVariable(variable, "GridState");
                }
                {
                    Variable variable = new Variable(varsPart);
                    SetTypeFromName(webPanel.Model, "K2BGridState.FilterValue", variable);
                    yield return new FormVariable(variable, "GridStateFilterValue");
                }
            }

            // A single numeric MultiRowCurrentIndex is shared by all grids. It is yielded once if
            // at least one grid has multi-row actions.
            if (SelectGrids().Any(GridHasMultiRowActions))
            {
                Variable variable = new Variable(varsPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            // The filter SDT and its item variable are yielded when any grid has filters. Their
            // generated names carry the {InternalName} placeholder from the VariableDef
            // attributes.
            if (SelectGrids().Any(GridHasFilters))
            {
                {
                    Variable variable = new Variable(varsPart);
                    SetTypeFromName(webPanel.Model, "K2BFilterValuesSDT", variable);
                    yield return new FormVariable(variable, "K2BFilterValuesSDT");
                }
                {
                    Variable variable = new Variable(varsPart);
                    SetTypeFromName(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
                    yield return new FormVariable(variable, "K2BFilterValuesSDTItem");
                }

                // This check is nested inside the filter check, so MultipleFilterItem is yielded
                // only when some grid has filters and some grid has multiple-value filters.
                if (SelectGrids().Any(GridHasMultipleValueFilters))
                {
                    Variable variable = new Variable(varsPart);
                    SetTypeFromName(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
            }

            {
                Variable variable = new Variable(varsPart);
                // The activity list and its item are yielded unconditionally. The item type is the
                // K2BActivityListItem level of K2BActivityList.
                SetTypeFromName(webPanel.Model, "K2BActivityList", variable);
                yield return new FormVariable(variable, "ActivityList");
            }
            {
                Variable variable = new Variable(varsPart);
                SetTypeFromName(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
                yield return new FormVariable(variable, "ActivityListItem");
            }

            // Conditional confirm needs three variables: the message text (long varchar), a
            // Boolean flag, and a sub-identifier, which is also stored as long varchar.
            if (HasConditionalConfirm())
            {
                {
                    Variable variable = new Variable(varsPart);
                    variable.Type = eDBType.LONGVARCHAR;
                    yield return new FormVariable(variable, "ConfirmMessage");
                }
                {
                    Variable variable = new Variable(varsPart);
                    variable.Type = eDBType.Boolean;
                    yield return new FormVariable(variable, "ConfirmationRequired");
                }
                {
                    Variable variable = new Variable(varsPart);
                    variable.Type = eDBType.LONGVARCHAR;
                    yield return new FormVariable(variable, "ConfirmationSubId");
                }
            }

            // A MultipleSelection element found anywhere in the node tree is enough to add the
            // Boolean InCollection variable.
            if (SelectSingleElement("//MultipleSelection") != null)
            {
                Variable variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "InCollection");
            }

            // Multiple-row runtime selection
            if (FoundGridWithRuntimeSelection())
            {
                {
                    // Runtime column selection needs the K2BGridColumns collection here and its
                    // K2BGridColumnsItem level in the next block.
                    Variable variable = new Variable(varsPart);
                    SetTypeFromName(webPanel.Model, "K2BGridColumns", variable);
                    yield return new FormVariable(variable, "GridColumns");
                }
                {
                    Variable variable = new Variable(varsPart);
                    SetTypeFromName(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
                    yield return new FormVariable(variable, "GridColumn");
                }
            }

            // Semantic types
            if (this.IncludesSemanticDateRangeFilter())
            {
                {
                    // A semantic date range filter needs the server's current date (DATE) and
                    // current date-time (DATETIME), held in separate variables.
                    Variable variable = new Variable(varsPart);
                    variable.Type = eDBType.DATE;
                    yield return new FormVariable(variable, "ServerDateVariable");
                }
                {
                    Variable variable = new Variable(varsPart);
                    variable.Type = eDBType.DATETIME;
                    yield return new FormVariable(variable, "ServerNowVariable");
                }
            }

            // The wizard-step variables follow. WizardData holds step data as long varchar, and
            // StepCompleted becomes WizardStepCompleted in the generated object.
            if (this.IsInsideWizard())
            {
                {
                    Variable variable = new Variable(varsPart);
                    variable.Type = eDBType.LONGVARCHAR;
                    yield return new FormVariable(variable, "WizardData");
                }
                {
                    Variable variable = new Variable(varsPart);
                    variable.Type = eDBType.Boolean;
                    yield return new FormVariable(variable, "StepCompleted");
                }

                // WizardMainSDT is yielded only when a main wizard SDT is found. With null, this
                // variable is simply skipped and the per-grid pass below still runs.
                var mainWizardSDT = GetMainWizardSDT();
                if (mainWizardSDT != null)
                {
                    Variable variable = new Variable(varsPart);
                    SetSDTType(variable, mainWizardSDT);
                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                // GetWizardSDTFields fills both collections. Only sdtLevels is read afterward,
                // where it decides which grids get a selection item.
                BaseCollection<string> sdtFields = new BaseCollection<string>();
                BaseCollection<string> sdtLevels = new BaseCollection<string>();
                GetWizardSDTFields(sdtFields, sdtLevels);

                bool selectionFound = false;
                // Each grid that qualifies gets its own item variable. The variable's name comes
                // from the grid's name, and its type is the main SDT level found under that grid
                // name, so two qualifying grids yield two distinct item variables.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(grid, sdtLevels))
                    {
                        selectionFound = true;
                        string itemName = GetWizardSDTItemInternalName(grid.Name);
                        Variable variable = new Variable(varsPart);
                        SetSDTLevelType(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.Name));
                        yield return new FormVariable(variable, itemName);
                    }
                }

                // The shared flag and index are yielded at most once, after the loop, and only if
                // at least one grid qualified. For example, three qualifying grids give three item
                // variables but one WizardItemInCollection and one WizardItemIndex.
                if (selectionFound)
                {
                    {
                        Variable variable = new Variable(varsPart);
                        variable.Type = eDBType.Boolean;
                        yield return new FormVariable(variable, "WizardItemInCollection");
                    }
                    {
                        Variable variable = new Variable(varsPart);
                        variable.Type = eDBType.NUMERIC;
                        yield return new FormVariable(variable, "WizardItemIndex");
                    }
                }
            }

            // Pop-over support adds the K2BPopOver collection and its K2BPopOverItem level. It
            // also adds a selected URL variable.
            if (UsesPopOver())
            {
                {
                    Variable variable = new Variable(varsPart);
                    SetTypeFromName(webPanel.Model, "K2BPopOver", variable);
                    yield return new FormVariable(variable, "PopOverControlsSDT");
                }
                {
                    Variable variable = new Variable(varsPart);
                    SetTypeFromName(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
                    yield return new FormVariable(variable, "PopOverControlsSDTItem");
                }
                {
                    Variable variable = new Variable(varsPart);
                    // PopOverSelectedUrl takes the GeneXus Url domain instead of an SDT or basic
                    // type. The domain is looked up in the node's KBObject model.
                    variable.DomainBasedOn = Domain.Get(KBObject.Model, new QualifiedName("GeneXus", "Url"));
                    yield return new FormVariable(variable, "PopOverSelectedUrl");
                }
            }

            // Either condition is enough: activity logging switched on for the whole node, or any
            // single action that logs activity. When it holds, every definition returned by
            // ActivityLog.Variables() is yielded in its listed order.
            if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.True || GetActionNodes().Any(ActionLogsActivity))
            {
                foreach (LanviRa.Utils.VariableDefinition variableDef in LanviRa.Utils.ActivityLog.Variables())
                {
                    Variable variable = new Variable(varsPart);
                    // Both the type name and the internal name come from each definition, so the
                    // set of logging variables is decided entirely by ActivityLog.Variables().
                    SetTypeFromName(webPanel.Model, variableDef.TypeName, variable);
                    yield return new FormVariable(variable, variableDef.AttributeName);
                }
            }
        }
        #endregion
    }
}

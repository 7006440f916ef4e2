/*
 * Builds the list of variables that a generated web panel needs, yielding each new Variable paired
 * with a logical name that matches a VariableDef entry on WebFormNode. A few variables are
 * produced unconditionally: Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList
 * and ActivityListItem. Every other group is emitted only when the form's node tree shows that the
 * feature is used. These features include contextual help in abstract mode, grid state, multi-row
 * selection, filters, saved views, conditional confirmation, multiple selection, runtime column
 * selection, grid configuration, semantic date filters, wizards, pop-overs and activity logging.
 * Each group is typed through SetSDTType, SetVariableType, SetVariableSDT, SetVariableSDTLevel or
 * a Url domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Form node definition
    /// </summary>
    [ControlDef("PopOverSection", ControlType_Enum.TYPE_FORM, ControlVisibilityType_Enum.EMBEDDED, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.TYPE_FORM, ControlVisibilityType_Enum.EMBEDDED, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.TYPE_FORM, ControlVisibilityType_Enum.EMBEDDED, "ContextHelpUserControl", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.HIDDEN, "TrnContext", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PUBLIC, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.INVOKE_METHOD_BY_NAME, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PUBLIC, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PUBLIC, "'ConfirmNo'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.TYPE_FORM, ControlVisibilityType_Enum.EMBEDDED, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.TYPE_FORM, ControlVisibilityType_Enum.EMBEDDED, "LineSeparatorUserControl", true)]
    [MethodDef("RefreshPage", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.INVOKE_METHOD_BY_NAME, "'U_RefreshPage'", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.HIDDEN, "Message", false)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HIDDEN, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ACCESSIBLE, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ACCESSIBLE, "LineSeparatorControlsList", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ACCESSIBLE, "InCollection", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ACCESSIBLE, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.HIDDEN, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HIDDEN, "LineSeparatorControlsListItem", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.TYPE_FORM, ControlVisibilityType_Enum.EMBEDDED, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.TYPE_FORM, ControlVisibilityType_Enum.EMBEDDED, "PopOver_UC", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.HIDDEN, "Window", false)]
    [ControlDef("ModalWindow", ControlType_Enum.TYPE_FORM, ControlVisibilityType_Enum.EMBEDDED, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.TYPE_FORM, ControlVisibilityType_Enum.EMBEDDED, "PopOver_WC", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HIDDEN, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ACCESSIBLE, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HIDDEN, "ConfirmationRequired", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.HIDDEN, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.HIDDEN, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HIDDEN, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.HIDDEN, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HIDDEN, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.HIDDEN, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.HIDDEN, "ModalWindowOrigin", true)]
    [MethodDef("Refresh", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PRIVATE, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.INVOKE_METHOD_BY_NAME, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.INVOKE_METHOD_BY_NAME, "'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.HIDDEN, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.HIDDEN, "ModalEventProgramName", true)]
    [MethodDef("Start", MethodType_Enum.KNOWN_METHOD, MethodVisibilityType_Enum.PRIVATE, "Start", false)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HIDDEN, "PopOverControls", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HIDDEN, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.HIDDEN, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.HIDDEN, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.HIDDEN, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HIDDEN, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.HIDDEN, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.HIDDEN, "GridColumns", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HIDDEN, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HIDDEN, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.HIDDEN, "WizardStepCompleted", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ACCESSIBLE, "ActivityListItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.HIDDEN, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HIDDEN, "WizardItemIndex", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HIDDEN, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.ACCESSIBLE, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.HIDDEN, "GridStateKey", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.HIDDEN, "WizardData", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HIDDEN, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HIDDEN, "ServerDateVariable", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ACCESSIBLE, "ActivityList", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HIDDEN, "ServerNowVariable", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IForm, IPopOverGenerator
    {
        // Iterator method: nothing runs until the caller enumerates, and the tree queries below
        // run again on every fresh enumeration. varsPart must belong to a WebPanel. Otherwise the
        // `as` cast yields null and the first SetSDTType call throws once enumeration starts. The
        // order of yields is fixed by the order of the blocks below, so moving a block changes the
        // order in which callers receive variables.
        public IEnumerable<FormVariable> GetVariablesDefinition(VariablesPart varsPart)
        {
            // webPanel.Model is the model used for almost every SDT lookup below. Message and
            // PopOverSelectedUrl instead use GetObject().Model.
            WebPanel webPanel = varsPart.KBObject as WebPanel;

            // The local `variable` is reused only as a name. Each yield gets its own new Variable,
            // so reassigning it after a yield leaves the already returned instance untouched.
            Variable variable = new Variable(varsPart);
            SetSDTType(webPanel.Model, "Window", variable);
            // The string passed to FormVariable is the logical key, "Window" here. It matches the
            // first argument of the VariableDef attribute of the same name, not necessarily the
            // final variable name given there.
            yield return new FormVariable(variable, "Window");

            variable = new Variable(varsPart);
            // Unlike its neighbours, this type is resolved through a module-qualified lookup, with
            // the module name and the SDT name passed separately.
            SetModuleSDTType(variable, GetObject().Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(variable, "Message");

            variable = new Variable(varsPart);
            SetSDTType(webPanel.Model, "K2BTrnContext", variable);
            yield return new FormVariable(variable, "TrnContext");

            variable = new Variable(varsPart);
            // The dotted name selects a nested level of the K2BTrnContext SDT. The same pattern is
            // used below for the other list items, such as K2BActivityList.K2BActivityListItem.
            SetSDTType(webPanel.Model, "K2BTrnContext.Attribute", variable);
            yield return new FormVariable(variable, "TrnContextAtt");

            // Contextual help variables are considered only when the form uses the ABSTRACT web
            // form generator. Under any other generator they are never emitted, even if help
            // values exist.
            if (WebFormGenerator == WebFormGenerators_Enum.ABSTRACT)
            {
                // The formatted query expands to //Variable[@ContextualHelpValue!=""]. It matches
                // Variable nodes at any depth that have a non-empty ContextualHelpValue; the next
                // query does the same for SDTVariable nodes.
                IEnumerable<BaseDesignerNode> standardContextualHelpVariableCollection = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                IEnumerable<BaseDesignerNode> sdtContextualHelpVariableCollection = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));

                // Union removes duplicates, but only Any is needed here. Enumeration stops at the
                // first match, so the second query may never be evaluated when the first already
                // has a hit.
                if (standardContextualHelpVariableCollection.Union(sdtContextualHelpVariableCollection).Any())
                {
                    variable = new Variable(varsPart);
                    SetSDTType(webPanel.Model, "K2BControlsList", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsList");

                    variable = new Variable(varsPart);
                    SetSDTType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsListItem");
                }
            }

            // HttpRequest is produced for every form regardless of features.
            variable = new Variable(varsPart);
            SetSDTType(webPanel.Model, "HttpRequest", variable);
            yield return new FormVariable(variable, "HttpRequest");

            // SelectGrids is queried afresh for each feature check. Any stops at the first grid
            // whose HasGridState is true, so one such grid is enough to add all three grid-state
            // variables, once for the whole form.
            if (SelectGrids().Any(HasGridState))
            {
                // Most feature variables go through InitializeVariable before being typed, while
                // the fixed ones above and some below use a bare new Variable. Keep each entry's
                // existing choice when moving or copying blocks.
                variable = InitializeVariable(new Variable(varsPart));
                // GridStateKey gets a plain VARCHAR type, while its two companions are the
                // K2BGridState SDT and its FilterValue level.
                SetVariableType(variable, eDBType.VARCHAR);
                yield return new FormVariable(variable, "GridStateKey");

                variable = InitializeVariable(new Variable(varsPart));
                SetSDTType(webPanel.Model, "K2BGridState", variable);
                yield return new FormVariable(variable, "GridState");

                variable = InitializeVariable(new Variable(varsPart));
                SetSDTType(webPanel.Model, "K2BGridState.FilterValue", variable);
                yield return new FormVariable(variable, "GridStateFilterValue");
            }

            // Only a single numeric index variable is added, however many grids have multi-row
            // selection.
            if (SelectGrids().Any(HasMultiRowSelection))
            {
                variable = InitializeVariable(new Variable(varsPart));
                SetVariableType(variable, eDBType.NUMERIC);
                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            // Both filter SDT variables depend on at least one grid reporting HasFilters.
            if (SelectGrids().Any(HasFilters))
            {
                variable = InitializeVariable(new Variable(varsPart));
                // The name is cleared before the type is set for these two. Their VariableDef
                // entries give generated names containing an {InternalName} placeholder.
                SetVariableName(variable, string.Empty);
                SetSDTType(webPanel.Model, "K2BFilterValuesSDT", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDT");

                variable = InitializeVariable(new Variable(varsPart));
                SetVariableName(variable, string.Empty);
                SetSDTType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

                // This check is nested inside the HasFilters block. A grid with a multiple-values
                // filter adds MultipleFilterItem only if some grid also passes HasFilters; if none
                // does, the item variable is skipped.
                if (SelectGrids().Any(HasMultipleValuesFilter))
                {
                    variable = InitializeVariable(new Variable(varsPart));
                    SetSDTType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
            }

            // One SavedGridView variable is added for the whole form once any grid has saved grid
            // views.
            if (SelectGrids().Any(HasSavedGridViews))
            {
                variable = InitializeVariable(new Variable(varsPart));
                // This SDT name carries an extra ", LanviRa.IntegrationProcedures" suffix, unlike
                // the other SetSDTType names. Keep it when renaming.
                SetSDTType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
                yield return new FormVariable(variable, "SavedGridView");
            }

            // The activity list pair is emitted unconditionally. It is separate from the
            // ActivityLog-driven variables at the end, which depend on logging settings.
            variable = InitializeVariable(new Variable(varsPart));
            SetSDTType(webPanel.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = InitializeVariable(new Variable(varsPart));
            SetSDTType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            // HasConditionalConfirm gates all three confirmation variables together.
            // ConfirmMessage is created without InitializeVariable, while the BOOLEAN flag and the
            // CHARACTER sub-id go through it.
            if (HasConditionalConfirm())
            {
                variable = new Variable(varsPart);
                SetVariableType(variable, eDBType.CHARACTER);
                yield return new FormVariable(variable, "ConfirmMessage");

                variable = InitializeVariable(new Variable(varsPart));
                SetVariableType(variable, eDBType.BOOLEAN);
                yield return new FormVariable(variable, "ConfirmationRequired");

                variable = InitializeVariable(new Variable(varsPart));
                SetVariableType(variable, eDBType.CHARACTER);
                yield return new FormVariable(variable, "ConfirmationSubId");
            }

            // SelectNode returns a non-null node when a MultipleSelection element exists anywhere
            // in the tree. That is enough to add the boolean InCollection variable.
            if (SelectNode("//MultipleSelection") != null)
            {
                variable = InitializeVariable(new Variable(varsPart));
                SetVariableType(variable, eDBType.BOOLEAN);
                yield return new FormVariable(variable, "InCollection");
            }

            // Runtime column selection needs both the K2BGridColumns collection and its item
            // level. Neither is passed through InitializeVariable.
            if (FoundGridWithRuntimeSelection())
            {
                variable = new Variable(varsPart);
                SetSDTType(webPanel.Model, "K2BGridColumns", variable);
                yield return new FormVariable(variable, "GridColumns");

                variable = new Variable(varsPart);
                SetSDTType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
                yield return new FormVariable(variable, "GridColumn");
            }

            // GridConfiguration is added once when any grid uses grid configuration, independently
            // of the runtime-selection check above.
            if (FoundGridWithGridConfiguration())
            {
                variable = InitializeVariable(new Variable(varsPart));
                SetSDTType(webPanel.Model, "K2BGridConfiguration", variable);
                yield return new FormVariable(variable, "GridConfiguration");
            }

            // Semantic date range filters get two server-time variables, one DATE and one
            // DATETIME.
            if (IncludesSemanticDateRangeFilter())
            {
                variable = InitializeVariable(new Variable(varsPart));
                SetVariableType(variable, eDBType.DATE);
                yield return new FormVariable(variable, "ServerDateVariable");

                variable = InitializeVariable(new Variable(varsPart));
                SetVariableType(variable, eDBType.DATETIME);
                yield return new FormVariable(variable, "ServerNowVariable");
            }

            // The wizard block runs only when the form sits inside a wizard. It always adds
            // WizardData and StepCompleted there; the remaining wizard variables depend on the
            // wizard's main SDT and on the grids.
            if (IsInsideWizard())
            {
                variable = InitializeVariable(new Variable(varsPart));
                SetVariableType(variable, eDBType.CHARACTER);
                yield return new FormVariable(variable, "WizardData");

                variable = InitializeVariable(new Variable(varsPart));
                SetVariableType(variable, eDBType.BOOLEAN);
                yield return new FormVariable(variable, "StepCompleted");

                // When GetMainWizardSDT returns null, WizardMainSDT is not emitted, but the grid
                // loop below still runs with that value.
                string mainWizardSDT = GetMainWizardSDT();
                if (mainWizardSDT != null)
                {
                    // SetVariableSDT types the variable by the SDT name string rather than by an
                    // SDT looked up through SetSDTType.
                    variable = InitializeVariable(new Variable(varsPart));
                    SetVariableSDT(variable, mainWizardSDT);
                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                // Both collections start empty and are filled by GetWizardSDTFields. Only
                // selectionFields is read afterwards, by ShouldGenerateSelectionInitialization for
                // each grid.
                BaseCollection<string> wizardFields = new BaseCollection<string>();
                BaseCollection<string> selectionFields = new BaseCollection<string>();
                GetWizardSDTFields(wizardFields, selectionFields);

                bool hasSelectionInitialization = false;
                // One item variable is yielded per grid that passes the check, named from the
                // grid's InternalName. For example, with three grids of which two pass, two item
                // variables are yielded, typed from the matching level of the main wizard SDT.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    if (!ShouldGenerateSelectionInitialization(grid, selectionFields))
                    {
                        continue;
                    }

                    // This flag lets the two shared helper variables below be emitted once, after
                    // the loop, and only if at least one grid produced an item variable.
                    hasSelectionInitialization = true;
                    string itemName = GetWizardSDTItemInternalName(grid.InternalName);
                    variable = InitializeVariable(new Variable(varsPart));
                    SetVariableSDTLevel(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.InternalName));
                    yield return new FormVariable(variable, itemName);
                }

                // With zero qualifying grids, WizardItemInCollection and WizardItemIndex are
                // omitted entirely. With any number above zero, each appears exactly once.
                if (hasSelectionInitialization)
                {
                    variable = InitializeVariable(new Variable(varsPart));
                    SetVariableType(variable, eDBType.BOOLEAN);
                    yield return new FormVariable(variable, "WizardItemInCollection");

                    variable = InitializeVariable(new Variable(varsPart));
                    SetVariableType(variable, eDBType.NUMERIC);
                    yield return new FormVariable(variable, "WizardItemIndex");
                }
            }

            // Pop-over support adds the K2BPopOver collection, its item level and a URL holder.
            if (HasPopOver())
            {
                variable = InitializeVariable(new Variable(varsPart));
                SetSDTType(webPanel.Model, "K2BPopOver", variable);
                yield return new FormVariable(variable, "PopOverControlsSDT");

                variable = InitializeVariable(new Variable(varsPart));
                SetSDTType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
                yield return new FormVariable(variable, "PopOverControlsSDTItem");

                variable = InitializeVariable(new Variable(varsPart));
                // PopOverSelectedUrl is typed by basing it on the GeneXus.Url domain, resolved
                // through GetObject().Model, rather than by an SDT or a basic type.
                variable.DomainBasedOn = Domain.Get(GetObject().Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(variable, "PopOverSelectedUrl");
            }

            // Activity log variables are added when logging is COMPLETE for the whole form, or
            // when at least one action node reports HasActivityLog. The first condition
            // short-circuits, so action nodes are not inspected when the value is COMPLETE.
            if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.COMPLETE || GetActionNodes().Any(HasActivityLog))
            {
                // Names and SDT types come from ActivityLog.Variables() rather than from fixed
                // strings in this method. The definitions list controls how many variables appear
                // and what they are called.
                foreach (VariableDefinition definition in ActivityLog.Variables())
                {
                    variable = InitializeVariable(new Variable(varsPart));
                    SetSDTType(webPanel.Model, definition.Type, variable);
                    yield return new FormVariable(variable, definition.Name);
                }
            }
        }
    }
}

/*
 * Defines, for a web form designer node, which variables the generated web panel must declare, and
 * builds them on demand. The class attributes register each variable, event and control under an
 * internal key. GetVariables then yields the matching Variable objects, one per key. A few
 * variables are always emitted. The rest depend on what the node tree contains: grid properties,
 * conditional confirmation, multiple selection, wizard membership, pop-over controls, activity
 * logging and the design system in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;

using LanviRa.Utils;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each VariableDef is the same key that GetVariables passes to
    // FormVariable, and the third argument can differ from it. For example, "StepCompleted" pairs
    // with "WizardStepCompleted" and "ContextualHelpControlsList" pairs with "ControlsList".
    // Renaming a key here therefore has to be matched in the yield statements below.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Implements, "GridStateFilterValue", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Implements, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Implements, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Implements, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Implements, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Implements, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Implements, "Message", false)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Implements, "PopOverSelectedUrl", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Implements, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Implements, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Implements, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Implements, "WizardItemInCollection", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Implements, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Implements, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Implements, "PopOverControlsItem", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Implements, "ColumnTitle", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Implements, "GridColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Implements, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Implements, "AttributeName", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Static, "GridState", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Implements, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Implements, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Implements, "GridColumns", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Implements, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Implements, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Static, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Static, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Implements, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Static, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Static, "InCollection", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Implements, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Implements, "ConfirmationRequired", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Implements, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Implements, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Implements, "ModalWindowOrigin", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Static, "ConfirmationSubId", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Implements, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Implements, "ServerDateVariable", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Implements, "HttpRequest", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Implements, "GridColumnSelectedByDefault", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Static, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Static, "ActivityListItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Implements, "SavedGridView", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("Window", VariableVisibilityType_Enum.Implements, "Window", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Shared, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Shared, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("OpenPage", MethodType_Enum.Shared, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Shared, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Declared, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Declared, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Declared, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Declared, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Declared, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Declared, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Declared, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Declared, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Declared, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // This is an iterator, so nothing runs until the caller enumerates the result. Exceptions
        // and tree queries happen lazily, on the first and later MoveNext calls. Variables come
        // out in a fixed order: the unconditional ones first, then each conditional block in
        // source order. Enumerating twice builds a fresh set of Variable instances against
        // varsPart.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // The cast uses "as", so a part whose KBObject is not a WebPanel leaves webPanel null.
            // The first webPanel.Model access would then throw during enumeration. Callers are
            // expected to pass the variables part of a web panel.
            WebPanel webPanel = varsPart.KBObject as WebPanel;

            // A new Variable is constructed before every yield and the local is only reassigned
            // afterwards. This way each FormVariable the consumer has already received keeps its
            // own object, and later configuration does not touch it.
            Variable variable = new Variable(varsPart);
            VariablesHelper.SetBasedOnType(webPanel.Model, "Window", variable);
            yield return new FormVariable(variable, "Window");

            variable = new Variable(varsPart);
            // The message variable is typed as the "Message" item of the "GeneXus.Common.Messages"
            // structure. The model is read from Part, not from webPanel.
            VariablesHelper.SetSDTItemType(variable, Part.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(variable, "Message");

            variable = new Variable(varsPart);
            VariablesHelper.SetBasedOnType(webPanel.Model, "K2BTrnContext", variable);
            yield return new FormVariable(variable, "TrnContext");

            variable = new Variable(varsPart);
            VariablesHelper.SetBasedOnType(webPanel.Model, "K2BTrnContext.Attribute", variable);
            yield return new FormVariable(variable, "TrnContextAtt");

            // The contextual-help list variables are considered only when this form is generated
            // as a web panel. Other generator kinds never get them, even if their nodes carry help
            // values.
            if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
            {
                // The format call expands to the query //Variable[@ContextualHelpValue!=""], which
                // matches Variable nodes anywhere below this node with a non-empty help value. The
                // next line does the same for SDTVariable nodes.
                IEnumerable<BaseDesignerNode> variables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                IEnumerable<BaseDesignerNode> sdtVariables = SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));

                // Union merges both result sets without duplicates, and Any stops at the first
                // match. So a single Variable or SDTVariable with help text is enough to emit both
                // the list and its item variable.
                if (variables.Union(sdtVariables).Any())
                {
                    variable = new Variable(varsPart);
                    VariablesHelper.SetBasedOnType(webPanel.Model, "K2BControlsList", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsList");

                    variable = new Variable(varsPart);
                    VariablesHelper.SetBasedOnType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsListItem");
                }
            }

            variable = new Variable(varsPart);
            VariablesHelper.SetBasedOnType(webPanel.Model, "HttpRequest", variable);
            yield return new FormVariable(variable, "HttpRequest");

            // SelectGrids is re-evaluated by each Any check in this method, and every check looks
            // at all grids independently. One grid with SaveGridState true is enough to emit the
            // key, state and filter-value variables once for the whole form.
            if (SelectGrids().Any(grid => grid.GetPropertyValueBoolean("SaveGridState")))
            {
                variable = VariablesHelper.Initialize(new Variable(varsPart));
                // The grid state key is a plain long-text variable with no based-on type, unlike
                // the two structured state variables that follow.
                variable.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(variable, "GridStateKey");

                variable = VariablesHelper.Initialize(new Variable(varsPart));
                VariablesHelper.SetBasedOnType(webPanel.Model, "K2BGridState", variable);
                yield return new FormVariable(variable, "GridState");

                variable = VariablesHelper.Initialize(new Variable(varsPart));
                VariablesHelper.SetBasedOnType(webPanel.Model, "K2BGridState.FilterValue", variable);
                yield return new FormVariable(variable, "GridStateFilterValue");
            }

            // The option value is compared by exact, case-sensitive string equality. A grid whose
            // MultipleSelectionOption is anything other than "With Web Component" does not produce
            // the numeric row index variable.
            if (SelectGrids().Any(GridNode => GridNode.GetPropertyValueString("MultipleSelectionOption") == "With Web Component"))
            {
                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            if (SelectGrids().Any(grid => grid.GetPropertyValueBoolean("SaveFilterValues")))
            {
                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Description = string.Empty;
                VariablesHelper.SetBasedOnType(webPanel.Model, "K2BFilterValuesSDT", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDT");

                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Description = string.Empty;
                VariablesHelper.SetBasedOnType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

                // This check is nested inside the SaveFilterValues block but runs over all grids
                // again. It can therefore be satisfied by a different grid. For example, grid A
                // saves filter values and grid B has multiple-value filters: MultipleFilterItem is
                // still emitted.
                if (SelectGrids().Any(grid => grid.GetPropertyValueBoolean("HasMultipleValuesFilters")))
                {
                    variable = VariablesHelper.Initialize(new Variable(varsPart));
                    VariablesHelper.SetBasedOnType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
            }

            if (SelectGrids().Any(grid => grid.GetPropertyValueBoolean("AllowSavedViews")))
            {
                variable = VariablesHelper.Initialize(new Variable(varsPart));
                // The type name carries a module-qualified form, "SavedGridViewSDT,
                // LanviRa.IntegrationProcedures", instead of a plain SDT name.
                VariablesHelper.SetBasedOnType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
                yield return new FormVariable(variable, "SavedGridView");
            }

            // The activity list and its item variable sit outside any condition. They are yielded
            // on every full enumeration, whatever the node tree contains.
            variable = VariablesHelper.Initialize(new Variable(varsPart));
            VariablesHelper.SetBasedOnType(webPanel.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = VariablesHelper.Initialize(new Variable(varsPart));
            VariablesHelper.SetBasedOnType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            if (HasConditionalConfirm())
            {
                // ConfirmMessage is built without VariablesHelper.Initialize, unlike its two
                // siblings in this block. All three are emitted together only when
                // HasConditionalConfirm returns true.
                variable = new Variable(varsPart);
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "ConfirmMessage");

                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ConfirmationRequired");

                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "ConfirmationSubId");
            }

            // The presence of any MultipleSelection element anywhere in the tree is the only
            // condition here. Its properties are not inspected.
            if (SelectSingleElement("//MultipleSelection") != null)
            {
                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "InCollection");
            }

            // Both the column collection and its item variable come from a single check across the
            // grids. They are yielded as a pair or not at all.
            if (FoundGridWithRuntimeSelection())
            {
                variable = new Variable(varsPart);
                VariablesHelper.SetBasedOnType(webPanel.Model, "K2BGridColumns", variable);
                yield return new FormVariable(variable, "GridColumns");

                variable = new Variable(varsPart);
                VariablesHelper.SetBasedOnType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
                yield return new FormVariable(variable, "GridColumn");
            }

            if (FoundGridWithGridConfiguration())
            {
                variable = VariablesHelper.Initialize(new Variable(varsPart));
                VariablesHelper.SetBasedOnType(webPanel.Model, "K2BGridConfiguration", variable);
                yield return new FormVariable(variable, "GridConfiguration");
            }

            // The date and date-time variables are typed with primitive types rather than based-on
            // types. They are emitted together when IncludesSemanticDateRangeFilter returns true.
            if (IncludesSemanticDateRangeFilter())
            {
                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Type = eDBType.DATE;
                yield return new FormVariable(variable, "ServerDateVariable");

                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Type = eDBType.DATETIME;
                yield return new FormVariable(variable, "ServerNowVariable");
            }

            if (IsInsideWizard())
            {
                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "WizardData");

                variable = VariablesHelper.Initialize(new Variable(varsPart));
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "StepCompleted");

                // GetMainWizardSDT may return null. In that case WizardMainSDT is skipped, but the
                // step data, step-completed and per-grid processing below still run.
                var wizardSDT = GetMainWizardSDT();

                if (wizardSDT != null)
                {
                    variable = VariablesHelper.Initialize(new Variable(varsPart));
                    VariablesHelper.SetSDTType(variable, wizardSDT);
                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                BaseCollection<string> wizardFields = new BaseCollection<string>();
                BaseCollection<string> selectedFields = new BaseCollection<string>();

                // The two collections start empty and are filled by GetWizardSDTFields.
                // selectedFields is then used to decide, grid by grid, whether a
                // selection-initialization item variable is needed.
                GetWizardSDTFields(wizardFields, selectedFields);

                bool hasSelectionInitialization = false;

                // Each qualifying grid yields its own item variable. Its name comes from the
                // grid's InternalName, and its type is the wizard SDT level that
                // GetSDTLevelDefinition looks up for that grid.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(grid, selectedFields))
                    {
                        // The flag lets the shared collection-membership and index variables be
                        // emitted once, after the loop, however many grids qualify. For example,
                        // two qualifying grids give two per-grid item variables plus one
                        // WizardItemInCollection and one WizardItemIndex.
                        hasSelectionInitialization = true;

                        string itemName = GetWizardSDTItemInternalName(grid.InternalName);

                        variable = VariablesHelper.Initialize(new Variable(varsPart));
                        VariablesHelper.SetSDTLevelType(variable, wizardSDT, GetSDTLevelDefinition(wizardSDT, grid.InternalName));
                        yield return new FormVariable(variable, itemName);
                    }
                }

                if (hasSelectionInitialization)
                {
                    variable = VariablesHelper.Initialize(new Variable(varsPart));
                    variable.Type = eDBType.Boolean;
                    yield return new FormVariable(variable, "WizardItemInCollection");

                    variable = VariablesHelper.Initialize(new Variable(varsPart));
                    variable.Type = eDBType.NUMERIC;
                    yield return new FormVariable(variable, "WizardItemIndex");
                }
            }

            if (HasPopOverControls())
            {
                variable = VariablesHelper.Initialize(new Variable(varsPart));
                VariablesHelper.SetBasedOnType(webPanel.Model, "K2BPopOver", variable);
                yield return new FormVariable(variable, "PopOverControlsSDT");

                variable = VariablesHelper.Initialize(new Variable(varsPart));
                VariablesHelper.SetBasedOnType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
                yield return new FormVariable(variable, "PopOverControlsSDTItem");

                variable = VariablesHelper.Initialize(new Variable(varsPart));
                // The selected URL variable is based on the "Url" domain in the "GeneXus" module,
                // resolved through the model, rather than on an SDT or a primitive type.
                variable.DomainBasedOn = Domain.Get(Part.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(variable, "PopOverSelectedUrl");
            }

            // Activity-log variables are added either when logging is switched on for the whole
            // node or when at least one action node has LogActivity set. Each definition returned
            // by ActivityLog.Variables supplies both the variable name and the based-on type name.
            if (ActivityLogValue == ActivityLogValue.On || GetActionNodes().Any(action => action.LogActivity))
            {
                foreach (VariableDefinition definition in ActivityLog.Variables())
                {
                    variable = VariablesHelper.Initialize(new Variable(varsPart));
                    VariablesHelper.SetBasedOnType(webPanel.Model, definition.TypeName, variable);
                    yield return new FormVariable(variable, definition.Name);
                }
            }

            // The design-system check reads the DesignSystem and MasterPage properties from this
            // part's KBObject. Unlike the activity-log loop above, each definition here configures
            // its own variable through Configure instead of being given a type name.
            if (DesignSystemManagement.UsesDesignSystem(Part.Model, DesignSystemProperties.DesignSystem.GetValue(Part.KBObject), DesignSystemProperties.MasterPage.GetValue(Part.KBObject)))
            {
                foreach (VariableDefinition definition in DesignSystemManagement.DefineOptionsCodeVariables())
                {
                    variable = VariablesHelper.Initialize(new Variable(varsPart));
                    definition.Configure(variable);
                    yield return new FormVariable(variable, definition.Name);
                }
            }
        }
    }
}

/*
 * Builds the list of variables that a generated web panel needs, based on what this form's
 * designer tree contains. GenerateVariables is a lazy iterator: each step creates a new Variable
 * on the supplied VariablesPart, gives it a type, and yields it with a designer-side name. Window,
 * Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList and ActivityListItem are emitted
 * on every full run. Grid, confirm, wizard, pop-over and activity-log variables are added only
 * when matching nodes or settings exist. The names yielded here are the first arguments of the
 * VariableDef attributes on the class.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef pairs a designer name that GenerateVariables yields, such as "GridStateKey"
    // or "MultipleFilterItem", with the name used in the generated object. Some generated names
    // carry an {InternalName} placeholder. The MethodDef and ControlDef entries give generated
    // names for the events and controls that go with these variables.
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Designer, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Designer, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Designer, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Bidi_Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Bidi_Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("OpenPage", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Bidi_Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Bidi_Internal, "Refresh", false)]
    [ControlDef("PopOverSection", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Designer, "GridColumn", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Designer, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Designer, "TrnContext", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)] 
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Designer, "TrnContextAtt", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Designer, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Designer, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Designer, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Designer, "HttpRequest", false)]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Designer, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]

    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Designer, "ConfirmMessage", true)]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Designer, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Designer, "ControlsListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Designer, "ServerNowVariable", true)]

    [VariableDef("GridColumns", VariableVisibilityType_Enum.Designer, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Designer, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Designer, "FoundColumn", true)]

    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Designer, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Designer, "PopOverSelectedUrl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Designer, "Window", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Designer, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Designer, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Designer, "ColumnTitle", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Designer, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Designer, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Designer, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Designer, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Designer, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Designer, "PopOverControls", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties="Title")]
    public partial class WebFormNode : BaseDesignerRootNode,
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
                                       IPopOverGenerator,
                                       IForm
    {
        #region Generator Methods

        // Because this method uses yield return, no code runs until the caller enumerates the
        // result, and the Any() checks on grids are evaluated at that point. The output order is
        // fixed: base variables, contextual help, HttpRequest, grid state, multi-row, filters,
        // activity list, confirm, multiple selection, grid columns, date range, wizard, pop-over,
        // then activity log. A caller that stops early gets only a prefix of this sequence.
        public IEnumerable<FormVariable> GenerateVariables(VariablesPart varsPart)
        {
            // This is a precondition: the part must belong to a WebPanel. With the as-cast, any
            // other owner leaves web null, and the first web.Model access throws once enumeration
            // starts.
            WebPanel web = varsPart.KBObject as WebPanel;

            // A fresh Variable is built before each yield. Reusing the previous instance would
            // change a variable that has already been handed to the caller.
            Variable variable = new Variable(varsPart);
            VariableHelper.SetBasedOnType(web.Model, "Window", variable);
            yield return new FormVariable(variable, "Window");

            variable = new Variable(varsPart);
            // Message is typed from the Messages SDT in the GeneXus.Common module, resolved
            // through Object.Model rather than web.Model.
            VariableHelper.SetSDTType(variable, Object.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(variable, "Message");

            variable = new Variable(varsPart);
            VariableHelper.SetBasedOnType(web.Model, "K2BTrnContext", variable);
            yield return new FormVariable(variable, "TrnContext");

            variable = new Variable(varsPart);
            VariableHelper.SetBasedOnType(web.Model, "K2BTrnContext.Attribute", variable);
            yield return new FormVariable(variable, "TrnContextAtt");

            //Contextual help controls list
            if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
            {
                // The XPath matches Variable elements anywhere under this node whose
                // ContextualHelpValue attribute is present and not empty. The next line does the
                // same for SDTVariable elements.
                var variablesWithHelp = ((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                var sdtVariablesWithHelp = ((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
                // Only the total count matters. For example, 0 plain variables and 2 SDT variables
                // with help gives 2 > 0, so the list and item pair is emitted once. This whole
                // block is skipped unless the form generator is WebPanel.
                if (variablesWithHelp.Count + sdtVariablesWithHelp.Count > 0)
                {
                    variable = new Variable(varsPart);
                    VariableHelper.SetBasedOnType(web.Model, "K2BControlsList", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsList");

                    variable = new Variable(varsPart);
                    VariableHelper.SetBasedOnType(web.Model, "K2BControlsList.ControlsListItem", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsListItem");
                }
            }

            variable = new Variable(varsPart);
            VariableHelper.SetBasedOnType(web.Model, "HttpRequest", variable);
            yield return new FormVariable(variable, "HttpRequest");

            //GridState
            if (SelectGrids().Any(grid => grid.HasGridState()))
            {
                variable = new Variable(varsPart);
                // GridStateKey gets a plain VARCHAR type and is not based on an SDT.
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "GridStateKey");

                variable = new Variable(varsPart);
                VariableHelper.SetBasedOnType(web.Model, "K2BGridState", variable);
                yield return new FormVariable(variable, "GridState");

                variable = new Variable(varsPart);
                VariableHelper.SetBasedOnType(web.Model, "K2BGridState.FilterValue", variable);
                yield return new FormVariable(variable, "GridStateFilterValue");
            }

            if (SelectGrids().Any(grid => grid.IsMultiRow()))
            {
                // One numeric index variable serves every multi-row grid on the form.
                variable = new Variable(varsPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            //Filter values
            if (SelectGrids().Any(grid => grid.HasFilters()))
            {
                // The filter-values collection and its item type come as a pair, emitted once when
                // any grid has filters.
                variable = new Variable(varsPart);
                VariableHelper.SetBasedOnType(web.Model, "K2BFilterValuesSDT", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDT");

                variable = new Variable(varsPart);
                VariableHelper.SetBasedOnType(web.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

                // Generate Multiple Filter variable for LocatorCombobox M:M Filters
                if (SelectGrids().Any(exp => exp.ContainsUCLocatorCombobox()))
                {
                    // This check sits inside the filters block. A LocatorCombobox is looked for
                    // only when some grid has filters, and MultipleFilterItem is typed from the
                    // MultipleValuesItem level of the filter item SDT.
                    variable = new Variable(varsPart);
                    VariableHelper.SetBasedOnType(web.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
            }

            //KBActivityList
            variable = new Variable(varsPart);
            // The activity list and its item are emitted for every form, with no condition.
            VariableHelper.SetBasedOnType(web.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = new Variable(varsPart);
            VariableHelper.SetBasedOnType(web.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            if (this.HasConditionalConfirm())
            {
                // All three conditional-confirm variables are created together: a character
                // message, a boolean flag, and a character sub-id. They are emitted only when
                // HasConditionalConfirm reports a confirm on this form.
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

            // Any MultipleSelection element anywhere under this node is enough to add one boolean
            // InCollection variable.
            if (SelectSingleElement("//MultipleSelection") != null)
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "InCollection");
            }

            //GridColumns
            if (this.FoundGridWithRuntimeSelection())
            {
                // Grid-column variables are emitted when FoundGridWithRuntimeSelection finds a
                // grid. Both the collection and its item are based on the K2BGridColumns SDT.
                variable = new Variable(varsPart);
                VariableHelper.SetBasedOnType(web.Model, "K2BGridColumns", variable);
                yield return new FormVariable(variable, "GridColumns");

                variable = new Variable(varsPart);
                VariableHelper.SetBasedOnType(web.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
                yield return new FormVariable(variable, "GridColumn");
            }

            if (this.IncludesSemanticDateRangeFilter())
            {
                // A semantic date range filter needs both a DATE and a DATETIME variable, and this
                // block always creates the two together.
                variable = new Variable(varsPart);
                variable.Type = eDBType.DATE;
                yield return new FormVariable(variable, "ServerDateVariable");

                variable = new Variable(varsPart);
                variable.Type = eDBType.DATETIME;
                yield return new FormVariable(variable, "ServerNowVariable");
            }

            //Wizard variables
            if (this.IsInsideWizard())
            {
                // WizardData (character) and StepCompleted (boolean) are emitted for any form that
                // IsInsideWizard reports as inside a wizard, even when no main wizard SDT is
                // found.
                variable = new Variable(varsPart);
                variable.Type = eDBType.CHARACTER;
                yield return new FormVariable(variable, "WizardData");

                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "StepCompleted");

                variable = new Variable(varsPart);
                var mainWizardSDT = GetMainWizardSDT();
                // WizardMainSDT is yielded only when GetMainWizardSDT returns an SDT. When it
                // returns null, this variable is left out.
                if (mainWizardSDT != null)
                {
                    variable = new Variable(varsPart);
                    VariableHelper.SetSDTType(variable, mainWizardSDT);
                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                // GetWizardSDTFields fills both collections. Only the special-fields collection is
                // used below, to decide which grids need selection initialization.
                BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
                BaseCollection<string> wizardSDTSpecialFields = new BaseCollection<string>();
                GetWizardSDTFields(wizardSDTFields, wizardSDTSpecialFields);

                bool generatesSelectionInitialization = false;
                // Each grid that passes ShouldGenerateSelectionInitialization gets its own
                // variable. Its name comes from GetWizardSDTItemInternalName(gridNode.Name), and
                // its type is the main wizard SDT level that GetSDTLevelDefinition finds for that
                // grid name.
                foreach (BaseGridNode gridNode in SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(gridNode, wizardSDTSpecialFields))
                    {
                        generatesSelectionInitialization = true;
                        string gridSDTName = GetWizardSDTItemInternalName(gridNode.Name);
                        variable = new Variable(varsPart);
                        VariableHelper.SetSDTLevelType(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, gridNode.Name));
                        yield return new FormVariable(variable, gridSDTName);
                    }
                }

                // The flag makes sure WizardItemInCollection and WizardItemIndex are emitted once,
                // after the per-grid loop, if at least one grid qualified. For example, if two of
                // three grids qualify, the method yields two per-grid variables followed by this
                // single pair.
                if (generatesSelectionInitialization)
                {
                    variable = new Variable(varsPart);
                    variable.Type = eDBType.Boolean;
                    yield return new FormVariable(variable, "WizardItemInCollection");

                    variable = new Variable(varsPart);
                    variable.Type = eDBType.NUMERIC;
                    yield return new FormVariable(variable, "WizardItemIndex");
                }
            }

            //PopOverControls
            if (this.ContainsPopOver())
            {
                // The pop-over collection and its item come from the K2BPopOver SDT and are
                // emitted together when ContainsPopOver is true.
                variable = new Variable(varsPart);
                VariableHelper.SetBasedOnType(web.Model, "K2BPopOver", variable);
                yield return new FormVariable(variable, "PopOverControlsSDT");

                variable = new Variable(varsPart);
                VariableHelper.SetBasedOnType(web.Model, "K2BPopOver.K2BPopOverItem", variable);
                yield return new FormVariable(variable, "PopOverControlsSDTItem");

                variable = new Variable(varsPart);
                // PopOverSelectedUrl has no base type. Its type comes from the Url domain in the
                // GeneXus module, looked up through Object.Model.
                variable.DomainBasedOn = Domain.Get(Object.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(variable, "PopOverSelectedUrl");
            }

            //Activity log
            if (ActivityLogValue == ActivityLogValue.Enabled || GetActionNodes().Any(action => action.HasActivityLog()))
            {
                // The number and types of these variables come entirely from
                // ActivityLog.Variables(). Each definition gives the designer name and the type
                // name that the variable is based on.
                foreach (VariableDefinition definition in ActivityLog.Variables())
                {
                    variable = new Variable(varsPart);
                    VariableHelper.SetBasedOnType(web.Model, definition.TypeName, variable);
                    yield return new FormVariable(variable, definition.Name);
                }
            }
        }

        #endregion
    }
}

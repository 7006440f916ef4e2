/*
 * Produces the variable definitions that a web panel form needs, for its variables part. The
 * iterator yields each new variable paired with an internal key, and every literal key it uses
 * also appears in a VariableDef attribute on the class. Window, Message, TrnContext,
 * TrnContextAtt, HttpRequest, ActivityList and ActivityListItem are always produced. The rest
 * depend on queries over the node tree: grid features, contextual help, conditional confirm,
 * multiple selection, wizard membership, the pop-over option, activity logging and an active
 * design system. Because the method is lazy, nothing is built until a caller enumerates it, and
 * each enumeration re-runs every query and builds fresh Variable objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Utils;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes below declare the variables, methods and controls this node works with by
    // key. GetVariables refers to variables only by the first argument of VariableDef. That key
    // can differ from the third argument: StepCompleted is paired with WizardStepCompleted, and
    // SelectedByDefault with GridColumnSelectedByDefault. A key yielded from code must therefore
    // match the first argument here, not the third.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons),
        InternalNameVisible = false, CaptionProperties = "Title")]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Both, "InCollection", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Both, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Both, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Both, "ActivityList", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Both, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Both, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Both, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Both, "MultiRowCurrentIndex", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]


    [VariableDef("Session") ]
    [VariableDef("Guid") ]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]

    [MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateExternalCallable, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateExternalCallable, "Refresh", false)]

    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, @"'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, @"'ConfirmNo'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, @"K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, @"K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, @"GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]


    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]


    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateExternalCallable, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateExternalCallable, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]

    [ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateExternalCallable, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateExternalCallable, "PopOver_UC.ClearComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateExternalCallable, "PopOver_UC.ActivateComponent", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
    IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,
    IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
    IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator
    , Jalnora.SELDAZO.Common.IForm
    {

        // Explicit interface implementation, so it is reached only through an IVariablesGenerator
        // reference. As an iterator, none of the tree queries or type lookups run until the result
        // is enumerated. Stopping enumeration early leaves the later variables unbuilt. The yield
        // order follows the order of the blocks below.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varsPart)
        {
            // The panel's Model is what SetBasedOn receives to resolve named types. The
            // SetModuleType call and the URL domain lookup read this.Part.Model instead.
            WebPanel wp = varsPart.KBObject as WebPanel;

            // One local is reused for every variable. Each block first assigns a newly constructed
            // Variable, so a FormVariable already yielded keeps its own object and is not changed
            // when the local is reassigned.
            Variable variable;

            // The first four variables, the two contextual-help variables, GridColumns, GridColumn
            // and ConfirmMessage use the bare constructor. The others pass through
            // VariablesHelper.InitializeVariable before their type is set.
            variable = new Variable(varsPart);
            VariablesHelper.SetBasedOn(wp.Model, "Window", variable);
            yield return new FormVariable(variable, "Window");

            variable = new Variable(varsPart);
            // Unlike its neighbours, this variable is typed through a module type lookup against
            // this.Part.Model, not through SetBasedOn.
            VariablesHelper.SetModuleType(variable, this.Part.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(variable, "Message");

            variable = new Variable(varsPart);
            VariablesHelper.SetBasedOn(wp.Model, "K2BTrnContext", variable);
            yield return new FormVariable(variable, "TrnContext");

            variable = new Variable(varsPart);
            VariablesHelper.SetBasedOn(wp.Model, "K2BTrnContext.Attribute", variable);
            yield return new FormVariable(variable, "TrnContextAtt");

            // The contextual-help list variables are considered only when the node's
            // WebFormGenerator is Html. With any other generator they are never yielded, even if
            // help values exist.
            if (this.WebFormGenerator == WebFormGenerators_Enum.Html)
            {
                // With these arguments the format yields the query
                // //Variable[@ContextualHelpValue!=""]. It selects Variable elements anywhere
                // under this node whose ContextualHelpValue attribute is not empty. The next line
                // builds the same query for SDTVariable elements.
                IEnumerable<BaseDesignerNode> variableWithContextualHelpNodes = ((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                IEnumerable<BaseDesignerNode> SDTAttributeVariablesWithContextualHelp = ((BaseDesignerNode)this).SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
                // Union merges the two result sets, and Any stops at the first element found. One
                // Variable or SDTVariable with help text is enough to add both the list and its
                // item variable, and they are added once however many nodes match.
                if (variableWithContextualHelpNodes.Union(SDTAttributeVariablesWithContextualHelp).Any())
                {
                    variable = new Variable(varsPart);
                    VariablesHelper.SetBasedOn(wp.Model, "K2BControlsList", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsList");

                    variable = new Variable(varsPart);
                    VariablesHelper.SetBasedOn(wp.Model, "K2BControlsList.ControlsListItem", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsListItem");
                }
            }

            variable = new Variable(varsPart);
            VariablesHelper.SetBasedOn(wp.Model, "HttpRequest", variable);
            yield return new FormVariable(variable, "HttpRequest");

            // SelectGrids is called again for each feature test below, and each Any stops at the
            // first grid that qualifies. The three grid-state variables are therefore added once
            // for the form, not once per grid.
            if (this.SelectGrids().Any(grid => grid.HasGridState()))
            {
                // Only a CHARACTER type is set here. No length is assigned in this method.
                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Type = eDBType.CHARACTER;
                yield return new FormVariable(variable, "GridStateKey");

                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                VariablesHelper.SetBasedOn(wp.Model, "K2BGridState", variable);
                yield return new FormVariable(variable, "GridState");

                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                VariablesHelper.SetBasedOn(wp.Model, "K2BGridState.FilterValue", variable);
                yield return new FormVariable(variable, "GridStateFilterValue");
            }

            // A single numeric index variable covers every multi-row editable grid on the form.
            if (this.SelectGrids().Any(grid => grid.IsMultiRowEditable()))
            {
                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            // Both filter-summary variables get an explicitly empty description before their
            // based-on type is applied.
            if (this.SelectGrids().Any(grid => grid.HasFilterSummary()))
            {
                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Description = string.Empty;
                VariablesHelper.SetBasedOn(wp.Model, "K2BFilterValuesSDT", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDT");

                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Description = string.Empty;
                VariablesHelper.SetBasedOn(wp.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

                // This test runs over all grids again, not over the grid that passed the outer
                // test. If grid A has a filter summary and grid B has a multiple-value filter,
                // MultipleFilterItem is still produced. It never appears unless at least one grid
                // has a filter summary.
                if (this.SelectGrids().Any(grid => grid.HasMultipleValueFilter()))
                {
                    variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                    VariablesHelper.SetBasedOn(wp.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
            }

            if (this.SelectGrids().Any(grid => grid.HasSavedGridViews()))
            {
                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                // The type name string passed here contains a comma followed by a second segment.
                // It goes to SetBasedOn exactly as written.
                VariablesHelper.SetBasedOn(wp.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
                yield return new FormVariable(variable, "SavedGridView");
            }

            // The activity list pair is produced on every call, whatever the grids or actions
            // contain.
            variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
            VariablesHelper.SetBasedOn(wp.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
            VariablesHelper.SetBasedOn(wp.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            // The three confirmation variables are produced together whenever
            // HasConditionalConfirm is true. ConfirmMessage is built with the bare constructor,
            // while the other two pass through InitializeVariable.
            if (this.HasConditionalConfirm())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "ConfirmMessage");

                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ConfirmationRequired");

                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "ConfirmationSubId");
            }

            // The query looks for a MultipleSelection element anywhere under this node. One such
            // element adds a single Boolean InCollection variable.
            if (this.SelectSingleElement("//MultipleSelection") != null)
            {
                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "InCollection");
            }

            // Runtime column selection needs both the column collection and its item type. They
            // are produced as a pair and never apart.
            if (this.FoundGridWithRuntimeSelection())
            {
                variable = new Variable(varsPart);
                VariablesHelper.SetBasedOn(wp.Model, "K2BGridColumns", variable);
                yield return new FormVariable(variable, "GridColumns");

                variable = new Variable(varsPart);
                VariablesHelper.SetBasedOn(wp.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
                yield return new FormVariable(variable, "GridColumn");
            }

            // Unlike the runtime-selection pair above, only the collection variable is produced
            // for grid configuration.
            if (this.FoundGridWithGridConfiguration())
            {
                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                VariablesHelper.SetBasedOn(wp.Model, "K2BGridConfiguration", variable);
                yield return new FormVariable(variable, "GridConfiguration");
            }

            // A semantic date range filter gets both a DATE and a DATETIME server variable. They
            // come as a pair, even if only one of them might be used.
            if (this.IncludesSemanticDateRangeFilter())
            {
                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Type = eDBType.DATE;
                yield return new FormVariable(variable, "ServerDateVariable");

                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Type = eDBType.DATETIME;
                yield return new FormVariable(variable, "ServerNowVariable");
            }

            // Everything down to the pop-over block applies only when the node sits inside a
            // wizard. WizardData and StepCompleted are always produced first in that case.
            if (this.IsInsideWizard())
            {
                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "WizardData");

                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "StepCompleted");

                var mainSDT = this.GetMainWizardSDT();

                // GetMainWizardSDT can return null, and then the WizardMainSDT variable is
                // skipped. The grid loop below still runs and receives the same mainSDT value.
                if (mainSDT != null)
                {
                    variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                    VariablesHelper.SetSDTType(variable, mainSDT);
                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                // GetWizardSDTFields fills both collections. Of the two, only componentAttributes
                // is read again, by the selection test in the loop.
                var wizardFields = new BaseCollection<string>();
                var componentAttributes = new BaseCollection<string>();

                this.GetWizardSDTFields(wizardFields, componentAttributes);

                bool foundSelection = false;
                // Each qualifying grid gets its own item variable. Its key comes from
                // GetWizardSDTItemInternalName(grid.Name), and its type is the level of the main
                // SDT that GetSDTLevelDefinition finds for that grid name. Two qualifying grids
                // give two such variables, under two different keys.
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    if (this.ShouldGenerateSelectionInitialization(grid, componentAttributes))
                    {
                        // The flag only records that at least one grid qualified. Setting it more
                        // than once has no extra effect.
                        foundSelection = true;
                        string wizardSDTItemInternalName = this.GetWizardSDTItemInternalName(grid.Name);

                        variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                        VariablesHelper.SetSDTLevelType(variable, mainSDT, this.GetSDTLevelDefinition(mainSDT, grid.Name));
                        yield return new FormVariable(variable, wizardSDTItemInternalName);
                    }
                }

                // The shared collection-test and index variables come after all the per-grid item
                // variables and are added only once. With three qualifying grids the result is
                // three item variables, then WizardItemInCollection and WizardItemIndex. With
                // none, neither of the two is added.
                if (foundSelection)
                {
                    variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                    variable.Type = eDBType.Boolean;
                    yield return new FormVariable(variable, "WizardItemInCollection");

                    variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                    variable.Type = eDBType.NUMERIC;
                    yield return new FormVariable(variable, "WizardItemIndex");
                }
            }

            // The pop-over option adds three variables: the SDT collection, its item type, and a
            // URL variable.
            if (this.HasPopOverDesignSystemOption())
            {
                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                VariablesHelper.SetBasedOn(wp.Model, "K2BPopOver", variable);
                yield return new FormVariable(variable, "PopOverControlsSDT");

                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                VariablesHelper.SetBasedOn(wp.Model, "K2BPopOver.K2BPopOverItem", variable);
                yield return new FormVariable(variable, "PopOverControlsSDTItem");

                variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                // The URL variable is typed through a domain found by qualified name in
                // this.Part.Model, not through SetBasedOn.
                variable.DomainBasedOn = Domain.Get(this.Part.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(variable, "PopOverSelectedUrl");
            }

            // Activity logging is switched on either at form level by ActivityLogValue.Yes or by
            // any single action node that reports HasActivityLog. Both conditions lead to the same
            // set of variables, so it is produced once even when both hold.
            if (this.ActivityLogValue == ActivityLogValue.Yes || this.GetActionNodes().Any(action => action.HasActivityLog()))
            {
                // Each entry in ActivityLog.Variables supplies both the based-on type name and the
                // key it is yielded under, so this block has no fixed keys of its own.
                foreach (var activityLogVariable in ActivityLog.Variables())
                {
                    variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                    VariablesHelper.SetBasedOn(wp.Model, activityLogVariable.TypeName, variable);
                    yield return new FormVariable(variable, activityLogVariable.Name);
                }
            }

            // The design-system check takes the model together with the Theme and MasterPage
            // properties, read from the KBObject cast to IPropertyBag. Whether the option
            // variables appear therefore depends on those two property values as well as on the
            // model. These variables are yielded last, after every other block.
            if (DesignSystemManagement.IsDesignSystemActive(this.Part.Model,
                WebPanelProperties.Theme.GetValue((IPropertyBag)this.Part.KBObject),
                WebPanelProperties.MasterPage.GetValue((IPropertyBag)this.Part.KBObject)))
            {
                // Each option definition applies its type to `variable` and yields it under the
                // option's own name. A new Variable is constructed for each option.
                foreach (var optionVariable in DesignSystemManagement.DefineOptionsCodeVariables())
                {
                    variable = VariablesHelper.InitializeVariable(new Variable(varsPart));
                    optionVariable.ApplyTo(variable);
                    yield return new FormVariable(variable, optionVariable.Name);
                }
            }
        }
    }
}

/*
 * Decides which page-level variables a web form needs from what the form contains, and builds them
 * on the form's part. GetStaticVariables is an iterator: it unconditionally yields the window,
 * message, transaction-context, HTTP-request and activity-list variables, then adds groups of
 * variables only when the form's grids, contextual help, conditional confirmations, multiple
 * selection, semantic date-range filters, wizard membership, pop-overs, activity logging or
 * design-system theme call for them. Each variable is typed in one of three ways: by writing a
 * type path as a dynamic property of the web panel object, by setting a DBType directly, or
 * through an SDT or domain helper. The fixed names paired with each FormVariable are keys declared
 * by the VariableDef attributes on the class.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The VariableDef, ControlDef and MethodDef attributes declare, by key, the variables,
    // controls and events the form node can produce. GetStaticVariables below refers to the
    // variable keys by the same strings, such as "Window", "GridStateKey" or "WizardItemIndex".
    // Renaming a key in one place without the other breaks that pairing.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicVisibility, "WizardStepCompleted", true)]
    [VariableDef("Session")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.NoVisibility, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicVisibility, "HttpRequest", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.PublicVisibility, "Window", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicVisibility, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PublicVisibility, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PublicVisibility, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PublicVisibility, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PublicVisibility, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PublicVisibility, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PublicVisibility, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PublicVisibility, "PopOverControlsItem", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PublicVisibility, "ModalEventReturnValues", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.PublicVisibility, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.PublicVisibility, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicVisibility, "TrnContextAtt", false)]
    [VariableDef("OutFile")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicVisibility, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicVisibility, "ServerDateVariable", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PublicVisibility, "ModalEventProgramName", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicVisibility, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PublicVisibility, "WizardData", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PublicVisibility, "ModalWindowOrigin", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.NoVisibility, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicVisibility, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicVisibility, "GridStateKey", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicVisibility, "FoundColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicVisibility, "CurrentColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicVisibility, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.PublicVisibility, "GridConfiguration", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.PublicVisibility, "SavedGridView", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.NoVisibility, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.NoVisibility, "ActivityListItem", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicVisibility, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicVisibility, "WizardItemIndex", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicVisibility, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.NoVisibility, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicVisibility, "ControlsListItem", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicVisibility, "ColumnTitle", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.NoVisibility, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicVisibility, "ConfirmationRequired", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.PublicVisibility, "AttributeName", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.NoVisibility, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicVisibility, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NoVisibility, "MultiRowCurrentIndex", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.NoVisibility, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.NoVisibility, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.NoVisibility, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.NoVisibility, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.NoVisibility, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.NoVisibility, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.NoVisibility, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.NoVisibility, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.NoVisibility, "PopOver_UC", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.AuxiliaryEvent, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.NoVisibility, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("OpenPage", MethodType_Enum.AuxiliaryEvent, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PublicVisibility, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.AuxiliaryEvent, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.NoVisibility, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.NoVisibility, "'ConfirmYes'", true)]
    [MethodDef("Start", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PublicVisibility, "Start", false)]
    [MethodDef("RefreshPage", MethodType_Enum.AuxiliaryEvent, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PublicVisibility, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.NoVisibility, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PublicVisibility, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PublicVisibility, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.NoVisibility, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PublicVisibility, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PublicVisibility, "PopOver_UC.ClearComponent", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Because this is a yield iterator, nothing runs until a caller enumerates it. Every
        // enumeration builds fresh Variable objects and repeats each SetDynamicPropertyValue call
        // on the web panel. A caller that stops early also skips the later groups and their side
        // effects on the panel.
        protected override IEnumerable<FormVariable> GetStaticVariables()
        {
            // The cast uses `as`, so part is null when the part's KBObject is not this WebPanel
            // type. Every later SetDynamicPropertyValue call goes through part, so the method
            // assumes a web panel object.
            Jalnora.Genexus.Common.Objects.WebPanel part = Part.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

            // The pattern used throughout is to create a Variable bound to this part, then type it
            // by handing its type path to the panel through SetDynamicPropertyValue, then yield it
            // under its key. The type is set before the yield, so the caller always receives a
            // typed variable.
            Variable localWindowVar = new Variable(this.Part);
            part.SetDynamicPropertyValue("Window", localWindowVar);
            yield return new FormVariable(localWindowVar, "Window");
            Variable localMessageVar = new Variable(this.Part);
            // Message is typed through SetSDTItemType from the model and the pair
            // "GeneXus.Common.Messages" / "Message", not through a dynamic property on the panel.
            SetSDTItemType(localMessageVar, Part.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(localMessageVar, "Message");
            Variable trnContextVar = new Variable(this.Part);
            // The transaction-context pair is typed by a path and then by the same path extended
            // by one dotted segment ("K2BTrnContext" and "K2BTrnContext.Attribute"). Later pairs
            // such as the controls list, grid state, filter values, grid columns, activity list
            // and pop-over follow the same shape.
            part.SetDynamicPropertyValue("K2BTrnContext", trnContextVar);
            yield return new FormVariable(trnContextVar, "TrnContext");
            Variable localTrnContextAttVar = new Variable(this.Part);
            part.SetDynamicPropertyValue("K2BTrnContext.Attribute", localTrnContextAttVar);
            yield return new FormVariable(localTrnContextAttVar, "TrnContextAtt");

            // The contextual-help list variables are produced only for the WebPanel generator. For
            // any other WebFormGenerator value this block is skipped, even when variables carry
            // help text.
            if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
            {
                // Both selections look through the whole tree for variable and SDT variable nodes
                // whose ContextualHelpValue attribute is not empty.
                IEnumerable<BaseDesignerNode> helpVariables = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
                IEnumerable<BaseDesignerNode> helpSDTVariables = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
                // Union merges the two results, and Any stops at the first match, so a single
                // help-carrying variable of either kind is enough. The pair of list variables is
                // then yielded once, whatever the number of matches.
                if (helpVariables.Union(helpSDTVariables).Any())
                {
                    Variable localControlsListVar = new Variable(this.Part);
                    part.SetDynamicPropertyValue("K2BControlsList", localControlsListVar);
                    yield return new FormVariable(localControlsListVar, "ContextualHelpControlsList");
                    Variable localControlsListItemVar = new Variable(this.Part);
                    part.SetDynamicPropertyValue("K2BControlsList.ControlsListItem", localControlsListItemVar);
                    yield return new FormVariable(localControlsListItemVar, "ContextualHelpControlsListItem");
                }
            }

            Variable localWebForm = new Variable(this.Part);
            part.SetDynamicPropertyValue("HttpRequest", localWebForm);
            yield return new FormVariable(localWebForm, "HttpRequest");

            // SelectGrids is queried again for each condition, and Any short-circuits. For
            // example, on a form with three grids where only the second has SaveGridState set, the
            // three grid-state variables are yielded exactly once, not once per grid.
            if (SelectGrids().Any(grid => grid.SaveGridState))
            {
                Variable localGridStateKeyVariable = new Variable(this.Part);
                // The grid-state key is typed only by its DBType of VARCHAR and gets no dynamic
                // property on the panel.
                localGridStateKeyVariable.DBType = eDBType.VARCHAR;
                yield return new FormVariable(localGridStateKeyVariable, "GridStateKey");
                Variable localGridStateVariable = new Variable(this.Part);
                part.SetDynamicPropertyValue("K2BGridState", localGridStateVariable);
                yield return new FormVariable(localGridStateVariable, "GridState");
                Variable localGridStateFilterValueVariable = new Variable(this.Part);
                part.SetDynamicPropertyValue("K2BGridState.FilterValue", localGridStateFilterValueVariable);
                yield return new FormVariable(localGridStateFilterValueVariable, "GridStateFilterValue");
            }

            // A single numeric MultiRowCurrentIndex serves the whole form when at least one grid
            // is multi-row.
            if (SelectGrids().Any(grid => grid.IsMultiRow))
            {
                Variable localMultiRowCurrentIndex = new Variable(this.Part);
                localMultiRowCurrentIndex.DBType = eDBType.NUMERIC;
                yield return new FormVariable(localMultiRowCurrentIndex, "MultiRowCurrentIndex");
            }

            // The filter-values collection and its item variable are produced when any grid has
            // filters.
            if (SelectGrids().Any(grid => grid.HasFilters))
            {
                Variable localFilterValuesSDTCollection = new Variable(this.Part);
                localFilterValuesSDTCollection.Description = string.Empty;
                part.SetDynamicPropertyValue("K2BFilterValuesSDT", localFilterValuesSDTCollection);
                yield return new FormVariable(localFilterValuesSDTCollection, "K2BFilterValuesSDT");
                Variable localFilterValuesSDT = new Variable(this.Part);
                localFilterValuesSDT.Description = string.Empty;
                part.SetDynamicPropertyValue("K2BFilterValuesSDT.K2BFilterValuesSDTItem", localFilterValuesSDT);
                yield return new FormVariable(localFilterValuesSDT, "K2BFilterValuesSDTItem");

                // This check is nested, so MultipleFilterItem appears only when some grid has
                // filters and some grid, not necessarily the same one, has multiple-values
                // filters.
                if (SelectGrids().Any(grid => grid.HasMultipleValuesFilters))
                {
                    Variable localMultipleFilterValuesSDT = new Variable(this.Part);
                    part.SetDynamicPropertyValue("K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", localMultipleFilterValuesSDT);
                    yield return new FormVariable(localMultipleFilterValuesSDT, "MultipleFilterItem");
                }
            }

            // The saved-view variable is produced when any grid allows saved views. Its type
            // string is passed to SetDynamicPropertyValue as it stands, comma included.
            if (SelectGrids().Any(grid => grid.AllowSavedViews))
            {
                Variable localSavedGridViewSDT = new Variable(this.Part);
                part.SetDynamicPropertyValue("SavedGridViewSDT, LanviRa.IntegrationProcedures", localSavedGridViewSDT);
                yield return new FormVariable(localSavedGridViewSDT, "SavedGridView");
            }

            // The activity-list pair sits outside any condition, so every form gets ActivityList
            // and ActivityListItem.
            Variable localActivityListVar = new Variable(this.Part);
            part.SetDynamicPropertyValue("K2BActivityList", localActivityListVar);
            yield return new FormVariable(localActivityListVar, "ActivityList");
            Variable localActivityListItemVar = new Variable(this.Part);
            part.SetDynamicPropertyValue("K2BActivityList.K2BActivityListItem", localActivityListItemVar);
            yield return new FormVariable(localActivityListItemVar, "ActivityListItem");

            // The three confirmation variables, a CHARACTER message, a Boolean flag and a
            // CHARACTER sub-id, are typed only by DBType. They are produced together whenever
            // HasConditionalConfirm reports true.
            if (HasConditionalConfirm())
            {
                Variable confirmMessage = new Variable(this.Part);
                confirmMessage.DBType = eDBType.CHARACTER;
                yield return new FormVariable(confirmMessage, "ConfirmMessage");
                Variable confirmationRequired = new Variable(this.Part);
                confirmationRequired.DBType = eDBType.Boolean;
                yield return new FormVariable(confirmationRequired, "ConfirmationRequired");
                Variable confirmationSubId = new Variable(this.Part);
                confirmationSubId.DBType = eDBType.CHARACTER;
                yield return new FormVariable(confirmationSubId, "ConfirmationSubId");
            }

            // InCollection is added when a MultipleSelection node exists anywhere in the tree.
            // SelectSingleNode is used only as an existence test.
            if (SelectSingleNode("//MultipleSelection") != null)
            {
                Variable localInCollectionVariable = new Variable(this.Part);
                localInCollectionVariable.DBType = eDBType.Boolean;
                yield return new FormVariable(localInCollectionVariable, "InCollection");
            }

            // The grid-columns collection and its item are produced when
            // FoundGridWithRuntimeSelection reports true. GridConfiguration below has its own,
            // separate check.
            if (FoundGridWithRuntimeSelection())
            {
                Variable localGridColumnsSDT = new Variable(this.Part);
                part.SetDynamicPropertyValue("K2BGridColumns", localGridColumnsSDT);
                yield return new FormVariable(localGridColumnsSDT, "GridColumns");
                Variable localGridColumnSDT = new Variable(this.Part);
                part.SetDynamicPropertyValue("K2BGridColumns.K2BGridColumnsItem", localGridColumnSDT);
                yield return new FormVariable(localGridColumnSDT, "GridColumn");
            }

            if (FoundGridWithGridConfiguration())
            {
                Variable localGridConfigurationVariable = new Variable(this.Part);
                part.SetDynamicPropertyValue("K2BGridConfiguration", localGridConfigurationVariable);
                yield return new FormVariable(localGridConfigurationVariable, "GridConfiguration");
            }

            // The DATE and DATETIME variables are yielded as a pair, in that order, whenever
            // IncludesSemanticDateRangeFilter reports true.
            if (IncludesSemanticDateRangeFilter())
            {
                Variable localServerDateVariable = new Variable(this.Part);
                localServerDateVariable.DBType = eDBType.DATE;
                yield return new FormVariable(localServerDateVariable, "ServerDateVariable");

                Variable localServerNowVariable = new Variable(this.Part);
                localServerNowVariable.DBType = eDBType.DATETIME;
                yield return new FormVariable(localServerNowVariable, "ServerNowVariable");
            }

            // The wizard block runs only when IsInsideWizard reports true. WizardData and
            // StepCompleted are yielded before any SDT-based variable.
            if (IsInsideWizard())
            {
                Variable wizardData = new Variable(this.Part);
                wizardData.DBType = eDBType.CHARACTER;
                yield return new FormVariable(wizardData, "WizardData");

                Variable localStepCompleted = new Variable(this.Part);
                localStepCompleted.DBType = eDBType.Boolean;
                yield return new FormVariable(localStepCompleted, "StepCompleted");

                // GetMainWizardSDT may return null. In that case WizardMainSDT is skipped, but the
                // field collection and the per-grid loop below still run and receive that null
                // wizardSDT.
                SDTVariableNode wizardSDT = GetMainWizardSDT();
                if (wizardSDT != null)
                {
                    Variable localWizardMainSDT = new Variable(this.Part);
                    SetSDTVariableType(localWizardMainSDT, wizardSDT);
                    yield return new FormVariable(localWizardMainSDT, "WizardMainSDT");
                }

                // GetWizardSDTFields fills wizardSDTFields through its parameter.
                // ShouldGenerateSelectionInitialization then tests each grid against that
                // collection.
                BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
                GetWizardSDTFields(wizardSDT, wizardSDTFields);
                bool generateItemVariables = false;
                // Each qualifying grid yields its own item variable, named by
                // GetWizardSDTItemInternalName from the grid's internal name. It is typed as the
                // level of the wizard SDT that GetSDTLevelDefinition finds for that same internal
                // name.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(grid, wizardSDTFields))
                    {
                        generateItemVariables = true;
                        string itemInternalName = GetWizardSDTItemInternalName(grid.InternalName);
                        Variable localVar = new Variable(this.Part);
                        SetSDTVariableType(localVar, wizardSDT, GetSDTLevelDefinition(wizardSDT, grid.InternalName));
                        yield return new FormVariable(localVar, itemInternalName);
                    }
                }

                // The flag makes the shared helpers appear once, after all per-grid items, and
                // only when at least one grid qualified. For example, with three grids of which
                // two qualify, two item variables are yielded, then one WizardItemInCollection and
                // one WizardItemIndex.
                if (generateItemVariables)
                {
                    Variable wizardItemInCollectionVar = new Variable(this.Part);
                    wizardItemInCollectionVar.DBType = eDBType.Boolean;
                    yield return new FormVariable(wizardItemInCollectionVar, "WizardItemInCollection");
                    Variable wizardItemIndexVar = new Variable(this.Part);
                    wizardItemIndexVar.DBType = eDBType.NUMERIC;
                    yield return new FormVariable(wizardItemIndexVar, "WizardItemIndex");
                }
            }

            // The pop-over group is produced when HasPopOver reports true. The controls collection
            // and its item come first, then the selected-URL variable.
            if (HasPopOver())
            {
                Variable popOverControls = new Variable(this.Part);
                part.SetDynamicPropertyValue("K2BPopOver", popOverControls);
                yield return new FormVariable(popOverControls, "PopOverControlsSDT");

                Variable popOverSDTItem = new Variable(this.Part);
                part.SetDynamicPropertyValue("K2BPopOver.K2BPopOverItem", popOverSDTItem);
                yield return new FormVariable(popOverSDTItem, "PopOverControlsSDTItem");

                Variable popOverSelectedUrl = new Variable(this.Part);
                // PopOverSelectedUrl takes its type from the domain found in the model under the
                // qualified name GeneXus / Url, not from a dynamic property.
                popOverSelectedUrl.DomainBasedOn = Domain.Get(Part.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(popOverSelectedUrl, "PopOverSelectedUrl");
            }

            // Activity-log variables are needed when the form itself logs or when any action node
            // does. Either condition alone is enough, and Any stops at the first logging action.
            if (ActivityLogValue == ActivityLogValue.Yes || GetActionNodes().Any(action => action.ActivityLogValue == ActivityLogValue.Yes))
            {
                // The list of names and types comes from ActivityLog.Variables(). Each entry's
                // Type string is applied as the dynamic property, and its Name becomes the yielded
                // key.
                foreach (VariableDefinition varDef in ActivityLog.Variables())
                {
                    Variable localVar = new Variable(this.Part);
                    part.SetDynamicPropertyValue(varDef.Type, localVar);
                    yield return new FormVariable(localVar, varDef.Name);
                }
            }

            // The design-system check reads the theme and master page property values from the
            // KBObject viewed as an IPropertyBag, together with the model.
            if (DesignSystemManagement.UsesDesignSystem(Part.Model, ThemeProperty.GetValue((IPropertyBag)Part.KBObject), MasterPageProperty.GetValue((IPropertyBag)Part.KBObject)))
            {
                foreach (VariableDefinition optionVarDef in DesignSystemManagement.DefineOptionsCodeVariables())
                {
                    Variable localOptionVar = new Variable(this.Part);
                    // Option variables are typed by SetOptionVariableType from each definition and
                    // keep the definition's own name. Being the last block, they are the final
                    // items of the sequence.
                    SetOptionVariableType(optionVarDef, localOptionVar);
                    yield return new FormVariable(localOptionVar, optionVarDef.Name);
                }
            }
        }
    }
}

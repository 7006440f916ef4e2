/*
 * Builds, as a lazy sequence, the variables that a web form node adds to its web panel's variables
 * part. The attributes on the partial class list the variable, method and control names the node
 * works with. Each fixed internal name that GetVariables passes to FormVariable matches the first
 * argument of one of those VariableDef entries. The wizard grid items and the activity log entries
 * take names computed at run time instead. Seven variables are produced on every call, and the
 * rest depend on queries over the node tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the names this node contributes to the generated object. In each
    // VariableDef the first argument is the internal name used in code such as GetVariables, and
    // the third is the generated name. The two can differ: "ContextualHelpControlsList" maps to
    // "ControlsList" and "StepCompleted" maps to "WizardStepCompleted". Some generated names carry
    // an {InternalName} placeholder, as the filter-values entries do.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.INTERNAL, "ColumnTitle", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.INTERNAL, "AttributeName", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.INTERNAL, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.INTERNAL, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.INTERNAL, "CurrentColumn", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.INTERNAL, "PopOverControls", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.INTERNAL, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.INTERNAL, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.INTERNAL, "GridColumns", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.INTERNAL, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.INTERNAL, "PopOverSelectedUrl", true)]
    [MethodDef("Refresh", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.INTERNAL, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.INTERNAL, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.INTERNAL, "ModalEventProgramName", true)]
    [MethodDef("RefreshPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_OpenPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.INTERNAL, "ModalEventReturnValues", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.INTERNAL, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.INTERNAL, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.INTERNAL, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.INTERNAL, "ModalWindowOrigin", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.INTERNAL, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PRIVATE, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.INTERNAL, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.INTERNAL, "ConfirmMessage", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.INTERNAL, "Window", false)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PRIVATE, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PRIVATE, "ActivityList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PRIVATE, "ControlsList", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.INTERNAL, "HttpRequest", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PRIVATE, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PRIVATE, "InCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.INTERNAL, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.INTERNAL, "LineSeparatorControlsListItem", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.INTERNAL, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.INTERNAL, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.INTERNAL, "ServerNowVariable", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.INTERNAL, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.INTERNAL, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.INTERNAL, "WizardMainSDT", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.INTERNAL, "ServerDateVariable", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.INTERNAL, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.INTERNAL, "TrnContext", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.INTERNAL, "Message", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.INTERNAL, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PRIVATE, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.INTERNAL, "GridStateKey", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "K2BT_ModalWindowComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.INTERNAL, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.INTERNAL, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "TableConditionalConfirm", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "LineSeparatorUserControl", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.INTERNAL, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.INTERNAL, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.WEBPANEL, MethodVisibilityType_Enum.INTERNAL, "PopOver_UC.ClearComponent", true)]
    [ControlDef("PopOverSection", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "PopOver_UC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.INTERNAL, ControlVisibilityType_Enum.PRIVATE, "Section_CondConf_Dialog_Inner", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, 
                                                    IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
                                                    IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, 
                                                    Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, 
                                                    INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
                                                    IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, IForm
    {

        #region Vars Gen
        // This is an iterator, so nothing here runs until the caller enumerates the result. Every
        // condition is evaluated at enumeration time against the current node tree, and each
        // enumeration creates fresh Variable objects. Window, Message, TrnContext, TrnContextAtt,
        // HttpRequest, ActivityList and ActivityListItem are yielded unconditionally, so the
        // sequence never has fewer than seven items. Every other group is yielded at most once,
        // however many grids or nodes satisfy its condition.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // The variables part must belong to a WebPanel. Otherwise the as-cast gives null, and
            // the first webPanel.Model access below throws on the first MoveNext.
            WebPanel webPanel = varsPart.KBObject as WebPanel;

            // Each variable is created against varsPart, then typed, then paired with its internal
            // name. The order of yields is the order in which the caller receives them.
            Variable window = new Variable(varsPart);
            VariableHelper.SetSDTType(webPanel.Model, "Window", window);
            yield return new FormVariable(window, "Window");

            Variable message = new Variable(varsPart);
            // Message is typed as an external object rather than an SDT, using the namespace and
            // name pair passed here.
            VariableHelper.SetExternalObjectType(message, KBObject.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(message, "Message");

            Variable trnContext = new Variable(varsPart);
            VariableHelper.SetSDTType(webPanel.Model, "SELDAZOTrnContext", trnContext);
            yield return new FormVariable(trnContext, "TrnContext");

            Variable trnContextAttribute = new Variable(varsPart);
            // The attribute item type is a level of SELDAZOTrnContext, written as the SDT name
            // followed by the level name.
            VariableHelper.SetSDTType(webPanel.Model, "SELDAZOTrnContext.Attribute", trnContextAttribute);
            yield return new FormVariable(trnContextAttribute, "TrnContextAtt");

            // Contextual help controls are only considered for the web work-with generator; other
            // generators never get these two variables, even when help values exist.
            if (this.WebFormGenerator == WebFormGenerators_Enum.WEBWORKWITH)
            {
                // String.Format expands to the XPath //Variable[@ContextualHelpValue!=""], which
                // selects Variable nodes anywhere below this node whose ContextualHelpValue
                // attribute is non-empty. The next line does the same for SDTVariable nodes.
                IEnumerable<BaseDesignerNode> helpVariables = this.SelectElements(String.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                IEnumerable<BaseDesignerNode> helpSDTVariables = this.SelectElements(String.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
                // Any is true as soon as either query returns a node. One Variable with help text
                // is enough to add the list and its item.
                if (helpVariables.Union(helpSDTVariables).Any())
                {
                    //Pattern SELDAZOControlsList
                    Variable seldaZoControlsList = new Variable(varsPart);
                    // The list and its item are emitted together because the item is typed as the
                    // ControlsListItem level of the same SDT.
                    VariableHelper.SetSDTType(webPanel.Model, "SELDAZOControlsList", seldaZoControlsList);
                    yield return new FormVariable(seldaZoControlsList, "ContextualHelpControlsList");

                    Variable seldaZoControlsListItem = new Variable(varsPart);
                    VariableHelper.SetSDTType(webPanel.Model, "SELDAZOControlsList.ControlsListItem", seldaZoControlsListItem);
                    yield return new FormVariable(seldaZoControlsListItem, "ContextualHelpControlsListItem");
                }
            }

            Variable httpRequest = new Variable(varsPart);
            VariableHelper.SetSDTType(webPanel.Model, "HttpRequest", httpRequest);
            yield return new FormVariable(httpRequest, "HttpRequest");

            // SelectGrids is queried again for each grid-based condition, and the predicate is
            // passed as a method group. With two grids that both use grid state, the three
            // grid-state variables are still produced only once.
            if (this.SelectGrids().Any(UsesGridState))
            {
                Variable gridStateKey = new Variable(varsPart);
                // The grid state key is a plain long varchar, not an SDT.
                gridStateKey.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(gridStateKey, "GridStateKey");

                // GridState and GridStateFilterValue share the SELDAZOGridState SDT. The filter
                // value uses its FilterValue level, so the two must stay in the same block.
                Variable gridState = new Variable(varsPart);
                VariableHelper.SetSDTType(webPanel.Model, "SELDAZOGridState", gridState);
                yield return new FormVariable(gridState, "GridState");

                Variable filterValue = new Variable(varsPart);
                VariableHelper.SetSDTType(webPanel.Model, "SELDAZOGridState.FilterValue", filterValue);
                yield return new FormVariable(filterValue, "GridStateFilterValue");
            }

            // One numeric index is shared by every grid with multi-row selection.
            if (this.SelectGrids().Any(HasMultiRowSelection))
            {
                Variable multiRowCurrentIndex = new Variable(varsPart);
                multiRowCurrentIndex.Type = eDBType.NUMERIC;
                yield return new FormVariable(multiRowCurrentIndex, "MultiRowCurrentIndex");
            }

            // The SDT and its item level are yielded as a pair. The item type is the
            // SELDAZOFilterValuesSDTItem level of the SDT declared just before it.
            if (this.SelectGrids().Any(UsesFilterValues))
            {
                Variable seldaZoFilterValuesSDT = new Variable(varsPart);
                VariableHelper.SetSDTType(webPanel.Model, "SELDAZOFilterValuesSDT", seldaZoFilterValuesSDT);
                yield return new FormVariable(seldaZoFilterValuesSDT, "SELDAZOFilterValuesSDT");

                Variable seldaZoFilterValuesSDTItem = new Variable(varsPart);
                VariableHelper.SetSDTType(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", seldaZoFilterValuesSDTItem);
                yield return new FormVariable(seldaZoFilterValuesSDTItem, "SELDAZOFilterValuesSDTItem");

                // This check sits inside the filter-values block because the item's type is a
                // level of SELDAZOFilterValuesSDT. It is only produced when that SDT variable is
                // produced too. A grid with multiple filter values but no filter values would get
                // no item.
                if (this.SelectGrids().Any(UsesMultipleFilterValues))
                {
                    Variable multipleSelectionItem = new Variable(varsPart);
                    VariableHelper.SetSDTType(webPanel.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", multipleSelectionItem);
                    yield return new FormVariable(multipleSelectionItem, "MultipleFilterItem");
                }
            }

            // Produced only when some grid satisfies UsesSavedGridViews, independent of the
            // grid-state block above.
            if (this.SelectGrids().Any(UsesSavedGridViews))
            {
                Variable savedGridView = new Variable(varsPart);
                // Unlike the other SetSDTType calls in this method, the type name here carries a
                // second comma-separated part.
                VariableHelper.SetSDTType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", savedGridView);
                yield return new FormVariable(savedGridView, "SavedGridView");
            }

            //Pattern SELDAZOActivityList
            Variable seldaZoActivityList = new Variable(varsPart);
            // The activity list and its item are produced for every form, with no condition,
            // unlike the activity log variables at the end.
            VariableHelper.SetSDTType(webPanel.Model, "SELDAZOActivityList", seldaZoActivityList);
            yield return new FormVariable(seldaZoActivityList, "ActivityList");

            Variable seldaZoActivityListItem = new Variable(varsPart);
            VariableHelper.SetSDTType(webPanel.Model, "SELDAZOActivityList.SELDAZOActivityListItem", seldaZoActivityListItem);
            yield return new FormVariable(seldaZoActivityListItem, "ActivityListItem");

            // The confirmation message, flag and sub id are emitted as a group of three. They
            // appear only when HasConditionalConfirm reports a conditional confirm on this node.
            if (this.HasConditionalConfirm())
            {
                Variable confirmMessage = new Variable(varsPart);
                confirmMessage.Type = eDBType.VARCHAR;
                yield return new FormVariable(confirmMessage, "ConfirmMessage");

                Variable confirmationRequired = new Variable(varsPart);
                confirmationRequired.Type = eDBType.Boolean;
                yield return new FormVariable(confirmationRequired, "ConfirmationRequired");

                Variable confirmationSubId = new Variable(varsPart);
                confirmationSubId.Type = eDBType.VARCHAR;
                yield return new FormVariable(confirmationSubId, "ConfirmationSubId");
            }

            // SelectElement with //MultipleSelection matches such an element anywhere in the tree.
            // A single MultipleSelection node is enough to add the InCollection flag.
            if (this.SelectElement("//MultipleSelection") != null)
            {
                Variable inCollection = new Variable(varsPart);
                inCollection.Type = eDBType.Boolean;
                yield return new FormVariable(inCollection, "InCollection");
            }

            // GridColumns and its SELDAZOGridColumnsItem level come together, as with the other
            // collection-plus-item pairs.
            if (this.FoundGridWithRuntimeSelection())
            {
                Variable gridColumns = new Variable(varsPart);
                VariableHelper.SetSDTType(webPanel.Model, "SELDAZOGridColumns", gridColumns);
                yield return new FormVariable(gridColumns, "GridColumns");

                Variable gridColumn = new Variable(varsPart);
                VariableHelper.SetSDTType(webPanel.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", gridColumn);
                yield return new FormVariable(gridColumn, "GridColumn");
            }

            // GridConfiguration is decided separately from runtime column selection. A form can
            // get either one, both or neither.
            if (this.FoundGridWithGridConfiguration())
            {
                Variable gridConfiguration = new Variable(varsPart);
                VariableHelper.SetSDTType(webPanel.Model, "SELDAZOGridConfiguration", gridConfiguration);
                yield return new FormVariable(gridConfiguration, "GridConfiguration");
            }

            // A semantic date range filter gets both a server date and a server date-time
            // variable, typed DATE and DATETIME.
            if (this.IncludesSemanticDateRangeFilter())
            {
                Variable serverDateVariable = new Variable(varsPart);
                serverDateVariable.Type = eDBType.DATE;
                yield return new FormVariable(serverDateVariable, "ServerDateVariable");

                Variable serverNowVariable = new Variable(varsPart);
                serverNowVariable.Type = eDBType.DATETIME;
                yield return new FormVariable(serverNowVariable, "ServerNowVariable");
            }

            // Wizard variables are only produced when IsInsideWizard is true. WizardData and
            // StepCompleted are always included in that case.
            if (IsInsideWizard())
            {
                Variable wizardData = new Variable(varsPart);
                wizardData.Type = eDBType.VARCHAR;
                yield return new FormVariable(wizardData, "WizardData");

                Variable stepCompleted = new Variable(varsPart);
                stepCompleted.Type = eDBType.Boolean;
                yield return new FormVariable(stepCompleted, "StepCompleted");

                // GetMainWizardSDT may return null. WizardMainSDT is then skipped, but the grid
                // loop below still runs.
                Variable wizardMainSDT = GetMainWizardSDT();
                if (wizardMainSDT != null)
                {
                    Variable mainSDT = new Variable(varsPart);
                    // SetTypeFrom gives the new variable the same type as the wizard's main SDT
                    // variable, instead of naming an SDT by string.
                    VariableHelper.SetTypeFrom(mainSDT, wizardMainSDT);
                    yield return new FormVariable(mainSDT, "WizardMainSDT");
                }

                // GetWizardSDTFields fills both collections in place. Only selectionFields is read
                // afterwards, as the filter for which grids get a wizard item variable.
                BaseCollection<string> wizardFields = new BaseCollection<string>();
                BaseCollection<string> selectionFields = new BaseCollection<string>();
                GetWizardSDTFields(wizardFields, selectionFields);

                bool itemInCollection = false;
                // Each grid that passes ShouldGenerateSelectionInitialization gets its own item
                // variable. Its internal name is built from the grid name, so these names vary per
                // form rather than coming from a VariableDef.
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(grid, selectionFields))
                    {
                        itemInCollection = true;
                        string itemInternalName = GetWizardSDTItemInternalName(grid.Name);
                        Variable item = new Variable(varsPart);
                        // The item is typed as a collection of the SDT level that
                        // GetSDTLevelDefinition finds in the main wizard SDT for this grid's name.
                        VariableHelper.SetSDTLevelCollectionType(item, wizardMainSDT, GetSDTLevelDefinition(wizardMainSDT, grid.Name));
                        yield return new FormVariable(item, itemInternalName);
                    }
                }

                // The index and in-collection flag are shared by all wizard grid items. For
                // example, with three grids of which two qualify, two item variables come first
                // and then these two, once.
                if (itemInCollection)
                {
                    Variable wizardItemInCollection = new Variable(varsPart);
                    wizardItemInCollection.Type = eDBType.Boolean;
                    yield return new FormVariable(wizardItemInCollection, "WizardItemInCollection");

                    Variable wizardItemIndex = new Variable(varsPart);
                    wizardItemIndex.Type = eDBType.NUMERIC;
                    yield return new FormVariable(wizardItemIndex, "WizardItemIndex");
                }
            }

            // The pop-over list, its item and the selected URL are yielded as a set of three
            // whenever HasPopOvers is true.
            if (HasPopOvers())
            {
                Variable popOver = new Variable(varsPart);
                VariableHelper.SetSDTType(webPanel.Model, "SELDAZOPopOver", popOver);
                yield return new FormVariable(popOver, "PopOverControlsSDT");

                Variable popOverItem = new Variable(varsPart);
                VariableHelper.SetSDTType(webPanel.Model, "SELDAZOPopOver.SELDAZOPopOverItem", popOverItem);
                yield return new FormVariable(popOverItem, "PopOverControlsSDTItem");

                Variable popOverSelectedUrl = new Variable(varsPart);
                // PopOverSelectedUrl gets no explicit type. It is based on the Url domain from the
                // GeneXus module, looked up in the node's model.
                popOverSelectedUrl.DomainBasedOn = Domain.Get(KBObject.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(popOverSelectedUrl, "PopOverSelectedUrl");
            }

            #region Activity Log
            // Activity logging is enabled either for the whole form, through ActivityLogValue.Yes,
            // or by any single action node that satisfies LogsActivity. Either case yields the
            // same full set of log variables.
            if (this.ActivityLogValue == ActivityLogValue.Yes || this.GetActionNodes().Any(LogsActivity))
            {
                // Each definition returned by ActivityLog.Variables supplies both the SDT type
                // name and the internal name. The variables produced here follow that list's order
                // and count.
                foreach (VariableDefinition definition in ActivityLog.Variables())
                {
                    Variable logVariable = new Variable(varsPart);
                    VariableHelper.SetSDTType(webPanel.Model, definition.DataType, logVariable);
                    yield return new FormVariable(logVariable, definition.Name);
                }
            }
            #endregion
        }

        #endregion

    }

}

/*
 * Builds the list of form variables that a web panel's generated code declares, working as one
 * lazy iterator over the panel's designer tree. Some entries are yielded whenever enumeration gets
 * that far (Window, Message, TrnContext, TrnContextAtt, HttpRequest, ActivityList,
 * ActivityListItem). Other groups are added only when a query on the tree finds a matching
 * feature: grid flags, confirm dialogs, multiple selection, wizard steps, pop-overs, activity
 * logging or a design system. Each yielded FormVariable pairs a typed Variable with a logical key,
 * and every key used matches a VariableDef entry in the class attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Common.Helpers.PopOver;
    using ObjectDesigner.Commands;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

    // Registers this node type under the name "WebForm", with its icon and a caption taken from
    // Title. The ControlDef, VariableDef and MethodDef lists that follow pair logical names with
    // generated ones, for example VariableDef "StepCompleted" with "WizardStepCompleted". Some
    // generated names contain an {InternalName} token, as in "K2BFilterValuesSDT_{InternalName}".
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "PopOver_Section")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "PopOver_WC")]
    [ControlDef("ModalWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "K2BT_ModalWindowComponent")]
    [ControlDef("ModalWindow", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "K2BT_ModalWindow")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "K2BT_ConfirmDialog")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "ContextHelpUserControl")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ReadWrite, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ReadWrite, "ServerNowVariable")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ReadWrite, "WizardData")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ReadWrite, "GridStateFilterValue")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Layout, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ReadWrite, "ControlsListItem")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Layout, "ConfirmationSubId")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ReadWrite, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.ReadWrite, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Layout, "GridState")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Layout, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Layout, "ActivityListItem")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ReadWrite, "ConfirmationRequired")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Layout, "InCollection")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.ReadWrite, "SavedGridView")]
    [VariableDef("Window", VariableVisibilityType_Enum.ReadWrite, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.ReadWrite, "Message", false)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ReadWrite, "WizardItemIndex")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.ReadWrite, "WizardStepCompleted")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ReadWrite, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ReadWrite, "WizardItemInCollection")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.ReadWrite, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ReadWrite, "ConfirmMessage")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Layout, "MultiRowCurrentIndex")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Layout, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ReadWrite, "LineSeparatorControlsListItem")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.ReadWrite, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.ReadWrite, "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ReadWrite, "MultipleFilterItem_{InternalName}")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.ReadWrite, "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ReadWrite, "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ReadWrite, "GridColumn")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ReadWrite, "PopOverControlsItem")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ReadWrite, "PopOverControls")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.ReadWrite, "GridConfiguration")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.ReadWrite, "CurrentColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ReadWrite, "GridColumns")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.ReadWrite, "ModalWindowOrigin")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ReadWrite, "PopOverSelectedUrl")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.ReadWrite, "FoundColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.ReadWrite, "AttributeName")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.ReadWrite, "ColumnTitle")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.ReadWrite, "ModalEventReturnValues")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.ReadWrite, "ModalEventProgramName")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserScript, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserScript, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserScript, "'U_RefreshPage'", false)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserScript, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "K2BT_ModalWindow.OnClose", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
        IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
        IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // This is an iterator, so none of the body runs until a caller enumerates the result, and
        // each new enumeration repeats every tree query. Entries come out in a fixed order, with
        // the unconditional ones spread between the conditional groups. The precondition is that
        // varPart belongs to a WebPanel, because most type assignments read webPanel.Model.
        public IEnumerable<FormVariable> GetFormVariables(VariablesPart varPart)
        {
            // The as-cast yields null for any other object kind, and the first webPanel.Model
            // access would then throw once enumeration reaches it.
            WebPanel webPanel = varPart.KBObject as WebPanel;

            // A fresh Variable bound to varPart is created before each yield, so no two entries
            // share an instance even though the local is reused.
            Variable variable = new Variable(varPart);
            VariableHelper.AssignDataType(webPanel.Model, "Window", variable);
            yield return new FormVariable(variable, "Window");

            variable = new Variable(varPart);
            // Unlike its neighbours, the Message type is resolved against the node's own
            // Part.Model by module and name instead of against webPanel.Model.
            VariableHelper.AssignDataType(variable, Part.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(variable, "Message");

            variable = new Variable(varPart);
            VariableHelper.AssignDataType(webPanel.Model, "K2BTrnContext", variable);
            yield return new FormVariable(variable, "TrnContext");

            variable = new Variable(varPart);
            VariableHelper.AssignDataType(webPanel.Model, "K2BTrnContext.Attribute", variable);
            yield return new FormVariable(variable, "TrnContextAtt");

            #region Contextual Help
            // The contextual-help list variables are considered only when the generator mode is
            // HTMLPanelFirstTime; any other mode skips the block entirely.
            if (WebFormGenerator == WebFormGenerators_Enum.HTMLPanelFirstTime)
            {
                // Plain variables and SDT variables with a non-empty ContextualHelpValue are
                // queried separately because they are different node types.
                IEnumerable<VariableNode> helpVariables = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
                IEnumerable<BaseDesignerNode> helpSDTVariables = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
                // Union is used only to test emptiness, so the block runs when either query finds
                // at least one node. One help variable plus one SDT help variable still produces a
                // single list and item pair.
                if (helpVariables.Union<BaseDesignerNode>(helpSDTVariables).Any())
                {
                    variable = new Variable(varPart);
                    VariableHelper.AssignDataType(webPanel.Model, "K2BControlsList", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsList");

                    variable = new Variable(varPart);
                    VariableHelper.AssignDataType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
                    yield return new FormVariable(variable, "ContextualHelpControlsListItem");
                }
            }
            #endregion

            variable = new Variable(varPart);
            VariableHelper.AssignDataType(webPanel.Model, "HttpRequest", variable);
            yield return new FormVariable(variable, "HttpRequest");

            // SelectGrids is queried anew for each feature check, and the three grid-state
            // variables are added once however many grids save state. GridStateKey has no
            // structured type and is given LONGVARCHAR directly.
            if (SelectGrids().Any(grid => grid.SavesGridState))
            {
                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(variable, "GridStateKey");

                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                VariableHelper.AssignDataType(webPanel.Model, "K2BGridState", variable);
                yield return new FormVariable(variable, "GridState");

                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                VariableHelper.AssignDataType(webPanel.Model, "K2BGridState.FilterValue", variable);
                yield return new FormVariable(variable, "GridStateFilterValue");
            }

            // A single numeric index covers all multi-row grids. Three such grids still produce
            // one MultiRowCurrentIndex.
            if (SelectGrids().Any(grid => grid.IsMultiRowGrid))
            {
                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            // The SDT collection and its item type are declared together, because code iterating
            // filter values needs both.
            if (SelectGrids().Any(grid => grid.IncludesFilters))
            {
                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Description = string.Empty;
                VariableHelper.AssignDataType(webPanel.Model, "K2BFilterValuesSDT", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDT");

                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Description = string.Empty;
                VariableHelper.AssignDataType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
                yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

                // This check runs separately from the IncludesFilters check and may match a
                // different grid. MultipleFilterItem therefore appears only when some grid
                // includes filters and some grid, not necessarily the same one, has a
                // multiple-values filter.
                if (SelectGrids().Any(grid => grid.IncludesMultipleValuesFilter))
                {
                    variable = VariableHelper.PrepareVariable(new Variable(varPart));
                    VariableHelper.AssignDataType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
            }

            // One SavedGridView variable serves every grid that allows saved views.
            if (SelectGrids().Any(grid => grid.AllowsSavedGridViews))
            {
                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                // The type name carries a ", LanviRa.IntegrationProcedures" suffix, unlike the
                // other type names, which are plain model names.
                VariableHelper.AssignDataType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
                yield return new FormVariable(variable, "SavedGridView");
            }

            // The activity list pair is yielded unconditionally, independent of the activity-log
            // condition further down.
            variable = VariableHelper.PrepareVariable(new Variable(varPart));
            VariableHelper.AssignDataType(webPanel.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = VariableHelper.PrepareVariable(new Variable(varPart));
            VariableHelper.AssignDataType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            // All three confirm variables are added together whenever a conditional confirm
            // exists. ConfirmMessage is built from a bare Variable, while the other two pass
            // through PrepareVariable.
            if (HasConditionalConfirm())
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "ConfirmMessage");

                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ConfirmationRequired");

                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "ConfirmationSubId");
            }

            // The descendant query matches a MultipleSelection node anywhere in the tree, and one
            // Boolean InCollection is added no matter how many such nodes exist.
            if (SelectOneNode("//MultipleSelection") != null)
            {
                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "InCollection");
            }

            // The column collection and its item type support grids whose columns can be chosen at
            // runtime.
            if (FoundGridWithRuntimeSelection())
            {
                variable = new Variable(varPart);
                VariableHelper.AssignDataType(webPanel.Model, "K2BGridColumns", variable);
                yield return new FormVariable(variable, "GridColumns");

                variable = new Variable(varPart);
                VariableHelper.AssignDataType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
                yield return new FormVariable(variable, "GridColumn");
            }

            // GridConfiguration is added once when any grid uses grid configuration.
            if (FoundGridWithGridConfiguration())
            {
                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                VariableHelper.AssignDataType(webPanel.Model, "K2BGridConfiguration", variable);
                yield return new FormVariable(variable, "GridConfiguration");
            }

            // A semantic date-range filter needs both the server date (DATE) and the server
            // timestamp (DATETIME), so both are added together.
            if (IncludesSemanticDateRangeFilter())
            {
                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Type = eDBType.DATE;
                yield return new FormVariable(variable, "ServerDateVariable");

                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Type = eDBType.DATETIME;
                yield return new FormVariable(variable, "ServerNowVariable");
            }

            #region WizardData Generation
            // Everything inside this region applies only when the node is part of a wizard.
            if (IsInsideWizard())
            {
                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "WizardData");

                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "StepCompleted");

                var mainWizardSDT = GetMainWizardSDT();
                // WizardMainSDT is yielded only when a main SDT is found; otherwise that entry is
                // missing while the wizard data and step flag are still present.
                if (mainWizardSDT != null)
                {
                    variable = VariableHelper.PrepareVariable(new Variable(varPart));
                    VariableHelper.AssignDataType(variable, mainWizardSDT);
                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                // Both collections start empty and are filled by GetWizardSDTFields. Only the
                // selection candidates are read later in this method.
                BaseCollection<string> attributesImportedFromWizard = new BaseCollection<string>();
                BaseCollection<string> localSelectionCandidates = new BaseCollection<string>();
                GetWizardSDTFields(attributesImportedFromWizard, localSelectionCandidates);

                bool selectionFound = false;
                // One item variable is yielded for each grid that passes the selection check. Its
                // key comes from GetWizardSDTItemInternalName applied to the grid's internal name,
                // and its type is that grid's level inside the main SDT. Two qualifying grids give
                // two item variables.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(grid, localSelectionCandidates))
                    {
                        selectionFound = true;
                        string itemName = GetWizardSDTItemInternalName(grid.InternalName);
                        variable = VariableHelper.PrepareVariable(new Variable(varPart));
                        VariableHelper.AssignDataType(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.InternalName));
                        yield return new FormVariable(variable, itemName);
                    }
                }

                // The flag keeps the shared collection-membership and index variables to a single
                // pair, emitted only if at least one grid qualified. With two qualifying grids
                // they still appear once.
                if (selectionFound)
                {
                    variable = VariableHelper.PrepareVariable(new Variable(varPart));
                    variable.Type = eDBType.Boolean;
                    yield return new FormVariable(variable, "WizardItemInCollection");

                    variable = VariableHelper.PrepareVariable(new Variable(varPart));
                    variable.Type = eDBType.NUMERIC;
                    yield return new FormVariable(variable, "WizardItemIndex");
                }
            }
            #endregion

            // A pop-over needs the control collection, its item type and a URL variable.
            if (IncludesPopOver())
            {
                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                VariableHelper.AssignDataType(webPanel.Model, "K2BPopOver", variable);
                yield return new FormVariable(variable, "PopOverControlsSDT");

                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                VariableHelper.AssignDataType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
                yield return new FormVariable(variable, "PopOverControlsSDTItem");

                variable = VariableHelper.PrepareVariable(new Variable(varPart));
                // The URL variable is typed by the GeneXus.Url external object, looked up in
                // Part.Model by its qualified name.
                VariableHelper.AssignDataType(variable, ExternalObject.Get(Part.Model, new QualifiedName("GeneXus", "Url")));
                yield return new FormVariable(variable, "PopOverSelectedUrl");
            }

            // Activity-log variables are needed when logging is switched on for the whole panel or
            // when any single action logs. Each definition supplies its own key and a type name
            // resolved against webPanel.Model.
            if (ActivityLogValue == ActivityLogValue.Yes || GetActionNodes().Any(action => action.LogsActivity))
            {
                foreach (VariableDefinition definition in ActivityLog.Variables())
                {
                    variable = VariableHelper.PrepareVariable(new Variable(varPart));
                    VariableHelper.AssignDataType(webPanel.Model, definition.TypeName, variable);
                    yield return new FormVariable(variable, definition.Name);
                }
            }

            // Whether a design system is in use depends on the model and on the DesignSystem and
            // MasterPage property values read from the panel object.
            if (DesignSystemManagement.UsesDesignSystem(Part.Model, WebPanelProperties.DesignSystem.GetValue(Part.KBObject), WebPanelProperties.MasterPage.GetValue(Part.KBObject)))
            {
                foreach (VariableDefinition definition in DesignSystemManagement.DefineOptionsCodeVariables())
                {
                    // Here the variable comes from the definition through the out parameter
                    // instead of from new Variable(varPart). The yielded key is the definition's
                    // own name.
                    definition.CreateVariable(out variable);
                    yield return new FormVariable(variable, definition.Name);
                }
            }
        }
    }
}

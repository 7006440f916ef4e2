/*
 * Emits generated form code as text into a caller-supplied StringBuilder, mostly initialization
 * statements for the web form being built. Each method walks part of this node's element tree,
 * such as its grids, multiple selections, attributes and variables, and either writes lines
 * directly or asks each child node to append its own code. The methods share no state apart from
 * the builder and the node tree they query. The caller decides the order of calls, and that order
 * becomes the order of the generated statements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataModel.UDM;
using Jalnora.SELDAZO.Common.DocProps;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Theme;
using Jalnora.SELDAZO.Common.PatternConstants;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PatternHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Processors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules.Adapters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Views;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes attach named variable, control and method definitions to WebFormNode. Each
    // definition has a visibility value and a generated name, and some names carry an
    // {InternalName} placeholder so that each form gets its own variable.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("GridState", VariableVisibilityType_Enum.First, "GridState", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.InitialPageOnly, "WizardStepCompleted", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InitialPageOnly, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.InitialPageOnly, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InitialPageOnly, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InitialPageOnly, "PopOverControlsItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.InitialPageOnly, "ModalWindowOrigin", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.InitialPageOnly, "Window", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.First, "InCollection", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InitialPageOnly, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.InitialPageOnly, "GridColumns", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.InitialPageOnly, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.InitialPageOnly, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InitialPageOnly, "TrnContextAtt", false)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InitialPageOnly, "GridColumnSelectedByDefault", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InitialPageOnly, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InitialPageOnly, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InitialPageOnly, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.InitialPageOnly, "GridStateKey", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.InitialPageOnly, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.InitialPageOnly, "AttributeName", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InitialPageOnly, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InitialPageOnly, "WizardItemIndex", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.InitialPageOnly, "SavedGridView", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.InitialPageOnly, "ColumnTitle", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.First, "MultiRowCurrentIndex", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.InitialPageOnly, "WizardData", true)]
    [VariableDef("Session")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.InitialPageOnly, "HttpRequest", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.InitialPageOnly, "ModalEventReturnValues", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InitialPageOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InitialPageOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.InitialPageOnly, "ModalEventProgramName", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.InitialPageOnly, "GridColumn", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.InitialPageOnly, "GridConfiguration", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InitialPageOnly, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.First, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InitialPageOnly, "ConfirmMessage", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InitialPageOnly, "WizardMainSDT", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Both, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Both, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Both, "PopOver_UC", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Both, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Both, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Both, "PopOver_Section", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Both, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Both, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Both, "LineSeparatorUserControl", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.First, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InitialPageOnly, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.First, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InitialPageOnly, "ControlsListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.First, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.First, "ActivityListItem", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Response, MethodVisibilityType_Enum.InitialPageOnly, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Response, MethodVisibilityType_Enum.InitialPageOnly, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Response, MethodVisibilityType_Enum.InitialPageOnly, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Response, MethodVisibilityType_Enum.FirstOnly, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Response, MethodVisibilityType_Enum.FirstOnly, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Response, MethodVisibilityType_Enum.FirstOnly, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Response, MethodVisibilityType_Enum.FirstOnly, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Response, MethodVisibilityType_Enum.FirstOnly, "'ConfirmYes'", true)]
    [MethodDef("Refresh", MethodType_Enum.Response, MethodVisibilityType_Enum.InitialPageOnly, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Response, MethodVisibilityType_Enum.InitialPageOnly, "Start", false)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Response, MethodVisibilityType_Enum.InitialPageOnly, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Response, MethodVisibilityType_Enum.InitialPageOnly, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.FirstAndThird, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.FirstAndThird, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.FirstAndThird, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.FirstAndThird, "'U_OpenPage'", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
                               IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
                               IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Code pattern support

        // For each grid returned by SelectGrids, writes that grid's startup statements in a fixed
        // sequence: a current-page default, the grid's own initialization, a reload flag, a
        // standard-actions call, then either an action refresh or region-visibility updates, and
        // finally a select-all header checkbox. Because everything goes into one builder, the
        // grids' blocks appear one after another in SelectGrids order.
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            foreach (BaseGridNode grid in this.SelectGrids())
            {
                // Defaults the page only when it is empty, so a page number that already has a
                // value is kept. For example, if CurrentPage resolves to "GridCurrentPage", the
                // output is "If &GridCurrentPage.IsEmpty()", then "&GridCurrentPage = 1", then
                // "EndIf".
                sb.AppendLine("If &{0}.IsEmpty()", grid.Get<string>("CurrentPage"));
                sb.AppendLine("&{0} = 1", grid.Get<string>("CurrentPage"));
                sb.AppendLine("EndIf");

                // Grid-specific initialization goes after the page default, so the grid's own code
                // can rely on the page already being set.
                if (grid.HasGridInitialization())
                {
                    grid.AppendGridInitialization(sb);
                }

                BaseGridNode.GridType_Enum gridType = grid.GetGridType();

                // Only these two grid types get their reload variable set to True. Any other grid
                // type gets no reload statement here.
                if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendLine("&{0} = True", grid.Get<string>("Reload"));
                }

                if (grid.HasStandardActionsInitialization())
                {
                    sb.AppendLine("Do {0}", grid.Get<string>("StandardActionsInitializationSubroutine"));
                }

                ActionsNode actions = grid.GetChildByType<ActionsNode>();

                // An editable grid whose ActionsNode child holds at least one action gets a call
                // to its panel-actions refresh subroutine. Any other grid falls through to the
                // else branch: no ActionsNode child, an empty one, or a read-only grid. That
                // branch uses the actions container only if there is one.
                if (actions != null && actions.Actions.Count > 0 && !grid.IsReadOnly())
                {
                    sb.AppendLine("Do {0}", grid.Get<string>("RefreshGridPanelActions"));
                }
                else if (grid.GetActionsContainer() != null)
                {
                    // The container is cast to ActionsNode, so it must be one; any other type
                    // makes the cast throw an InvalidCastException.
                    IEnumerable<IWebFormAction> standardActions = ((ActionsNode)grid.GetActionsContainer()).GetEnabledStandardActions();

                    // When the list is null, ?. gives null and null > 0 is false, so null and
                    // empty lists both skip the visibility updates.
                    if (standardActions?.Count() > 0)
                    {
                        grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)grid.GetActionsContainer()).GetEnabledStandardActions());
                    }
                }

                // The header checkbox is added only for grids whose concrete type is GridNode,
                // that allow multiple selection and that are not read-only. Other BaseGridNode
                // subclasses never get it.
                if (grid is GridNode && grid.HasMultipleSelection() && !grid.IsReadOnly())
                {
                    string itemSelected = grid.Get<string>("ItemSelected");

                    // The title format is set before the title, in the same sequence in which the
                    // generated code assigns them.
                    sb.AppendLine("&{0}.TitleFormat = 1", itemSelected);
                    // Both {0} placeholders become the item-selected variable name. For example,
                    // with "Sel", the generated line is &Sel.Title = !'<input ...
                    // onClick="checkallgrid(event,' + !"'Sel'" + !');" class="" >'. The three
                    // joined literals produce onClick="checkallgrid(event,'Sel');".
                    sb.AppendLine("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"\" >'", itemSelected);
                }
            }
        }

        // Every MultipleSelection element anywhere below this node (the ".//" path selects
        // descendants at any depth) appends code that sets up an empty selection collection.
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            foreach (MultipleSelectionNode ms in SelectElements<MultipleSelectionNode>(".//MultipleSelection"))
            {
                ms.AppendEmptyMultipleSelectionCollection(sb);
            }
        }

        // The leading blank line separates attribute initialization from whatever the builder
        // already holds. Each Attribute descendant then writes its own initialization code, in the
        // order SelectElements returns them.
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            sb.AppendLine();

            foreach (AttributeNode att in this.SelectElements<AttributeNode>(".//Attribute"))
            {
                att.AppendInitialization(sb);
            }
        }

        // Writes a blank line, then the initialization for every Variable descendant, then for
        // every SDTVariable descendant.
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            sb.AppendLine();

            foreach (VariableNode vari in this.SelectElements<VariableNode>(".//Variable"))
            {
                vari.AppendInitialization(sb);
            }

            // Runs after the plain variables, so any SDTVariable initialization comes later in the
            // generated code than all Variable initialization.
            foreach (SDTVariableNode vari in this.SelectElements<SDTVariableNode>(".//SDTVariable"))
            {
                vari.AppendInitialization(sb);
            }
        }

        // Writes code only for grids that have both a base table and paging; all other grids
        // produce nothing here. Grids that do not keep paging state first get their load count and
        // has-next-page variables reset before the paging-controls subroutine is called.
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasPaging())
            {
                // For grids that keep paging state, this reset is skipped, so their stored
                // counters reach the subroutine unchanged. For example, a grid that does not keep
                // state with LoadCount "GridLoadCount" gets "&GridLoadCount= 0".
                if (!baseGridNode.KeepsPagingState())
                {
                    sb.AppendLine("&{0}= 0", baseGridNode.Get<string>("LoadCount"));
                    sb.AppendLine("&{0}= False", baseGridNode.Get<string>("HasNextPage"));
                }

                // This uses AppendFormat with a leading line break and no trailing one. Whatever
                // the caller appends next continues on the same line unless it begins with its own
                // line break.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.Get<string>("UpdatePagingControls"));
            }
        }

        #endregion
    }
}

/*
 * Emits the initialization part of a generated web panel's source text into a caller-supplied
 * StringBuilder, working from the node tree under this web form. Grid initialization picks its
 * code by each grid's type (with or without a base table) and then adds selector-related calls.
 * Multiple selections, attributes and variables each hand their own initialization to the matching
 * child nodes, found by path queries from this node. A separate helper writes the paging-control
 * updates for a single grid. Output is appended only, so the order in which a caller invokes these
 * methods is the order the generated statements appear.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Domain;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Generators;
using Jalnora.SELDAZO.Common.Helpers.GXBridge;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Themes;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Adapters;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.Data.UserControlForm;
using LanviRa.Utils.Extensions;
using Jalnora.Common.Attributes;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class-level attributes declare, by name, the variables, events, subroutines and controls
    // that this node contributes to the generated web panel, grouped under the comment markers for
    // pop-over, modal, wizard, contextual help and grid state support.
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Static, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Static, "InCollection", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    //PopOver..
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Static, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    // WebPanel Interface
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    //Activity Log
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    [VariableDef("Guid")]
    [VariableDef("Session")]
    [VariableDef("HttpRequest")]
    [VariableDef("OutFile")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    //Wizard Variables
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Static, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Static, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Static, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Static, "ActivityListItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Static, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Walks every grid returned by SelectGrids and writes one block per grid: a type-specific
        // initialization guard from the switch, then optional selector statements. The JIT is told
        // not to inline this method, so it stays a separate frame.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                // Declared outside the switch but used only in the base-table case, where
                // condition becomes true only when enabled standard actions exist and at least one
                // is present.
                IWebFormAction[] action;
                bool condition;

                switch (gridNode.GetGridTypeProperty())
                {
                    case BaseGridNode.GridType_Enum.WithBaseTable:

                        // A grid may have no ActionsNode child, and only a GridNode qualifies, so
                        // any other grid with a base table gets no output from this case.
                        ActionsNode actionsNode = gridNode.GetChildByType<ActionsNode>();
                        if ((gridNode is GridNode) && (actionsNode != null))
                        {
                            // GetEnabledStandardActions is called again for each use here, and a
                            // null result is treated the same as an empty set.
                            if (actionsNode.GetEnabledStandardActions() != null)
                            {
                                // Reuses the result directly when it is already an array and
                                // copies it with ToArray otherwise, so Count below does not
                                // enumerate the sequence more than once.
                                action = actionsNode.GetEnabledStandardActions() as IWebFormAction[] ?? actionsNode.GetEnabledStandardActions().ToArray();
                                condition = action.Count() > 0;
                            }
                            else
                            {
                                condition = false;
                            }

                            // Region visibility updates are written before the page guard, so they
                            // run on every pass and not only on the first initialization.
                            if (condition)
                            {
                                ((ActionsNode)actionsNode).AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)actionsNode).GetEnabledStandardActions());
                            }
                            // The emitted block sets the page variable and runs the actions
                            // subroutine only while that variable is still empty. For a
                            // CurrentPage property of GridCurrentPage the output reads If
                            // &GridCurrentPage.IsEmpty(), &GridCurrentPage = 1, Do followed by the
                            // subroutine name, then the closing EndIf. This way a later pass with
                            // a page already set skips initialization.
                            AppendIfBegins(sb, String.Format("If &{0}.IsEmpty()", gridNode.GetTextProperty("CurrentPage")));
                            AppendStatement(sb, String.Format("&{0} = 1",gridNode.GetTextProperty("CurrentPage")));
                            AppendStatement(sb, String.Format("Do {0}",gridNode.GetIdentifierProperty("StandardActionsInitializationSubroutine")));
                            AppendIfEnds(sb);
                        }
                        // A grid type that matches neither case writes nothing here but still
                        // reaches the selector checks after the switch.
                        break;
                    // Here the Reload flag is tested as a boolean, not the page number. The Reload
                    // flag is set only after the initialization subroutine has run, so any grids
                    // nested inside this one are repopulated from the initialized state.
                    case BaseGridNode.GridType_Enum.WithoutBaseTable:
                        // The two call within within the if, first to the initialization subroutine then to reload additional
                        // if there are grids in grids( grid into a grid), then call the reload after the inidialization, otherwise
                        // additional grid will not be populated.
                        AppendIfBegins(sb, String.Format("If not &{0}", gridNode.GetTextProperty("Reload")));
                        AppendStatement(sb, String.Format("Do {0}", gridNode.GetIdentifierProperty("StandardActionsInitializationSubroutine")));
                        AppendStatement(sb, String.Format("&{0} = True", gridNode.GetTextProperty("Reload")));
                        AppendIfEnds(sb);
                        break;
                }
                // The select-all header is written only for a GridNode that is a selector grid and
                // has no base table. Any other combination skips both title statements.
                if ((gridNode is GridNode) && (((GridNode)gridNode).IsSelectorGrid()) && (gridNode.GetGridTypeProperty() == BaseGridNode.GridType_Enum.WithoutBaseTable))
                {
                    // Builds an expression in the generated language that joins literal fragments,
                    // marked with a leading !, around the ItemSelected variable name in single
                    // quotes. The result is a column title holding a raw HTML checkbox whose
                    // onClick passes the event and that name to checkallgrid.
                    AppendStatement(sb, "&" + gridNode.GetTextProperty("ItemSelected") + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + gridNode.GetTextProperty("ItemSelected") + "'\" +  !');\" class=\"\" >'");
                    // Sets the title format right after the HTML title is assigned. The format
                    // value is emitted exactly as written.
                    AppendStatement(sb, "&" + gridNode.GetTextProperty("ItemSelected") + ".TitleFormat = 1");
                }

                // Code only if some of the grids has a selector grid
                if (gridNode.GetGridTypeProperty() == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    // Grids with a base table test HasSelectorGrid, while the else branch tests
                    // IsSelectorGrid. Each branch then calls a different generated subroutine.
                    if (gridNode.HasSelectorGrid())
                    {
                        // Calls the per-item template method by the name the grid itself reports.
                        // That call is written only when the grid has a selector grid.
                        AppendStatement(sb, string.Format("Do {0}", gridNode.BeginEachItemTemplateMethodName));
                    }
                }
                else
                {
                    if (gridNode.IsSelectorGrid())
                    {
                        // For selector grids without a base table, the generated code refreshes
                        // the grid panel actions after the select-all header has been set up.
                        AppendStatement(sb, string.Format("Do {0}", gridNode.GetIdentifierProperty("RefreshGridPanelActions")));
                    }
                }
            }
        }

        // Passes the same StringBuilder to each MultipleSelection element matched below this node,
        // and each element writes its own initialization code. With no matches, nothing is
        // appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            foreach (MultipleSelectionNode item in (SelectElements<MultipleSelectionNode>(".//MultipleSelection")))
            {
                // Each element's output is appended in the order the query returns the elements.
                item.InitializeCode(sb);
            }
        }
        // Writes a section comment and then one initialization block per Attribute element found
        // below this node. The code for each attribute comes from AttributeNodeHelper and not from
        // the node itself.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // The section comment is written even when no attributes are found.
            AppendSectionComment(sb);
            foreach (AttributeNode attNode in SelectElements<AttributeNode>(".//Attribute"))
            {
                AttributeNodeHelper.InitializeAttributeCode(attNode, sb);
            }
        }
        // Writes a section comment and then runs two separate passes, plain Variable elements
        // first and SDTVariable elements second. Every plain variable's initialization therefore
        // comes before any SDT variable's, whatever their order in the tree.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // As with attributes, the section comment is written even when neither pass finds
            // anything.
            AppendSectionComment(sb);
            foreach (VariableNode varNode in SelectElements<VariableNode>(".//Variable"))
            {
                varNode.InitializeCode(sb);
            }

            foreach (SDTVariableNode sdtVarNode in SelectElements<SDTVariableNode>(".//SDTVariable"))
            {
                sdtVarNode.InitializeCode(sb);
            }
        }
        // Writes the statement that brings one grid's paging state up to date, chosen by grid type
        // and paging. With a base table and paging, it calls the UpdatePagingControls subroutine.
        // With a base table and no paging, it clears the next-page flag. Without a base table, it
        // resets the load counter.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GetGridTypeProperty() == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                if (PagingHelper.HasPaging(baseGridNode))
                {
                    // The leading line break puts a blank line before the Do statement. For a
                    // subroutine named UpdatePaging the output is a line break followed by Do
                    // UpdatePaging.
                    AppendStatement(sb, String.Format("\r\nDo {0}", baseGridNode.GetIdentifierProperty("UpdatePagingControls")));
                }
                else
                {
                    // Without paging there is never a next page, so the flag is set to False
                    // rather than calling a subroutine. For a HasNextPage property of GridHasNext
                    // the line reads &GridHasNext= False.
                    AppendStatement(sb, String.Format("&{0}= False", baseGridNode.GetTextProperty("HasNextPage")));
                }
            }
            else
            {
                // Grids without a base table have no paging branch and only get their load counter
                // reset to 0, for example &GridLoadCount= 0.
                AppendStatement(sb, String.Format("&{0}= 0", baseGridNode.GetTextProperty("LoadCount")));
            }
        }
    }
}

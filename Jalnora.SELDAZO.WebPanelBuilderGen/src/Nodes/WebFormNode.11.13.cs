/*
 * Generates lines of script text for a web form node by walking its child nodes and appending
 * statements to a caller-supplied StringBuilder. The helpers cover four things: start-up code that
 * sets each grid's rows per page, start code for line-separator controls, load calls for
 * SDT-backed attribute groups inside SD panels, and the refresh sequence for grids filled from an
 * SDT. None of them keeps state of its own. Each reads the node tree through SelectGrids or
 * SelectElements and writes to the builder it is handed, so the lines appear in the emitted script
 * in exactly the order they are appended.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Text;
using System.Runtime.CompilerServices;

using LanviRa.Resources;
using LanviRa.UI;
using Jalnora.SELDAZO.SDComponents;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework.PropertyBrowser;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Tasks;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.ActivityLog;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare, by name, the variables, controls and methods tied to this node type,
    // each with a visibility kind and a target name; a few target names contain the {InternalName}
    // token.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    //Variables
    [VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
    [VariableDef("Guid")]

    [VariableDef("OutFile")]
    [VariableDef("Session")]

    //Controls
    [ControlDef("PopOverUserControlName", ControlType_Enum.Call, ControlVisibilityType_Enum.Link, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Call, ControlVisibilityType_Enum.Link, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Call, ControlVisibilityType_Enum.Link, "PopOver_WC", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Call, ControlVisibilityType_Enum.Link, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Call, ControlVisibilityType_Enum.Link, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Call, ControlVisibilityType_Enum.Link, "ContextHelpUserControl", true)]
    //Variables for Context Help
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Link, "ControlsList", true)]
    //Variables for Line Separator
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Link, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]

    //Modal Web Component
    [ControlDef("ModalWebComponent", ControlType_Enum.Call, ControlVisibilityType_Enum.Link, "K2BT_ModalWindowComponent", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Converted, MethodVisibilityType_Enum.BaseEvent, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Converted, MethodVisibilityType_Enum.BaseEvent, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Converted, MethodVisibilityType_Enum.BaseEvent, "GlobalEvents.K2BT_ModalCancelled", true)]

    //Modal Window
    [ControlDef("ModalWindow", ControlType_Enum.Call, ControlVisibilityType_Enum.Link, "K2BT_ModalWindow", true)]

    //Send Confirm

    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Call, ControlVisibilityType_Enum.Link, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Link, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]

    [MethodDef("UserWizardConfirm", MethodType_Enum.InUDP, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Converted, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Converted, MethodVisibilityType_Enum.Event, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Converted, MethodVisibilityType_Enum.Event, "'ConfirmNo'", true)]

    //Modal Dialog
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Converted, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Converted, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnOKClicked", true)]


    //PopOver

    [MethodDef("PopOverClearComponent", MethodType_Enum.Converted, MethodVisibilityType_Enum.BaseEvent, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Converted, MethodVisibilityType_Enum.BaseEvent, "PopOver_UC.ActivateComponent", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]

    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]

    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]

    [VariableDef("InCollection", VariableVisibilityType_Enum.Link, "InCollection", true)]
    //Activity Log Variables
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]


    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Link, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Link, "ActivityList", true)]

    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Link, "MultiRowCurrentIndex", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Link, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]

    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]

    //User Methods
    [MethodDef("RefreshPage", MethodType_Enum.InUDP, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.InUDP, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.InUDP, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]

    //System Methods
    [MethodDef("Start", MethodType_Enum.Converted, MethodVisibilityType_Enum.BaseEvent, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Converted, MethodVisibilityType_Enum.BaseEvent, "Refresh", false)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
    IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
    INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, PopOver.IPopOverGenerator, IDynamicVariablesGenerator,
    IForm
    {

        // Emits, for each grid, a call that tries to load a stored rows-per-page value, then a
        // guarded fallback to the default page size. For some grid types it also emits an
        // assignment that applies the value to the grid. NoInlining keeps the method out of JIT
        // inlining, so it shows as its own frame in stack traces.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            // Each grid gets its own self-contained Call / If / EndIf block, plus an optional Rows
            // line, in the order SelectGrids returns the grids.
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                // For a grid named G with variables RPP and Loaded this writes
                // SELDAZOLoadRowsPerPage.Call(&PgmName, !"G", &RPP, &Loaded). The grid name is
                // passed as a quoted literal, while the other two arguments are variable
                // references.
                sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + baseGridNode.Grid + "\", &" + baseGridNode.RowsPerPage + ", &" + baseGridNode.RowsPerPageLoaded + ")");
                sb.AppendLine("If not &" + baseGridNode.RowsPerPageLoaded);
                // firstCond stays true unless the grid has a RowsPerPage variable and is a
                // WithBaseTable or SDTGrid grid. Its false state decides whether the .Rows
                // assignment is emitted after the EndIf.
                bool firstCond = true;
                if (!string.IsNullOrEmpty(baseGridNode.RowsPerPage))
                {
                    // Other grid types leave firstCond true even when they have a RowsPerPage
                    // variable, so no .Rows line is written for them.
                    if (baseGridNode.Type == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        // In the emitted script, .Rows is assigned from the variable after the
                        // If below closes, once the loaded or default value is in place.
                        firstCond = false;
                    }
                    else if (baseGridNode.Type == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        // SDT grids get the same treatment as base-table grids: the variable is
                        // applied to the grid after the If block.
                        firstCond = false;
                    }
                }
                // Both branches write the same line, so a grid with a RowsPerPage variable always
                // falls back to GetDefaultPageSize() when nothing was loaded. For example, with
                // RPP and a default of 10 the line is &RPP = 10.
                if (!string.IsNullOrEmpty(baseGridNode.RowsPerPage))
                {
                    if (firstCond)
                        sb.AppendLine(String.Format("&{0} = {1}", baseGridNode.RowsPerPage, baseGridNode.GetDefaultPageSize()));
                    else
                        sb.AppendLine(String.Format("&{0} = {1}", baseGridNode.RowsPerPage, baseGridNode.GetDefaultPageSize()));
                }
                else
                {
                    // With no RowsPerPage variable, the default goes into GridSettingsRowsPerPage
                    // instead. This happens only if a RowsPerPageLoaded name exists; otherwise the
                    // If block is emitted with an empty body.
                    if (!string.IsNullOrEmpty(baseGridNode.RowsPerPageLoaded))
                        sb.AppendLine(String.Format("&{0} = {1}", baseGridNode.GridSettingsRowsPerPage, baseGridNode.GetDefaultPageSize()));
                }
                // The EndIf is written unconditionally, so every emitted If above is closed even
                // when its body is empty.
                sb.AppendLine("EndIf");
                // Because this line comes after EndIf, it runs whether the value was loaded or
                // defaulted. For grid G with variable RPP it reads G.Rows = &RPP.
                if (!firstCond)
                    sb.AppendLine(baseGridNode.Grid + ".Rows = &" + baseGridNode.RowsPerPage);
            }
        }

        // Emits start code for every line separator in the form by delegating each node to the
        // per-node overload, which does the actual writing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            // The code is emitted unless the knowledge base is a transfer one; a transfer
            // knowledge base still gets it when the generator is WebPanel.
            if (!Manager.Environment.KB.IsTransfer() || WebFormGenerator == WebFormGenerators_Enum.WebPanel)
            {
                // The foreach casts each selected element to LineSeparatorNode, so an element of
                // another type would throw InvalidCastException here.
                foreach (LineSeparatorNode lineSeparator in SelectElements("//LineSeparator"))
                {
                    AppendLineSeparatorUserControlStartCode(lineSeparator, sb);
                }
            }
        }

        // Appends a Do call to each qualifying attributes node's user SDT load routine, using the
        // refresh builder passed in.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            foreach (AttributesNode attributesNode in SelectElements(@".//Attributes"))
            {
                // Only attributes nodes whose immediate parent is an SDPanelNode qualify. One
                // nested deeper inside a panel, under some other node, is skipped.
                if (attributesNode.ParentNode != null && attributesNode.ParentNode is SDPanelNode)
                {
                    // Nodes without an SDTVariableInit value get no load call, even inside an SD
                    // panel.
                    if (!string.IsNullOrEmpty(attributesNode.SDTVariableInit))
                    {
                        sbRefresh.AppendLine("Do " + attributesNode.UserSDTLoad);
                    }
                }
            }
        }

        // Writes the refresh sequence for a single grid backed by an SDT: load the data, refresh,
        // optionally update filter and paging controls, then toggle a no-results table.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            // The load call is emitted before Refresh and before the Count test below, so at run
            // time those lines see the collection after the load subroutine has run.
            sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad);
            sbRefresh.AppendLine("Do " + baseGridNode.Refresh);
            // Filter-summary and paging updates are written only when the grid keeps grid state
            // and its type is SDTGrid. Other grid types with grid state get neither line.
            if (baseGridNode.AddGridState)
            {
                if (baseGridNode.Type == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.UpdateFilterSummary);
                    sbRefresh.AppendLine("Do " + baseGridNode.UpdatePagingControls);
                }
            }
            if (baseGridNode.ReturnNoResultsFoundMessage)
            {
                // The no-results table shows only on the first page of an empty collection. With
                // CurrentPage 1 and Count 0 it becomes visible; on page 2 with Count 0 it stays
                // hidden, as it does on page 1 with Count 5.
                sbRefresh.AppendLine("If &" + baseGridNode.CurrentPage + " = 1 and &" + baseGridNode.SDTVariable + ".Count = 0");
                sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = True");
                sbRefresh.AppendLine("Else");
                sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = False");
                sbRefresh.AppendLine("EndIf");
            }
        }
    }
}

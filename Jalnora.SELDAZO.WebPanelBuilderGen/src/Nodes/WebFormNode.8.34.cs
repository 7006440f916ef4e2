/*
 * Builds the text of generated target-language routines for a web form and appends it to
 * StringBuilder buffers supplied by the caller. Each helper walks the form's node tree through
 * SelectGrids or SelectElements and writes statements for every child node that qualifies. The
 * helpers cover rows-per-page setup for paged grids, line separator start code, refresh-time SDT
 * load calls, and wizard start code. The class attributes declare the variables, methods and
 * controls the generated form depends on, and two interface methods return fixed answers.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using LanviRa.Resources;
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;


    // Each VariableDef, MethodDef and ControlDef gives a logical name, a visibility or kind, the
    // generated name and a boolean flag. Names containing {InternalName} become a separate copy
    // per node instance. The last two VariableDef entries use the one-argument form.
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "LineSeparatorUserControl", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [ControlDef("PopOverSection", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "Section_CondConf_Dialog_Inner", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.CompleteLayout, ControlVisibilityType_Enum.Main, "TableConditionalConfirm", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
                    INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // For each paged grid whose rows per page the user may choose, emits code that loads a
        // saved rows-per-page value and falls back to the design value when none was loaded. It
        // then copies the value into the grid settings variable and, for some grid types, applies
        // it to the grid's Rows property.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            foreach (BaseGridNode grid in SelectGrids())
            {
                // Both conditions must hold. A grid without paging, or with a fixed page size,
                // gets no code here.
                if (!grid.HasPaging || !grid.CanChooseRowsPerPages)
                    continue;

                // The call receives the program name and the grid's control name as a quoted
                // literal, then two variables passed by reference. Those variables receive the
                // loaded value and a loaded flag that the next line tests.
                sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + grid.MainProperty("Grid") + "\", &" + grid.Get("RowsPerPage") + ", &" + grid.Get("RowsPerPageLoaded") + ")");
                sb.AppendLine("If not &" + grid.Get("RowsPerPageLoaded"));
                // The fallback writes the design-time RowsPerPage as a literal. With RowsPerPage
                // 10, this emits "&<var> = 10", where <var> is whatever grid.Get("RowsPerPage")
                // returns.
                sb.AppendLine(string.Format("&{0} = {1}", grid.Get("RowsPerPage"), grid.RowsPerPage));
                sb.AppendLine("EndIf");
                // Runs after the If block, so the settings variable gets either the loaded value
                // or the fallback.
                sb.AppendLine("&" + grid.Get("GridSettingsRowsPerPage") + " = &" + grid.Get("RowsPerPage"));

                // Only base-table grids and SDT grids get the Rows assignment. Other grid types
                // keep the value only in the variables.
                if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable || grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    sb.AppendLine(grid.MainProperty("Grid") + ".Rows = &" + grid.Get("RowsPerPage"));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            // Start code is emitted only for the Html generator. The "//" path selects
            // LineSeparator elements anywhere in the document, and the typed foreach throws
            // InvalidCastException if a selected element is not a LineSeparatorNode.
            if (WebFormGenerator == WebFormGenerators_Enum.Html) foreach (LineSeparatorNode lineSeparator in SelectElements("//LineSeparator"))
                    AddLineSeparatorNodeStartCodes(lineSeparator, sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            // The ".//" path limits the search to descendants of this node. An Attributes node
            // qualifies only when it has a Source and its SDT load type is user-defined, and each
            // match adds "Do <UserSDTLoad method>" on a new CRLF-prefixed line.
            foreach (AttributesNode attributes in SelectElements(".//Attributes"))
                if (attributes.Source != null && attributes.SDTLoadType.IsUserDefined)
                    sbRefresh.AppendFormat("\r\nDo {0}", attributes.GetMethodName("UserSDTLoad"));
        }

        // Emits refresh code for one SDT grid that has no custom data provider.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            // Other grid types and custom-provider grids return before anything is appended, not
            // even the blank line.
            if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
                return;
            if (baseGridNode.HasCustomDataProvider)
                return;

            sbRefresh.AppendLine();

            // The statements follow a fixed order: output SDT variable updates, filter summary,
            // then the load call. After that come the rows-per-page selector, paging refresh,
            // empty-result handling and paging controls, so the later steps act on what the load
            // produced.
            if (baseGridNode.HasOutputSDT)
                UpdateSDTVariablesRoutines(baseGridNode, sbRefresh);

            if (baseGridNode.HasFilters)
                sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdateFilterSummary"));

            sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));

            // Inner grids are excluded from the selector refresh even when they allow choosing
            // rows per page.
            if (baseGridNode.CanChooseRowsPerPages && !baseGridNode.IsInnerGrid)
                RefreshRowsPerPagesSelectorRoutine(baseGridNode, sbRefresh);

            // Grid paging refresh code is emitted only when some attribute uses a custom format,
            // preceded by a blank line.
            if (baseGridNode.HasAttributesWithCustomFormat)
            {
                sbRefresh.AppendLine();
                RefreshGridPaging(baseGridNode, sbRefresh);
            }

            if (baseGridNode.HandleEmpty)
            {
                // The no-results table shows only on the first page with an empty SDT. With
                // CurrentPage 1 and Count 0 it becomes visible; with CurrentPage 2 and Count 0 it
                // is hidden.
                sbRefresh.AppendLine("If &" + baseGridNode.Get("CurrentPage") + " = 1 and &" + baseGridNode.Get("SDTVariable") + ".Count = 0");
                sbRefresh.AppendLine(baseGridNode.MainProperty("NoResultsFoundTableName") + ".Visible = True");
                sbRefresh.AppendLine("Else");
                sbRefresh.AppendLine(baseGridNode.MainProperty("NoResultsFoundTableName") + ".Visible = False");
                sbRefresh.AppendLine("EndIf");
            }

            // When RowsPerPage is 0 or negative, no paging controls update is emitted.
            if (baseGridNode.RowsPerPage > 0)
                sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdatePagingControls"));
        }

        // Returns null whatever method definition is passed; the argument is not read.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method definition; the argument is not read.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Emits wizard start code only when a wizard main node is found, and only for that single
        // node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            WizardMainNode wmNode = GetWizardMainNode();
            if (wmNode != null)
            {
                // The node lookup runs once and the result is passed to the code writer, so the
                // tree is not searched again.
                WizardMainNodeCodeStart(wmNode, sb);
            }
        }

        // Counts every WizardMain element in the document. Start code uses only the first, so with
        // a count of 2 the second gets none.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetWizardNodesQuantity()
        {
            return SelectElements("//WizardMain").Count();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal WizardMainNode GetWizardMainNode()
        {
            // The "as" cast yields null when no WizardMain element exists or the first one is not
            // a WizardMainNode. AppendWizardMainStartCode then writes nothing.
            return SelectFirstElement("//WizardMain") as WizardMainNode;
        }
    }
}

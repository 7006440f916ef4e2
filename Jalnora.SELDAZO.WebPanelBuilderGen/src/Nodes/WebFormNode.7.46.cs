/*
 * Writes generated event source text for a web form node into caller-supplied StringBuilder
 * instances; each helper only appends and leaves both the ordering and the ownership of the
 * builder to its caller. The node tree is read through SelectElements and SelectGrids, and
 * generated identifiers come from Variable, Control and Method, so the emitted text stays
 * consistent with the controls, methods and variables declared on the class. One helper filters a
 * method's code through BasicParser. Another copies event code inherited from layout content
 * nodes. The rest write Start-event initialization for grids, rows per page and line separators,
 * and Do calls used on refresh.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Architecture.Common.Objects;
using Artech.Core.UI;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.WinForms;
using LanviRa.UI.WindowsForms;
using LanviRa.Resources;
using UDMGeneration = Jalnora.SELDAZO.Common.UDMGeneration;
using SELDAZOGeneratorHelper = Jalnora.SELDAZO.ObjectDesigner.Generator.SELDAZOGeneratorHelper;
using SELDAZOGeneratorHelperRules = Jalnora.SELDAZO.WebPanelBuilderGen.Rules.SELDAZOGeneratorHelperRules;
using SELDAZOGeneratorHelperCode = Jalnora.SELDAZO.ObjectDesigner.Generator.SELDAZOGeneratorHelperCode;
using Jalnora.SELDAZO.WebPanelBuilderGen.DesignSystems;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list declares the controls, methods and variables that Variable, Control and
    // Method look up by their first argument. Several generated names embed {InternalName}, while
    // the rest are fixed strings.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Ctrl, MethodVisibilityType_Enum.Test, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Ctrl, MethodVisibilityType_Enum.Test, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Web, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Web, "'U_RefreshPage'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Ctrl, MethodVisibilityType_Enum.Test, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Web, "'U_WizardConfirm'", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.NotIncludes, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.NotIncludes, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NotIncludes, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotIncludes, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotIncludes, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NotIncludes, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NotIncludes, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotIncludes, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotIncludes, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotIncludes, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotIncludes, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotIncludes, "ServerDateVariable", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NotIncludes, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NotIncludes, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotIncludes, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotIncludes, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NotIncludes, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Ctrl, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Web, "'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotIncludes, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.Ctrl, MethodVisibilityType_Enum.Private, "Start", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NotIncludes, "AttributeName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NotIncludes, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotIncludes, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotIncludes, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NotIncludes, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotIncludes, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NotIncludes, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotIncludes, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotIncludes, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NotIncludes, "FoundColumn", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        // Returns nothing and only appends: the parser works on a copy built from
        // currentMethod.ToString(), and its result is added to sb only when it is non-empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            BasicParser parser = new BasicParser(currentMethod.ToString());
            string inlinedCode = null;

            // Each Comment call passes a region start marker together with the shared "//-" end
            // marker. All of these markers follow the "//+ … / //- …" convention that
            // AppendDynamicLayoutStandardCode also writes.
            parser.Comment(new string[] { "//+ If.Grid" }, new string[] { "//-" });

            parser.Comment(new string[] { "//+ If.Filters" }, new string[] { "//-" });

            parser.Comment(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });

            parser.Comment(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });

            parser.Comment(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });

            // The action region markers come from the current layout object, and Trim removes
            // surrounding whitespace so that they match the markers as written.
            foreach (string region in this.GetLayoutObject().AvailableActionsRegions)
            {
                parser.Comment(new string[] { region.Trim() }, new string[] { "//-" });
            }

            // The processed text is read back only after every Comment call has been applied, so
            // all regions are handled before anything reaches sb.
            inlinedCode = parser.ToString();

            if (!String.IsNullOrEmpty(inlinedCode))
            {
                sb.AppendLineSafe(inlinedCode);
            }
        }

        // Walks every LayoutContent node under this node and copies its code for eventId into sb.
        // Nodes that return null or empty code add nothing, not even the blank line.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            foreach (LayoutContentNode layoutContent in base.SelectElements(".//LayoutContent"))
            {
                string inheritedCode = layoutContent.GetEventCode(eventId);
                if (!String.IsNullOrEmpty(inheritedCode))
                {
                    // The blank line separates each inherited block from whatever sb already
                    // holds.
                    sb.AppendLine();
                    // Both the start line and the end line carry the layout's InternalName, so a
                    // block with two layouts yields two labelled sections, e.g. "//+ … MainLayout
                    // start" through "//- … MainLayout end".
                    sb.AppendLineSafe(String.Format("//+ Code inherited form layout {0} start", layoutContent.NameWithContext.InternalName));
                    sb.AppendLineSafe(inheritedCode);
                    sb.AppendLineSafe(String.Format("//- Code inherited form layout {0} end", layoutContent.NameWithContext.InternalName));
                }
            }
        }

        // Initialization code for the Start event, covering every grid returned by SelectGrids.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            // The server date and server date-time variables are assigned before any grid
            // initialization, so the grid code emitted after them can already read these values.
            if (IncludesSemanticDateRangeFilter())
            {
                sb.AppendLineSafe("&" + Variable("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
                sb.AppendLineSafe("&" + Variable("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
            }

            foreach (var grid in SelectGrids())
            {
                AppendGridInitialization(grid, sb);
            }
        }

        // Emits code that loads each grid's rows-per-page setting. A grid is skipped, with no
        // output at all, unless it is both paginated and allows rows-per-page selection.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            foreach (BaseGridNode grid in this.SelectGrids())
            {
                if (!grid.IsPaginated)
                {
                    continue;
                }

                if (!grid.AllowRowsPerPageSelection)
                {
                    continue;
                }

                // This produces a call like SELDAZOLoadRowsPerPage.Call(&PgmName, !"<grid
                // control>", &<rows var>, &<loaded var>). The loaded flag tells the generated code
                // whether a stored value was found.
                sb.AppendLineSafe(String.Join("", "SELDAZOLoadRowsPerPage.Call(&PgmName, !\"", grid.Control("Grid"), "\", &", grid.Variable("RowsPerPage"), ", &", grid.Variable("RowsPerPageLoaded"), ")"));

                // When no stored value was loaded, the generated If falls back to
                // RowsPerPageValueToUse. For example, if that returns 10, the result is "If not
                // &<loaded>", "&<rows> = 10", "EndIf".
                sb.AppendLineSafe("If not &" + grid.Variable("RowsPerPageLoaded"));

                    sb.AppendLineSafe(String.Format("&{0} = {1}", grid.Variable("RowsPerPage"), grid.RowsPerPageValueToUse()));

                sb.AppendLineSafe("EndIf");

                // This copy comes after the fallback, so GridSettingsRowsPerPage ends up holding
                // either the stored value or the default value, never an unset value.
                sb.AppendLineSafe("&" + grid.Variable("GridSettingsRowsPerPage") + " = &" + grid.Variable("RowsPerPage"));

                // Only grids of type WithBaseTable or SDTGrid get their Grid control's Rows
                // property assigned. For other grid types the variables are set, but no Rows line
                // is written.
                if (grid.GridTypeValue == BaseGridNode.GridType_Enum.WithBaseTable || grid.GridTypeValue == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    sb.AppendLineSafe(grid.Control("Grid") + ".Rows = &" + grid.Variable("RowsPerPage"));
                }
            }
        }

        // Writes the Start-event code for line separator user controls. The early return means no
        // list initialization is emitted when the control is not needed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            if (!ShouldGenerateLineSeparatorUserControl())
                return;

            // The list variable is reset with new() before any per-separator code is written, so
            // the code for each separator follows an empty list.
            sb.AppendLineSafe(String.Format("&{0} = new()", Variable("LineSeparatorControlsList")));

            // The path here is "//LineSeparator", not the ".//" form used for LayoutContent and
            // Attributes. Each matching node is handed to
            // AppendLineSeparatorUserControlVariableAndSave in the order they are returned.
            foreach (LineSeparatorNode lineSeparatorNode in base.SelectElements("//LineSeparator"))
            {
                AppendLineSeparatorUserControlVariableAndSave(lineSeparatorNode, sb);
            }
        }

        // Adds one Do call per Attributes node that has a base transaction but no LoadCode of its
        // own, so that node's UserSDTLoad routine is called during refresh.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            foreach (AttributesNode node in base.SelectElements(".//Attributes"))
            {
                // Nodes that have LoadCode are skipped, and so are nodes whose BaseTransaction is
                // null, so only nodes with a base transaction and no custom load code get the
                // generated call.
                if (node.BaseTransaction != null && String.IsNullOrEmpty(node.LoadCode))
                {
                    // The line break is written before the Do, not after it. Two qualifying nodes
                    // yield "\r\nDo A\r\nDo B", so the last call is not terminated by a newline.
                    sbRefresh.AppendFormat("\r\nDo {0}", node.Method("UserSDTLoad"));
                }
            }
        }
    }
}

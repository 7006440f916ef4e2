/*
 * Generates the target-language code for a designer grid node: the lines that set up order-by
 * state when the grid starts, and the handler bodies for the methods declared in the class
 * attributes. Code for grid start and for the order-by click is appended to a caller's
 * StringBuilder, with output shaped by the designer settings from DesignPart and by the node's
 * OrdersNode and GridColumnsNode children. The handler generators are tied to their declared
 * method names through BaseDesignerNodeMethodImplementer. A null return from a generator means
 * that handler gets no body.
 */
using Jalnora.Common.CSharp;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Interop;
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Common.Framework.Selection;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Controls;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridGenerator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragments;
using LanviRa.DataModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the variables, controls and handlers the grid owns, each with a name
    // template in which {InternalName} is the placeholder; the MethodDef names ExportEvent,
    // ExportToCsvEvent, ImportFromCsv, ColumnOrderChanged and OrderByUCClick are the ones whose
    // bodies are built by the implementer methods in this class.
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.None, "SelectedOrderBy_{InternalName}", true)]
    [ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.FunctionalControl, ControlVisibilityType_Enum.EventHandlersAssignments, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDefAttribute("ExportToCsvControl", ControlType_Enum.FunctionalControl, ControlVisibilityType_Enum.EventHandlersAssignments, "ExportToCsv_{InternalName}", false)]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.FunctionalControl, ControlVisibilityType_Enum.EventHandlersAssignments, "ColumnFilterSections_{InternalName}", false)]
    [ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.FunctionalControl, ControlVisibilityType_Enum.EventHandlersAssignments, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.FunctionalControl, ControlVisibilityType_Enum.EventHandlersAssignments, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.None, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.None, "GridOrders_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.FunctionalControl, ControlVisibilityType_Enum.EventHandlersAssignments, "Export_{InternalName}", false)]

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,  InternalNameDescription = "Name", CaptionProperties = nameof(InternalName), ManagesChildrenSet = true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.None, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.None, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.None, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.None, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.None, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.None, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.None, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.None, "GridMetadataActionGroup_{InternalName}", true)]
    [MethodDef("ExportEvent",MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandlersAssignments,"'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandlersAssignments, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandlersAssignments, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandlersAssignments, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.FunctionalControl, ControlVisibilityType_Enum.EventHandlersAssignments, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Doable, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandlersAssignments, "'ImportFromCsv_{InternalName}'", true)]


    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Routine, MethodVisibilityType_Enum.EventHandlersAssignments, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Routine, MethodVisibilityType_Enum.Section, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandlersAssignments, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Routine, MethodVisibilityType_Enum.EventHandlersAssignments, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandlersAssignments, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Routine, MethodVisibilityType_Enum.EventHandlersAssignments, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.FunctionalControl, ControlVisibilityType_Enum.EventHandlersAssignments, "ExtendedGridUC_{InternalName}", false)]

    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
		// All four conditions must hold: the root is a WebFormNode, UseExtendedGrid is on, the
		// grid is an SDTGrid, and an OrdersNode child exists with at least one order naming a grid
		// attribute or grid variable.
		public bool ShouldGenerateOrderByUserControl()
		{
            var settings = DesignPart.GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode orders = GetChildByType<OrdersNode>();
            // For example, a single order on a name that is neither in GridAttributes nor in
            // GridVariables fails the Any test, so the method returns false even with the extended
            // grid enabled.
            if (this.RootNode is WebFormNode && (settings.UseExtendedGrid && this.GridType == BaseGridNode.GridType_Enum.SDTGrid && (orders != null && orders.GecyviLorptions().Any(o => this.GridAttributes.Any(att => o.AttributeOrVariableName == att.Name) || this.GridVariables.Any(v => o.AttributeOrVariableName == v.Name)))))
                return true;

            return false;
        }

        // The base start code is written first, so the order-by setup lines always follow it in
        // the generated event.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            AppendOrderByUCInitializationCode(sb);
        }

        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            // GridOrders is recreated before any Add, so each run of the start event rebuilds the
            // collection instead of adding to the previous one.
            AppendString(sb, "&" + this.GetInternalName("GridOrders") + " = new()");

            // The control name is wired only for WebPanel packages, and only when the order-by
            // user control will be generated at all.
            if(this.RootNode.PackageGenerator == WebFormGenerators_Enum.WebPanel)
            {
                if (ShouldGenerateOrderByUserControl())
                    AppendString(sb, this.GetInternalName("OrderByUC") + ".GridControlName = " + this.GetInternalName("Grid") + ".InternalName");
            }   

            // The counter advances for every child of GridColumnsNode, including nodes that are
            // neither attributes nor variables, so GridColumnIndex is the child's position among
            // all columns, not among ordered ones.
            int gridColumnIndex = 0;
            foreach (BaseDesignerNode node in this.GetChildByType<GridColumnsNode>())
            {
                if (node is AttributeNode att)
                {
                    // A grid with no OrdersNode yields no order entries.
                    int index = this.GetChildByType<OrdersNode>()?.GecyviLorptions().FindIndex(or => or.AttributeOrVariableName == att.Name) ?? -1;
                    // A result other than -1 means the OrdersNode was found, which is why the
                    // lookups below call it without the null-conditional operator.
                    if (index != -1)
                    {
                        AppendString(sb, "&" + this.GetInternalName("GridOrder") +" = new()");
                        AppendString(sb, "&" + this.GetInternalName("GridOrder") + ".GridColumnIndex = " + gridColumnIndex);

                        // Both indexes are positions in the whole orders list, and FindIndex
                        // returns the first match. Example: orders [A asc, B desc, A desc] and
                        // column A at position 2 give GridColumnIndex = 2, AscendingOrder = 0,
                        // DescendingOrder = 2.
                        int ascOrderIndex = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeOrVariableName == att.Name && or.Ascending == true);
                        int descOrderIndex = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeOrVariableName == att.Name && or.Ascending == false);

                        // When a column is ordered in one direction only, the other property is
                        // left unset in the generated code.
                        if (ascOrderIndex != -1)
                            AppendString(sb, "&{0}.AscendingOrder = {1}", this.GetInternalName("GridOrder"), ascOrderIndex);
                        if (descOrderIndex != -1)
                            AppendString(sb, "&{0}.DescendingOrder = {1}", this.GetInternalName("GridOrder"), descOrderIndex);

                        // The same GridOrder variable is reassigned with new() for each ordered
                        // column before it is added, so each added entry is built fresh.
                        AppendString(sb, "&" + this.GetInternalName("GridOrders") + ".Add(&" + this.GetInternalName("GridOrder") + ")");
                    }
                }

                // Tambien la descripcion, si no fue incluida en la columna correspondiente de la grilla.
                if (node is VariableNode vn)
                {
                    // Variable columns get an order entry the same way attribute columns do.
                    int index = this.GetChildByType<OrdersNode>()?.GecyviLorptions().FindIndex(or => or.AttributeOrVariableName == vn.Name) ?? -1;
                    // The same steps as the attribute branch, with the match made on the
                    // variable's name.
                    if (index != -1)
                    {
                        AppendString(sb, "&" + this.GetInternalName("GridOrder") + " = new()");
                        AppendString(sb, "&" + this.GetInternalName("GridOrder") + ".GridColumnIndex = " + gridColumnIndex);

                        int ascOrderIndex = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeOrVariableName == vn.Name && or.Ascending == true);
                        int descOrderIndex = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeOrVariableName == vn.Name && or.Ascending == false);

                        if (ascOrderIndex != -1)
                            AppendString(sb, "&{0}.AscendingOrder = {1}", this.GetInternalName("GridOrder"), ascOrderIndex);
                        if (descOrderIndex != -1)
                            AppendString(sb, "&{0}.DescendingOrder = {1}", this.GetInternalName("GridOrder"), descOrderIndex);

                        AppendString(sb, "&" + this.GetInternalName("GridOrders") + ".Add(&" + this.GetInternalName("GridOrder") + ")");

                    }
                }
                // Incremented outside both type checks, so skipped or non-ordered columns still
                // take up an index.
                ++gridColumnIndex;
            }
        }
        #region Events code to be generated

        // Builds the Excel2007 export handler body from the generator registered for that report
        // type.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            return GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes.Excel2007);
        }

        // Builds the CSV export handler body from the generator registered for CSV.
        [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
        public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes.CSV);
        }

        // Builds the CSV import handler body from the generator registered for FromCSV.
        [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
        public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes.FromCSV);
        }

        // Looks up the generator for the report type in ExportGenerators and casts it to
        // ImportExportGenerator; its process fragment is cast to string and becomes the handler
        // body.
        private string GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes exportAction)
        {
            ImportExportGenerator highLevelGenerator = (ImportExportGenerator)ExportGenerators[exportAction];
            // A null entry makes the handler body null, so no code is emitted for it.
            if (highLevelGenerator != null)
                return (string)highLevelGenerator.GetProcessCodeFragment();
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            StringBuilder sb;
            // With runtime column reordering set to DoNotAllow the ColumnOrderChanged handler gets
            // no body; any other effective value gets the code from AppendOnColumnOrderChanged.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.DoNotAllow)
                return null;

            sb = new StringBuilder();
            AppendOnColumnOrderChanged(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Order by part click, all actions the button should do o the ones that
        /// should be done before executeing the event
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {

            StringBuilder sb;
            GridType_Enum gridType;
            sb = new StringBuilder();

            // The first matching branch decides the paging step. An SDT grid moves to the first
            // page only when ChangePagerConditions contains GoToFirstPage. Data-provider grids and
            // grids with or without a base table reset CurrentPage to 1.
            gridType = GridType;
            if (gridType == GridType_Enum.SDTGrid)
            {
                var settings = DesignPart.GetSettingsProperties<WebPanelDesignerSettings>();

                if (settings.ChangePagerConditions.Contains("GoToFirstPage"))
                    AppendString(sb, this.GetInternalName("Grid") + ".FirstPage()");
            }
            else if (gridType == GridType_Enum.DataProviderGrid ||
                (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.WithoutBaseTable
                || (gridType != GridType_Enum.WithBaseTable && ShouldGenerateOrderByUI() && this is FilterableGridNode)))
            {
                // Resetting CurrentPage to 1 comes before the OrderedBy copy below, so the new
                // ordering is applied starting from the first page.
                AppendString(sb, "&" + this.GetInternalName("CurrentPage") + " = 1");
            } 
            else if (gridType != GridType_Enum.SDTGrid && ShouldGenerateOrderByUserControl())
            {
                AppendString(sb, this.GetInternalName("Grid") + ".Refresh()");
            }

            // Every grid type gets this line, so the GridSettingsOrderedBy variable holds the
            // order the user just chose.
            AppendString(sb, "&" + this.GetInternalName("GridSettingsOrderedBy") + " = &" + this.GetInternalName("OrderedBy"));

            // Both branches emit the same Refresh call, so an SDT grid's handler always ends with
            // Grid.Refresh(), after any FirstPage call and after the OrderedBy copy.
            if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                var settings = DesignPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (settings.ChangePagerConditions.Contains("GoToFirstPage"))
                    AppendString(sb, this.GetInternalName("Grid") + ".Refresh()");
                else
                    AppendString(sb, this.GetInternalName("Grid") + ".Refresh()");
                
            }

            // For an SDT grid with GoToFirstPage set, the result has three lines in this order:
            // FirstPage, the OrderedBy assignment, and Refresh.
            return sb.ToString();
        }
        #endregion
    }
}

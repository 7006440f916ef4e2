/*
 * Builds generated source text for a grid's event handlers and for its order-by control setup. The
 * export, CSV export and CSV import handlers each pass a report type to GenerateReportEvent, which
 * looks up a generator in ExportGenerators and returns its method text.
 * AppendOrderByUCInitializationCode writes lines that link the order-by control to the grid and
 * fill a GridOrders collection, matching each grid column against the OrdersNode options.
 * GenerateHeaderOrderByUCClickHandlerEvent writes the handler that stores the chosen order and
 * then refreshes or pages the grid, depending on the grid type and the designer settings.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute declares a generated method, variable or control with a name template
    // containing {InternalName}. The first argument of a MethodDef is the key that a
    // BaseDesignerNodeMethodImplementer attribute below refers to; for example, "ExportEvent"
    // pairs with GenerateExportEvent.
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OnLineActivate({InternalName})'", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        #region Parameter method

        // Supplies the body of the "ExportEvent" method using the PDF report generator, or null
        // when GenerateReportEvent finds none.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
        {
            return GenerateReportEvent(ReportTypes.PDF);
        }

        // Supplies the body of the "ExportToCsvEvent" method through the CSV generator, following
        // the same path as the PDF export.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.CSV);
        }

        // Supplies the body of the "ImportFromCsv" method; the import is also served by
        // GenerateReportEvent, with ReportTypes.ImportCsv as the key.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.ImportCsv);
        }

        // Shared by the three report events: the report type selects the generator, and the result
        // of GenerateMethods is returned as text.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GenerateReportEvent(ReportTypes exportAction)
        {
            // The entry is cast to CollectionProcessingGenerator, so every value stored in
            // ExportGenerators must be of that type or null.
            CollectionProcessingGenerator exportGenerator = (CollectionProcessingGenerator)ExportGenerators[exportAction];

            // A null entry makes the method return null instead of method text.
            if (exportGenerator != null)
                return (string)exportGenerator.GenerateMethods();

            return null;
        }
        
        // Appends nothing unless ShouldGenerateOrderByUserControl is true. Otherwise it writes one
        // GridOrder entry for each sortable column, in the order of the GridColumnsNode children.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine(EI("OrderByUC") + ".GridControlName = " + EI("Grid") + ".InternalName");
                // The collection is created fresh before the loop, so each entry added below
                // belongs to this grid's own GridOrders list.
                sb.AppendLine("&" + GetVariableInternalName("GridOrders") + " = new()");
                // Counts only columns that pass the check below. With columns A (sortable), B (no
                // matching option) and C (sortable), A gets GridColumnIndex 1 and C gets 2.
                int order = 0;
                foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().ChildNodes)
                {
                    int ascOrder = -1;
                    int descOrder = -1;
                    if (node is AttributeNode)
                    {
                        AttributeNode attributeNode = node as AttributeNode;
                        // Attribute columns match an option by attribute name. An option with
                        // Order false gives the position written as AscendingOrder, and one with
                        // Order true gives DescendingOrder; FindIndex yields -1 when no option
                        // matches.
                        ascOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption o) => o.Order == false &&
                                (o.Argument is Artech.Genexus.Common.Objects.Attribute) &&
                                attributeNode.Attribute.Name.Equals((o.Argument as Artech.Genexus.Common.Objects.Attribute).Name));
                        descOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption o) => o.Order == true &&
                                (o.Argument is Artech.Genexus.Common.Objects.Attribute) &&
                                attributeNode.Attribute.Name.Equals((o.Argument as Artech.Genexus.Common.Objects.Attribute).Name));
                    }
                    else if (node is VariableNode)
                    {
                        VariableNode variableNode = node as VariableNode;
                        // Variable columns match when the option's argument is a VariableNode
                        // equal to this column's node.
                        ascOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption o) => o.Order == false &&
                                (o.Argument is VariableNode) && (o.Argument as VariableNode).Equals(variableNode));
                        descOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption o) => o.Order == true &&
                                (o.Argument is VariableNode) && (o.Argument as VariableNode).Equals(variableNode));
                    }
                    // Columns that are neither attribute nor variable nodes, and columns with no
                    // matching option, are skipped without advancing order, so the indices stay
                    // consecutive.
                    if (ascOrder == -1 && descOrder == -1)
                        continue;

                    order++;
                    // A new GridOrder is created before its fields are set, so each Add receives a
                    // separate object.
                    sb.AppendLine("&" + GetVariableInternalName("GridOrder") + " = new()");
                    // AscendingOrder and DescendingOrder are zero-based positions in
                    // GecyviLorptions(), or -1 when no such option exists. At least one of the two
                    // is not -1 here. Changing the order of the OrdersNode options changes these
                    // emitted numbers.
                    sb.AppendLine($"&{GetVariableInternalName("GridOrder")}.AscendingOrder = {ascOrder}");
                    sb.AppendLine($"&{GetVariableInternalName("GridOrder")}.DescendingOrder = {descOrder}");
                    // GridColumnIndex is 1-based and counts sortable columns only, so it can
                    // differ from the column's position among all children.
                    sb.AppendLine($"&{GetVariableInternalName("GridOrder")}.GridColumnIndex = {order}");
                    sb.AppendLine("&" + GetVariableInternalName("GridOrders") + ".Add(&" + GetVariableInternalName("GridOrder") + ")");
                }
            }
        }
        // Body of the OrderByChanged event of the order-by control. It returns null when that
        // control is not generated, matching AppendOrderByUCInitializationCode, which then writes
        // no setup either.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (ShouldGenerateOrderByUserControl())
            {
                StringBuilder sb = new StringBuilder();
                // Copies the user's choice from SelectedOrderBy into OrderedBy before the grid
                // reloads.
                sb.AppendLine("&" + GetVariableInternalName("OrderedBy") + " = &" + GetVariableInternalName("SelectedOrderBy"));
                // When grid settings and order-by UI are both generated, the chosen order is also
                // mirrored into GridSettingsOrderedBy.
                if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
                    sb.AppendLine("&" + GetVariableInternalName("GridSettingsOrderedBy") + " = &" + GetVariableInternalName("OrderedBy"));

                BaseGridNode.GridType_Enum gridType = GridType;
                WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                // Grid type zero, WithoutBaseTable and DataProviderGrid grids are reloaded with
                // Refresh. Under "GoToFirstPage", CurrentPage is first set to 1, so the reload
                // starts at page one.
                if (gridType == 0 || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
                {
                    // Any OrderChangeBehavior other than exactly "GoToFirstPage" keeps the current
                    // page.
                    if (settings.OrderChangeBehavior == "GoToFirstPage")
                        sb.AppendLine("&" + GetVariableInternalName("CurrentPage") + " = 1");
                    sb.AppendLine(EI("Grid") + ".Refresh()");
                }
                else if ((gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.SDTGrid) && settings.OrderChangeBehavior == "GoToFirstPage")
                {
                    sb.AppendLine(EI("Grid") + ".FirstPage()");
                }
                else
                {
                    sb.AppendLine(EI("Grid") + ".Refresh()");
                }
                // The handler text is returned as one string with a line break after each
                // statement, since every line is added with AppendLine.
                return sb.ToString();
            }
            else
                return null;
        }
        #endregion
    }
}

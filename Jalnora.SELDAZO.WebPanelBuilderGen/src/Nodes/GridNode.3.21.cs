/*
 * Generates the text of the grid node's start-event code and several event handlers for a web
 * panel designer. ShouldGenerateOrderByUserControl decides whether an order-by user control
 * applies. That one decision gates both the Angular start-event initialization, which fills an
 * ordering collection column by column, and the OrderByUCClick handler. The Excel export, CSV
 * export and CSV import events all go through GenerateReportEvent, which looks up a generator by
 * report type. A generator method that returns null instead of text leaves that event without
 * generated code.
 */
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.APIs;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.NodeTypes.Enumerations;
using Jalnora.SELDAZO.Common.NodeTypes.Interop;
using Jalnora.SELDAZO.Common.NodeTypes.Interop.Base;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Extensions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyEditors.GridSettings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef attribute pairs a key with a name template
    // containing {InternalName}. Keys such as GridOrders, GridOrder and SelectedOrderBy reappear
    // in the GetPropertyValue<string> calls below, and method keys such as ExportEvent reappear in
    // BaseDesignerNodeMethodImplementer.
    [ControlDef("SelectColumns", ControlType_Enum.Event, ControlVisibilityType_Enum.Publish, "SELDAZOSelectColumns{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Publish, "GridMetadataColumnGroup_{InternalName}")]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Publish, "SelectedColumnOrder_{InternalName}")]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Publish, "GridMetadataColumn_{InternalName}")]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Publish, "GridMetadataActionGroup_{InternalName}")]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Publish, "GridMetadata_{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Event, ControlVisibilityType_Enum.Publish, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Publish, "GridOrders_{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Event, ControlVisibilityType_Enum.Publish, "ImportFromCsvControl_{InternalName}")]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Publish, "GridOrder_{InternalName}")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Publish, "ExcelErr_{InternalName}")]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Publish, "FreezeColumnTitles_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Publish, "SelectedOrderBy_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Publish, "ExportToCsv_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Event, ControlVisibilityType_Enum.Publish, "ColumnFilterSections_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Publish, "Export_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Event, ControlVisibilityType_Enum.Publish, "ExtendedGridUC_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Event, ControlVisibilityType_Enum.Publish, "ExtendedGridUC_{InternalName}")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Publish, "'E_ApplyGridConfiguration({InternalName})'", Used = true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Publish, "'E_ApplyFreezeColumnTitles({InternalName})'", Used = true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", Used = true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Publish, "{InternalName}.OnLineActivate", Used = true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Publish, "'E_HideShowColumns({InternalName})'", Used = true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Publish, "ExtendedGridUC_{InternalName}.OrderByChanged", Used = true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Publish, "'Export_{InternalName}'", Used = true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Publish, "'ExportToCsv_{InternalName}'", Used = true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Publish, "'ImportFromCsv_{InternalName}'", Used = true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Publish, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", Used = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", Used = true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Publish, "'E_SelectColumns({InternalName})'", Used = true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Publish, "ExcelFileName_{InternalName}")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject,
        IVariablesDefinitionGenerator
    {
        // Returns true only when several conditions all hold: designer settings exist, an
        // OrdersNode child exists, UseUserControlGridPaging is on, the root is a WebFormNode, and
        // at least one order matches a grid column.
        public bool ShouldGenerateOrderByUserControl()
        {
            var formDesignerSettings = RootNode.GetSettingsProperties<WebPanelDesignerSettings>();
            if (formDesignerSettings != null)
            {
                OrdersNode orders = GetChildByType<OrdersNode>();
                if (orders != null && formDesignerSettings.UseUserControlGridPaging)
                {
                    // Even with paging enabled in settings, any root that is not a WebFormNode
                    // gets no order-by control.
                    if (RootNode as WebFormNode == null)
                        return false;

                    // An order matches by name. An order named "CustomerName" qualifies if a grid
                    // variable has Name "CustomerName" or a grid attribute has that
                    // FullyQualifiedName.
                    return orders.GecyviLorptions().Any(or => GridVariables.Any(a => a.Name == or.Name) || GridAttributes.Any(att => att.FullyQualifiedName == or.Name));
                }
            }
            return false;
        }
        // The base start code is appended first, so the order-by initialization lines follow it in
        // the generated event.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);

            AppendOrderByUCInitializationCode(sb);
        }

        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            // For any generator other than Angular, nothing is appended.
            if (RootNode.GetGenerator() != WebFormGenerators_Enum.Angular)
                return;

            if (ShouldGenerateOrderByUserControl())
            {
                // i numbers only the columns that have an ordering, starting at 1. With columns A
                // (ordered), B (unordered) and C (ordered), A gets GridColumnIndex 1 and C gets 2.
                int i = 0;

                // These lines bind the control to the grid by name and reset the GridOrders
                // collection, so entries from a previous start are not kept.
                sb.AppendLine(NameWithoutPrefix("OrderByUC") + ".GridControlName = " + NameWithoutPrefix("Grid") + ".InternalName");
                sb.AppendLine("&" + GetPropertyValue<string>("GridOrders") + " = new()");

                foreach (var col in base.GetChildByType<GridColumnsNode>().Children)
                {
                    // -1 is FindIndex's "not found" value, and it stays -1 for any column type not
                    // handled below.
                    int orderIndex = -1, dir = -1;
                    if (col is AttributeNode)
                    {
                        var att = col as AttributeNode;
                        // The OrdersNode is present here because ShouldGenerateOrderByUserControl
                        // only returns true when it exists. orderIndex is the position of the
                        // order whose ascending attribute is this column, and dir is the position
                        // of the order whose descending attribute is this column.
                        orderIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeName == att);
                        dir = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.DescendingAttributeName == att);
                    }
                    else if (col is VariableNode)
                    {
                        var var = col as VariableNode;
                        // Variables that are not metadata keep both indexes at -1 and are skipped.
                        if (var.IsMetadata)
                        {
                            orderIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.VariableName == var);
                            dir = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.DescendingMetadataVariable == var);
                        }
                    }

                    // A column is emitted if it appears on either side. The side it is missing
                    // from is written as -1, for example AscendingOrder = 2 with DescendingOrder =
                    // -1.
                    if (orderIndex != -1 || dir != -1)
                    {
                        i++;

                        // The single GridOrder variable is re-created for each column before its
                        // fields are set, and only then added to GridOrders.
                        sb.AppendLine("&" + GetPropertyValue<string>("GridOrder") + " = new()");
                        sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}",
                            GetPropertyValue<string>("GridOrder"), orderIndex));
                        sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}",
                            GetPropertyValue<string>("GridOrder"), dir));
                        sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetPropertyValue<string>("GridOrder"), i));
                        sb.AppendLine("&" + GetPropertyValue<string>("GridOrders") + ".Add(&" + GetPropertyValue<string>("GridOrder") + ")");
                    }
                }
            }
        }

        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            // The Excel, CSV export and CSV import handlers differ only in the ReportTypes key
            // passed on.
            return GenerateReportEvent(ReportTypes.Excel);
        }

        [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
        public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.CSV);
        }

        [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
        public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.ImportFromCSV);
        }

        // The "as" casts turn a generator of another type into null, and turn a non-string result
        // into null, instead of throwing. Import also goes through GenerateExportEvent.
        private string GenerateReportEvent(ReportTypes exportAction)
        {
            var generator = ExportGenerators[exportAction] as ImportExportGenerator;
            if (generator != null)
                return generator.GenerateExportEvent() as string;
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            StringBuilder sb = new StringBuilder();
            AppendGridEventSignature(sb);
            // When runtime column reordering is effectively False, the handler is generated with
            // only its signature. For any other value, null is returned and no handler text is
            // produced.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.False)
            {
                return sb.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            // Without the order-by user control there is no OrderByChanged source, so no handler
            // is generated.
            if (!ShouldGenerateOrderByUserControl())
                return null;

            StringBuilder sb = new StringBuilder();
            // The order chosen in the control becomes the grid's current OrderedBy.
            sb.AppendLine("&" + GetPropertyValue<string>("OrderedBy") + " = &" + GetPropertyValue<string>("SelectedOrderBy"));

            // When grid settings with an order-by UI are generated, the new order is also copied
            // into the settings variable.
            if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + GetPropertyValue<string>("GridSettingsOrderedBy") + " = &" + GetPropertyValue<string>("OrderedBy"));
            }

            var webFormSettings = RootNode.GetSettingsProperties<WebPanelDesignerSettings>();
            // These grid types are reloaded with Refresh. With the GoToFirstPage setting,
            // CurrentPage is reset to 1 first, so the new order starts on page one.
            if (GridType == GridType_Enum.ProcedureGrid || GridType == GridType_Enum.WithoutBaseTable || GridType == GridType_Enum.DataProviderGrid)
            {
                if (webFormSettings.OnOrderChangeAction == "GoToFirstPage")
                {
                    sb.AppendLine("&" + GetPropertyValue<string>("CurrentPage") + " = 1");
                }
                sb.AppendLine(NameWithoutPrefix("Grid") + ".Refresh()");
            }
            else if ((GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.SDTGrid)
                && webFormSettings.OnOrderChangeAction == "GoToFirstPage")
            {
                // Base-table and SDT grids use FirstPage to jump to page one under the new order,
                // without a separate CurrentPage assignment.
                sb.AppendLine(NameWithoutPrefix("Grid") + ".FirstPage()");
            }
            else
            {
                // All remaining cases, including base-table and SDT grids without GoToFirstPage,
                // just refresh.
                sb.AppendLine(NameWithoutPrefix("Grid") + ".Refresh()");
            }
            return sb.ToString();
        }
    }
}

/*
 * Generates source fragments for one grid in a web panel designer. The class attributes declare
 * the controls, variables, events and subroutines the grid contributes. Methods tagged with
 * BaseDesignerNodeMethodImplementer return the body text for the matching MethodDef, or null when
 * nothing applies. ShouldGenerateOrderByUserControl is the single gate for both the order-by
 * initialization added to the grid start event and the OrderByUCClick handler, so the two stay
 * consistent. The export and import events only look up a generator in ExportGenerators by report
 * type and return its prepared event text.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Design.TypeDescriptors.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.CommonUtil;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Architecture.Common.PartDesigners;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Gui.Designer;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.XpzExtensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Genden;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms.Controls;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef gives a name template containing {InternalName},
    // so two grids on the same form get separate controls, variables and events. The boolean
    // argument and the visibility values are passed through as they stand.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Standard, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Standard, "SelectedOrderBy_{InternalName}", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Standard, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Standard, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Standard, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Standard, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Standard, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Standard, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Standard, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Standard, "GridOrders_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Standard, "Export_{InternalName}", false)]

    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Standard, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Standard, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Standard, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Standard, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Standard, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Standard, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Standard, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Standard, "GridMetadataActionGroup_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'E_HideShowColumns({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Returns true only when all of these hold: an OrdersNode child exists, the root is a
        // WebFormNode, the settings exist with OrderByUserControl on, and at least one order entry
        // names an attribute or variable of this grid. For example, an order on attribute
        // CustomerName yields true only if CustomerName is among GridAttributes.
        public bool ShouldGenerateOrderByUserControl()
        {
            // The root node is the web form node, not the designer part, so the settings come
            // from the node's own FormDesignerPart.
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode ordersNode = GetChildByType<OrdersNode>();
            // The order of the && terms matters. The null checks on ordersNode and settings come
            // before GecyviLorptions and OrderByUserControl are read, so a grid without orders or
            // settings returns false instead of throwing.
            return ordersNode != null && (RootNode as WebFormNode) != null
                && settings != null && settings.OrderByUserControl
                && ordersNode.GecyviLorptions().Any(
                    or => GridAttributes.Any(
                        (ansc) => or.AttributeName == ansc.Attribute.Name)
                        || GridVariables.Any((vari) => or.VariableName == vari.Variable.Name));
        }

        // The base start-event code is written first, so the order-by setup lines always follow it
        // in the generated event.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            AppendOrderByUCInitializationCode(sb);
        }

        // Emits code that links the order-by control to the grid and builds the GridOrders
        // collection. For each selected column that has an order entry, it adds one GridOrder
        // holding that entry's order indexes and the column's position. Nothing is emitted when
        // the control isn't generated.
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            // The grid control name is emitted only when the order-by control is generated, so the
            // control knows which grid it belongs to.
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine(Sharp(OrderByUC) + ".GridControlName = " + Sharp(Grid) + ".InternalName");
                sb.AppendLine(Amp(GridOrders) + " = new()");
                // Counts only the columns that get an entry, so GridColumnIndex is 1-based among
                // ordered columns, not among all selected columns. With selected columns A, B, C
                // where only A and C have orders, A gets 1 and C gets 2.
                int columnOrder = 0;
                var sdc = GetChildByType<GridColumnsNode>().SelectedColumns;

                foreach (BaseDesignerNode child in sdc)
                {
                    // Both indexes stay -1 for a selected child that is neither an attribute nor a
                    // variable, so the check below skips it.
                    int ascIndex = -1;
                    int desIndex = -1;
                    if (child is AttributeNode)
                    {
                        AttributeNode att = child as AttributeNode;
                        // The first matching order entry becomes the ascending index and the last
                        // becomes the descending index, both 0-based in the order list. With
                        // orders [X, Y, X], column X gets ascending 0 and descending 2; with a
                        // single X entry both indexes are equal.
                        ascIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeName == att.Attribute.Name);
                        desIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindLastIndex(or => or.AttributeName == att.Attribute.Name);
                    }
                    else if (child is VariableNode)
                    {
                        VariableNode var = child as VariableNode;
                        ascIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.VariableName == var.Variable.Name);
                        desIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindLastIndex(or => or.VariableName == var.Variable.Name);
                    }

                    // Both indexes come from the same name match, so they are either both -1 or
                    // both found. A column with no order entry produces no GridOrder and doesn't
                    // advance columnOrder.
                    if (ascIndex != -1 || desIndex != -1)
                    {
                        columnOrder++;
                        sb.AppendLine(Amp(GridOrder) + " = new()");
                        sb.AppendLine(Amp(GridOrder) + ".AscendingOrder = " + ascIndex);
                        sb.AppendLine(Amp(GridOrder) + ".DescendingOrder = " + desIndex);
                        sb.AppendLine(Amp(GridOrder) + ".GridColumnIndex = " + columnOrder);
                        sb.AppendLine(Amp(GridOrders + ".Add(&" + GridOrder + ")"));
                    }
                }
            }
        }

        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            // PDF export, CSV export and CSV import differ only in the ReportTypes key passed to
            // the shared lookup.
            return GenerateReportEvent(ReportTypes.Pdf);
        }

        [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
        public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.Csv);
        }
        
        [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
        public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.ImportCsv);
        }

        // Casts the entry stored for the report type to ImportExportGenerator and returns its
        // ReportEvent text. A null entry yields null, which the three event methods return
        // unchanged.
        private string GenerateReportEvent(ReportTypes exportAction)
        {
            ImportExportGenerator generator = (ImportExportGenerator)this.ExportGenerators[exportAction];
            if (generator != null)
                return generator.ReportEvent.ToString();

            return null;
        }

        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            StringBuilder sb = new StringBuilder();

            // Returns null unless the effective runtime column reorder value is exactly True. The
            // StringBuilder created above is then simply discarded.
            if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.True)
                return null;

            // The handler text is written into sb by the shared AppendColumnOrderChangedEvent,
            // with this grid passed as the source node.
            AppendColumnOrderChangedEvent(this, sb);
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (ShouldGenerateOrderByUserControl())
            {
                StringBuilder sb = new StringBuilder();
                // Copies the order chosen in the control (SelectedOrderBy) into OrderedBy. When
                // the order-by UI is also generated, the next line mirrors that value into
                // GridSettingsOrderedBy so both stay in step.
                sb.AppendLine(Amp(this.OrderedBy) + " = &" + this.SelectedOrderBy);

                if (this.ShouldGenerateOrderByUI())
                    sb.AppendLine(Amp(this.GridSettingsOrderedBy) + " = &" + this.OrderedBy);

                GridType_Enum gridType = this.GridType;
                // No null check is done here. ShouldGenerateOrderByUserControl has already
                // returned true, which needs a non-null result from the same settings lookup.
                var settings = this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();

                // Picks how the grid reloads after the order changes. Default, WithoutBaseTable
                // and DataProviderGrid grids reset CurrentPage to 1 under GoToFirstPage and then
                // call Refresh. WithBaseTable and SDTGrid grids call FirstPage under
                // GoToFirstPage. Every other combination calls Refresh. For example, an SDTGrid
                // with any other navigation method falls to the final Refresh.
                if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
                {
                    if (settings.GridNavigationMethod == "GoToFirstPage")
                        sb.AppendLine(Amp(this.CurrentPage) + " = 1");

                    sb.AppendLine(Sharp(this.Grid) + ".Refresh()");
                }
                else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) && settings.GridNavigationMethod == "GoToFirstPage")
                    sb.AppendLine(Sharp(this.Grid) + ".FirstPage()");
                else
                    sb.AppendLine(Sharp(this.Grid) + ".Refresh()");

                return sb.ToString();
            }
            // Returns null when the order-by control isn't generated, matching the other event
            // generators when nothing applies.
            return null;
        }
    }
}

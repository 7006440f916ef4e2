/*
 * Generates source text for a web panel grid node's order-by user control, export and import
 * events, and column-reorder event. The class attributes declare keyed controls, variables and
 * methods, and the methods build their names through GetControlName and GetVariableRef.
 * ShouldGenerateOrderByUserControl is checked in two places: the order-by setup appended to the
 * grid start event, and the OrderByChanged handler. Export and import handlers pass their work to
 * generators taken from ExportGenerators. Each handler returns its code as a string, or null when
 * its condition does not hold.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Kb;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Columns;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Ide;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first string of each ControlDef, VariableDef and MethodDef is the key the methods below
	// use, such as "OrderByUC", "GridOrders" or "SelectedOrderBy". The
	// BaseDesignerNodeMethodImplementer attributes bind methods to MethodDef keys.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("SelectColumns", ControlType_Enum.Container, ControlVisibilityType_Enum.Events, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Container, ControlVisibilityType_Enum.Events, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Events, "Export_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Events, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Events, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Container, ControlVisibilityType_Enum.Events, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Container, ControlVisibilityType_Enum.Events, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Container, ControlVisibilityType_Enum.Events, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ExternalVisibility, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ExternalVisibility, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ExternalVisibility, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ExternalVisibility, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ExternalVisibility, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ExternalVisibility, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ExternalVisibility, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ExternalVisibility, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ExternalVisibility, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ExternalVisibility, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.ExternalVisibility, "GridMetadata_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalVisibility, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalVisibility, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalVisibility, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExternalVisibility, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalVisibility, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalVisibility, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalVisibility, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalVisibility, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExternalVisibility, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalVisibility, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExternalVisibility, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenVisibility, "'ToggleContentView_{InternalName}'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // All four conditions must hold: the panel supports the order-by control, the header
        // order-by setting is UserControl, an OrdersNode child exists and has children, and at
        // least one order option refers to an attribute or variable shown in the grid. Example: if
        // the orders list only sorts by an attribute that is not a grid column, the method returns
        // false.
        public bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)DesignerRoot).GetSettingsProperties<WebPanelDesignerSettings>();
            var orderOptionsNode = GetChildByType<OrdersNode>();
            if(WebPanelSupportsOrderByUC())
            {
                if(settings.Interface.HeaderOrderByControlValue == HeaderOrderByControlValues.UserControl)
                {
                    if(orderOptionsNode != null && orderOptionsNode.HasChildren)
                    {
                        return orderOptionsNode.GecyviLorptions().Any(or =>
                        {
                            // An option with no AttributeRef cannot match any column, so it is
                            // skipped.
                            if(or.AttributeRef == null)
                                return false;
                            if(GridAttributes.Any(ga =>
                            {
                                // Grid attributes are matched first, by reference after casting
                                // AttributeRef to AttributeNode. Only if none matches are grid
                                // variables compared by reference.
                                AttributeNode attRef = or.AttributeRef as AttributeNode;
                                return attRef == ga.Attribute;
                            }))
                                return true;
                            else
                                return GridVariables.Any(gv =>  gv.Variable == or.AttributeRef as VariableNode);
                        });
                    }
                }
            }
            return false;
        }

        // Emitted order: base start code, a blank line, the order criteria title code, then the
        // order-by control setup.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            sb.AppendLine();
            AppendOrderCriteriaTitleCode(sb);
            AppendOrderByUCInitializationCode(sb);
        }

        // Emits code that fills the GridOrders collection with one GridOrder per grid column that
        // has an ascending or descending entry in the orders list. Each GridOrder holds the
        // indexes of those entries, or -1 when a direction is absent. Example: columns A, B, C and
        // orders [A ASC, C ASC, C DESC] give A (0, -1, column 1) and C (1, 2, column 2). B emits
        // nothing.
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            // Nothing is emitted unless the New web form generator is in use and the order-by
            // control is warranted.
            if(RootNode.WebFormGenerator == WebFormGenerators_Enum.New && ShouldGenerateOrderByUserControl())
            {
                // Ties the control to the grid through the grid's runtime InternalName.
                sb.AppendLine(GetControlName("OrderByUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
                sb.AppendLine("&" + GetVariableRef("GridOrders") + " = new()");
                // The counter is increased only for columns that get a GridOrder, so
                // GridColumnIndex starts at 1 and counts sortable columns only.
                int gridColumnIndex = 0;
                foreach(BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
                {
                    int ascendingOrder = -1;
                    int descendingOrder = -1;
                    // Children that are neither attributes nor variables keep both indexes at -1
                    // and are skipped.
                    if(child is AttributeNode)
                    {
                        AttributeNode attRef = child as AttributeNode;
                        // FindIndex gives the position in the list returned by GecyviLorptions,
                        // matching on the same reference and direction. That position is what the
                        // emitted AscendingOrder and DescendingOrder carry.
                        ascendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(og => og.AttributeRef == attRef as IDefinition && og.Direction == Direction_Enum.ASC);
                        descendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(og => og.AttributeRef == attRef as IDefinition && og.Direction == Direction_Enum.DESC);
                    }
                    else if(child is VariableNode)
                    {
                        VariableNode varRef = child as VariableNode;
                        // Undefined variables are treated as having no order, so they produce no
                        // GridOrder.
                        if(varRef.IsDefined)
                        {
                            ascendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(og => og.AttributeRef == varRef as IDefinition && og.Direction == Direction_Enum.ASC);
                            descendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(og => og.AttributeRef == varRef as IDefinition && og.Direction == Direction_Enum.DESC);
                        }
                    }
                    // A single direction is enough. The missing one is written as -1.
                    if(ascendingOrder != -1 || descendingOrder != -1)
                    {
                        ++gridColumnIndex;
                        sb.AppendLine("&" + GetVariableRef("GridOrder") + " = new()");
                        sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetVariableRef("GridOrder"), ascendingOrder));
                        sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetVariableRef("GridOrder"), descendingOrder));
                        sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableRef("GridOrder"), gridColumnIndex));
                        sb.AppendLine("&" + GetVariableRef("GridOrders") + ".Add(&" + GetVariableRef("GridOrder") + ")");
                    }
                }
            }
        }

        // The three export and import handlers differ only in the ReportTypes value they pass on.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            return GenerateReportEvent(ReportTypes.Export_to_Excel);
        }
        [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
        public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.Export_to_Csv);
        }
        [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
        public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.Import_from_Csv);
        }

        // Looks up the generator for the report type and returns the string from its
        // "EventHandler" call. Returns null when the lookup yields no generator.
        private string GenerateReportEvent(ReportTypes exportAction)
        {
            ImportExportGenerator exportGenerator = (ImportExportGenerator)ExportGenerators[exportAction];
            if(exportGenerator != null)
            {
                return (string)exportGenerator.Call("EventHandler");
            }
            return null;
        }

        // The handler text exists only when the effective runtime column reorder value is Yes. Any
        // other value returns null.
        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            if(GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
            {
                StringBuilder sb = new StringBuilder();
                AppendColumnOrderChangedEventCode(sb);
                return sb.ToString();
            }
            return null;
        }

        // Handler for the control's OrderByChanged event. It copies the user's choice into
        // OrderedBy, also into the saved grid settings variable when state saving and order-by UI
        // are on, then refreshes or repages based on grid type.
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            // This uses the same gate as the start-event setup, so the handler is only produced
            // when the control is set up.
            if(!ShouldGenerateOrderByUserControl())
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + GetVariableRef("OrderedBy") + " = &" + GetVariableRef("SelectedOrderBy"));
            if(ShouldSaveGridState() && ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + GetVariableRef("GridSettingsOrderedBy") + " = &" + GetVariableRef("OrderedBy"));
            }
            GridType_Enum gridType = GridType;
            WebPanelDesignerSettings settings = ((FormDesignerPart)DesignerRoot).GetSettingsProperties<WebPanelDesignerSettings>();
            // For these grid types, paging is driven by the CurrentPage variable, so going to the
            // first page means setting it to 1 before Refresh.
            if(gridType == GridType_Enum.BDCGrid || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
            {
                // The setting is compared as an exact, case-sensitive string. Any other value
                // refreshes while keeping the current page.
                if(settings.AfterOrderByChangeAction == "GoToFirstPage")
                {
                    sb.AppendLine("&" + GetVariableRef("CurrentPage") + " = 1");
                }
                sb.AppendLine(GetControlName("Grid") + ".Refresh()");
            }
            else if(gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
            {
                // These grid types page through the grid's own FirstPage call, which replaces
                // Refresh here instead of following it.
                if(settings.AfterOrderByChangeAction == "GoToFirstPage")
                {
                    sb.AppendLine(GetControlName("Grid") + ".FirstPage()");
                }
                else
                {
                    sb.AppendLine(GetControlName("Grid") + ".Refresh()");
                }
            }
            else
            {
                // Any other grid type just refreshes, whatever the after-order-change setting
                // says.
                sb.AppendLine(GetControlName("Grid") + ".Refresh()");
            }
            return sb.ToString();
        }
    }
}

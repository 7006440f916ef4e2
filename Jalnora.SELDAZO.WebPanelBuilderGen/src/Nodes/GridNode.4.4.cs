/*
 * Generates the source text for a grid's runtime events, and declares through attributes the
 * methods, controls and variables that the grid brings to a form. Each method marked
 * BaseDesignerNodeMethodImplementer builds the body of the declared method with the same name, and
 * returns null when that grid needs no code for it. Ordering support hinges on
 * ShouldGenerateOrderByUserControl: both the order-by initialization in the grid start event and
 * the order-by click handler check it, and both read the options of the OrdersNode child. Export
 * and import events are handed to generators looked up by report type, while the other generators
 * build their lines in a StringBuilder.
 */
using System.Linq ;
using System.Text;
using Jalnora.Common.Helpers.Resources ;
using LanviRa.Resources ;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Localization;
using Jalnora.SELDAZO.Common.Entities ;
using Jalnora.SELDAZO.Common.Helpers ;
using Jalnora.SELDAZO.Common.PropertyDefinitions ;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Helpers.Parser ;
using Jalnora.SELDAZO.Common.Defaults ;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator ;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces.Kbm ;
using Jalnora.SELDAZO.ObjectDesigner.Interop ;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Helpers ;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.ValidationRules ;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers ;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Nodes ;
using Jalnora.SELDAZO.Common.ExportCSV;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The {InternalName} placeholder in every name template below ties the generated name to this
    // grid's internal name. The methods in this class ask for those names through GetControlName
    // and GetVariableName, passing the definition's first argument, such as "GridOrder".
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.FromDataPart, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.IGenerateObjectControl, ControlVisibilityType_Enum.FromDataPart, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OptionalControl, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.RequiredControl, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.IGenerateObjectControl, ControlVisibilityType_Enum.FromDataPart, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.IGenerateObjectControl, ControlVisibilityType_Enum.FromDataPart, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.IGenerateObjectControl, ControlVisibilityType_Enum.FromDataPart, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.IGenerateObjectControl, ControlVisibilityType_Enum.FromDataPart, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.IGenerateObjectControl, ControlVisibilityType_Enum.FromDataPart, "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RequiredControl, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.RequiredControl, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.RequiredControl, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.RequiredControl, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.RequiredControl, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.RequiredControl, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RequiredControl, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RequiredControl, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.RequiredControl, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.RequiredControl, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.RequiredControl, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.RequiredControl, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.RequiredControl, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.RequiredControl, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.RequiredControl, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.IGenerateObjectControl, ControlVisibilityType_Enum.FromDataPart, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.IGenerateObjectControl, ControlVisibilityType_Enum.FromDataPart, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.RequiredControl, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.RequiredControl, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.RequiredControl, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.RequiredControl, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.RequiredControl, "ExcelErr_{InternalName}", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        /// <summary>
        /// Determines if the control OrderByUserControl has to be generated.
        /// The control is generated when there exist orders AND at least one attribute or var can be ordered.
        /// </summary>
        public bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings settings = GetFirstParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode orders = GetChildByType<OrdersNode>();

            // The control is considered only when the grid has an OrdersNode child, the part is
            // embedded and the root node is a WebFormNode; any other case returns false.
            if (orders != null && IsPartEmbedded() && RootNode is WebFormNode)
            {
                // Any stops at the first option that covers a grid attribute or variable. An empty
                // option list gives false.
                return orders.GecyviLorptions().Any(or =>
                {
                    // Options with a null TypeId never count, even if they would otherwise match a
                    // column.
                    if (or.TypeId != null)
                    {
                        if (GridAttributes.Any(attribute => OrderOptionIncludesAttribute(or, attribute))) return true;
                        if (GridVariables.Any(variable => OrderOptionIncludesVariable(or, variable))) return true;
                    }
                    return false;
                });
            }

            return false;
        }


        // Each step appends to the same builder, so the base start code comes first, followed by
        // the reset-sorting, select-columns and order-by initialization code in that sequence.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            AppendResetSortingCode(sb);
            AppendSelectColumnsCode(sb);
            AppendOrderByUCInitializationCode(sb);
        }

        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {

            // Initialization is emitted only for the Angular web form generator, and only when the
            // same check used by the click handler allows the order-by control.
            if (RootNode.WebFormGenerator == WebFormGenerators_Enum.Angular && ShouldGenerateOrderByUserControl())
            {
                // Binds the order-by control to this grid through the grid control's internal
                // name.
                sb.AppendLine($"{GetControlName(this, "OrderByUC")}.GridControlName = {GetControlName(this, "Grid")}.InternalName");
                // The collection is recreated at the start, so entries from an earlier run are not
                // kept.
                sb.AppendLine($"&{GetVariableName(this, "GridOrders")} = new()");
                int columnIndex = 0;
                // Columns are visited in child order. Each one that matches at least one order
                // option produces one GridOrder entry.
                foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
                {
                    // -1 means no matching option. This is the same value FindIndex returns when
                    // nothing matches.
                    int ascendingIndex = -1;
                    int descendingIndex = -1;
                    if (column is AttributeNode)
                    {
                        AttributeNode attribute = column as AttributeNode;
                        // The indices are positions in the list returned by GecyviLorptions. For
                        // example, with options [A ascending, A descending, B ascending],
                        // attribute A gets 0 and 1, and attribute B gets 2 and -1.
                        ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(option => IsAscendingOrderOfAttribute(option, attribute));
                        descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(option => IsDescendingOrderOfAttribute(option, attribute));
                    }
                    else if (column is VariableNode)
                    {
                        VariableNode variable = column as VariableNode;
                        // A variable that is not defined keeps both indices at -1, so it is
                        // skipped below.
                        if (variable.IsDefined)
                        {
                            ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(option => IsAscendingOrderOfVariable(option, variable));
                            descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(option => IsDescendingOrderOfVariable(option, variable));
                        }
                    }
                    // A column with no ascending and no descending option is left out of the
                    // collection and does not advance columnIndex.
                    if (ascendingIndex == -1 && descendingIndex == -1)
                        continue;

                    // The counter is raised before use, so it starts at 1 and counts only
                    // orderable columns. For example, with columns [X without orders, A, B], A
                    // gets 1 and B gets 2.
                    columnIndex++;
                    // The single GridOrder variable is reassigned with new() each time before it
                    // is filled and added. Without this, every Add would refer to the same object.
                    sb.AppendLine($"&{GetVariableName(this, "GridOrder")} = new()");
                    sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetVariableName(this, "GridOrder"), ascendingIndex));
                    sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetVariableName(this, "GridOrder"), descendingIndex));
                    sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName(this, "GridOrder"), columnIndex));
                    sb.AppendLine($"&{GetVariableName(this, "GridOrders")}.Add(&{GetVariableName(this, "GridOrder")})");
                }
            }
        }

        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            return GenerateReportEvent(ReportTypes.Excel);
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
        // Looks up the generator for the action in ExportGenerators and casts it. When the entry
        // is null, no event code is produced.
        private string GenerateReportEvent(ReportTypes exportAction)
        {
            ImportExportGenerator Generator = (ImportExportGenerator)ExportGenerators[exportAction];
            if (Generator != null)
                return (string)Generator.Instance.Parse();
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            // Code is produced only when the effective reorder setting equals the enum's default
            // value. Any other value returns null.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != default(RuntimeColumnReorderValue))
                return null;

            StringBuilder sb = new StringBuilder();
            // AppendGridSettingsChanged writes the whole body of the event.
            AppendGridSettingsChanged(this, sb);

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            // Uses the same gate as the order-by initialization, so no handler is written for a
            // control that was never set up.
            if (!ShouldGenerateOrderByUserControl())
                return null;

            StringBuilder sb = new StringBuilder();
            // Copies the user's selection from the control's variable into the grid's OrderedBy
            // variable.
            sb.AppendLine($"&{GetVariableName(this, "OrderedBy")} = &{GetVariableName(this, "SelectedOrderBy")}");
            // When grid settings are saved and the order-by UI is generated, the new order is also
            // stored in the saved settings.
            if (ShouldSaveGridSettings() && ShouldGenerateOrderByUI())
            {
                sb.AppendLine($"&{GetVariableName(this, "GridSettingsOrderedBy")} = &{GetVariableName(this, "OrderedBy")}");
            }

            var gridType = GridType;

            var formSettings = GetFirstParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>();

            // For the default type, grids without a base table and data provider grids,
            // GoToFirstPage sets CurrentPage to 1 and a Refresh always follows.
            if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
            {
                if (formSettings.OnUserOrderAction == "GoToFirstPage")
                {
                    sb.AppendLine($"&{GetVariableName(this, "CurrentPage")} = 1");
                }
                sb.AppendLine($"{GetControlName(this, "Grid")}.Refresh()");
            }
            else if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
            {
                if (formSettings.OnUserOrderAction == "GoToFirstPage")
                {
                    sb.AppendLine($"{GetControlName(this, "Grid")}.FirstPage()");
                }
                else
                {
                    sb.AppendLine($"{GetControlName(this, "Grid")}.Refresh()");
                }
            }
            else
            {
                // Any other grid type only refreshes, whatever OnUserOrderAction is set to.
                sb.AppendLine($"{GetControlName(this, "Grid")}.Refresh()");
            }
            return (sb.ToString());
        }
    }
}

/*
 * Generates code text for a grid definition node. ShouldGenerateOrderByUserControl decides whether
 * a header order-by user control applies, and two paths depend on it: the initialization appended
 * to the grid start event and the handler for the control's order change. The initialization walks
 * the grid columns in order and, for each column, looks up its ascending and descending positions
 * in the OrdersNode option list. Export, CSV export and CSV import events come from the generator
 * stored in ExportGenerators under the matching ReportTypes key. The column-reorder and
 * order-by-click generators return null when their condition fails, and a string of code
 * otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeFormatter;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Export;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Messages;
using Jalnora.SELDAZO.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Represents a Grid definition node
    /// </summary>
    [NodeDefinitionAttribute("Grid", false, "Grid",
        InternalNameVisible = true, 
        InternalNameDescription = "Name" ,
        ManagesChildrenSet=true,
        CaptionProperties="InternalName:GridSDT:LevelGridSDT")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections",
        ControlType_Enum.Generic, 
        ControlVisibilityType_Enum.Internal, 
        "ColumnFilterSections_{InternalName}",
        false)]
    [ControlDef("FreezeColumnTitlesControlContainer",
        ControlType_Enum.Generic, 
        ControlVisibilityType_Enum.Internal, 
        "FreezeColumnTitlesContainer_{InternalName}",
        false)]
    [MethodDef("ColumnOrderChanged",
     MethodType_Enum.Event,
     MethodVisibilityType_Enum.Internal,
     "ExtendedGridUC_{InternalName}.ColumnOrderChanged", 
     true)]
     [MethodDef("HideShowColumns", 
         MethodType_Enum.Subroutine, 
         MethodVisibilityType_Enum.Internal, 
         "'E_HideShowColumns({InternalName})'", 
         true)]
     [MethodDef("ExportEvent",
         MethodType_Enum.Event,
         MethodVisibilityType_Enum.Internal,
         "'Export_{InternalName}'", 
         true)]
     [MethodDef("SelectColumns", 
         MethodType_Enum.Event, 
         MethodVisibilityType_Enum.Internal, 
         "'E_SelectColumns({InternalName})'", 
         true)]
     [MethodDef("ImportFromCsv",
         MethodType_Enum.Event, 
         MethodVisibilityType_Enum.Internal, 
         "'ImportFromCsv_{InternalName}'", 
         true)]
     [ControlDef("SelectColumns",
         ControlType_Enum.Generic, 
         ControlVisibilityType_Enum.Internal, 
         "SELDAZOSelectColumns{InternalName}",
         false)]
    [MethodDef("OrderByUCClick",
        MethodType_Enum.Event,
        MethodVisibilityType_Enum.Internal,
        "ExtendedGridUC_{InternalName}.OrderByChanged", 
        true)]
    [MethodDef("ExportToCsvEvent", 
        MethodType_Enum.Event, 
        MethodVisibilityType_Enum.Internal, 
        "'ExportToCsv_{InternalName}'", 
        true)]
    [ControlDef("ExtendedGridUC",
        ControlType_Enum.Generic, 
        ControlVisibilityType_Enum.Internal, 
        "ExtendedGridUC_{InternalName}",
        false)]
    [ControlDef("ExportToCsvControl",
        ControlType_Enum.Generic, 
        ControlVisibilityType_Enum.Internal, 
        "ExportToCsv_{InternalName}",
        false)]
    [ControlDef("ImportFromCsvCtl",
        ControlType_Enum.Generic, 
        ControlVisibilityType_Enum.Internal, 
        "ImportFromCsvControl_{InternalName}",
        false)]
    [ControlDef("OrderByUC",
        ControlType_Enum.Generic, 
        ControlVisibilityType_Enum.Internal, 
        "ExtendedGridUC_{InternalName}",
        false)]
    [ControlDef("ExportControl",
        ControlType_Enum.Generic, 
        ControlVisibilityType_Enum.Internal, 
        "Export_{InternalName}",
        false)]
     [MethodDef("ApplyGridConfiguration", 
         MethodType_Enum.Subroutine, 
         MethodVisibilityType_Enum.Internal, 
         "'E_ApplyGridConfiguration({InternalName})'", 
         true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", 
        MethodType_Enum.Event, 
        MethodVisibilityType_Enum.Internal, 
        "{InternalName}.OnLineActivate", 
        true)]
    [MethodDef("OnLineActivateSubroutine", 
        MethodType_Enum.Subroutine, 
        MethodVisibilityType_Enum.Public, 
        "'U_OnLineActivate({InternalName})'", 
        true)]
    [MethodDef("ApplyFreezeColumnTitles", 
        MethodType_Enum.Subroutine, 
        MethodVisibilityType_Enum.Internal, 
        "'E_ApplyFreezeColumnTitles({InternalName})'", 
        true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
    public class GridNode : BaseGridNode, Jalnora.SELDAZO.Common.IGrid, Jalnora.SELDAZO.Common.IStandardActionsSecurity, Jalnora.SELDAZO.Common.IFilterContext, Jalnora.SELDAZO.Common.ICollectionView, Jalnora.SELDAZO.Common.Interop.IGenerateObject, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator
    {
        // Returns true only when the root form is responsive, the HeaderOrderByUserControl setting
        // is on, an OrdersNode child exists and is enabled, and at least one order option points
        // at a column shown in this grid. The checks run in that order and stop at the first one
        // that fails, so the order options are read only after the cheaper checks pass.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode ordersNode = GetChildByType<OrdersNode>();

            WebFormNode webFormNode = this.Part.RootNode as WebFormNode;
            if (!webFormNode.IsResponsive)
            {
                return false;
            }
            if (!webPanelDesignerSettings.HeaderOrderByUserControl)
            {
                return false;
            }
            if (ordersNode == null)
            {
                return false;
            }
            if (!ordersNode.Enabled)
            {
                return false;
            }

            // Skips options whose VarOrAttNode is null. Attributes are matched to grid attributes
            // by ID and variables to grid variables by Name, so one match of either kind is enough
            // to return true.
            return ordersNode.GecyviLorptions().Any((OrderOption order) =>
            {
                if (order.VarOrAttNode == null)
                {
                    return false;
                }
                if (GridAttributes.Any((IGridAttributeNode att) => att.ID == order.VarOrAttNode.ID))
                {
                    return true;
                }
                return GridVariables.Any((IGridVariableNode var) => var.Name == order.VarOrAttNode.Name);
            });
        }

        // Order here sets the order of the emitted code: the base start code comes first, then the
        // refresh-parameter and custom grid code, and the order-by control setup comes last.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);

            AppendTwoLastParmCallToGridRefresh(sb);
            AppendCustomGridCode(sb);
            AppendOrderByUCInitializationCode(sb);
        }

        // Emits nothing unless the web generator is ResponsiveFWPatterns and
        // ShouldGenerateOrderByUserControl is true. When both hold, it writes code that binds the
        // control to the grid and fills the GridOrders collection with one GridOrder entry per
        // column that can be sorted.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            if (this.RootNode.WebGenerator == WebFormGenerators_Enum.ResponsiveFWPatterns)
            {
                if (this.ShouldGenerateOrderByUserControl())
                {
                    // The emitted assignment gives the order-by control the grid's InternalName,
                    // and the next line starts a new, empty GridOrders collection before any
                    // entries are added.
                    sb.AppendLine(string.Concat(this.GetControlName("OrderByUC"), ".GridControlName = ", this.GetControlName("Grid"), ".InternalName"));
                    sb.AppendLine(string.Concat("&", this.GetVariableName("GridOrders"), " = new()"));

                    // columnIndex counts only the columns that have at least one order option, and
                    // it is raised before use, so the first such column gets 1. With columns A, B
                    // and C and options [B ascending, X, C descending], A is skipped, B gets
                    // AscendingOrder 0, DescendingOrder -1 and index 1, and C gets -1, 2 and index
                    // 2.
                    int columnIndex = 0;
                    // The enumerator is walked by hand and disposed in the finally block, so it is
                    // released even when building a line throws. Columns are visited in child
                    // order, which fixes the GridColumnIndex values.
                    IEnumerator<BaseDesignerNode> enumer = this.GetChildByType<GridColumnsNode>().Children.GetEnumerator();
                    try
                    {
                        while (enumer.MoveNext())
                        {
                            BaseDesignerNode current = enumer.Current;
                            // -1 means no order option exists for that direction, and it is
                            // written into the generated code as is.
                            int ascendingOrder = -1;
                            int descendingOrder = -1;

                            // Attribute columns are always looked up. Variable columns are looked
                            // up only when Visible, and any other node type keeps both values at
                            // -1 and produces no entry.
                            if (current is AttributeNode)
                            {
                                AttributeNode attributeNode = current as AttributeNode;
                                // FindIndex returns the position of the first option whose node
                                // equals this column by == and has the wanted direction. Duplicate
                                // options therefore resolve to the earliest one, and the values
                                // are positions in the option list, not column positions.
                                ascendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption o) => o.VarOrAttNode == attributeNode && o.Ascending);
                                descendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption o) => o.VarOrAttNode == attributeNode && !o.Ascending);
                            }
                            else if (current is VariableNode)
                            {
                                VariableNode variableNode = current as VariableNode;
                                if (variableNode.Visible)
                                {
                                    ascendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption o) => o.VarOrAttNode == variableNode && o.Ascending);
                                    descendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption o) => o.VarOrAttNode == variableNode && !o.Ascending);
                                }
                            }

                            // A column with only one direction still gets an entry, with the other
                            // direction left at -1.
                            if (ascendingOrder != -1 || descendingOrder != -1)
                            {
                                columnIndex++;
                                // Each column gets its own new GridOrder, whose three fields are
                                // set before it is added to GridOrders.
                                sb.AppendLine(string.Concat("&", this.GetVariableName("GridOrder"), " = new()"));
                                sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", this.GetVariableName("GridOrder"), ascendingOrder));
                                sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", this.GetVariableName("GridOrder"), descendingOrder));
                                sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", this.GetVariableName("GridOrder"), columnIndex));
                                sb.AppendLine(string.Concat(new string[]
                                {
                                "&",
                                this.GetVariableName("GridOrders"),
                                ".Add(&",
                                this.GetVariableName("GridOrder"),
                                ")"
                                }));
                            }
                        }
                    }
                    finally
                    {
                        if (enumer != null)
                        {
                            enumer.Dispose();
                        }
                    }
                }
            }
        }

        // The three event generators differ only in the ReportTypes key passed on: Excel here, Csv
        // and CsvImport in the next two.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            return this.GenerateReportEvent(ReportTypes.Excel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
        public string GenerateExportToCsvEvent()
        {
            return this.GenerateReportEvent(ReportTypes.Csv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
        public string GenerateImportFromCsvEvent()
        {
            return this.GenerateReportEvent(ReportTypes.CsvImport);
        }

        // Takes the generator registered for the requested report type. It returns that
        // generator's output as a string only when its ShouldGenerate is true, and null otherwise.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateReportEvent(ReportTypes exportAction)
        {
            ImportExportGenerator importExportGenerator = this.ExportGenerators[exportAction];
            bool flag = importExportGenerator.ShouldGenerate();
            string result;
            if (flag)
            {
                result = importExportGenerator.Generate().ToString();
            }
            else
            {
                result = null;
            }
            return result;
        }

        // Emits the column-reorder handler only when the effective runtime column-order
        // customization value is Yes. The handler body itself is written by
        // AppendColumnOrderChangedEventCode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
            {
                StringBuilder stringBuilder = new StringBuilder();
                this.AppendColumnOrderChangedEventCode(stringBuilder);
                return stringBuilder.ToString();
            }
            return null;
        }

        // Uses the same gate as the start-event initialization, so a click handler is emitted only
        // when the control itself is set up.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (!ShouldGenerateOrderByUserControl())
            {
                return null;
            }

            StringBuilder stringBuilder = new StringBuilder();
            // The generated handler first copies the order the user chose into OrderedBy. When
            // grid settings and the order-by UI are both generated, it also copies that order into
            // GridSettingsOrderedBy.
            stringBuilder.AppendLine(string.Concat("&", this.GetVariableName("OrderedBy"), " = &", this.GetVariableName("SelectedOrderBy")));
            if (this.ShouldGenerateGridSettings() && this.ShouldGenerateOrderByUI())
            {
                stringBuilder.AppendLine(string.Concat("&", this.GetVariableName("GridSettingsOrderedBy"), " = &", this.GetVariableName("OrderedBy")));
            }

            // Picks how the grid is reloaded from its type and the OrderByUICommand setting, which
            // is compared exactly with "GoToFirstPage". Automatic, WithoutBaseTable and
            // DataProviderGrid grids always call Refresh, and reset CurrentPage to 1 first when
            // the setting matches. WithBaseTable and SDTGrid grids call FirstPage only when it
            // matches. Every other case calls Refresh, so an SDTGrid with a different setting
            // refreshes.
            GridType_Enum gridType = this.GridType;
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
            if (gridType == GridType_Enum.Automatic ||
                gridType == GridType_Enum.WithoutBaseTable ||
                gridType == GridType_Enum.DataProviderGrid)
            {
                if (webPanelDesignerSettings.OrderByUICommand == "GoToFirstPage")
                {
                    stringBuilder.AppendLine(string.Concat("&", this.GetVariableName("CurrentPage"), " = 1"));
                }
                stringBuilder.AppendLine(string.Concat(this.GetControlName("Grid"), ".Refresh()"));
            }
            else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) &&
                webPanelDesignerSettings.OrderByUICommand == "GoToFirstPage")
            {
                // This branch moves to the first page through the grid's own FirstPage call
                // instead of setting CurrentPage.
                stringBuilder.AppendLine(string.Concat(this.GetControlName("Grid"), ".FirstPage()"));
            }
            else
            {
                stringBuilder.AppendLine(string.Concat(this.GetControlName("Grid"), ".Refresh()"));
            }
            return stringBuilder.ToString();
        }
    }
}

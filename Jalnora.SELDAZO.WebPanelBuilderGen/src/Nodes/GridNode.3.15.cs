/*
 * Emits GeneXus-style source text for a web panel grid node, either appended to a caller's
 * StringBuilder or returned as a string. The class attributes declare the grid's methods, controls
 * and variables, with names built from the node's InternalName. The grid start event appends the
 * base code, variable defaults, order setup and then the order-by user control setup.
 * ShouldGenerateOrderByUserControl gates both that setup and the order-by click handler, so the
 * handler only exists when the control was initialized. The export and import events hand off to
 * generators kept per report type.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Properties;
using Artech.Common.Framework.Properties.Types;
using Artech.Common.Properties.Conditions;
using Artech.Common.Properties.Constraints;
using Artech.Common.Properties.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Generators.Object;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Properties.Description;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Colors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interops;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Definitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.ResourcesProcessor;
using Jalnora.SELDAZO.WebPanelBuilderGen.ToolboxInformation;
using Jalnora.SELDAZO.WebPanelBuilderGen.ToolboxInformation.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIPatterns;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIPatterns.WorkWith;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, ControlDef and VariableDef gives a member key used by AddNodeMethodReference
    // or AddVariableReference and a name template containing {InternalName}, so two grids on one
    // panel get separate names. OrderByUC and ExtendedGridUC share the template
    // ExtendedGridUC_{InternalName}, so the order-by code and the OrderByChanged handler address
    // the same control.
    [MethodDef("SwitchToGridView", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]

    [MethodDef("ImportFromCsv", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]

    [MethodDef("ExportToCsvEvent", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]

    [ControlDef("ColumnFilterSections", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Embedded, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
    [NodeDefinition(
    "Grid",
    false,
    "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
    InternalNameVisible = true,
    InternalNameDescription = "Name",
    CaptionProperties = "InternalName",
    ManagesChildrenSet = true
    )]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]

    [MethodDef("ApplyGridConfiguration",
    MethodType_Enum.EventHandler,
    MethodVisibilityType_Enum.Protected,
    "'E_ApplyGridConfiguration({InternalName})'",
    true)]
    [MethodDef("ApplyFreezeColumnTitles",
    MethodType_Enum.EventHandler,
    MethodVisibilityType_Enum.Protected,
    "'E_ApplyFreezeColumnTitles({InternalName})'",
    true)]
    [MethodDef("OnLineActivateSubroutine",
    MethodType_Enum.EventHandler,
    MethodVisibilityType_Enum.Private,
    "'U_OnLineActivate({InternalName})'",
    true)]
    [MethodDef("OnLineActivateEvent",
    MethodType_Enum.SubRoutine,
    MethodVisibilityType_Enum.Protected,
    "{InternalName}.OnLineActivate",
    true)]
    [MethodDef("HideShowColumns",
    MethodType_Enum.EventHandler,
    MethodVisibilityType_Enum.Protected,
    "'E_HideShowColumns({InternalName})'",
    true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent",
    MethodType_Enum.SubRoutine,
    MethodVisibilityType_Enum.Protected,
    "'Export_{InternalName}'",
    true)]
    [MethodDef("ColumnOrderChanged",
    MethodType_Enum.SubRoutine,
    MethodVisibilityType_Enum.Protected,
    "ExtendedGridUC_{InternalName}.ColumnOrderChanged",
    true)]
    [MethodDef("SelectColumns", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {

        #region Private Methods

        // True only when the root WebFormNode has WebPanelDesignerSettings, an OrdersNode child
        // exists, and at least one order option sorts by an attribute or variable that the grid
        // shows. Settings are only null-checked here, but callers depend on that check.
        public bool ShouldGenerateOrderByUserControl()
        {
            var settings = ((WebFormNode)this.RootNode).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode ordersNode = GetChildByType<OrdersNode>();
            if (settings != null && ordersNode != null)
            {
                // The lambda tests each order option's Attribute against GridAttributes and its
                // Variable against GridVariables, comparing by reference; one match is enough.
                return ordersNode.GecyviLorptions().Any((or) =>
                    {
                        return GridAttributes.Any((att) => att == or.Attribute) || GridVariables.Any((var2) => var2 == or.Variable);
                    }
                );
            }
            return false;
        }

        #endregion  Private methods

        #region Internal Methods

        // The base grid start code is written first so that the defaults, the order setup and the
        // order-by control setup come after it in the event.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            SetVariableValueToDefaultCode(sb);
            AppendOrderInitializationCode(this, sb);
            AppendOrderByUCInitializationCode(sb);
        }

        // Adds order-by control setup only for the GeneXus18 web form generator and only when
        // ShouldGenerateOrderByUserControl passes, which also guarantees the OrdersNode child
        // queried below is present.
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            if (WebFormsGenerator == WebFormGenerators_Enum.GeneXus18)
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    // Binds the order-by control to this grid by name before the GridOrders
                    // collection is filled.
                    sb.AppendLine(FormGeneratorUtils.AddNodeMethodReference(this, "OrderByUC") + ".GridControlName = " + FormGeneratorUtils.AddNodeMethodReference(this, "Grid") + ".InternalName");
                    sb.AppendLine("&" + FormGeneratorUtils.AddVariableReference(this, "GridOrders") + " = new()");
                    int gridAttributesIndex = 0;
                    // Walks the grid columns in order and adds one GridOrder entry for each column
                    // that has at least one order option.
                    foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().GetAllChilds())
                    {
                        int order = -1;
                        int descendingOrder = -1;
                        // Nodes that are neither attributes nor variables keep order and
                        // descendingOrder at -1 and are skipped.
                        if (node is AttributeNode)
                        {
                            AttributeNode att = node as AttributeNode;

                            // order is the index of the first option for this column in either
                            // direction; descendingOrder is the index of the first option for it
                            // that is Descending.
                            order = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((o) => o.Attribute == att);
                            descendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((o) => (o.Attribute == att && o.OrderDirection == OrderDirection_Enum.Descending));
                        }
                        else if (node is VariableNode)
                        {
                            VariableNode var = node as VariableNode;
                            
                            order = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((o) => (o.Variable == var));
                            descendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((o) => (o.Variable == var && o.OrderDirection == OrderDirection_Enum.Descending));
                        }
                        // A Descending match is always also a match for order, so this skip really
                        // depends on order being -1.
                        if (order == -1 && descendingOrder == -1)
                        {
                            continue;
                        }
                        // gridAttributesIndex counts only columns that are emitted and starts at
                        // 1. For columns A (option 0, ascending), B (no option) and C (option 1,
                        // descending), A gets 0, -1, 1; B is skipped; C gets 1, 1, 2.
                        gridAttributesIndex++;
                        sb.AppendLine("&" + FormGeneratorUtils.AddVariableReference(this, "GridOrder") + " = new()");
                        // AscendingOrder is given order, the index of the first option in any
                        // direction, not just ascending ones.
                        sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", FormGeneratorUtils.AddVariableReference(this, "GridOrder"), order));
                        sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", FormGeneratorUtils.AddVariableReference(this, "GridOrder"), descendingOrder));
                        sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", FormGeneratorUtils.AddVariableReference(this, "GridOrder"), gridAttributesIndex));
                        sb.AppendLine("&" + FormGeneratorUtils.AddVariableReference(this, "GridOrders") + ".Add(&" + FormGeneratorUtils.AddVariableReference(this, "GridOrder") + ")");
                    }
                }
            }
        }

        #endregion 

        #region Public Methods

        // Bound to the ExportEvent MethodDef through the implementer attribute; the three public
        // report methods differ only in the ReportTypes key they pass.
        [BaseDesignerNodeMethodImplementerAttribute("ExportEvent")]
        public string GenerateExportEvent()
        {
            return GenerateReportEvent(ReportTypes.EXPORTED);
        }

        [BaseDesignerNodeMethodImplementerAttribute("ExportToCsvEvent")]
        public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.EXPORTED_CSV);
        }

        [BaseDesignerNodeMethodImplementerAttribute("ImportFromCsv")]
        public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.IMPORTED_CSV);
        }

        // Looks up the generator stored for the report type in ExportGenerators and returns its
        // report code as a string, or null when that entry is null.
        private string GenerateReportEvent(ReportTypes exportAction)
        {
            // The entry is cast to ImportExportGenerator, so every non-null value stored for these
            // report types must be of that type or the cast throws.
            ImportExportGenerator exportGenerator = (ImportExportGenerator)ExportGenerators[exportAction];
            if (exportGenerator != null)
            {
                return (string)exportGenerator.GetReportCode();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementerAttribute("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            // The column order handler is emitted only when runtime column reordering resolves to
            // Yes; any other value returns null instead of code.
            if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
            {
                StringBuilder sb = new StringBuilder();
                AppendOrderUpdateFromOptionsValue(this, sb);

                return sb.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementerAttribute("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            // Same check as in the grid start event, so this handler appears only when the
            // order-by control setup was emitted.
            if (!ShouldGenerateOrderByUserControl())
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            // The generated handler copies the control's selected order into OrderedBy, the
            // variable the grid sorts by.
            sb.AppendLine("&" + FormGeneratorUtils.AddVariableReference(this, "OrderedBy") + " = &" + FormGeneratorUtils.AddVariableReference(this, "SelectedOrderBy"));
            // On web UI providers that show the order-by UI, the choice is also copied into
            // GridSettingsOrderedBy so both stay the same.
            if (FormGeneratorUtils.IsWeb(UIProvider) && ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + FormGeneratorUtils.AddVariableReference(this, "GridSettingsOrderedBy") + " = &" + FormGeneratorUtils.AddVariableReference(this, "OrderedBy"));
            }
            GridType_Enum gridType = base.GridType;
            // settings is not null here, since ShouldGenerateOrderByUserControl returned true and
            // reads the same settings.
            var settings = ((WebFormNode)this.RootNode).GetSettingsProperties<WebPanelDesignerSettings>();
            // Grids with no base table, data provider grids and the default grid type reset
            // CurrentPage to 1 themselves when the pattern is GoToFirstPage, then refresh.
            if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
            {
                if (settings.NavigationPattern == "GoToFirstPage")
                {
                    sb.AppendLine("&" + FormGeneratorUtils.AddVariableReference(this, "CurrentPage") + " = 1");
                }
                sb.AppendLine(FormGeneratorUtils.AddNodeMethodReference(this, "Grid") + ".Refresh()");
            }
            else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) && settings.NavigationPattern == "GoToFirstPage")
            {
                sb.AppendLine(FormGeneratorUtils.AddNodeMethodReference(this, "Grid") + ".FirstPage()");
            }
            else
            {
                // All other cases, such as a base-table grid with another navigation pattern, just
                // refresh in place and keep the current page.
                sb.AppendLine(FormGeneratorUtils.AddNodeMethodReference(this, "Grid") + ".Refresh()");
            }
            return sb.ToString();
        }

        #endregion 

    }
}

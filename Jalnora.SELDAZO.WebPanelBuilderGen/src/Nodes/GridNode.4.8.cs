/*
 * Builds the abstract webform markup for a grid node and sets the grid properties it carries.
 * GetGridAbstractWebForm collects the properties into a dictionary from the designer settings and
 * the node's own flags. It may open a container table, then emits the grid with an optional
 * row-selection checkbox column followed by the column markup. Finally it closes the container,
 * adding footer and column filter rows. The helper predicates look at the FiltersNode and
 * GridColumnsNode children to decide whether the container table is needed. The class attributes
 * register variables, controls and events whose name templates contain {InternalName}.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Jalnora.Architecture.UI.Framework.TypeConverters;
using Jalnora.Architecture.UI.Framework.UITypeEditors;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Design;
using Jalnora.SELDAZO.Common.ExtendProperties.CustomTypeConverters;
using Jalnora.SELDAZO.Common.ExtendProperties.UITypeEditors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
   ///  Class that represents a grid.
   /// </summary>
    [VariableDef(GridNode.SelectedOrderBy, VariableVisibilityType_Enum.Lineal, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef(GridNode.GridOrderVar, VariableVisibilityType_Enum.Lineal, "GridOrder_{InternalName}", true)]
    [VariableDef(GridNode.GridOrdersVar, VariableVisibilityType_Enum.Lineal, "GridOrders_{InternalName}", true)]
    [ControlDef(GridNode.ExportCsvControlCtl, ControlType_Enum.Control, ControlVisibilityType_Enum.Lineal, "ExportToCsv_{InternalName}")]
    [ControlDef(GridNode.ImportCsvControlCtl, ControlType_Enum.Control, ControlVisibilityType_Enum.Lineal, "ImportFromCsvControl_{InternalName}")]
    [ControlDef(GridNode.ColumnFilterSectionsCtl, ControlType_Enum.Control, ControlVisibilityType_Enum.Lineal, "ColumnFilterSections_{InternalName}")]
    [ControlDef(GridNode.FreezeColumnTitlesControlContainerCtl, ControlType_Enum.Control, ControlVisibilityType_Enum.Lineal, "FreezeColumnTitlesContainer_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Lineal, "Export_{InternalName}")]
    [ VariableDef(GridNode.FreezeColumnTitlesVar, VariableVisibilityType_Enum.Lineal, "FreezeColumnTitles_{InternalName}", true ) ]
    [ VariableDef(GridNode.GridMetadataVar, VariableVisibilityType_Enum.Lineal, "GridMetadata_{InternalName}", true ) ]
    [VariableDef(GridNode.ExcelFileNameVar, VariableVisibilityType_Enum.Lineal, "ExcelFileName_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true)]
    [VariableDef(GridNode.ErrorVariable, VariableVisibilityType_Enum.Lineal, "ExcelErr_{InternalName}", true)]
    [VariableDef(GridNode.GridMetadataColumnGroupVar, VariableVisibilityType_Enum.Lineal, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef(GridNode.SelectedColumnOrderVar, VariableVisibilityType_Enum.Lineal, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef(GridNode.GridMetadataColumnVar, VariableVisibilityType_Enum.Lineal, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef(GridNode.GridMetadataActionGroupVar, VariableVisibilityType_Enum.Lineal, "GridMetadataActionGroup_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Lineal, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Lineal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Lineal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Lineal, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Lineal, "ExtendedGridUC_{InternalName}")]
    [ControlDef("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, ControlVisibilityType_Enum.Lineal, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Lineal, "ExtendedGridUC_{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.LinealAndGeneratedEvent, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Lineal, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Lineal, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Lineal, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Lineal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Lineal, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Lineal, "'E_HideShowColumns({InternalName})'", true)]
    public class GridNode : BaseGridNode, Jalnora.SELDAZO.Common.IGrid, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.Common.IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Constants
        // Passed to GetRefControlName to build the name of the grid control itself.
        public const string GridSuffix = "Grid" ;
        // These internal and private names are the keys used in the VariableDef and ControlDef
        // attributes on the class, so renaming one means changing the matching attribute key as
        // well.
        internal const string SelectedOrderBy = "SelectedOrderBy" ;
        internal const string GridOrderVar = "GridOrder" ;
        internal const string GridOrdersVar = "GridOrders" ;
        private const string FreezeColumnTitlesControlContainerCtl = "FreezeColumnTitlesControlContainer";
        internal const string ColumnFilterSectionsCtl = "ColumnFilterSections";
        internal const string FreezeColumnTitlesVar = "FreezeColumnTitles";
        #region RenderingSectionNames
        // Passed to GetRefControlName to name the container table that wraps the grid when extra
        // sections are rendered.
        private const string TableGridContainer = "TableGridContainer";
        #endregion
        internal const string ExportCsvControlCtl = "ExportToCsvControl" ;
        internal const string ImportCsvControlCtl = "ImportFromCsvCtl" ;
        internal const string GridMetadataVar = "GridMetadata";
        internal const string ExcelFileNameVar = "ExcelFileName";
        internal const string ErrorVariable = "ErrorMesasge";
        internal const string GridMetadataColumnGroupVar = "GridMetadataColumnGroup";
        internal const string SelectedColumnOrderVar = "SelectedColumnOrder";
        internal const string GridMetadataColumnVar = "GridMetadataColumn";
        internal const string GridMetadataActionGroupVar = "GridMetadataActionGroup";
        #endregion

        /// <summary>
        /// Returns the grid rendering abstract webform.
        /// </summary>
        /// <param name="webFormPart">The webform part</param>
        /// <param name="orders">The linked line of the orders</param>
        /// <param name="conditions">The linked line of the conditions.</param>
        /// <param name="maxRows">The max rows of the grid.</param>
        /// <returns>The string representing the grid rendering abstract webform.</returns>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The root is cast to FormDesignerPart to read the WebPanelDesignerSettings; if the
            // root is some other type, the cast throws InvalidCastException.
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart) GetRoot()).GetSettingsProperties<WebPanelDesignerSettings>();

            // The capacity of 2 is only the starting size; the dictionary grows as the steps below
            // add keys. Because Add throws on a duplicate key, no two steps may add the same key.
            Dictionary<string, object> proeprties = new Dictionary<string, object>(2);

            // The checks run in priority order: row selection wins and forces Sortable false with
            // BackStyle 3, then DisableGridSorting, and only then the SortableGrids setting. For
            // example, with row selection on and SortableGrids true, the grid still gets Sortable
            // false.
            if (ShouldIncludeRowSelection())
            {
                proeprties.Add("Sortable", false);
                proeprties.Add("BackStyle", 3);
            }
            else if (webPanelDesignerSettings.DisableGridSorting)
            {
                proeprties.Add("Sortable", false);
            }
            else
            {
                proeprties.Add("Sortable", webPanelDesignerSettings.SortableGrids);
            }

            // The helper adds the paging mode entries into this same dictionary, so the keys added
            // later must not clash with the keys it adds.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, proeprties);

            proeprties.Add("AllowSelection", AllowSelection);

            // The collection entry is added only for SDT-based grids.
            if (GridType == GridType_Enum.SDTGrid)
            {
                proeprties.Add("collection", GetSDTCollection());
            }

            // The ControlBaseTable entry needs both a non-null BaseTrn and the WithBaseTable type.
            // The name is qualified relative to the root's module.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                proeprties.Add("ControlBaseTable", BaseTrn.GetQualifiedName(GetRoot().Module));
            }

            proeprties.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop on. Otherwise
            // each flag is added only when it is true, so a false flag leaves its key out instead
            // of storing false.
            if (HasMultipleSelectionDragAndDrop())
            {
                proeprties.Add("AllowDrag", true);
                proeprties.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    proeprties.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    proeprties.Add("AllowDrop", true);
                }
            }

            StringBuilder html = new StringBuilder();

            // The grid parameters start as the DrawSelection value. When AllowSelection is set,
            // that value is prefixed with "Grid_AllowSelection " and a space.
            string parameters = DrawSelection.ToString();
            if (AllowSelection)
            {
                parameters = "Grid_AllowSelection " + parameters;
            }

            // If any of these seven conditions holds, the grid is wrapped in a container table and
            // placed in a row of it. The same condition is checked again after the grid to close
            // that row and table, so the two checks must stay identical.
            if (ShouldIncludeHeaderEdit() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeFooterSection())
            {
                html.Append(WebLayoutHelper.TableOpen(GetRefControlName(TableGridContainer), webPanelDesignerSettings.TableGridContainerClass));
                html.Append(WebLayoutHelper.BeginRow());
                if (ShouldIncludeHeaderEdit())
                {
                    // With header edit, the CheckAll variable gets a row of its own above the
                    // grid. That row is closed and a new row is opened for the grid.
                    Dictionary<string,object> checkAllHeaderEdditProperties  = new Dictionary<string, object>();
                    // labelPosition None renders the CheckAll variable without a label.
                    checkAllHeaderEdditProperties["labelPosition"] = "None";
                    html.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), webPanelDesignerSettings.CheckAllClass, "", null, checkAllHeaderEdditProperties));
                    html.Append(WebLayoutHelper.EndRow());
                    html.Append(WebLayoutHelper.BeginRow());
                }
            }

            // The Unique entry applies only to base-table grids. It must be added before
            // BeginSimpleGrid receives the dictionary.
            if (GridType == GridType_Enum.WithBaseTable)
            {
                UniqueHelper.AddUniquePropertyIfNeeded(Unique, proeprties);
            }

            // The grid is opened with the collected properties, so every property has to be in the
            // dictionary by this point.
            html.Append(WebLayoutHelper.BeginSimpleGrid(GetRefControlName(GridSuffix), parameters, conditions, orders, proeprties));

            // The ItemSelected checkbox column is emitted before the other columns, so it appears
            // first. It has a fixed width of 20, auto-resize off and a height of 17.
            if (ShouldIncludeRowSelection())
            {
                Dictionary<string, object> itemSelectedProperties = new Dictionary<string, object>();
                itemSelectedProperties["ColAutoResize"] = false;
                itemSelectedProperties["ColWidth"] = 20;
                itemSelectedProperties["Height"] = 17;
                itemSelectedProperties["ColVisible"] = true;
                itemSelectedProperties["ColumnClass"] = webPanelDesignerSettings.ColumnClassEdit;
                html.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, itemSelectedProperties));
            }

            // The column markup from the GridColumnsNode child goes between the optional selection
            // column and the end of the grid.
            html.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            html.Append(WebLayoutHelper.EndGrid());

            // This closes the row and table opened above, under the same condition that opened
            // them.
            if (ShouldIncludeHeaderEdit() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeFooterSection())
            {
                html.Append(WebLayoutHelper.EndRow());
                // The footer gets its own row after the grid row, still inside the container
                // table.
                if (ShouldIncludeFooterSection())
                {
                    html.Append(WebLayoutHelper.BeginRow());
                    AppendFooterSection(html);
                    html.Append(WebLayoutHelper.EndRow());
                }
                // Column filter sections are appended inside the container table, after the footer
                // row.
                if (GridContainsColumnFilters())
                {
                    AppendColumnFilterSections(html);
                }
                // Closes the container table opened before the grid.
                html.Append(WebLayoutHelper.TableClose());
            }

            return html.ToString();
        }

        // Returns true only when a FiltersNode child exists and returns a non-empty set of filters
        // for the given item.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return filtersNode != null && !filtersNode.GetColumnFiltersForColumn(item).IsEmpty();
        }
        // Each grid item that has column filters gets its own row. That row holds a table named
        // after the item's TableName, with one row per filter variable drawn by
        // FilterVariableNode.Render. Items without filters produce no markup. The only call site
        // runs when GridContainsColumnFilters is true, which requires a FiltersNode child.
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();

            foreach (IGridItem col in GridItems)
            {
                IEnumerable<VariableNode> variables = filtersNode.GetColumnFiltersForColumn(col);
                if (!variables.IsEmpty())
                {
                    sb.Append(WebLayoutHelper.BeginRow());
                    sb.Append(WebLayoutHelper.TableOpen((col).TableName, "K2BT_GridColumnFilterSection"));
                    foreach (var variable in variables)
                    {
                        sb.Append(WebLayoutHelper.BeginRow());
                        FilterVariableNode.Render(variable, sb);
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                    sb.Append(WebLayoutHelper.TableClose());
                    sb.Append(WebLayoutHelper.EndRow());
                }
            }
        }

        /// <summary>
        /// Determines if any grid column contains Column Filter
        /// </summary>
        /// <returns></returns>
        public bool GridContainsColumnFilters()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            // When there is no FiltersNode child, the null-conditional chain yields null and the
            // result falls back to false.
            return filtersNode?.ContainsColumnFilters() ?? false;
        }

        public bool ContainsOverflowActionMenu()
        {
            // Returns true when any action among the columns has an OverflowActionMenu value other
            // than "Never". If the columns child or its action list is missing, the comparison
            // with true gives false.
            return GetChildByType<GridColumnsNode>()
                ?.GetChildrenByType<ActionNode>()
                             ?.Any(a => a.OverflowActionMenu != "Never") == true;
        }

        /// <summary>
        /// Determines if any grid column contains Action Groups
        /// </summary>
        /// <returns></returns>
        public bool ContainsActionGroups()
        {
            // Returns true when the columns child holds at least one ActionGroupNode. If either is
            // missing, the comparison with true gives false.
            return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any() == true;
        }
    }
}

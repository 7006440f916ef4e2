/*
 * Builds the abstract web-form markup for a grid. GetGridAbstractWebForm collects layout
 * attributes from designer settings and the node's own flags, and may wrap the grid in a container
 * table that can hold a check-all row. It then writes the simple grid with an optional
 * row-selection checkbox column and the columns node's markup. Finally it closes the container,
 * adding an extended grid control row and column filter rows when needed. The helper predicates
 * below decide whether the container is needed; the same condition is tested before and after the
 * grid, so opening and closing the table stay paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Core;
using Artech.Core.Helpers;
using Artech.Udm.Framework;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Converters;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.UIEditor;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Wwd;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.GXplorer.Common;
using Artech.Genexus.Common.Search;
using Artech.Genexus.Common.EntityDesigner.Controls;
using Artech.Genexus.Common.Helpers;
using LanviRa.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.Common.Controls.UITypeEditors;
using Jalnora.SELDAZO.Common.PropertyDescriptors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a logical name with a generated name template built on {InternalName},
	// so two grids in the same object produce distinct control, variable and event names.
	[MethodDef("SwitchToGridView", MethodType_Enum.UpdateEventHandler, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.ModifiableText, ControlVisibilityType_Enum.NotEditable, "SELDAZOSelectColumns{InternalName}")]
    [MethodDef("ImportFromCsv", MethodType_Enum.UpdateEventHandler, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.ModifiableText, ControlVisibilityType_Enum.NotEditable, "ImportFromCsvControl_{InternalName}")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.UpdateEventHandler, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.ModifiableText, ControlVisibilityType_Enum.NotEditable, "ExportToCsv_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.ModifiableText, ControlVisibilityType_Enum.NotEditable, "ColumnFilterSections_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.ModifiableText, ControlVisibilityType_Enum.NotEditable, "Export_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.ModifiableText, ControlVisibilityType_Enum.NotEditable, "ExtendedGridUC_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.ModifiableText, ControlVisibilityType_Enum.NotEditable, "ExtendedGridUC_{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.ModifiableText, ControlVisibilityType_Enum.NotEditable, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.UpdateSubroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.UpdateSubroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.UpdateSubroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.UpdateEventHandler, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.UpdateSubroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.UpdateEventHandler, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.UpdateEventHandler, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.UpdateEventHandler, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.UpdateEventHandler, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{		
		/// <summary>
        /// Gets the abstract HTML representing a grid in a web resource.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Designer-level settings supply the sorting defaults, CSS classes and checkbox image
            // used throughout this method.
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> webLayoutAttributes = new Dictionary<string, object>();
            Dictionary<string, object> simpleGridVariableAttributes, simpleGridColumnAttributes;
            StringBuilder sb = new StringBuilder();

            // Row selection takes precedence over the settings: Sortable is forced to false and
            // BackStyle set to 3. Otherwise DisableGridSorting forces false, and only when neither
            // applies does GridSortable decide. For example, with row selection on and
            // GridSortable true, Sortable is still false.
            if (ShouldIncludeRowSelection())
            {
                webLayoutAttributes.Add("Sortable", false);
                webLayoutAttributes.Add("BackStyle", 3);
            }
            else if (settings.DisableGridSorting)
            {
                webLayoutAttributes.Add("Sortable", false);
            }
            else
            {
                webLayoutAttributes.Add("Sortable", settings.GridSortable);
            }

            // Paging properties go into the same dictionary, which BeginSimpleGrid consumes
            // further down.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, webLayoutAttributes);

            webLayoutAttributes.Add("AllowSelection", AllowSelection);

            // Only SDT-based grids get a collection attribute.
            if (GridType == GridType_Enum.SDTGrid)
            {
                webLayoutAttributes.Add("collection", GetSDTCollection());
            }

            // A base table is added only when a base transaction exists and the grid type is
            // WithBaseTable; other grid types never get ControlBaseTable.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                webLayoutAttributes.Add("ControlBaseTable", BaseTrn.GetBaseTable(FormDesignerPart.Model));
            }

            webLayoutAttributes.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop enables both drag and drop regardless of AllowDrag
            // and AllowDrop. Otherwise each flag is added on its own. When a flag is off, its key
            // is left out rather than set to false.
            if (HasMultipleSelectionDragAndDrop())
            {
                webLayoutAttributes.Add("AllowDrag", true);
                webLayoutAttributes.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    webLayoutAttributes.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    webLayoutAttributes.Add("AllowDrop", true);
                }
            }

            // When selection is allowed, the selection class is prepended to the theme class; a
            // theme class of "Grid" becomes "Grid_AllowSelection Grid".
            string gridClass = GridThemeClass.ToString();
            if (AllowSelection)
            {
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // Any one of these seven conditions opens a container table with a first row that will
            // hold the grid. The same expression is repeated after EndSimpleGrid so the table is
            // closed exactly when it was opened here.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGenerateExtendedGridUC())
            {
                sb.AppendLine(WebLayoutHelper.BeginTable(SELDAZOControl("TableGridContainer"), settings.TableGridContainerClass));
                sb.AppendLine(WebLayoutHelper.BeginRow());

                // The check-all checkbox sits in its own row with its label hidden; a fresh row is
                // then begun, so the grid still ends up inside an open row.
                if (ShouldIncludeCheckAll())
                {
                    simpleGridVariableAttributes = new Dictionary<string, object>();
                    simpleGridVariableAttributes["labelPosition"] = "None";

                    sb.AppendLine(WebLayoutHelper.Variable(SELDAZOVariable("CheckAll"), settings.CheckBoxImage, string.Empty, null, simpleGridVariableAttributes));
                    sb.AppendLine(WebLayoutHelper.EndRow());
                    sb.AppendLine(WebLayoutHelper.BeginRow());
                }
            }

            // The unique property is only considered for base-table grids, and the helper decides
            // whether to add it.
            if (GridType == GridType_Enum.WithBaseTable)
            {
                UniqueHelper.AddUniquePropertyIfNeeded(Unique, webLayoutAttributes);
            }

            // webLayoutAttributes must be complete at this point; nothing added to it later would
            // reach the grid.
            sb.AppendLine(WebLayoutHelper.BeginSimpleGrid(SELDAZOControl("Grid"), gridClass, conditions, orders, webLayoutAttributes));

            // The row-selection checkbox column is fixed at width 20 and height 17, with no
            // auto-resize. It comes first, so it precedes all user-defined columns.
            if (ShouldIncludeRowSelection())
            {
                simpleGridColumnAttributes = new Dictionary<string, object>();
                simpleGridColumnAttributes["ColAutoResize"] = false;
                simpleGridColumnAttributes["ColWidth"] = 20;
                simpleGridColumnAttributes["Height"] = 17;
                simpleGridColumnAttributes["ColVisible"] = true;
                simpleGridColumnAttributes["ColumnClass"] = settings.ColumnClass;

                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(SELDAZOVariable("ItemSelected"), "CheckBoxInGrid", "", null, simpleGridColumnAttributes));
            }

            // Column markup comes from the columns child node and is placed between the grid's
            // begin and end tags.
            sb.AppendLine(GetChildByType<GridColumnsNode>().GetOpenGX(webFormPart));
            sb.AppendLine(WebLayoutHelper.EndSimpleGrid());

            // Rows and the table are closed here whenever the surrounding table was opened above.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGenerateExtendedGridUC())
            {
                // This closes the row that holds the grid, whichever of the two BeginRow calls
                // opened it. The extended grid row and the filter rows must follow before EndTable
                // so they stay inside the container.
                sb.AppendLine(WebLayoutHelper.EndRow());

                if (ShouldGenerateExtendedGridUC())
                {
                    sb.AppendLine(WebLayoutHelper.BeginRow());
                    AppendExtendedGridUC(sb);
                    sb.AppendLine(WebLayoutHelper.EndRow());
                }

                if (GridContainsColumnFilters())
                {
                    AppendColumnFilterSections(sb);
                }

                sb.AppendLine(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }
		
		// Returns false when the node has no filters child; otherwise true if at least one column
		// filter is attached to the given grid item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            var filters = GetChildByType<FiltersNode>();
            if (filters == null)
            {
                return false;
            }
            return !filters.GetColumnFiltersForColumn(item).IsEmpty();
        }
		
		/// <summary>
        /// Appends the column filter section for each filtered column.
        /// </summary>
        /// <param name="sb">String with code to be used as modification to the GX when generating the Web.</param>
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            // Reached only when GridContainsColumnFilters is true, which requires a filters child,
            // so filters is non-null here. Grid items with no column filters produce no markup.
            FiltersNode filters = GetChildByType<FiltersNode>();
            foreach (IGridItem item in GridItems)
            {
                IEnumerable<VariableNode> columnFilters = filters.GetColumnFiltersForColumn(item);
                if (columnFilters.IsEmpty())
                {
                    continue;
                }

                // Each filtered column gets one container row holding a table named by the item's
                // filter section control, with each filter in its own inner row. A column with two
                // filters yields one outer row, one table and two inner rows.
                sb.AppendLine(WebLayoutHelper.BeginRow());
                sb.AppendLine(WebLayoutHelper.BeginTable(item.ColumnFilterSectionControl, "K2BT_GridColumnFilterSection"));

                foreach (var filter in columnFilters)
                {
                    sb.AppendLine(WebLayoutHelper.BeginRow());
                    filter.AppendTextNode(sb);
                    sb.AppendLine(WebLayoutHelper.EndRow());
                }

                sb.AppendLine(WebLayoutHelper.EndTable());
                sb.AppendLine(WebLayoutHelper.EndRow());
            }
        }
		
        public bool GridContainsColumnFilters()
        {
            // With no filters child the grid has no column filters, so false is returned.
            FiltersNode filters = GetChildByType<FiltersNode>();
            return filters != null ? filters.ContainsColumnFilters() : false;
        }

        public bool ContainsOverflowActionMenu()
        {
            // True when at least one action under the columns node has an OverflowMenu value other
            // than "Never". The null-conditional chain yields false when there is no columns node
            // or no action list.
            return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => a.OverflowMenu != "Never") ?? false;
        }

        public bool ContainsActionGroups()
        {
            // True when the columns node has at least one action group child. A missing columns
            // node or missing list falls through to false.
            return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any() ?? false;
        }
	}
}

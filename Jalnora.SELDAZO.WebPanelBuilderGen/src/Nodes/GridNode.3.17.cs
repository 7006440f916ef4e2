/*
 * Builds the abstract web-form markup for a grid node. It first gathers grid attributes (sorting,
 * paging, selection, SDT collection, base table, row limit, drag and drop). It then emits the grid
 * and its columns. When features such as select-all, an order-by control, aggregations, column
 * filters, an overflow action menu, action groups or a paging bar are present, it wraps the grid
 * in a container table and adds trailing rows for the paging bar and the column filter sections.
 * Small predicates that query the FiltersNode and GridColumnsNode children decide which of these
 * extras appear.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Handlers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers.UserControl;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Props;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Types;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.GridHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.SecurityCommands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Handlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template declared below embeds the {InternalName} placeholder, so the generated
    // controls, events, subroutines and variables carry this grid's internal name.
    [ControlDef("ColumnFilterSections", ControlType_Enum.GeneralContent, ControlVisibilityType_Enum.PrivateAnonymous, "ColumnFilterSections_{InternalName}")]
    [MethodDef("SelectColumns", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.PrivateAnonymous, "'E_SelectColumns({InternalName})'")]
    [ControlDef("SelectColumns", ControlType_Enum.GeneralContent, ControlVisibilityType_Enum.PrivateAnonymous, "K2BSelectColumns{InternalName}")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateAnonymous, "'E_HideShowColumns({InternalName})'")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.PrivateAnonymous, "'ExportToCsv_{InternalName}'")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.GeneralContent, ControlVisibilityType_Enum.PrivateAnonymous, "ExportToCsv_{InternalName}")]
    [MethodDef("ExportEvent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.PrivateAnonymous, "'Export_{InternalName}'")]
    [ControlDef("ExportControl", ControlType_Enum.GeneralContent, ControlVisibilityType_Enum.PrivateAnonymous, "Export_{InternalName}")]
    [MethodDef("ImportFromCsv", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.PrivateAnonymous, "'ImportFromCsv_{InternalName}'")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.GeneralContent, ControlVisibilityType_Enum.PrivateAnonymous, "ImportFromCsvControl_{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.PublicAnonymous, "'ToggleContentView_{InternalName}'")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.GeneralContent, ControlVisibilityType_Enum.PrivateAnonymous, "ExtendedGridUC_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.GeneralContent, ControlVisibilityType_Enum.PrivateAnonymous, "ExtendedGridUC_{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PrivateAnonymous, "GridMetadataColumnGroup_{InternalName}", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.PrivateAnonymous, "ExtendedGridUC_{InternalName}.OrderByChanged")]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PrivateAnonymous, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PrivateAnonymous, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PrivateAnonymous, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.PrivateAnonymous, "GridMetadata_{InternalName}", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.PrivateAnonymous, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.GeneralContent, ControlVisibilityType_Enum.PrivateAnonymous, "FreezeColumnTitlesContainer_{InternalName}")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateAnonymous, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateAnonymous, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.PrivateAnonymous, "{InternalName}.OnLineActivate")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PrivateAnonymous, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PrivateAnonymous, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PrivateAnonymous, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PrivateAnonymous, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PrivateAnonymous, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PrivateAnonymous, "ExcelFileName_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
    {
		// Returns the grid markup as one string. The orders and conditions arguments go unchanged
		// to BeginSimpleGrid, and maxRows becomes the MaxRows attribute.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings webPanelSettings = this.GetSettingsProperties<WebPanelDesignerSettings>();

            // The capacity of 2 is only an initial size; the dictionary grows as more attributes
            // are added below.
            Dictionary<string, object> attributes = new Dictionary<string, object>(2);
            // Row selection takes precedence over the sorting settings: sorting is turned off and
            // BackStyle is set to 3, whatever DisableGridSorting or GridColumnsSortable say.
            if (this.ShouldIncludeRowSelection())
            {
                attributes.Add("Sortable", false);
                attributes.Add("BackStyle", 3);
            }
            else if (webPanelSettings.DisableGridSorting)
            {
                attributes.Add("Sortable", false);
            }
            else
            {
                // Only when there is no row selection and sorting is not disabled does the
                // Sortable value follow the GridColumnsSortable setting.
                attributes.Add("Sortable", webPanelSettings.GridColumnsSortable);
            }

            // The helper fills the same dictionary. Keys added afterwards with Add must not
            // already be present, because Dictionary.Add throws ArgumentException on a duplicate
            // key.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, attributes);
            attributes.Add("AllowSelection", this.AllowSelection);

            // The collection attribute is written only for SDT grids; the other grid types leave
            // it out.
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                attributes.Add("collection", this.GetSDTCollection());
            }

            // ControlBaseTable needs both a base transaction and the WithBaseTable grid type. Its
            // name is qualified relative to the current web form.
            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                attributes.Add("ControlBaseTable", this.BaseTrn.GetFullyQualifiedNameInOwner(this.GetCurrentWebForm()));
            }

            attributes.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
            // only when its own property is true, so a false value is never written.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                attributes.Add("AllowDrag", true);
                attributes.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                {
                    attributes.Add("AllowDrag", true);
                }

                if (this.AllowDrop)
                {
                    attributes.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();
            // With selection allowed, the class is prefixed; for example a grid class of "Grid"
            // becomes "Grid_AllowSelection Grid".
            string gridClass = this.GridClass.ToString();
            if (this.AllowSelection)
            {
                gridClass = "Grid_AllowSelection " + gridClass;
            }

            // This condition must stay identical to the one after EndSimpleGrid, or the container
            // table and row opened here would be left unclosed, or closed without being opened.
            if (this.ShouldIncludeSelectAll() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations()
                || this.GridContainsColumnFilters() || this.ContainsOverflowActionMenu() || this.ContainsActionGroups()
                || this.ShouldIncludePagingBar())
            {
                sb.AppendLine(WebLayoutHelper.BeginTable(this.GetControlName("TableGridContainer"), webPanelSettings.GridContainerClass));
                sb.AppendLine(WebLayoutHelper.BeginRow());
                // The select-all checkbox gets a row of its own with no label. That row is closed
                // and a new one opened, so the grid sits in the following row.
                if (this.ShouldIncludeSelectAll())
                {
                    Dictionary<string, object> attributesCheckAll = new Dictionary<string, object>();
                    attributesCheckAll["labelPosition"] = "None";
                    sb.AppendLine(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), webPanelSettings.CheckAllClass, "", null, attributesCheckAll));
                    sb.AppendLine(WebLayoutHelper.EndRow());
                    sb.AppendLine(WebLayoutHelper.BeginRow());
                }
            }

            // Unique is added before BeginSimpleGrid because that call is where the attributes
            // dictionary is consumed.
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, attributes);
            }

            sb.AppendLine(WebLayoutHelper.BeginSimpleGrid(this.GetControlName("Grid"), gridClass, conditions, orders, attributes));

            // Row selection column
            if (this.ShouldIncludeRowSelection())
            {
                // The selection checkbox column is emitted before the regular columns, so it is
                // the first grid column, with a fixed width of 20 and auto-resize off.
                Dictionary<string, object> attributesRowSelection = new Dictionary<string, object>();
                attributesRowSelection["ColAutoResize"] = false;
                attributesRowSelection["ColWidth"] = 20;
                attributesRowSelection["Height"] = 17;
                attributesRowSelection["ColVisible"] = true;
                attributesRowSelection["ColumnClass"] = webPanelSettings.SelectionColumnClass;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, attributesRowSelection));
            }

            // The GridColumnsNode child is dereferenced without a null check, so a grid must have
            // one here. The action predicates below, by contrast, tolerate its absence.
            sb.AppendLine(this.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            sb.AppendLine(WebLayoutHelper.EndSimpleGrid());

            // Closes the row holding the grid. The paging bar and then the column filter sections
            // follow as further rows before the container table is closed.
            if (this.ShouldIncludeSelectAll() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations()
                || this.GridContainsColumnFilters() || this.ContainsOverflowActionMenu() || this.ContainsActionGroups()
                || this.ShouldIncludePagingBar())
            {
                sb.AppendLine(WebLayoutHelper.EndRow());
                if (this.ShouldIncludePagingBar())
                {
                    sb.AppendLine(WebLayoutHelper.BeginRow());
                    this.AppendPagingBar(sb);
                    sb.AppendLine(WebLayoutHelper.EndRow());
                }

                if (this.GridContainsColumnFilters())
                {
                    // Filter sections exist only inside the container, which this same condition
                    // guarantees is open.
                    this.AppendColumnFilterSections(sb);
                }

                sb.AppendLine(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }
        
		// True only when a FiltersNode child exists and returns at least one column filter for the
		// given item; a missing FiltersNode yields false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            var filters = this.GetChildByType<FiltersNode>();
            return filters != null && !filters.GetColumnFiltersForColumn(item).IsEmpty();
        }

		// For each grid item with column filters, appends one row holding a nested table named
		// after the item, with class K2BT_GridColumnFilterSection, and puts each filter in a row
		// of its own. The FiltersNode is not null-checked, so callers must first confirm
		// GridContainsColumnFilters, as GetGridAbstractWebForm does.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendColumnFilterSections(StringBuilder sb)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();

            // Sections follow the order of GridItems. Items without filters produce no markup at
            // all, not even an empty row.
            foreach (IGridItem item in this.GridItems)
            {
                var itemFilters = filters.GetColumnFiltersForColumn(item);
                if (!itemFilters.IsEmpty())
                {
                    sb.AppendLine(WebLayoutHelper.BeginRow());
                    sb.AppendLine(WebLayoutHelper.BeginTable(item.Name, "K2BT_GridColumnFilterSection"));
                    foreach (var filter in itemFilters)
                    {
                        sb.AppendLine(WebLayoutHelper.BeginRow());
                        filter.AppendWebForm(sb);
                        sb.AppendLine(WebLayoutHelper.EndRow());
                    }
                    sb.AppendLine(WebLayoutHelper.EndTable());
                    sb.AppendLine(WebLayoutHelper.EndRow());
                }
            }
        }

		// Returns false when there is no FiltersNode child; otherwise it delegates to that node.
		// The child is looked up twice, once for the check and once for the call.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GridContainsColumnFilters()
        {
            if (this.GetChildByType<FiltersNode>() == null)
            {
                return false;
            }
            return this.GetChildByType<FiltersNode>().ContainsColumnFilters();
        }

		// An overflow menu is present when any ActionNode directly under the columns node has
		// ActionDisplay "Never". The null-conditional chain turns a missing columns node into
		// false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ContainsOverflowActionMenu()
        {
            return this.GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => a.ActionDisplay == "Never") ?? false;
        }

		// True when the columns node has at least one ActionGroupNode child; a missing columns
		// node yields false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ContainsActionGroups()
        {
            return this.GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any() ?? false;
        }
    }
}

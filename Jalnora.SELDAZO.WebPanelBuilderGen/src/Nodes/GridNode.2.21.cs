/*
 * Builds the layout text for a grid node's web form and answers questions about its column filters
 * and column action children. GetGridAbstractWebForm collects grid properties into a dictionary,
 * optionally opens a wrapping container, then writes the grid itself, its columns (rendered by the
 * GridColumnsNode child) and any trailing add-method and column-filter blocks. The wrapping
 * container appears when at least one feature that needs controls around the grid is present, and
 * that decision is tested again before closing it. The class attributes declare the controls,
 * events, subroutines and variables the grid contributes, each named from a template that embeds
 * the node's InternalName.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Algorithms;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Encoding;
using Jalnora.SELDAZO.Common.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // Each ControlDef, MethodDef and VariableDef pairs a key with a name template containing
  // {InternalName}, so two grids on one panel get distinct generated names; note the
  // ExtendedGridUC and OrderByUC keys share the same template and so resolve to the same name.
  [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
                  InternalNameVisible = true,
                  InternalNameDescription = "Name",
                  CaptionProperties = "InternalName",
                  ManagesChildrenSet = true)]
  [ControlDef("ExtendedGridUC", ControlType_Enum.LOCATION, ControlVisibilityType_Enum.PUBLIC, "ExtendedGridUC_{InternalName}")]
  [ControlDef("ImportFromCsvCtl", ControlType_Enum.LOCATION, ControlVisibilityType_Enum.PUBLIC, "ImportFromCsvControl_{InternalName}")]
  [ControlDef("ExportToCsvControl", ControlType_Enum.LOCATION, ControlVisibilityType_Enum.PUBLIC, "ExportToCsv_{InternalName}")]
  [ControlDef("ExportControl", ControlType_Enum.LOCATION, ControlVisibilityType_Enum.PUBLIC, "Export_{InternalName}")]
  [ControlDef("SelectColumns", ControlType_Enum.LOCATION, ControlVisibilityType_Enum.PUBLIC, "SELDAZOSelectColumns{InternalName}")]
  [ControlDef("OrderByUC", ControlType_Enum.LOCATION, ControlVisibilityType_Enum.PUBLIC, "ExtendedGridUC_{InternalName}")]
  [ControlDef("ColumnFilterSections", ControlType_Enum.LOCATION, ControlVisibilityType_Enum.PUBLIC, "ColumnFilterSections_{InternalName}")]
  [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.LOCATION, ControlVisibilityType_Enum.PUBLIC, "FreezeColumnTitlesContainer_{InternalName}")]
  [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.SECURITY, "'U_OnLineActivate({InternalName})'", true)]
  [MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "{InternalName}.OnLineActivate", true)]
  [MethodDef("ColumnOrderChanged", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
  [MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
  [MethodDef("ImportFromCsv", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'ImportFromCsv_{InternalName}'", true)]
  [MethodDef("ExportToCsvEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'ExportToCsv_{InternalName}'", true)]
  [MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'Export_{InternalName}'", true)]
  [MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ToggleContentView_{InternalName}'", true)]
  [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
  [MethodDef("ApplyGridConfiguration", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'E_ApplyGridConfiguration({InternalName})'", true)]
  [MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'E_HideShowColumns({InternalName})'", true)]
  [MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'E_SelectColumns({InternalName})'", true)]

  [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.INTERNAL, "FreezeColumnTitles_{InternalName}", true)]
  [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.INTERNAL, "ExcelErr_{InternalName}", true)]
  [VariableDef("GridOrder", VariableVisibilityType_Enum.INTERNAL, "GridOrder_{InternalName}", true)]
  [VariableDef("GridOrders", VariableVisibilityType_Enum.INTERNAL, "GridOrders_{InternalName}", true)]
  [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.INTERNAL, "SelectedOrderBy_{InternalName}", true)]
  [VariableDef("GridMetadata", VariableVisibilityType_Enum.INTERNAL, "GridMetadata_{InternalName}", true)]
  [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.INTERNAL, "GridMetadataActionGroup_{InternalName}", true)]
  [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.INTERNAL, "GridMetadataColumn_{InternalName}", true)]
  [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.INTERNAL, "GridMetadataColumnGroup_{InternalName}", true)]
  [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.INTERNAL, "SelectedColumnOrder_{InternalName}", true)]
  [VariableDef("ExcelFileName", VariableVisibilityType_Enum.INTERNAL, "ExcelFileName_{InternalName}", true)]
  public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
  {
    // Assembles the grid markup as a string: orders and conditions pass straight into
    // BeginSimpleGrid, and maxRows becomes the MaxRows grid property. The output order is optional
    // container start, optional check-all variable, grid begin, optional row-selection column,
    // column markup, grid end, then add methods and column filter sections inside the container.
    protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
    {
      WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
      // Dictionary.Add throws on a repeated key, so every branch below adds each key at most once;
      // the capacity of 2 is only a starting size and the dictionary grows as needed.
      Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);

      // Row selection takes precedence and turns sorting off with a fixed BackStyle; a native grid
      // render also turns sorting off; only in the remaining case does sorting follow the
      // AllowReorderColumns setting.
      if (ShouldIncludeRowSelection())
      {
        gridProperties.Add("Sortable", false);
        gridProperties.Add("BackStyle", 3);
      }
      else if (settings.IsNativeGridRender())
      {
        gridProperties.Add("Sortable", false);
      }
      else
      {
        gridProperties.Add("Sortable", settings.AllowReorderColumns);
      }

      ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProperties);
      gridProperties.Add("AllowSelection", AllowSelection);

      // An SDT grid is bound to its collection, while a base-table grid gets ControlBaseTable only
      // when BaseTrn is set; other grid types get neither key.
      if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
      {
        gridProperties.Add("collection", GetSDTCollection());
      }

      if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
      {
        gridProperties.Add("ControlBaseTable", TrnUtils.GetControlBaseTableValue(BaseTrn, Part.Model));
      }

      gridProperties.Add("MaxRows", maxRows);

      // Multiple-selection drag and drop forces both drag and drop on. Otherwise each flag is
      // added independently, and a false flag leaves its key out rather than storing false.
      if (HasMultipleSelectionDragAndDrop())
      {
        gridProperties.Add("AllowDrag", true);
        gridProperties.Add("AllowDrop", true);
      }
      else
      {
        if (AllowDrag)
        {
          gridProperties.Add("AllowDrag", true);
        }

        if (AllowDrop)
        {
          gridProperties.Add("AllowDrop", true);
        }
      }

      StringBuilder sb = new StringBuilder();

      string gridClass = GridClass.ToString();
      // The selection class is prepended, so a GridClass of "Grid" with AllowSelection becomes
      // "Grid_AllowSelection Grid".
      if (AllowSelection)
      {
        gridClass = "Grid_AllowSelection " + gridClass;
      }

      // Any one of these seven features makes the grid sit inside a named container so the extra
      // controls can be laid out around it.
      if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || HasAddMethods())
      {
        sb.Append(ContainerLayout.BeginContainer(GetName("TableGridContainer"), settings.TableRenderingTag));
        sb.Append(LayoutHelper.CreateBlockLine());

        // The check-all variable goes above the grid with its label suppressed, followed by its
        // own line break.
        if (ShouldIncludeCheckAll())
        {
          Dictionary<string, object> variableDefinition = new Dictionary<string, object>();
          variableDefinition["labelPosition"] = "None";

          sb.Append(WebLayoutHelper.Variable(GetName("CheckAll"), settings.DisplayStyle, "", null, variableDefinition));
          sb.Append(CommonLayoutGenerator.EmptyLine());
          sb.Append(LayoutHelper.CreateBlockLine());
        }
      }

      // Added after every other property because the dictionary is consumed by BeginSimpleGrid on
      // the next statement; later additions would not reach the grid definition.
      if (GridType == BaseGridNode.GridType_Enum.WithBaseTable)
      {
        UniqueHelper.AddUniquePropertyIfNeeded(Unique, gridProperties);
      }

      sb.Append(WebLayoutHelper.BeginSimpleGrid(GetName("Grid"), gridClass, conditions, orders, gridProperties));

      // The row-selection checkbox column is written before the columns rendered by
      // GridColumnsNode, so it becomes the first grid column, with a fixed width of 20 and
      // auto-resize off.
      if (ShouldIncludeRowSelection())
      {
        Dictionary<string, object> columnDefinition = new Dictionary<string, object>();
        columnDefinition["ColAutoResize"] = false;
        columnDefinition["ColWidth"] = 20;
        columnDefinition["Height"] = 17;
        columnDefinition["ColVisible"] = true;
        columnDefinition["ColumnClass"] = settings.DisplayStyle;

        sb.Append(WebLayoutHelper.SimpleGridVariable(GetName("ItemSelected"), "CheckBoxInGrid", "", null, columnDefinition));
      }

      GridColumnsNode columnsNode = this.GetChildByType<GridColumnsNode>();
      sb.Append(columnsNode.RenderGridProperties(webFormPart));
      sb.Append(WebLayoutHelper.EndSimpleGrid());

      // This test matches the opening test above, so the container is closed whenever it was
      // opened; keep the two tests in step when changing either.
      if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || HasAddMethods())
      {
        // Add methods are written before the column filter sections, and both stay inside the
        // container opened above.
        sb.Append(CommonLayoutGenerator.EmptyLine());

        if (HasAddMethods())
        {
          sb.Append(LayoutHelper.CreateBlockLine());
          AppendAddMethods(sb);
          sb.Append(CommonLayoutGenerator.EmptyLine());
        }

        if (GridContainsColumnFilters())
        {
          AppendColumnFilterSections(sb);
        }

        sb.Append(ContainerLayout.EndContainer());
      }

      return sb.ToString();
    }

    // Returns false when the grid has no FiltersNode child; otherwise true only when at least one
    // column filter targets the given item.
    internal bool ColumnFiltersExistForColumn(IGridItem item)
    {
      FiltersNode filterNode = this.GetChildByType<FiltersNode>();
      if (filterNode == null)
      {
        return false;
      }

      return !filterNode.GetColumnFiltersForColumn(item).IsEmpty();
    }

    // For each grid item that has column filters, writes one container named by
    // GetColumnFilterSectionName holding each filter on its own line; items without filters
    // produce no output. Callers reach this only after GridContainsColumnFilters returned true,
    // which requires a FiltersNode child, so filterNode is not null here.
    private void AppendColumnFilterSections(StringBuilder sb)
    {
      FiltersNode filterNode = this.GetChildByType<FiltersNode>();
      foreach (var item in GridItems)
      {
        var filters = filterNode.GetColumnFiltersForColumn(item);
        if (!filters.IsEmpty())
        {
          sb.Append(LayoutHelper.CreateBlockLine());
          sb.Append(ContainerLayout.BeginContainer(GetColumnFilterSectionName(item), "K2BT_GridColumnFilterSection"));
          // Each filter is iterated as a VariableNode and written between a block line and an
          // empty line, so consecutive filters stack vertically within the section.
          foreach (VariableNode filter in filters)
          {
            sb.Append(LayoutHelper.CreateBlockLine());
            AppendColumnFilterSection(filter, sb);
            sb.Append(CommonLayoutGenerator.EmptyLine());
          }

          sb.Append(ContainerLayout.EndContainer());
          sb.Append(CommonLayoutGenerator.EmptyLine());
        }
      }
    }

    // False when there is no FiltersNode child; otherwise the filters node decides whether any
    // column filters exist.
    public bool GridContainsColumnFilters()
    {
      FiltersNode filterNode = this.GetChildByType<FiltersNode>();
      return filterNode?.ContainsColumnFilters() ?? false;
    }

    // Reports an overflow action menu when any ActionNode among the grid columns has Visible set
    // to "Never". A missing columns node or action list yields false.
    public bool ContainsOverflowActionMenu()
    {
      bool? result = false;
      GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();
      if (gridColumns != null)
      {
        var actionNodes = gridColumns.GetChildrenByType<ActionNode>();
        if (actionNodes != null)
        {
          result = actionNodes.Any(a => a.Visible == "Never");
        }
      }

      return result ?? false;
    }

    // True as soon as the grid columns contain at least one ActionGroupNode; a missing columns
    // node or an empty list yields false.
    public bool ContainsActionGroups()
    {
      bool? result = false;
      GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();
      if (gridColumns != null)
      {
        var actionGrpNodes = gridColumns.GetChildrenByType<ActionGroupNode>();
        if (actionGrpNodes != null)
        {
          result = actionGrpNodes.Any();
        }
      }

      return result ?? false;
    }
  }
}

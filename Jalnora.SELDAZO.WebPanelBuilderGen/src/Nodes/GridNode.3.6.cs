/*
 * Builds the abstract web form markup for a grid node and answers questions about the node's
 * children that decide the markup's shape. GetGridAbstractWebForm first collects grid properties
 * from the designer settings and the node's own flags. It then wraps the grid in a container tag
 * whenever one of seven predicates holds: check-all, the order-by control, aggregations, column
 * filters, overflow action menus, action groups or a footer. Column markup comes from the
 * GridColumnsNode child, and footer and column filter sections follow the grid inside the same
 * container. The class attributes declare events, subroutines, controls and variables whose names
 * carry an {InternalName} placeholder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Artech.Core;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Framework.Services;
using Artech.Architecture.Language.Service.CSharp;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Exporter;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Descriptors.Properties;
using System.Drawing.Design;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using SdSR = Artech.Genexus.Common.Strings.SR;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Engines;
using Jalnora.SELDAZO.Common.Class.CodeParseHelper;
using Artech.K2Bv3.LanviRaUITypeConverters;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.UITypeConverters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, ControlDef and VariableDef entry pairs an Id with a name pattern in which
	// {InternalName} stands for the node's name. A grid called Orders, for example, yields the
	// control name ExportToCsv_Orders and the variable name GridOrders_Orders.
	[NodeDefinition(Type = "Grid", IsRuleContainer = false,
		BitmapPath = "LanviRa.Resources.Icons, Grid",
		BitmapAssembly = typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	[MethodDef(Id = "SwitchToGridView", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Public, MethodName = "'ToggleContentView_{InternalName}'", IsExpression = true)]
	[ControlDef(Id = "SelectColumns", Type = ControlType_Enum.Child, VisibilityLevel = ControlVisibilityType_Enum.Manual, ControlName = "SELDAZOSelectColumns{InternalName}", IsList = false)]
	[MethodDef(Id = "OnLineActivateSubroutine", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Private, MethodName = "'U_OnLineActivate({InternalName})'", IsExpression = true)]
	[MethodDef(Id = "OnLineActivateEvent", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "{InternalName}.OnLineActivate", IsExpression = true)]
	[ControlDef(Id = "ExtendedGridUC", Type = ControlType_Enum.Child, VisibilityLevel = ControlVisibilityType_Enum.Manual, ControlName = "ExtendedGridUC_{InternalName}", IsList = false)]
	[ControlDef(Id = "ExportToCsvControl", Type = ControlType_Enum.Child, VisibilityLevel = ControlVisibilityType_Enum.Manual, ControlName = "ExportToCsv_{InternalName}", IsList = false)]
	[ControlDef(Id = "ImportFromCsvCtl", Type = ControlType_Enum.Child, VisibilityLevel = ControlVisibilityType_Enum.Manual, ControlName = "ImportFromCsvControl_{InternalName}", IsList = false)]
	[ControlDef(Id = "OrderByUC", Type = ControlType_Enum.Child, VisibilityLevel = ControlVisibilityType_Enum.Manual, ControlName = "ExtendedGridUC_{InternalName}", IsList = false)]
	[ControlDef(Id = "ExportControl", Type = ControlType_Enum.Child, VisibilityLevel = ControlVisibilityType_Enum.Manual, ControlName = "Export_{InternalName}", IsList = false)]
	[MethodDef(Id = "ApplyGridConfiguration", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "'E_ApplyGridConfiguration({InternalName})'", IsExpression = true)]
	[MethodDef(Id = "ExportEvent", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "'Export_{InternalName}'", IsExpression = true)]
	[MethodDef(Id = "OrderByUCClick", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "ExtendedGridUC_{InternalName}.OrderByChanged", IsExpression = true)]
	[MethodDef(Id = "ImportFromCsv", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "'ImportFromCsv_{InternalName}'", IsExpression = true)]
	[MethodDef(Id = "ExportToCsvEvent", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "'ExportToCsv_{InternalName}'", IsExpression = true)]
	[MethodDef(Id = "ColumnOrderChanged", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "ExtendedGridUC_{InternalName}.ColumnOrderChanged", IsExpression = true)]
	[MethodDef(Id = "HideShowColumns", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "'E_HideShowColumns({InternalName})'", IsExpression = true)]
	[MethodDef(Id = "ApplyFreezeColumnTitles", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "'E_ApplyFreezeColumnTitles({InternalName})'", IsExpression = true)]
	[MethodDef(Id = "SelectColumns", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Manual, MethodName = "'E_SelectColumns({InternalName})'", IsExpression = true)]
	[VariableDef(Id = "SelectedColumnOrder", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "SelectedColumnOrder_{InternalName}", IsExpression = true)]
	[VariableDef(Id = "GridMetadataActionGroup", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "GridMetadataActionGroup_{InternalName}", IsExpression = true)]
	[VariableDef(Id = "GridMetadataColumnGroup", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "GridMetadataColumnGroup_{InternalName}", IsExpression = true)]
	[VariableDef(Id = "GridMetadataColumn", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "GridMetadataColumn_{InternalName}", IsExpression = true)]
	[VariableDef(Id = "GridOrders", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "GridOrders_{InternalName}", IsExpression = true)]
	[VariableDef(Id = "GridOrder", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "GridOrder_{InternalName}", IsExpression = true)]
	[ControlDef(Id = "ColumnFilterSections", Type = ControlType_Enum.Child, VisibilityLevel = ControlVisibilityType_Enum.Manual, ControlName = "ColumnFilterSections_{InternalName}", IsList = false)]
	[ControlDef(Id = "FreezeColumnTitlesControlContainer", Type = ControlType_Enum.Child, VisibilityLevel = ControlVisibilityType_Enum.Manual, ControlName = "FreezeColumnTitlesContainer_{InternalName}", IsList = false)]
	[VariableDef(Id = "SelectedOrderBy", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "SelectedOrderBy_{InternalName}", IsExpression = true)]
	[VariableDef(Id = "GridMetadata", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "GridMetadata_{InternalName}", IsExpression = true)]
	[VariableDef(Id = "FreezeColumnTitles", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "FreezeColumnTitles_{InternalName}", IsExpression = true)]
	[VariableDef(Id = "ExcelFileName", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "ExcelFileName_{InternalName}", IsExpression = true)]
	[VariableDef(Id = "ErrorMesasge", Visibility = VariableVisibilityType_Enum.Protected, VariableName = "ExcelErr_{InternalName}", IsExpression = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
    {
        // Returns the grid markup as text built in a StringBuilder. The orders and conditions
        // arguments go straight to BeginSimpleGrid, maxRows becomes the MaxRows property, and
        // webFormPart is passed to the columns node. Every opening control or tag is closed later
        // in the same call, so the markup stays balanced.
        protected override string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {

            WebPanelDesignerSettings settings = this.GetSettingsProperties<WebPanelDesignerSettings>();

            // The capacity of 2 is only a starting size, and the dictionary grows as further
            // properties are added. Keys are added with Add, so each key may appear only once,
            // because Dictionary.Add throws ArgumentException on a duplicate.
            Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);

            // Row selection takes precedence over the settings: sorting is turned off and
            // BackStyle is set to 3, whatever DisableGridSorting or GridSortable say. Without row
            // selection, DisableGridSorting overrides GridSortable.
            if (ShouldIncludeRowSelection())
            {
                gridProperties.Add("Sortable", false);
                gridProperties.Add("BackStyle", 3);
            }
            else if (settings.DisableGridSorting)
            {
                gridProperties.Add("Sortable", false);
            }
            else
            {
                gridProperties.Add("Sortable", settings.GridSortable);
            }

            // The helper adds the paging-mode entries to the same dictionary. Keys added below
            // must not collide with them.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProperties);

            gridProperties.Add("AllowSelection", AllowSelection);

            // An SDT grid is bound to its collection. A grid with a base table gets
            // ControlBaseTable only when BaseTrn is set, so a base-table grid without a
            // transaction gets no such entry.
            if (GridType == GridType_Enum.SDTGrid)
                gridProperties.Add("collection", GetSDTCollection());

            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
                gridProperties.Add("ControlBaseTable", VariableNode.GetGridBaseObjectName(this.BaseTrn, this.Layout));

            gridProperties.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop. Otherwise each
            // flag is added on its own, and only when it is true, so a disallowed direction leaves
            // the key out rather than setting it to false.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                gridProperties.Add("AllowDrag", true);
                gridProperties.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                    gridProperties.Add("AllowDrag", true);

                if (this.AllowDrop)
                    gridProperties.Add("AllowDrop", true);
            }

            StringBuilder sb = new StringBuilder();

            string gridClass = GridClass.ToString();
            // The selection class is put before the configured class. A GridClass of Grid with
            // AllowSelection set yields "Grid_AllowSelection Grid".
            if (AllowSelection)
                gridClass = "Grid_AllowSelection " + gridClass;

            // This condition opens the TableGridContainer tag and a control inside it. The same
            // condition at the closing step must evaluate the same way, or the tags and controls
            // will not balance. The predicates are recomputed there, so the node's children must
            // not change between the two checks.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeGridFooter())
            {
                sb.AppendLine(WebLayoutHelper.BeginTag(GetTag("TableGridContainer"), settings.TableGridContainerClass));
                sb.AppendLine(WebLayoutHelper.BeginControl());

                // The check-all variable gets a control of its own, with its label hidden. That
                // control is closed and a fresh one is opened, so the grid sits in the next cell
                // of the container.
                if (ShouldIncludeCheckAll())
                {
                    Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                    checkAllProperties["labelPosition"] = "None";
                    sb.AppendLine(WebLayoutHelper.Variable(GetTag("CheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
                    sb.AppendLine(WebLayoutHelper.EndControl());
                    sb.AppendLine(WebLayoutHelper.BeginControl());
                }
            }

            // The Unique property is only considered for base-table grids. It has to be added
            // before BeginSimpleGrid, which reads the dictionary.
            if (GridType == GridType_Enum.WithBaseTable)
                UniqueHelper.AddUniquePropertyIfNeeded(Unique, gridProperties);

            sb.AppendLine(WebLayoutHelper.BeginSimpleGrid(GetTag("Grid"), gridClass, conditions, orders, gridProperties));

            // The row selection checkbox is emitted before the columns node's output, so it
            // becomes the grid's first column. It has a fixed 20-pixel width, a height of 17 and
            // auto-resize turned off.
            if (ShouldIncludeRowSelection())
            {
                Dictionary<string, object> dicProperties = new Dictionary<string, object>();

                dicProperties["ColAutoResize"] = false;
                dicProperties["ColWidth"] = 20;
                dicProperties["Height"] = 17;
                dicProperties["ColVisible"] = true;
                dicProperties["ColumnClass"] = settings.InternalGridColumnClass;

                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(GetTag("ItemSelected"), "CheckBoxInGrid", "", null, dicProperties));
            }

            // Column markup is delegated to the GridColumnsNode child, which receives the same
            // webFormPart.
            sb.AppendLine(base.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            sb.AppendLine(WebLayoutHelper.EndSimpleGrid());

            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters()
                || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeGridFooter())
            {
                // This closes the control that holds the grid. The footer and the column filter
                // sections each follow in controls of their own, and EndTag closes
                // TableGridContainer last.
                sb.AppendLine(WebLayoutHelper.EndControl());

                if (ShouldIncludeGridFooter())
                {
                    sb.AppendLine(WebLayoutHelper.BeginControl());
                    AppendGridFooter(sb);
                    sb.AppendLine(WebLayoutHelper.EndControl());
                }

                // AppendColumnFilterSections relies on a FiltersNode child. That holds here
                // because GridContainsColumnFilters returns false when there is none.
                if (GridContainsColumnFilters())
                    AppendColumnFilterSections(sb);

                sb.AppendLine(WebLayoutHelper.EndTag());
            }

            return sb.ToString();
        }

        #region Call/Static methods

        // Returns false when the node has no FiltersNode child. Otherwise returns true when at
        // least one column filter targets the given item.
        internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if(filtersNode == null)
            { return false; }

            return (!(filtersNode.GetColumnFiltersForColumn(item).IsEmpty()));
        }

        // Walks GridItems in order and writes one section tag for each item that has column
        // filters, leaving out items without filters. Each filter's controls are wrapped in their
        // own control inside the section. The filtersNode result is used without a null check, so
        // callers must make sure a FiltersNode child exists.
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            foreach (IGridItem griditem in GridItems)
            {
                IEnumerable<VariableNode> colFiltersForColumn = filtersNode.GetColumnFiltersForColumn(griditem);
                if (!colFiltersForColumn.IsEmpty())
                {
                    sb.AppendLine(WebLayoutHelper.BeginControl());
                    // The section's tag type depends on the grid item and comes from
                    // GetFilterSectionTagType. The two CSS classes are fixed.
                    sb.AppendLine(WebLayoutHelper.BeginTag(GridNode.GetFilterSectionTagType(griditem), "K2BT_GridColumnFilterSection K2BT_EditableForm"));

                    foreach (VariableNode filter in colFiltersForColumn)
                    {
                        sb.AppendLine(WebLayoutHelper.BeginControl());
                        GenerateColumnFilterControls(filter, sb);
                        sb.AppendLine(WebLayoutHelper.EndControl());
                    }
                    sb.AppendLine(WebLayoutHelper.EndTag());
                    sb.AppendLine(WebLayoutHelper.EndControl());
                }
            }
        }

        public bool GridContainsColumnFilters()
        {
            // The null-conditional operator yields null when there is no FiltersNode child, and
            // the ?? false turns that into false.
            return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }

        // Returns true when the columns node has at least one ActionNode whose LevelDisplayed is
        // not "Never". Actions that are never displayed do not count, so a grid whose actions are
        // all hidden gets no overflow menu.
        public bool ContainsOverflowActionMenu()
        {
            GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
            if (gridColumnsNode == null)
                return false;

            bool? b = gridColumnsNode.GetChildrenByType<ActionNode>()?.Any(a => a.LevelDisplayed != "Never");
            // Comparing the nullable with true maps both null (no children list) and false to
            // false.
            return b == true;
        }

        // Returns true when the columns node has any ActionGroupNode child. A missing columns node
        // or a null children list gives false.
        public bool ContainsActionGroups()
        {
            GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
            if (gridColumnsNode == null)
                return false;

            bool? b = gridColumnsNode.GetChildrenByType<ActionGroupNode>()?.Any();
            return b == true;
        }

        #endregion
    }
}

/*
 * Builds the abstract web-form markup for a grid node and decides whether grid settings or a
 * runtime column selector are produced. GetGridAbstractWebForm turns designer settings and node
 * flags into grid properties. It then writes the grid, an optional row-selection checkbox column
 * and the child columns' markup into one StringBuilder. When paging on a custom control, an
 * order-by control, aggregations or column filters apply, the grid is wrapped in a one-row table
 * and each extra control gets its own cell after the grid. Column filter sections come from the
 * FiltersNode child, and the class attributes declare the per-InternalName variables, controls and
 * methods that the markup refers to.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Returns image markup that opens the SelectColumns dialog, or null when runtime column
		// selection is off or grid settings are generated.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// Both conditions must hold: when ShouldGenerateGridSettings is true, the method
			// returns null even if runtime column selection is allowed.
			if (GetAllowRuntimeColumnSelectionValue() && !ShouldGenerateGridSettings())
			{
				Image imageSelect = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				// If the SELDAZOSelectColumn image is not in the model, no selector is emitted
				// and the method returns null.
				if (imageSelect != null)
				{
					Dictionary<string, object> openDialogProps = new Dictionary<string, object>();
					// The eventGX property binds a click on the image to the dialog-opening event
					// of the SelectColumns method.
					openDialogProps["eventGX"] = this.GetOpenDialogEvent("SelectColumns");

					return WebLayoutHelper.Image(this.GetControlAssignReference("SelectColumns"), "SELDAZOActionGridImage", imageSelect.Guid.ToString(), openDialogProps);
				}
			}
			return null;
		}

		// True when the base class says so. Otherwise it is true only when all three hold: the
		// designer setting AllowRuntimeColumnSelection is on, the root form's generator is
		// GeneXusNET, and this node allows runtime column selection. For example, with the setting
		// on and any other generator the result is false.
		public override bool ShouldGenerateGridSettings()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}
			else
			{
				if (settings.AllowRuntimeColumnSelection)
				{
					if ((this.Part.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.GeneXusNET)
						return this.GetAllowRuntimeColumnSelectionValue();
				}
				return false;
			}
		}

		// Produces the grid's markup. The orders and conditions arguments go straight to
		// BeginSimpleGrid, and maxRows becomes the MaxRows property.
		protected override string GetGridAbstractWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

			// The capacity of 2 is only an initial size, since more properties are added below.
			Dictionary<string, object> gridProps = new Dictionary<string, object>(2);
			// Sortable follows a fixed precedence: row selection forces false and adds BackStyle,
			// then ForceNotSortableGrids forces false, and otherwise the SortableGrids setting is
			// used.
			if (this.ShouldIncludeRowSelection())
			{
				gridProps.Add("Sortable", false);
				gridProps.Add("BackStyle", 3);
			}
			else if (settings.ForceNotSortableGrids)
				gridProps.Add("Sortable", false);
			else
				gridProps.Add("Sortable", settings.SortableGrids);

			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProps);
			// Dictionary.Add throws ArgumentException on an existing key, so keys added here must
			// not collide with any that AddPagingModeProperties put in.
			gridProps.Add("AllowSelection", this.AllowSelection);

			if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				gridProps.Add("collection", this.GetSDTCollection());

			if (this.BaseTrn != null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				gridProps.Add("ControlBaseTable", this.BaseTrn.GetBaseTableName(this.Part.Model));

			gridProps.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop turns on both drag and drop regardless of the
			// node's own flags. Otherwise each flag is added only when true, so a false flag
			// leaves its key absent.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				gridProps.Add("AllowDrag", true);
				gridProps.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
					gridProps.Add("AllowDrag", true);
				if (this.AllowDrop)
					gridProps.Add("AllowDrop", true);
			}

			StringBuilder sb = new StringBuilder();

			string gridClass = this.GridThemeClass.ToString();
			// With selection allowed, a theme class such as X becomes "Grid_AllowSelection X".
			if (this.AllowSelection)
				gridClass = "Grid_AllowSelection " + gridClass;

			Dictionary<string, object> variableProps;

			// This condition is repeated before the closing tags further down, and the two must
			// stay identical so that the table, row and cell opened here are always closed.
			if (ContentPagePropertiesBasicFunctions.IsPagingOnCustomerControl(this) || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || this.GridContainsColumnFilters())
			{
				sb.AppendLine(WebLayoutHelper.BeginTable(this.GetControlAssignReference("TableGridContainer"), settings.TableGridContainerClass));
				sb.AppendLine(WebLayoutHelper.BeginRow());
				sb.AppendLine(WebLayoutHelper.BeginCell());

				// With paging on a custom control, the CheckAll variable takes the first cell,
				// before the grid, with its label hidden. A fresh cell is then opened for the
				// grid.
				if (ContentPagePropertiesBasicFunctions.IsPagingOnCustomerControl(this))
				{
					variableProps = new Dictionary<string, object>();
					variableProps["labelPosition"] = "None";
					sb.AppendLine(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settings.CheckAllThemeClass, "", null, variableProps));
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());
				}
			}

			sb.AppendLine(WebLayoutHelper.BeginSimpleGrid(this.GetControlAssignReference("Grid"), gridClass, conditions, orders, gridProps));

			// Adds a fixed-width checkbox column bound to the ItemSelected variable ahead of the
			// regular columns.
			if (this.ShouldIncludeRowSelection())
			{
				variableProps = new Dictionary<string, object>();
				variableProps["ColAutoResize"] = false;
				variableProps["ColWidth"] = 20;
				variableProps["Height"] = 17;
				variableProps["ColVisible"] = true;
				variableProps["ColumnClass"] = settings.DefaultColumnClass;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, variableProps));
			}

			// The column markup is produced by the GridColumnsNode child and must sit between the
			// grid's begin and end tags.
			sb.AppendLine(base.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));

			sb.AppendLine(WebLayoutHelper.EndSimpleGrid());

			if (ContentPagePropertiesBasicFunctions.IsPagingOnCustomerControl(this) || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || this.GridContainsColumnFilters())
			{
				// Each optional control closes the current cell and opens a new one. The row
				// therefore reads grid, order-by, totals, filters, and the final EndCell closes
				// whichever cell was opened last.
				if (ShouldGenerateOrderByUserControl())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());

					// order by user control
					variableProps = new Dictionary<string, object>();
					// Control properties take variable references, written as "&" followed by the
					// per-node variable name.
					variableProps["GridOrders"] = "&" + this.GetVariableName("GridOrders");
					variableProps["SelectedOrderBy"] = "&" + this.GetVariableName("SelectedOrderBy");
					sb.AppendLine(WebLayoutHelper.UserControl(this.Part.Model, this.GetControlAssignReference("OrderByUC"), "SELDAZOOrderBy", variableProps));
				}

				if (GridContainsAggregations())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());

					// aggregations user control
					variableProps = new Dictionary<string, object>();
					variableProps["GridTotals"] = "&" + this.GetVariableName("GridTotals");
					sb.AppendLine(WebLayoutHelper.UserControl(this.Part.Model, this.GetControlAssignReference("GridTotalsUC"), "SELDAZOGridTotals", variableProps));
				}

				// column filters
				if (this.GridContainsColumnFilters())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());
					AppendColumnFilterSections(sb);
				}

				sb.AppendLine(WebLayoutHelper.EndCell());
				sb.AppendLine(WebLayoutHelper.EndRow());
				sb.AppendLine(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		// True only when a FiltersNode child exists and it returns at least one filter for the
		// given item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			var columnFilters = GetChildByType<FiltersNode>();
			return columnFilters != null && !columnFilters.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Reached only when GridContainsColumnFilters is true, which requires a FiltersNode child,
		// so columnFilters is used without a null check. The outer section holds the GridFiltersUC
		// control, then one section per grid item that has filters.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			var columnFilters = GetChildByType<FiltersNode>();

			sb.AppendLine(WebLayoutHelper.BeginSection(this.GetControlAssignReference("ColumnFilterSections"), null));
			sb.AppendLine(WebLayoutHelper.BeginDiv());
			Dictionary<string, object> variableProps = new Dictionary<string, object>();
			variableProps["GridColumns"] = "&" + this.GetVariableName("GridColumns");
			sb.AppendLine(WebLayoutHelper.UserControl(this.Part.Model, this.GetControlAssignReference("GridFiltersUC"), "SELDAZOGridFilters", variableProps));
			sb.AppendLine(WebLayoutHelper.EndDiv());

			foreach (IGridItem item in this.GridItems)
			{
				var columnFiltersForColumn = columnFilters.GetColumnFiltersForColumn(item);
				// Items without column filters get no section at all.
				if (columnFiltersForColumn.IsEmpty())
					continue;

				sb.AppendLine(WebLayoutHelper.BeginDiv());
				sb.AppendLine(WebLayoutHelper.BeginSection(item.ColumnFilterSectionControlName, "K2BT_GridColumnFilterSection"));
				foreach (VariableNode columnFilter in columnFiltersForColumn)
				{
					sb.AppendLine(WebLayoutHelper.BeginDiv());
					WriteColumnFilterVariable(columnFilter, sb);
					sb.AppendLine(WebLayoutHelper.EndDiv());
				}
				sb.AppendLine(WebLayoutHelper.EndSection());
				sb.AppendLine(WebLayoutHelper.EndDiv());
			}

			sb.AppendLine(WebLayoutHelper.EndSection());
		}

		// With no FiltersNode child, the null-conditional yields null and the result is false.
		private bool GridContainsColumnFilters()
		{
			return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}
	}
}

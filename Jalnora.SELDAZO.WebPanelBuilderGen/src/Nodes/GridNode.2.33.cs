/*
 * Produces the web form markup for a grid node and decides which companion controls surround it.
 * GetGridAbstractWebForm builds the grid's option dictionary, writes the grid and its columns,
 * and, when any of four checks holds, wraps everything in a one-row container table whose cells
 * hold the check-all variable, order-by control, totals control and column filter sections. Those
 * checks (grid settings, order-by control, aggregations, column filters) are evaluated once to
 * open the wrapper and again to decide whether to close it, so they must give the same answer both
 * times.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Entities.Genexus;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Helpers;
using Jalnora.Common.Collections;
using Jalnora.Common.Protocol.Md;
using Jalnora.SELDAZO.ObjectDesigner.Search;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each attribute is the key later passed to GetVariableName or
	// GetControlName, such as "GridOrders", "OrderByUC" or "ColumnFilterSections", and each name
	// template embeds the {InternalName} placeholder.
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.Hidden, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet= true)]
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.Hidden, "GridTotals_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Runtime, "ColumnFilterSections_{InternalName}", false)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Hidden, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Hidden, "ExcelFileName_{InternalName}", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Runtime, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Runtime, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Designer, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Runtime, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Runtime, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Runtime, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Runtime, "OrderByUC_{InternalName}", false)]
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Runtime, "GridTotalsUC_{InternalName}", false)]
	[ControlDefAttribute("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Runtime, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Runtime, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Runtime, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// The checks run in a fixed order: a true base result wins outright; otherwise a disabled
		// GenerateGridSettings setting or a non-default web form generator returns false; only
		// then does runtime column selection decide.
		public override bool ShouldGenerateGridSettings()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)ParentKBObjectPart).GetSettingsProperties<WebPanelDesignerSettings>();
			
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}
			
			if (!settings.GenerateGridSettings)
			{
				return false;
			}

			// Only a web form using the default generator value can get grid settings here.
			WebFormNode webForm = ParentKBObjectPart.RootNode as WebFormNode;
			if (webForm.Generator != default(WebFormGenerators_Enum))
			{
				return false;
			}

			return this.GetAllowRuntimeColumnSelectionValue();
		}
		
		// The returned string depends on the options built first, so option rules must be settled
		// before BeginSimpleGrid is called.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)ParentKBObjectPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// Keys are added with Add, which throws on a duplicate key, so each option may be
			// added only once on every path.
			Dictionary<string, object> options = new Dictionary<string, object>(2);

			// Row selection turns off sorting and sets BackStyle to 3, and an enabled order-by
			// control also turns off sorting; only when neither applies is the Sortable setting
			// used.
			if (ShouldIncludeRowSelection())
			{
				options.Add("Sortable", false);
				options.Add("BackStyle", 3);
			}
			else if (settings.UseOrderByUserControl)
			{
				options.Add("Sortable", false);
			}
			else
			{
				options.Add("Sortable", settings.Sortable);
			}
			
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, options);

			options.Add("AllowSelection", AllowSelection);

			if (GridType == GridType_Enum.SDTGrid)
			{
				options.Add("collection", this.GetSDTCollection());
			}

			// The base table name is passed only when a base transaction exists and the grid type
			// is WithBaseTable.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				options.Add("ControlBaseTable", BaseTrn.GetBaseTableName(ParentKBObjectPart.Model));
			}

			options.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both flags on; otherwise AllowDrag and
			// AllowDrop are added independently and are omitted when false.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				options.Add("AllowDrag", true);
				options.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					options.Add("AllowDrag", true);
				}
				
				if (AllowDrop)
				{
					options.Add("AllowDrop", true);
				}
			}

			StringBuilder gridCode = new StringBuilder();

			string gridClass = GridClass.ToString();
			// For example, a GridClass of "Grid" with selection allowed becomes
			// "Grid_AllowSelection Grid".
			if (AllowSelection)
			{
				gridClass = "Grid_AllowSelection " + gridClass;
			}

			// Any of the four features opens the container table; cells are later separated by
			// EndCell followed by BeginCell.
			if (ShouldGenerateGridSettings() || ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || GridContainsColumnFilters())
			{
				gridCode.Append(WebLayoutHelper.BeginTable((string)this.GetControlName("TableGridContainer"), settings.GridContainerCssClass));
				gridCode.Append(WebLayoutHelper.BeginRow());
				gridCode.Append(WebLayoutHelper.BeginCell());

				// With grid settings, the check-all variable takes the first cell and the grid
				// moves to the next one.
				if (ShouldGenerateGridSettings())
				{
					Dictionary<string, object> checkAllOptions = new Dictionary<string, object>();
					checkAllOptions["labelPosition"] = "None";
					gridCode.Append(WebLayoutHelper.Variable((string)this.GetVariableName("CheckAll"), settings.NumTemplateDefinitionCssClass, "", null, checkAllOptions));
					gridCode.Append(WebLayoutHelper.EndCell());
					gridCode.Append(WebLayoutHelper.BeginCell());
				}
			}

			gridCode.Append(WebLayoutHelper.BeginSimpleGrid((string)this.GetControlName("Grid"), gridClass, conditions, orders, options));
			
			// The selection checkbox is written before the columns, making it the grid's first
			// column at a fixed width of 20.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> selectionOptions = new Dictionary<string, object>();
				selectionOptions["ColAutoResize"] = false;
				selectionOptions["ColWidth"] = 20;
				selectionOptions["Height"] = 17;
				selectionOptions["ColVisible"] = true;
				selectionOptions["ColumnClass"] = settings.NumCellDataDefinitionCssClass;
				gridCode.Append(WebLayoutHelper.SimpleGridVariable((string)this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, selectionOptions));
			}

			gridCode.Append(this.GetChildByType<GridColumnsNode>().GenerateWebForm(webFormPart));
			gridCode.Append(WebLayoutHelper.EndSimpleGrid());

			// This condition mirrors the one that opened the wrapper; without it the table, row
			// and cell would either stay unclosed or be closed without having been opened.
			if (!(ShouldGenerateGridSettings() || ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || GridContainsColumnFilters()))
			{
				return gridCode.ToString();
			}

			// Each optional control closes the current cell and opens a new one, so controls
			// appear side by side in the order order-by, totals, filters.
			if (this.ShouldGenerateOrderByUserControl())
			{
				gridCode.Append(WebLayoutHelper.EndCell());
				gridCode.Append(WebLayoutHelper.BeginCell());
				Dictionary<string, object> orderByOptions = new Dictionary<string, object>();
				// The bound values are the variable names prefixed with "&", not their contents.
				orderByOptions["GridOrders"] = "&" + this.GetVariableName("GridOrders");
				orderByOptions["SelectedOrderBy"] = "&" + this.GetVariableName("SelectedOrderBy");
				gridCode.Append(WebLayoutHelper.UserControl(ParentKBObjectPart.Model, (string)this.GetControlName("OrderByUC"), "SELDAZOOrderBy", orderByOptions));
			}

			if (this.GridContainsAggregations())
			{
				gridCode.Append(WebLayoutHelper.EndCell());
				gridCode.Append(WebLayoutHelper.BeginCell());
				Dictionary<string, object> gridTotalsOptions = new Dictionary<string, object>();
				gridTotalsOptions["GridTotals"] = "&" + this.GetVariableName("GridTotals");
				gridCode.Append(WebLayoutHelper.UserControl(ParentKBObjectPart.Model, (string)this.GetControlName("GridTotalsUC"), "SELDAZOGridTotals", gridTotalsOptions));
			}
			
			if (this.GridContainsColumnFilters())
			{
				gridCode.Append(WebLayoutHelper.EndCell());
				gridCode.Append(WebLayoutHelper.BeginCell());
				AppendColumnFilterSections(gridCode);
			}

			// Closes the last open cell together with the row and table opened at the start of the
			// wrapper.
			gridCode.Append(WebLayoutHelper.EndCell());
			gridCode.Append(WebLayoutHelper.EndRow());
			gridCode.Append(WebLayoutHelper.EndTable());
			
			return gridCode.ToString();
		}

		// Returns false when the grid has no filters child, otherwise true only if at least one
		// filter targets the given column.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters == null)
				return false;

			return !filters.GetColumnFiltersForColumn(item).IsEmpty();
		}


		// The filters child is not null-checked here; this method is reached only after
		// GridContainsColumnFilters returned true, which requires that child to exist.
		private void AppendColumnFilterSections(StringBuilder sb)
		{

			FiltersNode filters = this.GetChildByType<FiltersNode>();
			
			// Builds a nested table whose first row holds the grid filters user control bound to
			// the GridColumns variable.
			sb.Append(WebPanelBuilderHelper.BeginTable((string)this.GetControlName("ColumnFilterSections"), null));
			sb.Append(WebPanelBuilderHelper.BeginRow());

			Dictionary<string, object> options = new Dictionary<string, object>();
			options["GridColumns"] = "&" + this.GetVariableName("GridColumns");

			sb.Append(WebLayoutHelper.UserControl(ParentKBObjectPart.Model, (string)this.GetControlName("GridFiltersUC"), "SELDAZOGridFilters", options));
			sb.Append(WebPanelBuilderHelper.EndRow());

			// Columns with no filters emit nothing; each other column gets its own row containing
			// a table titled with the column title and one row per filter.
			foreach (IGridItem col in this.GridItems)
			{
				IEnumerable<VariableNode> colFilters = filters.GetColumnFiltersForColumn(col);
				if (!colFilters.IsEmpty())
				{
					sb.Append(WebPanelBuilderHelper.BeginRow());
					sb.Append(WebPanelBuilderHelper.BeginTable(col.ColumnTitle, "K2BT_GridColumnFilterSection"));
					foreach (VariableNode filter in colFilters)
					{
						sb.Append(WebPanelBuilderHelper.BeginRow());
						filter.GenerateCollectionItem(sb);
						sb.Append(WebPanelBuilderHelper.EndRow());
					}
					sb.Append(WebPanelBuilderHelper.EndTable());
					sb.Append(WebPanelBuilderHelper.EndRow());
				}
			}
			sb.Append(WebPanelBuilderHelper.EndTable());
		}


		private bool GridContainsColumnFilters()
		{
			// Yields false both when there is no filters child and when it holds no column
			// filters.
			return this.GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
		}
		

		// Three gates must all pass (order-by control enabled on the root web form, the
		// UseOrderByUserControl setting on, an enabled orders child) before any order is examined.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)ParentKBObjectPart).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ords = this.GetChildByType<OrdersNode>();

			if (!(ParentKBObjectPart.RootNode as WebFormNode).OrderByUserControlEnabled)
			{
				return false;
			}

			if (!settings.UseOrderByUserControl)
			{
				return false;
			}

			if (ords == null || !ords.Enabled)
			{
				return false;
			}

			// Succeeds on the first order that has a grid attribute and is accepted as a candidate
			// by some grid attribute or, failing that, some grid variable; an empty list gives
			// false.
			return ords.GecyviLorptions().Any(or =>
			{
				if (or.GetGridAttribute() == null)
				{
					return false;
				}
				if (GridAttributes.Any(att => att.IsCandidateForOrderByUC(or)))
				{
					return true;
				}
				return GridVariables.Any(variable => variable.IsCandidateForOrderByUC(or));
			});
		}

	}
}

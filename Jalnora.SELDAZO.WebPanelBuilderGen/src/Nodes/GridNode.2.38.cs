/*
 * Produces the abstract web form markup for one grid in the web panel designer. It chooses grid
 * properties from the designer settings and the node's own flags, then emits the grid, an optional
 * selection column and the child columns. When a check-all variable, an order-by control, totals
 * or column filters are needed, it wraps everything in a single-row container table, with one cell
 * per piece. Helper predicates read the FiltersNode and OrdersNode children to decide which
 * optional pieces appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes declare the variables, controls and events that belong to a grid, each
    // with a name pattern containing the {InternalName} placeholder.
    [ControlDefAttribute("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GeneratedFull, "GridFiltersUC_{InternalName}",false)]
    [NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.GeneratedFull, "ExcelErr_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.GeneratedFull, "ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.GeneratedFull, "GridTotal_{InternalName}", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.GeneratedFull, "GridColumns_{InternalName}", true)]
    [VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.GeneratedFull, "GridTotals_{InternalName}", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.GeneratedFull, "GridColumn_{InternalName}", true)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedFull, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedMethodInternal, "'ToggleContentView_{InternalName}'", true)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedFull, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedFull, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDefAttribute("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GeneratedFull, "GridTotalsUC_{InternalName}",false)]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GeneratedFull, "ColumnFilterSections_{InternalName}",false)]
    [ControlDefAttribute("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GeneratedFull, "K2BSelectColumns{InternalName}",false)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GeneratedFull, "OrderByUC_{InternalName}",false)]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.GeneratedFull, "SelectedOrderBy_{InternalName}", true)]
    [ControlDefAttribute("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.GeneratedFull, "Export_{InternalName}",false)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedFull, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.GeneratedFull, "GridOrder_{InternalName}", true)]
    [VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.GeneratedFull, "GridOrders_{InternalName}", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedFull, "{InternalName}.OnLineActivate", true)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'U_OnLineActivate({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
		// Builds the grid markup as one string. Properties holds the grid-level settings, text
		// holds the CSS class, and the container table is opened and closed under the same
		// four-way condition so that the cells stay balanced.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions,int maxRows)
        {
			// The cast requires Part to be a FormDesignerPart, or an InvalidCastException is
			// thrown before any markup is built.
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> Properties;

			// The capacity of 2 is only the starting size; the dictionary grows as further keys
			// are added below.
			Properties = new Dictionary<string, object>(2);

			// Sortable is decided in order of precedence: row selection forces false and also sets
			// BackStyle, an enabled order-by control forces false, and only otherwise is
			// GridSortable from settings used.
			if (ShouldIncludeRowSelection())
			{
				Properties.Add("Sortable", (object)false);
				Properties.Add("BackStyle", (object)3);
			}
			else if (settingsProperties.ShowOrderByUCForWebPanel)
			{
				Properties.Add("Sortable", (object)false);
			}
			else
			{
				Properties.Add("Sortable", (object)settingsProperties.GridSortable);
			}
            Properties.Add("AllowSelection", (object)AllowSelection);

			// The collection property is emitted only for SDT grids, so other grid types omit it.
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				Properties.Add("collection", (object)GetSDTCollection());
			}
            // A base table name is written only for grids bound to a base table, and only when a
            // base transaction is set.
            if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                Properties.Add("ControlBaseTable", BaseTrn.GetBaseTableName(this.Part.Model));
			}
			Properties.Add("MaxRows", (object)maxRows);

			// Multiple-selection drag and drop sets both keys at once. The else branch keeps the
			// individual flags from adding the same key twice, which Dictionary.Add would reject
			// with an exception.
			if (HasMultipleSelectionDragAndDrop())
			{
				Properties.Add("AllowDrag", (object)true);
				Properties.Add("AllowDrop", (object)true);
			}
			else
			{
				if (AllowDrag)
				{
					Properties.Add("AllowDrag", (object)true);
				}
				if (this.AllowDrop)
				{
					Properties.Add("AllowDrop", (object)true);
				}
			}

            StringBuilder sb = new StringBuilder();

			string text = this.GetGridClass().ToString();

            // With AllowSelection, the class is prefixed, so a grid class "Grid" becomes
            // "Grid_AllowSelection Grid".
            if (this.AllowSelection)
            {
				text = "Grid_AllowSelection " + text;
			}

			// This condition must match the one that closes the container further down; if they
			// differ, the container table is left unclosed or closed without being opened.
			if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters())
			{
				sb.Append(WebLayoutHelper.TableGridContainerLayout(this.GetControlName("TableGridContainer"), settingsProperties.GridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());

				// The check-all variable takes the first cell, and a new cell is opened so the
				// grid sits in the next one.
				if (this.ShouldIncludeCheckAll())
				{
					Dictionary<string, object> Properties3;

					Properties3 = new Dictionary<string, object>();
					Properties3.Add("labelPosition", "None");

					sb.Append(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settingsProperties.CheckAllClass, "", null, Properties3));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlName("Grid"), text, conditions, orders, Properties));

			// The selection checkbox column is emitted before the child columns, so it renders as
			// the grid's first column.
			if (ShouldIncludeRowSelection())
            {
				Dictionary<string, object> Props;
				Props = new Dictionary<string, object>();
                Props.Add("ColAutoResize",false);
				Props.Add("ColWidth",20);
				Props.Add("Height",17);
				Props.Add("ColVisible",true);
				Props.Add("ColumnClass", settingsProperties.SelectionColumnClass);
				sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, Props ));
            }

			sb.Append(this.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));

			sb.Append(WebLayoutHelper.EndGrid());

			if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters())
			{
				// Each optional section below closes the current cell and opens its own. In the
				// row, the grid is followed by the order-by control, then totals, then filters,
				// skipping those that are absent.
				if (this.ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					Dictionary<string, object> Props;
					Props = new Dictionary<string, object>();
					// Values prefixed with "&" reference the grid's generated variables rather
					// than literal text.
					Props.Add("GridOrders", "&" + this.GetVariableName("GridOrders"));
					Props.Add("SelectedOrderBy", "&" + this.GetVariableName("SelectedOrderBy"));

					sb.Append(WebLayoutHelper.UserControl(this.Part.Model, this.GetControlName("OrderByUC"), "K2BOrderBy", Props));
				}

				if (this.GridContainsAggregations())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					Dictionary<string, object> Props;
					Props = new Dictionary<string, object>();
					Props.Add("GridTotals", "&" + this.GetVariableName("GridTotals"));

					sb.Append(WebLayoutHelper.UserControl(this.Part.Model, this.GetControlName("GridTotalsUC"), "K2BGridTotals", Props));
				}

				if (this.GridContainsColumnFilters())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					AppendColumnFilterSections(sb);
				}

				// This closes whichever cell was opened last: the grid's cell or that of the final
				// optional section.
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.EndRow());
				sb.Append(WebLayoutHelper.TableGridContainerEnd());
			}

			return sb.ToString();
        }

		// Reports whether any column filter is attached to the given grid item. Without a
		// FiltersNode child the answer is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ColumnFiltersExistForColumn(IGridItem item)
        {
			FiltersNode childByType = this.GetChildByType<FiltersNode>();
			bool result;

			if (childByType != null)
			{
				result = !childByType.GetColumnFiltersForColumn(item).IsEmpty<VariableNode>();
			}
			else
			{
				result = false;
			}
			return result;
		}

		// Emits the column filter area as a table. Its first row holds the filters user control
		// bound to the GridColumns variable, and after it comes one nested section per grid item
		// that has filters. It is only called when GridContainsColumnFilters is true, which
		// requires a FiltersNode child, so childByType is non-null here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendColumnFilterSections(StringBuilder sb)
        {
            FiltersNode childByType = this.GetChildByType<FiltersNode>();

			Dictionary<string, object> dictionary;

			sb.Append(WebLayoutHelper.BeginTable(this.GetControlName("ColumnFilterSections"), null));
			sb.Append(WebLayoutHelper.BeginRowCell());

			dictionary = new Dictionary<string, object>();
			dictionary.Add("GridColumns", "&" + this.GetVariableName("GridColumns"));

			sb.Append(WebLayoutHelper.UserControl(this.Part.Model, this.GetControlName("GridFiltersUC"), "K2BGridFilters", dictionary));
			sb.Append(WebLayoutHelper.EndRowCell());

			// Items without column filters get no section. Each other item gets a table named
			// after its ColumnFilterSectionName, with one row per filter variable.
			foreach (IGridItem current in GridItems)
			{
				IEnumerable<VariableNode> columnFiltersForColumn = childByType.GetColumnFiltersForColumn(current);
				if (!columnFiltersForColumn.IsEmpty<VariableNode>())
				{
					sb.Append(WebLayoutHelper.BeginRowCell());
					sb.Append(WebLayoutHelper.BeginTable(current.ColumnFilterSectionName, "K2BT_GridColumnFilterSection"));
					foreach (VariableNode current2 in columnFiltersForColumn)
					{
						sb.Append(WebLayoutHelper.BeginRowCell());
						AppendVariableReference(current2, sb);
						sb.Append(WebLayoutHelper.EndRowCell());
					}
					sb.Append(WebLayoutHelper.EndTable());
					sb.Append(WebLayoutHelper.EndRowCell());
				}
			}

			sb.Append(WebLayoutHelper.EndTable());
        }

		// Reports whether the FiltersNode child contains column filters. A missing child gives
		// null, which collapses to false.
		[MethodImpl(MethodImplOptions.NoInlining)]
        private bool GridContainsColumnFilters()
        {
			FiltersNode childByType = this.GetChildByType<FiltersNode>();
			bool? result;

			if (childByType != null)
			{
				result = new bool?(childByType.ContainsColumnFilters());
			}
			else
			{
				result = null;
			}
			bool? flag = result;
			bool value;

			if (!flag.HasValue)
			{
				value = false;
			}
			else
			{
				value = flag.GetValueOrDefault();
			}
			return value;
        }

		// Decides whether the order-by user control is generated. This happens only when the root
		// node is a WebFormNode, ShowOrderByUCForWebPanel is on, and an OrdersNode child allows
		// user selection. In every other case the result is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode childByType = this.GetChildByType<OrdersNode>();

			if (this.Part.RootNode as WebFormNode != null)
			{
				if (!settingsProperties.ShowOrderByUCForWebPanel)
				{
					return false;
				}
				if (childByType != null && childByType.AllowUserSelection)
				{
					// At least one order option must have an attribute. That option must also
					// either match a grid attribute, by equality or by equal key, or have its
					// VariableNode equal to that of one of the grid variables.
					return System.Linq.Enumerable.Any<OrderOption>(childByType.GecyviLorptions(), (OrderOption or) => or.GetAttribute() != null && (GridAttributes.Any((IGridAttributeNode aip) => (or.GetAttribute() != null) && (or.GetAttribute().Equals(aip.AttributeNode) || or.GetAttribute().Key.Equals(aip.AttributeNode.Key))) || GridVariables.Any((IGridVariableNode gvn) => gvn.VariableNode.Equals(or.VariableNode))));
				}
			}
			return false;
		}
	}
}

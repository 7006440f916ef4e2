/*
 * Builds the abstract web-form markup for a grid node. The first override assembles the grid's
 * property dictionary and, when needed, wraps the grid in a container table whose cells also hold
 * a check-all variable, an order-by user control and a totals user control. The grid columns come
 * from the GridColumnsNode child. The second override appends, after the base settings markup, one
 * row per runtime-hideable column that pairs a select item with its visibility variable. All
 * output is text from WebLayoutHelper calls, so every Begin call must keep its matching End call
 * in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("ExportControl", ControlType_Enum.UserControlPrincipal, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControlPrincipal, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControlPrincipal, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControlPrincipal, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ComponentPrivate, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ComponentSubsPrivate, "'ToggleContentView_{InternalName}'", true)]
	public class GridNode: BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Part must be a FormDesignerPart here, otherwise the cast throws an
			// InvalidCastException.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// The capacity of 2 is only an initial size. Add throws on a duplicate key, so each
			// key below must be added at most once on any path through the branches.
			var properties1 = new Dictionary<string, object>(2);
			// Row selection takes precedence: sorting is forced off and BackStyle is set even if
			// the settings enable sorting. SortingDisabled is checked only when row selection is
			// off.
			if (ShouldIncludeRowSelection())
			{
				properties1.Add("Sortable", false);
				properties1.Add("BackStyle", 3);
			}
			else if (settings.SortingDisabled)
			{
				properties1.Add("Sortable", false);
			}
			else
			{
				properties1.Add("Sortable", settings.Sortable);
			}
			properties1.Add("AllowSelection", AllowSelection);
			if (GridType == GridType_Enum.SDTGrid)
			{
				properties1.Add("collection", GetSDTCollection());
			}
			// ControlBaseTable is set only for base-table grids that also have a BaseTrn, so a
			// WithBaseTable grid without one gets no base table property.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				properties1.Add("ControlBaseTable", ModelHelper.GetBaseTable(BaseTrn, Part.Model));
			}
			properties1.Add("MaxRows", maxRows);
			// Multiple-selection drag and drop forces both flags on and ignores AllowDrag and
			// AllowDrop. Otherwise each key is added only when its flag is true, so a false flag
			// leaves the key absent rather than false.
			if (HasMultipleSelectionDragAndDrop())
			{
				properties1.Add("AllowDrag", true);
				properties1.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					properties1.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					properties1.Add("AllowDrop", true);
				}
			}

			var gridContent = new StringBuilder();
			string gridClass = GridClass.ToString();
			// The selection class goes in front of the configured class, e.g. a GridClass of
			// "Grid" becomes "Grid_AllowSelection Grid".
			if (AllowSelection)
			{
				gridClass = "Grid_AllowSelection " + gridClass;
			}
			// This condition must stay identical to the one after EndSimpleGrid, because the
			// table, row and cell opened here are closed only there. Changing one without the
			// other leaves the markup unbalanced.
			if (HasCheckAll || ShouldGenerateOrderByUserControl() || GridContainsAggregations())
			{
				gridContent.Append(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				gridContent.Append(WebLayoutHelper.BeginRow());
				gridContent.Append(WebLayoutHelper.BeginCell());
				// With check-all, the first cell holds the check-all variable and is closed, so
				// the grid starts in a second cell of the same row.
				if (HasCheckAll)
				{
					var checkAllProperties = new Dictionary<string, object>();
					checkAllProperties["labelPosition"] = "None";
					gridContent.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
					gridContent.Append(WebLayoutHelper.EndCell());
					gridContent.Append(WebLayoutHelper.BeginCell());
				}
			}
			// The conditions and orders strings are passed through to the grid unchanged.
			gridContent.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, properties1));
			// The ItemSelected checkbox is appended before the child columns, so it becomes the
			// grid's first column.
			if (ShouldIncludeRowSelection())
			{
				var itemSelectedProperties = new Dictionary<string, object>();
				itemSelectedProperties["ColAutoResize"] = false;
				itemSelectedProperties["ColWidth"] = 20;
				itemSelectedProperties["Height"] = 17;
				itemSelectedProperties["ColVisible"] = true;
				itemSelectedProperties["ColumnClass"] = settings.ConvertToHtmlClass();
				gridContent.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, itemSelectedProperties));
			}
			gridContent.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			gridContent.Append(WebLayoutHelper.EndSimpleGrid());
			// Each extra control closes the cell that is currently open and opens its own, and the
			// single EndCell below closes whichever cell is last. With check-all and totals the
			// row holds three cells: check-all, grid, totals.
			if (HasCheckAll || ShouldGenerateOrderByUserControl() || GridContainsAggregations())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					gridContent.Append(WebLayoutHelper.EndCell());
					gridContent.Append(WebLayoutHelper.BeginCell());
					var orderBy = new Dictionary<string, object>();
					// The "&" prefix passes the variable reference to the user control instead of
					// a literal text value.
					orderBy["GridOrders"] = "&" + GetVariableName("GridOrders");
					orderBy["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
					gridContent.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("OrderByUC"), "SELDAZOOrderBy", orderBy));
				}
				if (GridContainsAggregations())
				{
					gridContent.Append(WebLayoutHelper.EndCell());
					gridContent.Append(WebLayoutHelper.BeginCell());
					var gridTotalsProperties = new Dictionary<string, object>();
					gridTotalsProperties["GridTotals"] = "&" + GetVariableName("GridTotals");
					gridContent.Append(WebLayoutHelper.UserControl(Part.Model, GetControlName("GridTotalsUC"), "SELDAZOGridTotals", gridTotalsProperties));
				}
				gridContent.Append(WebLayoutHelper.EndCell());
				gridContent.Append(WebLayoutHelper.EndRow());
				gridContent.Append(WebLayoutHelper.EndTable());
			}

			return gridContent.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// The base settings markup is written first, and the column-selection rows follow it
			// in the same builder.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hideableAttributes;
				IEnumerable<VariableNode> hideableVariables;
				IEnumerable<SDTVariableNode> hideableSDTVariables;
				// Only children found in these three sequences get a selection row; other columns
				// are skipped.
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);

				// Iterating the GridColumnsNode children keeps the selection rows in the grid's
				// column order.
				foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
				{
					AttributeNode attribute;
					VariableNode variable;
					SDTVariableNode sdtVariable;
					// Contains here is the LINQ extension on IEnumerable, which may walk the whole
					// sequence for every child. Each of the three type checks below builds a row
					// with the same shape: a select item cell followed by a visibility variable
					// cell.
					if (child is AttributeNode && hideableAttributes.Contains(child as AttributeNode))
					{
						attribute = child as AttributeNode;
						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						// The label text comes from a per-type property and the column's Name is
						// passed as the item's third argument.
						sb.Append(WebLayoutHelper.GridSelectItem(attribute.PropertyGetStringValue("RunTimeSelectionTextBlock"), null, attribute.Name));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());
						var attributeProperties = new Dictionary<string, object>();
						attributeProperties["labelPosition"] = "None";
						// The visibility variable's name is read from a property and cast to
						// string. A value of any other type makes the cast throw, while null
						// passes through.
						sb.Append(WebLayoutHelper.Variable((string)attribute.PropertyGetByName("IsVisibleVariable"), null, attribute.Name, null, attributeProperties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
					if (child is VariableNode && hideableVariables.Contains(child as VariableNode))
					{
						variable = child as VariableNode;
						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						// Variables read their label from a property name that differs from the
						// one used for attributes and SDT variables.
						sb.Append(WebLayoutHelper.GridSelectItem(variable.PropertyGetStringValue("VarRunTimeSelectorTextBlock"), null, variable.Name));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());
						var variableProperties = new Dictionary<string, object>();
						variableProperties["labelPosition"] = "None";
						sb.Append(WebLayoutHelper.Variable((string)variable.PropertyGetByName("IsVisibleVariable"), null, variable.Name, null, variableProperties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
					if (child is SDTVariableNode && hideableSDTVariables.Contains(child as SDTVariableNode))
					{
						sdtVariable = child as SDTVariableNode;
						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						sb.Append(WebLayoutHelper.GridSelectItem(sdtVariable.PropertyGetStringValue("RunTimeSelectorTextBlock"), null, sdtVariable.Name));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());
						var sdtProperties = new Dictionary<string, object>();
						sdtProperties["labelPosition"] = "None";
						// SDT variables take their visibility variable name from
						// IsVisibleSDTVariable rather than IsVisibleVariable.
						sb.Append(WebLayoutHelper.Variable((string)sdtVariable.PropertyGetByName("IsVisibleSDTVariable"), null, sdtVariable.Name, null, sdtProperties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
				}
			}
		}
	}
}

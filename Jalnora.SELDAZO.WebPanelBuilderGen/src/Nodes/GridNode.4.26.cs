/*
 * Generates the web form markup for a grid node, along with the grid's optional companion
 * controls. GetGridAbstractWebForm builds an attribute dictionary from the designer settings and
 * the node's flags. It then writes the grid with an optional selection checkbox column and the
 * column definitions taken from the GridColumnsNode child. When any extra is present, it wraps the
 * grid in a container table and adds one row per extra: check-all, order-by, totals, column
 * filters and overflow actions. The column-filter helpers query the FiltersNode child, and the
 * indexer keys such as "OrderByUC" and "GridOrders" match names declared in the class attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Menus;
using Artech.Common.Collections;
using Artech.Common.Controls.Design;
using Artech.Common.Dialogs;
using Artech.Common.Diagnostics;
using Artech.Common.Drawing.Imaging;
using Artech.Common.Extensions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Controls;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Interfaces;
using Artech.Common.MVC;
using Artech.Common.Packaging;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.Strings;
using Artech.Common.Threading;
using Artech.Common.Types;
using Artech.Common.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CrossPlatform;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Objects.SourceGeneration.SourceTree;
using Artech.Genexus.Common.Objects.SourceGeneration.SourceTree.TypeMapping;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebProcedure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.References;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.SmartDevices;
using Artech.Genexus.Common.Types;
using Artech.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Events;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Identifiers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs a key with a name template that includes {InternalName}, so a grid
	// whose InternalName is Orders gets names such as OrderByUC_Orders or GridOrders_Orders.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Generated, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Generated, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Generated, "GridTotals_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Generated, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Generated, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Generated, "GridOrders_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.Uc, ControlVisibilityType_Enum.Generated, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Uc, ControlVisibilityType_Enum.Generated, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Uc, ControlVisibilityType_Enum.Generated, "Export_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Uc, ControlVisibilityType_Enum.Generated, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Uc, ControlVisibilityType_Enum.Generated, "ColumnFilterSections_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Generated, "GridColumn_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Generated, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Generated, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Uc, ControlVisibilityType_Enum.Generated, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Uc, ControlVisibilityType_Enum.Generated, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Uc, ControlVisibilityType_Enum.Generated, "OrderByUC_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.FromHandler, MethodVisibilityType_Enum.Generated, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.AtBegin, MethodVisibilityType_Enum.Customizable, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.AtBegin, MethodVisibilityType_Enum.Generated, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.AtBegin, MethodVisibilityType_Enum.Generated, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.AtBegin, MethodVisibilityType_Enum.Generated, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.AtBegin, MethodVisibilityType_Enum.Generated, "{InternalName}.OnLineActivate", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Generated, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.FromHandler, MethodVisibilityType_Enum.Generated, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.FromHandler, MethodVisibilityType_Enum.Generated, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.FromHandler, MethodVisibilityType_Enum.HandledByDeveloper, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		#region BaseGridNode, abstract methods

		// Returns the grid layout as one string, passing orders, conditions and maxRows through to
		// the grid definition; the container-table rows are opened and closed in matching pairs so
		// the markup stays balanced.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast assumes the top part is a FormDesignerPart; any other part type throws
			// InvalidCastException here.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.TopPart).GetSettingsProperties<WebPanelDesignerSettings>();
			var gridAttributes = new Dictionary<string, object>();
			// Row selection forces Sortable to false and BackStyle to None whatever the settings
			// say; otherwise DisableGridSorting overrides GridSortable. Exactly one branch adds
			// Sortable, so Dictionary.Add never meets a duplicate key within these lines.
			if (this.ShouldIncludeRowSelection())
			{
				gridAttributes.Add("Sortable", false);
				gridAttributes.Add("BackStyle", BackStyle_Enum.None);
			}
			else if (settings.DisableGridSorting)
				gridAttributes.Add("Sortable", false);
			else
				gridAttributes.Add("Sortable", settings.GridSortable);

			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridAttributes);
			gridAttributes.Add("AllowSelection", this.AllowSelection);

			// An SDT grid receives its collection, while a base-table grid receives
			// ControlBaseTable only when BaseTrn is set; other grid types get neither key.
			if (this.GridType == GridType_Enum.SDTGrid)
				gridAttributes.Add("collection", GetSDTCollection());

			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
				gridAttributes.Add("ControlBaseTable", this.BaseTrn.Convert(this.TopPart.KBModel));

			gridAttributes.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop turns both keys on. Otherwise each flag is added
			// only when true, so a missing key leaves the grid default in place.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridAttributes.Add("AllowDrag", true);
				gridAttributes.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					gridAttributes.Add("AllowDrag", true);
				if (AllowDrop)
					gridAttributes.Add("AllowDrop", true);
			}

			StringBuilder code = new StringBuilder();
			// With MaximumSelection 5 and AllowSelection true the parameter becomes
			// "Grid_AllowSelection 5"; with AllowSelection false it stays "5".
			var allowSelectionParameter = this.MaximumSelection.ToString();
			if (AllowSelection)
				allowSelectionParameter = "Grid_AllowSelection " + allowSelectionParameter;

			// Any one of these five extras needs the container table, and this flag later decides
			// whether the method returns right after the grid or appends the extra rows.
			bool useContainerTable = this.ShowCheckAll || ShouldGenerateOrderByUserControl() || this.GridContainsAggregations() || this.GridContainsColumnFilters() || this.ContainsOverflowActionMenu();

			if (useContainerTable)
			{
				// The table, column and first row opened here are closed together after the last
				// extra row.
				code.Append(WebLayoutHelper.BeginTable(this["TableGridContainer"] as string, settings.GridContainerTableClass));
				code.Append(WebLayoutHelper.BeginColumn());
				code.Append(WebLayoutHelper.BeginRow());
				// The check-all variable gets a row of its own with no label, and a fresh row is
				// then opened to hold the grid.
				if (this.ShowCheckAll)
				{
					Dictionary<string, object> labelAttribute = new Dictionary<string, object>();
					labelAttribute["labelPosition"] = "None";
					code.Append(WebLayoutHelper.Variable((this["CheckAll"] as string), settings.CheckAllClass, string.Empty, null, labelAttribute));
					code.Append(WebLayoutHelper.EndRow());
					code.Append(WebLayoutHelper.BeginRow());
				}
			}

			// All collected attributes go to the grid opening tag; anything added to
			// gridAttributes after this line would have no effect.
			code.Append(WebLayoutHelper.BeginSimpleGrid(this["Grid"] as string, allowSelectionParameter, conditions, orders, gridAttributes));

			// The selection checkbox column is written before the attribute columns, so it shows
			// as the first column with a fixed width of 20.
			if (this.ShouldIncludeRowSelection())
			{
				Dictionary<string, object> columnAttributes = new Dictionary<string, object>();
				columnAttributes["ColAutoResize"] = false;
				columnAttributes["ColWidth"] = 20;
				columnAttributes["Height"] = 17;
				columnAttributes["ColVisible"] = true;
				columnAttributes["ColumnClass"] = settings.SelectionColumnClass;
				code.Append(WebLayoutHelper.SimpleGridVariable(this["ItemSelected"] as string, "CheckBoxInGrid", "", null, columnAttributes));
			}

			// This requires a GridColumnsNode child; if GetChildByType returns null, the call
			// throws NullReferenceException.
			code.Append(GetChildByType<GridColumnsNode>().GetAttributesDefinition(webFormPart));
			code.Append(WebLayoutHelper.EndSimpleGrid());

			// Without a container table there is no open row or table to close, so the grid markup
			// is the whole result.
			if (!useContainerTable)
				return code.ToString();

			// Each extra ends the current row and starts a new one, so the extras stack vertically
			// in this fixed order: order-by, totals, column filters, overflow menu.
			if (ShouldGenerateOrderByUserControl())
			{
				code.Append(WebLayoutHelper.EndRow());
				code.Append(WebLayoutHelper.BeginRow());
				Dictionary<string, object> orderByUCAttributes = new Dictionary<string, object>();
				// The bound values are variable references built as "&" plus the generated name,
				// for example "&GridOrders_Orders".
				orderByUCAttributes["GridOrders"] = "&" + this["GridOrders"] as string;
				orderByUCAttributes["SelectedOrderBy"] = "&" + this["SelectedOrderBy"] as string;
				code.Append(WebLayoutHelper.UserControl(this.TopPart.KBModel, this["OrderByUC"] as string, "K2BOrderBy", orderByUCAttributes));
			}

			if (this.GridContainsAggregations())
			{
				code.Append(WebLayoutHelper.EndRow());
				code.Append(WebLayoutHelper.BeginRow());
				Dictionary<string, object> totalAttributes = new Dictionary<string, object>();
				totalAttributes["GridTotals"] = "&" + this["GridTotals"] as string;
				code.Append(WebLayoutHelper.UserControl(this.TopPart.KBModel, this["GridTotalsUC"] as string, "K2BGridTotals", totalAttributes));
			}

			if (this.GridContainsColumnFilters())
			{
				code.Append(WebLayoutHelper.EndRow());
				code.Append(WebLayoutHelper.BeginRow());
				AppendColumnFilterSections(code);
			}

			if (this.ContainsOverflowActionMenu())
			{
				code.Append(WebLayoutHelper.EndRow());
				code.Append(WebLayoutHelper.BeginRow());
				code.Append(WebLayoutHelper.UserControl(this.TopPart.KBModel, this["OverflowMenuUC"] as string, "K2BGridOverflowActions", null));
			}

			code.Append(WebLayoutHelper.EndRow());
			code.Append(WebLayoutHelper.EndColumn());
			code.Append(WebLayoutHelper.EndTable());

			return code.ToString();
		}

		// A grid with no FiltersNode child has no column filters, so the method returns false
		// instead of querying.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode span = GetChildByType<FiltersNode>();
			if (span == null)
				return false;
			else
				return !span.GetColumnFiltersForColumn(item).IsEmpty();
		}

		// Writes one cell holding the grid filters user control, followed by a titled section for
		// each grid item that has column filters. It is only reached when
		// GridContainsColumnFilters is true, which guarantees that span is not null in the loop
		// below.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode span = GetChildByType<FiltersNode>();
			
			sb.Append(WebLayoutHelper.TD(this["ColumnFilterSections"] as string, null /* class */));
			sb.Append(WebLayoutHelper.FillerRow());
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			// The filters user control is bound to the generated GridColumns variable, for example
			// "&GridColumns_Orders".
			attributes["GridColumns"] = "&" + this["GridColumns"] as string;
			sb.Append(WebLayoutHelper.UserControl(this.TopPart.KBModel, this["GridFiltersUC"] as string, "K2BGridFilters", attributes));
			sb.Append(WebLayoutHelper.FillerColumn());

			// Items without column filters are skipped; every other item gets a section cell named
			// after the item and styled with the section class.
			foreach (IGridItem e in GridItems)
			{
				IEnumerable<VariableNode> columnFilters = span.GetColumnFiltersForColumn(e);
				if (!columnFilters.IsEmpty())
				{
					sb.Append(WebLayoutHelper.FillerRow());
					sb.Append(WebLayoutHelper.TD(e.Name, "K2BT_GridColumnFilterSection"));
					// Each filter variable sits between a filler row and a filler column, and the
					// filter node writes its own markup into the shared builder.
					foreach (VariableNode node in columnFilters)
					{
						sb.Append(WebLayoutHelper.FillerRow());
						node.AppendWebForm(sb);
						sb.Append(WebLayoutHelper.FillerColumn());
					}
					sb.Append(WebLayoutHelper.EndTD());
					sb.Append(WebLayoutHelper.FillerColumn());
				}
			}
			// Closes the outer cell that was opened for ColumnFilterSections at the start of the
			// method.
			sb.Append(WebLayoutHelper.EndTD());
		}

		// True only when a FiltersNode child exists and reports that it holds column filters; the
		// null check keeps grids without filters from throwing.
		private bool GridContainsColumnFilters()
		{
			FiltersNode span = GetChildByType<FiltersNode>();
			return span != null && span.ContainsColumnFilters();
		}
		#endregion
	}
}

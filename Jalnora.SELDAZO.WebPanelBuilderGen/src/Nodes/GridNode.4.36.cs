/*
 * Builds event-handler source text for a grid node in a web panel designer. The grid start event
 * gets extra setup for a column-filters user control and an order-by user control. The export
 * event calls an export control with filter, order and report arguments. The order-by change
 * handler copies the chosen order into the grid and then refreshes or re-pages it. Each snippet is
 * built by appending lines to a StringBuilder, and each per-grid variable or control name comes
 * from GetInternalName. A generator returns null when its feature is switched off.
 */
using Jalnora.Architecture.Common.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LanviRa.ResourceTranslators;
using Jalnora.Common.Framework.Selection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using Jalnora.Common.Framework.Constants;
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Intrinsic;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.Common.Middleware;
using Jalnora.Architecture.UI.Framework.CustomTypeConverters;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Package.Structure;
using Jalnora.Udm.Framework;
using Jalnora.Common.Extensions;
using Jalnora.Udm.Framework.SDK;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.Genexus.Common.Resources;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.UI.Designer;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.BuildersDiscovery;
using Jalnora.Genexus.Common.Constants;
using Jalnora.Genexus.Common.Parts.SDTs;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Sorting;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.Common.Controls;
using Jalnora.SELDAZO.Common.CodeGenerator;
using Jalnora.Genexus.Common.CallableApi;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.ControlTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.TypeGenerators;
using Jalnora.Architecture.Language.Infrastructure.DTO;
using Jalnora.Common.GuidUtil;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.SaveAsExcelFormat;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Sorting.UI.SortControl;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.GridSettings;
using Jalnora.SELDAZO.ObjectDesigner.UI.Designers.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.UI.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the per-grid controls, variables and handlers, each with a name
	// template that embeds {InternalName} so names differ per grid. The first argument is the key
	// later passed to GetInternalName, so spellings such as "ErrorMesasge" must stay identical in
	// both places.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserDefinedControl, ControlVisibilityType_Enum.GenerateInDisplayEvent, "GridFiltersUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserDefinedControl, ControlVisibilityType_Enum.GenerateInDisplayEvent, "GridTotalsUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserDefinedControl, ControlVisibilityType_Enum.GenerateInDisplayEvent, "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UserDefinedControl, ControlVisibilityType_Enum.GenerateInDisplayEvent, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserDefinedControl, ControlVisibilityType_Enum.GenerateInDisplayEvent, "OrderByUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UserDefinedControl, ControlVisibilityType_Enum.GenerateInDisplayEvent, "Export_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.GenerateInDisplayEvent, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.GenerateInDisplayEvent, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.GenerateInDisplayEvent, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.GenerateInDisplayEvent, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.GenerateInDisplayEvent, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.GenerateInDisplayEvent, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.GenerateInDisplayEvent, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.GenerateInDisplayEvent, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.GenerateInDisplayEvent, "GridOrders_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.PublicVirtual, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.PublicOverride, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.PublicVirtual, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.PublicVirtual, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.PublicVirtual, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.PublicVirtual, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// The base start-event code is appended first, then the filters setup, then the order-by
		// setup, so the generated text follows that order.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendGridFiltersUCInitializationCode(sb);

			AppendOrderByUCInitializationCode(sb);
		}

		// When a column has filters, it emits a collection with one descriptor per column;
		// otherwise it only binds the filters user control to the grid control by its internal
		// name.
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			if (GridContainsColumnFilters())
			{
				GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();
				// Columns that are local-category VariableNodes are dropped; every other column,
				// including non-variable nodes, is kept.
				IEnumerable<BaseDesignerNode> finalGridColumns = gridColumns.Where((BaseDesignerNode column) => { return !(column is VariableNode) || (column as VariableNode).Category != VariableCategory_Enum.Local; });

				sb.AppendLine($"&{GetInternalName("GridColumns")} = new()");

				// colIdx counts only the kept columns. For columns A, a local &x and B, the
				// generated indexes are 0 for A and 1 for B.
				int colIdx = 0;

				foreach (IGridItem column in finalGridColumns)
				{
					// A fresh instance is created before each Add, so each collection entry is a
					// separate object rather than one reused item.
					sb.AppendLine($"&{GetInternalName("GridColumn")} = new()");
					// Only columns that have filters get the active-filter flag and the filter
					// section name; the others carry just their index.
					if (ColumnHasFilters(column))
					{
						sb.AppendLine($"&{GetInternalName("GridColumn")}.ContainsActiveFilter = {GetColumnFiltersVariableName(column)}.ContainsActiveFilter");
						sb.AppendLine($"&{GetInternalName("GridColumn")}.ColumnFilterSectionInternalName = {GetColumnFilterSectionControlName(column)}.InternalName");
					}

					sb.AppendLine($"&{GetInternalName("GridColumn")}.GridColumnIndex = {colIdx}");
					sb.AppendLine($"&{GetInternalName("GridColumns")}.Add(&{GetInternalName("GridColumn")})");
					colIdx++;
				}
			}
			else
			{
				sb.AppendLine($"&{GetInternalName("GridFiltersUC")}.GridControlName = {GetGridControlName()}.InternalName");
			}
		}

		// Emits a GridOrders collection that maps grid column positions to positions in the
		// OrdersNode order list, split by sort direction.
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();

				sb.AppendLine($"&{GetInternalName("OrderByUC")}.GridControlName = {GetGridControlName()}.InternalName");
				sb.AppendLine($"&{GetInternalName("GridOrders")} = new()");

				// Unlike colIdx above, columnIndex advances for every column, including local
				// variables. Indexes in the two collections can therefore differ for the same
				// column.
				int columnIndex = 0;
				IEnumerable<BaseDesignerNode> columns = gridColumns;
				foreach (BaseDesignerNode column in columns)
				{
					// -1 follows the FindIndex convention for "no matching order" and stays -1 for
					// column kinds that are not checked below.
					int descOrder = -1;
					int ascOrder = -1;
					if (column is AttributeNode)
					{
						// An order matches when its expression equals the column's FullName,
						// compared case-insensitively, and its direction fits. With orders [Name
						// Asc, Date Desc] and a column Date, descOrder is 1 and ascOrder stays -1.
						descOrder = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((ord) => { return CaseInsensitiveComparer.DefaultInvariant.Compare(ord.GetOrder(this.DataProvider), (column as AttributeNode).FullName) == 0 && (ord.OrderDirection == SortDirection.Desc); });
						ascOrder = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((ord) => { return CaseInsensitiveComparer.DefaultInvariant.Compare(ord.GetOrder(this.DataProvider), (column as AttributeNode).FullName) == 0 && (ord.OrderDirection == SortDirection.Asc); });
					}
					else if (column is VariableNode && column is IVariableSortable)
					{
						descOrder = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((ord) => { return CaseInsensitiveComparer.DefaultInvariant.Compare(ord.GetOrder(this.DataProvider), (column as VariableNode).FullName) == 0 && (ord.OrderDirection == SortDirection.Desc); });
						ascOrder = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((ord) => { return CaseInsensitiveComparer.DefaultInvariant.Compare(ord.GetOrder(this.DataProvider), (column as VariableNode).FullName) == 0 && (ord.OrderDirection == SortDirection.Asc); });
					}

					// A column without any matching order produces no entry, but columnIndex still
					// advances below, so later entries keep their true grid positions.
					if (descOrder != -1 || ascOrder != -1)
					{
						sb.AppendLine($"&{GetInternalName("GridOrder")} = new()");
						sb.AppendLine($"&{GetInternalName("GridOrder")}.GridColumnIndex = {columnIndex}");
						if (descOrder != -1)
						{
							sb.AppendLine($"&{GetInternalName("GridOrder")}.DescendingOrder = {descOrder}");
						}

						if (ascOrder != -1)
						{
							sb.AppendLine($"&{GetInternalName("GridOrder")}.AscendingOrder = {ascOrder}");
						}
						sb.AppendLine($"&{GetInternalName("GridOrders")}.Add(&{GetInternalName("GridOrder")})");
					}
					columnIndex++;
				}
			}
		}
		#region GeneratedMethods

		// Returns null when export is disabled, so no handler body is generated.
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			StringBuilder sb;
			bool callConditionOpened = false;
			string exportCallName;

			if (ShouldGenerateExport())
			{
				sb = new StringBuilder();

				// Some export generators need a guard variable; callConditionOpened records that
				// an If was opened, so the matching EndIf is emitted at the end.
				if (xpz.GenerateExportEventCallTargetObject(ExportGenerator))
				{
					sb.AppendLine($"if {xpz.GetExportEventCallTargetObjectVariableName(ExportGenerator)}");
					callConditionOpened = true;
				}

				// The call target is the grid's export control combined with the method name
				// chosen by the current export generator.
				exportCallName = $"{GetInternalName("ExportControl")}.{xpz.GetExportMethodName(ExportGenerator)}";

				sb.AppendLine($"{exportCallName}.Call({GetExportParameters()})");

				// With the report-name option on, the call also returns a file name and an error
				// text. The generated code links to the file when the name is non-empty and
				// otherwise shows the error message.
				if (xpz.GenerateReportNameParameterInExport(ExportGenerator))
				{
					sb.AppendLine($"If &{GetInternalName("ExcelFileName")} <> ''");
					sb.AppendLine($"Link(&{GetInternalName("ExcelFileName")})");
					sb.AppendLine("Else");
					sb.AppendLine($"msg(&{GetInternalName("ErrorMesasge")})");
					sb.AppendLine("EndIf");
				}

				if (callConditionOpened)
				{
					sb.AppendLine("EndIf");
				}

				return sb.ToString();
			}
			return null;
		}

		
		// Returns the arguments joined with ", ", or an empty string when there are none, giving
		// an argument-less Call().
		public string GetExportParameters()
		{
			BaseCollection<string> baseParameters = GetReportBaseParameters();

			// The file-name and error variables are appended after the filter and order arguments,
			// so their positions depend on how many base parameters precede them.
			if (xpz.GenerateReportNameParameterInExport(ExportGenerator))
			{
				baseParameters.Add($"&{GetInternalName("ExcelFileName")}");
				baseParameters.Add($"&{GetInternalName("ErrorMesasge")}");
			}

			if (baseParameters.Count > 0)
			{
				return String.Join(", ", baseParameters);
			}
			return string.Empty;
		}

		// Collects export arguments in a fixed order: filter attribute arguments, then the generic
		// filter variable, then the order-by variable.
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> parameters = new BaseCollection<string>();

			// Filter arguments are added only when the grid has a filters node; without one, only
			// the order-by argument can appear.
			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, (IList<string>)parameters, false);
				if (FiltersNode.ShouldIncludeGenericFilter())
				{
					// The generic filter name is prefixed with "&" here, while OrderByVariableName
					// below is added exactly as returned.
					parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
				}
			}

			if (HasOrderSelection)
			{
				parameters.Add(OrderByVariableName);
			}

			return parameters;
		}
		// Returns null when no order-by user control is generated, so no handler is emitted.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder orderByUCClick = new StringBuilder();

				// The order picked in the user control becomes the grid's current order before the
				// grid is reloaded.
				orderByUCClick.AppendLine($"&{GetInternalName("OrderedBy")} = &{GetInternalName("SelectedOrderBy")}");

				// When the order-by UI is also generated, the order is mirrored into the
				// grid-settings variable as well.
				if (ShouldGenerateOrderByUI())
				{
					orderByUCClick.AppendLine($"&{GetInternalName("GridSettingsOrderedBy")} = &{GetInternalName("OrderedBy")}");
				}

				// For data provider, SDT and free-style grids, a plain Refresh() is always
				// emitted, whatever the first-page setting.
				if (GridType == BaseGridNode.GridType_Enum.DataProviderGrid ||
					GridType == BaseGridNode.GridType_Enum.SDTGrid ||
					GridType == BaseGridNode.GridType_Enum.FreeStyleGrid)
				{
					orderByUCClick.AppendLine(GetGridControlName()+".Refresh()");
				}
				else if (GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
                    // For grids with a base table, the designer setting GoToFirstPage makes the
                    // handler jump to the first page; any other value keeps the current page and
                    // only refreshes.
                    var settings = DesignPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    if (settings.GoToFirstPage == "GoToFirstPage")
                        orderByUCClick.AppendLine(GetGridControlName()+".FirstPage()");
					else
					    orderByUCClick.AppendLine(GetGridControlName()+".Refresh()");
				}
				else if (GridType == Nodes.GridNode.GridType_Enum.WithoutBaseTable)
				{
                    // For grids without a base table, the same setting instead resets the
                    // CurrentPage variable to 1 before the refresh. Grid types not listed here get
                    // only the order assignments and no reload line.
                    var settings = DesignPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    if (settings.GoToFirstPage == "GoToFirstPage")
                    {
                        orderByUCClick.AppendLine($"&{GetInternalName("CurrentPage")} = 1");
                        orderByUCClick.AppendLine(GetGridControlName()+".Refresh()");
                    }
                    else
                        orderByUCClick.AppendLine(GetGridControlName()+".Refresh()");
				}
				return orderByUCClick.ToString();
			}
			return null;
		}
		#endregion GeneratedMethods
	}
}

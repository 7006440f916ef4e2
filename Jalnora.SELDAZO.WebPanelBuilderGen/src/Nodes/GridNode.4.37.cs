/*
 * Emits source text for a grid's events in a generated web panel, writing into a StringBuilder
 * that the caller passes in or that a method creates for itself. AppendGridStartEventCode adds to
 * the base start-event code the setup of a column-filters control and an order-by control, both
 * built from the grid's column children. The export event calls the generated export object with
 * the list from GetExportParameters, which adds file-name and error variables to
 * GetReportBaseParameters when the export generator has a default file name property. The order-by
 * handler copies the selected order into the ordered-by variable and then refreshes or resets
 * paging, depending on the grid type and the designer settings. Every variable and control name
 * comes from WebPanelPatternModel.GetMetadataVariableName, called with this node and a metadata
 * key.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Extensions;
using Jalnora.Common.Helpers.Strings;
using Jalnora.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataAccess;
using Jalnora.SELDAZO.Common.DataProviderStrategy;
using Jalnora.SELDAZO.Common.DataStructures;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.EntryPoint.ConversionUtility;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.UDM.Map;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.EventHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Impl.ActionExportExcel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Several keys declared in these attributes, such as GridColumns, GridColumn, GridOrder,
	// GridOrders, ExcelFileName and ErrorMesasge, are the same keys passed to
	// GetMetadataVariableName in the methods below.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Script, ControlVisibilityType_Enum.Server, "GridFiltersUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Server, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Server, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Server, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Server, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Server, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Server, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Server, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Server, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Server, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Script, ControlVisibilityType_Enum.Server, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Script, ControlVisibilityType_Enum.Server, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Script, ControlVisibilityType_Enum.Server, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Script, ControlVisibilityType_Enum.Server, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Server, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Server, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Script, ControlVisibilityType_Enum.Server, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Server, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Server, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Server, "{InternalName}.OnLineActivate", true)]	
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// The base start-event code is written first, then the filter control setup, then the
		// order-by control setup, so the generated lines follow that sequence.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		// Writes nothing unless GridContainsColumnFilters is true; otherwise it builds the
		// GridColumns collection with one GridColumn entry per available column.
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			if (GridContainsColumnFilters())
			{
				FiltersNode filters = GetChildByType<FiltersNode>();
				sb.AppendLine(WebPanelPatternModel.GetMetadataVariableName(this, "GridFiltersUC") + ".GridControlName = " + WebPanelPatternModel.GetMetadataVariableName(this, "Grid") + ".InternalName");
				sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridColumns") + " = new()");
				// The counter is incremented before use and only for columns that pass
				// IsAvailableColumn, so indexes start at 1 and skip nothing. For columns A, B
				// (unavailable) and C, A gets 1 and C gets 2.
				int gridColumnIndex = 0;
				foreach (IGridItem item in from x in GetChildByType<GridColumnsNode>().NodesAsBaseSet()
                                               where IsAvailableColumn(x)
                                               select x)
				{
					gridColumnIndex++;
					sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridColumn") + " = new()");
					sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridColumn") + ".ColumnFilterSectionInternalName = " + item.InternalName + ".InternalName");
					sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridColumn") + ".GridColumnIndex = " + gridColumnIndex);
					// The bool from ContainsFilterFor is concatenated with its C# string form, so
					// the generated line ends in True or False.
					sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridColumn") + ".ContainsActiveFilter = " + filters.ContainsFilterFor(item));
					sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridColumns") + ".Add(&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridColumn") + ")");
				}
			}
		}

		// Writes nothing unless ShouldGenerateOrderByUserControl is true; otherwise it builds
		// GridOrders with one GridOrder entry for each column that has at least one matching
		// ascending or descending order option.
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine(WebPanelPatternModel.GetMetadataVariableName(this, "OrderByUC") + ".GridControlName = " + WebPanelPatternModel.GetMetadataVariableName(this, "Grid") + ".InternalName");
				sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridOrders") + " = new()");
				// This counter advances only when an entry is emitted, so GridColumnIndex here
				// counts ordered columns only. It also walks every column node without the
				// IsAvailableColumn filter that the filter setup applies.
				int gridOderIndex = 0;
				foreach (BaseDesignerNode gridOrder in GetChildByType<GridColumnsNode>().NodesAsBaseSet())
				{
					AttributeNode attribute = gridOrder as AttributeNode;
					int ascending;
					if (attribute != null)
					{
						// FindIndex gives the position of the first option in the list from
						// GecyviLorptions whose attribute is this column's tree attribute, that
						// has exactly one order attribute and that is ascending, or -1 if none
						// matches.
						ascending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.Attribute == attribute.TreeAttribute && x.AllOrdersAttributes.Count == 1 && x.IsAscendingOrder);
					}
					else
					{
						// Variable columns are matched by comparing the option's
						// GridSortingOrderVariableName with the variable's InternalName, with no
						// count check on order attributes.
						VariableNode variable = gridOrder as VariableNode;
						if (variable != null)
						{
							ascending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.GridSortingOrderVariableName == variable.InternalName && x.IsAscendingOrder);
						}
						else
						{
							// A column that is neither an attribute nor a variable gets -1 here
							// and again for descending, so it never produces an entry.
							ascending = -1;
						}
					}
					// Descending is looked up the same way as ascending, only with
					// IsDescendingOrder, so each direction holds its own option position.
					int descending;
					if (attribute != null)
					{
						descending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.Attribute == attribute.TreeAttribute && x.AllOrdersAttributes.Count == 1 && x.IsDescendingOrder);
					}
					else
					{
						VariableNode variable = gridOrder as VariableNode;
						if (variable != null)
						{
							descending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.GridSortingOrderVariableName == variable.InternalName && x.IsDescendingOrder);
						}
						else
						{
							descending = -1;
						}
					}
					// For example, ascending found at position 0 and descending not found gives an
					// entry with AscendingOrder = 0 and DescendingOrder = -1; a column with -1 for
					// both is skipped.
					if (ascending != -1 || descending != -1)
					{
						gridOderIndex++;
						sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridOrder") + " = new()");
						sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridOrder") + ".AscendingOrder = " + ascending);
						sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridOrder") + ".DescendingOrder = " + descending);
						sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridOrder") + ".GridColumnIndex = " + gridOderIndex);
						sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridOrders") + ".Add(&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridOrder") + ")");
					}
				}
			}
		}

		// Returns null when ShouldGenerateExport is false, so no export event body is produced.
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			if (ShouldGenerateExport())
			{
				StringBuilder sb = new StringBuilder();
				// showMessage records whether an outer If was opened, so the closing EndIf at the
				// end is written only in that case.
				bool showMessage = false;
				if (ExportGenerator.HasDefaultFilenameProperty())
				{
					sb.AppendLine("If " + ExportGenerator.GetExportErroredOutputMessage());
					showMessage = true;
				}
				String export = GeneratedExportObjectName;
				// The call arguments come from GetExportParameters; when there is no default file
				// name property, this call is the whole generated body.
				sb.AppendLine(export + ".Call(" + GetExportParameters() + ")");
				if (ExportGenerator.HasDefaultFilenameProperty())
				{
					// After the call, a non-empty file name becomes a Link, and an empty one shows
					// the error message variable with msg.
					sb.AppendLine("If &" + WebPanelPatternModel.GetMetadataVariableName(this, "ExcelFileName") + " <> ''");
					sb.AppendLine("Link(&" + WebPanelPatternModel.GetMetadataVariableName(this, "ExcelFileName") + ")");
					sb.AppendLine("Else");
					sb.AppendLine("msg(&" + WebPanelPatternModel.GetMetadataVariableName(this, "ErrorMesasge") + ")");
					sb.AppendLine("EndIf");
				}
				if (showMessage)
				{
					sb.AppendLine("EndIf");
				}
				return sb.ToString();
			}
			return null;
		}

		// Joins the parameters with ", " and returns an empty string when there are none. The base
		// report parameters come first, then the file name variable, then the error message
		// variable.
		public string GetExportParameters()
		{
			BaseCollection<string> parameters = GetReportBaseParameters();
			if (ExportGenerator.HasDefaultFilenameProperty())
			{
				parameters.Add("&" + WebPanelPatternModel.GetMetadataVariableName(this, "ExcelFileName"));
				parameters.Add("&" + WebPanelPatternModel.GetMetadataVariableName(this, "ErrorMesasge"));
			}

			if (parameters.Count > 0)
			{
				return string.Join(", ", parameters.ToArray());
			}
			else
			{
				return string.Empty;
			}
		}

		// Builds the parameters in this order: filter-related arguments from FilterHelper, the
		// generic filter variable, then the order-by variable. If FiltersNode is null, both filter
		// parts are skipped.
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> parameters = new BaseCollection<string>();
			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);
				if (FiltersNode.ShouldIncludeGenericFilter())
				{
					// The generic filter name is given an & prefix here, while OrderByVariableName
					// below is added as returned.
					parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
				}
			}
			if (HasOrderSelection)
			{
				parameters.Add(OrderByVariableName);
			}
			return parameters;
		}

		// Returns null when ShouldGenerateOrderByUserControl is false, matching the condition
		// under which the order-by control is set up in the start event.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder sb = new StringBuilder();
				GridType_Enum gridType = GridType;

				sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "OrderedBy") + " = &" + WebPanelPatternModel.GetMetadataVariableName(this, "SelectedOrderBy"));
				// GridSettingsOrderedBy is also set, but only when metadata exists and is linked
				// to the data provider and the order-by UI is generated; it is assigned after
				// OrderedBy so it takes the new value.
				if (MetadataExistsAndIsLinkedToTheDataProvider() && ShouldGenerateOrderByUI())
				{
					sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "GridSettingsOrderedBy") + " = &" + WebPanelPatternModel.GetMetadataVariableName(this, "OrderedBy"));
				}
				WebPanelDesignerSettings designerSettings = SemanticModel.GetSettingsProperties<WebPanelDesignerSettings>();
				// Grids without a base table and data-provider grids reset CurrentPage to 1
				// themselves before Refresh. Base-table and SDT grids use FirstPage instead. Any
				// other grid type only refreshes.
				switch (gridType)
				{
					case GridType_Enum.WithoutBaseTable:
					case GridType_Enum.DataProviderGrid:
						{
							// With GoToFirstPage, the generated code sets CurrentPage to 1 and
							// then refreshes. With any other setting it refreshes and leaves the
							// page unchanged.
							if (designerSettings.UIRefreshAfterOrderByChange == WebPanelDesignerSettings.UIRefreshAfterOrderByChange_Enum.GoToFirstPage)
							{
								sb.AppendLine("&" + WebPanelPatternModel.GetMetadataVariableName(this, "CurrentPage") + " = 1");
							}
							sb.AppendLine(WebPanelPatternModel.GetMetadataVariableName(this, "Grid") + ".Refresh()");
							break;
						}
					case GridType_Enum.WithBaseTable:
					case GridType_Enum.SDTGrid:
						{
							if (designerSettings.UIRefreshAfterOrderByChange == WebPanelDesignerSettings.UIRefreshAfterOrderByChange_Enum.GoToFirstPage)
							{
								sb.AppendLine(WebPanelPatternModel.GetMetadataVariableName(this, "Grid") + ".FirstPage()");
							}
							else
							{
								sb.AppendLine(WebPanelPatternModel.GetMetadataVariableName(this, "Grid") + ".Refresh()");
							}
							break;
						}
					default:
						{
							sb.AppendLine(WebPanelPatternModel.GetMetadataVariableName(this, "Grid") + ".Refresh()");
							break;
						}
				}
				return sb.ToString();
			}
			return null;
		}

	}
}

/*
 * Builds text of generated event and initialization code for a grid node, writing it into a
 * StringBuilder or returning it as a string. The class attributes declare the events, subroutines,
 * variables and controls the grid contributes, each named from a template on InternalName.
 * GenerateExportEvent and GenerateHeaderOrderByUCClickHandlerEvent are tied to their MethodDef
 * entries through BaseDesignerNodeMethodImplementer and return null when their feature is not
 * generated. The two Append helpers emit start-up code for the filters and order-by user controls.
 * GetExportParameters extends GetReportBaseParameters, so the export call receives the filter and
 * order arguments first.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Artech.Common.Collections;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Core;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using LanviRa.Resources;
	using static System.Linq.Enumerable;
	using static global::System.String;
	using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
	using MethodVisibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
	using NodeDefinition = Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;
	using VariableDef = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute;
	using VariableVisibility = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum;

	/// <summary>
	/// Represents the list of columns
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "InternalName", InternalNameDescription = "Name")]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibility.Private, @"'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibility.PrivateWithoutParameters, @"'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibility.Private, @"'E_SelectColumns({InternalName})'", true)]

	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibility.PrivateAllVars, @"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibility.Private, @"{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibility.Private, @"OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibility.Private, @"'E_HideShowColumns({InternalName})'", true)]

	[VariableDef("ErrorMesasge", VariableVisibility.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibility.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibility.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibility.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibility.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibility.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibility.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibility.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibility.Private, "GridOrders_{InternalName}", true)]


	[ControlDef("GridTotalsUC", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Emits nothing unless the grid has column filters; otherwise it binds the filters control
		// to the grid by name and fills the GridColumns collection with one entry per visible
		// column, numbered from 1.
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			if (GridContainsColumnFilters())
			{
				// Fetched once because every column entry asks this node for its active-filter
				// expression.
				FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
				AppendLine(sb, $"{GetChildrenUserControlName("GridFiltersUC")}.GridControlName = {GetChildrenUserControlName("Grid")}.InternalName");
				AppendLine(sb, $"&{GetVariableName("GridColumns")} = new()");
				int gridColumnIndex = 0;
				IEnumerable<BaseDesignerNode> columns = this.GetChildByType<GridColumnsNode>().ChildNodes.Where(delegate (BaseDesignerNode node)
				{
					IGridItem gridItem = (IGridItem)node;
					// NoValue counts as visible, so only columns explicitly set to False are left
					// out and do not take a number; columns A (True), B (False), C (NoValue) get
					// indices 1 and 2.
					return gridItem != null && (gridItem.Visible == AssertValue_Enum.True || gridItem.Visible == AssertValue_Enum.NoValue);
				});
				foreach (IGridItem column in columns)
				{
					// Incremented before use so the first emitted column gets index 1.
					gridColumnIndex++;
					AppendLine(sb, $"&{GetVariableName("GridColumn")} = new()");
					AppendLine(sb, $"&{GetVariableName("GridColumn")}.ColumnFilterSectionInternalName = {column.InternalName}.InternalName");
					AppendLine(sb, string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridColumn"), gridColumnIndex));
					AppendLine(sb, $"&{GetVariableName("GridColumn")}.ContainsActiveFilter = {filtersNode.ContainsActiveFilterVariable(column)}");
					AppendLine(sb, $"&{GetVariableName("GridColumns")}.Add(&{GetVariableName("GridColumn")})");
				}
			}
		}

		// For each grid column, looks up the positions of its ascending and descending entries in
		// the orders node's option list and emits one GridOrder per column that has at least one.
		// With options [A asc, B desc, A desc] and columns A, B, C: A gets 0 and 2 with index 1, B
		// gets -1 and 1 with index 2, and C is skipped.
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				AppendLine(sb, $"{GetChildrenUserControlName("OrderByUC")}.GridControlName = {GetChildrenUserControlName("Grid")}.InternalName");
				AppendLine(sb, $"&{GetVariableName("GridOrders")} = new()");
				int index = 0;
				foreach (BaseDesignerNode child in base.GetChildByType<GridColumnsNode>().ChildNodes)
				{
					// -1 is FindIndex's not-found result; it stays in the output when a column is
					// orderable in only one direction.
					int orderBy = -1;
					int orderedBy = -1;
					if (child is AttributeNode)
					{
						AttributeNode attributeNode = (AttributeNode)child;
						orderBy = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption x) => x.Attribute == attributeNode && !x.Descending);
						orderedBy = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption x) => x.Attribute == attributeNode && x.Descending);
					}
					else if (child is VariableNode)
					{
						VariableNode variableNode = (VariableNode)child;
						// Variables take part only when IsOrderable; any other node type keeps
						// both values at -1 and is skipped below.
						if (variableNode.IsOrderable)
						{
							orderBy = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption x) => x.Variable == variableNode && !x.Descending);
							orderedBy = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption x) => x.Variable == variableNode && x.Descending);
						}
					}
					if (orderBy == -1 && orderedBy == -1)
					{
						continue;
					}
					// This index counts only columns that have an order option, unlike the filter
					// code above, which counts every visible column.
					index++;
					AppendLine(sb, $"&{GetVariableName("GridOrder")} = new()");
					AppendLine(sb, string.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), orderBy));
					AppendLine(sb, string.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), orderedBy));
					AppendLine(sb, string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), index));
					AppendLine(sb, $"&{GetVariableName("GridOrders")}.Add(&{GetVariableName("GridOrder")})");
				}
			}
		}

		// Returns the body of ExportEvent, or null when export is not generated. The export object
		// is called with GetExportParameters; for a non-custom export it fills the file-name and
		// error variables, and the event links to the file when the name is non-empty and
		// otherwise shows the error message.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			if (!ShouldGenerateExport())
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			bool openReportInBrowser = false;
			// The flag records that an If was opened so the matching EndIf is written after the
			// rest of the body.
			if (ExportGenerator.Settings.OpenReportInBrowser)
			{
				sb.AppendLine("If " + Helper.GetReportOpenedInBrowserCondition(this.ExportGenerator.Settings));
				openReportInBrowser = true;
			}
			// Qualifies GeneratedExportObjectName against the knowledge-base object that owns this
			// form.
			string exportObjectName = Helper.GetQualifiedObjectName(base.FormDesignerPart.KBObject, GeneratedExportObjectName);
			sb.AppendLine(exportObjectName + ".Call(" + GetExportParameters() + ")");
			if (!ExportGenerator.Settings.IsCustomExport)
			{
				sb.AppendLine($"If &{GetVariableName("ExcelFileName")} <> ''");
				sb.AppendLine($"Link(&{GetVariableName("ExcelFileName")})");
				sb.AppendLine("Else");
				sb.AppendLine($"msg(&{GetVariableName("ErrorMesasge")})");
				sb.AppendLine("EndIf");
			}
			if (openReportInBrowser)
			{
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		// Starts from the base filter and order arguments and, for a non-custom export, appends
		// the file-name and error variables last. With one filter argument and an order selection,
		// a non-custom export yields four comma-separated arguments; with nothing to pass it
		// returns an empty string.
		public string GetExportParameters()
		{
			BaseCollection<string> parameters = GetReportBaseParameters();
			if (!ExportGenerator.Settings.IsCustomExport)
			{
				parameters.Add($"&{GetVariableName("ExcelFileName")}");
				parameters.Add($"&{GetVariableName("ErrorMesasge")}");
			}
			if (parameters.Count > 0)
			{
				return Join(", ", parameters);
			}
			return string.Empty;
		}

		// Creates a new collection on each call, so GetExportParameters can append to it without
		// affecting other callers.
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> parameters = new BaseCollection<string>();
			if (FiltersNode != null)
			{
				// Filter arguments are only added when the grid has a filters node; the generic
				// filter variable is added after them when the node asks for it.
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);
				if (this.FiltersNode.ShouldIncludeGenericFilter())
				{
					parameters.Add($"&{((IGrid)this).GenericFilterVariableName}");
				}
			}
			if (HasOrderSelection)
			{
				// The order variable name is added as returned, with no & prefix added here.
				parameters.Add(OrderByVariableName);
			}
			return parameters;
		}

		// Returns the body of the order-by control's change event, or null when that control is
		// not generated. It copies the selected order into OrderedBy, mirrors it into the grid
		// settings variable when both grid settings and order-by UI are generated, then reloads
		// the grid according to grid type and the OrderByChangedBehavior setting.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (!ShouldGenerateOrderByUserControl())
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			AppendLine(sb, $"&{GetVariableName("OrderedBy")} = &{GetVariableName("SelectedOrderBy")}");
			if (HasGridSettings && ShouldGenerateOrderByUI())
			{
				AppendLine(sb, $"&{GetVariableName("GridSettingsOrderedBy")} = &{GetVariableName("OrderedBy")}");
			}
			GridType_Enum gridType = GridType;
			WebPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// The enum's default value is handled like WithoutBaseTable and DataProviderGrid: with
			// GoToFirstPage, CurrentPage is reset to 1 before the Refresh, so the reload starts at
			// the first page.
			if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
			{
				if (settings.OrderByChangedBehavior == "GoToFirstPage")
				{
					AppendLine(sb, $"&{GetVariableName("CurrentPage")} = 1");
				}
				AppendLine(sb, $"{GetChildrenUserControlName("Grid")}.Refresh()");
			}
			else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) && settings.OrderByChangedBehavior == "GoToFirstPage")
			{
				// For base-table and SDT grids, GoToFirstPage is done with FirstPage() instead of
				// a Refresh.
				AppendLine(sb, $"{GetChildrenUserControlName("Grid")}.FirstPage()");
			}
			else
			{
				// Any other combination, including those two grid types without GoToFirstPage,
				// only refreshes the grid.
				AppendLine(sb, $"{GetChildrenUserControlName("Grid")}.Refresh()");
			}
			return sb.ToString();
		}
	}
}

/*
 * Generates source text for a grid node and adds user controls for column filters, ordering and
 * export. AppendGridStartEventCode extends the base start-event code with setup for the filters
 * and order-by controls, which list the grid's columns with their filter and sort state.
 * GenerateExportEvent emits a call to the generated export object, and its arguments come from
 * GetExportParameters on top of GetReportBaseParameters. GenerateHeaderOrderByUCClickHandlerEvent
 * applies the chosen order and then either refreshes the grid or moves it to the first page,
 * depending on the grid type and designer settings.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef names an element together with a name template
	// that contains {InternalName}, and the interpolated members used below, such as GridColumns
	// or OrderByUC, are inserted into the emitted lines.
	[ControlDef("GridFiltersUC", ControlType_Enum.PlainDIV, ControlVisibilityType_Enum.Development, "GridFiltersUC_{InternalName}", ClientSide = false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.PlainDIV, ControlVisibilityType_Enum.Development, "GridTotalsUC_{InternalName}", ClientSide = false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.PlainDIV, ControlVisibilityType_Enum.Development, "ColumnFilterSections_{InternalName}", ClientSide = false)]
	[ControlDef("SelectColumns", ControlType_Enum.PlainDIV, ControlVisibilityType_Enum.Development, "SELDAZOSelectColumns{InternalName}", ClientSide = false)]
	[ControlDef("OrderByUC", ControlType_Enum.PlainDIV, ControlVisibilityType_Enum.Development, "OrderByUC_{InternalName}", ClientSide = false)]
	[ControlDef("ExportControl", ControlType_Enum.PlainDIV, ControlVisibilityType_Enum.Development, "Export_{InternalName}", ClientSide = false)]

	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.DevelopmentOnly, "ExcelErr_{InternalName}", IsDateTime = true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.DevelopmentOnly, "ExcelFileName_{InternalName}", IsDateTime = true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.DevelopmentOnly, "GridTotal_{InternalName}", IsDateTime = true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.DevelopmentOnly, "GridColumns_{InternalName}", IsDateTime = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.DevelopmentOnly, "GridTotals_{InternalName}", IsDateTime = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.DevelopmentOnly, "GridColumn_{InternalName}", IsDateTime = true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.DevelopmentOnly, "SelectedOrderBy_{InternalName}", IsDateTime = true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.DevelopmentOnly, "GridOrder_{InternalName}", IsDateTime = true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.DevelopmentOnly, "GridOrders_{InternalName}", IsDateTime = true)]

	[MethodDef("ExportEvent", MethodType_Enum.PrimaryForm, MethodVisibilityType_Enum.DevelopmentOnly, "'Export_{InternalName}'", OnlyOne = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.PrimaryForm, MethodVisibilityType_Enum.NotVisible, "'ToggleContentView_{InternalName}'", OnlyOne = true)]
	[MethodDef("SelectColumns", MethodType_Enum.PrimaryForm, MethodVisibilityType_Enum.DevelopmentOnly, "'E_SelectColumns({InternalName})'", OnlyOne = true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Any, "'U_OnLineActivate({InternalName})'", OnlyOne = true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DevelopmentOnly, "'E_HideShowColumns({InternalName})'", OnlyOne = true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.PrimaryForm, MethodVisibilityType_Enum.DevelopmentOnly, "{InternalName}.OnLineActivate", OnlyOne = true)]
	[NodeDefinition("Grid", false, iconProviderTypeName: "LanviRa.Resources.Icons, Grid", iconContainerType: typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = new string[] { "InternalName" })]
    [MethodDef("OrderByUCClick", MethodType_Enum.PrimaryForm, MethodVisibilityType_Enum.DevelopmentOnly, "OrderByUC_{InternalName}.OrderByChanged", OnlyOne = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base start code comes first, and the filters control setup is emitted before the
			// order-by control setup.
			base.AppendGridStartEventCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}
		
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			// Without column filters no filters-control code is emitted at all, so the filtersNode
			// lookup below only runs when filters exist.
			if (!GridContainsColumnFilters())
				return;
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			AppendLine(sb, $"{GridFiltersUC}.GridControlName = {Grid}.InternalName");
			AppendLine(sb, $"&{GridColumns} = new()");

			BaseCollection<BaseDesignerNode> childs = GetChildByType<GridColumnsNode>().Clone();
			int columnIndex = 0;
			// Only IGridItem children not set to HiddenAll are listed, and columnIndex counts only
			// those, starting at 1. For example, with columns A (visible), B (HiddenAll) and C
			// (visible), A gets index 1 and C gets index 2.
			foreach (BaseDesignerNode node in childs.Where(node => node is IGridItem && ((IGridItem)node).Visibility != GridColumnVisibility_Enum.HiddenAll))
			{
				IGridItem item = (IGridItem)node;
				columnIndex++;
				AppendLine(sb, $"&{GridColumn} = new()");
				AppendLine(sb, $"&{GridColumn}.ColumnFilterSectionInternalName = {((IGridItem)item)}.InternalName");
				AppendLine(sb, $"&{GridColumn}.GridColumnIndex = {columnIndex}");
				// The bool from ContainsFilter is interpolated with its .NET text, so the emitted
				// line reads True or False.
				AppendLine(sb, $"&{GridColumn}.ContainsActiveFilter = {filtersNode.ContainsFilter(item)}");
				AppendLine(sb, $"&{GridColumns}.Add(&{GridColumn})");
			}
		}
		
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (!ShouldGenerateOrderByUserControl())
				return;
			AppendLine(sb, $"{OrderByUC}.GridControlName = {Grid}.InternalName");
			AppendLine(sb, $"&{GridOrders} = new()");
			int index = 0;
			BaseCollection<BaseDesignerNode> childs = GetChildByType<GridColumnsNode>().Clone();
			foreach (BaseDesignerNode node in childs)
			{
				// A value of -1 means no order option matched this column in that direction, and
				// it stays -1 for node types other than attributes and variables.
				int orderIndex = -1;
				int descOrderIndex = -1;

				if (node is AttributeNode)
				{
					AttributeNode attribute = node as AttributeNode;
					// Attributes are matched by name against the ascending and descending
					// attribute options. The value stored is the option's zero-based position in
					// the orders list.
					orderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(op => (op.Type == OrderOption.OrderType.Attribute) && (op.Property == attribute.Name));
					descOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(op => (op.Type == OrderOption.OrderType.DescendingAttribute) && (op.Property == attribute.Name));
				}
				else if (node is VariableNode)
				{
					VariableNode variable = node as VariableNode;
					// A variable column gets order entries only when it is marked orderable.
					if (variable.IsOrderable)
					{
						orderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(op => (op.Type == OrderOption.OrderType.Variable) && (op.Property == variable.Name));
						descOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(op => (op.Type == OrderOption.OrderType.DescendingVariable) && (op.Property == variable.Name));
					}
				}
				
				// A column is listed when at least one direction matched, and index counts only
				// listed columns. For example, X (ascending at 0), Y (none) and Z (descending at
				// 2) give X: Ascending 0, Descending -1, index 1, and Z: Ascending -1, Descending
				// 2, index 2.
				if (orderIndex != -1 || descOrderIndex != -1)
				{
					index++;
					AppendLine(sb, $"&{GridOrder} = new()");
					AppendLine(sb, $"&{GridOrder}.AscendingOrder = {orderIndex}");
					AppendLine(sb, $"&{GridOrder}.DescendingOrder = {descOrderIndex}" );
					AppendLine(sb, $"&{GridOrder}.GridColumnIndex = {index}");
					AppendLine(sb, $"&{GridOrders}.Add(&{GridOrder})");
				}
			}
		}
		
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			// A null result means no export event is generated.
			if (!ShouldGenerateExport())
				return null;
			StringBuilder sb = new StringBuilder();
			bool ifOpen = false;
			// When a condition is set, the whole body sits inside an If block, and ifOpen ensures
			// the matching EndIf is appended last.
			if (ExportGenerator.HasCondition)
			{
				AppendLine(sb, $"If {ExportGenerator.Condition}");
				ifOpen = true;
			}
			string exportName = FormDesigner.KBObject.GetFullName(GeneratedExportObjectName);
			AppendLine(sb, $"{exportName}.Call({GetExportParameters()})");
			// Unless messages are skipped, the emitted code links to the produced file when its
			// name is non-empty and otherwise shows the error variable.
			if (!ExportGenerator.SkipMsg)
			{
				AppendLine(sb, $"If &{ExcelFileName} <> ''");
				AppendLine(sb, $"Link(&{ExcelFileName})");
				AppendLine(sb, "Else");
				AppendLine(sb, $"msg(&{ErrorMesasge})");
				AppendLine(sb, "EndIf");
			}
			if (ifOpen)
			{
				AppendLine(sb, "EndIf");
			}
			return sb.ToString();
		}
		
		public string GetExportParameters()
		{
			// Arguments come in this order: filter arguments, the generic filter, the order
			// variable, and then the file name and error variable. These last two are added only
			// when messages are not skipped.
			BaseCollection<string> collection = GetReportBaseParameters();
			if (!ExportGenerator.SkipMsg)
			{
				collection.Add($"&{ExcelFileName}");
				collection.Add($"&{ErrorMesasge}");
			}
			// With no arguments an empty string is returned, so the call is emitted as Call().
			if (collection.Count > 0)
			{
				return $"{String.Join(", ", collection.ToArray())}";
			}
			else
				return String.Empty;
		}
		
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> baseParameters = new BaseCollection<string>();
			// Filter arguments and the generic filter variable are added only when a filters node
			// exists. The generic filter is passed with an & prefix.
			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, baseParameters, false);
				if (FiltersNode.ShouldIncludeGenericFilter())
					baseParameters.Add($"&{((IGrid)this).GenericFilterVariableName}");
			}
			if (HasOrderSelection)
			{
				baseParameters.Add(OrderByVariableName);
			}
			return baseParameters;
		}

		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// Like the export event, a null result means no handler is generated when the order-by
			// control is off.
			if (!ShouldGenerateOrderByUserControl())
				return null;
			StringBuilder sb = new StringBuilder();
			AppendLine(sb, $"&{OrderedBy} = &{SelectedOrderBy}");
			if (HasOrderSelection && ShouldGenerateOrderByUI())
			{
				// The chosen order is also copied into the grid settings variable, but only when
				// order selection exists and the order UI is generated.
				AppendLine(sb, $"&{GridSettingsOrderedBy} = &{OrderedBy}");
			}
			GridType_Enum type = GridType;
			WebPanelDesignerSettings settings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
			// For these grid types the emitted code optionally resets CurrentPage to 1 and then
			// always calls Refresh().
			if (type == GridType_Enum.Undefined || type == GridType_Enum.WithoutBaseTable || type == GridType_Enum.DataProviderGrid)
			{
				if (settings.GoToFirstPage)
				{
					AppendLine(sb, $"&{CurrentPage} = 1");
				}
				AppendLine(sb, $"{Grid}.Refresh()");
			}
			else if ((type == GridType_Enum.WithBaseTable || type == GridType_Enum.SDTGrid) && settings.GoToFirstPage)
			{
				// Base-table and SDT grids move to the first page with FirstPage() when
				// GoToFirstPage is set.
				AppendLine(sb, $"{Grid}.FirstPage()");
			}
			else
			{
				// Reached by base-table and SDT grids without GoToFirstPage, and by any other grid
				// type, which all just refresh.
				AppendLine(sb, $"{Grid}.Refresh()");
			}
			return sb.ToString();
		}
	}
}

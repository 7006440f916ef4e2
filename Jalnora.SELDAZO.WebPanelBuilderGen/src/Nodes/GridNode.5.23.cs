/*
 * Generates the grid node's part of a web panel's code. The class attributes declare per-grid
 * controls, variables and methods whose name templates embed {InternalName}. The methods append
 * source statements to a StringBuilder. AppendGridStartEventCode extends the base grid start code
 * with setup for the column-filters control and, when ShouldGenerateOrderByUserControl allows it,
 * the order-by control; each builds a collection of per-column entries carrying a 1-based column
 * index. The Excel export, CSV export and CSV import event implementers all go through
 * GenerateReportEvent, which picks a generator from ExportGenerators by report type.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template carries the {InternalName} placeholder, so two grids on one panel get distinct
	// control, variable and method names. Method templates for events are either a quoted event
	// name or a control.event pair such as OrderByUC_{InternalName}.OrderByChanged.
	[ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// True only when a GridColumnsNode child exists and at least one of its ActionNode
		// children has a ShowBehaviour other than "Never". A missing columns node or a null child
		// list yields false through the null checks and the ?? fallback.
		private bool ContainsOverflowActionMenu()
		{
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
			return gridColumnsNode == null ? false : gridColumnsNode.GetChildrenByType<ActionNode>()?.Any((ActionNode a) => a.ShowBehaviour != "Never") ?? false;
		}

		// True when the columns node holds at least one ActionGroupNode. A missing node or a null
		// child list gives false.
		private bool ContainsActionGroups()
		{
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
			return gridColumnsNode == null ? false : gridColumnsNode.GetChildrenByType<ActionGroupNode>()?.Any() ?? false;
		}
		// The order-by control is wanted only when all of these hold: the designed object is a
		// WebFormNode, the UseNewOrderByOption setting is on, and a visible OrdersNode exists.
		// That OrdersNode must also have an option with a non-null OrderItem that matches an
		// attribute in GridAttributes or a variable in GridVariables. The cast assumes Designer is
		// a FormDesignerPart and throws otherwise.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)Designer).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode orders = this.GetChildByType<OrdersNode>();

			if (Designer.Object is WebFormNode && settings.UseNewOrderByOption)
			{
				if (orders != null && orders.Visible && orders.GecyviLorptions().Any(or => or.OrderItem != null && ((or is AttributeOrderOption && GridAttributes.Any(att => att.Equals(or.ToIGridAttributeNode()))) || (or is VariableOrderOption && GridVariables.Any(v => v.Equals(or.ToIVariableNode()))))))
					return true;
			}
			return false;
		}
		// The filters setup comes after the base start code, and the order-by setup comes after
		// the filters setup, so the emitted statements keep that order.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}
		// Emits a GridColumns collection with one GridColumn entry per attribute or variable
		// column. Other columns, such as actions, are skipped and do not advance the index. For
		// example, columns [attribute A, action X, variable B] give A index 1 and B index 2.
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			if (GridContainsColumnFilters())
			{
				FiltersNode filtersNode = GetChildByType<FiltersNode>();
				sb.AppendLine(string.Format("{0}.GridControlName = {1}.InternalName", GetControlName("GridFiltersUC"), GetControlName("Grid"))); //Grid Name
				sb.AppendLine(string.Concat("&", GetVariableName("GridColumns"), " = new()"));
				int index = 0;

				//Filter
				foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children.Where(c => c is AttributeNode || c is VariableNode))
				{
					// Attribute and variable nodes are cast to IGridItem. A node that does not
					// implement it throws InvalidCastException.
					IGridItem col = (IGridItem)node;
					index++;
					sb.AppendLine(string.Concat("&", GetVariableName("GridColumn"), " = new()")); //GridColumn = new()
					sb.AppendLine(string.Concat("&", GetVariableName("GridColumn"), ".ColumnFilterSectionInternalName = ", col.GetValidFilterSectionName(), ".InternalName"));
					sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridColumn"), index)); //GridColumn.GridColumnIndex = 1
					// The bool from IsColumnActiveFilter is concatenated through ToString, so the
					// emitted statement reads True or False.
					sb.AppendLine(string.Concat("&", GetVariableName("GridColumn"), ".ContainsActiveFilter = ", filtersNode.IsColumnActiveFilter(col)));
					sb.AppendLine(string.Concat("&", GetVariableName("GridColumns"), ".Add(&", GetVariableName("GridColumn"), ")")); //GridColumns.Add(&GridColumn)
				}

			}
		}
		// Emits a GridOrders collection with one entry per grid column that has an ascending or
		// descending order option. The OrdersNode is fetched without a null check, which relies on
		// ShouldGenerateOrderByUserControl having confirmed that it exists.
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (!ShouldGenerateOrderByUserControl())
				return;

			sb.AppendLine(string.Concat(GetControlName("OrderByUC"), ".GridControlName = ", GetControlName("Grid"), ".InternalName"));
			sb.AppendLine(string.Concat("&", GetVariableName("GridOrders"), " = new()")); //GridOrders = new()
			int index = 0;

			foreach (BaseDesignerNode col in GetChildByType<GridColumnsNode>().Children)
			{
				// A value of -1 means no matching option. Otherwise the value is the option's
				// position in the GecyviLorptions list.
				int ascendingOrder = -1;
				int descendingOrder = -1;

				if (col is AttributeNode)
				{
					AttributeNode att = col as AttributeNode;
					// Example: options [A asc, B desc, A desc] give attribute A an ascending
					// position of 0 and a descending position of 2.
					ascendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption or) => or is AttributeOrderOption && att.Equals(or.ToIGridAttributeNode()) && !or.IsDescending);
					descendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption or) => or is AttributeOrderOption && att.Equals(or.ToIGridAttributeNode()) && or.IsDescending);
				}
				else if (col is VariableNode)
				{
					VariableNode var = col as VariableNode;
					// Non-orderable variables keep both positions at -1, so no entry is emitted
					// for them.
					if (var.IsOrderable)
					{
						ascendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption or) => or is VariableOrderOption && var.Equals(or.ToIVariableNode()) && !or.IsDescending);
						descendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((OrderOption or) => or is VariableOrderOption && var.Equals(or.ToIVariableNode()) && or.IsDescending);
					}
				}

				if (ascendingOrder != -1 || descendingOrder != -1)
				{
					// This index counts only columns that produce an entry, so it can differ from
					// the filter index for the same column. With options [A asc, B desc, A desc]
					// and columns A then B, A gets index 1 (positions 0 and 2) and B gets index 2
					// (positions -1 and 1).
					index++;
					sb.AppendLine(string.Concat("&", GetVariableName("GridOrder"), " = new()")); //GridOrder = new()
					sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), ascendingOrder));
					sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), descendingOrder));
					sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), index));
					sb.AppendLine(string.Concat("&", GetVariableName("GridOrders"), ".Add(&", GetVariableName("GridOrder"), ")"));
				}
			}
		}

		// The attribute binds this method to the MethodDef named ExportEvent. The other two
		// implementers bind to ExportToCsvEvent and ImportFromCsv in the same way.
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			return GenerateReportEvent(ReportTypes.Excel);
		}

		[BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.Csv);
		}

		[BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.ImportFromCsv);
		}

		// The generator found for the report type is cast to CollectionProcessingGenerator, and
		// its produced result is returned as a string. A null entry makes the method return null,
		// so no event code is produced. A non-null entry of another type throws on the cast.
		private string GenerateReportEvent(ReportTypes exportAction)
		{
			CollectionProcessingGenerator reportGenerator = (CollectionProcessingGenerator)ExportGenerators[exportAction];

			if (reportGenerator != null)
				return (string)reportGenerator.CollectionProcessing.Produce();

			return null;
		}
	}
}

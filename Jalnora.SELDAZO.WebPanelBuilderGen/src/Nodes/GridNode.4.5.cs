/*
 * Generates the script text for a web-form grid's order-by user control, its export and import
 * events, and its column-reorder handler. Each method is bound by attribute to a named event or
 * subroutine and returns that body as a string, or null to emit nothing.
 * ShouldGenerateOrderByUserControl reads the designer settings and the grid's OrdersNode child. It
 * decides whether both the start-event initialization and the order-by click handler are produced,
 * so the two stay consistent. The three report methods share a single helper that differs only in
 * the ReportTypes value.
 */
using System;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Locations;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.FormDesignerPartTypes.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// This node will be used to configure a grid in a Web Form.
	/// </summary>
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.AlwaysPrivate, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.AlwaysPrivate, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.AlwaysPrivate, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.AlwaysPrivate, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.AlwaysPrivate, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.AlwaysPrivate, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysPrivate, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysPrivate, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.AlwaysPrivate, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.AlwaysPrivate, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.AlwaysPrivate, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.AlwaysPrivate, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.AlwaysPrivate, "ExcelErr_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.AlwaysPrivate, MethodVisibilityType_Enum.NotVisible, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysPrivate, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.AlwaysPublic, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.AlwaysPrivate, MethodVisibilityType_Enum.AlwaysPrivate, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysPrivate, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysPrivate, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysPrivate, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.AlwaysPrivate, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.AlwaysPrivate, MethodVisibilityType_Enum.AlwaysPrivate, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.AlwaysPrivate, MethodVisibilityType_Enum.AlwaysPrivate, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.AlwaysPrivate, MethodVisibilityType_Enum.AlwaysPrivate, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.AlwaysPrivate, MethodVisibilityType_Enum.AlwaysPrivate, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.AlwaysPrivate, MethodVisibilityType_Enum.AlwaysPrivate, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.AlwaysPrivate, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.AlwaysPrivate, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.AlwaysPrivate, MethodVisibilityType_Enum.AlwaysPrivate, "'E_SelectColumns({InternalName})'", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysPrivate, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysPrivate, "Export_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Returns true at once if the settings ask for user-control variables or runtime metadata
		// retrieval. Otherwise it needs an OrdersNode child: a master-page form then always
		// qualifies. Any other form qualifies only if some order option has a user control and at
		// least one grid attribute shows a column filter or one grid variable uses user-defined
		// ordering.
		public bool ShouldGenerateOrderByUserControl()
		{
			// The cast assumes the root part is a FormDesignerPart; any other part type makes the
			// cast throw.
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(this.RootPart)).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
			if (settings.GenerateVars4UCs || settings.GridDataProvider == Defs.MetadataRetrieval.RUNTIME)
			{
				return true;
			}
			// A grid with no OrdersNode child reaches the final return and gets false.
			OrdersNode orders = (GetChildByType<OrdersNode>());

			if (orders != null)
			{
				// If the root node is not a WebFormNode, the null-conditional yields null and the
				// comparison is false, so the order-option check decides.
				if (((this.RootNode) as WebFormNode)?.GetFormGenType() == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.MasterPage)
				{
					return true;
				}
				//If there are grid attribute nodes with column filtering enabled or grid variable nodes with user ordering
				//enabled then we should generate the vars in the main grid class.
				return orders.GecyviLorptions().Any(or => or?.UserControl != null && (GridAttributes.Any(als => als.ShowColumnFilter == true) || GridVariables.Any(alt => alt.OrderByUserDefinition == true)));
			}
			return false;
		}
		// The order-by initialization is appended after the base start-event code, so it runs once
		// the grid's usual start logic is in place.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		// Runs only for master-page forms where the order-by control is generated. It first links
		// the control to the grid by name and creates an empty GridOrders list, then adds one
		// GridOrder per grid column that takes part in any order option.
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (RootNode.GetFormGenType() == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.MasterPage && ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine($"{OrderByUC}.GridControlName = {Grid}.InternalName");
				sb.AppendLine($"&{GetPrivateVariableName("GridOrders")} = new()");

				// Create the list with column controls and its order
				var grid = (GridColumnsNode)(GetChildByType<GridColumnsNode>());
				// One-based position that counts only columns with at least one order, not every
				// child of the columns node.
				int columnIndex = 0;
				foreach (BaseDesignerNode node in grid.Children)
				{
					// Stays -1 for nodes that are neither attributes nor variables, so those
					// columns are skipped.
					int ascOrderIndex = -1;
					int descOrderIndex = -1;
					if (node is AttributeNode att)
					{
						// FindIndex gives the zero-based position of the matching order option, or
						// -1 if none matches; the ?? keeps -1 when there is no OrdersNode.
						ascOrderIndex = GetChildByType<OrdersNode>()?.GecyviLorptions().FindIndex(or => or.AscendingAttributeNode == att) ?? -1;
						descOrderIndex = GetChildByType<OrdersNode>()?.GecyviLorptions().FindIndex(or => or.DescendingAttributeNode == att) ?? -1;
					}
					else if (node is VariableNode v)
					{
						ascOrderIndex = GetChildByType<OrdersNode>()?.GecyviLorptions().FindIndex(or => or.AscendingVariableNode == v) ?? -1;
						descOrderIndex = GetChildByType<OrdersNode>()?.GecyviLorptions().FindIndex(or => or.DescendingVariableNode == v) ?? -1;
					}
					// Example: columns A (ascending in order 0), B (no order), C (descending in
					// order 2). A gets Asc 0, Desc -1, index 1. B is skipped. C gets Asc -1, Desc
					// 2, index 2.
					if (ascOrderIndex != -1 || descOrderIndex != -1)
					{
						columnIndex++;
						// The same GridOrder variable is re-created with new() for each column
						// before it is filled and added, so each list entry starts from a fresh
						// object.
						sb.AppendLine($"&{GetPrivateVariableName("GridOrder")} = new()");
						sb.AppendLine($"&{GetPrivateVariableName("GridOrder")}.AscendingOrder = {ascOrderIndex}");
						sb.AppendLine($"&{GetPrivateVariableName("GridOrder")}.DescendingOrder = {descOrderIndex}");
						sb.AppendLine($"&{GetPrivateVariableName("GridOrder")}.GridColumnIndex = {columnIndex}");
						sb.AppendLine($"&{GetPrivateVariableName("GridOrders")}.Add(&{GetPrivateVariableName("GridOrder")})");
					}
				}
			}
		}

		// The export, CSV export and CSV import events all delegate to GenerateReportEvent,
		// differing only in the ReportTypes value passed.
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			return GenerateReportEvent(ReportTypes.ExportToFile);
		}

		[BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.ExportToCsv);
		}

		[BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.ImportFromCsv);
		}

		// Returns null when no generator is found for the action. Otherwise it returns the body of
		// the generator's ExportToFileEvent method; the generator picked for the action decides
		// what that body contains.
		private string GenerateReportEvent(ReportTypes exportAction)
		{
			ImportExportGenerator eg = GetReportGenerator(exportAction);
			return eg == null ? null : (string)GetMethodBody(eg.ExportToFileEvent);
		}

		// Emits the column-order-changed handler only when the effective runtime column reorder
		// value is Enable; any other value yields null and no handler.
		[BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
		public string GenerateColumnOrderChangedEvent()
		{
			if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == Common.PropertyDefinitions.RuntimeColumnReorderValue.Enable)
			{
				StringBuilder sb = new StringBuilder();
				AppendGridColumnOrderChangedCode(sb);
				return sb.ToString();
			}
			return null;
		}

		// Uses the same condition as the start-event initialization, so the click handler exists
		// exactly when the control is initialized.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (!ShouldGenerateOrderByUserControl())
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			// Copies the order chosen in the control into the OrderedBy variable that the grid's
			// ordering reads.
			sb.AppendLine($"&{GetPrivateVariableName("OrderedBy")} = &{GetPrivateVariableName("SelectedOrderBy")}");
			// With the runtime reorder panel and order-by UI both in use, the panel's own
			// ordered-by variable is kept in sync as well.
			if (IsUsingReorderRuntimePanel() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine($"&{GetPrivateVariableName("GridSettingsOrderedBy")} = &{GetPrivateVariableName("OrderedBy")}");
			}
			BaseGridNode.GridType_Enum gridType = GridType;
			var settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(this.RootPart)).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
			// The default grid type is handled like grids without a base table and data-provider
			// grids. For these, going back to the first page means setting the CurrentPage
			// variable to 1 before Refresh.
			if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				// The navigation setting is matched by exact string equality with GoToFirstPage;
				// any other value keeps the current page.
				if (settings.GridNavigationType.Equals("GoToFirstPage"))
				{
					sb.AppendLine($"&{GetPrivateVariableName("CurrentPage")} = 1");
				}
				sb.AppendLine($"{Grid}.Refresh()");
			}
			else if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// Base-table and SDT grids go back to the start with FirstPage(); otherwise they
				// only refresh. Example: a WithBaseTable grid set to GoToFirstPage emits
				// FirstPage() and no Refresh().
				if (settings.GridNavigationType.Equals("GoToFirstPage"))
				{
					sb.AppendLine($"{Grid}.FirstPage()");
				}
				else
				{
					sb.AppendLine($"{Grid}.Refresh()");
				}
			}
			else
			{
				// Any other grid type just refreshes and keeps its current page.
				sb.AppendLine($"{Grid}.Refresh()");
			}
			// The result always holds the OrderedBy assignment followed by exactly one navigation
			// or refresh line; it is never empty once this point is reached.
			return sb.ToString();
		}
	}
}

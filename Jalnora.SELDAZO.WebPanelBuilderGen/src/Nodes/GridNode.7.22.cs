/*
 * Produces generated code text for a grid node: class attributes declare the controls, variables
 * and events the grid contributes, each named from a pattern that contains {InternalName}. One
 * method emits initialization lines that fill a collection of column-to-order mappings for the
 * order-by user control. Others return event source text for export, CSV export and CSV import by
 * looking up a generator per report type. The order-by change handler applies the selected order
 * and then either refreshes the grid or returns it to the first page, depending on grid type and
 * designer settings.
 */
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.GenerationUtilities;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.DataProvider;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef below registers an element whose final name comes
	// from its pattern with {InternalName} in it, so two grids on one panel get distinct names
	// such as GridOrders_GridA and GridOrders_GridB.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("OrderByUC", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, pattern: "'ToggleContentView_{InternalName}'", includeWebConvention: true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, pattern: "'E_ApplyGridConfiguration({InternalName})'", includeWebConvention: true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, pattern: "'E_ApplyFreezeColumnTitles({InternalName})'", includeWebConvention: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, pattern: "'E_HideShowColumns({InternalName})'", includeWebConvention: true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, pattern: "'U_OnLineActivate({InternalName})'", includeWebConvention: true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, pattern: "'Export_{InternalName}'", includeWebConvention: true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, pattern: "'ExportToCsv_{InternalName}'", includeWebConvention: true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, pattern: "'ImportFromCsv_{InternalName}'", includeWebConvention: true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, pattern: "'E_SelectColumns({InternalName})'", includeWebConvention: true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Writes nothing unless ShouldGenerateOrderByUserControl is true, so the order-by control,
		// the GridOrders collection and the OrderByUCClick handler below are produced under the
		// same condition.
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine($"{GetElementNameFromAttribute("OrderByUC")}{K2BKeyWords.DOT}GridControlName = {GetElementNameFromAttribute("Grid")}.InternalName");
				// The collection is recreated before any Add line, so running the generated code
				// again does not keep entries from an earlier run.
				sb.AppendLine($"{K2BKeyWords.AMPERSAND}{GetElementName("GridOrders")} = new()");

				// Counts only columns that produce an entry, so GridColumnIndex is a position
				// among orderable columns and not among all columns: with columns A (no order), B
				// and C (both ordered), B gets 1 and C gets 2.
				int ctrGridOrder = 0;

				// For each column initialize Grid Columns Order
				foreach (BaseDesignerNode nodeInCol in GetChildByType<GridColumnsNode>().Children)
				{
					// -1 is the FindIndex result for no match and is also the value written into
					// the generated code when a direction has no order.
					int indexAsc = -1, indexDesc = -1;
					if (nodeInCol is AttributeNode att)
					{
						// Indexes refer to positions in the list returned by GecyviLorptions on
						// the OrdersNode child, matched by order Id, so changing that list's order
						// changes the emitted numbers.
						indexAsc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.Id == att.Order);
						indexDesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.Id == att.DescendingOrder);
					}
					else if (nodeInCol is VariableNode varNode)
					{
						// Variable columns are matched only when an order is set; attribute
						// columns are always looked up.
						if (varNode.Order != TypeHelper.OID_NONE)
						{
							indexAsc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.Id == varNode.Order);
							indexDesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.Id == varNode.DescendingOrder);
						}
					}

					// A column needs only one direction to qualify; a column with just a
					// descending order emits AscendingOrder = -1 and its real DescendingOrder
					// index.
					if (indexAsc != -1 || indexDesc != -1)
					{
						ctrGridOrder++;
						// The single GridOrder variable is reassigned to a new instance for every
						// column before being added, so each collection entry is a separate
						// object.
						sb.AppendLine($"{K2BKeyWords.AMPERSAND}{GetElementName("GridOrder")} = new()");
						sb.AppendLine($"{K2BKeyWords.AMPERSAND}{GetElementName("GridOrder")}{K2BKeyWords.DOT}AscendingOrder = {indexAsc}");
						sb.AppendLine($"{K2BKeyWords.AMPERSAND}{GetElementName("GridOrder")}{K2BKeyWords.DOT}DescendingOrder = {indexDesc}");
						sb.AppendLine($"{K2BKeyWords.AMPERSAND}{GetElementName("GridOrder")}{K2BKeyWords.DOT}GridColumnIndex = {ctrGridOrder}"); 
						sb.AppendLine($"{K2BKeyWords.AMPERSAND}{GetElementName("GridOrders")}.Add({K2BKeyWords.AMPERSAND}{GetElementName("GridOrder")})");
					}
				}
			}
		}

		#region Report generation
		// This and the next two implementers differ only in the ReportTypes key they pass to
		// GenerateReportEvent.
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			return GenerateReportEvent(ReportTypes.Export);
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

		private string GenerateReportEvent(ReportTypes exportAction)
		{
			// Looks up the generator registered for the requested report type in ExportGenerators
			// and casts it to CollectionProcessingGenerator.
			CollectionProcessingGenerator generator = (CollectionProcessingGenerator)ExportGenerators[exportAction];
			// A null generator yields null instead of event text; otherwise the generator's
			// EventSourceElement is returned as the event body.
			return generator != null ? (string)generator.Implementers.EventSourceElement : null;
        }
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            // Returning null here keeps the event out of the output when no order-by control is
            // generated, matching the check in AppendOrderByUCInitializationCode.
            if (!ShouldGenerateOrderByUserControl())
                return null;

            StringBuilder sb = new StringBuilder();

            // The value the control reports as selected becomes the grid's active order before any
            // refresh, so the reload uses the new order.
            sb.AppendLine($"{K2BKeyWords.AMPERSAND}{GetElementName("OrderedBy")} = {K2BKeyWords.AMPERSAND}{GetElementName("SelectedOrderBy")}");
            // The order is copied into the persisted grid settings only when settings persistence
            // and the order-by UI are both enabled.
            if (ShouldPersistGridSettings() && ShouldGenerateOrderByUI())
            {
                sb.AppendLine($"{K2BKeyWords.AMPERSAND}{GetElementName("GridSettingsOrderedBy")} = {K2BKeyWords.AMPERSAND}{GetElementName("OrderedBy")}");
            }

            GridType_Enum gridType = GridType;
            WebPanelDesignerSettings settings = this.FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();

            // Grids without a base table and data-provider grids page through the CurrentPage
            // variable, so going back to page one means resetting it to 1 and then refreshing.
            if (gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
            {
                // Compares against the exact string GoToFirstPage; any other value, including a
                // different casing, takes the refresh-only branch.
                if (settings.GridRedirectionToFirstPage == "GoToFirstPage")
                {
                    sb.AppendLine($"{K2BKeyWords.AMPERSAND}{GetElementName("CurrentPage")} = 1");
                    sb.AppendLine($"{GetElementNameFromAttribute("Grid")}.Refresh()");
                }
                else
                    sb.AppendLine($"{GetElementNameFromAttribute("Grid")}.Refresh()");
            }
            else if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
            {
                // Base-table and SDT grids use the grid's own FirstPage() call instead of a page
                // variable.
                if (settings.GridRedirectionToFirstPage == "GoToFirstPage")
                    sb.AppendLine($"{GetElementNameFromAttribute("Grid")}.FirstPage()");
                else
                    sb.AppendLine($"{GetElementNameFromAttribute("Grid")}.Refresh()");
            }
            else
            {
                // Any other grid type is refreshed without changing page, whatever the redirection
                // setting is.
                sb.AppendLine($"{GetElementNameFromAttribute("Grid")}.Refresh()");
            }

            // Each AppendLine ends its line with a newline, so the event body is returned as one
            // generated statement per line.
            return sb.ToString();
        }
        #endregion
    }
}

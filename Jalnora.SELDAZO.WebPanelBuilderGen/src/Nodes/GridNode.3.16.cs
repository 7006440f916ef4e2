/*
 * Generates code for one grid node in a web panel designer, layered on the base grid node's
 * generator. The attributes declare the controls, variables, events and subroutines the grid
 * contributes, each named from a template containing {InternalName}. The start-event override adds
 * to the base start code and, for the abstract web form generator, emits initialization of an
 * order-by user control from the grid's column and order child nodes. The event implementers
 * return generated code text, or null when a feature's settings do not call for it. The order-by
 * click handler and the start-event initialization both decide through
 * ShouldGenerateOrderByUserControl.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Security;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Group;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template embeds {InternalName}, which gives every grid in a form its own set of names.
	// OrderByUC and ExtendedGridUC share the template ExtendedGridUC_{InternalName}. The
	// OrderByChanged and ColumnOrderChanged events below are therefore declared on that shared
	// control name.
	[ControlDef("SelectColumns", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Public Methods

		public bool ShouldGenerateOrderByUserControl()
		{
			// The settings come from the root form part, so this cast assumes the root node is a
			// FormDesignerPart.
			var settings = ((FormDesignerPart)RootNode).GetSettingsProperties<WebPanelDesignerSettings>();

			// A grid without an OrdersNode child has no orders to expose, so no order-by control
			// is generated.
			var ordersNode = GetChildByType<OrdersNode>();
			if (ordersNode == null)
				return false;

			// The control is generated only when the order-by-all-columns setting is on and the
			// root is a WebFormNode. It also needs at least one defined order that sorts by one of
			// the grid's attributes or variables. Otherwise the result is false.
			if (settings.GetEnableOrderByForAllColumns() && RootNode as WebFormNode != null)
				return ordersNode.GecyviLorptions().Any(or => GridAttributes.Any(or.IsOrderBy) || GridVariables.Any(or.IsOrderBy));

			return false;
		}

		#endregion

		#region Overrides

		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base start code is emitted first, then a blank line, then the newer start code.
			// The order-by initialization is appended last.
			base.AppendGridStartEventCode(sb);
			sb.AppendLine();
			AppendGridStartEventCodeNew(sb);

			AppendOrderByUCInitializationCode(sb);
		}

		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			// Only the abstract web form generator receives this initialization. Any other
			// generator gets nothing appended here.
			if (RootNode.WebFormGenerator != WebFormGenerators_Enum.Abstract)
				return;
			
			// Initialize SELDAZOOrderByUserControl
			if (ShouldGenerateOrderByUserControl())
			{
				// The control is bound to the grid by the grid control's InternalName. The
				// GridOrders collection is then reset before the per-column entries are added.
				sb.AppendLine(GetControlName("OrderByUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
				sb.AppendLine("&" + GetVariableName("GridOrders") + " = new()");

				// columnIndex advances only for columns that have an order, so it counts ordered
				// columns from 1 rather than every column. For example, with columns A (no order)
				// and B (ascending at order 0, descending at order 1), only B is emitted, with
				// AscendingOrder 0, DescendingOrder 1 and GridColumnIndex 1.
				int columnIndex = 0;
				foreach (var node in GetChildByType<GridColumnsNode>().Children)
				{
					// The value -1 matches what FindIndex returns when nothing matches, so -1
					// means no order in that direction.
					int orderAsc = -1;
					int orderDesc = -1;

					var attNode = node as AttributeNode;
					if (attNode != null)
					{
						// Ascending and descending positions are looked up separately. A column
						// may match one, both or neither order.
						orderAsc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsOrderBy(attNode));
						orderDesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDescendingOrderBy(attNode));
					}
					else
					{
						// Columns that are neither attribute nor variable nodes keep -1 for both
						// directions and are skipped.
						VariableNode varNode = node as VariableNode;
						if (varNode != null)
						{
							orderAsc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsOrderBy(varNode));
							orderDesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDescendingOrderBy(varNode));
						}
					}

					// A column needs a match in only one direction to get an entry. The unmatched
					// direction is written as -1.
					if (orderAsc != -1 || orderDesc != -1)
					{
						columnIndex++;
						sb.AppendLine("&" + GetVariableName("GridOrder") + " = new()");
						sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), orderAsc));
						sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), orderDesc));
						sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), columnIndex));
						sb.AppendLine("&" + GetVariableName("GridOrders") + ".Add(&" + GetVariableName("GridOrder") + ")");
					}
				}
			}
		}
		#endregion Overrides

		#region Methods implementation

		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			return GenerateReportEvent(ReportTypes.IR);
		}

		[BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.CSV);
		}

		[BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.IC);
		}

		[BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
		public string GenerateColumnOrderChangedEvent()
		{
			// Code is produced only when runtime column reordering resolves to Yes. For any other
			// value the method returns null.
			if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
			{
				var sb = new StringBuilder();
				AppendColumnOrderChangedEventCode(sb);
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// This uses the same check as the start-event initialization, so the handler exists
			// only when the control is initialized.
			if (!ShouldGenerateOrderByUserControl())
				return null;

			StringBuilder sb = new StringBuilder();
			// The user's selection from the control becomes the grid's active order.
			sb.AppendLine("&" + GetVariableName("OrderedBy") + " = &" + GetVariableName("SelectedOrderBy"));

			// When grid settings and the order-by UI are both generated, the settings copy of the
			// order is kept in step with the new value.
			if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
				sb.AppendLine("&" + GetVariableName("GridSettingsOrderedBy") + " = &" + GetVariableName("OrderedBy"));

			var type = GridType;
			var settings = ((FormDesignerPart)RootNode).GetSettingsProperties<WebPanelDesignerSettings>();

			// Grids of the default type, without a base table, or driven by a data provider handle
			// paging through the CurrentPage variable. With GoToFirstPage set, that variable is
			// reset to 1 before the refresh.
			if (type == default(GridType_Enum) || type == GridType_Enum.WithoutBaseTable || type == GridType_Enum.DataProviderGrid)
			{
				if (settings.RefreshBehavior.Contains("GoToFirstPage"))
					sb.AppendLine("&" + GetVariableName("CurrentPage") + " = 1");
				sb.AppendLine(GetControlName("Grid") + ".Refresh()");
			}
			else if ((type == GridType_Enum.WithBaseTable || type == GridType_Enum.SDTGrid) && settings.RefreshBehavior.Contains("GoToFirstPage"))
			{
				// Grids with a base table or SDT grids go back to their first page through
				// FirstPage() when GoToFirstPage is set.
				sb.AppendLine(GetControlName("Grid") + ".FirstPage()");
			}
			else
			{
				// Reached by base-table or SDT grids when GoToFirstPage is not set, and by any
				// other grid type. These only refresh.
				sb.AppendLine(GetControlName("Grid") + ".Refresh()");
			}

			return sb.ToString();
		}

		#endregion

		#region private

		private string GenerateReportEvent(ReportTypes exportAction)
		{
			// The entry is cast to ImportExportGenerator, so an entry of another type would throw
			// here. The generated event body is the generator's UserEditable value. A null
			// generator yields null.
			var generator = (ImportExportGenerator)ExportGenerators[exportAction];
			if (generator != null)
				return (string)generator.UserEditable;

			return null;
		}


		#endregion
	}
}

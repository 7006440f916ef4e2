/*
 * Emits generated event and initialization code for a grid placed on a web panel. The class
 * attributes declare named controls, variables and events whose names are patterns built around
 * `{InternalName}`. Methods marked `BaseDesignerNodeMethodImplementer` return the code for those
 * declared events, or null when nothing applies. `ShouldGenerateOrderByUserControl` gates two
 * things: the order-by list built during the grid start event, and the handler that reacts when
 * that control's order changes. The three report events pass a report type to a generator looked
 * up in `ExportGenerators`.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Functions.GridFunctions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Formulas;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// `OrderByUC` and `ExtendedGridUC` share the same name pattern. As a result, the
	// `OrderByUCClick` handler is bound to that control's `OrderByChanged` event.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		ManagesChildrenSet = true,
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]
	[ControlDef("OrderByUC", ControlType_Enum.UDMPropertyReference, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UDMPropertyReference, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UDMPropertyReference, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UDMPropertyReference, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UDMPropertyReference, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UDMPropertyReference, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UDMPropertyReference, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UDMPropertyReference, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]


	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]


	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]


	
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{

		// Returns true only if the parent form is a `WebFormNode`, the knowledge base version is
		// `WebV18`, an `OrdersNode` child exists, and one of its options matches a grid column. A
		// match is an option whose `Order` equals a grid attribute's ascending order, or whose
		// `Order.Name` equals a grid variable's name.
		public bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings configSettings = ParentWebPanel.GetSettingsProperties<WebPanelDesignerSettings>();
			if (ParentWebFormNode is WebFormNode &&
				configSettings.KnowledgeBase.MainObject.Version == KBVersion.WebV18)
			{
				OrdersNode orders = GetChildByType<OrdersNode>();
				if (orders != null)
				{
					// The null check on `or.Order` comes first because both branches dereference
					// it. An option with no order can never make this true.
					return orders.GecyviLorptions().Any(or => or.Order != null && (GridAttributes.Any(att => att.GetOrderAtt() == or.Order) || GridVariables.Any(att => att.Name == or.Order.Name)));
				}
			}
			return false;
		}

		// Appends to the same builder in sequence: base start code, then
		// `AppendGPGridStartEventCode`, then the order-by list. The order-by lines therefore come
		// last in the start event.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendGPGridStartEventCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			// The order-by list is emitted only for the `WebPanel` generator. It also needs
			// `ShouldGenerateOrderByUserControl` to pass.
			if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.AppendLine(GetPropertyValueByName("OrderByUC") + ".GridControlName = " + GetPropertyValueByName("Grid") + ".InternalName");
					// The `GridOrders` collection is recreated on every start, so entries never
					// accumulate across runs.
					sb.AppendLine("&" + GetPropertyValueByName("GridOrders") + " = new()");
					// `baseIndex` counts only columns that have an order, and it is incremented
					// before use, so it starts at 1. For columns A (no order), B (ordered), C
					// (ordered), B gets index 1 and C gets 2.
					int baseIndex = 0;
					// Only attribute and variable columns can match. Any other column type keeps
					// both indexes at -1 and is skipped.
					foreach (BaseDesignerNode n in GetChildByType<GridColumnsNode>())
					{
						int i = -1;
						int d = -1;
						if (n is AttributeNode)
						{
							var att = n as AttributeNode;
							// `GetChildByType<OrdersNode>()` is non-null here because the gate
							// above already required it. `FindIndex` returns the option's
							// position, or -1 when no option uses this attribute's ascending
							// order. The next line does the same for the descending order.
							i = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Order == att.GetOrderAtt());
							d = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Order == att.GetOrderDes());
						}
						else if (n is VariableNode)
						{
							var var = n as VariableNode;
							// Variables have no separate descending order. Both searches use the
							// same condition, so `i` and `d` are always equal for a variable
							// column.
							i = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Order != null && or.Order.Name == var.Name);
							d = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Order != null && or.Order.Name == var.Name);
						}
						// One matching direction is enough to emit an entry.
						if (i != -1 || d != -1)
						{
							baseIndex++;
							sb.AppendLine("&" + GetPropertyValueByName("GridOrder") + " = new()");
							// A missing direction is written as -1. For example, an attribute
							// whose ascending order is option 2 and which has no descending option
							// gives `AscendingOrder = 2` and `DescendingOrder = -1`.
							sb.AppendLine(String.Format("&{0}.AscendingOrder = {1}", GetPropertyValueByName("GridOrder"), i));
							sb.AppendLine(String.Format("&{0}.DescendingOrder = {1}", GetPropertyValueByName("GridOrder"), d));
							sb.AppendLine(String.Format("&{0}.GridColumnIndex = {1}", GetPropertyValueByName("GridOrder"), baseIndex));
							sb.AppendLine("&" + GetPropertyValueByName("GridOrders") + ".Add(&" + GetPropertyValueByName("GridOrder") + ")");
						}
					}
				}
			}
		}
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			return GenerateReportEvent(ReportTypes.Export);
		}

		[BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.ExportCsv);
		}

		[BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.ImportCsv);
		}
		// Looks up the generator for the report type and returns its `WebPanelEventCode`. If the
		// lookup yields null, the method returns null and no code is produced for that event.
		private string GenerateReportEvent(ReportTypes exportAction)
		{
			ImportExportGenerator gen = (ImportExportGenerator)ExportGenerators[exportAction];
			if (gen != null)
			{
				return gen.WebPanelEventCode;
			}
			return null;
		}
		[BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
		public string GenerateColumnOrderChangedEvent()
		{
			// Returns null when runtime column reordering is `None`. Otherwise the code comes from
			// `GenerateColumnOrderControlChanged`.
			if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.None)
			{
				StringBuilder sb = new StringBuilder();
				GenerateColumnOrderControlChanged(this, sb);
				return sb.ToString();
			}
			return null;
		}
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// Uses the same gate as the start-event initialization, so the handler exists only
			// when the order list was built.
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder sb = new StringBuilder();
				// Copies the order chosen in the control into the grid's `OrderedBy` variable.
				sb.AppendLine("&" + GetPropertyValueByName("OrderedBy") + " = &" + GetPropertyValueByName("SelectedOrderBy"));
				// The grid-settings copy of the order is kept in step only when both
				// `AllowTotalPages` and `ShouldGenerateOrderByUI()` hold.
				if (AllowTotalPages && ShouldGenerateOrderByUI())
				{
					sb.AppendLine("&" + GetPropertyValueByName("GridSettingsOrderedBy") + " = &" + GetPropertyValueByName("OrderedBy"));
				}
				GridType_Enum gridType = GridType;
				WebPanelDesignerSettings configSettings = ParentWebPanel.GetSettingsProperties<WebPanelDesignerSettings>();
				// An unset grid type is handled like grids without a base table and data-provider
				// grids. These reset `CurrentPage` to 1 when `GoToFirstPage` is available, and
				// always call `Refresh()`.
				if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
				{
					if (configSettings.KnowledgeBase.MainObject.Version.FunctionAvailable("GoToFirstPage"))
					{
						sb.AppendLine("&" + GetPropertyValueByName("CurrentPage") + " = 1");
					}
					sb.AppendLine(GetPropertyValueByName("Grid") + ".Refresh()");
				}
				else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) &&
					configSettings.KnowledgeBase.MainObject.Version.FunctionAvailable("GoToFirstPage"))
				{
					// Base-table and SDT grids jump to the first page with `FirstPage()` when the
					// version supports it.
					sb.AppendLine(GetPropertyValueByName("Grid") + ".FirstPage()");
				}
				else
				{
					// Reached by base-table or SDT grids whose version lacks `GoToFirstPage`, and
					// by any other grid type. These only refresh.
					sb.AppendLine(GetPropertyValueByName("Grid") + ".Refresh()");
				}
				return sb.ToString();
			}
			return null;
		}
	}
}

/*
 * Emits the generated source lines for a grid node. The class attributes declare the controls,
 * variables and events the node adds, each named by filling {InternalName} from the node.
 * AppendGridStartEventCode runs the base start code first, then the code that initializes the
 * column-filter user control, then the code that initializes the order-by user control, all into
 * one builder. GenerateExportEvent builds a call to the generated export object, using the
 * argument list from GetExportParameters, which extends GetReportBaseParameters. When the export
 * controller does not support the chosen generator, both the arguments and the event body gain
 * file-name and error handling.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each {InternalName} placeholder in these definitions is replaced per node, so two grids on
	// one panel get distinct names such as GridColumns_A and GridColumns_B.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", InternalNameDescription = "Name", InternalNameVisible = true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.SDT, ControlVisibilityType_Enum.Visible, "GridFiltersUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Visible, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Visible, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Visible, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Visible, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Visible, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Visible, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicUse, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.SDT, ControlVisibilityType_Enum.Visible, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.SDT, ControlVisibilityType_Enum.Visible, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.SDT, ControlVisibilityType_Enum.Visible, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'E_SelectColumns({InternalName})'", true)]
	[ControlDef("OrderByUC", ControlType_Enum.SDT, ControlVisibilityType_Enum.Visible, "OrderByUC_{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Visible, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Visible, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Visible, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.SDT, ControlVisibilityType_Enum.Visible, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Code Generation

		// All three steps append to the same builder in this order, so the user-control setup
		// lines follow the base grid start code.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);

			AppendGridFiltersUCInitializationCode(sb);

			AppendOrderByUCInitializationCode(sb);
		}

		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			// Nothing is emitted for grids without column filters.
			if (GridContainsColumnFilters())
			{
				FiltersNode _filtersNode = GetChildByType<FiltersNode>();

				AppendLine(sb, GetControl("GridFiltersUC") + ".GridControlName = " + GetControl("Grid") + ".InternalName");

				// The collection is recreated before items are added, so each run of the start
				// code rebuilds it rather than appending to old entries.
				AppendLine(sb, "&" + GetVariable("GridColumns") + " = new()");

				// This is a one-based position counted over IGridItem children only. Children
				// [attribute, non-item, variable] get indices 1 and 2.
				int _count = 0;

				foreach (IGridItem _gridColumn in GetChildByType<GridColumnsNode>().Where(_node => _node is IGridItem))
				{
					_count++;
					AppendLine(sb, "&" + GetVariable("GridColumn") + " = new()");
					// The cast requires each IGridItem child reached here to be a GridColumnNode.
					AppendLine(sb, "&" + GetVariable("GridColumn") + ".ColumnFilterSectionInternalName = " + ((GridColumnNode)_gridColumn).GetFilterSectionNode() + ".InternalName");
					AppendLine(sb, string.Format("&{0}.GridColumnIndex = {1}", GetVariable("GridColumn"), _count));
					AppendLine(sb, "&" + GetVariable("GridColumn") + ".ContainsActiveFilter = " + _filtersNode.ContainsActiveFilter(_gridColumn));
					AppendLine(sb, "&" + GetVariable("GridColumns") + ".Add(&" + GetVariable("GridColumn") + ")");
				}
			}
		}

		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				AppendLine(sb, GetControl("OrderByUC") + ".GridControlName = " + GetControl("Grid") + ".InternalName");

				AppendLine(sb, "&" + GetVariable("GridOrders") + " = new()");

				int _orderableColumnCount = 0;
				// This loop walks every child of the columns node, not only IGridItem ones.
				foreach (BaseDesignerNode _gridColumnNode in GetChildByType<GridColumnsNode>())
				{
					// -1 marks that no order entry matched. FindIndex otherwise gives the
					// zero-based position in the order list.
					int _dscIndex = -1;
					int _ascIndex = -1;

					if (_gridColumnNode is AttributeNode)
					{
						AttributeNode _attribute = (AttributeNode)_gridColumnNode;

						_ascIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(_order => _order.HasAttribute(_attribute) && string.Equals(_order.Direction, "ASC", StringComparison.Ordinal));
						_dscIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(_order => _order.HasAttribute(_attribute) && string.Equals(_order.Direction, "DESC", StringComparison.Ordinal));
					}
					else if (_gridColumnNode is VariableNode)
					{
						VariableNode _variable = (VariableNode)_gridColumnNode;
						// Only numeric-typed variables are looked up. Other variables keep both
						// indices at -1 and are skipped below.
						if (_variable.IsLong() || _variable.IsInteger() || _variable.IsNumeric())
						{
							_ascIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(_order => _order.HasVariable(_variable) && string.Equals(_order.Direction, "ASC", StringComparison.Ordinal));
							_dscIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(_order => _order.HasVariable(_variable) && string.Equals(_order.Direction, "DESC", StringComparison.Ordinal));
						}
					}

					// A column with neither direction does not advance the counter, so
					// GridColumnIndex numbers orderable columns only. For columns A (orderable), B
					// (not) and C (orderable), the indices are 1 and 2.
					if (_ascIndex == -1 && _dscIndex == -1)
					{
						continue;
					}

					_orderableColumnCount++;
					AppendLine(sb, "&" + GetVariable("GridOrder") + " = new()");
					// For order entries [X ASC, Y DESC, X DESC] and column X, this gives
					// AscendingOrder 0 and DescendingOrder 2.
					AppendLine(sb, string.Format("&{0}.AscendingOrder = {1}", GetVariable("GridOrder"), _ascIndex));
					AppendLine(sb, string.Format("&{0}.DescendingOrder = {1}", GetVariable("GridOrder"), _dscIndex));
					AppendLine(sb, string.Format("&{0}.GridColumnIndex = {1}", GetVariable("GridOrder"), _orderableColumnCount));

					AppendLine(sb, "&" + GetVariable("GridOrders") + ".Add(&" + GetVariable("GridOrder") + ")");
				}
			}
		}

		// This returns null when no export is to be generated, so the event has no body.
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			if (!ShouldGenerateExport())
				return null;

			StringBuilder _body = new StringBuilder();
			// This records whether an If was opened, so that a matching EndIf closes it at the
			// end.
			bool _hasIfOrElseIf = false;

			if (ExportController.HasCondition(ExportGenerator))
			{
				AppendLine(_body, "If " + ExportController.GetCondition(ExportGenerator));
				_hasIfOrElseIf = true;
			}

			// The call target is the export object's reference from the generator, joined by a dot
			// to the generated export name.
			string _exportName = GetGenerator().GetObjectReference(GeneratedExportKBObject) + "." + GeneratedExportObjectName;
			AppendLine(_body, _exportName + ".Call(" + GetExportParameters() + ")");

			// The call receives the file-name and error variables added by GetExportParameters.
			// The lines after it link the file when its name is non-empty and show the error
			// message otherwise.
			if (!ExportController.Supports(ExportGenerator))
			{
				AppendLine(_body, "If &" + GetVariable("ExcelFileName") + " <> ''");
				AppendLine(_body, "Link(&" + GetVariable("ExcelFileName") + ")");
				AppendLine(_body, "Else");
				AppendLine(_body, "msg(&" + GetVariable("ErrorMesasge") + ")");
				AppendLine(_body, "EndIf");
			}

			if (_hasIfOrElseIf)
			{
				AppendLine(_body, "EndIf");
			}
			return _body.ToString();
		}

		public string GetExportParameters()
		{
			// The base filter and order arguments come first. The two extra variables follow only
			// when the controller does not support the generator, matching the handling in
			// GenerateExportEvent.
			BaseCollection<string> _parameters;

			_parameters = GetReportBaseParameters();
			if (!ExportController.Supports(ExportGenerator))
			{
				_parameters.Add("&" + GetVariable("ExcelFileName"));
				_parameters.Add("&" + GetVariable("ErrorMesasge"));
			}

			// An empty list yields an empty string, so the generated call becomes Call().
			if (_parameters.Count > 0)
				return string.Join(", ", _parameters);
			else
				return string.Empty;
		}

		// The arguments are built in this order: filter-related arguments, then the generic filter
		// variable, then the order variable.
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> _columns = new BaseCollection<string>();

			// Without a filters node, no filter or generic-filter arguments are added.
			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, _columns, false);
				if (FiltersNode.ShouldIncludeGenericFilter())
				{
					_columns.Add("&" + ((IGrid)this).GenericFilterVariableName);
				}
			}
			// The order variable is added only when the grid offers order selection.
			if (HasOrderSelection)
			{
				_columns.Add(OrderByVariableName);
			}
			return _columns;
		}
		#endregion
	}
}

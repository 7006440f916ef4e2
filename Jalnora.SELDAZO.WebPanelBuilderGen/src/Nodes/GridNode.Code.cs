/*
 * Emits the text of a grid's generated event and startup code into StringBuilders. The grid start
 * code first runs the base class output and then fills an ordering list for the order-by user
 * control. The export event calls a generated export object with arguments built from filters,
 * order selection and, when a file name is set, the file name and error variables. The order-by
 * change handler copies the chosen order and then refreshes the grid or jumps to its first page,
 * depending on grid type and pagination setting. Generator methods bound through
 * BaseDesignerNodeMethodImplementer return null when their feature is switched off.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every variable, control and method name template here embeds {InternalName}, so each grid
	// instance gets its own set of generated names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Base start code comes first, then a blank line, so the order-by setup is emitted after
		// whatever the base class initializes.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);

			sb.AppendLine();

			AppendOrderByUCInitializationCode(sb);
		}

		// Emits one list entry per attribute or variable column for the filters user control, each
		// with a one-based column index and a Yes/No flag for an active filter. Other column kinds
		// are skipped and do not consume an index. Three columns attribute, variable, attribute
		// give indexes 1, 2, 3.
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			if (GridContainsColumnFilters())
			{
				FiltersNode filtersNode = GetChildByType<FiltersNode>();
				int i = 0;
				sb.AppendLine(GridFiltersUserControlName + ".GridControlName = " + GridControlName + ".InternalName");

				sb.AppendLine("&" + GridColumns + " = new()");

				foreach (IGridItem columnFilter in GetChildByType<GridColumnsNode>().Where(n => n is AttributeNode || n is VariableNode))
				{
					// The counter is incremented before use, so the first emitted GridColumnIndex
					// is 1, not 0.
					i++;

					sb.AppendLine("&" + GridColumn + " = new()");

					sb.AppendLine("&" + GridColumn + ".ColumnFilterSectionInternalName = " + columnFilter.InternalName + ".InternalName");

					sb.AppendLine(String.Format("&{0}.GridColumnIndex = {1}", GridColumn, i));

					sb.AppendLine("&" + GridColumn + ".ContainsActiveFilter = " + YesNoHelper.YesNoBooleanString(filtersNode, columnFilter));

					sb.AppendLine("&" + GridColumns + ".Add(&" + GridColumn + ")");
				}
			}
		}

		// Builds the generated ordering list by looking up each grid column in the OrdersNode
		// option list. The ascending and descending positions come from FindIndex, so they are
		// zero-based option positions, or -1 when no option matches.
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine(OrderByUserControlName + ".GridControlName = " + GridControlName + ".InternalName");

				int gridColumnIndex = 0;

				sb.AppendLine("&" + GridOrders + " = new()");

				foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>())
				{
					// -1 is FindIndex's not-found value and is written unchanged into
					// AscendingOrder or DescendingOrder when only one direction exists.
					int orderByIndex = -1;
					int reverseOrderByIndex = -1;
					AttributeNode attribute;
					VariableNode variable;

					if (column is AttributeNode)
					{
						attribute = (AttributeNode)column;

						// Matches only the ascending side of the option; a column that is only some
						// option's reverse order gets no ascending index.
						orderByIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption option)
						{
							return option.OrderBy == attribute;
						});

						// Looked up separately because an attribute can be the ascending side of
						// one option and the reverse side of another, giving two different
						// indexes.
						reverseOrderByIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption option)
						{
							return option.ReverseOrderBy == attribute;
						});
					}
					else if (column is VariableNode)
					{
						variable = (VariableNode)column;
						// Variable columns take part only when their OrderBy flag is set, and they
						// match options by name and direction. An AscendingAndDescending option
						// satisfies both searches, so an option at index 2 yields AscendingOrder =
						// 2 and DescendingOrder = 2.
						if (variable.OrderBy)
						{
							orderByIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption option)
							{
								return (option.Name == variable.Name && ( option.Direction == OrderOption.OrderDirection.Ascending || option.Direction == OrderOption.OrderDirection.AscendingAndDescending ));
							});

							reverseOrderByIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption option)
							{
								return (option.Name == variable.Name && ( option.Direction == OrderOption.OrderDirection.Descending || option.Direction == OrderOption.OrderDirection.AscendingAndDescending ));
							});
						}
					}

					// Columns with no order option emit nothing and do not advance
					// gridColumnIndex. For columns A (sortable), B (not), C (sortable), A gets 1
					// and C gets 2.
					if (orderByIndex == -1 && reverseOrderByIndex == -1)
						continue;

					gridColumnIndex++;

					sb.AppendLine("&" + GridOrder + " = new()");
					sb.AppendLine("&" + GridOrder + ".AscendingOrder = " + orderByIndex);
					sb.AppendLine("&" + GridOrder + ".DescendingOrder = " + reverseOrderByIndex);
					sb.AppendLine(String.Format("&{0}.GridColumnIndex = {1}", GridOrder, gridColumnIndex));
					sb.AppendLine("&" + GridOrders + ".Add(&" + GridOrder + ")");
				}
			}
		}

		// Returns null when no export is generated. The export object name is the owning object's
		// name followed by GeneratedExportObjectName.
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			StringBuilder sb = null;
			// Tracks whether an If was written, so that exactly one closing EndIf is appended at
			// the end.
			bool conditionOpened = false;
			if (ShouldGenerateExport())
			{
				sb = new StringBuilder();

				if (ExportGenerator.HasCondition)
				{
					sb.AppendLine("If " + ExportGenerator.Condition);
					conditionOpened = true;
				}

				string exportCallName = Part.KBObject.Name + GeneratedExportObjectName;
				sb.AppendLine(exportCallName + ".Call(" + GetExportParameters() + ")");

				// With a file name configured, the generated call also fills the file-name and
				// error variables (see GetExportParameters). The code then links to the file when
				// a name came back, or shows the error message otherwise.
				if (!String.IsNullOrEmpty(ExportGenerator.Filename))
				{
					sb.AppendLine("If &" + ExcelFileName + " <> ''");

					sb.AppendLine("Link(&" + ExcelFileName + ")");

					sb.AppendLine("Else");

					sb.AppendLine("msg(&" + ErrorMesasge + ")");

					sb.AppendLine("EndIf");
				}

				if (conditionOpened)
					sb.AppendLine("EndIf");

				return sb.ToString();
			}

			return null;
		}

		// The order is the base filter and order arguments, then the file-name and error
		// variables. With no arguments the result is an empty string, so the generated call
		// becomes Call().
		public string GetExportParameters()
		{
			BaseCollection<string> parameters = GetReportBaseParameters();

			if (!String.IsNullOrEmpty(ExportGenerator.Filename))
			{
				parameters.Add("&" + ExcelFileName);
				parameters.Add("&" + ErrorMesasge);
			}
			if (parameters.Count > 0)
				return String.Join(", ", parameters);
			else
				return string.Empty;
		}

		// Collects arguments in a fixed order: filter-related arguments for FilterAttributes, then
		// the generic filter variable when the filters node includes one, then the order-by
		// variable when order selection exists. Without a filters node only the order-by argument
		// can appear.
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> parameters = new BaseCollection<string>();

			if (FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);
				if (this.FiltersNode.ShouldIncludeGenericFilter())
				{
					parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
				}
			}

			if (HasOrderSelection)
				parameters.Add(OrderByVariableName);
			return parameters;
		}

		// Returns null unless the order-by user control is generated. Otherwise it produces the
		// handler run when that control reports a changed order.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder sb = new StringBuilder();

				// The selected order is copied into the ordered-by variable before any refresh, so
				// the reload uses the new order.
				sb.AppendLine(String.Format("&{0} = &{1}", OrderedBy, SelectedOrderBy));

				// The new order is also stored in the grid settings variable, but only when both
				// grid settings and the order UI are generated.
				if (ShouldGenerateGridSettings() && this.ShouldGenerateOrderByUI())
				{
					sb.AppendLine(String.Format("&{0} = &{1}", GridSettingsOrderedBy, OrderedBy));
				}

				BaseGridNode.GridType_Enum gridType = this.GridType;
				WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

				// The default enum value is treated like grids without a base table and
				// data-provider grids. For these, going to the first page means setting the
				// current-page variable to 1 and then calling Refresh().
				if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
				{
					if (settingsProperties.PaginationType == "GoToFirstPage")
						sb.AppendLine(String.Format("&{0} = 1", CurrentPage));
					sb.AppendLine(String.Format("{0}.Refresh()", Grid));
				}
				else if ((gridType == BaseGridNode.GridType_Enum.WithBaseTable) || (gridType == BaseGridNode.GridType_Enum.SDTGrid))
				{
					// Base-table and SDT grids call FirstPage() instead of Refresh() when
					// pagination is set to GoToFirstPage.
					if (settingsProperties.PaginationType == "GoToFirstPage")
					{
						sb.AppendLine(String.Format("{0}.FirstPage()", Grid));
					}
					else
					{
						sb.AppendLine(String.Format("{0}.Refresh()", Grid));
					}
				}
				else
				{
					// Any other grid type always just refreshes, whatever the pagination setting.
					sb.AppendLine(String.Format("{0}.Refresh()", Grid));
				}

				return sb.ToString();
			}

			return null;
		}
	}
}

/*
 * Generates source text for a web panel grid by appending lines of target code to StringBuilders.
 * The class attributes pair logical names with name templates in which {InternalName} stands for
 * this grid's name, and every method reaches those names through ToUpdatedName(this, logicalName).
 * The grid start event code extends the base class's output with filter user control and order-by
 * user control setup. The export event and the order-by change handler each return a code string,
 * or null when their feature is not generated. The export call's arguments come from
 * GetExportParameters, which builds on GetReportBaseParameters.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef maps a logical name to a per-grid template; for
	// example "GridColumns" resolves to "GridColumns_" followed by this grid's internal name.
	[ControlDef("ColumnFilterSections", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[CodeParseHelper.MethodDefAttribute("HideShowColumns", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[CodeParseHelper.MethodDefAttribute("OnLineActivateSubroutine", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[CodeParseHelper.MethodDefAttribute("OnLineActivateEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[CodeParseHelper.MethodDefAttribute("ExportEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[CodeParseHelper.MethodDefAttribute("SwitchToGridView", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ExternallyExposed, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[CodeParseHelper.MethodDefAttribute("SelectColumns", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[CodeParseHelper.MethodDefAttribute("OrderByUCClick", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[VariableDef("GridTotal", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("ErrorMesasge", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotals", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Base code is appended first, so the filter and order-by setup lines follow it; each
		// helper appends nothing when its feature is off.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

        private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
        {
            // Counts only ColumnFilterSectionsNode children, so GridColumnIndex is a 1-based
            // position among filter sections, not among all columns; children [attribute, section,
            // attribute, section] give indices 1 and 2.
            int index = 0;

			if (GridContainsColumnFilters())
			{
				FiltersNode filtersContainerNode = base.GetChildByType<FiltersNode>();
				// Binds the generated filters user control to the runtime name of this grid's
				// control.
				sb.AppendLine(SELDAZODesignerNode.ToUpdatedName(this, "GridFiltersUC") + ".GridControlName = " + SELDAZODesignerNode.ToUpdatedName(this, "Grid") + ".InternalName");
				// The collection is rebuilt from new() on every start event.
				sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridColumns") + " = new()");
				foreach (IGridItem columnFilterSection in base.GetChildByType<GridColumnsNode>().GetChildren().Where(node => node is ColumnFilterSectionsNode))
				{
					index++;
					// The single GridColumn variable gets a new instance before it is filled and
					// added.
					sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridColumn") + " = new()");
					sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridColumn") + ".ColumnFilterSectionInternalName = " + columnFilterSection.InternalName + ".InternalName");
					sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridColumn") + ".GridColumnIndex = " + index);
					// The C# bool is concatenated as "True" or "False", so the flag is fixed at
					// generation time from the FiltersNode child.
					sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridColumn") + ".ContainsActiveFilter = " + filtersContainerNode.ShouldIncludeFilterColumnSection(columnFilterSection));
					sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridColumns") + ".Add(&" + SELDAZODesignerNode.ToUpdatedName(this, "GridColumn") + ")");
				}
			}
        }

		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if(ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine(SELDAZODesignerNode.ToUpdatedName(this, "OrderByUC") + ".GridControlName = " + SELDAZODesignerNode.ToUpdatedName(this, "Grid") + ".InternalName");
				sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridOrders") + " = new()");
				// Counts only columns that end up with at least one order option, so skipped
				// columns leave no gap in GridColumnIndex.
				int index = 0;

				foreach(BaseDesignerNode baseNode in base.GetChildByType<GridColumnsNode>().GetChildren())
				{
					// -1 matches FindIndex's not-found result; columns that are neither attributes
					// nor boolean variables keep -1 in both slots and are skipped below.
					int ascendingOrder = -1;
					int descendingOrder = -1;
					if(baseNode is AttributeNode)
					{
						AttributeNode node = (AttributeNode)baseNode;
						// Index into the order options list, or -1 when the column has no
						// ascending option. The generated OrderByUC reads these positions, so the
						// order of GecyviLorptions() defines what the user control selects.
						ascendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(orderOption => orderOption.OrderType == OrderType_Enum.Ascending && orderOption.Attribute == node);
						// Same lookup against the same list, matching descending options for this
						// attribute.
						descendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(orderOption => orderOption.OrderType == OrderType_Enum.Descending && orderOption.Attribute == node);
					}
					else if(baseNode is VariableNode)
					{
						VariableNode node = (VariableNode)baseNode;
						// Only boolean variables take order options; FalseToTrue fills the
						// ascending slot and TrueToFalse the descending slot, so other variable
						// types stay at -1.
						if(node != null && SELDAZODesignerNode.TypeHelper.IsBoolean(node.GetBaseType()))
						{
							ascendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(orderOption => orderOption.OrderType == OrderType_Enum.FalseToTrue && orderOption.Variable == node);
							descendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(orderOption => orderOption.OrderType == OrderType_Enum.TrueToFalse && orderOption.Variable == node);
						}
					}

					// A column is emitted if either direction exists. For columns A (ascending 0,
					// descending 1), B (none) and C (ascending 2 only), A gets index 1, B is
					// skipped, and C gets index 2 with DescendingOrder = -1.
					if(ascendingOrder != -1 || descendingOrder != -1)
					{
						index++;
						sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridOrder") + " = new()");
						sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridOrder") + ".AscendingOrder = " + ascendingOrder);
						sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridOrder") + ".DescendingOrder = " + descendingOrder);
						sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridOrder") + ".GridColumnIndex = " + index);
						sb.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridOrders") + ".Add(&" + SELDAZODesignerNode.ToUpdatedName(this, "GridOrder") + ")");
					}
				}
			}
		}

		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			// Returns null when export is not generated, so no event body is produced.
			if (ShouldGenerateExport())
			{
				StringBuilder sb = new StringBuilder();
				bool needSuccessIfStatement = false;
				// With a tooltip, the whole call sits inside an If on the generated object's
				// variable, closed by the last EndIf below; the error block nests inside it, so
				// its EndIf has to come first.
				if (this.ExportGenerator.ShouldInsertToolTip())
				{
					sb.AppendLine("If " + this.ExportGenerator.GetGeneratedObjectName().AsVariableName("SELDAZOAttri"));
					needSuccessIfStatement = true;
				}
				string obj = GenerateExportObject();
				// Arguments are positional: filter arguments, then the generic filter, then
				// order-by, then the file name and error message variables when error checking is
				// on.
				sb.AppendLine(obj + ".Call(" + GetExportParameters() + ")");
				// With error checking on, the call fills the two extra variables; a non-empty file
				// name is opened with Link, and otherwise the error message is shown.
				if (Utils.IsCheckExportingError == true)
				{
					sb.AppendLine("If &" + SELDAZODesignerNode.ToUpdatedName(this, "ExcelFileName") + " <> ''");
					sb.AppendLine("Link(&" + SELDAZODesignerNode.ToUpdatedName(this, "ExcelFileName") + ")");
					sb.AppendLine("Else");
					sb.AppendLine("msg(&" + SELDAZODesignerNode.ToUpdatedName(this, "ErrorMesasge") + ")");
					sb.AppendLine("EndIf");
				}
				if (needSuccessIfStatement)
				{
					sb.AppendLine("EndIf");
				}
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		public string GetExportParameters()
		{
			var result = GetReportBaseParameters();
			if (Utils.IsCheckExportingError == true)
			{
				result.Add("&" + SELDAZODesignerNode.ToUpdatedName(this, "ExcelFileName"));
				result.Add("&" + SELDAZODesignerNode.ToUpdatedName(this, "ErrorMesasge"));
			}
			// With no parameters the result is an empty string, so the generated line reads
			// "Call()".
			if (result.Count > 0)
			{
				return string.Join(", ", result);
			}
			else
			{
				return string.Empty;
			}
		}
		public Jalnora.Common.Collections.BaseCollection<string> GetReportBaseParameters()
		{
			// The order of the adds below sets the argument order of the generated export call.
			Jalnora.Common.Collections.BaseCollection<string> parameters = new Jalnora.Common.Collections.BaseCollection<string>();
			// Filter arguments and the generic filter variable are added only when the grid has a
			// FiltersNode.
			if (this.FiltersNode != null)
			{
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);
				if (this.FiltersNode.ShouldIncludeGenericFilter())
					parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
			}

			// The order-by variable comes after all filter-related arguments.
			if (this.HasOrderSelection)
				parameters.Add(OrderByVariableName);

			return parameters;
		}

		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// Returns null when there is no order-by user control, so the handler is not
			// generated.
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder source = new StringBuilder();
				// Copies the selection from the user control into the grid's OrderedBy variable;
				// the grid settings copy only happens when both settings and order-by UI are
				// generated.
				source.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "OrderedBy") + " = &" + SELDAZODesignerNode.ToUpdatedName(this, "SelectedOrderBy"));
				if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
					source.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "GridSettingsOrderedBy") + " = &" + SELDAZODesignerNode.ToUpdatedName(this, "OrderedBy"));
				// Holds the grid type, which picks how the grid is reloaded after the order
				// changes.
				var orderedBy = this.GridType;
				// Parent must be a FormDesignerPart; the cast throws otherwise.
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.Parent).GetSettingsProperties<WebPanelDesignerSettings>();
				switch ((orderedBy))
				{
					// For these grid types, "GoToFirstPage" resets CurrentPage to 1 before the
					// Refresh, so the reordered data starts on page one.
					case GridType_Enum.WithoutBaseTable:
					case GridType_Enum.DataProviderGrid:
						// An exact, case-sensitive string match; any other value leaves the
						// current page unchanged.
						if (settings.EventChangeOutput == "GoToFirstPage")
							source.AppendLine("&" + SELDAZODesignerNode.ToUpdatedName(this, "CurrentPage") + " = 1");
						source.AppendLine(SELDAZODesignerNode.ToUpdatedName(this, "Grid") + ".Refresh()");
						break;
					// These grid types move to the first page with FirstPage() instead of
					// resetting a page variable.
					case GridType_Enum.WithBaseTable:
					case GridType_Enum.SDTGrid:
						if (settings.EventChangeOutput != "GoToFirstPage")
							source.AppendLine(SELDAZODesignerNode.ToUpdatedName(this, "Grid") + ".Refresh()");
						else
							source.AppendLine(SELDAZODesignerNode.ToUpdatedName(this, "Grid") + ".FirstPage()");
						break;
					// Other grid types ignore EventChangeOutput and always refresh.
					default:
						source.AppendLine(SELDAZODesignerNode.ToUpdatedName(this, "Grid") + ".Refresh()");
						break;
				}
				return source.ToString();
			}
			else
			{
				return null;
			}

		}
	}
}

/*
 * Extends the grid node with generators that emit GeneXus event source as text for a web panel
 * grid. The start-event path runs the base generator first, then appends setup for the
 * column-filter and order-by user controls; each builds a collection variable with one item per
 * qualifying column. The export event wraps a call to the generated export object, taking its
 * argument list from GetExportParameters, which builds on GetReportBaseParameters. For non-report
 * exports it then reads back a file name and an error message. The order-by change handler copies
 * the user's selection into the ordering variable, then refreshes or pages the grid depending on
 * grid type.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Referencing;
using Artech.Architecture.Common.Exceptions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.UI;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Common.Helpers;
using Artech.Common.Objects.Properties;
using Artech.Architecture.UI.Framework.Configuration;
using Artech.Genexus.Common.Properties;
using Artech.Common.Objects.IO;
using Artech.GXplorer.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.GenerateObjects;
using Jalnora.SELDAZO.Common.Validations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region VariableDef
	// The first argument of each definition is the key that the generators below pass to
	// GetNameIfExists, for example "GridColumn" or "ErrorMesasge". The name pattern contains
	// {InternalName}, so the generated name carries the grid's internal name.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Internal, "GridTotal_{InternalName}", true)]
	#endregion
	#region NodeDefinition
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	#endregion
	#region VariableDef
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Internal, "GridTotals_{InternalName}", true)]
	#endregion
	#region VariableDef
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	#endregion
	#region ControlDef
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}", false)]
	#endregion
	#region VariableDef
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
	#endregion
	#region VariableDef
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
	#endregion
	#region VariableDef
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns_{InternalName}", true)]
	#endregion
	#region VariableDef
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
	#endregion
	#region VariableDef
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn_{InternalName}", true)]
	#endregion
	#region VariableDef
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
	#endregion
	#region ControlDef
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "Export_{InternalName}", false)]
	#endregion
	#region MethodDef
	[MethodDef("HideShowColumns", MethodType_Enum.StartEvent, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	#endregion
	#region MethodDef
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.StartEvent, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	#endregion
	#region MethodDef
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	#endregion
	#region MethodDef
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	#endregion
	#region MethodDef
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	#endregion
	#region ControlDef
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "OrderByUC_{InternalName}", false)]
	#endregion
	#region ControlDef
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "GridTotalsUC_{InternalName}", false)]
	#endregion
	#region ControlDef
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "GridFiltersUC_{InternalName}", false)]
	#endregion
	#region MethodDef
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	#endregion
	#region MethodDef
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	#endregion
	#region ControlDef
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "SELDAZOSelectColumns{InternalName}", false)]
	#endregion
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Emits code in a fixed order: the base start-event code, then filter control setup, then
		// order-by control setup. Either setup block may emit nothing when its control is not
		// generated.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		// Emits code that fills the GridColumns collection with one entry per GridColumnNode, so
		// the filter control can link each grid column to its filter section.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			if (GridContainsColumnFilters())
			{
				// Looked up once and reused for every column to write the ContainsActiveFilter
				// flag.
				FiltersNode fn = GetChildByType<FiltersNode>();
				sb.AppendLine(GetNameIfExists("GridFiltersUC") + ".GridControlName = " + GetNameIfExists("Grid") + ".InternalName");
				sb.AppendLine("&" + GetNameIfExists("GridColumns") + " = new()");
				// The index is 1-based and counts only GridColumnNode items, because other item
				// types are filtered out before the loop. With items [column, other, column], the
				// indexes written are 1 and 2.
				int columnIndex = 0;
				foreach (IGridItem column in GetChildByType<GridColumnsNode>().Items.Where(p => p is GridColumnNode))
				{
					columnIndex++;
					sb.AppendLine("&" + GetNameIfExists("GridColumn") + " = new()");
					sb.AppendLine("&" + GetNameIfExists("GridColumn") + ".ColumnFilterSectionInternalName = " + column.DataItemNode.GetGeneratedName() + ".InternalName");
					sb.AppendLine(NDef("&{0}.GridColumnIndex = {1}", GetNameIfExists("GridColumn"), columnIndex));
					sb.AppendLine("&" + GetNameIfExists("GridColumn") + ".ContainsActiveFilter = " + fn.GridItemContainsFiltersAsString(column));
					sb.AppendLine("&" + GetNameIfExists("GridColumns") + ".Add(&" + GetNameIfExists("GridColumn") + ")");
				}
			}
		}

		// Emits one GridOrders entry per grid column that appears in the order list in at least
		// one direction. Nothing is emitted when the order-by control is not generated.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine(GetNameIfExists("OrderByUC") + ".GridControlName = " + GetNameIfExists("Grid") + ".InternalName");
				sb.AppendLine("&" + GetNameIfExists("GridOrders") + " = new()");
			}
			else
			{
				return;
			}

			// Counts only the columns that actually get an entry, so GridColumnIndex is a column's
			// position among orderable columns, not among all grid items.
			int columnIndex = 0;
			foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Items)
			{
				// -1 means no matching order. It stays -1 for node types other than attributes and
				// variables, and for variables that are not orderable.
				int ascendingOrderIndex = -1;
				int descendingOrderIndex = -1;

				if (node is AttributeNode)
				{
					AttributeNode att = node as AttributeNode;
					// FindIndex returns the zero-based position in the list from GecyviLorptions,
					// or -1 if nothing matches. The & operator evaluates both sides, but gives the
					// same result here as &&.
					ascendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(p => p.AttributeNode == att & !p.IsDescending);
					descendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(p => p.AttributeNode == att & p.IsDescending);
				}
				else if (node is VariableNode)
				{
					VariableNode var = node as VariableNode;
					if (var.IsOrderable)
					{
						ascendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(p => p.VariableNode == var & !p.IsDescending);
						descendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(p => p.VariableNode == var & p.IsDescending);
					}
				}

				// Example: for items [A with ascending order at 0 and descending at 1,
				// non-orderable V, B with ascending order at 2], A gets 0/1 with index 1. V is
				// skipped. B gets 2/-1 with index 2, and its -1 is written as-is.
				if (ascendingOrderIndex == -1 && descendingOrderIndex == -1)
				{
					continue;
				}

				columnIndex++;
				sb.AppendLine("&" + GetNameIfExists("GridOrder") + " = new()");
				sb.AppendLine(NDef("&{0}.AscendingOrder = {1}", GetNameIfExists("GridOrder"), ascendingOrderIndex));
				sb.AppendLine(NDef("&{0}.DescendingOrder = {1}", GetNameIfExists("GridOrder"), descendingOrderIndex));
				sb.AppendLine(NDef("&{0}.GridColumnIndex = {1}", GetNameIfExists("GridOrder"), columnIndex));
				sb.AppendLine("&" + GetNameIfExists("GridOrders") + ".Add(&" + GetNameIfExists("GridOrder") + ")");
			}
		}

		// Returns null when no export is configured. Otherwise it returns the event body: an
		// optional condition, the call to the generated export object, and, for non-report
		// exports, a check on the returned file name.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			StringBuilder sb;

			if (!ShouldGenerateExport()) return null;

			//This variable is used to control the generation of "endif" clause.
			bool ifwasgenerated;

			//Build The Content
			sb = new StringBuilder();
			// Tracks whether an outer If was opened, so that exactly one matching EndIf is
			// appended at the end.
			ifwasgenerated = false;

			if (ExportGenerator.ExportObject.HasCondition)
			{
				sb.AppendLine("If " + ExportGenerator.ExportObject.Condition);
				ifwasgenerated = true;
			}

			// Qualifies the export object's name relative to the KB object that owns the form.
			string generatedExportName = ObjectNameHelper.GetQualifiedName(FormDesignerPart.KBObject, GeneratedExportObjectName);
			sb.AppendLine(generatedExportName + ".Call(" + GetExportParameters() + ")");

			// Only non-report exports pass the ExcelFileName and ErrorMesasge variables, as
			// appended by GetExportParameters. This block links to the file when a name came back
			// and shows the error message otherwise.
			if (!ExportGenerator.ExportObject.IsReport)
			{
				sb.AppendLine("If &" + GetNameIfExists("ExcelFileName") + " <> ''");
				sb.AppendLine("Link(&" + GetNameIfExists("ExcelFileName") + ")");
				sb.AppendLine("Else");
				sb.AppendLine("msg(&" + GetNameIfExists("ErrorMesasge") + ")");
				sb.AppendLine("EndIf");
			}

			// The inner EndIf above is written first, so the two If blocks nest correctly.
			if (ifwasgenerated)
			{
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		// Returns the argument text with a leading ", " when there is at least one parameter, and
		// an empty string when there are none. Non-report exports add the file name and error
		// message variables after the base parameters.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetExportParameters()
		{
			// A new collection is built on each call, so adding the export-only variables does not
			// affect other callers.
			BaseCollection<string> baseParameters = GetReportBaseParameters();
			if (!ExportGenerator.ExportObject.IsReport)
			{
				baseParameters.Add("&" + GetNameIfExists("ExcelFileName"));
				baseParameters.Add("&" + GetNameIfExists("ErrorMesasge"));
			}

			if (baseParameters.Count > 0)
			{
				return ", " + ParametersHelper.GetParametersString(baseParameters);
			}

			return string.Empty;
		}

		// Builds the parameter list in this order: filter-related arguments, then the generic
		// filter variable, then the order-by variable. The filter entries appear only when the
		// grid has a FiltersNode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BaseCollection<string> GetReportBaseParameters()
		{
			BaseCollection<string> parameters = new BaseCollection<string>();

			if (this.FiltersNode != null)
			{
				// add the filer attributes.
				FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);

				// add the generic filter variable name.
				if (this.FiltersNode.ShouldIncludeGenericFilter())
				{
					parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
				}
			}

			// The order-by entry is added as OrderByVariableName unchanged, with no "&" prefix
			// added here.
			if (HasOrderSelection)
			{
				parameters.Add(OrderByVariableName);
			}

			return parameters;
		}

		// Returns null when the order-by control is not generated. Otherwise it returns the
		// handler body, which applies the selected order and reloads the grid.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			StringBuilder returnsb = null;
			if (ShouldGenerateOrderByUserControl())
			{
				returnsb = new StringBuilder();
				returnsb.AppendLine("&" + GetNameIfExists("OrderedBy") + " = &" + GetNameIfExists("SelectedOrderBy"));
				// The grid-settings copy is written only when both grid settings and the order-by
				// UI are generated, so the settings variable follows the new order.
				if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
				{
					returnsb.AppendLine("&" + GetNameIfExists("GridSettingsOrderedBy") + " = &" + GetNameIfExists("OrderedBy"));
				}
				GridType_Enum gridType = GridType;
				WebPanelDesignerSettings wp = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The default grid type, grids without a base table, and data-provider grids are
				// reloaded with Refresh. With the GoToFirstPage pattern, CurrentPage is set to 1
				// before the refresh.
				if (gridType == default(GridType_Enum) ||
					gridType == GridType_Enum.WithoutBaseTable ||
					gridType == GridType_Enum.DataProviderGrid)
				{
					if (wp.ImplementationPattern.Contains("GoToFirstPage"))
					{
						returnsb.AppendLine("&" + GetNameIfExists("CurrentPage") + " = 1");
					}
					returnsb.AppendLine(GetNameIfExists("Grid") + ".Refresh()");
				}
				else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) &&
					wp.ImplementationPattern.Contains("GoToFirstPage"))
				{
					returnsb.AppendLine(GetNameIfExists("Grid") + ".FirstPage()");
				}
				else
				{
					returnsb.AppendLine(GetNameIfExists("Grid") + ".Refresh()");
				}
			}
			else
			{
				return null;
			}
			return returnsb.ToString();
		}
	}
}

/*
 * Generates the code text for a grid node in a web panel, appending output statements to a
 * StringBuilder. The class attributes declare the methods, controls and variables the grid owns,
 * each with a name template containing {InternalName}, and GetReference calls below use these
 * definitions' first argument as the key. When the grid start event is built, the base code comes
 * first, then the sorting control setup, which builds one descriptor per sortable column. Export
 * and import events are produced by generators stored per report type in ExportGenerators, which
 * receive the root web form's generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers.Items;
using Jalnora.Common.Helpers.Types;
using Jalnora.Core.UI.WebWindows;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.EventsEditor;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeSecurity;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeSecurity.SecurityProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CollectionProcessing;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Model;
using Jalnora.Udm.Library;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template embeds {InternalName}, so the generated routine, control and variable names
	// differ for every grid on the same panel.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateAccessible, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[ControlDef("OrderByUC", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.TypeIsAttribute, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private,"FreezeColumnTitles_{InternalName}", true)]
	public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IVariablesGenerator, IGenerateObject
	{
		// Returns true only when a GridColumnsNode child exists and at least one of its ActionNode
		// children has ShowAs equal to "Never". string.Equals here is ordinal and case-sensitive,
		// so "never" does not match. A missing columns node or a null children result gives false
		// instead of throwing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContainsOverflowActionMenu()
		{
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
			if (gridColumns == null)
			{
				return false;
			}
			IEnumerable<ActionNode> actionNodes = gridColumns.GetChildrenByType<ActionNode>();
			if (actionNodes == null)
			{
				return false;
			}
			return actionNodes.Any(a => string.Equals(a.ShowAs, "Never"));
		}

		// The null-conditional chain yields false when there is no GridColumnsNode or no children
		// result, and true as soon as one ActionGroupNode child exists.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContainsActionGroups()
		{
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
			IEnumerable<ActionGroupNode> actionGroupNodes = gridColumns?.GetChildrenByType<ActionGroupNode>();
			return actionGroupNodes?.Any() ?? false;
		}

		// All four conditions must hold: the step is a WebFormNode, designer settings exist, the
		// setting to use user controls for sorting and filtering is on, and an OrdersNode child
		// exists. Even then, at least one order option must have a non-null Order equal to one of
		// the grid's attributes or variables. Otherwise nothing is generated for the sorting
		// control.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings designerSettings = (WebPanelDesignerSettings)GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ordersNode = GetChildByType<OrdersNode>();

			if (Step is WebFormNode && designerSettings != null && designerSettings.UseUserControlsForSortingAndFiltering && ordersNode != null)
			{
				return ordersNode.GecyviLorptions().Any(or => or.Order != null && (this.GridAttributes.Any(alc => alc == or.Order) || this.GridVariables.Any(ald => ald == or.Order)));
			}

			return false;
		}

		// The base start code is written first and a blank line separates it from the sorting
		// setup. That setup may append nothing, because AppendOrderByUCInitializationCode returns
		// early when ShouldGenerateOrderByUserControl is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			sb.AppendLine();
			AppendOrderByUCInitializationCode(sb);
		}

		// Writes code that links the filters control to the grid and fills the GridColumns
		// collection with one entry per column. This happens only when GridContainsColumnFilters
		// is true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			if (GridContainsColumnFilters())
			{
				// Looked up once and reused for every column to compute ContainsActiveFilter.
				FiltersNode columnFiltersSections = GetChildByType<FiltersNode>();
				AppendOutputStatement(sb, $"{GetReference("GridFiltersUC")}.GridControlName = {GetReference("Grid")}.InternalName");
				AppendOutputStatement(sb, $"&{GetReference("GridColumns")} = new()");
				// The index is incremented before it is written, so it is 1-based. Only IGridItem
				// children are counted, so with children [IGridItem, other, IGridItem] the written
				// indices are 1 and 2.
				int index = 0;
				foreach (IGridItem gridColumn in GetChildByType<GridColumnsNode>().GetChildrenCollection().Where(col => col is IGridItem))
				{
					index++;
					AppendOutputStatement(sb, $"&{GetReference("GridColumn")} = new()");
					AppendOutputStatement(sb, $"&{GetReference("GridColumn")}.ColumnFilterSectionInternalName = {gridColumn.ColumnFilterSection}.InternalName");
					AppendOutputStatement(sb, $"&{GetReference("GridColumn")}.GridColumnIndex = {index}");
					// A C# bool interpolates as "True" or "False", and that text is what lands in
					// the generated statement.
					AppendOutputStatement(sb, $"&{GetReference("GridColumn")}.ContainsActiveFilter = {columnFiltersSections.ContainsFilterForColumn(gridColumn)}");
					AppendOutputStatement(sb, $"&{GetReference("GridColumns")}.Add(&{GetReference("GridColumn")})");
				}
			}
		}

		// Writes code that links the sorting control to the grid and fills GridOrders with one
		// entry per column that has a sort option. It returns before writing anything when
		// ShouldGenerateOrderByUserControl is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			if (!ShouldGenerateOrderByUserControl())
			{
				return;
			}

			AppendOutputStatement(sb, $"{GetReference("OrderByUC")}.GridControlName = {GetReference("Grid")}.InternalName");
			AppendOutputStatement(sb, $"&{GetReference("GridOrders")} = new()");

			// Counts only columns that get an entry, not every child. With columns A (sortable), B
			// (no order option) and C (sortable), A is written with 1 and C with 2.
			int gridColumnIndex = 0;
			foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().GetChildrenCollection())
			{
				// -1 is FindIndex's value for "not found", and it doubles here as the sentinel for
				// a missing direction.
				int ascendingOrder = -1;
				int descendingOrder = -1;
				AttributeNode att = column as AttributeNode;
				if (att != null)
				{
					// The written indices are positions in GecyviLorptions(), so the generated
					// code depends on that list keeping the same order as the one the sorting
					// control reads at run time.
					ascendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDeprecatedAscendingOrder(att));
					descendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDeprecatedDescendingOrder(att));
				}
				else
				{
					// Children that are neither AttributeNode nor VariableNode keep -1 for both
					// directions and are skipped below.
					VariableNode var = column as VariableNode;
					if (var != null)
					{
						ascendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDeprecatedAscendingOrder(var));
						descendingOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDeprecatedDescendingOrder(var));
					}
				}

				// If only one direction exists, the entry is still written. For example, an
				// ascending option at index 3 with no descending option gives AscendingOrder = 3
				// and DescendingOrder = -1.
				if (ascendingOrder == -1 && descendingOrder == -1)
				{
					continue;
				}

				gridColumnIndex += 1;
				AppendOutputStatement(sb, $"&{GetReference("GridOrder")} = new()");
				AppendOutputStatement(sb, $"&{GetReference("GridOrder")}.AscendingOrder = {ascendingOrder}");
				AppendOutputStatement(sb, $"&{GetReference("GridOrder")}.DescendingOrder = {descendingOrder}");
				AppendOutputStatement(sb, $"&{GetReference("GridOrder")}.GridColumnIndex = {gridColumnIndex}");

				AppendOutputStatement(sb, $"&{GetReference("GridOrders")}.Add(&{GetReference("GridOrder")})");
			}
		}

		// Bound to the ExportEvent method definition, so the exported event comes from the Excel
		// generator.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent() => GenerateReportEvent(ReportTypes.Excel);

		// Bound to ExportToCsvEvent and uses the CSV generator.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent() => GenerateReportEvent(ReportTypes.Csv);

		// Bound to ImportFromCsv. Import goes through the same report-generator lookup as export,
		// using the ImportInCsv entry.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent() => GenerateReportEvent(ReportTypes.ImportInCsv);

		// Looks up the generator for the requested report type and asks it for the event code. The
		// result is null when that entry is null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateReportEvent(ReportTypes exportAction)
		{
			CollectionProcessingGenerator aExportToolbarPart = (CollectionProcessingGenerator)this.ExportGenerators[exportAction];
			if (aExportToolbarPart != null)
			{
				// If the root node is not a WebFormNode, the as-cast gives null and the generator
				// argument passed is null.
				return aExportToolbarPart.GetExportEvent((WebFormGenerator)(this.UntypedRootNode as WebFormNode)?.Generator);
			}
			return null;
		}
	}
}

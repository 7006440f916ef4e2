/*
 * Generates the code and variables for a grid on a web panel. The class attributes declare the
 * session variables, user controls, events and subroutines the grid owns, and each name is built
 * from a template containing {InternalName}, so grids with different internal names get distinct
 * names. When the grid refreshes, the node emits source text that rebuilds a totals collection
 * from the aggregated columns, and it resolves names through GetControlNameFromId and
 * GetVariableNameFromId. It also yields its form variables, registers which runtime subroutines
 * may get or set them, and gives access to its export generators and report helpers.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Jalnora.Architecture.Common;
	using Jalnora.Architecture.Common.Collections;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Diagnostics;
	using Jalnora.Common.Helpers;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Commands;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Parts.doc_nav_graph;
	using Jalnora.Genexus.Common.Parts.SDT;
	using Jalnora.Genexus.Common.Parts.SDT.Selectors;
	using Jalnora.Genexus.Common.Types;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.Generators.ExportFromSDT;
	using Jalnora.SELDAZO.Common.ProcessHelper;
	using Jalnora.SELDAZO.Common.Properties;
	using Jalnora.SELDAZO.Common.ToolWindows.TreeWithProperties;
	using Jalnora.SELDAZO.Common.Utils;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.ManagedObjects;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.CommonApi;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Comparers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeColumn;
	using Jalnora.SELDAZO.WebPanelBuilderGen.NodeSpecifications;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
	using Jalnora.Packages.Editors.UI.PropertyEditors;
	using LanviRa.Resources;
	using LanviRa.Utils;

	// Several ids declared here, such as "GridTotals", "GridTotal", "GridTotalsUC",
	// "FreezeColumnTitles" and "FreezeColumnTitlesControlContainer", are the exact strings passed
	// to GetVariableNameFromId or GetControlNameFromId below, so the two must stay in step.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name",
		ManagesChildrenSet = true,
		CaptionProperties = "InternalName")]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.SessionVariable, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.SessionVariable, "GridColumns_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.SessionVariable, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.SessionVariable, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.SessionVariable, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.SessionVariable, "GridColumn_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.SessionVariable, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.SessionVariable, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.SessionVariable, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.SessionVariable, "GridTotals_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateName, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicName, @"'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicName, @"'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutinePrivateName, @"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicName, @"{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicName, @"OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicName, @"'Export_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicName, @"'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicName, @"'ExportToCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateName, @"'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicName, @"'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicName, @"'E_HideShowColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		#region Internal Methods

		/// <summary>
		/// Appends all grid totals to the specified string builder.
		/// </summary>
		/// <param name="sb">The string builder to which the grid totals will be appended</param>
		internal override void AppendGridRefreshAggregationSpecificCode(System.Text.StringBuilder sb)
		{
			// The base output comes first, so the totals statements below follow whatever
			// aggregation code the base class writes.
			base.AppendGridRefreshAggregationSpecificCode(sb);

			// Emits a statement that links the totals user control to the grid control through the
			// grid's runtime InternalName.
			sb.AppendLine($"{GetControlNameFromId("GridTotalsUC")}.GridControlName = {GetControlNameFromId("Grid")}.InternalName");
			// The generated code clears the totals collection before refilling it, so that
			// repeated refreshes do not pile up entries from earlier runs.
			sb.AppendLine($"&{GetVariableNameFromId("GridTotals")}.Clear()");

			// The columns come from the GridColumnsNode child, and the order in which they are
			// enumerated decides each column's index below.
			IEnumerable<BaseDesignerNode> worldNodes = GetChildByType<GridColumnsNode>().WorldNodes ;
			// Column indexes start at 1. When row selection is included, position 1 holds the
			// selection column, so the first data column starts at 2.
			int i = 1;
			if (ShouldIncludeRowSelection())
			{
				i = 2;				
			}	
			foreach (BaseDesignerNode worldNode in worldNodes)
			{

				// Only items that implement IGridItem and have an aggregation other than None
				// produce a total, while every other node still advances the index.
				if (worldNode as IGridItem != null && ((IGridItem)worldNode).Aggregation != IncludeAggregation_Enum.None)
				{
					string aggrName;
					switch (((IGridItem)worldNode).Aggregation)
					{
						case IncludeAggregation_Enum.Sum:
							aggrName = "K2BT_ColumnAggregation_Sum";
							break;
						// None is already excluded above, so any aggregation other than Sum gets
						// the Average caption.
						default:
							aggrName = "K2BT_ColumnAggregation_Average";
							break;
					}

					// Each total is emitted as a new item with its column index, the caption
					// chosen above and the column variable's value as formatted text, and is then
					// added to the collection.
					sb.AppendLine($"&{GetVariableNameFromId("GridTotal")} = new()");
					sb.AppendLine($"&{GetVariableNameFromId("GridTotal")}.ColumnIndex = {i}");
					sb.AppendLine($"&{GetVariableNameFromId("GridTotal")}.Caption = \"{aggrName}\"");
					sb.AppendLine($"&{GetVariableNameFromId("GridTotal")}.Value = &{((IGridItem)worldNode).VariableName}.ToFormattedString()");
					sb.AppendLine($"&{GetVariableNameFromId("GridTotals")}.Add(&{GetVariableNameFromId("GridTotal")})");
				}

				// The index goes up for every column, aggregated or not, so ColumnIndex matches
				// the column's position. For example, with row selection on and columns A (no
				// aggregation), B (Sum) and C (Average), B gets index 3 with the Sum caption and C
				// gets index 4 with the Average caption.
				i++;
			}
		}

		/// <summary>
		/// Gets the variables.
		/// </summary>
		/// <param name="varPart">The variable part.</param>
		/// <returns></returns>
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This is an iterator method. The access registrations between the yields run only
			// when the caller enumerates far enough to reach them, and they run again on each new
			// enumeration.
			foreach (FormVariable fv in base.GetVariables(varPart))
			{
				yield return fv;
			}

			// Gives the CSV export subroutine get and set access to the error-message and Excel
			// file-name variables.
			this.ErrorMessage.SetGetMethodAccesses(RUNTIME_ExportToCSVSubroutine);

			this.ErrorMessage.SetSetMethodAccesses(RUNTIME_ExportToCSVSubroutine);
			this.ExcelFileName.SetGetMethodAccesses(RUNTIME_ExportToCSVSubroutine);

			this.ExcelFileName.SetSetMethodAccesses(RUNTIME_ExportToCSVSubroutine);
			this.ErrorMessage.SetGetMethodAccesses(RUNTIME_ExportToCSVSubroutine);

			// The freeze-titles and column-selection variables are yielded through their own
			// GetVariables, so the sequence includes whatever each of them returns for this
			// variables part.
			FormVariable freezeColumnTitleVar = (FormVariable)this.FreezeColumnTitles;
			foreach (FormVariable fv in freezeColumnTitleVar.GetVariables(varPart))
			{
				yield return fv;
			}

			FormVariable gridColumnVar = (FormVariable)this.GridColumn;
			foreach (FormVariable fv in gridColumnVar.GetVariables(varPart))
			{
				yield return fv;
			}

        // These accesses are registered only after both variables have been yielded, so a caller
        // that stops enumerating earlier never records them.
        gridColumnVar.SetSetMethodAccesses(RUNTIME_SELECT_COLUMNS_RUNTIME_SUBROUTINE);
			gridColumnVar.SetGetMethodAccesses(RUNTIME_SELECT_COLUMNS_RUNTIME_SUBROUTINE);

			freezeColumnTitleVar.SetSetMethodAccesses(RUNTIME_ApplyFreezeColumnTitles);
			freezeColumnTitleVar.SetGetMethodAccesses(RUNTIME_ApplyFreezeColumnTitles);

			// The ordering variables are yielded last, after all access registrations have run.
			FormVariable gridOrdersVar = (FormVariable)this.GridOrders;
			foreach (FormVariable fv in gridOrdersVar.GetVariables(varPart))
			{
				yield return fv;
			}

			FormVariable gridOrderVar = (FormVariable)this.GridOrder;
			foreach (FormVariable fv in gridOrderVar.GetVariables(varPart))
			{
				yield return fv;
			}
		}

		/// <summary>
		/// Gets the runtime column selection columns.
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			// Passes the base class's columns through unchanged, without adding any columns of its
			// own.
			foreach (ICustomizableColumn column in base.GetRuntimeColumnSelectionColumns())
			{
				yield return column;
			}
		}

		
		// Returns the name of the container user control for frozen column titles, resolved from
		// the FreezeColumnTitlesControlContainer id declared on the class.
		public override string FreezeGridColumnTitles
		{
			get
			{
				return GetControlNameFromId("FreezeColumnTitlesControlContainer");
			}
		}

		
		// Returns the session variable name resolved from the FreezeColumnTitles id, which is the
		// same variable whose accesses are tied to RUNTIME_ApplyFreezeColumnTitles in
		// GetVariables.
		public override string FreezeGridColumnTitleVariableName
		{
			get
			{
				return GetVariableNameFromId("FreezeColumnTitles");
			}
		}
		#endregion

		/// <summary>
		/// Gives whether the export feature is supported
		/// </summary>
		/// <returns>True if supported</returns>
		public bool IsExportSupported()
		{
			// The owning web form is reached through the parent of the form designer part.
			WebFormNode webFormNode = this.FormDesignerPart.Parent as WebFormNode;

			// Returns true only when the form uses the default web generator and the grid type is
			// either WithBaseTable or WithoutBaseTableForEachInfered. Any other generator or grid
			// type gives false.
			return webFormNode.WebGeneratorType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Default &&
				(GridType == GridType_Enum.WithBaseTable ||
					GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		#region IGrid Members

		/// <summary>
		/// Gets the generators for export feature
		/// </summary>
		/// <returns>A list with CollectionProcessingGenerators for export feature</returns>
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Returns the list held by ExportGenerators as it is.
			return ExportGenerators.List;
		}

		/// <summary>
		/// Gets the report helper for export feature
		/// </summary>
		/// <param name="exportAction">The export action type.</param>
		/// <returns>Report helper</returns>
		public IBaseReportHelper GetReportHelper(Jalnora.SELDAZO.Common.Report.ReportTypes exportAction)
		{
			// Looks up the generator registered for the requested export type. When none matches,
			// null is returned in place of a helper, so callers must handle that case.
			CollectionProcessingGenerator processingGenerator =
				this.ExportGenerators.GetByExportToExcelType(exportAction);

			if (processingGenerator == null)
				return null;

			return processingGenerator.BaseReportHelper;
		}

		#endregion

		// Returns false when the order option has no Object. Otherwise it returns true if any grid
		// attribute needs an each loop for the total, whatever its order, or if a grid variable
		// whose Order is this same option reports that it does.
		private bool IsSomeColumnThatNeedsEachForTotal(OrderOption or)
		{
			if (or.Object == null)
				return false;

			return GridAttributes.Any(ga => ga.NeedsEachForTotal()) ||
				GridVariables.Any(gv => gv.Order == or && gv.IsSomeColumnThatNeedsEachForTotal());
		}
	}
}

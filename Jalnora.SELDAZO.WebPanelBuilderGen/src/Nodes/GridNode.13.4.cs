/*
 * The GridNode partial class uses its attributes to declare the per-grid variables, controls and
 * methods that a generated web panel receives, and its methods produce the extra form variables
 * and customizable columns the grid needs. GetVariables adds form variables only for the UI
 * options that are switched on (freeze column titles, export to Excel, runtime column selection,
 * filters), plus two hide flags that are always added. GetAllColumns returns the default columns
 * first, then the runtime-selectable attribute, variable and SDT columns found under the
 * GridColumnsNode child. Both methods use the arrays that ShouldGenerateRuntimeColumnSelection
 * fills through out parameters, and read them only when it returns true. Both are lazy iterators,
 * so their conditions are checked each time they are enumerated, not when they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.WebPanelBuilderGen.Common.Errors;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.CommonGenerationHelpers.RuleEvaluationHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template contains {InternalName}, which is filled in per grid: a grid whose
	// InternalName is Orders gets, for example, the variable GridColumns_Orders, the control
	// Export_Orders and the event name 'ExportToCsv_Orders'.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]

	[ControlDef("OverflowMenuUC", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.TabPanel, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]

	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'",
		 true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'",
			true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
	"'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'",
		 true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'",
		true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate",
		true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'",
		true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'",
		 true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged",
		true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
		"'E_ApplyGridConfiguration({InternalName})'", true)]

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Yields each form variable the grid adds to the panel, choosing them by the node's option
		// properties; only the two hide flags near the end are emitted in every case.
		public IEnumerable<FormVariable> GetVariables()
		{
			if (IncludeFreezeColumnTitlesUI)
			{
				// The name is built with the invariant culture, so with NameForGridBaseNode
				// "Grid1" the variable is "Grid1FreezeColumnTitles".
				yield return new FormVariable("{0}FreezeColumnTitles".FormatWithInvariantCulture(NameForGridBaseNode), Datatype.Boolean, false);
			}

			if (IncludeExportToExcelUI)
			{
				// Each key/value pair becomes a form variable; GetVarsFromProceduresControl
				// currently supplies a single numeric start-row variable.
				foreach (var proceduresVar in GetVarsFromProceduresControl())
				{
					yield return new FormVariable(proceduresVar.Key, proceduresVar.Value, false);
				}
			}

			// The three out arrays hold the columns that take part in runtime column selection;
			// they are read only inside this branch.
			if (this.ShouldGenerateRuntimeColumnSelection(out AttributeNode[] filterColumns, out VariableNode[] variables, out SDTVariableNode[] sdts))
			{
				// Walks the columns in their designer order, so the visibility flags come out in
				// the same order as the grid columns.
				foreach (BaseDesignerNode child in this.GetChildByType<GridColumnsNode>().Children)
				{
					// An attribute column gets a flag only if it appears in filterColumns; other
					// attributes are skipped.
					if (child is AttributeNode column &&
						filterColumns.Contains(column))
					{
						yield return new FormVariable($"{NameForGridBaseNode}Card{column.Name}Visible", Datatype.Boolean, false);
					}
					else if (child is VariableNode sdtvar && (variables.Contains(sdtvar) || sdts.Contains(sdtvar as SDTVariableNode)))
					{
						// Stand-alone parameters keep their name unchanged. Other names have their
						// dots stripped, so with grid name "Grid1" the name "Customer.Name"
						// becomes "Grid1CardCustomerNameVisible".
						if (sdtvar.Properties.GetPropertyValue<bool>(Properties.VARIABLE.IsStandAloneParm))
						{
							yield return new FormVariable($"{NameForGridBaseNode}Card{sdtvar.Name}Visible", Datatype.Boolean, false);
						}
						else
						{
							yield return new FormVariable($"{NameForGridBaseNode}Card{sdtvar.Name.Replace(".", "")}Visible", Datatype.Boolean, false);
						}
					}
				}
				// The 4096-character HiddenColumns variable is added only when runtime column
				// selection is allowed, not merely when it would be generated.
				if (this.GetAllowRuntimeColumnSelectionValue())
				{
					yield return new FormVariable($"{NameForGridBaseNode}HiddenColumns", Datatype.Char, 4096, false);
				}
			}
			// These two flags are added whatever the options are, using names held in fields of
			// this class, and are built without the trailing false argument used elsewhere.
			yield return new FormVariable(_currentHideTotalsVariableName, Datatype.Boolean);
			yield return new FormVariable(_currentHideOrderVariableName, Datatype.Boolean);

			// Both filter-related variables also require the grid to support filters; the page
			// size is numeric with length 3.
			if (this.SupportsFilters() &&
				this.GetIncludeTopPaginationFiltersValue())
			{
				yield return new FormVariable($"{NameForGridBaseNode}pageSizeVariable", Datatype.Numeric, 3, false);
			}

			if (this.SupportsFilters() &&
				this.GetHideFiltersAreaValue())
			{
				yield return new FormVariable($"{NameForGridBaseNode}gridFiltersAreaVisible", Datatype.Boolean, false);
			}
		}

		// Yields the columns a user can customize: the default columns first, then the matching
		// children of the GridColumnsNode.
		public IEnumerable<ICustomizableColumn> GetAllColumns()
		{
			foreach (var col in GetDefaultColumns())
			{
				yield return col;
			}

			AttributeNode[] filterColumns;
			VariableNode[] variables;
			SDTVariableNode[] sdts;
			// The && short-circuits, so when runtime column selection is not allowed
			// ShouldGenerateRuntimeColumnSelection is never called and the unassigned arrays are
			// never read.
			if (this.GetAllowRuntimeColumnSelectionValue() &&
				this.ShouldGenerateRuntimeColumnSelection(out filterColumns, out variables, out sdts))
			{
				foreach (BaseDesignerNode child in this.GetChildByType<GridColumnsNode>().Children)
				{
					// Each child is tested as an attribute, then a variable, then an SDT variable,
					// and is yielded at most once, on its first match.
					if (child is AttributeNode attributeChild && filterColumns.Contains(attributeChild))
					{
						yield return attributeChild;
					}
					else if (child is VariableNode variableChild && variables.Contains(variableChild))
					{
						yield return variableChild;
					}
					else if (child is SDTVariableNode sdtChild && sdts.Contains(sdtChild))
					{
						yield return sdtChild;
					}
				}
			}
		}

		// Supplies the variables the procedures control needs; the start-row variable name comes
		// from GenerationGridHelper and is typed Numeric.
		private IEnumerable<KeyValuePair<string, Datatype>> GetVarsFromProceduresControl()
		{
			yield return new KeyValuePair<string, Datatype>(GenerationGridHelper.GetStartRowVariableName(this), Datatype.Numeric);
		}
	}
}

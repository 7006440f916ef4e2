/*
 * Describes a grid node for a web panel designer. The attributes declare, per grid, the design
 * components, variables, events and subroutines to generate, each named from a template holding
 * {InternalName}. The one member, ReferencedCustomizableColumns, is a lazy iterator: it first
 * yields the columns from GetCustomizableColumns, then, only if runtime column selection is
 * allowed and ShouldGenerateRuntimeColumnSelection agrees, yields the grid's column children found
 * in the hideable sets that call returns. Nothing in it runs until a caller enumerates it, and
 * each new enumeration repeats every check.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template below embeds {InternalName}, so the generated controls, variables and
	// events of one grid differ from those of another grid only through its internal name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",ManagesChildrenSet=true)]

	[ControlDef("ExtendedGridUC", ControlType_Enum.DesignComponent, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.DesignComponent, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.DesignComponent, ControlVisibilityType_Enum.Internal, "Export_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.DesignComponent, ControlVisibilityType_Enum.Internal, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.DesignComponent, ControlVisibilityType_Enum.Internal, "ExportToCsv_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.DesignComponent, ControlVisibilityType_Enum.Internal, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.DesignComponent, ControlVisibilityType_Enum.Internal, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.DesignComponent, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}", false)]

	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Columns come out in two stages: the node's own customizable columns, then any
		// runtime-hideable grid columns.
		private IEnumerable<ICustomizableColumn> ReferencedCustomizableColumns
		{
			get
			{
				// These are yielded before any check below, so a caller gets them even when
				// runtime column selection is off.
				foreach (ICustomizableColumn column in GetCustomizableColumns())
					yield return column;

				// The three sets are left unassigned here; the out call below fills them, and they
				// are read only after that call returns true.
				IEnumerable<AttributeNode> allowHideableAttributesOnSDTGrid;
				IEnumerable<VariableNode> variablesSelectedAllowHide;
				IEnumerable<SDTVariableNode> sdtVariablesSelectedAllowHide;

				// When runtime column selection is not allowed, enumeration ends after the first
				// stage and ShouldGenerateRuntimeColumnSelection is never called.
				if (!GetAllowRuntimeColumnSelectionValue())
					yield break;

				// A false result also ends enumeration; a true one supplies the attribute,
				// variable and SDT variable sets used for matching.
				if (!ShouldGenerateRuntimeColumnSelection(out allowHideableAttributesOnSDTGrid, out variablesSelectedAllowHide, out sdtVariablesSelectedAllowHide))
					yield break;

				// Walking the GridColumnsNode children, rather than the three sets, makes the
				// second stage follow the designer's column order.
				foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
				{
					// Each child is matched by its runtime type against the one set for that type,
					// using LINQ Contains with default equality. A child of any other node type,
					// or one not in its set, is skipped.
					if (column is AttributeNode && allowHideableAttributesOnSDTGrid.Contains(column as AttributeNode))
						yield return column as AttributeNode;
					else if (column is VariableNode && variablesSelectedAllowHide.Contains(column as VariableNode))
						yield return column as VariableNode;
					else if (column is SDTVariableNode && sdtVariablesSelectedAllowHide.Contains(column as SDTVariableNode))
						yield return column as SDTVariableNode;
				}
			}
		}
	}
}

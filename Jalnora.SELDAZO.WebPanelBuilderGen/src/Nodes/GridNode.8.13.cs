/*
 * Part of the GridNode class: attributes declare the named variables, controls and methods tied to
 * the grid, each with a name pattern built around {InternalName}. The private iterator lists the
 * grid's customizable columns in two lazy phases. First it yields every configured column. Then,
 * only when runtime column selection is allowed and the selection check succeeds, it walks the
 * children of the grid's GridColumnsNode and yields those found in the matching selectable set.
 * Nothing runs until a caller enumerates the result, and the second phase starts only after the
 * configured columns have been consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a name used in code with a generated-name pattern containing
	// {InternalName}, so every grid instance gets its own variables, controls and methods with
	// these names.
	[VariableDef("SelectedColumnOrder"          , VariableVisibilityType_Enum.Entity, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup"		, VariableVisibilityType_Enum.Entity, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedOrderBy"				, VariableVisibilityType_Enum.Entity, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName"				, VariableVisibilityType_Enum.Entity, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge"				, VariableVisibilityType_Enum.Entity, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles"			, VariableVisibilityType_Enum.Entity, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata"				, VariableVisibilityType_Enum.Entity, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumn"			, VariableVisibilityType_Enum.Entity, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup"		, VariableVisibilityType_Enum.Entity, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridOrder"					, VariableVisibilityType_Enum.Entity, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders"					, VariableVisibilityType_Enum.Entity, "GridOrders_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name", CaptionProperties = "InternalName", InternalNameVisible = true, ManagesChildrenSet = true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Entity, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Entity, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Entity, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Entity, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Entity, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Entity, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Entity, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Entity, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Entity, "'Export_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Entity, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Entity, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Entity, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Entity, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Entity, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Entity, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Entity, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Entity, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Entity, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]

	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesGenerator, IVariablesDefinitionGenerator
	{
		// Callers get configured columns first, then runtime-selectable ones, so code that depends
		// on position sees the configured columns ahead of the others.
		private IEnumerable<ICustomizableColumn> GetCustomizableColumns()
		{
			// The cast to ICustomizableColumn in the foreach is checked at run time, so an element
			// of another type throws during enumeration.
			foreach (ICustomizableColumn column in this.GetConfiguredColumns())
			{
				yield return column;
			}

			// These out targets are declared outside the condition because the && below only
			// assigns them when the first check passes. The compiler accepts reading them inside
			// the if body because that body runs only after both calls have succeeded.
			IEnumerable<AttributeNode> selectableAttributes;
			IEnumerable<VariableNode> selectableVariables;
			IEnumerable<SDTVariableNode> selectableSdtVariables;
			// Short-circuit order matters: when runtime column selection is disallowed,
			// ShouldGenerateRuntimeColumnSelection is never called, and the method ends after the
			// configured columns.
			if (this.GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out selectableAttributes, out selectableVariables, out selectableSdtVariables))
			{
				// Runtime-selectable columns are yielded in the order of the GridColumnsNode
				// children, not in the order of the selectable sequences.
				foreach (BaseDesignerNode node in this.GetChildByType<GridColumnsNode>().Children)
				{
					// Enumerable.Contains uses the default equality comparer and, for a sequence
					// that is not a collection, scans it again for each child. The cost therefore
					// grows with the number of children times the number of selectable items.
					if (node is AttributeNode && selectableAttributes.Contains(node as AttributeNode))
					{
						yield return node as AttributeNode;
					}
					else if (node is VariableNode && selectableVariables.Contains(node as VariableNode))
					{
						// The branches are exclusive, so each child is yielded at most once in
						// this loop.
						yield return node as VariableNode;
					}
					else if (node is SDTVariableNode && selectableSdtVariables.Contains(node as SDTVariableNode))
					{
						// A child of any other node type, or one missing from its set, is skipped
						// without a value being produced.
						yield return node as SDTVariableNode;
					}
				}
			}
		}
	}
}

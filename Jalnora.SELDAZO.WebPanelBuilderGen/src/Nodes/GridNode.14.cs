/*
 * Declares, for one kind of grid node on a web panel, the variables, controls and events it
 * generates, and supplies two lazy lists built from the grid's columns and grid variables. The
 * runtime column-selection list starts with the base customizable columns. It then adds the grid's
 * own column children, but only when runtime column selection is allowed and the record check
 * succeeds; each added column must be an attribute, variable or SDT variable found in that record.
 * The selected-grid list filters the grid variables down to keys and variables marked to show
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.DataProcessing;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.KBModel;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Interop.ExecutionGenAttributes;
using Jalnora.SELDAZO.Common.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each generated name embeds the {InternalName} placeholder, so a grid named Orders would map
	// GridMetadata to GridMetadata_Orders, keeping names from separate grids apart on one panel.
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)] 
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Member, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)] 
	[ControlDef("ExportControl", ControlType_Enum.Member, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Member, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Member, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Member, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Member, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Member, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Member, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")] 
	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator, ICollectionView
	{
		// Runs as an iterator, so nothing is evaluated until a caller enumerates the result, and
		// each enumeration repeats every check.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<ICustomizableColumn> GetCustomizableColumnsForRuntimeColumnSelection()
		{
			// Base columns come first and are yielded before the runtime-selection check runs. A
			// caller that stops early never triggers that check.
			foreach (ICustomizableColumn baseColumn in GetBaseCustomizableColumns())
				yield return baseColumn;

			// The && short-circuits: when runtime selection is off,
			// ShouldGenerateRuntimeColumnSelection is not called and its out collections are never
			// read.
			if (GetAllowRuntimeColumnSelectionValue() &&
				ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> allAttributesInRecord,
													 out IEnumerable<VariableNode> allVariablesInRecord,
													 out IEnumerable<SDTVariableNode> allSDTVariablesInRecord))
			{
				// Walks the grid's column children in their declared order, so the yielded columns
				// keep the grid's layout order. The record collections only decide which children
				// are kept.
				foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
				{
				   // A child is yielded only if its concrete type matches one of the three node
				   // kinds and the collection for that kind contains it. Each Contains is a linear
				   // scan over the record collection. Children of any other type are skipped
				   // silently.
				   if (column is AttributeNode attribute && allAttributesInRecord.Contains(attribute))
						yield return attribute;
				   else if (column is VariableNode variable && allVariablesInRecord.Contains(variable))
						yield return variable;
				   else if (column is SDTVariableNode sdtVariable && allSDTVariablesInRecord.Contains(sdtVariable))
						yield return sdtVariable;
				}
			}
		}

		// Lazy filter over GridVariables that keeps the source order. It yields nothing when
		// GridVariables is empty.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<IGridVariableNode> GetGridVariablesForSelectedGrid()
		{
			foreach (IGridVariableNode item in GridVariables)
			{
				// Either condition alone is enough. A selected key is kept even if it is not
				// flagged to show in the selected grid.
				if (item.IsSelectedKey() || item.ShouldShowInSelectedGrid())
					yield return item;
			}
		}
	}
}

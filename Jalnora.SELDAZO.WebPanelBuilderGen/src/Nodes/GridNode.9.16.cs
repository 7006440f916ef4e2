/*
 * Declares, through attributes, the controls, variables, events and subroutines that a grid node
 * adds to a generated web panel, and reports the grid's columns through the IColumns interface.
 * Each declared name is a template containing the {InternalName} placeholder, which ties it to
 * this grid. Column reporting first returns the explicitly defined columns. Only when runtime
 * column selection is both allowed and judged worth generating does it add the matching children
 * of the grid's columns node. The method is an iterator, so this work happens lazily on each
 * enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below embeds {InternalName}, which keeps the controls, variables and
	// events of two grids on one panel apart. Generated code refers to these resulting names, so
	// changing a template also changes what that code must call.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UseStaticGenForm, ControlVisibilityType_Enum.PublicAndPrivate, "FreezeColumnTitlesContainer_{InternalName}")]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UseStaticGenForm, ControlVisibilityType_Enum.PublicAndPrivate, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UseStaticGenForm, ControlVisibilityType_Enum.PublicAndPrivate, "ExtendedGridUC_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)] // Selected Order By
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]//GridMetadata
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]//GridMetadataColumn
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UseStaticGenForm, ControlVisibilityType_Enum.PublicAndPrivate, "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UseStaticGenForm, ControlVisibilityType_Enum.PublicAndPrivate, "K2BSelectColumns{InternalName}")]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UseStaticGenForm, ControlVisibilityType_Enum.PublicAndPrivate, "ExportToCsv_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UseStaticGenForm, ControlVisibilityType_Enum.PublicAndPrivate, "Export_{InternalName}")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UseStaticGenForm, ControlVisibilityType_Enum.PublicAndPrivate, "ImportFromCsvControl_{InternalName}")]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region IColumns 
		// This is an explicit interface implementation, so it is reached only through an IColumns
		// reference. As an iterator, it runs nothing until a caller enumerates it. Each new
		// enumeration repeats both the defined-column pass and the runtime-selection checks.
		IEnumerable<ICustomizableColumn> IColumns.GetColumns()
		{
			// Defined columns are always yielded first, so a caller that depends on order sees
			// them before any runtime-selectable column.
			foreach (var column in GetDefinedColumns())
				yield return column;

			// Because && short-circuits, ShouldGenerateRuntimeColumnSelection is called, and its
			// three out lists filled, only when runtime column selection is allowed. The lists are
			// read only inside this block, where they are sure to have been assigned.
			if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out var allAttributesList, out var allVariablesList, out var allSDTVariablesList))
			{
				// This walks the GridColumnsNode children in their stored order and yields only
				// those found in the list for their node kind. Children of any other kind, or
				// missing from the matching list, are skipped.
				foreach (var item in GetChildByType<GridColumnsNode>().Children)
				{
					// The checks run in order and stop at the first branch whose type test and
					// list membership both hold. An AttributeNode that is missing from the
					// attribute list still falls through to the later type tests.
					if (item is AttributeNode && allAttributesList.Contains(item as AttributeNode))
						yield return item as AttributeNode;
					else if (item is VariableNode && allVariablesList.Contains(item as VariableNode))
						yield return item as VariableNode;
					else if (item is SDTVariableNode && allSDTVariablesList.Contains(item as SDTVariableNode))
						yield return item as SDTVariableNode;
				}
			}
		}
		#endregion
	}
}

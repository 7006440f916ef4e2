/*
 * Extends the partial GridNode class with a lazy enumeration of the grid's columns that can serve
 * as filter sources. It first yields every column from GetCustomizableColumns. Then, only when
 * runtime column selection is allowed and ShouldGenerateRuntimeColumnSelection succeeds, it walks
 * the children of the GridColumnsNode child. From those it yields the attribute, variable and SDT
 * variable nodes named in the three lists that the check returns. The class attributes declare the
 * controls, methods and variables tied to a grid node, each with a name pattern built on its
 * InternalName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef entry pairs a key with a kind, a visibility and a
	// name pattern holding the {InternalName} placeholder, so two grids on one object get distinct
	// generated names. The trailing boolean is false on every ControlDef here and true on every
	// MethodDef and VariableDef.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, "ExtendedGridUC_{InternalName}",
		false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, "ExportToCsv_{InternalName}",
		false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter,
		"ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, "ExtendedGridUC_{InternalName}",
		false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, "Export_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.HeaderAndFooter, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultPrivate, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DefaultPrivate, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultPrivate, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultPrivate, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultPrivate, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultPrivate, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultPrivate, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DefaultPrivate, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DefaultPrivate, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultPrivate, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.UnderscoreAndHeaderAndFooter, "ExcelErr_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		// Runs as an iterator, so no step below runs until the caller enumerates. Each new
		// enumeration repeats GetCustomizableColumns and the selection check from scratch, and
		// nothing is cached between enumerations.
		public IEnumerable<ICustomizableColumn> AllSDTsAndSubTypesUsedAsFilterSources()
		{
			// The customizable columns always come first in the sequence, whatever the runtime
			// column selection setting is.
			foreach (ICustomizableColumn column in GetCustomizableColumns())
			{
				// Yielded exactly as GetCustomizableColumns returns them, with no filtering at
				// this stage.
				yield return column;
			}
			// The && short-circuits. When GetAllowRuntimeColumnSelectionValue is false,
			// ShouldGenerateRuntimeColumnSelection is never called and its out lists are never
			// read. When the check itself returns false, the lists are ignored and the sequence
			// ends after the customizable columns.
			if (GetAllowRuntimeColumnSelectionValue() &&
				ShouldGenerateRuntimeColumnSelection(out List<AttributeNode> filterVariableAttributeNodes,
					out List<VariableNode> attributeNodeVariable, out List<SDTVariableNode> variableNodesSDTs))
			{
				// Walks the columns in child order, so the yielded order follows the designer's
				// column order rather than the order of the three lists.
				foreach (BaseDesignerNode item in GetChildByType<GridColumnsNode>().Children)
				{
					// A child is yielded only if it both has the right node type and appears in
					// the matching list. A child in none of the lists is skipped silently. For
					// example, an AttributeNode that is missing from filterVariableAttributeNodes
					// is tested against the VariableNode branch next.
					if (item is AttributeNode && filterVariableAttributeNodes.Contains(item as AttributeNode))
					{
						// Cast back to AttributeNode so the item is returned through the
						// ICustomizableColumn sequence type.
						yield return item as AttributeNode;
					}
					else if (item is VariableNode && attributeNodeVariable.Contains(item as VariableNode))
					{
						// Reached only for children that failed the AttributeNode branch but are
						// listed in attributeNodeVariable.
						yield return item as VariableNode;
					}
					else if (item is SDTVariableNode && variableNodesSDTs.Contains(item as SDTVariableNode))
					{
						// Last branch checked. A child listed only under SDT variables is yielded
						// here.
						yield return item as SDTVariableNode;
					}
				}
			}
		}
	}
}

/*
 * The attributes on GridNode list the controls, variables and methods that a grid node declares,
 * each as a key paired with a name template built around the grid's internal name.
 * GetCustomizableColumns lazily produces the columns a user may customize. It first passes through
 * the default customizable columns. When runtime column selection applies, it then adds matching
 * children of the grid's GridColumnsNode.
 */
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator.OldM17;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.OldM17;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a key such as "GridOrder" with a name
	// template. Most templates combine a fixed prefix with InternalNameGeneratorMacro or the
	// "{InternalName}" placeholder. Some MethodDef templates are wrapped in single quotes, as in
	// "'E_SelectColumns(" + macro + ")'", while event templates like
	// "{InternalName}.OnLineActivate" and the OrderByChanged one are not.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.DIV, ControlVisibilityType_Enum.PUBLIC, "ColumnFilterSections_{InternalName}")]
	
	
	[ControlDef("SelectColumns", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.PUBLIC, "SELDAZOSelectColumns{InternalName}", false)]

	[ControlDef("ImportFromCsvCtl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ANCHOR, ControlVisibilityType_Enum.PUBLIC, "ImportFromCsvControl_" + InternalNameGeneratorMacro, false)]

	[ControlDef("ExportToCsvControl", ControlType_Enum.ANCHOR, ControlVisibilityType_Enum.PUBLIC, "ExportToCsv_" + InternalNameGeneratorMacro, false)]
	
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.DIV, ControlVisibilityType_Enum.PUBLIC, "FreezeColumnTitlesContainer_" + InternalNameGeneratorMacro)]
	[ControlDef("ExportControl", ControlType_Enum.ANCHOR, ControlVisibilityType_Enum.PUBLIC, "Export_" + InternalNameGeneratorMacro, false)]

	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PRIVATE,  "SelectedOrderBy_" + InternalNameGeneratorMacro)]

	[VariableDef("GridOrder", VariableVisibilityType_Enum.PRIVATE, "GridOrder_" + InternalNameGeneratorMacro)]    
	[VariableDef("GridOrders", VariableVisibilityType_Enum.PRIVATE, "GridOrders_" + InternalNameGeneratorMacro)]    
	[ControlDef("GridTotalsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.USER_CONTROL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PUBLIC, "GridTotalsUC_" + InternalNameGeneratorMacro, false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.PRIVATE, "GridTotal_" + InternalNameGeneratorMacro)]
	[ControlDef("GridFiltersUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.USER_CONTROL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PUBLIC, "GridFiltersUC_" + InternalNameGeneratorMacro, false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PRIVATE, "ExcelErr_" + InternalNameGeneratorMacro)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.PRIVATE, "ExcelFileName_" + InternalNameGeneratorMacro)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PRIVATE, "GridColumns_" + InternalNameGeneratorMacro)]
	[ControlDef("OverflowMenuUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.USER_CONTROL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PUBLIC, "OverflowMenuUC_" + InternalNameGeneratorMacro, false)]
	
	[VariableDef("GridTotals", VariableVisibilityType_Enum.PRIVATE, "GridTotals_" + InternalNameGeneratorMacro)]

	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PRIVATE, "FreezeColumnTitles_" + InternalNameGeneratorMacro)]

	[ControlDef("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.USER_CONTROL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PUBLIC, "OrderByUC_" + InternalNameGeneratorMacro, false)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PRIVATE, "GridColumn_" + InternalNameGeneratorMacro)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.FORM_CALL, MethodVisibilityType_Enum.PUBLIC, "'E_ApplyGridConfiguration(" + InternalNameGeneratorMacro + ")'")]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.FORM_CALL, MethodVisibilityType_Enum.PUBLIC, "'E_ApplyFreezeColumnTitles(" + InternalNameGeneratorMacro + ")'")]
	[MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'E_SelectColumns(" + InternalNameGeneratorMacro + ")'")]
	[MethodDef("OnLineActivateEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "{InternalName}.OnLineActivate")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.FORM_CALL, MethodVisibilityType_Enum.PRIVATE, "'U_OnLineActivate(" + InternalNameGeneratorMacro + ")'")]
	[MethodDef("ImportFromCsv", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'ImportFromCsv_" + InternalNameGeneratorMacro + "'")]
	[MethodDef("ExportEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "'Export_" + InternalNameGeneratorMacro + "'")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EVENT,  MethodVisibilityType_Enum.PUBLIC, "'ExportToCsv_" + InternalNameGeneratorMacro + "'")]	
	[MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ToggleContentView_" + InternalNameGeneratorMacro + "'")]
    [MethodDef("HideShowColumns", MethodType_Enum.FORM_CALL, MethodVisibilityType_Enum.PUBLIC, "'E_HideShowColumns(" + InternalNameGeneratorMacro + ")'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "OrderByUC_" + InternalNameGeneratorMacro + ".OrderByChanged")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// This is an iterator, so nothing runs until the result is enumerated, and each
		// enumeration repeats all the calls below. Default columns always come first. After them
		// come any runtime-selectable columns, in the order they appear under the GridColumnsNode.
		private IEnumerable<ICustomizableColumn> GetCustomizableColumns()
		{
			// Default columns are yielded unconditionally, before any runtime selection check.
			// When runtime selection is off, the result is just these.
			foreach (ICustomizableColumn column in GetDefaultCustomizableColumns())
			{
				yield return column;
			}
			// Because of the short-circuit &&, ShouldGenerateRuntimeColumnSelection is only called
			// when GetAllowRuntimeColumnSelectionValue is true. The three out collections are only
			// read inside this block, where that call has assigned them.
			if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out var attributes, out var variables, out var sdtVariables))
			{
				// The children of GridColumnsNode are walked in their stored order. That order,
				// not the order of the out collections, decides the output order of the runtime
				// columns.
				foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
				{
					// A child is yielded only when it is of one of the three node types and
					// appears in the matching out collection. A child of any other type, or one
					// missing from its collection, is skipped silently. An AttributeNode that is
					// not in attributes falls through to the next two type tests, which it fails
					// unless it also matches one of those types.
					if (node is AttributeNode && attributes.Contains(node as AttributeNode))
					{
						yield return node as AttributeNode;
					}
					else if (node is VariableNode && variables.Contains(node as VariableNode))
					{
						// A VariableNode is yielded only when the variables collection contains
						// it.
						yield return node as VariableNode;
					}
					else if (node is SDTVariableNode && sdtVariables.Contains(node as SDTVariableNode))
					{
						// An SDTVariableNode is yielded only when sdtVariables contains it. Each
						// child yields at most once per walk because the branches are an else-if
						// chain.
						yield return node as SDTVariableNode;
					}
				}
			}
		}
	}
}

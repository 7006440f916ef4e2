/*
 * Extends the grid node with two lazy iterator helpers that build collections used when generating
 * a grid's panel code. The class attributes declare the methods, variables and controls tied to a
 * grid, each name built from a template that includes {InternalName}. One helper picks the columns
 * for the selected-rows view: first the grid's own items, then its action variables. The other
 * starts from the base runtime variables and conditionally appends variables for ordering, CSV
 * grid orders, enabled export generators and frozen column titles. Because both helpers use yield,
 * nothing runs until a caller enumerates them, and each enumeration re-checks every condition.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Objects.Panels;
using Jalnora.SELDAZO.Common.GridCodeParse;
using Jalnora.SELDAZO.Common.GridParse.GridDataParse;
using Jalnora.SELDAZO.Common.GridParse;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Expressions.Internal;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names given here, such as "GridOrders", "GridOrder", "SelectedOrderBy" and
	// "FreezeColumnTitles", are the same strings GetRuntimeVariablesCore passes to FormVariable,
	// so renaming one side without the other breaks the link between them.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Private, MethodVisibilityType_Enum.ReadOnly, "'U_OnLineActivate({InternalName})'")]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "{InternalName}.OnLineActivate")]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Private, MethodVisibilityType_Enum.Editable, "'E_HideShowColumns({InternalName})'")]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "ExtendedGridUC_{InternalName}.OrderByChanged")]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "'Export_{InternalName}'")]
	[MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "'E_SelectColumns({InternalName})'")]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'")]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "'ImportFromCsv_{InternalName}'")]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "'ExportToCsv_{InternalName}'")]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Private, MethodVisibilityType_Enum.Editable, "'E_ApplyGridConfiguration({InternalName})'")]
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Private, MethodVisibilityType_Enum.Editable, "'E_ApplyFreezeColumnTitles({InternalName})'")]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}")]
	[VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}")]
	[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}")]
	[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}")]
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}")]
	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}")]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}")]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}")]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}")]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}")]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}")]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}")]
	[ControlDefAttribute("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "Export_{InternalName}")]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}")]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}")]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}")]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}")]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{

		// Returns grid items marked as selected keys first, then action variables flagged for the
		// selected grid, in that order. Grid items are yielded as IGridVariableNode without a
		// cast, so IGridItem must be implicitly convertible to it. If nothing qualifies, the
		// sequence is empty.
		IEnumerable<IGridVariableNode> GetSelectedColumns()
		{
			// Enumerating the node itself walks its child grid items.
			foreach (IGridItem griditem in this)
			{
				if (griditem.IsSelectedKey())
				{
					yield return griditem;
				}
			}
			// Action variables come from GetActionVariables, not from the children enumerated
			// above, so they are always appended after every selected child item.
			foreach (IGridVariableNode gridVariableNode in GetActionVariables())
			{
				if (gridVariableNode.ShouldShowInSelectedGrid())
				{
					yield return gridVariableNode;
				}
			}
			yield break;
		}

		// Yields everything the base class returns for varPart, then up to five more kinds of
		// variable. Each new Variable is built from the same varPart and gets its type before it
		// is wrapped in a FormVariable under its logical name.
		IEnumerable<FormVariable> GetRuntimeVariablesCore(string varPart)
		{
			foreach (FormVariable formVariable in base.GetRuntimeVariables(varPart))
			{
				yield return formVariable;
			}
			// The order-by user control needs a VARCHAR variable to hold the chosen ordering.
			if (this.ShouldGenerateOrderByUserControl())
			{
				Variable variable3 = new Variable(varPart);
				variable3.SetDataType(eDBType.VARCHAR);
				yield return new FormVariable(variable3, "SelectedOrderBy");
			}
			// Both conditions must hold. With a Csv provider and the order-by control, this method
			// adds SelectedOrderBy, GridOrders and GridOrder. With another provider, only
			// SelectedOrderBy is added. Without the order-by control, none of the three is added.
			if (this.RootNode.ResolveGridDataProviderType() == WebFormGenerators_Enum.Csv && this.ShouldGenerateOrderByUserControl())
			{
				Variable variable4 = new Variable(varPart);
				// GridOrders is typed as the "SELDAZOGridOrders" SDT from the program's active
				// module. GridOrder, just below, is typed as its "SELDAZOGridOrdersItem" item
				// type, so it can hold a single element of the collection.
				KnowledgeBaseHelper.SetSDTDataType(KnowledgeBaseHelper.GetActiveModuleFromProgram(this), "SELDAZOGridOrders", variable4);
				yield return new FormVariable(variable4, "GridOrders");
				Variable variable5 = new Variable(varPart);
				KnowledgeBaseHelper.SetSDTDataType(KnowledgeBaseHelper.GetActiveModuleFromProgram(this), "SELDAZOGridOrders.SELDAZOGridOrdersItem", variable5);
				yield return new FormVariable(variable5, "GridOrder");
			}
			// Only enabled export generators contribute. Each one adds one variable per entry in
			// CallerObjectVariables, so two enabled generators with three entries each add six
			// variables.
			foreach (ImportExportGenerator importExportGenerator in base.ExportGenerators.List)
			{
				if (importExportGenerator.IsEnabled)
				{
					foreach ((VariableDefinition, bool) callerObjectVariable in importExportGenerator.CallerObjectVariables)
					{
						Variable variable6 = new Variable(varPart);
						// The variable takes its type from the entry's VariableDefinition and its
						// name from that definition's Name. The entry's bool is passed through
						// unchanged as the third FormVariable argument.
						Utils.SetVariableType(callerObjectVariable.Item1, variable6);
						yield return new FormVariable(variable6, callerObjectVariable.Item1.Name, callerObjectVariable.Item2);
					}
				}
			}
			// A Boolean flag is added only when freeze-column-titles generation applies to this
			// grid.
			if (this.ShouldGenerateFreezeColumnTitles())
			{
				Variable variable7 = new Variable(varPart);
				variable7.SetDataType(eDBType.Boolean);
				yield return new FormVariable(variable7, "FreezeColumnTitles");
			}
			yield break;
		}
	}




}

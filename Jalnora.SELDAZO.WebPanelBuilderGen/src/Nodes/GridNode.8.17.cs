/*
 * Declares, through class attributes, the controls, events, subroutines and variables that a grid
 * node adds to a generated web panel, each named from a template that contains the grid's
 * InternalName. It also supplies that panel's grid variables through a lazy iterator. The iterator
 * first yields the base grid variables. It then adds order-by variables, Excel-export caller
 * variables and a freeze-titles flag, each only when its feature applies. Some steps also register
 * export generators on the root node while the sequence is being enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes 
{
	// Each ControlDef, MethodDef and VariableDef entry pairs a key with a name template containing
	// {InternalName}. The OrderByUCClick and ColumnOrderChanged events are bound to the same
	// ExtendedGridUC_{InternalName} template that the ExtendedGridUC and OrderByUC controls use.
	// The keys passed to FormVariable in GetVariables ("SelectedOrderBy", "GridOrders",
	// "GridOrder", "FreezeColumnTitles") match VariableDef keys declared here.
	[ControlDef("SelectColumns",
			ControlType_Enum.Button,
			ControlVisibilityType_Enum.Assembly,
			"K2BSelectColumns{InternalName}",
			false)]
	[ControlDef("ImportFromCsvCtl",
			ControlType_Enum.Button,
			ControlVisibilityType_Enum.Assembly,
			"ImportFromCsvControl_{InternalName}",
			false)]
	[MethodDef("ImportFromCsv",
			MethodType_Enum.Event,
			MethodVisibilityType_Enum.Assembly,
			"'ImportFromCsv_{InternalName}'",
			true)]
	[ControlDef("ExportToCsvControl",
			ControlType_Enum.Button,
			ControlVisibilityType_Enum.Assembly,
			"ExportToCsv_{InternalName}",
			false)]
	[MethodDef("ExportToCsvEvent",
			MethodType_Enum.Event,
			MethodVisibilityType_Enum.Assembly,
			"'ExportToCsv_{InternalName}'",
			true)]
	[ControlDef("ColumnFilterSections",
			ControlType_Enum.Button,
			ControlVisibilityType_Enum.Assembly,
			"ColumnFilterSections_{InternalName}",
			false)]
	[ControlDef("ExportControl",
			ControlType_Enum.Button,
			ControlVisibilityType_Enum.Assembly,
			"Export_{InternalName}",
			false)]
	[ControlDef("ExtendedGridUC",
			ControlType_Enum.Button,
			ControlVisibilityType_Enum.Assembly,
			"ExtendedGridUC_{InternalName}",
			false)]
	[ControlDef("OrderByUC",
			ControlType_Enum.Button,
			ControlVisibilityType_Enum.Assembly,
			"ExtendedGridUC_{InternalName}",
			false)]
	[VariableDef("GridMetadataColumnGroup",
			VariableVisibilityType_Enum.Assembly,
			"GridMetadataColumnGroup_{InternalName}",
			true)]
	[VariableDef("SelectedColumnOrder",
			VariableVisibilityType_Enum.Assembly,
			"SelectedColumnOrder_{InternalName}",
			true)]
	[VariableDef("GridMetadataColumn",
			VariableVisibilityType_Enum.Assembly,
			"GridMetadataColumn_{InternalName}",
			true)]
	[VariableDef("GridMetadataActionGroup",
			VariableVisibilityType_Enum.Assembly,
			"GridMetadataActionGroup_{InternalName}",
			true)]
	[VariableDef("GridMetadata",
			VariableVisibilityType_Enum.Assembly,
			"GridMetadata_{InternalName}",
			true)]
	[ControlDef("FreezeColumnTitlesControlContainer",
			ControlType_Enum.Button,
			ControlVisibilityType_Enum.Assembly,
			"FreezeColumnTitlesContainer_{InternalName}",
			false)]
	[VariableDef("GridOrders",
			VariableVisibilityType_Enum.Assembly,
			"GridOrders_{InternalName}",
			true)]
	[NodeDefinition("Grid", false,
			"LanviRa.Resources.Icons, Grid", typeof(Icons),
			InternalNameVisible = true, 
			InternalNameDescription = "Name",
			CaptionProperties = "InternalName",
			ManagesChildrenSet = true)]
	[VariableDef("GridOrder",
			VariableVisibilityType_Enum.Assembly,
			"GridOrder_{InternalName}",
			true)]
	[VariableDef("ErrorMesasge",
			VariableVisibilityType_Enum.Assembly,
			"ExcelErr_{InternalName}",
			true)]
	[VariableDef("FreezeColumnTitles",
			VariableVisibilityType_Enum.Assembly,
			"FreezeColumnTitles_{InternalName}",
			true)]
	[VariableDef("SelectedOrderBy",
			VariableVisibilityType_Enum.Assembly,
			"SelectedOrderBy_{InternalName}",
			true)]
	[VariableDef("ExcelFileName",
			VariableVisibilityType_Enum.Assembly,
			"ExcelFileName_{InternalName}",
			true)]
	[MethodDef("ApplyGridConfiguration",
			Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Function,
			Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Assembly,
			"'E_ApplyGridConfiguration({InternalName})'",
			true)]
	[MethodDef("ApplyFreezeColumnTitles",
			MethodType_Enum.Function,
			MethodVisibilityType_Enum.Assembly,
			"'E_ApplyFreezeColumnTitles({InternalName})'",
			true)]
	[MethodDef("OnLineActivateSubroutine",
		Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Function,
		Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public,
		"'U_OnLineActivate({InternalName})'",
		true)]
	[MethodDef("OnLineActivateEvent",
		Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
		Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Assembly,
		"{InternalName}.OnLineActivate",
		true)]
	[MethodDef("HideShowColumns",
			Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Function,
			Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Assembly,
			"'E_HideShowColumns({InternalName})'",
			true)]
	[MethodDef("OrderByUCClick",
			MethodType_Enum.Event,
			MethodVisibilityType_Enum.Assembly,
			"ExtendedGridUC_{InternalName}.OrderByChanged",
			true)]
	[MethodDef("ExportEvent",
			MethodType_Enum.Event,
			MethodVisibilityType_Enum.Assembly,
			"'Export_{InternalName}'",
			true)]
	[MethodDef("ColumnOrderChanged",
			MethodType_Enum.Event,
			MethodVisibilityType_Enum.Assembly,
			"ExtendedGridUC_{InternalName}.ColumnOrderChanged",
			true)]
	[MethodDef("SwitchToGridView",
			MethodType_Enum.Event,
			MethodVisibilityType_Enum.Private,
			"'ToggleContentView_{InternalName}'",
			true)]
	[MethodDef("SelectColumns",
			MethodType_Enum.Event,
			MethodVisibilityType_Enum.Assembly,
			"'E_SelectColumns({InternalName})'",
			true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// This is an iterator, so none of its body runs until a caller enumerates it, and each
		// enumeration runs it again from the start. Every yielded variable gets its own new
		// Variable built on varPart, so no two FormVariables share a Variable.
		IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> IVariablesGenerator.GetVariables(string varPart)
		{
			// The base grid variables always come first, ahead of any feature-specific ones.
			foreach (FormVariable gridVariable in GetGridVariables(varPart))
				yield return gridVariable;
			// The order-by selection needs a VARCHAR variable whenever the order-by user control
			// is generated, whatever the grid generator is.
			if (ShouldGenerateOrderByUserControl())
			{
				Variable gridOrderVariableReference = new Variable(varPart);
				gridOrderVariableReference.Type = eDBType.VARCHAR;
				yield return new FormVariable(gridOrderVariableReference, "SelectedOrderBy");
			}
			// The GridOrders collection and its item variable are added only when both conditions
			// hold. With a different grid generator, only SelectedOrderBy above is produced for
			// ordering.
			if (RootNode.GridGenerator == WebFormGenerators_Enum.DiffGrid && ShouldGenerateOrderByUserControl())
			{
				Variable variableReference3 = new Variable(varPart);
				// The root node records an export generator keyed by this type name. That happens
				// only when enumeration reaches this point, not when GetVariables is called.
				RootNode.ExportGenerators.Add("K2BGridOrders", variableReference3);
				yield return new FormVariable(variableReference3, "GridOrders");
				Variable gridOrderVariableReference2 = new Variable(varPart);
				// The item type is registered with the same "Collection.Item" naming as its parent
				// collection, so the single-order variable can be typed from it.
				RootNode.ExportGenerators.Add("K2BGridOrders.K2BGridOrdersItem", gridOrderVariableReference2);
				yield return new FormVariable(gridOrderVariableReference2, "GridOrder");
			}
			// Only generators whose node is a GridExcelExportDestinationNode add variables here.
			// Any other export generator in the list is skipped.
			foreach (ImportExportGenerator exportGenerator in ExportGenerators.List)
			{
				if (exportGenerator.Node is GridExcelExportDestinationNode)
				{
					// Each caller-object variable comes as a tuple of its definition and a flag.
					// The flag is passed on to FormVariable as its third argument.
					foreach ((VariableDefinition variableDefinition, bool disposeVariable) in exportGenerator.CallerObjectVariables)
					{
						Variable variableReference4 = new Variable(varPart);
						// The definition's settings are applied to a fresh Variable, and the
						// definition's own Name is used as the variable key instead of a fixed
						// VariableDef key.
						variableDefinition.ApplyTo(variableReference4);
						yield return new FormVariable(variableReference4, variableDefinition.Name, disposeVariable);
					}
				}
			}
			// The freeze-titles flag is yielded last and only when the grid has freeze column
			// titles.
			if (HasFreezeColumnTitles())
			{
				Variable numericVariableReference = new Variable(varPart);
				// The variable is BOOLEAN because it only records whether column titles are
				// frozen.
				numericVariableReference.Type = eDBType.BOOLEAN;
				yield return new FormVariable(numericVariableReference, "FreezeColumnTitles");
			}
		}
	}
}

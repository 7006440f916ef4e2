/*
 * Builds the grid node of a form designer and the form variables it needs. The attributes declare
 * the events, subroutines, variables and controls tied to the grid; each generated name embeds the
 * node's InternalName. GenerateVariables first passes through the base class's variables, then
 * adds variables for the features this grid turns on. Those features are order-by, GeneXus18
 * grid-order collections, export and import generators, and freezing column titles. The keys
 * passed to FormVariable, such as "SelectedOrderBy", "GridOrders", "GridOrder" and
 * "FreezeColumnTitles", match VariableDef keys declared here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template contains {InternalName}, so a grid whose InternalName is Orders gets
    // names like Export_Orders and 'E_SelectColumns(Orders)'. The OrderByUC and ExtendedGridUC
    // control definitions use the same template, ExtendedGridUC_{InternalName}, and so share one
    // generated control name.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInGenerator, "'Export_{InternalName}'")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInGenerator, "ExtendedGridUC_{InternalName}.OrderByChanged")]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInGenerator, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInGenerator, "'ExportToCsv_{InternalName}'")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'ToggleContentView_{InternalName}'")]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInGenerator, "'ImportFromCsv_{InternalName}'")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedInGenerator, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInGenerator, "{InternalName}.OnLineActivate")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedInGenerator, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInGenerator, "'E_SelectColumns({InternalName})'")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedInGenerator, "'E_HideShowColumns({InternalName})'")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ProtectedInGenerator, "ExcelErr_{InternalName}")]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.ProtectedInGenerator, "GridMetadata_{InternalName}")]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ProtectedInGenerator, "GridMetadataActionGroup_{InternalName}")]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ProtectedInGenerator, "GridMetadataColumn_{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ProtectedInGenerator, "GridMetadataColumnGroup_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.ProtectedInGenerator, "GridOrder_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.ProtectedInGenerator, "GridOrders_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ProtectedInGenerator, "SelectedOrderBy_{InternalName}")]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ProtectedInGenerator, "SelectedColumnOrder_{InternalName}")]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.ProtectedInGenerator, "ExcelFileName_{InternalName}")]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ProtectedInGenerator, "FreezeColumnTitles_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.K2BUserControl, ControlVisibilityType_Enum.ProtectedInGenerator, "K2BSelectColumns{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.K2BUserControl, ControlVisibilityType_Enum.ProtectedInGenerator, "Export_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.K2BUserControl, ControlVisibilityType_Enum.ProtectedInGenerator, "ExtendedGridUC_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.K2BUserControl, ControlVisibilityType_Enum.ProtectedInGenerator, "ExportToCsv_{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.K2BUserControl, ControlVisibilityType_Enum.ProtectedInGenerator, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.K2BUserControl, ControlVisibilityType_Enum.ProtectedInGenerator, "FreezeColumnTitlesContainer_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.K2BUserControl, ControlVisibilityType_Enum.ProtectedInGenerator, "ColumnFilterSections_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.K2BUserControl, ControlVisibilityType_Enum.ProtectedInGenerator, "ExtendedGridUC_{InternalName}")]
    public class GridNode : BaseGridNode, IVariablesDefinitionGenerator, IStandardActionsSecurity, IGrid, IGenerateObject, IVariablesGenerator
	{
		// This is a lazy iterator: nothing runs until the result is enumerated. Each enumeration
		// creates fresh Variable objects from varPart. Variables come out in a fixed order: base
		// variables, then order-by, GeneXus18 order collections, export generator variables, and
		// finally freeze-column-titles.
		public override IEnumerable<FormVariable> GenerateVariables(VariablesPart varPart)
		{
			// Base variables are yielded unchanged and ahead of any grid-specific ones.
			foreach (var formVariable in base.GenerateVariables(varPart))
			{
				yield return formVariable;
			}
			// The selected order is held as a plain numeric variable, keyed "SelectedOrderBy" to
			// match its VariableDef.
			if (this.ShouldGenerateOrderByUserControl())
			{
				var orderByVariable = new Variable(varPart).SetDefaultDescription();
				orderByVariable.Type = eDBType.NUMERIC;
				yield return new FormVariable(orderByVariable, "SelectedOrderBy");
			}
			// The cast throws InvalidCastException if the root node is not a WebFormNode. The
			// collection variables are added only when the root uses the GeneXus18 generator and
			// the order-by control is also generated.
			if (((WebFormNode)this.RootNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus18)
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					var gridOrdersVariable = new Variable(varPart).SetDefaultDescription();
					// Sets the variable's type by parsing the data type name "K2BGridOrders"
					// against the form designer part's model.
					Jalnora.Genexus.Common.Types.DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", gridOrdersVariable);
					yield return new FormVariable(gridOrdersVariable, "GridOrders");

					var gridOrderVariable = new Variable(varPart).SetDefaultDescription();
					// The dotted name selects the item type of the K2BGridOrders collection, so
					// this variable can hold one order while the previous one holds the list.
					Jalnora.Genexus.Common.Types.DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrderVariable);
					yield return new FormVariable(gridOrderVariable, "GridOrder");
				}
			}
			// Generators whose ShouldBeGenerated is false add nothing. Each remaining generator
			// adds one variable per entry in CallerObjectVariables.
			foreach (var importExportGenerator in this.ExportGenerators.List)
			{
				if (importExportGenerator.ShouldBeGenerated)
				{
					foreach (var callerVariable in importExportGenerator.CallerObjectVariables)
					{
						// Item1 is the definition that supplies both the type, via ToVariable, and
						// the name without its ampersand. Item2 is passed through as the third
						// FormVariable argument.
						var definition = callerVariable.Item1;
						var variable = new Variable(varPart).SetDefaultDescription();
						definition.ToVariable(variable);
						yield return new FormVariable(variable, definition.NameNoAmp, callerVariable.Item2);
					}
				}
			}
			// Adds a boolean variable for the freeze-column-titles option, and only when that UI
			// is included.
			if (this.IncludeFreezeColumnTitlesUI)
			{
				var freezeColumnTitlesVariable = new Variable(varPart).SetDefaultDescription();
				freezeColumnTitlesVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(freezeColumnTitlesVariable, "FreezeColumnTitles");
			}
		}
	}
}

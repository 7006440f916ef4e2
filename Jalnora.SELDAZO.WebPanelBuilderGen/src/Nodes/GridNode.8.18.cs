/*
 * Declares the generated events, subroutines, controls and variables of a grid node in a web panel
 * builder, and builds the variables the grid contributes to the generated object. Each
 * declaration's name template contains {InternalName}, so every generated name is tied to that
 * grid. GetVariables is a lazy iterator: its output depends on the order-by user control, the
 * Angular form generator, the active export generators and the FreezeColumnTitles setting. The two
 * explicit Variables properties expose that same list, once as form variables and once as name and
 * type definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Web;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.UtilsUI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute blocks that follow register named methods, controls and variables by a key.
	// The keys used in GetVariables, such as "SelectedOrderBy" and "GridOrders", match the
	// VariableDef keys declared here.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	#region Methods
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]		
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]

	#endregion Methods

	#region ControlsDefinitions
	[ControlDef("ExportControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	#endregion ControlsDefinitions

	#region Variables
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	#endregion Variables

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Each access re-runs the iterator with a null varPart, so a new set of Variable objects
		// is built every time rather than cached.
		IEnumerable<FormVariable> IVariablesGenerator.Variables => GetVariables(null);
		// Projects the same sequence to definitions that keep only the name and the data type. The
		// description is left empty, and the cast assumes every FormVariable wraps a Variable.
		IEnumerable<FormVariableDefinition> IVariablesDefinitionGenerator.Variables => GetVariables(null).Select(x => new FormVariableDefinition(x.Name, string.Empty, ((Variable)x.Variable).Type));

		// The grid declares no formal parameters, so both views return an empty sequence.
		IEnumerable<FormVariable> IVariablesGenerator.FormalParameters => new List<FormVariable>();
		IEnumerable<FormVariableDefinition> IVariablesDefinitionGenerator.FormalParameters => Enumerable.Empty<FormVariableDefinition>();

		// Yields variables in a fixed order: grid variables, SelectedOrderBy, the Angular order
		// pair, export caller variables, then FreezeColumnTitles. For example, take an Angular
		// panel with the order-by control, one active export generator exposing two variables, and
		// freezing on. That yields the grid variables, SelectedOrderBy, GridOrders, GridOrder, the
		// two caller variables and FreezeColumnTitles.
		private IEnumerable<FormVariable> GetVariables(string varPart)
		{
			foreach (var gridVariable in GetGridVariables(varPart))
				yield return gridVariable;

			// The selected order-by text variable exists only when the order-by user control is
			// generated.
			if (this.ShouldGenerateOrderByUserControl())
			{
				var SelectedOrderByVariable = (Variable)(new Variable(varPart).SetDefaultDescription());
				SelectedOrderByVariable.Type = eDBType.VARCHAR;
				yield return new FormVariable(SelectedOrderByVariable, "SelectedOrderBy");
			}

			// The Angular generator additionally needs a collection of grid orders and a
			// single-item variable. Both depend on the order-by control too, so a non-Angular
			// panel gets only SelectedOrderBy.
			if (this.RootNode.WebFormGenerator == WebFormGenerators_Enum.Angular && this.ShouldGenerateOrderByUserControl())
			{
				var GridOrdersVariable = (Variable)(new Variable(varPart).SetDefaultDescription());
				// The type is resolved by name against the designer's model rather than set to a
				// primitive type.
				DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders", GridOrdersVariable);
				yield return new FormVariable(GridOrdersVariable, "GridOrders");

				var GridOrderVariable = (Variable)(new Variable(varPart).SetDefaultDescription());
				// The item type is the nested element of the SELDAZOGridOrders collection, so
				// GridOrder can hold one entry of GridOrders.
				DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", GridOrderVariable);
				yield return new FormVariable(GridOrderVariable, "GridOrder");
			}

			// Generators whose ShouldBeGenerated is false add nothing. Each active one can add
			// several variables, and the isCollection flag is passed through to the FormVariable.
			foreach (var importExportGenerator in this.ExportGenerators.List)
			{
				if (!importExportGenerator.ShouldBeGenerated)
					continue;
				foreach (var (variableDefinition, isCollection) in importExportGenerator.CallerObjectVariables)
				{
					var callerVariable = (Variable)(new Variable(varPart).SetDefaultDescription());
					// The definition, not this method, decides the variable's type. The
					// definition's VariableName becomes the variable's key.
					variableDefinition.SetVariableType(callerVariable);
					yield return new FormVariable(callerVariable, variableDefinition.VariableName, isCollection);
				}
			}

			// The boolean flag variable is only added when title freezing is enabled on this node.
			if (this.FreezeColumnTitles)
			{
				var FreezeColumnTitlesVariable = (Variable)(new Variable(varPart).SetDefaultDescription());
				FreezeColumnTitlesVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(FreezeColumnTitlesVariable, "FreezeColumnTitles");
			}
		}
	}
}

/*
 * Declares the grid node for a generated web panel, along with the events, subroutines, controls
 * and variables it contributes, each named from a template built around the grid's InternalName.
 * The class has two lazy iterators, so nothing inside them runs until a caller enumerates the
 * result. One returns the child variable nodes that act as selected keys and should appear in the
 * selected grid. The other extends the base form variables in a fixed order: base variables first,
 * then order-by variables, then export generator variables, then the freeze column titles flag.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Linq;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Logging;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Logging.Visitors;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Interop;
	using Jalnora.SELDAZO.Common.CodeParseHelper.Extensions;
	using LanviRa.Utils;

	// Every name template embeds {InternalName}, so two grids on the same panel get distinct
	// names, for example ExtendedGridUC_Orders and ExtendedGridUC_Lines; the ExtendedGridUC and
	// OrderByUC controls share one template.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",
		typeof(LanviRa.Resources.Icons), ManagesChildrenSet = true, InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{

		// Returns the grid's variable children that are selected keys and that should also show in
		// the selected grid, in the order they appear in Nodes.
		public IEnumerable<IGridVariableNode> GetSelectedKeyVariables()
		{
			foreach (object node in this.Nodes)
			{
				// Children that are not grid variable nodes are skipped before the key check, and
				// IsSelectedKey is called on the same node viewed as an IGridItem.
				if ((node is IGridVariableNode) && (node as IGridItem).IsSelectedKey())
				{
					IGridVariableNode variable = node as IGridVariableNode;
					// A node that is a selected key but reports false here is left out, so the
					// result can be smaller than the full set of key nodes.
					if (variable.ShouldShowInSelectedGrid())
						yield return variable;
				}
			}
		}


		// Yields every variable from the base grid first and then adds only the variables that the
		// enabled features need, so each caller sees the base set unchanged at the head of the
		// sequence.
		public override IEnumerable<FormVariable> GetEnumerator(string varPart)
		{
			foreach (FormVariable baseVariable in base.GetEnumerator(varPart))
			{
				yield return baseVariable;
			}

			// The varchar SelectedOrderBy variable exists only when the order-by user control is
			// generated.
			if (this.ShouldGenerateOrderByUserControl())
			{
				yield return new FormVariable(new Variable(varPart)
				{
					Type = eDBType.VARCHAR
				}, "SelectedOrderBy");
			}

			// Both conditions must hold, so a grid that generates the order-by control in a
			// non-Internal user control mode gets SelectedOrderBy but neither typed order
			// variable.
			if (this.RootNode.UserControlMode == WebFormGenerators_Enum.Internal && this.ShouldGenerateOrderByUserControl())
			{
				FormVariable result = new FormVariable(new Variable(varPart)
				{
					TypeName = "SELDAZOGridOrders"
				}, "GridOrders");
				// The collection variable is yielded before its item-type variable, and both are
				// built on the same varPart.
				yield return result;
				result = new FormVariable(new Variable(varPart)
				{
					TypeName = "SELDAZOGridOrders.SELDAZOGridOrdersItem"
				}, "GridOrder");
				yield return result;
			}

			#region Control collections
			// Export generators whose ShouldGenerate returns false add no variables, even though
			// they stay in the list.
			foreach (ImportExportGenerator exportGenerator in this.ExportGenerators.List)
			{
				if (!exportGenerator.ShouldGenerate())
					continue;

				// In each tuple, Item1 supplies the variable's name and a type that is converted
				// to an SDT type name, and Item2 is passed through unchanged as the third
				// FormVariable argument.
				foreach (System.ValueTuple<VariableDefinition, bool> variableDefinition in exportGenerator.CallerObjectVariables)
				{
					yield return new FormVariable(new Variable(varPart)
					{
						TypeName = variableDefinition.Item1.Type.ToEnumSDT().ToType()
					}, variableDefinition.Item1.Name, variableDefinition.Item2);
				}
			}
			#endregion

			// The boolean FreezeColumnTitles variable is added only when
			// ShouldGenerateDynamicBlobManagement returns true, and it comes last in the sequence.
			if (this.ShouldGenerateDynamicBlobManagement())
			{
				FormVariable result = new FormVariable(new Variable(varPart)
				{
					Type = eDBType.BOOLEAN
				}, "FreezeColumnTitles");
				yield return result;
			}
		}
	}
}

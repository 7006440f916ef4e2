/*
 * Builds the form variables that a grid node adds to a generated web panel. The explicit
 * IVariablesDefinitionGenerator.GetFormVariables hands off to a lazy iterator. That iterator first
 * yields the grid's own base form variables, then adds order-by, grid-order, export and
 * freeze-column variables depending on how the grid is set up. The class attributes declare
 * logical keys, name templates and events for the grid, and the keys passed to FormVariable here
 * match the first argument of the matching VariableDef attributes.
 * IVariablesGenerator.GridVariables yields an empty sequence.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Types;
	using System;
	using System.Collections.Generic;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using LanviRa.Resources;
	using LanviRa.Utils;

	// Each VariableDef, ControlDef and MethodDef attribute pairs a logical key (its first
	// argument) with a name template that contains {InternalName}. CreateFormVariables refers to
	// variables only by their keys, for example "SelectedOrderBy" or "FreezeColumnTitles", so
	// renaming a key here also means changing the string passed to FormVariable below.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.MethodVisibility, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.MethodVisibility, "GridOrders_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.MethodVisibility, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.MethodVisibility, "GridMetadata_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.MethodVisibility, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.MethodVisibility, "GridMetadataColumn_{InternalName}", true)]
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.MethodVisibility, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.MethodVisibility, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.MethodVisibility, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.MethodVisibility, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.MethodVisibility, "ExcelFileName_{InternalName}", true)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AllPatterns, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AllPatterns, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AllPatterns, "ExtendedGridUC_{InternalName}", false)]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AllPatterns, "ExtendedGridUC_{InternalName}", false)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AllPatterns, "Export_{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AllPatterns, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AllPatterns, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AllPatterns, "K2BSelectColumns{InternalName}", false)]
	[MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisibility, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisibility, "'ExportToCsv_{InternalName}'", true)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisibility, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisibility, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.EventVisibility, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisibility, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndConsume, "'ToggleContentView_{InternalName}'", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisibility, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.EventVisibility, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisibility, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.EventVisibility, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// This is an explicit interface implementation, so it can only be reached through an
		// IVariablesDefinitionGenerator reference and not through a GridNode reference.
		IEnumerable<FormVariable> IVariablesDefinitionGenerator.GetFormVariables(VariablesPart varPart)
		{
			// The call returns an iterator, so no variable is created until the caller enumerates
			// the result.
			return CreateFormVariables(varPart);
		}

		IEnumerable<IGridVariableNode> IVariablesGenerator.GridVariables
		{
			get
			{
				// The yield break makes this an empty sequence, so no grid variable nodes are
				// reported through this interface.
				yield break;
			}
		}

		// This is an iterator, and every enumeration creates new Variable objects against varPart.
		// Enumerating the result twice builds a second, separate set of variables.
		private IEnumerable<FormVariable> CreateFormVariables(VariablesPart varPart)
		{
			GridNode grid = this;
			// The grid's base form variables are yielded first, so they always come before any
			// variable that this node adds.
			foreach (FormVariable gridFormVariable in grid.GetGridFormVariables(varPart))
			{
				yield return gridFormVariable;
			}

			Jalnora.Genexus.Common.Variable variable;
			FormVariable formVariable;
			// SelectedOrderBy is created, as a VARCHAR, only when the order-by user control will
			// be generated.
			if (grid.ShouldGenerateOrderByUserControl())
			{
				variable = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
				variable.Type = eDBType.VARCHAR;
				formVariable = new FormVariable(variable, "SelectedOrderBy");
				yield return formVariable;
			}

			// The order-by check is repeated here, so GridOrders and GridOrder appear only
			// alongside SelectedOrderBy. For example, a YessCommons panel with the order-by
			// control yields SelectedOrderBy, GridOrders and GridOrder, while any other generator
			// yields only SelectedOrderBy.
			if (grid.RootNode.WebFormGenerator == WebFormGenerators_Enum.YessCommons && grid.ShouldGenerateOrderByUserControl())
			{
				variable = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
				// The type is resolved by parsing a type name against the form designer part's
				// model instead of being set through eDBType.
				DataType.ParseInto(grid.FormDesignerPart.Model, "K2BGridOrders", variable);
				formVariable = new FormVariable(variable, "GridOrders");
				yield return formVariable;

				variable = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
				// The dotted name under the same K2BGridOrders type gives GridOrder a type that
				// differs from the GridOrders variable above.
				DataType.ParseInto(grid.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", variable);
				formVariable = new FormVariable(variable, "GridOrder");
				yield return formVariable;
			}

			foreach (ImportExportGenerator item in grid.ExportGenerators.List)
			{
				// Export generators whose ShouldBeGenerated is false add no variables.
				if (item.ShouldBeGenerated)
				{
					// Item1 defines each variable's type and name, and Item2 is passed unchanged
					// as FormVariable's third argument. These names come from NameNoAmp rather
					// than from an attribute key.
					foreach (ValueTuple<VariableDefinition, bool> current in item.CallerObjectVariables)
					{
						variable = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
						current.Item1.ToVariable(variable);
						yield return new FormVariable(variable, current.Item1.NameNoAmp, current.Item2);
					}
				}
			}

			// The boolean FreezeColumnTitles variable is added only when the freeze-column-titles
			// UI is included.
			if (grid.IncludeFreezeColumnTitlesUI)
			{
				Jalnora.Genexus.Common.Variable variable2;
				variable2 = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
				variable2.Type = eDBType.Boolean;
				formVariable = new FormVariable(variable2, "FreezeColumnTitles");
				yield return formVariable;
			}
		}
	}
}

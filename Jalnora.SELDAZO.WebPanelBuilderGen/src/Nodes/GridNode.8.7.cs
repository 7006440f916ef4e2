/*
 * Declares the grid node's generated events, subroutines, user controls and variables through
 * attributes, each named from a template containing {InternalName}. It also builds that grid's
 * form variables in GetFormVariables, a lazy iterator whose output depends on
 * ShouldGenerateOrderByUserControl, the root node's WebFormGenerator, the enabled export
 * generators and ShouldGenerateFreezeColumnTitles. The variable names it yields, such as
 * "SelectedOrderBy", "GridOrders", "GridOrder" and "FreezeColumnTitles", match the first arguments
 * of the VariableDef attributes on the class.
 */
using System.Collections.Generic;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", full_object_level: true)]

	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadOnly, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", full_object_level: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "{InternalName}.OnLineActivate", full_object_level: true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadOnly, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadOnly, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadOnly, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadOnly, "ExtendedGridUC_{InternalName}", false)]

	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadOnly, "Export_{InternalName}", false)]

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_ApplyGridConfiguration({InternalName})'", full_object_level: true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'Export_{InternalName}'", full_object_level: true)]
	[MethodDef("OrderByUCClick",MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "ExtendedGridUC_{InternalName}.OrderByChanged", full_object_level: true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ImportFromCsv_{InternalName}'", full_object_level: true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ExportToCsv_{InternalName}'", full_object_level: true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", full_object_level: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_HideShowColumns({InternalName})'", full_object_level: true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_ApplyFreezeColumnTitles({InternalName})'", full_object_level: true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'E_SelectColumns({InternalName})'", full_object_level: true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ReadWrite, "SelectedColumnOrder_{InternalName}", true)]

	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ReadWrite, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ReadWrite, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ReadWrite, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ReadWrite, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ReadWrite, "GridOrder_{InternalName}", true)]

	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadOnly, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ReadOnly, "FreezeColumnTitlesContainer_{InternalName}", false)]

	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ReadWrite, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.ReadWrite, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ReadWrite, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ReadWrite, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ReadWrite, "ExcelErr_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// This is an iterator, so nothing runs until the result is enumerated, and each
		// enumeration creates fresh Variable objects owned by varPart. The order is fixed: grid
		// variables, then order-by variables, then export caller variables, then
		// FreezeColumnTitles. For example, with the Gx generator, order-by on, one enabled export
		// generator with two caller variables, and freeze on, it yields the grid variables, then
		// SelectedOrderBy, GridOrders, GridOrder, the two caller variables and FreezeColumnTitles.
		private IEnumerable<FormVariable> GetFormVariables(VariablesPart varPart)
		{
			// Variables from GetGridVariables are passed through unchanged and always come first.
			foreach (FormVariable gridVariable in GetGridVariables(varPart))
			{
				yield return gridVariable;
			}
			// SelectedOrderBy depends only on the order-by check, so it is yielded for any web
			// form generator. Its type is set by casting a number to eDBType instead of naming an
			// enum member.
			if (ShouldGenerateOrderByUserControl())
			{
				Variable selectedOrderBy = new Variable(varPart);
				selectedOrderBy.Type = (eDBType)4;
				yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");
			}
			// ShouldGenerateOrderByUserControl is evaluated again here, during enumeration. With a
			// generator other than Gx, SelectedOrderBy is still produced but GridOrders and
			// GridOrder are not.
			if (base.RootNode.WebFormGenerator == WebFormGenerators_Enum.Gx && ShouldGenerateOrderByUserControl())
			{
				Variable gridOrders = new Variable(varPart);
				// The type of GridOrders is read from the model by name, so the model must contain
				// the SELDAZOGridOrders definition.
				GxExtensions.ReadValueFromXml(base.WebFormContext.Model, @"SELDAZOGridOrders", gridOrders);
				yield return new FormVariable(gridOrders, "GridOrders");
				Variable gridOrder = new Variable(varPart);
				// This uses the same model lookup as GridOrders, but the dotted path selects the
				// SELDAZOGridOrdersItem entry under SELDAZOGridOrders.
				GxExtensions.ReadValueFromXml(base.WebFormContext.Model, @"SELDAZOGridOrders.SELDAZOGridOrdersItem", gridOrder);
				yield return new FormVariable(gridOrder, "GridOrder");
			}
			// Only enabled export generators contribute variables; a disabled one is skipped
			// entirely, whatever caller variables it lists.
			foreach (ImportExportGenerator exportGenerator in base.ExportGenerators.List)
			{
				if (!exportGenerator.Enabled)
				{
					continue;
				}
				// Each entry is a pair. Item1 configures the new variable and supplies its name,
				// and Item2 is passed through as the third FormVariable argument.
				foreach (var callerObjectVariable in exportGenerator.CallerObjectVariables)
				{
					Variable callerVariable = new Variable(varPart);
					// ApplyTo runs on the freshly created variable before it is yielded, so each
					// caller variable gets its own Variable instance even when the same definition
					// appears twice.
					callerObjectVariable.Item1.ApplyTo(callerVariable);
					yield return new FormVariable(callerVariable, callerObjectVariable.Item1.Name, callerObjectVariable.Item2);
				}
			}
			// The yield break only skips FreezeColumnTitles, because everything else has already
			// been yielded by this point.
			if (!ShouldGenerateFreezeColumnTitles())
			{
				yield break;
			}
			Variable freezeColumnTitles = new Variable(varPart);
			// The freeze flag's type is also set by casting a number to eDBType, here 15.
			freezeColumnTitles.Type = (eDBType)15;
			yield return new FormVariable(freezeColumnTitles, "FreezeColumnTitles");
		}
	}
}

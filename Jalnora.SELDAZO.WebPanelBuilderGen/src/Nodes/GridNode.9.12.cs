/*
 * Produces, on demand, the form variables a grid node adds to a variables part, on top of those
 * from its base grid class. The method is an iterator, so nothing is built until a caller
 * enumerates it. Each enumeration re-checks the node's settings and creates fresh variable objects
 * bound to the given variables part. Variables come out in a fixed order: the base ones first,
 * then the order-by variables, then the ones each active import/export generator needs, and
 * finally the freeze-column-titles flag. The key passed with each variable matches a VariableDef
 * or generator definition name, not a final variable name.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Pattern;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.Exceptions;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Common.Variables;
using LanviRa.Utils;
using Artech.Architecture.Common.Categories;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Components.ImportExport;
using Jalnora.SELDAZO.Common.Categories;
using Jalnora.SELDAZO.Common.ControlsMetadata;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Class representing a Grid object
	/// </summary>
	[ControlDef("OrderByUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.Generated, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Grid, ControlVisibilityType_Enum.Generated, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Grid, ControlVisibilityType_Enum.Generated, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.Generated, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.Generated, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Generated, "GridMetadata_{InternalName}", isApiPublic: true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Generated, "FreezeColumnTitles_{InternalName}", isApiPublic: true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Generated, "ExcelFileName_{InternalName}", isApiPublic: true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Generated, "ExcelErr_{InternalName}", isApiPublic: true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Generated, "GridMetadataColumnGroup_{InternalName}", isApiPublic: true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Generated, "SelectedColumnOrder_{InternalName}", isApiPublic: true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Generated, "GridMetadataColumn_{InternalName}", isApiPublic: true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Generated, "GridMetadataActionGroup_{InternalName}", isApiPublic: true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Generated, "GridOrder_{InternalName}", isApiPublic: true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Generated, "GridOrders_{InternalName}", isApiPublic: true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Generated, "SelectedOrderBy_{InternalName}", isApiPublic: true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.Generated, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Grid, ControlVisibilityType_Enum.Generated, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.Generated, "Export_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject, IStandardActionsSecurity, IVariablesDefinitionGenerator
	{
		/// <summary>
		/// Returns the list of Form Variables to export.
		/// </summary>
		/// <param name="varPart">The variable part from called object</param>
		/// <returns>Returns the list of Form Variables to export.</returns>
		public IEnumerable<FormVariable> GetExportVariables(VariablesPart varPart)
		{
			// The base class's variables come first and pass through unchanged, so callers always
			// see them ahead of any grid-specific additions.
			foreach (FormVariable baseVariable in base.GetExportVariables(varPart))
				yield return baseVariable;

			// The selected-order variable only appears when the order-by user control is
			// generated; otherwise no ordering state is exposed.
			if (ShouldGenerateOrderByUserControl())
			{
				// Each variable is created against the same variables part and given its default
				// description before its type is set.
				Jalnora.Genexus.Common.Variable selectedOrderByVariable = new Jalnora.Genexus.Common.Variable(varPart).SetDefaultDescription();
				// A long text type is used here, so the order-by selection is kept as free text
				// rather than as a structured type.
				selectedOrderByVariable.Type = eDBType.LONGVARCHAR;
				// "SelectedOrderBy" is the same key as the VariableDef attribute declared on the
				// class.
				yield return new FormVariable(selectedOrderByVariable, "SelectedOrderBy");
			}

			// The order-by check is repeated on purpose, so these two variables only appear
			// together with SelectedOrderBy. For example, with the responsive generator and the
			// order-by control on, the result includes SelectedOrderBy, GridOrders and GridOrder.
			// With a different generator, only SelectedOrderBy is added.
			if (RootNode.WebFormGenerator == WebFormGenerators_Enum.Responsive && ShouldGenerateOrderByUserControl())
			{
				Jalnora.Genexus.Common.Variable gridOrdersVariable = new Jalnora.Genexus.Common.Variable(varPart).SetDefaultDescription();
				// ParseInto resolves the named type in the form designer's model and applies it to
				// the new variable, instead of setting a primitive type directly.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders", gridOrdersVariable);
				yield return new FormVariable(gridOrdersVariable, "GridOrders");

				Jalnora.Genexus.Common.Variable gridOrderVariable = new Jalnora.Genexus.Common.Variable(varPart).SetDefaultDescription();
				// The item type is the collection's element type, so GridOrder can hold a single
				// entry of GridOrders.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrderVariable);
				yield return new FormVariable(gridOrderVariable, "GridOrder");
			}

			// Each registered export generator is visited in list order and can add any number of
			// variables.
			foreach (ImportExportGenerator exportGenerator in this.ExportGenerators.List)
			{
				// Generators that are switched off add nothing; skipping them leaves out their
				// caller-side variables entirely.
				if (!exportGenerator.ShouldBeGenerated)
					continue;

				// Each entry is a definition paired with a flag telling whether the resulting
				// variable should be treated as a list.
				foreach ((VariableDefinition variableDefinition, bool convertToList) in exportGenerator.CallerObjectVariables)
				{
					Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart).SetDefaultDescription();
					// The definition copies its own settings onto a fresh variable, so generators
					// decide the types without this class knowing them.
					variableDefinition.ToVariable(variable);
					// The definition's internal name becomes the key, and the list flag is passed
					// through untouched.
					yield return new FormVariable(variable, variableDefinition.InternalName, convertToList);
				}
			}

			// The freeze flag is yielded last, after all the export variables.
			if (ShouldGenerateFreezeColumnTitles())
			{
				Jalnora.Genexus.Common.Variable freezeColumnTitlesVariable = new Jalnora.Genexus.Common.Variable(varPart).SetDefaultDescription();
				// A Boolean type makes this a simple on/off setting for freezing the column
				// titles.
				freezeColumnTitlesVariable.Type = eDBType.Boolean;
				yield return new FormVariable(freezeColumnTitlesVariable, "FreezeColumnTitles");
			}
		}
	}
}

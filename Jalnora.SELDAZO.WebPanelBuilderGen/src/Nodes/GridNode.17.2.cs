/*
 * Supplies the form variables that a grid node adds to a generated web panel, as one lazily
 * evaluated sequence built against the given VariablesPart. The class attributes map logical keys
 * to generated names by substituting the node's InternalName. GetFormVariables yields variables
 * under several of those keys. Filter variables come first. Then, depending on which grid features
 * are active, it adds ordering, totals and column-filter variables, each feature as a pair of
 * collection and item types. Export generator variables and a freeze-titles flag close the
 * sequence.
 */
using Artech.Architecture.UI.Framework.Interop;
using Artech.Common.Framework.Definition;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Code;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts.Layouts;
using Jalnora.SELDAZO.Common.Controls;
using System.Collections.Generic;
using Artech.Genexus.Common.Structure;
using System;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every ControlDef, VariableDef and MethodDef below replaces {InternalName} with the node's
	// name. For example, the name "Customers" yields the variable "GridOrders_Customers" and the
	// event "'Export_Customers'". The string keys passed to FormVariable in GetFormVariables, such
	// as "GridOrders" or "FreezeColumnTitles", match keys declared here.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), ManagesChildrenSet = true, InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]

	[ControlDef("OrderByUC", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "Export_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "ExportToCsv_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Include, ControlVisibilityType_Enum.RESTRICTED_VISIBILITY, "GridFiltersUC_{InternalName}", false)]

	[VariableDef("GridOrders", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "GridColumns_{InternalName}", true)]

	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.FULL_VISIBILITY, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RESTRICTED_VISIBILITY, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RESTRICTED_VISIBILITY, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RESTRICTED_VISIBILITY, "'E_HideShowColumns({InternalName})'", true)]

	[VariableDef("GridOrder", VariableVisibilityType_Enum.HIDDEN_VARIABLE, "GridOrder_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.RESTRICTED_VISIBILITY, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SUPER_HIDDEN, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.RESTRICTED_VISIBILITY, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.RESTRICTED_VISIBILITY, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.RESTRICTED_VISIBILITY, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.RESTRICTED_VISIBILITY, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.RESTRICTED_VISIBILITY, "OrderByUC_{InternalName}.OrderByChanged", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Iterator method: nothing runs until the caller enumerates the result. Each enumeration
		// creates fresh Variable objects on varPart, so enumerating twice gives distinct
		// instances. The order of yields is fixed: filters, ordering, totals, column filters,
		// export, then freeze.
		public IEnumerable<FormVariable> GetFormVariables(VariablesPart varPart)
		{
			// Filter variables are passed through unchanged ahead of every grid-feature variable.
			foreach (FormVariable filterVariable in GetFilterFormVariables(varPart))
			{
				yield return filterVariable;
			}

			// All three ordering variables are emitted together or not at all.
			if (this.ShouldGenerateOrderByUserControl())
			{
				// SelectedOrderBy
				Variable varStructOrderBy = new Variable(varPart) { Type = eDBType.VARCHAR };
				// A plain VARCHAR with no structured type, unlike its two companions in this
				// block.
				yield return (new FormVariable(varStructOrderBy, "SelectedOrderBy"));

				// GridOrders
				Variable varStructCol = new Variable(varPart);
				// The structured type is named by a string and resolved against the model of
				// KBObject.
				VariableTypeHelper.SetStructuredType(KBObject.Model, "K2BGridOrders", varStructCol);

				yield return (new FormVariable(varStructCol, "GridOrders"));

				// GridOrder
				Variable varStructSimple = new Variable(varPart);
				// The dotted name selects the item level of the same K2BGridOrders type. GridOrder
				// therefore holds a single element of the GridOrders collection. The totals and
				// column-info blocks follow the same collection/item pattern.
				VariableTypeHelper.SetStructuredType(KBObject.Model, "K2BGridOrders.K2BGridOrdersItem", varStructSimple);

				yield return (new FormVariable(varStructSimple, "GridOrder"));
			}

			// The totals pair is only produced when the grid contains aggregations.
			if (this.GridContainsAggregations())
			{
				// GridTotals
				Variable varStructCol = new Variable(varPart);
				VariableTypeHelper.SetStructuredType(KBObject.Model, "K2BGridTotals", varStructCol);

				yield return (new FormVariable(varStructCol, "GridTotals"));

				// GridTotal
				Variable varStruct = new Variable(varPart);
				// Item level of K2BGridTotals, so GridTotal holds one column entry of GridTotals.
				VariableTypeHelper.SetStructuredType(KBObject.Model, "K2BGridTotals.Column", varStruct);

				yield return (new FormVariable(varStruct, "GridTotal"));
			}

			// The column-info pair is only produced when the grid contains column filters.
			if (this.GridContainsColumnFilters())
			{
				// GridColumns
				Variable varStructCol = new Variable(varPart);
				VariableTypeHelper.SetStructuredType(KBObject.Model, "K2BGridColumnInfo", varStructCol);

				yield return (new FormVariable(varStructCol, "GridColumns"));

				// GridColumn
				Variable varStructType = new Variable(varPart);
				// Item level of K2BGridColumnInfo, matching one element of GridColumns.
				VariableTypeHelper.SetStructuredType(KBObject.Model, "K2BGridColumnInfo.Column", varStructType);

				yield return (new FormVariable(varStructType, "GridColumn"));
			}

			// Every registered export generator is visited, but only those with MustGenerate set
			// contribute variables.
			foreach (CollectionProcessingGenerator gen in ExportGenerators.List)
			{
				if (gen.MustGenerate)
				{
					// Each entry is a tuple of a variable definition and a flag saying whether the
					// variable is a media variable.
					foreach ((VariableDefinition generatedVariableDef, bool isMedia) in gen.CallerObjectVariables)
					{
						Variable variable = new Variable(varPart);
						// The definition's settings are copied onto the new variable before it is
						// yielded. The form name comes from the definition rather than from a
						// class-level VariableDef key.
						generatedVariableDef.ApplyTo(variable);
						// isMedia is forwarded so the FormVariable records the media flag; the
						// blocks above use the two-argument constructor.
						yield return (new FormVariable(variable, generatedVariableDef.Name, isMedia));
					}
				}
			}

			// Evaluated last, so the freeze flag always follows any export variables.
			if (this.ShouldGenerateFreezeColumnTitles())
			{
				// Boolean flag with no structured type; a single variable suffices for this
				// feature.
				Variable freezeColumnTitles = new Variable(varPart) { Type = eDBType.Boolean };
				yield return (new FormVariable(freezeColumnTitles, "FreezeColumnTitles"));
			}
		}
	}
}

/*
 * Builds the extra variables that a grid node contributes to a generated web panel, and names the
 * export generator that takes part when the object is generated. The variable list starts with the
 * base grid variables, then adds groups for ordering, totals, column filters and export, each only
 * when its feature check on the node says it is needed. The keys passed to each FormVariable match
 * the VariableDef attributes on the class, which give each variable its per-grid name pattern
 * built from InternalName.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node of a Grid control.
	/// </summary>
	[ControlDef("GridFiltersUC", ControlType_Enum.Supporting, ControlVisibilityType_Enum.NotVisible, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.NotVisible, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.NotVisible, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.NotVisible, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NotVisible, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.NotVisible, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NotVisible, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisibleInWP, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisibleInEvents, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisibleInWP, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisibleInWP, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Supporting, ControlVisibilityType_Enum.NotVisible, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Supporting, ControlVisibilityType_Enum.NotVisible, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Supporting, ControlVisibilityType_Enum.NotVisible, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Supporting, ControlVisibilityType_Enum.NotVisible, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.NotVisible, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.NotVisible, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Supporting, ControlVisibilityType_Enum.NotVisible, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotVisible, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotVisibleInWP, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.NotVisible, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisibleInWP, "{InternalName}.OnLineActivate", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		/// <summary>
		/// Gets the variables to be used when generating the object.
		/// </summary>
		/// <returns>An IEnumerable object containing the sets of variables.</returns>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			// The one local is reused for every variable, but it is replaced by a new Variable
			// before each yield, so no yielded FormVariable shares an instance with another.
			Variable variable;

			// The base grid variables come first in every result. The method is an iterator, so
			// neither these nor the feature checks below run until the caller enumerates.
			foreach (FormVariable baseVariable in this.GetBaseVariables(varPart))
			{
				yield return baseVariable;
			}

			// The ordering variables come as a trio: the selected option, the collection type and
			// its item type. A grid without the order-by user control gets none of them.
			if (this.ShouldGenerateOrderByUserControl())
			{
				variable = new Variable(varPart);
				variable.Type = (eDBType)4;
				yield return new FormVariable(variable, "SelectedOrderBy");

				variable = new Variable(varPart);
				// The type is resolved by name against the form's model. The dotted form on the
				// next pair selects the item type inside the collection type.
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", variable);
				yield return new FormVariable(variable, "GridOrders");

				variable = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", variable);
				yield return new FormVariable(variable, "GridOrder");
			}

			// The totals collection and its single-column item are added only when the grid has at
			// least one aggregation. The check is independent of the ordering and filter groups,
			// so any mix of the groups can appear.
			if (this.GridContainsAggregations() == true)
			{
				variable = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals", variable);
				yield return new FormVariable(variable, "GridTotals");

				variable = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals.Column", variable);
				yield return new FormVariable(variable, "GridTotal");
			}

			// The column-info collection and its item are added only when the grid uses column
			// filters.
			if (this.GridContainsColumnFilters() == true)
			{
				variable = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo", variable);
				yield return new FormVariable(variable, "GridColumns");

				variable = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo.Column", variable);
				yield return new FormVariable(variable, "GridColumn");
			}

			// The export variables need two conditions together. Export must be generated, and the
			// spreadsheet must not be sent in the HTTP response. For example, with export on and
			// IncludeInHttpResponse true, no export variable is yielded.
			if (this.ShouldGenerateExport())
			{
				if (!this.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
				{
					variable = new Variable(varPart);
					// The file-name variable is based on the GeneXus Url domain rather than on a
					// raw type.
					variable.DomainBasedOn = Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
					yield return new FormVariable(variable, "ExcelFileName");

					variable = new Variable(varPart);
					variable.Type = (eDBType)13;
					// The message variable gets a fixed length of 512.
					variable.Length = 512;
					yield return new FormVariable(variable, "ErrorMesasge");
				}
			}
		}

		/// <summary>
		/// Gets a list of all the object generators that should be notified.
		/// </summary>
		IEnumerable<IObjectGenerator> INotifyGeneration.NotifyTarget
		{
			// This yields exactly one target, the ExportGenerator, whether or not
			// ShouldGenerateExport is true for this grid.
			get
			{
				yield return this.ExportGenerator;
			}
		}
	}
}

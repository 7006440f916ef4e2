/*
 * Extends the grid node with the form variables and extra generators it contributes during
 * generation. The class attributes declare controls, variables and events whose names are formed
 * from the node's InternalName. GetVariables passes on the base variables, then adds the order-by,
 * totals and export sets, each only when its condition holds. The string key given to each
 * FormVariable matches the first argument of a VariableDef attribute on the class.
 * AdditionalGenerationObjects hands the export generator to the caller.
 */
#region Imports
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Implementation of the grid node
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.GeneXusExtended, ControlVisibilityType_Enum.ClassIdentifier, "GridTotalsUC_{InternalName}", false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.ClassIdentifier, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.ClassIdentifier, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ClassIdentifier, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ClassIdentifier, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ClassIdentifier, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ClassIdentifier, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ClassIdentifier, "ExcelFileName_{InternalName}", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ControlName, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ControlName, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalName, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ControlName, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ControlName, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ControlName, "'Export_{InternalName}'", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.GeneXusExtended, ControlVisibilityType_Enum.ClassIdentifier, "Export_{InternalName}", false)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.GeneXusExtended, ControlVisibilityType_Enum.ClassIdentifier, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.GeneXusExtended, ControlVisibilityType_Enum.ClassIdentifier, "OrderByUC_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Lazy iterator: nothing is built until the caller enumerates, and each condition is
		// checked at that moment.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The base set comes first, so the variables below only add to it.
			foreach (FormVariable variable in base.GetVariables(varPart))
				yield return variable;

			// The order-by variables come as a set: an integer holding the chosen order plus a
			// SELDAZOGridOrders collection and one item of it, all generated together.
			if (ShouldGenerateOrderByUserControl())
			{
				yield return new FormVariable(new Variable(varPart)
				{
					Type = eDBType.INT
				}, "SelectedOrderBy");

				Variable var_GridOrders = new Variable(varPart);
				// ParseInto assigns the variable's type by resolving the type name against the
				// model, so the collection type must exist there.
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders", var_GridOrders);
				yield return new FormVariable(var_GridOrders, "GridOrders");

				Variable var_GridOrder = new Variable(varPart);
				// The dotted name selects the item type inside the collection, so this single
				// variable can hold one order entry.
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", var_GridOrder);
				yield return new FormVariable(var_GridOrder, "GridOrder");
			}

			// The collection and its item are yielded only when the grid has aggregations,
			// matching the GridTotal and GridTotals definitions.
			if (GridContainsAggregations())
			{
				Variable var_GridTotals = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals", var_GridTotals);
				yield return new FormVariable(var_GridTotals, "GridTotals");

				Variable var_GridTotal = new Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals.Column", var_GridTotal);
				yield return new FormVariable(var_GridTotal, "GridTotal");
			}

			// Both checks must pass. If the spreadsheet is included in the HTTP response, neither
			// the file name nor the error message is produced, even with export on.
			if (ShouldGenerateExport() && !ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
			{
				Variable var_ExcelFileName = new Variable(varPart)
				{
					DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"))
				};
				yield return new FormVariable(var_ExcelFileName, "ExcelFileName");

				// A plain VARCHAR(512). The key "ErrorMesasge" must stay spelled as in its
				// VariableDef, which names it ExcelErr_{InternalName}.
				Variable var_ErrorMesasge = new Variable(varPart)
				{
					Type = eDBType.VARCHAR,
					Length = 512
				};
				yield return new FormVariable(var_ErrorMesasge, "ErrorMesasge");
			}
		}

		// Yields exactly one generator, with no export check here. Because this is an iterator,
		// ExportGenerator is read on each enumeration, not when the property is accessed.
		public IEnumerable<IObjectGenerator> AdditionalGenerationObjects
		{
			get
			{
				ExportGenerator exportGenerator = this.ExportGenerator;

				yield return exportGenerator;
			}
		}
	}
}

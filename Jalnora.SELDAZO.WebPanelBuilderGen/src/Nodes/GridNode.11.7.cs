/*
 * Supplies the form variables a grid node on a web panel needs, depending on which grid features
 * are switched on. The class attributes declare the controls, events, subroutines and variables
 * tied to the grid, each with a name template. GetVariables yields variable objects whose keys
 * match those VariableDef entries, such as SelectedOrderBy, GridTotals or FreezeColumnTitles. It
 * is a lazy iterator. It first passes on everything akc returns for the same variable part, then
 * adds groups for ordering, totals, column filters, export generators and frozen titles, each
 * group only when its feature check holds.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, method and variable template below embeds {InternalName}, so each generated
	// name is tied to this grid node's InternalName.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("SelectColumns", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Form, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Form, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Form, "GridTotals_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Form, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Form, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "OrderByUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Form, "'Export_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Form, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Form, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Form, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Form, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Form, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Form, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Form, "GridOrders_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Form, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Form, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Form, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Form, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Form, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Form, "GridColumn_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Usercontrol, ControlVisibilityType_Enum.Form, "ColumnFilterSections_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Because this is an iterator, none of the feature checks run until a caller enumerates
		// the result. Each enumeration builds new Variable objects again, so enumerating twice
		// yields distinct instances bound to the same varPart.
		public IEnumerable<FormVariable> GetVariables(Variable varPart)
		{
			// Results from akc come first and unchanged, so anything it emits precedes the
			// grid-specific variables.
			foreach (FormVariable formVariable in akc(varPart))
			{
				yield return formVariable;
			}

			if (ShouldGenerateOrderByUserControl())
			{
				// Every variable starts as a new Variable on varPart with a default description
				// applied, and the result is cast back to Variable.
				Variable orderVariable = (Variable)Variables.SetDefaultDescription(new Variable(varPart));
				orderVariable.Type = eDBType.INT;
				// The key string equals the first argument of the VariableDef attribute whose
				// template is SelectedOrderBy_{InternalName}.
				yield return new FormVariable(orderVariable, "SelectedOrderBy");

				// The local is pointed at a fresh object rather than modified, so the integer
				// variable already yielded keeps its own type.
				orderVariable = (Variable)Variables.SetDefaultDescription(new Variable(varPart));
				// The collection type and its item type come in pairs: GridOrders holds the list
				// and GridOrder one element of it. Totals and column info below follow the same
				// pattern.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders", orderVariable);
				yield return new FormVariable(orderVariable, "GridOrders");

				orderVariable = (Variable)Variables.SetDefaultDescription(new Variable(varPart));
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", orderVariable);
				yield return new FormVariable(orderVariable, "GridOrder");
			}

			// The totals pair is produced only when GridContainsAggregations is true.
			if (GridContainsAggregations())
			{
				Variable totalsVariable = (Variable)Variables.SetDefaultDescription(new Variable(varPart));
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridTotals", totalsVariable);
				yield return new FormVariable(totalsVariable, "GridTotals");

				totalsVariable = (Variable)Variables.SetDefaultDescription(new Variable(varPart));
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridTotals.Column", totalsVariable);
				yield return new FormVariable(totalsVariable, "GridTotal");
			}

			// The column-info pair is produced only when GridContainsColumnFilters is true.
			if (GridContainsColumnFilters())
			{
				Variable columnsVariable = (Variable)Variables.SetDefaultDescription(new Variable(varPart));
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridColumnInfo", columnsVariable);
				yield return new FormVariable(columnsVariable, "GridColumns");

				columnsVariable = (Variable)Variables.SetDefaultDescription(new Variable(varPart));
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridColumnInfo.Column", columnsVariable);
				yield return new FormVariable(columnsVariable, "GridColumn");
			}

			foreach (CollectionProcessingGenerator generator in ExportGenerators.List)
			{
				// A generator whose ShouldBeGenerated is false contributes nothing at all.
				if (!generator.ShouldBeGenerated)
				{
					continue;
				}
				// Each tuple carries a definition and a flag. The definition supplies both the
				// variable's shape, through ApplyTo, and its key, and the flag is passed on as the
				// third FormVariable argument.
				foreach (ValueTuple<VariableDefinition, bool> current in generator.CallerObjectVariables)
				{
					VariableDefinition objVarDef = current.Item1;
					bool isRule = current.Item2;
					Variable callerVariable = (Variable)Variables.SetDefaultDescription(new Variable(varPart));
					objVarDef.ApplyTo(callerVariable);
					yield return new FormVariable(callerVariable, objVarDef.Name, isRule);
				}
			}

			// This group is gated by a plain property rather than a check method. With every
			// feature on, and setting aside akc's output and the exporters, eight variables are
			// yielded in total: three for ordering, two for totals, two for columns and this one.
			if (FreezeColumnTitles)
			{
				Variable freezeVariable = (Variable)Variables.SetDefaultDescription(new Variable(varPart));
				freezeVariable.Type = eDBType.Boolean;
				yield return new FormVariable(freezeVariable, "FreezeColumnTitles");
			}
		}
	}
}

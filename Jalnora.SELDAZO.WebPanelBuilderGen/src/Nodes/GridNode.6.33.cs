/*
 * Builds the list of form variables a grid needs, on top of those its base grid node supplies. The
 * class attributes declare the grid's internal controls, variables and events, each with a name
 * template in which {InternalName} is replaced by the node's name. The iterator first passes on
 * every base variable and then adds four independent optional groups: order-by, totals, column
 * filters and export. Each group depends on its own check, so any combination can appear, adding
 * from zero to nine variables.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects.Procedural;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.AttributesHelpers;
using Jalnora.SELDAZO.Packages.Editor.UI.Helpers.Auxiliar;
using Jalnora.SELDAZO.Packages.Editor.UI.Helpers;
using Jalnora.SELDAZO.Packages.Editor.UI.Controls;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using System.Windows.Forms.Design;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.ColumnSources;
using Jalnora.Common.Util;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.TypeConverters;
using Jalnora.Genexus.Common.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.AttributesHelpers.AttributeUtils;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.Architecture.Common.Navigation;
using SELDAZO.Packages.Editors.UI.Controls;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.ObjectDesigner.KBNotifications;
using Jalnora.SELDAZO.WebPanelBuilder.Enums;
using Jalnora.GXplorer.Common.Connection;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common.ColumnPatternHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef, such as "GridOrders" or "ErrorMesasge", is the same
	// logical name given to a FormVariable in _VariablesInFormDefinition. The template then gives
	// its generated name, for example "GridOrders_{InternalName}".
	[ControlDef("ColumnFilterSections", ControlType_Enum.Section, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Internal, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Internal, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Internal, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Section, ControlVisibilityType_Enum.Internal, "OrderByUC_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Run, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Section, ControlVisibilityType_Enum.Internal, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Section, ControlVisibilityType_Enum.Internal, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Section, ControlVisibilityType_Enum.Internal, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		#region IVariablesGenerator Members

		// Runs lazily as an iterator, so the checks run only when a caller enumerates the result.
		// Each yielded FormVariable wraps a new Variable created in varPart and gives it one of
		// the logical names declared on the class.
		protected override IEnumerable<FormVariable> _VariablesInFormDefinition(VariablesPart varPart)
		{
			// Base variables come first, so the grid-specific ones always follow them in the
			// sequence.
			foreach (FormVariable fVar in base._VariablesInFormDefinition(varPart))
			{
				yield return fVar;
			}

			// The order-by group adds three variables: the selected index, the orders collection
			// and a single order item.
			if (ShouldGenerateOrderByUserControl())
			{
				Jalnora.Genexus.Common.Variable orderVariable = new Jalnora.Genexus.Common.Variable(varPart);
				// The selected order is a plain integer, unlike the other variables, whose types
				// come from named model types.
				orderVariable.Type = eDBType.INT;
				yield return new FormVariable(orderVariable, "SelectedOrderBy");

				// Reassigning the local only points it at a new Variable; the one already yielded
				// stays a separate object.
				orderVariable = new Jalnora.Genexus.Common.Variable(varPart);
				// ParseInto reads the type by name from FormDesignerPart.Model and applies it to
				// the variable.
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders", orderVariable);
				yield return new FormVariable(orderVariable, "GridOrders");

				orderVariable = new Jalnora.Genexus.Common.Variable(varPart);
				// The dotted name is resolved against the same model, giving the "GridOrder"
				// variable a type that differs from the collection's.
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", orderVariable);
				yield return new FormVariable(orderVariable, "GridOrder");
			}

			// For example, with order-by and aggregations enabled but no column filters or export,
			// the sequence is the base variables followed by five more.
			if (GridContainsAggregations())
			{
				Jalnora.Genexus.Common.Variable totalsVariable = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals", totalsVariable);
				yield return new FormVariable(totalsVariable, "GridTotals");

				totalsVariable = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals.Column", totalsVariable);
				yield return new FormVariable(totalsVariable, "GridTotal");
			}

			// Adds a columns collection and a single-column variable, both typed from
			// "SELDAZOGridColumnInfo".
			if (GridContainsColumnFilters())
			{
				Jalnora.Genexus.Common.Variable columnsVariable = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridColumnInfo", columnsVariable);
				yield return new FormVariable(columnsVariable, "GridColumns");

				columnsVariable = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridColumnInfo.Column", columnsVariable);
				yield return new FormVariable(columnsVariable, "GridColumn");
			}

			// The export group is nested under a second condition, so an enabled export can still
			// add nothing.
			if (ShouldGenerateExport())
			{
				// The file name and error variables are added only when the spreadsheet is not
				// included in the HTTP response.
				if (!ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
				{
					Jalnora.Genexus.Common.Variable exportVariable = new Jalnora.Genexus.Common.Variable(varPart);
					// The type comes from the "Url" domain in the "GeneXus" module instead of a
					// raw database type.
					exportVariable.DomainBasedOn = Jalnora.Genexus.Common.Objects.Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
					yield return new FormVariable(exportVariable, "ExcelFileName");

					exportVariable = new Jalnora.Genexus.Common.Variable(varPart);
					exportVariable.Type = eDBType.CHARACTER;
					// The error message variable is a 512-character string.
					exportVariable.Length = 512;
					yield return new FormVariable(exportVariable, "ErrorMesasge");
				}
			}
		}
		#endregion
	}
}

/*
 * Builds the form variables that a grid node contributes to a generated web panel: first those
 * from GetBaseVariables, then extra ones for each grid feature that is switched on (order-by
 * control, aggregations, column filters, file export). Each extra variable is a new Variable bound
 * to the given VariablesPart and typed either directly or by parsing a type name against the
 * designer part's model. Each one is then tagged with a key. Every key yielded below also appears
 * in a VariableDef attribute on the class.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DesignerNodes;
using Jalnora.SELDAZO.Common.GenerationHandlers;
using Jalnora.SELDAZO.Common.ReferenceFinder;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name patterns on these attributes embed {InternalName}, so each grid node gets its own
	// names; a grid named Orders would give GridTotals_Orders and OrderByUC_Orders.
	[ControlDef("GridFiltersUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AppendInfoMethod, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AppendInfoMethod, "GridTotalsUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.AppendInfoVariable, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.AppendInfoVariable, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.AppendInfoVariable, "GridColumn_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AppendInfoMethod, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AppendInfoMethod, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AppendInfoMethod, "OrderByUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AppendInfoMethod, "Export_{InternalName}", false)]

    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.AppendInfoVariable, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.AppendInfoVariable, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.AppendInfoVariable, "GridOrders_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.AppendInfoVariable, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.AppendInfoVariable, "GridColumns_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.AppendInfoVariable, "ExcelFileName_{InternalName}", true)]

	[MethodDef("ExportEvent", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.AppendAddOnceTable, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.AppendAddOnceTable, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.AppendAddOnceTable, "OrderByUC_{InternalName}.OrderByChanged", true)]

	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AppendAddOnceTable, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Extern, "'U_OnLineActivate({InternalName})'", true)]

	[MethodDef("OnLineActivateEvent", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.AppendAddOnceTable, "{InternalName}.OnLineActivate", true)]

	[MethodDef("SwitchToGridView", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.ExternOptional, "'ToggleContentView_{InternalName}'", true)]

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
        // This is an iterator, so nothing is built until a caller enumerates it. The feature
        // checks below run again on every enumeration, and their results reflect the node's
        // settings at that moment.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
			// Base variables always come first, before any feature-specific ones, whatever
			// features are enabled.
			foreach (FormVariable formVariable in this.GetBaseVariables(varPart))
			{
				yield return formVariable;
			}
			// One local is reused, but every yield gets a freshly constructed Variable, so no two
			// yielded FormVariables share a variable object.
			Variable variable;
			// The order-by control needs three variables: an integer for the chosen order, an
			// order collection and a single order item.
			if (this.ShouldGenerateOrderByUserControl())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "SelectedOrderBy");
				variable = new Variable(varPart);
				// ParseInto resolves the type name in the model and assigns the resulting type to
				// the variable.
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", variable);
				yield return new FormVariable(variable, "GridOrders");
				variable = new Variable(varPart);
				// The dotted form names the item type inside the collection, so GridOrder can hold
				// one element of GridOrders.
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", variable);
				yield return new FormVariable(variable, "GridOrder");
			}
			// Totals need both the totals collection and one column element from it.
			if (this.GridContainsAggregations())
			{
				variable = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals", variable);
				yield return new FormVariable(variable, "GridTotals");
				variable = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals.Column", variable);
				yield return new FormVariable(variable, "GridTotal");
			}
			// Column filters use the same collection-plus-item pair, built on the column info
			// type.
			if (this.GridContainsColumnFilters())
			{
				variable = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo", variable);
				yield return new FormVariable(variable, "GridColumns");
				variable = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo.Column", variable);
				yield return new FormVariable(variable, "GridColumn");
			}
			// The file-name and error variables are produced only when export is on and the
			// spreadsheet is not sent in the HTTP response. If IncludeInHttpResponse is true,
			// neither variable is produced.
			if (this.ShouldGenerateExport() && !this.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
			{
				variable = new Variable(varPart);
				// The file name is typed through the GeneXus Url domain, looked up by its
				// qualified name, not through a base type.
				variable.DomainBasedOn = Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "ExcelFileName");
				variable = new Variable(varPart);
				variable.Type = eDBType.VARCHAR;
				// The error text is a plain VARCHAR capped at 512 characters.
				variable.Length = 512;
				yield return new FormVariable(variable, "ErrorMesasge");
			}
		}
	}
}

/*
 * GridNode is a designer node that declares, through its attributes, the variables, controls and
 * events a grid needs, each named from a template that includes InternalName. GetVariables first
 * passes on every variable from the base grid node and then adds four optional groups: order-by,
 * totals, column filters and export. Each group is added only when its own check on the node
 * passes. Generators exposes the export generator, so object generation runs alongside variable
 * generation.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef is the key that GetVariables passes to FormVariable.
	// For example, the key "GridTotals" pairs with the declared name GridTotals_{InternalName},
	// and "ErrorMesasge" pairs with ExcelErr_{InternalName}. Changing a key on one side without
	// the other breaks that pairing.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("ExportControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Variables Generation
		// The method is an iterator, so each condition is checked only when a caller enumerates
		// the result. The variables come out in a fixed order: base variables, then order-by,
		// totals, column filters and export.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Base variables go first, so the variables added below extend the inherited set and
			// do not replace it.
			foreach (var formVariable in base.GetVariables(varPart))
			{
				yield return formVariable;
			}
			// Three variables support the order-by control: a string holding the selected
			// ordering, a SELDAZOGridOrders variable, and a variable typed by the dotted name
			// SELDAZOGridOrders.SELDAZOGridOrdersItem.
			if (ShouldGenerateOrderByUserControl())
			{
				// Only the type is set to VARCHAR here, with no explicit length.
				var mem = new Jalnora.Genexus.Common.Variable(varPart)
				{
					Type = eDBType.VARCHAR,
				};
				yield return new FormVariable(mem, "SelectedOrderBy");

				var mem2 = new Jalnora.Genexus.Common.Variable(varPart);
				// ParseInto resolves the type name against the model of the form designer part and
				// writes the resulting type into mem2.
				DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders", mem2);
				yield return new FormVariable(mem2, "GridOrders");

				var mem1 = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", mem1);
				yield return new FormVariable(mem1, "GridOrder");
			}
            // The totals pair follows the same shape as the order-by group: a SELDAZOGridTotals
            // variable and one typed by the dotted name SELDAZOGridTotals.Column.
            if (GridContainsAggregations())
            {
                var mem = new Jalnora.Genexus.Common.Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridTotals", mem);
                yield return new FormVariable(mem, "GridTotals");

                var mem1 = new Jalnora.Genexus.Common.Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridTotals.Column", mem1);
                yield return new FormVariable(mem1, "GridTotal");
            }
            // Column filter info follows the same collection and item pattern as the totals, keyed
            // on the SELDAZOGridColumnInfo type.
            if (GridContainsColumnFilters())
            {
                var mem = new Jalnora.Genexus.Common.Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridColumnInfo", mem);
                yield return new FormVariable(mem, "GridColumns");

                var mem1 = new Jalnora.Genexus.Common.Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridColumnInfo.Column", mem1);
                yield return new FormVariable(mem1, "GridColumn");
            }
            // Export variables are added only when export is enabled and the spreadsheet is not
            // included in the HTTP response. In that case the code needs a place for the file name
            // and one for an error text.
            if (ShouldGenerateExport() && !this.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
            {
                var urlVariable = new Jalnora.Genexus.Common.Variable(varPart);
                // The file name variable is based on the Url domain, looked up by the qualified
                // name GeneXus.Url, rather than on a raw type.
                urlVariable.DomainBasedOn = Jalnora.Genexus.Common.Objects.Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(urlVariable, "ExcelFileName");

                // The error text variable is a fixed-length CHARACTER with a length of 512.
                var mem = new Jalnora.Genexus.Common.Variable(varPart)
                {
                    Type = eDBType.CHARACTER,
                    Length = 512
                };

                // The key must keep the exact spelling used in the VariableDef attribute,
                // "ErrorMesasge", or the pairing with ExcelErr_{InternalName} is lost.
                yield return new FormVariable(mem, "ErrorMesasge");
            }
        }
        #endregion

		#region Methods Generation
		// This getter yields ExportGenerator every time it is enumerated. Unlike the export
		// variables, it does not check ShouldGenerateExport first.
		public IEnumerable<IObjectGenerator> Generators
		{
			get
			{
				yield return this.ExportGenerator;
			}
		}
	}
	#endregion
}

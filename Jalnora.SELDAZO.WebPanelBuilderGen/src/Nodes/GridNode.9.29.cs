/*
 * Declares the designer grid node and supplies the form variables it needs. The class attributes
 * register named controls, variables, events and subroutines, each with a name template containing
 * {InternalName}. GetVariables yields the base grid's variables first, then independent groups for
 * sort options, totals, column filters and export, each added only when its check passes. The
 * GetGenerators method hands the export generator to the object-generation step.
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;

using StaticResources = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef key here, such as "SelectedOrderBy" or the misspelled "ErrorMesasge", is
    // the same string GetVariables passes as the FormVariable name, so renaming one side without
    // the other leaves that pair unmatched.
    [ControlDef("GridFiltersUC", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UniqueVisible, "GridFiltersUC_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.UniqueVisible, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.UniqueVisible, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.UniqueVisible, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.UniqueVisible, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.UniqueVisible, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.UniqueVisible, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UniqueVisible, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.UniqueVisibleReferencedAsEvent, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.UniqueVisible, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.UniqueVisible, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UniqueVisible, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UniqueVisible, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UniqueVisible, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UniqueVisible, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.UniqueVisible, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.UniqueVisible, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UniqueVisible, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ReferencedAsSubroutine, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UniqueVisible, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.UniqueVisible, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UniqueVisible, "{InternalName}.OnLineActivate", true)]
    
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(StaticResources), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Yields ExportGenerator unconditionally, even when ShouldGenerateExport would be false
        // for this node.
        IEnumerable<IObjectGenerator> IGenerateObject.GetGenerators()
        {
            yield return ExportGenerator;
        }

        // An iterator, so nothing is built until enumeration, and each condition is checked only
        // when enumeration reaches its group. Variables come out in a fixed order: base, sort,
        // totals, column filters, export.
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Base variables are passed through unchanged before any grid-specific ones.
            foreach (FormVariable baseVariable in base.GetVariables(varPart))
            {
                yield return baseVariable;
            }

            // Adds the three sort variables together, so GridOrder is never produced without its
            // GridOrders collection.
            if (ShouldGenerateOrderByUserControl())
            {
                Variable selectedOrderByVariable = new Variable(varPart);
                // A plain integer holds the selected sort option rather than an item of the
                // collection.
                selectedOrderByVariable.Type = eDBType.INT;
                yield return new FormVariable(selectedOrderByVariable, "SelectedOrderBy");

                Variable gridOrdersVariable = new Variable(varPart);
                // The type is resolved by its name in the model; ParseInto sets it on the new
                // variable.
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders", gridOrdersVariable);
                yield return new FormVariable(gridOrdersVariable, "GridOrders");

                Variable gridOrderVariable = new Variable(varPart);
                // The item type is the nested "SELDAZOGridOrdersItem" of the collection declared
                // above, so this variable can hold one entry of GridOrders while the sort options
                // are built.
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", gridOrderVariable);
                yield return new FormVariable(gridOrderVariable, "GridOrder");
            }

            // Adds a collection variable and one for its nested "Column" item, in the same way as
            // the sort group.
            if (GridContainsAggregations())
            {
                Variable gridTotalsVariable = new Variable(varPart);
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals", gridTotalsVariable);
                yield return new FormVariable(gridTotalsVariable, "GridTotals");

                Variable gridTotalVariable = new Variable(varPart);
                // The nested "Column" type lets GridTotal hold a single entry of GridTotals.
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridTotals.Column", gridTotalVariable);
                yield return new FormVariable(gridTotalVariable, "GridTotal");
            }

            // Adds a collection-and-item pair for column information, parallel to the totals pair.
            if (GridContainsColumnFilters())
            {
                Variable gridColumnsVariable = new Variable(varPart);
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridColumnInfo", gridColumnsVariable);
                yield return new FormVariable(gridColumnsVariable, "GridColumns");

                Variable gridColumnVariable = new Variable(varPart);
                DataType.ParseInto(FormDesignerPart.Model, "SELDAZOGridColumnInfo.Column", gridColumnVariable);
                yield return new FormVariable(gridColumnVariable, "GridColumn");
            }

            // Export variables need both checks: export must be enabled, and the spreadsheet must
            // not go back in the HTTP response.
            if (ShouldGenerateExport())
            {
                // When the spreadsheet is included in the response, the file-name and error
                // variables are skipped.
                if (!ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
                {
                    Variable excelFileNameVariable = new Variable(varPart);
                    // Basing the variable on the GeneXus Url domain types the file name as a URL
                    // rather than a plain string.
                    excelFileNameVariable.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
                    yield return new FormVariable(excelFileNameVariable, "ExcelFileName");

                    Variable exportErrorVariable = new Variable(varPart);
                    exportErrorVariable.Type = eDBType.VARCHAR;
                    // An error text longer than 512 characters does not fit this variable's
                    // declared length.
                    exportErrorVariable.Length = 512;
                    yield return new FormVariable(exportErrorVariable, "ErrorMesasge");
                }
            }
        }
    }
}

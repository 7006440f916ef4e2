/*
 * Builds the extra form variables a grid node needs and lists the node's column nodes.
 * GetFormVariables first passes through the base class's variables. It then adds groups of
 * variables, each gated by one feature check: order-by control, aggregations, column filters and
 * export. Every variable is created in the given VariablesPart and labelled with a name that
 * matches one of the class's VariableDef attributes, whose WCBGenName pattern adds the node's
 * InternalName. GetAllColumns flattens the column child nodes together with each one's
 * AllGridColumns into one sequence.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Core.Events;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Framework.IO;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.UI;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Framework.Storage;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.General.CodeParserHelper;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands.Menu;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.Architecture.UI.Framework;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Common.Helpers.IO;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Model;
using Jalnora.Genexus.Common.Progress;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Represents a Grid node
    /// </summary>
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridOrder", VariableVisibilityType.Local, WCBGenName = "GridOrder_{InternalName}", IsMultivalue = true)]
    [VariableDef("GridTotals", VariableVisibilityType.Local, WCBGenName = "GridTotals_{InternalName}", IsMultivalue = true)]
    [VariableDef("GridTotal", VariableVisibilityType.Local, WCBGenName = "GridTotal_{InternalName}", IsMultivalue = true)]
    [VariableDef("GridOrders", VariableVisibilityType.Local, WCBGenName = "GridOrders_{InternalName}", IsMultivalue = true)]
    [VariableDef("GridColumns", VariableVisibilityType.Local, WCBGenName = "GridColumns_{InternalName}", IsMultivalue = true)]
    [VariableDef("GridColumn", VariableVisibilityType.Local, WCBGenName = "GridColumn_{InternalName}", IsMultivalue = true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType.Local, WCBGenName = "SelectedOrderBy_{InternalName}", IsMultivalue = true)]
    [VariableDef("ExcelFileName", VariableVisibilityType.Local, WCBGenName = "ExcelFileName_{InternalName}", IsMultivalue = true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType.Local, WCBGenName = "ExcelErr_{InternalName}", IsMultivalue = true)]
    [ControlDef("GridTotalsUC", ControlType.UserControl, ControlVisibilityType.Local, WCBGenName = "GridTotalsUC_{InternalName}")]
    [ControlDef("GridFiltersUC", ControlType.UserControl, ControlVisibilityType.Local, WCBGenName = "GridFiltersUC_{InternalName}")]
    [ControlDef("OrderByUC", ControlType.UserControl, ControlVisibilityType.Local, WCBGenName = "OrderByUC_{InternalName}")]
    [ControlDef("ExportControl", ControlType.UserControl, ControlVisibilityType.Local, WCBGenName = "Export_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType.UserControl, ControlVisibilityType.Local, WCBGenName = "ColumnFilterSections_{InternalName}")]
    [ControlDef("SelectColumns", ControlType.UserControl, ControlVisibilityType.Local, WCBGenName = "SELDAZOSelectColumns{InternalName}")]
    [MethodDef("HideShowColumns", MethodType.Method, MethodVisibilityType.Local, WCBGenName = "'E_HideShowColumns({InternalName})'")]
    [MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.Local, WCBGenName = "'E_SelectColumns({InternalName})'")]
    [MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.Local, WCBGenName = "'Export_{InternalName}'")]
    [MethodDef("SwitchToGridView", MethodType.Event, MethodVisibilityType.Private, WCBGenName = "'ToggleContentView_{InternalName}'")]
    [MethodDef("OnLineActivateSubroutine", MethodType.Method, MethodVisibilityType.Protected, WCBGenName = "'U_OnLineActivate({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.Local, WCBGenName = "{InternalName}.OnLineActivate")]
    [MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.Local, WCBGenName = "OrderByUC_{InternalName}.OrderByChanged")]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGenerateObject, IGrid
    {
        #region Variables
        // This is an iterator, so nothing runs until the caller enumerates it, and each
        // enumeration creates new Variable objects. Output order is fixed: base variables, then
        // order-by, totals, column-info and export variables. A group whose check is false adds
        // nothing, so with every check false the result is just the base variables.
        public override IEnumerable<FormVariable> GetFormVariables(VariablesPart varPart)
        {
            //Call base variables
            foreach (FormVariable var in base.GetFormVariables(varPart))
                yield return var;

            // The order-by group yields three variables. The first is a VARCHAR for the selected
            // order. The second is a SELDAZOGridOrders variable. The third is typed as that type's
            // item.
            if (this.ShouldGenerateOrderByUserControl())
            {
                Variable selectedOrderByVariable = new Variable(varPart);
                selectedOrderByVariable.Type = eDBType.VARCHAR;

                yield return new FormVariable(selectedOrderByVariable, "SelectedOrderBy");

                Variable gridOrdersVariable = new Variable(varPart);
                // The type is given as a name string and applied through DataType.ParseInto
                // against the designer part's model, not set directly like the VARCHAR above.
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders", gridOrdersVariable);

                yield return new FormVariable(gridOrdersVariable, "GridOrders");

                Variable gridOrderVariable = new Variable(varPart);
                // The dotted name points at the item member of the collection type used for
                // GridOrders. This item variable goes with the collection variable yielded just
                // before it.
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", gridOrderVariable);

                yield return new FormVariable(gridOrderVariable, "GridOrder");
            }

            // The totals pair uses the same collection-and-item pattern as the order-by group:
            // SELDAZOGridTotals and its Column member. It is produced only when
            // GridContainsAggregations returns true.
            if (this.GridContainsAggregations())
            {
                Variable gridTotalsVariable = new Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridTotals", gridTotalsVariable);

                yield return new FormVariable(gridTotalsVariable, "GridTotals");

                Variable gridTotalVariable = new Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridTotals.Column", gridTotalVariable);

                yield return new FormVariable(gridTotalVariable, "GridTotal");
            }

            // The column-info pair follows the same pattern with SELDAZOGridColumnInfo and its
            // Column member. It appears only when the grid has column filters.
            if (this.GridContainsColumnFilters())
            {
                Variable gridColumnsVariable = new Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridColumnInfo", gridColumnsVariable);

                yield return new FormVariable(gridColumnsVariable, "GridColumns");

                Variable gridColumnVariable = new Variable(varPart);
                DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridColumnInfo.Column", gridColumnVariable);

                yield return new FormVariable(gridColumnVariable, "GridColumn");
            }

            // Export variables need two conditions: ShouldGenerateExport must be true and the
            // spreadsheet must not be included in the HTTP response. If export is on but
            // IncludeInHttpResponse is true, this block yields nothing.
            if (this.ShouldGenerateExport())
            {
                if ((!this.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse))
                {
                    Variable excelFileNameVariable = new Variable(varPart);
                    // The file-name variable takes its type from the Url domain, looked up by
                    // qualified name in the model, instead of from a plain database type.
                    excelFileNameVariable.DomainBasedOn = Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));

                    yield return new FormVariable(excelFileNameVariable, "ExcelFileName");

                    Variable errorMesasgeVariable = new Variable(varPart);
                    // This variable's type is set by casting a numeric value to eDBType, with a
                    // fixed length of 512.
                    errorMesasgeVariable.Type = (eDBType)13;
                    errorMesasgeVariable.Length = 512;

                    yield return new FormVariable(errorMesasgeVariable, "ErrorMesasge");
                }
            }
        }
        #endregion
        #region Columns

        // Children are flattened depth-first, with each parent before its nested columns. For
        // example, children A (holding A1 and A2) and B produce A, A1, A2, B. Duplicates are not
        // filtered, and how deep AllGridColumns reaches depends on each column node. The method is
        // also an iterator, so it reads ColumnChildNodes only while being enumerated.
        public IEnumerable<ICustomizableColumn> GetAllColumns()
        {
            foreach (BaseGridColumnNode child in ColumnChildNodes)
            {
                // Null entries are skipped. Without this check, reading AllGridColumns on a null
                // child would throw.
                if (child != null)
                {
                    yield return child;
                    foreach (BaseGridColumnNode gridChild in child.AllGridColumns)
                    {
                        yield return gridChild;
                    }
                }
            }

        }
        #endregion
    }
}

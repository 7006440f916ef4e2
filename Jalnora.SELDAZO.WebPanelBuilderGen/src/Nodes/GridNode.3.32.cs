/*
 * Generates script text for a grid in a web panel designer. When the grid starts,
 * AppendGridStartEventCode runs the base code and then adds code that fills the collections the
 * OrderByUC and GridFiltersUC controls read, each step guarded by its own check.
 * GenerateExportEvent builds the export action: it calls the generated export object with the
 * arguments from GetExportParameters, which extends GetReportBaseParameters. All text goes into
 * StringBuilder instances and is returned or appended line by line, so the order of the AppendLine
 * calls is the order of the generated statements.
 */
using System;
using System.Linq;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Text;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.CodeInfo;
using Jalnora.Udm.Framework.Relations;
using SELDAZOUtils = Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.CodeParse;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.UDP;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using AA = Jalnora.SELDAZO.Common.Resources.Strings;
using CT = Jalnora.Common.Collections;
using System.Text;
using LanviRa.Resources;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Locations;
using Jalnora.Common.InstanceLocator;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Intrinsic;
using Jalnora.Common.Framework.Operation;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Icons;
using Jalnora.SELDAZO.Packages.Editors.UI.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Code.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each variable, control and method declared here has a name template containing
    // {InternalName}, so two grids on one panel get separate generated names.
    [VariableDef("GridTotal", VariableVisibilityType.Hidden, "GridTotal_{InternalName}", true)]
    [NodeDefinition("Grid",
                   false,
                   "LanviRa.Resources.Icons, Grid",
                   typeof(Icons),
                   InternalNameVisible = true,
                   InternalNameDescription = "Name",
                   ManagesChildrenSet = true,
                   CaptionProperties = "InternalName")]
    [VariableDef("GridTotals", VariableVisibilityType.Hidden, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType.Hidden, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType.TextBlock, ControlVisibilityType.Hidden, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType.Hidden, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType.Hidden, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Hidden, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType.Hidden, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Hidden, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType.Hidden, "ExcelFileName_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType.TextBlock, ControlVisibilityType.Hidden, "Export_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType.Event, MethodVisibilityType.Hidden, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType.Event, MethodVisibilityType.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType.Action, MethodVisibilityType.Hidden, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType.Action, MethodVisibilityType.Hidden, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType.Action, MethodVisibilityType.Hidden, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType.TextBlock, ControlVisibilityType.Hidden, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType.TextBlock, ControlVisibilityType.Hidden, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType.TextBlock, ControlVisibilityType.Hidden, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType.Action, MethodVisibilityType.Hidden, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType.Action, MethodVisibilityType.Protected, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType.TextBlock, ControlVisibilityType.Hidden, "SELDAZOSelectColumns{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        internal bool ShouldGenerateOrderByUserControl()
        {
            // Settings are read before the orders check, so the cast of GetFormPart to
            // FormDesignerPart happens even for grids without orders.
            WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)this.GetFormPart()).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode orders = GetChildByType<OrdersNode>();

            // Without an OrdersNode child there is nothing to sort by, so no order-by control is
            // generated.
            if (orders != null)
            {
                // The grid must sit under a WebFormNode and the panel must have
                // WebPanelDesignerSettings; if either is missing the answer is false.
                if (this.GetAncestorWebFormNode() is WebFormNode webFormNode)
                {
                    if (webPanelSettings == null)
                        return false;
                }
                else
                    return false;

                // The inner predicate does not use the option itself, so this is true when the
                // options list has at least one entry and at least one grid variable or attribute
                // has ShouldAppearInSelectColumns set.
                return orders.GecyviLorptions().Any(or => GridVariables.Any(v => v.ShouldAppearInSelectColumns) || GridAttributes.Any(a => a.ShouldAppearInSelectColumns));
            }
            return false;
        }

        /// <summary>
        /// Generates then code specific to OrderByUC and GridFilterUC
        /// </summary>
        /// <param name="sb"></param>
        internal override void AppendGridStartEventCode(System.Text.StringBuilder sb)
        {
            // The base start code is emitted first, and the two control initializations follow it
            // in this order.
            base.AppendGridStartEventCode(sb);

            AppendOrderByUCInitializationCode(sb);
            AppendGridFiltersUCInitializationCode(sb);
        }

        /// <summary>
        /// Generates the code that is used for initializing the properties that are passed
        /// to the GridFilterUC control.
        /// </summary>
        /// <param name="sb"></param>
        private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
        {
            // Nothing is emitted unless GridContainsColumnFilters is true.
            if (GridContainsColumnFilters())
            {
                FiltersNode filtersNode = GetChildByType<FiltersNode>();
                sb.AppendLine($"{GetObjectControlName("GridFiltersUC")}.GridControlName = {GetObjectControlName("Grid")}.InternalName");
                // The columns collection is reset before it is filled, so repeated start events do
                // not keep adding to an old list.
                sb.AppendLine($"&{this.GetGridColumnsVariableName()} = new()");
                int colIndex = 0;
                // Only GridColumnNode children are counted, and each one adds one entry even when
                // it has no active filter.
                var columns = GetChildByType<GridColumnsNode>().Where(c => c is GridColumnNode);
                foreach (IGridItem column in columns)
                {
                    sb.AppendLine($"&{this.GetGridColumnVariableName()} = new()");
                    sb.AppendLine($"&{GetGridColumnVariableName()}.ColumnFilterSectionInternalName = {column.GetGeneratedColumnFilterSection()}.InternalName");
                    // The pre-increment makes the index 1-based: the first column gets 1, the
                    // third gets 3.
                    sb.AppendLine($"&{this.GetGridColumnVariableName()}.GridColumnIndex = {++colIndex}");
                    // The boolean result of ShouldRenderColumnFilter is written straight into the
                    // generated assignment.
                    sb.AppendLine($"&{GetGridColumnVariableName()}.ContainsActiveFilter = {filtersNode.ShouldRenderColumnFilter(column)}");
                    sb.AppendLine($"&{this.GetGridColumnsVariableName()}.Add(&{this.GetGridColumnVariableName()})");
                }
            }
        }

        /// <summary>
        /// Generates the code that is used for initializing the properties that are passed
        /// to the OrderByUC control.
        /// </summary>
        /// <param name="sb"></param>
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            // The guard is the same check that ShouldGenerateOrderByUserControl exposes to other
            // callers, so the control and its data are generated together.
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine($"{GetObjectControlName("OrderByUC")}.GridControlName = {GetObjectControlName("Grid")}.InternalName");
                sb.AppendLine($"&{GridOrdersVariableName} = new()");
                // This counter only advances for columns that have at least one order option, so
                // GridColumnIndex numbers sortable columns, not all columns.
                int auxIndex = 0;

                // Both attribute and variable columns pass this filter; other BaseGridItemNode
                // kinds keep both indexes at -1 and are skipped below.
                var columns = GetChildByType<GridColumnsNode>().Where(n => n is BaseGridItemNode);
                foreach (var column in columns)
                {
                    // A value of -1 means the column has no order option of that kind. FindIndex
                    // returns the position within GecyviLorptions, so the generated values are
                    // indexes into that list, not column positions.
                    int defaultSortIndex = -1;
                    int descSortIndex = -1;
                    // The default index is the first option naming this attribute in any
                    // direction, and the descending index is the first one that is also
                    // Descending. With options [A, B, A descending], column A gets 0 and 2.
                    if (column is AttributeNode att)
                    {
                        defaultSortIndex = GetChildByType<OrdersNode>()
                                         .GecyviLorptions()
                                         .FindIndex(or => (att.Name.Equals(or.GetOrderAttribute())));
                        descSortIndex = GetChildByType<OrdersNode>()
                                         .GecyviLorptions()
                                         .FindIndex(or => (att.Name.Equals(or.GetOrderAttribute()) && or.TabSortGroup.Equals(TabSortGroupProperty.Descending)));
                    }
                    else if(column is VariableNode var)
                    {
                        defaultSortIndex = GetChildByType<OrdersNode>()
                                         .GecyviLorptions()
                                         .FindIndex(or => (var.Name.Equals(or.GetOrderVariable())));
                        descSortIndex = GetChildByType<OrdersNode>()
                                         .GecyviLorptions()
                                         .FindIndex(or => (var.Name.Equals(or.GetOrderVariable()) && or.TabSortGroup.Equals(TabSortGroupProperty.Descending)));
                    }

                    // A column with no matching option emits nothing and does not consume a
                    // GridColumnIndex.
                    if (defaultSortIndex == -1 && descSortIndex == -1)
                        continue;
                    auxIndex++;
                    sb.AppendLine($"&{GridOrderVariableName} = new()");
                    sb.AppendLine($"&{GridOrderVariableName}.AscendingOrder = {defaultSortIndex}");
                    sb.AppendLine($"&{GridOrderVariableName}.DescendingOrder = {descSortIndex}");
                    // Example: if the first and third columns are sortable and the second is not,
                    // they get GridColumnIndex 1 and 2.
                    sb.AppendLine($"&{GridOrderVariableName}.GridColumnIndex = {auxIndex}");
                    sb.AppendLine($"&{GridOrdersVariableName}.Add(&{GridOrderVariableName})");
                }
            }
        }


        #region Export de Grilla

        // Binds this generator to the ExportEvent method declared on the class.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            // Returns null when ShouldGenerateExport is false, so no event body is produced.
            if (ShouldGenerateExport())
            {
                StringBuilder sb = new StringBuilder();
                string exportProcName = GeneratedExportObjectName;

                bool hasExportCondition = false;
                // When the export action has a condition, the whole call is wrapped in If ...
                // EndIf; the flag records that the closing EndIf is still owed.
                if (ExportGenerator.Action.HasCondition)
                {
                    sb.AppendLine("If " + ExportGenerator.Action.Condition);
                    hasExportCondition = true;
                }
                // The procedure name comes from GeneratedExportObjectName and the argument list
                // from GetExportParameters.
                sb.AppendLine(exportProcName + ".Call(" + GetExportParameters() + ")");
                // For an Excel export the generated code links to the returned file name when it
                // is not empty, and otherwise shows the returned error message.
                if (ExportGenerator.Attributes.Exists(a => a is ExportToExcelAttribute))
                {
                    sb.AppendLine("If &" + ExcelFileNameVariableName + " <> ''");
                    sb.AppendLine("Link(&" + ExcelFileNameVariableName + ")");
                    sb.AppendLine("Else");
                    sb.AppendLine("msg(&" + ErrorVariableName + ")");
                    sb.AppendLine("EndIf");
                }
                // Closes the condition opened above; the Excel block ends before it, so it stays
                // inside the condition.
                if (hasExportCondition)
                    sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        // Builds the comma-separated argument list used in the export call.
        public string GetExportParameters()
        {
            BaseCollection<string> reportBaseParameters = GetReportBaseParameters();
            // The file name and error variables are appended after the base arguments, matching
            // the two by-reference values read back in GenerateExportEvent.
            if (ExportGenerator.Attributes.Exists(a => a is ExportToExcelAttribute))
            {
                reportBaseParameters.Add("&" + ExcelFileNameVariableName);
                reportBaseParameters.Add("&" + ErrorVariableName);
            }
            // With no arguments the empty string yields a call with empty parentheses.
            if (reportBaseParameters.Count > 0)
            {
                return string.Join(", ", reportBaseParameters);
            }
            else
            {
                return string.Empty;
            }
        }
       
        // Collects the filter and ordering arguments. Their order is filter arguments, then the
        // generic filter variable, then the order-by variable.
        public BaseCollection<string> GetReportBaseParameters()
        {
            BaseCollection<string> reportParameters = new BaseCollection<string>();
            // Filter arguments and the generic filter variable are only added when the grid has a
            // FiltersNode.
            if (this.FiltersNode != null )
            {
                FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, reportParameters, false);
                if(FiltersNode.ShouldIncludeGenericFilter())
                {
                    reportParameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
                }
            }
            if (HasOrderSelection)
            {
                // Unlike the other entries, no "&" is prepended here; OrderByVariableName is added
                // as is.
                reportParameters.Add( OrderByVariableName);
            }
            return reportParameters;
        }
		#endregion
    }
}

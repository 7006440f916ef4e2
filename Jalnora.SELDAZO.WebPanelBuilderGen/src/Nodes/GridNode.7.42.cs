/*
 * Turns a grid node of the web panel designer into generated source text and declarations. The
 * class attributes register the node, plus the controls, variables, events and subroutines it
 * contributes. The methods append generated statements to a caller's StringBuilder: conditional
 * row and cell classes, refresh steps, a check-all header and column totals. GetVariables lazily
 * yields the form variables those statements refer to, and it gates each group on the same
 * settings the code emitters check (row selection, export, pagination, dynamic filters). The
 * remaining members decide whether export applies and expose the partitioned grids of column
 * groups as extra object generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WorkWithHelpers;
using System.Runtime.CompilerServices;
using Jalnora.Common.Collections;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control, variable and method name below is a template containing {InternalName}, so
    // each grid instance gets its own set of generated names; the member names these attributes
    // declare are the properties used throughout the class.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("GridTotalsUC", ControlType_Enum.Table, ControlVisibilityType_Enum.ActualForm, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Table, ControlVisibilityType_Enum.ActualForm, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Table, ControlVisibilityType_Enum.ActualForm, "GridFiltersUC_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Shared, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Shared, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Shared, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Shared, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Shared, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Shared, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Table, ControlVisibilityType_Enum.ActualForm, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Table, ControlVisibilityType_Enum.ActualForm, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Shared, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Shared, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.Table, ControlVisibilityType_Enum.ActualForm, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Family, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Shared, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Shared, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Emits the class assignments for one row class: first the selection column, if any, then
        // the combo, action, attribute, variable and SDT variable cells in that fixed order, each
        // through its own helper. For example, with ItemSelectedCellClass "Sel" and rowClass
        // "Odd", the joined expression is MakeThemeClassName("Sel") + !" " +
        // MakeThemeClassName("Odd"), so the generated line concatenates both classes separated by
        // a space.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            // Stays null and the selection column gets no class line when the grid has no row
            // selection.
            List<string> assigned = null;
            string assignClass;
            if (ShouldIncludeRowSelection())
            {
                assigned = new List<string>();
                assigned.Add(((FormDesignerPart)this.GetDesignerNode()).GetSettingsProperties<WebPanelDesignerSettings>().ItemSelectedCellClass);
                // An empty row class is left out, so the selection column then carries only the
                // selected-cell class with no trailing separator.
                if (!string.IsNullOrEmpty(rowClass))
                {
                    assigned.Add(rowClass);
                }
                // The separator is itself generated code, a space literal between two
                // concatenation operators, so the joined classes form one expression rather than
                // one string.
                assignClass = string.Join(" + !\" \" + ", assigned.Select(cl => MakeThemeClassName(cl)).ToArray());
                sb.AppendLine("&" + ItemSelected + ".ColumnClass = " + assignClass);
            }
            foreach (ComboNode combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
            {
                AppendConditionalClassForComboCell(combo, sb, rowClass);
            }
            foreach (ActionNode cAction in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                AppendConditionalClassForActionCell(cAction, sb, rowClass);
            }
            foreach (AttributeNode aNode in this.GridAttributes)
            {
                AppendConditionalClassForAttributeCell(aNode, sb, rowClass);
            }
            foreach (VariableNode variableNode in this.GridVariables)
            {
                AppendConditionalClassForVariableCell(variableNode, sb, rowClass);
            }
            foreach (SDTVariableNode sdtVariableNode in GridSDTVariables)
            {
                AppendConditionalClassForSDTVariableCell(sdtVariableNode, sb, rowClass);
            }
        }


        // Returns true as soon as the grid itself, or any attribute, SDT variable or variable
        // column, has a non-empty conditional row class list. Other column kinds, such as actions
        // and combos, are not inspected, so a grid whose only conditional classes sit on them
        // reports false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (HasConditionalRowClasses())
            {
                return true;
            }
            foreach (BaseDesignerNode node in cols)
            {
                if (node is AttributeNode)
                {
                    AttributeNode aNode = (AttributeNode)node;
                    if (aNode.ConditionalRowClasses != null && !aNode.ConditionalRowClasses.ConditionalClasses.IsEmpty())
                    {
                        return true;
                    }
                }
                if (node is SDTVariableNode)
                {
                    SDTVariableNode sdtVariableNode = (SDTVariableNode)node;
                    if (sdtVariableNode.ConditionalRowClasses != null && !sdtVariableNode.ConditionalRowClasses.ConditionalClasses.IsEmpty())
                    {
                        return true;
                    }
                }
                if (node is VariableNode)
                {
                    VariableNode v = (VariableNode)node;
                    if (v.ConditionalRowClasses != null && !v.ConditionalRowClasses.ConditionalClasses.IsEmpty())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // All three checks are needed: the class set, its inner collection, and at least one
        // entry; an empty list counts as no conditional classes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowClasses()
        {
            return this.ConditionalRowClasses != null &&
                this.ConditionalRowClasses.ConditionalClasses != null &&
                !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // Called while building the grid refresh code. It assigns &OrderedBy to &SelectedOrderBy
        // when the order-by control is generated, calls the HideShowColumns subroutine when
        // runtime column selection is allowed, then appends conditional class initialization and
        // the filters control setup, in that order.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine("&" + this.SelectedOrderBy + " = &" + this.OrderedBy);
            }
            if (AllowRuntimeColumnSelection)
            {
                sb.AppendLine("Do " + HideShowColumns);
            }
            AppendConditionalRowClassesInitializationCode(sb);
            AppendGridFiltersUCInitializationCode(sb);
        }

        // Writes nothing unless HasConditionalRowOrCellClasses finds at least one conditional
        // class. Otherwise it gives the selection column header the selected-cell theme class,
        // then initializes each column grouped by type (attributes, variables, SDT variables,
        // actions) rather than in the column order of the designer tree.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode colsNode = GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(colsNode))
            {
                if (ShouldIncludeRowSelection())
                {
                    sb.AppendLine("&" + this.ItemSelected + ".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)this.GetDesignerNode()).GetSettingsProperties<WebPanelDesignerSettings>().ItemSelectedCellClass);
                }

                foreach (AttributeNode aNode in colsNode.GetChildrenByType<AttributeNode>())
                {
                    AppendConditionalRowStyleInitializationCode(aNode, sb);
                }
                foreach (VariableNode vNode in colsNode.GetChildrenByType<VariableNode>())
                {
                    AppendConditionalRowStyleInitializationCode(vNode, sb);
                }
                foreach (SDTVariableNode sdtNode in colsNode.GetChildrenByType<SDTVariableNode>())
                {
                    AppendConditionalRowStyleInitializationCode(sdtNode, sb);
                }
                foreach (ActionNode aNode in colsNode.GetChildrenByType<ActionNode>())
                {
                    AppendConditionalRowStyleInitializationCode(aNode, sb);
                }
            }
        }


        
        // Makes the selection column title a raw HTML checkbox. Placeholder {0} is used twice: as
        // the variable whose Title is set, and quoted inside the checkallgrid call. Placeholder
        // {1} is string.Empty, so the generated class attribute is always empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            sb.AppendLine(string.Format("&{0}.TitleFormat = 1", this.ItemSelected));
            sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", 
                this.ItemSelected, string.Empty));
        }

        // Runs the base aggregation code first, then binds the totals control to this grid, clears
        // the totals collection and adds one entry per column with an aggregation. For example,
        // with row selection and columns A (no aggregation) then B (Sum), A takes index 2 and
        // emits nothing, and B emits an entry with ColumnIndex 3 and the sum caption.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
        {
            base.AppendGridRefreshAggregationSpecificCode(sb);
            sb.AppendLine(this.GridTotalsUC + ".GridControlName = " + this.Grid + ".InternalName");
            sb.AppendLine("&" + this.GridTotals + ".Clear()");
            // Column indexes are 1-based; when row selection is on, the selection column takes the
            // first position, so counting starts at 2.
            int ind = 1;
            if (ShouldIncludeRowSelection())
                ind = 2;
            string summAvg;
            foreach (BaseDesignerNode node in (this.GetChildByType<GridColumnsNode>()))
            {
                if (node is IGridItem)
                {
                    IGridItem gridItem = node as IGridItem;
                    // Any aggregation other than None and Sum gets the average caption.
                    if (gridItem.IncludeAggregation != IncludeAggregation_Enum.None)
                    {
                        if (gridItem.IncludeAggregation == IncludeAggregation_Enum.Sum)
                        {
                            summAvg = "K2BT_ColumnAggregation_Sum";
                        }
                        else
                        {
                            summAvg = "K2BT_ColumnAggregation_Average";
                        }
                        sb.AppendLine("&" + GridTotal + " = new()");
                        sb.AppendLine(string.Format("&{0}.ColumnIndex = {1}", this.GridTotal, ind));
                        sb.AppendLine("&" + this.GridTotal + ".Caption = \"" + summAvg + "\"");
                        // The total's value is the formatted text of the aggregation variable each
                        // column names, so that variable must already be computed when this code
                        // runs.
                        sb.AppendLine("&" + this.GridTotal + ".Value = &" + gridItem.AggregationVariableName + ".ToFormattedString()");
                        sb.AppendLine("&" + this.GridTotals + ".Add(&" + this.GridTotal + ")");
                    }
                }
                // Advances for every child of the columns node, including those that are not grid
                // items, so that indexes stay in step with the column positions.
                ind = ind + 1;
            }
        }

        #region IVariablesGenerator Members
        // An iterator, so nothing is computed until it is enumerated; each group of variables is
        // yielded only under the same condition that makes the generated code use it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // LoadAllGridRecords exists only for paginated grids that are not of the inferred
            // no-base-table kind and are not standalone inside a transaction; its default is false
            // but its initial value is true.
            if (GridType != BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered)
            {
                if (!StandAlone || !IsInsideTransaction())
                {
                    if (Pagination)
                    {
                        FormVariable loadAll = new FormVariable(LoadAllGridRecords, "Bool");
                        loadAll.Default = false;
                        loadAll.InitialValue = true;
                        yield return loadAll;
                    }
                }
            }
            // The selection column needs two variables, a row variable and a text block column
            // variable.
            if (ShouldIncludeRowSelection())
            {
                yield return new FormVariable(ItemSelected, "GridRow");
                yield return new FormVariable(ItemSelected2, "GridTextBlockColumn");
            }

            if (GridType == GridType_Enum.WithoutBaseTableForEachInfered)
            {
                yield return new FormVariable(GxExtendedSource, "String", -1);
            }

            // The export control, file name and error message variables are declared only when
            // ShouldGenerateExport allows export.
            if (ShouldGenerateExport())
            {
                yield return new FormVariable(ExportControl, "Report");
                yield return new FormVariable(ExcelFileName, "Char", 50);
                yield return new FormVariable(ErrorMesasge, "Char", 1024);
            }
            if (ShouldGenerateGridsByColumn())
                yield return new FormVariable(this.IsMultiGrid, "Boolean");

            // The totals and column-settings variables are yielded for every grid, whether or not
            // any column aggregates or runtime column selection is on.
            yield return new FormVariable(GridTotals, "GridTotalsCollection");
            yield return new FormVariable(GridTotal, "GridTotals");
            yield return new FormVariable(GridColumn, "GridSettingsColumn");
            yield return new FormVariable(GridColumns, "GridSettingsColumnUserList");
            if (GridType != BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered)
            {
                yield return new FormVariable(GridOrder, "GridOrderAscendingList");
                yield return new FormVariable(GridOrders, "GridOrderAscendingUserList");
            }

            // Assumes a child named "FilterUi" exists whenever HasDynamicFilters is true; each
            // filter contributes a variable built from its attribute node.
            if (HasDynamicFilters())
            {
                yield return new FormVariable(FilteredText_get, "Char", 26);
                yield return new FormVariable(FilteredTextTo_get, "Char", 26);
                yield return new FormVariable(FilteredIn_get, "Char", 100);
                yield return new FormVariable(FilterIsRange, "Boolean");
                foreach (FilterUiNode filterNode in ((FilterUiCollectionNode)GetChild("FilterUi")))
                {
                    yield return new FormVariable(filterNode.AttributeNode);
                }
                yield return new FormVariable(SelectedAttributeIndex, "Numeric");
            }
            
            // Both branches declare the same pagination cursor variables and omit the current page
            // when PrintBlocks is set; a standalone grid inside a transaction also gets
            // IncrementBy, PreviousTotalCount and GenerateNextValue.
            if (GridType != BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered)
            {
                if (StandAlone && IsInsideTransaction())
                {
                    yield return new FormVariable(IncrementBy, "Int32");
                    if (Pagination)
                    {
                        yield return new FormVariable(GridCursorPageSize, "Int16");
                        yield return new FormVariable(GridCursorGridRow, "Int16");
                        yield return new FormVariable(GridCursorIndex, "Int32");
                        if (!PrintBlocks)
                        {
                            yield return new FormVariable(GridCurrentPage, "Int32");
                        }
                    }
                    yield return new FormVariable(PreviousTotalCount, "Int32");
                    yield return new FormVariable(GenerateNextValue, "Boolean");
                }
                else
                {
                    if (Pagination)
                    {
                        yield return new FormVariable(GridCursorPageSize, "Int16");
                        yield return new FormVariable(GridCursorGridRow, "Int16");
                        yield return new FormVariable(GridCursorIndex, "Int32");
                        if (!PrintBlocks)
                        {
                            yield return new FormVariable(GridCurrentPage, "Int32");
                        }
                    }
                }
            }
            // ForceGridRefresh applies only to refreshing grids that have a base table or are of
            // the inferred for-each kind.
            if (RefreshingEach && (IsGridWithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered))
            {
                yield return new FormVariable(ForceGridRefresh, "Boolean");
            }
            // The backup sort name is a template; its internal-name placeholder is replaced here,
            // because no attribute declares this variable.
            if (this.BackupCurrentSort)
                yield return new FormVariable(BackupCurrentSortVariableName.Replace(Constants.INTERNALNAME_CONST, InternalName), "Char", 256);
            if (this.IncludeSelectedOnGrid)
            {
                yield return new FormVariable(SelectAndBackFlagVariableName, "Boolean");
                yield return new FormVariable(SelectAndBackKeyVariable, "Char", 20);
            }
        }

        // Splits the comma-separated setting and maps each entry to a theme class name, so "A,B"
        // yields two names. Entries are not trimmed or filtered, so "A, B" passes " B" on and a
        // trailing comma yields an empty entry.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            return ((FormDesignerPart)this.GetDesignerNode()).GetSettingsProperties<WebPanelDesignerSettings>().AvailableThemeClassesForStyles.Split(',').Select(cat => MakeThemeClassName(cat)).ToArray();
        }

        #endregion

        #region IExportHelperCodeGenerator Members
        // Created on first access and cached in _exportObject, so later reads return the same
        // helper bound to this grid.
        public IBaseReportHelper ExportHelperCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_exportObject == null)
                {
                    _exportObject = new ExportObject(this);
                }
                return _exportObject;
            }
        }
        // Export needs both the Export setting and a supported configuration; either being false
        // turns off the export variables and code.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateExport()
        {
            return (Export && IsExportSupported());
        }

        // Supported only when the panel's web form uses the Full generator and the grid is either
        // a base-table grid or the inferred no-base-table for-each kind.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsExportSupported()
        {
            return (((this.GetDesignerNode().Form as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Full) && ((GridType == GridType_Enum.WithBaseTable) || (GridType == GridType_Enum.WithoutBaseTableForEachInfered)));
        }
        #endregion
        #region IGenerateObject Members
        // Yields nothing unless grids by column are generated. Otherwise it yields the partitioned
        // grid of each columns child and skips those without one, so these grids are generated as
        // separate objects.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            if (ShouldGenerateGridsByColumn())
            {
                foreach (GridColumnsNode gridColumnsNode in GetChildrenByType<GridColumnsNode>())
                {
                    GridNode partitionedGrid = gridColumnsNode.PartitionedGridNode;
                    if (partitionedGrid != null)
                        yield return partitionedGrid;
                }
            }
        }
        #endregion
    }
}

/*
 * Generates the text of grid code for a web panel grid node. This covers refresh-time lines that
 * restore the selected order, hide or show columns, set up conditional row and cell classes and
 * fill column totals. It also covers the form variables the grid needs and the Excel export object
 * generator. Most methods append lines to a caller-supplied StringBuilder, using property formulas
 * and names resolved from the variables, controls and methods declared on the class. Export
 * depends on the parent form's generator type and the grid type, and the export helper is built on
 * first use and then kept in a field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Framework.Resolution;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeBlockGenerators;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each declared variable, control and method name carries an {InternalName} placeholder, so
    // every grid instance gets its own names; a grid named Orders would get GridTotal_Orders and
    // OrderByUC_Orders.
    [NodeDefinition("Grid",
        false,
        "LanviRa.Resources.Icons, Grid",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [VariableDef("GridTotal",
        VariableVisibilityType_Enum.NotSet,
        "GridTotal_{InternalName}",
        true)]
    [VariableDef("GridTotals",
        VariableVisibilityType_Enum.NotSet,
        "GridTotals_{InternalName}",
        true)]
    [VariableDef("GridOrders",
        VariableVisibilityType_Enum.NotSet,
        "GridOrders_{InternalName}",
        true)]
    [VariableDef("SelectedOrderBy",
        VariableVisibilityType_Enum.NotSet,
        "SelectedOrderBy_{InternalName}",
        true)]
    [VariableDef("GridOrder",
        VariableVisibilityType_Enum.NotSet,
        "GridOrder_{InternalName}",
        true)]
    [VariableDef("GridColumns",
        VariableVisibilityType_Enum.NotSet,
        "GridColumns_{InternalName}",
        true)]
    [VariableDef("ErrorMesasge",
        VariableVisibilityType_Enum.NotSet,
        "ExcelErr_{InternalName}",
        true)]
    [VariableDef("GridColumn",
        VariableVisibilityType_Enum.NotSet,
        "GridColumn_{InternalName}",
        true)]
    [VariableDef("ExcelFileName",
        VariableVisibilityType_Enum.NotSet,
        "ExcelFileName_{InternalName}",
        true)]
    [ControlDef("ColumnFilterSections",
        ControlType_Enum.UserControl,
        ControlVisibilityType_Enum.NotSet,
        "ColumnFilterSections_{InternalName}",
        false)]
    [ControlDef("ExportControl",
        ControlType_Enum.UserControl,
        ControlVisibilityType_Enum.NotSet,
        "Export_{InternalName}",
        false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("HideShowColumns",
                Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine,
                Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotSet,
                @"'E_HideShowColumns({InternalName})'",
                true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateSubroutine",
               Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine,
               Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Event,
               @"'U_OnLineActivate({InternalName})'",
               true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateEvent",
               Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
               Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotSet,
               @"{InternalName}.OnLineActivate",
               true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectColumns",
               Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
               Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotSet,
               @"'E_SelectColumns({InternalName})'",
               true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OrderByUCClick",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotSet,
        @"OrderByUC_{InternalName}.OrderByChanged",
        true)]
    [ControlDef("OrderByUC",
        ControlType_Enum.UserControl,
        ControlVisibilityType_Enum.NotSet,
        "OrderByUC_{InternalName}",
        false)]
    [ControlDef("GridTotalsUC",
        ControlType_Enum.UserControl,
        ControlVisibilityType_Enum.NotSet,
        "GridTotalsUC_{InternalName}",
        false)]
    [ControlDef("GridFiltersUC",
        ControlType_Enum.UserControl,
        ControlVisibilityType_Enum.NotSet,
        "GridFiltersUC_{InternalName}",
        false)]
    // grid excel export method
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportEvent",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotSet,
        @"'Export_{InternalName}'",
        true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Server,
        @"'ToggleContentView_{InternalName}'",
        true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotSet, "SELDAZOSelectColumns{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        #region Private
        // Backing field for ExportHelperCode; it stays null until that property is first read, and
        // after that the same instance is returned.
        private ExportObject _exportObject;

        // Emits class assignments for every column so that a row class applies across the row. The
        // selection column receives the grid selection theme class followed by the row class, and
        // each combo, action, attribute, variable and SDT variable column is delegated to
        // AppendConditionalClassCodeForRowClass with the same rowClass.
        [MethodImpl(MethodImplOptions.NoInlining)] private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            List<string> classNames;

            if (ShouldIncludeRowSelection())
            {
                classNames = new List<string>();
                classNames.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridSelectionColumnClass);

                if (!string.IsNullOrEmpty(rowClass))
                {
                    classNames.Add(rowClass);
                }

                // Each class name becomes a quoted literal, and the literals are joined with a
                // space literal. For example, the names SelCol and RowRed give !"SelCol" + !" " +
                // !"RowRed"; a null or empty rowClass leaves just !"SelCol".
                var parentNamesJoined = string.Join(" + !\" \" + ", classNames.Select(className => "!\"" + className + "\"").ToArray());

                sb.AppendLine("&" + this.CreatePropFormula("ItemSelected") + ".ColumnClass = " + parentNamesJoined);
            }

            // GetChildByType is called again for each loop, so a grid without a GridColumnsNode
            // child would fail here rather than skip these columns.
            foreach (var item in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
            {
                AppendConditionalClassCodeForRowClass(item, sb, rowClass);
            }

            foreach (var item in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                AppendConditionalClassCodeForRowClass(item, sb, rowClass);
            }

            // Items from GridAttributes, GridVariables and GridSDTVariables are cast to their
            // concrete node types, so each collection must hold only that node type.
            foreach (var item in GridAttributes)
            {
                AppendConditionalClassCodeForRowClass((AttributeNode)item, sb, rowClass);
            }

            foreach (var item in GridVariables)
            {
                AppendConditionalClassCodeForRowClass((VariableNode)item, sb, rowClass);
            }

            foreach (var item in GridSDTVariables)
            {
                AppendConditionalClassCodeForRowClass((SDTVariableNode)item, sb, rowClass);
            }
        }

        // Decides whether any conditional-class setup code is needed. It returns true as soon as
        // the grid has row classes or any attribute, variable or SDT variable column has a
        // non-empty conditional class list; action and combo columns are not examined.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (HasConditionalRowClasses()) return true;

            foreach (var col in cols.Children)
            {
                switch (col)
                {
                    // The stacked case labels share one return, and each when guard checks for
                    // null before IsEmpty. Variable columns that are item bitmaps are ignored even
                    // when they have conditional classes.
                    case AttributeNode attributeNode when attributeNode.ConditionalClasses != null && !attributeNode.ConditionalClasses.ConditionalClasses.IsEmpty():
                    case VariableNode variableNode when !variableNode.IsItemBitmap() && variableNode.ConditionalClasses != null && !variableNode.ConditionalClasses.ConditionalClasses.IsEmpty():
                    case SDTVariableNode sdtVariableNode when sdtVariableNode.ConditionalClasses != null && !sdtVariableNode.ConditionalClasses.ConditionalClasses.IsEmpty():
                        return true;
                }
            }

            return false;
        }

        // All three conditions are needed, because either the row-class holder or its inner list
        // can be null. Both null and empty mean no row classes.
        [MethodImpl(MethodImplOptions.NoInlining)] private bool HasConditionalRowClasses()
        {
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }
        #endregion

        #region Protected Methods

        // Refresh-time code specific to this grid. The order-by line is written first, then the
        // subroutine call that applies column visibility, and then the class and filter setup, so
        // the generated refresh runs in that order.
        [MethodImpl(MethodImplOptions.NoInlining)] internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                // Grid currently ordered by
                sb.AppendLine("&" + this.CreatePropFormula("SelectedOrderBy") + " = &" + this.CreatePropFormula("OrderedBy"));
            }

            if (GetAllowRuntimeColumnSelectionValue())
            {
                // Call subroutine: E_HideShowColumns
                sb.AppendLine("Do " + this.GetMethodImplementation("HideShowColumns"));
            }

            AppendConditionalRowClassesInitializationCode(sb);

            AppendGridFiltersUCInitializationCode(sb);
        }
        // Writes nothing at all when HasConditionalRowOrCellClasses finds no row or cell classes.
        // Otherwise it sets the selection column header class and then initializes attribute,
        // variable, SDT variable and action columns in that order.
        [MethodImpl(MethodImplOptions.NoInlining)] private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode cols;

            cols = GetChildByType<GridColumnsNode>();

            if (!HasConditionalRowOrCellClasses(cols)) return;

            // Header Class of Parent
            if (ShouldIncludeRowSelection())
            {
                // The header class is prefixed with ThemeClass:, while the cell classes built in
                // AppendChildConditionalClassCodeForRowClass are plain string literals.
                sb.AppendLine("&" + this.CreatePropFormula("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridSelectionColumnClass);
            }

            foreach (var item in cols.GetChildrenByType<AttributeNode>())
            {
                AppendConditionalClassInitializationCode(item, sb);
            }

            foreach (var item in cols.GetChildrenByType<VariableNode>())
            {
                AppendConditionalClassInitializationCode(item, sb);
            }

            foreach (var item in cols.GetChildrenByType<SDTVariableNode>())
            {
                AppendConditionalClassInitializationCode(item, sb);
            }

            foreach (var item in cols.GetChildrenByType<ActionNode>())
            {
                AppendConditionalClassInitializationCode(item, sb);
            }
        }
        #endregion
        #region Internal
        // Builds a header checkbox for the selection column whose click handler receives the
        // column's property formula, inserted as a quoted string through the {0} placeholder. The
        // class attribute is filled with an empty string.
        [MethodImpl(MethodImplOptions.NoInlining)] internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            sb.AppendLine(string.Format("&{0}.TitleFormat = 1", this.CreatePropFormula("ItemSelected")));
            sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.CreatePropFormula("ItemSelected"), string.Empty));
        }
        // The base aggregation code runs first. The totals user control is then bound to the
        // grid's internal name, and the totals collection is cleared before any entries are added,
        // so entries from an earlier refresh do not pile up.
        [MethodImpl(MethodImplOptions.NoInlining)] internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
        {
            base.AppendGridRefreshAggregationSpecificCode(sb);

            sb.AppendLine(this.GetControlImplementation("GridTotalsUC") + ".GridControlName = " + this.GetControlImplementation("Grid") + ".InternalName");

            sb.AppendLine("&" + this.CreatePropFormula("GridTotals") + ".Clear()");

            var columns = GetChildByType<GridColumnsNode>();

            // Column positions are 1-based, and the selection column occupies position 1 when
            // present.
            int columnIndex = ShouldIncludeRowSelection() ? 2 : 1;

            // columnIndex advances for every child, including hidden-aggregation columns and
            // children that are not grid items, so the index follows the on-screen position. For
            // example, with a selection column and children [A hidden, B Sum], B gets ColumnIndex
            // 3.
            foreach (BaseDesignerNode designerNode in columns.Children)
            {
                if (designerNode is IGridItem col && col.IncludeAggregation != IncludeAggregation_Enum.Hide)
                {
                    // Sum selects the sum caption, and every other non-Hide setting falls through
                    // to the average caption.
                    var agg = col.IncludeAggregation == IncludeAggregation_Enum.Sum ? "K2BT_ColumnAggregation_Sum" : "K2BT_ColumnAggregation_Average";

                    sb.AppendLine("&" + this.CreatePropFormula("GridTotal") + " = new()");

                    sb.AppendLine(string.Format("&{0}.ColumnIndex = {1}", this.CreatePropFormula("GridTotal"), columnIndex));

                    sb.AppendLine(string.Format("&{0}.Caption = \"{1}\"", this.CreatePropFormula("GridTotal"), agg));

                    // The total's value is the formatted text of the column's hidden variable, so
                    // that variable must already hold the aggregated value when this code runs.
                    sb.AppendLine(string.Format("&{0}.Value = &{1}.ToFormattedString()", this.CreatePropFormula("GridTotal"), col.GetCustomizableColumn().HdnVariableName));

                    sb.AppendLine(string.Format("&{0}.Add(&{1})", this.CreatePropFormula("GridTotals"), this.CreatePropFormula("GridTotal")));
                }

                columnIndex++;
            }
        }

        // Iterator method, so none of this code runs until the result is enumerated. The column
        // filter entries go directly into varPart through AddEntry rather than being yielded,
        // which means they are added only once enumeration starts.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            List<string> parentClasses = new List<string>();

            if (ShowColumnFilters)
            {
                varPart.AddEntry(new FormVariable("Grid1Filter", SELDAZOTypes.Character, 60));
                varPart.AddEntry(new FormVariable("Grid1FilterVal", SELDAZOTypes.Character, 60));
                varPart.AddEntry(new FormVariable("Grid1FilterSel", SELDAZOTypes.Character, 1));
            }

            // The grid state variable is yielded for every grid, whatever its settings.
            yield return new FormVariable("Grid1iGridState", SELDAZOTypes.DT_IgridState);

            if (AJAXEnabled)
            {
                yield return new FormVariable("Gx_Mode", SELDAZOTypes.Character, 4);
                yield return new FormVariable("Gx_omode", SELDAZOTypes.Character, 4);
            }

            // The helper variables for conditional row classes are yielded only when the grid
            // itself has row classes; column-level classes are handled by the loop below.
            if (HasConditionalRowClasses())
            {
                yield return new FormVariable("GXt_AsisConditional", SELDAZOTypes.Character);
                yield return new FormVariable("GXt_CSSConditional", SELDAZOTypes.Character);
                yield return new FormVariable("GXv_char", SELDAZOTypes.Character);
            }


            // Gathers conditional class values from variable, attribute and SDT variable columns
            // into parentClasses through AppendClassToParentList. That method decides which values
            // are added.
            if (GetChildByType<GridColumnsNode>().HasChildren)
            {
                foreach (BaseDesignerNode designerNode in GetChildByType<GridColumnsNode>().Children)
                {
                    if (designerNode is VariableNode && !((VariableNode)designerNode).ConditionalClasses.IsEmpty())
                    {
                        foreach (var conditionalClass in ((VariableNode)designerNode).ConditionalClasses)
                        {
                            AppendClassToParentList(conditionalClass.PropValue, parentClasses);
                        }
                    }
                    else if (designerNode is AttributeNode && !((AttributeNode)designerNode).ConditionalClasses.IsEmpty())
                    {
                        foreach (var conditionalClass in ((AttributeNode)designerNode).ConditionalClasses)
                        {
                            AppendClassToParentList(conditionalClass.PropValue, parentClasses);
                        }
                    }
                    else if (designerNode is SDTVariableNode && !((SDTVariableNode)designerNode).ConditionalClasses.IsEmpty())
                    {
                        foreach (var conditionalClass in ((SDTVariableNode)designerNode).ConditionalClasses)
                        {
                            AppendClassToParentList(conditionalClass.PropValue, parentClasses);
                        }
                    }
                }
            }

            // One GXv_char variable is yielded for each collected class entry, so the number of
            // yields equals the length of parentClasses even though every yield uses the same
            // name.
            foreach (string str in parentClasses)
            {
                yield return new FormVariable("GXv_char", SELDAZOTypes.Character);
            }

            // Extra order-by variables are needed only when the grid is ordered by a code block or
            // uses the two-state mode.
            if (GridOrderedState == List_Order_State_Enum.OrderedByCodeBlock || IsGridTwoStates)
            {
                foreach (var v in GetAllCompletedParentOrderUCGV())
                {
                    yield return v;
                }
            }
        }

        #endregion

        #region IGrid Members

        // Supplies the columns offered for runtime column selection. Columns from the grid column
        // collection come first, with anything that is not an ICustomizableColumn skipped; for
        // paged or scrolling SDT-based grids the SDT variables are then appended as well.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            var collection = GetGridCollectionColumns();

            // A null collection is skipped, not treated as an error, so SDT-based grid types can
            // still supply columns through the switch below.
            if (collection != null)
            {
                // Use columns from the GridColumns node
                foreach (var designerNode in collection)
                {
                    var column = designerNode as ICustomizableColumn;
                    if (column == null) continue;
                    yield return column;
                }
            }

            // Use SDT columns
            switch (GridType)
            {
                // These three grid types add the SDT variables after any collection columns, so
                // both sets can appear in the result. Every other grid type yields collection
                // columns only.
                case GridType_Enum.BaseTable_Paged:
                case GridType_Enum.SDT_Paged:
                case GridType_Enum.SDT_Scrolling:
                    foreach (var column in GridSDTVariables)
                    {
                        yield return column;
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion
        // Export is generated only when the Export property is set and the grid supports export.
        // GetObjectGenerators relies on this same check.
        [MethodImpl(MethodImplOptions.NoInlining)] public bool ShouldGenerateExport()
        {
            return Export && IsExportSupported();
        }

        // Export is supported only under a WebFormNode parent whose generator type is Asynch, and
        // only for grids that have a base table or an inferred for-each without one. A missing or
        // different parent type returns false.
        [MethodImpl(MethodImplOptions.NoInlining)] public bool IsExportSupported()
        {
            var parent = (this.GetParent() as WebFormNode);
            return parent != null && parent.GetGeneratorType() == WebFormGenerators_Enum.Asynch &&
                (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
        }

        // Builds the ExportObject on first access, passing this node, and returns that cached
        // instance on every later access.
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

        // Yields the export object generator when export applies; otherwise the sequence is empty,
        // so no extra object is generated for this grid.
        [MethodImpl(MethodImplOptions.NoInlining)] public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            if (ShouldGenerateExport())
                yield return new ExportObjectGen(this);
        }
    }
}

/*
 * Writes generated source lines into a StringBuilder for a web panel grid node: conditional row
 * and cell class assignments, refresh-time setup of ordering, column visibility and column
 * classes, and aggregation totals. The class attributes declare the generated variables, controls,
 * events and subroutines, and the methods refer to them by definition name through
 * GetVariableName, GetControlName and GetMethodName. AppendSpecificGridRefreshCode drives the
 * refresh path: it syncs the order selection, calls the column show/hide subroutine, emits column
 * class initialization and then grid filters initialization, in that order. Export depends on both
 * the node's Export flag and the reference form's generator and grid type, and the export helper
 * is built once and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Functions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every generated name embeds the {InternalName} placeholder so that several grids on one
    // panel do not clash; a grid named Orders, for example, would get GridTotals_Orders and the
    // event 'Export_Orders'.
    [ControlDef("GridFiltersUC", ControlType_Enum.PanelSection, ControlVisibilityType_Enum.Protected, "GridFiltersUC_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
      InternalNameVisible = true,
      InternalNameDescription = "Name",
      CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.PanelSection, ControlVisibilityType_Enum.Protected, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.PanelSection, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.PanelSection, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.PanelSection, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.PanelSection, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Emits per-row class code: the selection column's class first, when row selection is on,
        // and then the per-type helpers for combos, actions, attributes, variables and SDT
        // variables in that order. Each helper receives the same rowClass.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            if (ShouldIncludeRowSelection())
            {
                List<string> conditionalClasses = new List<string>();

                // The automatic selection column class from the designer settings always comes
                // first in the list.
                conditionalClasses.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridAutomaticSelectionColumnClass);

                // An empty or null rowClass is left out, so the expression then holds only the
                // selection class and no separator.
                if (!String.IsNullOrEmpty(rowClass))
                {
                    conditionalClasses.Add(rowClass);
                }

                // Each class becomes a literal expression, and the literals are joined with a
                // quoted space. With classes Sel and Odd the result is literal(Sel) + !" " +
                // literal(Odd), which yields "Sel Odd" at runtime.
                string rowClassExpression = String.Join(" + !\" \" + ", conditionalClasses.Select(s => GxParseHelper.GetLiteralExpression(s)).ToArray());

                sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + rowClassExpression);
            }

            foreach (ComboNode combo in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
            {
                AppendRowAndCellClassForComboNode(combo, sb, rowClass);
            }

            foreach (ActionNode actionNode in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                AppendRowAndCellClassForActionNode(actionNode, sb, rowClass);
            }

            // Attributes, variables and SDT variables come from the GridAttributes, GridVariables
            // and GridSDTVariables collections, while combos and actions are read from the columns
            // node's children.
            foreach (AttributeNode attr in GridAttributes)
            {
                AppendRowAndCellClassForAttributeNode(attr, sb, rowClass);
            }

            foreach (VariableNode varNode in GridVariables)
            {
                AppendRowAndCellClassForVariableNode(varNode, sb, rowClass);
            }

            foreach (SDTVariableNode varNode in GridSDTVariables)
            {
                AppendRowAndCellClassForSDTVariableNode(varNode, sb, rowClass);
            }
        }

        // Returns true at once when the grid itself has row-level conditional classes. Otherwise
        // it scans the direct children of cols and stops at the first attribute, non-hidden
        // variable or SDT variable that has a non-empty conditional class list. Combo and action
        // nodes are not checked, so on their own they never make this true.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (HasConditionalRowClasses())
            {
                return true;
            }

            foreach (BaseDesignerNode childNode in cols.Children)
            {
                // Control Types that have ConditionalThemeClasses
                AttributeNode attributeNode = childNode as AttributeNode;
                if (attributeNode != null && attributeNode.ConditionalClasses != null && !attributeNode.ConditionalClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }

                VariableNode variableNode = childNode as VariableNode;
                // Hidden variables are skipped. A grid whose only cell conditional classes sit on
                // hidden variables therefore yields false.
                if (variableNode != null && !variableNode.IsHidden && variableNode.ConditionalClasses != null && !variableNode.ConditionalClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }

                SDTVariableNode sdtVariableNode = childNode as SDTVariableNode;
                if (sdtVariableNode != null && sdtVariableNode.ConditionalClasses != null && !sdtVariableNode.ConditionalClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowClasses()
        {
            // True only when the container and its inner list are both non-null and the list has
            // at least one entry.
            return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // The order of the emitted lines matters, because they run in sequence at grid refresh:
        // the order-by value is synced first, the column visibility subroutine runs next, and then
        // class and filter initialization follow.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                // Copies the current ordering into SelectedOrderBy so that the order-by control
                // shows the active order after a refresh.
                sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
            }

            if (AllowRuntimeColumnSelection)
            {
                // Emits a Do call of the subroutine declared as HideShowColumns, i.e.
                // 'E_HideShowColumns(<InternalName>)'.
                sb.AppendLine("Do " + GetMethodName("HideShowColumns"));
            }

            AppendConditionalRowClassesInitializationCode(sb);

            AppendGridFiltersUCInitializationCode(sb);
        }

        // Writes nothing unless some row or cell conditional class exists. When one does, it sets
        // the selection column header class and then calls the column class helpers for
        // attributes, variables, SDT variables and actions. This loop visits every variable node,
        // including hidden ones.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();

            if (HasConditionalRowOrCellClasses(cols))
            {
                if (ShouldIncludeRowSelection())
                {
                    // The header class uses the ThemeClass: prefix with the raw setting value,
                    // unlike the literal expressions built for row classes.
                    sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridAutomaticSelectionColumnClass);
                }

                foreach (AttributeNode attr in cols.GetChildrenByType<AttributeNode>())
                {
                    AppendColumnClassCodeForAttributeNode(attr, sb);
                }

                foreach (VariableNode varNode in cols.GetChildrenByType<VariableNode>())
                {
                    AppendColumnClassCodeForVariableNode(varNode, sb);
                }

                foreach (SDTVariableNode varNode in cols.GetChildrenByType<SDTVariableNode>())
                {
                    AppendColumnClassCodeForSDTVariableNode(varNode, sb);
                }

                foreach (ActionNode actionNode in cols.GetChildrenByType<ActionNode>())
                {
                    AppendColumnClassCodeForActionNode(actionNode, sb);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            // TitleFormat 1 goes before Title, so the title is set only after the format has
            // changed.
            sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
            // {0} fills both the selection variable name and the argument passed to checkallgrid,
            // so the client script receives that variable's name. {1} is string.Empty, which
            // leaves the checkbox class attribute blank.
            sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
        {
            // The base aggregation code is emitted first, and then the totals control is bound to
            // the grid control's internal name.
            base.AppendGridRefreshAggregationSpecificCode(sb);

            sb.AppendLine(GetControlName("GridTotalsUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");

            // Clearing the collection on each refresh keeps totals from an earlier refresh from
            // piling up.
            sb.AppendLine("&" + GetVariableName("GridTotals") + ".Clear()");

            // Column indexes are 1-based, and they start at 2 when a row selection column takes
            // the first position.
            int ColumnIndex = 1;
            if (ShouldIncludeRowSelection())
            {
                ColumnIndex = 2;
            }

            // ColumnIndex increases for every child, whether or not it aggregates or is an
            // IGridItem, so it keeps tracking the column position. Example: with selection on and
            // children [A without aggregation, B with Sum], B gets ColumnIndex 3.
            foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
            {
                IGridItem column = node as IGridItem;
                if (column != null && column.IncludeAggregation != IncludeAggregation_Enum.None)
                {
                    // Any aggregation other than None and Sum is treated as Average.
                    string calculationMode = column.IncludeAggregation == IncludeAggregation_Enum.Sum ? "K2BT_ColumnAggregation_Sum" : "K2BT_ColumnAggregation_Average";
                    sb.AppendLine("&" + GetVariableName("GridTotal") + " = new()");
                    sb.AppendLine(string.Format("&{0}.ColumnIndex = {1}", GetVariableName("GridTotal"), ColumnIndex));
                    sb.AppendLine("&" + GetVariableName("GridTotal") + ".Caption = \"" + calculationMode + "\"");
                    // The total's value is the column's own variable, &Name, formatted as a
                    // string.
                    sb.AppendLine("&" + GetVariableName("GridTotal") + ".Value = &" + column.Name + ".ToFormattedString()");
                    sb.AppendLine("&" + GetVariableName("GridTotals") + ".Add(&" + GetVariableName("GridTotal") + ")");
                }

                ColumnIndex++;
            }
        }

        // Passes through the base class variables unchanged and adds none of its own.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (FormVariable var in base.GetVariables(varPart))
            {
                yield return var;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            // The comma-separated setting is split without trimming, so any spaces around commas
            // reach GetThemeClassForRule unchanged.
            return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridColumnConditionalClasses.Split(new char[] { ',' }).Select(val => UDMHelper.GetThemeClassForRule(val)).ToArray();
        }

        #region IGrid Members

        public IBaseReportHelper ExportHelperCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The ExportObject is created on first access and cached in _exportObject, so
                // later reads return the same instance.
                if (_exportObject == null)
                {
                    _exportObject = new ExportObject(this);
                }
                return _exportObject;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateExport()
        {
            // Both conditions must hold: the user's Export flag and the structural support check.
            return this.Export && IsExportSupported();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsExportSupported()
        {
            // Export is supported only when the reference form uses the Default generator and the
            // grid type is WithBaseTable or WithoutBaseTableForEachInfered. Every other grid type
            // returns false.
            return (GetReferenceForm(Part) as WebFormNode).SDGeneratorPanel == WebFormGenerators_Enum.Default
                        && (GridType == GridType_Enum.WithBaseTable ||
                             GridType == GridType_Enum.WithoutBaseTableForEachInfered
                            );
        }

        #endregion

        #region IGenerateObject Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            // Yields an empty sequence, so this grid contributes no extra object generators.
            yield break;
        }

        #endregion
    }
}

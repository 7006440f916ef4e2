/*
 * Generates source text for a grid node of a web panel, writing each line into a StringBuilder
 * through AppendLine. At load, AppendSpecificLoadCode either wraps the row-class code in a Do Case
 * over the grid's conditional row conditions or emits one unconditional pass. In both cases
 * AppendChildConditionalClassCodeForRowClass has each column child write its own class code for
 * the chosen row class. At refresh, AppendSpecificGridRefreshCode emits order-by and
 * column-visibility statements, then per-column header-class setup. HasConditionalRowOrCellClasses
 * gates both the load pass and the header-class setup, so a grid with no conditional classes gets
 * none of that class code.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs a logical key with a name pattern containing the {InternalName}
    // placeholder. Keys used below, such as SelectedOrderBy and HideShowColumns, are declared here
    // and passed to GetVariableName and GetMethodName.
    [ControlDef("GridFiltersUC", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.PCandSmartDevices, "GridFiltersUC_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PCandSmartDevices, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PCandSmartDevices, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.PCandSmartDevices, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PCandSmartDevices, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals",  VariableVisibilityType_Enum.PCandSmartDevices, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PCandSmartDevices, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PCandSmartDevices, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PC, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PCandSmartDevices, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PCandSmartDevices, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.PCandSmartDevices, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.PCandSmartDevices, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.PCandSmartDevices, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.PCandSmartDevices, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PCandSmartDevices, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PCandSmartDevices, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.PCandSmartDevices, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.UserOnly, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PCandSmartDevices, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PCandSmartDevices, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PCandSmartDevices, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Emits the load-time class assignments. If row conditions exist, the output looks like
        // "Do Case / Case cond1 / …child lines with rowA… / Otherwise / …child lines with no row
        // class… / EndCase". If no row condition exists but some column has its own conditional
        // classes, the child lines are emitted once with no row class. Otherwise nothing is
        // written.
        [MethodImpl(MethodImplOptions.NoInlining)] internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode col = base.GetChildByType<GridColumnsNode>();
            if (this.HasConditionalRowClasses())
            {
                base.AppendLine(sb, "Do Case");
                foreach (ConditionalThemeClass themeClass in ConditionalRowClasses.ConditionalClasses)
                {
                    // The condition text is copied verbatim into the generated Case line, so it
                    // must already be a valid expression in the target language.
                    base.AppendLine(sb, "Case " + themeClass.Condition);
                    this.AppendChildConditionalClassCodeForRowClass(sb, themeClass.ThemeClass);
                }

                // The Otherwise branch repeats the child code with a null row class, so rows
                // matching no condition still get the column classes.
                base.AppendLine(sb, "Otherwise");
                this.AppendChildConditionalClassCodeForRowClass(sb, null);
                base.AppendLine(sb, "EndCase");
                // Returning here keeps the unconditional pass below from running a second time
                // after the Do Case block.
                return;
            }
            // Row conditions are already known to be absent at this point, so only per-column
            // conditional classes can make this true.
            if (this.HasConditionalRowOrCellClasses(col))
            {
                this.AppendChildConditionalClassCodeForRowClass(sb, null);
                return;
            }

        }

        // Writes one set of class assignments for a single row class, which may be null. The
        // row-selection column, then combos, actions, attributes, variables and SDT variables each
        // add their lines in that order. Each child receives rowClass so it can merge it with its
        // own classes.
        [MethodImpl(MethodImplOptions.NoInlining)] private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            if (this.ShouldIncludeRowSelection())
            {
                List<string> classes = new List<string>();

                // The responsive column class from the web panel designer settings always comes
                // first, and the row class is appended after it.
                classes.Add(((FormDesignerPart)base.GetObjectDesignerPart()).GetSettingsProperties<WebPanelDesignerSettings>().ColumnsResponsive);

                if (!string.IsNullOrEmpty(rowClass))
                {
                    classes.Add(rowClass);
                }

                // Each class is quoted and the quoted classes are joined with a space literal. For
                // example, classes "Resp" and "RowA" become "Resp" + !" " + "RowA". With no row
                // class, the result is just "Resp".
                string conditionalClasses = string.Join(" + !\" \" + ", classes.Select(s => "\"" + s + "\"").ToArray());

                base.AppendLine(sb, @"&" + GetVariableName("ItemSelected") + @".ColumnClass = " + conditionalClasses);
            }

            foreach (ComboNode comboNode in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
            {
                comboNode.AppendConditionalClassCode(sb, rowClass);
            }

            foreach (ActionNode actionNode in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                actionNode.AppendConditionalClassCode(sb, rowClass);
            }

            // Every entry of GridAttributes is cast to AttributeNode, so the cast throws
            // InvalidCastException for any other IGridAttributeNode implementation. GridVariables
            // and GridSDTVariables below are cast the same way.
            foreach (IGridAttributeNode attrNode in base.GridAttributes)
            {
                AttributeNode attribute = (AttributeNode)attrNode;
                attribute.AppendConditionalClassCode(sb, rowClass);
            }

            foreach (IGridVariableNode varNode in base.GridVariables)
            {
                VariableNode variable = (VariableNode)varNode;
                variable.AppendConditionalClassCode(sb, rowClass);
            }

            foreach (IGridSDTVariableNode sdtVariable in base.GridSDTVariables)
            {
                SDTVariableNode sdtVariableNode = (SDTVariableNode)sdtVariable;
                sdtVariableNode.AppendConditionalClassCode(sb, rowClass);
            }
        }

        // Returns true when the grid itself has row conditions or when any direct child of cols
        // carries non-empty conditional classes. Only attribute, variable and SDT-variable
        // children are inspected. Combo and action children never make this true.
        [MethodImpl(MethodImplOptions.NoInlining)] private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (this.HasConditionalRowClasses())
            {
                return true;
            }
            
            foreach (BaseDesignerNode node in cols.Children)
            {
                AttributeNode attrNode = node as AttributeNode;
                if (attrNode != null && attrNode.ConditionalClasses != null && !attrNode.ConditionalClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }
                VariableNode variable = node as VariableNode;
                // The row-selection variable is skipped, so conditional classes on it alone do not
                // trigger class generation.
                if (variable != null && !variable.IsRowSelection() && variable.ConditionalClasses != null && (!variable.ConditionalClasses.ConditionalClasses.IsEmpty()))
                {
                    return true;
                }
                SDTVariableNode sdtVariable = node as SDTVariableNode;
                if (sdtVariable != null && sdtVariable.ConditionalClasses != null && (!sdtVariable.ConditionalClasses.ConditionalClasses.IsEmpty()))
                {
                    return true;
                }
            }
            return false;
        }

        // Null checks on both the holder and its inner collection let grids without any row-class
        // setup return false instead of throwing.
        [MethodImpl(MethodImplOptions.NoInlining)] private bool HasConditionalRowClasses()
        {
            return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null
                      && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        /// <summary>
        /// Metodo para generar el refresh de grilla.
        /// </summary>
        /// <param name="sb">Donde se genera el codigo</param>
        [MethodImpl(MethodImplOptions.NoInlining)] internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            // Copies the current ordering into the order-by control's selected value on each
            // refresh.
            if (this.ShouldGenerateOrderByUserControl())
            {
                base.AppendLine(sb, @"&" + GetVariableName("SelectedOrderBy") + @" = &" + GetVariableName("OrderedBy"));
            }

            if (this.AllowRuntimeColumnSelection)
            {
                base.AppendLine(sb, @"Do " + GetMethodName("HideShowColumns"));
            }

            // The class initialization runs after the ordering and column-visibility lines, and
            // the grid filter setup is written last.
            this.AppendConditionalRowClassesInitializationCode(sb);
            AppendGridFiltersUCInitializationCode(sb);
        }

        // Emits the column header classes once per refresh, only when conditional row or cell
        // classes exist. Children are processed grouped by type, attributes, variables, SDT
        // variables and then actions, rather than in column order.
        [MethodImpl(MethodImplOptions.NoInlining)] private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode col = base.GetChildByType<GridColumnsNode>();

            if (this.HasConditionalRowOrCellClasses(col))
            {
                if (this.ShouldIncludeRowSelection())
                {
                    // The header class uses the same responsive setting that the load code places
                    // first in the row-selection column's ColumnClass.
                    base.AppendLine(sb, @"&" + GetVariableName("ItemSelected") + @".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)base.GetObjectDesignerPart()).GetSettingsProperties<WebPanelDesignerSettings>().ColumnsResponsive);
                }

                foreach (AttributeNode node in col.GetChildrenByType<AttributeNode>())
                {
                    node.AppendConditionalRowClassInitializationCode(sb);
                }

                foreach (VariableNode node in col.GetChildrenByType<VariableNode>())
                {
                    node.AppendConditionalRowClassInitializationCode(sb);
                }
                foreach (SDTVariableNode node in col.GetChildrenByType<SDTVariableNode>())
                {
                    node.AppendConditionalRowClassInitializationCode(sb);
                }
                foreach (ActionNode actionNode in col.GetChildrenByType<ActionNode>())
                {
                    actionNode.AppendConditionalRowClassInitializationCode(sb);
                }
            }
        }

        /// <summary>
        /// Funcion que genera el codigo para el check de todos.
        /// </summary>
        /// <param name="sb">Dnde se genera el codigo</param>
        [MethodImpl(MethodImplOptions.NoInlining)] internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            // TitleFormat is set to 1 before the HTML title is assigned.
            base.AppendLine(sb, string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
            // {0} is used twice: once as the variable reference and once inside the onClick call,
            // so the checkbox passes the variable's own name to checkallgrid. {1} is string.Empty,
            // so the generated class attribute is always empty. For a variable named V, the
            // onClick becomes checkallgrid(event,'V').
            base.AppendLine(sb, string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
        }

    }
}

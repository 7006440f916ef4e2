/*
 * Emits generated source text into a StringBuilder for a grid node of a web panel designer. Load
 * code writes a Do Case over the grid's conditional row classes. Each branch assigns the selection
 * column's class and each child column's conditional class for that row class, and a grid with no
 * row classes gets one unconditional pass. Refresh code can copy the order-by value and call the
 * hide/show columns subroutine before writing header-class and filter initialization. Both
 * class-writing paths write nothing unless HasConditionalRowOrCellClasses finds a column or row
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Items;
using Jalnora.Common.Collections;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParser;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Design;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These declarations register the controls, variables and events that generated code refers
    // to. Each one has a name pattern built from InternalName, so a grid named G yields names such
    // as GridTotal_G and Export_G.
    [ControlDef("GridFiltersUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}")]
    [NodeDefinition(NodeType = "Grid", DisableOptionsOnExport = false, ItemImageName = "LanviRa.Resources.Icons, Grid",
        ItemImageSourceType = typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
        InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}")]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}")]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}")]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.NoCode, "'ToggleContentView_{InternalName}'")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged")]
    [ControlDef("GridTotalsUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Writes class assignments only when some column or row has conditional classes. The case
        // order in the output follows the order of ConditionalRowClasses.ConditionalClasses.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode colsNode = GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(colsNode))
            {
                // this generates it even if no row classes are defined, it only checks for cells classes
                // if we had row classes defined, it's ok to generate it even without cell classes,
                // we set the value but it's not used on the grid viewer.
                if (HasConditionalRowClasses())
                {
                    // With two row classes R1 and R2, the output is Do Case, Case cond1,
                    // assignments using R1, Case cond2, assignments using R2, Otherwise,
                    // assignments with no row class, and EndCase.
                    sb.AppendLine("Do Case");

                    foreach (ConditionalThemeClass condClass in this.ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.AppendLine("Case " + condClass.ConditionExpression);
                        AppendChildConditionalClassCodeForRowClass(sb, condClass.ClassName);
                    }
                    sb.AppendLine("Otherwise");
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                    sb.AppendLine("EndCase");
                }
                else
                {
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                }
            }
        }

        // Writes one pass of class assignments for a single row class, where null means none. The
        // selection column comes first, then combos and actions found under the columns node, then
        // the grid's attribute, variable and SDT variable collections. Each item from those
        // collections is cast to its concrete node type before being passed on.
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            if (ShouldIncludeRowSelection())
            {
                List<string> allClasses = new List<string>();

                // The selected theme from the designer settings is always the first class, so the
                // selection column gets the theme even without a row class.
                allClasses.Add(((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().SelectedTheme);

                // A null or empty row class adds nothing, which is what the Otherwise branch and
                // the unconditional pass rely on.
                if (!string.IsNullOrEmpty(rowClass))
                {
                    allClasses.Add(rowClass);
                }
                // Each class is quoted and joined with a generated space literal. For theme T and
                // row class R this gives "T" + !" " + "R", while T alone gives just "T".
                string propValue = String.Join(" + !\" \" + ", allClasses.Select(cls => "\"" + cls + "\"").ToArray());

                sb.AppendLine("&" + this.PropertyName("ItemSelected") + ".ColumnClass = " + propValue);
            }
            GridColumnsNode colsNode = GetChildByType<GridColumnsNode>();

            foreach (ComboNode cmbNode in colsNode.GetChildrenByType<ComboNode>())
            {
                GenerateChildConditionalClassCode(cmbNode, sb, rowClass);
            }

            foreach (ActionNode actNode in colsNode.GetChildrenByType<ActionNode>())
            {
                GenerateChildConditionalClassCode(actNode, sb, rowClass);
            }

            foreach (IGridAttributeNode attNode in GridAttributes)
            {
                GenerateChildConditionalClassCode((AttributeNode)attNode, sb, rowClass);
            }

            foreach (IGridVariableNode varNode in GridVariables)
            {
                GenerateChildConditionalClassCode((VariableNode)varNode, sb, rowClass);
            }

            foreach (IGridSDTVariableNode varNode in GridSDTVariables)
            {
                GenerateChildConditionalClassCode((SDTVariableNode)varNode, sb, rowClass);
            }
        }

        // Returns true at the first attribute, SDT variable or variable column whose
        // ConditionalClasses object exists and whose list is not empty. Other column kinds are not
        // checked here, and if no column matches, the answer falls back to whether row classes
        // exist.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            foreach (BaseDesignerNode node in cols)
            {
                if (node is AttributeNode && ((AttributeNode)node).ConditionalClasses != null && !((AttributeNode)node).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
                if (node is SDTVariableNode && ((SDTVariableNode)node).ConditionalClasses != null && !((SDTVariableNode)node).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
                if (node is VariableNode && ((VariableNode)node).ConditionalClasses != null && !((VariableNode)node).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
            }
            if (HasConditionalRowClasses())
                return true;
            return false;
        }
        
        // Guards against both a null ConditionalRowClasses and a null inner list before checking
        // for emptiness.
        private bool HasConditionalRowClasses()
        {
            if (this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty())
                return true;
            return false;
        }

        // The order is fixed: the order-by copy first, then the hide/show call when runtime column
        // selection is allowed, then class initialization, and filter initialization last.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if(ShouldGenerateOrderByUserControl())
            {
                // Copies the grid's current OrderedBy property into the SelectedOrderBy variable,
                // so the order-by control starts from the active order.
                sb.AppendLine("&" + this.PropertyName("SelectedOrderBy") + " = &" + this.PropertyName("OrderedBy"));
            }
            if (AllowRuntimeColumnSelection)
            {
                sb.AppendLine("Do " + this.MethodName("HideShowColumns"));
            }

            AppendConditionalRowClassesInitializationCode(sb);

            AppendGridFiltersUCInitializationCode(sb);
        }

        // Uses the same emptiness check as the load code, so header and column class setup is
        // written exactly when load-time class code is. Unlike the load path, it reads every
        // column type directly from the columns node and uses the overload that takes no row
        // class.
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode colsNode = GetChildByType<GridColumnsNode>();

            if (!HasConditionalRowOrCellClasses(colsNode))
            {
                return;
            }

            if (ShouldIncludeRowSelection())
            {
                // Unlike the row-level ColumnClass, the header class is written as a ThemeClass:
                // reference to the selected theme rather than as a quoted string.
                sb.AppendLine("&" + this.PropertyName("ItemSelected") + ".ColumnHeaderClass = " + "ThemeClass:" + ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().SelectedTheme);
            }

            foreach (AttributeNode attNode in colsNode.GetChildrenByType<AttributeNode>())
            {
                GenerateChildConditionalClassCode(attNode, sb);
            }

            foreach (VariableNode varNode in colsNode.GetChildrenByType<VariableNode>())
            {
                GenerateChildConditionalClassCode(varNode, sb);
            }

            foreach (SDTVariableNode varNode in colsNode.GetChildrenByType<SDTVariableNode>())
            {
                GenerateChildConditionalClassCode(varNode, sb);
            }

            foreach (ActionNode actNode in colsNode.GetChildrenByType<ActionNode>())
            {
                GenerateChildConditionalClassCode(actNode, sb);
            }
        }

        // Sets TitleFormat on the selection column before assigning the title. The title is then
        // built as markup that holds a checkbox input.
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            sb.AppendLine(String.Format("&{0}.TitleFormat = 1", this.PropertyName("ItemSelected")));
            // Placeholder {0} appears twice: once to form the property reference and once, quoted,
            // as the argument passed to checkallgrid. Placeholder {1} fills the class attribute
            // with an empty string.
            sb.AppendLine(String.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.PropertyName("ItemSelected"), String.Empty));
        }
    }
}

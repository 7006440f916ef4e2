/*
 * Generates script text for a grid node in a web panel designer, appending it to a caller-supplied
 * StringBuilder. Column children (attributes, variables, SDT variables, actions and combos) are
 * found by path with SelectElements or by type under the GridColumnsNode child. Conditional theme
 * classes drive most of the output: load and refresh code first ask
 * HasConditionalRowOrCellClasses, then walk the column children in a fixed order. The collection
 * properties build a new collection on every read, so each read reflects the node's children at
 * that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.Common.Collections;

using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;
using GxVariable = Jalnora.Elderen.Common.Objects.Variable;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes register controls, methods and variables whose generated names come from
    // templates holding {InternalName}, so two grids with different internal names get distinct
    // names.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",
        typeof(Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
    [ControlDef("OrderByUC", ControlType_Enum.Combo, ControlVisibilityType_Enum.BackAndForm, "OrderByUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Combo, ControlVisibilityType_Enum.BackAndForm, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Regular, MethodVisibilityType_Enum.Form, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Form, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Form, "GridOrders_{InternalName}", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Regular, MethodVisibilityType_Enum.Form, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Back, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Form, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Form, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Form, "SelectedOrderBy_{InternalName}", true)]
    public class GridNode : BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses
    {
        #region Grid variables

        // All three outputs are lazy Where queries, so the filters run only when the caller
        // enumerates them. Attributes and SDT variables qualify when they are hideable and shown
        // on the grid. Variables must also not be shown as a control.
        public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();
            
            hideableSDTVars = cols.GetChildrenByType<SDTVariableNode>().Where(var=>!var.NotHideable && var.VariableProperties.ShowOnGrid);
            hideableAtts = cols.GetChildrenByType<AttributeNode>().Where(att=>!att.NotHideable && att.AttributeProperties.ShowOnGrid) ;	
            hideableVars =  cols.GetChildrenByType<VariableNode>().Where(var=>!var.NotHideable && !var.ShouldShowAsControl &&  var.VariableProperties.ShowOnGrid);			
        }

        // Emits each combo column's Load initialization in document order, passing an empty string
        // as the first argument.
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (ComboNode combo in this.SelectElements("Columns/Combo"))
            {
                IInitialize init = combo;
                sb.Append(init.Initialize(string.Empty, Event_Type.Load));
            }
        }

        // Returns grid variables of an SDT class whose name the script iterates. The pattern
        // matches "for each &Name" or "for each row inside &Name", and \b stops &Item from
        // matching &Items. Only {0} appears in the pattern, so only vn.Name is substituted. The
        // results are yielded lazily, so the regex runs while the caller enumerates.
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {                                                          
            string code = Script;
            string rowIfExpr = "for (each|each row inside)\\s*&{0}\\b";
            IEnumerable<IGridVariableNode> multiRowVarLeaves = GridVariables.Where(vn => vn.ClassForColumns._Type._Type == ClassType.SDT)
                                                                           .Where(vn => Regex.IsMatch(code, string.Format(rowIfExpr, vn.Name, vn.Parent.InternalName)));
            foreach (IGridVariableNode var in multiRowVarLeaves)
                yield return var;
        }

        // Builds a new collection on each get, so repeated reads inside loops rebuild it each
        // time.
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> vars = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode var in this.SelectElements("Columns/Variable"))
                {
                    vars.Add(var);
                }
                return vars;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> vars = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode var in this.SelectElements("Columns/SDTVariable"))
                {
                    vars.Add(var);
                }
                return vars;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> atts = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode att in this.SelectElements("Columns/Attribute"))
                {
                    atts.Add(att);
                }
                return atts;
            }
        }

        // The union path keeps Action and Combo columns together as initializable in-grid actions.
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                foreach (IInitialize action in this.SelectElements("Columns/Action | Columns/Combo"))
                {
                    actions.Add(action);
                }
                return actions;
            }
        }

        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }
        #endregion
        // Without row classes, cell-class code is emitted once with no row class. With row
        // classes, one Case branch is emitted per row class, plus an Otherwise branch with no row
        // class. For example, one class Odd with condition "&i > 1" gives "Do Case", "Case &i >
        // 1", Odd's cell code, "Otherwise", plain cell code and "EndCase".
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            if (HasConditionalRowOrCellClasses(GetChildByType<GridColumnsNode>()))
            {
                if (!HasConditionalRowClasses())
                {
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                }
                else
                {
                    sb.AppendLine("Do Case");
                    foreach(Jalnora.SELDAZO.Common.Types.ConditionalThemeClass conditionalClass in this.ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.AppendLine("Case " + conditionalClass.Condition);
                        AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.Name);
                    }
                    sb.AppendLine("Otherwise");
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                    sb.AppendLine("EndCase");
                }
            }
        }

        // A null or empty rowClass adds only the title-row class to the selection column. Children
        // are processed in this order: combos, actions, attributes, variables, then SDT variables.
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            bool hasMedia, hasMediaList, hasDocument;
            if (HasMultirrow(out hasMedia, out hasMediaList, out hasDocument))
            {
                List<string> conditions = new List<string>();
                conditions.Add(this.WebPanelDesignerSettings.ThemeClassesTitleRow);
                if (!string.IsNullOrEmpty(rowClass))
                {
                    conditions.Add(rowClass);
                }
                string condition;
                // With title class T, row class R and items name Items, this gives
                // &Items.CssClass('T') + !" " + &Items.CssClass('R'), so the class names are
                // joined by a space at run time.
                condition = string.Join(" + !\" \" + ", conditions.Select((c) => { return string.Format("&{0}.CssClass('{1}')", this.ItemsName, c); }).ToArray());
                sb.AppendLine(string.Format("&{0}.ColumnClass = {1}", GetVariableName("ItemSelected"), condition));
            }
            foreach (ComboNode combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
            {
                ProcessForClassCondition(combo, sb, rowClass);
            }
            foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                ProcessForClassCondition(action, sb, rowClass);
            }
            foreach (AttributeNode att in GridAttributes)
            {
                ProcessForClassCondition(att, sb, rowClass);
            }
            foreach (VariableNode var in GridVariables)
            {
                ProcessForClassCondition(var, sb, rowClass);
            }
            foreach (SDTVariableNode var in GridSDTVariables)
            {
                ProcessForClassCondition(var, sb, rowClass);
            }
        }

        // Returns true at the first hit: grid row classes, or any attribute, variable or SDT
        // variable column with a non-empty ConditionalThemeClasses. Variables shown as a control
        // are not counted. The `has` local is never assigned, so reaching the end returns false.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            bool has = false;
            if (HasConditionalRowClasses()) return true;
            foreach (BaseDesignerNode child in cols)
            {
                // The `is ConditionalThemeClasses` test guards the cast that follows. Other kinds
                // of ConditionalClasses values are treated as having no classes.
                if (child as AttributeNode != null && ((AttributeNode)child).AttributeProperties.ConditionalClasses != null && ((AttributeNode)child).AttributeProperties.ConditionalClasses is ConditionalThemeClasses && !((ConditionalThemeClasses)((AttributeNode)child).AttributeProperties.ConditionalClasses).ConditionalClasses.IsEmpty()) return true;
                if (child as VariableNode != null && !((VariableNode)child).ShouldShowAsControl && ((VariableNode)child).VariableProperties.ConditionalClasses != null  && ((VariableNode)child).VariableProperties.ConditionalClasses is ConditionalThemeClasses && !((ConditionalThemeClasses)((VariableNode)child).VariableProperties.ConditionalClasses).ConditionalClasses.IsEmpty()) return true;
                if (child as SDTVariableNode != null && ((SDTVariableNode)child).VariableProperties.ConditionalClasses != null && ((SDTVariableNode)child).VariableProperties.ConditionalClasses is ConditionalThemeClasses && !((ConditionalThemeClasses)((SDTVariableNode)child).VariableProperties.ConditionalClasses).ConditionalClasses.IsEmpty()) return true;
            }
            return has;
        }

        private bool HasConditionalRowClasses()
        {
            // A null holder, a null list and an empty list all count as "no row classes".
            return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // The SelectedOrderBy copy is emitted only when the order-by control is generated. The
        // HideShowColumns call is emitted only when runtime column selection is allowed.
        // Conditional class initialization is always appended last.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if ( this.ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableName("SelectedOrderBy"), GetVariableName("OrderedBy")));
            }
            if(this.AllowRuntimeColumnSelection)
                sb.AppendLine("Do " + GetSubName("HideShowColumns"));
            AppendConditionalRowClassesInitializationCode(sb);
        }

        // Unlike the load path, this visits no combos, and it orders actions after attributes,
        // variables and SDT variables. Actions go through ProcessActionForClassInitialization
        // rather than the variable routine.
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode cols = this.GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(cols))
            {
                bool hasMedia, hasMediaList, hasDocument;
                if (HasMultirrow(out hasMedia, out hasMediaList, out hasDocument))
                {
                    // The title-row class is set as the column header class only for multirow
                    // grids, matching the load path's ColumnClass.
                    sb.AppendLine(string.Format("&{0}.ColumnHeaderClass = ThemeClass:{1}", GetVariableName("ItemSelected"), this.WebPanelDesignerSettings.ThemeClassesTitleRow));
                }
                foreach (AttributeNode att in cols.GetChildrenByType<AttributeNode>())
                {
                    ProcessVariableForClassInitialization(att, sb);
                }
                foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
                {
                    ProcessVariableForClassInitialization(var, sb);
                }
                foreach (SDTVariableNode var in cols.GetChildrenByType<SDTVariableNode>())
                {
                    ProcessVariableForClassInitialization(var, sb);
                }
                foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
                {
                    ProcessActionForClassInitialization(action, sb);
                }
            }
        }

        // Sets TitleFormat to 1 and builds a checkbox title as a concatenated script string.
        // Format replaces both {0} occurrences with the item-selected variable name, so it is
        // passed quoted to checkallgrid. {1} is string.Empty, which leaves class="".
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
            sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
        }

        // Only Variable and SDTVariable columns are offered to the base variable generation.
        // Attributes and actions are excluded.
        public override IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Elderen.Common.Parts.VariablesPart varPart)
        {
            return base.GetVariables(varPart, this.SelectElements("Columns/Variable | Columns/SDTVariable"));
        }

        // Splits the comma list without trimming, so "Odd,Even" gives TableRow.Odd and
        // TableRow.Even, while "Odd, Even" keeps the space in " Even". An empty setting yields a
        // single "TableRow." entry.
        public string[] GetAvailableClasses()
        {
            return this.WebPanelDesignerSettings.ThemeClassesListRow.Split(',').Select(cn=>"TableRow." + cn).ToArray();
        }
    }
}

/*
 * Defines the designer node for a web grid: the class attributes declare the order-by and
 * column-selection components, variables and events, each named from the grid's InternalName. The
 * node gathers its column children (attributes, variables, SDT variables, actions and combos) from
 * the Columns element. It writes generated source text into a StringBuilder for the load, refresh
 * and check-all code. Load code wraps per-cell class assignments in a Do Case over the conditional
 * row classes. Refresh code syncs the order-by selection, runs column hiding and initializes
 * conditional classes. Both conditional paths emit nothing when no row or cell conditional classes
 * exist.
 */
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Parts;
using System.Diagnostics.CodeAnalysis;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The {InternalName} placeholder in these name templates ties each declared control, variable
    /// and event to this grid, so grids named GridA and GridB get distinct names such as
    /// OrderByUC_GridA and OrderByUC_GridB.
    /// </summary>
    [NodeDefinitionAttribute("Grid", false, typeof(Icons), "Grid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("OrderByUC", ControlType_Enum.Web_Component, ControlVisibilityType_Enum.EventOnly, "OrderByUC_{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.EventOnly, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Web_Component, ControlVisibilityType_Enum.EventOnly, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.EventOnly, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.EventOnly, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.EventOnly, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.EventOnly, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineOnly, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EventOnly, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.EventOnly, "'E_HideShowColumns({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator,
        IGetAvailableConditionalColumnClasses
    {
        // Emits the load-time initialization of each combo column; action columns are not included
        // here.
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize comb in SelectElements("Columns/Combo"))
            {
                sb.AppendLine(comb.Initialize(string.Empty, Event_Type.Load));
            }
        }
        // Yields multi-row plain variables first and then multi-row SDT variables, both taken from
        // the GridColumnsNode child; the iterator runs lazily, so the children are read only when
        // the caller enumerates.
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode multVar in this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where( var=> var.IsMultiRow)) 
            {
                yield return multVar;
            }
            foreach (IGridVariableNode multSDTVar in this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.IsMultiRow))
            {
                yield return multSDTVar;
            }
        }

        // The three results are lazy Where queries, so hideability is checked each time the caller
        // enumerates them.
        public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            // Attributes and SDT variables count as hideable unless Hideable is explicitly set to
            // false, so an unset value means hideable.
            hideableAtts = this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => !att.HideableSpecified || (att.HideableSpecified && att.Hideable));
            hideableSDTVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => !var.HideableSpecified || (var.HideableSpecified && var.Hideable));
            // Plain variables need Hideable to be true, must support the data provider property
            // and must not be composite, so for them an unset Hideable is not enough.
            hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.SupportsDataProviderProperty && !var.IsComposite && var.Hideable);
        }

        // Builds a new collection from the Columns/Variable elements on every access, so reads
        // inside loops query the tree again, and adding to the result leaves the node unchanged.
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode var in SelectElements("Columns/Variable"))
                {
                    variables.Add(var);
                }
                return variables;
            }
        }

        // Rebuilt from the Columns/SDTVariable elements on every access, like GridVariables.
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> SDTvariables = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode var in SelectElements("Columns/SDTVariable"))
                {
                    SDTvariables.Add(var);
                }
                return SDTvariables;
            }
        }

        // Rebuilt from the Columns/Attribute elements on every access;
        // AppendChildConditionalClassCodeForRowClass iterates this result.
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode att in SelectElements("Columns/Attribute"))
                {
                    attributes.Add(att);
                }
                return attributes;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                // The union path collects action and combo columns into one list.
                foreach (IInitialize action in SelectElements("Columns/Action | Columns/Combo"))
                {
                    actions.Add(action);
                }
                return actions;
            }
        }
        // Returns true unconditionally for this grid type.
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }
        // Example: with row conditions C1 → class R1 and C2 → class R2, the output is Do Case,
        // Case C1, the cell code for R1, Case C2, the cell code for R2, Otherwise, the cell code
        // with no row class, EndCase.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode cols = this.GetChildByType<GridColumnsNode>();
            if (!HasConditionalRowOrCellClasses(cols))
                return;

            if (HasConditionalRowClasses())
            {
                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass themeClass in ConditionalRowClasses.ConditionalClasses)
                {
                    sb.AppendLine($"Case {themeClass.Condition}");
                    AppendChildConditionalClassCodeForRowClass(sb, themeClass.ThemeClass);
                }
                sb.AppendLine("Otherwise");
            }

            // Runs with a null row class. It forms the Otherwise branch when row conditions exist,
            // and the whole output when only cell classes are conditional.
            AppendChildConditionalClassCodeForRowClass(sb, null);

            if (HasConditionalRowClasses())
            {
                sb.AppendLine("EndCase");
            }
        }

        // Writes the cell-class assignments for one row class, which is null for the default row.
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            if (HasMultirrow(out bool multiRowVariableExist, out bool multiRowSDTVariableExist, out bool multiRowEnabledVariableExist))
            {
                List<string> classes = new List<string>();
                classes.Add(GridDesignerSettings.GridThemeClass);
                if (!String.IsNullOrEmpty(rowClass))
                    classes.Add(rowClass);
                // With grid theme class G and row class R this gives 'G' + !" " + 'R', so the
                // generated code concatenates both names with a space; a null or empty rowClass
                // leaves just 'G'.
                string classConstruction = string.Join(" + !\" \" + ", classes.Select(s => $"'{s}'").ToArray());
                sb.AppendLine($"&{GridVar.ItemSelected}.ColumnClass = {classConstruction}");
            }

            // Cell-class code is emitted for combos, actions, attributes, variables and SDT
            // variables in that fixed order. Each node must implement IAppendCellClass, or the
            // cast throws InvalidCastException.
            foreach (ComboNode combo in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
            {
                ((IAppendCellClass)combo).AppendCellClass(sb, rowClass);
            }

            foreach (ActionNode action in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                ((IAppendCellClass)action).AppendCellClass(sb, rowClass);
            }

            foreach (AttributeNode att in this.GridAttributes)
            {
                ((IAppendCellClass)att).AppendCellClass(sb, rowClass);
            }

            foreach (VariableNode var in this.GridVariables)
            {
                ((IAppendCellClass)var).AppendCellClass(sb, rowClass);
            }

            foreach (SDTVariableNode var in this.GridSDTVariables)
            {
                ((IAppendCellClass)var).AppendCellClass(sb, rowClass);
            }
        }


        // Ignores multi-row variables and never checks action or combo columns. A grid whose only
        // conditional classes are on those columns therefore gets no conditional code from either
        // caller.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (this.HasConditionalRowClasses())
                return true;

            foreach (BaseDesignerNode col in cols)
            {
                if (col is AttributeNode && ((AttributeNode)col).ConditionalClasses != null && !((AttributeNode)col).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
                else if (col is VariableNode && !((VariableNode)col).IsMultiRow && ((VariableNode)col).ConditionalClasses != null && !((VariableNode)col).ConditionalClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }

                else if (col is SDTVariableNode && ((SDTVariableNode)col).ConditionalClasses != null && !((SDTVariableNode)col).ConditionalClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }

            }

            return false;
        }


        private bool HasConditionalRowClasses()
        {
            // Null-safe at both levels, so a grid with no row class configuration counts as having
            // none.
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // Refresh steps run in order: order-by sync, column hiding, then conditional class
        // initialization.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                // Copies the current ordering into the variable declared for the order-by control,
                // so the two stay in step after each refresh.
                sb.AppendLine($"&{GridVar.SelectedOrderBy} = &{GridVar.OrderedBy}");
            }

            // Calls the HideShowColumns subroutine only when users may pick columns at run time.
            if (AllowRuntimeColumnSelection)
                sb.AppendLine("Do " + HideShowColumns);

            AppendConditionalRowClassesInitializationCode(sb);
        }

        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode cols = this.GetChildByType<GridColumnsNode>();

            if (!HasConditionalRowOrCellClasses(cols))
                return;

            // Only the outs' presence matters here; the individual flags are not used.
            if (HasMultirrow(out bool multiRowVariableExist, out bool multiRowSDTVariableExist, out bool multiRowEnabledVariableExist))
            {
                // The header gets the plain grid theme class, with no row class added.
                sb.AppendLine($"&{GridVar.ItemSelected}.ColumnHeaderClass = ThemeClass:{GridDesignerSettings.GridThemeClass}");
            }

            // Combo columns get no initialization call here, unlike the cell-class pass used at
            // load.
            foreach (AttributeNode att in cols.GetChildrenByType<AttributeNode>())
            {
                ((IConditionalNode)att).AppendConditionalNodeInitializationCode(sb);
            }

            foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
            {
                ((IConditionalNode)var).AppendConditionalNodeInitializationCode(sb);
            }

            foreach (SDTVariableNode var in cols.GetChildrenByType<SDTVariableNode>())
            {
                ((IConditionalNode)var).AppendConditionalNodeInitializationCode(sb);
            }

            foreach (ActionNode act in cols.GetChildrenByType<ActionNode>())
            {
                ((IConditionalNode)act).AppendConditionalNodeInitializationCode(sb);
            }
        }

        // Sets TitleFormat before Title.
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GridVar.ItemSelected));
            // The title is an HTML checkbox whose onClick passes the ItemSelected name, in single
            // quotes, to checkallgrid; the string is built from concatenated generator string
            // literals.
            sb.AppendLine(String.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GridVar.ItemSelected, String.Empty));
        }

        // Passes the base variables through unchanged and adds none of its own.
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (FormVariable var in base.GetVariables(varPart))
            {
                yield return var;
            }
        }

        // Splits the configured comma-separated list without trimming, so "A, B" yields "A" and "
        // B"; the Select is an identity projection.
        public string[] GetAvailableClasses()
        {
            return GridDesignerSettings.ConfiguredThemeClasses.Split(',').Select(s => s).ToArray();
        }
    }
}

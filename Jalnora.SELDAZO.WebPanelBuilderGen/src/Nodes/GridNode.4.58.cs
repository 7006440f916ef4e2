/*
 * Turns a grid node in the web panel designer into lines of generated code, which it appends to a
 * caller's StringBuilder. Its columns are the children of its GridColumnsNode child, reached
 * through SelectElements paths or GetChildByType. Load code checks for conditional row or cell
 * classes first. It then wraps per-column class code in a Do Case with one branch per row
 * condition, and each branch runs AppendChildConditionalClassCodeForRowClass. Refresh code adds
 * order-by and column-hiding lines, then each column's conditional class assignments. The current
 * theme and color classes come from the WebPanelDesignerSettings of the owning FormDesignerPart.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Resources;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controlador;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute declares a logical name and a name template that holds an {InternalName}
    // placeholder. The code below looks these names up by logical name, for example
    // GetMethodName("HideShowColumns") in the refresh code.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName")]
    [MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, @"SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Binding, MethodVisibilityType_Enum.Private, @"OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Binding, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Binding, MethodVisibilityType_Enum.Private, @"{InternalName}.OnLineActivate", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, @"OrderByUC_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]

    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        // Builds three separate filters over the grid's columns. Attributes and variables must be
        // output-only and marked by IsAllowHisdenColumn, and variables must also not be
        // parameters. SDT variables use IsAllowHideColumns instead. The Where filters are
        // deferred, so they run against the column children only when the caller enumerates them.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.IsOutputOnly && att.IsAllowHisdenColumn);
            hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.IsOutputOnly && !var.IsParameter && var.IsAllowHisdenColumn);
            hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.IsOutputOnly && var.IsAllowHideColumns);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void LoadComboActions(StringBuilder sb)
        {
            // Appends the Load-event initialization of every Combo column, in document order. Each
            // combo gets an empty string and a null third argument.
            foreach (IInitialize initialize in SelectElements(@"Columns/Combo"))
            {
                sb.Append(initialize.Initialize(string.Empty, Event_Type.Load, null));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            // Written as an iterator, so the SDT variable columns are selected only when the
            // result is enumerated.
            foreach (SDTVariableNode sdtvar in SelectElements(@"Columns/SDTVariable"))
                yield return sdtvar;
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Each access builds a new collection from the current Variable columns. Changing
                // the returned collection leaves the node's children unchanged, and every call to
                // AppendChildConditionalClassCodeForRowClass rebuilds it.
                BaseCollection<IGridVariableNode> col = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode var in SelectElements(@"Columns/Variable"))
                {
                    col.Add(var);
                }
                return col;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridSDTVariableNode> col = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode var in SelectElements(@"Columns/SDTVariable"))
                {
                    col.Add(var);
                }
                return col;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridAttributeNode> col = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode var in SelectElements(@"Columns/Attribute"))
                {
                    col.Add(var);
                }
                return col;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IInitialize> col = new BaseCollection<IInitialize>();
                // The union path gathers Action and Combo columns together, because both act as
                // in-grid actions that need initialization.
                foreach (IInitialize var in SelectElements(@"Columns/Action | Columns/Combo"))
                {
                    col.Add(var);
                }
                return col;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override bool HandlesOrderSelectionInGrid()
        {
            // Returns true in every case, telling the base grid logic that this node does its own
            // order selection.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void  AppendSpecificLoadCode(System.Text.StringBuilder sb)
        {
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();
            // Nothing is emitted unless a row class or some column cell class is conditional. With
            // two row conditions c1 and c2, the output is Do Case, Case c1, child code for its
            // class, Case c2, child code for its class, Otherwise, child code with null, EndCase.
            // If only cell classes exist, the child code is emitted once with a null row class.
            if (HasConditionalRowOrCellClasses(cols))
            {
                if (HasConditionalRowClasses())
                {
                    sb.AppendLine("Do Case");
                    foreach (ConditionalThemeClass cond in ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.AppendLine("Case " + cond.Condition);
                        AppendChildConditionalClassCodeForRowClass(sb, cond.ThemeClass);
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

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
			// With a multirow selection column, its ColumnClass joins the theme class and the row
			// class. Theme T and row class R give ThemeClass:T + !" " + ThemeClass:R, while a null
			// or empty rowClass leaves only ThemeClass:T.
			bool hasMR, hasHeader, hasSubheader;
			if (HasMultirrow(out hasMR, out hasHeader, out hasSubheader))
			{
				List<string> exp = new List<string>();
				exp.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().CurrentTheme);
				if (!string.IsNullOrEmpty(rowClass))
					exp.Add(rowClass);
				string classes = string.Join(" + !\" \" + ", exp.Select(c => "ThemeClass:" + c).ToArray());
				sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + classes);
			}

            // Each column kind then appends its own code for the same row class, in this order:
            // combos, actions, attributes, variables, SDT variables.
            foreach (ComboNode combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
				combo.AppendConditionalClassCodeForRowClass(sb, rowClass);

            foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				action.AppendConditionalClassCodeForRowClass(sb, rowClass);

			foreach (AttributeNode att in GridAttributes)
				att.AppendConditionalClassCodeForRowClass(sb, rowClass);

            foreach (VariableNode var in GridVariables)
				var.AppendConditionalClassCodeForRowClass(sb, rowClass);

			foreach (SDTVariableNode var in GridSDTVariables)
				var.AppendConditionalClassCodeForRowClass(sb, rowClass);
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			// Row classes alone are enough to return true. Otherwise the scan stops at the first
			// attribute, non-parameter variable or SDT variable column with a non-empty
			// conditional class list. Combo and action columns are not inspected.
			if (HasConditionalRowClasses())
				return true;

			bool ret = false;
			foreach (BaseDesignerNode node in cols.Children)
			{
				if (node is AttributeNode && (node as AttributeNode).ConditionalClasses != null && !(node as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					ret = true;
					break;
				}

				if (node is VariableNode && !(node as VariableNode).IsParameter && (node as VariableNode).ConditionalClasses != null && !(node as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					ret = true;
					break;
				}

				if (node is SDTVariableNode && (node as SDTVariableNode).ConditionalClasses != null && !(node as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					ret = true;
					break;
				}
			}

			return ret;
		}

	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	    private bool HasConditionalRowClasses()
	    {
		    // Checks for null at both levels before testing for emptiness, so a grid with no row
		    // class settings reads as having none.
		    return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null &&
		           !ConditionalRowClasses.ConditionalClasses.IsEmpty();
	    }

	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(System.Text.StringBuilder sb)
        {
            // The lines are emitted in a fixed order: the order-by assignment when the order-by
            // user control is generated, then the column hide/show subroutine call when runtime
            // column selection is allowed, then the conditional class setup.
            if(ShouldGenerateOrderByUserControl())
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableName("SelectedOrderBy"), GetVariableName("OrderedBy")));
            if (AllowRuntimeColumnSelection)
                sb.AppendLine(@"Do " + GetMethodName("HideShowColumns"));
            AppendConditionalRowClassesInitializationCode(sb);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
	        GridColumnsNode cols = GetChildByType<GridColumnsNode>();
			// Uses the same test as the load code, so class assignments are emitted only for grids
			// where load code also was.
			if (HasConditionalRowOrCellClasses(cols))
			{
				bool hasMR, hasHeader, hasSubheader;
				// The multirow column header gets only the theme class. Row conditions are not
				// involved here.
				if (HasMultirrow(out hasMR, out hasHeader, out hasSubheader))
					sb.AppendLine(@"&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().CurrentTheme);

				foreach (AttributeNode att in cols.GetChildrenByType<AttributeNode>())
					att.AppendConditionalClassAssignment(sb);

				// This loop takes every variable column, including parameters, although parameters
				// do not count when HasConditionalRowOrCellClasses decides whether to emit.
				foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
					var.AppendConditionalClassAssignment(sb);

				foreach (SDTVariableNode var in cols.GetChildrenByType<SDTVariableNode>())
					var.AppendConditionalClassAssignment(sb);

				// Action columns are covered but combos are not, unlike the load code path.
				foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
					action.AppendConditionalClassAssignment(sb);
			}
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			// Sets TitleFormat before Title, so the multirow column title becomes an HTML
			// checkbox. Its onClick passes the quoted ItemSelected variable name to checkallgrid,
			// and the class attribute is left empty by string.Empty.
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")) );
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"),string.Empty));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Only output-direction combos and all action columns supply form variables. Each
            // node's variables are flattened lazily into one sequence.
            foreach (ControlNode node in SelectElements(@"Columns/Combo[direction()='out'] | Columns/Action"))
                foreach (FormVariable variable in node.GetVariables(varPart))
                    yield return variable;
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated ColorClass setting and trims each entry, so "a, b ,c"
			// yields a, b and c as conditional classes a column can pick.
			return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ColorClass.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
		}
    }
}

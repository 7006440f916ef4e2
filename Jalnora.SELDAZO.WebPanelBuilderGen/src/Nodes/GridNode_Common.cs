/*
 * Collects the grid's column children by kind and exposes them to the shared grid base class. The
 * collections are rebuilt from SelectElements paths on every property access. GetHideableColumns
 * feeds the column-selection and save code. AppendSpecificLoadCode emits per-row load code for
 * conditional row and cell classes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class GridNode : BaseGridNode, IGrid
	{
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// A column is hideable only when it is visible and allows hiding at runtime. Variables
			// used as grid checkboxes are also excluded, and SDT variables get no checkbox test.
			// The results are deferred LINQ queries, evaluated only when enumerated.
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.Visible && !var.IsGridCheckbox && var.AllowHideAtRuntime);
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.Visible && var.AllowHideAtRuntime);
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.Visible && att.AllowHideAtRuntime);
		}

		#region multi select
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach(SDTVariableNode svar in this.SelectElements("MultiSelect/StructureVariable"))
				yield return svar;
		}
		#endregion

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// A new collection is built on each get, so adding to the returned collection does
				// not change the node.
				BaseCollection<IGridVariableNode> vars = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode att in this.SelectElements("Columns/Variable"))
					vars.Add(att);
				return vars;
			}
		}


		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> vars = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode att in this.SelectElements("Columns/SDTVariable"))
					vars.Add(att);
				return vars;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> vars = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in this.SelectElements("Columns/Attribute"))
					vars.Add(att);
				return vars;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> list = new BaseCollection<IInitialize>();
				// The union path gathers both actions and combos into one list.
				foreach (IInitialize action in SelectElements("Columns/Action | Columns/Combo"))
				{
					list.Add(action);
				}
				return list;
			}
		}


		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;//Web Grid Order´s are hanled always by the grid format
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode columnNode = base.GetChildByType<GridColumnsNode>();
			if(this.HasConditionalRowOrCellClasses(columnNode))
			{
				// With cell classes but no row classes, the child class code is appended once with
				// a null row class and no Do Case wrapper.
				if (!this.HasConditionalRowClasses())
				{
					AppendChildConditionalClassCodeForRowClass(sb, null);
					return;
				}

				// Each row condition becomes a Case. Otherwise passes a null class, so rows that
				// match no condition still get the child cell code. Two conditions produce Do
				// Case, Case c1, child code, Case c2, child code, Otherwise, child code, EndCase.
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass className in this.ConditionalRowClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + className.Condition);
					AppendChildConditionalClassCodeForRowClass(sb, className.ClassName);
				}
				sb.AppendLine("Otherwise");
				AppendChildConditionalClassCodeForRowClass(sb, null);
				sb.AppendLine("EndCase");
			}
		}
	}
}

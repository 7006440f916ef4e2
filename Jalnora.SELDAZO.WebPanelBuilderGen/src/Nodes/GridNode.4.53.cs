/*
 * Generates the code text for a grid on a web panel, drawing its columns (attributes, variables,
 * SDT variables, actions and combos) from the single GridColumnsNode child. Load code wraps
 * per-column output in a Do Case over the grid's conditional row classes, and refresh code handles
 * order-by state, runtime column hiding and conditional class setup. Column lists are either
 * rebuilt on each property read or returned as lazy LINQ queries. Generated lines are appended to
 * a caller-supplied StringBuilder.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control, variable and method definitions below all embed {InternalName} in their name
	/// patterns, so the generated names are tied to this grid's internal name.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), 
		InternalNameVisible = true,
		InternalNameDescription ="Name",
		CaptionProperties = "InternalName")
	]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// The three results are deferred LINQ queries, so the filters run only when the caller
		// enumerates them, against the column children present at that time.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableSDTVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => this.IsHideable(var) && IsSdtVariableSupported(var));
			hideableAtts = this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => this.IsHideable(att) && this.IsAttributeSupported(att));
			// Variables are also dropped when IsUnobtainableVar holds; because && short-circuits,
			// IsHideable is only consulted for supported, obtainable variables.
			hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => this.IsVariableSupported(var) && !IsUnobtainableVar(var) && this.IsHideable(var));
		}

		// Each Combo column contributes its Load-event initialization text, with an empty first
		// argument and null third argument, in the order SelectElements returns them.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize initialize in this.SelectElements("Columns/Combo"))
				sb.Append(initialize.Initialize(String.Empty, Event_Type.Load, null));
		}
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Lazy filter: only SDT variable columns for which IsMultirowSdt is true are yielded,
			// then exposed through the grid variable interface.
			return this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(x => IsMultirowSdt(x)).Cast<IGridVariableNode>();
		}

		// Each read builds a new collection from the Columns/Variable children, so adding to or
		// removing from the result does not change the grid's children.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode var in this.SelectElements("Columns/Variable"))
					variables.Add(var);
				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode var in this.SelectElements("Columns/SDTVariable"))
					variables.Add(var);
				return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in this.SelectElements("Columns/Attribute"))
					attributes.Add(att);
				return attributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				// The union path collects Action and Combo columns into one collection.
				foreach (IInitialize iinit in this.SelectElements("Columns/Action | Columns/Combo"))
					actions.Add(iinit);
				return actions;
			}
		}

		// This grid always reports that it handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
		// Nothing is emitted unless the grid or at least one column has conditional classes. With
		// row classes A and B the output is Do Case, Case A plus column code using A's Code, Case
		// B plus column code using B's Code, Otherwise plus column code with no row class, then
		// EndCase. With cell classes only, the column code is emitted once with no row class.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			var cols = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(cols))
			{
				if (HasConditionalRowClasses())
				{
					AppendLine(sb, "Do Case");
					foreach (ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
					{
						AppendLine(sb, "Case " + GetCaseValue(conditionalClass));
						AppendChildConditionalClassCodeForRowClass(sb, (string)conditionalClass.Code);
					}
					AppendLine(sb, "Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					AppendLine(sb, "EndCase");
				}
				else
				{
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}

		// Column code is appended in a fixed order: combos, actions, attributes, variables, then
		// SDT variables, each receiving the same rowClass; a null rowClass means no row class
		// applies.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			bool isMultirrow, multirow1, multirow2;
			if (HasMultirrow(out isMultirrow, out multirow1, out multirow2))
			{
				List<string> colors = new List<string>();
				colors.Add((this.GetSettingsProperties<WebPanelDesignerSettings>()).GridMultiColors);
				if (!string.IsNullOrEmpty(rowClass))
					colors.Add(rowClass);
				// With GridMultiColors set to X and rowClass Y the expression is X + !" " + Y;
				// with an empty rowClass it is just X.
				string colorExpr = string.Join(" + !\" \" + ", colors.Select(x => (string)x).ToArray());
				AppendLine(sb, "&" + this.GetVariableName("ItemSelected") + ".ColumnClass = " + colorExpr);
			}

			foreach (var combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
				AppendCode(combo, sb, rowClass);

			foreach (var action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				AppendCode(action, sb, rowClass);

			foreach (var attribute in GridAttributes)
				AppendCode((AttributeNode)attribute, sb, rowClass);

			foreach (var variable in GridVariables)
				AppendCode((VariableNode)variable, sb, rowClass);

			foreach (var variable in GridSDTVariables)
				AppendCode((SDTVariableNode)variable, sb, rowClass);
		}

		// Row-level classes are checked first and the scan stops at the first column with a
		// non-empty conditional class list; unobtainable variables are never considered, and a
		// null ConditionalClasses counts as none.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;

			foreach (var child in cols.Columns)
			{
				if (child is AttributeNode)
				{
					var att = (AttributeNode)child;
					if (att.ConditionalClasses != null && !att.ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
				if (child is VariableNode && !IsUnobtainableVar((VariableNode)child))
				{
					var variable = (VariableNode)child;
					if (variable.ConditionalClasses != null && !variable.ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
				if (child is SDTVariableNode)
				{
					var sdtVariable = (SDTVariableNode)child;
					if (sdtVariable.ConditionalClasses != null && !sdtVariable.ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
			}
			return false;
		}

		// Both the wrapper and its inner list must be non-null, and the list non-empty.
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && 
				!ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}
		// Order matters in the emitted refresh code: the selected order-by is copied from the
		// OrderedBy variable first, then the HideShowColumns subroutine is called when runtime
		// column selection is allowed, then conditional class setup runs.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
				AppendLine(sb, "&" + this.GetVariableName("SelectedOrderBy") + " = &" + this.GetVariableName("OrderedBy"));
			if (AllowRuntimeColumnSelection)
			{
				AppendLine(sb, "Do " + this.GetMethodName("HideShowColumns"));
			}
			AppendConditionalRowClassesInitializationCode(sb);
		}

		// Uses the same gate as the load code, so class setup appears only when some conditional
		// class exists; the multirow header class is set before per-column classes, which follow
		// in the order attributes, variables, SDT variables, actions.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			var cols = this.GetChildByType<GridColumnsNode>();
			if (!HasConditionalRowOrCellClasses(cols))
				return;

			bool isMultirrow, multirow1, multirow2;
			if (HasMultirrow(out isMultirrow, out multirow1, out multirow2))
				AppendLine(sb, "&" + this.GetVariableName("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + (this.GetSettingsProperties<WebPanelDesignerSettings>()).GridMultiColors);

			foreach (var att in cols.GetChildrenByType<AttributeNode>())
				AppendConditionalClasses(att, sb);

			foreach (var variable in cols.GetChildrenByType<VariableNode>())
				AppendConditionalClasses(variable, sb);

			foreach (var sdtvariable in cols.GetChildrenByType<SDTVariableNode>())
				AppendConditionalClasses(sdtvariable, sb);

			foreach (var action in cols.GetChildrenByType<ActionNode>())
				AppendConditionalClasses(action, sb);
		}

		// TitleFormat 1 is set before Title is assigned an HTML checkbox; its onClick passes the
		// ItemSelected variable name, quoted, to checkallgrid, and its class attribute is left
		// empty.
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			AppendLine(sb, String.Format("&{0}.TitleFormat = 1", this.GetVariableName("ItemSelected")));
			AppendLine(sb, string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableName("ItemSelected"), String.Empty));
		}

		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return base.GetVariables(varPart);
		}

		// The GridDefaultPossibleClasses setting is split on commas without trimming, so "A, B"
		// yields "A" and " B".
		public string[] GetAvailableClasses()
		{
			return ((this.GetSettingsProperties<WebPanelDesignerSettings>()).GridDefaultPossibleClasses).Split(',').Select(x => x).ToArray();
		}
	}
}

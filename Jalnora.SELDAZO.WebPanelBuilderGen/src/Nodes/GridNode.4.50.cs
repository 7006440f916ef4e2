/*
 * Describes a grid node for a web panel designer and writes the GeneXus-style source text that the
 * grid's Load and Refresh events need. The base grid node pulls columns through the typed
 * collection properties, each rebuilt from the Columns child on every read, and calls the override
 * hooks to add grid-specific code to a shared StringBuilder. Conditional style code has two parts.
 * Refresh writes header and initialization lines. Load writes per-row class assignments, wrapped
 * in a Do Case over row conditions when any exist. Both parts run only when a row class or a cell
 * class is present.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template uses {InternalName}, so two grids on one panel get distinct members; for
	// a grid named Grid1 the GridOrder variable becomes GridOrder_Grid1.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("OrderByUC", ControlType_Enum.MODULE_USER_CONTROL, ControlVisibilityType_Enum.DYNAMIC, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.MODULE_USER_CONTROL, ControlVisibilityType_Enum.DYNAMIC, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.TypesView , "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.TypesView, "GridOrders_{InternalName}" , true)]
	[MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public , "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public , "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.TypesView, "SelectedOrderBy_{InternalName}" , true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
				
		// The out sequences are lazy LINQ queries, so the filters run again each time a caller
		// enumerates them. Hyperlink attributes and variables are excluded, as are variables whose
		// keyword is "Log". SDT variables must also carry the hideable keyword.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.Control != I_Controls.HYPERLINK && (att.HideableOptions.Value.ToString() == LanviRa.Constants.GRID_COLUMNS_HIDEABLE_OPTIONS_HIDEABLE));
			hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.Control != I_Controls.HYPERLINKVAR && var.Keyword.Value.GetStringValue() != "Log" && (var.HideableOptions.Value.ToString() == LanviRa.Constants.GRID_COLUMNS_HIDEABLE_OPTIONS_HIDEABLE));
			hideableSDTVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => (var.Keyword.Value.ToString() == Keywords.KEYWORD_HIDEABLE && var.HideableOptions.Value.ToString() == LanviRa.Constants.GRID_COLUMNS_HIDEABLE_OPTIONS_HIDEABLE));
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each combo column writes its own Load-event initialization, with an empty string and
			// null context arguments.
			foreach (IInitialize combos in this.SelectElements("Columns/Combo"))
			{
				sb.Append(combos.Initialize(String.Empty, Event_Type.Load, null, null));
			}
		}

		// This grid has no multirow SDT variables, so the sequence is always empty.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{		
			{
				yield break;
			}
		}
		// A new collection is built on every read. The foreach casts each selected element to
		// VariableNode, so an element of another type would throw.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{ 
			get
				{
					BaseCollection<IGridVariableNode> result = new BaseCollection<IGridVariableNode>();
					foreach (VariableNode var in this.SelectElements("Columns/Variable"))
					{
						result.Add(var);
					}
					return result;
				}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode var in this.SelectElements("Columns/SDTVariable"))
				{
					result.Add(var);
				}
				return result;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> result = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode var in this.SelectElements("Columns/Attribute"))
				{
					result.Add(var);
				}
				return result;
			}
		}


		// The union path collects both action and combo columns, in the order SelectElements
		// returns them.
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
			    BaseCollection<IInitialize> result = new BaseCollection<IInitialize>();
				foreach (IInitialize act in this.SelectElements("Columns/Action | Columns/Combo"))
				{
					result.Add(act);
				}
				return result;
			}
		}

		// Tells the base node that order selection is handled inside this grid.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode cols = this.GetChildByType<GridColumnsNode>();
			// Nothing is written unless a row class or a non-empty cell class exists, which keeps
			// the Load event free of class code.
			if (HasConditionalRowOrCellClasses(cols))
			{
				if(HasConditionalRowClasses())
				{
					// With two row conditions this writes two Case branches plus Otherwise, so the
					// child class code is written three times. The Otherwise branch passes null,
					// and cells then keep only their own classes.
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass rowClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + rowClass.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, rowClass.ThemeClass);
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
		
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			bool hasConditionalVars, hasConditionalSDTVars, hasConditionalCombos;
			// The out flags are not read here. Only the boolean result decides whether a
			// ColumnClass line is written.
			if (this.HasMultirrow(out hasConditionalVars, out hasConditionalSDTVars, out hasConditionalCombos))
			{
				List<string> classes = new List<string>();
				classes.Add("ThemeClass:" + ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().GridColumnClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				// With the setting "Col" and a row class "Red", the expression is ThemeClass:Col +
				// !" " + Red. The row class is inserted as given, without a prefix.
				string columnClass = string.Join(" + !\" \" + ", classes.Select(clazz => clazz).ToArray());
				sb.AppendLine("&" + this.GetVariableName("ItemSelected") + ".ColumnClass = " + columnClass);
			}
			foreach (ComboNode combo in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				combo.GenerateConditionalClassChange(sb, rowClass);
			}
			foreach (ActionNode action in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				action.GenerateConditionalClassChange(sb, rowClass);
			}
			// GridAttributes, GridVariables and GridSDTVariables rebuild their collections on each
			// call, so every row-class branch builds them again.
			foreach (AttributeNode att in GridAttributes)
			{
				att.GenerateConditionalClassChange(sb, rowClass);
			}
			foreach (VariableNode var in GridVariables)
			{
				var.GenerateConditionalClassChange(sb, rowClass);
			}
			foreach (SDTVariableNode var in GridSDTVariables)
			{
				var.GenerateConditionalClassChange(sb, rowClass);
			}
		}

		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;
			// Only attribute, variable and SDT variable children are checked. A variable with
			// IsHidden set does not count even when it has conditional classes.
			foreach (BaseDesignerNode var in cols.Children)
			{
				if ((var as AttributeNode) != null && (var as AttributeNode).ConditionalClasses != null && !(var as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
				if ((var as VariableNode) != null && !(var as VariableNode).IsHidden && (var as VariableNode).ConditionalClasses != null && !(var as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
				if ((var as SDTVariableNode) != null && (var as SDTVariableNode).ConditionalClasses != null && !(var as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
			}
			return false;
		}

		private bool HasConditionalRowClasses()
		{
			// A null holder, a null list and an empty list all count as having no row classes.
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// The order is fixed: first sync the order-by control's selection, then run the hide/show
		// subroutine, then reset conditional classes before the Load code applies them again.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (this.ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine("&" + this.GetVariableName("SelectedOrderBy") + " = &" + this.GetVariableName("OrderedBy"));
			}
			if (this.AllowRuntimeColumnSelection)
			{
				sb.AppendLine("Do " + this.GetMethodName("HideShowColumns"));
			}
			AppendConditionalRowClassesInitializationCode(sb);
		}

		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = this.GetChildByType<GridColumnsNode>();
			if (this.HasConditionalRowOrCellClasses(cols))
			{
				bool hasConditionalVars, hasConditionalSDTVars, hasConditionalCombos;
				if (this.HasMultirrow(out hasConditionalVars, out hasConditionalSDTVars, out hasConditionalCombos))
				{
					// The header class uses the ThemeClass: prefix. The per-row ColumnClass in the
					// load code uses the same prefix.
					sb.AppendLine("&" + this.GetVariableName("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().GridColumnClass);
				}
				// Refresh writes initialization for attributes, variables, SDT variables and
				// actions; combos get none here, although Load also writes their class changes.
				foreach (AttributeNode att in cols.GetChildrenByType<AttributeNode>())
				{
					att.GenerateConditionalClassChangeInitialization(sb);
				}
				foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
				{
					var.GenerateConditionalClassChangeInitialization(sb);
				}
				foreach (SDTVariableNode var in cols.GetChildrenByType<SDTVariableNode>())
				{
					var.GenerateConditionalClassChangeInitialization(sb);
				}
				foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
				{
					action.GenerateConditionalClassChangeInitialization(sb);
				}
			}
		}

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", this.GetVariableName("ItemSelected")));
			// The format argument {0} appears twice. It is the grid variable's name, used once as
			// the target and once inside the quoted onClick argument. {1} is empty, so the
			// checkbox class attribute is blank.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableName("ItemSelected"), string.Empty));
		}

		// The grid adds no variables through IVariablesGenerator; its variables come from the
		// VariableDef attributes.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			yield break;
		}

		#region ClassSelectorHelpers

		public string[] GetAvailableClasses()
		{
			// Splitting on commas and prefixing each part turns "A,B" into ThemeClass:A and
			// ThemeClass:B. Parts are not trimmed, so "A, B" gives "ThemeClass: B".
			return ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ConditionalColumnClasses.Split(",".ToCharArray()).Select(className => "ThemeClass:" + className).ToArray();
		}

		#endregion
	}
}

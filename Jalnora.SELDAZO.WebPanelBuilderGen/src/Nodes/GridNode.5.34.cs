/*
 * Turns a grid placed in a designed web panel into generated source text, emitting save-settings
 * and load-time code into StringBuilders supplied by the caller. The save path calls the base
 * class first, then adds per-column visibility persistence and order-by restoration. The load path
 * emits a Case over the conditional row classes and, for each branch, class assignments for every
 * column child of the grid's GridColumnsNode. The column properties and GetHideableColumns
 * re-query the node tree on every access, so their results track the tree at the moment of the
 * call.
 */
using System;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq;
using Jalnora.Common.Properties;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute-declared methods, controls and variables get names built from the
	// {InternalName} template, so two grids on one panel get distinct generated names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		ManagesChildrenSet = true,
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC",
		ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Private,
		"OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC",
		ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Private,
		"GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC",
		ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Private,
		"GridFiltersUC_{InternalName}")]
	[ControlDef("ColumnFilterSections",
		ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Private,
		"ColumnFilterSections_{InternalName}")]
	[VariableDef("GridTotals",
		VariableVisibilityType_Enum.Private,
		"GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders",
		VariableVisibilityType_Enum.Private,
		"GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal",
		VariableVisibilityType_Enum.Private,
		"GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy",
		VariableVisibilityType_Enum.Private,
		"SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder",
		VariableVisibilityType_Enum.Private,
		"GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns",
		VariableVisibilityType_Enum.Private,
		"GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn",
		VariableVisibilityType_Enum.Private,
		"GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName",
		VariableVisibilityType_Enum.Private,
		"ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge",
		VariableVisibilityType_Enum.Private,
		"ExcelErr_{InternalName}", true)]
	[ControlDef("ExportControl",
		ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Private,
		"Export_{InternalName}")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns",
		ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Private,
		"SELDAZOSelectColumns{InternalName}")]
	public class GridNode:BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Emitted only after the base settings code, so the column and order-by lines run after
		// whatever the base writes.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);

			// When runtime column selection is off, the whole column block is skipped and only the
			// order-by line below can be added.
			if (GetAllowRuntimeColumnSelectionValue())
			{
				WebFormNode classNode = this.ObjectDesigner.RootNode as WebFormNode;

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// The three sequences are lazy LINQ queries, so the IsEmpty checks and the loops
				// below each evaluate their filters again.
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

				// With no hideable columns, no load, loop, save or HideShowColumns call is
				// generated at all.
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					// The column list is loaded under the program name and the grid's Name
					// literal, and the same pair is passed to the save call further down, so both
					// refer to the same stored entry.
					sb.AppendLine("Do " + this.XPathGetPropertyStringValue("LoadAvailableColumns"));
					sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", classNode.XPathGetPropertyStringValue("GridColumns"), this.XPathGetPropertyStringValue("Name")));
					// The loop variable and the collection are named by properties of the root
					// WebFormNode, not of this grid.
					sb.AppendLine(string.Format("For &{0} In &{1}", classNode.XPathGetPropertyStringValue("GridColumn"), classNode.XPathGetPropertyStringValue("GridColumns")));
					sb.AppendLine("\tDo Case");
					// Each attribute column is matched by its bare name and takes its
					// ShowAttribute from its own IsVisibleVariable; for a column named X the line
					// reads Case &<GridColumn>.AttributeName = !"X".
					foreach (var att in hideableAtts)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.XPathGetPropertyStringValue("Name"), classNode.XPathGetPropertyStringValue("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.XPathGetPropertyStringValue("IsVisibleVariable"), classNode.XPathGetPropertyStringValue("GridColumn")));
					}
					// Variable columns are matched with a leading ampersand, e.g. !"&X", which
					// keeps them apart from an attribute that shares the name.
					foreach (var @var in hideableVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", @var.XPathGetPropertyStringValue("Name"), classNode.XPathGetPropertyStringValue("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", @var.XPathGetPropertyStringValue("IsVisibleVariable"), classNode.XPathGetPropertyStringValue("GridColumn")));
					}
					// SDT variable columns are matched with an SDT: prefix and read
					// IsVisibleSDTVariable instead of IsVisibleVariable.
					foreach (var @var in hideableSDTVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", @var.XPathGetPropertyStringValue("Name"), classNode.XPathGetPropertyStringValue("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", @var.XPathGetPropertyStringValue("IsVisibleSDTVariable"), classNode.XPathGetPropertyStringValue("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// The trailing True argument is passed to the save call after the
					// ShowAttribute flags have been updated in the loop.
					sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", classNode.XPathGetPropertyStringValue("GridColumns"), this.XPathGetPropertyStringValue("Name")));
					// HideShowColumns then runs, after the save call, on the flags just written.
					sb.AppendLine(string.Format("Do {0}", this.XPathGetPropertyStringValue("HideShowColumns")));
				}
			}

			// Both conditions must hold; the current order choice is then copied from
			// GridSettingsOrderedBy into the SelectedOrderBy variable.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
				sb.AppendLine("&" + this.XPathGetPropertyStringValue("SelectedOrderBy") + " = &" + this.XPathGetPropertyStringValue("GridSettingsOrderedBy"));
		}

		// Lists the grid's column children that take part in runtime column selection, split by
		// kind, without enumerating anything yet.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts,
			out IEnumerable<VariableNode> hideableVars,
			out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// A column qualifies when its NoColumnRuntimeSelection flag is true and no value for
			// that property comes from the Children source.
			hideableAtts = this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
				.Where(att => att.GetFlagAttributeValue("NoColumnRuntimeSelection") && att.GetAttributeValue("NoColumnRuntimeSelection", Jalnora.Common.Properties.PropertySourceType.Children) == null);
			// Variables must also have a false NoDataProvider flag; attributes and SDT variables
			// have no such test.
			hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
				.Where(var => var.GetFlagAttributeValue("NoColumnRuntimeSelection") &&
					!var.GetFlagAttributeValue("NoDataProvider") &&
					var.GetAttributeValue("NoColumnRuntimeSelection", PropertySourceType.Children) == null);
			hideableSDTVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
				.Where(var => var.GetFlagAttributeValue("NoColumnRuntimeSelection") &&
					var.GetAttributeValue("NoColumnRuntimeSelection", PropertySourceType.Children) == null);
		}

		// Each combo under Columns contributes its Load-event initialization, appended in the
		// order SelectElements returns them.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize child in SelectElements("Columns/Combo"))
				sb.Append(child.Initialize(string.Empty, Event_Type.Load, null));
		}

		// Yields SDT variable columns one by one as the caller enumerates.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (SDTVariableNode var in base.SelectElements("Columns/SDTVariable"))
				yield return var;
		}

		// Returns a new collection on every get, so adding to it has no effect on the grid's
		// children.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode var in base.SelectElements("Columns/Variable"))
					variables.Add(var);
				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode var in base.SelectElements("Columns/SDTVariable"))
					variables.Add(var);
				return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in base.SelectElements("Columns/Attribute"))
					attributes.Add(att);
				return attributes;
			}
		}

		// Actions and combos are gathered by one union expression into a single collection.
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				foreach (IInitialize act in base.SelectElements("Columns/Action | Columns/Combo"))
					actions.Add(act);
				return actions;
			}
		}

		// Always true for this grid type, telling the base class that order selection is handled
		// inside the grid.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		// Emits nothing when the columns have neither conditional row classes nor conditional cell
		// classes.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode columnsNode = base.GetChildByType<GridColumnsNode>();

			if (HasConditionalRowOrCellClasses(columnsNode))
			{
				// Each condition becomes a Case branch carrying its class; the Otherwise branch
				// repeats the column code with no row class, so rows matching no condition still
				// get their column classes.
				if (HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (var conditionalRowClass in this.ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditionalRowClass.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalRowClass.ClassToApply);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
					AppendChildConditionalClassCodeForRowClass(sb, null);
			}
		}

        // A null or blank rowClass means only default and per-column classes are applied.
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
			if (ShouldIncludeRowSelection())
			{
				List<string> clauses = new List<string>();

				WebPanelDesignerSettings settings = ((FormDesignerPart)this.ObjectDesigner).GetSettingsProperties<WebPanelDesignerSettings>();

				// The designer's default column class always comes first in the expression.
				clauses.Add(settings.DefaultColumnClass);

				if (!string.IsNullOrWhiteSpace(rowClass))
					clauses.Add(rowClass);

				// Each class is quoted and joined with a space literal; e.g. default Col and row
				// class Red give "Col" + !" " + "Red", while a blank row class gives just "Col".
				string columnClass =
					string.Join(
						" + !\" \" + ",
						clauses.Select(cls => "\"" + cls + "\"").ToArray());

				sb.AppendLine("&" + this.XPathGetPropertyStringValue("ItemSelected") + ".ColumnClass = " + columnClass);
			}

			// Combos, then actions, then attributes, variables and SDT variables are written in
			// that fixed order, each with the same row class.
			foreach (ComboNode actionNode in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
				AppendActionNodeClassCode(actionNode, sb, rowClass);

			foreach (ActionNode actionNode in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				AppendActionNodeClassCode(actionNode, sb, rowClass);

			// GridAttributes, GridVariables and GridSDTVariables rebuild their collections here,
			// one query per property access.
			foreach (AttributeNode att in this.GridAttributes)
				AppendAttributeNodeClassCode(att, sb, rowClass);

			foreach (VariableNode var in this.GridVariables)
				AppendVariableNodeClassCode(var, sb, rowClass);

			foreach (SDTVariableNode sdt in this.GridSDTVariables)
				AppendSDTVariableNodeClassCode(sdt, sb, rowClass);
        }
    }
}

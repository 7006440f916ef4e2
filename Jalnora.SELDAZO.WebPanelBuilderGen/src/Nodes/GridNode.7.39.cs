/*
 * Emits generated user code for a web panel grid whose columns are child elements under a Columns
 * node. The class attributes declare controls, variables and events whose names are built from the
 * grid's InternalName. AppendSpecificSaveSettingsCode writes code that loads the saved column
 * list, copies each hideable column's visibility into it and saves it back. AppendSpecificLoadCode
 * writes per-row class assignments that branch on conditional row classes. Both read the column
 * children through GetHideableColumns and the GridAttributes, GridVariables and GridSDTVariables
 * properties, and those properties build a new collection on every read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Expressions;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Gwf;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Interop = Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholder ties each generated name to one grid, so grids named Grid1
	// and Grid2 get separate names such as GridColumns_Grid1 and GridColumns_Grid2.
	[ControlDef("GridFiltersUC",
	ControlType_Enum.UserControl,
	ControlVisibilityType_Enum.Normal,
	"GridFiltersUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections",
	ControlType_Enum.UserControl,
	ControlVisibilityType_Enum.Normal,
	"ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns",
	ControlType_Enum.UserControl,
	ControlVisibilityType_Enum.Normal,
	"SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC",
	ControlType_Enum.UserControl,
	ControlVisibilityType_Enum.Normal,
	"OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC",
	ControlType_Enum.UserControl,
	ControlVisibilityType_Enum.Normal,
	"GridTotalsUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge",
	VariableVisibilityType_Enum.Normal,
	"ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName",
	VariableVisibilityType_Enum.Normal,
	"ExcelFileName_{InternalName}", true)]
	[MethodDef("ExportEvent",
	MethodType_Enum.EVNT,
	MethodVisibilityType_Enum.Normal,
	"'Export_{InternalName}'", true)]
	[ControlDef("ExportControl",
	ControlType_Enum.UserControl,
	ControlVisibilityType_Enum.Normal,
	"Export_{InternalName}", false)]
	[VariableDef("GridTotal",
	VariableVisibilityType_Enum.Normal,
	"GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns",
	VariableVisibilityType_Enum.Normal,
	"GridColumns_{InternalName}", true)]
	[VariableDef("GridOrders",
	VariableVisibilityType_Enum.Normal,
	"GridOrders_{InternalName}", true)]
	[VariableDef("GridTotals",
	VariableVisibilityType_Enum.Normal,
	"GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy",
	VariableVisibilityType_Enum.Normal,
	"SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder",
	VariableVisibilityType_Enum.Normal,
	"GridOrder_{InternalName}", true)]
	[VariableDef("GridColumn",
	VariableVisibilityType_Enum.Normal,
	"GridColumn_{InternalName}", true)]
	[MethodDef("SwitchToGridView",
	MethodType_Enum.EVNT,
	MethodVisibilityType_Enum.Calls_Start,
	"'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine",
	MethodType_Enum.SUB,
	MethodVisibilityType_Enum.Start,
	"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("SelectColumns",
	MethodType_Enum.EVNT,
	MethodVisibilityType_Enum.Normal,
	"'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns",
	MethodType_Enum.SUB,
	MethodVisibilityType_Enum.Normal,
	"'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick",
	MethodType_Enum.EVNT,
	MethodVisibilityType_Enum.Normal,
	"OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent",
	MethodType_Enum.EVNT,
	MethodVisibilityType_Enum.Normal,
	"{InternalName}.OnLineActivate", true)]
	[Interop.NodeDefinition("Grid",
	false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
	InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class GridNode : BaseGridNode, Interop.IVariablesGenerator, Interop.IGetAvailableConditionalColumnClasses, IGrid, Interop.IGenerateObject
	{
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base save code is written first, then the column visibility block, then the
			// order-by assignment.
			base.AppendSpecificSaveSettingsCode(sb);

			if (AllowRuntimeColumnSelection)
			{
				WebFormNode wn = GetWebFormNode();
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// The three results are deferred queries, so the emptiness check below and each
				// foreach loop run them again against the current children.
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

				// When no column of any kind qualifies, no column code is written at all,
				// including the load and save calls.
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					AppendUserCode(sb, "Do " + GetMethodName("LoadAvailableColumns"));
					// Loads the saved column list for this program and grid into the GridColumns
					// layout variable; the loop that follows walks that list.
					AppendUserCode(sb, string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", GetLayoutVariableName(wn, "GridColumns"), InternalName));
					AppendUserCode(sb, string.Format("For &{0} In &{1}", GetLayoutVariableName(wn, "GridColumn"), GetLayoutVariableName(wn, "GridColumns")));
					// Each saved column is matched on AttributeName, and the key format differs by
					// kind: a plain name for attributes, a leading "&" for variables and a "SDT:"
					// prefix for SDT variables. For example, a variable named Total is matched
					// against "&Total".
					AppendUserCode(sb, "	Do Case");

					foreach (AttributeNode att in hideableAtts)
					{
						AppendUserCode(sb, string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, GetLayoutVariableName(wn, "GridColumn")));
						AppendUserCode(sb, string.Format("\t\t&{1}.ShowAttribute = &{0}", GetLayoutVariableName(att, "IsVisibleVariable"), GetLayoutVariableName(wn, "GridColumn")));
					}

					foreach (VariableNode var in hideableVars)
					{
						AppendUserCode(sb, string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, GetLayoutVariableName(wn, "GridColumn")));
						AppendUserCode(sb, string.Format("\t\t&{1}.ShowAttribute = &{0}", GetLayoutVariableName(var, "IsVisibleVariable"), GetLayoutVariableName(wn, "GridColumn")));
					}

					foreach (SDTVariableNode var in hideableSDTVars)
					{
						AppendUserCode(sb, string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, GetLayoutVariableName(wn, "GridColumn")));
						// SDT variables take their visibility from the IsVisibleSDTVariable layout
						// variable, not from IsVisibleVariable.
						AppendUserCode(sb, string.Format("\t\t&{1}.ShowAttribute = &{0}", GetLayoutVariableName(var, "IsVisibleSDTVariable"), GetLayoutVariableName(wn, "GridColumn")));
					}
					AppendUserCode(sb, "		EndCase");

					AppendUserCode(sb, "EndFor");
					// After every saved column has been updated, the list is saved back and
					// HideShowColumns is run.
					AppendUserCode(sb, string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", GetLayoutVariableName(wn, "GridColumns"), InternalName));
					AppendUserCode(sb, string.Format("Do {0}", GetMethodName("HideShowColumns")));
				}
			}

			// The selected order is copied only when both the order-by user control and its UI are
			// generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				AppendUserCode(sb, "&" + GetOutputVariableFullName("SelectedOrderBy") + " = &" + GetOutputVariableFullName("GridSettingsOrderedBy"));
			}
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each combo under Columns is initialized for the Load event with an empty string
			// argument, and the results are appended in document order.
			foreach (IInitialize initializable in SelectElements("Columns/Combo"))
			{
				sb.Append(initializable.Initialize(string.Empty, Event_Type.Load));
			}
		}

		// Produces nothing, so callers that iterate multirow SDT variables for this grid get an
		// empty sequence.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			yield break;
		}

		// Builds a new collection on each read, in the order SelectElements returns the Variable
		// children, so changes to the result do not affect the node's children.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> gridVars = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode variable in SelectElements("Columns/Variable"))
				{
					gridVars.Add(variable);
				}
				return gridVars;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> gridVars = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode variable in SelectElements("Columns/SDTVariable"))
				{
					gridVars.Add(variable);
				}
				return gridVars;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> gridAtts = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in SelectElements("Columns/Attribute"))
				{
					gridAtts.Add(att);
				}
				return gridAtts;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				// Actions and combos are collected by a single union selection into one
				// collection.
				foreach (IInitialize elem in SelectElements("Columns/Action | Columns/Combo"))
				{
					inGridActions.Add(elem);
				}
				return inGridActions;
			}
		}

		// Variables must also not be RunTime, a test that attributes and SDT variables skip; all
		// three must be showable in the grid and have ColumnShow set.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars,
			out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
						   where var.CanBeShownInGrid && !var.RunTime && var.ColumnShow
						   select var;

			hideableAtts = from att in GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
						   where att.CanBeShownInGrid && att.ColumnShow
						   select att;

			hideableSDTVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							  where var.CanBeShownInGrid && var.ColumnShow
							  select var;
		}

		// This grid handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode columns = GetChildByType<GridColumnsNode>();

			// When neither row nor cell classes are conditional, no load code is written.
			bool hasConditionalClasses = HasConditionalRowOrCellClasses(columns);

			if (hasConditionalClasses)
			{
				// With conditional row classes, the code writes one Case per class, each passing
				// that class to every child, plus an Otherwise branch passing null. For example,
				// two row classes produce three copies of the child load code. The return skips
				// the single unconditional pass below.
				if (HasConditionalRowClasses())
				{
					AppendUserCode(sb, "Do Case");
					foreach (ConditionalThemeClass condition in ConditionalRowClasses.ConditionalClasses)
					{
						AppendUserCode(sb, "Case " + condition.GetUniqueValueComparison());
						AppendChildConditionalClassCodeForRowClass(sb, (string)condition);
					}

					AppendUserCode(sb, "Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);

					AppendUserCode(sb, "EndCase");
					return;
				}

				// Only cell classes are conditional here, so children are written once with no row
				// class.
				AppendChildConditionalClassCodeForRowClass(sb, null);
			}
		}

		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> rowClasses = new List<string>();
				// The grid selection class from the designer settings always comes first in the
				// list.
				rowClasses.Add(((FormDesignerPart)WorkPart).GetSettingsProperties<WebPanelDesignerSettings>().GridSelectionClass);

				// rowClass is null in the Otherwise branch and in the unconditional pass, so only
				// the selection class is used there.
				if (!rowClass.IsNullOrEmpty())
				{
					rowClasses.Add(rowClass);
				}

				// Each class is quoted and joined with a literal space. For example, with "Sel"
				// and "Odd" the expression is "Sel" + !" " + "Odd"; with no row class it is just
				// "Sel".
				string rowClassValue = string.Join(" + !\" \" + ", rowClasses.Select(c => "\"" + c + "\"").ToArray());

				AppendUserCode(sb, "&" + GetOutputVariableFullName("ItemSelected") + ".ColumnClass = " + rowClassValue);
			}

			// Children write their load code in this order: combos, then actions, attributes,
			// variables and SDT variables. Each child receives the same row class so it can
			// combine it with its own cell classes.
			foreach (ComboNode combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				combo.AppendLoadCode(sb, rowClass);
			}

			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				action.AppendLoadCode(sb, rowClass);
			}

			foreach (AttributeNode att in GridAttributes)
			{
				att.AppendLoadCode(sb, rowClass);
			}

			foreach (VariableNode var in GridVariables)
			{
				var.AppendLoadCode(sb, rowClass);
			}

			foreach (SDTVariableNode sdtvar in GridSDTVariables)
			{
				sdtvar.AppendLoadCode(sb, rowClass);
			}
		}
	}
}

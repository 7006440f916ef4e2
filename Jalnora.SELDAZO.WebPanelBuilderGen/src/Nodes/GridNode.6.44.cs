/*
 * GridNode turns a grid's node tree into lines of procedural source text, which WriteLine appends
 * to a StringBuilder. The settings-save path writes a loop that loads the stored column list,
 * copies each hideable column's visibility variable into it, saves it and runs the hide/show
 * subroutine. The load path writes the cell-class assignments, branching on conditional row
 * classes when there are any. Column, variable, combo and action nodes come from the
 * GridColumnsNode child or from path queries on this node. Names of the generated variables,
 * controls and events come from templates in the class attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Design;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.DependencyCollectors;
using Jalnora.Common.Helpers.VariablePath;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Common.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Param;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Descriptors.Properties;
using Jalnora.SELDAZO.Common.DTO;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Overrides;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Inherits;
using Jalnora.SELDAZO.ObjectDesigner.Inherits.Widgets;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ClassHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QuickActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Scopes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Widgets;
using LanviRa.Utils;
using Jalnora.Common.Framework.XInterface;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Refactor;
using Jalnora.SELDAZO.Common.Util;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each Def attribute pairs a key with a name template that contains {InternalName}. The keys
	// are what GetVariableName, GetGridVariableName and GetMethodName look up in the code below,
	// for example "GridColumns" and "HideShowColumns".
	[ControlDef("GridFiltersUC", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Existing, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.RemoveIfUnused, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.RemoveIfUnused, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.RemoveIfUnused, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.RemoveIfUnused, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.RemoveIfUnused, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.RemoveIfUnused, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.RemoveIfUnused, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Existing, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.RemoveIfUnused, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.RemoveIfUnused, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Existing, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Existing, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Existing, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Existing, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.RemoveIfUnused, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.RemoveIfUnused, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.DataUserControl, ControlVisibilityType_Enum.Existing, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WildcardEnabled, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RemoveIfUnused, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.RemoveIfUnused, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.RemoveIfUnused, "{InternalName}.OnLineActivate", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// The base class writes its save code first, so the column-visibility block and the
		// order-by assignment always come after it in the output.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);

			if (AllowRuntimeColumnSelection)
			{
				// The GridColumns and GridColumn variable names are looked up on the root form,
				// not through this grid's GetGridVariableName, so the block needs the root to be a
				// WebFormNode.
				WebFormNode webForm = this.GetRootNode() as WebFormNode;

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;

				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

				// The load/save block is written only when at least one column can be hidden. A
				// grid with no hideable columns gets no SELDAZOLoadGridColumns or
				// SELDAZOSaveGridColumns call at all. The three sequences are lazy Where queries,
				// so this check and the foreach loops below each run the filters again.
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty(hideableAtts) || !Jalnora.Common.Collections.Enumerable.IsEmpty(hideableVars) || !Jalnora.Common.Collections.Enumerable.IsEmpty(hideableSDTVars))
				{
					WriteLine(sb, "Do " + GetMethodName("LoadAvailableColumns"));
					// The generated program runs LoadAvailableColumns first and then
					// SELDAZOLoadGridColumns. That call fills the form's GridColumns collection
					// for the current program and for this grid's name, which is passed as a
					// literal.
					WriteLine(sb, string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", webForm.GetVariableName("GridColumns"), this.GridName));

					// The For loop gets one Case for each hideable column. Each Case sets the
					// column's ShowAttribute from that node's visibility variable, so the saved
					// list matches what the user currently sees.
					WriteLine(sb, string.Format("For &{0} In &{1}", webForm.GetVariableName("GridColumn"), webForm.GetVariableName("GridColumns")));
					WriteLine(sb, "\tDo Case");
					foreach (var att in hideableAtts)
					{
						// Each kind of column has its own key format. An attribute named Price is
						// matched as !"Price", a variable named Price as !"&Price" and an SDT
						// variable named Price as !"SDT:Price". These formats must match the
						// AttributeName values that SELDAZOLoadGridColumns returns.
						WriteLine(sb, string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, webForm.GetVariableName("GridColumn")));
						WriteLine(sb, string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
					}
					foreach (var var in hideableVars)
					{
						WriteLine(sb, string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, webForm.GetVariableName("GridColumn")));
						WriteLine(sb, string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
					}
					foreach (SDTVariableNode var in hideableSDTVars)
					{
						WriteLine(sb, string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, webForm.GetVariableName("GridColumn")));
						// SDT columns read their visibility from the IsVisibleSDTVariable key,
						// while attributes and variables use IsVisibleVariable.
						WriteLine(sb, string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleSDTVariable"), webForm.GetVariableName("GridColumn")));
					}
					WriteLine(sb, "\t\tEndCase");

					WriteLine(sb, "EndFor");

					// The updated list is saved only after the loop has set every column.
					// HideShowColumns then applies the stored visibility to the grid.
					WriteLine(sb, string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GetVariableName("GridColumns"), this.GridName));
					WriteLine(sb, string.Format("Do {0}", GetMethodName("HideShowColumns")));
				}
			}

			// The selected-order variable is set from the settings order only when both the
			// order-by user control and the order-by UI are generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				WriteLine(sb, "&" + GetGridVariableName("SelectedOrderBy") + " = &" + GetGridVariableName("GridSettingsOrderedBy"));
			}
		}

		// All three sequences come from the children of the GridColumnsNode. Each keeps the
		// columns that are visible in the grid and marked hideable. Plain variables also drop the
		// selection column, so the row checkbox can't be hidden. The Where filters are deferred
		// and run again on each enumeration.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
								.Where(var => IsVisibleInGrid(var) &&
											!IsSelectColumn(var) &&
											IsHideable(var));
			hideableSDTVars =
				this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var =>
					IsVisibleInGrid(var) && IsHideable(var));
			hideableAtts =
				this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(
					att => IsVisibleInGrid(att) && IsHideable(att));
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each Combo under Columns adds its initialization text for the Load event, with an
			// empty string as its first argument.
			foreach (IInitialize combo in SelectElements("Columns/Combo"))
				sb.Append(combo.Initialize(string.Empty, Event_Type.Load));
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// This reads SDT variables inside arrays typed SDT under Variables, not the grid's
			// Columns. Nodes that don't implement IGridVariableNode become null entries.
			return SelectElements("Variables/Array[@Type='SDT']/SDTVariable").GetNodes().Select(node => node as IGridVariableNode);
		}

		internal override Jalnora.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// The getter builds a new collection on each access, so adding to or removing from
				// the result leaves the node tree unchanged.
				Jalnora.Common.Collections.BaseCollection<IGridVariableNode> gridVariables = new Jalnora.Common.Collections.BaseCollection<IGridVariableNode>();
				foreach (VariableNode variableNode in SelectElements("Columns/Variable"))
				{
					gridVariables.Add(variableNode);
				}

				return gridVariables;
			}
		}

		internal override Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> gridVariables = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode variableNode in SelectElements("Columns/SDTVariable"))
				{
					gridVariables.Add(variableNode);
				}

				return gridVariables;
			}
		}

		internal override Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> gridAttributes = new Jalnora.Common.Collections.BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode variableNode in SelectElements("Columns/Attribute"))
				{
					gridAttributes.Add(variableNode);
				}

				return gridAttributes;
			}
		}

		internal override Jalnora.Common.Collections.BaseCollection<IInitialize> InGridActions
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IInitialize> actions = new Jalnora.Common.Collections.BaseCollection<IInitialize>();
				// The union query collects Action and Combo columns into one collection of
				// IInitialize items.
				foreach (IInitialize actionNode in SelectElements("Columns/Action | Columns/Combo"))
				{
					actions.Add(actionNode);
				}

				return actions;
			}
		}

		// Returning true tells the base class that this grid type handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
			// When the grid has no conditional row or cell classes, no load code is written at
			// all.
			if (HasConditionalRowOrCellClasses(gridColumns))
			{
				if (HasConditionalRowClasses())
				{
					// With two conditional row classes, the output is Case A, Case B and
					// Otherwise. The helper runs three times, so every column's class code is
					// written once per branch, with that branch's row class or with none.
					WriteLine(sb, "Do Case");
					foreach (var conditionalRowClass in ConditionalRowClasses.ConditionalClasses)
					{
						WriteLine(sb, "Case " + conditionalRowClass.ExpressionExtern);
						// ResultExtern is cast to string and passed on as the row class for that
						// branch.
						AppendChildConditionalClassCodeForRowClass(sb, (string)(conditionalRowClass.ResultExtern));
					}
					WriteLine(sb, "Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					WriteLine(sb, "EndCase");
				}
				else
				{
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}

		/// <summary>
		/// Appends the row selection class assignment (including '<paramref name="rowClass"/>' when given)
		/// and the conditional class code of every grid column for '<paramref name="rowClass"/>'.
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="rowClass"></param>
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			// ShouldIncludeRowSelection decides whether the ItemSelected column gets a class. Its
			// class joins the theme with the row class through the literal separator !" ". A theme
			// of T and a row class of R give T + !" " + R, and a null or blank row class gives T
			// alone.
			if (ShouldIncludeRowSelection())
			{
				List<string> classes = new List<string>();

				// The theme comes from the WebPanelDesignerSettings of the parent. The direct cast
				// throws InvalidCastException if the parent isn't a FormDesignerPart.
				classes.Add((string)(((FormDesignerPart)(GetParent())).GetSettingsProperties<WebPanelDesignerSettings>().Theme));

				if (!string.IsNullOrWhiteSpace(rowClass))
				{
					classes.Add(rowClass);
				}

				string expression = string.Join(" + !\" \" + ", classes.Select(x => x).ToArray());

				WriteLine(sb, "&" + GetGridVariableName("ItemSelected") + ".ColumnClass = " + expression);
			}

			// Each child column writes its own conditional class code for the same row class. The
			// order is combos, actions, attributes, variables and SDT variables, and this sets the
			// order of the generated lines.
			foreach (ComboNode comboNode in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				comboNode.AppendChildConditionalClassCodeForRowClass(sb, rowClass);
			}

			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				action.AppendChildConditionalClassCodeForRowClass(sb, rowClass);
			}

			// Attributes, variables and SDT variables come from the GridAttributes, GridVariables
			// and GridSDTVariables collections, which query Columns paths. Combos and actions are
			// read from the GridColumnsNode children.
			foreach (IGridAttributeNode att in GridAttributes)
			{
				(att as AttributeNode).AppendChildConditionalClassCodeForRowClass(sb, rowClass);
			}

			foreach (IGridVariableNode var in GridVariables)
			{
				(var as VariableNode).AppendChildConditionalClassCodeForRowClass(sb, rowClass);
			}
			// SDT variable columns come last, after the attribute and variable columns.
			foreach (IGridSDTVariableNode var in GridSDTVariables)
				(var as SDTVariableNode).AppendChildConditionalClassCodeForRowClass(sb, rowClass);
		}
	}
}

/*
 * Generates grid-specific GeneXus-style source text for a web panel grid node, appending lines to
 * a shared StringBuilder after the base class's code. When saving settings, it reloads the
 * persisted column list, sets each hideable column's visibility from that column's visibility
 * variable, saves the list back and reruns the hide/show subroutine. It can also copy the saved
 * ordering into the selected-order variable. The collection properties gather attribute, variable,
 * SDT variable and action/combo children under Columns by selection path. Load code emits per-row
 * conditional class assignments, branching on each conditional row class when there are any.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declared name embeds {InternalName}, so two grids on one panel get distinct names; a
	// grid named Orders gets the pattern GridColumn_{InternalName} filled as GridColumn_Orders.
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InternalOnly, "GridColumn_{InternalName}")]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.InternalOnly, "GridTotal_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.InternalOnly, "GridOrder_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.InternalOnly, "GridOrders_{InternalName}")]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.InternalOnly, "GridTotals_{InternalName}")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InternalOnly, "GridColumns_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.InternalOnly, "ExcelFileName_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InternalOnly, "ExcelErr_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InternalOnly, "SelectedOrderBy_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.InternalOnly, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalOnly, "'E_SelectColumns({InternalName})'")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.InternalOnly, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.InternalOnly, "Export_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalOnly, "'Export_{InternalName}'")]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.InternalOnly, "OrderByUC_{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalOnly, "OrderByUC_{InternalName}.OrderByChanged")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.InternalOnly, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.InternalOnly, "GridTotalsUC_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserOnly, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalOnly, "{InternalName}.OnLineActivate")]
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.UserAndInternal, "'ToggleContentView_{InternalName}'")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalOnly, "'E_HideShowColumns({InternalName})'")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base output comes first, so the column and ordering code below runs after the
			// shared save-settings steps.
			base.AppendSpecificSaveSettingsCode(sb);

			if (AllowRuntimeColumnSelection)
			{
				WebFormNode webForm = ((FormDesignerPart)Parent).RootNode as WebFormNode;

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;

				// All three sequences come back as deferred LINQ queries, so the emptiness check
				// below and each foreach run the filters again.
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

				// If no column of any kind can be hidden, nothing is emitted, and the load/save
				// calls and the hide/show subroutine are left out entirely.
				if (!hideableAtts.IsEmpty<AttributeNode>() || !hideableVars.IsEmpty<VariableNode>() || !hideableSDTVars.IsEmpty<SDTVariableNode>())
				{
					string gridColumn = VariableHelper.GetInternalVariableName(this, "GridColumn");
					string gridColumns = VariableHelper.GetInternalVariableName(this, "GridColumns");

					// The available-columns subroutine runs first, and then SELDAZOLoadGridColumns
					// fills the collection with the stored list, keyed by &Pgmname and the grid's
					// InternalName.
					sb.AppendLine("Do " + VariableHelper.GetInternalSubroutineName(this, "LoadAvailableColumns"));
					sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", gridColumns, InternalName));
					// Each stored column goes through a Do Case that matches its AttributeName
					// against one key per hideable column and copies that column's visibility
					// variable into ShowAttribute.
					sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "For &{0} In &{1}", gridColumn, gridColumns));
					sb.AppendLine("\tDo Case");

					foreach (AttributeNode att in hideableAtts)
					{
						// Attribute keys are the bare name; for an attribute CustomerId this emits
						// Case &GridColumn_X.AttributeName = !"CustomerId".
						sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "\tCase &{1}.AttributeName = !\"{0}\"", att.Name, gridColumn));
						sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "\t\t&{1}.ShowAttribute = &{0}", VariableHelper.GetInternalVariableName(att, "IsVisibleVariable"), gridColumn));
					}
					foreach (VariableNode var in hideableVars)
					{
						// Variable columns are stored with a leading ampersand, so the key here
						// must keep it to match what SELDAZOLoadGridColumns returns.
						sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, gridColumn));
						sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "\t\t&{1}.ShowAttribute = &{0}", VariableHelper.GetInternalVariableName(var, "IsVisibleVariable"), gridColumn));
					}
					foreach (SDTVariableNode sdt in hideableSDTVars)
					{
						// SDT variable keys carry an SDT: prefix, which keeps them from colliding
						// with attribute and variable keys of the same name.
						sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdt.Name, gridColumn));
						sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "\t\t&{1}.ShowAttribute = &{0}", VariableHelper.GetInternalVariableName(sdt, "IsVisibleSDTVariable"), gridColumn));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");

					// The updated list is saved only after the loop has set every matching
					// ShowAttribute, and the hide/show subroutine then applies the saved
					// visibility to the grid.
					sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", gridColumns, InternalName));
					sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "Do {0}", VariableHelper.GetInternalSubroutineName(this, "HideShowColumns")));
				}
			}

			// The copy is emitted only when both the ordering user control and the ordering UI are
			// generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + VariableHelper.GetInternalVariableName(this, "SelectedOrderBy") + " = &" + VariableHelper.GetInternalVariableName(this, "GridSettingsOrderedBy"));
			}
		}

		// Each filter requires the allow-hide-show flag plus that kind's visibility-variable flag.
		// Variables must also not be injected, so injected variables are never offered as
		// hideable.
		public void GetHideableColumns(
			out IEnumerable<AttributeNode> hideableAtts,
			out IEnumerable<VariableNode> hideableVars,
			out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
				hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att =>
				att.GetPropertyValueBool(AttributeNode.PROP_IS_VISIBLE_VARIABLE) &&
				att.GetPropertyValueBool(AttributeNode.PROP_ALLOW_HIDE_SHOW_COLUMN));
				
				hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var =>
					var.GetPropertyValueBool(WebVariableNode.PROP_ALLOW_HIDE_SHOW_COLUMN) &&
					!var.GetPropertyValueBool(WebVariableNode.PROP_IS_INJECTED_VARIABLE) &&
					var.GetPropertyValueBool(WebVariableNode.PROP_IS_VISIBLE_VARIABLE));

				hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var =>
				var.GetPropertyValueBool(SDTVariableNode.PROP_IS_VISIBLE_SDTVARIABLE) &&
				var.GetPropertyValueBool(SDTVariableNode.PROP_ALLOW_HIDE_SHOW_COLUMN));
		}


		// Every combo under Columns contributes its Load-event initialization, called with an
		// empty first argument, in selection order.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize child in SelectElements("Columns/Combo"))
			{
				sb.AppendLine(child.Initialize(String.Empty, Event_Type.Load));

			}
		}

		// An SDT variable counts as multirow when its stored TYPE value, converted to
		// UDMTypeVarType, is a structure type according to NodeUtil.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return SDTVariables.Where(sdtVariable => ((NodeUtil.IsStructureVarType((UDMTypeVarType)Enum.ToObject(typeof(UDMTypeVarType), (int)sdtVariable.GetPropertyValue(Properties.ATT.TYPE))))));
		}

		// Each read builds a fresh collection from the Columns/Variable selection, so repeated
		// reads select again. A selected node that does not implement IGridVariableNode would
		// throw InvalidCastException in the cast.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();

				foreach (VariableNode variableNode in SelectElements("Columns/Variable"))
				{
					gridVariables.Add((IGridVariableNode)variableNode);
				}

				return gridVariables;
			}
		}

		// Built the same way as GridVariables but from Columns/SDTVariable, casting each node to
		// IGridSDTVariableNode.
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();

				foreach (SDTVariableNode SDTVariableNode in SelectElements("Columns/SDTVariable"))
				{
					gridSDTVariables.Add((IGridSDTVariableNode)SDTVariableNode);
				}

				return gridSDTVariables;
			}
		}

		// Built from Columns/Attribute, and iterated by the conditional-class code below for
		// attribute columns.
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();

				foreach (AttributeNode attributeNode in SelectElements("Columns/Attribute"))
				{
					gridAttributes.Add((IGridAttributeNode)attributeNode);
				}

				return gridAttributes;
			}
		}


		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> gridActions = new BaseCollection<IInitialize>();

				// The union selection returns both action and combo children in a single pass.
				foreach (IInitialize attributeNode in SelectElements("Columns/Action | Columns/Combo"))
				{
					gridActions.Add(attributeNode);
				}

				return gridActions;
			}
		}

		// Grid nodes return true unconditionally, without consulting any setting.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			// Nothing is emitted unless the Columns node has conditional row or cell classes.
			if (HasConditionalRowOrCellClasses(GetChildByType<GridColumnsNode>()))
			{
				if (HasConditionalRowClasses())
				{
					// Each conditional row class gets its own Case branch with its name passed on,
					// and Otherwise passes null so the children emit their no-row-class code.
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass condClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + condClass.Name.AddQuotes());
						AppendChildConditionalClassCodeForRowClass(sb, (string)condClass.Name);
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

		// Emits the row-selection class assignment and then delegates to every column child in a
		// fixed order: combos, actions, attributes, variables and SDT variables. A null or empty
		// rowClass means no row class is combined.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> selectionChoices = new List<string>();

				// The selected-row theme class from the designer settings always comes first in
				// the combined class.
				selectionChoices.Add(((FormDesignerPart)Parent).GetSettingsProperties<WebPanelDesignerSettings>().GridRowSelectedThemeClass);

				if (!String.IsNullOrEmpty(rowClass))
				{
					selectionChoices.Add(rowClass);
				}
				// The classes are quoted and joined with a space literal. With selected class Sel
				// and row class Warn, the result is the quoted Sel, then + !" " +, then the quoted
				// Warn; with no row class, only the quoted Sel remains.
				string userColumnClass = String.Join(" + !\" \" + ", selectionChoices.Select(s => s.AddQuotes()).ToArray());

				sb.AppendLine("&" + VariableHelper.GetInternalVariableName(this, "ItemSelected") + ".ColumnClass = " + userColumnClass);
			}

			foreach (ComboNode child in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				child.BuildConditionalClassCode(sb, rowClass);
			}
			foreach (ActionNode child in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				child.BuildConditionalClassCode(sb, rowClass);
			}
			foreach (AttributeNode child in GridAttributes)
			{
				child.BuildConditionalClassCode(sb, rowClass);
			}
			foreach (VariableNode child in GridVariables)
			{
				child.BuildConditionalClassCode(sb, rowClass);
			}
			foreach (SDTVariableNode child in GridSDTVariables)
			{
				child.BuildConditionalClassCode(sb, rowClass);
			}

		}


	}
}

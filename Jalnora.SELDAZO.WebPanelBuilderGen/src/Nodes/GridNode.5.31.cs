/*
 * Turns a grid node's column children into the text of generated event code, appended line by line
 * to a StringBuilder. On save, it emits a loop that copies each hideable column's visibility
 * variable into a stored column list, saves that list and re-applies column visibility. On load,
 * it emits per-row class assignments for every column child, optionally wrapped in a Do Case over
 * conditional row classes. The collection properties and GetHideableColumns read the children of
 * the single GridColumnsNode child, so most methods here depend on that child existing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.General;
using Artech.Common.Helpers.Environment;
using Jalnora.SELDAZO.Common.CSharp;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects.Procedure;
using Artech.Common.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts.WebPanel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys in these declarations match the ones passed to GetVariableName and CallMethod
	// below, such as "SelectedOrderBy" and "HideShowColumns"; each pairs a key with a name pattern
	// that embeds the node's InternalName.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		#region Properties
		#endregion

		#region Code Generation
		// Adds grid-specific lines to the base class's save-settings code: first column
		// visibility, then the selected order.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base code is emitted first, so these lines always follow it.
			base.AppendSpecificSaveSettingsCode(sb);
			if (GetAllowRuntimeColumnSelectionValue())
			{
				// GridColumns and GridColumn are named through the enclosing web form node, not
				// through this grid.
				WebFormNode webFormParent = WorkingPart.Node as WebFormNode;
				IEnumerable<AttributeNode> hideableAti = null;
				IEnumerable<VariableNode> hideableVars = null;
				IEnumerable<SDTVariableNode> hideableHideableSdts = null;
				// The three sequences are lazy LINQ queries, so the emptiness test and each
				// foreach below run the filter again.
				GetHideableColumns(out hideableAti, out hideableVars, out hideableHideableSdts);
				// With no hideable column of any kind, nothing is emitted; the generated For loop
				// would have no Case branches.
				if (!hideableAti.IsEmpty() || !hideableVars.IsEmpty() || !hideableHideableSdts.IsEmpty())
				{
					sb.AppendLine("Do " + CallMethod("LoadAvailableColumns"));
					// The grid's InternalName is the key under which the column list is loaded and
					// then saved.
					sb.AppendLine(String.Format("K2BLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", webFormParent.GetVariableName("GridColumns"), InternalName));
					sb.AppendLine(string.Format("For &{0} In &{1}", webFormParent.GetVariableName("GridColumn"), webFormParent.GetVariableName("GridColumns")));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode att in hideableAti)
					{
						// Attribute columns are matched by their bare name, e.g. "CustomerName".
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, webFormParent.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), webFormParent.GetVariableName("GridColumn")));
					}
					foreach (VariableNode var in hideableVars)
					{
						// Variable columns are matched with a leading ampersand, e.g. a variable
						// Total is matched as "&Total".
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, webFormParent.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), webFormParent.GetVariableName("GridColumn")));
					}
					foreach (SDTVariableNode var in hideableHideableSdts)
					{
						// SDT variable columns are matched with an "SDT:" prefix, so names never
						// collide across the three kinds.
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, webFormParent.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleSDTVariable"), webFormParent.GetVariableName("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// The list is saved only after every matched column has taken its current
					// visibility value.
					sb.AppendLine(String.Format("K2BSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", webFormParent.GetVariableName("GridColumns"), InternalName));
					// Visibility is re-applied from the list just saved.
					sb.AppendLine(string.Format("Do {0}", CallMethod("HideShowColumns")));
				}
			}
			// Both conditions must hold before the saved order is copied into the order-by
			// control's variable.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
			}
		}

        // Returns the grid columns whose visibility can be toggled: every kind must have a column
        // control and be shown in the grid, and variables must also not be for a referenced table.
        public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts,out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars )
        {
            hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.HasColumnControl && att.ShowInGrid); // Filter atts shown in grid
            hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.HasColumnControl && !var.ForReferencedTable && var.ShowInGrid); // Filter vars shown in grid
            hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.HasColumnControl && var.ShowInGrid);
        }

		// Emits one Load initialization rule for each combo column; the foreach cast throws if a
		// selected element does not implement IInitialize.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize action in SelectElements("Columns/Combo"))
			{
				sb.AppendRule(action.Initialize(String.Empty, Event_Type.Load, null));
			}
		}

		// Keeps an SDT variable unless it is for a referenced table and not shown; the condition
		// reduces to !ForReferencedTable || ShowInGrid.
		internal override IEnumerable<Jalnora.SELDAZO.Common.IGridVariableNode> GetMultirowSDTVariables()
		{
			return GetChildByType<GridColumnsNode>().GetChildrenByType().OfType<SDTVariableNode>().Where(v => !v.ForReferencedTable || (v.ForReferencedTable && v.ShowInGrid)).Cast<IGridVariableNode>();
		}

		override internal Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.IGridVariableNode> GridVariables
		{
			get
			{
				// Each get builds a fresh collection, so callers see the children as they are at
				// that moment, and changes to the result do not reach the node.
				BaseCollection<IGridVariableNode> res = new BaseCollection<IGridVariableNode>();
				foreach (var item in SelectElements("Columns/Variable"))
				{
					res.Add((IGridVariableNode)item);
				}
				return res;
			}
		}

		override internal Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> res = new BaseCollection<IGridSDTVariableNode>();
				foreach (var item in SelectElements("Columns/SDTVariable"))
				{
					res.Add((IGridSDTVariableNode)item);
				}
				return res;
			}
		}

		override internal Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> res = new BaseCollection<IGridAttributeNode>();
				foreach (var item in SelectElements("Columns/Attribute"))
				{
					res.Add((IGridAttributeNode)item);
				}
				return res;
			}
		}

		override internal Jalnora.Common.Collections.BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> res = new BaseCollection<IInitialize>();
				// One query selects both action and combo columns, which LoadComboActions handles
				// alone.
				foreach (IInitialize item in SelectElements("Columns/Action | Columns/Combo"))
				{
					res.Add(item);
				}
				return res;
			}
		}

		// Always true for this node type.
		internal override bool HandlesOrderSelectionInGrid() { return true; }

		// Emits row and cell class code only when the grid's columns or rows carry conditional
		// classes.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			if (HasConditionalRowOrCellClasses(GetChildByType<GridColumnsNode>()))
			{
				if (HasConditionalRowClasses())
				{
					// Each conditional row class becomes a Case on its filter; rows matching none
					// fall to Otherwise, which gets the same child code with no row class.
					sb.AppendLine("Do Case");
					foreach (var conditionalRowClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditionalRowClass.Filter);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalRowClass.ClassName);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
					AppendChildConditionalClassCodeForRowClass(sb, null);
			}
		}

		// Writes class assignments for one row class, or for none when rowClass is null, covering
		// the selection column and then combos, actions, attributes, variables and SDT variables,
		// in that order.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				// The selection column always gets the designer's selection class, followed by the
				// row class if one is given.
				List<string> settingToAggregate = new List<string>();
				settingToAggregate.Add(((FormDesignerPart)WorkingPart).GetSettingsProperties<WebPanelDesignerSettings>().ConditionalThemeClassGridSelectionClassPropertyValue);
				if (rowClass.IsNotNullOrEmpty())
				{
					settingToAggregate.Add(rowClass);
				}
				// With a selection class "Sel" and row class "Odd", this writes ColumnClass =
				// "Sel" + !" " + "Odd"; without a row class, just "Sel".
				sb.AppendLine(String.Format("&{0}.ColumnClass = {1}", GetVariableName("ItemSelected"), String.Join(" + !\" \" + ", settingToAggregate.Select(s => String.Format("\"{0}\"", s)).ToArray())));
			}
			foreach (var combo in GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
				AppendChildConditionalClassCode(combo, sb, rowClass);
			foreach (var action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				AppendChildConditionalClassCode(action, sb, rowClass);
			// The foreach casts each element of GridAttributes to AttributeNode, so an element of
			// another type throws here.
			foreach (AttributeNode attribute in GridAttributes)
				AppendChildConditionalClassCode(attribute, sb, rowClass);
			foreach (VariableNode var in GridVariables)
				AppendChildConditionalClassCode(var, sb, rowClass);
			foreach (SDTVariableNode svar in GridSDTVariables)
				AppendChildConditionalClassCode(svar, sb, rowClass);
		}
        #endregion

        #region List Generation
        #region Generated Attribute Collections
        #region Grid Variables
        #endregion

        #region Grid SDT Variables
        #endregion

        #region Grid Attributes
        #endregion

        #region Grid Actions
        #endregion
        #endregion
        #endregion
    }
}

/*
 * Generates source text for a web panel grid node, covering its column-selection event,
 * line-activation event and subroutine, content-view switch, save-settings code and load code.
 * Each generator returns null when the feature is off or there is nothing to emit, so that piece
 * is omitted. GetHideableColumns reads the GridColumnsNode child and feeds both the select-columns
 * event and the save-settings code, so those two agree on whether column handling appears. The
 * collection properties select child elements by path and build a new collection on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates carry the {InternalName} placeholder, so several grids on one form get
	// distinct control, variable and method names.
	[NodeDefinition(
		"Grid",
		false,
		"LanviRa.Resources.Icons, Grid",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible=true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]
	[ControlDef("GridTotalsUC",
				ControlType_Enum.CHILD,
				ControlVisibilityType_Enum.HIDDEN,
				"GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections",
			ControlType_Enum.CHILD,
			ControlVisibilityType_Enum.HIDDEN,
			"ColumnFilterSections_{InternalName}", false)]
	[ControlDef("GridFiltersUC",
			ControlType_Enum.CHILD,
			ControlVisibilityType_Enum.HIDDEN,
			"GridFiltersUC_{InternalName}", false)]
	[ControlDef("SelectColumns",
				ControlType_Enum.CHILD,
				ControlVisibilityType_Enum.HIDDEN,
				"SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC",
				ControlType_Enum.CHILD,
				ControlVisibilityType_Enum.HIDDEN,
				"OrderByUC_{InternalName}", false)]

	[ControlDef("ExportControl",
				ControlType_Enum.CHILD,
				ControlVisibilityType_Enum.HIDDEN,
				"Export_{InternalName}", false)]

	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.HIDDEN, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.HIDDEN, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.HIDDEN, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.HIDDEN, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.HIDDEN, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.HIDDEN, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.HIDDEN, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.HIDDEN, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.HIDDEN, "GridOrders_{InternalName}", true)]

	[MethodDef("SwitchToGridView", MethodType_Enum.EVENT,
		MethodVisibilityType_Enum.APAREANCE_CHOICE,
		"'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EVENT,
		MethodVisibilityType_Enum.HIDDEN,
		"'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE,
		MethodVisibilityType_Enum.CLASSIC,
		"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE,
		MethodVisibilityType_Enum.HIDDEN,
		"'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT,
				MethodVisibilityType_Enum.HIDDEN,
				"{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT,
				MethodVisibilityType_Enum.HIDDEN,
				"OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EVENT,
				MethodVisibilityType_Enum.HIDDEN,
				"'Export_{InternalName}'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		[BaseDesignerNodeMethodImplementer(MethodId.SelectColumns)]
		public string GenerateSelectColumnsMethod()
		{
			// Null rather than an empty string, so no select-columns event is emitted at all.
			if (!AllowRuntimeColumnSelection)
				return null;
			StringBuilder sb = new StringBuilder();
			IEnumerable<AttributeNode> hideableAtts;
			IEnumerable<VariableNode> hideableVars;
			IEnumerable<SDTVariableNode> hideableSDTVars;
			GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
			// The nested checks return null only when all three hideable sets are empty; one
			// hideable column of any kind is enough to emit the popup.
			if (hideableAtts.IsEmpty())
			{
				if (hideableVars.IsEmpty())
				{
					if (hideableSDTVars.IsEmpty())
						return null;
				}
			}
			// The generated call passes the program name and this grid's internal name to the
			// popup, then emits a refresh line.
			sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.InternalName);
			sb.AppendFormat("refresh\n");
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer(MethodId.OnLineActivateSubroutine)]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// The guards match GenerateOnLineActivateEventCode, so the event's Do statement never
			// names a subroutine that was left out.
			if (!this.AllowSelection)
				return null;
			if (!this.GenerateOnLineActivateEvent)
				return null;
			// An empty string, unlike null, still yields the subroutine, with an empty body.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer(MethodId.OnLineActivateEvent)]
		public string GenerateOnLineActivateEventCode()
		{
			if (!this.AllowSelection)
				return null;
			if (!this.GenerateOnLineActivateEvent)
				return null;
			// The subroutine name comes from GetMethod, so it matches the name used where the
			// subroutine itself is generated.
			return string.Format("Do {0}", GetMethod(MethodId.OnLineActivateSubroutine));
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			// Only SwitchToGridView is handled here; every other id goes to the base class.
			switch (method.Id)
			{
				case MethodId.SwitchToGridView:
					if (!this.AllowContentViewSwitch)
						return null;
					return GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}

		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode col = GetChildByType<GridColumnsNode>();
			// Without a GridColumnsNode child there are no columns to switch between, so nothing
			// is generated.
			if (col == null)
				return null;
			StringBuilder sb = new StringBuilder();
            Grid.AddSwitchGridViewCode(col, GridUtils.GetEmptyItemText(InternalName), Grid.GetAvailableContentViewOptions(this), sb);
			return sb.ToString();
		}

		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// Base settings code comes first; the column-visibility block and the order-by
			// assignment are then appended after it.
			base.AppendSpecificSaveSettingsCode(sb);
			if (this.AllowRuntimeColumnSelection)
			{
				WebFormNode webForm = Parent as WebFormNode;
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
				// Same emptiness test as GenerateSelectColumnsMethod, so the saving code is
				// emitted exactly when the select-columns event exists.
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					// The emitted sequence loads the available columns, loads the saved list into
					// the columns variable, sets each entry's ShowAttribute from that column's
					// visibility variable, saves the list and then runs HideShowColumns.
					sb.AppendLine("Do " + GetMethod(MethodId.LoadAvailableColumns));
					sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", webForm.GetPropertyValue(Properties.NETWORK.GridColumns.PropertyName), this.InternalName));
					sb.AppendLine(string.Format("For &{0} In &{1}", webForm.GetPropertyValue(Properties.NETWORK.GridColumn.PropertyName),
						webForm.GetPropertyValue(Properties.NETWORK.GridColumns.PropertyName)));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode att in hideableAtts)
					{
						// The three column kinds are told apart by how AttributeName is matched:
						// attributes by the bare name, variables with an "&" prefix and SDT
						// variables with "SDT:", so a variable named Total is matched against
						// "&Total".
						sb.AppendLine(string.Format("\tCase &{0}.AttributeName = !\"{1}\"", webForm.GetPropertyValue(Properties.NETWORK.GridColumn.PropertyName), att.AttributeName));
						sb.AppendLine(string.Format("\t\t&{0}.ShowAttribute = &{1}", webForm.GetPropertyValue(Properties.NETWORK.GridColumn.PropertyName), att.IsVisibleVariable));
					}
					foreach (VariableNode var in hideableVars)
					{
						sb.AppendLine(string.Format("\tCase &{0}.AttributeName = !\"&{1}\"", webForm.GetPropertyValue(Properties.NETWORK.GridColumn.PropertyName), var.AttributeName));
						sb.AppendLine(string.Format("\t\t&{0}.ShowAttribute = &{1}", webForm.GetPropertyValue(Properties.NETWORK.GridColumn.PropertyName), var.IsVisibleVariable));
					}
					foreach (SDTVariableNode var in hideableSDTVars)
					{
						sb.AppendLine(string.Format("\tCase &{0}.AttributeName = !\"SDT:{1}\"", webForm.GetPropertyValue(Properties.NETWORK.GridColumn.PropertyName), var.AttributeName));
						sb.AppendLine(string.Format("\t\t&{0}.ShowAttribute = &{1}", webForm.GetPropertyValue(Properties.NETWORK.GridColumn.PropertyName), var.IsVisibleSDTVariable));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GetPropertyValue(Properties.NETWORK.GridColumns.PropertyName), this.InternalName));
					sb.AppendLine(string.Format("Do {0}", GetMethod(MethodId.HideShowColumns)));
				}
			}

			// Both checks must pass before the selected order-by variable is set from the
			// settings' ordered-by variable.
			if (this.ShouldGenerateOrderByUserControl())
			{
				if (this.ShouldGenerateOrderByUI())
				{
					sb.AppendLine("&" + GetGeneratedVariable(VariableId.SelectedOrderBy).Name + " = &" + GetGeneratedVariable(VariableId.GridSettingsOrderedBy).Name);
				}
			}
		}

		// Expects a GridColumnsNode child. The child lists are fetched when this method runs, but
		// the where filters are deferred LINQ, so they run again each time a result is enumerated,
		// as happens once for the emptiness test and again in each loop.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts,
			out IEnumerable<VariableNode> hideableVars,
			out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = from att in GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
						   where att.IsHideable && att.IsInDefaultGrid
						   select att;
			// Variables whose trimmed, lower-cased Basedon starts with "subtitle[" are excluded,
			// so " Subtitle[2]" is never hideable; they must also be displayable and in the
			// default grid.
			hideableVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
						   where var.IsHideable && var.IsDisplayable && !var.Basedon.Trim().ToLower().StartsWith("subtitle[") && var.IsInDefaultGrid
						   select var;

			// SDT variables need only be hideable and not IsVisible2; unlike the other two kinds,
			// IsInDefaultGrid is not checked.
			hideableSDTVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							  where var.IsHideable && !var.IsVisible2
							  select var;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each combo under Columns appends its Load initialization with an empty first
			// argument and no further context.
			foreach (IInitialize combo in this.SelectElements("Columns/Combo"))
			{
				sb.Append(combo.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Only SDT columns whose item is a collection are yielded; evaluation is lazy, so the
			// element selection runs when the caller enumerates.
			foreach (SDTVariableNode sdtVariable in this.SelectElements("Columns/SDTVariable"))
			{
				if (sdtVariable.SDTItemIsCollection)
				{
					yield return sdtVariable;
				}
			}
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// A new collection is built on each read, so changes a caller makes to it do not
				// reach the node.
				BaseCollection<IGridVariableNode> colVariables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode variable in this.SelectElements("Columns/Variable"))
				{
					colVariables.Add(variable);
				}
				return colVariables;
			}
		}
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> colVariables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode variable in this.SelectElements("Columns/SDTVariable"))
				{
					colVariables.Add(variable);
				}
				return colVariables;
			}
		}
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> colAttributes = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in this.SelectElements("Columns/Attribute"))
				{
					colAttributes.Add(att);
				}
				return colAttributes;
			}
		}
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				// The path union gathers both Action and Combo children under Columns into one
				// list of items to initialize.
				foreach (IInitialize action in this.SelectElements("Columns/Action | Columns/Combo"))
				{
					actions.Add(action);
				}
				return actions;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			// This grid type always reports that it handles order selection itself.
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridCol = GetChildByType<GridColumnsNode>();
			// Nothing is appended unless the grid or its columns have conditional row or cell
			// classes.
			if (this.HasConditionalRowOrCellClasses(gridCol))
			{
				if (this.HasConditionalRowClasses())
				{
					// With two row conditions the output is Do Case, two Case blocks each followed
					// by that class's child code, an Otherwise block with the null class, then
					// EndCase.
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass cont in this.ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + cont.Condition);
						this.AppendChildConditionalClassCodeForRowClass(sb, cont.Name);
					}
					sb.AppendLine("Otherwise");
					this.AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// Without row classes, only the child cell-class code is emitted, with no row
					// class name.
					this.AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}

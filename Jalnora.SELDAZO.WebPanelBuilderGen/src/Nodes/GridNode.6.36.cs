/*
 * Produces source-code text for a web panel grid from its designer node tree. The class attributes
 * declare the grid's controls, variables and methods. Each name comes from a format with the
 * node's InternalName substituted in. Methods marked as method implementers return generated code,
 * or null when that method should not be emitted. GetHideableColumns filters the children of the
 * GridColumnsNode, and both the column-selection popup and the save-settings code use it; each
 * emits its runtime column code only when at least one hideable column exists. The override
 * collection properties rebuild their contents from SelectElements paths on every read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Jalnora.Common.Helpers.String;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Events;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Wrappers;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.Core.UI.Definition;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute registers a named element for this grid, built by replacing {InternalName} in
	// its format; for a grid named Grid1, GridTotal becomes GridTotal_Grid1 and OrderByUC becomes
	// OrderByUC_Grid1.
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, WebControlNameFormat = "GridFiltersUC_{InternalName}")]
	[ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.WebSession, WebControlNameFormat = "ExcelErr_{InternalName}", IsPublic = true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.WebSession, WebControlNameFormat = "ExcelFileName_{InternalName}", IsPublic = true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.WebSession, WebControlNameFormat = "GridTotal_{InternalName}", IsPublic = true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.WebSession, WebControlNameFormat = "GridColumns_{InternalName}", IsPublic = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.WebSession, WebControlNameFormat = "GridTotals_{InternalName}", IsPublic = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.WebSession, WebControlNameFormat = "GridColumn_{InternalName}", IsPublic = true)]
	[MethodDef("ExportEvent", MethodType_Enum.EventNoReturn, MethodVisibilityType_Enum.WebSession, WebMethodNameFormat = "'Export_{InternalName}'", SetWhenPropertyEnabled = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventNoReturn, MethodVisibilityType_Enum.WebFormAndUserControl, WebMethodNameFormat = "'ToggleContentView_{InternalName}'", SetWhenPropertyEnabled = true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventNoReturn, MethodVisibilityType_Enum.WebSession, WebMethodNameFormat = "'E_SelectColumns({InternalName})'", SetWhenPropertyEnabled = true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventNoReturn, MethodVisibilityType_Enum.WebSession, WebMethodNameFormat = "OrderByUC_{InternalName}.OrderByChanged", SetWhenPropertyEnabled = true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, WebControlNameFormat = "GridTotalsUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, WebControlNameFormat = "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, WebControlNameFormat = "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, WebControlNameFormat = "OrderByUC_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.WebSession, WebControlNameFormat = "SelectedOrderBy_{InternalName}", IsPublic = true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.WebSession, WebControlNameFormat = "GridOrder_{InternalName}", IsPublic = true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, WebControlNameFormat = "Export_{InternalName}")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubroutineNoReturn, MethodVisibilityType_Enum.Shared, WebMethodNameFormat = "'U_OnLineActivate({InternalName})'", SetWhenPropertyEnabled = true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SubroutineNoReturn, MethodVisibilityType_Enum.WebSession, WebMethodNameFormat = "'E_HideShowColumns({InternalName})'", SetWhenPropertyEnabled = true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.WebSession, WebControlNameFormat = "GridOrders_{InternalName}", IsPublic = true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventNoReturn, MethodVisibilityType_Enum.WebSession, WebMethodNameFormat = @"{InternalName}.OnLineActivate", SetWhenPropertyEnabled = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		#region Methods For SelectColumns

		// Returns null when runtime column selection is off, an empty string when it is on but no
		// column is hideable, and otherwise the popup call followed by a refresh.
		[ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
				// The three results are deferred LINQ queries, so each IsEmpty check walks the
				// grid's column children again.
				GetHideableColumns(out var hideableAtts, out var hideableVars, out var hideableSDTVars);
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{					
					// The popup receives the program name and this grid's Name as a quoted string,
					// so it can look up the columns saved for this grid.
					sb.AppendFormatLine("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", Name);
					sb.AppendLine("refresh");
				}
				return sb.ToString();
			}
			return null;
		}

		[ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// Returns an empty string rather than null when both flags are set, so the subroutine
			// is still declared even though it has no body.
			if (AllowSelection && GenerateOnLineActivateEvent)
				return string.Empty;
			return null; // this method is not generated
		}

		[ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// Uses the same condition as GenerateOnLineActivateEventSubroutine, so the event's Do
			// call is only produced when the subroutine it calls is also generated.
			return AllowSelection && GenerateOnLineActivateEvent ? $"Do {GetMethod(PropertiesServices.GetMethodDef("OnLineActivateSubroutine"))}" : null;
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			// Only SwitchToGridView is handled here; it yields null when the grid cannot switch
			// content views, and every other method falls through to the base class.
			switch (method.Name)
			{
				case "SwitchToGridView":
					return SupportsContentViewSwitch ? GenerateSwitchGridViewCode() : null;
				default:
					return base.GetMethod(method);
			}
		}

		public string GenerateSwitchGridViewCode()
		{
			// Without a GridColumnsNode child there is nothing to switch, so the method returns
			// null.
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
			if (gridColumns != null)
			{
				StringBuilder sb = new StringBuilder();
				Grid.AddSwitchGridViewCode(gridColumns, Variable.GetWebFormVariableName(Name), Grid.GetAvailableContentViewOptions(this), sb);
				return sb.ToString();
			}
			return null;
		}

		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base save code runs first, then the column-visibility block, then the order-by
			// assignment, and the output keeps that order.
			base.AppendSpecificSaveSettingsCode(sb);
			if (AllowRuntimeColumnSelection)
			{
				// Despite its name, this holds the root WebFormNode, and the GridColumns and
				// GridColumn variable names are read from that root rather than from this grid.
				WebFormNode gridColumns = Document.RootNode as WebFormNode;
				GetHideableColumns(out var hideableAtts, out var hideableVars, out var hideableSDTVars);
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					// Available columns are loaded before the saved list is read, so the loop
					// below works on a populated collection.
					sb.AppendLine("Do {0}".Format(GetMethod(PropertiesServices.GetMethodDef("LoadAvailableColumns"))));
					// {0} is the GridColumns variable and {1} is the grid name; for a grid Grid1
					// whose variable is GridColumns_Grid1 this emits
					// SELDAZOLoadGridColumns.Call(&Pgmname, !"Grid1", &GridColumns_Grid1).
					sb.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})".Format(gridColumns.GetPropertyValueStr("GridColumns"), this.Name));
					sb.AppendLine("For &{0} In &{1}".Format(gridColumns.GetPropertyValueStr("GridColumn"), gridColumns.GetPropertyValueStr("GridColumns")));
					sb.AppendLine("\tDo Case");
					// Attribute columns are matched by their bare name, e.g. !"CustomerId", and
					// get their visibility from the attribute's IsVisibleVariable.
					foreach (AttributeNode att in hideableAtts)
					{
						sb.AppendLine("\tCase &{1}.AttributeName = !\"{0}\"".Format(att.GetPropertyValueStr(), gridColumns.GetPropertyValueStr("GridColumn")));
						sb.AppendLine("\t\t&{1}.ShowAttribute = &{0}".Format(att.GetPropertyValueStr("IsVisibleVariable"), gridColumns.GetPropertyValueStr("GridColumn")));
					}
					foreach (VariableNode var in hideableVars)
					{
						// Variable columns are keyed with a leading ampersand, e.g. a variable
						// Total is matched as !"&Total", which keeps them distinct from attributes
						// with the same name.
						sb.AppendLine("\tCase &{1}.AttributeName = !\"&{0}\"".Format(var.GetPropertyValueStr(), gridColumns.GetPropertyValueStr("GridColumn")));
						sb.AppendLine("\t\t&{1}.ShowAttribute = &{0}".Format(var.GetPropertyValueStr("IsVisibleVariable"), gridColumns.GetPropertyValueStr("GridColumn")));
					}
					foreach (SDTVariableNode var in hideableSDTVars)
					{
						// SDT columns use the "SDT:" prefix and read their visibility from
						// IsVisibleSDTVariable instead of IsVisibleVariable.
						sb.AppendLine("\tCase &{1}.AttributeName = !\"SDT:{0}\"".Format(var.GetPropertyValueStr(), gridColumns.GetPropertyValueStr("GridColumn")));
						sb.AppendLine("\t\t&{1}.ShowAttribute = &{0}".Format(var.GetPropertyValueStr("IsVisibleSDTVariable"), gridColumns.GetPropertyValueStr("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// After the visibility flags are copied into the collection, it is saved with
					// True as the last argument, and HideShowColumns then runs on the result.
					sb.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)".Format(gridColumns.GetPropertyValueStr("GridColumns"), this.Name));
					sb.AppendLine("Do {0}".Format(GetMethod(PropertiesServices.GetMethodDef("HideShowColumns"))));
				}
			}
			// The current order is copied into SelectedOrderBy only when both the order-by user
			// control and the order-by UI are generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&{0} = &{1}".Format(GetPropertyValueStr("SelectedOrderBy"), GetPropertyValueStr("GridSettingsOrderedBy")));
			}
		}

		/// <summary>
		/// Generates the collection of columns that can be selected by the user in run time.
		/// </summary>
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// An attribute is hideable when it has an IsVisibleVariable and is not auto-numbered,
			// a variable when it has one and is not multirow, and an SDT variable when it has an
			// IsVisibleSDTVariable and is a collection.
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
				.Where(att => att.HasPropertyValue("IsVisibleVariable") && !att.IsAutoNumber());
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
				.Where(var => var.HasPropertyValue("IsVisibleVariable") && !var.IsMultirow());
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
				.Where(var => var.HasPropertyValue("IsVisibleSDTVariable") && var.IsCollection());
		}

		#endregion

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Every Combo under Columns is initialized for the Load event with an empty string and
			// a null argument, and its output is appended in document order.
			foreach (IInitialize comboActions in SelectElements("Columns/Combo"))
			{
				sb.Append(comboActions.Initialize(string.Empty, Event_Type.Load, null));
			}
		}
		// Keeps only the base class's multirow SDT variables for which UsePlainSDT returns true.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
			=> base.GetMultirowSDTVariables().Where(UsePlainSDT);

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// A new collection is built on each read, so changes to it are not kept on the
				// node.
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode _var in SelectElements("Columns/Variable"))
					gridVariables.Add(_var);
				return gridVariables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// A new collection is built on each read, holding the SDTVariable elements under
				// Columns in the order SelectElements returns them.
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode _SDTVar in SelectElements("Columns/SDTVariable"))
					gridSDTVariables.Add(_SDTVar);
				return gridSDTVariables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				// A new collection is built on each read, holding the Attribute elements under
				// Columns in the order SelectElements returns them.
				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in SelectElements("Columns/Attribute"))
					gridAttributes.Add(att);
				return gridAttributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				// The union path returns both actions and combos, so combos appear here as well as
				// in LoadComboActions.
				foreach (IInitialize action in SelectElements("Columns/Action | Columns/Combo"))
					inGridActions.Add(action);
				return inGridActions;
			}
		}

		// Always true for this grid type, so order selection is treated as handled inside the
		// grid.
		internal override bool HandlesOrderSelectionInGrid()
			=> true;

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode colNode = GetChildByType<GridColumnsNode>();
			// No load code is emitted unless the grid has conditional row or cell classes.
			if (HasConditionalRowOrCellClasses(colNode))
			{
				if (HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass selectorClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + selectorClass.Condition);
						// Each condition gets its own Case branch, whose child class code is built
						// for that condition's row selector.
						AppendChildConditionalClassCodeForRowClass(sb, selectorClass.RowClassSelector);
					}
					sb.AppendLine("Otherwise");
					// The Otherwise branch passes a null selector, so cell-level classes still
					// apply when no row condition matches.
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// With only cell classes present, the code is emitted once with a null row
					// selector and no Do Case wrapper.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}

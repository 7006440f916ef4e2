/*
 * Builds the abstract web form text for a grid, plus an optional block of column-visibility
 * toggles, by appending WebLayoutHelper fragments to a StringBuilder. GetGridAbstractWebForm
 * chooses grid properties from the multirow state, the designer settings and the grid type. It
 * wraps the grid in a container table when runtime condition columns exist or the order-by user
 * control is needed. ShouldGenerateOrderByUserControl is evaluated both when that wrapper is
 * opened and when it is closed, so both calls must return the same value for the begin and end
 * markup to balance. AppendGridContentSettingsAbstractForm lets the base class write first and
 * then adds one row per hideable column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Helpers;
using Artech.Core.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Params;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Source;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Filters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.GeneratorInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.OutputProviders;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Conditions;
using LanviRa.Utils.Helpers;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare the events, subroutines, variables and controls this node
	/// contributes, each named from a template filled with the node's InternalName, and GetVariable
	/// and GetControl calls below look them up by the first argument.
	/// </summary>
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", InternalNameDescription = "Name", InternalNameVisible = true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// Rows follow the order of the columns node's children, not the order of the hideable
		// sequences. A child is written only if it is found in the hideable sequence for its own
		// node type. Each row holds a text block captioned with the column description and, beside
		// it, the column's visibility variable with its label suppressed.
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// Base content goes first, so the toggle rows always follow it in the output.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hideableAttNodes;
				IEnumerable<VariableNode> hideableVarNodes;
				IEnumerable<SDTVariableNode> hideableSDTVarNodes;
				GetHideableColumns(out hideableAttNodes, out hideableVarNodes, out hideableSDTVarNodes);
				foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().OrderedChildren)
				{
					if (node is AttributeNode && hideableAttNodes.Contains(node as AttributeNode))
					{
						AttributeNode att = node as AttributeNode;
						sb.AppendLine(WebLayoutHelper.BeginRow());
						sb.AppendLine(WebLayoutHelper.BeginCell());
						sb.AppendLine(WebLayoutHelper.TextBlock(att.GetControl("RunTimeSelectionTextBlock"), null, att.Description));
						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.BeginCell());
						Dictionary<string, object> prop = new Dictionary<string, object>();
						prop["labelPosition"] = "None";
						sb.AppendLine(WebLayoutHelper.Variable(((IVariablesGenerator)att).GetVariable("IsVisibleVariable"), null, att.Description, null, prop));
						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.EndRow());
					}
					if (node is VariableNode && hideableVarNodes.Contains(node as VariableNode))
					{
						VariableNode var = node as VariableNode;
						sb.AppendLine(WebLayoutHelper.BeginRow());
						sb.AppendLine(WebLayoutHelper.BeginCell());
						sb.AppendLine(WebLayoutHelper.TextBlock(var.GetControl("VarRunTimeSelectorTextBlock"), null, var.Description));
						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.BeginCell());
						Dictionary<string, object> varProp = new Dictionary<string, object>();
						varProp["labelPosition"] = "None";
						sb.AppendLine(WebLayoutHelper.Variable(((IVariablesGenerator)var).GetVariable("IsVisibleVariable"), null, var.Description, null, varProp));
						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.EndRow());
					}
					// SDT variable columns use a differently named text block control and the
					// IsVisibleSDTVariable variable instead of IsVisibleVariable.
					if (node is SDTVariableNode && hideableSDTVarNodes.Contains(node as SDTVariableNode))
					{
						SDTVariableNode sdtvar = node as SDTVariableNode;
						sb.AppendLine(WebLayoutHelper.BeginRow());
						sb.AppendLine(WebLayoutHelper.BeginCell());
						sb.AppendLine(WebLayoutHelper.TextBlock(sdtvar.GetControl("RunTimeSelectorTextBlock"), null, sdtvar.Description));
						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.BeginCell());
						Dictionary<string, object> sdtProp = new Dictionary<string, object>();
						sdtProp["labelPosition"] = "None";
						sb.AppendLine(WebLayoutHelper.Variable(((IVariablesGenerator)sdtvar).GetVariable("IsVisibleSDTVariable"), null, sdtvar.Description, null, sdtProp));
						sb.AppendLine(WebLayoutHelper.EndCell());
						sb.AppendLine(WebLayoutHelper.EndRow());
					}
				}
			}
		}

		// Sortable is decided in priority order: multirow grids get false, otherwise GridSortable
		// applies only when the order-by user control setting is off. For example, GridSortable
		// true with ShowOrderByUserControl true still yields Sortable false.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = FormDesignerNode.GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);

			StringBuilder sb = new StringBuilder();

			bool headerTableLevel, drilldownControl, hasControlColumns;
			bool hasMultirrow = HasMultirrow(out headerTableLevel, out drilldownControl, out hasControlColumns);
			if (hasMultirrow)
			{
				// BackStyle is set only on this multirow path; the other paths leave it unset.
				gridProperties.Add("Sortable", false);
				gridProperties.Add("BackStyle", 3);
			}
			else if (!settings.ShowOrderByUserControl)
			{
				gridProperties.Add("Sortable", settings.GridSortable);
			}
			else
			{
				gridProperties.Add("Sortable", false);
			}
			gridProperties.Add("AllowSelection", AllowSelection);
			// The collection is added only for SDT grids, and ControlBaseTable only when a base
			// transaction exists and the grid is of the base-table type.
			if (GridType == GridType_Enum.SDTGrid) gridProperties.Add("collection", GetSDTCollection());

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				gridProperties.Add("ControlBaseTable", NameConverter.GetTableName(BaseTrn, FormDesignerNode.Model));

			gridProperties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
			// on its own, and a false flag is left out rather than written as false.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				gridProperties.Add("AllowDrag", true);
				gridProperties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
					gridProperties.Add("AllowDrag", true);
				if (this.AllowDrop)
					gridProperties.Add("AllowDrop", true);
			}
			string runtimeclasses = this.GetRunTimeClasses().ToString();
			// Selection puts the class at the front, so runtime classes "X" become
			// "Grid_AllowSelection X".
			if (AllowSelection)
			{
				runtimeclasses = "Grid_AllowSelection " + runtimeclasses;
			}
			// Opens a table, a row and a cell around the grid. With runtime condition columns, the
			// CheckAll variable fills that first cell and a second cell is opened so the grid sits
			// in a cell of its own.
			if (HasRuntimeConditionColumns || ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine(WebLayoutHelper.BeginTable(GetControl("TableGridContainer"), settings.GridContainerTableClass));
				sb.AppendLine(WebLayoutHelper.BeginRow());
				sb.AppendLine(WebLayoutHelper.BeginCell());

				if (HasRuntimeConditionColumns)
				{
					var extraProperties = new Dictionary<string, object>()
					{
						{"labelPosition", "None"},
					};
					sb.AppendLine(WebLayoutHelper.Variable(((IVariablesGenerator)this).GetVariable("CheckAll"), settings.CheckAllColumnClass, "", null, extraProperties));
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());
				}
			}
			sb.AppendLine(WebLayoutHelper.BeginSimpleGrid(GetControl("Grid"), runtimeclasses, conditions, orders, gridProperties));
			// Multirow grids get a leading ItemSelected checkbox column with a fixed width of 20
			// and height of 17, written before the regular columns.
			if (hasMultirrow)
			{
				Dictionary<string, object> varProperties = new Dictionary<string, object>();
				varProperties["ColAutoResize"] = false;
				varProperties["ColWidth"] = 20;
				varProperties["Height"] = 17;
				varProperties["ColVisible"] = true;
				varProperties["ColumnClass"] = settings.ItemSelectedColumnClass;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(((IVariablesGenerator)this).GetVariable("ItemSelected"), "CheckBoxInGrid", "", null, varProperties));
			}
			sb.AppendLine(GetChildByType<GridColumnsNode>().GetGridColumnsAbstract(webFormPart));

			sb.AppendLine(WebLayoutHelper.EndSimpleGrid());

			// Closing mirrors the opening above. When the order-by control is generated, the
			// grid's cell is closed and a new cell holds the control. The final cell, the row and
			// the table are closed in both cases.
			if (HasRuntimeConditionColumns || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());
					Dictionary<string, object> orderByProperties = new Dictionary<string, object>();
					// The & prefix turns the variable names into variable references in the
					// control's properties.
					orderByProperties["GridOrders"] = "&" + ((IVariablesGenerator)this).GetVariable("GridOrders");
					orderByProperties["SelectedOrderBy"] = "&" + ((IVariablesGenerator)this).GetVariable("SelectedOrderBy");
					sb.AppendLine(WebLayoutHelper.UserControl(FormDesignerNode.Model, GetControl("OrderByUC"), "K2BOrderBy", orderByProperties));
				}
				sb.AppendLine(WebLayoutHelper.EndCell());
				sb.AppendLine(WebLayoutHelper.EndRow());
				sb.AppendLine(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		// Returns true only when all of the following hold: the root form is responsive, the
		// settings show the order-by control, an orders child exists that includes it, and at
		// least one order's conditions point at an attribute or variable shown in the grid.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = FormDesignerNode.GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
			// If the grid has a user order by control, generate it.
			if ((FormDesignerNode.RootNode as WebFormNode).IsResponsive && settings.ShowOrderByUserControl && ordersNode != null && ordersNode.IncludeOrderByUserControl)
			{
				// An attribute matches when any grid attribute entry lists its Id, and a variable
				// matches by Id equality. Orders with null conditions are skipped, and an empty
				// sequence gives false.
				return ordersNode.GecyviLorptions().Any(or =>
						or.Conditions != null && ((or.Conditions.Attribute != null && GridAttributes.Any(abv => abv.Attributes.Contains(or.Conditions.Attribute.Id))) || (or.Conditions.Variable != null && GridVariables.Any(abw => abw.Variable.Id == or.Conditions.Variable.Id))));
			}
			// Any failed precondition yields false, so no order-by control or wrapper cell is
			// produced for it.
			return false;
		}
	}
}

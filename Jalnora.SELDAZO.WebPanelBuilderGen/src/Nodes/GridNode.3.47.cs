/*
 * Generates the abstract web-form markup for a grid node from designer settings and the node's own
 * flags. GetGridAbstractWebForm builds the grid's property set, emits the grid with an optional
 * selection checkbox column followed by the markup produced by the GridColumnsNode child, and,
 * when check-all, an order-by control or totals are needed, wraps everything in a one-row
 * container table with one cell per part. AppendGridContentSettingsAbstractForm adds one row per
 * hideable column to the base content-settings form when runtime column selection is allowed. Both
 * methods write through paired WebLayoutHelper begin/end calls, so every opened table, row and
 * cell must be closed on the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using NodeDef = Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Implements the Grid Node.
	/// </summary>
	[NodeDef("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("OrderByUCClick", MethodType_Enum.SubReference, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.SubReference, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicAndPrivate, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.SubReference, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.SubReference, MethodVisibilityType_Enum.DoNotCreate, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.SubReference, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Implicit, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Implicit, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Implicit, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Implicit, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Implicit, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Implicit, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Implicit, "GridTotals_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Implicit, "GridTotal_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Implicit, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Implicit, "ExcelErr_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Implicit, "Export_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// The base content settings are written first, so the column-visibility rows follow
			// them in the generated form.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hideableAttrs;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;

				// The hideable columns come back as three separate sets, one per node kind, and
				// each child below is tested for membership in the set matching its type.
				GetHideableColumns(out hideableAttrs, out hideableVars, out hideableSDTVars);

				// The loop follows the columns node's child order, so rows appear in column order.
				// Children that are in none of the hideable sets add nothing.
				foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
				{
					if (node is AttributeNode && hideableAttrs.Contains(node as AttributeNode))
					{
						AttributeNode attrNode = node as AttributeNode;

						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						// Each node kind uses its own control-name key for the caption text block:
						// "RunTimeSelectionTextBlock" here, "VarRunTimeSelectorTextBlock" for
						// variables and "RunTimeSelectorTextBlock" for SDT variables.
						sb.Append(WebLayoutHelper.TextBlock(attrNode.GetControlName("RunTimeSelectionTextBlock"), null, attrNode.BaseVariable));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());

						Dictionary<string, object> properties = new Dictionary<string, object>();
						// The variable's own label is suppressed because the text block in the
						// previous cell already captions the row.
						properties["labelPosition"] = "None";

						sb.Append(WebLayoutHelper.Variable(attrNode.GetVariableName("IsVisibleVariable"), null, attrNode.BaseVariable, null, properties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}

					if (node is VariableNode && hideableVars.Contains(node as VariableNode))
					{
						VariableNode varNode = node as VariableNode;

						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						sb.Append(WebLayoutHelper.TextBlock(varNode.GetControlName("VarRunTimeSelectorTextBlock"), null, varNode.BaseVariable));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());

						Dictionary<string, object> properties = new Dictionary<string, object>();
						properties["labelPosition"] = "None";

						sb.Append(WebLayoutHelper.Variable(varNode.GetVariableName("IsVisibleVariable"), null, varNode.BaseVariable, null, properties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}

					if (node is SDTVariableNode && hideableSDTVars.Contains(node as SDTVariableNode))
					{
						SDTVariableNode sdtVarNode = node as SDTVariableNode;

						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(WebLayoutHelper.BeginCell());
						sb.Append(WebLayoutHelper.TextBlock(sdtVarNode.GetControlName("RunTimeSelectorTextBlock"), null, sdtVarNode.BaseVariable));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.BeginCell());

						Dictionary<string, object> properties = new Dictionary<string, object>();
						properties["labelPosition"] = "None";

						// SDT variables resolve their visibility variable through the
						// "IsVisibleSDTVariable" key rather than "IsVisibleVariable".
						sb.Append(WebLayoutHelper.Variable(sdtVarNode.GetVariableName("IsVisibleSDTVariable"), null, sdtVarNode.BaseVariable, null, properties));
						sb.Append(WebLayoutHelper.EndCell());
						sb.Append(WebLayoutHelper.EndRow());
					}
				}
			}
		}

		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast throws InvalidCastException if Part is not a FormDesignerPart.
			WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// The capacity of 2 is only a starting size, since up to seven keys can be added
			// below.
			Dictionary<string, object> properties = new Dictionary<string, object>(2);
			// Row selection takes precedence over the designer settings: it turns sorting off
			// whatever GridSortingDisabled and GridSortable say, and also sets BackStyle. Without
			// row selection and with sorting not disabled, GridSortable true gives Sortable true.
			if (ShouldIncludeRowSelection())
			{
				properties.Add("Sortable", false);
				properties.Add("BackStyle", 3);
			}
			else if (settings.GridSortingDisabled)
				properties.Add("Sortable", false);
			else
				properties.Add("Sortable", settings.GridSortable);

			properties.Add("AllowSelection", this.AllowSelection);
			// The collection is set only for SDT grids, and the base table only for base-table
			// grids that have a BaseTrn.
			if (GridType == GridType_Enum.SDTGrid)
				properties.Add("collection", this.GetSDTCollection());
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				properties.Add("ControlBaseTable", BaseTrn.GetFullName(this.Part.Model));
			properties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both AllowDrag and AllowDrop, ignoring the
			// individual flags. Each key is added on only one branch, so Dictionary.Add never sees
			// a duplicate key.
			if (HasMultipleSelectionDragAndDrop())
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					properties.Add("AllowDrag", true);
				if (AllowDrop)
					properties.Add("AllowDrop", true);
			}

			StringBuilder webLayout = new StringBuilder();
			// With AllowSelection on, the extra class is prefixed to the hover class list; a hover
			// value "H" becomes "Grid_AllowSelection H".
			string itemHover = GetItemHover().ToString();
			if (AllowSelection)
			{
				itemHover = "Grid_AllowSelection " + itemHover;
			}

			// The container table is opened when any of the three features is present. With
			// check-all, its variable fills the first cell and a new cell is opened for the grid;
			// without it, the grid goes straight into the first cell.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations())
			{
				webLayout.Append(WebLayoutHelper.BeginTable(GetAttributeValue("TableGridContainer"), settings.GridContainerClass));
				webLayout.Append(WebLayoutHelper.BeginRow());
				webLayout.Append(WebLayoutHelper.BeginCell());
				if (ShouldIncludeCheckAll())
				{
					Dictionary<string, object> hiddenProperties = new Dictionary<string, object>();
					hiddenProperties["labelPosition"] = "None";
					webLayout.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllCaption, "", null, hiddenProperties));
					webLayout.Append(WebLayoutHelper.EndCell());
					webLayout.Append(WebLayoutHelper.BeginCell());
				}
			}

			#region Grid
			webLayout.Append(WebLayoutHelper.BeginSimpleGrid(GetAttributeValue("Grid"), itemHover, conditions, orders, properties));
			// The selection checkbox column is emitted before the user columns, making it the
			// grid's first column, with a fixed width of 20 and auto-resize turned off.
			if (ShouldIncludeRowSelection())
			{
				Dictionary<string, object> gridProperties = new Dictionary<string, object>();
				gridProperties["ColAutoResize"] = false;
				gridProperties["ColWidth"] = 20;
				gridProperties["Height"] = 17;
				gridProperties["ColVisible"] = true;
				gridProperties["ColumnClass"] = settings.SelectionColumnClass;
				webLayout.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, gridProperties));
			}
			// The columns child renders its own column markup inside the grid's begin/end pair.
			webLayout.Append(GetChildByType<GridColumnsNode>().GetContentSettingsAbstractForm(webFormPart));
			webLayout.Append(WebLayoutHelper.EndSimpleGrid());
			#endregion

			// This condition must stay identical to the one that opened the container table.
			// Otherwise the table would be closed without being opened, or left open.
			if (!(ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations()))
				return webLayout.ToString();

			if (ShouldGenerateOrderByUserControl())
			{
				webLayout.Append(WebLayoutHelper.EndCell());
				webLayout.Append(WebLayoutHelper.BeginCell());
				Dictionary<string, object> controlProperties = new Dictionary<string, object>();
				// The "&" prefix makes each property value a reference to the generated variable
				// rather than literal text.
				controlProperties["GridOrders"] = "&" + GetVariableName("GridOrders");
				controlProperties["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
				webLayout.Append(WebLayoutHelper.UserControl(this.Part.Model, GetAttributeValue("OrderByUC"), "SELDAZOOrderBy", controlProperties));
			}
			// Each user control closes the previous cell and opens its own. With check-all,
			// order-by and totals all present, the row holds four cells: check-all, grid,
			// order-by, totals.
			if (GridContainsAggregations())
			{
				webLayout.Append(WebLayoutHelper.EndCell());
				webLayout.Append(WebLayoutHelper.BeginCell());
				Dictionary<string, object> controlPropertiesTotals = new Dictionary<string, object>();
				controlPropertiesTotals["GridTotals"] = "&" + GetVariableName("GridTotals");
				webLayout.Append(WebLayoutHelper.UserControl(this.Part.Model, GetAttributeValue("GridTotalsUC"), "SELDAZOGridTotals", controlPropertiesTotals));
			}

			// Closes the last open cell, then the row and the container table opened at the start.
			webLayout.Append(WebLayoutHelper.EndCell());
			webLayout.Append(WebLayoutHelper.EndRow());
			webLayout.Append(WebLayoutHelper.EndTable());
			return webLayout.ToString();
		}
	}
}

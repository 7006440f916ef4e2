/*
 * Builds the abstract web form markup for a grid by appending WebLayoutHelper fragments to a
 * StringBuilder, and adds optional column-visibility rows to the grid's content settings.
 * GetGridAbstractWebForm works out grid and column properties from the node's flags and the
 * panel's WebPanelDesignerSettings. It emits the grid and its columns, and may wrap them in a
 * table that also holds a check-all variable and an order-by user control.
 * ShouldGenerateOrderByUserControl decides whether that control is added. It is called once before
 * the grid is emitted and again after, so the wrapper's opening and closing tags are written under
 * the same condition. The class attributes declare the events, subroutines, controls and variables
 * used by the generated code, each named from a template containing {InternalName}.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using LanviRa.Resources;

	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Language;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner;
	using KB = Jalnora.Architecture.Common.Objects;
	using WP = Jalnora.Genexus.Common.Parts.WebForm;

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible=true, InternalNameDescription = "Name", 
		CaptionProperties="InternalName")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
		"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef(NodeNames.METHOD_HIDE_SHOW_COLUMNS, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected,
		"'E_" + NodeNames.METHOD_HIDE_SHOW_COLUMNS + "({InternalName})'", true)]
	[MethodDef(NodeNames.METHOD_SELECT_COLUMNS, MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, 
		"'E_" + NodeNames.METHOD_SELECT_COLUMNS + "({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Simple, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Simple, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// Runs the base settings first, then, when runtime column selection is on, appends one
		// two-cell row per hideable column: a text block showing the column description and its
		// visibility variable. Rows follow the order of the GridColumnsNode children, not the
		// order of the hideable lists.
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hideableAttributes;
				IEnumerable<VariableNode> hideableVariables;
				IEnumerable<SDTVariableNode> hideableSDTVariables;

				// Children missing from all three lists get no row, so only hideable columns
				// receive a visibility selector.
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);
				foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
				{
					// Attribute, variable and SDT variable columns each read their text block and
					// visibility variable from differently named properties, so each type has its
					// own branch.
					if (node is AttributeNode && hideableAttributes.Contains(node as AttributeNode))
					{
						AttributeNode attNode = node as AttributeNode;
						sb.Append(WebLayoutHelper.TableLayoutRow());
						sb.Append(WebLayoutHelper.TableLayoutCell());
						sb.Append(WebLayoutHelper.TextBlock(attNode.GetPropertyValueString("RunTimeSelectionTextBlock"), null, attNode.Description));
						sb.Append(WebLayoutHelper.EndTableLayoutCell());
						sb.Append(WebLayoutHelper.TableLayoutCell());
						Dictionary<string, object> props = new Dictionary<string, object>();
						// The label is hidden because the text block in the previous cell already
						// shows the description.
						props["labelPosition"] = "None";
						sb.Append(WebLayoutHelper.Variable((string)attNode.GetPropertyValue("IsVisibleVariable"), null, attNode.Description, null, props));
						sb.Append(WebLayoutHelper.EndTableLayoutCell());
						sb.Append(WebLayoutHelper.EndTableLayoutRow());
					}

					if (node is VariableNode && hideableVariables.Contains(node as VariableNode))
					{
						VariableNode varNode = (node as VariableNode);

						sb.Append(WebLayoutHelper.TableLayoutRow());
						sb.Append(WebLayoutHelper.TableLayoutCell());
						sb.Append(WebLayoutHelper.TextBlock(varNode.GetPropertyValueString("VarRunTimeSelectorTextBlock"), null, varNode.Description));
						sb.Append(WebLayoutHelper.EndTableLayoutCell());
						sb.Append(WebLayoutHelper.TableLayoutCell());
						Dictionary<string, object> props = new Dictionary<string, object>();
						props["labelPosition"] = "None";
						sb.Append(WebLayoutHelper.Variable((string)(varNode).GetPropertyValue("IsVisibleVariable"), null, varNode.Description, null, props));
						sb.Append(WebLayoutHelper.EndTableLayoutCell());
						sb.Append(WebLayoutHelper.EndTableLayoutRow());
					}

					if (node is SDTVariableNode && hideableSDTVariables.Contains(node as SDTVariableNode))
					{
						SDTVariableNode sdtVarNode = node as SDTVariableNode;

						sb.Append(WebLayoutHelper.TableLayoutRow());
						sb.Append(WebLayoutHelper.TableLayoutCell());
						sb.Append(WebLayoutHelper.TextBlock(sdtVarNode.GetPropertyValueString("RunTimeSelectorTextBlock"), null, sdtVarNode.Description));
						sb.Append(WebLayoutHelper.EndTableLayoutCell());
						sb.Append(WebLayoutHelper.TableLayoutCell());

						Dictionary<string, object> propsVar = new Dictionary<string, object>
						{
							{ "labelPosition", "None" }
						};

						// SDT variable columns store their visibility variable under
						// IsVisibleSDTVariable rather than IsVisibleVariable.
						sb.Append(WebLayoutHelper.Variable((string)sdtVarNode.GetPropertyValue("IsVisibleSDTVariable"), null, sdtVarNode.Description, null, propsVar));
						sb.Append(WebLayoutHelper.EndTableLayoutCell());
						sb.Append(WebLayoutHelper.EndTableLayoutRow());
					}
				}
			}
		}

		// Returns the full markup for the grid, optionally wrapped in a table. The wrapper, when
		// present, holds a check-all cell, then the grid cell, then an order-by control cell.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			Dictionary<string, object> userControlProperties = null;
			// Each user-control property value is the literal variable name prefixed with "&". For
			// example, a literal of GridOrders_Grid1 becomes "&GridOrders_Grid1".
			if (ShouldGenerateOrderByUserControl())
			{
				userControlProperties = new Dictionary<string, object>();
				userControlProperties["GridOrders"] = "&" + this.GetLiteralPropertyValue("GridOrders");
				userControlProperties["SelectedOrderBy"] = "&" + this.GetLiteralPropertyValue("SelectedOrderBy");
			}

			Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
			Dictionary<string, object> columnProperties = new Dictionary<string, object>(2);

			WebPanelDesignerSettings settings = (DesignedPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder sb = new StringBuilder();
			string gridOrigin = GridLayoutOrigin.ToString();
			if (AllowSelection)
			{
				// The selection class goes before the layout origin, so a layout origin X gives
				// the origin string "Grid_AllowSelection X".
				gridOrigin = "Grid_AllowSelection " + gridOrigin;
			}
			// The wrapper table opens if there are selectable items or an order-by control. When
			// selectable items exist, the check-all variable fills the first cell and a new cell
			// is opened for the grid.
			if (ContainsSelectableItems || ShouldGenerateOrderByUserControl())
			{
				sb.Append(WebLayoutHelper.TableLayout(this.GetPropertyValueString("TableGridContainer"), settings.TableGridContainerClass));
				sb.Append(WebLayoutHelper.TableLayoutRow());
				sb.Append(WebLayoutHelper.TableLayoutCell());
				if (ContainsSelectableItems)
				{
					Dictionary<string, object> cbProps = new Dictionary<string, object>();
					cbProps["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(this.GetLiteralPropertyValue("CheckAll"), settings.CheckAllClass, "", null, cbProps));
					sb.Append(WebLayoutHelper.EndTableLayoutCell());
					sb.Append(WebLayoutHelper.TableLayoutCell());
				}
			}

			// GenerateMultirow properties
			bool hideMultirowHeader;
			bool inlineSelect;
			bool hideInlineVariables;
			// Only the return value is used below; the three out values are received but not read
			// in this method.
			bool generateMultirow = HasMultirrow(out hideMultirowHeader, out inlineSelect, out hideInlineVariables);

			// A multirow grid is never sortable and gets fixed 20-wide columns. Otherwise the
			// Sortable setting applies, unless ShowOrderBy is on, in which case header sorting is
			// turned off.
			if (generateMultirow)
			{
				gridProperties.Add("Sortable", false);
				gridProperties.Add("BackStyle", 3);
				columnProperties.Add("ColAutoResize", false);
				columnProperties.Add("ColWidth", 20);
			}
			else if (!settings.ShowOrderBy)
			{
				gridProperties.Add("Sortable", settings.Sortable);
			}
			else
			{
				gridProperties.Add("Sortable", false);
			}

			gridProperties.Add("AllowSelection", AllowSelection);
			// A collection is set only for SDT grids. A base table is set only for base-table
			// grids whose BaseTrn is not null.
			if (GridType == GridType_Enum.SDTGrid)
			{
				gridProperties.Add("collection", GetSDTCollection());
			}

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				gridProperties.Add("ControlBaseTable", BaseTrn.GetExpandedName(DesignedPart.Model));
			}

			gridProperties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop enables both drag and drop. Otherwise each flag is
			// added only when it is true, so a false flag leaves the key absent rather than set to
			// false.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridProperties.Add("AllowDrag", true);
				gridProperties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					gridProperties.Add("AllowDrag", true);
				}

				if (AllowDrop)
				{
					gridProperties.Add("AllowDrop", true);
				}
			}

			sb.Append(
				WebLayoutHelper.BeginSimpleGrid(this.GetPropertyValueString("Grid"), gridOrigin, conditions,
					orders, gridProperties));

			// Generate Multirow columns
			if (generateMultirow)
			{
				Dictionary<string, object> selectProps = new Dictionary<string, object>();
				selectProps["ColAutoResize"] = false;
				selectProps["ColWidth"] = 20;
				selectProps["Height"] = 17;
				selectProps["ColVisible"] = true;
				selectProps["ColumnClass"] = settings.ColStyle;

				sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetLiteralPropertyValue("ItemSelected"), "CheckBoxInGrid", "", null, selectProps));
			}

			// The column markup comes from the GridColumnsNode child. That child must exist,
			// because its result is appended without a null check.
			sb.Append(GetChildByType<GridColumnsNode>().AsString(webFormPart));

			sb.Append(WebLayoutHelper.EndSimpleGrid());

			// This mirrors the opening condition so the table, row and cell tags balance. The
			// order-by control, when present, goes into a new cell after the grid cell.
			if (ContainsSelectableItems || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndTableLayoutCell());
					sb.Append(WebLayoutHelper.TableLayoutCell());
					sb.Append(WebLayoutHelper.UserControl(DesignedPart.Model, this.GetPropertyValueString("OrderByUC"), "SELDAZOOrderBy", userControlProperties));
				}

				sb.Append(WebLayoutHelper.EndTableLayoutCell());
				sb.Append(WebLayoutHelper.EndTableLayoutRow());
				sb.Append(WebLayoutHelper.EndTableLayout());
			}

			return sb.ToString();
		}

		// Returns true only if the root form uses the abstract form, ShowOrderBy is on, an
		// OrdersNode child with order options exists, and at least one option orders by a name
		// matching a grid attribute or grid variable. For example, an option ordering by
		// CustomerName counts only if CustomerName is a grid attribute or variable.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = (DesignedPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ordersNode = GetChildByType<OrdersNode>();

			if ((DesignedPart.RootNode as WebFormNode).UseAbstractForm && settings.ShowOrderBy)
			{
				// Checks if there are order options on grid columns
				if (ordersNode != null && ordersNode.HasOrderOptions)
				{
					// Options whose OrderBy is null are skipped, and names are compared exactly
					// with ==.
					return ordersNode.GecyviLorptions().Any(or => or.OrderBy != null
						&& (GridAttributes.Any(att => att.Name == or.OrderBy.Name) || GridVariables.Any(abw => abw.Name == or.OrderBy.Name)));
				}
			}

			return false;
		}
	}
}

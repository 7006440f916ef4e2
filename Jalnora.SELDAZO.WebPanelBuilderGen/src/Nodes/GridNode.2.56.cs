/*
 * Produces the abstract web form text for a grid designer node: the grid with its settings, and
 * for columns that can be hidden, rows that pair a text block with a visibility variable.
 * GetGridAbstractWebForm builds the settings dictionary from the designer settings and node flags,
 * then emits the grid. When runtime column selection or the order-by user control applies, it
 * wraps the grid in a one-row container table. ShouldGenerateOrderByUserControl is evaluated both
 * when that table is opened and when it is closed, so the two markup halves match. The class
 * attributes declare the events, subroutines, controls and variables whose names are built from
 * the node's InternalName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates carry an {InternalName} placeholder, so every declared event, control and
	// variable is tied to this grid's internal name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Required, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Required, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Recommended, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Required, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Required, "'E_SelectColumns({InternalName})'", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Parametrized, ControlVisibilityType_Enum.Required, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Parametrized, ControlVisibilityType_Enum.Required, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Required, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Required, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Required, "SelectedOrderBy_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		
		// After the base settings, adds one row per hideable column, and only when runtime column
		// selection is on. Each row has a caption cell and a second cell holding that column's
		// visibility variable.
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hideableAttributes;
				IEnumerable<VariableNode> hideableVariables;
				IEnumerable<SDTVariableNode> hideableSDTVariables;
				// The hideable sets come back split by column kind. The loop walks the
				// GridColumnsNode children in their own order, so rows follow column order, and
				// the Contains checks skip columns that are not hideable.
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);
				using (IEnumerator<BaseDesignerNode> colsEnumerator = GetChildByType<GridColumnsNode>().Children.GetEnumerator())
				{
					while (colsEnumerator.MoveNext())
					{
						BaseDesignerNode col = colsEnumerator.Current;
						// The three kind checks are independent. A child that is none of these
						// kinds, or is not in its hideable set, emits nothing.
						if (col is AttributeNode && hideableAttributes.Contains(col as AttributeNode))
						{
							AttributeNode attribute = col as AttributeNode;
							sb.AppendLine(WebLayoutHelper.BeginControlRow());
							sb.AppendLine(WebLayoutHelper.BeginControlCell());
							sb.AppendLine(WebLayoutHelper.Variable((string)attribute.GetControlName("RunTimeSelectionTextBlock"), null, attribute.Name));
							sb.AppendLine(WebLayoutHelper.EndControlCell());
							sb.AppendLine(WebLayoutHelper.BeginControlCell());
							Dictionary<string, object> attributeSettings = new Dictionary<string, object>();
							// The label is suppressed because the first cell of the row already
							// shows the column name.
							attributeSettings["labelPosition"] = "None";
							sb.AppendLine(WebLayoutHelper.Variable((string)attribute.GetVariableName("IsVisibleVariable"), null, attribute.Name, null, attributeSettings));
							sb.AppendLine(WebLayoutHelper.EndControlCell());
							sb.AppendLine(WebLayoutHelper.EndControlRow());
						}
						if (col is VariableNode && hideableVariables.Contains(col as VariableNode))
						{
							VariableNode varNode = col as VariableNode;
							sb.AppendLine(WebLayoutHelper.BeginControlRow());
							sb.AppendLine(WebLayoutHelper.BeginControlCell());
							// Control and variable name keys differ by column kind: variables use
							// VarRunTimeSelectorTextBlock here, while attributes use
							// RunTimeSelectionTextBlock.
							sb.AppendLine(WebLayoutHelper.Variable((string)varNode.GetControlName("VarRunTimeSelectorTextBlock"), null, varNode.Name));
							sb.AppendLine(WebLayoutHelper.EndControlCell());
							sb.AppendLine(WebLayoutHelper.BeginControlCell());
							Dictionary<string, object> variableSettings = new Dictionary<string, object>();
							variableSettings["labelPosition"] = "None";
							sb.AppendLine(WebLayoutHelper.Variable((string)varNode.GetVariableName("IsVisibleVariable"), null, varNode.Name, null, variableSettings));
							sb.AppendLine(WebLayoutHelper.EndControlCell());
							sb.AppendLine(WebLayoutHelper.EndControlRow());
						}
						if (col is SDTVariableNode && hideableSDTVariables.Contains(col as SDTVariableNode))
						{
							SDTVariableNode sdtVarNode = col as SDTVariableNode;
							sb.AppendLine(WebLayoutHelper.BeginControlRow());
							sb.AppendLine(WebLayoutHelper.BeginControlCell());
							sb.AppendLine(WebLayoutHelper.Variable((string)sdtVarNode.GetControlName("RunTimeSelectorTextBlock"), null, sdtVarNode.Name));
							sb.AppendLine(WebLayoutHelper.EndControlCell());
							sb.AppendLine(WebLayoutHelper.BeginControlCell());
							Dictionary<string, object> sdtVarSettings = new Dictionary<string, object>();
							sdtVarSettings["labelPosition"] = "None";
							// SDT variable columns use their own IsVisibleSDTVariable key instead
							// of IsVisibleVariable.
							sb.AppendLine(WebLayoutHelper.Variable((string)sdtVarNode.GetVariableName("IsVisibleSDTVariable"), null, sdtVarNode.Name, null, sdtVarSettings));
							sb.AppendLine(WebLayoutHelper.EndControlCell());
							sb.AppendLine(WebLayoutHelper.EndControlRow());
						}
					}
				}
			}
		}

		// Returns the grid markup as one string. With the container table, the layout is one row:
		// an optional check-all cell, the grid cell, and an optional order-by cell.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)ImplementationPart).GetSettingsProperties<WebPanelDesignerSettings>();

			var commonSettings = new Dictionary<string, object>(2);
			// Only the boolean result matters here; the three out values are discarded.
			bool hasMultirrow = this.HasMultirrow
				(out bool _, out bool _,
				out bool _);

			// Multirow grids are never sortable and get BackStyle 3. Otherwise SortableGrid is
			// used only when the order-by user control is disabled; with it enabled, the grid
			// itself is left unsortable.
			if (hasMultirrow)
			{
				commonSettings.Add("Sortable", false);
				commonSettings.Add("BackStyle", 3);
			}
			else if (!settings.UseOrderByUserControl)
			{
				commonSettings.Add("Sortable", settings.SortableGrid);
			}
			else
			{
				commonSettings.Add("Sortable", false);
			}

			commonSettings.Add("AllowSelection", AllowSelection);

			if (this.GridType == GridType_Enum.SDTGrid)
				commonSettings.Add("collection", this.GetSDTCollection());

			// A control base table is added only for WithBaseTable grids that have a BaseTrn.
			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
				commonSettings.Add("ControlBaseTable", this.BaseTrn.GetControlBaseTable(ImplementationPart.Model));

			commonSettings.Add("MaxRows", maxRows);

			// Drag-and-drop multiple selection forces both flags on, whatever AllowDrag and
			// AllowDrop say. Otherwise each key is added only when its flag is true and is absent
			// when false.
			if (HasMultipleSelectionDragAndDrop())
			{
				commonSettings.Add("AllowDrag", true);
				commonSettings.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					commonSettings.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					commonSettings.Add("AllowDrop", true);
				}
			}

			StringBuilder sb = new StringBuilder();
			var googleVis = GoogleVisualizations.ToString();
			// With selection allowed, a class is prefixed; for example a GoogleVisualizations
			// value "X" becomes "Grid_AllowSelection X".
			if (AllowSelection)
			{
				googleVis = "Grid_AllowSelection " + googleVis;
			}

			// Opens the table, row and first cell. With column selection, that first cell holds
			// CheckAll and a second cell is opened for the grid. Otherwise the grid sits in the
			// first cell.
			if (AllowRuntimeColumnSelection || ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine(WebLayoutHelper.BeginControlTable((string)this.GetControlName("TableGridContainer"), settings.AutoResizeContainers));
				sb.AppendLine(WebLayoutHelper.BeginControlRow());
				sb.AppendLine(WebLayoutHelper.BeginControlCell());
				if (AllowRuntimeColumnSelection)
				{
					Dictionary<string, object> settingsToControl = new Dictionary<string, object>();
					settingsToControl["labelPosition"] = "None";
					sb.AppendLine(WebLayoutHelper.Variable((string)this.GetVariableName("CheckAll"), (string)settings.CheckAllLabel, "", null, settingsToControl));
					sb.AppendLine(WebLayoutHelper.EndControlCell());
					sb.AppendLine(WebLayoutHelper.BeginControlCell());
				}
			}

			// Grid
			sb.AppendLine(WebLayoutHelper.BeginSimpleGrid((string)this.GetControlName("Grid"), googleVis, conditions, orders, commonSettings));
			// Multirow grids get a fixed 20-wide, non-resizing selection column emitted before the
			// regular columns.
			if (hasMultirrow)
			{
				Dictionary<string, object> itemSelectedSettings = new Dictionary<string, object>();
				itemSelectedSettings["ColAutoResize"] = false;
				itemSelectedSettings["ColWidth"] = 20;
				itemSelectedSettings["Height"] = 17;
				itemSelectedSettings["ColVisible"] = true;
				itemSelectedSettings["ColumnClass"] = settings.CheckBoxColumnClass;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable((string)this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, itemSelectedSettings));
			}
			sb.AppendLine(GetChildByType<GridColumnsNode>().GetGridColumnsSettings(webFormPart));

			sb.AppendLine(WebLayoutHelper.EndSimpleGrid());

			// Same condition as where the table was opened, so every Begin call above gets its
			// matching End.
			if (AllowRuntimeColumnSelection || ShouldGenerateOrderByUserControl())
			{
				// Closes the grid cell and opens one for the order-by control. Its properties
				// reference the GridOrders and SelectedOrderBy variables with a leading "&".
				if (ShouldGenerateOrderByUserControl())
				{
					// OrderBy Column
					sb.AppendLine(WebLayoutHelper.EndControlCell());
					sb.AppendLine(WebLayoutHelper.BeginControlCell());
					Dictionary<string, object> orderByProperties = new Dictionary<string, object>();
					orderByProperties["GridOrders"] = "&" + this.GetVariableName("GridOrders");
					orderByProperties["SelectedOrderBy"] = "&" + this.GetVariableName("SelectedOrderBy");
					sb.AppendLine(WebLayoutHelper.UserControl((KBModel)ImplementationPart.Model, (string)this.GetControlName("OrderByUC"), "SELDAZOOrderBy", orderByProperties));
				}
				// Closes whichever cell is still open: the order-by cell if one was added,
				// otherwise the grid cell.
				sb.AppendLine(WebLayoutHelper.EndControlCell());
				sb.AppendLine(WebLayoutHelper.EndControlRow());
				sb.AppendLine(WebLayoutHelper.EndControlTable());
			}

			return sb.ToString();
		}

		#region OrderBy Column

		// Returns true only when all of these hold: the root form shows order-by, the settings
		// enable the user control, an OrdersNode child exists with at least one option, and some
		// option's expression matches a grid column.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)ImplementationPart).GetSettingsProperties<WebPanelDesignerSettings>();
			var orders = GetChildByType<OrdersNode>();

			// Expects the root node to be a WebFormNode, since ShowOrderBy is read from it
			// directly.
			WebFormNode webPanelNode = ImplementationPart.RootNode as WebFormNode;
			if (!webPanelNode.ShowOrderBy)
				return false;

			// should not generate orderby if explicitly say no
			if (!settings.UseOrderByUserControl)
				return false;

			if (orders == null)
				return false;

			// should not generate orderby if has no order options
			if (!orders.GecyviLorptions().Any())
				return false;

			return orders.GecyviLorptions().Any(@or =>
			{
				// Options without an expression tree never count as a match.
				if (@or.ExpTree == null)
					return false;
				// An option matches an attribute column through AreEqual on its NumAtt, or a
				// variable column whose VariableName equals the compact string of the expression.
				if (GridAttributes.Any(a => AreEqual(a, @or.ExpTree.NumAtt)))
					return true;
				return GridVariables.Any(v => v.VariableName.Equals(@or.ExpTree.ToCompactString()));
			});
		}
		
		#endregion
	}
}

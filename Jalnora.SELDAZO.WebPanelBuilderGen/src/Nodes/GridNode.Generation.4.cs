/*
 * Builds the abstract web form text for a grid node. The node's own grid markup is wrapped in a
 * table only when a check-all toggle or an order-by user control is needed, and the same condition
 * is checked again after the grid so the table it opened is closed. When runtime column selection
 * is on, one row is added to the settings form for each hideable column, holding a label and a
 * visibility variable. Whether the order-by control is emitted depends on the designer settings
 * and on whether any order option names a column shown in the grid.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

using Artech.Architecture.Common.Collections;

using Artech.Udm.Framework;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		#region Methods
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// The base content is written first, so the column-selection rows below always follow
			// it in the same builder.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// GetHideableColumns fills three sets, and a row is written only for a column
				// found in one of them. The loop walks the GridColumnsNode children, so the rows
				// come out in column order rather than in set order.
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
				foreach (BaseDesignerNode n in this.GetChildByType<GridColumnsNode>().Children)
				{
					// Each node type is tested on its own, so a child that is in none of the three
					// sets, or is of another type, adds nothing.
					if (n is AttributeNode && hideableAtts.Contains(n as AttributeNode))
					{
						AttributeNode attribute = n as AttributeNode;
						sb.AppendLine(WebLayoutHelper.OpenRow());
						sb.AppendLine(WebLayoutHelper.OpenCell());
						sb.AppendLine(WebLayoutHelper.TextBlock(attribute.GetControlName("RunTimeSelectionTextBlock"), null, attribute.Description));
						sb.AppendLine(WebLayoutHelper.CloseCell());
						sb.AppendLine(WebLayoutHelper.OpenCell());
						// labelPosition None hides the variable's own label, because the text
						// block in the first cell already shows the description.
						var properties = new Dictionary<string, object> { { "labelPosition", "None" } };
						sb.AppendLine(WebLayoutHelper.Variable(attribute.GetVariableName("IsVisibleVariable"), null, attribute.Description, null, properties));
						sb.AppendLine(WebLayoutHelper.CloseCell());
						sb.AppendLine(WebLayoutHelper.CloseRow());
					}
					if (n is VariableNode && hideableVars.Contains(n as VariableNode))
					{
						VariableNode vb = n as VariableNode;
						sb.AppendLine(WebLayoutHelper.OpenRow());
						sb.AppendLine(WebLayoutHelper.OpenCell());
						sb.AppendLine(WebLayoutHelper.TextBlock(vb.GetControlName("VarRunTimeSelectorTextBlock"), null, vb.Description));
						sb.AppendLine(WebLayoutHelper.CloseCell());
						sb.AppendLine(WebLayoutHelper.OpenCell());
						var properties = new Dictionary<string, object> { { "labelPosition", "None" } };
						sb.AppendLine(WebLayoutHelper.Variable(vb.GetVariableName("IsVisibleVariable"), null, vb.Description, null, properties));
						sb.AppendLine(WebLayoutHelper.CloseCell());
						sb.AppendLine(WebLayoutHelper.CloseRow());
					}
					if (n is SDTVariableNode && hideableSDTVars.Contains(n as SDTVariableNode))
					{
						SDTVariableNode vb = n as SDTVariableNode;
						sb.AppendLine(WebLayoutHelper.OpenRow());
						sb.AppendLine(WebLayoutHelper.OpenCell());
						sb.AppendLine(WebLayoutHelper.TextBlock(vb.GetControlName("RunTimeSelectorTextBlock"), null, vb.Description));
						sb.AppendLine(WebLayoutHelper.CloseCell());
						sb.AppendLine(WebLayoutHelper.OpenCell());
						var properties = new Dictionary<string, object> { { "labelPosition", "None" } };
						// The SDT branch uses its own keys for the control and variable names, so
						// those names differ from the ones made for attributes and plain
						// variables.
						sb.AppendLine(WebLayoutHelper.Variable(vb.GetVariableName("IsVisibleSDTVariable"), null, vb.Description, null, properties));
						sb.AppendLine(WebLayoutHelper.CloseCell());
						sb.AppendLine(WebLayoutHelper.CloseRow());
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The hard cast throws if WebFormPart is not a FormDesignerPart.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.WebFormPart).GetSettingsProperties<WebPanelDesignerSettings>();

			var labelMetadata = new Dictionary<string, object>(2);

			var columnMetadata = new Dictionary<string, object>(2);

			bool hasMultirow;
			bool _1, _2, _3;
			// The assignment keeps the multirow result for the checkbox column added later, and
			// the three out values are discarded. A multirow grid turns sorting off and fixes the
			// columns at width 20.
			if (hasMultirow = this.HasMultirrow(out _1, out _2, out _3))
			{
				labelMetadata.Add("Sortable", false);
				labelMetadata.Add("BackStyle", 3);

				columnMetadata.Add("ColAutoResize", false);
				columnMetadata.Add("ColWidth", 20);
			}
			else if (settings.GenerateOrderByUserControl != true)
			{
				// The check is != true, so a null setting counts as off, and sorting then follows
				// GenerateSortableTables. When the order-by control setting is true, header
				// sorting is turned off instead.
				labelMetadata.Add("Sortable", settings.GenerateSortableTables);
			}
			else
			{
				labelMetadata.Add("Sortable", false);
			}

			labelMetadata.Add("AllowSelection", this.AllowSelection);

			if (this.GridType == GridType_Enum.SDTGrid)
			{
				labelMetadata.Add("collection", this.GetSDTCollection());
			}

			// The base table is added only when a base transaction exists and the grid type is
			// WithBaseTable.
			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				labelMetadata.Add("ControlBaseTable", this.BaseTrn.GetControlBaseTable((this.WebFormPart as FormDesignerPart).KBModel));
			}

			labelMetadata.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop turns on both flags. Otherwise each flag is added
			// only when its own property is set, so a missing key stands for false.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				labelMetadata.Add("AllowDrag", true);
				labelMetadata.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					labelMetadata.Add("AllowDrag", true);
				}

				if (this.AllowDrop)
				{
					labelMetadata.Add("AllowDrop", true);
				}
			}
			StringBuilder sb = new StringBuilder();

			string gridSelectionData = this.CondicionesSeleccion.ToString();

			if (this.AllowSelection)
			{
				// With AllowSelection on, "Grid_AllowSelection " is put in front of the selection
				// conditions, so "X" becomes "Grid_AllowSelection X".
				gridSelectionData = "Grid_AllowSelection " + gridSelectionData;
			}

			if (this.ToggleCheckBoxInGrid != ToggleCheckBoxInGridEnum.No || this.ShouldGenerateOrderByUserControl())
			{
				// The check-all variable goes in the first cell, and a fresh cell is then opened
				// for the grid. With the toggle on and the order-by control off, the output is
				// table, row, cell(check-all), close cell, open cell, grid, close cell, close row,
				// close table.
				sb.AppendLine(WebLayoutHelper.OpenTable(this.GetControlName("TableGridContainer"), settings.HeightAreaGridMobile));
				sb.AppendLine(WebLayoutHelper.OpenRow());
				sb.AppendLine(WebLayoutHelper.OpenCell());

				if (this.ToggleCheckBoxInGrid != ToggleCheckBoxInGridEnum.No)
				{
					var toggleCheckAllProperties = new Dictionary<string, object> { { "labelPosition", "None" } };
					sb.AppendLine(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settings.ColumnClass, "", null, toggleCheckAllProperties));
					sb.AppendLine(WebLayoutHelper.CloseCell());
					sb.AppendLine(WebLayoutHelper.OpenCell());
				}
			}
			sb.AppendLine(WebLayoutHelper.BeginSimpleGrid(this.GetControlName("Grid"), gridSelectionData, conditions, orders, labelMetadata));
			// The ItemSelected checkbox column comes before the columns written by
			// GridColumnsNode, so it shows first.
			if (hasMultirow)
			{
				var propertiesVariableSelection = new Dictionary<string, object>();
				propertiesVariableSelection["ColAutoResize"] = false;
				propertiesVariableSelection["ColWidth"] = 20;
				propertiesVariableSelection["Height"] = 17;
				propertiesVariableSelection["ColVisible"] = true;
				propertiesVariableSelection["ColumnClass"] = settings.CheckBoxColumnClass;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, propertiesVariableSelection));
			}
			sb.AppendLine(GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			sb.AppendLine(WebLayoutHelper.EndSimpleGrid());

			// This repeats the opening condition so that every opened table, row and cell is
			// closed. Because ShouldGenerateOrderByUserControl is evaluated again here, it must
			// give the same answer both times.
			if (this.ToggleCheckBoxInGrid != ToggleCheckBoxInGridEnum.No || this.ShouldGenerateOrderByUserControl())
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					// The cell that holds the grid is closed, and the order-by control gets its
					// own cell next to it.
					sb.AppendLine(WebLayoutHelper.CloseCell());
					sb.AppendLine(WebLayoutHelper.OpenCell());
					var ucProperties = new Dictionary<string, object>();
					// The "&" prefix makes these property values refer to the grid's GridOrders
					// and SelectedOrderBy variables rather than to literal text.
					ucProperties["GridOrders"] = "&" + this.GetVariableName("GridOrders");
					ucProperties["SelectedOrderBy"] = "&" + this.GetVariableName("SelectedOrderBy");
					sb.AppendLine(WebLayoutHelper.UserControl((this.WebFormPart as FormDesignerPart).KBModel, this.GetControlName("OrderByUC"), "SELDAZOOrderBy", ucProperties));
				}
				sb.AppendLine(WebLayoutHelper.CloseCell());
				sb.AppendLine(WebLayoutHelper.CloseRow());
				sb.AppendLine(WebLayoutHelper.CloseTable());
			}
			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.WebFormPart).GetSettingsProperties<WebPanelDesignerSettings>();

			OrdersNode ordersNode = this.GetChildByType<OrdersNode>();

			// The control is considered only for a web form root whose designer setting is exactly
			// true. A null setting yields false.
			if (this.WebFormPart.Root is WebFormNode && settings.GenerateOrderByUserControl == true)
			{
				if (ordersNode != null && ordersNode.HasOrderOptions())
				{
					// At least one order option must have a non-null Attribute whose name matches
					// a grid attribute or grid variable by exact string comparison. For example,
					// if the options are Name and Date but the grid shows only Date, the result is
					// true; if the grid shows neither, it is false.
					return ordersNode.GecyviLorptions().Any(orderOption => orderOption.Attribute != null
						&& (GridAttributes.Any(gridAttribute => gridAttribute.Name == orderOption.Attribute.Name)
							|| GridVariables.Any(gridVariable => gridVariable.Name == orderOption.Attribute.Name)));
				}
			}

			// This is also reached when the orders node is missing or has no options.
			return false;
        }
        #endregion
    }
}

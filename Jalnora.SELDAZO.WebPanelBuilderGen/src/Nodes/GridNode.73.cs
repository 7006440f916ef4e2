/*
 * Generates event code text for a grid node in a web panel designer. The grid start code creates a
 * collection that links each sortable column to the positions of its ascending and descending
 * entries in the order options list. The order-by handler copies the chosen order and then either
 * refreshes the grid or jumps to its first page, depending on grid type and settings. The
 * column-loading code lists the hideable attributes, variables and SDT variables with their titles
 * and visibility. The class attributes declare keyed names built from templates, and the methods
 * look those names up by key.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Designer;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.WebPanelDesigner.Properties;
using Artech.Packages.UI.GXplorerIntegration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Packages.UI.Common.Controls.DetailEditor;
using Jalnora.SELDAZO.ObjectDesigner.UI.DetailEditor;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Util;
using Artech.GXplorer.Common.Controls;
using Artech.GXplorer.Common.Integration.Editors;
using Jalnora.SELDAZO.ObjectDesigner.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a key with a name template that contains {InternalName}; for a grid
	// named Orders, the GridOrder key gives GridOrder_Orders.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("HideShowColumns", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.PrivateToForm, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.PublicMethod, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.EventBlock, ControlVisibilityType_Enum.PrivateToForm, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.UIControl, MethodVisibilityType_Enum.PrivateToForm, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.UIControl, MethodVisibilityType_Enum.PrivateToForm, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.PrivateToForm, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PrivateToForm, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.UIControl, MethodVisibilityType_Enum.PrivateToForm, "{InternalName}.OnLineActivate", true)]
	[ControlDef("OrderByUC", ControlType_Enum.EventBlock, ControlVisibilityType_Enum.PrivateToForm, "OrderByUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.PrivateToForm, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base start code is always emitted first; the order-by setup is only appended
			// after it when the order-by user control is generated.
			base.AppendGridStartEventCode(sb);
			if (!ShouldGenerateOrderByUserControl())
			{
				return;
			}

			sb.AppendLine();
			// The control is linked to the grid by the grid's internal name, so it can find which
			// grid it sorts.
			sb.AppendLine(GetControlName("OrderByUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
			sb.AppendLine("&" + GetVariableName("GridOrders") + " = new()");

			// idx counts only columns that have at least one order option. For columns A
			// (orderable), B (none) and C (orderable), A gets GridColumnIndex 1 and C gets 2.
			int idx = 0;
			foreach (BaseDesignerNode varColumn in GetChildByType<GridColumnsNode>().Children)
			{
				// Both indices stay -1 until a matching option is found. Found indices are 0-based
				// positions in the options list returned by GecyviLorptions.
				int idxAsc = -1;
				int idxDesc = -1;
				if (varColumn is AttributeNode)
				{
					AttributeNode attColumn = varColumn as AttributeNode;
					// The ascending index is the first ascending option whose ColumnName equals
					// this column's internal name. The descending search on the next statement
					// works the same way.
					idxAsc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption x)
					{
						return x is OrderOptionAsc && ((OrderOptionAsc)x).ColumnName == attColumn.InternalName;
					});
					idxDesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption x)
					{
						return x is OrderOptionDesc && ((OrderOptionDesc)x).ColumnName == attColumn.InternalName;
					});
				}
				else if (varColumn is VariableNode)
				{
					VariableNode variableColumn = varColumn as VariableNode;
					// A variable column is searched only if IsOrderable is true. Any other child
					// kind keeps both indices at -1.
					if (variableColumn.IsOrderable())
					{
						idxAsc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption x)
						{
							return x is OrderOptionAsc && ((OrderOptionAsc)x).ColumnName == variableColumn.InternalName;
						});
						idxDesc = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption x)
						{
							return x is OrderOptionDesc && ((OrderOptionDesc)x).ColumnName == variableColumn.InternalName;
						});
					}
				}

				// A column with neither an ascending nor a descending option adds no entry and
				// does not advance idx.
				if (idxAsc == -1 && idxDesc == -1)
				{
					continue;
				}

				idx++;
				// One GridOrder variable is reused for every column and is reset with new() before
				// its fields are set and it is added.
				sb.AppendLine("&" + GetVariableName("GridOrder") + " = new()");
				sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), idxAsc));
				sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), idxDesc));
				sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), idx));
				sb.AppendLine("&" + GetVariableName("GridOrders") + ".Add(&" + GetVariableName("GridOrder") + ")");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// Returning null means no handler code is produced when the order-by control is
			// absent.
			if (!ShouldGenerateOrderByUserControl())
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			// The selection from the control becomes the grid's current order.
			sb.AppendLine("&" + GetVariableName("OrderedBy") + " = &" + GetVariableName("SelectedOrderBy"));
			// The order is mirrored into the grid settings variable only when both grid settings
			// and order-by UI are generated.
			if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + GetVariableName("GridSettingsOrderedBy") + " = &" + GetVariableName("OrderedBy"));
			}

			BaseGridNode.GridType_Enum gridType = GridType;
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings webSettings = ((FormDesignerPart)Part).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();

			// Procedure, no-base-table and data provider grids always refresh. With GoToFirstPage
			// they first set CurrentPage to 1; for example, a procedure grid emits CurrentPage = 1
			// and then Refresh(). Base-table and SDT grids call FirstPage() under that setting
			// instead, and all other cases just refresh.
			if (gridType == BaseGridNode.GridType_Enum.ProcedureGrid || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				if (webSettings.RefreshControlAction == "GoToFirstPage")
				{
					sb.AppendLine("&" + GetVariableName("CurrentPage") + " = 1");
				}
				sb.AppendLine(GetControlName("Grid") + ".Refresh()");
			}
			else if ((gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.SDTGrid) && webSettings.RefreshControlAction == "GoToFirstPage")
			{
				sb.AppendLine(GetControlName("Grid") + ".FirstPage()");
			}
			else
			{
				sb.AppendLine(GetControlName("Grid") + ".Refresh()");
			}
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// Returns null when runtime column selection is off, so no column list is generated.
			if (!AllowRuntimeColumnSelection)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			System.Collections.Generic.IEnumerable<AttributeNode> attributes;
			System.Collections.Generic.IEnumerable<VariableNode> variables;
			System.Collections.Generic.IEnumerable<SDTVariableNode> SDTVariables;
			// The hideable columns arrive as three separate sequences. They are emitted in this
			// order: attributes, then variables, then SDT variables.
			GetHideableColumns(out attributes, out variables, out SDTVariables);
			// The column variable names are looked up on the form's root node, not on this grid.
			WebFormNode webForm = ((FormDesignerPart)Part).RootNode as WebFormNode;

			// The collection is created once. Each column then resets the shared GridColumn
			// variable before it fills it in.
			sb.AppendLine("&" + webForm.GetVariableName("GridColumns") + " = new()");

			foreach (AttributeNode attColumn in attributes)
			{
				sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + " = new()");
				// An attribute is stored by its bare internal name. Variables get an "&" prefix
				// and SDT variables an "SDT:" prefix, so a variable named Total is stored as
				// "&Total".
				sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".AttributeName = !\"" + attColumn.InternalName + "\"");
				sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + attColumn.Title + "\"");
				// The bool Visible is formatted into the generated text as True or False.
				sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), attColumn.Visible));
				sb.AppendLine("&" + webForm.GetVariableName("GridColumns") + ".Add(&" + webForm.GetVariableName("GridColumn") + ")");
			}

			foreach (VariableNode varColumn in variables)
			{
				sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + " = new()");
				// The leading "&" tells a variable column apart from an attribute with the same
				// name.
				sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".AttributeName = !\"&" + varColumn.InternalName + "\"");
				sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + varColumn.Title + "\"");
				sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), varColumn.Visible));
				sb.AppendLine("&" + webForm.GetVariableName("GridColumns") + ".Add(&" + webForm.GetVariableName("GridColumn") + ")");
			}

			foreach (SDTVariableNode sdtColumn in SDTVariables)
			{
				sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + " = new()");
				// The "SDT:" prefix marks the column as an SDT variable entry.
				sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".AttributeName = !\"SDT:" + sdtColumn.InternalName + "\"");
				sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + sdtColumn.Title + "\"");
				sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), sdtColumn.Visible));
				sb.AppendLine("&" + webForm.GetVariableName("GridColumns") + ".Add(&" + webForm.GetVariableName("GridColumn") + ")");
			}

			// If all three sequences are empty, the result holds only the line that creates the
			// empty collection.
			return sb.ToString();
		}
	}
}

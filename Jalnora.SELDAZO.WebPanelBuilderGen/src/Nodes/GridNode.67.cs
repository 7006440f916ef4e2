/*
 * Generates the abstract web-form layout text for a grid node of a web panel designer, appending
 * markup fragments to a StringBuilder in strict open/close order. GetGridAbstractWebForm builds
 * the grid's property set from the designer settings and the node's own flags. It optionally wraps
 * the grid in a styled container table holding a check-all variable and an order-by user control,
 * and inserts the columns node's own form between the grid's begin and end markers.
 * ShouldGenerateOrderByUserControl decides whether that control appears and is consulted both when
 * the wrapper is opened and when it is closed. AppendGridContentSettingsAbstractForm adds, on top
 * of the base settings form, one label-and-visibility-flag row per hideable column when runtime
 * column selection is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Composition;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LayoutLibrary;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.DragDropHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The keys passed to GetVariableName and GetControlName below, such as "GridOrders",
	/// "SelectedOrderBy" and "OrderByUC", match the first arguments of these declarations, whose
	/// names are templates containing {InternalName}.
	/// </summary>
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("OrderByUC", ControlType_Enum.SDT, ControlVisibilityType_Enum.ReadOnly, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.SDT, ControlVisibilityType_Enum.ReadOnly, "K2BSelectColumns{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ReadOnly, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ReadOnly, "GridOrders_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ForeignUse, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ReadOnly, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ReadOnly, "SelectedOrderBy_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// The base content is written first, so the column-selection rows always follow it; with
		// AllowRuntimeColumnSelection off, only the base output is produced.
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
			if (this.AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> enumerable;
				IEnumerable<VariableNode> enumerable2;
				IEnumerable<SDTVariableNode> enumerable3;
				// Splits the hideable columns into attributes, variables and SDT variables; these
				// three sequences act only as filters for the loop below.
				this.GetHideableColumns(out enumerable, out enumerable2, out enumerable3);
				// Walking the columns node instead of the hideable lists makes the rows follow the
				// grid's column order.
				IEnumerator<BaseDesignerNode> enumerator = this.GetChildByType<GridColumnsNode>().ColumnDesignerNodes.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						BaseDesignerNode baseDesignerNode = enumerator.Current;
						Dictionary<string, object> dictionary;
						// Each row is a two-cell simple layout grid: a text block showing the
						// column name, then the column's visibility flag variable with
						// labelPosition None, since the text block already carries the name.
						if (baseDesignerNode is AttributeNode && enumerable.Contains(baseDesignerNode as AttributeNode))
						{
							AttributeNode attributeNode = baseDesignerNode as AttributeNode;
							sb.Append(LayoutDesignerHelper.BeginSimpleLayoutGrid());
							sb.Append(LayoutDesignerHelper.BeginSimpleLayoutGridCell());
							sb.Append(WebLayoutHelper.TextBlock(attributeNode.GetControlName("RunTimeSelectionTextBlock"), null, attributeNode.Name));
							sb.Append(LayoutDesignerHelper.EndSimpleLayoutGridCell());
							sb.Append(LayoutDesignerHelper.BeginSimpleLayoutGridCell());
							dictionary = new Dictionary<string, object>();
							dictionary["labelPosition"] = "None";
							sb.Append(WebLayoutHelper.Variable(attributeNode.GetVariableName("IsVisibleVariable"), null, attributeNode.Name, null, dictionary));
							sb.Append(LayoutDesignerHelper.EndSimpleLayoutGridCell());
							sb.Append(LayoutDesignerHelper.EndSimpleLayoutGrid());
						}
						// Variable columns use the "VarRunTimeSelectorTextBlock" control key but
						// share the "IsVisibleVariable" flag key with attribute columns.
						if (baseDesignerNode is VariableNode && enumerable2.Contains(baseDesignerNode as VariableNode))
						{
							VariableNode variableNode = baseDesignerNode as VariableNode;
							sb.Append(LayoutDesignerHelper.BeginSimpleLayoutGrid());
							sb.Append(LayoutDesignerHelper.BeginSimpleLayoutGridCell());
							sb.Append(WebLayoutHelper.TextBlock(variableNode.GetControlName("VarRunTimeSelectorTextBlock"), null, variableNode.Name));
							sb.Append(LayoutDesignerHelper.EndSimpleLayoutGridCell());
							sb.Append(LayoutDesignerHelper.BeginSimpleLayoutGridCell());
							dictionary = new Dictionary<string, object>();
							dictionary["labelPosition"] = "None";
							sb.Append(WebLayoutHelper.Variable(variableNode.GetVariableName("IsVisibleVariable"), null, variableNode.Name, null, dictionary));
							sb.Append(LayoutDesignerHelper.EndSimpleLayoutGridCell());
							sb.Append(LayoutDesignerHelper.EndSimpleLayoutGrid());
						}
						// SDT variable columns take their flag from the separate
						// "IsVisibleSDTVariable" key.
						if (baseDesignerNode is SDTVariableNode && enumerable3.Contains(baseDesignerNode as SDTVariableNode))
						{
							SDTVariableNode sdtVariableNode = baseDesignerNode as SDTVariableNode;
							sb.Append(LayoutDesignerHelper.BeginSimpleLayoutGrid());
							sb.Append(LayoutDesignerHelper.BeginSimpleLayoutGridCell());
							sb.Append(WebLayoutHelper.TextBlock(sdtVariableNode.GetControlName("RunTimeSelectorTextBlock"), null, sdtVariableNode.Name));
							sb.Append(LayoutDesignerHelper.EndSimpleLayoutGridCell());
							sb.Append(LayoutDesignerHelper.BeginSimpleLayoutGridCell());
							dictionary = new Dictionary<string, object>();
							dictionary["labelPosition"] = "None";
							sb.Append(WebLayoutHelper.Variable(sdtVariableNode.GetVariableName("IsVisibleSDTVariable"), null, sdtVariableNode.Name, null, dictionary));
							sb.Append(LayoutDesignerHelper.EndSimpleLayoutGridCell());
							sb.Append(LayoutDesignerHelper.EndSimpleLayoutGrid());
						}
					}
				}
				finally
				{
					// Disposes the enumerator on every exit path, as a foreach loop would.
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
		}

		// The orders and conditions strings go straight to BeginSimpleGrid; maxRows is passed on
		// only as the MaxRows grid property.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Parent).GetSettingsProperties<WebPanelDesignerSettings>();
			// Holds the grid-level properties handed to BeginSimpleGrid.
			Dictionary<string, object> dictionary = new Dictionary<string, object>(2);
			Dictionary<string, object> dictionary2 = new Dictionary<string, object>(2);
			// Only the boolean result is used; the three out values are discarded.
			bool isMultirow = this.HasMultirrow(out bool _, out bool _, out bool _);
			// A multirow grid is never sortable and gets BackStyle 3 plus a leading checkbox
			// column further down.
			if (isMultirow)
			{
				dictionary.Add("Sortable", false);
				dictionary.Add("BackStyle", 3);
				dictionary2.Add("ColAutoResize", false);
				dictionary2.Add("ColWidth", 20);
			}
			else if (!settingsProperties.UseOrderByUserControl)
			{
				dictionary.Add("Sortable", settingsProperties.AllowColumnSorting);
			}
			else
			{
				dictionary.Add("Sortable", false);
			}
			dictionary.Add("AllowSelection", this.AllowSelection);
			// SDT grids are bound to their collection.
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				dictionary.Add("collection", this.GetSDTCollection());
			}
			// The base table is attached only when a base transaction exists and the grid is of
			// the WithBaseTable type.
			if (base.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				dictionary.Add("ControlBaseTable", WebLayoutHelper.ControlBaseTable(base.BaseTrn, ((FormDesignerPart)this.Parent).Model));
			}
			dictionary.Add("MaxRows", maxRows);
			// Multiple-selection drag and drop forces both AllowDrag and AllowDrop; otherwise each
			// is added only when its own flag is set. A false flag leaves the key absent instead
			// of adding false.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				dictionary.Add("AllowDrag", true);
				dictionary.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					dictionary.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					dictionary.Add("AllowDrop", true);
				}
			}
			StringBuilder stringBuilder = new StringBuilder();
			// For example, a GridClass of "Grid" with AllowSelection set yields the class string
			// "Grid_AllowSelection Grid".
			string text = this.GridClass.ToString();
			if (this.AllowSelection)
			{
				text = "Grid_AllowSelection " + text;
			}
			// The wrapper opens a style layout, a grid and its first cell. When a check-all row is
			// present, it fills that first cell and a second cell is opened for the grid. With
			// only the order-by control, the grid sits in the first cell.
			if (this.ShouldGenerateTitleCheckRow() || this.ShouldGenerateOrderByUserControl())
			{
				stringBuilder.Append(LayoutDesignerHelper.BeginStyleSimpleLayout(this.GetControlName("TableGridContainer"), settingsProperties.GridContainerStyle));
				stringBuilder.Append(LayoutDesignerHelper.BeginSimpleLayoutGrid());
				stringBuilder.Append(LayoutDesignerHelper.BeginSimpleLayoutGridCell());
				if (this.ShouldGenerateTitleCheckRow())
				{
					Dictionary<string, object> dictionary3 = new Dictionary<string, object>();
					dictionary3["labelPosition"] = "None";
					stringBuilder.Append(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settingsProperties.CheckAllClass, "", null, dictionary3));
					stringBuilder.Append(LayoutDesignerHelper.EndSimpleLayoutGridCell());
					stringBuilder.Append(LayoutDesignerHelper.BeginSimpleLayoutGridCell());
				}
			}
			// Opened after any wrapper cells, so the closing sequence below must mirror this exact
			// nesting.
			stringBuilder.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlName("Grid"), text, conditions, orders, dictionary));
			// The ItemSelected checkbox column is emitted before the regular columns, so it is the
			// first column, 20 wide and not auto-resized.
			if (isMultirow)
			{
				Dictionary<string, object> dictionary4 = new Dictionary<string, object>();
				dictionary4["ColAutoResize"] = false;
				dictionary4["ColWidth"] = 20;
				dictionary4["Height"] = 17;
				dictionary4["ColVisible"] = true;
				dictionary4["ColumnClass"] = settingsProperties.CheckBoxColumnClass;
				stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, dictionary4));
			}
			stringBuilder.Append(this.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			stringBuilder.Append(WebLayoutHelper.EndSimpleGrid());
			// Re-evaluates the same condition used when the wrapper was opened, so every begin
			// marker written above is matched by an end marker here.
			if (this.ShouldGenerateTitleCheckRow() || this.ShouldGenerateOrderByUserControl())
			{
				// The order-by control gets its own cell to the right of the grid's cell.
				if (this.ShouldGenerateOrderByUserControl())
				{
					stringBuilder.Append(LayoutDesignerHelper.EndSimpleLayoutGridCell());
					stringBuilder.Append(LayoutDesignerHelper.BeginSimpleLayoutGridCell());
					Dictionary<string, object> dictionary5 = new Dictionary<string, object>();
					// Both control properties receive the node's variable names prefixed with "&".
					dictionary5["GridOrders"] = "&" + this.GetVariableName("GridOrders");
					dictionary5["SelectedOrderBy"] = "&" + this.GetVariableName("SelectedOrderBy");
					stringBuilder.Append(WebLayoutHelper.UserControl(((FormDesignerPart)this.Parent).Model, this.GetControlName("OrderByUC"), "K2BOrderBy", dictionary5));
				}
				stringBuilder.Append(LayoutDesignerHelper.EndSimpleLayoutGridCell());
				stringBuilder.Append(LayoutDesignerHelper.EndSimpleLayoutGrid());
				stringBuilder.Append(LayoutDesignerHelper.EndStyleSimpleLayout());
			}
			return stringBuilder.ToString();
		}

		// Checks run in a fixed order and stop at the first one that fails. The form node must
		// enable the control, the settings must enable it, and an enabled OrdersNode child must
		// exist. Only then are the order options inspected.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Parent).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
			WebFormNode webFormNode = ((FormDesignerPart)this.Parent).EnclosingNode as WebFormNode;
			if (!webFormNode.EnableOrderByUserControl)
			{
				return false;
			}
			if (!settingsProperties.UseOrderByUserControl)
			{
				return false;
			}
			if (ordersNode == null)
			{
				return false;
			}
			if (!ordersNode.Enabled)
			{
				return false;
			}
			// Options without an attribute never count. An option matches when a grid attribute
			// Equals its attribute, or when a grid variable has the same name as that attribute
			// ignoring case; for example, an option on attribute CustomerId matches a variable
			// named customerid.
			return ordersNode.GecyviLorptions().Any((OrderOption or) =>
			{
				if (or.AttributeNode == null)
				{
					return false;
				}
				if (this.GridAttributes.Any((IGridAttributeNode gridAttributeNode) => gridAttributeNode.Attribute.Equals(or.AttributeNode)))
				{
					return true;
				}
				return this.GridVariables.Any((IGridVariableNode gridVariableNode) => gridVariableNode.Variable.Name.Equals(or.AttributeNode.Name, StringComparison.OrdinalIgnoreCase));
			});
		}
	}
}

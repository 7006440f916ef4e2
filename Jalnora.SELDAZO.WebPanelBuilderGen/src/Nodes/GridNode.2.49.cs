/*
 * Generates the abstract web-form markup for a grid node. The grid element gets sort, selection,
 * row-limit and drag/drop properties. When runtime column selection or an order-by user control
 * applies, the grid is wrapped in a one-row table whose extra cells hold a check-all variable and
 * the order-by control. A settings section gets one row per hideable column, each with a caption
 * and a visibility variable. ShouldGenerateOrderByUserControl is consulted both when the wrapper
 * table is opened and when it is closed, so both checks must agree for the tags to balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Definitions.GenexusObjectsCollections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Trees;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Reflection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each class attribute declares a control, method or variable for this grid through a name
	/// template containing {InternalName}, so every grid on a panel gets its own set of generated
	/// names.
	/// </summary>
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]
	[MethodDef("SelectColumns", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = true, InternalNameDescription = "Name",
	CaptionProperties = "InternalName")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// Base settings content is written first, so hideable-column rows always follow it in
			// sb.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

			if (AllowRuntimeColumnSelection)
			{
				// Only columns returned in these three out sequences get a row; a column type with
				// an empty sequence produces nothing.
				GetHideableColumns(out IEnumerable<AttributeNode> deselectedAttributes,
					out IEnumerable<VariableNode> deselectedVariables,
					out IEnumerable<SDTVariableNode> deselectedSdtVariables);
				// Walking the GridColumnsNode children keeps the rows in the grid's column order;
				// children that are none of the three node types are skipped.
				foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
				{
					if ((node is AttributeNode)
						&& deselectedAttributes.Contains(node as AttributeNode))
					{
						AttributeNode attributeNode = node as AttributeNode;
						sb.Append(WebSharedUtil.TableContainerRowStart());
						sb.Append(WebSharedUtil.TableContainerCellStart());
						// Attribute rows are captioned with DataColumnName, while variable and
						// SDT-variable rows use Name.
						sb.Append(WebLayoutHelper.TextBlock(attributeNode.GetControlName("RunTimeSelectionTextBlock"), null, attributeNode.DataColumnName));
						sb.Append(WebSharedUtil.TableContainerCellEnd());
						sb.Append(WebSharedUtil.TableContainerCellStart());
						// labelPosition None suppresses the variable's own label, since the text
						// block in the previous cell already serves as the caption.
						sb.Append(WebLayoutHelper.Variable(attributeNode.GetVariableName("IsVisibleVariable"), null, attributeNode.DataColumnName, null, new Dictionary<string, object>()
						{
							{ "labelPosition", "None" },
						}));
						sb.Append(WebSharedUtil.TableContainerCellEnd());
						sb.Append(WebSharedUtil.TableContainerRowEnd());
					}
					if ((node is VariableNode)
						&& deselectedVariables.Contains(node as VariableNode))
					{
						VariableNode variableNode = node as VariableNode;
						sb.Append(WebSharedUtil.TableContainerRowStart());
						sb.Append(WebSharedUtil.TableContainerCellStart());
						sb.Append(WebLayoutHelper.TextBlock(variableNode.GetControlName("VarRunTimeSelectorTextBlock"), null, variableNode.Name));
						sb.Append(WebSharedUtil.TableContainerCellEnd());
						sb.Append(WebSharedUtil.TableContainerCellStart());
						// Plain variables use the "VarRunTimeSelectorTextBlock" control key,
						// distinct from the attribute and SDT keys, so generated control names
						// stay apart per column kind.
						sb.Append(WebLayoutHelper.Variable(variableNode.GetVariableName("IsVisibleVariable"), null, variableNode.Name, null, new Dictionary<string, object>()
						{
							{ "labelPosition", "None" },
						}));
						sb.Append(WebSharedUtil.TableContainerCellEnd());
						sb.Append(WebSharedUtil.TableContainerRowEnd());
					}
					if ((node is SDTVariableNode)
						&& deselectedSdtVariables.Contains(node as SDTVariableNode))
					{
						SDTVariableNode sdtVariableNode = node as SDTVariableNode;
						sb.Append(WebSharedUtil.TableContainerRowStart());
						sb.Append(WebSharedUtil.TableContainerCellStart());
						sb.Append(WebLayoutHelper.TextBlock(sdtVariableNode.GetControlName("RunTimeSelectorTextBlock"), null, sdtVariableNode.Name));
						sb.Append(WebSharedUtil.TableContainerCellEnd());
						sb.Append(WebSharedUtil.TableContainerCellStart());
						// SDT variables use the separate "IsVisibleSDTVariable" variable key
						// rather than "IsVisibleVariable".
						sb.Append(WebLayoutHelper.Variable(sdtVariableNode.GetVariableName("IsVisibleSDTVariable"), null, sdtVariableNode.Name,
							null, new Dictionary<string, object>()
							{
								{ "labelPosition", "None" },
							}));
						sb.Append(WebSharedUtil.TableContainerCellEnd());
						sb.Append(WebSharedUtil.TableContainerRowEnd());
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override String GetGridAbstractWebForm(WebFormPart webFormPart, String orders, String conditions, int maxRows)
		{
			// Designer settings decide the sortable flag, the CSS classes and whether the order-by
			// control can appear.
			var settings = ((FormDesignerPart)BasePart).GetSettingsProperties<WebPanelDesignerSettings>();

			Dictionary<String, Object> propSort = new Dictionary<string, Object>(2);
			Dictionary<String, Object> propSortCols = new Dictionary<string, Object>(2);

			// Sortable resolves as follows: a multirow grid is false; otherwise settings.Sortable
			// is used unless WebFill_ is on, which also gives false.
			bool multirow = HasMultirrow(out var checkboxInGrid, out var dragAndDropDecorator, out var dragDropMultiple);
			if (multirow)
			{
				propSort.Add("Sortable", false);
				propSort.Add("BackStyle", 3);
				propSortCols.Add("ColAutoResize", false);
				propSortCols.Add("ColWidth", 20);
			}
			else if (!settings.WebFill_)
				propSort.Add("Sortable", settings.Sortable);
			else
				propSort.Add("Sortable", false);

			propSort.Add("AllowSelection", AllowSelection);

			if (GridType == GridType_Enum.SDTGrid)
			{
				// Only SDT grids get a collection property, and only base-table grids with a
				// resolved BaseTrn get ControlBaseTable.
				propSort.Add("collection", GetSDTCollection());
			}

			if (GridType == GridType_Enum.WithBaseTable && BaseTrn != null)
			{
				propSort.Add("ControlBaseTable", BaseTrn.GetBaseTableName(BasePart.Model));
			}

			propSort.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both AllowDrag and AllowDrop. Otherwise each
			// key is added only when its own flag is set, so a false flag leaves the key out
			// entirely.
			if (HasMultipleSelectionDragAndDrop())
			{
				propSort.Add("AllowDrag", true);
				propSort.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					propSort.Add("AllowDrag", true);
				}

				if (AllowDrop)
				{
					propSort.Add("AllowDrop", true);
				}
			}

			StringBuilder sb = new StringBuilder();
			String GridName = this.Name.ToString();

			if (AllowSelection)
			{
				// With AllowSelection on, the value passed as the second argument to
				// BeginSimpleGrid is prefixed, e.g. grid "Orders" becomes "Grid_AllowSelection
				// Orders".
				GridName = "Grid_AllowSelection " + GridName;
			}

			// Opens a wrapper table with one row and its first cell. With column selection, that
			// cell holds CheckAll and a new cell is opened for the grid. Resulting cells: both
			// features give [CheckAll][Grid][OrderByUC]; order-by only gives [Grid][OrderByUC];
			// column selection only gives [CheckAll][Grid].
			if (AllowRuntimeColumnSelection || ShouldGenerateOrderByUserControl())
			{
				sb.Append(WebLayoutHelper.Table(GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				sb.Append(WebSharedUtil.TableContainerRowStart());
				sb.Append(WebSharedUtil.TableContainerCellStart());
				if (AllowRuntimeColumnSelection)
				{
					var cellProperties = new Dictionary<String, object>();
					cellProperties["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllClass, "", null, cellProperties));
					sb.Append(WebSharedUtil.TableContainerCellEnd());
					sb.Append(WebSharedUtil.TableContainerCellStart());
				}
			}
			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), GridName, conditions, orders, propSort));
			// A multirow grid gets an ItemSelected checkbox column ahead of the regular columns,
			// fixed at width 20 and height 17.
			if (multirow)
			{
				var variableProperties = new Dictionary<String, Object>();
				variableProperties["ColAutoResize"] = false;
				variableProperties["ColWidth"] = 20;
				variableProperties["Height"] = 17;
				variableProperties["ColVisible"] = true;
				variableProperties["ColumnClass"] = settings.WebFillColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, variableProperties));
			}
			// Column markup comes from the GridColumnsNode child and sits between the grid's begin
			// and end tags.
			sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			// Same condition as the opening block, so the wrapper table's cell, row and table end
			// tags match its start tags.
			if (AllowRuntimeColumnSelection || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebSharedUtil.TableContainerCellEnd());
					sb.Append(WebSharedUtil.TableContainerCellStart());
					var cellProperties = new Dictionary<String, object>();
					// Both properties are bound to this grid's generated variables, written as the
					// variable name prefixed with &.
					cellProperties["GridOrders"] = "&" + GetVariableName("GridOrders");
					cellProperties["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
					sb.Append(WebLayoutHelper.UserControl(BasePart.Model, GetControlName("OrderByUC"), "SELDAZOOrderBy", cellProperties));
				}
				sb.Append(WebSharedUtil.TableContainerCellEnd());
				sb.Append(WebSharedUtil.TableContainerRowEnd());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ShouldGenerateOrderByUserControl()
		{
			// Returns false unless there is an OrdersNode child, the root is a WebFormNode,
			// WebFill_ is on and ShowOrderBy is set.
			var settings = ((FormDesignerPart)BasePart).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode orders;
			// The assignment runs first in the short-circuit chain, so orders is non-null for the
			// ShowOrderBy check.
			if ((orders = GetChildByType<OrdersNode>()) == null
				|| !(BasePart.RootNode is WebFormNode)
				|| !settings.WebFill_
				|| !orders.ShowOrderBy)
			{
				return false;
			}
			// The control is generated when at least one order option refers to something actually
			// shown in the grid; an empty option list gives false.
			return orders.GecyviLorptions().Any(or =>
			{
				// Options without an attribute count only when their Variable name matches
				// a grid variable.
				if (or.Attribute == null)
				{
					return GridVariables.Any(el => el.Name == or.Variable);
				}
				// An option with an attribute matches that attribute among GridAttributes, or
				// falls back to its Variable name. For example, an option with attribute A and
				// variable V counts if A is a grid attribute or V is a grid variable.
				return GridAttributes.Any(el => el.Attribute == or.Attribute)
					|| GridVariables.Any(el => el.Name == or.Variable);
			});
		}
	}
}

/*
 * Generates GeneXus event code for a grid on a web panel, building each snippet in a StringBuilder
 * from names resolved through Name2VarName and ChildName. When the order-by user control is
 * enabled, the grid start event links that control to the grid and fills a GridOrders collection
 * with one entry per orderable column. The order-by click handler copies the selected order into
 * the ordered-by variables, then refreshes the grid or returns it to its first page, depending on
 * the grid type and the panel's OrderByChangeBehavior setting. A separate method lists the
 * hideable columns when runtime column selection is allowed.
 */
using Artech.Common.Framework.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Enums;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Parsers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Resources;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// In each template, the {InternalName} placeholder ties the generated name to this grid's
	/// internal name.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("HideShowColumns", MethodType_Enum.Standard, MethodVisibilityType_Enum.Terminal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Standard, MethodVisibilityType_Enum.Local, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Coded, ControlVisibilityType_Enum.Terminal, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.KBObject, MethodVisibilityType_Enum.Terminal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.KBObject, MethodVisibilityType_Enum.Terminal, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Parameter, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Parameter, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.KBObject, MethodVisibilityType_Enum.Terminal, "{InternalName}.OnLineActivate", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Coded, ControlVisibilityType_Enum.Terminal, "OrderByUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Parameter, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base start-event code is always emitted first, and nothing more is added when
			// the order-by user control is not to be generated.
			base.AppendGridStartEventCode(sb);
			if (!ShouldGenerateOrderByUserControl()) return;

			GenerateOrderByUC(sb);
			// The order-by control is linked to the grid by the grid's internal name, and an empty
			// GridOrders collection is then created for the loop to fill.
			sb.AppendFormatLine("{0}.GridControlName = {1}.InternalName", ChildName("OrderByUC"), ChildName("Grid"));
			sb.AppendFormatLine("&{0} = new()", Name2VarName("GridOrders"));

			// Only columns that match an order advance this counter, so orderable columns are
			// numbered from 1: with columns A (no order), B and C (both ordered), B gets 1 and C
			// gets 2.
			int columnIndex = 0;
			foreach (var child in GetChildByType<GridColumnsNode>().Children)
			{
				int ascendingOrderIndex = -1, descendingOrderIndex = -1;

				if (child is AttributeNode attribute)
				{
					// Ascending and descending get the same value, which is the position of the
					// first GecyviLorptions entry whose attribute qualified name equals this
					// column's; a match at position 2 sets both to 2.
					descendingOrderIndex = ascendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.AttributeQualifiedName == attribute.Attribute.QualifiedName);
				}
				else if (child is VariableNode variable && variable.Variable != null)
				{
					// Variable columns match on variable name, and a variable node with no
					// variable keeps both indexes at -1.
					descendingOrderIndex = ascendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.VariableName == variable.Variable.Name);
				}
				// FindIndex returns -1 when nothing matches, so unordered columns and children
				// that are neither attributes nor variables add no GridOrder entry.
				if (ascendingOrderIndex == -1 && descendingOrderIndex == -1) continue;
				columnIndex++;
				sb.AppendFormatLine("&{0} = new()", Name2VarName("GridOrder"));
				sb.AppendFormatLine("&{0}.AscendingOrder = {1}", Name2VarName("GridOrder"), ascendingOrderIndex);
				sb.AppendFormatLine("&{0}.DescendingOrder = {1}", Name2VarName("GridOrder"), descendingOrderIndex);
				sb.AppendFormatLine("&{0}.GridColumnIndex = {1}", Name2VarName("GridOrder"), columnIndex);
				sb.AppendLine("&" + Name2VarName("GridOrders") + ".Add(&" + Name2VarName("GridOrder") + ")");
			}
		}

		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (!this.ShouldGenerateOrderByUserControl()) 
				return null;

			StringBuilder sb = new StringBuilder();

			// The control's selection becomes the grid's OrderedBy, and pageable grids with an
			// order-by UI also keep it in GridSettingsOrderedBy.
			sb.AppendLine("&" + Name2VarName("OrderedBy") + " = &" + Name2VarName("SelectedOrderBy"));
			if (WebFormGenUtils.IsPageable(this) && ShouldGenerateOrderByUI())
				sb.AppendLine("&" + Name2VarName("GridSettingsOrderedBy") + " = &" + Name2VarName("OrderedBy"));

			var gridType = GridType;
			var parentSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// Only the exact value "GoToFirstPage" makes the handler return to the first page; any
			// other value only refreshes.
			bool goToFirstPage = parentSettings.OrderByChangeBehavior == "GoToFirstPage";
			// Grids with the default type, no base table, or a data provider page through the
			// CurrentPage variable, so returning to the first page means setting it to 1 before
			// Refresh.
			if ((gridType == default(GridType_Enum)) || (gridType == GridType_Enum.WithoutBaseTable) ||
				(gridType == GridType_Enum.DataProviderGrid))
			{
				if (goToFirstPage)
					sb.AppendLine("&" + Name2VarName("CurrentPage") + " = 1");
				sb.AppendLine(ChildName("Grid") + ".Refresh()");
			}
			else if ((gridType == GridType_Enum.WithBaseTable) || (gridType == GridType_Enum.SDTGrid))
			{
				// Base-table and SDT grids use the grid's own FirstPage() call instead of a page
				// variable.
				if (goToFirstPage)
					sb.AppendLine(ChildName("Grid") + ".FirstPage()");
				else
					sb.AppendLine(ChildName("Grid") + ".Refresh()");
			}
			else
			{
				// Any other grid type is refreshed whatever the order-by setting.
				sb.AppendFormat(ChildName("Grid"));
				sb.AppendLine(".Refresh()");
			}

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
				// The hideable attribute, variable and SDT variable columns are emitted in that
				// order, each as one GridColumn added to GridColumns.
				this.GetHideableColumns(out IEnumerable<AttributeNode> conditionalAttributes, out IEnumerable<VariableNode> conditionalVariables, out IEnumerable<SDTVariableNode> conditionalSdtVariables);

				// These column variable names are resolved on the root web form node, not on this
				// grid.
				WebFormNode webPanel = this.Part.RootNode as WebFormNode;
				sb.AppendLine("&" + webPanel.Name2VarName("GridColumns") + " = new()");

				foreach (var concAttribute in conditionalAttributes)
				{
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumn") + " = new()");
					// AttributeName identifies each column by kind: attributes by qualified name,
					// variables with a leading &, and SDT variables with an SDT: prefix. Titles
					// use the plain name, and ShowAttribute holds the node's ConditionalAttributes
					// value.
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumn") + ".AttributeName = !\"" + concAttribute.Attribute.QualifiedName + "\"");
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumn") + ".ColumnTitle = !\"" + concAttribute.Attribute.Name + "\"");
					sb.AppendFormatLine("&{0}.ShowAttribute = {1}", webPanel.Name2VarName("GridColumn"), concAttribute.ConditionalAttributes);
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumns") + ".Add(&" + webPanel.Name2VarName("GridColumn") + ")");
				}

				foreach (var concVariable in conditionalVariables)
				{
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumn") + " = new()");
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumn") + ".AttributeName = !\"&" + concVariable.Variable.Name + "\"");
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumn") + ".ColumnTitle = !\"" + concVariable.Variable.Name + "\"");
					sb.AppendFormatLine("&{0}.ShowAttribute = {1}", webPanel.Name2VarName("GridColumn"), concVariable.ConditionalAttributes);
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumns") + ".Add(&" + webPanel.Name2VarName("GridColumn") + ")");
				}

				foreach (var concVariable in conditionalSdtVariables)
				{
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumn") + " = new()");
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumn") + ".AttributeName = !\"SDT:" + concVariable.Variable.Name + "\"");
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumn") + ".ColumnTitle = !\"" + concVariable.Variable.Name + "\"");
					sb.AppendFormatLine("&{0}.ShowAttribute = {1}", webPanel.Name2VarName("GridColumn"), concVariable.ConditionalAttributes);
					sb.AppendLine("&" + webPanel.Name2VarName("GridColumns") + ".Add(&" + webPanel.Name2VarName("GridColumn") + ")");
				}

				return sb.ToString();
			}

			// Without runtime column selection, null is returned and no code is produced.
			return null;
		}
	}
}

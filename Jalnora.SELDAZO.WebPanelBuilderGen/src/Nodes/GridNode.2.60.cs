/*
 * Generates source text for a grid node's runtime behavior. When the start event is generated, it
 * builds a collection that maps each orderable column to its ascending and descending positions in
 * the grid's order options. The order-by change handler copies the selected order into the grid's
 * variables and then refreshes the grid or goes back to the first page, depending on grid type and
 * a designer setting. The available-columns method lists hideable attributes, variables and SDT
 * columns for runtime column selection. The class attributes declare the methods, controls and
 * variables, named from InternalName, whose names VarNamesProvider resolves here.
 */
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PartLayoutControls;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Define what to generate from a GridNode, and at what time.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		 InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]



	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("HideShowColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Method, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
         "'E_HideShowColumns({InternalName})'", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OnLineActivateSubroutine", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Method, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected,
         "'U_OnLineActivate({InternalName})'", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.StaticObject, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private,
         "SELDAZOSelectColumns{InternalName}", false)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OrderByUCClick", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
         "OrderByUC_{InternalName}.OrderByChanged", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
         "'E_SelectColumns({InternalName})'", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,
         "GridOrder_{InternalName}", true)]


	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,
				"SelectedOrderBy_{InternalName}", true)]


	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OnLineActivateEvent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
        "{InternalName}.OnLineActivate", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.StaticObject, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private,
        "OrderByUC_{InternalName}", false)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,
        "GridOrders_{InternalName}", true)]

	public class GridNode : BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator
		,Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses
	{

		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base start-event code is written first, so the order setup below follows
			// whatever the base method emits.
			base.AppendGridStartEventCode(sb);

			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine();
				// Ties the order-by control to this grid at runtime through the grid's internal
				// name.
				sb.AppendLine(Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.OrderByUC) + ".GridControlName = " + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.Grid) + ".InternalName");
				// Gives the generated code an empty collection before any entries are added below.
				sb.AppendLine($"&{Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.GridOrders)} = new()");
				// Counts only columns that match at least one order option, and is incremented
				// before use, so the first match gets 1. For example, with columns A (no order
				// option), B and C (both orderable), B gets 1 and C gets 2. GridColumnIndex is
				// therefore not the column's position among all columns.
				int matchingColIndex = 0;
				// Walks every child of the columns node whatever its type. Children that are
				// neither attribute nor variable nodes keep both indexes at -1 and get no entry.
				foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode colAuxNode in GetChildByType<GridColumnsNode>().GetChildrenByType<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>())
				{
					// -1 matches FindIndex's not-found result, so an unmatched direction stays -1
					// in the generated code.
					int ascending = -1;
					int descending = -1;
					if (colAuxNode is AttributeNode)
					{
						AttributeNode col = (AttributeNode)colAuxNode;
						// FindIndex gives the zero-based position in the order option list. With
						// options [A asc, A desc, B asc], column A gets ascending 0 and descending
						// 1, and column B gets ascending 2 and descending -1.
						ascending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption x)
						{
							// Order options that hold no AttributeNode, such as options built on
							// a variable, never match an attribute column.
							AttributeNode orderAttrdNode = (AttributeNode)x.AttributeNode;
							return orderAttrdNode != null && orderAttrdNode.AttributeName == col.AttributeName && x.IsDescending == false;
						});

						descending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption x)
						{
							AttributeNode orderAttrdNode = (AttributeNode)x.AttributeNode;
							return orderAttrdNode != null && orderAttrdNode.AttributeName == col.AttributeName && x.IsDescending == true;
						});
					}
					else if (colAuxNode is VariableNode)
					{
						VariableNode col = (VariableNode)colAuxNode;
						// Hidden variable columns are not matched at all, so they get no entry and
						// do not advance matchingColIndex.
						if (col.Visible)
						{
							ascending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption x)
							{
								// Same rule as the attribute case, in reverse: options that hold
								// no VariableNode never match a variable column.
								VariableNode orderVarNode = (VariableNode)x.VariableNode;
								return orderVarNode != null && orderVarNode.VarName == col.VarName && x.IsDescending == false;
							});

							descending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption x)
							{
								VariableNode orderVarNode = (VariableNode)x.VariableNode;
								return orderVarNode != null && orderVarNode.VarName == col.VarName && x.IsDescending == true;
							});
						}
					}

					// A column that is orderable in only one direction still gets an entry, with
					// -1 for the missing direction.
					if (ascending != -1 || descending != -1)
					{
						matchingColIndex++;
						// One GridOrder variable is reused for every entry. Re-creating it before
						// each Add keeps each entry in the collection a separate object.
						sb.AppendLine( $"&{Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.GridOrder)} = new()");
						sb.AppendLine($"&{Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.GridOrder)}.AscendingOrder = {ascending}" );
						sb.AppendLine($"&{Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.GridOrder)}.DescendingOrder = {descending}");
						sb.AppendLine($"&{Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.GridOrder)}.GridColumnIndex = {matchingColIndex}");

						sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.GridOrders) + ".Add(&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.GridOrder) + ")");
					}
				}
			}
		}

		// Links this body to the OrderByUCClick method definition, whose event is
		// OrderByUC_{InternalName}.OrderByChanged.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{

			// Returns null when no order-by control is generated, so no handler body is emitted.
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder sb = new StringBuilder();

				// Copies the order chosen in the control into the grid's ordered-by variable.
				sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.OrderedBy) + " = &" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.SelectedOrderBy));
				// The grid settings copy is made only when both grid settings and the order-by UI
				// are generated. It reads the value just assigned above, so these two lines must
				// stay in this order.
				if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
				{
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.GridSettingsOrderedBy) + " = &" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.OrderedBy));
				}

				// The designer settings are read on each call, so changing OrderByChangeBehavior
				// takes effect the next time code is generated.
				WebPanelDesignerSettings settingValue = Document.GetSettingsProperties<WebPanelDesignerSettings>();
				// Grids without a base table and data provider grids reset the page counter
				// themselves and then refresh. Base-table and SDT grids use FirstPage() or
				// Refresh(). Any other type just refreshes.
				switch (GridType)
				{
					case BaseGridNode.GridType_Enum.WithoutBaseTable:
					case BaseGridNode.GridType_Enum.DataProviderGrid:
						// This is an exact, case-sensitive string comparison. Any other value
						// leaves the current page unchanged and only refreshes.
						if (settingValue.OrderByChangeBehavior == "GoToFirstPage")
						{
							sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.CurrentPage) + " = 1");
						}
						sb.AppendLine(Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.Grid) + ".Refresh()");
						break;
					case BaseGridNode.GridType_Enum.WithBaseTable:
					case BaseGridNode.GridType_Enum.SDTGrid:
						if (settingValue.OrderByChangeBehavior == "GoToFirstPage")
						{
							sb.AppendLine(Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.Grid) + ".FirstPage()");
						}
						else
						{
							sb.AppendLine(Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.Grid) + ".Refresh()");
						}
						break;
					default:
						sb.AppendLine(Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(this, VarNames.Grid) + ".Refresh()");
						break;
				}

				return sb.ToString();
			}
			return null;
		}

		// Returns null when runtime column selection is off. Otherwise it returns code that
		// rebuilds the full column list.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();

				IEnumerable<AttributeNode> hideableAttributes;
				IEnumerable<VariableNode> hideableVariables;
				IEnumerable<Nodes.SDTVariableNode> hideableSdtVariables;
				// Splits the hideable columns into three sequences, one per column kind. Each kind
				// is written with its own name format below.
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSdtVariables);

				// The column collection and item variable names are resolved against the
				// WebFormNode above the base part, not against this grid node.
				WebFormNode webFormNode = this.GetBasePart().GetTopParent(typeof(WebFormNode)) as WebFormNode;
				sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumns) + " = new()");

				//Attributes
				foreach (AttributeNode attNode in hideableAttributes)
				{
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + " = new()");
					// Names are embedded unescaped inside the quoted literal. Attributes use the
					// plain name, variables get an "&" prefix and SDT columns get "SDT:", so a
					// variable named Total yields "&Total".
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + ".AttributeName = !\"" + attNode.Name + "\"");
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + ".ColumnTitle = !\"" + attNode.ColumnTitle + "\"");
					// ShowAttribute receives IsHideable exactly as string.Format renders it into
					// the generated code.
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn), attNode.IsHideable));
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumns) + ".Add(&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + ")");
				}

				//Variables
				foreach (VariableNode varNode in hideableVariables)
				{
					// The same item variable is re-created for each column, as in the order setup,
					// so each Add gets a fresh object.
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + " = new()");
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + ".AttributeName = !\"&" + varNode.Name + "\"");
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + ".ColumnTitle = !\"" + varNode.VarDescription + "\"");
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn), varNode.IsHideable));
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumns) + ".Add(&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + ")");
				}

				//SDT
				foreach (SDTVariableNode sdt in hideableSdtVariables)
				{
					// SDT columns come last, after attributes and variables. This fixes their
					// position in the generated collection.
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + " = new()");
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + ".AttributeName = !\"SDT:" + sdt.Name + "\"");
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + ".ColumnTitle = !\"" + sdt.Description + "\"");
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn), sdt.IsHideable));
					sb.AppendLine("&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumns) + ".Add(&" + Jalnora.SELDAZO.ObjectDesigner.Interop.VarNamesProvider.GetVarName(webFormNode, VarNames.GridColumn) + ")");
				}

				return sb.ToString();
			}
			return null;
		}

		
	}


}

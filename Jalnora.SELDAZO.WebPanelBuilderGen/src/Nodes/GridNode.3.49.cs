/*
 * Generates source-code text for a grid node in a web panel designer, covering column sorting and
 * runtime column selection. The class attributes declare the controls, variables and events the
 * grid owns, and each name template embeds the node's {InternalName}. The grid start event fills
 * an orders collection that links each sortable column to its position in the order list. A
 * separate method builds the list of columns a user can show or hide. The order-change handler
 * stores the chosen order and then refreshes or repositions the grid.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Schema;
using Jalnora.Architecture.Common.Columns;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Columns;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Usercontrols;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Columns;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Treeview;
using Jalnora.GXplorer.Common.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.Categories.Visuals;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Usercontrols.OrderBy;
using Jalnora.Genexus.Common.Interfaces;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each declaration is the key code uses to find it; for example, the
	// OrderByUCClick event declared here is filled in by the method tagged with the same key
	// further down.
	[ControlDef("OrderByUC", ControlType_Enum.ControlDefinition, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SelectColumns", ControlType_Enum.ControlDefinition, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrders", VariableVisibilityType_Enum.Friend, "GridOrders_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrder", VariableVisibilityType_Enum.Friend, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Friend, "SelectedOrderBy_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties = "InternalName")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// Adds order-by wiring after the base start-event code, so the emitted order setup always
		// follows whatever the base class writes.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);

			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine();
				// Binds the order-by control to this grid by name before any orders are added to
				// it.
				sb.AppendLine(OrderByUC + ".GridControlName = " + Grid + ".InternalName");

				// Resets the collection on every grid start, so entries from an earlier run are
				// not carried over.
				sb.AppendLine("&" + GridOrders + " = new()");
				int sdtCount = 0;
				// Walks the grid's columns in their child order, attributes and variables alike;
				// other node kinds keep both indexes at -1 and are skipped.
				foreach (BaseDesignerNode sdtNode in GetChildByType<GridColumnsNode>().Children)
				{
					// -1 is the not-found result of FindIndex; otherwise the value is the
					// zero-based position of the matching entry in the order list.
					int ascending = -1;
					int descending = -1;

					if (sdtNode is AttributeNode)
					{
						AttributeNode att = sdtNode as AttributeNode;
						ascending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(aux => aux.AttributeReference == att.Reference);
						descending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(aux => aux.AttributeReference == att.Reference);
					}
					else if (sdtNode is VariableNode)
					{
						VariableNode var = sdtNode as VariableNode;
						// Invalid variables are never looked up, so they stay at -1 and get no
						// order entry.
						if (var.IsValid)
						{
							ascending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(aux => aux.VariableReference == var.Reference);
							descending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(aux => aux.VariableReference == var.Reference);
						}
					}

					if (ascending == -1 && descending == -1)
					{
						continue;
					}

					// Counts only columns that have an order, so GridColumnIndex is not the raw
					// column position: with columns A (ordered), B (not ordered) and C (ordered),
					// A gets 1 and C gets 2.
					sdtCount++;
					sb.AppendLine("&" + GridOrder + " = new()");
					sb.AppendLine("&" + GridOrder + $".AscendingOrder = {ascending}");
					sb.AppendLine("&" + GridOrder + $".DescendingOrder = {descending}");
					sb.AppendLine("&" + GridOrder + $".GridColumnIndex = {sdtCount}");
					sb.AppendLine("&" + GridOrders + ".Add(&" + GridOrder + ")");
				}
			}
		}

		// Returns null when runtime column selection is off; otherwise returns code that rebuilds
		// the column collection from scratch on each call.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
				IEnumerable<AttributeNode> optionalColumns;
				IEnumerable<VariableNode> optionalVariableColumns;
				IEnumerable<SDTVariableNode> optionalSDTColumns;
				// Fills three separate sequences, so the emitted list holds all attributes first,
				// then variables, then SDT members.
				GetHideableColumns(out optionalColumns, out optionalVariableColumns, out optionalSDTColumns);

				WebFormNode webForm = Part.RootNode as WebFormNode;
				sb.AppendLine("&" + webForm.GridColumns + " = new()");

				foreach (AttributeNode att in optionalColumns)
				{
					sb.AppendLine("&" + webForm.GridColumn + " = new()");
					sb.AppendLine("&" + webForm.GridColumn + ".AttributeName = !\"" + att.Name + "\"");
					sb.AppendLine("&" + webForm.GridColumn + ".ColumnTitle = !\"" + att.Title + "\"");
					sb.AppendLine("&" + webForm.GridColumn + $".ShowAttribute = {att.GetShowColumnEnumValue()}");
					sb.AppendLine("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
				}

				foreach (VariableNode var in optionalVariableColumns)
				{
					sb.AppendLine("&" + webForm.GridColumn + " = new()");
					// The AttributeName prefix tells the kinds apart: attributes use the bare
					// name, variables are prefixed with an ampersand, and SDT members with "SDT:".
					sb.AppendLine("&" + webForm.GridColumn + ".AttributeName = !\"&" + var.Name + "\"");
					sb.AppendLine("&" + webForm.GridColumn + ".ColumnTitle = !\"" + var.Title + "\"");
					sb.AppendLine("&" + webForm.GridColumn + $".ShowAttribute = {var.GetShowColumnEnumValue()}");
					sb.AppendLine("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
				}

				foreach (SDTVariableNode sdt in optionalSDTColumns)
				{
					sb.AppendLine("&" + webForm.GridColumn + " = new()");
					sb.AppendLine("&" + webForm.GridColumn + ".AttributeName = !\"SDT:" + sdt.Name + "\"");
					sb.AppendLine("&" + webForm.GridColumn + ".ColumnTitle = !\"" + sdt.Title + "\"");
					sb.AppendLine("&" + webForm.GridColumn + $".ShowAttribute = {sdt.GetShowColumnEnumValue()}");
					sb.AppendLine("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
				}

				return sb.ToString();
			}
			return null;
		}

        // Produces the body of the OrderByUCClick event, or null when the grid has no order-by
        // control.
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (ShouldGenerateOrderByUserControl())
            {
                StringBuilder sb = new StringBuilder();

                // Copies the control's selection into the grid's order variable before any
                // refresh, so the reload uses the new order.
                sb.AppendLine("&" + OrderedBy + " = &" + SelectedOrderBy);
                // Only a root grid that also shows order UI writes the order back into its
                // settings variable.
                if (IsRoot() && ShouldGenerateOrderByUI())
                {
                    sb.AppendLine("&" + GridSettingsOrderedBy + " = &" + OrderedBy);
                }

                GridType_Enum gridType = this.GridType;
                WebPanelDesignerSettings sett = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

                // A grid type left at its default value is handled like one without a base table.
                // For these types, going to the first page means resetting the page variable to 1
                // and then refreshing.
                if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
                {
                    if (sett.OrderGridBy == "GoToFirstPage")
                    {
                        sb.AppendLine("&" + CurrentPage + " = 1");
                    }
                    sb.AppendLine(Grid + ".Refresh()");
                }
                else if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
                {
                    if (sett.OrderGridBy == "GoToFirstPage")
                    {
                        sb.AppendLine(Grid + ".FirstPage()");
                    }
                    else
                    {
                        sb.AppendLine(Grid + ".Refresh()");
                    }
                }
                else
                {
                    // Any other grid type ignores the OrderGridBy setting and always refreshes.
                    sb.AppendLine(Grid + ".Refresh()");
                }

                return sb.ToString();
            }
            return null;
        }
    }
}

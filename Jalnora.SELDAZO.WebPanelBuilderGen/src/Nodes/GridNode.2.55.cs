/*
 * Generates source text for a grid's event code and returns it as strings. At grid start it builds
 * a GridOrders collection that links each sortable column to the positions of its ascending and
 * descending sort options. The order-by click handler copies the chosen order into the OrderedBy
 * variable and then either refreshes the grid or moves it to its first page, depending on grid
 * type and the designer settings. The available-columns loader lists hideable attributes,
 * variables and SDT properties. Both public generators return null when their feature is off.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Genexus.Common.Parts.Methods;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Relational;
using Jalnora.Genexus.Common.Parts.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template contains {InternalName}, so two grids on the same panel get distinct
    // method, control and variable names.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("HideShowColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OnLineActivateSubroutine", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OrderByUCClick", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Direct, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Direct, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OnLineActivateEvent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Direct, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            // The base start code is written first, so the order setup below is appended after it.
            base.AppendGridStartEventCode(sb);

			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine();
				// Binds the order-by control to this grid by the grid control's InternalName.
				sb.AppendLine(GetControlName("OrderByUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");

				sb.AppendLine("&" + GetVariableName("GridOrders") + " = new()");
				// idx counts only columns that appear in at least one sort option, so
				// GridColumnIndex is 1-based among those columns. For example, with columns A
				// (sortable), B (not sortable) and C (sortable), A gets 1 and C gets 2.
				int idx = 0;
				foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
				{
					// A value of -1 means no sort option covers this side, which matches the value
					// FindIndex returns when nothing is found.
					int ascending = -1;
					int descending = -1;
					if (column is AttributeNode)
					{
						AttributeNode att = column as AttributeNode;
						// The value is the position in GecyviLorptions(). Item1 is the ascending
						// side and Item2 the descending side. FindIndex returns the first match,
						// or -1 when the column is not in any option.
						ascending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(
							item1 => item1.Item1 == att
						);
						descending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(
							item1 => item1.Item2 == att
						);
					}
					else if (column is VariableNode)
					{
						VariableNode var = column as VariableNode;
						// Only generated variables are looked up. Other variables, and column
						// nodes that are neither attributes nor variables, keep -1 on both sides
						// and are skipped below.
						if (var.IsGenerated)
						{
							ascending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(
								item1 => item1.Item1 == var
							);
							descending = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(
								item1 => item1.Item2 == var
							);
						}
					}
					// A column is emitted if either side has an option, so one of AscendingOrder
					// or DescendingOrder can still be -1.
					if (ascending != -1 || descending != -1)
					{
						idx++;
						// The one GridOrder variable is reused for every column, so new() must
						// come first to give each Add a fresh object.
						sb.AppendLine("&" + GetVariableName("GridOrder") + " = new()");
						sb.AppendLine("&" + GetVariableName("GridOrder") + ".AscendingOrder = " + ascending);
						sb.AppendLine("&" + GetVariableName("GridOrder") + ".DescendingOrder = " + descending);
						sb.AppendLine("&" + GetVariableName("GridOrder") + ".GridColumnIndex = " + idx);
						sb.AppendLine("&" + GetVariableName("GridOrders") + ".Add(&" + GetVariableName("GridOrder") + ")");
					}
				}
			}
		}

        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// With no order-by control there is no handler body, and null is returned.
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&" + GetVariableName("OrderedBy") + " = &" + GetVariableName("SelectedOrderBy"));
				if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
				{
					// The grid-settings copy is kept in step only when both grid settings and the
					// order-by UI are generated.
					sb.AppendLine("&" + GetVariableName("GridSettingsOrderedBy") + " = &" + GetVariableName("OrderedBy"));
				}
				BaseGridNode.GridType_Enum gridType = GridType;
				WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				// The enum's zero value, WithoutBaseTable and DataProviderGrid reset the
				// CurrentPage variable themselves before refreshing. WithBaseTable and SDTGrid use
				// the grid's FirstPage() call instead.
				if (gridType == 0 || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
				{
					// This is an exact, case-sensitive string match; any other value leaves the
					// current page unchanged.
					if (settings.OrderChangeBehavior == "GoToFirstPage")
					{
						sb.AppendLine("&" + GetVariableName("CurrentPage") + " = 1");
					}
					sb.AppendLine(GetControlName("Grid") + ".Refresh()");
				}
				else if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					if (settings.OrderChangeBehavior == "GoToFirstPage")
					{
						sb.AppendLine(GetControlName("Grid") + ".FirstPage()");
					}
					else
					{
						sb.AppendLine(GetControlName("Grid") + ".Refresh()");
					}
				}
				else
				{
					// Any grid type not listed above only refreshes.
					sb.AppendLine(GetControlName("Grid") + ".Refresh()");
				}
				return sb.ToString();
			}
			return null;
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateLoadAvailableColumns()
		{
			// When runtime column selection is not allowed, no loader is generated and null is
			// returned.
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
				IEnumerable<AttributeNode> attributes;
				IEnumerable<VariableNode> variables;
				IEnumerable<SDTVariableNode> properties;
				// Fills the three out sequences; each sequence becomes one block of GridColumn
				// entries, in the order attributes, variables, then SDT properties.
				GetHideableColumns(out attributes, out variables, out properties);
				// The GridColumns and GridColumn names come from the root node, which must be a
				// WebFormNode, not from this grid node.
				WebFormNode wfNode = Part.RootNode as WebFormNode;
				sb.AppendLine("&" + wfNode.GetVariableName("GridColumns") + " = new()");
				foreach (AttributeNode att in attributes)
				{
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + " = new()");
					// The AttributeName prefix tells the kinds apart: attributes use the bare
					// name, variables are prefixed with "&", and SDT properties with "SDT:".
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + ".AttributeName = !\"" + att.Name + "\"");
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + att.Title + "\"");
					// Concatenating a C# bool writes "True" or "False" into the generated line.
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + ".ShowAttribute = " + att.IsVisibleInUI);
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumns") + ".Add(&" + wfNode.GetVariableName("GridColumn") + ")");
				}
				foreach (VariableNode var in variables)
				{
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + " = new()");
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + ".AttributeName = !\"&" + var.Name + "\"");
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + var.Title + "\"");
					// For variables the shown flag is taken from their visibility in the UI.
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + ".ShowAttribute = " + var.IsVisibleInUI);
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumns") + ".Add(&" + wfNode.GetVariableName("GridColumn") + ")");
				}
				foreach (SDTVariableNode var in properties)
				{
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + " = new()");
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + ".AttributeName = !\"SDT:" + var.Name + "\"");
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + var.Title + "\"");
					// SDT properties take their flag from ShowAttribute rather than IsVisibleInUI.
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumn") + ".ShowAttribute = " + var.ShowAttribute);
					sb.AppendLine("&" + wfNode.GetVariableName("GridColumns") + ".Add(&" + wfNode.GetVariableName("GridColumn") + ")");
				}
				// Returns every emitted line. If all three sequences are empty, the text only
				// creates an empty GridColumns collection.
				return sb.ToString();
			}
			return null;
		}
	}
}

/*
 * Generates text for a grid web panel: an order-by change handler, extra grid start-event code
 * that maps columns to order options, and code that lists hideable columns for runtime column
 * selection. The class attributes declare the variables, methods and controls this code uses, and
 * their names embed the grid's {InternalName}. Each generator looks up final names through
 * GetVariableName and GetControlName and appends lines to a StringBuilder. The two public
 * generators return null when their feature is off. AppendGridStartEventCode runs the base version
 * first and then appends its own lines.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts.Procedures;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", IsCustomized = true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", IsCustomized = true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", IsCustomized = true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", IsCustomized = true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", IsCustomized = true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", IsCustomized = true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", IsCustomized = true)]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", IsCustomized = true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName"
	)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// Builds the handler body for the method declared as OrderByUCClick, or returns null when
		// no order-by user control is generated.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (!ShouldGenerateOrderByUserControl())
				return null;

			StringBuilder sb = new StringBuilder();
			// The user's choice is copied into OrderedBy before any refresh line, so the reload
			// uses the new order.
			sb.AppendLine("&" + GetVariableName("OrderedBy") + " = &" + GetVariableName("SelectedOrderBy"));
			// With grid settings and order-by UI on, the same order is also copied into the grid
			// settings variable.
			if (UseGridSettings && ShouldGenerateOrderByUI())
				sb.AppendLine("&" + GetVariableName("GridSettingsOrderedBy") + " = &" + GetVariableName("OrderedBy"));

			GridType_Enum gridType = GridType;
			WebPanelDesignerSettings settings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
			// Default, WithoutBaseTable and DataProviderGrid grids always end with Refresh(). With
			// the GoToFirstPage action, CurrentPage is set to 1 first. A WithBaseTable or SDTGrid
			// grid with GoToFirstPage calls FirstPage() instead. For example, a WithBaseTable grid
			// with any other action falls through to Refresh().
			if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
			{
				if (settings.OrderColumnsByUserControlSubmitAction == "GoToFirstPage")
				{
					sb.AppendLine("&" + GetVariableName("CurrentPage") + " = 1");
				}
				sb.AppendLine(GetControlName("Grid") + ".Refresh()");
			}
			else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) && settings.OrderColumnsByUserControlSubmitAction == "GoToFirstPage")
			{
				sb.AppendLine(GetControlName("Grid") + ".FirstPage()");
			}
			else
			{
				sb.AppendLine(GetControlName("Grid") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Appends code that links the order-by control to the grid and fills GridOrders with one
		// entry per column that has a matching order option.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);

			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine();
				sb.AppendLine(GetControlName("OrderByUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
				sb.AppendLine("&" + GetVariableName("GridOrders") + " = new()");
				int index = 0;
				// index counts only the columns that produce an entry, so GridColumnIndex is
				// 1-based among those columns. For example, with columns A (no options) and B
				// (matched), B gets GridColumnIndex 1.
				foreach (BaseDesignerNode node in base.GetChildByType<GridColumnsNode>().Children)
				{
					int orderIndex = -1;
					int descIndex = -1;
					if (node is AttributeNode)
					{
						AttributeNode att = node as AttributeNode;
						// FindIndex returns -1 when no option matches, and that -1 is written
						// unchanged into the generated code. Both sides pass through
						// RemoveFormatting before the descriptions are compared.
						orderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => RemoveFormatting(o.Description) == RemoveFormatting(att.Description));
						// The descending option is found by appending " (Descending)" to the
						// column's description, so an option described "Name (Descending)" matches
						// a column described "Name".
						descIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => RemoveFormatting(o.Description) == RemoveFormatting(att.Description + " (Descending)"));
					}
					else if (node is VariableNode)
					{
						VariableNode var = node as VariableNode;
						// Variable columns are looked up only when Orderable. They are matched by
						// Name, and only the option's description is passed through
						// RemoveFormatting.
						if (var.Orderable)
						{
							orderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => RemoveFormatting(o.Description) == var.Name);
							descIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => RemoveFormatting(o.Description) == var.Name + " (Descending)");
						}
					}

					// A column with neither an ascending nor a descending option gets no entry and
					// does not advance index. A column with only one of the two still gets an
					// entry, and the missing side is -1.
					if (orderIndex == -1 && descIndex == -1)
						continue;

					index++;
					sb.AppendLine("&" + GetVariableName("GridOrder") + " = new()");
					sb.AppendLine("&" + GetVariableName("GridOrder") + ".AscendingOrder = " + orderIndex);
					sb.AppendLine("&" + GetVariableName("GridOrder") + ".DescendingOrder = " + descIndex);
					sb.AppendLine("&" + GetVariableName("GridOrder") + ".GridColumnIndex = " + index);
					sb.AppendLine("&" + GetVariableName("GridOrders") + ".Add(&" + GetVariableName("GridOrder") + ")");
				}
			}
		}

		// Returns null unless runtime column selection is allowed. Otherwise it emits code that
		// rebuilds GridColumns from the hideable attributes, then variables, then SDT variables,
		// in that order.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			if (!AllowRuntimeColumnSelection)
				return null;

			StringBuilder sb = new StringBuilder();
			IEnumerable<AttributeNode> atts;
			IEnumerable<VariableNode> vars;
			IEnumerable<SDTVariableNode> sdtVars;
			GetHideableColumns(out atts, out vars, out sdtVars);
			// GridColumns and GridColumn are named through the root web form node, not through
			// this grid.
			WebFormNode webPanel = FormDesigner.RootNode as WebFormNode;
			sb.AppendLine("&" + webPanel.GetVariableName("GridColumns") + " = new()");
			foreach (AttributeNode att in atts)
			{
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + " = new()");
				// AttributeName tells the column kinds apart. An attribute uses its plain name, a
				// variable is prefixed with "&", and an SDT variable is prefixed with "SDT:". Each
				// name is written inside !"..." in the generated code.
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + ".AttributeName = !\"" + att.NameForMethod() + "\"");
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + att.PromptDescription + "\"");
				// The ShowAttribute value is inserted through C# string conversion.
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + ".ShowAttribute = " + att.ShowAttribute);
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumns") + ".Add(&" + webPanel.GetVariableName("GridColumn") + ")");
			}
			foreach (VariableNode var in vars)
			{
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + " = new()");
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + ".AttributeName = !\"&" + var.NameForMethod() + "\"");
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + var.Caption + "\"");
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + ".ShowAttribute = " + var.ShowAttribute);
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumns") + ".Add(&" + webPanel.GetVariableName("GridColumn") + ")");
			}
			foreach (SDTVariableNode var in sdtVars)
			{
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + " = new()");
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + ".AttributeName = !\"SDT:" + var.NameForMethod() + "\"");
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + var.Caption + "\"");
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumn") + ".ShowAttribute = " + var.ShowAttribute);
				sb.AppendLine("&" + webPanel.GetVariableName("GridColumns") + ".Add(&" + webPanel.GetVariableName("GridColumn") + ")");
			}
			return sb.ToString();
		}
	}
}

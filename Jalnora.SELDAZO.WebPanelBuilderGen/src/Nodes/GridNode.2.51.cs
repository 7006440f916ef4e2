/*
 * Builds text for the events and subroutines generated for a grid: start-up code that fills an
 * order collection from the grid's columns and sort options, the handler run when the order-by
 * control reports a change, and code that lists the columns a user may show or hide at runtime.
 * The class attributes declare the controls, variables, events and subroutines this node
 * contributes, each named with the node's InternalName. Each method produces its text with a
 * StringBuilder, and the two handler methods return null when their feature is off.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Highlighter;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Common.Helpers.Encoding;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every generated member name in these definitions includes {InternalName}, so two grids on
	// one panel get distinct controls, variables and events.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}",ExportMetadata = false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}",ExportMetadata = false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", ExportMetadata = true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}",ExportMetadata = true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}",ExportMetadata = true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'",ExportMetadata = true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", ExportMetadata = true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", ExportMetadata = true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", ExportMetadata = true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", ExportMetadata = true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// Emits order set-up after the base start code, and only when the order-by control is
		// generated.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);

			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine();
				// Binds the order-by control to this grid by the grid's internal name.
				sb.AppendLine(Name("OrderByUC") + ".GridControlName = " + Name("Grid") + ".InternalName");
				sb.AppendLine("&" + Name("GridOrders") + " = new()");
				// Counts only columns that have at least one sort option, so GridColumnIndex is
				// 1-based among sortable columns. For columns A (no order), B (ordered), C
				// (ordered), B gets 1 and C gets 2.
				int i = 0;
				foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
				{
					// A value of -1 means no order in that direction, matching what FindIndex
					// returns when nothing matches.
					int ascendingIndex = -1;
					int descendingIndex = -1;
					if (node is AttributeNode)
					{
						AttributeNode att = node as AttributeNode;
						// The index is the order's 0-based position in the list from
						// GecyviLorptions. With orders [B ascending, B descending], B gets
						// AscendingOrder 0 and DescendingOrder 1.
						ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.Ascending && o.Node == att);
						descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => !o.Ascending && o.Node == att);
					}
					else if (node is VariableNode)
					{
						VariableNode variable = node as VariableNode;
						ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.Ascending && o.Node == variable);
						descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => !o.Ascending && o.Node == variable);
					}
					// Columns of other node kinds keep both indexes at -1 and, like columns
					// without orders, add nothing to the collection.
					if (ascendingIndex != -1 || descendingIndex != -1)
					{
						i++;
						// The same GridOrder variable is re-created before each Add, so each
						// collection entry gets its own values.
						sb.AppendLine("&" + Name("GridOrder") + " = new()");
						sb.AppendLine("&" + Name("GridOrder") + ".AscendingOrder = " + ascendingIndex.ToString() + "");
						sb.AppendLine("&" + Name("GridOrder") + ".DescendingOrder = " + descendingIndex.ToString() + "");
						sb.AppendLine("&" + Name("GridOrder") + ".GridColumnIndex = " + i.ToString() +  "");
						sb.AppendLine("&" + Name("GridOrders") + ".Add(&" + Name("GridOrder") + ")");
					}
				}
			}
		}


		// Builds the body of the OrderByChanged event. It copies the chosen order into the
		// ordered-by variable, and into the grid-settings copy when both settings and order UI are
		// on. It then moves the grid to its first page or refreshes it.
		[BaseDesignerNodeMethodImplementerAttribute("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (ShouldGenerateOrderByUserControl())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&" + Name("OrderedBy") + " = &" + Name("SelectedOrderBy"));
				if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
				{
					sb.AppendLine("&" + Name("GridSettingsOrderedBy") + " = &" + Name("OrderedBy"));
				}

				BaseGridNode.GridType_Enum type = this.GridType;
				WebPanelDesignerSettings sett = FormBase.GetSettingsProperties<WebPanelDesignerSettings>();
				// For these grid types, going back to the first page means setting the page
				// variable to 1 before the refresh.
				if (type == 0 || type == BaseGridNode.GridType_Enum.WithoutBaseTable || type == BaseGridNode.GridType_Enum.DataProviderGrid)
				{
					if (sett.OnOrderChange.Equals("GoToFirstPage"))
					{
						sb.AppendLine("&" + Name("CurrentPage") + " = 1");
					}
					sb.AppendLine(Name("Grid") + ".Refresh()");
				}
				else if (type == BaseGridNode.GridType_Enum.WithBaseTable || type == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// Grids with a base table and SDT grids use the grid's own FirstPage call
					// instead, and only refresh when the setting asks for something else.
					if (sett.OnOrderChange.Equals("GoToFirstPage"))
					{
						sb.AppendLine(Name("Grid") + ".FirstPage()");
					}
					else
					{
						sb.AppendLine(Name("Grid") + ".Refresh()");
					}
				}
				else
				{
					// Any other grid type just refreshes, whatever the setting says.
					sb.AppendLine(Name("Grid") + ".Refresh()");
				}
				return sb.ToString();
			}
			// Null means no handler body is generated for this grid.
			return null;
		}

		// Builds code that fills the form's column collection with the columns a user may hide at
		// runtime, or returns null when runtime column selection is off.
		[BaseDesignerNodeMethodImplementerAttribute("LoadAvailableColumns")]
		 public string GenerateLoadAvailableColumns()
		{
			if(AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
				// The owner is assumed to be a WebFormNode. The column variables are named through
				// the form, not through this grid.
				WebFormNode webForm = PartOwner as WebFormNode;
				sb.AppendLine("&" + webForm.Name("GridColumns") + " = new()");
				IEnumerable<AttributeNode> attributes;
				IEnumerable<VariableNode> variables;
				IEnumerable<SDTVariableNode> sdtVariables;
				// Hideable columns come in three groups, written in order: attributes, then
				// variables, then SDT variables.
				GetHideableColumns(out attributes, out variables, out sdtVariables);
				foreach (AttributeNode attNode in attributes)
				{
					sb.AppendLine("&" + webForm.Name("GridColumn") + " = new()");
					sb.AppendLine("&" + webForm.Name("GridColumn") + ".AttributeName = !\"" + attNode.QualifiedName + "\"");
					sb.AppendLine("&" + webForm.Name("GridColumn") + ".ColumnTitle = !\"" + attNode.UserDescription + "\"");
					sb.AppendLine("&" + webForm.Name("GridColumn") + ".ShowAttribute = " + attNode.ShowAttribute.ToString() + "");
					sb.AppendLine("&" + webForm.Name("GridColumns") + ".Add(&" + webForm.Name("GridColumn") + ")");
				}
				foreach (VariableNode varNode in variables)
				{
					sb.AppendLine("&" + webForm.Name("GridColumn") + " = new()");
					// Variable entries put & before their qualified name, and SDT entries below
					// put SDT: before theirs, so the three kinds stay distinct in one collection.
					sb.AppendLine("&" + webForm.Name("GridColumn") + ".AttributeName = !\"&" + varNode.QualifiedName + "\"");
					sb.AppendLine("&" + webForm.Name("GridColumn") + ".ColumnTitle = !\"" + varNode.UserDescription + "\"");
					sb.AppendLine("&" + webForm.Name("GridColumn") + ".ShowAttribute = " + varNode.ShowAttribute.ToString() + "");
					sb.AppendLine("&" + webForm.Name("GridColumns") + ".Add(&" + webForm.Name("GridColumn") + ")");
				}

				foreach (SDTVariableNode sdtVariableNode in sdtVariables)
				{
					sb.AppendLine("&" + webForm.Name("GridColumn") + " = new()");
					sb.AppendLine("&" + webForm.Name("GridColumn") + ".AttributeName = !\"SDT:" + sdtVariableNode.QualifiedName + "\"");
					sb.AppendLine("&" + webForm.Name("GridColumn") + ".ColumnTitle = !\"" + sdtVariableNode.UserDescription + "\"");
					sb.AppendLine("&" + webForm.Name("GridColumn") + ".ShowAttribute = " + sdtVariableNode.ShowAttribute.ToString() + "");
					sb.AppendLine("&" + webForm.Name("GridColumns") + ".Add(&" + webForm.Name("GridColumn") + ")");
				}
				// One collection entry is written for each hideable column, and none when all
				// three groups are empty.
				return sb.ToString();
			}
			return null;
		}	
	}
}

/*
 * Builds generated-code text for a web panel grid node. Grid-start code builds a list that links
 * each sortable column to its positions in the grid's order options, for an order-by user control.
 * A handler body applies a newly selected order, and a third method lists the columns a user may
 * show or hide at runtime. Controls, variables and methods are referred to by logical keys, which
 * GetControlName and GetVariableName turn into names. The two public generators return null when
 * their feature is off.
 */
using System.Collections.Generic;
using System.Text;

using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using Jalnora.Architecture.Common.Framework.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a logical key, used by the name lookups and
	// BaseDesignerNodeMethodImplementer below, with a name pattern that contains {InternalName}.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.FormLevel, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("OrderByUC", ControlType_Enum.VisualizationControlTree, ControlVisibilityType_Enum.FormLevel, "OrderByUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SelectColumns", ControlType_Enum.VisualizationControlTree, ControlVisibilityType_Enum.FormLevel, "SELDAZOSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PublicInstance, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PublicInstance, "GridOrders_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.FormLevel, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.FormLevel, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FormLevel, "'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PublicInstance, "SelectedOrderBy_{InternalName}", true)]
	[NodeDefinition(
		"Grid",
		isCreateable: false,
		"LanviRa.Resources.Icons, Grid",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		#region Override BaseGridNode Class

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base grid-start code is emitted first, and the order-by lines are appended after
			// it.
			base.AppendGridStartEventCode(sb);

			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine();
				// Links the order-by user control to this grid by the grid control's InternalName.
				sb.AppendLine($"{this.GetControlName("OrderByUC")}.GridControlName = {this.GetControlName("Grid")}.InternalName");
				// Starts GridOrders as a new collection before the per-column Add lines below.
				sb.AppendLine($"&{this.GetVariableName("GridOrders")} = new()");

				// Counts only columns that get an entry and is incremented before use, so it is
				// 1-based among sortable columns. For example, columns A (has orders), B (none)
				// and C (has orders) get GridColumnIndex 1 and 2.
				int columnIndex = 0;
				foreach (BaseDesignerNode child in this.GetChildByType<GridColumnsNode>().Children)
				{
					int ascendingIndex = -1;
					int descendingIndex = -1;

					if (child is AttributeNode)
					{
						AttributeNode att = child as AttributeNode;

						// FindIndex gives the option's position in the order options list, or -1.
						// An attribute column matches only non-expression options whose ascending
						// (or, next, descending) attribute equals it by ==.
						ascendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption o)
						{
							return o.IsExpression == false && att == o.AttributeAscending;
						});

						descendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption o)
						{
							return o.IsExpression == false && att == o.AttributeDescending;
						});
					}
					else if (child is VariableNode)
					{
						VariableNode variable = child as VariableNode;

						// A variable that is not Sortable keeps -1 for both directions and gets no
						// entry.
						if (variable.Sortable)
						{
							// Both searches use the same predicate, so the ascending and
							// descending indexes are the same: the first expression option whose
							// Name equals the variable's Name.
							ascendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption o)
							{
								return o.IsExpression && variable.Name == o.Name;
							});

							descendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption o)
							{
								return o.IsExpression && variable.Name == o.Name;
							});
						}
					}

					// A column with at least one matching direction gets an entry, and a missing
					// direction is written as -1.
					if (ascendingIndex != -1 || descendingIndex != -1)
					{
						columnIndex++;

						sb.AppendLine($"&{this.GetVariableName("GridOrder")} = new()");

						sb.AppendLine($"&{this.GetVariableName("GridOrder")}.AscendingOrder = {ascendingIndex}");

						sb.AppendLine($"&{this.GetVariableName("GridOrder")}.DescendingOrder = {descendingIndex}");

						sb.AppendLine($"&{this.GetVariableName("GridOrder")}.GridColumnIndex = {columnIndex}");

						sb.AppendLine($"&{this.GetVariableName("GridOrders")}.Add(&{this.GetVariableName("GridOrder")})");
					}
				}
			}
		}

		#endregion

		#region Code Generation Methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (this.ShouldGenerateOrderByUserControl())
			{
				StringBuilder sb = new StringBuilder();
				// Copies the order chosen in the user control into the grid's OrderedBy variable.
				sb.AppendLine($"&{this.GetVariableName("OrderedBy")} = &{this.GetVariableName("SelectedOrderBy")}");
				// The order is copied into the saved grid settings only when settings are saved
				// and the order-by UI is generated.
				if (this.SaveGridSettings && this.ShouldGenerateOrderByUI())
				{
					sb.AppendLine($"&{this.GetVariableName("GridSettingsOrderedBy")} = &{this.GetVariableName("OrderedBy")}");
				}
				GridType_Enum gridType = GridType;
				// The cast assumes the parent part is a FormDesignerPart; any other part throws
				// InvalidCastException here.
				var sett = ((FormDesignerPart)this.ParentPart).GetSettingsProperties<WebPanelDesignerSettings>();

				// For the default, without-base-table and data-provider types, going to the first
				// page means setting the CurrentPage variable to 1 before Refresh. The exact
				// string "GoToFirstPage" selects this, compared case-sensitively.
				if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
				{
					if (sett.OrderedByChanged == "GoToFirstPage")
					{
						sb.AppendLine($"&{this.GetVariableName("CurrentPage")} = 1");
					}
					sb.AppendLine($"{this.GetControlName("Grid")}.Refresh()");
				}
				else if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
				{
					// Base-table and SDT grids call the grid's FirstPage() instead of setting
					// CurrentPage.
					if (sett.OrderedByChanged == "GoToFirstPage")
					{
						sb.AppendLine($"{this.GetControlName("Grid")}.FirstPage()");
					}
					else
					{
						sb.AppendLine($"{this.GetControlName("Grid")}.Refresh()");
					}
				}
				else
				{
					// Any other grid type only refreshes, whatever the OrderedByChanged setting.
					sb.AppendLine($"{this.GetControlName("Grid")}.Refresh()");
				}

				return sb.ToString();
			}
			else
			{
				// Null means no handler body is generated.
				return null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			if (this.AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
				IEnumerable<AttributeNode> attributes;
				IEnumerable<VariableNode> variables;
				IEnumerable<SDTVariableNode> sdts;

				// Splits the hideable columns into attributes, variables and SDT variables, which
				// are emitted in that order.
				GetHideableColumns(out attributes, out variables, out sdts);

				// Column variables are named through the root WebFormNode, not this grid. If the
				// root is not a WebFormNode, `as` yields null and the next line throws
				// NullReferenceException.
				WebFormNode webform = this.ParentPart.RootNode as WebFormNode;
				sb.AppendLine($"&{webform.GetVariableName("GridColumns")} = new()");
				foreach (AttributeNode attf in attributes)
				{
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")} = new()");
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")}.AttributeName = !\"{attf.Name}\"");
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")}.ColumnTitle = !\"{attf.Title}\"");
					// The bool is interpolated with its .NET text, "True" or "False".
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")}.ShowAttribute = {attf.Visible}");
					sb.AppendLine($"&{webform.GetVariableName("GridColumns")}.Add(&{webform.GetVariableName("GridColumn")})");
				}
				foreach (VariableNode var in variables)
				{
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")} = new()");
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")}.AttributeName = !\"&{var.Name}\"");
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")}.ColumnTitle = !\"{var.Title}\"");
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")}.ShowAttribute = {var.Visible}");
					sb.AppendLine($"&{webform.GetVariableName("GridColumns")}.Add(&{webform.GetVariableName("GridColumn")})");
				}
				foreach (SDTVariableNode var in sdts)
				{
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")} = new()");
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")}.AttributeName = !\"SDT:{var.Name}\"");
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")}.ColumnTitle = !\"{var.Title}\"");
					sb.AppendLine($"&{webform.GetVariableName("GridColumn")}.ShowAttribute = {var.Visible}");
					sb.AppendLine($"&{webform.GetVariableName("GridColumns")}.Add(&{webform.GetVariableName("GridColumn")})");
				}
				return sb.ToString();
			}
			// Null when runtime column selection is off, so no load code is generated.
			return null;

		}

		#endregion
	}
}

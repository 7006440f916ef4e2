/*
 * Generates source-text fragments for a grid node in a web panel designer, in which variables are
 * written with an & prefix. The class attribute declares the controls, variables and events the
 * grid contributes, and each name is templated on the grid's internal name. The methods build
 * lines in a StringBuilder, resolving those names through GetControlName and GetVariableName.
 * AppendGridStartEventCode adds order-by setup after the base grid start code. The two attributed
 * generator methods return a handler body, or null when their feature is off.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Patterns;
using Jalnora.Core.Errors;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeGeneration;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.WebPanels;
using Jalnora.Genexus.Common.CodeGeneration.MVPattern;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.ReferenceModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM.PropertiesWindow;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Values;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorContexts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each generated name embeds {InternalName}, so grids with different internal names get
	// different control, variable and event names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), 
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName"), 
		ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)
		, 
		ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)
		, 
		VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true), 
		VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true), 
		VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true), 
		MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", 
			true), 
		MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", 
			true), 
		MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", 
			true), 
		MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", 
			true), 
		MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", 
			true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			// The base start code is emitted first, and the order-by setup is appended after it.
			base.AppendGridStartEventCode(sb);
			// Without the order-by user control, the start event holds only the base code.
			if (!ShouldGenerateOrderByUserControl())
			{
				return;
			}
			sb.AppendLine();
			// The user control is bound to the grid through the grid's runtime InternalName.
			sb.AppendInd(GetControlName("OrderByUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
			sb.AppendInd("&" + GetVariableName("GridOrders") + " = new()");
			// i counts only columns that have an ordering. It is incremented before use, so
			// numbering starts at 1. For columns A (ordered), B (no order) and C (ordered), A gets
			// 1 and C gets 2.
			int i = 0;
			foreach (BaseDesignerNode item in GetChildByType<GridColumnsNode>().Children)
			{
				int ascendingOrderIndex = -1;
				int descendingOrderIndex = -1;
				if (item is AttributeNode)
				{
					AttributeNode attributeItem = item as AttributeNode;
					// FindIndex gives the position of the matching option in the orders list, or
					// -1 if there is none. If the options are [A asc, C desc, A desc], A gets
					// ascending 0 and descending 2.
					ascendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption o)
					{
						return Object.Equals(o.Attribute, attributeItem) && !o.Descending;
					}
					);
					descendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption o)
					{
						return Object.Equals(o.Attribute, attributeItem) && o.Descending;
					}
					);
				}
				else if (item is VariableNode)
				{
					VariableNode variableItem = item as VariableNode;
					// A variable column is considered only when it is marked sortable. Other node
					// types never match, so both of their indices stay -1.
					if (variableItem.IsSortable)
					{
						ascendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption o)
						{
							return Object.Equals(o.Variable, variableItem) && !o.Descending;
						}
						);
						descendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate (OrderOption o)
						{
							return Object.Equals(o.Variable, variableItem) && o.Descending;
						}
						);
					}
				}
				// A column is emitted when at least one direction exists. The missing direction is
				// written as -1.
				if (ascendingOrderIndex == -1 && descendingOrderIndex == -1)
				{
					continue;
				}
				i++;
				// The single GridOrder variable is re-created before each column is filled and
				// added to the list.
				sb.AppendInd("&" + GetVariableName("GridOrder") + " = new()");
				sb.AppendInd(String.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), ascendingOrderIndex));
				sb.AppendInd(String.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), descendingOrderIndex));
				sb.AppendInd(String.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), i));
				sb.AppendInd("&" + GetVariableName("GridOrders") + ".Add(&" + GetVariableName("GridOrder") + ")");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (!ShouldGenerateOrderByUserControl())
			{
				// Null is returned instead of an empty string when no order-by control exists.
				return null;
			}
			StringBuilder sb = new StringBuilder();
			// The chosen order is copied into OrderedBy. It is also stored in the persisted grid
			// settings, but only when both settings persistence and the order-by UI are enabled.
			sb.AppendInd("&" + GetVariableName("OrderedBy") + " = &" + GetVariableName("SelectedOrderBy"));
			if (ShouldPersistGridSettings() && ShouldGenerateOrderByUI())
			{
				sb.AppendInd("&" + GetVariableName("GridSettingsOrderedBy") + " = &" + GetVariableName("OrderedBy"));
			}
			GridType_Enum gridType = GridType;
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// Default, without-base-table and data-provider grids optionally reset CurrentPage to
			// 1 and then refresh. Base-table and SDT grids jump to the first page when the setting
			// is GoToFirstPage. For example, an SDT grid with any other setting falls through to a
			// plain Refresh.
			if ((gridType == BaseGridNode.GridType_Enum.Default)
				|| (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				|| (gridType == BaseGridNode.GridType_Enum.DataProviderGrid))
			{
				// The post-back behaviour is matched against the exact string "GoToFirstPage".
				if (settings.EventOnPostBack == "GoToFirstPage")
				{
					sb.AppendInd("&" + GetVariableName("CurrentPage") + " = 1");
				}
				sb.AppendInd(GetControlName("Grid") + ".Refresh()");
			}
			else if (((gridType == BaseGridNode.GridType_Enum.WithBaseTable)
				|| (gridType == BaseGridNode.GridType_Enum.SDTGrid))
				&& (settings.EventOnPostBack == "GoToFirstPage"))
			{
				sb.AppendInd(GetControlName("Grid") + ".FirstPage()");
			}
			else
			{
				sb.AppendInd(GetControlName("Grid") + ".Refresh()");
			}
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// When runtime column selection is off, no column list is generated and null is
			// returned.
			if (!this.AllowRuntimeColumnSelection)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			IEnumerable<AttributeNode> visibleableAttributes;
			IEnumerable<VariableNode> visibleableVariables;
			IEnumerable<SDTVariableNode> visibleableSDTAttributes;
			// GetHideableColumns fills three separate sequences: attributes, variables and SDT
			// items.
			GetHideableColumns(out visibleableAttributes, out visibleableVariables, out visibleableSDTAttributes);
			// The column variable names are resolved on the root web form node, not on this grid.
			WebFormNode webForm = this.Part.Root as WebFormNode;
			string gridColumn = webForm.GetVariableName("GridColumn");
			string gridColumns = webForm.GetVariableName("GridColumns");
			// The list is filled in a fixed order: attributes first, then variables, then SDT
			// items.
			sb.AppendInd("&" + gridColumns + " = new()");
			foreach (AttributeNode attr in visibleableAttributes)
			{
				sb.AppendInd("&" + gridColumn + " = new()");
				// Attribute names are written as plain qualified names, variables get an "&"
				// prefix and SDT items get "SDT:". These prefixes tell the three kinds apart
				// inside one list.
				sb.AppendInd("&" + gridColumn + ".AttributeName = !\"" + attr.FullyQualifiedName + "\"");
				sb.AppendInd("&" + gridColumn + ".ColumnTitle = !\"" + attr.Name + "\"");
				// The visibility flag is a bool, and String.Format writes it as True or False.
				sb.AppendInd(String.Format("&{0}.ShowAttribute = {1}", gridColumn, attr.IsGenerationVisible));
				sb.AppendInd("&" + gridColumns + ".Add(&" + gridColumn + ")");
			}
			foreach (VariableNode attr in visibleableVariables)
			{
				sb.AppendInd("&" + gridColumn + " = new()");
				// The "&" sits inside the quoted string, so the variable's name is stored as text
				// rather than its value being read.
				sb.AppendInd("&" + gridColumn + ".AttributeName = !\"&" + attr.FullyQualifiedName + "\"");
				sb.AppendInd("&" + gridColumn + ".ColumnTitle = !\"" + attr.Name + "\"");
				sb.AppendInd(String.Format("&{0}.ShowAttribute = {1}", gridColumn, attr.IsGenerationVisible));
				sb.AppendInd("&" + gridColumns + ".Add(&" + gridColumn + ")");
			}
			foreach (SDTVariableNode sdtAttr in visibleableSDTAttributes)
			{
				sb.AppendInd("&" + gridColumn + " = new()");
				// SDT entries use the same fields as the other two kinds and differ only in the
				// "SDT:" prefix.
				sb.AppendInd("&" + gridColumn + ".AttributeName = !\"SDT:" + sdtAttr.FullyQualifiedName + "\"");
				sb.AppendInd("&" + gridColumn + ".ColumnTitle = !\"" + sdtAttr.Name + "\"");
				sb.AppendInd(String.Format("&{0}.ShowAttribute = {1}", gridColumn, sdtAttr.IsGenerationVisible));
				sb.AppendInd("&" + gridColumns + ".Add(&" + gridColumn + ")");
			}
			return sb.ToString();
		}
	}
}

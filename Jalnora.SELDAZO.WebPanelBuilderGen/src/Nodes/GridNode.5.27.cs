/*
 * Builds snippets of generated procedural code as strings for a grid node. One snippet fills a
 * runtime column list with every hideable attribute, variable and structured-variable column. The
 * other writes the handler that runs when the order-by user control reports a new order. The class
 * attributes carry method, control and variable definitions whose name patterns embed
 * {InternalName}. Both generators return null when their feature is off, so callers must accept a
 * null result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using StructuredType = Jalnora.SELDAZO.Common.SDT.StructuredType;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Never, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Method, MethodVisibilityType_Enum.Hidden, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Never, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Never, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Never, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Override, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Never, "OrderByUC_{InternalName}.OrderByChanged", true)]

	[ControlDef("SelectColumns", ControlType_Enum.UserControl,  ControlVisibilityType_Enum.Never, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Never, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Never, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Never, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Never, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Never, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Never, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Never, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Never, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Never, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Never, "GridTotals_{InternalName}", true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Never, "GridFiltersUC_{InternalName}", false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Never, "GridTotal_{InternalName}", true)]	
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Never, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Never, "GridOrders_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), 
		CaptionProperties = "InternalName", 
		InternalNameVisible = true, 
		InternalNameDescription = "Name",
		ManagesChildrenSet = true)]

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Returns null unless runtime column selection is allowed. Otherwise it emits a script
		// that re-creates the column collection and appends one entry per hideable column, in this
		// order: attributes, then variables, then structured variables.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
            if (this.GetAllowRuntimeColumnSelectionValue())
            {
                StringBuilder retValue = new StringBuilder();

                IEnumerable<AttributeNode> hideableColumns;
                IEnumerable<VariableNode> hideableControls;
                IEnumerable<SDTVariableNode> hideableStructures;

                // Splits this grid's hideable columns into three kinds through out parameters, so
                // each kind can get its own name prefix and visibility flag below.
                GetHideableColumns(out hideableColumns, out hideableControls, out hideableStructures);

                // Requires the part's root node to be a WebFormNode. The GridColumns and
                // GridColumn variables come from the form, not from this grid node.
                WebFormNode webFormNode = this.Part.RootNode as WebFormNode;
                // The collection is re-created before anything is added, so the emitted script
                // always starts from an empty list.
                retValue.AppendLine("&" + webFormNode.GridColumns.FullName + " = new()");
                foreach (AttributeNode att in hideableColumns)
                {
                    // The single GridColumn variable is re-created before each entry and then
                    // added, so every entry is filled from a fresh object.
                    retValue.AppendLine("&" + webFormNode.GridColumn.FullName + " = new()");
                    // Attributes are written by bare uppercase name; variables and structured
                    // variables get the "&" and "SDT:" prefixes below. This lets the three kinds
                    // be told apart inside one collection.
                    retValue.AppendLine($"&{webFormNode.GridColumn.FullName}.AttributeName = !\"{att.NameUppercase}\"");
                    // The title is resolved to its constant value and emitted as a quoted literal,
                    // so the generated line holds text rather than an expression.
                    retValue.AppendLine($"&{webFormNode.GridColumn.FullName}.ColumnTitle = {ConstantPropertyExpression.GetConstantValue(att.Title).AsStringLiteral()}");
                    // A C# bool interpolates as True or False, which becomes the literal assigned
                    // in the generated code.
                    retValue.AppendLine($"&{webFormNode.GridColumn.FullName}.ShowAttribute = {att.CanBeHiddenInGrid}");
                    retValue.AppendLine("&" + webFormNode.GridColumns.FullName + $".Add(&{webFormNode.GridColumn.FullName})");
                }

                foreach (VariableNode hideableControl in hideableControls)
                {
                    retValue.AppendLine("&" + webFormNode.GridColumn.FullName + " = new()");
                    // The "&" prefix marks a variable column, keeping it distinct from an
                    // attribute column with the same name.
                    retValue.AppendLine($"&{webFormNode.GridColumn.FullName}.AttributeName = !\"&{hideableControl.NameUppercase}\"");
                    retValue.AppendLine($"&{webFormNode.GridColumn.FullName}.ColumnTitle = {ConstantPropertyExpression.GetConstantValue(hideableControl.Title).AsStringLiteral()}");
                    retValue.AppendLine($"&{webFormNode.GridColumn.FullName}.ShowAttribute = {hideableControl.ShowControlInGrid}");
                    retValue.AppendLine("&" + webFormNode.GridColumns.FullName + $".Add(&{webFormNode.GridColumn.FullName})");
                }

                foreach (SDTVariableNode hideableStructure in hideableStructures)
                {
                    retValue.AppendLine("&" + webFormNode.GridColumn.FullName + " = new()");
                    // The "SDT:" prefix marks a structured-variable column.
                    retValue.AppendLine($"&{webFormNode.GridColumn.FullName}.AttributeName = !\"SDT:{hideableStructure.NameUppercase}\"");
                    retValue.AppendLine($"&{webFormNode.GridColumn.FullName}.ColumnTitle = {ConstantPropertyExpression.GetConstantValue(hideableStructure.Title).AsStringLiteral()}");
                    retValue.AppendLine($"&{webFormNode.GridColumn.FullName}.ShowAttribute = {hideableStructure.ShowVariableInGrid}");
                    retValue.AppendLine("&" + webFormNode.GridColumns.FullName + $".Add(&{webFormNode.GridColumn.FullName})");
                }
                return retValue.ToString();
            }
            // Null here means nothing is generated for column loading.
            return null;
		}

		// Builds the handler for the order-by control's change event. It returns null when no
		// order-by user control is generated.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
            // Left null on purpose, so the null-conditional return yields null when the control is
            // not generated.
            StringBuilder retValue = null;
			if (ShouldGenerateOrderByUserControl())
			{
				retValue = new StringBuilder();
				// OrderedBy is assigned first because the grid-settings line below copies from it.
				retValue.AppendLine($"&{this.OrderedBy.FullName} = &{this.SelectedOrderBy.FullName}");

				// The order is mirrored into the grid settings only when both the settings and the
				// order-by UI are generated.
				if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
					retValue.AppendLine($"&{this.GridSettingsOrderedBy.FullName} = &{this.OrderedBy.FullName}");

				// Requires Part to be a FormDesignerPart; the order-change behavior comes from its
				// web panel settings.
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
				// A GridType of 0 is handled like the grids without a base table and the
				// data-provider grids. For these, paging is driven by the CurrentPage variable, so
				// going to the first page means setting it to 1 and then refreshing.
				if (GridType == 0 || GridType == GridType_Enum.WithoutBaseTable || GridType == GridType_Enum.DataProviderGrid)
				{
					if (String.Equals(settings.GetOrderByChangedBehavior(), "GoToFirstPage"))
						retValue.AppendLine($"&{this.CurrentPage.FullName} = 1");

					retValue.AppendLine($"{Grid.FullName}.Refresh()");
				}
				else if (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.SDTGrid)
				{
					// For base-table and SDT grids, the grid's own FirstPage() takes the place of
					// Refresh() when the behavior is GoToFirstPage.
					if (String.Equals(settings.GetOrderByChangedBehavior(), "GoToFirstPage"))
						retValue.AppendLine($"{Grid.FullName}.FirstPage()");
					else
						retValue.AppendLine($"{Grid.FullName}.Refresh()");
				}
				else
				{
					// Any other grid type only refreshes and ignores the GoToFirstPage setting.
					retValue.AppendLine($"{Grid.FullName}.Refresh()");
				}
			}
            return retValue?.ToString();
		}
	}
}

/*
 * Generates script text for a grid on a web panel. One method builds the handler body that runs
 * when the order-by user control changes. The other builds statements that fill a columns
 * collection for runtime column selection. The class attributes declare the controls, variables
 * and events whose names the generated text refers to through GetVariableName and GetControlName.
 * Each generator returns null when its feature is off; otherwise it returns one string whose
 * statements are appended back to back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Controls
	// Every name template here and in the variable and method declarations below embeds
	// {InternalName}.
	[ControlDef("GridFiltersUC", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, "Export_{InternalName}", false)]
	#endregion

	#region Variables
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Internal, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Internal, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	#endregion

	#region Methods
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	#endregion

	#region Node definition
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Generation

		// Per the MethodDef above, the "OrderByUCClick" slot is tied to
		// OrderByUC_{InternalName}.OrderByChanged, so this text becomes that event's body.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			// The builder stays null when no order-by control is generated, which lets the method
			// fall through to return null.
			StringBuilder sb = null;
			GridType_Enum gridType = GridType;
			// The direct cast requires Part to be a FormDesignerPart; any other part type throws
			// InvalidCastException before any text is built.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			if (ShouldGenerateOrderByUserControl())
			{
				sb = new StringBuilder();
				// The selected order is copied into OrderedBy first, so the settings assignment at
				// the next step reads the new order rather than the old one.
				sb.Append(string.Concat("&", GetVariableName("OrderedBy"), " = &", GetVariableName("SelectedOrderBy")));
				if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
				{
					sb.Append(string.Concat("&", GetVariableName("GridSettingsOrderedBy"), " = &", GetVariableName("OrderedBy")));
				}
				// Example: a WithoutBaseTable grid with GoToFirstPage set yields "&CurrentPage =
				// 1" followed by Grid.Refresh(). These grid types reset the page through a
				// variable before refreshing.
				if (gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
				{
					if (settings.GoToFirstPage)
					{
						sb.Append(string.Concat("&", GetVariableName("CurrentPage"), " = 1"));
						sb.Append(string.Concat(GetControlName("Grid"), ".Refresh()"));
					}
					else
					{
						sb.Append(string.Concat(GetControlName("Grid"), ".Refresh()"));
					}
				}
				else if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
				{
					// Base-table and SDT grids call FirstPage() instead of assigning a page
					// variable when GoToFirstPage is set.
					if (settings.GoToFirstPage)
					{
						sb.Append(string.Concat(GetControlName("Grid"), ".FirstPage()"));
					}
					else
					{
						sb.Append(string.Concat(GetControlName("Grid"), ".Refresh()"));
					}
				}
				else
				{
					// Any other grid type always gets a plain Refresh(), whatever GoToFirstPage
					// says.
					sb.Append(string.Concat(GetControlName("Grid"), ".Refresh()"));
				}
				return sb.ToString();
			}
			// Null tells the caller there is no handler body to emit for this grid.
			return null;
		}

		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// Without runtime column selection no loading code is produced and the caller receives
			// null.
			if (AllowRuntimeColumnSelection)
			{
				StringBuilder sb = new StringBuilder();
				// The "as" cast yields null when the root is not a WebFormNode, and the first
				// GetVariableName call below would then throw NullReferenceException. Collection
				// names are resolved through the root form rather than through this grid node.
				WebFormNode webForm = ((FormDesignerPart)Part).RootNode as WebFormNode;
				IEnumerable<AttributeNode> availableColumns;
				IEnumerable<VariableNode> availableSDTVariables;
				IEnumerable<SDTVariableNode> availableCollectionVariables;
				// Hideable columns come back split into three kinds, and each kind gets its own
				// loop below.
				GetHideableColumns(out availableColumns, out availableSDTVariables, out availableCollectionVariables);
				// The collection is recreated first, so running this code again replaces the list
				// instead of adding to it.
				sb.Append(string.Concat("&", webForm.GetVariableName("GridColumns"), " = new()"));
				foreach (AttributeNode column in availableColumns)
				{
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumn"), " = new()"));
					// Plain attributes use their name as is. SDT variables are prefixed with "&",
					// and collection variables with "SDT:". For a name resolved as Total, the
					// three kinds give Total, &Total and SDT:Total, which lets the consumer tell
					// them apart.
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumn"), ".AttributeName = !\"", GetAttributeNameDescriptionOrInternalName(column), "\""));
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumn"), ".ColumnTitle = !\"", GetColumnTitleAsString(column), "\""));
					// ShowAsHideableColumn decides each entry's initial visibility, and its value
					// is written into the text through AppendFormat.
					sb.AppendFormat("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), ShowAsHideableColumn(column));
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumns"), ".Add(&", webForm.GetVariableName("GridColumn"), ")"));
				}
				// Variable columns take their title from the variable's description or internal
				// name instead of a column title.
				foreach (VariableNode availableSDTVariable in availableSDTVariables)
				{
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumn"), " = new()"));
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumn"), ".AttributeName = !\"&", GetAttributeNameDescriptionOrInternalName(availableSDTVariable), "\""));
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumn"), ".ColumnTitle = !\"", GetVarNameDescriptionOrInternalName(availableSDTVariable), "\""));
					sb.AppendFormat("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), ShowAsHideableColumn(availableSDTVariable));
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumns"), ".Add(&", webForm.GetVariableName("GridColumn"), ")"));
				}
				// Collection variables follow the same five-statement pattern, differing only in
				// the "SDT:" prefix.
				foreach (SDTVariableNode availableCollectionVariable in availableCollectionVariables)
				{
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumn"), " = new()"));
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumn"), ".AttributeName = !\"SDT:", GetAttributeNameDescriptionOrInternalName(availableCollectionVariable), "\""));
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumn"), ".ColumnTitle = !\"", GetVarNameDescriptionOrInternalName(availableCollectionVariable), "\""));
					sb.AppendFormat("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), ShowAsHideableColumn(availableCollectionVariable));
					sb.Append(string.Concat("&", webForm.GetVariableName("GridColumns"), ".Add(&", webForm.GetVariableName("GridColumn"), ")"));
				}
				// If all three sequences are empty, the result is only the statement that
				// recreates the collection.
				return sb.ToString();
			}
			return null;
		}

		#endregion
	}
	#endregion
}

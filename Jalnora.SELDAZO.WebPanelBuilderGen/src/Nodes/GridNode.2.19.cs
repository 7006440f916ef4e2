/*
 * Builds the abstract web form markup for a grid node, and answers questions about the node's
 * children that shape that markup. GetGridAbstractWebForm first collects grid properties into a
 * dictionary. It then opens a container column (with a check-all variable) when any of several
 * conditions holds. Next it emits the grid, with an optional row-selection checkbox column and the
 * columns produced by the GridColumnsNode child. Finally it closes the container after appending
 * the footer and the per-column filter sections. The predicate methods read the GridColumnsNode
 * and FiltersNode children to decide whether the container and filter sections are emitted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes 
{
#region Class GridNode
// Each generated method, control and variable name is a template, and {InternalName} in it is
// filled in per grid node, so two grids in one panel get distinct names.
[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
[ControlDef("SelectColumns", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
[ControlDef("ImportFromCsvCtl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
[ControlDef("ExportToCsvControl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
[ControlDef("ColumnFilterSections", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
[ControlDef("ExportControl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
[ControlDef("ExtendedGridUC", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
[ControlDef("OrderByUC", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
{
// The orders and conditions strings are passed unchanged to BeginSimpleGrid, and maxRows becomes
// the MaxRows grid property; the result is the concatenated layout markup for the whole grid
// block.
protected override string GetGridAbstractWebForm( WebFormPart webFormPart , string orders , string conditions , int maxRows )
{
	StringBuilder sb = new StringBuilder();
	// The cast means this node's Part must be a FormDesignerPart for the panel settings to be
	// read.
	WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
	// The capacity of 2 is only an initial size; the dictionary grows as paging, selection,
	// collection and drag properties are added below.
	Dictionary<string, object> argumentsGrid = new Dictionary<string, object>(2);
	// Sortable is decided by precedence: row selection forces false (and sets BackStyle),
	// otherwise DisableGridSorting forces false, otherwise the GridSortable setting is used.
	if (this.ShouldIncludeRowSelection())
	{
		argumentsGrid.Add( "Sortable", false );
		argumentsGrid.Add( "BackStyle", 3 );
	}
	else if (settings.DisableGridSorting)
	{
		argumentsGrid.Add( "Sortable", false );
	}
	else
	{
		argumentsGrid.Add( "Sortable", settings.GridSortable );
	}

	// Paging properties go into the same dictionary, so they reach BeginSimpleGrid together with
	// the other grid arguments.
	ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, argumentsGrid);
	argumentsGrid.Add( "AllowSelection", this.AllowSelection );

	if ( this.GridType == GridType_Enum.SDTGrid ) 
	{
		// SDT grids are bound to their collection; base-table grids instead get the transaction
		// below.
		argumentsGrid.Add("collection", this.GetSDTCollection());
	} 
	
	// The base transaction is resolved against the part's model only when one is configured and
	// the grid is base-table driven.
	if(this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
	{
		argumentsGrid.Add("ControlBaseTable", this.BaseTrn.GetTransaction(this.Part.Model));
	}

	argumentsGrid.Add( "MaxRows", maxRows );

	// Multiple-selection drag and drop turns on both flags; otherwise each flag follows its own
	// setting, so each key is added at most once and Dictionary.Add does not see a duplicate here.
	if ( this.HasMultipleSelectionDragAndDrop() )
	{
		argumentsGrid.Add( "AllowDrag", true );
		argumentsGrid.Add( "AllowDrop", true );
	}
	else
	{
		if ( this.AllowDrag )
		{
			argumentsGrid.Add( "AllowDrag", true );
		}

		if( this.AllowDrop )
		{
			argumentsGrid.Add( "AllowDrop", true );
		}
	}

	// With AllowSelection on and a grid class of "Grid", the result is "Grid_AllowSelection Grid",
	// with the selection class placed first.
	string gridClass = this.GetGridClass().ToString();
	if (this.AllowSelection)
	{
		gridClass = "Grid_AllowSelection " + gridClass;
	}

	// Container for the grid
	bool includeGridContainer = this.ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || this.ShouldIncludeGridFooter();
	if (includeGridContainer)
	{
		sb.Append(WebLayoutHelper.BeginColumn(this.GetControlName("TableGridContainer"), settings.GridContainerClass));
		sb.Append(WebLayoutHelper.BeginFieldRow());
		// The check-all variable gets its own field row, which is then closed, and a new row is
		// begun so that the grid sits in a separate row below it.
		if (this.ShouldIncludeCheckAll())
		{
			Dictionary<string, object> argumentsCheckbox = new Dictionary<string, object>();
			argumentsCheckbox.Add("labelPosition", "None");
			sb.Append(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), settings.CheckAllClass, "", null, argumentsCheckbox));
			sb.Append(WebLayoutHelper.EndFieldRow());
			sb.Append(WebLayoutHelper.BeginFieldRow());
		}
	}

	if ( this.GridType == GridType_Enum.WithBaseTable )
	{
		// The unique-rows property applies only to grids with a base table.
		UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, argumentsGrid);
	} 

	sb.Append(WebLayoutHelper.BeginSimpleGrid( this.GetControlName("Grid"), gridClass, conditions, orders, argumentsGrid ));
	
	if ( this.ShouldIncludeRowSelection() )
	{
		// The selection checkbox column has a fixed size of 20 wide and 17 high and is always
		// visible.
		Dictionary<string, object> argumentsColumn = new Dictionary<string, object>();
		// Turn off auto resize, so grid will not recalculate column width after updating
		argumentsColumn["ColAutoResize"] = false;
		argumentsColumn["ColWidth"] = 20;
		argumentsColumn["Height"] = 17;
		argumentsColumn["ColVisible"] = true;
		argumentsColumn["ColumnClass"] = settings.CheckBoxColumnClass;
		sb.Append( WebLayoutHelper.SimpleGridVariable( this.GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, argumentsColumn ) );
	}

	// Grid columns
	sb.Append( this.GetChildByType<GridColumnsNode>().GetGridColumnsAbstractWebForm( webFormPart ) );
	// The grid is closed before the container rows, so the footer and filter sections render
	// outside the grid itself.
	sb.Append(WebLayoutHelper.EndSimpleGrid());

	// The container is closed here whenever it was opened above, so filter
	// sections and the footer are emitted only on this path.
	if ( includeGridContainer )
	{
		// Closes the field row opened inside the container, either the first one or the one begun
		// after the check-all variable.
		sb.Append(WebLayoutHelper.EndFieldRow());
		if ( this.ShouldIncludeGridFooter() )
		{
			sb.Append(WebLayoutHelper.BeginFieldRow());
			this.AppendGridFooter(sb);
			sb.Append(WebLayoutHelper.EndFieldRow());
		}

		if ( GridContainsColumnFilters() )
		{
			AppendColumnFilterSections( sb );
		}

		sb.Append(WebLayoutHelper.EndColumn());
	}

	return sb.ToString();
}

// Returns false both when the grid has no FiltersNode and when the node has no filter variables
// for this item.
internal bool ColumnFiltersExistForColumn(IGridItem item)
{
	FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
	//is there a filtersNode on the grid?
	if (filtersNode == null)
		return false;
	//are there any filters on this column?
	return filtersNode.GetColumnFiltersForColumn(item).IsEmpty<VariableNode>() == false;
}

// Reads the FiltersNode without a null check, so it relies on being called only after
// GridContainsColumnFilters returned true. Each grid item that has filters gets one field row
// holding a column of that item's layout width, and each filter goes in its own nested field row.
private void AppendColumnFilterSections(StringBuilder sb)
{
	FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
	// Items are visited in GridItems order, so filter sections line up with the grid's column
	// order; items with no filters produce no markup.
	foreach (IGridItem item in GridItems)
	{
		var filters = filtersNode.GetColumnFiltersForColumn(item);
		if (!filters.IsEmpty<VariableNode>())
		{
			//open field row
			sb.Append(WebLayoutHelper.BeginFieldRow());

			//open column
			sb.Append(WebLayoutHelper.BeginColumn(item.GetWebLayoutWidth(), "K2BT_GridColumnFilterSection"));

			//add the filters
			foreach (var filter in filters)
			{
				//open field row
				sb.Append(WebLayoutHelper.BeginFieldRow());
				//add the filter VarNode
				filter.AppendFilterControl(sb);
				//close field row
				sb.Append(WebLayoutHelper.EndFieldRow());
			}

			//close column
			sb.Append(WebLayoutHelper.EndColumn());
			//close field row
			sb.Append(WebLayoutHelper.EndFieldRow());
		}
	}
}

public bool GridContainsColumnFilters()
{
	// With no FiltersNode the null-conditional yields null, and null == true is false, so a
	// missing node counts as no column filters.
	bool result = this.GetChildByType<FiltersNode>()?.ContainsColumnFilters() == true;
	return result;
}

// Returns true when any action under the columns node has an OverflowMenuBehavior other than
// "Never"; a missing columns node, a null collection or an empty collection all give false.
public bool ContainsOverflowActionMenu()
{
	GridColumnsNode item = GetChildByType<GridColumnsNode>();
	if (item == null)
	{
		return false;
	}
	IEnumerable<ActionNode> collection = item.GetChildrenByType<ActionNode>();
	if (collection == null)
	{
		return false;
	}
	return collection.Any(action => action.OverflowMenuBehavior != "Never");
}

// Returns true when the columns node has at least one action group child; a missing node or a null
// collection gives false.
public bool ContainsActionGroups()
{
	GridColumnsNode item = GetChildByType<GridColumnsNode>();
	if (item == null)
	{
		return false;
	}
	IEnumerable<ActionGroupNode> childrenByType = item.GetChildrenByType<ActionGroupNode>();
	if (childrenByType == null)
	{
		return false;
	}
	return childrenByType.Any<ActionGroupNode>();
}
}
#endregion
}

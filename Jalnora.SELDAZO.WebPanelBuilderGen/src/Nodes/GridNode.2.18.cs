/*
 * Builds the abstract web-form markup for a grid node and decides which extra layout parts
 * surround it. The attributes on the class declare named methods, controls and variables, each
 * with a name template built on the node's InternalName. GetGridAbstractWebForm first collects
 * grid properties into a dictionary. It then writes an optional container table holding a
 * check-all row, the grid itself with an optional selection column and the columns node's markup,
 * an optional user-control row and optional column filter sections. Small predicates ask the
 * FiltersNode and GridColumnsNode children which of those parts are needed.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Extensions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.ObjectLocation;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Action;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Udm.Framework;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.DataViewWeb;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Constants;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Forms;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Method parser attribute

	// Each attribute pairs a logical name with a generated-name template containing
	// {InternalName}. The boolean last argument and the visibility value are passed through as
	// declared.
	[MethodDef("SwitchToGridView", MethodType_Enum.NA, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	#endregion //Method parser attribute
	#region Control parser attribute
	[ControlDef("SelectColumns", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	#endregion //Control parser attribute
	#region Method parser attribute

	[MethodDef("ImportFromCsv", MethodType_Enum.NA, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	#endregion //Method parser attribute
	#region Control parser attribute
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	#endregion //Control parser attribute
	#region Method parser attribute

	[MethodDef("ExportToCsvEvent", MethodType_Enum.NA, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	#endregion //Method parser attribute
	#region Control parser attribute
	[ControlDef("ExportToCsvControl", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	#endregion //Control parser attribute
	#region Control parser attribute
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	#endregion //Control parser attribute
	#region Control parser attribute
	[ControlDef("ExportControl", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	#endregion //Control parser attribute
	#region Control parser attribute
	[ControlDef("ExtendedGridUC", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	#endregion //Control parser attribute
	#region Control parser attribute
	[ControlDef("OrderByUC", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	#endregion //Control parser attribute
	#region Variable parser attribute
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	#endregion //Variable parser attribute
	#region Variable parser attribute
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	#endregion //Variable parser attribute
	#region Variable parser attribute
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	#endregion //Variable parser attribute
	#region Variable parser attribute
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	#endregion //Variable parser attribute
	#region Variable parser attribute
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	#endregion //Variable parser attribute
	#region Control parser attribute
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.WebForm, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	#endregion //Control parser attribute
	#region Variable parser attribute

	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	#endregion //Variable parser attribute

	#region Node definition attribute

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	#endregion //Node definition attribute
	#region Variable parser attribute
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	#endregion //Variable parser attribute
	#region Variable parser attribute
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	#endregion //Variable parser attribute
	#region Variable parser attribute
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	#endregion //Variable parser attribute
	#region Variable parser attribute
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	#endregion //Variable parser attribute
	#region Variable parser attribute
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	#endregion //Variable parser attribute


	#region Method parser attribute

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	#endregion //Method parser attribute

	#region Method parser attribute

	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	#endregion //Method parser attribute


	#region Method parser attribute

	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	#endregion //Method parser attribute

	#region Method parser attribute

	[MethodDef("OnLineActivateEvent", MethodType_Enum.NA, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	#endregion //Method parser attribute
	#region Method parser attribute
	[MethodDef("HideShowColumns", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	#endregion //Method parser attribute
	#region Method parser attribute
	[MethodDef("OrderByUCClick", MethodType_Enum.NA, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	#endregion //Method parser attribute

	#region Method parser attribute

	[MethodDef("ExportEvent", MethodType_Enum.NA, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	#endregion //Method parser attribute
	#region Method parser attribute

	[MethodDef("ColumnOrderChanged", MethodType_Enum.NA, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	#endregion //Method parser attribute
	#region Method parser attribute
	[MethodDef("SelectColumns", MethodType_Enum.NA, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	#endregion //Method parser attribute
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Overriden Methods

		// Returns the grid's markup as one string. The orders, conditions and maxRows arguments
		// are handed to the grid element unchanged: orders and conditions go to BeginSimpleGrid,
		// and maxRows becomes the MaxRows property.
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast throws InvalidCastException if ObjectDesigner is not a FormDesignerPart, so
			// this node needs a form designer to generate its form.
			WebPanelDesignerSettings settings = ((FormDesignerPart)ObjectDesigner).GetSettingsProperties<WebPanelDesignerSettings>();

			#region Stable properties
			// The capacity of 2 is only an initial size, and the dictionary grows as later
			// properties are added. Dictionary.Add throws on a key that is already present. So no
			// key added below may already have been set by the paging helper.
			Dictionary<string, object> additionalProperties = new Dictionary<string, object>(2);

			// Sortable follows a fixed precedence: row selection first, then DisableGridSort, then
			// AllowClientSideSort. For example, with row selection on and AllowClientSideSort
			// true, the grid gets Sortable false and BackStyle 3. The client-side setting is
			// ignored in that case.
			if (this.ShouldIncludeRowSelection())
			{
				additionalProperties.Add("Sortable", false);
				additionalProperties.Add("BackStyle", 3);
			}
			else if (settings.DisableGridSort)
			{
				additionalProperties.Add("Sortable", false);
			}
			else
			{
				additionalProperties.Add("Sortable", settings.AllowClientSideSort);
			}

			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, additionalProperties);

			additionalProperties.Add("AllowSelection", AllowSelection);

			if (GridType == GridType_Enum.SDTGrid)
			{
				additionalProperties.Add("collection", GetSDTCollection());
			}
			// ControlBaseTable is added only when a base transaction is set and the grid type is
			// WithBaseTable. An SDT grid gets its collection instead.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				additionalProperties.Add("ControlBaseTable", WebLayoutHelper.GetTrnVariable(BaseTrn, ObjectDesigner.KBObject));
			}
			additionalProperties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both drag and drop on. Otherwise each flag
			// is added independently and only when true, so a disabled drag or drop is left out
			// rather than written as false.
			if (HasMultipleSelectionDragAndDrop())
			{
				additionalProperties.Add("AllowDrag", true);
				additionalProperties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					additionalProperties.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					additionalProperties.Add("AllowDrop", true);
				}
			}
			#endregion

			StringBuilder sb = new StringBuilder();
			// The theme class is the base CSS class. AllowSelection prepends Grid_AllowSelection,
			// for example turning "Grid" into "Grid_AllowSelection Grid".
			string gridClass = this.ThemeClass.ToString();

			if (AllowSelection)
			{
				gridClass = "Grid_AllowSelection " + gridClass;
			}

			// The grid is wrapped in a container table when any extra feature is present. This
			// condition must stay identical to the one that closes the wrapper further down. If
			// the two differ, the BeginTable/BeginRow calls here and the EndRow/EndTable calls
			// there no longer balance.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGenerateGridUserControl())
			{
				sb.Append(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());

				// The check-all variable gets its own row. The first row is closed after it and a
				// new one is opened, so the grid sits in the second row of the container.
				if (ShouldIncludeCheckAll())
				{
					Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
					checkAllProperties["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAllClass, string.Empty, null, checkAllProperties));
					sb.Append(WebLayoutHelper.EndRow());
					sb.Append(WebLayoutHelper.BeginRow());
				}
			}

			#region Unique Grid

			// The Unique property is considered only for base-table grids. It has to be added
			// before BeginSimpleGrid, which reads the dictionary.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				UniqueHelper.AddUniquePropertyIfNeeded(Unique, additionalProperties);
			}
			#endregion Unique Grid

			// If the container table was opened, the grid lands inside its currently open row.
			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, additionalProperties));

			// The row-selection checkbox is written before the user columns, so it becomes the
			// first grid column. It uses a fixed width of 20 and a height of 17, with auto-resize
			// off.
			if (this.ShouldIncludeRowSelection())
			{
				Dictionary<string, object> itemSelected = new Dictionary<string, object>();
				itemSelected["ColAutoResize"] = false;
				itemSelected["ColWidth"] = 20;
				itemSelected["Height"] = 17;
				itemSelected["ColVisible"] = true;
				itemSelected["ColumnClass"] = settings.ItemSelectedColumnClass;
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", string.Empty, null, itemSelected));
			}

			// The grid requires a GridColumnsNode child. If GetChildByType returns null here, the
			// call throws NullReferenceException.
			sb.Append(GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			// This repeats the opening condition so that the container table and its row are
			// closed exactly when they were opened.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldGenerateGridUserControl())
			{
				// Closes the row that holds the grid, whether or not a check-all row came before
				// it.
				sb.Append(WebLayoutHelper.EndRow());

				// The user control goes in its own row after the grid and before any column filter
				// sections.
				if (ShouldGenerateGridUserControl())
				{
					sb.Append(WebLayoutHelper.BeginRow());
					AppendGridUserControl(sb);
					sb.Append(WebLayoutHelper.EndRow());
				}

				// Filter sections come last in the container, one row per column that has filters.
				if (GridContainsColumnFilters())
				{
					AppendColumnFilterSections(sb);
				}

				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		// Returns false when the grid has no FiltersNode child. Otherwise it returns true only if
		// at least one column filter targets the given item.
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if (filtersNode == null)
				return false;

			return !filtersNode.GetColumnFiltersForColumn(item).IsEmpty<VariableNode>();
		}

		// This is called only after GridContainsColumnFilters returned true. That can only happen
		// when a FiltersNode exists, so filtersNode is not null in the loop. Columns without
		// filters add no markup.
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			var filtersNode = GetChildByType<FiltersNode>();
			foreach (var gridItem in this.GridItems)
			{
				var filters = filtersNode.GetColumnFiltersForColumn(gridItem);
				if (!filters.IsEmpty())
				{
					sb.Append(WebLayoutHelper.BeginRow());
					// Each column's filter table is named after the item's CompleteName and shares
					// one CSS class. Every filter inside it is written in its own row.
					sb.Append(WebLayoutHelper.BeginTable(gridItem.CompleteName, "K2BT_GridColumnFilterSection"));
					foreach (var filter in filters)
					{
						sb.Append(WebLayoutHelper.BeginRow());
						filter.AppendWebForm(sb);
						sb.Append(WebLayoutHelper.EndRow());
					}

					sb.Append(WebLayoutHelper.EndTable());
					sb.Append(WebLayoutHelper.EndRow());
				}
			}
		}

		// With no FiltersNode the null-conditional call yields null, and GetValueOrDefault turns
		// that into false.
		public bool GridContainsColumnFilters()
		{
			var filtersNode = GetChildByType<FiltersNode>();
			return (filtersNode?.ContainsColumnFilters()).GetValueOrDefault();
		}

		// An action counts only if its Visible value is not "Never". A grid whose actions are all
		// "Never" therefore returns false. A missing columns node or action list also gives false.
		public bool ContainsOverflowActionMenu()
		{
			return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => a.Visible != "Never") ?? false;
		}

		// Returns true if any ActionGroupNode exists under the columns node, and false when there
		// is no columns node.
		public bool ContainsActionGroups()
		{
			return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any() ?? false;
		}

		#endregion //Overriden Methods
	}
}

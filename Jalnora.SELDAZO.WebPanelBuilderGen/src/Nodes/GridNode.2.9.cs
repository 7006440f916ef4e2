/*
 * Builds the web-form markup for a grid node and answers questions about the grid's child nodes.
 * GetGridAbstractWebForm gathers grid attributes from the panel's designer settings and from node
 * properties. It then writes an optional container div, the grid itself with an optional selection
 * column and the columns from the GridColumnsNode child, and trailing freeze-title and
 * column-filter sections. The predicates read the FiltersNode and GridColumnsNode children and
 * return false when those children are absent. Several of them decide whether the container is
 * opened. The class attributes declare the variables, controls and events tied to the node, with
 * names built from templates containing {InternalName}.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Definitions.Structures;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Utilities.Cache;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PartDesigners.Grid.Columns;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using UnitOfWork = Jalnora.SELDAZO.Common.Utilities.UnitOfWork;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.Common.Selector;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Validation.Tools;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converters;
using Jalnora.SELDAZO.WebPanelBuilderGen.PartInitializers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every VariableDef and MethodDef here passes true as its last argument and every ControlDef
	// passes false, so a new declaration should follow the same pattern as its kind.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Script, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.HTMLButton, ControlVisibilityType_Enum.Web, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.HTMLButton, ControlVisibilityType_Enum.Web, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.HTMLButton, ControlVisibilityType_Enum.Web, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.HTMLButton, ControlVisibilityType_Enum.Web, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.HTMLButton, ControlVisibilityType_Enum.Web, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Script, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Script, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.HTMLButton, ControlVisibilityType_Enum.Web, "Export_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Script, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Script, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Script, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Script, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Script, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Script, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Script, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Script, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.HTMLButton, ControlVisibilityType_Enum.Web, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Server, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Web, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Web, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Web, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.HTMLButton, ControlVisibilityType_Enum.Web, "ExtendedGridUC_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Returns the grid's markup as one string, built in order: the optional container and
		// check-all section, the grid start with its attributes, the row-selection column, the
		// user columns, the grid end, then the freeze-title and column-filter sections and the
		// container end.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The enclosing web panel's designer settings supply the sorting flags and every CSS
			// class name used below.
			WebPanelDesignerSettings designerSettings =	((FormDesignerPart)GetParentByType<WebPanelPart>()).GetSettingsProperties<WebPanelDesignerSettings>();

			// The capacity of 2 is only a starting size. Dictionary.Add throws on a duplicate key,
			// so each branch below adds Sortable, AllowDrag and AllowDrop at most once.
			Dictionary<string, object> attributes = new Dictionary<string, object>(2);
			// Row selection takes precedence over the designer settings: it always turns sorting
			// off and adds BackStyle. GridSortingDisabled overrides GridSortable only when there
			// is no row selection.
			if ((ShouldIncludeRowSelection()))
			{
				attributes.Add("Sortable", false);
				attributes.Add("BackStyle", 3);
			}
			else if ((designerSettings.GridSortingDisabled))
			{
				attributes.Add("Sortable", false);
			}
			else
			{
				attributes.Add("Sortable", designerSettings.GridSortable);
			}

			// The helper adds the paging-mode entries to the same dictionary, so it must not add
			// keys that are also added here.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, attributes);

			attributes.Add("AllowSelection", AllowSelection);

			// Only SDT-based grids get a collection entry; other grid types leave the key out.
			if (GridType == GridType_Enum.SDTGrid)
			{
				attributes.Add("collection", GetSDTCollection());
			}

			// ControlBaseTable is written only when the grid is base-table based and a base
			// transaction is set; otherwise the key is left out.
			if ((BaseTrn != null) && (GridType == GridType_Enum.WithBaseTable))
			{
				attributes.Add("ControlBaseTable", GetControlBaseTable(BaseTrn, GetParentByType<WebPanelPart>().Model));
			}

			attributes.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
			// only when set, so false values are left out instead of being written as false.
			if ((HasMultipleSelectionDragAndDrop()))
			{
				attributes.Add("AllowDrag", true);
				attributes.Add("AllowDrop", true);
			}
			else
			{
				if ((AllowDrag))
				{
					attributes.Add("AllowDrag", true);
				}

				if ((AllowDrop))
				{
					attributes.Add("AllowDrop", true);
				}
			}

			StringBuilder str = new StringBuilder();

			string gridClass = GetGridThemeClass().ToString();
			if ((AllowSelection))
			{
				// The selection class is put in front of the theme class; with a theme class of X
				// the result is "Grid_AllowSelection X".
				gridClass = "Grid_AllowSelection " + gridClass;
			}

			// The container is opened when any of these features is present, and it is closed after
			// the grid under the same condition; both conditions must be changed together or
			// the section and div markup will not balance.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeFreezeColumnTitles())
			{
				// Opens the named container div and the first section, which ends after the grid
				// is closed.
				str.AppendLine(WebLayoutHelper.ControlDiv(GetControlName("TableGridContainer"), designerSettings.GridContainerClass));
				str.AppendLine(WebLayoutHelper.BeginSection());

				// The check-all variable gets its own section, which is closed before a fresh
				// section is opened, so the grid always sits in a section separate from the
				// checkbox.
				if ((ShouldIncludeCheckAll()))
				{
					Dictionary<string, object> labelStyleAttributes = new Dictionary<string, object>();
					labelStyleAttributes["labelPosition"] = "None";
					str.AppendLine(WebLayoutHelper.Variable(GetVariableName("CheckAll"), designerSettings.CheckAllClass, "", null, labelStyleAttributes));
					str.AppendLine(WebLayoutHelper.EndSection());
					str.AppendLine(WebLayoutHelper.BeginSection());
				}
			}

			// Unique is considered only for base-table grids; the helper decides whether to add
			// it.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(Unique, attributes);
			}

			// The caller's conditions and orders are passed straight into the grid start.
			str.AppendLine(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), gridClass, conditions, orders, attributes));

			// The selection checkbox column is written before the user columns, so it becomes the
			// first column, with a fixed width of 20 and auto-resize off.
			if ((ShouldIncludeRowSelection()))
			{
				Dictionary<string, object> additionalAttributes = new Dictionary<string, object>();
				additionalAttributes["ColAutoResize"] = false;
				additionalAttributes["ColWidth"] = 20;
				additionalAttributes["Height"] = 17;
				additionalAttributes["ColVisible"] = true;
				additionalAttributes["ColumnClass"] = designerSettings.CheckBoxInGridColumnClass;
				str.AppendLine(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, additionalAttributes));
			}

			// The GridColumnsNode child is dereferenced here without a null check, so this method
			// expects that child to be present.
			str.AppendLine(GetChildByType<GridColumnsNode>().GetGridColumns(webFormPart));

			str.AppendLine(WebLayoutHelper.EndSimpleGrid());

			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl() || GridContainsAggregations() || GridContainsColumnFilters() || ContainsOverflowActionMenu() || ContainsActionGroups() || ShouldIncludeFreezeColumnTitles())
			{
				// Closes the section that was opened before the grid.
				str.AppendLine(WebLayoutHelper.EndSection());

				if ((ShouldIncludeFreezeColumnTitles()))
				{
					str.AppendLine(WebLayoutHelper.BeginSection());
					AppendFreezeColumnTitles(str);
					str.AppendLine(WebLayoutHelper.EndSection());
				}

				// Column filter sections are emitted only inside the container branch, so they
				// appear only when the container was opened.
				if ((GridContainsColumnFilters()))
				{
					AppendColumnFilterSections(str);
				}

				str.AppendLine(WebLayoutHelper.EndControlDiv());
			}

			return str.ToString();
		}

		// Returns false when the grid has no FiltersNode child, and otherwise reports whether any
		// column filter targets the given item.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ColumnFiltersExistForColumn(IGridItem item)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if ((filtersNode == null))
			{
				return false;
			}

			return !(filtersNode.GetColumnFiltersForColumn(item).IsEmpty());
		}

		// Writes one section per grid item that has column filters. Each section holds a div named
		// from the item, with every filter variable in its own inner section. The FiltersNode is
		// used without a null check, because the only caller here runs this when
		// GridContainsColumnFilters is true, which requires that node to exist.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendColumnFilterSections(StringBuilder sb)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

			// Items without filters produce no markup, and the output follows the order of
			// GridItems.
			foreach (IGridItem item in (GridItems))
			{
				IEnumerable<VariableNode> columnFiltersForColumn = filtersNode.GetColumnFiltersForColumn(item);
				if (!(columnFiltersForColumn.IsEmpty()))
				{
					sb.AppendLine(WebLayoutHelper.BeginSection());
					sb.AppendLine(WebLayoutHelper.ControlDiv(GetColumnFilterSectionName(item), "K2BT_GridColumnFilterSection"));
					foreach (VariableNode columnFilter in columnFiltersForColumn)
					{
						sb.AppendLine(WebLayoutHelper.BeginSection());
						WriteVariableControl(columnFilter, sb);
						sb.AppendLine(WebLayoutHelper.EndSection());
					}

					sb.AppendLine(WebLayoutHelper.EndControlDiv());
					sb.AppendLine(WebLayoutHelper.EndSection());
				}
			}
		}

		// Returns false when there is no FiltersNode child; otherwise the child decides.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GridContainsColumnFilters()
		{
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			return (filtersNode?.ContainsColumnFilters() ?? false);
		}

		// An overflow menu is needed when any action under the columns node has DisplayInGrid
		// equal to "Never", an exact, case-sensitive comparison. The result is false when there is
		// no columns node or no matching action.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsOverflowActionMenu()
		{
			bool? result = null;
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			if ((gridColumnsNode != null))
			{
				IEnumerable<ActionNode> childrenByType = gridColumnsNode.GetChildrenByType<ActionNode>();
				result = (childrenByType?.Any((ActionNode a) => (a.DisplayInGrid == "Never"))) ;
			}

			return (result ?? false);
		}

		// Returns true when the columns node has at least one action-group child, and false when
		// that node is missing or has none.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsActionGroups()
		{
			bool? result = null;
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			if ((gridColumnsNode != null))
			{
				result = gridColumnsNode.GetChildrenByType<ActionGroupNode>()?.Any();
			}

			return result ?? false;
		}
	}
}

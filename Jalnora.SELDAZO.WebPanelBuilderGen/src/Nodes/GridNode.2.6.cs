/*
 * Builds the web form markup for a grid node and declares, through class attributes, the events,
 * subroutines, controls and variables tied to it. GridWebForm collects grid properties from the
 * designer settings and the node's own flags, then emits the grid, its optional row-selection
 * column and the markup of its GridColumnsNode child. When multiple selection or the order-by user
 * control is in use, that grid is wrapped in a one-row table whose cells hold the check-all
 * variable, the grid and the order-by control. KeepUserParameters and
 * GetRuntimeColumnSelectionAbstractWebForm adjust parameter handling and the column-selection
 * image.
 */
using System;
using System.Text;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Infos;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Artech.Genexus.Common.Parts.SDPanel.Layout;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Events;
using Artech.Genexus.Common.Objects.Control;
using Jalnora.SELDAZO.Common.Generator;
using Artech.Genexus.Common.Properties.ThemeClass;
using Artech.Genexus.Common.Properties.LayoutRows.Lookups;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name patterns include {InternalName}, which ties each declared event, subroutine,
	// control and variable to this node's internal name. OrderByUC and ExtendedGridUC share the
	// pattern ExtendedGridUC_{InternalName}, and OrderByUCClick and ColumnOrderChanged are bound
	// to events of that control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.EventMethods, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
   [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
   [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
   [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
   [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]
   [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
   [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
   [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
   [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
   [ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
   [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}", false)]
   [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
   [VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]
   [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		// Output follows a fixed order: the optional wrapper table and cells, then BeginGrid, the
		// optional ItemSelected column, the child columns and EndGrid, then the closing cells. The
		// orders, conditions and maxRows arguments are passed straight to BeginGrid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast throws InvalidCastException if Form is not a FormDesignerPart.
			WebPanelDesignerSettings webSettings = ((FormDesignerPart)Form).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder stringBuilder = new StringBuilder();
			// gridPropertiesJsonNew goes to BeginGrid and gridPropertiesWebForm goes only to the
			// ItemSelected column. The capacity of 2 is only an initial size, and both
			// dictionaries grow as entries are added.
			Dictionary<string, object> gridPropertiesJsonNew = new Dictionary<string, object>(2);
			Dictionary<string, object> gridPropertiesWebForm = new Dictionary<string, object>(2);
			// Sortable is chosen by precedence. Row selection forces false, then
			// DisableSortByColumns forces false, and otherwise SortGridByColumns decides. For
			// example, with no row selection, DisableSortByColumns false and SortGridByColumns
			// true, Sortable is true.
			if (ShouldIncludeRowSelection())
			{
				gridPropertiesJsonNew.Add("Sortable", false);
				// These two entries give the selection column a fixed width of 20 with no
				// auto-resize.
				gridPropertiesWebForm.Add("ColAutoResize", false);
				gridPropertiesWebForm.Add("ColWidth", 20);
			}
			else if (webSettings.DisableSortByColumns)
			{
				gridPropertiesJsonNew.Add("Sortable", false);
			}
			else
			{
				gridPropertiesJsonNew.Add("Sortable", webSettings.SortGridByColumns);
			}
			if (CustomRender != null)
			{
				gridPropertiesJsonNew["SflRender"] = CustomRender.UniqueId();
			}
			gridPropertiesJsonNew.Add("AllowSelection", AllowSelection);
			// Multiple-selection drag and drop sets both AllowDrag and AllowDrop to true whatever
			// the node's own flags are. Otherwise each key is added only when its flag is true and
			// is left out when the flag is false.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridPropertiesJsonNew.Add("AllowDrag", true);
				gridPropertiesJsonNew.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					gridPropertiesJsonNew.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					gridPropertiesJsonNew.Add("AllowDrop", true);
				}
			}
			// Only SDT grids get SdtColMember. ControlBaseTable is added only for WithBaseTable
			// grids that have a non-null BaseTrn, so a base-table grid without BaseTrn gets
			// neither key.
			if (GridType == GridType_Enum.SDTGrid)
			{
				gridPropertiesJsonNew.Add("SdtColMember",GetSDTCollection());
			}
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				gridPropertiesJsonNew.Add("ControlBaseTable", BaseTrn.ToString(Form.KnowledgeBase));
			}
			// The wrapper opens one table, one row and one cell. With multiple selection, the
			// CheckAll variable fills that cell and a new cell is opened for the grid. With only
			// the order-by control, the grid goes into the first cell.
			if (HasMultipleSelection() || ShouldGenerateOrderByUserControl())
			{
				stringBuilder.Append(WebLayoutHelper.BeginTable((string)this.Get("TableGridContainer"), webSettings.GridContainerTableClass));
				stringBuilder.Append(WebLayoutHelper.BeginRow());
				stringBuilder.Append(WebLayoutHelper.BeginCell());
				if (HasMultipleSelection())
				{
					stringBuilder.Append(WebLayoutHelper.Variable((string)this.Get("CheckAll"), webSettings.CheckAllClass));
					stringBuilder.Append(WebLayoutHelper.EndCell());
					stringBuilder.Append(WebLayoutHelper.BeginCell());
				}
			}
			stringBuilder.Append(WebForm.BeginGrid((string)this.Get("Grid"), this.LevelRows.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, gridPropertiesJsonNew));
			if (ShouldIncludeRowSelection())
			{
				// The ItemSelected variable is emitted before the child columns, so it becomes the
				// grid's first column.
				stringBuilder.Append(WebForm.GridVariable((string)this.Get("ItemSelected"), string.Empty, string.Empty, true, null, gridPropertiesWebForm));
			}
			stringBuilder.Append(GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			stringBuilder.Append(WebForm.EndGrid());
			// The closing mirrors the opening condition, so every table, row and cell opened above
			// gets closed. When both conditions hold, the cells are CheckAll, then grid, then
			// order-by control.
			if (HasMultipleSelection() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					stringBuilder.Append(WebLayoutHelper.EndCell());
					// The order-by control gets its own cell after the grid, and the final EndCell
					// below closes it.
					stringBuilder.Append(WebLayoutHelper.BeginCell());
					// The ampersands are escaped as &amp; so the markup carries the variable
					// references as &GridOrders_... and &SelectedOrderBy_... once parsed.
					stringBuilder.Append(string.Concat("<gxK2BOrderBy ControlName =\"", (string)this.Get("OrderByUC"), "\" GridOrders=\"&amp;", (string)this.Get("GridOrders"), "\" SelectedOrderBy=\"&amp;", (string)this.Get("SelectedOrderBy"), "\" />"));
				}
				stringBuilder.Append(WebLayoutHelper.EndCell());
				stringBuilder.Append(WebLayoutHelper.EndRow());
				stringBuilder.Append(WebLayoutHelper.EndTable());
			}
			return stringBuilder.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// The OrderByUCClick and ColumnOrderChanged events keep their user parameters, and
			// every other method is left to the base rule.
			if (method.Name.Equals("OrderByUCClick") || method.Name.Equals("ColumnOrderChanged"))
				return true;
			
			return base.KeepUserParameters(method);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// The image is produced only when runtime column selection is allowed and the extended
			// grid user control is not used. In every other case the method returns null.
			if (GetAllowRuntimeColumnSelectionValue() && !UsesExtendedGridUserControl())
			{
				// The image is looked up by the fixed name K2BSelectColumn in the knowledge base.
				// The as-cast yields null when the lookup finds nothing, which the check below
				// handles.
				Image image = (Image)((Part)webFormPart).KnowledgeBase.GetObject(ObjClass.Image, new QualifiedName("K2BSelectColumn"));
				if (image != null)
				{
					Dictionary<string, object> imageParameters = new Dictionary<string, object>();
					// eventGX holds the same SelectColumns control name that the image itself is
					// given.
					imageParameters["eventGX"] = this.Get("SelectColumns");
					return WebLayoutHelper.Image((string)this.Get("SelectColumns"), "K2BActionGridImage", image.UniqueId().ToString(), imageParameters);
				}
			}
			return null;
		}

	}
}

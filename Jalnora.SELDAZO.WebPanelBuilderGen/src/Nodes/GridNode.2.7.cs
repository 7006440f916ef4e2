/*
 * Builds the web form markup for a grid node and declares, through its class attributes, the
 * events, subroutines, user controls and variables that each grid adds to the generated web panel.
 * GridWebForm reads the designer settings and the node's own properties into a dictionary of grid
 * attributes. It may wrap the grid in a container table that holds a check-all and selected-count
 * cell and an order-by control. It then writes the grid itself, an optional row-selection variable
 * and the columns taken from the child columns node. The other two overrides change how event
 * parameters are kept and build the runtime column-selection image action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.LanviRa.Languages.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template contains the {InternalName} placeholder, so the generated event, control
	// and variable names belong to this one grid node.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ForContent, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ForLayoutContent, "K2BSelectColumns{InternalName}",false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ForLayout, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ForLayoutContent, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ForLayoutContent, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ForLayoutContent, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ForLayoutContent, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ForLayoutContent, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ForLayoutContent, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ForLayoutContent, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ForLayoutContent, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ForLayoutContent, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.ForLayoutContent, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ForLayoutContent, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.ForLayoutContent, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]	
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ForLayoutContent, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ForLayoutContent, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ForLayoutContent, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.System, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.System, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.System, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.System, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.System, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.System, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ForLayoutContent, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ForLayoutContent, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.System, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.System, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.System, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.System, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.System, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Builds the markup as one string. The orders, conditions and maxRows values go straight
		// into the grid's begin tag, and every other grid setting is collected in gridAttrs first.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			var settings = this.FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder w = new StringBuilder();
			// The capacity of 2 is only an initial size. More entries can be added below, for
			// example Sortable, AllowSelection and both drag flags.
			var gridAttrs = new Dictionary<string, object>(2);
			var itemSelectedAttrs = new Dictionary<string, object>(2);

			// Row selection takes precedence over the sorting settings. If DisableColumnSorting is
			// false and SortableGrids is true, including row selection still sets Sortable to
			// false. The ItemSelected column also gets a fixed width of 20 with auto-resize turned
			// off.
			if (ShouldIncludeRowSelection())
			{
				gridAttrs.Add("Sortable", false);
				itemSelectedAttrs.Add("ColAutoResize", false);
				itemSelectedAttrs.Add("ColWidth", 20);
			}
			else if (settings.DisableColumnSorting)
			{
				gridAttrs.Add("Sortable", false);
			}
			else
			{
				// Only this branch lets the grid be sortable, and then it follows SortableGrids.
				gridAttrs.Add("Sortable", settings.SortableGrids);
			}

			if (CustomRender != null)
				gridAttrs.Add("SflRender", CustomRender.Name);

			gridAttrs.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
			// only when its property is true, so a false property leaves the key out instead of
			// adding false.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridAttrs.Add("AllowDrag", true);
				gridAttrs.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					gridAttrs.Add("AllowDrag", true);
				if (AllowDrop)
					gridAttrs.Add("AllowDrop", true);
			}

			// An SDT grid is bound to its collection member. A base-table grid gets the table name
			// only when BaseTrn is set.
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
				gridAttrs.Add("SdtColMember", GetSDTCollection());

			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				gridAttrs.Add("ControlBaseTable", BaseTrn.GetBaseTableName(FormDesigner.Model));

			// This condition must match the one used for closing below, or the table, row and cell
			// tags would not balance. When check-all is shown, it gets its own cell and a new cell
			// is opened for the grid.
			if (ShowCheckAllAndSelectedCount || ShouldGenerateOrderByUserControl())
			{
				w.Append(BeginTableWebForm(GetControlName("TableGridContainer"), settings.GridContainerAlignment));
				w.Append(BeginRowWebForm());
				w.Append(BeginCellWebForm());
				if (ShowCheckAllAndSelectedCount)
				{
					w.Append(CheckAllAndSelectedCountWebForm(GetVariableName("CheckAll"), settings.HeaderControlsAlignment));
					w.Append(EndCellWebForm());
					w.Append(BeginCellWebForm());
				}
			}

			// The page size is passed as text, and the rows use a uniform background colour style.
			w.Append(WebForm.BeginGrid(GetControlName("Grid"), GetPageSize().ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, gridSettings: gridAttrs));

			// The selection variable is written before the columns, so it renders as the first
			// grid column. It uses the fixed width set earlier in itemSelectedAttrs.
			if (ShouldIncludeRowSelection())
				w.Append(WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, itemSelectedAttrs));

			// The column markup comes from the GridColumnsNode child. This call expects that child
			// to be present.
			w.Append(GetChildByType<GridColumnsNode>().GetColumnsWebForm(webFormPart));

			w.Append(WebForm.EndGrid());

			if (ShowCheckAllAndSelectedCount || ShouldGenerateOrderByUserControl())
			{
				// The order-by control goes in its own cell to the right of the grid's cell.
				if (ShouldGenerateOrderByUserControl())
				{
					w.Append(EndCellWebForm());
					w.Append(BeginCellWebForm());
					// The order-by control is bound to the GridOrders and SelectedOrderBy
					// variables by reference ("&amp;" is the escaped "&" prefix inside the
					// attribute), and its control name is the same as ExtendedGridUC's, so
					// OrderByUCClick is wired to that control's OrderByChanged event.
					w.Append($@"<gxK2BOrderBy ControlName =""{GetControlName("OrderByUC")}"" GridOrders=""&amp;{GetVariableName("GridOrders")}"" SelectedOrderBy=""&amp;{GetVariableName("SelectedOrderBy")}"" />");
				}
				// Closes whichever cell is still open, which holds either the grid or the order-by
				// control, and then closes the row and the container table.
				w.Append(EndCellWebForm());
				w.Append(EndRowWebForm());
				w.Append(EndTableWebForm());
			}

			return w.ToString();
		}

		// The two ExtendedGridUC events, OrderByUCClick and ColumnOrderChanged, always keep their
		// user parameters. Every other method uses the base class rule.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
			{
				return true;
			}

			return base.KeepUserParameters(method);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Returns null, so no image is rendered, when the setting reports runtime column
			// selection as unavailable or when the AllowRuntimeColumnSelection property is not set;
			// only the remaining case gets the image action.
			if (!GetAllowRuntimeColumnSelectionValue() || !AllowRuntimeColumnSelection)
			{
				return null;
			}

			// The image is looked up by name in the model. If it is missing, null is returned and
			// no action is rendered.
			Image image = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));
			if (image == null)
			{
				return null;
			}

			Dictionary<string, object> imageParams = new Dictionary<string, object>();
			// Stores the generated SelectColumns event name under eventGX, which binds the image
			// to that event.
			imageParams["eventGX"] = GetMethodName("SelectColumns");
			// The image is referenced by its Guid and styled with the K2BActionGridImage class.
			return WebLayoutHelper.Image(GetControlName("SelectColumns"), "K2BActionGridImage", image.Guid.ToString(), imageParams);
		}
	}
}

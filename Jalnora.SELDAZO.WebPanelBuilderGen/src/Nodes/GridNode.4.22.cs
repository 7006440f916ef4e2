/*
 * Builds the web form markup for a grid node from the panel designer settings and the node's own
 * flags. The class attributes declare the controls, variables and methods that go with the grid,
 * each named from a pattern that contains the node's InternalName. GridWebForm fills one property
 * dictionary for the grid and one for an optional row-selection column, then writes the grid, its
 * row-selection variable and its columns. The columns come from the child GridColumnsNode. When
 * check-all or order-by is enabled, the grid is wrapped in a one-row table.
 * GetRuntimeColumnSelectionAbstractWebForm emits an image that raises the SelectColumns event, or
 * null when there is nothing to show.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("OrderByUC", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "GridTotalsUC_{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.ActionCode, MethodVisibilityType_Enum.Private
	, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.FormScope, "GridOrders_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.FormScope, "GridTotal_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "Export_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.FormScope, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.FormScope, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.FormScope, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.FormScope, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.FormScope, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.FormScope, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.FormScope, "GridColumns_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "ExportToCsv_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.WebLayoutForm, ControlVisibilityType_Enum.FormScope
	, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FormScope
	, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FormScope
	, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FormScope
	, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.FormScope, "GridOrder_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.ActionCode, MethodVisibilityType_Enum.FormScope
	, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.System
	, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.ActionCode, MethodVisibilityType_Enum.FormScope
	, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.ActionCode, MethodVisibilityType_Enum.FormScope
	, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.ActionCode, MethodVisibilityType_Enum.FormScope
	, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.ActionCode, MethodVisibilityType_Enum.FormScope
	, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.ActionCode, MethodVisibilityType_Enum.FormScope
	, "OrderByUC_{InternalName}.OrderByChanged", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast requires Part to be a FormDesignerPart; any other part type makes the cast
			// throw before any markup is built.
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder stringBuilder = new StringBuilder();
			// The first dictionary holds the properties passed to BeginGrid, and the second holds
			// the properties of the ItemSelected column. The capacity of 2 is only a starting
			// size, and the dictionaries grow as keys are added.
			Dictionary<string, object> dictionary = new Dictionary<string, object>(2);
			Dictionary<string, object> dictionary2 = new Dictionary<string, object>(2);

			// Row selection takes priority over the sorting settings: it turns sorting off and
			// gives the selection column a fixed width of 20 with auto-resize off. Otherwise
			// DisableGridSorting wins over GridSortable, so a value of true for both still gives
			// Sortable false.
			if (ShouldIncludeRowSelection())
			{
				dictionary.Add("Sortable", false);
				dictionary2.Add("ColAutoResize", false);
				dictionary2.Add("ColWidth", 20);
			}
			else if (webPanelDesignerSettings.DisableGridSorting)
			{
				dictionary.Add("Sortable", false);
			}
			else
			{
				dictionary.Add("Sortable", webPanelDesignerSettings.GridSortable);
			}

			// SflRender is only set when a custom render is assigned, so grids without one rely on
			// whatever default BeginGrid applies.
			if (CustomRender != null)
			{
				dictionary.Add("SflRender", CustomRender.Name);
			}

			dictionary.Add("AllowSelection", AllowSelection);

			// Dictionary.Add throws on a duplicate key. These branches are exclusive, so AllowDrag
			// and AllowDrop are each added at most once. Multiple-selection drag and drop forces
			// both on, while otherwise each flag is added only when true.
			if (HasMultipleSelectionDragAndDrop())
			{
				dictionary.Add("AllowDrag", true);
				dictionary.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					dictionary.Add("AllowDrag", true);
				}

				if (AllowDrop)
				{
					dictionary.Add("AllowDrop", true);
				}
			}

			if (GridType == GridType_Enum.SDTGrid)
			{
				dictionary.Add("SdtColMember", GetSDTCollection());
			}

			// The base-table control is only added when both conditions hold: a grid of type
			// WithBaseTable with no BaseTrn gets no ControlBaseTable entry.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				dictionary.Add("ControlBaseTable", BaseTrn.GetGridSDControl(Part.Model));
			}

			// The wrapper table is opened under the same condition that closes it further down,
			// which keeps the tags balanced. With check-all, its control fills the first cell, and
			// a new cell is opened so the grid sits in the second cell.
			if (IncludeCheckAll || ShouldGenerateOrderByUserControl())
			{
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlName("TableGridContainer"), webPanelDesignerSettings.GridContainerClass));
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginRow());
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());

				if (IncludeCheckAll)
				{
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.GridCheckAll(GetVariableName("CheckAll"), webPanelDesignerSettings.GetMasterPageObject()));
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				}
			}

			// The column count is passed as text, along with the caller's conditions, orders and
			// maxRows, a uniform back color, and the grid properties collected above.
			stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(GetControlName("Grid"), ColumnCount.ToString(), conditions, orders, maxRows, new HTMLSFL.BackColorStyle_Enum?(HTMLSFL.BackColorStyle_Enum.Uniform), new int?(1), new int?(0), dictionary));

			// This variable is written inside the grid before the child columns, so in the markup
			// it comes ahead of every column.
			if (ShouldIncludeRowSelection())
			{
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, new bool?(true), null, dictionary2));
			}

			// The column markup comes entirely from the child GridColumnsNode and is placed
			// between BeginGrid and EndGrid.
			stringBuilder.AppendLine(GetChildByType<GridColumnsNode>().GetColumnsWebForm(webFormPart));
			stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			// With order-by, the grid's cell is closed and a new cell holds the order-by control,
			// so the layouts are: check-all only gives [check-all][grid], order-by only gives
			// [grid][order-by], and both give [check-all][grid][order-by].
			if (IncludeCheckAll || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
					// The "&amp;" prefixes mark the GridOrders and SelectedOrderBy attribute
					// values as variable references, escaped because the text is placed inside
					// markup.
					stringBuilder.AppendLine(string.Concat("<gxK2BOrderBy ControlName =\"", GetControlName("OrderByUC"), "\" GridOrders=\"&amp;", GetVariableName("GridOrders"), "\" SelectedOrderBy=\"&amp;", GetVariableName("SelectedOrderBy"), "\" />"));
				}

				// These three closings match the BeginTable, BeginRow and first BeginCell opened
				// before the grid, whichever cells were added in between.
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndRow());
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			return stringBuilder.ToString();
		}

		// User parameters are kept for the OrderByUCClick method. For every other method, the base
		// class decides.
		public override bool KeepUserParameters(MethodDefAttribute method) => method.Name == "OrderByUCClick" || base.KeepUserParameters(method);

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Nothing is emitted unless runtime column selection is allowed and its image is not
			// hidden.
			if (GetAllowRuntimeColumnSelectionValue() && !HideRuntimeColumnSelectionImage)
			{
				// The image is looked up by name in the model of the web form part. If the model
				// has no such image, the method falls through and returns null.
				Image image = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));

				if (image != null)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					// The eventGX entry binds a click on the image to the event name of the
					// SelectColumns method declared in the class attributes.
					dictionary["eventGX"] = GetEventName("SelectColumns");
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlName("SelectColumns"), "K2BActionGridImage", image.Guid.ToString(), dictionary);
				}
			}
			// A null result means no column-selection image, so callers must accept null as well
			// as markup.
			return null;
		}
	}
}

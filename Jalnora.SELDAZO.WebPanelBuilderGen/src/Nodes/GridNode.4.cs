/*
 * Produces the web form markup for a grid node and declares, through class attributes, the
 * variables, controls, events and subroutines that go with each grid. GridWebForm picks the grid
 * element's attributes from the designer settings and the node's own flags, then writes the grid
 * with its column markup. When a check-all variable or an order-by user control is needed, it
 * wraps the grid in a one-row container table. KeepUserParameters names two event methods whose
 * user parameters are kept and leaves every other method to the base class. The runtime
 * column-selection markup is an image that raises the SelectColumns event, and it is produced only
 * when a user control does not handle that job.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Properties.HTMLSFL;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template holds an {InternalName} placeholder, so several grids on one panel can
	// share these declarations and still get separate names.
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Cross, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Cross, "SelectedColumnOrder_{InternalName}", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Cross, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Cross, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Cross, "'Export_{InternalName}'", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Cross, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Cross, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Cross, "GridMetadataColumn_{InternalName}", true)]
	[NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Cross, "ExcelErr_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Cross, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Cross, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Cross, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Cross, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Cross, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Cross, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Cross, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Cross, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Cross, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Cross, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Cross, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Cross, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Cross, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Cross, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Cross, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Cross, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Cross, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Cross, "GridOrder_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Cross, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Cross, "GridOrders_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, Jalnora.SELDAZO.Common.ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{

		// Returns the grid markup as one string; orders, conditions and maxRows pass straight to
		// BeginGrid, with maxRows given as forceR1.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast assumes Part is a FormDesignerPart; any other part type throws here.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder responseBuilder = new StringBuilder();

			// moreAttributes go on the grid element itself, while htmlProperties is used only for
			// the ItemSelected selection column.
			Dictionary<string, object> moreAttributes = new Dictionary<string, object>(2);
			Dictionary<string, object> htmlProperties = new Dictionary<string, object>(2);

			// Row selection wins over the settings: sorting is turned off and the selection column
			// gets a fixed width of 20 with no auto-resize. Without row selection,
			// DisableGridSorting forces Sortable to false, and otherwise GridSortable decides.
			if (ShouldIncludeRowSelection())
			{
				moreAttributes.Add("Sortable", false);
				htmlProperties.Add("ColAutoResize", false);
				htmlProperties.Add("ColWidth", 20);
			}
			else if (settings.DisableGridSorting)
			{
				moreAttributes.Add("Sortable", false);
			}
			else
			{
				moreAttributes.Add("Sortable", settings.GridSortable);
			}

			if (CustomRender != null)
			{
				// The custom renderer is passed by name only, and only when one is set.
				moreAttributes.Add("SflRender", CustomRender.Name);
			}

			moreAttributes.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop. Otherwise
			// each flag is added only when it is true, so a false value is left out rather than
			// written.
			if (HasMultipleSelectionDragAndDrop())
			{
				moreAttributes.Add("AllowDrag", true);
				moreAttributes.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					moreAttributes.Add("AllowDrag", true);
				}

				if (AllowDrop)
				{
					moreAttributes.Add("AllowDrop", true);
				}
			}

			if (GridType == GridType_Enum.SDTGrid)
			{
				// An SDT grid is bound to its collection member, and a grid with a base table is
				// bound to that table's name.
				moreAttributes.Add("SdtColMember", GetSDTCollection());
			}

			// The base table name is added only when BaseTrn is set, so a base-table grid without
			// a transaction gets no ControlBaseTable attribute.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				moreAttributes.Add("ControlBaseTable", BaseTrn.GetBaseTableName(Part.Model));
			}

			// The container table opens under the same condition that closes it further down,
			// which keeps the table, row and cell tags balanced.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
			{
				responseBuilder.AppendLine(WebForm.BeginTable(GetControlName("TableGridContainer"), settings.GridContainerTableClass));
				responseBuilder.AppendLine(WebForm.BeginRow());
				responseBuilder.AppendLine(WebForm.BeginCell());

				// Check-all takes the first cell and then opens a new cell for the grid. With both
				// features on, the cells are check-all, grid and order-by; with only order-by,
				// they are grid and order-by.
				if (ShouldIncludeCheckAll())
				{
					responseBuilder.AppendLine(WebForm.Variable(GetVariableName("CheckAll"), settings.CheckAllClass));
					responseBuilder.AppendLine(WebForm.EndCell());
					responseBuilder.AppendLine(WebForm.BeginCell());
				}
			}

			// The grid's width comes from the base node's Width. Rows use a uniform back colour,
			// with one current row and no header rows.
			responseBuilder.AppendLine(WebForm.BeginGrid(name: GetControlName("Grid"), width: base.Width.ToString(), conditions: conditions, orders: orders, forceR1: maxRows, backColorStyle: BackColorStyle_Enum.Uniform, currentRows: 1, headerRows: 0, moreAttributes: moreAttributes));

			if (ShouldIncludeRowSelection())
			{
				// The selection variable is written before the other columns, so it becomes the
				// grid's first column.
				responseBuilder.AppendLine(WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, htmlProperties));
			}

			// The column markup comes from the child GridColumnsNode, which produces its own web
			// form.
			responseBuilder.AppendLine(base.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			responseBuilder.AppendLine(WebForm.EndGrid());

			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					responseBuilder.AppendLine(WebForm.EndCell());
					responseBuilder.AppendLine(WebForm.BeginCell());
					// The order-by control is written as raw markup. The escaped ampersand means
					// the GridOrders and SelectedOrderBy attributes hold "&" followed by the
					// variable name.
					responseBuilder.AppendLine(string.Concat(new string[] { "<gxSELDAZOOrderBy ControlName =\"", GetControlName("OrderByUC"), "\" GridOrders=\"&amp;", GetVariableName("GridOrders"), "\" SelectedOrderBy=\"&amp;", GetVariableName("SelectedOrderBy"), "\" />" }));
				}

				responseBuilder.AppendLine(WebForm.EndCell());
				responseBuilder.AppendLine(WebForm.EndRow());
				responseBuilder.AppendLine(WebForm.EndTable());
			}

			return responseBuilder.ToString();
		}
		// Keeps user parameters for the order-by and column-order events raised by the user
		// control; every other method is decided by the base class.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{

			if (method.Name == "OrderByUCClick")
			{
				return true;
			}
			else if (method.Name == "ColumnOrderChanged")
			{
				return true;
			}

			return base.KeepUserParameters(method);
		}

		// Returns null when runtime column selection is off, when a user control handles it, or
		// when the model has no SELDAZOSelectColumn image.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			Image image = null;
			Dictionary<string, object> imageHtmlProperties = new Dictionary<string, object>();

			if (GetAllowRuntimeColumnSelectionValue() == false)
				return null;

			if (UseColumnSelectionUserControl())
				return null;

			image = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
			if (image == null) return null;

			// Setting eventGX to the SelectColumns method name makes a click on the image raise
			// that event.
			imageHtmlProperties["eventGX"] = GetMethodName("SelectColumns");

			// The image is referenced by its GUID and given the SELDAZOActionGridImage class.
			return WebLayoutHelper.Image(GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.Guid.ToString(), imageHtmlProperties);
		}

	}
}

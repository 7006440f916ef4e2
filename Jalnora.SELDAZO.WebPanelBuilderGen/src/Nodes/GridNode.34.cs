/*
 * Generates the web-form markup for a grid node. It emits a grid element whose attributes come
 * from the designer settings and the node's own options, and it can wrap that grid in a one-row
 * table holding a check-all cell and an order-by user control. The column markup comes from the
 * node's GridColumnsNode child. The file also decides which generated event methods keep
 * user-written parameters, and it builds the image control that opens runtime column selection
 * when the model has a matching image.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Properties;
using Artech.Udm.Framework;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;

using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute registers a named method, control or variable whose generated name is the
	// pattern with the node's InternalName substituted; a node named Orders, for example, gets the
	// hidden variable GridOrder_Orders and the event 'ExportToCsv_Orders'.
	[MethodDef("SwitchToGridView", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.InternalAllEvents, "'ToggleContentView_{InternalName}'", asciiNameFunction: true)]
	[ControlDef("SelectColumns", ControlType_Enum.ControlArray, ControlVisibilityType_Enum.InternalEventOnly, "K2BSelectColumns{InternalName}")]
	[MethodDef("ImportFromCsv", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.InternalEventOnly, "'ImportFromCsv_{InternalName}'", asciiNameFunction: true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.ControlArray, ControlVisibilityType_Enum.InternalEventOnly, "ImportFromCsvControl_{InternalName}")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.InternalEventOnly, "'ExportToCsv_{InternalName}'", asciiNameFunction: true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.ControlArray, ControlVisibilityType_Enum.InternalEventOnly, "ExportToCsv_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.ControlArray, ControlVisibilityType_Enum.InternalEventOnly, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.ControlArray, ControlVisibilityType_Enum.InternalEventOnly, "Export_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.ControlArray, ControlVisibilityType_Enum.InternalEventOnly, "ExtendedGridUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.ControlArray, ControlVisibilityType_Enum.InternalEventOnly, "ExtendedGridUC_{InternalName}")]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Hidden, "GridMetadataColumnGroup_{InternalName}", asciiNameFunction: true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Hidden, "SelectedColumnOrder_{InternalName}", asciiNameFunction: true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Hidden, "GridMetadataColumn_{InternalName}", asciiNameFunction: true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Hidden, "GridMetadataActionGroup_{InternalName}", asciiNameFunction: true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Hidden, "GridMetadata_{InternalName}", asciiNameFunction: true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.ControlArray, ControlVisibilityType_Enum.InternalEventOnly, "FreezeColumnTitlesContainer_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", asciiNameFunction: true)]
    [NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", asciiNameFunction: true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Hidden, "ExcelErr_{InternalName}", asciiNameFunction: true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Hidden, "FreezeColumnTitles_{InternalName}", asciiNameFunction: true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", asciiNameFunction: true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Hidden, "ExcelFileName_{InternalName}", asciiNameFunction: true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.InternalMethod, MethodVisibilityType_Enum.InternalEventOnly, "'E_ApplyGridConfiguration({InternalName})'", asciiNameFunction: true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.InternalMethod, MethodVisibilityType_Enum.InternalEventOnly, "'E_ApplyFreezeColumnTitles({InternalName})'", asciiNameFunction: true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.InternalMethod, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", asciiNameFunction: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.InternalEventOnly, "{InternalName}.OnLineActivate", asciiNameFunction: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.InternalMethod, MethodVisibilityType_Enum.InternalEventOnly, "'E_HideShowColumns({InternalName})'", asciiNameFunction: true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.InternalEventOnly, "ExtendedGridUC_{InternalName}.OrderByChanged", asciiNameFunction: true)]
	[MethodDef("ExportEvent", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.InternalEventOnly, "'Export_{InternalName}'", asciiNameFunction: true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.InternalEventOnly, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", asciiNameFunction: true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.InternalEventOnly, "'E_SelectColumns({InternalName})'", asciiNameFunction: true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Methods

		// Builds the markup by appending fragments in a fixed order: the optional wrapper opening,
		// the grid start, the optional selection column, the child columns, the grid end and the
		// optional wrapper closing. The wrapper is opened and closed under the same condition, so
		// the table, row and cell tags stay balanced.
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast requires the node's Part to be a FormDesignerPart; any other part type
			// throws InvalidCastException here.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> additionalAttributes = new Dictionary<string, object>(2);
			Dictionary<string, object> selectionColumnAttributes = new Dictionary<string, object>(2);

			// Sortable follows a fixed precedence: row selection forces false, then
			// DisableGridSorting forces false, and otherwise GridSortable is copied. For example,
			// with row selection on and GridSortable true, the grid is emitted with Sortable
			// false.
			if (this.ShouldIncludeRowSelection())
			{
				additionalAttributes.Add("Sortable", false);
				// These width settings apply only to the ItemSelected column appended after
				// BeginGrid, giving it a fixed width of 20 with no auto-resize.
				selectionColumnAttributes.Add("ColAutoResize", false);
				selectionColumnAttributes.Add("ColWidth", 20);
			}
			else if (settings.DisableGridSorting)
			{
				additionalAttributes.Add("Sortable", false);
			}
			else
			{
				additionalAttributes.Add("Sortable", settings.GridSortable);
			}

			// SflRender is emitted only when a custom render is set, so an unset value leaves the
			// attribute out instead of writing an empty one.
			if (this.CustomRender != null)
				additionalAttributes.Add("SflRender", this.CustomRender.ToString());

			additionalAttributes.Add("AllowSelection", this.AllowSelection);

			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop; otherwise
			// each is added only when its own flag is true. The branches never overlap, so
			// Dictionary.Add never meets a duplicate key.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				additionalAttributes.Add("AllowDrag", true);
				additionalAttributes.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
					additionalAttributes.Add("AllowDrag", true);
				if (this.AllowDrop)
					additionalAttributes.Add("AllowDrop", true);
			}

			// Only SDT grids get SdtColMember, the collection member the grid iterates over.
			if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				additionalAttributes.Add("SdtColMember", GetSDTCollection());

			// ControlBaseTable needs both a base transaction and a grid of type WithBaseTable; in
			// any other case the attribute is omitted.
			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				additionalAttributes.Add("ControlBaseTable", BaseTrn.GetBaseTable(this.Part.Model));

			// The opening writes container, row and first cell. When check-all is included, it
			// fills that first cell and a new cell is opened for the grid, so the layout is
			// check-all, grid, order-by from left to right.
			if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TableGridContainer(GetControlName("TableGridContainer"), settings.UsesBootstrap));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				if (this.ShouldIncludeCheckAll())
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.CheckAllControl(GetVariableName("CheckAll"), settings.CheckAllInTitle));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				}
			}

			// Level, conditions, orders and maxRows are passed through unchanged; odd-row back
			// color styling is fixed for every grid this node generates.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(GetControlName("Grid"), this.Level.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Odd, 1, 0, additionalAttributes));

			// The selection variable is emitted before the child columns, so it always renders as
			// the first column.
			if (this.ShouldIncludeRowSelection())
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, selectionColumnAttributes));

			// The child's markup is appended as is; a missing GridColumnsNode child would fail
			// here.
			sb.Append(base.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			// The closing mirrors the opening. With only check-all, it closes the grid cell, the
			// row and the table. With the order-by control, the grid cell is closed and a new cell
			// is opened for the control before the same three closings.
			if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
					// Variable references are written as &amp; plus the variable name because a
					// bare ampersand is not valid inside this XML-style attribute value.
					sb.Append($"<gxK2BOrderBy ControlName =\"{GetControlName("OrderByUC")}\" GridOrders=\"&amp;{GetVariableName("GridOrders")}\" SelectedOrderBy=\"&amp;{GetVariableName("SelectedOrderBy")}\" />");
				}
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			return sb.ToString();
		}

		// The two user-control event handlers keep the parameters the user wrote; every other
		// method defers to the base class rule.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// The match is an ordinal, case-sensitive comparison against the names declared in the
			// class attributes.
			if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
				return true;

			return base.KeepUserParameters(method);
		}

		// Returns the markup for the column-selection trigger, or null when there is nothing to
		// render.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Runtime column selection must be enabled before the model is queried for the image.
			if (this.GetAllowRuntimeColumnSelectionValue())
			{
				// The image is looked up by name in the knowledge-base model; when it is absent,
				// no trigger is produced.
				Jalnora.Genexus.Common.Objects.Image imageObj = (Jalnora.Genexus.Common.Objects.Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("K2BSelectColumn"));
				if (imageObj != null)
				{
					var additionalAttributes = new Dictionary<string, object>();
					// Setting eventGX to the generated SelectColumns method name makes a click on
					// the image raise that event for this grid.
					additionalAttributes["eventGX"] = GetMethodName("SelectColumns");
					// The image's transparent color is passed in its string form.
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlName("SelectColumns"), "K2BActionGridImage", imageObj.TransparentColor.ToString(), additionalAttributes);
				}
			}

			// Null covers both cases: selection disabled or image not found.
			return null;
		}

		#endregion
	}

}

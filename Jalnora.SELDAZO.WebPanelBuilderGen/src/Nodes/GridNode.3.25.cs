/*
 * Generates the "grid" section of a web panel's form as markup, along with the variables, controls
 * and events that the class attributes declare for each grid node. GridWebForm first fills a
 * property dictionary from the designer settings and the node's flags. When multiple selection or
 * the order-by control is on, it wraps the grid in a one-row table. It then writes the grid
 * opening tag, an optional row-selection variable column, the markup of the child columns node and
 * the closing tag. KeepUserParameters keeps user parameters for the order-by change handler.
 * GetRuntimeColumnSelectionAbstractWebForm emits a clickable image that raises the SelectColumns
 * event when runtime column selection is on but its user control is not generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.DataTypes;
using Artech.Architecture.Common.Services;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Data;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Grids;
using Artech.Genexus.Common.Objects.WebPanel;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Properties.SDT;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Interop;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declared name template embeds {InternalName}, so the generated variable, control and
	// event names vary with the node's internal name; event templates are either quoted user
	// events or a control or grid name followed by an event member.
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ExportControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Public, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Public, "GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("GridTotalsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebUserControlProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		/// <summary>
		/// "grid" section of the web panel
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast throws if Part is not a FormDesignerPart, so this node expects to live in a
			// form designer part.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder FormSource = new StringBuilder();
			Dictionary<string, object> properties = null;
			Dictionary<string, object> gridVariableProperties = null;

			// The capacity of 2 is only an initial size; properties can end up holding up to seven
			// keys (Sortable, SflRender, AllowSelection, AllowDrag, AllowDrop, SdtColMember,
			// ControlBaseTable).
			properties = new Dictionary<string, object>(2);
			gridVariableProperties = new Dictionary<string, object>(2);

			// Row selection takes precedence: it forces sorting off and prepares a fixed 20-wide,
			// non-auto-resizing column for the selection variable written below; otherwise
			// DisableGridSorting overrides GridSortable.
			if (ShouldIncludeRowSelection())
			{
				properties.Add("Sortable", false);
				gridVariableProperties.Add("ColAutoResize", false);
				gridVariableProperties.Add("ColWidth", 20);
			}
			else if (settings.DisableGridSorting)
				properties.Add("Sortable", false);
			else
				properties.Add("Sortable", settings.GridSortable);

			// SflRender is added only when a custom render is set, so the key is absent rather
			// than null otherwise.
			if (CustomRender != null)
				properties.Add("SflRender", WebLayoutHelper.SflCustomRender(CustomRender));

			properties.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop turns both AllowDrag and AllowDrop on regardless of
			// the node's own flags; in the other branch each key is added only when its flag is
			// true, and the branches never add the same key twice, so Add cannot throw on a
			// duplicate.
			if (HasMultipleSelectionDragAndDrop())
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					properties.Add("AllowDrag", true);

				if (AllowDrop)
					properties.Add("AllowDrop", true);
			}

			// SdtColMember applies only to SDT grids; ControlBaseTable needs both a base
			// transaction and the WithBaseTable grid type.
			if (GridType == GridType_Enum.SDTGrid)
				properties.Add("SdtColMember", GetSDTCollection());

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				properties.Add("ControlBaseTable", BaseTrn.Name);

			// The wrapper table is opened under the same condition used to close it below, so the
			// tags stay balanced; if only the order-by control is needed, the grid lands in the
			// first cell.
			if (IsMultipleSelection || ShouldGenerateOrderByUserControl())
			{
				FormSource.Append(WebLayoutHelper.BeginTable((string)this["TableGridContainer"], settings.GridContainerClass));
				FormSource.Append(WebLayoutHelper.BeginRow());
				FormSource.Append(WebLayoutHelper.BeginCell());

				if (IsMultipleSelection)
				{
					// The check-all checkbox gets its own first cell, and a new cell is opened for
					// the grid, giving checkbox | grid.
					FormSource.Append(WebLayoutHelper.SflCheckAllCheckBox((string)GetVariable("CheckAll"), settings.AllowMediaGrid));
					FormSource.Append(WebLayoutHelper.EndCell());
					FormSource.Append(WebLayoutHelper.BeginCell());
				}
			}

			// The grid name comes from the node's "Grid" control and its ID from GridID, while the
			// caller supplies conditions, orders and the row limit.
			FormSource.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid((string)this["Grid"], GridID.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, properties));

			// The selection variable is written before the child columns, so it becomes the grid's
			// first column; gridVariableProperties holds the width settings here because it was
			// filled under this same condition.
			if (ShouldIncludeRowSelection())
				FormSource.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable((string)GetVariable("ItemSelected"), "", "", true, null, gridVariableProperties));

			// Column markup is delegated to the GridColumnsNode child, whose output sits between
			// the grid's opening and closing tags.
			FormSource.Append(base.GetChildByType<GridColumnsNode>().GenerateWebForm(webFormPart));

			FormSource.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (IsMultipleSelection || ShouldGenerateOrderByUserControl())
			{
				// The order-by control takes a cell after the grid, so with both features on the
				// row reads checkbox | grid | order-by.
				if (ShouldGenerateOrderByUserControl())
				{
					FormSource.Append(WebLayoutHelper.EndCell());
					FormSource.Append(WebLayoutHelper.BeginCell());
					// The attribute values are written as "&amp;" followed by the variable name,
					// so the markup refers to the GridOrders and SelectedOrderBy variables rather
					// than to literal text.
					FormSource.Append(String.Concat("<gxSELDAZOOrderBy ControlName =\"", (string)this["OrderByUC"], "\" GridOrders=\"&amp;", (string)GetVariable("GridOrders"), "\" SelectedOrderBy=\"&amp;", (string)GetVariable("SelectedOrderBy"), "\" />"));
				}

				// Closes whichever cell was opened last (grid or order-by), then the row and the
				// table.
				FormSource.Append(WebLayoutHelper.EndCell());
				FormSource.Append(WebLayoutHelper.EndRow());
				FormSource.Append(WebLayoutHelper.EndTable());
			}

			return FormSource.ToString();
		}

		/// <summary>
		/// Indicates wether to keep and generate the user parameters of the specified method.
		/// </summary>
		/// <param name="method">Method definition attribute.</param>
		/// <returns><c>true</c> if the user parameters should be kept; <c>false</c> in other case.</returns>
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// Only the order-by change handler is forced to keep its user parameters; every other
			// method defers to the base rule.
			if (method.Name == "OrderByUCClick")
				return true;

			return base.KeepUserParameters(method);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// The image is produced only when runtime column selection is allowed and the
			// SelectColumns user control is not generated; in every other case the method returns
			// null.
			if (GetAllowRuntimeColumnSelectionValue() && !ShouldGenerateSelectColumnsUserControl())
			{
				// The image is looked up by its qualified name in the web form part, and if it is
				// not found the method falls through and returns null.
				Image selectColumnsImage = (Image)webFormPart.GetObject(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));

				if (selectColumnsImage != null)
				{
					Dictionary<string, object> properties = new Dictionary<string, object>();

					// eventGX binds a click on the image to the node's SelectColumns event name.
					properties["eventGX"] = GetEventName("SelectColumns");

					return WebLayoutHelper.Image((string)this["SelectColumns"], "SELDAZOActionGridImage", selectColumnsImage.ID.ToString(), properties);
				}
			}

			return null;
		}
	}
}

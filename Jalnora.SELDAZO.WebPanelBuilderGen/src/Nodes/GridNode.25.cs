/*
 * Builds the web form markup for a grid node and decides which generated events keep user
 * parameters and whether a column-selection image is emitted. GridWebForm gathers grid-level and
 * column-level options into dictionaries, emits the grid through WebForm helpers, and can wrap it
 * in a one-row table holding a check-all variable and an order-by control. Column markup comes
 * from the child GridColumnsNode. Control and variable names are read through
 * GetMemberPropertyValue, and the class attributes pair those names with templates containing
 * {InternalName}.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the controls, variables, events and subroutines this node generates;
	// every name template embeds {InternalName}, so two grids on one panel get distinct member
	// names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("ExportControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "Export_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Always, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Always, "GridOrder_{InternalName}", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "ImportFromCsvControl_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Always, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Always, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Always, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Always, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Always, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Always, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Always, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Always, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Always, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditional, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Optional, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "ExtendedGridUC_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Private Methods

		// Returns the grid markup as one string; orders, conditions and maxRows are passed
		// unchanged to WebForm.BeginGrid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Settings come from the root designer part; the cast throws if Root is not a
			// FormDesignerPart.
			var settings = ((FormDesignerPart)Root).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder desc = new StringBuilder();
			// The capacity of 2 is only a starting size; the dictionaries grow as options are
			// added.
			Dictionary<string, object> gridOptions = new Dictionary<string, object>(2);
			Dictionary<string, object> columnsOptions = new Dictionary<string, object>(2);
			//Row selection mode

			if (ShouldIncludeRowSelection())
			{
				// Row selection turns off sorting and gives the selection column a fixed width of
				// 20 with no auto-resize; columnsOptions is used only for that column below.
				gridOptions.Add("Sortable", false);
				columnsOptions.Add("ColAutoResize", false);
				columnsOptions.Add("ColWidth", 20);
			}
			else if (settings.DisableGridSorting)
			{
				// The designer-wide DisableGridSorting setting wins over the node's own sortable
				// value, but only when row selection is not active.
				gridOptions.Add("Sortable", false);
			}
			else
			{
				//Sortable
				gridOptions.Add("Sortable", GetAllowedSortableValue(settings));
			}

			if (CustomRender != null)
			{
				// A custom render subroutine replaces the default row rendering; it is formatted
				// into a subroutine reference first.
				gridOptions.Add("SflRender", FormatSubroutine(CustomRender));
			}

			gridOptions.Add("AllowSelection", AllowSelection);

			//Column Drag and Drop
			if (HasMultipleSelectionDragAndDrop())
			{
				// Multiple-selection drag and drop forces both flags on, ignoring the node's own
				// AllowDrag and AllowDrop values.
				gridOptions.Add("AllowDrag", true);
				gridOptions.Add("AllowDrop", true);
			}
			else
			{
				// Each flag is added only when true, so a missing key leaves the generator's
				// default in place.
				if (AllowDrag)
				{
					gridOptions.Add("AllowDrag", true);
				}

				if (AllowDrop)
				{
					gridOptions.Add("AllowDrop", true);
				}
			}

			if (GridType == GridType_Enum.SDTGrid)
			{
				// SDT grids are bound to the collection member they iterate over.
				gridOptions.Add("SdtColMember", GetSDTCollection());
			}

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				// The base-table variable is added only when a base transaction is known and the
				// grid is of the base-table type; either missing skips it.
				gridOptions.Add("ControlBaseTable", ((FormDesignerPart)Root).GetBaseTableVar(BaseTrn));
			}

			// The wrapper table is opened here and closed after EndGrid under the same condition;
			// if the two checks differ, the markup ends up with unbalanced tags.
			if (ShouldGenerateVariableCheckAll() || ShouldGenerateOrderByUserControl())
			{
				desc.Append(WebForm.BeginTable((string)GetMemberPropertyValue("TableGridContainer"), settings.GridContainerCssClass));
				desc.Append(WebForm.BeginRow());
				desc.Append(WebForm.BeginCell());

				// The check-all variable takes the first cell, then a new cell is opened so the
				// grid sits beside it.
				if (ShouldGenerateVariableCheckAll())
				{
					//Checkboxes in header
					desc.Append(GridVariable(this.GetMemberPropertyValue("CheckAll"), settings.GeneratePrefixedName()));
					desc.Append(WebForm.EndCell());
					desc.Append(WebForm.BeginCell());
				}
			}

			// The grid uses the odd-lights alternating background style; its ID comes from
			// GetGridID.
			desc.Append(WebForm.BeginGrid((string)this.GetMemberPropertyValue("Grid"), GetGridID().ToString(), conditions, orders, maxRows, BackColorStyle_Enum.oddlights, 1, 0, gridOptions));

			if (ShouldIncludeRowSelection())
			{
				// The selection variable is appended before the other columns, so it becomes the
				// first column of the grid.
				desc.Append(WebForm.GridVariable((string)this.GetMemberPropertyValue("ItemSelected"), String.Empty, String.Empty, true, null, columnsOptions));
			}

			// The child columns node writes the column definitions between BeginGrid and EndGrid.
			desc.Append(GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			desc.Append(WebForm.EndGrid());

			if (ShouldGenerateVariableCheckAll() || ShouldGenerateOrderByUserControl())
			{
				// The order-by control gets its own cell to the right of the grid's cell.
				if (ShouldGenerateOrderByUserControl())
				{
					desc.Append(WebForm.EndCell());
					desc.Append(WebForm.BeginCell());
					// The variable names are prefixed with "&amp;", the escaped form of "&" inside
					// an attribute, so the control binds to variables rather than literal text.
					desc.Append("<gxSELDAZOOrderBy ControlName =\"" + GetMemberPropertyValue("OrderByUC") + "\" GridOrders=\"&amp;" + GetMemberPropertyValue("GridOrders") + "\" SelectedOrderBy=\"&amp;" + GetMemberPropertyValue("SelectedOrderBy") + "\" />");
				}

				// Closes whichever cell is still open, then the row and the table opened above.
				desc.Append(WebForm.EndCell());
				desc.Append(WebForm.EndRow());
				desc.Append(WebForm.EndTable());
			}

			return desc.ToString();
		}

		#endregion Private Methods

		#region Public Methods

		// The OrderByUCClick and ColumnOrderChanged events keep the parameters the user wrote;
		// every other method defers to the base rule.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
			{
				return true;
			}
			return base.KeepUserParameters(method);
		}

		// Returns image markup that opens the column selector, or null when nothing should be
		// drawn.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// The selector is offered only when runtime column selection is allowed and no custom
			// SFL render is set.
			if (GetAllowRuntimeColumnSelectionValue() && !IsSFLRenderSet())
			{
				// The image is looked up by name in the model; if the object is absent, the method
				// falls through to null.
				Image imageSelectColumn = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (imageSelectColumn != null)
				{
					var extraParams = new Dictionary<string, object>();
					// The same member value names the image control and is set as eventGX, which
					// links a click on the image to that name.
					extraParams["eventGX"] = GetMemberPropertyValue("SelectColumns");

					return WebLayoutHelper.Image(
									(string)GetMemberPropertyValue("SelectColumns"),
									"SELDAZOActionGridImage",
									imageSelectColumn.Guid.ToString(),
									extraParams
							);
				}
			}
			// Null tells the caller there is no column-selection markup to insert.
			return null;
		}
		#endregion
	}
}

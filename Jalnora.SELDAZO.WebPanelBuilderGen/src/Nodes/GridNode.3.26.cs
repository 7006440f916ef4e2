/*
 * Builds the layout markup for a grid node and declares, through class attributes, the variables,
 * controls and event handlers it relies on, each named from a template containing {InternalName}.
 * GridWebForm collects grid properties from the designer settings and the node's selection, drag,
 * SDT and base-table options, then emits the grid with an optional row-selection column and the
 * columns produced by the child GridColumnsNode. When check-all or the order-by control is
 * enabled, the grid is wrapped in a one-row container table whose extra cells hold those controls.
 * KeepUserParameters keeps user parameters for the order-by handler, and
 * GetRuntimeColumnSelectionAbstractWebForm emits an image bound to the SelectColumns event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Interop;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Runtime;
using LanviRa.Resources;
using Jalnora.SELDAZO.BaseLayer;
using Artech.Genexus.Common.Attributes;
using LanviRa.Resources.SubTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declaration pairs a logical name used in this class, such as "GridOrders" or
	// "OrderByUC", with a generated-name template; GetVariableName and GetControlName are called
	// below with these logical names.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.BeginDefinitions, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.BeginDefinitions, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.BeginDefinitions, "GridTotals_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.BeginDefinitions, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.BeginDefinitions, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.BeginDefinitions, "GridOrders_{InternalName}", true)]

	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Layout, "OverflowMenuUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Layout, "GridFiltersUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Layout, "Export_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Layout, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Layout, "ColumnFilterSections_{InternalName}")]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.BeginDefinitions, "GridColumn_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.BeginDefinitions, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.BeginDefinitions, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Layout, "GridTotalsUC_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Layout, "K2BSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Layout, "OrderByUC_{InternalName}")]
	
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Parameters, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Layout, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Parameters, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Parameters, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Parameters, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Parameters, "{InternalName}.OnLineActivate", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.BeginDefinitions, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Parameters, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Parameters, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Source, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{

		// The orders, conditions and maxRows arguments go straight to BeginGrid; the result is the
		// full markup string, including any container table around the grid.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast requires Part to be a FormDesignerPart, since the sorting flags and CSS
			// classes used below come from its settings.
			WebPanelDesignerSettings webpanelDesignerSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder result = new StringBuilder();
			// The capacity of 2 is only an initial size; the grid dictionary can hold up to seven
			// entries when most options are on.
			Dictionary<string, object> gridAttributesProperties = new Dictionary<string, object>(2);
			Dictionary<string, object> columnControlProperties = new Dictionary<string, object>(2);
			// Row selection takes precedence over both sorting settings: the grid becomes
			// unsortable and the selection column gets a fixed width of 20 with auto-resize off.
			if (ShouldIncludeRowSelection())
			{
				gridAttributesProperties.Add("Sortable", false);
				columnControlProperties.Add("ColAutoResize", false);
				columnControlProperties.Add("ColWidth", 20);
			}
			else if (webpanelDesignerSettings.DisableGridSorting)
			{
				gridAttributesProperties.Add("Sortable", false);
			}
			else
			{
				gridAttributesProperties.Add("Sortable", webpanelDesignerSettings.GridSortable);
			}
			if (CustomRender != null)
			{
				gridAttributesProperties.Add("SflRender", CustomRender.Name);
			}
			// AllowSelection is always written, whether true or false, while the drag and drop
			// keys below are added only when true.
			gridAttributesProperties.Add("AllowSelection", AllowSelection);
			// Multiple-selection drag-and-drop turns on both drag and drop; otherwise each follows
			// its own flag, and the if/else ensures no key is added twice, which Dictionary.Add
			// would reject.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridAttributesProperties.Add("AllowDrag", true);
				gridAttributesProperties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					gridAttributesProperties.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					gridAttributesProperties.Add("AllowDrop", true);
				}
			}
			// Only SDT grids get SdtColMember, and only base-table grids with a BaseTrn get
			// ControlBaseTable, so at most one of the two is added.
			if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				gridAttributesProperties.Add("SdtColMember", GetSDTCollection());
			}
			if (BaseTrn != null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				gridAttributesProperties.Add("ControlBaseTable", BaseTrn.GetBaseTable(this.Part.Model));
			}
			// The container table opens here and must close under the same condition below, or the
			// markup is unbalanced; with check-all and order-by both on, the row holds three
			// cells: check-all, grid and order-by.
			if (HasMultipleSelectionCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlName("TableGridContainer"), webpanelDesignerSettings.GridContainerTableClass));
				result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginRow());
				result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				// The check-all cell is closed right away and a new cell opened, so the grid
				// always lands in its own cell after the checkbox.
				if (HasMultipleSelectionCheckAll())
				{
					result.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.CheckAll(this.GetVariableName("CheckAll"), webpanelDesignerSettings.CheckAllControlClass));
					result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				}
			}
			result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlName("Grid"), this.GetControlId().ToString(), conditions, orders, maxRows, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, 1, 0, gridAttributesProperties));
			// The ItemSelected variable is emitted before the regular columns, making it the
			// grid's first column, and it is the only user of columnControlProperties.
			if (ShouldIncludeRowSelection())
			{
				result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, columnControlProperties));
			}
			// Column markup is delegated to the child GridColumnsNode, which receives the same web
			// form part.
			result.AppendLine(base.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());
			// When only check-all is on, this branch just closes the grid cell, row and table;
			// with order-by on, a further cell holding the order-by control is opened first.
			if (HasMultipleSelectionCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
					// The "&amp;" is the escaped ampersand that marks the following name as a
					// variable reference inside the attribute value.
					result.AppendLine(string.Concat(
						"<gxK2BOrderBy ControlName =\"", this.GetControlName("OrderByUC"), "\" GridOrders=\"&amp;", GetVariableName("GridOrders"),
						"\" SelectedOrderBy=\"&amp;", GetVariableName("SelectedOrderBy"), "\" />"));
				}
				result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
				result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndRow());
				result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			return result.ToString();
		}
		
		// string.Equals on two strings is ordinal and case-sensitive, so only the exact name
		// "OrderByUC" + "Click" keeps parameters here; every other method defers to the base rule.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (string.Equals(method.Name, "OrderByUCClick"))
			{
				return true;
			}
			else
			{
				return base.KeepUserParameters(method);
			}
		}

		// Produces markup only when runtime column selection is allowed, the grid is outside a
		// transaction context and the model holds an image named "K2BSelectColumn".
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetAllowRuntimeColumnSelectionValue() && !this.IsTransactionContext())
			{
				var image = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));
				if (image != null)
				{
					var eventParameters = new Dictionary<string, object>();
					// The image's event is the complete name of the SelectColumns method declared
					// on this class, linking the click to that handler.
					eventParameters["eventGX"] = this.GetCompleteName("SelectColumns");

					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlName("SelectColumns"), "K2BActionGridImage", image.QualifiedName.ToString(), eventParameters);
				}
			}
			// Null signals that no column-selection control is emitted, for a disabled setting, a
			// transaction context or a missing image alike.
			return null;
		}
	}
}

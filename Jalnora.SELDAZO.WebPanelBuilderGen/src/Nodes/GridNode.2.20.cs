/*
 * Builds the web-form markup for a grid node and supplies two panel-level hooks for it.
 * GridWebForm gathers grid and variable properties from the designer settings and the node's own
 * flags. It can wrap the grid in a container table that holds a check-all box and an order-by user
 * control. It then writes the grid's opening tag, an optional row-selection column, the markup of
 * the child GridColumnsNode, and the closing tags. KeepUserParameters keeps user parameters for
 * two user-control events, and GetRuntimeColumnSelectionAbstractWebForm draws a clickable image
 * that fires the SelectColumns event.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.SpecialDomains;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interfaces;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common.Nodes.Interfaces;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each variable, control and method below gets a generated name built from a template in which
	// {InternalName} is replaced by the node's name, so two grids on one panel get distinct names
	// such as GridOrders_Grid1 and GridOrders_Grid2.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), CaptionProperties="InternalName", ManagesChildrenSet=true, InternalNameVisible=true, InternalNameDescription="Name")]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "Export_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}")]
	[MethodDef("SwitchToGridView", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Overrides of BaseGridNode

		// The result is built by appending markup in document order. The orders, conditions and
		// maxRows values are passed unchanged to the grid's opening tag.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast requires Part to be a FormDesignerPart; any other part type throws
			// InvalidCastException here.
			WebPanelDesignerSettings settingsProps = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder txt = new StringBuilder();

			// htmlProperties decorate the grid tag itself, while htmlVariableProperties are used
			// only for the ItemSelected row-selection column.
			Dictionary<string, object> htmlProperties = new Dictionary<string, object>(2);
			Dictionary<string, object> htmlVariableProperties = new Dictionary<string, object>(2);

			// The branches set precedence: row selection forces the grid to be unsortable, then
			// GridDisableSort does the same, and only otherwise does GridSortable decide. Row
			// selection also fixes the checkbox column at width 20 with no auto-resize.
			if (this.ShouldIncludeRowSelection())
			{
				htmlProperties.Add("Sortable", false);
				htmlVariableProperties.Add("ColAutoResize", false);
				htmlVariableProperties.Add("ColWidth", 20);
			}
			else if (settingsProps.GridDisableSort)
			{
				htmlProperties.Add("Sortable", false);
			}
			else
			{
				htmlProperties.Add("Sortable", settingsProps.GridSortable);
			}

			// SflRender is written only when a custom renderer is set; without one, the grid keeps
			// its default rendering.
			if (this.CustomRender != null)
			{
				htmlProperties.Add("SflRender", this.CustomRender.Name);
			}

			htmlProperties.Add("AllowSelection", this.AllowSelection);

			// Multiple-selection drag and drop turns on both drag and drop. The else branch keeps
			// each key from being added twice, since Dictionary.Add throws on a duplicate key.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				htmlProperties.Add("AllowDrag", true);
				htmlProperties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					htmlProperties.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					htmlProperties.Add("AllowDrop", true);
				}
			}

			// An SDT grid is bound to its collection member. A base-table grid is bound to the
			// transaction found by its GUID, and only when BaseTrn is set.
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				htmlProperties.Add("SdtColMember", this.GetSDTCollection());
			}
			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				htmlProperties.Add("ControlBaseTable", KB.GetKBObjectByGuid(this.BaseTrn, this.Part.Model));
			}

			// This flag is computed once and reused, so that the opening and closing tags of the
			// container always match. For example, with both multiple selection and the order-by
			// control, the row holds three cells: check-all, grid and order-by.
			bool includeContainer = this.HasMultipleSelection() || this.ShouldGenerateOrderByUserControl();

			if (includeContainer)
			{
				txt.AppendLine(LayoutHelper.OpenTableTag(this.GetControlName("TableGridContainer"), settingsProps.GridContainerTableClass));
				txt.AppendLine(LayoutHelper.OpenRowTag());
				txt.AppendLine(LayoutHelper.OpenCellTag());
				// The check-all box gets its own cell, which is closed before a new cell is opened
				// for the grid.
				if (this.HasMultipleSelection())
				{
					// Add the check all control
					txt.AppendLine(LayoutHelper.CheckBoxVariable(this.GetVariableName("CheckAll"), settingsProps.CheckBoxTheme));
					txt.AppendLine(LayoutHelper.CloseCellTag());
					txt.AppendLine(LayoutHelper.OpenCellTag());
				}
			}

			// The grid tag is always written, with uniform back color and the property set built
			// above.
			txt.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlName("Grid"), this.InternalName.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, htmlProperties));

			// The ItemSelected variable is appended before the columns, so it comes ahead of them
			// in the grid markup.
			if (this.ShouldIncludeRowSelection())
			{
				txt.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, htmlVariableProperties));
			}

			// The columns need to be included inside the grid
			txt.AppendLine(this.GetChildByType<GridColumnsNode>().GenerateWebForm(webFormPart));

			// End grid tag
			txt.AppendLine(LayoutHelper.CloseGridTag());

			// The closing tags mirror the opening ones. The order-by control takes a further cell
			// after the grid's cell.
			if (includeContainer)
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					txt.AppendLine(LayoutHelper.CloseCellTag());
					txt.AppendLine(LayoutHelper.OpenCellTag());
					// The tag is written as a literal string. Its GridOrders and SelectedOrderBy
					// attributes refer to the node's generated variable names, each prefixed with
					// an escaped ampersand.
					txt.AppendLine(@"<gxSELDAZOOrderBy ControlName =""" + this.GetControlName("OrderByUC") + @""" GridOrders=""&amp;" + this.GetVariableName("GridOrders") + @""" SelectedOrderBy=""&amp;" + this.GetVariableName("SelectedOrderBy") + @""" />");
				}
				txt.AppendLine(LayoutHelper.CloseCellTag());
				txt.AppendLine(LayoutHelper.CloseRowTag());
				txt.AppendLine(LayoutHelper.CloseTableTag());
			}

			return txt.ToString();
		}
		#endregion

		#region Overrides of BasePanelNode

		// The order-by and column-order events from the extended grid control keep the user's
		// parameters. Every other method falls back to the base rule.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.Id == "OrderByUCClick" || method.Id == "ColumnOrderChanged")
				return true;

			return base.KeepUserParameters(method);
		}

		// Returns null, and so draws no selector, when runtime column selection is off or the node
		// is a canvas. Otherwise it returns an image control that raises the SelectColumns event.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (!this.GetAllowRuntimeColumnSelectionValue() || this.IsCanvas)
				return null;

			// The icon is looked up by name in the model's image objects. If no image has that
			// name, no selector is drawn.
			Image fcIcon = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new Jalnora.Architecture.Common.Objects.QualifiedName("SELDAZOSelectColumn"));
			if (fcIcon == null)
				return null;

			var imageProps = new Dictionary<string, object>();
			// The eventGX value is the qualified name of the SelectColumns method, so a click on
			// the image runs that event.
			imageProps["eventGX"] = this.GetQualifiedName("SelectColumns");

			return WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", fcIcon.ImageFileName.ToString(), imageProps);
		}
		#endregion
	}
}

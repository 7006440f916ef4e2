/*
 * Generates the web form markup for a grid node and declares, through attributes, the variables,
 * controls, events and subroutines the node contributes to the generated panel. GridWebForm
 * gathers grid-level properties into a dictionary that goes to the grid opening tag. It writes the
 * grid, an optional row-selection column and the column markup from the GridColumnsNode child.
 * When check-all or the order-by user control is needed, it wraps the grid in a one-row container
 * table. The other overrides keep user parameters for the two ExtendedGridUC events and emit an
 * optional image that triggers runtime column selection.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;

using Jalnora.Genexus.Common.Parts.UI;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Strategies.SDT;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa;
using LanviRa.Resources;

using LanviRa.Utils;
using LanviRa.Utils.UI;

using SELDAZO.Packages.Editors;

using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Extensions;
using Jalnora.Architecture.UI.Framework.Options;

using Jalnora.SELDAZO.Common.Objects;
using Jalnora.Genexus.Common.Strategies;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template embeds {InternalName}, so each grid node gets its own names. OrderByUC
	// and ExtendedGridUC share the template ExtendedGridUC_{InternalName}, and the OrderByUCClick
	// and ColumnOrderChanged events bind to that same control.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Public, "Export_{InternalName}")]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", 
		CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}")]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}")]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}")]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}")]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}")]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}")]
	
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged")]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'")]
	[ControlDef("SelectColumns", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'")]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'")]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyParm, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate")]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'")]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'")]
	
	[ControlDef("ExtendedGridUC", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		// The markup order is fixed: container opening, grid opening, selection variable, columns,
		// grid end, order-by cell, container closing. It needs a GridColumnsNode child, whose
		// GetWebForm supplies the column markup.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();
			WebPanelDesignerSettings settings = DesignPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();
			// parm collects the properties passed to WebForm.BeginGrid. parmsField holds only the
			// layout properties of the row-selection variable column.
			Dictionary<string, object> parm = new Dictionary<string, object>(2);
			Dictionary<string, object> parmsField = new Dictionary<string, object>(2);

			// Row selection comes first, then the order-by user control, then the designer
			// setting. For example, with row selection on and AllowColumnsSorting true, Sortable
			// is still false.
			if (ShouldIncludeRowSelection())
			{
				parm.Add("Sortable", false);
				// The selection column gets a fixed width of 20 and does not auto-resize.
				parmsField.Add("ColAutoResize", false);
				parmsField.Add("ColWidth", 20);
			}
			else if (settings.UseOrderByUserControl)
			{
				parm.Add("Sortable", false);
			}
			else
			{
				parm.Add("Sortable", settings.AllowColumnsSorting);
			}

			// SflRender is added only when a custom render is set, and it uses the render's fully
			// qualified name.
			if (CustomRender != null)
				parm.Add("SflRender", CustomRender.FullyQualifiedName);

			parm.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop forces both flags on. Otherwise each flag is added
			// only when it is true, so a false flag leaves its key out rather than storing false.
			if (HasMultipleSelectionDragAndDrop())
			{
				parm.Add("AllowDrag", true);
				parm.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					parm.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					parm.Add("AllowDrop", true);
				}
			}

			#region Columnas SDT

			if (GridType == GridType_Enum.SDTGrid)
			{
				// Only SDT grids carry the SdtColMember property, filled from GetSDTCollection.
				parm.Add("SdtColMember", GetSDTCollection());
			}
			#endregion

			#region WithBaseTable

			// Both conditions are needed: a base transaction must be set and the grid type must be
			// WithBaseTable. The transaction is formatted through TranslateUtils.FormatApostrophe
			// with the design part's model.
			if (this.BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				parm.Add("ControlBaseTable", TranslateUtils.FormatApostrophe(this.BaseTrn, DesignPart.Model));
			}
			#endregion

			// This is computed once, so the table opened here and the table closed after the grid
			// always match. With check-all and the order-by control both on, the row has three
			// cells: CheckAll, grid, order-by.
			bool inContainerTable = ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl();
			if (inContainerTable)
			{
				sb.AppendLine(WebLayoutHelper.BeginTable(GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				sb.AppendLine(WebLayoutHelper.BeginRow());
				sb.AppendLine(WebLayoutHelper.BeginCell());
				if (ShouldIncludeCheckAll())
				{
					// The check-all variable takes the first cell, and a new cell is opened so the
					// grid sits in a cell of its own.
					sb.AppendLine(WebLayoutHelper.Variable(GetVariableName("CheckAll"), settings.CheckAll));
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());
				}
			}

			// MinimumRows is passed as a string, while conditions, orders and maxRows come
			// straight from the caller. The parm dictionary adds the properties chosen above.
			sb.AppendLine(WebForm.BeginGrid(GetControlName("Grid"), this.MinimumRows.ToString(), conditions, orders, maxRows, 
										HTMLSFL.BackColorStyle_Enum.Uniform, 1, 0, parm));

			if (ShouldIncludeRowSelection())
			{
				// The selection variable is written before the column markup, so it appears as the
				// leftmost grid column. parmsField supplies its width settings.
				sb.AppendLine(WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, parmsField));
			}

			sb.AppendLine(columnsNode.GetWebForm(webFormPart));
			
			// The grid is opened through WebForm.BeginGrid but closed through
			// WebLayoutHelper.EndGrid.
			sb.AppendLine(WebLayoutHelper.EndGrid());

			if (inContainerTable)
			{
				#region UserControl para ordenar toda la grilla

				// The order-by control gets its own cell after the grid. It binds to the
				// GridOrders and SelectedOrderBy variables. "&amp;" is the escaped '&' that marks
				// a variable reference inside the markup.
				if (ShouldGenerateOrderByUserControl())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());
					sb.AppendLine("<gxSELDAZOOrderBy ControlName =\"" + GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + GetVariableName("SelectedOrderBy") + "\" />");
				}
				#endregion

				// This closes whichever cell is still open, either the grid cell or the order-by
				// cell, and then the row and the table.
				sb.AppendLine(WebLayoutHelper.EndCell());
				sb.AppendLine(WebLayoutHelper.EndRow());
				sb.AppendLine(WebLayoutHelper.EndTable());
			}
			
			return sb.ToString();
		}
		
		// The two ExtendedGridUC events keep their user parameters. Every other method falls back
		// to the base class decision.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
				return true;

			return base.KeepUserParameters(method);
		}
		// Returns an image that raises the SelectColumns event, used only when runtime column
		// selection is on and the column-selection user control is not generated. It returns null
		// when the SELDAZOSelectColumn image is missing from the model, or when the conditions
		// are not met.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetAllowRuntimeColumnSelectionValue() && !ShouldGenerateColumnSelectionUserControl())
            {
				Dictionary<string, object> parms = null;
				// The image is looked up in the model by the qualified name SELDAZOSelectColumn,
				// and a null result skips the markup.
				Image img = (Image) webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (img != null)
				{
					parms = new Dictionary<string, object>();
					// eventGX holds the generated SelectColumns method name, so clicking the image
					// fires that event for this grid.
					parms["eventGX"] = base.GetMethodName("SelectColumns");

					// The image markup uses the control name SelectColumns, the
					// SELDAZOActionGridImage class and the image's UniqueId as a string.
					return WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", img.UniqueId.ToString(), parms);
                }
			}
			return null;	
		}
	}
}

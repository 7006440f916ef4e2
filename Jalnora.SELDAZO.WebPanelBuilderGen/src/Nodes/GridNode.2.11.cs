/*
 * Builds the web form markup for a grid node and answers two related questions for the designer.
 * GridWebForm reads the designer settings and the node's flags into a property map for the grid.
 * It then writes the grid with its columns, which come from the child GridColumnsNode. When
 * multi-selection or an order-by control is needed, the grid sits inside a container div and
 * table, with an optional check-all row above it and the order-by control below it.
 * KeepUserParameters keeps user parameters for the two events raised by the extended grid control.
 * GetRuntimeColumnSelectionAbstractWebForm writes the image that raises the SelectColumns event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CoreServices;
using Artech.Genexus.Common.Errors;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Web;
using Artech.Genexus.Common.Parts.WWP;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CheckSystem;
using Jalnora.SELDAZO.Common.CheckSystem.Messages;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Framework.Editors.VisualDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.SELDAZOServicesAPIDesignTimeGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Object;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorMethodParameters;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Resources.Properties;
using LanviRa.Utils;
using Artech.Core.UI.Services;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.VisualAssistant.Forms;
using Jalnora.SELDAZO.ObjectDesigner.VisualAssistant.Model.Disposition;
using Jalnora.SELDAZO.ObjectDesigner.VisualAssistant.Model.Wizards.GridWizard;
using Jalnora.SELDAZO.Packages.Editors.UI.PropertyDescriptorService.Grid;
using Jalnora.SELDAZO.Packages.Editors.UI.PropertyDescriptorService.Grid.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, controls, event handlers and subroutines this node
	// contributes, each named by a pattern that embeds {InternalName}. OrderByUC and
	// ExtendedGridUC share the pattern ExtendedGridUC_{InternalName}. So the control that
	// GridWebForm writes under GetName("OrderByUC") is the one whose OrderByChanged and
	// ColumnOrderChanged events the OrderByUCClick and ColumnOrderChanged handlers are bound to.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.VisibleInSubroutine, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.NotLinked, ControlVisibilityType_Enum.VisibleAtFormLevel, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.NotLinked, ControlVisibilityType_Enum.VisibleAtFormLevel, "ExportToCsv_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.NotLinked, ControlVisibilityType_Enum.VisibleAtFormLevel, "ColumnFilterSections_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.NotLinked, ControlVisibilityType_Enum.VisibleAtFormLevel, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.NotLinked, ControlVisibilityType_Enum.VisibleAtFormLevel, "ExtendedGridUC_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.VisibleInSubroutine, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.VisibleInSubroutine, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.NotLinked, ControlVisibilityType_Enum.VisibleAtFormLevel, "Export_{InternalName}")]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName")]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.VisibleInSubroutine, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.VisibleInSubroutine, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.VisibleInSubroutine, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.VisibleInSubroutine, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.VisibleInSubroutine, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.VisibleInSubroutine, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.VisibleInSubroutine, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.VisibleInSubroutine, "GridMetadataActionGroup_{InternalName}", true)]

	[MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.VisibleAtFormLevel, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.VisibleAtFormLevel, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.VisibleAtFormLevel, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.VisibleAtFormLevel, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.NotLinked, ControlVisibilityType_Enum.VisibleAtFormLevel, "SELDAZOSelectColumns{InternalName}")]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.VisilbeAtSubroutineLevel, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.VisibleAtFormLevel, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.VisibleAtFormLevel, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.VisibleAtSubroutineLevel, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.VisibleAtFormLevel, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.VisibleAtFormLevel, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.VisibleAtFormLevel, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.VisibleAtFormLevel, "'E_HideShowColumns({InternalName})'", true)]

	[ControlDef("ExtendedGridUC", ControlType_Enum.NotLinked, ControlVisibilityType_Enum.VisibleAtFormLevel, "ExtendedGridUC_{InternalName}")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{


		// Returns the grid markup as one string, built in order: optional wrapper opening, grid
		// start, optional ItemSelected column, the columns' markup, grid end, then the optional
		// order-by row and wrapper closing.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast fails with an InvalidCastException if FormDesignerPart is not the SELDAZO
			// designer part, so this method needs that part type.
			WebPanelDesignerSettings designerSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();
			
			// The capacity of 2 is only an initial size, and the dictionaries grow as keys are
			// added. Each key is added at most once on every path below, which matters because
			// Dictionary.Add throws on a duplicate key.
			Dictionary<String, Object> cellProperties = new Dictionary<String, Object>(2);
			Dictionary<string, object> itemSelectedProperties = new Dictionary<string, object>(2);

			// The branches set Sortable with a fixed precedence: row selection first, then SDT
			// infinite scrolling, then the designer's sortable setting. With row selection, the
			// selection column is also pinned to width 20 with auto-resize off.
			if (ShouldIncludeRowSelection())
			{
				cellProperties.Add("Sortable", false);
				itemSelectedProperties.Add("ColAutoResize", false);
				itemSelectedProperties.Add("ColWidth", 20);
			}
			else if (designerSettings.useSDTCollectionInfiniteScrolling())
			{
				cellProperties.Add("Sortable", false);
			}
			else
			{
				cellProperties.Add("Sortable", designerSettings.GetGridSortable());
			}

			if (this.CustomRender != null)
			{
				// Single quotes in the custom render text become double quotes, so 'row' is
				// written as "row".
				cellProperties.Add("SflRender", this.CustomRender.Replace("'", "\""));
			}
			cellProperties.Add("AllowSelection", this.AllowSelection);

			// Multiple-selection drag and drop turns on both drag and drop; otherwise each is
			// added only if its own flag is set, and the key is left out rather than set to false.
			if (HasMultipleSelectionDragAndDrop())
			{
				cellProperties.Add("AllowDrag", true);
				cellProperties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					cellProperties.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					cellProperties.Add("AllowDrop", true);
				}
			}

			// Only SDT grids bind to a collection member, and only base-table grids with a base
			// transaction get a control base table.
			if (GridType == GridType_Enum.SDTGrid)
			{
				cellProperties.Add("SdtColMember", GetSDTCollection());
			}

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				cellProperties.Add("ControlBaseTable", TransactionHelper.GetControlBaseTable(this.BaseTrn, this.FormDesignerPart.Model));
			}

			// This opens a div, a table and a row around the grid. The block after the grid closes
			// them under the same condition, so both conditions must change together or the markup
			// is left unbalanced. With multi-selection, the check-all cell gets its own row and a
			// new row is started for the grid.
			if (this.ShouldSdtWithMultiSelection() || ShouldGenerateOrderByUserControl())
			{
				sb.Append(String.Format("<div id =\"{0}\" class=\"{1}\">", this.GetName("TableGridContainer"), designerSettings.GetGridResponsiveClass()));
				sb.Append(WebLayoutHelper.TableStart());
				sb.Append(WebLayoutHelper.RowStart());
				if (this.ShouldSdtWithMultiSelection())
				{
					sb.Append(WebLayoutHelper.CheckAllCell(this.GetAttribute("CheckAll"), designerSettings.GetCheckAllClass()));
					sb.Append(WebLayoutHelper.RowEnd());
					sb.Append(WebLayoutHelper.RowStart());
				}
			}

			// The grid takes its name from GetName("Grid") and its type from the enum's name. The
			// conditions, orders and row limit are passed through unchanged from the caller.
			sb.Append(WebForm.BeginGrid(this.GetName("Grid"), this.GridType.ToString(), conditions, orders, maxRows, HTMLSFL.BackColorStyle_Enum.Uniform, 1, 0, cellProperties));

			if (ShouldIncludeRowSelection())
			{
				// The ItemSelected variable is written before the child columns, so it becomes the
				// grid's first column and gets the fixed-width properties set above.
				sb.Append(WebForm.GridVariable(GetAttribute("ItemSelected"), String.Empty, String.Empty, true, null, itemSelectedProperties));
			}

			// Column markup is delegated to the child GridColumnsNode, which receives the same
			// webFormPart.
			sb.Append(base.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			sb.Append(WebForm.EndGrid());

			if (this.ShouldSdtWithMultiSelection() || ShouldGenerateOrderByUserControl())
			{
				// The order-by control closes the grid's row and opens its own row below the grid.
				// The final RowEnd then closes whichever row is open in either case.
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.RowEnd());
					sb.Append(WebLayoutHelper.RowStart());
					// The variable names are prefixed with "&amp;", which is "&" escaped for
					// markup, so the control is bound to the variables and not to literal text.
					sb.Append(String.Format("<gxSELDAZOOrderBy ControlName =\"{0}\" GridOrders=\"&amp;{1}\" SelectedOrderBy=\"&amp;{2}\" />",
						this.GetName("OrderByUC"), this.GetAttribute("GridOrders"), this.GetAttribute("SelectedOrderBy")));
				}
				sb.Append(WebLayoutHelper.RowEnd());
				sb.Append(WebLayoutHelper.TableEnd());
				sb.Append(WebLayoutHelper.DivEnd());
			}
			
			return sb.ToString();
		}

		// Returns true only for the two handlers bound to the extended grid control's events;
		// every other method gets the base class decision.
		public override bool KeepUserParameters(MethodDefAttribute method) 
	    {
            if (method.Name.Equals("OrderByUCClick") || method.Name.Equals("ColumnOrderChanged"))
            {
                return true;
            }
            else
            {
                return base.KeepUserParameters(method);
            }
		}

		// Returns null, meaning no image is written, when the VA part is not generated, when
		// runtime column selection is off, or when the SELDAZOSelectColumn image does not exist
		// in the model.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (!ShouldGenerateVaPart() || !GetAllowRuntimeColumnSelectionValue())
			{
				return null;
			}
			// The image is looked up by its qualified name in the web form's model, and a null
			// result stops the method below.
			Image columnSelectionImage = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
			if (columnSelectionImage == null)
			{
				return null;
			}

				Dictionary<string, Object> properties = new Dictionary<string, object>();
				// eventGX ties a click on the image to the SelectColumns handler, declared above
				// as 'E_SelectColumns({InternalName})'.
				properties["eventGX"] = GetEvent("SelectColumns");

				// The image control is named after the SelectColumns control pattern, uses the
				// SELDAZOActionGridImage class and refers to the found image by its qualified
				// name.
				return WebLayoutHelper.Image(GetName("SelectColumns"), "SELDAZOActionGridImage", columnSelectionImage.QualifiedName.ToString(), properties);

		}
	}
}

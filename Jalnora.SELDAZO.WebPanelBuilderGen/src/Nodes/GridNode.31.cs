/*
 * Generates the web form markup for a grid placed in a web panel designer, and declares through
 * its attributes the variables, controls, events and subroutines generated for that grid.
 * GridWebForm reads the panel's WebPanelDesignerSettings and builds a property dictionary for the
 * grid. When multiple row selection or the order-by user control is on, it wraps the grid in a
 * one-row table whose cells hold the check-all variable, the grid and the order-by control. Column
 * markup comes from the child GridColumnsNode. The column-selection override returns markup for an
 * image bound to the SelectColumns event.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.TypeConversion;
using Artech.Core.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Expressions.TypedNodes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Layout.WebLayout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Properties.HTMLSFL.Grid;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.Debugger;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.FormUpdate;
using Jalnora.SELDAZO.Common.Helpers.RowCheck;
using Jalnora.SELDAZO.Common.Helpers.RowSelect;
using Jalnora.SELDAZO.Common.Helpers.SFormatting;
using Jalnora.SELDAZO.Common.Helpers.Task.ServerTask;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every description, idPattern, eventFormat and subroutineFormat in these attributes contains
	// the {InternalName} placeholder.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
   [VariableDef(name: "GridMetadataColumnGroup", visibility: VariableVisibilityType_Enum.Form, description: "GridMetadataColumnGroup_{InternalName}", varyBySubType: true)]
   [VariableDef(name: "SelectedColumnOrder", visibility: VariableVisibilityType_Enum.Form, description: "SelectedColumnOrder_{InternalName}", varyBySubType:true)]
   [VariableDef(name: "GridMetadataColumn", visibility: VariableVisibilityType_Enum.Form, description: "GridMetadataColumn_{InternalName}", varyBySubType:true)]
   [VariableDef(name: "GridMetadataActionGroup", visibility: VariableVisibilityType_Enum.Form, description: "GridMetadataActionGroup_{InternalName}", varyBySubType: true)]
   [VariableDef(name: "GridMetadata", visibility: VariableVisibilityType_Enum.Form, description: "GridMetadata_{InternalName}", varyBySubType: true)]
   [ControlDef(name: "FreezeColumnTitlesControlContainer", ControlType_Enum.CheckBox, visibility: ControlVisibilityType_Enum.WebForm, idPattern: "FreezeColumnTitlesContainer_{InternalName}")]
   [VariableDef(name: "GridOrders", visibility: VariableVisibilityType_Enum.Form, description: "GridOrders_{InternalName}", varyBySubType: true)]
   [VariableDef(name: "GridOrder", visibility: VariableVisibilityType_Enum.Form, description: "GridOrder_{InternalName}", varyBySubType: true)]
   [VariableDef(name: "ErrorMesasge", visibility: VariableVisibilityType_Enum.Form, description: "ExcelErr_{InternalName}", varyBySubType: true)]
   [VariableDef(name: "FreezeColumnTitles", visibility: VariableVisibilityType_Enum.Form, description: "FreezeColumnTitles_{InternalName}", varyBySubType: true)]
   [MethodDef("SwitchToGridView", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Implemented | MethodVisibilityType_Enum.WebForm, eventFormat: "'ToggleContentView_{InternalName}'")]
   [ControlDef(name: "SelectColumns", ControlType_Enum.CheckBox, visibility: ControlVisibilityType_Enum.WebForm, idPattern: "K2BSelectColumns{InternalName}")]
   [MethodDef("ImportFromCsv", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.WebForm, eventFormat: "'ImportFromCsv_{InternalName}'")]
   [ControlDef(name: "ImportFromCsvCtl", ControlType_Enum.CheckBox, visibility: ControlVisibilityType_Enum.WebForm, idPattern: "ImportFromCsvControl_{InternalName}")]
   [MethodDef("ExportToCsvEvent", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.WebForm, eventFormat: "'ExportToCsv_{InternalName}'")]
   [ControlDef(name: "ExportToCsvControl", ControlType_Enum.CheckBox, visibility: ControlVisibilityType_Enum.WebForm, idPattern: "ExportToCsv_{InternalName}")]
   [ControlDef(name: "ColumnFilterSections", ControlType_Enum.CheckBox, visibility: ControlVisibilityType_Enum.WebForm, idPattern: "ColumnFilterSections_{InternalName}")]
   [ControlDef(name: "ExportControl", ControlType_Enum.CheckBox, visibility: ControlVisibilityType_Enum.WebForm, idPattern: "Export_{InternalName}")]
   [ControlDef(name: "ExtendedGridUC", ControlType_Enum.CheckBox, visibility: ControlVisibilityType_Enum.WebForm, idPattern: "ExtendedGridUC_{InternalName}")]
   [ControlDef(name: "OrderByUC", ControlType_Enum.CheckBox, visibility: ControlVisibilityType_Enum.WebForm, idPattern: "ExtendedGridUC_{InternalName}")]
   [VariableDef(name: "SelectedOrderBy", visibility: VariableVisibilityType_Enum.Form, description: "SelectedOrderBy_{InternalName}", varyBySubType: true)]
   [VariableDef(name: "ExcelFileName", visibility: VariableVisibilityType_Enum.Form, description: "ExcelFileName_{InternalName}", varyBySubType: true)]
   [MethodDef("ApplyGridConfiguration", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.WebForm, subroutineFormat: "'E_ApplyGridConfiguration({InternalName})'")]
   [MethodDef("ApplyFreezeColumnTitles", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.WebForm, subroutineFormat: "'E_ApplyFreezeColumnTitles({InternalName})'")]
   [MethodDef("OnLineActivateSubroutine", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Implemented, subroutineFormat: "'U_OnLineActivate({InternalName})'")]
   [MethodDef("OnLineActivateEvent", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.WebForm, eventFormat: "{InternalName}.OnLineActivate")]
   [MethodDef("HideShowColumns", type: MethodType_Enum.Subroutine, visibility:MethodVisibilityType_Enum.WebForm, subroutineFormat:"'E_HideShowColumns({InternalName})'")]
   [MethodDef("OrderByUCClick", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.WebForm, eventFormat:"ExtendedGridUC_{InternalName}.OrderByChanged")]
   [MethodDef("ExportEvent", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.WebForm, eventFormat: "'Export_{InternalName}'")]
   [MethodDef("ColumnOrderChanged", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.WebForm, eventFormat: "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
   [MethodDef("SelectColumns", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.WebForm, eventFormat: "'E_SelectColumns({InternalName})'")]
   public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
      #region BaseGridNode Overrides
      // orders, conditions and maxRows go unchanged into BeginGrid. The grid's other settings come
      // from the panel settings and this node's own properties.
      protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Part is cast to FormDesignerPart here, so this method assumes the node sits in a
			// form designer part.
			WebPanelDesignerSettings panelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder result = new StringBuilder();

			// gridPros becomes the grid's property set, and switchHeader styles only the
			// row-selection column. A capacity of 2 is just a starting size, since gridPros
			// usually gets more entries.
			var gridPros = new Dictionary<string, object>(2);
			var switchHeader = new Dictionary<string, object>(2);

			// The Sortable value is decided in priority order: row selection wins, then
			// FreezeColumnTitles, then the panel's own Sortable setting. For example, with no row
			// selection, FreezeColumnTitles true and Sortable true, the grid still gets Sortable
			// false.
			if (ShouldIncludeRowSelection())
			{
				gridPros.Add("Sortable", false);
				// With row selection, the selection column gets a fixed width of 20 and
				// auto-resize turned off.
				switchHeader.Add("ColAutoResize", false);
				switchHeader.Add("ColWidth", 20);
			}
			else if (panelSettings.FreezeColumnTitles)
			{
				gridPros.Add("Sortable", false);
			}
			else
			{
				gridPros.Add("Sortable", panelSettings.Sortable);
			}

			// SflRender is set only when a custom render exists, so the grid otherwise keeps its
			// default rendering.
			if (CustomRender != null)
				gridPros.Add("SflRender", CustomRender.ToString());

			gridPros.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop turns on both drag and drop. Otherwise each flag is
			// set on its own. A false flag adds no key at all rather than a false value.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridPros.Add("AllowDrag", true);
				gridPros.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					gridPros.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					gridPros.Add("AllowDrop", true);
				}
			}

			// Only SDT-based grids get the collection member they iterate.
			if (GridType == GridType_Enum.SDTGrid)
			{
				gridPros.Add("SdtColMember", GetSDTCollection());
			}

			// ControlBaseTable is set only for base-table grids whose BaseTrn is known. It is
			// given the transaction's attributes from the knowledge base.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				gridPros.Add("ControlBaseTable", BaseTrn.GetAttributes(Part.KnowledgeBase));
			}

			// This opens the wrapper table, made conditional on TableGridVisible, along with its
			// first row and cell.
			if (HasMultipleRowSelection || ShouldGenerateOrderByUserControl())
			{
				result.Append(Jalnora.SELDAZO.Common.Helpers.ConditionalsHelper.BuildAsPropertyWithEndConditional(TableGridContainer, panelSettings.TableGridVisible));
				result.Append(WebForm.BeginRow());
				result.Append(WebForm.BeginCell());
				// With multiple selection, the first cell holds the check-all variable and the
				// grid moves into a second cell. Without it, the grid sits in the first cell.
				if (HasMultipleRowSelection)
				{
					result.Append(Jalnora.SELDAZO.Common.Helpers.ConditionalsHelper.BuildAsVariableWithEndConditional(CheckAll, panelSettings.CheckAllVisible));
					result.Append(WebForm.EndCell());
					result.Append(WebForm.BeginCell());
				}
			}

			result.Append(WebForm.BeginGrid(Grid, SFLSize.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, gridPros));

			// The ItemSelected column is written before the other columns, so it is the grid's
			// first column. It uses the switchHeader width settings built above.
			if (ShouldIncludeRowSelection())
			{
				result.Append(WebForm.GridVariable(ItemSelected, string.Empty, string.Empty, true, null, switchHeader));
			}

			result.Append(base.GetChildByType<GridColumnsNode>().WebFormRender(webFormPart));

			result.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			// This condition has to match the one that opened the wrapper. Otherwise the table
			// opened above is left unclosed, or an EndTable appears with no table to close.
			if (HasMultipleRowSelection || ShouldGenerateOrderByUserControl())
			{
				// The order-by control gets its own cell to the right of the grid. It is bound to
				// the GridOrders and SelectedOrderBy variables of this grid.
				if (ShouldGenerateOrderByUserControl())
				{
					result.Append(WebForm.EndCell());
					result.Append(WebForm.BeginCell());
					// The "&amp;" is the escaped "&" that marks GridOrders and SelectedOrderBy as
					// variables inside an attribute value of the markup.
					result.Append("<gxK2BOrderBy ControlName =\"" + this.OrderByUC + "\" GridOrders=\"&amp;" + this.GridOrders + "\" SelectedOrderBy=\"&amp;" + this.SelectedOrderBy + "\" />");
				}
				result.Append(WebForm.EndCell());
				result.Append(WebForm.EndRow());
				result.Append(WebForm.EndTable());
			}

			return result.ToString();
		}

      // The two events handled here are raised by the grid user control. For them, the user's
      // parameters are always kept. Every other method follows the base rule.
      public override bool KeepUserParameters(MethodDefAttribute method)
      {
         if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
            return true;
         return base.KeepUserParameters(method);
      }
      #endregion

      #region RenderBaseGridNode Overrides

      // Returns markup only if runtime column selection is allowed, the extended grid user control
      // is not in use, and the knowledge base holds an image named K2BSelectColumn. Otherwise it
      // returns null.
      protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
	   {
         if (GetAllowRuntimeColumnSelectionValue() && !UseExtendedGridUC)
         {
            Image k2bSelectColumnImage = (Image)webFormPart.KnowledgeBase.GetObject(Jalnora.Genexus.Common.ObjClass.Image, new QualifiedName("K2BSelectColumn"));
            if (k2bSelectColumnImage != null)
            {
               // The image's eventGX property names the SelectColumns event, resolved to its full
               // generated name before rendering. Clicking the image therefore fires the
               // 'E_SelectColumns({InternalName})' event declared on this class.
               var selectColumnsImgProps = new Dictionary<string, object>
               {
                  { "eventGX" , this.GetMethodFullNameBeforeRender("SelectColumns")}
               };

               return WebLayoutHelper.Image(SelectColumns, "K2BActionGridImage", k2bSelectColumnImage.QualifiedName.ToString(), selectColumnsImgProps);
            }
         }
         return null;
	   }
      #endregion
   }
}

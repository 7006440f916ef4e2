/*
 * Builds the web-form markup string for a grid node. It first collects grid-level properties from
 * the designer settings and the node's own flags. It then emits the grid with an optional
 * row-selection variable column, followed by the markup produced by its GridColumnsNode child.
 * When a check-all variable or an order-by user control is needed, the grid is wrapped in a
 * one-row table whose extra cells hold those controls. The class attributes declare private
 * variables, controls, events and subroutines whose names are templates filled in with the node's
 * InternalName.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Consts;
using Artech.Genexus.Common.CreationModel;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // OrderByUC and ExtendedGridUC share the name template ExtendedGridUC_{InternalName}, which is
    // why the OrderByUCClick event is bound to ExtendedGridUC_{InternalName}.OrderByChanged.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}" , onlyOncePerControl: true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", onlyOncePerControl: true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", onlyOncePerControl: true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", onlyOncePerControl: true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", onlyOncePerControl: true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", onlyOncePerControl: true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", onlyOncePerControl: true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", onlyOncePerControl: true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", onlyOncePerControl: true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", onlyOncePerControl: true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", onlyOncePerControl: true)]

    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]


    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'")]

    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'")]

    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'")]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'")]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'")]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, Jalnora.SELDAZO.Common.IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
    {

        // The orders, conditions and maxRows arguments are passed unchanged to WebForm.BeginGrid.
        // Everything else comes from the node's state and the panel's designer settings.
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The cast requires this node's Part to be a FormDesignerPart; any other part type
            // throws InvalidCastException here.
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder generateNode = new StringBuilder();
            // gridProperties goes to BeginGrid as grid-level properties. gridPageSizeProperty is
            // used only for the ItemSelected column emitted when row selection is on.
            Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
            Dictionary<string, object> gridPageSizeProperty = new Dictionary<string, object>(2);

            // Row selection takes priority: sorting is turned off and the selection column gets a
            // fixed width of 20 with auto-resize disabled. Otherwise UseDefaultValues forces
            // Sortable to false, and only when it is off does SortableGrids decide. Each branch
            // adds Sortable exactly once, so the Dictionary.Add calls never hit a duplicate key.
            if (this.ShouldIncludeRowSelection())
            {
                gridProperties.Add("Sortable", false);
                gridPageSizeProperty.Add("ColAutoResize", false);
                gridPageSizeProperty.Add("ColWidth", 20);
            }
            else if (webPanelDesignerSettings.UseDefaultValues)
            {
                gridProperties.Add("Sortable", false);
            }
            else
            {
                gridProperties.Add("Sortable", webPanelDesignerSettings.SortableGrids);
            }

            if (CustomRender != null)
            {
                // SflRender is set only when a custom render is assigned; otherwise the key is
                // left out of the grid properties entirely.
                gridProperties.Add("SflRender", ColumnRenderWebForm(CustomRender));
            }
            gridProperties.Add("AllowSelection", AllowSelection);

            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop on. Otherwise
            // each is added only when its own flag is set, and a false flag is omitted rather than
            // written as false.
            if (HasMultipleSelectionDragAndDrop())
            {
                gridProperties.Add("AllowDrag", true);
                gridProperties.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    gridProperties.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    gridProperties.Add("AllowDrop", true);
                }
            }

            // GridType selects at most one of these two keys. An SDT grid names its collection
            // member, while a base-table grid needs a non-null BaseTrn to supply its control base
            // table.
            if (GridType == GridType_Enum.SDTGrid)
            {
                gridProperties.Add("SdtColMember", GetSDTCollection());
            }
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                gridProperties.Add("ControlBaseTable", BaseTrn.GetControlBaseTable(this.Part.Model));
            }

            // Opens the container table, row and first cell. With check-all, the variable takes
            // that first cell and a second cell is opened for the grid. With only the order-by
            // control, the grid goes straight into the first cell.
            if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl())
            {
                generateNode.Append(WebForm.BeginTable((string)this.GetUnqualifiedProperty("TableGridContainer"), webPanelDesignerSettings.GridContainerTableClass));
                generateNode.Append(WebForm.BeginRow());
                generateNode.Append(WebForm.BeginCell());
                if (this.ShouldIncludeCheckAll())
                {
                    generateNode.Append(WebForm.Variable((string)this.GetUnqualifiedProperty("CheckAll"), webPanelDesignerSettings.CheckAllClass));
                    generateNode.Append(WebForm.EndCell());
                    generateNode.Append(WebForm.BeginCell());
                }
            }

            // The cursor number is converted to text for BeginGrid. The back color style and the
            // two integer arguments are fixed for every grid this method emits.
            generateNode.Append(WebForm.BeginGrid(((string)this.GetUnqualifiedProperty("Grid")), this.GXCursorNumber.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Report, 1, 0, gridProperties));

            if (this.ShouldIncludeRowSelection())
            {
                // The selection variable is emitted before the child columns, so it becomes the
                // grid's first column. The boolean argument and the properties built above apply
                // only to this column.
                generateNode.Append(WebForm.GridVariable(((string)this.GetUnqualifiedProperty("ItemSelected")), String.Empty, String.Empty, true, null, gridPageSizeProperty));
            }

            // GetChildByType is dereferenced directly, so the node must have a GridColumnsNode
            // child before this method runs.
            generateNode.Append(this.GetChildByType<GridColumnsNode>().GenerateWebForm(webFormPart));

            generateNode.Append(WebForm.EndGrid());

            // Mirrors the condition that opened the wrapper, so the table is closed exactly when
            // it was opened. Example: check-all plus order-by yields three cells: the check-all
            // variable, the grid, and the order-by control.
            if (this.ShouldIncludeCheckAll() || this.ShouldGenerateOrderByUserControl())
            {
                if (this.ShouldGenerateOrderByUserControl())
                {
                    generateNode.Append(WebForm.EndCell());
                    generateNode.Append(WebForm.BeginCell());
                    // The "&amp;" prefix is the XML-escaped form of "&", so each attribute value
                    // names a variable rather than carrying a literal text.
                    generateNode.Append("<gxK2BOrderBy ControlName =\"" + ((string)this.GetUnqualifiedProperty("OrderByUC")) + "\" GridOrders=\"&amp;" + ((string)this.GetUnqualifiedProperty("GridOrders")) + "\" SelectedOrderBy=\"&amp;" + ((string)this.GetUnqualifiedProperty("SelectedOrderBy")) + "\" />");
                }
                // This closes the last open cell, which holds either the grid or the order-by
                // control, and then closes the row and table opened above.
                generateNode.Append(WebForm.EndCell());
                generateNode.Append(WebForm.EndRow());
                generateNode.Append(WebForm.EndTable());
            }

            // The result is a markup fragment that the caller embeds into the panel's web form.
            return generateNode.ToString();

        }

    }
}

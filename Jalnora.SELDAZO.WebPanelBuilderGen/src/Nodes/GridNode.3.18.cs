/*
 * Describes a grid node in a web panel designer and builds the event and initialization code text
 * that the node adds to the generated object. The class attributes register the internal controls,
 * variables and events the node owns, each named from a template that carries the {InternalName}
 * placeholder. ShouldGenerateOrderByUserControl decides, from the designer settings and the child
 * OrdersNode, whether the order-by control is used. Both the grid start code and the
 * OrderByChanged handler check that decision. The export, CSV export and CSV import events all
 * pass through GenerateReportEvent, which picks a generator by report type.
 */
using System;
using System.Linq;
using System.Text;
using System.CodeDom;

using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Projections;
using Jalnora.SELDAZO.Common.Projections;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.GenericViews.Tree;
using Jalnora.SELDAZO.ObjectDesigner.UI.GenericViews.Panels;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Commons;

using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region ControlDefAttributes
    // Each ControlDef registers an internal KB control with a name template. OrderByUC uses the
    // same template as ExtendedGridUC, so both resolve to one control name. That is why the
    // OrderByUCClick event below is bound to ExtendedGridUC_{InternalName}.OrderByChanged.
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Internal, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Internal, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Internal, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Internal, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Internal, "FreezeColumnTitlesContainer_{InternalName}", false)]
    #endregion

    #region VariableDefAttributes
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", true)]
    #endregion

    #region MethodDefAttributes
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalFriend, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
    #endregion
    /// <summary>
    /// Class that represents the IGrid Node
    /// </summary>
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
    {

#region Obtain OrderByUserControl
        // Returns true only when the node sits under a WebFormNode, the web panel settings exist,
        // order-by visibility is not None, and a child OrdersNode has at least one order entry
        // that passes the metadata check. Every other path falls through to false.
        public bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings settings;
            OrdersNode childOrderByNode;

            // The closest projection is cast to FormDesignerPart, so this method expects the node
            // to live inside a form designer part.
            settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(base.GetClosestProjection())).GetSettingsProperties<WebPanelDesignerSettings>();
            childOrderByNode = base.GetChildByType<OrdersNode>();

            // Without a WebFormNode ancestor, the whole check is skipped and the method returns
            // false, whatever the settings say.
            WebFormNode parentWebForm = this.GetAncestorByType<WebFormNode>();

            if (parentWebForm != null && settings != null)
            {
                if (settings.OrderByVisible == OrderByVisibilityType_Enum.None)          // Use regular order by functionality instead of OrderByControlInstance
                {
                    return false;
                }

                if (childOrderByNode != null)
                {
                    // For each order entry, the check depends only on whether that entry has a
                    // Variable. If it does, the entry passes when any grid variable is a metadata
                    // attribute. If it doesn't, the entry passes when any grid attribute is. An
                    // OrdersNode with no entries yields false.
                    return childOrderByNode.GecyviLorptions().Any(or =>
                    {
                        if (or.Variable != null)
                            return this.GridVariables.Any(vb => vb.IsMetadataAttribute);
                        else
                            return this.GridAttributes.Any(at => at.IsMetadataAttribute);
                    });
                }
            }

            return false;
        }
        #endregion

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2004", Justification = "SimpleK2BAttributeList does not require unloads")]
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            // The base grid start code is written first, so the order-by initialization lines
            // always follow it in the same builder.
            base.AppendGridStartEventCode(sb);
            AppendOrderByUCInitializationCode(sb);

        }

        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            // The initialization is emitted only during the GoToEvent generation state. In any
            // other state, nothing is appended.
            if (RootNode.GenerationState != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.GoToEvent)
            {            
                return;
            }

            if (!ShouldGenerateOrderByUserControl())
            {
                return;
            }

            // Binds the order-by control to this grid by passing it the grid control's
            // InternalName at runtime.
            sb.AppendLine(GetControlName("OrderByUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");

            // The GridOrders collection is recreated before the loop, so each run of the start
            // code rebuilds the list from scratch.
            sb.AppendLine("&" + GetVariableName("GridOrders") + " = new()");

            // Counts only columns that have at least one matching order entry, starting at 1.
            // Columns without orders don't advance it, so it is not the column's position among
            // all columns.
            int columnIndex = 0;
            foreach (BaseDesignerNode columnNode in this.GetChildByType<GridColumnsNode>().Children)
            {
                int AscColumn, DescColumn;
                AscColumn = DescColumn = -1;

                AttributeNode attNode = null;
                VariableNode varNode = null;

                // Columns that are neither a VariableNode nor an AttributeNode keep both indexes
                // at -1, so no GridOrder is emitted for them.
                if (columnNode is VariableNode)
                {
                    varNode = columnNode as VariableNode;

                    if (varNode != null)
                    {
                        // Both indexes are zero-based positions in the OrdersNode entry list,
                        // matched by reference on the ascending or descending member. -1 means no
                        // entry uses this column for that direction.
                        AscColumn = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Variable == varNode);
                        DescColumn = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.DescendingVariable == varNode);
                    }
                }
                else if (columnNode is AttributeNode)
                {
                    attNode = columnNode as AttributeNode;

                    AscColumn = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.Attribute == attNode);
                    DescColumn = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.DescendingAttribute == attNode);
                }

                // A column is added when it is ordered in either direction. For example, take
                // orders [A asc, C asc/desc] and columns A, B, C. A emits Asc 0, Desc -1, index 1.
                // B is skipped. C emits Asc 1, Desc 1, index 2.
                if (AscColumn != -1 || DescColumn != -1)
                {
                    columnIndex++;

                    sb.AppendLine("&" + GetVariableName("GridOrder") + " = new()");

                    // The -1 for a missing direction is written into the generated code as is, so
                    // the runtime side receives -1 for that direction.
                    sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), AscColumn));
                    sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), DescColumn));
                    sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), columnIndex));

                    // Each GridOrder is appended right after its three fields are set. Every
                    // column reuses the same &GridOrder variable, which is re-created with new()
                    // before each use.
                    sb.AppendLine("&" + GetVariableName("GridOrders") + ".Add(&" + GetVariableName("GridOrder") + ")");
                }

            }
            
        }

#region Export

        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            return GenerateReportEvent(ReportTypes.Excel);
        }

        [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
        public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.CSV);
        }

        [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
        public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.ImportFromCSV);
        }

        private string GenerateReportEvent(ReportTypes exportAction)
        {
            // The generator is looked up by report type and cast to ImportExportGenerator. Each of
            // the three event implementers above passes a different ReportTypes value.
            ImportExportGenerator exportGenerator = (ImportExportGenerator)this.ExportGenerators[exportAction];
            if (exportGenerator != null)
            {
                // The generator produces the full event body, and its text becomes the method's
                // implementation.
                return exportGenerator.GenerateEvent().ToString();
            }
            // A null entry for this report type yields null in place of event text.
            return null;
        }

#endregion
        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            // The defines block is built before the check, but it is returned only when runtime
            // column reordering is enabled.
            StringBuilder sb = new StringBuilder();
            this.AppendDefinesEventBlock(sb);
            // Any effective value other than None returns the block. None returns null in place of
            // event text.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.None)
            {
                return sb.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            // The handler exists only alongside the order-by control, so the same gate used for
            // the start code returns null here when the control isn't generated.
            if (!ShouldGenerateOrderByUserControl())
            {
                return null;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Copies the order chosen in the control into the variable the grid reads as its
            // current order.
            sb.AppendLine("&" + GetVariableName("OrderedBy") + " = &" + GetVariableName("SelectedOrderBy"));

            // With frozen header rows and an order-by UI, the chosen order is also stored in the
            // grid settings variable.
            if (this.FreezeHeaderRowsEffectiveValue && ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + GetVariableName("GridSettingsOrderedBy") + " = &" + GetVariableName("OrderedBy"));
            }

            BaseGridNode.GridType_Enum gridType = this.GridType;

            // The settings are read again here to choose between moving to the first page and
            // simply refreshing.
            WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(base.GetClosestProjection())).GetSettingsProperties<WebPanelDesignerSettings>();

            switch (gridType)
            {
                case BaseGridNode.GridType_Enum.SDTGrid:
                case BaseGridNode.GridType_Enum.WithBaseTable:
                    // For SDT and base-table grids, "GoToFirstPage" is done through the grid's
                    // FirstPage() call. Any other action refreshes the grid in place.
                    if (settings.OrderByAction == "GoToFirstPage")
                    {
                        sb.AppendLine(GetControlName("Grid") + ".FirstPage()");
                    }
                    else
                    {
                        sb.AppendLine(GetControlName("Grid") + ".Refresh()");
                    }
                    break;
                // The zero enum value shares this branch with the grids that have no base table
                // and the data provider grids.
                case 0:
                case BaseGridNode.GridType_Enum.WithoutBaseTable:
                case BaseGridNode.GridType_Enum.DataProviderGrid:
                    // These grid types have no FirstPage() call here. Instead, the page variable
                    // is reset to 1 before the refresh.
                    if (settings.OrderByAction == "GoToFirstPage")
                    {
                        sb.AppendLine("&" + GetVariableName("CurrentPage") + " = 1");
                    }
                    sb.AppendLine(GetControlName("Grid") + ".Refresh()");
                    break;
                // Any other grid type only refreshes, whatever the OrderByAction setting says.
                default:
                    sb.AppendLine(GetControlName("Grid") + ".Refresh()");
                    break;
            }

            return sb.ToString();
        }
    }
}

/*
 * Generates source-code text for a grid in a web panel: setup of the order-by user control when
 * the grid starts, the export event, and the handler that runs when the chosen order changes.
 * ShouldGenerateOrderByUserControl decides whether both order-by pieces are produced. Each
 * generator either appends lines to a StringBuilder it is given or returns a new string, and
 * returns null when its feature is off. Variable and control names come from GetVariableByType and
 * GetControlByType, which look up the templates declared on the class. The export pieces build the
 * call's argument list from the grid's filters and order selection.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Packages;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template puts the grid's InternalName in place of {InternalName}, so a grid named
    // Orders gets a variable "GridOrders_Orders" and a control "OrderByUC_Orders". The string
    // given to a BaseDesignerNodeMethodImplementer attribute below ties that generator to the
    // matching MethodDef.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.NOT_EXPOSED, "GridOrder_{InternalName}", SkipNameRules = true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.NOT_EXPOSED, "GridOrders_{InternalName}", SkipNameRules = true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "{InternalName}.OnLineActivate", SkipNameRules = true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "OrderByUC_{InternalName}.OrderByChanged", SkipNameRules = true)]
    [ControlDef("OrderByUC", ControlType_Enum.FORM, ControlVisibilityType_Enum.PUBLIC, "OrderByUC_{InternalName}")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'U_OnLineActivate({InternalName})'", SkipNameRules = true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.NOT_EXPOSED, "ExcelErr_{InternalName}", SkipNameRules = true)]
    [ControlDef("ExportControl", ControlType_Enum.FORM, ControlVisibilityType_Enum.PUBLIC, "Export_{InternalName}")]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.NOT_EXPOSED, "ExcelFileName_{InternalName}", SkipNameRules = true)]
    [MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'Export_{InternalName}'", SkipNameRules = true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.FORM, ControlVisibilityType_Enum.PUBLIC, "GridTotalsUC_{InternalName}")]
    [MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'E_HideShowColumns({InternalName})'", SkipNameRules = true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.NOT_EXPOSED, "SelectedOrderBy_{InternalName}", SkipNameRules = true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.NOT_EXPOSED, "GridTotals_{InternalName}", SkipNameRules = true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.NOT_EXPOSED, "GridTotal_{InternalName}", SkipNameRules = true)]
    [MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'E_SelectColumns({InternalName})'", SkipNameRules = true)]
    [ControlDef("SelectColumns", ControlType_Enum.FORM, ControlVisibilityType_Enum.PUBLIC, "SELDAZOSelectColumns{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.STATIC, "'ToggleContentView_{InternalName}'", SkipNameRules = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        #region Generate Grid

        // Returns true only if the parent has a WebFormNode child, the web panel settings turn on
        // order-by selection, an enabled OrdersNode exists, and at least one order option names a
        // grid attribute or grid variable.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)Parent).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode ordersNode = GetChildByType<OrdersNode>();
            if (Parent.GetChildByType<WebFormNode>() as WebFormNode == null)
                return false;
            bool generateOrderBySelection = webPanelDesignerSettings.GenerateOrderBySelection;
            if (!generateOrderBySelection || ordersNode == null || !ordersNode.Enabled)
                return false;
            // Only AttributeName is checked here, and options with a null AttributeName are
            // skipped. A grid whose options set only DescendingAttributeName therefore gets no
            // order-by control.
            return ordersNode.GecyviLorptions().Any(or => or.AttributeName != null
                && (GridAttributes.Any(att => att.Name == or.AttributeName) || GridVariables.Any(var => var.Name == or.AttributeName)));
        }

        // The base grid start code is written first, so the order-by lines come after it in the
        // same event.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);

            // OrderByUserControl - GridControlName
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendNewLine();
                sb.AppendLine(GetControlByType("OrderByUC") + ".GridControlName = " + GetControlByType("Grid") + ".InternalName");
                // The collection is created fresh on each grid start, and one GridOrder item is
                // added for each sortable column found below.
                sb.AppendLine("&" + (string)GetVariableByType("GridOrders") + " = new()");
                // columnIndex counts only the columns that match an order option, giving a 1-based
                // position among those columns. For example, take columns A (no option), B
                // (ascending option at index 2) and C (descending option at index 0). B gets
                // GridColumnIndex 1, AscendingOrder 2 and DescendingOrder -1. C gets
                // GridColumnIndex 2, AscendingOrder -1 and DescendingOrder 0.
                int columnIndex = 0;
                foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().FlatList())
                {
                    // -1 stays when no option matches, or when the column is neither an
                    // AttributeNode nor a VariableNode. A column where only one direction matches
                    // emits -1 for the other direction.
                    int index = -1;
                    int descIndex = -1;

                    if (column is AttributeNode)
                    {
                        AttributeNode attribute = (AttributeNode)column;
                        // FindIndex gives the zero-based position in the option list. If several
                        // options name the same column, only the first one is used.
                        index = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeName == attribute.InternalName);
                        descIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.DescendingAttributeName == attribute.InternalName);
                    }
                    else if (column is VariableNode)
                    {
                        VariableNode orderVariable = (VariableNode)column;
                        if (orderVariable != null)
                        {
                            index = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeName == orderVariable.InternalName);
                            descIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.DescendingAttributeName == orderVariable.InternalName);
                        }
                    }

                    // Columns with no ascending or descending option are skipped and do not
                    // advance columnIndex.
                    if (index != -1 || descIndex != -1)
                    {
                        columnIndex++;
                        sb.AppendLine("&" + (string)GetVariableByType("GridOrder") + " = new()");
                        sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", (string)GetVariableByType("GridOrder"), index));
                        sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", (string)GetVariableByType("GridOrder"), descIndex));
                        sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", (string)GetVariableByType("GridOrder"), columnIndex));
                        sb.AppendLine("&" + (string)GetVariableByType("GridOrders") + ".Add(&" + (string)GetVariableByType("GridOrder") + ")");
                    }
                }
            }
        }

        #endregion

        #region Export

        // Returns null when export is off. Otherwise it builds the event body: an optional If
        // guard, a call to the generated export object, and, for exports that do not run in the
        // background, a Link to the produced file or a msg showing the error text.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateExportEvent()
        {
            if (ShouldGenerateExport())
            {
                StringBuilder sb = new StringBuilder();
                bool hasCondition = false;
                // hasCondition records whether an If was opened, so that the matching EndIf is
                // written after everything else.
                if (this.ExportGenerator.ExportSettings.HasCondition)
                {
                    sb.AppendLine("If " + this.ExportGenerator.ExportSettings.Condition);
                    hasCondition = true;
                }
                // The export object is looked up in the model by GeneratedExportObjectName, and
                // its fully qualified name is used for the call.
                string exportObjectFullyQualifiedName = KbObject.Get(this.Model, GeneratedExportObjectName).GetFullyQualifiedName();
                sb.AppendLine(exportObjectFullyQualifiedName + ".Call(" + GetExportParameters() + ")");
                // Background exports pass no file-name or error variables, so there is nothing to
                // link or show here.
                if (!this.ExportGenerator.ExportSettings.RunsInBackground)
                {
                    sb.AppendLine("If &" + (string)GetVariableByType("ExcelFileName") + " <> ''");
                    sb.AppendLine("Link(&" + (string)GetVariableByType("ExcelFileName") + ")");
                    sb.AppendLine("Else");
                    sb.AppendLine("msg(&" + (string)GetVariableByType("ErrorMesasge") + ")");
                    sb.AppendLine("EndIf");
                }
                if (hasCondition)
                {
                    sb.AppendLine("EndIf");
                }
                return sb.ToString();
            }
            return null;
        }

        // Puts the report's base arguments first, then the file-name and error variables for
        // exports that run in the foreground, all joined with ", ". With no filters, no order
        // selection and a background export, the list is empty and an empty string is returned.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetExportParameters()
        {
            BaseCollection<String> args = GetReportBaseParameters();
            if (!this.ExportGenerator.ExportSettings.RunsInBackground)
            {
                args.Add("&" + (string)GetVariableByType("ExcelFileName"));
                args.Add("&" + (string)GetVariableByType("ErrorMesasge"));
            }
            if (args.Count > 0)
            {
                return string.Join(", ", args.ToArray());
            }
            return String.Empty;
        }

        /// <summary>
        /// Get list of base parameters for report
        /// Selection and Filters
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<String> GetReportBaseParameters()
        {
            BaseCollection<string> args = new BaseCollection<string>();

            // Filter arguments are added only when the grid has a filters node. The generic filter
            // variable, when included, comes after the filter arguments.
            if (FiltersNode != null)
            {
                FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, args, false);

                if (this.FiltersNode.ShouldIncludeGenericFilter())
                {
                    args.Add("&" + ((IGrid)this).GenericFilterVariableName);
                }
            }

            // The order-by variable is the last base argument, so the export arguments for the
            // file name and error come after it.
            if (HasOrderSelection)
            {
                args.Add(OrderByVariableName);
            }

            return args;
        }

        #endregion

        #region OrderBy Selection Events

        // Returns null unless the order-by control is generated. Otherwise it copies the selected
        // order into the OrderedBy variable, also copies it into the grid-settings order when grid
        // settings and the order UI are both generated, and then emits a reload suited to the grid
        // type.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (ShouldGenerateOrderByUserControl())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("&" + (string)GetVariableByType("OrderedBy") + " = &" + (string)GetVariableByType("SelectedOrderBy"));
                if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
                {
                    sb.AppendLine("&" + (string)GetVariableByType("GridSettingsOrderedBy") + " = &" + (string)GetVariableByType("OrderedBy"));
                }
                GridType_Enum gridType = GridType;
                WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)Parent).GetSettingsProperties<WebPanelDesignerSettings>();
                // For the default type, grids without a base table and data-provider grids,
                // reloading means setting the CurrentPage variable and calling Refresh.
                if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
                {
                    // Go back to the first page when configured, then refresh
                    if (webPanelDesignerSettings.AfterOrderSelectionChanges == "GoToFirstPage")
                    {
                        sb.AppendLine("&" + (string)GetVariableByType("CurrentPage") + " = 1");
                    }
                    sb.AppendLine((string)GetControlByType("Grid") + ".Refresh()");
                }
                else if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
                {
                    // For grids with a base table and SDT grids, the "GoToFirstPage" setting calls
                    // FirstPage() instead of Refresh(). Any other setting value just refreshes.
                    if (webPanelDesignerSettings.AfterOrderSelectionChanges == "GoToFirstPage")
                    {
                        sb.AppendLine((string)GetControlByType("Grid") + ".FirstPage()");
                    }
                    else
                    {
                        sb.AppendLine((string)GetControlByType("Grid") + ".Refresh()");
                    }
                }
                else
                {
                    // Any grid type not listed above only gets a Refresh, whatever the
                    // AfterOrderSelectionChanges setting is.
                    sb.AppendLine((string)GetControlByType("Grid") + ".Refresh()");
                }
                return sb.ToString();
            }
            return null;
        }

        #endregion
    }
}

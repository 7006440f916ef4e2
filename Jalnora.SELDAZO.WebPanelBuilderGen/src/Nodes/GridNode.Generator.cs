/*
 * Builds the source text for a grid node's generated events and the parameters they pass. The
 * class attributes declare named methods, variables and controls, and the code below refers to
 * them by those names. On grid start, the base code comes first, then the setup for the
 * column-filter user control, then the setup for the order-by user control. Each setup runs only
 * when its guard holds. The export event calls the generated export object positionally, using a
 * parameter list built from filters, the generic filter and the order variable. Non-report exports
 * also pass an output file name and an error message.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Attribute = Artech.Udm.Framework.References.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template below embeds {InternalName}, so each grid instance has its own method,
    // variable and control names.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Initialize, MethodVisibilityType_Enum.PublicAndPrivate, "'E_HideShowColumns({InternalName})'", true),
    MethodDef("OnLineActivateSubroutine", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true),
    MethodDef("OnLineActivateEvent", MethodType_Enum.Call, MethodVisibilityType_Enum.PublicAndPrivate, "{InternalName}.OnLineActivate", true),
    MethodDef("SelectColumns", MethodType_Enum.Call, MethodVisibilityType_Enum.PublicAndPrivate, "'E_SelectColumns({InternalName})'", true),
    MethodDef("OrderByUCClick", MethodType_Enum.Call, MethodVisibilityType_Enum.PublicAndPrivate, "OrderByUC_{InternalName}.OrderByChanged", true),
    MethodDef("ExportEvent", MethodType_Enum.Call, MethodVisibilityType_Enum.PublicAndPrivate, "'Export_{InternalName}'", true),
    MethodDef("SwitchToGridView", MethodType_Enum.Call, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true),
    VariableDef("GridTotal", VariableVisibilityType_Enum.WebPanelRelated, "GridTotal_{InternalName}", true),
    VariableDef("GridTotals", VariableVisibilityType_Enum.WebPanelRelated, "GridTotals_{InternalName}", true),
    VariableDef("GridOrders", VariableVisibilityType_Enum.WebPanelRelated, "GridOrders_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.WebPanelRelated, "ExcelErr_{InternalName}", true),
    VariableDef("GridOrder", VariableVisibilityType_Enum.WebPanelRelated, "GridOrder_{InternalName}", true),
    VariableDef("GridColumns", VariableVisibilityType_Enum.WebPanelRelated, "GridColumns_{InternalName}", true),
    VariableDef("GridColumn", VariableVisibilityType_Enum.WebPanelRelated, "GridColumn_{InternalName}", true),
    VariableDef("ExcelFileName", VariableVisibilityType_Enum.WebPanelRelated, "ExcelFileName_{InternalName}", true),
    ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebPanelRelated, "ColumnFilterSections_{InternalName}", false),
    ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebPanelRelated, "Export_{InternalName}", false),
    ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebPanelRelated, "OrderByUC_{InternalName}", false),
    ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebPanelRelated, "GridTotalsUC_{InternalName}", false),
    ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebPanelRelated, "GridFiltersUC_{InternalName}", false),
    ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebPanelRelated, "K2BSelectColumns{InternalName}", false),
    VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.WebPanelRelated, "SelectedOrderBy_{InternalName}", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Returns true only when every nested condition holds: patterns are disabled on the form
        // designer, its parent is a WebFormNode, the grid type is not V3Static, an OrdersNode
        // child exists, and at least one order option targets an attribute or variable that
        // appears in the grid. Any failed step falls through to false.
        internal bool ShouldGenerateOrderByUserControl()
        {
            FormDesignerPart formDesigner = this.GetParent<FormDesignerPart>();
            
            if (formDesigner.DisablePatterns)
            {
                WebFormNode webForm = formDesigner.GetParent() as WebFormNode;
                
                if (webForm != null)
                {
                    WebPanelDesignerSettings formDesignerSettings = formDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
                    
                    if (formDesignerSettings.GridV2Type != GridVersion_Enum.V3Static)
                    {
                        OrdersNode orders = this.GetChildByType<OrdersNode>();
                        
                        if (orders != null)
                        {
                            // An order option counts if its Attribute matches a grid attribute or
                            // its Variable matches a grid variable. Options that match neither are
                            // ignored.
                            return orders.GecyviLorptions()
                                .Any((@or) =>
                                {
                                    return this.GridAttributes.Any((ga) => ga.Attribute == @or.Attribute) ||
                                           this.GridVariables.Any((gv) => gv.Variable == @or.Variable);
                                });
                        }
                    }
                }
            }
            
            return false;
        }
        
        // Base start-event code is appended first, followed by the filter control setup and then
        // the order control setup. Each helper emits nothing when its own guard is false.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            AppendGridFiltersUCInitializationCode(sb);
            AppendOrderByUCInitializationCode(sb);
        }
        
        // Emits code that binds the filters control to the grid and fills the GridColumns
        // collection with one entry per column that can have a filter section.
        void AppendGridFiltersUCInitializationCode(StringBuilder sb)
        {
            if (this.GridContainsColumnFilters())
            {
                sb.AppendLine($"{this.GridFiltersUC}.GridControlName = {this.Grid}.InternalName");
                
                sb.AppendLine($"&{this.GridColumns} = new()");
                
                FiltersNode filters = this.GetChildByType<FiltersNode>();
                int columnIndex = 0;
                
                // Only ColumnNode and QuickNavigationNode items are counted, so other kinds of
                // child never take a column index.
                foreach (IGridItem gridItem in this.GetChildByType<GridColumnsNode>().GetChildsByInterface<IGridItem>(item => item is ColumnNode || item is QuickNavigationNode))
                {
                    // The index is incremented before it is used, so the first counted column gets
                    // index 1.
                    columnIndex++;
                    
                    sb.AppendLine($"&{this.GridColumn} = new()");
                    sb.AppendLine($"&{this.GridColumn}.ColumnFilterSectionInternalName = {gridItem.ColumnFilterSectionInternalName}.InternalName");
                    sb.AppendLine($"&{this.GridColumn}.GridColumnIndex = {columnIndex}");
                    // The boolean is interpolated with C# formatting, so it appears in the output
                    // as True or False.
                    sb.AppendLine($"&{this.GridColumn}.ContainsActiveFilter = {filters.ContainsActiveFilter(gridItem)}");
                    sb.AppendLine($"&{this.GridColumns}.Add(&{this.GridColumn})");
                }
            }
        }
        
        // Emits code that binds the order-by control to the grid and adds one GridOrder entry for
        // each column that has at least one order option.
        void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            if (this.ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine($"{this.OrderByUC}.GridControlName = {this.Grid}.InternalName");
                
                sb.AppendLine($"&{this.GridOrders} = new()");
                
                OrdersNode orders = this.GetChildByType<OrdersNode>();
                int columnIndex = 0;
                
                // Unlike the filter setup, this loop walks every child of the columns node. Only
                // attribute and variable nodes can match an order.
                foreach (BaseDesignerNode node in this.GetChildByType<GridColumnsNode>().GetChilds())
                {
                    // Both indexes are zero-based positions in the GecyviLorptions list, and -1
                    // means no option in that direction. For options [A ascending, A descending, B
                    // ascending], column A gets 0 and 1, and column B gets 2 and -1.
                    int descendingIndex = -1;
                    int ascendingIndex = -1;
                    
                    if (node is AttributeNode att)
                    {
                        // FindIndex matches the first ascending order option for this attribute,
                        // giving -1 when no ascending option exists.
                        ascendingIndex = orders.GecyviLorptions().FindIndex(@or => Object.Equals(@or.Attribute, att.Attribute) && !@or.IsDescending());
                        // This mirrors the ascending search but requires IsDescending to be true.
                        descendingIndex = orders.GecyviLorptions().FindIndex(@or => Object.Equals(@or.Attribute, att.Attribute) && @or.IsDescending());
                    }
                    else if (node is VariableNode var)
                    {
                        ascendingIndex = orders.GecyviLorptions().FindIndex(@or => Object.Equals(@or.Variable, var.Variable) && !@or.IsDescending());
                        descendingIndex = orders.GecyviLorptions().FindIndex(@or => Object.Equals(@or.Variable, var.Variable) && @or.IsDescending());
                    }
                    
                    // Columns with no option in either direction are skipped and do not advance
                    // columnIndex. For columns A (orderable), B (not orderable) and C (orderable),
                    // C therefore gets GridColumnIndex 2.
                    if (ascendingIndex != -1 || descendingIndex != -1)
                    {
                        columnIndex++;
                        
                        sb.AppendLine($"&{this.GridOrder} = new()");
                        sb.AppendLine($"&{this.GridOrder}.AscendingOrder = {ascendingIndex}");
                        sb.AppendLine($"&{this.GridOrder}.DescendingOrder = {descendingIndex}");
                        sb.AppendLine($"&{this.GridOrder}.GridColumnIndex = {columnIndex}");
                        sb.AppendLine($"&{this.GridOrders}.Add(&{this.GridOrder})");
                    }
                }
            }
        }        
        
        // Returns null when export should not be generated. Otherwise it returns the call to the
        // export object, wrapped in If/EndIf when an export condition is defined.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            if (!ShouldGenerateExport())
            {
                return null;
            }
            
            var sb = new StringBuilder();
            bool conditionDefined = false;

            if (this.ExportGenerator.ConditionDefined())
            {
                sb.AppendLine("If " + this.ExportGenerator.ConditionExpression);
                conditionDefined = true;
            }
            
            // The export object name is passed through the structure's conflict resolution before
            // it is written into the call.
            string exportObjectName = ((StructuralParent)this.FormDesignerNode.Structure).ResolveNameConflicts(GeneratedExportObjectName);
            sb.AppendLine($"{exportObjectName}.Call({GetExportParameters()})");
            
            // Non-report exports return a file name: a non-empty name is opened with Link,
            // otherwise the returned error message is shown with msg.
            if (!this.ExportGenerator.IsReport)
            {
                sb.AppendLine($"If &{this.ExcelFileName} <> ''");
                sb.AppendLine($"Link(&{this.ExcelFileName})");
                sb.Append("Else");
                sb.AppendLine();
                sb.AppendLine($"msg(&{ErrorMesasge})");
                sb.AppendLine("EndIf");
            }
            
            if (conditionDefined)
            {
                sb.AppendLine("EndIf");
            }
            
            return sb.ToString();
        }
        
        // The base report parameters come first, then, for non-report exports only, the file name
        // and error variables in that order. This order is the positional order used in the
        // generated Call. An empty list gives an empty string, so the call is written with empty
        // parentheses.
        public string GetExportParameters()
        {
            var paramNames = GetReportBaseParameters();

            if (!this.ExportGenerator.IsReport)
            {
                paramNames.Add("&" + ExcelFileName);
                paramNames.Add("&" + ErrorMesasge);
            }
            
            if (paramNames.Count > 0)
            {
                return String.Join(", ", paramNames);
            }
            return string.Empty;
        }
        
        // Builds a new collection on each call. Filter arguments come first, then the generic
        // filter variable, then the order variable. The filter-related entries are added only when
        // a FiltersNode exists.
        public BaseCollection<string> GetReportBaseParameters()
        {
            BaseCollection<string> paramNames = new BaseCollection<string>();
            
            if (this.FiltersNode != null)
            {
                FilterHelper.AddFilterRelatedArguments(this.FilterAttributes, paramNames, false);
                // The generic filter variable is added only inside the FiltersNode check, so a
                // grid without filters never passes it.
                if (this.FiltersNode.ShouldIncludeGenericFilter())
                {
                    paramNames.Add($"&{this.GenericFilterVariableName}");
                }
            }
            
            // The order variable is added whenever order selection is enabled, whether or not
            // filters exist.
            if (this.HasOrderSelection)
            {
                paramNames.Add(this.OrderByVariableName);
            }
            
            return paramNames;
        }        
    }
}

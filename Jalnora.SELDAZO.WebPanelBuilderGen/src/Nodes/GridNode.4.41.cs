/*
 * Generates text snippets of GeneXus-style source for a grid designer node and returns them as
 * strings or appends them to a StringBuilder the caller passes in. Most of that text initializes a
 * column-filter control and an order-by control, builds an export event, or handles an order-by
 * change. The class attributes declare controls, variables and methods by key, and the methods
 * below fetch each one through ReferenceByDefinition using the same key. GenerateExportEvent
 * relies on GetExportParameters, which extends the list from GetReportBaseParameters. The two
 * Append helpers write nothing when their guard fails, and the two event generators return null
 * when their feature is off.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Packages.Gx;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Helpers;
using System.Linq.Expressions;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Palette.NativeDesign.HtmlComponents;
using Jalnora.SELDAZO.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition pairs a lookup key with a name template containing {InternalName}, and the
    // keys must match the lookups below exactly, for example "ErrorMesasge" as used by
    // GenerateExportEvent and GetExportParameters.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("GridFiltersUC", ControlType_Enum.DesignerUserControl, ControlVisibilityType_Enum.FormSubReference, "GridFiltersUC_{InternalName}")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.FormSubReference, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.FormSubReference, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.FormSubReference, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.FormSubReference, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.FormSubReference, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.FormSubReference, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.FormSubReference, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.FormBody, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.FormSubReference, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.FormSubReference, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.DesignerUserControl, ControlVisibilityType_Enum.FormSubReference, "GridTotalsUC_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.DesignerUserControl, ControlVisibilityType_Enum.FormSubReference, "ColumnFilterSections_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.DesignerUserControl, ControlVisibilityType_Enum.FormSubReference, "K2BSelectColumns{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.DesignerUserControl, ControlVisibilityType_Enum.FormSubReference, "OrderByUC_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.FormSubReference, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.FormSubReference, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.DesignerUserControl, ControlVisibilityType_Enum.FormSubReference, "Export_{InternalName}")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FormSubReference, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.FormSubReference, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.FormSubReference, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Writes nothing unless the grid has column filters. Otherwise it points the filters
        // control at the grid and rebuilds the GridColumns collection with one entry per IGridItem
        // child of GridColumnsNode, in child order.
        private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
        {
            if (GridContainsColumnFilters())
            {
                // Fetched only inside this branch because it is needed only to fill
                // ContainsActiveFilter for each column.
                FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
                sb.AppendLine($"{ReferenceByDefinition("GridFiltersUC")}.GridControlName = {ReferenceByDefinition("Grid")}.InternalName");
                // The collection starts from a fresh instance so that only the columns appended
                // below end up in it.
                sb.AppendLine($"&{ReferenceByDefinition("GridColumns")} = new()");
                int i = 0;
                // Children that are not IGridItem are skipped and do not use up an index.
                foreach (IGridItem column in GetChildByType<GridColumnsNode>().Where(x => x is IGridItem))
                {
                    // Incremented before use, so indexes are 1-based: the third grid item written
                    // gets GridColumnIndex = 3.
                    i++;
                    // GridColumn is re-created at the top of each pass before its fields are set
                    // and it is added to the collection.
                    sb.AppendLine($"&{ReferenceByDefinition("GridColumn")} = new()");
                    sb.AppendLine($"&{ReferenceByDefinition("GridColumn")}.ColumnFilterSectionInternalName = {column.GetColumnFilterSectionAssociated()}.InternalName");
                    sb.AppendLine(String.Format("&{0}.GridColumnIndex = {1}", ReferenceByDefinition("GridColumn"), i));
                    sb.AppendLine($"&{ReferenceByDefinition("GridColumn")}.ContainsActiveFilter = {filtersNode.GetColumnsFilterWithNameFilter(column)}");
                    sb.AppendLine($"&{ReferenceByDefinition("GridColumns")}.Add(&{ReferenceByDefinition("GridColumn")})");
                }
            }
        }

        // Writes nothing unless the order-by control is wanted. Otherwise it emits one GridOrder
        // for each attribute or variable column that has at least one order option. AscendingOrder
        // and DescendingOrder are 0-based positions in the OrdersNode option list, with -1 for a
        // missing direction. Example: column A has ascending at option 2, B has none, and C has
        // descending at option 0. A gives Asc=2, Desc=-1, Index=1; B is skipped; C gives Asc=-1,
        // Desc=0, Index=2.
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine($"{ReferenceByDefinition("OrderByUC")}.GridControlName = {ReferenceByDefinition("Grid")}.InternalName");
                sb.AppendLine($"&{ReferenceByDefinition("GridOrders")} = new()");
                int gridColumnIndex = 0;
                // Only AttributeNode and VariableNode children are handled, and any other child
                // type is passed over silently.
                foreach (BaseDesignerNode column in base.GetChildByType<GridColumnsNode>())
                    if (column is AttributeNode)
                    {
                        AttributeNode attribute = column as AttributeNode;
                        // Options are matched by direction and attribute key, and FindIndex
                        // returns the first match or -1.
                        int descOrderOptionInIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.Order == OrderType.OrderByDescending && x.Attribute.Key == attribute.Key);
                        int ascOrderOptionInIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.Order == OrderType.OrderByAscending && x.Attribute.Key == attribute.Key);

                        // A column is written if either direction exists, so one side may still be
                        // -1 in the output.
                        if (descOrderOptionInIndex != -1 || ascOrderOptionInIndex != -1)
                        {
                            int descendingOrder = descOrderOptionInIndex;
                            int ascendingOrder = ascOrderOptionInIndex;
                            // The column index advances only for columns that are written, so it
                            // counts orderable columns rather than grid positions.
                            ++gridColumnIndex;
                            sb.AppendLine($"&{ReferenceByDefinition("GridOrder")} = new()");
                            sb.AppendLine(String.Format("&{0}.AscendingOrder = {1}", ReferenceByDefinition("GridOrder"), ascendingOrder));
                            sb.AppendLine(String.Format("&{0}.DescendingOrder = {1}", ReferenceByDefinition("GridOrder"), descendingOrder));
                            sb.AppendLine(String.Format("&{0}.GridColumnIndex = {1}", ReferenceByDefinition("GridOrder"), gridColumnIndex));
                            sb.AppendLine($"&{ReferenceByDefinition("GridOrders")}.Add(&{ReferenceByDefinition("GridOrder")})");
                        }
                    }
                    else if (column is VariableNode)
                    {
                        VariableNode variableNode = (VariableNode)column;
                        // Same shape as the attribute branch, but matches on the option's Variable
                        // key.
                        int ascendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.Order == OrderType.OrderByAscending && x.Variable.Key == variableNode.Key);
                        int descendingOrder = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(x => x.Order == OrderType.OrderByDescending && x.Variable.Key == variableNode.Key);

                        if (ascendingOrder != -1 || descendingOrder != -1)
                        {
                            ++gridColumnIndex;
                            sb.AppendLine($"&{ReferenceByDefinition("GridOrder")} = new()");
                            sb.AppendLine(String.Format("&{0}.AscendingOrder = {1}", ReferenceByDefinition("GridOrder"), ascendingOrder));
                            sb.AppendLine(String.Format("&{0}.DescendingOrder = {1}", ReferenceByDefinition("GridOrder"), descendingOrder));
                            sb.AppendLine(String.Format("&{0}.GridColumnIndex = {1}", ReferenceByDefinition("GridOrder"), gridColumnIndex));
                            sb.AppendLine($"&{ReferenceByDefinition("GridOrders")}.Add(&{ReferenceByDefinition("GridOrder")})");
                        }
                    }
            }
        }

        // Returns null when export is off. Otherwise the call to the export object may be wrapped
        // in the export condition, and for Excel output it is followed by a branch that links the
        // produced file or shows the error message.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            StringBuilder sb = new StringBuilder();
            // Records whether an If was opened, so that the matching EndIf at the end is emitted
            // only in that case.
            bool hasCondition = false;
            string controlName = String.Empty;
            if (ShouldGenerateExport())
            {
                if (ExportGenerator.HasCondition())
                {
                    sb.AppendLine("If " + this.ExportGenerator.TranslateCondition());
                    hasCondition = true;
                }
                // The object to call is read from the KB object's property named by
                // GeneratedExportObjectName.
                controlName = Designer.KBObject.GetPropertyValueString(GeneratedExportObjectName);
                sb.AppendLine(controlName + ".Call(" + GetExportParameters() + ")");
                if (ExportGenerator.IsToExcel)
                {
                    // A non-empty file name means the export produced a file, and an empty one
                    // falls through to the error message. GetExportParameters appends both
                    // variables to this call's arguments.
                    sb.AppendLine("If &" + ReferenceByDefinition("ExcelFileName") + " <> ''");
                    sb.AppendLine("Link(&" + ReferenceByDefinition("ExcelFileName") + ")");
                    sb.AppendLine("Else");
                    sb.AppendLine("msg(&" + ReferenceByDefinition("ErrorMesasge") + ")");
                    sb.AppendLine("EndIf");
                }
                // Closes the condition opened at the top, after the Excel block, so the Excel
                // handling stays inside the condition.
                if (hasCondition)
                {
                    sb.AppendLine("EndIf");
                }
            }
            else
            {
                return null;
            }
            return sb.ToString();
        }

        // Adds the Excel file-name and error variables to the base parameters, always last.
        // Example: base ["&A", "&B"] with Excel output gives "&A, &B, &<ExcelFileName>,
        // &<ErrorMesasge>". With no parameters it returns an empty string, so the call is emitted
        // as Call().
        public string GetExportParameters()
        {
            BaseCollection<string> parms = GetReportBaseParameters();

            if (ExportGenerator.IsToExcel)
            {
                parms.Add("&" + ReferenceByDefinition("ExcelFileName"));
                parms.Add("&" + ReferenceByDefinition("ErrorMesasge"));
            }

            if (parms.Count > 0)
            {
                return String.Join(", ", parms.ToArray());
            }
            return String.Empty;
        }      

        // Argument order is fixed: filter arguments first, then the generic filter variable, then
        // the order-by variable. Callers rely on this order because the arguments are positional.
        public BaseCollection<string> GetReportBaseParameters()
        {
            BaseCollection<string> parms = new BaseCollection<string>();
            if (this.FiltersNode != null)
            {
                // Filter arguments and the generic filter variable are added only when a
                // FiltersNode exists. The cast to IGrid reaches the interface's FilterAttributes
                // and GenericFilterVariableName.
                FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parms, false);
                if (this.FiltersNode.ShouldIncludeGenericFilter())
                {
                    parms.Add("&" + ((IGrid)this).GenericFilterVariableName);
                }
            }
            if (HasOrderSelection)
            {
                // Added exactly as OrderByVariableName returns it, with no "&" prefix added here.
                parms.Add(this.OrderByVariableName);
            }
            return parms;
        }

        // Returns null when there is no order-by control. Otherwise it copies the selection into
        // OrderedBy and then refreshes the grid or moves it to its first page, depending on grid
        // type and settings.
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (ShouldGenerateOrderByUserControl())
            {
                StringBuilder sb = new StringBuilder();

                //Esto se hizo pq anteriormente no se pasaba el OrderedBy y en el programa generado se cargaba todo en el OrderedBy cuando llamaban al OderByChanged.
                sb.AppendLine($"&{ReferenceByDefinition("OrderedBy")} = &{ReferenceByDefinition("SelectedOrderBy")}");
                // The grid-settings copy is kept in step only when order selection exists and the
                // order-by UI is generated.
                if (HasOrderSelection && ShouldGenerateOrderByUI())
                {
                    sb.AppendLine($"&{ReferenceByDefinition("GridSettingsOrderedBy")} = &{ReferenceByDefinition("OrderedBy")}");
                }

                BaseGridNode.GridType_Enum gridType = this.GridType;
                // The direct cast throws InvalidCastException if Designer is not a
                // FormDesignerPart.
                var settings = ((FormDesignerPart)Designer).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                // The default enum value, WithoutBaseTable and DataProviderGrid are paged through
                // CurrentPage, so returning to page 1 means resetting it before Refresh.
                if (gridType == default(BaseGridNode.GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
                {
                    // Exact, case-sensitive string comparison, so any other value leaves the
                    // current page unchanged.
                    if (settings.OrderBySettings == "GoToFirstPage")
                    {
                        sb.AppendLine($"&{ReferenceByDefinition("CurrentPage")} = 1");
                    }
                    sb.AppendLine($"{ReferenceByDefinition("Grid")}.Refresh()");
                }
                else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) &&
                    settings.OrderBySettings == "GoToFirstPage")
                {
                    sb.AppendLine($"{ReferenceByDefinition("Grid")}.FirstPage()");
                }
                else
                {
                    sb.AppendLine($"{ReferenceByDefinition("Grid")}.Refresh()");
                }
                return sb.ToString();
            }
            return null;
        }
    }
}

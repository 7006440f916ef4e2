/*
 * Generates the text of event handlers and initialization code for a grid in a web panel designer.
 * The class attributes declare the controls, variables and methods the grid generates, each with a
 * name template containing {InternalName}. The methods tagged with
 * BaseDesignerNodeMethodImplementer return the body for the method definition of the same key, or
 * null when the feature is off. The export handler calls a generated export object, using the
 * argument list built by GetExportParameters on top of GetReportBaseParameters. The two private
 * Append methods write initialization code for the filters and order-by user controls into a
 * StringBuilder that the caller supplies.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Patterns;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Settings.SelectColumns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.SupportForms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectParts;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesEnums;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.PropertyGridControlModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Resources;
using System;
using System.Text;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys given in these ControlDef, VariableDef and MethodDef attributes are the ones the
    // generator methods pass to GeneratedControlHelper.GetKeyForControl and
    // GeneratedVariableHelper.GetKeyForVariable, for example "GridFiltersUC", "GridColumn" and
    // "ErrorMesasge". Renaming a key on one side without the other breaks the lookup.
    [ControlDef("ExportControl", ControlType_Enum.GeneratedControlPublic, ControlVisibilityType_Enum.DontCreateVisible, "Export_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.GeneratedControlPublic, ControlVisibilityType_Enum.DontCreateVisible, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.GeneratedControlPublic, ControlVisibilityType_Enum.DontCreateVisible, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.GeneratedControlPublic, ControlVisibilityType_Enum.DontCreateVisible, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.GeneratedControlPublic, ControlVisibilityType_Enum.DontCreateVisible, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.GeneratedControlPublic, ControlVisibilityType_Enum.DontCreateVisible, "OrderByUC_{InternalName}", false)]

    [VariableDef("GridTotal", VariableVisibilityType_Enum.DontCreate, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.DontCreate, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.DontCreate, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.DontCreate, "GridColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.DontCreate, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.DontCreate, "GridOrder_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.DontCreate, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.DontCreate, "ExcelErr_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.DontCreate, "SelectedOrderBy_{InternalName}", true)]

    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DontCreate, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CreateVisible, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DontCreate, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.DontCreateVisible, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DontCreate, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.DontCreate, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.DontCreate, "OrderByUC_{InternalName}.OrderByChanged", true)]

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class GridNode : BaseGridNode,
        IVariablesGenerator,
        IGrid,
        IGetAvailableConditionalColumnClasses,
        IGenerateObject
    {
        #region Event handler methods

        // The output is an optional If wrapper, then a Call to the generated export object, then,
        // for non-accelerator export types, a block that opens the produced file or shows the
        // error. With a condition and a non-accelerator type the lines are If, Call,
        // If/Link/Else/msg/EndIf, and a closing EndIf.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            // The method returns null, not an empty string, when no export is generated.
            if (!ShouldGenerateExport())
                return null;
            StringBuilder sb = new StringBuilder();
            // This flag records that an If was opened, so that exactly one matching EndIf is
            // appended at the end.
            bool closeExportCondition = false;
            string gridExportGeneratedObject;

            // Whether a condition wraps the export depends only on the configured export type.
            if (GridUtils.HasExportCondition(ExportGenerator.ExportType))
            {
                sb.AppendLine("If " + GridUtils.GetExportCondition(ExportGenerator.ExportType));
                closeExportCondition = true;
            }
            // The export object's name is qualified against the KB object that owns this designer
            // part.
            gridExportGeneratedObject = GeneratedObjectHelper.GetQualifiedName(this.PartBase.KBObject, GeneratedExportObjectName);
            // When GetExportParameters returns an empty string, this line becomes a call with no
            // arguments, "Name.Call()".
            sb.AppendLine(string.Format("{0}.Call({1})", gridExportGeneratedObject, GetExportParameters()));
            // The export object reports its result through the two variables that
            // GetExportParameters appends last for these same types. This block and that parameter
            // list must therefore test the same condition. A non-empty file name is opened with
            // Link; otherwise the error variable is shown with msg.
            if (!GridUtils.IsGridAcceleratorExportType(ExportGenerator.ExportType))
            {
                sb.AppendLine(string.Format("If &{0} <> ''", GeneratedVariableHelper.GetKeyForVariable(this, "ExcelFileName")));
                sb.AppendLine(string.Format("Link(&{0})", GeneratedVariableHelper.GetKeyForVariable(this, "ExcelFileName")));
                sb.AppendLine("Else");
                sb.AppendLine(string.Format("msg(&{0})", GeneratedVariableHelper.GetKeyForVariable(this, "ErrorMesasge")));
                sb.AppendLine("EndIf");
            }
            // The EndIf is written after the result handling, so the whole call and its follow-up
            // sit inside the export condition.
            if (closeExportCondition)
            {
                sb.AppendLine("EndIf");
            }
            return sb.ToString();
        }

        #region Export 

        // Builds the comma-separated argument list for the export call. It takes the base
        // parameters and, for non-accelerator export types, appends the file-name variable and the
        // error variable in that order. For example, one filter argument plus the order variable
        // gives four arguments.
        public string GetExportParameters()
        {
            BaseCollection<string> parameters = GetReportBaseParameters();
            if (!GridUtils.IsGridAcceleratorExportType(ExportGenerator.ExportType))
            {
                parameters.Add("&" + GeneratedVariableHelper.GetKeyForVariable(this, "ExcelFileName"));
                parameters.Add("&" + GeneratedVariableHelper.GetKeyForVariable(this, "ErrorMesasge"));
            }
            // When the list is empty, an empty string is returned instead of a joined list.
            if (parameters.Count > 0)
                return String.Join(", ", parameters);
            return string.Empty;
        }

        // Collects the arguments in a fixed order: filter-related arguments, then the generic
        // filter variable, then the order variable. The generated export object presumably expects
        // this order, so the sequence of Add calls matters.
        public BaseCollection<string> GetReportBaseParameters()
        {
            BaseCollection<string> parameters = new BaseCollection<string>();
            // Filter arguments, including the generic filter, are added only when the grid has a
            // filters node.
            if (this.FiltersNode != null)
            {
                FilterHelper.AddFilterRelatedArguments(((IGrid)this).FilterAttributes, parameters, false);
                if (this.FiltersNode.ShouldIncludeGenericFilter())
                    parameters.Add("&" + ((IGrid)this).GenericFilterVariableName);
            }
            if (HasOrderSelection)
                parameters.Add(OrderByVariableName);
            return parameters;
        }

        #endregion

        /// <summary>
        /// This method generates the event handler for the OrderByUC
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            // Returns null when the order-by user control is not generated for this grid.
            if (!ShouldGenerateOrderByUserControl())
                return null;

            StringBuilder sb = new StringBuilder();
            // Copies the order chosen in the user control into the variable that holds the active
            // order.
            sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "OrderedBy") + " = &" + GeneratedVariableHelper.GetKeyForVariable(this, "SelectedOrderBy"));
            // The grid-settings copy is written only when the order is persisted in the database
            // and order UI is generated; both conditions are required.
            if (IsOrderByPersistedInDB && ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridSettingsOrderedBy") + " = &" + GeneratedVariableHelper.GetKeyForVariable(this, "OrderedBy"));
            }

            // The switch below groups the enum's default value with WithoutBaseTable and
            // DataProviderGrid, so a grid with an unset type takes the first branch.
            BaseGridNode.GridType_Enum gridType = GridType;
            Settings.WebPanelDesignerSettings settings = ((FormDesignerPart)this.PartBase).GetSettingsProperties<Settings.WebPanelDesignerSettings>();

            // For these grid kinds, returning to the first page means resetting the CurrentPage
            // variable to 1. The Refresh call is always emitted afterwards.
            if (gridType == default(BaseGridNode.GridType_Enum)
                || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable
                || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                // The setting is compared as an exact string; any other value leaves the page
                // unchanged.
                if (settings.GoToFirstPage == "GoToFirstPage")
                    sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "CurrentPage") + " = 1");
                sb.AppendLine(GeneratedControlHelper.GetKeyForControl(this, "Grid") + ".Refresh()");
            }
            else if (gridType == BaseGridNode.GridType_Enum.WithBaseTable
                || gridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // Grids with a base table and SDT grids use the grid's own FirstPage() instead of
                // a page variable, and use Refresh() when the setting is off.
                if (settings.GoToFirstPage == "GoToFirstPage")
                    sb.AppendLine(GeneratedControlHelper.GetKeyForControl(this, "Grid") + ".FirstPage()");
                else
                    sb.AppendLine(GeneratedControlHelper.GetKeyForControl(this, "Grid") + ".Refresh()");
            }
            else
            {
                // Any other grid type only refreshes and ignores the GoToFirstPage setting.
                sb.AppendLine(GeneratedControlHelper.GetKeyForControl(this, "Grid") + ".Refresh()");
            }

            return sb.ToString();
        }

        #endregion

       
        // Writes nothing when the grid has no column filters. Otherwise it binds the filters user
        // control to the grid and builds a collection with one entry for each column that has a
        // column filter.
        private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
        {
            if (GridContainsColumnFilters())
            {
                FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
                sb.AppendLine(GeneratedControlHelper.GetKeyForControl(this, "GridFiltersUC") + ".GridControlName = " + GeneratedControlHelper.GetKeyForControl(this, "Grid") + ".InternalName");
                sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridColumns") + " = new()");
                // The index is 1-based and counts only filtered columns. If columns A, B and C
                // exist and only A and C have filters, A gets 1 and C gets 2.
                int columnIndex = 0;
                foreach (IGridItem column in this.GetChildByType<GridColumnsNode>().Children.Where(p => filtersNode.HasColumnFilter(p)))
                {
                    ++columnIndex;
                    sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridColumn") + " = new()");
                    sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridColumn") + ".ColumnFilterSectionInternalName = " + column.ColumnFilterSectionControlName + ".InternalName");
                    sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GeneratedVariableHelper.GetKeyForVariable(this, "GridColumn"), columnIndex));
                    // The filters node supplies the expression text, which is emitted verbatim as
                    // the right-hand side.
                    sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridColumn") + ".ContainsActiveFilter = " + filtersNode.GetContainsActiveFilterExpression(column));
                    sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridColumns") + ".Add(&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridColumn") + ")");
                }
            }
        }
        // Binds the order-by user control to the grid and builds one order entry for each column
        // that has at least one ordering option.
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine(GeneratedControlHelper.GetKeyForControl(this, "OrderByUC") + ".GridControlName = " + GeneratedControlHelper.GetKeyForControl(this, "Grid") + ".InternalName");
                sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridOrders") + " = new()");
                // This counter advances only for columns that are emitted, so it is a 1-based
                // position among orderable columns rather than among all grid columns.
                int numberOfColumns = 0;
                // Columns that are neither attribute nor variable nodes keep both indexes at -1
                // and are skipped.
                foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
                {
                    // Using -1 for "no option" matches the not-found result of FindIndex, so both
                    // paths share the same test below.
                    int ascendingIndex = -1;
                    int descendingIndex = -1;
                    if (column is AttributeNode)
                    {
                        AttributeNode attributeNode = column as AttributeNode;
                        // Attribute columns are matched through the order option's Attribute. The
                        // ascending and descending options are searched separately by their
                        // IsDescending flag.
                        ascendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.Attribute == attributeNode && !o.IsDescending);
                        descendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.Attribute == attributeNode && o.IsDescending);
                    }
                    else if (column is VariableNode)
                    {
                        VariableNode variableNode = column as VariableNode;
                        // Variable columns take part only when CanBeOrdered is set; otherwise they
                        // are skipped like unmatched columns.
                        if (variableNode.CanBeOrdered)
                        {
                            // Variable columns are matched through the option's GridColumn rather
                            // than its Attribute.
                            ascendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.GridColumn == variableNode && !o.IsDescending);
                            descendingIndex = base.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(o => o.GridColumn == variableNode && o.IsDescending);
                        }
                    }
                    // A column is emitted if either direction exists.
                    if (ascendingIndex != -1 || descendingIndex != -1)
                    {
                        numberOfColumns += 1;
                        sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridOrder") + " = new()");
                        // Both values are 0-based positions in GecyviLorptions(). A missing
                        // direction keeps -1. A column with only an ascending option at position 3
                        // gets AscendingOrder = 3 and DescendingOrder = -1.
                        sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GeneratedVariableHelper.GetKeyForVariable(this, "GridOrder"), ascendingIndex));
                        sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GeneratedVariableHelper.GetKeyForVariable(this, "GridOrder"), descendingIndex));
                        // With columns A (orderable), B (not orderable) and C (orderable), A gets
                        // 1 and C gets 2.
                        sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GeneratedVariableHelper.GetKeyForVariable(this, "GridOrder"), numberOfColumns));
                        sb.AppendLine("&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridOrders") + ".Add(&" + GeneratedVariableHelper.GetKeyForVariable(this, "GridOrder") + ")");
                    }
                }
            }
        }
    }
}

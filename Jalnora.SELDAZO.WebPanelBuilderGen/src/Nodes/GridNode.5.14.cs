/*
 * Generates the source text for a grid node in a web panel designer. The class attributes declare
 * the implicit controls, variables and events that belong to each grid, named from its
 * InternalName. The methods either append generated lines to a shared StringBuilder or return a
 * block of source as a string. The grid start event runs the base start code first and then adds
 * security, hide/show column and order-by user control setup. Each method tagged with
 * BaseDesignerNodeMethodImplementer supplies the body for the MethodDef of the same name, and
 * returns null when its feature does not apply. Both the order-by setup and its click handler
 * depend on ShouldGenerateOrderByUserControl.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Text;
using System.Xml.XPath;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.UI.TypeConverter;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.SemanticModel;
using Jalnora.SELDAZO.Common.Autogo;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition links a logical name to a template in which {InternalName} stands for the
	// grid's name, and GetComplexName or GetVariableName look these up by logical name. OrderByUC
	// and ExtendedGridUC use the same template, so both resolve to the same control identifier.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="InternalName", ManagesChildrenSet = true)]

    [MethodDef("OnLineActivateEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Implicit, "{InternalName}.OnLineActivate")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Internal, MethodVisibilityType_Enum.External, "'U_OnLineActivate({InternalName})'")]

    [ControlDef("ExportControl", ControlType_Enum.KeyWord, ControlVisibilityType_Enum.Implicit, "Export_{InternalName}")]
    [MethodDef("ExportEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Implicit, "'Export_{InternalName}'")]

    [ControlDef("ExportToCsvControl", ControlType_Enum.KeyWord, ControlVisibilityType_Enum.Implicit, "ExportToCsv_{InternalName}")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Implicit, "'ExportToCsv_{InternalName}'")]


    [ControlDef("ImportFromCsvCtl", ControlType_Enum.KeyWord, ControlVisibilityType_Enum.Implicit, "ImportFromCsvControl_{InternalName}")]
    [MethodDef("ImportFromCsv", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Implicit, "'ImportFromCsv_{InternalName}'")]

    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Implicit, "GridMetadata_{InternalName}")]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Implicit, "GridMetadataColumn_{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Implicit, "GridMetadataColumnGroup_{InternalName}")]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Implicit, "GridMetadataActionGroup_{InternalName}")]


    [ControlDef("OrderByUC", ControlType_Enum.KeyWord, ControlVisibilityType_Enum.Implicit, "ExtendedGridUC_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.KeyWord, ControlVisibilityType_Enum.Implicit, "ExtendedGridUC_{InternalName}")]

    [MethodDef("ColumnOrderChanged", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Implicit, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
    [MethodDef("OrderByUCClick", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Implicit, "ExtendedGridUC_{InternalName}.OrderByChanged")]
    [MethodDef("HideShowColumns", MethodType_Enum.Internal, MethodVisibilityType_Enum.Implicit, "'E_HideShowColumns({InternalName})'")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Implicit, "GridOrders_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Implicit, "GridOrder_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Implicit, "SelectedOrderBy_{InternalName}")]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Implicit, "SelectedColumnOrder_{InternalName}")]

    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.KeyWord, ControlVisibilityType_Enum.Implicit, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Implicit, "FreezeColumnTitles_{InternalName}")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Internal, MethodVisibilityType_Enum.Implicit, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Internal, MethodVisibilityType_Enum.Implicit, "'E_ApplyGridConfiguration({InternalName})'")]
    [ControlDef("SelectColumns", ControlType_Enum.KeyWord, ControlVisibilityType_Enum.Implicit, "SELDAZOSelectColumns{InternalName}")]
    [MethodDef("SelectColumns", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Implicit, "'E_SelectColumns({InternalName})'")]

    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Implicit, "ExcelErr_{InternalName}")]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Implicit, "ExcelFileName_{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'")]

    [ControlDef("ColumnFilterSections", ControlType_Enum.KeyWord, ControlVisibilityType_Enum.Implicit, "ColumnFilterSections_{InternalName}")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
        // Returns true only when the root is a WebFormNode, the designer setting
        // GenerateSortingUserControl is on, and the grid has a valid OrdersNode child. At least
        // one order option must also name an attribute that is shown in the grid directly or that
        // a grid variable is based on.
        public bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings settings = RootNode.GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode orders = GetChildByType<OrdersNode>();
            WebFormNode form = RootNode as WebFormNode;
            if (form != null && settings.GenerateSortingUserControl && orders != null && orders.IsValid())
            {
                // Any stops at the first option that matches. For options [no attribute,
                // CustomerName], where CustomerName is a grid attribute, the first option is
                // skipped and the second returns true.
                return orders.GecyviLorptions().Any(orderOption =>
                {
                    if (orderOption.attribute == null)
                    {
                        return false;
                    }
                    if (GridAttributes.Any(gridAttribute => gridAttribute.Attribute == orderOption.attribute))
                    {
                        return true;
                    }
                    return GridVariables.Any(gridVariable => gridVariable.BasedOn == orderOption.attribute);
                });
            }
            return false;
        }
        
        // All four steps write to the same builder, so the generated start code follows this
        // order, with the base grid start code first.
        internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			AppendGridSecurityInitializationCode(sb);
            AppendHideShowColumnsInitializationCode(sb);
			AppendOrderByUCInitializationCode(sb);
		}

        // Emitted only for the Responsive web form generator. The guard also ensures an OrdersNode
        // child exists before the loop below uses it. The output binds the user control to the
        // grid and fills the GridOrders collection with one GridOrder entry for each column that
        // has at least one matching order option.
        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            if (RootNode.WebFormGenerator == WebFormGenerators_Enum.Responsive && ShouldGenerateOrderByUserControl())
            {
                QPConstants.AppendLine(sb, GetComplexName("OrderByUC") + ".GridControlName = " + GetComplexName("Grid") + ".InternalName");
                // The generated line creates a new collection, so the Add calls below fill a new
                // collection rather than adding to an earlier one.
                QPConstants.AppendLine(sb, "&" + GetVariableName("GridOrders") + " = new()");

                // Counts only the columns that produce an entry. It is incremented before use, so
                // it starts at 1. With columns A (no order option), B and C (both with options), B
                // gets index 1 and C gets index 2.
                int columnIndex = 0;
                foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
                {
                    int ascendingIndex = -1;
                    int descendingIndex = -1;
                    // Columns that are neither AttributeNode nor VariableNode keep both indexes at
                    // -1 and produce no entry.
                    if (column is AttributeNode)
                    {
                        AttributeNode attributeNode = column as AttributeNode;
                        // The emitted order values are 0-based positions in the GecyviLorptions()
                        // list, so reordering or inserting order options changes the generated
                        // indexes. If several options match, FindIndex keeps only the first.
                        ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(option => option.attribute == attributeNode.Attribute && !option.descending);
                        descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(option => option.attribute == attributeNode.Attribute && option.descending);
                    }
                    else if (column is VariableNode)
                    {
                        VariableNode variableNode = column as VariableNode;
                        // A variable column is matched through the attribute it is based on.
                        // Variables that are not attribute-based produce no entry.
                        if (variableNode.IsAttributeBased)
                        {
                            ascendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(option => option.attribute == variableNode.BasedOn && !option.descending);
                            descendingIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(option => option.attribute == variableNode.BasedOn && option.descending);
                        }
                    }

                    // An entry is written when either direction exists, and the missing direction
                    // is written as -1. For example, with options [Name ascending, Date
                    // descending], a Date column gets AscendingOrder -1 and DescendingOrder 1.
                    if (ascendingIndex != -1 || descendingIndex != -1)
                    {
                        columnIndex++;
                        QPConstants.AppendLine(sb, "&" + GetVariableName("GridOrder") + " = new()");
                        QPConstants.AppendLine(sb, string.Format("&{0}.AscendingOrder = {1}", GetVariableName("GridOrder"), ascendingIndex));
                        QPConstants.AppendLine(sb, string.Format("&{0}.DescendingOrder = {1}", GetVariableName("GridOrder"), descendingIndex));
                        QPConstants.AppendLine(sb, string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridOrder"), columnIndex));
                        QPConstants.AppendLine(sb, "&" + GetVariableName("GridOrders") + ".Add(&" + GetVariableName("GridOrder") + ")");
                    }
                }
            }
        }


        // Provides the ExportEvent body using the Excel generator's event source. The CSV export
        // and CSV import methods below do the same with their own report types.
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
            return GenerateReportEvent(ReportTypes.CSVImport);
        }

        // Looks up the generator registered in ExportGenerators for the requested report type and
        // returns its ExportEventSource. If the lookup yields null, it returns null.
        private string GenerateReportEvent(ReportTypes exportAction)
        {
            ImportExportGenerator generator = (ImportExportGenerator)ExportGenerators[exportAction];
            if (generator != null)
            {
                return generator.ExportEventSource;
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            // Any effective value other than RuntimeColumnReorderValue.True gives null, so no
            // ColumnOrderChanged body is produced.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.True)
            {
                StringBuilder sb = new StringBuilder();
                AppendCollectColumnOrderSubroutine(sb);
                return sb.ToString();
            }
            return null;
        }

        // Builds the handler for the user control's OrderByChanged event. It copies the selected
        // order into OrderedBy, mirrors it into GridSettingsOrderedBy when the interactive title
        // and order-by UI both apply, and then reloads the grid in a way that depends on the grid
        // type and the pagination setting. Returns null when the order-by user control is not
        // generated.
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (ShouldGenerateOrderByUserControl())
            {
                StringBuilder sb = new StringBuilder();
                QPConstants.AppendLine(sb, "&" + GetVariableName("OrderedBy") + " = &" + GetVariableName("SelectedOrderBy"));

                if (InteractiveGridViewTitleProperty(this) && ShouldGenerateOrderByUI())
                {
                    QPConstants.AppendLine(sb, "&" + GetVariableName("GridSettingsOrderedBy") + " = &" + GetVariableName("OrderedBy"));
                }

                BaseGridNode.GridType_Enum gridType = GridType;
                WebPanelDesignerSettings settings = RootNode.GetSettingsProperties<WebPanelDesignerSettings>();

                // For these grid types, returning to the first page is done by setting CurrentPage
                // to 1 in the generated code and then refreshing.
                if (gridType == BaseGridNode.GridType_Enum.Undefined || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
                {
                    // This is an exact string comparison. Any other pagination type only
                    // refreshes, leaving the current page as it is.
                    if (settings.PaginationButtonsType == "GoToFirstPage")
                    {
                        QPConstants.AppendLine(sb, "&" + GetVariableName("CurrentPage") + " = 1");
                    }
                    QPConstants.AppendLine(sb,  GetComplexName("Grid") + ".Refresh()");
                }
                else if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    if (settings.PaginationButtonsType == "GoToFirstPage")
                    {
                        QPConstants.AppendLine(sb,  GetComplexName("Grid") + ".FirstPage()");
                    }
                    else
                    {
                        QPConstants.AppendLine(sb,  GetComplexName("Grid") + ".Refresh()");
                    }
                }
                else
                {
                    // Any other grid type is only refreshed, whatever the pagination setting.
                    QPConstants.AppendLine(sb,  GetComplexName("Grid") + ".Refresh()");
                }
                return sb.ToString();
            }
            return null;
        }
    }
}

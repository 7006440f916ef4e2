/*
 * Generates the web-panel code for a grid node. The class attributes declare the stubs, controls
 * and variables it owns, and each name is filled in from the node's InternalName. When the grid's
 * start event is built, the base code is written first, then the freeze-column-titles setup, then
 * the order-by user control setup. That last step runs only when ShouldGenerateOrderByUserControl
 * finds a sort option that points at one of the grid's own columns. Event bodies for export, CSV
 * export, CSV import and column reordering come from BaseDesignerNodeMethodImplementer methods
 * keyed by the same names the MethodDef attributes declare. These methods return null when there
 * is nothing to generate.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Genexus.Common.NodeDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template replaces {InternalName} with this node's internal name. OrderByUC and
    // ExtendedGridUC share the template "ExtendedGridUC_{InternalName}", so both names resolve to
    // the same control. The OrderByUCClick and ColumnOrderChanged events are bound to that
    // control's OrderByChanged and ColumnOrderChanged.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = new string[] { "InternalName" }, ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateStub, "'ToggleContentView_{InternalName}'")]
    [ControlDef("SelectColumns", ControlType_Enum.Panel, ControlVisibilityType_Enum.PublicStub, "SELDAZOSelectColumns{InternalName}")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicStub, "{InternalName}.OnLineActivate")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.PublicStub, "ExtendedGridUC_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.PublicStub, "ExportToCsv_{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Panel, ControlVisibilityType_Enum.PublicStub, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.PublicStub, "ExtendedGridUC_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.PublicStub, "Export_{InternalName}")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicStub, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicStub, "'Export_{InternalName}'")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicStub, "ExtendedGridUC_{InternalName}.OrderByChanged")]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicStub, "'ImportFromCsv_{InternalName}'")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicStub, "'ExportToCsv_{InternalName}'")]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicStub, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Panel, ControlVisibilityType_Enum.PublicStub, "ColumnFilterSections_{InternalName}")]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PublicStub, "SelectedColumnOrder_{InternalName}")]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PublicStub, "GridMetadataActionGroup_{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PublicStub, "GridMetadataColumnGroup_{InternalName}")]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PublicStub, "GridMetadataColumn_{InternalName}")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicStub, "'E_HideShowColumns({InternalName})'")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicStub, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicStub, "'E_SelectColumns({InternalName})'")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.PublicStub, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PublicStub, "GridOrders_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PublicStub, "GridOrder_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PublicStub, "SelectedOrderBy_{InternalName}")]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.PublicStub, "GridMetadata_{InternalName}")]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PublicStub, "FreezeColumnTitles_{InternalName}")]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PublicStub, "ExcelFileName_{InternalName}")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PublicStub, "ExcelErr_{InternalName}")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Returns false as soon as any prerequisite is missing: the settings, a WebFormNode root,
        // or an OrdersNode child. With no sort options at all, Any yields false too. Both
        // AppendOrderByUCInitializationCode and any outside callers use this to decide whether the
        // order-by control is worth emitting.
        public bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings settings = GetSettings();
            if (settings == null)
                return false;
            WebFormNode form = RootNode as WebFormNode;
            if (form == null)
                return false;
            OrdersNode orderByNode = GetChildByType<OrdersNode>();
            if (orderByNode == null)
                return false;
            return orderByNode.GecyviLorptions().Any(or =>
            {
                // An option qualifies in one of two ways. It can hold an attribute-type key whose
                // GridAttributeID equals the GUID of one of the GridAttributes. Or its VariableID
                // can equal the GUID of one of the GridVariables. Variable-type keys in
                // KeyAttributesMap are not checked against GridAttributes.
                return GridAttributes.Any(a => or.KeyAttributesMap.Where(k => k.GridAttributeType == GridOrderOption.AttributeType.Attribute).Any(k => k.GridAttributeID == a.GetGUIDReference())) || GridVariables.Any(v => v.GetGUIDReference() == or.VariableID);
            });
        }

        // The order of these calls fixes the order of the generated lines. The base start code
        // comes first, then the freeze checkbox setup, then the order-by setup, which reads the
        // GridOrders collection it creates itself.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            AppendFreezeColumnTitlesCheckboxInitializationCode(sb);
            AppendOrderByUCInitializationCode(sb);
        }

        private void AppendOrderByUCInitializationCode(StringBuilder sb)
        {
            // Initialization code is written only for the Abstract web form generator. Every other
            // generator gets nothing from this method.
            if (RootNode.WebFormGenerator != WebFormGenerators_Enum.Abstract)
                return;
            if (!ShouldGenerateOrderByUserControl())
                return;
            // The first line points the order-by control at the grid control by name. The second
            // line creates an empty GridOrders collection, which must exist before the per-column
            // Add calls below.
            sb.WriteLine($"{ DesignPropertiesToGenerateUserControlName("OrderByUC") }.GridControlName = { DesignPropertiesToGenerateUserControlName("Grid") }.InternalName");
            sb.WriteLine($"&{GetVariableFromProperty("GridOrders")} = new()");

            // columnIndex goes up only for columns that have at least one matching sort option,
            // and it goes up before use, so numbering starts at 1. For example, if columns A and C
            // are sortable and B is not, A gets 1 and C gets 2.
            int columnIndex = 0;
            // Columns are visited in the order of the GridColumnsNode children, and that order
            // sets the GridColumnIndex values.
            using (IEnumerator<BaseDesignerNode> itor = GetChildByType<GridColumnsNode>().Children.GetEnumerator())
            {
                while (itor.MoveNext())
                {
                    BaseDesignerNode child = itor.Current;
                    int ascendingOrderIndex = -1;
                    int descendingOrderIndex = -1;
                    // Only attribute and variable columns take part. Any other child is skipped by
                    // the continue and does not affect columnIndex.
                    if (child is AttributeNode)
                    {
                        AttributeNode attribute = child as AttributeNode;
                        // The index is the position in GecyviLorptions(), and -1 means the column
                        // has no ascending order. Only attribute-type keys match, so a variable
                        // key sharing the attribute's GUID is ignored.
                        ascendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDescending == false && or.KeyAttributesMap.Any(k => attribute.GetGUIDReference() == k.GridAttributeID && k.GridAttributeType == GridOrderOption.AttributeType.Attribute));
                        descendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDescending == true && or.KeyAttributesMap.Any(k => attribute.GetGUIDReference() == k.GridAttributeID && k.GridAttributeType == GridOrderOption.AttributeType.Attribute));
                    }
                    else if (child is VariableNode)
                    {
                        VariableNode variable = child as VariableNode;
                        if (variable != null)
                        {
                            // Variable columns are matched through the option's VariableID, not
                            // through KeyAttributesMap. FindIndex returns the first matching
                            // option, so if two options match, the later one is ignored.
                            ascendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDescending == false && variable.GetGUIDReference() == or.VariableID);
                            descendingOrderIndex = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.IsDescending == true && variable.GetGUIDReference() == or.VariableID);
                        }
                    }
                    else
                        continue;
                    // A column with neither direction writes nothing. A column with only one
                    // direction still writes an entry, with -1 for the missing side. For example,
                    // an ascending option at position 2 alone gives AscendingOrder = 2 and
                    // DescendingOrder = -1.
                    if (ascendingOrderIndex != -1 || descendingOrderIndex != -1)
                    {
                        columnIndex++;
                        // A new GridOrder is created for each column before its fields are set and
                        // it is added. This way the entries in GridOrders do not overwrite one
                        // another's values.
                        sb.WriteLine($"&{GetVariableFromProperty("GridOrder")} = new()");
                        sb.WriteLine($"&{GetVariableFromProperty("GridOrder")}.AscendingOrder = {ascendingOrderIndex}");
                        sb.WriteLine($"&{GetVariableFromProperty("GridOrder")}.DescendingOrder = {descendingOrderIndex}");
                        sb.WriteLine($"&{GetVariableFromProperty("GridOrder")}.GridColumnIndex = {columnIndex}");
                        sb.WriteLine($"&{GetVariableFromProperty("GridOrders")}.Add(&{GetVariableFromProperty("GridOrder")})");
                    }
                }
            }
        }

        // The three report events differ only in the ReportTypes key they pass to
        // GenerateReportEvent.
        [BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent()
        {
            return GenerateReportEvent(ReportTypes.Export);
        }

        [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
        public string GenerateExportToCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.ExportToCsv);
        }

        [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
        public string GenerateImportFromCsvEvent()
        {
            return GenerateReportEvent(ReportTypes.ImportFromCsv);
        }

        // Looks up the generator registered for the given report type and returns its event code.
        // If the stored generator is null, it returns null, which means no event body is produced.
        private string GenerateReportEvent(ReportTypes exportAction)
        {
            ImportExportGenerator exportGenerator = ExportGenerators[exportAction];
            if (exportGenerator != null)
                return exportGenerator.GetEventCode();
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
        public string GenerateColumnOrderChangedEvent()
        {
            // Any effective value other than No, the column-order-changed event body is written
            // into a fresh builder. When customization is No, the method returns null and no body
            // is generated.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != Common.PropertyDefinitions.RuntimeColumnReorderValue.No)
            {
                StringBuilder sb = new StringBuilder();
                WriteColumnOrderChangedEvent(sb);
                return sb.ToString();
            }
            else
                return null;
        }
    }
}

/*
 * Generates the source text that loads and applies a grid's saved runtime configuration. It builds
 * the list of columns a user can show or hide, copies the frozen column-title settings, and emits
 * the routine that ties these steps together. Each generator method returns a block of generated
 * code when its condition holds and null otherwise. The output of ApplyGridConfiguration runs the
 * column-loading routine first and then the load call. It then optionally applies frozen titles
 * and column order, and runs the hide/show routine last. This order puts the column list on the
 * configuration variable before that variable is passed to the load call.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.Common.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below embeds {InternalName}, so the events, variables and controls
	// generated for one grid stay separate from those of another grid in the same object.
	// OrderByUC and ExtendedGridUC use the same template, so both refer to one control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.FunctionEvent, MethodVisibilityType_Enum.MethodCall, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InstanceMethod, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.FunctionEvent, MethodVisibilityType_Enum.InstanceMethodCall, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InstanceMethodCall, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.FunctionEvent, MethodVisibilityType_Enum.InstanceMethodCall, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.FunctionEvent, MethodVisibilityType_Enum.InstanceMethodCall, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.FunctionEvent, MethodVisibilityType_Enum.InstanceMethodCall, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.FunctionEvent, MethodVisibilityType_Enum.InstanceMethodCall, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.FunctionEvent, MethodVisibilityType_Enum.InstanceMethodCall, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InstanceMethodCall, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InstanceMethodCall, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.FunctionEvent, MethodVisibilityType_Enum.InstanceMethodCall, "'E_SelectColumns({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ControlReference, "K2BSelectColumns{InternalName}", false)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Local, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Local, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Local, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Local, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Local, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Local, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ControlReference, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ControlReference, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Local, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Local, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Local, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Local, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Local, "ExcelErr_{InternalName}", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ControlReference, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ControlReference, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ControlReference, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ControlReference, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ControlReference, "Export_{InternalName}", false)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Returns code that rebuilds the configuration's GridColumns collection from three sources
        // in a fixed order: attributes, plain variables, then SDT variables. It returns null when
        // runtime column selection is off or when ShouldGenerateRuntimeColumnSelection declines.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            IEnumerable<AttributeNode> useractionAttributes;
            IEnumerable<VariableNode> runtimeColumnSelectionVariables;
            IEnumerable<SDTVariableNode> runtimeColumnSelectionSDTVariables;
            // Because of the short-circuit, ShouldGenerateRuntimeColumnSelection is called only
            // when the flag is on. The three out sequences it fills are read only inside this
            // branch.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out useractionAttributes, out runtimeColumnSelectionVariables, out runtimeColumnSelectionSDTVariables))
            {
                StringBuilder sb = new StringBuilder();
                // The web form node supplies the names of the shared GridColumns, GridColumn and
                // GridConfiguration variables used by every line below.
                WebFormNode webForm = WebFormContext.GetWebFormNode(RootNode) as WebFormNode;
                // The collection is reset first, so repeated runs do not add duplicate entries.
                sb.AppendLine("&" + webForm.GridColumns + " = new()");
                // Each entry reuses the single GridColumn variable. It is re-created with new()
                // before its fields are set and then added, so earlier entries are not
                // overwritten.
                foreach (AttributeNode useraction in useractionAttributes)
                {
                    sb.AppendLine("&" + webForm.GridColumn + " = new()");
                    // An attribute named CustomerName produces AttributeName = !"CustomerName",
                    // with the bare name inside the literal.
                    sb.AppendLine("&" + webForm.GridColumn + ".AttributeName = !\"" + useraction.Name + "\"");
                    sb.AppendLine("&" + webForm.GridColumn + ".ColumnTitle = " + KB.I18N.Strings.QuoteEscape(useraction.Title));
                    // ShowAttribute takes the node's IsRuntimeColumn value, written into the code
                    // as text by string.Format.
                    sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GridColumn, useraction.IsRuntimeColumn));
                    sb.AppendLine("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
                }
                foreach (VariableNode var in runtimeColumnSelectionVariables)
                {
                    sb.AppendLine("&" + webForm.GridColumn + " = new()");
                    // Variables are marked by a leading & inside the literal. A variable Total
                    // produces !"&Total", which keeps it distinct from an attribute of the same
                    // name.
                    sb.AppendLine("&" + webForm.GridColumn + ".AttributeName = !\"&" + var.Name + "\"");
                    sb.AppendLine("&" + webForm.GridColumn + ".ColumnTitle = " + KB.I18N.Strings.QuoteEscape(var.RuntimeTitle));
                    sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GridColumn, var.IsRuntimeColumn));
                    sb.AppendLine("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
                }
                foreach (SDTVariableNode sdt in runtimeColumnSelectionSDTVariables)
                {
                    sb.AppendLine("&" + webForm.GridColumn + " = new()");
                    // SDT variables are marked with an SDT: prefix. An SDT named Lines produces
                    // !"SDT:Lines".
                    sb.AppendLine("&" + webForm.GridColumn + ".AttributeName = !\"SDT:" + sdt.Name + "\"");
                    sb.AppendLine("&" + webForm.GridColumn + ".ColumnTitle = " + KB.I18N.Strings.QuoteEscape(sdt.RuntimeTitle));
                    sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GridColumn, sdt.IsRuntimeColumn));
                    sb.AppendLine("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
                }
                // This runs even when all three sequences are empty, so the configuration then
                // receives an empty collection.
                sb.AppendLine("&" + webForm.GridConfiguration + ".GridColumns = &" + webForm.GridColumns);
                return sb.ToString();
            }
            return null;
        }

        // Returns code only in LegacyFromMetadataSelectionMode, and null otherwise. The same flag
        // guards the Do call that ApplyGridConfiguration emits for this subroutine.
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            if (LegacyFromMetadataSelectionMode)
            {
                StringBuilder sb = new StringBuilder();
                WebFormNode webForm = WebFormContext.GetWebFormNode(RootNode) as WebFormNode;
                // Copies the loaded configuration's frozen-title setting into this grid's own
                // FreezeColumnTitles variable. It then sets that variable's Class from
                // ClassCollection.
                sb.AppendLine("&" + FreezeColumnTitles + " = &" + webForm.GridConfiguration + ".FreezeColumnTitles");
                sb.AppendLine("&" + FreezeColumnTitles + ".Class = " + ClassCollection);
                return sb.ToString();
            }
            return null;
        }

        // Returns null unless ShouldGenerateGridConfiguration holds. Otherwise it emits the steps
        // in an order where each one relies on the one before.
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            if (ShouldGenerateGridConfiguration())
            {
                WebFormNode webForm = WebFormContext.GetWebFormNode(RootNode) as WebFormNode;
                var sb = new StringBuilder();

                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    // The column list is placed on the configuration variable before the load call
                    // below receives it. This uses a different guard from the one in
                    // GenerateLoadAvailableColumns.
                    sb.AppendLine("Do " + LoadAvailableColumns);
                }
                // The grid's internal name is passed as a literal key, so each grid of the object
                // reads its own settings.
                sb.AppendLine("K2BLoadGridConfiguration.Call(&Pgmname,!\"" + InternalName + "\",&" + webForm.GridConfiguration + ")");
                if (LegacyFromMetadataSelectionMode)
                {
                    // The literal subroutine name matches the ApplyFreezeColumnTitles method
                    // template, 'E_ApplyFreezeColumnTitles({InternalName})'. Changing one without
                    // the other would leave the call without a matching subroutine.
                    sb.AppendLine("Do 'E_ApplyFreezeColumnTitles(" + InternalName + ")'");
                }
                // The saved column order is copied only when runtime reordering is allowed.
                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
                {
                    // This reads the configuration after the load call has been emitted.
                    sb.AppendLine("&" + SelectedColumnOrder + " = &" + webForm.GridConfiguration + ".GridColumnsOrder");
                }
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    // Column visibility is applied last, after the configuration is loaded and the
                    // column order has been copied.
                    sb.AppendLine("Do " + HideShowColumns);
                }
                return sb.ToString();
            }
            return null;
        }
    }
}

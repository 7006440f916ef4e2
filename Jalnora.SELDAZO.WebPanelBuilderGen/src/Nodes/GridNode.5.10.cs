/*
 * Generates the GeneXus-style procedure code a web panel grid uses to set itself up from a saved
 * grid configuration. The class attributes declare the per-grid variables, controls, events and
 * subroutines, keyed by names the generator methods look up. ApplyGridConfiguration produces the
 * subroutine that drives the sequence: build the list of selectable columns, load the stored
 * configuration, then apply frozen titles, the saved column order and column visibility. Each
 * generator returns null when its feature is off, so nothing is emitted for it. Column variables
 * are named through the root web form, while freeze and order variables are named through this
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each VariableDef, ControlDef and MethodDef is the key the generators
    // look names up by; for example GetVariableName("SelectedColumnOrder") and
    // GetMethodName("HideShowColumns") below resolve against entries here, and each name template
    // embeds {InternalName} so that every grid gets its own names.
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.KB, "SelectedOrderBy_{InternalName}", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.KB, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.KB, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.GridControl, ControlVisibilityType_Enum.KB, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.GridControl, ControlVisibilityType_Enum.KB, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.KB, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.KB, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.KB, "GridOrders_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.KB, "Export_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
         InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.KB, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.KB, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.KB, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.KB, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.KB, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.KB, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.KB, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.KB, "GridMetadataActionGroup_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.KB, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.KB, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.EVENT, MethodVisibilityType_Enum.KB, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.KB, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.GridControl, ControlVisibilityType_Enum.KB, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.EVENT, MethodVisibilityType_Enum.KB, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.KB, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Default, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.KB, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.KB, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.KB, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.KB, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.KB, "ExtendedGridUC_{InternalName}", false)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region LoadAvailableColumns
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // These three sequences are filled by ShouldGenerateRuntimeColumnSelection and hold
            // every column the user may pick at runtime, grouped by kind.
            IEnumerable<AttributeNode> attAvailableInContext;
            IEnumerable<VariableNode> outputVariablesAvailableInContext;
            IEnumerable<SDTVariableNode> sdtOutputVariablesAvailableInContext;

            // Both checks must pass; returning null from either leaves the LoadAvailableColumns
            // subroutine without a body.
            if (!GetAllowRuntimeColumnSelectionValue())
                return null;

            if (!ShouldGenerateRuntimeColumnSelection(out attAvailableInContext, out outputVariablesAvailableInContext, out sdtOutputVariablesAvailableInContext))
                return null;

            StringBuilder attList = new StringBuilder();

            // GridColumns, GridColumn and GridConfiguration are named by the root web form rather
            // than by this grid, so the emitted code writes into the form-level configuration
            // variable.
            WebFormNode webForm = this.GetBuilderDesigner().RootNode as WebFormNode;

            // The collection is re-created first, so every run builds the list from empty instead
            // of appending to one left over from an earlier call.
            attList.AppendLine("&" + webForm.GetVariableName("GridColumns") + " = new()");

            // Columns are added in three passes (attributes, then output variables, then SDT
            // items), so the generated collection follows that order rather than the grid's layout
            // order.
            foreach (AttributeNode attColumnAvail in attAvailableInContext)
            {
                attList.AppendLine("&" + webForm.GetVariableName("GridColumn") + " = new()");
                // Plain attributes keep their bare name as the key; for an attribute named
                // CustomerId this emits AttributeName = !"CustomerId".
                attList.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".AttributeName = !\"" + attColumnAvail.Name + "\"");
                attList.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".ColumnTitle = " + Quote(attColumnAvail.Description));
                // ShowAttribute is seeded from the column's SelectedByDefault setting (true unless
                // the designer cleared it) until the loaded configuration says otherwise; a C# bool formats here as "True"
                // or "False".
                attList.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), attColumnAvail.SelectedByDefault));
                attList.AppendLine("&" + webForm.GetVariableName("GridColumns") + ".Add(&" + webForm.GetVariableName("GridColumn") + ")");
            }

            foreach (VariableNode varColumnAvail in outputVariablesAvailableInContext)
            {
                attList.AppendLine("&" + webForm.GetVariableName("GridColumn") + " = new()");
                // Variables get an "&" prefix in the key, so a variable named Total becomes
                // !"&Total" and cannot collide with an attribute named Total.
                attList.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".AttributeName = !\"&" + varColumnAvail.Name + "\"");
                attList.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".ColumnTitle = " + Quote(varColumnAvail.Description));
                attList.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), varColumnAvail.SelectedByDefault));
                attList.AppendLine("&" + webForm.GetVariableName("GridColumns") + ".Add(&" + webForm.GetVariableName("GridColumn") + ")");
            }

            foreach (SDTVariableNode sdtVarColumnAvail in sdtOutputVariablesAvailableInContext)
            {
                attList.AppendLine("&" + webForm.GetVariableName("GridColumn") + " = new()");
                // SDT items use an "SDT:" prefix, so an item named Items becomes !"SDT:Items",
                // keeping the three kinds apart in one key space.
                attList.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".AttributeName = !\"SDT:" + sdtVarColumnAvail.Name + "\"");
                attList.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".ColumnTitle = " + Quote(sdtVarColumnAvail.Description));
                // SDT items are seeded from their SelectedByDefault setting as well.
                attList.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), sdtVarColumnAvail.SelectedByDefault));
                attList.AppendLine("&" + webForm.GetVariableName("GridColumns") + ".Add(&" + webForm.GetVariableName("GridColumn") + ")");
            }

            // Only after every column is added is the collection attached to the configuration,
            // which is what the load call in ApplyGridConfiguration then receives.
            attList.AppendLine("&" + webForm.GetVariableName("GridConfiguration") + ".GridColumns = &" + webForm.GetVariableName("GridColumns"));

            return attList.ToString();
        }
        #endregion


        #region ApplyFreezeColumnTitles
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            // Returns null when frozen column titles are off, matching the guard
            // ApplyGridConfiguration uses before emitting the call to this subroutine.
            if (!this.ShouldGenerateFreezeColumnTitles())
                return null;

            StringBuilder code = new StringBuilder();
            WebFormNode webForm = this.GetBuilderDesigner().RootNode as WebFormNode;

            // The frozen-titles flag is read from the form-level configuration, so this subroutine
            // only makes sense after K2BLoadGridConfiguration has filled it.
            code.AppendLine("&" + this.GetVariableName("FreezeColumnTitles") + " = &" + webForm.GetVariableName("GridConfiguration") + ".FreezeColumnTitles");
            // The helper appends the code that acts on the flag just copied, using this grid's
            // FreezeColumnTitles and ClassCollection variable names.
            CodeGenerationHelper.AppendFreezeColumnTitlesClassCode(code, this.GetVariableName("FreezeColumnTitles"), this.GetVariableName("ClassCollection"));

            return code.ToString();
        }
        #endregion


        #region ApplyGridConfiguration
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            // When the grid needs no configuration at all, the whole subroutine is skipped and
            // null is returned.
            if (!this.ShouldGenerateGridConfiguration())
                return null;

            WebFormNode webForm = this.GetBuilderDesigner().RootNode as WebFormNode;
            StringBuilder code = new StringBuilder();

            // Building the default column list comes before the load call, so the configuration
            // handed to K2BLoadGridConfiguration already holds every selectable column with its
            // default visibility.
            if (ShouldGenerateAllowRuntimeColumnSelection())
                code.AppendLine("Do " + this.GetMethodName("LoadAvailableColumns"));

            // The call receives &Pgmname and this grid's program name as a quoted literal, along
            // with the configuration variable, which it fills.
            code.AppendLine("K2BLoadGridConfiguration.Call(&Pgmname,!\"" + this.GetProgramName() + "\",&" + webForm.GetVariableName("GridConfiguration") + ")");

            // This step and the ones after it run after the load, so they read the values the load
            // call placed in the configuration.
            if (this.ShouldGenerateFreezeColumnTitles())
                code.AppendLine("Do " + this.GetMethodName("ApplyFreezeColumnTitles"));

            // The saved order is copied only when the effective reorder setting is exactly
            // RuntimeColumnReorderValue.True; any other value leaves SelectedColumnOrder
            // untouched.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.True)
                code.AppendLine("&" + this.GetVariableName("SelectedColumnOrder") + " = &" + webForm.GetVariableName("GridConfiguration") + ".GridColumnsOrder");

            // Column visibility is applied last, after the column list, the loaded configuration
            // and the column order are all in place.
            if (ShouldGenerateAllowRuntimeColumnSelection())
                code.AppendLine("Do " + this.GetMethodName("HideShowColumns"));

            return code.ToString();
        }
        #endregion
    }
}

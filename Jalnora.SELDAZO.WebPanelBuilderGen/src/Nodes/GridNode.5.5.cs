/*
 * Generates source text for a grid node in a web panel builder: each method returns a block of
 * generated statements as a string, or null when the grid's settings call for no output.
 * ApplyGridConfiguration emits calls to the LoadAvailableColumns, ApplyFreezeColumnTitles and
 * HideShowColumns routines in a fixed order, and the first two of those routine bodies are
 * produced by the other methods here. Names of shared state such as GridConfiguration and
 * GridColumns come from the parent WebFormNode, while per-grid names such as FreezeColumnTitles
 * and SelectedColumnOrder come from the grid's own GetVariableName. The class attributes declare
 * the per-grid variables, controls and methods the generated code relies on.
 */
#pragma warning disable IDE0060 // Remove unused parameter
#pragma warning disable CS1591
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Text;
using ControlType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using ControlVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum;
using VariableVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

    // Every name template below embeds {InternalName}, so each grid on a panel gets its own set;
    // for a grid named Grid1, ExcelFileName maps to ExcelFileName_Grid1 and OrderByUC to
    // ExtendedGridUC_Grid1.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons)
        ,InternalNameVisible=true
        ,InternalNameDescription="Name"
        ,CaptionProperties="InternalName"
        , ManagesChildrenSet=true
        )]
    [VariableDef("ErrorMesasge",VariableVisibilityType_Enum.Global,"ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName",VariableVisibilityType_Enum.Global,"ExcelFileName_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles",VariableVisibilityType_Enum.Global,"FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata",VariableVisibilityType_Enum.Global,"GridMetadata_{InternalName}", true)]
    [VariableDef("SelectedOrderBy",VariableVisibilityType_Enum.Global,"SelectedOrderBy_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer",ControlType_Enum.UserControl ,ControlVisibilityType_Enum.Global,"FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ColumnFilterSections",ControlType_Enum.UserControl ,ControlVisibilityType_Enum.Global,"ColumnFilterSections_{InternalName}", false)]
    [VariableDef("GridOrder",VariableVisibilityType_Enum.Global,"GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders",VariableVisibilityType_Enum.Global,"GridOrders_{InternalName}", true)]
    [VariableDef("GridMetadataColumn",VariableVisibilityType_Enum.Global,"GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup",VariableVisibilityType_Enum.Global,"GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup",VariableVisibilityType_Enum.Global,"GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder",VariableVisibilityType_Enum.Global,"SelectedColumnOrder_{InternalName}", true)]
    [MethodDef("SelectColumns",MethodType_Enum.FunctionCall,MethodVisibilityType_Enum.Global,"'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles",MethodType_Enum.Subroutine,MethodVisibilityType_Enum.Global,"'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("HideShowColumns",MethodType_Enum.Subroutine,MethodVisibilityType_Enum.Global,"'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ColumnOrderChanged",MethodType_Enum.FunctionCall,MethodVisibilityType_Enum.Global,"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent",MethodType_Enum.FunctionCall,MethodVisibilityType_Enum.Global,"'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv",MethodType_Enum.FunctionCall,MethodVisibilityType_Enum.Global,"'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("OrderByUCClick",MethodType_Enum.FunctionCall,MethodVisibilityType_Enum.Global,"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent",MethodType_Enum.FunctionCall,MethodVisibilityType_Enum.Global,"'Export_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration",MethodType_Enum.Subroutine,MethodVisibilityType_Enum.Global,"'E_ApplyGridConfiguration({InternalName})'", true)]
    [ControlDef("OrderByUC",ControlType_Enum.UserControl, ControlVisibilityType_Enum.Global, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl",ControlType_Enum.UserControl, ControlVisibilityType_Enum.Global, "Export_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl",ControlType_Enum.UserControl, ControlVisibilityType_Enum.Global, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl",ControlType_Enum.UserControl, ControlVisibilityType_Enum.Global, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ExtendedGridUC",ControlType_Enum.UserControl, ControlVisibilityType_Enum.Global, "ExtendedGridUC_{InternalName}", false)]
    [MethodDef("SwitchToGridView",MethodType_Enum.FunctionCall,MethodVisibilityType_Enum.Local | MethodVisibilityType_Enum.Global,"'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns",ControlType_Enum.UserControl ,ControlVisibilityType_Enum.Global,"K2BSelectColumns{InternalName}", false)]
    [MethodDef("OnLineActivateEvent",MethodType_Enum.FunctionCall,MethodVisibilityType_Enum.Global,"{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine",MethodType_Enum.Subroutine,MethodVisibilityType_Enum.Local,"'U_OnLineActivate({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator,IGrid,IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // The attribute binds this method to the LoadAvailableColumns routine, which
        // ApplyGridConfiguration calls by name through GetMethodName. The emitted code fills a
        // GridColumns collection with one entry per available attribute, then variable, then SDT
        // variable, in that order, and stores it on GridConfiguration.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            IEnumerable<AttributeNode> availableAttributes;
            IEnumerable<VariableNode> availableVariables;
            IEnumerable<SDTVariableNode> availableSDTVariables;
            // Two gates must both pass; if either fails the method returns null and no routine
            // body is produced.
            if (!GetAllowRuntimeColumnSelectionValue())
                return null;
            // The three out collections are read only after this call returns true, so they are
            // never used unset.
            if (!ShouldGenerateRuntimeColumnSelection(out availableAttributes, out availableVariables, out availableSDTVariables))
                return null;

            StringBuilder generationCode = new StringBuilder();
            // Column variables are resolved on the parent form rather than on the grid, so the
            // emitted statements refer to the form's GridColumns, GridColumn and GridConfiguration
            // variables.
            WebFormNode wfNode = (this.GetParent() as WebFormNode);
            // The collection is recreated at the start so repeated runs of the generated routine
            // do not keep entries from an earlier run.
            generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumns")} = new()");
            foreach (AttributeNode attributeNode in availableAttributes)
            {
                // A fresh item is created before each set of field assignments, so every Add
                // pushes a distinct object instead of the same one again.
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")} = new()");
                // Plain attributes are stored by bare name; variables below get a leading "&" and
                // SDT variables a "SDT:" prefix, so a variable named Customer becomes "&Customer".
                // The title is written unquoted, so its string form must already be a valid
                // expression.
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")}.AttributeName = !\"{attributeNode.Name}\"");
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")}.ColumnTitle = {attributeNode.Title.ToString()}");
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")}.ShowAttribute = {attributeNode.ShowSelectingColumn}");
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumns")}.Add(&{wfNode.GetVariableName("GridColumn")})");
            }
            foreach (VariableNode variableNode in availableVariables)
            {
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")} = new()");
                // The "&" prefix keeps variable columns apart from attribute columns with the same
                // name.
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")}.AttributeName = !\"&{variableNode.Name}\"");
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")}.ColumnTitle = {variableNode.Title.ToString()}");
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")}.ShowAttribute = {variableNode.ShowSelectingColumn}");
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumns")}.Add(&{wfNode.GetVariableName("GridColumn")})");
            }
            foreach (SDTVariableNode sdtVariableNode in availableSDTVariables)
            {
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")} = new()");
                // The "SDT:" prefix marks columns that come from SDT variables.
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")}.AttributeName = !\"SDT:{sdtVariableNode.Name}\"");
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")}.ColumnTitle = {sdtVariableNode.Title.ToString()}");
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumn")}.ShowAttribute = {sdtVariableNode.ShowSelectingColumn}");
                generationCode.AppendLine($"&{wfNode.GetVariableName("GridColumns")}.Add(&{wfNode.GetVariableName("GridColumn")})");
            }
            // Assigned only after all three loops, so the configuration receives the complete
            // list.
            generationCode.AppendLine($"&{wfNode.GetVariableName("GridConfiguration")}.GridColumns = &{wfNode.GetVariableName("GridColumns")}");
            return generationCode.ToString();
        }

        // Order matters in the emitted routine: available columns are loaded first so
        // GridConfiguration.GridColumns is populated before K2BLoadGridConfiguration runs, then
        // freezing and column order are read from the loaded configuration, and hide/show is
        // applied last.
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            // Returns null when no grid configuration is needed, so none of the calls below are
            // emitted.
            if (!ShouldGenerateGridConfiguration())
                return null;
            var wfNode = GetParent() as WebFormNode;
            StringBuilder generationCode = new StringBuilder();
            // The same condition guards the HideShowColumns call at the end, so both
            // column-selection steps appear together or not at all.
            if (ShouldGenerateAllowRuntimeColumnSelection())
                generationCode.AppendLine($"Do {GetMethodName("LoadAvailableColumns")}");
            // The configuration name is emitted as a literal string prefixed with "!", and
            // &Pgmname passes the running program's name along with it.
            generationCode.AppendLine($"K2BLoadGridConfiguration.Call(&Pgmname,!\"{BuildGridConfigurationName()}\",&{wfNode.GetVariableName("GridConfiguration")})");
            // Uses the same check that ApplyFreezeColumnTitles applies to its own body, so the
            // call is emitted exactly when that routine has content.
            if (IsPresentationLayerOrGridControl())
                generationCode.AppendLine($"Do {GetMethodName("ApplyFreezeColumnTitles")}");
            // Column order is copied only when the effective setting is Yes; any other value
            // leaves SelectedColumnOrder untouched.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
                generationCode.AppendLine($"&{GetVariableName("SelectedColumnOrder")} = &{wfNode.GetVariableName("GridConfiguration")}.GridColumnsOrder");
            if (ShouldGenerateAllowRuntimeColumnSelection())
                generationCode.AppendLine($"Do {GetMethodName("HideShowColumns")}");

            return generationCode.ToString() ;
        }

        // Produces the body of the routine that ApplyGridConfiguration calls; when the check fails
        // it returns null, matching the case where no call to it is emitted.
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            if (IsPresentationLayerOrGridControl())
            {
                StringBuilder generationCode = new StringBuilder();
                var wfNode = GetParent() as WebFormNode;
                // Copies the loaded FreezeColumnTitles setting from the parent form's
                // GridConfiguration into this grid's own variable, so it must run after
                // K2BLoadGridConfiguration.
                generationCode.AppendLine($"&{GetVariableName("FreezeColumnTitles")} = &{wfNode.GetVariableName("GridConfiguration")}.FreezeColumnTitles");
                return generationCode.ToString();
            }
            else
                return null;
        }
    }
}
#pragma warning restore IDE0060 // Remove unused parameter
#pragma warning restore CS1591

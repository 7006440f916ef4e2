/*
 * Generates GeneXus-style source text for a web panel grid's runtime configuration. The
 * class-level attributes declare the variables, controls, events and subroutines the grid needs,
 * each named from a template keyed on the grid's InternalName. LoadAvailableColumns builds the
 * column list and stores it in the form's grid configuration. ApplyGridConfiguration emits the
 * subroutine that runs that load first, then the K2BLoadGridConfiguration call, then applies
 * freeze titles, column order and column visibility from the result. Each generator returns null
 * when its feature is off, so no code is produced for it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In every name template below, {InternalName} is replaced by the grid's name, so each grid on
    // a form gets its own members; a grid named Orders gets GridMetadata_Orders,
    // ExcelFileName_Orders and so on.
    [NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]

    [VariableDef("GridMetadata", VariableVisibilityType.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType.Private, "FreezeColumnTitles_{InternalName}", true)]
    
    [VariableDef("ErrorMesasge", VariableVisibilityType.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType.Private, "ExcelFileName_{InternalName}", true)]

    [ControlDef("ExtendedGridUC", ControlType.UserControl, ControlVisibilityType.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType.UserControl, ControlVisibilityType.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType.UserControl, ControlVisibilityType.Private, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType.UserControl, ControlVisibilityType.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType.UserControl, ControlVisibilityType.Private, "Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType.UserControl, ControlVisibilityType.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType.UserControl, ControlVisibilityType.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType.UserControl, ControlVisibilityType.Private, "ImportFromCsvControl_{InternalName}", false)]

    [MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType.Subroutine, MethodVisibilityType.ProtectedOrAssembly, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ColumnOrderChanged", MethodType.Event, MethodVisibilityType.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType.Event, MethodVisibilityType.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType.Subroutine, MethodVisibilityType.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ImportFromCsv", MethodType.Event, MethodVisibilityType.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType.Subroutine, MethodVisibilityType.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType.Subroutine, MethodVisibilityType.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]

    public class GridNode : BaseGridNode,
         IGrid, IStandardActionsSecurity,
         IFilterContext, ICollectionView,
         IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
    {
        // Builds a statement sequence that fills the form-level GridColumns collection with one
        // GridColumn per attribute, variable and SDT column, then stores it in the grid
        // configuration; ApplyGridConfiguration invokes it by name through
        // GetMethod("LoadAvailableColumns").
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            StringBuilder builder = new StringBuilder();

            WebFormNode webForm = this.RootNode as WebFormNode;

            IEnumerable<AttributeNode> attributeGridColumns;
            IEnumerable<VariableNode> variablesGridColumns;
            IEnumerable<SDTVariableNode> sdtGridColumns;
            // Both checks must pass: the property must allow runtime column selection, and
            // ShouldGenerateRuntimeColumnSelection must supply the three column lists through its
            // out parameters; otherwise the method returns null.
            if (this.GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out attributeGridColumns, out variablesGridColumns, out sdtGridColumns)) {

                // The collection is recreated before any column is added, so each run of the
                // generated routine starts from an empty list.
                builder.Append("&" + webForm.GridColumns + " = new()");

                foreach (AttributeNode attr in attributeGridColumns)
                {
                    builder.Append("&" + webForm.GridColumn + " = new()");
                    // Attribute columns are identified by their bare XPath code, variables by an
                    // "&" prefix and SDT members by "SDT:", which keeps the three kinds distinct
                    // in one list.
                    builder.Append("&" + webForm.GridColumn + ".AttributeName = !\"" + CodeParseHelper.GetXPathCodeFromNode(attr) + "\"");

                    // The alternate grid column text wins when it is not empty; otherwise the
                    // attribute's own Title is used.
                    builder.Append("&" + webForm.GridColumn + ".ColumnTitle = " + Generator.GenerateDefaultVarValue(attr.Attribute.GridColumnAlternateText != "" ? attr.Attribute.GridColumnAlternateText : attr.Attribute.Attribute.Title));

                    // The boolean is lower-cased so it is emitted as a literal; DisplayInGrid true
                    // becomes "true".
                    builder.AppendFormat("&{0}.ShowAttribute = {1}", webForm.GridColumn, attr.Attribute.GetPropertyValueBoolean(Properties.GXOBJECT.DisplayInGrid).ToString().ToLower());

                    builder.Append("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
                }

                foreach (VariableNode vars in variablesGridColumns)
                {
                    builder.Append("&" + webForm.GridColumn + " = new()");
                    builder.Append("&" + webForm.GridColumn + ".AttributeName = !\"&" + CodeParseHelper.GetXPathCodeFromNode(vars) + "\"");

                    builder.Append("&" + webForm.GridColumn + ".ColumnTitle = " + Generator.GenerateDefaultVarValue(vars.Variable.GridColumnAlternateText != "" ? vars.Variable.GridColumnAlternateText : vars.Variable.Variable.Title));

                    builder.Append("&" + webForm.GridColumn + ".ShowAttribute = " + (!vars.Variable.Variable.IsAutoGenerated).ToString().ToLower());

                    builder.Append("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
                }

                foreach (SDTVariableNode sdtVariable in sdtGridColumns)
                {
                    builder.Append("&" + webForm.GridColumn + " = new()");

                    builder.Append("&" + webForm.GridColumn + ".AttributeName = !\"SDT:" + CodeParseHelper.GetXPathCodeFromNode(sdtVariable) + "\"");
                    builder.Append("&" + webForm.GridColumn + ".ColumnTitle = " + Generator.GenerateDefaultVarValue(sdtVariable.Variable.GridColumnAlternateText != "" ? sdtVariable.Variable.GridColumnAlternateText : sdtVariable.Variable.Variable.Title));

                    // The value comes from the SDT node's ShowAttribute and is emitted with
                    // ToString() alone, without lower-casing.
                    builder.AppendFormat("&{0}.ShowAttribute = {1}", webForm.GridColumn, sdtVariable.ShowAttribute.ToString());

                    builder.Append("&" + webForm.GridColumns + ".Add(&" + webForm.GridColumn + ")");
                }

                // Only after every column is added is the collection attached to the form's
                // GridConfiguration, which the K2BLoadGridConfiguration call in
                // ApplyGridConfiguration receives.
                builder.Append("&" + webForm.GridConfiguration + ".GridColumns = &" + webForm.GridColumns);

                return builder.ToString();
            }

            return null;
        }

        // Emits the body that loads and applies the saved grid configuration, or returns null when
        // ShouldGenerateGridConfiguration is false.
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            WebFormNode webForm = this.RootNode as WebFormNode;
            StringBuilder builder = new StringBuilder();

            if (this.ShouldGenerateGridConfiguration())
            {
                // Loading the available columns comes first so the configuration already holds the
                // column list when it is passed to K2BLoadGridConfiguration.
                if (this.ShouldGenerateAllowRuntimeColumnSelection())
                {
                    builder.Append("Do " + this.GetMethod("LoadAvailableColumns"));
                }

                // Passes the program name, the grid's InternalName as a literal and the
                // configuration variable; the steps after this line read fields of that
                // configuration, so they must follow it.
                builder.Append("K2BLoadGridConfiguration.Call(&Pgmname,!\"" + this.InternalName + "\",&" + webForm.GridConfiguration + ")");

                if (this.ShouldGenerateInterface())
                {
                    builder.Append("Do " + this.GetMethod("ApplyFreezeColumnTitles"));
                }

                // Column order is copied only when the effective reorder setting is exactly True.
                if(this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.True)
                {
                    builder.Append("&" + this.SelectedColumnOrder + " = &" + webForm.GridConfiguration + ".GridColumnsOrder");
                }

                // HideShowColumns is emitted last, after the configuration and column order are in
                // place.
                if(this.ShouldGenerateAllowRuntimeColumnSelection())
                {
                    builder.Append("Do " + this.GetMethod("HideShowColumns"));
                }

                return builder.ToString();
            }

            return null;
        }

        // Emits code that copies the configuration's FreezeColumnTitles flag into the grid's own
        // variable and then refreshes the frame.
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            if (this.ShouldGenerateInterface())
            {
                WebFormNode webForm = this.RootNode as WebFormNode;
                StringBuilder builder = new StringBuilder();

                builder.Append("&" + this.FreezeColumnTitles + " = &" + webForm.GridConfiguration + ".FreezeColumnTitles");
                // The refresh is appended after the assignment so the refresh runs with the newly
                // copied value and the grid's ClassCollection.
                builder.AppendRefreshFrameCall(this.FreezeColumnTitles, this.ClassCollection);

                return builder.ToString();
            }

            // Returns null when ShouldGenerateInterface is false, matching the same check
            // ApplyGridConfiguration uses before emitting its Do call.
            return null;
        }
    }
}

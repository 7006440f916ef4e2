/*
 * Builds, as text, the generated code that loads and applies a grid's saved runtime configuration:
 * which columns exist and are shown, frozen column titles and column order. The class attributes
 * declare the events, subroutines, controls and variables the grid contributes, each named by a
 * pattern containing {InternalName}. ApplyGridConfiguration emits the main sequence: run
 * LoadAvailableColumns, call K2BLoadGridConfiguration, run ApplyFreezeColumnTitles, copy the saved
 * column order, then run HideShowColumns. Column and configuration variables are named by the
 * enclosing WebFormNode, while per-grid variables come from this node's own GetVariableName. Each
 * generator returns null when its feature is off, so nothing is emitted for it.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.WizardHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, ControlDef and VariableDef entry pairs a key with a name pattern, and the
    // keys are what the code below passes to GetMethodName and GetVariableName, as with
    // "SelectedColumnOrder", "FreezeColumnTitles", "ApplyFreezeColumnTitles" and
    // "HideShowColumns".
    [NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [ControlDefAttribute("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Declared, "{InternalName}.OnLineActivate", true)]
    [ControlDefAttribute("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDefAttribute("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
    [ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDefAttribute("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Declared, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Declared, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Declared, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Declared, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Declared, "'ExportToCsv_{InternalName}'", true)]
    [MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Declared, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Declared, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Declared, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Declared, "'E_SelectColumns({InternalName})'", true)]
    [VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Declared, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Declared, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Declared, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Declared, "GridMetadataColumn_{InternalName}", true)]
    [VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Declared, "GridOrders_{InternalName}", true)]
    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Declared, "GridOrder_{InternalName}", true)]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Declared, "SelectedOrderBy_{InternalName}", true)]
    [VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Declared, "GridMetadata_{InternalName}", true)]
    [VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Declared, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Declared, "ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Declared, "ExcelErr_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Emits the body of the LoadAvailableColumns subroutine, which ApplyGridConfiguration
        // invokes with a "Do" line before loading the configuration. The body rebuilds the
        // GridColumns collection from scratch and attaches it to GridConfiguration.
        [BaseDesignerNodeMethodImplementerAttribute("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // There are two gates: the AllowRuntimeColumnSelection property first, then
            // ShouldGenerateRuntimeColumnSelection, which also fills the three lists used below.
            if (!GetAllowRuntimeColumnSelectionValue())
                return null;

            IEnumerable<AttributeNode> attributeList;
            IEnumerable<VariableNode> variableList;
            IEnumerable<SDTVariableNode> sdtVariableList;
            
            // The three lists are only read when this returns true; on false the method emits
            // nothing.
            if (!ShouldGenerateRuntimeColumnSelection(out attributeList, out variableList, out sdtVariableList))
                return null;

            StringBuilder sb = new StringBuilder();
            // GetVariableName is called on the web form with no reference to this grid, so every
            // grid under the same form gets the same GridColumns, GridColumn and GridConfiguration
            // variable names.
            WebFormNode nodeWebForm = this.FirstAncestorOfType<WebFormNode>();

            // The collection is reset with new() first, so columns added by an earlier run of this
            // code, or for another grid sharing the variable, are not kept.
            sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumns) + " = new()");
            
            // Columns are added in a fixed order, attributes first, then variables, then SDT
            // variables, and that is the order in which they sit in the collection.
            foreach (AttributeNode iter in attributeList)
            {
                // GridColumn is re-created for every column, so each Add receives a new item
                // rather than the previous one with changed fields.
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + " = new()");
                // An attribute column stores its bare name. For example, an attribute named
                // CustomerName yields AttributeName !"CustomerName", where a variable would yield
                // !"&CustomerName" and an SDT variable !"SDT:CustomerName".
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + ".AttributeName = !\"" + iter.Name + "\"");
                // The description is placed between two StringDelimiter values exactly as it
                // stands.
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + ".ColumnTitle = " + KBConstants.StringDelimiter + iter.Description + KBConstants.StringDelimiter);
                // InitialShowValue is written through string interpolation, so the emitted literal
                // is whatever its text form is.
                sb.AppendLine(KBConstants.Operators.Variable + $"{nodeWebForm.GetVariableName(VariableData.GridColumn)}.ShowAttribute = {iter.InitialShowValue}");
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumns) + ".Add(" + KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + ")");
            }

            foreach (VariableNode iter in variableList)
            {
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + " = new()");
                // The "&" prefix marks the column as a variable, so it stays distinct from an
                // attribute with the same name.
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + ".AttributeName = !\"&" + iter.Name + "\"");
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + ".ColumnTitle = " + KBConstants.StringDelimiter + iter.Description + KBConstants.StringDelimiter);
                sb.AppendLine(KBConstants.Operators.Variable + $"{nodeWebForm.GetVariableName(VariableData.GridColumn)}.ShowAttribute = {iter.InitialShowValue}");
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumns) + ".Add(" + KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + ")");
            }

            foreach (SDTVariableNode iter in sdtVariableList)
            {
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + " = new()");
                // The "SDT:" prefix marks the column as coming from an SDT variable node.
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + ".AttributeName = !\"SDT:" + iter.Name + "\"");
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + ".ColumnTitle = " + KBConstants.StringDelimiter + iter.Description + KBConstants.StringDelimiter);
                sb.AppendLine(KBConstants.Operators.Variable + $"{nodeWebForm.GetVariableName(VariableData.GridColumn)}.ShowAttribute = {iter.InitialShowValue}");
                sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumns) + ".Add(" + KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumn) + ")");
            }

            // Assigning the finished collection to GridConfiguration.GridColumns means that, in
            // the sequence emitted by ApplyGridConfiguration, the configuration already holds the
            // column list when K2BLoadGridConfiguration is called.
            sb.AppendLine(KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridConfiguration) + ".GridColumns = " + KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridColumns));
            return sb.ToString();
        }

        // Emits the ApplyFreezeColumnTitles subroutine body, or null when the freeze property is
        // not generated. ApplyGridConfiguration runs it after K2BLoadGridConfiguration, so it
        // reads the loaded value rather than an unset one.
        [BaseDesignerNodeMethodImplementerAttribute("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            if (ShouldGenerateFreezeColumnTitlesProperty())
            {
                StringBuilder sb = new StringBuilder();
                WebFormNode nodeWebForm = this.FirstAncestorOfType<WebFormNode>();
                // The left side uses this grid's own variable, while the right side uses the
                // form-wide GridConfiguration, so the loaded flag is copied into a per-grid
                // variable.
                sb.AppendLine(KBConstants.Operators.Variable + GetVariableName("FreezeColumnTitles") + " = " + KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridConfiguration) + ".FreezeColumnTitles");
                // The helper appends the runtime code that acts on the copied flag and on the
                // grid's ClassCollection variable, so it has to come after the copy on the line
                // above.
                GridContainerClassesHelper.AppendFreezeColumnTitlesInRuntime(sb, GetVariableName("FreezeColumnTitles"), GetVariableName("ClassCollection"));
                return sb.ToString();
            }

            return null;
        }

        // Emits the ApplyGridConfiguration subroutine. The order of steps matters: columns are
        // loaded before the configuration call, and everything that reads the configuration comes
        // after it.
        [BaseDesignerNodeMethodImplementerAttribute("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            if (ShouldGenerateGridConfiguration())
            {
                StringBuilder sb = new StringBuilder();
                WebFormNode nodeWebForm = this.FirstAncestorOfType<WebFormNode>();

                // The same ShouldGenerateAllowRuntimeColumnSelection check guards HideShowColumns
                // below, so the columns are loaded exactly when they will later be hidden or
                // shown.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    sb.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
                }

                // The call receives the program name variable Pgmname, this grid's Name as a
                // literal and the form's GridConfiguration variable. Of these, the grid's Name is
                // the only argument that differs between grids on the same form.
                sb.AppendLine("K2BLoadGridConfiguration.Call("
                    + KBConstants.Operators.Variable + "Pgmname,!\""
                    + Name + "\"," 
                    + KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridConfiguration) + ")");

                // This step comes after the load call because ApplyFreezeColumnTitles reads
                // GridConfiguration.FreezeColumnTitles.
                if (this.ShouldGenerateFreezeColumnTitlesProperty())
                {
                    sb.AppendLine("Do " + GetMethodName("ApplyFreezeColumnTitles"));
                }

                // Restoring the saved column order only runs when runtime reordering is not "No". Note
                // that SelectedColumnOrder is copied from the loaded configuration, so this step
                // must stay after the K2BLoadGridConfiguration call or it would read an empty
                // order.
                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.No)
                {
                    sb.AppendLine(KBConstants.Operators.Variable + GetVariableName("SelectedColumnOrder") + " = " + KBConstants.Operators.Variable + nodeWebForm.GetVariableName(VariableData.GridConfiguration) + ".GridColumnsOrder");
                }

                // HideShowColumns comes last, after the configuration is loaded and the column
                // order has been copied.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    sb.AppendLine("Do " + GetMethodName("HideShowColumns"));
                }

                return sb.ToString();
            }
            // Returns null when grid configuration is not generated at all, so none of the steps
            // above are emitted.
            return null;
        }
    }
}

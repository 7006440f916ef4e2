/*
 * Generates script text that sets up a designer grid node's runtime column configuration. Each
 * public method returns a multi-line string of generated statements, or null when the matching
 * grid option is off. ApplyGridConfiguration drives the sequence: it emits Do calls to the
 * LoadAvailableColumns, ApplyFreezeColumnTitles and HideShowColumns subroutines around a call that
 * loads the stored configuration. All three methods get generated variable names through indexers
 * on the node and on the owning form, so they rely on KBObject being a WebFormNode.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Diagnostics;
using Jalnora.Core.UI.Framework.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Parsers;
using Jalnora.SELDAZO.Common.PropertyPanelDefinitions;
using Jalnora.SELDAZO.Common.PropertyPanelDefinitions.Controls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Events;
using Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutManagement;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Validation;
using Jalnora.SELDAZOPackages.Editors.UI.Controls;
using LanviRa.Resources.Nodes;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every generated name embeds {InternalName}, so each grid node gets its own copy of these
    // variables and controls. SelectedColumnOrder and FreezeColumnTitles are read back in this
    // file through this[...] with the same key strings.
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]

    [ControlDef("SelectColumns", ControlType_Enum.Common, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Common, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Common, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Common, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Common, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Common, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Common, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Common, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]

    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", 
                    typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = true,
                    InternalNameDescription = "Name",
                    CaptionProperties = "InternalName",
                    ManagesChildrenSet = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // LoadAvailableColumns is the same string that ApplyGridConfiguration passes to
        // GetMethodName when it emits the Do call for this subroutine.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // These are filled only by ShouldGenerateRuntimeColumnSelection. Because &&
            // short-circuits, they are never assigned when runtime column selection is off, which
            // is why they are read only inside the if.
            IEnumerable<AttributeNode> attributes;
            IEnumerable<VariableNode> variables;
            IEnumerable<SDTVariableNode> SDTVariables;
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out SDTVariables))
            {
                StringBuilder ret = new StringBuilder();

                WebFormNode webform = KBObject as WebFormNode;

                // The generated code starts from a fresh collection each time it runs, so repeated
                // calls do not append the columns twice.
                ret.AppendLine("&" + webform["GridColumns"] + " = new()");

                // Each column emits the same five statements: reset the shared GridColumn variable
                // with new(), set its name, title and visibility, then add it to the collection.
                foreach (AttributeNode attribute in attributes)
                {
                    ret.AppendLine("&" + webform["GridColumn"] + " = new()");
                    // Attributes are identified by their bare name. Variables get an & prefix and
                    // SDT variables an SDT: prefix, so a variable named Total yields the literal
                    // "&Total".
                    ret.AppendLine("&" + webform["GridColumn"] + ".AttributeName = !\"" + attribute.Name + "\"");
                    // QuoteString turns the caption into a string literal for the generated code.
                    // Names, by contrast, are concatenated straight between quotes.
                    ret.AppendLine("&" + webform["GridColumn"] + ".ColumnTitle = " + StringUtil.QuoteString(attribute.Caption));
                    // Format writes the visibility flag in its string form. For variables and SDT
                    // variables, the flag comes from IsInputVisible rather than ShowAttribute.
                    ret.AppendLine("&{0}.ShowAttribute = {1}".Format(webform["GridColumn"], attribute.ShowAttribute));
                    ret.AppendLine("&" + webform["GridColumns"] + ".Add(&" + webform["GridColumn"] + ")");
                }
                foreach (VariableNode v in variables)
                {
                    ret.AppendLine("&" + webform["GridColumn"] + " = new()");
                    ret.AppendLine("&" + webform["GridColumn"] + ".AttributeName = !\"&" + v.Name + "\"");
                    ret.AppendLine("&" + webform["GridColumn"] + ".ColumnTitle = " + StringUtil.QuoteString(v.Description));
                    ret.AppendLine("&{0}.ShowAttribute = {1}".Format(webform["GridColumn"], v.IsInputVisible));
                    ret.AppendLine("&" + webform["GridColumns"] + ".Add(&" + webform["GridColumn"] + ")");
                }
                foreach (SDTVariableNode var in SDTVariables)
                {
                    ret.AppendLine("&" + webform["GridColumn"] + " = new()");
                    ret.AppendLine("&" + webform["GridColumn"] + ".AttributeName = !\"SDT:" + var.Name + "\"");
                    ret.AppendLine("&" + webform["GridColumn"] + ".ColumnTitle = " + StringUtil.QuoteString(var.Description));
                    ret.AppendLine("&{0}.ShowAttribute = {1}".Format(webform["GridColumn"], var.IsInputVisible));
                    ret.AppendLine("&" + webform["GridColumns"] + ".Add(&" + webform["GridColumn"] + ")");
                }
                // The collection is attached only after every column is added. Its order is
                // therefore all attributes first, then variables, then SDT variables.
                ret.AppendLine("&" + webform["GridConfiguration"] + ".GridColumns = &" + webform["GridColumns"]);

                return ret.ToString();
            }
            // Returns null when either runtime column selection is off or
            // ShouldGenerateRuntimeColumnSelection reports that nothing should be generated.
            return null;
        }
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            // The emitted order matters. The column list is built before the load call, so the
            // configuration already holds the available columns when SELDAZOLoadGridConfiguration
            // receives it. The freeze, column order and hide/show steps come after the load, so
            // they read the loaded values.
            if (ShouldGenerateGridConfiguration())
            {
                StringBuilder ret = new StringBuilder();
                WebFormNode webform = KBObject as WebFormNode;
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    // This emits a Do statement for the subroutine that
                    // GenerateLoadAvailableColumns produces, using the name that GetMethodName
                    // returns for that key.
                    ret.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
                }
                // The program name and the grid's FullyQualifiedName are passed with the
                // configuration variable. A grid whose qualified name is Orders yields !"Orders"
                // as the second argument.
                ret.AppendLine("SELDAZOLoadGridConfiguration.Call(&Pgmname,!\"" + FullyQualifiedName + "\",&" + webform["GridConfiguration"] + ")");
                // Freeze handling is emitted only when the option is on, which matches the null
                // return of ApplyFreezeColumnTitles when it is off.
                if (GetFreezeColumnTitlesValue())
                {
                    ret.AppendLine("Do " + GetMethodName("ApplyFreezeColumnTitles"));
                }
                // The loaded column order is copied into SelectedColumnOrder only when the
                // effective reorder setting equals the enum's default value. Any other setting
                // leaves that variable untouched here.
                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == default(RuntimeColumnReorderValue))
                {
                    ret.AppendLine("&" + this["SelectedColumnOrder"] + " = &" + webform["GridConfiguration"] + ".GridColumnsOrder");
                }
                // This is the same check as the opening Do, so HideShowColumns is emitted only
                // when the available columns were also loaded.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    ret.AppendLine("Do " + GetMethodName("HideShowColumns"));
                }
                return ret.ToString();
            }
            // Returns null when ShouldGenerateGridConfiguration is false, so nothing at all is
            // emitted for this grid.
            return null;
        }
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            // ApplyGridConfiguration emits its Do call for this subroutine under the same
            // GetFreezeColumnTitlesValue check. The null returned here and the absent call there
            // therefore coincide.
            if(GetFreezeColumnTitlesValue())
            {
                StringBuilder ret = new StringBuilder();
                
                WebFormNode webform = KBObject as WebFormNode;
                
                // The loaded FreezeColumnTitles flag is copied into the grid's own variable before
                // the panel helper runs, because the helper is given that variable's name.
                ret.AppendLine("&" + this["FreezeColumnTitles"] + " = &" + webform["GridConfiguration"] + ".FreezeColumnTitles");
                // ApplyFreezeColumnTitlesPanel is an extension method on StringBuilder. It appends
                // further statements built from the FreezeColumnTitles and ClassCollection
                // variable names.
                ret.ApplyFreezeColumnTitlesPanel(this["FreezeColumnTitles"], this["ClassCollection"]);

                return ret.ToString();
            }
            // Returns null when freezing column titles is off, so no subroutine body is generated.
            return null;
        }
    }
}

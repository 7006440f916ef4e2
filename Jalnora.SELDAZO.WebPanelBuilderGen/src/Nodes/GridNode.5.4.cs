/*
 * Builds generated script text for a grid placed on a web panel, returning each block as a string,
 * or null when the grid's settings call for no code. GenerateLoadAvailableColumns writes a routine
 * that fills a column collection from attributes, variables and structured-data items and stores
 * it in the grid configuration. ApplyGridConfiguration writes the calling sequence: optionally run
 * that routine, load the saved configuration, apply frozen titles on web targets, copy the column
 * order, and finally hide or show columns. The names of the configuration, column-collection and
 * column-item variables come from properties of the parent, which each method casts to WebFormNode
 * and uses without a null check. The class attributes declare the generated methods, controls and
 * variables, each named from a template filled with the node's InternalName.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Xml.Serialization;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Source;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Core.ExtensionTool;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using LanviRa.Utils.UI;
using Jalnora.Common.Helpers;
using Jalnora.Core.Runtime;
using Jalnora.Architecture.Common.Events;

using System.Windows.Forms;
using Jalnora.Core.Runtime.Reflection;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GridNode
    /// </summary>
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Process, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Process, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Process, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Process, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Process, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Process, "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Process, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Process, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Process, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Process, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Process, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Process, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Process, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Process, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Process, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Process, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Process, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Process, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Process, "ExcelErr_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // The attribute binds this generator to the LoadAvailableColumns routine; it returns the
        // routine's statements as one newline-separated string, or null when runtime column
        // selection does not apply.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // Short-circuit evaluation means ShouldGenerateRuntimeColumnSelection runs only when
            // column selection is allowed, and its three out sequences are read only when it also
            // returns true.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> variables, out IEnumerable<SDTVariableNode> sdtVariables))
            {
                StringBuilder methodGenerated = new StringBuilder();

                // The parent supplies the actual variable names through GetPropertyValue, so every
                // generated line follows whatever names that panel defines.
                WebFormNode webFormNode = (Parent as WebFormNode);

                // The collection is re-created at the start, so each run of the generated routine
                // rebuilds the column list from scratch instead of adding to an earlier one.
                methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumns") + " = new()");

                // Columns are emitted in three passes, attributes first, then variables, then
                // structured-data items, so the collection keeps that order.
                foreach (AttributeNode edomain in attributes)
                {
                    // A single item variable is reassigned to a new instance before its fields are
                    // set, once for every column.
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumn") + " = new()");
                    // For attributes the stored name is the node's ToString text inside a literal;
                    // variables get a leading ampersand and structured-data items an SDT: prefix,
                    // so the three sources stay distinct in AttributeName.
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumn") + ".AttributeName = " + "!\"" + edomain.ToString() + "\"");
                    // The title is the node's ShortDescription passed through
                    // PathCollectionHelper.FormatText, not wrapped in quotes inline as the name
                    // is.
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumn") + ".ColumnTitle = " + PathCollectionHelper.FormatText(edomain.ShortDescription));
                    // The boolean is formatted by .NET as True or False, so a selectable column
                    // produces a line such as &X.ShowAttribute = True, where X is the GridColumn
                    // property value.
                    methodGenerated.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webFormNode.GetPropertyValue("GridColumn"), edomain.CanBeSelectedInGrid));
                    // The item is added only after all three fields are set.
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumns") + ".Add(&" + webFormNode.GetPropertyValue("GridColumn") + ")");
                }

                foreach (VariableNode variable in variables)
                {
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumn") + " = new()");
                    // The ampersand inside the literal marks this entry as a variable rather than
                    // an attribute.
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumn") + ".AttributeName = " + "!\"&" + variable.ToString() + "\"");
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumn") + ".ColumnTitle = " + PathCollectionHelper.FormatText(variable.ShortDescription));
                    methodGenerated.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webFormNode.GetPropertyValue("GridColumn"), variable.CanBeSelectedInGrid));
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumns") + ".Add(&" + webFormNode.GetPropertyValue("GridColumn") + ")");
                }

                // The structured-data node is concatenated directly at the next line, so its
                // ToString text becomes the part after the SDT: prefix.
                foreach (SDTVariableNode sdtGridColumn in sdtVariables)
                {
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumn") + " = new()");
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumn") + ".AttributeName = " + "!\"SDT:" + sdtGridColumn + "\"");
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumn") + ".ColumnTitle = " + PathCollectionHelper.FormatText(sdtGridColumn.ShortDescription));
                    methodGenerated.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webFormNode.GetPropertyValue("GridColumn"), sdtGridColumn.CanBeSelectedInGrid));
                    methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridColumns") + ".Add(&" + webFormNode.GetPropertyValue("GridColumn") + ")");
                }
                // The finished collection is assigned into the configuration's GridColumns only
                // after all three loops, so that field holds the complete list.
                methodGenerated.AppendLine("&" + webFormNode.GetPropertyValue("GridConfiguration") + ".GridColumns = &" + webFormNode.GetPropertyValue("GridColumns"));

                return methodGenerated.ToString();
            }

            // Reached when column selection is not allowed or when
            // ShouldGenerateRuntimeColumnSelection returns false.
            return null;

        }

        // Produces the body of the ApplyFreezeColumnTitles routine that ApplyGridConfiguration
        // calls.
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            // Non-web targets get no body and this method returns null.
            if (IsWebTarget())
            {
                StringBuilder code = new StringBuilder();
                WebFormNode webFormNode = (Parent as WebFormNode);
                // Copies the frozen-titles setting from the loaded grid configuration into the
                // grid's FreezeColumnTitles variable, then applies it to the class collection.
                code.AppendLine("&" + FreezeColumnTitles + " = &" + webFormNode.GetPropertyValue("GridConfiguration") + ".FreezeColumnTitles");
                // The helper appends its runtime statements to the same builder, so they come
                // after the copied setting and can use it.
                GridContainerClassesHelper.AppendFreezeColumnTitlesInRuntime(code, FreezeColumnTitles, ClassCollection);
                return code.ToString();
            }

            return null;
        }

        // Produces the routine that applies a stored grid configuration; the order of its Do calls
        // matters, as each later step reads what an earlier one set.
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            // When no grid configuration is to be generated, nothing is emitted and null is
            // returned.
            if (ShouldGenerateGridConfiguration())
            {
                WebFormNode webFormNode = (Parent as WebFormNode);

                StringBuilder code = new StringBuilder();

                // The column-list routine runs before the load call, so the configuration already
                // holds the freshly built GridColumns when it is passed to that call.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                    code.AppendLine("Do " + PropertiesDefinitionServices.GenericNameCreate("LoadAvailableColumns"));

                // The call passes &Pgmname, the GridConfigurationNode text as a literal string,
                // and the configuration variable whose name the parent defines.
                code.AppendLine("SELDAZOLoadGridConfiguration.Call(&Pgmname,!\"" + GridConfigurationNode + "\",&" + webFormNode.GetPropertyValue("GridConfiguration") + ")");

                // This uses the same IsWebTarget test as ApplyFreezeColumnTitles, so the Do line
                // is emitted only when that routine has a body.
                if (IsWebTarget())
                    code.AppendLine("Do " + PropertiesDefinitionServices.GenericNameCreate("ApplyFreezeColumnTitles"));

                // Only the effective value Yes copies the loaded GridColumnsOrder into
                // SelectedColumnOrder; any other value leaves that variable untouched.
                if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
                {
                    code.AppendLine("&" + SelectedColumnOrder + " = &" + webFormNode.GetPropertyValue("GridConfiguration") + ".GridColumnsOrder");
                }

                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    // Hiding and showing columns comes last, after the configuration has been
                    // loaded and the column list built.
                    code.AppendLine("Do " + PropertiesDefinitionServices.GenericNameCreate("HideShowColumns"));
                }

                // The returned text holds between one and five lines, depending on which settings
                // are enabled.
                return code.ToString();
            }
            return null;
        }
    }
}

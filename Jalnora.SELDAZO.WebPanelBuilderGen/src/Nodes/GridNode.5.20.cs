/*
 * Builds snippets of generated procedural source text for a grid on a web form, with each public
 * method returning a block of lines or null when its feature is switched off.
 * ApplyGridConfiguration is the entry snippet: it emits Do calls to the routines registered as
 * LoadAvailableColumns, ApplyFreezeColumnTitles and HideShowColumns, and their bodies come from
 * methods bound to those names by BaseDesignerNodeMethodImplementer. The snippets share the parent
 * web form's GridConfiguration, GridColumns and GridColumn variables, so text written by one
 * routine is read by the next. Variable names in the emitted code come from GetVariableRaw, either
 * on this node or on the parent form.
 */
using System.Collections.Generic;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Grid
    // Declares the variables, controls and methods this node contributes, each with a name
    // template containing {InternalName}; for a grid named Orders, the template
    // GridOrder_{InternalName} is meant to give GridOrder_Orders.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.PublicOnly, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PublicOnly, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PublicOnly, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PublicOnly, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PublicOnly, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PublicOnly, "ExcelFileName_{InternalName}", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.MethodGenerator, MethodVisibilityType_Enum.PublicOnly, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.MethodGenerator, MethodVisibilityType_Enum.PublicOnly, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.MethodGenerator, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.PublicOnly, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.MethodGenerator, MethodVisibilityType_Enum.PublicOnly, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.PublicOnly, @"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.PublicOnly, @"'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.PublicAndPrivate, @"'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.PublicOnly, @"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.PublicOnly, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PublicOnly, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.PublicOnly, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PublicOnly, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PublicOnly, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PublicOnly, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PublicOnly, "SelectedColumnOrder_{InternalName}", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.PublicOnly, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Variable, ControlVisibilityType_Enum.PublicOnly, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.PublicOnly, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.PublicOnly, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Variable, ControlVisibilityType_Enum.PublicOnly, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Variable, ControlVisibilityType_Enum.PublicOnly, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.PublicOnly, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.PublicOnly, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.PublicOnly, @"ExtendedGridUC_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Emits its steps in a fixed order: the available-column list is built before the load
        // call, so the configuration already holds the designed columns when it is loaded. The
        // freeze, column-order and hide/show steps come after the call because they read values
        // from the loaded configuration.
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            // When this check fails, no text is built and the method returns null.
            if (ShouldGenerateGridConfiguration())
            {
                WebFormNode webform = Parent as WebFormNode;

                StringBuilder code = new StringBuilder();
                // The same check guards the HideShowColumns call further down, so column loading
                // and hiding are emitted together or not at all.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    code.AppendLine("Do " + GetMethodPropertyRaw("LoadAvailableColumns"));
                }
                // Passes the running program name, this grid's name as a ! literal and the form's
                // configuration variable, which lets each grid keep its own stored settings.
                code.AppendLine(string.Format("K2BLoadGridConfiguration.Call(&Pgmname,!\"{0}\",&{1})", GetName(), webform.GetVariableRaw("GridConfiguration")));

                if (ShouldGenerateFreezeColumnTitles())
                {
                    code.AppendLine("Do " + GetMethodPropertyRaw("ApplyFreezeColumnTitles"));
                }
                // Only the effective value Yes emits the copy of GridColumnsOrder into
                // SelectedColumnOrder; any other value leaves that variable untouched.
                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue.Yes)
                {
                    code.AppendLine(string.Format("&{0} = &{1}.GridColumnsOrder", GetVariableRaw("SelectedColumnOrder"), webform.GetVariableRaw("GridConfiguration")));
                }
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    code.AppendLine("Do " + GetMethodPropertyRaw("HideShowColumns"));
                }
                return code.ToString();
            }

            return null;
        }
        // Called from the ApplyGridConfiguration snippet through a Do line, so the configuration
        // has already been loaded when this code runs.
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            if (ShouldGenerateFreezeColumnTitles())
            {
                StringBuilder code = new StringBuilder();
                WebFormNode webform = Parent as WebFormNode;

                // This assignment must come before the class lines appended next, because those
                // lines read the FreezeColumnTitles variable set here.
                code.AppendLine(string.Format("&{0} = &{1}.FreezeColumnTitles", GetVariableRaw("FreezeColumnTitles"),
                    webform.GetVariableRaw("GridConfiguration")));

                // Passes the variable names rather than values, so the helper appends lines that
                // refer to FreezeColumnTitles and ClassCollection by name.
                AppendFreezeColumnTitlesClass(code, GetVariableRaw("FreezeColumnTitles"), GetVariableRaw("ClassCollection"));

                return code.ToString();
            }
            return null;
        }
        // Registered under LoadAvailableColumns, the name that ApplyGridConfiguration uses in its
        // Do line. The result is a collection with one item per selectable column, stored into the
        // form's GridConfiguration.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            IEnumerable<AttributeNode> attributes;
            IEnumerable<VariableNode> variables;
            IEnumerable<SDTVariableNode> sdts;
            // Because && short-circuits, ShouldGenerateRuntimeColumnSelection runs only when
            // selection is allowed, and the three out sequences are read only inside this branch.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out sdts))
            {
                StringBuilder code = new StringBuilder();
                WebFormNode webform = Parent as WebFormNode;
                // Starts a fresh collection on each run, so columns from an earlier run are not
                // carried over.
                code.AppendLine(string.Format("&{0} = new()", webform.GetVariableRaw("GridColumns")));
                // Attributes are emitted first, then variables, then SDT entries, and this sets
                // the order of items in the collection.
                foreach (AttributeNode attribute in attributes)
                {
                    // GridColumn is re-created before each column so that the fields set next
                    // belong to a new item and not to the one just added.
                    code.AppendLine(string.Format("&{0} = new()", webform.GetVariableRaw("GridColumn")));
                    // A plain attribute is identified by its bare name inside a ! literal.
                    code.AppendLine(string.Format(@"&{0}.AttributeName = !""{1}""", webform.GetVariableRaw("GridColumn"), attribute.GetName()));
                    // The title goes through Quoted, while the name is placed directly between the
                    // literal's quotes.
                    code.AppendLine(string.Format("&{0}.ColumnTitle = {1}", webform.GetVariableRaw("GridColumn"), Quoted(attribute.Title)));
                    code.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webform.GetVariableRaw("GridColumn"), attribute.IsDefault));
                    code.AppendLine(string.Format("&{0}.Add(&{1})", webform.GetVariableRaw("GridColumns"), webform.GetVariableRaw("GridColumn")));
                }
                foreach (VariableNode variable in variables)
                {
                    code.AppendLine(string.Format("&{0} = new()", webform.GetVariableRaw("GridColumn")));
                    // A variable column is marked with a leading &; a variable named Total gives
                    // AttributeName !"&Total", which keeps it apart from an attribute that has the
                    // same name.
                    code.AppendLine(string.Format(@"&{0}.AttributeName = !""&{1}""", webform.GetVariableRaw("GridColumn"), variable.GetName()));
                    code.AppendLine(string.Format("&{0}.ColumnTitle = {1}", webform.GetVariableRaw("GridColumn"), Quoted(variable.Title)));
                    code.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webform.GetVariableRaw("GridColumn"), variable.IsDefault));
                    code.AppendLine(string.Format("&{0}.Add(&{1})", webform.GetVariableRaw("GridColumns"), webform.GetVariableRaw("GridColumn")));
                }
                foreach (SDTVariableNode sdt in sdts)
                {
                    code.AppendLine(string.Format("&{0} = new()", webform.GetVariableRaw("GridColumn")));
                    // An SDT column gets an SDT: prefix, so an entry named Item is written as
                    // !"SDT:Item".
                    code.AppendLine(string.Format(@"&{0}.AttributeName = !""SDT:{1}""", webform.GetVariableRaw("GridColumn"), sdt.GetName()));
                    code.AppendLine(string.Format("&{0}.ColumnTitle = {1}", webform.GetVariableRaw("GridColumn"), Quoted(sdt.Title)));
                    code.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webform.GetVariableRaw("GridColumn"), sdt.IsDefault));
                    code.AppendLine(string.Format("&{0}.Add(&{1})", webform.GetVariableRaw("GridColumns"), webform.GetVariableRaw("GridColumn")));
                }
                // Runs after all three loops; if every sequence is empty, an empty collection is
                // still assigned to the configuration.
                code.AppendLine(string.Format("&{0}.GridColumns = &{1}", webform.GetVariableRaw("GridConfiguration"), webform.GetVariableRaw("GridColumns")));
                return code.ToString();
            }

            // Returned when runtime column selection is disabled or
            // ShouldGenerateRuntimeColumnSelection reports nothing to generate.
            return null;
        }
    }
    #endregion
}

/*
 * Builds the generated-code text for a grid's runtime configuration routines, returning null
 * whenever the grid option that a routine depends on is off. ApplyGridConfiguration emits the main
 * routine, which uses Do to invoke the routines built by GenerateLoadAvailableColumns and
 * ApplyFreezeColumnTitles, so the conditions that gate those calls have to agree with the
 * conditions inside each builder. The parent WebFormNode supplies the shared variable names, such
 * as GridColumns, GridColumn and GridConfiguration, and all three methods write into them. The
 * column list is filled before the configuration load call, and settings are read from
 * GridConfiguration only after that call.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Controls;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Attributes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every generated name below is a template that is filled from the node's InternalName, so a
    // grid named Orders gets GridOrder_Orders and the routine 'ExportToCsv_Orders'. Two grids on
    // one form therefore never share a variable, control or event.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Standard, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.FixPart, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.FixPart, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.FixPart, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns",MethodType_Enum.FixPart, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [ControlDef("ExportControl", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [MethodDef("SelectColumns", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator

    {
        // Emits code that rebuilds the list of selectable columns and stores it in the form's grid
        // configuration. Attributes are added first, then variables, then SDT collections, each in
        // the order the out sequences give them.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // The builder stays null unless there is something to emit, and the caller reads a
            // null return as nothing to generate.
            StringBuilder sb = null;
            // The && short-circuits, so ShouldGenerateRuntimeColumnSelection runs, and fills the
            // three sequences, only when runtime column selection is allowed. The sequences are
            // read only inside this branch.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> variablesAttributes, out IEnumerable<SDTVariableNode> SDTCollectionAttributes))
            {
                sb = new StringBuilder();
                
                // The parent form owns the names of the collection, item and configuration
                // variables used in every emitted line.
                WebFormNode form = GetParent() as WebFormNode;

                // The emitted code clears the collection first, so running the routine again does
                // not add the columns twice.
                sb.NewLineAppend("&", form.GridColumns, " = new()");
                foreach (AttributeNode attribute in attributes)
                {
                    // Each column starts from a freshly created item before its fields are set and
                    // it is added.
                    sb.NewLineAppend("&", form.GridColumn, " = new()");
                    sb.NewLineAppend("&", form.GridColumn, ".AttributeName = !\"", attribute.Name, "\"");
                    sb.NewLineAppend("&", form.GridColumn, ".ColumnTitle = ", QUOT, attribute.Caption, QUOT);
                    // VisibilityPropertyValue is placed in the code without quotes, so it is
                    // emitted as a value or expression and not as a string.
                    sb.NewLineAppend(string.Format("&{0}.ShowAttribute = {1}", form.GridColumn, attribute.VisibilityPropertyValue)); 
                    sb.NewLineAppend("&", form.GridColumns, ".Add(&", form.GridColumn, ")");
                }
                foreach (VariableNode variable in variablesAttributes)
                {
                    sb.NewLineAppend("&", form.GridColumn, " = new()");
                    // Variable columns get an & before the name, so a variable Total is stored as
                    // AttributeName "&Total" and can be told apart from an attribute named Total.
                    sb.NewLineAppend("&", form.GridColumn, ".AttributeName = !\"&", variable.Name, "\"");
                    sb.NewLineAppend("&", form.GridColumn, ".ColumnTitle = ", QUOT, variable.Caption, QUOT);
                    sb.NewLineAppend(string.Format("&{0}.ShowAttribute = {1}", form.GridColumn, variable.VisibilityPropertyValue));    
                    sb.NewLineAppend("&", form.GridColumns, ".Add(&", form.GridColumn, ")");
                }
                foreach (SDTVariableNode variable in SDTCollectionAttributes)
                {
                    sb.NewLineAppend("&", form.GridColumn, " = new()");
                    // SDT collection columns get an SDT: prefix, so a collection Lines becomes
                    // "SDT:Lines".
                    sb.NewLineAppend("&", form.GridColumn, ".AttributeName = !\"SDT:", variable.Name, "\"");
                    // SDT nodes take the column title from Description, where attributes and
                    // variables use Caption.
                    sb.NewLineAppend("&", form.GridColumn, ".ColumnTitle = ", QUOT, variable.Description, QUOT);
                    sb.NewLineAppend(string.Format("&{0}.ShowAttribute = {1}", form.GridColumn, variable.VisibilityPropertyValue));
                    sb.NewLineAppend("&", form.GridColumns, ".Add(&", form.GridColumn, ")");
                }
                // The finished list is attached to the configuration only after every column has
                // been added.
                sb.NewLineAppend("&", form.GridConfiguration, ".GridColumns = &", form.GridColumns);
                return sb.ToString();
            }
            return null;
        }

        // Emits two assignments when freezing column titles applies. The first copies the saved
        // flag out of the configuration into the grid's FreezeColumnTitles variable, with the &
        // prefix.
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            var sb = new StringBuilder();
            if (this.ShouldGenerateFreezeColumnTitles())
            {
                var form = this.GetParent() as WebFormNode;
                sb.AppendLine($"&{FreezeColumnTitles} = &{form.GridConfiguration}.FreezeColumnTitles");
                // This line uses FreezeColumnTitles without the & prefix and assigns
                // ClassCollection to it.
                sb.AppendLine(FreezeColumnTitles, " = ", ClassCollection);
                return sb.ToString();
            }
            return null;
        }

        // Emits the routine that sets up the grid's configuration. The order of its steps matters:
        // defaults are built before the load call, and values are read from the configuration
        // after it.
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            // With grid configuration off, the whole routine is skipped. Because of that, none of
            // the helper routines below are called from here.
            if (!this.ShouldGenerateGridConfiguration())
                return null;

            var form = this.GetParent() as WebFormNode;

            var sb = new StringBuilder();

            if (this.ShouldGenerateAllowRuntimeColumnSelection())
                sb.AppendLine($"Do {NameAndCaption("LoadAvailableColumns")}");
            // The configuration is identified by the running program's name together with this
            // grid's internal name, passed as a literal.
            sb.AppendLine($"SELDAZOLoadGridConfiguration.Call(&Pgmname,!\"{this.InternalName}\",&{form.GridConfiguration})");
            if (this.ShouldGenerateFreezeColumnTitles())
                sb.AppendLine($"Do {NameAndCaption("ApplyFreezeColumnTitles")}");
            // The column order is copied only when the effective reorder value equals the enum's
            // default value, which is the member whose value is zero.
            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == default(RuntimeColumnReorderValue))
                sb.AppendLine($"&{SelectedColumnOrder} = &{form.GridConfiguration}.GridColumnsOrder");

            // Showing and hiding columns comes last, after the column list and the loaded
            // configuration are both in place.
            if (this.ShouldGenerateAllowRuntimeColumnSelection())
            {
                // Generate this only when the Grid property "Whether to allow column selection at runtime" is set to Yes
                sb.AppendLine($"Do {NameAndCaption("HideShowColumns")}");
            }
            // A grid with every option off except configuration still returns the load call line.
            return sb.ToString();
        }
    }
}

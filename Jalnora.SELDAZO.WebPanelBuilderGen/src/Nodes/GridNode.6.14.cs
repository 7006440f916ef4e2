/*
 * Part of the grid node: its attributes declare the methods, controls and variables a grid adds to
 * a generated web panel, and its methods build the source text of routines marked with
 * BaseDesignerNodeMethodImplementerAttribute. Each name format puts the node's InternalName in
 * place of {InternalName}, so a grid named Grid1 gets variables such as GridOrder_Grid1 and events
 * such as 'Export_Grid1'. ApplyGridConfiguration builds the top-level routine. It emits Do
 * statements naming LoadAvailableColumns, ApplyFreezeColumnTitles and HideShowColumns around a
 * SELDAZOLoadGridConfiguration call, so the routines built by the other two methods run after or
 * around that load. All three read or write the parent web form's GridConfiguration variable and
 * return null when their feature does not apply.
 */
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using LanviRa.Resources;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, ControlDef and VariableDef pairs a logical name with a generated-name
    // format. The format becomes an event or subroutine literal, a member reference or a variable
    // name once InternalName is substituted, so renaming the node renames every generated
    // identifier.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [MethodDef("ApplyGridConfiguration",
        MethodType_Enum.SubroutineCall,
        MethodVisibilityType_Enum.MethodImplPublic,
        "'E_ApplyGridConfiguration({InternalName})'",
        isFormMethod: true)]
    [MethodDef("ApplyFreezeColumnTitles",
        MethodType_Enum.SubroutineCall,
        MethodVisibilityType_Enum.MethodImplPublic,
        "'E_ApplyFreezeColumnTitles({InternalName})'",
        isFormMethod: true)]
    [ControlDef("ExportControl",
        ControlType_Enum.SubroutineContainer,
        ControlVisibilityType_Enum.MethodImplPrivate,
        "Export_{InternalName}")]
    [MethodDef("ExportEvent",
        MethodType_Enum.EventRaise,
        MethodVisibilityType_Enum.MethodImplPublic,
        "'Export_{InternalName}'",
        isFormMethod: true)]
    [ControlDef("FreezeColumnTitlesControlContainer",
        ControlType_Enum.SubroutineContainer,
        ControlVisibilityType_Enum.MethodImplPrivate,
        "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.MethodImplPublic, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.MethodImplPublic, "GridOrders_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.MethodImplPublic, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.MethodImplPublic, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.MethodImplPublic, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.MethodImplPublic, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataAction", VariableVisibilityType_Enum.MethodImplPublic, "GridMetadataAction_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.MethodImplPublic, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.MethodImplPublic, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.MethodImplPublic, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef( "GridMetadataColumnGroup", VariableVisibilityType_Enum.MethodImplPublic, "GridMetadataColumnGroup_{InternalName}", true)]
    [ControlDef("OrderByUC", ControlType_Enum.SubroutineContainer,
        ControlVisibilityType_Enum.MethodImplPrivate,
        "ExtendedGridUC_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.SubroutineContainer,
        ControlVisibilityType_Enum.MethodImplPrivate,
        "ExtendedGridUC_{InternalName}")]
    [ControlDef("ColumnFilterSections",
        ControlType_Enum.SubroutineContainer,
        ControlVisibilityType_Enum.MethodImplPrivate,
        "ColumnFilterSections_{InternalName}")]
    [ControlDef("ExportToCsvControl",
        ControlType_Enum.SubroutineContainer,
        ControlVisibilityType_Enum.MethodImplPrivate,
        "ExportToCsv_{InternalName}")]
    [MethodDef("ExportToCsvEvent",
        MethodType_Enum.EventRaise,
        MethodVisibilityType_Enum.MethodImplPublic,
        "'ExportToCsv_{InternalName}'",
        isFormMethod: true)]
    [ControlDef("ImportFromCsvCtl",
        ControlType_Enum.SubroutineContainer,
        ControlVisibilityType_Enum.MethodImplPrivate,
        "ImportFromCsvControl_{InternalName}")]
    [MethodDef("ImportFromCsv",
        MethodType_Enum.EventRaise,
        MethodVisibilityType_Enum.MethodImplPublic,
        "'ImportFromCsv_{InternalName}'",
        isFormMethod: true)]
    [ControlDef("SelectColumns",
        ControlType_Enum.SubroutineContainer,
        ControlVisibilityType_Enum.MethodImplPrivate,
        "SELDAZOSelectColumns{InternalName}")]
    [MethodDef(
        "SelectColumns",
        MethodType_Enum.EventRaise,
        MethodVisibilityType_Enum.MethodImplPublic,
        "'E_SelectColumns({InternalName})'",
        isFormMethod: true)]
    [MethodDef("SwitchToGridView",
        MethodType_Enum.EventRaise,
        visibility: MethodVisibilityType_Enum.MethodImplPrivate,
        eventFormat: "'ToggleContentView_{InternalName}'",
        isFormMethod: true)]
    [MethodDef("HideShowColumns",
        MethodType_Enum.SubroutineCall,
        MethodVisibilityType_Enum.MethodImplPublic,
        "'E_HideShowColumns({InternalName})'",
        isFormMethod: true)]
    [MethodDef("OnLineActivateSubroutine",
        MethodType_Enum.SubroutineCall,
        MethodVisibilityType_Enum.RefreshData,
        "'U_OnLineActivate({InternalName})'",
        isFormMethod: true)]
    [MethodDef("OnLineActivateEvent",
        MethodType_Enum.EventRaise,
        MethodVisibilityType_Enum.MethodImplPublic,
        "{InternalName}.OnLineActivate",
        isFormMethod: true)]
    [MethodDef("ColumnOrderChanged",
        MethodType_Enum.EventRaise,
        MethodVisibilityType_Enum.MethodImplPublic,
        "ExtendedGridUC_{InternalName}.ColumnOrderChanged",
        isFormMethod: true)]
    [MethodDef("OrderByUCClick",
        MethodType_Enum.EventRaise,
        MethodVisibilityType_Enum.MethodImplPublic,
        "ExtendedGridUC_{InternalName}.OrderByChanged",
        isFormMethod: true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.MethodImplPublic, "ExcelFileName_{InternalName}", true)]
    public class GridNode : BaseGridNode,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
        Jalnora.SELDAZO.Common.IGrid,
        Jalnora.SELDAZO.Common.IStandardActionsSecurity, 
        Jalnora.SELDAZO.Common.Interop.IGenerateObject,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator
    {
       
        // Builds code that fills the web form's GridColumns collection with one entry per
        // candidate column and then stores it in GridConfiguration.GridColumns. It returns null
        // unless runtime column selection is allowed and ShouldGenerateRuntimeColumnSelection
        // reports columns to generate.
        [BaseDesignerNodeMethodImplementerAttribute("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // All three are filled by the out parameters of ShouldGenerateRuntimeColumnSelection.
            // They are only read inside the branch, which runs only after that call has returned
            // true.
            IEnumerable <AttributeNode> attributeColumns;
            IEnumerable <VariableNode> structureColumns;
            IEnumerable<SDTVariableNode> sdtColumns;
            // Because && short-circuits, ShouldGenerateRuntimeColumnSelection is not called when
            // GetAllowRuntimeColumnSelectionValue is false, and the method returns null.
            if(GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out attributeColumns, out structureColumns, out sdtColumns))
            {
                StringBuilder sb = new StringBuilder();
                // GridColumns, GridColumn and GridConfiguration are names on the parent web form,
                // so every grid in the form writes into the same variables.
                WebFormNode webForm = this.GetParentOfType(typeof(WebFormNode)) as WebFormNode; 
                // Resets the collection so each run of the generated routine starts with an empty
                // column list.
                sb.Append($"&{webForm.GridColumns} = new()");
                // Attribute columns use the plain attribute name, for example an attribute named
                // CustomerId gives AttributeName = !"CustomerId".
                foreach(AttributeNode attr in attributeColumns)
                {
                    sb.Append($"&{webForm.GridColumn} = new()");
                    sb.Append($"&{webForm.GridColumn}.AttributeName = !\"{attr.Name}\"");
                    sb.Append($"&{webForm.GridColumn}.ColumnTitle = {Helpers.WrapStringLiteral(attr.Description)}");
                    sb.Append($"&{webForm.GridColumn}.ShowAttribute = {Helpers.BooleanToBooleanLiteral(attr.ShowDescription)}");
                    sb.Append($"&{webForm.GridColumns}.Add(&{webForm.GridColumn})");
                }
                // Structure variables are marked with a leading ampersand: a variable named Total
                // gives AttributeName = !"&Total".
                foreach (VariableNode attr in structureColumns)
                {
                    sb.Append($"&{webForm.GridColumn} = new()");
                    sb.Append($"&{webForm.GridColumn}.AttributeName = !\"&{attr.Name}\"");
                    sb.Append($"&{webForm.GridColumn}.ColumnTitle = {Helpers.WrapStringLiteral(attr.Description)}");
                    sb.Append($"&{webForm.GridColumn}.ShowAttribute = {Helpers.BooleanToBooleanLiteral(attr.ShowDescription)}");
                    sb.Append($"&{webForm.GridColumns}.Add(&{webForm.GridColumn})");
                }
                // SDT variables get an "SDT:" prefix, so a variable named Lines gives
                // AttributeName = !"SDT:Lines". The three prefixes let generated code tell the
                // column kinds apart.
                foreach (SDTVariableNode attr in sdtColumns)
                {
                    sb.Append($"&{webForm.GridColumn} = new()");
                    sb.Append($"&{webForm.GridColumn}.AttributeName = !\"SDT:{attr.Name}\"");
                    sb.Append($"&{webForm.GridColumn}.ColumnTitle = {Helpers.WrapStringLiteral(attr.Description)}");
                    sb.Append($"&{webForm.GridColumn}.ShowAttribute = {Helpers.BooleanToBooleanLiteral(attr.ShowDescription)}");
                    sb.Append($"&{webForm.GridColumns}.Add(&{webForm.GridColumn})");
                }
                // Runs after every column has been added, so the configuration receives the full
                // list in order: attributes, then structure variables, then SDT variables.
                sb.Append($"&{webForm.GridConfiguration}.GridColumns = &{webForm.GridColumns}");
                return sb.ToString();
            }
            // A null result tells the caller there is no body to generate for this routine.
            return null;
        }

        // Builds the body that copies the saved FreezeColumnTitles setting out of the loaded grid
        // configuration into this grid's own variable.
        [BaseDesignerNodeMethodImplementerAttribute("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            // Only grids for which IsParentGridNode returns true get this body; for others the
            // method returns null. ApplyGridConfiguration uses the same test before emitting its
            // Do call.
            if (IsParentGridNode())
            {
                StringBuilder sb = new StringBuilder();
                
                WebFormNode webFormNode = this.GetParentOfType(typeof(WebFormNode)) as WebFormNode; 
                // Reads GridConfiguration, so it only has data after SELDAZOLoadGridConfiguration
                // has filled that variable, which is the order ApplyGridConfiguration emits.
                sb.Append($"&{FreezeColumnTitles} = &{webFormNode.GridConfiguration}.FreezeColumnTitles");
                // Appends further statements to the same builder, using the freshly assigned
                // FreezeColumnTitles variable and ClassCollection.
                SetParentAutoRefreshProperties(sb, FreezeColumnTitles, ClassCollection);
                return sb.ToString();
            }
            return null;
        }

        // Builds the routine that loads this grid's saved configuration and then applies it:
        // frozen titles, column order and column visibility.
        [BaseDesignerNodeMethodImplementerAttribute("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            // When no grid configuration is to be generated, the whole routine is omitted and null
            // is returned.
            if (ShouldGenerateGridConfiguration())
            {
                WebFormNode webForm = this.GetParentOfType(typeof(WebFormNode)) as WebFormNode;
                StringBuilder sb = new StringBuilder();
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    // The available columns must be loaded before the configuration load, so that
                    // the column list is in GridConfiguration when SELDAZOLoadGridConfiguration is
                    // called.
                    sb.Append($"Do {LoadAvailableColumns}");
                }
                // The grid's InternalName and the program name stored in &Pgmname identify the
                // saved configuration; for Grid1 the literal passed is !"Grid1".
                sb.Append($"SELDAZOLoadGridConfiguration.Call(&Pgmname,!\"{this.InternalName}\",&{webForm.GridConfiguration})");
                // Matches the condition inside ApplyFreezeColumnTitles, so a Do is emitted only
                // when that routine has a body.
                if (IsParentGridNode())
                {
                    sb.Append($"Do {ApplyFreezeColumnTitles}");
                }
                // Column order is copied only when the effective reorder value is exactly True;
                // any other RuntimeColumnReorderValue leaves SelectedColumnOrder untouched.
                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.True)
                {
                    sb.Append($"&{SelectedColumnOrder} = &{webForm.GridConfiguration}.GridColumnsOrder");
                }
                // Same test as the first step, so columns are hidden or shown only when they were
                // loaded at the start, and only after the configuration has been read.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    sb.Append($"Do {HideShowColumns}");
                }
                return sb.ToString();
            }
            // A null result tells the caller there is no grid-configuration routine for this node.
            return null;
        }
    }
}

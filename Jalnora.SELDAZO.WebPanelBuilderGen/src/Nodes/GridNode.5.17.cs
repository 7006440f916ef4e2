/*
 * Generates script text for a web panel grid's runtime configuration: the list of columns the user
 * may choose from, the frozen column titles, and a subroutine that applies a saved grid
 * configuration. The class attributes declare the per-grid events, user controls, variables and
 * subroutines, whose names are built from the grid's InternalName. Each public method returns its
 * script only when the grid's settings call for it, and null otherwise. ApplyGridConfiguration
 * emits calls, by name, to the subroutines whose bodies the other two methods and HideShowColumns
 * supply, so the order of those calls fixes the order of work in the generated code.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System.Runtime.CompilerServices;
using System.Text;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every pattern here embeds {InternalName}, so two grids in one web panel get separate events,
    // controls and variables. A name in single quotes declares a user event or subroutine, and a
    // dotted name such as {InternalName}.OnLineActivate binds to an event raised by a control.
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // The attribute links this method to the subroutine named LoadAvailableColumns, which
        // ApplyGridConfiguration calls with Do.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateLoadAvailableColumns()
        {
            // Both conditions must hold. The out lists are read only inside the branch, where
            // ShouldGenerateRuntimeColumnSelection has returned true.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out var attributes, out var variables, out var sdtVariables))
            {
                StringBuilder script = new StringBuilder();
                // Variables such as GridColumns and GridColumn are looked up on the top-level web
                // form and not on this grid, so every grid in the form shares them.
                WebFormNode webForm = this.GetTopParentAs<WebFormNode>();

                // The collection is recreated first, so each run of the generated subroutine
                // builds the list from scratch. A second run does not append duplicates.
                script.AppendLine("&" + webForm.Load<VariableNode>("GridColumns") + " = new()");

                // Columns are added in this order: attributes, then plain variables, then SDT
                // variables. The runtime list follows that order, not the layout order of the
                // grid.
                foreach (AttributeNode attribute in attributes)
                {
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumn") + " = new()");
                    // An attribute column is keyed by its bare name. For example, an attribute
                    // named Price gives AttributeName = !"Price".
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumn") + ".AttributeName = !\"" + attribute.Name + "\"");
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumn") + ".ColumnTitle = " + GetControlDescription(attribute).Quote());
                    // The bool is formatted by string.Format, so the emitted value is True or
                    // False.
                    script.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.Load<VariableNode>("GridColumn"), attribute.Visible));
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumns") + ".Add(&" + webForm.Load<VariableNode>("GridColumn") + ")");
                }

                foreach (VariableNode variable in variables)
                {
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumn") + " = new()");
                    // A variable column's key gets an & prefix to keep it apart from an attribute
                    // of the same name. A variable Total gives !"&Total".
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumn") + ".AttributeName = !\"&" + variable.Name + "\"");
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumn") + ".ColumnTitle = " + variable.Description.Quote());
                    script.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.Load<VariableNode>("GridColumn"), variable.Visible));
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumns") + ".Add(&" + webForm.Load<VariableNode>("GridColumn") + ")");
                }

                foreach (SDTVariableNode sdtVariable in sdtVariables)
                {
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumn") + " = new()");
                    // An SDT variable column's key gets an SDT: prefix. For example, Lines gives
                    // !"SDT:Lines".
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumn") + ".AttributeName = !\"SDT:" + sdtVariable.Name + "\"");
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumn") + ".ColumnTitle = " + sdtVariable.Description.Quote());
                    script.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.Load<VariableNode>("GridColumn"), sdtVariable.Visible));
                    script.AppendLine("&" + webForm.Load<VariableNode>("GridColumns") + ".Add(&" + webForm.Load<VariableNode>("GridColumn") + ")");
                }


                // The finished collection is assigned to the shared GridConfiguration only after
                // every column has been added.
                script.AppendLine("&" + webForm.Load<VariableNode>("GridConfiguration") + ".GridColumns = &" + webForm.Load<VariableNode>("GridColumns"));

                return script.ToString();
            }

            // Null, not an empty string, tells the caller that no subroutine body is needed.
            return null;
        }
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ApplyFreezeColumnTitles()
        {
            // This uses the same guard as ApplyGridConfiguration, which emits the Do that reaches
            // this subroutine.
            if (ShouldGenerateGridConfiguration())
            {
                StringBuilder script = new StringBuilder();
                WebFormNode webForm = this.GetTopParentAs<WebFormNode>();

                // The flag is copied from the loaded GridConfiguration into this grid's own
                // FreezeColumnTitles variable. The generated subroutine therefore has to run after
                // K2BLoadGridConfiguration has filled the configuration.
                script.AppendLine("&" + this.Get("FreezeColumnTitles") + " = &" + webForm.Load<VariableNode>("GridConfiguration") + ".FreezeColumnTitles");
                // The description of the freeze-titles container node is emitted as the name to
                // call. It is passed this grid's flag and its ClassCollection variable.
                script.AppendLine(FreezeColumnTitlesControlContainerNode.Description + "(&" + this.Get("FreezeColumnTitles") + ", &" + this.Get("ClassCollection") + ")");

                return script.ToString();
            }

            return null;
        }
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ApplyGridConfiguration()
        {
            if (ShouldGenerateGridConfiguration())
            {
                var webPanel = GetTopParentAs<WebFormNode>();

                StringBuilder script = new StringBuilder();

                // This check comes before the load call. The default column list is therefore in
                // GridConfiguration before K2BLoadGridConfiguration receives it.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    script.AppendLine("Do " + this.Load<MethodNode>("LoadAvailableColumns"));
                }

                // The program name and this grid's InternalName are passed, so each grid on each
                // panel loads its own configuration. The result is written into the shared
                // GridConfiguration variable.
                script.AppendLine("K2BLoadGridConfiguration.Call(&Pgmname,!\"" + InternalName + "\",&" + webPanel.Load<VariableNode>("GridConfiguration") + ")");

                // Freezing titles is applied for every reorder setting except DontAllow, including
                // values below Allow.
                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.DontAllow)
                {
                    script.AppendLine("Do " + this.Load<MethodNode>("ApplyFreezeColumnTitles"));
                }

                // The saved column order is copied only when reordering is fully allowed, which is
                // a narrower case than the freeze check above.
                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Allow)
                {
                    script.AppendLine("&" + this.Get("SelectedColumnOrder") + " = &" + webPanel.Load<VariableNode>("GridConfiguration") + ".GridColumnsOrder");
                }

                // Hiding and showing columns comes last, so it works on the configuration just
                // loaded.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    script.AppendLine("Do " + this.Load<MethodNode>("HideShowColumns"));
                }

                return script.ToString();
            }

            // When the guard fails, no ApplyGridConfiguration body is produced, and none of the
            // subroutines it would call are invoked from here.
            return null;
        }
    }
}

/*
 * Generates, for a grid node, the source text of two routines that let end users choose which grid
 * columns are shown at run time. The load routine rebuilds a column collection from the grid's
 * hideable attributes, variables and SDT variables. The hide/show routine runs the load routine,
 * merges saved choices through SELDAZOLoadGridColumns, makes every column visible, saves the list
 * back, then hides each column whose ShowAttribute is false. Both methods return null when runtime
 * column selection is off, and both build the same AttributeName keys, so the Case branches
 * written by the second match the items written by the first.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;

    // The name templates in these attributes embed {InternalName}, so each grid gets its own
    // runtime variable, control and event names, such as GridColumns_{InternalName} or
    // Export_{InternalName}.
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Runtime, "GridTotal_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Runtime, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Runtime, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Runtime, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Runtime, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Runtime, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Runtime, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Runtime, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Runtime, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Runtime, "ExcelFileName_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Runtime, "Export_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Runtime, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Design, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Runtime, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Runtime, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Runtime, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Runtime, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Runtime, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Runtime, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Runtime, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Design | MethodVisibilityType_Enum.Runtime, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Runtime, "SELDAZOSelectColumns{InternalName}", false)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Emits code that resets the web form's GridColumns variable and adds one GridColumn item
        // per hideable column, in the order attributes, variables, then SDT variables. The
        // AttributeName key is the external name for an attribute, the name prefixed with & for a
        // variable, and the name prefixed with SDT: for an SDT variable; a column whose external
        // name is Total yields Total, &Total and SDT:Total. ShowAttribute comes from
        // IsVisibleVariable, or IsVisibleSDTVariable for SDT columns.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            StringBuilder eventCode = null;
            // When runtime column selection is off nothing is built, and the caller gets null
            // rather than an empty string.
            if (this.GetAllowRuntimeColumnSelectionValue())
            {
                eventCode = new StringBuilder();
                WebFormNode webForm = this.GetWebForm() as WebFormNode;
                // Starting from a new collection keeps items from an earlier run from piling up,
                // since the generated HideShowColumns routine calls this routine again each time
                // it runs.
                eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumns")} = new()");
                IEnumerable<AttributeNode> staticAttributes;
                IEnumerable<VariableNode> staticVariables;
                IEnumerable<SDTVariableNode> dynSDTVars;
                // The same call in GenerateHideShowColumnsMethod must yield the same columns, or
                // the keys written here and the Case branches written there drift apart.
                this.GetHideableColumns(out staticAttributes, out staticVariables, out dynSDTVars);
                foreach (var attr in staticAttributes)
                {
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")} = new()");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")}.AttributeName = !\"{attr.ToExternalFullName()}\"");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")}.ColumnTitle = {DQuote(attr.GetPropertyValueString("Description"))}");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")}.ShowAttribute = {attr.GetPropertyValueString("IsVisibleVariable")}");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumns")}.Add(&{webForm.GetPropertyValue("GridColumn")})");
                }
                foreach (var expression in staticVariables)
                {
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")} = new()");
                    // The leading & inside the literal keeps a variable column distinct from an
                    // attribute column with the same external name.
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")}.AttributeName = !\"&{expression.ToExternalFullName()}\"");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")}.ColumnTitle = {DQuote(expression.GetPropertyValueString("Description"))}");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")}.ShowAttribute = {expression.GetPropertyValueString("IsVisibleVariable")}");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumns")}.Add(&{webForm.GetPropertyValue("GridColumn")})");
                }
                foreach (var node in dynSDTVars)
                {
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")} = new()");
                    // The SDT: prefix likewise sets SDT columns apart; the Case branches in
                    // GenerateHideShowColumnsMethod compare against this exact text.
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")}.AttributeName = !\"SDT:{node.ToExternalFullName()}\"");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")}.ColumnTitle = {DQuote(node.GetPropertyValueString("Description"))}");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumn")}.ShowAttribute = {node.GetPropertyValueString("IsVisibleSDTVariable")}");
                    eventCode.AppendLine($"&{webForm.GetPropertyValue("GridColumns")}.Add(&{webForm.GetPropertyValue("GridColumn")})");
                }
                return eventCode.ToString();
            }
            return null;
        }

        // Emits the body of the HideShowColumns subroutine. It returns null when selection is off,
        // and also when all three column sequences are empty, so no routine with an empty Do Case
        // is generated.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            StringBuilder eventCode = null;
            if (this.GetAllowRuntimeColumnSelectionValue())
            {
                eventCode = new StringBuilder();
                IEnumerable<AttributeNode> staticAttributes;
                IEnumerable<VariableNode> staticVariables;
                IEnumerable<SDTVariableNode> dynSDTVars;
                this.GetHideableColumns(out staticAttributes, out staticVariables, out dynSDTVars);
                if (Artech.Common.Collections.Enumerable.IsEmpty(staticAttributes)
                    && Artech.Common.Collections.Enumerable.IsEmpty(staticVariables)
                    && Artech.Common.Collections.Enumerable.IsEmpty(dynSDTVars))
                {
                    return null;
                }
                WebFormNode webForm = this.GetWebForm() as WebFormNode;

                // Runs the generated load routine first, so the collection lists every current
                // column before SELDAZOLoadGridColumns merges saved settings into it, keyed by
                // &Pgmname and this node's ID.
                eventCode.AppendLine($"Do {this.GetMethodName("LoadAvailableColumns")}");
                eventCode.AppendLine($"SELDAZOLoadGridColumns.Call(&Pgmname,\"{this.ID}\",&{webForm.GetPropertyValue("GridColumns")})");
                // This line is written into the generated code as a comment; the generator itself
                // does nothing with it.
                eventCode.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                // resetBuilder collects one Case branch per column while eventCode receives the
                // make-visible lines, so a single pass over each sequence fills both; the branches
                // are inserted later, inside the generated For loop.
                StringBuilder resetBuilder = new StringBuilder();
                foreach (var attr in staticAttributes)
                {
                    eventCode.AppendLine($"{attr.ToExternalFullName()}.Visible = true");
                    // When AllowHideColumnsSaving is set, the column's visibility variable is kept
                    // in step with Visible, both here and in the matching Case branch below.
                    if (this.AllowHideColumnsSaving)
                    {
                        eventCode.AppendLine($"&{attr.GetPropertyValueString("IsVisibleVariable")} = true");
                    }
                    // This key text must equal the AttributeName written by
                    // GenerateLoadAvailableColumns for the same attribute, otherwise the branch
                    // never matches and the column stays visible.
                    resetBuilder.AppendLine($"Case &{webForm.GetPropertyValue("GridColumn")}.AttributeName =!\"{attr.ToExternalFullName()}\"");
                    resetBuilder.AppendLine($"{attr.ToExternalFullName()}.Visible = False");
                    if (this.AllowHideColumnsSaving)
                    {
                        resetBuilder.AppendLine($"&{attr.GetPropertyValueString("IsVisibleVariable")} = false");
                    }
                }
                foreach (var expression in staticVariables)
                {
                    // Variable columns are addressed through their Variable property with an &
                    // prefix, whereas SDT columns below use their Variable property as written.
                    eventCode.AppendLine($"&{expression.GetPropertyValueString("Variable")}.Visible = true");
                    if (this.AllowHideColumnsSaving)
                    {
                        eventCode.AppendLine($"&{expression.GetPropertyValueString("IsVisibleVariable")} = true");
                    }
                    resetBuilder.AppendLine($"Case &{webForm.GetPropertyValue("GridColumn")}.AttributeName =!\"&{expression.ToExternalFullName()}\"");
                    resetBuilder.AppendLine($"&{expression.GetPropertyValueString("Variable")}.Visible = False");
                    if (this.AllowHideColumnsSaving)
                    {
                        resetBuilder.AppendLine($"&{expression.GetPropertyValueString("IsVisibleVariable")} = false");
                    }
                }
                foreach (var node in dynSDTVars)
                {
                    eventCode.AppendLine($"{node.GetPropertyValueString("Variable")}.Visible = true");
                    if (this.AllowHideColumnsSaving)
                    {
                        eventCode.AppendLine($"&{node.GetPropertyValueString("IsVisibleSDTVariable")} = true");
                    }
                    resetBuilder.AppendLine($"Case &{webForm.GetPropertyValue("GridColumn")}.AttributeName =!\"SDT:{node.ToExternalFullName()}\"");
                    resetBuilder.AppendLine($"{node.GetPropertyValueString("Variable")}.Visible = False");
                    if (this.AllowHideColumnsSaving)
                    {
                        resetBuilder.AppendLine($"&{node.GetPropertyValueString("IsVisibleSDTVariable")} = false");
                    }
                }
                // The collection is saved after loading and before the hide pass, so the stored
                // list matches the current set of columns.
                eventCode.AppendLine($"SELDAZOSaveGridColumns.Call(&Pgmname,\"{this.ID}\",&{webForm.GetPropertyValue("GridColumns")}, false)");
                // For each column with ShowAttribute = False, the Do Case runs the branch whose
                // key equals its AttributeName and sets that column invisible; a saved key with no
                // matching branch changes nothing.
                eventCode.AppendLine($"For &{webForm.GetPropertyValue("GridColumn")} in &{webForm.GetPropertyValue("GridColumns")}");
                eventCode.AppendLine($"If &{webForm.GetPropertyValue("GridColumn")}.ShowAttribute = False");
                eventCode.AppendLine($"Do Case");
                eventCode.AppendLine(resetBuilder.ToString());
                eventCode.AppendLine($"EndCase");
                eventCode.AppendLine($"EndIf");
                eventCode.AppendLine($"EndFor");
                return eventCode.ToString();
            }
            // Same null result as in GenerateLoadAvailableColumns when runtime column selection is
            // off.
            return null;
        }
    }
}

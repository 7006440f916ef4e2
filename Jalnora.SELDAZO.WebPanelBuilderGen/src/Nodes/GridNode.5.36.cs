/*
 * A grid designer node uses its attributes to declare the events, subroutines, user controls and
 * variables it adds to a web form, and it emits source text for choosing columns at runtime.
 * GenerateLoadAvailableColumns emits a routine that rebuilds a column collection, with one entry
 * for each hideable attribute, local variable and SDT variable. GenerateHideShowColumnsMethod
 * emits a routine that runs that one and loads the saved column settings. It then makes every
 * hideable column visible, saves the collection and hides each entry whose ShowAttribute is false.
 * Both methods take the same three sequences from GetHideableColumns and the variable names from
 * the parent WebFormNode, so the keys they write must match. Each returns null when runtime column
 * selection is off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Inputs;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Internal;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Outputs;
using Jalnora.SELDAZO.ObjectDesigner.InteropEntities;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every formatter embeds {InternalName}, so two grids on one form get separate members. For
    // example, a grid named Orders gets the variables GridColumns_Orders and GridColumn_Orders,
    // which the generators below look up through the parent form's GetVariableName.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName")]

    [MethodDef(MethodName = "ExportEvent", MethodType = MethodType_Enum.Event, MethodVisibility = MethodVisibilityType_Enum.Protected, MethodNameFormatter = "'Export_{InternalName}'", ExecutableVariable = true)]

    [MethodDef(MethodName = "OnLineActivateSubroutine", MethodType = MethodType_Enum.Subroutine, MethodVisibility = MethodVisibilityType_Enum.Public, MethodNameFormatter = "'U_OnLineActivate({InternalName})'", ExecutableVariable = true)]
    [MethodDef(MethodName = "OnLineActivateEvent", MethodType = MethodType_Enum.Event, MethodVisibility = MethodVisibilityType_Enum.Protected, MethodNameFormatter = "{InternalName}.OnLineActivate", ExecutableVariable = true)]

    [MethodDef(MethodName = "SwitchToGridView", MethodType = MethodType_Enum.Event, MethodVisibility = MethodVisibilityType_Enum.Hidden, MethodNameFormatter = "'ToggleContentView_{InternalName}'",ExecutableVariable = true)]
    [MethodDef(MethodName = "SelectColumns", MethodNameFormatter = "'E_SelectColumns({InternalName})'", MethodType = MethodType_Enum.Event, MethodVisibility = MethodVisibilityType_Enum.Protected, ExecutableVariable = true)]
    [MethodDef(MethodName = "HideShowColumns", MethodNameFormatter = "'E_HideShowColumns({InternalName})'", MethodType = MethodType_Enum.Subroutine, MethodVisibility = MethodVisibilityType_Enum.Protected, ExecutableVariable = true)]
    [MethodDef(MethodName = "OrderByUCClick", MethodNameFormatter = "OrderByUC_{InternalName}.OrderByChanged", MethodType = MethodType_Enum.Event, MethodVisibility = MethodVisibilityType_Enum.Protected, ExecutableVariable = true)]
    [ControlDef(ControlName = "ColumnFilterSections", ControlType = ControlType_Enum.UserControl, VisibleControl = ControlVisibilityType_Enum.Visible, ControlNameFormatter = "ColumnFilterSections_{InternalName}")]
    [ControlDef(ControlName = "GridTotalsUC", ControlType = ControlType_Enum.UserControl, VisibleControl = ControlVisibilityType_Enum.Visible, ControlNameFormatter = "GridTotalsUC_{InternalName}")]
    [ControlDef(ControlName = "SelectColumns", ControlType = ControlType_Enum.UserControl, VisibleControl = ControlVisibilityType_Enum.Visible, ControlNameFormatter = "SELDAZOSelectColumns{InternalName}")]
  
    [ControlDef(ControlName = "OrderByUC", ControlType = ControlType_Enum.UserControl, VisibleControl = ControlVisibilityType_Enum.Visible, ControlNameFormatter = "OrderByUC_{InternalName}")]
    [ControlDef(ControlName = "GridFiltersUC", ControlType = ControlType_Enum.UserControl, VisibleControl = ControlVisibilityType_Enum.Visible, ControlNameFormatter = "GridFiltersUC_{InternalName}")]

    [ControlDef(ControlName = "ExportControl", ControlType = ControlType_Enum.UserControl, VisibleControl = ControlVisibilityType_Enum.Visible, ControlNameFormatter = "Export_{InternalName}")]
    [VariableDef(VariableName = "ErrorMesasge", VisibleVariable = VariableVisibilityType_Enum.Visible, VariableNameFormatter = "ExcelErr_{InternalName}", ExecutableVariable = true)]
    [VariableDef(VariableName = "ExcelFileName", VisibleVariable = VariableVisibilityType_Enum.Visible, VariableNameFormatter = "ExcelFileName_{InternalName}", ExecutableVariable = true)]
    [VariableDef(VariableName = "GridTotal", VisibleVariable = VariableVisibilityType_Enum.Visible, VariableNameFormatter = "GridTotal_{InternalName}", ExecutableVariable = true)]
    [VariableDef(VariableName = "GridOrders", VisibleVariable = VariableVisibilityType_Enum.Visible, VariableNameFormatter = "GridOrders_{InternalName}", ExecutableVariable = true)]
    [VariableDef(VariableName = "GridColumns", VisibleVariable = VariableVisibilityType_Enum.Visible, VariableNameFormatter = "GridColumns_{InternalName}", ExecutableVariable = true)]
    [VariableDef(VariableName = "GridTotals", VisibleVariable = VariableVisibilityType_Enum.Visible, VariableNameFormatter = "GridTotals_{InternalName}", ExecutableVariable = true)]
    [VariableDef(VariableName = "GridColumn", VisibleVariable = VariableVisibilityType_Enum.Visible, VariableNameFormatter = "GridColumn_{InternalName}", ExecutableVariable = true)]
    [VariableDef(VariableName = "SelectedOrderBy", VisibleVariable = VariableVisibilityType_Enum.Visible, VariableNameFormatter = "SelectedOrderBy_{InternalName}", ExecutableVariable = true)]
    [VariableDef(VariableName = "GridOrder", VisibleVariable = VariableVisibilityType_Enum.Visible, VariableNameFormatter = "GridOrder_{InternalName}", ExecutableVariable = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator,
    IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Registered as the LoadAvailableColumns implementation, which is how
        // GenerateHideShowColumnsMethod can emit a Do call to it under the name composed by
        // UserMethodsService.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // Unlike GenerateHideShowColumnsMethod, this still emits text when all three sequences
            // are empty; the routine then only resets the collection.
            if (AllowRuntimeColumnSelection)
            {
                StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> hideableColumns;
                IEnumerable<VariableNode> localVarToHide;
                IEnumerable<SDTVariableNode> hideableSDTVar;
                // The three out sequences are enumerated again here, in the same order as in
                // GenerateHideShowColumnsMethod, so entries and Case branches line up by kind.
                GetHideableColumns(out hideableColumns, out localVarToHide, out hideableSDTVar);


                // The parent must be a WebFormNode: the as cast yields null otherwise, and the
                // next GetVariableName call would throw a NullReferenceException.
                WebFormNode webFormNode = this.Parent as WebFormNode;
                // The collection is recreated before the loops so repeated runs of the routine do
                // not pile up duplicate entries.
                sb.AppendLine("&" + webFormNode.GetVariableName("GridColumns") + " = new()");

                // Each attribute yields five lines: create a GridColumn, set its key and title,
                // set its visibility, and add it. For example, a visible attribute CustomerName
                // gives AttributeName = !"CustomerName" and ShowAttribute = True.
                foreach (var attNode in hideableColumns)
                {
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + " = new()");
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".AttributeName = !\"" + attNode.Name + "\"");
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + attNode.Description + "\"");
                    // String.Format writes the bool as True or False, which becomes the literal in
                    // the generated assignment.
                    sb.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webFormNode.GetVariableName("GridColumn"), attNode.IsVisible));
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumns") + ".Add(&" + webFormNode.GetVariableName("GridColumn") + ")");
                }

                // Local variables are keyed as "&" plus the name, so a variable cannot collide
                // with an attribute of the same name. This key must match the Case text built in
                // GenerateHideShowColumnsMethod.
                foreach (var localVar in localVarToHide)
                {
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + " = new()");
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".AttributeName = !\"&" + localVar.Name + "\"");
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + localVar.Description + "\"");
                    // For variables the default visibility comes from Visible, not IsVisible as
                    // for attributes.
                    sb.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webFormNode.GetVariableName("GridColumn"), localVar.Visible));
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumns") + ".Add(&" + webFormNode.GetVariableName("GridColumn") + ")");
                }

                // SDT variables are keyed as "SDT:" plus the name, again kept in step with the
                // Case branch in GenerateHideShowColumnsMethod.
                foreach (var sdtVar in hideableSDTVar)
                {
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + " = new()");
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".AttributeName = !\"SDT:" + sdtVar.Name + "\"");
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".ColumnTitle = !\"" + sdtVar.Description + "\"");
                    sb.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webFormNode.GetVariableName("GridColumn"), sdtVar.Visible));
                    sb.AppendLine("&" + webFormNode.GetVariableName("GridColumns") + ".Add(&" + webFormNode.GetVariableName("GridColumn") + ")");
                }


                // The StringBuilder holds the whole routine body, which is returned as a single
                // string.
                return sb.ToString();
            }

            return null;
        }

        // Builds the body in two buffers. sb holds the linear steps that run before the loop, and
        // selectCase gathers the per-column Case branches that are spliced into the loop at the
        // end.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            StringBuilder sb = new StringBuilder();

            WebFormNode webFormNode = this.Parent as WebFormNode;
            StringBuilder selectCase = new StringBuilder();
            IEnumerable<AttributeNode> hideableColumns;
            IEnumerable<VariableNode> localVarToHide;
            IEnumerable<SDTVariableNode> hideableSDTVar;
            // The hideable sets are computed here too, and not shared with
            // GenerateLoadAvailableColumns, so both generators must see the same node state to
            // stay consistent.
            GetHideableColumns(out hideableColumns, out localVarToHide, out hideableSDTVar);

            // Code is emitted only if selection is allowed and at least one column of any kind is
            // hideable; otherwise null is returned, and no Do Case without branches is ever
            // generated.
            if (AllowRuntimeColumnSelection && (!hideableColumns.IsEmpty() || !localVarToHide.IsEmpty() || !hideableSDTVar.IsEmpty()))
            {
                // Generated order matters: LoadAvailableColumns must fill the column collection
                // before SELDAZOLoadGridColumns receives it, so the default list exists even when
                // nothing has been saved for this program and grid.
                sb.AppendLine(String.Format("Do {0}", UserMethodsService.ComposeMethodName(this, "LoadAvailableColumns")));
                // &Pgmname together with the grid's InternalName identifies which saved column
                // settings are loaded into the collection.
                sb.AppendLine(String.Format("SELDAZOLoadGridColumns.Call(&Pgmname,\"{0}\",&{1})", this.InternalName, webFormNode.GetVariableName("GridColumns")));
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                // Every column is first made visible unconditionally; a Case branch then hides it
                // only if the saved entry says so, so columns absent from the saved list stay
                // visible.
                foreach (var column in hideableColumns)
                {
                    sb.AppendLine(column.GetVariableName("IsVisibleVariable") + ".Visible = true");
                    // When IsSupportSelectColumns is true, a per-column visibility variable is
                    // kept in step with the control's Visible property, both here and in the
                    // matching Case branch.
                    if (IsSupportSelectColumns)
                    {
                        sb.AppendLine("&" + column.GetVariableName("IsVisibleVariable") + " = true");
                    }
                    // The Case test compares against the bare attribute name, the same key
                    // GenerateLoadAvailableColumns wrote into AttributeName.
                    selectCase.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"" + column.Name + "\"");
                    selectCase.AppendLine(column.GetVariableName("IsVisibleVariable") + ".Visible = False");
                    if (IsSupportSelectColumns)
                    {
                        selectCase.AppendLine("&" + column.GetVariableName("IsVisibleVariable") + " = false");
                    }
                }
                foreach (var localVar in localVarToHide)
                {
                    // ContreteName names the control made visible, while Name builds the key; the
                    // two may differ.
                    sb.AppendLine("&" + localVar.ContreteName + ".Visible = true");
                    if (IsSupportSelectColumns)
                    {
                        sb.AppendLine("&" + localVar.GetVariableName("IsVisibleVariable") + " = true");
                    }
                    // The key uses the "&" prefix to match the entries built for local variables.
                    selectCase.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"&" + localVar.Name + "\"");
                    selectCase.AppendLine("&" + localVar.ContreteName + ".Visible = False");
                    if (IsSupportSelectColumns)
                    {
                        selectCase.AppendLine("&" + localVar.GetVariableName("IsVisibleVariable") + " = false");
                    }
                }
                foreach (var sdtvar in hideableSDTVar)
                {
                    // SDT columns use the Variable and IsVisibleSDTVariable names instead of
                    // IsVisibleVariable.
                    sb.AppendLine(sdtvar.GetVariableName("Variable") + ".Visible = true");
                    if (IsSupportSelectColumns)
                    {
                        sb.AppendLine("&" + sdtvar.GetVariableName("IsVisibleSDTVariable") + " = true");
                    }
                    // The "SDT:" prefix here must match the AttributeName written for SDT
                    // variables.
                    selectCase.AppendLine("Case &" + webFormNode.GetVariableName("GridColumn") + ".AttributeName =!\"SDT:" + sdtvar.Name + "\"");
                    selectCase.AppendLine(sdtvar.GetVariableName("Variable") + ".Visible = False");
                    if (IsSupportSelectColumns)
                    {
                        selectCase.AppendLine("&" + sdtvar.GetVariableName("IsVisibleSDTVariable") + " = false");
                    }
                }

                // The synchronized collection is saved before the hiding loop runs, so the stored
                // settings reflect the current set of hideable columns.
                sb.AppendLine(String.Format("SELDAZOSaveGridColumns.Call(&Pgmname,\"{0}\",&{1}, false)", this.InternalName, webFormNode.GetVariableName("GridColumns")));
                // The emitted loop visits every entry, and only those with ShowAttribute False
                // enter the Do Case that hides the matching control.
                sb.AppendLine("For &" + webFormNode.GetVariableName("GridColumn") + " in &" + webFormNode.GetVariableName("GridColumns"));
                sb.AppendLine("If &" + webFormNode.GetVariableName("GridColumn") + ".ShowAttribute = False");
                sb.AppendLine("Do Case");
                sb.AppendLine(selectCase.ToString());
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");

                return sb.ToString();
            }


            // Reached when selection is off or nothing is hideable; callers then get no method
            // body.
            return null;
        }

    }
}

/*
 * Generates source text for a grid on a web form that lets the user choose, at run time, which
 * columns are shown. One generator emits code that fills a column collection with an entry per
 * hideable attribute, variable or SDT variable, keyed by a name string. The other emits code that
 * runs that load routine and passes the collection to K2BLoadGridColumns and K2BSaveGridColumns.
 * It then makes every hideable column visible and hides each one whose entry has ShowAttribute
 * false. Both return null when AllowRuntimeColumnSelection is off, and the keys written by the
 * first must match the Case tests written by the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using NGXInteropX = Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The declared variables, controls and methods take their generated names from templates built
    // on the node's InternalName, so for an internal name Grid1 the GridColumns variable is named
    // GridColumns_Grid1 and two grids on one form do not collide.
    [ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "GridFiltersUC_{InternalName}", false)]
    [NGXInteropX.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.RelatedProcedure, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.RelatedProcedure, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.RelatedProcedure, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.RelatedProcedure, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.RelatedProcedure, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Returns the body of the LoadAvailableColumns routine, which rebuilds the column
        // collection from scratch each time it runs, with one item per hideable column.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // With runtime column selection off, no body is produced and the method returns null.
            if (AllowRuntimeColumnSelection)
            {
                StringBuilder st = new StringBuilder();
                // The three sequences come back separately because each kind of column gets a
                // different key prefix below.
                GetHideableColumns(out IEnumerable<AttributeNode> hideableAttributes, out IEnumerable<VariableNode> hideableVariables, out IEnumerable<SDTVariableNode> hideableSdtvariables);
                // The web form node sits two levels above the grid, and it resolves the logical
                // names GridColumns and GridColumn to the variable names used in the emitted code.
                WebFormNode webformNode = this.Parent.Parent as WebFormNode;
                // The collection is reset before filling so that entries from an earlier run are
                // not duplicated.
                st.AppendLine($"&{webformNode.GetVariableName("GridColumns")} = new()");

                // Attribute columns are keyed by their bare name, for example an attribute
                // CustomerName gets the key "CustomerName".
                foreach (AttributeNode attr in hideableAttributes)
                {
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumn")} = new()");
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumn")}.AttributeName = !\"{attr.Name}\"");
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumn")}.ColumnTitle = !\"{attr.Title}\"");
                    // The C# bool is formatted by string.Format, so the emitted line reads
                    // ShowAttribute = True or ShowAttribute = False depending on the column's
                    // design-time visibility.
                    st.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webformNode.GetVariableName("GridColumn"), attr.IsVisible));
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumns")}.Add(&{webformNode.GetVariableName("GridColumn")})");
                }

                // Variable columns are keyed with a leading ampersand, for example a variable
                // Total gets "&Total", so they cannot clash with an attribute of the same name.
                foreach (VariableNode hideableVar in hideableVariables)
                {
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumn")} = new()");
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumn")}.AttributeName = !\"&{hideableVar.Name}\"");
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumn")}.ColumnTitle = !\"{hideableVar.Title}\"");
                    st.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webformNode.GetVariableName("GridColumn"), hideableVar.IsVisible));
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumns")}.Add(&{webformNode.GetVariableName("GridColumn")})");
                }

                // SDT variable columns are keyed with an "SDT:" prefix, for example "SDT:Item".
                // The hide Case below tests for the same string.
                foreach (SDTVariableNode sdt in hideableSdtvariables)
                {
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumn")} = new()");
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumn")}.AttributeName = !\"SDT:{sdt.Name}\"");
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumn")}.ColumnTitle = !\"{sdt.Title}\"");
                    st.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webformNode.GetVariableName("GridColumn"), sdt.IsVisible));
                    st.AppendLine($"&{webformNode.GetVariableName("GridColumns")}.Add(&{webformNode.GetVariableName("GridColumn")})");
                }
                return st.ToString();
            }
            return null;
        }


        // Returns the body of the HideShowColumns subroutine. It emits the collection load, a
        // reset of every column to visible, a save, and then a loop that hides each column the
        // user turned off.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (AllowRuntimeColumnSelection)
            {
                StringBuilder st = new StringBuilder();
                GetHideableColumns(out IEnumerable<AttributeNode> hideableAttributes, out IEnumerable<VariableNode> hideableVariables, out IEnumerable<SDTVariableNode> hideableSdtvariables);

                // With nothing hideable there is no column to toggle, so no subroutine body is
                // generated and the method returns null.
                if (Jalnora.Common.Collections.Enumerable.IsEmpty<AttributeNode>(hideableAttributes)
                    && Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(hideableVariables)
                    && Jalnora.Common.Collections.Enumerable.IsEmpty<SDTVariableNode>(hideableSdtvariables))
                {
                    return null;
                }

                WebFormNode webformNode = this.Parent.Parent as WebFormNode;
                // The load routine must run first so that the collection already holds every
                // current column before the saved state is applied to it. The emitted comment
                // refers to this step as a sync.
                st.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
                // &Pgmname and the grid's InternalName are passed together with the collection, so
                // the stored column choices are scoped per program and per grid.
                st.AppendLine($"K2BLoadGridColumns.Call(&Pgmname,\"{InternalName}\",&{webformNode.GetVariableName("GridColumns")})");
                st.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                // Case branches are collected separately and written out only after the visibility
                // resets, inside the loop emitted at the end.
                StringBuilder cases = new StringBuilder();

                #region Attributes
                foreach (AttributeNode attr in hideableAttributes)
                {
                    // Every hideable column is first made visible, so a column the user turns back
                    // on reappears. Only those with ShowAttribute false are hidden again later.
                    st.AppendLine($"{attr.Attribute.ResoleveVariableName(this.Parent.VisibleContainer)}.Visible = true");
                    // Only the default grid also keeps the per-column IsVisibleVariable in step
                    // with the control's Visible property.
                    if (IsDefaultGrid())
                    {
                        st.AppendLine($"&{attr.GetVariableName("IsVisibleVariable")} = true");
                    }
                    // The Case test must use the same key string that LoadAvailableColumns wrote
                    // for this attribute. Otherwise the column is never hidden.
                    cases.AppendLine($"Case &{webformNode.GetVariableName("GridColumn")}.AttributeName =!\"{attr.Name}\"");
                    cases.AppendLine($"{attr.Attribute.ResoleveVariableName(this.Parent.VisibleContainer)}.Visible = False");
                    if (IsDefaultGrid())
                    {
                        cases.AppendLine($"&{attr.GetVariableName("IsVisibleVariable")} = false");
                    }
                }
                #endregion

                #region Variabiles
                foreach (VariableNode var in hideableVariables)
                {
                    st.AppendLine($"&{var.VariableName}.Visible = true");
                    if (IsDefaultGrid())
                    {
                        st.AppendLine($"&{var.GetVariableName("IsVisibleVariable")} = true");
                    }
                    cases.AppendLine($"Case &{webformNode.GetVariableName("GridColumn")}.AttributeName =!\"&{var.Name}\"");
                    cases.AppendLine($"&{var.VariableName}.Visible = False");
                    if (IsDefaultGrid())
                    {
                        cases.AppendLine($"&{var.GetVariableName("IsVisibleVariable")} = false");
                    }
                }

                foreach (SDTVariableNode sdt in hideableSdtvariables)
                {
                    // SDT columns get their control reference from the node's Variable property
                    // string rather than from a variable name, and they use IsVisibleSDTVariable
                    // instead of IsVisibleVariable.
                    st.AppendLine(sdt.GetPropertyValueString("Variable") + ".Visible = true");
                    if (IsDefaultGrid())
                    {
                        st.AppendLine($"&{sdt.GetVariableName("IsVisibleSDTVariable")} = true");
                    }
                    cases.AppendLine($"Case &{webformNode.GetVariableName("GridColumn")}.AttributeName =!\"SDT:{sdt.Name}\"");
                    cases.AppendLine(sdt.GetPropertyValueString("Variable") + ".Visible = False");
                    if (IsDefaultGrid())
                    {
                        cases.AppendLine($"&{sdt.GetVariableName("IsVisibleSDTVariable")} = false");
                    }
                }
                #endregion

                // The collection is saved before the hiding loop runs, and the last argument is
                // passed as false.
                st.AppendLine($"K2BSaveGridColumns.Call(&Pgmname,\"{InternalName}\",&{webformNode.GetVariableName("GridColumns")}, false)");
                // For each saved entry with ShowAttribute False, the Do Case picks the branch
                // whose key matches and sets that column invisible. Entries that match no key are
                // left alone.
                st.AppendLine($"For &{webformNode.GetVariableName("GridColumn")} in &{webformNode.GetVariableName("GridColumns")}");
                st.AppendLine($"If &{webformNode.GetVariableName("GridColumn")}.ShowAttribute = False");
                st.AppendLine("Do Case");
                st.AppendLine(cases.ToString());
                st.AppendLine("EndCase");
                st.AppendLine("EndIf");
                st.AppendLine("EndFor");
                return st.ToString();
            }
            // Returns null when runtime column selection is off, just as
            // GenerateLoadAvailableColumns does.
            return null;
        }
    }
}

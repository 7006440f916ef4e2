/*
 * Generates source text in the panel's scripting language for a grid whose columns users can pick
 * at runtime. GenerateLoadAvailableColumns emits code that rebuilds the GridColumns collection
 * with one entry per hideable attribute, visible hideable variable and SDT variable.
 * GenerateHideShowColumnsMethod emits code that runs that load subroutine, calls the load and save
 * grid column programs, shows every column, then hides those whose entry has ShowAttribute False.
 * Both generators rely on GetHideableColumns giving the same three lists and on the form node
 * being a WebFormNode whose indexer turns keys such as GridColumn into generated names. Both
 * return null when runtime column selection is off.
 */
using System;
using System.Drawing.Design;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.KBConnection;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

// Each ControlDef, VariableDef and MethodDef pairs a key with a name pattern in which
// {InternalName} stands for the grid's name; the GridColumns and GridColumn keys looked up on the
// form below match variables declared here.
[ControlDef("GridFiltersUC", ControlType_Enum.Node, ControlVisibilityType_Enum.ClientOnly, "GridFiltersUC_{InternalName}", false)]
[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",
    typeof (Icons),
    InternalNameVisible = true,
    InternalNameDescription = "Name",
    CaptionProperties = "InternalName")]
[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ClientOnly, "ExcelErr_{InternalName}", true)]
[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ClientOnly, "ExcelFileName_{InternalName}", true)]
[VariableDef("GridTotal", VariableVisibilityType_Enum.ClientOnly, "GridTotal_{InternalName}", true)]
[VariableDef("GridColumns", VariableVisibilityType_Enum.ClientOnly, "GridColumns_{InternalName}", true)]
[VariableDef("GridTotals", VariableVisibilityType_Enum.ClientOnly, "GridTotals_{InternalName}", true)]
[VariableDef("GridColumn", VariableVisibilityType_Enum.ClientOnly, "GridColumn_{InternalName}", true)]
[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ClientOnly, "'Export_{InternalName}'", true)]
[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ClientServerOnly, "'ToggleContentView_{InternalName}'", true)]
[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ClientOnly, "'E_SelectColumns({InternalName})'", true)]
[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ClientOnly, "OrderByUC_{InternalName}.OrderByChanged", true)]
[ControlDef("GridTotalsUC", ControlType_Enum.Node, ControlVisibilityType_Enum.ClientOnly, "GridTotalsUC_{InternalName}", false)]
[ControlDef("ColumnFilterSections", ControlType_Enum.Node, ControlVisibilityType_Enum.ClientOnly, "ColumnFilterSections_{InternalName}", false)]
[ControlDef("SelectColumns", ControlType_Enum.Node, ControlVisibilityType_Enum.ClientOnly, "SELDAZOSelectColumns{InternalName}", false)]
[ControlDef("OrderByUC", ControlType_Enum.Node, ControlVisibilityType_Enum.ClientOnly, "OrderByUC_{InternalName}", false)]
[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ClientOnly, "SelectedOrderBy_{InternalName}", true)]
[VariableDef("GridOrder", VariableVisibilityType_Enum.ClientOnly, "GridOrder_{InternalName}", true)]
[ControlDef("ExportControl", ControlType_Enum.Node, ControlVisibilityType_Enum.ClientOnly, "Export_{InternalName}", false)]
[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Server, "'U_OnLineActivate({InternalName})'", true)]
[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ClientOnly, "'E_HideShowColumns({InternalName})'", true)]
[VariableDef("GridOrders", VariableVisibilityType_Enum.ClientOnly, "GridOrders_{InternalName}", true)]
[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ClientOnly, "{InternalName}.OnLineActivate", true)]
public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid,
    IGenerateObject
{
    // Registered as the LoadAvailableColumns node method; GenerateHideShowColumnsMethod reaches it
    // through FormUtils.GetSubroutineCode with that same name.
    [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
    public string GenerateLoadAvailableColumns()
    {
        StringBuilder builder = new StringBuilder();
        //generate load code
        if (!this.AllowRuntimeColumnSelection)
            return null;

        // The three lists split columns into attributes, plain variables and SDT variables, and
        // each kind gets a different AttributeName form below so the generated Case branches can
        // tell them apart.
        GetHideableColumns(out var loadColumns, out var visibleHideableVariables, out var hideableSDTVariables);

        // try to get a handle for the Web Form
        WebFormNode wf = FormNode as WebFormNode;
        //set each column visibility
        builder.AppendLine("&" + wf["GridColumns"] + " = new()");
        foreach (AttributeNode attribute in loadColumns)
        {
            builder.AppendLine("&" + wf["GridColumn"] + " = new()");
            // Attribute entries use the bare attribute name as their key;
            // GenerateHideShowColumnsMethod matches on exactly this text, so both places must
            // change together.
            builder.AppendLine("&" + wf["GridColumn"] + ".AttributeName = !\"" + attribute.Name + "\"");
            builder.AppendLine("&" + wf["GridColumn"] + ".ColumnTitle = !\"" + attribute.Description + "\"");
            // String.Format renders the bool as True or False, so a visible attribute yields a
            // line ending in ShowAttribute = True.
            builder.AppendLine(String.Format("&{0}.ShowAttribute = {1}", wf["GridColumn"],
                attribute.IsVisible));
            builder.AppendLine("&" + wf["GridColumns"] + ".Add(&" + wf["GridColumn"] + ")");
        }

        foreach (VariableNode variable in visibleHideableVariables)
        {
            builder.AppendLine("&" + wf["GridColumn"] + " = new()");
            // Variable entries are keyed with a leading ampersand, so a variable named Total gives
            // &Total and stays distinct from an attribute also named Total.
            builder.AppendLine("&" + wf["GridColumn"] + ".AttributeName = !\"&" + variable.Name + "\"");
            builder.AppendLine("&" + wf["GridColumn"] + ".ColumnTitle = !\"" + variable.Description + "\"");
            builder.AppendLine(String.Format("&{0}.ShowAttribute = {1}", wf["GridColumn"],
                variable.IsVisible));
            builder.AppendLine("&" + wf["GridColumns"] + ".Add(&" + wf["GridColumn"] + ")");
        }

        foreach (SDTVariableNode variable in hideableSDTVariables)
        {
            builder.AppendLine("&" + wf["GridColumn"] + " = new()");
            // SDT entries carry an SDT: prefix and take their starting visibility from
            // IsVisibleSDTVariable rather than IsVisible.
            builder.AppendLine("&" + wf["GridColumn"] + ".AttributeName = !\"SDT:" + variable.Name + "\"");
            builder.AppendLine("&" + wf["GridColumn"] + ".ColumnTitle = !\"" + variable.Description + "\"");
            builder.AppendLine(String.Format("&{0}.ShowAttribute = {1}", wf["GridColumn"],
                variable.IsVisibleSDTVariable));
            builder.AppendLine("&" + wf["GridColumns"] + ".Add(&" + wf["GridColumn"] + ")");
        }

        return builder.ToString();
    }

    [BaseDesignerNodeMethodImplementer("HideShowColumns")]
    public string GenerateHideShowColumnsMethod()
    {
        // Same guard as GenerateLoadAvailableColumns, so the Do line below only refers to a
        // subroutine that generator also produces.
        if (!this.AllowRuntimeColumnSelection)
            return null;

        StringBuilder builder = new StringBuilder();

        GetHideableColumns(out var loadColumns, out var visibleHideableVariables, out var hideableSDTVariables);

        // With nothing hideable there is no column to show or hide, so no method is emitted, even
        // though the load generator would still emit its reset line.
        if (loadColumns.IsEmpty() && visibleHideableVariables.IsEmpty() && hideableSDTVariables.IsEmpty())
            return null;

        // try to get a handle for the Web Form
        WebFormNode wf = FormNode as WebFormNode;

        // The generated code first rebuilds the collection from the current grid definition, then
        // hands it to SELDAZOLoadGridColumns with &Pgmname and the grid name, before any
        // visibility is applied.
        builder.AppendLine(string.Format("Do {0}",
            FormUtils.GetSubroutineCode(this, "LoadAvailableColumns")));
        builder.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + InternalName + "\",&" + wf["GridColumns"] + ")");
        builder.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

        // Case branches are gathered separately and emitted later inside the For loop, while the
        // show-all lines go straight into the main builder so they run first.
        StringBuilder caseStatement = new StringBuilder();

        foreach (AttributeNode attribute in loadColumns)
        {
            // Every hideable column is shown here; hiding happens only afterwards for entries
            // whose ShowAttribute is False.
            builder.AppendLine(FormUtils.GetControlName(attribute, this.FormNode as WebFormNode) + ".Visible = true");
            // IsVisible is the grid's own property, not the attribute's; only when it holds does
            // the generated code also set the attribute's IsVisibleVariable.
            if (IsVisible)
            {
                builder.AppendLine("&" + attribute["IsVisibleVariable"] + " = true");
            }

            // The Case text must reproduce the AttributeName key written by
            // GenerateLoadAvailableColumns, here the bare name; a mismatch would leave that column
            // shown.
            caseStatement.AppendLine("Case &" + wf["GridColumn"] + ".AttributeName =!\"" + attribute.Name + "\"");
            caseStatement.AppendLine(FormUtils.GetControlName(attribute, this.FormNode as WebFormNode) + ".Visible = False");
            if (IsVisible)
            {
                caseStatement.AppendLine("&" + attribute["IsVisibleVariable"] + " = false");
            }
        }

        foreach (VariableNode variable in visibleHideableVariables)
        {
            builder.AppendLine("&" + variable.ControlName + ".Visible = true");
            if (IsVisible)
            {
                builder.AppendLine("&" + variable["IsVisibleVariable"] + " = true");
            }

            // Variables match on the & prefix, mirroring their load key.
            caseStatement.AppendLine("Case &" + wf["GridColumn"] + ".AttributeName =!\"&" + variable.Name + "\"");
            caseStatement.AppendLine("&" + variable.ControlName + ".Visible = False");
            if (IsVisible)
            {
                caseStatement.AppendLine("&" + variable["IsVisibleVariable"] + " = false");
            }
        }

        foreach (SDTVariableNode variable in hideableSDTVariables)
        {
            // SDT columns address their control through the Variable property value rather than a
            // control name, and match on the SDT: prefix.
            builder.AppendLine(variable.GetPropertyValue<string>("Variable") + ".Visible = true");
            if (IsVisible)
            {
                builder.AppendLine("&" + variable["IsVisibleSDTVariable"] + " = true");
            }

            caseStatement.AppendLine("Case &" + wf["GridColumn"] + ".AttributeName =!\"SDT:" + variable.Name + "\"");
            caseStatement.AppendLine(variable.GetPropertyValue<string>("Variable") + ".Visible = False");
            if (IsVisible)
            {
                caseStatement.AppendLine("&" + variable["IsVisibleSDTVariable"] + " = false");
            }
        }

        // The collection is saved through SELDAZOSaveGridColumns with false as the last argument
        // before the loop, and the loop then hides each entry whose ShowAttribute is False through
        // the gathered Case branches.
        builder.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + InternalName + "\",&" + wf["GridColumns"] + ", false)");
        builder.AppendLine("For &" + wf["GridColumn"] + " in &" + wf["GridColumns"]);
        builder.AppendLine("If &" + wf["GridColumn"] + ".ShowAttribute = False");
        builder.AppendLine("Do Case");
        builder.AppendLine(caseStatement.ToString());
        builder.AppendLine("EndCase");
        builder.AppendLine("EndIf");
        builder.AppendLine("EndFor");

        return builder.ToString();
    }
}

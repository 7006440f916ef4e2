/*
 * Generates source text for the grid's runtime column picker: one routine fills a collection with
 * the grid's hideable columns, and another shows all of them and then hides those the user
 * switched off. Both methods return null unless AllowRuntimeColumnSelection is set, and both get
 * their columns from GetHideableColumns as three groups: attributes, plain variables and SDT
 * variables. Each column is identified by a text key, and GenerateHideShowColumnsMethod relies on
 * those keys matching the ones GenerateLoadAvailableColumns writes. The generated hide/show code
 * first runs the load routine through a Do call, so the two outputs are meant to be used together.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Wizard;
using Jalnora.Architecture.UI.Framework.Dialogs;

using Jalnora.Common.Controls;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Logging;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Abstractions;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control, variable and method declared here has a name template that contains
    // {InternalName}, so each grid gets its own set of names, and the quoted event and subroutine
    // names keep their quotes inside the template.
    [NodeDefinition(
                        "Grid",
                        false,
                        "LanviRa.Resources.Icons, Grid",
                        typeof(Icons),
                        InternalNameVisible = true,
                        InternalNameDescription = "Name",
                        CaptionProperties = nameof(InternalName))]
    [ControlDef
                    (
                        "GridFiltersUC",
                        ControlType_Enum.Variable,
                        ControlVisibilityType_Enum.InteractionVariable,
                        "GridFiltersUC_{InternalName}",
                        false
                    )]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InteractionVariable, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.InteractionVariable, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.InteractionVariable, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.InteractionVariable, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.InteractionVariable, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.InteractionVariable, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InteractionMethod, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.InteractionMethod, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InteractionMethod, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef
                    (
                        "GridTotalsUC",
                        ControlType_Enum.Variable,
                        ControlVisibilityType_Enum.InteractionVariable,
                        "GridTotalsUC_{InternalName}",
                        false
                    )]
    [ControlDef(
                        "ColumnFilterSections",
                        ControlType_Enum.Variable,
                        ControlVisibilityType_Enum.InteractionVariable,
                        "ColumnFilterSections_{InternalName}",
                        false
                    )]
    [ControlDef(
                        "SelectColumns",
                        ControlType_Enum.Variable,
                        ControlVisibilityType_Enum.InteractionVariable,
                        "SELDAZOSelectColumns{InternalName}",
                        false
                    )]
    [ControlDef(
                        "OrderByUC",
                        ControlType_Enum.Variable,
                        ControlVisibilityType_Enum.InteractionVariable,
                        "OrderByUC_{InternalName}",
                        false
                    )]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InteractionVariable, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.InteractionVariable, "GridOrder_{InternalName}", true)]
    [ControlDef(
                        "ExportControl",
                        ControlType_Enum.Variable,
                        ControlVisibilityType_Enum.InteractionVariable,
                        "Export_{InternalName}",
                        false
                    )]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InteractionMethod, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.InteractionVariable, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InteractionMethod, "{InternalName}.OnLineActivate", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Builds the body of the LoadAvailableColumns routine, which GenerateHideShowColumnsMethod
        // calls by name through GetMethodNameForCallers.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // When runtime column selection is off there is no column list to build, so null is
            // returned and no code is emitted.
            if (AllowRuntimeColumnSelection)
            {
                StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> attrsNotInForm;
                IEnumerable<VariableNode> orphanVariables;
                IEnumerable<SDTVariableNode> orphanSDTVariables;

                // Fills three sequences with the columns the user may hide; each sequence gets its
                // own loop below because each kind of column is keyed differently.
                GetHideableColumns(out attrsNotInForm, out orphanVariables, out orphanSDTVariables);
                // The collection variable and item variable names are read from the enclosing
                // WebFormNode rather than from this grid node, so every GetPropertyValue call
                // below resolves to that form's names.
                WebFormNode form = this.Parent.GetAncestor<WebFormNode>();
                // The generated code starts from a new collection on each run, so entries from an
                // earlier run are not carried over.
                sb.AppendLine($"&{form.GetPropertyValue("GridColumns")} = new()");

                // Attribute entries use the bare attribute name as the key: an attribute named
                // CustomerName gives AttributeName "CustomerName".
                foreach (AttributeNode attr in attrsNotInForm)
                {
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")} = new()");
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")}.AttributeName = !\"{attr.Name}\"");
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")}.ColumnTitle = !\"{attr.Description}\"");
                    // Visible is interpolated from a C# bool, so the design-time visibility
                    // becomes the starting ShowAttribute value of the entry.
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")}.ShowAttribute = {attr.Visible}");
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumns")}.Add(&{form.GetPropertyValue("GridColumn")})");
                }

                foreach (var variable in orphanVariables)
                {
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")} = new()");
                    // Variable keys get an "&" prefix: a variable named Total gives "&Total". This
                    // keeps it apart from an attribute with the same name.
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")}.AttributeName = !\"&{variable.Name}\"");
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")}.ColumnTitle = !\"{variable.Description}\"");
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")}.ShowAttribute = {variable.Visible}");
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumns")}.Add(&{form.GetPropertyValue("GridColumn")})");
                }

                foreach (var sdt in orphanSDTVariables)
                {
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")} = new()");
                    // SDT keys get an "SDT:" prefix: an SDT variable named Line gives "SDT:Line".
                    // The Case labels in GenerateHideShowColumnsMethod must use the same three key
                    // forms.
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")}.AttributeName = !\"SDT:{sdt.Name}\"");
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")}.ColumnTitle = !\"{sdt.Description}\"");
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumn")}.ShowAttribute = {sdt.Visible}");
                    sb.AppendLine($"&{form.GetPropertyValue("GridColumns")}.Add(&{form.GetPropertyValue("GridColumn")})");
                }

                return sb.ToString();
            }
            return null;
        }

        // Builds the body of the HideShowColumns subroutine, which reloads the column list and
        // then applies each column's ShowAttribute to the grid controls.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (AllowRuntimeColumnSelection)
            {
                StringBuilder sb = new StringBuilder();

                IEnumerable<AttributeNode> attrsNotInForm;
                IEnumerable<VariableNode> orphanVariables;
                IEnumerable<SDTVariableNode> orphanSDTVariables;

                GetHideableColumns(out attrsNotInForm, out orphanVariables, out orphanSDTVariables);

                // If no column can be hidden, null is returned so no subroutine body is emitted,
                // even when runtime column selection is on.
                if (Jalnora.Common.Collections.Enumerable.IsEmpty(attrsNotInForm)
                    && Jalnora.Common.Collections.Enumerable.IsEmpty(orphanVariables)
                    && Jalnora.Common.Collections.Enumerable.IsEmpty(orphanSDTVariables))
                {
                    return null;
                }

                WebFormNode form = this.Parent.GetAncestor<WebFormNode>();

                // The generated code first rebuilds the full list with LoadAvailableColumns and
                // then passes it to SELDAZOLoadGridColumns, together with the program name and
                // this grid's InternalName.
                sb.AppendLine($"Do {GetMethodNameForCallers("LoadAvailableColumns")}");
                sb.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + form.GetPropertyValue("GridColumns") + ")");
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                // Case branches go into a separate builder because they must be emitted inside the
                // For loop at the end, while the show-all lines in sb come first.
                StringBuilder doCase = new StringBuilder();

                foreach (AttributeNode attr in attrsNotInForm)
                {
                    // The visible control is looked up from the attribute's model, so its name can
                    // differ from the key built from attr.Name.
                    string controlName = attr.Attribute.GetControlName(this.Parent.Model);

                    // Every hideable column is made visible first. After that, only columns whose
                    // entry has ShowAttribute false end up hidden, and a column that was hidden on
                    // an earlier run can show again.
                    sb.AppendLine($"{controlName}.Visible = true");
                    // With SyncColumns on, the column's IsVisibleVariable is set to match its
                    // visibility, both in the show-all step and in the matching Case branch.
                    if (SyncColumns)
                    {
                        sb.AppendLine($"&{attr.GetPropertyValue("IsVisibleVariable")} = true");
                    }

                    // This Case label matches the key written for attributes in
                    // GenerateLoadAvailableColumns.
                    doCase.AppendLine($"Case &{form.GetPropertyValue("GridColumn")}.AttributeName =!\"{attr.Name}\"");
                    doCase.AppendLine($"{controlName}.Visible = False");
                    if (SyncColumns)
                    {
                        doCase.AppendLine($"&{attr.GetPropertyValue("IsVisibleVariable")} = false");
                    }
                }

                foreach (var variable in orphanVariables)
                {
                    // For a plain variable, VariableName names the control that is shown or
                    // hidden, while Name builds the "&" key used in the Case label below.
                    sb.AppendLine($"&{variable.VariableName}.Visible = true");
                    if (SyncColumns)
                    {
                        sb.AppendLine($"&{variable.GetPropertyValue("IsVisibleVariable")} = true");
                    }

                    doCase.AppendLine($"Case &{form.GetPropertyValue("GridColumn")}.AttributeName =!\"&{variable.Name}\"");
                    doCase.AppendLine($"&{variable.VariableName}.Visible = False");
                    if (SyncColumns)
                    {
                        doCase.AppendLine($"&{variable.GetPropertyValue("IsVisibleVariable")} = false");
                    }
                }

                foreach (var sdt in orphanSDTVariables)
                {
                    // For an SDT column, the control is taken from the node's Variable property
                    // and written without a leading "&". Its flag is IsVisibleSDTVariable instead
                    // of IsVisibleVariable.
                    sb.AppendLine($"{sdt.GetPropertyValue<string>("Variable")}.Visible = true");
                    if (SyncColumns)
                    {
                        sb.AppendLine($"&{sdt.GetPropertyValue("IsVisibleSDTVariable")} = true");
                    }

                    doCase.AppendLine($"Case &{form.GetPropertyValue("GridColumn")}.AttributeName =!\"SDT:{sdt.Name}\"");
                    doCase.AppendLine($"{sdt.GetPropertyValue<string>("Variable")}.Visible = False");
                    if (SyncColumns)
                    {
                        doCase.AppendLine($"&{sdt.GetPropertyValue("IsVisibleSDTVariable")} = false");
                    }
                }

                // The save runs after LoadAvailableColumns and SELDAZOLoadGridColumns have
                // rebuilt the list, so the stored choices are rewritten to match the current set
                // of hideable columns before any column is hidden.
                sb.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + form.GetPropertyValue("GridColumns") + ", false)");
                // Walks the saved collection; the loop uses the form's GridColumn variable, which
                // the Case labels also test.
                sb.AppendLine($"For &{form.GetPropertyValue("GridColumn")} in &{form.GetPropertyValue("GridColumns")}");
                // Only entries the user switched off enter the Do Case. An entry whose key matches
                // no Case, such as a column that has since left the program, changes nothing.
                sb.AppendLine("If &" + form.GetPropertyValue("GridColumn") + ".ShowAttribute = False");
                sb.AppendLine("Do Case");
                sb.AppendLine($"{doCase.ToString()}");
                sb.AppendLine($"EndCase");
                sb.AppendLine($"EndIf");
                sb.AppendLine($"EndFor");

                // The returned text is, in order: the Do call, the load call, the show-all lines,
                // the save call and the hide loop.
                return sb.ToString();
            }
            return null;
        }
    }
}

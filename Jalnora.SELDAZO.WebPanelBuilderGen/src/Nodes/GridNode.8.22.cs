/*
 * Generates script text for a grid node on a web form: statements that load the saved grid
 * configuration, list the columns a user can choose at runtime, and apply frozen column titles.
 * ApplyGridConfiguration is the entry point; it emits calls to the LoadAvailableColumns,
 * ApplyFreezeColumnTitles and HideShowColumns subroutines, and the first two have their bodies
 * produced by the other methods here. Each method returns null when its feature does not apply to
 * this grid. All three read variable names from the enclosing WebFormNode, so the grid and its
 * form share the GridConfiguration variable.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Providers;
using Jalnora.SELDAZO.ObjectDesigner.Serializable;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.CollectionsFormat;
using Jalnora.SELDAZO.WebPanelBuilderGen.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Views.WebNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes declare the controls, variables, events and subroutines this grid node
    // contributes. Their name templates embed {InternalName}, so each grid's generated names carry
    // that grid's own name.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [ControlDef("OrderByUC", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "OrderByUC_{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Parm, MethodVisibilityType_Enum.Always, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.IfExists, "GridOrders_{InternalName}", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.IfExists, "GridTotal_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "Export_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.IfExists, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.IfExists, "GridTotals_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.IfExists, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.IfExists, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.IfExists, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.IfExists, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.IfExists, "GridColumns_{InternalName}", true)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "ExportToCsv_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Other, ControlVisibilityType_Enum.IfExists, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IfExists, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IfExists, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IfExists, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.IfExists, "GridOrder_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Parm, MethodVisibilityType_Enum.IfExists, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IfHasImplementation, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Parm, MethodVisibilityType_Enum.IfExists, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Parm, MethodVisibilityType_Enum.IfExists, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Parm, MethodVisibilityType_Enum.IfExists, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Parm, MethodVisibilityType_Enum.IfExists, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Parm, MethodVisibilityType_Enum.IfExists, "OrderByUC_{InternalName}.OrderByChanged", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        // The attribute's name matches the ApplyFreezeColumnTitles MethodDef on the class, which
        // ties this method to that subroutine.
        [BaseDesignerNodeMethodImplementerAttribute("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            // The freeze step applies only on mobile or TV targets. ApplyGridConfiguration uses
            // the same check to decide whether to call this subroutine.
            if (!IsMobileOrTV())
            {
                return null;
            }

            StringBuilder code = new StringBuilder();
            // The configuration variable belongs to the enclosing web form, not to the grid, so
            // the form's property supplies its name.
            WebFormNode webForm = this.FirstAncestorOfType<WebFormNode>() as WebFormNode;
            code.Append("&" + GetProperty("FreezeColumnTitles") + " = &" + webForm.GetProperty("GridConfiguration") + ".FreezeColumnTitles");
            // Every occurrence of the FreezeColumnTitles variable name in the built text is
            // replaced by the ClassCollection property value. This includes occurrences inside the
            // GridConfiguration member reference.
            code.Replace((string)GetProperty("FreezeColumnTitles"), (string)GetProperty("ClassCollection"));

            return code.ToString();
        }

        // Produces the LoadAvailableColumns subroutine body, which ApplyGridConfiguration calls by
        // name through Do.
        [BaseDesignerNodeMethodImplementerAttribute("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // Two gates apply here. The grid must allow runtime column selection, and
            // ShouldGenerateRuntimeColumnSelection must agree; that second call also supplies the
            // three column sources through its out parameters.
            if (!GetAllowRuntimeColumnSelectionValue())
            {
                return null;
            }

            IEnumerable<SDTVariableNode> sdts;
            IEnumerable<VariableNode> variables;
            IEnumerable<AttributeNode> bcAttributes;

            if (!ShouldGenerateRuntimeColumnSelection(out bcAttributes, out variables, out sdts))
            {
                return null;
            }

            StringBuilder code = new StringBuilder();
            WebFormNode webForm = this.FirstAncestorOfType<WebFormNode>() as WebFormNode;

            // Starts a fresh collection each time the subroutine runs, so columns from an earlier
            // run are not carried over.
            code.Append("&" + webForm.GetProperty("GridColumns") + " = new()");

            // Columns are added in a fixed order: attributes first, then variables, then SDTs.
            // Each item is built in the shared GridColumn variable and then appended to the
            // collection.
            foreach (AttributeNode att in bcAttributes)
            {
                code.AppendFormat("&{0} = new()", webForm.GetProperty("GridColumn"));
                // Attribute columns are keyed by the bare name, for example !"CustomerId". The
                // variable and SDT loops add prefixes instead, giving !"&Total" and !"SDT:Items",
                // so the three kinds stay distinct even when names collide.
                code.Append("&" + webForm.GetProperty("GridColumn") + ".AttributeName = !\"" + att.InternalName + "\"");
                code.Append("&" + webForm.GetProperty("GridColumn") + ".ColumnTitle = " + Quote(att.TitleOrName));
                // ShowAttribute is written through AppendFormat, so its value appears as its .NET
                // string form.
                code.AppendFormat("&{0}.ShowAttribute = {1}", webForm.GetProperty("GridColumn"), att.ShowAttribute);
                code.Append("&" + webForm.GetProperty("GridColumns") + ".Add(&" + webForm.GetProperty("GridColumn") + ")");
            }

            foreach (VariableNode var in variables)
            {
                code.AppendFormat("&{0} = new()", webForm.GetProperty("GridColumn"));
                code.Append("&" + webForm.GetProperty("GridColumn") + ".AttributeName = !\"&" + var.InternalName + "\"");
                // The quoted Description becomes the variable column's title, where attributes use
                // TitleOrName instead.
                code.Append("&" + webForm.GetProperty("GridColumn") + ".ColumnTitle = " + Quote(var.Description));
                code.AppendFormat("&{0}.ShowAttribute = {1}", webForm.GetProperty("GridColumn"), var.ShowAttribute);
                code.Append("&" + webForm.GetProperty("GridColumns") + ".Add(&" + webForm.GetProperty("GridColumn") + ")");
            }

            foreach (var sdt in sdts)
            {
                code.AppendFormat("&{0} = new()", webForm.GetProperty("GridColumn"));
                code.Append("&" + webForm.GetProperty("GridColumn") + ".AttributeName = !\"SDT:" + sdt.InternalName + "\"");
                // SDT columns take their title from SDTName, not from the node's internal name.
                code.Append("&" + webForm.GetProperty("GridColumn") + ".ColumnTitle = " + Quote(sdt.SDTName));
                code.AppendFormat("&{0}.ShowAttribute = {1}", webForm.GetProperty("GridColumn"), sdt.ShowAttribute);
                code.Append("&" + webForm.GetProperty("GridColumns") + ".Add(&" + webForm.GetProperty("GridColumn") + ")");
            }
            // The completed list is stored in the form's GridConfiguration. This happens before
            // ApplyGridConfiguration emits the load call that receives that variable.
            code.Append("&" + webForm.GetProperty("GridConfiguration") + ".GridColumns = &" + webForm.GetProperty("GridColumns"));

            return code.ToString();
        }

        // Produces the subroutine that restores a grid's saved configuration, and returns null
        // when ShouldGenerateGridConfiguration is false.
        [BaseDesignerNodeMethodImplementerAttribute("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            if (!ShouldGenerateGridConfiguration())
            {
                return null;
            }

            WebFormNode webForm = this.FirstAncestorOfType<WebFormNode>() as WebFormNode;
            StringBuilder code = new StringBuilder();

            // Available columns are loaded first, so the configuration passed to the loader
            // already holds the column list.
            if (ShouldGenerateAllowRuntimeColumnSelection())
            {
                code.AppendFormat("Do {0}", GetCustomPropertyRefRawName("LoadAvailableColumns"));
            }
            // The loader receives the program name, this grid's ExternalObject as a literal, and
            // the form's configuration variable.
            code.AppendFormat("K2BLoadGridConfiguration.Call(&Pgmname,!\"{0}\",&{1})", ExternalObject, webForm.GetProperty("GridConfiguration"));

            // Freezing and hide/show run after the load, because both act on the configuration it
            // fills in. The freeze call uses the same mobile-or-TV check that
            // ApplyFreezeColumnTitles uses to produce its body.
            if (IsMobileOrTV())
            {
                code.AppendFormat("Do {0}", GetCustomPropertyRefRawName("ApplyFreezeColumnTitles"));
            }
            // The check here is ShouldGenerateAllowRuntimeColumnSelection, which also decided the
            // LoadAvailableColumns call above. With runtime selection off, the generated text is
            // just the load call, plus the freeze call on mobile or TV.
            if (ShouldGenerateAllowRuntimeColumnSelection())
            {
                code.AppendFormat("Do {0}", GetCustomPropertyRefRawName("HideShowColumns"));
            }

            return code.ToString();
        }
    }
}

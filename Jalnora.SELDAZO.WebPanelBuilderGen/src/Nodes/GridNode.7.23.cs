/*
 * Generates source text, in the designer's target language, for a grid placed on a web form. The
 * class attributes declare the methods, variables and controls the grid contributes, each named
 * from a template containing {InternalName}. Each method tagged with a
 * BaseDesignerNodeMethodImplementer name returns the body for the MethodDef of that name, or null
 * when the grid's settings turn that feature off. GetMethod takes over dispatch for
 * SwitchToGridView and hands every other method to the base class. The hide/show body reads column
 * and configuration variable names from the parent, so the grid must sit directly under a
 * WebFormNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.CodeParserTools;
using Jalnora.Common.Framework.Names;
using Jalnora.SELDAZO.Common.Designer;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The last string of each MethodDef, VariableDef and ControlDef is the name template for the
	// generated member. A MethodDef is paired with a generator method below by the same name in
	// BaseDesignerNodeMethodImplementer, as with HideShowColumns and SelectColumns. SelectColumns
	// is declared both as a method and as a control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FamilyAndAssembly, "'U_OnLineActivate({InternalName})'")]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}")]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}")]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}")]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}")]
    [ControlDef("GridTotalsUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Family, "'ToggleContentView_{InternalName}'")]
    [ControlDef("SelectColumns", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            IEnumerable<AttributeNode> attributes;
            IEnumerable<VariableNode> variables;
            IEnumerable<SDTVariableNode> sdts;
            StringBuilder sb = null;
            StringBuilder hideSb = null;

            // The out lists are filled by ShouldGenerateRuntimeColumnSelection and used only
            // inside this branch; if either check fails, no body is produced.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out sdts))
            {
                sb = new StringBuilder();
                // The parent must be a WebFormNode, because its GridColumn and GridConfiguration
                // names are read below without a null check.
                WebFormNode webForm = this.Parent as WebFormNode;

                // Sync columns (important if the program changed from the last time the columns were saved)
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                // hideSb gathers the Case branches separately because they must be nested inside
                // the Do Case that is written after the show lines. For an attribute CustomerName,
                // sb gets "CustomerName.Visible = true" and hideSb gets a Case on AttributeName =
                // !"CustomerName" followed by "CustomerName.Visible = False".
                hideSb = new StringBuilder();
                foreach (AttributeNode attribute in attributes)
                {
                    sb.AppendLine(attribute.AttributeName + ".Visible = true");
                    // Data view grids also track visibility in a per-column variable, so every
                    // Visible change is mirrored in that variable, set true here and false in the
                    // matching Case.
                    if (IsDataViewGrid)
                    {
                        sb.AppendLine("&" + attribute.IsVisibleVariable + " = true");
                    }
                    hideSb.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"" + attribute.AttributeName + "\"");
                    hideSb.AppendLine(attribute.AttributeName + ".Visible = False");
                    if (IsDataViewGrid)
                    {
                        hideSb.AppendLine("&" + attribute.IsVisibleVariable + " = false");
                    }
                }
                foreach (VariableNode variable in variables)
                {
                    sb.AppendLine("&" + variable.VariableName.GetName() + ".Visible = true");
                    if (IsDataViewGrid)
                    {
                        sb.AppendLine("&" + variable.IsVisibleVariable + " = true");
                    }
                    hideSb.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"&" + variable.VariableName + "\"");
                    hideSb.AppendLine("&" + variable.VariableName.GetName() + ".Visible = False");
                    if (IsDataViewGrid)
                    {
                        hideSb.AppendLine("&" + variable.IsVisibleVariable + " = false");
                    }
                }
                foreach (SDTVariableNode sdt in sdts)
                {
                    // SDT columns are addressed through the control returned for type "Variable",
                    // not by the variable name.
                    sb.AppendLine(sdt.GetControlByType("Variable") + ".Visible = true");
                    if (IsDataViewGrid)
                    {
                        sb.AppendLine("&" + sdt.IsVisibleSDTVariable + " = true");
                    }
                    hideSb.AppendLine("Case &" + webForm.GridColumn + ".AttributeName =!\"SDT:" + sdt.VariableName + "\"");
                    hideSb.AppendLine(sdt.GetControlByType("Variable") + ".Visible = False");
                    if (IsDataViewGrid)
                    {
                        hideSb.AppendLine("&" + sdt.IsVisibleSDTVariable + " = false");
                    }
                }

                // The configuration is saved before the loop, and the loop then reads it. Because
                // every column was already set visible above, only columns whose ShowAttribute is
                // False end up hidden, and a column with no matching Case keeps its visible state.
                sb.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + Name + "\",&" + webForm.GridConfiguration + ", false)");
                sb.AppendLine("For &" + webForm.GridColumn + " in &" + webForm.GridConfiguration + ".GridColumns");
                sb.AppendLine("If &" + webForm.GridColumn + ".ShowAttribute = False");
                sb.AppendLine("Do Case");
                sb.AppendLine(hideSb.ToString());
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            // A null result here is the signal that the HideShowColumns subroutine gets no code.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            StringBuilder sb = null;
            // Runtime column selection through the popup is only generated for grids that are not
            // data view grids; data view grids get no SelectColumns body.
            if(GetAllowRuntimeColumnSelectionValue() && !IsDataViewGrid && ShouldGenerateAllowRuntimeColumnSelection())
            {
                sb = new StringBuilder();
                // Passes the program name and the grid's Name, the same pair used to save the
                // configuration, then "refresh" so the grid is redrawn with the new column choice.
                sb.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\""+ Name + "\")");
                sb.AppendLine("refresh");
                return sb.ToString();
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            // Both OnLineActivate generators test the same two flags, so the event and the
            // subroutine it calls are produced together or not at all. When enabled, the
            // subroutine body is an empty string rather than null.
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return String.Empty;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                // If the subroutine's generated name were 'U_OnLineActivate(Grid1)', the event
                // body would be "Do 'U_OnLineActivate(Grid1)'".
                return String.Format("Do {0}", GetMethodByType("OnLineActivateSubroutine"));
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            // SwitchToGridView is handled here instead of through an implementer method. It yields
            // null for grids that are not data view grids, and other method names fall through to
            // the base dispatch.
            if (string.Equals(method.Name, "SwitchToGridView"))
            {
                if (!IsDataViewGrid)
                {
                    return null;
                }
                return GenerateSwitchGridViewCode();
            }
            return base.GetMethod(method);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateSwitchGridViewCode()
        {
            GridColumnsNode gridColumns = null;
            StringBuilder sb = null;
            // The switch code is built from the grid's GridColumnsNode child; without that child
            // no code is generated.
            gridColumns = this.GetChildByType<GridColumnsNode>();
            if (gridColumns != null)
            {
                sb = new StringBuilder();

                // Grid.AddSwitchGridViewCode writes into sb, using the columns, this grid's
                // SwitchToGridView method name and the content view options available for this
                // grid.
                Grid.AddSwitchGridViewCode(
                    gridColumns,
                    GetMethodByType(Grid.SwitchToGridView),
                    Grid.GetAvailableContentViewOptions(this),
                    sb);

                return sb.ToString();
            }
            return null;
        }
	}
}

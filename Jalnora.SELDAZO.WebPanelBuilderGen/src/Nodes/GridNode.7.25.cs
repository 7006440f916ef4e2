/*
 * Builds the text of a web panel's grid events and subroutines: column show/hide syncing, the
 * column-selection popup, line activation and switching to the grid view. Class attributes declare
 * the methods, controls and variables the grid contributes, each named by a template holding
 * {InternalName}. Each generator method is tied to one declared method name, and its string
 * becomes that method's code. The generators read shared node state (runtime column selection,
 * UseIsVisibleVariables, AllowSelection, GenerateOnLineActivateEvent) and return null in the cases
 * where they emit no code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template embeds the grid's {InternalName}, so the names the generated code refers
    // to (for example 'E_HideShowColumns(...)' and 'U_OnLineActivate(...)') follow the grid's own
    // name.
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), ManagesChildrenSet = true, InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("OrderByUC", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [ControlDef("GridFiltersUC", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ExportControl", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("OverflowMenuUC", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("SelectColumns", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", Generator.ControlType_Enum.RawHtml, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    { 
        /// <summary>
        /// Builds the code in two buffers. sb first makes every candidate column visible and
        /// collects one Case branch per column in sbCases. It then saves the grid configuration and
        /// loops over its saved columns, hiding each one whose ShowAttribute is False. Columns the
        /// user kept therefore stay visible from the first step.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            // Code is produced only when runtime column selection is allowed and
            // ShouldGenerateRuntimeColumnSelection returns true; every other path falls through to
            // the final null.
            if (GetAllowRuntimeColumnSelectionValue())
            {
                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> basicVars;
                IEnumerable<SDTVariableNode> sdtVars;
                // The out parameters supply the three column groups handled below: attributes,
                // basic variables and SDT variables.
                if (ShouldGenerateRuntimeColumnSelection(out attributes, out basicVars, out sdtVars))
                {
                    StringBuilder sb = new StringBuilder();
                    // The main form node provides the names of the panel-level GridColumn and
                    // GridConfiguration variables that the generated loop and Case conditions
                    // refer to.
                    WebFormNode mainCtlBase = this.Form.MainControl as WebFormNode;
                    sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                    // Case branches are gathered apart from sb because they must be emitted later,
                    // inside the Do Case block within the For loop, after the visibility resets
                    // and the save call.
                    StringBuilder sbCases = new StringBuilder();

                    // attribute columns
                    foreach (AttributeNode att in attributes)
                    {
                        // set visible so it will be displayed
                        sb.AppendLine($"{att.AttributeOrForeignKey.GetControlName(this.Form.KBObject)}.Visible = true");
                        // With IsVisible variables in use, each column's flag variable is set
                        // along with its control's Visible property, so the two stay in step.
                        if (UseIsVisibleVariables)
                        {
                            sb.AppendLine($"&{att.GetProperty("IsVisibleVariable")} = true");
                        }
                        // Attribute columns are matched on their plain name; a column named
                        // CustomerName gives Case ...AttributeName =!"CustomerName".
                        sbCases.AppendLine($"Case &{mainCtlBase.GetProperty("GridColumn")}.AttributeName =!\"{att.Name}\"");
                        // set is visible false
                        sbCases.AppendLine($"{att.AttributeOrForeignKey.GetControlName(this.Form.KBObject)}.Visible = False");
                        if (UseIsVisibleVariables)
                        {
                            sbCases.AppendLine($"&{att.GetProperty("IsVisibleVariable")} = false");
                        }
                    }

                    // basic variables
                    foreach (VariableNode var in basicVars)
                    {
                        sb.AppendLine($"&{var.VariableName}.Visible = true");
                        if (UseIsVisibleVariables)
                        {
                            sb.AppendLine($"&{var.GetProperty("IsVisibleVariable")} = true");
                        }
                        // Basic variable columns are matched with an "&" prefix, so a variable
                        // named Total gives =!"&Total", which keeps it apart from an attribute of
                        // the same name.
                        sbCases.AppendLine($"Case &{mainCtlBase.GetProperty("GridColumn")}.AttributeName =!\"&{var.Name}\"");
                        sbCases.AppendLine($"&{var.VariableName}.Visible = False");
                        if (UseIsVisibleVariables)
                        {
                            sbCases.AppendLine($"&{var.GetProperty("IsVisibleVariable")} = false");
                        }
                    }

                    // SDT variable columns use the control name from GetControlName("Variable")
                    // and the IsVisibleSDTVariable property rather than IsVisibleVariable.
                    foreach (SDTVariableNode sdtVar in sdtVars)
                    {
                        sb.AppendLine($"{sdtVar.GetControlName("Variable")}.Visible = true");
                        if (UseIsVisibleVariables)
                        {
                            sb.AppendLine($"&{sdtVar.GetProperty("IsVisibleSDTVariable")} = true");
                        }
                        // SDT columns are matched with an "SDT:" prefix, e.g. =!"SDT:Line" for an
                        // SDT variable named Line.
                        sbCases.AppendLine($"Case &{mainCtlBase.GetProperty("GridColumn")}.AttributeName =!\"SDT:{sdtVar.Name}\"");
                        sbCases.AppendLine($"{sdtVar.GetControlName("Variable")}.Visible = False");
                        if (UseIsVisibleVariables)
                        {
                            sbCases.AppendLine($"&{sdtVar.GetProperty("IsVisibleSDTVariable")} = false");
                        }
                    }

                    // save grid configuration
                    sb.AppendLine($"K2BSaveGridConfiguration.Call(&Pgmname, !\"{GetGridFullName()}\",&{mainCtlBase.GetProperty("GridConfiguration")}, false)");
                    // The generated loop walks the saved configuration's GridColumns; only entries
                    // with ShowAttribute False reach the Do Case and get hidden.
                    sb.AppendLine($"For &{mainCtlBase.GetProperty("GridColumn")} in &{mainCtlBase.GetProperty("GridConfiguration")}.GridColumns");
                    sb.AppendLine($"If &{mainCtlBase.GetProperty("GridColumn")}.ShowAttribute = False");

                    // process cases template
                    sb.AppendLine("Do Case");
                    // The collected branches go between Do Case and EndCase, each one hiding the
                    // column its AttributeName matches.
                    sb.AppendLine(sbCases.ToString());
                    sb.AppendLine("EndCase");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");

                    // The returned text closes the Do Case, If and For blocks in reverse order of
                    // opening.
                    return sb.ToString();
                }
            }
            // Reached when column selection is off or ShouldGenerateRuntimeColumnSelection
            // returned false.
            return null;
        }

        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            // The popup event is generated only when IsVisible variables are not in use. With
            // UseIsVisibleVariables true, HideShowColumns can still be produced while
            // SelectColumns returns null.
            if (GetAllowRuntimeColumnSelectionValue() && !UseIsVisibleVariables && ShouldGenerateAllowRuntimeColumnSelection())
            {
                // create a new string builder
                StringBuilder sb = new StringBuilder();
                // Add the logic for the select
                sb.AppendLine($"K2BSelectColumns.Popup(&Pgmname,!\"{GetGridFullName()}\")");
                // call refresh
                sb.AppendLine($"refresh");
                // return text
                return sb.ToString();
            }
            else
            {
                // return null
                return null;
            }

        }

        /// <summary>
        /// Returns an empty string, not null, when both selection flags are set, and null
        /// otherwise. It uses the same condition as the event below, so the event's Do call always
        /// names a subroutine this method also produces.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (this.AllowSelection && this.GenerateOnLineActivateEvent)
            {
                return String.Empty;
            }

            return null;
        }

        /// <summary>
        /// The event body is a single line: Do followed by the subroutine's resolved name from
        /// GetMethod("OnLineActivateSubroutine").
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (this.AllowSelection && this.GenerateOnLineActivateEvent)
            {
                return String.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));
            }

            return null;
        }

        /// <summary>
        /// Only SwitchToGridView is handled here; every other declared method goes to the base
        /// implementation.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.Name == "SwitchToGridView")
            {
                // Without support for extended content views the method yields null.
                if (!SupportsExtendedContentViewsOption)
                    return null;

                return GenerateSwitchGridViewCode();
            }

            return base.GetMethod(method);
        }

        /// <summary>
        /// Hands the work to Grid.AddSwitchGridViewCode, passing the GridColumnsNode child, the
        /// grid's full name and its available content view options. It returns null when the node
        /// has no GridColumnsNode child.
        /// </summary>
        public string GenerateSwitchGridViewCode()
        {
            StringBuilder sb;
            GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();

            if(columnsNode != null)
            {
                sb = new StringBuilder();
                Grid.AddSwitchGridViewCode(columnsNode,  GetGridFullName(), Grid.GetAvailableContentViewOptions(this), sb);
                return sb.ToString();
            }
            return null;
        }

    }
}

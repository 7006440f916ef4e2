/*
 * Generates web panel source code for a grid node. The attributes on the class declare the
 * variables, controls and methods that the grid adds to the panel. The class's methods return the
 * source text for some of those methods, or null when their conditions are not met. The
 * column-visibility code uses the enclosing web form's column and configuration variable names and
 * the grid's attribute, variable and SDT columns. GetMethod handles SwitchToGridView itself and
 * passes every other method to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Organization;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Icons = LanviRa.Resources.Icons;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template embeds {InternalName}, so two grids on one panel get distinct generated
    // names. For example, a grid named Grid1 declares "GridOrder_Grid1" and "ExportToCsv_Grid1",
    // and its ApplyGridConfiguration method is named 'E_ApplyGridConfiguration(Grid1)'.
    [
        NodeDefinition("Grid", false, typeof(Icons), "Grid",
            InternalNameVisible = true,
            InternalNameDescription = "Name",
            CaptionProperties = "InternalName",
            ManagesChildrenSet = true),

        // Variables
        VariableDef("ExcelFileName", VariableVisibilityType.External, "ExcelFileName_{InternalName}", true),
        VariableDef("SelectedOrderBy", VariableVisibilityType.External, "SelectedOrderBy_{InternalName}", true),
        VariableDef("FreezeColumnTitles", VariableVisibilityType.External, "FreezeColumnTitles_{InternalName}", true),
        VariableDef("ErrorMesasge", VariableVisibilityType.External, "ExcelErr_{InternalName}", true),

        VariableDef("GridOrder", VariableVisibilityType.External, "GridOrder_{InternalName}", true),
        VariableDef("GridOrders", VariableVisibilityType.External, "GridOrders_{InternalName}", true),

        VariableDef("GridMetadata", VariableVisibilityType.External, "GridMetadata_{InternalName}", true),
        VariableDef("GridMetadataActionGroup", VariableVisibilityType.External,
            "GridMetadataActionGroup_{InternalName}", true),
        VariableDef("GridMetadataColumn", VariableVisibilityType.External, "GridMetadataColumn_{InternalName}", true),

        VariableDef("SelectedColumnOrder", VariableVisibilityType.External, "SelectedColumnOrder_{InternalName}", true),

        VariableDef("GridMetadataColumnGroup", VariableVisibilityType.External,
            "GridMetadataColumnGroup_{InternalName}", true),

        // Controls
        ControlDef("FreezeColumnTitlesControlContainer", ControlType.Container,
            ControlVisibilityType.External, "FreezeColumnTitlesContainer_{InternalName}",
            false),

        // Methods

        MethodDef("ApplyGridConfiguration", MethodType.Private, MethodVisibilityType.External,
            "'E_ApplyGridConfiguration({InternalName})'", true),
        MethodDef("ApplyFreezeColumnTitles", MethodType.Private, MethodVisibilityType.External,
            "'E_ApplyFreezeColumnTitles({InternalName})'", true),
        MethodDef("OnLineActivateSubroutine", MethodType.Private, MethodVisibilityType.Internal,
            "'U_OnLineActivate({InternalName})'", true),
        MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.External,
            "{InternalName}.OnLineActivate", true),
        MethodDef("HideShowColumns", MethodType.Private, MethodVisibilityType.External,
            "'E_HideShowColumns({InternalName})'", true),
        MethodDef("ColumnOrderChanged", MethodType.Event, MethodVisibilityType.External,
            "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true),
        MethodDef("SwitchToGridView", MethodType.Event, MethodVisibilityType.Hidden,
            "'ToggleContentView_{InternalName}'", true),
        MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.External,
            "ExtendedGridUC_{InternalName}.OrderByChanged", true),
        MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.External, "'Export_{InternalName}'", true),

        MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.External,
                "'E_SelectColumns({InternalName})'", true),

        ControlDef("SelectColumns", ControlType.Container, ControlVisibilityType.External,
                "K2BSelectColumns{InternalName}"),

        MethodDef("ExportToCsvEvent", MethodType.Event, MethodVisibilityType.External,
                "'ExportToCsv_{InternalName}'", true),

        ControlDef("ExportToCsvControl", ControlType.Container, ControlVisibilityType.External,
                "ExportToCsv_{InternalName}"),

        ControlDef("ColumnFilterSections", ControlType.Container, ControlVisibilityType.External,
               "ColumnFilterSections_{InternalName}"),


        ControlDef("ExportControl", ControlType.Container, ControlVisibilityType.External,
               "Export_{InternalName}"),

        MethodDef("ImportFromCsv", MethodType.Event, MethodVisibilityType.External,
               "'ImportFromCsv_{InternalName}'", true),

        ControlDef("ImportFromCsvCtl", ControlType.Container, ControlVisibilityType.External,
               "ImportFromCsvControl_{InternalName}"),

        ControlDef("ExtendedGridUC", ControlType.Container, ControlVisibilityType.External,
               "ExtendedGridUC_{InternalName}"),

        ControlDef("OrderByUC", ControlType.Container, ControlVisibilityType.External,
               "ExtendedGridUC_{InternalName}"),        
    ]
    public class GridNode : BaseGridNode, IVariablesGenerator
    {
        // Emits the body of the HideShowColumns method. It returns null unless runtime column
        // selection is enabled and ShouldGenerateRuntimeColumnSelection also agrees.
        [ BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (GetAllowRuntimeColumnSelectionValue())
            {
                IEnumerable<AttributeNode> allAttributes;
                IEnumerable<VariableNode> allVariables;
                IEnumerable<SDTVariableNode> allSDTVariables;

                // The helper also returns, through out parameters, the attribute, variable and SDT
                // columns to process. A false result stops generation before any text is built.
                if (!ShouldGenerateRuntimeColumnSelection(out allAttributes, out allVariables, out allSDTVariables))
                {
                    return null;
                }

                StringBuilder sb = new StringBuilder();

                // The enclosing web form supplies the names of the GridColumn and
                // GridConfiguration variables used in the emitted code. This code does not check
                // for a missing ascendant.
                WebFormNode webFormNode = GetFirstAscendant<WebFormNode>();

                // Two buffers are filled in one pass over the columns. sb immediately makes every
                // column visible, and caseCommand collects the Case branches that hide columns
                // later, inside the loop over the saved configuration.
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                StringBuilder caseCommand = new StringBuilder();

                // Attribute columns are matched in the Case by their bare name, for example
                // "CustomerName".
                foreach (AttributeNode attribute in allAttributes)
                {
                    sb.AppendLine($"{attribute.GetFullVariableName(GetDefaultKB())}.Visible = true");

                    // When AllowSelection is set, each column's is-visible flag variable is
                    // updated alongside its Visible property in both the show and the hide
                    // branches.
                    if (AllowSelection)
                    {
                        sb.AppendLine($"&{attribute.IsVisibleVariable} = true");
                    }

                    caseCommand.AppendLine($"Case &{webFormNode.GridColumn}.AttributeName =!\"{attribute.Name}\"");

                    caseCommand.AppendLine($"{attribute.GetFullVariableName(GetDefaultKB())}.Visible = False");

                    if (AllowSelection)
                    {
                        caseCommand.AppendLine($"&{attribute.IsVisibleVariable} = false");
                    }
                }

                // Variable columns are matched with a leading ampersand, for example "&Total".
                // This keeps a variable from matching an attribute of the same name.
                foreach (VariableNode variabl in allVariables)
                {
                    sb.AppendLine($"&{variabl.GetFullVariableName(GetDefaultKB())}.Visible = true");

                    if (AllowSelection)
                    {
                        sb.AppendLine($"&{variabl.IsVisibleVariable} = true");
                    }

                    caseCommand.AppendLine($"Case &{webFormNode.GridColumn}.AttributeName =!\"&{variabl.Name}\"");

                    caseCommand.AppendLine($"&{variabl.GetFullVariableName(GetDefaultKB())}.Visible = False");

                    if (AllowSelection)
                    {
                        caseCommand.AppendLine($"&{variabl.IsVisibleVariable} = false");
                    }
                }

                // SDT columns are matched with an "SDT:" prefix, for example "SDT:Items". Their
                // Visible statements use the Variable text as it stands, without adding an
                // ampersand.
                foreach (SDTVariableNode variab in allSDTVariables)
                {
                    sb.AppendLine($"{variab.Variable}.Visible = true");

                    if (AllowSelection)
                    {
                        sb.AppendLine($"&{variab.IsVisibleSDTVariable} = true");
                    }

                    caseCommand.AppendLine($"Case &{webFormNode.GridColumn}.AttributeName =!\"SDT:{variab.Name}\"");

                    caseCommand.AppendLine($"{variab.Variable}.Visible = False");

                    if (AllowSelection)
                    {
                        caseCommand.AppendLine($"&{variab.IsVisibleSDTVariable} = false");
                    }
                }

                // The emitted code saves the grid configuration under the program name and this
                // node's Name before reading its GridColumns.
                sb.AppendLine("K2BSaveGridConfiguration.Call(&Pgmname, !\"" + Name + "\",&" +
                              webFormNode.GridConfiguration + ", false)");

                // The emitted loop walks the saved columns and, for each one with ShowAttribute
                // false, runs the Do Case built above. Because every column was first set visible,
                // a column that matches no Case branch stays visible.
                sb.AppendLine($"For &{webFormNode.GridColumn} in &{webFormNode.GridConfiguration}.GridColumns");

                sb.AppendLine($"If &{webFormNode.GridColumn}.ShowAttribute = False");

                sb.AppendLine("Do Case");

                // caseCommand already ends in a newline, so AppendLine leaves a blank line before
                // EndCase.
                sb.AppendLine(caseCommand.ToString());

                sb.AppendLine("EndCase");

                sb.AppendLine("EndIf");

                sb.AppendLine("EndFor");

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
        // SelectColumns opens the column-selection popup for this grid and then refreshes. It is
        // emitted only when AllowSelection is false, runtime column selection is enabled and
        // ShouldGenerateAllowRuntimeColumnSelection agrees. Otherwise it returns null.
        [ BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (!AllowSelection && GetAllowRuntimeColumnSelectionValue())
            {
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("K2BSelectColumns.Popup(&Pgmname,!\"" + this.Name + "\")");
                    sb.AppendLine("refresh");
                    return sb.ToString();
                }
            }

            return null;
        }
        // Returns an empty string, not null, when both AllowSelection and
        // GenerateOnLineActivateEvent are true, and null otherwise. The event below uses the same
        // condition, so its Do call is emitted only when this subroutine is too.
        [ BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return string.Empty;
            }
            else
            {
                return null;
            }
        }

        [ BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                // Formats a Do call to the subroutine's resolved name, which comes from the
                // OnLineActivateSubroutine template, for example 'U_OnLineActivate(Grid1)'.
                return "Do {0}".Frmt(GetMethodName("OnLineActivateSubroutine"));
            }
            else
            {
                return null;
            }
        }

        // Only SwitchToGridView is generated here. Every other declared method is passed to the
        // base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.MethodName.Equals("SwitchToGridView"))
            {
                // Without a switch-to-grid view, no SwitchToGridView code is produced.
                if (!GetHasSwitchToGridView())
                {
                    return null;
                }

                return this.GenerateSwitchGridViewCode();
            }
            else
            {
                return base.GetMethod(method);
            }
        }
        // Builds the switch-view code from the GridColumnsNode child, the grid's sanitized Name
        // and the available content view options, all appended to one builder. It returns null
        // when the grid has no columns child.
        public string GenerateSwitchGridViewCode()
        {
            StringBuilder toReturn = new StringBuilder();
            GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();

            if (columnsNode != null)
            {
                IGridExtensions.AddSwitchGridViewCode(
                    columnsNode,
                    SanitizeCode(Name),
                    IGridExtensions.GetAvailableContentViewOptions(this),
                    toReturn);

                return toReturn.ToString();
            }
            else
            {
                return null;
            }
        }
    }
}

/*
 * Writes the grid-specific parts of the load and refresh event code as lines of text in a
 * StringBuilder. The load path emits per-row class assignments for the selection column and every
 * column, wrapped in a Do Case block when row-level conditional classes exist. The refresh path
 * may copy the current order into the order-by variable and call the grid-configuration
 * subroutine, then emits header-class initialization and the grid class. Both paths are guarded by
 * the same HasConditionalRowOrCellClasses check, so initialization and per-row class code are
 * either both emitted or both omitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Attributes;
using Jalnora.Architecture.UI.Framework.Properties;
using Jalnora.Common.Controls;
using Jalnora.Common.Objects.Properties;
using Jalnora.Core;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Diagnostics;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Utility;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NodeProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PlatformChoosers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The member definitions below give the generated events, subroutines, controls and variables
    // name templates in which {InternalName} is the node's internal name, so each grid gets its
    // own set. GetCodeMember looks these up by the first argument, for example "SelectedOrderBy"
    // or "ApplyGridConfiguration".
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Action, ControlVisibilityType_Enum.PrivateCode, "SELDAZOSelectColumns{InternalName}", false)]

    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PrivateCode, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PrivateCode, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PrivateCode, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PrivateCode, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PrivateCode, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PrivateCode, "GridOrder_{InternalName}", true)]

    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateCode, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Action, ControlVisibilityType_Enum.PrivateCode, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Action, ControlVisibilityType_Enum.PrivateCode, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Action, ControlVisibilityType_Enum.PrivateCode, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Action, ControlVisibilityType_Enum.PrivateCode, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Action, ControlVisibilityType_Enum.PrivateCode, "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateCode, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateCode, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateCode, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateCode, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateCode, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateCode, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateCode, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateCode, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateCode, "'E_SelectColumns({InternalName})'", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Action, ControlVisibilityType_Enum.PrivateCode, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Action, ControlVisibilityType_Enum.PrivateCode, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PrivateCode, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.PrivateCode, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PrivateCode, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PrivateCode, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PrivateCode, "ExcelErr_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Emits the per-row class code for the grid's load event, and nothing at all when neither
        // the row nor any data column has conditional styling.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            var cols = GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(cols))
            {
                // With row conditions, the column code is repeated once per condition so that each
                // branch can merge that row class into every column's class.
                if (HasConditionalRowClasses())
                {
                    sb.AppendLine("Do Case");

                    // Example with two conditional classes, (c1, Red) and (c2, Blue): the output
                    // is "Do Case", "Case c1", column code built with Red, "Case c2", column code
                    // built with Blue, "Otherwise", column code with no row class, "EndCase".
                    // Conditions are tested in list order, so the first match wins.
                    foreach (var theme in ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.AppendLine("Case " + theme.Condition);
                        AppendChildConditionalClassCodeForRowClass(sb, (string)theme.ThemeClass);
                    }

                    sb.AppendLine("Otherwise");
                    // Null marks the fallback branch, where columns apply only their own
                    // conditional classes.
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                    sb.AppendLine("EndCase");
                }
                else
                {
                    //and if we don't have conditional styling for the rows, we don't add the Do Case and EndCase.
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                }
            }
        }

        // Writes one row's class assignments for the selection column and then for each child
        // column, passing the same row class to every column so the row style appears in every
        // cell. A null or empty rowClass adds no row class.
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            List<string> classes;

            // The selection column has no conditional classes of its own; its class is the
            // designer's default selection class, followed by the row class when there is one.
            if (ShouldIncludeRowSelection())
            {
                classes = new List<string>();
                classes.Add(this.GetWebPanelDesignerSettings().DefaultGridRowSelectionClass);
                if (!string.IsNullOrEmpty(rowClass))
                {
                    classes.Add(rowClass);
                }

                // Each class name is wrapped in double quotes and joined by the literal text
                // between them, so ["Sel", "Red"] becomes "Sel" + !" " + "Red", a generated
                // expression that joins the names with a space.
                string rowSelectorClass = " + !\" \" + ".JoinUsing(classes.Select(x => "\"" + x + "\"").ToArray());
                sb.AppendLine("&" + this.GetCodeMember("ItemSelected") + ".ColumnClass = " + rowSelectorClass);
            }

            // Action groups and actions are read from the columns node. Attributes and variables
            // come from the grid's own collections, which are filtered here by concrete type.
            foreach (var actionGroup in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
            {
                actionGroup.AppendConditionalClassCode(sb, rowClass);
            }

            foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                action.AppendConditionalClassCode(sb, rowClass);
            }

            foreach (AttributeNode attr in this.GridAttributes.OfType<AttributeNode>())
            {
                attr.AppendConditionalClassCode(sb, rowClass);
            }

            foreach (VariableNode var in this.GridVariables.OfType<VariableNode>())
            {
                var.AppendConditionalClassCode(sb, rowClass);
            }

            foreach (SDTVariableNode var in this.GridSDTVariables.OfType<SDTVariableNode>())
            {
                var.AppendConditionalClassCode(sb, rowClass);
            }
        }

        // Returns true when the grid has row-level conditional classes, or when any attribute,
        // variable or SDT variable column has a non-empty set of conditional styling classes.
        // Action columns never count.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (this.HasConditionalRowClasses())
                return true;

            foreach (var node in cols)
            {
                // Only data columns carry ConditionalStylingClasses in this check; any other node
                // type is skipped.
                if (!(node is AttributeNode) && !(node is VariableNode) && !(node is SDTVariableNode))
                {
                    //this is an action so we skip it
                    continue;
                }

                // Standard variables are excluded even if they have conditional classes, so on
                // their own they never turn on the conditional code.
                if (node is AttributeNode && ((AttributeNode)node).ConditionalStylingClasses != null && !((AttributeNode)node).ConditionalStylingClasses.ConditionalClasses.IsEmpty()
                    || node is VariableNode && !((VariableNode)node).IsStandardVariable && ((VariableNode)node).ConditionalStylingClasses != null && !((VariableNode)node).ConditionalStylingClasses.ConditionalClasses.IsEmpty()
                    || node is SDTVariableNode && ((SDTVariableNode)node).ConditionalStylingClasses != null && !((SDTVariableNode)node).ConditionalStylingClasses.ConditionalClasses.IsEmpty()
                    )
                    return true;
            }

            return false;
        }

        private bool HasConditionalRowClasses()
        {
            // A missing object, a missing list or an empty list all mean there are no row
            // conditions, which drops the Do Case wrapper during load.
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // Emits the grid-specific refresh code in a fixed order. The order-by sync and the
        // configuration subroutine call come first, so both run before the class initialization
        // and the grid class are written.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                // Copies the grid's current order into the order-by control's variable, so the
                // control shows the order in effect when the grid refreshes.
                sb.AppendLine("&" + this.GetCodeMember("SelectedOrderBy") + " = &" + this.GetCodeMember("OrderedBy"));
            }
            if (ShouldGenerateGridConfiguration())
            {
                // Emits a call to the subroutine named by the ApplyGridConfiguration template, for
                // this grid only.
                sb.AppendLine("Do " + this.GetCodeMember("ApplyGridConfiguration"));
            }
            AppendConditionalRowClassesInitializationCode(sb);
            AppendGridClassCode(sb, GridClass);
        }

        // Writes the one-time column header class setup that goes with the per-row class code from
        // the load path. It uses the same guard, so one is never generated without the other.
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();

            if (HasConditionalRowOrCellClasses(cols))
            {
                if (ShouldIncludeRowSelection())
                {
                    // The selection column's header uses the same default selection class that the
                    // load path puts first in each row's class, prefixed with StyleClass: because
                    // it is a style reference rather than a string expression.
                    sb.AppendLine("&" + this.GetCodeMember("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + this.GetWebPanelDesignerSettings().DefaultGridRowSelectionClass);
                }

                // Initialization runs over attributes, variables, SDT variables, actions and then
                // action groups, all read from the columns node. That order differs from the load
                // path, so it sets only the order of the generated lines.
                foreach (AttributeNode attr in cols.GetChildrenByType<AttributeNode>())
                {
                    attr.AppendConditionalClassInitializationCode(sb);
                }

                foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
                {
                    var.AppendConditionalClassInitializationCode(sb);
                }

                foreach (SDTVariableNode var in cols.GetChildrenByType<SDTVariableNode>())
                {
                    var.AppendConditionalClassInitializationCode(sb);
                }

                foreach (var action in cols.GetChildrenByType<ActionNode>())
                {
                    action.AppendConditionalClassInitializationCode(sb);
                }

                foreach (var actionGroup in cols.GetChildrenByType<ActionGroupNode>())
                {
                    actionGroup.AppendConditionalClassInitializationCode(sb);
                }
            }
        }
    }
}

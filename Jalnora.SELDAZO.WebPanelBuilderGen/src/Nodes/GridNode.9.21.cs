/*
 * Defines the designer node for a grid. Its class attributes declare the controls, variables and
 * methods each grid contributes to the generated web form, and the node methods return the
 * generated source for several of those methods. Every generator first checks whether its feature
 * applies: it returns null when it does not, and otherwise returns code text. For column hiding,
 * one generator restores every dynamic column to visible, calls K2BSaveGridConfiguration, and then
 * hides the columns whose saved configuration says not to show them. The GetMethod override sends
 * SwitchToGridView to its own generator and hands every other method to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Design;
using Artech.Architecture.Common.Properties;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.BuildingBlocks;
using Jalnora.SELDAZO.Common.Properties;
using Artech.GXplorer.Common.Designers;
using Artech.Common.Framework.Layout;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Elements;
using Jalnora.SELDAZO.Common;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef gives a member name template that contains the
    // {InternalName} placeholder. As a result, two grids on one form get separately named members,
    // such as GridOrders_Grid1 and GridOrders_Grid2.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "OrderByUC_{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Action, MethodVisibilityType_Enum.WebFormPublic, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.WebFormProtected, "GridOrders_{InternalName}", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.WebFormProtected, "GridTotal_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "Export_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.WebFormProtected, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.WebFormProtected, "GridTotals_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.WebFormProtected, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.WebFormProtected, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.WebFormProtected, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.WebFormProtected, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.WebFormProtected, "GridColumns_{InternalName}", true)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "ExportToCsv_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebFormProtected, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebFormProtected, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebFormProtected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebFormProtected, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.WebFormProtected, "GridOrder_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.WebFormProtected, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebFormPrivate, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.WebFormProtected, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.WebFormProtected, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Action, MethodVisibilityType_Enum.WebFormProtected, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Action, MethodVisibilityType_Enum.WebFormProtected, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Action, MethodVisibilityType_Enum.WebFormProtected, "OrderByUC_{InternalName}.OrderByChanged", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, IStandardActionsSecurity, IGenerateObject
    {

        // Emits the body of the HideShowColumns subroutine, or null when runtime column selection
        // is off or the grid has nothing to select.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateHideShowColumnsMethod()
        {
            // These three collections are filled by ShouldGenerateRuntimeColumnSelection and are
            // read only inside the if branch.
            IEnumerable<AttributeNode> dynamicAttributesInGrid;
            IEnumerable<VariableNode> dynamicVariablesInGrid;
            IEnumerable<SDTVariableNode> dynamicSDTVariablesInGrid;
            // The && short-circuits, so ShouldGenerateRuntimeColumnSelection runs only when
            // runtime selection is allowed.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out dynamicAttributesInGrid, out dynamicVariablesInGrid, out dynamicSDTVariablesInGrid))
            {
                StringBuilder sb = new StringBuilder();
                // The GridColumn and GridConfiguration variable names spliced into the emitted
                // code come from the grid's Source, taken as a WebFormNode.
                WebFormNode webFormNode = this.Source as WebFormNode;
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                // Collects one Case branch per dynamic column. These branches are written inside
                // the Do Case block near the end, after the visible-by-default lines already
                // gathered in sb.
                StringBuilder doCases = new StringBuilder();
                foreach (AttributeNode attributeInGrid in dynamicAttributesInGrid)
                {
                    // Every dynamic attribute column is first set visible, so a column that no
                    // saved entry marks as hidden stays shown.
                    sb.AppendLine(attributeInGrid.GetPropertyValue<string>("InternalName") + ".Visible = true");
                    if (GetAllowRuntimeColumnSelectionValue())
                    {
                        sb.AppendLine("&" + attributeInGrid.IsVisibleVariable + " = true");
                    }
                    // Attributes are matched by their bare name. For example, an attribute named
                    // CustomerName yields Case &<GridColumn>.AttributeName = !"CustomerName".
                    doCases.AppendLine("Case &" + webFormNode.GridColumn + ".AttributeName =!\"" + attributeInGrid.Name + "\"");
                    // The matching Case branch hides the control and, when runtime selection is
                    // allowed, clears its visibility flag variable.
                    doCases.AppendLine(attributeInGrid.GetPropertyValue<string>("InternalName") + ".Visible = False");
                    if (GetAllowRuntimeColumnSelectionValue())
                    {
                        doCases.AppendLine("&" + attributeInGrid.IsVisibleVariable + " = false");
                    }
                }
                foreach (VariableNode variableInGrid in dynamicVariablesInGrid)
                {
                    // Variable columns are referenced with a leading & because the emitted code
                    // addresses them as variables.
                    sb.AppendLine("&" + variableInGrid.GetPropertyValue<string>("Name") + ".Visible = true");
                    if (GetAllowRuntimeColumnSelectionValue())
                    {
                        sb.AppendLine("&" + variableInGrid.GetPropertyValue<string>("IsVisibleVariable") + " = true");
                    }
                    // Variable columns are matched with an & prefix. A variable Total matches
                    // !"&Total", so it cannot collide with an attribute that is also named Total.
                    doCases.AppendLine("Case &" + webFormNode.GridColumn + ".AttributeName =!\"&" + variableInGrid.Name + "\"");
                    doCases.AppendLine("&" + variableInGrid.GetPropertyValue<string>("Name") + ".Visible = False");
                    if (GetAllowRuntimeColumnSelectionValue())
                    {
                        doCases.AppendLine("&" + variableInGrid.GetPropertyValue<string>("IsVisibleVariable") + " = false");
                    }
                }
                foreach (SDTVariableNode sDTVariableInGrid in dynamicSDTVariablesInGrid)
                {
                    // SDT columns use the node's Variable property as the control reference,
                    // without adding an & prefix.
                    sb.AppendLine(sDTVariableInGrid.GetPropertyValue<string>("Variable") + ".Visible = true");
                    if (GetAllowRuntimeColumnSelectionValue())
                    {
                        sb.AppendLine("&" + sDTVariableInGrid.GetPropertyValue<string>("IsVisibleSDTVariable") + " = true");
                    }
                    // SDT columns are matched with an SDT: prefix. A node named Items matches
                    // !"SDT:Items", which keeps it apart from attributes and variables of the same
                    // name.
                    doCases.AppendLine("Case &" + webFormNode.GridColumn + ".AttributeName =!\"SDT:" + sDTVariableInGrid.Name + "\"");
                    doCases.AppendLine(sDTVariableInGrid.GetPropertyValue<string>("Variable") + ".Visible = False");
                    if (GetAllowRuntimeColumnSelectionValue())
                    {
                        doCases.AppendLine("&" + sDTVariableInGrid.GetPropertyValue<string>("IsVisibleSDTVariable") + " = false");
                    }
                }
                // The save call goes after all the visible-by-default lines and before the loop
                // that reads &<GridConfiguration>.GridColumns. It passes the program name, this
                // grid's name, the configuration variable and false.
                sb.AppendLine("K2BSaveGridConfiguration.Call(&Pgmname, !\"" + this.Name + "\"" + ",&" + webFormNode.GridConfiguration + ", false)");
                // The emitted loop visits every saved column. Only entries with ShowAttribute
                // False enter the Do Case, and an entry whose name matches no Case branch changes
                // nothing.
                sb.AppendLine("For &" + webFormNode.GridColumn + " in &" + webFormNode.GridConfiguration + ".GridColumns");
                sb.AppendLine("If &" + webFormNode.GridColumn + ".ShowAttribute = False");
                sb.AppendLine("Do Case");
                sb.AppendLine(doCases.ToString());
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            else
                return null;
        }

        // Emits the SelectColumns action, under a slightly different applicability check than
        // HideShowColumns.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateSelectColumnsMethod()
        {
            // Returns null, so no action code is emitted, unless runtime column selection is
            // both allowed and applicable to this grid.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateAllowRuntimeColumnSelection())
            {
                StringBuilder sb = new StringBuilder();
                // Opens the column-selection popup keyed by the program name and this grid's name.
                // The emitted refresh follows so the panel is refreshed once the popup returns.
                sb.AppendLine("K2BSelectColumns.Popup(&Pgmname,!\"" + this.Name + "\")");
                sb.AppendLine("refresh");
                return sb.ToString();
            }
            else
                return null;
        }

        // Returns an empty string rather than null when the grid allows selection and the
        // OnLineActivate event is enabled. This marks the subroutine as present even though its
        // body is empty.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateOnLineActivateEventSubroutine()
        {
            // Uses the same two conditions as GenerateOnLineActivateEventCode, so the event and
            // the subroutine it calls are produced together or not at all.
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return string.Empty;
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateOnLineActivateEventCode()
        {
            // The event body is a single Do statement naming whatever GetMethod returns for
            // OnLineActivateSubroutine.
            if (this.AllowSelection && GenerateOnLineActivateEvent)
                return string.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));
            return null;
        }

        // Intercepts only SwitchToGridView; every other method definition falls through to the
        // base implementation.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.Id == "SwitchToGridView")
            {
                // When ActiveChildEnabled is false, the action gets no code at all, so the
                // grid-view switch is not generated.
                if (!ActiveChildEnabled)
                    return null;
                return GenerateSwitchGridViewCode();
            }

            return base.GetMethod(method);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateSwitchGridViewCode()
        {
            // Without a GridColumnsNode child there is nothing to switch to, so null is returned
            // and no code is emitted.
            GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
            if (gridColumns == null)
                return null;
            StringBuilder sb = new StringBuilder();
            // The Grid helper appends the switch code to sb, using this grid's content-view node
            // name and its available content-view options.
            Grid.AddSwitchGridViewCode(gridColumns, Grid.GetContentViewNodeName(this), Grid.GetAvailableContentViewOptions(this), sb);
            return sb.ToString();
        }



    }
}

/*
 * Builds the text an action node contributes to generated code: a help comment block for the user
 * subroutine, the main event method, and code that clears or collects the selected rows of a grid.
 * GenerateUserSubHelperCode climbs the parent chain to find the owning grid and picks a help
 * layout from the effective row selection. For multiple selection it writes either the deprecated
 * iterator template or a list of variables. Every generated element name comes from the grid
 * node's GetVariableName, GetMethodName and GetControlName. The static Append helpers write into a
 * StringBuilder the caller owns.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    [MethodDef("UserSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.DirectEvent, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("Event", MethodType_Enum.DirectEvent, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction {

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = null;
            BaseGridNode baseGridNode = null;

            sbHelp = new StringBuilder();

            // Two placements are accepted: directly in an ActionsNode under a grid, or in a
            // ComboNode inside such an ActionsNode. Any other placement returns an empty string.
            if ((this.GetParentNode() is ActionsNode && this.GetParentNode().GetParentNode() is BaseGridNode) ||
                (this.GetParentNode() is ComboNode && this.GetParentNode().GetParentNode() is ActionsNode && this.GetParentNode().GetParentNode().GetParentNode() is BaseGridNode))
            {
                // With no row selection nothing is appended, so the result is "".
                if (this.EffectiveRowSelection() != RowSelectionEnum.None)
                {
                    // Takes the grid from whichever ancestor depth matched above. The type test
                    // has already passed, so the as cast yields the grid rather than null.
                    if (this.GetParentNode() is ActionsNode)
                        baseGridNode = this.GetParentNode().GetParentNode() as BaseGridNode;
                    else
                        baseGridNode = this.GetParentNode().GetParentNode().GetParentNode() as BaseGridNode;

                    // Any selection other than None and Single takes the multiple-selection
                    // branch.
                    if (this.EffectiveRowSelection() != RowSelectionEnum.Single)
                    {
                        // The grid's selection model decides between the old iterator-loop
                        // template and the newer variable-list help.
                        if (IsOldRowSelectionModel(baseGridNode))
                        {
                            GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
                        }
                        else
                        {
                            AppendMultipleSelectionHelpStart(baseGridNode, sbHelp);
                            // The four-slash prefix matches the lines PutSelectedHelpItemsInLine
                            // writes just after.
                            sbHelp.AppendLine("////	 Specific User Code - You can use the following variables");
                            // Lists the grid's selected help variables, at most three per line.
                            PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                            AppendMultipleSelectionHelpEnd(baseGridNode, sbHelp);
                        }
                    }
                    else
                    {
                        // Single selection needs no variable list, since every grid variable
                        // refers to the current row.
                        AppendSingleSelectionHelpStart(baseGridNode, sbHelp);
                        sbHelp.AppendLine("//		Specific User Code - You can use all grid variables and attributes");
                        AppendSingleSelectionHelpEnd(baseGridNode, sbHelp);
                    }
                }
            }

            return sbHelp.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            // Counts the variables already written on the current output line. It is reset to zero
            // after each full line.
            int countLine = 0;
            foreach (IGridItem gridItem in baseGridNode.GridItems)
            {
                if (IsSelectedHelpItem(gridItem))
                {
                    countLine++;
                    //Keep a single line for "//" help comments and variables for each line i.e. "//		&Variable1, &Variable2, &Variable3".
                    if (countLine == 1)
                    {
                        sbHelp.Append("////		&" + gridItem.FrameworkVariableName);
                    }
                    else
                    {
                        sbHelp.Append(", &" + gridItem.FrameworkVariableName);
                    }
                    // A full line is closed here, and the next item starts a fresh prefixed line.
                    if (countLine == maxVariablesPerLine)
                    {
                        countLine = 0;
                        sbHelp.AppendLine();
                    }
                }
            }
            // Closes a partial last line so that text appended afterwards does not join it. If no
            // item was selected, nothing at all is written.
            if (countLine != 0)
                sbHelp.AppendLine();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            // Writes a commented Do While loop template using the grid's iterator method names.
            // Each later line starts with "\r\n", and the block has no trailing line break.
            sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            // Returns null in four cases: Enter events, actions inside a combo, image or text
            // actions in a layout content node, and actions of a control shown in detail.
            // Otherwise it delegates to GenerateMainMethodContentForAction.
            if (this.EventType == EventTypeEnum.Enter ||
                this.GetParentNode() is ComboNode ||
                (this.GetParentNode() is LayoutContentNode && (this.ActionType == ActionTypeEnum.Image || this.ActionType == ActionTypeEnum.Text)) ||
                (this.GetParentNode() is ActionsNode && ((ActionsNode)this.GetParentNode()).IsOfAControlInDetail()))
                return null;
            else
                return this.GenerateMainMethodContentForAction();
        }
        /// <summary>
        /// Emits code that sets IsSelected to False on the grid's selected items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // This is an exact, case-sensitive comparison, so any other value, including null,
            // takes the per-line branch.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                // Clears only the items whose keys match some line of the grid. Exit leaves the
                // line loop after the first match.
                sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
                sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
                // Opens an If that compares the line's keys with the current selected item. The
                // EndIf written below closes it.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // For all selected rows, the whole collection is assigned in one statement and nothing
            // else is emitted.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = &" + baseGridNode.GetVariableName("AllSelectedItems"));
                return;
            }

            // Builds a new collection holding only the items that match a grid line. Exit stops
            // the line loop after the first match, so each item is added at most once.
            sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = new()");
            sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
            sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
            sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }
    }
}

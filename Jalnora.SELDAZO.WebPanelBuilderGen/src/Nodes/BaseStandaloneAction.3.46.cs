/*
 * Builds generated source text for an action node that stands on its own, with its generated
 * members declared by the class attributes. The "UserSub" implementer inspects the node's
 * ancestors to find an enclosing grid and returns commented template code matching the action's
 * effective row selection. The "Event" implementer either returns null or delegates to
 * GenerateMainMethodContentForAction. The static helpers emit loops over the grid's
 * AllSelectedItems variable that clear selection flags or build a SelectedItems collection, either
 * for every selected row or only for rows matching a line of the grid.
 */
using System;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Generated names come from these templates, each containing an {InternalName} placeholder.
    /// </summary>
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, @"'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, @"'E_SetRowPosition({InternalName})'", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
        /// <summary>
        /// Returns an empty string unless the action sits under a grid's actions and its effective
        /// row selection is not None.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = new StringBuilder();

            var parent = this.GetNextParent();
            // Two placements qualify: directly inside an ActionsNode owned by a grid, or inside a
            // ComboNode within such an ActionsNode.
            bool inGridActions = parent is ActionsNode && parent.GetNextParent() is BaseGridNode;
            bool inGridCombo = parent is ComboNode
                && parent.GetNextParent() is ActionsNode
                && parent.GetNextParent().GetNextParent() is BaseGridNode;

            if (!inGridActions && !inGridCombo)
                return sbHelp.ToString();

            if (EffectiveRowSelection() == RowSelectionEnum.None)
                return sbHelp.ToString();

            BaseGridNode baseGridNode;
            // The grid is one level above the parent in the first placement and two levels above
            // in the combo placement; the checks above guarantee the cast finds a grid.
            if (parent is ActionsNode)
                baseGridNode = parent.GetNextParent() as BaseGridNode;
            else
                baseGridNode = parent.GetNextParent().GetNextParent() as BaseGridNode;

            if (EffectiveRowSelection() == RowSelectionEnum.Single)
            {
                baseGridNode.AppendSingleSelectionHelperStart(sbHelp);
                // Helper lines are emitted as comments, so the result is a template for the user
                // to fill in rather than live code.
                sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                baseGridNode.AppendSingleSelectionHelperEnd(sbHelp);
            }
            else
            {
                // When the grid cannot handle a simple action over several rows, the older
                // iterator-style template is returned in place of the selection helpers.
                if (!baseGridNode.IsSimpleActionValidForMultiRow())
                {
                    GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
                    return sbHelp.ToString();
                }

                baseGridNode.AppendMultipleSelectionHelperStart(sbHelp);
                sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                // Lists the grid's device-sourced variables, at most three per line.
                PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                baseGridNode.AppendMultipleSelectionHelperEnd(sbHelp);
            }

            return sbHelp.ToString();
        }

        /// <summary>
        /// Items not sourced from the device are skipped without counting. With device items A to E
        /// and a maximum of 3, this writes "////\t\t&amp;A, &amp;B, &amp;C", a line break, then
        /// "////\t\t&amp;D, &amp;E" and a line break; with no such items nothing is written.
        /// </summary>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int counter = 0;

            foreach (IGridItem item in baseGridNode.GridItems)
            {          
                if (!item.AccessSource.FromDevice)
                    continue;

                counter++;
                if (counter == 1)
                    sbHelp.Append($"////\t\t&{item.Internalname}");
                else
                    sbHelp.Append($", &{item.Internalname}");

                if (counter == maxVariablesPerLine)
                {
                    counter = 0;
                    sbHelp.AppendLine();
                }
            }
            // Ends a partially filled last line; when the count ended on an exact multiple, the
            // line was already ended inside the loop.
            if (counter != 0)
                sbHelp.AppendLine();
        }

        /// <summary>
        /// Writes a commented Do While loop using the grid's reset and next-item methods; the text
        /// ends after "EndDo" with no trailing line break.
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.MethodUdm("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.MethodUdm("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.Variable("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.MethodUdm("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }

        /// <summary>
        /// Returns null for Enter events, actions inside a combo, image or text actions in layout
        /// content, and actions whose ActionsNode manages action events itself.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            if (
                    EventType == EventTypeEnum.Enter ||
                    GetNextParent() is ComboNode ||
                    (GetNextParent() is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text)) ||
                    (GetNextParent() is ActionsNode && ((ActionsNode)GetNextParent()).ManagesActionEvents)
                )
            {
                return null;
            }
            else
            {
                return GenerateMainMethodContentForAction();
            }
        }

        /// <summary>
        /// "AllSelectedRows" clears IsSelected on every selected item; any other scope clears it
        /// only for items whose keys match some line of the grid.
        /// </summary>
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine($"For &{baseGridNode.Variable("SelectedItem")} in &{baseGridNode.Variable("AllSelectedItems")}");
                sb.AppendLine($"&{baseGridNode.Variable("SelectedItem")}.IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                sb.AppendLine($"For &{baseGridNode.Variable("SelectedItem")} in &{baseGridNode.Variable("AllSelectedItems")}");
                sb.AppendLine(String.Concat("For Each Line in ", baseGridNode.Node("Grid")));
                // The condition written here is closed by the EndIf below, and Exit leaves the
                // line loop at the first matching line.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.Variable("SelectedItem"));
                sb.AppendLine($"&{baseGridNode.Variable("SelectedItem")}.IsSelected = False");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }
        /// <summary>
        /// "AllSelectedRows" assigns the whole AllSelectedItems collection; any other scope starts
        /// an empty collection and adds only items whose keys match a grid line.
        /// </summary>
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine($"&{baseGridNode.Variable("SelectedItems")} = &{baseGridNode.Variable("AllSelectedItems")}");
                return;
            }

            sb.AppendLine($"&{baseGridNode.Variable("SelectedItems")} = new()");
            sb.AppendLine($"For &{baseGridNode.Variable("SelectedItem")} in &{baseGridNode.Variable("AllSelectedItems")}");
            sb.AppendLine(string.Concat("For Each Line in ", baseGridNode.Node("Grid")));
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.Variable("SelectedItem"));
            sb.AppendLine($"&{baseGridNode.Variable("SelectedItems")}.Add(&{baseGridNode.Variable("SelectedItem")})");
            // Leaving the line loop on the first match adds each selected item at most once, even
            // if several lines match its keys.
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }
    }
}

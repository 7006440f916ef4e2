/*
 * Generates text fragments for an action node in a designer tree. The class attributes declare the
 * events, subs, control and variables the action owns, and the marked methods supply bodies for
 * two of them. GenerateMainMethodForAction returns null where no event body should be emitted and
 * otherwise delegates to GenerateMainMethodContentForAction. GenerateUserSubHelperCode builds
 * commented helper text for actions inside a grid's actions, choosing among single-selection,
 * newer multirow and deprecated iterator forms. The two static helpers emit loops over the grid's
 * selected items, covering either all selected rows or only those matched by key against grid
 * lines.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// DontGenerateWhenIsNew is false only on the UserSub method, so that is the one declaration
    /// here not flagged to be skipped for a new node.
    /// </summary>
    [MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", DontGenerateWhenIsNew = true)]
    [MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", DontGenerateWhenIsNew = true)]
    [VariableDefAttribute("Activity")]
    [MethodDefAttribute("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", DontGenerateWhenIsNew = false)]
    [ControlDefAttribute("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", DontGenerateWhenIsNew = true)]
    [MethodDefAttribute("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", DontGenerateWhenIsNew = true)]
    [VariableDefAttribute("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", DontGenerateWhenIsNew = true)]
    public abstract class BaseStandaloneAction : NoSkipAction
    {
        /// <summary>
        /// The "UserSub" key matches the MethodDef named UserSub above. The result is an empty
        /// string unless the action sits in a grid and its effective row selection is not None.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            var sbHelp = new System.Text.StringBuilder();

            // Two placements count: directly under a grid's ActionsNode, or inside a ComboNode
            // within that ActionsNode. Any other parent chain yields empty text.
            bool inGridActions = this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
            bool inGridCombo = this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode;

            if ((inGridActions || inGridCombo) && EffectiveRowSelection() != RowSelectionEnum.None)
            {
                // The grid is the grandparent for a direct action and the great-grandparent for a
                // combo entry, matching the two checks above.
                BaseGridNode gridParent = inGridActions ? this.Parent.Parent as BaseGridNode : this.Parent.Parent.Parent as BaseGridNode;

                // For single selection, the output is key variables, then a marker line, then the
                // clearing code, in that order.
                if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    gridParent.AppendMainMethodSelectedKeyVars(sbHelp);
                    sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                    gridParent.AppendMainClearSelectedItemsUserCode(sbHelp);
                }
                else if (gridParent.UsingNewMultirowSDPCode())
                {
                    gridParent.GenerateNewUserSubHelperCode(sbHelp);
                    sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                    // Lists the grid's visible item variables three per line as commented hints.
                    PutSelectedHelpItemsInLine(sbHelp, gridParent, 3);
                    gridParent.AppendNewUserSubHelperCodeEnd(sbHelp);
                }
                else
                {
                    GenerateDeprecatedUserSubHelperCode(sbHelp, gridParent);
                }
            }

            return sbHelp.ToString();
        }
        /// <summary>
        /// Example with a limit of 3 and visible items A, B, C, D: the output is "////\t\t&amp;A,
        /// &amp;B, &amp;C", a newline, "////\t\t&amp;D" and a final newline. Hidden items are
        /// skipped and do not advance the counter.
        /// </summary>
        void PutSelectedHelpItemsInLine(System.Text.StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            //Generate in lines
            int maxOnAct = 0;
            foreach (IGridItem gridItem in baseGridNode.GridItems)
            {
                if (!gridItem.Visible)
                    continue;
                if (maxOnAct == 0)
                    sbHelp.Append("////\t\t&" + gridItem.Name);
                else
                    sbHelp.Append(", &" + gridItem.Name);
                maxOnAct++;
                if (maxOnAct == maxVariablesPerLine)
                {
                    maxOnAct = 0;
                    sbHelp.AppendLine();
                }
            }
            // Closes a partially filled last line; a full line already ended with a newline when
            // the counter reset.
            if (maxOnAct != 0)
                sbHelp.AppendLine();
        }

        /// <summary>
        /// Writes an iterator loop whose lines start with "//" and are separated by "\r\n", with no
        /// trailing newline, unlike the AppendLine-based generators.
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(System.Text.StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.GetSDPRequestName("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetSDPRequestName("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetSDPRequestName("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            // Enter-type events get no generated body.
            if (EventType == EventTypeEnum.Enter)
            {
                return null;
            }
            // Combo entries, image or text actions in layout content, and actions in a pseudo
            // actions node also return null, so only remaining cases produce content.
            if (this.Parent is ComboNode)
            {
                return null;
            }
            else if (this.Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
            {
                return null;
            }
            else if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).IsPseudoActionsNode())
            {
                    return null;
            }
            else
            {
                return GenerateMainMethodContentForAction();
            }

        }

        /// <summary>
        /// For "AllSelectedRows", IsSelected is cleared on every item in AllSelectedItems. Any
        /// other scope value clears only items whose keys match a line in the grid.
        /// </summary>
        public static void AppendMainClearSelectedItems(System.Text.StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine($"For &{baseGridNode.GetVariableName("SelectedItem")} in &{baseGridNode.GetVariableName("AllSelectedItems")}");
                sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItem")}.IsSelected = False");
                sb.AppendLine("EndFor");
                return;
            }
            sb.AppendLine($"For &{baseGridNode.GetVariableName("SelectedItem")} in &{baseGridNode.GetVariableName("AllSelectedItems")}");
            sb.AppendLine($"For Each Line in {baseGridNode.GetControlName("Grid")}");
            // The key-match condition written here pairs with the Exit and EndIf lines below. Exit
            // leaves the line loop after the first match.
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
            sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItem")}.IsSelected = False");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }

        /// <summary>
        /// For "AllSelectedRows", SelectedItems is assigned AllSelectedItems directly. Otherwise it
        /// is reset and filled only with items matching a grid line, each added at most once
        /// because the line loop exits on a match.
        /// </summary>
        public static void AppendMainMethodMultipleSelectionScopeCode(System.Text.StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItems")} = &{baseGridNode.GetVariableName("AllSelectedItems")}");
                return;
            }

            sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItems")} = new()");

            sb.AppendLine($"For &{baseGridNode.GetVariableName("SelectedItem")} in &{baseGridNode.GetVariableName("AllSelectedItems")}");
            sb.AppendLine($"For Each Line in {baseGridNode.GetControlName("Grid")}");
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
            sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItems")}.Add(&{baseGridNode.GetVariableName("SelectedItem")})");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }
    }
}

/*
 * Produces the generated-code snippets for a standalone action node's methods, each returned as a
 * string, or null when the node should not emit that method. Each public generator is bound to a
 * method name by its implementer attribute, and decides from the node's parent chain, event type,
 * confirmation mode and row-selection mode whether to emit anything. The click-event and
 * main-event generators share GenerateMainMethodContentForAction and split the cases so that at
 * most one of them returns it. Grid-related helpers walk up to the owning BaseGridNode to resolve
 * its control, variable and method names. The static AppendMainClearSelectedItems writes a
 * selection-clearing loop into a caller's builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.UI.PropertiesProviders;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.TypeSystems;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]


    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Activity")]

    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]

    [ControlDef("ActionControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]

    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // The click handler carries the action body only for image or text actions placed
            // directly in a layout content node. Enter actions, actions inside a combo and actions
            // in a group that remembers the last clicked action get null, because those checks
            // return before the layout test.
            if (this.EventType == EventTypeEnum.Enter
                || (this.Parent is ComboNode)
                || (this.Parent is ActionsNode && ((ActionsNode)this.Parent).IsActionGroupWithRememberLastClickedActionProperty))
                return null;
            else if (this.Parent is LayoutContentNode && (this.GetActionType() == ActionTypeEnum.Image || this.GetActionType() == ActionTypeEnum.Text))
                return GenerateMainMethodContentForAction();

            return null;
        }

        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            StringBuilder sbHelp = new StringBuilder();
            BaseGridNode baseGridNode;

            // Without the flag no subroutine is emitted. With it, a BaseGridNode ancestor is
            // required, because its grid type and names are read below without a null check.
            if (!NeedSetRowPositionSubrutine)
                return null;

            baseGridNode = this.GetParent<BaseGridNode>();

            // The row-match condition depends on the grid type: key attributes for base-table
            // grids, SDT variables for SDT grids, and plain grid variables otherwise. The loop
            // text around it is the same in all three branches.
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                // Only non-computed attributes that have keys take part. Their value expressions
                // are joined with " and ", so two expressions X and Y give the line "If X and Y".
                IEnumerable<string> gridAttributes = baseGridNode.GridAttributes.Where(v => !v.Computed && v.HasKeys).Select(i => i.ValueExpression);

                sbHelp = new StringBuilder();
                sbHelp.AppendLine("For Each line in " + this.GetParent<BaseGridNode>().GetControlName("Grid"));
                sbHelp.AppendLine("If " + string.Join(" and ", gridAttributes.ToArray()));
                DoUserEvent(sbHelp);
                // Every branch exits the loop after the first match, so the user event runs at
                // most once.
                sbHelp.AppendLine("Exit");
                sbHelp.AppendLine("EndIf");
                sbHelp.AppendLine("EndFor");
                return sbHelp.ToString();
            }

            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // Cast requires each non-computed entry to be an SDTVariableNode. Any other type
                // throws InvalidCastException when ToArray enumerates the query.
                IEnumerable<string> sdtVariables = baseGridNode.GridSDTVariables.Where(v => !v.Computed).Cast<SDTVariableNode>().Select(i => i.ValueExpression);

                sbHelp = new StringBuilder();
                sbHelp.AppendLine("For Each line in " + this.GetParent<BaseGridNode>().GetControlName("Grid"));
                sbHelp.AppendLine("If " + string.Join(" and ", sdtVariables.ToArray()));
                DoUserEvent(sbHelp);
                sbHelp.AppendLine("Exit");
                sbHelp.AppendLine("EndIf");
                sbHelp.AppendLine("EndFor");
                return sbHelp.ToString();
            }

            // This is the fallback for any other grid type: every non-computed grid variable joins
            // the condition, with no key filter.
            IEnumerable<string> gridVariables = baseGridNode.GridVariables.Where(v => !v.Computed).Select(i => i.ValueExpression);

            sbHelp = new StringBuilder();
            sbHelp.AppendLine("For Each line in " + this.GetParent<BaseGridNode>().GetControlName("Grid"));
            sbHelp.AppendLine("If " + string.Join(" and ", gridVariables.ToArray()));
            DoUserEvent(sbHelp);
            sbHelp.AppendLine("Exit");
            sbHelp.AppendLine("EndIf");
            sbHelp.AppendLine("EndFor");
            return sbHelp.ToString();
        }

        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoSubroutineCode()
        {
            // The subroutine is emitted only for conditional confirmation when
            // GenerateConfirmNoSubroutine is set. Its body is a single comment line for the user
            // to replace.
            if (this.Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
            {
                StringBuilder sbHelp = new StringBuilder();

                sbHelp.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");

                return sbHelp.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                // The root is expected to be a WebFormNode, since its variable names are read
                // without a null check.
                WebFormNode wfn = this.GetRootNode() as WebFormNode;
                // The result has three lines: two commented hints and one live assignment. With
                // variable names Req and Msg the text is //&Req = True, then //&Msg = ".........",
                // then &Req = True.
                return string.Concat(string.Format("//&{0} = True\r\n//&{1} = \".........\"", wfn.GetVariableName("ConfirmationRequired"), wfn.GetVariableName("ConfirmMessage")),
                    string.Format("\r\n&{0} = True", wfn.GetVariableName("ConfirmationRequired")));
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = new StringBuilder();
            BaseGridNode baseGridNode;

            // The grid is found only when the action sits in an ActionsNode directly under a grid,
            // or in a combo inside such an ActionsNode. Any other placement, like a row selection
            // of None, yields an empty string rather than null.
            if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                baseGridNode = this.Parent.Parent as BaseGridNode;
            else if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode)
                baseGridNode = this.Parent.Parent.Parent as BaseGridNode;
            else
                return sbHelp.ToString();

            if (EffectiveRowSelection() == RowSelectionEnum.None)
                return sbHelp.ToString();

            // Single selection wraps one comment line in the grid's single-selection frame.
            // Multiple selection uses the selected-items frame with a variable list when the grid
            // uses that collection, and falls back to the older iterator template otherwise.
            if (EffectiveRowSelection() == RowSelectionEnum.Single)
            {
                baseGridNode.AppendSingleSelectionHelpStart(sbHelp);
                sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                baseGridNode.AppendSingleSelectionHelpEnd(sbHelp);
            }
            else if (baseGridNode.UsesSelectedItemsCollection)
            {
                baseGridNode.AppendMultipleSelectionHelpStart(sbHelp);
                sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                baseGridNode.AppendMultipleSelectionHelpEnd(sbHelp);
            }
            else
            {
                GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
            }

            return sbHelp.ToString();
        }

        /// <summary>
        /// Lists grid items whose IsCombo() is true as comma-separated &amp; variables, with at
        /// most maxVariablesPerLine per line. With a limit of 3 and items a to e, it writes
        /// "////\t\t&amp;a, &amp;b, &amp;c" and "////\t\t&amp;d, &amp;e", each ending in a line
        /// break.
        /// </summary>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int variablesWrote = 0;

            foreach (IGridItem gridItem in baseGridNode.GridItems)
            {
                if (!gridItem.IsCombo())
                    continue;

                variablesWrote++;
                if (variablesWrote == 1)
                    sbHelp.Append("////\t\t&" + gridItem.Name);
                else
                    sbHelp.Append(", &" + gridItem.Name);

                // Resetting the counter makes the next item start a fresh prefixed line.
                if (variablesWrote == maxVariablesPerLine)
                {
                    variablesWrote = 0;
                    sbHelp.AppendLine();
                }
            }

            // This ends a partly filled last line. A full line was already ended inside the loop,
            // so no blank line is added.
            if (variablesWrote != 0)
                sbHelp.AppendLine();
        }

        /// <summary>
        /// Writes a commented-out iterator loop built from the grid's multirow method and variable
        /// names. Each later segment begins with \r\n and the last line has no trailing break, so
        /// text appended afterwards continues on the EndDo line unless the caller adds a break.
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            // The repeated GetNextMultirowItem call inside the loop advances the iterator before
            // the MultiRowHasNext test runs again.
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            // These exclusions mirror GenerateClickEventCode, with the layout image or text case
            // added. Those actions get their body from the click event, so the two generators
            // never both emit it.
            if (this.EventType == EventTypeEnum.Enter
                || (this.Parent is ComboNode)
                || (this.Parent is LayoutContentNode && (this.GetActionType() == ActionTypeEnum.Image || this.GetActionType() == ActionTypeEnum.Text))
                || (this.Parent is ActionsNode && ((ActionsNode)this.Parent).IsActionGroupWithRememberLastClickedActionProperty))
                return null;

            return GenerateMainMethodContentForAction();
        }

        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // With scope AllSelectedRows, every item in the AllSelectedItems collection is cleared
            // directly, without matching any grid lines.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
                return;
            }

            // For any other scope, each selected item is matched against the grid lines by its
            // keys. Exit leaves only the inner grid loop, so an item is cleared on its first
            // matching line and the outer loop moves on to the next item.
            sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
            sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableName("SelectedItem"));
            sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }

    }
}

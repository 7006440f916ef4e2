/*
 * Builds source-text snippets for one standalone action node in a generated web panel: its main
 * event, its click event, a row-positioning subroutine, confirmation helpers and commented help
 * for the user subroutine. Each public generator is tagged with a method name that matches a
 * MethodDef on the class, and returns null when that method needs no code for the action's parent,
 * event type or action type. Placement decides the output: the parent, grid ancestor and web form
 * are looked up to resolve control, variable and method names. The click event and the main event
 * split the work so that an action's body is emitted from at most one of them.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Extensions;
using Artech.Common.Helpers.ExtensionMethods;
using Artech.Genexus.Actions.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The internal names are patterns in which {InternalName} stands for the node's own internal
    /// name, so each action instance gets its own variable, label control, event and subroutines.
    /// </summary>
    [VariableDef("Activity")]
    [VariableDef(name: "Action", visibility: VariableVisibilityType_Enum.Internal, internalName: "{InternalName}_Action", addInternalName: true)]
    [ControlDef(name: "ActionControl", type: ControlType_Enum.Label, visibility: ControlVisibilityType_Enum.Internal, internalName: "{InternalName}", addInternalName: true)]
    [MethodDef(name: "Event", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Internal, internalName: "'E_{InternalName}'", addInternalName: true)]
    [MethodDef(name: "ClickEvent", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Internal, internalName: "&{InternalName}_Action.Click", addInternalName: true)]
    [MethodDef(name: "SetRowPosition", type: MethodType_Enum.Sub, visibility: MethodVisibilityType_Enum.Internal, internalName: "'E_SetRowPosition({InternalName})'", addInternalName: true)]
    [MethodDef(name: "UserSub", type: MethodType_Enum.Sub, visibility: MethodVisibilityType_Enum.User, internalName: "'U_{InternalName}'", addInternalName: false)]
    [MethodDef(name: "ConfirmNo", type: MethodType_Enum.Sub, visibility: MethodVisibilityType_Enum.User, internalName: "'U_ConfirmNo({InternalName})'", addInternalName: false)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            var parent = GetParent();
            // Actions inside an actions container or group, and Enter-type actions, get no click
            // handler.
            if (parent is ActionsNode || parent is ActionGroupNode || EventType == EventTypeEnum.Enter)
                return null;

            // Image and text actions placed directly in layout content put their body here;
            // GenerateMainMethodForAction returns null for exactly this case, so the body is not
            // emitted twice.
            if (parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
                return GenerateMainMethodContentForAction();

            return null;
        }

        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            var sbReturn = new StringBuilder();

            if (!NeedSetRowPositionSubrutine)
                return null;

            // The action must have a grid ancestor here, because the generated loop walks that
            // grid's lines.
            var baseGridNode = GetParent<BaseGridNode>();
            sbReturn.AppendLine("For Each line in " + baseGridNode.GetControlName("Grid"));
            if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
            {
                // Each grid variable updated in the grid adds a clause comparing the
                // SetRowPosition column's Y with the variable's Y, for example "&PosCol.Y =
                // &Price.Y". The clauses are joined with " and ". First throws when the grid has
                // no SetRowPosition column.
                var gridVariables = baseGridNode.GridVariables.Where(n => n.UpdateInGrid).Select(
                    n => string.Format("&{0}.Y = &{1}.Y", baseGridNode.GridAttributes.First(m => m.ColumnType == GridColumnTypeEnum.SetRowPosition).GridName, n.Name));
                sbReturn.AppendLine("If " + string.Join(" and ", gridVariables.ToArray()));
            }
            else
            {
                // SDT grids compare against the SDT name, which has no leading ampersand. Cast
                // throws if any selected item is not an SDTVariableNode.
                var gridSDTVariables = baseGridNode.GridSDTVariables.Where(n => n.UpdateInGrid).Cast<SDTVariableNode>().Select(
                        n => string.Format("&{0}.Y = {1}.Y", baseGridNode.GridAttributes.First(m => m.ColumnType == GridColumnTypeEnum.SetRowPosition).GridName, n.SDTName));
                sbReturn.AppendLine("If " + string.Join(" and ", gridSDTVariables.ToArray()));
            }

            // Whatever DoUserEvent writes sits between the If and the EndIf, so it runs only on
            // the grid line that passes the comparison.
            DoUserEvent(sbReturn);
            sbReturn.AppendLine("EndIf");
            sbReturn.AppendLine("EndFor");
            return sbReturn.ToString();
        }

        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoSubroutineCode()
        {
            // For a conditional confirmation, the subroutine body is only a placeholder comment
            // for the user to replace.
            if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
            {
                var s = new StringBuilder();
                s.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
                return s.ToString();
            }

            return null;
        }

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                var webForm = GetWebFormRecursive() as WebFormNode;
                // Emits two commented sample assignments for the web form's confirmation
                // variables, followed by one live line that sets the ConfirmationRequired variable
                // to True.
                return string.Format("//&{0} = True\r\n//&{1} = \".........\"", webForm.GetVariableName("ConfirmationRequired"), webForm.GetVariableName("ConfirmMessage")) +
                       string.Format("\r\n&{0} = True", webForm.GetVariableName("ConfirmationRequired"));
            }
            
            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            var sbHelp = new StringBuilder();
            // The grid is searched upward: the direct parent, then the grandparent when the parent
            // is an actions container or group, then the great-grandparent when the grandparent is
            // an actions container.
            var baseGridNode = this.GetParent() as BaseGridNode;
            if ((baseGridNode == null) && (this.GetParent() is ActionsNode))
                baseGridNode = this.GetParent().GetParent() as BaseGridNode;

            if ((baseGridNode == null) && (this.GetParent() is ActionGroupNode))
                baseGridNode = this.GetParent().GetParent() as BaseGridNode;

            if ((baseGridNode == null) && (this.GetParent().GetParent() is ActionsNode))
                baseGridNode = this.GetParent().GetParent().GetParent() as BaseGridNode;

            if (baseGridNode != null)
            {
                sbHelp.AppendLine("////	 Specific User Code - You can use the following variables");
                // Lists the grid's visible items, three per help line.
                PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                sbHelp.AppendLine("//		Specific User Code - You can use all grid variables and attributes");
                return sbHelp.ToString();
            }

            // baseGridNode is always null at this point, so the deprecated helper returns at once
            // and the result is an empty string, not null.
            GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
            return sbHelp.ToString();
        }

        /// <summary>
        /// Puts the help items in line.
        /// </summary>
        /// <param name="sbHelp">The sb help.</param>
        /// <param name="baseGridNode">The base grid node.</param>
        /// <param name="maxVariablesPerLine">The max variables per line.</param>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            // Counts items written to the current help line and is reset to zero each time a line
            // is completed.
            int actualVariablesInLine = 0;

            foreach (var gridItem in baseGridNode.GridItems)
            {
                // Items not displayed in the grid are left out of the help text.
                if (!gridItem.DisplayInGrid)
                    continue;

                actualVariablesInLine++;
                // The first item on a line carries the comment prefix and tabs; later items are
                // only prefixed with a comma. With five visible items A to E and a limit of 3, the
                // output is "////\t\t&A, &B, &C" and then "////\t\t&D, &E".
                if (actualVariablesInLine == 1)
                    sbHelp.Append("////\t\t&" + gridItem.InternalName);
                else
                    sbHelp.Append(", &" + gridItem.InternalName);

                if (actualVariablesInLine == maxVariablesPerLine)
                {
                    actualVariablesInLine = 0;
                    sbHelp.AppendLine();
                }
            }
            
            // Ends a last line that is only partly filled; a line completed at exactly the limit
            // has already been ended.
            if (actualVariablesInLine != 0)
                sbHelp.AppendLine();
        }

        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            if (baseGridNode == null)
                return;
            
            // Writes a commented example of walking the selected rows with the grid's multirow
            // iterator methods and its has-next variable.
            sbHelp.AppendLine("// Do " + baseGridNode.GetMethodName("ResetMultirowIterator"));
            sbHelp.AppendLine("// Do " + baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.AppendLine("// Do While &" + baseGridNode.GetVariableName("MultiRowHasNext") + " = True");
            sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.AppendLine("// EndDo");
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            if (EventType == EventTypeEnum.Enter)
                return null;

            // Actions in a group that navigate to a web component get no main event.
            if (GetParent() is ActionGroupNode && IsWebComponentNavigation())
                return null;

            if (GetParent() is LayoutContentNode &&
                (ActionType == ActionTypeEnum.Image ||
                 ActionType == ActionTypeEnum.Text))
                return null;

            // No main method is generated if no action is defined
            var parent = GetParent() as ActionsNode;
            // An actions container with no actions produces no event.
            if (parent != null && parent.IsEmptyActions())
                return null;

            return GenerateMainMethodContentForAction();
        }

        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // The match is case-sensitive, and any other value goes to the per-line branch. A null
            // scope throws, because Equals is called on it.
            if (rowSelectionScope.Equals("AllSelectedRows"))
            {
                // For every selected item, clears its IsSelected flag directly.
                sb.AppendLine("For " + "&" + baseGridNode.GetVariableName("SelectedItem") + " in " + "&" + baseGridNode.GetVariableName("AllSelectedItems"));
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                sb.AppendLine("For " + "&" + baseGridNode.GetVariableName("SelectedItem") + " in " + "&" + baseGridNode.GetVariableName("AllSelectedItems"));
                // For each selected item, scans the grid lines. The key-match helper opens the If
                // that the EndIf below closes, and Exit leaves the line scan after the first
                // matching line.
                sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }
    }
}

/*
 * Produces text blocks of generated procedural source for one action node in the panel designer
 * tree, and each attributed Generate method returns null when its slot should get no code. The
 * results depend on where the node sits: its absolute parent may be a combo, an actions menu,
 * layout content, or an actions node under a grid. GenerateClickEventCode and
 * GenerateMainMethodForAction share GenerateMainMethodContentForAction, but at most one of them
 * returns it for a given node. Grid-related output reads key items, variable names and method
 * names from the enclosing BaseGridNode.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.AttributeHelpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each name pattern here contains {InternalName}, so every action instance gets its own
    /// variable, control, event and subroutine names.
    /// </summary>
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.PublicInterface, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.PublicInterface, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.None, MethodVisibilityType_Enum.PublicInterface, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("Event", MethodType_Enum.None, MethodVisibilityType_Enum.PublicInterface, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicInterface, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    public abstract class BaseStandaloneAction: NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Enter-type actions never get a click body, and GenerateMainMethodForAction skips
            // them for the same reason.
            if (EventType == EventTypeEnum.Enter)
                return null; // Save()

            if (GetAbsoluteParent() is ComboNode)
                return null;

            if (GetAbsoluteParent() is ActionsNode && (GetAbsoluteParent() as ActionsNode).IsMenu)
                return null;

            // Image and text actions in layout content get their body here, because
            // GenerateMainMethodForAction returns null for exactly that case.
            if (GetAbsoluteParent() is LayoutContentNode)
            {
                if (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text)
                    return GenerateMainMethodContentForAction();
            } 

            return null;
        }

        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            // The emitted code loops over the grid lines, tests the key condition on each line and
            // runs the user event where it holds; only the base-table branch emits Exit after the
            // first match.
            if (NeedSetRowPositionSubrutine)
            {
                StringBuilder sb = new StringBuilder();
                // This assumes the action has a BaseGridNode ancestor whenever
                // NeedSetRowPositionSubrutine is true.
                BaseGridNode baseGridNode = GetParent<BaseGridNode>();
                if (baseGridNode.Type == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetRef("Grid"));
                    // Key grid attributes are joined into one condition; for example, keys X and Y
                    // with refs RX and RY give "If &RX = &X and &RY = &Y".
                    sb.AppendLine("If " + string.Join(" and ", baseGridNode.GridAttributes.Where(p => p.KeyContent).Select(p => "&" + p.RefAttribute + " = &" + p.AttributeRef).ToArray()));
                    DoUserEvent(sb);
                    sb.AppendLine("Exit");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }
                else if (baseGridNode.Type == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetRef("Grid"));
                    // Each key SDT variable becomes "<SelectedItem>.Eof = False", and Cast throws
                    // InvalidCastException if a key variable is not an SDTVariableNode.
                    sb.AppendLine("If " + string.Join(" and ", baseGridNode.GridSDTVariables.Where(v => v.KeyContent).Cast<SDTVariableNode>().Select(v => v.SelectedItem + ".Eof = False").ToArray()));
                    DoUserEvent(sb);
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }
                else
                {
                    sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetRef("Grid"));
                    // Plain variable grids compare each key's AttributeRef with its BasicName
                    // instead of attribute refs.
                    sb.AppendLine("If " + string.Join(" and ", baseGridNode.GridVariables.Where(p => p.KeyContent).Select(p => "&" + p.AttributeRef + " = &" + p.BasicName).ToArray()));
                    DoUserEvent(sb);
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }
                return sb.ToString();
			}
            
            return null;
        }

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoSubroutineCode()
        {
            // A subroutine is produced only for conditional confirmation with the flag set, and
            // its body is a single explanatory comment line.
            if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
                return sb.ToString();
            }

            return null;
        }

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // The enclosing WebPanelNode is cast with as, so a panel that is not a WebFormNode
                // makes f null and the next line throws.
                WebFormNode f = this.FindParent<WebPanelNode>() as WebFormNode;
                // The output has two commented template lines, for the flag and the message,
                // followed by one active line that sets ConfirmationRequired to True.
                return string.Format("//&{0} = True\r\n//&{1} = \".........\"", f.GetVariableName("ConfirmationRequired"), f.GetVariableName("ConfirmMessage")) +
                    string.Format("\r\n&{0} = True", f.GetVariableName("ConfirmationRequired"));
            }

            return null;
        }

		[BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = new StringBuilder();
            BaseGridNode baseGridNode = null;

            // The action counts as in a grid either when its actions node sits directly under a
            // grid, or when its combo sits under such an actions node.
            bool inGrid = (GetAbsoluteParent() is ActionsNode && GetAbsoluteParent().GetParent() is BaseGridNode) ||
                (GetAbsoluteParent() is ComboNode && GetAbsoluteParent().GetParent() is ActionsNode && GetAbsoluteParent().GetParent().GetParent() is BaseGridNode);

            // Unlike the other generators, this one returns an empty string rather than null when
            // there is nothing to help with.
            if (!inGrid || EffectiveRowSelection() == RowSelectionEnum.None)
                return sbHelp.ToString();

            // The grid is found by the same path that made inGrid true, one level up from an
            // actions node or two up from a combo.
            if (GetAbsoluteParent() is ActionsNode)
                baseGridNode = GetAbsoluteParent().GetParent() as BaseGridNode;
            else
                baseGridNode = GetAbsoluteParent().GetParent().GetParent() as BaseGridNode;

            // Single selection wraps one help line in the grid's own start and end text, while
            // multiple selection lists the visible grid items three per line.
            if (EffectiveRowSelection() == RowSelectionEnum.Single)
            {
                baseGridNode.AppendSingleSelectionStart(sbHelp);
                sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                baseGridNode.AppendSingleSelectionEnd(sbHelp);
            }
            else if (baseGridNode.UsesSelectedItemsCollection)
            {
                baseGridNode.AppendMultipleSelectionStart(sbHelp);
                sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                baseGridNode.AppendMultipleSelectionEnd(sbHelp);
            }
            else
            {
                // Grids that do not use the selected-items collection get the iterator-based help
                // text instead.
                GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
            }

            return sbHelp.ToString();
        }

        /// <summary>
        /// With five visible items a to e and a maximum of 3, this writes "////\t\t&amp;a, &amp;b,
        /// &amp;c" and then "////\t\t&amp;d, &amp;e", each ending in a line break. Hidden items are
        /// skipped and do not count toward n.
        /// </summary>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int n = 0;
            foreach (IGridItem item in baseGridNode.GridItems)
            {
                if (item.Visible)
                {
                    n++;
                    if (n == 1) 
                        sbHelp.Append("////\t\t&" + item.BasicName);
                    else
                        sbHelp.Append(", &" + item.BasicName);
                    if (n == maxVariablesPerLine)
                    {
                        sbHelp.AppendLine(); 
                        n = 0;
                    }
                }
            }

            // This ends a partial last line; when the count divides evenly, the loop has already
            // written the break.
            if (n != 0)
                sbHelp.AppendLine();
        }

        /// <summary>
        /// Each line after the first starts with "\r\n", so the text ends without a trailing line
        /// break, and every line is commented out.
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            if (EventType == EventTypeEnum.Enter)
                return null; // Save()
            if (this.GetAbsoluteParent() is ComboNode)
                return null; // Only subrutine will be generated
            if (this.GetAbsoluteParent() is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
                return null; // Only subrutine will be generated
            if (this.GetAbsoluteParent() is ActionsNode && (this.GetAbsoluteParent() as ActionsNode).IsMenu)
                return null; // Only subrutine will be generated
            return GenerateMainMethodContentForAction();
        }

		/// <summary>
		/// For "AllSelectedRows" every item in the selected collection is cleared directly. For any
		/// other scope, each selected item is matched against the grid lines by its keys, and the
		/// inner loop exits after the first matching line.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
                sb.AppendLine("For Each Line in " + baseGridNode.GetRef("Grid"));
                // The emitted If compares the grid's key values with the current SelectedItem's
                // fields, and the lines below close it with EndIf.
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

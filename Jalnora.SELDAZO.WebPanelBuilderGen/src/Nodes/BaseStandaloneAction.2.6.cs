/*
 * Builds the script text for a standalone action node in the web panel designer: the
 * row-positioning subroutine, the confirmation helpers, commented user-sub help, the main event
 * method and the code that handles grid row selection. Most Generate methods are bound by a
 * BaseDesignerNodeMethodImplementer name to a MethodDef slot declared on the class, and return
 * null when that slot needs no code for the current settings. Grid-related output reads the owning
 * BaseGridNode for control names, the variable names held in its properties, and condition
 * expressions. The two static helpers append to a StringBuilder supplied by the caller instead of
 * returning text.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DesignPatterns;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Extensions.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.SubTag, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.SubTag, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("ClickEvent", MethodType_Enum.Main, MethodVisibilityType_Enum.SubTag, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Scope, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.SubTag, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.Main, MethodVisibilityType_Enum.SubTag, @"'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Scope, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GenerateSetRowPositionCode()
        {
            // When the flag is off the method returns null, so the SetRowPosition subroutine gets
            // no body.
            if (NeedSetRowPositionSubrutine)
            {
                // A grid ancestor must exist here, because the GridType read below dereferences
                // the result without a null check.
                BaseGridNode multirowParentGrid = this.GetParent<BaseGridNode>();

                if (multirowParentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    // For base-table grids the row conditions are the values of the grid
                    // attributes whose Item is a TerminateNode.
                    IEnumerable<string> allConditions = multirowParentGrid.GridAttributes.Where(x => x.Item is TerminateNode).Select(y => y.Value);

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLineStr("For Each line in " + this.GetParent<BaseGridNode>().GetControlName("Grid"));
                    // Conditions are joined with " and ": for example, the values "&Id = Id" and
                    // "&Line = Line" give "If &Id = Id and &Line = Line".
                    sb.AppendLineStr("If " + string.Join(" and ", allConditions.ToArray()));
                    DoUserEvent(sb);
                    // Only this branch emits Exit, which stops the loop at the first matching
                    // line. The SDT and variable branches keep iterating and run the user event
                    // for every line that matches.
                    sb.AppendLineStr("Exit");
                    sb.AppendLineStr("EndIf");
                    sb.AppendLineStr("EndFor");
                    return sb.ToString();
                }
                else if (multirowParentGrid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    // Cast throws InvalidCastException if any element that passes the EndNode
                    // filter is not an SDTVariableNode.
                    IEnumerable<string> allConditionsForSDT = multirowParentGrid.GridSDTVariables.Where(x => x.Item is EndNode).Cast<SDTVariableNode>().Select(y => y.Value);

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLineStr("For Each line in " + this.GetParent<BaseGridNode>().GetControlName("Grid"));
                    sb.AppendLineStr("If " + string.Join(" and ", allConditionsForSDT.ToArray()));
                    DoUserEvent(sb);
                    sb.AppendLineStr("EndIf");
                    sb.AppendLineStr("EndFor");
                    return sb.ToString();
                }
                else
                {
                    // This is the fallback for every other GridType, and it takes its conditions
                    // from the plain grid variables whose Item is an EndNode.
                    IEnumerable<string> allConditions = multirowParentGrid.GridVariables.Where(x => x.Item is EndNode).Select(y => y.Value);

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLineStr("For Each line in " + this.GetParent<BaseGridNode>().GetControlName("Grid"));
                    sb.AppendLineStr("If " + string.Join(" and ", allConditions.ToArray()));
                    DoUserEvent(sb);
                    sb.AppendLineStr("EndIf");
                    sb.AppendLineStr("EndFor");
                    return sb.ToString();
                }
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GenerateConfirmNoSubroutineCode()
        {
            // Both conditions are required: the confirmation must be Conditional and the node must
            // ask for a ConfirmNo subroutine. Otherwise null leaves the slot empty.
            if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
            {
                StringBuilder sbHelp = new StringBuilder();
                sbHelp.AppendLineStr("// This subrutine is executed when the user cancels the confirmation dialog");
                return sbHelp.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // The root must be a WebFormNode. If it is not, the as-cast gives null and the
                // property reads below throw.
                WebFormNode webFormNode = this.RootParent as WebFormNode;

                // The variable names come from the form's properties. If ConfirmationRequired
                // holds "ConfReq" and ConfirmMessage holds "ConfMsg", the output is two commented
                // sample lines, "//&ConfReq = True" and "//&ConfMsg = \".........\"", followed by
                // the live line "&ConfReq = True".
                return
                         "//&{0} = True\r\n//&{1} = \".........\"".FormatWith(webFormNode.GetPropertyValueStr("ConfirmationRequired"), webFormNode.GetPropertyValueStr("ConfirmMessage"))
                         +
                         "\r\n&{0} = True".FormatWith(webFormNode.GetPropertyValueStr("ConfirmationRequired"));
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = null;
            BaseGridNode ownerGrid;
            bool isGridAction;

            sbHelp = new StringBuilder();

            // An action counts as a grid action when its parent is an ActionsNode directly under a
            // grid, or an ActionGroupNode inside such an ActionsNode. Any other parent means no
            // grid help.
            if (MemberParent is ActionsNode)
            {
                // Grid level action
                isGridAction = MemberParent.MemberParent is BaseGridNode;
            }
            else if (MemberParent is ActionGroupNode)
            {
                // Action inside an action group, get grid two levels up
                isGridAction = MemberParent.MemberParent is ActionsNode && MemberParent.MemberParent.MemberParent is BaseGridNode;
            }
            else
            {
                isGridAction = false;
            }

            // If the action is not a grid action, or its effective row selection is None, the
            // builder stays empty and an empty string is returned, not null.
            if (isGridAction && this.EffectiveRowSelection() != RowSelectionEnum.None)
            {
                // The grid is looked up along the same parent path that the isGridAction test
                // above has already confirmed.
                if (MemberParent is ActionsNode)
                    ownerGrid = MemberParent.MemberParent as BaseGridNode;
                else
                    ownerGrid = MemberParent.MemberParent.MemberParent as BaseGridNode;

                // Single selection takes precedence over the grid's multi-row capability.
                if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    ownerGrid.AppendSingleRowHelpStart(sbHelp);
                    sbHelp.AppendLineStr("//\t\tSpecific User Code - You can use all grid variables and attributes");
                    ownerGrid.AppendSingleRowHelpEnd(sbHelp);
                }
                else if (ownerGrid.IsMultipleRowGrid())
                {
                    ownerGrid.AppendMultiRowHelpStart(sbHelp);
                    sbHelp.AppendLineStr("////\t Specific User Code - You can use the following variables");
                    // A limit of 3 items per line puts six selected items on two help lines.
                    const int maxItemsPerHelpLine = 3;
                    PutSelectedHelpItemsInLine(sbHelp, ownerGrid, maxItemsPerHelpLine);
                    ownerGrid.AppendMultiRowHelpEnd(sbHelp);
                }
                else
                {
                    // Grids that are neither single-selection nor multi-row fall back to the
                    // commented iterator pattern.
                    GenerateDeprecatedUserSubHelperCode(sbHelp, ownerGrid);
                }
            }

            return sbHelp.ToString();
        }

        /// <summary>
        /// Put all currently selected GridItems in a commented help line.
        /// This is used by the multirow help generator.
        /// Instead of generating many small lines with 1-2 variables per line,
        /// we generate a small set of lines with many variables.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            // Generate selected variables help for the user
            int selectedItemCount = 0;
            // Only items that are selected in the grid are listed; unselected ones do not advance
            // the counter.
            foreach (var gridItem in baseGridNode.GridItems)
            {
                if (gridItem.IsSelectedInGrid())
                {
                    selectedItemCount++;
                    // A counter of 1 means a new help line is starting, so the comment prefix is
                    // written instead of a separator.
                    if (selectedItemCount == 1)
                        sbHelp.Append("////\t\t&" + gridItem.ItemName);
                    else
                        sbHelp.Append(", &" + gridItem.ItemName);

                    // Worked example with a limit of 3 and items A to E: the first line is
                    // "////\t\t&A, &B, &C". The counter then resets, so D restarts with the
                    // prefix, and the final newline closes "////\t\t&D, &E". A limit of zero or
                    // less never matches the counter, so every item lands on one line.
                    if (selectedItemCount == maxVariablesPerLine)
                    {
                        selectedItemCount = 0;
                        sbHelp.AppendLine();
                    }
                }
            }

            // Close the last help line
            if (selectedItemCount != 0)
                sbHelp.AppendLine();
        }

        /// <summary>
        /// Appends a commented loop that resets the grid's multirow iterator, fetches the first
        /// item, and keeps fetching while the grid's MultiRowHasNext variable is True, leaving a
        /// placeholder for user code inside.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendLineStr("// Do " + baseGridNode.CallMethod("ResetMultirowIterator"));
            sbHelp.AppendLineStr("// Do " + baseGridNode.CallMethod("GetNextMultirowItem"));
            sbHelp.AppendLineStr("// Do While &" + baseGridNode.GetPropertyValueStr("MultiRowHasNext") + " = True");
            sbHelp.AppendLineStr("//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendLineStr("//\t\tDo " + baseGridNode.CallMethod("GetNextMultirowItem"));
            sbHelp.AppendLineStr("// EndDo");
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GenerateMainMethodForAction()
        {
            // The checks run in order and the first match returns null. Enter events never get a
            // main method.
            if (EventType == EventTypeEnum.Enter)
            {
                return null;
            }
            else if (this.MemberParent is ActionGroupNode &&
                     (this.RootParent as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.NET)
            {
                // No main method needed by actiongroups
                return null;
            }
            else if (this.MemberParent is LayoutContentNode &&
                     (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text))
            {
                // Return null, no main method is required by text and image actions
                return null;
            }
            else if (this.MemberParent is ActionsNode projectActions && projectActions.IsCommonCallOrProcedureExecution())
            {
                return null;
            }

            // This point is reached only when none of the exclusions apply.
            return GenerateMainMethodContentForAction();
        }

        #region multiple 
        /// <summary>
        /// Append the multiple selection code.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // The comparison is exact and case-sensitive. Any other value, including null, takes
            // the per-row branch.
            if (rowSelectionScope == "AllSelectedRows")
            {
                // For all selected rows, the whole selected collection is copied in one
                // assignment.
                sb.AppendLineStr($"&{baseGridNode.GetPropertyValueStr("SelectedItems")} = &{baseGridNode.GetPropertyValueStr("AllSelectedItems")}");
            }
            else
            {
                // Otherwise the collection is rebuilt: each selected item is kept only if its keys
                // match a line present in the grid.
                sb.AppendLineStr($"&{baseGridNode.GetPropertyValueStr("SelectedItems")} = new()");
                sb.AppendLineStr($"For &{baseGridNode.GetPropertyValueStr("SelectedItem")} in &{baseGridNode.GetPropertyValueStr("AllSelectedItems")}");
                sb.AppendLineStr("For Each Line in " + baseGridNode.GetControlName("Grid"));
                // The EndIf emitted below must close an If opened by this helper, so the helper
                // has to write the opening condition for the output to stay balanced.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetPropertyValueStr("SelectedItem"));
                sb.AppendLineStr($"&{baseGridNode.GetPropertyValueStr("SelectedItems")}.Add(&{baseGridNode.GetPropertyValueStr("SelectedItem")})");
                // Exit leaves the line loop after the first key match, so each selected item is
                // added at most once.
                sb.AppendLineStr("Exit");
                sb.AppendLineStr("EndIf");
                sb.AppendLineStr($"EndFor");
                sb.AppendLineStr($"EndFor");
            }
        }

        /// <summary>
        /// Clears all selected rows (SelectedItem.IsSelected = False)
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // Same scope rule as above: only the exact string "AllSelectedRows" clears every
            // selected item unconditionally.
            if (rowSelectionScope == "AllSelectedRows")
            {
                // Unchecks all selected items
                sb.AppendLineStr($"For &{baseGridNode.GetPropertyValueStr("SelectedItem")} in &{baseGridNode.GetPropertyValueStr("AllSelectedItems")}");
                sb.AppendLineStr($"&{baseGridNode.GetPropertyValueStr("SelectedItem")}.IsSelected = False");
                sb.AppendLineStr("EndFor");
            }
            else
            {
                // Unchecks the selected item of the current row
                sb.AppendLineStr($"For &{baseGridNode.GetPropertyValueStr("SelectedItem")} in &{baseGridNode.GetPropertyValueStr("AllSelectedItems")}");
                // In the per-row branch, a selected item is unchecked only if its keys match some
                // line in the grid. Selected items with no matching line keep IsSelected
                // unchanged.
                sb.AppendLineStr("For Each Line in " + baseGridNode.GetControlName("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetPropertyValueStr("SelectedItem"));
                sb.AppendLineStr($"&{baseGridNode.GetPropertyValueStr("SelectedItem")}.IsSelected = False");
                sb.AppendLineStr("Exit");
                sb.AppendLineStr("EndIf");
                sb.AppendLineStr("EndFor");
                sb.AppendLineStr("EndFor");
            }
        }
        #endregion
    }
}

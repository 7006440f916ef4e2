/*
 * Builds source-text fragments for a standalone action: help comments for its user subroutine, its
 * main event method, and loops that clear or collect selected grid rows. The help generator walks
 * up the node tree to find the owning grid, then picks single-selection, focused-row or
 * iterator-loop help by the action's effective row selection. The event generator returns null
 * when no event should be generated here, and otherwise delegates to the content generator. The
 * two static helpers write nested loops over the grid's selected items and take a single-statement
 * shortcut when the scope is "AllSelectedRows".
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Udm.Framework;
using System.Runtime.CompilerServices;
using LanviRa.Utils;
using System.Diagnostics.CodeAnalysis;
using Jalnora.Architecture.Common.Properties.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("ClickEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [ControlDef("ActionControl", ControlType_Enum.FW, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction,
    IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Returns an empty string when no owning grid is found or row selection is NA; the text it
        /// builds consists only of comment lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = new StringBuilder();

            BaseGridNode baseGridNode = null;
            // Directly under an ActionsNode, the grid is two levels up; inside a ComboNode under
            // an ActionsNode, it is three levels up. Any other parent leaves baseGridNode null, so
            // no help is written.
            if (this.Parent is ActionsNode)
            {
                baseGridNode = this.Parent.Parent as BaseGridNode;
            }
            else if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode)
            {
                baseGridNode = this.Parent.Parent.Parent as BaseGridNode;
            }

            if (baseGridNode != null && EffectiveRowSelection() != RowSelectionEnum.NA)
            {
                // Single selection gets the grid's own begin/end help, a focused grid gets a
                // variable list, and any other selection falls back to the iterator-loop help.
                if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    baseGridNode.AppendSingleSelectionHelpBegin(sbHelp);
                    sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                    baseGridNode.AppendSingleSelectionHelpEnd(sbHelp);
                }
                else if (HasFocus(baseGridNode))
                {
                    baseGridNode.AppendFocusedRowHelpBegin(sbHelp);
                    sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                    // Three variables are listed per help line.
                    PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                    baseGridNode.AppendFocusedRowHelpEnd(sbHelp);
                }
                else
                {
                    GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
                }
            }
            return sbHelp.ToString();
        }

        /// <summary>
        /// Lists only implicit attributes, as variable names. With five such items and a maximum of
        /// 3, it writes "////\t\t&amp;A, &amp;B, &amp;C" and a newline, then "////\t\t&amp;D,
        /// &amp;E" and a newline. Resetting the counter to 0 makes the next item start a new
        /// prefixed line. With no implicit items, nothing is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int variablesCount = 0;

            foreach (IGridItem gridItem in baseGridNode.GridItems)
            {
                if (!GridHelper.IsImplicitAttribute(gridItem)) continue;
                variablesCount++;

                if (variablesCount == 1)
                {
                    sbHelp.Append("////\t\t&" + Helper.Attribute2Variable(gridItem.Name));
                }
                else
                {
                    sbHelp.Append(", &" + Helper.Attribute2Variable(gridItem.Name));
                }

                if (variablesCount == maxVariablesPerLine)
                {
                    variablesCount = 0;
                    sbHelp.AppendLine();
                }
            }
            // Ends a partly filled last line. The check is skipped when the last line was full and
            // already ended, which avoids a blank line.
            if (variablesCount != 0)
            {
                sbHelp.AppendLine();
            }
        }


        /// <summary>
        /// Writes a commented-out iterator loop. The first line has no leading line break and the
        /// last line has no trailing one, so the caller receives text without a final newline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }

        #region GenerateMainMethodForAction

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            // Null means no event method is generated: for Enter events, for combo children, for
            // image or text actions placed directly in layout content, or when the parent
            // ActionsNode handles action events itself.
            if (EventType == EventTypeEnum.Enter)
            {
                return null;
            }
            if (this.Parent is ComboNode)
            {
                return null;
            }
            if (this.Parent is LayoutContentNode && (this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text))
            {
                return null;
            }
            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionEvents)
            {
                return null;
            }

            return GenerateMainMethodContentForAction();
        }

        /// <summary>
        /// The scope is compared by exact, case-sensitive string equality. "AllSelectedRows"
        /// unselects every item in one loop. Any other value unselects an item only when a row with
        /// matching keys is found in the grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
                return;
            }

            sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableName("SelectedItem"));
            sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
            // Stops scanning grid lines at the first row that matches the current item.
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            // The first EndFor closes the grid-line loop and the second closes the selected-item
            // loop.
            sb.AppendLine("EndFor");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // "AllSelectedRows" copies the whole collection. Any other scope rebuilds
            // SelectedItems from only those items whose keys match a row in the grid.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = &" + baseGridNode.GetVariableName("AllSelectedItems"));
                return;
            }

            // Starting from a new collection keeps items from an earlier run out of the result.
            sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = new()");
            sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
            sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableName("SelectedItem"));
            // An item is added once per matching row; the Exit that follows prevents duplicates
            // from a second match.
            sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }
        #endregion GenerateMainMethodForAction
    }
}

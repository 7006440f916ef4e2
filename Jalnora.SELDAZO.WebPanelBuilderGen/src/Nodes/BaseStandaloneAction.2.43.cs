/*
 * Builds text fragments of event and subroutine code for an action node placed in layout content,
 * in a grid's actions or inside a combo, and returns null or an empty string when a fragment
 * should not be emitted. The class attributes declare a button control, two variables and several
 * methods, and the methods tagged with BaseDesignerNodeMethodImplementerAttribute supply the
 * bodies for those names. The click event and the 'E_' event split the same main body from
 * GenerateMainMethodContentForAction between them, so each action gets it at most once. The
 * user-sub helper writes commented hints that depend on the grid's row selection, and the static
 * helpers append loops over the grid's selected items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.L5;
using Jalnora.SELDAZO.ObjectDesigner.Deployment;
using Jalnora.SELDAZO.Common.CodeGeneration.Entities;
using Artech.Udm.Framework;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each name template embeds {InternalName}, so two actions with different internal names get
    /// distinct control, variable and method names.
    /// </summary>
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// The checks run in order: Enter events and combo children are excluded first, then
        /// actions whose ActionsNode parent generates action events itself, then anything not
        /// directly under LayoutContentNode.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("ClickEvent")]
        public string GenerateClickEventCode()
        {
            if (EventType == EventTypeEnum.Enter || Parent is ComboNode)
            {
                return null;
            }

            if (Parent is ActionsNode && ((ActionsNode)Parent).GeneratesActionEvents)
            {
                return null;
            }

            if (!(Parent is LayoutContentNode))
            {
                return null;
            }

            // Example: a Text action in layout content gets its main body here, while
            // GenerateMainMethodForAction returns null for the same node, so the body is emitted
            // only once.
            if (ActionType == ActionTypeEnum.Image ||
                ActionType == ActionTypeEnum.Text)
            {
                return GenerateMainMethodContentForAction();
            }

            return null;
        }

        /// <summary>
        /// Emits a loop over the grid lines that finds the line whose values match the remembered
        /// condition values and runs the user event on it.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            if (!NeedSetRowPositionSubrutine)
            {
                return null;
            }

            // The result is used without a null check, so when NeedSetRowPositionSubrutine is true
            // the action must sit under a BaseGridNode.
            BaseGridNode grid = GetParent<BaseGridNode>();

            if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                // For a base-table grid, each attribute that can be updated in multi-selection
                // becomes a comparison of its qualified name against its condition variable.
                IEnumerable<string> colExpressions = (from x in grid.GridAttributes where x.IsUpdatableInMultiSelection select (UdmQualifier.Combine(x.GetActualPart(), x.Name) + " = &" + x.ConditionVariableName));

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetFullyQualifiedName("Grid"));
                // The comparisons are joined with " and ", so two attributes give "If A = &X and B
                // = &Y". With no updatable attributes the line is just "If ".
                sb.AppendLine(String.Format("If {0}", String.Join(" and ", colExpressions.ToArray())));
                DoUserEvent(sb);
                // Only this branch emits Exit, which stops at the first matching line. The SDT and
                // variable branches keep iterating over every line.
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            else if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // Each updatable SDT variable is compared with the same-named variable suffixed by
                // (!). Cast<SDTVariableNode> throws if any selected element is not an
                // SDTVariableNode.
                IEnumerable<string> updateConditions = ((IGridWithBaseDataFieldNodes)grid).GridSDTVariables.Where(x => x.IsUpdatableInMultiSelection).Cast<SDTVariableNode>().Select(x => x.Name + " = &" + x.Name + "(!)");

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetFullyQualifiedName("Grid"));
                sb.AppendLine(String.Format("If {0}", String.Join(" and ", updateConditions.ToArray())));
                DoUserEvent(sb);
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            else
            {
                // For other grid types, the left side of each comparison is the variable's
                // VariableConditionValueExpression rather than its name.
                IEnumerable<string> updateConditions = ((IGridWithBaseDataFieldNodes)grid).GridVariables.Where(x => x.IsUpdatableInMultiSelection).Select(x =>
                             x.VariableConditionValueExpression + " = &" + x.Name + "(!)");

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetFullyQualifiedName("Grid"));
                sb.AppendLine(String.Format("If {0}", String.Join(" and ", updateConditions.ToArray())));
                DoUserEvent(sb);
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Only conditional confirmation produces text. Source is read as a WebFormNode through an
        /// as-cast and is used without a null check.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (Confirm != ConfirmTypeEnum.Conditional)
            {
                return null;
            }

            WebFormNode keyform = ( this.Source as WebFormNode);
            // Example: with ConfirmationRequired "X" and ConfirmMessage "M", the output is "//&X =
            // True", then "//&M = \".........\"", then the live line "&X = True", separated by
            // CRLF.
            return String.Format("//&{0} = True\r\n//&{1} = \".........\"", keyform.ConfirmationRequired, keyform.ConfirmMessage)+String.Format("\r\n&{0} = True", keyform.ConfirmationRequired);
        }

        /// <summary>
        /// Returns an empty string, not null, for actions outside a grid or when the effective row
        /// selection is None.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = new StringBuilder();
            BaseGridNode baseGridNode;

            // Two placements count as grid actions: directly in a grid's ActionsNode, or in a
            // combo inside that ActionsNode. The grid is found one or two levels higher
            // accordingly.
            bool isGridAction = (Parent is ActionsNode && Parent.Parent is BaseGridNode) ||
                (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);

            if (!isGridAction || EffectiveRowSelection() == RowSelectionEnum.None)
            {
                return sbHelp.ToString();
            }

            if (Parent is ActionsNode)
            {
                baseGridNode = Parent.Parent as BaseGridNode;
            }
            else
            {
                baseGridNode = Parent.Parent.Parent as BaseGridNode;
            }

            // Any selection other than Single is treated as multiple. A grid without a
            // selected-items collection falls back to the iterator-style hint and returns early,
            // skipping the collection helpers.
            if (EffectiveRowSelection() != RowSelectionEnum.Single)
            {
                if (!baseGridNode.HasSelectedItemsCollection)
                {
                    GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
                    return sbHelp.ToString();
                }

                GridMultipleSelectionCollectionHelper(baseGridNode, sbHelp);
                sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                // Lists the grid variables three per line after the "////" hint line.
                PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                UpdateselectedCollectionItemHelperCode(baseGridNode, sbHelp);
            }
            else
            {
                // Single selection uses the key-collection helper instead, and its hint says every
                // grid variable and attribute is usable.
                GridSoloDeletePKsCollectionHelper(baseGridNode, sbHelp);
                sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                UpdateSelectedKeysItemHelperCode(baseGridNode, sbHelp);
            }

            return sbHelp.ToString();
        }

        /// <summary>
        /// Only IGridVariableNode items are written and counted. Example: seven variables with a
        /// maximum of 3 give lines of 3, 3 and 1 names, each line starting with "////" and a tab
        /// pair.
        /// </summary>
        void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int count = 0;
            foreach (IGridItem item in baseGridNode.GridItems)
            {
                if (item is IGridVariableNode)
                {
                    count++;

                    if (count == 1)
                    {
                        sbHelp.Append("////\t\t&" + item.FullyQualifiedName);
                    }
                    else
                    {
                        sbHelp.Append(", &" + item.FullyQualifiedName);
                    }

                    if (count == maxVariablesPerLine)
                    {
                        // Resetting count here makes the next variable start a fresh prefixed
                        // line.
                        count = 0;
                        sbHelp.AppendLine();
                    }
                }
            }

            // Ends a partly filled last line. When the total is an exact multiple of the maximum,
            // the line was already ended in the loop.
            if (count != 0)
            {
                sbHelp.AppendLine();
            }
        }

        /// <summary>
        /// Writes a commented loop skeleton built from the grid's reset and next-item subroutines
        /// and its has-next flag. Every line after the first starts with CRLF, and no trailing
        /// newline is added.
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.ResetMultirowIterator);

            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetNextMultirowItem);

            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.MultiRowHasNext);
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetNextMultirowItem);
            sbHelp.Append("\r\n// EndDo");
        }

        /// <summary>
        /// Mirrors GenerateClickEventCode with the layout test inverted: Image and Text actions in
        /// layout content are left to the click event.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("Event")]
        public string GenerateMainMethodForAction()
        {
            if (EventType == EventTypeEnum.Enter || Parent is ComboNode)
            {
                return null;
            }

            if (Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
            {
                return null;
            }

            if (Parent is ActionsNode && ((ActionsNode)Parent).GeneratesActionEvents)
            {
                return null;
            }

            return GenerateMainMethodContentForAction();
        }

        #region Grid Multiple Select Code

        /// <summary>
        /// "AllSelectedRows" is matched exactly and case-sensitively. That scope clears IsSelected
        /// on every collected item, while any other scope clears an item only when its keys match a
        /// grid line.
        /// </summary>
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("For " + String.Format("&{0} in &{1}", baseGridNode.SelectedItem, baseGridNode.AllSelectedItems));
                sb.AppendLine(String.Format("&{0}.IsSelected = False", baseGridNode.SelectedItem));
                sb.AppendLine("EndFor");
            }
            else
            {
                sb.AppendLine("For " + String.Format("&{0} in &{1}", baseGridNode.SelectedItem, baseGridNode.AllSelectedItems));
                sb.AppendLine("For Each Line in " + baseGridNode.GetFullyQualifiedName("Grid"));

                // The key-match condition opens an If that the Exit and EndIf below close, and
                // Exit leaves the line loop after the first match.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
                sb.AppendLine(String.Format("&{0}.IsSelected = False", baseGridNode.SelectedItem));
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// "AllSelectedRows" copies the whole collection. Any other scope rebuilds SelectedItems
        /// from scratch, keeping only collected items whose keys match a grid line.
        /// </summary>
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine(String.Format("&{0} = &{1}", baseGridNode.SelectedItems, baseGridNode.AllSelectedItems));
            }
            else
            {
                // Resetting the collection first keeps items from an earlier run from carrying
                // over into the rebuilt list.
                sb.AppendLine(String.Format("&{0} = new()", baseGridNode.SelectedItems));
                sb.AppendLine("For " + String.Format("&{0} in &{1}", baseGridNode.SelectedItem, baseGridNode.AllSelectedItems));
                sb.AppendLine("For Each Line in " + baseGridNode.GetFullyQualifiedName("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
                // Each item is added at most once because Exit leaves the line loop after the
                // first matching line.
                sb.AppendLine(String.Format("&{0}.Add(&{1})", baseGridNode.SelectedItems, baseGridNode.SelectedItem));
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }
        #endregion
        
    }
}

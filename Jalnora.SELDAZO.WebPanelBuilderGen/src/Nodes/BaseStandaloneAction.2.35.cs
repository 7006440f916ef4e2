/*
 * Builds the text of generated event and subroutine bodies for a standalone action node in a web
 * panel: a click event, a named event, a row-positioning subroutine that walks the parent grid, a
 * conditional-confirmation helper and commented user-sub scaffolding. Most generators return null
 * when the node's event type, parent node or selection mode means that member should not be
 * emitted. ClickEvent and Event share GenerateMainMethodContentForAction, and their guards are
 * arranged so no action gets both. The two static Append helpers write grid selection loops into a
 * caller's StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Emits only for non-Enter actions whose parent is a LayoutContentNode and whose type
            // is Image or Text. This is the same case GenerateMainMethodForAction rejects, so a
            // layout image or text action gets its body here and not in Event.
            if ((this.EventType == EventTypeEnum.Enter)
                || (this.ParentNode is ComboNode)
                || !(this.ParentNode is LayoutContentNode)
                || ((this.ActionType != ActionTypeEnum.Image) && (this.ActionType != ActionTypeEnum.Text)))
            {
                return null;
            }
            else
            {
                return this.GenerateMainMethodContentForAction();
            }
        }

        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            if (this.NeedSetRowPositionSubrutine)
            {
                var sb = new StringBuilder();

                // Each branch below builds one If condition from the grid's key members, joined
                // with " and ", and wraps the user event in a loop over the grid lines so it runs
                // on the line whose keys match the current values.
                var baseGridNode = this.GetParent<BaseGridNode>();

                if (baseGridNode.GridTypeEnum == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    // Format index {1} is STR_Grid and {0} the attribute name, so key attributes
                    // CustomerId and OrderId give "<STR_Grid>.CustomerId <> &CustomerId and
                    // <STR_Grid>.OrderId <> &OrderId". With no key attributes, Join returns an
                    // empty string.
                    IEnumerable<string> whereBodiesForSubscribeOnKeyChanged = baseGridNode.GridAttributes
                        .Where(attNode => (attNode.AttributeNode is KeyAttributeNode))
                        .Select(attNode => String.Format("{1}.{0} <> &{0}", attNode.NameWithoutPrefijes, STR_Grid));

                    sb.AppendLine("For Each line in {0}".FormatWithInvariant(baseGridNode.Grid));
                    sb.AppendLine("If {0}".FormatWithInvariant(String.Join(" and ", whereBodiesForSubscribeOnKeyChanged.ToArray())));
                    DoUserEvent(sb);
                    // Only this base-table branch writes Exit after the user event; the SDT and
                    // variable branches below keep iterating after a match.
                    sb.AppendLine("Exit");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }
                else if (baseGridNode.GridTypeEnum == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    // Only SDT variables whose SDTRefType is Reef form the condition, each
                    // compared with IsValueDifferent. Cast throws InvalidCastException if a
                    // filtered item is not an SDTVariableNode.
                    IEnumerable<string> whereBodiesForSubscribeOnKeyChanged = baseGridNode.GridSDTVariables
                        .Where(sdtVariable => (sdtVariable.SDTRefType == SDTRefType_Enum.Reef))
                        .Cast<SDTVariableNode>()
                        .Select(sdtVariable => String.Format("{1}.SDTValue.IsValueDifferent(&{0})", sdtVariable.NameWithoutPrefijes, STR_Grid));

                    sb.AppendLine("For Each line in {0}".FormatWithInvariant(baseGridNode.Grid));
                    sb.AppendLine("If {0}".FormatWithInvariant(String.Join(" and ", whereBodiesForSubscribeOnKeyChanged.ToArray())));
                    DoUserEvent(sb);
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }
                else
                {
                    // Any other grid type uses the plain grid variables flagged IsKey, compared
                    // with the same "<>" form as the base-table branch.
                    IEnumerable<string> whereBodiesForSubscribeOnKeyChanged = baseGridNode.GridVariables
                        .Where(variableNode => variableNode.IsKey)
                        .Select(variableNode => String.Format("{1}.{0} <> &{0}", variableNode.NameWithoutPrefijes, STR_Grid));

                    sb.AppendLine("For Each line in {0}".FormatWithInvariant(baseGridNode.Grid));
                    sb.AppendLine("If {0}".FormatWithInvariant(String.Join(" and ", whereBodiesForSubscribeOnKeyChanged.ToArray())));
                    DoUserEvent(sb);
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            // Two commented sample lines, then a live assignment. With properties A for
            // ConfirmationRequired and B for ConfirmMessage the result is "//&A = True", "//&B =
            // \".........\"" and "&A = True", separated by CRLF.
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode formNode = this.GetParentWebFormNode();
                return "//&{0} = True{1}//&{2} = \".........\"".FormatWithInvariant(formNode.GetPropertyValueString("ConfirmationRequired"),
                                                                                        "\r\n",
                                                                                        formNode.GetPropertyValueString("ConfirmMessage")) +
                       "{0}&{1} = True".FormatWithInvariant("\r\n", formNode.GetPropertyValueString("ConfirmationRequired"));
            }
            else
            {
                return null;
            }
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            var sbHelp = new StringBuilder();
            BaseGridNode baseGridNode = null;

            // The grid is found only in two tree shapes: the action sits directly in a grid's
            // ActionsNode, or in a ComboNode inside that ActionsNode. Any other placement leaves
            // baseGridNode null.
            if ((this.ParentNode is ActionsNode) && (this.ParentNode.ParentNode is BaseGridNode))
            {
                baseGridNode = this.ParentNode.ParentNode as BaseGridNode;
            }
            else if ((this.ParentNode is ComboNode)
                     && (this.ParentNode.ParentNode is ActionsNode)
                     && (this.ParentNode.ParentNode.ParentNode is BaseGridNode))
            {
                baseGridNode = this.ParentNode.ParentNode.ParentNode as BaseGridNode;
            }

            // With no grid or no effective row selection nothing is appended, so the method
            // returns an empty string rather than null.
            if (baseGridNode != null && EffectiveRowSelection() != RowSelectionEnum.None)
            {
                // Single selection gets a column-name comment block, multiple selection on a grid
                // that supports it gets a list of visible grid variables, and anything else falls
                // back to the iterator-style scaffold.
                if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    baseGridNode.AppendHelperForColumnName(sbHelp);
                    sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                    baseGridNode.AppendHelperForEndColumnName(sbHelp);
                }
                else if (baseGridNode.HasMultipleRowSelection)
                {
                    baseGridNode.AppendHelperForGridDefMultipleRowSelectionComments(sbHelp);
                    sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                    PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                    baseGridNode.AppendHelperForEndGridDefMultipleRowSelectionComments(sbHelp);
                }
                else
                {
                    GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
                }
            }
            return sbHelp.ToString();
        }

        /// <summary>
        /// Writes the names of visible grid items as commented "&amp;Name" lists,
        /// maxVariablesPerLine to a line. With 3 per line and visible items A to E the output is
        /// "////\t\t&amp;A, &amp;B, &amp;C" and then "////\t\t&amp;D, &amp;E", each ending in a
        /// newline. Hidden items neither print nor count toward the line limit.
        /// </summary>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            // Counts the names already written on the current line; reset to 0 when a line fills,
            // so the next name starts a fresh prefixed line.
            int maxForLine = 0;
            foreach (IGridItem gridItem in baseGridNode.GridItems)
            {
                if (gridItem.Visible)
                {
                    maxForLine++;
                    if (maxForLine == 1)
                    {
                        sbHelp.Append("////\t\t&" + gridItem.Name);
                    }
                    else
                    {
                        sbHelp.Append(", &" + gridItem.Name);
                    }

                    if (maxForLine == maxVariablesPerLine)
                    {
                        maxForLine = 0;
                        sbHelp.AppendLine();
                    }
                }
            }
            // Closes a partly filled last line. When the count is an exact multiple, the counter
            // is already 0 and no blank line is added.
            if (maxForLine != 0)
            {
                sbHelp.AppendLine();
            }
        }

        /// <summary>
        /// Writes a commented Do While loop over the grid's multirow iterator, using property
        /// values for the reset, get-next and has-next names. Lines are joined with CRLF and the
        /// text ends after "// EndDo" with no trailing newline.
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.GetPropertyValueString("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetPropertyValueString("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetPropertyValueString("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetPropertyValueString("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            // Rejects Enter actions, combo children, layout image or text actions (handled by
            // ClickEvent) and actions placed in an ActionsNode. Every other placement gets the
            // shared main body.
            if ((this.EventType == EventTypeEnum.Enter)
                || (this.ParentNode is ComboNode)
                || ((this.ParentNode is LayoutContentNode)
                    && ((this.ActionType == ActionTypeEnum.Image) || (this.ActionType == ActionTypeEnum.Text)))
                || (ParentNode is ActionsNode))
            {
                return null;
            }
            else
            {
                return this.GenerateMainMethodContentForAction();
            }
        }

        /// <summary>
        /// Clears IsSelected on selected items. The scope string is matched exactly and
        /// case-sensitively against "AllSelectedRows".
        /// </summary>
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            sb.AppendLine("For &{0} in &{1}".FormatWithInvariant(baseGridNode.SelectedItem, baseGridNode.AllSelectedItems));
            // For "AllSelectedRows", every item in AllSelectedItems is cleared unconditionally.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&{0}.IsSelected = False".FormatWithInvariant(baseGridNode.SelectedItem));
            }
            else
            {
                // Otherwise an item is cleared only if some grid line matches its keys. Exit stops
                // scanning lines after the first match, so each item is cleared at most once.
                sb.AppendLine("For Each Line in {0}".FormatWithInvariant(baseGridNode.Grid));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
                sb.AppendLine("&{0}.IsSelected = False".FormatWithInvariant(baseGridNode.SelectedItem));
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
            }
            sb.AppendLine("EndFor");
        }

        /// <summary>
        /// Fills SelectedItems for a multiple-selection action. For "AllSelectedRows" it is
        /// assigned the whole AllSelectedItems collection.
        /// </summary>
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&{0} = &{1}".FormatWithInvariant(baseGridNode.SelectedItems, baseGridNode.AllSelectedItems));
            }
            else
            {
                // For any other scope, SelectedItems is rebuilt from scratch with only those
                // selected items whose keys match a grid line. Exit after Add keeps each item from
                // being added more than once.
                sb.AppendLine("&{0} = new()".FormatWithInvariant(baseGridNode.SelectedItems));
                sb.AppendLine("For &{0} in &{1}".FormatWithInvariant(baseGridNode.SelectedItem, baseGridNode.AllSelectedItems));
                sb.AppendLine("For Each Line in {0}".FormatWithInvariant(baseGridNode.Grid));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
                sb.AppendLine("&{0}.Add(&{1})".FormatWithInvariant(baseGridNode.SelectedItems, baseGridNode.SelectedItem));
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }
    }
}

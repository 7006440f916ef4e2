/*
 * Builds the generated source text for the methods that a standalone action node declares in its
 * class attributes, such as the event, click event, user subroutine and row-positioning routine.
 * Each method tagged with BaseDesignerNodeMethodImplementer supplies the body of the declared
 * method it names, and a null return means no body is produced for that method. What gets produced
 * depends on the node's parent in the designer tree, its event type, its action type and its
 * grid's row-selection mode. The click-event and event generators share
 * GenerateMainMethodContentForAction and split the cases between them. The static helpers at the
 * end append grid-selection loops to a caller's StringBuilder.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.UOS;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Architecture.Common.Forms;
using LanviRa.Notifier;
using Jalnora.Genexus.Common.VersionIndependence;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Common.Controls;
using Jalnora.Common.Framework.Commands;
using Jalnora.Core.UI.Dialogs;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.XpzOrSDT, MethodVisibilityType_Enum.VisibilityPublic, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.FixedName, MethodVisibilityType_Enum.VisibilityProtected, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.FixedName, MethodVisibilityType_Enum.VisibilityProtected, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.XpzOrSDT, MethodVisibilityType_Enum.VisibilityProtected, "'E_SetRowPosition({InternalName})'", true)]
    [ControlDef("ActionControl", ControlType_Enum.ControlNoContainer, ControlVisibilityType_Enum.VisibilityProtected, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.VisibilityProtected, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    public abstract partial class BaseStandaloneAction : NoSkipAction,
        IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region ClickEvent
        /// <summary>
        /// Returns the shared action body only when the node sits directly under a
        /// LayoutContentNode and is an Image or Text action. The checks run in order, and the first
        /// one that matches returns null. Example: a Text action whose parent is a ComboNode
        /// returns null at the second check.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateClickEventCode()
        {
            if ((EventType == EventTypeEnum.Enter))
            {
                return null;
            }

            if (Parent is ComboNode)
                return null;

            // The cast is reached only after the type test, because && short-circuits.
            if ((Parent is ActionsNode) && ActionIsaNoSkipInsideData((ActionsNode)Parent))
                return null;

            if (!(Parent is LayoutContentNode))
                return null;

            // Image and Text produce the same content, and any other action type falls through to
            // null.
            switch (ActionType)
            {
                case ActionTypeEnum.Image:
                    return GenerateMainMethodContentForAction();
                case ActionTypeEnum.Text:
                    return GenerateMainMethodContentForAction();
                default:
                    break;
            }
            return null;
        }
        #endregion ClickEvent

        #region SetRowPosition
        /// <summary>
        /// Emits a loop over the grid's base table that runs the user event for matching lines. It
        /// relies on a BaseGridNode ancestor; a null result from GetParent would throw when
        /// GridType is read.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateSetRowPositionCode()
        {
            StringBuilder sb;
            if (!NeedSetRowPositionSubrutine)
                return null;

            BaseGridNode baseGridNode;
            baseGridNode = GetParent<BaseGridNode>();
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                // Only primary-key attributes form the condition, and the parts are joined with "
                // and ". Example: keys A and B give "If <cond A> and <cond B>".
                var auxPK = from gridAttribute in baseGridNode.GridAttributes where gridAttribute.IsPrimaryKey select CommonSeccionHelpers.BuildConditionExpression(gridAttribute, this);
                sb = new StringBuilder();
                //For Each
                sb.AppendEvent("For Each line in " + baseGridNode.GetGridBaseTableName());
                //  If &Cod = :[]
                sb.AppendEvent("If " + String.Join(" and ", auxPK.ToArray()));
                // DoUserEvent writes the user call inside the If, and the following Exit stops at
                // the first matching line. Only this branch emits Exit.
                DoUserEvent(sb);
                sb.AppendEvent("Exit");
                //  EndIf
                sb.AppendEvent("EndIf");
                sb.AppendEvent("EndFor");
                return (sb.ToString());
            }
            else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // SDT grids build their condition from SDT variables whose assigned attribute is
                // not of type CurrentAttribute. Without an Exit, every line that matches runs the
                // event.
                var auxSDT = from SDTVariableNode child in baseGridNode.GridSDTVariables.Where(x => x.AssignAttribute.VariableType != GridVariable.GridVariableType_Enum.CurrentAttribute) select CommonSeccionHelpers.BuildConditionExpression(child.AssignAttribute);
                sb = new StringBuilder();
                sb.AppendEvent("For Each line in " + baseGridNode.GetGridBaseTableName());
                sb.AppendEvent("If " + String.Join(" and ", auxSDT.ToArray()));
                DoUserEvent(sb);
                sb.AppendEvent("EndIf");
                sb.AppendEvent("EndFor");
                return (sb.ToString());
            }
            else
            {
                // Remaining grid types use only the grid variables of type Attribute.
                var aux = from gridVariable in baseGridNode.GridVariables where gridVariable.VariableType == GridVariable.GridVariableType_Enum.Attribute select CommonSeccionHelpers.BuildConditionExpression(gridVariable);
                sb = new StringBuilder();
                sb.AppendEvent("For Each line in " + baseGridNode.GetGridBaseTableName());
                sb.AppendEvent("If " + String.Join(" and ", aux.ToArray()));
                DoUserEvent(sb);
                sb.AppendEvent("EndIf");
                sb.AppendEvent("EndFor");
                return (sb.ToString());
            }
        }
        #endregion SetRowPosition

        #region RequiredConfirm
        /// <summary>
        /// Produces output only when Confirm is Conditional. The form is looked up in the KB
        /// through the web form ancestor's Guid, so that GetFormAttributeSafeName returns the
        /// form-specific names. The result has three lines joined by CRLF: two commented-out sample
        /// assignments and one active assignment that sets ConfirmationRequired to True.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                KBObject form;
                form = KBObject.Get(Kb, WebFormAncestor.Guid);
                return "//&" + GetFormAttributeSafeName(form, "ConfirmationRequired")+" = True" + "\r\n" + "//&" + GetFormAttributeSafeName(form, "ConfirmMessage")+" = \".........\"" + "\r\n" + "&" + GetFormAttributeSafeName(form, "ConfirmationRequired")+ " = True";
            }
            return null;
        }
        #endregion RequiredConfirm

        #region UserSub
        /// <summary>
        /// Builds commented help text for the user subroutine. It applies only when the action is
        /// in a grid's ActionsNode, either directly or through a ComboNode inside that ActionsNode.
        /// In every other case, and when row selection is None, it returns an empty string rather
        /// than null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp;
            sbHelp = new StringBuilder();
            BaseGridNode baseGridNode = null;

            if (((Parent is ActionsNode) && (Parent.Parent is BaseGridNode)) || ((Parent is ComboNode) && (Parent.Parent is ActionsNode) && (Parent.Parent.Parent is BaseGridNode)))
            {
                if (EffectiveRowSelection() == RowSelectionEnum.None)
                    return sbHelp.ToString();

                // The grid sits two levels up for a direct action and three levels up when a
                // ComboNode is in between, which matches the condition above.
                if (Parent is ActionsNode)
                    baseGridNode = Parent.Parent as BaseGridNode;
                else
                    baseGridNode = Parent.Parent.Parent as BaseGridNode;

                // Single selection gets the single-selection help. Any other non-None value is
                // treated as multiple selection, and V1 code-generation behaviour falls back to
                // the deprecated iterator notes.
                RowSelectionEnum rowSelection = EffectiveRowSelection();
                switch (rowSelection)
                {
                    case RowSelectionEnum.Single:
                        baseGridNode.AppendSingleSelectionHelpStart(sbHelp);
                        sbHelp.AppendEvent("//\t\tSpecific User Code - You can use all grid variables and attributes");
                        baseGridNode.AppendSingleSelectionHelpEnd(sbHelp);
                        break;
                    default:
                        if (!baseGridNode.IsCodeGenerationBehaviourV1)
                        {
                            baseGridNode.AppendMultipleSelectionHelpStart(sbHelp);
                            sbHelp.AppendEvent("////\t Specific User Code - You can use the following variables");
                            // Lists the grid's variable names three per line inside the
                            // multiple-selection help.
                            PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                            baseGridNode.AppendMultipleSelectionHelpEnd(sbHelp);
                        }
                        else
                        {
                            //rowSelection not support in v1 behaviour, these notes are deprecated
                            GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
                        }
                        break;
                }
            }
            return sbHelp.ToString();
        }

        /// <summary>
        /// Appends grid item names as "&amp;name" entries, with at most maxVariablesPerLine entries
        /// per line, and skips SubfileNameNode items. Example with items A, B, C, D and a maximum
        /// of 3: "////\t\t&amp;A, &amp;B, &amp;C" and a line break, then "////\t\t&amp;D" and a
        /// line break.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, Int32 maxVariablesPerLine)
        {
            Int32 variablesInLine;
            variablesInLine = 0;
            foreach (IGridItem variable in baseGridNode.GridItems)
            {
                if (variable is SubfileNameNode)
                    continue;
                variablesInLine++;
                // The first entry of each line carries the comment prefix and indent, and later
                // entries are joined with ", ".
                if (variablesInLine == 1)
                {
                    sbHelp.Append("////\t\t&" + variable.SafeNameGetter(this));
                }
                else
                {
                    sbHelp.Append(", &" + variable.SafeNameGetter(this));
                }
                // Resetting the counter here makes the next item start a fresh prefixed line.
                if (variablesInLine == maxVariablesPerLine)
                {
                    variablesInLine = 0;
                    sbHelp.AppendLine();
                }
            }
            // Ends a partly filled last line. When the last line was full it was already ended, so
            // no blank line is added.
            if (variablesInLine != 0)
                sbHelp.AppendLine();
        }

        /// <summary>
        /// Writes commented iterator-style notes: reset, first next, a loop while the has-next
        /// variable is True with a next call inside it, then EndDo. No line break follows the final
        /// EndDo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.ResetMultirowIteratorMethodSafeName);
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.NextIteratorMethodSafeName);
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.HasNextVariableSafeName);
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.NextIteratorMethodSafeName);
            sbHelp.Append("\r\n// EndDo");
        }
        #endregion UserSub


        #region Event

        /// <summary>
        /// Mirrors the click-event rules. Enter events, combo entries, and NoSkip actions inside
        /// data get no body, and every other case gets the shared content.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateMainMethodForAction()
        {
            if (EventType == EventTypeEnum.Enter)
                return null;

            if (Parent is ComboNode)
                return null;

            // Image and Text actions under a layout get their body from the click event, so this
            // method skips them to avoid a second copy.
            if (Parent is LayoutContentNode)
            {
                if (ActionType == ActionTypeEnum.Image)
                    return null;

                if (ActionType == ActionTypeEnum.Text)
                    return null;
            }

            if ((Parent is ActionsNode) && ActionIsaNoSkipInsideData((ActionsNode)Parent))
                return null;

            return GenerateMainMethodContentForAction();
        }
        #endregion Event

        #region Help

        /// <summary>
        /// Emits a loop over all selected items that clears IsSelected. Only the exact,
        /// case-sensitive string "AllSelectedRows" clears every item unconditionally. Any other
        /// scope clears an item only when a base-table line matches its keys.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            sb.AppendEvent("For " + "&" + baseGridNode.SelectedItemVariableSafeName + " in &" + baseGridNode.AllSelectedItemsVariableSafeName);

            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendEvent("&" + baseGridNode.SelectedItemVariableSafeName + ".IsSelected = False");
                sb.AppendEvent("EndFor");
            }
            else
            {
                sb.AppendEvent("For Each Line in " + baseGridNode.GetGridBaseTableName());
                // The EndIf appended below expects this call to have written the opening If.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItemVariableSafeName);
                sb.AppendEvent("&" + baseGridNode.SelectedItemVariableSafeName + ".IsSelected = False");
                // Exit leaves the inner line loop after the first match, so each selected item is
                // handled at most once.
                sb.AppendEvent("Exit");
                sb.AppendEvent("EndIf");
                sb.AppendEvent("EndFor");
                // The first EndFor closes the line loop and the second closes the loop over the
                // selected items.
                sb.AppendEvent("EndFor");
            }
        }

        /// <summary>
        /// Fills the SelectedItems variable. "AllSelectedRows" copies the whole all-selected
        /// collection. Any other scope starts a new collection and adds each selected item that
        /// matches a base-table line, and the Exit limits this to one Add per item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendEvent("&" + baseGridNode.SelectedItemsVariableSafeName + " = &" + baseGridNode.AllSelectedItemsVariableSafeName);
            }
            else
            {
                sb.AppendEvent("&" + baseGridNode.SelectedItemsVariableSafeName + " = new()");
                sb.AppendEvent("For " + "&" + baseGridNode.SelectedItemVariableSafeName + " in &" + baseGridNode.AllSelectedItemsVariableSafeName);
                sb.AppendEvent("For Each Line in " + baseGridNode.GetGridBaseTableName());
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItemVariableSafeName);
                sb.AppendEvent("&" + baseGridNode.SelectedItemsVariableSafeName + ".Add(" + "&" + baseGridNode.SelectedItemVariableSafeName + ")");
                sb.AppendEvent("Exit");
                sb.AppendEvent("EndIf");
                sb.AppendEvent("EndFor");
                sb.AppendEvent("EndFor");
            }
        }
        #endregion Help
    }
}

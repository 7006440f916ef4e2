/*
 * Generates the code text and help comments for a standalone action node, one method per generated
 * method slot that the class attributes declare, with each tagged by the slot name it fills. The
 * click-event and named-event generators check the same skip conditions, and either of them or
 * neither returns the action's main body, depending on the parent and the action type. The
 * remaining generators build row-positioning loops, confirmation helpers and user-subroutine help
 * text from the enclosing grid's keys, items and properties. A null result means that slot gets no
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Foundation.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.NodesBase;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Model.Properties.Common;
using Jalnora.SELDAZO.ObjectDesigner.Model.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Model.Serialization;
using Artech.CodeGenerationEngine.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UI.Dialogs.Events;
using Artech.GXplorer.Common;
using System.Drawing.Design;
using Artech.Genexus.Common.Interfaces.Properties;
using Artech.Genexus.Common.Parts.Nodes.UI.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Model.Properties.UI;
using Jalnora.SELDAZO.ObjectDesigner.Model.Properties.UI.BaseTypes;
using Jalnora.SELDAZO.ObjectDesigner.Model.Properties.UI.TypeEditors;
using Jalnora.SELDAZO.ObjectDesigner.UI.CommonUI.Export;
using Jalnora.SELDAZO.ObjectDesigner.UI.CommonUI.Export.Converters;
using Jalnora.SELDAZO.ObjectDesigner.UI.DocumentGenerator.Service;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Udm.Framework.Contexts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDefAttribute("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.ContainerVisible, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", true)]
    [MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
    [MethodDefAttribute("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {

        /// <summary>
        /// Fills the click-event slot only when the parent is a layout content node and the action
        /// is an image or text action. In every other case it returns null, so the main body goes
        /// to the named event instead.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Enter-type actions get no click code, and the named-event generator skips them too.
            if (EventType == EventTypeEnum.Enter)
                return null;

            // An action inside a combo gets no click code here, and the named-event generator
            // returns null for it as well.
            if (Parent is ComboNode)
                return null;

            if (Parent is ActionsNode && ((ActionsNode)Parent).SuppressEvents)
                return null;

            // Image and text actions placed directly in layout content take their main body here;
            // GenerateMainMethodForAction returns null for exactly this case, so the body is
            // emitted once.
            if (Parent is LayoutContentNode)
            {
                if (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text)
                {
                    return this.GenerateMainMethodContentForAction();
                }
            }
            return null;

        }

        /// <summary>
        /// Builds a loop over the grid's editable rows that finds the row whose key values equal
        /// their {Current} counterparts, then runs the user event there. The comparison operands
        /// come from attributes, SDT variables or plain variables, depending on the grid type.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            System.Text.StringBuilder sbHelp = new System.Text.StringBuilder();
            // When row positioning is not needed, no StringBuilder text is used and the method
            // returns null.
            if (this.NeedSetRowPositionSubrutine)
            {
                BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();

                if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    // Each key attribute yields a term such as X=X{Current}; with keys X and Y,
                    // the If line becomes "If X=X{Current} and Y=Y{Current}".
                    List<string> compareKeysToCurrentItemVariableExpressions = (from gridAttribute in baseGridNode.GridAttributes
                                                                                where gridAttribute.IsKey
                                                                                select gridAttribute.NomiSDMirrorProperty + "=" + gridAttribute.NomiSDMirrorProperty + "{Current}").ToList<string>();
                    sbHelp.Append("For Each line in " + baseGridNode.GetTransactionNameForGridEditableRows("Grid"));
                    sbHelp.AppendLine();
                    sbHelp.Append("If " + string.Join(" and ", compareKeysToCurrentItemVariableExpressions.ToArray<string>()));
                    sbHelp.AppendLine();
                    // The user event code is appended inside the If, so it runs only for the
                    // matching row.
                    DoUserEvent(sbHelp);
                    // After the user code runs on the matched row, Exit leaves the For Each.
                    sbHelp.AppendLine("Exit");
                    sbHelp.AppendLine("EndIf");
                    sbHelp.AppendLine("EndFor");
                    return sbHelp.ToString();

                }

                // The else branch below covers every grid type except SDTGrid, which includes
                // WithBaseTable only if the branch above had not already returned.
                if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    // The key names are read from each key SDT variable's referenced
                    // SDTVariableNode, not from the grid item itself.
                    List<string> compareKeysToCurrentItemVariableExpressions = (from gridSDTVariable in baseGridNode.GridSDTVariables
                                                                                where gridSDTVariable.IsKey
                                                                                select ((SDTVariableNode)((BaseDesignerNode)gridSDTVariable).Reference).Name + "=" + ((SDTVariableNode)((BaseDesignerNode)gridSDTVariable).Reference).Name + "{Current}").ToList<string>();

                    sbHelp.AppendLine("For Each line in " + baseGridNode.GetTransactionNameForGridEditableRows("Grid"));
                    sbHelp.AppendLine("If " + string.Join(" and ", compareKeysToCurrentItemVariableExpressions.ToArray<string>()));
                    DoUserEvent(sbHelp);
                    sbHelp.AppendLine("EndIf");
                    sbHelp.AppendLine("EndFor");
                    return sbHelp.ToString();

                }
                else
                {
                    // Variable-based grids compare through ExpandedNomiDProperty, using the same
                    // Name=Name{Current} pattern.
                    var compareKeysToCurrentItemVariableExpressions = (from gridVariable in baseGridNode.GridVariables
                                                                       where gridVariable.IsKey
                                                                       select gridVariable.ExpandedNomiDProperty + "=" + gridVariable.ExpandedNomiDProperty + "{Current}").ToList<string>();
                    sbHelp.AppendLine("For Each line in " + baseGridNode.GetTransactionNameForGridEditableRows("Grid"));
                    sbHelp.AppendLine("If " + string.Join(" and ", compareKeysToCurrentItemVariableExpressions.ToArray<string>()));
                    DoUserEvent(sbHelp);
                    sbHelp.AppendLine("EndIf");
                    sbHelp.AppendLine("EndFor");
                    return sbHelp.ToString();

                }
            }

            return null;

        }


        /// <summary>
        /// Produces a subroutine containing only an explanatory comment, and only when confirmation
        /// is conditional and the ConfirmNo subroutine is enabled.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoSubroutineCode()
        {
            if (this.Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
            {
                System.Text.StringBuilder sbHelp = new System.Text.StringBuilder();
                sbHelp.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
                return sbHelp.ToString();
            }
            return null;
        }

        /// <summary>
        /// For conditional confirmation, emits two commented sample lines that show both the
        /// ConfirmationRequired flag and the ConfirmMessage property, followed by one live line
        /// that sets the flag to True.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                // The property names are read from the owning object, cast as a WebFormNode.
                WebFormNode webFormNode = this.ObjRef as WebFormNode;
                return string.Concat(
                    string.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.GetProperty("ConfirmationRequired"), webFormNode.GetProperty("ConfirmMessage")),
                    string.Format("\r\n&{0} = True", webFormNode.GetProperty("ConfirmationRequired")));
            }
            return null;
        }

        /// <summary>
        /// Returns help text for the user subroutine according to the action's effective row
        /// selection. It returns an empty string rather than null when there is no grid or no
        /// selection.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            System.Text.StringBuilder sbHelp = new System.Text.StringBuilder();
            BaseGridNode baseGridNode = null;
            // Two placements are recognized: the grid as the grandparent through an ActionsNode,
            // or as the great-grandparent through a ComboNode inside an ActionsNode.
            if (Parent is ActionsNode)
            {
                if (Parent.Parent is BaseGridNode)
                {
                    baseGridNode = Parent.Parent as BaseGridNode;
                }
            }
            else if (Parent is ComboNode)
            {
                if (Parent.Parent is ActionsNode)
                {
                    if (Parent.Parent.Parent is BaseGridNode)
                    {
                        baseGridNode = Parent.Parent.Parent as BaseGridNode;
                    }
                }
            }

            if (baseGridNode == null || EffectiveRowSelection() == RowSelectionEnum.None)
            {
                return sbHelp.ToString();
            }

            // For single selection, the grid supplies the header and footer text, with one line of
            // user-code help between them.
            if (EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Single)
            {
                baseGridNode.SetMultiselectHelpHeadersForSingleActions(sbHelp);
                sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                baseGridNode.SetMultiselectHelpFootersForSingleActions(sbHelp);
            }
            else if (!baseGridNode.NeedsSelectedRowsHandlerMethod)
            {
                // For grids without a selected-rows handler method, this falls back to the older
                // commented iterator loop.
                this.GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
            }
            else
            {
                // Multiple selection with a handler lists the grid item variables three per line
                // between the grid's header and footer.
                baseGridNode.SetMultiselectHelpHeadersForMultipleActions(sbHelp);
                sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                baseGridNode.SetMultiselectHelpFootersForMultipleActions(sbHelp);
            }
            return sbHelp.ToString();
        }

        /// <summary>
        /// Appends "&amp;Name" for each grid item that is a BaseDesignerNode, breaking the line
        /// after every maxVariablesPerLine names. With five items A to E and a maximum of 3, it
        /// writes "////\t\t&amp;A, &amp;B, &amp;C", then "////\t\t&amp;D, &amp;E". Items of other
        /// types are skipped without affecting the count.
        /// </summary>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int count = 0;
            foreach (var gridItem in baseGridNode.GridItems)
            {
                if (gridItem is BaseDesignerNode)
                {
                    count++;
                    // The first name on each line carries the comment prefix; later names get a ",
                    // " separator instead.
                    if (count == 1)
                    {
                        sbHelp.Append($"////\t\t&{((BaseDesignerNode)gridItem).InternalName}");
                    }
                    else
                    {
                        sbHelp.Append($", &{((BaseDesignerNode)gridItem).InternalName}");
                    }

                    if (count == maxVariablesPerLine)
                    {
                        // Resetting to zero makes the next name start a fresh prefixed line.
                        count = 0;
                        sbHelp.AppendLine();
                    }
                }
            }

            //Close the help
            if (count != 0)
            {
                // This ends a partly filled last line; when the count ends at zero, the line break
                // is already written, and an empty item list appends nothing.
                sbHelp.AppendLine();
            }
        }

        /// <summary>
        /// Writes a commented-out Do While loop that resets the multirow iterator, fetches items
        /// and tests the MultiRowHasNext flag, with each line joined by \r\n. No line break is
        /// added after "// EndDo".
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.GetOption("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetOption("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetProperty("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetOption("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }


        /// <summary>
        /// Fills the named-event slot with the action's main body, returning null in the same cases
        /// as the click generator plus the image/text-in-layout case that the click generator
        /// handles.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            if (EventType == EventTypeEnum.Enter)
                return null;
            if (Parent is ComboNode)
                return null;

            if (Parent is LayoutContentNode)
            {
                if (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text)
                    return null;
            }

            // Actions whose ActionsNode parent suppresses events get no event code here either.
            if (Parent is ActionsNode && ((ActionsNode)Parent).SuppressEvents)
            {
                return null;
            }
            return GenerateMainMethodContentForAction();
        }

        /// <summary>
        /// Appends code that clears IsSelected on selected items. Only the exact string
        /// "AllSelectedRows" takes the simple loop; any other scope, including null, takes the
        /// key-matching branch.
        /// </summary>
        public static void AppendMainClearSelectedItems(System.Text.StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // Each selected item has its flag cleared directly, with no row lookup.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.Append("For &" + baseGridNode.GetProperty("SelectedItem") + " in &" + baseGridNode.GetProperty("AllSelectedItems"));
                sb.AppendLine();
                sb.AppendLine("&" + baseGridNode.GetProperty("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                // For each selected item, the grid rows are scanned. The grid builds the key-match
                // If, and on the first matching row the flag is cleared and Exit leaves the inner
                // row loop.
                sb.AppendLine("For &" + baseGridNode.GetProperty("SelectedItem") + " in &" + baseGridNode.GetProperty("AllSelectedItems"));
                sb.Append("For Each Line in " + baseGridNode.GetTransactionNameForGridEditableRows("Grid"));
                sb.AppendLine();
                // The key comparisons are built from the grid's key-match collection against the
                // SelectedItem variable, and the grid method opens the If that the EndIf below
                // closes.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetProperty("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetProperty("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
            return;
        }


    }


}

/*
 * Builds the text that a standalone action node adds to generated code. It writes a commented help
 * block for the user subroutine, produces the main event body or null when some other node
 * generates that event, and provides static helpers that emit loops over a grid's selected-items
 * collection. GenerateUserSubHelperCode walks up the parent chain to find the owning grid. It then
 * picks single-row help, multi-row help or the older iterator-based help from the row selection
 * mode and from whether the grid uses a selected-items collection. All output is appended to a
 * caller's StringBuilder, and variable, method and control names come from the grid node's name
 * lookups.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Base;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.GXplorer.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Design;
using Jalnora.Architecture.UI.Framework.Smart;
using Jalnora.Common.Properties;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Genexus.Common.Assist;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// These attributes declare the variables, methods and control the node contributes, each named
    /// by a template around {InternalName}. The implementer methods below are bound to them through
    /// the names "UserSub" and "Event".
    /// </summary>
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        [BaseDesignerNodeMethodImplementer("UserSub")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sb = new StringBuilder();
            BaseGridNode baseGridNode;

            // Only two placements count. The action can sit directly under an actions node of a
            // grid, or inside a combo under such an actions node; any other parent yields an empty
            // string.
            bool isGridAction = (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
            bool isGridComboAction = (this.Parent is ComboNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode);

            if (isGridAction || isGridComboAction)
            {
                // With no row selection nothing is appended, so the method returns an empty
                // string.
                if (this.EffectiveRowSelection() != RowSelectionEnum.None)
                {
                    // The grid is two or three levels up depending on which placement matched. The
                    // placement checks already proved its type, so the `as` cast cannot give null
                    // here.
                    if (this.Parent is ActionsNode)
                        baseGridNode = this.Parent.Parent as BaseGridNode;
                    else
                        baseGridNode = this.Parent.Parent.Parent as BaseGridNode;

                    // Single selection only frames the user code, because the current row's grid
                    // variables and attributes are usable directly.
                    if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
                    {
                        baseGridNode.AppendSingleRowHelpBegin(sb);
                        KAppendLine(sb, "//\t\tSpecific User Code - You can use all grid variables and attributes");
                        baseGridNode.AppendSingleRowHelpEnd(sb);
                    }
                    else if (baseGridNode.UsesSelectedItemsCollection())
                    {
                        baseGridNode.AppendMultipleRowsHelpBegin(sb);
                        KAppendLine(sb, "////\t Specific User Code - You can use the following variables");
                        PutSelectedHelpItemsInLine(sb, baseGridNode, 3);
                        baseGridNode.AppendMultipleRowsHelpEnd(sb);
                    }
                    else
                    {
                        // Multiple selection without that collection falls back to a sketch driven
                        // by the grid's multirow iterator.
                        GenerateDeprecatedUserSubHelperCode(sb, baseGridNode);
                    }
                }
            }

            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int selectedItemsCount = 0;

            // Items that are visually hidden are skipped and do not count toward the per-line
            // limit.
            foreach (IGridItem item in baseGridNode.GridItems)
            {
                if (GridAttributesBuilderDefaults.IsNotVisuallyHiddenControl(item))
                {
                    selectedItemsCount++;

                    // The first item on each line gets the comment prefix, and later items are
                    // joined by commas. With a limit of 3 and visible items A to E, this gives
                    // "////\t\t&A, &B, &C" on one line and "////\t\t&D, &E" on the next.
                    if (selectedItemsCount == 1)
                        sbHelp.Append("////\t\t&" + item.Name);
                    else
                        sbHelp.Append(", &" + item.Name);

                    if (selectedItemsCount == maxVariablesPerLine)
                    {
                        sbHelp.AppendLine();
                        selectedItemsCount = 0;
                    }
                }
            }

            // This closes a partly filled last line. When the count lands exactly on the limit,
            // the line was already ended, so no blank line is added.
            if (selectedItemsCount != 0)
                sbHelp.AppendLine();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            // Emits a commented-out loop that resets the iterator, fetches the first item, loops
            // while MultiRowHasNext is true, and fetches the next item at the end of each pass.
            // Lines are separated by "\r\n", and nothing follows EndDo.
            sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            // Returns null, so no event is generated, in four cases: the action is Enter-type, it
            // lives in a combo, it is a text or image action placed directly in layout content, or
            // its actions parent generates child events itself.
            if ((EventType == EventTypeEnum.Enter) ||
                (this.Parent is ComboNode)      ||
                ((this.Parent is LayoutContentNode) && (ActionType == ActionTypeEnum.Text || ActionType == ActionTypeEnum.Image)) ||
                ((this.Parent is ActionsNode) && ((ActionsNode)this.Parent).GeneratesChildActionEvents)
                )
            {
                return null;
            }
            return GenerateMainMethodContentForAction();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // The outer loop visits every item in AllSelectedItems so that each one can have
            // IsSelected cleared.
            KAppendLine(sb, "For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));

            // With "AllSelectedRows" every item is cleared. Any other scope clears only items
            // whose keys match a grid line.
            if (rowSelectionScope == "AllSelectedRows")
            {
                KAppendLine(sb, "&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
            }
            else
            {
                KAppendLine(sb, "For Each Line in " + baseGridNode.GetControlName("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
                KAppendLine(sb, "&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
                // Exit leaves the line loop after the first matching line, so each item is cleared
                // at most once.
                KAppendLine(sb, "Exit");
                KAppendLine(sb, "EndIf");
                KAppendLine(sb, "EndFor");
            }

            KAppendLine(sb, "EndFor");
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // For "AllSelectedRows" the whole collection is copied and the method returns early.
            // Any other scope builds a fresh collection below.
            if (rowSelectionScope == "AllSelectedRows")
            {
                KAppendLine(sb, "&" + baseGridNode.GetVariableName("SelectedItems") + " = &" + baseGridNode.GetVariableName("AllSelectedItems"));
                return;
            }

            KAppendLine(sb, "&" + baseGridNode.GetVariableName("SelectedItems") + " = new()");
            KAppendLine(sb, "For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
            // Each selected item is checked against the grid lines. The first line whose keys
            // match adds the item, and Exit then stops the scan, so an item is added at most once
            // even when several lines match.
            KAppendLine(sb, "For Each Line in " + baseGridNode.GetControlName("Grid"));
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
            KAppendLine(sb, "&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
            KAppendLine(sb, "Exit");
            KAppendLine(sb, "EndIf");
            KAppendLine(sb, "EndFor");
            KAppendLine(sb, "EndFor");
        }
    }
}

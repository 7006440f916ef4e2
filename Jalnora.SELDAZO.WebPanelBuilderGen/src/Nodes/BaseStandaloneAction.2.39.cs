/*
 * Builds generated-code text for a standalone action node. It produces help comments that list
 * grid variables for a user sub, the main event body, and code that copies or clears a grid's
 * selected rows. GenerateUserSubHelperCode finds the enclosing grid in one of two places: two
 * levels up when the action sits directly in an actions node, or three levels up when it sits in a
 * combo inside an actions node. It then picks one of three help layouts from the effective row
 * selection and the grid's use of the selected-items collection. The two static helpers emit loops
 * over the grid's all-selected-items collection.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using System;
    using System.Linq;
    using System.Text;
    using System.Runtime.CompilerServices;

    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.PublicInClass, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode() {
            StringBuilder sbHelp = new StringBuilder();
            BaseGridNode baseGridNode = null;

            string depHelpPrefix = "//\t\tSpecific User Code - You can use all grid variables and attributes";

            // gridInScope is true only for the two parent chains checked here, and the same two
            // shapes choose the grid ancestor below, so the later casts reach an actual
            // BaseGridNode.
            bool gridInScope;
            if (Parent is ActionsNode) {
                gridInScope = Parent.Parent is BaseGridNode;
            }
            else {
                gridInScope = Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode;
            }

            // Without a grid or with no row selection, the result is an empty string, never null.
            if (!gridInScope || EffectiveRowSelection() == RowSelectionEnum.None) {
                return sbHelp.ToString();
            }

            if (Parent is ActionsNode) {
                baseGridNode = Parent.Parent as BaseGridNode;
            }
            else {
                baseGridNode = Parent.Parent.Parent as BaseGridNode;
            }

            // Single selection gets the grid's variables, then the prefix line, then the
            // single-row variables and attributes.
            if (EffectiveRowSelection() == RowSelectionEnum.Single) {
                AppendGridRelatedVariablesAndAttributes(baseGridNode, sbHelp);
                sbHelp.AppendLine(depHelpPrefix);
                AppendSingleRowVariablesAndAttributes(baseGridNode, sbHelp);
            }
            else if (UsesSelectedItemsCollection(baseGridNode)) {
                AppendMultirowHelpHeader(baseGridNode, sbHelp);
                sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                AppendMultirowRelatedVariablesAndAttributes(baseGridNode, sbHelp);
            }
            else {
                // Any remaining case is multiple selection without the selected-items collection,
                // and it falls back to a commented-out iterator loop.
                GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
            }

            return sbHelp.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine) {
            // varCount counts variables on the current line and resets after each full line. For
            // example, five variable items with a maximum of 3 give "&A, &B, &C" and then "&D,
            // &E". Non-variable items are skipped and do not count.
            int varCount = 0;
            foreach (var gridItem in baseGridNode.GridItems) {
                if (!gridItem.IsVariable) {
                    continue;
                }

                varCount++;
                if (varCount == 1) {
                    sbHelp.Append("////\t\t&" + gridItem.GridItemName);
                }
                else {
                    sbHelp.Append(", &" + gridItem.GridItemName);
                }

                if (varCount == maxVariablesPerLine) {
                    sbHelp.AppendLine();
                    varCount = 0;
                }
            }

            // A closing newline is added only for a partial line, so an exact multiple of the
            // maximum ends without a blank line.
            if (varCount != 0) {
                sbHelp.AppendLine();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode) {
            // The lines are joined with explicit "\r\n" rather than AppendLine, so the block has
            // no leading or trailing newline. The emitted loop fetches the next item before the
            // loop and again at the end of each pass.
            sbHelp.AppendFormat("// Do {0}", baseGridNode.ResetMultirowIteratorFullPath);
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetNextMultirowItemFullPath);
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.MultiRowHasNextFullPath);
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetNextMultirowItemFullPath);

            sbHelp.Append("\r\n// EndDo");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction() {
            // No method is produced for Enter events, actions inside a combo, or image or text
            // actions placed in layout content. Callers receive null in those cases, not an empty
            // string.
            if (EventType == EventTypeEnum.Enter ||
                Parent is ComboNode ||
                Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
                return null;

            // Actions whose actions node keeps state in server memory also produce no main method.
            if (Parent is ActionsNode && ((ActionsNode)Parent).KeepInServerMemory)
                return null;

            return GenerateMainMethodContentForAction();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, String rowSelectionScope) {
            // Only the exact string "AllSelectedRows" takes this shortcut, which clears IsSelected
            // on every item directly. Any other scope, including null, takes the key-matching
            // path.
            if (rowSelectionScope == "AllSelectedRows") {
                sb.AppendLine($"For &{baseGridNode.SelectedItemFullPath} in &{baseGridNode.AllSelectedItemsFullPath}");
                sb.AppendLine($"&{baseGridNode.SelectedItemFullPath}.IsSelected = False");
                sb.AppendLine("EndFor");
                return;
            }

            // For each selected item, this scans the grid lines and clears IsSelected when the
            // keys match. Exit leaves the line loop after the first match.
            sb.AppendLine($"For &{baseGridNode.SelectedItemFullPath} in &{baseGridNode.AllSelectedItemsFullPath}");
            sb.AppendLine($"For Each Line in {baseGridNode.SELDAZOName}");
            // The lines appended after this call supply the body and the EndIf for the
            // key-matching condition it writes.
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(
                sb,
                baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItemFullPath
            );
            sb.AppendLine($"&{baseGridNode.SelectedItemFullPath}.IsSelected = False");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode,
                                                                      String rowSelectionScope) {
            if (rowSelectionScope == "AllSelectedRows") {
                // With every row in scope, the selected-items collection is set to the
                // all-selected collection as a whole instead of being rebuilt.
                sb.AppendLine($"&{baseGridNode.SelectedItemsFullPath} = &{baseGridNode.AllSelectedItemsFullPath}");
                return;
            }
            // Import "selected items" to the multiple selection structure
            sb.AppendLine($"&{baseGridNode.SelectedItemsFullPath} = new()");
            sb.AppendLine($"For &{baseGridNode.SelectedItemFullPath} in &{baseGridNode.AllSelectedItemsFullPath}");
            sb.AppendLine($"For Each Line in {baseGridNode.SELDAZOName}");
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(
                sb,
                baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItemFullPath
            );
            sb.AppendLine(string.Format("&{0}.Add(&{1})", baseGridNode.SelectedItemsFullPath, baseGridNode.SelectedItemFullPath));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }
    }
}

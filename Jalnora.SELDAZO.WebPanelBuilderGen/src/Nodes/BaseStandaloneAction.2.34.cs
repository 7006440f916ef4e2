/*
 * Generates snippets of procedural code and commented help text for a standalone action node. The
 * class attributes bind method names such as "ClickEvent", "Event", "UserSub", "ConfirmNo" and
 * "SetRowPosition" to the generator methods marked with BaseDesignerNodeMethodImplementer. Each
 * generator returns a string, or null when the node's settings or its parent mean that method is
 * not produced. The output depends on where the node sits in the tree (parent, grandparent,
 * enclosing grid) and on names read from the grid and form nodes through GetProperty. The two
 * static helpers at the end build selected-item loops for multi-row selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Constants.BaseObjects;
using LanviRa.Resources.Json;
using LanviRa.Resources.Base.React;
using Jalnora.SELDAZO.Common.Constants.Systems;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
    [ControlDef("ActionControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("SetRowPosition", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
    {
		#region Event Handling

        /// <summary>
        /// Complements GenerateMainMethodForAction: for an Image or Text action inside a
        /// LayoutContentNode, the main content goes into the click event instead of the "Event"
        /// method. The Enter check comes first, so an Enter action produces neither. Combo children
        /// and bottom action groups produce neither.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            if (EventType == EventTypeEnum.Enter)
                return null;
            if (Parent is ComboNode)
                return null;
            if (Parent is ActionsNode && ((ActionsNode)Parent).IsBottomActionGroup())
                return null;
            if (Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
                return GenerateMainMethodContentForAction();
            return null;
        }

        #endregion

        #region Subroutines

        /// <summary>
        /// Emits a loop over the grid's rows. The If condition joins the row value paths of items
        /// that are aggregated, collection-typed, not output and not read-only. The user event code
        /// goes inside the If, and Exit stops the loop at the first matching row.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            StringBuilder set = new StringBuilder();
            // Returning here, before the grid lookup, means an action that needs no such
            // subroutine does not need an enclosing BaseGridNode.
            if (NeedSetRowPositionSubrutine == false)
                return null;

            // The grid's type selects which of three item collections feeds the condition. Any
            // type other than WithBaseTable or SDTGrid falls through to the grid-variable branch.
            BaseGridNode grid = this.GetParent<BaseGridNode>();

            if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                // Base-table attributes are prefixed with "Line.", so a RowValuePath of "Amount"
                // becomes "Line.Amount" in the condition.
                IEnumerable<string> attrsCollectionstrings = (from GridItem in grid.GridAttributes where GridItem.IsAggregated && string.IsNullOrEmpty(GridItem.SDTIsCollection) == false && GridItem.IsOutput == false && GridItem.ReadOnlyInGrid == false select $"Line.{GridItem.GetProperty("RowValuePath")}");

                set = new StringBuilder();
                set.AppendLine($"For Each line in {grid.GetProperty("Grid")}");
                // Conditions are joined with " and ", so the paths A and B produce "If A and B".
                set.AppendLine($"If {string.Join(" and ", attrsCollectionstrings.ToArray())}");
                DoUserEvent(set);
                // Like the SDT and variable branches, the base-table branch leaves the loop after
                // the first matching row.
                set.AppendLine("Exit");
                set.AppendLine("EndIf");
                set.AppendLine("EndFor");
                return set.ToString();
            }

            if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // The Cast requires every filtered item to be an SDTVariableNode. Any other type
                // throws InvalidCastException when the query is enumerated by ToArray below.
                IEnumerable<string> varsCollectionSdtstrings = (from GVar in grid.GridSDTVariables where GVar.IsAggregated && string.IsNullOrEmpty(GVar.SDTIsCollection) == false && GVar.IsOutput == false && GVar.ReadOnlyInGrid == false select GVar).Cast<SDTVariableNode>().Select(SdtVar => SdtVar.GetProperty("RowValuePath") as string);

                set = new StringBuilder();
                set.AppendLine($"For Each line in {grid.GetProperty("Grid")}");
                set.AppendLine($"If {string.Join(" and ", varsCollectionSdtstrings.ToArray())}");
                DoUserEvent(set);
                set.AppendLine("Exit");
                set.AppendLine("EndIf");
                set.AppendLine("EndFor");
                return set.ToString();
            }

            // Plain grid variables qualify by Modifier == Collection instead of a non-empty
            // SDTIsCollection. Their paths are used without a "Line." prefix.
            IEnumerable<string> varsCollectionModestrings = (from GVar in grid.GridVariables where GVar.IsAggregated && GVar.Modifier == GridVariableItemNode.VariableModeEnum.Collection && GVar.IsOutput == false && GVar.ReadOnlyInGrid == false select GVar.GetProperty("RowValuePath") as string);

            set = new StringBuilder();
            set.AppendLine($"For Each line in {grid.GetProperty("Grid")}");
            set.AppendLine($"If {string.Join(" and ", varsCollectionModestrings.ToArray())}");
            DoUserEvent(set);
            set.AppendLine("Exit");
            set.AppendLine("EndIf");
            set.AppendLine("EndFor");
            return set.ToString();
        }

        #endregion
        #region Confirmation Subroutines

        /// <summary>
        /// Produced only for conditional confirmation with GenerateConfirmNoSubroutine set. Its
        /// body is a single comment line, left for user code.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoSubroutineCode()
        {
            if ((Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine))
            {
                StringBuilder set = new StringBuilder();
                set.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
                return set.ToString();
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region RequiredConfirm Subroutines  

        /// <summary>
        /// Reads the confirmation variable names from the grandparent WebFormNode. The result is
        /// two commented sample lines, then one active line that sets the ConfirmationRequired
        /// variable to True. The lines are joined with explicit \r\n.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if ((Confirm == ConfirmTypeEnum.Conditional))
            {
                WebFormNode webForm = Parent?.Parent as WebFormNode;
                return
                     $"//&{webForm.GetProperty("ConfirmationRequired")} = True\r\n//&{webForm.GetProperty("ConfirmMessage")} = \".........\"" + $"\r\n&{webForm.GetProperty("ConfirmationRequired")} = True";
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region UserSub Helpers  

        /// <summary>
        /// Writes commented guidance for the user subroutine, shaped by how the enclosing grid
        /// selects rows. It returns an empty string, not null, when no grid is found or row
        /// selection is None.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder set = new StringBuilder();
            BaseGridNode gridNode;

            //get the right grid node
            if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
            {
                gridNode = Parent.Parent as BaseGridNode;
            }
            else if (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode)
            {
                gridNode = Parent.Parent.Parent as BaseGridNode;
            }
            else
            {
                return set.ToString();
            }

            if (EffectiveRowSelection() == RowSelectionEnum.None)
            {
                return set.ToString();
            }

            // Single selection lists the key help items. Multi-selection with a selected-items
            // collection lists the visible row variables. Otherwise the older iterator pattern is
            // written as help.
            if (EffectiveRowSelection() == RowSelectionEnum.Single)
            {
                gridNode.WriteAllKeyHelpItems(set);
                set.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                gridNode.WriteSingleSelectionHelpEnd(set);
            }
            else if (gridNode.HasSelectedItemsCollection)
            {
                gridNode.WriteSelectedItemsHelpStart(set);
                set.AppendLine("////\t Specific User Code - You can use the following variables");
                // With 3 per line, five visible items a..e give "////\t\t&a, &b, &c" and then
                // "////\t\t&d, &e", each ending in a newline.
                PutSelectedHelpItemsInLine(set, gridNode, 3);
                gridNode.WriteSelectedItemsHelpEnd(set);
            }
            else
            {
                GenerateDeprecatedUserSubHelperCode(set, gridNode);
            }
            return set.ToString();
        }

        /// <summary>
        /// Counts only visible items toward the per-line limit. Hidden items are skipped without
        /// adding a separator.
        /// </summary>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int variableOnParseCounter = 0;

            var breakLine = false;

            foreach (IGridItem gridItem in baseGridNode.GridItems)
            {
                if (gridItem.Visible)
                {
                    variableOnParseCounter++;

                    if (variableOnParseCounter == 1)
                    {
                        sbHelp.Append($"////\t\t&{gridItem.GetPropertyValue<string>("RowValuePath")}");
                    }
                    else
                    {
                        sbHelp.Append($", &{gridItem.GetPropertyValue<string>("RowValuePath")}");
                    }

                    if (variableOnParseCounter == maxVariablesPerLine)
                    {
                        breakLine = true;
                    }
                }

                // When the count reaches the limit, the line is ended and the counter is reset.
                // The next visible item then starts a fresh "////" line.
                if (breakLine)
                {
                    variableOnParseCounter = 0;
                    breakLine = false;
                    sbHelp.AppendLine();
                }
            }
            // Ends a partially filled last line. A line that was just filled and ended is not
            // followed by a blank line.
            if(variableOnParseCounter > 0)
            {
                sbHelp.AppendLine();
            }
        }


        /// <summary>
        /// Writes a commented Do While loop built on the grid's multirow iterator subroutines.
        /// Lines are separated with Environment.NewLine, and no newline follows the final "//
        /// EndDo".
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.Append($"// Do {baseGridNode.GetProperty("ResetMultirowIterator")}");
            sbHelp.Append($"{Environment.NewLine}// Do {baseGridNode.GetProperty("GetNextMultirowItem")}");
            sbHelp.Append($"{Environment.NewLine}// Do While &{baseGridNode.GetProperty("MultiRowHasNext")} = True");
            sbHelp.Append($"{Environment.NewLine}//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.Append($"{Environment.NewLine}//\t\tDo {baseGridNode.GetProperty("GetNextMultirowItem")}");
            sbHelp.Append($"{Environment.NewLine}// EndDo");
        }

        #endregion       

        #region Main Method Helpers

        /// <summary>
        /// Returns null for Enter events, combo children, Image or Text actions in a
        /// LayoutContentNode (those go through GenerateClickEventCode), and bottom action groups.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            if (EventType == EventTypeEnum.Enter)
            {
                return null;
            }
            if (Parent is ComboNode)
            {
                return null;
            }
            if (Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
            {
                return null;
            }
            if (Parent is ActionsNode && ((ActionsNode)Parent).IsBottomActionGroup())
            {
                return null;
            }

            return GenerateMainMethodContentForAction();
        }

		#endregion

		#region Main Method
		/// <summary>
		/// With scope "AllSelectedRows", every item in the selected collection gets IsSelected =
		/// False. With any other scope, only items whose keys match a row in the grid are cleared,
		/// and the inner loop stops at the first match.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine($"For &{baseGridNode.GetProperty("SelectedItem")} in &{baseGridNode.GetProperty("AllSelectedItems")}");
				sb.AppendLine($"&{baseGridNode.GetProperty("SelectedItem")}.IsSelected = False");
				sb.AppendLine($"EndFor");
			}
			else
			{
				sb.AppendLine($"For &{baseGridNode.GetProperty("SelectedItem")} in &{baseGridNode.GetProperty("AllSelectedItems")}");
				sb.AppendLine($"For Each Line in {baseGridNode.GetProperty("Grid")}");
				// The EndIf appended below closes the If that this call writes for the key match
				// on the current selected item.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetProperty("SelectedItem"));
				sb.AppendLine($"&{baseGridNode.GetProperty("SelectedItem")}.IsSelected = False");
				sb.AppendLine($"Exit");
				sb.AppendLine($"EndIf");
				sb.AppendLine($"EndFor");
				sb.AppendLine($"EndFor");
			}
		}

		/// <summary>
		/// Sets the SelectedItems variable for the action body. "AllSelectedRows" copies the whole
		/// selected collection. Any other scope rebuilds it from new(), adding only selected items
		/// that match a grid row.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine($"&{baseGridNode.GetProperty("SelectedItems")} = &{baseGridNode.GetProperty("AllSelectedItems")}");
			}
			else
			{
				sb.AppendLine($"&{baseGridNode.GetProperty("SelectedItems")} = new()");
				sb.AppendLine($"For &{baseGridNode.GetProperty("SelectedItem")} in &{baseGridNode.GetProperty("AllSelectedItems")}");
				sb.AppendLine($"For Each Line in {baseGridNode.GetProperty("Grid")}");
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetProperty("SelectedItem"));
				// Exit after the Add leaves the row loop, so each selected item is added at most
				// once even if several rows match its keys.
				sb.AppendLine($"&{baseGridNode.GetProperty("SelectedItems")}.Add(&{baseGridNode.GetProperty("SelectedItem")})");
				sb.AppendLine($"Exit");
				sb.AppendLine($"EndIf");
				sb.AppendLine($"EndFor");
				sb.AppendLine($"EndFor");
			}
        }
        #endregion
    }

}

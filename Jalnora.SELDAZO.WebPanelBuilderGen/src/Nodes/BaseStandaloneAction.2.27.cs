/*
 * Produces fragments of generated source text for a standalone action node, one for each method
 * slot named in the class-level MethodDef attributes. Each Generate method is tied to its slot by
 * BaseDesignerNodeMethodImplementer and returns the text, or null when that slot should not be
 * emitted for this node's placement and settings. The Event and ClickEvent generators split the
 * action body between them by parent type and action type, so it is emitted through only one slot.
 * The grid helpers find the enclosing BaseGridNode and ask it for control, variable and method
 * names, then assemble loop and condition text in a StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.ObjectProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   #region Actions Generation

   [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
   [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
   [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
   [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
   [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
   [ControlDef("ActionControl", ControlType_Enum.SDK, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
   [VariableDef("Activity")]
   [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
   public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
   {
      #region Text replacement rules for each method

      /// <summary>
      /// Emits the body only for Text or Image actions whose parent is a LayoutContentNode; Enter
      /// events, combo children, footer actions and every other parent yield null.
      /// </summary>
      [BaseDesignerNodeMethodImplementer("ClickEvent")]
      public string GenerateClickEventCode()
      {
         if (EventType == EventTypeEnum.Enter)
            return null;

         if (this.Parent is ComboNode)
            return null;

         if ( this.Parent is ActionsNode && (this.Parent as ActionsNode).IsFooterAction )
            return null;

         if ( !(this.Parent is LayoutContentNode) )
            return null;

         // These are exactly the cases GenerateMainMethodForAction skips, so the body comes out
         // through this click slot instead of the Event slot.
         if (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.Image)
            return GenerateMainMethodContentForAction();

         return null;
      }

      [BaseDesignerNodeMethodImplementer("SetRowPosition")]
      public string GenerateSetRowPositionCode()
      {
         // When the flag is false no subroutine is generated; otherwise the action must sit under
         // a grid, since gridNode is used below without a null check.
         if (!NeedSetRowPositionSubrutine)
            return null;

         StringBuilder sb;
         BaseGridNode gridNode;

         gridNode = GetParent<BaseGridNode>();

         if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
         {
            // One equality per grid attribute outside the select-row component; for attributes A
            // and B with component C this yields "C.CondA = A and C.CondB = B".
            IEnumerable<string> gridAttributesConditions = gridNode.GridAttributes
               .Where(gridAttributeNode => gridAttributeNode.Component != ((WebFormNode)this.DataSource).SelectRowGridComponent)
               .Select((gridAttributeNode) => $"{((WebFormNode)this.DataSource).SelectRowGridComponent}.{gridAttributeNode.SelectRowConditionName} = {gridAttributeNode.AttributeNode.Name}");

            sb = new StringBuilder();
            sb.AppendLine($"For Each line in {gridNode.GetControl("Grid")}");
            sb.AppendLine($"If {string.Join(" and ", gridAttributesConditions.ToArray())}");
            // The user event runs inside the first matching row, and "Exit" then leaves the loop;
            // only this base-table branch exits early.
            DoUserEvent(sb);
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            return sb.ToString();
         }

         if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
         {
            // Only items that are SDTVariableNode take part, each compared against its variable
            // with the & prefix.
            IEnumerable<string> gridSDTVariablesConditions = gridNode.GridSDTVariables
               .Where(gridSDTVariableNode => gridSDTVariableNode is SDTVariableNode)
               .Cast<SDTVariableNode>()
               .Select(sdtVariableNode => $"{sdtVariableNode.SelectRowConditionName} = &{sdtVariableNode.Name}");

            sb = new StringBuilder();
            sb.AppendLine($"For Each line in {gridNode.GetControl("Grid")}");
            sb.AppendLine($"If {string.Join(" and ", gridSDTVariablesConditions.ToArray())}");
            DoUserEvent(sb);
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            return sb.ToString();
         }

         // Fallback for any other grid type: conditions use each grid variable's SourceName,
         // excluding those of the select-row component.
         IEnumerable<string> gridVariablesConditions = gridNode.GridVariables
            .Where(gridVariableNode => gridVariableNode.Component != ((WebFormNode)this.DataSource).SelectRowGridComponent)
            .Select(gridVariableNode => $"{((WebFormNode)this.DataSource).SelectRowGridComponent}.{gridVariableNode.SelectRowConditionName} = {(gridVariableNode.VariableNode as VariableNode).SourceName}");

         sb = new StringBuilder();
         sb.AppendLine($"For Each line in {gridNode.GetControl("Grid")}");
         sb.AppendLine($"If {string.Join(" and ", gridVariablesConditions.ToArray())}");
         DoUserEvent(sb);
         sb.AppendLine("EndIf");
         sb.AppendLine("EndFor");

         return sb.ToString();
      }

      [BaseDesignerNodeMethodImplementer("ConfirmNo")]
      public string GenerateConfirmNoSubroutineCode()
      {
         // With conditional confirmation and the flag set, the subroutine body is just a
         // placeholder comment; in every other case null suppresses the subroutine.
         if (Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
         {
            StringBuilder sb;
            sb = new StringBuilder();
            sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
            return sb.ToString();
         }
         return null;
      }

      [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
      public string GenerateRequiredConfirmHelperCode()
      {
         if (Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional)
         {
            WebFormNode webFormNode;

            webFormNode = this.DataSource as WebFormNode;

            // Writes two commented example lines, then one active line setting the
            // confirmation-required variable to True, joined with CRLF; variable names come from
            // the WebFormNode data source.
            return string.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.GetVariable("ConfirmationRequired"), webFormNode.GetVariable("ConfirmMessage")) +
               string.Format("\r\n&{0} = True", webFormNode.GetVariable("ConfirmationRequired"));
         }
         else
            return null;
      }

      [BaseDesignerNodeMethodImplementer("UserSub")]
      public string GenerateUserSubHelperCode()
      {
         StringBuilder sbHelp;

         BaseGridNode gridNode;
         // Check if this action belongs to a grid

         sbHelp = new StringBuilder();
         // The grid is the grandparent for actions in an ActionsNode, or the great-grandparent for
         // a combo inside one; any other placement returns an empty string rather than null.
         if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
            gridNode = this.Parent.Parent as BaseGridNode;
         else if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode)
            gridNode = this.Parent.Parent.Parent as BaseGridNode;
         else
            return sbHelp.ToString();

         if (this.EffectiveRowSelection() == RowSelectionEnum.None)
            return sbHelp.ToString();

         // Single selection wraps a placeholder in the grid's single-row begin and end code;
         // multi-selection lists the available variables when the grid has a selected-items
         // collection, otherwise it falls back to the iterator-based help text.
         if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
         {
            gridNode.GenerateSingleRowSelectionBeginCode(sbHelp);
            sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
            gridNode.GenerateSingleRowSelectionEndCode(sbHelp);
         }
         else if (gridNode.HasSelectedItemsCollection)
         {
            gridNode.GenerateMultiRowSelectionBeginCode(sbHelp);
            sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
            // Three variable names per help line.
            PutSelectedHelpItemsInLine(sbHelp, gridNode, 3);
            gridNode.GenerateMultiRowSelectionEndCode(sbHelp);
         }
         else
         {
            GenerateDeprecatedUserSubHelperCode(sbHelp, gridNode);
         }

         return sbHelp.ToString();
      }

      /// <summary>
      /// Only on-layout items are counted and listed. For items a, b, c, d with a maximum of 3, it
      /// writes "////\t\t&amp;a, &amp;b, &amp;c" and a newline, then "////\t\t&amp;d" and the final
      /// newline from the trailing check.
      /// </summary>
      private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
      {
         int inOneLinecount = 0;
         foreach (IGridItem item in baseGridNode.GridItems)
         {
            if (item.IsOnLayout)
            {
               inOneLinecount++;
               if (inOneLinecount == 1)
                  sbHelp.Append("////\t\t&" + item.Name);
               else
                  sbHelp.Append(", &" + item.Name);

               if (inOneLinecount == maxVariablesPerLine)
               {
                  inOneLinecount = 0;
                  sbHelp.AppendLine();
               }
            }
         }
         if (inOneLinecount != 0)
            sbHelp.AppendLine();
      }

      /// <summary>
      /// Generate Deprecated User Sub Helper code
      /// </summary>
      /// <param name="sbHelp">String builder instance to generate the code inside</param>
      /// <param name="baseGridNode">Grid node</param>
      public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
      {
         // Every line is commented out and joined with CRLF, with no trailing newline, unlike the
         // AppendLine-based helpers.
         sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethod("ResetMultirowIterator"));
         sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethod("GetNextMultirowItem"));
         sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariable("MultiRowHasNext"));
         sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
         sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethod("GetNextMultirowItem"));
         sbHelp.Append("\r\n// EndDo");
      }

      #endregion Text replacement rules for each method

      /// <summary>
      /// Complements GenerateClickEventCode: it handles actions in an ActionsNode and any other
      /// non-combo placement, but skips Text or Image in a LayoutContentNode and footer actions,
      /// which are left to other slots.
      /// </summary>
      [BaseDesignerNodeMethodImplementer("Event")]
      public string GenerateMainMethodForAction()
      {
         if (EventType == EventTypeEnum.Enter)
            return null;

         if (this.Parent is ComboNode)
            return null;

         if (this.Parent is LayoutContentNode && (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.Image))
            return null;

         if (this.Parent is ActionsNode && (this.Parent as ActionsNode).IsFooterAction)
            return null;

         return GenerateMainMethodContentForAction();
      }

      /// <summary>
      /// Clears IsSelected on the grid's selected items. The scope "AllSelectedRows" just loops
      /// over the collection; any other value also walks the grid lines for each item and clears it
      /// only on the row whose keys match.
      /// </summary>
      public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
      {
         if (rowSelectionScope == "AllSelectedRows")
         {
            sb.AppendLine($"For &{baseGridNode.GetVariable("SelectedItem")} in &{baseGridNode.GetVariable("AllSelectedItems")}");
            sb.AppendLine($"&{baseGridNode.GetVariable("SelectedItem")}.IsSelected = False");
            sb.AppendLine("EndFor");
         }
         else
         {
            sb.AppendLine($"For &{baseGridNode.GetVariable("SelectedItem")} in &{baseGridNode.GetVariable("AllSelectedItems")}");
            sb.AppendLine($"For Each Line in {baseGridNode.GetControl("Grid")}");
            // The EndIf written below closes the key-match condition this call writes, and "Exit"
            // stops the line loop at the first matching row.
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariable("SelectedItem"));
            sb.AppendLine($"&{baseGridNode.GetVariable("SelectedItem")}.IsSelected = False");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
         }
      }

   }

   #endregion
}

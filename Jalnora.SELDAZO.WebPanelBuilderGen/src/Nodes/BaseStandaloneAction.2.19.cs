/*
 * Generates text fragments of event code for an action node in a web panel designer tree, one
 * fragment per designer method the attributes on this class bind to a member. Each attributed
 * Generate method first checks the node's settings and returns null (an empty string for UserSub)
 * when the fragment is not needed. Context comes from walking up the tree: a grid ancestor
 * supplies the grid type, row-conditional items and selection variable names, and the root web
 * form supplies the confirmation variable names. The static and helper members append lines to a
 * caller-supplied StringBuilder, so the caller decides where the text lands.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.KnowledgeBase;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Action control.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Activity")]
	
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_SetRowPosition({InternalName})'", true)]
	
	[ObjectDesigner.Generator.ControlDef("ActionControl", ObjectDesigner.Generator.ControlType_Enum.cNone, ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.cNone, MethodVisibilityType_Enum.Hidden, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.cNone, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}'", true)]
	[ObjectDesigner.Generator.VariableDef("Action", ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
        #region GetMethods Methods
      	[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("SetRowPosition")] [MethodImpl(MethodImplOptions.NoInlining)]	
		public string GenerateSetRowPositionCode()
		{
			StringBuilder sb = new StringBuilder();

			// When no SetRowPosition subroutine is needed, null is returned and none of the grid
			// code below runs.
			if (!NeedSetRowPositionSubrutine)
				return null;

			// Everything below dereferences baseGridNode directly, so this action must have a
			// BaseGridNode ancestor.
			var baseGridNode = base.GetParent<BaseGridNode>();
			
			if (baseGridNode.Grid == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// For a base-table grid, each attribute marked row-conditional with IfEvent
				// becomes an equality against its same-named variable; an attribute CustomerId
				// gives "CustomerId=&CustomerId", and several are joined with " and ".
				var conditionsToExecute = baseGridNode.GridAttributes.Where(p => p.RowConditional && p.RowConditionalType == RowConditionalTypeEnum.IfEvent)
											.Select(p => p.GetPropertyValueStr(Properties.ATT.Attribute) + "=&" + p.GetPropertyValueStr(Properties.ATT.Attribute));

				// The loop iterates the grid named by the parent's Grid property, and the If
				// filters to the row whose values match.
				sb.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetPropertyValueStr("Grid"));
				sb.AppendLine("If " + string.Join(" and ", conditionsToExecute.ToArray()));

				// DoUserEvent appends its text between the If line and the closing lines below, so
				// it runs only for matching rows.
				DoUserEvent(sb);

				// Only the base-table branch writes Exit, so the loop stops at the first matching
				// row; the SDT and variable branches keep scanning every row.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			else if (baseGridNode.Grid == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// SDT grid items are cast to SDTVariableNode, which throws InvalidCastException
				// for any qualifying item of another type; each item's date member is compared
				// with the value GetValidIfConditionDate builds for it.
				var datesConditionsToExecute = baseGridNode.GridSDTVariables.Where(p => p.RowConditional && p.RowConditionalType == RowConditionalTypeEnum.IfEvent)
											.Cast<SDTVariableNode>().Select(p => p.VariableName + ".Date" + "=" + GetValidIfConditionDate(p));

				sb.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetPropertyValueStr("Grid"));
				sb.AppendLine("If " + string.Join(" and ", datesConditionsToExecute.ToArray()));

				DoUserEvent(sb);
					
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			else
			{
				// Any other grid type uses grid variables, building "Name=&Name" from each
				// qualifying variable's Name property.
				var conditionsToExecute = baseGridNode.GridVariables.Where(p => p.RowConditional && p.RowConditionalType == RowConditionalTypeEnum.IfEvent)
											.Select(p => p.GetPropertyValueStr(Properties.VARIABLE.Name) + "=&" + p.GetPropertyValueStr(Properties.VARIABLE.Name));

				sb.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetPropertyValueStr("Grid"));
				sb.AppendLine("If " + string.Join(" and ", conditionsToExecute.ToArray()));

				DoUserEvent(sb);
					
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}

			return sb.ToString();
        }
        #endregion

        #region GetMethods Methods
      	[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ConfirmNo")] [MethodImpl(MethodImplOptions.NoInlining)]	
		public string GenerateConfirmNoSubroutineCode()
		{
			// A ConfirmNo body is produced only for conditional confirmation with
			// GenerateConfirmNoSubroutine set; its only content is a comment line saying when the
			// subroutine runs.
			if (this.Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();

				//Creo subrutina para el caso de que el usuario le pase NO
				sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");			
						
				return sb.ToString();
			}
			else
				return null;
        }
        #endregion
        #region GetMethods Methods
      	[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("RequiredConfirm")] [MethodImpl(MethodImplOptions.NoInlining)]	
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				// The root is cast with as, so a root that is not a WebFormNode yields null here.
				var webFormNode = ((Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode)base.GetRoot()) as WebFormNode;

				// {0} takes the ConfirmationRequired variable name and {1} the ConfirmMessage
				// name; with names Req and Msg the result is "//&Req = True", "//&Msg =
				// \".........\"" and an active "&Req = True", separated by CRLF.
				return (string)"//&{0} = True\r\n//&{1} = \".........\"".FormatWith(webFormNode.GetPropertyValueStr("ConfirmationRequired")
																, webFormNode.GetPropertyValueStr("ConfirmMessage"))
																+ "\r\n&{0} = True".FormatWith(webFormNode.GetPropertyValueStr("ConfirmationRequired"));
			}
			else
				return null;
        }
        #endregion
        #region GetMethods Methods
      	[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("UserSub")] [MethodImpl(MethodImplOptions.NoInlining)]	
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sb = new StringBuilder();

			// Two tree shapes count as a grid action: directly in an ActionsNode under a grid, or
			// in an ActionGroupNode inside such an ActionsNode.
			bool isGridAction = (this.GetParent() is ActionsNode && this.GetParent().GetParent() is BaseGridNode)
				|| (this.GetParent() is ActionGroupNode && this.GetParent().GetParent() is ActionsNode && this.GetParent().GetParent().GetParent() is BaseGridNode);

			// When the action is not on a grid or row selection is None, the method returns an
			// empty string rather than null.
			if (isGridAction && this.EffectiveRowSelection() != RowSelectionEnum.None)
			{
				BaseGridNode gridNode;

				// The grid sits two levels up for the direct shape and three levels up for the
				// grouped shape, matching the two cases tested above.
				if (this.GetParent() is ActionsNode)
					gridNode = this.GetParent().GetParent() as BaseGridNode;
				else
					gridNode = this.GetParent().GetParent().GetParent() as BaseGridNode;

				// Single selection wraps one help line in the grid's single-row start and end
				// text.
				if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					gridNode.AppendSingleRowHelpStart(sb);
					sb.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					gridNode.AppendSingleRowHelpEnd(sb);
				}
				else if (gridNode.UsesSelectedItemsCollection)
				{
					// With a selected-items collection, the help lists the grid's shown items,
					// three per line, between the grid's start and end text.
					gridNode.AppendSelectedItemsHelpStart(sb);
					sb.AppendLine("////\t Specific User Code - You can use the following variables");
					//Creo help
					PutSelectedHelpItemsInLine(sb, gridNode, 3);
					gridNode.AppendSelectedItemsHelpEnd(sb);
				}
				else
				{
					// Multi-selection without that collection falls back to commented help built
					// on the grid's iterator subroutines.
					GenerateDeprecatedUserSubHelperCode(sb, gridNode);
				}
			}
			
			return sb.ToString();
        }
        #endregion
        #region GetMethods Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// Counts names written on the current help line and resets to zero whenever the line
			// reaches maxVariablesPerLine.
			int variablesInline = 0;
			foreach (IGridItem i in baseGridNode.GridItems)
			{
				// Items hidden except in layout are left out of the help list.
				if (!i.IsHiddenExceptInLayout)
				{
					variablesInline += 1;

					// The first name on a line carries the comment prefix and later ones a comma;
					// visible items A, B, C, D with a maximum of 3 give "////\t\t&A, &B, &C" and
					// then "////\t\t&D".
					if (variablesInline == 1)
					{
						sbHelp.Append("////\t\t&" + i.Name);
					}
					else
					{
						sbHelp.Append(", &" + i.Name);
					}

					// A maximum of zero or less never equals the counter after its increment, so
					// all names stay on one line.
					if (variablesInline == maxVariablesPerLine)
					{
						variablesInline = 0;
						sbHelp.AppendLine();
					}
				}
			}
			
			// Ends a partly filled last line; when the item count is an exact multiple of the
			// maximum, the loop has already ended it.
			if (variablesInline > 0)
				sbHelp.AppendLine();
		}
        #endregion
        #region GetMethods Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			// The help is fully commented: reset the iterator, fetch the first item, loop while
			// the has-next variable is True, and fetch the next item at the end of each pass.
			sbHelp.AppendLine("// Do " + baseGridNode.GetPropertyValueStr("ResetMultirowIterator"));
			sbHelp.AppendLine("// Do " + baseGridNode.GetPropertyValueStr("GetNextMultirowItem"));
			sbHelp.AppendLine("// Do While &" + baseGridNode.GetPropertyValueStr("MultiRowHasNext") + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");	
			sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetPropertyValueStr("GetNextMultirowItem"));
			sbHelp.AppendLine("// EndDo");
		}
        #endregion
        #region GetRunMethods Methods
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Event")] [MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateMainMethodForAction()
		{
			// An action whose event type is Enter gets no main event method.
			if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter)
				return null;

			if (this.GetParent() is ActionGroupNode)
			{
				var webFormNode = ((Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode)base.GetRoot()) as WebFormNode;

				// Actions inside a group produce no main method when the form's generator is
				// WorkPanel.
				if (webFormNode.WebFormsGenerator == WebFormGenerators_Enum.WorkPanel)
					return null;
			}
			
			if (this.GetParent() is LayoutContentNode)
			{
				// In layout content, Text and Image actions produce no main method.
				if (this.GetActionType() == ActionTypeEnum.Text || this.GetActionType() == ActionTypeEnum.Image)
					return null;
			}
			else if (this.GetParent() is ActionsNode && ((ActionsNode)this.GetParent()).HandlesActionEvents())
			{
				// An ActionsNode that handles action events itself suppresses this action's own
				// method.
				return null;
			}

			return GenerateMainMethodContentForAction();
        }
        #endregion
        #region Inline
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
            // The outer loop visits every item in the grid's all-selected collection.
            sb.AppendLine("For &" + baseGridNode.GetPropertyValueStr("SelectedItem") + " in &" + baseGridNode.GetPropertyValueStr("AllSelectedItems"));

            // The scope is compared with ==, an exact case-sensitive match; only "AllSelectedRows"
            // clears every item without checking grid lines.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&" + baseGridNode.GetPropertyValueStr("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                //Es multiple
                sb.AppendLine("For Each Line in " + baseGridNode.GetPropertyValueStr("Grid"));

                // Otherwise each selected item is matched against grid lines through the grid's
                // key-match condition, cleared on the first matching line, and Exit leaves the
                // line loop; the two EndFor lines close the line loop and then the item loop.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetPropertyValueStr("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetPropertyValueStr("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
		}
        #endregion
        #region Inline
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
            // For "AllSelectedRows" the selected collection is simply assigned the full
            // all-selected collection.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&" + baseGridNode.GetPropertyValueStr("SelectedItems") + " = &" + baseGridNode.GetPropertyValueStr("AllSelectedItems"));
            }
            else
            {
                //Es multiple
                sb.AppendLine("&" + baseGridNode.GetPropertyValueStr("SelectedItems") + " = new()");            
                // Otherwise the collection is reset to new() and refilled with each selected item
                // whose keys match a grid line; Exit after Add means an item is added once even
                // when several lines match.
                sb.AppendLine("For &" + baseGridNode.GetPropertyValueStr("SelectedItem") + " in &" + baseGridNode.GetPropertyValueStr("AllSelectedItems"));
                sb.AppendLine("For Each Line in " + baseGridNode.GetPropertyValueStr("Grid"));

                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetPropertyValueStr("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetPropertyValueStr("SelectedItems") + ".Add(&" + baseGridNode.GetPropertyValueStr("SelectedItem") +")");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }
#endregion
    }
}

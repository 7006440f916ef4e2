/*
 * Builds text fragments of generated panel code for a standalone action node. Each fragment comes
 * from a method tagged with BaseDesignerNodeMethodImplementer, keyed like the MethodDef attributes
 * on the class or as "RequiredConfirm". A method returns null when the action does not need that
 * routine. Most methods read the node's place in the tree (ActionsNode, ActionGroupNode, grid
 * ancestor) and its Confirm, EventType and row-selection settings. The grid fragments name
 * controls, variables and methods through the grid node's Resolve calls, and the two static
 * helpers write selected-item loops into a StringBuilder passed in by the caller.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System;
using System.Drawing;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.SkipIn_SkipOut, "{InternalName}", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.CalledBySystem, MethodVisibilityType_Enum.SkipIn, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.CalledBySystem, MethodVisibilityType_Enum.SkipIn, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.CalledBySystem, MethodVisibilityType_Enum.CodeIn, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.CodeIn, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.CalledFromEvent, MethodVisibilityType_Enum.CodeIn, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.CalledFromEvent, MethodVisibilityType_Enum.CodeIn, "&{InternalName}_Action.Click", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		/// <summary>
		/// Emits a loop over the parent grid's lines whose If holds the expressions of the used key
		/// items joined by " and ", with the user event written inside; for example, two used items
		/// with expressions A and B give "If A and B".
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (NeedSetRowPositionSubrutine)
			{
				StringBuilder sb = new StringBuilder();

				// Only reached when NeedSetRowPositionSubrutine is true, and the result is used
				// with no null check, so a BaseGridNode ancestor is required here.
				var baseGridNode = GetParent<BaseGridNode>();

				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					var gridAttributesUsed = baseGridNode.GridAttributes.Where(attrNode => attrNode.IsUsed).Select(attr => attr.AttOrVar.BuildExpression());

					sb = new StringBuilder();
					AppendLine(sb, "For Each line in " + baseGridNode.ResolveControlName("Grid"));
					AppendLine(sb, "If " + string.Join(" and ", gridAttributesUsed.ToArray()));
					DoUserEvent(sb);
					// Only this base-table branch writes Exit, so the loop stops at the first
					// matching line; the other two branches run the user event for every matching
					// line.
					AppendLine(sb, "Exit");
					AppendLine(sb, "EndIf");
					AppendLine(sb, "EndFor");
					return sb.ToString();
				}
				else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// The `is` test comes before the `as` cast, so the cast and the later
					// Cast<SDTVariableNode>() only ever see SDT variables, and collection
					// variables are left out of the condition.
					var naturalTypeVariables = baseGridNode.GridSDTVariables.Where(varNode => varNode.AttOrVar is SDTVariableNode && !(varNode.AttOrVar as SDTVariableNode).IsCollection).Select(varNode => varNode.AttOrVar).Cast<SDTVariableNode>().Select(varNode => varNode.BuildExpression());

					sb = new StringBuilder();
					AppendLine(sb, "For Each line in " + baseGridNode.ResolveControlName("Grid"));
					AppendLine(sb, "If " + string.Join(" and ", naturalTypeVariables.ToArray()));
					DoUserEvent(sb);
					AppendLine(sb, "EndIf");
					AppendLine(sb, "EndFor");
					return sb.ToString();
				}
				else
				{
					// Any grid type other than WithBaseTable and SDTGrid falls here and matches on
					// the grid's used variables.
					var gridVariablesUsed = baseGridNode.GridVariables.Where(varNode => varNode.IsUsed).Select(varNode => varNode.AttOrVar.BuildExpression());

					sb = new StringBuilder();
					AppendLine(sb, "For Each line in " + baseGridNode.ResolveControlName("Grid"));
					AppendLine(sb, "If " + string.Join(" and ", gridVariablesUsed.ToArray()));
					DoUserEvent(sb);
					AppendLine(sb, "EndIf");
					AppendLine(sb, "EndFor");
					return sb.ToString();
				}
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// The double negation reduces to Confirm == Conditional &&
			// GenerateConfirmNoSubroutine; in all other cases the method returns null.
			if (!(Confirm != ConfirmTypeEnum.Conditional || !GenerateConfirmNoSubroutine))
			{
				StringBuilder sb = new StringBuilder();
				AppendLine(sb, @"// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode wfn = this.GetWebForm();
				// Produces two commented-out sample lines followed by one active line that sets
				// ConfirmationRequired to True, with lines separated by "\r\n".
				return string.Format("//&{0} = True\r\n//&{1} = \".........\""
, wfn.ResolveVariableName("ConfirmationRequired"), wfn.ResolveVariableName("ConfirmMessage")) + string.Format("\r\n&{0} = True", wfn.ResolveVariableName("ConfirmationRequired"));
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode bgn = null;

			// Accepts an action that sits directly in a grid's ActionsNode, or one inside an
			// ActionGroupNode within such an ActionsNode. Any other placement returns an empty
			// string, not null.
			if ((this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				|| (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode))
			{
				if (EffectiveRowSelection() != RowSelectionEnum.NoSelection)
				{
					if (this.Parent is ActionsNode)
					{
						bgn = (this.Parent.Parent as BaseGridNode);
					}
					else
					{
						// The parent chain was checked in the condition above, so the `as` cast
						// here always yields the grid.
						bgn = (this.Parent.Parent.Parent as BaseGridNode);
					}

					// Single selection gets the single-row help block. Multiple selection lists
					// the used grid items when the grid uses the selected-items collection, and
					// falls back to the iterator-style help otherwise.
					if (EffectiveRowSelection() == RowSelectionEnum.Single)
					{
						bgn.AppendSingleSelectionHelpBegin(sb);
						AppendLine(sb, "//\t\tSpecific User Code - You can use all grid variables and attributes");
						bgn.AppendSingleSelectionHelpEnd(sb);
					}
					else if (bgn.UsesSelectedItemsCollection)
					{
						bgn.AppendMultipleSelectionHelpBegin(sb);
						AppendLine(sb, "////\t Specific User Code - You can use the following variables");
						PutSelectedHelpItemsInLine(sb, bgn, 3);
						bgn.AppendMultipleSelectionHelpEnd(sb);
					}
					else
					{
						GenerateDeprecatedUserSubHelperCode(sb, bgn);
					}
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Writes "&amp;Name" for each used grid item, with the first on a line carrying the
		/// "////\t\t" prefix and the rest prefixed by ", ". For example, five used items a to e
		/// with a maximum of 3 give "////\t\t&amp;a, &amp;b, &amp;c" and then "////\t\t&amp;d,
		/// &amp;e".
		/// </summary>
		void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int count = 0;

			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (gridItem.IsUsed)
				{
					count++;
					if (count == 1)
					{
						AppendText(sbHelp, "////\t\t&" + gridItem.Name);
					}
					else
					{
						AppendText(sbHelp, ", &" + gridItem.Name);
					}

					if (count == maxVariablesPerLine)
					{ // Flush line and start a new one
						// Resetting count to 0 makes the next used item start a fresh line with
						// the comment prefix.
						count = 0;
						sbHelp.AppendLine();
					}
				}
			}

			if (count != 0)
			{ // Check the line counter... to finish
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Writes a commented-out Do While loop built from the grid's multirow iterator method and
		/// variable names, for grids that do not use the selected-items collection.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			AppendLine(sbHelp, "// Do " + baseGridNode.ResolveMethodName("ResetMultirowIterator"));
			AppendLine(sbHelp, "// Do " + baseGridNode.ResolveMethodName("GetNextMultirowItem"));
			AppendLine(sbHelp, "// Do While &" + baseGridNode.ResolveVariableName("MultiRowHasNext") + " = True");
			AppendLine(sbHelp, "//\t\t<Specific User Code, you can use all grid variables and attributes>");
			AppendLine(sbHelp, "//\t\tDo " + baseGridNode.ResolveMethodName("GetNextMultirowItem"));
			AppendLine(sbHelp, "// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// The checks run in order, and each of the four cases returns null, so no Event
			// routine is generated. Every other action gets the content from
			// GenerateMainMethodContentForAction.
			if (EventType == EventTypeEnum.Enter)
			{
				return null;
			}
			if (Parent is ActionGroupNode && this.GetWebForm().WebFormGenerator == WebFormGenerators_Enum.Angular)
			{
				return null;
			}
			if (Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
			{
				return null;
			}
			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionEvents)
			{
				return null;
			}
			return GenerateMainMethodContentForAction();
		}

		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The scope string comparison is exact and case-sensitive; any other value, null
			// included, takes the per-line branch.
			if (rowSelectionScope == "AllSelectedRows")
			{
				AppendLine(sb, "For &" + baseGridNode.ResolveVariableName("SelectedItem") + " in &" + baseGridNode.ResolveVariableName("AllSelectedItems"));
				AppendLine(sb, "&" + baseGridNode.ResolveVariableName("SelectedItem") + ".IsSelected = False");
				AppendLine(sb, "EndFor");
			}
			else
			{
				AppendLine(sb, "For &" + baseGridNode.ResolveVariableName("SelectedItem") + " in &" + baseGridNode.ResolveVariableName("AllSelectedItems"));
				AppendLine(sb, "For Each Line in " + baseGridNode.ResolveControlName("Grid"));

				// No If is written in this method, so the EndIf below relies on this call emitting
				// the key-matching condition against SelectedItem.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.ResolveVariableName("SelectedItem"));

				AppendLine(sb, "&" + baseGridNode.ResolveVariableName("SelectedItem") + ".IsSelected = False");
				// Exit leaves the line loop after the first line that matches, so each selected
				// item is cleared at most once per outer pass.
				AppendLine(sb, "Exit");
				AppendLine(sb, "EndIf");
				AppendLine(sb, "EndFor");
				AppendLine(sb, "EndFor");
			}
		}

		/// <summary>
		/// With the "AllSelectedRows" scope, SelectedItems is assigned AllSelectedItems directly.
		/// Otherwise it starts empty, and a selected item is added only when one of the grid's
		/// lines matches its keys.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				AppendLine(sb, "&" + baseGridNode.ResolveVariableName("SelectedItems") + " = &" + baseGridNode.ResolveVariableName("AllSelectedItems"));
			}
			else
			{
				AppendLine(sb, "&" + baseGridNode.ResolveVariableName("SelectedItems") + " = new()");
				AppendLine(sb, "For &" + baseGridNode.ResolveVariableName("SelectedItem") + " in &" + baseGridNode.ResolveVariableName("AllSelectedItems"));
				AppendLine(sb, "For Each Line in " + baseGridNode.ResolveControlName("Grid"));

				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.ResolveVariableName("SelectedItem"));

				AppendLine(sb, "&" + baseGridNode.ResolveVariableName("SelectedItems") + ".Add(&" + baseGridNode.ResolveVariableName("SelectedItem") + ")");
				// Exit after Add keeps an item from being added again when several grid lines
				// match the same keys.
				AppendLine(sb, "Exit");
				AppendLine(sb, "EndIf");
				AppendLine(sb, "EndFor");
				AppendLine(sb, "EndFor");
			}
		}
	}
}

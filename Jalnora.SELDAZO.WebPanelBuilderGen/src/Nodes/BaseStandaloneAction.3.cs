/*
 * Builds the source text for the methods that a standalone action node generates: row positioning
 * in a grid, the confirmation helpers, the help comments for the user subroutine, and the main
 * event. The class attributes bind method names such as SetRowPosition, ConfirmNo and Event to
 * templates, and the implementer attributes link those names to the Generate methods below. Each
 * Generate method returns null when nothing should be emitted for its method. The grid-based
 * methods find the enclosing BaseGridNode and append loop lines to a StringBuilder. The two public
 * static helpers write the multi-row selection loops for whichever grid node they are given.
 */
using Jalnora.Architecture.Common.Properties;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Udm.Framework.RestoreStrategy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, @"'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, @"'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, @"'U_{InternalName}'", false)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, @"{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.EnumeratedActionControl, ControlVisibilityType_Enum.Private, @"{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{

		#region IMethodsGenerator Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// Returns null when the subroutine is not needed, so the grid parent is only looked up
			// when it will be used.
			if (!NeedSetRowPositionSubrutine) return null;
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();

			// The grid kind selects the condition source: attributes for a grid with a base table,
			// SDT variables for an SDT grid, and plain grid variables for any other kind.
			if (baseGridNode.GridDisplayType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// Only attributes flagged for export add a condition. The conditions are joined
				// with " and ", so the conditions X and Y give the line "If X and Y".
				IEnumerable<string> conditions = from gridAtt in baseGridNode.GridAttributes where gridAtt.NeedExportSetRowPositionCode select gridAtt.AttributeIDWithLevelForOneRowGrid;
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("For Each line in " + baseGridNode.Name + "Grid");
				sb.AppendLine("If " + String.Join(" and ", conditions.ToArray()));
				// The lines for the user event go between the If and its closing lines, so they
				// run only on the matching grid line.
				DoUserEvent(sb);
				// Only the base-table branch emits Exit. It stops at the first matching line,
				// while the other two branches keep scanning the remaining lines.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			else if (baseGridNode.GridDisplayType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// The cast happens after the filter. It runs lazily when ToArray enumerates, so
				// only flagged items have to be SDTVariableNode, and a flagged item of another
				// type throws there.
				IEnumerable<string> sdtConditions = baseGridNode.GridSDTVariables.Where(gridSDTVar => gridSDTVar.NeedExportSetRowPositionCode).Cast<SDTVariableNode>().Select(gridSDTVar => gridSDTVar.VariableIDWithLevelForOneRowSDT);
				StringBuilder sb3 = new StringBuilder();
				sb3.AppendLine("For Each line in " + baseGridNode.Name + "Grid");
				sb3.AppendLine("If " + String.Join(" and ", sdtConditions.ToArray()));
				DoUserEvent(sb3);
				sb3.AppendLine("EndIf");
				sb3.AppendLine("EndFor");
				return sb3.ToString();
			}
			else
			{
				// Plain grid variables use the same one-row SDT identifier as the SDT branch.
				IEnumerable<string> conditions2 = from gridVar in baseGridNode.GridVariables where gridVar.NeedExportSetRowPositionCode select gridVar.VariableIDWithLevelForOneRowSDT;
				StringBuilder sb2 = new StringBuilder();
				sb2.AppendLine("For Each line in " + baseGridNode.Name + "Grid");
				sb2.AppendLine("If " + String.Join(" and ", conditions2.ToArray()));
				DoUserEvent(sb2);
				sb2.AppendLine("EndIf");
				sb2.AppendLine("EndFor");
				return sb2.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// Emitted only for conditional confirmation when the flag is also set. The body is
			// just a placeholder comment line.
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = ReferenceUtility.GetWebFormNode(this) as WebFormNode;
				// Two commented-out sample assignments, for the confirmation flag and the message,
				// are followed by one live line that sets the confirmation-required variable to
				// True. All three lines are joined with CRLF, and the variable names come from the
				// web form node.
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", WebFormVariable.ConfirmationRequired(webFormNode), WebFormVariable.ConfirmMessage(webFormNode)) + string.Format("\r\n&{0} = True", WebFormVariable.ConfirmationRequired(webFormNode));
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();

			// The grid is looked up at most two levels up: direct parent, or the parent of an
			// ActionsNode or ActionGroupNode. If none matches, baseGridNode stays null and no
			// helper code is generated.
			BaseGridNode baseGridNode = null;
			if (GetParent() is BaseGridNode)
				baseGridNode = GetParent() as BaseGridNode;
			else if (GetParent() is ActionsNode)
			{
				if (((ActionsNode)GetParent()).GetParent() is BaseGridNode)
					baseGridNode = ((ActionsNode)GetParent()).GetParent() as BaseGridNode;
			}
			else if (GetParent() is ActionGroupNode)
			{
				if (((ParametrizedPartGroupNode)GetParent()).GetParent() is BaseGridNode)
					baseGridNode = ((ParametrizedPartGroupNode)GetParent()).GetParent() as BaseGridNode;
			}

			if (baseGridNode == null)
				return null;

			// Single selection only lists the selected-item names. Multi-row selection uses
			// iterator-style comments for a deprecated grid, and otherwise a header, the names and
			// all grid variables and attributes.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
			}
			else
			{
				if (IsDeprecatedGrid(baseGridNode))
				{
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
				else
				{
					sbHelp.AppendLine("////	 Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);

					sbHelp.AppendLine("//		Specific User Code - You can use all grid variables and attributes");
					sbHelp.AppendLine(baseGridNode.GetAttributesVariablesForHelp());
				}
			}

			return sbHelp.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// Names of items whose selected item is generated are written at most
			// maxVariablesPerLine to a line, each line prefixed by "////" and two tabs. For
			// example, with 3 per line and four such items a, b, c and d, the output is "a, b, c"
			// on one line and "d" on the next.
			int lineCount = 0;
			foreach (IGridItem item in baseGridNode.GridItems)
			{
				if (item.IsSelectedItemGenerated())
				{
					lineCount++;
					if (lineCount == 1)
						sbHelp.Append("////		" + item.GetNameWithAmpersand());
					else
						sbHelp.Append(", " + item.GetNameWithAmpersand());
					if (lineCount == maxVariablesPerLine)
					{
						lineCount = 0;
						sbHelp.AppendLine();
					}
				}
			}
			// Ends a partly filled last line. If no item qualified, lineCount is 0 and nothing at
			// all is appended.
			if (lineCount != 0)
				sbHelp.AppendLine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			// Every emitted line is a comment. It outlines a reset, a first fetch and a loop while
			// the has-next variable is True, with the next fetch inside the loop.
			sbHelp.AppendLine("// Do " + baseGridNode.ResetMultirowIterator);
			sbHelp.AppendLine("// Do " + baseGridNode.GetNextMultirowItem);
			sbHelp.AppendLine("// Do While &" + baseGridNode.MultiRowHasNext + " = True");
			sbHelp.AppendLine("//		<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//		Do " + baseGridNode.GetNextMultirowItem);
			sbHelp.AppendLine("// EndDo");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// A parent that is not an ActionsNode still reaches the check below when it is not a
			// LayoutContentNode either.
			ActionsNode actionsNode = GetParent() as ActionsNode;
			if (actionsNode == null)
			{
				// Under layout content the main event is always generated, whatever the action
				// type.
				if (GetParent() is LayoutContentNode)
				{
					return GenerateMainMethodContentForAction();
				}
			}

			// Without an ActionsNode parent, only Text actions get the event. Under an
			// ActionsNode, the event is generated only when the node reports this action as its
			// click action.
			if ((actionsNode == null && ActionType == ActionTypeEnum.Text) || 
				(actionsNode != null && actionsNode.IsClickAction(this)))
				return GenerateMainMethodContentForAction();

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The scope is compared with ordinal, case-sensitive string equality, so any other
			// value takes the per-line branch.
			if (rowSelectionScope == "AllSelectedRows")
			{
				// For the all-selected-rows scope, IsSelected is cleared on every item in the
				// all-selected collection without checking the grid.
				sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendLine("&" + baseGridNode.SelectedItem + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendLine("For Each Line in " + baseGridNode.GetGridVariableName());
				// The grid node appends the key-match If line, and the EndIf below closes it. Exit
				// then leaves the line scan after the first match, so each selected item is
				// cleared at most once.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
				sb.AppendLine("&" + baseGridNode.SelectedItem + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The same scope string rule applies as in AppendMainClearSelectedItems.
			if (rowSelectionScope == "AllSelectedRows")
			{
				// For the all-selected-rows scope, the whole all-selected collection is assigned
				// to the selected-items variable.
				sb.AppendLine("&" + baseGridNode.SelectedItems + " = &" + baseGridNode.AllSelectedItems);
			}
			else
			{
				// For other scopes, a new collection is built. Each selected item is added once,
				// and only if its keys match a line in the grid, because Exit leaves the inner
				// loop after the first match.
				sb.AppendLine("&" + baseGridNode.SelectedItems + " = new()");
				sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendLine("For Each Line in " + baseGridNode.GetGridVariableName());
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
				sb.AppendLine("&" + baseGridNode.SelectedItems + ".Add(&" + baseGridNode.SelectedItem + ")");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		#endregion
	}
}

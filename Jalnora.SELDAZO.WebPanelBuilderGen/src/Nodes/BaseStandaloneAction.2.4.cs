/*
 * Produces source-text snippets for a standalone action node: a row-positioning loop over its
 * grid, the conditional-confirmation helper and cancel subroutine, commented guidance for the user
 * subroutine, and the main event. Methods tagged with BaseDesignerNodeMethodImplementer are keyed
 * by a method name, most of which match a MethodDef declared on the class. A null result means no
 * code for that method. Text is built line by line in a StringBuilder. The static helpers emit
 * selected-item handling for a grid and pick their branch from a row-selection scope string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Framework.Integration;
using Jalnora.Common.Framework.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public String GenerateSetRowPositionCode()
		{
			// Without this flag no subroutine is emitted and null is returned.
			if (!NeedSetRowPositionSubrutine)
				return null;

			// The parent grid is dereferenced directly, so this method expects the action to sit
			// somewhere under a BaseGridNode.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			bool isBaseTableGrid = baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable;

			// Get the items that identify the row, depending on the grid type
			IEnumerable<string> keySubs;
			// The grid type decides where the row keys come from: key attributes for base-table
			// grids, key SDT variables for SDT grids, and key grid variables otherwise.
			if (isBaseTableGrid)
				keySubs = baseGridNode.GridAttributes.Where(attr => attr.InKey).Select(attr => attr.Name);
			else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				keySubs = baseGridNode.GridSDTVariables.Where(variable => variable.InKey).Cast<SDTVariableNode>().Select(variable => variable.Name);
			else
				keySubs = baseGridNode.GridVariables.Where(variable => variable.InKey).Select(variable => variable.Name);

			StringBuilder sbEvent = new StringBuilder();
			sbEvent.AppendLine("For Each line in " + EvalControl(GetParent<BaseGridNode>(), "Grid"));
			// Key names are simply joined, so keys A and B give "If A and B"; with no keys the
			// line is just "If ".
			sbEvent.AppendLine("If " + String.Join(" and ", keySubs.ToArray()));
			DoUserEvent(sbEvent);
			// Exit is added only for base-table grids, so the loop stops at the first matching
			// line; other grid types run the user event for every matching line.
			if (isBaseTableGrid)
				sbEvent.AppendLine("Exit");
			sbEvent.AppendLine("EndIf");
			sbEvent.AppendLine("EndFor");
			return sbEvent.ToString();
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public String GenerateConfirmNoSubroutineCode()
		{
			// Only conditional confirmation with the flag set gets a subroutine, and its body is a
			// single explanatory comment line.
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sbHelp = new StringBuilder();
				sbHelp.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sbHelp.ToString();
			}
			else
				return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public String GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = WebPanel.RootNode as WebFormNode;
				// Emits two commented-out sample assignments (flag and message), then one active
				// line setting the confirmation-required variable to True; names are resolved
				// against the web form root node.
				return String.Format("//&{0} = True\r\n//&{1} = \".........\"", Eval(webFormNode, "ConfirmationRequired"), Eval(webFormNode, "ConfirmMessage"))
					+ String.Format("\r\n&{0} = True", Eval(webFormNode, "ConfirmationRequired"));
			}
			return null;
		}

		/// <summary>
		/// Writes the names of visible grid items as "&amp;Name" entries, comma separated, starting
		/// a new commented line after every maxVariablesPerLine entries.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int variablesPerLine = 0;
			foreach (IGridItem item in baseGridNode.GridItems)
			{
				if (!item.Visible)
					continue;

				variablesPerLine++;
				if (variablesPerLine == 1)
					sbHelp.Append("////\t\t&" + item.Name);
				else
					sbHelp.Append(", &" + item.Name);

				// With a maximum of 3 and visible items A to E, the first line holds &A, &B, &C,
				// and the counter resets here; &D and &E go on the next line.
				if (variablesPerLine == maxVariablesPerLine)
				{
					variablesPerLine = 0;
					sbHelp.EndLine();
				}
			}

			// Closes a partly filled last line; with no visible items nothing is written at all.
			if (variablesPerLine > 0)
				sbHelp.EndLine();
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public String GenerateUserSubHelperCode()
		{
			BaseGridNode baseGridNode;
			StringBuilder sbHelp = new StringBuilder();
			// Help is produced only when the action is in the grid's ActionsNode, directly or
			// through an ActionGroupNode; in every other case an empty string, not null, is
			// returned.
			if ((Parent is ActionsNode && Parent.Parent is BaseGridNode)
				|| (Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode))
			{
				if (EffectiveRowSelection() != RowSelectionEnum.None)
				{
					if (Parent is ActionsNode)
						baseGridNode = Parent.Parent as BaseGridNode;
					else
						baseGridNode = Parent.Parent.Parent as BaseGridNode;

					// Single selection gets single-row guidance; multiple selection uses the
					// selected-items collection if the grid has one, and otherwise falls back to
					// the multirow iterator.
					if (EffectiveRowSelection() == RowSelectionEnum.Single)
					{
						baseGridNode.AppendSingleSelectionHelpCode(sbHelp);
						sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
						EvalReferences(baseGridNode, sbHelp);
					}
					else if (baseGridNode.HasSelectedItemsCollection)
					{
						baseGridNode.AppendSelectedItemsLoopStartHelpCode(sbHelp);
						sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
						PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
						baseGridNode.AppendSelectedItemsLoopEndHelpCode(sbHelp);
					}
					else
						GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
			}

			return sbHelp.ToString();
		}

		/// <summary>
		/// Appends commented helper code that iterates over the selected rows of the grid.
		/// </summary>
		/// <param name="sbHelp"></param>
		/// <param name="baseGridNode"></param>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			// Every emitted line is commented out, so this only shows the user how to reset the
			// iterator, fetch items and loop while more remain.
			sbHelp.AppendLine("// Do " + EvalMethod(baseGridNode, "ResetMultirowIterator"));
			sbHelp.AppendLine("// Do " + EvalMethod(baseGridNode, "GetNextMultirowItem"));
			sbHelp.AppendLine("// Do While &" + Eval(baseGridNode, "MultiRowHasNext") + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//\t\tDo " + EvalMethod(baseGridNode, "GetNextMultirowItem"));
			sbHelp.AppendLine("// EndDo");
		}

		#region Main method
		[BaseDesignerNodeMethodImplementer("Event")]
		public String GenerateMainMethodForAction()
		{
			// Null is returned for Enter events, for actions in groups when the web form uses
			// ThinDVC, for image or text actions in layout content, and for actions whose
			// ActionsNode is a reference.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (Parent is ActionGroupNode && (WebPanel.RootNode as WebFormNode).GenerationWebForm == WebFormGenerators_Enum.ThinDVC)
				return null;

			if (Parent is LayoutContentNode && (this.ActionType == ActionTypeEnum.Image || this.ActionType == ActionTypeEnum.Text))
				return null;

			ActionsNode actionsNode = Parent as ActionsNode;
			if (actionsNode != null && IsReference(actionsNode))
				return null;

			return GenerateMainMethodContentForAction();
		}

		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// "AllSelectedRows" clears IsSelected on every item; any other scope string clears
			// only items whose keys match a line of the grid.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("For &" + Eval(baseGridNode, "SelectedItem") + " in &" + Eval(baseGridNode, "AllSelectedItems"));
				sb.AppendLine("&" + Eval(baseGridNode, "SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine("For &" + Eval(baseGridNode, "SelectedItem") + " in &" + Eval(baseGridNode, "AllSelectedItems"));
				sb.AppendLine("For Each Line in " + EvalControl(baseGridNode, "Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)Eval(baseGridNode, "SelectedItem"));
				sb.AppendLine("&" + Eval(baseGridNode, "SelectedItem") + ".IsSelected = False");
				// Exit leaves the grid-line loop once the item has matched, so each selected item
				// is cleared at most once.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// "AllSelectedRows" copies the whole collection; any other scope rebuilds it from an
			// empty one, adding only the items that match a grid line.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + Eval(baseGridNode, "SelectedItems") + " = &" + Eval(baseGridNode, "AllSelectedItems"));
				return;
			}

			sb.AppendLine("&" + Eval(baseGridNode, "SelectedItems") + " = new()");
			sb.AppendLine("For &" + Eval(baseGridNode, "SelectedItem") + " in &" + Eval(baseGridNode, "AllSelectedItems"));
			sb.AppendLine("For Each Line in " + EvalControl(baseGridNode, "Grid"));
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)Eval(baseGridNode, "SelectedItem"));
			sb.AppendLine("&" + Eval(baseGridNode, "SelectedItems") + ".Add(&" + Eval(baseGridNode, "SelectedItem") + ")");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
		#endregion
	}
}

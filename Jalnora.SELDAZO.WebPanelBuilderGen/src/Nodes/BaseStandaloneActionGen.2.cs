/*
 * Static helpers that write generated grid-selection code into a StringBuilder for an action's
 * main method. Both branch on the row selection scope. "AllSelectedRows" works over the whole
 * AllSelectedItems collection. Any other value limits the work to selected items whose keys match
 * a line of the grid, using nested loops and Exit after the first match.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilder.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilder.GridNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public abstract partial class BaseStandaloneAction
	{
		#region Main Method

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The comparison is exact and case-sensitive, so any other spelling takes the per-line
			// branch. A null scope throws.
			if (rowSelectionScope.Equals("AllSelectedRows"))
			{
				// Clears the IsSelected flag on every stored selected item.
				sb.IndentAppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.IndentAppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				sb.IndentAppendLine("EndFor");
			}
			else
			{
				// Each selected item is checked against the grid's lines, and it is cleared only
				// if a line's keys match. Items with no matching line stay selected.
				sb.IndentAppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.IndentAppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
				// The key-match condition opens the block that the EndIf below closes, so the
				// order of these appended lines must be kept.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
				sb.IndentAppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				sb.IndentAppendLine("Exit");
				sb.IndentAppendLine("EndIf");
				sb.IndentAppendLine("EndFor");
				sb.IndentAppendLine("EndFor");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope.Equals("AllSelectedRows"))
			{
				// In this branch SelectedItems is set to the AllSelectedItems collection as a
				// whole.
				sb.IndentAppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = &" + baseGridNode.GetVariableName("AllSelectedItems"));
			}
			else
			{
				// SelectedItems is reset to a new collection before items are added. Each item is
				// added at most once, because Exit leaves the line loop after the first matching
				// line.
				sb.IndentAppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = new()");
				sb.IndentAppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.IndentAppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
				sb.IndentAppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
				sb.IndentAppendLine("Exit");
				sb.IndentAppendLine("EndIf");
				sb.IndentAppendLine("EndFor");
				sb.IndentAppendLine("EndFor");
			}
		}

		#endregion
	}
}

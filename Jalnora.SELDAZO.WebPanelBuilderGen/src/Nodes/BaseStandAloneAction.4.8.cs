/*
 * Generates script text for actions that work on a grid's selected rows, appending lines to a
 * caller-supplied StringBuilder. The class attributes declare the variables, events, subroutines
 * and control that a standalone action exposes, with names built from the node's internal name.
 * The two static helpers take the same grid node and row selection scope. The first builds the
 * SelectedItems collection. The second clears the IsSelected flag on the same set of items.
 */
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Implicit, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Implicit, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	public abstract class BaseStandaloneAction : NoSkipAction
	{
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// With "AllSelectedRows", the whole AllSelectedItems collection is copied at once.
			// Otherwise only items whose keys match a line currently in the grid are kept.
			if (rowSelectionScope.EQ("AllSelectedRows"))
			{
				sb.AppendLine($"&{baseGridNode.SelectedItems} = &{baseGridNode.AllSelectedItems}");
			}
			else
			{
				sb.AppendLine($"&{baseGridNode.SelectedItems} = new()");
				sb.AppendLine($"For &{baseGridNode.SelectedItem} in &{baseGridNode.AllSelectedItems}");
				sb.AppendLine($"For Each Line in {baseGridNode.Grid}");

				// This call writes the opening If of the key-match test. The EndIf appended below
				// closes it, so the two must stay paired.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);

				sb.AppendLine($"&{baseGridNode.SelectedItems}.Add(&{baseGridNode.SelectedItem})");
				// Exit leaves the grid line loop after the first match, so each selected item is
				// added at most once.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				// There are two EndFor lines, one for each For emitted above. Their order must
				// mirror the For order or the generated script will not nest.
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The scope test mirrors AppendMainMethodMultipleSelectionScopeCode, so the flags
			// cleared here are on the same items that method collected.
			if (rowSelectionScope.EQ("AllSelectedRows"))
			{
				sb.AppendLine($"For &{baseGridNode.SelectedItem} in &{baseGridNode.AllSelectedItems}");
				sb.AppendLine($"&{baseGridNode.SelectedItem}.IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine($"For &{baseGridNode.SelectedItem} in &{baseGridNode.AllSelectedItems}");
				sb.AppendLine($"For Each Line in {baseGridNode.Grid}");

				// Only items matching a current grid line are deselected. Selected items with no
				// matching line keep IsSelected set.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);

				sb.AppendLine($"&{baseGridNode.SelectedItem}.IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}

/*
 * Emits source text for standalone actions that fills a grid's selected-items collection before
 * the action runs. The class attributes declare the control, methods and variables that each
 * action exposes, while the static helper appends the generated statements to a shared
 * StringBuilder. All generated names are built through the grid node's Prefix.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using SELDAZO = Jalnora.SELDAZO;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The string templates use the {InternalName} placeholder.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.None, ControlVisibilityType_Enum.HiddenProperty_on_not_in_use, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.HiddenProperty_and_optional, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenProperty_and_optional, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Shown_in_folding, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Shown_in_folding, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenProperty_and_optional, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.HiddenProperty_and_optional, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction
	{
		/// <summary>
		/// Appends statements that assign the prefixed SelectedItems variable, either from every
		/// selected item or only from those that match a row of the grid.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Any value other than this exact string, including null, takes the filtering branch.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.Prefix("SelectedItems") + " = &" + baseGridNode.Prefix("AllSelectedItems"));
			}
			else
			{
				// The emitted code resets the collection, then adds only those items in
				// AllSelectedItems whose keys match some grid line.
				sb.AppendLine("&" + baseGridNode.Prefix("SelectedItems") + " = new()");
				sb.AppendLine("For &" + baseGridNode.Prefix("SelectedItem") + " in &" + baseGridNode.Prefix("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.Prefix("Grid"));
				// This emits the If that opens the key comparison, which the EndIf appended below
				// closes.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.Prefix("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.Prefix("SelectedItems") + ".Add(&" + baseGridNode.Prefix("SelectedItem") + ")");
				// Leaving the line loop after the first match keeps a selected item from being
				// added once per matching line.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}

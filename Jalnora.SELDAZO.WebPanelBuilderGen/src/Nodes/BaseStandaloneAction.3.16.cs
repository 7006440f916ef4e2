/*
 * Emits script text into a StringBuilder that fills a grid node's selected-items variable for an
 * action. The row-selection scope string decides whether every selected item is copied at once or
 * each selected item is kept only when it matches a grid line by key.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The comparison is ordinal and case-sensitive, so any other value, including null,
			// takes the filtering branch.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.SelectedItems + " = &" + baseGridNode.AllSelectedItems);
			}
			else
			{
				// The filtered collection starts empty, then an outer loop over all selected items
				// wraps an inner loop over grid lines.
				sb.AppendLine("&" + baseGridNode.SelectedItems + " = new()");
				sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendLine("For Each Line in " + baseGridNode.Grid);
				// Opens the If that EndIf closes below; the grid node builds its key-match
				// condition against the current selected item.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
				sb.AppendLine("&" + baseGridNode.SelectedItems + ".Add(&" + baseGridNode.SelectedItem + ")");
				// Exit is emitted inside the matching If, ending the grid-line scan at the first
				// match.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}

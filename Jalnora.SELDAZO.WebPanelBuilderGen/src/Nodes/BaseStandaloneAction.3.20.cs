/*
 * Emits generated-language source text that fills a grid node's selected-items collection from its
 * all-selected-items collection, based on a row selection scope string. The one static helper
 * writes into a StringBuilder the caller supplies, and takes every variable name from the grid
 * node.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDefAttribute("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.InControls, "{InternalName}", true)]
	[VariableDefAttribute("Action", VariableVisibilityType_Enum.InEventEnd, "{InternalName}_Action", true)]
	[VariableDefAttribute("Activity")]
	[MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.InEventMethods, "'E_{InternalName}'", true)]
	[MethodDefAttribute("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.InEventEnd, "'U_{InternalName}'", false)]
	[MethodDefAttribute("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.InEventMethods, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InEventMethods, "&{InternalName}_Action.Click", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.InEventEnd, "'U_ConfirmNo({InternalName})'", false)]
	public abstract class BaseStandaloneAction : NoSkipAction, IInitialize, IBaseDesignerNode, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Only the exact string "AllSelectedRows" takes the direct assignment; any other
			// value, including null, falls through to the filtering loops.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.GetSelectedItemsVariableName() + " = &" + baseGridNode.GetAllSelectedItemsVariableName());
			}
			else
			{
				// The collection is reset, then rebuilt by an outer loop over the selected items
				// and an inner loop over the grid lines.
				sb.AppendLine("&" + baseGridNode.GetSelectedItemsVariableName() + " = new()");
				sb.AppendLine("For &" + baseGridNode.GetSelectedItemVariableName() + " in &" + baseGridNode.GetAllSelectedItemsVariableName());
				sb.AppendLine("For Each Line in " + baseGridNode.GetGridVariableName());
				// This helper writes the opening If that compares the grid's key values with the
				// current item; the EndIf below closes it.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetSelectedItemVariableName());
				sb.AppendLine("&" + baseGridNode.GetSelectedItemsVariableName() + ".Add(&" + baseGridNode.GetSelectedItemVariableName() + ")");
				// Exit stops the row scan at the first matching line, so each item is added at
				// most once.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}

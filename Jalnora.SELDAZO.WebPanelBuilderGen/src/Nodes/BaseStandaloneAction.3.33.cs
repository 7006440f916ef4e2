/*
 * Builds text for a grid action in a generated dynamic language, where the attributes declare the
 * control, variables and methods this action contributes, with names built from its internal name.
 * The static helper writes the code that fills the grid's selected-items collection before the
 * main action runs, either by copying the full selection or by rebuilding it from matching grid
 * lines.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("UserSub", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'")]
	[MethodDef("SetRowPosition", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract class BaseStandaloneAction : NoSkipAction
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The exact, case-sensitive match picks the copy branch; any other scope, null
			// included, rebuilds the collection.
			if (string.Equals(rowSelectionScope, "AllSelectedRows"))
			{
				sb.AppendDynamicLine("&" + baseGridNode.SelectedItems + " = &" + baseGridNode.AllSelectedItems);
			}
			else
			{
				// A fresh collection is emitted first so the loop below adds to an empty one.
				sb.AppendDynamicLine("&" + baseGridNode.SelectedItems + " = new()");
				sb.AppendDynamicLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendDynamicLine("For Each Line in " + baseGridNode.Grid);
				// Emits an If comparing the current line's keys with the selected item, closed by
				// the EndIf below.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
				sb.AppendDynamicLine("&" + baseGridNode.SelectedItems + ".Add(&" + baseGridNode.SelectedItem + ")");
				// Sits inside the If, after the Add, so the line scan stops at the first match.
				sb.AppendDynamicLine("Exit");
				sb.AppendDynamicLine("EndIf");
				sb.AppendDynamicLine("EndFor");
				sb.AppendDynamicLine("EndFor");
			}
		}
	}
}

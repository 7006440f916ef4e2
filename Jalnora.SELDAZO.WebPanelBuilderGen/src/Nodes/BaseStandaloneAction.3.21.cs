/*
 * Declares through attributes the control, methods and variables a standalone action node
 * contributes, and provides a static helper that emits script text to fill a grid's selected-items
 * collection. The helper appends lines to a caller-supplied StringBuilder: for the
 * "AllSelectedRows" scope it assigns the whole collection, and otherwise it rebuilds the
 * collection from selected entries whose keys match a grid line.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
 
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Triggerable, "{InternalName}", true)]
	//Generate User sub with the same name as control name.
	[MethodDef("UserSub", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition",MethodType_Enum.User,MethodVisibilityType_Enum.Triggerable,"'E_SetRowPosition({InternalName})'", true)]
	
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Triggerable, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Triggerable, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]

	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Any other scope value, null included, falls through to the matching loops below.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine($"&{baseGridNode.SelectedItems} = &{baseGridNode.AllSelectedItems}");
				return;
			}

			// The collection is reset first so it ends up holding only selected items matched
			// against a grid line.
			sb.AppendLine($"&{baseGridNode.SelectedItems} = new()");
			sb.AppendLine($"For &{baseGridNode.SelectedItem} in &{baseGridNode.AllSelectedItems}");
			sb.AppendLine($"For Each Line in {baseGridNode.Grid}");

			var keyMatchSdtValueExpression = baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection();
			// This writes the opening If that compares the current selected item's keys with the
			// current grid line, and the EndIf below closes it.
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, keyMatchSdtValueExpression, baseGridNode.SelectedItem);

			sb.AppendLine($"&{baseGridNode.SelectedItems}.Add(&{baseGridNode.SelectedItem})");
			// Exit is emitted after the Add so that scanning stops at the first matching line and
			// each selected item is added at most once.
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
	}
}

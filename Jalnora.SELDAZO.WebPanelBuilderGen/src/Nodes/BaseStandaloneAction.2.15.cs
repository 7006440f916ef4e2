/*
 * Writes generated source text into a StringBuilder that fills a grid node's selected-items
 * variable, depending on the requested row selection scope; the attributes tie the abstract node
 * to templated member names built from InternalName.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Void, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Void, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Only the exact string "AllSelectedRows" copies the whole collection; any other
			// value, null included, takes the filtering branch.
			if(rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.GetNodePropertyValue("SelectedItems") + " = &" + baseGridNode.GetNodePropertyValue("AllSelectedItems"));
			}
			else
			{
				// The selected-items variable is reset first, so the loops below only ever add to
				// an empty collection.
				sb.AppendLine("&" + baseGridNode.GetNodePropertyValue("SelectedItems") + " = new()");
				
				// Nested loops: each item from the full selection is checked against each grid
				// line.
				sb.AppendLine("For &" + baseGridNode.GetNodePropertyValue("SelectedItem") + " in &" + baseGridNode.GetNodePropertyValue("AllSelectedItems"));
				
				sb.AppendLine("For Each Line in " + baseGridNode.GetNodePropertyValueAsString("Grid"));
				
				// The helper writes the opening If that compares the line's keys with the current
				// item; the EndIf below closes it.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetNodePropertyValue("SelectedItem"));
				
				sb.AppendLine("&" + baseGridNode.GetNodePropertyValue("SelectedItems") + ".Add(&" + baseGridNode.GetNodePropertyValue("SelectedItem") + ")");
				// Leaving the line loop after the first match keeps each item from being added
				// more than once.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				
				sb.AppendLine("EndFor");
				
				// The two EndFor lines close the inner and then the outer loop, in nesting order.
				sb.AppendLine("EndFor");
			}
		}
	}
}

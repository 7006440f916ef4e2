/*
 * Appends generated source lines that fill a grid node's SelectedItems variable for a standalone
 * action. It either copies every selected item, or keeps only the items whose keys match a line of
 * the grid. The attributes on the abstract class declare control, method and variable templates
 * keyed by {InternalName}.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region ActionControlDefAttribute
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Class, "{InternalName}", true)]
	#endregion
	#region Methods
	[MethodDef("SetRowPosition", MethodType_Enum.Custom, MethodVisibilityType_Enum.Class, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Class, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Custom, MethodVisibilityType_Enum.Event, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Custom, MethodVisibilityType_Enum.Event, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Class, "'E_{InternalName}'", true)]
	#endregion
	#region ActionNodeVariableDefAttribute
	[VariableDef("Action", VariableVisibilityType_Enum.Class, "{InternalName}_Action", true)]
	#endregion
	public abstract class BaseStandaloneAction : NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, String rowSelectionScope)
		{
			// This is an ordinal, case-sensitive comparison. Any other value, including null,
			// takes the filtering path below.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = &" + baseGridNode.GetVariableName("AllSelectedItems"));
				// Returning here keeps the filtering loop out of the output.
				return;
			}

			// The collection is reset first so that only items matched below end up in it.
			sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = new()");
			sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
			sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
			// The helper's condition sits between the loop headers and the Add, and the EndIf
			// below closes it.
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
			sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
			// Exit is emitted right after the Add, so matching stops at the first matching grid
			// line for each item.
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
	}
}

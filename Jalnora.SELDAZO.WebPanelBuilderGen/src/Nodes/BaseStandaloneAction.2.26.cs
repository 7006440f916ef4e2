/*
 * Builds generated script text for a standalone action bound to a grid, appending lines to a
 * caller-supplied StringBuilder. The class attributes declare the control, variables and methods
 * produced per node, with names templated on its InternalName. The static helper writes the
 * statements that fill the grid's SelectedItems variable from AllSelectedItems according to the
 * row selection scope.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Text;

	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common.UDMExtensions;

	[ControlDef("ActionControl", ControlType_Enum.Managed, ControlVisibilityType_Enum.Designer, "{InternalName}", true)]
	[VariableDef(nameof(VariableDefinition_Generation.Action), VariableVisibilityType_Enum.Private, "{InternalName}_Action",
		true)]
	[MethodDef(nameof(MethodDefinition_Generation.UserSub),
		MethodType_Enum.Subroutine,
		MethodVisibilityType_Enum.Subroutine,
		"'U_{InternalName}'", false)]
	[MethodDef(nameof(MethodDefinition_Generation.ConfirmNo),
		MethodType_Enum.Subroutine,
		MethodVisibilityType_Enum.Subroutine,
		"'U_ConfirmNo({InternalName})'", false)]
	[MethodDef(nameof(MethodDefinition_Generation.Event),
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Event,
		"'E_{InternalName}'", true)]
	[MethodDef(nameof(MethodDefinition_Generation.ClickEvent),
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Event,
		"&{InternalName}_Action.Click", true)]
	[MethodDef(nameof(MethodDefinition_Generation.SetRowPosition),
		MethodType_Enum.Subroutine,
		MethodVisibilityType_Enum.Event,
		"'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]

	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Writes either a single assignment or a nested loop; variable and control names come from
		/// the grid node, so the emitted text depends on its naming.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItems")} = &{baseGridNode.GetVariableName("AllSelectedItems")}");
				return;
			}

			// Any scope other than "AllSelectedRows" starts from an empty collection and keeps
			// only selected items that match some grid line.
			sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItems")} = new()");
			// FOR
			sb.AppendLine($"For &{baseGridNode.GetVariableName("SelectedItem")} in &{baseGridNode.GetVariableName("AllSelectedItems")}");
			// FOR EACH
			sb.AppendLine($"For Each Line in {baseGridNode.GetControlName("Grid")}");
			// Emits the opening If that compares the current line's keys with SelectedItem; the
			// EndIf below closes it.
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb,
				baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
			sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItems")}.Add(&{baseGridNode.GetVariableName("SelectedItem")})");
			// Leaving the line loop after the first match adds each selected item at most once.
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			// ENDFOR
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
	}
}

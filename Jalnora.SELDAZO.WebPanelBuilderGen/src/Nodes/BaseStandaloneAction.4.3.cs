/*
 * Defines part of an abstract action node that emits script text for a grid's selected rows. The
 * class attributes declare the control, events, subroutines and variables the node produces, named
 * from templates that fill in {InternalName}. The static helper writes lines into a StringBuilder
 * that set the grid's SelectedItems variable, either by copying every selected item or by keeping
 * only items whose keys match a line of the grid.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Trace;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
[ControlDef("ActionControl", ControlType_Enum.Basic, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
[VariableDef("Activity")]
[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
{
 [MethodImpl(MethodImplOptions.NoInlining)]
  public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
  {
    // The match is exact and case-sensitive; any other scope, including null, takes the filtering
    // path below.
    if (rowSelectionScope == "AllSelectedRows")
    {
      sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = &" + baseGridNode.GetVariableName("AllSelectedItems"));
      return;
    }
    // Starting from a new empty collection keeps items from an earlier run out of the result.
    sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = new()");
    sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
    sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
    // The EndIf emitted below closes the If that this call writes, so the two must stay paired.
    baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableName("SelectedItem"));
    sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
    // Exit stops scanning grid lines after the first match, so each selected item is added at most
    // once.
    sb.AppendLine("Exit");
    sb.AppendLine("EndIf");
    sb.AppendLine("EndFor");
    sb.AppendLine("EndFor");
  }
}
}

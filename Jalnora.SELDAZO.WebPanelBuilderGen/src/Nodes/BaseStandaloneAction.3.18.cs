/*
 * Builds generated procedural source text for standalone actions on a grid node. The abstract
 * class uses attributes to declare the variables, methods and control each action exposes. Its
 * static helper appends code to a caller's StringBuilder that fills the grid's SelectedItems
 * variable according to the row selection scope.
 */
using System;
using System.Text;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Helpers.Wizard;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.WebPanelBuilder;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.WebPanelBuilder.Common.Enums;
using Jalnora.Genexus.WebPanelBuilder.Generator;
using Jalnora.Genexus.Common.Objects.Procedural;
using Jalnora.Architecture.Common.Collections;
using System.Windows.Forms;
using Jalnora.Genexus.Common.Interfaces.SD;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each attribute's template is expanded with the node's InternalName; for a node named Save,
	/// the Action variable becomes Save_Action and ClickEvent binds to &amp;Save_Action.Click.
	/// </summary>
	[VariableDef("Activity")]
	[MethodDef("SetRowPosition", MethodType_Enum.Static, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Assignment, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction
	{
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // Only the exact string "AllSelectedRows" takes this shortcut; any other value,
            // including null, falls through to the per-row filtering below.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine($"&{baseGridNode.SelectedItems} = &{baseGridNode.AllSelectedItems}");
                return;
            }
            // Creating a new collection first makes the emitted code start from empty, so items
            // from an earlier run are not kept.
            sb.AppendLine($"&{baseGridNode.SelectedItems} = new()");            
            sb.AppendLine($"For &{baseGridNode.SelectedItem} in &{baseGridNode.AllSelectedItems}");
            // For each selected item, grid lines are scanned and the item is added when a line's
            // keys match it; Exit stops the scan at the first match, so an item is added at most
            // once.
            sb.AppendLine($"For Each Line in {baseGridNode.Grid}");

            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
            sb.AppendLine($"&{baseGridNode.SelectedItems}.Add(&{baseGridNode.SelectedItem})");
            sb.AppendLine("Exit");
            // EndIf and the two EndFor lines close, innermost first, the condition and the two
            // loops opened above.
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }
    }
}

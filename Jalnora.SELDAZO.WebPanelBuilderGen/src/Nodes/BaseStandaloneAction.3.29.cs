/*
 * Writes generated source text into a StringBuilder so that a grid node's selected-items
 * collection gets filled. It either copies every selected item or keeps only the items whose keys
 * match a grid line. The class attributes declare the subroutines, events, variables and button
 * control that this action contributes, with names built from its InternalName.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilder.Nodes;
using Jalnora.Udm.Framework;
using Jalnora.WebPanelBuilder.Common;
using Jalnora.WebPanelBuilder.Common.Design;
using Jalnora.WebPanelBuilder.Project;
using Jalnora.WebPanelBuilderGen.Generator;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each template puts the action's InternalName into a member name, so an action named Save
    /// yields the subroutine 'U_Save' and the button Save.
    /// </summary>
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.PrivateNested, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNested, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNested, "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateNested, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateNested, "'E_SetRowPosition({InternalName})'", true)]
    public abstract class BaseStandaloneAction: NoSkipAction, IMethodsGenerator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainMethodMultipleSelectionScopeCode(System.Text.StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // The comparison is exact and case-sensitive, so any other scope value, null included,
            // takes the filtering branch.
            if (rowSelectionScope == "AllSelectedRows")
                sb.AppendLine("&" + baseGridNode.SelectedItems + " = &" + baseGridNode.AllSelectedItems);
            else
            {
                // The target collection is reset first, so only matches found by the loops below
                // end up in it.
                sb.AppendLine("&" + baseGridNode.SelectedItems + " = new()");
                // The outer loop visits each selected item, and the inner loop scans the grid
                // lines for one whose keys match it.
                sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
                sb.AppendLine("For Each Line in " + baseGridNode.Grid);
                // This emits the opening If that compares the grid line's key values with the
                // current selected item.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
                sb.AppendLine("&" + baseGridNode.SelectedItems + ".Add(&" + baseGridNode.SelectedItem + ")");
                // The emitted Exit sits inside the If, directly after the Add, so it runs only on
                // a matching line.
                sb.AppendLine("Exit");
                // The closers come in reverse order of the openers: the If first, then the grid
                // loop, then the selected-items loop.
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }
    }
}

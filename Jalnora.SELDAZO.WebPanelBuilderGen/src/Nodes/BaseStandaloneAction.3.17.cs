/*
 * Emits generated source lines into a StringBuilder that fill a grid's selected-items collection
 * before an action runs. The abstract action class declares, through attributes, its variables,
 * control and methods, each with a name template built from {InternalName}. The static helper's
 * output depends only on the scope string passed in and on names read from the grid node.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Outputs;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParse;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Validator;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.UI;
using Jalnora.Architecture.UI.Framework.Manager;
using Jalnora.Architecture.UI.Framework.Output;
using System.Windows.Forms;
using System.Drawing.Design;

using LanviRa.ResourceAccessor;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Hidden, @"'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, @"'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, @"'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, @"&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, @"'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Hidden, @"{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
                [MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(System.Text.StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Only the exact string "AllSelectedRows" takes the copy branch; any other value, null
			// included, takes the filtering branch.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendOutputLine("&" + baseGridNode.Get("SelectedItems") + " = &" + baseGridNode.Get("AllSelectedItems"));
			}
			else
			{
				// The generated code resets the target collection, then keeps each selected item
				// whose keys match a grid line.
				sb.AppendOutputLine("&" + baseGridNode.Get("SelectedItems") + " = new()");
				sb.AppendOutputLine("For &" + baseGridNode.Get("SelectedItem") + " in &" + baseGridNode.Get("AllSelectedItems"));
				sb.AppendOutputLine("For Each Line in " + baseGridNode.GetName("Grid"));
				// The helper appends the condition comparing the current line's keys with the
				// selected item; the EndIf appended below closes it.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.Get("SelectedItem"));
				sb.AppendOutputLine("&" + (string)baseGridNode.Get("SelectedItems") + ".Add(&" + (string)baseGridNode.Get("SelectedItem") + ")");
				// Exit leaves the line scan after the first match, so each selected item is added
				// at most once.
				sb.AppendOutputLine("Exit");
				sb.AppendOutputLine("EndIf");
				//End loop
				sb.AppendOutputLine("EndFor");
				// Closes the outer loop over the selected items.
				sb.AppendOutputLine("EndFor");
			}
		}
	}
}

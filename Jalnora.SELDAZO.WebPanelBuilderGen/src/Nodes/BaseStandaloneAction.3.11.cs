/*
 * Generates source text for a standalone action node. The class attributes declare the control,
 * methods and variables the action contributes, each named by a template around {InternalName}.
 * The static helper writes the statements that fill a grid's selected-items collection for the
 * action's main method, using names supplied by the grid node.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Importer;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Services;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParser;
using Jalnora.SELDAZO.Common.UIEditors.SmartDevices;
using Jalnora.SELDAZO.Common.WebTransaction;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generators;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	/// <summary>
	/// Attributes marked External are exposed outside the node; UserSub and ConfirmNo are Internal.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.External, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.External, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Internal, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Internal, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.External, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Static

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Only the exact value "AllSelectedRows" copies the whole collection; any other value,
			// including null, takes the filtering branch.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.SelectedItems + " = &" + baseGridNode.AllSelectedItems);
			}
			else
			{
				// Builds a fresh collection by pairing each item in the all-selected collection
				// with the grid lines whose keys match it.
				sb.AppendLine("&" + baseGridNode.SelectedItems + " = new()");
				sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendLine("For Each Line in " + baseGridNode.Grid);
				// The grid node writes the If that compares the current line's key values against
				// the item's.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
				sb.AppendLine("&" + baseGridNode.SelectedItems + ".Add(&" + baseGridNode.SelectedItem + ")");
				// Exit stops scanning lines after the first match, so an item is added at most
				// once even if several lines match.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}			
		}
		#endregion
	}
}

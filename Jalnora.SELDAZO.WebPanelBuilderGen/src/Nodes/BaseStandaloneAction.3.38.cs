/*
 * Generates text for a standalone action node: commented help code for a user sub, and code that
 * collects or clears selected grid rows for the action's main event. The class attributes declare
 * methods, variables and a control with name templates, and the generator methods are tagged with
 * matching names ("UserSub", "Event"). Help code is produced only when the action sits in a grid's
 * actions node, directly or inside a combo, and its effective row selection is not None. The
 * static helpers take the grid node and a scope string and append nested loops over the grid's
 * selected-item variables.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner.UDM.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.SDT;
using Jalnora.SELDAZO.Common.Structures.Keys;
using Jalnora.Udm.Framework;
using WebPanelBCLLib;
using Jalnora.CM7.UDMTypeConverters;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Non Properties Generators

		#region HelpCode Methods

		/// <summary>
		/// Returns an empty string unless the action is under a grid's actions node (or a combo
		/// inside one) and row selection is not None; otherwise it picks one of three help layouts.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			const int MAX_VARIABLES_PER_LINE = 3;
			StringBuilder sbHelp = new StringBuilder();

			BaseGridNode baseGridNode = null;

			if ((Parent is ActionsNode) && (Parent.Parent is BaseGridNode))
			{
				if (EffectiveRowSelection() == RowSelectionEnum.None)
					return sbHelp.ToString();
			}
			else if ((Parent is ComboNode) && (Parent.Parent is ActionsNode) && (Parent.Parent.Parent is BaseGridNode))
			{
				if (EffectiveRowSelection() == RowSelectionEnum.None)
					return sbHelp.ToString();
			}
			else
			{
				return sbHelp.ToString();
			}

			// The checks above guarantee the grid node is two or three levels up, so this cast
			// does not yield null here.
			if (Parent is ActionsNode)
				baseGridNode = Parent.Parent as BaseGridNode;
			else
				baseGridNode = Parent.Parent.Parent as BaseGridNode;

			// Single selection wraps one comment line in the grid's single-selection frame;
			// multiple selection lists grid variables when the grid uses a selected-items
			// collection, and falls back to the iterator-style help otherwise.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				baseGridNode.AppendSingleSelectionHelpCodeStart(sbHelp);
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				baseGridNode.AppendSingleSelectionHelpCodeEnd(sbHelp);
			}
			else if (baseGridNode.UsesSelectedItemsCollection)
			{
				baseGridNode.AppendMultipleSelectionHelpCodeStart(sbHelp);
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sbHelp, baseGridNode, MAX_VARIABLES_PER_LINE);
				baseGridNode.AppendMultipleSelectionHelpCodeEnd(sbHelp);
			}
			else
			{
				GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
			}

			return sbHelp.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			const string commaAmpersand = ", &";
			const string helpForSelectedProperties = "////\t\t&";

			int numVariablesInLine = 0;

			foreach (IGridItem baseGridItem in baseGridNode.GridItems)
			{
				if (!baseGridItem.IsVariable)
					continue;

				numVariablesInLine++;
				if (numVariablesInLine == 1)
					sbHelp.Append(helpForSelectedProperties + baseGridItem.Name);
				else
					sbHelp.Append(commaAmpersand + baseGridItem.Name);

				// A full line is ended here and the counter restarts, so the next name starts a
				// new prefixed line.
				if (numVariablesInLine == maxVariablesPerLine)
				{
					sbHelp.AppendLine();
					numVariablesInLine = 0;
				}
			}

			// Ends a partial last line; when the count divides evenly the line was already ended,
			// so no blank line is added.
			if (numVariablesInLine != 0)
				sbHelp.AppendLine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}
		#endregion

		#region Main Method

		/// <summary>
		/// Returns null, meaning no method body, for Enter events, combo children, image or text
		/// actions in layout content, and filter actions; every other case delegates to the content
		/// generator.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (
				(EventType == EventTypeEnum.Enter) ||
				(Parent is ComboNode) ||
				((Parent is LayoutContentNode) && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text)) ||
				((Parent is ActionsNode) && ((ActionsNode)Parent).IsFilterAction))
				return null;

			return GenerateMainMethodContentForAction();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(),
					baseGridNode.GetVariableName("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				// Exit leaves the inner line loop after the first matching line, so each selected
				// item is handled at most once.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = &" + baseGridNode.GetVariableName("AllSelectedItems"));
			}
			else
			{
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = new()");
				sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		#endregion
		#endregion
	}
}

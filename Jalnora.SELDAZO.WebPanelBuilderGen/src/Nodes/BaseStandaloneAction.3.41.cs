/*
 * Builds generated comment templates and procedure code for a standalone action node, based on
 * where the node sits in the designer tree. The UserSub helper looks for an enclosing grid (grid,
 * then actions node, then this action, or with a combo node in between). When the action uses row
 * selection, it emits a commented template whose shape depends on single versus multiple selection
 * and on the help the grid provides. The Event implementer returns null for placements with no
 * main method and otherwise delegates to GenerateMainMethodContentForAction. Two static helpers
 * emit loops over the grid's AllSelectedItems, either taking every item or keeping only items that
 * match a grid line by key.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.WinForms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public String GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode baseGridNode = null;
			// Only these two tree shapes are accepted; any other placement returns an empty
			// string.
			if ((ParentNode is ActionsNode && ParentNode.ParentNode is BaseGridNode) ||
				(ParentNode is ComboNode && ParentNode.ParentNode is ActionsNode && ParentNode.ParentNode.ParentNode is BaseGridNode))
			{
				// With no effective row selection nothing is generated, so the result is also
				// empty.
				if (EffectiveRowSelection() != RowSelectionEnum.None)
				{
					if (ParentNode is ActionsNode)
					{
						baseGridNode = ParentNode.ParentNode as BaseGridNode;
					}
					else
					{
						baseGridNode = ParentNode.ParentNode.ParentNode as BaseGridNode;
					}

					// Single selection wraps one comment line in the grid's begin and end help.
					if (EffectiveRowSelection() == RowSelectionEnum.Single)
					{
						baseGridNode.AppendSingleSelectionHelpBegin(sbHelp);
						sbHelp.AppendLine("//		Specific User Code - You can use all grid variables and attributes");
						baseGridNode.AppendSingleSelectionHelpEnd(sbHelp);
					}
					else if (baseGridNode.HasMultipleSelectionHelp())
					{
						baseGridNode.AppendMultipleSelectionHelpBegin(sbHelp);
						sbHelp.AppendLine("////	 Specific User Code - You can use the following variables");
						// Visible grid variables are listed three per line inside the
						// multiple-selection template.
						PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
						baseGridNode.AppendMultipleSelectionHelpEnd(sbHelp);
					}
					else
					{
						// Grids without multiple-selection help fall back to the iterator-style
						// template.
						GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
					}
				}
			}

			return sbHelp.ToString();
		}

		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int variableCount;
			variableCount = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (!gridItem.Visible)
				{
					continue;
				}
				variableCount++;
				if (variableCount == 1)
				{
					sbHelp.Append("////		&" + gridItem.Name);
				}
				else
				{
					sbHelp.Append(", &").Append(gridItem.Name);
				}
				// Resetting the counter makes the next visible item open a new prefixed line.
				if (variableCount == maxVariablesPerLine){	// Line Wrap
					variableCount = 0;
					sbHelp.AppendLine();
				}
			}
			// Ends a partly filled last line; a full line already got its newline at the wrap.
			if (variableCount != 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Lines are joined with a leading "\r\n", so the text neither starts nor ends with a
		/// newline.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
			sbHelp.Append("\r\n//		<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//		Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}


		[BaseDesignerNodeMethodImplementer("Event")]
		public String GenerateMainMethodForAction()
		{
			// Enter events, combo children, image or text actions in layout content, and grid
			// action groups get no main method.
			if ((EventType == EventTypeEnum.Enter) || (ParentNode is ComboNode) ||
				 (ParentNode is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text)) ||
				 (ParentNode is ActionsNode && ((ActionsNode)ParentNode).IsGridActions))
				return null;

			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// For "AllSelectedRows" every item in AllSelectedItems is cleared; for any other scope
		/// only items matching a grid line by key are cleared.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, String rowSelectionScope)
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
				// The If opened here is closed by the EndIf appended below; Exit leaves the line
				// loop after the first match.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableName("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, String rowSelectionScope)
		{
			// The all-rows scope copies the whole collection and skips the key-matching loop.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = &" + baseGridNode.GetVariableName("AllSelectedItems"));
				return;
			}
			// The collection is recreated first, so earlier contents are not kept and each matched
			// item is added once.
			sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = new()");
			sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
			sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableName("SelectedItem"));
			sb.AppendLine("&" + (string)baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + (string)baseGridNode.GetVariableName("SelectedItem") + ")");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
	}
}

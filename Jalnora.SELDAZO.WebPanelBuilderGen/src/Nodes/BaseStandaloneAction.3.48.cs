/*
 * Generates source text for a standalone action node: a commented helper block for its user sub,
 * its main event, and code that works on the selected rows of its grid. The class attributes
 * declare the sub, events, image control and variables, each named from the InternalName.
 * GenerateUserSubHelperCode finds the enclosing grid and picks one helper style from the effective
 * row selection. GenerateMainMethodForAction returns null when no main event is emitted, and
 * otherwise delegates. The two static helpers loop over the grid's AllSelectedItems variable,
 * either over all of its items or only over those that match a line of the grid.
 */
using System;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Parts.Control;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Objects;
using Artech.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//User sub
	[MethodDef("UserSub", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	//Main event
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	//Action click
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	//SetRowPosition
	[MethodDef("SetRowPosition", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]

	[ControlDef("ActionControl", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "{InternalName}", true)]

	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns an empty string unless the action sits under a grid and row selection is not
		/// None; otherwise the grid's start and end appenders wrap a commented hint.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sb = new StringBuilder();
			// Two nesting shapes count as a grid action: Action, ActionsNode, BaseGridNode; or
			// Action, ComboNode, ActionsNode, BaseGridNode.
			bool isGridAction = (Parent is ActionsNode && Parent.Parent is BaseGridNode) ||
				(Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);

			if (isGridAction && EffectiveRowSelection() != RowSelectionEnum.None)
			{
				// The grid is taken from whichever nesting shape matched above.
				BaseGridNode baseGridNode;
				if (Parent is ActionsNode)
					baseGridNode = Parent.Parent as BaseGridNode;
				else
					baseGridNode = Parent.Parent.Parent as BaseGridNode;

				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					baseGridNode.AppendSingleSelectionHelperStart(sb);
					sb.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					baseGridNode.AppendSingleSelectionHelperEnd(sb);
				}
				else if (baseGridNode.UsesSelectedItemsCollection())
				{
					baseGridNode.AppendMultipleSelectionHelperStart(sb);
					sb.AppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sb, baseGridNode, 3);
					baseGridNode.AppendMultipleSelectionHelperEnd(sb);
				}
				else
				{
					GenerateDeprecatedUserSubHelperCode(sb, baseGridNode);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes the selected grid items as commented variables, wrapping every
		/// maxVariablesPerLine items. For example, with 7 selected items and a maximum of 3, the
		/// lines hold 3, 3 and 1 items. Six items give two full lines and no trailing blank line,
		/// because count resets to 0 after each full line. Unselected items are skipped and not
		/// counted.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int count = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (!gridItem.IsSelected())
					continue;

				count = count + 1;
				if (count == 1)
					sbHelp.Append("////\t\t&" + gridItem.GetSelectedItemFullName());
				else
					sbHelp.Append(", &" + gridItem.GetSelectedItemFullName());

				if (count == maxVariablesPerLine)
				{
					count = 0;
					sbHelp.AppendLine();
				}
			}
			// A newline is added only when a partial line is still open.
			if (count != 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Every line is commented out, and lines are joined with \r\n. No newline follows the
		/// final EndDo.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// Enter events, actions inside a combo, image or text actions placed directly in
			// layout content, and actions whose ActionsNode has a submit action all return null.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (this.Parent is ComboNode)
				return null;

			if (this.Parent is LayoutContentNode)
			{
				if (this.GetActionType() == ActionTypeEnum.Image)
					return null;
				if (this.GetActionType() == ActionTypeEnum.Text)
					return null;
			}

			if (this.Parent is ActionsNode)
			{
				if (HasSubmitAction((ActionsNode)this.Parent))
				{
					return null;
				}
			}
			return this.GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// With "AllSelectedRows", every item in AllSelectedItems is unselected. Any other scope
		/// string unselects only the items whose keys match a grid line. The comparison is exact
		/// and case-sensitive.
		/// </summary>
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
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				// Exit leaves the line loop after the first match, so each item is handled at most
				// once.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		/// <summary>
		/// With "AllSelectedRows", SelectedItems is assigned AllSelectedItems directly. Otherwise a
		/// new collection is built from only the items whose keys match a line of the grid.
		/// </summary>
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
				// Exit after the Add means an item that matches several lines is added only once.
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}

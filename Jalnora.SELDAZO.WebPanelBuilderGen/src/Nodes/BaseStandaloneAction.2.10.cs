/*
 * Produces the generated source text for a standalone action's event handlers and subroutines in a
 * web panel. What gets emitted depends on where the action sits (directly in layout content, in an
 * actions node, or in an action group under a grid), its event type, its action type and its
 * confirmation settings. The click-event and main-event generators split the work, so each
 * action's main content is emitted by at most one of them. Generators skip a method by returning
 * null, except the user-subroutine helper, which returns an empty string instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Services;
using Artech.Common.Diagnostics.NodeValidator;
using K2B.PackagesGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.Handler, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Handler, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Enter-type actions and actions inside a group never get a click handler.
			if (EventType == EventTypeEnum.Enter || (GetActionParent() is ActionGroupNode))
				return null;

			if (GetActionParent() is ActionsNode && IsUsedInToolbarDetail((ActionsNode)GetActionParent()))
				return null;

			// From here on, only actions placed directly in layout content can get a click
			// handler.
			if (!(GetActionParent() is LayoutContentNode))
				return null;

			// Image and text actions reuse the main content here, which is the same case where
			// GenerateMainMethodForAction returns null, so the content is written once.
			if (ActionType == ActionTypeEnum.Image)
				return GenerateMainMethodContentForAction();

			if (ActionType == ActionTypeEnum.Text)
				return GenerateMainMethodContentForAction();

			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (!NeedSetRowPositionSubrutine)
				return null;

			// When the flag is set, this expects the action to have a BaseGridNode ancestor. The
			// match conditions depend on the grid type: key attributes, SDT key variables or key
			// variables. For example, grid Grid1 with key CustomerId gives "&Grid1.CustomerId ==
			// &CustomerId".
			BaseGridNode grid = GetParent<BaseGridNode>();
			IEnumerable<string> columns;
			if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				columns = from column in grid.GridAttributes where column.Column != null && column.Column.IsPartOfPK() select string.Format("&{0}.{1} == &{1}", grid.Grid.InternalName, column.Column.InternalName);
			}
			else if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				columns = from column in grid.GridSDTVariables.Where(variable => variable.IsPartOfSDTKey).Cast<SDTVariableNode>() select string.Format("&{0}.{1} == &{1}", grid.Grid.InternalName, column.Name);
			}
			else
			{
				columns = from column in grid.GridVariables where column.IsPartOfPK() select string.Format("&{0}.{1} == &{1}", grid.Grid.InternalName, column.Name);
			}

			StringBuilder sbMain = new StringBuilder();
			sbMain.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetTextualDescriptor("Grid"));
			// All key comparisons are joined with "and", so a row matches only when every key is
			// equal.
			sbMain.AppendLine("If " + string.Join(" and ", columns.ToArray()));
			DoUserEvent(sbMain);
			// Only base-table grids leave the loop after the first match; SDT and variable grids
			// go on checking the remaining lines.
			if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				sbMain.AppendLine("Exit");
			sbMain.AppendLine("EndIf");
			sbMain.AppendLine("EndFor");

			return sbMain.ToString();
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// Emitted only for conditional confirmation with the subroutine option on, and its
			// body is just a help comment.
			if (Confirm != ConfirmTypeEnum.Conditional || !GenerateConfirmNoSubroutine)
				return null;

			StringBuilder sbHelp = new StringBuilder();
			sbHelp.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");

			return sbHelp.ToString();
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm != ConfirmTypeEnum.Conditional)
				return null;

			WebFormNode webFormNode = RootNode.WebForm as WebFormNode;
			// The result is two commented template lines (flag and message) followed by one active
			// line that sets the confirmation-required variable to True, joined with CRLF.
			string activeMethodLine = $"\r\n&{webFormNode.GetTextualDescriptor("ConfirmationRequired")} = True";
			return $"//&{webFormNode.GetTextualDescriptor("ConfirmationRequired")} = True\r\n"
				 + $"//&{webFormNode.GetTextualDescriptor("ConfirmMessage")} = \".........\"" + activeMethodLine;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();

			// Help is produced only for an action directly in an actions node whose parent is a
			// grid, or for one in an action group inside an actions node inside a grid; any other
			// placement returns empty text.
			if (GetActionParent() is ActionsNode)
			{
				if (!(GetActionParent().Parent is BaseGridNode))
					return sbHelp.ToString();
			}
			else if (!(GetActionParent() is ActionGroupNode) || !(GetActionParent().Parent is ActionsNode) || !(GetActionParent().Parent.Parent is BaseGridNode))
			{
				return sbHelp.ToString();
			}

			if (EffectiveRowSelection() == RowSelectionEnum.None)
				return sbHelp.ToString();

			// The grid lookup repeats the placement checks above, so the cast yields the grid in
			// both accepted shapes.
			BaseGridNode baseGridNode;
			if (GetActionParent() is ActionsNode)
				baseGridNode = GetActionParent().Parent as BaseGridNode;
			else
				baseGridNode = GetActionParent().Parent.Parent as BaseGridNode;

			// Single selection gets a generic user-code note. Multiple selection lists the grid
			// variables three per line when the parent renders pages, and falls back to the older
			// iterator template otherwise.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				baseGridNode.AppendSingleSelectionHelpStart(sbHelp);
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				baseGridNode.AppendSingleSelectionHelpEnd(sbHelp);
			}
			else if (baseGridNode.WebParentRenderPages)
			{
				baseGridNode.AppendMultipleSelectionHelpStart(sbHelp);
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
				baseGridNode.AppendMultipleSelectionHelpEnd(sbHelp);
			}
			else
			{
				//Deprecated code.  Not working for W19 and previous version for whole pages loading behaviour.
				//If the behaviour is the whole page load, in ClearSelectedItems the web panel load the whole page.  This code has no sense
				GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
			}

			return sbHelp.ToString();
		}

		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// The counter holds the position within the current output line and resets once a line
			// is full. With variables A, B, C, D and a maximum of 3, the output is "&A, &B, &C" on
			// one line and "&D" on the next. Items that are not variables are skipped and are not
			// counted.
			int itemsPrinted = 0;
			using (IEnumerator<IGridItem> enumItems = baseGridNode.GridItems.GetEnumerator())
			{
				while (enumItems.MoveNext())
				{
					IGridItem item = enumItems.Current;
					if (!item.IsVariable)
						continue;

					itemsPrinted++;
					if (itemsPrinted == 1)
					{
						sbHelp.Append("////\t\t&" + item.Name);
					}
					else
					{
						sbHelp.Append(", &" + item.Name);
					}

					if (itemsPrinted == maxVariablesPerLine)
					{
						itemsPrinted = 0;
						sbHelp.AppendLine();
					}
				}
			}
			// Closes a partly filled last line; when the count ended on a full line, the newline
			// was already written.
			if (itemsPrinted != 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Writes a commented-out loop that walks the multirow items through the grid's iterator
		/// subroutines.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendLine($"// Do {baseGridNode.GetTextualDescriptor("ResetMultirowIterator")}");
			sbHelp.AppendLine($"// Do {baseGridNode.GetTextualDescriptor("GetNextMultirowItem")}");
			sbHelp.AppendLine($"// Do While &{baseGridNode.GetTextualDescriptor("MultiRowHasNext")} = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine($"//\t\tDo {baseGridNode.GetTextualDescriptor("GetNextMultirowItem")}");
			sbHelp.AppendLine("// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (EventType == EventTypeEnum.Enter)
				return null;

			// Actions inside a group are skipped only when the web form generator is HTML.
			if (GetActionParent() is ActionGroupNode
				&& (RootNode.WebForm as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.HTML)
			{
				return null;
			}

			if (GetActionParent() is LayoutContentNode)
			{
				if (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text)
					return null;
			}

			// Actions used in a toolbar detail are excluded here just as in the click-event
			// generator.
			if (GetActionParent() is ActionsNode && IsUsedInToolbarDetail((ActionsNode)GetActionParent()))
				return null;

			return GenerateMainMethodContentForAction();
		}

		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// With the "AllSelectedRows" scope, every item in the selected collection is
			// unselected directly. Any other scope value takes the line-matching path below.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine($"For &{baseGridNode.GetTextualDescriptor("SelectedItem")} in &{baseGridNode.GetTextualDescriptor("AllSelectedItems")}");
				sb.AppendLine($"&{baseGridNode.GetTextualDescriptor("SelectedItem")}.IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				// For each selected item, grid lines are scanned until one matches its keys, its
				// flag is cleared, and the scan exits at that first match. The EndIf below closes
				// the condition written by the helper call, so the two must stay paired.
				sb.AppendLine($"For &{baseGridNode.GetTextualDescriptor("SelectedItem")} in &{baseGridNode.GetTextualDescriptor("AllSelectedItems")}");
				sb.AppendLine($"For Each Line in {baseGridNode.GetTextualDescriptor("Grid")}");
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetTextualDescriptor("SelectedItem"));
				sb.AppendLine($"&{baseGridNode.GetTextualDescriptor("SelectedItem")}.IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
	}
}

/*
 * Generates GeneXus source text for a standalone action node: helper comments for the action's
 * user subroutine, the gate that decides whether the main event is emitted, and loops that clear
 * or collect selected grid rows. The class attributes declare the variables, control and methods
 * the node contributes, with names built from {InternalName}. The helper path climbs the node tree
 * to find the owning grid, then chooses single-selection, multiple-selection or legacy iterator
 * text. The static append methods take the grid node and write loops using its variable and
 * control names.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.GenericWrappers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.TextFormatter;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Common.Framework.Transactions;
using Artech.Common.Structure.Properties;
using System.Windows;
using Artech.GXplorer.Common.Commands.Data;
using Artech.Common.Helpers.Reference;
using Artech.Common.Structure.Documentation;
using Artech.Genexus.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.IDE;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType.ActionControl, ControlVisibilityType.Standard, "{InternalName}", true)]
	[MethodDef("Event", MethodType.Event, MethodVisibilityType.Standard, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType.UserSub, MethodVisibilityType.Editable, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType.Event, MethodVisibilityType.Standard, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType.UserSub, MethodVisibilityType.Standard, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction
	{
		/// <summary>
		/// Returns an empty string unless the action belongs to a grid and its effective row
		/// selection is not None; otherwise the text is built from the grid's prefix and suffix
		/// helpers around a placeholder line.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();

			// Two tree shapes count as grid actions: an action directly under a grid's
			// ActionsNode, or one inside a ComboNode held by that ActionsNode.
			bool isGridAction = (Parent is ActionsNode && Parent.Parent is BaseGridNode)
				// Combos
				|| (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);
			if (!isGridAction)
				return sbHelp.ToString();

			if (EffectiveRowSelection() == RowSelectionEnum.None)
				return sbHelp.ToString();

			// The grid is two levels up for a direct action and three for one inside a combo,
			// matching the two shapes tested above, so the cast cannot produce null here.
			BaseGridNode baseGridNode;
			if (Parent is ActionsNode)
				baseGridNode = Parent.Parent as BaseGridNode;
			else
				baseGridNode = Parent.Parent.Parent as BaseGridNode;

			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				baseGridNode.GenerateSingleSelectionUserSubHelperPrefix(sbHelp);
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				baseGridNode.GenerateSingleSelectionUserSubHelperSuffix(sbHelp);
			}
			else if (baseGridNode.IsSelectionMultiple())
			{
				// Reached when selection is not Single and the grid reports multiple selection;
				// the available variables are listed three per line.
				baseGridNode.GenerateMultipleSelectionUserSubHelperPrefix(sbHelp);
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
				baseGridNode.GenerateMultipleSelectionUserSubHelperSuffix(sbHelp);
			}
			else
			{
				// Any other selection, on a grid without multiple selection, falls back to the
				// commented iterator loop.
				GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Writes "&amp;item" for each grid item flagged ShowHelpOnDescription, comma-separated,
		/// starting a new prefixed line after every maxVariablesPerLine items; with five flagged
		/// items and a limit of 3 the output is "&amp;A, &amp;B, &amp;C" on one line and "&amp;D,
		/// &amp;E" on the next.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int counter = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (gridItem.ShowHelpOnDescription)
				{
					counter++;
					if (counter == 1)
						sbHelp.Append($"////\t\t&{gridItem.AttributeNode}");
					else
						sbHelp.Append($", &{gridItem.AttributeNode}");
					if (counter == maxVariablesPerLine)
					{
						counter = 0;
						sbHelp.AppendLine();
					}
				}
			}
			// Ends a partly filled last line; skipped when no item is flagged or when the count is
			// an exact multiple of the limit, because the loop already ended that line.
			if (counter > 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Lines are joined with \r\n and the text has no trailing newline.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.Append($"// Do {baseGridNode.GetMethodName("ResetMultirowIterator")}");
			sbHelp.Append($"\r\n// Do {baseGridNode.GetMethodName("GetNextMultirowItem")}");
			sbHelp.Append($"\r\n// Do While &{baseGridNode.GetVariableName("MultiRowHasNext")} = True");
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.Append($"\r\n//\t\tDo {baseGridNode.GetMethodName("GetNextMultirowItem")}");
			sbHelp.Append("\r\n// EndDo");
		}

		/// <summary>
		/// Returns null to suppress the generated event for Enter actions, combo members, image or
		/// text actions in layout content, and actions whose container has a link or profiling id.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (EventType == BaseStandaloneAction.EventTypeEnum.Enter)
				return null;

			if (Parent is ComboNode)
				return null;

			if (Parent is LayoutContentNode && (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text))
				return null;

			if ((Parent is ActionsNode) && ((ActionsNode)Parent).HasLinkOrProfilingId())
				return null;

			return GenerateMainMethodContentForAction();
		}


		/// <summary>
		/// For "AllSelectedRows" every item in AllSelectedItems is unselected; for any other scope
		/// an item is unselected only if its keys match a line of the grid, and Exit stops scanning
		/// lines after the first match.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine($"For &{baseGridNode.GetVariableName("SelectedItem")} in &{baseGridNode.GetVariableName("AllSelectedItems")}");
				sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItem")}.IsSelected = False");
				sb.AppendLine("EndFor");
				return;
			}
			sb.AppendLine($"For &{baseGridNode.GetVariableName("SelectedItem")} in &{baseGridNode.GetVariableName("AllSelectedItems")}");
			sb.AppendLine($"For Each Line in {baseGridNode.GetControlName("Grid")}");
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
			sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItem")}.IsSelected = False");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}

		/// <summary>
		/// For "AllSelectedRows" SelectedItems is simply assigned AllSelectedItems; otherwise it is
		/// rebuilt from items whose keys match a grid line, and Exit keeps each item from being
		/// added more than once.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItems")} = &{baseGridNode.GetVariableName("AllSelectedItems")}");
				return;
			}
			sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItems")} = new()");
			sb.AppendLine($"For &{baseGridNode.GetVariableName("SelectedItem")} in &{baseGridNode.GetVariableName("AllSelectedItems")}");
			sb.AppendLine($"For Each Line in {baseGridNode.GetControlName("Grid")}");
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
			sb.AppendLine($"&{baseGridNode.GetVariableName("SelectedItems")}.Add(&{baseGridNode.GetVariableName("SelectedItem")})");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
	}
}

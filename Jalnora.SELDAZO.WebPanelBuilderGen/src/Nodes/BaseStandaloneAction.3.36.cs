/*
 * Generates the text that a standalone action node contributes to the designed object: a commented
 * help skeleton for the user sub, the main event method, and static helpers that emit loops over a
 * grid's selected items. GenerateUserSubHelperCode climbs the parent chain to find the owning
 * grid, then picks one of three help layouts from the effective row selection and whether the grid
 * has a row selection column. GenerateMainMethodForAction filters out node placements that get no
 * event before delegating to the content generator. Both static helpers act on the whole
 * AllSelectedItems collection for the "AllSelectedRows" scope, and otherwise nest a grid line loop
 * with a key-match If.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grids;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Command, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Genera el esqueleto de ayuda que debe contener la UserSub
		/// en función de la selección de líneas de la acción.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();

			BaseGridNode baseGridNode = null;

			// Two tree shapes count as grid actions: an ActionsNode directly under a BaseGridNode,
			// or a ComboNode inside such an ActionsNode. Because the check covers both, the cast
			// below always finds the grid.
			bool isGridAction = (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				|| (this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode);

			// Actions outside a grid, or whose effective row selection equals the enum's default
			// value, produce an empty string.
			if (isGridAction && EffectiveRowSelection() != default(RowSelectionEnum))
			{
				if (this.Parent is ActionsNode)
				{
					baseGridNode = this.Parent.Parent as BaseGridNode;
				}
				else
				{
					baseGridNode = this.Parent.Parent.Parent as BaseGridNode;
				}

				// Single selection wraps one placeholder line in the grid's single-row start and
				// end. Multiple selection with a selection column loops over the selected rows and
				// lists the selected column variables. Without that column, the older iterator
				// skeleton is used.
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					baseGridNode.AppendSingleRowHelperStart(sbHelp);
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					baseGridNode.AppendSingleRowHelperEnd(sbHelp);
				}
				else if (baseGridNode.HasRowSelectionColumn)
				{
					baseGridNode.AppendForEachStatementForSelectedRows(sbHelp);
					sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
					baseGridNode.AppendForEachEndStatementForSelectedRows(sbHelp);
				}
				else
				{
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
			}

			return sbHelp.ToString();
		}

		/// <summary>
		/// Put the selected variables in line, paging by a maximum of 3 per line to preserve aestheticity
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// imported counts items on the current output line, not the total, and is reset after
			// each full line so the next item starts with the "////" prefix again. For example,
			// five selected columns with a maximum of 3 give "////\t\t&A, &B, &C" and then
			// "////\t\t&D, &E", with the final newline added by the check after the loop.
			int imported= 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (!IsSelectedColumn(gridItem))
				{
					continue;
				}

				imported++;
				if (imported == 1)
				{
					sbHelp.Append("////\t\t&" + gridItem.AttributeParticularName);
				}
				else
				{
					sbHelp.Append(", &" + gridItem.AttributeParticularName);
				}

				if (imported == maxVariablesPerLine)
				{
					imported = 0;
					sbHelp.AppendLine();
				}
			}

			// Closes a partial last line. When the count ended on a full line the newline is
			// already written, and with no selected columns nothing is appended.
			if (imported != 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Genera el esqueleto para aquellas acciones de grilla que no tienen selección explícita de líneas. DEPRECATED
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp,BaseGridNode baseGridNode)
		{
			// Emits a commented iterator pattern: reset, fetch the first item, loop while
			// has-next, placeholder, fetch the next item inside the loop. Lines are joined with a
			// leading "\r\n" and no trailing newline, unlike the AppendLine calls used elsewhere.
			sbHelp.AppendFormat(@"// Do {0}", baseGridNode.GetMethodName("ResetMultirowIterator"));
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetMethodName("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}

		/// <summary>
		/// Genera el código del evento principal de la acción.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// Returns null instead of event code for Enter events, for actions inside a combo, for
			// image or text actions placed directly in layout content, and for actions in a footer
			// ActionsNode.
			if (this.EventType == EventTypeEnum.Enter)
			{
				return null;
			}
			else if (this.Parent is ComboNode)
			{
				return null;
			}
			else if ((this.Parent is LayoutContentNode) && ((this.ActionType == ActionTypeEnum.Image) || (this.ActionType == ActionTypeEnum.Text)))
			{
				return null;
			}
			else if ((this.Parent is ActionsNode) && ((ActionsNode)this.Parent).IsFooter)
			{
				return null;
			}

			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// Limpia los selected item seteándolos a false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Exact string comparison, so any other value, including null, takes the per-line
			// branch.
			if (rowSelectionScope == "AllSelectedRows")
			{
				// These braces are plain C# blocks that only mirror the nesting of the emitted
				// code; no indentation is written.
				sb.AppendLine(@"For &" + baseGridNode.GetVariableName("SelectedItem") + @" in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				{
					sb.AppendLine(@"&" + baseGridNode.GetVariableName("SelectedItem") + @".IsSelected = False");
				}
				sb.AppendLine(@"EndFor");
			}
			else
			{
				sb.AppendLine(@"For &" + baseGridNode.GetVariableName("SelectedItem") + @" in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				{
					// For each selected item, scan the grid lines and clear the flag only where
					// the generated If matches the item's keys to the line. Exit leaves the inner
					// line loop after the first match.
					sb.AppendLine(@"For Each Line in " + baseGridNode.GetControlName("Grid"));
					{
						baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
						{
							sb.AppendLine(@"&" + baseGridNode.GetVariableName("SelectedItem") + @".IsSelected = False");
							sb.AppendLine(@"Exit");
						}
						sb.AppendLine(@"EndIf");
					}
					sb.AppendLine(@"EndFor");
				}
				sb.AppendLine(@"EndFor");
			}
		}

		/// <summary>
		/// Genera el código de la parte central de la sub method, relativo a la selección automática de líneas.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// AllSelectedRows copies the whole collection. Otherwise a fresh collection is built
			// with only the items whose keys match some grid line, and Exit ensures each item is
			// added at most once.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine(@"&" + baseGridNode.GetVariableName("SelectedItems") + @" = &" + baseGridNode.GetVariableName("AllSelectedItems"));
			}
			else
			{
				sb.AppendLine(@"&" + baseGridNode.GetVariableName("SelectedItems") + @" = new()");
				sb.AppendLine(@"For &" + baseGridNode.GetVariableName("SelectedItem") + @" in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				{
					sb.AppendLine(@"For Each Line in " + baseGridNode.GetControlName("Grid"));
					{
						baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
						{
							sb.AppendLine(@"&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
							sb.AppendLine(@"Exit");
						}
						sb.AppendLine(@"EndIf");
					}
					sb.AppendLine(@"EndFor");
				}
				sb.AppendLine(@"EndFor");
			}
		}
	}
}

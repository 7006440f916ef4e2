/*
 * Builds text snippets of event code for a standalone action node and hands them back as strings,
 * with null (or an empty string) meaning nothing is generated for that slot. Which snippet a
 * method emits depends on where the node sits in its Parent chain, on EventType and ActionType,
 * and, for grid actions, on the owning BaseGridNode, whose GetVariableName, GetControlName and
 * GetMethodName supply every identifier. GenerateClickEventCode and GenerateMainMethodForAction
 * share the body from GenerateMainMethodContentForAction, and at most one of them emits it for a
 * given node. The grid helpers append to a StringBuilder supplied by the caller.
 */
using System.Linq;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Helpers.Strings;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Ajax, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Ajax, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Emits the action body only for an Image or Text action placed directly in a
		/// LayoutContentNode. GenerateMainMethodForAction returns null in exactly that case, so the
		/// body never appears in both events.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (this.EventType == EventTypeEnum.Enter)
			{
				// Enter-type actions get no click handler.
				return null;
			}
			else if (this.Parent is ComboNode)
			{
				return null;
			}
			else if ((this.Parent is ActionsNode) && ((ActionsNode)this.Parent).HasEventOrImage())
			{
				return null;
			}
			else if (this.Parent is LayoutContentNode)
			{
				if ((this.ActionType == ActionTypeEnum.Image)
					|| (this.ActionType == ActionTypeEnum.Text))
				{
					return this.GenerateMainMethodContentForAction();
				}
			}
			return null;
		}

		/// <summary>
		/// Wraps the user event in a loop over the grid lines, so it runs with a matching line as
		/// the current row. The loop's If condition comes from the grid attributes, SDT variables
		/// or variables that pass the matching IsSetRowPosition filter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// Subroutine that allows action to execute properly in a events as Load where there is no current row.		
			StringBuilder sb = new StringBuilder();
			if (!NeedSetRowPositionSubrutine)
			{
				return null;
			}

			// Each of the three branches below picks its condition source from the grid's
			// GridType.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// Each condition becomes one conjunct; for example, two matching attributes give
				// "If c1 and c2".
				IEnumerable<string> attributeConditions = baseGridNode.GridAttributes
					.Where(IsSetRowPositionAttribute)
					.Select(GetSetRowPositionAttributeCondition);
				sb.AppendLine("For Each line in " + baseGridNode.GetControlName("Grid"));
				sb.AppendLine("If " + string.Join(" and ", attributeConditions.ToArray()));
				DoUserEvent(sb);
				// Only the base-table branch exits after the first matching line. The SDT and
				// variable branches keep looping and run the user event for every matching line.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// Cast requires every item that passes IsSetRowPositionSDTVariable to be an
				// SDTVariableNode, otherwise enumeration in ToArray throws InvalidCastException.
				IEnumerable<string> sdtVariableConditions = baseGridNode.GridSDTVariables
					.Where(IsSetRowPositionSDTVariable)
					.Cast<SDTVariableNode>()
					.Select(GetSetRowPositionSDTVariableCondition);
				sb.AppendLine("For Each line in " + baseGridNode.GetControlName("Grid"));
				sb.AppendLine("If " + string.Join(" and ", sdtVariableConditions.ToArray()));
				DoUserEvent(sb);
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			else
			{
				IEnumerable<string> variableConditions = baseGridNode.GridVariables
					.Where(IsSetRowPositionVariable)
					.Select(GetSetRowPositionVariableCondition);
				sb.AppendLine("For Each line in " + baseGridNode.GetControlName("Grid"));
				sb.AppendLine("If " + string.Join(" and ", variableConditions.ToArray()));
				DoUserEvent(sb);
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// Only Conditional confirmation produces output. It emits two commented template lines
			// naming the root web form's ConfirmationRequired and ConfirmMessage variables, then
			// one live line setting ConfirmationRequired to True.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webform = OwnerDesigner.RootNode as WebFormNode;

				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", webform.GetVariableName("ConfirmationRequired"), webform.GetVariableName("ConfirmMessage"))
					+ string.Format("\r\n&{0} = True", webform.GetVariableName("ConfirmationRequired"));
			}

			return null;
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sb = new StringBuilder();

			// The grid is either the grandparent, through an ActionsNode, or the
			// great-grandparent, through a ComboNode inside an ActionsNode. Any other placement
			// returns an empty string rather than null.
			BaseGridNode baseGridNode;
			if (this.Parent is ActionsNode)
			{
				if (!(this.Parent.Parent is BaseGridNode))
				{
					return sb.ToString();
				}
				baseGridNode = this.Parent.Parent as BaseGridNode;
			}
			else if ((this.Parent is ComboNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode))
			{
				baseGridNode = this.Parent.Parent.Parent as BaseGridNode;
			}
			else
			{
				return sb.ToString();
			}

			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				return sb.ToString();
			}

			// Picks one of three commented templates: single-row selection, multi-row selection
			// when the grid supports it, or the older iterator-based pattern.
			if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				AppendSingleRowSelectionHelperStart(baseGridNode, sb);
				sb.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				AppendSingleRowSelectionHelperEnd(baseGridNode, sb);
			}
			else if (SupportsMultiRowSelectionHelper(baseGridNode))
			{
				AppendMultiRowSelectionHelperStart(baseGridNode, sb);
				sb.AppendLine("////\t Specific User Code - You can use the following variables");
				// Lists the visible grid items as commented variable references, three per line.
				PutSelectedHelpItemsInLine(sb, baseGridNode, 3);
				AppendMultiRowSelectionHelperEnd(baseGridNode, sb);
			}
			else
			{
				GenerateDeprecatedUserSubHelperCode(sb, baseGridNode);
			}
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// Counts visible items only and resets after each full line. With visible items A, B,
			// C, D and a maximum of 3, the output is "////\t\t&A, &B, &C" then "////\t\t&D", each
			// ending in a newline.
			int variableCount = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (!gridItem.IsVisible())
				{
					continue;
				}

				variableCount++;
				if (variableCount == 1)
				{
					sbHelp.Append("////\t\t&" + gridItem.GetNodeLocationName());
				}
				else
				{
					sbHelp.Append(", &" + gridItem.GetNodeLocationName());
				}

				if (variableCount == maxVariablesPerLine)
				{
					variableCount = 0;
					sbHelp.AppendLine();
				}
			}

			// Closes a partial last line only, so a count that is an exact multiple adds no blank
			// line. With no visible items nothing is appended.
			if (variableCount != 0)
			{
                sbHelp.AppendLine();
			}
		}

        /// <summary>
        /// Writes the whole iterator pattern as comments: reset, fetch the first item, loop while
        /// MultiRowHasNext and fetch the next item at the end of each pass. Lines are separated by
        /// leading "\r\n" with no trailing newline, unlike the AppendLine style elsewhere.
        /// </summary>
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// Returns null in the same cases as GenerateClickEventCode, plus the Image or Text
			// LayoutContentNode case that the click event handles instead.
			if (this.EventType == EventTypeEnum.Enter)
			{
				return null;
			}
			else if (this.Parent is ComboNode)
			{
				return null;
			}
			else if ((this.Parent is LayoutContentNode)
				&& ((this.ActionType == ActionTypeEnum.Image)
				|| (this.ActionType == ActionTypeEnum.Text)))
			{
				return null;
			}
			else if (this.Parent is ActionsNode)
			{
				if (((ActionsNode)this.Parent).HasEventOrImage())
				{
					return null;
				}
			}
			// Reached for ActionsNode parents without HasEventOrImage and for every other parent
			// type.
			return this.GenerateMainMethodContentForAction();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// For AllSelectedRows, every entry in AllSelectedItems is cleared directly, with no
			// lookup in the grid.
			if (rowSelectionScope.IsEqual("AllSelectedRows"))
			{
				sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				// Otherwise, for each selected item, walks the grid lines and clears the item only
				// on the line whose keys match it. It exits the inner loop after the first match.
				sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
				// Opens the If that the EndIf below closes, comparing the grid's key values with
				// the SelectedItem variable.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}		
	}
}

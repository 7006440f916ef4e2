/*
 * Produces snippets of target-language source text for a standalone action node, each returned as
 * a string, or as null when the action's placement or settings rule it out. The class attributes
 * declare the control, variables and named methods tied to the action. Tagged generator methods
 * supply the bodies. The parent chain (grid actions, action group, layout content, web panel) and
 * the event type decide which generator emits the action body. Grid-related generators read design
 * properties of the enclosing grid node to build For/If/EndFor blocks around the user's event
 * code.
 */
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilder;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declared names use an {InternalName} placeholder; the ClickEvent name targets the Click of
	/// the {InternalName}_Action variable declared just below.
	/// </summary>
	[ControlDef(("ActionControl"), ControlType_Enum.Action, ControlVisibilityType_Enum.Default, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Default, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "&{InternalName}_Action.Click", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		#region Generate Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Actions fired by Enter, or placed inside an action group, get no click handler.
			if (EventType == EventTypeEnum.Enter || Parent is ActionGroupNode)
			{
				return null;
			}

			// GenerateMainMethodForAction returns null for exactly this placement, so image or
			// text actions in layout content get their body here once rather than under both
			// events.
			if (Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
			{
				return GenerateMainMethodContentForAction();
			}
			return null;
		}

		/// <summary>
		/// <para>This action is clicked and it must pick up the grid content selected and move into the SDT which correspond.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// Without this flag no row-positioning subroutine is emitted.
			if (NeedSetRowPositionSubrutine)
			{
				StringBuilder sbHelp = new StringBuilder();

				// The grid is used without a null check, so this path expects the action to sit
				// under a grid node.
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				if (grid.Type == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					// Each primary-key attribute yields one comparison, joined with " and ", so
					// keys A and B give "If A and B".
					IEnumerable<string> priKeyAttrs = grid.GridAttributes.Where(t => t.IsBasedOnPrimaryKey()).Select(p => p.GetSetCastValueExpression());
					sbHelp.AppendLine("For Each line in " + grid.GetDesignPropertyValue<string>("Grid"));
					sbHelp.AppendLine("If " + string.Join(" and ", priKeyAttrs.ToArray()));
					DoUserEvent(sbHelp);
					// Exit stops at the first matching line; the SDT and fallback branches below
					// keep scanning every line.
					sbHelp.AppendLine("Exit");
					sbHelp.AppendLine("EndIf");
					sbHelp.AppendLine("EndFor");
					return sbHelp.ToString();
				}
				else if (grid.Type == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// Cast expects every referenced variable to be an SDTVariableNode; any other
					// type throws InvalidCastException when ToArray enumerates the query.
					IEnumerable<string> varsSdts = grid.GridSDTVariables.Where(t => t.VariableRef != null).Cast<SDTVariableNode>().Select(p => p.GetSetValueExpression());
					sbHelp.AppendLine("For Each line in " + grid.GetDesignPropertyValue<string>("Grid"));
					sbHelp.AppendLine("If " + string.Join(" and ", varsSdts.ToArray()));
					DoUserEvent(sbHelp);
					sbHelp.AppendLine("EndIf");
					sbHelp.AppendLine("EndFor");
					return sbHelp.ToString();
				}

				// Grid types other than base-table and SDT fall through to matching on plain grid
				// variables.
				IEnumerable<string> gridVariables = grid.GridVariables.Where(t => t.VariableRef != null).Select(p => p.GetSetValueExpression());

				sbHelp = new StringBuilder();
				sbHelp.AppendLine("For Each line in " + grid.GetDesignPropertyValue<string>("Grid"));
				sbHelp.AppendLine("If " + string.Join(" and ", gridVariables.ToArray()));
				DoUserEvent(sbHelp);
				sbHelp.AppendLine("EndIf");
				sbHelp.AppendLine("EndFor");

				return sbHelp.ToString();
			}

			return null;
		}

		/// <summary>
		/// <para>This source will only be generated if the action has been set to warn about confirmation prior to executing.</para>
		/// <para>The action is there to detect if the user selected "No" on the closure dialog, so the action can be cancelled.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// Emitted only when confirmation is conditional and this subroutine was requested; the
			// body is a single comment line.
			if ((Confirm == ConfirmTypeEnum.Conditional) && GenerateConfirmNoSubroutine)
			{
				StringBuilder sbHelp = new StringBuilder();
				sbHelp.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sbHelp.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				// The variable names come from the design properties of the containing web form.
				WebFormNode webFormNode = this.Container.As<WebFormNode>();

				// With properties Conf and Msg the result is "//&Conf = True", "//&Msg =
				// \".........\"", then the live line "&Conf = True", joined by CRLF.
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.GetDesignPropertyValue("ConfirmationRequired"), webFormNode.GetDesignPropertyValue("ConfirmMessage")) +
string.Format("\r\n&{0} = True", webFormNode.GetDesignPropertyValue("ConfirmationRequired"));
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();

			BaseGridNode grid = null;
			// No row selection yields an empty string, not null.
			switch (EffectiveRowSelection())
			{
				case RowSelectionEnum.None:
					return sbHelp.ToString();
				case RowSelectionEnum.Single:
					// The grid counts only if the action sits directly in the grid's Actions node,
					// or one level deeper inside an action group there; any other placement
					// returns an empty string.
					if ((this.Parent is ActionsNode) && (this.Parent.Parent as BaseGridNode != null))
					{
						grid = this.Parent.Parent as BaseGridNode;
					}
					else if ((this.Parent is ActionGroupNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent as BaseGridNode != null))
					{
						grid = this.Parent.Parent.Parent as BaseGridNode;
					}
					else
					{
						return sbHelp.ToString();
					}
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					PutSelectedHelpItemsInLine(sbHelp, grid, 3);
					break;
				default:
					// For multi-row selection, a direct grid action lists usable variables, while
					// an action inside a group gets the iterator template instead.
					if ((this.Parent is ActionsNode) && (this.Parent.Parent as BaseGridNode != null))
					{
						grid = this.Parent.Parent as BaseGridNode;
						sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
						PutSelectedHelpItemsInLine(sbHelp, grid, 3);
					}
					else if ((this.Parent is ActionGroupNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent as BaseGridNode != null))
					{
						grid = this.Parent.Parent.Parent as BaseGridNode;
						GenerateDeprecatedUserSubHelperCode(sbHelp, grid);
					}
					else
					{
						return sbHelp.ToString();
					}
					break;
			}
			return sbHelp.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// Counts names written on the current output line.
			int lineCnt = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (gridItem.CanBeInWhereClause())
				{
					if (lineCnt == 0)
					{
						sbHelp.Append("////\t\t&" + gridItem.CleanExpression);
					}
					else
					{
						sbHelp.Append(", &" + gridItem.CleanExpression);
					}
					++lineCnt;
				}
				// With a maximum of 3 and eligible items a, b, c, d, e, the lines are "////\t\t&a,
				// &b, &c" and then "////\t\t&d, &e", the second closed by the check after the
				// loop.
				if (lineCnt == maxVariablesPerLine)
				{
					sbHelp.AppendLine(); lineCnt = 0;
				}
			}
			// Closes a partly filled line; when no item is eligible, nothing at all is appended.
			if (lineCnt != 0)
			{
				sbHelp.AppendLine();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			// Every line is commented out, so the output is a template: reset the iterator, fetch
			// the first item, loop while the has-next flag is True, fetch the next item inside the
			// loop.
			sbHelp.AppendLine(@"// Do " + WorkWithGeXSettings.GetValueOf(baseGridNode, "ResetMultirowIterator"));
			sbHelp.AppendLine(@"// Do " + WorkWithGeXSettings.GetValueOf(baseGridNode, "GetNextMultirowItem"));
			sbHelp.AppendLine(@"// Do While &" + baseGridNode.GetDesignPropertyValue("MultiRowHasNext") + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//\t\tDo " + WorkWithGeXSettings.GetValueOf(baseGridNode, "GetNextMultirowItem"));
			sbHelp.AppendLine(@"// EndDo");
		}
		#endregion Generate Methods

		#region Helpers

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// Enter-triggered actions never get the main event method.
			if (EventType == EventTypeEnum.Enter)
			{
				return null;
			}

			// Inside an action group, only responsive web forms suppress the event.
			if (Parent is ActionGroupNode && this.Container.As<WebFormNode>().WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				return null;
			}

			// These actions get their body from GenerateClickEventCode instead.
			if (Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
			{
				return null;
			}

			// Actions in a web panel's Actions node get no event method from here.
			if (Parent is ActionsNode && ((ActionsNode)Parent).IsWebPanel)
			{
				return null;
			}
			return GenerateMainMethodContentForAction();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// Outside the AllSelectedRows scope, each selected item is matched to its grid line by
			// key and unselected, with Exit leaving the inner loop at the first match.
			if (rowSelectionScope.NotIs("AllSelectedRows"))
			{
				sb.AppendLine("For &" + baseGridNode.GetDesignPropertyValue("SelectedItem") + " in &" + baseGridNode.GetDesignPropertyValue("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetDesignPropertyValue("Grid"));
				// Appends the If line comparing the grid keys with the selected item; the EndIf
				// written below closes it.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetDesignPropertyValue("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetDesignPropertyValue("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
			else
			{
				// For AllSelectedRows every selected item is flagged False without scanning the
				// grid.
				sb.AppendLine("For &" + baseGridNode.GetDesignPropertyValue("SelectedItem") + " in &" + baseGridNode.GetDesignPropertyValue("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetDesignPropertyValue("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
		}
		#endregion Helpers
	}
}

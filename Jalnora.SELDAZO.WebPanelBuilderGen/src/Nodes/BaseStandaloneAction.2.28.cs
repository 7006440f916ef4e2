/*
 * Generates procedural source text for a standalone action node in a web panel: its click or named
 * event body, a grid row-positioning subroutine, confirmation helpers and user-subroutine help
 * text. The class attributes declare the members the node exposes through {InternalName}
 * templates, and each generator tagged with a member name returns that member's body, or null for
 * none. Tree placement, event type, action type, confirmation mode and row selection decide what
 * is emitted.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The MethodDef names ClickEvent, Event, SetRowPosition, UserSub and ConfirmNo match the
	/// BaseDesignerNodeMethodImplementer tags on the generators below.
	/// </summary>
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.PUBLIC_READWRITE_OR_PRIVATE_READONLY, "{InternalName}_Action", true)]

	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PUBLIC_IF_SDT, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PUBLIC_IF_SDT, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PUBLIC_IF_SDT, "'E_SetRowPosition({InternalName})'", true)]

	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PUBLIC, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PUBLIC, "'U_ConfirmNo({InternalName})'", false)]

	[ControlDef("ActionControl", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PUBLIC_READ_ONLY, "{InternalName}", true)]
	public abstract class BaseStandaloneAction: NoSkipAction
	{
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateClickEventCode()
		{
			if (EventType == EventTypeEnum.Enter || this.GetParent<ComboNode>() != null || (this.GetParent<ActionsNode>() != null && this.GetParent<ActionsNode>().HasUserEvent()))
				return null;
			// Only Image or Text actions inside layout content put their body in the Click event;
			// GenerateMainMethodForAction skips exactly this case, so a body lands in at most one
			// of the two events.
			if (this.GetParent<LayoutContentNode>() != null &&
				(ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
				return GenerateMainMethodContentForAction();
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateSetRowPositionCode()
		{
			if (!NeedSetRowPositionSubrutine)
				return null;
			StringBuilder sbCode = null;

			// A BaseGridNode ancestor is required here, since oGrid is dereferenced without a null
			// check.
			BaseGridNode oGrid = this.GetParent<BaseGridNode>();
			if(oGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// Base-table grids match on every grid attribute; formatted names CustomerId and
				// OrderId give If &CustomerId and &OrderId.
				var atts = from oAttribute in oGrid.GridAttributes
						   select ItemNameFormatter.Format(oAttribute);
				string[] condExpression = atts.ToArray();

				sbCode = new StringBuilder();
				RecDaubiLine(sbCode, "For Each line in " + ItemNameFormatter.Format(this.GetParent<BaseGridNode>(), "Grid"));
				RecDaubiLine(sbCode, "If " + "&" + string.Join(" and &", condExpression));
				DoUserEvent(sbCode);
				// Exit stops at the first matching line; the other two branches have no Exit and
				// run the user event for every match.
				RecDaubiLine(sbCode, "Exit");
				RecDaubiLine(sbCode, "EndIf");
				RecDaubiLine(sbCode, "EndFor");
				return sbCode.ToString();
			}
			else if(oGrid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// Only SDT variables flagged SetRowPositionFilter take part, joined without an &
				// prefix, unlike the other branches.
				IEnumerable<string> SDTcondExpression =  from oSDTVar in oGrid.GridSDTVariables.Where(x => x.SetRowPositionFilter).Cast<SDTVariableNode>()
				                         select ItemNameFormatter.Format(oSDTVar);

				sbCode = new StringBuilder();
				RecDaubiLine(sbCode, "For Each line in " + ItemNameFormatter.Format(this.GetParent<BaseGridNode>(), "Grid"));
				RecDaubiLine(sbCode, "If " + string.Join(" and ", SDTcondExpression));
				DoUserEvent(sbCode);
				RecDaubiLine(sbCode, "EndIf");
				RecDaubiLine(sbCode, "EndFor");
				return sbCode.ToString();
			}
            else
            {
				// Any other grid type matches on all grid variables, each prefixed with &.
				var vars = from oGridVar in oGrid.GridVariables
						   select ItemNameFormatter.Format(oGridVar);
				string[] condExpression = vars.ToArray();
				sbCode = new StringBuilder();
				RecDaubiLine(sbCode, "For Each line in " + ItemNameFormatter.Format(this.GetParent<BaseGridNode>(), "Grid"));
				RecDaubiLine(sbCode, "If " + "&" + string.Join(" and &", condExpression));
				DoUserEvent(sbCode);
				RecDaubiLine(sbCode, "EndIf");
				RecDaubiLine(sbCode, "EndFor");
				return sbCode.ToString();
			}

		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateConfirmNoSubroutineCode()
		{
			// The subroutine body is a single explanatory comment line, emitted only for
			// conditional confirmation with the flag set.
			if(Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sbCode = new StringBuilder();
				RecDaubiLine(sbCode, "// This subrutine is executed when the user cancels the confirmation dialog");
				return sbCode.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// Expects a WebFormNode among the ancestors. Without one, oWebForm is
				// null, and GetProperty then throws.
				WebFormNode oWebForm = this.GetParent<WebFormNode>();
				// Two commented template lines (flag and placeholder message) are followed by one
				// live assignment setting ConfirmationRequired to True.
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", oWebForm.GetProperty("ConfirmationRequired"), oWebForm.GetProperty("ConfirmMessage")) +
					string.Format("\r\n&{0} = True", oWebForm.GetProperty("ConfirmationRequired"));
			}
			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("UserSub")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode oGrid = null;

			// The grid is found only through direct parents: action under an actions bar under a
			// grid, or action under a combo under such a bar; any other placement leaves oGrid
			// null.
			if (DesignerNode.GetParent(this) is ActionsNode)
			{
				oGrid = DesignerNode.GetParent(DesignerNode.GetParent(this)) as BaseGridNode;
			}
			else if (DesignerNode.GetParent(this) is ComboNode && DesignerNode.GetParent(DesignerNode.GetParent(this)) is ActionsNode)
			{
				oGrid = DesignerNode.GetParent(DesignerNode.GetParent(DesignerNode.GetParent(this))) as BaseGridNode;
			}

			// With no grid or no row selection the result is an empty string, not null.
			if (oGrid != null && EffectiveRowSelection() != RowSelectionEnum.NONE)
			{
				// Single selection gets grid help plus single-row code; a deprecated user sub gets
				// the old iterator help; the rest list help-relevant items three per line.
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					oGrid.PutBaseGridHelpCode(sbHelp);
					RecDaubiLine(sbHelp, "//\t\tSpecific User Code - You can use all grid variables and attributes");
					oGrid.PutSingleRowSelectionCode(sbHelp);
				}
				else if (oGrid.HasDeprecatedUserSub())
					GenerateDeprecatedUserSubHelperCode(sbHelp, oGrid); //Si la grilla no tiene accion, helps como antes.
				else
				{
					oGrid.PutBaseGridHelpCode(sbHelp);
					RecDaubiLine(sbHelp, "////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, oGrid, 3);
				}
			}

			return sbHelp.ToString();
		}

		/// <summary>
		/// Coloca en linea las variables de usuario seleccionadas en el help: ////	&SDT, &firstname
		/// </summary>
		/// <param name="sbHelp"></param>
		/// <param name="baseGridNode"></param>
		/// <param name="maxVariablesPerLine"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// cnt counts items on the current line. Four relevant items A, B, C, D with a maximum
			// of 3 give ////\t\t&A, &B, &C, a line break, then ////\t\t&D.
			int cnt = 0;
			foreach (var c in baseGridNode.GridItems)
			{
				if (c.IsHelpRelevant())
				{
					if (cnt == maxVariablesPerLine)
					{
						//Nueva linea
						sbHelp.AppendLine();
						cnt = 0;
					}

					cnt++;

					if(cnt == 1)
						sbHelp.Append("////\t\t&" + ItemNameFormatter.Format(c));
					else
						sbHelp.Append(", &" + ItemNameFormatter.Format(c));
				}
			}
			// The closing line break is added only when the last line holds items, so with no
			// relevant items sbHelp is unchanged.
			if (cnt > 0)
				sbHelp.AppendLine();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
            //Modo viejo
            // Do {0}
            //	Specific User Code - You can use all grid variables and attributes
            // EndDo
			RecDaubiLine(sbHelp, "// Do {0}", ItemNameFormatter.Format(baseGridNode, "ResetMultirowIterator"));
			// Each line after the first carries a leading CRLF in its text.
			RecDaubiLine(sbHelp, "\r\n// Do {0}", ItemNameFormatter.Format(baseGridNode, "GetNextMultirowItem"));
			RecDaubiLine(sbHelp, "\r\n// Do While &{0} = True", ItemNameFormatter.Format(baseGridNode, "MultiRowHasNext"));
			DaubiLine(sbHelp, "\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			RecDaubiLine(sbHelp, "\r\n//\t\tDo {0}", ItemNameFormatter.Format(baseGridNode, "GetNextMultirowItem"));
			DaubiLine(sbHelp, "\r\n// EndDo");
		}


		[BaseDesignerNodeMethodImplementer("Event")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateMainMethodForAction()
		{
			// Same exclusions as GenerateClickEventCode, but layout Image or Text actions are
			// excluded here instead of being the only case served.
			if (EventType == EventTypeEnum.Enter ||
				this.GetParent<ComboNode>() != null)
				return null;
			
			if (this.GetParent<LayoutContentNode>() != null &&
				(ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
				return null;

			if (this.GetParent<ActionsNode>() != null && this.GetParent<ActionsNode>().HasUserEvent())
				return null;
			
			return GenerateMainMethodContentForAction();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static public void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			RecDaubiLine(sb, "For &" + ItemNameFormatter.Format(baseGridNode, "SelectedItem") + " in &" + ItemNameFormatter.Format(baseGridNode, "AllSelectedItems"));

			// Only the exact string AllSelectedRows clears flags directly; any other scope, null
			// included, takes the grid-scan path.
			if (rowSelectionScope == "AllSelectedRows")
			{
					RecDaubiLine(sb, "&" + ItemNameFormatter.Format(baseGridNode, "SelectedItem") + ".IsSelected = False");
				RecDaubiLine(sb, "EndFor");
			}
			else
			{
					RecDaubiLine(sb, "For Each Line in " + ItemNameFormatter.Format(baseGridNode, "Grid"));
						// The generated If compares the current grid line's keys with the selected
						// item; the EndIf below closes it, and Exit leaves the scan after the
						// first match.
						baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), ItemNameFormatter.Format(baseGridNode, "SelectedItem"));
							RecDaubiLine(sb, "&" + ItemNameFormatter.Format(baseGridNode, "SelectedItem") + ".IsSelected = False");
							RecDaubiLine(sb, "Exit");
						RecDaubiLine(sb, "EndIf");
					RecDaubiLine(sb, "EndFor");
				RecDaubiLine(sb, "EndFor");
			}
		}
	}
}

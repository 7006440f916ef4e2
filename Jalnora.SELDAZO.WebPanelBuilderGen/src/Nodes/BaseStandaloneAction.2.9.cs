/*
 * Generates procedural source text for a standalone action node: its named event, click event,
 * row-positioning subroutine, confirmation helpers and user-subroutine help. Implementer
 * attributes tie each generator to a method name, such as those declared on the class. Each
 * generator checks where the node sits in the designer tree (grid actions, action group, layout
 * content, content button) and its settings, then returns a code string, or null when that member
 * is not emitted. The Event and ClickEvent generators split one body: Image and Text actions in
 * layout content get it in the click event, and the other emitted actions get it in the named
 * event. Grid-specific text is delegated to the enclosing BaseGridNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Data;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDefAttribute("ActionControl", ControlType_Enum.HtmlButton, ControlVisibilityType_Enum.All, "{InternalName}", true)]
	[VariableDefAttribute("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
	[VariableDefAttribute("Activity")]
	[MethodDefAttribute("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'E_{InternalName}'", true)]
	[MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "&{InternalName}_Action.Click", true)]
	[MethodDefAttribute("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
	{
		#region IMethodsGenerator Members

		/// <summary>
		/// Returns the body only for Image or Text actions whose direct parent is a
		/// LayoutContentNode, exactly the case GenerateMainMethodForAction skips, so such actions
		/// get their body once, through the click handler. Enter actions, actions in a group and
		/// content buttons get no click event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (EventType == EventTypeEnum.Enter || (this.GetParent() is ActionGroupNode))
				return null;

			ActionsNode actionsNode = this.GetParent() as ActionsNode;
			if (actionsNode != null && actionsNode.IsContentButton)
				return null;

			if (this.GetParent() is LayoutContentNode && (this.ActionType == ActionTypeEnum.Image || this.ActionType == ActionTypeEnum.Text))
				return GenerateMainMethodContentForAction();

			return null;
		}


		/// <summary>
		/// Writes a loop over the grid's lines that finds the line whose values equal the current
		/// ones and runs the user event there; produced only when NeedSetRowPositionSubrutine is
		/// set.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (!NeedSetRowPositionSubrutine)
				return null;

			BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			IEnumerable<string> conditions;

			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// Base-table grids compare each coded attribute's local reference with that of its
				// SQL attribute. The query is lazy and only runs at ToArray below.
				conditions = baseGridNode.GridAttributes
					.Where(a => Generator.GetIsAttributeCoded(a, GetGenerationContext()))
					.Select(a => string.Format("{0} = {1}", a.Reference.Local, ((AttributeNode)a.SqlAttribute).Reference.Local));
			}
			else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// SDT grids compare the Key member of each coded SDT variable with the Key of its
				// local reference; the Cast expects every item to be an SDTVariableNode.
				conditions = baseGridNode.GridSDTVariables
					.Where(v => Generator.GetIsVariableCoded(v, GetGenerationContext()))
					.Cast<SDTVariableNode>()
					.Select(v => string.Format("{0}.Key = {1}.Key", v.Name, v.Reference.Local));
			}
			else
			{
				// Other grids use "=" against each variable's Value, like the equality used by
				// the two branches above.
				conditions = baseGridNode.GridVariables
					.Where(x => Generator.GetIsVariableCoded(x, GetGenerationContext()))
					.Select(x => x.Name + " = " + x.Value);
			}

			sb.Append(String.Format("For Each line in {0}", baseGridNode.LocalInstanceName("Grid")))
				.AppendLine();

			// Conditions are joined with " and ", so A = B and C = D give "If A = B and C = D".
			sb.AppendFormat("If {0}", string.Join(" and ", conditions.ToArray()))
			  .AppendLine();

			DoUserEvent(sb);

			// Only base-table grids leave the loop at the first matching line; SDT and variable
			// grids keep scanning, so the user event can run on several matching lines.
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				sb.Append("Exit")
					.AppendLine();

			sb.Append("EndIf")
				.AppendLine();

			sb.Append("EndFor")
				.AppendLine();

			return sb.ToString();
		}

		/// <summary>
		/// Emits the placeholder comment only when confirmation is Conditional and
		/// GenerateConfirmNoSubroutine is set; otherwise null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sbConfirmNo = new StringBuilder();
				
				sbConfirmNo.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sbConfirmNo.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// Returns two commented sample lines plus one active assignment; with property names R
			// and M the text is "//&R = True", "//&M = \".........\"" and "&R = True", separated
			// by CRLF.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = this.GetConformedPanel() as WebFormNode;
				return (string.Format("//&{0} = True\r\n//&{1} = \".........\"",
					webFormNode.GetProperty("ConfirmationRequired"),
					webFormNode.GetProperty("ConfirmMessage")) +
					string.Format("\r\n&{0} = True",
					webFormNode.GetProperty("ConfirmationRequired")));
			}
			return null;
		}
		#endregion

		#region UserSub

		/// <summary>
		/// Returns help text only when the action belongs to a grid's actions, directly or through
		/// an action group, and the effective row selection is not None; otherwise an empty string,
		/// not null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();

			// Covers both tree shapes: grid, actions, action; and grid, actions, action group,
			// action.
			bool inGridActions = this.GetParent() is ActionsNode && this.GetParent().GetParent() is BaseGridNode;
			bool inGridActionGroup = this.GetParent() is ActionGroupNode
				&& this.GetParent().GetParent() is ActionsNode
				&& this.GetParent().GetParent().GetParent() is BaseGridNode;

			if ((inGridActions || inGridActionGroup) && EffectiveRowSelection() != RowSelectionEnum.None)
			{
				BaseGridNode baseGridNode;
				// The grid is two levels up under a direct Actions parent and three levels up
				// inside an action group, matching the two flags above.
				if (this.GetParent() is ActionsNode)
					baseGridNode = this.GetParent().GetParent() as BaseGridNode;
				else
					baseGridNode = this.GetParent().GetParent().GetParent() as BaseGridNode;

				// Single selection wraps the placeholder in the selected-row loop; multiple
				// selection uses the selected-items loop when the grid keeps that collection, and
				// the older multirow-iterator text otherwise.
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					baseGridNode.AppendSelectedRowIterationStart(sbHelp);
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					baseGridNode.AppendSelectedRowIterationEnd(sbHelp);
				}
				else if (baseGridNode.UsesSelectedItemsCollection)
				{
					baseGridNode.AppendSelectedItemsIterationStart(sbHelp);
					sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
					baseGridNode.AppendSelectedItemsIterationEnd(sbHelp);
				}
				else
				{
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
			}

			return sbHelp.ToString();
		}

		/// <summary>
		/// Lists selected help items as "&amp;Name", at most maxVariablesPerLine per commented
		/// line. With items A to E and a limit of 3 the output is "////\t\t&amp;A, &amp;B, &amp;C"
		/// then "////\t\t&amp;D, &amp;E"; with no selected items nothing is written.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int myVarCounter = 0;
			foreach (IGridItem variable in baseGridNode.GridItems)
			{
				if (!variable.IsSelectedHelpItem)
					continue;

				myVarCounter++;

				if (myVarCounter == 1)
					sbHelp.Append("////\t\t&" + variable.Name);
				else
					sbHelp.Append(", &" + variable.Name);

				// Resetting the counter makes the next item open a new line with the "////"
				// prefix.
				if (myVarCounter == maxVariablesPerLine)
				{
					myVarCounter = 0;
					sbHelp.AppendLine();
				}
			}
			// Ends a partly filled last line; if the count hit the limit exactly, the line was
			// already ended.
			if (myVarCounter != 0)
				sbHelp.AppendLine();
		}

		/// <summary>
		/// Writes a commented-out loop: reset, fetch the first item, repeat while MultiRowHasNext
		/// is True, then the placeholder and a fetch that advances to the next item.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}", baseGridNode.LocalMethodName("ResetMultirowIterator")).AppendLine();
			sbHelp.AppendFormat("// Do {0}", baseGridNode.LocalMethodName("GetNextMultirowItem")).AppendLine();
			sbHelp.AppendFormat("// Do While &{0} = True", baseGridNode.GetProperty("MultiRowHasNext")).AppendLine();

			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("//\t\tDo {0}", baseGridNode.LocalMethodName("GetNextMultirowItem")).AppendLine();

			sbHelp.AppendLine("// EndDo");
		}
		#endregion

		#region MethodsGeneration
		/// <summary>
		/// Returns the body except for Enter actions, actions in a group when the panel generates
		/// controller classes, Image or Text actions in layout content (the click event takes
		/// those) and content buttons.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (this.GetParent() is ActionGroupNode)
			{
				if ((this.GetConformedPanel() as WebFormNode).GenerateControllerClasses == WebFormGenerators_Enum.Yes)
					return null;
			}
			if (this.GetParent() is LayoutContentNode)
			{
				if (this.ActionType == ActionTypeEnum.Image || this.ActionType == ActionTypeEnum.Text)
					return null;
			}
			if (this.GetParent() is ActionsNode)
			{
				if ((this.GetParent() as ActionsNode).IsContentButton)
					return null;
			}
			return GenerateMainMethodContentForAction();
		}
		#endregion

		#region Append Shared Content

		/// <summary>
		/// "AllSelectedRows" clears IsSelected on every item of AllSelectedItems. Any other scope
		/// walks the grid lines for each item and clears it only on the line whose keys match; Exit
		/// leaves that grid loop at the first match, and EndIf closes the condition written by
		/// GenerateSelectedKeysMatchSDTConditionInIf.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.Append("For &" + baseGridNode.GetProperty("SelectedItem") + " in &" + baseGridNode.GetProperty("AllSelectedItems")).AppendLine();
				sb.Append("&" + baseGridNode.GetProperty("SelectedItem") + ".IsSelected = False").AppendLine();
				sb.Append("EndFor").AppendLine();
			}
			else
			{
				sb.Append("For &" + baseGridNode.GetProperty("SelectedItem") + " in &" + baseGridNode.GetProperty("AllSelectedItems")).AppendLine();
				sb.Append("For Each Line in " + baseGridNode.LocalInstanceName("Grid")).AppendLine();
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetProperty("SelectedItem"));
				sb.Append("&" + baseGridNode.GetProperty("SelectedItem") + ".IsSelected = False").AppendLine();
				sb.Append("Exit").AppendLine();
				sb.Append("EndIf").AppendLine();
				sb.Append("EndFor").AppendLine();
				sb.Append("EndFor").AppendLine();
			}
		}

		#endregion
	}
}

/*
 * Builds the generated-code text for a standalone action node, one string per designer method.
 * Each public Generate method marked with BaseDesignerNodeMethodImplementer supplies the body for
 * the named method, and most return null when nothing should be emitted. The parent node type and
 * the action type decide which method carries the main action content: GenerateClickEventCode
 * covers image and text actions under a LayoutContentNode, and GenerateMainMethodForAction covers
 * the other cases. Grid-related helpers locate the enclosing BaseGridNode and read its property
 * values to name the grid, variables and selection collections in loops over grid lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// StandaloneAction node.
    /// <<hideparent>>
    /// <<hidenode>>
    /// <nodeinformation>
    /// <role>To define standalone actions for the web grid</role>
    /// <content></content>
    /// </nodeinformation>
    /// </summary>
	[ControlDef("ActionControl", ControlType_Enum.CodeControl, ControlVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.UserDefined, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.UserDefined, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserDefined, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Security, MethodVisibilityType_Enum.UserDefined, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Security, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Security, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		#region Rules  ---------------------------------------------------------
		/// <summary>
		/// <nodeproperty name="Methods generator rules" category="Rules">
		/// <role>
		/// To define the methods for all grid actions
		/// </role>
		/// <type>String</type>
		/// <readonly>True</readonly>
		/// <value>Load, Delete, Update, Standalone</value>
		/// </nodeproperty>
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Enter events get no click body here, and GenerateMainMethodForAction also returns
			// null for them.
			if (this.EventType == EventTypeEnum.Enter)
			{
				return null;
			}
			// Actions under an ActionGroupNode or ActionsNode never get a click body; their
			// content, if any, comes from GenerateMainMethodForAction.
			if (Parent is ActionGroupNode)
			{
				return null;
			}
			else if (Parent is ActionsNode)
			{
				return null;
			}
			else if (Parent is LayoutContentNode)
			{
				// GenerateMainMethodForAction returns null for exactly these two action types
				// under a layout, so their content is emitted once, here. Other action types in a
				// layout fall through to null.
				if (((ActionTypeEnum)this.ActionType.Value) == ActionTypeEnum.Image)
					return GenerateMainMethodContentForAction();
				if (((ActionTypeEnum)this.ActionType.Value) == ActionTypeEnum.Text)
					return GenerateMainMethodContentForAction();
			}

			return null;
		}
		#endregion  ----------------------------------------------------------

		#region Rules  ---------------------------------------------------------
		/// <summary>
		/// <nodeproperty name="Methods generator rules" category="Rules">
		/// <role>
		/// To define the methods for all grid actions
		/// </role>
		/// <type>String</type>
		/// <readonly>True</readonly>
		/// <value>Load, Delete, Update, Standalone</value>
		/// </nodeproperty>
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// When NeedSetRowPositionSubrutine is false, no subroutine is produced and the method
			// returns null.
			if (NeedSetRowPositionSubrutine)
			{
				BaseGridNode baseGridNode = GetParent<BaseGridNode>();
				// The grid type picks the collection that supplies the key conditions. Base-table,
				// SDT and other grids each build their own "If" line.
				if (baseGridNode.GridType.Value.Equals((int)BaseGridNode.GridType_Enum.WithBaseTable))
				{
					// Only key attributes that are read-only and not auto-numbered become
					// "&name=value" terms. For example, two such attributes A and B give "If
					// &A=... and &B=...".
					IEnumerable<string> conditions = baseGridNode.GridAttributes
						.Where(att => att.IsKeyVar.Value && att.IsReadOnly.Value && !att.IsAuto.Value)
						.Select(att => "&" + att.Attribute.Text + "=" + att.InlinedAttributeCodeNotKey());
					StringBuilder sbHelp = new StringBuilder();
					sbHelp.AppendLine("For Each line in " + GenGetSubGridName(GetParent<BaseGridNode>(), "Grid"));
					sbHelp.AppendLine("If " + String.Join(" and ", conditions.ToArray()));
					// DoUserEvent writes into the same builder, so its output lands inside the If
					// for the matching line.
					DoUserEvent(sbHelp);
					// Exit stops the loop at the first matching line. Only the base-table branch
					// emits it, so the SDT and variable branches run through every line.
					sbHelp.AppendLine("Exit");
					sbHelp.AppendLine("EndIf");
					sbHelp.AppendLine("EndFor");
					return sbHelp.ToString();
				}
				else if (baseGridNode.GridType.Value.Equals((int)BaseGridNode.GridType_Enum.SDTGrid))
				{
					// Every key SDT variable counts here, with no read-only or auto filter.
					// Variable.Text is used without an added "&". Cast throws InvalidCastException
					// if an item is not an SDTVariableNode.
					IEnumerable<string> conditions = baseGridNode.GridSDTVariables
						.Where(sdt => sdt.IsKeyVar.Value)
						.Cast<SDTVariableNode>()
						.Select(sdt => sdt.Variable.Text + "=" + sdt.InlinedSDTCodeNotKey());
					StringBuilder sbHelp = new StringBuilder();
					sbHelp.AppendLine("For Each line in " + GenGetSubGridName(GetParent<BaseGridNode>(), "Grid"));
					sbHelp.AppendLine("If " + String.Join(" and ", conditions.ToArray()));
					DoUserEvent(sbHelp);
					sbHelp.AppendLine("EndIf");
					sbHelp.AppendLine("EndFor");
					return sbHelp.ToString();
				}
				else
				{
					// Other grid types filter GridVariables the same way as base-table attributes,
					// but write the variable text without an added "&".
					IEnumerable<string> conditions = baseGridNode.GridVariables
						.Where(att => att.IsKeyVar.Value && att.IsReadOnly.Value && !att.IsAuto.Value)
						.Select(att => att.Variable.Text + "=" + att.InlinedAttributeCodeNotKey());
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("For Each line in " + GenGetSubGridName(GetParent<BaseGridNode>(), "Grid"));
					sb.AppendLine("If " + String.Join(" and ", conditions.ToArray()));
					DoUserEvent(sb);
					sb.AppendLine("EndIf");
					sb.AppendLine("EndFor");
					return sb.ToString();
				}
			}
			return null;
		}
		#endregion  ----------------------------------------------------------

		#region Rules  ---------------------------------------------------------
		/// <summary>
		/// <nodeproperty name="Methods generator rules" category="Rules">
		/// <role>
		/// To define the methods for all grid actions
		/// </role>
		/// <type>String</type>
		/// <readonly>True</readonly>
		/// <value>Load, Delete, Update, Standalone</value>
		/// </nodeproperty>
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// The subroutine body is produced only for conditional confirmation when
			// GenerateConfirmNoSubroutine is set. It contains a single comment line.
			if (this.Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
			{
				StringBuilder sbHelp = new StringBuilder();
				sbHelp.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sbHelp.ToString();
			}
			else
				return null;
		}
		#endregion  ----------------------------------------------------------

		#region Rules  ---------------------------------------------------------
		/// <summary>
		/// <nodeproperty name="Methods generator rules" category="Rules">
		/// <role>
		/// To define the methods for all grid actions
		/// </role>
		/// <type>String</type>
		/// <readonly>True</readonly>
		/// <value>Load, Delete, Update, Standalone</value>
		/// </nodeproperty>
		/// </summary>
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// For conditional confirmation, the output has two commented-out assignments, for the
			// flag and for the message. It then has one active line setting the flag to True, and
			// all lines are joined with \r\n. The variable names come from the web form's
			// ConfirmationRequired and ConfirmMessage properties.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webForm = WebPanelHelper.GetWebPanel(GetTROFromDesignerNode(this)) as WebFormNode;
				string output = string.Format("//&{0} = True\r\n//&{1} = \".........\"", webForm.GetPropertyValue("ConfirmationRequired"), webForm.GetPropertyValue("ConfirmMessage"));
				output = output + string.Format("\r\n&{0} = True", webForm.GetPropertyValue("ConfirmationRequired"));
				return output;
			}
			else
				return null;
		}
		#endregion  ----------------------------------------------------------

		#region Rules  ---------------------------------------------------------
		/// <summary>
		/// <nodeproperty name="Methods generator rules" category="Rules">
		/// <role>
		/// To define the methods for all grid actions
		/// </role>
		/// <type>String</type>
		/// <readonly>True</readonly>
		/// <value>Load, Delete, Update, Standalone</value>
		/// </nodeproperty>
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			// Unlike the other generators, this one returns an empty string rather than null when
			// there is no grid or no row selection.
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode baseGridNode = null;
			// A grid is found in only two shapes: grid > ActionsNode > action, or grid >
			// ActionsNode > ActionGroupNode > action. Any other placement leaves baseGridNode
			// null, and no help text is produced.
			if (Parent is ActionsNode)
			{
				if (Parent.Parent is BaseGridNode)
					baseGridNode = Parent.Parent as BaseGridNode;
			}
			else if (Parent is ActionGroupNode)
			{
				if (Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode)
					baseGridNode = Parent.Parent.Parent as BaseGridNode;
			}

			if (baseGridNode != null && EffectiveRowSelection() != RowSelectionEnum.None)
			{
				// Single selection wraps one comment line between the start and end blocks from
				// SelectionHelpCodeGenerator.
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					SelectionHelpCodeGenerator.AppendSingleRowSelectionStart(baseGridNode, sbHelp);
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					SelectionHelpCodeGenerator.AppendSingleRowSelectionEnd(baseGridNode, sbHelp);
				}
				else if (SelectionHelpCodeGenerator.UsesMultiRowSelectionCollection(baseGridNode))
				{
					SelectionHelpCodeGenerator.AppendMultiRowSelectionStart(baseGridNode, sbHelp);
					sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
					SelectionHelpCodeGenerator.AppendMultiRowSelectionEnd(baseGridNode, sbHelp);
				}
				else
				{
					// Any other multi-row setup falls back to a commented-out iterator loop.
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
			}
			return sbHelp.ToString();
		}
		#endregion  ----------------------------------------------------------

		/// <summary>
		/// Writes "&amp;name" for each non-null grid item, with maxVariablesPerLine names per line
		/// and each line starting "////\t\t". With five items and a maximum of 3, this gives
		/// "&amp;a, &amp;b, &amp;c" on one line and "&amp;d, &amp;e" on the next. Null items are
		/// skipped and not counted.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int CountVariables = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (gridItem != null)
				{
					CountVariables++;

					if (CountVariables == 1)
						sbHelp.Append("////\t\t&" + gridItem.InternalName);
					else
						sbHelp.Append(", &" + gridItem.InternalName);

					// Resetting the counter makes the next item open a new prefixed line. The
					// count is at least 1 after incrementing, so a maximum of 0 or less never
					// matches and puts every name on one line.
					if (CountVariables == maxVariablesPerLine)
					{
						CountVariables = 0;
						sbHelp.AppendLine();
					}
				}
			}
			// Ends a partly filled last line. When the count is an exact multiple, the newline was
			// already written, so no blank line is added.
			if (CountVariables != 0)
				sbHelp.AppendLine();
		}

		#region Rules
		/// <summary>
		/// <nodeproperty name="Methods generator rules" category="Rules">
		/// <role>
		/// To define the methods for all grid actions
		/// </role>
		/// <type>String</type>
		/// <readonly>True</readonly>
		/// <value>Load, Delete, Update, Standalone</value>
		/// </nodeproperty>
		/// </summary>

		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			// Every line starts with "//", so the emitted loop is commented out. It resets the
			// iterator, fetches the first item, and loops while the has-next variable is True,
			// fetching the next item at the end of each pass.
			sbHelp.AppendLine("// Do " + baseGridNode.GetPropertyValueAsString("ResetMultirowIterator"));
			sbHelp.AppendLine("// Do " + baseGridNode.GetPropertyValueAsString("GetNextMultirowItem"));
			sbHelp.AppendLine("// Do While &" + baseGridNode.GetPropertyValue("MultiRowHasNext") + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetPropertyValueAsString("GetNextMultirowItem"));
			sbHelp.AppendLine("// EndDo");
		}
		#endregion  ----------------------------------------------------------

		#region Rules  ---------------------------------------------------------
		/// <summary>
		/// <nodeproperty name="Methods generator rules" category="Rules">
		/// <role>
		/// To define the methods for all grid actions
		/// </role>
		/// <type>String</type>
		/// <readonly>True</readonly>
		/// <value>Load, Delete, Update, Standalone</value>
		/// </nodeproperty>
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (this.EventType == EventTypeEnum.Enter)
			{
				return null;
			}

			// Actions inside an action group get no main event when the web form uses the Grid
			// generator.
			if (Parent is ActionGroupNode)
			{
				WebFormNode webForm = WebPanelHelper.GetWebPanel(GetTROFromDesignerNode(this)) as WebFormNode;
				if (WebPanelHelper.GetGenerator(webForm) == WebFormGenerators_Enum.Grid)
					return null;
			}

			// These two action types under a layout get their content from GenerateClickEventCode
			// instead.
			if (Parent is LayoutContentNode)
			{
				if (((ActionTypeEnum)this.ActionType.Value) == ActionTypeEnum.Image)
					return null;
				if (((ActionTypeEnum)this.ActionType.Value) == ActionTypeEnum.Text)
					return null;
			}

			if (Parent is ActionsNode)
			{
				// When IsActionGroupNodeChild reports true for the parent ActionsNode, no main
				// event is produced.
				if (IsActionGroupNodeChild((ActionsNode)Parent))
				{
					return null;
				}
			}

			// All remaining placements and action types get the main action content here.
			return GenerateMainMethodContentForAction();
		}
		#endregion  ----------------------------------------------------------

		#region Common methods

		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The comparison is an exact, case-sensitive string match. Any other scope, including
			// null, takes the else branch.
			if (rowSelectionScope == "AllSelectedRows")
			{
				// Clears IsSelected on every item in the all-selected collection, whether or not
				// its row is in the grid.
				sb.AppendLine("For &" + baseGridNode.GetPropertyValue("SelectedItem") + " in &" + baseGridNode.GetPropertyValue("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetPropertyValue("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				// For each selected item, scans the grid lines and clears IsSelected only when a
				// line's keys match the item. Exit stops at the first matching line.
				sb.AppendLine("For &" + baseGridNode.GetPropertyValue("SelectedItem") + " in &" + baseGridNode.GetPropertyValue("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + GenGetSubGridName(baseGridNode, "Grid"));
				// The EndIf appended below closes the If that this call writes, using the
				// key-match expressions converted from the grid.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetPropertyValue("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetPropertyValue("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		#endregion
	}
}

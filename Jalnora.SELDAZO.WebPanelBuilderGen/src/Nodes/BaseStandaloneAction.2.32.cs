/*
 * Generates text for a standalone action node in a web panel. The class attributes declare the
 * methods, variables and control the action owns, and each method tagged
 * BaseDesignerNodeMethodImplementer returns the text for the declared method of that name, or null
 * to leave it out. The click and event generators split the action body between them, so at most
 * one of them emits it. The grid helpers build loops over grid lines, key-matching conditions and
 * commented help text from the enclosing grid node's properties and items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.SubRuntime, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.SubRuntime, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.SubRuntime, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	
	public abstract partial class BaseStandaloneAction : NoSkipAction, 
		IMethodsGenerator,
		IInitialize,
		IBaseDesignerNode,
		IVariablesGenerator,
		INodeValidProperty
	{
		#region Generation


		/// <summary>
		/// Returns the action body only when the parent is a LayoutContentNode and the action type
		/// is Image or Text. Enter events, combo parents and ActionsNode parents that handle action
		/// events get null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (Parent is ComboNode)
				return null;

			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionEvents)
				return null;

			if (Parent is LayoutContentNode)
			{
				if (Type == ActionTypeEnum.Image)
					return GenerateMainMethodContentForAction();

				if (Type == ActionTypeEnum.Text)
					return GenerateMainMethodContentForAction();
			}
			return null;
		}


		/// <summary>
		/// Emits a "For Each line in &lt;grid&gt;" loop whose If condition joins the key items with
		/// " and ", so the user event runs on the matching row. For example, key items A and B with
		/// Key K and locations L and M give "If &amp;A = K.L and &amp;B = K.M". Base-table grids
		/// take their keys from GridAttributes, SDT grids from GridSDTVariables, and all other grid
		/// types from GridVariables.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			StringBuilder bc = new StringBuilder();
			// This returns null before any grid lookup, so actions that need no row positioning
			// never require a grid ancestor.
			if (!NeedSetRowPositionSubrutine)
				return null;

			// The result is used without a null check, so the steps below need an enclosing
			// BaseGridNode.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			if (baseGridNode.GetPropertyValueStr<BaseGridNode.GridType_Enum>("GridType") == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				IEnumerable<string> keyCondition = baseGridNode.GridAttributes.Where(p => p.IsKey).Select(p =>
					"&" + p.AttributeName + " = " + p.Key + "." + p.AttributeLocation);
				bc = new StringBuilder();
				bc.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetPropertyValue<string>("Grid"));
				bc.AppendLine("If " + string.Join(" and ", keyCondition.ToArray()));
				DoUserEvent(bc);
				// Only the base-table branch leaves the loop after the first match; the other two
				// branches keep scanning every line.
				bc.AppendLine("Exit");
				bc.AppendLine("EndIf");
				bc.AppendLine("EndFor");
				return bc.ToString();
			}

			if (baseGridNode.GetPropertyValueStr<BaseGridNode.GridType_Enum>("GridType") == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// The items are filtered on IsKey before the cast, so only key items must be
				// SDTVariableNode.
				IEnumerable<string> sdtKeyCondition = baseGridNode.GridSDTVariables.Where(p => p.IsKey).Cast<SDTVariableNode>().Select(
					p => "&" + p.VariableName + " = " + p.Key + "." + p.VariableLocation);
				bc = new StringBuilder();
				bc.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetPropertyValue<string>("Grid"));
				bc.AppendLine("If " + string.Join(" and ", sdtKeyCondition.ToArray()));
				DoUserEvent(bc);
				bc.AppendLine("EndIf");
				bc.AppendLine("EndFor");
				return bc.ToString();
			}

			IEnumerable<string> variableKeyCondition = baseGridNode.GridVariables.Where(p => p.IsKey).Select(
				p => "&" + p.VariableName + " = " + p.Key + "." + p.VariableLocation);
			bc = new StringBuilder();
			bc.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetPropertyValue<string>("Grid"));
			bc.AppendLine("If " + string.Join(" and ", variableKeyCondition.ToArray()));
			DoUserEvent(bc);
			bc.AppendLine("EndIf");
			bc.AppendLine("EndFor");
			return bc.ToString();
		}



		/// <summary>
		/// Produces the cancel-confirmation subroutine only for conditional confirmation when
		/// GenerateConfirmNoSubroutine is set; its body is a single comment line.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// For conditional confirmation, reads variable names from the web form that is the target
		/// of the enclosing WebFormNode. If those properties hold "Req" and "Msg", the output is
		/// "//&amp;Req = True", "//&amp;Msg = \".........\"" and then the active line "&amp;Req =
		/// True".
		/// </summary>
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = GetParent<WebFormNode>().TargetNode as WebFormNode;
				return string.Format("{0}{1}"
					, string.Format("//&{0} = True\r\n//&{1} = \".........\"",
					   webFormNode.GetPropertyValueStr<string>("ConfirmationRequired"), webFormNode.GetPropertyValueStr<string>("ConfirmMessage"))
					, string.Format("\r\n&{0} = True", webFormNode.GetPropertyValueStr<string>("ConfirmationRequired"))
				);
			}
			return null;
		}

		/// <summary>
		/// Finds the grid either as the parent of an ActionsNode parent or three levels up when the
		/// action sits in a combo inside actions. With no grid, or when the effective row selection
		/// is None, it returns an empty string rather than null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp;
			BaseGridNode baseGridNode;

			sbHelp = new StringBuilder();
			if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
			{
				baseGridNode = Parent.Parent as BaseGridNode;
			}
			else if (Parent is ComboNode &&
			         Parent.Parent is ActionsNode &&
			         Parent.Parent.Parent is BaseGridNode) // Action used in combo node
			{
				baseGridNode = Parent.Parent.Parent as BaseGridNode;
			}
			else
			{
				baseGridNode = null;
			}
			
			if (baseGridNode != null && EffectiveRowSelection() != RowSelectionEnum.None)
			{
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					baseGridNode.GenerateSingleRowHelpHeader(sbHelp);
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					baseGridNode.GenerateSingleRowHelpFooter(sbHelp);
				}
				else if (baseGridNode.IsBasicTable())
				{
					// Multi-row selection on a basic table falls back to the commented iterator
					// loop instead of the variable list.
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
				else
				{
					baseGridNode.GenerateMultiRowHelpHeader(sbHelp);
					sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
					baseGridNode.GenerateMultiRowHelpFooter(sbHelp);
				}
			}

			return sbHelp.ToString();
		}

		/// <summary>
		/// Writes the names of grid items marked UseInHelpInfo as commented lines,
		/// maxVariablesPerLine names to a line. With seven such items and a maximum of 3, the lines
		/// hold 3, 3 and 1 names. Skipped items do not advance the counter.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int cntInLine;

			cntInLine = 0;
			foreach (IGridItem item in baseGridNode.GridItems)
			{
				if (!item.UseInHelpInfo)
					continue;

				cntInLine++;
				if (cntInLine == 1)
				{
					sbHelp.Append("////\t\t&" + item.VariableName);
				}
				else
				{
					sbHelp.Append(", &" + item.VariableName);
				}

				if (cntInLine == maxVariablesPerLine)
				{
					cntInLine = 0;
					sbHelp.AppendLine();
				}
			}

			// Ends a partly filled last line; a full line already ended inside the loop, so this
			// avoids an extra blank line.
			if (cntInLine != 0)
				sbHelp.AppendLine();
		}

		/// <summary>
		/// Appends a fully commented loop skeleton: reset the iterator, fetch the first item, loop
		/// while the has-next variable is True, and fetch the next item at the end of each pass.
		/// All names come from grid properties.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}", baseGridNode.GetPropertyValueStr<string>("ResetMultirowIterator"));
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetPropertyValueStr<string>("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetPropertyValueStr<string>("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetPropertyValueStr<string>("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}



		/// <summary>
		/// The complement of GenerateClickEventCode: Image and Text actions in a LayoutContentNode
		/// get null here because their body goes to the click event instead.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (Parent is ComboNode)
				return null;

			if (Parent is LayoutContentNode)
			{
				if (Type == ActionTypeEnum.Image)
					return null;

				if (Type == ActionTypeEnum.Text)
					return null;
			}

			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionEvents)
				return null;

			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// rowSelectionScope must not be null, since Equals is called on it. For "AllSelectedRows"
		/// each selected item is simply cleared. For any other scope, each selected item is matched
		/// against grid lines by key, and the loop clears it and exits at the first matching line.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope.Equals("AllSelectedRows"))
			{
				sb.AppendLine("For &" + baseGridNode.GetPropertyValueStr<string>("SelectedItem") + " in &" + baseGridNode.GetPropertyValueStr<string>("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetPropertyValueStr<string>("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine("For &" + baseGridNode.GetPropertyValueStr<string>("SelectedItem") + " in &" + baseGridNode.GetPropertyValueStr<string>("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetPropertyValue<string>("Grid"));
				// The grid node supplies the condition comparing the current line's keys with the
				// selected item; the EndIf two lines below closes it.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetPropertyValueStr<string>("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetPropertyValueStr<string>("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
		#endregion
	}
}

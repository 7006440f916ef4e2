/*
 * Generates script-text snippets for a standalone action node in a web panel, including actions
 * placed inside a grid's actions. The class attributes declare the methods, variables and link
 * control that the node contributes. Methods marked BaseDesignerNodeMethodImplementer return the
 * body text for one declared method name, or null to emit nothing. The grid-related generators
 * find the owning BaseGridNode by walking up the parents and hand it the selection scaffolding.
 * The static helpers append multi-row selection loops to a StringBuilder the caller supplies.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Core;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Design;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ErrorHandling;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Predefined;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Name templates use the {InternalName} placeholder; for an action with InternalName Delete
	/// they read E_Delete, U_Delete, Delete_Action and &amp;Delete_Action.Click.
	/// </summary>
	[MethodDef("Event",
		MethodType_Enum.eSubProcedure, 
		MethodVisibilityType_Enum.ePrivate, 
		"'E_{InternalName}'")]

	[MethodDef("UserSub",
		MethodType_Enum.eServerUserSubroutine, 
		MethodVisibilityType_Enum.ePublic, 
		"'U_{InternalName}'", 
		false)]

	[MethodDef("SetRowPosition", 
		MethodType_Enum.eServerUserSubroutine, 
		MethodVisibilityType_Enum.ePrivate, 
		"'E_SetRowPosition({InternalName})'")]

	[MethodDef("ConfirmNo", 
		MethodType_Enum.eServerUserSubroutine, 
		MethodVisibilityType_Enum.ePublic,
		"'U_ConfirmNo({InternalName})'", 
		false)]
		
	[VariableDef("Activity")]
	
	[ControlDef("ActionControl", 
		ControlType_Enum.eLink, 
		ControlVisibilityType_Enum.ePrivate, 
		"{InternalName}")]

	[VariableDef("Action", VariableVisibilityType_Enum.ePrivate, "{InternalName}_Action")]
	
	
	[MethodDef("ClickEvent",
		MethodType_Enum.eSubProcedure, 
		MethodVisibilityType_Enum.ePrivate, 
		"&{InternalName}_Action.Click")]
	public abstract class BaseStandaloneAction: NoSkipAction, IMethodsGenerator
	{
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// Returns null so that no SetRowPosition body is emitted when the flag is off.
			if (!NeedSetRowPositionSubrutine)
			{
				return null;
			}

			// Requires a BaseGridNode ancestor, because its members are read directly below.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			// Three branches by grid type: base table attributes, SDT grid variables, or plain
			// grid variables. Each emits a For Each line loop whose If joins one equality per
			// ScanPos item with " and ", e.g. two items give "If A = X and B = Y".
			if (baseGridNode.GridTypeGeneration == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				IEnumerable<string> sbSearch = baseGridNode.GridAttributes
					.Where(att => att.ScanPos)
					.Select(att => ObjectUtils.ValueSetExpression(att.Attribute) + " = "+ ObjectUtils.ValueSetExpression((ISDTMemberNode)att.Parent.Parent));

				StringBuilder usrsubCode = new StringBuilder();
				usrsubCode.AppendLine("For Each line in " + baseGridNode.Grid);
				usrsubCode.AppendLine("If " + String.Join(" and ", sbSearch.ToArray()));
				DoUserEvent(usrsubCode);
				// Only the base-table branch emits Exit, so the loop stops at the first matching
				// row; the other branches run the user event for every matching row.
				usrsubCode.AppendLine("Exit");
				usrsubCode.AppendLine("EndIf");
				usrsubCode.AppendLine("EndFor");
				return usrsubCode.ToString();
			}
			if (baseGridNode.GridTypeGeneration == BaseGridNode.GridType_Enum.SDTGrid)
			{
				IEnumerable<string> sbSearch = baseGridNode.GridSDTVariables
					.Where(gridSdtVar => gridSdtVar.ScanPos)
					.Cast<SDTVariableNode>()
					.Select(gridSdtVar => $"{ObjectUtils.ValueSetExpression(gridSdtVar)} = {ObjectUtils.ValueSetExpression(gridSdtVar.GridVariableReference)}");
						
				StringBuilder sbRet = new StringBuilder();
				sbRet.AppendLine("For Each line in " + baseGridNode.Grid);
				sbRet.AppendLine("If " + String.Join(" and ", sbSearch.ToArray()));
				DoUserEvent(sbRet);
				sbRet.AppendLine("EndIf");
				sbRet.AppendLine("EndFor");
				return sbRet.ToString();
			}

			IEnumerable<string> grdVareCode = baseGridNode.GridVariables.Where(gridVar => gridVar.ScanPos)
				.Select(gridVar => ObjectUtils.ValueSetExpression(gridVar.BaseVariable) + " = " +  ObjectUtils.ValueSetExpression(gridVar.GridVariableReference));

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("For Each line in "+ baseGridNode.Grid);
			sb.AppendLine("If " + String.Join(" and ", grdVareCode.ToArray()));
			DoUserEvent(sb);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// The ConfirmNo body is produced only for conditional confirmation with the flag set,
			// and it holds just a comment line.
			if (Confirm == ConfirmTypeEnum.Conditional
				&& GenerateConfirmNoSubroutine)
			{
				StringBuilder confirmNoCode = new StringBuilder();
				confirmNoCode.AppendLine(@"// This subrutine is executed when the user cancels the confirmation dialog");
				return confirmNoCode.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				var page = this.RootModule as WebFormNode;
				
				// With ConfirmationRequired CR and ConfirmMessage CM this yields two commented
				// lines, //&CR = True and //&CM = "........." and then the active line &CR = True.
				return 
					string.Format("//&{0} = True\r\n//&{1} = \".........\"", page.ConfirmationRequired, page.ConfirmMessage) 
					+ string.Format("\r\n&{0} = True", page.ConfirmationRequired);
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{	
			StringBuilder usrsubCode = new StringBuilder();

			// Only two placements qualify: directly in a grid's ActionsNode, or in an
			// ActionGroupNode inside that ActionsNode. Otherwise the method returns an empty
			// string, not null.
			if (!(this.ParentNode is ActionsNode
					&& this.ParentNode.ParentNode is BaseGridNode)
				&& !(this.ParentNode is ActionGroupNode
					&& this.ParentNode.ParentNode is ActionsNode
					&& this.ParentNode.ParentNode.ParentNode is BaseGridNode))
			{
				return usrsubCode.ToString();
			}

			// The default RowSelectionEnum value means no row selection, so no helper text is
			// emitted.
			if (EffectiveRowSelection() == default(RowSelectionEnum))
			{
				return usrsubCode.ToString();
			}

			BaseGridNode baseGridNode;
			if (this.ParentNode is ActionsNode)
				baseGridNode = this.ParentNode.ParentNode as BaseGridNode;
			else
				baseGridNode = this.ParentNode.ParentNode.ParentNode as BaseGridNode;

			// Single selection wraps a placeholder comment in the grid's start and end code.
			// Multiple selection uses the selected-items collection when the grid has one, and the
			// iterator template otherwise.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				baseGridNode.AppendSingleSelectionStartCode(usrsubCode);
				usrsubCode.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				baseGridNode.AppendSingleSelectionEndCode(usrsubCode);
			}
			else
				if (baseGridNode.UsesSelectedItemsCollection)
				{
					baseGridNode.AppendMultipleSelectionStartCode(usrsubCode);
					usrsubCode.AppendLine("////\t Specific User Code - You can use the following variables");
					// Lists the multirow grid items three per commented line.
					PutSelectedHelpItemsInLine(usrsubCode, baseGridNode, 3);
					baseGridNode.AppendMultipleSelectionEndCode(usrsubCode);
				}
				else
				{
					GenerateDeprecatedUserSubHelperCode(usrsubCode, baseGridNode);
				}

			return usrsubCode.ToString();
		}

		/// <summary>
		/// Puts the help items of the selected grid items in a line, given a line-size.
		/// </summary>
		void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// Counts the items already written on the current line and resets after
			// maxVariablesPerLine. With 7 items and a maximum of 3, the lines hold a,b,c / d,e,f /
			// g.
			int counter = 0;

			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				// Only items that IsMultirowExpression accepts are listed.
				if (!IsMultirowExpression(gridItem))
				{
					continue;
				}

				counter++;
				if (counter == 1)
				{
					sbHelp.Append("////\t\t&" + GridItemReference(gridItem));
				}
				else
				{
					sbHelp.Append(", &" + GridItemReference(gridItem));
				}

				if (counter == maxVariablesPerLine)
				{
					counter = 0;
					sbHelp.AppendLine();
				}
			}

			// Ends a partially filled last line. When the count is an exact multiple of the
			// maximum, the loop has already written the line break, so no blank line is added.
			if (counter > 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Emits the older multi-row pattern as commented-out text: reset the iterator, fetch the
		/// first item, then loop while MultiRowHasNext is True, fetching the next item at the end
		/// of each pass.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendLine("// Do " + baseGridNode.ResetMultirowIterator);
			sbHelp.AppendLine("// Do " + baseGridNode.GetNextMultirowItem);
			sbHelp.AppendLine("// Do While &" + baseGridNode.MultiRowHasNext + " = True");
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetNextMultirowItem);
			sbHelp.AppendLine("// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// Returns null in four cases: Enter events, groups under the thin-client generator,
			// image or text actions in a layout content, and actions whose ActionsNode needs a
			// double-click method. Every other case builds the main body.
			if (EventType == BaseStandaloneAction.EventTypeEnum.Enter)
			{
				return null;
			}

			if (this.ParentNode is ActionGroupNode
				&& this.GetWebFormDefaultValueGenerator() == WebFormGenerators_Enum.eThinClient)
			{
				return null;
			}

			if (this.ParentNode is LayoutContentNode
				&& (ActionType == ActionTypeEnum.Image
					|| ActionType == ActionTypeEnum.Text))
			{
				return null;
			}
			
			ActionsNode actionNodeParent = this.ParentNode as ActionsNode;
			if (actionNodeParent != null)
			{
				if (actionNodeParent.NeedDoubleClickMethod())
				{
					return null;
				}
			}

			return GenerateMainMethodContentForAction();
		}

		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The scope is matched as an exact string. For AllSelectedRows, every selected item is
			// deselected without consulting the grid.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
				sb.AppendLine("&" + baseGridNode.SelectedItem + ".IsSelected = False");
				sb.AppendLine("EndFor");
				return;
			}

            // For other scopes, an item is deselected only when its keys match a grid row. Exit
            // leaves the row loop after the first match, and the two EndFor lines close the row
            // loop and then the item loop.
            sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
			sb.AppendLine("For Each Line in " + baseGridNode.Grid);
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
            sb.AppendLine("&" + baseGridNode.SelectedItem + ".IsSelected = False");
			sb.AppendLine("Exit");			
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}

		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// For AllSelectedRows the whole collection is assigned at once.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.SelectedItems + " = &" + baseGridNode.AllSelectedItems);
				return;
			}

			// For other scopes, SelectedItems is rebuilt from empty and receives each selected
			// item that matches a grid row. Because of Exit, each item is added at most once.
			sb.AppendLine("&" + baseGridNode.SelectedItems + " = new()");
            sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);
			sb.AppendLine("For Each Line in " + baseGridNode.Grid);
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
			sb.AppendLine("&" + baseGridNode.SelectedItems + ".Add(&" + baseGridNode.SelectedItem + ")");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
	}
}

/*
 * Generates source-text snippets for an action node that sits in a designer tree: a
 * row-positioning loop over the parent grid, confirmation helper lines, help text for the user
 * subroutine, and code for multi-row selection. The methods marked with
 * BaseDesignerNodeMethodImplementer are tied by name to methods declared in the class attributes,
 * and most of them return null when the action's settings make that method unnecessary. Each
 * generator walks up through GetParent to the enclosing grid or web form to get control, variable
 * and method names. It then writes the output line by line into a StringBuilder through AppendLine
 * or Append.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using IGxAttribute=Jalnora.SELDAZO.Common.IGxAttribute;
using SDTVariableNode = Jalnora.SELDAZO.ObjectDesigner.SDT.SDTVariableNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("ConfirmNo",			MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,	"'U_ConfirmNo({InternalName})'",			onlyOnDemand: false)]
	[MethodDef("SetRowPosition",	MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public,	"'E_SetRowPosition({InternalName})'",	onlyOnDemand: true)]
	[ControlDef("ActionControl",	ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("UserSub",			MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,	"'U_{InternalName}'",					onlyOnDemand: false)]
	[MethodDef("ClickEvent",		MethodType_Enum.Event, MethodVisibilityType_Enum.Public,		"&{InternalName}_Action.Click",			onlyOnDemand: true)]
	[MethodDef("Event",				MethodType_Enum.Event, MethodVisibilityType_Enum.Public,		"'E_{InternalName}'",					onlyOnDemand: true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction
	{
		#region IMethodsGenerator
		/// <summary>
		/// Returns null unless NeedSetRowPositionSubrutine is set. Otherwise it emits a loop over
		/// the grid lines whose If test joins the key names with " and ". For example, keys
		/// CustomerId and OrderId give "If CustomerId and OrderId".
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (!NeedSetRowPositionSubrutine)
				return null;

			StringBuilder sbMethod = new StringBuilder();
			// parentNode is used without a null check, so this method expects the action to have a
			// BaseGridNode ancestor.
			var parentNode = GetParent<BaseGridNode>();
			if (parentNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				var conditions = parentNode.GridAttributes.Where(a => a.IsKey).Select(c=>(string)c.Name);
				AppendLine(sbMethod, "For Each line in " + parentNode.GetControlName("Grid"));
				AppendLine(sbMethod, "If " + string.Join(" and ", conditions.ToArray()));
				DoUserEvent(sbMethod);
				// Only the base-table branch emits Exit, so that loop stops at the first matching
				// line. The variable and SDT branches keep scanning.
				AppendLine(sbMethod, "Exit");
				AppendLine(sbMethod, "EndIf");
				AppendLine(sbMethod, "EndFor");
				return sbMethod.ToString();
			}

			IEnumerable<string> nodeConditionals;
			if (parentNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// Cast throws InvalidCastException if any key element in GridSDTVariables is not
				// an SDTVariableNode.
				nodeConditionals = parentNode.GridSDTVariables.Where(a => a.IsKey).Cast<SDTVariableNode>().Select(c=>c.Name);
			}
			else
			{
				nodeConditionals = parentNode.GridVariables.Where(a => a.IsKey).Select(c=>c.Name);
			}

			AppendLine(sbMethod, "For Each line in " + parentNode.GetControlName("Grid"));
			// With no key items, string.Join yields an empty string and the emitted line is just
			// "If ".
			AppendLine(sbMethod, "If " + string.Join(" and ", nodeConditionals.ToArray()));
			DoUserEvent(sbMethod);
			AppendLine(sbMethod, "EndIf");
			AppendLine(sbMethod, "EndFor");
			return sbMethod.ToString();
		}
		#endregion

		#region ConfirmSubroutine
		/// <summary>
		/// Emits only a placeholder comment as the body. It is produced only for conditional
		/// confirmation with GenerateConfirmNoSubroutine set.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			if (Confirm != ConfirmTypeEnum.Conditional || !GenerateConfirmNoSubroutine)
				return null;

			StringBuilder sbMethod = new StringBuilder();
			AppendLine(sbMethod, "// This subrutine is executed when the user cancels the confirmation dialog");

			return sbMethod.ToString();
		}
		#endregion
		#region RequiredConfirmHelper
		/// <summary>
		/// For conditional confirmation, emits two commented-out sample assignments for the web
		/// form's confirmation flag and message. It then adds a live line that sets the flag to
		/// True.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				var wbParent = GetParentWebForm();
				return string.Concat(string.Format("//&{0} = True\r\n//&{1} = \".........\"", wbParent.GetVariableName("ConfirmationRequired"), wbParent.GetVariableName("ConfirmMessage")),
					string.Format("\r\n&{0} = True", wbParent.GetVariableName("ConfirmationRequired")));
			}
			else
				return null;
		}
		#endregion
		#region UserSubHelper
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp;
			BaseGridNode parentNode;
			bool isInGrid;
			sbHelp = new StringBuilder();
			// The action counts as in a grid when its ActionsNode parent sits directly under a
			// grid, or when its ActionGroupNode sits under an ActionsNode that sits under a grid.
			if (GetParent() is ActionsNode)
				isInGrid = GetParent().GetParent() is BaseGridNode;
			else if (GetParent() is ActionGroupNode)
				isInGrid = GetParent().GetParent() is ActionsNode && GetParent().GetParent().GetParent() is BaseGridNode;
			else
				isInGrid = false;
			// Returns an empty string rather than null when there is no grid or the row selection
			// is SingleOrNone.
			if (!isInGrid || EffectiveRowSelection() == RowSelectionEnum.SingleOrNone)
				return sbHelp.ToString();

			// The depth chosen here matches the isInGrid check above, so the as-cast yields the
			// grid found there.
			if (GetParent() is ActionsNode)
				parentNode = GetParent().GetParent() as BaseGridNode;
			else
				parentNode = GetParent().GetParent().GetParent() as BaseGridNode;

			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				parentNode.GenerateSingleSelectionHelpHeader(sbHelp);
				AppendLine(sbHelp, "//\t\tSpecific User Code - You can use all grid variables and attributes");
				parentNode.GenerateSingleSelectionHelpFooter(sbHelp);
			}
			else if (parentNode.HasAttributeNameCollision())
			{
				// When grid attribute names collide, the older iterator-style help text is emitted
				// instead of the selected-items variables.
				GenerateDeprecatedUserSubHelperCode(sbHelp, parentNode);
			}
			else
			{
				parentNode.GenerateSelectedItemsVariables(sbHelp);
				AppendLine(sbHelp, "////\t Specific User Code - You can use the following variables");
				// Lists the key items three per line.
				PutSelectedHelpItemsInLine(sbHelp, parentNode, 3);
				parentNode.GenerateSelectedItemsHelpFooter(sbHelp);
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Writes the names of the key items, maxVariablesPerLine per line, and skips non-key items
		/// without counting them. For example, keys A, B, C, D with a maximum of 3 give
		/// "////\t\t&amp;A, &amp;B, &amp;C" and then "////\t\t&amp;D". With no keys, nothing is
		/// written.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int currentVariable;
			currentVariable = 0;
			foreach (var item in baseGridNode.GridItems)
			{
				if (!item.IsKey)
					continue;
				currentVariable++;
				if (currentVariable == 1)
				{
					Append(sbHelp, "////\t\t&" + item.Name);
				}
				else
				{
					Append(sbHelp, ", &" + item.Name);
				}
				if (currentVariable == maxVariablesPerLine)
				{
					currentVariable = 0;
					sbHelp.AppendLine();
				}
			}
			// Ends a partly filled last line. When the count is an exact multiple of the maximum,
			// the loop has already ended the line, so no blank line is added.
			if (currentVariable != 0)
				sbHelp.AppendLine();
		}

		/// <summary>
		/// Emits a commented-out loop that resets the grid's multi-row iterator, fetches items
		/// while the MultiRowHasNext variable is True, and fetches the next item at the end of each
		/// pass.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			AppendLine(sbHelp, "// Do " + baseGridNode.GetMethodName("ResetMultirowIterator"));
			AppendLine(sbHelp, "// Do " + baseGridNode.GetMethodName("GetNextMultirowItem"));
			AppendLine(sbHelp, string.Concat("// Do While &", baseGridNode.GetVariableName("MultiRowHasNext"), " = True"));
			AppendLine(sbHelp, "//\t\t<Specific User Code, you can use all grid variables and attributes>");
			AppendLine(sbHelp, "//\t\tDo " + baseGridNode.GetMethodName("GetNextMultirowItem"));
			AppendLine(sbHelp, "// EndDo");
			return;
		}

		#endregion
		#region ClickEventHelper
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// && binds tighter than ||, so each grouped pair is a single case. Null is returned
			// for an Enter event, for a group action when the form generator is not Internal, for
			// an Image or Text action in layout content, and for an ActionsNode parent that has a
			// data provider.
			if (EventType == EventTypeEnum.Enter ||
				(GetParent() is ActionGroupNode) && (GetParentWebForm().GetWebFormGenerator() != WebFormGenerators_Enum.Internal) ||
				(GetParent() is LayoutContentNode) && (GetAction() == ActionTypeEnum.Image || GetAction() == ActionTypeEnum.Text) ||
				GetParent() is ActionsNode && ((ActionsNode)GetParent()).GetParentDataProviderNode() != null)
				return null;

			return GenerateMainMethodContentForAction();
		}
		#endregion
		#region Popup Select Multiple Rows

		/// <summary>
		/// Sets IsSelected to False for each item in AllSelectedItems. Unless the scope is
		/// AllSelectedRows (compared ignoring case and accents), the assignment sits inside a scan
		/// of grid lines matching the item's keys, so only items whose row is on the grid are
		/// cleared.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
		    AppendLine(sb, string.Concat("For &", baseGridNode.GetVariableName("SelectedItem"), " in &", baseGridNode.GetVariableName("AllSelectedItems")));
		    if (!StringUtil.EqualsIgnoreCaseNoAccents(rowSelectionScope, "AllSelectedRows"))
		    {
		        AppendLine(sb, "For Each Line in " + baseGridNode.GetControlName("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
		    }
			AppendLine(sb, string.Concat("&", baseGridNode.GetVariableName("SelectedItem"), ".IsSelected = False"));
		    // This test must match the one above so the Exit, EndIf and EndFor lines close exactly
		    // the blocks that were opened.
		    if (!StringUtil.EqualsIgnoreCaseNoAccents(rowSelectionScope, "AllSelectedRows"))
		    {
		        AppendLine(sb, "Exit");
		        AppendLine(sb, "EndIf");
		        AppendLine(sb, "EndFor");
		    }
			AppendLine(sb, "EndFor");
		}

		/// <summary>
		/// For AllSelectedRows, the whole collection is copied.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
            if (StringUtil.EqualsIgnoreCaseNoAccents(rowSelectionScope, "AllSelectedRows"))
			{
				AppendLine(sb, string.Concat("&", baseGridNode.GetVariableName("SelectedItems"), " = &", baseGridNode.GetVariableName("AllSelectedItems")));
			}
			else
			{
				// Otherwise a new collection is built from the items whose keys match a grid line.
				AppendLine(sb, string.Concat("&", baseGridNode.GetVariableName("SelectedItems"), " = new()"));
				AppendLine(sb, string.Concat("For &", baseGridNode.GetVariableName("SelectedItem"), " in &", baseGridNode.GetVariableName("AllSelectedItems")));
				AppendLine(sb, "For Each Line in " + baseGridNode.GetControlName("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableName("SelectedItem"));
				AppendLine(sb, string.Concat(new string[]{"&", baseGridNode.GetVariableName("SelectedItems"), ".Add(&", baseGridNode.GetVariableName("SelectedItem"), ")"}));
				// Exit after Add stops the same item from being added again if several lines
				// match.
				AppendLine(sb, "Exit");
				AppendLine(sb, "EndIf");
				AppendLine(sb, "EndFor");
				AppendLine(sb, "EndFor");
			}
		}
		#endregion
	}
}

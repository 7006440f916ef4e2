/*
 * Builds the generated code for a standalone action node as text. The class attributes declare the
 * node's variable, control and methods through name templates keyed by {InternalName}, and two
 * public generators are bound by name to the UserSub and Event methods. The user-sub helper finds
 * the enclosing grid and lists the variables available for the action's row selection. The
 * main-event generator returns null for several placements and otherwise delegates content
 * generation. The static helpers emit loops that clear or collect the selected grid items for a
 * multi-row scope.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ObjectDesignerInterop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.SelectorChange;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.Udm.Framework.Links;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region User Sub

		/// <summary>
		/// Returns a commented hint block for the user sub. If no grid is found, or row selection
		/// is None, only the header line is returned.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();

			#region Specific User Code

			AppendLine(sbHelp, "////\t Specific User Code - You can use the following variables");

			// The grid sits one level above an ActionsNode parent, or two levels above a ComboNode
			// that itself sits inside an ActionsNode. In any other placement there is no grid and
			// no variables are listed.
			BaseGridNode baseGridNode = null;
			if (Parent is ActionsNode)
			{
				baseGridNode = Parent.Parent as BaseGridNode;
			}
			else
			{
				if (Parent is ComboNode && Parent.Parent is ActionsNode)
				{
					baseGridNode = Parent.Parent.Parent as BaseGridNode;
				}
			}

			if (baseGridNode != null)
			{

				// Multi-row selection gets the iterator loop skeleton; any other selection lists
				// the grid item names three to a line.
				if (EffectiveRowSelection() != RowSelectionEnum.None)
				{
					if (WebPanelGenUtils.IsMultiSelectedRowSelection(this))
					{
						GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
					}
					else
					{
						PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
					}
				}
			}

			#endregion

			return sbHelp.ToString();
		}

		/// <summary>
		/// For example, five items A to E with a maximum of 3 give "////\t\t&amp;A, &amp;B,
		/// &amp;C", a line break, then "////\t\t&amp;D, &amp;E".
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int d = 0;
			foreach (IGridItem item in baseGridNode.GridItems)
			{
				d++;
				if (d == 1)
				{
					sbHelp.Append("////\t\t&" + item.Name);
				}
				else
				{
					AppendFormat(sbHelp, ", &{0}", item.Name);
				}
				// Resetting d makes the next item start a new "////" line.
				if (d == maxVariablesPerLine)
				{
					d = 0;
					AppendLine(sbHelp);
				}
			}
			// Ends a partial last line so the block never finishes mid-line; when the count
			// divides evenly, the line has already ended.
			if (d != 0)
			{
				AppendLine(sbHelp);
			}
		}

		/// <summary>
		/// Each line after the first starts with "\r\n", so the block ends without a trailing line
		/// break.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			AppendFormat(sbHelp, "// Do {0}", baseGridNode.GetGridVariableName("ResetMultirowIterator"));
			AppendFormat(sbHelp, "\r\n// Do {0}", baseGridNode.GetGridVariableName("GetNextMultirowItem"));
			AppendFormat(sbHelp, "\r\n// Do While &{0} = True", baseGridNode.GetGridVariableName("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			AppendFormat(sbHelp, "\r\n//\t\tDo {0}", baseGridNode.GetGridVariableName("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}
		#endregion
		#region Main Method (Execute)

		/// <summary>
		/// Returns null when this action gets no separate event: a LayoutContentNode parent with an
		/// Image or Text type, an ActionsNode or ComboNode parent, or the Enter event type.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (Parent is LayoutContentNode && (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text))
			{
				return null;
			}
			if (this.Parent is ActionsNode)
			{
				return null;
			}
			if (this.EventType == EventTypeEnum.Enter)
			{
				return null;
			}
            if (this.Parent is ComboNode)
            {
                return null;
            }
			return GenerateMainMethodContentForAction();
		}

       
        #endregion

        #region Main Method - Multiple Rows Scope

        /// <summary>
        /// With "AllSelectedRows", IsSelected is cleared on every collected item. With any other
        /// scope, it is cleared only on items whose keys match a line of the grid.
        /// </summary>
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				AppendLine(sb, "For &" + baseGridNode.GetGridVariableName("SelectedItem") + " in &" + baseGridNode.GetGridVariableName("AllSelectedItems"));
				AppendLine(sb, "&" + baseGridNode.GetGridVariableName("SelectedItem") + ".IsSelected = False");
				AppendLine(sb, "EndFor");
			}
			else
			{
				AppendLine(sb, "For &" + baseGridNode.GetGridVariableName("SelectedItem") + " in &" + baseGridNode.GetGridVariableName("AllSelectedItems"));
				AppendLine(sb, "For Each Line in " + baseGridNode.GetKBObjectName(StdKBObjectPart.Variables, "Grid"));
				// The EndIf below assumes this call leaves a condition open that compares the grid
				// line's keys with the current selected item.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetGridVariableName("SelectedItem"));
				AppendLine(sb, "&" + baseGridNode.GetGridVariableName("SelectedItem") + ".IsSelected = False");
				// Exit leaves the line loop at the first match, so each item is handled at most
				// once. Both loops still need their own EndFor.
				AppendLine(sb, "Exit");
				AppendLine(sb, "EndIf");
				AppendLine(sb, "EndFor");
				AppendLine(sb, "EndFor");
			}

		}

		/// <summary>
		/// With "AllSelectedRows", SelectedItems takes the whole collection. Any other scope
		/// rebuilds it empty and adds only the items that match a current grid line, each at most
		/// once because of the Exit.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				AppendLine(sb, "&" + baseGridNode.GetGridVariableName("SelectedItems") + " = &" + baseGridNode.GetGridVariableName("AllSelectedItems"));
			}
			else
			{
				AppendLine(sb, "&" + baseGridNode.GetGridVariableName("SelectedItems") + " = new()");
				AppendLine(sb, "For &" + baseGridNode.GetGridVariableName("SelectedItem") + " in &" + baseGridNode.GetGridVariableName("AllSelectedItems"));
				AppendLine(sb, "For Each Line in " + baseGridNode.GetKBObjectName(StdKBObjectPart.Variables, "Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetGridVariableName("SelectedItem"));
				AppendLine(sb, "&" + baseGridNode.GetGridVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetGridVariableName("SelectedItem") + ")");
				AppendLine(sb, "Exit");
				AppendLine(sb, "EndIf");
				AppendLine(sb, "EndFor");
				AppendLine(sb, "EndFor");
			}
		}

	    #endregion
	}
}

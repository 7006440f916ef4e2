/*
 * Builds generated code and help text for a standalone action node. The class attributes declare
 * the variables, methods and control the generator creates for each action, with names built from
 * InternalName templates. GenerateUserSubHelperCode returns commented guidance for the user
 * subroutine, but only when the action sits in a grid that has row selection.
 * GenerateMainMethodForAction decides whether the main event body is produced at all. The static
 * helpers append statements into a caller-supplied StringBuilder that either clear the selection
 * or fill the selected-items collection.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;
using System.Runtime.CompilerServices;
using System.Text;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute names a generated member, its kind and visibility, and a name template in
	// which {InternalName} is replaced per action.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Activity")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("UserSub", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Procedure, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.StandardUserCommand, "'U_{InternalName}'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ActionControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.HtmlAction, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.StandardSecuredCommand, "{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("SetRowPosition", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Procedure, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.StandardUserCommandHidden, "'E_SetRowPosition({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Action", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PublicReadWriteOnTile, "{InternalName}_Action", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("ClickEvent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.StandardUserCommandHidden, "&{InternalName}_Action.Click", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Event", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.StandardUserCommandHidden, "'E_{InternalName}'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			// Every early exit below returns this still-empty builder, so callers get an empty
			// string rather than null when no help applies.
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode gridNodeForMultiSelection;
			// Only two placements qualify: an action directly in an ActionsNode whose parent is a
			// grid, or an action in a ComboNode inside such an ActionsNode.
			if ( Parent is ActionsNode )
			{
				if ( !(Parent.Parent is BaseGridNode) )
				{
					return sbHelp.ToString();
				}
			}
			else
			{
				if ( !(Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode) )
				{
					return sbHelp.ToString();
				}
			}
			// Without row selection there are no selected rows to describe, so no help text is
			// produced.
			if ( EffectiveRowSelection() == RowSelectionEnum.None )
			{
				return sbHelp.ToString();
			}
			// The placement check above guarantees the matching ancestor is a BaseGridNode, so
			// this cast cannot yield null here.
			if ( Parent is ActionsNode )
			{
				gridNodeForMultiSelection = Parent.Parent as BaseGridNode;
			}
			else
			{
				gridNodeForMultiSelection = Parent.Parent.Parent as BaseGridNode;
			}
			// Single selection gets the grid's header and footer around one placeholder line;
			// multiple selection is handled below.
			if ( EffectiveRowSelection() == RowSelectionEnum.Single )
			{
				gridNodeForMultiSelection.AppendSingleSelectionHelpHeader(sbHelp);
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				gridNodeForMultiSelection.AppendSingleSelectionHelpFooter(sbHelp);
			}
			else
			{
				// Grids that use the selected-items collection list their checked items as
				// variables; other grids get the older iterator-loop guidance.
				if ( gridNodeForMultiSelection.UsesSelectedItemsCollection )
				{
					gridNodeForMultiSelection.AppendMultipleSelectionHelpHeader(sbHelp);
					sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
					PutSelectedHelpItemsInLine(sbHelp, gridNodeForMultiSelection, 3);
					gridNodeForMultiSelection.AppendMultipleSelectionHelpFooter(sbHelp);
				}
				else
				{
					GenerateDeprecatedUserSubHelperCode(sbHelp, gridNodeForMultiSelection);
				}
			}
			return sbHelp.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, 
			BaseGridNode baseGridNode, 
			int maxVariablesPerLine)
		{
			// Counts items on the current output line, not items in total. For example, with five
			// checked items a to e and a limit of 3, the output is "////\t\t&a, &b, &c", a
			// newline, then "////\t\t&d, &e".
			int variablesInLine = 0;
			foreach ( IGridItem current in baseGridNode.GridItems )
			{
				if ( current.IsChecked )
				{
					variablesInLine++;
					if ( variablesInLine == 1 )
					{
						sbHelp.Append("////\t\t&" + current.Name);
					}
					else
					{
						sbHelp.Append(", &" + current.Name);
					}
					if ( variablesInLine == maxVariablesPerLine )
					{
						variablesInLine = 0;
						sbHelp.AppendLine();
					}
				}
			}
			// Ends a partly filled last line. A full line was already ended inside the loop, so
			// this never adds a blank line.
			if ( variablesInLine != 0 )
			{
				sbHelp.AppendLine();
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, 
			BaseGridNode baseGridNode)
		{
			// The first line has no leading line break and the last has no trailing one, so the
			// text ends mid-line in the caller's builder.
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
			// Returns null, not a body, for Enter events, for actions inside a combo, for image or
			// text actions placed in layout content, and when the parent ActionsNode handles
			// action events itself.
			if ( EventType == EventTypeEnum.Enter )
			{
				return null;
			}
			if ( Parent is ComboNode )
			{
				return null;
			}
			if ( Parent is LayoutContentNode )
			{
				if ( ActionType == ActionTypeEnum.Image )
				{
					return null;
				}
				if ( ActionType == ActionTypeEnum.Text )
				{
					return null;
				}
			}
			if ( Parent is ActionsNode )
			{
				if ( ((ActionsNode)Parent).HandlesActionEvents )
				{
					return null;
				}
			}
			return GenerateMainMethodContentForAction();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, 
			BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The scope is compared without regard to case; any value other than AllSelectedRows
			// takes the grid-matching path further down.
			if ( rowSelectionScope.EqualsIgnoreCase("AllSelectedRows") )
			{
				sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
				return;
			}
			// For each selected item, the grid lines are scanned. The key-match call opens the If
			// that the EndIf below closes, so they must stay paired. Exit leaves the line loop
			// after the first match.
			sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
			sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableName("SelectedItem"));
			sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItem") + ".IsSelected = False");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, 
			BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// With the AllSelectedRows scope, the whole selected collection is used as is.
			if ( rowSelectionScope.EqualsIgnoreCase("AllSelectedRows") )
			{
				sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = &" + baseGridNode.GetVariableName("AllSelectedItems"));
				return;
			}
			// The collection starts empty and receives only selected items whose keys match a
			// current grid line. Exit ensures each item is added at most once.
			sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + " = new()");
			sb.AppendLine("For &" + baseGridNode.GetVariableName("SelectedItem") + " in &" + baseGridNode.GetVariableName("AllSelectedItems"));
			sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableName("SelectedItem"));
			sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedItems") + ".Add(&" + baseGridNode.GetVariableName("SelectedItem") + ")");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}
	}
}

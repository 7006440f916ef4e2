/*
 * Generates the text of the routines behind a standalone action: its row-positioning subroutine,
 * its confirmation helpers, the hint comments for its user subroutine and the code for grids with
 * multi-row selection. Each generator tagged with BaseDesignerNodeMethodImplementer returns the
 * body for the method name it carries, or null when that routine does not apply, so callers must
 * handle null. The class attributes declare the control, variables and methods whose names are
 * built from the {InternalName} templates. The multi-row helpers are static and write into a
 * caller-supplied StringBuilder against a given grid node.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Forms;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common;

using LanviRa.Resources;
using LanviRa.Utils.UI;

using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Factory;
using Jalnora.SELDAZO.Common.PropertiesT;
using Jalnora.SELDAZO.ObjectDesigner.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.RoutineHelper, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.RoutineHelper, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.RoutineHelper, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IInitialize, IMethodsGenerator, IVariablesGenerator
	{

		[BaseDesignerNodeMethodImplementer("SetRowPosition"), MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateSetRowPositionCode()
		{
			// The routine is produced only when NeedSetRowPositionSubrutine is set, and it needs
			// an enclosing BaseGridNode.
			if (NeedSetRowPositionSubrutine)
			{
				BaseGridNode grid = GetParent<BaseGridNode>();

				// This query is lazy and is only enumerated in the WithBaseTable branch. The other
				// grid types build their own key conditions from different sources.
				IEnumerable<string> c1EqualsCValues = from attr in grid.GridAttributes
				                                      where attr.IsKey
				                                      select attr.SetRowPositionCondition().SendToString();

				StringBuilder sbPositionOnSelectedRow = new StringBuilder();

				if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					sbPositionOnSelectedRow.AppendLine("For Each line in " + SendToString(GetParent<BaseGridNode>(), "Grid"));
					// Key conditions are joined with " and ", so two keys giving conditions X and
					// Y produce "If X and Y".
					sbPositionOnSelectedRow.AppendLine("If " + String.Join(" and ", c1EqualsCValues.ToArray()));

					// The user event call goes inside the If, so it runs only on the line whose
					// keys match.
					DoUserEvent(sbPositionOnSelectedRow);

					// Exit leaves the For Each after the first matching line. The SDT and variable
					// branches below write no Exit.
					sbPositionOnSelectedRow.AppendLine("Exit");
					sbPositionOnSelectedRow.AppendLine("EndIf");
					sbPositionOnSelectedRow.AppendLine("EndFor");

					return sbPositionOnSelectedRow.ToString();
				}
				else if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// SDT-based grids take their key conditions from the key SDT variables instead
					// of from the grid attributes.
					IEnumerable<string> sdtVariableKeyEqualsCValues =
						from sdt in grid.GridSDTVariables.Where(sdt => sdt.IsKey).Cast<SDTVariableNode>()
						select sdt.SetRowPositionCondition().SendToString();

					StringBuilder sbSetRowPositionNotGenerated = new StringBuilder();
					sbSetRowPositionNotGenerated.AppendLine("For Each line in " + SendToString(GetParent<BaseGridNode>(), "Grid"));
					sbSetRowPositionNotGenerated.AppendLine("If " + String.Join(" and ", sdtVariableKeyEqualsCValues.ToArray()));
					DoUserEvent(sbSetRowPositionNotGenerated);

					sbSetRowPositionNotGenerated.AppendLine("EndIf");
					sbSetRowPositionNotGenerated.AppendLine("EndFor");
					return sbSetRowPositionNotGenerated.ToString();
				}
				else
				{
					// Any other grid type compares key grid variables.
					IEnumerable<string> c1EqualsC1ValuesComparingGridVariableToGridVariable =
						from gridVariable in grid.GridVariables
						where gridVariable.IsKey
						select gridVariable.SetRowPositionCondition().SendToString();

					StringBuilder sbGridVariables = new StringBuilder();
					sbGridVariables.AppendLine("For Each line in " + SendToString(GetParent<BaseGridNode>(), "Grid"));
					sbGridVariables.AppendLine("If " + String.Join(" and ", c1EqualsC1ValuesComparingGridVariableToGridVariable.ToArray()));

					DoUserEvent(sbGridVariables);

					sbGridVariables.AppendLine("EndIf");
					sbGridVariables.AppendLine("EndFor");
					return sbGridVariables.ToString();
				}
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo"), MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateConfirmNoSubroutineCode()
		{
			// Writes only a placeholder comment, and only when confirmation is conditional and
			// GenerateConfirmNoSubroutine is set.
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm"), MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webForm = GetParentByType<WebFormNode>();

				// The first two lines are commented-out examples of setting the form's
				// confirmation flag and message. The line appended after them sets the flag to
				// True for real.
				return String.Format("//&{0} = True\r\n" +
									 "//&{1} = \".........\"", webForm.ConfirmationRequired, webForm.ConfirmMessage) +
					   String.Format("\r\n&{0} = True", webForm.ConfirmationRequired);
			}

			return null;
		}
		[BaseDesignerNodeMethodImplementer("UserSub"), MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode baseGridNode = null;

			// Finds the grid that owns the action. An action directly under an ActionsNode uses
			// its grandparent, and an action inside an ActionGroupNode under an ActionsNode uses
			// its great-grandparent.
			if (this.Parent is ActionsNode)
			{
				baseGridNode = this.Parent.Parent as BaseGridNode;
			}
			else if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode)
			{
				baseGridNode = this.Parent.Parent.Parent as BaseGridNode;
			}

			// Without a grid or without row selection the result is an empty string rather than
			// null.
			if (baseGridNode == null || EffectiveRowSelection() == RowSelectionEnum.None)
			{
				return sbHelp.ToString();
			}

			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				// Single selection needs only a one-line hint, since the current row's variables
				// are available.
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
			}
			else if (baseGridNode is GridSubfileNode || baseGridNode is GridFreeStyleNode)
			{
				// Subfile and free-style grids get the iterator-loop hint; every other
				// multi-select grid gets a list of variables.
				GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
			}
			else
			{
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				// Variables are listed three per line.
				PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
			}

			return sbHelp.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// cellCount tracks how many items are on the current output line, not the total number
			// of items.
			int cellCount = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				// Only items for which IsFormItem is true are listed.
				if (gridItem.IsFormItem())
				{
					cellCount++;
					if (cellCount == 1)
					{
						// The first item on a line carries the comment prefix, and later ones are
						// comma-separated. With five items and a maximum of 3, the output is one
						// line of three and one line of two.
						sbHelp.Append("////\t\t&" + gridItem.SendToString());
					}
					else
					{
						sbHelp.Append(", &" + gridItem.SendToString());
					}
					if (cellCount == maxVariablesPerLine)
					{
						cellCount = 0;
						sbHelp.AppendLine();
					}
				}
			}

			// Ends a partly filled last line. A full line was already ended inside the loop, so no
			// blank line is added.
			if (cellCount != 0)
			{
				sbHelp.AppendLine();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			// Writes a commented-out loop: reset the iterator, fetch the first item, and while it
			// has a next item, run user code and fetch the next one.
			sbHelp.AppendLine("// Do " + baseGridNode.ResetMultirowIterator.SendToString());

			sbHelp.AppendLine("// Do "
							  + baseGridNode.GetNextMultirowItem.SendToString());

			sbHelp.AppendLine("// Do While &"
							  + baseGridNode.MultiRowHasNext.SendToString()
							  + " = True");

			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");

			sbHelp.AppendLine("//\t\tDo "
							  + baseGridNode.GetNextMultirowItem.SendToString());

			sbHelp.AppendLine("// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event"), MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateMainMethodForAction()
		{
			ActionsNode actions;
			// Returns null, meaning no main event is generated, for Enter events.
			if (EventType == EventTypeEnum.Enter)
			{
				return null;
			}

			// Also returns null for actions grouped under a WPLW web form, and for Image or Text
			// actions placed directly in layout content.
			if (this.Parent is ActionGroupNode &&
				this.GetParent<WebFormNode>().WebFormGenerator == WebFormGenerators_Enum.WPLW)
			{
				return null;
			}

			if (this.Parent is LayoutContentNode &&
				(ActionType == ActionTypeEnum.Image ||
				 ActionType == ActionTypeEnum.Text))
			{
				return null;
			}

			// Actions under an ActionsNode that reports itself as an action group get no main
			// event either. Otherwise the body comes from GenerateMainMethodContentForAction.
			if ((actions = this.Parent as ActionsNode) != null && actions.IsActionGroupNode())
			{
				return null;
			}

			return GenerateMainMethodContentForAction();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			// The scope is compared as an exact string. Any value other than "AllSelectedRows"
			// takes the key-matching path.
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("For &" + baseGridNode.SelectedItemOccurrence.SendToString() + " in &" + baseGridNode.AllSelectedItemsOccurrence.SendToString());
				sb.AppendLine("&" + baseGridNode.SelectedItemOccurrence.SendToString() + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				// For each selected item, the grid lines are scanned for the one whose keys match
				// it. The EndIf below closes the condition written by
				// GenerateSelectedKeysMatchSDTConditionInIf.
				sb.AppendLine("For &" + baseGridNode.SelectedItemOccurrence.SendToString() + " in &" + baseGridNode.AllSelectedItemsOccurrence.SendToString());
				sb.AppendLine("For Each Line in " + SendToString(baseGridNode, "Grid"));

				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItemOccurrence.SendToString());

				sb.AppendLine("&" + baseGridNode.SelectedItemOccurrence.SendToString() + ".IsSelected = False");
				// Exit stops the line scan at the first match, so each selected item is cleared at
				// most once.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				// With every selected row in scope, the whole selected collection is copied in one
				// assignment.
				sb.AppendLine("&" + baseGridNode.SelectedItemsOccurrence.SendToString() + " = &" + baseGridNode.AllSelectedItemsOccurrence.SendToString());
			}
			else
			{
				// Otherwise the result collection starts empty. A selected item is added only when
				// a grid line matches its keys, and the scan stops at the first match.
				sb.AppendLine("&" + baseGridNode.SelectedItemsOccurrence.SendToString() + " = new()");
				sb.AppendLine("For &" + baseGridNode.SelectedItemOccurrence.SendToString() + " in &" + baseGridNode.AllSelectedItemsOccurrence.SendToString());
				sb.AppendLine("For Each Line in " + SendToString(baseGridNode, "Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItemOccurrence.SendToString());

				sb.AppendLine("&" + baseGridNode.SelectedItemsOccurrence.SendToString() + ".Add(&" + baseGridNode.SelectedItemOccurrence.SendToString() + ")");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

	}


}

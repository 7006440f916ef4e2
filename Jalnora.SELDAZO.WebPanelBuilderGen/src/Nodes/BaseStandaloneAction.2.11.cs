/*
 * Generates the source text for the event and subroutine slots declared in the attributes on this
 * action class. Each generator method checks the action's event type, its parent node kind and its
 * settings, then returns generated code, an empty string or null. The click-event and main-event
 * generators share GenerateMainMethodContentForAction but split by parent, so image and text
 * actions in layout content get that code in the click event and other eligible actions get it in
 * the main event. SetRowPosition builds a loop over the parent grid that matches key values and
 * runs the user event, while UserSub and ConfirmNo produce comment-only helper text.
 */
using Arch = Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Xml;
using Jalnora.Architecture.Language.Services.SelectorTypes;
using Jalnora.Architecture.UI.Framework.BinaryPropertyValues;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;
using System.Data;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Properties = Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Generators;




namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.PublicControlName, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.PublicControlName, "{InternalName}_Action", true)]

	[VariableDef("Activity")]
	
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicControlName, 
	"'E_{InternalName}'",
	true)]
	
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicControlName, 
	"&{InternalName}_Action.Click",
	true)]

	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateControlName, 
	"'U_{InternalName}'",
	false)]

	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateControlName, 
	"'U_ConfirmNo({InternalName})'",
	false)]

	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicControlName,
	"'E_SetRowPosition({InternalName})'",
	true)]
	
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		// ClickEvent

		[BaseDesignerNodeMethodImplementer("ClickEvent")]        
		public string GenerateClickEventCode()
		{
			// Enter events get no click code, matching the same early exit in
			// GenerateMainMethodForAction.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (GetParentBeTransaction() is ActionGroupNode)
				return null;

			if (GetParentBeTransaction() is ActionsNode)
				if (IsPrecedentForDataUpdate((ActionsNode)GetParentBeTransaction()))
					return null;

			// This is exactly the case GenerateMainMethodForAction rejects, so the shared content
			// is emitted in the click event or the main event, never both.
			if (GetParentBeTransaction() is LayoutContentNode)
				if (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text)
					return GenerateMainMethodContentForAction();
			return null;
		}

		//SetRowPosition

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if(NeedSetRowPositionSubrutine)
			{
				// The grid whose lines are scanned is the nearest BaseGridNode ancestor.
				BaseGridNode baseGridNode = (BaseGridNode)GetParent<BaseGridNode>();

				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					// Each primary-key attribute is compared with its variable; keys A and B give
					// "If A = &A and B = &B".
					IEnumerable<string> testConditions = baseGridNode.GridAttributes.Where(item => item.EnsurePrimaryKey())
						.Select(item => String.Format("{0} = &{1}", item.LinkedAtt, item.InternalName));

					StringBuilder completeTest = new StringBuilder();
					completeTest.AppendLine("For Each line in " + baseGridNode.Grid);
					completeTest.AppendLine("If " + String.Join(" and ", testConditions.ToArray()));
					DoUserEvent(completeTest);
					// Only this branch leaves the loop after the first matching line; the SDT and
					// variable branches keep scanning every line.
					completeTest.AppendLine("Exit");
					completeTest.AppendLine("EndIf");
					completeTest.AppendLine("EndFor");
					return completeTest.ToString();
				}
				// The base-table case has already returned, so the else below covers every grid
				// type other than these two.
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// Non-collection SDT variables are compared with the same-named member of the
					// base collection; variable Id and collection Items give "&Id = &Items.Id".
					IEnumerable<string> testConditions = ((GridSDTNode)baseGridNode).GridSDTVariables.Where(item => !item.IsBaseCollection).Cast<SDTVariableNode>()
						.Select(item => String.Format("&{0} = &{1}.{0}",item.InternalName, ((GridSDTNode)baseGridNode).BaseCollection.Name));

					StringBuilder completeTest = new StringBuilder();
					completeTest.AppendLine("For Each line in " + baseGridNode.Grid);
					completeTest.AppendLine("If " + String.Join(" and ", testConditions.ToArray()));
					DoUserEvent(completeTest);
					completeTest.AppendLine("EndIf");
					completeTest.AppendLine("EndFor");
					return completeTest.ToString();
				}
				else
				{
					// Remaining grid types match on the grid variables flagged as keys instead of
					// grid attributes.
					IEnumerable<string> testConditions = baseGridNode.GridVariables.Where(item => item.EnsurePrimaryKey())
						.Select(item => String.Format("{0} = &{1}", item.LinkedAtt, item.InternalName));

					StringBuilder completeTest = new StringBuilder();
					completeTest.AppendLine("For Each line in " + baseGridNode.Grid);
					completeTest.AppendLine("If " + String.Join(" and ", testConditions.ToArray()));
					DoUserEvent(completeTest);
					completeTest.AppendLine("EndIf");
					completeTest.AppendLine("EndFor");
					return completeTest.ToString();
				}
			}
			else return null;
		}

		//ConfirmNo subroutine

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{

			// The subroutine body is only a placeholder comment, and it is emitted only for
			// conditional confirmation with the flag set.
			if (this.Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
			{
				StringBuilder sbHelp = new StringBuilder();
				sbHelp.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");

				return sbHelp.ToString();
			}
			else
				return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = (this.GetTopParentType(KBObject.GetObjectReference(KBObjectFactory.WebFormGuid)) as WebFormNode);
				// Produces two commented sample lines, then a live assignment; with variables Req
				// and Msg the text is "//&Req = True", "//&Msg = \".........\"" and "&Req = True".
				return
						String.Format("//&{0} = True{1}//&{2} = \".........\"", 
							webFormNode.ActionConfirmationRequiredVariableName, 
							Environment.NewLine, 
							webFormNode.ActionConfirmationMessageVariableName) +
						"\r\n" + String.Format("&{0} = True", webFormNode.ActionConfirmationRequiredVariableName);
			}
			else
				return null;
		}

		//UserSub

		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			// Counts names on the current line, so a new line starts once maxVariablesPerLine is
			// reached; seven items at three per line give lines of 3, 3 and 1.
			int itemsWereWritten = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (itemsWereWritten == maxVariablesPerLine)
				{
					sbHelp.Append(Environment.NewLine);
					itemsWereWritten = 0;
				}

				if (itemsWereWritten == 0)
					sbHelp.Append("////\t\t&" + gridItem.Attribute.Name);
				else
					sbHelp.Append(", &" + gridItem.Attribute.Name);
				itemsWereWritten++;
			}
			
			// Closes the last partial line; with no grid items nothing at all is appended.
			if (itemsWereWritten != 0)
				sbHelp.Append(Environment.NewLine);
		}



		/// <summary>
		/// Writes a commented iterator loop template built from the grid's reset, has-next and
		/// get-next names.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendLine("// Do " + baseGridNode.ResetMultirowIterator); 
			sbHelp.AppendLine("// Do While &" + baseGridNode.MultiRowHasNext + " = True");
			sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetNextMultirowItem);
			sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendLine("// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();

			BaseGridNode baseGridNode = null;
			// Only the ActionsNode branch uses this, taking the top-level parent when it is a
			// grid.
			Node rootParent = this.GetTopLevelParentBeTransaction();

			if (this.GetParentBeTransaction() is ActionGroupNode)
			{
				baseGridNode = ((ActionGroupNode)this.GetParentBeTransaction()).BaseGridControl as BaseGridNode;
			}
			else if (this.GetParentBeTransaction() is ActionsNode)
			{
				baseGridNode = rootParent as BaseGridNode;
			}

			// Without a grid the result is an empty string, not null.
			if (baseGridNode == null)
				return sbHelp.ToString();

			// Single-row selection lists grid attribute names three per line; otherwise WorkWith
			// grids get the iterator template and other grids a single comment line.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
			}
			else
			{
				if (baseGridNode is WorkWithNode)
				{
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
				else
				{
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				}
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Clears IsSelected on every selected item; for any scope other than the exact string
		/// "AllSelectedRows" it also finds the grid line whose keys match each item.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			sb.AppendLine("For &" + baseGridNode.SelectedItem + " in &" + baseGridNode.AllSelectedItems);

			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.SelectedItem + ".IsSelected = False");
				sb.AppendLine("EndFor");
				return;
			}

			sb.AppendLine("For Each Line in " + baseGridNode.Grid);
			// The EndIf three lines below closes the condition this call writes, and Exit stops
			// the line scan after the first match.
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.SelectedItem);
			sb.AppendLine("&" + baseGridNode.SelectedItem + ".IsSelected = False");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			// This second EndFor closes the outer loop over the selected items.
			sb.AppendLine("EndFor");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (EventType == EventTypeEnum.Enter)
				return null;

			// Action groups on a Silverlight web form get no main event.
			if (this.GetParentBeTransaction() is ActionGroupNode)
			{
				WebFormNode webFormNode = (this.GetTopParentType(KBObject.GetObjectReference(KBObjectFactory.WebFormGuid)) as WebFormNode);
				if (webFormNode.Generator == WebFormGenerators_Enum.SilverLight)
					return null;
			}

			if (this.GetParentBeTransaction() is LayoutContentNode)
				if (ActionType == ActionTypeEnum.Image || ActionType == ActionTypeEnum.Text)
					return null;

			if (GetParentBeTransaction() is ActionsNode)
				//case where grouped action flags data for update
				if (IsPrecedentForDataUpdate((ActionsNode)GetParentBeTransaction()))
					return null;

			// All remaining eligible actions receive the shared main content here.
			return GenerateMainMethodContentForAction();
		}
	}
}

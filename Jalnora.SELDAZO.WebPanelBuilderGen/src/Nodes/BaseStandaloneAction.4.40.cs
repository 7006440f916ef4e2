/*
 * Generates the text of an action's main subroutine for a standalone action node and returns it as
 * a string. The action logic goes into one StringBuilder, and the branch it takes depends on
 * whether the node sits in a grid's actions node, the effective row-selection mode and the Confirm
 * setting. That text is then nested in a second builder, which adds an authorization check and
 * activity logging when security is enabled. The class attributes declare the named methods,
 * variables and control, with name templates built from InternalName, and the IMethodsGenerator
 * members return fixed values for every method.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.WebPanel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Factories;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.GXCheckbox, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {

        #region Main method

		
		/// <summary>
		/// Generates the subroutine main method
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			// sb holds only the action logic; it is built completely before the security wrapper,
			// because it is inserted whole into variableCalc later.
			StringBuilder sb = new StringBuilder();
			// The confirmation variables (ConfirmMessage, ConfirmationRequired, ConfirmationSubId)
			// and the TableConditionalConfirm control are all read from the enclosing web form
			// node.
			WebFormNode webformnode = EntityParent as WebFormNode;

			#region Confirmation

			// The grid branch needs both conditions; an action in a grid's columns node skips it
			// and reaches the conditional-confirm or plain path below.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode gridnode = GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = gridnode.GridType;
				// For these two grid types, the generated code sets the grid's Reload variable to
				// False before showing a message or the confirmation table.
				bool resetReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable;

				// A row-selection value other than these three cases appends nothing to sb.
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						// With conditional confirmation, the generated code stores the message and
						// calls RequiredConfirm. If confirmation is required, it records the
						// UserSub name as ConfirmationSubId and shows the confirmation table
						// instead of running the event. Otherwise it runs the user event at once.
						if (Confirm == ConfirmTypeEnum.Conditional)
						{
							sb.AppendFormat("\r\n\t&{0} = {1}", webformnode.GetVariableName("ConfirmMessage"), ConfirmMessage);
							sb.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
							sb.AppendFormat("\r\n\tIf &{0} = True", webformnode.GetVariableName("ConfirmationRequired"));
							sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webformnode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
							if (resetReload)
							{
								sb.AppendFormat("\r\n\t\t&{0} = False", gridnode.GetVariableName("Reload"));
							}
							if (NeedSetRowPositionSubrutine)
							{
								GenerateMultiRowValidation(gridnode, sb);
							}
							sb.AppendFormat("\r\n\t\t{0}.Visible=True", webformnode.GetControlName("TableConditionalConfirm"));
							sb.AppendLine("\r\n\tElse");
							DoUserEvent(sb);
							sb.AppendLine("EndIf");
						}
						else
						{
							DoUserEvent(sb);
						}
						break;

					// The generated code resets the multirow iterator and fetches one item; if
					// there is no next item, it shows ErrorNoSelectLineMessage and stops.
					case RowSelectionEnum.Multiple:
						if (gridnode.EnableRowSelection)
						{
							// When the grid has row selection enabled, the selection-scope code is
							// emitted before the iterator is used.
							GenerateRowSelectionScope(sb, gridnode, RowSelectionScope);
						}
						sb.AppendFormat("Do {0}", gridnode.GetMethodName("ResetMultirowIterator"));
						sb.AppendFormat("\r\nDo {0}", gridnode.GetMethodName("GetNextMultirowItem"));
						sb.AppendFormat("\r\nIf &{0} = False", gridnode.GetVariableName("MultiRowHasNext"));
						if (resetReload)
						{
							sb.AppendFormat("\r\n\t&{0} = False", gridnode.GetVariableName("Reload"));
						}
						sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sb.AppendLine("\r\nElse");
						if (Confirm == ConfirmTypeEnum.Conditional)
						{
							sb.AppendFormat("\r\n\t&{0} = {1}", webformnode.GetVariableName("ConfirmMessage"), ConfirmMessage);
							sb.AppendFormat("\r\n\tDo {0}", GetMethodName("RequiredConfirm"));
							sb.AppendFormat("\r\n\tIf &{0} = True", webformnode.GetVariableName("ConfirmationRequired"));
							sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webformnode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
							if (resetReload)
							{
								sb.AppendFormat("\r\n\t\t&{0} = False", gridnode.GetVariableName("Reload"));
							}
							if (NeedSetRowPositionSubrutine)
							{
								GenerateMultiRowValidation(gridnode, sb);
							}
							sb.AppendFormat("\r\n\t\t{0}.Visible=True", webformnode.GetControlName("TableConditionalConfirm"));
							sb.AppendLine("\r\n\tElse");
							// The emptiness check has already advanced the iterator by one item,
							// so it is reset here before the user event runs.
							sb.AppendLine("Do " + gridnode.GetMethodName("ResetMultirowIterator"));
							DoUserEvent(sb);
							sb.Append("\r\n\tEndIf");
						}
						else
						{
							DoUserEvent(sb);
						}
						sb.Append("\r\nEndIf");
						break;

					// Single selection requires exactly one selected row; zero rows and more than
					// one row each produce their own message.
					case RowSelectionEnum.Single:
						if (gridnode.EnableRowSelection)
						{
							// With row selection enabled, the generated code counts the rows whose
							// ItemSelected flag is set. For example, two ticked rows give
							// SelectedRows = 2, which shows ErrorSelectMoreThanOneLineMessage.
							sb.AppendLine("&" + gridnode.GetVariableName("SelectedRows") + " = 0");
							sb.AppendLine("For Each Line in " + gridnode.GetControlName("Grid"));
							sb.AppendLine("If &" + gridnode.GetVariableName("ItemSelected"));
							sb.AppendLine("&" + gridnode.GetVariableName("SelectedRows") + "+=1");
							sb.AppendLine("EndIf");
							sb.AppendLine("EndFor");
							sb.AppendLine("If &" + gridnode.GetVariableName("SelectedRows") + " = 0");
							sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
							sb.AppendLine("Else");
							sb.AppendLine("If &" + gridnode.GetVariableName("SelectedRows") + " > 1");
							sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
						}
						else
						{
							// Without row selection, the iterator does the counting: a first
							// GetNextMultirowItem with no result means nothing is selected, and a
							// second one that succeeds means more than one row is selected.
							sb.AppendFormat("\r\nDo {0}", gridnode.GetMethodName("ResetMultirowIterator"));
							sb.AppendFormat("\r\nDo {0}", gridnode.GetMethodName("GetNextMultirowItem"));
							sb.AppendFormat("\r\nIf &{0} = False", gridnode.GetVariableName("MultiRowHasNext"));
							if (resetReload)
							{
								sb.AppendFormat("\r\n\t&{0} = False", gridnode.GetVariableName("Reload"));
							}
							sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
							sb.Append("\r\nElse");
							sb.AppendFormat("\r\n\tDo {0}", gridnode.GetMethodName("GetNextMultirowItem"));
							sb.AppendFormat("\r\n\tIf &{0} = True", gridnode.GetVariableName("MultiRowHasNext"));
							if (resetReload)
							{
								sb.AppendFormat("\r\n\t\t&{0} = False", gridnode.GetVariableName("Reload"));
							}
							sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
						}
						// Both sub-branches leave two If blocks open. This Else belongs to the
						// inner one, and the two appends at the end of the case close both blocks.
						sb.AppendLine("\r\n\tElse");
						if (Confirm == ConfirmTypeEnum.Conditional)
						{
							sb.AppendFormat("\r\n\t\t&{0} = {1}", webformnode.GetVariableName("ConfirmMessage"), ConfirmMessage);
							sb.AppendFormat("\r\n\t\tDo {0}", GetMethodName("RequiredConfirm"));
							sb.AppendFormat("\r\n\t\tIf &{0} = True", webformnode.GetVariableName("ConfirmationRequired"));
							sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webformnode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
							if (resetReload)
							{
								sb.AppendFormat("\r\n\t\t&{0} = False", gridnode.GetVariableName("Reload"));
							}
							if (NeedSetRowPositionSubrutine)
							{
								GenerateMultiRowValidation(gridnode, sb);
							}
							sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", webformnode.GetControlName("TableConditionalConfirm"));
							sb.AppendLine("\r\n\t\tElse");
							// Only the iterator path has advanced the iterator, so only that path
							// resets it before the user event.
							if (!gridnode.EnableRowSelection)
							{
								sb.AppendLine("Do " + gridnode.GetMethodName("ResetMultirowIterator"));
							}
							DoUserEvent(sb);
							sb.Append("\r\n\t\tEndIf");
						}
						else
						{
							if (!gridnode.EnableRowSelection)
							{
								sb.AppendLine("Do " + gridnode.GetMethodName("ResetMultirowIterator"));
							}
							DoUserEvent(sb);
						}
						sb.Append("\r\n\tEndIf");
						sb.Append("\r\nEndIf");
						break;
				}
			}
			else if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// Outside a grid's actions node, the same confirmation sequence is emitted with
				// one less level of indentation.
				sb.AppendFormat("&{0} = {1}", webformnode.GetVariableName("ConfirmMessage"), ConfirmMessage);
				sb.AppendFormat("\r\nDo {0}", GetMethodName("RequiredConfirm"));
				sb.AppendFormat("\r\nIf &{0} = True", webformnode.GetVariableName("ConfirmationRequired"));
				sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", webformnode.GetVariableName("ConfirmationSubId"), GetMethodName("UserSub"));
				// parentGrid is used only when InsideGridColumnsNode is true, so an action outside
				// any grid never touches it.
				BaseGridNode parentGrid = GetParent<BaseGridNode>();
				if (InsideGridColumnsNode)
				{
					BaseGridNode.GridType_Enum parentGridType = parentGrid.GridType;
					if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						sb.AppendFormat("\r\n\t&{0} = False", parentGrid.GetVariableName("Reload"));
					}
					if (NeedSetRowPositionSubrutine)
					{
						GenerateMultiRowValidation(parentGrid, sb);
					}
				}
				sb.AppendFormat("\r\n\t{0}.Visible=True", webformnode.GetControlName("TableConditionalConfirm"));
				sb.AppendLine("\r\nElse");
				DoUserEvent(sb);
				sb.Append("\r\nEndIf");
			}
			else
			{
				DoUserEvent(sb);
			}

			#endregion

			// variableCalc builds the final result in this order: the optional security prefix,
			// then all of sb, then the optional Else and the closing EndIf.
			StringBuilder variableCalc = new StringBuilder();

			#region Security

			// The generated code fills a new Activity record with the entity, transaction,
			// activity and program names, then opens an If on SELDAZOIsAuthorizedActivity; the
			// EndIf emitted later closes that If.
			if (HasSecurityEnabled)
			{
				variableCalc.AppendLine(StandardVariables.Activity + " = new()");
				variableCalc.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + EntityName + "\"");
				variableCalc.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + TransactionName + "\"");
				variableCalc.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + ActivityName + "\"");
				variableCalc.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
				variableCalc.AppendLine(StandardVariables.Activity + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				variableCalc.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity + ")");
			}

			#endregion

			variableCalc.AppendLine(sb.ToString());

			#region Actions

			if (HasSecurityEnabled)
			{
				// Only the SpecificActivities log value adds an Else branch. It is taken when
				// authorization fails and calls the activity log procedure with the Activity
				// variable.
				if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.SpecificActivities)
				{
					variableCalc.AppendLine("Else");
					GenerateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, GetActivityLogProcedureName() + "(" + StandardVariables.Activity + ")", variableCalc);
				}
				variableCalc.AppendLine("EndIf");
			}

			#endregion

			return variableCalc.ToString();
		}



		#endregion
		      
        #region IMethodsGenerator Members
        
		/// <summary>
		/// Returns null for every method attribute, so no declared method gets parameters from this
		/// node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		/// <summary>
		/// Returns false for every method attribute, so user-defined parameters are never kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion
	}
}

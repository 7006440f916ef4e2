/*
 * Builds the text of a web panel action's main event and its permission-check code.
 * GenerateMainMethodContentForAction writes every line into one StringBuilder in a fixed order.
 * First comes an optional authorization preamble. Next is a body chosen by where the node sits:
 * under an actions node or a grid outside its columns, inside grid columns, or elsewhere. Last
 * come the closing lines for the security block and the grid or plain If. Variable and routine
 * names come from the parent web form node and the enclosing grid. GetSecurityCode builds the
 * SDT-load and menu-hiding fragments and advances the caller's activity index.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region SDT Events

		/// <summary>
		/// Returns the generated lines joined with line breaks. Which lines appear depends on
		/// HasSecurityEnabled, the node's placement, RowSelectionScope, EffectiveRowSelection(),
		/// Confirm and NeedSetRowPositionSubrutine.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			string sResult = "";
			StringBuilder sourceBuilder = new StringBuilder();
			// Found with an "as" cast, so webNode is null when the parent is not a WebFormNode.
			// Every confirmation branch reads its ConfirmationRequired, ConfirmationSubId,
			// ConfirmMessage and TableConditionalConfirm names.
			WebFormNode webNode = Jalnora.SELDAZO.ObjectDesigner.Runtime.Utils.Nodes.GetParent(this) as WebFormNode;
			StringBuilder variablesSources = new StringBuilder();

			BaseGridNode grid = GetParent<BaseGridNode>();
			BaseGridNode.GridType_Enum gridType, parentGridType;

			// Inside a columns node the first grid found is the one owning the columns. The code
			// steps up to the next BaseGridNode ancestor, and gridType plus every grid variable
			// used below come from that outer grid, so two grid ancestors are needed here.
			if (InsideGridColumnsNode)
			{
				parentGridType = grid.Type;
				grid = grid.GetParent<BaseGridNode>();
				gridType = grid.Type;
			}
			else
			{
				// With no grid ancestor, gridType falls back to WithoutBaseTable, so the grid-type
				// checks further down take their no-base-table path.
				gridType = grid != null ? grid.Type : BaseGridNode.GridType_Enum.WithoutBaseTable;
				parentGridType = gridType;
			}

			// Security code goes into sourceBuilder ahead of the event body: the Activity fields are
			// filled, then the authorization "If" opens. The closing "Else"/"EndIf" lines below are
			// written to the same builder.
			if (HasSecurityEnabled)
			{
				sourceBuilder.AppendLine(string.Format("{0}.StandardActivityType = SELDAZOStandardActivityType.{1}", StandardVariables.Activity, StandardActivityType));
				sourceBuilder.AppendLine(string.Format("{0}.EntityName = !\"{1}\"", StandardVariables.Activity, EntityName));
				sourceBuilder.AppendLine(string.Format("{0}.TransactionName = !\"{1}\"", StandardVariables.Activity, TransactionName));
				sourceBuilder.AppendLine(string.Format("{0}.UserActivityType = !\"{1}\"", StandardVariables.Activity, ActivityName));
				sourceBuilder.AppendLine(string.Format("{0}.PgmName = &PgmName", StandardVariables.Activity));
				sourceBuilder.AppendLine(string.Format("If SELDAZOIsAuthorizedActivity({0})", StandardVariables.Activity));
			}

			// Actions under an actions node or a grid ancestor outside the grid's columns only
			// run the user's routine.
			// Because the security and row-selection closers further down still depend on their
			// own flags, this branch ends without any selection checks.
			if (InsideActionsNode || (IsInsideParentType<BaseGridNode>() && !InsideGridColumnsNode))
			{
				DoUserEvent(sourceBuilder);
			}
			else
			if (InsideGridColumnsNode)
			{
				// RowSelectionScope decides whether any selection handling is emitted, while
				// EffectiveRowSelection() picks its form. Multiple guards against more than one
				// selected row; any other non-None value requires at least one row.
				if (RowSelectionScope != RowSelectionEnum.None)
				{
					// Without a base table only the "more than one row" guard can be emitted.
					// There is no "If &SelectedRows > 0" check and no no-selection message.
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (EffectiveRowSelection() != RowSelectionEnum.None)
						{
							if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
							{
								sourceBuilder.AppendLine(string.Format("If &{0} > 1", grid.SelectedRows));
								sourceBuilder.AppendLine(string.Format("msg(\"{0}\")", ErrorSelectMoreThanOneLineMessage));
								sourceBuilder.AppendLine("Else");
							}

							// Either calls the grid's UpdateRowPosition routine or just sets the
							// grid's Reload flag to False. The same flag later decides whether the
							// TableConditionalConfirm line is written.
							if (NeedSetRowPositionSubrutine)
							{
								sourceBuilder.AppendLine(string.Format("\t\t\tDo {0}", grid.UpdateRowPosition));
							}
							else
							{
                                sourceBuilder.AppendLine(string.Format("\t\t\t&{0} = False", grid.Reload));
                            }
						}

						if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
						{
							sourceBuilder.AppendLine("\t\tEndIf");
						}
					}
					else
					{
						// With a base table and Multiple, the output is "If &SelectedRows > 1 /
						// msg / Else / row step / EndIf". With single selection it is "If
						// &SelectedRows > 0 / row step / Else / msg(no-selection) / EndIf".
						if (EffectiveRowSelection() != RowSelectionEnum.None)
						{
							if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
							{
								sourceBuilder.AppendLine(string.Format("\tIf &{0} > 1", grid.SelectedRows));
								sourceBuilder.AppendLine(string.Format("\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage));
								sourceBuilder.AppendLine("\tElse");
							}
							else
							{
								sourceBuilder.AppendLine(string.Format("\tIf &{0} > 0", grid.SelectedRows));
							}

							if (NeedSetRowPositionSubrutine)
							{
								sourceBuilder.AppendLine(string.Format("\t\tDo {0}", grid.UpdateRowPosition));
							}
							else
							{
                                sourceBuilder.AppendLine(string.Format("\t\t&{0} = False", grid.Reload));
                            }

							if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
							{
								sourceBuilder.AppendLine("\tEndIf");
							}
							else
							{
								sourceBuilder.AppendLine("Else");
								sourceBuilder.AppendLine(string.Format("msg(\"{0}\")", ErrorNoSelectLineMessage));

								sourceBuilder.AppendLine("EndIf");
							}
						}
					}

					// A conditional confirm only stores the confirmation state: the required flag
					// is set True, the sub id is set to UserSub, and the message is set. Nothing
					// is run at this point.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sourceBuilder.AppendLine(string.Format("&{0} = True", webNode.ConfirmationRequired));
						sourceBuilder.AppendLine(string.Format("&{0} = !\"{1}\"", webNode.ConfirmationSubId, UserSub));
						sourceBuilder.AppendLine(string.Format("&{0} = {1}", webNode.ConfirmMessage, ConfirmMessage));
					}
					else
					{
						// Otherwise the confirmation assignments are wrapped in "If
						// &ConfirmationRequired = True" only while a selection mode is active. "Do
						// RequiredConfirm" is written in every case.
						if (EffectiveRowSelection() != RowSelectionEnum.None)
						{
							sourceBuilder.AppendLine("\tElse");
						}

						string indentRequiredConfirm = Confirm == ConfirmTypeEnum.Conditional ? "\t" : "";
						if (EffectiveRowSelection() != RowSelectionEnum.None)
						{
							sourceBuilder.AppendLine(string.Format("{0}\tIf &{1} = True", indentRequiredConfirm, webNode.ConfirmationRequired));
							sourceBuilder.AppendLine(string.Format("{0}\t\t&{1} = !\"{2}\"", indentRequiredConfirm, webNode.ConfirmationSubId, UserSub));
							sourceBuilder.AppendLine(string.Format("{0}\t\t&{1} = {2}", indentRequiredConfirm, webNode.ConfirmMessage, ConfirmMessage));
						}

						sourceBuilder.AppendLine(string.Format("{0}\tDo {1}", indentRequiredConfirm, RequiredConfirm));

						if (EffectiveRowSelection() != RowSelectionEnum.None)
						{
							sourceBuilder.AppendLine("\tEndIf");
						}
					}

					// The TableConditionalConfirm table is made visible only when no row-position
					// routine was called.
					if (!NeedSetRowPositionSubrutine)
					{
						sourceBuilder.AppendLine(string.Format("\t\t\t{0}.Visible=True", webNode.TableConditionalConfirm));
					}
				}
				else
				{
					// With no row-selection scope, a non-conditional confirm first runs the user
					// routine. It then opens an "If &ConfirmationRequired = True" block that
					// stores UserSub and the message and calls RequiredConfirm, and the grid
					// closers after the security block supply its end.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sourceBuilder.AppendLine(string.Format("&{0} = True", webNode.ConfirmationRequired));
						sourceBuilder.AppendLine(string.Format("&{0} = !\"{1}\"", webNode.ConfirmationSubId, UserSub));
						sourceBuilder.AppendLine(string.Format("&{0} = {1}", webNode.ConfirmMessage, ConfirmMessage));
					}
					else
					{
						DoUserEvent(sourceBuilder);

						string indentRequiredConfirm = Confirm == ConfirmTypeEnum.Conditional ? "\t" : "";
						sourceBuilder.AppendLine(string.Format("{0}\t\tIf &{1} = True", indentRequiredConfirm, webNode.ConfirmationRequired));
						sourceBuilder.AppendLine(string.Format("{0}\t\t\t&{1} = !\"{2}\"", indentRequiredConfirm, webNode.ConfirmationSubId, UserSub));
						sourceBuilder.AppendLine(string.Format("{0}\t\t\t&{1} = {2}", indentRequiredConfirm, webNode.ConfirmMessage, ConfirmMessage));
						sourceBuilder.AppendLine(string.Format("{0}\t\t\tDo {1}", indentRequiredConfirm, RequiredConfirm));
					}

					// In the no-selection-scope path the table becomes visible whatever the
					// confirm type.
					sourceBuilder.AppendLine(string.Format("\t\t\t\t{0}.Visible=True", webNode.TableConditionalConfirm));
				}
			}
			else
			{
				// Actions outside any grid or actions node either store the confirmation state
				// (Conditional) or run the user routine. Both cases then call RequiredConfirm.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					sourceBuilder.AppendLine(string.Format("&{0} = True", webNode.ConfirmationRequired));
					sourceBuilder.AppendLine(string.Format("&{0} = !\"{1}\"", webNode.ConfirmationSubId, UserSub));
					sourceBuilder.AppendLine(string.Format("&{0} = {1}", webNode.ConfirmMessage, ConfirmMessage));
				}
				else
				{
					DoUserEvent(sourceBuilder);
				}

				sourceBuilder.AppendLine(string.Format("\t\tDo {0}", RequiredConfirm));

			}

			// Closes the security "If" that the authorization check opens. "Else" logs and reports a
			// failed check using the no-selection message text.
			if (HasSecurityEnabled)
			{
				sourceBuilder.AppendLine("Else");
				Log(ActivityLogClass, this, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, $"{Template.GetSituationParameters()}({StandardVariables.Activity})", sourceBuilder);
				sourceBuilder.AppendLine(string.Format("\tmsg(\"{0}\")", ErrorNoSelectLineMessage));
			}
			else if ((InsideGridColumnsNode) && (gridType != BaseGridNode.GridType_Enum.WithoutBaseTable))
			{
				if (RowSelectionScope == RowSelectionEnum.Multiple)
				{
					sourceBuilder.AppendLine(string.Format("\t&{0} = False", grid.Reload));
				}
			}

			if (HasSecurityEnabled)
			{
				sourceBuilder.AppendLine("EndIf");

			}

			// With a WithBaseTable outer grid, this emits an "EndIf" followed by a block that
			// fetches the next multirow item when one exists and otherwise shows the no-selection
			// message. Other grid types get a single indented "EndIf", and actions outside grid
			// columns get a plain "EndIf".
			if (InsideGridColumnsNode)
			{
				if (gridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					sourceBuilder.AppendLine("EndIf");
					sourceBuilder.AppendLine(string.Format("\tIf &{0} = True", grid.MultiRowHasNext));
					sourceBuilder.AppendLine(string.Format("Do {0}",grid.GetNextMultirowItem));
					sourceBuilder.AppendLine("\tElse");
					sourceBuilder.AppendLine(string.Format("\tmsg(\"{0}\")", ErrorNoSelectLineMessage));
					sourceBuilder.AppendLine("\tEndIf");
				}
				else
				{
					sourceBuilder.AppendLine("\tEndIf");
				}

				// Multiple scope adds the iteration step. If more rows remain, it fetches the next
				// one and clears Reload. Otherwise it resets the iterator, sets up confirmation
				// again and calls RequiredConfirm.
				if (RowSelectionScope == RowSelectionEnum.Multiple)
				{
					sourceBuilder.AppendLine(string.Format("\tIf &{0} = True", grid.MultiRowHasNext));
					sourceBuilder.AppendLine(string.Format("\tDo {0}", grid.GetNextMultirowItem));
					sourceBuilder.AppendLine(string.Format("\t\t&{0} = False", grid.Reload));
					sourceBuilder.AppendLine("\tElse");
					sourceBuilder.AppendLine(string.Format("\tDo {0}", grid.ResetMultirowIterator));
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sourceBuilder.AppendLine(string.Format("\t\t&{0} = True", webNode.ConfirmationRequired));
						sourceBuilder.AppendLine(string.Format("\t\t&{0} = !\"{1}\"", webNode.ConfirmationSubId, UserSub));
						sourceBuilder.AppendLine(string.Format("\t\t&{0} = {1}", webNode.ConfirmMessage, ConfirmMessage));
					}
					else
					{
						sourceBuilder.AppendLine(string.Format("\t\tIf &{0} = True", webNode.ConfirmationRequired));
						sourceBuilder.AppendLine(string.Format("\t\t\t&{0} = !\"{1}\"", webNode.ConfirmationSubId, UserSub));
						sourceBuilder.AppendLine(string.Format("\t\t\t&{0} = {1}", webNode.ConfirmMessage, ConfirmMessage));
					}
					sourceBuilder.AppendLine(string.Format("\t\tDo {0}", RequiredConfirm));
					sourceBuilder.AppendLine("\tEndIf");
				}
			}
			else
			{
				sourceBuilder.AppendLine("EndIf");
			}			

			// sResult only carries the builder's text to the return.
			return sResult = sourceBuilder.ToString();
		}
		#endregion
		#region IMethodsGenerator Members

		/// <summary>
		/// Returns null for every MethodDef, so no method receives parameter text from this node.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returns false for every MethodDef.
			return false;
		}

		/// <summary>
		/// With security enabled, loadSDT gets the output of GenerateSecuritySDTLoadCode(tabs), and
		/// checkPermission hides MenuCode when the ActivityList item at beforeIndex is not
		/// authorized. For example, beforeIndex 3 with tabs "\t" yields "If not
		/// &amp;&lt;list&gt;.Item(3).IsAuthorized", then "\t\t&lt;menu&gt;.Visible = False", then
		/// "\tEndIf", with afterIndex 4. Without security the base implementation supplies all
		/// three outputs and the result.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder auxLoadSDT = new StringBuilder();
			loadSDT = auxLoadSDT.ToString();

			StringBuilder auxCheckPermission = new StringBuilder();
			if (HasSecurityEnabled)
			{
				auxLoadSDT.Append(GenerateSecuritySDTLoadCode(tabs));

				// A direct cast, so a non-null parent that is not a WebFormNode raises
				// InvalidCastException. Each fragment starts with "\r\n" so it can be appended
				// straight after existing code.
				auxCheckPermission.Append(string.Format("\r\n{2}If not &{0}.Item({1}).IsAuthorized",
					((WebFormNode)Jalnora.SELDAZO.ObjectDesigner.Runtime.Utils.Nodes.GetParent(this)).ActivityList,
					beforeIndex,
					tabs));
				auxCheckPermission.Append(string.Format("\r\n{0}\t{1}.Visible = False", tabs, MenuCode));
				auxCheckPermission.Append(string.Format("\r\n{0}EndIf", tabs));
				loadSDT = auxLoadSDT.ToString();
			}
			else
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
			checkPermission = auxCheckPermission.ToString();
			// Each secured action takes one slot in the activity list, so callers pass afterIndex
			// as the next action's beforeIndex.
			afterIndex = beforeIndex + 1;
			return true;
		}
		#endregion
	}
}

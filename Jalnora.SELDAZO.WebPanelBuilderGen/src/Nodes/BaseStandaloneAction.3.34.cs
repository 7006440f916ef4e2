/*
 * Builds the source text for the main event of a standalone action in a generated web panel, using
 * the method, variable and control templates declared on the class (each keyed by InternalName).
 * GenerateMainMethodContentForAction first writes the action body into one StringBuilder. For an
 * action in a grid's actions node, it checks row selection, then adds an optional conditional
 * confirmation before the user event. It then copies that body into a second builder, which wraps
 * it in an activity authorization check when security is enabled. The two IMethodsGenerator
 * members at the end return fixed answers whatever method is passed.
 */
using System;
using System.Text;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.LinkRenameRefactoring;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.CompositeObject;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Interfaces;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Analyzer;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Views;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.UDM.ReferencesDialog;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.UI.Actions;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		/// <summary>
		/// Returns the complete event body, including any authorization wrapper, built as plain
		/// text line by line.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder sb = new StringBuilder();
			// Resolves the web form node bound to this part's object; its variable and control
			// names (ConfirmMessage, ConfirmationRequired, ConfirmationSubId,
			// TableConditionalConfirm) are used by every confirmation block below.
			WebFormNode webFormNode = KbEntityElement.GetBoundProperty<WebFormNode>(((IDesignablePart)this).Object) as WebFormNode;
			// Row selection checks apply only when the action sits in an actions node under a
			// grid; every other placement, including grid columns, goes to the else branch.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode baseGridNode = GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = baseGridNode.GetGridType();
				// With no row selection, the body is just the confirmation wrapper or the user
				// event, with no selection check.
				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Conditional confirmation calls RequiredConfirm. If it asks for confirmation,
					// the code saves the UserSub procedure name in ConfirmationSubId and shows the
					// confirm table instead of running the action; otherwise the user event runs
					// at once.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", webFormNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", GetProcedureName("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode.GetVariableName("ConfirmationSubId"), GetProcedureName("UserSub"));
						// Only grids with or without a base table get Reload set to False; other
						// grid types are left untouched.
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							baseGridNode.GenerateSetRowPosition(sb);
						}
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
						sb.AppendLine("\r\n\tElse");
						DoUserEvent(sb);
						sb.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(sb);
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// For-each-line grids first get scope code that sets up the multirow iteration
					// according to RowSelectionScope.
					if (baseGridNode.IsForEachLineGrid)
					{
						AppendRowSelectionScopeCode(sb, baseGridNode, RowSelectionScope);
					}
					// Resets the iterator and fetches one item only to test whether any row is
					// selected; if none is, an error message is shown instead of the action.
					sb.AppendFormat("Do {0}", baseGridNode.GetProcedureName("ResetMultirowIterator"));
					sb.AppendFormat("\r\nDo {0}", baseGridNode.GetProcedureName("GetNextMultirowItem"));
					sb.AppendFormat("\r\nIf &{0} = False", baseGridNode.GetVariableName("MultiRowHasNext"));
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						sb.AppendFormat("\r\n\t&{0} = False", baseGridNode.GetVariableName("Reload"));
					}
					sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					sb.AppendLine("\r\nElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", webFormNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", GetProcedureName("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode.GetVariableName("ConfirmationSubId"), GetProcedureName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							baseGridNode.GenerateSetRowPosition(sb);
						}
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
						sb.AppendLine("\r\n\tElse");
						// Rewinds the iterator that the emptiness check advanced, so the user
						// event starts iterating from the first selected row.
						sb.AppendLine("Do " + baseGridNode.GetProcedureName("ResetMultirowIterator"));
						DoUserEvent(sb);
						sb.Append("\r\n\tEndIf");
					}
					else
					{
						sb.AppendLine("Do " + baseGridNode.GetProcedureName("ResetMultirowIterator"));
						DoUserEvent(sb);
					}
					// Closes the If opened by the MultiRowHasNext = False check.
					sb.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// For-each-line grids count the selected rows by walking every line; for
					// example, two ticked lines make SelectedRows 2, which triggers the
					// more-than-one message.
					if (baseGridNode.IsForEachLineGrid)
					{
						sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedRows") + " = 0");
						sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
						sb.AppendLine("If &" + baseGridNode.GetVariableName("ItemSelected"));
						sb.AppendLine("&" + baseGridNode.GetVariableName("SelectedRows") + "+=1");
						sb.AppendLine("EndIf");
						sb.AppendLine("EndFor");
						sb.AppendLine("If &" + baseGridNode.GetVariableName("SelectedRows") + " = 0");
						sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						sb.AppendLine("Else");
						sb.AppendLine("If &" + baseGridNode.GetVariableName("SelectedRows") + " > 1");
						// The If blocks opened here stay open. The shared Else added after this
						// branch continues the inner "> 1" test, and the two EndIf lines at the
						// end close both levels.
						sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Other grids detect selections with the iterator. A first fetch that
						// finds nothing means no row is selected, and a second successful fetch
						// means more than one is, so exactly one selection reaches the Else.
						sb.AppendFormat("\r\nDo {0}", baseGridNode.GetProcedureName("ResetMultirowIterator"));
						sb.AppendFormat("\r\nDo {0}", baseGridNode.GetProcedureName("GetNextMultirowItem"));
						sb.AppendFormat("\r\nIf &{0} = False", baseGridNode.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t&{0} = False", baseGridNode.GetVariableName("Reload"));
						}
						sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sb.Append("\r\nElse");
						sb.AppendFormat("\r\n\tDo {0}", baseGridNode.GetProcedureName("GetNextMultirowItem"));
						sb.AppendFormat("\r\n\tIf &{0} = True", baseGridNode.GetVariableName("MultiRowHasNext"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableName("Reload"));
						}
						sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// This Else belongs to the "more than one" test from either branch above, so
					// the code that follows runs only when exactly one row is selected.
					sb.AppendLine("\r\n\tElse");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t\t&{0} = {1}", webFormNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\t\tDo {0}", GetProcedureName("RequiredConfirm"));
						sb.AppendFormat("\r\n\t\tIf &{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webFormNode.GetVariableName("ConfirmationSubId"), GetProcedureName("UserSub"));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							baseGridNode.GenerateSetRowPosition(sb);
						}
						sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
						sb.AppendLine("\r\n\t\tElse");
						// Only iterator-based grids need a rewind here; the for-each-line path
						// counted rows without using the iterator.
						if (!baseGridNode.IsForEachLineGrid)
						{
							sb.AppendLine("Do " + baseGridNode.GetProcedureName("ResetMultirowIterator"));
						}
						DoUserEvent(sb);
						sb.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!baseGridNode.IsForEachLineGrid)
						{
							sb.AppendLine("Do " + baseGridNode.GetProcedureName("ResetMultirowIterator"));
						}
						DoUserEvent(sb);
					}
					// The first EndIf closes the "more than one" test and the second closes the
					// "none selected" test.
					sb.Append("\r\n\tEndIf");
					sb.Append("\r\nEndIf");
				}
			}
			else
			{
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					sb.AppendFormat("&{0} = {1}", webFormNode.GetVariableName("ConfirmMessage"), ConfirmMessage);
					sb.AppendFormat("\r\nDo {0}", GetProcedureName("RequiredConfirm"));
					sb.AppendFormat("\r\nIf &{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
					sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", webFormNode.GetVariableName("ConfirmationSubId"), GetProcedureName("UserSub"));
					// Looked up only for the grid-column case below; for actions outside any grid
					// it is not dereferenced.
					BaseGridNode parentGridNode = GetParent<BaseGridNode>();
					// Actions placed in grid columns still get the Reload reset and, when needed,
					// the SetRowPosition code of their parent grid before the confirm table is
					// shown.
					if (InsideGridColumnsNode)
					{
						BaseGridNode.GridType_Enum parentGridType = parentGridNode.GetGridType();
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							sb.AppendFormat("\r\n\t&{0} = False", parentGridNode.GetVariableName("Reload"));
						}
						if (NeedSetRowPositionSubrutine)
						{
							parentGridNode.GenerateSetRowPosition(sb);
						}
					}
					sb.AppendFormat("\r\n\t{0}.Visible=True", webFormNode.GetControlName("TableConditionalConfirm"));
					sb.AppendLine("\r\nElse");
					DoUserEvent(sb);
					sb.Append("\r\nEndIf");
				}
				else
				{
					DoUserEvent(sb);
				}
			}

			// The body is built separately first so it can be placed between the authorization If
			// and its Else or EndIf.
			StringBuilder sbActivity = new StringBuilder();
			if (HasSecurityEnabled)
			{
				// Fills a new activity with the entity, transaction, activity type, program name
				// and standard activity type before the authorization call.
				sbActivity.AppendLine(StandardVariables.Activity + " = new()");
				sbActivity.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + this.EntityName + "\"");
				sbActivity.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + this.TransactionName + "\"");
				sbActivity.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + this.ActivityName + "\"");
				sbActivity.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
				// The activity fields tell SELDAZOIsAuthorizedActivity which entity, transaction,
				// program and activity type are being authorized.
				sbActivity.AppendLine(StandardVariables.Activity + ".StandardActivityType = SELDAZOStandardActivityType." + this.StandardActivityType);
				sbActivity.AppendLine("If SELDAZOIsAuthorizedActivity(" + StandardVariables.Activity + ")");
			}
			// Appended unconditionally, so without security the result is just the body followed
			// by a line break.
			sbActivity.AppendLine(sb.ToString());
			if (HasSecurityEnabled)
			{
				// The log entry in the Else branch (when authorization fails) is generated only
				// when the activity log value is Execute; with any other value the authorization
				// If has no Else.
				if (ActivityLogValue == ActivityLogValue.Execute)
				{
					sbActivity.AppendLine("Else");
					ActivityLogGenerator.GenerateCodeForActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, "InsertEntryAfterExecute(" + StandardVariables.Activity + ")", sbActivity);
				}
				sbActivity.AppendLine("EndIf");
			}
			return sbActivity.ToString();
		}

		/// <summary>
		/// Supplies a null parameter list for every declared method, whichever attribute is passed.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Always answers false, so user-defined parameters are not kept for any declared method.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
	}
}

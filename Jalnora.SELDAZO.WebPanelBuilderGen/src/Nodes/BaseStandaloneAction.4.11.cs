/*
 * Produces, as text, the event code that runs when this action fires, and returns it as one
 * string. If the action sits in the actions area of a grid, the code branches on the effective row
 * selection (none, multiple or single) and emits checks that the right number of rows is selected
 * before the user event runs. Otherwise the user event is only wrapped in the optional conditional
 * confirmation. Every confirming path shares the web form's ConfirmMessage, ConfirmationRequired
 * and ConfirmationSubId variables. When security is enabled, the whole body is then wrapped in an
 * authorization check built on the Activity variable.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.JumpPoint;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Commands;
using Artech.Common.Helpers.Errors;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Rules;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Plugins.WebPanel.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Plugins.WebPanel.DynamicProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Plugins.WebPanel.WebPanel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Local, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Global, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Global, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Local, "'E_{InternalName}'", true)]

	[VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Both, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		/// <summary>
		/// The result is built in two builders: stringBuilder holds the action logic and
		/// stringBuilder2 holds the final text, which wraps that logic in the security check when
		/// security is enabled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The root web form owns the confirmation variables that the emitted code reads and
			// writes; grid-level names such as Reload come from the grid parent instead.
			WebFormNode parent = Instance.Root as WebFormNode;
			// The grid path needs both conditions; an action under a grid but outside its actions
			// area falls through to the plain confirmation branch below.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode parent2 = GetParent<BaseGridNode>();
				// Only WithoutBaseTable and WithBaseTable grids get the emitted "Reload = False"
				// lines in the branches below; other grid types get none.
				BaseGridNode.GridType_Enum gridType_Enum = parent2.EffectiveGridType();
				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// In the emitted code, RequiredConfirm decides whether to ask the user. If it
					// does, the quoted UserSub name is stored in ConfirmationSubId and the dialog
					// is shown; if not, the user event runs at once. ConfirmMessage is appended
					// without quotes, so it must already be valid expression text.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						stringBuilder.AppendLine("&" + parent.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
						stringBuilder.AppendLine("Do " + GetMethodName("RequiredConfirm"));
						stringBuilder.AppendLine("If &" + parent.GetVariableName("ConfirmationRequired") + " = True");
						stringBuilder.AppendLine("&" + parent.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
						if (gridType_Enum == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType_Enum == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							stringBuilder.AppendLine("&" + parent2.GetVariableName("Reload") + " = False");
						}
						// The grid position is saved before the dialog code is emitted, and only
						// when the SetRowPosition subroutine is needed.
						if (NeedSetRowPositionSubrutine)
						{
							parent2.AppendSaveGridPositionCode(stringBuilder);
						}
						AppendDisplayConfirmDialogCode(stringBuilder, parent);
						stringBuilder.AppendLine("Else");
						DoUserEvent(stringBuilder);
						stringBuilder.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(stringBuilder);
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// Free-style multiline grids get scope code for the selected rows before the
					// iterator is reset.
					if (parent2.IsMultilinesGridFree)
					{
						AppendSelectedRowsScopeCode(stringBuilder, parent2, RowSelectionScope);
					}
					// The iterator is reset and then one item is fetched. If MultiRowHasNext is
					// False after this first fetch, no row is selected, so only the error message
					// is emitted and the action code goes in the Else branch.
					stringBuilder.AppendLine("Do " + parent2.GetMethodName("ResetMultirowIterator"));
					stringBuilder.AppendLine("Do " + parent2.GetMethodName("GetNextMultirowItem"));
					stringBuilder.AppendLine("If &" + parent2.GetVariableName("MultiRowHasNext") + " = False");
					if (gridType_Enum == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType_Enum == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						stringBuilder.AppendLine("&" + parent2.GetVariableName("Reload") + " = False");
					}
					stringBuilder.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
					stringBuilder.AppendLine("Else");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						stringBuilder.AppendLine("&" + parent.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
						stringBuilder.AppendLine("Do " + GetMethodName("RequiredConfirm"));
						stringBuilder.AppendLine("If &" + parent.GetVariableName("ConfirmationRequired") + " = True");
						stringBuilder.AppendLine("&" + parent.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
						if (gridType_Enum == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType_Enum == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							stringBuilder.AppendLine("&" + parent2.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							parent2.AppendSaveGridPositionCode(stringBuilder);
						}
						AppendDisplayConfirmDialogCode(stringBuilder, parent);
						stringBuilder.AppendLine("Else");
						DoUserEvent(stringBuilder);
						stringBuilder.AppendLine("EndIf");
					}
					else
					{
						DoUserEvent(stringBuilder);
					}
					// Closes the If that tested MultiRowHasNext after the first fetch.
					stringBuilder.AppendLine("EndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// Single selection uses two strategies. Free-style grids count the rows whose
					// ItemSelected is true into SelectedRows. For example, with two rows checked
					// SelectedRows ends at 2, so the more-than-one message is shown; with none
					// checked it is 0 and the no-selection message is shown.
					if (parent2.IsMultilinesGridFree)
					{
						stringBuilder.AppendLine("&" + parent2.GetVariableName("SelectedRows") + " = 0");
						stringBuilder.AppendLine("For Each Line in " + parent2.GetControlName("Grid"));
						stringBuilder.AppendLine("If &" + parent2.GetVariableName("ItemSelected"));
						stringBuilder.AppendLine("&" + parent2.GetVariableName("SelectedRows") + "+=1");
						stringBuilder.AppendLine("EndIf");
						stringBuilder.AppendLine("EndFor");
						stringBuilder.AppendLine("If &" + parent2.GetVariableName("SelectedRows") + " = 0");
						stringBuilder.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						stringBuilder.AppendLine("Else");
						stringBuilder.AppendLine("If &" + parent2.GetVariableName("SelectedRows") + " > 1");
						stringBuilder.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
						stringBuilder.AppendLine("Else");
					}
					else
					{
						// Other grids fetch up to two items. No first item means nothing is
						// selected, and a second item means too many are selected. With exactly
						// one row selected, the first fetch succeeds and the second reports
						// MultiRowHasNext False, so control reaches the final Else.
						stringBuilder.AppendLine("Do " + parent2.GetMethodName("ResetMultirowIterator"));
						stringBuilder.AppendLine("Do " + parent2.GetMethodName("GetNextMultirowItem"));
						stringBuilder.AppendLine("If &" + parent2.GetVariableName("MultiRowHasNext") + " = False");
						if (gridType_Enum == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType_Enum == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							stringBuilder.AppendLine("&" + parent2.GetVariableName("Reload") + " = False");
						}
						stringBuilder.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						stringBuilder.AppendLine("Else");
						stringBuilder.AppendLine("Do " + parent2.GetMethodName("GetNextMultirowItem"));
						stringBuilder.AppendLine("If &" + parent2.GetVariableName("MultiRowHasNext") + " = True");
						if (gridType_Enum == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType_Enum == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							stringBuilder.AppendLine("&" + parent2.GetVariableName("Reload") + " = False");
						}
						stringBuilder.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
						// Both strategies leave two If blocks open here. They are closed by the
						// two EndIf lines at the end of this branch.
						stringBuilder.AppendLine("Else");
					}
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						stringBuilder.AppendLine("&" + parent.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
						stringBuilder.AppendLine("Do " + GetMethodName("RequiredConfirm"));
						stringBuilder.AppendLine("If &" + parent.GetVariableName("ConfirmationRequired") + " = True");
						stringBuilder.AppendLine("&" + parent.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
						if (gridType_Enum == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType_Enum == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							stringBuilder.AppendLine("&" + parent2.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							parent2.AppendSaveGridPositionCode(stringBuilder);
						}
						AppendDisplayConfirmDialogCode(stringBuilder, parent);
						stringBuilder.AppendLine("Else");
						// In the iterator strategy the two checking fetches have already advanced
						// the iterator, so it is reset before the user event runs; free-style
						// grids skip this.
						if (!parent2.IsMultilinesGridFree)
						{
							stringBuilder.AppendLine("Do " + parent2.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(stringBuilder);
						stringBuilder.AppendLine("EndIf");
					}
					else
					{
						if (!parent2.IsMultilinesGridFree)
						{
							stringBuilder.AppendLine("Do " + parent2.GetMethodName("ResetMultirowIterator"));
						}
						DoUserEvent(stringBuilder);
					}
					stringBuilder.AppendLine("EndIf");
					stringBuilder.AppendLine("EndIf");
				}
			}
			else if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// This is the non-grid confirmation path. It emits the same confirmation sequence
				// as the grid branches.
				stringBuilder.AppendLine("&" + parent.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
				stringBuilder.AppendLine("Do " + GetMethodName("RequiredConfirm"));
				stringBuilder.AppendLine("If &" + parent.GetVariableName("ConfirmationRequired") + " = True");
				stringBuilder.AppendLine("&" + parent.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
				// parent3 is used only when IsInitializedInLoadEvent returns true; only then are
				// the Reload and grid position lines emitted for it.
				BaseGridNode parent3 = GetParent<BaseGridNode>();
				if (IsInitializedInLoadEvent())
				{
					BaseGridNode.GridType_Enum gridType_Enum2 = parent3.EffectiveGridType();
					if (gridType_Enum2 == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType_Enum2 == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						stringBuilder.AppendLine("&" + parent3.GetVariableName("Reload") + " = False");
					}
					if (NeedSetRowPositionSubrutine)
					{
						parent3.AppendSaveGridPositionCode(stringBuilder);
					}
				}
				AppendDisplayConfirmDialogCode(stringBuilder, parent);
				stringBuilder.AppendLine("Else");
				DoUserEvent(stringBuilder);
				// This uses Append rather than AppendLine; the newline is supplied when the body
				// is copied into stringBuilder2.
				stringBuilder.Append("EndIf");
			}
			else
			{
				// Without a conditional confirmation outside a grid actions area, the body is just
				// the user event code.
				DoUserEvent(stringBuilder);
			}
			StringBuilder stringBuilder2 = new StringBuilder();
			if (HasSecurityEnabled)
			{
				// The emitted Activity object carries the entity, transaction, activity name,
				// current program name and standard activity type, and an If opens on the
				// authorization call with it. The action body then sits inside that If.
				stringBuilder2.AppendLine(StandardVariables.Activity + " = new()");
				stringBuilder2.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + EntityName + "\"");
				stringBuilder2.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + TransactionName + "\"");
				stringBuilder2.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + ActivityName + "\"");
				stringBuilder2.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
				stringBuilder2.AppendLine(StandardVariables.Activity + ".StandardActivityType = K2BStandardActivityType." + StandardActivityType);
				stringBuilder2.AppendLine("If K2BIsAuthorizedActivity(" + StandardVariables.Activity + ")");
			}
			// The body is inserted here whether or not security is enabled; without security the
			// output is this body alone.
			stringBuilder2.AppendLine(stringBuilder.ToString());
			if (HasSecurityEnabled)
			{
				// Only the MaxDetail log level adds an Else branch. That branch emits logging code
				// through UpdateCode_MaxDetailLog, passing the activity log procedure called with
				// the Activity variable.
				if (ActivityLogValue == ActivityLogValue.MaxDetail)
				{
					stringBuilder2.AppendLine("Else");
					UpdateCode_MaxDetailLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, GetActivityLogProcedureName() + "(" + StandardVariables.Activity + ")", stringBuilder2);
				}
				// Closes the authorization If opened before the body.
				stringBuilder2.AppendLine("EndIf");
			}
			return stringBuilder2.ToString();
		}
	}
}

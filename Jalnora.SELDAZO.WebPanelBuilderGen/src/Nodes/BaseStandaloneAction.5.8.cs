/*
 * Builds, as plain text, the body of generated event code that runs this action, and returns it to
 * the caller. The path depends on whether the action sits in a grid's actions node and on the
 * effective row selection (none, multiple or single). Each path can add a conditional confirmation
 * sequence before the user's action code. When security is on, the body is wrapped in an
 * authorization check with optional activity logging. Helper calls such as DoUserEvent,
 * AppendSetRowPositionCode and AppendDisplayConfirmDialogCode append into the same StringBuilder,
 * so the order of calls is the order of the emitted statements.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.UI.Framework.Controls.PropertyGridControl;
using Artech.Architecture.Common.Objects;
using System.Windows.Forms.Design;
using Artech.Architecture.UI.Framework.Forms;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Utils;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Guids;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects.Data;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Nodes;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Import;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Common.Framework.AttributesTuning;
using Artech.Architecture.UI.Framework.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.Editors.Dialogs;
using GarmeLin.EditorAddIns;
using GarmeLin.EditorAddIns.ColumnGenerator;
using Artech.Architecture.UI.Framework.Helpers;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Pattern;
using Artech.Common.Controls;
using LanviRa.Resources;
using Artech.Architecture.Common.PropertyGridHelpers;
using Artech.Architecture.UI.Framework.Bindings;
using LanviRa.Utils;
using ParameterDirection_Enum = LanviRa.Resources.ParameterDirection_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'U_{InternalName}'", false)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.External, "{InternalName}", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		#region V8MethodGenerator

		/// <summary>
		/// Every generated If opened below is closed by a matching EndIf in the same branch. A
		/// change to one path's structure needs a matching change to its EndIf lines, or the
		/// returned source will not be balanced.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			// Holds only the action body; it is later copied inside callActivityCode so that the
			// security check can surround it.
			StringBuilder code = new StringBuilder();
			StringBuilder callActivityCode;
			WebFormNode panel;
			BaseGridNode grid;
			BaseGridNode.GridType_Enum gridType;
			BaseGridNode parentGrid;
			BaseGridNode.GridType_Enum parentGridType;

			// The root web form owns the ConfirmMessage, ConfirmationRequired and
			// ConfirmationSubId variables used by every confirmation sequence below.
			panel = this.Instance.RootNode as WebFormNode;

			// Row-selection handling applies only when the action is listed in an actions node and
			// has a grid ancestor; every other case takes the final else branch.
			if (InsideActionsNode && this.IsInsideParentType<BaseGridNode>())
			{
				grid = this.GetParent<BaseGridNode>();
				// The grid type decides whether the grid's Reload variable is set to False on
				// paths that stop without running the action or that show a dialog.
				gridType = grid.GetGridType();

				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// Conditional confirmation stores the message, calls RequiredConfirm and tests
					// ConfirmationRequired. If confirmation is needed, it records UserSub as the
					// subroutine to run later and shows the dialog. Otherwise the action runs at
					// once in the Else part.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						// ConfirmMessage is inserted verbatim with no quotes added here, unlike
						// the error messages, which are wrapped in quotes by this method.
						code.AppendLine("&" + panel.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
						code.AppendLine("Do " + GetMethodName("RequiredConfirm"));
						code.AppendLine("If &" + panel.GetVariableName("ConfirmationRequired") + " = True");
						code.AppendLine("&" + panel.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							code.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPositionCode(grid, code);
						}
						AppendDisplayConfirmDialogCode(code, panel);
						code.AppendLine("Else");
						//Código de la acción.
						DoUserEvent(code);
						code.AppendLine("EndIf");
					}
					else
					{
						//Código de la acción.
						DoUserEvent(code);
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// Grid validations are generated only when the grid has an item-selected
					// column; the iterator check that follows is emitted in both cases.
					if (HasItemSelectedColumn(grid))
					{
						//Validaciones de grilla.
						GenerateValidations(code, grid, RowSelectionScope);
					}
					// Resetting and then fetching once tests whether at least one row is selected.
					// If none is, MultiRowHasNext is False and only the error message is shown.
					code.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
					code.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
					code.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						code.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
					}
					code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
					code.AppendLine("Else");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						code.AppendLine("&" + panel.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
						code.AppendLine("Do " + GetMethodName("RequiredConfirm"));
						code.AppendLine("If &" + panel.GetVariableName("ConfirmationRequired") + " = True");
						code.AppendLine("&" + panel.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							code.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPositionCode(grid, code);
						}
						AppendDisplayConfirmDialogCode(code, panel);
						code.AppendLine("Else");
						//Código de la acción.
						DoUserEvent(code);
						code.AppendLine("EndIf");
					}
					else
					{
						//Código de la acción.
						DoUserEvent(code);
					}
					// Closes the If MultiRowHasNext = False opened before the Else.
					code.AppendLine("EndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// With an item-selected column, checked rows are counted in a For Each Line
					// loop. For example, two checked rows give SelectedRows = 2, which fails the =
					// 0 test and passes the > 1 test, so the message below is shown.
					if (HasItemSelectedColumn(grid))
					{
						code.AppendLine("&" + grid.GetVariableName("SelectedRows") + " = 0");
						code.AppendLine("For Each Line in " + grid.GetControlName("Grid"));
						code.AppendLine("If &" + grid.GetVariableName("ItemSelected"));
						code.AppendLine("&" + grid.GetVariableName("SelectedRows") + "+=1");
						code.AppendLine("EndIf");
						code.AppendLine("EndFor");
						code.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " = 0");
						code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						code.AppendLine("Else");
						// This If is left open on purpose; its body is the message emitted after
						// this if/else, which both sub-branches share.
						code.AppendLine("If &" + grid.GetVariableName("SelectedRows") + " > 1");
					}
					else
					{
						// Without that column, the iterator is advanced twice. The first fetch
						// failing means no selection. The second fetch succeeding means at least
						// two rows, so the message about more than one line follows.
						code.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						code.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
						code.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = False");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							code.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
						code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						code.AppendLine("Else");
						code.AppendLine("Do " + grid.GetMethodName("GetNextMultirowItem"));
						code.AppendLine("If &" + grid.GetVariableName("MultiRowHasNext") + " = True");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							code.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
					}
					// This message lands inside the inner If opened by either sub-branch
					// (SelectedRows > 1 or MultiRowHasNext = True), and the Else below handles
					// exactly one selected row.
					code.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					code.AppendLine("Else");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						code.AppendLine("&" + panel.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
						code.AppendLine("Do " + GetMethodName("RequiredConfirm"));
						code.AppendLine("If &" + panel.GetVariableName("ConfirmationRequired") + " = True");
						code.AppendLine("&" + panel.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							code.AppendLine("&" + grid.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPositionCode(grid, code);
						}
						AppendDisplayConfirmDialogCode(code, panel);
						code.AppendLine("Else");
						// The iterator was advanced twice to count rows, so it is reset before the
						// user code so that it starts again from the first selected row.
						if (!HasItemSelectedColumn(grid))
						{
							code.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						}
						//Código de la acción.
						DoUserEvent(code);
						code.AppendLine("EndIf");
					}
					else
					{
						// Same reset as in the confirmation path, for actions without
						// confirmation.
						if (!HasItemSelectedColumn(grid))
						{
							code.AppendLine("Do " + grid.GetMethodName("ResetMultirowIterator"));
						}
						//Código de la acción.
						DoUserEvent(code);
					}
					// These two EndIfs close the two Ifs that each single-selection sub-branch
					// opened.
					code.AppendLine("EndIf");
					code.AppendLine("EndIf");
				}
			}
			else
			{
				// Standalone path: no row checks, only the optional confirmation around the user
				// code.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					code.AppendLine("&" + panel.GetVariableName("ConfirmMessage") + " = " + ConfirmMessage);
					code.AppendLine("Do " + GetMethodName("RequiredConfirm"));
					code.AppendLine("If &" + panel.GetVariableName("ConfirmationRequired") + " = True");
					code.AppendLine("&" + panel.GetVariableName("ConfirmationSubId") + " = !\"" + GetMethodName("UserSub") + "\"");
					// The parent grid is consulted only when IsInitializedInLoadEvent returns
					// true; otherwise no Reload or row-position lines are emitted.
					parentGrid = this.GetParent<BaseGridNode>();
					if (IsInitializedInLoadEvent())
					{
						parentGridType = parentGrid.GetGridType();
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							code.AppendLine("&" + parentGrid.GetVariableName("Reload") + " = False");
						}
						if (NeedSetRowPositionSubrutine)
						{
							AppendSetRowPositionCode(parentGrid, code);
						}
					}
					AppendDisplayConfirmDialogCode(code, panel);
					code.AppendLine("Else");
					//Código de la acción.
					DoUserEvent(code);
					code.AppendLine("EndIf");
				}
				else
				{
					//Código de la acción.
					DoUserEvent(code);
				}
			}

			// A second builder is used so that the Activity setup and the authorization If can be
			// emitted before the body already built in code.
			callActivityCode = new StringBuilder();
			// When security is on, the Activity SDT is filled and checked with
			// SELDAZOIsAuthorizedActivity. The generated body opened by this If is appended
			// below.
			if (HasSecurityEnabled)
			{
				callActivityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + " = new()");
				callActivityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".EntityName = !\"" + EntityName + "\"");
				callActivityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
				callActivityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
				callActivityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".PgmName = &PgmName");
				callActivityCode.AppendLine(GetStandardVariableName(StandardVariables.Activity) + ".StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				callActivityCode.AppendLine("If SELDAZOIsAuthorizedActivity(" + GetStandardVariableName(StandardVariables.Activity) + ")");
			}

			// The body always goes in, whether security is on or off; with security on it sits
			// inside the If opened above.
			callActivityCode.AppendLine(code.ToString());

			if (HasSecurityEnabled)
			{
				// The Else branch that logs the unauthorized attempt is added only when
				// ActivityLogValue is True. Otherwise a denied check simply skips the body.
				if (ActivityLogValue == ActivityLogValue.True)
				{
					callActivityCode.AppendLine("Else");
					ActivityLogHelper.GenerateActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.KBObject, ActivityLogHelper.UnauthorizedActivityProcedure + "(" + GetStandardVariableName(StandardVariables.Activity) + ")", callActivityCode);
				}
				// Closes the If SELDAZOIsAuthorizedActivity opened earlier, so the output stays
				// balanced whether or not an Else was added.
				callActivityCode.AppendLine("EndIf");
			}

			// Returns the full text; with security off, this is the action body followed by the
			// extra line break that AppendLine adds.
			return callActivityCode.ToString();
		}

		#endregion
	}
}

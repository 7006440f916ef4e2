/*
 * Builds the body of a standalone action's generated event as text, as lines of If/Else/EndIf, For
 * Each, Do and msg statements. Variable, subroutine and message names come from the enclosing web
 * form, the enclosing grid and this action's own properties. An action in an actions node inside a
 * grid gets an optional confirmation check, then an optional authorization check, then code chosen
 * by the effective row selection. Any other action gets only the confirmation wrapping and an
 * optional row-position call around the user event.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.UI.Side.Attributes;
using Artech.Architecture.UI.Framework.UI.Side.Designer;
using Artech.Architecture.UI.Framework.UI.Side.DesignSurface;
using Artech.Common.Framework.Types;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Core.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Main;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Main;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ErrorHandling;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ErrorHandling.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", Type = ControlType_Enum.Button, Visibility = ControlVisibilityType_Enum.Internal, ControlName = "{InternalName}", IsRequired = true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Internal, MethodName = "&" + "{InternalName}_Action.Click", IsRequired = true)]
	[VariableDef("Activity")]
	[VariableDef("Action", Visibility = VariableVisibilityType_Enum.Internal, VariableName = "{InternalName}_Action", IsRequired = true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Public, MethodName = "'U_ConfirmNo({InternalName})'")]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Internal, MethodName = "'E_SetRowPosition({InternalName})'", IsRequired = true)]
	[MethodDef("Event", MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Internal, MethodName = "'E_{InternalName}'", IsRequired = true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Public, MethodName = "'U_{InternalName}'")]
	public abstract partial class BaseStandaloneAction: NoSkipAction, IMethodsGenerator
	{


		#region Generator

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			// Blocks opened here are closed further down, sometimes in another branch, so
			// reordering steps can leave the emitted If/EndIf text unbalanced.
			StringBuilder event_code = new StringBuilder();
			// The web form supplies the confirmation variable names (ConfirmationRequired,
			// ConfirmMessage, ConfirmationSubId), which both branches use.
			WebFormNode webform = GetParent<WebFormNode>();
			StringBuilder setpositionsubrutine_code = new StringBuilder();

			// Both conditions are needed: an action inside a grid but outside the actions node
			// takes the plain path below.
			if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				// This If is closed only by the Else/EndIf emitted after the security block, so
				// all row-selection and authorization code sits inside its True part.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					event_code.AppendLine("If &" + webform.ConfirmationRequired + " = True");
				}
				if (HasSecurityEnabled)
				{
					event_code.AppendLine("If K2BIsAuthorizedActivity(" + nameof(StandardVariables.Activity) + ")");
				}
				// The row-position code is emitted ahead of the selection switch for every
				// selection mode.
				SetRowPosition(grid, event_code);
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						DoUserEvent(event_code);
						break;
					// The emitted loop stores &Line into the selected-item variable on each pass
					// and sets the selected count to 1 before the user event text follows.
					case RowSelectionEnum.Single:
						event_code.AppendLine("For Each Line in " + grid.Grid);
						event_code.AppendLine("&" + grid.ItemSelected + " = &Line");
						event_code.AppendLine("&" + grid.SelectedRows + " = 1");
                        event_code.AppendLine("EndFor");

                        DoUserEvent(event_code);
						break;
					case RowSelectionEnum.Multiple:
						// RowSelectionScope is passed on to decide which rows the emitted
						// selection code covers.
						WriteRowSelectionLogic(event_code, grid, RowSelectionScope);
						// For Multi and LevelMulti grids, the emitted code requests confirmation,
						// reports a missing selection when the selected count is 0, and otherwise
						// takes the next selected row from the iterator before running the user
						// event.
						if ((grid.Type == BaseGridNode.GridType_Enum.Multi) || (grid.Type == BaseGridNode.GridType_Enum.LevelMulti))
						{
							event_code.AppendLine("Do " + RequiredConfirm);
							if (Confirm == ConfirmTypeEnum.Conditional)
							{
								event_code.AppendLine("If &" + webform.ConfirmationRequired + " = True");
								event_code.AppendLine("&" + webform.ConfirmMessage + " = " + ConfirmMessage);
								event_code.AppendLine("&" + webform.ConfirmationSubId + " = !\"" + UserSub + "\"");
								event_code.AppendLine("Else");
							}
							event_code.AppendLine("If &" + grid.SelectedRows + " = 0");
							// Single and Multiple emit the same no-selection message, and None
							// emits nothing, which leaves the emitted If with an empty True part.
							switch(EffectiveRowSelection())
							{
								case RowSelectionEnum.None:
									break;
								case RowSelectionEnum.Single:
									event_code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
									break;
								case RowSelectionEnum.Multiple:
									event_code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
									break;
							}

							event_code.AppendLine("Else");

							event_code.AppendLine("&" + grid.ItemSelected + " = GridGetNextSelectedRow.Next()");
							if ((grid.Type == BaseGridNode.GridType_Enum.Multi) || (grid.Type == BaseGridNode.GridType_Enum.LevelMulti))
							{
								// This row-position code goes into its own builder, not into
								// event_code.
								if (NeedSetRowPositionSubrutine)
                                {
                                    SetRowPosition(grid, setpositionsubrutine_code);
                                }
                                DoUserEvent(event_code);
								event_code.AppendLine("EndIf");
							}
							else
							{
								event_code.AppendLine("EndIf");
							}
							// Emitted after the selected-count If closes, so the iterator reset
							// runs whether or not rows were selected.
							event_code.AppendLine("Do " + grid.ResetMultirowIterator);
							if (Confirm == ConfirmTypeEnum.Conditional)
							{
								event_code.AppendLine("EndIf");
							}
						}
						else
						{
							// Other grid types run the user event directly; under conditional
							// confirmation the emitted Else sets the message and subroutine id and
							// calls RequiredConfirm.
							DoUserEvent(event_code);
							if (Confirm == ConfirmTypeEnum.Conditional)
							{
								event_code.AppendLine("Else");
								event_code.AppendLine("&" + webform.ConfirmMessage + " = " + ConfirmMessage);
								event_code.AppendLine("&" + webform.ConfirmationSubId + " = !\"" + UserSub + "\"");
								event_code.AppendLine("Do " + RequiredConfirm);
								event_code.AppendLine("EndIf");
							}
                            if (NeedSetRowPositionSubrutine)
                            {
                                SetRowPosition(grid, setpositionsubrutine_code);
                            }
						}
						break;
					// Any RowSelectionEnum value without a case here throws, so a new member needs
					// its own case.
					default:
						throw new UnexpectedSwitchValueException(nameof(EffectiveRowSelection), EffectiveRowSelection());
				}

				// Else of the authorization If: the emitted code builds a new Activity from
				// transaction, activity type, program name and standard activity type, then logs
				// it through ActivityLogClass with the event name from GetEventName(grid).
				if (HasSecurityEnabled)
				{
					event_code.AppendLine("Else");
					event_code.AppendLine(nameof(StandardVariables.Activity) + " = new()");
					event_code.AppendLine(nameof(StandardVariables.Activity) + ".TransactionName = !\"" + TransactionName + "\"");
					event_code.AppendLine(nameof(StandardVariables.Activity) + ".UserActivityType = !\"" + ActivityName + "\"");
					event_code.AppendLine(nameof(StandardVariables.Activity) + ".PgmName = &PgmName");
					event_code.AppendLine(nameof(StandardVariables.Activity) + ".StandardActivityType = K2BStandardActivityType." + StandardActivityType);
					event_code.AppendLine(nameof(StandardVariables.Activity) + "." + ActivityLogClass + "(" + ActivityLogValue + ", " + ActivityLogDefaultItems + ", " + ActivityLogItems + ", " + GetEventName(grid) + "(" + nameof(StandardVariables.Activity) + "))");
					event_code.AppendLine("EndIf");
				}
				// Closes the confirmation If opened at the start of the grid branch; only
				// ConfirmationSubId is set here before the dialog code, not ConfirmMessage.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					event_code.AppendLine("Else");
					event_code.AppendLine("&" + webform.ConfirmationSubId + " = !\"" + UserSub + "\"");
					AppendDisplayConfirmDialogCode(event_code, webform);
					event_code.AppendLine("EndIf");
				}
			}
			else
			{
				// When confirmation is not required, the emitted Else stores both the message and
				// the user subroutine name and then appends the dialog code.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					event_code.AppendLine("If &" + webform.ConfirmationRequired + " = True");

					if (NeedSetRowPositionSubrutine)
					{
						SetRowPosition(webform, event_code);
					}

					DoUserEvent(event_code);
					event_code.AppendLine("Else");
					event_code.AppendLine("&" + webform.ConfirmMessage + " = " + ConfirmMessage);
					event_code.AppendLine("&" + webform.ConfirmationSubId + " = !\"" + UserSub + "\"");
					AppendDisplayConfirmDialogCode(event_code, webform);
					event_code.AppendLine("EndIf");

				}
				else
				{
                    // Without conditional confirmation the user event is always emitted, preceded
                    // by row-position code only when NeedSetRowPositionSubrutine is set; the web
                    // form stands in for the grid.
                    if (NeedSetRowPositionSubrutine)
                    {
                        SetRowPosition(webform, event_code);
                    }
                    DoUserEvent(event_code);
				}
			}
			// Lines were added with AppendLine, so each emitted statement ends in
			// Environment.NewLine.
			return event_code.ToString();
		}

		#endregion
	}
}

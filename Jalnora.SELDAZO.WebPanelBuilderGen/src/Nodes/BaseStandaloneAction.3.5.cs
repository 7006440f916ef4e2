using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using WPBPropertyDefinitions = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tools;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.ArrayExternalUsage, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ArrayExternalUsage, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.ArrayExternalUsage, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.ArrayExternalUsage, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.ArrayExternalUsage, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	public abstract class BaseStandaloneAction :
		NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region User methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder ActivityLogSB = new StringBuilder();
			WebFormNode webFormNode;
			BaseGridNode parentGrid;

			BaseGridNode.GridType_Enum parentGridType;

			webFormNode = GetParent<WebFormNode>() as WebFormNode;
			parentGrid = GetParent<BaseGridNode>();
			parentGridType = parentGrid.EffectiveGridType();
			// Grids with a base table advance the multirow iterator before anything else. Grids
			// without one check SelectedRows instead.
			if (parentGridType != BaseGridNode.GridType_Enum.WithoutBaseTable)
			{
				sb.AppendLine("Do " + parentGrid.GetMethodNameByType("GetNextMultirowItem"));
			}
			// With security enabled, the user sub id is stored before every exit, so that the sub
			// resumed after a confirmation or an early Return is this action's.
			if (this.HasSecurityEnabled)
			{
				sb.AppendLine("&" + webFormNode.ConfirmationSubId + @" = !""" + this.GetMethodNameByType("UserSub") + @"""");
			}
			// With SelectedLines scope, no selected row at all shows an error and leaves before
			// any confirmation is asked for.
			if (RowSelectionScope == WPBPropertyDefinitions.RowSelectionScopeEnum.SelectedLines && parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
			{
				sb.AppendLine("If &" + parentGrid.SelectedRows + @" = 0");
				sb.AppendLine(@"msg(""" + ErrorNoSelectLineMessage + @""")");
				if (this.HasSecurityEnabled)
				{
					sb.AppendLine("&" + webFormNode.ConfirmationSubId + @" = !""" + this.GetMethodNameByType("UserSub") + @"""");
				}
				sb.AppendLine(@"Return");
				sb.AppendLine(@"Endif");
			}

			Debug.Assert(webFormNode != null);
			// Confirmation code is emitted only for non-BC forms, when Confirm is not No and the
			// legacy option allows one-level-down calls. Both branches wrap the message and sub id in an
			// If on ConfirmationRequired; the conditional branch shows the dialog before closing it.
			if (!webFormNode.IsBC && Confirm != WPBPropertyDefinitions.ConfirmTypeEnum.No 
				&& ExtendLegacyKBCode.Confirm == ExtendLegacyKBCode.ConfirmOption.AllowOneLevelDownCall)
			{
				if (Confirm == WPBPropertyDefinitions.ConfirmTypeEnum.Always)
				{
					sb.AppendLine("If &" + webFormNode.ConfirmationRequired + @" = True");
					sb.AppendLine("&" + webFormNode.ConfirmMessage + @" = " + ConfirmMessage);
				}
				else
				{
					sb.AppendLine("If &" + webFormNode.ConfirmationRequired + @" = True");
					sb.AppendLine("&" + webFormNode.ConfirmMessage + @" = " + ConfirmMessage);
				}
				sb.AppendLine("&" + webFormNode.ConfirmationSubId + @" = !""" + this.GetMethodNameByType("UserSub") + @"""");
				if (Confirm == WPBPropertyDefinitions.ConfirmTypeEnum.Always)
				{
					sb.AppendLine("Endif");
				}
				else
				{
					//Conditional
					AppendDisplayConfirmDialogCode(sb, webFormNode);
					sb.AppendLine("Endif");
				}
			}

			foreach (var item in ChildNodes)
			{
				item.Generate();
			}

			if (webFormNode.EffectiveGenerator() != WebFormGenerators_Enum.AvantX)
			{
				if (RowSelection == WPBPropertyDefinitions.RowSelectionEnum.Single || GetParent<BaseActionsNode>().EffectiveRowSelection() == WPBPropertyDefinitions.RowSelectionEnum.Single)
				{
					GenerateSelectLineMessageIfEmptyRowSelected(sb, parentGrid, webFormNode, parentGridType);
				}
				// With multiple selection, a further selected row means more than one line was
				// chosen. SelectedLines scope rejects it with a message. Other scopes count the
				// row, rewind the iterator and return so the next item is processed.
				if (EffectiveRowSelection() == WPBPropertyDefinitions.RowSelectionEnum.Multiple)
				{
					sb.AppendLine("If &" + parentGrid.MultiRowHasNext + " = True");
					//If select only one line and do more than one, an error message is displayed.
					if (RowSelectionScope == WPBPropertyDefinitions.RowSelectionScopeEnum.SelectedLines)
					{
						sb.AppendLine(@"msg(""" + ErrorSelectMoreThanOneLineMessage + @""")");
					}
					else
					{
						sb.AppendLine("&" + parentGrid.SelectedRows + @"+=1");
						sb.AppendLine("Do " + parentGrid.GetMethodNameByType("ResetMultirowIterator"));
						sb.AppendLine("Do " + parentGrid.GetMethodNameByType("GetNextMultirowItem"));

						if (HasSecurityEnabled)
						{
							sb.AppendLine("&" + webFormNode.ConfirmationSubId + @" = !""" + this.GetMethodNameByType("UserSub") + @"""");
						}
						sb.AppendLine("Return");
					}
					sb.AppendLine("Endif");
				}
			}

			sb.Append(ActivityLogSB.ToString());

			// for standalone action we need to move the call to set row position here, to be sure that the modification is N+1 items and generate XML mini
			// , as done with WEV2
			// this higher place is done because there's events on user sub for standalone, which need to be executed in N+1 items.
			// especially for EXCEL propagation
			// historical: It has been ported from WPB C++ RefreshActionsInMultirow(...) method			
			bool NeedSetRowPositionSubrutine = webFormNode.EffectiveGenerator() != WebFormGenerators_Enum.AvantX;
			// The set-row-position call is placed here, ahead of the confirmation logic, so that events
			// in the user sub run once per row, N+1 items in all.
			if (NeedSetRowPositionSubrutine)
			{
				//Generate "SetRowPosition" subroutine, if it's necessary
				sb.AppendLine("Do " + this.GetMethodNameByType("SetRowPosition"));
			}

			// Runs the user event now or defers it behind a confirmation. The emitted
			// If/Else/Endif nesting must stay balanced with the blocks above, so change both
			// together.
			if (webFormNode.EffectiveGenerator() != WebFormGenerators_Enum.AvantX)
			{
			//Theses blocks are not supported in AvantX code.
				string methodName = "UserEvent";
			
				if (this.HasSecurityEnabled)
				{
					methodName = "UserSub";
				}
				sb.Append(Environment.NewLine);

				if (Confirm != WPBPropertyDefinitions.ConfirmTypeEnum.No && ExtendLegacyKBCode.Confirm == ExtendLegacyKBCode.ConfirmOption.AllowOneLevelDownCall)
				{
					sb.AppendLine("If &" + webFormNode.ConfirmationRequired + " = True");
					if (Confirm == WPBPropertyDefinitions.ConfirmTypeEnum.Always)
					{
						sb.AppendLine("&" + webFormNode.ConfirmMessage + @" = " + ConfirmMessage);
						sb.AppendLine("Do " + webFormNode.GetMethodNameByType("RequiredConfirm"));
					}
					else
					{
						// NeedSetRowPositionSubrutine is always true on this branch, so the dialog
						// code here is never emitted. The conditional path sets the message and
						// calls the user event only when no confirmation is required.
						if (!NeedSetRowPositionSubrutine)
						{
							AppendDisplayConfirmDialogCode(sb, webFormNode);
						}
						sb.AppendLine(@"&" + webFormNode.ConfirmMessage + @" = " + ConfirmMessage);
						sb.AppendLine("Else");
						DoUserEvent(sb);
					}
					sb.AppendLine("Endif");
				}
				else
				{
					// Order matters: the dialog is shown before the user event unless the
					// set-row-position call was already made, in which case the event runs first.
					if (NeedSetRowPositionSubrutine)
					{
						AppendDisplayConfirmDialogCode(sb, webFormNode);
						DoUserEvent(sb);
					}
					else
					{
						DoUserEvent(sb);
						AppendDisplayConfirmDialogCode(sb, webFormNode);
					}
				}
			}
			else
			{
				// Avantx generator doesn´t support nested if
				sb.Append(Environment.NewLine);
				// AvantX gets a flat sequence with no nested If. The user event is called only for
				// multiple row selection, and the confirmation If opened here is left unclosed by
				// this method.
				if (RowSelection == WPBPropertyDefinitions.RowSelectionEnum.Multiple)
				{
					DoUserEvent(sb);
				}
				if (Confirm != WPBPropertyDefinitions.ConfirmTypeEnum.No && ExtendLegacyKBCode.Confirm == ExtendLegacyKBCode.ConfirmOption.AllowOneLevelDownCall)
				{
					sb.AppendLine("If &" + webFormNode.ConfirmationRequired + " = True");
				}
			}


			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
		{
			// The dialog properties are emitted only when one-level-down confirmation is enabled
			// and the generator is not AvantX; otherwise this appends nothing.
			if (ExtendLegacyKBCode.OneLevelDownWithConfirm && webformNode.EffectiveGenerator() != WebFormGenerators_Enum.AvantX)
			{
				sb.AppendLine(webformNode.ConditionalConfirmDialog + ".ConfirmMessage = &" + webformNode.ConfirmMessage);
				sb.AppendLine(webformNode.ConditionalConfirmDialog + ".Visible = True");
			}
		}
		#endregion
	}
}

/*
 * Generates event code text for a standalone action node of a web panel: the security check, the
 * initialization of the action's control, statements to show or hide it, and the body of its user
 * event with activity logging. Every generator appends to a StringBuilder passed in by the caller.
 * Initialize first decides from the event type and the node's placement whether anything is
 * emitted, then hands off to GenerateActionInitializationCode, which picks a button, image or text
 * generator through GetEffectiveActionType. DoUserEvent wraps activity logging around the grid key
 * values for the row selection mode, and every path ends with a Do of the UserSub method.
 */
#pragma warning disable 1591

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using Jalnora.Genexus.Common;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Collections;
	using Jalnora.Architecture.Common.Helpers;
	using Jalnora.Common.Helpers;
	using Jalnora.Common.Helpers.Types;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Types;
	using Jalnora.Genexus.Common.Expressions;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Collections;
	using Jalnora.Genexus.Common.Outputs;
	using Jalnora.Genexus.Common.Expressions.Generators;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.Genexus.Common.Algorithms;
	using Jalnora.Genexus.Common.Parts.SDT;
	using Jalnora.Genexus.Common.Parts.WorkWith;
	using Jalnora.Genexus.Common.Parts.WebTheme;
	using Jalnora.Genexus.Common.Outputs.Properties;
	using Jalnora.Genexus.Common.Properties;
	using Jalnora.Core.Collections;
	using Jalnora.Architecture.Common.Diagnostics;
	using Jalnora.Architecture.Common.Entities;
	using Jalnora.Architecture.Common.Descriptors;
	using Jalnora.Architecture.Common.Events;
	using Jalnora.Udm.Framework.References;
	using Jalnora.Udm.Framework;
	using Jalnora.Genexus.Common.Layout;
	using Jalnora.Common.Properties;
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.SELDAZO.Tools;
	using Jalnora.Common.Diagnostics;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.Architecture.Common.Helpers.Attributes;
	using System.Runtime.CompilerServices;
	using Jalnora.SELDAZO.Common.Objects;
	using System.Text;
	using Jalnora.SELDAZO.Common.Interop;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using LanviRa.Utils;

	[VariableDef("Activity")]
	[MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.@private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.@public, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Private, MethodVisibilityType_Enum.@private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.BlankEvent, MethodVisibilityType_Enum.@public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.BlankEvent, MethodVisibilityType_Enum.@public, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.@public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns null for every method definition, whichever one is passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		/// <summary>
		/// Returns false for every method definition, whichever one is passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		/// <summary>
		/// With security enabled, emits an If that tests IsAuthorized on the ActivityList item at
		/// beforeIndex and hides the control table when it fails, plus the SDT load code, and
		/// consumes one index: beforeIndex 3 gives afterIndex 4 and a true result. Without
		/// security, the base class supplies the result and all out values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder securitySDTBuilder;
			StringBuilder securityBuilder;
			securitySDTBuilder = new StringBuilder();
			securityBuilder = new StringBuilder();
			// The builders are filled only in this branch, because the other branch returns the
			// base result directly.
			if (HasSecurityEnabled)
			{
				securityBuilder.AppendLine($"If not &{this.FormDesignerPart.RootElement.GetVariableName("ActivityList")}.Item({beforeIndex}).IsAuthorized");
				securityBuilder.AppendLine(""+this.ControlTableVariableName+".Visible = False");
				securityBuilder.AppendLine("EndIf");
				securitySDTBuilder.AppendLine(GenerateSecuritySDTLoadCode());
			}
			else
			{
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
			loadSDT = securitySDTBuilder.ToString();
			checkPermission = securityBuilder.ToString();
			// Each secured action uses one ActivityList slot, so the next node reads the item
			// after this one.
			afterIndex = beforeIndex + 1;
			return true;
		}
		/// <summary>
		/// Returns an empty string when any of the checks below applies, and otherwise the
		/// initialization code for the effective action type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool hasSmoothUX;
			StringBuilder sb;
			sb = new StringBuilder();
			hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			// Refresh is skipped without smooth UX, and Start is skipped with it, so only one of
			// the two events emits initialization for a given form. With smooth UX on, Start
			// returns empty and Refresh continues to the later checks.
			if ((event_type == Event_Type.Refresh) && !hasSmoothUX)
			{
				return string.Empty;
			}
			else if ((event_type == Event_Type.Start) && hasSmoothUX)
			{
				return string.Empty;
			}
			else if (this.IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.@default) // In legacy WebPanel, Combo Actions are managed by the ComboButton, which already hides/shows itself automatically depending types it contains.
			{
				return string.Empty;
			}
			else if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load) // If the action already gets initialized in the Load (for actions inside Actions columns), don't do it again in the init.
			{
				return string.Empty;
			}
			else if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization) // Actions inside Actions Column are initialized by the column node itself.
			{
				return string.Empty;
			}

			// Reached only when none of the earlier checks returned.
			GenerateActionInitializationCode(sb);
			return sb.ToString();
		}
		/// <summary>
		/// Dispatches on the effective type rather than the configured ActionType; any enum value
		/// other than the three handled appends nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			var effectiveActionType = this.GetEffectiveActionType();
			switch (effectiveActionType)
			{
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Image:
					GenerateImageActionInitializationCode(sb);
					break;
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(sb);
					break;
			}
		}
		/// <summary>
		/// Sets the control table visible even for combo actions, unlike HideAction, which treats
		/// them separately.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine($"{ControlTableVariableName}.Visible = True");
		}
		/// <summary>
		/// Combo actions under the default web form generator are removed by Name from the parent
		/// group's combo; every other action has its control table hidden. The Parent is cast to
		/// ActionGroupNode only in the combo case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void HideAction(StringBuilder sb)
		{
			if (this.IsComboAction)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.@default)
				{
					sb.AppendLine($"{ControlTableVariableName}.Visible = False");
				}
				else
				{
					sb.AppendLine($"&{(this.Parent as ActionGroupNode).GetVariableName("Combo")}.RemoveItem(!\"{Name}\")");
				}
			}
			else
			{
				sb.AppendLine($"{ControlTableVariableName}.Visible = False");
			}
		}
		/// <summary>
		/// With no condition, only the tooltip is set and nothing is toggled. With a condition, the
		/// Disable type toggles Enabled and any other DisableType toggles Visible, both inside an
		/// If/Else on the condition text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			if (String.IsNullOrEmpty(GetConditionText()))
			{
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"{ControlTableVariableName}.TooltipText = \"{Tooltip}\"");
				}
			}
			else
			{
				// For example, DisableType Hide gives "Visible", so a false condition hides the
				// button instead of greying it out.
				string disableAttributeName = (DisableType == DisableTypeEnum.Disable)? "Enabled" : "Visible";
				sb.AppendLine($"If ({GetConditionText()})");
				sb.AppendLine($"{ControlTableVariableName}.{disableAttributeName} = True");
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"{ControlTableVariableName}.TooltipText = \"{Tooltip}\"");
				}
				sb.AppendLine("Else");
				sb.AppendLine($"{ControlTableVariableName}.{disableAttributeName} = False");
				// The tooltip is blanked in the Else branch so a disabled or hidden button carries
				// no tooltip.
				sb.AppendLine($"{ControlTableVariableName}.TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
		}
		/// <summary>
		/// Text actions are a variable or attribute, named by GetAttributeOrVariableName, whose
		/// value is the caption. Hide sets the caption and visibility inside the If and blanks both
		/// otherwise; Disable always assigns the caption and toggles only Enabled; without a
		/// condition the caption and tooltip are set unconditionally.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (!String.IsNullOrEmpty(GetConditionText()))
			{
				if (DisableType == DisableTypeEnum.Hide)
				{
					sb.AppendLine($"If ({GetConditionText()})");
					sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())} = \"{Caption}\"");
					sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())}.Visible = True");
					if (!String.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())}.Tooltiptext = \"{Tooltip}\"");
					}
					sb.AppendLine("Else");
					sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())} = !\"\"");
					sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())}.Visible = False");
					sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())}.Tooltiptext = \"\"");
					sb.AppendLine("EndIf");
				}
				else if (DisableType == DisableTypeEnum.Disable)
				{
					sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())} = \"{Caption}\"");
					if (!String.IsNullOrEmpty(Tooltip))
					{
						sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())}.Tooltiptext = \"{Tooltip}\"");
					}
					sb.AppendLine($"If ({GetConditionText()})");
					sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())}.Enabled = True");
					sb.AppendLine("Else");
					sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())}.Enabled = False");
					sb.AppendLine("EndIf");
				}
				else
				{
					// Any other DisableType writes only this comment line into the generated code,
					// so the caption is never assigned in that case.
					sb.AppendLine("// Disable type not supported for Text actions");
				}
			}
			else
			{
				sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())} = \"{Caption}\"");
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"&{this.GetAttributeOrVariableName(this.GetDescriptorListHelper())}.Tooltiptext = \"{Tooltip}\"");
				}
			}
		}
		/// <summary>
		/// The image literal is resolved once against the knowledge base domain model and reused in
		/// both branches. With a condition, the Else branch switches the image only when
		/// DisableImage is set; otherwise the control keeps whatever image it already had, and only
		/// the Enabled or Visible flag and the tooltip change.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			string imageRef = Image.ToLiteral(this.KnowledgeBase.DomainModel);

			if (String.IsNullOrEmpty(GetConditionText()))
			{
				sb.AppendLine($"{ControlTableVariableName}.FromImage({imageRef})");
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"{ControlTableVariableName}.TooltipText = \"{Tooltip}\"");
				}
			}
			else
			{
				string disableAttributeName = (DisableType == DisableTypeEnum.Disable)? "Enabled" : "Visible";
				sb.AppendLine($"If ({GetConditionText()})");
				sb.AppendLine($"{ControlTableVariableName}.FromImage({imageRef})");
				sb.AppendLine($"{ControlTableVariableName}.{disableAttributeName} = True");
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendLine($"{ControlTableVariableName}.TooltipText = \"{Tooltip}\"");
				}
				sb.AppendLine("Else");
				if (DisableImage != null)
				{
					string disableImageRef = DisableImage.ToLiteral(this.KnowledgeBase.DomainModel);
					sb.AppendLine($"{ControlTableVariableName}.FromImage({disableImageRef})");
				}
				sb.AppendLine($"{ControlTableVariableName}.{disableAttributeName} = False");
				sb.AppendLine($"{ControlTableVariableName}.TooltipText = \"\"");
				sb.AppendLine("EndIf");
			}
		}

		/// <summary>
		/// Inside an ActionGroupNode the configured ActionType is ignored: the result is Text when
		/// the group lies inside a GridColumnsNode and Button otherwise. For example, an Image
		/// action in a group within grid columns is generated as Text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (this.Parent is ActionGroupNode)
			{
				if (this.IsInsideParentType<GridColumnsNode>())
				{
					return ActionTypeEnum.Text;
				}
				else
				{
					return ActionTypeEnum.Button;
				}
			}
			else
			{
				return this.ActionType;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode gridNode;
			ActivityLog.GridKey gridKey;
			BaseStandaloneAction.RowSelectionEnum rowSelection;

			gridNode = GetContainerGrid(this);
			if (gridNode == null)
			{
				// The standalone path uses the standalone log key and returns early, so the final
				// Do at the end of the method is not emitted a second time.
				SetActivityLogStartKey(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, ActivityLog.GetStandaloneLogKey(), sb);
				sb.AppendLine("Do " + GetMethodName("UserSub"));
				return;
			}

			// A fresh GridKey is created for each call and shared by the None and Single cases.
			gridKey = new ActivityLog.GridKey();
			rowSelection = EffectiveRowSelection();
			switch (rowSelection)
			{
				case RowSelectionEnum.None:
					LogActionAccess(sb, gridNode, gridKey);
					break;

				case RowSelectionEnum.Single:
					// Writes the selected row's key values before logging and clears them right
					// after, so the log call runs with the key values set.
					gridNode.WriteGridKeyValues(sb);
					LogActionAccess(sb, gridNode, gridKey);
					gridNode.ClearGridKeyValues(sb);
					break;

				case RowSelectionEnum.Multiple:
					// For multiple selection, code is emitted only when ActivityLogValue is Log;
					// otherwise just the final Do is written. The emitted code writes the default
					// items, loops over the selected rows adding one log item per usable grid item
					// plus the custom items, and places a single log call after the loop.
					if (ActivityLogValue == ActivityLogValue.Log)
					{
						ActivityLog.WriteDefaultItems(ActivityLogDefaultItems, Name, ActivityLog.GetSelectedRowsLogKey(), null, sb);
						gridNode.WriteSelectedRowsLoopStart(sb);
						foreach (IGridItem gridItem in gridNode.GridItems)
						{
							string itemName;
							string itemValue;
							(string, string) expression;
							// A grid item is skipped when either check fails; because of the
							// short-circuit, GetExpressionToLog runs only after
							// GetGridKeyItemLogData succeeds.
							if (GetGridKeyItemLogData(gridItem, out itemName, out itemValue) && ActivityLog.GetExpressionToLog(gridItem.TypedObject, itemName, itemValue, out expression))
							{
								ActivityLog.WriteLogItem(expression.Item1, expression.Item2, sb);
							}
						}
						ActivityLog.WriteItems(ActivityLogItems, sb);
						gridNode.WriteSelectedRowsLoopEnd(sb);
						ActivityLog.WriteLogCall(ActivityLog.GetLogProcedureName(), ActivityLogClass, sb);
					}

					break;

				default:
					// An unhandled mode records an inconsistency comment but still falls through
					// to the final Do.
					AppendInconsistencyComment($"Unhandled Row Selection mode in grid {gridNode.KeyAsString()}.");

					break;
			}

			// Every grid path, including the unhandled mode, ends with the call to the user
			// subroutine.
			sb.AppendLine("Do " + GetMethodName("UserSub"));
		}
	}
}

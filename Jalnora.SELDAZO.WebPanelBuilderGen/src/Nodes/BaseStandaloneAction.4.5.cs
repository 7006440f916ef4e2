/*
 * Generates script text for a standalone action control: its security check, its initialization
 * statements, its show and hide statements, and the body of its user event. Initialize decides
 * whether the current event should carry initialization at all. If it should, it hands off to
 * GenerateActionInitializationCode, which picks the button, image or text generator from
 * GetEffectiveActionType. Most methods append lines to a StringBuilder supplied by the caller,
 * while GetSecurityCode and Initialize return strings. DoUserEvent emits activity-log statements
 * that depend on the containing grid's row selection, and then always appends the call to the
 * expanded UserSub.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef(Visibility = ControlVisibilityType_Enum.HandleAndProperty, TypeName = "ActionControl", ResourceName = "{InternalName}", Type = ControlType_Enum.Button)]
	[VariableDef("Action", Visibility = VariableVisibilityType_Enum.Property, ResourceName = "{InternalName}_Action")]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", Type = MethodType_Enum.VisualEvent, Visibility = MethodVisibilityType_Enum.Property, Name = "&{InternalName}_Action.Click", AccessThroughInheritance = true)]
	[MethodDef("SetRowPosition", Type = MethodType_Enum.UserEvent, Visibility = MethodVisibilityType_Enum.Property, Name = "'E_SetRowPosition({InternalName})'", AccessThroughInheritance = true)]
	[MethodDef("ConfirmNo", Type = MethodType_Enum.UserEvent, Name = "'U_ConfirmNo({InternalName})'", Visibility = MethodVisibilityType_Enum.Evaluate)]
	[MethodDef("Event", Type = MethodType_Enum.VisualEvent, Name = "'E_{InternalName}'", Visibility = MethodVisibilityType_Enum.Property, AccessThroughInheritance = true)]
	[MethodDef("UserSub", Type = MethodType_Enum.UserEvent, Name = "'U_{InternalName}'", Visibility = MethodVisibilityType_Enum.Evaluate)]
	public abstract partial class BaseStandaloneAction : NoSkipAction,
		IMethodsGenerator,
		IInitialize,
		IBaseDesignerNode,
		IVariablesGenerator,
		INodeValidProperty
	{
		/// <summary>
		/// Supplies no parameter text for any method definition; every caller receives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Answers false for every method definition passed in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// When security is enabled, the permission check reads the ActivityList entry at
		/// beforeIndex and hides the control if it is not authorized. For example, beforeIndex 3
		/// checks Item(3) and returns afterIndex 4. Otherwise the base implementation fills all
		/// three outputs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(GenerateSecuritySDTLoadCode());
				loadSDT = sb.ToString();
				StringBuilder permissionSb = new StringBuilder();
				// The list variable name is the root element's string form followed by
				// "ActivityList".
				permissionSb.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement + "ActivityList", beforeIndex));
				permissionSb.AppendLine(Name + ".Visible = False");
				permissionSb.AppendLine("EndIf");
				checkPermission = permissionSb.ToString();
				// Advancing by one gives the next secured action the next ActivityList slot.
				afterIndex = beforeIndex + 1;
				return true;
			}
			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// SmoothUX decides which event carries initialization. With SmoothUX, Start yields
			// nothing and Refresh is used. Without it, Refresh yields nothing.
			bool useSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !useSmoothUX)
				return string.Empty;
			else if (event_type == Event_Type.Start && useSmoothUX)
				return string.Empty;

			// Combo actions under the HTML5 generator get no initialization here.
			if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML5)
				return string.Empty;

			// Actions initialized in the Load event produce code only when the event is Load.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			// Any parent other than an ActionsNode makes the cast null, so generation continues.
			ActionsNode actionSuperNode = Parent as ActionsNode;
			if (actionSuperNode != null && actionSuperNode.HandlesActionInitialization)
				return string.Empty;

			GenerateActionInitializationCode(sb);
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// If no branch matches, nothing is appended.
			ActionTypeEnum? actionType = GetEffectiveActionType();


			if (actionType == ActionTypeEnum.Button)
			{
				GenerateButtonActionInitializationCode(sb);
			}
			else if (actionType == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(sb);
			}
			else if (actionType == ActionTypeEnum.Text)
			{
				GenerateTextActionInitializationCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine(Name + ".Visible = True");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void HideAction(StringBuilder sb)
		{
			if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML5)
			{
				// Under HTML5 a combo action is hidden by removing its caption from a combo
				// variable. That variable is named after the parent's string form plus "Combo".
				sb.AppendLine("&" + (Parent as ActionGroupNode) + "Combo" + ".RemoveItem(!\"" + Caption + "\")");
				return;
			}

			sb.AppendLine(Name + ".Visible = False");			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			// Without a condition, only the tooltip is emitted and visibility or enablement is
			// left untouched.
			if (String.IsNullOrWhiteSpace(GetConditionText()))
			{
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.AppendLine(Name + ".TooltipText = \"" + Tooltip + "\"");
				return;
			}

			// A Hide disable type toggles Visible; every other type toggles Enabled.
			string setAttribute = DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled";

			sb.AppendLine("If (" + GetConditionText() + ")");
			sb.AppendLine(Name + "." + setAttribute + " = True");
			if (!String.IsNullOrWhiteSpace(Tooltip))
				sb.AppendLine(Name + ".TooltipText = \"" + Tooltip + "\"");
			sb.AppendLine("Else");
			sb.AppendLine(Name + "." + setAttribute + " = False");
			// The false branch always clears the tooltip, even when no tooltip was configured.
			sb.AppendLine(Name + ".TooltipText = \"\"");
			sb.AppendLine("EndIf");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (String.IsNullOrWhiteSpace(GetConditionText()))
			{
				// Text actions are variables named by GetNamespaceForAction(ContainerForm), and
				// the caption is assigned as their value.
				sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + " = \"" + Caption + "\"");
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + ".Tooltiptext = \"" + Tooltip + "\"");
			}
			else if (DisableType == DisableTypeEnum.Hide)
			{
				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + " = \"" + Caption + "\"");
				sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + ".Visible = True");
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + ".Tooltiptext = \"" + Tooltip + "\"");
				sb.AppendLine("Else");
				// When hidden, the caption value is blanked as well as made invisible.
				sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + " = !\"\"");
				sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + ".Visible = False");
				sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + ".Tooltiptext = \"\"");
				sb.AppendLine("EndIf");
			}
			else if (DisableType == DisableTypeEnum.Disable)
			{
				// In Disable mode the caption and tooltip are set unconditionally; only Enabled
				// depends on the condition.
				sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + " = \"" + Caption + "\"");
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + ".Tooltiptext = \"" + Tooltip + "\"");
				sb.AppendLine("If (" + GetConditionText() + ")");
				sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + ".Enabled = True");
				sb.AppendLine("Else");
				sb.AppendLine("&" + GetNamespaceForAction(ContainerForm) + ".Enabled = False");
				sb.AppendLine("EndIf");
			}
			else
			{
				// Any other disable type writes a comment into the generated code instead of
				// statements.
				sb.AppendLine("// Disable type not supported for Text actions");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			// The image is inserted verbatim as an expression inside FromImage.
			string imageExpr = Image;
			string setAttribute = DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled";

			if (String.IsNullOrWhiteSpace(GetConditionText()))
			{
				sb.AppendLine(Name + ".FromImage(" + imageExpr + ")");
				if (!String.IsNullOrWhiteSpace(Tooltip))
					sb.AppendLine(Name + ".TooltipText = \"" + Tooltip + "\"");
				return;
			}

			sb.AppendLine("If (" + GetConditionText() + ")");
			sb.AppendLine(Name + ".FromImage(" + imageExpr + ")");
			sb.AppendLine(Name + "." + setAttribute + " = True");
			if (!String.IsNullOrWhiteSpace(Tooltip))
				sb.AppendLine(Name + ".TooltipText = \"" + Tooltip + "\"");
			sb.AppendLine("Else");
			// Without a DisableImage, the false branch emits no image change.
			if (DisableImage != null)
				sb.AppendLine(Name + ".FromImage(" + DisableImage + ")");
			sb.AppendLine(Name + "." + setAttribute + " = False");
			sb.AppendLine(Name + ".TooltipText = \"\"");

			sb.AppendLine("EndIf");
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ActionTypeEnum GetEffectiveActionType()
		{
			// Outside an ActionGroupNode the configured ActionType applies. Inside a group, the
			// result is Text within grid columns and Button otherwise.
			if (!(this.Parent is ActionGroupNode))
				return ActionType;
			if (IsInsideParentType<GridColumnsNode>())
				return ActionTypeEnum.Text;
			return ActionTypeEnum.Button;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{
			// Actions inside a grid log according to the effective row selection. Actions outside
			// a grid use the single standalone log call at the end.
			BaseGridNode containerGrid = GetContainerGrid(this);
			if (containerGrid != null)
			{
				LanviRa.Utils.ActivityLog.GridKey gridKey = new LanviRa.Utils.ActivityLog.GridKey();
				RowSelectionEnum rowSelection = EffectiveRowSelection();
				switch (rowSelection)
				{
					// With no row selection, logging happens without any row search.
					case RowSelectionEnum.None:
						{
							LogActionAccess(sb, containerGrid, gridKey);
							break;
						}
					// The log statements are placed between the single-search start and end, so
					// they sit inside the generated search block.
					case RowSelectionEnum.Single:
						{
							containerGrid.DoSingleLinearSearch(sb);
							LogActionAccess(sb, containerGrid, gridKey);
							containerGrid.EndSingleLinearSearch(sb);
							break;
						}
					case RowSelectionEnum.Multiple:
						{
							// Multiple selection logs only when the value is InProcess; otherwise
							// nothing is emitted here. The generated order is: start marker,
							// search start, key items, log items, search end, end marker.
							if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.InProcess)
							{
								ActivityLog.Add(ActivityLogDefaultItems, Name, ActivityLog.MultipleSelectionStart, null, sb);
								containerGrid.DoMultipleLinearSearch(sb);
								foreach (IGridItem gridItem in containerGrid.GridItems)
								{
									string memberName;
									string value;
									// A grid item contributes only when it yields key data and
									// ActivityLog produces an expression for it.
									if (GetGridKeyItemLogData(gridItem, out memberName, out value))
									{
										(string, string) expr;
										if (ActivityLog.GetExpressionToLog(gridItem.GetBoundVariable(), memberName, value, out expr))
										{
											ActivityLog.Add(expr.Item1, expr.Item2, sb);
										}
									}
								}
								ActivityLog.Add(ActivityLogItems, sb);
								containerGrid.EndMultipleLinearSearch(sb);
								ActivityLog.Add(ActivityLog.MultipleSelectionEnd, ActivityLogClass, sb);
							}
							break;
						}
					default:
						{
							// An unexpected selection mode is reported with the grid's fully
							// qualified name.
							UnhandledEnumValue("Unhandled Row Selection mode in grid " + containerGrid.FullyQualifiedName + ".");
							break;
						}
				}
			}
			else
			{
				ActivityLog.AddActionLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, ActivityLog.StandaloneAction, sb);
			}

			// The user subroutine call always comes last, after any logging statements.
			sb.AppendLine("Do " + this.GetExpandedValue("UserSub"));
		}
	}
}

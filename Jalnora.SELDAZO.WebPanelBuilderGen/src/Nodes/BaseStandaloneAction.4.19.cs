/*
 * Builds the source text that a designer node for a standalone action contributes to a generated
 * web form. The class attributes declare the variable, control and methods whose names are formed
 * from {InternalName}. Initialize decides from the event type and the form settings whether any
 * setup code is needed, and GenerateActionInitializationCode then picks a button, image or text
 * layout. GetSecurityCode, ShowAction and HideAction emit single visibility statements, and
 * DoUserEvent writes the activity-log code before calling the user subroutine.
 */
#region Using directives
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using static LanviRa.Utils.ActivityLog;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.UI;
using LanviRa.WorkApp;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParse;


#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Visible, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Interface, ControlVisibilityType_Enum.Visible, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns null for every method definition, whatever attribute is passed in.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Always reports false for every method definition.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// With security enabled, fills both out strings and claims one slot of the activity list.
		/// For example, beforeIndex 3 makes the check read Item(3) and sets afterIndex to 4.
		/// Without security, all three out values come from the base class.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder s1 = new StringBuilder();
				s1.Append(GenerateSecuritySDTLoadCode());
				loadSDT = s1.ToString();

				StringBuilder s2 = new StringBuilder();
				// The generated check hides the action's control when the list entry at
				// beforeIndex is not authorized. The list variable's name is read from the root's
				// ActivityList property.
				s2.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", this.Root.GetPropertyValueString("ActivityList"), beforeIndex));
				s2.AppendLine(this.Root.ColumnControlName(this) + ".Visible = False");
				s2.AppendLine("EndIf");
				checkPermission = s2.ToString();

				afterIndex = beforeIndex + 1;

				return true;
			}
			else
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// Returns an empty string whenever the action needs no setup for this event, checking each
		/// case in order. Refresh is skipped without smooth UX and Start is skipped with it. Combo
		/// actions under the WorkWithDevicesExtended generator are skipped, as are actions
		/// initialized in Load when the event is not Load and actions whose ActionsNode parent
		/// handles initialization.
		/// </summary>
		String IInitialize.Initialize(string tabs, Jalnora.SELDAZO.ObjectDesigner.Generator.Event_Type event_type, string partId, int? index)
		{
			bool smoothUx = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder ri = new StringBuilder();

			if (event_type == Event_Type.Refresh && !smoothUx)
			{
				return String.Empty;
			}
			else if (event_type == Event_Type.Start && smoothUx)
			{
				return String.Empty;
			}

			if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithDevicesExtended)
				return String.Empty;

			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return String.Empty;

			if ((this.Parent is ActionsNode) && (this.Parent as ActionsNode).HandlesActionInitialization)
				return String.Empty;

			GenerateActionInitializationCode(ri);

			return ri.ToString();

		}

		#region Generate code methods

		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			// Any action type other than Button, Image or Text leaves sb unchanged.
			ActionTypeEnum effActionType = GetEffectiveActionType();
			switch (effActionType)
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

		public void ShowAction(StringBuilder sb)
		{
			sb.AppendLine(this.Root.ColumnControlName(this) + ".Visible = True");
		}

		public void HideAction(StringBuilder sb)
		{
			// This class derives from NoSkipAction, so the first test is always false. The Visible
			// = False line is therefore written only when the generator is not
			// WorkWithDevicesExtended.
			if (!(this is NoSkipAction) || ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWithDevicesExtended))
				sb.AppendLine(this.Root.ColumnControlName(this) + ".Visible = False");

			// When the parent group shows as a combo, the entry keyed by InternalName is also
			// removed from the combo variable.
			if (this.Parent is ActionGroupNode && (this.Parent as ActionGroupNode).IsCombo)
			{
				sb.AppendLine("&" + (this.Parent as ActionGroupNode).Combo + ".RemoveItem(!\"" + this.InternalName + "\")");
			}
		}

		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			string propName;
			// Inside a group that is a combo or custom, or that has bubble info set, the control
			// stays visible and is toggled through Enabled. Otherwise it is toggled through
			// Visible, and the If and Else branches set the same property.
			if ((this.Parent is ActionGroupNode) && ((this.Parent as ActionGroupNode).IsComboOrCustom || (this.Parent as ActionGroupNode).HasBubbleInfoSet))
			{
				propName = "Enabled";
			}
			else
			{
				propName = "Visible";
			}
			// GetConditionText supplies the runtime condition that decides between the enabled and
			// disabled branches.
			sb.AppendLine("If (" + GetConditionText() + ")");
			sb.AppendLine(this.Root.ColumnControlName(this) + "." + propName + " = True");
			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				sb.AppendLine(this.Root.ColumnControlName(this) + ".TooltipText = \"" + Tooltip + "\"");
			}
			else
			{
				// An empty tooltip still emits an assignment, which clears any tooltip text left
				// from an earlier state.
				sb.AppendLine(this.Root.ColumnControlName(this) + ".TooltipText = \"\"");
			}
			sb.AppendLine("Else");
			// Only the Clear disable type writes anything in the Else branch, so any other type
			// leaves the button's state unchanged when the condition fails.
			if (this.DisableType == DisableTypeEnum.Clear)
			{
				sb.AppendLine(this.Root.ColumnControlName(this) + "." + propName + " = False");
				if (!String.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendLine(this.Root.ColumnControlName(this) + ".TooltipText = \"" + Tooltip + "\"");
				}
			}
			sb.AppendLine("EndIf");
		}

		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			sb.AppendLine("If (" + GetConditionText() + ")");
			// Text actions are addressed through the control named by the column found for
			// Caption, and that variable receives the caption itself as its value.
			sb.AppendLine("&" + GetColumn(Caption).GetPropertyValueString("ControlName") + " = \"" + Caption + "\"");
			sb.AppendLine("&" + GetColumn(Caption).GetPropertyValueString("ControlName") + ".Enabled = True");
			sb.AppendLine("&" + GetColumn(Caption).GetPropertyValueString("ControlName") + ".Visible = True");
			if (Tooltip != null && !Tooltip.Equals(string.Empty))
			{
				sb.AppendLine("&" + GetColumn(Caption).GetPropertyValueString("ControlName") + ".Tooltiptext = \"" + Tooltip + "\"");
			}
			sb.AppendLine("Else");
			if (this.DisableType == DisableTypeEnum.Clear)
			{
				// Clear blanks the text, and Disable hides the control.
				sb.AppendLine("&" + GetColumn(Caption).GetPropertyValueString("ControlName") + " = !\"\"");
				if (Tooltip != null && !Tooltip.Equals(string.Empty))
				{
					sb.AppendLine("&" + GetColumn(Caption).GetPropertyValueString("ControlName") + ".Tooltiptext = \"" + Tooltip + "\"");
				}
			}
			else if (this.DisableType == DisableTypeEnum.Disable)
			{
				sb.AppendLine("&" + GetColumn(Caption).GetPropertyValueString("ControlName") + ".Visible = False");
			}
			else
			{
				// Any other disable type writes a comment line into the generated code instead of
				// a statement.
				sb.AppendLine("// Disable type not supported for Text actions");
			}
			// Runs for every disable type, so with Clear and a tooltip the tooltip assignment
			// appears twice in the Else branch.
			if (Tooltip != null && !Tooltip.Equals(string.Empty))
			{
				sb.AppendLine("&" + GetColumn(Caption).GetPropertyValueString("ControlName") + ".Tooltiptext = \"" + Tooltip + "\"");
			}
			sb.AppendLine("EndIf");
		}

		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			string propName;
			if ((this.Parent is ActionGroupNode) && ((this.Parent as ActionGroupNode).IsComboOrCustom || (this.Parent as ActionGroupNode).HasBubbleInfoSet))
			{
				propName = "Enabled";
			}
			else
			{
				propName = "Visible";
			}
			sb.AppendLine("If (" + GetConditionText() + ")");
			sb.AppendLine(this.Root.ColumnControlName(this) + "." + propName + " = True");
			// The enabled image is kept in img so that the Else branch can reuse it when no
			// disabled image is set.
			string img = Image.KBQualifiedName;
			sb.AppendLine(this.Root.ColumnControlName(this) + ".FromImage(" + img + ")");
			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				sb.AppendLine(this.Root.ColumnControlName(this) + ".TooltipText = \"" + Tooltip + "\"");
			}
			else
			{
				sb.AppendLine(this.Root.ColumnControlName(this) + ".TooltipText = \"\"");
			}
			sb.AppendLine("Else");
			if (this.DisableType == DisableTypeEnum.Clear)
			{
				sb.AppendLine(this.Root.ColumnControlName(this) + "." + propName + " = False");
				// A default DisableImage falls back to the enabled image, and otherwise the
				// disabled image's qualified name is used.
				if (DisableImage.IsDefault())
				{
					sb.AppendLine(this.Root.ColumnControlName(this) + ".FromImage(" + img + ")");
				}
				else
				{
					string disableImg = DisableImage.KBQualifiedName;
					sb.AppendLine(this.Root.ColumnControlName(this) + ".FromImage(" + disableImg + ")");
				}
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendLine(this.Root.ColumnControlName(this) + ".TooltipText = \"" + Tooltip + "\"");
				}
				else
				{
					sb.AppendLine(this.Root.ColumnControlName(this) + ".TooltipText = \"\"");
				}
			}
			else if (this.DisableType == DisableTypeEnum.Disable)
			{
				// For Disable the image is hidden outright, whatever propName is.
				sb.AppendLine(this.Root.ColumnControlName(this) + ".Visible = False");
			}
			sb.AppendLine("EndIf");
		}

		protected ActionTypeEnum GetEffectiveActionType()
		{
			// Outside a group the action keeps its own Type. Inside a group it becomes Text when
			// it is nested in grid columns and Button otherwise, so Image is only possible outside
			// a group.
			if (!(this.Parent is ActionGroupNode))
				return (ActionTypeEnum)this.Type;
			if (IsInsideParentType<GridColumnsNode>())
				return ActionTypeEnum.Text;
			return ActionTypeEnum.Button;
		}

		#endregion

		#region Generate event code

		public void DoUserEvent(StringBuilder sb)
		{
			// The enclosing grid, if any, decides how the row context is logged, and gridKey
			// starts empty.
			BaseGridNode gridToLog = GetContainerGrid(this);
			GridKey gridKey = new GridKey();

			if (gridToLog != null)
			{
				#region Selected row
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, gridToLog, gridKey);
						break;
					case RowSelectionEnum.Single:
						// For single selection, each grid item with key log data whose target
						// yields a log expression adds its key control and value. The access is
						// then logged with the row.
						foreach (IGridItem gridItem in gridToLog.GridItems)
						{
							if (GetGridKeyItemLogData(gridItem, out string varName, out string varRef))
							{
								if (LanviRa.Utils.ActivityLog.GetExpressionToLog(gridItem.GetTarget(), varName, varRef, out (string ControlName, string ValueExpr) expInfo))
								{
									AddKeyControlToLog(expInfo.ControlName, expInfo.ValueExpr, sb);
								}
							}
						}
						LogActionAccessWithRow(sb, gridToLog, gridKey);
						break;
					case RowSelectionEnum.Multiple:
						ActivityLogExpressionList(ActivityLogItems, sb);
						break;
					default:
						// An unknown selection mode is reported as a generation error, and no
						// logging code is written for it.
						ErrorDecorator.Report(ErrorDecorator.Topics.Generation, "Unhandled Row Selection mode in grid " + gridToLog.Name + ".");
						break;
				}
				#endregion
			}
			else
			{
				// Without a grid, the Interface log value logs through the class and item
				// settings. Every other value logs a fixed expression built from the default
				// items, the name and the container.
				if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Interface)
					LogActionAccess(sb, this, ActivityLogClass, ActivityLogDefaultItems, ActivityLogItems);
				else
					ActivityLogExpressionFixed(ActivityLogDefaultItems, Name, Container, null, sb);
			}
			// The call to the user subroutine is appended last, so the logging code always runs
			// before it.
			sb.AppendLine("Do " + GetMethodName("UserSub"));
		}
		#endregion  
	}
}

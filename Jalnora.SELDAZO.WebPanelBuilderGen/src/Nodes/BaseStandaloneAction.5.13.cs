/*
 * Generates the event code text for a standalone action control. It writes into StringBuilders
 * supplied by the caller, and the class attributes declare the control, variables and methods it
 * owns by internal-name templates. Initialize first decides whether the current event should
 * initialize the control at all. It then dispatches on the effective action type to a button,
 * image or text generator, each of which shows, hides, enables or disables the control according
 * to its condition. GetSecurityCode adds a role check that hides the control. DoUserEvent writes
 * activity logging shaped by the containing grid and row selection, and then calls the user
 * submethod.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Text;
	using System.Diagnostics;

	using Jalnora.Common.Helpers;
	using Jalnora.Architecture.UI.Framework;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using LanviRa.Utils;

	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;

	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;


	[ControlDef("ActionControl", ControlType_Enum.Standalone, ControlVisibilityType_Enum.Private, DefaultInternalName = "{InternalName}", AssignInternalName = true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, DefaultInternalName = "{InternalName}_Action", AssignInternalName = true)]
	[MethodDef("ClickEvent", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Private, IsDynamic=true, ParentMethodInternalName = "&{InternalName}_Action.Click")]
	[MethodDef("ConfirmNo", MethodType_Enum.Submethod, MethodVisibilityType_Enum.Public, IsDynamic=false, ParentMethodInternalName = "'U_ConfirmNo({InternalName})'")]
	[MethodDef("SetRowPosition", MethodType_Enum.Submethod, MethodVisibilityType_Enum.Private, IsDynamic=true, ParentMethodInternalName = "'E_SetRowPosition({InternalName})'")]
	[MethodDef("Event", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Private, IsDynamic=true, ParentMethodInternalName = "'E_{InternalName}'")]
	[MethodDef("UserSub", MethodType_Enum.Submethod, MethodVisibilityType_Enum.Public, IsDynamic=false, ParentMethodInternalName = "'U_{InternalName}'")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, IInitialize, IBaseDesignerNode, INodeValidProperty
	{
		/// <summary>
		/// Returns null for every declared method, so none of this control's generated methods get
		/// parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method, so parameters a user has added to these methods are not
		/// kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// When security is on, the check reads the ActivityList item at beforeIndex and hides the
		/// control if it is not authorized. It also reports afterIndex as beforeIndex + 1, so the
		/// next control checks the next item; for example, 3 checks Item(3) and yields 4. When
		/// security is off, the base class supplies all three outputs.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// This code grants access depending on Role.
			// In order for this code to work, for every control that has an Action, an ActionControl
			// has to be generated in the Form, so the "Visible" can be modified fom this section.
			if (HasSecurityEnabled)
			{
				loadSDT = GenerateSecuritySDTLoadCode().ToString();

				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetInternalNameOrFixedNameFromProperty("ActivityList"), (beforeIndex));
				sb.AppendFormat("{0}.Visible = False", this.InternalName);
				sb.AppendFormat("EndIf");
				checkPermission = sb.ToString();

				// The caller chains this value as the next control's beforeIndex, so each control
				// must use exactly one ActivityList slot.
				afterIndex = beforeIndex + 1;
				return true;
			}
			else
			{
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		/// <summary>
		/// Returns an empty string whenever this event must not initialize the control. Without
		/// smooth UX, Refresh is skipped. With smooth UX, Start is skipped. Combo actions in a
		/// WebPanel, controls initialized in Load when the event is not Load, and members of an
		/// ActionsNode that handles initialization itself are also skipped.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

            if (event_type == Event_Type.Refresh && !hasSmoothUX)
			{
				return string.Empty;
			}

			if (event_type == Event_Type.Start && hasSmoothUX)
			{
				return string.Empty;
			}

			// Check if this combo action should be initialized in this WebPanel.
			if (this.IsComboAction && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
			{
				return string.Empty;
			}

			if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return string.Empty;
			}

			// If we are inside an ActionGroup and the parent handles the Action Initialization...
			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
			{
				// Skip initialization, can't initialize member of group directly.
				return string.Empty;
			}

			// If our parent handles initialization, we skip it, otherwise, initialize
			{
				GenerateActionInitializationCode(sb);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Action types other than Button, Image and Text fall through the switch, and nothing is
		/// appended for them.
		/// </summary>
		public void GenerateActionInitializationCode(StringBuilder sb)
		{
			ActionTypeEnum actionType = GetEffectiveActionType();
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					{
						GenerateButtonActionInitializationCode(sb);
						break;
					}
				case ActionTypeEnum.Image:
					{
						GenerateImageActionInitializationCode(sb);
						break;
					}
				case ActionTypeEnum.Text:
					{
						GenerateTextActionInitializationCode(sb);
						break;
					}
			}
		}

		public void ShowAction(StringBuilder sb)
		{
			sb.AppendFormat("{0}.Visible = True", this.InternalName);
		}
		
		/// <summary>
		/// In a WebPanel, a combo action is hidden by removing its item, keyed by
		/// SelectedValueBase, from the parent group's combo. This path requires the parent to be an
		/// ActionGroupNode.
		/// </summary>
		public void HideAction(StringBuilder sb)
		{
			if (this.IsComboAction && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
			{
				sb.AppendFormat("&{0}.RemoveItem(!\"{1}\")", (Parent as ActionGroupNode).GetInternalNameOrFixedNameFromProperty("Combo"), this.SelectedValueBase);
				return;
			}

			// Hide image or text
			sb.AppendFormat("{0}.Visible = False", this.InternalName);
		}

		/// <summary>
		/// With a condition, DisableType picks which property the condition drives: Hide toggles
		/// Visible, and any other value toggles Enabled. The tooltip is set only in the true branch
		/// and cleared in the else branch. Without a condition, only the tooltip is written.
		/// </summary>
		private void GenerateButtonActionInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(this.GetConditionText()))
			{
				string property = this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled";

				sb.AppendFormat("If ({0})", this.GetConditionText());
				sb.AppendFormat("{0}.{1} = True", this.InternalName, property);

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("{0}.TooltipText = \"{1}\"", this.InternalName, this.Tooltip);
				}

				sb.AppendFormat("Else");
				sb.AppendFormat("{0}.{1} = False", this.InternalName, property);
				sb.AppendFormat("{0}.TooltipText = \"\"", this.InternalName);
				sb.AppendFormat("EndIf");
			}
			else if (!string.IsNullOrEmpty(this.Tooltip))
			{
				sb.AppendFormat("{0}.TooltipText = \"{1}\"", this.InternalName, this.Tooltip);
			}

			return;
		}

		/// <summary>
		/// A text action is a variable whose name is the grid item prefix for the effective text
		/// block type followed by InternalName, and it is assigned the Caption. Without a
		/// condition, the caption and tooltip are set unconditionally.
		/// </summary>
		private void GenerateTextActionInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(this.GetConditionText()))
			{
				sb.AppendFormat("&{0}{1} = \"{2}\"", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName, this.Caption);
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("&{0}{1}.Tooltiptext = \"{2}\"", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName, this.Tooltip);
				}
				return;
			}

			switch (this.DisableType)
			{
				// Hide sets the caption, visibility and tooltip only when the condition holds;
				// otherwise it blanks the caption and tooltip and hides the variable.
				case DisableTypeEnum.Hide:
					// Hide
					sb.AppendFormat("If ({0})", this.GetConditionText());
					sb.AppendFormat("&{0}{1} = \"{2}\"", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName, this.Caption);
					sb.AppendFormat("&{0}{1}.Visible = True", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName);
					if (!string.IsNullOrEmpty(this.Tooltip))
					{
						sb.AppendFormat("&{0}{1}.Tooltiptext = \"{2}\"", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName, this.Tooltip);
					}
					sb.AppendFormat("Else");
					sb.AppendFormat("&{0}{1} = !\"\"", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName);
					sb.AppendFormat("&{0}{1}.Visible = False", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName);
					sb.AppendFormat("&{0}{1}.Tooltiptext = \"\"", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName);
					sb.AppendFormat("EndIf");
					break;
				// Disable always shows the caption and tooltip and only toggles Enabled by the
				// condition.
				case DisableTypeEnum.Disable:
					sb.AppendFormat("&{0}{1} = \"{2}\"", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName, this.Caption);
					if (!string.IsNullOrEmpty(this.Tooltip))
					{
						sb.AppendFormat("&{0}{1}.Tooltiptext = \"{2}\"", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName, this.Tooltip);
					}
					sb.AppendFormat("If ({0})", this.GetConditionText());
					sb.AppendFormat("&{0}{1}.Enabled = True", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName);
					sb.AppendFormat("Else");
					sb.AppendFormat("&{0}{1}.Enabled = False", ((IGridItem)this).GetItemPrefix(this.GetEffectiveTextBlockControlType()), this.InternalName);
					sb.AppendFormat("EndIf");
					break;
				default:
					// Any other DisableType emits a comment line into the generated code instead
					// of logic.
					sb.AppendFormat("// Disable type not supported for Text actions");
					break;
			}

			return;
		}

		/// <summary>
		/// The image is resolved against the form's KBObject before branching, because both
		/// branches use it. In the else branch, DisableImage replaces the image only when one is
		/// set; otherwise the control keeps the normal image while it is hidden or disabled.
		/// </summary>
		private void GenerateImageActionInitializationCode(StringBuilder sb)
		{
			string image = (string)this.Image.Get(this.FormDesignerPart.KBObject);
			string property = this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled";

			if (string.IsNullOrEmpty(this.GetConditionText()))
			{
				sb.AppendFormat("{0}.FromImage({1})", this.InternalName, image);
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("{0}.TooltipText = \"{1}\"", this.InternalName, this.Tooltip);
				}
				return;
			}

			sb.AppendFormat("If ({0})", this.GetConditionText());
			sb.AppendFormat("{0}.FromImage({1})", this.InternalName, image);
			sb.AppendFormat("{0}.{1} = True", this.InternalName, property);
			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				sb.AppendFormat("{0}.TooltipText = \"{1}\"", this.InternalName, this.Tooltip);
			}

			sb.AppendFormat("Else");
			if (this.DisableImage != null)
			{
				string disableImage = (string)this.DisableImage.Get(this.FormDesignerPart.KBObject);
				sb.AppendFormat("{0}.FromImage({1})", this.InternalName, disableImage);
			}
			sb.AppendFormat("{0}.{1} = False", this.InternalName, property);
			sb.AppendFormat("{0}.TooltipText = \"\"", this.InternalName);
			sb.AppendFormat("EndIf");

			return;
		}

		/// <returns>ActionType, considering when ActionType is "Default", in which case it uses the Action Group control Type.</returns>
		protected ActionTypeEnum GetEffectiveActionType()
		{
			if (!(this.Parent is ActionGroupNode))
			{
				return this.ActionType;
			}
			else
			{
				// Inside grid columns, grouped actions are rendered as text.
				if (IsInsideParentType<GridColumnsNode>())
				{
					return ActionTypeEnum.Text;
				}
				else
				{
					return ActionTypeEnum.Button;
				}
			}
		}

		/// <summary>
		/// Logging depends on whether the action sits in a grid. Outside a grid, one log call with
		/// no keys is written. Whatever the logging outcome, the generated code ends by calling the
		/// UserSub submethod.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode grid = GetContainerGrid(this);

			if (grid == null)
			{
				ActivityLog.AppendActionLog(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.SelectedValueBase, ActivityLog.GetNoKeysExpression(), sb);
			}
			else
			{
				// A fresh key holder is created for each call and passed to LogActionAccess for
				// the None and Single cases.
				ActivityLog.GridKey gridKey = new ActivityLog.GridKey();

				switch (this.EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						{
							this.LogActionAccess(sb, grid, gridKey);
							break;
						}
					case RowSelectionEnum.Single:
						{
							// With single selection, logging is wrapped in the grid's selected-row
							// code so the log sees the chosen row's values.
							grid.OpenSelectedRowCode(sb);
							this.LogActionAccess(sb, grid, gridKey);
							grid.CloseSelectedRowCode(sb);
							break;
						}
					case RowSelectionEnum.Multiple:
						{
							// With multiple selection, logging happens only when ActivityLogValue
							// is Multiple; otherwise nothing is logged. Default items are written
							// once, then key items and items are added per selected row, and a
							// single log call on the selected-rows variable follows the loop.
							if (this.ActivityLogValue == ActivityLogValue.Multiple)
							{
								ActivityLog.AppendDefaultItems(this.ActivityLogDefaultItems, this.SelectedValueBase, ActivityLog.GetSelectedRowsKeysExpression(), null, sb);
								grid.OpenSelectedRowsLoop(sb);
								foreach (IGridItem item in grid.GridItems)
								{
									string keyName;
									string keyValue;
									(string, string) expression;
									// Grid items that yield no key log data, or whose data cannot
									// be turned into a log expression, are skipped rather than
									// stopping the loop.
									if (!GetGridKeyItemLogData(item, out keyName, out keyValue))
									{
										continue;
									}
									if (!ActivityLog.GetExpressionToLog((ITypedObject)item.TypedObject, keyName, keyValue, out expression))
									{
										continue;
									}
									ActivityLog.AppendKeyItem(expression.Item1, expression.Item2, sb);
								}
								ActivityLog.AppendItems(this.ActivityLogItems, sb);
								grid.CloseSelectedRowsLoop(sb);
								ActivityLog.AppendLogCall(ActivityLog.GetSelectedRowsLogVariable(), this.ActivityLogClass, sb);
							}
							break;
						}
					// An unknown row selection mode only asserts in debug builds; in release
					// builds no logging is emitted and the UserSub call still follows.
					default: Debug.Assert(false, "Unhandled Row Selection mode in grid " + grid.Key + "."); break;
				}
			}

			sb.AppendFormat("Do {0}", this.GetMethodInternalName("UserSub"));
		}
	}
}

/*
 * Builds the event-language source text for a standalone action control on a web panel, appending
 * it to StringBuilders supplied by callers, with `tabs` as the indentation prefix. GetSecurityCode
 * emits a permission check that hides the control when the user is not authorized. Initialize
 * decides, from the event type and the form's smooth UX setting, whether initialization code
 * belongs in this event, then hands off to GenerateActionInitializationCode, which dispatches on
 * ActionType. DoUserEvent wraps activity logging around grid row handling and ends with a call to
 * the user sub.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
    
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare generated names as templates on InternalName; for an action named
	/// Save, the private variable becomes Save_Action and the event becomes 'E_Save'.
	/// </summary>
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.MethodOrSub,MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.MethodOrSub,MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.MethodOrSub,MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
		/// <summary>
		/// With security on, loadSDT gets the code that loads the security collection, and
		/// checkPermission gets an If block that hides the control. The block tests the collection
		/// entry at beforeIndex, and afterIndex moves one slot on so the next node checks its own
		/// entry; for example, beforeIndex 3 tests Item(3) and returns afterIndex 4.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// Without security, the base class decides all three outputs and the return value.
			if (!HasSecurityEnabled)
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
			StringBuilder sb = new StringBuilder();
			StringBuilder stringBuilder = new StringBuilder();
			sb.Append(GenerateSecuritySDTLoadCode(tabs));
			stringBuilder.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", IntfUtils.GetSecurityCollectionName(DesignPart), beforeIndex, tabs);
			stringBuilder.AppendFormat("\r\n{1}\t{0}.Visible = False", ActionControlName, tabs);
			stringBuilder.AppendFormat("\r\n{0}EndIf", tabs);
			loadSDT = sb.ToString();
			checkPermission = stringBuilder.ToString();
			afterIndex = beforeIndex + 1;
			return true;
		}

		/// <summary>
		/// Returns an empty string whenever initialization belongs to another event or another
		/// node, so the code is emitted once. With smooth UX it goes into Refresh and not Start;
		/// without smooth UX it goes into Start and not Refresh. Combo actions get nothing, actions
		/// initialized in Load get code only for Load, and a parent ActionsNode that handles
		/// initialization takes over.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			WebFormNode formDesignerPart = FormDesignerPart.RootElement as WebFormNode;
			bool emulateSmoothUX = formDesignerPart.HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !emulateSmoothUX)
				return string.Empty;
			if (event_type == Event_Type.Start && emulateSmoothUX)
				return string.Empty;
			if (IsComboAction)
				return string.Empty;
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;
			if ((Parent != null) && (Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInitialization)
				return string.Empty;
			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// ActionType values other than Image, Text and Button append nothing.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
        {
			switch (ActionType)
			{
				case ActionTypeEnum.Image:
				{
					GenerateImageActionInitializationCode(tabs, sb);
					break;
				}
				case ActionTypeEnum.Text:
				{
					GenerateTextActionInitializationCode(tabs, sb);
					break;
				}
				case ActionTypeEnum.Button:
				{
					GenerateButtonActionInitializationCode(tabs, sb);
					break;
				}
			}
		}

		/// <summary>
		/// The extra tab indents the line one level deeper than `tabs`, so it sits inside an
		/// enclosing block.
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.AppendFormat("\r\n\t{1}{0}.Visible = True", ActionControlName, tabs);
		}

		/// <summary>
		/// For carrousel or easy-form actions, the item keyed by InternalName is removed from the
		/// parent combo instead of the control being hidden.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb)
		{
			if (IsForCarrouselOrEasyForm)
			{
				ComboNode parentCombo = Parent as ComboNode;
				sb.AppendFormat("&{0}.RemoveItem(\"{1}\")", parentCombo.ComboControlName, this.InternalName);
			}
			else
			{
				sb.AppendFormat("\r\n{1}{0}.Visible = False", ActionControlName, tabs);
			}
		}

		/// <summary>
		/// With a Condition, the If branch turns the control on and sets the tooltip, and the Else
		/// branch turns it off and clears the tooltip. Without a Condition, only a non-empty
		/// tooltip is set.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (IsNotEmpty(Condition))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition, tabs);
				// When DisableType is INVISIBLE, the condition toggles Visible; otherwise it
				// toggles Enabled, so the control stays shown.
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", ActionControlName, tabs, (DisableType == enum_DisableType.INVISIBLE) ? "Visible" : "Enabled");
				if (!IsEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", ActionControlName, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", ActionControlName, tabs, (DisableType == enum_DisableType.INVISIBLE) ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", ActionControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (!IsEmpty(Tooltip))
			{
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", ActionControlName, Tooltip, tabs);
			}
		}

		/// <summary>
		/// Text actions work through the link variable instead of the control: the caption is
		/// assigned to it, and the Else branch assigns an empty literal so the link shows no text.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (IsNotEmpty(Condition))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition, tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", LinkVariable, Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", LinkVariable, tabs, (DisableType == enum_DisableType.INVISIBLE) ? "Visible" : "Enabled");
				if (!IsEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", LinkVariable, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", LinkVariable, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", LinkVariable, tabs, (DisableType == enum_DisableType.INVISIBLE) ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", LinkVariable, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", LinkVariable, Caption, tabs);
				if (!IsEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", LinkVariable, Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// Image is resolved against Folder once, and that result is used in both the unconditional
		/// and the If branches.
		/// </summary>
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			string image = Image.Replace(Folder);

			if (IsEmpty(Condition))
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", ActionControlName, image, tabs);
				if (!IsEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", ActionControlName, Tooltip, tabs);
				}
			}
			else
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition, tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", ActionControlName, image, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", ActionControlName, tabs, (DisableType == enum_DisableType.INVISIBLE) ? "Visible" : "Enabled");
				if (!IsEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", ActionControlName, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				// When DisableImage is null, the Else branch leaves the current image in place and
				// only switches the state property off.
				if (!(DisableImage == null))
				{
					image = DisableImage.Replace(Folder);
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", ActionControlName, image, tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", ActionControlName, tabs, (DisableType == enum_DisableType.INVISIBLE) ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", ActionControlName, tabs);
                sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
		}

		/// <summary>
		/// Without row selection, the activity log is written once with an empty grid key. Single
		/// selection logs once, with a key built from the grid items. Multiple selection writes the
		/// default items before the checked-rows loop, declares per-row variables inside it, and
		/// adds the log entry after the loop closes.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			if (EffectiveRowSelection() == RowSelectionEnum.None)
			{
				ActivityLog.CreateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, new ActivityLog.GridKey(), sb);
			}
			else
			{
				// If no container grid is found, only the user sub call is emitted.
				BaseGridNode grid = GetContainerGrid(this);
				if (grid != null)
				{
					RowSelectionEnum rowSelection = EffectiveRowSelection();
					switch (rowSelection)
					{
						case RowSelectionEnum.Single:
							{
								grid.DoRowsCheckedBlockSubCall(sb);
								if (ActivityLogValue == ActivityLogValue.Verbose)
								{
									ActivityLog.GridKey checkedRowsKey = new ActivityLog.GridKey();
									foreach (IGridItem gridItem in grid.GridItems)
									{
										string key, expression;
										// Grid items that yield no key log data are left out of
										// the key.
										if (!GetGridKeyItemLogData(gridItem, out key, out expression))
											continue;

										checkedRowsKey.Add(key, expression, gridItem.Object);
									}
									ActivityLog.CreateActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, checkedRowsKey, sb);
								}
								grid.WriteActivityLogData(sb);
								break;
							}
						case RowSelectionEnum.Multiple:
							{
								if (ActivityLogValue == ActivityLogValue.Verbose)
								{
									WebActivityLog.CreateDefaultActivityLogItems(ActivityLogDefaultItems, InternalName, new ActivityLog.GridKey(), null, sb);
								}
								grid.DoCheckedRows(sb);
								if (ActivityLogValue == ActivityLogValue.Verbose)
								{
									foreach (IGridItem gridItem in grid.GridItems)
									{
										string key, expression;
										if (!GetGridKeyItemLogData(gridItem, out key, out expression))
											continue;

										(string, string) expressionToLog = default((string, string));
										// Items with no loggable expression get no variable
										// declaration.
										if (!ActivityLog.GetExpressionToLog((ITypedObject)gridItem.Object, key, expression, ref expressionToLog))
											continue;

										ActivityLog.CreateActivityLogVariableDeclaration(expressionToLog.Item1, expressionToLog.Item2, sb);
									}
									ActivityLog.CreateActivityLogItems(ActivityLogItems, sb);
								}
								grid.EndCheckedRows(sb);
								if (ActivityLogValue == ActivityLogValue.Verbose)
								{
									WebActivityLog.CreateActivityLogAdd(WebActivityLog.ActivityLogVariableName, ActivityLogClass, sb);
								}
								break;
							}
						default:
							{
								// Any selection mode other than Single or Multiple stops
								// generation and names the grid in the exception message.
								throw new Exception("Unhandled Row Selection mode in grid " + grid.Name + ".");
							}
					}
				}
			}
			// Every path that doesn't throw ends here, so the user sub runs after the logging and
			// row handling emitted above; UserSub is one of the method keys declared in the class
			// attributes.
			sb.AppendFormat("Do {0}", GetName("UserSub"));
		}
	}
}

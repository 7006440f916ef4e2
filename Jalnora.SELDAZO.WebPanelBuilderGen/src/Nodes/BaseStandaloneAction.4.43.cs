/*
 * Builds the script text for an action control that stands on its own. It produces the permission
 * check that hides the control, and the initialization code that sets caption, image, tooltip and
 * enabled or visible state according to the action type and an optional condition. It also
 * produces the show and hide statements and the user event body. That body logs activity around
 * the selected grid row or rows and then calls the user subroutine. Every method appends to or
 * returns plain strings; the `tabs` argument is the indentation prefix for each emitted line.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interface.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.PROP, ControlVisibilityType_Enum.PUBLIC, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.PRIVATE, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.PROP, MethodVisibilityType_Enum.PRIVATE, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.SUB, MethodVisibilityType_Enum.PUBLIC, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.PROP, MethodVisibilityType_Enum.PRIVATE, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Without security, the base result is used unchanged. Otherwise the permission check
		/// reads slot `beforeIndex` of the ActivityList variable and hides the control when that
		/// slot is not authorized. The method then reports the next free slot: for `beforeIndex` 3
		/// it checks `Item(3)` and sets `afterIndex` to 4.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (!HasSecurityEnabled)
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}

			StringBuilder loadSb = new StringBuilder();
			loadSb.Append(GenerateSecuritySDTLoadCode(tabs));
			loadSDT = loadSb.ToString();

			StringBuilder checkSb = new StringBuilder();
			checkSb.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex, tabs);
			checkSb.AppendFormat("\r\n{1}\t{0}.Visible = False", FullObjectName, tabs);
			checkSb.AppendFormat("\r\n{0}EndIf", tabs);
			checkPermission = checkSb.ToString();

			afterIndex = beforeIndex + 1;
			return true;
		}

		#region IInitialize

		/// <summary>
		/// Returns an empty string for most events and emits code for only one of them. With smooth
		/// UX the code goes into Refresh, not Start; without it, Start is used and Refresh is
		/// skipped. Combo actions and actions whose parent ActionsNode initializes its children get
		/// no code here. Load-initialized actions get code only on Load.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool generateRefreshEvent = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !generateRefreshEvent)
			{
				return string.Empty;
			}
			else if (event_type == Event_Type.Start && generateRefreshEvent)
			{
				return string.Empty;
			}
			else if (IsComboAction)
			{
				return string.Empty;
			}
			else if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return string.Empty;
			}

			// Checked after the event filters, so a parent that takes over initialization
			// suppresses this code for every event type.
			if (Parent is ActionsNode && (Parent as ActionsNode).HandlesActionInitialization)
			{
				return string.Empty;
			}

			GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}

		/// <summary>
		/// Dispatches on `Type`. A type other than Image, Text or Button appends nothing.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Type == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(tabs, sb);
			}
			else if (Type == ActionTypeEnum.Text)
			{
				GenerateTextActionInitializationCode(tabs, sb);
			}
			else if (Type == ActionTypeEnum.Button)
			{
				GenerateButtonActionInitializationCode(tabs, sb);
			}
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// Adds one extra tab, so the line sits inside an enclosing block opened by the caller.
			sb.Append(string.Format("\r\n\t{1}{0}.Visible = True", FullObjectName, tabs));
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo action has no control of its own. It is hidden by removing its item, keyed
			// by `InternalName`, from the parent combo's variable, and this line gets no newline
			// or indentation.
			if (IsComboAction)
			{
				ComboNode combo = Parent as ComboNode;
				sb.Append("&" + combo.GetVariableName("Combo") + ".RemoveItem(\"" + InternalName + "\")");
			}
			else
			{
				sb.Append(string.Format("\r\n{1}{0}.Visible = False", FullObjectName, tabs));
			}
		}

		/// <summary>
		/// With a non-empty condition, this emits If/Else/EndIf. The true branch turns the control
		/// on and sets the tooltip; the else branch turns it off and clears the tooltip.
		/// `DisableType` Visual toggles Visible, and any other value toggles Enabled. Without a
		/// condition, only the tooltip is set, if one exists.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !string.IsNullOrEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);

				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", FullObjectName, tabs, (DisableType == BaseTypeEnum.Visual) ? "Visible" : "Enabled");

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", FullObjectName, Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);

				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", FullObjectName, tabs, (DisableType == BaseTypeEnum.Visual) ? "Visible" : "Enabled");

				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", FullObjectName, tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (!string.IsNullOrEmpty(Tooltip))
			{
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", FullObjectName, Tooltip, tabs);
			}
		}
		/// <summary>
		/// A text action is driven through a variable whose name is the encoded `FullObjectName`,
		/// prefixed with `&amp;`. Its value is the caption. In the else branch, `!""` is assigned
		/// to the variable, and it is turned off like a button.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !string.IsNullOrEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);

				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", NameCoder.EncodeName(FullObjectName), Caption, tabs);

				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", NameCoder.EncodeName(FullObjectName), tabs, (DisableType == BaseTypeEnum.Visual) ? "Visible" : "Enabled");

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", NameCoder.EncodeName(FullObjectName), Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);

				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", NameCoder.EncodeName(FullObjectName), tabs);

				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", NameCoder.EncodeName(FullObjectName), tabs, (DisableType == BaseTypeEnum.Visual) ? "Visible" : "Enabled");

				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", NameCoder.EncodeName(FullObjectName), tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", NameCoder.EncodeName(FullObjectName), Caption, tabs);

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", NameCoder.EncodeName(FullObjectName), Tooltip, tabs);
				}
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Resolved once before branching because both branches load the same enabled image.
			string src = Image.GetImageSrc(KbModel);

			if (Condition != null && !string.IsNullOrEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);

				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", FullObjectName, src, tabs);

				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", FullObjectName, tabs, (DisableType == BaseTypeEnum.Visual) ? "Visible" : "Enabled");

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", FullObjectName, Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);

				// Without a disabled image, the else branch keeps whatever image the control
				// already shows and only changes its state and tooltip.
				if (DisableImage != null)
				{
					var disabled = DisableImage.GetImageSrc(KbModel);
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", FullObjectName, disabled, tabs);
				}

				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", FullObjectName, tabs, (DisableType == BaseTypeEnum.Visual) ? "Visible" : "Enabled");

				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", FullObjectName, tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", FullObjectName, src, tabs);

				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", FullObjectName, Tooltip, tabs);
				}
			}
		}

		#endregion

		#region IMethodsGenerator
		/// <summary>
		/// The log call wraps the grid row handling according to the effective row selection. With
		/// None, it logs once with an empty grid key. With Single, it opens the selected-row block,
		/// collects a key entry from each grid item that yields log data, and logs inside the
		/// block. With Multiple, LogStart comes before the rows loop, one expression per key item
		/// is added inside it, and LogEnd comes after the loop closes. If no container grid is
		/// found, nothing is logged.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode grid = null;
			RowSelectionEnum rowSelectionEffectiveValue;
			if (EffectiveRowSelection() == RowSelectionEnum.None)
			{
				ActivityLog.Log(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, ActivityLog.EmptyGridKey, sb);
			}
			else
			{
				grid = GetContainerGrid(this);
				if (grid != null)
				{
					rowSelectionEffectiveValue = EffectiveRowSelection();
					if (rowSelectionEffectiveValue == RowSelectionEnum.Single)
					{
						grid.OpenSelectedRowBlock(sb);
						// Logging only applies when `ActivityLogValue` is Yes; otherwise the
						// selected-row block is opened and closed empty.
						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
							foreach (IGridItem gwItem in grid.GridItems)
							{
								string value, item;
								if (GetGridKeyItemLogData(gwItem, out value, out item))
								{
									gridKey.Add(value, item, gwItem.KeyObject);
								}
							}

							ActivityLog.Log(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, gridKey, sb);
						}
						grid.CloseSelectedRowBlock(sb);
					}
					else if (rowSelectionEffectiveValue == RowSelectionEnum.Multiple)
					{
						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							ActivityLog.LogStart(ActivityLogDefaultItems, InternalName, ActivityLog.RowsVariable, null, sb);
						}
						grid.OpenSelectedRowsLoop(sb);
						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							(string, string) expression = default;
							foreach (IGridItem gwItem in grid.GridItems)
							{
								string value, item;
								// An item is added only when both the key data and the typed
								// expression can be built; other key items are skipped silently.
								if (GetGridKeyItemLogData(gwItem, out value, out item) && ActivityLog.GetExpressionToLog((ITypedObject)gwItem.KeyObject, value, item, ref expression))
								{
									ActivityLog.AddExpression(expression.Item1, expression.Item2, sb);
								}
							}
							ActivityLog.AddItems(ActivityLogItems, sb);
						}
						grid.CloseSelectedRowsLoop(sb);
						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							ActivityLog.LogEnd(ActivityLog.CurrentLogEntry, ActivityLogClass, sb);
						}
					}
					else
					{
						// Any other selection mode emits no grid code and only writes a debug
						// trace.
						System.Diagnostics.Debug.WriteLine("Unhandled Row Selection mode in grid " + grid.Name + ".");
					}
				}
			}

			// Appended on every path, including a missing grid or an unhandled mode, so the user
			// subroutine always runs.
			sb.Append("Do " + GetCallMethod(this, "UserSub"));
		}
		#endregion
	}
}

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using LanviRa.ResourceManager;
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using LanviRa.Utils;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.DynamicAttributes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Methods;
using Jalnora.Common.Framework.Languages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserExtension, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{

		/// <summary>
		/// Returns the Security code based on the activity of the action
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sbLoadSDT = new StringBuilder();
			StringBuilder sbCheckPermission = new StringBuilder();

			// When security is on, the generated code hides the action unless the ActivityList
			// item at beforeIndex is authorized; the list item this action consumes is counted by
			// returning afterIndex one past beforeIndex, e.g. 3 in gives 4 out.
			if (HasSecurityEnabled)
			{
				sbLoadSDT.Append(GenerateSecuritySDTLoadCode(tabs));
				loadSDT = sbLoadSDT.ToString();

				sbCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableName("ActivityList"), beforeIndex, tabs);
				sbCheckPermission.AppendFormat("\r\n{1}\t{0}.Visible = False", LinkableName, tabs);
				sbCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);
				checkPermission = sbCheckPermission.ToString();

				afterIndex = beforeIndex + 1;
				return true;
			}

			// Without security, the base class decides the out values and the return value.
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// Initialize the Action Node
		/// </summary>
		/// <param name="tabs">Indicates number of tabs to be used in code generation</param>
		/// <param name="event_type">Indicates what event is being Initialized</param>
		/// <param name="partId">idetifies the partition where the control belongs.</param>
		/// <param name="index">Indicates the index of the control in the tabs collection (optional)</param>
		/// <returns>Generated Code</returns>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// SmoothUX decides which event owns initialization: non-SmoothUX forms initialize in
			// Start and skip Refresh, SmoothUX forms skip Start and rely on the grid's Refresh.
			bool isSmoothUXApp = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();

			StringBuilder initializeCode = new StringBuilder();

			if (event_type == Event_Type.Refresh && !isSmoothUXApp)
				return string.Empty; //When in the initialize code for the form Parent is a grid, we need to avoid refreshing logic, because when we refresh, we regenerate all at once.

			if (event_type == Event_Type.Start && isSmoothUXApp)
				return string.Empty; //In case of SmoothUX apps and we are about to generate the Start event, we do nothing as the grid do the job during the Grid's Refresh event.

			// Case 134384 - Combo actions don't need to be initialized
			if (this.IsComboAction)
				return string.Empty;

			// [Case: 86067] In case of At Load Parts or Always Initializable grid clones, the actions were being initialized at load and refresh.
			// The at load parts are now initialized only at load event and the always initializable clones are only initialized during refresh.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			// Do not generate initialize code if the action is managed by its parent. Applies to Tabs Pages in the latest UX.
			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
				return string.Empty;

			// Only one of button, text or image code is emitted; any other action type produces no
			// initialization code.
			GenerateActionInitializationCode(tabs, initializeCode);

			return initializeCode.ToString();
		}

		/// <summary>
		/// Generate Set Action Initialization Code
		/// </summary>
		/// <param name="tabs">Indicates number of tabs</param>
		/// <param name="sb">String building to append the generated code</param>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (IsButtonType)
			{
				GenerateButtonActionInitializationCode(tabs, sb);
			}
			else if (IsTextType)
			{
				GenerateTextActionInitializationCode(tabs, sb);
			}
			else if (this.ActionType == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(tabs, sb);
			}

		}

		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The condition is converted twice, once to test for emptiness and once to emit; a
			// condition that converts to an empty string is treated as no condition.
			if (Condition != null && !string.IsNullOrEmpty(ExpressionHelper.ConvertAllParameterFromUserToProgramNaming(Condition)))
			{
				sb.AppendFormat("\r\n{1}If ({0})", ExpressionHelper.ConvertAllParameterFromUserToProgramNaming(Condition), tabs);

				// DisableType picks which property the condition toggles, so a false condition
				// either hides or disables the control rather than both.
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", LinkableName, tabs, this.DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled");

				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\""
						, LinkableName, Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);

				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", LinkableName, tabs, this.DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled");

				// The tooltip is cleared in the Else branch so a stale tooltip does not remain on
				// a hidden or disabled action.
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", LinkableName, tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n"
						, LinkableName, Tooltip, tabs);
			}
		}

		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !string.IsNullOrEmpty(ExpressionHelper.ConvertAllParameterFromUserToProgramNaming(Condition)))
			{
				sb.AppendFormat("\r\n{1}If ({0})", ExpressionHelper.ConvertAllParameterFromUserToProgramNaming(Condition), tabs);

				// Text actions are driven through the &InternalName variable, not LinkableName, so
				// the caption is assigned as the variable's value.
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", InternalName, Caption, tabs);

				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", InternalName, tabs, this.DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled");

				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", InternalName, Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);

				// In the Else branch the caption is replaced by the literal !"" rather than the
				// Caption text.
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", InternalName, tabs);

				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", InternalName, tabs, this.DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled");

				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", InternalName, tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", InternalName, Caption, tabs);

				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", InternalName, Tooltip, tabs);
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image reference is resolved before the condition check because both the
			// conditional and the unconditional paths use it.
			string image = Image.GenerateReference(FormDesignerPart.KBObject);

			if (Condition != null && !string.IsNullOrEmpty(ExpressionHelper.ConvertAllParameterFromUserToProgramNaming(Condition)))
			{
				sb.AppendFormat("\r\n{1}If ({0})", ExpressionHelper.ConvertAllParameterFromUserToProgramNaming(Condition), tabs);

				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", LinkableName, image, tabs);

				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", LinkableName, tabs, this.DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled");

				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", LinkableName, Tooltip, tabs);

				sb.AppendFormat("\r\n{0}Else", tabs);

				// Without a DisableImage, the control keeps the enabled image while disabled or
				// hidden.
				if (DisableImage != null)
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", LinkableName, DisableImage.GenerateReference(FormDesignerPart.KBObject), tabs);

				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", LinkableName, tabs, this.DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled");

				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", LinkableName, tabs);

				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", LinkableName, image, tabs);

				if (!string.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", LinkableName, Tooltip, tabs);
			}
		}


		/// <summary>
		/// Show Action code method.
		/// </summary>
		/// <param name="tabs">Number of tabs to be used in code generation.</param>
		/// <param name="sb">String builder to hold the Event code.</param>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.Append(String.Format("\r\n\t{1}{0}.Visible = True", LinkableName, tabs));
		}

		/// <summary>
		/// Hide Action code method.
		/// </summary>
		/// <param name="tabs">Number of tabs to be used in code generation.</param>
		/// <param name="sb">String builder to hold the Event code.</param>
		public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo action is an item of its parent combo, so hiding it removes the item by
			// InternalName instead of setting Visible; this assumes ActionParent is a ComboNode,
			// otherwise the cast yields null and the call throws.
			if (this.IsComboAction)
			{
				ComboNode comboNode = ActionParent as ComboNode;
				sb.Append("\r\n" + tabs + "&" + comboNode.GetVariableName("Combo") + ".RemoveItem(\"" + InternalName + "\")");
			}
			else
				sb.Append(String.Format("\r\n{1}{0}.Visible = False", LinkableName, tabs));
		}

		#region User Event handling

		public void DoUserEvent(StringBuilder sb)
		{
			// Without row selection the audit is logged once with the action's own key; with
			// selection the grid rows supply the key values.
			if (EffectiveRowSelection() == RowSelectionEnum.None)
			{
				// Append the activity audit call to the code
				ActivityLog.AppendActivityLogAudit(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetInternalName(this), GetKey(), sb);
			}
			else
			{
				BaseGridNode grid = GetContainerGrid(this);

				// If no container grid is found, no row handling or audit code is emitted, but the
				// user sub is still called.
				if (grid != null)
				{
					RowSelectionEnum rowSelection = EffectiveRowSelection();

					if (rowSelection == RowSelectionEnum.Single)
					{
						// Row variables are loaded before the key items are read, so the audit
						// logs the selected row's values.
						GenerateGridVariablesCodeForSingleRowSelection(grid, sb);

						if (ActivityLogValue == ActivityLogValue.Custom)
						{
							ActivityLog.GridKey gridKey = new ActivityLog.GridKey();

							// Get GridKey items from Key Attr
							foreach (IGridItem gridItem in grid.GridItems)
							{
								string itemName;
								string itemValue;

								if (GetGridKeyItemLogData(gridItem, out itemName, out itemValue))
								{
									gridKey.Add(itemName, itemValue, gridItem.GridItemObject);
								}
							}

							// Append the activity audit call to the code
							ActivityLog.AppendActivityLogAudit(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetInternalName(this), gridKey, sb);
						}

						GenerateSingleRowSelectionEndCode(grid, sb);
					}
					else if (rowSelection == RowSelectionEnum.Multiple)
					{
						// For multiple selection the log is opened before the row loop, one term
						// per key item is added inside it, and it is closed after the loop; this
						// order must stay matched with the Start/End row code.
						if (ActivityLogValue == ActivityLogValue.Custom)
						{
							AppendActivityLogStart(ActivityLogDefaultItems, GetInternalName(this), GetActivityLogKey(), null, sb);
						}

						GenerateMultipleRowSelectionStartCode(grid, sb);

						if (ActivityLogValue == ActivityLogValue.Custom)
						{
							foreach (IGridItem gridItem in grid.GridItems)
							{
								string itemName;
								string itemValue;
								(string, string) term = default((string, string));

								// Append Expression as name and value
								if (GetGridKeyItemLogData(gridItem, out itemName, out itemValue)
									&& ActivityLog.GetExpressionToLog((ITypedObject)gridItem.GridItemObject, itemName, itemValue, ref term))
								{
									// Only items that are key items and yield a loggable
									// expression are added as terms; others are skipped silently.
									EventAppendVar(term.Item1, term.Item2, sb);
								}
							}

							AppendActivityLogItems(ActivityLogItems, sb);
						}

						GenerateMultipleRowSelectionEndCode(grid, sb);

						if (ActivityLogValue == ActivityLogValue.Custom)
						{
							AppendActivityLogEnd(GetActivityLogVariable(), ActivityLogClass, sb);
						}
					}
					else
					{
						// Any row selection mode other than None, Single or Multiple stops
						// generation.
						throw new Exception("Unhandled Row Selection mode in grid " + grid.ToString() + ".");
					}
				}
			}

			// The user sub is always called last, after any audit and row-selection code.
			sb.Append("Do " + base.GetPropertyValue("UserSub"));
		}

		#endregion
	}
}

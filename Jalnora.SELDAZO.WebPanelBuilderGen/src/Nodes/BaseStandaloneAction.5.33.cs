/*
 * Builds generated source text for a standalone action in a web panel and appends it to a
 * caller-supplied StringBuilder. Initialize first decides, from the event type, the form's smooth
 * UX setting, combo membership, the action's location and its parent, whether this action writes
 * its own setup code. If it does, the code is chosen by action type. Each type writes an
 * If/Else/EndIf block when the condition converts to a non-empty expression, turning the action on
 * in one branch and off in the other. DoUserEvent writes activity-log code shaped by the
 * containing grid's row selection, then a Do call to the user subroutine.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Core.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using ActivityLog = LanviRa.Utils.ActivityLog;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event	, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private,"{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[VariableDef("Activity")]	
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region IInitialize Members
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Smooth UX decides which event carries the setup code: Start without it, Refresh with
			// it.
			bool isSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			// For example, Refresh on a form without smooth UX returns empty, and so does Start
			// with smooth UX. Load and other events pass this check.
			if ((event_type == Event_Type.Refresh) && (!isSmoothUX))
				return string.Empty;
			else if ((event_type == Event_Type.Start) && (isSmoothUX))
				return string.Empty;
			if (this.IsComboAction)
				return string.Empty;
			// Actions inside grid columns or free-style sections are set up only in the Load
			// event.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;
			// A parent ActionsNode that handles initialization writes this code itself, so writing
			// it here as well would duplicate it.
			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
				return string.Empty;

			GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}

		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// A Type other than Image, Text or Button writes nothing.
			if (this.Type == ActionTypeEnum.Image)
				GenerateImageActionInitializationCode(tabs, sb);
			else if (this.Type == ActionTypeEnum.Text)
				GenerateTextActionInitializationCode(tabs, sb);
			else if (this.Type == ActionTypeEnum.Button)
				GenerateButtonActionInitializationCode(tabs, sb);
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// One tab is written ahead of the caller's tabs.
			WriteSourceCode(sb, "\r\n\t{1}{0}.Visible = True", CodeVariableName, tabs);
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// An action that handles its own visibility is hidden by removing its item from the
			// parent combo, so Parent is expected to be a ComboNode here. This branch ignores
			// tabs.
			if (this.HandlesOwnVisibility)
			{
				ComboNode comboNode = this.Parent as ComboNode;
				WriteSourceCode(sb, "&" + comboNode.GetInternalVariableName("Combo") + ".RemoveItem(\"" + this.InternalName + "\")");
				return;
			}
			WriteSourceCode(sb, "\r\n{1}{0}.Visible = False", this.CodeVariableName, tabs);
		}

		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// A null condition, or one that converts to an empty string, counts as unconditional,
			// so only the tooltip is written.
			if (this.Condition == null || string.IsNullOrEmpty(ConvertExpressionToDotNET(this.Condition)))
			{
				if (!string.IsNullOrEmpty(this.Tooltip))
					WriteSourceCode(sb, "\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.CodeVariableName, this.Tooltip, tabs);
			}
			else
			{
				WriteSourceCode(sb, "\r\n{1}If ({0})", ConvertExpressionToDotNET(this.Condition), tabs);
				// DisableType Hide toggles Visible and any other value toggles Enabled. For
				// example, with Hide this writes "X.Visible = True" and the Else branch writes
				// "X.Visible = False".
				WriteSourceCode(sb, "\r\n\t{1}{0}.{2} = True", this.CodeVariableName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
					WriteSourceCode(sb, "\r\n\t{2}{0}.TooltipText = \"{1}\"", this.CodeVariableName, this.Tooltip, tabs);
				WriteSourceCode(sb, "\r\n{0}Else", tabs);
				WriteSourceCode(sb, "\r\n\t{1}{0}.{2} = False", this.CodeVariableName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				// The tooltip is cleared in the Else branch so a switched-off action shows no
				// hint.
				WriteSourceCode(sb, "\r\n\t{1}{0}.TooltipText = \"\"", this.CodeVariableName, tabs);
				WriteSourceCode(sb, "\r\n{0}EndIf", tabs);
			}
		}

		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition == null || string.IsNullOrEmpty(ConvertExpressionToDotNET(this.Condition)))
			{
				// Text actions assign the caption to an ampersand-prefixed internal variable,
				// while button and image actions use CodeVariableName.
				WriteSourceCode(sb, "\r\n{2}&{0} = \"{1}\"", this.GetInternalVariableName(this.InternalName), this.Caption, tabs);
				if (!string.IsNullOrEmpty(this.Tooltip))
					WriteSourceCode(sb, "\r\n{2}&{0}.Tooltiptext = \"{1}\"", this.GetInternalVariableName(this.InternalName), this.Tooltip, tabs);
			}
			else
			{
				WriteSourceCode(sb, "\r\n{1}If ({0})", ConvertExpressionToDotNET(this.Condition), tabs);
				WriteSourceCode(sb, "\r\n{2}\t&{0} = \"{1}\"", this.GetInternalVariableName(this.InternalName), this.Caption, tabs);
				WriteSourceCode(sb, "\r\n{1}\t&{0}.{2} = True", this.GetInternalVariableName(this.InternalName), tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
					WriteSourceCode(sb, "\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", this.GetInternalVariableName(this.InternalName), this.Tooltip, tabs);
				WriteSourceCode(sb, "\r\n{0}Else", tabs);
				// In the Else branch the variable gets !"" in place of the caption.
				WriteSourceCode(sb, "\r\n{1}\t&{0} = !\"\"", this.GetInternalVariableName(this.InternalName), tabs);
				WriteSourceCode(sb, "\r\n{1}\t&{0}.{2} = False", this.GetInternalVariableName(this.InternalName), tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				WriteSourceCode(sb, "\r\n{1}\t&{0}.Tooltiptext = \"\"", this.GetInternalVariableName(this.InternalName), tabs);
				WriteSourceCode(sb, "\r\n{0}EndIf", tabs);
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image attribute name is built from Image and the node's content type. The result
			// is cast to string so it can be passed as a format argument.
			string image = (string)NameUtility.MakeObjectImageAttName(this.Image, ((IKBObject)Node).ContentType);
			if (this.Condition == null || string.IsNullOrEmpty(ConvertExpressionToDotNET(this.Condition)))
			{
				WriteSourceCode(sb, "\r\n{2}{0}.FromImage({1})", CodeVariableName, image, tabs);
				if (!string.IsNullOrEmpty(this.Tooltip))
					WriteSourceCode(sb, "\r\n{2}{0}.TooltipText = \"{1}\"\r\n", CodeVariableName, this.Tooltip, tabs);
			}
			else
			{
				WriteSourceCode(sb, "\r\n{1}If ({0})", ConvertExpressionToDotNET(this.Condition), tabs);
				WriteSourceCode(sb, "\r\n\t{2}{0}.FromImage({1})", CodeVariableName, image, tabs);
				WriteSourceCode(sb, "\r\n\t{1}{0}.{2} = True", CodeVariableName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
					WriteSourceCode(sb, "\r\n\t{2}{0}.TooltipText = \"{1}\"", CodeVariableName, this.Tooltip, tabs);
				WriteSourceCode(sb, "\r\n{0}Else", tabs);
				// The disabled image is swapped in only when DisableImage is set; otherwise the
				// enabled image stays while the action is disabled.
				if (this.DisableImage != null)
					WriteSourceCode(sb, "\r\n\t{2}{0}.FromImage({1})", CodeVariableName, NameUtility.MakeObjectImageAttName(this.DisableImage, ((IKBObject)Node).ContentType), tabs);
				WriteSourceCode(sb, "\r\n\t{1}{0}.{2} = False", CodeVariableName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				WriteSourceCode(sb, "\r\n\t{1}{0}.TooltipText = \"\"", CodeVariableName, tabs);
				WriteSourceCode(sb, "\r\n{0}EndIf", tabs);
			}
		}


		#endregion

		#region IMethodsGenerator Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{
			// Without row selection the log code has an empty grid key, because no row is
			// involved.
			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				ActivityLog.GenerateActivityLogCode(ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.InternalName, ActivityLog.GridKey.Empty, sb);
			}
			else
			{
				// If no containing grid is found, no log code is written, but the Do call below
				// still is.
				BaseGridNode grid = this.GetContainerGrid(this);
				if (grid != null)
				{
					RowSelectionEnum selection = this.EffectiveRowSelection();
					if (selection == RowSelectionEnum.Single)
					{
						// Single selection wraps the logging in the grid's start and end code. Key
						// items are gathered into a GridKey only when the log value is
						// DefaultItems.
						grid.GenerateSingleSelectionActivityLogStart(sb);
						if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.DefaultItems)
						{
							ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
							foreach (IGridItem item in grid.GridItems)
							{
								string name;
								string value;
								if (GetGridKeyItemLogData(item, out name, out value))
									gridKey.AddItem(name, value, item.TypedObject);
							}
							ActivityLog.GenerateActivityLogCode(ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.InternalName, gridKey, sb);
						}
						grid.GenerateSingleSelectionActivityLogEnd(sb);
					}
					else if (selection == RowSelectionEnum.Multiple)
					{
						// Multiple selection writes the default-items code before the grid's start
						// code. It writes one expression log per key item inside the loop, and the
						// rows log after the end code.
						if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.DefaultItems)
							ActivityLog.GenerateMultipleRowsDefaultItemsCode(this.ActivityLogDefaultItems, this.InternalName, ActivityLog.SelectedRowsKey, null, sb);
						grid.GenerateMultiSelectionActivityLogStart(sb);
						if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.DefaultItems)
						{
							foreach (IGridItem item in grid.GridItems)
							{
								string name;
								string value;
								if (GetGridKeyItemLogData(item, out name, out value))
								{
									(string, string) toLog;
									if (ActivityLog.GetExpressionToLog(item.TypedObject, name, value, out toLog))
										ActivityLog.GenerateExpressionLogCode(toLog.Item1, toLog.Item2, sb);
								}
							}
							ActivityLog.GenerateItemsLogCode(this.ActivityLogItems, sb);
						}
						grid.GenerateMultiSelectionActivityLogEnd(sb);
						if (this.ActivityLogValue == LanviRa.Utils.ActivityLogValue.DefaultItems)
							ActivityLog.GenerateMultipleRowsLogCode(ActivityLog.SelectedRowsVariable, ActivityLogClass, sb);
					}
					else
						new Exception("Unhandled Row Selection mode in grid " + grid.Name + ".");
				}
			}
			// This Do call is written after any logging code on every path through the method.
			WriteSourceCode(sb, string.Format("Do {0}", this.GetInternalName("UserSub")));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			// The out values are set to null first, so every false return leaves both of them
			// null.
			name = null;
			value = null;
			if (!item.IsKey)
				return false;
			// An attribute logs its bare name as the value, and a variable is prefixed with an
			// ampersand. For example, a variable named CustomerId gives name CustomerId and value
			// &CustomerId.
			if (item is AttributeNode)
			{
				name = item.Name;
				value = item.Name;
			}
			else if (item is VariableNode)
			{
				name = item.Name;
				value = "&" + item.Name;
			}
			else if (item is SDTVariableNode)
			{
				SDTVariableNode sdtItem = (SDTVariableNode)item;
				name = sdtItem.SDTItem.Name;
				// This uses RowSelection rather than EffectiveRowSelection. Single uses the item's
				// full expression, Multiple uses the ampersand-prefixed variable name, and any
				// other value skips the item.
				if (this.RowSelection == RowSelectionEnum.Single)
					value = sdtItem.FullExpression;
				else if (this.RowSelection == RowSelectionEnum.Multiple)
					value = "&" + sdtItem.VariableName;
				else
					return false;
			}
			else
				return false;
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			// The search starts at the node's parent and climbs until it finds a BaseGridNode. It
			// returns null once a parent is missing or is not a BaseDesignerNode.
			BaseDesignerNode parent = node.Parent as BaseDesignerNode;
			while (parent != null)
			{
				if (parent is BaseGridNode)
					break;
				parent = parent.Parent as BaseDesignerNode;
			}
			return parent as BaseGridNode;
		}

		#endregion
		#region Private Methods
		private bool IsInitializedInLoadEvent()
		{
			// This is true when any ancestor is a GridColumnsNode or a FreeStyleSectionNode.
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}
		#endregion
	}
}

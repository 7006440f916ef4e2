/*
 * Generates the web panel source text that initializes, shows, hides and runs a standalone action,
 * appending it to a StringBuilder supplied by the caller. Initialize first decides, from the event
 * type and where the node sits, whether this node emits its initialization at all. If it does,
 * GenerateActionInitializationCode picks the text, image or button variant from Type. DoUserEvent
 * writes the call to the user subroutine, first adding row-selection blocks and activity-log code
 * for the enclosing grid, which GetContainerGrid finds by walking up the parent nodes.
 */
using Jalnora.SELDAZO.Common.BaseRules;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ObjectCategory_Attributes;
using Jalnora.SELDAZO.Common.ObjectCategory_Attributes.Databases;
using Jalnora.SELDAZO.Common.ObjectCategory_Attributes.DependencyChecker;
using Jalnora.SELDAZO.ObjectDesigner.CodeModel.Databases;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Rules;
using Literals = Jalnora.SELDAZO.WebPanelBuilderGen.Literals;
using LanguageHelper = Jalnora.SELDAZO.ObjectDesigner.CodeModel.Languages.LanguageHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Dependencies;
using System.Linq;
using Helpers = Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Text;
using System.Windows.Forms;
using UIUtils = Jalnora.SELDAZO.WebPanelBuilderGen.UIUtils;
using Jalnora.SELDAZO.Common.BaseDesigner;
using Jalnora.Udm.Framework.Structure;
using System;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.CodeModel.UIGenerator;
using Jalnora.SELDAZO.Common.BaseDesigner.UIGenerator;
using Jalnora.SELDAZO.Common.Tracer;
using LanviRa.Utils;
using ExpressionActivityLog = Jalnora.SELDAZO.Common.ActivityLog.ExpressionActivityLog;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare the methods, control and variables this node provides, each with a
	/// name template built from InternalName.
	/// </summary>
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.PublicMethod, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateEvent, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateEvent, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.PrivateEvent, "'E_SetRowPosition({InternalName})'", true)]

	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.PrivateControl, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.PrivateVariable, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns an empty string whenever this node's initialization belongs to another event or
		/// another node. Example: without smooth UX, a Refresh call yields nothing and a Start call
		/// generates code. With smooth UX it is the other way round.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Requires the root element to be a WebFormNode, because the result of the cast is
			// used without a null check.
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			if (event_type == Event_Type.Refresh && !hasSmoothUX)
				return string.Empty;
			if (event_type == Event_Type.Start && hasSmoothUX)
				return string.Empty;
			if (IsComboAction)
				return string.Empty;
			// Nodes inside grid columns or free-style sections are initialized only in the Load
			// event. A Load call passes the two smooth-UX checks above, so it reaches this test.
			if ((IsInitializedInLoadEvent()) && event_type != Event_Type.Load)
				return string.Empty;
			if (Parent is ActionsNode && (Parent as ActionsNode).HandlesActionInitialization)
				return string.Empty;

			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// A Type other than Text, Image or Button appends nothing.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Type == ActionTypeEnum.Text)
				GenerateTextActionInitializationCode(tabs, sb);
			else if (Type == ActionTypeEnum.Image)
				GenerateImageActionInitializationCode(tabs, sb);
			else if (Type == ActionTypeEnum.Button)
				GenerateButtonActionInitializationCode(tabs, sb);
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The line gets one tab beyond tabs, while HideAction's line does not.
			sb.Append(string.Format("\r\n\t{1}{0}.Visible = True", ControlName, tabs));
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// A combo action is an item of the parent combo, so it is removed by InternalName
			// instead of being hidden. Parent must be a ComboNode here.
			if (IsComboAction)
			{
				ComboNode comboNode = Parent as ComboNode;
				sb.Append(string.Concat(new string[]{"&", comboNode.GetVariableName("Combo"), ".RemoveItem(\"", InternalName, "\")"}));
				return;
			}

			sb.Append(string.Format("\r\n{1}{0}.Visible = False", ControlName, tabs));
		}
	
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// With a non-empty Condition, the generated If/Else switches Visible when DisableType
			// is Hide and Enabled otherwise, and the Else branch clears the tooltip. Without a
			// Condition, only the tooltip is set.
			if (Condition != null && !String.IsNullOrEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", ControlName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!String.IsNullOrEmpty(Tooltip))
				{
					// Tooltip and Caption are inserted between quotes exactly as given, with no
					// escaping.
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", ControlName, Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", ControlName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", ControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", ControlName, Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// A text action is driven through its variable, named by ActionVariableKey, not through
		/// the control. The variable holds the Caption as its value.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (Condition != null && !String.IsNullOrEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", GetVariableName(ActionVariableKey), Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", GetVariableName(ActionVariableKey), tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", GetVariableName(ActionVariableKey), Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);

				// In the disabled branch the variable's text is set to an empty literal.
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", GetVariableName(ActionVariableKey), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", GetVariableName(ActionVariableKey), tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", GetVariableName(ActionVariableKey), tabs);
				
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", GetVariableName(ActionVariableKey), Caption, tabs);

				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", GetVariableName(ActionVariableKey), Tooltip, tabs);
				}
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The reference to the enabled image is resolved once and used in both the conditional
			// and the unconditional paths.
			string n = GetImageReference(Image, KBObject.Model);
			if (Condition != null && !String.IsNullOrEmpty(Condition.ToString()))
			{
				sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", ControlName, n, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", ControlName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", ControlName, Tooltip, tabs);
				}
				
				sb.AppendFormat("\r\n{0}Else", tabs);

				// The disabled image is loaded only when DisableImage is set.
				if (DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", ControlName, GetImageReference(DisableImage, KBObject.Model), tabs);
				}

				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", ControlName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", ControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", ControlName, n, tabs);
				if (!String.IsNullOrEmpty(Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", ControlName, Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// With no row selection, activity logging uses an empty grid key and the subroutine call
		/// is written with no grid blocks around it.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			if (EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.None)
			{
				LogItemCommon(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, GetEmptyGridKey(), sb);
			}
			else
			{
				BaseGridNode GridNode = GetContainerGrid(this);

				// When no enclosing grid is found, no selection blocks or logging are written and
				// only the Do line follows.
				if (GridNode != null)
				{
					BaseStandaloneAction.RowSelectionEnum GridNode_RowSelection_Effective = EffectiveRowSelection();

					if (GridNode_RowSelection_Effective == BaseStandaloneAction.RowSelectionEnum.Single)
					{
						// Logging goes between the begin and end blocks so the key expressions
						// refer to the row that is currently selected.
						BeginSingleRowSelection(GridNode, sb);

						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							// The grid key gathers a name and an expression from each key item
							// that GetGridKeyItemLogData accepts.
							ActivityLog.GridKey key = new ActivityLog.GridKey();
							foreach (IGridItem item in GridNode.GridItems)
							{
								if (!GetGridKeyItemLogData(item, out string name, out string value))
									continue;

								key.AddProperty(name, value, item.TypedObject);
							}

							LogItemCommon(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, key, sb);
						}

						EndSingleRowSelection(GridNode, sb);
					}
					else if (GridNode_RowSelection_Effective == BaseStandaloneAction.RowSelectionEnum.Multiple)
					{
						// In multiple selection, default log items are written once, before the
						// loop, with the selected-rows key. The per-row key expressions and log
						// items are written inside the loop, and the log is saved after it ends.
						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							LogDefaultItems(ActivityLogDefaultItems, InternalName, GetSelectedRowsGridKey(), null, sb);
						}

						BeginMultipleRowSelection(GridNode, sb);

						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							(string, string) log = default;
							foreach (IGridItem item in GridNode.GridItems)
							{
								if (!GetGridKeyItemLogData(item, out string valueName, out string valueExpr))
									continue;

								if (!ActivityLog.GetExpressionToLog(item.TypedObject, valueName, valueExpr, ref log))
									continue;

								WriteLogItemExpressions(log.Item1, log.Item2, sb);
							}

							LogItemExpressions(ActivityLogItems, sb);
						}

						EndMultipleRowSelection(GridNode, sb);

						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							SaveActivityLog(GetActivityLogVariable(), ActivityLogClass, sb);
						}
					}
					else
					{
						// After the error is reported, generation continues and the Do line is
						// still written.
						ReportError("Unhandled Row Selection mode in grid " + GridNode.Name + ".");
					}
				}
			}

			// Every path ends with the call to the UserSub method, named by its template
			// 'U_{InternalName}'.
			sb.Append("Do " + GetMethodName("UserSub"));
		}

		/// <summary>
		/// Turns a key grid item into a log name and a source expression, and returns false for
		/// items the caller skips. For example, an attribute Id gives ("Id", "Id") and a variable
		/// Id gives ("Id", "&amp;Id"). An SDT item depends on RowSelection: in single mode it uses
		/// the unqualified id, in multiple mode the &amp;-prefixed variable, and in any other mode
		/// it is rejected.
		/// </summary>
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;

			if (!item.IsKey)
				return false;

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
			else if (item is SDTVariableNode SDTVar)
			{
				name = SDTVar.SdtItem.Name;

				if (RowSelection == RowSelectionEnum.Single)
				{
					value = SDTVar.UnqualifiedId;
				}
				else if (RowSelection == RowSelectionEnum.Multiple)
				{
					value = "&" + SDTVar.Variable;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The search starts at the node's parent, so the node itself is never returned. The result
		/// is null when no ancestor is a BaseGridNode.
		/// </summary>
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			BaseDesignerNode parent = (BaseDesignerNode) GXTypeNode.GetParentNode(node);
			while (parent != null && !(parent is BaseGridNode))
				parent = (BaseDesignerNode) GXTypeNode.GetParentNode(parent);
			return parent as BaseGridNode;
		}

		/// <summary>
		/// Matches the Load-only rule applied in Initialize.
		/// </summary>
		private bool IsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}
	}
}

/*
 * Generates code for a standalone action node in a web panel designer: the call to its user sub,
 * with activity-log output and a click guard, and the code that loads the security activity list.
 * DoUserEvent picks its path from the effective row selection and finds the enclosing grid by
 * walking up the parents. Grid keys come from attribute, variable and SDT variable columns,
 * gathered either inside DoUserEvent (single row with DefaultAndKeys) or inside LogActionAccess
 * (Enabled). Several private properties check where the node sits in the tree to decide whether a
 * SetRowPosition sub is needed. Security code is produced only when an activity, transaction or
 * entity name is set.
 */
using System;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.Palette;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UDM.DP;
using Jalnora.SELDAZO.Common.UDM.DP.Events;
using Jalnora.SELDAZO.Common.UDM.DP.Expressions;
using Jalnora.SELDAZO.Common.RulesEngine;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UtilityNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tools;
using Artech.Genexus.Common.Expressions.Nodes;
using System.Linq;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Artech.Core.UI.Controls.WPF.ControlDesigner.Utils;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlDP;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SmoothUX;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Constants

	#region ActionControl
	// These attributes declare the control, subs, variable and events the node provides, each with
	// a name pattern built from {InternalName}, such as "{InternalName}_Action" for the action
	// variable.
	[ControlDef("ActionControl", ControlType_Enum.Secondary, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	#endregion

	#region Subs
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'")]
	#endregion

	#region Variables
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	#endregion

	#region Events
	#region UserEvent
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
	#endregion

	#region NonConfirmEvent
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	#endregion

	#region ActionEvents
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	#endregion
	#endregion
	#endregion
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Methods
		#region Others
		public void DoUserEvent(StringBuilder sb)
		{
			// The begin-event marker is written only when logging is not Disabled, and uses the
			// same "Do <UserSub>" text that is later passed to the click guard.
			if (ActivityLogValue != ActivityLogValue.Disabled)
			{
				WriteBeginEvent("Do " + GetTempMethodName("UserSub"));
			}
			// Null when no ancestor is a BaseGridNode. gridKey starts empty and is filled either
			// in the Single branch below or in LogActionAccess.
			BaseGridNode containerGrid = GetContainerGrid(this);
			ActivityLog.GridKey gridKey = new ActivityLog.GridKey();

			RowSelectionEnum rowSelection = EffectiveRowSelection();
			switch (rowSelection)
			{
				// With no row selection the log is written first and the click guard always
				// follows, whatever the logging mode.
				case RowSelectionEnum.None:
					LogActionAccess(sb, containerGrid, gridKey);
					ClickEvents.Do_ButtonClickGuard(sb, "Do " + GetTempMethodName("UserSub"));
					break;
				case RowSelectionEnum.Single:
					{
						// Only items for which both GetGridKeyItemLogData and GetExpressionToLog
						// succeed are added. The first out value is used as the expression and the
						// second as the log name.
						if (ActivityLogValue == ActivityLogValue.DefaultAndKeys)
						{
							foreach (IGridItem gridItem in containerGrid.GridItems)
							{
								(string name, string value) exprForLog;
								if (GetGridKeyItemLogData(gridItem, out string expr, out string logName))
								{
									if (ActivityLog.GetExpressionToLog(gridItem as ITypedObject, expr, logName, out exprForLog))
										gridKey.AddSimple(exprForLog.name, exprForLog.value);
								}
							}
						}
					}
					break;
				// Nothing is written here; Multiple is logged and guarded after the switch.
				case RowSelectionEnum.Multiple:
					break;
				default:
					WarningEventBlock(sb,
						"Unhandled Row Selection mode in grid " + containerGrid.Name + ".");
					break;
			}

			// Single and Multiple log after the switch, so keys gathered in the Single branch are
			// included. Their click guard is written only when logging is Disabled. Modes that
			// reach the default branch get the warning and then a log write. None is excluded here
			// because it already logged inside the switch.
			if ((rowSelection == RowSelectionEnum.Single) || (rowSelection == RowSelectionEnum.Multiple))
			{
				LogActionAccess(sb, containerGrid, gridKey);
				if (ActivityLogValue == ActivityLogValue.Disabled)
					ClickEvents.Do_ButtonClickGuard(sb, "Do " + GetTempMethodName("UserSub"));
			}
			else if (rowSelection != RowSelectionEnum.None)
				LogActionAccess(sb, containerGrid, gridKey);
		}

		/// <summary>
		/// Writes log entries unless logging is Disabled. Grid keys are gathered here only when
		/// logging is Enabled. A null grid still writes the default items with whatever keys gridKey already
		/// holds.
		/// </summary>
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			if (ActivityLogValue != ActivityLogValue.Disabled)
			{
				if (ActivityLogValue == ActivityLogValue.Enabled && containerGrid != null)
				{
					foreach (IGridItem gridItem in containerGrid.GridItems)
					{
						if (GetGridKeyItemLogData(gridItem, out string expr, out string logName))
							gridKey.Add(expr, logName, gridItem as ITypedObject);
					}
				}

				ActivityLog.WriteActivityLogDefaultItems(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityIdentifier, gridKey, sb);
			}
		}

		/// <summary>
		/// Example: an AttributeNode named CustomerId gives ("CustomerId", "CustomerId") and a
		/// VariableNode named CustomerId gives ("CustomerId", "&amp;CustomerId"). SDT variables
		/// read RowSelection, not EffectiveRowSelection: Single uses the instance name from
		/// AuxVariablePart, Multiple uses the item's own name, and any other mode returns false.
		/// Any other item type returns false with both outputs left null.
		/// </summary>
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;
			if (item is AttributeNode)
			{
				name = item.Name;
				value = name;
			}
			else if (item is VariableNode)
			{
				name = (item as VariableNode).Name;
				value = "&" + item.Name;
			}
			else if (item is SDTVariableNode)
			{
				name = (item as SDTVariableNode).Name;

				if (RowSelection == RowSelectionEnum.Single)
				{
					value = "&" + AuxVariablePart.GetInstanceName(item as SDTVariableNode);
				}
				else if (RowSelection == RowSelectionEnum.Multiple)
				{
					value = "&" + item.Name;
				}
				else
					return false;
			}
			else
				return false;

			return true;
		}


		/// <summary>
		/// The search starts at node.Parent, so node itself is never returned even if it is a grid.
		/// Null comes back when the root is passed without finding a grid.
		/// </summary>
		public BaseGridNode GetContainerGrid(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode containerNode = node.Parent;
			while (containerNode != null && !(containerNode is BaseGridNode))
			{
				containerNode = containerNode.Parent;
			}
			return containerNode as BaseGridNode;
		}
		#endregion
		#endregion

		#region Properties
		/// <summary>
		/// True when IsInsideParentType reports a GridColumnsNode or a FreeStyleSectionNode.
		/// </summary>
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Looks through one ActionGroupNode level. The result is true only when the parent, or the
		/// group's parent, is an ActionsNode whose own parent is a BaseGridNode.
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				var parent = Parent;
				if (Parent is ActionGroupNode)
					parent = Parent.Parent;
				if (parent is ActionsNode)
				{
					var grandparent = parent.Parent;
					if (grandparent is BaseGridNode)
					{
						return true;
					}
				}
				return false;
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			// Because && short-circuits, GetParent<BaseGridNode>() runs only after the confirm and
			// location checks pass.
			get { return (Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !GetParent<BaseGridNode>().ShowPagingBetweenPages); }
		}

		private bool InsideActionsNode
		{
			// Only the parent and the grandparent are checked, so an ActionsNode further up is not
			// matched.
			get { return (Parent is ActionsNode || Parent.Parent is ActionsNode); }
		}

		private bool InsideGridColumnsNode
		{
			get { return (Parent is GridColumnsNode || Parent.Parent is GridColumnsNode); }
		}

		protected bool HasSecurityEnabled
		{
			// Any one of the three names being non-empty is enough.
			get { return (!String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName));  }
		}
		#endregion

		internal string GenerateSecuritySDTLoadCode()
		{
			StringBuilder securitySDTLoadCode;
			string securityListItem;
			// Returns null rather than an empty string when no security name is set. Example: with
			// RootElement "WP" the first line is "&WPActivityListItem = new()" and the last is
			// "&WPActivityList.Add(&WPActivityListItem)". The names are inserted unchanged inside
			// quoted literals prefixed with "!".
			if (HasSecurityEnabled)
			{
				securitySDTLoadCode = new StringBuilder();
				securityListItem = ("&" + FormDesignerPart.RootElement + "ActivityListItem");

				securitySDTLoadCode.AppendLine(securityListItem + " = new()");
				securitySDTLoadCode.AppendLine(securityListItem + ".Activity.EntityName = !\"" + EntityName + "\"");
				securitySDTLoadCode.AppendLine(securityListItem + ".Activity.TransactionName = !\"" + TransactionName + "\"");
				securitySDTLoadCode.AppendLine(securityListItem + ".Activity.UserActivityType = !\"" + ActivityName + "\"");
				securitySDTLoadCode.AppendLine(securityListItem + ".Activity.PgmName = &Pgmname");
				securitySDTLoadCode.AppendLine(securityListItem + ".Activity.StandardActivityType = K2BStandardActivityType." + StandardActivityType);
				securitySDTLoadCode.AppendLine("&" + FormDesignerPart.RootElement + "ActivityList" + ".Add(" + securityListItem + ")");

				return securitySDTLoadCode.ToString();
			}
			return null;
		}
	}
}

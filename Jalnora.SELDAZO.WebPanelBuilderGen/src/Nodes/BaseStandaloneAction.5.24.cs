/*
 * Writes generated event code for a standalone action into a StringBuilder: activity-log
 * statements keyed by the rows of an enclosing grid, then a call to the action's user subroutine.
 * DoUserEvent finds the nearest grid ancestor and picks a logging layout from the effective row
 * selection mode. In the single and multiple modes it wraps the log in the grid's selection code.
 * GetGridKeyItemLogData turns each key grid item into a name and an expression to log. The
 * remaining members answer placement questions about the node's ancestors and build code that
 * loads security activity data.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Without an enclosing grid the log is written with an empty grid key. On every path the
		/// user subroutine call is appended last, so any log code comes before the user code.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			// Log before executing the action.
			BaseGridNode grid = GetContainerGrid(this);
			if (grid == null)
			{
				LanviRa.Utils.ActivityLog.GenerateLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetActivityLogName(), LanviRa.Utils.ActivityLog.GridKey.Empty, sb);
			}
			else
			{
				LanviRa.Utils.ActivityLog.GridKey gridKey = new LanviRa.Utils.ActivityLog.GridKey();
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						{
							// With no row selection the grid keys are still collected, but no
							// selection code surrounds the log.
							LogActionAccess(sb, grid, gridKey);
							break;
						}
					// The log is emitted between the begin and end selection code, so its key
					// expressions sit inside the grid's single-row selection block.
					case RowSelectionEnum.Single:
						{
							grid.BeginSingleRowSelection(sb);
							LogActionAccess(sb, grid, gridKey);
							grid.EndSingleRowSelection(sb);
							break;
						}

					// Each step is split around the selection block: default items before it, one
					// log per loggable key item inside it, and the save once after the block ends.
					case RowSelectionEnum.Multiple:
						{
							if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Enabled)
							{
								LanviRa.Utils.ActivityLog.GenerateDefaultItemsCode(ActivityLogDefaultItems, GetActivityLogName(), LanviRa.Utils.ActivityLog.DefaultActivityType, null, sb);
							}

							grid.BeginMultipleRowSelection(sb);

							if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Enabled)
							{
								string logName;
								string logValue;
								IEnumerator<IGridItem> gridItemEnum = grid.GridItems.GetEnumerator();
								try
								{
									while (gridItemEnum.MoveNext())
									{
										IGridItem item = gridItemEnum.Current;
										// Both checks must pass: the item must be a loggable key,
										// and GetExpressionToLog must produce a name/expression
										// pair for its typed object; otherwise the item is
										// skipped.
										if (GetGridKeyItemLogData(item, out logName, out logValue)
											&& LanviRa.Utils.ActivityLog.GetExpressionToLog((ITypedObject)item.TypedObject, logName, logValue, out ValueTuple<string, string> itemLogData))
										{
											DoActivityLog(itemLogData.Item1, itemLogData.Item2, sb);
										}
									}
								}
								finally
								{
									if (gridItemEnum != null)
									{
										gridItemEnum.Dispose();
									}
								}

								// Explicit log items are appended once, after all key items have
								// been logged.
								LanviRa.Utils.ActivityLog.AppendActivityLogItems(ActivityLogItems, sb);
							}

							grid.EndMultipleRowSelection(sb);

							if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Enabled)
							{
								LanviRa.Utils.ActivityLog.GenerateSaveCode(LanviRa.Utils.ActivityLog.ActivityLogVariableName, ActivityLogClass, sb);
							}
							break;
						}
					default:
						{
							// Any other mode records an error instead of generating log code, but
							// the user subroutine call is still appended below.
							Normalizer.AddError("Unhandled Row Selection mode in grid " + grid.Name + ".");
							break;
						}
				}
			}

			// Generate user event code.
			sb.AppendLine("Do " + GetPropertyValue("UserSub"));
		}

		/// <summary>
		/// Every loggable key item is added to gridKey before the log code is generated. When
		/// logging is not enabled, nothing is written and gridKey is left unchanged.
		/// </summary>
		void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, LanviRa.Utils.ActivityLog.GridKey gridKey)
		{
			if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Enabled)
			{
				IEnumerator<IGridItem> gridItemEnum = containerGrid.GridItems.GetEnumerator();
				try
				{
					while (gridItemEnum.MoveNext())
					{
						IGridItem item = gridItemEnum.Current;
						if (GetGridKeyItemLogData(item, out string logName, out string logValue))
						{
							gridKey.AddGridKey(logName, logValue, item.TypedObject);
						}
					}
				}
				finally
				{
					if (gridItemEnum != null)
					{
						gridItemEnum.Dispose();
					}
				}
				LanviRa.Utils.ActivityLog.GenerateLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetActivityLogName(), gridKey, sb);
			}
		}

		/// <summary>
		/// Non-key items return false. For a key attribute named CustomerId the result is name
		/// "CustomerId" and value "CustomerId"; for a key variable of the same name the value is
		/// "&amp;CustomerId".
		/// </summary>
		bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;
			if (!item.IsKey)
			{
				return false;
			}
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
			else if (item is SDTVariableNode sdtVarNode)
			{
				// The name comes from the SDT's key item. The value expression depends on
				// RowSelection, and with neither single nor multiple selection the item is
				// skipped.
				name = sdtVarNode.KeyItem.Name;
				if (RowSelection == RowSelectionEnum.Single)
				{
					value = sdtVarNode.GetIdForLogActivity();
				}
				else if (RowSelection == RowSelectionEnum.Multiple)
				{
					value = "&" + sdtVarNode.GetIdForLogActivitySelectingBeforeCall();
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
		/// Get the grid in the parent hierarchy.
		/// </summary>
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			// The walk starts at the parent, so the node itself is never returned. It returns null
			// when no ancestor is a grid.
			BaseDesignerNode parent = (BaseDesignerNode)node.Parent;
			while (parent != null)
			{
				if (parent is BaseGridNode)
					return (BaseGridNode)parent;
				parent = (BaseDesignerNode)parent.Parent;
			}
			return null;
		}

		bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>()
				|| IsInsideParentType<FreeStyleSectionNode>();
		}

		bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				// True for an action placed directly in a grid's actions node, or in an action
				// group inside such an actions node.
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return true;
				}
				else if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode)
				{
					return this.Parent.Parent.Parent is BaseGridNode;
				}
				return false;
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			get
			{
				// Holds only for conditional confirmation on an action inside grid columns or a
				// free-style section, and only when its parent grid is not free-style.
				return Confirm == ConfirmTypeEnum.Conditional &&
					IsInitializedInLoadEvent() && !GetParent<BaseGridNode>().IsFreeStyle;
			}
		}

		bool InsideActionsNode
		{
			get
			{
				// Only the parent and grandparent are checked, so an action nested deeper does not
				// count.
				return (Parent is ActionsNode) || (Parent.Parent is ActionsNode);
			}
		}

		bool InsideGridColumnsNode
		{
			get
			{
				return (Parent is GridColumnsNode) || (Parent.Parent is GridColumnsNode);
			}
		}

		/// <summary>
		/// Gets a value indicating whether security information
		/// is set for the action.
		/// </summary>
		protected bool HasSecurityEnabled
		{
			get
			{
				return !string.IsNullOrEmpty(ActivityName)
					|| !string.IsNullOrEmpty(TransactionName)
					|| !string.IsNullOrEmpty(EntityName);
			}
		}

		/// <summary>
		/// Returns null when no activity, transaction or entity name is set. Otherwise it emits
		/// code that creates the item variable named by the root's ActivityListItem property, fills
		/// in its activity fields, and adds it to the variable named by ActivityList.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode()
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();
				string fullActivityName = "&" + (string)FormDesignerPart.RootElement.GetPropertyValue("ActivityListItem");
				sb.AppendLine(fullActivityName + @" = new()");
				sb.AppendLine(fullActivityName + @".Activity.EntityName = !""" + EntityName + @"""");
				sb.AppendLine(fullActivityName + @".Activity.TransactionName = !""" + TransactionName + @"""");
				sb.AppendLine(fullActivityName + @".Activity.UserActivityType = !""" + ActivityName + @"""");
				sb.AppendLine(fullActivityName + @".Activity.PgmName = &Pgmname");
				sb.AppendLine(fullActivityName + @".Activity.StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				sb.AppendLine(@"&" + (string)FormDesignerPart.RootElement.GetPropertyValue("ActivityList") + ".Add(" + fullActivityName + ")");
				return sb.ToString();
			}
			return null;
		}

		string GetAttributeAssignment(IGridAttributeNode item)
		{
			// Produces "<full attribute name> = &<item name>", copying the grid variable back into
			// its attribute.
			return item.Attribute.GetFullName(FormDesignerPart.Model) + " = &" + item.Name;
		}
	}
}

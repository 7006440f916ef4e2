/*
 * Builds the text of generated event code for a standalone action and appends it to a
 * StringBuilder. DoUserEvent walks up the node tree to find an enclosing grid, picks a
 * row-selection mode, and wraps activity-log output in the matching single-row or
 * selected-rows-loop block before emitting the call to the user subroutine. Helper methods turn
 * key grid items into log name/value pairs. Other members report where the action sits in the
 * designer tree, and one emits code that adds an activity entry to a list variable when security
 * names are set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Resources;
using System;
using System.Text;
using System.Windows.Forms;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Tools;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Tools.Security;
using LanviRa.Utils.PropertiesDefinition;
using static LanviRa.Utils.ActivityLog;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDefAttribute("SetRowPosition", MethodType_Enum.Write, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDefAttribute("Event", MethodType_Enum.Read, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Write, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDefAttribute("UserSub", MethodType_Enum.Write, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDefAttribute("ClickEvent", MethodType_Enum.Read, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction,
													IMethodsGenerator,
													IInitialize,
													IBaseDesignerNode,
													IVariablesGenerator,
													INodeValidProperty
	{
		/// <summary>
		/// Emits the logging code first and the user subroutine call last, so any logging runs
		/// before the user code.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode containerGrid = GetContainerGrid(this);

			if (containerGrid != null)
			{
				// Starts empty and is filled only by LogActionAccess, so the Multiple branch never
				// uses it.
				GridKey gridKey = new GridKey();

				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						{
							LogActionAccess(sb, containerGrid, gridKey);

							break;
						}
					case RowSelectionEnum.Single:
						{
							// The log statements go between BeginSelectedRow and EndSelectedRow so
							// that they refer to the selected row's values.
							containerGrid.BeginSelectedRow(sb);

							LogActionAccess(sb, containerGrid, gridKey);

							containerGrid.EndSelectedRow(sb);

							break;
						}
					// The order matters. The log is opened before the loop, one item per key
					// column is added inside it for each selected row, and the log is written once
					// after the loop closes.
					case RowSelectionEnum.Multiple:
						{
							if (ActivityLogValue == ActivityLogValue.Log)
							{
								XmlReport.BeginActivityLogItems(ActivityLogDefaultItems, UniqueId, XmlReport.SelectedRowsLog, null, sb);
							}

							containerGrid.BeginSelectedRowsLoop(sb);

							if (ActivityLogValue == ActivityLogValue.Log)
							{
								foreach (IGridItem item in containerGrid.GridItems)
								{
									string name;
									string value;
									ValueTuple<string, string> logExpression;

									// Items that are not keys, or are of an unsupported node type,
									// produce no log entry.
									if (!GetGridKeyItemLogData(item, out name, out value))
										continue;

									if (!ActivityLog.GetExpressionToLog(item.TypedObject, name, value, out logExpression))
										continue;

									XmlReport.AddActivityLogItem(logExpression.Item1, logExpression.Item2, sb);
								}

								XmlReport.AddCustomActivityLogItems(ActivityLogItems, sb);
							}

							containerGrid.EndSelectedRowsLoop(sb);

							if (ActivityLogValue == ActivityLogValue.Log)
							{
								XmlReport.WriteActivityLog(XmlReport.SelectedRowsLog, ActivityLogClass, sb);
							}

							break;
						}
					default:
						{
							// Reports the error but still falls through to emit the Do call below.
							Util.ErrorMessage("Unhandled Row Selection mode in grid " + containerGrid.Name + ".");

							break;
						}
				}
			}
			else
			{
				// Without a grid there are no row keys, so an empty GridKey is passed.
				XmlReport.AddActivityLogItems(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, UniqueId, new GridKey(), sb);
			}

			// Reached on every path, including the error branch.
			sb.AppendLine("Do " + GetPropertyDisplayValue("UserSub"));
		}

		/// <summary>
		/// Emits nothing when logging is off. Otherwise it collects every key item of the grid into
		/// gridKey and hands the whole key to one log call.
		/// </summary>
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, GridKey gridKey)
		{
			if (ActivityLogValue != ActivityLogValue.Log)
				return;

			foreach (IGridItem item in containerGrid.GridItems)
			{
				string name;
				string value;

				if (!GetGridKeyItemLogData(item, out name, out value))
					continue;

				gridKey.AddItem(name, value, item.TypedObject);
			}

			XmlReport.AddActivityLogItems(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, UniqueId, gridKey, sb);
		}

		/// <summary>
		/// Maps a key grid item to its logged name and value expression. An attribute CustomerId
		/// gives ("CustomerId", "CustomerId"). A variable CustomerId gives ("CustomerId",
		/// "&amp;CustomerId"). It returns false, with both outputs null, for non-key items and for
		/// unknown node types.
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

				return true;
			}
			else if (item is VariableNode)
			{
				name = item.Name;
				value = "&" + item.Name;

				return true;
			}
			else if (item is SDTVariableNode)
			{
				SDTVariableNode sdtVariable = (SDTVariableNode)item;

				name = sdtVariable.CollectionItem.Name;

				// This switches on RowSelection rather than EffectiveRowSelection. Single uses the
				// collection's current-item expression, Multiple uses the whole collection
				// variable, and any other mode yields no log data.
				switch (RowSelection)
				{
					case RowSelectionEnum.Single:
						value = sdtVariable.CurrentItemExpression;

						return true;
					case RowSelectionEnum.Multiple:
						value = "&" + sdtVariable.Name;

						return true;
					default:
						return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Climbs parent by parent until it reaches a BaseGridNode. It returns null when the tree
		/// root is reached without finding one.
		/// </summary>
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			BaseDesignerNode parent = (BaseDesignerNode)node.Parent;

			while (parent != null && !(parent is BaseGridNode))
			{
				parent = (BaseDesignerNode)parent.Parent;
			}

			return parent as BaseGridNode;
		}

		/// <summary>
		/// True when the action sits anywhere below grid columns or a free-style section.
		/// </summary>
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				// Matches an action placed directly in a grid's Actions node, or one level deeper
				// inside an action group within that node.
				return (Parent is ActionsNode && Parent.Parent is BaseGridNode) || (Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			get
			{
				// A row-position subroutine is needed only for conditional confirmation on actions
				// initialized per row in the load event, excluding those under a select-group load
				// control of the grid.
				return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !IsInsideSelectGroupLoadControl(GetParent<BaseGridNode>());
			}
		}

		private bool InsideActionsNode => Parent is ActionsNode || Parent.Parent is ActionsNode;
		private bool InsideGridColumnsNode => Parent is GridColumnsNode || Parent.Parent is GridColumnsNode;

		/// <summary>
		/// Any one of the three names being non-empty is enough.
		/// </summary>
		protected bool HasSecurityEnabled => !String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName);

		/// <summary>
		/// Emits lines that create a fresh list item, copy the entity, transaction, activity,
		/// program name and standard activity type into it, and append it to the root element's
		/// activity list variable.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode()
		{
			string activityListItemExpression;
			StringBuilder sb;

			if (HasSecurityEnabled)
			{
				activityListItemExpression = "&" + FormDesignerPart.RootElement.GetVariableName("ActivityListItem");

				sb = new StringBuilder();

				sb.AppendLine(activityListItemExpression + " = new()");

				sb.AppendLine(activityListItemExpression + ".Activity.EntityName = !\"" + EntityName + "\"");

				sb.AppendLine(activityListItemExpression + ".Activity.TransactionName = !\"" + TransactionName + "\"");

				sb.AppendLine(activityListItemExpression + ".Activity.UserActivityType = !\"" + ActivityName + "\"");

				sb.AppendLine(activityListItemExpression + ".Activity.PgmName = &Pgmname");

				sb.AppendLine(activityListItemExpression + ".Activity.StandardActivityType = K2BStandardActivityType." + StandardActivityType);

				sb.AppendLine("&" + FormDesignerPart.RootElement.GetVariableName("ActivityList") + ".Add(" + activityListItemExpression + ")");

				return (sb.ToString());
			}
			else
			{
				// Return null if there is no security information within the control saying a subroutine to 
				// load SDT With STandardActivities linked to the control.

				return null;
			}
		}

		private string GenerateAttributeAssignmentCode(IGridAttributeNode item)
		{
			// Produces a line such as "Attr = &RowVar", copying the row variable's value back into
			// the qualified attribute.
			return (GetQualifiedAttributeName(item.Attribute, FormDesignerPart.Model) + " = &" + item.EffectiveRowVariableName);
		}
	}
}

/*
 * Emits source text for a standalone action into a StringBuilder: the body of its user event, with
 * activity-logging code shaped by the row-selection mode of the enclosing grid, ending in a call
 * to the action's user subroutine, and a fragment that registers its security activity. The
 * logging code first finds the nearest grid ancestor, then turns each key grid item into a
 * name/value pair for the log writers. Other members inspect the parent chain to decide whether
 * the action sits under a grid, actions node or columns section.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Base Standalone Actions

	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
	{
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode containerGrid = GetContainerGrid(this);

			if (containerGrid != null)
			{
				LanviRa.Utils.ActivityLog.GridKey gridKey = new LanviRa.Utils.ActivityLog.GridKey();

				// None and Single log through LogActionAccess with the shared gridKey. Multiple
				// instead emits a loop over the selected rows: default items before it, key
				// expressions and action items inside it, and one log call after it.
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, containerGrid, gridKey);
						break;
					case RowSelectionEnum.Single:
						// The Check/End pair wraps the log code, so the emitted logging sits
						// inside the single-row block that the Check call opens.
						GridActionUtil.CheckOnUserSingleAction(containerGrid, sb);
						LogActionAccess(sb, containerGrid, gridKey);
						GridActionUtil.EndOnUserSingleAction(containerGrid, sb);
						break;
					case RowSelectionEnum.Multiple:
						// When activity logging is not enabled, the Multiple case emits nothing
						// before the subroutine call.
						if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Enabled)
						{
							LanviRa.Utils.ActivityLog.WriteDefaultItemsAssignments(ActivityLogDefaultItems, GeneratorInstance, LanviRa.Utils.ActivityLog.DefaultItemsContext, null, sb);
							GridActionUtil.WriteSelectedRowsLoopStart(containerGrid, sb);

							foreach (IGridItem item in containerGrid.GridItems)
							{
								if (!GetGridKeyItemLogData(item, out string name, out string value))
									continue;
								if (!LanviRa.Utils.ActivityLog.GetExpressionToLog(item.GetTypedObject(), name, value, out (string Name, string Value) expressionValue))
									continue;
								LanviRa.Utils.ActivityLog.WriteExpressionToLog(expressionValue.Name, expressionValue.Value, sb);
							}
							LanviRa.Utils.ActivityLog.WriteActionLogItemsAssignments(ActivityLogItems, sb);
							GridActionUtil.WriteSelectedRowsLoopEnd(containerGrid, sb);
							LanviRa.Utils.ActivityLog.WriteActionLogCall(LanviRa.Utils.ActivityLog.SelectedRowsGridKey, ActivityLogClass, sb);
						}
						break;
					default:
						this.AddError("Unhandled Row Selection mode in grid " + containerGrid?.Name + ".");
						break;
				}
			}
			else
			{
				// Outside any grid the action is logged with an empty grid key.
				LanviRa.Utils.ActivityLog.WriteActionLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GeneratorInstance, LanviRa.Utils.ActivityLog.GridKey.Empty, sb);
			}
			// This line is appended after every branch, including the error branch, so the logging
			// code always comes before the subroutine call.
			sb.AppendRow("Do " + this["UserSub"]);
		}

		/// <summary>
		/// Emits nothing unless logging is enabled. Otherwise it adds each key item to the caller's
		/// gridKey instance and writes a single log call with it.
		/// </summary>
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, LanviRa.Utils.ActivityLog.GridKey gridKey)
		{
			if (ActivityLogValue != LanviRa.Utils.ActivityLogValue.Enabled)
				return;

			foreach (IGridItem item in containerGrid.GridItems)
			{
				if (!GetGridKeyItemLogData(item, out string name, out string value))
					continue;
				gridKey.AddItem(name, value, item.GetTypedObject());
			}
			LanviRa.Utils.ActivityLog.WriteActionLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GeneratorInstance, gridKey, sb);
		}

		/// <summary>
		/// Only key items yield data. Attributes and plain variables use their name as both name
		/// and value. SDT variables take their value from RowSelection, not EffectiveRowSelection:
		/// the current-row expression for Single, "&amp;" plus the variable name for Multiple, and
		/// no data otherwise. Any other item type returns false.
		/// </summary>
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;

			if (!item.IsKey)
				return false;

			if (item is AttributeNode attribute)
			{
				name = attribute.Name;
				value = attribute.Name;
				return true;
			}
			else if (item is VariableNode variable)
			{
				name = variable.Name;
				value = variable.Name;
				return true;
			}
			else if (!(item is SDTVariableNode))
			{
				return false;
			}

			SDTVariableNode sdtVariable = (SDTVariableNode)item;
			// The name is set before the mode check, but callers ignore both outputs when the
			// result is false.
			name = sdtVariable.EffectiveName.ConvertToValidGIdentifier();

			if (RowSelection == RowSelectionEnum.Single)
			{
				value = sdtVariable.CurrentRowExpression;
				return true;
			}
			if (RowSelection == RowSelectionEnum.Multiple)
			{
				value = "&" + sdtVariable.VariableName;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The search starts at node.Parent, so the node itself is never returned. When no ancestor
		/// is a grid, the loop ends with parent null and null is returned.
		/// </summary>
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			BaseDesignerNode parent = node.Parent;

			while (parent != null)
			{
				if (parent is BaseGridNode gridNode)
					return gridNode;

				parent = parent.Parent;
			}
			return parent as BaseGridNode;
		}

		private bool IsInitializedInLoadEvent()
		{
			// True when the action has a GridColumnsNode or FreeStyleSectionNode ancestor.
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Tells whether this standalone action belongs to the actions of a grid, either directly or through an action group.
		/// </summary>
		/// <remarks>
		/// The cases are:
		/// - Grid standalone action -> <see cref="ActionsNode" /> -> Grid
		/// - Grouped standalone action -> <see cref="ActionGroupNode" /> -> <see cref="ActionsNode" /> -> Grid
		/// </remarks>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return true;
				}
				// A grouped action needs exactly two levels between itself and the grid:
				// ActionGroupNode, then ActionsNode, then BaseGridNode.
				if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode)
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
				// All three conditions must hold: conditional confirmation, placement under grid
				// columns or a free-style section, and a nearest grid parent whose actions lack a
				// with-actions column.
				return this.Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !(this.GetParent<BaseGridNode>() as BaseGridNode).ActionsHasWithActionsColumn();
			}
		}
		
		/// <summary>
		/// Short-circuiting means Parent.Parent is read only when the direct parent is not an
		/// ActionsNode. This covers both a direct child and a child of a group.
		/// </summary>
		private bool InsideActionsNode => this.Parent is ActionsNode || this.Parent.Parent is ActionsNode;

		/// <summary>
		/// True if an activity, transaction or entity name is set for this action
		/// </summary>
		protected bool HasSecurityEnabled => !String.IsNullOrEmpty(ActivityName) ||
											  !String.IsNullOrEmpty(TransactionName) ||
											  !String.IsNullOrEmpty(EntityName);
		
		/// <summary>
		/// Returns null when no activity, transaction or entity name is set. Otherwise it emits
		/// code that creates the item variable named by the root's ActivityListItem property, fills
		/// its Activity fields with the names as literal strings, and adds it to the list variable
		/// named by ActivityList. The new() line must come first, before the field assignments.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode()
		{
			StringBuilder sb;
			string varName;

			if (HasSecurityEnabled)
			{
				sb = new StringBuilder();
				varName = "&" + FormDesignerPart.RootElement.GetPropertyValue<string>("ActivityListItem");
				sb.AppendRow(varName + " = new()");
				sb.AppendRow(varName + ".Activity.EntityName = !\"" + EntityName + "\"");
				sb.AppendRow(varName + ".Activity.TransactionName = !\"" + TransactionName + "\"");
				sb.AppendRow(varName + ".Activity.UserActivityType = !\"" + ActivityName + "\"");
				sb.AppendRow(varName + ".Activity.PgmName = &Pgmname");
				sb.AppendRow(varName + ".Activity.StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				sb.AppendRow("&" + FormDesignerPart.RootElement.GetPropertyValue<string>("ActivityList") + ".Add(" + varName + ")");

				return sb.ToString();
			}

			return null;
		}

		private string GetAttributeAssignment(IGridAttributeNode item)
		{
			// For a relative name CustomerId and VariableName CustomerId, this yields "CustomerId
			// = &CustomerId".
			return item.Attribute.GetRelativeName(FormDesignerPart.Model) + " = &" + item.VariableName;
		}
	}
	#endregion	
}

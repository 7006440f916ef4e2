/*
 * Generates event code for an action node: lines that load its security activity into an activity
 * list, and a user-event body that writes activity-log code before calling the action's user
 * subroutine. Checks on the node's place in the tree (parents, enclosing grid or freestyle
 * section) decide which form of code is emitted. When the action sits under a grid, the logged
 * keys come from the grid's key items, read for the selected row or inside a loop over selected
 * rows, depending on the effective row selection.
 */
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Never, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.None, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Action, MethodVisibilityType_Enum.None, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Routine, MethodVisibilityType_Enum.None, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		private bool IsInitializedInLoadEvent()
		{
			// True when the action is nested anywhere under grid columns or under a freestyle
			// section.
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				// Matches only two shapes: an actions container directly under a grid, or an
				// action group inside such a container; deeper nesting gives false.
				return (Parent is ActionsNode && Parent.Parent is BaseGridNode) || 
					(Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			get
			{
				// The grid lookup runs only after the first two checks pass, because &&
				// short-circuits.
				return Confirm == ConfirmTypeEnum.Conditional &&
					   IsInitializedInLoadEvent() &&
					   !GetParent<BaseGridNode>().IsList();
			}
		}

		private bool InsideActionsNode
		{
			get
			{
				// Checks the parent and grandparent, so an action inside a group inside the
				// actions container still counts.
				return Parent is ActionsNode || Parent.Parent is ActionsNode;
			}
		}

		protected bool HasSecurityEnabled
		{
			get
			{
				// Any one of the activity, transaction or entity names being non-empty turns
				// security on.
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}

		internal string GenerateSecuritySDTLoadCode()
		{
			// Returns null, not empty text, when no security name is set.
			if (!HasSecurityEnabled)
				return null;

			StringBuilder sb = new StringBuilder();

			// The item and list variable names are resolved through the root web form node.
			string sdtName = "&" + ((WebFormNode)FormDesignerPart.RootElement).GetVariableName("ActivityListItem");

			// Creates the item, fills its activity fields with the names as literals plus the
			// current program name, then adds it to the list; an EntityName of Customer gives the
			// line ending .Activity.EntityName = !"Customer".
			sb.AppendLine($"{sdtName} = new()");
			sb.AppendLine($"{sdtName}.Activity.EntityName = !\"{EntityName}\"");
			sb.AppendLine($"{sdtName}.Activity.TransactionName = !\"{TransactionName}\"");
			sb.AppendLine($"{sdtName}.Activity.UserActivityType = !\"{ActivityName}\"");
			sb.AppendLine($"{sdtName}.Activity.PgmName = &Pgmname");
			sb.AppendLine($"{sdtName}.Activity.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
			sb.AppendLine($"&{((WebFormNode)FormDesignerPart.RootElement).GetVariableName("ActivityList")}.Add({sdtName})");

			return sb.ToString();
		}

		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			// Only a logging value of Yes emits code; any other value leaves sb untouched and
			// gridKey empty.
			if (ActivityLogValue != ActivityLogValue.Yes)
				return;

			foreach (IGridItem item in containerGrid.GridItems)
			{
				string name, value;
				// Non-key items and unsupported item kinds are skipped; each remaining key adds a
				// name/value pair with its typed object.
				if (!GetGridKeyItemLogData(item, out name, out value))
					continue;

				gridKey.AddPair(name, value, item.TypedObject);
			}

			ActivityLog.GenerateLogCode(
			  ActivityLogClass,
			  ActivityLogValue,
			  ActivityLogDefaultItems,
			  ActivityLogItems,
			  InternalName,
			  gridKey,
			  sb
			);
		}

		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;

			if (!item.IsKey)
				return false;

			AttributeNode attr = item as AttributeNode;
			if (attr != null)
			{
				// Attributes and variables use their own name as both the log name and the value
				// expression.
				name = attr.Name;
				value = attr.Name;
				return true;
			}

			VariableNode variable = item as VariableNode;
			if (variable != null)
			{
				name = variable.Name;
				value = variable.Name;
				return true;
			}

			SDTVariableNode sdt = item as SDTVariableNode;
			if (sdt == null)
				return false;

			name = sdt.Attribute.Name;

			// For SDT items the value depends on row selection: the current-item expression for
			// single, the item variable prefixed with & for multiple; with any other selection the
			// item is not logged.
			if (RowSelection == RowSelectionEnum.Single)
				value = sdt.CurrentItemExpression;
			else if (RowSelection == RowSelectionEnum.Multiple)
				value = "&" + sdt.ItemVariableName;
			else
				return false;

			return true;
		}

		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			BaseDesignerNode parent = node.Parent;

			// Starts from the node's parent, not the node itself, and gives null when no grid
			// ancestor exists.
			while (parent != null && !(parent is BaseGridNode))
				parent = parent.Parent;

			return parent as BaseGridNode;
		}

		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode gridNode = GetContainerGrid(this);

			if (gridNode == null)
			{
				// Outside any grid the log call gets an empty key.
				ActivityLog.GenerateLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, ActivityLog.GridKey.Empty, sb);
			}
			else
			{
				ActivityLog.GridKey key = new ActivityLog.GridKey();

				RowSelectionEnum selectionMode = EffectiveRowSelection();
				switch (selectionMode)
				{
					case RowSelectionEnum.None:
						// Key pairs are still gathered, but the code is not wrapped in
						// selected-row code.
						LogActionAccess(sb, gridNode, key);
						break;
					case RowSelectionEnum.Single:
						gridNode.BeginSelectedRowCode(sb);
						LogActionAccess(sb, gridNode, key);
						gridNode.EndSelectedRowCode(sb);
						break;
					case RowSelectionEnum.Multiple:
						// Per-row item code goes inside the selected-rows loop and the single log
						// call after it; when logging is not Yes nothing is emitted here.
						if (ActivityLogValue == ActivityLogValue.Yes)
						{
							ActivityLog.GenerateDefaultItemsCode(ActivityLogDefaultItems, InternalName, ActivityLog.SelectedRowsKey, null, sb);
							gridNode.BeginSelectedRowsLoopCode(sb);

							foreach (IGridItem item in gridNode.GridItems)
							{
								string name, value;
								if (!GetGridKeyItemLogData(item, out name, out value))
									continue;

								(string, string) expression;
								// Items whose typed object yields no loggable expression are
								// skipped.
								if (!ActivityLog.GetExpressionToLog(item.TypedObject, name, value, out expression))
									continue;

								ActivityLog.GenerateItemCode(expression.Item1, expression.Item2, sb);
							}

							ActivityLog.GenerateItemsCode(ActivityLogItems, sb);
							gridNode.EndSelectedRowsLoopCode(sb);
							ActivityLog.GenerateLogCallCode(ActivityLog.SelectedRowsLogType, ActivityLogClass, sb);
						}
						break;
					default:
						Error("Unhandled Row Selection mode in grid " + gridNode.GridDescName() + ".");
						break;
				}
			}

			// The user subroutine call is appended in every case, after any logging code.
			sb.AppendLine("Do " + GetMethodName("UserSub"));
		}

		private string GetGridAttributeAssignment(IGridAttributeNode item)
		{
			// Builds "name = &desc", where the left side is the variable name resolved for the
			// item in the form's model.
			return VariableHelper.GetVariableName(item.Name, FormDesignerPart.Model) + " = &" + item.WorkWithDescName();
		}
	}
}

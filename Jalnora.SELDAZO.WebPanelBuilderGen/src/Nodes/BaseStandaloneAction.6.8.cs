/*
 * Generates source text into a StringBuilder for a standalone action: activity-log statements
 * followed by a call to the action's user subroutine, plus code that registers the action's
 * security activity. DoUserEvent finds the nearest enclosing grid by walking Parent links. With a
 * grid, what it logs depends on the row selection mode and on the grid's key items; without one,
 * it serializes a single log element with an empty key. GetGridKeyItemLogData turns each key item
 * into a name and a value expression, and both the single-row and multi-row paths use it. Several
 * properties classify where the node sits in the designer tree.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common;
using System;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Whatever logging comes first, the output always ends with a "Do" of the UserSub method,
		/// so in the generated code the log runs before the user subroutine.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode grid = GetContainerGrid(this);
			if (grid != null)
			{
				// This key is filled only inside LogActionAccess; the Multiple branch appends its
				// key items directly and never uses it.
				LanviRa.Utils.ActivityLog.GridKey gridKey = new LanviRa.Utils.ActivityLog.GridKey();
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, grid, gridKey);
						break;

					case RowSelectionEnum.Single:
						// The log element is written between the selected-row loop markers, so its
						// key expressions read the selected row's values.
						BeginSelectedRowLoop(grid, sb);
						LogActionAccess(sb, grid, gridKey);
						EndSelectedRowLoop(grid, sb);
						break;

					case RowSelectionEnum.Multiple:
						// Nothing is emitted unless logging is TRUE. The order matters: begin log,
						// open the row loop, append one item per key column for each row, append
						// the configured items, close the loop, then end the log.
						if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.TRUE)
						{
							BeginMultipleRowsLog(ActivityLogDefaultItems, Name, MultipleRowsLogVariable, null, sb);
							BeginGridRowsLoop(grid, sb);
							foreach (IGridItem gridItem in grid.GridItems)
							{
								string nameObtained, valueObtained;
								ValueTuple<string, string> expression;
								// Items that are not keys, or that yield no expression, are
								// skipped without output.
								if (GetGridKeyItemLogData(gridItem, out nameObtained, out valueObtained) &&
									LanviRa.Utils.ActivityLog.GetExpressionToLog((ITypedObject)gridItem.TypedObject, nameObtained, valueObtained, out expression))
								{
									AppendLogItem(expression.Item1, expression.Item2, sb);
								}
							}
							AppendLogItems(ActivityLogItems, sb);
							EndGridRowsLoop(grid, sb);
							EndMultipleRowsLog(MultipleRowsLogVariable, ActivityLogClass, sb);
						}
						break;

					default:
						throw new Exception("Unhandled Row Selection mode in grid " + grid.FullXPath + ".");
				}
			}
			else
			{
				// Unlike the grid path, ActivityLogValue is not checked here; it is passed to the
				// element along with an empty key.
				StructureActivityLogElement element = new StructureActivityLogElement(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, new LanviRa.Utils.ActivityLog.GridKey());
				element.Serialize(sb);
			}
			sb.AppendLine("Do " + GetMethodName("UserSub"));
		}

		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, LanviRa.Utils.ActivityLog.GridKey gridKey)
		{
			// When logging is not TRUE, the method returns early and writes nothing, including for
			// Single mode between the loop markers.
			if (ActivityLogValue != LanviRa.Utils.ActivityLogValue.TRUE)
				return;
			foreach (IGridItem gridItem in containerGrid.GridItems)
			{
				string nameObtained, valueObtained;
				if (GetGridKeyItemLogData(gridItem, out nameObtained, out valueObtained))
				{
					gridKey.AddGridKeyItem(nameObtained, valueObtained, gridItem.TypedObject);
				}
			}
			StructureActivityLogElement element = new StructureActivityLogElement(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, gridKey);
			element.Serialize(sb);
		}

		/// <summary>
		/// Returns true only for key items of the three node kinds handled below; otherwise both
		/// outputs stay null. Example: a key variable named CustomerId gives name "CustomerId" and
		/// value "&amp;CustomerId", while an attribute gives its own name for both.
		/// </summary>
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;
			if (!item.IsKey)
			{
				return false;
			}
			if (item is VariableNode)
			{
				VariableNode variable = (VariableNode)item;
				value = "&" + variable.Name;
				name = variable.Name;
			}
			else if (item is AttributeNode)
			{
				AttributeNode attribute = (AttributeNode)item;
				value = attribute.Name;
				name = attribute.Name;
			}
			else if (item is SDTVariableNode)
			{
				SDTVariableNode sdtVariableNode = (SDTVariableNode)item;
				name = sdtVariableNode.PrimaryKeyAttribute.Name;
				// This switch reads RowSelection, not EffectiveRowSelection. Multiple references
				// the SDT variable itself, Single uses its LogValue, and any other mode rejects
				// the item.
				switch (RowSelection)
				{
					case RowSelectionEnum.Multiple:
						value = "&" + sdtVariableNode.Name;
						break;
					case RowSelectionEnum.Single:
						value = sdtVariableNode.LogValue;
						break;
					default:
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
		/// The search starts at the node's parent, so the node itself is never returned; the result
		/// is null when no ancestor is a grid.
		/// </summary>
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			BaseDesignerNode parent = node.Parent;
			while (parent != null)
			{
				if (parent is BaseGridNode)
					break;
				parent = parent.Parent;
			}
			return (parent as BaseGridNode);
		}
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				// True for an action directly in an ActionsNode under a grid, or in an
				// ActionGroupNode inside such an ActionsNode.
				return (
					((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode)) ||
					(this.Parent is ActionGroupNode) && ((this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode))
					);
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			// Requires a conditional confirm, a place inside a columns or free-style section, and
			// no grid ancestor.
			get { return (Confirm == ConfirmTypeEnum.Conditional) && IsInitializedInLoadEvent() && (GetParent<BaseGridNode>() == null); }
		}

		private bool InsideActionsNode
		{
			get { return (this.Parent is ActionsNode) || ((this.Parent.Parent) is ActionsNode); }
		}
		protected bool HasSecurityEnabled
		{
			// Security counts as enabled when at least one of the three names is non-empty.
			get { return !(string.IsNullOrEmpty(ActivityName) && string.IsNullOrEmpty(TransactionName) && string.IsNullOrEmpty(EntityName)); }
		}
		/// <summary>
		/// Returns null when security is off. Otherwise it returns lines that create an activity
		/// list item, set its names as !"..." literals, program name and standard type, then add it
		/// to the list; both variable names come from the root WebFormNode.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode()
		{
			if (!HasSecurityEnabled)
				return null;
			StringBuilder sb;
			sb = new StringBuilder();
			string activityListItemVar;
			WebFormNode rootElement = (this.FormDesignerPart as FormDesignerPart).RootElement as WebFormNode;
			activityListItemVar = "&" + rootElement.GetSecurityVariableName("ActivityListItem");
			sb.AppendLine(activityListItemVar + " = new()");
			sb.AppendLine(activityListItemVar + ".Activity.EntityName = !\"" + EntityName + "\"");
			sb.AppendLine(activityListItemVar + ".Activity.TransactionName = !\"" + TransactionName + "\"");
			sb.AppendLine(activityListItemVar + ".Activity.UserActivityType = !\"" + ActivityName + "\"");
			sb.AppendLine(activityListItemVar + ".Activity.PgmName = &Pgmname");
			sb.AppendLine(activityListItemVar + ".Activity.StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
			sb.AppendLine("&" + rootElement.GetSecurityVariableName("ActivityList") + ".Add(" + activityListItemVar + ")");
			return sb.ToString();
		}

		private string GetGridAttributeAssignment(IGridAttributeNode item)
		{
			// Example: VariableName "X" and Path "Y" give "X = &Y".
			return item.VariableName + " = &" + item.Path;
		}
	}
}

/*
 * Builds generated-code text for a standalone action node: it logs the grid-row keys when the
 * action runs, finds the enclosing grid, decides when a row-position subroutine is needed, and
 * writes statements that load security activities. The class attributes declare the variables,
 * control and methods that are generated, with names built from InternalName. LogActionAccess
 * walks the container grid's items and maps each one through GetGridKeyItemLogData to a name/value
 * pair. It then hands the key and the shared StringBuilder to LogActivity.AddActionLogCall, which
 * appends the logging call.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using CompiledLang;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("SetRowPosition", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("UserSub", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Private methods

		/// <summary>
		/// Does nothing unless ActivityLogValue is Log. Items rejected by GetGridKeyItemLogData are
		/// skipped. When RuleSentences is null, zero is passed as the rule count.
		/// </summary>
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			if (ActivityLogValue == ActivityLogValue.Log)
			{
				foreach (IGridItem item in containerGrid.GridItems)
				{
					string name;
					string value;
					if (!GetGridKeyItemLogData(item, out name, out value))
						continue;
					GenerateNewGridKeyItem(gridKey, name, value, ContainerGridKeyValue(item));
				}
				LogActivity.AddActionLogCall(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, RuleSentences == null ? 0 : RuleSentences.Count(), gridKey, sb);
			}
		}

		/// <summary>
		/// Returns false, with name and value left null, for items that are not row-selection
		/// variables or are of an unhandled type. For example, attribute CustomerId gives name and
		/// value "CustomerId", and variable Total gives name "Total" and value "&amp;Total".
		/// </summary>
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;
			if (!IsRowSelectionVariable(item))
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
			else if (item is SDTVariableNode)
			{
				SDTVariableNode variable = (SDTVariableNode)item;
				name = variable.BaseSDTVariable.ObjVariableName;
				// For SDT variables the value depends on the selection mode. Single uses
				// BaseVariable, Multiple uses "&" plus GridRowSelectionVariableName, and any other
				// mode rejects the item.
				if (RowSelection == RowSelectionEnum.Single)
					value = variable.BaseVariable;
				else if (RowSelection == RowSelectionEnum.Multiple)
					value = "&" + variable.GridRowSelectionVariableName;
				else
					return false;
			}
			else
				return false;
			return true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Starts at the node's parent, not the node itself, and climbs until it finds a
		/// BaseGridNode. It returns null once the root is passed.
		/// </summary>
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			//Try to get parent grid
			BaseDesignerNode parentTmp = (BaseDesignerNode)node.Parent;
			while (parentTmp != null)
			{
				if (parentTmp is BaseGridNode)
					return parentTmp as BaseGridNode;

				parentTmp = (BaseDesignerNode)parentTmp.Parent;
			}
			return null;
		}

		private bool IsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// True when the action sits directly in a grid's ActionsNode, or inside an ActionGroupNode
		/// within that ActionsNode.
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle { get { return (Parent is ActionsNode && Parent.Parent is BaseGridNode) || (Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode); } }

		internal bool NeedSetRowPositionSubrutine
		{
			get
			{
				// All three conditions must hold: the confirmation is conditional, the action is
				// inside grid columns or a free-style section, and the enclosing grid is not an
				// ExpandableSimpleMultipleGridNode.
				return (Confirm == ConfirmTypeEnum.Conditional) && IsInitializedInLoadEvent() && !(GetParent<BaseGridNode>() is ExpandableSimpleMultipleGridNode);
			}
		}

		/// <summary>
		/// Checks only the parent and grandparent, so an ActionsNode deeper up the tree does not
		/// count.
		/// </summary>
		private bool InsideActionsNode { get { return Parent is ActionsNode || Parent.Parent is ActionsNode; } }

		#endregion

		#region Security

		protected bool HasSecurityEnabled
		{
			// Any one of the three names being non-empty enables security.
			get { return string.IsNullOrEmpty(ActivityName) == false || string.IsNullOrEmpty(TransactionName) == false || string.IsNullOrEmpty(EntityName) == false; }
		}

		/// <summary>
		/// Returns null when security is not enabled, so callers must handle a missing block.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode()
		{
			if (this.HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();
				string activityListItemVariable = "&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");
				// The item is created first, then its fields are assigned, and it is added to the
				// activity list last. Names are written as literal strings with the !" prefix.
				sb.AppendLine(string.Concat(activityListItemVariable, " = new()"));
				sb.AppendLine(string.Concat(activityListItemVariable, ".Activity.EntityName = !\"", this.EntityName, "\""));
				sb.AppendLine(string.Concat(activityListItemVariable, ".Activity.TransactionName = !\"", this.TransactionName, "\""));
				sb.AppendLine(string.Concat(activityListItemVariable, ".Activity.UserActivityType = !\"", this.ActivityName, "\""));
				sb.AppendLine(string.Concat(activityListItemVariable, ".Activity.PgmName = &Pgmname"));
				sb.AppendLine(string.Concat(activityListItemVariable, ".Activity.StandardActivityType = K2BStandardActivityType.", this.StandardActivityType));
				sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ".Add(" + activityListItemVariable + ")");

				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Joins the text of the item's Activity child for the attribute with the attribute name,
		/// using " = &amp;". For attribute CustomerId this yields the child reference followed by "
		/// = &amp;CustomerId".
		/// </summary>
		private string GetAttributeActivityAssignment(IGridAttributeNode item) { return string.Join(" = &", this.BaseVariable.GetChild(this.FormDesignerPart.RootElement.GetVariableNameFromId(VariablesNames.ACTIVITY_LIST_ITEM)).GetChild("Activity").GetChild(item.Attribute.Name), item.Attribute.Name); }

		#endregion
	}
}

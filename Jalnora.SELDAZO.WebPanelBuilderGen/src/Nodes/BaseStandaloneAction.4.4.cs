/*
 * Builds generated-code text for a standalone action node in a form designer tree: activity-log
 * rows keyed by the enclosing grid's key items, a security activity-list load block, and static
 * grid item assignments. Several properties classify the action by the types of its parent,
 * grandparent or great-grandparent node. NeedSetRowPositionSubrutine combines such a check with
 * the Confirm setting and a flag on the enclosing grid. Results are appended to a caller's
 * StringBuilder or returned as strings.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.DesignerControl;
using Jalnora.SELDAZO.ObjectDesigner.EventBinding.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		#region ActionLogging
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			// Logging is opt-in, so when it is off nothing is written to sb and gridKey is left
			// untouched.
			if (ActivityLogValue != ActivityLogValue.True)
				return;

			// Each key item of the grid becomes one key entry. Items rejected by
			// GetGridKeyItemLogData are skipped, so the logged row may carry fewer keys than the
			// grid has items.
			foreach (IGridItem item in containerGrid.GridItems)
			{
				string name, value;
				if (!GetGridKeyItemLogData(item, out name, out value))
					continue;

				gridKey.AddKey(name, value, Utils.Tokenize(item));
			}
			// The row is appended after the loop so that it carries every collected key.
			AddActivityLogNewRow(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActionType, gridKey, sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			AttributeNode attNode;
			VariableNode varNode;
			SDTVariableNode sdtNode;
			name = value = null;
			// Only key items identify a row, so any non-key item yields false with both outputs
			// left null.
			if (!item.IsKey)
				return false;
			// For attributes and plain variables, the log name and the value expression are both
			// the node name.
			if (item is AttributeNode && (attNode = (AttributeNode)item) != null)
			{
				name = attNode.Name;
				value = attNode.Name;
				return true;
			}
			if (item is VariableNode && (varNode = (VariableNode)item) != null)
			{
				name = varNode.Name;
				value = varNode.Name;
				return true;
			}
			if (item is SDTVariableNode && (sdtNode = (SDTVariableNode)item) != null)
			{
				// For SDT items the key is named after the SDT node, and the value depends on how
				// rows are selected.
				name = sdtNode.SDTNode.Name;
				if (RowSelection == RowSelectionEnum.Single)
				{
					value = sdtNode.Name;
					return true;
				}
				if (RowSelection == RowSelectionEnum.Multiple)
				{
					// With multiple selection the value is the selection variable's name with a
					// leading "&". For a selection variable named Sel, the value is "&Sel".
					value = "&" + sdtNode.GridRowSelectionVariableName;
					return true;
				}
			}
			// Reached for an SDT item with a row selection other than Single or Multiple, or for
			// an item of any other node type.
			return false;
		}
		#endregion
	}

	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			// The search starts at the parent, so a node that is itself a grid is not returned.
			// The result is null when no ancestor is a grid.
			BaseDesignerNode parent = node.Parent;
			while (parent != null)
			{
				if (parent is BaseGridNode)
					break;
				parent = parent.Parent;
			}
			return parent as BaseGridNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Accepts an action placed directly in a grid's actions node, or one placed one
				// level deeper inside an action group.
				return (Parent is ActionsNode && Parent.Parent is BaseGridNode)
					|| (Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// True only for a conditional confirm on an action inside grid columns or a
				// freestyle section, and only when the enclosing grid does not render its
				// initialization while it processes data.
				return (Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent()
					&& !GetParent<BaseGridNode>().RendersInitializationWhenProcessingData);
			}
		}

		private bool InsideActionsNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Parent is ActionsNode || Parent.Parent is ActionsNode;
			}
		}

		protected bool HasSecurityEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Any one of the activity, transaction or entity names is enough to turn security
				// on.
				return (!string.IsNullOrEmpty(ActivityName)
					|| !string.IsNullOrEmpty(TransactionName)
					|| !string.IsNullOrEmpty(EntityName)
					);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal String GenerateSecuritySDTLoadCode()
		{
			StringBuilder sb;
			String actListItem;

			// Without security the method returns null rather than an empty string, so callers
			// must check for null.
			if (HasSecurityEnabled)
			{
				sb = new StringBuilder();

				// The item and list variable names are looked up by id on the root element and
				// prefixed with "&" to form variable references in the emitted lines.
				actListItem = "&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");

				// The lines create a new item, fill its activity fields from this node's settings
				// and the &Pgmname variable, and then add the item to the activity list.
				sb.AppendLine(actListItem + " = new()");
				sb.AppendLine(actListItem + ".Activity.EntityName = !\"" + EntityName + "\"");
				sb.AppendLine(actListItem + ".Activity.TransactionName = !\"" + TransactionName + "\"");
				sb.AppendLine(actListItem + ".Activity.UserActivityType = !\"" + ActivityName + "\"");
				sb.AppendLine(actListItem + ".Activity.PgmName = &Pgmname");
				sb.AppendLine(actListItem + ".Activity.StandardActivityType = K2BStandardActivityType." + StandardActivityType);
				sb.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ".Add(" + actListItem + ")");

				return sb.ToString();
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetStaticItemAssignment(IGridAttributeNode item)
		{
			// The item's variable name is assigned from the "&"-prefixed name that StaticGridItems
			// maps to it. With VarName "A" mapped to "B", the result is "A = &B".
			return item.VarName + " = &" + StaticGridItems[item];
		}
	}
}

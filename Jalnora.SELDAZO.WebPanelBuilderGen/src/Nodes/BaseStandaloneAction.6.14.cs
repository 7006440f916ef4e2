/*
 * Generates code for a standalone action node and decides which generated pieces apply from where
 * the node sits in the designer tree. The properties check the parents (actions node, action
 * group, grid, grid columns, freestyle section) to choose the generated pieces. The helper methods
 * write generated source text into strings or a StringBuilder. The class attributes declare the
 * variables, subroutines, events and control that are produced from templates built on
 * {InternalName}.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		internal bool NeedSetRowPositionSubrutine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// True only when confirmation is conditional, the action sits inside grid columns
				// or a freestyle section, and the enclosing grid does not always need images.
				return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !base.GetParent<BaseGridNode>().NeedsAlwaysImages();
			}
		}

		private bool InsideActionsNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// True when the parent or the grandparent is an ActionsNode; the null-conditional
				// makes a parentless node yield false.
				if (!(this.Parent is ActionsNode))
				{
					return this.Parent?.Parent is ActionsNode;
				}
				return true;
			}
		}

		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Matches an action placed directly in a grid's actions node, or one level deeper
				// inside an action group of that node; any other nesting yields false.
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return true;
				}
				if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode)
				{
					return this.Parent.Parent.Parent is BaseGridNode;
				}
				return false;
			}
		}

		protected bool HasSecurityEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Security counts as enabled when any one of the activity, transaction or entity
				// names is non-empty.
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			// Only the Custom log value produces code; for any other value the builder and grid
			// key stay untouched.
			if (ActivityLogValue == ActivityLogValue.Custom)
			{
				// Every grid item that qualifies as a key adds one name/value entry to the grid
				// key before the log code is generated from it.
				foreach (IGridItem item in containerGrid.GridItems)
				{
					if (GetGridKeyItemLogData(item, out string name, out string value))
					{
						AddGridKeyLogItem(gridKey, name, value, GetGridItemLogType(item));
					}
				}
				GenerateActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetActivityLogModel(this), gridKey, sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			// Outputs start as null so that early false returns leave them null, although the SDT
			// branch sets name before it can return false.
			name = null;
			value = null;
			if (!IsGridKeyItem(item))
			{
				return false;
			}
			// For an attribute, name and value are the same, for example CustomerId and
			// CustomerId; for a variable, the value gets an ampersand, giving &CustomerId.
			if (item is AttributeNode)
			{
				name = GetGridItemName(item);
				value = GetGridItemName(item);
				return true;
			}
			if (item is VariableNode)
			{
				name = GetGridItemName(item);
				value = "&" + GetGridItemName(item);
				return true;
			}
			// For an SDT item, the value depends on row selection: Single uses the item value,
			// Multiple uses the ampersand-prefixed item path, and any other mode rejects the item.
			if (item is SDTVariableNode sDTVariableNode)
			{
				name = GetQualifiedName(GetSdtAttribute(sDTVariableNode));
				if (RowSelection == RowSelectionEnum.Single)
				{
					value = GetSdtItemValue(sDTVariableNode);
					return true;
				}
				if (RowSelection == RowSelectionEnum.Multiple)
				{
					value = "&" + GetSdtItemPath(sDTVariableNode);
					return true;
				}
				return false;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			// The walk starts at the node's parent, so the node itself is never returned. It
			// yields the nearest grid ancestor, or null at the root.
			for (BaseDesignerNode parent = node.Parent; parent != null; parent = parent.Parent)
			{
				if (parent is BaseGridNode result)
				{
					return result;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInitializedInLoadEvent()
		{
			// True when inside grid columns, otherwise true only when inside a freestyle section.
			if (!IsInsideParentType<GridColumnsNode>())
			{
				return IsInsideParentType<FreeStyleSectionNode>();
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateSecuritySDTLoadCode()
		{
			// Returns null rather than an empty string when security is off, so callers must
			// handle null.
			if (!HasSecurityEnabled)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			// The item must be created with new() before its fields are set and is added to the
			// list last. For example, an entity Customer yields the line EntityName = !"Customer".
			string itemVariable = "&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");
			sb.AppendLine(itemVariable + " = new()");
			sb.AppendLine(itemVariable + ".Activity.EntityName = !\"" + EntityName + "\"");
			sb.AppendLine(itemVariable + ".Activity.TransactionName = !\"" + TransactionName + "\"");
			sb.AppendLine(itemVariable + ".Activity.UserActivityType = !\"" + ActivityName + "\"");
			sb.AppendLine(itemVariable + ".Activity.PgmName = &Pgmname");
			sb.AppendLine(itemVariable + ".Activity.StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
			sb.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ".Add(" + itemVariable + ")");
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAttributeAssignment(IGridAttributeNode item)
		{
			// Produces a line of the form expression = &variable, which writes the item's variable
			// back into its grid attribute.
			return GetAttributeExpression(GetGridAttribute(item), GetPartContext(FormDesignerPart)) + " = &" + GetItemVariableName(item);
		}
	}
}

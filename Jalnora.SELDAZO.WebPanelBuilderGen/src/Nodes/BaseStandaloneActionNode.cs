/*
 * Produces the event code text for a standalone action node. DoUserEvent appends any activity-log
 * statements to the caller's StringBuilder and then a Do call to the user subroutine.
 * GenerateSecuritySDTLoadCode returns statements that fill an activity list item and add it to a
 * list. Logging depends on whether a grid encloses the node, found by walking up the Parent chain,
 * and on the row selection mode. Grid key items are gathered into a GridKey before
 * UpdateLogContents writes the log code, and several properties inspect the parent chain to
 * classify where the action sits.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Linq;
	using System.Xml.Serialization;
	using System.Text;
	using System.CodeDom;

	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Interop;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Artech.Architecture.UI.Framework;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Resolvers;
	using Artech.Genexus.Common.Types;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Common.Helpers;
	using Artech.Common.Controls;
	using Artech.Common.Helpers.Structure;
	using Artech.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Properties = LanviRa.Resources.Properties;
	using Messages = LanviRa.Resources.Messages;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using LanviRa.Utils.UI;
	using LanviRa.Utils;
	using LanviRa.Utils.ActivityLog;
	using LanviRa.Utils.UI;

	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction,
					Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
					IInitialize,
					Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode,
					Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
					Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		/// <summary>
		/// Any log code is appended before the Do line, so the generated event records the activity
		/// before it runs the user subroutine.
		/// </summary>
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode containerGrid = GetContainerGrid(this);

			// Check if log must be generated
			if (containerGrid != null)
			{
				ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
				// None and Single take the same path. Multiple logs only when ActivityLogValue is
				// DEFAULT_AND_USER. Any other mode only raises a warning and appends no log code.
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						{
							LogActionAccess(sb, containerGrid, gridKey);
							break;
						}
					case RowSelectionEnum.Single:
						{
							LogActionAccess(sb, containerGrid, gridKey);
							break;
						}
					case RowSelectionEnum.Multiple:
						{
							if (ActivityLogValue == ActivityLogValue.DEFAULT_AND_USER)
							{
								LogActionAccess(sb, containerGrid, gridKey);
							}
							break;
						}
					default:
						{
							Warn($"Unhandled Row Selection mode in grid {containerGrid.Name}.");
							break;
						}
				}
			}
			else
			{
				// Without a container grid there are no row keys to record, so a fresh empty
				// GridKey is passed.
				UpdateLogContents(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetPropertyUserClass(), new ActivityLog.GridKey(), sb);
			}

			sb.AppendLine($"Do {this.GetInternalName("UserSub")}");
		}

		/// <summary>
		/// Adds one entry to gridKey for each grid item that GetGridKeyItemLogData accepts, then
		/// emits the log code. Nothing is appended unless ActivityLogValue is DEFAULT_AND_USER. The
		/// caller's gridKey is changed in place.
		/// </summary>
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			if (ActivityLogValue != ActivityLogValue.DEFAULT_AND_USER)
			{
				return;
			}
			foreach(IGridItem item in containerGrid.GridItems)
			{
				string itemName;
				string itemValue;
				if(GetGridKeyItemLogData(item, out itemName, out itemValue))
				{
					gridKey.Set(itemName, itemValue, item.VariableName); 
				}
			}
			UpdateLogContents(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetPropertyUserClass(), gridKey, sb);
		}

		/// <summary>
		/// Returns true with a log name and a value expression in the generated language. Otherwise
		/// it returns false with both outputs null, and the item is skipped. Example: with default
		/// items off, multiple selection, ActivityLogClass "Log" and an attribute item with
		/// VariableName "Code", name becomes Log.Code and value becomes &amp;Code.
		/// </summary>
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;
			// With default items, an item counts only if it yields a public code and is either an
			// SDT variable or an attribute.
			if (ActivityLogDefaultItems)
			{
				string code;
				if (GetAttributeVariablePublicCode(item, out code))
				{
					SDTVariableNode itemSDT = item as SDTVariableNode;
					if (itemSDT != null)
					{
						name = ActivityLogClass + "." + itemSDT.GetInternalName();
						value = $"&{itemSDT.GetActualItemCode()}.{code}";
					}
					else if (item is AttributeNode)
					{
						name = ActivityLogClass + "." + item.VariableName;
						value = $"&{item.VariableName}";
					}
					else
					{
						name = null;
						value = null;
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				// RowSelection decides this branch, not EffectiveRowSelection. Under single
				// selection the value is qualified by the owning table name.
				if (RowSelection == RowSelectionEnum.Single && item.OwnerAttributesNode != null)
				{
					name = ActivityLogClass + "." + item.VariableName;
					value = $"&{item.VariableName}.{item.OwnerAttributesNode.GetTableName()}";
				}
				else if (RowSelection == RowSelectionEnum.Multiple && item is AttributeNode)
				{
					name = ActivityLogClass + "." + item.VariableName;
					value = $"&{item.VariableName}";
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The walk starts at the node's parent, so the node itself is never returned even if it is
		/// a grid. At the root the result is null. Each parent is cast to BaseDesignerNode, so a
		/// parent of another type throws InvalidCastException.
		/// </summary>
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			BaseDesignerNode parent = (BaseDesignerNode)node.Parent;
			while (parent != null)
			{
				if (parent is BaseGridNode)
				{
					return parent as BaseGridNode;
				}
				parent = (BaseDesignerNode)parent.Parent;
			}
			return null;
		}
    
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		private bool IsStandaloneActionRelatedToGridOrFreestyle 
		{
			get
			{
				// Accepts two shapes: grid, then actions, then this action; or grid, then actions,
				// then action group, then this action.
				return (Parent is ActionsNode && ((BaseDesignerNode)Parent).Parent is BaseGridNode)
						|| (Parent is ActionGroupNode && ((BaseDesignerNode)Parent).Parent is ActionsNode && ((BaseDesignerNode)((BaseDesignerNode)Parent).Parent).Parent is BaseGridNode);
			}
		}

		internal bool NeedSetRowPositionSubrutine 
		{
			get
			{
				// The && order means the grid lookup and its ShowScrolling check run only after
				// the confirm and placement checks pass.
				return Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional 
						&& IsInitializedInLoadEvent()
						&& !this.GetParent<BaseGridNode>().ShowScrolling;
			}
		}

		private bool InsideActionsNode
		{
			get
			{
				// Matches an action directly under an actions node or one level deeper.
				return Parent is ActionsNode || ((BaseDesignerNode)Parent).Parent is ActionsNode;
			}
		}
    
    	protected bool HasSecurityEnabled
		{
			get
			{
				// A single non-empty name among activity, transaction or entity is enough to turn
				// security on.
				return !string.IsNullOrEmpty(this.ActivityName) || !string.IsNullOrEmpty(this.TransactionName) || !string.IsNullOrEmpty(this.EntityName);
			}
		}
      
		internal string GenerateSecuritySDTLoadCode()
		{
			// When security is off the result is null, not an empty string.
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();
				// Every statement uses the same list-item variable, and the item is fully set
				// before it is added to the list in the last line.
				string actvar = "&" + FormDesignerPart.RootElement.GetInternalName("ActivityListItem");

				// Each statement is appended on its own line, so the caller receives one
				// generated statement per line.
				sb.AppendLine($"{actvar} = new()");
				sb.AppendLine($"{actvar}.Activity.EntityName = !\"{EntityName}\"");
				sb.AppendLine($"{actvar}.Activity.TransactionName = !\"{TransactionName}\"");
				sb.AppendLine($"{actvar}.Activity.UserActivityType = !\"{ActivityName}\"");
				sb.AppendLine($"{actvar}.Activity.PgmName = &Pgmname");
				// StandardActivityType is written by name as an enum member reference in the
				// generated code.
				sb.AppendLine($"{actvar}.Activity.StandardActivityType = SELDAZOStandardActivityType.{StandardActivityType}");
				sb.AppendLine("&" + FormDesignerPart.RootElement.GetInternalName("ActivityList") + ".Add(" + actvar + ")");

				return sb.ToString();
			}
			return null;
		}

	}
}

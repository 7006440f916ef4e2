/*
 * Generates code text for an action node. When activity logging is enabled, it collects the
 * table-key items of the enclosing grid into a grid key. It then passes that key and the log
 * settings to GenerateActivityLogSetData, writing into the caller's StringBuilder. Several
 * properties place the action in the node tree by checking one to three parent levels.
 * NeedSetRowPositionSubrutine combines that placement with the Confirm setting and the grid's
 * row-position availability. When an activity, transaction or entity name is set,
 * GenerateSecuritySDTLoadCode emits lines that build an activity list item and add it to the list
 * variable.
 */
using System;
using System.Text;
using System.Linq;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Imported, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.InternalEvent, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.CalledSubrutine, MethodVisibilityType_Enum.Declared, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.CalledSubrutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.InternalEvent, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.CalledSubrutine, MethodVisibilityType_Enum.Declared, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			// With logging off, neither gridKey nor sb is touched.
			if (ActivityLogValue != ActivityLogValue.Enabled)
				return;

			// get the key from grid attributes
			foreach (IGridItem item in containerGrid.GridItems)
			{
				string name;
				string value;

				// Items that are not table keys for the selected line, or are of an unhandled
				// kind, add nothing to the key.
				if (!GetGridKeyItemLogData(item, out name, out value))
					continue;

				gridKey.AddItem(name, value, item);
			}

			GenerateActivityLogSetData(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this, gridKey, sb);
		}

		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			// Both outs are set first because several paths below return false early.
			name = null;
			value = null;

			if (!IsTableKeyAttributeForSelectedLine(item))
				return false;

			switch (item)
			{
				case AttributeNode attribute:
					name = attribute.ID;
					value = attribute.ID;
					break;
				case VariableNode variable:
					name = variable.Name;
					value = variable.Name;
					break;
				case SDTVariableNode sdtVariable:
					name = sdtVariable.GetL10NVariableValue();
					// For an SDT variable, the logged value depends on the selection mode. Single
					// selection uses its ID, while multiple selection uses a variable reference,
					// so a variable named Rows yields &Rows. Any other mode drops the item.
					switch (RowSelection)
					{
						case RowSelectionEnum.Single:
							value = sdtVariable.ID;
							break;
						case RowSelectionEnum.Multiple:
							value = "&" + sdtVariable.Name;
							break;
						default:
							return false;
					}
					break;
				default:
					return false;
			}

			return true;
		}

		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			// The search starts at the parent, so the node itself is never returned even if it is
			// a grid. The result is null when no ancestor is a grid, and the cast throws if an
			// ancestor is not a BaseDesignerNode.
			BaseDesignerNode parent = (BaseDesignerNode)node.Parent;

			while ((parent != null) && !(parent is BaseGridNode))
			{
				parent = (BaseDesignerNode)parent.Parent;
			}

			return parent as BaseGridNode;
		}

		//This method returns true when the ActionN is done inside GridColumns/FreeStyleSection.
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				BaseGridNode grid = null;
				// Only two layouts count: the action is inside a group under an actions node whose
				// parent is a grid, or it sits directly under an actions node whose parent is a
				// grid.
				if (Parent is ActionGroupNode && Parent.Parent is ActionsNode)
				{
					grid = Parent.Parent.Parent as BaseGridNode;
				}
				else if (Parent is ActionsNode)
				{
					grid = Parent.Parent as BaseGridNode;
				}
				
				return grid != null;
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			get
			{
				// The operands short-circuit, so GetParent is dereferenced only for conditional
				// confirmation inside grid columns or a free style section. At that point a grid
				// ancestor is expected.
				return
					(Confirm == PropertyDefinitions.ConfirmTypeEnum.Conditional) &&
					IsInitializedInLoadEvent() &&
					!GetParent<BaseGridNode>().IsGridRowPositionAvailable;
			}
		}

		private bool InsideActionsNode
		{
			get
			{
				// Parent.Parent is read whenever Parent is not an ActionsNode, so Parent must be
				// non-null here.
				return Parent is ActionsNode || Parent.Parent is ActionsNode;
			}
		}

		protected bool HasSecurityEnabled
		{
			get
			{
				// Any single non-empty name is enough to enable security.
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}

		internal string GenerateSecuritySDTLoadCode()
		{
			// Null, not an empty string, tells callers there is no security code to emit.
			if (!HasSecurityEnabled)
				return null;

			StringBuilder sb = new StringBuilder();

			string item = "&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");
			sb.AppendLine($"{item} = new()");
			// All three name lines are written even when some names are empty, since only one
			// needs to be set.
			sb.AppendLine($"{item}.Activity.EntityName = !\"{EntityName}\"");
			sb.AppendLine($"{item}.Activity.TransactionName = !\"{TransactionName}\"");
			sb.AppendLine($"{item}.Activity.UserActivityType = !\"{ActivityName}\"");
			sb.AppendLine($"{item}.Activity.PgmName = &Pgmname");
			sb.AppendLine($"{item}.Activity.StandardActivityType = SELDAZOStandardActivityType.{StandardActivityType}");
			sb.AppendLine($"&{FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList")}.Add({item})");

			return sb.ToString();
		}

		#region Events

		private string GetAttributeToVariableAssignment(IGridAttributeNode item)
		{
			// The result has the form of the attribute's localized variable name, then " = &",
			// then the item's variable name.
			return item.Attribute.GetL10NVariableValue(FormDesignerPart.Model) + " = &" + item.VariableName;
		}

		#endregion
	}
}

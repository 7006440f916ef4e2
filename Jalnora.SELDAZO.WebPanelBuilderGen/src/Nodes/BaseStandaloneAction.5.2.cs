/*
 * Builds code text for a standalone action node in the designer tree: activity-log calls keyed by
 * the key items of the enclosing grid, lines that fill and register an activity-list item for
 * security, and equality conditions for grid attributes. It walks Parent links to decide where the
 * action sits (directly or through an action group under an actions node, under grid columns,
 * under a free-style section) and combines that placement with the Confirm setting to decide
 * whether a row-position subroutine is needed.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Resolvers;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.PropertyDefinitions;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
	using LanviRa.Utils;
	using LanviRa.Resources;

	[ControlDef("ActionControl", ControlType_Enum.ControlContainer, ControlVisibilityType_Enum.Protected,
		 "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.External, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.External, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		/// <summary>
		/// Performs the log action.
		/// </summary>
		/// <param name="sb">Stringbuilder.</param>
		/// <param name="containerGrid">Grid that contains the action.</param>
		/// <param name="gridKey">Grid key.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			// Only text-mode activity logging emits anything; in any other mode sb is left
			// unchanged and gridKey gets no keys.
			if (this.ActivityLogValue != ActivityLogValue.Text)
				return;

			foreach (IGridItem item in containerGrid.GridItems)
			{
				string name, value;

				// Items that are not keys, or are of an unhandled kind, are skipped, so gridKey
				// collects only key columns before the log procedure code is written into sb.
				if (!this.GetGridKeyItemLogData(item, out name, out value))
					continue;

				gridKey.AddKey(name, value, item.DataType);
			}

			ActivityLog.ToProcedureLog(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.FormDesignerPart, gridKey, sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			AttributeNode attItem;
			VariableNode varItem;
			SDTVariableNode sdtItem;
			name = null;
			value = null;
			if (!item.IsKey)
				return false;

			// For an attribute, the logged name and value are both the attribute name.
			if ((attItem = item as AttributeNode) != null)
			{
				name = attItem.Name;
				value = attItem.Name;
				return true;
			}
			if ((varItem = item as VariableNode) != null)
			{
				// A variable uses its property text for both name and value.
				name = varItem.GetPropertyValueAsText();
				value = varItem.GetPropertyValueAsText();
				return true;
			}
			if ((sdtItem = item as SDTVariableNode) != null)
			{
				// The name joins PrimaryKey and DataType, so "Id" and "Customer" give
				// "IdCustomer".
				name = sdtItem.PrimaryKey + sdtItem.DataType;
				if (this.RowSelection == RowSelectionEnum.Single)
				{
					value = sdtItem.Reference;
					return true;
				}
				// Multiple selection logs the SDT variable itself, such as "&Customer"; any other
				// selection mode excludes the item.
				if (this.RowSelection == RowSelectionEnum.Multiple)
				{
					value = "&" + sdtItem.DataType;
					return true;
				}
				return false;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			// Starts from the parent, so the node itself is never returned even if it is a grid;
			// the result is null when no ancestor is a grid.
			BaseDesignerNode iter = (BaseDesignerNode)node.Parent;

			while (iter != null && !(iter is BaseGridNode))
				iter = (BaseDesignerNode)iter.Parent;

			return iter as BaseGridNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInitializedInLoadEvent()
		{
			// True when the action is nested anywhere under grid columns or a free-style section.
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The action may sit directly under an actions node or inside an action group
				// within one; in both cases the grid must be that actions node's direct parent.
				if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode)
					return this.Parent.Parent.Parent is BaseGridNode;
				else if (this.Parent is ActionsNode)
					return this.Parent.Parent is BaseGridNode;

				return false;
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// All three must hold: conditional confirmation, placement under grid columns or a
				// free-style section, and an enclosing grid that does not already need
				// row-selection setup.
				return this.Confirm == ConfirmTypeEnum.Conditional && this.IsInitializedInLoadEvent() && !this.GetParent<BaseGridNode>().NeedSetOfRowSelection;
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateSecuritySDTLoadCode()
		{
			// Returns null rather than an empty string when security is off.
			if (!this.Security)
				return null;

			StringBuilder sb = new StringBuilder();
			// b is the ActivityListItem variable reference; it is created first, its Activity
			// fields are filled, and it is then added to the ActivityList variable, so the new()
			// line must come before the assignments.
			string b = "&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");
			sb.AppendLine(b + " = new()");
			sb.AppendLine(b + ".Activity.EntityName = !\"" + this.EntityName + "\"");
			sb.AppendLine(b + ".Activity.TransactionName = !\"" + this.TransactionName + "\"");
			sb.AppendLine(b + ".Activity.UserActivityType = !\"" + this.ActivityName + "\"");
			sb.AppendLine(b + ".Activity.PgmName = &Pgmname");
			sb.AppendLine(string.Format("{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{1}", b, this.StandardActivityType));
			sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ".Add(" + b + ")");
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string AttributeEquality(IGridAttributeNode item)
		{
			// Produces a condition of the form "<loop attribute> = &<item reference>".
			return this.GetAttributeNameForLoop(item) + " = &" + this.GetReferenceForGridItem(item);
		}
	}
}

/*
 * Builds the activity-log and security text that a standalone action emits when it sits inside a
 * grid. LogActionAccess walks the enclosing grid's items, asks GetGridKeyItemLogData to turn each
 * key item into a name/value pair, collects them in the grid key and hands everything to
 * ActivityLog to append a log line. The placement properties check the parent chain to decide
 * whether the action belongs to a grid, an Actions node or a load-event context.
 * GenerateSecuritySDTLoadCode writes the lines that fill an activity item and add it to the
 * activity list.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Artech.Common.Framework;
using Artech.Core.UI;
using Artech.Common.Controls;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyGridViews;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.Procedure;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.WorkingWithVariables;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.WebBlocks;
using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using WebPanelTypeEnum = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.EnumHelper.WebPanelType;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI.PropertiesDefinitions;
using LanviRa.Utils.UI.PropertiesDefinitions.PropertyConstraints;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Visible, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			// Only the Log setting produces output; otherwise neither sb nor gridKey is touched.
			if (ActivityLogValue == ActivityLogValue.Log)
			{
				using (IEnumerator<IGridItem> gridItems = containerGrid.GridItems.GetEnumerator())
				{
					string name, value;

					while (gridItems.MoveNext())
					{
						IGridItem temp;
						// Items that are not keys or are of an unsupported kind are skipped. For
						// example, a key variable named CustomerId is added with name "CustomerId"
						// and value "&CustomerId".
						if (GetGridKeyItemLogData(gridItems.Current, out name, out value))
						{
							temp = gridItems.Current;

							gridKey.Add(name, value, temp);
						}
					}
				}
				// This runs even when no grid item qualified, so the log line is written with an
				// empty key.
				ActivityLog.GetLineForGridWrite(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this, gridKey, sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;

			// On false, both outputs stay null and the caller ignores the item.
			if (!item.IsKey)
				return false;

			// An attribute is logged by its bare name, while a variable is written as a reference
			// with the '&' prefix.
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
				SDTVariableNode varNode = (SDTVariableNode)item;

				name = varNode.Name;

				// Single selection logs the SDT member through its full name, and multiple
				// selection logs the whole SDT variable. Any other selection mode excludes the
				// item.
				if (this.RowSelection == RowSelectionEnum.Single)
					value = varNode.GetFullName();
				else if (this.RowSelection == RowSelectionEnum.Multiple)
					value = "&" + varNode.Name;
				else
					return false;
			}
			else
				return false;

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			// The search starts at the parent, so a node that is itself a grid is not returned.
			// The nearest grid ancestor wins, and null means no grid encloses the node.
			BaseDesignerNode parent = node.Parent;

			while (parent != null)
			{
				if (parent is BaseGridNode)
					return parent as BaseGridNode;
				else
					parent = parent.Parent;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInitializedInLoadEvent()
		{
			// True when the action sits under grid columns or a free-style section, the two
			// contexts named here as load-event initialized.
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Indica si la acción estándar actual se encuentra dentro de un nodo de tipo Actions o está
		/// relacionada con una grilla o freestyle
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Two shapes qualify: Actions directly under a grid, or an ActionGroup inside
				// Actions under a grid.
				return (Parent is ActionsNode && Parent.Parent is BaseGridNode) ||
						(Parent is ActionGroupNode && Parent.Parent is ActionsNode &&
						Parent.Parent.Parent is BaseGridNode);
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Because of short-circuiting, GetParent<BaseGridNode>() is reached only for
				// conditional confirmation inside grid columns or a free-style section.
				return Confirm == ConfirmTypeEnum.Conditional && this.IsInitializedInLoadEvent() && !GetParent<BaseGridNode>().IsSkipAllowed;
			}
		}

		/// <summary>
		/// Indica si la acción estándar considerada se encuentra dentro de un nodo Actions.
		/// </summary>
		private bool InsideActionsNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// This covers both a direct Actions parent and a grandparent, such as an action
				// inside a group.
				return Parent is ActionsNode || this.Parent.Parent is ActionsNode;
			}
		}

		protected bool HasSecurityEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Any one non-empty name among activity, transaction or entity is enough to enable
				// security.
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateSecuritySDTLoadCode()
		{
			StringBuilder sb = null;
			string sdtActivity = null;

			// When security is off, the result is null rather than an empty string.
			if (HasSecurityEnabled)
			{
				sb = new StringBuilder();
				// The variable name is resolved by id on the form's root element, and the '&'
				// prefix makes it a variable reference in the generated code.
				sdtActivity = "&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");
				sb.AppendLine(sdtActivity + " = new()");
			
				// Values are inserted verbatim inside !"…". For example, EntityName Customer
				// yields `&Item.Activity.EntityName = !"Customer"` when the resolved name is Item.
				sb.AppendLine($"{sdtActivity}.Activity.EntityName = !\"{EntityName}\"");
				sb.AppendLine($"{sdtActivity}.Activity.TransactionName = !\"{TransactionName}\"");
				sb.AppendLine($"{sdtActivity}.Activity.UserActivityType = !\"{ActivityName}\"");
				sb.AppendLine($"{sdtActivity}.Activity.PgmName = &Pgmname");
				sb.AppendLine($"{sdtActivity}.Activity.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
				// The filled item is appended to the activity-list variable, so repeated loads
				// accumulate entries.
				sb.AppendLine($"{"&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList")}.Add({sdtActivity})");
				return sb.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAttributeVariableAssignment(IGridAttributeNode item)
		{
			// This produces "<attribute full variable name> = &<item variable name>" and relies on
			// GetAttribute() returning an AttributeNode.
			return ((AttributeNode)item.GetAttribute()).FullVariableName + " = &" + item.VariableName;
		}
	}
#pragma warning restore CS0618
}

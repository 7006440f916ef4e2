/*
 * Generates the code for a standalone action node. The main output is the user event body, which
 * holds activity-log statements and ends with a call to the action's user subroutine. How that
 * body is built depends on whether the action sits under a grid and on that grid's effective row
 * selection mode. Helper members walk the parent chain to find the enclosing grid, pick the key
 * grid items to log, and decide whether a conditional-confirm row-position subroutine is needed. A
 * separate method emits the statements that fill a security activity item and add it to an
 * activity list.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.ServiceLocation;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.SDT;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, parseExpression: "&{InternalName}_Action.Click", skipWhenAction: true)]
	[VariableDef("Activity")]
	[VariableDef("Action", visibility: VariableVisibilityType_Enum.Protected, parseName: "{InternalName}_Action", isUnique: true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, parseExpression: @"'U_ConfirmNo({InternalName})'", skipWhenAction: false)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, parseExpression: @"'E_SetRowPosition({InternalName})'", skipWhenAction: true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, parseExpression: @"'E_{InternalName}'", skipWhenAction: true)]
	[MethodDef("UserSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, parseExpression: @"'U_{InternalName}'", skipWhenAction: false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Methods
		/// <summary>
		/// Appends the event body to sb. Outside any grid, logging uses an empty grid key. Inside a
		/// grid, the effective row selection picks the shape. None logs directly. Single wraps the
		/// logging between the begin and end single-row selection code. Multiple writes output only
		/// when logging is AddByUser: a log header, the row selection block with one item per key
		/// grid item, then a save.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode containerGrid;
			ActivityLog.GridKey gridKey;

			containerGrid = GetContainerGrid(this);

			if (containerGrid == null)
			{
				ActivityLog.GenerateLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, ActivityLog.GridKey.Empty, sb);
			}
			else
			{
				gridKey = new ActivityLog.GridKey();

				RowSelectionEnum rowSelection = EffectiveRowSelection();

				switch (rowSelection)
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, containerGrid, gridKey);
						break;
					case RowSelectionEnum.Single:
						SingleRowSelection(containerGrid, sb);
						LogActionAccess(sb, containerGrid, gridKey);
						EndSingleRowSelection(containerGrid, sb);
						break;
					case RowSelectionEnum.Multiple:
						// With Multiple selection and any other log mode, nothing is emitted here,
						// so only the final Do call is written.
						if (ActivityLogValue == ActivityLogValue.AddByUser)
						{
							ActivityLog.GenerateLogHeaderCode(ActivityLogDefaultItems, InternalName, ActivityLog.LogVariableName, null, sb);
							MultipleRowSelection(containerGrid, sb);

							foreach (IGridItem item in containerGrid.GridItems)
							{
								if (GetGridKeyItemLogData(item, out string name, out string value)
									&& ActivityLog.GetExpressionToLog(item.TypedObject, name, value, out ValueTuple<string, string> itemToLog))
								{
									ActivityLog.AddItem(itemToLog.Item1, itemToLog.Item2, sb);
								}
							}

							ActivityLog.GenerateGridItemsLog(ActivityLogItems, sb);
							EndMultipleRowSelection(containerGrid, sb);
							// The save is emitted after the multiple-selection block is closed, so
							// it appears once, outside that block.
							ActivityLog.GenerateSaveLogCode(ActivityLog.LogItemsVariableName, ActivityLogClass, sb);
						}
						break;
					default:
						// An unknown mode records an error, but the Do call below is still
						// appended.
						AddError($"Unhandled Row Selection mode in grid {containerGrid.Name}.");
						break;
				}
			}

			// Every path, including the error path, ends with the call to the subroutine named by
			// the UserSub property.
			AddToBuilder(sb, $"Do {GetPropertyValueAsString("UserSub")}");
		}
		/// <summary>
		/// Emits nothing unless logging is AddByUser. Otherwise it adds every loggable key item of
		/// the grid to gridKey and then generates the log code with that key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			if (ActivityLogValue == ActivityLogValue.AddByUser)
			{
				foreach (IGridItem item in containerGrid.GridItems)
				{
					if (GetGridKeyItemLogData(item, out string name, out string value))
					{
						gridKey.Add(name, value, item.TypedObject);
					}
				}
				ActivityLog.GenerateLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, gridKey, sb);
			}
		}
		/// <summary>
		/// Returns false for non-key items and for item types other than attribute, variable and
		/// SDT variable nodes. Attributes and variables use their own name as both name and value.
		/// SDT variables use the underlying variable's name as the name. The value follows
		/// RowSelection rather than the effective mode: Single gives the node name, Multiple gives
		/// "&amp;" plus the parsed name (parsed name Items gives "&amp;Items"), and any other mode
		/// returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			AttributeNode attNode;
			VariableNode varNode;
			SDTVariableNode sdtNode;
			name = null;
			value = null;

			if (!item.IsKey)
				return false;

			if ((attNode = item as AttributeNode) != null)
			{
				name = attNode.Name;
				value = attNode.Name;
				return true;
			}
			else if ((varNode = item as VariableNode) != null)
			{
				name = varNode.Name;
				value = varNode.Name;
				return true;
			}
			else if ((sdtNode = item as SDTVariableNode) != null)
			{
				name = sdtNode.Variable.Name;
				if (RowSelection == RowSelectionEnum.Single)
				{
					value = sdtNode.Name;
					return true;
				}
				else if (RowSelection == RowSelectionEnum.Multiple)
				{
					value = $"&{sdtNode.ParsedVariableName}";
					return true;
				}
				else
					return false;
			}
			else
				return false;
		}

		/// <summary>
		/// Starts at the parent, so the node itself is never returned even when it is a grid.
		/// Returns the nearest grid ancestor, or null once the root is passed. Each parent is cast
		/// to BaseDesignerNode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			BaseDesignerNode currentParent;

			currentParent = (BaseDesignerNode)node.Parent;

			while (currentParent != null)
			{
				if (currentParent is BaseGridNode grid)
					return grid;
				else
					currentParent = (BaseDesignerNode)currentParent.Parent;
			}
			return null;
		}
		/// <summary>
		/// True when the action lies anywhere under grid columns or a free-style section.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>()
				|| IsInsideParentType<FreeStyleSectionNode>();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Matches only two shapes: the action directly in a grid's ActionsNode, or in an
		/// ActionGroupNode inside that ActionsNode. Deeper nesting gives false.
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
					return true;

				if (Parent is ActionGroupNode && Parent.Parent is ActionsNode)
					return Parent.Parent.Parent is BaseGridNode;

				return false;
			}
		}
		/// <summary>
		/// All three conditions must hold: conditional confirm, placement under grid columns or a
		/// free-style section, and at least one non-neutral property on the enclosing grid.
		/// </summary>
		internal bool NeedSetRowPositionSubrutine
		{
			get
			{
				return Confirm == ConfirmTypeEnum.Conditional
						&& this.IsInitializedInLoadEvent()
						&& !AllPropertiesAreNeutral(GetParent<BaseGridNode>());
			}
		}
		/// <summary>
		/// Looks only at the parent and the grandparent.
		/// </summary>
		private bool InsideActionsNode
		{
			get { return Parent as ActionsNode != null || Parent.Parent as ActionsNode != null; }
		}

		/// <summary>
		/// Any one of the three names being non-empty turns on security code generation.
		/// </summary>
		protected bool HasSecurityEnabled => !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
		#endregion

		#region Code generation
		/// <summary>
		/// Returns null when security is off. Otherwise it returns one statement per line: the item
		/// is created, the three names are set as !-prefixed string literals, the program name and
		/// the standard activity type are set, and the item is added to the activity list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateSecuritySDTLoadCode()
		{
			StringBuilder builder;
			string prefix;

			if (this.HasSecurityEnabled)
			{
				builder = new StringBuilder();
				prefix = "&" + base.FormDesignerPart.ObjectDescriptor.GetVariableName("ActivityListItem");

				AddToBuilder(builder, prefix + " = new()");
				AddToBuilder(builder, prefix + ".Activity.EntityName = !\"" + this.EntityName + "\"");
				AddToBuilder(builder, prefix + ".Activity.TransactionName = !\"" + this.TransactionName + "\"");
				AddToBuilder(builder, prefix + ".Activity.UserActivityType = !\"" + this.ActivityName + "\"");
				AddToBuilder(builder, prefix + ".Activity.PgmName = &Pgmname");
				AddToBuilder(builder, prefix + ".Activity.StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
				AddToBuilder(builder, "&" + base.FormDesignerPart.ObjectDescriptor.GetVariableName("ActivityList") + ".Add(" + prefix + ")");
				return builder.ToString();
			}

			return null;
		}

		#endregion
	}
}

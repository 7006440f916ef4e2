/*
 * Generates event source text for a standalone action node in a web panel designer, chiefly the
 * user event body and the code that loads a security activity item. DoUserEvent walks up to the
 * enclosing grid, if any, and picks its activity-logging code by the grid's row selection mode.
 * GetGridKeyItemLogData turns each key grid item into a name and value pair for logging. Several
 * properties classify where the node sits in the designer tree. Output is either appended to a
 * caller's StringBuilder or returned as a string.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.CodeDom;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Helpers;
	using Artech.Common.Properties;
	using Artech.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Artech.Udm.Framework;
	using System.Diagnostics.CodeAnalysis;
	using System.Diagnostics;
	using System.Drawing.Design;
	using System.Linq;
	using System.Windows.Forms.Design;
	using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
	using Jalnora.SELDAZO.Common.Interop;
	using LanviRa.Utils;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.Common.Resolvers;

	[ControlDef("ActionControl", ControlType_Enum.IS_OBJECT, ControlVisibilityType_Enum.PROTECTED, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.PROTECTED, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.PROCESS, MethodVisibilityType_Enum.PROTECTED, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.PROCESS, MethodVisibilityType_Enum.PROTECTED, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.PUBLIC, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.PUBLIC, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.PROTECTED, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{
			// A null result means no ancestor is a grid, so the else branch logs with an empty
			// GridKey and no grid item data.
			var containerGrid = GetContainerGrid(this);
			if (containerGrid != null)
			{
				var gridKey = new ActivityLog.GridKey();

				// The branch follows EffectiveRowSelection, but GetGridKeyItemLogData separately
				// reads RowSelection for SDT items.
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, containerGrid, gridKey);
						break;

					// The log call sits between the key-fill start and end code, so that the key
					// values are set when the log entry is built.
					case RowSelectionEnum.Single:
						FillGridKey(containerGrid, sb);
						LogActionAccess(sb, containerGrid, gridKey);
						EndFillGridKey(containerGrid, sb);
						break;

					case RowSelectionEnum.Multiple:
						// With any activity log value other than DESIGN, this branch emits
						// nothing, and only the UserSub call below is written.
						if (ActivityLogValue == ActivityLogValue.DESIGN)
						{
							ActivityLog.AppendCallMethodUDPActivitySubCommand(ActivityLogDefaultItems, KBObject, ActivityLog.DefaultActivityListName, null, sb);
							BeginSelectedRowsLoop(containerGrid, sb);

							// These item lines are written inside the selected-rows loop, so each
							// selected row logs its own key values.
							foreach (var i in containerGrid.GridItems)
							{
								if (!GetGridKeyItemLogData(i, out var name, out var value))
								{
									continue;
								}

								if (!ActivityLog.GetExpressionToLog(i.TypedObject, name, value, out var expressionAndValues))
								{
									continue;
								}

								ActivityLog.AppendItem(expressionAndValues.Item1, expressionAndValues.Item2, sb);
							}

							ActivityLog.AppendItems(ActivityLogItems, sb);
							EndSelectedRowsLoop(containerGrid, sb);
							ActivityLog.AppendCallMethodUDPActivityCommand(ActivityLog.DefaultActivityName, ActivityLogClass, sb);
						}
						break;

					default:
						DesignerLog.LogUnexpectedCondition("Unhandled Row Selection mode in grid " + containerGrid.Name + ".");
						break;
				}
			}

			else
			{
				ActivityLog.AppendCallMethodUDPActivitySubCommand(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, new ActivityLog.GridKey(), sb);
			}

			// Every branch, including the unexpected-mode one, ends with this call to the user
			// subroutine.
			sb.AppendLine("Do " + GetMethodName("UserSub"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			// Only DESIGN emits anything here. The gridKey passed in starts empty and is filled
			// with the pairs of the grid's key items.
			if (ActivityLogValue == ActivityLogValue.DESIGN)
			{
				foreach (var item in containerGrid.GridItems)
				{
					if (!GetGridKeyItemLogData(item, out var name, out var value))
					{
						continue;
					}

					gridKey.Add(name, value, item.TypedObject);
				}

				ActivityLog.AppendCallMethodUDPActivitySubCommand(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, gridKey, sb);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			name = null;
			value = null;

			if (!item.IsKey)
			{
				return false;
			}

			if (item is AttributeNode)
			{
				name = item.Name;
				value = item.Name;
			}

			else if (item is VariableNode)
			{
				name = item.Name;
				value = $"&{item.Name}";
			}

			else if (item is SDTVariableNode)
			{
				var sdtVariableNode = (SDTVariableNode)item;
				name = sdtVariableNode.SDTItem.Name;

				// For SDT items the value depends on row selection: Single uses the item's value
				// accessor, Multiple uses "&" plus the variable name, and any other mode skips the
				// item.
				if (RowSelection == RowSelectionEnum.Single)
				{
					value = sdtVariableNode.ValueAccessor;
				}

				else if (RowSelection == RowSelectionEnum.Multiple)
				{
					value = $"&{sdtVariableNode.VariableName}";
				}

				else
				{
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
		/// The search starts at the parent, so the node itself is never returned. The nearest
		/// BaseGridNode ancestor is returned, or null once the root is passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			var nodeParent = node.Parent;
			while (nodeParent != null)
			{
				if (nodeParent is BaseGridNode)
				{
					break;
				}

				nodeParent = nodeParent.Parent;
			}

			return nodeParent as BaseGridNode;
		}

		/// <summary>
		/// True when the node is nested anywhere under grid columns or a free style section.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() 
				|| IsInsideParentType<FreeStyleSectionNode>();
		}
		
		/// <summary>
		/// True when the action's ActionsNode belongs directly to a grid, either as its parent or
		/// reached through an ActionGroupNode parent.
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
				{
					return true;
				}

				return Parent is ActionGroupNode && Parent.Parent is ActionsNode
					&& Parent.Parent.Parent is BaseGridNode;
			}
		}

		/// <summary>
		/// Requires a conditional confirmation and a node placed under grid columns or a free style
		/// section, and excludes free style grids.
		/// </summary>
		internal bool NeedSetRowPositionSubrutine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent()
					&& !(GetParent<BaseGridNode>() is FreeStyleGridNode);
			}
		}

		/// <summary>
		/// True when either the parent or the grandparent is an ActionsNode, which covers actions
		/// inside an action group.
		/// </summary>
		private bool InsideActionsNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Parent is ActionsNode || Parent.Parent is ActionsNode;
			}
		}

		/// <summary>
		/// Any one of activity, transaction or entity name being set turns security on.
		/// </summary>
		protected bool HasSecurityEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}

		/// <summary>
		/// Returns null when security is off. Otherwise it writes lines that create a new
		/// ActivityListItem, set its activity fields, and add it to the ActivityList variable. The
		/// name values are written inside quoted literals exactly as stored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateSecuritySDTLoadCode()
		{
			if (!HasSecurityEnabled)
			{
				return null;
			}

			var code = new StringBuilder();
			var valueAccessor = "&" + BuildValueAccessor(FormDesignerPart.RootElement, "ActivityListItem");

			code.AppendLine(valueAccessor + " = new()");

			code.AppendLine($"{valueAccessor}.Activity.EntityName = !\"{EntityName}\"");
			code.AppendLine($"{valueAccessor}.Activity.TransactionName = !\"{TransactionName}\"");
			code.AppendLine($"{valueAccessor}.Activity.UserActivityType = !\"{ActivityName}\"");
			code.AppendLine($"{valueAccessor}.Activity.PgmName = &Pgmname");
			code.AppendLine($"{valueAccessor}.Activity.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
			
			code.AppendLine("&" + BuildValueAccessor(FormDesignerPart.RootElement, "ActivityList") + $".Add({valueAccessor})");

			return code.ToString();
		}

		/// <summary>
		/// For example, Data.VariableName "V" and Name "Amount" give "V = &amp;Amount".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAttributeDataVariableAssignment(IGridAttributeNode item)
		{
			return item.Data.VariableName + " = &" + item.Name;
		}
	}
}

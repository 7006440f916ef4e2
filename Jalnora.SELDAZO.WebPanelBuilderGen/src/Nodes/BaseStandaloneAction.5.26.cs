/*
 * Builds event code text for a standalone action button and appends it to StringBuilders.
 * DoUserEvent finds the grid that holds the action and writes activity-log and row-index lines
 * based on the grid's effective row selection. Every path ends with a Do call to the user
 * subroutine. GetGridKeyItemLogData turns each grid key column into a name/value pair, which both
 * the inline KeyChangesList lines and LogActionAccess use. The properties classify where the
 * action sits in the designer tree, and GenerateSecuritySDTLoadCode emits lines that build an
 * activity item when any security name is set.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using LanviRa.Utils;
using static LanviRa.Utils.ActivityLog;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Coordinates;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UIComponents;
using Jalnora.SELDAZO.ObjectDesigner.WebFormDesigner;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Needed, "{InternalName}")]
	[VariableDef("Action", VariableVisibilityType_Enum.Needed, "{InternalName}_Action")]
	[VariableDef("Activity")]
	[MethodDef(MethodName = "ClickEvent", Type = MethodType_Enum.Command, Visibility = MethodVisibilityType_Enum.Needed, Name = "&{InternalName}_Action.Click")]
	[MethodDef(MethodName = "UserSub", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Optional, Name = "'U_{InternalName}'", CheckExistence = false)]
	[MethodDef(MethodName = "Event", Type = MethodType_Enum.Command, Visibility = MethodVisibilityType_Enum.Needed, Name = "'E_{InternalName}'")]
	[MethodDef(MethodName = "SetRowPosition", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Needed, Name = "'E_SetRowPosition({InternalName})'")]
	[MethodDef(MethodName = "ConfirmNo", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Optional, Name = "'U_ConfirmNo({InternalName})'", CheckExistence = false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction,IMethodsGenerator, IInitialize
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{   
			BaseGridNode containerGrid;
			GridKey gridKey;

			// The search starts at the action's parent, so the action itself is never returned;
			// null means the action is not inside any grid.
			containerGrid = GetContainerGrid(this);    

			if (containerGrid != null)
			{
				gridKey = new GridKey();

				// The branch is picked by the effective mode, while GetGridKeyItemLogData reads
				// the RowSelection property directly for SDT items.
				RowSelectionEnum RowSel= EffectiveRowSelection();
				switch (RowSel)
				{
					// With no row selection, the only output here is the log, and only when
					// ActivityLogValue is ShowRowsLogged; otherwise nothing comes before the Do
					// line.
					case RowSelectionEnum.None:
						LogActionAccess(sb, containerGrid, gridKey);
						break;
					case RowSelectionEnum.Multiple:
					{
						// Each key item that GetExpressionToLog accepts becomes a
						// KeyChangesList.Add line, and LogActionAccess then collects the same key
						// items into gridKey.
						if (ActivityLogValue == ActivityLogValue.ShowRowsLogged)
						{
							string itemName, itemValue;
							foreach (IGridItem item in containerGrid.GridItems)
							{
								if (GetGridKeyItemLogData(item, out itemName, out itemValue) &&
									LanviRa.Utils.ActivityLog.GetExpressionToLog(item.GetProperty(ActivityLogClassProperty.Instance.Name).ValueList, itemName, itemValue, out (string exp, string value) tuple))
								{
									sb.AppendFormat("&{0}.KeyChangesList.Add({1})", tuple.value, tuple.exp);
									sb.AppendLine();
								}
							}
							LogActionAccess(sb, containerGrid, gridKey);
						}
						// The index lines are written whatever the log setting is, and IndexOf is
						// guarded so it runs only on a non-empty collection; for an
						// SFLNameVariable of Grid1SDT this writes "If &Grid1SDT.Count > 0".
						sb.AppendLine("If &" + this.GetContainerGrid(this).SFLNameVariable + ".Count > 0");
						sb.AppendLine("\t&Index = &" + this.GetContainerGrid(this).SFLNameVariable + ".IndexOf(&" + this.GetContainerGrid(this).SFLNameVariable + ".CurrentItem)");
						sb.AppendLine("EndIf");
						break;
					}
					case RowSelectionEnum.Single:
					{
						sb.AppendLine("If &" + this.GetContainerGrid(this).SFLNameVariable + ".Count > 0");
						sb.AppendLine("\t&Index = &" + this.GetContainerGrid(this).SFLNameVariable + ".IndexOf(&" + this.GetContainerGrid(this).SFLNameVariable + ".CurrentItem)");
						sb.AppendLine("EndIf");
						// In Single mode the index lines come before the log, while in Multiple
						// mode they come after it.
						LogActionAccess(sb, containerGrid, gridKey);
						break;
					}
					default:
						// Any other enum value stops generation with an exception that names the
						// grid.
						throw new System.Exception("Unhandled Row Selection mode in grid " + containerGrid + ".");
				}
			}
			else
			{
				// Outside a grid there are no row keys, so the log call gets a null grid key and
				// is made whatever ActivityLogValue is.
				WriteActionActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetMethod("UserSub"), null, sb);
			}

			// This is emitted on every path that does not throw, after any log lines.
			sb.AppendLine("Do " + this.GetMethod("UserSub"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, GridKey gridKey)
		{
			// gridKey is filled only here, and each caller passes a new GridKey.
			if (ActivityLogValue == ActivityLogValue.ShowRowsLogged)
			{
				string name, value;
				foreach (IGridItem item in containerGrid.GridItems)
				{
					if (GetGridKeyItemLogData(item, out name, out value))
					{
						// The name is wrapped by Expression, while the value is kept as the text
						// built by GetGridKeyItemLogData.
						gridKey.KeyChangesList.Add((Expression(name), value));
					}
				}
				WriteActionActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetMethod("UserSub"), gridKey, sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			// Both outputs are cleared first, so every false return leaves them null.
			name = null;
			value = null;

			if (!IsEffectiveGridKeyItem(item))
				return false;

			AttributeNode att1 = item as AttributeNode;
			if (att1 != null)
			{
				// Attributes are referenced directly, so the name and the value are the same text;
				// variables below get an "&" prefix only on the value.
				name = GridAttNameForEffectiveGridKey(att1);
				value = GridAttNameForEffectiveGridKey(att1);
			}
			else if (item is VariableNode variableNode)
			{
				name = GridAttNameForEffectiveGridKey(variableNode);
				value = "&" + GridAttNameForEffectiveGridKey(variableNode);
			}
			else
			{
				var sdtNode = item as SDTVariableNode;
				if (sdtNode != null)
				{
					name = GridAttNameForEffectiveGridKey(sdtNode);
					// For SDT items, Single uses the control name and Multiple uses the
					// "&"-prefixed SDT variable name; any other mode leaves the item out of the
					// log.
					if (RowSelection == RowSelectionEnum.Single)
						value = ControlName(sdtNode);
					else if (RowSelection == RowSelectionEnum.Multiple)
						value = "&" + XtrCodeSdtVarName(sdtNode);
					else
						return false;
				}
				else
					return false;
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid (BaseDesignerNode node) 
		{
			// Ancestors are checked nearest first, so a nested grid wins over an outer one.
			BaseDesignerNode parentNode = node.Parent;

			while(parentNode != null)
			{
				if(parentNode is BaseGridNode)
					return parentNode as BaseGridNode;
				
				parentNode = parentNode.Parent;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
			bool IsInitializedInLoadEvent() =>
			base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();

		bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// True only when the action sits in the grid's actions node, either directly or
				// through a combo node one level down.
				if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
					return true;
				else if (Parent is ComboNode && Parent.Parent is ActionsNode)
					return (Parent.Parent.Parent is BaseGridNode);

				return false;
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Needs a Conditional confirm, a place in grid columns or a free-style section,
				// and a nearest grid that is not a smooth grid.
				return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !GetParent<BaseGridNode>().IsSmoothGrid;
			}
		}

		bool InsideActionsNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Checks only the parent and the grandparent, not deeper ancestors.
				return  Parent is ActionsNode || Parent.Parent is ActionsNode;
			}
		}

		bool InsideGridColumnsNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Parent is GridColumnsNode || Parent.Parent is GridColumnsNode;
			}
		}

		protected bool HasSecurityEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Any one of the three names being non-empty is enough.
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateSecuritySDTLoadCode(string tabs)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();
				// A web form with smooth UX gives &SecurityActivityListItem; any other form gives
				// &ActivityListItem.
				string activityList = "&" + (this.FormDesignerPart.RootElement.GetFirstChild<WebFormNode>().HasSmoothUX() ? "Security" : "") + "ActivityListItem";
				// Each line starts with CRLF followed by tabs, so with tabs "\t" and no smooth UX
				// the result begins "\r\n\t&ActivityListItem = new()".
				sb.AppendFormat("\r\n{1}{0} = new()", activityList, tabs);
				// The names are written as !"..." literals, so an empty name still produces !"".
				sb.AppendFormat("\r\n{2}{0}.Activity.EntityName = !\"{1}\"", activityList, EntityName, tabs);
				sb.AppendFormat("\r\n{2}{0}.Activity.TransactionName = !\"{1}\"", activityList, TransactionName, tabs);
				sb.AppendFormat("\r\n{2}{0}.Activity.UserActivityType = !\"{1}\"", activityList, ActivityName, tabs);
				sb.AppendFormat("\r\n{1}{0}.Activity.PgmName = &Pgmname", activityList, tabs);
				sb.AppendFormat("\r\n{1}{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{2}", activityList, tabs, StandardActivityType);
				// The item is added to the list last, after all its fields have been set.
				sb.AppendFormat("\r\n{2}&{0}.Add({1})", this.FormDesignerPart.RootElement.GetFirstChild<WebFormNode>().HasSmoothUX() ? "SecurityActivityList" : "ActivityList", activityList, tabs);

				return sb.ToString();
			}
			// Returns null, not an empty string, when no security name is set.
			return null;
		}
	}
}

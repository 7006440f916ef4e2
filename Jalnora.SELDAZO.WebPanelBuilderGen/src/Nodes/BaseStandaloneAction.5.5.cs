/*
 * Builds generator output for a standalone action node in a web panel designer from where the
 * action sits in the node tree and from its settings. The tree helpers walk up Parent links to
 * find an enclosing grid, actions container or load-event context. The activity-log path adds a
 * name and value for each key grid item to ActivityLogItems, then writes the log string into a
 * StringBuilder the caller supplies. Security loading code is produced only when an activity,
 * transaction or entity name is set, and null is returned otherwise.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using Artech.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.ActivityLog;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.EventsHandler;
using LanviRa.Utils.UI.DragAndDrop;
using LanviRa.Resources;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.System, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.ObjectTarget, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.ObjectTarget, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Private methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, GridKey gridKey)
		{
			// Only key items for which GetGridKeyItemLogData returns true are added, and each
			// entry carries the grid that holds the node returned by
			// GetRootTableForKeyItemExternalReference for that item.
			foreach (IGridItem gridItem in containerGrid.GridItems)
			{
				string itemName;
				string itemValue;

				if (GetGridKeyItemLogData(gridItem, out itemName, out itemValue))
				{
					ActivityLogItems.AddIfNotEmptyItemValue(
						itemName,
						itemValue,
						GetContainerGrid(GetRootTableForKeyItemExternalReference(gridItem)));
				}
			}

			// This runs after the loop so that ActivityLogItems already holds the key items when
			// the log string is written into sb.
			ActivityLog.SetActivityLogString(
				ActivityLogClass,
				ActivityLogValue,
				ActivityLogDefaultItems,
				ActivityLogItems,
				Object,
				gridKey,
				sb);
		}

		/// <summary>
		/// Both out values are set to null first so that every false return still leaves them
		/// defined. Attribute and variable nodes use AttName for both the name and the value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			AttributeNode attribute;
			VariableNode variable;
			SDTVariableNode sdtVariable;

			name = null;
			value = null;

			// A non-key item returns false before any type check, so it never reaches the log.
			if (!item.IsKey)
				return false;

			attribute = item as AttributeNode;
			if (attribute != null)
			{
				name = attribute.AttName;
				value = attribute.AttName;
				return true;
			}

			variable = item as VariableNode;
			if (variable != null)
			{
				name = variable.AttName;
				value = variable.AttName;
				return true;
			}

			sdtVariable = item as SDTVariableNode;
			if (sdtVariable != null)
			{
				name = sdtVariable.AttributeName;

				// For a single selected row the value is the full attribute name of the SDT
				// member.
				if (RowSelection == RowSelectionEnum.Single)
				{
					value = sdtVariable.FullAttributeName;
					return true;
				}

				// For multiple selected rows the value refers to the whole variable, so a
				// VariableName of "Rows" gives "&Rows".
				if (RowSelection == RowSelectionEnum.Multiple)
				{
					value = "&" + sdtVariable.VariableName;
					return true;
				}
			}

			// This is also reached by an SDT variable with any other RowSelection, and in that
			// case name has already been set even though the result is false.
			return false;
		}
		#endregion 

		#region Public methods

		/// <summary>
		/// The search starts at node.Parent, so node itself is never returned even when it is a
		/// grid. The result is null when no ancestor is a BaseGridNode.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode ancestor = node.Parent;

			while (ancestor != null && ! (ancestor is BaseGridNode))
			{
				ancestor = ancestor.Parent;
			}

			return ancestor as BaseGridNode;
		}
		#endregion

		#region Private methods
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}
		#endregion 

		#region Internal properties

		/// <summary>
		/// True only for an action placed directly in an ActionsNode under a grid, or in an
		/// ActionGroupNode inside an ActionsNode under a grid. Parent.Parent is read only after a
		/// type check has succeeded.
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (Parent is ActionsNode)
				{
					if (Parent.Parent is BaseGridNode)
						return true;
				}

				if (Parent is ActionGroupNode)
				{
					if (Parent.Parent is ActionsNode)
						return Parent.Parent.Parent is BaseGridNode;
				}
				return false;
			}
		}

		/// <summary>
		/// All three conditions are required. When there is no enclosing grid, GetParent's result
		/// fails the PRGridProNode test, so the last condition holds.
		/// </summary>
		internal bool NeedSetRowPositionSubrutine
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !(GetParent<BaseGridNode>() is PRGridProNode);
			}
		}

		/// <summary>
		/// Parent.Parent is evaluated whenever Parent is not an ActionsNode, so Parent must be
		/// non-null here.
		/// </summary>
		private bool InsideActionsNode
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Parent is ActionsNode || Parent.Parent is ActionsNode;
			}
		}
		/// <summary>
		/// Any one non-empty name among the three enables security.
		/// </summary>
		protected bool HasSecurityEnabled
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}
		#endregion 

		#region Internal Methods

		/// <summary>
		/// The generated lines create a new ActivityListItem instance and fill its Activity fields.
		/// Names are written as "!"-prefixed string literals, so an ActivityName of Update gives
		/// UserActivityType = !"Update". StandardActivityType becomes a member of
		/// K2BStandardActivityType, and the instance is then added to the ActivityList variable.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GenerateSecuritySDTLoadCode()
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();
				string varInstance = "&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem");
				sb.AppendLine(varInstance + " = new()");
				sb.AppendLine(varInstance + ".Activity.UserActivityType = !\"" + ActivityName + "\"");
				sb.AppendLine(varInstance + ".Activity.TransactionName = !\"" + TransactionName + "\"");
				sb.AppendLine(varInstance + ".Activity.EntityName = !\"" + EntityName + "\"");
				sb.AppendLine(varInstance + ".Activity.StandardActivityType = K2BStandardActivityType." + StandardActivityType);
				sb.AppendLine(varInstance + ".Activity.PgmName = &Pgmname");
				sb.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ".Add(" + varInstance + ")");
				return sb.ToString();
			}
			return null;
		}
		#endregion
	}
}

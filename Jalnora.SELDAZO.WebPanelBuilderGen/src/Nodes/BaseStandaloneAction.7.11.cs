/*
 * Generates script text for a standalone action node, appending lines to a StringBuilder.
 * DoUserEvent finds the enclosing grid by walking up the parent chain. With no grid, it writes one
 * activity log entry with an empty key. Otherwise it chooses the row selection mode, wraps the
 * logging inside that mode's begin and end lines, and then emits a Do call to the localized
 * UserSub name. GetGridKeyItemLogData turns each grid item into a name and value pair for the log.
 * GenerateSecuritySDTLoadCode separately builds lines that fill an activity list item from the
 * node's entity, transaction and activity names.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Selectors.Usercontrol;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Framework.Library;
using Jalnora.Common.Framework.Selectors;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Controls;
using Jalnora.Common.Helpers.Generator;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Messages;
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Entities;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.GXparse;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.UI.ControlFactories;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ObjectParts;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Tools;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI.Nodes;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.ModelUI.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper.Mapping;
using Jalnora.SELDAZO.ObjectDesigner.WinFormsMapping.Mapping;
using Jalnora.Common.Controls.Helpers.Binding;
using Jalnora.Common.Controls.Helpers.Factories;
using Jalnora.SELDAZO.Common.UI.MultiControls.MultiControlFactories;
using CommonResources = global::Jalnora.SELDAZO.Common.Properties.Resources;
using GenCommonResources = global::Jalnora.Elderen.Common.Resources;
using Jalnora.Common.Class.Types;
using Jalnora.Common.Properties.Utilities;
using Jalnora.Common.Resources;
using LanviRa.Patterns;
using LanviRa.SourceParser.Code;
using Jalnora.SELDAZO.ObjectDesigner.CodeHelpers.HelpersUtilities;
using PropertiesDefinition = global::LanviRa.Utils.PropertiesDefinition;
using ActivityLog = global::LanviRa.Utils.ActivityLog;
using ActivityLogValue = global::LanviRa.Utils.ActivityLogValue;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Clase base para los nodos
	/// </summary>
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", isLabelName: true)]
	[ControlDef("ActionControl", ControlType_Enum.Datum, ControlVisibilityType_Enum.Protected, "{InternalName}", isLabelName: true)]
	[MethodDef("Event", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Handler, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", isLabelName: true)]
	[MethodDef("UserSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
	[MethodDef("ClickEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Handler, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", isLabelName: true)]
	[MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'")]
	[MethodDef("SetRowPosition", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", isLabelName: true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		#region Methods
		/// <summary>
		/// Emits the code that runs when the action fires, in this order: selection begin, activity
		/// logging, selection end, and last the Do call, which every branch reaches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoUserEvent(StringBuilder sb)
		{
			BaseGridNode containerGrid = GetContainerGrid(this);
			if (containerGrid == null)
			{
				// With no enclosing grid, the entry is written with EmptyGridKey, so no row values
				// reach the log.
				WriteActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, EmptyGridKey, sb);
			}
			else
			{
				// A new key is built on every call, but only LogActionAccess fills it, so only the
				// None and Single modes use it.
				ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
				switch (EffectiveRowSelection())
				{
					case RowSelectionEnum.None:
						LogActionAccess(sb, containerGrid, gridKey);
						break;
					case RowSelectionEnum.Single:
						// Logging is emitted between the single selection begin and end lines, so
						// the row value expressions land inside the selection block.
						WriteSingleSelectionBegin(containerGrid, sb);
						LogActionAccess(sb, containerGrid, gridKey);
						WriteSingleSelectionEnd(containerGrid, sb);
						break;
					case RowSelectionEnum.Multiple:
						// For multiple selection, the header, the per-row items and the footer are
						// written only at the Basic level, while the selection begin and end are
						// written at every level; below Basic, the block is emitted with nothing
						// logged inside it.
						if (ActivityLogValue == ActivityLogValue.Basic)
						{
							WriteActivityLogHeader(ActivityLogDefaultItems, Name, SelectedRowsLogKey, null, sb);
						}
						WriteMultipleSelectionBegin(containerGrid, sb);
						if (ActivityLogValue == ActivityLogValue.Basic)
						{
							foreach (IGridItem gridItem in containerGrid.GridItems)
							{
								// An item is skipped when it is not flagged for logging, is not an
								// attribute, variable or SDT node, or when GetExpressionToLog
								// rejects it.
								if (GetGridKeyItemLogData(gridItem, out string fieldName, out string fieldValue))
								{
									if (ActivityLog.GetExpressionToLog(gridItem.Expression, fieldName, fieldValue, out var t))
									{
										AddActivityLogItem(t.Item1, t.Item2, sb);
									}
								}
							}
							// Pending ActivityLogItems are flushed after the per-row items and
							// still inside the selection block, so they are repeated for each
							// selected row.
							WritePendingActivityLogItems(ActivityLogItems, sb);
						}
						WriteMultipleSelectionEnd(containerGrid, sb);
						if (ActivityLogValue == ActivityLogValue.Basic)
						{
							WriteActivityLogFooter(SelectedRowsLogClass, ActivityLogClass, sb);
						}
						break;
					default:
						// An unknown mode emits no selection or logging code; the Do line below is
						// still written.
						Trace.Fail("Unhandled Row Selection mode in grid " + containerGrid.Name + ".");
						break;
				}
			}
			// This line is written for every path, including the path with no grid and the
			// unknown-mode path.
			WriteLines(sb, "Do " + this.GetLocalizedProperty("UserSub"));
		}

		/// <summary>
		/// At any level other than Basic this emits nothing. At Basic, it gathers a name, value and
		/// expression triple from each loggable grid item into gridKey and writes one entry that
		/// carries them all.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
		{
			if (ActivityLogValue == ActivityLogValue.Basic)
			{
				foreach (var containerGridGridItem in containerGrid.GridItems)
				{
					if (GetGridKeyItemLogData(containerGridGridItem, out string name, out string value))
					{
						gridKey.Add(name, value, containerGridGridItem.Expression);
					}
				}
				WriteActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, gridKey, sb);
			}
		}

		/// <summary>
		/// For an attribute named CustomerId, both name and value are "CustomerId". For a variable
		/// named Total, the value is "&amp;Total". For an SDT item, the name comes from its target
		/// attribute and the value depends on RowSelection, read directly here: Single gives the
		/// full item access, Multiple gives "&amp;" plus the SDT name, and None drops the item.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
		{
			// Both outs are cleared first, so every false return leaves them null.
			name = null;
			value = null;
			//si no esta seteado a generar el activity log, return false
			if (!item.GenerateActivityLog)
				return false;

			if (item is AttributeNode)
			{
				name = item.TargetName;
				value = item.TargetName;
			}
			else if (item is VariableNode)
			{
				name = item.TargetName;
				value = "&" + item.TargetName;
			}
			else if (item is SDTVariableNode sdt)
			{
				name = sdt.TargetAttribute.Name;
				switch (RowSelection)
				{
					case RowSelectionEnum.Single:
						value = sdt.FullItemAccess;
						break;
					case RowSelectionEnum.Multiple:
						value = "&" + sdt.Name;
						break;
					default:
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
		/// The search starts at node.Parent, so the node itself is never returned. It returns null
		/// when no ancestor is a BaseGridNode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetContainerGrid(BaseDesignerNode node)
		{
			BaseDesignerNode auxNode = node.Parent;
			while(auxNode != null && !(auxNode is BaseGridNode))
				auxNode = auxNode.Parent;
			return auxNode as BaseGridNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Two layouts count as grid actions: an action directly in an ActionsNode under a
				// grid, or an action inside an ActionGroupNode that sits in an ActionsNode under a
				// grid.
				if ((Parent is ActionsNode) && (Parent.Parent is BaseGridNode))
					return true;
				//los actions de filtro estan dentro de su grupo
				if ((Parent.Parent is ActionsNode) && (Parent is ActionGroupNode))
				{
					return (Parent.Parent.Parent is BaseGridNode);
				}
				return false;
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// All three conditions must hold: the confirm type is Conditional, the node sits
				// inside grid columns or a free-style section, and the nearest grid is not
				// multi-select.
				return this.Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !this.GetParent<BaseGridNode>().IsMultiSelectGrid;
			}
		}

		private bool InsideActionsNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Only the parent and the grandparent are checked, so deeper nesting does not
				// count.
				return (Parent is ActionsNode) || ((Parent.Parent is ActionsNode));
			}
		}

		private bool InsideGridColumnsNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Parent is GridColumnsNode) || ((Parent.Parent is GridColumnsNode));
			}
		}

		protected bool HasSecurityEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Security is on when any one of the three names is non-empty.
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateSecuritySDTLoadCode()
		{
			// The method returns null rather than an empty string when security is off, so callers
			// must check for null.
			if (!HasSecurityEnabled)
				return null;
			StringBuilder sb = new StringBuilder();
			// The variable name is resolved through the root element, so the generated code uses
			// whatever name the panel assigned.
			string atvItem = "&" + this.FormDesignerPart.RootElement.GetVariableName("ActivityListItem");
			// The item is created, then filled, and only then added to the list; emitting the Add
			// earlier would add it before its fields are set.
			WriteLines(sb, atvItem + " = new()");
			WriteLines(sb, atvItem + ".Activity.EntityName = !\"" + EntityName + "\"");
			WriteLines(sb, atvItem + ".Activity.TransactionName = !\"" + TransactionName + "\"");
			WriteLines(sb, atvItem + ".Activity.UserActivityType = !\"" + ActivityName + "\"");
			WriteLines(sb, atvItem + ".Activity.PgmName = &Pgmname");
			// StandardActivityType is emitted as an enum member name, while the three names above
			// are emitted as quoted literals.
			WriteLines(sb, atvItem + ".Activity.StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType);
			WriteLines(sb, "&" + this.FormDesignerPart.RootElement.GetVariableName("ActivityList") + ".Add(" + atvItem + ")");
			return sb.ToString();
		}

		/// <summary>
		/// The result has the form "access = &amp;name". For example, an access expression A and a
		/// target type attribute B give "A = &amp;B".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetSDTAttributeAssignment(IGridAttributeNode item)
		{
			return GetFullItemAccess(item.SDTTargetAttribute, this.FormDesignerPart.KBObject) + " = &" + item.TargetTypeAttributeName;
		}
		#endregion

	}
}

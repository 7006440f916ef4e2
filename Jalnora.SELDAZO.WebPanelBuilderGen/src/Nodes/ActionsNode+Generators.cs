/*
 * Generates the code and layout for a group of actions. With the gxui render it declares toolbar
 * variables and emits a LoadOptions routine that fills the toolbar structure, wrapping each
 * secured action in a check against a shared activity list. It also emits an ExecuteAction routine
 * that dispatches on the pressed button id. Otherwise child actions are laid out in left and right
 * table cells. Initialize runs LoadOptions before start, and the export action comes from a grid
 * and is cached once built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class ActionsNode
	{
		#region IInitialize Members

		/// <summary>
		/// Contributes code only for BEFORE_START with the gxui render, as a "Do" of the
		/// LoadOptions event, so the toolbar data is filled before the form starts; every other
		/// case yields an empty string.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sbInitialize = new StringBuilder();
			if (event_type == Event_Type.BEFORE_START)
			{

				if (Render == RenderEnum.gxui)
					sbInitialize.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
			}
			return sbInitialize.ToString();
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields nothing unless the render is gxui. The three ids yielded here are the ones
		/// GenerateLoadOptionsCode writes to: one gxuiToolbar holder and two gxuiToolbarItem
		/// variables. The part is expected to belong to a WebPanel, whose Variables and Model are
		/// used.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (Render == RenderEnum.gxui)
			{
				WebPanel wp = varParts.KBObject as WebPanel;

				// A fresh Variable is built for each yield so the three form variables do not
				// share one instance.
				Variable variableAux = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbar", variableAux);
				yield return new FormVariable(variableAux, "ToolbarOptions");

				variableAux = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", variableAux);
				yield return new FormVariable(variableAux, "ToolbarOption");

				variableAux = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", variableAux);
				yield return new FormVariable(variableAux, "MenuOption");
			}
		}
		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Returns an empty string when there are no children. Otherwise it emits one responsive
		/// table row whose left-region cell is always appended before the right-region cell.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{

			StringBuilder format = new StringBuilder();
			if (this.Children.Count() > 0)
			{
				format.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				format.Append(WebLayoutHelper.BeginTableRow());

				AddActionsByRegion("ActionsContainerTableLeft", ref format, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref format, webFormPart, Region_Enum.Right);

				format.Append(WebLayoutHelper.EndTableRow());
				format.Append(WebLayoutHelper.EndTable());
			}

			return format.ToString();
		}

		/// <summary>
		/// Adds a cell holding a nested one-row table only when the region has actions, so an empty
		/// region leaves no markup. Right uses the right container class and any other region gets
		/// the left class. Every child is read as an IWebFormAction to check its Region.
		/// </summary>
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> actionsForRegion = Children.Where(action => (region == (action as IWebFormAction).Region));
			string parentClass = string.Empty;
			parentClass = (region == Region_Enum.Right) ? "K2BTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
			if (actionsForRegion.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), parentClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in actionsForRegion)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		/// <summary>
		/// A grid set through DummyActionsGridNode takes precedence over a GridNode parent. Returns
		/// null when neither exists or the grid reports no export. The first ExportAction built is
		/// stored in _exportAction, so later calls return that same instance with the spreadsheet
		/// and grid captured at that time.
		/// </summary>
		public IWebFormAction ExportAction()
		{
			GridNode actionsNode = null;
			if (this._dummyActionsGridNode != null)
			{
				actionsNode = _dummyActionsGridNode;
			}
			else if (this.Parent is GridNode)
			{
				actionsNode = this.Parent as GridNode;
			}
			if (actionsNode?.ShouldGenerateExport() == true)
			{
				if (_exportAction == null)
					_exportAction = new ExportAction((actionsNode.ExportGenerator as ExportGenerator).ExportSpreadSheet, actionsNode);
				return _exportAction;
			}

			return null;
		}

		/// <summary>
		/// Checks the ActionNode children first and then the export action, comparing Position by
		/// exact string equality.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			foreach (ActionNode action in this.Actions)
			{
				if (action.Position == region)
					return true;
			}
			if (ExportAction() != null && ExportAction().Position == region)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region Actions

		/// <summary>
		/// Appends one toolbar item. When the action returns non-null security code, that code goes
		/// into securityChecksb and the item is wrapped in an If on ActivityList.Item(index). The
		/// index advances only for secured actions. For example, before=3 on a secured action
		/// writes Item(3) and sets after=4, while an unsecured action leaves after=3.
		/// </summary>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			String actionCheckSecurityCode = ac.GenerateSecuritySDTLoadCode("");

			bool actionHasSecurity = actionCheckSecurityCode != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (actionHasSecurity)
			{
				securityChecksb.Append("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", actionCheckSecurityCode);

				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
				// Only the lines inside the If get the extra tab; the closing EndIf stays at the
				// original indentation.
				tabs = tabs + "\t";
			}
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", this.GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);
			}
			// true puts the item straight on the toolbar's Buttons; false adds it to the Items of
			// the MenuOption that the caller is currently building for a combo.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("MenuOption"), tabs);
			}

			if (actionHasSecurity)
			{
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}

		}
		/// <summary>
		/// Builds one Case per element matched by ".//Action", comparing the toolbar's
		/// ButtonPressedId with the action's internal name. That path also reaches actions nested
		/// inside combos, which are shown as menu items. Returns null when the render is not gxui.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Do Case\n");
				foreach (ActionNode action in this.SelectElements(".//Action"))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", this.GetControlNameFromId("ActionsToolbar"), action.InternalName);
					sb.Append(action.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.AppendFormat("Endcase\n");
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Uses two buffers: security checks and the authorization call go first, then the toolbar
		/// construction, because the If tests read ActivityList after the call fills it. Indices
		/// start at 1 and are shared by top-level and combo actions. For example, two secured
		/// actions and then a combo with one secured action use slots 1, 2 and 3, leaving the
		/// counter at 4.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (Render != RenderEnum.Default)
			{
				StringBuilder sbUserControl = new StringBuilder();
				StringBuilder sbUserControlNonCollapsed = new StringBuilder();
				int nextSecurityActivityIndex = 1;
				int nextSecurityActivityIndexAfter = 1;

				sbUserControlNonCollapsed.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
				foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, sbUserControl, sbUserControlNonCollapsed, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndexAfter);
					nextSecurityActivityIndex = nextSecurityActivityIndexAfter;
				}

				// Each combo becomes a Menu item whose child actions go into its Items. It is
				// added to Buttons only when Items is non-empty, so a combo left with no
				// authorized actions is not shown.
				foreach (ComboNode combo in this.GetChildrenByType<ComboNode>())
				{
					sbUserControlNonCollapsed.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
					sbUserControlNonCollapsed.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
					sbUserControlNonCollapsed.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
					sbUserControlNonCollapsed.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));
					foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
					{
						addActionToLoadEvent(ac, sbUserControl, sbUserControlNonCollapsed, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndexAfter);
						nextSecurityActivityIndex = nextSecurityActivityIndexAfter;
					}
					sbUserControlNonCollapsed.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
					sbUserControlNonCollapsed.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
					sbUserControlNonCollapsed.Append("EndIf\n");
				}
				// The authorization call is emitted only when at least one action produced
				// security code, since the counter moved past 1 only then.
				if (nextSecurityActivityIndex > 1)
				{
					sbUserControl.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
				}

				sbUserControl.AppendLine(sbUserControlNonCollapsed.ToString());

				return sbUserControl.ToString();
			}
			else
				return null;
		}

		/// <summary>
		/// No extra parameters are supplied for this node's methods.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}


		/// <summary>
		/// True for any non-default render, or when the node sits under a grid, even with the
		/// default render.
		/// </summary>
		public bool HandlesActionInitialization
		{
			get
			{
				return (Render != RenderEnum.Default || Parent is BaseGridNode);
			}
		}

		public bool HandlesActionInvocation
		{
			get
			{
				return Render != RenderEnum.Default;
			}
		}

		/// <summary>
		/// When the render is gxui, both branches return false with empty outputs and afterIndex
		/// unchanged. In that case the per-action checks are written by GenerateLoadOptionsCode
		/// instead. Other renders defer to the base implementation.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (AlwaysRendersImages)
			{
				if (Actions.Any())
				{
					loadSDT = string.Empty;
					checkPermission = string.Empty;
					afterIndex = beforeIndex;
					return false;
				}
				else
				{
					loadSDT = string.Empty;
					checkPermission = string.Empty;
					afterIndex = beforeIndex;
					return false;
				}
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// The gxui toolbar is treated as always showing images; AlwaysRendersTooltips below
		/// follows the same rule.
		/// </summary>
		public bool AlwaysRendersImages
		{
			get
			{
				return (Render == RenderEnum.gxui);
			}
		}

		public bool AlwaysRendersTooltips
		{
			get
			{
				return (Render == RenderEnum.gxui);
			}
		}

		/// <summary>
		/// Returns null when LayoutSlotName is empty, when the parent is not a LayoutContentNode,
		/// or when no LayoutDefinitionActionsNode there has an InternalName equal to the slot name.
		/// Otherwise it returns that node's DefaultButtonClass; the first match wins.
		/// </summary>
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionsLayoutNode = this.Parent is LayoutContentNode ? (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode : null;
				if (actionsLayoutNode == null)
					return null;
				else
					return actionsLayoutNode.DefaultButtonClass;
			}
			else
				return null;
		}

		/// <summary>
		/// Same slot lookup as the button class, returning the matched node's DefaultImageClass.
		/// </summary>
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionsLayoutNode = this.Parent is LayoutContentNode ? (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode : null;
				if (actionsLayoutNode == null)
					return null;
				else
					return actionsLayoutNode.DefaultImageClass;
			}
			else
				return null;
		}

		/// <summary>
		/// Same slot lookup, returning the matched node's DefaultTextClass.
		/// </summary>
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionsLayoutNode = this.Parent is LayoutContentNode ? (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode : null;
				if (actionsLayoutNode == null)
					return null;
				else
					return actionsLayoutNode.DefaultTextClass;
			}
			else
				return null;
		}

		/// <summary>
		/// Same slot lookup, returning the matched node's DefaultType as an untyped object, or
		/// null.
		/// </summary>
		internal object GetDefaultActionType()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionsLayoutNode = this.Parent is LayoutContentNode ? (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode : null;
				if (actionsLayoutNode == null)
					return null;
				else
					return actionsLayoutNode.DefaultType;
			}
			else
				return null;
		}


		
		/// <summary>
		/// Constant help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19921;
		}
		#endregion




	}

}

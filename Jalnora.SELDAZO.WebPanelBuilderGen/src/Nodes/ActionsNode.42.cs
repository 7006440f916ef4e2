/*
 * Generates the design-time and runtime code for a container node that groups action children into
 * a toolbar. With the Default render, GetWebForm emits a table that splits children into a left
 * cell and a right-aligned cell by region; with gxui, it emits one toolbar tag bound to a hidden
 * variable. GetAbstractWebForm always builds a responsive table with separate Left and Right
 * cells. For gxui, GetVariables declares the toolbar variables and Initialize inserts a Do of
 * LoadOptions after parsing. GenerateLoadOptionsCode then fills the toolbar, and
 * GenerateExecuteActionCode dispatches on the pressed button id. The layout lookups and
 * transformation methods find this node's layout slot by LayoutSlotName, and ExportAction caches
 * an export action tied to a parent or dummy grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.NonGenerableWebControl, ControlVisibilityType_Enum.Visible, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.NonGenerableWebControl, ControlVisibilityType_Enum.Visible, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.NonGenerableWebControl, ControlVisibilityType_Enum.Visible, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.NonGenerableWebControl, ControlVisibilityType_Enum.Visible, "{InternalName}_Toolbar", false)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Hidden, "{InternalName}_ToolbarOption", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Hidden, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Hidden, "{InternalName}_ToolbarMenu", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.DoSubroutine, MethodVisibilityType_Enum.Private, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.DoSubroutineEvent, MethodVisibilityType_Enum.Private, "'E_LoadOptions({InternalName})'", true)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		#region Layout-related

		// Looks up the layout definition entry whose InternalName equals LayoutSlotName and
		// returns its button class. Returns null when the parent is not a LayoutContentNode, the
		// slot name is empty, or no entry matches. The next three methods repeat this lookup for
		// other defaults.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
		{
			if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c =>
					c is LayoutDefinitionActionsNode && (((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName)) as LayoutDefinitionActionsNode;
				if (actionNode != null)
					return actionNode.DefaultButtonClass;
			}
			return null;
		}

		// Same slot lookup as the button class, returning the image class or null.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
		{
			if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c =>
					 c is LayoutDefinitionActionsNode && (((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName)) as LayoutDefinitionActionsNode;
				if (actionNode != null)
					return actionNode.DefaultImageClass;
			}
			return null;
		}

		// Same slot lookup, returning the text class or null.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
		{
			if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c =>
					 c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				if (actionNode != null)
					return actionNode.DefaultTextClass;
			}
			return null;
		}

		// Returns the slot's DefaultType as object, so the caller gets null when there is no
		// layout slot or no matching entry.
		internal object GetDefaultActionType()
		{
			if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c =>
					c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				if (actionNode != null)
					return actionNode.DefaultType;
			}
			return null;
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19921;
		}

		// Write-only. Once set, ExportAction uses this grid in place of a GridNode parent.
		internal GridNode DummyActionsGridNode
		{
			set
			{
				_dummyActionsGridNode = value;
			}
		}

		// Holds only what GetChildrenByType returns for ActionNode. Actions inside combos are
		// reached separately, through each ComboNode, in GenerateLoadOptionsCode.
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return base.GetChildrenByType<ActionNode>();
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Default")]
		[Category("Appearance")]
		public RenderEnum Render
		{
			get { return base.GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		// Handles only Render, which is shown unless the root web form uses the Legacy generator.
		// Any other property name throws, with the name and this node's path.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Legacy;

			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Returns code to inject for the given event. Only AfterParsing with the gxui render
		// yields text: a Do of the LoadOptions subroutine, so the toolbar variable is filled at
		// load. Every other case returns an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.AfterParsing:
					if (this.Render == RenderEnum.gxui)
					{
						sb.AppendFormat("\r\nDo {0}", base.GetEventNameFromId("LoadOptions"));
					}
					break;
				case Event_Type.AfterLayouting:
				case Event_Type.UserGenerated:
					break;
			}

			return sb.ToString();
		}

		#region IVariablesGenerator Members

		// Yields nothing unless the render is gxui. Otherwise it yields three variables keyed by
		// the VariableDef ids above: one gxuiToolbar for the whole toolbar, and two
		// gxuiToolbarItem, one for a single button and one for a menu.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (this.Render == RenderEnum.gxui)
			{
				// The KB object of the part is expected to be a WebPanel; its Variables collection
				// and Model are used for every variable created here.
				Jalnora.Genexus.Common.Objects.WebPanel wbp = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
				{
					//Generate the variable to build the whole toolbar
					Variable var = new Variable(wbp.Variables);
					DataType.ParseInto(wbp.Model, "gxuiToolbar", var);
					yield return new FormVariable(var, "ToolbarOptions");

					//Generate the variables to build the options
					var = new Variable(wbp.Variables);
					DataType.ParseInto(wbp.Model, "gxuiToolbarItem", var);
					yield return new FormVariable(var, "ToolbarOption");
					var = new Variable(wbp.Variables);
					DataType.ParseInto(wbp.Model, "gxuiToolbarItem", var);
					yield return new FormVariable(var, "MenuOption");
				}
			}
		}

		#endregion

		#region IWebFormGenerator

		// Returns an empty string when there are no children. Otherwise the output is one
		// full-width responsive table with one row; AddActionsByRegion adds a Left cell and then a
		// Right cell, each only when that region has actions.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			sb = new StringBuilder();

			if (this.Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes.Large, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());

				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}
		

		// Each child is cast to IWebFormAction to read Region, so every child must implement it or
		// the filter throws. Left uses the left container class and any other region gets the
		// right one. Each action sits in its own cell of a nested one-row table whose name comes
		// from tableConstant.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> actionNodes = this.Children.Where(action =>
				{
					return (action as IWebFormAction).Region == region;
				});
			string tableClass;
			if (region == Region_Enum.Left)
				tableClass = "LanviRaTableActionsLeftContainer";
			else
				tableClass = "SELDAZOTableActionsRightContainer";

			if (actionNodes.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(base.GetControlNameFromId(tableConstant), tableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actionNodes)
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

		// Uses the dummy grid when one is set, otherwise the parent if it is a GridNode. Returns
		// null when there is no grid or the grid reports no export. The first ExportAction built
		// is cached in _exportAction and returned on every later call that reaches this point,
		// even if the grid has changed since.
		public IWebFormAction ExportAction()
		{
			GridNode grid = null;
			if (_dummyActionsGridNode == null)
			{
				if (this.Parent != null && this.Parent is GridNode)
				{
					grid = this.Parent as GridNode;
				}
			}
			else
				grid = _dummyActionsGridNode;

			if (grid != null)
			{
				if (grid.ShouldGenerateExport())
				{
					if (_exportAction == null)
					{
						_exportAction = new ExportAction(grid.ExportGenerator.ExportSpreadSheet, grid);
					}
					return _exportAction;
				}
			}
			return null;
		}

		// region is compared with each action's Position string. ActionNode children are checked
		// first, then the export action.
		public bool HasActionWithPosition(string region)
		{
			if (Actions != null)
			{
				if (Actions.Where(action => action.Position == region).Count() > 0)
					return true;
			}
			if (ExportAction() != null)
			{
				if (ExportAction().Position == region)
					return true;
			}

			return false;
		}

		// Union merges the IWebFormAction children with the standard actions and drops duplicates
		// under default equality.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (GetStandardActions() != null)
				return (this.Children.Where(c => c is IWebFormAction)).Cast<IWebFormAction>().Union(GetStandardActions());
			else
				return (this.Children.Where(c => c is IWebFormAction)).Cast<IWebFormAction>();
		}

		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(c => c.Position == position);
		}

		// Yields the export action at most once. The two ExportAction calls return the same cached
		// instance once it exists.
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if ((ExportAction() != null))
			{
				yield return ExportAction();
			}
		}

		// An action is orphaned when its Position is not one of the layout's
		// AvailableActionsRegions.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => layoutObject.AvailableActionsRegions.Contains(c.Position) == false);
		}

		// For "Grid-Associated (Left)", orphan actions are appended after the ones placed there,
		// so actions with no region in the layout still render. Returns null, not an empty string,
		// when no action matches. Otherwise it returns a one-row table with one cell per action,
		// using the given class names.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actions;
			if (position == "Grid-Associated (Left)")
				actions = GetActionsWithPosition(position).Concat(GetOrphanActions(layoutObject));
			else
				actions = GetActionsWithPosition(position);

			if (actions.Any())
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());

				return sb.ToString();
			}

			return null;
		}

		// Default renders one table row with two cells: Left-region children go in the first, and
		// children of every other region go in the right-aligned second. gxui renders a single
		// self-closing toolbar tag. Other Render values append nothing.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			RenderEnum render;

			render = this.Render;

			sb = new StringBuilder();

			switch (render)
			{
				case RenderEnum.Default:
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
					sb.Append("<TR>");
					sb.Append("<TD>");

					// The loop variable casts each child to IWebFormGenerator, so a child that
					// does not implement it throws here.
					foreach (IWebFormGenerator action in this.Children)
						if ((action as IWebFormAction).Region == Region_Enum.Left)
							sb.Append(action.GetWebForm(webFormPart));

					sb.Append("</TD>");

					sb.Append("<TD align=\"right\">");

					foreach (IWebFormGenerator action in this.Children)
					{
						if ((action as IWebFormAction).Region != Region_Enum.Left)
							sb.Append(action.GetWebForm(webFormPart));
					}

					sb.Append("</TD>");

					sb.Append("</TR>");
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

					break;
				case RenderEnum.gxui:
					sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
					break;
			}

			return sb.ToString();
		}

		// Data refers to the ToolbarOptions variable. The ampersand is written as &amp; so the
		// attribute stays well-formed XML, which matters because ApplyTransformationToHtmlForm
		// parses this output with LoadXml.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));

			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");

			return sb.ToString();
		}
		#endregion

		#region WebPanel Transformation Map methods

		// Does nothing without ActionNode children. Otherwise it parses the abstract form as XML
		// and keeps only the root's inner XML, dropping the outer responsive table element. Every
		// node matched by the slot's XPath then gets the responsive table's control name as its
		// id, and that markup as its content. The layout must contain an entry named
		// LayoutSlotName, or actionNode is null and the XPath access throws.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string actionBar;
			if (base.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				actionBar = doc.DocumentElement.InnerXml;
				LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				IEnumerator actions = (IEnumerator)xml.SelectNodes(actionNode.AttributesTableXpathSearchExpression).GetEnumerator();

				while (actions.MoveNext())
				{
					XmlNode currentAction = (XmlNode)actions.Current;
					WebLayoutHelper.SetProperty(currentAction, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					currentAction.InnerXml = actionBar;
				}

			}
		}

		// Mirrors ApplyTransformation but uses GetWebForm output, the slot's HTML XPath, and the
		// controlName attribute. The GetWebForm output must be a single well-formed root element
		// for LoadXml to succeed.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string actionBar;
			if (base.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				actionBar = doc.DocumentElement.InnerXml;
				LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				IEnumerator actions = (IEnumerator)htmlForm.SelectNodes(actionNode.AttributesTableHTMLXpathSearchExpression).GetEnumerator();

				while (actions.MoveNext())
				{
					XmlNode currentAction = (XmlNode)actions.Current;
					WebLayoutHelper.SetProperty(currentAction, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					currentAction.InnerXml = actionBar;
				}

			}
		}

		// Maps the layout slot's AttributesTable control name to this node's responsive table
		// name. The indexer overwrites any earlier entry for that key. A missing slot makes
		// actionNode null, and this throws.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[actionNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}
		#endregion

		// Appends code to sbLoadUserControlSDT that builds one ToolbarOption (Id, Text, Button
		// type, plus Icon for Image actions). The option is added to ToolbarOptions.Buttons at top
		// level, or to MenuOption.Items inside a combo. When the action yields security code, that
		// code goes to securityChecksb and the item code is wrapped in an If on the ActivityList
		// item at the current index. Example: a secured action entering with index 1 tests Item(1)
		// and leaves index 2; an unsecured one leaves the index unchanged.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string securityCheckCode = ac.GenerateSecuritySDTLoadCode(string.Empty);
			bool checkSecurity = securityCheckCode != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (checkSecurity)
			{
				securityChecksb.Append("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCheckCode);

				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// Local copy only; it indents the lines written inside the If and does not affect
				// the caller.
				tabs += "\t";
			}
			
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			if (ac.Type == ActionTypeEnum.Image)
			{
				// Only Image actions get an icon, taken from the image's name resolved against the
				// model.
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
			}
			if (addToMainMenu)
			{
				// Top-level actions become toolbar buttons; combo actions become items of the
				// current menu, which the caller adds afterwards.
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
			}
			if (checkSecurity)
			{
				sbLoadUserControlSDT.Append("EndIf\n");
			}
		}

		// Body of the ExecuteAction subroutine, generated only for gxui. It emits a Do Case with
		// one Case per element matched by .//Action, comparing the toolbar's ButtonPressedId with
		// the action's InternalName, the same Id that LoadOptions assigns.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (this.Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("Do Case\n");

				foreach (ActionNode a in this.SelectElements(".//Action"))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), a.InternalName);
					sb.Append(a.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}

				sb.Append("Endcase\n");

				return sb.ToString();
			}

			return null;
		}

		// Body of LoadOptions, generated only for gxui. Top-level actions are loaded first as
		// buttons. Then each combo becomes a Menu item holding its actions, added to the toolbar
		// only if it ended with at least one item. The security index starts at 1 and advances
		// once per secured action.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			int nextSecurityActivityIndex = 1;
			StringBuilder securityCheckSB = new StringBuilder();
			StringBuilder sbLoadUserControlSDT = new StringBuilder();
			if (this.Render == RenderEnum.gxui)
			{
				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
				foreach (ActionNode ac in base.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, securityCheckSB, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
				}
				foreach (ComboNode combo in base.GetChildrenByType<ComboNode>())
				{
					sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
					sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
					sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

					foreach (ActionNode a in combo.GetChildrenByType<ActionNode>())
					{
						addActionToLoadEvent(a, securityCheckSB, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
					}
					sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
					sbLoadUserControlSDT.Append("EndIf\n");
				}
				// The index passes 1 only if at least one action produced security code. Example:
				// two secured actions use items 1 and 2 and leave the index at 3, so the
				// authorization call is emitted once, after all checks are loaded.
				if (nextSecurityActivityIndex > 1)
				{
					securityCheckSB.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
				}
				// The order of the output is: security loads and the authorization call first,
				// then the toolbar build that tests IsAuthorized.
				securityCheckSB.AppendLine(sbLoadUserControlSDT.ToString());
				return securityCheckSB.ToString();
			}
			return null;
		}

		#region Security

		// For gxui, reports no node-level security and returns empty code with the index
		// unchanged, because GenerateLoadOptionsCode writes per-action checks itself. Other
		// renders defer to the base implementation.
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.Render == Nodes.ActionsNode.RenderEnum.gxui)
			{
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;
				return false;
			}
			else
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		#endregion

		#region IMethodsGenerator members

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		// True for gxui, or whenever the parent is a BaseGridNode regardless of render. The
		// remaining flags depend only on gxui.
		public bool HandlesActionInitialization
		{
			get
			{
				return this.Render == RenderEnum.gxui || (this.Parent is BaseGridNode);
			}
		}
		public bool HandlesActionInvocation
		{
			get
			{
				return this.Render == RenderEnum.gxui;
			}
		}
		public bool AlwaysRendersImages
		{
			get
			{
				return this.Render == RenderEnum.gxui;
			}
		}
		public bool AlwaysRendersTooltips
		{
			get
			{
				return this.Render == RenderEnum.gxui;
			}
		}
		#endregion

	}
}

/*
 * Holds a designer node's child actions and turns them into web-form markup and event code for the
 * panel being generated. Output depends on Render. Default emits a classic table with left-region
 * and right-region actions. gxui emits a toolbar control bound to a variable, which is filled by a
 * generated LoadOptions event that Initialize calls at Start. For layouts, GetAbstractWebForm
 * builds a responsive table that ApplyTransformation injects into the slot named by
 * LayoutSlotName. Inside a grid, or when a dummy grid is set, an export action is offered
 * alongside the child actions. In gxui mode, security checks are emitted inside LoadOptions
 * instead of through GetSecurityCode.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Linq;

using Artech.Common.Properties;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Framework.Transactions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Dependencies;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Transformations;
using LanviRa.Resources.Lang;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.PackagesExplorer.UI.WinForms.Packages;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes declare the ids used below, such as
	// ActionsToolbar, ToolbarOptions and LoadOptions. Each name pattern embeds {InternalName}, so
	// a node named X declares a toolbar table named X_Toolbar and a responsive table named
	// ResponsiveTable_ContainerNode_X.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute(nameof(Actions), false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef(name: "ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "{InternalName}_Toolbar", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef(name: "ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "ActionsContainerTableRight_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef(name: "ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "ActionsContainerTableLeft_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef(name: "ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "ToolbarOptions", VariableVisibilityType_Enum.DataProviderOnly, "{InternalName}_ToolbarOptions", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "ToolbarOption", VariableVisibilityType_Enum.DataProviderOnly, "{InternalName}_ToolbarOption", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "MenuOption", VariableVisibilityType_Enum.DataProviderOnly, "{InternalName}_ToolbarMenu", true)]
	[MethodDef(name: "ExecuteAction", MethodType_Enum.UserCodeIncluded, MethodVisibilityType_Enum.Protected, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef(name: "LoadOptions", MethodType_Enum.GeneratedCode, MethodVisibilityType_Enum.Protected, "'E_LoadOptions({InternalName})'", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Write-only. When set, ExportAction uses this grid in preference to a grid parent, so an
		// actions node placed outside a grid can still offer export for that grid.
		internal GridNode DummyActionsGridNode
		{
			set
			{
				_dummyActionsGridNode = value;
			}
		}
		// Only children typed as ActionNode, so ComboNode menus and their nested actions are not
		// included here.
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return GetChildrenByType<ActionNode>();
			}
		}
		// Default is "Default". IsVisibleProperty shows this property only when the root web form
		// uses the Classic generator.
		[System.ComponentModel.DefaultValue("Default"), BaseDesignerNodeVisibleResolverAttribute("")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}
		// Read-only in the property grid. Its value selects, by InternalName, the
		// layout-definition actions node used by the transformations and by the class lookups at
		// the end. When it is empty, those class lookups return null.
		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		// Only the Render property has a resolver here; any other property name throws a
		// WebPanelDesignerException that includes the name and this node's path.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				return (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Classic);
			}
			else
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		// Adds code only for Start in gxui mode: a Do call to the LoadOptions event, so the
		// toolbar variable is filled before the toolbar is shown. End and EndIf, and any other
		// mode, return an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder s = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.Start:
					{
						if (Render == RenderEnum.gxui)
							s.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
						break;
					}

				case Event_Type.End:
					{
						break;
					}

				case Event_Type.EndIf:
					{
						break;
					}
			}
			return s.ToString();
		}
		// Lazy iterator. In gxui mode it yields three variables under the ids declared by
		// VariableDef: ToolbarOptions of type gxuiToolbar, then ToolbarOption and MenuOption, both
		// of type gxuiToolbarItem. In any other mode it yields none.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			var op = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
			if(Render == RenderEnum.gxui)
			{
				Jalnora.Genexus.Common.Variable newVar = new Jalnora.Genexus.Common.Variable(op.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(op.Model, "gxuiToolbar", newVar);
				yield return new FormVariable(newVar, "ToolbarOptions"); 
				
				newVar = new Jalnora.Genexus.Common.Variable(op.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(op.Model, "gxuiToolbarItem", newVar);
				yield return new FormVariable(newVar, "ToolbarOption");

				newVar = new Jalnora.Genexus.Common.Variable(op.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(op.Model, "gxuiToolbarItem", newVar);
				yield return new FormVariable(newVar, "MenuOption");
			}

		}
		// Returns an empty string when there are no children. Otherwise it builds a full-width
		// responsive table with one row: the left-region cell first, then the right-region cell.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbAbstractWebForm = new StringBuilder();
			if (Children.Count() > 0)
			{
				sbAbstractWebForm.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sbAbstractWebForm.Append(WebLayoutHelper.BeginTableRow());
				AddActionsByRegion("ActionsContainerTableLeft", ref sbAbstractWebForm, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sbAbstractWebForm, webFormPart, Region_Enum.Right);
				sbAbstractWebForm.Append(WebLayoutHelper.EndTableRow());
				sbAbstractWebForm.Append(WebLayoutHelper.EndTable());
			}
			return sbAbstractWebForm.ToString();
		}
		// Every child is cast to IWebFormAction, so a child that does not implement it throws
		// here. A region with no actions adds no cell at all. The two regions get different
		// container classes.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
			// Deferred query: it is enumerated once by Count and again by the foreach.
			var actions = Children.Where(action => ((IWebFormAction)action).Region == region);
			string s;
			if (region == Region_Enum.Left) s = "LanviRaTableActionsLeftContainer";
			else s = "SELDAZOTableActionsRightContainer";
			if (actions.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), s));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction act in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(act.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}
		// Grid source, in priority order: the dummy grid, then a GridNode parent. The ExportAction
		// is created once and cached in _exportAction, so later calls return that same instance.
		// Returns null when there is no grid, or when the grid reports that no export should be
		// generated.
		public IWebFormAction ExportAction()
		{
			GridNode gridNode = null;

			if (_dummyActionsGridNode != null)
				gridNode = _dummyActionsGridNode;
			else if (Parent != null && Parent is GridNode)
				gridNode = (GridNode)Parent;
			if(gridNode != null && gridNode.ShouldGenerateExport())
			{
				if (_exportAction == null)
					_exportAction = new ExportAction(gridNode.ExportGenerator.ExportSpreadSheet, gridNode);
				return _exportAction;
			}
			return null;
		}
		// True when a direct ActionNode child, or the export action, has exactly this Position.
		// ComboNode children are not checked.
		public bool HasActionWithPosition(string region)
		{
			if (Actions != null && Actions.Where(action => action.Position == region)?.Count() > 0)
				return true;
			else if(this.ExportAction() != null && this.ExportAction().Position == region)
				return true;
			return false;
		}
		// Child actions come first, then the standard actions from GetStandardActions. Union drops
		// any duplicate by equality.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (this.GetStandardActions() != null)
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(this.GetStandardActions());
			else
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return this.GetAllIWebFormActions().Where(c => c.Position == position);
		}
		// Yields either nothing or the single export action.
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			var ea = ExportAction();
			if (ea != null)
				yield return ea;
		}
		// Orphans are actions whose Position is not one of the regions the layout offers; without
		// special handling they would have no place to render.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}
		// Returns null when no action matches, so callers can skip the table entirely. Otherwise
		// it returns one table row with one cell per action, using the supplied table and cell
		// classes.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, 
			string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
			IEnumerable<IWebFormAction> actions;
			// The left grid-associated position also collects orphans, so every action renders
			// somewhere. For example, an action positioned in a region the layout lacks ends up in
			// the left table after the actions that are really positioned there.
			if(position != "Grid-Associated (Left)")
				actions = GetActionsWithPosition(position);
			else //Put in left all actions that doesn't belong to something
			    actions = GetActionsWithPosition(position).Concat(GetOrphanActions(layoutObject));
				
			if (actions.Any())
			{
				var sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction act in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(act.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}
			return null;
        }
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbWebForm = new StringBuilder();

			// Default builds one row with two cells: left-region actions, then right-aligned
			// right-region actions. Each loop casts every child to IWebFormAction.
			if (Render == RenderEnum.Default)
			{
				sbWebForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sbWebForm.Append("<TR>");
				sbWebForm.Append("<TD>");
				foreach (IWebFormAction webFormAction in Children)
				{
					if (webFormAction.Region == Region_Enum.Left)
						sbWebForm.Append(webFormAction.GetWebForm(webFormPart));
				}
				sbWebForm.Append("</TD>");
				sbWebForm.Append("<TD align=\"right\">");

				foreach (IWebFormAction webFormAction in Children)
				{
					if (webFormAction.Region == Region_Enum.Right)
						sbWebForm.Append(webFormAction.GetWebForm(webFormPart));
				}
				sbWebForm.Append("</TD>");

				sbWebForm.Append("</TR>");
				sbWebForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			else if (Render == RenderEnum.gxui)
			{
				sbWebForm.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}
			return sbWebForm.ToString();
		}
		// The toolbar's Data attribute names the ToolbarOptions variable. The ampersand is written
		// as &amp; so the attribute stays valid XML.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder result = new StringBuilder();

			result.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			result.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			result.Append("Width=\"100%\" ");
			return result.ToString();
		}
		// Runs only when there are ActionNode children. The abstract form is parsed as XML, and
		// the inner XML of its document element is taken, which drops the outer responsive-table
		// element. Each element matched in the layout slot then gets that table's id and the inner
		// content, so the matched element takes the outer table's place. This requires
		// GetAbstractWebForm to return exactly one well-formed root element.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string html;
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				html = doc.DocumentElement.InnerXml;

				// The slot is the first child of the layout node whose InternalName equals
				// LayoutSlotName.
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				foreach (XmlNode button in xml.SelectNodes(layoutDefinitionActionsNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(button, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					button.InnerXml = html;
				}
			}
		}
		// Mirrors ApplyTransformation for the HTML form. It parses GetWebForm output instead,
		// searches with the slot's HTML XPath expression, and sets a controlName attribute rather
		// than an id.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string html;
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				html = doc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode layoutDefinitionActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				foreach (XmlNode button in htmlForm.SelectNodes(layoutDefinitionActionsNode.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(button, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					button.InnerXml = html;
				}
			}
		}
		// Maps the slot's AttributesTable control name to this node's responsive table, so
		// references to the layout's table resolve to the generated one. The indexer overwrites
		// any earlier entry for that key.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode layoutDefinitionActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			controlNameMap[layoutDefinitionActionsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}
		// Security code goes to securityChecksb, and the toolbar item code goes to
		// sbLoadUserControlSDT. With security, the item is wrapped in If
		// &ActivityList.Item(n).IsAuthorized ... EndIf and the index advances by one. For example,
		// before=1 checks Item(1) and returns after=2. Without security, after equals before. The
		// extra tab is applied to a local copy, so it affects only this call.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, 
			int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string securityCode = ac.GenerateSecuritySDTLoadCode("");
			bool hasSecurityCode = securityCode != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (hasSecurityCode)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCode);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
				tabs = tabs + "\t";
			}
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// Only image-type actions get an icon, taken from the Link() of the action's image.
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
            }
			// Top-level actions become buttons on the ToolbarOptions variable; actions inside a
			// menu become items of the current MenuOption.
			if (addToMainMenu)
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			else
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
			if (hasSecurityCode)
			{
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
		}
		// gxui only; returns null otherwise. The generated Do Case compares the toolbar's
		// ButtonPressedId with each action's InternalName, which is the same value LoadOptions
		// assigns as the item Id. That match maps a pressed button back to its action's code.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sb;

			if (Render == RenderEnum.gxui)
			{
				sb = new StringBuilder();
				sb.AppendFormat("Do Case\n");
				foreach (ActionNode ac in SelectElements(".//Action"))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), ac.InternalName);
					sb.Append(ac.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.AppendFormat("Endcase\n");
				return sb.ToString();
			}
			return null;
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			StringBuilder sbSecurityCheck, sbLoadUserControlSDT;
			int currentSecurity;
			int nextSecurity = 0;

			if (Render != RenderEnum.gxui)
				return null;

			sbSecurityCheck = new StringBuilder();
			//Buttons
			sbLoadUserControlSDT = new StringBuilder();
			sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
			currentSecurity = 1;

			//Security actions
			foreach (ActionNode ac in GetChildrenByType<ActionNode>())
			{
				int assignationSecurityIndex = currentSecurity;
				addActionToLoadEvent(ac, sbSecurityCheck, sbLoadUserControlSDT, "", assignationSecurityIndex, true, out nextSecurity);
				currentSecurity = nextSecurity;
			}
			//Menu options
			foreach (ComboNode c in GetChildrenByType<ComboNode>())
			{
				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
				sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), c.InternalName);
				sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), c.Caption);
				sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

				foreach (ActionNode ac in c.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, sbSecurityCheck, sbLoadUserControlSDT, "", currentSecurity, false, out nextSecurity);
					currentSecurity = nextSecurity;
				}
				// A menu is added to the toolbar only if at least one of its items was added at
				// run time; for secured items, that means only authorized ones.
				sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
				sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
			// currentSecurity is still 1 only when no action produced security code. Otherwise the
			// authorization call is emitted once, after all activity loads.
			if (currentSecurity > 1)
			{
				sbSecurityCheck.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
			}
			// Security loads and the authorization call are placed before the load code, because
			// the If checks there read the ActivityList results.
			sbSecurityCheck.AppendLine(sbLoadUserControlSDT.ToString());

			return sbSecurityCheck.ToString();
		}
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// True in gxui mode, where LoadOptions sets up the actions, or when the parent is a
		// BaseGridNode.
		public bool HandlesActionInitialization
		{
			get { return ((this.Render == RenderEnum.gxui) || (this.Parent is BaseGridNode)); }
		}
		public bool HandlesActionInvocation
		{
			get { return (this.Render == RenderEnum.gxui); }
		}
		// In gxui mode, reports no security code and leaves the index unchanged, since
		// GenerateLoadOptionsCode already emits these checks. Other modes defer to the base
		// implementation.
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (Render == RenderEnum.gxui)
			{
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;
				return false;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
		// Both this and AlwaysRendersTooltips are true only in gxui mode.
		public bool AlwaysRendersImages
		{
			get { return Render == RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			get { return Render == RenderEnum.gxui; }
		}

		// Returns null when LayoutSlotName is empty, when the parent is not a LayoutContentNode,
		// or when no LayoutDefinitionActionsNode in the parent's layout definition has that name.
		// Otherwise it returns that node's DefaultButtonClass.
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName));
					if (actionNode == null)
						return null;
					return actionNode.DefaultButtonClass;
				}
			}
			return null;
		}

		// Same lookup as GetLayoutDefinedButtonClassValue, returning the slot's DefaultImageClass.
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName));
					if (actionNode == null)
						return null;
					return actionNode.DefaultImageClass;
				}
			}
			return null;
		}
		// Same lookup, returning the slot's DefaultTextClass.
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName));
					if (actionNode == null)
						return null;
					return actionNode.DefaultTextClass;
				}
			}
			return null;
		}
		// Same lookup, returning the slot's DefaultType as an object, or null in the same cases.
		internal object GetDefaultActionType()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName));
					if (actionNode == null)
						return null;
					return actionNode.DefaultType;
				}
			}
			return null;
		}
		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

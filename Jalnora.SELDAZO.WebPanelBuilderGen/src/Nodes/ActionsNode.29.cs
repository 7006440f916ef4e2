/*
 * Turns a group of action and menu child nodes into web form markup and generated event code for a
 * panel. The Render property picks the route: Default yields plain tables that split the children
 * into left and right cells, while gxui yields a toolbar control, three toolbar variables, a
 * LoadOptions subroutine that fills them and an ExecuteAction event that branches on the pressed
 * button id. The layout transformation methods find the layout slot whose InternalName equals
 * LayoutSlotName, render this node, and copy the rendered content into the matching layout nodes.
 * An export action is built lazily from an owning grid and joins the child actions wherever all
 * actions are listed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Helpers;

using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;

using LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions",
	typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible,
		"ActionsContainerTableLeft_{InternalName}", showInInternalNames: true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible,
		"ActionsContainerTableRight_{InternalName}", showInInternalNames: true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible,
		"ResponsiveTable_ContainerNode_{InternalName}", showInInternalNames: true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Visible,
		"{InternalName}_ToolbarMenu", showInInternalNames: true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Visible,
		"{InternalName}_ToolbarOptions", showInInternalNames: true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Visible, 
		"{InternalName}_ToolbarOption", showInInternalNames: true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, 
		"{InternalName}_Toolbar", false)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, 
		"{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public,
		"'E_LoadOptions({InternalName})'", true)]
	public partial class ActionsNode : BaseDesignerNode,
		IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		public bool HandlesActionInitialization
		{
			// A grid parent claims action initialization even under Default rendering; the render
			// mode alone decides this otherwise.
			get { return Render != RenderEnum.Default || Parent is BaseGridNode; }
		}

		public bool HandlesActionInvocation
		{
			// Unlike initialization, a grid parent does not change this; only the render mode
			// counts.
			get { return Render != RenderEnum.Default; }
		}

		// Write-only; once set, ExportAction prefers this grid over a GridNode parent.
		internal GridNode DummyActionsGridNode { set { _dummyActionsGridNode = value; } }

		public IEnumerable<ActionNode> Actions
		{
			get
			{
				// Holds only ActionNode children; the export action from ExportAction is not part
				// of it, while GetAllIWebFormActions adds it.
				return GetChildrenByType<ActionNode>();
			}
		}

		// Drives nearly every generator here: Default gives plain tables, gxui gives the toolbar
		// control, its variables and its event code.
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("")]
		public RenderEnum Render
		{
			get
			{
				return GetPropertyValue<RenderEnum>("Render");
			}
			set
			{
				SetPropertyValue("Render", value);
			}
		}

		// Matched against the InternalName of layout definition children to find this node's slot;
		// while it is empty, the Get...Value lookups below return null.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
        {
			get
            {
				return GetPropertyValue<string>("LayoutSlotName");
            }
			set
            {
				SetPropertyValue("LayoutSlotName", value);
            }
        }

		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Render is shown only when the root form's generator differs from the enum's default
			// value.
			if (propertyName == "Render")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
			}
			else
			{
				// Any other property name has no rule here and throws.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();

			switch (event_type)
			{
				case Event_Type.BeforeNodeInitialize:
					// Only BeforeNodeInitialize under gxui emits anything: a Do of the LoadOptions
					// subroutine, so the toolbar variables are filled before the node initializes;
					// every other case returns an empty string.
					if (Render == RenderEnum.gxui)
					{
						sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					}
					break;
			}
			return sb.ToString();
		}

		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// An iterator, so nothing runs until enumeration; it yields nothing unless Render is
			// gxui.
			if (Render == RenderEnum.gxui)
			{
				WebPanel ob = ((KBObjectPart)varParts).KBObject as WebPanel;
				{
					{
						Variable v = new Variable(ob.Variables);
						DataType.ParseInto(ob.Model, "gxuiToolbar", v);
						// The second argument is the VariableDef id, which maps to a name such as
						// "{InternalName}_ToolbarOptions"; the two item variables share the
						// gxuiToolbarItem type.
						yield return new FormVariable(v, "ToolbarOptions");
					}
					{
						Variable v = new Variable(ob.Variables);
						DataType.ParseInto(ob.Model, "gxuiToolbarItem", v);
						yield return new FormVariable(v, "ToolbarOption");
					}
					{
						Variable v = new Variable(ob.Variables);
						DataType.ParseInto(ob.Model, "gxuiToolbarItem", v);
						yield return new FormVariable(v, "MenuOption");
					}

				}
			}
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// With no children the result is an empty string; otherwise one responsive table with
			// a single row, filled with the left region first and then the right.
			if (Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());

				//LEFT
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);

				//RIGHT
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable()); //ResponsiveTable
			}

			return sb.ToString();
		}

		// Adds one outer cell holding a nested table, with one cell per action of the given
		// region, so the responsive row ends up with zero, one or two cells. Each child is read
		// through IWebFormAction to get its Region.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> filteredActions = this.Children.Where(action => (action as IWebFormAction).Region == region);
			// Left is the default style, so any region other than Right gets it.
			string containerStyle = "LanviRaTableActionsLeftContainer";
			if (region == Region_Enum.Right)
			{
				containerStyle = "SELDAZOTableActionsRightContainer";
			}
			
			// An empty region returns before any markup, leaving no empty cell behind.
			if(filteredActions.Count() <= 0)
			{
				return;
			}
			
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), containerStyle)); // Right or Left Table
			sb.Append(WebLayoutHelper.BeginTableRow());

			{
				foreach (IWebFormAction action in filteredActions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer")); // Action Cell In Its Own Table
					sb.Append(action.GetAbstractWebForm(webFormPart));  // The action
					sb.Append(WebLayoutHelper.EndTableCell()); // and closing the Action Cell
				}
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndTableCell());// Encloses the Cell that contains the second table	
		}

		public IWebFormAction ExportAction()
		{
			// The dummy grid wins over the parent; with neither, or when the grid declines export,
			// the result is null.
			GridNode grid = null;
			if (_dummyActionsGridNode != null)
			{
				grid = _dummyActionsGridNode;
			}
			else if (this.Parent is GridNode)
			{
				grid = this.Parent as GridNode;
			}

			if (grid == null || !grid.ShouldGenerateExport())
			{
				return null;
			}

			// ShouldGenerateExport is checked on every call, but once built the action is reused,
			// even if a different grid would be chosen later.
			if (_exportAction == null)
			{
				_exportAction = new ExportAction(grid.ExportGenerator.ExportSpreadSheet as ExportSpreadSheet, grid);
			}

			return _exportAction;
		}

		public bool HasActionWithPosition(string region)
		{
			// Checks the child actions first and then the export action, comparing Position to the
			// given string exactly.
			if (Actions != null && Actions.Where(action => action.Position == region).Count() > 0)
			{
				return true;
			}
			if (this.ExportAction() != null && this.ExportAction().Position == region)
			{
				return true;
			}
			return false;
		}

		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (GetStandardActions() != null)
			{
				// Children come first and the export action after; Union also drops duplicates, so
				// an item equal to one already listed appears once.
				return base.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
			}
			else
			{
				return base.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
			}
		}

		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(c => c.Position == position);
		}

		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (this.ExportAction() != null)
			{
				// Yields at most one item: the export action when an owning grid produces one.
				yield return this.ExportAction();
			}
		}

		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			// An orphan is an action whose Position names no region the layout offers, so it has
			// no slot of its own.
			return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			StringBuilder sb = new StringBuilder();
			IEnumerable<IWebFormAction> actions = this.GetActionsWithPosition(position);
			// Orphans ride along in the left grid-associated table so they are still rendered
			// somewhere; other positions get only their own actions.
			if (position == "Grid-Associated (Left)") //Merge this node's orphan actions with grid's left orphan actions
            {
				actions = actions.Concat(this.GetOrphanActions(layoutObject));
            }
			if (actions.Any())
            {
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
			
			// Returns null rather than an empty string when there is nothing to render.
			return null;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Default builds one row with a left cell and a right-aligned cell, walking the
			// children once per side; gxui emits a single self-closing toolbar element; any other
			// value yields an empty string.
			if (Render == RenderEnum.Default)
			{
				sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");

				sb.Append("<TD>");
				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Left)
						sb.Append(action.GetWebForm(webFormPart));
				}
				sb.Append("</TD>");

				sb.Append("<TD align=\"right\">");
				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Right)
						sb.Append(action.GetWebForm(webFormPart));
				}
				sb.Append("</TD>");

				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
			}
			else if (Render == RenderEnum.gxui)
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());

			return sb.ToString();
		}

		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder properties = new StringBuilder();
			properties.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			// The ampersand is escaped as &amp; so the markup stays well-formed XML and decodes to
			// a variable reference; with InternalName X this gives Data="&amp;X_ToolbarOptions".
			properties.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			properties.Append("Width=\"100%\" ");
			return properties.ToString();
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Does nothing without ActionNode children, even when other children exist.
			if (this.Actions.Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				// Only the content inside the generated root table is copied; the target node
				// keeps its own element and receives this node's table name as its id.
				string innerXml = doc.DocumentElement.InnerXml;
				// With no slot matching LayoutSlotName, actionsNode is null and the SelectNodes
				// call below throws.
				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				foreach (XmlNode xControl in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(xControl, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					xControl.InnerXml = innerXml;
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Mirrors ApplyTransformation for the HTML form, using GetWebForm output, the HTML
			// XPath and the controlName attribute.
			if (this.Actions.Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string innerXml = doc.DocumentElement.InnerXml;
				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				foreach (XmlNode xControl in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(xControl, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					xControl.InnerXml = innerXml;
				}
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			// Renames the slot's AttributesTable control to this node's responsive table; the
			// variable maps are left untouched.
			controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		// Emits lines that create ToolbarOption, fill Id, Text, Type and an optional Icon, and add
		// it to the toolbar Buttons or to the current MenuOption Items. A non-null security code
		// goes to securityChecksb and wraps the item lines in an If on
		// ActivityList.Item(index).IsAuthorized; for example index 1 with security gives If
		// &...Item(1) and an outgoing index of 2.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string securityCode = ac.GenerateSecuritySDTLoadCode("");
			bool IsSecurityEnabled = securityCode != null;
			// Starts equal to the incoming index so an action without security uses no slot in the
			// activity list.
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (IsSecurityEnabled)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCode);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), (object)nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// Indents only the item lines inside the If; the closing EndIf is written without
				// tabs.
				tabs += "\t";
			}
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
			}
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
			}
			if (IsSecurityEnabled)
			{
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
		}

		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			// Builds a Do Case with one Case per element the .//Action selection returns,
			// comparing the toolbar's ButtonPressedId to the action's InternalName; returns null
			// outside gxui.
			if (Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("Do Case\n");
				foreach (ActionNode ac in SelectElements(".//Action"))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), ac.InternalName);
					sb.Append(ac.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.Append("Endcase\n");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			StringBuilder sbLoadUserControlVariables;
			StringBuilder sbLoadUserControlSDT;
			// Returns null under Default; any other render mode builds the toolbar code.
			if (this.Render == RenderEnum.Default)
				return null;
			sbLoadUserControlVariables = new StringBuilder();
			sbLoadUserControlSDT = new StringBuilder();
			sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
			// The activity index is threaded through every addActionToLoadEvent call, top-level
			// actions first and menu actions next, so each secured action gets its own consecutive
			// slot starting at 1.
			int nextActivityIndex = 1;
			foreach (ActionNode ac in base.GetChildrenByType<ActionNode>())
			{
				this.addActionToLoadEvent(ac, sbLoadUserControlVariables, sbLoadUserControlSDT, "", nextActivityIndex, true, out nextActivityIndex);
			}
			// Each ComboNode becomes a Menu item holding its own actions, and is added to the
			// toolbar only when at least one item survived the security checks at run time.
			foreach (ComboNode menuOption in base.GetChildrenByType<ComboNode>())
			{
				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
				sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), menuOption.InternalName);
				sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), menuOption.Caption);
				sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));
				foreach (ActionNode ac2 in menuOption.GetChildrenByType<ActionNode>())
				{
					this.addActionToLoadEvent(ac2, sbLoadUserControlVariables, sbLoadUserControlSDT, "", nextActivityIndex, false, out nextActivityIndex);
				}
				sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
				sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
			// An index above 1 means at least one action had security; for two secured actions it
			// ends at 3 and the authorization call is emitted once, after all checks.
			if (nextActivityIndex > 1)
			{
				sbLoadUserControlVariables.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
			}
			// Output order: security load lines, the authorization call, then the toolbar building
			// lines.
			StringBuilder result = sbLoadUserControlVariables;
			result.AppendLine(sbLoadUserControlSDT.ToString());
			return result.ToString();
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// The generated methods take no parameters.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Declared parameters are never kept for these methods.
			return false;
		}

		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// Under gxui security runs per action inside LoadOptions, so this node reports none of
			// its own: empty code, index unchanged and false.
			if (this.Render != RenderEnum.gxui)
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
			loadSDT = string.Empty;
			checkPermission = string.Empty;
			afterIndex = beforeIndex;
			return false;
		}

		public bool AlwaysRendersImages
		{
			// Both flags are true only for gxui, where the toolbar shows images and tooltips
			// regardless of each action's own settings.
			get
			{
				return Render == RenderEnum.gxui;
			}
		}

		public bool AlwaysRendersTooltips
		{
			get
			{
				return Render == RenderEnum.gxui;
			}
		}

		// Null when LayoutSlotName is empty, the parent is not a LayoutContentNode or no slot
		// matches; otherwise the slot's default button class.
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return null;
			}
			if (this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = (LayoutDefinitionActionsNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode
					&& (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName);
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultButtonClass;
				}
			}
			return null;
		}

		// Same lookup as the button class, returning the slot's default image class.
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return null;
			}
			if (this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = (LayoutDefinitionActionsNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode
					&& (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName);
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultImageClass;
				}
			}
			return null;
		}

		// Same lookup as the button class, returning the slot's default text class.
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return null;
			}
			if (this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = (LayoutDefinitionActionsNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode
					&& (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName);
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultTextClass;
				}
			}
			return null;
		}

		// Same lookup again, returning the slot's DefaultType as an object, or null.
		internal object GetDefaultActionType()
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return null;
			}
			if (this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = (LayoutDefinitionActionsNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode
					&& (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName);
				if (layoutDefinitionActionsNode != null)
				{
					 return layoutDefinitionActionsNode.DefaultType;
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

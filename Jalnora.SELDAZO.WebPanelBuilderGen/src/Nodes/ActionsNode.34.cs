/*
 * Groups action children (buttons, combos and the export action of an owning grid) and generates
 * their web form markup, variables and events. The Render property chooses between two outputs.
 * Default builds an HTML table that splits children by Left/Right region. gxui emits a toolbar
 * user control whose items are filled by generated Load code (LoadOptions) and dispatched by
 * generated ButtonPressed code (ExecuteAction). The abstract form path builds a responsive table
 * with left and right sub-tables. The layout transformation methods render a form, parse it as XML
 * and copy its inner markup into the layout slot whose InternalName equals LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Core.Metadata;
using Artech.Core.UI;
using Artech.Core.UI.Actions;
using Artech.Core.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Abstract;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Providers;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Menu;
using Jalnora.SELDAZO.WebPanelBuilderGen.Menu.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Menu.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Menu.Actions.For_Each;
using Jalnora.SELDAZO.WebPanelBuilderGen.Menu.Actions.If_Elseif_Else;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table,
			ControlVisibilityType_Enum.Visible, "ResponsiveTable_ContainerNode_{InternalName}",
            true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table,
            ControlVisibilityType_Enum.Visible, "ActionsContainerTableLeft_{InternalName}",
            true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Table,
            ControlVisibilityType_Enum.Visible, "ActionsContainerTableRight_{InternalName}",
            true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.Table,
            ControlVisibilityType_Enum.Visible, "{InternalName}_Toolbar", false)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOption", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarMenu", true)]
    [MethodDef("ExecuteAction",MethodType_Enum.Event,MethodVisibilityType_Enum.Public,"{InternalName}_Toolbar.ButtonPressed", true)]
    [MethodDef("LoadOptions",MethodType_Enum.Call,MethodVisibilityType_Enum.Public,"'E_LoadOptions({InternalName})'", true)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions",
			typeof(Icons), InternalNameVisible = false)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Write-only; once set, ExportAction takes its grid from here instead of from the parent
		// node.
		internal GridNode DummyActionsGridNode
		{
			set { this._dummyActionsGridNode = value; }
		}

		public IEnumerable<ActionNode> Actions
		{
			get { return this.GetChildrenByType<ActionNode>(); }
		}

		// Selects the output style used by GetWebForm, Initialize, GetVariables and the two
		// generated methods; its visibility in the property grid is decided by IsVisibleProperty.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Default")]
		[Category("Appearance")]
		public RenderEnum Render
        {
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

        // Read-only key compared with the InternalName of layout definition children to find the
        // slot this node fills; an empty value makes the GetLayoutDefined* helpers and
        // GetDefaultActionType return null.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }
        // Render is shown only when the root form's generator is not Default; any other property
        // name throws. The root element must be a WebFormNode, since the cast result is used
        // without a null check.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
                WebFormNode parentForm = FormDesignerPart.RootElement as WebFormNode;
				return (parentForm.WebFormGenerator != WebFormGenerators_Enum.Default);
			}	
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

        // Only the Load event in gxui mode contributes code: a new line followed by "Do" and the
        // LoadOptions event name, so the toolbar data is built when the panel loads. Every other
        // event or mode returns an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.Load:
                    if (Render == RenderEnum.gxui)
                    {
                        sb.AppendFormat("{0}Do {1}", Environment.NewLine, GetEventNameFromId("LoadOptions"));
                    }
                        break;
            }

            return sb.ToString();
        }

        // Iterator, so nothing runs until enumerated. In gxui mode it yields three variables whose
        // ids match the VariableDef attributes: the toolbar container (gxuiToolbar), one item
        // reused for each plain button, and one item reused for each combo menu (both
        // gxuiToolbarItem). In Default mode it yields nothing.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (this.Render == RenderEnum.gxui)
			{
				WebPanel panelObject = varParts.KBObject as WebPanel;

				Variable toolbarOptions = new Variable(panelObject.Variables);
				DataType.ParseInto(panelObject.Model, "gxuiToolbar", toolbarOptions);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(toolbarOptions, "ToolbarOptions");

				Variable toolbarOption = new Variable(panelObject.Variables);
				DataType.ParseInto(panelObject.Model, "gxuiToolbarItem", toolbarOption);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(toolbarOption, "ToolbarOption");

				Variable menuOption = new Variable(panelObject.Variables);
				DataType.ParseInto(panelObject.Model, "gxuiToolbarItem", menuOption);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(menuOption, "MenuOption");
			}
		}

		// Returns an empty string when there are no children. Otherwise it opens a full-width
		// responsive table with a single row and adds the left-region cell before the right-region
		// cell.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			if (this.Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());

				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
            return sb.ToString();
		}

		// Filters children by Region, casting each one to IWebFormAction, so every child must
		// implement that interface. A region with no actions adds no cell at all. Otherwise it
		// adds one cell holding a nested one-row table with one cell per action, in child order.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> actions = this.Children.Where(action => (action as IWebFormAction).Region == region);
			string tablePosition;
			// The left and right nested tables get different CSS classes so the layout can align
			// them separately.
			if (region == Region_Enum.Left)
				tablePosition = "LanviRaTableActionsLeftContainer";
			else
				tablePosition = "SELDAZOTableActionsRightContainer";
			if (actions.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), tablePosition))
				  .Append(WebLayoutHelper.BeginTableRow());
		
				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow())
					.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		// Picks the grid in this order: the dummy grid, then the parent if it is a GridNode,
		// otherwise null. The ExportAction is created on the first call where the grid wants
		// export. Later calls return that same instance without comparing grids, and return null
		// whenever the current grid does not want export.
		public IWebFormAction ExportAction()
		{
			GridNode grid;
			if(this._dummyActionsGridNode != null)
				grid = this._dummyActionsGridNode;
			else if(this.Parent != null)
                grid = this.Parent as GridNode;
			else 
				return null;

            if(grid != null && grid.ShouldGenerateExport())
			{
                if (_exportAction == null)
                {
                    _exportAction = new ExportAction(grid.ExportGenerator.ExportSpreadSheet, grid);
                }
                return _exportAction;
			}
			return null;
		}

        // True when any ActionNode child, or the export action, has exactly this Position string.
        public bool HasActionWithPosition(string region)
        {
            ActionsNode actionsNode = this;
            if (actionsNode.Actions != null && actionsNode.Actions.Where(action => action.Position == region).Count() > 0)
                return true;
            else if (this.ExportAction() != null && this.ExportAction().Position == region)
                return true;
            else
                return false;
        }

		// Combines the children that implement IWebFormAction with the standard actions (at most
		// the export action). Union also drops any reference that appears twice.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            if (GetStandardActions() != null)
            {
                return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
            }

            return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
        }

        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Iterator yielding the export action when there is one, and nothing otherwise; it calls
        // ExportAction twice.
        public IEnumerable<IWebFormAction> GetStandardActions()
        {
            if(ExportAction() != null)
                yield return ExportAction();
                
        }

        // Actions whose Position is not one of the regions the layout offers; without this step
        // they would never be rendered.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Returns null, not an empty string, when no action matches. Orphans are appended only for
        // the "Grid-Associated (Left)" position. For example, if a layout offers only that region
        // and an action has Position "Top", the action is an orphan and is rendered in the left
        // table after the actions placed there directly.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position);
			
            if (position == "Grid-Associated (Left)")
                actions = actions.Concat(GetOrphanActions(layoutObject));

			if(actions.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach(IWebFormAction action in actions)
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

		// Default mode writes a full-width table with two cells: Left-region actions in the first
		// and Right-region actions in the right-aligned second. Each child is cast to
		// IWebFormAction, so a child that is not one throws. gxui mode writes a single Toolbar
		// tag. Any other Render value yields an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
            RenderEnum render = this.Render;
            if (render == RenderEnum.Default)
            {
                sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");
                foreach (IWebFormAction action in this.Children)
                {
                    if (action.Region == Region_Enum.Left)
                    {
                        sb.Append(action.GetWebForm(webFormPart));
                    }
                }
                sb.Append("</TD>");
                sb.Append("<TD align=\"right\">");
                foreach (IWebFormAction action in this.Children)
                {
                    if (action.Region == Region_Enum.Right)
                    {
                        sb.Append(action.GetWebForm(webFormPart));
                    }
                }
                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());
            }
            else if (render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
            }
            return sb.ToString();
		}
		
		// Binds the toolbar control name from ActionsToolbar and its Data to the ToolbarOptions
		// variable. The ampersand is written as &amp; so the output still parses as XML in
		// ApplyTransformationToHtmlForm.
		private string getGxUIToolbarPropertiesString()
		{
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");

            
			return sb.ToString();
		}

        // Does nothing without ActionNode children. It parses the abstract form, which must be
        // well-formed XML with a single root, and keeps only the root's inner XML. That markup
        // replaces the content of each node matched by the slot's XPath, and each node's id
        // becomes the container table name. A slot named LayoutSlotName must exist, because the
        // cast result is used without a null check.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!GetChildrenByType<ActionNode>().Any())
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string toolbarHtml = doc.DocumentElement.InnerXml;

            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            XmlNodeList attributesTable = xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression);

            foreach(XmlNode node in attributesTable)
            {
                WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                node.InnerXml = toolbarHtml;
            }
        }

        // Same steps as ApplyTransformation, but it uses GetWebForm output and the slot's HTML
        // XPath, and it sets the controlName attribute instead of id. In gxui mode the parsed root
        // is the Toolbar tag, so its inner XML is empty.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!GetChildrenByType<ActionNode>().Any())
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string toolbarHtml = doc.DocumentElement.InnerXml;

            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            XmlNodeList attributesTable = htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression);

            foreach (XmlNode node in attributesTable)
            {
                WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                node.InnerXml = toolbarHtml;
            }

        }


        // Maps the slot's AttributesTable control name to this node's container table; the indexer
        // replaces any earlier mapping for the same name. The slot must exist.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");

        }

        // Returns null in Default mode. Code is built in two buffers, and the security checks end
        // up before the toolbar-loading code. The activity index starts at 1 and is threaded
        // through every action, top-level ones first and then those inside combos. It rises only
        // for actions with a security check. For example, three buttons where only the first and
        // third have checks use items 1 and 2 and leave the counter at 3.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            if (Render == RenderEnum.Default)
                return null;

            StringBuilder securityChecksb = new StringBuilder();
            
            StringBuilder sbLoadUserControlSDT = new StringBuilder();
            sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("ToolbarOptions"));
            int nextSecurityActivityIndex = 1;            
            foreach (ActionNode ac in GetChildrenByType<ActionNode>())
	    	{                
                int nextIndex = nextSecurityActivityIndex;
                
                addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", nextIndex, true, out nextSecurityActivityIndex);                                
            }
            foreach (ComboNode combo in GetChildrenByType<ComboNode>())
            {
                // Each combo becomes a Menu-type toolbar item whose children are added to its
                // Items list rather than to the toolbar's Buttons.
                sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("MenuOption"));
                sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
                sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
                sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));
                
                
                foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
                {                    
                    int nextIndex = nextSecurityActivityIndex;
                    addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", nextIndex, false, out nextSecurityActivityIndex);
                }
                    
                // The menu is added only if at runtime it ended up with items, so a combo whose
                // actions all failed authorization does not appear.
                sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", this.GetVariableNameFromId("MenuOption"));
                sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"),  this.GetVariableNameFromId("ToolbarOptions"));
                sbLoadUserControlSDT.Append("EndIf\n");
            }

            // A counter above 1 means at least one check was written. The single authorization
            // call for the whole activity list is emitted after all checks have been appended.
            if (nextSecurityActivityIndex > 1)
            {
                securityChecksb.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
            }
            // AppendLine adds a trailing new line after the loading code.
            securityChecksb.AppendLine(sbLoadUserControlSDT.ToString());
            return securityChecksb.ToString();
        }

        // A null security code means the action is added unconditionally. Otherwise the check goes
        // into the security buffer, and the item code is wrapped in an If on the ActivityList
        // entry at the incoming index, indented one tab. For example, with index 2 this emits "If
        // &ActivityList.Item(2).IsAuthorized" (the variable name comes from the root element) and
        // returns 3. With no check it returns the index unchanged.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, 
            int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string check = ac.GenerateSecuritySDTLoadCode("");
            bool conditionalAdd = (check != null);
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
            if (conditionalAdd)
            {
                securityChecksb.Append("//Check action security before loading\n");
                securityChecksb.AppendFormat("{0}\n", check);
                sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), (nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
                tabs = tabs + "\t";
            }

            sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
            sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
            // Only image-type actions get an Icon, taken from the link of their image.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
            }
            // Top-level actions go to the toolbar's Buttons, while combo actions go to the current
            // menu's Items.
            if (addToMainMenu)
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
            else
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
            
            if (conditionalAdd)
            {
                sbLoadUserControlSDT.Append("EndIf\n");
            }
        }


        // Generates a Do Case on the toolbar's ButtonPressedId with one Case per action
        // InternalName, and each body is the action's own main method content. In XPath terms the
        // path .//Action reaches actions at any depth, which matches the menu items built in
        // GenerateLoadOptionsCode. Returns null unless Render is gxui.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            if (Render != RenderEnum.gxui)
                return null;
            StringBuilder sb = new StringBuilder();
            sb.Append("Do Case\n");

            foreach (ActionNode action in this.SelectElements(".//Action"))
            {
                sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", this.GetControlNameFromId("ActionsToolbar"), action.InternalName);
                sb.Append(action.GenerateMainMethodContentForAction());
                sb.AppendLine();
            }
            sb.Append("Endcase\n");

            return sb.ToString();
        }

        // The generated methods take no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means user-supplied parameters are not kept for these methods.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // True for any non-Default render, or whenever the parent is a grid, even in Default mode.
        public bool HandlesActionInitialization
        {
            get
            {
                return (Render != RenderEnum.Default || Parent is BaseGridNode);
            }
        }

        // Only non-Default renders dispatch action invocations themselves.
        public bool HandlesActionInvocation
        {
            get
            {
                return (Render != RenderEnum.Default);
            }
        }
        // In gxui mode it returns empty outputs and passes the index through unchanged, so the
        // caller's numbering of activity-list items does not advance for these actions. Other
        // modes defer to the base implementation.
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            //Actions are handled by GenerateLoadOptionsCode
            if (Render == RenderEnum.gxui)
            {                
                loadSDT = string.Empty;
                checkPermission = string.Empty;    
                afterIndex = beforeIndex;                
                return false;
            }            
            else
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);            
        }

        // The gxui toolbar always draws images.
        public bool AlwaysRendersImages
        {
            get { return this.Render == RenderEnum.gxui; }
        }

        // The gxui toolbar always draws tooltips.
        public bool AlwaysRendersTooltips
        {
            get { return this.Render == RenderEnum.gxui; }
        }

        // Returns null when there is no slot name, the parent is not a LayoutContentNode, or no
        // slot of the actions kind matches; otherwise it returns the slot's default button class.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (String.IsNullOrEmpty(LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
                        c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

            if (actionsNode != null)
            {
                return actionsNode.DefaultButtonClass;
            }

            return null;
        }


        // Same lookup as for the button class, but it returns the slot's default image class.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (String.IsNullOrEmpty(LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
                        c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

            if (actionsNode != null)
            {
                return actionsNode.DefaultImageClass;
            }

            return null;
        }

        // Same lookup, but it returns the slot's default text class.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (String.IsNullOrEmpty(LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
                        c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

            if (actionsNode != null)
            {
                return actionsNode.DefaultTextClass;
            }

            return null;
        }

        // Returns the slot's default action type boxed as object. A missing slot or an empty slot
        // name gives null, because boxing an empty nullable enum yields a null reference.
        internal object GetDefaultActionType()
        {
            if (String.IsNullOrEmpty(LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            ActionTypeEnum? actionType = null;
            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
                        c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

            if (actionsNode != null)
            {
                actionType = actionsNode.DefaultType;
            }

            return actionType;
        }
        
        public override int GetHelpPageId() { return 19921; }
    }
}

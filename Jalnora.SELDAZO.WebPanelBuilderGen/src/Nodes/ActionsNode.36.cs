/*
 * Represents a group of actions in a web panel designer and turns its child actions into generated
 * form markup and generated event and subroutine source text. The Render property picks one of two
 * outputs. In Default mode, child actions are laid out as HTML tables split into left and right
 * regions. In gxui mode, a single toolbar user control is emitted, bound to an SDT variable that a
 * generated LoadOptions subroutine fills at Load, with ExecuteAction dispatching on the pressed
 * button's id. The layout methods find the LayoutDefinitionActionsNode whose InternalName equals
 * LayoutSlotName and inject this node's markup into it. An export action built from a grid is
 * merged with the child actions whenever actions are filtered by position.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.TypeEditors;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Expressions;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Menu;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.EventGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Cells;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ActionsToolbar", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.User, ControlVisibilityType_Enum.Internal, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_LoadOptions({InternalName})'", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.User, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.User, "{InternalName}_ToolbarOption", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.User, "{InternalName}_ToolbarMenu", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		#region Public Static
		// Write-only. When set, ExportAction takes its grid from here ahead of the parent, so an
		// export action can exist even when Parent is not a GridNode.
		internal GridNode DummyActionsGridNode
        {
            set
            {
                _dummyActionsGridNode = value;
            }
        }

		// Child nodes of type ActionNode as returned by GetChildrenByType. The export action from
		// ExportAction is not part of this sequence.
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return base.GetChildrenByType<ActionNode>();
			}
		}
		#endregion

		#region Public Properties

		// Read-only in the property grid. Its value must equal the InternalName of a
		// LayoutDefinitionActionsNode in the layout. The transformation methods and the
		// GetLayoutDefined methods look that node up by this name, and the GetLayoutDefined
		// methods return null while it is empty.
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		// Chooses between the table layout (Default) and the gxui toolbar. Nearly every generator
		// here branches on it. Whether it is shown in the property grid is decided by
		// IsVisibleProperty through the resolver attribute.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		[Category("Appearance")]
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
		#endregion

		#region Public Methods

        // Only "Render" has a rule: it is visible when the root WebFormNode's WebFormGenerator
        // differs from the enum's default value. Any other name throws with the name and this
        // node's Path, so each new property tagged with the resolver needs its own case here.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Render":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum);
            }

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        // Emits a call to the LoadOptions subroutine only for the Load event and only in gxui
        // mode. The subroutine name comes from the MethodDef pattern. The leading line break
        // starts the Do on a fresh line after whatever the caller has already written.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();

            switch (event_type)
            {
                case Event_Type.Load:
                    if (Render == RenderEnum.gxui)
                    {
                        sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
                    }
                    break;
            }

            return sb.ToString();
        }

        // In gxui mode, yields one gxuiToolbar variable and two gxuiToolbarItem variables, tagged
        // with the VariableDef ids that GetVariableNameFromId later resolves. In Default mode it
        // yields nothing, so the toolbar variables do not exist in that mode.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (Render == RenderEnum.gxui)
            {
                WebPanel wp = varParts.KBObject as WebPanel;
                Variable variable = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, "gxuiToolbar", variable);
                yield return new FormVariable(variable, "ToolbarOptions");

                variable = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "ToolbarOption");

                variable = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "MenuOption");
            }
        }

        /// <summary>
        /// Gets the code for the webform
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Returns an empty string when the node has no children. Otherwise it builds a
            // full-width responsive table with one row holding up to two cells, left region first.
            // For example, two left actions and no right ones give a single cell containing an
            // inner table with two action cells.
            StringBuilder sb = new StringBuilder();

            if (Children.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());

                AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
                AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

		// Appends nothing when no child belongs to the region. Otherwise it adds one cell holding
		// an inner table whose CSS class depends on the region, with one cell per action in child
		// order.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
            var actionList = Children.Where(action => (action as IWebFormAction).Region == region);
			string actionTableClass = "LanviRaTableActionsLeftContainer";

            if (region == Region_Enum.Right)
			{
				actionTableClass = "SELDAZOTableActionsRightContainer";
			}
			
			if (actionList.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), actionTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actionList)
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

        // Uses the dummy grid first and the parent grid second, and returns null when neither
        // exists or the grid says not to export. The action is created once and cached in
        // _exportAction. ShouldGenerateExport is still checked on every call, so a cached action
        // is hidden again by returning null if that check fails later.
        public IWebFormAction ExportAction()
        {
            GridNode grid = null;

            if (_dummyActionsGridNode != null)
            {
                grid = _dummyActionsGridNode;
            }
            else if (Parent is GridNode)
            {
                grid = Parent as GridNode;
            }

            if (grid == null)
            {
                return null;
            }

            if (!grid.ShouldGenerateExport())
            {
                return null;
            }

            if (_exportAction == null)
            {
                _exportAction = new ExportAction(grid.ExportGenerator.ExportSpreadSheet, grid);
            }

            return _exportAction;
        }

        // Checks ActionNode children first and then the export action. ExportAction is called
        // twice here, but after the first creation both calls return the cached instance.
        public bool HasActionWithPosition(string region)
        {
            if (Actions != null && Actions.Where(action => action.Position == region).Count() > 0)
            {
                return true;
            }
            else if (this.ExportAction() != null && this.ExportAction().Position == region)
            {
                return true;
            }

            return false;
        }

        // Union drops repeated items by default equality, so an object that is both a child and a
        // standard action is listed only once.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            if (GetStandardActions() != null)
            {
                return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
            }
            else
            {
                return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
            }
        }

        // Matches Position by exact, case-sensitive string equality.
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // An iterator, so ExportAction runs again each time the sequence is enumerated, not once
        // when this method is called.
        public IEnumerable<IWebFormAction> GetStandardActions()
        {
            if (ExportAction() != null)
            {
                yield return ExportAction();
            }
        }

        // Orphan actions are those whose Position names a region the given layout object does not
        // offer.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Returns null rather than an empty string when no action matches. Each action gets its
        // own cell using the given cellClass inside one table named controlName.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> actionList;

            actionList = GetActionsWithPosition(position);

            // Orphan actions are appended only to the left grid-associated position. Actions
            // placed in a region the layout lacks therefore still render, after the actions that
            // belong there.
            if (position == "Grid-Associated (Left)")
            {
                actionList = actionList.Concat(GetOrphanActions(layoutObject));
            }

            if (actionList.Any())
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actionList)
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                    sb.Append(action.GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

		// In Default mode, builds a 100% wide table with one row: a left cell with left-region
		// actions and a right-aligned cell with right-region actions, each rendered by the
		// action's own GetWebForm. In gxui mode it emits only the toolbar tag, and the buttons
		// come from the LoadOptions code at run time. Any other Render value yields an empty
		// string.
		public string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();

            switch (Render)
            {
                case RenderEnum.Default:                    
                    ///Props Table Open Tag
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                    ///Left Props Open Tag
                    sb.Append("<TR>");
                    sb.Append("<TD>");

                    foreach (IWebFormAction action in Children.Where(c => (c as IWebFormAction).Region == Region_Enum.Left))
                    {
                        sb.Append(action.GetWebForm(webFormPart));
                    }

                    sb.Append("</TD>");

                    ///Right Props Open Tag
                    sb.Append("<TD align=\"right\">");

                    foreach (IWebFormAction action in Children.Where(c => (c as IWebFormAction).Region == Region_Enum.Right))
                    {
                        sb.Append(action.GetWebForm(webFormPart));
                    }

                    ///Right Props Close Tag
                    sb.Append("</TD>");
                    sb.Append("</TR>");

                    ///Props Table Close Tag
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
                    break;
                case RenderEnum.gxui:
                    sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
                    break;
            }

            return sb.ToString();
        }

        // The ampersand marking a variable reference is written as an entity so the tag stays
        // well-formed XML when ApplyTransformationToHtmlForm loads it. For example, a variable
        // named X_ToolbarOptions gives Data="&amp;X_ToolbarOptions".
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");

            return sb.ToString();
        }

        // Runs only when ActionNode children exist. The abstract form is parsed and only the
        // root's InnerXml is kept, dropping the outer responsive table. Each layout element
        // matched by the slot's XPath then receives that content and takes the outer table's
        // control name as its id, so it stands in for the dropped element.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument htmlDocument = new XmlDocument();
                htmlDocument.LoadXml(GetAbstractWebForm(((WebPanel)FormDesignerPart.KBObject).Parts.Get<WebFormPart>()));
                string htmlForm = htmlDocument.DocumentElement.InnerXml;
                LayoutDefinitionActionsNode ln = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

                foreach (XmlNode xn in xml.SelectNodes(ln.AttributesTableXpathSearchExpression))
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(xn, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    xn.InnerXml = htmlForm;
                }
            }
        }

        // Matches the abstract variant, but uses GetWebForm and sets controlName instead of id. In
        // gxui mode the whole root is kept because the root is the toolbar tag itself. In Default
        // mode only the row inside the outer table is kept.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionsNode ln = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
            string html;

            if (GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument htmlDocument = new XmlDocument();
                htmlDocument.LoadXml(GetWebForm(((WebPanel)FormDesignerPart.KBObject).Parts.Get<WebFormPart>()));
                html = Render == RenderEnum.gxui ? htmlDocument.DocumentElement.OuterXml : htmlDocument.DocumentElement.InnerXml;

                foreach (XmlNode xn in htmlForm.SelectNodes(ln.AttributesTableHTMLXpathSearchExpression))
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(xn, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    xn.InnerXml = html;
                }
            }
        }

        // Maps the slot's AttributesTable control name to this node's responsive table name, so
        // references to the layout's control resolve to the table this node generates.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode ln = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

            controlNameMap[ln.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        // A non-null result from GenerateSecuritySDTLoadCode marks the action as secured. Its
        // check goes into securityChecksb, and its item code is wrapped in an IsAuthorized test on
        // the activity list entry at nextSecurityActivityIndexBefore. Only secured actions advance
        // the index: secured A uses Item(1), an unsecured B uses none, and a secured C uses
        // Item(2). Adding a tab to tabs affects only this call.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string securityCheck = ac.GenerateSecuritySDTLoadCode(string.Empty);
            bool requiresSecurity = securityCheck != null;

            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (requiresSecurity)
            {
                securityChecksb.Append("//Check action security before loading\n");
                securityChecksb.Append(string.Format("{0}\n", securityCheck));
                sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
                ++nextSecurityActivityIndexAfter;
                tabs += "\t";
            }

            sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
            sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);

            // Only image-type actions get an icon, built from the image's name in the model
            // followed by Link().
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);
            }

            // Top-level actions become toolbar buttons. Actions inside a combo become items of the
            // current menu variable, which the caller must have created first.
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
            }
            else
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
            }

            if (requiresSecurity)
            {
                sbLoadUserControlSDT.Append("EndIf\n");
            }
        }

        // Builds one Case per Action element found anywhere below this node, including those
        // inside combos, because the XPath starts with a descendant search. The case compares
        // ButtonPressedId with the action's InternalName, the same Id that LoadOptions assigns.
        // Returns null in Default mode.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            if (Render == RenderEnum.gxui)
            {
                StringBuilder sb = null;

                sb = new StringBuilder();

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

        // Item code is collected in sb and security checks in securityChecksb, and the item code
        // is appended after the checks. This order fills the activity list before any item tests
        // IsAuthorized. One counter, starting at 1, runs across top-level actions and then all
        // combo children in that order, so their list indexes never collide.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
            if (Render == RenderEnum.gxui)
            {
            StringBuilder sb = null;
            StringBuilder securityChecksb = null;

            int nextSecurityActivityIndex = 1;

            securityChecksb = new StringBuilder();
                sb = new StringBuilder();
                sb.Append(string.Format("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions")));

                foreach (ActionNode ac in GetChildrenByType<ActionNode>())
                {
                    int nextSecurityActivityIndexAfter = 0;

                    addActionToLoadEvent(ac, securityChecksb, sb, string.Empty, nextSecurityActivityIndex, true, out nextSecurityActivityIndexAfter);
                    nextSecurityActivityIndex = nextSecurityActivityIndexAfter;
                }

                // Each combo becomes a menu-type entry. It is added to the toolbar only when at
                // run time at least one of its child items passed authorization and was added.
                foreach (ComboNode combo in GetChildrenByType<ComboNode>())
                {
                    sb.Append(string.Format("&{0} = new()\n", GetVariableNameFromId("MenuOption")));

                    sb.Append(string.Format("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName));
                    sb.Append(string.Format("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption));
                    sb.Append(string.Format("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption")));

                    foreach (ActionNode action in combo.GetChildrenByType<ActionNode>())
                    {
                        int nextSecurityActivityIndexAfter = 0;

                        addActionToLoadEvent(action, securityChecksb, sb, string.Empty, nextSecurityActivityIndex, false, out nextSecurityActivityIndexAfter);
                        nextSecurityActivityIndex = nextSecurityActivityIndexAfter;
                    }

                    sb.Append(string.Format("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption")));
                    sb.Append(string.Format("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions")));
                    sb.Append("EndIf\n");
                }

                // If Security Required, create SDT object before empty SDT and security checks
                if (nextSecurityActivityIndex > 1)
                {
                    securityChecksb.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
                }

                securityChecksb.AppendLine(sb.ToString());

                return securityChecksb.ToString();
            }

            return null;
		}

		#endregion
		
		#region Internal 

		// No parameter list is supplied for any MethodDef of this node, and user-written
		// parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method) 
		{
			return false;
		}
		#endregion

		#region IRuntimeActionImplementer
        // Initialization is claimed in gxui mode or under a grid node. Invocation is claimed only
        // in gxui mode, matching GenerateExecuteActionCode, which produces code only in that mode.
        public bool HandlesActionInitialization
        {
            get 
            {
                return Render == RenderEnum.gxui || Parent is BaseGridNode; 
            }
        }

        public bool HandlesActionInvocation
        {
            get
            {
                return Render == RenderEnum.gxui;
            }
        }
        #endregion

        // In gxui mode it reports no security code and leaves the index unchanged, since the
        // LoadOptions code emits its own checks. In Default mode the base class handles security.
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if ( Render == RenderEnum.gxui )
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

        // In gxui mode, images and tooltips are always rendered, whatever the individual action
        // settings are.
        public bool AlwaysRendersImages
        {
            get { return Render == RenderEnum.gxui; }
        }

        public bool AlwaysRendersTooltips
        {
            get { return Render == RenderEnum.gxui; }
        }
        #region Internal

        // Returns null when the slot name is empty, the parent is not a LayoutContentNode, or no
        // actions definition in the parent's layout has that name. The next three methods use the
        // same lookup and differ only in the value they return.
        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutActions = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutActions != null)
                {
                    return layoutActions.DefaultButtonClass;
                }
            }

            return null;
        }

        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutActions = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

                if (layoutActions != null)
                {
                    return layoutActions.DefaultImageClass;
                }
            }

            return null;
        }

        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutActions = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

                if (layoutActions != null)
                {
                    return layoutActions.DefaultTextClass;
                }
            }

            return null;
        }

        // Returns object so that null can mean no layout default. A found value is boxed as a
        // nullable ActionTypeEnum.
        internal object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutActions = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutActions != null)
                {
                    return (ActionTypeEnum?)layoutActions.DefaultType;
                }            
            }
            return null;
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 19921;
        }
    
    }
}

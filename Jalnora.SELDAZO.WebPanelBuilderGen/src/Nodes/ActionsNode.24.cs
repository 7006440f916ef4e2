/*
 * Defines a designer node that groups action children and generates their form markup and event
 * code in one of two render modes. In Default mode the actions go into an HTML table, with
 * left-region actions in one cell and right-region actions in a right-aligned cell. In gxui mode a
 * single toolbar control replaces that table. The toolbar is fed by three declared variables, a
 * LoadOptions subroutine fills them with buttons and menu groups, and an ExecuteAction event
 * dispatches on the pressed button id. For dynamic layouts, an abstract responsive table with left
 * and right cells is built and injected into the XML placeholders of the layout slot named by
 * LayoutSlotName. Grid helpers merge the child actions with the enabled export generators of a
 * parent GridNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Common.Framework.Command;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.ComponentModel;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOptions", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOption", true)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarMenu", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "{InternalName}_Toolbar", false)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Other, ControlVisibilityType_Enum.Public, "ActionsContainerTableLeft_{InternalName}", true)]
    [MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}_Toolbar.ButtonPressed", true)]
    [MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_LoadOptions({InternalName})'", true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // In gxui mode, security is emitted by GenerateLoadOptionsCode around each toolbar option,
        // so the base security code is suppressed. The method returns false with empty strings and
        // afterIndex equal to beforeIndex, which leaves the caller's activity index sequence
        // untouched. Every other render defers to the base implementation.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (this.Render == RenderEnum.gxui)
            {
                afterIndex = beforeIndex;
                loadSDT = String.Empty;
                checkPermission = String.Empty;
                return false;
            }
            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        // The parent is cached lazily, only when it is a GridNode. Once cached, or once assigned
        // through the setter, that value is returned even if Parent later changes. While Parent is
        // not a GridNode the field stays null and the type check runs again on each read.
        internal GridNode ParentGridNode
        {
            get
            {
                if (_parentGridNode == null)
                {
                    if (this.Parent is GridNode)
                        _parentGridNode = (GridNode)this.Parent;
                }

                return _parentGridNode;
            }
            set
            {
                _parentGridNode = value;
            }
        }

        // Holds the children of type ActionNode as returned by GetChildrenByType.
        // HasActionWithPosition and both ApplyTransformation methods use it to decide whether
        // there is anything to render.
        public IEnumerable<ActionNode> Actions
        {
            get
            {
                return this.GetChildrenByType<ActionNode>();
            }
        }

        // Selects between Default HTML table output and the gxui toolbar. Most generators below
        // branch on this value, and IsVisibleProperty decides whether it appears in the property
        // grid.
        [Category("Appearance")]
        [DefaultValue("Default")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public RenderEnum Render
        {
            get { return this.GetPropertyValue<RenderEnum>("Render"); }
            set { this.SetPropertyValue("Render", value); }
        }

        // Read-only in the property grid. The value is matched against the InternalName of the
        // layout definition children to find this node's slot, and while it is empty the
        // layout-defined class helpers return null.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }


        #region Methods

        // Only "Render" has a rule: it is hidden when the root WebFormNode uses the Java
        // generator. Any other property name throws, so a new property wired to this resolver
        // needs its own case here.
        public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Render":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Java);
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }



        // Only LOAD_USERCONTROL in gxui mode contributes anything: a Do of the LoadOptions
        // subroutine, so the toolbar data is filled before the control is used. Every other event,
        // including both override events, yields an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();

            switch (event_type)
            {
                case Event_Type.LOAD_USERCONTROL:
                    if (Render == RenderEnum.gxui)
                    {
                        sb.AppendLine("Do " + this.GetEventNameFromId("LoadOptions"));
                    }
                    break;
                case Event_Type.OVERRIDE_EXECUTE_CALL:
                case Event_Type.OVERRIDE_EXECUTE:
                    break;
            }
            return sb.ToString();
        }

        // This is an iterator, so the body runs only when the result is enumerated. It yields
        // nothing in Default mode. In gxui mode it yields three variables whose ids match the
        // VariableDef attributes: ToolbarOptions typed gxuiToolbar, and ToolbarOption and
        // MenuOption both typed gxuiToolbarItem.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
        {
            if (this.Render == RenderEnum.gxui)
            {
                Jalnora.Genexus.Common.Objects.WebPanel webPanel = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

                Jalnora.Genexus.Common.Variable vToolbar = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbar", vToolbar);
                yield return new FormVariable(vToolbar, "ToolbarOptions");

                Jalnora.Genexus.Common.Variable vToolbarOption = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", vToolbarOption);
                yield return new FormVariable(vToolbarOption, "ToolbarOption");

                Jalnora.Genexus.Common.Variable vToolbarMenu = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", vToolbarMenu);
                yield return new FormVariable(vToolbarMenu, "MenuOption");
            }
        }

        #endregion

        #region IWebFormGenerator Members

        // Returns an empty string when the node has no children. Otherwise it returns a full-width
        // responsive table with one row holding the left cell first, then the right cell.
        // ApplyTransformation parses this string as an XML document, so the output must stay a
        // single root element.
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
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

        // Filters the children by their Region. The right region gets the right container class;
        // any other region gets the left one. When the region has no actions no outer cell is
        // emitted at all, so the row may hold just one cell. Each action sits in its own cell
        // inside a single inner row.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, Region_Enum region)
        {
            var children = this.Children.Where(action => (action as IWebFormAction).Region == region);
            string controlClass = (region == Region_Enum.Right) ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

            if (children.Count() > 0)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), controlClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in children)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append(action.GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

                }
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }
        }

        // Compares each ActionNode child's Position string with the given region. Unlike
        // GetActionsWithPosition, this ignores the parent grid's standard actions.
        public bool HasActionWithPosition(string region)
        {
            if (Actions != null)
                return Actions.FirstOrDefault(action => action.Position == region) != null;
            return false;
        }

        // Combines the children that implement IWebFormAction with the enabled export generators
        // of the parent grid when one exists. Union drops duplicates under default equality.
        // GetEnabledStandardActions is evaluated again for the null test and for the union.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> list = this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();

            if (GetEnabledStandardActions() != null)
            {
                list = list.Union(GetEnabledStandardActions());
            }

            return list;
        }

        // Filters by an exact Position string match over both the child actions and the grid
        // standard actions.
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // The null-conditional makes the result null, not an empty sequence, when there is no
        // parent GridNode, so callers must test for null as GetAllIWebFormActions does. The
        // returned query is deferred and reads ExportGenerators only when enumerated.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            GridNode gridNode = this.ParentGridNode;
            IEnumerable<IWebFormAction> list = gridNode?.ExportGenerators.List.Where(x => x.ShouldBeGenerated);

            return list;
        }

        // Returns the actions whose Position is not among the layout's AvailableActionsRegions,
        // meaning they have no slot of their own in that layout.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Takes the actions at the given position that have ShouldBeGenerated set. For the left
        // grid-associated position it also appends the orphan actions, so actions whose position
        // the layout lacks still render there. For example, an action with Position "Top" in a
        // layout offering only the two grid-associated regions lands in the left table. Returns
        // null, not an empty string, when nothing matches. Otherwise each action gets its own cell
        // in a single-row table.
        public string GenerateAbstractWebFormForGridAssociatedActions(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> children = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

            if (position == "Grid-Associated (Left)")
            {
                children = children.Concat(GetOrphanActions(layoutObject));
            }

            if (!children.Any())
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            foreach (IWebFormAction action in children)
            {
                sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                sb.Append(action.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        // In Default mode, a full-width table has one row with two cells: left-region actions
        // first, then right-region actions in a right-aligned cell. Children in any other region
        // appear in neither cell. In gxui mode the output is a single self-closing toolbar
        // element. Any other Render value yields an empty string.
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Render == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");
                foreach (var action in this.Children)
                {
                    if ((action as IWebFormAction).Region != Region_Enum.Left)
                    {
                        continue;
                    }

                    sb.Append((action as IWebFormAction).GetWebForm(webFormPart));
                }

                sb.Append("</TD>");

                sb.Append("<TD align=\"right\">");
                foreach (var action in this.Children)
                {
                    if ((action as IWebFormAction).Region != Region_Enum.Right)
                    {
                        continue;
                    }
                    sb.Append((action as IWebFormAction).GetWebForm(webFormPart));
                }

                sb.Append("</TD>");
                sb.Append("</TR>");

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }
            else if (Render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }


            return sb.ToString();
        }

        // Builds the toolbar attributes: the control name from the ActionsToolbar id, Data bound
        // to the ToolbarOptions variable, and a 100% width. The variable reference is prefixed by
        // an XML-escaped ampersand, and each attribute ends with a space so the pieces join
        // cleanly inside the element.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");

            return sb.ToString();
        }

        // Parses the abstract form and keeps only the inner XML of its root, which is the content
        // of the responsive table. It then finds the layout slot named by LayoutSlotName. For
        // every node matched by that slot's XPath, it sets the id to this node's responsive table
        // name and replaces the node's content. When there are no actions, the placeholders are
        // left as they were.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.Actions.Any())//because if there is no actions in the slot the html placeholders should be empty
            {
                XmlDocument abstractForm = new XmlDocument();
                abstractForm.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>()));
                string htmlNodes = abstractForm.DocumentElement.InnerXml;

                var actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                XmlNodeList tables = xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression);
                foreach (XmlNode table in tables)
                {
                    table.SetProperty("id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    table.InnerXml = htmlNodes;
                }
            }
        }

        // Works like ApplyTransformation, but for the HTML form built by GetWebForm. In gxui mode
        // the toolbar element is the root itself, so OuterXml keeps it. In Default mode the root
        // is the wrapping table, so only its rows are copied. Here the controlName attribute is
        // set instead of id.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.Actions.Any())//because if there is no actions in the slot the html placeholders should be empty
            {
                XmlDocument webForm = new XmlDocument();
                webForm.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>()));
                string htmlNodes = (Render == RenderEnum.gxui) ? webForm.DocumentElement.OuterXml : webForm.DocumentElement.InnerXml;

                var actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                XmlNodeList traditionalTable = htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression);
                foreach (XmlNode tt in traditionalTable)
                {
                    tt.SetProperty("controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    tt.InnerXml = htmlNodes;
                }
            }
        }

        // Maps the layout slot's AttributesTable control name to this node's responsive table
        // name, so references in the layout are renamed. This runs whether or not any actions
        // exist, and it overwrites any earlier entry under the same key.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }
        #endregion

        #region Generators

        // Appends the gxui code for one action. When the action yields security code, that code
        // goes into securityChecksb, and the option block is wrapped in an If on the ActivityList
        // item at the current index, which then advances by one. For example, before=3 with a
        // secured action tests Item(3) and returns after=4. Without security the index passes
        // through unchanged.
        void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            tabs += "\t";
            string securityCode = ac.GenerateSecuritySDTLoadCode();
            bool hasSecurity = securityCode != null;
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            //Security
            if (hasSecurity)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(securityCode);

                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
            }

            // Each option reuses the same ToolbarOption variable, reset with new() so that earlier
            // values don't carry into this item. The Id is the action's InternalName, which the
            // ExecuteAction case statements compare against.
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

            // Only image-type actions get an Icon, taken from the Link() of the image's name in
            // the model.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " +
                    ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
            }

            // Top-level actions are added straight to the toolbar's Buttons. Group members go into
            // the Items of the MenuOption that is currently open, so the caller must create that
            // MenuOption first.
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }
            else
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }

            if (hasSecurity)
                sbLoadUserControlSDT.AppendLine("EndIf");
        }

        // Returns null in Default mode. Two buffers keep the order right: every action's security
        // snippet comes first, then the authorization call, then the toolbar build. This way every
        // If that tests ActivityList runs after the list is loaded. Top-level actions become
        // buttons first, and then each group becomes a Menu item filled with its own actions.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            if (this.Render == RenderEnum.Default)
            {
                return null;
            }
            StringBuilder sbLoadSDT = new StringBuilder();
            StringBuilder sbLoadUserControlSDT = new StringBuilder();

            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");

            // Activity indexes start at 1 and are threaded through every call. Two secured
            // top-level actions use items 1 and 2 and leave the index at 3.
            int nextSecurityActivityIndex = 1;
            foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
            {
                addActionToLoadEvent(ac, sbLoadSDT, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
            }

            foreach (ActionGroupNode ag in this.GetChildrenByType<ActionGroupNode>())
            {
                //Action Group
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + ag.InternalName + "\"");
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + ag.Caption + "\"");
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

                foreach (ActionNode ac in ag.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, sbLoadSDT, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
                }

                //If this actiongroup has actions, add the group to the menu
                sbLoadUserControlSDT.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                // A group is added only when at least one item survived at run time, so a group
                // whose actions all fail authorization is not shown.
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
                sbLoadUserControlSDT.AppendLine("EndIf\n");
            }

            // An index above 1 means at least one action emitted security code, so the
            // authorization call over the root's ActivityList is needed. With no secured actions
            // it is omitted.
            if (nextSecurityActivityIndex > 1)
            {
                sbLoadSDT.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
            }

            sbLoadSDT.AppendLine(sbLoadUserControlSDT.ToString());

            return sbLoadSDT.ToString();
        }

        // Emits code only in gxui mode. It builds a Do Case over every Action that the ".//Action"
        // selector finds, including those inside groups, and compares the toolbar's
        // ButtonPressedId with each InternalName, matching the Ids set in LoadOptions. Otherwise
        // it returns null.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            if (this.Render == RenderEnum.gxui)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");

                foreach (ActionNode ac in this.SelectElements(".//Action"))
                {
                    sb.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"");
                    sb.Append(ac.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                }
                sb.AppendLine("Endcase");
                return sb.ToString();
            }
            return null;
        }

        // Generated methods for this node take no parameters, and user-edited parameters are not
        // kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IAbstractActionGenerator Members

        // The node takes over action initialization when it renders as a toolbar or sits under a
        // BaseGridNode. It takes over invocation only in non-Default renders, and in gxui mode
        // images and tooltips are always rendered.
        public bool HandlesActionInitialization
        {
            get
            {
                return (this.Render != RenderEnum.Default) || (this.Parent is BaseGridNode);
            }
        }

        public bool HandlesActionInvocation
        {
            get { return (this.Render != RenderEnum.Default); }
        }

        public bool AlwaysRendersImages
        {
            get { return (Render == RenderEnum.gxui); }
        }

        public bool AlwaysRendersTooltips
        {
            get { return (Render == RenderEnum.gxui); }
        }

        #endregion

        #region IDynamicLayoutContentNode Members

        #region Helper methods

        // Returns the slot's DefaultButtonClass when LayoutSlotName is set, the parent is a
        // LayoutContentNode, and a LayoutDefinitionActionsNode with that InternalName exists. In
        // any other case it returns null. The three helpers below repeat this lookup for other
        // defaults.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName))
                return null;

            if (this.Parent is LayoutContentNode)
            {
                var actionsNode = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)) as LayoutDefinitionActionsNode;
                if (actionsNode != null)
                {
                    return actionsNode.DefaultButtonClass;
                }
            }

            return null;
        }

        // Uses the same slot lookup as the button class helper, but returns DefaultImageClass, or
        // null.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName))
                return null;

            if (this.Parent is LayoutContentNode)
            {
                var actionsNode = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)) as LayoutDefinitionActionsNode;
                if (actionsNode != null)
                {
                    return actionsNode.DefaultImageClass;
                }
            }

            return null;
        }

        // Uses the same slot lookup, but returns DefaultTextClass, or null.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName))
                return null;

            if (this.Parent is LayoutContentNode)
            {
                var actionsNode = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)) as LayoutDefinitionActionsNode;
                if (actionsNode != null)
                {
                    return actionsNode.DefaultTextClass;
                }
            }

            return null;
        }

        // Returns DefaultType cast to a nullable ActionTypeEnum and boxed as object, so the caller
        // receives either null or a boxed enum value.
        internal object GetDefaultActionType()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName))
                return null;

            if (this.Parent is LayoutContentNode)
            {
                var actionsNode = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)) as LayoutDefinitionActionsNode;
                if (actionsNode != null)
                {
                    return (ActionTypeEnum?)actionsNode.DefaultType;
                }
            }
            return null;
        }

        #endregion

        #endregion

        // Returns a constant help page identifier that is the same for every instance.
        public override int GetHelpPageId()
        {
            return 19921; 
        }
    }
}

/*
 * Builds the actions area of a web panel designer node. The node's child actions are drawn either
 * as layout tables split into left and right regions, or, when Render is gxui, as one toolbar
 * control whose items are filled by generated event code. GetAbstractWebForm and GetWebForm
 * produce the two markups, and ApplyTransformation and ApplyTransformationToHtmlForm inject them
 * into the layout slot named by LayoutSlotName. For gxui, GetVariables declares the toolbar
 * variables, Initialize emits a call to the LoadOptions event, GenerateLoadOptionsCode fills the
 * toolbar with security-gated items, and GenerateExecuteActionCode dispatches on the pressed
 * button id. The grid helpers merge the node's own actions with the enabled export generators of
 * an enclosing GridNode.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Files;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormControls;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes register design-time controls, variables and methods under ids such as
    // ActionsToolbar, ToolbarOption and LoadOptions. GetControlNameFromId, GetVariableNameFromId
    // and GetEventNameFromId look them up by these ids throughout this class.
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false)]
    [ControlDef("ActionsToolbar",
        ControlType_Enum.Table,
        ControlVisibilityType_Enum.OnlyAtDesignTime,
        "{InternalName}_Toolbar",
        false)]
    [VariableDef("MenuOption",
        VariableVisibilityType_Enum.OnlyAtDesignTime,
        "{InternalName}_ToolbarMenu",
        true)]
    [MethodDef("LoadOptions",
        MethodType_Enum.LoadEvent,
        MethodVisibilityType_Enum.OnlyAtDesignTime,
        "'E_LoadOptions({InternalName})'",
        true)]
    [MethodDef("ExecuteAction",
        MethodType_Enum.ExcecuteFunction,
        MethodVisibilityType_Enum.OnlyAtDesignTime,
        "{InternalName}_Toolbar.ButtonPressed",
        true)]
    [VariableDef("ToolbarOptions",
        VariableVisibilityType_Enum.OnlyAtDesignTime,
        "{InternalName}_ToolbarOptions",
        true)]
    [VariableDef("ToolbarOption",
        VariableVisibilityType_Enum.OnlyAtDesignTime,
        "{InternalName}_ToolbarOption",
        true)]
    [ControlDef("ActionsContainerTableRight",
            ControlType_Enum.Table,
            ControlVisibilityType_Enum.OnlyAtDesignTime,
            "ActionsContainerTableRight_{InternalName}",
            true)]
    [ControlDef("ActionsContainerResponsiveTable",
        ControlType_Enum.Table,
        ControlVisibilityType_Enum.OnlyAtDesignTime,
        "ResponsiveTable_ContainerNode_{InternalName}",
        true)]
    [ControlDef("ActionsContainerTableLeft",
        ControlType_Enum.Table,
        ControlVisibilityType_Enum.OnlyAtDesignTime,
        "ActionsContainerTableLeft_{InternalName}",
        true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        #region Private

        // Resolved lazily. On the first read with no stored value it caches Parent when Parent is
        // a GridNode; otherwise it stays null. GetEnabledStandardActions treats null as meaning
        // there are no standard actions.
        internal GridNode ParentGridNode
        {
            get
            {
                // The lookup only fills an empty cache, so a value assigned through the setter is
                // never replaced by Parent.
                if (_parentGridNode == null
                    && Parent is GridNode)
                    _parentGridNode = Parent as GridNode;

                return _parentGridNode;
            }
            set
            {
                _parentGridNode = value;
            }
        }

        #endregion

        #region Overrides

        public IEnumerable<ActionNode> Actions
        {
            get
            {
                return GetChildrenByType<ActionNode>();
            }
        }

        // Default renders region tables, and gxui renders a toolbar control plus generated load
        // and execute events. IsVisibleProperty hides this property when the root form uses the
        // NET generator.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Appearance")]
        [DefaultValue("Default")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        // Matched against the InternalName of a LayoutDefinitionActionsNode in the layout
        // definition. That match picks which slot receives this node's markup and which default
        // classes and action type apply.
        [DefaultValue("")]
        [ReadOnly(true)]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get => GetPropertyValue<string>("LayoutSlotName");
            set => SetPropertyValue("LayoutSlotName", value);
        }

        // Only "Render" has a visibility rule. Any other property name throws
        // WebPanelDesignerException, so a property tagged with the visible resolver must be
        // handled here.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (string.Equals(propertyName, "Render"))
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.NET);
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        // Contributes only to the main method and only for gxui, emitting a Do of the LoadOptions
        // event so the toolbar data is loaded. Every other event or render value yields an empty
        // string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sbLoadEvent = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.MainMethod:
                    {
                        switch (this.Render)
                        {
                            case RenderEnum.gxui:
                                sbLoadEvent.AppendLine("Do " + this.GetEventNameFromId("LoadOptions"));
                                break;
                        }
                        break;
                    }
            }
            return sbLoadEvent.ToString();
        }

        #endregion

        #region IVariablesGenerator
        // An iterator, so it yields nothing for Default render and the variables are created only
        // as the caller enumerates. For gxui it yields three variables: the toolbar collection,
        // one reusable item, and one reusable menu item. GenerateLoadOptionsCode assigns all
        // three.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            if (this.Render == RenderEnum.gxui)
            {
                // The part is expected to belong to a WebPanel; its Variables collection and Model
                // are used for every variable.
                WebPanel panel = varPart.KBObject as WebPanel;

                //Create variable of type gxuiToolbar once a page
                Variable variable = new Variable(panel.Variables);
                DataType.ParseInto(panel.Model, "gxuiToolbar", variable);
                FormVariable toolbarOptions = new FormVariable(variable, "ToolbarOptions");
                yield return toolbarOptions;

                //Create variable of type gxuiToolbarItem once per action node
                variable = new Variable(panel.Variables);
                DataType.ParseInto(panel.Model, "gxuiToolbarItem", variable);
                FormVariable toolbarOption = new FormVariable(variable, "ToolbarOption");
                yield return toolbarOption;

                //Create menu variable of type gxuiToolbarItem
                variable = new Variable(panel.Variables);
                DataType.ParseInto(panel.Model, "gxuiToolbarItem", variable);
                FormVariable menuOption = new FormVariable(variable, "MenuOption");
                yield return menuOption;
            }
        }
        #endregion

        #region IWebFormGenerator
        // With no children this returns an empty string. Otherwise it builds one full-width
        // responsive table with a single row, holding a left cell and then a right cell, and each
        // cell appears only when its region has actions. For example, two left actions and none
        // right give table > row > one cell containing a table with two action cells.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Children.Any())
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

        // Children are filtered through IWebFormAction.Region, so each child is expected to
        // implement that interface. The right region gets its own container class; the left one
        // uses the other class.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            bool rightActions = region == Region_Enum.Right;
            IEnumerable<BaseDesignerNode> actions = this.Children.Where(
                    action => (action as IWebFormAction).Region == region);
            string tableActionsContainerStandardClass = rightActions ? "K2BTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
            string tableActionsContainerClass = tableActionsContainerStandardClass;

            // An empty region adds no cell at all, so the row then holds only the other region's
            // cell.
            if (actions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), tableActionsContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actions.OfType<IWebFormAction>())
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

        // Compares each ActionNode child's Position with the given string exactly. Grid export
        // generators are not considered here, unlike GetActionsWithPosition.
        public bool HasActionWithPosition(string region)
        {
            if (Actions != null)
            {
                return Actions.FirstOrDefault(action => action.Position == region) != null;
            }
            return false;
        }

        // Combines the children that implement IWebFormAction with the enabled export generators
        // of the parent grid. Union keeps the first occurrence and drops duplicates by default
        // equality, and child actions come first.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> result = this.Children.Where(c => (c as IWebFormAction) != null).Cast<IWebFormAction>();          

            if (GetEnabledStandardActions() != null)
            {
                result = result.Union(GetEnabledStandardActions());
            }

            return result;
        }
        
        // Exact string match on Position over both child actions and enabled standard actions.
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Returns null rather than an empty sequence when there is no parent grid, so callers
        // check for null first. Otherwise it returns only the grid's export generators flagged
        // ShouldBeGenerated.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            GridNode gridNode = ParentGridNode;
            if (gridNode == null)
                return null;
            else
            {
                return gridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
            }
        }

        // An orphan is an action whose Position is not among the layout's available action
        // regions, so no slot would otherwise show it.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Builds one table row of cells for the actions at a given position, keeping only those
        // flagged ShouldBeGenerated. It returns null, not an empty string, when there is nothing
        // to show.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            StringBuilder abstractWebForm = new StringBuilder();
            IEnumerable<IWebFormAction> associatedActions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

            // The left grid-associated position also collects the orphans, appended after the
            // positioned actions as GetOrphanActions returns them.
            if (position == "Grid-Associated (Left)")
            {
                associatedActions = associatedActions.Concat(GetOrphanActions(layoutObject));
            }

            if (associatedActions.Any())
            {
                abstractWebForm.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
                abstractWebForm.Append(WebLayoutHelper.BeginTableRow());
                foreach (IWebFormAction action in associatedActions)
                {
                    abstractWebForm.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                    abstractWebForm.Append(action.GetAbstractWebForm(webFormPart));
                    abstractWebForm.Append(WebLayoutHelper.EndTableCell());
                }
                abstractWebForm.Append(WebLayoutHelper.EndTableRow());
                abstractWebForm.Append(WebLayoutHelper.EndTable());
            }
            else
                return null;

            return abstractWebForm.ToString();
        }

        // For Default render it builds a single-row table: the left cell holds Left-region actions
        // and a right-aligned cell holds Right-region actions, each kept in child order. For gxui
        // it builds one self-closing toolbar tag. Any other Render value gives an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbActions = new StringBuilder();

            switch (this.Render)
            {
                case RenderEnum.Default:
                    sbActions.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                    sbActions.Append("<TR>");
                    sbActions.Append("<TD>");

                    // The foreach casts each child to IWebFormAction, so a child that does not
                    // implement it throws InvalidCastException.
                    foreach (IWebFormAction action in this.Children)
                    {
                        if (action.Region != Region_Enum.Left)
                            continue;

                        sbActions.Append(action.GetWebForm(webFormPart));
                    }

                    sbActions.Append("</TD>");
                    sbActions.Append("<TD align=\"right\">");

                    foreach (IWebFormAction action in this.Children)
                    {
                        if (action.Region != Region_Enum.Right)
                            continue;

                        sbActions.Append(action.GetWebForm(webFormPart));
                    }

                    sbActions.Append("</TD>");
                    sbActions.Append("</TR>");
                    sbActions.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
                    break;
                case RenderEnum.gxui:
                    sbActions.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
                    break;
            }

            return sbActions.ToString();
        }

        // Produces space-separated attributes, each with a trailing space. Data binds the toolbar
        // to the ToolbarOptions variable, and "&amp;" writes the variable's "&" prefix escaped
        // inside the XML markup.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sbProps = new StringBuilder();
            sbProps.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));

            sbProps.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
            sbProps.Append("Width=\"100%\" ");

            return sbProps.ToString();
        }

        // Runs only when there are ActionNode children. The abstract form is parsed and its outer
        // responsive table is dropped. Each node matching the slot's XPath is then given the
        // responsive table's name as its id, and its contents are replaced, so the slot itself
        // becomes the container.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument webForm = new XmlDocument();
                // LoadXml needs a single root element; with children present, the responsive table
                // wrapper supplies it.
                webForm.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string abstractWebForm = webForm.DocumentElement.InnerXml;

                // LayoutSlotName must name an existing slot, because the lookup result is used
                // directly in the loop below.
                LayoutDefinitionActionsNode layoutActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                foreach (XmlNode node in xml.SelectNodes(layoutActionsNode.AttributesTableXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = abstractWebForm;
                }
            }
        }

        // The HTML counterpart of ApplyTransformation. It parses GetWebForm instead, uses the
        // slot's HTML XPath, and sets controlName rather than id on each matching node.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument webForm = new XmlDocument();
                webForm.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string webFormString = webForm.DocumentElement.InnerXml;

                LayoutDefinitionActionsNode layoutActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                foreach (XmlNode node in htmlForm.SelectNodes(layoutActionsNode.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = webFormString;
                }
            }
        }

        // Maps the layout slot's AttributesTable control name to this node's responsive table
        // name, so references to the slot's table resolve to this node's container. An existing
        // entry for that key is overwritten.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode layoutActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[layoutActionsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        #endregion IWebFormGenerator

        #region IMethodsGenerator

        // Writes the toolbar item code for one action. When the action returns a security
        // statement, the statement goes to securityChecksb and the item is wrapped in an If on
        // ActivityList.Item(index). For example, index 1 with a check gives "If
        // &ActivityList.Item(1).IsAuthorized" and an out value of 2. addToMainMenu selects the
        // toolbar's Buttons or the current menu's Items.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT,
            string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string statement = ac.GenerateSecuritySDTLoadCode();
            bool hasPermissionCheck = (statement != null);

            // Without a permission check the index passes through unchanged, so only checked
            // actions take an ActivityList position.
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (hasPermissionCheck)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(statement);

                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore + 1;
                tabs += "\t";
            }

            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
            // The Id is the action's InternalName; GenerateExecuteActionCode matches
            // ButtonPressedId against this same value.
            sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Id = !\"", ac.InternalName, "\""));
            sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Text = \"", ac.Caption, "\""));
            sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Type = gxuiToolbarItemTypes.Button"));

            // Only Image-type actions get an icon, taken as the link of the action's image.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Icon = ", ac.Image.GetName(this.FormDesignerPart.Model), ".Link()"));
            }

            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOptions"), ".Buttons.Add(&", this.GetVariableNameFromId("ToolbarOption"), ")"));
            }
            else
            {
                sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("MenuOption"), ".Items.Add(&", this.GetVariableNameFromId("ToolbarOption"), ")"));
            }

            if (hasPermissionCheck)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

        // For gxui it emits one Do Case with a Case for each selected action. Each Case compares
        // the toolbar's ButtonPressedId with the action's InternalName and runs that action's
        // main-method content. It returns null for other render values.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            StringBuilder sb;

            if (this.Render == RenderEnum.gxui)
            {
                sb = new StringBuilder();
                sb.AppendLine("Do Case");
                this.SelectElements<ActionNode>(".//Action").ToList().ForEach(ac =>
                {
                    sb.AppendLine(string.Concat("Case ", this.GetControlNameFromId("ActionsToolbar"), ".ButtonPressedId = \"", ac.InternalName, "\""));
                    sb.Append(ac.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                });
                sb.AppendLine("Endcase");

                return sb.ToString();
            }

            return null;
        }

        // Returns null for Default. Otherwise the output holds all security statements first, then
        // the authorization call when any check was added, then the toolbar loading code. One
        // index runs across direct and grouped actions, so positions match the order of the
        // checks. For example, A (checked), B (unchecked) and group G with C (checked) give A
        // Item(1), C Item(2), and a final index of 3.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            StringBuilder securityChecksb, sbLoadUserControlSDT;

            int securityActivityIndex = 1, nextSecurityActivityIndex;

            if (this.Render == RenderEnum.Default)
            {
                return null;
            }

            securityChecksb = new StringBuilder();

            sbLoadUserControlSDT = new StringBuilder();

            // The toolbar collection is reset first; direct actions become top-level buttons
            // before any group menus are added.
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");

            foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
            {
                addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT,
                    "", securityActivityIndex, true,
                    out nextSecurityActivityIndex);
                securityActivityIndex = nextSecurityActivityIndex;
            }

            foreach (ActionGroupNode group in this.GetChildrenByType<ActionGroupNode>())
            {
                // MenuOption is reset for each group, so items from a previous group do not carry
                // over.
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
                sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("MenuOption"), ".Id = !\"", group.InternalName, "\""));
                sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("MenuOption"), ".Text = \"", group.Caption, "\""));
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

                foreach (ActionNode ac in group.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT,
                      "", securityActivityIndex, false,
                      out nextSecurityActivityIndex);
                    securityActivityIndex = nextSecurityActivityIndex;
                }

                // A group's menu is added only when at least one of its items passed authorization
                // at runtime, so empty menus are left out.
                sbLoadUserControlSDT.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
                sbLoadUserControlSDT.AppendLine("EndIf\n");
            }

            // An index above its starting value of 1 means at least one permission statement was
            // appended and needs authorizing.
            if (securityActivityIndex > 1)
                securityChecksb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");

            // The loading code comes after the authorization call because its If tests read the
            // IsAuthorized results that the call fills in.
            securityChecksb.AppendLine(sbLoadUserControlSDT.ToString());

            return securityChecksb.ToString();
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IActionNode implementation

        // True for any non-Default render, or when the parent is a BaseGridNode, even with Default
        // render.
        public bool HandlesActionInitialization
        {
            get
            {
                return this.Render != RenderEnum.Default || ((this.Parent as BaseGridNode) != null);
            }
        }

        public bool HandlesActionInvocation
        {
            get
            {
                return this.Render != RenderEnum.Default;
            }
        }

        // For gxui it reports no security code and leaves the index unchanged, since the toolbar's
        // LoadOptions code emits its own checks. Other renders use the base implementation.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (this.Render == RenderEnum.gxui)
            {
                loadSDT = string.Empty;
                checkPermission = string.Empty;
                afterIndex = beforeIndex;
                return false;
            }
            else
            {
                return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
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

        #region Layout support fields

        // Applies only when LayoutSlotName is set and the parent is a LayoutContentNode. It finds
        // the slot definition with that InternalName and returns its default button class, or null
        // when either condition fails or no slot matches.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                var layoutDefinitionActionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
                    FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

                if (layoutDefinitionActionNode != null)
                {
                    return layoutDefinitionActionNode.DefaultButtonClass;
                }
            }

            return null;
        }

        // Same slot lookup as the button class, returning the slot's default image class or null.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                var layoutDefinitionActionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
                    FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

                if (layoutDefinitionActionNode != null)
                {
                    return layoutDefinitionActionNode.DefaultImageClass;
                }
            }

            return null;
        }

        // Same slot lookup, returning the slot's default text class or null.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                var layoutDefinitionActionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
                    FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

                if (layoutDefinitionActionNode != null)
                {
                    return layoutDefinitionActionNode.DefaultTextClass;
                }
            }

            return null;
        }
             
        // Same slot lookup; the null-conditional returns null when no matching slot exists, and
        // the result is typed object.
        internal object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                var layoutDefinitionActionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
                    FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

                return layoutDefinitionActionNode?.DefaultType;
            }

            return null;
        }
        #endregion

        #region ObjectDesigner

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 19921;
        }

        #endregion

    }
}
